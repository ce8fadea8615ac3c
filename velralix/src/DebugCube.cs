/*
 * Draws a solid cube of the given color, centered on world point p with edge length size, through
 * the shared fgDraw BasicEffect. It builds 8 corner vertices on the ±1 unit cube and draws them as
 * one indexed triangle strip. It turns culling off, then sets projection, view and world on the
 * effect on every call.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace velralix
{
    public class DebugCube
    {
        public static void Draw(Vector3 p, Color color, float size)
        {
            VertexPositionColor[] verts = new VertexPositionColor[8];   // 8 points for the cube

            verts[0] = new VertexPositionColor(new Vector3(1, -1, 1), color);
            verts[1] = new VertexPositionColor(new Vector3(1, -1, -1), color);
            verts[2] = new VertexPositionColor(new Vector3(-1, -1, -1), color);
            verts[3] = new VertexPositionColor(new Vector3(-1, -1, 1), color);

            verts[4] = new VertexPositionColor(new Vector3(1, 1, 1), color);
            verts[5] = new VertexPositionColor(new Vector3(1, 1, -1), color);
            verts[6] = new VertexPositionColor(new Vector3(-1, 1, -1), color);
            verts[7] = new VertexPositionColor(new Vector3(-1, 1, 1), color);

            // A strip of n indices yields n - 2 triangles, so these 14 indices draw 12 triangles.
            // Strip winding alternates between triangles, which is why culling is switched off
            // below.
            short[] inds = { 1, 2, 0, 3, 7, 6, 2, 5, 1, 0, 4, 7, 5, 6 };   // 14 points for a continuous line list, and we use TriangleStrip on it

            // The device and effect come from the fgDraw instance, so it must exist before Draw is
            // called.
            GraphicsDevice graphics_device = fgDraw.Get.GraphicsDevice;

            // for debug override in DEBUG.
            graphics_device.RasterizerState = RasterizerState.CullNone;

            fgDraw.Get.BasicEffect.Projection = fgDraw.Get.Projection3D;
            fgDraw.Get.BasicEffect.View = fgDraw.Get.View;
            // The corners span -1 to 1, an edge of 2, so scaling by size/2 gives an edge of size:
            // size 4 gives scale 2 and corners at ±2.
            Matrix world = Matrix.CreateScale(size / 2);
            // The translation is set after the scale so that it is not scaled, which keeps the
            // cube centered on p.
            world.Translation = p;
            fgDraw.Get.BasicEffect.World = world;
            fgDraw.Get.BasicEffect.VertexColorEnabled = true;           // turn on colors
            fgDraw.Get.BasicEffect.TextureEnabled = false;

            foreach (EffectPass pass in fgDraw.Get.BasicEffect.CurrentTechnique.Passes)
            {
                pass.Apply();
                // The last argument is the primitive count: 14 - 2 = 12 triangles per pass.
                graphics_device.DrawUserIndexedPrimitives(PrimitiveType.TriangleStrip, verts, 0, verts.Length, inds, 0, inds.Length - 2);
            }
        }
    }
}
