// Stand-in for Microsoft.Xna.Framework.GamerServices (Xbox LIVE sign-in, the Guide and the
// marketplace), which MonoGame does not have. Nobody is ever signed in. The game is unpaid:
// Guide.IsTrialMode answers true and only a test's own call can change it. A message box, the
// marketplace or a message to compose writes its text to the console and completes with no
// button chosen and nothing bought.
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using System.Threading;

[assembly: InternalsVisibleTo("tests")]

namespace Microsoft.Xna.Framework.GamerServices
{
    public enum NotificationPosition
    {
        BottomCenter,
    }

    public enum MessageBoxIcon
    {
        Error,
        Warning,
    }

    public enum GamerPrivilegeSetting
    {
        Everyone,
    }

    public class GamerPrivileges
    {
        public bool AllowPurchaseContent { get { return false; } }
        public bool AllowOnlineSessions { get { return false; } }
        public GamerPrivilegeSetting AllowCommunication { get { return GamerPrivilegeSetting.Everyone; } }
    }

    public class GamerProfile
    {
        public Stream GetGamerPicture()
        {
            return Stream.Null;
        }
    }

    public abstract class Gamer
    {
        static SignedInGamerCollection _signed_in_gamers = new SignedInGamerCollection();

        public static SignedInGamerCollection SignedInGamers { get { return _signed_in_gamers; } }

        public string Gamertag { get; protected set; }

        public IAsyncResult BeginGetProfile(AsyncCallback callback, object state)
        {
            return CompletedResult.Complete(callback, state, null);
        }

        public GamerProfile EndGetProfile(IAsyncResult result)
        {
            return new GamerProfile();
        }
    }

    public class SignedInGamer : Gamer
    {
        public PlayerIndex PlayerIndex { get; private set; }
        public bool IsSignedInToLive { get { return false; } }
        public GamerPrivileges Privileges { get; } = new GamerPrivileges();

#pragma warning disable 67
        public static event EventHandler<SignedInEventArgs> SignedIn;
        public static event EventHandler<SignedOutEventArgs> SignedOut;
#pragma warning restore 67
    }

    /// <summary>
    /// No gamer is signed in on any pad.
    /// </summary>
    public class SignedInGamerCollection
    {
        public SignedInGamer this[PlayerIndex index] { get { return null; } }
    }

    public class SignedInEventArgs : EventArgs
    {
        public SignedInGamer Gamer { get; private set; }
    }

    public class SignedOutEventArgs : EventArgs
    {
    }

    public class GamerServicesComponent : GameComponent
    {
        public GamerServicesComponent(Game game)
            : base(game)
        {
        }
    }

    public static class GamerServicesDispatcher
    {
        public static bool IsInitialized { get; private set; }
        public static IntPtr WindowHandle { get; set; }

        public static void Initialize(IServiceProvider services)
        {
            IsInitialized = true;
        }

        public static void Update()
        {
        }
    }

    public static class Guide
    {
        /// <summary>
        /// True: the game has not been bought. Only tests may set it.
        /// </summary>
        public static bool IsTrialMode { get; internal set; } = true;
        public static bool IsVisible { get { return false; } }
        public static NotificationPosition NotificationPosition { get; set; }

        public static void ShowMarketplace(PlayerIndex player)
        {
            Console.WriteLine("Marketplace: the game is not bought.");
        }

        public static IAsyncResult BeginShowMessageBox(PlayerIndex player, string title, string text, IEnumerable<string> buttons, int focusButton, MessageBoxIcon icon, AsyncCallback callback, object state)
        {
            Console.WriteLine("Message box: " + title + ": " + text + " [" + string.Join(" | ", buttons) + "]");
            return CompletedResult.Complete(callback, state, null);
        }

        /// <summary>
        /// No button is ever chosen.
        /// </summary>
        public static int? EndShowMessageBox(IAsyncResult result)
        {
            return (int?)((CompletedResult)result).Value;
        }

        public static void ShowComposeMessage(PlayerIndex player, string text, IEnumerable<Gamer> recipients)
        {
            Console.WriteLine("Message to send: " + text);
        }
    }

    /// <summary>
    /// An asynchronous call that has already finished when it is returned.
    /// </summary>
    class CompletedResult : IAsyncResult
    {
        public object AsyncState { get; private set; }
        public WaitHandle AsyncWaitHandle { get; } = new ManualResetEvent(true);
        public bool CompletedSynchronously { get { return true; } }
        public bool IsCompleted { get { return true; } }
        public object Value { get; private set; }

        public static IAsyncResult Complete(AsyncCallback callback, object state, object value)
        {
            CompletedResult result = new CompletedResult { AsyncState = state, Value = value };
            if (callback != null)
                callback(result);
            return result;
        }
    }
}
