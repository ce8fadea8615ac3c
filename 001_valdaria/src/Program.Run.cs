using System;
using velralix;

namespace valdaria
{
  static partial class Program
  {
    /// <summary>
    /// Runs the game; if it throws, the crash screen is shown with the exception and the game's
    /// version.
    /// </summary>
    static void Run<T> () where T : fgGame, new()
    {
      T game = null;
      try {
        game = new T ();
        game.Run ();
      } catch (Exception e) {
        int version = game != null ? game.GetVersion () : 0;
        if (game != null)
          game.Dispose ();
        using (ExceptionGame crash = new ExceptionGame (e, version))
          crash.Run ();
        return;
      }
      game.Dispose ();
    }
  }
}
