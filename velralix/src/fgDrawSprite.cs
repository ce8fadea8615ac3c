 /*
  * Pairs a texture with a source rectangle and a rotation origin, and forwards every draw to
  * fgDraw's static SpriteBatch helpers. Callers then pass only a SpriteBatch, a position and a
  * transform. Draw, DrawRotated and DrawRotatedScaled treat the position as the top-left corner
  * and convert it to a center before forwarding.
  */
 using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
 using Microsoft.Xna.Framework.Content;


namespace velralix
{
    public class fgDrawSprite
    {
        private Texture2D _texture;

        // source_uv.x is the horizontal start position in the texture to draw in pixel space (> 0)
        public Rectangle SourceUV;

        public Vector2 RotationOrigin;

        public int     Width  { get { return SourceUV.Width;  } }
        public int     Height { get { return SourceUV.Height; } }

        /// <summary>
        /// The texture is write-only through this property; GetTexture reads it back.
        /// </summary>
        public Texture2D Texture { set { _texture = value; } }
        public Texture2D GetTexture() { return _texture; }

        /// <summary>
        /// Leaves SourceUV empty and RotationOrigin at zero until they are assigned.
        /// </summary>
        public fgDrawSprite()
        {
            _texture     = null;
        }

        // uses all the texture
        public fgDrawSprite(Texture2D text)
        {
            _texture     = text;
            SourceUV     = new Rectangle(0, 0, text.Width, text.Height);
            // Origin at the center of the whole texture: a 64x32 texture gives (32, 16).
            RotationOrigin = new Vector2(SourceUV.Width / 2, SourceUV.Height / 2);
        }

        public fgDrawSprite(Texture2D text, Rectangle source_uv, Vector2 rotation_origin)
        {
            _texture       = text;
            SourceUV       = source_uv;
            RotationOrigin = rotation_origin;
        }

        public fgDrawSprite(Texture2D text, Rectangle source_uv)
        {
            _texture       = text;
            SourceUV       = source_uv;
            RotationOrigin = new Vector2(source_uv.Width / 2, source_uv.Height / 2);
        }

        public void Draw(SpriteBatch sb, Vector2 p)
        {
            // Converts top-left to center: a 64x32 sprite at (10, 10) is drawn centered on (42,
            // 26).
            DrawCentered(sb, new Vector2(p.X + SourceUV.Width / 2, p.Y + SourceUV.Height / 2));
        }

        public void DrawRotated(SpriteBatch sb, Vector2 p, float angle)
        {
            DrawCenteredRotated(sb, new Vector2(p.X + SourceUV.Width / 2, p.Y + SourceUV.Height / 2), angle, Color.White);
        }

        public void DrawRotatedScaled(SpriteBatch sb, Vector2 p, float angle, float scale)
        {
            DrawCenteredRotatedScaled(sb, new Vector2(p.X + SourceUV.Width / 2, p.Y + SourceUV.Height / 2), angle, Color.White, scale);
        }

        public void DrawCentered(SpriteBatch sb, Vector2 p)
        {
            fgDraw.DrawCentered(sb, _texture, SourceUV, p);
        }

        public void DrawCenteredRotated(SpriteBatch sb, Vector2 p, float angle, Color c)
        {
            // Draws at scale 1.
            DrawCenteredRotatedScaled(sb, p, angle, c, 1.0f);
        }

        public void DrawCenteredRotatedScaled(SpriteBatch sb, Vector2 p, float angle, Color c, float scale)
        {
            // fgDraw.DrawCenteredRotated takes colour before scale, the reverse of this method's
            // order.
            fgDraw.DrawCenteredRotated(sb, _texture, SourceUV, p, angle, RotationOrigin, c, scale);
        }

        public void DrawCenteredRotatedScaledXY(SpriteBatch sb, Vector2 p, float angle, Color c, Vector2 scale)
        {
            fgDraw.DrawCenteredRotatedScaledXY(sb, _texture, SourceUV, p, angle, RotationOrigin, scale, c);
        }

        public void DrawCenteredRotatedFlipped(SpriteBatch sb, Vector2 p, float angle, Color c, SpriteEffects flip)
        {
            fgDraw.DrawCenteredRotatedFlipped(sb, _texture, SourceUV, p, angle, RotationOrigin, flip, c);
        }
    }
}
