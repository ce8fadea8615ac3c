using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;

namespace velralix
{
    /// <summary>
    /// Bottom screen of the stack for one mode of the game (menu, level, rankings). It owns the
    /// mode's managers and forwards every screen call to them in the order they were added.
    /// </summary>
    public abstract class fgGameMode : GameScreen
    {
        List<fgManager> _managers = new List<fgManager>();
        ContentManager _content;

        /// <summary>
        /// The game's own ContentManager while fgGame.UseGlobalContentManager is set; otherwise one
        /// private to this mode, emptied when the mode unloads.
        /// </summary>
        public ContentManager Content
        {
            get
            {
                if (fgGame.UseGlobalContentManager)
                    return fgGame.Get.Content;
                if (_content == null)
                    _content = new ContentManager(fgGame.Get.Services, fgGame.Get.Content.RootDirectory);
                return _content;
            }
        }

        public void AddManager(fgManager m)
        {
            m.GameMode = this;
            _managers.Add(m);
        }

        public override void LoadContent()
        {
            base.LoadContent();
            for (int i = 0; i < _managers.Count; ++i)
                _managers[i].LoadContent();
        }

        public override void UnloadContent()
        {
            base.UnloadContent();
            for (int i = 0; i < _managers.Count; ++i)
                _managers[i].UnloadContent();
            if (_content != null)
                _content.Unload();
        }

        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
            for (int i = 0; i < _managers.Count; ++i)
                _managers[i].Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
        }

        public override void Draw(GameTime gameTime)
        {
            base.Draw(gameTime);
            float delta_time = (float)gameTime.ElapsedGameTime.TotalSeconds;
            for (int i = 0; i < _managers.Count; ++i)
                _managers[i].Draw(delta_time);
        }

        public override void PostDraw(float delta_time)
        {
            base.PostDraw(delta_time);
            for (int i = 0; i < _managers.Count; ++i)
                _managers[i].PostDraw(delta_time);
        }

        /// <summary>
        /// Leaves the screen stack; fgGame creates the next mode once this one is gone.
        /// </summary>
        public void Exit()
        {
            ExitScreen(false);
        }

        /// <summary>
        /// Called by fgDebug while the debug overlay is shown.
        /// </summary>
        public virtual void DebugDraw()
        {
            fgGame.Get.DebugDraw();
        }
    }
}
