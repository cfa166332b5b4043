using System.Collections.Generic;
using System.Linq;

namespace GameServer
{
    // Invitations to a dancing-hall room (UDP): who may be invited, the friends to invite, the invitation.
    public sealed partial class Server
    {
        readonly HashSet<long> invitable = new HashSet<long>();   // characters that take invitations now

        [Udp]
        void qInvitedOn(UdpMsg m) { invitable.Add(m.Peer.Acc.seq); }

        [Udp]
        void qInvitedOff(UdpMsg m) { invitable.Remove(m.Peer.Acc.seq); }

        /// <summary>qFriends(order: 0 as listed, 1 by name) → sFriends(n, seqs): the sender's friends connected,
        /// taking invitations and in no room.</summary>
        [Udp]
        void qFriends(UdpMsg m)
        {
            bool byName = m.U8() == 1;
            var live = LivePeers.Where(p => invitable.Contains(p.Acc.seq) && RoomOf(p) == null).Select(p => p.Acc).ToList();
            var list = Friends(m.Peer.Acc).Where(live.Contains).ToList();
            if (byName) list = list.OrderBy(a => a.nick).ToList();
            var args = new List<object> { (byte)list.Count };
            args.AddRange(list.Select(a => (object)a.seq));
            Send(m.Peer, 0, "sFriends", args.ToArray());
        }

        /// <summary>qInvite(character, slot) from one in a room → sInvite(inviter's nick, room, password, slot)
        /// to that character's clients that take invitations, as its invite option lets (no answer to the inviter).</summary>
        [Udp]
        void qInvite(UdpMsg m)
        {
            long seq = m.I64();
            byte slot = m.U8();
            Room r = RoomOf(m.Peer);
            if (r == null || !invitable.Contains(seq)) return;
            foreach (Peer p in LivePeers.Where(p => p.Acc.seq == seq && Refused(p.Acc, m.Peer.Acc, "invite") == null).ToList())
                Send(p, m.Peer.Acc.seq, "sInvite", m.Peer.Acc.nick, r.Seq, r.Pass, slot);
        }
    }
}
