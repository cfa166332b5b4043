// Stand-in for the game's servers: a family's effect page and member services. Effect buffs (exp,
// den, npc) are raised by the master from the family's coins (famEffectBuffList); members supply
// the mark, buff and store tracks (the client's FamHelper prices and rewards, levels from
// famMarkList, famBuffList and famStoreList, unlocked by famSupportLimitList); the battle camp
// page shows the family against the next one, with its daily tries; the master buys from the event
// store (famEventStoreList) with the family's coins.
using System;
using System.Collections.Generic;
using System.Linq;
using LitJson;

namespace GameServer
{
    public sealed partial class Account
    {
        public DateTime supply_day, battle_day;
        public int supply_cnt, battle_cnt;                 // supplies and family battles on supply_day / battle_day
    }

    public sealed partial class Server
    {
        /// <summary>The client's FamHelper constants: supplies priced in den up to 5 a day (10000 x n), then rubies
        /// (15 x n); each adds 100 track exp and pays 200 fc. Battle tries a day and the rubies to renew them
        /// (the data has no row for them).</summary>
        public const int SupplyByDen = 5, SupplyDen = 10000, SupplyRb = 15, SupplyExp = 100, SupplyFc = 200,
            FamBattleTries = 3, FamBattleResetRb = 10;
        public const int FAM_NOT_JOIN = -1103, FAM_SUPPOET_TYPE = 112301, FAM_SUPPOET_EXP_LOCK = 112302, FAM_SUPPOET_DEN_LOCK = 112305,
            FAM_SUPPOET_RUBY_LOCK = 112306, FAM_SUPPOET_MAXLV = 112307, FAM_BATTLE_RUBY_LOCK = 113001,
            FAM_BUFF_UPGRADE_LACK_00 = 114401, FAM_BUFF_UPGRADE_LACK_01 = 114402, FAM_BUFF_UPGRADE_LACK_02 = 114403,
            FAM_BUFF_UPGRADE_LACK_03 = 114404, FAM_BUFF_UPGRADE_LACK_04 = 114405, FAM_SHOP_QTYERROR = 112408;

        int SuppliesToday(Account a) { return a.supply_day.Date == Now.Date ? a.supply_cnt : 0; }
        int BattlesToday(Account a) { return a.battle_day.Date == Now.Date ? a.battle_cnt : 0; }

        JsonData EffectRow(string buff, int lvl) { return TableRows("famEffectBuffList").FirstOrDefault(r => S(r, "buff_form") == buff && S(r, "buff_lv") == lvl.ToString()); }

        Obj FamBuffObj(Family f)
        {
            Obj o = new Obj();
            foreach (var b in f.buffs)
            {
                JsonData row = EffectRow(b.Key, b.Value);
                o[b.Key + "_lvl"] = b.Value;
                o[b.Key + "_per"] = row != null ? int.Parse(S(row, "inc")) : 0;
            }
            return o;
        }

        [Tcp] Obj get_fam_buff(Call c) { Family f = FamilyOf(c.Acc); return f != null ? FamBuffObj(f) : FamBuffObj(new Family()); }

        [Tcp]
        Obj get_fam_monetary_buff(Call c)
        {
            Family f = FamilyOf(c.Acc) ?? throw new Fail(FAM_NOT_JOIN);
            return new Obj { ["fc"] = f.fc, ["pt"] = f.pt, ["newbie"] = 0, ["buff"] = FamBuffObj(f) };
        }

        /// <summary>Family missions: the data has no list of them, so there are none (and no mission points).</summary>
        [Tcp] Obj get_fam_mission(Call c) { MyFamily(c, false); return new Obj { ["mission"] = new List<Obj>() }; }

        /// <summary>The master raises one effect buff to its next famEffectBuffList row: the family's level, coins
        /// and mission points must reach the row's fam_lv, fam_fcoin and fam_mpoint; the coins and points are spent.</summary>
        [Tcp]
        Obj set_fam_buff_up(Call c)
        {
            Family f = FamilyOf(c.Acc) ?? throw new Fail(FAM_NOT_JOIN);
            if (c.Acc.fam_auth != 0) throw new Fail(FAM_BUFF_UPGRADE_LACK_00);
            string buff = c.Need("buff");
            if (!f.buffs.ContainsKey(buff)) throw new Fail(Err.FIELD_MISSING);
            JsonData row = EffectRow(buff, f.buffs[buff] + 1) ?? throw new Fail(FAM_BUFF_UPGRADE_LACK_01);
            if (f.lvl < int.Parse(S(row, "fam_lv"))) throw new Fail(FAM_BUFF_UPGRADE_LACK_02);
            int fc = int.Parse(S(row, "fam_fcoin")), pt = int.Parse(S(row, "fam_mpoint"));
            if (f.fc < fc) throw new Fail(FAM_BUFF_UPGRADE_LACK_03);
            if (f.pt < pt) throw new Fail(FAM_BUFF_UPGRADE_LACK_04);
            f.fc -= fc;
            f.pt -= pt;
            f.buffs[buff]++;
            return null;
        }

        // ---- event store: the server-only famEventStoreList rows, max_buy times a family ----------

        int FamEventBought(Family f, string id) { int n; return f.event_bought.TryGetValue(id, out n) ? n : 0; }

        [Tcp]
        Obj get_fam_event_store(Call c)
        {
            Family f = FamilyOf(c.Acc) ?? throw new Fail(FAM_NOT_JOIN);
            return new Obj { ["fam_event_store"] = TableRows("famEventStoreList").Select(r => new Obj {
                ["stock_id"] = S(r, "stock_id"), ["monetary"] = S(r, "monetary"), ["reward_type"] = S(r, "reward_type"), ["reward_id"] = S(r, "reward_id"),
                ["price"] = I(r, "price"), ["max_buy"] = I(r, "max_buy"), ["curr_buy"] = FamEventBought(f, S(r, "stock_id")), ["reward_qty"] = I(r, "reward_qty") }).ToList() };
        }

        /// <summary>The master (the store's buyer, as the client lets) buys a row with the family's coins; the reward is theirs.</summary>
        [Tcp]
        Obj set_fam_event_store_purchase(Call c)
        {
            Family f = FamilyOf(c.Acc) ?? throw new Fail(FAM_NOT_JOIN);
            if (c.Acc.fam_auth != 0) throw new Fail(FAM_AUTHORITY_LACK);
            string id = c.Need("stock_id");
            JsonData row = TableRows("famEventStoreList").FirstOrDefault(r => S(r, "stock_id") == id) ?? throw new Fail(FAM_SHOP_NOTBUY);
            if (FamEventBought(f, id) >= I(row, "max_buy")) throw new Fail(FAM_SHOP_QTYERROR);
            if (f.fc < I(row, "price")) throw new Fail(FAM_SHOP_FCOIN_LOCK);
            f.fc -= I(row, "price");
            f.event_bought[id] = FamEventBought(f, id) + 1;
            c.Balance = true;
            Grant(c.Acc, S(row, "reward_type"), S(row, "reward_id"), I(row, "reward_qty"));
            return null;
        }

        // ---- supply ----------------------------------------------------------------------------

        static readonly Dictionary<string, string[]> SupplyTables = new Dictionary<string, string[]> {
            ["m"] = new[] { "famMarkList", "mark_lv", "mark_exp" }, ["b"] = new[] { "famBuffList", "buff_lv", "buff_exp" },
            ["s"] = new[] { "famStoreList", "store_lv", "store_exp" } };

        /// <summary>The exp a track's level needs to rise, or -1 at its last level (no row for the next).</summary>
        int SupplyNeed(string type, int lvl)
        {
            string[] t = SupplyTables[type];
            var rows = TableRows(t[0]).ToList();
            JsonData now = rows.FirstOrDefault(r => S(r, t[1]) == lvl.ToString());
            return now == null || !rows.Any(r => S(r, t[1]) == (lvl + 1).ToString()) ? -1 : int.Parse(S(now, t[2]));
        }

        /// <summary>The family level a track's level needs: the famSupportLimitList row's `to` + 1 (0 without one).</summary>
        int SupplyRelease(string type, int lvl)
        {
            JsonData row = TableRows("famSupportLimitList").FirstOrDefault(r => S(r, new Dictionary<string, string> { ["m"] = "mark_lv", ["b"] = "buff_lv", ["s"] = "store_lv" }[type]) == lvl.ToString());
            return row == null ? 0 : int.Parse(S(row, "to")) + 1;
        }

        [Tcp]
        Obj get_fam_supply(Call c)
        {
            Family f = FamilyOf(c.Acc) ?? throw new Fail(FAM_NOT_JOIN);
            string type = c.Str("type") ?? "a";
            if (type != "a" && !f.supply.ContainsKey(type)) throw new Fail(FAM_SUPPOET_TYPE);
            return new Obj { ["famLvlExpList"] = f.supply.Where(kv => type == "a" || kv.Key == type).Select(kv => new Obj {
                ["type"] = kv.Key, ["lvl"] = kv.Value[0], ["exp"] = kv.Value[1], ["cnt"] = SuppliesToday(c.Acc) }).ToList() };
        }

        /// <summary>A member supplies a track: pays today's price, the track gains SupplyExp (rising a level when the
        /// level's exp is reached) and the member earns SupplyFc family coins and a contribution.</summary>
        [Tcp]
        Obj set_fam_supply(Call c)
        {
            Family f = FamilyOf(c.Acc) ?? throw new Fail(FAM_NOT_JOIN);
            string type = c.Need("type");
            if (!f.supply.ContainsKey(type)) throw new Fail(FAM_SUPPOET_TYPE);
            int[] track = f.supply[type];
            int need = SupplyNeed(type, track[0]);
            if (need < 0) throw new Fail(FAM_SUPPOET_MAXLV);
            if (f.lvl < SupplyRelease(type, track[0])) throw new Fail(FAM_SUPPOET_EXP_LOCK);
            int n = SuppliesToday(c.Acc);
            string money = n >= SupplyByDen ? "rb" : "dn";
            int price = n >= SupplyByDen ? SupplyRb * (n + 1) : SupplyDen * (n + 1);
            if (Money(c.Acc, money) < price) throw new Fail(money == "rb" ? FAM_SUPPOET_RUBY_LOCK : FAM_SUPPOET_DEN_LOCK);
            c.Acc.money[money] = Money(c.Acc, money) - price;
            c.Acc.supply_day = Now;
            c.Acc.supply_cnt = n + 1;
            c.Acc.contribute++;
            track[1] += SupplyExp;
            if (track[1] >= need) { track[0]++; track[1] -= need; History(f, HistSupply, c.Acc.nick, type); }
            Grant(c.Acc, "money", "fc", SupplyFc);
            return new Obj { ["obtain_fc"] = SupplyFc };
        }

        // ---- battle camp -----------------------------------------------------------------------

        /// <summary>The family's camps against the next family (by number, round the list), blue (0) and red (1)
        /// as the page reads them; the member's tries left today, until midnight. Flag 1 (open) with an
        /// opponent, else 3 (no entry).</summary>
        [Tcp]
        Obj get_fam_battle_camp(Call c)
        {
            Family f = MyFamily(c, false);
            Family vs = VsFamily(f);
            var camps = new List<Obj>();
            foreach (var pair in new[] { new { fam = f, color = 0 }, new { fam = vs, color = 1 } }.Where(p => p.fam != null))
            {
                Obj o = new Obj { ["fam_nm"] = pair.fam.name, ["fam_seq"] = pair.fam.seq, ["blue_red"] = pair.color };
                for (int i = 0; i < 5; i++) o["camp" + (i + 1)] = pair.fam.camps[i];
                camps.Add(o);
            }
            return new Obj { ["camp_status"] = camps, ["calc_yn"] = "n", ["remain_cnt"] = FamBattleTries - BattlesToday(c.Acc),
                ["remain_sec"] = (int)(Now.Date.AddDays(1) - Now).TotalSeconds, ["flag"] = vs != null ? 1 : 3, ["win_fp"] = 0 };
        }

        [Tcp] Obj get_fam_battle_reset_price(Call c) { MyFamily(c, false); return new Obj { ["price"] = FamBattleResetRb, ["monetary"] = "rb" }; }

        /// <summary>Renews today's battle tries for FamBattleResetRb rubies.</summary>
        [Tcp]
        Obj set_fam_battle_cnt_reset(Call c)
        {
            MyFamily(c, false);
            if (Money(c.Acc, "rb") < FamBattleResetRb) throw new Fail(FAM_BATTLE_RUBY_LOCK);
            c.Acc.money["rb"] = Money(c.Acc, "rb") - FamBattleResetRb;
            c.Acc.battle_cnt = 0;
            return null;
        }
    }
}
