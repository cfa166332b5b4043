// Stand-in for the game's servers: the weekly fashion audition (week yyyyWW, Monday to Sunday): entries
// with an outfit, pairs to vote on, votes that recharge like energy (the client's PopFashionVote: 10 at
// most, one per 1800 s), vote rewards from fashionistasList, and the entrants' ranking by votes.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using LitJson;

namespace GameServer
{
    public sealed partial class Account
    {
        public string fashion_week = "";                                       // week of the fields below
        public List<string> fashion_costumes = new List<string>();            // this week's entry (empty: none)
        public int fashion_votes, fashion_cast, fashion_claimed;              // votes got, votes cast, last reward claimed
        public int fashion_vote_cnt = Server.FashionVoteMax;
        public DateTime fashion_vote_at;
        public List<long> fashion_pair = new List<long>();                    // the pair offered to vote on
    }

    public sealed partial class Server
    {
        public const int FashionVoteMax = 10, FashionVoteSeconds = 1800;
        const int FASHIONISTA_COSTUME_EXPIRATION = 150303, FASHIONISTA_JOIN_LACK_00 = 150401, FASHIONISTA_VOTE_00 = 150601,
            FASHIONISTA_VOTE_01 = 150602, FASHIONISTA_VOTE_REWARD_NUM = 150701, FASHIONISTA_NOT_FIND = 151401;

        static string WeekOf(DateTime t)
        {
            return (t.Year * 100 + CultureInfo.InvariantCulture.Calendar.GetWeekOfYear(t, CalendarWeekRule.FirstFourDayWeek, DayOfWeek.Monday)).ToString();
        }

        int WeekLeft { get { DateTime next = Now.Date.AddDays(((int)DayOfWeek.Monday - (int)Now.DayOfWeek + 7) % 7); if (next <= Now) next = next.AddDays(7); return (int)(next - Now).TotalSeconds; } }

        Account Fashion(Account a)
        {
            if (a.fashion_week != WeekOf(Now))
            {
                a.fashion_week = WeekOf(Now);
                a.fashion_costumes.Clear();
                a.fashion_pair.Clear();
                a.fashion_votes = a.fashion_cast = a.fashion_claimed = 0;
            }
            int gained = (int)((Now - a.fashion_vote_at).TotalSeconds / FashionVoteSeconds);
            if (a.fashion_vote_cnt >= FashionVoteMax || gained > 0) a.fashion_vote_at = a.fashion_vote_cnt >= FashionVoteMax ? Now : a.fashion_vote_at.AddSeconds(gained * FashionVoteSeconds);
            a.fashion_vote_cnt = Math.Min(FashionVoteMax, a.fashion_vote_cnt + gained);
            return a;
        }

        List<Account> Entrants() { return Characters.Select(Fashion).Where(a => a.fashion_costumes.Count > 0).OrderByDescending(a => a.fashion_votes).ThenBy(a => a.seq).ToList(); }

        /// <summary>The next reward row above the last one claimed.</summary>
        int NextVoteNo(Account a) { return TableRows("fashionistasList").Select(r => N(r, "vote_no")).Where(n => n > a.fashion_claimed).DefaultIfEmpty(0).Min(); }

        /// <summary>The entry's pieces by part, as the client's User.Costume.</summary>
        Obj Outfit(List<string> ids)
        {
            var o = new Obj();
            foreach (string p in WornParts) o[p] = "";
            foreach (string id in ids) { JsonData row = CostumeRow(id); if (row != null) o[Part(row)] = id; }
            return o;
        }

        Obj Entry(Account a) { Obj o = UserObj(a); o.Remove("token"); o.Remove("ka"); o["costume"] = Outfit(a.fashion_costumes); o["fashion"] = a.fashion_votes; return o; }

        [Tcp] Obj get_fashion_valid_check(Call c) { return new Obj { ["flag"] = 1, ["remain_sec"] = WeekLeft }; }

        [Tcp]
        Obj get_fashion_info(Call c)
        {
            Fashion(c.Acc);
            // No votes left: "s" (already voted), unless a vote reward waits, which the vote pop-up claims.
            int next = NextVoteNo(c.Acc);
            return new Obj { ["enter_yn"] = c.Acc.fashion_costumes.Count > 0 ? "y" : "n",
                ["vote_yn"] = c.Acc.fashion_vote_cnt > 0 || next > 0 && c.Acc.fashion_cast >= next ? "y" : "s",
                ["last_week_id"] = WeekOf(Now.AddDays(-7)) };
        }

        [Tcp]
        Obj get_fashion_list(Call c)
        {
            List<Account> all = Entrants();
            int page = c.Int("page");
            if (page == 0) page = Math.Max(0, all.IndexOf(c.Acc)) / RankPage + 1;
            var list = all.Select((a, i) => { Obj o = Ranker(a, i + 1, 0); o.Remove("pt"); o["fashion"] = a.fashion_votes; return o; })
                .Skip((page - 1) * RankPage).Take(RankPage).ToList();
            return new Obj { ["page"] = page, ["list"] = list };
        }

        [Tcp]
        Obj set_fashion_enter(Call c)
        {
            List<string> ids = Strs(c, "costume_ids").Where(id => id != "").ToList();
            if (ids.Count == 0) throw new Fail(FASHIONISTA_JOIN_LACK_00);
            if (ids.Any(id => !MayWear(c.Acc, id))) throw new Fail(FASHIONISTA_COSTUME_EXPIRATION);
            Fashion(c.Acc).fashion_costumes = ids;
            return null;
        }

        [Tcp]
        Obj set_fashion_match(Call c)
        {
            List<Account> others = Entrants().Where(a => a != c.Acc).OrderBy(a => Guid.NewGuid()).Take(2).ToList();
            if (others.Count < 2) throw new Fail(FASHIONISTA_NOT_FIND);
            Fashion(c.Acc).fashion_pair = others.Select(a => a.seq).ToList();
            return new Obj { ["first_user"] = new[] { Entry(others[0]) }, ["second_user"] = new[] { Entry(others[1]) } };
        }

        [Tcp]
        Obj get_fashion_vote(Call c)
        {
            Account a = Fashion(c.Acc);
            int left = a.fashion_vote_cnt >= FashionVoteMax ? 0 : FashionVoteSeconds - (int)(Now - a.fashion_vote_at).TotalSeconds;
            return new Obj { ["remain_cnt"] = a.fashion_vote_cnt, ["remain_sec"] = left, ["total_cnt"] = a.fashion_cast, ["vote_no"] = NextVoteNo(a) };
        }

        [Tcp]
        Obj set_fashion_vote(Call c)
        {
            Account me = Fashion(c.Acc), win = FindBySeq(c.Long("to_user")), lose = FindBySeq(c.Long("no_user"));
            if (win == null || lose == null || !me.fashion_pair.Contains(win.seq) || !me.fashion_pair.Contains(lose.seq)) throw new Fail(FASHIONISTA_VOTE_01);
            if (me.fashion_vote_cnt <= 0) throw new Fail(FASHIONISTA_VOTE_00);
            if (me.fashion_vote_cnt-- >= FashionVoteMax) me.fashion_vote_at = Now;
            me.fashion_cast++;
            me.fashion_pair.Clear();
            Fashion(win).fashion_votes++;
            return new Obj { ["win_cnt"] = win.fashion_votes, ["lose_cnt"] = Fashion(lose).fashion_votes };
        }

        [Tcp]
        Obj set_fashion_reward(Call c)
        {
            Account a = Fashion(c.Acc);
            int no = c.Int("reward_num");
            JsonData row = TableRows("fashionistasList").FirstOrDefault(r => N(r, "vote_no") == no);
            if (row == null || no != NextVoteNo(a) || a.fashion_cast < no) throw new Fail(FASHIONISTA_VOTE_REWARD_NUM);
            Grant(a, S(row, "rewar_type"), S(row, "reward_id"), N(row, "reward_qty"));
            a.fashion_claimed = no;
            c.Balance = true;
            return new Obj { ["next_vote_no"] = NextVoteNo(a) };
        }

        [Tcp] Obj get_fashion_id(Call c) { return new Obj { ["weeks_ago_1"] = WeekOf(Now.AddDays(-7)), ["weeks_ago_2"] = WeekOf(Now.AddDays(-14)), ["weeks_ago_3"] = WeekOf(Now.AddDays(-7)) }; }

        /// <summary>An entrant's outfit (to_user_seq; ReqInqueryJoinedFashion) - without it, this week's dress code
        /// (ReqDressCode): the client sends both under this one command. The dress code is the costume ids of the
        /// server-only fashionDressCodeList.</summary>
        [Tcp]
        Obj get_fashion_dress(Call c)
        {
            Account a = c.Str("to_user_seq") == null ? null : FindBySeq(c.Long("to_user_seq"));
            if (a != null && Fashion(a).fashion_costumes.Count == 0) throw new Fail(FASHIONISTA_NOT_FIND);
            return new Obj { ["user"] = a != null ? new[] { Entry(a) } : new Obj[0], ["fashion"] = a != null ? a.fashion_votes : 0,
                ["costume_id"] = string.Join(",", TableRows("fashionDressCodeList").Select(r => S(r, "costume_id"))), ["remain_sec"] = WeekLeft.ToString() };
        }

        /// <summary>This week's leaders (rank_info/rank_list, ReqInqueryFashionistas) and their outfits' pieces
        /// (costume_list, ReqInqueryItItem): both come under this one command.</summary>
        [Tcp]
        Obj get_fashion_best_costume(Call c)
        {
            List<Account> top = Entrants().Where(a => a.fashion_votes > 0).Take(3).ToList();
            return new Obj { ["rank_info"] = top.Select((a, i) => new Obj { ["rank"] = i + 1, ["fashion"] = a.fashion_votes, ["user_seq"] = a.seq }).ToList(),
                ["rank_list"] = top.Select(Entry).ToList(), ["costume_list"] = top.SelectMany(a => a.fashion_costumes).Distinct().ToList() };
        }
    }
}
