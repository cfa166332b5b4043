using System.Collections.Generic;
using System.Linq;
using GameLib;
using GameServer;
using Xunit;

public class FamilyTests
{
    static void Found(Session s, Account a, string name, string confirm)
    {
        lock (s.Server.Sync) a.money["dn"] = Server.FamCreateFee;
        Session.Ok(cb => NetManager.ReqCreateFAM(name, confirm, new[] { 2 }, e => cb((int)e)));
    }

    [Fact]
    public void FoundFindJoinAndMembers()
    {
        using (var s = new Session("Mina"))
        {
            Found(s, s.Me, "Stars", "n");
            Assert.True(NetManager.user.fam_seq > 0);
            Assert.Equal(0, NetManager.monetary.dn);

            s.SignUp("Other");
            List<NetData.Fam> found = null;
            Session.Ok(cb => NetManager.ReqRecommandFAM(new[] { 2 }, "sta", (e, list) => { found = list; cb((int)e); }));
            string joined = null;
            Session.Ok(cb => NetManager.ReqSendJoinFam(found.Single().fam_seq, (e, r) => { joined = r; cb((int)e); }));
            Assert.Equal("y", joined);

            List<NetData.FamInfo> info = null;
            List<NetData.Friend> members = null;
            Session.Ok(cb => NetManager.ReqFAM_MemberWithInfo(-1, true, (e, i, m, t) => { info = i; members = m; cb((int)e); }));
            Assert.Equal("Stars", info.Single().fam_nm);
            Assert.Equal(new[] { "Mina", "Other" }, members.Select(m => m.nickname));
            Assert.Equal(0, members[0].auth);
            lock (s.Server.Sync) Assert.Equal(2, s.Server.Families.Single().history.Count);
        }
    }

    [Fact]
    public void FoundRulesApprovalAndLeave()
    {
        using (var s = new Session("Mina"))
        {
            Assert.Equal(NetManager.ErrorCode.ERROR_FAM_DEN_LACK, (NetManager.ErrorCode)Session.Call(cb => NetManager.ReqCreateFAM("Stars", "y", new[] { 1 }, e => cb((int)e))));
            Found(s, s.Me, "Stars", "y");
            Account other = s.SignUp("Other");
            lock (s.Server.Sync) other.money["dn"] = Server.FamCreateFee;
            Assert.Equal(NetManager.ErrorCode.ERROR_FAM_NAME_DUPLICATE, (NetManager.ErrorCode)Session.Call(cb => NetManager.ReqCreateFAM("stars", "n", new[] { 1 }, e => cb((int)e))));
            string joined = null;
            Session.Ok(cb => NetManager.ReqSendJoinFam(s.Me.fam_seq, (e, r) => { joined = r; cb((int)e); }));
            Assert.Equal("n", joined);
            Assert.Equal(NetManager.ErrorCode.ERROR_FAM_NOT_FOUND, (NetManager.ErrorCode)Session.Call(cb => NetManager.ReqWaitFAMUserList((e, l, t) => cb((int)e))));

            FriendTests.As(s.Me);
            List<NetData.Friend> waiting = null;
            Session.Ok(cb => NetManager.ReqWaitFAMUserList((e, l, t) => { waiting = l; cb((int)e); }));
            Session.Ok(cb => NetManager.ReqAcceptFamMember(new[] { waiting.Single().user_seq }, e => cb((int)e)));
            lock (s.Server.Sync) Assert.Equal(s.Me.fam_seq, other.fam_seq);
            Assert.Equal(NetManager.ErrorCode.ERROR_FAM_NOT_CHANGE, (NetManager.ErrorCode)Session.Call(cb => NetManager.ReqSendLeaveFam(e => cb((int)e))));

            FriendTests.As(other);
            Session.Ok(cb => NetManager.ReqSendLeaveFam(e => cb((int)e)));
            lock (s.Server.Sync) Assert.Equal(0, other.fam_seq);
        }
    }

    [Fact]
    public void AttendOncePerDay()
    {
        using (var s = new Session("Mina"))
        {
            Found(s, s.Me, "Stars", "n");
            NetData.FamAttend first = null, again = null;
            Session.Ok(cb => NetManager.ReqSetAttend((e, a) => { first = a; cb((int)e); }));
            Session.Ok(cb => NetManager.ReqSetAttend((e, a) => { again = a; cb((int)e); }));
            Assert.Equal("y", first.this_time);
            Assert.Equal("n", again.this_time);
            NetData.FamAttendStatus status = null;
            Session.Ok(cb => NetManager.ReqInqueryAttendFam((e, a) => { status = a; cb((int)e); }));
            Assert.Equal(1, status.today);
            Assert.Equal(1, status.done);
        }
    }

    [Fact]
    public void BoardPostsAndDonations()
    {
        using (var s = new Session("Mina"))
        {
            Found(s, s.Me, "Stars", "n");
            Session.Ok(cb => NetManager.ReqFamSetBoardPost("Hello", e => cb((int)e)));
            Assert.Equal(NetManager.ErrorCode.ERROR_FAMBOARD_EXCESS_MSG, (NetManager.ErrorCode)Session.Call(cb => NetManager.ReqFamSetBoardPost(new string('x', Server.FamPostMax + 1), e => cb((int)e))));
            List<NetData.FamBoardPost> posts = null;
            Session.Ok(cb => NetManager.ReqFamMessageBoardPost(0, (e, l) => { posts = l; cb((int)e); }));
            Assert.Equal("Mina", posts.Single().nickname);
            Session.Ok(cb => NetManager.ReqFamDelBoardPost(posts[0].post_seq, e => cb((int)e)));

            Assert.Equal(NetManager.ErrorCode.ERROR_GOODS_SHORTAGE, (NetManager.ErrorCode)Session.Call(cb => NetManager.ReqSetFamDonate(10, e => cb((int)e))));
            lock (s.Server.Sync) s.Me.money["fc"] = 30;
            Session.Ok(cb => NetManager.ReqSetFamDonate(10, e => cb((int)e)));
            Assert.Equal(20, NetManager.monetary.fc);
            NetData.FamDonateRanker rank = null;
            Session.Ok(cb => NetManager.ReqInQueryFamDonateRank(1, (e, r) => { rank = r; cb((int)e); }));
            Assert.Equal(10, rank.list.Single().fc);
            lock (s.Server.Sync) Assert.Empty(s.Server.Families.Single().posts);
        }
    }

    [Fact]
    public void StoreSellsForFamilyCoinsByLevel()
    {
        using (var s = new Session("Mina"))
        {
            Found(s, s.Me, "Stars", "n");
            Assert.Equal(NetManager.ErrorCode.ERROR_FAM_SHOP_FCOIN_LOCK, (NetManager.ErrorCode)Session.Call(cb => NetManager.ReqPurchaseFromFamStore("ticket", "tc", 1, new List<NetData.SelectSbox>(), (e, o) => cb((int)e))));
            lock (s.Server.Sync) s.Me.money["fc"] = 300;
            Assert.Equal(NetManager.ErrorCode.ERROR_FAM_SHOP_LV_NOTBUY, (NetManager.ErrorCode)Session.Call(cb => NetManager.ReqPurchaseFromFamStore("ticket", "tf", 1, new List<NetData.SelectSbox>(), (e, o) => cb((int)e))));
            List<NetData.ObtainObj> got = null;
            Session.Ok(cb => NetManager.ReqPurchaseFromFamStore("ticket", "tc", 1, new List<NetData.SelectSbox>(), (e, o) => { got = o; cb((int)e); }));
            Assert.Equal("tc", got.Single().id);
            Assert.Equal(200, NetManager.monetary.fc);
            Assert.Equal(1, NetManager.monetary.tc);
        }
    }
}
