// Stand-in for the game's servers: the garden. Each character has a 20x20 garden; its crop plots are
// the 5x5 cells inside the fence (x, y 7..11), of which the middle 3x3 start open. Plots hold crops
// (type 1), the cells outside the fence hold decorations (type 2 and 3). Items, prices and the
// garden times come from the data's gardenItemList and gardenParamList rows; the times are measured
// on this server's clock: a crop grows one level per watering and can be watered once every
// time_water seconds, is ripe from level 5, and loses one health point per time_status seconds
// since its last water and since its last fertiliser. A tree (skill GET_RB/GET_DN) lasts TreeDays
// from its purchase (each purchase of the same tree adds that much) and yields its row's
// sell_revalue once every time_rb_tree/time_dn_tree since it was placed or last harvested.
using System;
using System.Collections.Generic;
using System.Linq;
using LitJson;

namespace GameServer
{
    public static class GardenErr
    {
        public const int FIELD_LACK = 160403, PRICE = 160501, RUBY_LACK = 160503, DEN_LACK = 160504, ACC_NOTFOUND = 160508;
        public const int PLACE = 160510, NOT_RIPE = 160601, HELP_NONE_LEFT = 160801, HELPED_ALREADY = 160802, HELP_TARGET = 160803;
        public const int SELL_LACK = 160901, TOO_EARLY = 161001, PRODUCT_MISSING = 161201, OPEN_FAIL = 161302, OPEN_RUBY_LACK = 161303;
        public const int TONIC_PRICE = 161401, TONIC_RUBY_LACK = 161402, TONIC_DEN_LACK = 161403;
        public const int NOT_TREE = 160701, TREE_EARLY = 160702;
        public const int MOVE_PLACE = 161501, KEEP_FAIL = 161601, TILE_PLACE = 161701, BOX_LACK = 161703, NO_HELP = 162201;
        public const int COUPLE_NOT_00 = 162001, COUPLE_NOT_01 = 162101;
    }

    /// <summary>A thing on a garden cell, in the fields of the client's NetData.GardenProduct.</summary>
    public sealed class GardenProduct
    {
        public int product_seq, type, flower, x, y, lvl, status, water_cnt;
        public string acc_id = "";
        public DateTime last_status_time, last_water_time, last_water_dn_time, last_fertilizer_time, last_fertilizer_dn_time, expiration_time;
        public GardenHelp helper;
    }

    /// <summary>Who helped a crop (NetData.GardenProduct.Helper).</summary>
    public sealed class GardenHelp
    {
        public long user_seq;
        public string nickname, sex, w, f;
    }

    public sealed partial class Account
    {
        public List<GardenProduct> garden;                  // null until the garden is first opened
        public List<int> garden_open = new List<int>();     // open plots, as y * 100 + x
        public Dictionary<string, int> garden_flowers = new Dictionary<string, int>();  // harvested, by item id
        public Dictionary<string, int> garden_accs = new Dictionary<string, int>();     // stored decorations
        public int garden_seq, garden_helps;
        public DateTime garden_help_day, garden_alive;      // day garden_helps counts; last keep-alive
    }

    public sealed partial class Server
    {
        const int PlotFrom = 7, PlotTo = 11, FenceFrom = 6, FenceTo = 12, GardenSize = 20;
        const int Plot = 1, Landscape = 2, Functional = 3, Tool = 4;
        const int SkillWater = 2, SkillFert = 3, SkillTonic = 4, SkillSeed = 6, SkillRbTree = 7, SkillDnTree = 8, SkillUnlock = 10;
        const int TreeDays = 30;    // the client's own figure in its tree-extension question

        JsonData GardenItem(string id)
        {
            return TableRows("gardenItemList").FirstOrDefault(r => r["item_id"].ToString() == id);
        }


        /// <summary>The one row of garden times and limits.</summary>
        int GardenParam(string key) { return I(TableRows("gardenParamList").FirstOrDefault(), key); }

        /// <summary>The character's garden, opened with its starting plots the first time.</summary>
        List<GardenProduct> Garden(Account a)
        {
            if (a.garden != null) return a.garden;
            a.garden = new List<GardenProduct>();
            for (int y = PlotFrom + 1; y < PlotTo; y++)
                for (int x = PlotFrom + 1; x < PlotTo; x++) a.garden_open.Add(y * 100 + x);
            return a.garden;
        }

        /// <summary>Health lost since the crop's last water and fertiliser, one point per time_status.</summary>
        void Settle(GardenProduct p)
        {
            int step = GardenParam("time_status");
            if (p.type != Plot || step <= 0) return;
            int lost = (int)((Now - p.last_water_dn_time).TotalSeconds / step);
            p.last_water_dn_time = p.last_water_dn_time.AddSeconds((double)lost * step);
            int lostF = (int)((Now - p.last_fertilizer_dn_time).TotalSeconds / step);
            p.last_fertilizer_dn_time = p.last_fertilizer_dn_time.AddSeconds((double)lostF * step);
            p.status = Math.Max(0, p.status - lost - lostF);
        }

        List<GardenProduct> Products(Account a)
        {
            Garden(a).RemoveAll(p => p.expiration_time != default(DateTime) && p.expiration_time <= Now);
            foreach (GardenProduct p in a.garden) Settle(p);
            return a.garden;
        }

        GardenProduct Product(Account a, int seq, int missing)
        {
            return Products(a).FirstOrDefault(p => p.product_seq == seq) ?? throw new Fail(missing);
        }

        /// <summary>Takes a price in the row's currency, or fails with the code for that currency.</summary>
        void Pay(Account a, string currency, int amount, int rubyLack, int denLack)
        {
            if (amount <= 0) return;
            if (Money(a, currency) < amount) throw new Fail(currency == "rb" ? rubyLack : denLack);
            a.money[currency] = Money(a, currency) - amount;
        }

        static Obj ProductList(IEnumerable<GardenProduct> list) { return new Obj { ["product_list"] = list.ToList() }; }

        /// <summary>A decoration fits where all its cells are in the garden, outside the fence and free.</summary>
        bool Fits(Account a, JsonData row, int x, int y, GardenProduct self)
        {
            int w = Math.Max(1, I(row, "sizeX")), h = Math.Max(1, I(row, "sizeY"));
            if (x < 0 || y < 0 || x + w > GardenSize || y + h > GardenSize) return false;
            Func<int, int, bool> taken = (cx, cy) =>
                cx >= FenceFrom && cx <= FenceTo && cy >= FenceFrom && cy <= FenceTo
                || a.garden.Any(p => p != self && p.type != Plot && Covers(p, cx, cy));
            for (int i = 0; i < w; i++)
                for (int j = 0; j < h; j++)
                    if (taken(x + i, y + j)) return false;
            return true;
        }

        bool Covers(GardenProduct p, int cx, int cy)
        {
            JsonData row = GardenItem(p.acc_id);
            return cx >= p.x && cx < p.x + Math.Max(1, I(row, "sizeX")) && cy >= p.y && cy < p.y + Math.Max(1, I(row, "sizeY"));
        }

        GardenProduct Place(Account a, JsonData row, int x, int y)
        {
            var p = new GardenProduct { product_seq = ++a.garden_seq, acc_id = S(row, "item_id"), type = I(row, "objectType"), x = x, y = y, last_status_time = Now };
            a.garden.Add(p);
            return p;
        }

        static void Add(Dictionary<string, int> box, string id, int n)
        {
            int have;
            box.TryGetValue(id, out have);
            if (have + n > 0) box[id] = have + n; else box.Remove(id);
        }

        static List<Obj> Boxed(Dictionary<string, int> box)
        {
            return box.Select(kv => new Obj { ["acc_id"] = kv.Key, ["amount"] = kv.Value }).ToList();
        }

        // ---- my garden and a visited one ------------------------------------------------------

        [Tcp]
        Obj get_garden_product_list(Call c)
        {
            long seq = c.Long("to_user_seq");
            Account owner = seq <= 0 || seq == c.Acc.seq ? c.Acc : FindBySeq(seq) ?? throw new Fail(Err.ACCOUNT_MISSING);
            Obj o = ProductList(Products(owner));
            o["my_garden"] = owner == c.Acc ? "y" : "n";
            o["couple_visit"] = "n";
            o["remain_help_cnt"] = HelpsLeft(c.Acc);
            return o;
        }

        [Tcp]
        Obj get_garden_time(Call c)
        {
            var o = new Obj();
            foreach (string k in new[] { "time_status", "time_water", "time_fertilizer", "time_dn_tree", "time_rb_tree" }) o[k] = GardenParam(k);
            return o;
        }

        [Tcp]
        Obj get_garden_open_garden_list(Call c)
        {
            Garden(c.Acc);
            return new Obj { ["open_garden_list"] = c.Acc.garden_open.Select(k => new Obj { ["x"] = k % 100, ["y"] = k / 100 }).ToList() };
        }

        // ---- crops ------------------------------------------------------------------------------

        /// <summary>A seed on every open plot without a crop, each at the seed row's price; the crop's kind
        /// is one of the data's flower rows in turn.</summary>
        [Tcp]
        Obj set_garden_put_crop_all(Call c)
        {
            Account a = c.Acc;
            List<GardenProduct> list = Products(a);
            List<int> empty = a.garden_open.Where(k => !list.Any(p => p.type == Plot && p.y * 100 + p.x == k)).OrderBy(k => k).ToList();
            if (empty.Count == 0) throw new Fail(GardenErr.FIELD_LACK);
            JsonData seed = TableRows("gardenItemList").FirstOrDefault(r => I(r, "skill") == SkillSeed) ?? throw new Fail(GardenErr.ACC_NOTFOUND);
            List<JsonData> flowers = TableRows("gardenItemList").Where(r => S(r, "item_id").StartsWith("flower_")).ToList();
            if (flowers.Count == 0) throw new Fail(GardenErr.ACC_NOTFOUND);
            Pay(a, S(seed, "revalue_type"), I(seed, "revalue") * empty.Count, GardenErr.RUBY_LACK, GardenErr.DEN_LACK);
            c.Balance = true;
            var planted = new List<GardenProduct>();
            foreach (int k in empty)
            {
                var p = new GardenProduct
                {
                    product_seq = ++a.garden_seq, type = Plot, x = k % 100, y = k / 100, status = 100, last_status_time = Now,
                    last_water_time = Now, last_water_dn_time = Now, last_fertilizer_time = Now, last_fertilizer_dn_time = Now,
                };
                p.flower = int.Parse(S(flowers[p.product_seq % flowers.Count], "item_id").Substring("flower_".Length));
                a.garden.Add(p);
                planted.Add(p);
            }
            return ProductList(planted);
        }

        /// <summary>Water (1) or a fertiliser (2..4, the data's fertiliser rows in order) on crops, each
        /// only once its time since the last one has passed.</summary>
        [Tcp]
        Obj set_garden_put_fertilizer(Call c) { return PutFertilizer(c, c.Acc); }

        /// <summary>Water or fertiliser on the crops of owner's garden, paid by the caller.</summary>
        Obj PutFertilizer(Call c, Account a)
        {
            int kind = c.Int("fertilizer");
            JsonData row = kind == 1 ? TableRows("gardenItemList").FirstOrDefault(r => I(r, "objectType") == Tool && I(r, "skill") == SkillWater)
                : TableRows("gardenItemList").Where(r => I(r, "objectType") == Tool && I(r, "skill") == SkillFert).ElementAtOrDefault(kind - 2);
            if (row == null) throw new Fail(GardenErr.ACC_NOTFOUND);
            JsonData seqs = c.Req.ContainsKey("product_seqs") ? c.Req["product_seqs"] : null;
            var crops = new List<GardenProduct>();
            for (int i = 0; seqs != null && seqs.IsArray && i < seqs.Count; i++)
            {
                GardenProduct p = Product(a, int.Parse(seqs[i].ToString()), GardenErr.PRODUCT_MISSING);
                if (p.type != Plot || p.status <= 0) throw new Fail(GardenErr.PRODUCT_MISSING);
                DateTime last = kind == 1 ? p.last_water_time : p.last_fertilizer_time;
                if (Now < last.AddSeconds(GardenParam(kind == 1 ? "time_water" : "time_fertilizer"))) throw new Fail(GardenErr.TOO_EARLY);
                crops.Add(p);
            }
            Pay(c.Acc, S(row, "revalue_type"), I(row, "revalue") * crops.Count, GardenErr.RUBY_LACK, GardenErr.DEN_LACK);
            c.Balance = true;
            foreach (GardenProduct p in crops)
            {
                if (kind == 1)
                {
                    p.last_water_time = p.last_water_dn_time = p.last_status_time = Now;
                    p.water_cnt++;
                    p.lvl = Math.Min(6, p.lvl + 1);
                }
                else
                {
                    p.last_fertilizer_time = p.last_fertilizer_dn_time = Now;
                    p.status = 100;
                }
            }
            return ProductList(crops);
        }

        /// <summary>A ripe crop (level 5 and alive) becomes one flower of its kind in the storage.</summary>
        [Tcp]
        Obj set_garden_harvest(Call c)
        {
            Account a = c.Acc;
            GardenProduct p = Product(a, c.Int("product_seq"), GardenErr.PRODUCT_MISSING);
            if (p.type != Plot || p.lvl < 5 || p.status <= 0) throw new Fail(GardenErr.NOT_RIPE);
            string id = string.Format("flower_{0:D3}", p.flower);
            a.garden.Remove(p);
            Add(a.garden_flowers, id, 1);
            return new Obj { ["obtain_list"] = new[] { new Obj { ["type"] = "flower", ["id"] = id, ["qty_days"] = 1 } } };
        }

        /// <summary>Tonic 1 (the first tonic row) grows an unripe crop one level at once; tonic 2 brings a
        /// crop's health back to 100. A held tonic ticket (gg, ge) pays when no price is sent.</summary>
        [Tcp]
        Obj set_garden_put_tonic(Call c)
        {
            Account a = c.Acc;
            int kind = c.Int("tonic");
            JsonData row = TableRows("gardenItemList").Where(r => I(r, "objectType") == Tool && I(r, "skill") == SkillTonic).ElementAtOrDefault(kind - 1);
            if (row == null || kind > 2) throw new Fail(GardenErr.ACC_NOTFOUND);
            JsonData seqs = c.Req.ContainsKey("product_seqs") ? c.Req["product_seqs"] : null;
            var crops = new List<GardenProduct>();
            for (int i = 0; seqs != null && seqs.IsArray && i < seqs.Count; i++)
            {
                GardenProduct p = Product(a, int.Parse(seqs[i].ToString()), GardenErr.PRODUCT_MISSING);
                if (p.type != Plot || p.status <= 0 || (kind == 1 ? p.lvl >= 5 : p.status >= 100)) throw new Fail(GardenErr.PRODUCT_MISSING);
                crops.Add(p);
            }
            string currency = S(row, "revalue_type"), ticket = kind == 1 ? "gg" : "ge";
            int sent = c.Int(currency == "rb" ? "price_r" : "price_d") + c.Int(currency == "rb" ? "price_d" : "price_r");
            if (sent == 0 && Money(a, ticket) >= crops.Count) a.money[ticket] = Money(a, ticket) - crops.Count;
            else if (sent != I(row, "revalue")) throw new Fail(GardenErr.TONIC_PRICE);
            else Pay(a, currency, sent * crops.Count, GardenErr.TONIC_RUBY_LACK, GardenErr.TONIC_DEN_LACK);
            foreach (GardenProduct p in crops)
            {
                if (kind == 1) p.lvl++;
                else { p.status = 100; p.last_water_dn_time = p.last_fertilizer_dn_time = Now; }
            }
            return ProductList(crops);
        }

        /// <summary>A grown tree's yield: its row's sell_revalue, once per tree time.</summary>
        [Tcp]
        Obj set_garden_acc_ex_reward(Call c)
        {
            Account a = c.Acc;
            GardenProduct p = Product(a, c.Int("product_seq"), GardenErr.PRODUCT_MISSING);
            JsonData row = GardenItem(p.acc_id);
            int skill = I(row, "skill");
            if (skill != SkillRbTree && skill != SkillDnTree) throw new Fail(GardenErr.NOT_TREE);
            if (Now < p.last_status_time.AddSeconds(GardenParam(skill == SkillRbTree ? "time_rb_tree" : "time_dn_tree"))) throw new Fail(GardenErr.TREE_EARLY);
            string currency = S(row, "sell_revalue_type");
            int amount = I(row, "sell_revalue");
            a.money[currency] = Money(a, currency) + amount;
            p.last_status_time = Now;
            Obj o = ProductList(new[] { p });
            o["obtain_list"] = new[] { new Obj { ["type"] = "money", ["id"] = currency, ["qty_days"] = amount } };
            return o;
        }

        /// <summary>Takes a crop or a decoration off the garden for good.</summary>
        [Tcp]
        Obj set_garden_product_remove(Call c)
        {
            c.Acc.garden.Remove(Product(c.Acc, c.Int("product_seq"), GardenErr.PRODUCT_MISSING));
            return null;
        }

        // ---- storage, selling, the shop -----------------------------------------------------------

        [Tcp]
        Obj get_garden_acc_box(Call c)
        {
            Garden(c.Acc);
            return new Obj { ["flower_list"] = Boxed(c.Acc.garden_flowers), ["acc_list"] = Boxed(c.Acc.garden_accs) };
        }

        /// <summary>Sells stored flowers or decorations at the row's sell price.</summary>
        [Tcp]
        Obj set_garden_acc_sell(Call c)
        {
            Account a = c.Acc;
            string id = c.Need("acc_id");
            int amount = c.Int("amount");
            JsonData row = GardenItem(id);
            int price = I(row, "sell_revalue");
            if (row == null || price <= 0) throw new Fail(GardenErr.ACC_NOTFOUND);
            Dictionary<string, int> box = a.garden_flowers.ContainsKey(id) ? a.garden_flowers : a.garden_accs;
            int have;
            box.TryGetValue(id, out have);
            if (amount <= 0 || amount > have) throw new Fail(GardenErr.SELL_LACK);
            Add(box, id, -amount);
            string currency = S(row, "sell_revalue_type");
            a.money[currency] = Money(a, currency) + price * amount;
            return new Obj { ["obtain_list"] = new[] { new Obj { ["type"] = "money", ["id"] = currency, ["qty_days"] = price * amount } } };
        }

        /// <summary>Buys a decoration from the shop and places it; the price sent must be the row's.</summary>
        [Tcp]
        Obj set_garden_put_acc(Call c)
        {
            Account a = c.Acc;
            Garden(a);
            JsonData row = GardenItem(c.Need("acc_id"));
            if (row == null || I(row, "buyable") != 1 || I(row, "skill") == SkillUnlock || (I(row, "objectType") != Landscape && I(row, "objectType") != Functional))
                throw new Fail(GardenErr.ACC_NOTFOUND);
            string currency = S(row, "revalue_type");
            int price = I(row, "revalue");
            if (c.Int(currency == "rb" ? "price_r" : "price_d") != price || c.Int(currency == "rb" ? "price_d" : "price_r") != 0)
                throw new Fail(GardenErr.PRICE);
            // One tree of a kind: buying the same tree again lengthens its time.
            int skill = I(row, "skill");
            GardenProduct tree = skill != SkillRbTree && skill != SkillDnTree ? null : Products(a).FirstOrDefault(p => I(GardenItem(p.acc_id), "skill") == skill);
            if (tree != null && tree.acc_id != S(row, "item_id")) throw new Fail(GardenErr.PLACE);
            int x = c.Int("loc_x"), y = c.Int("loc_y");
            if (tree == null && !Fits(a, row, x, y, null)) throw new Fail(GardenErr.PLACE);
            Pay(a, currency, price, GardenErr.RUBY_LACK, GardenErr.DEN_LACK);
            if (tree == null && (skill == SkillRbTree || skill == SkillDnTree)) (tree = Place(a, row, x, y)).expiration_time = Now;
            if (tree != null) tree.expiration_time = tree.expiration_time.AddDays(TreeDays);
            return ProductList(new[] { tree ?? Place(a, row, x, y) });
        }

        [Tcp]
        Obj set_garden_change_location(Call c)
        {
            Account a = c.Acc;
            GardenProduct p = Product(a, c.Int("product_seq"), GardenErr.PRODUCT_MISSING);
            // A turned decoration comes back under its other-side id (_l / _r).
            string id = c.Str("acc_id") ?? p.acc_id;
            JsonData row = GardenItem(id);
            Func<string, string> side = s => s.EndsWith("_l") || s.EndsWith("_r") ? s.Substring(0, s.Length - 2) : s;
            if (p.type == Plot || row == null || side(id) != side(p.acc_id)) throw new Fail(GardenErr.MOVE_PLACE);
            int x = c.Int("loc_x"), y = c.Int("loc_y");
            if (!Fits(a, row, x, y, p)) throw new Fail(GardenErr.MOVE_PLACE);
            p.acc_id = id;
            p.x = x;
            p.y = y;
            return null;
        }

        [Tcp]
        Obj set_garden_acc_to_box(Call c)
        {
            Account a = c.Acc;
            GardenProduct p = Product(a, c.Int("product_seq"), GardenErr.PRODUCT_MISSING);
            if (p.type != Landscape) throw new Fail(GardenErr.KEEP_FAIL);   // the client stores decorations only
            a.garden.Remove(p);
            Add(a.garden_accs, p.acc_id, 1);
            return null;
        }

        [Tcp]
        Obj set_garden_acc_to_tile(Call c)
        {
            Account a = c.Acc;
            Garden(a);
            string id = c.Need("acc_id");
            if (!a.garden_accs.ContainsKey(id)) throw new Fail(GardenErr.BOX_LACK);
            int x = c.Int("loc_x"), y = c.Int("loc_y");
            JsonData row = GardenItem(id);
            if (row == null || !Fits(a, row, x, y, null)) throw new Fail(GardenErr.TILE_PLACE);
            Add(a.garden_accs, id, -1);
            return ProductList(new[] { Place(a, row, x, y) });
        }

        /// <summary>Opens a closed plot inside the fence, at the unlock row's price.</summary>
        [Tcp]
        Obj set_garden_open_garden(Call c)
        {
            Account a = c.Acc;
            Garden(a);
            int x = c.Int("loc_x"), y = c.Int("loc_y");
            if (x < PlotFrom || x > PlotTo || y < PlotFrom || y > PlotTo || a.garden_open.Contains(y * 100 + x)) throw new Fail(GardenErr.OPEN_FAIL);
            JsonData row = TableRows("gardenItemList").FirstOrDefault(r => I(r, "skill") == SkillUnlock) ?? throw new Fail(GardenErr.OPEN_FAIL);
            Pay(a, S(row, "revalue_type"), I(row, "revalue"), GardenErr.OPEN_RUBY_LACK, GardenErr.DEN_LACK);
            a.garden_open.Add(y * 100 + x);
            return null;
        }

        // ---- friends' gardens and help --------------------------------------------------------------

        int HelpsLeft(Account a)
        {
            if (a.garden_help_day != Now.Date) { a.garden_help_day = Now.Date; a.garden_helps = 0; }
            return Math.Max(0, GardenParam("help_cnt") - a.garden_helps);
        }

        /// <summary>"help": the other characters with crops in their garden, the latest in a garden first;
        /// "fam": the other members of the caller's family who have a garden.</summary>
        [Tcp]
        Obj get_garden_friend_list(Call c)
        {
            Family f = FamilyOf(c.Acc);
            IEnumerable<Account> list = c.Str("flag") == "fam" ? (f == null ? Enumerable.Empty<Account>() : Members(f).Where(x => x != c.Acc && x.garden != null))
                : c.Str("flag") != "help" ? Enumerable.Empty<Account>()
                : Accounts.Where(x => x != c.Acc && x.HasCharacter && x.garden != null && x.garden.Any(p => p.type == Plot))
                    .OrderByDescending(x => x.garden_alive).Take(GardenParam("friend_cnt"));
            return new Obj
            {
                ["user_list"] = list.Select(x => new Obj
                {
                    ["user_seq"] = x.seq, ["nickname"] = x.nick, ["sex"] = x.sex, ["lvl"] = x.lvl, ["grade"] = x.grade, ["ment"] = x.ment, ["deco"] = Deco(), ["costume"] = Wearing(x),
                }).ToList(),
            };
        }

        /// <summary>Helps one crop in a friend's garden, once per crop, with one of today's help uses.</summary>
        [Tcp]
        Obj set_garden_help(Call c)
        {
            Account me = c.Acc, owner = FindBySeq(c.Long("friend_seq"));
            if (owner == null || owner == me || owner.garden == null) throw new Fail(GardenErr.HELP_TARGET);
            GardenProduct p = Product(owner, c.Int("product_seq"), GardenErr.HELP_TARGET);
            if (p.type != Plot || p.status <= 0) throw new Fail(GardenErr.HELP_TARGET);
            if (p.helper != null) throw new Fail(GardenErr.HELPED_ALREADY);
            if (HelpsLeft(me) <= 0) throw new Fail(GardenErr.HELP_NONE_LEFT);
            me.garden_helps++;
            string w, f;
            me.wearing.TryGetValue("w", out w);
            me.wearing.TryGetValue("f", out f);
            p.helper = new GardenHelp { user_seq = me.seq, nickname = me.nick, sex = me.sex, w = w ?? "", f = f ?? "" };
            return ProductList(new[] { p });
        }

        /// <summary>The owner takes a friend's help on a crop: the crop's health is restored.</summary>
        [Tcp]
        Obj set_garden_use_help(Call c)
        {
            GardenProduct p = Product(c.Acc, c.Int("product_seq"), GardenErr.PRODUCT_MISSING);
            if (p.helper == null) throw new Fail(GardenErr.NO_HELP);
            p.helper = null;
            p.status = 100;
            p.last_water_dn_time = p.last_fertilizer_dn_time = Now;
            return ProductList(new[] { p });
        }

        // ---- the partner's garden ------------------------------------------------------------------

        /// <summary>A married or dating partner's garden, answered as a friend's garden is.</summary>
        [Tcp]
        Obj get_garden_couple_product_list(Call c)
        {
            Obj o = ProductList(Products(Partner(c.Acc, GardenErr.COUPLE_NOT_00)));
            o["my_garden"] = "n";
            o["couple_visit"] = "n";
            o["remain_help_cnt"] = HelpsLeft(c.Acc);
            return o;
        }

        /// <summary>The couple tools: water or fertiliser on the partner's crops, as on one's own.</summary>
        [Tcp]
        Obj set_garden_couple_put_fertilizer(Call c) { return PutFertilizer(c, Partner(c.Acc, GardenErr.COUPLE_NOT_01)); }

        /// <summary>qGardenConnected: sent every 5 s while the garden page is open; the friend list puts
        /// the characters seen in their garden latest first.</summary>
        [Udp]
        void qGardenConnected(UdpMsg m) { m.Peer.Acc.garden_alive = Now; }
    }
}
