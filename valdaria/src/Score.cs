/*
 * Tracks the running score and per-level counters for the level being played and draws the
 * right-hand interface panel: score, level name, the clock and the feeding pots. StartGame must
 * run first, because it creates the LevelSave that every Inc* method, the properties and Draw
 * read. Game events call the Inc* and slap methods, which change the LevelSave fields, clamp Score
 * at zero and queue floating point texts. Update eases the shown score towards the real one and
 * counts down the short pulse timers that Draw turns into scale factors. SaveLevel writes the
 * level into the session save, after which Draw stops adding the current level to the saved
 * totals.
 */
using System;
using System.Text;
using Microsoft.Xna.Framework;

using velralix;
using swg18Shared;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace valdaria
{
	public class Score : fgManager
	{
		/// <summary>
		/// Rate at which the shown score moves towards the real score: a jump of 100 points takes
		/// 0.2 s to show in full.
		/// </summary>
		const int PTS_PER_SEC = 500;

		Vector2 ScorePos = new Vector2(1140, 105);
		Vector2 LevelPos = new Vector2(1065, 179);
		Vector2 TimePos = new Vector2(1040, 300);

		Vector2 BearsScorePos = new Vector2(1100, 637);
		Vector2 TrollsScorePos = new Vector2(1010, 637);

		float _display_score = 0;

		LevelSave _cur_level;

		public int CurScore { get { return _cur_level.Score; } }
		public Grade Grade { get { return _cur_level.Grade; } }
		public LevelSave CurLevel { get { return _cur_level; } }

		Texture2D _texture;

		/// <summary>
		/// Width of the panel strip to the right of the playfield background; it is set in
		/// LoadContent.
		/// </summary>
		int UIWidth = -1;

		/// <summary>
		/// Pulse timers, one per zone. FeedPressed sets an entry to 0.2 and Update counts it down
		/// to 0.
		/// </summary>
		float[] _pot_anim_time = new float[(int)Zone.NB_ZONES];

		string _level_text;

		float _troll_anim_time = 0;
		float _bear_anim_time = 0;

		/// <summary>
		/// LevelTime from the previous Update, used to find the frame on which a whole second is
		/// crossed.
		/// </summary>
		float _last_timer = 0;
		fgDrawSprite _clock_needle;

		Vector2 ClockPosScreen = Vector2.Zero;
		Vector2 ClockPosTexture = Vector2.Zero;
		int ClockWidth = 166;

		/// <summary>
		/// Set by SaveLevel and cleared by StartGame; while it is true, Draw does not add the
		/// current level to the saved totals a second time.
		/// </summary>
		bool _game_saved = false;

		public override void LoadContent()
		{
			base.LoadContent();

			_texture = GameMode.Content.Load<Texture2D>("img/interface");
			
			Rectangle clock_rect = new Rectangle(316, 226, 166, 166);
			_clock_needle = new fgDrawSprite(_texture, new Rectangle(639, 0, 24, 85), new Vector2(12, 12));

			// Example: if the screen is 1280 wide and the background is 1000, the panel is 280
			// wide and is drawn from x = 1000.
			UIWidth = fgGame.ScreenWidth - GMGame.Get.Background.TextureWidth;

			// Clock wedges take their texture coordinates around this point, so they show the
			// clock face image stored at 316,226 in the interface texture.
			ClockPosTexture = new Vector2(clock_rect.Center.X, clock_rect.Center.Y);
			// The clock is placed in screen space relative to the panel drawn at ScreenWidth - UIWidth.
			ClockPosScreen = new Vector2(clock_rect.Center.X - UIWidth + fgGame.ScreenWidth - UIWidth, clock_rect.Center.Y);
		}

		/// <summary>
		/// iz is a zone index. 0.2 is the start of the range _TimeToSize animates over.
		/// </summary>
		public void FeedPressed(int iz)
		{
			_pot_anim_time[iz] = 0.2f;
		}

		public override void Update(float delta_time)
		{
			base.Update(delta_time);

			// Tick Tick Tick Tick
			int time_sec = -1;

			int last_time_sec = (int)_last_timer;
			int new_time_sec = (int)Spawner.Get.LevelTime;

			// time_sec stays -1 except on the single frame where the integer second changes, so
			// the tick below plays at most once per second.
			if (last_time_sec != new_time_sec)
			{
				time_sec = new_time_sec;
			}

			// Ticks during the last five whole seconds of the level, up to and including
			// LevelLength.
			if (time_sec >= Globals.LevelLength - 5 && time_sec <= Globals.LevelLength)
			{
				Game1.Get.PlaySound("snd/tick");
			}

			_last_timer = Spawner.Get.LevelTime;
			
			// Increase slowly
			if (_display_score != _cur_level.Score)
			{
				if (_display_score < _cur_level.Score)
				{
					// With delta_time = 1/60, the shown score moves about 8.3 points per frame and
					// is clamped so it does not overshoot in either direction.
					_display_score += delta_time * PTS_PER_SEC;

					if (_display_score > _cur_level.Score)
					{
						_display_score = _cur_level.Score;
					}
				}
				else
				{
					_display_score -= delta_time * PTS_PER_SEC;

					if (_display_score < _cur_level.Score)
					{
						_display_score = _cur_level.Score;
					}
				}
			}

			for (int i = 0;  i < _pot_anim_time.Length; i++)
			{
				_pot_anim_time[i] -= delta_time;

				if (_pot_anim_time[i] < 0)
				{
					_pot_anim_time[i] = 0;
				}
			}

			_troll_anim_time -= delta_time;
			if (_troll_anim_time < 0)
			{
				_troll_anim_time = 0;
			}

			_bear_anim_time -= delta_time;
			if (_bear_anim_time < 0)
			{
				_bear_anim_time = 0;
			}
		}

		/// <summary>
		/// Must run before Update, Draw or any scoring call, since those read _cur_level.
		/// </summary>
		public void StartGame()
		{
			_game_saved = false;
			_display_score = 0;
			
			// A fresh LevelSave per level; the previous one stays referenced by the session save
			// if SaveLevel stored it.
			_cur_level = new LevelSave();

			_last_timer = 0;

			if (GMGame.CurLevelId == (int)Levels.TUTORIAL)
			{
				_level_text = fgGame.Get.GetString("Tutorial");
			}
			else
			{
				_level_text = string.Format(fgGame.Get.GetString("LevelX"), GMGame.CurLevelId);
			}

			for (int i = 0; i < _pot_anim_time.Length; i++)
			{
				_pot_anim_time[i] = 0;
			}

			_troll_anim_time = _bear_anim_time = 0;
		}
		
		public void IncFoodWasted()
		{
			_cur_level.FoodWasted++;
			// Penalties clamp at zero: a score of 10 becomes -15, then 0.
			_cur_level.Score += -25;

			if (_cur_level.Score < 0)
			{
				_cur_level.Score = 0;
			}

			Game1.Get.PlaySound("snd/trash");
		}

		public void IncBearFed(Bear b)
		{
			_cur_level.BearsFed++;

			// Bonus is looked up by bear type in the Globals table.
			int bonus = Globals.BEAR_FED_BONUS[(int)b.Type];
			_cur_level.Score += bonus;

			ShowAnimText(b, bonus, EAnimTextType.FEED_BEAR);
		}

		/// <summary>
		/// Flat 25-point bonus that, unlike IncBearFed, leaves BearsFed unchanged.
		/// </summary>
		public void StarvingBearFirstTime(Bear b)
		{
			int bonus = 25;
			_cur_level.Score += bonus;
			
			ShowAnimText(b, bonus, EAnimTextType.FEED_BEAR);
		}
		
		public void ShowAnimText(Spawnable s, int points, EAnimTextType att)
		{
			// Zero points adds no floating text at all.
			if (points == 0)
			{
				return;
			}

			// The builder's capacity and maximum are both 16 characters.
			StringBuilder sb = new StringBuilder(16, 16);
			// Non-negative values get a leading '+', so 25 shows as "+25" and -200 as "-200".
			sb.ConcatFormat("{0:0}{1:0}", points < 0 ? "" : "+", points);
			
			Bear b = s as Bear;
			Vector2 pos;

			if (b != null)
			{
				Spawner.Get.GetBearSprite((int)b.Type, out pos);
				
				BearHead bh = b.HeadSprite;

				if (bh == BearHead.NONE)
				{
					bh = BearHead.NORMAL;
				}

				// Lifts the text above the bear's head sprite, using NORMAL height when the bear
				// has no head, and centres it on the font line.
				pos += new Vector2(0, 10 - Spawner.Get.BearHeads[(int) bh].Height * 0.5f - GMGame.Get.AnimTexts.Font.LineSpacing * 0.5f);
			}
			else
			{
				Troll t = s as Troll;

				Spawner.Get.GetTrollSprite((int)t.Type, out pos);

				pos += new Vector2(0, 33 - Spawner.Get.TrollHeads[(int) t.HeadSprite].Height * 0.5f);
			}
			
			GMGame.Get.AnimTexts.Add(new AnimText(sb, pos + s.GetSpawnPosition(true), att, Color.White));
		}

		public void BearSlapped(Bear b)
		{
			int bonus = -100;
			_cur_level.Score += bonus;
			_cur_level.BearsSlapped++;

			if (_cur_level.Score < 0)
			{
				_cur_level.Score = 0;
			}

			ShowAnimText(b, bonus, EAnimTextType.BAD_SLAP);
		}

		public void IncBearsMissed(Bear b)
		{
			_cur_level.BearsMissed++;

			if (_cur_level.Score < 0)
			{
				_cur_level.Score = 0;
			}

			ShowAnimText(b, 0, EAnimTextType.MISS_BEAR);

			_bear_anim_time = 0.2f;
		}

		public void IncTrollsFed(Troll t)
		{
			// Vibrates the controller of the first player in the players list.
			GMGame.Get.Vibrate(fgPlayers.PlayersList[0].PlayerIndex.Value, 0.3f, 0.7f, 0);

			_cur_level.TrollsFed++;
			_cur_level.Score += -200;
			if (_cur_level.Score < 0)
			{
				_cur_level.Score = 0;
			}

			ShowAnimText(t, -200, EAnimTextType.FEED_TROLL);

			_troll_anim_time = 0.2f;
		}

		public void IncTrollsSlapped(Troll t)
		{
			// The table value may be negative; a negative or zero value shows as a BAD_SLAP text.
			int add = Globals.TROLL_SLAPPED_BONUS_MALUS[(int)t.Type];

			// Only slappable trolls count towards TrollsSlapped, while the score change applies to
			// any troll.
			if (t.IsSlappable())
			{
				_cur_level.TrollsSlapped++;
			}

			_cur_level.Score += add;

			if (_cur_level.Score < 0)
			{
				_cur_level.Score = 0;
			}

			ShowAnimText(t, add, add > 0 ? EAnimTextType.SLAP_TROLL : EAnimTextType.BAD_SLAP);
		}

		/// <summary>
		/// tt is not used; the count feeds the A++ test in LevelSave.Grade.
		/// </summary>
		public void IncTrollsNotSlapped(TrollType tt)
		{
			_cur_level.TrollsNotSlapped++;
		}
		
		/// <summary>
		/// Costs 10 points and changes no counter.
		/// </summary>
		public void IncUselessSlap()
		{
			_cur_level.Score += -10;

			if (_cur_level.Score < 0)
			{
				_cur_level.Score = 0;
			}
		}


		public LevelSave GetCurLevel()
		{
			return _cur_level;
		}

		void _AddClockVertex(Vector2 local_pos)
		{
			Vector2 p = local_pos + this.ClockPosScreen;
			// Texture coordinates are the clock-centre offset divided by texture size, giving 0..1
			// values.
			Vector2 txt_coord = (local_pos + this.ClockPosTexture) / new Vector2(this._texture.Width, this._texture.Height);
			
			fgDraw.Get.AddVertex(p, txt_coord);
		}

		/// <summary>
		/// Pulse scale for a timer that counts down from 0.2: from 0.2 to 0.14 it grows from 1 to
		/// 1.5, and from 0.14 to 0 it shrinks back to 1, so an idle timer of 0 draws at size 1.
		/// </summary>
		public static float _TimeToSize(float time)
		{
			float BIG = 1.5f;
			float BIG_TIME = 0.14f;

			if (time < BIG_TIME)
			{
				return fgMath.LerpSmooth(time, 0, BIG_TIME, 1, BIG);
			}
			else
			{
				return fgMath.LerpSmooth(time, BIG_TIME, 0.2f, BIG, 1);
			}
		}
		
		public override void Draw(float delta_time)
		{
			base.Draw(delta_time);
		
			SpriteBatch sb = fgGame.Get.SpriteBatch;

			sb.Begin();
			sb.Draw(this._texture, new Vector2(fgGame.ScreenWidth - UIWidth, 0),
				new Rectangle(0, 0, UIWidth, this._texture.Height), Color.White);
			sb.End();

			// Maps level time 0..LevelLength to an angle 0..2π; it is clamped, so past the end the
			// clock stays full.
			float level_clock = fgMath.LerpClamp(Spawner.Get.LevelTime, 0, Globals.LevelLength, 0, fgMath.PI * 2);

			fgDraw.Get.Begin2D(PrimitiveType.TriangleList, this._texture);

			int c;
			float start_angle, end_angle;
			for (c = 0; c < 8; c++)
			{
				start_angle = c * fgMath.PI * 2 / 8.0f;
				// Each of the 8 wedges spans π/4. Example: at level_clock = 1.0, wedge 0
				// (0..0.785) is drawn whole, wedge 1 is cut off at 1.0, and the others are
				// skipped.
				end_angle = start_angle + fgMath.PI * 2 * 0.5f / 8.0f + fgMath.PI * 2 * 0.5f / 8.0f;

				if (level_clock > start_angle)
				{
					_AddClockVertex(new Vector2());
					// Subtracting π/2 moves angle 0 from the +X direction to the top of the clock.
					// Each wedge is one triangle, centre to rim.
					_AddClockVertex((this.ClockWidth / 2) * fgMath.GenerateRotationVector((float)(start_angle - Math.PI * 0.5f)));
					if (level_clock < end_angle)
					{
						end_angle = level_clock;
					}
					_AddClockVertex((this.ClockWidth / 2) * fgMath.GenerateRotationVector((float)(end_angle - Math.PI * 0.5f)));
				}
			}

			fgDraw.Get.End2D();

			sb.Begin();
			// The needle sprite is shifted by π, so its rotation matches the filled part of the
			// clock.
			this._clock_needle.DrawCenteredRotated(sb, this.ClockPosScreen, level_clock - fgMath.PI, Color.White);

			// Feeding pots anim
			for (c = 0; c < (int)Zone.NB_ZONES; c++)
			{
				// Pot centres in panel coordinates, one per zone, shifted right by the panel's
				// left edge below.
				Vector2[] PotPositions = { new Vector2(106, 446), new Vector2(153, 492), new Vector2(104, 527), new Vector2(41, 488) };

				float scale = _TimeToSize(_pot_anim_time[c]);

				if (GMGame.Get.MiniPill)
				{
					scale *= 0.5f;
				}

				Spawner.Get.Pots[c].DrawCenteredRotatedScaled(sb,
					PotPositions[c] + new Vector2(fgGame.ScreenWidth - UIWidth, 0), 0, Color.White, scale);
			}

			sb.End();
			
			// Cumulative totals come from the saved session; until SaveLevel has stored this
			// level, the live values are added on top of them.
			LevelSave tot_save = Game1.Get.Save.CurGame.CumulatedLevelSave;

			int score_total = tot_save.Score;
			int trolls_scores = tot_save.TrollsFed;
			int bears_scores = tot_save.BearsMissed;

			if (!_game_saved)
			{
				// The animated shown score is used, so the total counts up smoothly.
				score_total += (int)_display_score;
				trolls_scores += _cur_level.TrollsFed;
				bears_scores += _cur_level.BearsMissed;
			}

			StringBuilder sb_txt = fgGame.Get.StringBuilder;
			sb_txt.Length = 0;
			sb_txt.ConcatFormat("{0}", score_total);
			fgDebug.Get.DrawText(ScorePos, sb_txt, Color.White, TextAlignment.Left, fgInterface.Get.FontMedium);
			
			fgDebug.Get.DrawText(LevelPos, _level_text, Color.White, TextAlignment.Center, fgInterface.Get.FontMedium);

			sb_txt.Length = 0;
			// The 3 and 10 limits match the TrollsFed and BearsMissed thresholds at which
			// SessionSave.IsResumable ends a session.
			sb_txt.ConcatFormat("{0}/{1}", trolls_scores, 3);
			fgDebug.Get.DrawText(TrollsScorePos, sb_txt, fgInterface.Get.TextHighlightColor2, TextAlignment.Center,
				_TimeToSize(_troll_anim_time), fgInterface.Get.FontSmall);

			sb_txt.Length = 0;
			sb_txt.ConcatFormat("{0}/{1}", bears_scores, 10);
			fgDebug.Get.DrawText(BearsScorePos, sb_txt, fgInterface.Get.TextHighlightColor2, TextAlignment.Center,
				_TimeToSize(_bear_anim_time), fgInterface.Get.FontSmall);
		}
		
		public void SaveLevel(bool b_lose)
		{
			// Level ids map to indexes id - 1, so level 15 fills the last entry.
			Game1.Get.Save.CurGame.Levels[GMGame.CurLevelId - 1] = _cur_level;

			// The best score for this difficulty is updated only after the last level or on a
			// loss.
			if (GMGame.CurLevelId == 15 || b_lose)
			{
				if (Game1.Get.Save.CurGame.CumulatedLevelSave.Score > Game1.Get.Save.BestScore[(int) Game1.Get.Save.CurGame.Difficulty].CumulatedLevelSave.Score)
				{
					Game1.Get.Save.BestScore[(int) Game1.Get.Save.CurGame.Difficulty] = Game1.Get.Save.CurGame;
				}
			}

			// A top-score entry is added on each save, using the running session total.
			Game1.Get.TopScoreListContainer.addEntry((int)Game1.Get.Save.CurGame.Difficulty, new TopScoreEntry(fgPlayers.PlayersList[0].Name, Game1.Get.Save.CurGame.CumulatedLevelSave.Score, GMGame.CurLevelId) );

			fgLogger.Log("SaveLevel" + _cur_level.ToString());

			Game1.Get.SaveGame();

			// From here on, Draw stops adding _cur_level, because CumulatedLevelSave already
			// includes it.
			_game_saved = true;
		}
	}
}
