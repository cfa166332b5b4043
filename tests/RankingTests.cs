/*
 * Checks the ranking views that NetManager fetches from a live server session. It covers the
 * season's top rankers, the full and friends-only rankings with the player's own place, and the
 * one-time rank reward. It also checks the level ordering, the story points from a won stage and
 * the loading-screen winners. Each test sets experience, rank points or couple links on the
 * accounts under s.Server.Sync before querying.
 */
using System.Collections.Generic;
using System.Linq;
using GameLib;
using GameServer;
using Xunit;

public class RankingTests
{
    [Fact]
    public void TopRankersListAndMyRank()
    {
        using (var s = new Session("Mina"))
        {
            Account other = s.SignUp("Other");
            // Other's 100 experience beats Mina's 50, so Other tops the exp ranking.
            lock (s.Server.Sync) { s.Me.exp = 50; other.exp = 100; }
            FriendTests.As(s.Me);
            // Mina founds a family, whose experience is then set to 10.
            FamilyTests.Found(s, s.Me, "Stars", "n");
            lock (s.Server.Sync) s.Server.FamilyOf(s.Me).exp = 10;
            NetData.InQueryRankingInfo season = null;
            // The third callback argument is the season view; the other two are not checked here.
            Session.Ok(cb => NetManager.InQueryTopRanker((e, w, se, h) => { season = se; cb((int)e); }));
            Assert.Equal("Other", season.top_rankers.Single(t => t.rank_type == "exp").ranker_info.Single().nickname);
            Assert.Equal(new[] { "sp", "bp", "exp", "cp" }, season.top_rankers.Select(t => t.rank_type));   // the page's four places
            Assert.Matches(@"^\d{4}_[1-6]$", season.curr_season);   // year_index of the two-month season (PopMyRank)

            NetData.InQueryRank all = null, friends = null;
            NetData.InQueryOwnRank own = null;
            // Passing true for the own-rank flag also fires the second callback, which reports
            // Mina's place in the week's exp ranking.
            Session.Ok(cb => NetManager.InQueryRank(UIHelper.RankSeason.week, UIHelper.RankType.exp, true, 1, (e, r, cp, fp) => { all = r; cb((int)e); }, true, (e, o) => own = o));
            Assert.Equal(new[] { "Other", "Mina" }, all.ranking.Select(r => r.nickname));
            Assert.Equal(2, own.GetMyRank("exp").week.rank);
            // With false in place of true, the ranking covers friends only; Mina has none, so she
            // is alone in it.
            Session.Ok(cb => NetManager.InQueryRank(UIHelper.RankSeason.week, UIHelper.RankType.exp, false, 1, (e, r, cp, fp) => { friends = r; cb((int)e); }));
            Assert.Equal("Mina", friends.ranking.Single().nickname);
        }
    }

    [Fact]
    public void RewardOncePerTermForRankedPlaces()
    {
        using (var s = new Session("Mina"))
        {
            NetData.InQueryOwnRewardRank got = null;
            // Mina is the only account, so she ranks first in exp, and the reward pays 1000 dn.
            Session.Ok(cb => NetManager.ObtainRankReward(UIHelper.RankSeason.all, UIHelper.RankType.exp, (e, r) => { got = r; cb((int)e); }));
            Assert.Equal("1", got.rank);
            lock (s.Server.Sync) Assert.Equal(1000, s.Server.Money(s.Me, "dn"));
            Assert.Equal(1000, NetManager.monetary.dn);
            // A second claim is refused as already taken, even though it names the week term.
            Assert.Equal(NetManager.ErrorCode.ERROR_RANK_ALREAD_GET, (NetManager.ErrorCode)Session.Call(cb => NetManager.ObtainRankReward(UIHelper.RankSeason.week, UIHelper.RankType.exp, (e, r) => cb((int)e))));
            // sp has no score at all, so this claim fails with ERROR_RANK_NOT_SCORE.
            Assert.Equal(NetManager.ErrorCode.ERROR_RANK_NOT_SCORE, (NetManager.ErrorCode)Session.Call(cb => NetManager.ObtainRankReward(UIHelper.RankSeason.week, UIHelper.RankType.sp, (e, r) => cb((int)e))));
        }
    }

    // The level ranking goes by level, then by the experience inside it (the rows' points).
    [Fact]
    public void LevelRankingGoesByLevelFirst()
    {
        using (var s = new Session("Mina"))
        {
            Account other = s.SignUp("Rin");
            // Mina, at level 2 with 20 experience, is placed above Rin with 60, whose level is
            // left unchanged.
            lock (s.Server.Sync) { s.Me.lvl = 2; s.Me.exp = 20; other.exp = 60; }
            NetData.InQueryRank all = null;
            Session.Ok(cb => NetManager.InQueryRank(UIHelper.RankSeason.week, UIHelper.RankType.exp, true, 1, (e, r, cp, fp) => { all = r; cb((int)e); }));
            Assert.Equal(new[] { "Mina", "Rin" }, all.ranking.Select(r => r.nickname));
            Assert.Equal(new[] { 20, 60 }, all.ranking.Select(r => r.pt));
        }
    }

    // Story points are the scores of won story stages, ranked in each term.
    [Fact]
    public void StoryWinAddsStoryPoints()
    {
        using (var s = new Session("Mina"))
        {
            // A won story stage scoring 9000 adds 9000 story points to the week's ranking and to
            // the season's own rank.
            StageTests.Finish(StageTests.BeginOk(), 9000, false);
            NetData.InQueryRank week = null;
            NetData.InQueryOwnRank own = null;
            Session.Ok(cb => NetManager.InQueryRank(UIHelper.RankSeason.week, UIHelper.RankType.sp, true, 1, (e, r, cp, fp) => { week = r; cb((int)e); }, true, (e, o) => own = o));
            Assert.Equal(9000, week.ranking.Single().pt);
            Assert.Equal(9000, own.GetMyRank("sp").season.pt);
        }
    }

    // The loading screens' winners: the first of each ranking, the first couple as a pair.
    [Fact]
    public void WinnersAreTheFirstOfEachRanking()
    {
        using (var s = new Session("Mina"))
        {
            Account other = s.SignUp("Other", "m");
            // Other leads story points with 7 and Mina leads experience with 50. The two are
            // linked as a couple with 3 couple points, and nobody has battle points.
            lock (s.Server.Sync) { s.Me.exp = 50; other.rank_pt["sp"] = 7; s.Me.couple_seq = other.seq; other.couple_seq = s.Me.seq; s.Me.rank_pt["cp"] = 3; }
            FriendTests.As(s.Me);
            // The winners below are read after NewBadgeRefresh returns.
            Session.Ok(cb => NetManager.NewBadgeRefresh(e => cb((int)e)));
            Assert.Equal("Other", NetManager.GetSyncWinner("story", false).Single().nickname);
            Assert.Equal("Mina", NetManager.GetSyncWinner("level", false).Single().nickname);
            Assert.Empty(NetManager.GetSyncWinner("battle", false));
            // For the couple, the second argument is true and both partners come back, Mina first.
            Assert.Equal(new[] { "Mina", "Other" }, NetManager.GetSyncWinner("couple", true).Select(w => w.nickname));
            List<NetData.CoupleInQuery> info = null;
            Session.Ok(cb => NetManager.CoupleOnEnterRequest(other.seq, false, (e, i) => { info = i; cb((int)e); }));
            Assert.Equal(1, info.Single().couple_rank);   // the couple profile's place
        }
    }
}
