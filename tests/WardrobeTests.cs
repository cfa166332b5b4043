/*
 * Exercises the wardrobe calls against a test session's server. Wear and Save wrap NetManager
 * requests in Session.Call, which turns the error passed to the callback into an int that the
 * tests assert on, where 0 means success. Each test opens a Session and loads tables in using
 * blocks. Server-side state for s.Me is seeded or read only inside a lock on s.Server.Sync, and
 * the tests check both client-side NetManager state and that server state.
 */
using System.Collections.Generic;
using GameLib;
using Xunit;

// My wardrobe: wearing costumes (set_costume_puton/takeoff) and saved outfits (set_cody_save/del).
public class WardrobeTests
{
    /// <summary>
    /// Both lists go in one request, and the result is the error code delivered to the callback.
    /// </summary>
    static int Wear(List<string> on, List<string> off)
    {
        return Session.Call(cb => NetManager.UpdateWearCostumes(on, off, e => cb((int)e)));
    }

    [Fact]
    public void PuttingOnAnOwnedCostumeAndTakingOffAPart()
    {
        using (var s = new Session("Mina"))
        using (Tables.Load())
        {
            // Seeds currency and grants the emoticon and motion directly on the server under its
            // lock, before the purchase that makes fx0101 owned.
            lock (s.Server.Sync) { s.Me.money["dn"] = 300; s.Me.costumes["e0001"] = s.Me.costumes["m0014"] = "infinity"; }
            Assert.Equal(0, ShopTests.Buy("fx0101", UIHelper.Period.w, 0, 300));

            // An owned emoticon and motion are worn parts too (e, m).
            Assert.Equal(0, Wear(new List<string> { "fx0101", "fw0000", "e0001", "m0014" }, new List<string> { "a" }));
            Assert.Equal(new[] { "e0001", "m0014" }, new[] { NetManager.user.costume.e, NetManager.user.costume.m });
            Assert.Equal("fx0101", NetManager.user.costume.x);
            Assert.Equal("fw0000", NetManager.user.costume.w);
            // Taking off part a leaves the client field as an empty string, not null.
            Assert.Equal("", NetManager.user.costume.a);
            lock (s.Server.Sync) Assert.Equal("fx0101", s.Me.wearing["x"]);

            // An empty wear list with one part to remove just clears that part.
            Assert.Equal(0, Wear(new List<string>(), new List<string> { "x" }));
            Assert.Equal("", NetManager.user.costume.x);
        }
    }

    [Fact]
    public void WearingRulesUnownedCostumeOtherGenderAndUnknownId()
    {
        using (var s = new Session("Mina"))
        using (Tables.Load())
        {
            // Nothing is bought in this test, so fw0101 is unowned; mw0000, for the other gender
            // per the test name, gets the same code.
            Assert.Equal((int)NetManager.ErrorCode.ERROR_COSTUME_NOT_ON, Wear(new List<string> { "fw0101" }, new List<string>()));
            Assert.Equal((int)NetManager.ErrorCode.ERROR_COSTUME_NOT_ON, Wear(new List<string> { "mw0000" }, new List<string>()));
            Assert.Equal((int)NetManager.ErrorCode.ERROR_COSTUME_NOTFOUND, Wear(new List<string> { "zz9999" }, new List<string>()));
            // Rejected requests leave no w entry in the server's wearing map.
            lock (s.Server.Sync) Assert.False(s.Me.wearing.ContainsKey("w"));
        }
    }

    static int Save(int slot, string name)
    {
        // Every save stores fw0000 and fx0101 with the other parts empty, so only slot and name
        // vary.
        return Session.Call(cb => NetManager.SaveCody(slot, name, "fw0000", "fx0101", "", "", "", "", "", e => cb((int)e)));
    }

    [Fact]
    public void SavingAndDeletingOutfitsWithinTheVipSlots()
    {
        using (var s = new Session("Mina"))
        using (Tables.Load())
        using (Tables.Loader())
        {
            Assert.Equal(0, Save(1, "Party"));
            Assert.Equal(0, Save(1, "Stage"));   // the same slot is overwritten
            Assert.Equal(0, Save(2, "Walk"));
            Assert.Equal(0, Save(3, "Rain"));
            // vipCondition gives VIP 0 three outfit slots; the pop-up lists those of the top level (vip_12: four).
            Assert.Equal(4, VipHelper.MaxCoordiSlotCount());
            // Slot 4 is refused for VIP 0 even though the maximum shown is four.
            Assert.Equal((int)NetManager.ErrorCode.ERROR_COSTUME_CODY_LOT, Save(4, "More"));
            Assert.Equal(0, Session.Call(cb => NetManager.DeleteCody(2, e => cb((int)e))));
            // Deleting an already emptied slot reports it as not found.
            Assert.Equal((int)NetManager.ErrorCode.ERROR_COSTUME_NOTFOUND, Session.Call(cb => NetManager.DeleteCody(2, e => cb((int)e))));

            List<NetData.Codi> codies = null;
            // The callback stores the list before calling cb, so the assertions below can read it.
            Session.Ok(cb => NetManager.CodyRefresh((e, list) => { codies = list; cb((int)e); }));
            // Slot 1 keeps the overwriting name and slot 2 was deleted, leaving slots 1 and 3.
            Assert.Equal(new[] { "Stage", "Rain" }, codies.ConvertAll(x => x.cody_nm));
            Assert.Equal("n", codies[0].wearable);   // fx0101 is not owned
            // The refresh also fills NetManager.invenCodies, matching the two outfits held on the
            // server.
            Assert.Equal(codies.Count, NetManager.invenCodies.Count);
            lock (s.Server.Sync) Assert.Equal(2, s.Me.codies.Count);
        }
    }
}
