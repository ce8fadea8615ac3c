/*
 * Animated floating texts. Each AnimText takes a lifetime, alpha and scale curves, an optional
 * vertical drift and a color from its EAnimTextType. Update ages it, and Draw samples those curves
 * at its age divided by its lifetime. In per-letter mode every character gets its own staggered
 * age, center and fixed position, so letters appear one after another. The AnimTexts manager loads
 * the font and curves that AnimText reads while it is constructed, so its LoadContent has to run
 * before any text is created. The manager keeps the live list, drops texts whose MustDie turns
 * true during Update, and draws the rest inside one SpriteBatch pass.
 */
using System.Collections.Generic;
using velralix;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using System.Text;

namespace valdaria
{
    public class AnimText
    {
        EAnimTextType ATT;
        public Vector2 Position;
        public StringBuilder Text;

        /// <summary>
        /// Overwritten in _Init by the constructor argument, and for some types again by a fixed
        /// color.
        /// </summary>
        public Color Color = Color.White;
        /// <summary>
        /// Seconds since creation; the text is finished once this reaches _ttl, the total lifetime
        /// in seconds.
        /// </summary>
        float _age = 0f;
        float _ttl = 1f;
        /// <summary>
        /// Lifetime of one letter in per-letter mode; the gap _ttl - _letter_ttl is spread over the
        /// letters as start delays.
        /// </summary>
        float _letter_ttl = 1f;
        /// <summary>
        /// Multiplier on each preceding letter's width during layout; below 1 neighbouring letters
        /// overlap.
        /// </summary>
        float _letters_spacing = 1f;

        /// <summary>
        /// Both are sampled with a 0..1 life fraction; the alpha result is scaled to 0..255 and the
        /// scale result goes straight to DrawString.
        /// </summary>
        Curve _alpha;
        Curve _scale;

        /// <summary>
        /// Optional drift curves: a null curve means no movement on that axis, otherwise its value
        /// is multiplied by _move_x or _move_y. Here only _y is assigned, for SMALL_POINTS and
        /// TIME_BONUS.
        /// </summary>
        Curve _x;
        Curve _y;
        float _move_x = 0f;
        float _move_y = 0f;

        /// <summary>
        /// Half the measured size of the whole text, used as the draw origin so the text is
        /// centered on Position and scales around its middle.
        /// </summary>
        Vector2 _center;

        /// <summary>
        /// When set, the three arrays below hold one entry per character of Text as it was at
        /// construction time.
        /// </summary>
        bool _b_letter;
        int _length;
        Vector2[] _letters_centers;
        float[] _letters_ages;
        Vector2[] _letters_positions;

        /// <summary>
        /// Polled by AnimTexts.Update, which removes the text as soon as this becomes true.
        /// </summary>
        public bool MustDie
        {
            get
            {
                return (_age >= _ttl);
            }
        }

        /// <summary>
        /// Reads the font and curves from GMGame.Get.AnimTexts, so that manager's content must
        /// already be loaded.
        /// </summary>
        public AnimText(StringBuilder text, Vector2 pos, EAnimTextType att, Color c)
        {
            _Init(text, pos, att, c);
        }

        void _Init(StringBuilder text, Vector2 pos, EAnimTextType att, Color c)
        {
            Text        = text;
            Position    = pos;
            ATT         = att;
            Color       = c;

            // Each case sets the lifetime and curves. The per-letter types set _letter_ttl below
            // _ttl to leave time for the stagger, and the last two groups replace the color
            // argument with OrangeRed or LimeGreen.
            switch (ATT)
            {
                case EAnimTextType.NICE_SHOT:
                    _ttl = 2f;
                    _alpha = GMGame.Get.AnimTexts.Curve0_1_0_20pct;
                    _scale = GMGame.Get.AnimTexts.Curve05_1_5;
                    break;
                case EAnimTextType.SMALL_POINTS:
                case EAnimTextType.TIME_BONUS:
                    _letters_spacing = 0.85f;
                    _ttl = 2.8f;
                    _b_letter = true;
                    // 0.4 s of the 2.8 s life is left for staggering the letter starts.
                    _letter_ttl = _ttl - 0.4f;
                    _y = GMGame.Get.AnimTexts.Curve1_0;
                    // Vertical drift of up to 30 units, scaled by the _y curve value.
                    _move_y = 30f;
                    _alpha = GMGame.Get.AnimTexts.Curve0_1_0;
                    _scale = GMGame.Get.AnimTexts.Curve0_3_Exp;
                    break;
                case EAnimTextType.STANDARD:
                    _ttl = 1.8f;
                    _b_letter = true;
                    _letter_ttl = _ttl - 0.4f;
                    _alpha = GMGame.Get.AnimTexts.Curve0_1_0_QuickTo1;
                    _scale = GMGame.Get.AnimTexts.Curve0_1_0_QuickTo1;
                    break;
                case EAnimTextType.READY:
                    _ttl = 2.5f;
                    _b_letter = true;
                    _letter_ttl = 2.0f;
                    _alpha = GMGame.Get.AnimTexts.Curve0_1_0;
                    _scale = GMGame.Get.AnimTexts.Curve0_3_Exp;
                    break;
                case EAnimTextType.PTSBONUS:
                    _letters_spacing = 0.7f;
                    _ttl = 1.6f;
                    _b_letter = true;
                    _letter_ttl = 1.4f;
                    _alpha = GMGame.Get.AnimTexts.Curve0_1_0_QuickTo1;
                    _scale = GMGame.Get.AnimTexts.Curve0_1_0_QuickTo1;
                    break;
                case EAnimTextType.MISS_BEAR:
                case EAnimTextType.FEED_TROLL:
                case EAnimTextType.BAD_SLAP:
                    _letters_spacing = 1f;
                    _ttl = 0.9f;
                    _alpha = GMGame.Get.AnimTexts.Curve0_1_0_QuickTo1;
                    _scale = GMGame.Get.AnimTexts.Curve0_1_0_QuickTo1;
                    Color = Color.OrangeRed;
                    break;
                case EAnimTextType.FEED_BEAR:
                case EAnimTextType.SLAP_TROLL:
                    _letters_spacing = 1f;
                    _ttl = 0.95f;
                    _alpha = GMGame.Get.AnimTexts.Curve0_1_0_20pct;
                    _scale = GMGame.Get.AnimTexts.Curve05_1_5;
                    Color = Color.LimeGreen;
                    break;
            }

            // Measured once here; later changes to Text do not update it.
            _center = GMGame.Get.AnimTexts.Font.MeasureString(Text) * 0.5f;

            if (_b_letter)
            {
                // The length is captured once, and the arrays and Draw's loop use this count
                // rather than Text's current length.
                _length = Text.Length; 
                _letters_centers    = new Vector2[_length];
                _letters_ages       = new float[_length];
                _letters_positions  = new Vector2[_length];
                
                // Set ages
                float age = (_ttl - _letter_ttl);
                // Per-letter start delay. With STANDARD (1.8 s life, 1.4 s per letter) and 4
                // letters the step is 0.1 s, so letters start at ages 0, -0.1, -0.2 and -0.3, and
                // the last one ends at overall age 1.7, before the text dies at 1.8. An empty text
                // runs neither loop.
                age /= _length;
                for (int i = 0; i < _length; ++i)
                {
                    _letters_centers[i] = GMGame.Get.AnimTexts.Font.MeasureString(Text[i].ToString()) * 0.5f;
                    // A negative start age keeps the letter hidden in Draw until its age climbs to
                    // 0.
                    _letters_ages[i] = -i * age;
                }

                // Set poses
                float start_x = _center.X;
                // Each letter starts from Position.X minus half the full width. It adds the widths
                // of all earlier letters (center X times 2) times the spacing, plus its own half
                // width because it is drawn around its center. Y stays at Position.Y.
                for (int i = 0; i < _length; ++i)
                {
                    _letters_positions[i] = Position;
                    _letters_positions[i].X -= start_x;

                    for (int j=0;j<i;++j)
                    {
                        // Example: Position.X 100, full width 40, two letters 20 wide, spacing
                        // 0.85. Letter 0 sits at 100 - 20 + 10 = 90 and letter 1 at 100 - 20 + 17
                        // + 10 = 107, so the row ends 3 units short of the measured width.
                        _letters_positions[i].X += _letters_centers[j].X * 2 * _letters_spacing;
                    }

                    _letters_positions[i].X += _letters_centers[i].X;
                }
            }
        }

        /// <summary>
        /// The overall age and every letter's age grow by the same step, so the stagger offsets
        /// between letters stay constant.
        /// </summary>
        public void Update(float delta_time)
        {
            _age += delta_time;

            if (_b_letter)
            {
                for (int i = 0; i < _length; ++i)
                {
                    _letters_ages[i] += delta_time;
                    
                }
            }
        }

        public void Draw(SpriteBatch sb)
        {
            // Set moves
            float age_01 = (_age / _ttl);
            // The drift uses the whole text's life fraction, so all letters move together; only
            // the per-letter branch adds it.
            Vector2 move = Vector2.Zero; 
            if (_y != null)
            {
                move.Y = _y.Evaluate(age_01) * _move_y;
            }
            if (_x != null)
            {
                move.X = _x.Evaluate(age_01) * _move_x;
            }

            // Set scale & alpha
            if (_b_letter)
            {
                for (int i = 0; i < _length; ++i)
                {
                    // Each letter uses its own life fraction, and outside 0..1 it is either still
                    // waiting or finished and is not drawn. For example, with _letter_ttl 1.4 a
                    // letter at age -0.1 is skipped, and one at age 0.7 samples the curves at 0.5.
                    float letter_age_01 = (_letters_ages[i] / _letter_ttl);
                    if ((letter_age_01 >= 0f) && (letter_age_01 <= 1f))
                    {
                        float el_scale = _scale.Evaluate(letter_age_01);
                        // The 0..1 alpha becomes a byte by truncation, so 0.5 gives 127.
                        float el_alpha = _alpha.Evaluate(letter_age_01);

                        // The shared game StringBuilder is emptied and refilled with just this
                        // character, so DrawString gets a one-letter text without a new string.
                        fgGame.Get.StringBuilder.Length = 0;
                        fgGame.Get.StringBuilder.Append(Text[i]);

                        // Draw
                        sb.DrawString(GMGame.Get.AnimTexts.Font,
                                      fgGame.Get.StringBuilder,
                                      _letters_positions[i] + move,
                                      new Color(Color.R, Color.G, Color.B, (byte)(el_alpha * 255)),
                                      0,
                                      _letters_centers[i],
                                      el_scale,
                                      SpriteEffects.None, 0.5f);
                    }
                }
            }
            else
            {
                // Whole-text mode: a single draw at Position with the text's center as origin; the
                // drift is not applied in this branch.
                float el_age_01 = (_age / _ttl);
                float el_scale = _scale.Evaluate(el_age_01);
                float el_alpha = _alpha.Evaluate(el_age_01);

                // Draw
                sb.DrawString(GMGame.Get.AnimTexts.Font,
                                Text,
                                Position,
                                new Color(Color.R, Color.G, Color.B, (byte)(el_alpha * 255)),
                                0,
                                _center,
                                el_scale,
                                SpriteEffects.None, 0.5f);
            }
        }
    }

    /// <summary>
    /// Owns the font and curves that every AnimText shares, and the list of active texts.
    /// </summary>
    public class AnimTexts : fgManager
    {
        public SpriteFont Font;
        public Curve  Curve0_1_0;
        public Curve  Curve0_3_Exp;
        public Curve  Curve1_0;
        public Curve  Curve05_1_5;
        public Curve  Curve0_1_0_20pct;
        public Curve  Curve0_1_0_QuickTo1;

        /// <summary>
        /// Live texts in the order they were added, which is also the draw order.
        /// </summary>
        List<AnimText>  _texts = new List<AnimText>();

        /// <summary>
        /// Removes every active text at once.
        /// </summary>
        public void PrepareForGame()
        {
            _texts.Clear();
        }

        public void Add(AnimText at)
        {
            _texts.Add(at);
        }

        /// <summary>
        /// Each Curve is loaded once and handed to texts by reference, so all texts of a type
        /// sample the same Curve object.
        /// </summary>
        public override void LoadContent()
        {
            base.LoadContent();
            Font            = GameMode.Content.Load<SpriteFont>("font/font_large");
            Curve0_1_0      = GameMode.Content.Load<Curve>("AnimTexts/0_1_0");
            Curve0_3_Exp    = GameMode.Content.Load<Curve>("AnimTexts/0_3_Exp");
            Curve1_0        = GameMode.Content.Load<Curve>("AnimTexts/1_0");
            Curve05_1_5     = GameMode.Content.Load<Curve>("AnimTexts/05_1_5");
            Curve0_1_0_20pct = GameMode.Content.Load<Curve>("AnimTexts/0_1_0_20pct");
            Curve0_1_0_QuickTo1 = GameMode.Content.Load<Curve>("AnimTexts/0_1_0_QuickTo1");
        }

        public override void Update(float delta_time)
        {
            base.Update(delta_time);

            // Iterates backwards so that RemoveAt(i) only shifts items already visited and none is
            // skipped.
            for (int i = _texts.Count - 1; i >= 0; --i)
            {
                _texts[i].Update(delta_time);

                if (_texts[i].MustDie)
                {
                    _texts.RemoveAt(i);
                }
            }
        }

        public override void Draw(float delta_time)
        {
            base.Draw(delta_time);

            ProfInfo pi = fgProfile.Get.BeginProf("AnimTexts.Draw");

            SpriteBatch sb = fgGame.Get.SpriteBatch;
            // One batch for all texts. Deferred keeps call order, so the 0.5 layer depth passed
            // with each draw does not change ordering. NonPremultiplied matches the straight alpha
            // put into AnimText colors, and the Resolution transform applies to every position.
            fgGame.Get.SpriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied, SamplerState.LinearClamp, DepthStencilState.None, RasterizerState.CullCounterClockwise, null, Resolution.GetTransformationMatrix());

            for (int i = 0; i < _texts.Count; ++i)
            {
                _texts[i].Draw(sb);
            }
            sb.End();
            // Ended after sb.End so the profile includes submitting the batch.
            pi.EndProf();
        }
    }
}
