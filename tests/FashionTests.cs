/*
 * Runs the fashion audition end to end through NetManager requests, switching the signed-in client
 * between characters on one Session's server. Enter gives an account the ww0001 costume and joins
 * the audition with it. The tests then open the audition tab, vote on a pair, read the rankings
 * and claim a vote reward. Each test checks both the client's answers and the server's account
 * state, which it reads or changes only under s.Server.Sync.
 */
using System.Collections.Generic;
using System.Linq;
using GameLib;
using GameServer;
using Xunit;

public class FashionTests
{
    /// <summary>
    /// Signs in as the account and joins with ww0001. The client stays signed in as that account
    /// afterwards, so callers switch back with FriendTests.As.
    /// </summary>
    static void Enter(Account a, Session s)
    {
        // The costume must be granted first: joining with an unowned ww0001 fails with
        // ERROR_FASHIONISTA_COSTUME_EXPIRATION, as EnterTheAudition checks.
        lock (s.Server.Sync) a.costumes["ww0001"] = Server.Infinity;
        FriendTests.As(a);
        Session.Ok(cb => NetManager.ReqJoinFashionistas(new[] { "ww0001" }, e => cb((int)e)));
    }

    [Fact]
    public void EnterTheAudition()
    {
        using (var s = new Session("Mina"))
        {
            // An empty costume list is refused with its own code, before ownership comes into it.
            Assert.Equal(NetManager.ErrorCode.ERROR_FASHIONISTA_JOIN_LACK_00, (NetManager.ErrorCode)Session.Call(cb => NetManager.ReqJoinFashionistas(new string[0], e => cb((int)e))));
            Assert.Equal(NetManager.ErrorCode.ERROR_FASHIONISTA_COSTUME_EXPIRATION, (NetManager.ErrorCode)Session.Call(cb => NetManager.ReqJoinFashionistas(new[] { "ww0001" }, e => cb((int)e))));
            Enter(s.Me, s);
            NetData.FashionInfo info = null;
            NetData.FashionRanker ranker = null;
            List<NetData.User> mine = null;
            // After joining, opening the tab reports enter_yn "y" and ranks the player. It also
            // clears the fashion_enter new-mark counter.
            Session.Ok(cb => NetManager.FashionEnterRequest("m", 0, true, (e, i, r, u) => { info = i; ranker = r; mine = u; cb((int)e); }));
            Assert.Equal("y", info.enter_yn);
            Assert.False(ranker.IsEmptyRankerInfo(s.Me.seq));
            Assert.Equal(s.Me.seq, mine.Single().user_seq);
            Assert.Equal(0, NetManager.checkNew.fashion_enter);
            // The server keeps the costume ids used to join on the account.
            lock (s.Server.Sync) Assert.Equal(new[] { "ww0001" }, s.Me.fashion_costumes);
        }
    }

    // Tab m's empty view (ElementFashionAudition.UpdateGrid) shows to a player missing from the list while
    // another has entered: its text says the player has not entered, not that no one has.
    [Fact]
    public void NotEnteredWhileAnotherHas()
    {
        using (var s = new Session("Mina"))
        using (Tables.Load())
        {
            // SignUp leaves the client acting as Ann, so Enter joins her. As then switches back to
            // Mina, who has not joined.
            Enter(s.SignUp("Ann"), s);
            FriendTests.As(s.Me);
            NetData.FashionRanker ranker = null;
            Session.Ok(cb => NetManager.FashionEnterRequest("m", 0, false, (e, i, r, u) => { ranker = r; cb((int)e); }));
            Assert.Equal("Ann", ranker.list.Single().nickname);
            Assert.True(ranker.IsEmptyRankerInfo(s.Me.seq));
            Assert.Equal("You have not entered this audition yet.", NetTable.GetUITxt("fashionista_audition_notjoin"));
        }
    }

    [Fact]
    public void VoteOnAPair()
    {
        using (var s = new Session("Mina"))
        {
            Account a = s.SignUp("Ann"), b = s.SignUp("Bea");
            Enter(a, s);
            // With Ann as the only entrant there is no pair to show, so vote info fails with
            // ERROR_FASHIONISTA_NOT_FIND. Once Bea enters, the same request answers.
            Assert.Equal(NetManager.ErrorCode.ERROR_FASHIONISTA_NOT_FIND, (NetManager.ErrorCode)Session.Call(cb => NetManager.ReqInqueryFashionVoteInfo(true, (e, v, f, t) => cb((int)e))));
            Enter(b, s);
            FriendTests.As(s.Me);
            NetData.FashionVoteInfo info = null;
            List<NetData.User> first = null, second = null;
            Session.Ok(cb => NetManager.ReqInqueryFashionVoteInfo(true, (e, v, f, t) => { info = v; first = f; second = t; cb((int)e); }));
            Assert.Equal(Server.FashionVoteMax, info.remain_cnt);
            int win = 0;
            // Voting for the first of the pair over the second returns win 1, which matches the
            // single vote recorded on the first user's account below.
            Session.Ok(cb => NetManager.ReqVoteFashionUser(first[0].user_seq, second[0].user_seq, (e, w, l) => { win = w; cb((int)e); }));
            Assert.Equal(1, win);
            // One player cannot vote on the same pair twice.
            Assert.Equal(NetManager.ErrorCode.ERROR_FASHIONISTA_VOTE_01, (NetManager.ErrorCode)Session.Call(cb => NetManager.ReqVoteFashionUser(first[0].user_seq, second[0].user_seq, (e, w, l) => cb((int)e))));
            lock (s.Server.Sync)
            {
                // Each vote takes one from the voter's remaining count, which starts at
                // FashionVoteMax.
                Assert.Equal(Server.FashionVoteMax - 1, s.Me.fashion_vote_cnt);
                Assert.Equal(1, s.Server.FindBySeq(first[0].user_seq).fashion_votes);
            }
        }
    }

    [Fact]
    public void RankingsAndVoteReward()
    {
        using (var s = new Session("Mina"))
        {
            Account a = s.SignUp("Ann");
            Enter(a, s);
            // Votes set straight on Ann's account show up as her fashion score in the ranking.
            lock (s.Server.Sync) a.fashion_votes = 3;
            FriendTests.As(s.Me);
            NetData.Fashionistas best = null;
            Session.Ok(cb => NetManager.ReqInqueryFashionistas(-1, (e, f) => { best = f; cb((int)e); }));
            Assert.Equal(3, best.rank_info.Single().fashion);
            List<string> pieces = null;
            // The list holds ww0001 alone, the costume Ann joined with.
            Session.Ok(cb => NetManager.ReqInqueryItItem((e, l) => { pieces = l; cb((int)e); }));
            Assert.Equal("ww0001", pieces.Single());

            // While fashion_cast is below 10, claiming the 10 reward is refused with
            // ERROR_FASHIONISTA_VOTE_REWARD_NUM.
            Assert.Equal(NetManager.ErrorCode.ERROR_FASHIONISTA_VOTE_REWARD_NUM, (NetManager.ErrorCode)Session.Call(cb => NetManager.ReqGetFashionReward(10, (e, n) => cb((int)e))));
            // Ten cast votes, none left and a joined costume make up the state in which the reward
            // is reached.
            lock (s.Server.Sync) { s.Me.fashion_cast = 10; s.Me.fashion_vote_cnt = 0; s.Me.fashion_costumes.Add("ww0001"); }
            NetData.FashionInfo info = null;
            Session.Ok(cb => NetManager.FashionEnterRequest("m", 0, true, (e, i, r, u) => { info = i; cb((int)e); }));
            Assert.Equal("y", info.vote_yn);   // with no votes left, the vote pop-up opens for a reward reached
            int next = 0;
            // Claiming the 10 reward returns 30 as the next step to reach.
            Session.Ok(cb => NetManager.ReqGetFashionReward(10, (e, n) => { next = n; cb((int)e); }));
            Assert.Equal(30, next);
            Session.Ok(cb => NetManager.FashionEnterRequest("m", 0, true, (e, i, r, u) => { info = i; cb((int)e); }));
            Assert.Equal("s", info.vote_yn);   // none left and no reward reached: already voted
            // The reward's dn shows both on the server account and in the client's monetary copy.
            lock (s.Server.Sync) Assert.Equal(100, s.Server.Money(s.Me, "dn"));
            Assert.Equal(100, NetManager.monetary.dn);
        }
    }
}
