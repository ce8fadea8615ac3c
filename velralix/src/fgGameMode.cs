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

        /// <summary>
        /// The game's own ContentManager (fgGame.UseGlobalContentManager is set).
        /// </summary>
        public ContentManager Content { get { return fgGame.Get.Content; } }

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
