// Stand-in for the game's servers: rankings. Points per kind: exp is the experience inside the level (ranked after the level),
// sp/bp/cp are points other jobs add to Account.rank_pt ("cp" of a couple is the sum of both): sp the
// scores of won story stages, bp the dancing hall's match points, cp the couple points;
// fp is the family's experience. This server runs no seasons: week, season and honor rank the same
// points, and each term's reward can be claimed once.
using System;
using System.Collections.Generic;
using System.Linq;

namespace GameServer
{
    public sealed partial class Account
    {
        public Dictionary<string, int> rank_pt = new Dictionary<string, int>();
        public List<string> rank_got = new List<string>();   // "term:kind" rewards claimed
    }

    public sealed partial class Server
    {
        public const int RankPage = 20;
        public const int RANK_NOT_SCORE = 60301, RANK_ALREAD_GET = 60302;
        static readonly string[] RankKinds = { "sp", "bp", "exp", "cp", "fp" };

        int Points(Account a, string kind)
        {
            int v;
            return kind == "exp" ? a.exp : a.rank_pt.TryGetValue(kind, out v) ? v : 0;
        }

        void AddRankPt(Account a, string kind, int pt) { a.rank_pt[kind] = Points(a, kind) + pt; }

        /// <summary>Ranked characters of a personal kind (with points, or everyone for exp), best first (exp: by level first).</summary>
        List<Account> Ranked(string kind, Account me, bool all)
        {
            return Characters.Where(a => (all || a == me || Friendship(me, a) == "f") && (kind == "exp" || Points(a, kind) > 0))
                .OrderByDescending(a => kind == "exp" ? a.lvl : 0).ThenByDescending(a => Points(a, kind)).ThenByDescending(a => a.lvl).ThenBy(a => a.seq).ToList();
        }

        List<Account[]> RankedCouples(Account me, bool all)
        {
            return Characters.Where(a => a.couple_seq > a.seq && FindBySeq(a.couple_seq) != null).Select(a => new[] { a, FindBySeq(a.couple_seq) })
                .Where(p => all || p.Any(a => a == me || Friendship(me, a) == "f") ) 
                .Select(p => new { p, pt = Points(p[0], "cp") + Points(p[1], "cp") }).Where(x => x.pt > 0)
                .OrderByDescending(x => x.pt).Select(x => x.p).ToList();
        }

        List<Family> RankedFamilies() { return families.Where(f => f.exp > 0).OrderByDescending(f => f.exp).ThenBy(f => f.seq).ToList(); }

        /// <summary>My place in a kind's ranking (0: not ranked) and my points.</summary>
        int MyRank(Account me, string kind, out int pt)
        {
            if (kind == "cp")
            {
                int i = RankedCouples(me, true).FindIndex(p => p.Contains(me));
                pt = i < 0 ? 0 : Points(me, "cp") + Points(FindBySeq(me.couple_seq), "cp");
                return i + 1;
            }
            if (kind == "fp")
            {
                Family f = FamilyOf(me);
                int i = f == null ? -1 : RankedFamilies().IndexOf(f);
                pt = i < 0 ? 0 : f.exp;
                return i + 1;
            }
            int r = Ranked(kind, me, true).IndexOf(me);
            pt = r < 0 ? 0 : Points(me, kind);
            return r + 1;
        }

        Obj Ranker(Account a, int rank, int pt)
        {
            string top, bottom;
            a.wearing.TryGetValue("w", out top);
            a.wearing.TryGetValue("f", out bottom);
            return new Obj { ["rank"] = rank, ["pt"] = pt, ["lvl"] = a.lvl, ["grade"] = a.grade, ["user_seq"] = a.seq, ["nickname"] = a.nick,
                ["sex"] = a.sex, ["w"] = top ?? "", ["f"] = bottom ?? "", ["e"] = "", ["deco"] = Deco() };
        }

        [Tcp]
        Obj get_top_rank(Call c)
        {
            var tops = new List<Obj>();
            foreach (string kind in RankKinds.Where(k => k != "fp"))   // the ranking page's four places: sp, bp, exp, cp
            {
                List<Account> first = kind == "cp" ? RankedCouples(c.Acc, true).Take(1).SelectMany(p => p).ToList() : Ranked(kind, c.Acc, true).Take(1).ToList();
                int pt = first.Sum(a => Points(a, kind));
                tops.Add(new Obj { ["rank_type"] = kind, ["pt"] = pt, ["ranker_info"] = Profiles(first, c.Acc) });
            }
            return new Obj { ["top_rankers"] = tops, ["curr_season"] = Now.Year + "_" + (Now.Month + 1) / 2 };   // "year_index": two-month seasons, as PopMyRank reads it
        }

        /// <summary>One page of a ranking (page 0: the page I am on); filter "n" keeps me and my friends.</summary>
        [Tcp]
        Obj get_rank_list(Call c)
        {
            string kind = c.Need("rank_type");
            bool all = c.Str("filter") != "n";
            int page = c.Int("page");
            if (page <= 0) { int pt; page = Math.Max(1, (MyRank(c.Acc, kind, out pt) + RankPage - 1) / RankPage); }
            int skip = (page - 1) * RankPage;
            if (kind == "cp")
                return new Obj { ["page"] = page, ["ranking_c"] = RankedCouples(c.Acc, all).Select((p, i) => {
                    Obj o = Ranker(p[0], i + 1, Points(p[0], "cp") + Points(p[1], "cp"));
                    foreach (var kv in Ranker(p[1], 0, 0)) if (kv.Key != "rank" && kv.Key != "pt") o[kv.Key + "1"] = kv.Value;
                    return o; }).Skip(skip).Take(RankPage).ToList() };
            if (kind == "fp")
                return new Obj { ["page"] = page, ["ranking_f"] = RankedFamilies().Select((f, i) => {
                    Obj o = FamObj(f); o["rank"] = i + 1; o["pt"] = f.exp; return o; }).Skip(skip).Take(RankPage).ToList() };
            return new Obj { ["page"] = page, ["ranking"] = Ranked(kind, c.Acc, all).Select((a, i) => Ranker(a, i + 1, Points(a, kind)))
                .Skip(skip).Take(RankPage).ToList() };
        }

        [Tcp]
        Obj get_my_rank(Call c)
        {
            var list = new List<Obj>();
            foreach (string kind in RankKinds)
            {
                int pt, rank = MyRank(c.Acc, kind, out pt);
                int count = Math.Max(1, kind == "cp" ? RankedCouples(c.Acc, true).Count : kind == "fp" ? RankedFamilies().Count : Ranked(kind, c.Acc, true).Count);
                Func<string, Obj> own = term => new Obj { ["rank_type"] = kind, ["pt"] = pt, ["rank"] = rank, ["prev_rank"] = 0, ["percent"] = rank * 100 / count };
                Func<string, string> open = term => rank > 0 && !c.Acc.rank_got.Contains(term + ":" + kind) && RankReward(kind, rank) != null ? "y" : "n";
                list.Add(new Obj { ["rank_type"] = kind, ["week"] = own("week"), ["season"] = own("season"), ["honor"] = own("honor"),
                    ["enable_w"] = open("week"), ["enable_d"] = "n", ["enable_s"] = open("season"), ["r_rank_w"] = rank, ["r_rank_d"] = 0,
                    ["r_rank_s"] = rank, ["r_per_w"] = rank * 100f / count, ["r_per_d"] = 0 });
            }
            return new Obj { ["my_rank"] = list, ["season_remain"] = (int)(new DateTime(Now.Year, (Now.Month + 1) / 2 * 2, 1).AddMonths(1) - Now).TotalSeconds };
        }

        /// <summary>The rankRewardParamList row of a kind covering a place.</summary>
        LitJson.JsonData RankReward(string kind, int rank)
        {
            return TableRows("rankRewardParamList").FirstOrDefault(r => r["rank_type"].ToString() == kind
                && int.Parse(r["rank_fr"].ToString()) <= rank && rank <= int.Parse(r["rank_to"].ToString()));
        }

        /// <summary>Claims the reward of my place (term "all": week and season).</summary>
        [Tcp]
        Obj set_rank_reward(Call c)
        {
            string kind = c.Need("rank_type"), term = c.Str("term") ?? "week";
            int pt, rank = MyRank(c.Acc, kind, out pt);
            var row = rank > 0 ? RankReward(kind, rank) : null;
            if (row == null) throw new Fail(RANK_NOT_SCORE);
            var terms = (term == "all" ? new[] { "week", "season" } : new[] { term }).Where(t => !c.Acc.rank_got.Contains(t + ":" + kind)).ToList();
            if (terms.Count == 0) throw new Fail(RANK_ALREAD_GET);
            foreach (string t in terms)
            {
                c.Acc.rank_got.Add(t + ":" + kind);
                Grant(c.Acc, row["reward_type"].ToString(), row["reward_id"].ToString(), int.Parse(row["reward_qty"].ToString()));
            }
            c.Balance = true;
            return new Obj { ["rank"] = rank.ToString() };
        }
    }
}
