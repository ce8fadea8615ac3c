/*
 * Runs one play session of the game mode. The constructor registers the background, spawner,
 * score, tutorial and animated-text managers. LoadContent loads the dialogs and starts the level
 * stored in CurLevelId. StartGame resets per-level state and opens a start-of-level dialog that
 * previews the level's spawnables. Each frame, Update reads the pad per zone and offers feed and
 * slap actions to that zone's spawnables, but only while no dialog is open. _EOLUpdate then
 * watches the lose thresholds and level completion, opens the end-of-level dialog and fades its
 * parts in. UICallback turns dialog messages into a restart, the next level, the end-of-game
 * screen or a mode change.
 */
using System;
using velralix;
using System.Collections.Generic; 
using Microsoft.Xna.Framework; 
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices; 
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using swg18Shared;

namespace valdaria
{
	/// <summary>
	/// Each new instance overwrites the static reference behind Get, so the most recently
	/// constructed game mode is the one that other code reaches.
	/// </summary>
	public class GMGame : fgGameMode
	{
		/// <summary>
		/// Set in the constructor and cleared in UnloadContent, so Get returns null once the mode
		/// is unloaded; Update checks it before auto-pausing.
		/// </summary>
		static GMGame _this = null;

		/// <summary>
		/// Seconds the end-of-level fade-in lasts; the eol_* dialog messages are ignored until this
		/// much time has passed, so the animation cannot be skipped.
		/// </summary>
		private const float EOL_TOTAL_TIME = 3.5f;
		/// <summary>
		/// Lose limit on the cumulated session total plus the current level, e.g. 2 earlier + 1 now
		/// = 3 ends the game.
		/// </summary>
		private const int EOL_MAX_FED = 3;
		/// <summary>
		/// Lose limit for missed bears, counted the same way as the troll limit (session total plus
		/// current level).
		/// </summary>
		private const int EOL_MAX_MISSED = 10;
		/// <summary>
		/// The paper is drawn this far above a previewed spawnable and the screw twice this far
		/// above it.
		/// </summary>
		private const float VS_SPRITE_OFFSET = 90f;
		/// <summary>
		/// Used to map an x position to a stereo pan of -1..1, e.g. x = 320 gives (0.25 - 0.5) * 2
		/// = -0.5.
		/// </summary>
		private const float SCREEN_SAFE_WIDTH = 1280f;

		private fgMenuDialog	_pause_dlg;
		private Background		_bg;
		private Spawner			_spawner;
		private Score			_score;
		private Tutorial		_tutorial;
		private Cheats			_cheats;
		private Grade			_eol_grade;
		private Options			_options;
		public AnimTexts		AnimTexts;

		// SOL
		private bool[]		_last_frame_slap_pressed;
		/// <summary>
		/// Latched once the end-of-level dialog opens and cleared only by StartGame, so a level can
		/// end only once.
		/// </summary>
		private bool		_eol_opened;
		/// <summary>
		/// Seconds since the end-of-level dialog opened; it drives the fade schedule and gates the
		/// eol_* messages.
		/// </summary>
		private float		_time_eol_opened;
		private bool		_level_lost;
		private fgMenuDialog _eol;
		private fgMenuDialog _sol;
		private fgMenuDialog _eog;
		/// <summary>
		/// Preview spawnables for the start screen; _SOLDrawCallback picks a layout from which
		/// leading slots are filled.
		/// </summary>
		private Spawnable[] _sol_spawnable;

		// Misc
		public fgDrawSprite Paper;
		public fgDrawSprite Screw;
		/// <summary>
		/// One sprite per Grade, each cut from a row of a shared texture: grade i sits at y = i *
		/// 128.
		/// </summary>
		private fgDrawSprite[]	_grade_sprites;

		public static int CurLevelId = -1; // for dlg cbk, -1 unitialized, 1 to 15 levels, 0 tutorial

		private bool _is_paused;
		/// <summary>
		/// True while any shoulder button or trigger is held; _CheckInput recomputes it and passes
		/// it to every feed call.
		/// </summary>
		public bool MiniPill;

		static public GMGame Get { get { return _this; } }
		public Score Score { get { return _score; } }
		public Background Background { get { return _bg; } }

		public GMGame()
		{
			// An array with an explicit size and an initializer only compiles when the sizes
			// match, so this line requires NB_ZONES to be 4.
			_last_frame_slap_pressed = new bool[(int)Zone.NB_ZONES] { false, false, false, false };
			_sol_spawnable = new Spawnable[5];
			_grade_sprites = new fgDrawSprite[(int)Grade.COUNT];

			_this = this;
			AddManager(_bg = new Background());
			AddManager(_spawner = new Spawner());
			AddManager(_score = new Score());
			AddManager(_tutorial = new Tutorial());
			AddManager(AnimTexts = new AnimTexts());
		}

		/// <summary>
		/// The dialogs must be loaded before StartGame, because StartGame opens _sol through
		/// _OpenSOL; _options is created afterwards but still before the first Update uses it.
		/// </summary>
		public override void LoadContent()
		{
			base.LoadContent();

			_pause_dlg	= Content.Load<fgMenuDialog>("dlg/Pause");
			_eol		= Content.Load<fgMenuDialog>("dlg/eol"); _eol.LoadContent(); // du coup qu'on a dupliqué les ressources du background on la met là!
			_sol		= Content.Load<fgMenuDialog>("dlg/sol"); _sol.LoadBackgroundTexture();
			_eog		= Content.Load<fgMenuDialog>("dlg/eog"); _eog.LoadContent();

			for (int i = 0; i < _grade_sprites.Length; ++i)
			{
				// Every grade sprite is a 256x128 slice of the same texture.
				_grade_sprites[i] = new fgDrawSprite(Content.Load<Texture2D>("img/grades"), new Rectangle(0, i * 128, 256, 128));
			}

			// CurLevelId is static, so the level chosen before this mode was created carries over;
			// -1 starts with an empty config and no start screen.
			StartGame(CurLevelId,Game1.Get.Save.CurGame.Difficulty);

			_options = new Options();

			// misc sprite
			Texture2D paper_tex = Content.Load<Texture2D>("img/paper");
			// The paper is the left 256 pixels of the texture; the screw is the remaining width,
			// 48 pixels tall.
			Paper = new fgDrawSprite(paper_tex, new Rectangle(0, 0, 256, paper_tex.Height));
			Screw = new fgDrawSprite(paper_tex, new Rectangle(256, 0, paper_tex.Width - 256, 48));
		}

		/// <summary>
		/// Used for the first level, for a restart and for the next level, so everything per-level
		/// is reset here.
		/// </summary>
		public void StartGame(int level, Difficulty diff)
		{
			CurLevelId = level;

			// Level 1 lasts 40 s and each level up to 4 adds 5 s; all other ids, including the
			// tutorial and -1, use 60 s.
			switch (level)
			{
				case 1: Globals.LevelLength = 40f; break;
				case 2: Globals.LevelLength = 45f; break;
				case 3: Globals.LevelLength = 50f; break;
				case 4: Globals.LevelLength = 55f; break;
				default: Globals.LevelLength = 60f; break;
			}

			// reset
			SpawnerConfig sc = null;

			// Level -1 (no level chosen) gets an empty config and no start screen. The tutorial
			// gets the start screen but a null config.
			if (level != -1)
			{
				// The tutorial leaves the config null, and the spawner receives it as null.
				if (level != (int)Levels.TUTORIAL)
				{
					// The asset name is the level number, e.g. level 7 loads "lvl/7".
					sc = Content.Load<swg18Shared.SpawnerConfig>("lvl/" + level);
				}

				_OpenSOL(level);
			}
			else
			{
				sc = new SpawnerConfig();
			}

			// With these cleared, a stick already held when the level starts counts as a fresh
			// slap on the first frame that input is read.
			for (int i = 0; i < _last_frame_slap_pressed.Length; ++i)
			{
				_last_frame_slap_pressed[i] = false;
			}

			_score.StartGame();
			_spawner.StartGame(sc, diff);

			if (level == (int)Levels.TUTORIAL)
				_tutorial.StartGame();

			// Re-arms the end-of-level checks for the new level.
			_eol_opened		= false;
			_level_lost		= false;

			GC.Collect();
		}
		

		/// <summary>
		/// Closes any dialog left open, then clears the static reference so Get returns null.
		/// </summary>
		public override void UnloadContent()
		{
			base.UnloadContent();

			if (_pause_dlg != null && _pause_dlg.IsOpen) _pause_dlg.Close(true);
			if (_sol != null && _sol.IsOpen) _sol.Close(true);
			if (_eog != null && _eog.IsOpen) _eog.Close(true);
			if (_eol != null && _eol.IsOpen) _eol.Close(true);

			_this = null;
		}

		/// <summary>
		/// Order per frame: options, pause toggle, auto-pause, trial button, gameplay input (only
		/// with no dialog open or closing), start-screen animation, end-of-level logic.
		/// </summary>
		public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
		{
			base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
			
			float delta_time = (float)gameTime.ElapsedGameTime.TotalSeconds;

			_options.Update(delta_time);

			if (fgInterface.PauseIsPressed())
			{
				_Pause(!_is_paused);
			}

			// Pauses automatically when another screen takes focus while no dialog is up.
			if (otherScreenHasFocus && !fgInterface.Get.IsAnyDialogOpen() && !fgInterface.Get.IsAnyDialogExiting() && !_is_paused && _this != null)
			{
				_Pause(true);
			}

			// specific for the trial!
			if (_pause_dlg.IsOpen)
			{
				// The buy button on the pause dialog is enabled only in trial mode.
				_pause_dlg.FindButtonByMessage("buy").Enabled = fgGame.Get.IsTrialMode();
			}

			if (!fgInterface.Get.IsAnyDialogOpen() && !fgInterface.Get.IsAnyDialogExiting())
			{
				_CheckInput(delta_time);
			}

			// Only the first two preview slots are animated. Lost bears change zone once per whole
			// second of SpawnTime, e.g. 5.3 s truncates to 5, and 5 % 4 = 1 gives zone 1.
			if (_sol.IsOpen)
			{
				for (int i = 0; i < 2; ++i )
				{
					if (_sol_spawnable[i] != null)
					{
						Bear sol_bear = _sol_spawnable[i] as Bear;
						if (sol_bear != null)
						{
							if (sol_bear.Type == BearType.TURNING_HEAD)
							{
								sol_bear.SpawnTime += delta_time;
							}
							else if (sol_bear.Type == BearType.LOST_BEAR || sol_bear.Type == BearType.LOST_BEAR_STARVING)
							{
								sol_bear.SpawnTime += delta_time;
								int zone_id = (int)sol_bear.SpawnTime % (int)Zone.NB_ZONES;
								sol_bear.LostBearZone = (Zone)zone_id;
							}
						}
					}
				}

				// Reapplied every frame the start screen is open, so the buttons follow the trial
				// state as it is now.
				_CheckTrialSOL();
			}
			
			_EOLUpdate(delta_time);
		}

		/// <summary>
		/// In trial mode, from level 6 on, A sends "buy" instead of "start_game", the GO item is
		/// hidden, and B becomes a way back to the main menu.
		/// </summary>
		private void _CheckTrialSOL()
		{
			bool trial = CurLevelId >= 6 && fgGame.Get.IsTrialMode();
			_sol.GlobalAMessage = trial ? "buy" : "start_game";
			_sol.FindItemById("GO").Visible		= !trial;
			_sol.FindItemById("Buy").Visible	= trial;
			_sol.FindItemById("B").Visible		= trial;
			_sol.GlobalBMessage					= trial ? "mainmenu" : "";
			_sol.FindItemById("MainMenu").Visible = trial;
			_sol.FindItemById("SOLBuy").Visible = trial;
		}

		private void _EOLUpdate(float delta_time)
		{
			bool open_now = false;

			// Losing is checked only before the dialog has opened, and is skipped when a cheats
			// object exists with god mode on.
			if (!_eol_opened)
			{
				if (_cheats == null || !_cheats.GodModeOn)
				{
					bool lose = false;

					// The troll limit is tested first, so when both limits are reached in the same
					// frame the troll text is shown.
					if (Game1.Get.Save.CurGame.CumulatedLevelSave.TrollsFed + _score.CurLevel.TrollsFed >= EOL_MAX_FED)
					{
						lose = true;
						_eol.SetVariable("m_LoseText", string.Format(fgGame.Get.GetString("LoseTrolls"), EOL_MAX_FED, fgGame.Get.GetString("Lose")));
					}
					else if (Game1.Get.Save.CurGame.CumulatedLevelSave.BearsMissed + _score.CurLevel.BearsMissed >= EOL_MAX_MISSED)
					{
						lose = true;
						_eol.SetVariable("m_LoseText", string.Format(fgGame.Get.GetString("LoseBears"), EOL_MAX_MISSED, fgGame.Get.GetString("Lose")));
					}

					if (lose)
					{
						_level_lost = true;
						_eol.SetVariable("m_Title", fgGame.Get.GetString("GameOver"));
						_eol.SetVariable("m_ScoreText", fgGame.Get.GetString("FinalScore"));
						_eol.SetVariable("m_A", fgGame.Get.GetString("PlayAgain"));
						_eol.SetVariable("m_B", fgGame.Get.GetString("MainMenu"));
						_eol.GlobalAMessage = "eol_restart";
						_eol.GlobalBMessage = "eol_mainmenu";
						_eol.FindItemById("B").Visible = true;
						_eol.FindItemById("m_B").Visible = true;
						open_now = true;
						_eol_grade = Grade.F;
						_eol_opened = true;
					}
				}
			}

			// A level is complete only once its time has passed LevelLength and no spawnable is
			// still active. A loss detected in the same frame has already set the latch, so it
			// wins.
			if (!_eol_opened && _spawner.LevelTime > Globals.LevelLength && _spawner.GetNbActiveSpawnables() == 0)
			{
				_eol_opened = true;
				// Level 15 is the last one: A reads "Next" and leads to the end-of-game screen,
				// and B is hidden and does nothing.
				bool lastLevel = CurLevelId == 15;
				
				_eol.SetVariable("m_Title",		string.Format(fgGame.Get.GetString("LevelCompleted"), CurLevelId.ToString()));
				_eol.SetVariable("m_ScoreText", fgGame.Get.GetString("CurScore"));
				_eol.SetVariable("m_A",			fgGame.Get.GetString(lastLevel ? "Next" : "NextLevel"));
				_eol.SetVariable("m_B", 		fgGame.Get.GetString("MainMenuProgressSaved"));
				_eol.FindItemById("B").Visible = !lastLevel;
				_eol.FindItemById("m_B").Visible = !lastLevel;

				_eol.GlobalBMessage = lastLevel ? "" : "eol_mainmenu";
				_eol.GlobalAMessage = "eol_next";

				open_now = true;
				// A completed level shows the score's grade; a lost one has already been given F.
				_eol_grade = _score.Grade;
			}

			if (_eol_opened)
			{
				// One-time setup on the frame the dialog opens: the level is saved with its lost
				// flag, the stats are filled in, and the rankings items are shown only after a
				// loss.
				if (open_now)
				{
					_score.SaveLevel(_level_lost);
					_time_eol_opened = 0;

					bool trolls = _spawner.HasSlappableTrolls();
					_eol.FindItemById("m_SlappedTrolls").Visible = trolls;
					_eol.FindItemById("TrollsSlapped").Visible = trolls;
					
					// The grade text is blank because _EOLDrawCallback draws the grade as a sprite
					// at this item's position.
					_eol.SetVariable("m_Grade", " ");
					_eol.FindItemById("m_LoseText").Visible = _level_lost;

					_FillStatsDataDuo(_eol, _score.CurLevel, Game1.Get.Save.CurGame.CumulatedLevelSave);
					
					_eol.FindItemById("OnlineRankings").Visible = _level_lost;
					_eol.FindItemById("X").Visible = _level_lost;
					_eol.FindItemById("OnlineRank").Visible = _level_lost;
					_eol.FindItemById("m_OnlineRank").Visible = _level_lost;
					_eol.GlobalXMessage = _level_lost ? "eol_rankings" : "";

					_eol.Open(UICallback, EBGFX.FADE);
					_eol.DrawCallback = _EOLDrawCallback;
				}

				// True only on the frame the timer crosses 1.75 s or 2.5 s, so each slap sound
				// plays once, e.g. 1.74 + 0.0167 crosses 1.75.
				bool grade_spawn_now = _time_eol_opened < 1.75f && _time_eol_opened + delta_time >= 1.75f;
				bool score_show_now = _time_eol_opened < 2.5f && _time_eol_opened + delta_time >= 2.5f;

				if (grade_spawn_now || score_show_now)
				{
					Game1.Get.PlaySoundUI("slap_hard_0");
				}

				_time_eol_opened += delta_time;

				// Fade schedule: the title shows at once, the stats fade over 0.5–1.5 s, the grade
				// appears at 1.75 s, the score at 2.5 s, and the buttons fade over 3–3.5 s.
				string[] lbls1 = new string[1] { "m_Title" };
				string[] lbls2 = new string[13] { "StatsLabel", "BearsFed", "m_BearsFed", "BearsMissed", "m_BearsMissed", "WastedFood", "m_WastedFood", "TrollsFed", "m_TrollsFed", "m_SlappedTrolls", "TrollsSlapped", "BearsSlapped", "m_BearsSlapped" };
				string[] lbls3 = new string[1] { "m_Grade" };
				string[] lbls4 = new string[4] { "m_ScoreText", "m_Score", "OnlineRank", "m_OnlineRank" };
				string[] lbls5 = new string[6] { "A", "m_A", "B", "m_B", "OnlineRankings", "X" };

				_SetAlphaInEOL(lbls1, 1);
				_SetAlphaInEOL(lbls2, fgMath.LerpClamp(_time_eol_opened, 0.5f, 1.5f, 0, 1));
				_SetAlphaInEOL(lbls3, _time_eol_opened < 1.75f ? 0 : 1);
				_SetAlphaInEOL(lbls4, _time_eol_opened < 2.5f ? 0 : 1);
				_SetAlphaInEOL(lbls5, fgMath.LerpClamp(_time_eol_opened, 3f, EOL_TOTAL_TIME, 0, 1));
			}
		}

		/// <summary>
		/// Every id passed in must exist in _eol, because the item found is used without a null
		/// check.
		/// </summary>
		private void _SetAlphaInEOL(string[] lbls, float alpha)
		{
			for (int i = 0; i < lbls.Length; i++)
			{
				_eol.FindItemById(lbls[i]).SetAlpha(alpha);
			}
		}

		/// <summary>
		/// Fills one set of totals; used for the end-of-game screen with the session's cumulated
		/// save. A rank of 0 or less shows a single space instead of "#N".
		/// </summary>
		private void _FillStatsData(fgMenuDialog dlg, LevelSave ls)
		{
			dlg.SetVariable("m_Score", ls.Score);

			int onlineRank = Game1.Get.TopScoreListContainer.getGamertagRank((int)Game1.Get.Save.CurGame.Difficulty, fgPlayers.PlayersList[0].Name);

			dlg.SetVariable("m_OnlineRank", onlineRank > 0 ? "#" + onlineRank.ToString() : " ");
			
			dlg.SetVariable("m_BearsFed", ls.BearsFed);
			dlg.SetVariable("m_TrollsFed", ls.TrollsFed + "/" + EOL_MAX_FED.ToString());
			dlg.SetVariable("m_BearsMissed", ls.BearsMissed + "/" + EOL_MAX_MISSED);
			dlg.SetVariable("m_WastedFood", ls.FoodWasted);
			dlg.SetVariable("m_SlappedTrolls", ls.TrollsSlapped);
			dlg.SetVariable("m_BearsSlapped", ls.BearsSlapped);
		}

		/// <summary>
		/// Shows the current level's value, followed by the session total in brackets, e.g. "1
		/// (3/3)" for trolls fed. The score shown is the session total.
		/// </summary>
		private void _FillStatsDataDuo(fgMenuDialog dlg, LevelSave ls1, LevelSave ls2)
		{
			dlg.SetVariable("m_Score", ls2.Score);

			int onlineRank = Game1.Get.TopScoreListContainer.getGamertagRank((int)Game1.Get.Save.CurGame.Difficulty, fgPlayers.PlayersList[0].Name);

			dlg.SetVariable("m_OnlineRank", onlineRank > 0 ? "#" + onlineRank.ToString() : " ");
			
			dlg.SetVariable("m_BearsFed", ls1.BearsFed + " (" + ls2.BearsFed + ")");
			dlg.SetVariable("m_TrollsFed", ls1.TrollsFed + " (" + ls2.TrollsFed + "/" + EOL_MAX_FED.ToString() + ")");
			dlg.SetVariable("m_BearsMissed", ls1.BearsMissed + " (" + ls2.BearsMissed + "/" + EOL_MAX_MISSED + ")");
			dlg.SetVariable("m_WastedFood", ls1.FoodWasted + " (" + ls2.FoodWasted + ")");
			dlg.SetVariable("m_SlappedTrolls", ls1.TrollsSlapped + " (" + ls2.TrollsSlapped + ")");
			dlg.SetVariable("m_BearsSlapped", ls1.BearsSlapped + " (" + ls2.BearsSlapped + ")");
		}

		/// <summary>
		/// Sorts in ascending SpawnOutTime order, so the spawnable due to leave first is the first
		/// one offered a feed or a slap.
		/// </summary>
		private static int CompareSpawnableSpawnOut(Spawnable a, Spawnable b)
		{
			return a.SpawnOutTime.CompareTo(b.SpawnOutTime);
		}

		private Comparison<Spawnable>	ComparisonSpawnableSpawnOut = new Comparison<Spawnable>(CompareSpawnableSpawnOut);

		/// <summary>
		/// Each zone has a face button that feeds and a stick direction (past 0.6) that slaps.
		/// Every frame, each zone's list is sorted before the actions are offered.
		/// </summary>
		private void _CheckInput(float delta_time)
		{
			for (int i = 0; i < (int)Zone.NB_ZONES; ++i)
			{
				List<Spawnable> spawnables = _spawner.ListZone[i];
				spawnables.Sort(ComparisonSpawnableSpawnOut);

				Buttons button = Buttons.Start;
				bool isSlapPressed = false;
				Vector2 stick = fgInput.Get.PadState.ThumbSticks.Left;
				switch ((Zone)i)
				{
				case Zone.NORTH: button = Buttons.Y; isSlapPressed = stick.Y > 0.6f; break;
				case Zone.EAST:  button = Buttons.B; isSlapPressed = stick.X > 0.6f; break;
				case Zone.SOUTH: button = Buttons.A; isSlapPressed = stick.Y < -0.6f; break;
				case Zone.WEST:  button = Buttons.X; isSlapPressed = stick.X < -0.6f; break;
				}
				bool isSlapHeld = isSlapPressed;
				// Keeps the slap only on the frame the stick crosses the threshold; holding the
				// stick does not slap again.
				isSlapPressed = isSlapPressed && !_last_frame_slap_pressed[i];
				_last_frame_slap_pressed[i] = isSlapHeld;

				bool pressed = fgInput.Get.IsButtonPressed(button);
				bool held = fgInput.Get.IsButtonDown(button);

				MiniPill = fgInput.Get.IsButtonDown(Buttons.LeftShoulder) || fgInput.Get.IsButtonDown(Buttons.LeftTrigger) || fgInput.Get.IsButtonDown(Buttons.RightShoulder) || fgInput.Get.IsButtonDown(Buttons.RightTrigger);

				// While the button is held, the first spawnable that accepts HoldFeed takes it.
				// When the button is released, every skeleton bear in the zone drops its hold.
				if (held)
				{
					for (int j = 0; j < spawnables.Count; ++j)
					{
						if (spawnables[j].HoldFeed(delta_time)) break;
					}
				}
				else
				{
					for (int j = 0; j < spawnables.Count; ++j)
					{
						Bear b = spawnables[j] as Bear;
						if (b != null && b.Type == BearType.SKELETON)
						{
							b.UnactivateHold();
						}
					}
				}

				// Positive feeds are tried first, then neutral ones, then negative ones. A neutral
				// feed, or no taker at all, also counts as wasted food.
				if (pressed)
				{
					_score.FeedPressed(i);

					bool fed = false;

					for (int j = 0; j < spawnables.Count; ++j)
					{
						if (spawnables[j].FeedIfPositive(MiniPill)) { fed = true; break; }
					}

					if (!fed)
					{
						bool neutral = false;

						for (int j = 0; j < spawnables.Count; ++j)
						{
							if (spawnables[j].FeedIfNeutral(MiniPill)) { neutral = true; break; }
						}

						if (!neutral)
						{
							bool negative = false;

							for (int j = 0; j < spawnables.Count; ++j)
							{
								if (spawnables[j].FeedIfNegative(MiniPill)) { negative = true; break; }
							}

							if (!negative) Score.IncFoodWasted();
						}
						else
						{
							Score.IncFoodWasted();
						}
					}
				}

				// A slap goes first to a spawnable that accepts a positive slap, then to a
				// negative one; if neither takes it, the slap counts as useless.
				if (isSlapPressed)
				{
					bool slapped = false;

					for (int j = 0; j < spawnables.Count; ++j)
					{
						if (spawnables[j].SlapIfPositive()) { slapped = true; break; }
					}

					if (!slapped)
					{
						bool negative = false;

						for (int j = 0; j < spawnables.Count; ++j)
						{
							if (spawnables[j].SlapIfNegative()) { negative = true; break; }
						}

						if (!negative) Get.Score.IncUselessSlap();
					}
				}
			}
		}

		/// <summary>
		/// The background doodads are drawn in their own sprite batch, after the base draw.
		/// </summary>
		public override void Draw(GameTime gameTime)
		{
			base.Draw(gameTime);

			SpriteBatch sb = fgGame.Get.SpriteBatch;
			sb.Begin();
			
			_bg.DrawDoodads(sb);


			sb.End();
		}

		public override void DebugDraw()
		{
			base.DebugDraw();
		}

		/// <summary>
		/// Does nothing when vibration is turned off in the save.
		/// </summary>
		public void Vibrate(PlayerIndex pi, float time, float low, float high)
		{
			if (Game1.Get.Save.Vibration)
			{
				fgInput.Get.GetVibration(pi).Start(time, low, high);
			}
		}

		/// <summary>
		/// Does nothing when the requested state is already the current one. Opening the pause
		/// dialog puts focus on resume.
		/// </summary>
		private void _Pause(bool b)
		{
			if (b != _is_paused)
			{
				if (_is_paused)
				{
					_pause_dlg.Close();
				}
				else
				{
					_pause_dlg.Open(UICallback);
					_pause_dlg.SetFocusedButton("resume");
				}

				_is_paused = b;
			}
		}

		/// <summary>
		/// Returns false for messages it does not handle. Every eol_* message is ignored until the
		/// fade has finished.
		/// </summary>
		public bool UICallback(fgMenuDialog sender, string message)
		{
			switch (message)
			{
				case "eol_restart":
					if (_time_eol_opened > EOL_TOTAL_TIME)
					{
						sender.Close();
						Difficulty diff = Game1.Get.Save.CurGame.Difficulty;
						// A restart begins a fresh session at level 1, keeping only the
						// difficulty.
						Game1.Get.Save.CurGame = new SessionSave();
						Game1.Get.Save.CurGame.Difficulty = diff;
						StartGame((int)Levels.LEVEL_1, Game1.Get.Save.CurGame.Difficulty);
					}
					break;

				case "resume": _Pause(false); sender.Close(); break;
				case "mainmenu": Game1.Get.SetGameModeId(Game1.GAME_MODE_MAINMENU); break;
				case "eol_mainmenu":
					if (_time_eol_opened > EOL_TOTAL_TIME)
					{
						Game1.Get.SetGameModeId(Game1.GAME_MODE_MAINMENU);
					}
					break;
				case "start_game": sender.Close(); break;
				case "rankings": sender.Close(); Game1.Get.SetGameModeId(Game1.GAME_MODE_RANKINGS); break;
				case "eol_rankings": if (_time_eol_opened > EOL_TOTAL_TIME) { sender.Close(); Game1.Get.SetGameModeId(Game1.GAME_MODE_RANKINGS); } break;
				case "eol_next":
					if (_time_eol_opened > EOL_TOTAL_TIME)
					{
						sender.Close();

						// final
						if (CurLevelId == 15)
						{
							_FillStatsData(_eog, Game1.Get.Save.CurGame.CumulatedLevelSave);
							
							_eog.SetVariable("m_EndGame", fgGame.Get.GetString(Game1.Get.Save.CurGame.Difficulty == Difficulty.NORMAL ? "EOGNormal" : "EOGHard"));
							_eog.Open(UICallback);
						}
						else
						{
							StartGame(CurLevelId + 1, Game1.Get.Save.CurGame.Difficulty);
						}
					}
					break;
				case "options": _options.Open(EBGFX.FADE); break;

				default: return false;
			}

			return true;
		}

		/// <summary>
		/// Fills the start screen from per-level string keys, e.g. "SOLTop3", and picks the preview
		/// spawnables: five for levels 13–15, a bear and a troll for 0 and 1, one for 2–12, and
		/// none for any other level.
		/// </summary>
		private void _OpenSOL(int level)
		{
			string slevel = level.ToString();
			_sol.SetVariable("LevelX0", slevel);
			_sol.SetVariable("m_BottomText", fgGame.Get.GetString("SOLBottom" + slevel));
			
			_sol.SetVariable("m_Texture", " ");

			_sol.FindItemById("LevelX").Visible = level != (int)Levels.TUTORIAL;
			_sol.FindItemById("Tutorial").Visible = level == (int)Levels.TUTORIAL;
			_sol.FindItemById("LevelX").Color = fgInterface.Get.TextHighlightColor2;
			_sol.FindItemById("Tutorial").Color = fgInterface.Get.TextHighlightColor2;

			_sol.SetVariable("m_TopText", fgGame.Get.GetString("SOLTop" + slevel));
			_sol.FindItemById("m_TopText").EFont = EFont.Large;

			_CheckTrialSOL();

			for (int i = 0; i < _sol_spawnable.Length; ++i)
			{
				_sol_spawnable[i] = null;
			}

			if (level == 13)
			{
				_sol_spawnable[0] = new Troll(TrollType.DISGUISE);
				_sol_spawnable[1] = new Troll(TrollType.KING);
				_sol_spawnable[2] = new Troll(TrollType.NORMAL);
				_sol_spawnable[3] = new Troll(TrollType.ANGRY);
				_sol_spawnable[4] = new Troll(TrollType.ANGRY_ARMORED);
			}
			else if(level == 14)
			{
				_sol_spawnable[0] = new Bear(BearType.NORMAL);
				_sol_spawnable[1] = new Bear(BearType.LOST_BEAR);
				_sol_spawnable[2] = new Bear(BearType.SKELETON);
				_sol_spawnable[3] = new Bear(BearType.STARVING);
				_sol_spawnable[4] = new Bear(BearType.TURNING_HEAD);
			}
			else if (level == 15)
			{
				_sol_spawnable[0] = new Bear(BearType.STARVING);
				_sol_spawnable[1] = new Troll(TrollType.KING);
				_sol_spawnable[2] = new Troll(TrollType.ANGRY);
				_sol_spawnable[3] = new Bear(BearType.SPEEDY);
				_sol_spawnable[4] = new Bear(BearType.BABY);
			}
			else
			{
				Bear b = null;
				Troll t = null;
				switch(level)
				{
					case 0:
					case 1:
						{
							b = new Bear(); b.SetType(BearType.NORMAL);
							t = new Troll(); t.SetType(TrollType.NORMAL); 
							break;
						}
					case 2: b = new Bear(); b.SetType(BearType.STARVING); break;
					case 3: t = new Troll(); t.SetType(TrollType.ANGRY); break;
					case 4: b = new Bear(); b.SetType(BearType.SPEEDY); break;
					case 5: t = new Troll(); t.SetType(TrollType.DISGUISE); break;
					case 6: b = new Bear(); b.SetType(BearType.TURNING_HEAD); break;
					case 7: b = new Bear(); b.SetType(BearType.BABY); break;
					case 8: t = new Troll(); t.SetType(TrollType.ANGRY_ARMORED); break;
					case 9: b = new Bear(); b.SetType(BearType.LOST_BEAR); break;
					case 10: t = new Troll(); t.SetType(TrollType.KING); break;
					case 11: b = new Bear(); b.SetType(BearType.SKELETON); break;
					case 12: b = new Bear(); b.SetType(BearType.LOST_BEAR_STARVING); break;
				}

				// With one preview, the large top text is replaced by that spawnable's name in a
				// small font; with two, the level's top text stays.
				if(b != null && t != null)
				{
					_sol_spawnable[0] = b;
					_sol_spawnable[1] = t;
				}
				else
				{
					_sol_spawnable[0] = (b != null ? (Spawnable)b : t);

					if (_sol_spawnable[0] != null)
					{
						_sol.SetVariable("m_TopText", _sol_spawnable[0].Name);
						_sol.FindItemById("m_TopText").EFont = EFont.Small;
					}
				}
			}

			_sol.DrawCallback = _SOLDrawCallback;
			_sol.Open(UICallback, EBGFX.FADE);
		}

		/// <summary>
		/// Draws the paper behind the spawnable and the screw on top of it; DrawScrew lifts the
		/// screw by the offset again, so it ends up at p - 180.
		/// </summary>
		private void _DrawSpawnableOnPaper(Spawnable s, SpriteBatch sb, Vector2 p, Color c)
		{

			Vector2 screw_pos = p - new Vector2(0, VS_SPRITE_OFFSET);

			DrawPaper(sb, screw_pos, c);
			s.DrawSpecific(sb, p, c);
			DrawScrew(sb, screw_pos, c);
		}

		/// <summary>
		/// Layout: one preview is centred, two sit 150 pixels either side, and when slot 2 is
		/// filled all five slots are drawn at fixed offsets.
		/// </summary>
		public void _SOLDrawCallback(fgMenuDialog md, SpriteBatch sb, Vector2 pos, byte alpha)
		{
			var txt = md.FindItemById("m_Texture");
			if (txt != null)
			{
				if (_sol_spawnable[0] != null)
				{
					if (_sol_spawnable[1] == null)
					{
						_DrawSpawnableOnPaper(_sol_spawnable[0], sb, txt.Pos + pos, new Color(255, 255, 255, (int)alpha));
					}
					else if (_sol_spawnable[2] == null)
					{
						Vector2 dp = new Vector2(150f, 0f);

						_DrawSpawnableOnPaper(_sol_spawnable[0], sb, txt.Pos + pos - dp, new Color(255, 255, 255, (int)alpha));
						_DrawSpawnableOnPaper(_sol_spawnable[1], sb, txt.Pos + pos + dp, new Color(255, 255, 255, (int)alpha));
					}
					else
					{
						Vector2[] dp = new Vector2[5] { new Vector2(-300f, -19f), new Vector2(-9f, 7f), new Vector2(320f, -27f), new Vector2(176f, 29f), new Vector2(-187f, 26f) };
						
						for (int i = 0; i < _sol_spawnable.Length; ++i)
						{
							_DrawSpawnableOnPaper(_sol_spawnable[i], sb, txt.Pos + pos + dp[i], new Color(255, 255, 255, (int)alpha));
						}
					}
				}
			}
		}

		/// <summary>
		/// The grade sprite is drawn only while m_Grade has nonzero alpha, which starts at 1.75 s
		/// after the dialog opens.
		/// </summary>
		public void _EOLDrawCallback(fgMenuDialog md, SpriteBatch sb, Vector2 pos, byte alpha)
		{
			var txt = md.FindItemById("m_Grade");
			if (txt != null && txt.GetAlpha() != 0)
			{
				_grade_sprites[(int)_eol_grade].DrawCenteredRotated(sb, pos + txt.Pos, 0f, new Color(255, 255, 255, (int)alpha));
			}
		}

		public void PlaySlapSound(int force, int x)
		{
			// Light slaps pick from 4 sound variants and the other forces from 2. A force other
			// than 0–2 gets no infix, e.g. "snd/slap_1".
			int nb = force == 0 ? 4 : 2;
			string sound_name = "snd/slap_";
			switch(force)
			{
				case 0: sound_name += "light_"; break;
				case 1: sound_name += "med_"; break;
				case 2: sound_name += "hard_"; break;
			}
			sound_name += fgMath.RangeRand(0, nb - 1);

			// x is an int but SCREEN_SAFE_WIDTH is a float, so the division is done in floating
			// point.
			float pan = ((x / SCREEN_SAFE_WIDTH) - 0.5f) * 2f;

			Game1.Get.PlaySound(sound_name, 1f, 0f, pan, false);
		}

		public void PlayMoveSound(bool show, int x)
		{
			// Appear sounds pick from 6 variants and disappear sounds from 3, e.g. "snd/app4",
			// played at volume 0.7.
			int nb = show ? 6 : 3;
			string sound_name = (show ? "snd/app" : "snd/dis");
			sound_name += fgMath.RangeRand(0, nb - 1);

			float pan = ((x / SCREEN_SAFE_WIDTH) - 0.5f) * 2f;

			Game1.Get.PlaySound(sound_name, 0.7f, 0f, pan, false);
		}

		public void PlaySound(string sound_name, Spawnable s, float volume)
		{
			// The pan comes from the spawnable's spawn position, using the same x-to-pan mapping
			// as the other sound methods.
			float pan = ((s.GetSpawnPosition(true).X / SCREEN_SAFE_WIDTH) - 0.5f) * 2f;

			Game1.Get.PlaySound("snd/" + sound_name, volume, 0f, pan, false);
		}

		public void DrawPaper(SpriteBatch sb, Vector2 p, Color c) { Paper.DrawCenteredRotated(sb, p, 0f, c); }
		public void DrawScrew(SpriteBatch sb, Vector2 p, Color c) { Screw.DrawCenteredRotated(sb, p - new Vector2(0, VS_SPRITE_OFFSET), 0f, c); }
	}
}
