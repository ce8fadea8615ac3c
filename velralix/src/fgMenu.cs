/*
 * Menu text and image elements of a dialog. fgMenuText resolves its display string in
 * GenerateText: first from the dialog's text variables, otherwise a literal after a leading '§' or
 * a translation by id, formatted with parameter values. If the result contains '§' colour markers,
 * button names or newlines, it is split into child fgMenuText pieces, each positioned and aligned
 * per line. Draw renders either those pieces or the single string, with ids beginning "g_"
 * optionally replaced through a callback. fgMenuImage reuses the same fields, treating Id as a
 * texture name with an optional source rectangle, and draws the texture centred on Pos.
 * GenerateText must run before Draw for content to appear.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace velralix
{
	#region fgMenuText
	public class fgMenuText
	{
		public string Id;
		protected string _generated_text = "";
		public string GeneratedText
		{
			get
			{
				return _generated_text;
			}
		}

		/// <summary>
		/// Optional lets content files omit these fields and keep the defaults shown.
		/// </summary>
		[ContentSerializer(Optional = true)]
		public EFont EFont = EFont.Small;
		[ContentSerializer(Optional = true)]
		public Color Color = Color.White;
		[ContentSerializer(Optional = true)]
		public float Angle;

		public Vector2 Pos;

		/// <summary>
		/// Multiplies the alpha passed to Draw, e.g. 200 * 0.5 draws at 100.
		/// </summary>
		private float _alpha = 1.0f;
		public void SetAlpha(float a) { _alpha = a; }
		public float GetAlpha() { return _alpha; }

		public TextAlignment TextAlignment;

		[ContentSerializerIgnore]
		public bool Visible { get; set; }

		/// <summary>
		/// Child pieces built when the text contains '§'; null means the text is drawn as one
		/// string.
		/// </summary>
		List<fgMenuText> _colored_text = null;
		fgMenuInteraction _interaction;

		public void SetMenuInteraction(fgMenuInteraction.EAnimType anim_type, float anim_value_max, bool b_alpha_sine, Color overed_color, string message)
		{
			_interaction = new fgMenuInteraction(this, anim_type, anim_value_max, b_alpha_sine, overed_color, message);
		}

		/// <summary>
		/// Non-empty only while the interaction reports the element hovered and the left mouse
		/// button is pressed.
		/// </summary>
		public string MessageToSend
		{
			get
			{
				if (_interaction != null
					 && _interaction.Overed && fgInput.Get.IsMouseButtonPressed(fgInput.EMouseButton.LeftButton))
				{
					return _interaction.Message;
				}
				return "";
			}
		}

		public fgMenuText()
		{
			Visible = true;
		}
		/// <summary>
		/// Copies only id, position, alignment, font, colour and visibility. Angle, alpha,
		/// interaction and generated text keep their defaults.
		/// </summary>
		public fgMenuText(fgMenuText src)
		{
			this.Id = src.Id;
			this.Pos = src.Pos;
			this.TextAlignment = src.TextAlignment;
			this.EFont = src.EFont;
			this.Color = src.Color;
			this.Visible = src.Visible;
		}
		public fgMenuText(string id, Vector2 pos, TextAlignment ta)
		{
			this.Id = id;
			this.Pos = pos;
			this.TextAlignment = ta;
			Visible = true;
		}



		public virtual void GenerateText(List<fgTextVariables> ltv, bool disableERR)
		{
			List<string> param = new List<string>();
			if (_colored_text != null)
			{
				_colored_text.Clear();
				_colored_text = null;
			}

			// id on write on the dialog, with parametered text if necessary
			string orig_id = this.Id;
			_generated_text = "";

			/// first search in the ltv dialog's text variables structure.
			/// the one with the name of the id is the correct one (if exists)
			if (ltv != null)
			{
				for (int i = 0; i < ltv.Count; i++)
				{
					fgTextVariables tv = ltv[i];
					// An exact name match sets the text, and a later match overrides an earlier
					// one.
					if (Id == tv.Name)
					{
						_generated_text = tv.Value;
					}
					else if (tv.Name.Substring(0, tv.Name.Length - 1) == Id) // if not found, then we check again to detect parameters
					{
						param.Add(tv.Value);
					}
				}
			}

			/// else we look for a possible reference in the language file
			if (_generated_text == "") // not found, we can look in the generics
			{
				// let's see if we don't have text billion variables in the list (from 0 to 8)
				for (int i = param.Count; i < 9; i++)
					param.Add("{" + i + "}");

				/// search the string on the generic texts
				string translated_text = "";

				// A leading '§' marks the rest of the id as literal text rather than a translation
				// key.
				if (orig_id[0] == '§')
				{
					translated_text = orig_id.Remove(0, 1);
				}
				else
				{
					translated_text = fgInterface.Get.TranslatedTextFromId(orig_id);
				}

				if (param.Count > 0)
				{
					object[] p = null;
					p = new object[param.Count];
					for (int i = 0; i < param.Count; i++)
					{
						p[i] = param[i];
					}
					this._generated_text = System.String.Format(translated_text, p);
				}
				else
				{
					this._generated_text = System.String.Format(translated_text);
				}
				// With disableERR, translations beginning "[ERR]" yield empty text.
				if (disableERR && translated_text.StartsWith("[ERR]"))
				{
					this._generated_text = "";
				}
			}



			// Generate special commands
			if (this._generated_text.Contains('§'))
			{
				int last_cur_line_start = 0;
				Vector2 start_pos = Pos;
				Vector2 cur_pos = Pos;

				_colored_text = new List<fgMenuText>();
				Color current_color = Color;
				bool in_color = false;
				string txt_all = _generated_text;
				int start = 0;
				int nb_lines = 1;
				// Runs to Length inclusive so the final segment is flushed.
				for (int i = 0; i <= txt_all.Length; ++i)
				{
					if (i == txt_all.Length || txt_all[i] == '§' || txt_all[i] =='\n')
					{
						string txt = txt_all.Substring(start, i-start);
						if (txt.Length > 0)
						{
							fgMenuText new_mtPart = new fgMenuText();
							string button_name = fgMenuX360Button.ButtonNameToText(txt, true);
							if (button_name == null)
							{
								new_mtPart._generated_text = txt;
								new_mtPart.Color = current_color;
								new_mtPart.EFont = this.EFont;
								new_mtPart.Id = null;
								new_mtPart.Pos = cur_pos;

								// Advances by the measured width plus the font's spacing.
								cur_pos.X = cur_pos.X + new_mtPart.GetFont().MeasureString(new_mtPart.GeneratedText).X + new_mtPart.GetFont().Spacing;
							}
							else
							{
								new_mtPart._generated_text = button_name;
								new_mtPart.EFont = EFont.Buttons;
								new_mtPart.Id = null;
								// Button glyphs are raised by half the button font's line spacing,
								// adjusted by a per-button vertical shift.
								new_mtPart.Pos = cur_pos - new Vector2(0, fgInterface.Get.FontButtons.LineSpacing * 0.5f - fgMenuX360Button.GetVerticalShiftFromButtonName(txt));
								cur_pos.X = cur_pos.X + new_mtPart.GetFont().MeasureString(new_mtPart.GeneratedText).X * fgMenuX360Button.GetScaleFromButtonName(txt);
							}

							_colored_text.Add(new_mtPart);

						}

						// If we encounter a color change or a new line we must update the current line pos
						if (i == txt_all.Length)
							break;
						if (txt_all[i] == ('\n'))
						{
							// Aligns the pieces of the finished line, from the first piece of that
							// line to the end of the list.
							_UpdateColoredTextForLastLine(last_cur_line_start, (int)cur_pos.X);
							last_cur_line_start = _colored_text.Count;
							cur_pos.Y = cur_pos.Y + GetFont().LineSpacing;
							cur_pos.X = start_pos.X;
							nb_lines++;
						}
						else if (txt_all[i] == '§')
						{
							in_color = !in_color;
							if (in_color)
								current_color = _ComputeColor(txt_all, ref i);
							else
								current_color = Color;
						}
						// For an opening '§', _ComputeColor has already moved i past the colour
						// code, so the next segment begins after it.
						start = i + 1;
					}
				}
				// compute last line alignment
				_UpdateColoredTextForLastLine(last_cur_line_start, (int)cur_pos.X);

				// Vertical centring, e.g. line spacing 20 and 3 lines give 10 - 20*2/2 = -10.
				int center_shift_f = 0;
				if (TextAlignment == TextAlignment.Center)
				{
					center_shift_f = GetFont().LineSpacing / 2;
					center_shift_f -= GetFont().LineSpacing * (nb_lines-1) / 2;
				}
				for (int j = 0; j < _colored_text.Count; j++)
				{
					_colored_text[j].Pos.Y += center_shift_f;
				}
			}
		}

		/// <summary>
		/// Shifts a line's pieces by alignment. For Center, a line ending at 300 with Pos.X 100
		/// moves by -100. For Right, the shift is the full width less the trailing spacing added
		/// after the last piece.
		/// </summary>
		void _UpdateColoredTextForLastLine(int cur_line_start, int end_position)
		{
			int shitf_in_x = 0;
			// if justified compute the shift to do
			if (TextAlignment == TextAlignment.Center)
			{
				shitf_in_x = -(int)(end_position - Pos.X) / 2;
			}
			else if (TextAlignment == TextAlignment.Right)
			{
				shitf_in_x = -(int)(end_position - Pos.X - GetFont().Spacing);
			}
			for (int i = cur_line_start; i < _colored_text.Count; i++)
			{
				_colored_text[i].Pos.X += shitf_in_x;
			}
		}
		/// <summary>
		/// The character after '§' is skipped. 'X', 'Y' or 'Z' at offset 2 picks a highlight colour
		/// and leaves iss on that letter. Otherwise the six hex digits at offsets 2 to 7 give
		/// opaque RGB, and iss ends on the last digit.
		/// </summary>
		Color _ComputeColor(string text, ref int iss)
		{
			if (text[iss + 2] == 'X')
			{
				iss = iss + 2;
				return fgInterface.Get.TextHighlightColor;
			}
			else if (text[iss + 2] == 'Y')
			{
				iss = iss + 2;
				return fgInterface.Get.TextHighlightColor2;
			}
			else if (text[iss + 2] == 'Z')
			{
				iss = iss + 2;
				return fgInterface.Get.TextHighlightColor3;
			}
			else
			{
				//§aaRRGGBB
				Color retval = new Color(
					Convert.ToInt32(text.Substring(iss + 2, 2), 16),
					Convert.ToInt32(text.Substring(iss + 4, 2), 16),
					Convert.ToInt32(text.Substring(iss + 6, 2), 16)
					);
				iss = iss + 7;
				return retval;
			}
		}

		/// <summary>
		/// Left- and right-aligned text treat Pos.Y as the bottom edge, while centred text treats
		/// it as the middle. Empty text is measured as a space so the rectangle keeps a height.
		/// </summary>
		public virtual Rectangle ComputeBoundingRectangle()
		{
			// on mesure le texte
			Vector2 measures = GetFont().MeasureString(GeneratedText.Length == 0 ? " " : GeneratedText);

			// on affecte au rectangle son centre (pour simplifier les traitements
			Vector2 origin = Vector2.Zero;
			origin.Y = (this.TextAlignment == velralix.TextAlignment.Center) ? (int)measures.Y / 2f : (int)measures.Y;
			if (this.TextAlignment == velralix.TextAlignment.Right) origin.X = measures.X;
			else if (this.TextAlignment == velralix.TextAlignment.Center) origin.X = measures.X / 2;

			origin = Pos - origin;

			return new Rectangle((int)origin.X, (int)origin.Y, (int)measures.X, (int)measures.Y);
		}

		public virtual SpriteFont GetFont()
		{
			switch (EFont)
			{
				case EFont.Small:
					return fgInterface.Get.FontSmall;
				case EFont.Medium:
					return fgInterface.Get.FontMedium;
				case EFont.Large:
					return fgInterface.Get.FontLarge;
				case EFont.Buttons:
					return fgInterface.Get.FontButtons;
				default:
					return null;
			}
		}


		public virtual void Update(float delta_time)
		{
			if (_interaction != null)
			{
				_interaction.Update(delta_time);
			}
		}

		public virtual void Draw(fgMenuDialog dialog, SpriteBatch sb, Vector2 pos_dlg, byte alpha, float angle, float scale)
		{
			alpha = (byte)(alpha * _alpha);
			angle += Angle;

			string text_to_draw = this._generated_text;
			// Ids starting with "g_" take their text from the game callback, except while editing.
			if (Id != null)
				if (Id.StartsWith("g_") && fgInterface.Get.GameTextsCallback != null && !fgInterface.Get.IsInEdition)
				{
					text_to_draw = fgInterface.Get.GameTextsCallback(dialog, this, sb, pos_dlg, alpha);
				}

			// Pieces have a null Id, so they never go through the callback, and callback text is
			// unused when pieces exist.
			if (_colored_text != null)
			{
				for (int i = 0; i < _colored_text.Count; ++i)
				{
					_colored_text[i].Draw(dialog, sb, pos_dlg, alpha, angle, scale);
				}
			}
			else if (text_to_draw != null)
			{
				if (EFont == EFont.Buttons)
				{
					scale *= fgMenuX360Button.GetScaleFromButtonName(
					fgMenuX360Button.TextToButtonName(_generated_text, false));
				}
				fgInterface.Get.DrawText(sb, GetFont(), Pos + pos_dlg, text_to_draw, TextAlignment, Color * (alpha / 255.0f), angle, scale);
			}
		}
	}
	#endregion

	#region fgMenuImage
	public class fgMenuImage : fgMenuText
	{
		Texture2D _texture;
		Rectangle _rect = new Rectangle();

		public fgMenuImage()
		{ }

		/// <summary>
		/// Clearing the texture makes the next GenerateText load it again.
		/// </summary>
		public void ForceReload()
		{
			_texture = null;
		}

		public fgMenuImage(string rsc_name, Vector2 pos)
			: base(rsc_name, pos, TextAlignment.Center)
		{ }



		public override void GenerateText(List<fgTextVariables> ltv, bool DisableERR)
		{
			// Loads only once; later calls do nothing until ForceReload.
			if (_texture == null)
			{
				// Id is "name" or "name x y w h". The name is tried as given, then under "dlg/".
				string[] id = this.Id.Split(' ');
				_generated_text = "";

				this._texture = fgGame.Get.TryLoadContent<Texture2D>(id[0]);
				if (_texture == null)
					this._texture = fgGame.Get.TryLoadContent<Texture2D>("dlg/" + id[0]);


				// Exactly five tokens give a source rectangle; otherwise the whole texture is
				// used, and a missing texture leaves the previous rectangle.
				if (id.Length == 5)
				{
					_rect = new Rectangle(Convert.ToInt32(id[1]), Convert.ToInt32(id[2]), Convert.ToInt32(id[3]), Convert.ToInt32(id[4]));
				}
				else
				{
					if (_texture != null)
						_rect = new Rectangle(0, 0, this._texture.Width, _texture.Height);
				}
			}
		}


		public override void Draw(fgMenuDialog dialog, SpriteBatch sb, Vector2 pos_dlg, byte alpha, float angle, float scale)
		{
			alpha = (byte)(alpha * GetAlpha());
			if (_texture != null)
			{
				// Centred on Pos plus the dialog offset, with a zero origin, so rotation turns
				// around the top-left corner.
				sb.Draw(_texture, Pos + pos_dlg - new Vector2(_rect.Width / 2, _rect.Height / 2), _rect, Color * ((float)alpha / 255.0f), angle, Vector2.Zero, scale, SpriteEffects.None, 0);
			}
		}

		public override Rectangle ComputeBoundingRectangle()
		{
			return new Rectangle((int)Pos.X - _rect.Width / 2, (int)Pos.Y - _rect.Height / 2, _rect.Width, _rect.Height);
		}
	}
	#endregion
}
