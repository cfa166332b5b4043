/*
 * Checks the secret cube trade-in. Trade packs (type, id, qty) tuples into ObtainQtyObj entries,
 * sends them through NetManager.ExchangeTrashBox, and returns the code that the callback reports.
 * The one test seeds costumes and gems under the server lock. It expects a refusal for one gem too
 * many and another for an unheld costume, then a full trade that empties both and pays into cs and
 * ct.
 */
using System;
using System.Collections.Generic;
using GameLib;
using Xunit;
using static GameLib.NetData;

// Secret cube trade-in (set_secret_exchange) through NetManager.ExchangeTrashBox, at the values of the
// client's estimate (ItemCubeMat) and the costume rows' revalue_type.
public class CubeTests
{
    static int Trade(params (string type, string id, int qty)[] items)
    {
        var list = new List<ObtainQtyObj>();
        foreach (var x in items) list.Add(new ObtainQtyObj { type = x.type, id = x.id, qty = x.qty });
        return Session.Call(cb => NetManager.ExchangeTrashBox(list, (e, got) => cb((int)e)));
    }

    [Fact]
    public void TradingInTakesTheThingsAndPaysTheEstimate()
    {
        using (var s = new Session("Mina"))
        {
            lock (s.Server.Sync)
            {
                s.Me.costumes["fx0101"] = "infinity";
                // The extra minute keeps the time left at 7 whole days when the trade runs; the ct
                // total 3000 * 20 * 7 depends on that.
                s.Me.costumes["fw0101"] = DateTime.Now.AddDays(7).AddMinutes(1).ToString("yyyy-MM-dd HH:mm:ss");
                s.Me.money["a1"] = 3;
            }
            Assert.Equal((int)NetManager.ErrorCode.ERROR_SECRETCUBE_GEM_LACK_0, Trade(("gem", "a1", 4)));
            Assert.Equal((int)NetManager.ErrorCode.ERROR_SECRETCUBE_COSTUME_EXPIRATION, Trade(("costume", "fx0101", 1), ("costume", "mx0101", 1)));
            Assert.Equal(0, Trade(("costume", "fx0101", 1), ("costume", "fw0101", 1), ("gem", "a1", 3)));
            Assert.Equal(6000 * 5 + 200 * 3, NetManager.monetary.cs);   // dn rate 5 for ever, 3 gems of grade 1
            Assert.Equal(3000 * 20 * 7, NetManager.monetary.ct);        // rb rate 20 for 7 days
            lock (s.Server.Sync) { Assert.Empty(s.Me.costumes); Assert.Equal(0, s.Me.money["a1"]); }
        }
    }
}
