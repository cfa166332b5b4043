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

    // Period quests (server-only questDurList): ds01 counts today's story clears, ws01 this week's best score.
    [Fact]
    public void PeriodQuestListAndReward()
    {
        using (var s = new Session("Mina"))
        {
            lock (s.Server.Sync) s.Me.story_records.Add(new StoryRecord { episode = 1, stage = 1, mode = "n", day = System.DateTime.Now.Date, today_clear = 3 });
            List<NetData.AchievePeriod> list = null;
            Session.Ok(cb => NetManager.AchievePeriodRefresh("", UIHelper.PeriodQuestCondition.all, (e, l) => { list = l; cb((int)e); }));
            NetData.AchievePeriod q = list.Single(x => x.achiev_id == "ds01");
            Assert.Equal(new object[] { "d", 3L, 3L, "y", "n" }, new object[] { q.dur, q.achiev_num, q.to_num, q.success, q.complete });
            Session.Ok(cb => NetManager.NewBadgeRefresh(e => cb((int)e)));
            Assert.Equal(1, NetManager.checkNew.achiev_dur);
            List<NetData.ObtainObj> got = null;
            Session.Ok(cb => NetManager.AchievePeriodReward("ds01", "d", new List<NetData.SelectSbox>(), (e, o, u) => { got = o; list = u; cb((int)e); }));
            Assert.Equal(50, got.Single().qty_days);
            Assert.Equal("y", list.Single(x => x.achiev_id == "ds01").complete);
            Assert.Equal(50, NetManager.monetary.dn);
            lock (s.Server.Sync) Assert.Equal(50, s.Server.Money(s.Me, "dn"));
        }
    }

    [Fact]
    public void PeriodRewardRules()
    {
        using (var s = new Session("Mina"))
        {
            System.Func<string, int> claim = id => Session.Call(cb => NetManager.AchievePeriodReward(id, "", new List<NetData.SelectSbox>(), (e, o, u) => cb((int)e)));
            lock (s.Server.Sync)
            {
                // Yesterday's clears and last week's score count for nothing now.
                s.Me.story_records.Add(new StoryRecord { episode = 1, stage = 1, mode = "n", day = System.DateTime.Now.Date.AddDays(-1), today_clear = 5 });
                s.Me.score_best = 5000;
                s.Me.score_week = System.DateTime.Now.Date.AddDays(-7);
            }
            Assert.Equal(Server.ACHIEVEMENT_TERM_SHORTFALL, claim("ds01"));
            Assert.Equal(Server.ACHIEVEMENT_TERM_SHORTFALL, claim("ws01"));
            lock (s.Server.Sync) s.Me.story_records[0].day = System.DateTime.Now.Date;
            Assert.Equal(0, claim("ds01"));
            Assert.Equal(Server.ACHIEVEMENT_TERM_ALREADY_GET, claim("ds01"));
            // A reward of an earlier day leaves today's open.
            lock (s.Server.Sync) s.Me.quest_done["ds01"]--;
            Assert.Equal(0, claim("ds01"));
            lock (s.Server.Sync) Assert.Equal(100, s.Server.Money(s.Me, "dn"));
        }
    }
}
