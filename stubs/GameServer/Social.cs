// Stand-in for the game's servers: friends and couples. A friend request is a one-way follow; the
// two are friends once the other follows back. A couple request goes by UDP (qCouple) and is
// answered by TCP (set_couple_res).
using System;
using System.Collections.Generic;
using System.Linq;

namespace GameServer
{
    public sealed partial class Account
    {
        public List<long> follows = new List<long>();      // characters this one asked (friends when they ask back)
        public List<long> gifted = new List<long>();       // friends sent a gift on gift_day
        public DateTime gift_day;
        public List<long> couple_reqs = new List<long>();  // characters that asked this one to be a couple
        public long couple_seq;
        public DateTime couple_dt;
        public string couple_ment = "";
        public int couple_cnt;                             // couples this character has had
        public Dictionary<string, int> rings = new Dictionary<string, int>();  // "type/id" bought → enchant
        public string ring_id = "", ring_type = "";        // the ring worn
        public DateTime kiss_at;                           // last kiss sent to the partner
        public int kisspt;                                 // kisses of the current couple (both keep the same)
    }

    public sealed partial class Server
    {
        public const int FriendMax = 30, FriendGiftSc = 10, CoupleLevel = 5;
        public const int FRIEND_ALREADY_SEND = 30501, FRIEND_ALREADY = 30502, FRIEND_FULL_0 = 30503, FRIEND_FULL_1 = 30504,
            FRIEND_NOT_FRIEND = 30701, FRIEND_GIFT_ALREADY = 30702, COUPLE_NOT = 31201,
            COUPLE_ALEADY_KISS = 31002, COUPLE_APPLICATION_01 = 31501, COUPLE_APPLICATION_02 = 31502, COUPLE_APPLICATION_03 = 31503,
            COUPLERING_NONEXISTENT_03 = 31903, COUPLERING_NONEXISTENT_01 = 32002, COUPLERING_NOT_ALEADY_01 = 32102,
            COUPLERING_NONEXISTENT_02 = 32103, COUPLERING_ALREADY = 32104, COUPLERING_GRADE_LACK = 32106;

        // "f" friends, "q" asked by me, "s" asking me, "n" none.
        string Friendship(Account me, Account other)
        {
            bool mine = me.follows.Contains(other.seq), theirs = other.follows.Contains(me.seq);
            return mine && theirs ? "f" : mine ? "q" : theirs ? "s" : "n";
        }

        IEnumerable<Account> Characters { get { return Accounts.Where(a => a.HasCharacter); } }

        List<Account> Friends(Account me) { return Characters.Where(a => Friendship(me, a) == "f").ToList(); }

        /// <summary>Another character as the client's NetData.Friend, seen by `me`.</summary>
        Obj Profile(Account a, Account me)
        {
            Obj o = UserObj(a);
            o.Remove("token");
            o.Remove("ka");
            o["friendship"] = Friendship(me, a);
            o["enable_gift"] = GiftsToday(me).Contains(a.seq) ? "n" : "y";
            var places = new Obj();
            foreach (string kind in RankKinds) places[kind] = MyRank(a, kind, out _);
            o["rank"] = places;   // the profile's places per ranking kind (0: not ranked)
            return o;
        }

        /// <summary>The couple and family fields of a user record.</summary>
        Obj SocialFields(Account a, Obj o)
        {
            Account couple = a.couple_seq > 0 ? FindBySeq(a.couple_seq) : null;
            Family fam = FamilyOf(a);
            o["couple_seq"] = a.couple_seq;
            o["couple_nick"] = couple != null ? couple.nick : "";
            o["couple_lvl"] = couple != null ? a.couple_lvl : 0;
            o["fam_seq"] = fam != null ? fam.seq : 0;
            o["fam_nm"] = fam != null ? fam.name : "";
            o["fam_mark"] = fam != null ? fam.mark : "";
            o["auth"] = fam != null ? a.fam_auth : 8;
            o["contribute"] = a.contribute;
            o["ring_id"] = a.couple_seq > 0 ? a.ring_id : "";
            o["ring_type"] = a.couple_seq > 0 ? a.ring_type : "";
            o["ring_enchant"] = a.couple_seq > 0 && a.ring_id != "" ? a.rings[a.ring_type + "/" + a.ring_id] : 0;
            o["nice"] = SeasonNice(a);
            o["nice_a"] = a.nice_a;
            return o;
        }

        List<Obj> Profiles(IEnumerable<Account> list, Account me) { return list.Select(a => Profile(a, me)).ToList(); }

        List<long> GiftsToday(Account me)
        {
            if (me.gift_day.Date != Now.Date) { me.gifted.Clear(); me.gift_day = Now; }
            return me.gifted;
        }

        // ---- friends ---------------------------------------------------------------------------

        [Tcp]
        Obj get_friend_list(Call c)
        {
            string kind = c.Str("friendship") ?? "f";
            return new Obj { ["friend_list"] = Profiles(Characters.Where(a => a != c.Acc && Friendship(c.Acc, a) == kind), c.Acc) };
        }

        [Tcp]
        Obj get_friend_find_list(Call c)
        {
            string nick = c.Need("f_nickname");
            return new Obj { ["friend_list"] = Profiles(Characters.Where(a => a != c.Acc && a.nick.IndexOf(nick, StringComparison.OrdinalIgnoreCase) >= 0
                && Friendship(c.Acc, a) != "f"), c.Acc) };
        }

        /// <summary>Characters not yet asked: of the given sex (m/f, a: all), singles only when asked, at my grade or
        /// above unless all grades are asked.</summary>
        [Tcp]
        Obj get_friend_recommand_list(Call c)
        {
            string sex = c.Str("sex") ?? "";
            bool single = c.Str("single_only") == "Y", all = c.Str("grade_all") != "N";
            var list = Characters.Where(a => a != c.Acc && Friendship(c.Acc, a) == "n"
                && (sex == "" || sex == "a" || a.sex == sex) && (!single || a.couple_seq == 0) && (all || a.grade >= c.Acc.grade));
            return new Obj { ["friend_list"] = Profiles(list.Take(20), c.Acc) };
        }

        [Tcp]
        Obj get_others_info(Call c)
        {
            var seqs = new List<long>();
            for (int i = 0; c.Req.ContainsKey("others_seq") && c.Req["others_seq"].IsArray && i < c.Req["others_seq"].Count; i++)
                seqs.Add(long.Parse(c.Req["others_seq"][i].ToString()));
            // The asking player's own record carries what the player wears: a room copies it over the player's outfit.
            return new Obj { ["others_list"] = seqs.Take(10).Select(FindBySeq).Where(a => a != null)
                .Select(a => { Obj o = Profile(a, c.Acc); if (a == c.Acc) o["costume"] = Wearing(a, true); return o; }).ToList() };
        }

        /// <summary>Asks a character to be friends, or accepts its request by asking back.</summary>
        [Tcp]
        Obj set_friend_follow(Call c)
        {
            Account to = FindBySeq(c.Long("friend_seq"));
            if (to == null || to == c.Acc) throw new Fail(Err.FIELD_MISSING);
            string now = Friendship(c.Acc, to);
            if (now == "f") throw new Fail(FRIEND_ALREADY);
            if (now == "q") throw new Fail(FRIEND_ALREADY_SEND);
            if (Friends(c.Acc).Count >= FriendMax) throw new Fail(FRIEND_FULL_0);
            if (now == "s" && Friends(to).Count >= FriendMax) throw new Fail(FRIEND_FULL_1);
            c.Acc.follows.Add(to.seq);
            return null;
        }

        /// <summary>qFollow(character) from a room seat, a result row or a hall card: the request recorded as
        /// set_friend_follow records it → sFollow(character, PeerResult: 0 sent, 1 asked already, 2 friends already,
        /// 3 its friends full, 4 mine full) to the sender; sReqFollow(me, my nick, its nick) to it if connected, or,
        /// once it is mutual, bFriend(me, my nick, its nick) to both.</summary>
        [Udp]
        void qFollow(UdpMsg m)
        {
            Account me = m.Peer.Acc, to = FindBySeq(m.I64());
            if (to == null || to == me) return;
            string now = Friendship(me, to);
            byte result = now == "q" ? (byte)1 : now == "f" ? (byte)2 : Friends(me).Count >= FriendMax ? (byte)4
                : now == "s" && Friends(to).Count >= FriendMax ? (byte)3 : (byte)0;
            if (result == 0)
            {
                me.follows.Add(to.seq);
                SaveState();
                string cmd = now == "s" ? "bFriend" : "sReqFollow";
                foreach (Peer p in LivePeers.Where(p => p.Acc == to || cmd == "bFriend" && p.Acc == me).ToList())
                    Send(p, me.seq, cmd, me.seq, me.nick, to.nick);
            }
            Send(m.Peer, 0, "sFollow", to.seq, result);
        }

        /// <summary>Removes friends, withdraws my requests and declines requests to me.</summary>
        [Tcp]
        Obj set_friend_unfollow(Call c)
        {
            for (int i = 0; c.Req.ContainsKey("friend_seqs") && c.Req["friend_seqs"].IsArray && i < c.Req["friend_seqs"].Count; i++)
            {
                Account other = FindBySeq(long.Parse(c.Req["friend_seqs"][i].ToString()));
                if (other == null) continue;
                c.Acc.follows.Remove(other.seq);
                other.follows.Remove(c.Acc.seq);
            }
            return null;
        }

        /// <summary>A daily gift to a friend: the sender earns FriendGiftSc social coins.</summary>
        [Tcp]
        Obj set_friend_gift(Call c)
        {
            Account to = FindBySeq(c.Long("friend_seq"));
            if (to == null || Friendship(c.Acc, to) != "f") throw new Fail(FRIEND_NOT_FRIEND);
            if (GiftsToday(c.Acc).Contains(to.seq)) throw new Fail(FRIEND_GIFT_ALREADY);
            return Gift(c.Acc, new[] { to });
        }

        [Tcp]
        Obj set_friend_gift_bulk(Call c)
        {
            var open = Friends(c.Acc).Where(a => !GiftsToday(c.Acc).Contains(a.seq)).ToList();
            if (open.Count == 0) throw new Fail(FRIEND_GIFT_ALREADY);
            return Gift(c.Acc, open);
        }

        Obj Gift(Account from, IEnumerable<Account> to)
        {
            int n = 0;
            foreach (Account a in to) { from.gifted.Add(a.seq); n++; }
            Grant(from, "money", "sc", FriendGiftSc * n);
            return new Obj { ["obtain_list"] = new[] { new Obj { ["type"] = "money", ["id"] = "sc", ["qty_days"] = FriendGiftSc * n } } };
        }

        // ---- couples ---------------------------------------------------------------------------

        /// <summary>qCouple(to seq) → sCouple(to seq, CoupleResult) to the sender, sReqCouple(from seq,
        /// from nick, to nick) to the asked one if connected. Both must be single and level CoupleLevel.</summary>
        [Udp]
        void qCouple(UdpMsg m)
        {
            Account me = m.Peer.Acc, to = FindBySeq(m.I64());
            byte result = to == null || to == me ? (byte)3 : me.couple_seq > 0 ? (byte)1 : to.couple_seq > 0 ? (byte)2
                : to.couple_reqs.Contains(me.seq) ? (byte)5 : me.lvl < CoupleLevel || to.lvl < CoupleLevel ? (byte)4 : (byte)0;
            if (result == 0)
            {
                to.couple_reqs.Add(me.seq);
                foreach (Peer p in LivePeers.Where(p => p.Acc == to).ToList())
                    Send(p, me.seq, "sReqCouple", me.seq, me.nick, to.nick);
            }
            Send(m.Peer, 0, "sCouple", to != null ? to.seq : 0L, result);
        }

        [Tcp]
        Obj get_couple_req(Call c)
        {
            return new Obj { ["friend_list"] = Profiles(c.Acc.couple_reqs.Select(FindBySeq).Where(a => a != null), c.Acc) };
        }

        /// <summary>Accepts the request of couple_seq (the asker's character number); bCouple(asker, acceptor,
        /// asker's nick, acceptor's nick) tells both, if connected.</summary>
        [Tcp]
        Obj set_couple_res(Call c)
        {
            long seq = c.Long("couple_seq");
            Account from = FindBySeq(seq);
            if (c.Acc.couple_seq > 0) throw new Fail(COUPLE_APPLICATION_01);
            if (from == null || !c.Acc.couple_reqs.Contains(seq)) throw new Fail(COUPLE_APPLICATION_02);
            c.Acc.couple_reqs.Remove(seq);
            if (from.couple_seq > 0) throw new Fail(COUPLE_APPLICATION_03);
            foreach (Account a in new[] { c.Acc, from })
            {
                a.couple_seq = a == from ? c.Acc.seq : from.seq;
                a.couple_dt = Now;
                a.couple_ment = "";
                a.kisspt = 0;
                a.couple_cnt++;
                a.couple_reqs.Remove(a.couple_seq);
            }
            NewCouple(c.Acc, from);
            foreach (Peer p in LivePeers.Where(p => p.Acc == from || p.Acc == c.Acc).ToList())
                Send(p, from.seq, "bCouple", c.Acc.seq, from.nick, c.Acc.nick);
            return null;
        }

        [Tcp]
        Obj get_couple_info(Call c)
        {
            long other = c.Long("other_seq");
            Account a = other > 0 ? FindBySeq(other) : c.Acc;
            if (a == null) throw new Fail(Err.FIELD_MISSING);
            Account partner = a.couple_seq > 0 ? FindBySeq(a.couple_seq) : null;
            // A single gets no entry: the couple page takes any entry for a couple.
            if (partner == null) return new Obj { ["couple_info"] = new Obj[0] };
            return new Obj { ["couple_info"] = new[] { new Obj {
                ["couple_lvl"] = a.couple_lvl, ["couple_exp"] = a.couple_exp, ["couple_rank"] = MyRank(a, "cp", out _), ["kisspt"] = a.kisspt,
                ["kiss_send"] = a.kiss_at.Date == Now.Date ? 1 : 0, ["kiss_recv"] = partner != null && partner.kiss_at.Date == Now.Date ? 1 : 0, ["remain_sec"] = 0, ["enchant"] = a.ring_id != "" ? a.rings[a.ring_type + "/" + a.ring_id] : 0, ["couple_ment"] = a.couple_ment, ["couple_nickname"] = a.couple_nickname,
                ["ring_id"] = a.ring_id, ["ring_type"] = a.ring_type, ["couple_dt"] = a.couple_dt, ["wedding_dt"] = a.wedding_dt } } };
        }

        /// <summary>One kiss a day to the partner; each adds a kiss point to the couple.</summary>
        [Tcp]
        Obj set_couple_kiss(Call c)
        {
            Account partner = c.Acc.couple_seq > 0 ? FindBySeq(c.Acc.couple_seq) : null;
            if (partner == null) throw new Fail(COUPLE_NOT);
            if (c.Acc.kiss_at.Date == Now.Date) throw new Fail(COUPLE_ALEADY_KISS);
            c.Acc.kiss_at = Now;
            if (partner.kiss_at.Date == Now.Date) KissDay(c.Acc, partner);
            return null;
        }

        [Tcp]
        Obj set_couple_ment(Call c)
        {
            Account partner = c.Acc.couple_seq > 0 ? FindBySeq(c.Acc.couple_seq) : null;
            if (partner == null) throw new Fail(COUPLE_NOT);
            c.Acc.couple_ment = partner.couple_ment = c.Str("ment") ?? "";
            return null;
        }

        /// <summary>Ends the couple for both; the partner is told who did (get_couple_break_notice).</summary>
        [Tcp]
        Obj set_couple_break(Call c)
        {
            Account partner = c.Acc.couple_seq > 0 ? FindBySeq(c.Acc.couple_seq) : null;
            if (partner == null) throw new Fail(COUPLE_NOT);
            foreach (Account a in new[] { c.Acc, partner })
            {
                a.ex_seq = a.couple_seq;
                a.break_dt = Now;
                a.couple_seq = 0;
            }
            partner.break_by = c.Acc.seq;
            return null;
        }

        /// <summary>qCoupleOn → sCoupleOn(0 partner off, 1 on, 2 no couple).</summary>
        [Udp]
        void qCoupleOn(UdpMsg m)
        {
            Account me = m.Peer.Acc, partner = me.couple_seq > 0 ? FindBySeq(me.couple_seq) : null;
            Send(m.Peer, 0, "sCoupleOn", partner == null ? (byte)2 : LivePeers.Any(p => p.Acc == partner) ? (byte)1 : (byte)0);
        }

        /// <summary>qCoupleChatTo(emoticon, text) → sCoupleChatFr(my nick, emoticon, text) to the partner's clients
        /// and sCoupleChatTo(CoupleSendResult: 0 sent, 1 partner off, 2 no couple, my nick, emoticon, text) to the sender.</summary>
        [Udp]
        void qCoupleChatTo(UdpMsg m)
        {
            string emot = m.Str(), text = m.Str();
            Account me = m.Peer.Acc, partner = me.couple_seq > 0 ? FindBySeq(me.couple_seq) : null;
            List<Peer> targets = partner == null ? new List<Peer>() : LivePeers.Where(p => p.Acc == partner).ToList();
            foreach (Peer p in targets)
                Send(p, me.seq, "sCoupleChatFr", me.nick, emot, text);
            Send(m.Peer, 0, "sCoupleChatTo", partner == null ? (byte)2 : targets.Count == 0 ? (byte)1 : (byte)0, me.nick, emot, text);
        }

        /// <summary>qLobbyCoupleBreak(partner seq) → bLobbyCoupleBreak to the former partner if connected.</summary>
        [Udp]
        void qLobbyCoupleBreak(UdpMsg m)
        {
            Account to = FindBySeq(m.I64());
            foreach (Peer p in LivePeers.Where(p => p.Acc == to && to.couple_seq == 0).ToList())
                Send(p, m.Peer.Acc.seq, "bLobbyCoupleBreak");
        }

        // ---- couple rings ----------------------------------------------------------------------

        [Tcp]
        Obj get_ring_list(Call c)
        {
            return new Obj { ["ring_list"] = c.Acc.rings.Select(kv => new Obj {
                ["ring_type"] = kv.Key.Split('/')[0], ["ring_id"] = kv.Key.Split('/')[1], ["enchant"] = kv.Value }).ToList() };
        }

        /// <summary>Buys a coupleRingList ring at its price in its monetary; only in a couple of its grade (require_grade, the couple level) or above.</summary>
        [Tcp]
        Obj set_ring_purchase(Call c)
        {
            string id = c.Need("ring_id"), type = c.Need("ring_type");
            if (c.Acc.couple_seq == 0) throw new Fail(COUPLERING_NOT_ALEADY_01);
            var row = TableRows("coupleRingList").FirstOrDefault(r => r["id"].ToString() == id && r["ring_type"].ToString() == type)
                ?? throw new Fail(COUPLERING_NONEXISTENT_02);
            if (c.Acc.rings.ContainsKey(type + "/" + id)) throw new Fail(COUPLERING_ALREADY);
            int grade;
            if (int.TryParse(row["require_grade"].ToString(), out grade) && grade > c.Acc.couple_lvl) throw new Fail(COUPLERING_GRADE_LACK);
            string money = row["monetary"].ToString();
            int price = int.Parse(row["price"].ToString());
            if (Money(c.Acc, money) < price) throw new Fail(GOODS_SHORTAGE);
            c.Acc.money[money] = Money(c.Acc, money) - price;
            c.Acc.rings[type + "/" + id] = 0;
            return null;
        }

        [Tcp]
        Obj set_ring_puton(Call c)
        {
            string id = c.Need("ring_id"), type = c.Need("ring_type");
            if (!c.Acc.rings.ContainsKey(type + "/" + id)) throw new Fail(COUPLERING_NONEXISTENT_01);
            c.Acc.ring_id = id;
            c.Acc.ring_type = type;
            return null;
        }

        [Tcp]
        Obj set_ring_takeoff(Call c)
        {
            if (c.Acc.ring_id == "") throw new Fail(COUPLERING_NONEXISTENT_03);
            c.Acc.ring_id = c.Acc.ring_type = "";
            return null;
        }
    }
}
