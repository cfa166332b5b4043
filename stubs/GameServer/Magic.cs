// Stand-in for the game's servers: the magic card draw (set_magic_gacha_exec). The running draws and
// their unit prices are the data's magicGachaList rows (type, unit_price, fr_dt, to_dt); the cards
// are drawn from the magicCardObtainList rows of that type for the receiver's gender. Every paid draw
// (a pack counts MagicPack) adds to the drawer's count; each max_cnt of it (the server-only magicGachaAccList
// row) pays the row's reward once it is taken (set_magic_gacha_acc_rewards).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using LitJson;

namespace GameServer
{
    public sealed partial class Account
    {
        public int magic_acc;   // paid magic draws not yet taken as rewards
    }

    public sealed partial class Server
    {
        const int MagicCnt = 12301, MagicExpired = 12302, MagicRuby = 12303, MagicAccShort = 12304;
        /// <summary>Draws a pack counts and is paid for: the client's pack button sends 5 (MainUIMagicCard, price 5 x unit); the data has no column.</summary>
        const int MagicPack = 5;
        readonly Random magicRnd = new Random();

        /// <summary>The draws for the hot-time status, by type (1, 2, ...), as NetData.MagicGacha.</summary>
        List<Obj> MagicGachas()
        {
            return TableRows("magicGachaList").OrderBy(r => N(r, "type"))
                .Select(r => new Obj { ["fr_dt"] = S(r, "fr_dt"), ["to_dt"] = S(r, "to_dt"), ["unit_price"] = N(r, "unit_price") }).ToList();
        }

        /// <summary>Draws 1 card for a single draw and 6 for a pack (UIHelper.GetMagicCardPickCnt), for
        /// cnt x the unit price in rubies, while the draw runs; a friend_seq above 0 receives them.</summary>
        [Tcp]
        Obj set_magic_gacha_exec(Call c)
        {
            Account a = c.Acc, to = a;
            int type = c.Int("type"), cnt = c.Int("cnt");
            if (c.Long("friend_seq") > 0) to = FindBySeq(c.Long("friend_seq")) ?? throw new Fail(Err.ACCOUNT_MISSING);
            if (cnt != 1 && cnt != MagicPack) throw new Fail(MagicCnt);
            JsonData row = TableRows("magicGachaList").FirstOrDefault(r => N(r, "type") == type);
            DateTime fr, until;
            if (row == null || !DateTime.TryParse(S(row, "fr_dt"), CultureInfo.InvariantCulture, DateTimeStyles.None, out fr)
                || !DateTime.TryParse(S(row, "to_dt"), CultureInfo.InvariantCulture, DateTimeStyles.None, out until) || Now < fr || Now > until)
                throw new Fail(MagicExpired);
            List<string> pool = TableRows("magicCardObtainList").Where(r => N(r, "type") == type && S(CostumeRow(S(r, "id")), "gender") == to.sex)
                .Select(r => S(r, "id")).ToList();
            if (pool.Count == 0) throw new Fail(MagicExpired);
            int price = cnt * N(row, "unit_price");
            if (Money(a, "rb") < price) throw new Fail(MagicRuby);
            a.money["rb"] = Money(a, "rb") - price;
            a.magic_acc += cnt;
            var got = new List<Obj>();
            for (int i = 0; i < (cnt == 1 ? 1 : 6); i++)
            {
                string id = pool[magicRnd.Next(pool.Count)];
                to.costumes[id] = Infinity;
                got.Add(new Obj { ["type"] = "costume", ["id"] = id, ["qty_days"] = 0 });
            }
            return new Obj { ["obtain_list"] = got };
        }

        [Tcp]
        Obj get_magic_gacha_acc_rewards(Call c)
        {
            return new Obj { ["max_cnt"] = N(TableRows("magicGachaAccList").FirstOrDefault(), "max_cnt"), ["cnt"] = c.Acc.magic_acc };
        }

        /// <summary>Pays the reward once for each whole max_cnt of the count; the rest stays counted.</summary>
        [Tcp]
        Obj set_magic_gacha_acc_rewards(Call c)
        {
            Account a = c.Acc;
            JsonData row = TableRows("magicGachaAccList").FirstOrDefault();
            int max = N(row, "max_cnt"), times = max > 0 ? a.magic_acc / max : 0;
            if (times == 0) throw new Fail(MagicAccShort);
            a.magic_acc -= times * max;
            c.Balance = true;
            Grant(a, S(row, "reward_type"), S(row, "reward_id"), times * N(row, "reward_qty"));
            return new Obj { ["cnt"] = a.magic_acc, ["receive_cnt"] = times };
        }
    }
}
