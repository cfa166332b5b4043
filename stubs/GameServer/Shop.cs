// Stand-in for the game's servers: the avatar shop, the wardrobe (worn parts and saved outfits) and
// the costume and item inventories. Prices and slots come from the shipped data table.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using LitJson;

namespace GameServer
{
    public static class ShopErr
    {
        public const int PRICE_DIFFERENT_0 = 20201, RUBY_LACK = 20202, PRICE_DIFFERENT_1 = 20203, DEN_LACK_1 = 20204;
        public const int COSTUME_ALREADY_INDEFINITE = 20210, COSTUME_DIFFERENT_GENDER = 20211, COSTUME_NOT_BUY = 20213, COSTUME_NOTFOUND = 20501, COSTUME_NOT_ON = 20502;
        public const int COSTUME_CODY_LOT = 20801;
        public const int ITEM_NOT_RUBY_BUY = 130201, ITEM_RUBY_LACK = 130202, ITEM_NOT_DEN_BUY = 130203, ITEM_DEN_LACK = 130204;
        public const int VIPSHOP_00 = 82001, VIPSHOP_01 = 82002, CROWN_TYPE_00 = 180101, CROWN_TYPE_01 = 180102, CROWN_TYPE_02 = 180103;
        public const int ITEM_PRICE_NOT_BUY = 130206, ITEM_LV_NOTBUY = 130207, ITEM_GRADE_NOTBUY = 130208, ITEM_DIFFERENT = 130211, ITEM_TYPE_2_ALREADY_INDEFINITE = 130212;
        public const int SURPRISEDISCOUNT_03 = 22006, SURPRISEDISCOUNT_04 = 22007, SURPRISEDISCOUNT_09 = 22009;
    }

    /// <summary>A saved outfit (NetData.Codi).</summary>
    public sealed class CodySlot
    {
        public int slot;
        public string cody_nm, w, x, y, z, f, a, b;
    }

    public sealed partial class Account
    {
        public Dictionary<string, string> costumes = new Dictionary<string, string>();   // costume id -> expiry ("infinity" or a date)
        public Dictionary<string, DateTime> items = new Dictionary<string, DateTime>();  // item id -> expiry
        public List<CodySlot> codies = new List<CodySlot>();
        public List<string> sur_draw = new List<string>();   // the surprise sale's current draw (costume ids)
        public int sur_cnt, sur_buy_cnt;                      // its refreshes and surprise pieces bought that day
        public DateTime sur_day;                              // the day of the draw
    }

    public sealed partial class Server
    {
        /// <summary>Part letters in the order of the data's `parts` numbers (UIHelper.PartsCostume from w).</summary>
        static readonly string[] PartLetters = { "w", "x", "y", "z", "t", "f", "a", "b", "c", "d", "o", "e", "m", "v" };
        /// <summary>The parts a character wears (NetData.User.Costume).</summary>
        static readonly string[] WornParts = { "w", "x", "y", "z", "f", "a", "b", "c", "d", "o", "e", "m", "v" };
        public const string Infinity = "infinity";

        static string S(JsonData r, string key) { return r != null && r.ContainsKey(key) && r[key] != null ? r[key].ToString() : ""; }
        static int N(JsonData r, string key) { int v; return int.TryParse(S(r, key), out v) ? v : 0; }

        static List<string> Strs(Call c, string key)
        {
            var list = new List<string>();
            JsonData d = c.Req != null && c.Req.IsObject && c.Req.ContainsKey(key) ? c.Req[key] : null;
            for (int i = 0; d != null && d.IsArray && i < d.Count; i++) list.Add(d[i].ToString());
            return list;
        }

        JsonData CostumeRow(string id) { return TableRows("avatarCostumeList").FirstOrDefault(r => S(r, "costume_id") == id); }

        /// <summary>A costume row, else an emoticon or motion row (these are sold and kept with the costumes).</summary>
        JsonData ShopRow(string id) { return CostumeRow(id) ?? TableRows("emoticonList").FirstOrDefault(r => S(r, "key") == id) ?? TableRows("motionList").FirstOrDefault(r => S(r, "motion_id") == id); }

        static string Part(JsonData row) { int p = N(row, "parts"); return p >= 0 && p < PartLetters.Length ? PartLetters[p] : "w"; }

        /// <summary>Sold in the shop: view Sell (1), SellSet (3) or SellActEmot (7), with a price.</summary>
        static bool OnSale(JsonData row) { int v = N(row, "view"); return (v == 1 || v == 3 || v == 7) && N(row, "revalue") > 0; }

        bool Owns(Account a, string id)
        {
            string exp;
            if (!a.costumes.TryGetValue(id, out exp)) return false;
            DateTime until;
            return exp == Infinity || !DateTime.TryParse(exp, CultureInfo.InvariantCulture, DateTimeStyles.None, out until) || until > Now;
        }

        /// <summary>Owned, or a free piece of the data (the starting costumes).</summary>
        bool MayWear(Account a, string id)
        {
            JsonData row = CostumeRow(id);
            return Owns(a, id) || row != null && N(row, "revalue") == 0 && S(row, "gender") == a.sex;
        }

        /// <summary>The worn parts with every part present ("" for none).</summary>
        public Obj Wearing(Account a, bool own = false)
        {
            var o = new Obj();
            foreach (string p in WornParts) { string id; o[p] = a.wearing.TryGetValue(p, out id) && id != null ? id : ""; }
            // Another character wearing no emoticon: the data's first emoticon (the story begin page draws every helper's).
            if (!own && (string)o["e"] == "") o["e"] = TableRows("emoticonList").Select(r => S(r, "key")).FirstOrDefault() ?? "";
            return o;
        }

        Obj CostumeObj(string id, string exp)
        {
            // An emoticon or a motion is kept with the costumes; its row gives its part (e, m).
            JsonData row = ShopRow(id);
            return new Obj { ["costume_id"] = id, ["parts"] = row != null ? Part(row) : "w", ["expire_dt"] = exp };
        }

        /// <summary>Price factor of a period for a costume (ShopHelper.GetItemPrice, normal and gift prices).</summary>
        static int PeriodFactor(string period, string part)
        {
            if (period == "i" && (part == "c" || part == "d")) period = "q";
            switch (period)
            {
                case "w": case "td": case "oh": case "gift_rb_1": return 1;
                case "m": case "th": return 2;
                case "gift_rb_3": return 3;
                case "q": return 4;
                case "i": return 6;
                default: throw new Fail(ShopErr.PRICE_DIFFERENT_1);
            }
        }

        string Expiry(string period, string had)
        {
            DateTime from;
            if (!DateTime.TryParse(had, CultureInfo.InvariantCulture, DateTimeStyles.None, out from) || from < Now) from = Now;
            switch (period)
            {
                case "w": return from.AddDays(7).ToString(Json.DateFormat, CultureInfo.InvariantCulture);
                case "m": return from.AddDays(30).ToString(Json.DateFormat, CultureInfo.InvariantCulture);
                case "q": return from.AddDays(90).ToString(Json.DateFormat, CultureInfo.InvariantCulture);
                case "td": case "th": return from.AddDays(3).ToString(Json.DateFormat, CultureInfo.InvariantCulture);
                case "oh": return from.AddDays(1).ToString(Json.DateFormat, CultureInfo.InvariantCulture);
                default: return Infinity;
            }
        }

        /// <summary>Takes a price in rb and dn after checking it against the balance.</summary>
        void Pay(Account a, int rb, int dn)
        {
            if (Money(a, "rb") < rb) throw new Fail(ShopErr.RUBY_LACK);
            if (Money(a, "dn") < dn) throw new Fail(ShopErr.DEN_LACK_1);
            a.money["rb"] = Money(a, "rb") - rb;
            a.money["dn"] = Money(a, "dn") - dn;
        }

        // ---- avatar shop ----------------------------------------------------------------------

        /// <summary>Rows the shop badges hot (h), listed on its Hot tab.</summary>
        static readonly string[] HotCostumes = { "fx0101", "mx0101" };

        /// <summary>Brand rows: view SellBrand (11) with a price, sold for good at their revalue (ShopHelper.GetItemPrice, Brand).</summary>
        static bool Brand(JsonData row) { return N(row, "view") == 11 && N(row, "revalue") > 0; }

        /// <summary>The surprise sale by refresh count: cnt, the ruby price of the refresh to it, and its draw's
        /// discount (%) (the client's surprise_dc, NetData.SurpriseShopSalePrice).</summary>
        static readonly int[][] SurpriseDc = { new[] { 0, 0, 10 }, new[] { 1, 30, 20 }, new[] { 2, 60, 30 } };
        /// <summary>Pieces in a draw; surprise pieces bought a day (ShopHelper.MAX_SURPRISE_BUY_CNT); ruby added per
        /// refresh past the last row (ShopHelper.MAX_SURPRISE_SALE_CNT_OVER_RUBY).</summary>
        const int SurpriseDrawSize = 2, SurpriseMaxBuy = 10, SurpriseOverRuby = 500;
        readonly Random surpriseRnd = new Random();

        static int SurpriseSale(int cnt) { return SurpriseDc[Math.Min(cnt, SurpriseDc.Length - 1)][2]; }

        /// <summary>The price of the next refresh, as ShopHelper.GetSurpriseSaleInfo shows it.</summary>
        static int SurpriseRenewPrice(int cnt)
        {
            int last = SurpriseDc.Length - 1;
            return SurpriseDc[Math.Min(cnt + 1, last)][1] + SurpriseOverRuby * Math.Max(cnt + 1 - last, 0);
        }

        /// <summary>Draws the surprise sale from the rows on sale for the character's gender (or none).</summary>
        void SurpriseDraw(Account a)
        {
            a.sur_draw = TableRows("avatarCostumeList").Where(r => OnSale(r) && (S(r, "gender") == "" || S(r, "gender") == a.sex))
                .Select(r => S(r, "costume_id")).OrderBy(id => surpriseRnd.Next()).Take(SurpriseDrawSize).ToList();
        }

        /// <summary>A new day starts a new draw with no refreshes and no purchases.</summary>
        void SurpriseToday(Account a)
        {
            if (a.sur_day.Date == Now.Date) return;
            a.sur_day = Now;
            a.sur_cnt = a.sur_buy_cnt = 0;
            SurpriseDraw(a);
        }

        List<Obj> SurpriseProducts(Account a)
        {
            int dc = SurpriseSale(a.sur_cnt);
            return a.sur_draw.Select(id => new Obj { ["costumeId"] = id, ["sale_w"] = dc, ["sale_m"] = dc, ["sale_i"] = dc }).ToList();
        }

        /// <summary>The costumes on sale (no package sales run here). A ride (part v) is badged new (n): the shop shows
        /// rides only on its New tab (its ride tab is the MY tab's, MainUICostumeStore.UpdateSubTabStatus); HotCostumes
        /// are badged hot (h). Brand rows, and the account's surprise draw at its count's discount.</summary>
        [Tcp]
        Obj get_costume_product_list(Call c)
        {
            SurpriseToday(c.Acc);
            return new Obj
            {
                ["product_list"] = TableRows("avatarCostumeList").Where(OnSale)
                    .Select(r => new Obj { ["costume_id"] = S(r, "costume_id"), ["badge"] = Part(r) == "v" ? "n" : HotCostumes.Contains(S(r, "costume_id")) ? "h" : "x", ["sale_w"] = 0, ["sale_m"] = 0, ["sale_i"] = 0 }).ToList(),
                ["license_list"] = new object[0],
                ["brand_list"] = TableRows("avatarCostumeList").Where(Brand).Select(r => new Obj { ["costume_id"] = S(r, "costume_id"), ["badge"] = "x", ["sale"] = 0 }).ToList(),
                ["surprise_products"] = SurpriseProducts(c.Acc),
                ["c_surprise_products"] = new object[0],
                ["surprise_dc"] = SurpriseDc.Select(d => new Obj { ["cnt"] = d[0], ["ruby"] = d[1], ["dc"] = d[2] }).ToList(),
                ["cnt"] = c.Acc.sur_cnt, ["sur_dc_buy_cnt"] = c.Acc.sur_buy_cnt,
                ["couple_fashiony_star_sale"] = 0,
            };
        }

        /// <summary>A new surprise draw for the price of the count's next refresh; its discount is the next row's.</summary>
        [Tcp]
        Obj set_surprise_dc_renew(Call c)
        {
            Account a = c.Acc;
            SurpriseToday(a);
            int price = SurpriseRenewPrice(a.sur_cnt);
            if (Money(a, "rb") < price) throw new Fail(ShopErr.SURPRISEDISCOUNT_09);
            a.money["rb"] = Money(a, "rb") - price;
            a.sur_cnt++;
            SurpriseDraw(a);
            return new Obj { ["sur_dc_buy_cnt"] = a.sur_buy_cnt, ["cnt"] = a.sur_cnt, ["product_list"] = SurpriseProducts(a) };
        }

        /// <summary>A price less a sale (%), rounded up as ShopHelper.GetItemPrice does.</summary>
        static int SalePrice(int price, int sale) { return sale == 0 ? price : (int)Math.Ceiling((float)(price * (100 - sale) * 0.01f)); }

        /// <summary>Buys costumes (for oneself or a friend): the prices sent must be the data's price
        /// (revalue in revalue_type, times the period factor; a brand row its revalue, for good, also sent as
        /// price_b; price_r with it, or without it as the batch pop-up sends it), and the balance must cover them.
        /// The basket (sur_basket, one's own purchase) holds pieces of the surprise draw at its discount
        /// (sur_price_r, sur_price_d), SurpriseMaxBuy a day.</summary>
        [Tcp]
        Obj set_costume_purchase(Call c)
        {
            Account a = c.Acc, to = a;
            long friend = c.Long("friend_seq");
            if (friend > 0) to = FindBySeq(friend) ?? throw new Fail(Err.ACCOUNT_MISSING);
            if (c.Str("use_ticket") == "y") throw new Fail(ShopErr.COSTUME_NOT_BUY);
            List<string> ids = Strs(c, "costumes"), sur = new List<string>();
            JsonData basket = c.Req.ContainsKey("sur_basket") ? c.Req["sur_basket"] : null;
            for (int i = 0; basket != null && basket.IsArray && i < basket.Count; i++) sur.Add(S(basket[i], "costume_id"));
            if (ids.Count == 0 && sur.Count == 0) throw new Fail(Err.FIELD_MISSING);
            string period = c.Str("period") ?? "";
            int rb = 0, dn = 0, br = 0, srb = 0, sdn = 0;
            if (sur.Count > 0) SurpriseToday(a);
            List<string> all = ids.Concat(sur).ToList();
            for (int i = 0; i < all.Count; i++)
            {
                string id = all[i];
                JsonData row = ShopRow(id);
                bool surprise = i >= ids.Count, brand = row != null && Brand(row);
                // The avatar shop's tutorial (A4, not done yet) gives a character with no costume its free piece (a row not sold, with no price).
                bool tutorialGift = row != null && a.tutorial[3] == 'n' && a.costumes.Count == 0 && N(row, "view") == 0 && N(row, "revalue") == 0;
                if (row == null || !OnSale(row) && !brand && !tutorialGift) throw new Fail(ShopErr.COSTUME_NOT_BUY);
                // Emoticon and motion rows have no gender: anyone may buy them (PopItemBuy.bBuyable).
                if (S(row, "gender") != "" && S(row, "gender") != to.sex) throw new Fail(ShopErr.COSTUME_DIFFERENT_GENDER);
                if (to.costumes.ContainsKey(id) && to.costumes[id] == Infinity) throw new Fail(ShopErr.COSTUME_ALREADY_INDEFINITE);
                if (surprise && (to != a || !a.sur_draw.Contains(id))) throw new Fail(ShopErr.SURPRISEDISCOUNT_03);
                if (brand && period != (Part(row) == "c" || Part(row) == "d" ? "q" : "i")) throw new Fail(ShopErr.PRICE_DIFFERENT_1);
                int price = brand ? N(row, "revalue") : N(row, "revalue") * PeriodFactor(period, Part(row));
                if (surprise) price = SalePrice(price, SurpriseSale(a.sur_cnt));
                if (S(row, "revalue_type") == "dn") { if (surprise) sdn += price; else dn += price; }
                else if (surprise) srb += price;
                else { rb += price; if (brand) br += price; }
            }
            if (c.Int("price_r") != rb && c.Int("price_r") != rb - br || c.Int("price_d") != dn || c.Int("price_b") != br || c.Int("sur_price_r") != srb || c.Int("sur_price_d") != sdn)
                throw new Fail(ShopErr.PRICE_DIFFERENT_0);
            if (a.sur_buy_cnt + sur.Count > SurpriseMaxBuy) throw new Fail(ShopErr.SURPRISEDISCOUNT_04);
            Pay(a, rb + srb, dn + sdn);
            a.sur_buy_cnt += sur.Count;
            var bought = new List<Obj>();
            foreach (string id in all)
            {
                string had;
                to.costumes[id] = Expiry(period, to.costumes.TryGetValue(id, out had) ? had : null);
                bought.Add(CostumeObj(id, to.costumes[id]));
            }
            return new Obj { ["costume_list"] = to == a ? bought : new List<Obj>(), ["sur_dc_buy_cnt"] = a.sur_buy_cnt };
        }

        [Tcp]
        Obj get_costume_list(Call c)
        {
            return new Obj { ["costume_list"] = c.Acc.costumes.Where(kv => Owns(c.Acc, kv.Key)).Select(kv => CostumeObj(kv.Key, kv.Value)).ToList() };
        }

        // ---- wardrobe -------------------------------------------------------------------------

        [Tcp] Obj get_costume_wearing(Call c) { return Wearing(c.Acc, true); }

        /// <summary>Puts on owned (or free) costumes, each in its own part.</summary>
        [Tcp]
        Obj set_costume_puton(Call c)
        {
            List<string> ids = Strs(c, "costume_ids");
            if (ids.Count == 0) throw new Fail(Err.FIELD_MISSING);
            foreach (string id in ids)
                if (ShopRow(id) == null) throw new Fail(ShopErr.COSTUME_NOTFOUND);
                else if (!MayWear(c.Acc, id)) throw new Fail(ShopErr.COSTUME_NOT_ON);
            foreach (string id in ids) c.Acc.wearing[Part(ShopRow(id))] = id;
            return null;
        }

        /// <summary>Takes off the named parts ("ALL": every part).</summary>
        [Tcp]
        Obj set_costume_takeoff(Call c)
        {
            List<string> parts = Strs(c, "parts_array");
            if (parts.Contains("ALL")) parts = WornParts.ToList();
            foreach (string p in parts)
                if (WornParts.Contains(p)) c.Acc.wearing[p] = "";
                else throw new Fail(ShopErr.COSTUME_NOTFOUND);
            return null;
        }

        /// <summary>Saved outfits; one is wearable when every piece in it may be worn.</summary>
        [Tcp]
        Obj get_cody_list(Call c)
        {
            return new Obj
            {
                ["cody_list"] = c.Acc.codies.OrderBy(s => s.slot).Select(s => new Obj
                {
                    ["slot"] = s.slot, ["cody_nm"] = s.cody_nm, ["w"] = s.w, ["x"] = s.x, ["y"] = s.y, ["z"] = s.z, ["f"] = s.f, ["a"] = s.a, ["b"] = s.b,
                    ["wearable"] = CodyParts(s).All(id => string.IsNullOrEmpty(id) || MayWear(c.Acc, id)) ? "y" : "n",
                }).ToList(),
            };
        }

        static string[] CodyParts(CodySlot s) { return new[] { s.w, s.x, s.y, s.z, s.f, s.a, s.b }; }

        /// <summary>Outfit slots of the account's VIP level (the data's vipCondition cody_slot).</summary>
        int CodySlots(Account a)
        {
            var row = TableRows("vipCondition").FirstOrDefault(r => S(r, "vip") == "vip_" + a.vip);
            return row != null ? N(row, "cody_slot") : 0;
        }

        /// <summary>Saves an outfit into a slot (a new slot only while slots are free).</summary>
        [Tcp]
        Obj set_cody_save(Call c)
        {
            int slot = c.Int("slot");
            string name = c.Need("cody_nm");
            CodySlot s = c.Acc.codies.FirstOrDefault(x => x.slot == slot);
            if (s == null)
            {
                if (slot < 0 || c.Acc.codies.Count >= CodySlots(c.Acc)) throw new Fail(ShopErr.COSTUME_CODY_LOT);
                c.Acc.codies.Add(s = new CodySlot { slot = slot });
            }
            s.cody_nm = name;
            s.w = c.Str("w"); s.x = c.Str("x"); s.y = c.Str("y"); s.z = c.Str("z"); s.f = c.Str("f"); s.a = c.Str("a"); s.b = c.Str("b");
            return null;
        }

        CodySlot Cody(Call c) { return c.Acc.codies.FirstOrDefault(x => x.slot == c.Int("slot")) ?? throw new Fail(ShopErr.COSTUME_NOTFOUND); }

        [Tcp] Obj set_cody_del(Call c) { c.Acc.codies.Remove(Cody(c)); return null; }

        /// <summary>Wears a saved outfit; every piece in it must be wearable.</summary>
        [Tcp]
        Obj set_cody_puton(Call c)
        {
            CodySlot s = Cody(c);
            string[] ids = CodyParts(s);
            if (ids.Any(id => !string.IsNullOrEmpty(id) && !MayWear(c.Acc, id))) throw new Fail(ShopErr.COSTUME_NOT_ON);
            for (int i = 0; i < ids.Length; i++) c.Acc.wearing[WornParts[i]] = ids[i] ?? "";
            return null;
        }

        // ---- items ----------------------------------------------------------------------------

        [Tcp]
        Obj get_item_list(Call c)
        {
            return new Obj { ["item_list"] = c.Acc.items.Where(kv => kv.Value > Now).Select(kv => new Obj { ["item_id"] = kv.Key, ["expire_dt"] = kv.Value }).ToList() };
        }

        JsonData ItemRow(string id) { return TableRows("itemStoreList").FirstOrDefault(r => S(r, "item_id") == id); }

        /// <summary>The item shop: the data's items on view (no badges or sales run here).</summary>
        [Tcp]
        Obj get_item_product_list(Call c)
        {
            return new Obj
            {
                ["product_list"] = TableRows("itemStoreList").Where(r => N(r, "view") == 1)
                    .Select(r => new Obj { ["item_id"] = S(r, "item_id"), ["badge"] = "x", ["sale_s"] = 0, ["sale_l"] = 0 }).ToList(),
            };
        }

        /// <summary>Price factor and time of an item period: day items ("3" days x1, "7" days x2), hour
        /// items ("1" hour x1, "3" hours x2), unlimited items ("" x1) (ShopHelper.GetItemPrice for items).</summary>
        static bool ItemPeriod(int itemType, string period, out int factor, out TimeSpan span)
        {
            factor = 1;
            span = TimeSpan.MaxValue;
            switch (itemType + ":" + period)
            {
                case "0:3": span = TimeSpan.FromDays(3); return true;
                case "0:7": factor = 2; span = TimeSpan.FromDays(7); return true;
                case "1:1": span = TimeSpan.FromHours(1); return true;
                case "1:3": factor = 2; span = TimeSpan.FromHours(3); return true;
                case "2:": return true;
                default: return false;
            }
        }

        /// <summary>Buys a period item (for oneself or a friend) at the data's price; time bought adds to
        /// the time left. An unlimited item the receiver owns for good is refused.</summary>
        [Tcp]
        Obj set_item_purchase(Call c)
        {
            Account a = c.Acc, to = a;
            long friend = c.Long("friend_seq");
            if (friend > 0) to = FindBySeq(friend) ?? throw new Fail(Err.ACCOUNT_MISSING);
            string id = c.Need("item_id");
            JsonData row = ItemRow(id);
            if (row == null || N(row, "view") != 1) throw new Fail(ShopErr.ITEM_DIFFERENT);
            int factor;
            TimeSpan span;
            if (!ItemPeriod(N(row, "item_type"), c.Str("period") ?? "", out factor, out span)) throw new Fail(ShopErr.ITEM_PRICE_NOT_BUY);
            DateTime owned;
            if (span == TimeSpan.MaxValue && to.items.TryGetValue(id, out owned) && owned == DateTime.MaxValue.Date) throw new Fail(ShopErr.ITEM_TYPE_2_ALREADY_INDEFINITE);
            if (a.lvl < N(row, "lvl")) throw new Fail(ShopErr.ITEM_LV_NOTBUY);
            if (a.grade < N(row, "grade")) throw new Fail(ShopErr.ITEM_GRADE_NOTBUY);
            bool dn = S(row, "revalue_type") == "dn";
            int price = N(row, "revalue") * factor;
            if (c.Int(dn ? "price_d" : "price_r") != price || c.Int(dn ? "price_r" : "price_d") != 0)
                throw new Fail(dn ? ShopErr.ITEM_NOT_DEN_BUY : ShopErr.ITEM_NOT_RUBY_BUY);
            if (Money(a, dn ? "dn" : "rb") < price) throw new Fail(dn ? ShopErr.ITEM_DEN_LACK : ShopErr.ITEM_RUBY_LACK);
            a.money[dn ? "dn" : "rb"] = Money(a, dn ? "dn" : "rb") - price;
            DateTime from;
            if (!to.items.TryGetValue(id, out from) || from < Now) from = Now;
            to.items[id] = span == TimeSpan.MaxValue || from > DateTime.MaxValue - span ? DateTime.MaxValue.Date : from + span;
            return null;
        }

        /// <summary>The VIP ticket shop: the vipTicketShopList row is bought with its ticket (buy_id x
        /// buy_qty) and gives its goods (prod_type, prod_id x prod_qty).</summary>
        [Tcp]
        Obj set_vip_store_purchase(Call c)
        {
            Account a = c.Acc;
            string type = c.Need("prod_type"), id = c.Need("prod_id"), ticket = c.Need("buy_id");
            int qty = c.Int("prod_qty"), price = c.Int("buy_qty");
            JsonData row = TableRows("vipTicketShopList").FirstOrDefault(r => S(r, "item_id").Split('|').Contains(id) && N(r, "view") == 1);   // a costume row: "male|female"
            if (row == null || c.Str("buy_type") != "ticket" || S(row, "revalue_type") != ticket || N(row, "revalue") != price
                || N(row, "item_revalue") != qty || a.lvl < N(row, "lvl") || a.grade < N(row, "grade"))
                throw new Fail(ShopErr.VIPSHOP_00);
            if (Money(a, ticket) < price) throw new Fail(ShopErr.VIPSHOP_01);
            a.money[ticket] = Money(a, ticket) - price;
            if (type == "costume") a.costumes[id] = Infinity;
            else if (type == "item") a.items[id] = DateTime.MaxValue.Date;
            else Grant(a, type, id, qty);
            return new Obj { ["obtain_list"] = new[] { new Obj { ["type"] = type, ["id"] = id, ["qty_days"] = type == "costume" || type == "item" ? 0 : qty } } };
        }
    }
}
