// Stand-in for the game's servers: tournaments. The official (GM) tournament of the day and the
// tournaments players open (user tournaments) are kept here with their entrants and points; prices,
// sizes, times and rewards come from the data's tournamentSpwanList and tournamentRewardList rows.
using System;
using System.Collections.Generic;
using System.Linq;
using LitJson;

namespace GameServer
{
    public static class TournErr
    {
        public const int GM_NONE = 200101, GM_REWARD_NONE = 200301, GM_REWARD_TAKEN = 200302, GM_REWARD_EARLY = 200303;
        public const int GM_JOINED = 200401, GM_CLOSED = 200402;
        public const int RUBY_SHORT = 210204, HOSTING = 210205, BAD_OPTION = 210206, TICKET_SHORT = 210208, DEN_SHORT = 210209;
        public const int MISSING = 210301, PASSWORD = 210302, FULL = 210501, JOINED = 210502, CLOSED = 210503;
        public const int NOT_ENTERED = 210601, NOT_HOST = 210701, STARTED = 210702, TOO_FEW = 210703;
        public const int REWARD_NONE = 210801, REWARD_TAKEN = 210802, REWARD_EARLY = 210803;
    }

    /// <summary>One entrant and the points its matches earned.</summary>
    public sealed class TournEntry
    {
        public long seq;
        public int score, games, wins;
        public int prev;                            // place before the last match scored (0: none yet)
        public long partner;                        // the team mate of the last team matching (0: none)
        public bool rewarded;
    }

    /// <summary>A tournament: registration until `start`, matches until `end`, rewards until `close`.</summary>
    public sealed class Tourn
    {
        public int id;                              // user tournament number; 0: the official one
        public string name, type = "p", team = "s", apply_grade = "n", password = "", ut_id;
        public int mode, max, buff = 100;
        public long host;                           // the player who opened it (0: official)
        public DateTime created, start, end, close;
        public readonly List<TournEntry> entries = new List<TournEntry>();

        /// <summary>TournamentHelper.RoundState: 0 open, 1 playing, 4 complete.</summary>
        public int State(DateTime now) { return now < start ? 0 : now < end ? 1 : 4; }

        public TournEntry Entry(long seq) { return entries.FirstOrDefault(e => e.seq == seq); }

        /// <summary>Entrants by points, then by character number, as the tournament rankings order a tie.</summary>
        public List<TournEntry> Ranked() { return entries.OrderByDescending(e => e.score).ThenBy(e => e.seq).ToList(); }

        /// <summary>The winner once the matches are over: the best entrant with points.</summary>
        public TournEntry Winner(DateTime now)
        {
            TournEntry best = State(now) == 4 ? Ranked().FirstOrDefault() : null;
            return best != null && best.score > 0 ? best : null;
        }
    }

    public sealed partial class Account
    {
        public int utourn_join, utourn_challenge, utourn_win, utourn_host;  // the user-tournament record
        public int tourn_pt;                                                // points won in official tournaments
    }

    public sealed partial class Server
    {
        public readonly List<Tourn> Tourns = new List<Tourn>();
        int nextTournId = 1001;
        Tourn gm;

        /// <summary>TournamentHelper.SINGLE_OBTAIN_POINT: points by place for 1 to 6 players in a match.</summary>
        static readonly int[][] MatchPoints = { new[] { 2 }, new[] { 2, 1 }, new[] { 2, 2, 1 }, new[] { 3, 2, 2, 1 }, new[] { 3, 3, 2, 2, 1 }, new[] { 4, 3, 3, 2, 2, 1 } };

        /// <summary>The official tournament of today: matches all day until 22:00, rewards until midnight.</summary>
        public Tourn Gm
        {
            get
            {
                if (gm == null || Now >= gm.close)
                    gm = new Tourn { name = "gm", ut_id = "gm", mode = 31, team = Options.TournTeam, apply_grade = "y", created = Now.Date, start = Now.Date,
                        end = Now.Date.AddHours(22), close = Now.Date.AddDays(1) };
                return gm;
            }
        }

        JsonData Row(string list, string utId)
        {
            return TableRows(list).FirstOrDefault(r => r.ContainsKey("ut_id") && r["ut_id"].ToString() == utId);
        }

        static int RowInt(JsonData row, string key) { return row.ContainsKey(key) ? int.Parse(row[key].ToString()) : 0; }

        /// <summary>TournamentHelper.TEAM_OBTAIN_POINT: points by place for 1 to 3 teams in a match.</summary>
        static readonly int[][] TeamMatchPoints = { new[] { 2 }, new[] { 2, 1 }, new[] { 3, 2, 1 } };

        /// <summary>Records one finished match of a tournament: players in order of place earn the
        /// points of TournamentHelper's table times the tournament's buff_per % (the top place counts as a win); in a
        /// official team tournament a matched pair places as one team, by its players' total `score` (as the stage judges the
        /// team win), and both earn the team's points of the team table. Every row's place before the match is kept for the ranking's change arrows.
        /// Answers the points by place.</summary>
        public int[] TournamentMatch(Tourn t, IList<long> byPlace, Func<long, int> score = null)
        {
            bool paired = t.id == 0 && t.team != "s";   // the official tournament's team kinds play matched pairs
            Func<long, long> team = s => !paired || t.Entry(s) == null || t.Entry(s).partner == 0 ? s : Math.Min(s, t.Entry(s).partner);
            List<long> teams = byPlace.Select(team).Distinct().OrderByDescending(k => byPlace.Where(s => team(s) == k).Sum(s => score == null ? 0 : score(s))).ToList();
            int[][] table = paired ? TeamMatchPoints : MatchPoints;
            if (t.State(Now) != 1 || teams.Count < 1 || teams.Count > table.Length) return new int[byPlace.Count];
            List<TournEntry> ranked = Rows(t);
            for (int i = 0; i < ranked.Count; i++) ranked[i].prev = i + 1;
            int[] points = byPlace.Select(s => table[teams.Count - 1][teams.IndexOf(team(s))] * t.buff / 100).ToArray();
            for (int i = 0; i < byPlace.Count; i++)
            {
                TournEntry e = t.Entry(byPlace[i]);
                if (e == null) continue;
                e.score += points[i];
                e.games++;
                if (teams.IndexOf(team(byPlace[i])) == 0) e.wins++;
                Account a = FindBySeq(e.seq);
                if (a != null && t.id > 0) a.utourn_challenge++;
                if (a != null && t.id == 0) a.tourn_pt += points[i];
            }
            return points;
        }

        /// <summary>The ranking's rows by points: one per entrant, or in a couple (c) or family (f) tournament one
        /// per couple or family, at its best-placed entrant.</summary>
        List<TournEntry> Rows(Tourn t)
        {
            return t.Ranked().GroupBy(e =>
            {
                Account a = FindBySeq(e.seq);
                return a == null ? e.seq : t.team == "c" && a.couple_seq > 0 ? Math.Min(a.seq, a.couple_seq) : t.team == "f" && a.fam_seq > 0 ? -a.fam_seq : e.seq;
            }).Select(g => g.First()).ToList();
        }

        /// <summary>The user tournament named by the block, checked against its password when one is sent.</summary>
        Tourn UserTourn(Call c, bool checkPassword)
        {
            Tourn t = Tourns.FirstOrDefault(x => x.id == c.Int("utourn_id") && Now < x.close) ?? throw new Fail(TournErr.MISSING);
            bool mine = t.host == c.Acc.seq || t.Entry(c.Acc.seq) != null;
            if (checkPassword && !mine && t.password != "" && t.password != (c.Str("password") ?? "")) throw new Fail(TournErr.PASSWORD);
            return t;
        }

        Obj HostUser(long seq)
        {
            Account a = FindBySeq(seq);
            if (a == null) return null;
            string w, f;
            a.wearing.TryGetValue("w", out w);
            a.wearing.TryGetValue("f", out f);
            return new Obj { ["lvl"] = a.lvl, ["grade"] = a.grade, ["nickname"] = a.nick, ["sex"] = a.sex, ["fam_nm"] = FamilyOf(a)?.name ?? "", ["w"] = w ?? "", ["f"] = f ?? "", ["deco"] = Deco() };
        }

        /// <summary>NetData.TournamentInfo of a tournament as the calling player sees it.</summary>
        Obj TournInfo(Tourn t, Account me)
        {
            int state = t.State(Now);
            TournEntry mine = t.Entry(me.seq);
            TournEntry winner = t.Winner(Now);
            DateTime from = state == 0 ? t.created : state == 1 ? t.start : t.end, to = state == 0 ? t.start : state == 1 ? t.end : t.close;
            bool reward = winner != null && winner == mine && !mine.rewarded;
            return new Obj
            {
                ["tourn_id"] = t.id == 0 ? "gm" : t.id.ToString(), ["type"] = t.type, ["team"] = t.team, ["apply_grade"] = t.apply_grade,
                ["round"] = 5, ["round_state"] = state, ["mode"] = t.mode, ["exist_reward"] = reward ? "y" : "n",
                ["enter_yn"] = mine != null ? "y" : "n", ["allow_yn"] = "y", ["buff_per"] = t.buff,
                ["round_start_dt"] = from, ["round_end_dt"] = to, ["utourn_id"] = t.id, ["utourn_name"] = t.name ?? "",
                ["is_host"] = t.host == me.seq ? "y" : "n", ["host_user"] = t.host > 0 ? HostUser(t.host) : null,
            };
        }

        /// <summary>NetData.TournamentRank: page n holds places 10n-9 to 10n; page 0 is the page with my place. A
        /// couple's row names both (the partner second, is_break "y" once they broke up), a family's its family.</summary>
        Obj TournRank(Tourn t, Account me, int page)
        {
            List<TournEntry> ranked = Rows(t);
            int myRank = ranked.FindIndex(e => e.seq == me.seq || t.team == "c" && e.seq == me.couple_seq && me.couple_seq > 0 || t.team == "f" && me.fam_seq > 0 && FindBySeq(e.seq)?.fam_seq == me.fam_seq) + 1;
            if (page <= 0) page = myRank > 0 ? (myRank - 1) / 10 + 1 : 1;
            var rows = new List<Obj>();
            for (int i = (page - 1) * 10; i < ranked.Count && i < page * 10; i++)
            {
                Obj host = HostUser(ranked[i].seq) ?? new Obj();
                Account a = FindBySeq(ranked[i].seq), mate = t.team == "c" && a != null && a.couple_seq > 0 ? FindBySeq(a.couple_seq) : null;
                Obj other = mate != null ? HostUser(mate.seq) : new Obj { ["nickname"] = "", ["sex"] = "", ["w"] = "", ["f"] = "", ["deco"] = Deco() };
                Family fam = a != null ? FamilyOf(a) : null;
                rows.Add(new Obj
                {
                    ["nickname"] = host["nickname"], ["sex"] = host["sex"], ["w"] = host["w"], ["f"] = host["f"], ["deco"] = host["deco"],
                    ["nickname1"] = other["nickname"], ["sex1"] = other["sex"], ["w1"] = other["w"], ["f1"] = other["f"], ["deco1"] = other["deco"],
                    ["user_seq1"] = mate != null ? mate.seq : 0, ["is_break"] = t.team == "c" && mate == null ? "y" : "n",
                    ["fam_nm"] = fam != null ? fam.name : "", ["fam_mark"] = fam != null ? fam.mark : "", ["fam_seq"] = fam != null ? fam.seq : 0,
                    ["rank"] = i + 1, ["prev_rank"] = ranked[i].prev > 0 ? ranked[i].prev : i + 1, ["score"] = ranked[i].score, ["playOn"] = t.State(Now) == 1 ? 3 : 0,
                    ["room_id"] = TournRooms.Where(r => r.playing && r.slots.Contains(ranked[i].seq)).Select(r => r.seq).FirstOrDefault(), ["user_seq"] = ranked[i].seq, ["reward_list"] = i == 0 ? Rewards(t.ut_id) : new List<Obj>(),
                });
            }
            TournEntry mine = t.Entry(me.seq);
            return new Obj
            {
                ["entry_cnt"] = ranked.Count, ["max_cnt"] = t.max, ["my_rank"] = myRank, ["p_my_score"] = mine != null ? mine.score : 0,
                ["s_my_score"] = 0, ["drop_round"] = 0, ["page"] = page, ["ranking"] = rows,
            };
        }

        /// <summary>The winner's rewards of a tournament kind (tournamentRewardList, '|' lists).</summary>
        List<Obj> Rewards(string utId)
        {
            var list = new List<Obj>();
            JsonData row = Row("tournamentRewardList", utId);
            if (row == null) return list;
            string[] types = row["reward_type"].ToString().Split('|'), ids = row["reward_id"].ToString().Split('|'), qty = row["reward_qty"].ToString().Split('|');
            for (int i = 0; i < types.Length; i++)
                if (types[i] != "") list.Add(new Obj { ["type"] = types[i], ["id"] = ids[i], ["qty"] = int.Parse(qty[i]) });
            return list;
        }

        void GiveReward(Tourn t, Account a, int none, int taken, int early)
        {
            if (t.State(Now) != 4) throw new Fail(early);
            TournEntry e = t.Entry(a.seq);
            if (e == null || t.Winner(Now) != e) throw new Fail(none);
            if (e.rewarded) throw new Fail(taken);
            e.rewarded = true;
            foreach (Obj r in Rewards(t.ut_id)) Grant(a, (string)r["type"], (string)r["id"], (int)r["qty"]);
        }

        /// <summary>The user tournament the player is in and not done with (0: none): the lobby button opens it.</summary>
        int UserTournamentNo(Account a)
        {
            Tourn t = Tourns.FirstOrDefault(x => x.Entry(a.seq) != null && Now < x.close && (x.State(Now) < 4 || x.Winner(Now) == x.Entry(a.seq) && !x.Entry(a.seq).rewarded));
            return t == null ? 0 : t.id;
        }

        // ---- the official tournament -----------------------------------------------------------

        [Tcp] Obj get_tourn_status(Call c) { return TournInfo(Gm, c.Acc); }

        [Tcp] Obj get_tourn_rank_list(Call c) { return TournRank(Gm, c.Acc, c.Int("page")); }

        /// <summary>Registration while the day's matches run; answers the registration order.</summary>
        [Tcp]
        Obj set_tourn_join(Call c)
        {
            Tourn t = Gm;
            if (t.State(Now) == 4) throw new Fail(TournErr.GM_CLOSED);
            if (t.Entry(c.Acc.seq) != null) throw new Fail(TournErr.GM_JOINED);
            t.entries.Add(new TournEntry { seq = c.Acc.seq });
            return new Obj { ["order_num"] = t.entries.Count };
        }

        [Tcp]
        Obj set_tourn_reward(Call c)
        {
            GiveReward(Gm, c.Acc, TournErr.GM_REWARD_NONE, TournErr.GM_REWARD_TAKEN, TournErr.GM_REWARD_EARLY);
            c.Balance = true;
            return null;
        }

        // ---- user tournaments ------------------------------------------------------------------

        /// <summary>My record and the tournaments still taking entrants.</summary>
        [Tcp]
        Obj get_utourn_list(Call c)
        {
            Account a = c.Acc;
            return new Obj
            {
                ["my_record"] = new Obj { ["join_cnt"] = a.utourn_join, ["challenge_cnt"] = a.utourn_challenge, ["winner_cnt"] = a.utourn_win, ["host_cnt"] = a.utourn_host },
                ["utourn_list"] = Tourns.Where(t => t.State(Now) == 0).Select(t => new Obj
                {
                    ["utourn_id"] = t.id, ["mode"] = t.mode, ["entry_cnt"] = t.entries.Count, ["utourn_name"] = t.name,
                    ["winner_reward_no"] = t.ut_id, ["password_yn"] = t.password != "" ? "y" : "n", ["start_dt"] = t.start,
                    ["end_dt"] = t.end, ["host_user"] = HostUser(t.host),
                }).ToList(),
            };
        }

        /// <summary>Opens a tournament of a tournamentSpwanList row: the row's ticket cost when the
        /// price is paid in tickets, else its price in its currency; the host is its first entrant.</summary>
        [Tcp]
        Obj set_utourn_create(Call c)
        {
            Account a = c.Acc;
            JsonData row = Row("tournamentSpwanList", c.Need("reward_no"));
            string team = c.Str("team") ?? "", monetary = c.Str("monetary") ?? "";
            if (row == null || !row["mode"].ToString().Split('|').Contains(c.Int("mode").ToString()) || !row["team"].ToString().Split('|').Contains(team))
                throw new Fail(TournErr.BAD_OPTION);
            if (Tourns.Any(t => t.host == a.seq && t.State(Now) != 4)) throw new Fail(TournErr.HOSTING);
            bool ticket = monetary == "tt" && RowInt(row, "need_ticket") > 0;
            if (!ticket && monetary != row["monetary"].ToString()) throw new Fail(TournErr.BAD_OPTION);
            int price = ticket ? RowInt(row, "need_ticket") : RowInt(row, "price");
            if (Money(a, monetary) < price)
                throw new Fail(ticket ? TournErr.TICKET_SHORT : monetary == "rb" ? TournErr.RUBY_SHORT : TournErr.DEN_SHORT);
            a.money[monetary] = Money(a, monetary) - price;
            DateTime start = Now.AddMinutes(RowInt(row, "preparation_time")), end = start.AddMinutes(RowInt(row, "passage_time"));
            var tourn = new Tourn
            {
                id = nextTournId++, name = c.Need("utourn_name"), team = team, mode = c.Int("mode"), apply_grade = c.Str("apply_grade") == "y" ? "y" : "n",
                password = c.Str("password") ?? "", ut_id = row["ut_id"].ToString(), max = RowInt(row, "j_user"), buff = RowInt(row, "buff_per"),
                host = a.seq, created = Now, start = start, end = end, close = end.AddDays(1),
            };
            tourn.entries.Add(new TournEntry { seq = a.seq });
            Tourns.Add(tourn);
            a.utourn_host++;
            return new Obj { ["utourn_id"] = tourn.id };
        }

        [Tcp]
        Obj get_utourn_status(Call c) { return TournInfo(UserTourn(c, true), c.Acc); }

        [Tcp]
        Obj get_utourn_rank_list(Call c) { return TournRank(UserTourn(c, false), c.Acc, c.Int("page")); }

        [Tcp]
        Obj set_utourn_join(Call c)
        {
            Tourn t = UserTourn(c, true);
            if (t.Entry(c.Acc.seq) != null) throw new Fail(TournErr.JOINED);
            if (t.State(Now) != 0) throw new Fail(TournErr.CLOSED);
            if (t.entries.Count >= t.max) throw new Fail(TournErr.FULL);
            t.entries.Add(new TournEntry { seq = c.Acc.seq });
            c.Acc.utourn_join++;
            return new Obj { ["order_num"] = t.entries.Count };
        }

        /// <summary>An entrant other than the host leaves while registration is open.</summary>
        [Tcp]
        Obj set_utourn_leave(Call c)
        {
            Tourn t = UserTourn(c, false);
            TournEntry e = t.Entry(c.Acc.seq);
            if (e == null || t.host == c.Acc.seq || t.State(Now) != 0) throw new Fail(TournErr.NOT_ENTERED);
            t.entries.Remove(e);
            c.Acc.utourn_join--;
            return null;
        }

        /// <summary>The host starts the matches now, once two players have entered.</summary>
        [Tcp]
        Obj set_utourn_force_start(Call c)
        {
            Tourn t = UserTourn(c, false);
            if (t.host != c.Acc.seq) throw new Fail(TournErr.NOT_HOST);
            if (t.State(Now) != 0) throw new Fail(TournErr.STARTED);
            if (t.entries.Count < 2) throw new Fail(TournErr.TOO_FEW);
            TimeSpan play = t.end - t.start;
            t.start = Now;
            t.end = Now + play;
            t.close = t.end.AddDays(1);
            return null;
        }

        /// <summary>Players to invite: tab 1 those online now, tab 2 those linked to me by recommendation;
        /// entrants are left out.</summary>
        [Tcp]
        Obj get_utourn_recommend_list(Call c)
        {
            Tourn t = UserTourn(c, false);
            Account me = c.Acc;
            IEnumerable<Account> pick = c.Int("tab") == 2
                ? Accounts.Where(a => a.HasCharacter && (a.rcmd_seq == me.seq || me.rcmd_seq == a.seq))
                : LivePeers.Select(p => p.Acc).Distinct();
            return new Obj
            {
                ["active_list"] = pick.Where(a => a != me && t.Entry(a.seq) == null)
                    .Select(a => new Obj { ["user_seq"] = a.seq, ["nickname"] = a.nick, ["sex"] = a.sex, ["lvl"] = a.lvl, ["grade"] = a.grade, ["deco"] = Deco() }).ToList(),
            };
        }

        [Tcp]
        Obj set_utourn_reward(Call c)
        {
            Tourn t = UserTourn(c, false);
            GiveReward(t, c.Acc, TournErr.REWARD_NONE, TournErr.REWARD_TAKEN, TournErr.REWARD_EARLY);
            c.Acc.utourn_win++;
            c.Balance = true;
            return null;
        }
    
        // ---- tournament rankings ---------------------------------------------------------------

        /// <summary>UIHelper.RankTournament order: user_open (tournaments hosted), user_person (user
        /// tournaments won), gm_person (official points); no couples or families are kept here.</summary>
        static readonly string[] RankTypes = { "user_open", "user_person", "gm_person", "gm_couple", "gm_fam" };

        static int RankPoints(Account a, string type)
        {
            return type == "user_open" ? a.utourn_host : type == "user_person" ? a.utourn_win : type == "gm_person" ? a.tourn_pt : 0;
        }

        List<Account> Ranked(string type)
        {
            return Accounts.Where(a => a.HasCharacter && RankPoints(a, type) > 0).OrderByDescending(a => RankPoints(a, type)).ThenBy(a => a.seq).ToList();
        }

        Obj Ranker(Account a, string type, int rank)
        {
            Obj o = HostUser(a.seq);
            o["rank"] = rank;
            o["pt"] = RankPoints(a, type);
            o["user_seq"] = a.seq;
            return o;
        }

        [Tcp]
        Obj get_tourn_utourn_rank_top5(Call c)
        {
            string type = c.Need("rank_type");
            return new Obj
            {
                ["top5"] = Ranked(type).Take(5).Select(a => new Obj { ["pt"] = RankPoints(a, type), ["ranker_info"] = Profiles(new[] { a }, c.Acc) }).ToList(),
                ["reward_data"] = new object[0],
            };
        }

        /// <summary>My place in each ranking, in the page's tab order: UIHelper.RankTournament, or on the world
        /// server (the world page) UIHelper.RankWorldTournament, the gm_* ones.</summary>
        [Tcp]
        Obj get_my_tourn_utourn_rank(Call c)
        {
            return new Obj
            {
                ["my_rank"] = RankTypes.Skip(c.World ? 2 : 0).Select(type => new Obj
                {
                    ["rank_type"] = type, ["pt"] = RankPoints(c.Acc, type), ["rank"] = Ranked(type).IndexOf(c.Acc) + 1,
                }).ToList(),
            };
        }

        /// <summary>Ten rankers a page (page 1 first); couple and family lists stay empty.</summary>
        [Tcp]
        Obj get_tourn_utourn_rank_list(Call c)
        {
            string type = c.Need("rank_type");
            int page = Math.Max(1, c.Int("page"));
            List<Account> mine = Friends(c.Acc);
            List<Account> all = c.Str("filter") == "n" ? Ranked(type).Where(a => a == c.Acc || mine.Contains(a)).ToList() : Ranked(type);
            var rows = all.Skip((page - 1) * 10).Take(10).Select((a, i) => Ranker(a, type, (page - 1) * 10 + i + 1)).ToList();
            string key = type == "gm_couple" ? "ranking_c" : type == "gm_fam" ? "ranking_f" : "ranking";
            return new Obj { ["page"] = page, [key] = key == "ranking" ? rows : new List<Obj>() };
        }
    
        // ---- the world tournament --------------------------------------------------------------

        /// <summary>The official tournament is open for the lobby (hot time gm_tournament / wg_tournament):
        /// its matches run, or the player still has its reward to take.</summary>
        string GmOpen(Account a)
        {
            Tourn t = Gm;
            return t.State(Now) < 4 || t.Winner(Now) == t.Entry(a.seq) && t.Entry(a.seq) != null && !t.Entry(a.seq).rewarded ? "y" : "n";
        }

        /// <summary>Entering the world server (sent without a token). This stand-in is the world server
        /// too, on its own command port (WgTcpPort): the world tournament is the official one and its rankings are the gm_* ones. The
        /// character named by user_seq enters while the tournament is open.</summary>
        [Tcp(NoToken = true)]
        Obj wg_enter(Call c)
        {
            Account a = FindBySeq(c.Long("user_seq"));
            if (a == null || !a.HasCharacter) throw new Fail(Err.ACCOUNT_MISSING);
            if (GmOpen(a) != "y") throw new Fail(TournErr.GM_NONE);
            return null;
        }
    }
}
