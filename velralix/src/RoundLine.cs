/*
 * Builds thick segments with rounded ends out of triangles and draws them in a single call.
 * RoundLine only holds the two endpoints. RoundLineManager needs Init before Draw, since Init
 * supplies the device and the effect. Each Draw call empties the shared vertex list and refills it
 * with a quad and two half discs per line, then draws it as one triangle list with viewProj as the
 * projection.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace velralix
{
    /// <summary>
    /// A segment drawn thick with round ends by RoundLineManager.
    /// </summary>
    public class RoundLine
    {
        public Vector2 P0 { get; set; }
        public Vector2 P1 { get; set; }

        public RoundLine(Vector2 p0, Vector2 p1)
        {
            P0 = p0;
            P1 = p1;
        }

        public RoundLine(float x0, float y0, float x1, float y1)
            : this(new Vector2(x0, y0), new Vector2(x1, y1))
        {
        }
    }

    /// <summary>
    /// Draws round lines as a quad along the segment plus a half disc at each end.
    /// </summary>
    public class RoundLineManager
    {
        /// <summary>
        /// Each half disc takes this many triangles, so one line makes 2 + 2*8 = 18 triangles, or
        /// 54 vertices.
        /// </summary>
        const int CAP_SEGMENTS = 8;

        GraphicsDevice _device;
        BasicEffect _effect;
        List<VertexPositionColor> _vertices = new List<VertexPositionColor>();

        public void Init(GraphicsDevice device, ContentManager content)
        {
            _device = device;
            _effect = new BasicEffect(device);
            _effect.VertexColorEnabled = true;
        }

        /// <summary>
        /// Draws the first count lines with the given radius; time and techniqueName are not used.
        /// </summary>
        public void Draw(List<RoundLine> lines, int count, float lineRadius, Color color, Matrix viewProj, float time, string techniqueName)
        {
            _vertices.Clear();
            for (int i = 0; i < count && i < lines.Count; ++i)
            {
                Vector2 p0 = lines[i].P0;
                Vector2 p1 = lines[i].P1;
                Vector2 dir = p1 - p0;
                // A zero-length segment gets an arbitrary direction so that Normalize does not
                // divide by zero; its two caps then sit on the same point.
                if (dir == Vector2.Zero)
                    dir = Vector2.UnitX;
                dir.Normalize();
                // Left-hand perpendicular scaled to the radius. For example, from (0,0) to (10,0)
                // with radius 2, n is (0,2), so the quad's edges run at y = 2 and y = -2.
                Vector2 n = new Vector2(-dir.Y, dir.X) * lineRadius;

                // These two triangles cover the rectangle p0+n, p1+n, p1-n, p0-n.
                _AddTriangle(p0 + n, p1 + n, p1 - n, color);
                _AddTriangle(p1 - n, p0 - n, p0 + n, color);
                _AddCap(p1, n, color);
                // The start cap begins from -n, the opposite side, so the same sweep closes the
                // segment's other end.
                _AddCap(p0, -n, color);
            }

            // Nothing is drawn when count is zero or the list is empty, so the effect and device
            // state are left untouched.
            if (_vertices.Count == 0)
                return;

            _effect.World = Matrix.Identity;
            _effect.View = Matrix.Identity;
            _effect.Projection = viewProj;
            // With culling off, every triangle is drawn whatever its winding.
            _device.RasterizerState = RasterizerState.CullNone;
            _effect.CurrentTechnique.Passes[0].Apply();
            VertexPositionColor[] vertices = _vertices.ToArray();
            _device.DrawUserPrimitives(PrimitiveType.TriangleList, vertices, 0, vertices.Length / 3);
        }

        /// <summary>
        /// Half disc around center, from +n to -n turning away from the segment.
        /// </summary>
        void _AddCap(Vector2 center, Vector2 n, Color color)
        {
            for (int k = 0; k < CAP_SEGMENTS; ++k)
            {
                // a and b are neighbouring points on the arc, pi/8 apart. At k = 0, a is n itself;
                // at k = 7, b is n turned by pi, that is -n.
                Vector2 a = fgMath.RotatePoint(n, -MathHelper.Pi * k / CAP_SEGMENTS);
                Vector2 b = fgMath.RotatePoint(n, -MathHelper.Pi * (k + 1) / CAP_SEGMENTS);
                _AddTriangle(center, center + a, center + b, color);
            }
        }

        void _AddTriangle(Vector2 a, Vector2 b, Vector2 c, Color color)
        {
            _vertices.Add(new VertexPositionColor(new Vector3(a, 0), color));
            _vertices.Add(new VertexPositionColor(new Vector3(b, 0), color));
            _vertices.Add(new VertexPositionColor(new Vector3(c, 0), color));
        }
    }
}
