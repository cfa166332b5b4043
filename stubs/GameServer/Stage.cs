// Stand-in for the game's servers: the single-player stages (story, score battle, event story). A ready
// command opens a play (its energy is spent then), the done command closes it and gives the rewards of
// the stage's row in the shipped game data.
using System;
using System.Collections.Generic;
using System.Linq;
using LitJson;

namespace GameServer
{
    /// <summary>One open or finished stage play.</summary>
    public sealed class StagePlay
    {
        public int seq;
        public string kind, mode, music, mission;   // kind: story, score, estory
        public int episode, stage, hero;
        public string state = "open";               // open, won, lost
    }

    /// <summary>The best result of one story stage.</summary>
    public sealed class StoryRecord
    {
        public int episode, stage, score, today_clear, rating;
        public string mode;
        public DateTime day;                        // the day today_clear counts
    }

    public sealed partial class Account
    {
        public int next_play = 1;
        public List<StagePlay> plays = new List<StagePlay>();
        public List<StoryRecord> story_records = new List<StoryRecord>();
        public int score_used, score_best;         // score-battle tries used on score_day, best score this week
        public int score_charges;                  // score-battle recharges bought on score_day
        public int score_week_num;                 // score battles finished in score_week
        public List<int> score_week_taken = new List<int>();   // weekly rewards (reward_no) taken in score_week
        public DateTime score_day, score_week;
        public List<StoryRecord> estory_records = new List<StoryRecord>();   // event-story stages won (score unused)
        public Dictionary<string, int> estory_bought = new Dictionary<string, int>();   // event store prod id -> times bought
        public Dictionary<string, DateTime> estory_rest = new Dictionary<string, DateTime>();   // hired helper seq -> end of its rest
        public int estory_resets;                  // helper rest resets bought on estory_reset_day
        public DateTime estory_reset_day;
        public string score_mode = "h";            // the score battle mode the page last showed (get_score_info)
    }

    public static class StageErr
    {
        public const int NOT_SCORE_BATTLE_TIME = 140401, DIFFRENT_MUSIC = 140402, NOT_AVAILABLE = 140405;
        public const int NOT_AVAILABLE_CHARGE = 140701, CHARGE_LIMITED = 140702, CHARGE_COUNT_DIFF = 140703, ALREADY_CHARGE_FULL = 140704, CHARGE_RB_LACK = 140705;
        public const int DIFFRENT_REWARD = 140403, NOT_PLAYED_SCORE_BATTLE = 140601;
        public const int FREEPASS_LACK = 40901;
        public const int ESTORY_RESET_LIMIT = 190603;   // ERROR_EVENTSTORY_16: the 1906xx codes taken as the helper reset's (the sixth event command)
        public const int SHORTAGE_RUBY = 11502, SHORTAGE_ENERGY = 40301, ALREADY_COMPLETE = 40401, RECORD_NOTFOUND = 40501, NOTFAIL = 40502;
    }

    public sealed partial class Server
    {
        /// <summary>Exp a level needs: the data table has no level list, so the stand-in's rule is 100 per level.</summary>
        public static int MaxExp(int lvl) { return 100 * lvl; }

        static int I(JsonData row, string key)
        {
            int v;
            return row != null && row.ContainsKey(key) && row[key] != null && int.TryParse(row[key].ToString(), out v) ? v : 0;
        }


        JsonData StoryRow(string mode, int episode, int stage)
        {
            return TableRows("storyList").FirstOrDefault(r => S(r, "storytype") == mode && I(r, "episode") == episode && I(r, "stage") == stage);
        }

        /// <summary>Spends the energy a stage costs (after the refill), or fails with the shortage code.</summary>
        void SpendEnergy(Account a, int cost)
        {
            RefillEnergy(a);
            if (a.energy < cost) throw new Fail(StageErr.SHORTAGE_ENERGY);
            a.energy -= cost;
        }

        StagePlay OpenPlay(Account a, StagePlay p)
        {
            p.seq = a.next_play++;
            a.plays.RemoveAll(x => x.state != "open" && x.kind == p.kind);
            a.plays.Add(p);
            return p;
        }

        StagePlay FindPlay(Call c, string kind)
        {
            int seq = c.Int("play_seq");
            return c.Acc.plays.FirstOrDefault(p => p.seq == seq && p.kind == kind) ?? throw new Fail(StageErr.RECORD_NOTFOUND);
        }

        static Obj Level(Account a) { return new Obj { ["lvl"] = a.lvl, ["exp"] = a.exp, ["max_exp"] = MaxExp(a.lvl), ["episode"] = 0, ["mode"] = "" }; }

        /// <summary>Adds exp, raising the level while it is full.</summary>
        static void GainExp(Account a, int exp)
        {
            a.exp += exp;
            while (a.exp >= MaxExp(a.lvl)) { a.exp -= MaxExp(a.lvl); a.lvl++; }
        }

        /// <summary>Another character as the helper lists show it (the user record without its keys).</summary>
        Obj HelperObj(Account x)
        {
            Obj o = UserObj(x);
            o.Remove("token");
            o.Remove("ka");
            return o;
        }

        IEnumerable<Account> Others(Account a) { return Accounts.Where(x => x.HasCharacter && x != a && Friendship(a, x) != "f").Take(20); }

        // ---- story -----------------------------------------------------------------------------

        /// <summary>The helpers the story begin page offers after the account's friends: the other characters but friends, filled up to the page's two
        /// with the data's NPC helpers npc001/npc002 (negative seq and the NPC's key as nickname, as the page takes them).</summary>
        [Tcp]
        Obj get_story_team_recommand(Call c)
        {
            List<Obj> list = Others(c.Acc).Select(HelperObj).ToList();
            for (int i = 1; list.Count < 2; i++) list.Add(NpcHelper(i));
            return new Obj { ["friend_list"] = list };
        }

        /// <summary>The data's NPC helper npc00i as the helper lists take one: negative seq, the NPC's key as nickname.</summary>
        Obj NpcHelper(int i)
        {
            return HelperObj(new Account { seq = -i, nick = "npc00" + i, sex = S(TableRows("npcList").First(r => S(r, "key") == "npc00" + i), "gender") });
        }

        [Tcp]
        Obj get_story_record_list(Call c)
        {
            var episodes = new HashSet<int>();
            if (c.Req.ContainsKey("episode") && c.Req["episode"] != null && c.Req["episode"].IsArray)
                for (int i = 0; i < c.Req["episode"].Count; i++) episodes.Add(int.Parse(c.Req["episode"][i].ToString()));
            int stage = c.Int("stage");
            string mode = c.Str("mode");
            var list = c.Acc.story_records.Where(r => (episodes.Count == 0 || episodes.Contains(r.episode)) && (stage == 0 || r.stage == stage)
                && (string.IsNullOrEmpty(mode) || r.mode == mode)).ToList();
            foreach (StoryRecord r in list) if (r.day != Now.Date) { r.day = Now.Date; r.today_clear = 0; }
            return new Obj { ["record_list"] = list.Select(r => new Obj { ["episode"] = r.episode, ["stage"] = r.stage, ["mode"] = r.mode,
                ["score"] = r.score, ["today_clear"] = r.today_clear, ["rating"] = r.rating }).ToList() };
        }

        /// <summary>Opens a story play: the stage's row gives its energy cost, the mission row its reward.</summary>
        [Tcp]
        Obj set_story_ready(Call c)
        {
            string mode = c.Need("mode");
            JsonData row = StoryRow(mode, c.Int("episode"), c.Int("stage")) ?? throw new Fail(StageErr.RECORD_NOTFOUND);
            JsonData mission = TableRows("storyMissionList").FirstOrDefault(r => S(r, "id") == c.Str("mission_id"));
            SpendEnergy(c.Acc, I(row, "energy"));
            StagePlay p = OpenPlay(c.Acc, new StagePlay { kind = "story", mode = mode, episode = I(row, "episode"), stage = I(row, "stage"), mission = c.Str("mission_id") });
            return new Obj { ["play_seq"] = p.seq, ["m_reward"] = mission != null ? S(mission, "reward_type") : "", ["m_reward_qty"] = mission != null ? I(mission, "reward_value") : 0 };
        }

        /// <summary>Closes a story play. Reaching resultscore1 wins: the row's exp and den, the mission
        /// reward when its mission was done, and the record (best score, stars by resultscore1..3).</summary>
        [Tcp]
        Obj set_story_done(Call c)
        {
            Account a = c.Acc;
            StagePlay p = FindPlay(c, "story");
            if (p.state != "open") throw new Fail(StageErr.ALREADY_COMPLETE);
            JsonData row = StoryRow(p.mode, p.episode, p.stage);
            int score = c.Int("score");
            Obj before = Level(a);
            bool won = score >= I(row, "resultscore1");
            p.state = won ? "won" : "lost";
            int exp = 0, den = 0;
            var missionReward = new List<Obj>();
            if (won)
            {
                exp = I(row, "exp");
                den = I(row, "den");
                GainExp(a, exp);
                Grant(a, "money", "dn", den);
                Did(a, "story_win");
                AddRankPt(a, "sp", score);
                JsonData mission = TableRows("storyMissionList").FirstOrDefault(r => S(r, "id") == p.mission);
                if (mission != null && c.Str("mission_success") == "y")
                {
                    Grant(a, "money", S(mission, "reward_type"), I(mission, "reward_value"));
                    missionReward.Add(new Obj { ["type"] = S(mission, "reward_type"), ["id"] = S(mission, "reward_type"), ["qty_days"] = I(mission, "reward_value") });
                }
                StoryRecord rec = a.story_records.FirstOrDefault(r => r.episode == p.episode && r.stage == p.stage && r.mode == p.mode);
                if (rec == null) a.story_records.Add(rec = new StoryRecord { episode = p.episode, stage = p.stage, mode = p.mode, day = Now.Date });
                if (rec.day != Now.Date) { rec.day = Now.Date; rec.today_clear = 0; }
                rec.today_clear++;
                rec.score = Math.Max(rec.score, score);
                rec.rating = Math.Max(rec.rating, new[] { "resultscore1", "resultscore2", "resultscore3" }.Count(k => score >= I(row, k)));
            }
            return new Obj
            {
                ["buff"] = new Obj(), ["plus_reward"] = new Obj(), ["ex_reward"] = new object[0], ["mission_reward"] = missionReward,
                ["base_reward"] = new Obj { ["exp"] = exp, ["den"] = den }, ["before"] = before, ["after"] = Level(a),
            };
        }

        /// <summary>Replays a lost story play, spending the stage's energy again.</summary>
        [Tcp]
        Obj set_story_retry(Call c)
        {
            StagePlay p = FindPlay(c, "story");
            if (p.state != "lost") throw new Fail(StageErr.NOTFAIL);
            SpendEnergy(c.Acc, I(StoryRow(p.mode, p.episode, p.stage), "energy"));
            p.state = "open";
            return null;
        }

        /// <summary>Clears a three-star stage cnt times with clear tickets (ts): each run spends a ticket and
        /// the stage's energy and gives its exp and den; the runs stop when the energy runs out.</summary>
        [Tcp]
        Obj set_story_immediately(Call c)
        {
            Account a = c.Acc;
            string mode = c.Need("mode");
            JsonData row = StoryRow(mode, c.Int("episode"), c.Int("stage")) ?? throw new Fail(StageErr.RECORD_NOTFOUND);
            StoryRecord rec = a.story_records.FirstOrDefault(r => r.episode == I(row, "episode") && r.stage == I(row, "stage") && r.mode == mode);
            if (rec == null || rec.rating < 3) throw new Fail(StageErr.RECORD_NOTFOUND);
            int cnt = c.Int("cnt");
            if (cnt <= 0 || Money(a, "ts") < cnt) throw new Fail(StageErr.FREEPASS_LACK);
            RefillEnergy(a);
            var runs = new List<Obj>();
            for (int i = 0; i < cnt && a.energy >= I(row, "energy"); i++)
            {
                SpendEnergy(a, I(row, "energy"));
                a.money["ts"] = Money(a, "ts") - 1;
                Obj before = Level(a);
                GainExp(a, I(row, "exp"));
                Grant(a, "money", "dn", I(row, "den"));
                if (rec.day != Now.Date) { rec.day = Now.Date; rec.today_clear = 0; }
                rec.today_clear++;
                runs.Add(new Obj { ["base_reward"] = new Obj { ["exp"] = I(row, "exp"), ["den"] = I(row, "den") }, ["ex_reward"] = new object[0],
                    ["before"] = before, ["after"] = Level(a) });
            }
            return new Obj { ["buff"] = new Obj(), ["plusReward"] = new Obj(), ["story_histories"] = runs };
        }

        /// <summary>Clears several three-star stages of one episode with clear tickets (stage_cnt: stage, cnt), each run
        /// as set_story_immediately's; the tickets and energy of all runs are checked first.</summary>
        [Tcp]
        Obj set_story_immediately_bulk(Call c)
        {
            Account a = c.Acc;
            string mode = c.Need("mode");
            var runs = new List<KeyValuePair<StoryRecord, JsonData>>();
            JsonData list = c.Req.ContainsKey("stage_cnt") ? c.Req["stage_cnt"] : null;
            for (int i = 0; list != null && list.IsArray && i < list.Count; i++)
            {
                JsonData row = StoryRow(mode, c.Int("episode"), I(list[i], "stage")) ?? throw new Fail(StageErr.RECORD_NOTFOUND);
                StoryRecord rec = a.story_records.FirstOrDefault(r => r.episode == I(row, "episode") && r.stage == I(row, "stage") && r.mode == mode);
                if (rec == null || rec.rating < 3) throw new Fail(StageErr.RECORD_NOTFOUND);
                for (int n = 0; n < I(list[i], "cnt"); n++) runs.Add(new KeyValuePair<StoryRecord, JsonData>(rec, row));
            }
            if (runs.Count == 0 || Money(a, "ts") < runs.Count) throw new Fail(StageErr.FREEPASS_LACK);
            RefillEnergy(a);
            if (a.energy < runs.Sum(r => I(r.Value, "energy"))) throw new Fail(StageErr.SHORTAGE_ENERGY);
            Obj before = Level(a);
            int exp = 0, den = 0;
            foreach (var run in runs)
            {
                SpendEnergy(a, I(run.Value, "energy"));
                a.money["ts"] = Money(a, "ts") - 1;
                exp += I(run.Value, "exp");
                den += I(run.Value, "den");
                if (run.Key.day != Now.Date) { run.Key.day = Now.Date; run.Key.today_clear = 0; }
                run.Key.today_clear++;
            }
            GainExp(a, exp);
            Grant(a, "money", "dn", den);
            return new Obj { ["plus_energy"] = 0, ["buff"] = new Obj(), ["base_reward"] = new Obj { ["exp"] = exp, ["den"] = den },
                ["plus_reward"] = new Obj(), ["ex_reward"] = new object[0], ["before"] = before, ["after"] = Level(a) };
        }

        // ---- score battle ----------------------------------------------------------------------

        /// <summary>Daily tries: the data table has no row for them, so the stand-in gives 3 a day.</summary>
        public const int ScoreBattleTries = 3;

        /// <summary>Today's battle: the scoreBattleList rows take turns by day.</summary>
        JsonData TodayScoreRow()
        {
            var rows = TableRows("scoreBattleList").ToList();
            return rows.Count == 0 ? null : rows[Now.DayOfYear % rows.Count];
        }

        int ScoreTriesLeft(Account a)
        {
            if (a.score_day != Now.Date) { a.score_day = Now.Date; a.score_used = 0; a.score_charges = 0; }
            return ScoreBattleTries - a.score_used;
        }

        DateTime WeekStart { get { return Now.Date.AddDays(-(((int)Now.DayOfWeek + 6) % 7)); } }
        int SecondsToMidnight { get { return (int)(Now.Date.AddDays(1) - Now).TotalSeconds; } }

        [Tcp] Obj get_score_valid_check(Call c) { return new Obj { ["flag"] = TodayScoreRow() != null ? 1 : 0, ["remain_sec"] = SecondsToMidnight }; }

        [Tcp] Obj get_score_cnt(Call c) { return new Obj { ["remain_cnt"] = ScoreTriesLeft(c.Acc), ["remain_sec"] = SecondsToMidnight }; }

        /// <summary>Today's music and the week's top scorers (the client shows the first as the rival).</summary>
        [Tcp]
        Obj get_score_info(Call c)
        {
            c.Acc.score_mode = c.Str("mode");
            JsonData row = TodayScoreRow();
            var rankers = Accounts.Where(x => x.HasCharacter && x.score_week == WeekStart && x.score_best > 0).OrderByDescending(x => x.score_best).Take(10)
                .Select(x => new Obj { ["user_seq"] = x.seq, ["nickname"] = x.nick, ["sex"] = x.sex, ["lvl"] = x.lvl, ["score"] = x.score_best, ["costume"] = x.wearing, ["deco"] = Deco(x) }).ToList();
            return new Obj { ["ranker"] = rankers, ["grade_yn"] = row != null && I(row, "grade") > 0 ? "y" : "n", ["played"] = row != null ? S(row, "music") : "", ["gem"] = "n" };
        }

        /// <summary>Recharges of the day's tries: at most 10 a day (the client's own figure), 10 rubies each (the data
        /// has no price row for them).</summary>
        public const int ScoreCharges = 10, ScoreChargePrice = 10;

        [Tcp]
        Obj get_score_charge(Call c)
        {
            ScoreTriesLeft(c.Acc);
            return new Obj { ["charge_cnt"] = ScoreCharges - c.Acc.score_charges, ["price"] = ScoreChargePrice };
        }

        /// <summary>A recharge fills the day's tries again; the count sent is the one the client was shown.</summary>
        [Tcp]
        Obj set_score_charge(Call c)
        {
            Account a = c.Acc;
            if (TodayScoreRow() == null) throw new Fail(StageErr.NOT_AVAILABLE_CHARGE);
            if (ScoreTriesLeft(a) == ScoreBattleTries) throw new Fail(StageErr.ALREADY_CHARGE_FULL);
            if (a.score_charges >= ScoreCharges) throw new Fail(StageErr.CHARGE_LIMITED);
            if (c.Int("charge_cnt") != ScoreCharges - a.score_charges) throw new Fail(StageErr.CHARGE_COUNT_DIFF);
            if (Money(a, "rb") < ScoreChargePrice) throw new Fail(StageErr.CHARGE_RB_LACK);
            a.money["rb"] = Money(a, "rb") - ScoreChargePrice;
            a.score_charges++;
            a.score_used = 0;
            return new Obj();
        }

        void ScoreWeek(Account a)
        {
            if (a.score_week != WeekStart) { a.score_week = WeekStart; a.score_best = 0; a.score_week_num = 0; a.score_week_taken.Clear(); }
        }

        /// <summary>The weekly rewards (server-only scoreWeekRewardList rows): each row's reward_num battles finished this week
        /// reach it (every mode counts: a battle's ready and done carry no mode); each is taken once a week.</summary>
        [Tcp]
        Obj get_score_week_reward(Call c)
        {
            Account a = c.Acc;
            ScoreWeek(a);
            return new Obj { ["curr_num"] = a.score_week_num, ["reward_status"] = TableRows("scoreWeekRewardList").Select(r => new Obj {
                ["reward_no"] = I(r, "reward_no"), ["reward_num"] = I(r, "reward_num"), ["reward_type"] = S(r, "reward_type"), ["reward_id"] = S(r, "reward_id"),
                ["reward_qty"] = I(r, "reward_qty"), ["success"] = a.score_week_num >= I(r, "reward_num") ? "y" : "n",
                ["complete"] = a.score_week_taken.Contains(I(r, "reward_no")) ? "y" : "n" }).ToList() };
        }

        [Tcp]
        Obj set_score_week_reward(Call c)
        {
            Account a = c.Acc;
            ScoreWeek(a);
            JsonData row = TableRows("scoreWeekRewardList").FirstOrDefault(r => I(r, "reward_no") == c.Int("reward_no"));
            if (row == null || a.score_week_taken.Contains(I(row, "reward_no"))) throw new Fail(StageErr.DIFFRENT_REWARD);
            if (a.score_week_num < I(row, "reward_num")) throw new Fail(StageErr.NOT_PLAYED_SCORE_BATTLE);
            a.score_week_taken.Add(I(row, "reward_no"));
            return GrantRow(a, row);
        }

        /// <summary>Rows of a ranking page: the stand-in's constant (the client pages until a page comes back empty).</summary>
        public const int ScoreRankPage = 10;

        /// <summary>The week's score ranking (best score of the week): flag 1 all, 3 friends and me, 2 mine; page 0
        /// is the page holding my row, pages from 1 run from the top.</summary>
        [Tcp]
        Obj get_score_list(Call c)
        {
            var ranked = Accounts.Where(x => x.HasCharacter && x.score_week == WeekStart && x.score_best > 0)
                .Where(x => c.Str("flag") != "3" || x == c.Acc || Friends(c.Acc).Contains(x)).OrderByDescending(x => x.score_best).ToList();
            int page = c.Int("page");
            if (page == 0) page = ranked.IndexOf(c.Acc) / ScoreRankPage + 1;
            var list = ranked.Select((x, i) => new Obj { ["rank"] = i + 1, ["user_seq"] = x.seq, ["nickname"] = x.nick, ["sex"] = x.sex, ["lvl"] = x.lvl, ["score"] = x.score_best })
                .Skip((page - 1) * ScoreRankPage).Take(c.Str("flag") == "1" ? Math.Max(0, ScoreRankPage - (page - 1) * ScoreRankPage) : ScoreRankPage).ToList();
            return new Obj { ["page"] = page, ["list"] = list };
        }

        /// <summary>Tries a battle costs, as the page shows it (MainUIScoreBattle.GetScoreBattle_PayCount, the client's
        /// figures): hard 3; normal 1 below grade 60, 2 below 140, else 3; easy 1 below 20, 2 below 60, else 3.</summary>
        public const int ScoreHardPay = 3, ScoreNormalPay1 = 60, ScoreNormalPay2 = 140, ScoreEasyPay1 = 20, ScoreEasyPay2 = 60;

        static int ScorePay(Account a)
        {
            if (a.score_mode == "n") return a.grade < ScoreNormalPay1 ? 1 : a.grade < ScoreNormalPay2 ? 2 : 3;
            if (a.score_mode == "e") return a.grade < ScoreEasyPay1 ? 1 : a.grade < ScoreEasyPay2 ? 2 : 3;
            return ScoreHardPay;
        }

        /// <summary>Starts today's battle: the tries of the mode the page shows are spent (the request carries no
        /// mode) and a boss (hero 0..3) drawn.</summary>
        [Tcp]
        Obj set_score_ready(Call c)
        {
            JsonData row = TodayScoreRow() ?? throw new Fail(StageErr.NOT_SCORE_BATTLE_TIME);
            if (c.Str("played") != S(row, "music")) throw new Fail(StageErr.DIFFRENT_MUSIC);
            if (ScoreTriesLeft(c.Acc) < ScorePay(c.Acc)) throw new Fail(StageErr.NOT_AVAILABLE);
            c.Acc.score_used += ScorePay(c.Acc);
            StagePlay p = OpenPlay(c.Acc, new StagePlay { kind = "score", music = S(row, "music"), hero = new Random().Next(4) });
            return new Obj { ["play_seq"] = p.seq, ["hero"] = p.hero };
        }

        /// <summary>Ends a battle: each resultscore step reached gives that step's drop_den (the highest
        /// reached is paid) and the gem of drop_num; the week's best score is kept for the ranking.</summary>
        [Tcp]
        Obj set_score_done(Call c)
        {
            Account a = c.Acc;
            StagePlay p = FindPlay(c, "score");
            if (p.state != "open") throw new Fail(StageErr.ALREADY_COMPLETE);
            JsonData row = TableRows("scoreBattleList").FirstOrDefault(r => S(r, "music") == p.music);
            int score = c.Int("score");
            p.state = "won";
            Obj before = Level(a);
            int[] steps = S(row, "resultscore").Split(',').Select(int.Parse).ToArray();
            int reached = steps.Count(x => score >= x);
            int den = 0;
            var obtain = new List<Obj>();
            if (reached > 0)
            {
                den = int.Parse(S(row, "drop_den").Split(',')[reached - 1]);
                Grant(a, "money", "dn", den);
                string gem = S(row, "drop_num").Split(',')[reached - 1];
                if (gem != "")
                {
                    Grant(a, "gem", gem, 1);
                    obtain.Add(new Obj { ["type"] = "gem", ["id"] = gem, ["qty_days"] = 0 });
                }
            }
            ScoreWeek(a);
            a.score_best = Math.Max(a.score_best, score);
            a.score_week_num++;
            return new Obj { ["before"] = before, ["after"] = Level(a), ["base_reward"] = new Obj { ["exp"] = 0, ["den"] = den },
                ["plus_reward"] = new Obj { ["exp"] = 0, ["den"] = 0 }, ["obtain_list"] = obtain };
        }

        // ---- event story -----------------------------------------------------------------------

        /// <summary>Every stage of one event episode in the data, won ("y") or not yet ("n"): the page opens a difficulty
        /// only when each record of the one below is won (the lock is the client's; ready checks none); today_clear
        /// counts today's wins.</summary>
        [Tcp]
        Obj get_estory_records(Call c)
        {
            int episode = c.Int("episode");
            var list = c.Acc.estory_records.Where(r => episode == 0 || r.episode == episode).ToList();
            foreach (StoryRecord r in list) if (r.day != Now.Date) { r.day = Now.Date; r.today_clear = 0; }
            var stages = TableRows("eventStoryList").Where(r => I(r, "boss") == 1 && (episode == 0 || I(r, "episode") == episode))
                .Select(r => new { episode = I(r, "episode"), stage = I(r, "stage"), mode = S(r, "mode") }).Distinct();
            return new Obj { ["remain_sec"] = SecondsToMidnight, ["record_list"] = stages.Select(t =>
            {
                StoryRecord rec = list.FirstOrDefault(r => r.episode == t.episode && r.stage == t.stage && r.mode == t.mode);
                return new Obj { ["episode"] = t.episode, ["stage"] = t.stage, ["today_clear"] = rec?.today_clear ?? 0, ["mode"] = t.mode, ["win"] = rec != null ? "y" : "n" };
            }).ToList() };
        }

        /// <summary>A hired helper rests this long (seconds) after the round it is hired for (the data has no figure);
        /// its rest can be reset for rubies at most EstoryResetsPerDay times a day.</summary>
        public const int EstoryHelperRestSec = 3600, EstoryResetsPerDay = 3;

        int EstoryResetsToday(Account a)
        {
            if (a.estory_reset_day != Now.Date) { a.estory_reset_day = Now.Date; a.estory_resets = 0; }
            return a.estory_resets;
        }

        long EstoryRestSec(Account a, object seq)
        {
            DateTime end;
            return a.estory_rest.TryGetValue(seq.ToString(), out end) && end > Now ? (long)Math.Ceiling((end - Now).TotalSeconds) : 0;
        }

        /// <summary>The helpers the event ready page offers, each with the seconds it still rests, and today's resets.</summary>
        [Tcp]
        Obj get_estory_friends(Call c)
        {
            // Friends, then the NPC helpers npc001/npc002 (the page names any other helper by the object texts).
            return new Obj { ["friend_list"] = Friends(c.Acc).Select(x => Profile(x, c.Acc)).Concat(new[] { NpcHelper(1), NpcHelper(2) })
                .Select(o => { o["estory_hire_sec"] = EstoryRestSec(c.Acc, o["user_seq"]); return o; }).ToList(),
                ["clear_hire_cnt"] = EstoryResetsToday(c.Acc), ["max_clear_hire_cnt"] = EstoryResetsPerDay };
        }

        /// <summary>The COOLDOWN tab's reset: the price the page sent (100 rubies a resting helper, the client's figure)
        /// makes every helper free again; too few rubies or no reset left today is refused.</summary>
        [Tcp]
        Obj set_estory_friends_reset(Call c)
        {
            Account a = c.Acc;
            int price = c.Int("price_r");
            if (EstoryResetsToday(a) >= EstoryResetsPerDay) throw new Fail(StageErr.ESTORY_RESET_LIMIT);
            if (Money(a, "rb") < price) throw new Fail(StageErr.SHORTAGE_RUBY);
            a.money["rb"] = Money(a, "rb") - price;
            a.estory_rest.Clear();
            a.estory_resets++;
            return null;
        }

        JsonData EventRow(int episode, int stage, string mode)
        {
            return TableRows("eventStoryList").FirstOrDefault(r => I(r, "episode") == episode && I(r, "stage") == stage && S(r, "mode") == mode);
        }

        /// <summary>Opens an event-story play: the row's energy is spent; the two rival heroes are drawn.</summary>
        [Tcp]
        Obj set_estory_ready(Call c)
        {
            JsonData row = EventRow(c.Int("episode"), c.Int("stage"), c.Str("mode")) ?? throw new Fail(StageErr.RECORD_NOTFOUND);
            SpendEnergy(c.Acc, I(row, "energy"));
            foreach (string key in new[] { "friend_seq1", "friend_seq2" }) c.Acc.estory_rest[c.Str(key)] = Now.AddSeconds(EstoryHelperRestSec);
            var rnd = new Random();
            StagePlay p = OpenPlay(c.Acc, new StagePlay { kind = "estory", mode = S(row, "mode"), episode = I(row, "episode"), stage = I(row, "stage"),
                music = c.Str("played"), hero = rnd.Next(3) });
            return new Obj { ["play_seq"] = p.seq, ["hero1"] = p.hero, ["hero2"] = (p.hero + 1 + rnd.Next(2)) % 3 };
        }

        /// <summary>Medals (da/ds) paid for each id of a row's drop, on every win (the data has no quantity column).</summary>
        public const int EstoryMedalDrop = 10;

        /// <summary>Ends an event-story play: played to the end with the team's round points at least the NPCs' (and
        /// above 0, the client's EventStoryUI.GetWin) wins the row's exp and den, and EstoryMedalDrop of each medal in its drop.</summary>
        [Tcp]
        Obj set_estory_done(Call c)
        {
            Account a = c.Acc;
            StagePlay p = FindPlay(c, "estory");
            if (p.state != "open") throw new Fail(StageErr.ALREADY_COMPLETE);
            JsonData row = EventRow(p.episode, p.stage, p.mode);
            Func<string, int> sum = k => c.Int(k + "1_s") + c.Int(k + "2_s") + c.Int(k + "3_s");
            bool won = c.Str("is_done") == "y" && sum("user") >= sum("npc") && sum("user") > 0;
            p.state = won ? "won" : "lost";
            Obj before = Level(a);
            int exp = won ? I(row, "exp") : 0, den = won ? I(row, "den") : 0;
            GainExp(a, exp);
            Grant(a, "money", "dn", den);
            if (won)
            {
                StoryRecord rec = a.estory_records.FirstOrDefault(r => r.episode == p.episode && r.stage == p.stage && r.mode == p.mode);
                if (rec == null) a.estory_records.Add(rec = new StoryRecord { episode = p.episode, stage = p.stage, mode = p.mode, day = Now.Date });
                if (rec.day != Now.Date) { rec.day = Now.Date; rec.today_clear = 0; }
                rec.today_clear++;
            }
            var drop = won ? S(row, "drop").Split(',').Select(x => x.Trim()).Where(x => x != "").ToList() : new List<string>();
            foreach (string id in drop) Grant(a, "medal", id, EstoryMedalDrop);
            return new Obj { ["buff"] = new Obj(), ["plus_reward"] = new Obj(), ["reward"] = drop.Select(id => new Obj { ["type"] = "medal", ["id"] = id, ["qty_days"] = EstoryMedalDrop }).ToList(),
                ["base_reward"] = new Obj { ["exp"] = exp, ["den"] = den }, ["before"] = before, ["after"] = Level(a) };
        }

        [Tcp]
        Obj set_estory_retry(Call c)
        {
            StagePlay p = FindPlay(c, "estory");
            if (p.state != "lost") throw new Fail(StageErr.NOTFAIL);
            SpendEnergy(c.Acc, I(EventRow(p.episode, p.stage, p.mode), "energy"));
            p.state = "open";
            return null;
        }

        // ---- event story store: the server-only estoryStoreList rows of the episode, stock_max per character when stock_cond is set ----

        int EstoryBought(Account a, string id) { int n; return a.estory_bought.TryGetValue(id, out n) ? n : 0; }

        [Tcp]
        Obj get_estory_store_list(Call c)
        {
            return new Obj { ["prod_list"] = TableRows("estoryStoreList").Where(r => I(r, "episode") == c.Int("episode")).Select(r => new Obj
            {
                ["prod_id"] = S(r, "prod_id"), ["stock_type"] = S(r, "stock_type"), ["stock_id"] = S(r, "stock_id"), ["monetary"] = S(r, "monetary"),
                ["stock_qty"] = I(r, "stock_qty"), ["stock_cond"] = I(r, "stock_cond"), ["stock_max"] = I(r, "stock_max"), ["price"] = I(r, "price"),
                ["cond_buy_cnt"] = EstoryBought(c.Acc, S(r, "prod_id")),
            }).ToList() };
        }

        /// <summary>Buys a row: its price in its monetary (da or ds) for stock_qty of the stock.</summary>
        [Tcp]
        Obj set_estory_store_purchase(Call c)
        {
            Account a = c.Acc;
            string id = c.Need("prod_id");
            JsonData row = TableRows("estoryStoreList").FirstOrDefault(r => S(r, "prod_id") == id && I(r, "episode") == c.Int("episode")) ?? throw new Fail(StoreErr.CUBE_SHOP_NOT_FIND);
            if (I(row, "stock_cond") != 0 && EstoryBought(a, id) >= I(row, "stock_max")) throw new Fail(StoreErr.CUBE_SHOP_COUNT_EXCESS);
            string pay = S(row, "monetary");
            if (Money(a, pay) < I(row, "price")) throw new Fail(StoreErr.GOODS_SHORTAGE);
            a.money[pay] = Money(a, pay) - I(row, "price");
            a.estory_bought[id] = EstoryBought(a, id) + 1;
            Grant(a, S(row, "stock_type"), S(row, "stock_id"), I(row, "stock_qty"));
            return null;
        }
    }
}
