// Stand-in for the game's servers: story star rewards. Each story mode (n, e, m as the client numbers
// them, sr01..sr03) collects the stars of its stage records; its questRewardList rows (arch_no: the
// stars needed) are claimed in order, once each, in quest_done (the
// permanent quest of the same id, Quests.cs, keeps its last claimed step there too).
using System.Collections.Generic;
using System.Linq;
using LitJson;

namespace GameServer
{
    public sealed partial class Server
    {
        static readonly string[] StoryModes = { "n", "e", "m" };
        public const int STORYMODE_GETSTAR_LACK = 40701, STORYMODE_ALREADY_GET = 40702;

        List<JsonData> StarRows(string mode) { return TableRows("questRewardList").Where(r => S(r, "arch_id") == "sr" + (System.Array.IndexOf(StoryModes, mode) + 1).ToString("D2")).OrderBy(r => int.Parse(S(r, "arch_no"))).ToList(); }

        /// <summary>The stars a mode's stage records hold.</summary>
        int Stars(Account a, string mode) { return a.story_records.Where(r => r.mode == mode).Sum(r => r.rating); }

        /// <summary>A mode's state: its stars, the first row not yet claimed (else the last, complete).</summary>
        Obj RatingStatus(Account a, string mode)
        {
            var rows = StarRows(mode);
            int stars = Stars(a, mode);
            int done = 0;
            JsonData next = rows.FirstOrDefault(r => !a.quest_done.TryGetValue(S(r, "arch_id"), out done) || int.Parse(S(r, "arch_no")) > done);
            int to = int.Parse(S(next ?? rows.Last(), "arch_no"));
            return new Obj { ["mode"] = mode, ["success"] = stars >= to ? "y" : "n", ["complete"] = next == null ? "y" : "n", ["to_rating"] = to, ["user_rating"] = stars };
        }

        [Tcp] Obj get_story_rating_status(Call c) { return new Obj { ["rating_status"] = StoryModes.Where(m => StarRows(m).Count > 0).Select(m => RatingStatus(c.Acc, m)).ToList() }; }

        /// <summary>Claims a row of the mode once its stars reach it: its reward goes to the account.</summary>
        [Tcp]
        Obj set_story_rating_complete(Call c)
        {
            string mode = c.Need("mode");
            int to = c.Int("to_rating");
            JsonData row = StarRows(mode).FirstOrDefault(r => S(r, "arch_no") == to.ToString()) ?? throw new Fail(Err.FIELD_MISSING);
            Obj status = RatingStatus(c.Acc, mode);
            if ((string)status["complete"] == "y" || (int)status["to_rating"] > to) throw new Fail(STORYMODE_ALREADY_GET);
            if ((int)status["user_rating"] < to || (int)status["to_rating"] < to) throw new Fail(STORYMODE_GETSTAR_LACK);
            c.Acc.quest_done[S(row, "arch_id")] = to;
            int qty = int.Parse(S(row, "reward_qty"));
            Grant(c.Acc, S(row, "rewar_type"), S(row, "reward_id"), qty);
            return new Obj { ["obtain_list"] = new[] { new Obj { ["type"] = S(row, "rewar_type"), ["id"] = S(row, "reward_id"), ["qty_days"] = qty } } };
        }
    }
}
