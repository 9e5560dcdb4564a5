// Stand-in for XNA 3.1's NetworkSession (Microsoft.Xna.Framework.Net), Xbox LIVE sessions: a plain stand-in. Sessions
// live in this process, in one registry: BeginCreate registers a session hosted by the local gamer, BeginFind lists
// the registered ones, BeginJoin and BeginJoinInvited add the local gamers. Every Begin completes at once. Other
// consoles are played by tests through RemoteConsole. Nothing throws after Dispose.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Microsoft.Xna.Framework.GamerServices;

namespace Microsoft.Xna.Framework.Net
{
    public class NetworkSession : IDisposable
    {
        static readonly List<NetworkSession> sessions = new List<NetworkSession>();
        static NetworkSession invited;

        readonly List<LocalNetworkGamer> localGamers = new List<LocalNetworkGamer>();
        readonly List<NetworkGamer> allGamers = new List<NetworkGamer>();
        internal NetworkGamer Host;

        public static event EventHandler<InviteAcceptedEventArgs> InviteAccepted;

        internal NetworkSession()
        {
            LocalGamers = new GamerCollection<LocalNetworkGamer>(localGamers);
            AllGamers = new GamerCollection<NetworkGamer>(allGamers);
            lock (sessions)
            {
                sessions.Add(this);
            }
        }

        public GamerCollection<LocalNetworkGamer> LocalGamers { get; private set; }

        public GamerCollection<NetworkGamer> AllGamers { get; private set; }

        public bool IsDisposed { get; private set; }

        public NetworkSessionState SessionState
        {
            get { return IsDisposed ? NetworkSessionState.Ended : NetworkSessionState.Lobby; }
        }

        /// <summary>
        /// Ignores the session type, gamer limits and properties, which XNA checks and keeps; the
        /// session is registered at once, and the first local gamer hosts.
        /// </summary>
        public static IAsyncResult BeginCreate(NetworkSessionType sessionType, IEnumerable<SignedInGamer> localGamers, int maxGamers, int privateGamerSlots, NetworkSessionProperties sessionProperties, AsyncCallback callback, object asyncState)
        {
            return GuideAsyncResult.Completed(new NetworkSession().Add(localGamers), callback, asyncState);
        }

        public static NetworkSession EndCreate(IAsyncResult result)
        {
            return (NetworkSession)((GuideAsyncResult)result).Value;
        }

        /// <summary>
        /// Lists every registered session, whatever its type, properties or host, including ones
        /// this process hosts, while XNA filters by type and properties.
        /// </summary>
        public static IAsyncResult BeginFind(NetworkSessionType sessionType, IEnumerable<SignedInGamer> localGamers, NetworkSessionProperties searchProperties, AsyncCallback callback, object asyncState)
        {
            List<AvailableNetworkSession> found;
            lock (sessions)
            {
                found = sessions.Select(session => new AvailableNetworkSession(session, localGamers)).ToList();
            }
            return GuideAsyncResult.Completed(new AvailableNetworkSessionCollection(found), callback, asyncState);
        }

        public static AvailableNetworkSessionCollection EndFind(IAsyncResult result)
        {
            return (AvailableNetworkSessionCollection)((GuideAsyncResult)result).Value;
        }

        public static IAsyncResult BeginJoin(AvailableNetworkSession availableSession, AsyncCallback callback, object asyncState)
        {
            // Adds the gamers without any capacity check, so joining never fails here as it can
            // for a full XNA session.
            return GuideAsyncResult.Completed(availableSession.Session.Add(availableSession.LocalGamers), callback, asyncState);
        }

        public static NetworkSession EndJoin(IAsyncResult result)
        {
            return (NetworkSession)((GuideAsyncResult)result).Value;
        }

        // Joins the session of the last invite accepted (RemoteConsole.Invite); null when there is none.
        public static IAsyncResult BeginJoinInvited(IEnumerable<SignedInGamer> localGamers, AsyncCallback callback, object asyncState)
        {
            NetworkSession session = invited;
            invited = null;
            return GuideAsyncResult.Completed(session == null ? null : session.Add(localGamers), callback, asyncState);
        }

        public static NetworkSession EndJoinInvited(IAsyncResult result)
        {
            return (NetworkSession)((GuideAsyncResult)result).Value;
        }

        /// <summary>
        /// Does nothing in this stub, while XNA's Update pumps the network and raises the session's
        /// gamer and state events.
        /// </summary>
        public void Update()
        {
        }

        public void Dispose()
        {
            IsDisposed = true;
            lock (sessions)
            {
                sessions.Remove(this);
            }
        }

        NetworkSession Add(IEnumerable<SignedInGamer> gamers)
        {
            foreach (SignedInGamer gamer in gamers)
            {
                Add(new LocalNetworkGamer(gamer.Gamertag, this));
            }
            return this;
        }

        // Adds a gamer; the first one hosts.
        internal void Add(NetworkGamer gamer)
        {
            allGamers.Add(gamer);
            if (gamer is LocalNetworkGamer)
            {
                localGamers.Add((LocalNetworkGamer)gamer);
            }
            if (Host == null)
            {
                Host = gamer;
            }
        }

        internal static NetworkSession Find(string hostGamertag)
        {
            lock (sessions)
            {
                return sessions.LastOrDefault(session => session.Host != null && session.Host.Gamertag == hostGamertag);
            }
        }

        // The game's gamer accepts an invite to this session: InviteAccepted is raised, and BeginJoinInvited joins it.
        internal static void Invite(NetworkSession session, SignedInGamer gamer)
        {
            invited = session;
            if (InviteAccepted != null)
            {
                InviteAccepted(null, new InviteAcceptedEventArgs(gamer));
            }
        }

        internal static void Reset()
        {
            lock (sessions)
            {
                sessions.Clear();
            }
            invited = null;
        }
    }

    public enum NetworkSessionType
    {
        Local,
        SystemLink,
        PlayerMatch,
        Ranked
    }

    public enum NetworkSessionState
    {
        Lobby,
        Ended
    }

    public class NetworkSessionProperties
    {
    }

    public class AvailableNetworkSession
    {
        internal readonly NetworkSession Session;
        internal readonly IEnumerable<SignedInGamer> LocalGamers;

        internal AvailableNetworkSession(NetworkSession session, IEnumerable<SignedInGamer> localGamers)
        {
            Session = session;
            LocalGamers = localGamers;
        }

        public string HostGamertag
        {
            get { return Session.Host.Gamertag; }
        }
    }

    public class AvailableNetworkSessionCollection : ReadOnlyCollection<AvailableNetworkSession>, IDisposable
    {
        internal AvailableNetworkSessionCollection(IList<AvailableNetworkSession> sessions)
            : base(sessions)
        {
        }

        public void Dispose()
        {
        }
    }

    public class InviteAcceptedEventArgs : EventArgs
    {
        internal InviteAcceptedEventArgs(SignedInGamer gamer)
        {
            Gamer = gamer;
        }

        public SignedInGamer Gamer { get; private set; }
    }
}
