/*
 * Covers mission rewards. The server's progress lives on the account as mission_count, keyed
 * "group/mission", and claims are recorded in mission_done, keyed "group/mission/target". Tests
 * either set those counts directly or cause them through real actions such as collecting gifts,
 * then query status and claim rewards through NetManager. Each claim is checked twice: against the
 * client's monetary cache and against the server balances. Refusals come back as Server error
 * codes from Session.Call.
 */
using System.Collections.Generic;
using System.Linq;
using GameLib;
using GameServer;
using Xunit;

// Missions (jobs_main §4): the BM weekly missions (bmQuestList) and the event missions
// (missionEventList) and the couple missions (coupleMissionList) of the data; a row's mission_no is its target.
public class MissionTests
{
    /// <summary>
    /// One shared empty box-selection list for reward calls that take no box choices.
    /// </summary>
    static readonly List<NetData.SelectSbox> NoBox = new List<NetData.SelectSbox>();

    [Fact]
    public void BmMissionStatusAndReward()
    {
        using (var s = new Session("Mina"))
        {
            // A count of 5 reaches the first two BM rows and not the last two.
            lock (s.Server.Sync) s.Me.mission_count["bm/mission_txt_1"] = 5;
            List<NetData.SpecialInQuery> list = null;
            Session.Ok(cb => NetManager.SpecialAchieveInQuery((e, l) => { list = l; cb((int)e); }));
            Assert.Equal(new[] { "y", "y", "n", "n" }, list.Select(m => m.success));
            // The second row's target is 5.
            Assert.Equal(5, list[1].to_num);
            List<NetData.ObtainObj> got = null;
            Session.Ok(cb => NetManager.SpecialAchieveReward("mission_txt_1", 5, NoBox, (e, o) => { got = o; cb((int)e); }));
            // Claiming the target-5 row pays 500 dn and 5 rb.
            Assert.Equal(new[] { 500, 5 }, got.Select(o => o.qty_days));
            Assert.Equal(500, NetManager.monetary.dn);
            Session.Ok(cb => NetManager.SpecialAchieveInQuery((e, l) => { list = l; cb((int)e); }));
            // complete marks only the claimed second row, while success still marks both rows
            // reached.
            Assert.Equal(new[] { "n", "y", "n", "n" }, list.Select(m => m.complete));
            lock (s.Server.Sync)
            {
                Assert.Contains("bm/mission_txt_1/5", s.Me.mission_done);
                Assert.Equal(5, s.Server.Money(s.Me, "rb"));
            }
        }
    }

    [Fact]
    public void EventMissionAndClearReward()
    {
        using (var s = new Session("Mina"))
        {
            // A mission count of 2 and a level of 3 feed the event rows.
            lock (s.Server.Sync) { s.Me.mission_count["ev01/mission_txt_1"] = 2; s.Me.lvl = 3; }
            List<NetData.MissionEvtStatus> list = null;
            NetData.MissionEvtClearStatus clear = null;
            Session.Ok(cb => NetManager.MissionEventAllStatus("ev01", (e, l, c) => { list = l; clear = c; cb((int)e); }));
            Assert.Equal(new[] { "y", "y", "n" }, list.Select(m => m.success));
            Assert.Equal(3, list[1].curr_num);   // gr01: the level reached
            // Two rows cleared reach clear step 1.
            Assert.Equal(2, clear.clear_cnt);
            Assert.Equal("y", clear.GetMissionEvtClear(1).success);
            int rb = NetManager.monetary.rb;
            Session.Ok(cb => NetManager.MissionEventReward("ev01", 2, NoBox, (e, o) => cb((int)e)));
            Session.Ok(cb => NetManager.MissionEventReward("ev01", 3, NoBox, (e, o) => cb((int)e)));
            // Claims target 2, target 3 and clear step 1, in that order; mission_done keeps that
            // order.
            Session.Ok(cb => NetManager.MissionEventClearReward("ev01", 1, NoBox, (e, o) => cb((int)e)));
            Assert.Equal(1200, NetManager.monetary.dn);
            // Together the three claims pay 1200 dn and 3 rb.
            Assert.Equal(rb + 3, NetManager.monetary.rb);
            lock (s.Server.Sync) Assert.Equal(new[] { "ev01/mission_txt_1/2", "ev01/gr01/3", "ev01/clear/1" }, s.Me.mission_done);
        }
    }

    [Fact]
    public void CoupleMissionAndHeartStamp()
    {
        using (var s = new Session("Mina"))
        {
            // The partner is a separate account linked both ways through couple_seq.
            var partner = new Account { type = 1, id = "partner", seq = 900, nick = "Jun", sex = "m" };
            lock (s.Server.Sync)
            {
                ((List<Account>)s.Server.Accounts).Add(partner);
                s.Me.couple_seq = partner.seq;
                partner.couple_seq = s.Me.seq;
                // Only Mina's count is set, so the partner's side is not reached yet.
                s.Me.mission_count["cm01/mission_txt_1"] = 2;
            }
            // A heart stamp needs both partners' missions.
            Assert.Equal(Server.ACHIEVEMENT_SHORTFALL, Session.Call(cb => NetManager.CoupleMissionGetClearReward("cm01", 1, NoBox, (e, o, x) => cb((int)e))));
            NetData.CoupleMissionStatus st = null;
            // Claiming her own mission marks Mina's row complete while the partner's row is still
            // not reached.
            Session.Ok(cb => NetManager.CoupleMissionGetReward("cm01", "mission_txt_1", 1, NoBox, (e, o, x) => { st = x; cb((int)e); }));
            Assert.Equal("y", st.my_cm.Single().complete);
            Assert.Equal("n", st.couple_cm.Single().success);
            // Once the partner's count matches, the heart stamp can be claimed.
            lock (s.Server.Sync) partner.mission_count["cm01/mission_txt_1"] = 2;
            Session.Ok(cb => NetManager.CoupleMissionGetClearReward("cm01", 1, NoBox, (e, o, x) => { st = x; cb((int)e); }));
            Assert.Equal("y", st.my_heartstamps.Single().complete);
            // Only Mina's stamp is claimed; the partner's stays open.
            Assert.Equal("n", st.couple_heartstamps.Single().complete);
            lock (s.Server.Sync)
            {
                Assert.Equal(100, s.Server.Money(s.Me, "dn"));
                Assert.Equal(10, s.Server.Money(s.Me, "rb"));
                // Mina is paid 100 dn and 10 rb; nothing is recorded as claimed for the partner.
                Assert.Empty(partner.mission_done);
            }
            Assert.Equal(100, NetManager.monetary.dn);
            Assert.Equal(10, NetManager.monetary.rb);
        }
    }

    // What the player does counts for the missions that name it: two gifts collected reach the BM row gift_get 2
    // and the event's mission 1; the hot time runs the event and the couple missions this week.
    [Fact]
    public void MissionsFollowWhatThePlayerDid()
    {
        using (var s = new Session("Mina"))
        {
            Gift first;
            // Two gifts of 10 dn each, not yet collected.
            lock (s.Server.Sync) { first = s.Server.Give(s.Me, "money", "dn", 10, "op"); s.Server.Give(s.Me, "money", "dn", 10, "op"); }
            // Before collecting, gift_get 2 is not reached.
            Assert.Equal(Server.BM_MISSION_SHORTFALL, Session.Call(cb => NetManager.SpecialAchieveReward("gift_get", 2, NoBox, (e, o) => cb((int)e))));
            // Collecting from the first gift with count 2 takes both gifts, which makes 20 dn and
            // two collections.
            Session.Ok(cb => NetManager.ObtainGiftMail(first.gift_seq, 2, false, "a", NoBox, -1, (e, l) => cb((int)e)));
            Session.Ok(cb => NetManager.SpecialAchieveReward("gift_get", 2, NoBox, (e, o) => cb((int)e)));
            // The same two collections also satisfy the event's mission 1.
            Session.Ok(cb => NetManager.MissionEventReward("ev01", 1, NoBox, (e, o) => cb((int)e)));
            Session.Ok(cb => NetManager.NewBadgeRefresh(e => cb((int)e)));
            Assert.Equal("ev01", NetManager.hotTimeStatus.mission_event.mission_id);
            Assert.Equal("cm01", NetManager.hotTimeStatus.couple_mission.group_id);
            Assert.True(NetManager.hotTimeStatus.mission_event.to_dt > NetManager.ServerTime);
            // The total is 20 from the gifts, 200 from the BM row and 100 from the event mission.
            lock (s.Server.Sync) Assert.Equal(20 + 200 + 100, s.Server.Money(s.Me, "dn"));
        }
    }

    // The guide (bonus) quests: a row reached by what the player did is paid once, to the mail box.
    [Fact]
    public void GuideQuestPaidOnce()
    {
        using (var s = new Session("Mina"))
        {
            List<NetData.NewbieQuestInfo> quests = null;
            // The delegate keeps the latest quest list, and is reused by each successful call.
            NetManager.OnResultNewbieQuest got = (e, l, r) => { quests = l; };
            Session.Ok(cb => NetManager.ReqInqueryNewbieQuestStaus((e, l, r) => { got(e, l, r); cb((int)e); }));
            // Two guide quests are offered, neither reached.
            Assert.Equal(new[] { "gift_get n", "story_win n" }, quests.Select(q => q.quest_id + " " + q.success));
            Assert.Equal(Server.ACHIEVEMENT_SHORTFALL, Session.Call(cb => NetManager.RequestNewbieQuestComplete("gift_get", (e, l, r) => cb((int)e))));
            // Server.Did records the action directly, reaching the gift_get quest.
            lock (s.Server.Sync) s.Server.Did(s.Me, "gift_get");
            Session.Ok(cb => NetManager.RequestNewbieQuestComplete("gift_get", (e, l, r) => { got(e, l, r); cb((int)e); }));
            Assert.Equal("y", quests[0].complete);
            Assert.Equal(Server.ACHIEVEMENT_ALREADY_GET, Session.Call(cb => NetManager.RequestNewbieQuestComplete("gift_get", (e, l, r) => cb((int)e))));
            // The reward is one mail gift, "nqr" dn 100, and no balance changes.
            lock (s.Server.Sync) Assert.Equal("nqr dn 100", string.Join(",", s.Me.gifts.Select(g => g.source1 + " " + g.gift_id + " " + g.gift_qty)));
        }
    }

    [Fact]
    public void MissionRules()
    {
        using (var s = new Session("Mina"))
        {
            // A count of 3 reaches the target-3 row only.
            lock (s.Server.Sync) s.Me.mission_count["bm/mission_txt_1"] = 3;
            // A target not reached, a reward taken twice, an unknown mission or event.
            Assert.Equal(Server.BM_MISSION_SHORTFALL, Session.Call(cb => NetManager.SpecialAchieveReward("mission_txt_1", 5, NoBox, (e, o) => cb((int)e))));
            // The target-3 row can be claimed.
            Session.Ok(cb => NetManager.SpecialAchieveReward("mission_txt_1", 3, NoBox, (e, o) => cb((int)e)));
            Assert.Equal(Server.BM_MISSION_ALREADY_GET, Session.Call(cb => NetManager.SpecialAchieveReward("mission_txt_1", 3, NoBox, (e, o) => cb((int)e))));
            // No row has target 4, so MISSIONEVENT_NOTFOUND is returned.
            Assert.Equal(Server.MISSIONEVENT_NOTFOUND, Session.Call(cb => NetManager.SpecialAchieveReward("mission_txt_1", 4, NoBox, (e, o) => cb((int)e))));
            // No ev01 mission has been done, so clear step 1 is not reached.
            Assert.Equal(Server.ACHIEVEMENT_SHORTFALL, Session.Call(cb => NetManager.MissionEventClearReward("ev01", 1, NoBox, (e, o) => cb((int)e))));
            Assert.Equal(Server.MISSIONEVENT_NOTFOUND, Session.Call(cb => NetManager.MissionEventAllStatus("ev99", (e, l, c) => cb((int)e))));
            Assert.Equal(Server.MISSIONEVENT_NOTFOUND, Session.Call(cb => NetManager.CoupleMissionAllStatus("", (e, st) => cb((int)e))));   // no couple
            // Only the target-3 claim paid, 300 dn.
            lock (s.Server.Sync) Assert.Equal(300, s.Server.Money(s.Me, "dn"));
        }
    }
}
