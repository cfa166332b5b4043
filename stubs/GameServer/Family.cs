// Stand-in for the game's servers: families (clubs). Families live in the server's memory; the
// accounts keep their membership, rank and contribution.
using System;
using System.Collections.Generic;
using System.Linq;
using LitJson;

namespace GameServer
{
    public sealed partial class Account
    {
        public int fam_seq, fam_auth = 8, contribute;       // auth: 0 master, 8 member
        public int donated;                                 // family coins given to the family (its donation ranking)
        public List<int> fam_wait = new List<int>();        // families this character asked to join
        public DateTime fam_attend_at;
    }

    /// <summary>One family; `confirm` "y" means joining needs the master's approval.</summary>
    public sealed class Family
    {
        public int seq, lvl = 1, exp;
        public string name, confirm = "n", notice = "", mark = "000,000,000";   // a part per mark type, "000" none
        public int[] ctg = new int[0];
        public DateTime established;
        public List<Obj> history = new List<Obj>();
        public List<Obj> posts = new List<Obj>();           // board posts, newest first
        public string[] board = new string[3];              // board notices by slot
        public int nextPost = 1;
        public int fc, pt;                                  // the family's coins (from donations) and mission points
        public Dictionary<string, int> buffs = new Dictionary<string, int> { ["exp"] = 0, ["den"] = 0, ["npc"] = 0 };
        public Dictionary<string, int[]> supply = new Dictionary<string, int[]> { ["m"] = new[] { 1, 0 }, ["b"] = new[] { 1, 0 }, ["s"] = new[] { 1, 0 } };  // lvl, exp
        public Dictionary<string, int> event_bought = new Dictionary<string, int>();
        public int[] camps = new int[5];                    // camp gauges the family battle fills
    }

    public sealed partial class Server
    {
        public const int FamCreateFee = 1000, FamMaxUser = 30, FamLevel = 5;
        public const int FAM_NOT_FOUND = 110201, FAM_PERSON_LIMIT = 110202, FAM_NAME_DUPLICATE = 110701, FAM_DEN_LACK = 110702,
            FAM_ARLEADY_JOIN = 111202, FAM_AUTHORITY_LACK = 111503, FAMBOARD_EXCESS_MSG = 113701, FAMBOARD_DELETE_MSG = 113801,
            GOODS_SHORTAGE = 12102, FAM_SHOP_NOTBUY = 112401, FAM_SHOP_LV_NOTBUY = 112402, FAM_SHOP_FCOIN_LOCK = 112406;
        public const int FamPostMax = 100, FamBoardPage = 20, FamNameRb = 500;   // the client's FAM_NAME_CHANGE_PRICE
        public const int FAM_MARK_EXP_LOCK = 112901, FAM_MARK_NOT_DATA = 112902, FAM_NAME_CHANGE_MISSING = 113301,
            FAM_NAME_CHANGE_DUPLICATE = 113302, FAM_NAME_CHANGE_RB_LACK = 113303;
        readonly List<Family> families = new List<Family>();
        int nextFamSeq = 1;

        public IEnumerable<Family> Families { get { return families; } }

        public Family FamilyOf(Account a) { return a.fam_seq > 0 ? families.FirstOrDefault(f => f.seq == a.fam_seq) : null; }

        List<Account> Members(Family f) { return Characters.Where(a => a.fam_seq == f.seq).OrderBy(a => a.fam_auth).ToList(); }

        /// <summary>The family named by fam_seq; 0 or less names the caller's own.</summary>
        Family NamedFamily(Call c) { int seq = c.Int("fam_seq"); return seq > 0 ? families.FirstOrDefault(f => f.seq == seq) : FamilyOf(c.Acc); }

        Family MyFamily(Call c, bool master)
        {
            Family f = FamilyOf(c.Acc) ?? throw new Fail(FAM_NOT_FOUND);
            if (master && c.Acc.fam_auth > 2) throw new Fail(FAM_AUTHORITY_LACK);
            return f;
        }

        static int[] Ints(JsonData d)
        {
            var list = new List<int>();
            for (int i = 0; d != null && d.IsArray && i < d.Count; i++) list.Add(int.Parse(d[i].ToString()));
            return list.ToArray();
        }

        Obj FamObj(Family f)
        {
            Account master = Members(f).FirstOrDefault(a => a.fam_auth == 0);
            return new Obj
            {
                ["fam_seq"] = f.seq, ["fam_lvl"] = f.lvl, ["fam_exp"] = f.exp, ["fam_max_exp"] = 0,
                ["ctg1"] = f.ctg.Length > 0 ? f.ctg[0] : -1, ["ctg2"] = f.ctg.Length > 1 ? f.ctg[1] : -1, ["ctg3"] = f.ctg.Length > 2 ? f.ctg[2] : -1,
                ["curr_user"] = Members(f).Count, ["max_user"] = FamMaxUser, ["fam_nm"] = f.name, ["nickname"] = master != null ? master.nick : "",
                ["confirm"] = f.confirm, ["notice"] = f.notice, ["fam_mark"] = f.mark, ["establish_dt"] = f.established,
            };
        }

        void Join(Family f, Account a, int auth, int type)
        {
            a.fam_seq = f.seq;
            a.fam_auth = auth;
            a.contribute = a.donated = 0;
            a.fam_wait.Clear();
            History(f, type, a.nick);
        }

        /// <summary>History types as the client's FamHelper.HistoryType numbers them.</summary>
        public const int HistCreate = 1, HistJoin = 2, HistLeave = 3, HistExile = 4, HistDonate = 5, HistMaster = 6, HistSubMasterSet = 7,
            HistSubMasterDemote = 8, HistSupply = 10,
            HistManagerSet = 13, HistManagerDemote = 14;

        void History(Family f, int type, string name, string id = "", int qty = 0)
        {
            f.history.Insert(0, new Obj { ["fam_seq"] = f.seq, ["type"] = type, ["qty"] = qty, ["name"] = name, ["id"] = id, ["dt"] = Now });
        }

        [Tcp]
        Obj set_fam_establish(Call c)
        {
            string name = c.Need("fam_nm").Trim();
            if (FamilyOf(c.Acc) != null) throw new Fail(FAM_ARLEADY_JOIN);
            if (families.Any(f => string.Equals(f.name, name, StringComparison.OrdinalIgnoreCase))) throw new Fail(FAM_NAME_DUPLICATE);
            if (Money(c.Acc, "dn") < FamCreateFee) throw new Fail(FAM_DEN_LACK);
            c.Acc.money["dn"] = Money(c.Acc, "dn") - FamCreateFee;
            var fam = new Family { seq = nextFamSeq++, name = name, confirm = c.Str("confirm") == "y" ? "y" : "n", ctg = Ints(c.Req["ctg"]).Take(3).ToArray(), established = Now };
            families.Add(fam);
            Join(fam, c.Acc, 0, HistCreate);
            return null;
        }

        [Tcp]
        Obj get_fam_recommand(Call c)
        {
            string name = c.Str("fam_nm") ?? "";
            int[] ctg = Ints(c.Req["ctg"]);
            var list = families.Where(f => f.name.IndexOf(name, StringComparison.OrdinalIgnoreCase) >= 0 && (ctg.Length == 0 || f.ctg.Intersect(ctg).Any()));
            return new Obj { ["recommand_list"] = list.Take(20).Select(FamObj).ToList() };
        }

        [Tcp]
        Obj get_fam_wait_confirm(Call c)
        {
            return new Obj { ["wait_list"] = families.Where(f => c.Acc.fam_wait.Contains(f.seq)).Select(FamObj).ToList() };
        }

        /// <summary>Joins at once when the family takes anyone ("y" back), else waits for the master.</summary>
        [Tcp]
        Obj set_fam_join_req(Call c)
        {
            Family f = NamedFamily(c) ?? throw new Fail(FAM_NOT_FOUND);
            if (FamilyOf(c.Acc) != null) throw new Fail(FAM_ARLEADY_JOIN);
            if (Members(f).Count >= FamMaxUser) throw new Fail(FAM_PERSON_LIMIT);
            if (f.confirm == "y")
            {
                if (!c.Acc.fam_wait.Contains(f.seq)) c.Acc.fam_wait.Add(f.seq);
                return new Obj { ["join_immediate"] = "n" };
            }
            Join(f, c.Acc, 8, HistJoin);
            return new Obj { ["join_immediate"] = "y" };
        }

        [Tcp]
        Obj set_fam_join_req_cancel(Call c)
        {
            c.Acc.fam_wait.Remove(c.Int("fam_seq"));
            return null;
        }

        [Tcp]
        Obj get_fam_info(Call c)
        {
            Family f = NamedFamily(c);
            return new Obj { ["info"] = f == null ? new List<Obj>() : new List<Obj> { FamObj(f) } };
        }

        [Tcp]
        Obj get_fam_users(Call c)
        {
            Family f = NamedFamily(c);
            return new Obj { ["fam_user_list"] = f == null ? new List<Obj>() : Profiles(Members(f), c.Acc) };
        }

        /// <summary>This week's per-member counts: attendance today.</summary>
        [Tcp]
        Obj get_fam_today_cnt(Call c)
        {
            Family f = FamilyOf(c.Acc);
            return new Obj { ["list"] = f == null ? new List<Obj>() : Members(f).Select(a => new Obj {
                ["user_seq"] = a.seq, ["supply_cnt"] = SuppliesToday(a), ["battle_cnt"] = BattlesToday(a), ["att_yn"] = a.fam_attend_at.Date == Now.Date ? "y" : "n" }).ToList() };
        }

        [Tcp]
        Obj get_fam_wait_users(Call c)
        {
            Family f = MyFamily(c, true);
            return new Obj { ["fam_user_list"] = Profiles(Characters.Where(a => a.fam_wait.Contains(f.seq)), c.Acc) };
        }

        Obj ManageEach(Call c, Action<Family, Account> act)
        {
            Family f = MyFamily(c, true);
            foreach (int i in Enumerable.Range(0, c.Req.ContainsKey("user_seqs") && c.Req["user_seqs"].IsArray ? c.Req["user_seqs"].Count : 0))
            {
                Account a = FindBySeq(long.Parse(c.Req["user_seqs"][i].ToString()));
                if (a != null && a != c.Acc) act(f, a);
            }
            return null;
        }

        [Tcp]
        Obj set_fam_confirm(Call c)
        {
            return ManageEach(c, (f, a) =>
            {
                if (!a.fam_wait.Contains(f.seq) || a.fam_seq > 0) return;
                if (Members(f).Count >= FamMaxUser) throw new Fail(FAM_PERSON_LIMIT);
                Join(f, a, 8, HistJoin);
            });
        }

        [Tcp] Obj set_fam_reject(Call c) { return ManageEach(c, (f, a) => a.fam_wait.Remove(f.seq)); }

        [Tcp]
        Obj set_fam_banish(Call c)
        {
            return ManageEach(c, (f, a) =>
            {
                if (a.fam_seq != f.seq || a.fam_auth <= c.Acc.fam_auth) return;
                a.fam_seq = 0;
                History(f, HistExile, a.nick);
            });
        }

        /// <summary>Leaves the family; the master leaves last, and the family closes with them.</summary>
        [Tcp]
        Obj set_fam_leave(Call c)
        {
            Family f = MyFamily(c, false);
            if (c.Acc.fam_auth == 0 && Members(f).Count > 1) throw new Fail(FAM_AUTHORITY_LACK);
            c.Acc.fam_seq = 0;
            c.Acc.fam_auth = 8;
            History(f, HistLeave, c.Acc.nick);
            if (Members(f).Count == 0) families.Remove(f);
            return null;
        }

        [Tcp]
        Obj set_fam_notice(Call c)
        {
            MyFamily(c, true).notice = c.Str("notice") ?? "";
            return null;
        }

        [Tcp]
        Obj set_fam_confirm_type(Call c)
        {
            MyFamily(c, true).confirm = c.Str("confirm") == "y" ? "y" : "n";
            return null;
        }

        [Tcp]
        Obj set_fam_ctg(Call c)
        {
            MyFamily(c, true).ctg = Ints(c.Req.ContainsKey("ctg") ? c.Req["ctg"] : null).Take(3).ToArray();
            return null;
        }

        /// <summary>The master appoints (revoke n) a member to rank `type` (1 sub-master, 2 manager) or sends an
        /// officer back to the ranks (revoke y).</summary>
        [Tcp]
        Obj set_fam_manager(Call c)
        {
            Family f = MyFamily(c, true);
            if (c.Acc.fam_auth != 0) throw new Fail(FAM_AUTHORITY_LACK);
            Account a = FindBySeq(c.Long("manager"));
            int type = c.Int("type");
            if (a == null || a == c.Acc || a.fam_seq != f.seq || type < 1 || type > 2) throw new Fail(Err.FIELD_MISSING);
            bool revoke = c.Str("revoke") == "y";
            a.fam_auth = revoke ? 8 : type;
            History(f, type == 1 ? (revoke ? HistSubMasterDemote : HistSubMasterSet) : revoke ? HistManagerDemote : HistManagerSet, a.nick);
            return null;
        }

        /// <summary>The master hands the family to a member and becomes a member.</summary>
        [Tcp]
        Obj set_fam_master(Call c)
        {
            Family f = MyFamily(c, true);
            Account a = FindBySeq(c.Long("new_master"));
            if (c.Acc.fam_auth != 0) throw new Fail(FAM_AUTHORITY_LACK);
            if (a == null || a == c.Acc || a.fam_seq != f.seq) throw new Fail(Err.FIELD_MISSING);
            a.fam_auth = 0;
            c.Acc.fam_auth = 8;
            History(f, HistMaster, a.nick);
            return null;
        }

        /// <summary>Renames the family for FamNameRb rubies.</summary>
        [Tcp]
        Obj set_fam_name_modify(Call c)
        {
            Family f = MyFamily(c, true);
            string name = (c.Str("newFamName") ?? "").Trim();
            if (name == "") throw new Fail(FAM_NAME_CHANGE_MISSING);
            if (families.Any(x => x != f && string.Equals(x.name, name, StringComparison.OrdinalIgnoreCase))) throw new Fail(FAM_NAME_CHANGE_DUPLICATE);
            if (Money(c.Acc, "rb") < FamNameRb) throw new Fail(FAM_NAME_CHANGE_RB_LACK);
            c.Acc.money["rb"] = Money(c.Acc, "rb") - FamNameRb;
            f.name = name;
            return null;
        }

        static readonly string[] MarkTypes = { "pt", "bg", "ac" };   // the client's FamHelper.MarkType order

        /// <summary>Sets the mark "001,000,001": a part per mark type, its famMarkList icon's number (icon "pt_001"
        /// gives "001"; "000" none); each needs its row's mark_lv within the family's mark supply level.</summary>
        [Tcp]
        Obj set_fam_mark(Call c)
        {
            Family f = MyFamily(c, true);
            string mark = c.Need("mark");
            string[] parts = mark.Split(',');
            if (parts.Length != MarkTypes.Length) throw new Fail(FAM_MARK_NOT_DATA);
            for (int i = 0; i < parts.Length; i++)
            {
                if (parts[i] == "000") continue;
                string icon = MarkTypes[i] + "_" + parts[i];
                JsonData row = TableRows("famMarkList").FirstOrDefault(r => r["icon_name"].ToString().Split('|').Contains(icon)) ?? throw new Fail(FAM_MARK_NOT_DATA);
                if (int.Parse(row["mark_lv"].ToString()) > f.supply["m"][0]) throw new Fail(FAM_MARK_EXP_LOCK);
            }
            f.mark = mark;
            return null;
        }

        [Tcp] Obj get_fam_history(Call c) { return new Obj { ["history"] = MyFamily(c, false).history }; }

        int Attended(Family f, DateTime day) { return Members(f).Count(a => a.fam_attend_at.Date == day.Date); }

        [Tcp]
        Obj get_fam_attend(Call c)
        {
            Family f = MyFamily(c, false);
            int today = Attended(f, Now);
            return new Obj { ["today"] = today, ["yesterday"] = Attended(f, Now.AddDays(-1)), ["remain"] = Members(f).Count - today,
                ["done"] = c.Acc.fam_attend_at.Date == Now.Date ? 1 : 0 };
        }

        /// <summary>Daily attendance: the reward is the famAttendRewardParamList row whose check_fr is the
        /// highest not above yesterday's attendance.</summary>
        [Tcp]
        Obj set_fam_attend(Call c)
        {
            Family f = MyFamily(c, false);
            int yesterday = Attended(f, Now.AddDays(-1));
            bool first = c.Acc.fam_attend_at.Date != Now.Date;
            if (first)
            {
                c.Acc.fam_attend_at = Now;
                c.Balance = true;
                var row = TableRows("famAttendRewardParamList").Where(r => int.Parse(r["check_fr"].ToString()) <= yesterday)
                    .OrderByDescending(r => int.Parse(r["check_fr"].ToString())).FirstOrDefault();
                if (row != null) Grant(c.Acc, row["reward_type"].ToString(), row["reward_id"].ToString(), int.Parse(row["reward_qty"].ToString()));
            }
            return new Obj { ["yesterday"] = yesterday, ["this_time"] = first ? "y" : "n" };
        }

        /// <summary>qFamChat(emoticon, text, server) → bFamChat(nick, emoticon, text, nick colour) to the family's
        /// members online, the sender too.</summary>
        [Udp]
        void qFamChat(UdpMsg m)
        {
            string emot = m.Str(), text = m.Str();
            Family f = FamilyOf(m.Peer.Acc);
            if (f == null) return;
            foreach (Peer p in LivePeers.Where(p => p.Acc.fam_seq == f.seq).ToList())
                Send(p, m.Peer.Acc.seq, "bFamChat", m.Peer.Acc.nick, emot, text, NickColor(m.Peer.Acc));
        }

        // ---- board and donations ---------------------------------------------------------------

        [Tcp]
        Obj get_fam_notice_board(Call c)
        {
            Family f = MyFamily(c, false);
            return new Obj { ["notice"] = Enumerable.Range(0, f.board.Length).Where(i => f.board[i] != null)
                .Select(i => new Obj { ["slot"] = i, ["notice"] = f.board[i] }).ToList() };
        }

        [Tcp]
        Obj set_fam_notice_board(Call c)
        {
            Family f = MyFamily(c, true);
            int slot = c.Int("slot");
            if (slot < 0 || slot >= f.board.Length) throw new Fail(Err.FIELD_MISSING);
            f.board[slot] = string.IsNullOrEmpty(c.Str("notice")) ? null : c.Str("notice");
            return null;
        }

        /// <summary>Posts older than last_seq (0: the newest), a page at a time.</summary>
        [Tcp]
        Obj get_fam_board(Call c)
        {
            int last = c.Int("last_seq");
            return new Obj { ["board"] = MyFamily(c, false).posts.Where(p => last <= 0 || (int)p["post_seq"] < last).Take(FamBoardPage).ToList() };
        }

        [Tcp]
        Obj set_fam_post_reg(Call c)
        {
            Family f = MyFamily(c, false);
            string text = c.Need("content");
            if (text.Length > FamPostMax) throw new Fail(FAMBOARD_EXCESS_MSG);
            Obj post = Ranker(c.Acc, 0, 0);
            post.Remove("rank");
            post.Remove("pt");
            post["post_seq"] = f.nextPost++;
            post["auth"] = c.Acc.fam_auth;
            post["content"] = text;
            f.posts.Insert(0, post);
            return null;
        }

        /// <summary>Deletes my post, or anyone's when I manage the family.</summary>
        [Tcp]
        Obj set_fam_post_del(Call c)
        {
            Family f = MyFamily(c, false);
            Obj post = f.posts.FirstOrDefault(p => (int)p["post_seq"] == c.Int("post_seq")) ?? throw new Fail(FAMBOARD_DELETE_MSG);
            if ((long)post["user_seq"] != c.Acc.seq && c.Acc.fam_auth > 2) throw new Fail(FAMBOARD_DELETE_MSG);
            f.posts.Remove(post);
            return null;
        }

        /// <summary>Gives family coins (fc) to the family: its experience and my contribution grow.</summary>
        [Tcp]
        Obj set_fam_donate(Call c)
        {
            Family f = MyFamily(c, false);
            int fc = c.Int("donation_fc");
            if (fc <= 0) throw new Fail(Err.FIELD_MISSING);
            if (Money(c.Acc, "fc") < fc) throw new Fail(GOODS_SHORTAGE);
            c.Acc.money["fc"] = Money(c.Acc, "fc") - fc;
            c.Acc.contribute += fc;
            c.Acc.donated += fc;
            f.exp += fc;
            f.fc += fc;
            History(f, HistDonate, c.Acc.nick, "", fc);
            return null;
        }

        [Tcp]
        Obj get_fam_donate(Call c)
        {
            int page = Math.Max(1, c.Int("page"));
            var list = Members(MyFamily(c, false)).Where(a => a.donated > 0).OrderByDescending(a => a.donated)
                .Select((a, i) => { Obj o = Ranker(a, i + 1, 0); o.Remove("pt"); o["fc"] = a.donated; return o; });
            return new Obj { ["page"] = page, ["list"] = list.Skip((page - 1) * FamBoardPage).Take(FamBoardPage).ToList() };
        }

        /// <summary>Buys one famStoreList item (one of a row's '|' lists) for its revalue in family coins (fc) each;
        /// the row's store_lv is the store level (the family's store supply) it needs.</summary>
        [Tcp]
        Obj set_fam_store_purchase(Call c)
        {
            Family f = MyFamily(c, false);
            string type = c.Need("stock_type"), id = c.Need("stock_id");
            int amount = Math.Max(1, c.Int("amount"));
            foreach (var row in TableRows("famStoreList"))
            {
                string[] types = row["obtain_type"].ToString().Split('|'), ids = row["obtain_id"].ToString().Split('|'), prices = row["revalue"].ToString().Split('|');
                for (int i = 0; i < types.Length && i < ids.Length && i < prices.Length; i++)
                {
                    if (types[i] != type || ids[i] != id) continue;
                    if (f.supply["s"][0] < int.Parse(row["store_lv"].ToString())) throw new Fail(FAM_SHOP_LV_NOTBUY);
                    int price = int.Parse(prices[i]) * amount;
                    if (Money(c.Acc, "fc") < price) throw new Fail(FAM_SHOP_FCOIN_LOCK);
                    c.Acc.money["fc"] = Money(c.Acc, "fc") - price;
                    Grant(c.Acc, type, id, amount);
                    return new Obj { ["obtain_list"] = new[] { new Obj { ["type"] = type, ["id"] = id, ["qty_days"] = amount } } };
                }
            }
            throw new Fail(FAM_SHOP_NOTBUY);
        }
    }
}
