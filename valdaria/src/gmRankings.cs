/*
 * Game mode wrapping Rankings. On load it prepares the dialog and opens the table for the current
 * save's difficulty, and each update maps right stick right and left to page down and page up.
 */
using velralix;
using Microsoft.Xna.Framework;
using valdaria;
using Microsoft.Xna.Framework.Graphics;

namespace valdaria
{
    public class GMRankings : fgGameMode
    {
        public override void LoadContent()
        {
            base.LoadContent();

            _rankings.LoadContent();

            _rankings.Open((int)Game1.Get.Save.CurGame.Difficulty);
        }

        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

            if (fgInput.Get.IsDirectionPressed(fgInput.EDir.RIGHT, fgInput.EPadItem.RStick))
            {
                // A null sender works because UICallback ignores it, and _FillVars clamps the
                // page.
                _rankings.UICallback(null, "pagedown");
            }
            if (fgInput.Get.IsDirectionPressed(fgInput.EDir.LEFT, fgInput.EPadItem.RStick))
            {
                _rankings.UICallback(null, "pageup");
            }
        }

        Rankings   _rankings = new Rankings();
    }
}
