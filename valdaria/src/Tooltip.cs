/*
 * Shows a text box during a window of level time. It fades in and out over FADE_IN_TIME and draws
 * a shared background, an optional icon and localized text. Draw must run inside a sprite batch
 * and sets the colour that DrawText then uses for the button label, which is drawn outside the
 * batch.
 */
using Microsoft.Xna.Framework;

using velralix;
using swg18Shared;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Content;

namespace valdaria
{
    public class Tooltip
    {
		/// <summary>
		/// Used for both the fade in at the start and the fade out at the end.
		/// </summary>
		public const float FADE_IN_TIME = 0.3f;

		//***************************************
		//* member variables
		//***************************************

		public Vector2 Pos = new Vector2();
		public fgMenuText Text;
		/// <summary>
		/// StartTime and EndTime are compared with Spawner LevelTime, so the window freezes
		/// whenever the level time is held.
		/// </summary>
		public float StartTime = 0;
		public float EndTime = 0;

		public fgDrawSprite Sprite;

		public Buttons Button = Buttons.BigButton;
		
		/// <summary>
		/// Shared by all tooltips and read without a null check, so it must be assigned before any
		/// Draw or DrawText.
		/// </summary>
		public static fgDrawSprite Background;
		public fgDrawSprite[] AddSprites;
		
		TextAlignment TextAlignment = TextAlignment.Center;

		//***************************************
		//* accessors
		//***************************************

		int IconSpacing { get { return (this.Sprite == null) ? 0 : this.Sprite.Width - 50; } }

		//***************************************
		//* public functions
		//***************************************

		public Tooltip(Vector2 p, string db_id, float start_time, float time_on_screen, Buttons btn, TextAlignment ta) 
		{ 
			_Init(p, db_id, start_time, time_on_screen, ta); 
			Button = btn;
		}

		public Tooltip(Vector2 p, string db_id, float start_time, float time_on_screen, fgDrawSprite spr, TextAlignment ta) 
		{ 
			_Init(p, db_id, start_time, time_on_screen, ta); 
			Sprite = spr;
		}

		void _Init(Vector2 p, string db_id, float start_time, float time_on_screen, TextAlignment ta)
		{
			Pos = p;

			StartTime = start_time;
			// Example: a start of 0.7 and 4.5 s on screen end at 5.2.
			EndTime = StartTime + time_on_screen;

			TextAlignment = ta;

			Text = new fgMenuText(db_id, p, TextAlignment.Center);
			Text.GenerateText(null, false);
			Text.EFont = EFont.Medium;
		}

		//------------------------------------------------------------------

		Color _color;

		public void Draw(SpriteBatch sb)
		{
			float cur_time = Spawner.Get.LevelTime;

			if (cur_time >= this.StartTime && cur_time <= this.EndTime)
			{
				float alpha = 1f;

				if (cur_time < this.StartTime + FADE_IN_TIME)
				{
					// Example, with a window of 0.7 to 5.2: alpha is 0.5 at 0.85 and again at
					// 5.05. If a window is shorter than 0.6 s, the fade out overrides the fade in.
					alpha = fgMath.Lerp(cur_time - this.StartTime, 0, FADE_IN_TIME, 0, 1);
				}

				if (cur_time > this.EndTime - FADE_IN_TIME)
				{
					alpha = fgMath.Lerp(cur_time - (this.EndTime - FADE_IN_TIME), 0, FADE_IN_TIME, 1, 0);
				}

				// Float constructor, so alpha in 0..1 becomes the byte alpha used by the text
				// below.
				_color = new Color(1, 1, 1, alpha);

				if (this.Button == Buttons.BigButton && this.Sprite == null)
				{
					Background.DrawCenteredRotated(sb, Pos, 0, _color);
				}
				else
				{
					Background.DrawCenteredRotated(sb, this.Pos, 0, _color);

					if (Sprite != null)
					{
                        // Places the icon 35 px inside the left edge of the background.
                        Sprite.DrawCenteredRotated(sb, this.Pos + new Vector2(-Background.Width * 0.5f + Sprite.Width * 0.5f + 35, 0), 0, _color);
                    }
				}

				// Text is shifted right by the icon width minus 50, or not at all when there is no
				// icon.
				Text.Draw(null, sb, new Vector2(IconSpacing, 0), _color.A, 0f, 1f);

                if (AddSprites != null)
                {
                    AddSprites[0].DrawCenteredRotated(sb, new Vector2(200, 200), 0, _color);
                }
			}
		}

		//------------------------------------------------------------------

		public void DrawText()
		{
			float cur_time = Spawner.Get.LevelTime;

			// DrawText must follow Draw in the same frame, since it reuses _color. BigButton means
			// no button label is drawn.
			if (cur_time >= this.StartTime && cur_time <= this.EndTime && this.Button != Buttons.BigButton)
			{
				// The label sits left of centre, at the same horizontal offset as the icon
				// spacing.
				fgDebug.Get.DrawText(this.Pos - new Vector2(Background.Width * 0.5f - this.IconSpacing, 0),
					fgMenuX360Button.ButtonToText(this.Button), this._color, TextAlignment.Center,
					fgInterface.Get.FontButtons);
			}
		}

	};
}
