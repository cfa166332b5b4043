using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using GameLib;
using Xunit;

public static class Tables
{
    /// <summary>Loads the game data table as a returning client does: the cached gametable bundle
    /// named in the saved bundle hashes is cached by BundleManager.RequestCaching, then NetTable.Init.
    /// Disposing unloads it again (tables, bundle, saved hash), as a logout does.</summary>
    public static IDisposable Load()
    {
        UnityEngine.EngineHost.ResourcesPath = Path.Combine(Session.Repo, "Resources");
        NetTable.LoadSystemTable();
        string dir = Path.Combine(Session.Repo, "Resources", "Bundles", "gametable");
        new ICSharpCode.SharpZipLib.Zip.FastZip().CreateZip(FileHelper.AppAllocatePath("gametable.ad"), dir, true, null);
        PlayerPrefsSerializer.Serialize("BundleManager", new Dictionary<string, string> { ["gametable.ad"] = "" });
        UnityEngine.Object.DestroyImmediate(BundleManager.Instance.gameObject);   // a fresh one, as at a start
        BundleManager bundles = BundleManager.Instance;
        typeof(BundleManager).GetMethod("SetHashPreferens", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(bundles, null);
        Session.Call(cb => bundles.StartCoroutine(bundles.RequestCaching(() => cb(0))));
        Assert.True(NetTable.Init());
        return new Unload();
    }

    sealed class Unload : IDisposable
    {
        public void Dispose()
        {
            NetTable.Clear();
            NetTable.LoadSystemTable();
            BundleManager.Instance.ClearALL();
            BundleManager.Instance.EnforceCachingCleanHash();
            UnityEngine.Object.DestroyImmediate(BundleManager.Instance.gameObject);   // the next start makes its own
        }
    }

    /// <summary>The scene's loader overlay, which requests that show it need (the bare UISceneController
    /// has none). Disposing ends that bare controller (its quit), so a later scene brings its own.</summary>
    public static IDisposable Loader()
    {
        UISceneController ui = UISceneController.Instance;
        ui.compLoader = new UnityEngine.GameObject("loader").AddComponent<PreventLoader>();
        ui.compLoader.loaderObj = new[] { new UnityEngine.GameObject(), new UnityEngine.GameObject(), new UnityEngine.GameObject(), new UnityEngine.GameObject() };
        return new Quit();
    }

    sealed class Quit : IDisposable
    {
        public void Dispose() { UISceneController.Instance.OnApplicationQuit(); }
    }
}

// Avatar shop (set_costume_purchase) through the client's NetManager.BuyCostume, priced by the data.
public class ShopTests
{
    public static int Buy(string id, UIHelper.Period period, int rb, int dn, long friend = -1)
    {
        return Session.Call(cb => NetManager.BuyCostume(new List<string> { id }, period, rb, dn, 0, 0, false, friend, new List<int> { 0 },
            new List<NetData.CostumeBasket>(), 0, 0, 0, false, e => cb((int)e)));
    }

    // An emoticon and a motion are bought in the avatar shop (its e and m tabs) at their rows' price by either
    // gender, and come back as their parts (e, m), so the chat's emoticon pop-up and the macro's motion list show them.
    [Fact]
    public void EmoticonAndMotionAreBoughtAndListedAsTheirParts()
    {
        using (var s = new Session("Mina"))
        using (Tables.Load())
        {
            lock (s.Server.Sync) s.Me.money["rb"] = 100;
            // The buy pop-up's title (PopItemBuy.InitData) is the row's own text.
            Assert.Equal("Smile", new ShopHelper.CostumeShopParam(NetTable.GetEmoticonList()[0]).itemName);
            Assert.Equal(0, Buy("e0001", UIHelper.Period.i, 60, 0));
            Assert.Equal(0, Buy("m0014", UIHelper.Period.w, 20, 0));
            Assert.True(NetManager.invenCostume.GetEmoticonIndexID("e0001") >= 0);
            Assert.True(NetManager.invenCostume.MotionExistsID("m0014"));
            lock (s.Server.Sync) { Assert.Equal(20, s.Me.money["rb"]); Assert.Equal(2, s.Me.costumes.Count); }
        }
    }

    // The avatar shop lists the costume rows of view Sell (MainUICostumeStore.InitilizeItemList): each has the price
    // its buy pop-up reads (PopItemBuy.InitData) and a week of it is sold at that price. The basic pieces, free and
    // worn by default, are not listed. Brand rows sell only for good (HotAndBrandRowsAreListedAndTheBrandRowBoughtAtItsPrice).
    [Fact]
    public void EveryCostumeTheShopListsHasAPriceAndIsSoldAtIt()
    {
        using (var s = new Session("Mina"))
        using (Tables.Load())
        {
            lock (s.Server.Sync) { s.Me.money["rb"] = 1000; s.Me.money["dn"] = 1000; }
            var listed = NetTable.GetAvatarCostumeList().FindAll(c => ShopHelper.IsBuyAbleItem(c.view) && c.view != (int)ShopHelper.ViewType.SellBrand && c.gender != "m").ConvertAll(c => new ShopHelper.CostumeShopParam(c));
            foreach (ShopHelper.CostumeShopParam item in listed)
            {
                bool rb = item.revalue_type == UIHelper.Money.rb.ToString();
                Assert.True(rb || item.revalue_type == UIHelper.Money.dn.ToString());
                Assert.Equal(0, Buy(item.itemID, UIHelper.Period.w, rb ? item.revalue : 0, rb ? 0 : item.revalue));
            }
        }
    }

    [Fact]
    public void BuyingACostumeTakesTheDataPriceAndAddsItToTheWardrobe()
    {
        using (var s = new Session("Mina"))
        using (Tables.Load())
        {
            lock (s.Server.Sync) s.Me.money["dn"] = 1000;
            // fx0101 costs 300 den a week; a month is twice that. Bought again, a week adds to the month left.
            Assert.Equal(0, Buy("fx0101", UIHelper.Period.m, 0, 600));
            Assert.Equal(0, Buy("fx0101", UIHelper.Period.w, 0, 300));

            Assert.True(NetManager.invenCostume.FindeCostumesIndexID("fx0101") >= 0);
            Assert.Equal(100, NetManager.monetary.dn);
            lock (s.Server.Sync)
            {
                Assert.Equal(100, s.Me.money["dn"]);
                Assert.Equal(s.Me.costumes["fx0101"], NetManager.invenCostume.GetCostumesID("fx0101").expire_dt);
                Assert.InRange((DateTime.Parse(s.Me.costumes["fx0101"]) - s.Server.Now).TotalDays, 36.9, 37);
            }
        }
    }

    [Fact]
    public void PurchaseRulesShortBalanceWrongPriceGenderAndGift()
    {
        using (var s = new Session("Mina"))
        using (Tables.Load())
        {
            var friend = new GameServer.Account { type = 1, id = "friend", seq = 900, nick = "Jun", sex = "m" };
            lock (s.Server.Sync)
            {
                ((List<GameServer.Account>)s.Server.Accounts).Add(friend);
                s.Me.money["dn"] = 100;
                s.Me.money["rb"] = 50;
            }
            Assert.Equal((int)NetManager.ErrorCode.ERROR_DEN_LACK_1, Buy("fx0101", UIHelper.Period.w, 0, 300));
            Assert.Equal((int)NetManager.ErrorCode.ERROR_STORYMODE_RESULT_SHORTAGE_RUBY_1, Buy("fw0101", UIHelper.Period.i, 120, 0));
            Assert.Equal((int)NetManager.ErrorCode.ERROR_PRICE_DIFFERENT_0, Buy("fw0101", UIHelper.Period.w, 1, 0));
            Assert.Equal((int)NetManager.ErrorCode.ERROR_COSTUME_DIFFERENT_GENDER, Buy("mw0101", UIHelper.Period.w, 20, 0));
            Assert.Equal((int)NetManager.ErrorCode.ERROR_COSTUME_NOT_BUY, Buy("fw0000", UIHelper.Period.w, 0, 0));
            // The gift page first asks my rubies (PopCostumeGift).
            int real = -1;
            Session.Ok(cb => NetManager.RubyInformation((e, r, f) => { real = r; cb((int)e); }));
            Assert.Equal(50, real);
            // A gift goes to the friend's wardrobe and is paid from mine.
            Assert.Equal(0, Buy("mw0101", UIHelper.Period.w, 20, 0, friend.seq));
            lock (s.Server.Sync)
            {
                Assert.Equal(30, s.Me.money["rb"]);
                Assert.Equal(100, s.Me.money["dn"]);
                Assert.True(friend.costumes.ContainsKey("mw0101"));
                Assert.Empty(s.Me.costumes);
            }
        }
    }

    // A batch (PopBatchPurchase.OnBuy): one request for several pieces, priced in both currencies at once.
    [Fact]
    public void ABatchIsBoughtWholeAtItsTotalsOrNotAtAll()
    {
        using (var s = new Session("Mina"))
        using (Tables.Load())
        {
            var both = new List<string> { "fw0101", "fx0101" };
            lock (s.Server.Sync) { s.Me.money["rb"] = 20; s.Me.money["dn"] = 300; }
            Assert.Equal((int)NetManager.ErrorCode.ERROR_PRICE_DIFFERENT_0, Session.Call(cb => NetManager.BuyCostume(both, UIHelper.Period.w, 20, 0, 0, 0, false, -1,
                new List<int> { 0, 0 }, new List<NetData.CostumeBasket>(), 0, 0, 0, false, e => cb((int)e))));
            Assert.Equal(0, Session.Call(cb => NetManager.BuyCostume(both, UIHelper.Period.w, 20, 300, 0, 0, false, -1,
                new List<int> { 0, 0 }, new List<NetData.CostumeBasket>(), 0, 0, 0, false, e => cb((int)e))));
            Assert.True(NetManager.invenCostume.FindeCostumesIndexID("fx0101") >= 0 && NetManager.invenCostume.FindeCostumesIndexID("fw0101") >= 0);
            Assert.Equal(0, NetManager.monetary.rb + NetManager.monetary.dn);
            lock (s.Server.Sync) Assert.Equal(2, s.Me.costumes.Count);
        }
    }

    // A room copies the player's own record (get_others_info) over the worn outfit (BaseRoomAvatarCtrl.OnResultActivateAvatar):
    // it must not add an emoticon the player never tried on, which the batch's worn list would then sell.
    [Fact]
    public void OwnRecordInARoomAddsNoEmoticonToTheWornOutfit()
    {
        using (var s = new Session("Mina"))
        using (Tables.Load())
        {
            List<NetData.Friend> mine = null;
            Session.Ok(cb => NetManager.FriendsInqueryInformation(new List<long> { s.Me.seq }, (e, list) => { mine = list; cb((int)e); }));
            NetManager.SetUpdateCostume(new AvatarBase(mine[0]).costume);
            Assert.Equal("", NetManager.user.costume.e);
        }
    }

    static void LoadProducts()
    {
        Session.Call(cb => NetManager.CostumeProductsRefresh(false, (e, info) => { ShopHelper.SetProductList(info); cb((int)e); }));
    }

    // The surprise sub-tab (subs): the account's draw at its count's discount, a piece bought through the basket
    // (PopItemBuy.OnSendBuyCostume) up to MAX_SURPRISE_BUY_CNT, and the paid refresh (btnSurprise) at the shown price.
    [Fact]
    public void SurpriseSaleIsBoughtAndRenewedAtTheShownPrice()
    {
        using (var s = new Session("Mina"))
        using (Tables.Load())
        using (Tables.Loader())
        {
            lock (s.Server.Sync) { s.Me.money["rb"] = 29; s.Me.money["dn"] = 1000; }
            LoadProducts();
            int now, next, price;
            ShopHelper.GetSurpriseSaleInfo(out now, out next, out price);
            Assert.Equal(new[] { 10, 20, 30 }, new[] { now, next, price });
            var piece = new ShopHelper.CostumeShopParam(NetTable.GetAvatarCostumeList().Find(r => r.ID == ShopHelper.SurpriseProductList[0].costumeId), true);
            Assert.True(piece.IsSurpriseSaleItem);
            int cost = ShopHelper.GetItemPrice(ShopHelper.PriceType.Normal, UIHelper.Period.w, piece.parts, piece.revalue, piece.sale_w);
            // The outfits pop-up's row of the piece (ItemShopCoordi, not owned yet) shows that discounted price.
            typeof(SprRefer).GetField("goods", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(SprRefer.Instance, new UnityEngine.Sprite[8]);   // the money icons, as the host's prefab has them
            var row = new UnityEngine.GameObject("row").AddComponent<ItemShopCoordi>();
            row.OnUpdate(NetTable.GetAvatarCostumeList().Find(r => r.ID == piece.itemID), false);
            Assert.Equal(string.Format(NetTable.GetUITxt("common_number3"), cost), row.txtPrice.text);
            var basket = new List<NetData.CostumeBasket> { new NetData.CostumeBasket { costume_id = piece.itemID } };
            bool rb = piece.revalue_type == "rb";
            Assert.Equal(0, Session.Call(cb => NetManager.BuyCostume(new List<string>(), UIHelper.Period.w, 0, 0, 0, 0, false, -1, new List<int>(),
                basket, rb ? cost : 0, rb ? 0 : cost, 0, false, e => cb((int)e))));
            Assert.Equal(1, ShopHelper.SurpriseBuyCnt);
            lock (s.Server.Sync) { Assert.True(s.Me.costumes.ContainsKey(piece.itemID)); s.Me.sur_buy_cnt = ShopHelper.MAX_SURPRISE_BUY_CNT; }
            Assert.Equal((int)NetManager.ErrorCode.ERROR_SURPRISEDISCOUNT_04, Session.Call(cb => NetManager.BuyCostume(new List<string>(), UIHelper.Period.w, 0, 0, 0, 0,
                false, -1, new List<int>(), basket, rb ? cost : 0, rb ? 0 : cost, 0, false, e => cb((int)e))));

            // 29 rubies are short of 30; 30 renew it once, at the next discount.
            Assert.Equal((int)NetManager.ErrorCode.ERROR_SURPRISEDISCOUNT_09, Session.Call(cb => NetManager.CostumeSurpriseProductsRefresh((e, b, n, l) => cb((int)e))));
            lock (s.Server.Sync) s.Me.money["rb"] = 30;
            List<NetData.SurpriseShopProduct> list = null;
            int cnt = 0;
            Session.Ok(cb => NetManager.CostumeSurpriseProductsRefresh((e, b, n, l) => { cnt = n; list = l; cb((int)e); }));
            Assert.Equal(1, cnt);
            Assert.Equal(20, list[0].sale_w);
            Assert.Equal(0, NetManager.monetary.rb);
        }
    }

    // The hot (subh) and brand (subr) sub-tabs: a HotCostumes row badged h, the brand row listed and bought for good
    // at its brand price (PopItemBuy, PurchaseType.Brand: price_r and price_b).
    [Fact]
    public void HotAndBrandRowsAreListedAndTheBrandRowBoughtAtItsPrice()
    {
        using (var s = new Session("Mina"))
        using (Tables.Load())
        using (Tables.Loader())
        {
            lock (s.Server.Sync) s.Me.money["rb"] = 250;
            LoadProducts();
            Assert.Equal("h", ShopHelper.ProductList.Find(p => p.costume_id == "fx0101").badge);
            Assert.Equal("fw0301", ShopHelper.BrandProductList.Find(p => p.costume_id.StartsWith("f")).costume_id);
            var brand = new ShopHelper.CostumeShopParam(NetTable.GetAvatarCostumeList().Find(r => r.ID == "fw0301"), true);
            int price = ShopHelper.GetItemPrice(ShopHelper.GetPriceType(brand.viewType), UIHelper.Period.i, brand.parts, brand.revalue, brand.sale_i);
            Assert.Equal(100, price);
            Func<int> buy = () => Session.Call(cb => NetManager.BuyCostume(new List<string> { "fw0301" }, UIHelper.Period.i, price, 0, 0, price, false, -1,
                new List<int> { 0 }, new List<NetData.CostumeBasket>(), 0, 0, 0, false, e => cb((int)e)));
            Assert.Equal(0, buy());
            // Owned for good, it is not sold again: refused with its text, nothing paid.
            Assert.Equal((int)NetManager.ErrorCode.ERROR_COSTUME_ALREADY_INDEFINITE, buy());
            Assert.True(NetTable.IsExistSystemText("ERROR_COSTUME_ALREADY_INDEFINITE"));
            Assert.Equal(150, NetManager.monetary.rb);
            lock (s.Server.Sync) { Assert.Equal("infinity", s.Me.costumes["fw0301"]); Assert.Equal(150, s.Me.money["rb"]); }
        }
    }
}

// Item shop (set_item_purchase) through NetManager.CostumeItemPurchase, priced by the data's itemStoreList.
public class ItemShopTests
{
    static int Buy(string period, string id, int type, int rb, int dn)
    {
        return Session.Call(cb => NetManager.CostumeItemPurchase(period, id, type, rb, dn, -1, (e, list) => cb((int)e)));
    }

    [Fact]
    public void BuyingAnItemAddsTimeAtTheDataPrice()
    {
        using (var s = new Session("Mina"))
        using (Tables.Load())
        {
            lock (s.Server.Sync) { s.Me.money["rb"] = 25; s.Me.money["dn"] = 1000; }
            // item_den_up (type 2) is sold once for good: again, it is refused with its text, nothing paid.
            Assert.Equal(0, Buy("", "item_den_up", (int)PopItemBuy.PurchaseType.ItemInf, 0, 800));
            Assert.Equal((int)NetManager.ErrorCode.ERROR_ITEM_TYPE_2_ALREADY_INDEFINITE, Buy("", "item_den_up", (int)PopItemBuy.PurchaseType.ItemInf, 0, 800));
            Assert.True(NetTable.IsExistSystemText("ERROR_ITEM_TYPE_2_ALREADY_INDEFINITE"));
            // item_exp_up costs 10 rubies for 3 days, twice that for 7.
            Assert.Equal(0, Buy("7", "item_exp_up", (int)PopItemBuy.PurchaseType.ItemDay, 20, 0));
            Assert.Contains(NetManager.invenCostume.ItemsList, i => i.item_id == "item_exp_up");
            Assert.Equal(5, NetManager.monetary.rb);
            Assert.Equal((int)NetManager.ErrorCode.ERROR_ITEM_PURCHASE_RUBY_BUY, Buy("3", "item_exp_up", 2, 10, 0));
            Assert.Equal((int)NetManager.ErrorCode.ERROR_ITEM_NOT_RUBY_BUY, Buy("3", "item_exp_up", 2, 5, 0));
            Assert.Equal((int)NetManager.ErrorCode.ERROR_ITEM_PRICE_NOT_BUY, Buy("30", "item_exp_up", 2, 5, 0));
            lock (s.Server.Sync)
            {
                Assert.Equal(new[] { 5, 200 }, new[] { s.Me.money["rb"], s.Me.money["dn"] });
                Assert.InRange((s.Me.items["item_exp_up"] - s.Server.Now).TotalDays, 6.9, 7);
            }
        }
    }
}

// VIP ticket shop (set_vip_store_purchase) through NetManager.ReqPurchaseFromVipShop.
public class VipShopTests
{
    static int Buy(int price, List<NetData.ObtainObj> got = null)
    {
        return Session.Call(cb => NetManager.ReqPurchaseFromVipShop("gem", "a1", 5, new List<NetData.SelectSbox>(), "ticket", "tv", price,
            (e, list) => { if (got != null && list != null) got.AddRange(list); cb((int)e); }));
    }

    [Fact]
    public void BuyingWithAVipTicketGivesTheRowGoods()
    {
        using (var s = new Session("Mina"))
        {
            lock (s.Server.Sync) s.Me.money["tv"] = 1;
            var got = new List<NetData.ObtainObj>();
            Assert.Equal(0, Buy(1, got));
            Assert.Equal("a1", got[0].id);
            Assert.Equal(5, NetManager.monetary.a1);
            Assert.Equal(0, NetManager.monetary.tv);
            Assert.Equal((int)NetManager.ErrorCode.ERROR_VIPSHOP_01, Buy(1));
            Assert.Equal((int)NetManager.ErrorCode.ERROR_VIPSHOP_00, Buy(2));
            lock (s.Server.Sync) Assert.Equal(5, s.Me.money["a1"]);
        }
    }

    // The Costumes tab's row, "mx0101|fx0101", shows each player the costume of their gender
    // (MakeVIPTicketShop.UpdateGrid), which is bought under its own id.
    [Fact]
    public void TheCostumesTabsRowIsBoughtAsTheCostumeThePlayerIsShown()
    {
        using (var s = new Session("Mina"))
        {
            lock (s.Server.Sync) s.Me.money["tv"] = 2;
            Assert.Equal(0, Session.Call(cb => NetManager.ReqPurchaseFromVipShop("costume", "fx0101", 0, new List<NetData.SelectSbox>(), "ticket", "tv", 2,
                (e, list) => cb((int)e))));
            Assert.Equal(0, NetManager.monetary.tv);
            lock (s.Server.Sync) Assert.Equal("infinity", s.Me.costumes["fx0101"]);
        }
    }
}
