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
        // The crashed game is not disposed: that shuts SDL down under its GL context, which the
        // crash screen's run loop would then try to delete, and crash.
        using (ExceptionGame crash = new ExceptionGame (e, game != null ? game.GetVersion () : 0))
          crash.Run ();
        return;
      }
      game.Dispose ();
    }
  }
}
