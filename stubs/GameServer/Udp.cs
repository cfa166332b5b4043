// Stand-in for the game's servers: the UDP side (presence, chat channels, the package check).
// Datagram = 20-byte SHA-1 of the payload + payload; payload = Int64 sender + String cmd + params
// (String = 1-byte length + UTF-8, numbers little-endian as BitConverter writes them).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;

namespace GameServer
{
    /// <summary>One connected client, by its address.</summary>
    public sealed class Peer
    {
        public IPEndPoint EndPoint;
        public Account Acc;
        public string Ka;               // the keep-alive key it came with
        public int Channel;             // chat channel, 0: none
        public byte[] Challenge;        // last sHowAreYou bytes
        public bool Kick;               // failed the package check
        public DateTime Seen;
    }

    /// <summary>A received datagram, read in order with the typed readers.</summary>
    public sealed class UdpMsg
    {
        public long Sender;
        public string Cmd;
        public Peer Peer;
        readonly byte[] data;
        int pos;

        public UdpMsg(byte[] payload) { data = payload; }
        public bool More { get { return pos < data.Length; } }
        public byte U8() { return data[pos++]; }
        public short I16() { pos += 2; return BitConverter.ToInt16(data, pos - 2); }
        public int I32() { pos += 4; return BitConverter.ToInt32(data, pos - 4); }
        public long I64() { pos += 8; return BitConverter.ToInt64(data, pos - 8); }
        public string Str() { int n = U8(); pos += n; return Encoding.UTF8.GetString(data, pos - n, n); }
        public byte[] Bytes(int n) { var b = new byte[Math.Min(n, data.Length - pos)]; Buffer.BlockCopy(data, pos, b, 0, b.Length); pos += b.Length; return b; }
    }

    public sealed partial class Server
    {
        readonly Dictionary<IPEndPoint, Peer> peers = new Dictionary<IPEndPoint, Peer>();

        /// <summary>Clients heard from in the last minute.</summary>
        public int ConnectedCount()
        {
            lock (Sync) return peers.Values.Count(p => (Now - p.Seen).TotalSeconds < 60);
        }

        void UdpLoop()
        {
            while (running)
            {
                var from = new IPEndPoint(IPAddress.Any, 0);
                byte[] datagram;
                try { datagram = udp.Receive(ref from); }
                catch (Exception) { if (running) continue; return; }
                try { lock (Sync) Receive(datagram, from); }
                catch (Exception e) { Log("udp error: {0}", e.Message); }
            }
        }

        void Receive(byte[] datagram, IPEndPoint from)
        {
            if (datagram.Length <= 20) return;
            byte[] payload = new byte[datagram.Length - 20];
            Buffer.BlockCopy(datagram, 20, payload, 0, payload.Length);
            byte[] hash;
            using (var sha = SHA1.Create()) hash = sha.ComputeHash(payload);
            for (int i = 0; i < 20; i++)
                if (hash[i] != datagram[i]) { Log("udp: bad hash from {0}", from); return; }
            var msg = new UdpMsg(payload);
            msg.Sender = msg.I64();
            msg.Cmd = msg.Str();
            Peer peer;
            if (!peers.TryGetValue(from, out peer) || peer.Acc.seq != msg.Sender)
            {
                // A client starts with qConnect or keepalive (which carries its key), as a signed-in character.
                Account acc = FindBySeq(msg.Sender);
                if (acc == null || msg.Cmd != "keepalive" && msg.Cmd != "qConnect") { Log("udp: {0} from unknown sender {1}", msg.Cmd, msg.Sender); return; }
                peers[from] = peer = new Peer { EndPoint = from, Acc = acc, Ka = acc.ka };
            }
            peer.Seen = Now;
            // A player whose keepalives stopped a minute ago (gone from LivePeers) leaves its room as on qLeave.
            foreach (Peer gone in peers.Values.Where(p => (Now - p.Seen).TotalSeconds >= 60 && (RoomOf(p) ?? WatchedRoom(p)) != null).ToList()) Leave(gone);
            msg.Peer = peer;
            Action<UdpMsg> handler;
            if (UdpCommands.TryGetValue(msg.Cmd, out handler)) handler(msg);
            else Log("udp: unknown command '{0}'", msg.Cmd);
            if (msg.Cmd != "keepalive") Log("udp {0} from {1}", msg.Cmd, peer.Acc.seq);
        }

        /// <summary>Sends one command; params: byte, short, int, long, bool, float, string, byte[] (raw).</summary>
        public void Send(Peer to, long sender, string cmd, params object[] args)
        {
            var w = new MemoryStream();
            Action<byte[]> put = b => w.Write(b, 0, b.Length);
            put(BitConverter.GetBytes(sender));
            foreach (object a in new object[] { cmd }.Concat(args))
            {
                switch (a)
                {
                    case byte b: w.WriteByte(b); break;
                    case short s: put(BitConverter.GetBytes(s)); break;
                    case int i: put(BitConverter.GetBytes(i)); break;
                    case long l: put(BitConverter.GetBytes(l)); break;
                    case bool f: put(BitConverter.GetBytes(f)); break;
                    case float x: put(BitConverter.GetBytes(x)); break;
                    case string text: byte[] utf8 = Encoding.UTF8.GetBytes(text); w.WriteByte((byte)utf8.Length); put(utf8); break;
                    case byte[] raw: put(raw); break;
                    default: throw new ArgumentException("udp param " + a);
                }
            }
            byte[] payload = w.ToArray();
            byte[] datagram = new byte[20 + payload.Length];
            using (var sha = SHA1.Create()) Buffer.BlockCopy(sha.ComputeHash(payload), 0, datagram, 0, 20);
            Buffer.BlockCopy(payload, 0, datagram, 20, payload.Length);
            udp.Send(datagram, datagram.Length, to.EndPoint);
        }

        /// <summary>Clients that are still the current session of their character.</summary>
        public IEnumerable<Peer> LivePeers
        {
            get { return peers.Values.Where(p => p.Ka == p.Acc.ka && (Now - p.Seen).TotalSeconds < 60); }
        }

        // ---- presence --------------------------------------------------------------------------

        /// <summary>keepalive(ka) → keepalive(kick, duplicate, app version, bundle version). A key from an
        /// older sign-in means the character signed in elsewhere since; a stage's keepalive carries none.</summary>
        [Udp]
        void keepalive(UdpMsg m)
        {
            if (m.More) m.Peer.Ka = m.Str();
            bool dupl = m.Peer.Ka != m.Peer.Acc.ka;
            Send(m.Peer, 0, "keepalive", (byte)(m.Peer.Kick ? 1 : 0), (byte)(dupl ? 1 : 0), Options.AppVersion, Options.BundleVersion);
        }

        /// <summary>qConnect: the client is in; it is asked to prove its package (sHowAreYou).</summary>
        [Udp]
        void qConnect(UdpMsg m)
        {
            m.Peer.Challenge = new byte[16];
            using (var rng = RandomNumberGenerator.Create()) rng.GetBytes(m.Peer.Challenge);
            Send(m.Peer, 0, "sHowAreYou", m.Peer.Challenge);
        }

        /// <summary>qImFine: each byte must be the challenge byte XOR the package hash byte; else the
        /// next keepalive kicks the client.</summary>
        [Udp]
        void qImFine(UdpMsg m)
        {
            byte[] answer = m.Bytes(16), expected = new byte[16];
            string hash = Options.PackageHash.Length == 32 ? Options.PackageHash : new string('0', 32);
            for (int i = 0; i < 16; i++)
                expected[i] = (byte)(Convert.ToByte(hash.Substring(2 * i, 2), 16) ^ (m.Peer.Challenge == null ? 0 : m.Peer.Challenge[i]));
            if (m.Peer.Challenge == null || !answer.SequenceEqual(expected))
            {
                m.Peer.Kick = true;
                Log("udp: package check failed for {0}", m.Peer.Acc.seq);
            }
        }

        // ---- chat channels ---------------------------------------------------------------------

        int ChannelUsers(int channel) { return LivePeers.Count(p => p.Channel == channel); }

        /// <summary>qEnterCh(channel, 0: any with room) → sEnterCh(result, channel):
        /// 0 entered, 1 no channel with room, 2 full, 3 no such channel.</summary>
        [Udp]
        void qEnterCh(UdpMsg m) { EnterChannel(m, m.I16(), false); }

        [Udp]
        void qForceCh(UdpMsg m) { EnterChannel(m, m.I16(), true); }

        void EnterChannel(UdpMsg m, int channel, bool force)
        {
            bool any = channel == 0;
            if (any)
                channel = Enumerable.Range(1, Options.Channels).FirstOrDefault(ch => ch == m.Peer.Channel || ChannelUsers(ch) < Options.ChannelSize);
            byte result = channel < 1 || channel > Options.Channels ? (any ? (byte)1 : (byte)3)
                : !force && channel != m.Peer.Channel && ChannelUsers(channel) >= Options.ChannelSize ? (byte)2 : (byte)0;
            if (result == 0) m.Peer.Channel = channel;
            Send(m.Peer, 0, "sEnterCh", result, channel);
        }

        /// <summary>qAmICh → sYourAreCh(0 nowhere / 1 in a channel, channel).</summary>
        [Udp]
        void qAmICh(UdpMsg m) { Send(m.Peer, 0, "sYourAreCh", (byte)(m.Peer.Channel > 0 ? 1 : 0), m.Peer.Channel); }

        /// <summary>qListCh → sListCh(channel count, n, the n channels with room).</summary>
        [Udp]
        void qListCh(UdpMsg m)
        {
            var open = Enumerable.Range(1, Options.Channels).Where(ch => ChannelUsers(ch) < Options.ChannelSize).Select(ch => (object)(byte)ch);
            Send(m.Peer, 0, "sListCh", new object[] { (byte)Options.Channels, (byte)open.Count() }.Concat(open).ToArray());
        }

        byte NickColor(Account a)
        {
            var row = TableRows("vipCondition").FirstOrDefault(r => r["vip"].ToString() == "vip_" + a.vip);
            return row != null && row.ContainsKey("nick_color") ? byte.Parse(row["nick_color"].ToString()) : (byte)0;
        }

        /// <summary>qChat(emoticon, text) → bChat(0, nick, emoticon, text, nick colour, 0) to everyone in the channel (or the room).</summary>
        [Udp]
        void qChat(UdpMsg m)
        {
            string emot = m.Str(), text = m.Str();
            foreach (Peer p in ChatTargets(m.Peer).ToList())
                Send(p, m.Peer.Acc.seq, "bChat", (byte)0, m.Peer.Acc.nick, emot, text, NickColor(m.Peer.Acc), (byte)0);
        }

        /// <summary>qWhispTo(nick, emoticon, text) → sWhispFr to the addressee, sWhispTo(result, ...) to the
        /// sender: 0 sent, 1 not connected, 2 no such nickname, 3 the addressee takes none, 4 only friends'.</summary>
        [Udp]
        void qWhispTo(UdpMsg m)
        {
            string nick = m.Str(), emot = m.Str(), text = m.Str();
            Account to = FindByNick(nick);
            string refused = to == null ? null : Refused(to, m.Peer.Acc, "whisp");
            List<Peer> targets = to == null || refused != null ? new List<Peer>() : LivePeers.Where(p => p.Acc == to).ToList();
            byte result = to == null ? (byte)2 : refused == "x" ? (byte)3 : refused == "f" ? (byte)4 : targets.Count == 0 ? (byte)1 : (byte)0;
            foreach (Peer p in targets)
                Send(p, m.Peer.Acc.seq, "sWhispFr", m.Peer.Acc.nick, emot, text, NickColor(m.Peer.Acc));
            Send(m.Peer, 0, "sWhispTo", result, nick, emot, text, NickColor(m.Peer.Acc));
        }
    }
}
