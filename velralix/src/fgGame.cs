/*
 * Serves as the abstract base of the game. Its constructor fixes a 1280x720 virtual resolution,
 * registers the engine components and stores the instance in a static field, so other code reaches
 * the running game through fgGame.Get. Each Update first waits for an A or Start press to learn
 * the default player. It then applies any pending game-mode change and starts leaderboard syncing
 * when allowed, and only then updates the components. Game modes are switched by storing an id
 * with SetGameModeId and letting Update swap screens once the old mode has left the screen
 * manager. Draw clears the screen, draws the components, calls PostDraw on fgLib components and
 * counts frames for FPS.
 */
using System;
using System.Linq;
using System.Text;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace velralix
{
    public abstract class fgGame : Game
    {
        /// <summary>
        /// Screen rectangle used for the virtual resolution, back buffer and safe area.
        /// </summary>
        static Rectangle _screen_size = new Rectangle(0, 0, ScreenWidth, ScreenHeight);
        /// <summary>
        /// ScreenWidth and ScreenHeight are constants, so the static _screen_size initializer above
        /// can use them even though they are declared after it.
        /// </summary>
        public const int ScreenWidth = 1280;
        public const int ScreenHeight = 720;
        GraphicsDeviceManager _graphics;
        SpriteBatch _sprite_batch;
        public GameTime GameTime;
        /// <summary>
        /// Set by the constructor and returned by Get; constructing a second instance would replace
        /// the first one here.
        /// </summary>
        static fgGame _p_this = null;
        static public bool UseGlobalContentManager = true;
        /// <summary>
        /// Shared scratch buffer with a capacity and maximum capacity of 128 characters, so
        /// appending past 128 characters throws. DebugDraw clears and refills it.
        /// </summary>
        public StringBuilder StringBuilder = new StringBuilder(128, 128);

        static public float FrameTime = 1f / 60f;

        /// <summary>
        /// When false, Draw skips Resolution.ClearScreenAndSetViewport, so nothing is cleared
        /// before the components draw.
        /// </summary>
        public bool ClearScreen = true;

        static Rectangle _title_safe_area;

        public fgGame()
        {
            // The instance is published before any component is created, so code run from the
            // component constructors below can already reach the game through Get.
            _p_this = this;
            _graphics = new GraphicsDeviceManager(this);
            // Resolution gets the device manager by reference, and the same size is used for both
            // the virtual and the real resolution, with false as the third argument.
            Resolution.Init(ref _graphics);
            Resolution.SetVirtualResolution(_screen_size.Width, _screen_size.Height);
            Resolution.SetResolution(_screen_size.Width, _screen_size.Height, false);
            Content.RootDirectory = "Content";
            _graphics.PreferredBackBufferWidth = _screen_size.Width;
            _graphics.PreferredBackBufferHeight = _screen_size.Height;

            // The title safe area is the centered inner 80% of the screen. For 1280x720 it starts
            // at (128, 72) and measures 1024x576.
            _title_safe_area = new Rectangle((int)(_screen_size.Width * 0.1f), (int)(_screen_size.Height * 0.1f), (int)(_screen_size.Width * 0.8f), (int)(_screen_size.Height * 0.8f));

            // Registering these as game components makes the Game base class initialize, update
            // and draw them, and Draw below also calls PostDraw on the ones that are fgLib.
            Components.Add(new fgDraw(200));
            Components.Add(new fgInput(10));
            Components.Add(new fgAudio(20));
            Components.Add(new fgSave(50));
            // GamerServicesComponent is what lets the SignedInGamer events and Guide calls used in
            // this class work.
            Components.Add(new GamerServicesComponent(this));

            _screen_manager = new ScreenManager(1000);
            Components.Add(_screen_manager);

            Components.Add(new fgProfile(1001));

            Components.Add(new fgInterface(180));

            Components.Add(new fgDebug(300));

            Components.Add(new fgVideo(100));
            
            // Sign-in events go to fgPlayers, while sign-out is only handled once leaderboards are
            // activated.
            SignedInGamer.SignedIn += new EventHandler<SignedInEventArgs>(fgPlayers.SignedIn);

            // Gives the interface the abstract GetString as its lookup from text id to displayed
            // text.
            fgInterface.Get.TranslatedTextFromId = GetString;
        }

        // Destructor
        ~fgGame()
        {
            _p_this = null;
        }    

        /// <summary>
        /// If a sync manager is running, the exit is not done here: _RealExit is passed to stop.
        /// Otherwise the game exits at once.
        /// </summary>
        public virtual void ExitGame()
        {
            if (_online_data_sync_manager != null && _online_data_sync_manager.Enabled)
                _online_data_sync_manager.stop(_RealExit, true);
            else
                Exit();
        }

        private void _RealExit()
        {
            Exit();
        }

        protected override void Initialize()
        {
            fgLogger.Log("fgGame.Initialize");

            // The SpriteBatch is created before base.Initialize, which initializes the components
            // and calls LoadContent, so it is available to them during that step.
            _sprite_batch = new SpriteBatch(_graphics.GraphicsDevice);

            base.Initialize();
            Guide.NotificationPosition = NotificationPosition.BottomCenter;
        }

        protected override void UnloadContent()
        {
            base.UnloadContent();
            fgLogger.Log("fgGame.UnloadContent");
            // The log is saved after content has been unloaded, so the unload message above is
            // included.
            fgLogger.Save();
        }

        public virtual int GetVersion()
        {
            return 0;
        }

        public virtual string GetVersionSecretID()
        {
            return "";
        }

        /// <summary>
        /// The version number is read as major*100 + minor, with the minor part padded to two
        /// digits. For example, 123 gives "1.23" and 105 gives "1.05".
        /// </summary>
        public string GetStringVersion()
        {
            int iMaj = (GetVersion() / 100);
            int iMin = GetVersion() - iMaj * 100;
            return iMaj.ToString() + "." + string.Format("{0:00}", iMin);
        }

        bool _start_pressed;
        PlayerIndex _default_player;
        protected OnlineDataSyncManager _online_data_sync_manager;
        IOnlineSyncTarget _leaderboards_data;

        public bool CanBuyGame
        {
            get
            {
                // True only when a default player is known from the first A or Start press, that
                // player is signed in, the game runs in trial mode and the profile may purchase
                // content.
                if (StartPressed)
                {
                    // Indexing SignedInGamers by a PlayerIndex yields null when no gamer is signed
                    // in on that pad, which the null check covers.
                    SignedInGamer Player = SignedInGamer.SignedInGamers[Get.DefaultPlayer];
                    if (Player != null && Guide.IsTrialMode)
                        return Player.Privileges.AllowPurchaseContent;
                }
                return false;
            }
        }

        public virtual bool BasicKeys()
        {
            return false;
        }

        public virtual bool IsTrialMode()
        {
            return Guide.IsTrialMode;
        }

        int _game_mode_id = -1;
        int _new_game_mode_id = -1;
        fgGameMode _game_mode;

        /// <summary>
        /// A mode switch spans several calls. The first call after a new id only asks the current
        /// mode to exit. The new mode is created on a later call, once the old screen is no longer
        /// in the screen manager. An id of -1 exits the game instead of creating a mode.
        /// </summary>
        private void _SetGameMode()
        {
            if (_new_game_mode_id != _game_mode_id)
            {
                bool bSetNew = false;
                if (_game_mode != null)
                {
                    if (!_game_mode.IsExiting)
                        _game_mode.Exit();
                    // While the exiting screen is still listed, bSetNew stays false and
                    // _game_mode_id keeps its old value, so this check repeats on every Update.
                    if (!ScreenManager.GetScreens().Contains(_game_mode))
                        bSetNew = true;
                }
                else
                    bSetNew = true;

                if (bSetNew)
                {
                    // _game_mode_id takes the new id even when it is -1, so ExitGame is requested
                    // only once and not on every frame.
                    _game_mode_id = _new_game_mode_id;
                    if (_game_mode_id != -1)
                    {
                        _game_mode = CreateGameMode(_game_mode_id);
                        ScreenManager.AddScreen(_game_mode, null);
                    }
                    else
                    {
                        Get.ExitGame();
                    }
                }
            }
        }

        public int GameModeId
        {
            get { return _game_mode_id; }
        }
        public int NewGameModeId
        {
            get { return _new_game_mode_id; }
        }
        public fgGameMode GameMode
        {
            get { return _game_mode; }
        }
        /// <summary>
        /// This only records the request; the switch is carried out by the next Update.
        /// </summary>
        public void SetGameModeId(int id)
        {
            _new_game_mode_id = id;
        }

        public abstract string GetString(string str);
        public abstract fgGameMode CreateGameMode(int gmid);
        public abstract string Patate();
        public abstract string Beurre();
        public abstract string GetNickName();
        public abstract string GetName();

        public T TryLoadContent<T>(string resource_name)
        {
            return TryLoadContent<T>(Content, resource_name);
        }

        /// <summary>
        /// Returns default(T), which is null for textures, when the asset fails to load with a
        /// ContentLoadException. Other exception types still propagate.
        /// </summary>
        public T TryLoadContent<T>(ContentManager content, string resource_name)
        {
            try
            {
                return content.Load<T>(resource_name);
            }
            catch (ContentLoadException)
            {
                return default(T);
            }
        }

        public GraphicsDeviceManager GraphicsDeviceManager { get { return _graphics; } }

        public SpriteBatch SpriteBatch { get { return _sprite_batch; } }

        /// Returns the screen rectangle (including safe zone)
        public static Rectangle ScreenSize { get { return _screen_size; } }

        /// Returns the title safe area
        public static Rectangle TitleSafeArea { get { return _title_safe_area; } }

        /// Returns the center of the screen (based on screen size, including safe zone)
        public static Vector2 ScreenCenterVector { get { return new Vector2(ScreenSize.Center.X, ScreenSize.Center.Y); } }
        

        /// Returns the screen size in a vector
        public static Vector2 ScreenSizeVector { get { return new Vector2(ScreenSize.Width, ScreenSize.Height); } }

        public static fgGame Get { get { return _p_this; } }

        float _elapsed_time;
        int _frame_counter;
        int _fps;
        public int FPS { get { return _fps; }  }
        public bool DisplayFPS = false;

        protected ScreenManager _screen_manager;
        public ScreenManager ScreenManager { get { return _screen_manager; } }

        protected override void Update(GameTime gameTime)
        {
            ProfInfo pi_update = fgProfile.Get.BeginProf("Game.U");

            if (!_start_pressed)
            {
                // Before the first A or Start press, the input call receives _default_player by
                // reference and can set it. Once the press is seen, the poll stops.
                if (fgInput.Get.IsAOrStartPressed(ref _default_player))
                    _start_pressed = true;
            }

            // Mode changes and the leaderboard start run before base.Update, so the components and
            // screen manager see a newly added mode within the same frame.
            _SetGameMode();
            _UpdateLeaderboards();

            // GameTime is stored before the components update, so they read the current frame's
            // time from it.
            GameTime = gameTime;

            base.Update(gameTime);

            pi_update.EndProf();
        }

        protected override void Draw(GameTime gameTime)
        {
            ProfInfo pi_draw = fgProfile.Get.BeginProf("Game.D");
            //To have smooth motions on the game, screen parameters variation depends on display framerate and not of game fixed rate

            float frame_time = (float)gameTime.ElapsedGameTime.TotalSeconds;

            fgDraw.Get.PrepareDraw();

            if (ClearScreen)
            {
                Resolution.ClearScreenAndSetViewport();
            }
            
            //drawing things
            base.Draw(gameTime);
            // After all components have drawn, each fgLib component also gets PostDraw with this
            // frame's elapsed seconds, then the cursor is drawn on top.
            for (int i = 0; i < Components.Count; ++i)
            {
                IGameComponent comp = Components[i];
                fgLib lib = comp as fgLib;
                if (lib != null)
                    lib.PostDraw(frame_time);
            }
            fgInterface.Get.DrawCursor();

            fgDraw.Get.EndDraw();

            // FPS is the number of frames drawn in each elapsed second. Subtracting 1.0 instead of
            // resetting keeps the leftover time, so 1.01 s carries 0.01 s into the next count.
            _elapsed_time += (float)gameTime.ElapsedGameTime.TotalSeconds;
            if (_elapsed_time > 1.0f)
            {
                _elapsed_time -= 1.0f;
                _fps = _frame_counter;
                _frame_counter = 0;
            }
            _frame_counter++;

            pi_draw.EndProf();

            fgProfile.Get.ProfileDraw(frame_time);
        }

        public virtual void DebugDraw()
        {
            if (DisplayFPS)
            {
                // The shared builder is emptied before formatting. Memory is shown in kilobytes,
                // so 5,242,880 bytes appear as 5120kb.
                Get.StringBuilder.Length = 0;
                Get.StringBuilder.ConcatFormat<int, int>("FPS: {0:00}\nMem: {1}kb", Get.FPS, (int)(GC.GetTotalMemory(false) / 1024));
                // The text is drawn twice, first in black one pixel down-right and then in white,
                // which gives it a shadow.
                fgDebug.Get.DrawText(new Vector2(3, 679), Get.StringBuilder, Color.Black);
                fgDebug.Get.DrawText(new Vector2(2, 678), Get.StringBuilder, Color.White);
            }
        }

        public bool IsPaused()
        {
            return false;
        }

        /// <summary>
        /// Any exception thrown by the Guide calls below is caught and ignored.
        /// </summary>
        public void TryToShowMarketplace()
        {
            try
            {
                if (Get.CanBuyGame)
                {
                    Guide.ShowMarketplace(Get.DefaultPlayer);
                }
                else
                {
                    // When buying is not possible, a message box with a single OK option shows the
                    // game name and the no-privileges text instead.
                    string[] Options = {
                                           Get.GetString("OK"),
                                       };
                    Guide.BeginShowMessageBox(Get.DefaultPlayer, Get.GetString("GameName"), Get.GetString("NoPrivileges"), Options, 0, MessageBoxIcon.Error, null, null);
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Adds the sync manager as a component and keeps the data target. Syncing itself starts
        /// later from _UpdateLeaderboards.
        /// </summary>
        protected void _ActivateLeaderboards(IOnlineSyncTarget leaderboards_data)
        {
            Components.Add(_online_data_sync_manager = new OnlineDataSyncManager(0, this));
            _leaderboards_data = leaderboards_data;
            SignedInGamer.SignedOut += new EventHandler<SignedOutEventArgs>(_LeaderboardsPlayerSignedOut);
        }

        // Called when user signs out - SignedIn is done in fgPlayers
        void _LeaderboardsPlayerSignedOut(object o, SignedOutEventArgs args)
        {
            _online_data_sync_manager.stop(null,false);
        }

        private void _UpdateLeaderboards()
        {
            // Checked every Update until syncing starts. Requires activated leaderboards, a start
            // press, a non-trial game and a manager that is not yet enabled. Player slot 0 of
            // fgPlayers must be signed in to Live and allowed online sessions.
            if (_online_data_sync_manager != null && _start_pressed && !Get.IsTrialMode() && !_online_data_sync_manager.Enabled)
            {
                SignedInGamer Player = fgPlayers.PlayersList[0].SignedInGamer;
                if (Player != null && Player.IsSignedInToLive && Player.Privileges.AllowOnlineSessions)
                    _online_data_sync_manager.start(Player, _leaderboards_data);
            }
        }

        public void SaveLeaderboards(System.IO.Stream file)
        {
            // Does nothing when leaderboards were never activated or when no stream is given.
            if (_online_data_sync_manager != null && file != null)
            {
                // Closing the writer also closes the given stream, so callers must not reuse it
                // afterwards. It is closed also when writing throws.
                System.IO.BinaryWriter writer = new System.IO.BinaryWriter(file);
                try
                {
                    _leaderboards_data.save(writer);
                }
                finally
                {
                    writer.Close();
                }
            }
        }

        public void LoadLeaderboards(System.IO.Stream file)
        {
            // Like SaveLeaderboards, this does nothing without activated leaderboards or a stream.
            if (_online_data_sync_manager != null && file != null)
            {
                // Closing the reader also closes the given stream, also when reading throws.
                System.IO.BinaryReader reader = new System.IO.BinaryReader(file);
                try
                {
                    _leaderboards_data.load(reader);
                }
                finally
                {
                    reader.Close();
                }
            }
        }

        /// <summary>
        /// The setter lets other code clear the flag, which makes Update poll for an A or Start
        /// press again.
        /// </summary>
        public bool StartPressed { get { return _start_pressed; } set { _start_pressed = value; } }
        public PlayerIndex DefaultPlayer { get { return _default_player; } }

        public OnlineDataSyncManager OnlineDataSyncManager { get { return _online_data_sync_manager; } }
    }
}
