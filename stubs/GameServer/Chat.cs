// Stand-in for the game's servers: the lobby chat's UDP commands beside those of Udp.cs (motion macros, leaving),
// and the signboard (paid posts shown to everyone online, their history and reports).
using System;
using System.Collections.Generic;
using System.Linq;

namespace GameServer
{
    /// <summary>One signboard post (NetData.GlobalBoardObj fields) and who reported it.</summary>
    public sealed class Signboard
    {
        public long sb_seq;
        public string message;
        public int color, imgidx;
        public DateTime send_dt;
        public List<long> reporters = new List<long>();
        public List<int> reasons = new List<int>();
    }

    public sealed partial class Account
    {
        public List<Signboard> signboards = new List<Signboard>();
    }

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

        /// <summary>A signboard post costs SignboardPrice rubies, or a tb ticket while the account holds one
        /// (the client's own price and ticket, ChatSignBoard); with a photo PhotoSignboardPrice or a tp ticket.</summary>
        public const int SignboardPrice = 30, PhotoSignboardPrice = 500, SignboardHistory = 30;
        public const int BCBOARD_CASH_SHORTAGE = 100201, BILLBOARD_REPORT_NONE = 100206, BILLBOARD_REPORT_LEVEL = 100208, BILLBOARD_REPORT_AGAIN = 100210;

        /// <summary>set_signboard(message, color, photo) → queue_order: paid, kept in the poster's state and shown
        /// at once to every client online (bSignboard).</summary>
        [Tcp]
        Obj set_signboard(Call c)
        {
            string msg = c.Need("message"), ticket = c.Str("photo") == null ? "tb" : "tp";
            int price = ticket == "tb" ? SignboardPrice : PhotoSignboardPrice;
            if (Money(c.Acc, ticket) > 0) c.Acc.money[ticket] = Money(c.Acc, ticket) - 1;
            else if (Money(c.Acc, "rb") < price) throw new Fail(BCBOARD_CASH_SHORTAGE);
            else c.Acc.money["rb"] = Money(c.Acc, "rb") - price;
            var post = new Signboard { sb_seq = Accounts.SelectMany(a => a.signboards).Select(p => p.sb_seq).DefaultIfEmpty().Max() + 1, message = msg, color = c.Int("color"), send_dt = Now };
            c.Acc.signboards.Add(post);
            foreach (Peer p in LivePeers.ToList())
                Send(p, c.Acc.seq, "bSignboard", c.Acc.nick, msg, (byte)post.color, (byte)post.imgidx);
            return new Obj { ["queue_order"] = 0 };
        }

        /// <summary>get_signboard_hist → history: the last SignboardHistory posts of all, newest first, rprt "y"
        /// where the asker reported it.</summary>
        [Tcp]
        Obj get_signboard_hist(Call c)
        {
            var posts = Accounts.SelectMany(a => a.signboards.Select(p => new { a, p })).OrderByDescending(x => x.p.sb_seq).Take(SignboardHistory);
            return new Obj { ["history"] = posts.Select(x => (object)new Obj { ["sb_seq"] = x.p.sb_seq, ["user_seq"] = x.a.seq, ["nickname"] = x.a.nick,
                ["message"] = x.p.message, ["url"] = "", ["color"] = x.p.color, ["imgidx"] = x.p.imgidx, ["send_dt"] = x.p.send_dt,
                ["rprt"] = x.p.reporters.Contains(c.Acc.seq) ? "y" : "n" }).ToList() };
        }

        /// <summary>set_signboard_report(sb_seq, reason): once per reporter, from level 10 (the client's rule too).</summary>
        [Tcp]
        Obj set_signboard_report(Call c)
        {
            Signboard post = Accounts.SelectMany(a => a.signboards).FirstOrDefault(p => p.sb_seq == c.Long("sb_seq"));
            if (post == null) throw new Fail(BILLBOARD_REPORT_NONE);
            if (c.Acc.lvl < 10) throw new Fail(BILLBOARD_REPORT_LEVEL);
            if (post.reporters.Contains(c.Acc.seq)) throw new Fail(BILLBOARD_REPORT_AGAIN);
            post.reporters.Add(c.Acc.seq);
            post.reasons.Add(c.Int("reason"));
            return null;
        }
    }
}
