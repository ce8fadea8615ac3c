#region Using Statements
using velralix;
#endregion

namespace valdaria
{
  /// <summary>
  /// The main class.
  /// </summary>
  static partial class Program
  {
    /// <summary>
    /// The main entry point for the application.
    /// </summary>
    static void Main (string[] args)
    {
      // Game1 is the game type handed to the framework's run loop.
      Run<Game1> ();
    }
  }
}
