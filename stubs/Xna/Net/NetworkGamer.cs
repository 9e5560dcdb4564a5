// Stand-in for XNA 3.1's NetworkGamer and LocalNetworkGamer (Microsoft.Xna.Framework.Net), gamers in a LIVE session:
// a plain stand-in. SendData copies the packet's bytes into each recipient's inbox and empties the writer;
// ReceiveData loads the next packet of this gamer's inbox into the reader. A gamer of a disposed session has no data.
using System.Collections.Generic;
using Microsoft.Xna.Framework.GamerServices;

namespace Microsoft.Xna.Framework.Net
{
    public class NetworkGamer : Gamer
    {
        internal readonly Queue<KeyValuePair<NetworkGamer, byte[]>> Inbox = new Queue<KeyValuePair<NetworkGamer, byte[]>>();

        internal NetworkGamer(string gamertag)
            : base(gamertag)
        {
        }

        public bool IsLocal
        {
            get { return this is LocalNetworkGamer; }
        }

        internal void Deliver(NetworkGamer sender, byte[] data)
        {
            lock (Inbox)
            {
                Inbox.Enqueue(new KeyValuePair<NetworkGamer, byte[]>(sender, data));
            }
        }

        internal byte[] Take(out NetworkGamer sender)
        {
            lock (Inbox)
            {
                KeyValuePair<NetworkGamer, byte[]> packet = Inbox.Dequeue();
                sender = packet.Key;
                return packet.Value;
            }
        }
    }

    public class LocalNetworkGamer : NetworkGamer
    {
        readonly NetworkSession session;

        internal LocalNetworkGamer(string gamertag, NetworkSession session)
            : base(gamertag)
        {
            this.session = session;
        }

        public bool IsDataAvailable
        {
            get { return !session.IsDisposed && Inbox.Count > 0; }
        }

        public int ReceiveData(PacketReader data, out NetworkGamer sender)
        {
            byte[] bytes = Take(out sender);
            data.Load(bytes);
            return bytes.Length;
        }

        public void SendData(PacketWriter data, SendDataOptions options)
        {
            byte[] bytes = data.Take();
            foreach (NetworkGamer gamer in session.AllGamers)
            {
                if (gamer != this)
                {
                    gamer.Deliver(this, bytes);
                }
            }
        }

        public void SendData(PacketWriter data, SendDataOptions options, NetworkGamer recipient)
        {
            recipient.Deliver(this, data.Take());
        }
    }

    public enum SendDataOptions
    {
        Reliable,
        ReliableInOrder
    }
}
