// Stand-in for XNA 3.1's Guide (Microsoft.Xna.Framework.GamerServices), the Xbox Guide and billing: a plain
// stand-in. A message box is printed to Console.Out; DPadUp/DPadDown move the focus, A chooses, B dismisses (null);
// its callback runs on the game thread. The Marketplace, sign-in and game invite panels are printed and stay visible
// until A or B closes them. Buying is refused: IsTrialMode is SimulateTrialMode, which only a test may set.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Storage;

namespace Microsoft.Xna.Framework.GamerServices
{
    public static class Guide
    {
        public static bool SimulateTrialMode = true;

        static GuideAsyncResult box;
        static string[] buttons;
        static int focus;
        static string panel;

        public static bool IsVisible
        {
            get { return box != null || panel != null; }
        }

        public static bool IsTrialMode
        {
            get { return SimulateTrialMode; }
        }

        public static bool IsScreenSaverEnabled { get; set; } = true;

        public static IAsyncResult BeginShowMessageBox(PlayerIndex player, string title, string text, IEnumerable<string> buttons, int focusButton, MessageBoxIcon icon, AsyncCallback callback, object state)
        {
            Show(null, "Guide message box: " + title + Environment.NewLine + "  " + text);
            Guide.buttons = buttons.ToArray();
            focus = focusButton;
            for (int i = 0; i < Guide.buttons.Length; i++)
            {
                Console.Out.WriteLine((i == focus ? "> " : "  ") + i + ": " + Guide.buttons[i]);
            }
            Console.Out.WriteLine("  (DPadUp/DPadDown move, A chooses, B dismisses)");
            return box = new GuideAsyncResult(callback, state);
        }

        public static int? EndShowMessageBox(IAsyncResult result)
        {
            return (int?)((GuideAsyncResult)result).Value;
        }

        public static IAsyncResult BeginShowStorageDeviceSelector(PlayerIndex player, AsyncCallback callback, object state)
        {
            return GuideAsyncResult.Completed(new StorageDevice(), callback, state);
        }

        public static StorageDevice EndShowStorageDeviceSelector(IAsyncResult result)
        {
            return (StorageDevice)((GuideAsyncResult)result).Value;
        }

        public static void ShowMarketplace(PlayerIndex player)
        {
            Show("Marketplace", "Guide: Marketplace: buy the full version? (A buys, B closes)");
        }

        public static void ShowSignIn(int paneCount, bool onlineOnly)
        {
            Show("Sign-in", "Guide: sign-in: " + Gamer.SignedInGamers[PlayerIndex.One].Gamertag + " is signed in to LIVE (A or B closes)");
        }

        // null recipients open the Guide's own friend picker, in which nobody is chosen here.
        public static void ShowGameInvite(PlayerIndex player, IEnumerable<Gamer> recipients)
        {
            List<string> tags = new List<string>();
            foreach (FriendGamer friend in recipients ?? new Gamer[0])
            {
                friend.InviteSentTo = true;
                tags.Add(friend.Gamertag);
            }
            Show("Game invite", "Guide: game invite sent to: " + string.Join(", ", tags) + " (A or B closes)");
        }

        static void Show(string name, string text)
        {
            if (IsVisible)
            {
                throw new InvalidOperationException("The Guide is already visible.");
            }
            panel = name;
            Console.Out.WriteLine(text);
        }

        // A pad command while the Guide is visible (the controller stand-in hands them over).
        internal static void TakeCommand(string command)
        {
            if (box != null && (command == "DPadUp" || command == "DPadDown"))
            {
                focus = Math.Max(0, Math.Min(buttons.Length - 1, focus + (command == "DPadUp" ? -1 : 1)));
                Console.Out.WriteLine("Guide: focus " + focus + ": " + buttons[focus]);
            }
            else if (box != null && (command == "A" || command == "B"))
            {
                GuideAsyncResult result = box;
                box = null;
                Console.Out.WriteLine(command == "A" ? "Guide: chose " + focus + ": " + buttons[focus] : "Guide: message box dismissed");
                result.Complete(command == "A" ? (object)focus : null);
            }
            else if (panel != null && (command == "A" || command == "B"))
            {
                if (command == "A" && panel == "Marketplace")
                {
                    Console.Out.WriteLine("Guide: Marketplace: the purchase is refused (no payment can be taken here); the game stays in trial mode");
                }
                Console.Out.WriteLine("Guide: " + panel + " closed");
                panel = null;
            }
        }

        // For tests: closes the Guide, restores trial mode, and forgets the gamers and the LIVE sessions.
        internal static void Reset()
        {
            box = null;
            panel = null;
            SimulateTrialMode = true;
            Gamer.Reset();
            NetworkSession.Reset();
        }
    }

    public enum MessageBoxIcon
    {
        None,
        Alert
    }

    // The IAsyncResult of the Guide's and LIVE's Begin calls; the callback runs on the game thread.
    internal class GuideAsyncResult : IAsyncResult
    {
        internal object Value;
        readonly AsyncCallback callback;
        readonly object state;
        volatile bool done;

        internal GuideAsyncResult(AsyncCallback callback, object state)
        {
            this.callback = callback;
            this.state = state;
        }

        public object AsyncState
        {
            get { return state; }
        }

        public WaitHandle AsyncWaitHandle
        {
            get { return new ManualResetEvent(done); }
        }

        public bool CompletedSynchronously
        {
            get { return done; }
        }

        public bool IsCompleted
        {
            get { return done; }
        }

        internal void Complete(object value)
        {
            Value = value;
            done = true;
            if (callback != null)
            {
                GameThread.Post(delegate { callback(this); });
            }
        }

        internal static IAsyncResult Completed(object value, AsyncCallback callback, object state)
        {
            GuideAsyncResult result = new GuideAsyncResult(callback, state);
            result.Complete(value);
            return result;
        }
    }
}
