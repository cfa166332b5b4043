// Stand-in for the game's servers: quests. A permanent quest is a row group of the data's questRewardList
// (one row per step arch_no, the step's target); the account keeps the last step it was rewarded for.
// A period quest is a server-only questDurList row; the account keeps the period it was last rewarded in.
using System;
using System.Collections.Generic;
using System.Linq;
using LitJson;

namespace GameServer
{
    public sealed partial class Account
    {
        public Dictionary<string, int> quest_done = new Dictionary<string, int>();   // quest id → last rewarded step
        public Dictionary<string, long> quest_count = new Dictionary<string, long>(); // progress the other contents count
    }

    public sealed partial class Server
    {
        public const int ACHIEVEMENT_SHORTFALL = 50401, ACHIEVEMENT_ALREADY_GET = 50402;

        /// <summary>Progress of a quest: gr01 is the level reached, sr01 the stars of the story's normal mode
        /// (as its star rewards count them), bw01 the hall matches won, fr01 the friends; others count what the contents add up.</summary>
        long QuestProgress(Account a, string id)
        {
            long n;
            return id == "gr01" ? a.lvl : id == "sr01" ? Stars(a, "n") : id == "bw01" ? MissionCount(a, "hall_win") : id == "fr01" ? Friends(a).Count
                : a.quest_count.TryGetValue(id, out n) ? n : 0;
        }

        /// <summary>The steps of each permanent quest (ids start with the category letter s, b, g or f).</summary>
        Dictionary<string, List<JsonData>> QuestSteps()
        {
            return TableRows("questRewardList").Where(r => "sbgf".IndexOf(r["arch_id"].ToString()[0]) >= 0)
                .GroupBy(r => r["arch_id"].ToString())
                .ToDictionary(g => g.Key, g => g.OrderBy(r => (int)r["arch_no"]).ToList());
        }

        /// <summary>The status of one quest: its next step (or the last one, completed).</summary>
        Obj QuestStatus(Account a, string id, List<JsonData> steps)
        {
            int done;
            a.quest_done.TryGetValue(id, out done);
            JsonData next = steps.FirstOrDefault(r => (int)r["arch_no"] > done);
            int step = (int)(next ?? steps.Last())["arch_no"];
            long progress = QuestProgress(a, id);
            return new Obj { ["achiev_id"] = id, ["achiev_no"] = step, ["to_num"] = step, ["achiev_num"] = progress,
                ["success"] = next == null || progress >= step ? "y" : "n", ["complete"] = next == null ? "y" : "n" };
        }

        /// <summary>Permanent quests, all or those of one id / category (cond1: story, battle, grow, friend).</summary>
        [Tcp]
        Obj get_achiev_status(Call c)
        {
            string id = c.Str("achiev_id"), cond = c.Str("cond1");
            return new Obj { ["achiev_status"] = QuestSteps()
                .Where(q => (string.IsNullOrEmpty(id) || q.Key == id) && (string.IsNullOrEmpty(cond) || q.Key[0] == cond[0]))
                .Select(q => QuestStatus(c.Acc, q.Key, q.Value)).ToList() };
        }

        /// <summary>Rewards step achiev_no of a quest once its target is reached, with that step's data row.</summary>
        [Tcp]
        Obj set_achiev_complete(Call c)
        {
            string id = c.Need("achiev_id");
            int no = c.Int("achiev_no"), done;
            List<JsonData> steps;
            if (!QuestSteps().TryGetValue(id, out steps) || !steps.Any(r => (int)r["arch_no"] == no)) throw new Fail(Err.FIELD_MISSING);
            c.Acc.quest_done.TryGetValue(id, out done);
            if (no <= done) throw new Fail(ACHIEVEMENT_ALREADY_GET);
            if (steps.Any(r => (int)r["arch_no"] > done && (int)r["arch_no"] < no) || QuestProgress(c.Acc, id) < no)
                throw new Fail(ACHIEVEMENT_SHORTFALL);
            JsonData row = steps.First(r => (int)r["arch_no"] == no);
            Grant(c.Acc, row["rewar_type"].ToString(), row["reward_id"].ToString(), (int)row["reward_qty"]);
            c.Acc.quest_done[id] = no;
            return new Obj { ["obtain"] = new[] { new Obj { ["type"] = row["rewar_type"].ToString(), ["id"] = row["reward_id"].ToString(),
                ["qty_days"] = (int)row["reward_qty"] } } };
        }

        public const int ACHIEVEMENT_TERM_SHORTFALL = 50501, ACHIEVEMENT_TERM_ALREADY_GET = 50502;

        /// <summary>The period a quest of dur d (day), w (week from Monday) or m (month) is in now, as a number.</summary>
        int PeriodNo(string dur) { return dur == "d" ? (Now.Date - DateTime.MinValue).Days : dur == "w" ? (WeekStart - DateTime.MinValue).Days / 7 : Now.Year * 12 + Now.Month; }

        /// <summary>What a period quest counts (its row's count): story stages cleared today, the best
        /// score-battle score this week.</summary>
        long DurProgress(Account a, string count)
        {
            if (count == "story_clear") return a.story_records.Where(r => r.day == Now.Date).Sum(r => r.today_clear);
            if (count == "score_best") return a.score_week == WeekStart ? a.score_best : 0;
            return 0;
        }

        /// <summary>A period quest (a server-only questDurList row: achiev_id, dur, to_num, count), rewarded
        /// once per period; complete while quest_done holds this period's number.</summary>
        Obj DurStatus(Account a, JsonData r)
        {
            string id = S(r, "achiev_id");
            long num = DurProgress(a, S(r, "count"));
            int done;
            bool complete = a.quest_done.TryGetValue(id, out done) && done == PeriodNo(S(r, "dur"));
            return new Obj { ["achiev_id"] = id, ["dur"] = S(r, "dur"), ["to_num"] = N(r, "to_num"), ["achiev_num"] = num,
                ["success"] = num >= N(r, "to_num") ? "y" : "n", ["complete"] = complete ? "y" : "n" };
        }

        /// <summary>Period quests, all or those of one id / dur (cond1 or dur: d, w, m).</summary>
        [Tcp]
        Obj get_achiev_dur_status(Call c)
        {
            string id = c.Str("achiev_id"), dur = string.IsNullOrEmpty(c.Str("cond1")) ? c.Str("dur") : c.Str("cond1");
            return new Obj { ["achiev_dur_status"] = TableRows("questDurList")
                .Where(r => (string.IsNullOrEmpty(id) || S(r, "achiev_id") == id) && (string.IsNullOrEmpty(dur) || S(r, "dur") == dur))
                .Select(r => DurStatus(c.Acc, r)).ToList() };
        }

        /// <summary>Rewards a period quest reached in this period with its questRewardList row of arch_no 1.</summary>
        [Tcp]
        Obj set_achiev_dur_complete(Call c)
        {
            string id = c.Need("achiev_id");
            JsonData quest = TableRows("questDurList").FirstOrDefault(r => S(r, "achiev_id") == id) ?? throw new Fail(Err.FIELD_MISSING);
            JsonData row = TableRows("questRewardList").FirstOrDefault(r => S(r, "arch_id") == id && N(r, "arch_no") == 1) ?? throw new Fail(Err.FIELD_MISSING);
            Obj status = DurStatus(c.Acc, quest);
            if ((string)status["complete"] == "y") throw new Fail(ACHIEVEMENT_TERM_ALREADY_GET);
            if ((string)status["success"] != "y") throw new Fail(ACHIEVEMENT_TERM_SHORTFALL);
            Grant(c.Acc, S(row, "rewar_type"), S(row, "reward_id"), N(row, "reward_qty"));
            c.Acc.quest_done[id] = PeriodNo(S(quest, "dur"));
            return new Obj { ["obtain"] = new[] { new Obj { ["type"] = S(row, "rewar_type"), ["id"] = S(row, "reward_id"), ["qty_days"] = N(row, "reward_qty") } } };
        }

        /// <summary>Period quests ready to be rewarded.</summary>
        List<Obj> DurReady(Account a)
        {
            return TableRows("questDurList").Select(r => DurStatus(a, r)).Where(s => (string)s["success"] == "y" && (string)s["complete"] == "n").ToList();
        }

        /// <summary>Finished quests the lobby announces: the permanent steps ready to be rewarded.</summary>
        [Tcp]
        Obj get_achiev_success(Call c)
        {
            return new Obj { ["achiev_dur_success"] = DurReady(c.Acc).Select(s => new Obj { ["achiev_id"] = s["achiev_id"], ["dur"] = s["dur"] }).ToList(),
                ["achiev_success"] = QuestSteps()
                .Select(q => QuestStatus(c.Acc, q.Key, q.Value)).Where(s => (string)s["success"] == "y" && (string)s["complete"] == "n")
                .Select(s => new Obj { ["achiev_id"] = s["achiev_id"], ["achiev_no"] = s["achiev_no"] }).ToList() };
        }
    }
}
