/*
 * Defines a menu button that draws a background sprite under the text drawn by fgMenuText. The
 * button fades between its normal and highlighted looks as dialog focus moves to or away from it.
 * The highlight amount comes from the time since the dialog's last focus change, eased over 150
 * ms, and sets the text color, the sprite opacities and a slight pulsing scale. Sprites come
 * either from a custom texture that LoadContent splits into halves or from fgInterface's shared
 * button sprites. The bounding rectangle is either a custom one kept relative to Pos, which the
 * EDIT methods create and adjust, or the button sprite's size centered on the text rectangle.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;

namespace velralix
{
    /// <summary>
    /// A menu button
    /// </summary>
    public class fgMenuButton : fgMenuText
    {
        public fgMenuButton()
        {}

        /// <summary>
        /// The loaded custom sprites are not copied, so the copy uses the shared interface sprites
        /// until its own LoadContent runs.
        /// </summary>
        public fgMenuButton(fgMenuButton src) : base(src)
        {
            MessageConfirm = src.MessageConfirm;
            Enabled = src.Enabled;
            CustomSprite = src.CustomSprite;
        }

        public fgMenuButton(string id, Vector2 pos, string msg_confirm)
            : base(id, pos, velralix.TextAlignment.Center)
        {
            MessageConfirm = msg_confirm;
        }

        fgDrawSprite _custom_sprite;
        fgDrawSprite _custom_sprite_over;

        // Loading custom sprites
        public void LoadContent()
        {
            // The texture is looked up by name first and then under "dlg/". Its top half becomes
            // the normal sprite and its bottom half the highlighted one, so a 200x120 texture
            // gives two 200x60 frames. If neither load works, CustomSprite is cleared and the
            // shared sprites are used.
            if (CustomSprite != "")
            {
                Texture2D texture = fgGame.Get.TryLoadContent<Texture2D>(CustomSprite);
                if (texture == null)
                    texture = fgGame.Get.TryLoadContent<Texture2D>("dlg/" + CustomSprite);
                if (texture != null)
                {
                    _custom_sprite = new fgDrawSprite(texture, new Rectangle(0, 0, texture.Width, texture.Height / 2));
                    _custom_sprite_over = new fgDrawSprite(texture, new Rectangle(0, texture.Height / 2, texture.Width, texture.Height / 2));
                }
                else
                {
                    CustomSprite = "";
                }

            }
            else
            {
                _custom_sprite_over = _custom_sprite = null;
            }
        }        

        /// <summary>
        /// A custom sprite takes precedence; without one, the interface's shared sprite is used.
        /// </summary>
        fgDrawSprite ButtonSpriteOver
        {
            get { return _custom_sprite_over ?? fgInterface.Get.ButtonSpriteOver; }
        }

        fgDrawSprite ButtonSprite
        {
            get { return _custom_sprite ?? fgInterface.Get.ButtonSprite; }
        }

        public string MessageConfirm = "";
        /// <summary>
        /// Enabled is not read from content files, and a disabled button draws nothing at all, text
        /// included.
        /// </summary>
        [ContentSerializerIgnore] public bool Enabled = true;
        [ContentSerializer(Optional = true)]
        public string CustomSprite = "";

        public override void Draw(fgMenuDialog dialog, SpriteBatch sb, Vector2 pos_dlg, byte alpha, float angle, float scale)
        {
            if (Enabled)
            {
                float last_focus_change = dialog.TimeSinceLastFocusChange;

                float cursor_lerp_value = 0;
                // The highlight ramps from 0 to 1 for the newly focused button and from 1 to 0 for
                // the previously focused one. 75 ms after a change it is 0.5 either way, and
                // SmoothStep then eases the curve. Every other button stays at 0.
                if (dialog.FocusedButton == this || dialog.LastFocusedButton == this)
                {
                    //  This interpolation take 150 ms
                    if (last_focus_change < 0.15f)
                        cursor_lerp_value = last_focus_change / 0.15f;
                    else
                        cursor_lerp_value = 1;

                    //  if last focused button, revert to 0
                    if (dialog.LastFocusedButton == this)
                        cursor_lerp_value = 1 - cursor_lerp_value;

                    cursor_lerp_value = MathHelper.SmoothStep(0, 1, cursor_lerp_value); // smooth the curve
                }

                // The text color follows the highlight, from the interface's default color to its
                // selected color. The scale below adds a sine term weighted by the highlight, so
                // unfocused buttons do not pulse.
                Color = Color.Lerp(fgInterface.Get.DefaultColor, fgInterface.Get.SelectedBtnColor, cursor_lerp_value);

                //  adding blinking
                float blinking = scale + cursor_lerp_value * fgMath.SineCurve(last_focus_change, .5f, 0, .05f);

                Rectangle bounding_rect = ComputeBoundingRectangle();
                // Sprites are centered on the bounding rectangle's center, offset by the dialog's
                // position.
                Vector2 draw_pos = new Vector2(bounding_rect.Center.X, bounding_rect.Center.Y) + pos_dlg;

                // In ADD mode the normal sprite stays fully visible and the highlighted sprite
                // fades in over it as the highlight rises.
                if (fgInterface.Get.ButtonAnimType == ButtonAnimType.ADD)
                {
                    if (ButtonSprite != null)
                        ButtonSprite.DrawCenteredRotatedScaled(sb, draw_pos, angle, Color.White * ((float)alpha / 255), blinking);
                    if (ButtonSpriteOver != null)
                        ButtonSpriteOver.DrawCenteredRotatedScaled(sb, draw_pos, angle, Color.White * (((float)alpha * cursor_lerp_value) / 255), blinking);
                }
                else
                {
                    // Otherwise the normal sprite's opacity comes from fgMath.LerpClamp of the
                    // highlight, while the highlighted sprite still uses the highlight directly.
                    float cursor_lerp_value1 = fgMath.LerpClamp(cursor_lerp_value, 0.5f, 1, 1, 0);

                    if (ButtonSprite != null)
                        ButtonSprite.DrawCenteredRotatedScaled(sb, draw_pos, angle, Color.White * (((float)alpha * cursor_lerp_value1) / 255), blinking);
                    if (ButtonSpriteOver != null)
                        ButtonSpriteOver.DrawCenteredRotatedScaled(sb, draw_pos, angle, Color.White * (((float)alpha * cursor_lerp_value) / 255), blinking);
                }

                // The text is drawn last, on top of the sprites, using the original scale and not
                // the pulsing one.
                base.Draw(dialog, sb, pos_dlg, alpha, angle, scale);
            }
        }

        [ContentSerializer(Optional = true)]
        public bool LeftRight = false;

        /// <summary>
        /// A width of zero means no custom rectangle is set; the stored X and Y are offsets from
        /// Pos.
        /// </summary>
        [ContentSerializer(Optional = true)]
        public Rectangle CustomBoundingRectangle = new Rectangle();

        public override Rectangle ComputeBoundingRectangle()
        {
            // For example, a custom rectangle of (-50,-20,100,40) with Pos at (300,200) gives
            // (250,180,100,40).
            if (CustomBoundingRectangle.Width != 0)
                return new Rectangle(CustomBoundingRectangle.X + (int)Pos.X, CustomBoundingRectangle.Y + (int)Pos.Y, CustomBoundingRectangle.Width, CustomBoundingRectangle.Height);
            
            // Without a custom rectangle, the button sprite's size is centered on the text
            // rectangle's center. A 200x60 sprite around (400,300) gives (300,270,200,60).
            Point p = base.ComputeBoundingRectangle().Center;
            return new Rectangle() { X = p.X - (int)(ButtonSprite.Width*0.5f), Y = p.Y - (int)(ButtonSprite.Height*0.5f), Width = ButtonSprite.Width, Height = ButtonSprite.Height };
        }

        /// <summary>
        /// Resizing grows both sides equally: a change of (10,6) adds 10 to the width and 6 to the
        /// height, and shifts X by -5 and Y by -3.
        /// </summary>
        public void EDITScaleCustomBoundingRect(Vector2 change)
        {
            if (CustomBoundingRectangle.Width == 0)
            {
                // The first edit copies the computed size and centers it on Pos, whatever position
                // the computed rectangle had.
                CustomBoundingRectangle = ComputeBoundingRectangle();
                CustomBoundingRectangle.X = -CustomBoundingRectangle.Width / 2;
                CustomBoundingRectangle.Y = -CustomBoundingRectangle.Height / 2;
            }

            CustomBoundingRectangle.Width += (int)change.X;
            CustomBoundingRectangle.Height += (int)change.Y;
            CustomBoundingRectangle.X -= (int)change.X / 2;
            CustomBoundingRectangle.Y -= (int)change.Y / 2;
        }

        /// <summary>
        /// Moves the custom rectangle relative to Pos, first creating it from the computed one in
        /// the same way as EDITScaleCustomBoundingRect.
        /// </summary>
        public void EDITMoveCustomBoundingRect(Vector2 change)
        {
            if (CustomBoundingRectangle.Width == 0)
            {
                CustomBoundingRectangle = ComputeBoundingRectangle();
                CustomBoundingRectangle.X = -CustomBoundingRectangle.Width / 2;
                CustomBoundingRectangle.Y = -CustomBoundingRectangle.Height / 2;
            }

            CustomBoundingRectangle.X += (int)change.X;
            CustomBoundingRectangle.Y += (int)change.Y;
        }
    }
}
