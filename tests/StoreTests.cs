/*
 * Drives the client's store requests against the server held by a Session, then checks both the
 * returned error code and the client's mirrored balances in NetManager.monetary. Each test opens a
 * Session for one player and sets server-side balances or counters directly while holding
 * s.Server.Sync. It then calls a NetManager or NetStoreManager request through Session.Call, which
 * yields the error as an int with 0 meaning success, or through Session.Ok. Tests that drive UI
 * components instantiate prefabs and use Run to pump frames until the component reaches a state.
 * NetManager's static fields, hotTimeStatus and monetary, carry results between calls within a
 * test.
 */
using System;
using System.Diagnostics;
using System.Linq;
using GameLib;
using UnityEngine;
using Xunit;

// The stores opened from the lobby: the currency exchange (set_exchange, the data's exchangeParamList),
// the surprise store (get_surprise_list, set_surprise_purchase), real-money products through the
// billing stand-in (get_iap_list, set_iap_ready, set_iap_done), the pay event (get_iap_acc_event), the growth package
// (get_upgrowth_package_status), the event roulette and the lucky box (set_gacha_exec).
public class StoreTests
{
    /// <summary>
    /// Checks the predicate before every frame, so an already true condition runs no frame. It
    /// throws after 15 seconds of wall time, so a reply that never comes fails the test instead of
    /// hanging it. The frame counter is handed to Session.Frame with the shared stopwatch.
    /// </summary>
    static void Run(Func<bool> until)
    {
        var clock = Stopwatch.StartNew();
        for (long frame = 0; !until(); frame++)
        {
            if (clock.Elapsed > TimeSpan.FromSeconds(15)) throw new TimeoutException("no answer");
            Session.Frame(clock, frame);
        }
    }

    /// <summary>
    /// Casts the callback's enum error to int so it can be compared with 0 or an ErrorCode value.
    /// </summary>
    static int Exchange(string id) { return Session.Call(cb => NetManager.ReqExchangePayment(id, e => cb((int)e))); }

    [Fact]
    public void ExchangingRubiesGivesTheRowGoodsAtItsPrice()
    {
        using (var s = new Session("Mina"))
        {
            // Every read or write of server state in these tests happens inside this lock.
            lock (s.Server.Sync) s.Me.money["rb"] = 15;
            // ex_dn_1000: 10 rubies for 1000 den and 100 more.
            Assert.Equal(0, Exchange("ex_dn_1000"));
            // 15 rubies minus the row's 10 leaves 5; den rises from the player's start to 1100.
            Assert.Equal(5, NetManager.monetary.rb);
            Assert.Equal(1100, NetManager.monetary.dn);
            // With only 5 rubies left, this row is refused for lack of rubies.
            Assert.Equal((int)NetManager.ErrorCode.ERROR_INAPP_PURCHASE_RUBY_LACK, Exchange("ex_en_10"));
            Assert.Equal((int)NetManager.ErrorCode.ERROR_INAPP_PURCHASE_NOT_FIND, Exchange("ex_none"));
            // The server balance is still 1100, so neither refused exchange moved den.
            lock (s.Server.Sync) Assert.Equal(1100, s.Me.money["dn"]);
        }
    }

    static int BuySurprise(string id) { return Session.Call(cb => NetManager.ReqPurchaseSurpriseProduct(id, e => cb((int)e))); }

    [Fact]
    public void TheSurpriseOfferSellsItsGoodsUpToItsLimit()
    {
        using (var s = new Session("Mina"))
        {
            // The badge refresh fills hotTimeStatus, which carries the surprise store's end time.
            Session.Ok(cb => NetManager.NewBadgeRefresh(e => cb((int)e)));
            Assert.Equal(new DateTime(2027, 12, 31, 23, 59, 59), NetManager.hotTimeStatus.surprise_store.to_dt);
            NetData.SurpriseProduct offer = null;
            // The offer is captured in the closure before cb fires, so it is set once Ok returns.
            Session.Ok(cb => NetManager.ReqInquerySurpriseProduct((e, p) => { offer = p; cb((int)e); }));
            Assert.Equal("sp1", offer.surprise_id);
            Assert.Equal(0, offer.buy_cnt);
            Assert.Equal(1, offer.buy_max);
            Assert.Equal("tc", offer.prod_list[0].prod_id);

            lock (s.Server.Sync) s.Me.money["rb"] = 40;
            // 40 rubies are short of the price; 60 rubies below succeed and leave 10, so the price
            // is 50.
            Assert.Equal((int)NetManager.ErrorCode.ERROR_SURPRISE_PROD_SHORTAGE, BuySurprise("sp1"));
            lock (s.Server.Sync) s.Me.money["rb"] = 60;
            Assert.Equal(0, BuySurprise("sp1"));
            Assert.Equal(10, NetManager.monetary.rb);
            Assert.Equal(3, NetManager.monetary.tc);
            // buy_max is 1, so a second purchase of the same offer is refused.
            Assert.Equal((int)NetManager.ErrorCode.ERROR_SURPRISE_PROD_COUNT_EXCESS, BuySurprise("sp1"));
            Assert.Equal((int)NetManager.ErrorCode.ERROR_SURPRISE_PROD_NOT_FIND, BuySurprise("sp9"));
            // Only the successful purchase is counted; the refused attempts left no mark.
            lock (s.Server.Sync) Assert.Equal(1, s.Me.surprise_bought["sp1"]);
        }
    }

    /// <summary>
    /// Asks for the pay event of the build's store. As the test below shows, this inquiry also pays
    /// out any reached tier not yet received.
    /// </summary>
    static NetData.PayEventStatus PayEvent()
    {
        NetData.PayEventStatus status = null;
        // The status is captured in the closure before cb, so it is non-null when Ok returns.
        Session.Ok(cb => NetManager.ReqInqueryPayEvent(BuildConfiguration.BUILD_TARGET_STORE, (e, p) => { status = p; cb((int)e); }));
        return status;
    }

    [Fact]
    public void ThePayEventPaysEachTierThePaymentReachesOnce()
    {
        using (var s = new Session("Mina"))
        {
            Session.Ok(cb => NetManager.NewBadgeRefresh(e => cb((int)e)));
            Assert.Equal(new DateTime(2027, 12, 31, 23, 59, 59), NetManager.hotTimeStatus.iap_acc_event.to_dt);
            NetData.PayEventStatus ev = PayEvent();
            Assert.Equal(1, ev.event_id);
            Assert.Equal(0, ev.acc);
            Assert.Equal(new[] { 0, 0, 0 }, ev.rewards.Select(r => r.receipt));
            int rb;
            // The baseline is read inside the same lock that raises event 1's accumulated payment
            // to 30, so the later check measures only the tier rewards.
            lock (s.Server.Sync) { rb = s.Server.Money(s.Me, "rb"); s.Me.pay_acc["1"] = 30; }   // tiers 1 (10) and 2 (30) reached
            ev = PayEvent();
            Assert.Equal(30, ev.acc);
            // Tiers 1 and 2 are marked received; tier 3 is above 30.
            Assert.Equal(new[] { 1, 1, 0 }, ev.rewards.Select(r => r.receipt));
            // A second inquiry must not pay the reached tiers again. The check below expects 250
            // in all, 50 plus 200, on both server and client.
            PayEvent();
            lock (s.Server.Sync) Assert.Equal(rb + 50 + 200, s.Me.money["rb"]);
            Assert.Equal(rb + 50 + 200, NetManager.monetary.rb);
        }
    }

    [Fact]
    public void TheRouletteSpinsForTicketsAndEachReachedTierIsTakenOnce()
    {
        using (var s = new Session("Mina"))
        using (Tables.Loader())
        {
            // The roulette requests are instance methods of NetStoreManager, so one is put on a
            // fresh GameObject.
            var net = new GameObject("store").AddComponent<NetStoreManager>();
            Session.Ok(cb => NetManager.NewBadgeRefresh(e => cb((int)e)));
            Assert.Equal("y", NetManager.hotTimeStatus.roulette);
            System.Collections.Generic.List<NetData.EventRouletteInfo> list = null;
            Session.Ok(cb => net.LOAD_EVENT_ROULETTE((e, l) => { list = l; cb((int)e); }));
            Assert.Equal(new[] { 1, 2 }, list.Single().prod_list.Select(p => p.id));
            // Both wrappers drop the reply's payload and keep only the error code. spin costs one
            // "to" ticket.
            Func<int> spin = () => Session.Call(cb => net.REQ_ROULETTE_RESULT("rl1", (e, got, prod, cur) => cb((int)e)));
            Func<int, int> take = no => Session.Call(cb => net.REQ_ROULETTE_ACCU_REWARD("rl1", no, (e, got) => cb((int)e)));

            // The player has no "to" tickets yet.
            Assert.Equal((int)NetManager.ErrorCode.ERROR_ROULETTE_02, spin());   // no tickets
            lock (s.Server.Sync) s.Me.money["to"] = 3;
            Assert.Equal(0, spin());
            // After one spin, tier 1 is not yet reached.
            Assert.Equal((int)NetManager.ErrorCode.ERROR_ROULETTE_06, take(1));   // 1 spin of 2
            Assert.Equal(0, spin());
            // Two spins from 3 tickets leave 1, at one ticket each.
            Assert.Equal(1, NetManager.monetary.to);
            Assert.Equal(0, take(1));
            // A tier already taken is refused the second time.
            Assert.Equal((int)NetManager.ErrorCode.ERROR_ROULETTE_07, take(1));
            Session.Ok(cb => net.LOAD_EVENT_ROULETTE((e, l) => { list = l; cb((int)e); }));
            Assert.Equal(2, list[0].curr_num);
            // Each spin lands on exactly one product, so the per-product counts sum to the two
            // spins.
            Assert.Equal(2, list[0].prod_list.Sum(p => p.curr_num));
            Assert.Equal(new[] { "y", "n" }, list[0].reward_status.Select(r => r.complete));
            // The server keeps the spin count per roulette id; the next lines raise it without the
            // client knowing.
            lock (s.Server.Sync) Assert.Equal(2, s.Me.roulette_spins["rl1"]);

            // Spun to 5 elsewhere since the list came, a spin on the roulette page (UIEventRoulette, on a wheel layout)
            // passes tier 2's 5 and marks it reached, so its reward is offered.
            lock (s.Server.Sync) { s.Me.roulette_spins["rl1"] = 5; s.Me.money["to"] = 1; }
            // The page prefab is wired by hand to the wheel layout. type, script and btnStart each
            // hold one element, all taken from the wheel instance.
            var page = UnityEngine.Object.Instantiate(Resources.Load<GameObject>("EventRoulette_0001")).GetComponent<UIEventRoulette>();
            page.type = new[] { UnityEngine.Object.Instantiate(Resources.Load<GameObject>("wheel")) };
            page.script = new[] { page.type[0].GetComponent<UIRoulette>() };
            page.btnStart = new[] { page.type[0].GetComponent<UnityEngine.UI.Button>() };
            // Binds the page to the roulette entry loaded earlier, whose curr_num is still 2. The
            // reply updates that same object, so Run can watch it.
            page.SetListenerPolicy(UnityEngine.Object.Instantiate(Resources.Load<GameObject>("UI/STORE_PACKAGE")).GetComponent<UIPackage>(),
                UIEventRoulette.ROULETTE_TYPES.ACTION.ROTATE, list[0], null);
            page.btnStart[0].onClick.Invoke();
            // The server had 5 spins, so this spin makes 6 and the reply writes that into list[0].
            Run(() => list[0].curr_num == 6);
            EngineHost.Step(1 / 60f);   // the page's wait on the reply ends at the frame's end
            // With 6 spins, both tiers show as reached.
            Assert.Equal(new[] { "y", "y" }, list[0].reward_status.Select(r => r.success));
        }
    }

    // The round roulette's layout switches its objects on as it is shown (its OnEnable). A board slot's background
    // (itemRoulette) is hidden at rest and flashes while the board spins.
    [Fact]
    public void TheRoundRouletteShowsItsObjectsWhenEnabled()
    {
        var go = new GameObject("round");
        // The object starts inactive, so OnEnable runs only when it is switched on below.
        go.SetActive(false);
        var round = go.AddComponent<UIRouletteRound>();
        round.activeObject = new[] { new GameObject("mark") };
        round.activeObject[0].SetActive(false);
        // Activating the object fires UIRouletteRound's OnEnable, which must switch the mark on.
        go.SetActive(true);
        Assert.True(round.activeObject[0].activeSelf);

        var slot = new GameObject("slot").AddComponent<itemRoulette>();
        slot.imgBg = new GameObject("bg").AddComponent<UnityEngine.UI.Image>();
        // Two empty sprite slots are enough for InitBlank and StartBlank to run.
        slot.sprBg = new Sprite[2];
        slot.InitBlank(0, 0.3f);
        // At rest the background is fully transparent.
        Assert.Equal(0, slot.imgBg.color.a);
        slot.StartBlank();
        float brightest = 0;
        // Sixty steps of 1/60 second cover one second of flashing. The brightest red seen must
        // reach between 0.9 and 1.
        for (int i = 0; i < 60; i++) { EngineHost.Step(1 / 60f); brightest = Math.Max(brightest, slot.imgBg.color.r); }
        Assert.InRange(brightest, 0.9f, 1);
    }

    /// <summary>
    /// Passes the offer's own ids and pay type but a caller-chosen quantity, so a wrong quantity
    /// can be tested.
    /// </summary>
    static int BuyPlus(NetData.PlusStoreInfo i, NetData.ObtainObj bp, int payQty)
    {
        return Session.Call(cb => NetManager.ReqPurchaseStoreProduct(i.plus_id, bp.type, bp.id, bp.qty_days, i.pay_type, i.pay_id, payQty, e => cb((int)e)));
    }

    [Fact]
    public void ThePlusOfferGivesItsBasicProductAndTheSlotOfTheBuyCount()
    {
        using (var s = new Session("Mina"))
        {
            NetData.PlusStoreInfo info = null;
            NetData.ObtainObj basic = null;
            System.Collections.Generic.List<NetData.PlusProduct> slots = null;
            // The inquiry returns the offer, its basic product and its slot list; the closure
            // keeps all three.
            Session.Ok(cb => NetManager.ReqInqueryPlusProduct(true, 1, (e, i, b, l) => { info = i; basic = b; slots = l; cb((int)e); }));
            Assert.Equal(0, info.buy_cnt);
            Assert.Equal(2, slots.Count);

            lock (s.Server.Sync) s.Me.money["rb"] = 150;
            // A pay quantity that differs from the offer's pay_qty is refused.
            Assert.Equal((int)NetManager.ErrorCode.ERROR_PLUSSTORE_05, BuyPlus(info, basic, 1));
            Assert.Equal(0, BuyPlus(info, basic, info.pay_qty));
            // 100 rubies for 1000 den and the 1..4 slot's 500 den.
            Assert.Equal(50, NetManager.monetary.rb);
            Assert.Equal(1500, NetManager.monetary.dn);
            // A second purchase of the offer is refused.
            Assert.Equal((int)NetManager.ErrorCode.ERROR_PLUSSTORE_11, BuyPlus(info, basic, info.pay_qty));
            // The re-inquiry refreshes only info; basic and slots keep the first reply's values.
            Session.Ok(cb => NetManager.ReqInqueryPlusProduct(true, 1, (e, i, b, l) => { info = i; cb((int)e); }));
            Assert.Equal(1, info.my_buy_cnt);
            Assert.Equal(1, info.buy_cnt);
            lock (s.Server.Sync) Assert.Equal(1, s.Me.plus_bought["plus1"]);
        }
    }

    static int BuyCube(string id)
    {
        // No box selections are sent; an empty list is passed, not null.
        return Session.Call(cb => NetManager.ReqPurchaseSecreatBox(id, new System.Collections.Generic.List<NetData.SelectSbox>(), (e, got) => cb((int)e)));
    }

    [Fact]
    public void TheCubeStoreSellsForCubePointsWithinItsLimit()
    {
        using (var s = new Session("Mina"))
        {
            // 3400 cube points, and 400 remain after the purchase, so cube_1 costs 3000.
            lock (s.Server.Sync) s.Me.money["cs"] = 3400;
            Assert.Equal(0, BuyCube("cube_1"));
            Assert.Equal(400, NetManager.monetary.cs);
            System.Collections.Generic.List<NetData.CubeStoreProduct> list = null;
            Session.Ok(cb => NetManager.InqueryCubeStoreProduct((e, l) => { list = l; cb((int)e); }));
            // The store list reports one purchase of cube_1.
            Assert.Equal(1, list.Single(p => p.prod_id == "cube_1").cnt);
            Assert.Equal((int)NetManager.ErrorCode.ERROR_SECRETCUBE_SHOP_COUNT_EXCESS, BuyCube("cube_1"));
            // The 400 points left are too few for cube_2.
            Assert.Equal((int)NetManager.ErrorCode.ERROR_SECRETCUBE_SHOP_CA_SHORTAGE, BuyCube("cube_2"));
            Assert.Equal((int)NetManager.ErrorCode.ERROR_SECRETCUBE_SHOP_NOT_FIND, BuyCube("cube_9"));
            // The purchase granted costume fw0101 with the server's Infinity duration.
            lock (s.Server.Sync) Assert.Equal(GameServer.Server.Infinity, s.Me.costumes["fw0101"]);
        }
    }

    [Fact]
    public void ARealMoneyPurchaseEndsCancelledAndAReceiptIsNotTaken()
    {
        using (var s = new Session("Mina"))
        using (Tables.Load())
        {
            // Created only when missing, so an instance left by an earlier test is reused.
            if (GameConfiguration.Instance == null) GameConfiguration.Create("store");   // as UISceneController does after sign-in
            // The store's blank prefab gives the module its manager, loader and alert.
            var module = UnityEngine.Object.Instantiate(Resources.Load<GameObject>("UI/STORE_PAYMENT")).GetComponent<NetInAppModule>();
            // The prefab's module gets its own NetStoreManager; NIAP is registered on the plugin
            // controller so purchases go through it.
            module._net = module.gameObject.AddComponent<NetStoreManager>();
            SingletonWithMono<NPluginController>.Instance.NIAP = module.gameObject.AddComponent<NIAP>();

            var products = new System.Collections.Generic.List<NetData.IAP_Product>();
            // Products are loaded for the Google store type; the list replaces the empty one
            // above.
            Session.Ok(cb => module._net.LOAD_CASH_PRODUCT(BuildConfiguration.StoreType.Google, (e, list, real, free) => { products = list; cb((int)e); }));
            Assert.Equal("ruby_100", products.Single().store_prod_id);
            // Ordering at a price of 0.5 is refused as not found. At 1.99 below the same product
            // gets an order, and 0.5 returns at the end to raise the alert.
            Assert.Equal((int)NetManager.ErrorCode.ERROR_INAPP_PURCHASE_NOT_FIND,
                Session.Call(cb => module._net.REQ_ORDER_NUM("ruby_100", BuildConfiguration.StoreType.Google, 0.5f, "", (e, order, server) => cb((int)e))));

            // The billing stand-in answers cancelled: the order stays unpaid, nothing is granted.
            module.DoIAPObsanor(BuildConfiguration.StoreType.Google, "ruby_100", 1.99f, -1);
            // The loader is hidden when the flow has finished, so this waits out the cancelled
            // purchase.
            Run(() => !module._loader.activeSelf);
            Assert.True(module._allowExit);
            // The order was created on the server but never paid.
            lock (s.Server.Sync) Assert.Equal("ruby_100", s.Me.iap_orders.Values.Single());

            // A store answer that says paid still needs the server to accept its receipt; it refuses.
            NIAP.GrantNextPurchaseForTest("GPA.0001", "token-0001");
            module.DoIAPObsanor(BuildConfiguration.StoreType.Google, "ruby_100", 1.99f, -1);
            // The wait also needs the alert text, which is filled when the server's refusal
            // arrives.
            Run(() => !module._loader.activeSelf && module._alert.textContents.text != "");
            Assert.Equal(NetTable.GetSystemTxt("ERROR_RUBY_STORE_PAY_FAIL01"), module._alert.textContents.text);
            // A refused receipt is not kept in the configuration's receipt list.
            Assert.Empty(GameConfiguration.Instance.IAPRecipets);
            Assert.Equal(0, NetManager.monetary.rb);
            lock (s.Server.Sync)
            {
                // The server still holds exactly one order and no rubies for the player.
                Assert.Single(s.Me.iap_orders);
                Assert.Equal(0, s.Server.Money(s.Me, "rb"));
            }

            // An order the server refuses shows its error; once closed, the store's back key works again.
            Run(() => module._alert.STATEPOP == AlertBox.State.OPENED);
            module._alert.btnConfirm.onClick.Invoke();
            Run(() => module._alert.STATEPOP == AlertBox.State.IDLE);
            // The 0.5 price again yields the not-found error, now shown in the alert text.
            module.DoIAPObsanor(BuildConfiguration.StoreType.Google, "ruby_100", 0.5f, -1);
            Run(() => module._alert.STATEPOP == AlertBox.State.OPENED);
            Assert.Equal(NetTable.GetSystemTxt("ERROR_INAPP_PURCHASE_NOT_FIND"), module._alert.textContents.text);
            module._alert.btnConfirm.onClick.Invoke();
            Run(() => module._alert.STATEPOP == AlertBox.State.IDLE);
            // Once the alert is closed, exit is allowed again.
            Assert.True(module._allowExit);
        }
    }

    static NetData.GrowthStatus Growth()
    {
        NetData.GrowthStatus status = null;
        // Asks for the status of UIStore.GROWTH_PACKAGE_ID; the status is captured before cb.
        Session.Ok(cb => NetManager.ReqGrowthPackageStatus(UIStore.GROWTH_PACKAGE_ID, (e, g) => { status = g; cb((int)e); }));
        return status;
    }

    [Fact]
    public void TheGrowthPackageListsItsLevelsOnceOwnedReachedAtTheCharactersLevel()
    {
        using (var s = new Session("Mina"))
        {
            // Without ownership the package lists no levels.
            Assert.Empty(Growth().status);
            // Ownership is added directly on the server, with no purchase and no rubies.
            lock (s.Server.Sync) s.Me.growth_owned.Add(UIStore.GROWTH_PACKAGE_ID);   // an operator's: no purchase is granted
            NetData.GrowthStatus.Status level = Growth().status.Single();
            // The single level needs level 5; at the player's start it is neither reached nor
            // claimed.
            Assert.Equal(new object[] { 5, "n", "n" }, new object[] { level.require_lvl, level.success, level.complete });
            lock (s.Server.Sync) s.Me.lvl = 5;
            // At level 5 the level counts as reached.
            Assert.Equal("y", Growth().status.Single().success);
        }
    }

    // A level reached is claimed once for its growthItemList reward; the status then marks it done.
    [Fact]
    public void AGrowthLevelIsClaimedOnceForItsReward()
    {
        using (var s = new Session("Mina"))
        {
            // Owned and at level 5, so level 5 can be claimed at once.
            lock (s.Server.Sync) { s.Me.growth_owned.Add(UIStore.GROWTH_PACKAGE_ID); s.Me.lvl = 5; }   // an operator's: no purchase is granted
            System.Collections.Generic.List<NetData.ObtainObj> got = null;
            Session.Ok(cb => NetManager.ReqGetGrowthPackageItem(UIStore.GROWTH_PACKAGE_ID, 5, new System.Collections.Generic.List<NetData.SelectSbox>(), (e, l) => { got = l; cb((int)e); }));
            // The claim returns one money reward of 100 rubies, which the client mirrors.
            Assert.Equal(new object[] { "money", "rb", 100 }, new object[] { got.Single().type, got.Single().id, got.Single().qty_days });
            Assert.Equal(100, NetManager.monetary.rb);
            Assert.Equal("y", Growth().status.Single().complete);
            // A second claim of the same level is refused with the store error INAPP_NOT_FIND.
            Assert.Equal(GameServer.StoreErr.INAPP_NOT_FIND, Session.Call(cb => NetManager.ReqGetGrowthPackageItem(UIStore.GROWTH_PACKAGE_ID, 5, new System.Collections.Generic.List<NetData.SelectSbox>(), (e, l) => cb((int)e))));
            // The server holds 100 rubies, so the reward was paid once.
            lock (s.Server.Sync) Assert.Equal(100, s.Server.Money(s.Me, "rb"));
        }
    }

    static int Draw(ShopHelper.GachaType quality, int cnt)
    {
        // Runs a draw of the given quality and count and keeps only the error code.
        return Session.Call(cb => NetManager.ExcuteGacha(quality, cnt, (e, got) => cb((int)e)));
    }

    [Fact]
    public void TheLuckyBoxDrawsFreeOncePerCooltimeThenForItsPrice()
    {
        using (var s = new Session("Mina"))
        using (Tables.Load())
        using (Tables.Loader())
        {
            NetData.CoolTimeGacha cool = null;
            Session.Ok(cb => NetManager.GachaCoolTimeRefresh((e, c) => { cool = c; cb((int)e); }));
            Assert.Equal(30, cool.unit_price.rb);
            // The den cool time starts at zero, so the first den draw is free.
            Assert.Equal(0, cool.cooltime.Single(c => c.quality == "dn").remain_sec);

            // One tg ticket and no rubies, so the later rb draw can be paid only by the ticket.
            lock (s.Server.Sync) { s.Me.money["dn"] = 1000; s.Me.money["rb"] = 0; s.Me.money["tg"] = 1; }
            // Free, since the den cool time had run out.
            Assert.Equal(0, Draw(ShopHelper.GachaType.dn, 1));     // free
            // The shop's list (MakeItemShop.InitItemList) times only the rb single by an rb cool time, and the rb row
            // (ItemShopSlot) shows the tg ticket that pays it, not its rubies.
            var shop = new GameObject("shop").AddComponent<MakeItemShop>();
            // Builds the shop list from a single rb cool row with 60 seconds remaining, plus the
            // unit prices.
            shop.InitItemList(new System.Collections.Generic.List<NetData.CoolTimeGacha.Cool> { new NetData.CoolTimeGacha.Cool { quality = "rb", cooltime = 60, remain_sec = 60 } },
                new NetData.CoolTimeGacha.Price { rb = 30, dn = 1000, sc = 10 });
            // itemList is private, so reflection reads it to see which draws carry a cool time.
            var draws = (System.Collections.Generic.List<ShopHelper.ItemShopParam>)typeof(MakeItemShop).GetField("itemList", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(shop);
            Assert.Equal(new[] { "rb" }, draws.Where(d => d.coolTimeData != null).Select(d => d.gachaType.ToString()));
            // Fills SprRefer's private goods array with eight empty sprites so the row can look up
            // a money icon.
            typeof(SprRefer).GetField("goods", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).SetValue(SprRefer.Instance, new Sprite[8]);   // the money icons, as the host's prefab has them
            ItemShopSlot row = UnityEngine.Object.Instantiate(Resources.Load<ItemShopSlot>("ItemShopSlot"));
            row.OnUpdate(new ShopHelper.ItemShopParam(UIHelper.Money.rb, ShopHelper.GachaType.rb, 1, 30, null, NetManager.ServerTime), null, Resources.Load<Sprite>("treasure"));
            // The price text shows the count 1 through the common_number1 format, not the 30
            // rubies passed in.
            Assert.Equal(string.Format(NetTable.GetUITxt("common_number1"), 1), row.txtPrice.text);
            // Den is reset to exactly 1000 after the free draw, so the next draw spends it all.
            lock (s.Server.Sync) s.Me.money["dn"] = 1000;
            Assert.Equal(0, Draw(ShopHelper.GachaType.dn, 1));     // 1000 den
            lock (s.Server.Sync) s.Me.money["dn"] = 999;
            // 999 den is one short of the 1000 price.
            Assert.Equal((int)NetManager.ErrorCode.ERROR_GOODS_SHORTAGE_1, Draw(ShopHelper.GachaType.dn, 1));
            // Paid by the one tg ticket, since rubies are 0.
            Assert.Equal(0, Draw(ShopHelper.GachaType.rb, 1));     // a tg ticket
            Assert.Equal((int)NetManager.ErrorCode.ERROR_GOODS_SHORTAGE, Draw(ShopHelper.GachaType.rb, 1));
            // A count of 3 is refused with ERROR_GACHA_CNT.
            Assert.Equal((int)NetManager.ErrorCode.ERROR_GACHA_CNT, Draw(ShopHelper.GachaType.rb, 3));
            Assert.Equal(0, NetManager.monetary.tg);

            Session.Ok(cb => NetManager.GachaCoolTimeRefresh((e, c) => { cool = c; cb((int)e); }));
            // After the free den draw, the cool time runs again, close to a full day of 86400
            // seconds.
            Assert.InRange(cool.cooltime.Single(c => c.quality == "dn").remain_sec, 86000, 86400);
            // The successful draws left a prize: either an item_exp_up item or den above the 999
            // set before.
            lock (s.Server.Sync) Assert.True(s.Me.items.ContainsKey("item_exp_up") || s.Me.money["dn"] > 999);
        }
    }
}
