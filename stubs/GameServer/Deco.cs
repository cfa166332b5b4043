// Stand-in for the game's servers: the decoration shop (backgrounds, nicknames and skins), priced by
// the data's decoShopList rows (deco_id, parts, revalue, revalue_type, view).
using System.Collections.Generic;
using System.Linq;
using LitJson;

namespace GameServer
{
    public static class DecoErr
    {
        public const int PRICE_DIFFERENT = 170201, RUBY_LACK = 170202, DEN_LACK = 170204, NOT_FIND = 170205, ALREADY_WEAR = 170206, COUPLE_BG = 170207, COUPLE_BG_WORN = 170208;
        public const int SCORE_MARK_NONE = 170602;
    }

    public sealed partial class Account
    {
        public Dictionary<string, string> deco = new Dictionary<string, string>();  // part letter (n, r, p, k, h, ...) -> worn deco id; score_m: the worn score mark's mode
        public int score_mark_r;                                                    // the worn score mark's place, as it was when chosen
        public int nice_mark_r;                                                     // the worn likes mark's place (its season: deco nice_s)
    }

    public sealed partial class Server
    {
        /// <summary>UIHelper.PartsCostume letters from n (14) on, in enum order.</summary>
        static readonly string[] DecoLetters = { "n", "r", "p", "u", "k", "h", "i", "j", "g" };

        static string DecoPart(string v)
        {
            int p;
            return int.TryParse(v, out p) ? (p >= 14 && p < 14 + DecoLetters.Length ? DecoLetters[p - 14] : "") : v ?? "";
        }

        static Obj Deco(Account a)
        {
            Obj deco = Deco();
            foreach (var x in a.deco) deco[x.Key] = x.Value;
            deco["score_r"] = a.score_mark_r;
            deco["nice_r"] = a.nice_mark_r;
            return deco;
        }

        /// <summary>This character's place in the week's score battle ranking (as get_score_info orders it; 0 without a score).</summary>
        int ScorePlace(Account a)
        {
            return a.score_week == WeekStart && a.score_best > 0
                ? 1 + Accounts.Count(x => x.HasCharacter && x.score_week == WeekStart && x.score_best > a.score_best) : 0;
        }

        /// <summary>The decorations on sale: the data's rows with a price (no badges or sales run here).</summary>
        [Tcp]
        Obj get_deco_product_list(Call c)
        {
            return new Obj { ["product_list"] = TableRows("decoShopList").Where(r => N(r, "revalue") > 0)
                .Select(r => new Obj { ["deco_id"] = S(r, "deco_id"), ["badge"] = "x", ["sale"] = 0 }).ToList() };
        }

        /// <summary>The likes marks: this character's place in each finished likes season (season:place).</summary>
        [Tcp]
        Obj get_deco_special(Call c)
        {
            return new Obj { ["nice_ranks"] = NiceSeasonsEnded(c.Acc).Select(s => s + ":" + NicePlace(c.Acc, s)).ToList() };
        }

        /// <summary>Wears the likes mark of a finished season (nice_s) at this character's place in it; "off" takes
        /// it off; a season without a place is refused.</summary>
        [Tcp]
        Obj set_deco_special(Call c)
        {
            Account a = c.Acc;
            string season = c.Need("nice_s");
            int place = season == "off" ? 0 : NicePlace(a, season);
            if (season != "off" && place <= 0) throw new Fail(DecoErr.NOT_FIND);
            if (place > 0) a.deco["nice_s"] = season; else a.deco.Remove("nice_s");
            a.nice_mark_r = place;
            return new Obj { ["deco"] = Deco(a) };
        }

        /// <summary>The score marks: this character's place in the week's score battle ranking (as get_score_info
        /// orders it; 0 without a score), as the normal mode's, the stand-in keeping one ranking of no
        /// difficulty; no couple ranking is kept.</summary>
        [Tcp]
        Obj get_deco_score_my_rank(Call c)
        {
            return new Obj { ["score_rank"] = new Obj { ["h"] = 0, ["n"] = ScorePlace(c.Acc), ["e"] = 0, ["couple_m"] = "", ["couple_r"] = 0 } };
        }

        /// <summary>Wears the score mark of a mode (score_m) at this week's place in it: only the normal mode has a place
        /// here (get_deco_score_my_rank); a mode without one is refused.</summary>
        [Tcp]
        Obj set_deco_score_mark(Call c)
        {
            Account a = c.Acc;
            string mode = c.Str("score_m") ?? "";
            int place = mode == "n" ? ScorePlace(a) : 0;
            if (place <= 0) throw new Fail(DecoErr.SCORE_MARK_NONE);
            a.deco["score_m"] = mode;
            a.score_mark_r = place;
            return new Obj { ["deco"] = Deco(a) };
        }

        /// <summary>Buys and wears a decoration: the row's part must be the one sent, a couple background
        /// needs a couple (and is the partner's too), the price sent must be the row's (none for the one already worn: a price
        /// sent for it is refused as worn, a couple background as the couple's, the partner may have bought it), and the
        /// balance must cover it.</summary>
        [Tcp]
        Obj set_deco_change(Call c)
        {
            Account a = c.Acc;
            string id = c.Need("deco_id"), part = DecoPart(c.Str("parts"));
            JsonData row = TableRows("decoShopList").FirstOrDefault(r => S(r, "deco_id") == id);
            if (row == null || DecoPart(S(row, "parts")) != part) throw new Fail(DecoErr.NOT_FIND);
            if (part == "p" && a.couple_seq <= 0) throw new Fail(DecoErr.COUPLE_BG);
            string worn;
            int price = a.deco.TryGetValue(part, out worn) && worn == id ? 0 : N(row, "revalue");
            bool den = S(row, "revalue_type") == "dn";
            if (c.Int("price_r") != (den ? 0 : price) || c.Int("price_d") != (den ? price : 0)) throw new Fail(worn != id ? DecoErr.PRICE_DIFFERENT : part == "p" ? DecoErr.COUPLE_BG_WORN : DecoErr.ALREADY_WEAR);
            string key = den ? "dn" : "rb";
            if (Money(a, key) < price) throw new Fail(den ? DecoErr.DEN_LACK : DecoErr.RUBY_LACK);
            a.money[key] = Money(a, key) - price;
            a.deco[part] = id;
            Account partner = part == "p" ? FindBySeq(a.couple_seq) : null;
            if (partner != null) partner.deco["p"] = id;   // the couple's background: both keep it
            return new Obj { ["deco"] = Deco(a) };
        }

        /// <summary>Buys and wears body skins (parts with their deco ids side by side): each id must be its
        /// part's row, the prices sent the rows' sums by currency (none for those worn), and the balances must cover them.</summary>
        [Tcp]
        Obj set_deco_pack_change(Call c)
        {
            Account a = c.Acc;
            JsonData parts = c.Req.ContainsKey("parts") ? c.Req["parts"] : null, ids = c.Req.ContainsKey("deco_ids") ? c.Req["deco_ids"] : null;
            if (parts == null || ids == null || !parts.IsArray || !ids.IsArray || parts.Count != ids.Count || parts.Count == 0) throw new Fail(Err.FIELD_MISSING);
            int rb = 0, dn = 0;
            for (int i = 0; i < ids.Count; i++)
            {
                string id = ids[i].ToString(), part = DecoPart(parts[i].ToString()), worn;
                JsonData row = TableRows("decoShopList").FirstOrDefault(r => S(r, "deco_id") == id);
                if (row == null || DecoPart(S(row, "parts")) != part) throw new Fail(DecoErr.NOT_FIND);
                int price = a.deco.TryGetValue(part, out worn) && worn == id ? 0 : N(row, "revalue");
                if (S(row, "revalue_type") == "dn") dn += price; else rb += price;
            }
            if (c.Int("price_r") != rb || c.Int("price_d") != dn) throw new Fail(DecoErr.PRICE_DIFFERENT);
            if (Money(a, "rb") < rb) throw new Fail(DecoErr.RUBY_LACK);
            if (Money(a, "dn") < dn) throw new Fail(DecoErr.DEN_LACK);
            a.money["rb"] = Money(a, "rb") - rb;
            a.money["dn"] = Money(a, "dn") - dn;
            for (int i = 0; i < ids.Count; i++) a.deco[DecoPart(parts[i].ToString())] = ids[i].ToString();
            return new Obj { ["deco"] = Deco(a) };
        }
    }
}
