// Stand-in for the game's servers: the secret cube trade-in (set_secret_exchange). Costumes and gems
// are taken and paid for at the values the client's estimate shows (ItemCubeMat): a costume pays
// cs (6000 x rate) when kept for ever, or ct (3000 x rate x days left) when timed, the rate coming
// from its data row's revalue_type; a gem pays 200 cs a piece at grade 1, or 500 fc at grade 2.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using LitJson;

namespace GameServer
{
    public sealed partial class Server
    {
        const int CubeNotOwned = 12602, CubeGemLack = 12603;
        static readonly Dictionary<string, int> CubeRates = new Dictionary<string, int> { ["dn"] = 5, ["rb"] = 20, ["fc"] = 40, ["mg"] = 1 };
        static readonly string[] CubeFree = { "fw8000", "mw8000" };

        [Tcp]
        Obj set_secret_exchange(Call c)
        {
            Account a = c.Acc;
            JsonData items = c.Req.ContainsKey("items") ? c.Req["items"] : null;
            if (items == null || !items.IsArray || items.Count == 0) throw new Fail(Err.FIELD_MISSING);
            var pay = new Dictionary<string, int>();
            var costumes = new List<string>();
            var gems = new Dictionary<string, int>();
            for (int i = 0; i < items.Count; i++)
            {
                string type = S(items[i], "type"), id = S(items[i], "id");
                int qty = N(items[i], "qty"), value, rate, grade;
                if (type == "costume")
                {
                    string exp;
                    if (!a.costumes.TryGetValue(id, out exp) || a.wearing.ContainsValue(id) || costumes.Contains(id)) throw new Fail(CubeNotOwned);
                    JsonData row = CostumeRow(id);
                    CubeRates.TryGetValue(S(row, "revalue_type"), out rate);
                    DateTime until;
                    bool timed = DateTime.TryParse(exp, CultureInfo.InvariantCulture, DateTimeStyles.None, out until);
                    if (timed && until < Now) throw new Fail(CubeNotOwned);
                    double days = timed ? (until - Now).TotalDays : 0;
                    value = CubeFree.Contains(id) ? 0 : timed ? 3000 * rate * (days < 1.5 ? 1 : (int)Math.Round(days)) : 6000 * rate;
                    costumes.Add(id);
                    Add(pay, timed ? "ct" : "cs", value);
                }
                else if (type == "gem" && qty > 0 && int.TryParse(id.Substring(id.Length - 1), out grade) && grade >= 1 && grade <= 2)
                {
                    Add(gems, id, qty);
                    if (Money(a, id) < gems[id]) throw new Fail(CubeGemLack);
                    Add(pay, grade == 1 ? "cs" : "fc", (grade == 1 ? 200 : 500) * qty);
                }
                else throw new Fail(Err.FIELD_MISSING);
            }
            foreach (string id in costumes) a.costumes.Remove(id);
            foreach (var g in gems) a.money[g.Key] = Money(a, g.Key) - g.Value;
            foreach (var p in pay) a.money[p.Key] = Money(a, p.Key) + p.Value;
            return new Obj { ["obtain_list"] = pay.Select(p => new Obj { ["type"] = "money", ["id"] = p.Key, ["qty_days"] = p.Value, ["jackpot"] = "n" }).ToList() };
        }
    }
}
