using System.Collections.Generic;
using System.Linq;
using GameLib;
using GameServer;
using Xunit;

// Decoration shop (get_deco_product_list, get_deco_special, get_deco_score_my_rank, set_deco_change, set_deco_pack_change,
// set_deco_score_mark, set_deco_special) through NetManager.ReqDecoProductList, ReqSetDecoBuy, ReqSetDecoPackBuy,
// ReqSetDecoScoreMark and ReqSetDecoSpecial, priced by the data's decoShopList.
public class DecoTests
{
    static int Buy(DecoShopParam row, int rb, int dn, string owns = "")
    {
        return Session.Call(cb => NetManager.ReqSetDecoBuy(rb, dn, row, owns, 0, (e, deco) => { if (e == NetManager.ErrorCode.SUCCESS) NetManager.SetUpdateDeco(deco); cb((int)e); }));
    }

    [Fact]
    public void BuyingADecorationTakesTheRowPriceAndWearsIt()
    {
        using (var s = new Session("Mina"))
        using (Tables.Load())
        using (Tables.Loader())
        {
            List<NetData.DecoItemProduct> list = null;
            NetData.DecoScoreMarkRank marks = null;
            lock (s.Server.Sync) { s.Me.score_week = s.Server.Now.Date.AddDays(-(((int)s.Server.Now.DayOfWeek + 6) % 7)); s.Me.score_best = 9000; }
            Session.Ok(cb => NetManager.ReqDecoProductList(null, (l, n, m) => { list = l; marks = m; cb(0); }));
            Assert.Equal(new[] { "ni0001", "sb0001", "kn0001", "cb0001" }, list.Select(p => p.deco_id));
            Assert.Equal(1, marks.n);   // first of the week's score battle
            DecoShopParam nick = NetTable.decoShopList.First(r => r.deco_id == "ni0001"), skin = NetTable.decoShopList.First(r => r.deco_id == "sb0001");
            lock (s.Server.Sync) { s.Me.money["rb"] = 350; s.Me.money["dn"] = 100; }
            Assert.Equal((int)NetManager.ErrorCode.ERROR_ITEM_PRICE_DIFFERENT_2, Buy(nick, 100, 0));
            Assert.Equal((int)NetManager.ErrorCode.ERROR_ITEM_PURCHASE_DEN_LACK, Buy(skin, 0, 5000));
            Assert.Equal(0, Buy(nick, 300, 0));
            Assert.Equal("ni0001", NetManager.user.deco.n);
            Assert.Equal(50, NetManager.monetary.rb);
            Assert.Equal(0, Buy(nick, 0, 0));                 // worn already: no charge
            lock (s.Server.Sync) { Assert.Equal("ni0001", s.Me.deco["n"]); Assert.Equal(50, s.Me.money["rb"]); Assert.Equal(100, s.Me.money["dn"]); }
        }
    }

    // The score mark tab's Change wears the mark of a mode placed this week, kept and sent back in the deco answers;
    // a mode with no place is refused.
    [Fact]
    public void ChangeWearsAScoreMarkPlacedThisWeek()
    {
        using (var s = new Session("Mina"))
        {
            Assert.Equal((int)NetManager.ErrorCode.ERROR_SCORE_BATTLE_01, Session.Call(cb => NetManager.ReqSetDecoScoreMark("n", (e, d) => cb((int)e))));
            lock (s.Server.Sync) { s.Me.score_week = s.Server.Now.Date.AddDays(-(((int)s.Server.Now.DayOfWeek + 6) % 7)); s.Me.score_best = 9000; }
            NetData.Deco deco = null;
            Session.Ok(cb => NetManager.ReqSetDecoScoreMark("n", (e, d) => { deco = d; cb((int)e); }));
            Assert.Equal(new object[] { "n", 1 }, new object[] { deco.score_m, deco.score_r });
            Session.Ok(cb => NetManager.AccountRefresh(e => cb((int)e)));
            Assert.Equal(new object[] { "n", 1 }, new object[] { NetManager.user.deco.score_m, NetManager.user.deco.score_r });
        }
    }

    // A like in a new season keeps the last season's count; its place there is a likes mark, worn by Change and kept.
    [Fact]
    public void ChangeWearsALikesMarkOfAFinishedSeason()
    {
        using (var s = new Session("Mina"))
        using (Tables.Loader())
        {
            Account other = s.SignUp("Other");
            string last = s.Server.Now.AddMonths(-1).ToString("yyyyMM");
            lock (s.Server.Sync) { s.Me.nice = 3; s.Me.nice_season = other.nice_season = last; other.nice = 5; }
            Session.Ok(cb => NetManager.NiceToUser(s.Me.seq, e => cb((int)e)));   // this season's first like
            FriendTests.As(s.Me);
            List<string> marks = null;
            Session.Ok(cb => NetManager.ReqDecoProductList(null, (l, n, m) => { marks = n; cb(0); }));
            Assert.Equal(new[] { last + ":2" }, marks);
            NetData.Deco deco = null;
            Session.Ok(cb => NetManager.ReqSetDecoSpecial(last, d => { deco = d; cb(0); }));
            Assert.Equal(new object[] { last, 2 }, new object[] { deco.nice_s, deco.nice_r });
            Assert.Equal(last, NetManager.user.deco.nice_s);   // the client's own deco wears it before any sign-in
            Session.Ok(cb => NetManager.AccountRefresh(e => cb((int)e)));
            Assert.Equal(new object[] { last, 2 }, new object[] { NetManager.user.deco.nice_s, NetManager.user.deco.nice_r });
        }
    }

    // A couple background bought by one partner is the couple's: the other sees it on the couple profile.
    [Fact]
    public void ACoupleBackgroundIsThePartnersToo()
    {
        using (var s = new Session("Mina"))
        using (Tables.Load())
        using (Tables.Loader())
        {
            Account other = s.SignUp("Rin", "m");
            lock (s.Server.Sync) { s.Me.couple_seq = other.seq; other.couple_seq = s.Me.seq; s.Me.couple_lvl = other.couple_lvl = 2; s.Me.money["rb"] = 500; }
            FriendTests.As(s.Me);
            Assert.Equal(0, Buy(NetTable.decoShopList.First(r => r.deco_id == "cb0001"), 500, 0));
            Assert.Equal("cb0001", NetManager.user.deco.p);
            FriendTests.As(other);
            Session.Ok(cb => NetManager.CoupleOnEnterRequest(other.seq, false, (e, i) => cb((int)e)));
            Assert.Equal("cb0001", NetManager.coupleUser.deco.p);
        }
    }

    // The partner's shop, signed in before the couple background was bought, still sells it: Buy is refused as the couple's,
    // and the client's re-read of its own deco (the shop's recovery) wears it at price 0.
    [Fact]
    public void BuyingTheCoupleBackgroundThePartnerBoughtIsRefusedAsTheCouples()
    {
        using (var s = new Session("Mina"))
        using (Tables.Load())
        using (Tables.Loader())
        {
            Account rin = s.SignUp("Rin", "m");
            lock (s.Server.Sync) { s.Me.couple_seq = rin.seq; rin.couple_seq = s.Me.seq; s.Me.deco["p"] = rin.deco["p"] = "cb0001"; rin.money["rb"] = 500; }
            var row = new MainUIDecoShop.DecoSkinData(NetTable.decoShopList.First(r => r.deco_id == "cb0001"));
            Assert.Equal((int)NetManager.ErrorCode.ERROR_ITEM_COUPLEBACKGROUND_01, Buy(row, row.GetPriceAlreadyCheck(new Dictionary<string, int>()), 0));
            Session.Ok(cb => NetManager.FriendsInqueryInformation(new List<long> { rin.seq }, (e, l) => { NetManager.SetUpdateDeco(l[0].deco); cb((int)e); }));
            Assert.Equal(0, row.GetPriceAlreadyCheck(new Dictionary<string, int>()));
        }
    }

    [Fact]
    public void BuyingABodySkinPackTakesTheRowsPriceAndWearsThem()
    {
        using (var s = new Session("Mina"))
        using (Tables.Loader())
        {
            var parts = new List<UIHelper.PartsCostume> { UIHelper.PartsCostume.k };
            var ids = new List<string> { "kn0001" };
            NetData.Deco worn = null;
            lock (s.Server.Sync) s.Me.money["rb"] = 250;
            Assert.Equal((int)NetManager.ErrorCode.ERROR_ITEM_PRICE_DIFFERENT_2, Session.Call(cb => NetManager.ReqSetDecoPackBuy(100, 0, parts, ids, new List<int> { 0 }, (e, d) => cb((int)e))));
            Session.Ok(cb => NetManager.ReqSetDecoPackBuy(200, 0, parts, ids, new List<int> { 0 }, (e, d) => { worn = d; cb((int)e); }));
            Assert.Equal("kn0001", worn.k);
            Assert.Equal(50, NetManager.monetary.rb);
            lock (s.Server.Sync) Assert.Equal("kn0001", s.Me.deco["k"]);
        }
    }
}
