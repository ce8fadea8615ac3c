using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace velralix
{
    public enum ScreenState
    {
        TransitionOn,
        Active,
        TransitionOff,
        Hidden,
    }

    /// <summary>
    /// One layer of the screen stack. TransitionPosition runs from 1 (fully off) to 0 (fully on),
    /// so a screen slides and fades in as it drops to 0 and out as it climbs back to 1.
    /// </summary>
    public abstract class GameScreen
    {
        float _transition_position = 1;

        public bool IsPopup { get; protected set; }
        public TimeSpan TransitionOnTime { get; protected set; }
        public TimeSpan TransitionOffTime { get; protected set; }
        public float TransitionPosition { get { return _transition_position; } }
        /// <summary>
        /// 255 when fully on, 0 when fully off.
        /// </summary>
        public byte TransitionAlpha { get { return (byte)(255 - _transition_position * 255); } }
        /// <summary>
        /// +1 while coming on, so the screen enters from the right; -1 while exiting, so it leaves
        /// to the left.
        /// </summary>
        public int TransitionDirection { get { return IsExiting ? -1 : 1; } }
        public ScreenState ScreenState { get; protected set; }
        public bool IsExiting { get; protected internal set; }
        public ScreenManager ScreenManager { get; internal set; }

        public virtual void LoadContent() { }

        public virtual void UnloadContent() { }

        public virtual void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            if (IsExiting)
            {
                ScreenState = ScreenState.TransitionOff;
                if (!_UpdateTransition(gameTime, TransitionOffTime, 1))
                    ScreenManager.RemoveScreen(this);
            }
            else if (coveredByOtherScreen)
            {
                ScreenState = _UpdateTransition(gameTime, TransitionOffTime, 1) ? ScreenState.TransitionOff : ScreenState.Hidden;
            }
            else
            {
                ScreenState = _UpdateTransition(gameTime, TransitionOnTime, -1) ? ScreenState.TransitionOn : ScreenState.Active;
            }
        }

        /// <summary>
        /// Moves the position one frame towards its end; returns false once the end is reached.
        /// A zero duration reaches it at once.
        /// </summary>
        bool _UpdateTransition(GameTime gameTime, TimeSpan time, int direction)
        {
            float delta = 1;
            if (time > TimeSpan.Zero)
                delta = (float)(gameTime.ElapsedGameTime.TotalMilliseconds / time.TotalMilliseconds);

            _transition_position += delta * direction;

            if ((direction < 0 && _transition_position <= 0) || (direction > 0 && _transition_position >= 1))
            {
                _transition_position = MathHelper.Clamp(_transition_position, 0, 1);
                return false;
            }
            return true;
        }

        public virtual void Draw(GameTime gameTime) { }

        public virtual void PostDraw(float delta_time) { }

        /// <summary>
        /// Starts the off transition; an immediate exit, or a screen with no off time, leaves the
        /// stack at once.
        /// </summary>
        public void ExitScreen(bool immediate)
        {
            if (immediate || TransitionOffTime == TimeSpan.Zero)
                ScreenManager.RemoveScreen(this);
            else
                IsExiting = true;
        }
    }

    /// <summary>
    /// Component holding the screen stack: the game mode at the bottom, dialogs above it. The top
    /// screen that is on or coming on has the focus, and a non-popup covers every screen below.
    /// </summary>
    public class ScreenManager : fgLib
    {
        List<GameScreen> _screens = new List<GameScreen>();
        List<GameScreen> _screens_to_update = new List<GameScreen>();
        bool _initialized;

        public ScreenManager(int uo)
            : base(uo)
        {
        }

        public override void Initialize()
        {
            base.Initialize();
            _initialized = true;
        }

        protected override void LoadContent()
        {
            foreach (GameScreen screen in _screens)
                screen.LoadContent();
        }

        protected override void UnloadContent()
        {
            // a mode that unloads closes its dialogs, which leave the stack
            foreach (GameScreen screen in _screens.ToArray())
                screen.UnloadContent();
        }

        public override void Update(GameTime gameTime)
        {
            _screens_to_update.Clear();
            _screens_to_update.AddRange(_screens);

            bool other_screen_has_focus = false;
            bool covered_by_other_screen = false;

            while (_screens_to_update.Count > 0)
            {
                GameScreen screen = _screens_to_update[_screens_to_update.Count - 1];
                _screens_to_update.RemoveAt(_screens_to_update.Count - 1);
                screen.Update(gameTime, other_screen_has_focus, covered_by_other_screen);

                if (screen.ScreenState == ScreenState.TransitionOn || screen.ScreenState == ScreenState.Active)
                {
                    other_screen_has_focus = true;
                    if (!screen.IsPopup)
                        covered_by_other_screen = true;
                }
            }
        }

        public override void Draw(GameTime gameTime)
        {
            foreach (GameScreen screen in _screens.ToArray())
                if (screen.ScreenState != ScreenState.Hidden)
                    screen.Draw(gameTime);
        }

        public override void PostDraw(float delta_time)
        {
            foreach (GameScreen screen in _screens.ToArray())
                if (screen.ScreenState != ScreenState.Hidden)
                    screen.PostDraw(delta_time);
        }

        public void AddScreen(GameScreen screen, PlayerIndex? controllingPlayer)
        {
            screen.ScreenManager = this;
            screen.IsExiting = false;
            // in the stack before it loads, so the dialogs it opens while loading go above it
            _screens.Add(screen);
            if (_initialized)
                screen.LoadContent();
        }

        public void RemoveScreen(GameScreen screen)
        {
            if (_initialized)
                screen.UnloadContent();
            _screens.Remove(screen);
            _screens_to_update.Remove(screen);
        }

        /// <summary>
        /// A copy, so callers may add or remove screens while walking it.
        /// </summary>
        public GameScreen[] GetScreens()
        {
            return _screens.ToArray();
        }

        /// <summary>
        /// Darkens everything drawn so far by a black layer of the given opacity (0 to 255).
        /// </summary>
        public void FadeBackBufferToBlack(byte alpha)
        {
            SpriteBatch sb = fgGame.Get.SpriteBatch;
            sb.Begin();
            sb.Draw(fgDraw.Get.BlankTexture, new Rectangle(0, 0, GraphicsDevice.Viewport.Width, GraphicsDevice.Viewport.Height), new Color((byte)0, (byte)0, (byte)0, alpha));
            sb.End();
        }
    }
}
