// Stand-in for the game's servers: the stores opened from the lobby and the lucky box.
// - Real-money products (get_iap_list) are the server-only iapProductList rows. An order number is
//   issued for a listed product at its listed price (set_iap_ready); the receipt that follows
//   (set_iap_done) is refused: this stand-in has no store to verify a receipt with, so no purchase
//   with real money is ever granted.
// - The currency exchange (set_exchange) sells the data's exchangeParamList rows for game currency.
// - The surprise store sells the server-only surpriseStoreList row that is running, buy_max per character.
// - The secret cube store sells the server-only secretCubeStoreList rows for cube points (stock_max
//   per character when stock_cond is set).
// - The plus store sells the server-only plusStoreList row that is running, buy_max_cnt per character,
//   in game currency (pay_*) for its basic product (bp_*) and the plusStoreRewardList slot whose
//   buy_fr..buy_to holds the offer's total purchase count (buy_cnt, all characters; my_buy_cnt is
//   this character's). An offer with a store_prod_id is real money: only an order is issued.
// - The pay event (get_iap_acc_event) is the server-only payEventList row that is running; its
//   payEventRewardList tiers (acc_cnt) are paid once each when the character's accumulated payment for
//   the event (pay_acc, which only an operator raises: no real-money purchase is granted here) reaches
//   the tier's acc.
// - The growth package's levels (get_upgrowth_package_status) are its growthItemList rows, listed once the
//   character owns the package (growth_owned, which only an operator sets: no real-money purchase is
//   granted); a level is reached at the character's level, and claimed once (set_upgrowth_package_obtain, growth_done).
// - The lucky box draws from the server-only gachaObtainList rows of a quality at the gachaList price;
//   a quality with a cooltime gives one free draw per cooltime.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using LitJson;

namespace GameServer
{
    public static class StoreErr
    {
        public const int GACHA_CNT = 12101, GOODS_SHORTAGE = 12102, GOODS_SHORTAGE_1 = 12103, GOODS_SHORTAGE_2 = 12104;
        public const int PAY_FAIL01 = 80201, INAPP_NOT_FIND = 80301, INAPP_RUBY_LACK = 80302;
        public const int ORDER_NOT_FIND = 80401, ORDER_NUMBER_EXCEED = 80402;
        public const int CUBE_SHOP_NOT_FIND = 80701, CUBE_SHOP_CA_SHORTAGE = 80702, CUBE_SHOP_CP_SHORTAGE = 80703, CUBE_SHOP_COUNT_EXCESS = 80704;
        public const int PLUS_NOT_FIND = 81700, PLUS_PERIOD = 81701, PLUS_COUNT = 81702, PLUS_SHORTAGE = 81706, PLUS_IAP_NOT_FIND = 81800;
        public const int SURPRISE_NOT_FIND = 80901, SURPRISE_SHORTAGE = 80902, SURPRISE_COUNT_EXCESS = 80903, SURPRISE_PERIOD_EXCESS = 80904;
    }

    public sealed partial class Account
    {
        public Dictionary<string, string> iap_orders = new Dictionary<string, string>();    // order number -> store product id
        public Dictionary<string, int> surprise_bought = new Dictionary<string, int>();     // surprise id -> times bought
        public Dictionary<string, int> cube_bought = new Dictionary<string, int>();          // cube store prod id -> times bought
        public Dictionary<string, int> plus_bought = new Dictionary<string, int>();         // plus id -> times bought
        public Dictionary<string, int> pay_acc = new Dictionary<string, int>();             // pay event id -> accumulated payment
        public List<string> pay_tiers = new List<string>();                                 // pay event tiers paid ("event:acc_cnt")
        public List<string> growth_owned = new List<string>();                              // growth packages owned (prod_id)
        public List<string> growth_done = new List<string>();                               // growth levels claimed ("prod_id:qualification")
        public Dictionary<string, DateTime> gacha_free_at = new Dictionary<string, DateTime>(); // quality -> last free draw
        public int ts_bought; public DateTime ts_day;                                       // clear tickets bought that day
    }

    public sealed partial class Server
    {
        readonly Random storeRnd = new Random();
        int orderSeq;

        static DateTime Date(JsonData r, string key)
        {
            DateTime d;
            return DateTime.TryParse(S(r, key), CultureInfo.InvariantCulture, DateTimeStyles.None, out d) ? d : DateTime.MinValue;
        }

        static double Price(JsonData r, string key)
        {
            double v;
            return double.TryParse(S(r, key), NumberStyles.Float, CultureInfo.InvariantCulture, out v) ? v : 0;
        }

        // ---- real-money products ------------------------------------------------------------------

        IEnumerable<JsonData> IapRows(int store) { return TableRows("iapProductList").Where(r => N(r, "store") == store); }

        /// <summary>The products of one kind (prod_type) on one store, as NetData.IAP_Product.</summary>
        [Tcp]
        Obj get_iap_list(Call c)
        {
            string type = c.Str("prod_type");
            return new Obj
            {
                ["iap_list"] = IapRows(c.Int("store")).Where(r => S(r, "prod_type") == type).Select(r => new Obj
                {
                    ["store_prod_id"] = S(r, "store_prod_id"), ["prod_id"] = S(r, "prod_id"), ["prod_type"] = type,
                    ["base_ruby"] = N(r, "base_ruby"), ["bonus_ruby"] = N(r, "bonus_ruby"), ["max_buy"] = N(r, "max_buy"), ["curr_buy"] = 0,
                    ["remain_days"] = -1, ["fr_dt"] = S(r, "fr_dt"), ["to_dt"] = S(r, "to_dt"),
                }).ToList(),
            };
        }

        /// <summary>Issues an order number for a listed product at its listed price.</summary>
        [Tcp]
        Obj set_iap_ready(Call c)
        {
            string id = c.Need("store_prod_id");
            JsonData row = IapRows(c.Int("store")).FirstOrDefault(r => S(r, "store_prod_id") == id);
            double price;
            double.TryParse(c.Str("price"), NumberStyles.Float, CultureInfo.InvariantCulture, out price);
            if (row == null || Math.Abs(Price(row, "price") - price) > 0.001) throw new Fail(StoreErr.INAPP_NOT_FIND);
            string order = string.Format("A{0:yyyyMMddHHmmss}{1:D4}", Now, ++orderSeq % 10000);
            c.Acc.iap_orders[order] = id;
            return new Obj { ["orderNum"] = order, ["server_id"] = 1 };
        }

        /// <summary>The store's receipt for an order: the order must be this character's, for that
        /// product; the receipt itself cannot be verified here (no store), so the payment is refused
        /// and nothing is granted.</summary>
        [Tcp]
        Obj set_iap_done(Call c)
        {
            string order = c.Need("orderNum"), id;
            if (!c.Acc.iap_orders.TryGetValue(order, out id) || id != c.Str("store_prod_id")) throw new Fail(StoreErr.ORDER_NOT_FIND);
            c.Acc.iap_orders.Remove(order);
            Log("receipt for order {0} ({1}) not verified: no store to check it with", order, id);
            throw new Fail(StoreErr.PAY_FAIL01);
        }

        // ---- currency exchange --------------------------------------------------------------------

        /// <summary>Buys an exchangeParamList row: price in prod_type money for amount + amount_bonus of goods.</summary>
        [Tcp]
        Obj set_exchange(Call c)
        {
            string id = c.Need("prod_id");
            JsonData row = TableRows("exchangeParamList").FirstOrDefault(r => S(r, "prod_id") == id);
            if (row == null) throw new Fail(StoreErr.INAPP_NOT_FIND);
            string pay = S(row, "prod_type");
            int price = (int)Price(row, "price"), qty = N(row, "amount") + N(row, "amount_bonus");
            if (Money(c.Acc, pay) < price) throw new Fail(StoreErr.INAPP_RUBY_LACK);
            if (S(row, "goods") == "ts" && TsBoughtToday(c.Acc) >= TsDailyMax) throw new Fail(StoreErr.INAPP_NOT_FIND);
            if (S(row, "goods") == "ts") c.Acc.ts_bought++;
            c.Acc.money[pay] = Money(c.Acc, pay) - price;
            if (S(row, "goods") == "en") Grant(c.Acc, "energy", "", qty);
            else Grant(c.Acc, "money", S(row, "goods"), qty);
            return null;
        }

        /// <summary>Clear tickets a character may buy a day: the data has no column for it, so the stand-in's constant.</summary>
        public const int TsDailyMax = 10;

        int TsBoughtToday(Account a)
        {
            if (a.ts_day != Now.Date) { a.ts_day = Now.Date; a.ts_bought = 0; }
            return a.ts_bought;
        }

        /// <summary>The clear-ticket offer (the exchangeParamList rows of goods ts) with today's purchases; none
        /// once the day's purchases reach TsDailyMax.</summary>
        [Tcp]
        Obj get_ts_price(Call c)
        {
            int bought = TsBoughtToday(c.Acc);
            return new Obj { ["prod_list"] = TableRows("exchangeParamList").Where(r => S(r, "goods") == "ts" && bought < TsDailyMax)
                .Select(r => new Obj { ["prod_id"] = S(r, "prod_id"), ["price"] = (int)Price(r, "price"), ["monetary"] = S(r, "prod_type"), ["cnt"] = bought, ["max"] = TsDailyMax }).ToList() };
        }

        // ---- surprise store -----------------------------------------------------------------------

        JsonData RunningSurprise() { return TableRows("surpriseStoreList").FirstOrDefault(r => Date(r, "fr_dt") <= Now && Now < Date(r, "to_dt")); }

        /// <summary>The running offer's window for the hot-time status (the lobby's surprise button), or null.</summary>
        Obj SurpriseWindow()
        {
            JsonData row = RunningSurprise();
            return row == null ? null : new Obj { ["fr_dt"] = S(row, "fr_dt"), ["to_dt"] = S(row, "to_dt") };
        }

        int Bought(Account a, string id) { int n; return a.surprise_bought.TryGetValue(id, out n) ? n : 0; }

        /// <summary>The running surprise offer with this character's purchases (an empty answer when none runs).</summary>
        [Tcp]
        Obj get_surprise_list(Call c)
        {
            JsonData row = RunningSurprise();
            if (row == null) return new Obj();
            string id = S(row, "surprise_id");
            return new Obj
            {
                ["surprise_id"] = id, ["fr_dt"] = S(row, "fr_dt"), ["to_dt"] = S(row, "to_dt"), ["buy_cnt"] = Bought(c.Acc, id),
                ["buy_max"] = N(row, "buy_max"), ["remain_cnt"] = -1, ["buy_type"] = S(row, "buy_type"), ["buy_id"] = S(row, "buy_id"),
                ["buy_qty"] = N(row, "buy_qty"),
                ["prod_list"] = new[] { new Obj { ["prod_type"] = S(row, "prod_type"), ["prod_id"] = S(row, "prod_id"), ["prod_qty"] = N(row, "prod_qty") } },
            };
        }

        [Tcp]
        Obj set_surprise_purchase(Call c)
        {
            string id = c.Need("surprise_id");
            JsonData row = TableRows("surpriseStoreList").FirstOrDefault(r => S(r, "surprise_id") == id);
            if (row == null) throw new Fail(StoreErr.SURPRISE_NOT_FIND);
            if (row != RunningSurprise()) throw new Fail(StoreErr.SURPRISE_PERIOD_EXCESS);
            if (Bought(c.Acc, id) >= N(row, "buy_max")) throw new Fail(StoreErr.SURPRISE_COUNT_EXCESS);
            string pay = S(row, "buy_id");
            if (Money(c.Acc, pay) < N(row, "buy_qty")) throw new Fail(StoreErr.SURPRISE_SHORTAGE);
            c.Acc.money[pay] = Money(c.Acc, pay) - N(row, "buy_qty");
            c.Acc.surprise_bought[id] = Bought(c.Acc, id) + 1;
            Grant(c.Acc, S(row, "prod_type"), S(row, "prod_id"), N(row, "prod_qty"));
            return null;
        }

        // ---- secret cube store -------------------------------------------------------------------

        int CubeBought(Account a, string id) { int n; return a.cube_bought.TryGetValue(id, out n) ? n : 0; }

        /// <summary>The cube store's products (NetData.CubeStoreProduct), cnt being this character's purchases.</summary>
        [Tcp]
        Obj get_secret_list(Call c)
        {
            return new Obj
            {
                ["secret_list"] = TableRows("secretCubeStoreList").Select(r => new Obj
                {
                    ["prod_id"] = S(r, "prod_id"), ["stock_type"] = S(r, "stock_type"), ["stock_id"] = S(r, "stock_id"), ["monetary"] = S(r, "monetary"),
                    ["price"] = N(r, "price"), ["stock_cond"] = N(r, "stock_cond"), ["stock_max"] = N(r, "stock_max"), ["stock_amount"] = N(r, "stock_amount"),
                    ["cnt"] = CubeBought(c.Acc, S(r, "prod_id")),
                }).ToList(),
            };
        }

        [Tcp]
        Obj set_secret_purchase(Call c)
        {
            Account a = c.Acc;
            string id = c.Need("prod_id");
            JsonData row = TableRows("secretCubeStoreList").FirstOrDefault(r => S(r, "prod_id") == id);
            if (row == null) throw new Fail(StoreErr.CUBE_SHOP_NOT_FIND);
            if (N(row, "stock_cond") != 0 && CubeBought(a, id) >= N(row, "stock_max")) throw new Fail(StoreErr.CUBE_SHOP_COUNT_EXCESS);
            string pay = S(row, "monetary"), type = S(row, "stock_type"), stock = S(row, "stock_id");
            if (Money(a, pay) < N(row, "price")) throw new Fail(pay == "cs" ? StoreErr.CUBE_SHOP_CA_SHORTAGE : StoreErr.CUBE_SHOP_CP_SHORTAGE);
            a.money[pay] = Money(a, pay) - N(row, "price");
            a.cube_bought[id] = CubeBought(a, id) + 1;
            if (type == "costume") a.costumes[stock] = Infinity;
            else Grant(a, type, stock, N(row, "stock_amount"));
            return new Obj { ["obtain_list"] = new[] { new Obj { ["type"] = type, ["id"] = stock, ["qty_days"] = type == "costume" ? 0 : N(row, "stock_amount") } } };
        }

        // ---- plus store ---------------------------------------------------------------------------

        JsonData RunningPlus() { return TableRows("plusStoreList").FirstOrDefault(r => Date(r, "fr_dt") <= Now && Now < Date(r, "to_dt")); }

        /// <summary>The running plus offer's window for the hot-time status (the lobby's plus button), or null.</summary>
        Obj PlusWindow()
        {
            JsonData row = RunningPlus();
            return row == null ? null : new Obj { ["fr_dt"] = S(row, "fr_dt"), ["to_dt"] = S(row, "to_dt") };
        }

        static int PlusBought(Account a, string id) { int n; return a.plus_bought.TryGetValue(id, out n) ? n : 0; }
        int PlusTotal(string id) { return Accounts.Sum(a => PlusBought(a, id)); }

        /// <summary>The running offer (NetData.PlusStoreInfo); an empty answer when none runs.</summary>
        [Tcp]
        Obj get_plus_store_info(Call c)
        {
            JsonData row = RunningPlus();
            if (row == null) return new Obj();
            string id = S(row, "plus_id");
            return new Obj
            {
                ["plus_id"] = id, ["fr_dt"] = S(row, "fr_dt"), ["to_dt"] = S(row, "to_dt"), ["to_dt_with_maintain"] = S(row, "to_dt"),
                ["my_buy_cnt"] = PlusBought(c.Acc, id), ["buy_max_cnt"] = N(row, "buy_max_cnt"), ["buy_cnt"] = PlusTotal(id),
                ["pay_type"] = S(row, "pay_type"), ["pay_id"] = S(row, "pay_id"), ["pay_qty"] = N(row, "pay_qty"), ["store_prod_id"] = S(row, "store_prod_id"),
            };
        }

        /// <summary>The running offer's basic product and a page (9 slots) of its reward slots; no
        /// store_list when none runs.</summary>
        [Tcp]
        Obj get_plus_store_rewards(Call c)
        {
            JsonData row = RunningPlus();
            if (row == null) return new Obj();
            string id = S(row, "plus_id");
            int page = Math.Max(1, c.Int("page"));
            return new Obj
            {
                ["bp_type"] = S(row, "bp_type"), ["bp_id"] = S(row, "bp_id"), ["bp_qty"] = N(row, "bp_qty"),
                ["store_list"] = TableRows("plusStoreRewardList").Where(r => S(r, "plus_id") == id).OrderBy(r => N(r, "psl_seq")).Skip((page - 1) * 9).Take(9).Select(r => new Obj
                {
                    ["gift_type"] = S(r, "gift_type"), ["psl_seq"] = N(r, "psl_seq"), ["buy_fr"] = N(r, "buy_fr"), ["buy_to"] = N(r, "buy_to"),
                    ["rewards"] = new[] { new Obj { ["psr_seq"] = 1, ["prod_type"] = S(r, "prod_type"), ["prod_id"] = S(r, "prod_id"), ["prod_qty"] = N(r, "prod_qty") } },
                }).ToList(),
            };
        }

        /// <summary>Buys the running offer in game currency: the sent basic product and price must be the
        /// row's; grants the basic product and the slot holding the new total count.</summary>
        [Tcp]
        Obj set_plus_store_purchase(Call c)
        {
            Account a = c.Acc;
            string id = c.Need("plus_id");
            JsonData row = TableRows("plusStoreList").FirstOrDefault(r => S(r, "plus_id") == id);
            if (row == null || S(row, "store_prod_id") != "" || c.Str("prod_type") != S(row, "bp_type") || c.Str("prod_id") != S(row, "bp_id")
                || c.Int("prod_qty") != N(row, "bp_qty") || c.Str("buy_type") != S(row, "pay_type") || c.Str("buy_id") != S(row, "pay_id")
                || c.Int("buy_qty") != N(row, "pay_qty")) throw new Fail(StoreErr.PLUS_NOT_FIND);
            if (row != RunningPlus()) throw new Fail(StoreErr.PLUS_PERIOD);
            if (PlusBought(a, id) >= N(row, "buy_max_cnt")) throw new Fail(StoreErr.PLUS_COUNT);
            string pay = S(row, "pay_id");
            if (Money(a, pay) < N(row, "pay_qty")) throw new Fail(StoreErr.PLUS_SHORTAGE);
            a.money[pay] = Money(a, pay) - N(row, "pay_qty");
            a.plus_bought[id] = PlusBought(a, id) + 1;
            if (S(row, "bp_type") != "") Grant(a, S(row, "bp_type"), S(row, "bp_id"), N(row, "bp_qty"));
            int total = PlusTotal(id);
            foreach (JsonData r in TableRows("plusStoreRewardList").Where(r => S(r, "plus_id") == id && N(r, "buy_fr") <= total && total <= N(r, "buy_to")))
                Grant(a, S(r, "prod_type"), S(r, "prod_id"), N(r, "prod_qty"));
            return null;
        }

        /// <summary>An order for a real-money offer: the offer's store product, then as set_iap_ready.</summary>
        [Tcp]
        Obj set_plus_store_iap_ready(Call c)
        {
            string id = c.Need("plus_id");
            JsonData row = TableRows("plusStoreList").FirstOrDefault(r => S(r, "plus_id") == id);
            if (row == null || S(row, "store_prod_id") == "" || S(row, "store_prod_id") != c.Str("store_prod_id")) throw new Fail(StoreErr.PLUS_IAP_NOT_FIND);
            return set_iap_ready(c);
        }

        // ---- pay event ----------------------------------------------------------------------------

        JsonData RunningPayEvent() { return TableRows("payEventList").FirstOrDefault(r => Date(r, "fr_dt") <= Now && Now < Date(r, "to_dt")); }

        /// <summary>The running pay event's window for the hot-time status (the lobby's pay event button), or null.</summary>
        Obj PayEventWindow()
        {
            JsonData row = RunningPayEvent();
            return row == null ? null : new Obj { ["fr_dt"] = S(row, "fr_dt"), ["to_dt"] = S(row, "to_dt") };
        }

        /// <summary>The running pay event (NetData.PayEventStatus) with this character's accumulated payment;
        /// tiers reached and not yet paid are paid now (receipt 1). An empty answer when none runs.</summary>
        [Tcp]
        Obj get_iap_acc_event(Call c)
        {
            JsonData row = RunningPayEvent();
            if (row == null) return new Obj();
            Account a = c.Acc;
            string id = S(row, "event_id");
            int acc;
            a.pay_acc.TryGetValue(id, out acc);
            var tiers = new List<Obj>();
            foreach (JsonData r in TableRows("payEventRewardList").Where(r => S(r, "event_id") == id).OrderBy(r => N(r, "acc_cnt")))
            {
                string tier = id + ":" + N(r, "acc_cnt");
                if (acc >= N(r, "acc") && !a.pay_tiers.Contains(tier))
                {
                    a.pay_tiers.Add(tier);
                    c.Balance = true;
                    Grant(a, S(r, "type"), S(r, "id"), N(r, "qty"));
                }
                tiers.Add(new Obj { ["acc_cnt"] = N(r, "acc_cnt"), ["type"] = S(r, "type"), ["id"] = S(r, "id"), ["qty"] = N(r, "qty"), ["receipt"] = a.pay_tiers.Contains(tier) ? 1 : 0 });
            }
            return new Obj { ["event_id"] = N(row, "event_id"), ["acc"] = acc, ["rewards"] = tiers, ["fr_dt"] = S(row, "fr_dt"), ["to_dt"] = S(row, "to_dt") };
        }

        // ---- growth package -----------------------------------------------------------------------

        /// <summary>The growth package's levels (NetData.GrowthStatus): none until the character owns it.</summary>
        [Tcp]
        Obj get_upgrowth_package_status(Call c)
        {
            string id = c.Need("prod_id");
            return new Obj
            {
                ["status"] = TableRows("growthItemList").Where(r => S(r, "pakege_id") == id && c.Acc.growth_owned.Contains(id)).Select(r => new Obj
                {
                    ["require_lvl"] = N(r, "qualification"), ["success"] = c.Acc.lvl >= N(r, "qualification") ? "y" : "n",
                    ["complete"] = c.Acc.growth_done.Contains(id + ":" + N(r, "qualification")) ? "y" : "n",
                }).ToList(),
            };
        }

        /// <summary>Claims a growth package level (obtain_lvl, its row's qualification) once: the package owned and the
        /// level reached; pays the growthItemList row's reward.</summary>
        [Tcp]
        Obj set_upgrowth_package_obtain(Call c)
        {
            string id = c.Need("prod_id"), level = id + ":" + c.Int("obtain_lvl");
            JsonData row = TableRows("growthItemList").FirstOrDefault(r => S(r, "pakege_id") == id && N(r, "qualification") == c.Int("obtain_lvl"));
            if (row == null || !c.Acc.growth_owned.Contains(id) || c.Acc.lvl < N(row, "qualification") || c.Acc.growth_done.Contains(level))
                throw new Fail(StoreErr.INAPP_NOT_FIND);
            c.Acc.growth_done.Add(level);
            Grant(c.Acc, S(row, "reward_type"), S(row, "reward_id"), N(row, "reward_qty"));
            return new Obj { ["obtain_list"] = new[] { new Obj { ["type"] = S(row, "reward_type"), ["id"] = S(row, "reward_id"), ["qty_days"] = N(row, "reward_qty") } } };
        }

        // ---- lucky box ----------------------------------------------------------------------------

        /// <summary>Seconds to the next free draw of a gachaList row (0: free now).</summary>
        int FreeIn(Account a, JsonData row)
        {
            DateTime last;
            if (!a.gacha_free_at.TryGetValue(S(row, "quality"), out last)) return 0;
            return Math.Max(0, (int)Math.Ceiling((last.AddSeconds(N(row, "cooltime")) - Now).TotalSeconds));
        }

        /// <summary>Lucky-box unit prices by quality (gachaList) and the free-draw timers of the qualities with a cooltime.</summary>
        [Tcp]
        Obj get_gacha_free_cooltime(Call c)
        {
            var price = new Obj { ["rb"] = 0, ["sc"] = 0, ["dn"] = 0, ["rb1"] = 0, ["rb2"] = 0 };
            foreach (JsonData r in TableRows("gachaList")) price[S(r, "quality")] = N(r, "unit_price");
            return new Obj
            {
                ["unit_price"] = price,
                ["cooltime"] = TableRows("gachaList").Where(r => N(r, "cooltime") > 0)
                    .Select(r => new Obj { ["quality"] = S(r, "quality"), ["cooltime"] = N(r, "cooltime"), ["remain_sec"] = FreeIn(c.Acc, r) }).ToList(),
            };
        }

        /// <summary>Draws cnt (1 or 10) prizes of a quality: a single draw is free when its timer is
        /// out; rb draws are paid with tg tickets and rb2 draws with tl tickets while they last, else
        /// in the quality's money at the unit price.</summary>
        [Tcp]
        Obj set_gacha_exec(Call c)
        {
            Account a = c.Acc;
            string quality = c.Need("quality");
            int cnt = c.Int("cnt");
            JsonData row = TableRows("gachaList").FirstOrDefault(r => S(r, "quality") == quality);
            List<JsonData> pool = TableRows("gachaObtainList").Where(r => S(r, "quality") == quality).ToList();
            if ((cnt != 1 && cnt != 10) || row == null || pool.Count == 0) throw new Fail(StoreErr.GACHA_CNT);
            string ticket = quality == "rb" ? "tg" : quality == "rb2" ? "tl" : null;
            if (cnt == 1 && N(row, "cooltime") > 0 && FreeIn(a, row) == 0) a.gacha_free_at[quality] = Now;
            else if (ticket != null && Money(a, ticket) >= cnt) a.money[ticket] = Money(a, ticket) - cnt;
            else
            {
                string money = quality.StartsWith("rb") ? "rb" : quality;
                int price = cnt * N(row, "unit_price");
                if (Money(a, money) < price)
                    throw new Fail(money == "rb" ? StoreErr.GOODS_SHORTAGE : money == "dn" ? StoreErr.GOODS_SHORTAGE_1 : StoreErr.GOODS_SHORTAGE_2);
                a.money[money] = Money(a, money) - price;
            }
            int total = pool.Sum(r => N(r, "rate"));
            var got = new List<Obj>();
            for (int i = 0; i < cnt; i++)
            {
                int roll = storeRnd.Next(total);
                JsonData prize = pool.First(r => (roll -= N(r, "rate")) < 0);
                string type = S(prize, "type"), id = S(prize, "id");
                int qty = N(prize, "qty_days");
                if (type == "item")
                {
                    DateTime from;
                    if (!a.items.TryGetValue(id, out from) || from < Now) from = Now;
                    a.items[id] = from.AddDays(qty);
                }
                else Grant(a, type, id, qty);
                got.Add(new Obj { ["type"] = type, ["id"] = id, ["qty_days"] = qty, ["jackpot"] = S(prize, "jackpot") });
            }
            return new Obj { ["obtain_list"] = got };
        }
    }
}
