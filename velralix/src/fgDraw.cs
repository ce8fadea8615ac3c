/*
 * Central drawing service reached through the static Get instance. Initialize sets up a 3D camera,
 * a pixel-space 2D projection and one shared BasicEffect. Each frame starts with PrepareDraw,
 * which may send rendering into one of two offscreen targets, and ends with EndDraw, which copies
 * that target to the screen. Begin2D, AddVertex and End2D must be called in that order, because
 * they share the vertex array, vertex count, primitive type and current effect. Begin2D and
 * Draw3DLine both reconfigure the same BasicEffect, so each sets every property it relies on
 * before applying it.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Content;

using System;
using System.Collections.Generic;
using System.IO;

namespace velralix
{
    public class fgDraw : fgLib
    {
        /// <summary>
        /// Capacity of _vertices: at most 1024 vertices can be added between one Begin2D and its
        /// End2D.
        /// </summary>
        private const         int _max_vertices_per_draw = 1024;

        #region Singleton
        /// <summary>
        /// Holds the most recently constructed instance; Get returns null until the constructor has
        /// run.
        /// </summary>
        private static fgDraw _p_this;
        public  static fgDraw Get { get { return _p_this; } }

        // ---------------------------------------------------------------------
        public fgDraw(int uo) : base(uo) { _p_this = this; }
        #endregion

        // Immediate mode 

        VertexPositionColorTexture[] _vertices    = new VertexPositionColorTexture[_max_vertices_per_draw];

        /// <summary>
        /// Shared by Begin2D and Draw3DLine, which each reassign projection, view, world, texture
        /// and vertex colour settings before applying a pass.
        /// </summary>
        private BasicEffect          _basic_effect;
        /// <summary>
        /// Set by Begin2D to the caller's effect or to _basic_effect, and cleared again by End2D.
        /// </summary>
        private Effect               _cur_effect;
        /// <summary>
        /// Number of vertices added since the last Begin2D, which is also the next free slot in
        /// _vertices.
        /// </summary>
        private int                  _current_vertex;
        private bool                 _b_begin_called;
        /// <summary>
        /// Primitive type chosen in Begin2D; End2D uses it to turn the vertex count into a
        /// primitive count.
        /// </summary>
        private PrimitiveType        _prim_type;

        private Matrix               _projection_3d;
        private Matrix               _view;
        private Matrix               _view_proj_2d;
        /// <summary>
        /// Rotation of -90 degrees about X, applied after each bone transform in DrawModel and
        /// DrawModelBasic: a vertex on the model's +Z axis lands on +Y, and +Y lands on -Z.
        /// </summary>
        private Matrix               _fbx_transform;

        private RoundLineManager     _round_line_manager = new RoundLineManager(); 

        /// <summary>
        /// Size of the RoundLine pool built in Initialize, so it must be set before Initialize;
        /// DrawCurve needs one entry for each segment it draws.
        /// </summary>
        public  int                  NB_ROUND_LINES      = 1;
        private List<RoundLine>      _round_lines        = new List<RoundLine>();

        public  Texture2D            BlankTexture;

        public bool                  UseBackBuffer = true; // allow use of backbuffer for direct writes by shaders

        public bool                  RenderInTarget;

        // ---------------------------------------------------------------------
        public Matrix Projection3D { get { return _projection_3d; } set { _projection_3d = value; } }
        public Matrix View         { get { return _view;         } set { _view         = value; } }

        public BasicEffect                BasicEffect   { get { return _basic_effect;   } }
        public Matrix                     ViewProj2D    { get { return _view_proj_2d;   } }
        public List<RoundLine>            RoundLines    { get { return _round_lines;    } }

        /// <summary>
        /// Index into _back_buffers of the target being drawn to, or -1 when rendering goes
        /// straight to the screen.
        /// </summary>
        private int                       _cur_back_buffer = -1;
        /// <summary>
        /// Two offscreen targets sized to the presentation back buffer, created in Initialize.
        /// </summary>
        private RenderTarget2D[]          _back_buffers    = new RenderTarget2D[2];
        private bool                      _b_want_screenshot = false;

        /// <summary>
        /// A null result here makes SetRenderTarget draw to the screen itself.
        /// </summary>
        public  RenderTarget2D            BackBuffer { get { return _cur_back_buffer == -1 ? null : _back_buffers[_cur_back_buffer];   } }

        // =====================================================================
        public override void Initialize()
        {
            // base.Initialize runs first so GraphicsDevice is available to everything below.
            base.Initialize();

            BlankTexture = fgGame.Get.Content.Load<Texture2D>("blank");

            // Matrices are built before the effect because Projection and View are copied into it
            // as values; later changes to Projection3D or View reach the effect only when
            // Draw3DLine assigns them again.
            _InitMatrices();

            _basic_effect = new BasicEffect(base.Game.GraphicsDevice);
            _basic_effect.TextureEnabled = true;
            _basic_effect.Projection = Projection3D;
            _basic_effect.World      = Matrix.Identity;
            _basic_effect.View       = View;

            // Placeholder lines with zero endpoints; DrawCurve overwrites their endpoints in place
            // instead of allocating new lines.
            for (int nidx = 0; nidx < NB_ROUND_LINES; nidx++)
            {
                _round_lines.Add(new RoundLine(0f, 0f, 0f, 0f));
            }

            _round_line_manager.Init(Game.GraphicsDevice, Game.Content);

            // Sized from the presentation parameters at this moment; nothing here resizes them if
            // the resolution changes later.
            for (int idx = 0; idx < _back_buffers.Length; idx++)
                _back_buffers[idx] = new RenderTarget2D(GraphicsDevice, GraphicsDevice.PresentationParameters.BackBufferWidth, GraphicsDevice.PresentationParameters.BackBufferHeight);
        }

        // ---------------------------------------------------------------------
        private void _InitMatrices()
        {
            float ratio = (float)GraphicsDevice.Viewport.Width / (float)GraphicsDevice.Viewport.Height;

            // A 45 degree vertical field of view with the viewport's aspect ratio (1280/720 gives
            // about 1.78), clipping depth to 1 through 1000 units.
            _projection_3d = Matrix.CreatePerspectiveFieldOfView(MathHelper.ToRadians(45.0f), ratio, 1.0f, 1000.0f);
            // Camera at (10, 10, 40) looking at the world origin with +Y up.
            _view          = Matrix.CreateLookAt(new Vector3(10.0f, 10.0f, 40.0f), Vector3.Zero, Vector3.Up);
            
            Viewport vp               = GraphicsDevice.Viewport;
            // Pixel space with the origin at the top-left: on a 1280x720 viewport x runs 0..1280
            // rightwards and y runs 0..720 downwards. The size is fixed here and later used by
            // DrawRoundLines.
            _view_proj_2d             = Matrix.CreateOrthographicOffCenter(0f                       , (float)vp.Width          , 
                                                                           (float)vp.Height         , 0f                       , 
                                                                           0f                       , 1.0f); 
    
            _fbx_transform = Matrix.CreateRotationX(-MathHelper.PiOver2);
        }

        // ---------------------------------------------------------------------
        protected override void LoadContent() { base.LoadContent(); }

        // ---------------------------------------------------------------------
        public void PrepareDraw()
        {
            _b_want_screenshot = false;
            // With the screenshot flag just cleared, the index is 0 when UseBackBuffer is true and
            // -1 otherwise.
            _cur_back_buffer   = _b_want_screenshot || UseBackBuffer ? 0 : -1;

            // BackBuffer is null when the index is -1, which sends drawing straight to the screen.
            GraphicsDevice.SetRenderTarget(fgDraw.Get.BackBuffer);
        }

        // ---------------------------------------------------------------------
        public void SwapBackBuffer() { _cur_back_buffer = 1 - _cur_back_buffer; }

        // ---------------------------------------------------------------------
        public void EndDraw()
        {
            // Nothing was redirected in PrepareDraw, so the image is already on screen.
            if (_cur_back_buffer == -1)
                return;

            // The target must be unbound before it can be read as a texture in the copy below.
            GraphicsDevice.SetRenderTarget(null);// restore rendering to FB

            SpriteBatch    sprite_batch = fgGame.Get.SpriteBatch;
            RenderTarget2D write_buffer = BackBuffer;

            // Draw to frame buffer the backbuffer for fullscreen effect

            sprite_batch.Begin(SpriteSortMode.Deferred, BlendState.Opaque);
            // Opaque blending copies the target pixels unchanged, at the target's own size, from
            // the top-left corner.
            sprite_batch.Draw(write_buffer, new Rectangle(0,0, write_buffer.Width, write_buffer.Height), Color.White);
            sprite_batch.End();

            if (_b_want_screenshot)
            {
                RenderTarget2D texture = BackBuffer;

                // Save a screenshot of the current backbuffer
                // --> first, draw the final image
                sprite_batch.Begin();
                sprite_batch.Draw(texture, Vector2.Zero, Color.White);
                sprite_batch.End();

                // and save it as PNG
                int file_id = 1;
                // Picks the first free name: with screenshot01.png and screenshot02.png present it
                // writes screenshot03.png. The 00 format only pads to two digits, so 100 gives
                // screenshot100.png.
                while (File.Exists(string.Format("screenshot{0:00}.png", file_id)))
                    file_id++;
                using (Stream stream = File.OpenWrite(string.Format("screenshot{0:00}.png", file_id)))
                    texture.SaveAsPng(stream, texture.Width, texture.Height);
            }
        }

        // =====================================================================
        // IMMEDIATE MODE
        // =====================================================================
        public void DrawVertices(PrimitiveType prim_type, VertexPositionColorTexture[] vertices, Effect effect)
        {
            // Fewer than three vertices form no triangle, so nothing is drawn.
            if (vertices.Length < 3) return; // can't even draw a single triangle

            GraphicsDevice.RasterizerState = RasterizerState.CullNone;

            Texture rt = GraphicsDevice.RenderTargetCount > 0 ? GraphicsDevice.GetRenderTargets()[0].RenderTarget : null;


            // The vertices are drawn once for each pass of the current technique, right after that
            // pass is applied. The primitive count is the vertex count divided by three, so 7
            // vertices give 2 triangles and the last vertex is left out.
            for (int idx = 0; idx < effect.CurrentTechnique.Passes.Count; idx++)
            {
                EffectPass pass = effect.CurrentTechnique.Passes[idx];

                pass.Apply();
                GraphicsDevice.DrawUserPrimitives<VertexPositionColorTexture>(prim_type, vertices, 0, vertices.Length / 3);
            }
        }

        // ---------------------------------------------------------------------
        public void Begin2D(PrimitiveType prim_type, Texture2D texture)
        {
            // These overloads fill in an identity world matrix and a null effect; a null effect
            // selects the built-in BasicEffect setup.
            Begin2D(prim_type, texture, Matrix.Identity, null);
        }

        // ---------------------------------------------------------------------
        public void Begin2D(PrimitiveType prim_type, Texture2D texture, Matrix world)
        { 
            Begin2D(prim_type, texture, world, null);
        }

        // ---------------------------------------------------------------------
        public void Begin2D(PrimitiveType prim_type, Texture2D texture, Effect effect)
        {
            Begin2D(prim_type, texture, Matrix.Identity, effect);
        }

        // ---------------------------------------------------------------------
        public void Begin2D(PrimitiveType prim_type, Texture2D texture, Matrix world, Effect effect)
        {
            // Starting a batch discards any vertices from an earlier batch that was never ended.
            _current_vertex             = 0;
            _b_begin_called             = true;
            _prim_type                  = prim_type;
            GraphicsDevice.RasterizerState = RasterizerState.CullNone;
          
            if (effect == null)
            {
                // Sizes the projection to the bound render target when it is a Texture2D, and to
                // the viewport otherwise.
                Texture rt = GraphicsDevice.GetRenderTargets().Length == 0 ? null : GraphicsDevice.GetRenderTargets()[0].RenderTarget;
                Texture2D render_texture = rt as Texture2D;

                // Maps pixel coordinates with y pointing down: on a 1024x768 target, (0,0) is the
                // top-left corner and (1024,768) the bottom-right.
                _basic_effect.Projection = Matrix.CreateOrthographicOffCenter(0
                                                                              , render_texture == null ? GraphicsDevice.Viewport.Width : render_texture.Width
                                                                     , render_texture == null ? GraphicsDevice.Viewport.Height : render_texture.Height
                                                                              , 0, 0, 1); 


                _basic_effect.World      = world;
                _basic_effect.View       = Matrix.Identity;
                _basic_effect.Texture         = texture;
                _basic_effect.VertexColorEnabled     = true;
                // With no texture the effect draws vertex colours only, and the UVs are ignored.
                _basic_effect.TextureEnabled = texture != null;

                _cur_effect              = _basic_effect;
            }
            else
            {
                _cur_effect              = effect;
            }

            // Only the first pass is applied here. End2D draws with the state this pass set, so
            // later passes of a multi-pass effect are not used.
            _cur_effect.CurrentTechnique.Passes[0].Apply();
        }

        // ---------------------------------------------------------------------
        public void AddVertex(Vector2 pos, Vector2 uv, Color c)
        {
            // There is no bounds check, so the 1025th vertex of a batch indexes past the array and
            // throws. Z is fixed at 0, inside the 0..1 depth range of the 2D projection.
            _vertices[_current_vertex].Position          = new Vector3(pos, 0);
            _vertices[_current_vertex].TextureCoordinate = uv;
            _vertices[_current_vertex].Color             = c;
            _current_vertex++;
        }

        // ---------------------------------------------------------------------
        public void AddVertex(Vector2 pos, Vector2 uv)
        { 
            AddVertex(pos, uv, Color.White); 
        }

        // ---------------------------------------------------------------------
        public void AddVertex(Vector2 pos)
        { 
            // The vertex gets UV (0,0) and white colour.
            AddVertex(pos, Vector2.Zero, Color.White); 
        }

        // ---------------------------------------------------------------------
        public void AddVertex(Vector2 pos, Color c)
        { 
            AddVertex(pos, Vector2.Zero, c); 
        }

        // ---------------------------------------------------------------------
        public void End2D()
        {
            // _b_begin_called is only set and cleared within this class.
            _b_begin_called = false;

            int nb_peaces = 0;
            // Primitive count per type: a TriangleList of 7 vertices gives 2 triangles, and a
            // TriangleStrip of 5 vertices gives 3. Any other type leaves 0, so nothing is drawn.
            if (_prim_type == PrimitiveType.TriangleList)  nb_peaces = _current_vertex / 3; else
            if (_prim_type == PrimitiveType.TriangleStrip) nb_peaces = _current_vertex - 2;

            // Drawn with whatever pass Begin2D applied, so device state changed between Begin2D
            // and End2D affects the result.
            if (nb_peaces > 0)  GraphicsDevice.DrawUserPrimitives<VertexPositionColorTexture>(_prim_type, _vertices, 0, nb_peaces);
  
            _cur_effect = null;
        }

        //-------------------------------------------------------------
        public static void DrawCentered(SpriteBatch sb, Texture2D text, Vector2 p)
        {
            // Uses integer halving: a 33-pixel-wide texture at p.X 100 gets its left edge at 84.
            sb.Draw(text, new Vector2(p.X - text.Width / 2, p.Y - text.Height / 2), Color.White);
        }

        //-------------------------------------------------------------
        public static void DrawCentered(SpriteBatch sb, Texture2D text, Rectangle source_uv, Vector2 p)
        {
            Color c = Color.White;
            // Centers the source rectangle on p, not the whole texture.
            sb.Draw(text, new Vector2(p.X - source_uv.Width / 2, p.Y - source_uv.Height / 2), source_uv, c);
        }

        //-------------------------------------------------------------
        public static void DrawCenteredRotated(SpriteBatch sb, Texture2D text, Rectangle source_uv, Vector2 p, float angle, Vector2 rotation_origin, Color c, float scale)
        {
            // Same call with the scale and colour arguments in the other order.
            DrawCenteredRotatedScaled(sb, text, source_uv, p, angle, rotation_origin, scale, c);
        }

        // -------------------------------------------------------------
        public static void DrawCenteredRotatedScaled(SpriteBatch sb, Texture2D text, Rectangle source_uv, Vector2 p, float angle, Vector2 rotation_origin, float scale, Color c)
        {
            // p is where rotation_origin lands, and rotation and scale happen about that point.
            // The sprite is therefore centered on p only when rotation_origin is the middle of
            // source_uv.
            sb.Draw(text, p, source_uv, c, angle, rotation_origin, scale, SpriteEffects.None, 0);
        }

        // -------------------------------------------------------------
        public static void DrawCenteredRotatedScaledXY(SpriteBatch sb, Texture2D text, Rectangle source_uv, Vector2 p, float angle, Vector2 rotation_origin, Vector2 scale, Color c)
        {
            // Scales each axis separately: (2, 1) doubles the width only.
            sb.Draw(text, p, source_uv, c, angle, rotation_origin, scale, SpriteEffects.None, 0);
        }

        // -------------------------------------------------------------
        public static void DrawCenteredRotatedFlipped(SpriteBatch sb, Texture2D text, Rectangle source_uv, Vector2 p, float angle, Vector2 rotation_origin, SpriteEffects flip, Color c)
        {
            // Scale is fixed at 1; flip mirrors the source horizontally or vertically.
            sb.Draw(text, p, source_uv, c, angle, rotation_origin, new Vector2(1,1), flip, 0);
        }

        // -------------------------------------------------------------
        // -------------------------------------------------------------
        // -------------------------------------------------------------
        public void DebugDraw()
        {
            // Draws only while S is held and a debug service exists.
            if (fgDebug.Get != null && fgInput.Get.IsKeyDown(Keys.S))
            {
                // LineList takes vertices in pairs, so the eight vertices below make the four
                // sides of the title-safe rectangle.
                fgDebug.Get.PrimitiveBatch.Begin(PrimitiveType.LineList);
                fgDebug.Get.PrimitiveBatch.AddVertex(new Vector2(fgGame.TitleSafeArea.Left , fgGame.TitleSafeArea.Top   ), Color.Magenta);
                fgDebug.Get.PrimitiveBatch.AddVertex(new Vector2(fgGame.TitleSafeArea.Left , fgGame.TitleSafeArea.Bottom), Color.Magenta);

                fgDebug.Get.PrimitiveBatch.AddVertex(new Vector2(fgGame.TitleSafeArea.Left , fgGame.TitleSafeArea.Bottom), Color.Magenta);
                fgDebug.Get.PrimitiveBatch.AddVertex(new Vector2(fgGame.TitleSafeArea.Right, fgGame.TitleSafeArea.Bottom), Color.Magenta);
                fgDebug.Get.PrimitiveBatch.AddVertex(new Vector2(fgGame.TitleSafeArea.Right, fgGame.TitleSafeArea.Bottom), Color.Magenta);
                fgDebug.Get.PrimitiveBatch.AddVertex(new Vector2(fgGame.TitleSafeArea.Right, fgGame.TitleSafeArea.Top   ), Color.Magenta);

                fgDebug.Get.PrimitiveBatch.AddVertex(new Vector2(fgGame.TitleSafeArea.Right, fgGame.TitleSafeArea.Top   ), Color.Magenta);
                fgDebug.Get.PrimitiveBatch.AddVertex(new Vector2(fgGame.TitleSafeArea.Left , fgGame.TitleSafeArea.Top   ), Color.Magenta);

                fgDebug.Get.PrimitiveBatch.End();
            }
        }

        // -------------------------------------------------------------
        public void DrawOrigin(Vector3 p, float size)
        {
            // Axes are colour-coded red for X, green for Y and blue for Z, each reaching size
            // units from p.
            Draw3DLine(p, p + Vector3.UnitX * size, Color.Red);
            Draw3DLine(p, p + Vector3.UnitY * size, Color.Green);
            Draw3DLine(p, p + Vector3.UnitZ * size, Color.Blue);
        }

        // -------------------------------------------------------------
        public void Draw3DLine(Vector4 point1, Vector4 point2, Color color)
        {
            // W is dropped without dividing by it, so the points must already be in ordinary 3D
            // coordinates.
            Draw3DLine(new Vector3(point1.X, point1.Y, point1.Z), new Vector3(point2.X, point2.Y, point2.Z), color);
        }

        // -------------------------------------------------------------
        public void Draw3DLine(Vector3 point1, Vector3 point2, Color color)
        {
            // A new two-vertex array is built for every line, with one draw call per line.
            VertexPositionColor[] line_buffer = new VertexPositionColor[2]
            {
                new VertexPositionColor(point1, color),
                new VertexPositionColor(point2, color)
            };

            // Resets the shared effect to the 3D camera, overwriting any 2D setup from Begin2D;
            // Begin2D rebuilds its own setup on each call.
            _basic_effect.Projection        = Projection3D;
            _basic_effect.World             = Matrix.Identity;
            _basic_effect.View              = View;
            _basic_effect.VertexColorEnabled = true;
            _basic_effect.TextureEnabled    = false;
            _basic_effect.Texture           = null;     // we don't need a texture to render a line
            _basic_effect.CurrentTechnique.Passes[0].Apply();

            // A primitive count of 1 draws one line from the two vertices.
            GraphicsDevice.DrawUserPrimitives<VertexPositionColor>(PrimitiveType.LineList, line_buffer, 0, 1);
        }

        // -------------------------------------------------------------
        public static void ChangeEffect(Model model, Effect effect)
        {
            foreach (ModelMesh mesh in model.Meshes)
            {
                foreach (ModelMeshPart part in mesh.MeshParts)
                {
                    // Every part gets the same effect instance, so parameters set for one mesh are
                    // seen by all parts until changed again.
                    part.Effect = effect;
                }
            }
        }

        // -------------------------------------------------------------
        public static void ChangeEffect(List<Model> models, Effect effect)
        {
            foreach (Model model in models)
            {
                ChangeEffect(model, effect);
            }
        }

        // -------------------------------------------------------------
        public void DrawModel(Model model, Matrix VP)
        {
            // Absolute transforms combine each bone with its parents, so each mesh gets its full
            // placement in the model.
            Matrix[] transforms = new Matrix[model.Bones.Count];
            model.CopyAbsoluteBoneTransformsTo(transforms);
            Matrix mesh_transform;

            // The default state tests depth with LessEqual.
            GraphicsDevice.DepthStencilState = DepthStencilState.Default;

            // shaders
            foreach (ModelMesh mesh in model.Meshes)
            {
                int idx = mesh.ParentBone.Index;
                // In row-vector order, the bone transform applies first and the -90 degree X
                // rotation second.
                mesh_transform = transforms[idx] * _fbx_transform;

                foreach (Effect effect in mesh.Effects)
                {
                    // Each effect must declare ViewProj, World and WorldViewProj parameters.
                    effect.Parameters["ViewProj"   ].SetValue(VP);
                    effect.Parameters["World"      ].SetValue(mesh_transform);
                    effect.Parameters["WorldViewProj"].SetValue(mesh_transform * VP);
                    // The whole mesh is drawn once for each of its effects, right after that
                    // effect's parameters are set.
                    mesh.Draw();
                }
            }
        }
        // -------------------------------------------------------------
        public void DrawModelBasic(Model model)
        {
            Matrix[] transforms = new Matrix[model.Bones.Count];
            model.CopyAbsoluteBoneTransformsTo(transforms);

            GraphicsDevice.DepthStencilState = DepthStencilState.Default;

            // Basic effect
            foreach (ModelMesh mesh in model.Meshes)
            {
                // The cast in foreach requires every mesh effect to be a BasicEffect; any other
                // effect type throws InvalidCastException.
                foreach (BasicEffect effect in mesh.Effects)
                {
                    effect.EnableDefaultLighting();
                    // Uses the singleton's camera, the same one Draw3DLine uses.
                    effect.View         = Get.View;
                    effect.Projection   = Get.Projection3D;
                    effect.World        = transforms[mesh.ParentBone.Index] * _fbx_transform;
                }
                // Drawn once per mesh, after all of its effects are configured.
                mesh.Draw();
            }
        }

        // --------------------------------------------------------
        public void DrawCurve(Curve cx, Curve cy, Color c, int pnb_pts, float width) { DrawCurve(cx, cy, c, pnb_pts, width, 0, cx.Keys.Count -1); }
        /// <summary>
        /// Samples both curves at evenly spaced positions, stores consecutive samples as segments
        /// in the round-line pool, then draws them in one call. cx gives X and cy gives Y. Keys are
        /// addressed by index in both curves, so both need a key at curve_idx_end.
        /// </summary>
        public void DrawCurve(Curve cx, Curve cy, Color c, int pnb_pts, float width, int curve_idx_start, int curve_idx_end)
        {
            // An empty or reversed index range draws nothing.
            if (curve_idx_end > curve_idx_start)
            {
                // Preparation and drawing are timed as separate profile sections.
                ProfInfo pr = fgProfile.Get.BeginProf("DC.Prepare");

                // The range shared by both curves: for keys spanning 0..10 and 2..8 it is 2..8.
                float   pos_end = Math.Min(cx.Keys[curve_idx_end].Position,   cy.Keys[curve_idx_end].Position);
                float   pos_start = Math.Max(cx.Keys[curve_idx_start].Position, cy.Keys[curve_idx_start].Position);

                Vector2 p_last = Vector2.Zero;
                // A value of 0 means one point per key of cx.
                int     nb_pts = pnb_pts == 0 ? cx.Keys.Count : pnb_pts; // number of points to draw
                // A range of 2..8 with 4 points gives step 2 and samples at t = 2, 4, 6, 8.
                float   step = (pos_end - pos_start) / (nb_pts - 1); // num segments is 1 less than num points

                int     s = 0;
                for (s = 0; s < nb_pts; ++s)
                {
                    float t = step * s + pos_start;
                    Vector2 p = new Vector2(cx.Evaluate(t), cy.Evaluate(t));

                    // The first sample has no previous point, so the second sample fills segment
                    // 0.
                    if (p_last != Vector2.Zero)
                    {
                        // Segment s-1 joins sample s-1 to sample s, so _round_lines needs at least
                        // nb_pts-1 entries.
                        _round_lines[s - 1].P0 = p_last;
                        _round_lines[s - 1].P1 = p;
                    }

                    p_last = p;
                }

                pr.EndProf();

                pr = fgProfile.Get.BeginProf("DC.Draw");

                // After the loop s equals nb_pts, so nb_pts-1 segments are drawn: 4 samples give 3
                // segments.
                DrawRoundLines(_round_lines, s - 1, width, c);

                pr.EndProf();
            }
        }

        // -------------------------------------------------------------
        public void DrawRoundLines(List<RoundLine> roundLines, float lineRadius, Color lineColor)
        {
            DrawRoundLines(roundLines, roundLines.Count, lineRadius, lineColor);
        }

        // -------------------------------------------------------------
        public void DrawRoundLines(List<RoundLine> roundLines, int nb_rl, float lineRadius, Color lineColor)
        {
            // Uses the pixel-space projection built at initialisation, so endpoints are in pixels.
            // Only the first nb_rl entries of the list are drawn.
            _round_line_manager.Draw(roundLines, nb_rl, lineRadius, lineColor, _view_proj_2d, 0 /*layerDepth*/, null);
        }

        // -------------------------------------------------------------
        public void Screenshot()
        {
        }

        // -------------------------------------------------------------
        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);

            // Alt must be held while Enter is pressed to toggle fullscreen.
            if (fgInput.Get.IsKeyDown(Keys.LeftAlt) && fgInput.Get.IsKeyPressed(Keys.Enter))
                Resolution.ToggleFullscreen();
        }
    }
}
