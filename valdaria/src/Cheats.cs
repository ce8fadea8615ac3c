/*
 * Game manager exposing a god-mode flag; its load, update and draw steps only defer to the
 * fgManager base.
 */
using velralix;
using Microsoft.Xna.Framework;

namespace valdaria
{
  public class Cheats : fgManager
  {
    public bool GodModeOn { get { return _enabled; } }
    private bool _enabled;

    public override void LoadContent ()
    {
      base.LoadContent ();
    }

    public override void Update (float delta_time)
    {
      base.Update (delta_time);
    }

    public override void Draw (float delta_time)
    {
      base.Draw (delta_time);
    }
  }
}
