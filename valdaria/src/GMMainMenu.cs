/*
 * Runs the game's title sequence and main menu as a state machine: the constructor starts it,
 * Update advances it each frame, and PostDraw draws whatever the current state needs. The sequence
 * fades in a background as a logo screen, loads the listed content through a static loader with a
 * progress bar, shows a pulsing press-start prompt, then opens the main menu dialogs. Menu buttons
 * send messages to UICallback and NewGameCallback, which start, resume or configure a game.
 * MenuSpawner cycles creature portraits drawn over the menu background, and Bird flies one
 * animated sprite across the screen at random intervals.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using velralix;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.GamerServices;
using swg18Shared;

namespace valdaria
{
    /// <summary>
    /// Main menu game mode; every state change must go through _SetState so the old state is ended
    /// before the new one begins.
    /// </summary>
    public class GMMainMenu : fgGameMode
    {
        /// <summary>
        /// States in the order the title sequence visits them; NONE is only a starting point that
        /// picks where to go.
        /// </summary>
        enum EStates
        {
            NONE,
            LOGO_RES_LOADING,
            LOGO,
            ALL_RES_LOADING,
            PRESS_START,
            MENU
        }

        /// <summary>
        /// Static, so it outlives this game mode; when the menu is built again and loading has
        /// already finished, the NONE state skips straight to PRESS_START.
        /// </summary>
        private static fgContentLoader _content_loader;

        /// <summary>
        /// Seconds the logo state lasts; PostDraw also uses it as the background fade-in length.
        /// </summary>
        const float _time_fade_in_logo_end = 0.7f;
        /// <summary>
        /// Seconds to wait after loading finishes before the prompt appears, and also the prompt's
        /// fade-in length in PostDraw.
        /// </summary>
        const float _time_press_start_fade_in_end = 0.5f;

        fgMenuDialog    _menus;
        fgMenuDialog    _press_start;
        fgMenuDialog    _resume;
        fgMenuDialog    _video;
        fgMenuDialog    _new_game;

        /// <summary>
        /// Starts true; the "newgame" message resets it from saved best scores before the dialog
        /// opens.
        /// </summary>
        bool            _tutorial_on = true;
        Difficulty      _difficulty;
        MenuSpawner     _menu_spawner;
        Options         _options;
        Buy _buy;

        Texture2D       _bg;

        /// <summary>
        /// Reset to 0 by _BeginState and grown at the end of each Update; drives every timed
        /// transition and fade.
        /// </summary>
        float _time_in_cur_state;
        /// <summary>
        /// Accumulates only while the loader reports FullyLoaded and is never reset, so the wait
        /// before PRESS_START happens once.
        /// </summary>
        float _time_fully_loaded;
        /// <summary>
        /// Ensures the menu song is requested only once, even if it later stops.
        /// </summary>
        bool _song_started;
		
        EStates         _cur_state          = EStates.NONE;

        /// <summary>
        /// Screen position given to the press-start prompt text.
        /// </summary>
        Vector2 LoadingTextPos     = new Vector2(950, 410);

        /// <summary>
        /// Runs continuously and clears the sequence every 2.5 seconds, so all seven presses must
        /// land within one such window.
        /// </summary>
        float _cheat_time;
        int _cheat_cur = 0;
        /// <summary>
        /// The sequence that toggles Globals.Cheat; _cheat_cur indexes the next expected button.
        /// </summary>
        private Buttons[] _cheat_keys = new Buttons[] {
            Buttons.LeftStick, Buttons.RightStick, Buttons.LeftStick, Buttons.RightStick, Buttons.LeftStick, Buttons.LeftStick, Buttons.LeftStick
        };
        const int NB_RANKINGS_LINES = 5;

        Texture2D _start_bg;

        /// <summary>
        /// Ends the current state before entering the new one; states that chain immediately call
        /// this again from inside _BeginState.
        /// </summary>
        void _SetState(EStates stt)
        {
            _EndState(_cur_state);
            _cur_state = stt;
            _BeginState(_cur_state);
        }

        /// <summary>
        /// Sets up the state just entered; LOGO_RES_LOADING and NONE only pick a next state, so one
        /// _SetState call can pass through several states.
        /// </summary>
        void _BeginState(EStates cur)
        {
            _time_in_cur_state = 0;
            switch (cur)
            {
                case EStates.LOGO_RES_LOADING:
                    _LoadLogoContent();
                    // Logo content loads synchronously, so the state moves to LOGO at once and is
                    // never seen by Update.
                    _SetState(EStates.LOGO);
                    break;
                case EStates.ALL_RES_LOADING:
                    // A new loader is made each time this state is entered and is then stepped
                    // from Update through _LoadContent.
                    _content_loader = new fgContentLoader(fgGame.Get.Content);
                    _content_loader.Add(ContentList.List.ToList<string>());
                    break;
                case EStates.PRESS_START:
                    _LoadLogoContent();
                    _press_start = Content.Load<fgMenuDialog>("dlg/PressStart");
                    // Moves the prompt's first item to the loading text position, where PostDraw
                    // later changes its alpha every frame.
                    _press_start.Items[0].Pos = LoadingTextPos;
                    _press_start.Open(UICallback, EBGFX.None);
                    
                    // The creature display starts with the prompt and keeps running through the
                    // menu, since Update and PostDraw use it whenever it exists.
                    _menu_spawner = new MenuSpawner();
                    _menu_spawner.LoadContent();
                    break;
                case EStates.MENU:
                    fgPlayers.ResetDefault();
                    fgSave.Get.Setup(Game1.Get.Save.GetType(), Game1.Get.LoadedCbk, fgGame.Get.DefaultPlayer);
                    _menus = Content.Load<fgMenuDialog>("dlg/MainMenu");
                    _menus.LoadContent();
                    _menus.Open(UICallback, EBGFX.None);

                    // Focus starts on "play", so confirming immediately leads to the resume or
                    // new-game flow in UICallback.
                    _menus.SetFocusedButton("play");
                    _options = new Options();
                    _buy = new Buy();
                    _buy.LoadContent();

                    // The resume, new-game and video dialogs are loaded here but stay closed until
                    // UICallback opens them.
                    _resume = Content.Load<fgMenuDialog>("dlg/resume");
                    _resume.LoadContent();

                    _new_game = Content.Load<fgMenuDialog>("dlg/newgame");
                    _new_game.LoadContent();

                    _video = Content.Load<fgMenuDialog>("dlg/video");
                    _video.LoadContent();
                    break;
                case EStates.NONE:
                    // A loader left from an earlier visit that finished loading lets the logo and
                    // loading screens be skipped.
                    if (_content_loader != null && _content_loader.FullyLoaded)
                        _SetState(EStates.PRESS_START);
                    else
                        _SetState(EStates.LOGO_RES_LOADING);
                    break;
                default:
                    break;
            }
        }

        void _LoadLogoContent()
        {
            // the full-screen picture PostDraw fades in behind the logo and the loading bar
            _bg = Content.Load<Texture2D>("img/main_bg");
        }

        /// <summary>
        /// Only PRESS_START needs cleanup: its prompt dialog is closed when the state is left.
        /// </summary>
        void _EndState(EStates cur)
        {
            switch (cur)
            {
                case EStates.PRESS_START:
                    _press_start.Close();
                    break;
                default:
                    break;
            }
        }

        public GMMainMenu():base()
        {
            // Starts the sequence at construction, before LoadContent is called.
            _SetState(EStates.NONE);
        }

        public override void LoadContent()
        {
            base.LoadContent();
        }

        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

            float delta_time = (float)gameTime.ElapsedGameTime.TotalSeconds;

            // Null until PRESS_START begins, so nothing is animated during the logo and loading
            // screens.
            if (_menu_spawner != null)
            {
                _menu_spawner.Update(delta_time);
            }

            _RefreshCheat(delta_time);

            // In trial mode, X opens the marketplace, but only after start was pressed and while
            // exactly one dialog is open.
            if (fgInput.Get.IsButtonPressed(Buttons.X) && fgGame.Get.StartPressed && fgGame.Get.IsTrialMode() && fgInterface.Get.GetNbDialogOpen() == 1)
            {
                fgGame.Get.TryToShowMarketplace();
            }

            if (_buy != null)
            {
                _buy.Update(delta_time);
            }

            if (fgSave.Get.Loaded)
            {
                // The song starts once the save has loaded, and only when no other song is
                // playing.
                if ((_song_started == false) && (fgAudio.Get.IsSongActive == false))
                {
                    _song_started = true;
                    Game1.Get.PlaySong(0);
                }
                // A loaded save that has no identifier gets a new random one, which is then kept
                // in the save.
                if (Game1.Get.Save.Guid == Guid.Empty)
                {
                    Game1.Get.Save.Guid = Guid.NewGuid();
                }
            }

            switch (_cur_state)
            {
                case EStates.LOGO:
                    // After 0.7 seconds of logo fade the full content load begins.
                    if (_time_in_cur_state > _time_fade_in_logo_end)
                    {
                        _SetState(EStates.ALL_RES_LOADING);
                    }
                    break;
                case EStates.ALL_RES_LOADING:
                    _LoadContent(delta_time);
                    break;
                case EStates.PRESS_START:
                    if (fgGame.Get.StartPressed)
                    {
                        _SetState(EStates.MENU);
                    }
                    break;
                case EStates.MENU:
                    // The buy button is enabled only in trial mode, and it is refreshed every
                    // frame so a purchase shows up at once.
                    if (_menus != null)
                    {
                        var button = _menus.FindButtonByMessage("buy");
                        button.Enabled = fgGame.Get.IsTrialMode();
                    }                                            
					// The registration line reads "Unregistered" in trial mode; otherwise it
					// formats the saved mail address into the "RegisteredTo" string.
					string texto = "m_Registered";
                    if (fgGame.Get.IsTrialMode())
                        _menus.SetVariable(texto, Game1.Get.GetString("Unregistered"));    
                    else
                        _menus.SetVariable(texto, String.Format(Game1.Get.GetString("RegisteredTo"),Game1.Get.Save.Mail));
                    _menus.GenerateSingleText(texto);

                    _options.Update(delta_time);
                    break;
                case EStates.NONE:
                case EStates.LOGO_RES_LOADING:
                    // Do nothing.
                    break;
            }
            // Added after the switch, so a state entered during this frame already has this
            // frame's time counted.
            _time_in_cur_state += delta_time;

            // Called every frame so the new-game dialog texts follow the current tutorial and
            // difficulty choices while it is open.
            _NewGameSetVariables();
        }

        /// <summary>
        /// Steps the loader until FullyLoaded, then waits 0.5 seconds of further frames before
        /// showing the prompt.
        /// </summary>
        private void _LoadContent(float delta_time)
        {
            if (_content_loader.FullyLoaded)
            {
                _time_fully_loaded += delta_time;
                if (_time_fully_loaded >= _time_press_start_fade_in_end)
                    _SetState(EStates.PRESS_START);
            }
            else
                _content_loader.Update();
        }
        /// <summary>
        /// Draws the background, the loading bar or prompt fade, then the creature display and
        /// cheat notice, in that order.
        /// </summary>
        public override void PostDraw(float delta_time)
        {
            base.PostDraw(delta_time);
            SpriteBatch sb = fgGame.Get.SpriteBatch;
            // Drawn through the resolution transform so the background scales with the output
            // resolution.
            sb.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.LinearClamp, DepthStencilState.None, RasterizerState.CullCounterClockwise, null, Resolution.GetTransformationMatrix());
            float alpha = 1.0f;
            // Nothing is drawn in LOGO_RES_LOADING; in LOGO the background fades in, and in later
            // states it is fully opaque.
            if (_cur_state != EStates.LOGO_RES_LOADING)
            {
                if (_cur_state == EStates.LOGO)
                {
                    // Linear fade clamped to 0..1 over 0.7 seconds; for example at 0.35 seconds
                    // alpha is 0.5.
                    alpha = fgMath.LerpClamp(_time_in_cur_state, 0, _time_fade_in_logo_end, 0.0f, 1.0f);
                }

                if (_bg != null)
                {
                    sb.Draw(_bg, new Vector2(0, 0), new Color(255, 255, 255, alpha));
                }
            }

            if (_cur_state == EStates.PRESS_START || _cur_state == EStates.ALL_RES_LOADING)
            {
                if (_start_bg != null)
                {
                    Vector2 p = new Vector2(800, 320);
                    sb.Draw(_start_bg, p, Color.White);
                }
            }
            sb.End();
            switch (_cur_state)
            {
                case EStates.ALL_RES_LOADING:
                    // Loading bar: the texture is centred on screen and its source width is cut to
                    // the loaded fraction, so with a 400 pixel texture and LoadedValue 0.25 only
                    // the left 100 pixels are drawn.
                    Texture2D bg = Content.Load<Texture2D>("dlg/pelnovik");
                    sb.Begin();
                    Vector2 pos = fgGame.ScreenCenterVector - new Vector2(bg.Width * 0.5f, bg.Height*0.5f);
                    sb.Draw(bg, pos, new Rectangle(0, 0, (int)(bg.Width * _content_loader.LoadedValue), bg.Height), Color.White);
                    sb.End();
                    break;
                case EStates.PRESS_START:
                    // Fades in over 0.5 seconds, then pulses as 0.6 plus 0.4 times a cosine,
                    // between 0.2 and 1.0 with a period of about 1.14 seconds; the cosine is 1 at
                    // the fade's end, so there is no jump.
                    float l_al = 1;
                    if (_time_in_cur_state > _time_press_start_fade_in_end)
                    {
                        l_al = (float)Math.Cos((_time_in_cur_state - _time_press_start_fade_in_end) * 5.5f) * 0.4f + 0.6f;
                    }
                    else
                        l_al = fgMath.Lerp(_time_in_cur_state, 0, _time_press_start_fade_in_end, 0.0f, 1.0f);
                    _press_start.Items[0].SetAlpha(l_al);
                    break;
                case EStates.MENU:
                    break;
            }
            // A null batch makes the spawner begin its own batch and draw the background and logo.
            // It is drawn after everything else here but the cheat text.
            if (_menu_spawner != null)
                _menu_spawner.Draw(null, null, Vector2.Zero, 255);
            if (Globals.Cheat == true)
                fgDebug.Get.DrawText(new Vector2(100, 100), "CHEATS ENABLED");
        }

        /// <summary>
        /// Closes whichever menu dialogs are still open before the base class unloads.
        /// </summary>
        public override void UnloadContent()
        {           
            if ((_new_game != null) && _new_game.IsOpen)
                _new_game.Close(true);
            if ((_menus != null) && _menus.IsOpen)
                _menus.Close(true);
            if ((_resume != null) && _resume.IsOpen)
                _resume.Close(true);
            base.UnloadContent();
        }

        public const string DialogName = "MainMenu";
        const int MaxNameLength = 15;

        /// <summary>
        /// Handles messages from the main menu and its child dialogs; returns true for a known
        /// message and false so unknown ones are left to the caller.
        /// </summary>
        public bool UICallback(fgMenuDialog sender, string message)
        {
            switch (message)
            {
                case "rankings":
                    sender.Close();
                    Game1.Get.SetGameModeId(Game1.GAME_MODE_RANKINGS);
                    break;
                case "cancel_resume":
                    sender.Close();
                    break;
                case "suh":
                    _video.Open(UICallback);
                    int width = 640;
                    int height = 360;
                    // Plays the video in a 640 by 360 rectangle centred on the screen while the
                    // video dialog is open; "video_back" stops it.
                    fgVideo.Get.PlayVideo("video/suh", new Rectangle(fgGame.ScreenSize.Center.X - width/2, fgGame.ScreenSize.Center.Y - height/2, width, height), true);
                    break;
                case "video_back":
                    fgVideo.Get.StopVideo();
                    sender.Close();
                    break;
                case "play":
                    int lvlid = Game1.Get.Save.CurGame.CurrentLevel;
                    // A resumable session opens the resume dialog with its level shown one-based;
                    // otherwise the message is handled again as "newgame".
                    if (Game1.Get.Save.CurGame.IsResumable)
                    {
                        _resume.SetVariable("m_Level", lvlid+1);
                        _resume.SetVariable("m_Score", Game1.Get.Save.CurGame.CumulatedLevelSave.Score);
                        _resume.SetVariable("m_Difficulty", Game1.Get.Save.CurGame.GetDifficultyName());
                        _resume.Open(UICallback);
                    }
                    else
                        return UICallback(sender, "newgame");
                    break;
                case "newgame":
                    // The tutorial defaults to on only when both of the first two best-score
                    // entries have a score of zero.
                    _tutorial_on = (Game1.Get.Save.BestScore[0].CumulatedLevelSave.Score == 0 && Game1.Get.Save.BestScore[1].CumulatedLevelSave.Score == 0);
                    _NewGameSetVariables();
                    _new_game.Open(NewGameCallback, EBGFX.FADE);
                    _new_game.SetLeftRightMsg("DiffOption", true);
                    _new_game.SetLeftRightMsg("TutoOption", true);
                    _new_game.SetFocusedButton("play");
                    break;
                case "resume":
                    sender.Close();
                    // Resumes at the level after the stored CurrentLevel.
                    GMGame.CurLevelId = Game1.Get.Save.CurGame.CurrentLevel+1;
                    fgGame.Get.SetGameModeId(Game1.GAME_MODE_GAME);
                    break;
                case "quit":
                    Game1.Get.ExitGame();
                    break;
                case "options":
                    _options.Open(EBGFX.FADE);
                    break;
                case "back":
                    sender.Close();
                    break;
                default:
                    return false;
            }
            return true;
        }
        /// <summary>
        /// Handles the new-game dialog: the plain and left/right forms of each option toggle it,
        /// and "play" starts a fresh session.
        /// </summary>
        bool NewGameCallback(fgMenuDialog sender, string message)
        {
            switch (message)
            {
                case "play":
                    sender.Close();
                    // The tutorial is played when it is on, otherwise play starts at level 1.
                    GMGame.CurLevelId = _tutorial_on == true ? (int)Levels.TUTORIAL : (int)Levels.LEVEL_1;
                    // A new session replaces the current one, so any resumable progress is dropped
                    // when play starts.
                    Game1.Get.Save.CurGame = new SessionSave();
                    Game1.Get.Save.CurGame.Difficulty = _difficulty;
                    fgGame.Get.SetGameModeId(Game1.GAME_MODE_GAME);
                    break;
                case "tuto":
                case "tutoL":
                case "tutoR":
                    _tutorial_on = !_tutorial_on;
                    _NewGameSetVariables();
                    break;
                case "diff":
                case "diffL":
                case "diffR":
                    // Toggles between NORMAL and HARD; any other value becomes NORMAL.
                    _difficulty = _difficulty == Difficulty.NORMAL ? Difficulty.HARD : Difficulty.NORMAL;
                    _NewGameSetVariables();
                    break;
                case "back":
                    sender.Close();
                    break;
                default:
                    return false;
            }
            return true;
        }
        /// <summary>
        /// Writes the tutorial and difficulty texts into the new-game dialog, doing nothing while
        /// it is closed.
        /// </summary>
        void _NewGameSetVariables()
        {
            if ((_new_game != null) && _new_game.IsOpen)
            {                
                _new_game.SetVariable("TutoOption0", _tutorial_on == true ? fgGame.Get.GetString("Yes") : fgGame.Get.GetString("No"));
                _new_game.SetVariable("DiffOption0", SessionSave.GetDifficultyName(_difficulty));
                _new_game.GenerateTexts();
            }
        }
        /// <summary>
        /// Advances the cheat sequence by one matching press; a watched button that is not the next
        /// one expected, or an expired window, starts it over.
        /// </summary>
        void _RefreshCheat(float delta_time)
        {
            Buttons[] watched_buttons = new Buttons[] {
                Buttons.A, Buttons.B, Buttons.Back, Buttons.DPadDown, Buttons.DPadLeft, Buttons.DPadRight, Buttons.DPadUp,
                Buttons.LeftShoulder, Buttons.LeftStick, Buttons.LeftTrigger, Buttons.RightShoulder, Buttons.RightStick,
                Buttons.RightTrigger, Buttons.Start , Buttons.X, Buttons.Y
                };
            bool reset_cheat = false;
            // Once more than 2.5 seconds have passed, this frame's presses are ignored and the
            // sequence restarts.
            if (_cheat_time > 2.5f)
                reset_cheat = true;
            if (reset_cheat == false)
            {
                foreach (var key in watched_buttons)
                {
                    if (fgInput.Get.IsButtonPressed(key))
                    {
                        // For example, with _cheat_cur at 0, pressing LeftStick moves it to 1,
                        // while pressing A instead resets to 0.
                        if (key == _cheat_keys[_cheat_cur])
                        {
                            _cheat_cur++;
                            if (_cheat_cur == _cheat_keys.Length)
                            {
                                // Completing all seven presses toggles cheats, so the same
                                // sequence turns them off again.
                                Globals.Cheat = (Globals.Cheat == false);
                                reset_cheat = true;
                                break;
                            }
                        }
                        else
                        {
                            reset_cheat = true;
                            break;
                        }
                    }
                }
            }
            _cheat_time += delta_time;
            if (reset_cheat)
            {
                _cheat_time = 0f;
                _cheat_cur = 0;
            }
        }
    }

    /// <summary>
    /// Cycles through one portrait per bear and troll type, fading each in, holding it and fading
    /// it out, and draws it over the menu background.
    /// </summary>
    public class MenuSpawner : fgManager
    {
        /// <summary>
        /// Seconds of each phase; a full cycle per creature lasts about 5.4 seconds.
        /// </summary>
        const float TIME_OFF = 0.2f;
        const float TIME_IN = 0.1f;
        const float TIME_ON = 5f;
        const float TIME_OUT = 0.1f;

        float _time_in_cur_state = 0f;
        MSState _state = MSState.OFF;

        /// <summary>
        /// Holds one entry per bear type and one per troll type, with the NORMAL ones created first
        /// so they can be found again.
        /// </summary>
        List<Spawnable> _list = new List<Spawnable>();
        int _cur_spawnable = 0;

        Spawner _spawner = new Spawner();

        Texture2D _bg;
        Texture2D _game_logo;

        public override void LoadContent()
        {
            base.LoadContent();

            Bear b = new Bear();
            b.SetType(BearType.NORMAL);
            _list.Add(b);

            Troll t = new Troll();
            t.SetType(TrollType.NORMAL);
            _list.Add(t);

            for (int i = 0; i < (int)BearType.COUNT; i++)
            {
                if (i != (int)BearType.NORMAL)
                {
                    Bear other_bear = new Bear();
                    other_bear.SetType((BearType)i);
                    _list.Add(other_bear);
                }
            }

            for (int i = 0; i < (int)TrollType.COUNT; i++)
            {
                if (i != (int)TrollType.NORMAL)
                {
                    Troll other_troll = new Troll();
                    other_troll.SetType((TrollType)i);
                    _list.Add(other_troll);
                }
            }

            _list.Shuffle();
            // When the first best-score entry is zero, the normal troll is moved to the front and
            // the normal bear second, so new players see those first.
            if (Game1.Get.Save.BestScore[0].CumulatedLevelSave.Score == 0)
            {
                _list.Remove(b);
                _list.Insert(0, b);
                _list.Remove(t);
                _list.Insert(0, t);
            }

            _bg = fgGame.Get.Content.Load<Texture2D>("img/main_bg");
            _game_logo = fgGame.Get.Content.Load<Texture2D>("img/gamelogo");

            _spawner.LoadContent();
        }

        /// <summary>
        /// Every phase change restarts the phase timer used by Update and the fades in Draw.
        /// </summary>
        void _SetState(MSState stt)
        {
            _state = stt;
            _time_in_cur_state = 0f;
        }

        public override void Update(float delta_time)
        {
            base.Update(delta_time);
            _time_in_cur_state += delta_time;
            switch (_state)
            {
                case MSState.OFF:
                    if (_time_in_cur_state > TIME_OFF)
                        _SetState(MSState.IN);
                    break;
                case MSState.IN:
                    if (_time_in_cur_state > TIME_IN)
                        _SetState(MSState.ON);
                    break;
                case MSState.ON:
                    if (_time_in_cur_state > TIME_ON)
                        _SetState(MSState.OUT);
                    break;
                case MSState.OUT:
                    if (_time_in_cur_state > TIME_OUT)
                    {
                        _SetState(MSState.OFF);
                        // The next creature is chosen only after the fade-out ends, wrapping to
                        // the first after the last.
                        _cur_spawnable++;
                        if (_cur_spawnable >= _list.Count)
                        {
                            _cur_spawnable = 0;
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Draws the current creature with its name below it and, in trial mode, a note for
        /// creatures not in the demo.
        /// </summary>
        public void Draw(fgMenuDialog md, SpriteBatch sb, Vector2 pos, byte alpha)
        {
            SpriteBatch l_sb = sb;
            // With no batch given, it opens its own batch and first draws the background and the
            // game logo centred at (450, 184).
            if (sb == null)
            {
                l_sb = fgGame.Get.SpriteBatch;
                l_sb.Begin();
                l_sb.Draw(_bg, Vector2.Zero, Color.White);
                l_sb.Draw(_game_logo, new Vector2(450-_game_logo.Width*0.5f, 184-_game_logo.Height*0.5f), Color.White);
            }

            if (_state != MSState.OFF)
            {            
                float al = 1;
                switch (_state)
                {
                    case MSState.IN:
                        al = fgMath.Lerp(_time_in_cur_state, 0, TIME_IN, 0.0f, 1.0f);
                        break;
                    case MSState.ON:
                        al = 1f;
                        break;
                    case MSState.OUT:
                        al = fgMath.Lerp(_time_in_cur_state, 0, TIME_OUT, 1.0f, 0.0f);
                        break;
                }
                // Fixed spot for the portrait; the name is 30 pixels lower and the demo note 80
                // pixels lower.
                Vector2 pos_sp = new Vector2(391, 566);

                _list[_cur_spawnable].DrawSpecific(l_sb, pos_sp, Color.White*al);
                fgInterface.Get.DrawText(l_sb, fgInterface.Get.FontMedium, pos_sp + new Vector2(0, 30), _list[_cur_spawnable].Name, TextAlignment.Center, Color.OrangeRed * al);

                // The note uses the "NotInDemo" text after start was pressed and "NotInDemoLight"
                // before.
                if (!_list[_cur_spawnable].IsInDemo && (fgGame.Get.IsTrialMode()))
                {
                    var text = new fgMenuText(fgGame.Get.StartPressed == true ? "NotInDemo" : "NotInDemoLight", pos_sp + new Vector2(0, 80), TextAlignment.Center);
                    text.GenerateText(null, true);
                    text.Draw(null, l_sb, Vector2.Zero, (byte)(al * 255), 0, 1);
                }
            }
            // The batch is ended only when this method began it.
            if (sb == null)
                l_sb.End();
        }
    }

    /// <summary>
    /// One bird that waits at random, then crosses the screen with a flapping animation and a
    /// vertical bob.
    /// </summary>
    public class Bird
    {
        const int _total_frames = 7;
        int _cur_bird_frame = 0;
        int _cur_bird_sprite = 0;
        int _cur_fpf = 0;

        bool _active = false;
        float _time_left_non_active;
        Vector2 _pos;
        bool _way;
        
        float _time_active;
        float _time_active_total;

        public Bird()
        {
            _GenSpawnTime();
        }

        void _GenSpawnTime()
        {
            // Waits between 1 and 7 seconds before the next flight.
            _time_left_non_active = fgMath.RangeRand(1f, 7f);
        }

        public void Update(float delta_time)
        {
            // Once the wait runs out the bird starts a 2 to 6 second flight at a random height
            // between 0 and 504.
            if (!_active && _time_left_non_active < 0)
            {
                _active = true;
                _time_active = 0;
                _time_active_total = fgMath.RangeRand(2f, 6f);
                // The direction picks which end of the flight time maps to the left edge, and Draw
                // flips the sprite to match.
                _way = (fgMath.RangeRand(0, 1) == 0) ? false : true;
                _pos = new Vector2(0, fgMath.RangeRand(0f, 504f));
            }
            if (_active)
            {
                _time_active += delta_time;
                if (_time_active > _time_active_total)
                {
                    _active = false;
                    _GenSpawnTime();
                    return;
                }
                // The flight time is mapped onto X from -10 to 1290; in the reverse direction the
                // bird starts at 1290 and ends at -10.
                _pos.X = fgMath.Lerp(_time_active, _way ? _time_active_total : 0, _way ? 0 : _time_active_total, -10, 1290);

                _cur_fpf++;
                if (_cur_fpf >= Game1.FPF)
                {
                    _cur_fpf = 0;
                    // Frames 0 to 6 repeat every seven ticks; frames past the sprite count map
                    // back down, so with four sprites frames 4, 5 and 6 use sprites 2, 1 and 0.
                    _cur_bird_frame = (_cur_bird_frame + 1) % _total_frames;
                    _cur_bird_sprite = (_cur_bird_frame < Background.Birds.Length) ? _cur_bird_frame : (6 - _cur_bird_frame);
                }
            }
            else
                _time_left_non_active -= delta_time;
        }

        public void Draw(SpriteBatch sb)
        {
            if (_active)
            {
                // Bobs up and down by up to 20 pixels, timed by the flight clock.
                float sin = (float)Math.Sin(_time_active * 3) * 20;
                Background.Birds[_cur_bird_sprite].DrawCenteredRotatedFlipped(sb, _pos + new Vector2(0f, sin), 0, Color.White, _way ? SpriteEffects.FlipHorizontally : SpriteEffects.None);
            }
        }
    }
}
