// Stand-in for XNA 3.1's gamers (Microsoft.Xna.Framework.GamerServices), Xbox sign-in and friends: a plain
// stand-in. The gamer XNA_GAMERTAG (default "Player") is signed in on PlayerIndex.One, on LIVE, with online
// privileges (which a test may withdraw); XNA_FRIENDS (comma-separated) are that gamer's friends, all online.
// Both are read when a game first asks for the signed-in gamers. Gamer pictures are blank 64x64 textures.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Microsoft.Xna.Framework.Graphics;

namespace Microsoft.Xna.Framework.GamerServices
{
    public abstract class Gamer
    {
        static SignedInGamerCollection signedInGamers;
        static Game signedInGame;

        internal Gamer(string gamertag)
        {
            Gamertag = gamertag;
        }

        public string Gamertag { get; private set; }

        public static SignedInGamerCollection SignedInGamers
        {
            get
            {
                // The list is rebuilt, with a fresh gamer, privileges and friends, whenever a
                // different Game has been constructed since the last call. So an
                // AllowOnlineSessions set to false on one Game is true again on the next.
                if (signedInGamers == null || signedInGame != Game.Instance)
                {
                    signedInGame = Game.Instance;
                    string tag = Environment.GetEnvironmentVariable("XNA_GAMERTAG");
                    signedInGamers = new SignedInGamerCollection(new SignedInGamer[] { new SignedInGamer(string.IsNullOrEmpty(tag) ? "Player" : tag) });
                }
                return signedInGamers;
            }
        }

        public IAsyncResult BeginGetProfile(AsyncCallback callback, object asyncState)
        {
            return GuideAsyncResult.Completed(new GamerProfile(), callback, asyncState);
        }

        public GamerProfile EndGetProfile(IAsyncResult result)
        {
            return (GamerProfile)((GuideAsyncResult)result).Value;
        }

        internal static void Reset()
        {
            signedInGamers = null;
        }
    }

    public class SignedInGamer : Gamer
    {
        readonly FriendCollection friends;

        internal SignedInGamer(string gamertag)
            : base(gamertag)
        {
            string names = Environment.GetEnvironmentVariable("XNA_FRIENDS") ?? "";
            friends = new FriendCollection(names.Split(',').Select(name => name.Trim()).Where(name => name.Length > 0).Select(name => new FriendGamer(name)).ToList());
            Privileges = new GamerPrivileges();
            Presence = new GamerPresence();
        }

        public PlayerIndex PlayerIndex
        {
            get { return PlayerIndex.One; }
        }

        public bool IsSignedInToLive
        {
            get { return true; }
        }

        public bool IsGuest
        {
            get { return false; }
        }

        public GamerPrivileges Privileges { get; private set; }

        public GamerPresence Presence { get; private set; }

        public FriendCollection GetFriends()
        {
            return friends;
        }
    }

    public class SignedInGamerCollection : ReadOnlyCollection<SignedInGamer>
    {
        internal SignedInGamerCollection(IList<SignedInGamer> gamers)
            : base(gamers)
        {
        }

        public SignedInGamer this[PlayerIndex index]
        {
            get { return this.FirstOrDefault(gamer => gamer.PlayerIndex == index); }
        }
    }

    public class GamerCollection<T> : ReadOnlyCollection<T> where T : Gamer
    {
        internal GamerCollection(IList<T> gamers)
            : base(gamers)
        {
        }
    }

    public class FriendGamer : Gamer
    {
        internal FriendGamer(string gamertag)
            : base(gamertag)
        {
        }

        public bool IsOnline
        {
            get { return true; }
        }

        public bool IsAway
        {
            get { return false; }
        }

        public bool IsBusy
        {
            get { return false; }
        }

        public bool FriendRequestSentTo
        {
            get { return false; }
        }

        public bool FriendRequestReceivedFrom
        {
            get { return false; }
        }

        public bool InviteSentTo { get; internal set; }
    }

    public class FriendCollection : ReadOnlyCollection<FriendGamer>
    {
        internal FriendCollection(IList<FriendGamer> friends)
            : base(friends)
        {
        }
    }

    public class GamerProfile
    {
        internal GamerProfile()
        {
            GamerPicture = new Texture2D(null, 64, 64);
        }

        public Texture2D GamerPicture { get; private set; }
    }

    public class GamerPrivileges
    {
        internal GamerPrivileges()
        {
        }

        // A test may withdraw the privilege from the signed-in gamer.
        public bool AllowOnlineSessions { get; internal set; } = true;
    }

    public class GamerPresence
    {
        internal GamerPresence()
        {
        }

        public GamerPresenceMode PresenceMode { get; set; }
    }

    // The game sets MainMenu and InGame, which this stand-in declares (XNA's own list has neither).
    public enum GamerPresenceMode
    {
        MainMenu,
        InGame
    }

    public class GamerPrivilegeException : Exception
    {
        public GamerPrivilegeException()
        {
        }
    }
}
