using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using GameLib;
using GameServer;
using Xunit;

public class CoupleTests
{
    /// <summary>What the server does on a UDP qCouple from `from` (as sent by the chat handler's Request_Couple).</summary>
    static void AskCouple(Session s, Account from, Account to)
    {
        var m = new UdpMsg(BitConverter.GetBytes(to.seq)) { Cmd = "qCouple", Peer = new Peer { Acc = from, EndPoint = new IPEndPoint(IPAddress.Loopback, 9) } };
        lock (s.Server.Sync) s.Server.UdpCommands["qCouple"](m);
    }

    [Fact]
    public void RequestAcceptAndBreak()
    {
        using (var s = new Session("Mina"))
        {
            Account other = s.SignUp("Other", "m");
            lock (s.Server.Sync) s.Me.lvl = other.lvl = Server.CoupleLevel;
            AskCouple(s, other, s.Me);
            AskCouple(s, other, s.Me);
            FriendTests.As(s.Me);

            List<NetData.Friend> asking = null;
            Session.Ok(cb => NetManager.InQueryRecCoupleMe(1, (e, list) => { asking = list; cb((int)e); }));
            Assert.Equal("Other", asking.Single().nickname);
            Session.Ok(cb => NetManager.RequestAcceptCouple(other.seq, e => cb((int)e)));
            lock (s.Server.Sync) Assert.Equal(s.Me.seq, other.couple_seq);
            FriendTests.As(s.Me);
            Assert.Equal(other.seq, NetManager.user.couple_seq);
            List<NetData.CoupleInQuery> info = null;
            Session.Ok(cb => NetManager.CoupleOnEnterRequest(other.seq, false, (e, i) => { info = i; cb((int)e); }));
            Assert.True(info.Single().IsCouple);
            Assert.Equal("Other", NetManager.coupleUser.nickname);

            Session.Ok(cb => NetManager.CoupleBreak(e => cb((int)e)));
            Assert.Equal(0, NetManager.user.couple_seq);
            lock (s.Server.Sync) Assert.Equal(0, other.couple_seq);
            Assert.Equal(NetManager.ErrorCode.ERROR_COUPLE_NOT_ALEADY3, (NetManager.ErrorCode)Session.Call(cb => NetManager.CoupleBreak(e => cb((int)e))));
        }
    }

    [Fact]
    public void RequestRules()
    {
        using (var s = new Session("Mina"))
        {
            Account other = s.SignUp("Other", "m");
            AskCouple(s, other, s.Me);
            lock (s.Server.Sync) Assert.Empty(s.Me.couple_reqs);
            Assert.Equal(NetManager.ErrorCode.ERROR_COUPLE_APPLICATION_02, (NetManager.ErrorCode)Session.Call(cb => NetManager.RequestAcceptCouple(s.Me.seq, e => cb((int)e))));
        }
    }

    [Fact]
    public void RingBuyWearAndRules()
    {
        using (var s = new Session("Mina"))
        {
            Account other = s.SignUp("Other", "m");
            Assert.Equal(NetManager.ErrorCode.ERROR_COUPLERING_NOT_ALEADY_01, (NetManager.ErrorCode)Session.Call(cb => NetManager.ReqPurchaseCoupleRing("ring_g01", "grade", e => cb((int)e))));
            lock (s.Server.Sync) { other.couple_seq = s.Me.seq; s.Me.couple_seq = other.seq; other.money["rb"] = 100; }
            Assert.Equal(NetManager.ErrorCode.ERROR_COUPLERING_GRADE_LACK, (NetManager.ErrorCode)Session.Call(cb => NetManager.ReqPurchaseCoupleRing("ring_g02", "grade", e => cb((int)e))));
            Session.Ok(cb => NetManager.ReqPurchaseCoupleRing("ring_g01", "grade", e => cb((int)e)));
            Assert.Equal(0, NetManager.monetary.rb);
            Session.Ok(cb => NetManager.ReqEquipCoupleRing("ring_g01", "grade", e => cb((int)e)));
            List<NetData.CoupleRing> rings = null;
            List<NetData.CoupleInQuery> info = null;
            Session.Ok(cb => NetManager.ReqInqueryCoupleRingList(0, (e, r, i) => { rings = r; info = i; cb((int)e); }));
            Assert.Equal("ring_g01", rings.Single().ring_id);
            Assert.Equal("ring_g01", info.Single().ring_id);
            Session.Ok(cb => NetManager.ReqUnequipCoupleRing(e => cb((int)e)));
            Assert.Equal(NetManager.ErrorCode.ERROR_COUPLERING_NONEXISTENT_03, (NetManager.ErrorCode)Session.Call(cb => NetManager.ReqUnequipCoupleRing(e => cb((int)e))));
            lock (s.Server.Sync) Assert.Equal("", other.ring_id);
        }
    }

    [Fact]
    public void KissOncePerDayAndMotto()
    {
        using (var s = new Session("Mina"))
        {
            Account other = s.SignUp("Other", "m");
            lock (s.Server.Sync) { other.couple_seq = s.Me.seq; s.Me.couple_seq = other.seq; }
            Session.Ok(cb => NetManager.CoupleSendKiss(e => cb((int)e)));
            Assert.Equal(NetManager.ErrorCode.ERROR_COUPLE_ALEADY_KISS, (NetManager.ErrorCode)Session.Call(cb => NetManager.CoupleSendKiss(e => cb((int)e))));
            Session.Ok(cb => NetManager.UpdateMentCouple("Together", e => cb((int)e)));
            FriendTests.As(s.Me);
            List<NetData.CoupleInQuery> info = null;
            Session.Ok(cb => NetManager.CoupleInformation(0, (e, i) => { info = i; cb((int)e); }));
            Assert.Equal(1, info[0].kisspt);
            Assert.True(info[0].IsRecivedKiss);
            Assert.Equal("Together", info[0].couple_ment);
        }
    }
}
