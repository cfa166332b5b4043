// Stand-in for the game's servers: the bag (dancer grade promotion with gems, selling gems and
// tickets, exchanging gems for the next grade; rides reinforced and taken apart in the reform room).
// Costs and values come from the shipped data table.
using System.Collections.Generic;
using System.Linq;
using LitJson;

namespace GameServer
{
    public static class BagErr
    {
        public const int GEM_LACK_0 = 11601, GEM_GRADE_MAX_0 = 11701, GEM_LACK_1 = 11702, DEN_LACK_2 = 11703, DEN_LACK_0 = 11901, GEM_LACK_2 = 11902, GOODS_SHORTAGE = 12102;
        public const int VEHICLE_00 = 170700, VEHICLE_01 = 170701, VEHICLE_02 = 170702;   // no such ride owned, highest grade, materials or den short
    }

    public sealed partial class Server
    {
        /// <summary>Gems of one grade a gem of the next grade takes in the exchange (the client's PopGemManage step; the data has no column).</summary>
        public const int GemExchangeStep = 5;

        /// <summary>Promotes the dancer one grade: the next gradeParamList row's den price and gems
        /// (require_jewel "gem:qty,...") are taken.</summary>
        [Tcp]
        Obj set_dancer_upgrade(Call c)
        {
            Account a = c.Acc;
            JsonData next = TableRows("gradeParamList").Where(r => N(r, "grade") > a.grade).OrderBy(r => N(r, "grade")).FirstOrDefault();
            if (next == null) throw new Fail(BagErr.GEM_GRADE_MAX_0);
            var gems = S(next, "require_jewel").Split(',').Where(g => g.Contains(':')).Select(g => g.Split(':'))
                .Select(g => new { key = g[0], qty = int.Parse(g[1]) }).ToList();
            int price = N(next, "upgrade_price");
            if (Money(a, "dn") < price) throw new Fail(BagErr.DEN_LACK_0);
            if (gems.Any(g => Money(a, g.key) < g.qty)) throw new Fail(BagErr.GEM_LACK_2);
            a.money["dn"] = Money(a, "dn") - price;
            foreach (var g in gems) a.money[g.key] = Money(a, g.key) - g.qty;
            a.grade = N(next, "grade");
            return new Obj { ["grade"] = a.grade };
        }

        /// <summary>Sells gems for den at the gemParamList revalue each.</summary>
        [Tcp]
        Obj set_gem_sell(Call c)
        {
            Account a = c.Acc;
            JsonData list = c.Req.ContainsKey("gems") ? c.Req["gems"] : null;
            if (list == null || !list.IsArray || list.Count == 0) throw new Fail(Err.FIELD_MISSING);
            int earned = 0;
            for (int i = 0; i < list.Count; i++)
            {
                string key = S(list[i], "gem");
                int qty = N(list[i], "qty");
                JsonData row = TableRows("gemParamList").FirstOrDefault(r => S(r, "gem_key") == key);
                if (row == null || qty <= 0 || Money(a, key) < qty) throw new Fail(BagErr.GEM_LACK_0);
                earned += N(row, "revalue") * qty;
            }
            for (int i = 0; i < list.Count; i++) a.money[S(list[i], "gem")] -= N(list[i], "qty");
            a.money["dn"] = Money(a, "dn") + earned;
            return null;
        }

        /// <summary>Sells tickets for den at the ticketParamList revalue each; answers the tickets left and the den.</summary>
        [Tcp]
        Obj set_ticket_sell(Call c)
        {
            Account a = c.Acc;
            string key = c.Need("ticket");
            int ea = c.Int("ea");
            JsonData row = TableRows("ticketParamList").FirstOrDefault(r => S(r, "ticket_key") == key);
            if (row == null || ea <= 0 || Money(a, key) < ea) throw new Fail(BagErr.GOODS_SHORTAGE);
            a.money[key] -= ea;
            a.money["dn"] = Money(a, "dn") + N(row, "revalue") * ea;
            return new Obj { ["ea"] = Money(a, key), ["dn"] = Money(a, "dn") };
        }

        /// <summary>Exchanges gems for qty of the next grade's gem: GemExchangeStep of the grade below (the gemParamList
        /// key before it in its family, as the client's GetNextLevelGem orders them) and the target row's up_value den each.</summary>
        [Tcp]
        Obj set_gem_exchange(Call c)
        {
            Account a = c.Acc;
            string key = c.Need("gem");
            int qty = c.Int("qty");
            var family = TableRows("gemParamList").Where(r => S(r, "gem_key")[0] == key[0]).OrderBy(r => S(r, "gem_key"), System.StringComparer.Ordinal).ToList();
            int at = family.FindIndex(r => S(r, "gem_key") == key);
            if (at < 1 || qty <= 0) throw new Fail(BagErr.GEM_GRADE_MAX_0);
            string from = S(family[at - 1], "gem_key");
            int price = N(family[at], "up_value") * qty;
            if (Money(a, from) < GemExchangeStep * qty) throw new Fail(BagErr.GEM_LACK_1);
            if (Money(a, "dn") < price) throw new Fail(BagErr.DEN_LACK_2);
            a.money[from] -= GemExchangeStep * qty;
            a.money["dn"] = Money(a, "dn") - price;
            a.money[key] = Money(a, key) + qty;
            return null;
        }

        /// <summary>The material a ride taken apart gives, RideSpanners of it per grade of the ride (the data has no column).</summary>
        public const string RideSpanner = "rs";
        public const int RideSpanners = 1;

        JsonData RideRow(string id) { return TableRows("ridingGradeList").FirstOrDefault(r => S(r, "key") == id); }

        /// <summary>Reinforces an owned ride: the ridingGradeList row of its set one grade up takes its require
        /// materials ("type,qty|...") and den_qty den, and the ride becomes that row's costume (same expiry, worn if it was).</summary>
        [Tcp]
        Obj set_vehicle_grade(Call c)
        {
            Account a = c.Acc;
            string id = c.Need("vehicle_id");
            JsonData row = RideRow(id);
            if (row == null || !Owns(a, id)) throw new Fail(BagErr.VEHICLE_00);
            JsonData next = TableRows("ridingGradeList").FirstOrDefault(r => N(r, "set_type") == N(row, "set_type") && N(r, "grade") == N(row, "grade") + 1);
            if (next == null) throw new Fail(BagErr.VEHICLE_01);
            var mats = S(next, "require").Split('|').Select(m => m.Split(',')).Select(m => new { key = m[0], qty = int.Parse(m[1]) }).ToList();
            int den = N(next, "den_qty");
            if (Money(a, "dn") < den || mats.Any(m => Money(a, m.key) < m.qty)) throw new Fail(BagErr.VEHICLE_02);
            a.money["dn"] = Money(a, "dn") - den;
            foreach (var m in mats) a.money[m.key] = Money(a, m.key) - m.qty;
            string up = S(next, "key");
            a.costumes[up] = a.costumes[id];
            a.costumes.Remove(id);
            string worn;
            if (a.wearing.TryGetValue("v", out worn) && worn == id) a.wearing["v"] = up;
            return null;
        }

        /// <summary>Takes owned rides apart for RideSpanners of RideSpanner per grade; a worn ride is taken off.</summary>
        [Tcp]
        Obj set_vehicle_disassemble(Call c)
        {
            Account a = c.Acc;
            List<string> ids = Strs(c, "vehicle_ids");
            if (ids.Count == 0) throw new Fail(Err.FIELD_MISSING);
            if (ids.Any(id => RideRow(id) == null || !Owns(a, id))) throw new Fail(BagErr.VEHICLE_00);
            int qty = ids.Distinct().Sum(id => N(RideRow(id), "grade")) * RideSpanners;
            foreach (string id in ids)
            {
                a.costumes.Remove(id);
                string worn;
                if (a.wearing.TryGetValue("v", out worn) && worn == id) a.wearing["v"] = "";
            }
            Grant(a, "reform", RideSpanner, qty);
            return new Obj { ["obtain_list"] = new[] { new Obj { ["type"] = "reform", ["id"] = RideSpanner, ["qty_days"] = qty } } };
        }
    }
}
