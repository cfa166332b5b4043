/*
 * Exercises permanent and period quests through the client's NetManager calls against a live
 * server session. Each test checks both what the client receives and the server's account state.
 * Permanent quests are claimed by id and step number, and each step pays once. Period quests are
 * claimed by id and period letter and pay once in their term. Progress is set up by editing the
 * account under s.Server.Sync or by playing stages through the StageTests helpers; then each test
 * refreshes the list, claims and reads the balances.
 */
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
            // Level 2 makes step 2 the current step of gr01, reported as achieved.
            lock (s.Server.Sync) s.Me.lvl = 2;
            List<NetData.AchievePermanent> list = null;
            Session.Ok(cb => NetManager.AchievePermenetRefresh("", UIHelper.PermanentQuestCondition.grow, (e, l) => { list = l; cb((int)e); }));
            NetData.AchievePermanent q = list.Single(x => x.achiev_id == "gr01");
            Assert.Equal(2, q.achiev_no);
            Assert.Equal("y", q.success);
            List<NetData.ObtainObj> got = null;
            // Claiming step 2 pays 100 dn and returns the updated list, where gr01 has moved on to
            // step 3.
            Session.Ok(cb => NetManager.AchievePermenetReward("gr01", 2, new List<NetData.SelectSbox>(), (e, o, u) => { got = o; list = u; cb((int)e); }));
            Assert.Equal(100, got.Single().qty_days);
            Assert.Equal(3, list.Single(x => x.achiev_id == "gr01").achiev_no);
            Assert.Equal(100, NetManager.monetary.dn);
            lock (s.Server.Sync)
            {
                // quest_done keeps the last paid step of each quest.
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
            // Only the one successful claim paid, so the balance is 100, not 200.
            lock (s.Server.Sync) Assert.Equal(100, s.Server.Money(s.Me, "dn"));
        }
    }

    // Period quests (server-only questDurList): ds01 counts today's story clears, ws01 this week's best score.
    [Fact]
    public void PeriodQuestListAndReward()
    {
        using (var s = new Session("Mina"))
        {
            // Three clears of a stage dated today meet the target of 3 for ds01.
            lock (s.Server.Sync) s.Me.story_records.Add(new StoryRecord { episode = 1, stage = 1, mode = "n", day = System.DateTime.Now.Date, today_clear = 3 });
            List<NetData.AchievePeriod> list = null;
            Session.Ok(cb => NetManager.AchievePeriodRefresh("", UIHelper.PeriodQuestCondition.all, (e, l) => { list = l; cb((int)e); }));
            NetData.AchievePeriod q = list.Single(x => x.achiev_id == "ds01");
            // The row reports its period, its current count, its target, an achieved flag and a
            // claimed flag.
            Assert.Equal(new object[] { "d", 3L, 3L, "y", "n" }, new object[] { q.dur, q.achiev_num, q.to_num, q.success, q.complete });
            Session.Ok(cb => NetManager.NewBadgeRefresh(e => cb((int)e)));
            Assert.Equal(2, NetManager.checkNew.achiev_dur);   // ds01 and the month's ms01
            List<NetData.ObtainObj> got = null;
            // Claiming ds01 pays 50 dn, and the returned list marks the quest complete.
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
            // The claim passes an empty period letter; the results below still follow each quest's
            // own rules.
            System.Func<string, int> claim = id => Session.Call(cb => NetManager.AchievePeriodReward(id, "", new List<NetData.SelectSbox>(), (e, o, u) => cb((int)e)));
            lock (s.Server.Sync)
            {
                // Yesterday's clears and last week's score count for nothing now.
                s.Me.story_records.Add(new StoryRecord { episode = 1, stage = 1, mode = "n", day = System.DateTime.Now.Date.AddDays(-1), today_clear = 5 });
                s.Me.score_best = 5000;
                s.Me.score_week = System.DateTime.Now.Date.AddDays(-7);
            }
            // Both claims fail with ACHIEVEMENT_TERM_SHORTFALL because nothing counts in the
            // current term.
            Assert.Equal(Server.ACHIEVEMENT_TERM_SHORTFALL, claim("ds01"));
            Assert.Equal(Server.ACHIEVEMENT_TERM_SHORTFALL, claim("ws01"));
            // Moving the record's date to today makes its five clears count, so ds01 pays once and
            // then reports ACHIEVEMENT_TERM_ALREADY_GET.
            lock (s.Server.Sync) s.Me.story_records[0].day = System.DateTime.Now.Date;
            Assert.Equal(0, claim("ds01"));
            Assert.Equal(Server.ACHIEVEMENT_TERM_ALREADY_GET, claim("ds01"));
            // A reward of an earlier day leaves today's open.
            lock (s.Server.Sync) s.Me.quest_done["ds01"]--;
            Assert.Equal(0, claim("ds01"));
            // Two ds01 claims of 50 each make 100.
            lock (s.Server.Sync) Assert.Equal(100, s.Server.Money(s.Me, "dn"));
        }
    }

    // ms01 (dur m) counts today's story clears like ds01 and is paid once a month: a play moves it, an early claim is refused.
    [Fact]
    public void MonthQuestMovesWithPlayAndIsPaidOnce()
    {
        using (var s = new Session("Mina"))
        {
            System.Func<int> claim = () => Session.Call(cb => NetManager.AchievePeriodReward("ms01", "m", new List<NetData.SelectSbox>(), (e, o, u) => cb((int)e)));
            // One finished story stage counts as a single clear today.
            StageTests.Finish(StageTests.BeginOk(), 6000, false);
            List<NetData.AchievePeriod> list = null;
            Session.Ok(cb => NetManager.AchievePeriodRefresh("", UIHelper.PeriodQuestCondition.m, (e, l) => { list = l; cb((int)e); }));
            NetData.AchievePeriod q = list.Single(x => x.achiev_id == "ms01");
            // ms01 shows 1 of 3 and is not yet achieved, so the claim just below is refused.
            Assert.Equal(new object[] { "m", 1L, 3L, "n" }, new object[] { q.dur, q.achiev_num, q.to_num, q.success });
            Assert.Equal(Server.ACHIEVEMENT_TERM_SHORTFALL, claim());
            int rb;
            // Raising the record's clears to 3 meets the target. The rb balance is read under the
            // same lock as the baseline for the +10 check.
            lock (s.Server.Sync) { s.Me.story_records[0].today_clear = 3; rb = s.Server.Money(s.Me, "rb"); }
            Assert.Equal(0, claim());
            Assert.Equal(Server.ACHIEVEMENT_TERM_ALREADY_GET, claim());
            lock (s.Server.Sync) Assert.Equal(rb + 10, s.Server.Money(s.Me, "rb"));
        }
    }

    // bw01 counts the hall matches won (first of two or more), fr01 the friends; each step is paid once.
    [Fact]
    public void BattleAndFriendQuestsFollowTheAccount()
    {
        using (var s = new Session("Mina"))
        {
            Account b = s.SignUp("Joe", "m");
            // The two friendship calls around FriendTests.As(s.Me) give Mina the single friend
            // that fr01's 1/1 below expects.
            Session.Ok(cb => NetManager.RequestFriendShip(false, s.Me.seq, e => cb((int)e)));
            FriendTests.As(s.Me);
            Session.Ok(cb => NetManager.RequestFriendShip(true, b.seq, e => cb((int)e)));
            var hs = new[] { RoomStageTests.Player<PVPStages_NetHandler>(s, s.Me), RoomStageTests.Player<PVPStages_NetHandler>(s, b) };
            Room r = RoomStageTests.Seat(s, 1, s.Me, b);
            // Both players report the same result, with Mina on 4200 and Joe on 1000, so Mina wins
            // the hall match.
            foreach (var h in hs) h.SetGameResult(0, 10, 2, 1, 0, 3, 0, 2, new[] { s.Me.seq, b.seq }, new[] { 4200, 1000 }, 0, 0);
            // Waits until the server has closed the match before reading the quests.
            RoomStageTests.Until(() => { lock (s.Server.Sync) return !r.Playing; });
            RoomStageTests.Done(hs);

            List<NetData.AchievePermanent> list = null;
            Session.Ok(cb => NetManager.AchievePermenetRefresh("", UIHelper.PermanentQuestCondition.all, (e, l) => { list = l; cb((int)e); }));
            Assert.Equal(new[] { "1/1y", "1/1y" }, new[] { "bw01", "fr01" }.Select(id => list.Single(x => x.achiev_id == id)).Select(x => x.achiev_num + "/" + x.to_num + x.success));
            System.Func<string, int> claim = id => Session.Call(cb => NetManager.AchievePermenetReward(id, 1, new List<NetData.SelectSbox>(), (e, o, u) => cb((int)e)));
            // Step 1 of each quest pays once; a repeated bw01 claim is refused.
            Assert.Equal(new[] { 0, 0, Server.ACHIEVEMENT_ALREADY_GET }, new[] { claim("bw01"), claim("fr01"), claim("bw01") });
            lock (s.Server.Sync) Assert.False(b.mission_count.ContainsKey("hall_win"));   // Joe placed second
        }
    }

    // sr01 counts the stars the story's records hold; a step is paid once, on the quests page or the story page.
    [Fact]
    public void StoryStarsQuestCountsTheStoryRecords()
    {
        using (var s = new Session("Mina"))
        {
            // One stage finished with 6000 points holds the three stars that the sr01 row below
            // reports.
            StageTests.Finish(StageTests.BeginOk(), 6000, false);
            List<NetData.AchievePermanent> list = null;
            Session.Ok(cb => NetManager.AchievePermenetRefresh("", UIHelper.PermanentQuestCondition.story, (e, l) => { list = l; cb((int)e); }));
            NetData.AchievePermanent q = list.Single(x => x.achiev_id == "sr01");
            Assert.Equal(new object[] { 3L, 3, "y" }, new object[] { q.achiev_num, q.achiev_no, q.success });
            System.Func<int> claim = () => Session.Call(cb => NetManager.AchievePermenetReward("sr01", 3, new List<NetData.SelectSbox>(), (e, o, u) => cb((int)e)));
            System.Func<int> story = () => Session.Call(cb => NetManager.StoryClearStarRewardObtain("n", 3, (e, o) => cb((int)e)));
            // After the quest claim, the story page's star reward for step 3 of mode n is refused
            // too, since both pay out the same step.
            Assert.Equal(new[] { 0, Server.ACHIEVEMENT_ALREADY_GET, Server.STORYMODE_ALREADY_GET }, new[] { claim(), claim(), story() });   // the story page's row too
        }
    }
}
