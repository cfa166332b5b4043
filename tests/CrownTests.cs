using System.Collections.Generic;
using GameLib;
using Xunit;

// Crown reinforcement (set_cr_up) through NetManager.ReqSetCrownUP, stepped by crownMatarialList.
public class CrownTests
{
    static bool Up(int to)
    {
        bool? ok = null;
        Session.Call(cb => NetManager.ReqSetCrownUP(CrownHelper.CrownType.s, to, () => { ok = true; cb(0); }, () => { ok = false; cb(1); }));
        return ok.Value;
    }

    [Fact]
    public void ReinforcingACrownTakesTheStepCostsAtTheRowLevel()
    {
        using (var s = new Session("Mina"))
        using (Tables.Loader())
        {
            lock (s.Server.Sync) { s.Me.money["a1"] = 5; s.Me.money["dn"] = 1000; }
            Assert.False(Up(101));                      // level 25 is needed
            lock (s.Server.Sync) s.Me.lvl = 25;
            Assert.False(Up(102));                      // not the next step
            Assert.True(Up(101));
            Assert.Equal(101, NetManager.user[CrownHelper.CrownType.s]);
            Assert.Equal(0, NetManager.monetary.dn);
            Assert.False(Up(102));                      // 10 a1 and 2000 den are not held
            lock (s.Server.Sync) { Assert.Equal(101, s.Me.crown["s"]); Assert.Equal(0, s.Me.money["a1"]); }
        }
    }

    // The account answer carries the steps reached (lss, ...), so a sign-in again shows the crown where it is.
    [Fact]
    public void TheAccountReadsTheCrownStepReached()
    {
        using (var s = new Session("Mina"))
        {
            lock (s.Server.Sync) s.Me.crown["s"] = 101;
            Session.Ok(cb => NetManager.AccountRefresh(e => cb((int)e)));
            Assert.Equal(101, NetManager.user[CrownHelper.CrownType.s]);
        }
    }
}
