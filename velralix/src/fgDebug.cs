/*
 * Provides the in-game debug overlay as a singleton game component. In Update it fires callbacks
 * for clickable debug buttons and toggles keyed debug menus; in PostDraw it draws the mouse cross,
 * the cursor coordinates and the menu list. Menus and buttons are registered through AddDebugMenu
 * and AddfgDebugButton, and a menu's refresh and draw delegates run only while both the overlay
 * and that menu are active. The same object exposes immediate drawing helpers for lines,
 * rectangles, quads and text, built on a PrimitiveBatch and SpriteBatch created in Initialize, so
 * Initialize must run before any drawing call. Most primitive helpers take a b_batch flag: false
 * opens and closes a batch per call, while true expects the caller to already have one open.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using System.Text;

namespace velralix
{
    public class fgDebug : fgLib
    {
        /// <summary>
        /// Set by the constructor, so Get returns the most recently constructed instance and is
        /// null until one exists.
        /// </summary>
        static fgDebug _p_this = null;
        /// <summary>
        /// Anchors the overlay text rows, which DebugDraw derives from its Y: with the default Y of
        /// 70 the help line lands at 10 and the menu rows start at 30.
        /// </summary>
        public static Vector2 DebugMenuDrawPosition = new Vector2(10, 70);

        public static fgDebug Get { get { return _p_this; } }

        /// <summary>
        /// Button callbacks receive the mouse button that clicked them.
        /// </summary>
        public delegate void fgBtnFunc(fgInput.EMouseButton btn);
        public delegate void fgDebugFunc();

        /// <summary>
        /// A clickable square: Update hit-tests ButtonRect against the mouse and calls Func on a
        /// press.
        /// </summary>
        public class fgDebugButton
        {
            /// <summary>
            /// Side length in pixels that AddfgDebugButton uses for both width and height.
            /// </summary>
            public const int Size = 30;
            public Rectangle ButtonRect;
            public fgBtnFunc Func;
            public string Text;
        }

        /// <summary>
        /// A debug page: Key opens it, and while Active, FuncRefresh runs each Update and FuncDraw
        /// runs each DebugDraw.
        /// </summary>
        public class fgDebugMenu
        {
            public Keys Key;

            public fgDebugFunc FuncRefresh;
            public fgDebugFunc FuncDraw;
            public bool Active;
            public String Name = "?";
        }

        SpriteFont _font = null;
        SpriteBatch _sprite_batch = null;
        PrimitiveBatch _primitive_batch;
        /// <summary>
        /// Master toggle flipped by the quote key in Update; while false, no menu opens, refreshes
        /// or draws.
        /// </summary>
        public bool DebugMenusEnable = false;
        /// <summary>
        /// Cleared at the start of every Update and set while the mouse is inside a button, so it
        /// describes the current frame only.
        /// </summary>
        public bool MouseOverButton = false;
        /// <summary>
        /// When false, Update skips hit-testing entirely, so no button callback can fire.
        /// </summary>
        public bool ButtonsEnabled = true;
        public List<fgDebugButton> Buttons = new List<fgDebugButton>();
        public List<fgDebugMenu> DebugMenus = new List<fgDebugMenu>();

        public fgDebug(int uo)
            : base(uo)
        {
            _p_this = this;
        }

        public override void Initialize()
        {
            base.Initialize();
            // These batches need the GraphicsDevice, so they are created here rather than in the
            // constructor; any drawing helper called before Initialize finds them null.
            _sprite_batch = new SpriteBatch(GraphicsDevice);
            _font = Game.Content.Load<SpriteFont>("font/DebugFont"); 
            _primitive_batch = new PrimitiveBatch(GraphicsDevice);
        }

        public PrimitiveBatch PrimitiveBatch { get { return _primitive_batch; } }

        public SpriteFont DebugFont { get { return _font; } }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);

            MouseOverButton = false;

            if (ButtonsEnabled == true)
            {
                MouseState ms = Mouse.GetState();
                int mouse_x = ms.X;
                int mouse_y = Mouse.GetState().Y;

                // At most one callback fires per frame, because the loop stops at the first
                // clicked button; on that button, left takes precedence over middle, then right.
                foreach (fgDebugButton dbg_btn in Buttons)
                {
                    bool b_over = dbg_btn.ButtonRect.Contains(mouse_x, mouse_y);
                    if (b_over == true)
                    {
                        MouseOverButton = true;

                        if (fgInput.Get.IsMouseButtonPressed(fgInput.EMouseButton.LeftButton) == true)
                        {
                            dbg_btn.Func(fgInput.EMouseButton.LeftButton);
                            break;
                        }

                        if (fgInput.Get.IsMouseButtonPressed(fgInput.EMouseButton.MiddleButton) == true)
                        {
                            dbg_btn.Func(fgInput.EMouseButton.MiddleButton);
                            break;
                        }

                        if (fgInput.Get.IsMouseButtonPressed(fgInput.EMouseButton.RightButton) == true)
                        {
                            dbg_btn.Func(fgInput.EMouseButton.RightButton);
                            break;
                        }
                    }
                }
            }

            // The quote key toggles the whole overlay, whether or not a menu is open.
            if (fgInput.Get.IsKeyPressed(Keys.OemQuotes) == true)
            {
                DebugMenusEnable = !DebugMenusEnable;
            }

            if (DebugMenusEnable == true)
            {
                // Si le debug est actif
                bool b_one_active = false;
                // Computed before the key loop, so a menu can only be opened while no other menu
                // is active.
                for (int nActive = 0; nActive < DebugMenus.Count; ++nActive)
                {
                    if (DebugMenus[nActive].Active)
                    {
                        b_one_active = true;
                    }
                }

                for (int i = 0; i < DebugMenus.Count; i++)
                {
                    // A menu opened here is also refreshed in this same frame, because the active
                    // check below comes after it.
                    if (DebugMenus[i].Active == false && fgInput.Get.IsKeyPressed(DebugMenus[i].Key) == true && b_one_active == false)
                    {
                        DebugMenus[i].Active = true;
                    }

                    // comportement d'un menu actif
                    if (DebugMenus[i].Active == true)
                    {
                        // Backspace closes the open menu instead of refreshing it for that frame.
                        if (fgInput.Get.IsKeyPressed(Keys.Back))
                        {
                            DebugMenus[i].Active = false;
                        }
                        else if (DebugMenus[i].FuncRefresh != null)
                        {
                            DebugMenus[i].FuncRefresh();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Hides the inherited Game with a cast to fgGame, so callers reach game-specific members
        /// without casting themselves.
        /// </summary>
        public new fgGame Game { get { return (fgGame)base.Game; } }

        public override void Draw(GameTime gameTime)
        {
            base.Draw(gameTime);
        }

        public override void PostDraw(float delta_time)
        {
            base.PostDraw(delta_time);
            // Runs after the base post-draw, so the overlay is drawn over whatever the base drew.
            DebugDraw();
        }

        /// <summary>
        /// Called each frame from PostDraw; it does nothing while menus are disabled. Text
        /// helpers begin and end their own SpriteBatch, so call this outside any open batch.
        /// </summary>
        public void DebugDraw()
        {
            if (DebugMenusEnable == false)
            {
                return;
            }

            // Lets the current game mode add its own debug drawing, but only when a mode is set.
            if (fgGame.Get.GameMode != null)
            {
                fgGame.Get.GameMode.DebugDraw();
            }

            // The Y here is DebugMenuDrawPosition.Y minus 60, which is 10 with the default
            // position.
            Get.DrawText(new Vector2(2, DebugMenuDrawPosition.Y - 60), "Sq: Show/Hide Debug Menu");
            Vector2 mouse = fgInput.Get.GetMousePos();

            // Cross at mouse position
            PrimitiveBatch.Begin(PrimitiveType.TriangleList);
            // Both arms go into the one triangle batch opened above, hence b_batch true: a red
            // 20x2 bar and a green 2x20 bar, each centred on the cursor.
            DrawFillRectangle(new Rectangle((int)mouse.X - 10, (int)mouse.Y - 1, 20, 2), Color.Red, true);
            DrawFillRectangle(new Rectangle((int)mouse.X - 1, (int)mouse.Y - 10, 2, 20), Color.Green, true);
            PrimitiveBatch.End();

            // While the middle button is held, shows the cursor's pixel position and its fraction
            // of a 1280x720 area, e.g. 640 360 (0.50 0.50); the black copy offset by one pixel is
            // drawn first as a shadow under the white text.
            if (Mouse.GetState().MiddleButton == ButtonState.Pressed)
            {
                string pos = mouse.X + " " + mouse.Y + string.Format(" ({0:0.00} {1:0.00})", mouse.X / 1280f, mouse.Y / 720f);
                DrawText(mouse + new Vector2(1, 1), pos, Color.Black);
                DrawText(mouse, pos, Color.White);
            }

            /// Under Menu

            bool b_one_active = false;
            // Each active menu draws its own content, then a header with its key, name and close
            // hint at Y minus 40.
            for (int i = 0; i < DebugMenus.Count; i++)
            {
                if (DebugMenus[i].Active == true)
                {
                    b_one_active = true;

                    if (DebugMenus[i].FuncDraw != null)
                    {
                        DebugMenus[i].FuncDraw();
                    }
                    DrawText(new Vector2(3, DebugMenuDrawPosition.Y - 40), DebugMenus[i].Key + ": " + DebugMenus[i].Name + "   BackSpace : Close");
                }
            }

            // With no menu open, every registered menu is listed one per 10 pixels, e.g. the third
            // at Y minus 40 plus 20.
            if (b_one_active == false)
            {
                for (int i = 0; i < DebugMenus.Count; i++)
                {
                    DrawText(new Vector2(3, DebugMenuDrawPosition.Y - 40 + i * 10), DebugMenus[i].Key + ": " + DebugMenus[i].Name);
                }
            }
        }

        /// <summary>
        /// Opens a line batch for the b_batch true forms of DrawLine, DrawRectangle, DrawPoint and
        /// DrawCross; close it with EndBatch.
        /// </summary>
        public void BeginBatchLines()
        {
            BeginBatchLines(Matrix.Identity);
        }

        public void BeginBatchLines(Matrix m)
        {
            PrimitiveBatch.Begin(PrimitiveType.LineList, m);
        }

        public void EndBatch()
        {
            PrimitiveBatch.End();
        }

        public void DrawRectangle(Rectangle rectangle, Color c, Matrix m)
        {
            DrawRectangle(rectangle, c, m, false);
        }

        /// <summary>
        /// Traces the four edges corner to corner; with b_batch true the caller must already hold
        /// an open line batch, otherwise each edge opens and closes its own.
        /// </summary>
        public void DrawRectangle(Rectangle rectangle, Color c, Matrix m, bool b_batch)
        {
            float left = rectangle.X;
            float top = rectangle.Y;
            float right = left + rectangle.Width;
            float bottom = top + rectangle.Height;

            DrawLine(new Vector2(left, top), new Vector2(left, bottom), c, m, b_batch);
            DrawLine(new Vector2(left, bottom), new Vector2(right, bottom), c, m, b_batch);
            DrawLine(new Vector2(right, bottom), new Vector2(right, top), c, m, b_batch);
            DrawLine(new Vector2(right, top), new Vector2(left, top), c, m, b_batch);
        }

        public void DrawFillRectangle(Rectangle rectangle, Color c, Matrix m)
        {
            DrawFillRectangle(rectangle, c, false, m);
        }

        public void DrawFillRectangle(Rectangle rectangle, Color c, bool b_batch)
        {
            DrawFillRectangle(rectangle, c, b_batch, Matrix.Identity);
        }

        /// <summary>
        /// The rectangle becomes two triangles that share the top-right to bottom-left diagonal;
        /// with b_batch true the caller must already have begun a TriangleList batch.
        /// </summary>
        public void DrawFillRectangle(Rectangle rectangle, Color c, bool b_batch, Matrix m)
        {
            float left = rectangle.X;
            float top = rectangle.Y;
            float right = left + rectangle.Width;
            float bottom = top + rectangle.Height;

            if (b_batch == false)
            {
                PrimitiveBatch.Begin(PrimitiveType.TriangleList, m);
            }

            PrimitiveBatch.AddVertex(new Vector2(left, top), c);
            PrimitiveBatch.AddVertex(new Vector2(right, top), c);
            PrimitiveBatch.AddVertex(new Vector2(left, bottom), c);
            PrimitiveBatch.AddVertex(new Vector2(left, bottom), c);
            PrimitiveBatch.AddVertex(new Vector2(right, top), c);
            PrimitiveBatch.AddVertex(new Vector2(right, bottom), c);

            if (b_batch == false)
            {
                PrimitiveBatch.End();
            }
        }

        /// <summary>
        /// Splits the quad into triangles v1 v2 v3 and v3 v4 v1, so the four points must be given
        /// in order around the edge.
        /// </summary>
        public void DrawFillQuad(Vector2 v1, Vector2 v2, Vector2 v3, Vector2 v4, Color c, bool b_batch, Matrix m)
        {
            if (b_batch == false)
            {
                PrimitiveBatch.Begin(PrimitiveType.TriangleList, m);
            }

            PrimitiveBatch.AddVertex(v1, c);
            PrimitiveBatch.AddVertex(v2, c);
            PrimitiveBatch.AddVertex(v3, c);
            PrimitiveBatch.AddVertex(v3, c);
            PrimitiveBatch.AddVertex(v4, c);
            PrimitiveBatch.AddVertex(v1, c);

            if (b_batch == false)
            {
                PrimitiveBatch.End();
            }
        }

        /// <summary>
        /// Draws a progress-bar style box: the outline first, then a fill whose width is scaled by
        /// pct_filled (width 100 at 0.25 gives 25), shifted one pixel right and down and one pixel
        /// shorter.
        /// </summary>
        public void DrawFillAndOutlineRectangle(Rectangle rectangle, Color outline_color, Color fill_color, float pct_filled, Matrix m, bool b_batch)
        {
            fgDebug.Get.DrawRectangle(rectangle, outline_color, m, b_batch);
            Rectangle rec_fill = rectangle;
            rec_fill.Width = (int)(rec_fill.Width * pct_filled);
            rec_fill.X = rec_fill.X + 1;
            rec_fill.Y = rec_fill.Y + 1;
            rec_fill.Height = rec_fill.Height - 1;
            fgDebug.Get.DrawFillRectangle(rec_fill, fill_color, b_batch);
        }

        public void DrawLine(Vector2 start, Vector2 end, bool b_batch)
        {
            DrawLine(start, end, Color.White, Matrix.Identity, b_batch);
        }

        public void DrawLine(Vector2 start, Vector2 end, Color col, Matrix m)
        {
            DrawLine(start, end, col, col, m);
        }

        /// <summary>
        /// With b_batch true the two vertices are appended to the caller's open line batch;
        /// otherwise a one-line batch is opened with matrix m.
        /// </summary>
        public void DrawLine(Vector2 start, Vector2 end, Color col, Matrix m, bool b_batch)
        {
            if (b_batch == false)
            {
                DrawLine(start, end, col, col, m);
            }
            else
            {
                DrawLineBatch(start, end, col, col);
            }
        }

        /// <summary>
        /// Colours are set per endpoint, so different col1 and col2 values give a gradient along
        /// the line.
        /// </summary>
        public void DrawLine(Vector2 start, Vector2 end, Color col1, Color col2, Matrix m)
        {
            PrimitiveBatch.Begin(PrimitiveType.LineList, m);
            DrawLineBatch(start,end,col1,col2);
            PrimitiveBatch.End();
        }

        /// <summary>
        /// Only appends two vertices, so it is valid only between a LineList Begin and End.
        /// </summary>
        public void DrawLineBatch(Vector2 start, Vector2 end, Color col1, Color col2)
        {
            PrimitiveBatch.AddVertex(start, col1);
            PrimitiveBatch.AddVertex(end, col2);
        }

        public void DrawPoint(Vector2 p, bool b_batch)
        {
            DrawPoint(p, Color.White, Matrix.Identity, b_batch);
        }

        public void DrawPoint(Vector2 p, Color color, Matrix m, bool b_batch)
        {
            DrawPoint(p, color, 3, m, b_batch);
        }

        public void DrawCross(Vector2 p, Color color, Matrix m, bool b_batch)
        {
            float size = 2.5f;

            // Since p minus (-2.5, 0) is p plus (2.5, 0), each line spans 5 pixels from one side
            // of p to the other.
            DrawLine(p - new Vector2(-size, 0), p - new Vector2(size, 0), color, m, b_batch);
            DrawLine(p - new Vector2(0, -size), p - new Vector2(0, size), color, m, b_batch);
        }

        /// <summary>
        /// Outlines a square of side size centred on p using four lines; the shorter overload uses
        /// size 3.
        /// </summary>
        public void DrawPoint(Vector2 p, Color color, float size, Matrix m, bool b_batch)
        {
            DrawLine(p - new Vector2(-size / 2, -size / 2), p - new Vector2(size / 2, -size / 2), color, m, b_batch);
            DrawLine(p - new Vector2(-size / 2, -size / 2), p - new Vector2(-size / 2, size / 2), color, m, b_batch);
            DrawLine(p - new Vector2(size / 2, size / 2), p - new Vector2(size / 2, -size / 2), color, m, b_batch);
            DrawLine(p - new Vector2(size / 2, size / 2), p - new Vector2(-size / 2, size / 2), color, m, b_batch);
        }

        public void DrawText(int x, int y, string output)
        {
            DrawText(new Vector2(x, y), output, Color.White);
        }

        public void DrawText(Vector2 pos, string output, Color c)
        {
            DrawText(pos, output, c, TextAlignment.Left, _font);
        }

        public void DrawText(Vector2 pos, string output, Color c, TextAlignment ta)
        {
            DrawText(pos, output, c, ta, _font);
        }

        public void DrawText(Vector2 pos, string output, Color c, TextAlignment ta, SpriteFont font)
        {
            DrawText(pos, output, c, ta, 1.0f, font);
        }

        public void DrawText(Vector2 pos, string output, Color c, TextAlignment ta, float scale, SpriteFont font)
        {
            DrawText(pos, output, c, ta, scale, font, _sprite_batch);
        }

        public void DrawText(Vector2 pos, string output, Color c, TextAlignment ta, float scale, SpriteFont font, SpriteBatch sb)
        {
            DrawText(pos, output, c, ta, scale, font, sb, true);
        }

        /// <summary>
        /// The origin decides which point of the text lands on pos. Vertically it is always the
        /// middle (half the measured height, truncated); horizontally it is the left edge, the
        /// right edge or the middle, depending on alignment. With b_call_begin false, the caller
        /// must already have begun sb.
        /// </summary>
        public void DrawText(Vector2 pos, string output, Color c, TextAlignment ta, float scale, SpriteFont font, SpriteBatch sb, bool b_call_begin)
        {
            Vector2 origin = Vector2.Zero;
            Vector2 size = font.MeasureString(output);
            origin.Y = (int)((size.Y) / 2.0f);
            if (ta == TextAlignment.Right)
            {
                origin.X = size.X;
            }
            else if (ta == TextAlignment.Center)
            {
                origin.X = (int)(size.X / 2.0f);
            }

            if (b_call_begin == true)
            {
                // Positions pass through Resolution.GetTransformationMatrix, so pos is in the
                // space that matrix transforms from, not necessarily raw screen pixels.
                sb.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.LinearClamp, DepthStencilState.None, RasterizerState.CullCounterClockwise, null, Resolution.GetTransformationMatrix());
            }

            sb.DrawString(font, output, pos, c, 0, origin, scale, SpriteEffects.None, 0.5f);

            if (b_call_begin == true)
            {
                sb.End();
            }
        }

        public void DrawTextMultilineCentered(Vector2 pos, string output, Color c, float scale, SpriteFont font, SpriteBatch sb, bool b_call_begin)
        {
            // Empty lines are dropped, so blank lines in output take up no vertical space.
            string[] strings = output.Split(new string[] { System.Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);
            Vector2 size = font.MeasureString(output);

            // size.Y is the height of the whole block, so this moves up by half of all but one
            // line to centre the block on pos. For example, three lines totalling 60 pixels give
            // 60 * 2 / 3 / 2 = 20, putting the line centres at -20, 0 and +20.
            pos.Y -= (int)(size.Y * (strings.Length - 1.0f) / strings.Length / 2.0f);

            if (b_call_begin == true)
            {
                sb.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.LinearClamp, DepthStencilState.None, RasterizerState.CullCounterClockwise, null, Resolution.GetTransformationMatrix());
            }
 
            // Each line is centred both ways on pos, then pos moves down by that line's measured
            // height.
            for (int i = 0; i < strings.Length; i++)
            {
                Vector2 origin = Vector2.Zero;
                Vector2 string_size = font.MeasureString(strings[ i ]);

                origin.Y = (int)(string_size.Y / 2.0f);
                origin.X = (int)(string_size.X / 2.0f);

                sb.DrawString(font, strings[i], pos, c, 0, origin, scale, SpriteEffects.None, 0.5f);

                pos.Y += (int)string_size.Y;
            }

            if (b_call_begin == true)
            {
                sb.End();
            }
        }

        public void DrawText(Vector2 pos, StringBuilder output, Color c)
        {
            DrawText(pos, output, c, TextAlignment.Left, 1.0f, _font, _sprite_batch);
        }

        public void DrawText(Vector2 pos, StringBuilder output, Color c, TextAlignment ta, float scale, SpriteFont font)
        {
            DrawText(pos, output, c, ta, scale, font, _sprite_batch);
        }

        public void DrawText(Vector2 pos, StringBuilder output, Color c, TextAlignment ta, SpriteFont font)
        {
            DrawText(pos, output, c, ta, 1.0f, font, _sprite_batch);
        }

        /// <summary>
        /// Same layout as the string version, but it always opens and closes its own batch on sb.
        /// </summary>
        public void DrawText(Vector2 pos, StringBuilder output, Color c, TextAlignment ta, float scale, SpriteFont font, SpriteBatch sb)
        {
            Vector2 origin = Vector2.Zero;
            Vector2 size = font.MeasureString(output);
            origin.Y = (int)((size.Y) / 2.0f);
            if (ta == TextAlignment.Right)
            {
                origin.X = size.X;
            }
            else if (ta == TextAlignment.Center)
            {
                origin.X = (int)(size.X / 2.0f);
            }
            sb.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.LinearClamp, DepthStencilState.None, RasterizerState.CullCounterClockwise, null, Resolution.GetTransformationMatrix());
            sb.DrawString(font, output, pos, c, 0, origin, scale, SpriteEffects.None, 0.5f);
            sb.End();
        }

        public void DrawText(Vector2 pos, string output)
        {
            DrawText(pos, output, Color.White);
        }

        public void AddfgDebugButton(string text, fgBtnFunc func)
        {
            // Buttons are laid out left to right from x 150, 60 pixels apart and 5 pixels above
            // the bottom of the screen; the third button, for example, gets x 270 and, on a
            // 720-high screen, y 685.
            Rectangle rfgbtn = new Rectangle(150 + Buttons.Count * (60), fgGame.ScreenSize.Height - fgDebug.fgDebugButton.Size - 5, fgDebug.fgDebugButton.Size, fgDebug.fgDebugButton.Size);
            Buttons.Add(new fgDebugButton() { ButtonRect = rfgbtn, Text = text, Func = func });
        }

        public void AddDebugMenu(Keys key, String name, fgDebugFunc func_refresh, fgDebugFunc func_draw)
        {
            AddDebugMenu(key, name, func_refresh, func_draw, false);
        }

        /// <summary>
        /// A menu with the same key replaces the earlier one: the old entry is removed and the new
        /// one is appended at the end, so the listing order changes. state sets whether the menu
        /// starts open.
        /// </summary>
        public void AddDebugMenu(Keys key, String name, fgDebugFunc func_refresh, fgDebugFunc func_draw, bool state)
        {
            // Removing similar key
            for (int i = 0; i < DebugMenus.Count; ++i)
            {
                if (DebugMenus[i].Key == key)
                {
                    DebugMenus.RemoveAt(i);
                    break;
                }
            }

            DebugMenus.Add(new fgDebugMenu() { Key = key, FuncRefresh = func_refresh, FuncDraw = func_draw, Name = name, Active = state });
        }
    }
}
