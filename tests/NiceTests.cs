/*
 * Walks the nice feature end to end against a running server session. It covers a nice and its
 * cooldown, the monthly season list and top five, a season's ranking, today's fan list and paid
 * fan service. Server state is edited only while holding s.Server.Sync.
 */
using System.Collections.Generic;
using System.Linq;
using GameLib;
using GameServer;
using Xunit;

public class NiceTests
{
    [Fact]
    public void LikeRankAndServeFans()
    {
        using (var s = new Session("Mina"))
        {
            Account other = s.SignUp("Other");
            Session.Ok(cb => NetManager.NiceToUser(s.Me.seq, e => cb((int)e)));
            // A second nice to the same account straight after the first is refused with the
            // cooldown code.
            Assert.Equal(NetManager.ErrorCode.ERROR_FRIEND_COOLTIME, (NetManager.ErrorCode)Session.Call(cb => NetManager.NiceToUser(s.Me.seq, e => cb((int)e))));

            FriendTests.As(s.Me);
            // Season keys are year-and-month strings. Other gets seven nices in last month's
            // season, so the season list holds last month and then this month.
            string last = s.Server.Now.AddMonths(-1).ToString("yyyyMM"), now = s.Server.Now.ToString("yyyyMM");
            lock (s.Server.Sync) other.nice_past[last] = 7;
            List<string> seasons = null;
            Session.Ok(cb => NetManager.InQueryRankNiceSeason((e, l) => { seasons = l; cb((int)e); }));
            Assert.Equal(new[] { last, now }, seasons);
            NetData.InQueryNiceTop5 top = null;
            Session.Ok(cb => NetManager.InQueryRankNiceTop5(now, (e, t) => { top = t; cb((int)e); }));
            // This month holds only the single nice sent above, which the fan list below credits
            // to Other.
            Assert.Equal(1, top.top5.Single().nice);
            Session.Ok(cb => NetManager.InQueryRankNiceTop5(last, (e, t) => { top = t; cb((int)e); }));
            Assert.Equal(last + ":7", top.season + ":" + top.top5.Single().nice);
            NetData.InQueryNiceRanking list = null;
            Session.Ok(cb => NetManager.InQueryNiceRanking(1, last, (e, r) => { list = r; cb((int)e); }));
            Assert.Equal(new[] { "Other:7" }, list.ranking.Select(r => r.nickname + ":" + r.nice));
            NetData.InQueryNiceFans fans = null;
            Session.Ok(cb => NetManager.InQueryTodayMyFan(1, (e, f) => { fans = f; cb((int)e); }));
            Assert.Equal("Other", fans.my_fans.Single().nickname);

            // With no dn the fan service fails on goods shortage. Once the balance is set to
            // exactly FanServiceCost, the service succeeds and leaves 0.
            Assert.Equal(NetManager.ErrorCode.ERROR_VOTE_SERVICE_GOODSSHORTAGE, (NetManager.ErrorCode)Session.Call(cb => NetManager.ReqSendFanService(other.seq, e => cb((int)e))));
            lock (s.Server.Sync) s.Me.money["dn"] = Server.FanServiceCost;
            Session.Ok(cb => NetManager.ReqSendFanService(other.seq, e => cb((int)e)));
            Assert.Equal(0, NetManager.monetary.dn);
            Assert.Equal(NetManager.ErrorCode.ERROR_VOTE_ALLSERVICE_NOT_USER, (NetManager.ErrorCode)Session.Call(cb => NetManager.ReqSendFanServiceALL((e, dn, l) => cb((int)e))));
            // The cost Mina paid shows up on Other's balance.
            lock (s.Server.Sync) Assert.Equal(Server.FanServiceCost, s.Server.Money(other, "dn"));
        }
    }
}
