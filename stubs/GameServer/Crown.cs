// Stand-in for the game's servers: crown reinforcement (set_cr_up), stepped by the data's
// crownMatarialList rows (type, level_step, userlevel, cost_list).
using System.Collections.Generic;
using System.Linq;
using LitJson;

namespace GameServer
{
    public sealed partial class Account
    {
        public Dictionary<string, int> crown = new Dictionary<string, int>();  // crown type (s, d, b, t, f) -> step reached
    }

    public sealed partial class Server
    {
        static readonly string[] CrownTypes = { "s", "d", "b", "t", "f" };
        static readonly string[] ObtainTypes = { "energy", "money", "ticket", "gem" };

        /// <summary>The step a crown has reached (0: none), as the account answer carries it (lss, lsd, lsb, lst).</summary>
        static int CrownStep(Account a, string type)
        {
            int at;
            a.crown.TryGetValue(type, out at);
            return at;
        }

        /// <summary>Moves a crown to its next step: the step must be the next row of its type, the
        /// character's level must reach the row's userlevel, and the row's costs are taken.</summary>
        [Tcp]
        Obj set_cr_up(Call c)
        {
            Account a = c.Acc;
            string type = c.Need("type");
            int to = c.Int("to"), at;
            a.crown.TryGetValue(type, out at);
            JsonData next = TableRows("crownMatarialList")
                .Where(r => (S(r, "type") == type || S(r, "type") == System.Array.IndexOf(CrownTypes, type).ToString()) && N(r, "level_step") > at)
                .OrderBy(r => N(r, "level_step")).FirstOrDefault();
            if (next == null || N(next, "level_step") != to) throw new Fail(ShopErr.CROWN_TYPE_00);
            if (a.lvl < N(next, "userlevel")) throw new Fail(ShopErr.CROWN_TYPE_01);
            var costs = new List<KeyValuePair<string, int>>();
            JsonData list = next.ContainsKey("cost_list") ? next["cost_list"] : null;
            for (int i = 0; list != null && list.IsArray && i < list.Count; i++)
            {
                string kind = S(list[i], "cost_type"), id = S(list[i], "cost_id");
                int n = N(list[i], "cost_number");
                if (n == 0 || id == "" || id == "0") continue;
                int k;
                if (int.TryParse(kind, out k) && k < ObtainTypes.Length) kind = ObtainTypes[k];
                if (!ObtainTypes.Contains(kind) || kind == "energy") throw new Fail(ShopErr.CROWN_TYPE_00);
                costs.Add(new KeyValuePair<string, int>(id, n));
            }
            if (costs.Any(x => Money(a, x.Key) < x.Value)) throw new Fail(ShopErr.CROWN_TYPE_02);
            foreach (var x in costs) a.money[x.Key] = Money(a, x.Key) - x.Value;
            a.crown[type] = to;
            return new Obj { ["step"] = to };
        }
    }
}
