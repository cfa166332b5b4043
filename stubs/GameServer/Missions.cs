// Stand-in for the game's servers: missions (jobs_main §4). The BM weekly missions are the rows of the
// data's bmQuestList, the event missions those of missionEventList (rows "clear" are the clear-count
// rewards), the couple missions those of coupleMissionList. The data has no target column: as with the
// permanent quests, a row's mission_no is its target.
using System;
using System.Collections.Generic;
using System.Linq;
using LitJson;

namespace GameServer
{
    public sealed partial class Account
    {
        public Dictionary<string, long> mission_count = new Dictionary<string, long>(); // "bm/id", "group/id": what the contents add up
        public List<string> mission_done = new List<string>();                          // "bm/id/no", "group/id/no", "group/clear/n"
    }

    public sealed partial class Server
    {
        public const int BM_MISSION_SHORTFALL = 50801, BM_MISSION_ALREADY_GET = 50802, MISSIONEVENT_NOTFOUND = 51101;

        long MissionCount(Account a, string key) { long n; return a.mission_count.TryGetValue(key, out n) ? n : 0; }

        /// <summary>Counts one thing the player did, named as the mission rows name it (story_win: a story stage won,
        /// gift_get: a gift collected), for the guide quests, the BM missions and each event or couple group that
        /// has a row for it; given what was reached (mission_txt_1: a combo), keeps the best instead.</summary>
        public void Did(Account a, string what, long reached = -1)
        {
            var keys = new List<string> { what, "bm/" + what };
            keys.AddRange(TableRows("missionEventList").Concat(TableRows("coupleMissionList")).Where(r => S(r, "mission_id") == what).Select(r => S(r, "group_id") + "/" + what));
            foreach (string key in keys.Distinct()) a.mission_count[key] = reached < 0 ? MissionCount(a, key) + 1 : Math.Max(MissionCount(a, key), reached);
        }

        /// <summary>The data's guideMissionList has no target column: a guide quest is done at GuideTarget.</summary>
        public const int GuideTarget = 1;

        /// <summary>The guide (bonus) quests of the data's guideMissionList, type 0, numbered by num.</summary>
        List<Obj> GuideQuests(Account a)
        {
            return TableRows("guideMissionList").Select(r =>
            {
                string id = S(r, "mission_id"); long num = Math.Min(MissionCount(a, id), GuideTarget);
                return new Obj { ["quest_type"] = 0, ["quest_no"] = N(r, "num"), ["to_num"] = GuideTarget, ["num"] = num, ["quest_id"] = id,
                    ["success"] = num >= GuideTarget ? "y" : "n", ["complete"] = a.mission_done.Contains("guide/" + id) ? "y" : "n" };
            }).ToList();
        }

        /// <summary>Pays a guide quest's row once its target is reached, to the mail box (source "nqr", as the mail box names it).</summary>
        [Tcp]
        Obj set_quest_complete(Call c)
        {
            string id = c.Need("quest_id");
            JsonData row = TableRows("guideMissionList").FirstOrDefault(r => S(r, "mission_id") == id) ?? throw new Fail(MISSIONEVENT_NOTFOUND);
            if (c.Acc.mission_done.Contains("guide/" + id)) throw new Fail(ACHIEVEMENT_ALREADY_GET);
            if (MissionCount(c.Acc, id) < GuideTarget) throw new Fail(ACHIEVEMENT_SHORTFALL);
            c.Acc.mission_done.Add("guide/" + id);
            Give(c.Acc, S(row, "reward_type"), S(row, "reward_id"), N(row, "reward_qty"), "nqr");
            return new Obj();
        }

        /// <summary>The data has no event dates: the first group of missionEventList and of coupleMissionList runs
        /// through the current week (Monday 00:00 to the next).</summary>
        Obj EventWindow(string list, string key)
        {
            JsonData first = TableRows(list).FirstOrDefault();
            return first == null ? null : new Obj { [key] = S(first, "group_id"), ["attend_type"] = 0, ["badge"] = 0, ["clear"] = 0,
                ["fr_dt"] = WeekStart, ["to_dt"] = WeekStart.AddDays(7) };
        }

        /// <summary>Grants a row's '|' separated rewards and lists them as the client's obtain_list.</summary>
        Obj GrantRow(Account a, JsonData row)
        {
            string[] types = S(row, "reward_type").Split('|'), ids = S(row, "reward_id").Split('|'), qtys = S(row, "reward_qty").Split('|');
            var got = new List<Obj>();
            for (int i = 0; i < types.Length; i++)
            {
                Grant(a, types[i], ids[i], int.Parse(qtys[i]));
                got.Add(new Obj { ["type"] = types[i], ["id"] = ids[i], ["qty_days"] = int.Parse(qtys[i]) });
            }
            return new Obj { ["obtain_list"] = got };
        }

        /// <summary>A weekly mission ends at the next Monday 00:00.</summary>
        int WeekRemainSec() { DateTime d = Now.Date.AddDays(1); while (d.DayOfWeek != DayOfWeek.Monday) d = d.AddDays(1); return (int)(d - Now).TotalSeconds; }

        [Tcp]
        Obj get_bm_mission_status(Call c)
        {
            return new Obj { ["bm_mission_status"] = TableRows("bmQuestList").Select(r =>
            {
                string id = S(r, "mission_id"); int no = N(r, "mission_no"); long num = MissionCount(c.Acc, "bm/" + id);
                return new Obj { ["mission_id"] = id, ["mission_no"] = no, ["num"] = num, ["to_num"] = no, ["remain_sec"] = WeekRemainSec(),
                    ["success"] = num >= no ? "y" : "n", ["complete"] = c.Acc.mission_done.Contains("bm/" + id + "/" + no) ? "y" : "n" };
            }).ToList() };
        }

        [Tcp]
        Obj set_bm_mission_complete(Call c)
        {
            string id = c.Need("mission_id"); int no = c.Int("mission_no");
            JsonData row = TableRows("bmQuestList").FirstOrDefault(r => S(r, "mission_id") == id && N(r, "mission_no") == no);
            if (row == null) throw new Fail(MISSIONEVENT_NOTFOUND);
            if (c.Acc.mission_done.Contains("bm/" + id + "/" + no)) throw new Fail(BM_MISSION_ALREADY_GET);
            if (MissionCount(c.Acc, "bm/" + id) < no) throw new Fail(BM_MISSION_SHORTFALL);
            c.Acc.mission_done.Add("bm/" + id + "/" + no);
            return GrantRow(c.Acc, row);
        }

        /// <summary>The missions of an event (group), without its clear-count rows.</summary>
        List<JsonData> EventMissions(string group)
        {
            var rows = TableRows("missionEventList").Where(r => S(r, "group_id") == group).ToList();
            if (rows.Count == 0) throw new Fail(MISSIONEVENT_NOTFOUND);
            return rows.Where(r => S(r, "mission_id") != "clear").ToList();
        }

        /// <summary>An event mission's count: gr01 is the level reached, as the quests read it; others count what the contents add up.</summary>
        long EventMissionCount(Account a, string group, JsonData r) { return S(r, "mission_id") == "gr01" ? a.lvl : MissionCount(a, group + "/" + S(r, "mission_id")); }

        bool EventMissionDone(Account a, string group, JsonData r) { return EventMissionCount(a, group, r) >= N(r, "mission_no"); }

        [Tcp]
        Obj get_mission_event_status(Call c)
        {
            string group = c.Need("mission_id");
            return new Obj { ["mission_status"] = EventMissions(group).Select(r => new Obj { ["mission_no"] = N(r, "mission_no"),
                ["curr_num"] = EventMissionCount(c.Acc, group, r), ["to_num"] = N(r, "mission_no"),
                ["success"] = EventMissionDone(c.Acc, group, r) ? "y" : "n",
                ["complete"] = c.Acc.mission_done.Contains(group + "/" + S(r, "mission_id") + "/" + N(r, "mission_no")) ? "y" : "n" }).ToList() };
        }

        /// <summary>The clear count is the number of the event's missions reached; each "clear" row rewards a count.</summary>
        [Tcp]
        Obj get_mission_event_clear_status(Call c)
        {
            string group = c.Need("mission_id");
            int cleared = EventMissions(group).Count(r => EventMissionDone(c.Acc, group, r));
            return new Obj { ["clear_cnt"] = cleared, ["clear_status"] = TableRows("missionEventList")
                .Where(r => S(r, "group_id") == group && S(r, "mission_id") == "clear").Select(r => new Obj { ["clear_cnt"] = N(r, "mission_no"),
                    ["success"] = cleared >= N(r, "mission_no") ? "y" : "n",
                    ["complete"] = c.Acc.mission_done.Contains(group + "/clear/" + N(r, "mission_no")) ? "y" : "n" }).ToList() };
        }

        [Tcp]
        Obj set_mission_event_complete(Call c)
        {
            string group = c.Need("mission_id"); int no = c.Int("mission_no");
            JsonData row = EventMissions(group).FirstOrDefault(r => N(r, "mission_no") == no);
            if (row == null) throw new Fail(MISSIONEVENT_NOTFOUND);
            string key = group + "/" + S(row, "mission_id") + "/" + no;
            if (c.Acc.mission_done.Contains(key)) throw new Fail(ACHIEVEMENT_ALREADY_GET);
            if (!EventMissionDone(c.Acc, group, row)) throw new Fail(ACHIEVEMENT_SHORTFALL);
            c.Acc.mission_done.Add(key);
            return GrantRow(c.Acc, row);
        }

        [Tcp]
        Obj set_mission_event_clear_complete(Call c)
        {
            string group = c.Need("mission_id"); int n = c.Int("clear_cnt");
            List<JsonData> missions = EventMissions(group);
            JsonData row = TableRows("missionEventList").FirstOrDefault(r => S(r, "group_id") == group && S(r, "mission_id") == "clear" && N(r, "mission_no") == n);
            if (row == null) throw new Fail(MISSIONEVENT_NOTFOUND);
            if (c.Acc.mission_done.Contains(group + "/clear/" + n)) throw new Fail(ACHIEVEMENT_ALREADY_GET);
            if (missions.Count(r => EventMissionDone(c.Acc, group, r)) < n) throw new Fail(ACHIEVEMENT_SHORTFALL);
            c.Acc.mission_done.Add(group + "/clear/" + n);
            return GrantRow(c.Acc, row);
        }
        /// <summary>The couple missions of the data's first coupleMissionList group (the running one), its
        /// "clear" rows the heart stamps; a stamp is reached when both partners reached that many missions.</summary>
        List<JsonData> CoupleMissions(Account a, out string group, out Account partner)
        {
            partner = a.couple_seq > 0 ? FindBySeq(a.couple_seq) : null;
            JsonData first = TableRows("coupleMissionList").FirstOrDefault();
            if (partner == null || first == null) throw new Fail(MISSIONEVENT_NOTFOUND);
            string g = group = S(first, "group_id");
            return TableRows("coupleMissionList").Where(r => S(r, "group_id") == g).ToList();
        }

        int CoupleReached(Account a, string group, IEnumerable<JsonData> missions)
        {
            return missions.Count(r => S(r, "mission_id") != "clear" && MissionCount(a, group + "/" + S(r, "mission_id")) >= N(r, "mission_no"));
        }

        [Tcp]
        Obj get_couple_mission_statuses(Call c)
        {
            string group; Account partner;
            List<JsonData> rows = CoupleMissions(c.Acc, out group, out partner);
            int both = Math.Min(CoupleReached(c.Acc, group, rows), CoupleReached(partner, group, rows));
            Func<Account, object> missions = a => rows.Where(r => S(r, "mission_id") != "clear").Select(r => new Obj { ["group_id"] = group,
                ["mission_id"] = S(r, "mission_id"), ["mission_no"] = N(r, "mission_no"), ["num"] = MissionCount(a, group + "/" + S(r, "mission_id")),
                ["to_num"] = N(r, "mission_no"), ["remain_sec"] = WeekRemainSec(),
                ["success"] = MissionCount(a, group + "/" + S(r, "mission_id")) >= N(r, "mission_no") ? "y" : "n",
                ["complete"] = a.mission_done.Contains(group + "/" + S(r, "mission_id") + "/" + N(r, "mission_no")) ? "y" : "n" }).ToList();
            Func<Account, object> stamps = a => rows.Where(r => S(r, "mission_id") == "clear").Select(r => new Obj { ["group_id"] = group,
                ["num"] = N(r, "mission_no"), ["success"] = both >= N(r, "mission_no") ? "y" : "n",
                ["complete"] = a.mission_done.Contains(group + "/clear/" + N(r, "mission_no")) ? "y" : "n" }).ToList();
            return new Obj { ["my_cm"] = missions(c.Acc), ["couple_cm"] = missions(partner), ["my_heartstamps"] = stamps(c.Acc), ["couple_heartstamps"] = stamps(partner) };
        }

        [Tcp]
        Obj set_couple_mission_complete(Call c)
        {
            string group, id = c.Need("mission_id"); int no = c.Int("mission_no"); Account partner;
            JsonData row = CoupleMissions(c.Acc, out group, out partner).FirstOrDefault(r => S(r, "mission_id") == id && id != "clear" && N(r, "mission_no") == no);
            if (row == null || c.Str("group_id") != group) throw new Fail(MISSIONEVENT_NOTFOUND);
            if (c.Acc.mission_done.Contains(group + "/" + id + "/" + no)) throw new Fail(ACHIEVEMENT_ALREADY_GET);
            if (MissionCount(c.Acc, group + "/" + id) < no) throw new Fail(ACHIEVEMENT_SHORTFALL);
            c.Acc.mission_done.Add(group + "/" + id + "/" + no);
            c.Balance = true;
            return GrantRow(c.Acc, row);
        }

        [Tcp]
        Obj set_couple_mission_heartstamp_complete(Call c)
        {
            string group; int n = c.Int("num"); Account partner;
            List<JsonData> rows = CoupleMissions(c.Acc, out group, out partner);
            JsonData row = rows.FirstOrDefault(r => S(r, "mission_id") == "clear" && N(r, "mission_no") == n);
            if (row == null || c.Str("group_id") != group) throw new Fail(MISSIONEVENT_NOTFOUND);
            if (c.Acc.mission_done.Contains(group + "/clear/" + n)) throw new Fail(ACHIEVEMENT_ALREADY_GET);
            if (Math.Min(CoupleReached(c.Acc, group, rows), CoupleReached(partner, group, rows)) < n) throw new Fail(ACHIEVEMENT_SHORTFALL);
            c.Acc.mission_done.Add(group + "/clear/" + n);
            c.Balance = true;
            return GrantRow(c.Acc, row);
        }
    }
}
