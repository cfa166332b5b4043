using System.Collections.Generic;
using System.Linq;
using GameLib;
using GameServer;
using Xunit;

// Quests (jobs_main §3): a permanent quest's steps and rewards come from the data's questRewardList.
public class QuestTests
{
    [Fact]
    public void PermanentQuestListAndReward()
    {
        using (var s = new Session("Mina"))
        {
            lock (s.Server.Sync) s.Me.lvl = 2;
            List<NetData.AchievePermanent> list = null;
            Session.Ok(cb => NetManager.AchievePermenetRefresh("", UIHelper.PermanentQuestCondition.grow, (e, l) => { list = l; cb((int)e); }));
            NetData.AchievePermanent q = list.Single(x => x.achiev_id == "gr01");
            Assert.Equal(2, q.achiev_no);
            Assert.Equal("y", q.success);
            List<NetData.ObtainObj> got = null;
            Session.Ok(cb => NetManager.AchievePermenetReward("gr01", 2, new List<NetData.SelectSbox>(), (e, o, u) => { got = o; list = u; cb((int)e); }));
            Assert.Equal(100, got.Single().qty_days);
            Assert.Equal(3, list.Single(x => x.achiev_id == "gr01").achiev_no);
            Assert.Equal(100, NetManager.monetary.dn);
            lock (s.Server.Sync)
            {
                Assert.Equal(2, s.Me.quest_done["gr01"]);
                Assert.Equal(100, s.Server.Money(s.Me, "dn"));
            }
        }
    }

    [Fact]
    public void RewardRules()
    {
        using (var s = new Session("Mina"))
        {
            lock (s.Server.Sync) s.Me.lvl = 2;
            // Step 3 needs level 3; step 2 is rewarded once.
            Assert.Equal(Server.ACHIEVEMENT_SHORTFALL, Session.Call(cb => NetManager.AchievePermenetReward("gr01", 3, new List<NetData.SelectSbox>(), (e, o, u) => cb((int)e))));
            Session.Ok(cb => NetManager.AchievePermenetReward("gr01", 2, new List<NetData.SelectSbox>(), (e, o, u) => cb((int)e)));
            Assert.Equal(Server.ACHIEVEMENT_ALREADY_GET, Session.Call(cb => NetManager.AchievePermenetReward("gr01", 2, new List<NetData.SelectSbox>(), (e, o, u) => cb((int)e))));
            lock (s.Server.Sync) Assert.Equal(100, s.Server.Money(s.Me, "dn"));
        }
    }
}
