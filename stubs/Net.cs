/*
 * Stand-in for Microsoft.Xna.Framework.Net: the console's online sessions, which MonoGame lacks
 * and these machines can't reach. Sessions meet only inside one process: a session that one caller
 * creates can be found and joined by another in the same process, and packets pass between them in
 * memory. GamerJoined and GamerLeft are raised for the other gamers only, during Update.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Xna.Framework.GamerServices;

namespace Microsoft.Xna.Framework.Net
{
    /// <summary>
    /// Writes a packet's bytes in memory; sending the packet empties it.
    /// </summary>
    public class PacketWriter : BinaryWriter
    {
        public PacketWriter() : base(new MemoryStream()) { }

        internal byte[] TakeData()
        {
            byte[] data = ((MemoryStream)BaseStream).ToArray();
            BaseStream.SetLength(0);
            return data;
        }
    }

    /// <summary>
    /// Reads the bytes of the last packet received into it.
    /// </summary>
    public class PacketReader : BinaryReader
    {
        public PacketReader() : base(new MemoryStream()) { }

        internal void Fill(byte[] data)
        {
            BaseStream.SetLength(0);
            BaseStream.Write(data, 0, data.Length);
            BaseStream.Position = 0;
        }
    }

    public enum NetworkSessionType { Local, SystemLink, PlayerMatch, Ranked }

    public enum SendDataOptions { None, Reliable, InOrder, ReliableInOrder }

    public class NetworkSessionProperties
    {
        private readonly int?[] values = new int?[8];

        public int? this[int index]
        {
            get { return values[index]; }
            set { values[index] = value; }
        }

        /// <summary>
        /// Every property that the search sets has the same value here.
        /// </summary>
        internal bool Matches(NetworkSessionProperties search)
        {
            for (int i = 0; search != null && i < values.Length; i++)
                if (search.values[i] != null && search.values[i] != values[i])
                    return false;
            return true;
        }
    }

    public class NetworkGamer
    {
        public readonly string Gamertag;
        internal readonly NetworkSession Session;

        internal NetworkGamer(string gamertag, NetworkSession session)
        {
            Gamertag = gamertag;
            Session = session;
        }
    }

    public class LocalNetworkGamer : NetworkGamer
    {
        private readonly Queue<KeyValuePair<NetworkGamer, byte[]>> inbox = new Queue<KeyValuePair<NetworkGamer, byte[]>>();

        internal LocalNetworkGamer(string gamertag, NetworkSession session) : base(gamertag, session) { }

        public bool IsDataAvailable { get { return inbox.Count > 0; } }

        /// <summary>
        /// Hands the packet to every other gamer in the session, in order, and empties the writer.
        /// </summary>
        public void SendData(PacketWriter data, SendDataOptions options)
        {
            byte[] bytes = data.TakeData();
            foreach (NetworkSession other in Session.Others())
                other.LocalGamers[0].inbox.Enqueue(new KeyValuePair<NetworkGamer, byte[]>(this, bytes));
        }

        /// <summary>
        /// Puts the oldest packet received into the reader and gives its length.
        /// </summary>
        public int ReceiveData(PacketReader data, out NetworkGamer sender)
        {
            KeyValuePair<NetworkGamer, byte[]> packet = inbox.Dequeue();
            sender = packet.Key;
            data.Fill(packet.Value);
            return packet.Value.Length;
        }
    }

    public class GamerJoinedEventArgs : EventArgs
    {
        public readonly NetworkGamer Gamer;
        public GamerJoinedEventArgs(NetworkGamer gamer) { Gamer = gamer; }
    }

    public class GamerLeftEventArgs : EventArgs
    {
        public readonly NetworkGamer Gamer;
        public GamerLeftEventArgs(NetworkGamer gamer) { Gamer = gamer; }
    }

    public class AvailableNetworkSession
    {
        internal readonly NetworkSession Host;
        internal readonly IEnumerable<SignedInGamer> Searchers;

        internal AvailableNetworkSession(NetworkSession host, IEnumerable<SignedInGamer> searchers)
        {
            Host = host;
            Searchers = searchers;
        }
    }

    public class NetworkSession : IDisposable
    {
        /// <summary>
        /// The sessions of this process that are open to others.
        /// </summary>
        private static readonly List<NetworkSession> Hosted = new List<NetworkSession>();

        private readonly List<NetworkSession> members;
        private readonly int maxGamers;
        private readonly NetworkSessionProperties properties;
        private readonly Queue<EventArgs> events = new Queue<EventArgs>();
        public readonly List<LocalNetworkGamer> LocalGamers = new List<LocalNetworkGamer>();

        public event EventHandler<GamerJoinedEventArgs> GamerJoined;
        public event EventHandler<GamerLeftEventArgs> GamerLeft;

        private NetworkSession(SignedInGamer gamer, List<NetworkSession> members, int maxGamers, NetworkSessionProperties properties)
        {
            LocalGamers.Add(new LocalNetworkGamer(gamer.Gamertag, this));
            this.members = members;
            this.maxGamers = maxGamers;
            this.properties = properties;
            foreach (NetworkSession other in members)
            {
                other.events.Enqueue(new GamerJoinedEventArgs(LocalGamers[0]));
                events.Enqueue(new GamerJoinedEventArgs(other.LocalGamers[0]));
            }
            members.Add(this);
        }

        private bool IsDisposed { get; set; }

        public static NetworkSession Create(NetworkSessionType sessionType, IEnumerable<SignedInGamer> localGamers,
            int maxGamers, int privateGamerSlots, NetworkSessionProperties sessionProperties)
        {
            NetworkSession session = new NetworkSession(First(localGamers), new List<NetworkSession>(), maxGamers, sessionProperties);
            Hosted.Add(session);
            return session;
        }

        public static List<AvailableNetworkSession> Find(NetworkSessionType sessionType, IEnumerable<SignedInGamer> localGamers,
            NetworkSessionProperties searchProperties)
        {
            List<AvailableNetworkSession> found = new List<AvailableNetworkSession>();
            foreach (NetworkSession host in Hosted)
                if (host.members.Count < host.maxGamers && host.properties.Matches(searchProperties))
                    found.Add(new AvailableNetworkSession(host, localGamers));
            return found;
        }

        public static NetworkSession Join(AvailableNetworkSession availableSession)
        {
            NetworkSession host = availableSession.Host;
            if (host.IsDisposed || host.members.Count >= host.maxGamers)
                throw new InvalidOperationException("The session is no longer open.");
            return new NetworkSession(First(availableSession.Searchers), host.members, host.maxGamers, host.properties);
        }

        /// <summary>
        /// Raises the events of the gamers who joined or left since the last update.
        /// </summary>
        public void Update()
        {
            while (events.Count > 0)
            {
                EventArgs e = events.Dequeue();
                if (e is GamerJoinedEventArgs && GamerJoined != null)
                    GamerJoined(this, (GamerJoinedEventArgs)e);
                else if (e is GamerLeftEventArgs && GamerLeft != null)
                    GamerLeft(this, (GamerLeftEventArgs)e);
            }
        }

        public void Dispose()
        {
            if (IsDisposed)
                return;
            IsDisposed = true;
            members.Remove(this);
            Hosted.Remove(this);
            foreach (NetworkSession other in members)
                other.events.Enqueue(new GamerLeftEventArgs(LocalGamers[0]));
        }

        internal IEnumerable<NetworkSession> Others()
        {
            foreach (NetworkSession member in members)
                if (member != this)
                    yield return member;
        }

        private static SignedInGamer First(IEnumerable<SignedInGamer> gamers)
        {
            foreach (SignedInGamer gamer in gamers)
                return gamer;
            throw new ArgumentException("A session needs a signed-in gamer.");
        }
    }
}
