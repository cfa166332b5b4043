// Stand-in for the game's servers: the lobby chat's UDP commands beside those of Udp.cs (motion macros, leaving).
using System.Linq;

namespace GameServer
{
    public sealed partial class Server
    {
        /// <summary>qMacro(motion, text) → bMacro(0, nick, motion, text, nick colour, 0) to everyone in the channel (or the room).</summary>
        [Udp]
        void qMacro(UdpMsg m)
        {
            string motion = m.Str(), text = m.Str();
            foreach (Peer p in ChatTargets(m.Peer).ToList())
                Send(p, m.Peer.Acc.seq, "bMacro", (byte)0, m.Peer.Acc.nick, motion, text, NickColor(m.Peer.Acc), (byte)0);
        }

        /// <summary>qLeave: the client leaves its channel (it enters one again with qEnterCh) and its game room (Rooms.cs).</summary>
        [Udp]
        void qLeave(UdpMsg m) { m.Peer.Channel = 0; Leave(m.Peer); }
    }
}
