/*
 * Each test opens a Session signed in as Mina and seeds the server's account (s.Me) inside
 * lock(s.Server.Sync). It then drives one NetManager bag call and compares the client's copy in
 * NetManager.monetary or NetManager.user with the server's. Session.Call hands back the error
 * code, so a refusal can be matched against NetManager.ErrorCode. Server state is read or written
 * only under the Sync lock.
 */
using System.Collections.Generic;
using GameLib;
using Xunit;

// The bag: dancer grade promotion (set_dancer_upgrade), selling gems (set_gem_sell) and tickets (set_ticket_sell),
// exchanging gems (set_gem_exchange), rides reinforced (set_vehicle_grade) and taken apart (set_vehicle_disassemble).
public class BagTests
{
    [Fact]
    public void PromotingTheDancerTakesTheDataPriceAndGems()
    {
        using (var s = new Session("Mina"))
        {
            lock (s.Server.Sync) { s.Me.money["dn"] = 600; s.Me.money["a1"] = 3; s.Me.money["c1"] = 5; }
            Session.Ok(cb => NetManager.UpdateUserGrade(e => cb((int)e)));

            Assert.Equal(1201, NetManager.user.grade);
            Assert.Equal(600, NetManager.monetary.dn);   // the first advance (the bag tutorial's) is free
            Assert.Equal(5, NetManager.monetary.c1);
            // The server agrees: grade 1201, and a1 is still 3, so the free advance took no gems
            // either.
            lock (s.Server.Sync) { Assert.Equal(1201, s.Me.grade); Assert.Equal(3, s.Me.money["a1"]); }

            // Grade 2 needs 1500 den, then a2 and c2 gems; after the last row there is no grade.
            Assert.Equal((int)NetManager.ErrorCode.ERROR_DEN_LACK_0, Session.Call(cb => NetManager.UpdateUserGrade(e => cb((int)e))));
            // Den was refused although no a2 or c2 gems are held, so den is checked before gems.
            lock (s.Server.Sync) s.Me.money["dn"] = 1500;
            Assert.Equal((int)NetManager.ErrorCode.ERROR_GEM_LACK_2, Session.Call(cb => NetManager.UpdateUserGrade(e => cb((int)e))));
            lock (s.Server.Sync) { s.Me.money["a2"] = 3; s.Me.money["c2"] = 2; }
            // With 1500 den, three a2 and two c2, grade 1202 is reached, and the next call finds
            // no further row.
            Session.Ok(cb => NetManager.UpdateUserGrade(e => cb((int)e)));
            Assert.Equal((int)NetManager.ErrorCode.ERROR_GEM_GRADE_MAX_0, Session.Call(cb => NetManager.UpdateUserGrade(e => cb((int)e))));
            Assert.Equal(1202, NetManager.user.grade);
        }
    }

    [Fact]
    public void SellingGemsPaysTheirValueAndNeedsThemHeld()
    {
        using (var s = new Session("Mina"))
        {
            lock (s.Server.Sync) s.Me.money["a1"] = 4;
            Session.Ok(cb => NetManager.SellGem(new List<NetMsg.Request.ParamGem> { new NetMsg.Request.ParamGem("a1", 3) }, e => cb((int)e)));
            Assert.Equal(150, NetManager.monetary.dn);
            Assert.Equal(1, NetManager.monetary.a1);
            Assert.Equal((int)NetManager.ErrorCode.ERROR_GEM_LACK_0,
                Session.Call(cb => NetManager.SellGem(new List<NetMsg.Request.ParamGem> { new NetMsg.Request.ParamGem("a1", 2) }, e => cb((int)e))));
            // The refused sale of two left both counts as they were.
            lock (s.Server.Sync) { Assert.Equal(150, s.Me.money["dn"]); Assert.Equal(1, s.Me.money["a1"]); }
        }
    }

    [Fact]
    public void SellingTicketsAnswersTheTicketsLeftAndTheDen()
    {
        using (var s = new Session("Mina"))
        using (Tables.Loader())
        {
            lock (s.Server.Sync) s.Me.money["ta"] = 3;
            var told = new List<CustomEvt>();   // the bar and the bag redraw, as after a gem sale
            CustomEventManager.AddEventListener(CustomEvt.REFRESH_PROFILE, a => told.Add(CustomEvt.REFRESH_PROFILE));
            CustomEventManager.AddEventListener(CustomEvt.REFRESH_BAG, a => told.Add(CustomEvt.REFRESH_BAG));
            // SellTicket's callback carries no error, so the test passes 0 itself; only the events
            // and counts below show that the sale happened.
            Session.Ok(cb => NetManager.SellTicket("ta", 2, () => cb(0)));
            CustomEventManager.ClearAllHandlers();
            Assert.Equal(new[] { CustomEvt.REFRESH_PROFILE, CustomEvt.REFRESH_BAG }, told.ToArray());
            Assert.Equal(1, NetManager.monetary["ta"]);
            // Two of the three tickets were sold, so one is left and 160 den was paid.
            Assert.Equal(160, NetManager.monetary.dn);
            lock (s.Server.Sync) { Assert.Equal(160, s.Me.money["dn"]); Assert.Equal(1, s.Me.money["ta"]); }
        }
    }

    [Fact]
    public void ExchangingGemsTakesFiveOfTheGradeBelowAndTheDen()
    {
        using (var s = new Session("Mina"))
        {
            lock (s.Server.Sync) { s.Me.money["a1"] = 12; s.Me.money["dn"] = 10; }
            // Two a2 gems take ten a1 (five each) and six den, leaving a1 at 2 and den at 4.
            Session.Ok(cb => NetManager.ExchangeGem("a2", 2, e => cb((int)e)));
            Assert.Equal(2, NetManager.monetary.a1);
            Assert.Equal(2, NetManager.monetary.a2);
            Assert.Equal(4, NetManager.monetary.dn);
            // One more a2 needs five a1 but only two are left, so it is refused and the server
            // counts do not change.
            Assert.Equal((int)NetManager.ErrorCode.ERROR_GEM_LACK_1, Session.Call(cb => NetManager.ExchangeGem("a2", 1, e => cb((int)e))));
            lock (s.Server.Sync) { Assert.Equal(2, s.Me.money["a1"]); Assert.Equal(2, s.Me.money["a2"]); }
        }
    }

    // The reform room: a ride taken apart pays spanners (RideSpanners a grade), which reinforce another to the next
    // grade row's ride (its require and den_qty); without them the client's own message.
    [Fact]
    public void ARideTakenApartPaysTheSpannersThatReinforceTheNext()
    {
        using (var s = new Session("Mina"))
        using (Tables.Loader())
        {
            lock (s.Server.Sync) { s.Me.costumes["va0001"] = GameServer.Server.Infinity; s.Me.money["dn"] = 20; }
            // No spanners are held yet, so this reinforce is refused.
            Assert.Equal((int)NetManager.ErrorCode.ERROR_18_VEHICLE_02, Session.Call(cb => NetManager.VehicleReinforce("va0001", e => cb((int)e))));
            List<NetData.ObtainObj> got = null;
            // The reward list is kept from the callback before cb hands on the code.
            Session.Ok(cb => NetManager.VehicleTakeApart(new[] { "va0001" }, (e, list) => { got = list; cb((int)e); }));
            Assert.Equal("rs", got[0].id);
            Assert.Equal(1, got[0].qty_days);
            Assert.Equal(1, NetManager.monetary.rs);

            // Taking the ride apart emptied the server's costumes, so it is put back to be
            // reinforced with the spanner just earned.
            lock (s.Server.Sync) { Assert.Empty(s.Me.costumes); s.Me.costumes["va0001"] = GameServer.Server.Infinity; }
            Session.Ok(cb => NetManager.VehicleReinforce("va0001", e => cb((int)e)));
            Assert.Equal(0, NetManager.monetary.rs);
            // The one spanner and all 20 seeded den are spent.
            Assert.Equal(0, NetManager.monetary.dn);
            // va0001 is replaced by va0002 rather than kept beside it.
            lock (s.Server.Sync) Assert.Equal(new[] { "va0002" }, s.Me.costumes.Keys);
        }
    }
}
