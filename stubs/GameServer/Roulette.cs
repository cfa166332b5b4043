// Stand-in for the game's servers: the event roulette opened from the lobby.
// The running server-only rouletteList rows; a spin costs the row's buy_qty of buy_id (roulette
// tickets, to) and draws one rouletteProductList prize by rate (a prize with item_max is drawn at
// most item_max times per character); every rouletteRewardList tier whose reward_num the
// character's spins reach may be taken once.
using System;
using System.Collections.Generic;
using System.Linq;
using LitJson;

namespace GameServer
{
    public static class RouletteErr
    {
        public const int NOT_FIND = 230201, PERIOD = 230202, TICKET = 230203, SOLD_OUT = 230204;
        public const int REWARD_NOT_FIND = 230301, REWARD_NOT_REACHED = 230302, REWARD_TAKEN = 230303;
    }

    public sealed partial class Account
    {
        public Dictionary<string, int> roulette_spins = new Dictionary<string, int>();   // roulette id -> spins
        public Dictionary<string, int> roulette_won = new Dictionary<string, int>();     // "roulette:prize id" -> times drawn
        public List<string> roulette_taken = new List<string>();                         // "roulette:reward_no" tiers taken
    }

    public sealed partial class Server
    {
        IEnumerable<JsonData> RunningRoulettes() { return TableRows("rouletteList").Where(r => Date(r, "fr_dt") <= Now && Now < Date(r, "to_dt")); }

        IEnumerable<JsonData> RoulettePrizes(string id) { return TableRows("rouletteProductList").Where(r => S(r, "roulette_id") == id).OrderBy(r => N(r, "id")); }

        /// <summary>The running roulettes (NetData.EventRouletteInfo) with this character's spins, prizes drawn and tiers.</summary>
        [Tcp]
        Obj get_roulette_list(Call c)
        {
            Account a = c.Acc;
            return new Obj
            {
                ["roulette"] = RunningRoulettes().Select(r =>
                {
                    string id = S(r, "roulette_id");
                    int spins = Count(a.roulette_spins, id);
                    return new Obj
                    {
                        ["roulette_id"] = id, ["roulette_type"] = N(r, "roulette_type"), ["fr_dt"] = S(r, "fr_dt"), ["to_dt"] = S(r, "to_dt"),
                        ["buy_type"] = S(r, "buy_type"), ["buy_id"] = S(r, "buy_id"), ["buy_qty"] = N(r, "buy_qty"), ["curr_num"] = spins,
                        ["prod_list"] = RoulettePrizes(id).Select(p => new Obj
                        {
                            ["id"] = N(p, "id"), ["prod_type"] = S(p, "prod_type"), ["prod_id"] = S(p, "prod_id"), ["prod_qty"] = N(p, "prod_qty"),
                            ["item_max"] = N(p, "item_max"), ["curr_num"] = Count(a.roulette_won, id + ":" + N(p, "id")),
                        }).ToList(),
                        ["reward_status"] = TableRows("rouletteRewardList").Where(t => S(t, "roulette_id") == id).Select(t => new Obj
                        {
                            ["reward_no"] = N(t, "reward_no"), ["reward_num"] = N(t, "reward_num"), ["reward_type"] = S(t, "reward_type"),
                            ["reward_id"] = S(t, "reward_id"), ["reward_qty"] = N(t, "reward_qty"), ["success"] = spins >= N(t, "reward_num") ? "y" : "n",
                            ["complete"] = a.roulette_taken.Contains(id + ":" + N(t, "reward_no")) ? "y" : "n",
                        }).ToList(),
                    };
                }).ToList(),
            };
        }

        /// <summary>One spin: pays the tickets, draws a prize still available by rate and grants it.</summary>
        [Tcp]
        Obj set_roulette_play(Call c)
        {
            Account a = c.Acc;
            string id = c.Need("roulette_id");
            JsonData row = TableRows("rouletteList").FirstOrDefault(r => S(r, "roulette_id") == id);
            if (row == null) throw new Fail(RouletteErr.NOT_FIND);
            if (!RunningRoulettes().Contains(row)) throw new Fail(RouletteErr.PERIOD);
            string pay = S(row, "buy_id");
            if (Money(a, pay) < N(row, "buy_qty")) throw new Fail(RouletteErr.TICKET);
            var pool = RoulettePrizes(id).Where(p => N(p, "item_max") == 0 || Count(a.roulette_won, id + ":" + N(p, "id")) < N(p, "item_max")).ToList();
            if (pool.Count == 0) throw new Fail(RouletteErr.SOLD_OUT);
            a.money[pay] = Money(a, pay) - N(row, "buy_qty");
            int roll = storeRnd.Next(pool.Sum(p => N(p, "rate")));
            JsonData prize = pool.First(p => (roll -= N(p, "rate")) < 0);
            string won = id + ":" + N(prize, "id");
            a.roulette_won[won] = Count(a.roulette_won, won) + 1;
            a.roulette_spins[id] = Count(a.roulette_spins, id) + 1;
            Grant(a, S(prize, "prod_type"), S(prize, "prod_id"), N(prize, "prod_qty"));
            return new Obj
            {
                ["obtain_list"] = new[] { new Obj { ["type"] = S(prize, "prod_type"), ["id"] = S(prize, "prod_id"), ["qty_days"] = N(prize, "prod_qty") } },
                ["prod_id"] = N(prize, "id"), ["curr_num"] = a.roulette_spins[id],
            };
        }

        /// <summary>Takes a tier reward the character's spins have reached, once.</summary>
        [Tcp]
        Obj set_roulette_accu_reward(Call c)
        {
            Account a = c.Acc;
            string id = c.Need("roulette_id"), tier = id + ":" + c.Int("reward_no");
            JsonData row = TableRows("rouletteRewardList").FirstOrDefault(t => S(t, "roulette_id") == id && N(t, "reward_no") == c.Int("reward_no"));
            if (row == null) throw new Fail(RouletteErr.REWARD_NOT_FIND);
            if (Count(a.roulette_spins, id) < N(row, "reward_num")) throw new Fail(RouletteErr.REWARD_NOT_REACHED);
            if (a.roulette_taken.Contains(tier)) throw new Fail(RouletteErr.REWARD_TAKEN);
            a.roulette_taken.Add(tier);
            Grant(a, S(row, "reward_type"), S(row, "reward_id"), N(row, "reward_qty"));
            return new Obj { ["obtain_list"] = new[] { new Obj { ["type"] = S(row, "reward_type"), ["id"] = S(row, "reward_id"), ["qty_days"] = N(row, "reward_qty") } } };
        }
    }
}
