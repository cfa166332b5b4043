/*
 * Plays one family battle between two founded families. ReqFamBattleReady returns a game seq and
 * the support buffs, and ReqFamBattleFinish with that seq scores the game. The 1200 score lands on
 * Moons' camps[1], and Other's battle count, contribution and den each rise. Finishing an already
 * finished seq is refused, and once battle_cnt reaches Server.FamBattleTries a new ready fails.
 */
using System.Collections.Generic;
using System.Linq;
using GameLib;
using GameServer;
using Xunit;

public class FamBattleTests
{
    [Fact]
    public void ReadyFinishAndNoTriesLeft()
    {
        using (var s = new Session("Mina"))
        {
            FamilyTests.Found(s, s.Me, "Stars", "n");
            Account other = s.SignUp("Other");
            FamilyTests.Found(s, other, "Moons", "n");
            // The client is Other after the second Found, so the game is Moons against Stars.
            int seq = 0;
            List<NetData.FamSupply> buffs = null;
            Session.Ok(cb => NetManager.ReqFamBattleReady(2, "1", FamHelper.SupportType.b, (e, q, b) => { seq = q; buffs = b; cb((int)e); }));
            Assert.True(seq > 0);
            Assert.Equal(1, buffs[0].lvl);
            NetData.FamGameResult result = null;
            Session.Ok(cb => NetManager.ReqFamBattleFinish(seq, 2, 3, 1200, (e, r) => { result = r; cb((int)e); }));
            Assert.Equal(new[] { 0, 1200, 0 }, new[] { result.prev_fam_score, result.result_fam_score, result.vs_fam_score });
            Assert.Equal("Stars", result.vs_fam_nm);
            Assert.Equal(Server.FamBattleDn, result.obtain_dn);
            Assert.Equal(Server.FamBattleDn, NetManager.monetary.dn);
            lock (s.Server.Sync)
            {
                Assert.Equal(1200, s.Server.Families.Single(f => f.name == "Moons").camps[1]);
                Assert.Equal(1, other.battle_cnt);
                Assert.Equal(Server.FamBattleCon, other.contribute);
            }
            Assert.Equal(NetManager.ErrorCode.ERROR_FAM_BATTLE_NOT_MATCH, (NetManager.ErrorCode)Session.Call(cb => NetManager.ReqFamBattleFinish(seq, 2, 3, 1200, (e, r) => cb((int)e))));
            lock (s.Server.Sync) other.battle_cnt = Server.FamBattleTries;
            Assert.Equal(NetManager.ErrorCode.ERROR_FAM_BATTLE_ACCOUNT, (NetManager.ErrorCode)Session.Call(cb => NetManager.ReqFamBattleReady(1, "1", FamHelper.SupportType.b, (e, q, b) => cb((int)e))));
        }
    }
}
