using System.Collections.Generic;
using System.Linq;

namespace GameServer
{
    // The dating room of the dancing hall (UDP): blind-date matching, the couple proposal and its
    // answer, gifts and photo messages passed to the partner. Kept in memory only.
    public sealed partial class Server
    {
        readonly List<Peer> dateWaiting = new List<Peer>();
        readonly Dictionary<long, long> datePartner = new Dictionary<long, long>();   // character → date partner
        int nextDate = 1;

        /// <summary>qDateMatching(category choices) → sDateWaiting; when another character waits, both get
        /// bDateSuccess(partner) and bDateJoinRoom(date number, 0 (may buy), male, female).</summary>
        [Udp]
        void qDateMatching(UdpMsg m)
        {
            dateWaiting.RemoveAll(p => p.Acc == m.Peer.Acc);
            Send(m.Peer, 0, "sDateWaiting");
            Peer other = dateWaiting.FirstOrDefault(p => LivePeers.Contains(p));
            if (other == null) { dateWaiting.Add(m.Peer); return; }
            dateWaiting.Remove(other);
            Peer[] pair = new[] { m.Peer, other }.OrderBy(p => p.Acc.sex == "m" ? 0 : 1).ToArray();
            int date = nextDate++;
            foreach (Peer p in pair)
            {
                Peer partner = p == m.Peer ? other : m.Peer;
                datePartner[p.Acc.seq] = partner.Acc.seq;
                Send(p, 0, "bDateSuccess", partner.Acc.seq);
                Send(p, 0, "bDateJoinRoom", date, (byte)0, pair[0].Acc.seq, pair[1].Acc.seq);
            }
        }

        [Udp]
        void qDateCancel(UdpMsg m) { dateWaiting.RemoveAll(p => p.Acc == m.Peer.Acc); }

        /// <summary>The date partner's live clients, when seq is the sender's partner.</summary>
        IEnumerable<Peer> DatePartner(Peer me, long seq)
        {
            long partner;
            if (!datePartner.TryGetValue(me.Acc.seq, out partner) || partner != seq) return new Peer[0];
            return LivePeers.Where(p => p.Acc.seq == seq).ToList();
        }

        /// <summary>qDateCouple(partner): one in a couple gets sDateCoupleAlready; else the partner is asked
        /// (a couple request in its couple_reqs, bDateCouple(asker, 1 when the partner is in a couple)) and
        /// the asker gets sDateCouple(0), or 1 when the partner is not on the date.</summary>
        [Udp]
        void qDateCouple(UdpMsg m)
        {
            if (m.Peer.Acc.couple_seq > 0) { Send(m.Peer, 0, "sDateCoupleAlready"); return; }
            AskDateCouple(m.Peer, m.I64());
        }

        /// <summary>qReDateCouple(partner): the proposal again from one in a couple, who leaves it on a yes.</summary>
        [Udp]
        void qReDateCouple(UdpMsg m) { AskDateCouple(m.Peer, m.I64()); }

        void AskDateCouple(Peer me, long seq)
        {
            Account to = FindBySeq(seq);
            var partners = DatePartner(me, seq);
            if (to == null || !partners.Any()) { Send(me, 0, "sDateCouple", (byte)1); return; }
            if (!to.couple_reqs.Contains(me.Acc.seq)) to.couple_reqs.Add(me.Acc.seq);
            foreach (Peer p in partners) Send(p, me.Acc.seq, "bDateCouple", me.Acc.seq, (byte)(to.couple_seq > 0 ? 1 : 0));
            Send(me, 0, "sDateCouple", (byte)0);
        }

        /// <summary>qDateCoupleRes(asker, 1 yes / 0 no): the request is taken from couple_reqs; on a yes both
        /// leave any couple they are in and become one. sDateCoupleRes(0) to the answerer (2 when no request
        /// is left), bDateCoupleRes(1 a couple / 0 refused) to the asker.</summary>
        [Udp]
        void qDateCoupleRes(UdpMsg m)
        {
            Account me = m.Peer.Acc, from = FindBySeq(m.I64());
            bool yes = m.U8() == 1;
            if (from == null || !me.couple_reqs.Remove(from.seq)) { Send(m.Peer, 0, "sDateCoupleRes", (byte)2); return; }
            if (yes)
            {
                foreach (Account a in new[] { me, from })
                {
                    Account old = a.couple_seq > 0 ? FindBySeq(a.couple_seq) : null;
                    if (old != null && old.couple_seq == a.seq) old.couple_seq = 0;
                    a.couple_seq = a == from ? me.seq : from.seq;
                    a.couple_dt = Now;
                    a.couple_ment = "";
                    a.kisspt = 0;
                    a.couple_cnt++;
                }
                NewCouple(me, from);
            }
            Send(m.Peer, 0, "sDateCoupleRes", (byte)0);
            foreach (Peer p in DatePartner(m.Peer, from.seq)) Send(p, me.seq, "bDateCoupleRes", (byte)(yes ? 1 : 0));
        }

        /// <summary>Leaving a date ends it: both get bQuit (slot, team, beginner, master, next slot and team) and leaves too.</summary>
        void LeaveDate(Peer me)
        {
            long seq;
            if (!datePartner.TryGetValue(me.Acc.seq, out seq)) return;
            foreach (Peer p in DatePartner(me, seq).Concat(new[] { me })) Send(p, me.Acc.seq, "bQuit", (byte)0, (byte)0, (byte)0, (byte)0, (byte)0, (byte)0);
            datePartner.Remove(me.Acc.seq);
            datePartner.Remove(seq);
        }

        /// <summary>qDateMsgPhoto(partner, picture path, text, colour) → bDateMsgPhoto(sender, path, text, colour) to the partner.</summary>
        [Udp]
        void qDateMsgPhoto(UdpMsg m)
        {
            long seq = m.I64();
            string path = m.Str(), text = m.Str();
            byte colour = m.U8();
            foreach (Peer p in DatePartner(m.Peer, seq)) Send(p, m.Peer.Acc.seq, "bDateMsgPhoto", m.Peer.Acc.seq, path, text, colour);
        }
    }
}
