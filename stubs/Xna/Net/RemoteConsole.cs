// Stand-in helper (no XNA type) for another Xbox 360 on LIVE, played by a test: a second gamer who hosts or joins a
// session of the stand-in's registry, invites the game's gamer, and sends and reads packets. The game sees this
// gamer as a non-local NetworkGamer in its session's AllGamers; its packets reach the game through
// LocalNetworkGamer.ReceiveData with this gamer as the sender, and what the game sends it is read with Receive.
//
//   The game sends a tank (its gamer invited the friend "Friend1", listed in XNA_FRIENDS, and hosts):
//     RemoteConsole friend = new RemoteConsole("Friend1");
//     friend.Join(gameGamertag);                      // false while the game hosts nothing yet; join once the
//                                                     // game has traced "Friend Invite" (its invite recorded)
//     PacketWriter packet = new PacketWriter();
//     packet.Write(5); friend.Send(packet);           // acceptedInvite
//     ... step the game ...; PacketReader tank = friend.Receive();   // null until the game has sent; ReadInt32() == 4
//     packet.Write(6); friend.Send(packet);           // receivedTank
//   The game receives a tank:
//     friend.Host(); friend.Invite(gameGamertag);     // raises NetworkSession.InviteAccepted for the game's gamer
//     ... step the game until friend.Receive() gives its acceptedInvite (5) ...; then write 4 and the tank, Send.
using Microsoft.Xna.Framework.GamerServices;

namespace Microsoft.Xna.Framework.Net
{
    public class RemoteConsole
    {
        readonly NetworkGamer gamer;
        NetworkSession session;

        public RemoteConsole(string gamertag)
        {
            gamer = new NetworkGamer(gamertag);
        }

        // Creates a session hosted by this console's gamer, which BeginFind lists.
        public void Host()
        {
            session = new NetworkSession();
            session.Add(gamer);
        }

        // Joins the newest registered session hosted by that gamertag; false when there is none.
        public bool Join(string hostGamertag)
        {
            session = NetworkSession.Find(hostGamertag);
            if (session != null)
            {
                session.Add(gamer);
            }
            return session != null;
        }

        // Invites the game's signed-in gamer with that gamertag into this console's session (hosted first if need be):
        // NetworkSession.InviteAccepted is raised at once, and the game's BeginJoinInvited joins this session.
        public void Invite(string gamertag)
        {
            if (session == null)
            {
                Host();
            }
            foreach (SignedInGamer signedIn in Gamer.SignedInGamers)
            {
                if (signedIn.Gamertag == gamertag)
                {
                    NetworkSession.Invite(session, signedIn);
                }
            }
        }

        // Sends a packet to the game's gamers in this console's session; the writer is left empty.
        public void Send(PacketWriter data)
        {
            Send(data.Take());
        }

        public void Send(byte[] data)
        {
            foreach (LocalNetworkGamer local in session.LocalGamers)
            {
                local.Deliver(gamer, (byte[])data.Clone());
            }
        }

        // The next packet sent to this console, from its start, or null when none is waiting.
        public PacketReader Receive()
        {
            if (gamer.Inbox.Count == 0)
            {
                return null;
            }
            NetworkGamer sender;
            PacketReader reader = new PacketReader();
            reader.Load(gamer.Take(out sender));
            return reader;
        }
    }
}
