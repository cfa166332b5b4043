// Stand-in for the game's servers: the lobby chat's UDP commands beside those of Udp.cs (motion macros, leaving).
using System.Linq;

namespace GameServer
{
    public sealed partial class Server
    {
        /// <summary>qLeave: the client leaves its date and its room, or out of a room its channel (it enters one again with qEnterCh).</summary>
        [Udp]
        void qLeave(UdpMsg m)
        {
            LeaveDate(m.Peer);
            if (RoomOf(m.Peer) != null || WatchedRoom(m.Peer) != null) Leave(m.Peer);
            else m.Peer.Channel = 0;
        }
    }
}
