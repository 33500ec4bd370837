/*
 * Stand-in for Microsoft.Xna.Framework.GamerServices: the console's sign-in, marketplace and Guide
 * dialogs, which MonoGame lacks and these machines can't reach. Nobody is signed in, the game is
 * unpaid (a trial) and no purchase can be made. The Guide's dialogs write their title and text to
 * standard output and complete at once.
 */
using System;
using System.Collections.Generic;
using System.Threading;

namespace Microsoft.Xna.Framework.GamerServices
{
    /// <summary>
    /// A game component that does nothing else.
    /// </summary>
    public class GamerServicesComponent : GameComponent
    {
        public GamerServicesComponent(Game game) : base(game) { }
    }

    public enum MessageBoxIcon { None, Error, Warning, Alert }

    public static class Guide
    {
        /// <summary>
        /// The marketplace stand-in answers unpaid: the game stays a trial.
        /// </summary>
        public static bool SimulateTrialMode = true;

        public static bool IsTrialMode { get { return SimulateTrialMode; } }

        public static bool IsVisible { get { return false; } }

        /// <summary>
        /// No purchase can be made here, so this throws as the platform does when it cannot buy.
        /// </summary>
        public static void ShowMarketplace(PlayerIndex player)
        {
            throw new InvalidOperationException("The marketplace can't be reached: nothing was bought.");
        }

        public static IAsyncResult BeginShowMessageBox(PlayerIndex player, string title, string text,
            IEnumerable<string> buttons, int focusButton, MessageBoxIcon icon, AsyncCallback callback, object state)
        {
            Console.WriteLine(title + ": " + text);
            var result = new CompletedResult(state, focusButton);
            if (callback != null)
                callback(result);
            return result;
        }

        /// <summary>
        /// Gives the button that had the focus, as no one can choose another here.
        /// </summary>
        public static int? EndShowMessageBox(IAsyncResult result)
        {
            return ((CompletedResult)result).Button;
        }

        public static void ShowComposeMessage(PlayerIndex player, string text, IEnumerable<Gamer> recipients)
        {
            Console.WriteLine("Message from " + player + ": " + text);
        }

        private class CompletedResult : IAsyncResult
        {
            public readonly int Button;
            private readonly object state;

            public CompletedResult(object state, int button)
            {
                this.state = state;
                Button = button;
            }

            public object AsyncState { get { return state; } }
            public WaitHandle AsyncWaitHandle { get { return new ManualResetEvent(true); } }
            public bool CompletedSynchronously { get { return true; } }
            public bool IsCompleted { get { return true; } }
        }
    }

    public abstract class Gamer
    {
        /// <summary>
        /// The sign-in stand-in has nobody signed in; a test may sign a gamer in here.
        /// </summary>
        public static readonly SignedInGamerCollection SignedInGamers = new SignedInGamerCollection();

        public readonly string Gamertag;

        protected Gamer(string gamertag)
        {
            Gamertag = gamertag;
        }
    }

    public class SignedInGamerCollection
    {
        private readonly SignedInGamer[] gamers = new SignedInGamer[4];

        public SignedInGamer this[PlayerIndex index]
        {
            get { return gamers[(int)index]; }
            set { gamers[(int)index] = value; }
        }
    }

    /// <summary>
    /// A gamer signed in to the online service, with online sessions allowed.
    /// </summary>
    public class SignedInGamer : Gamer
    {
        public readonly PlayerIndex PlayerIndex;
        public readonly GamerPrivileges Privileges = new GamerPrivileges();
        private readonly List<FriendGamer> friends = new List<FriendGamer>();

        public SignedInGamer(string gamertag, PlayerIndex playerIndex, params string[] friendGamertags)
            : base(gamertag)
        {
            PlayerIndex = playerIndex;
            foreach (string friend in friendGamertags)
                friends.Add(new FriendGamer(friend));
        }

        public bool IsSignedInToLive { get { return true; } }
        public bool IsGuest { get { return false; } }
        public bool IsDisposed { get { return false; } }

        public IEnumerable<FriendGamer> GetFriends()
        {
            return friends;
        }
    }

    public class GamerPrivileges
    {
        public bool AllowOnlineSessions { get { return true; } }
    }

    public class FriendGamer : Gamer
    {
        public FriendGamer(string gamertag) : base(gamertag) { }
    }
}
