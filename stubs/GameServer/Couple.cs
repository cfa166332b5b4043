// Stand-in for the game's servers: what a couple owns together. The storage (ring materials, from
// rewards of type ringmt, and their grades in coupleItemStoreList), the couple's bank (its monetaries
// and their history), the couple grade (couple points from kisses, coupleGradeList), special rings
// (coupleSRingRecipeList), ring enchant (coupleRingEnchantList) and the record of the last break-up.
// Both partners keep the same copy of the shared fields.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using LitJson;

namespace GameServer
{
    public sealed partial class Account
    {
        public Dictionary<string, int> couple_items = new Dictionary<string, int>();  // ring materials by id
        public Dictionary<string, int> couple_money = new Dictionary<string, int>();  // the couple's bank
        public List<Obj> couple_bank = new List<Obj>();                                // bank history, newest first
        public int couple_lvl = 1, couple_exp;                                         // 1 dating, 2 and up married grades
        public DateTime wedding_dt, break_dt;
        public long ex_seq;                                                            // partner of the last break-up
        public long break_by;                                                          // partner who broke up, until told
        public int wedding_cnt;
        public string couple_nickname = "";                                           // the couple's name
    }

    public sealed partial class Server
    {
        /// <summary>Kiss days that fill the dating hearts (the client's FULL_KISS_POINT); rubies to clear the
        /// break-up record (the data has no column for it); materials listed a page at a time (the client's 9);
        /// rubies to rename the couple (the client's COUPLE_NAME_CHANGE_PRICE); materials of a grade that make
        /// one of the next (the client's step in PopGemManage).</summary>
        public const int CoupleFullKiss = 5, CoupleExResetRb = 100, CoupleItemPage = 9, CoupleNickRb = 300, CoupleUpgradeStep = 10;
        public const int DIVORCE_INITIALIZE_RUBY_LACK = 32301, COUPLE_NICKNAME_02 = 240100, COUPLE_NOT_1 = 240101,
            COUPLE_NICKNAME_01 = 240102, COUPLE_RUBY_01 = 240103, COUPLE_NOT_2 = 240500, COUPLE_NOT_3 = 240600, COUPLE_RING_02 = 240601,
            COUPLE_NOT_4 = 241000, COUPLE_RING_06 = 241001, COUPLE_RING_07 = 241002, COUPLE_NOT_6 = 241200, COUPLE_RING_08 = 241201, COUPLE_RING_09 = 241202,
            COUPLERING_SYNC_00 = 32201, COUPLERING_NOT_ALEADY_00 = 32202, COUPLERING_NONEXISTENT_00 = 32203,
            COUPLERING_MAXGRADE = 32204, COUPLERING_MATERIAL_LACK_00 = 32205, COUPLERING_ITEMMATERIAL_LACK = 32206;

        Account Partner(Account a, int err)
        {
            return (a.couple_seq > 0 ? FindBySeq(a.couple_seq) : null) ?? throw new Fail(err);
        }

        static int Count(Dictionary<string, int> d, string id) { int v; return d.TryGetValue(id, out v) ? v : 0; }

        /// <summary>A ring material reward goes to the couple's storage (both partners' copies).</summary>
        void GrantCoupleItem(Account a, string id, int qty)
        {
            Account partner = a.couple_seq > 0 ? FindBySeq(a.couple_seq) : null;
            if (partner == null) a.couple_items[id] = Count(a.couple_items, id) + qty;
            else Both(a, partner, x => x.couple_items[id] = Count(x.couple_items, id) + qty);
        }

        /// <summary>A new couple: dating at grade 1 with an empty bank, the two storages put together.</summary>
        void NewCouple(Account a, Account b)
        {
            foreach (string id in a.couple_items.Keys.Union(b.couple_items.Keys).ToList())
                a.couple_items[id] = b.couple_items[id] = Count(a.couple_items, id) + Count(b.couple_items, id);
            Both(a, b, x => { x.couple_lvl = 1; x.couple_exp = 0; x.couple_nickname = ""; x.couple_money.Clear(); x.couple_bank.Clear(); });
        }

        /// <summary>Adds to (or, negative, takes from) a shared couple field on both partners.</summary>
        static void Both(Account a, Account b, Action<Account> change) { change(a); change(b); }

        /// <summary>A completed kiss day (both kissed): a dating couple's hearts fill and at CoupleFullKiss they
        /// marry; a married couple earns the client's couple points, min(kisspt + 1, 5) + grade - 1.</summary>
        void KissDay(Account a, Account b)
        {
            if (a.couple_lvl <= 1)
            {
                Both(a, b, x => x.kisspt++);
                if (a.kisspt >= CoupleFullKiss) Both(a, b, x => { x.couple_lvl = 2; x.wedding_dt = Now; x.wedding_cnt++; });
                return;
            }
            CouplePoints(a, b, Math.Min(a.kisspt + 1, 5) + a.couple_lvl - 1);
        }

        /// <summary>A married couple's points (a kiss day, a couple battle party's win) go to both partners, and the grade grows
        /// while its coupleGradeList row's gradeup_cp_exp is reached and a next row exists.</summary>
        void CouplePoints(Account a, Account b, int cp)
        {
            Both(a, b, x => x.couple_exp += cp);
            AddRankPt(a, "cp", cp);
            var grades = TableRows("coupleGradeList").OrderBy(r => S(r, "id"), StringComparer.Ordinal).ToList();
            while (a.couple_lvl < grades.Count && a.couple_exp >= int.Parse(S(grades[a.couple_lvl - 1], "gradeup_cp_exp")))
                Both(a, b, x => x.couple_lvl++);
        }

        /// <summary>Takes a list of needs (type ringmt from the storage, else the account's monetary), or
        /// throws the given code for the first one short.</summary>
        void TakeNeeds(Account a, Account partner, List<KeyValuePair<string, KeyValuePair<string, int>>> needs, int moneyErr, int itemErr)
        {
            foreach (var n in needs)
                if (n.Key == "ringmt" ? Count(a.couple_items, n.Value.Key) < n.Value.Value : Money(a, n.Value.Key) < n.Value.Value)
                    throw new Fail(n.Key == "ringmt" ? itemErr : moneyErr);
            foreach (var n in needs)
                if (n.Key == "ringmt") Both(a, partner, x => x.couple_items[n.Value.Key] = Count(x.couple_items, n.Value.Key) - n.Value.Value);
                else a.money[n.Value.Key] = Money(a, n.Value.Key) - n.Value.Value;
        }

        /// <summary>"type1:type2" with "id1:qty1,id2:qty2", as the client's recipe and enchant rows read them.</summary>
        static List<KeyValuePair<string, KeyValuePair<string, int>>> Needs(string types, string materials)
        {
            string[] t = types.Split(':'), m = materials.Split(',');
            var list = new List<KeyValuePair<string, KeyValuePair<string, int>>>();
            for (int i = 0; i < t.Length && i < m.Length; i++)
            {
                string[] iq = m[i].Split(':');
                if (iq.Length == 2) list.Add(new KeyValuePair<string, KeyValuePair<string, int>>(t[i], new KeyValuePair<string, int>(iq[0], int.Parse(iq[1]))));
            }
            return list;
        }

        /// <summary>Names the couple: the first name is free, a new one costs CoupleNickRb rubies; cur_nick must be
        /// the name the server has, and no other couple may have the new one.</summary>
        [Tcp]
        Obj set_couple_nickname(Call c)
        {
            Account partner = Partner(c.Acc, COUPLE_NOT_1);
            string nick = c.Need("nick").Trim();
            if ((c.Str("cur_nick") ?? "") != c.Acc.couple_nickname) throw new Fail(COUPLE_NICKNAME_01);
            if (Characters.Any(a => a != c.Acc && a != partner && a.couple_seq > 0 && a.couple_nickname == nick)) throw new Fail(COUPLE_NICKNAME_02);
            int price = c.Acc.couple_nickname == "" ? 0 : CoupleNickRb;
            if (Money(c.Acc, "rb") < price) throw new Fail(COUPLE_RUBY_01);
            c.Acc.money["rb"] = Money(c.Acc, "rb") - price;
            Both(c.Acc, partner, x => x.couple_nickname = nick);
            return null;
        }

        // ---- storage and bank ------------------------------------------------------------------

        /// <summary>Materials of a category ("a" all; the client's tabs "STICKY", the ring materials, and "DECO",
        /// the ring ornaments, list the coupleItemStoreList rows of couple_item_type ringmt and ringob, the
        /// types the client reads); page 0 lists all, page n the n-th CoupleItemPage.</summary>
        [Tcp]
        Obj get_couple_inven_list(Call c)
        {
            Partner(c.Acc, COUPLE_NOT_2);
            string ctg = c.Str("category") ?? "a";
            ctg = ctg == "STICKY" ? "ringmt" : ctg == "DECO" ? "ringob" : ctg;
            var types = TableRows("coupleItemStoreList").ToDictionary(r => S(r, "couple_item_id"), r => S(r, "couple_item_type"));
            var list = c.Acc.couple_items.Where(kv => kv.Value > 0 && (ctg == "a" || (types.ContainsKey(kv.Key) && types[kv.Key] == ctg)))
                .OrderBy(kv => kv.Key).Select(kv => new Obj { ["item_id"] = kv.Key, ["amount"] = kv.Value });
            int page = c.Int("page");
            return new Obj { ["inven_list"] = (page > 0 ? list.Skip((page - 1) * CoupleItemPage).Take(CoupleItemPage) : list).ToList() };
        }

        /// <summary>Sells materials at their coupleItemStoreList sell_value in its sell_type; a couple
        /// monetary (hc) goes to the couple's bank with a history line.</summary>
        [Tcp]
        Obj set_couple_item_sell(Call c)
        {
            Account partner = Partner(c.Acc, COUPLE_NOT_3);
            string id = c.Need("item_id");
            int cnt = c.Int("cnt");
            JsonData row = TableRows("coupleItemStoreList").FirstOrDefault(r => S(r, "couple_item_id") == id) ?? throw new Fail(Err.FIELD_MISSING);
            if (cnt <= 0 || Count(c.Acc.couple_items, id) < cnt) throw new Fail(COUPLE_RING_02);
            Both(c.Acc, partner, x => x.couple_items[id] = Count(x.couple_items, id) - cnt);
            string money = S(row, "sell_type");
            int amount = int.Parse(S(row, "sell_value")) * cnt;
            if (money == "hc")
            {
                Both(c.Acc, partner, x => x.couple_money[money] = Count(x.couple_money, money) + amount);
                Obj line = new Obj { ["user_seq"] = c.Acc.seq, ["nickname"] = c.Acc.nick, ["sex"] = c.Acc.sex, ["reason_type"] = "SALE",
                    ["reason1"] = id, ["reason2"] = "", ["reason3"] = "", ["reason4"] = "", ["reason5"] = "", ["reg_dt"] = Now, ["amount"] = amount };
                Both(c.Acc, partner, x => x.couple_bank.Insert(0, line));
            }
            else { Grant(c.Acc, "money", money, amount); c.Balance = true; }
            return new Obj { ["result_monetary"] = money, ["result_amount"] = amount };
        }

        /// <summary>Combines CoupleUpgradeStep materials of a grade into one of the next, cnt times, at the
        /// row's upgrade_cost each in its upgrade_cost_type. A grade is the id's last digit; the next grade is
        /// the next coupleItemStoreList row of the same name without digits, by id, as the client finds it.</summary>
        [Tcp]
        Obj set_couple_item_upgrade(Call c)
        {
            Account partner = Partner(c.Acc, COUPLE_NOT_4);
            string id = c.Need("item_id");
            int cnt = c.Int("cnt");
            var grades = TableRows("coupleItemStoreList").Where(r => S(r, "couple_item_id").Contains(Regex.Replace(id, "[0-9]", "")))
                .OrderBy(r => S(r, "couple_item_id"), StringComparer.Ordinal).ToList();
            int at = grades.FindIndex(r => S(r, "couple_item_id") == id);
            if (at < 0 || at + 1 >= grades.Count || !char.IsDigit(id[id.Length - 1])) throw new Fail(COUPLE_RING_07);
            if (cnt <= 0 || Count(c.Acc.couple_items, id) < cnt * CoupleUpgradeStep) throw new Fail(COUPLE_RING_06);
            string money = S(grades[at], "upgrade_cost_type"), next = S(grades[at + 1], "couple_item_id");
            int price = int.Parse(S(grades[at], "upgrade_cost")) * cnt;
            if (Money(c.Acc, money) < price) throw new Fail(GOODS_SHORTAGE);
            c.Acc.money[money] = Money(c.Acc, money) - price;
            c.Balance = true;
            Both(c.Acc, partner, x => { x.couple_items[id] = Count(x.couple_items, id) - cnt * CoupleUpgradeStep; x.couple_items[next] = Count(x.couple_items, next) + cnt; });
            return new Obj { ["result_item"] = next, ["result_amount"] = cnt };
        }

        [Tcp]
        Obj get_couple_monetary_list(Call c)
        {
            return new Obj { ["list"] = c.Acc.couple_money.Select(kv => new Obj { ["monetary"] = kv.Key, ["amount"] = kv.Value }).ToList() };
        }

        /// <summary>The couple's bank book: names, grade and history (one sex only when sex is m or f;
        /// oldest first when order is asc), a page of 20 from page 0.</summary>
        [Tcp]
        Obj get_couple_monetary_history(Call c)
        {
            Account partner = Partner(c.Acc, COUPLE_NOT_2);
            string sex = c.Str("sex") ?? "";
            IEnumerable<Obj> lines = c.Acc.couple_bank.Where(l => sex != "m" && sex != "f" || (string)l["sex"] == sex);
            if (c.Str("order") == "asc") lines = lines.Reverse();
            return new Obj { ["book"] = new Obj { ["nickname"] = c.Acc.nick, ["nickname2"] = partner.nick, ["couple_lvl"] = c.Acc.couple_lvl },
                ["list"] = lines.Skip(Math.Max(0, c.Int("page")) * 20).Take(20).ToList() };
        }

        // ---- special rings and enchant ---------------------------------------------------------

        /// <summary>Makes a special ring from its coupleSRingRecipeList row: the first need is the price,
        /// the rest materials from the couple's storage.</summary>
        [Tcp]
        Obj set_make_special_couple_ring(Call c)
        {
            Account partner = Partner(c.Acc, COUPLE_NOT_6);
            string id = c.Need("ring_id");
            JsonData recipe = TableRows("coupleSRingRecipeList").FirstOrDefault(r => S(r, "ring_id") == id) ?? throw new Fail(COUPLERING_NONEXISTENT_02);
            if (c.Acc.rings.ContainsKey("special/" + id)) throw new Fail(COUPLE_RING_09);
            TakeNeeds(c.Acc, partner, Needs(S(recipe, "material_type"), S(recipe, "require_material")), GOODS_SHORTAGE, COUPLE_RING_08);
            c.Acc.rings["special/" + id] = 0;
            return null;
        }

        /// <summary>Enchants an owned ring from `enchant` (the client's level, which must be the server's) by its
        /// coupleRingEnchantList row; with use_ticket Y the row's ringshield_number of tr tickets are spent too.
        /// The data has no failure rate, so an enchant always succeeds.</summary>
        [Tcp]
        Obj set_ring_up(Call c)
        {
            Account partner = Partner(c.Acc, COUPLERING_NOT_ALEADY_00);
            string key = c.Need("ring_type") + "/" + c.Need("ring_id");
            if (!c.Acc.rings.ContainsKey(key)) throw new Fail(COUPLERING_NONEXISTENT_00);
            int now = c.Acc.rings[key];
            if (c.Int("enchant") != now) throw new Fail(COUPLERING_SYNC_00);
            JsonData row = TableRows("coupleRingEnchantList").FirstOrDefault(r => S(r, "ring_type") == c.Str("ring_type") && S(r, "upgrade_no") == now.ToString())
                ?? throw new Fail(COUPLERING_MAXGRADE);
            var needs = Needs(S(row, "monetary_type"), S(row, "require_material"));
            if (c.Str("use_ticket") == "Y") needs.Add(new KeyValuePair<string, KeyValuePair<string, int>>("ticket", new KeyValuePair<string, int>("tr", int.Parse(S(row, "ringshield_number")))));
            TakeNeeds(c.Acc, partner, needs, COUPLERING_MATERIAL_LACK_00, COUPLERING_ITEMMATERIAL_LACK);
            c.Acc.rings[key] = now + 1;
            return new Obj { ["success"] = "y", ["enchant"] = now + 1 };
        }

        // ---- break-up record -------------------------------------------------------------------

        [Tcp]
        Obj get_couple_ex(Call c)
        {
            Account ex = c.Acc.ex_seq > 0 ? FindBySeq(c.Acc.ex_seq) : null;
            return new Obj { ["ex_couple"] = new Obj { ["ex_seq"] = ex != null ? ex.seq : 0, ["ex_nick"] = ex != null ? ex.nick : "",
                ["ex_user_lvl"] = ex != null ? ex.lvl : 0, ["couple_cnt"] = c.Acc.couple_cnt, ["wedding_cnt"] = c.Acc.wedding_cnt,
                ["couple_dt"] = c.Acc.couple_dt, ["wedding_dt"] = c.Acc.wedding_dt, ["break_dt"] = c.Acc.break_dt } };
        }

        /// <summary>The partner who broke the couple up while this one was not asked (connect_user), told once.</summary>
        [Tcp]
        Obj get_couple_break_notice(Call c)
        {
            Account by = c.Acc.break_by > 0 ? FindBySeq(c.Acc.break_by) : null;
            c.Acc.break_by = 0;
            return by == null ? new Obj() : new Obj { ["connect_user"] = Profile(by, c.Acc) };
        }

        /// <summary>Clears the record of the last break-up for CoupleExResetRb rubies.</summary>
        [Tcp]
        Obj set_couple_ex_reset(Call c)
        {
            if (c.Acc.ex_seq == 0) throw new Fail(COUPLE_NOT);
            if (Money(c.Acc, "rb") < CoupleExResetRb) throw new Fail(DIVORCE_INITIALIZE_RUBY_LACK);
            c.Acc.money["rb"] = Money(c.Acc, "rb") - CoupleExResetRb;
            c.Acc.ex_seq = 0;
            c.Acc.break_dt = default(DateTime);
            return null;
        }
    }
}
