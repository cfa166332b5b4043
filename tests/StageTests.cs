using System.Linq;
using GameLib;
using GameServer;
using Xunit;

// The single-player stages' server round: ready (energy spent, play opened), done (rewards from the
// stage's data row), retry; through the client's NetManager requests.
public class StageTests
{
    static int Begin(string mode, int episode, int stage, out int seq)
    {
        int s = 0;
        int code = Session.Call(cb => NetManager.StoryGameBegin("story_mission_1", mode, episode, stage, 0, 0, false, (e, playSeq, reward, qty) =>
        {
            s = playSeq;
            if (e == 0) { Assert.Equal("dn", reward); Assert.Equal(50, qty); }
            cb((int)e);
        }));
        seq = s;
        return code;
    }

    internal static int BeginOk()
    {
        int seq;
        Assert.Equal(0, Begin("n", 1, 1, out seq));
        return seq;
    }

    internal static NetData.GameResult Finish(int seq, int score, bool mission)
    {
        NetData.GameResult result = null;
        if (GameConfiguration.Instance == null) GameConfiguration.Create("stage");   // as UISceneController does after sign-in
        Session.Ok(cb => NetManager.StoryGameFinish("n", 1, 1, seq, score, mission, 0, 0, (e, r) => { result = r; cb((int)e); }));
        return result;
    }

    // Stage 1 of episode 1 (normal) in the data: energy 2, exp 60, den 150, scores 2000/4000/6000;
    // mission story_mission_1 rewards 50 dn.
    [Fact]
    public void StoryStageWonGivesTheRowsRewardAndRecord()
    {
        using (var s = new Session("Story"))
        {
            Account joe = s.SignUp("Joe");
            FriendTests.As(s.Me);
            lock (s.Server.Sync) { ((System.Collections.Generic.List<Account>)s.Server.Accounts).Add(new Account { type = 1, id = "helper", seq = 900, nick = "Helper", sex = "m" }); s.Me.follows.Add(joe.seq); joe.follows.Add(s.Me.seq); }
            System.Collections.Generic.List<NetData.Friend> helpers = null;
            Session.Ok(cb => NetManager.StoryRndUsersRefresh((e, list) => { helpers = list; cb((int)e); }));
            // The begin page takes two helpers: fewer other characters are filled with the data's NPC helpers; friends
            // (the page lists them first) are not among them.
            Assert.Equal(new object[] { 900L, -1L, "npc001" }, new object[] { helpers[0].user_seq, helpers[1].user_seq, helpers[1].nickname });

            int seq;
            Assert.Equal(0, Begin("n", 1, 1, out seq));
            NetData.GameResult r = Finish(seq, 5000, true);

            Assert.Equal(60, r.base_reward.exp);
            Assert.Equal(150, r.base_reward.den);
            Assert.Equal(new object[] { "dn", 50 }, new object[] { r.mission_reward.Single().id, r.mission_reward.Single().qty_days });   // the won page adds it to the den line
            Assert.Equal(1, r.before.lvl);
            Assert.Equal(60, r.after.exp);
            Assert.Equal(60, NetManager.user.exp);   // the lobby shows the result's level and exp
            Assert.Equal(200, NetManager.monetary.dn);
            Assert.Equal(8, NetManager.energyStatus.energy);
            NetData.SenarioRecord rec = NetManager.GetSenarioRecordList().Single();
            Assert.Equal(new[] { 5000, 2, 1 }, new[] { rec.score, rec.rating, rec.today_clear });
            lock (s.Server.Sync)
            {
                Assert.Equal(200, s.Me.money["dn"]);
                Assert.Equal("won", s.Me.plays.Single().state);
            }

            // Clear tickets clear only a three-star stage; with 4 energy (2 a run) two of three runs are made.
            Assert.Equal((int)NetManager.ErrorCode.ERROR_STORYMODE_RESULT_RECORD_NOTFOUND,
                Session.Call(cb => NetManager.StoryImmediatlyClear("n", 1, 1, 1, (e, x) => cb((int)e))));
            Finish(BeginOk(), 6000, false);
            Assert.Equal((int)NetManager.ErrorCode.ERROR_STORYMODE_FREEPASS_LACK_00,
                Session.Call(cb => NetManager.StoryImmediatlyClear("n", 1, 1, 1, (e, x) => cb((int)e))));
            lock (s.Server.Sync) { s.Me.money["ts"] = 5; s.Me.energy = 4; }
            NetData.ImmediateGameResult clear = null;
            Session.Ok(cb => NetManager.StoryImmediatlyClear("n", 1, 1, 3, (e, x) => { clear = x; cb((int)e); }));
            Assert.Equal(2, clear.story_histories.Count);
            Assert.Equal(new[] { 3, 4 }, new[] { NetManager.monetary.ts, NetManager.GetSenarioRecordList().Single().today_clear });
        }
    }

    // A loss (the fail screen reports score 0) gives nothing and may be retried for the energy again;
    // a won or closed play may not; too little energy is refused with the code the begin path checks.
    [Fact]
    public void StoryLossRetryAndRefusals()
    {
        using (var s = new Session("Loser"))
        {
            int seq;
            Assert.Equal(0, Begin("n", 1, 1, out seq));
            NetData.GameResult r = Finish(seq, 0, false);
            Assert.Equal(0, r.base_reward.exp);
            Assert.Empty(NetManager.GetSenarioRecordList());
            Assert.Equal((int)NetManager.ErrorCode.ERROR_STORYMODE_RESULT_ALREADY_COMPLETE,
                Session.Call(cb => NetManager.StoryGameFinish("n", 1, 1, seq, 5000, false, 0, 0, (e, x) => cb((int)e))));

            Session.Ok(cb => NetManager.StoryReGame(seq, e => cb((int)e)));
            lock (s.Server.Sync) Assert.Equal(6, s.Me.energy);
            Finish(seq, 3000, false);
            Assert.Equal((int)NetManager.ErrorCode.ERROR_STORYMODE_RESULT_NOTFAIL, Session.Call(cb => NetManager.StoryReGame(seq, e => cb((int)e))));

            lock (s.Server.Sync) s.Me.energy = 1;
            Assert.Equal((int)NetManager.ErrorCode.ERROR_STORYMODE_RESULT_SHORTAGE_ENERGY, Begin("n", 1, 1, out seq));
            Assert.Equal((int)NetManager.ErrorCode.ERROR_STORYMODE_RESULT_RECORD_NOTFOUND, Begin("n", 9, 9, out seq));
        }
    }

    // Today's battle is the data's scoreBattleList row (music 1; steps 3000/8000/15000 pay 100/200/400
    // den, the top step gem g1); 3 tries a day, a battle spends the page's cost (3 at the data's grades);
    // another music or a spent day is refused; the weekly rewards and ranking; recharges of the tries.
    [Fact]
    public void ScoreBattleReadyAndDonePayTheReachedStep()
    {
        using (var s = new Session("Scorer"))
        {
            NetData.ScoreBattleAble able = null;
            NetData.TodayScoreBattle today = null;
            Session.Ok(cb => NetManager.ScoreBattleEnterRequest("n", (e, a, t) => { able = a; today = t; cb((int)e); }));
            Assert.Equal(1, able.flag);
            Assert.Equal("1", today.played);

            NetData.ScoreBattleReady ready = null;
            Session.Ok(cb => NetManager.ReqScoreBattleReady(today.played, today.gem, false, (e, r) => { ready = r; cb((int)e); }));
            Assert.InRange(ready.hero, 0, 3);
            NetData.ScoreBattleDone done = null;
            Session.Ok(cb => NetManager.ScoreBattleFinish(ready.play_seq, "1", 16000, true, (e, r) => { done = r; cb((int)e); }));
            Assert.Equal(400, done.base_reward.den);
            Assert.Equal("g1", done.obtain_list.Single().id);
            Assert.Equal(400, NetManager.monetary.dn);
            lock (s.Server.Sync) Assert.Equal(new[] { 16000, 1, 3 }, new[] { s.Me.score_best, s.Me.money["g1"], s.Me.score_used });
            // The weekly rewards: one battle reaches the first row (300 den), taken once; the second needs five.
            NetData.ScoreBattleRewardStatus week = null;
            Session.Ok(cb => NetManager.ReqScoreBattleRewardStatus("n", (e, r) => { week = r; cb((int)e); }));
            Assert.Equal(new[] { "y", "n" }, week.reward_status.Select(r => r.success));
            Session.Ok(cb => NetManager.ReqScoreBattleGetReward("n", 1, null, (e, r) => cb((int)e)));
            Assert.Equal(700, NetManager.monetary.dn);
            Assert.Equal((int)NetManager.ErrorCode.ERROR_SCORE_BATTLE_DIFFRENT_REWARD, Session.Call(cb => NetManager.ReqScoreBattleGetReward("n", 1, null, (e, r) => cb((int)e))));
            Assert.Equal((int)NetManager.ErrorCode.ERROR_NOT_PLAYED_SCORE_BATTLE, Session.Call(cb => NetManager.ReqScoreBattleGetReward("n", 2, null, (e, r) => cb((int)e))));
            // The next battle's rival is the week's top ranker, with the decoration its avatar reads.
            Session.Ok(cb => NetManager.ScoreBattleEnterRequest("n", (e, a, t) => { today = t; cb((int)e); }));
            Assert.NotNull(today.ranker.Single().deco);
            // The week's ranking: my page (0) holds my best score at its place.
            NetData.ScoreBattleRankers mine = null;
            Session.Ok(cb => NetManager.ReqScoreBattleTopRankers("n", 0, "2", (e, r) => { mine = r; cb((int)e); }));
            Assert.Equal(new[] { 1, 1, 16000 }, new[] { mine.page, mine.list.Single().rank, mine.list.Single().score });

            Assert.Equal((int)NetManager.ErrorCode.ERROR_SCORE_BATTLE_DIFFRENT_MUSIC,
                Session.Call(cb => NetManager.ReqScoreBattleReady("2", "n", false, (e, r) => cb((int)e))));
            lock (s.Server.Sync) s.Me.score_used = Server.ScoreBattleTries;
            Assert.Equal((int)NetManager.ErrorCode.ERROR_SCORE_BATTLE_NOT_AVAILABLE,
                Session.Call(cb => NetManager.ReqScoreBattleReady("1", "n", false, (e, r) => cb((int)e))));

            // A recharge (10 rubies, 10 a day) fills the tries again; too few rubies or full tries are refused.
            NetData.ScoreBattleChargeStatus charge = null;
            Session.Ok(cb => NetManager.ReqInqueryScoreBattleChargeCnt((e, r) => { charge = r; cb((int)e); }));
            Assert.Equal(new[] { 10, 10 }, new[] { charge.charge_cnt, charge.price });
            lock (s.Server.Sync) s.Me.money["rb"] = 9;
            Assert.Equal((int)NetManager.ErrorCode.ERROR_CHARGE_RB_LACK, Session.Call(cb => NetManager.ReqScoreBattleCharge(10, e => cb((int)e))));
            lock (s.Server.Sync) s.Me.money["rb"] = 10;
            Session.Ok(cb => NetManager.ReqScoreBattleCharge(10, e => cb((int)e)));
            Assert.Equal(0, NetManager.monetary.rb);
            lock (s.Server.Sync) Assert.Equal(new[] { 0, 1 }, new[] { s.Me.score_used, s.Me.score_charges });
            Assert.Equal((int)NetManager.ErrorCode.ERROR_ALREADY_CHARGE_FULL, Session.Call(cb => NetManager.ReqScoreBattleCharge(9, e => cb((int)e))));
        }
    }

    // A battle spends the tries the page shows for its mode (MainUIScoreBattle.GetScoreBattle_PayCount, by grade; the
    // mode is the one the page last loaded, get_score_info): normal at grade 59 costs 1, and the count then agrees;
    // hard (3) with 2 left is refused.
    [Fact]
    public void ScoreBattleSpendsThePagesCost()
    {
        using (var s = new Session("Payer"))
        {
            lock (s.Server.Sync) s.Me.grade = 59;
            NetData.TodayScoreBattle today = null;
            Session.Ok(cb => NetManager.ScoreBattleEnterRequest("n", (e, a, t) => { today = t; cb((int)e); }));
            Session.Ok(cb => NetManager.ReqScoreBattleReady(today.played, today.gem, false, (e, r) => cb((int)e)));
            NetData.ScoreBattleCount count = null;
            Session.Ok(cb => NetManager.ReqInQueryScoreBattleCnt((e, r) => { count = r; cb((int)e); }));
            Assert.Equal(2, count.remain_cnt);
            Session.Ok(cb => NetManager.ScoreBattleEnterRequest("h", (e, a, t) => cb((int)e)));
            Assert.Equal((int)NetManager.ErrorCode.ERROR_SCORE_BATTLE_NOT_AVAILABLE,
                Session.Call(cb => NetManager.ReqScoreBattleReady(today.played, today.gem, false, (e, r) => cb((int)e))));
        }
    }

    // The event row (episode 1, stage 1, n): energy 3, exp 80, den 200, drop da (Server.EstoryMedalDrop a win). Played to the end with the team's
    // round points at least the NPCs' wins (a 1:1 tie here, as the client counts it); an error now reaches
    // the begin path's callback (energy shortage).
    [Fact]
    public void EventStoryReadyAndDone()
    {
        using (var s = new Session("Eventer"))
        {
            NetData.EventStoryReady ready = null;
            Session.Ok(cb => NetManager.ReqEventStoryReadyStatus(1, 1, "n", "1", 0, 0, false, (e, r) => { ready = r; cb((int)e); }));
            Assert.NotEqual(ready.hero1, ready.hero2);
            NetData.EventStoryDone done = null;
            Session.Ok(cb => NetManager.ReqEventStoryFinish(ready.play_seq, "1", "y", 1, 0, 0, 0, 1, 0, (e, r) => { done = r; cb((int)e); }));
            Assert.Equal(80, done.after.exp);
            NetData.ObtainObj medal = done.reward.Single();
            Assert.Equal(new object[] { "medal", "da", Server.EstoryMedalDrop, Server.EstoryMedalDrop }, new object[] { medal.type, medal.id, medal.qty_days, NetManager.monetary.da });
            Assert.Equal(200, NetManager.monetary.dn);
            Assert.Equal(7, NetManager.energyStatus.energy);
            lock (s.Server.Sync) Assert.Equal("won", s.Me.plays.Single().state);
            NetData.EventStoryRecord record = null;
            Session.Ok(cb => NetManager.ReqEventStoryRecord(1, (e, r) => { record = r; cb((int)e); }));
            Assert.Equal(1, record.GetRecord(1, 1, "n").today_clear);

            lock (s.Server.Sync) s.Me.energy = 2;
            Assert.Equal((int)NetManager.ErrorCode.ERROR_STORYMODE_RESULT_SHORTAGE_ENERGY,
                Session.Call(cb => NetManager.ReqEventStoryReadyStatus(1, 1, "n", "1", 0, 0, false, (e, r) => cb((int)e))));

            // Helpers: friends, then the NPC helpers (named by the object texts); no other character.
            System.Collections.Generic.List<NetData.EstoryFriend> helpers = null;
            Session.Ok(cb => NetManager.ReqEventStoryFriendList((e, l, x) => { helpers = l; cb((int)e); }));
            Assert.Equal(new[] { "npc001", "npc002" }, helpers.Select(h => h.nickname));

            // The event store (server-only estoryStoreList): 1000 den for the 10 da the round's drop paid; too few da is refused.
            System.Collections.Generic.List<NetData.EventStoryStoreProduct> store = null;
            Session.Ok(cb => NetManager.ReqEventStoryStoreProduct(1, (e, l) => { store = l; cb((int)e); }));
            Session.Ok(cb => NetManager.ReqEventStoryStorePurchase(1, store[0].prod_id, e => cb((int)e)));
            Assert.Equal(new[] { 1200, 0 }, new[] { NetManager.monetary.dn, NetManager.monetary.da });
            Assert.Equal((int)NetManager.ErrorCode.ERROR_GOODS_SHORTAGE, Session.Call(cb => NetManager.ReqEventStoryStorePurchase(1, store[0].prod_id, e => cb((int)e))));
        }
    }
    // The event page opens a difficulty when every record of the one below is won (MainUIEventStory.SetMode): the
    // records list each stage of the data, so Elite stays shut until Normal is won, and Master until Elite is.
    [Fact]
    public void EventStoryEliteOpensAfterNormalAndMasterAfterElite()
    {
        using (var s = new Session("Climber"))
        {
            System.Func<string, bool> won = mode =>
            {
                NetData.EventStoryRecord record = null;
                Session.Ok(cb => NetManager.ReqEventStoryRecord(1, (e, r) => { record = r; cb((int)e); }));
                return record.GetRecordList(1, mode).All(r => r.win.Equals("y"));
            };
            foreach (string mode in new[] { "n", "e", "m" })
            {
                Assert.False(won(mode));
                NetData.EventStoryReady ready = null;
                Session.Ok(cb => NetManager.ReqEventStoryReadyStatus(1, 1, mode, "1", 0, 0, false, (e, r) => { ready = r; cb((int)e); }));
                Session.Ok(cb => NetManager.ReqEventStoryFinish(ready.play_seq, "1", "y", 1, 0, 0, 0, 1, 0, (e, r) => cb((int)e)));
                Assert.True(won(mode));
            }
        }
    }
    // Helpers hired for a round rest Server.EstoryHelperRestSec (the COOLDOWN tab lists them by estory_hire_sec); the
    // tab's reset (100 rubies a resting helper, the page's price) frees them; too few rubies, or no reset left today
    // (Server.EstoryResetsPerDay), are refused.
    [Fact]
    public void EventStoryHelpersRestAndAreResetForRubies()
    {
        using (var s = new Session("Hirer"))
        {
            Session.Ok(cb => NetManager.ReqEventStoryReadyStatus(1, 1, "n", "1", -1, -2, false, (e, r) => cb((int)e)));
            System.Collections.Generic.List<NetData.EstoryFriend> helpers = null;
            NetData.EventStoryCooldown resets = null;
            Session.Ok(cb => NetManager.ReqEventStoryFriendList((e, l, x) => { helpers = l; resets = x; cb((int)e); }));
            Assert.All(helpers, h => Assert.InRange(h.estory_hire_sec, Server.EstoryHelperRestSec - 5, Server.EstoryHelperRestSec));
            Assert.Equal(new[] { 0, Server.EstoryResetsPerDay }, new[] { resets.clear_hire_cnt, resets.max_clear_hire_cnt });

            lock (s.Server.Sync) s.Me.money["rb"] = 199;
            Assert.Equal((int)NetManager.ErrorCode.ERROR_STORYMODE_RESULT_SHORTAGE_RUBY_0, Session.Call(cb => NetManager.ReqEventStoryHelperCooldownReset(200, e => cb((int)e))));
            lock (s.Server.Sync) s.Me.money["rb"] = 200;
            Session.Ok(cb => NetManager.ReqEventStoryHelperCooldownReset(200, e => cb((int)e)));
            Assert.Equal(0, NetManager.monetary.rb);
            Session.Ok(cb => NetManager.ReqEventStoryFriendList((e, l, x) => { helpers = l; resets = x; cb((int)e); }));
            Assert.All(helpers, h => Assert.Equal(0, h.estory_hire_sec));
            Assert.Equal(1, resets.clear_hire_cnt);
            lock (s.Server.Sync) s.Me.estory_resets = Server.EstoryResetsPerDay;   // the day's resets spent
            Assert.Equal((int)NetManager.ErrorCode.ERROR_EVENTSTORY_16, Session.Call(cb => NetManager.ReqEventStoryHelperCooldownReset(0, e => cb((int)e))));
        }
    }
    // Clear tickets bought for rubies (the exchangeParamList ts row, TsDailyMax a day), then spent on a whole-episode
    // clear of the three-star stages; too few tickets are refused with the code the clear pop-up shows.
    [Fact]
    public void ClearTicketsBoughtAndSpentOnTheEpisode()
    {
        using (var s = new Session("Mina"))
        {
            lock (s.Server.Sync) { s.Me.money["rb"] = 10; s.Me.story_records.Add(new StoryRecord { episode = 1, stage = 1, mode = "n", rating = 3, day = System.DateTime.Now.Date }); }
            System.Collections.Generic.List<NetData.TS_Product> offer = null;
            Session.Ok(cb => NetManager.ReqTsPrice((e, l) => { offer = l; cb((int)e); }));
            Assert.Equal(new object[] { "ex_ts_1", 10, 0, Server.TsDailyMax }, new object[] { offer[0].prod_id, offer[0].price, offer[0].cnt, offer[0].max });
            Session.Ok(cb => NetManager.ReqExchangePayment(offer[0].prod_id, e => cb((int)e)));
            var runs = new System.Collections.Generic.List<GameLib.NetMsg.Request.ParamStageCnt> { new GameLib.NetMsg.Request.ParamStageCnt(1, 2) };
            Assert.Equal((int)NetManager.ErrorCode.ERROR_STORYMODE_FREEPASS_LACK_00, Session.Call(cb => NetManager.AllStoryImmediatlyClear(1, runs, "n", 2, 4, (e, r) => cb((int)e))));
            runs[0].cnt = 1;
            NetData.ImmediateAllGameResult clear = null;
            Session.Ok(cb => NetManager.AllStoryImmediatlyClear(1, runs, "n", 1, 2, (e, r) => { clear = r; cb((int)e); }));
            Assert.Equal(new[] { 60, 150, 0, 1 }, new[] { clear.base_reward.exp, clear.base_reward.den, NetManager.monetary.ts, NetManager.GetSenarioRecordList().Single().today_clear });
        }
    }

    // Story star rewards: the status counts the mode's stars against its next sr01 row; a row is taken
    // once, when the stars reach it.
    [Fact]
    public void StoryStarRewards()
    {
        using (var s = new Session("Mina"))
        {
            lock (s.Server.Sync)
            {
                s.Me.story_records.Add(new StoryRecord { episode = 1, stage = 1, mode = "n", rating = 3 });
                s.Me.story_records.Add(new StoryRecord { episode = 1, stage = 2, mode = "n", rating = 1 });
            }
            Session.Ok(cb => NetManager.StoryClearStarStatusRefresh(e => cb((int)e)));
            NetData.AchieveSenarioClear n = NetManager.invenStarClear.Single(q => q.mode == "n");
            Assert.Equal(new object[] { 3L, 4L, "y", "n" }, new object[] { n.to_rating, n.user_rating, n.success, n.complete });
            Assert.Equal(NetManager.ErrorCode.ERROR_STORYMODE_GETSTAR_LACK, (NetManager.ErrorCode)Session.Call(cb => NetManager.StoryClearStarRewardObtain("n", 6, (e, o) => cb((int)e))));
            Session.Ok(cb => NetManager.StoryClearStarRewardObtain("n", 3, (e, o) => cb((int)e)));
            Assert.Equal(6, NetManager.invenStarClear.Single(q => q.mode == "n").to_rating);
            Assert.Equal(NetManager.ErrorCode.ERROR_STORYMODE_ALREADY_GET, (NetManager.ErrorCode)Session.Call(cb => NetManager.StoryClearStarRewardObtain("n", 3, (e, o) => cb((int)e))));
            lock (s.Server.Sync) Assert.Equal(100, s.Server.Money(s.Me, "dn"));
        }
    }
}
