using System.Reflection;
using GameLib;
using UnityEngine;
using UnityEngine.UI;

// Shops, bag and wardrobe.
public static partial class Scenes
{
    private static void RegisterShops()
    {
        EngineHost.RegisterPrefab("UI/Pop/PopItemBuy", root => PeriodSlots(root.AddComponent<PopItemBuy>()));
        EngineHost.RegisterBlank<ExtendAvatarStore>(AvatarSlots);
        EngineHost.RegisterBlank<ExtendAvatarCoordi>(CoordiSlots);
        // The deco shop's Nice rows share their list's group, which lets a chosen row tap off (Change then sends "off").
        EngineHost.RegisterBlank<ExtendScrollNice>(list => list.GetComponent<ToggleGroup>().allowSwitchOff = true);
        // A shop cell: the item's picture, marks, texts and buttons sit in objItem, which an empty cell hides (ItemShop.OnUpdate);
        // objEmpty and the background are beside it. The time left (MY tab only) and the grade lock's text are in their marks.
        EngineHost.RegisterBlank<ItemShop>(row =>
        {
            row.sprGrade = new Sprite[5];   // a ride's grade mark, grades 1..5 (the code's top grade 5)
            row.txtRemain.transform.SetParent(row.objRemain.transform, false);
            row.imgRemainBg.transform.SetParent(row.objRemain.transform, false);
            row.txtGradeLock.transform.SetParent(row.objGradeLock.transform, false);
            foreach (Transform part in row.transform)
                if (part != row.objItem.transform && part != row.objEmpty.transform && part != row.imgBg.transform) part.SetParent(row.objItem.transform, false);
        });
        // An item shop row: the free-draw time and its bar sit in objCoolTime, which a row with no cool time hides (ItemShopSlot.UpdateCoolTimeObj).
        EngineHost.RegisterBlank<ItemShopSlot>(row => { row.txtRemainTime.transform.SetParent(row.objCoolTime.transform, false); row.sliderTime.transform.SetParent(row.objCoolTime.transform, false); });
        EngineHost.RegisterBlank<PopMyCoordi>(pop =>   // the wear and take-off buttons' labels
        {
            Child<Text>(pop.btnEquip.transform, "txtEquip");
            Child<Text>(pop.btnRemove.transform, "txtRemove");
            // The tab row follows PopMyCoordi.Tab; each of the three lists sits in its own frame.
            pop.btnTabs = Buttons(pop, Names<PopMyCoordi.Tab>("tab"));
            pop.gridCoordi = List<ExtendScrollMyCoordi>(pop.objGridCoordi.transform, "grid", true);
            pop.gridCostume = List<ExtendScrollCoordiCostume>(pop.objGridCostume.transform, "grid", true);
            pop.gridWishList = List<ExtendScrollWishList>(pop.objGridWishList.transform, "grid", true);
        });
        // The batch purchase pop-up: its tab row follows PopBatchPurchase.Tab, its period row the periods w, m, i
        // (UIHelper.Period's first three); the buttons sit in the bottom bar each mode shows, the buy label on its button.
        EngineHost.RegisterBlank<PopBatchPurchase>(pop =>
        {
            pop.btnTabs = Buttons(pop, Names<PopBatchPurchase.Tab>("tab"));
            pop.btnPeriods = Buttons(pop, "periodw", "periodm", "periodi");
            foreach (Button b in new[] { pop.btnRemove, pop.btnCoordi, pop.btnBuy }) b.transform.SetParent(pop.objNormalMode.transform, false);
            pop.btnRemoveConfirm.transform.SetParent(pop.objRemoveMode.transform, false);
            pop.btnRemoveCancel.transform.SetParent(pop.objRemoveMode.transform, false);
            pop.txtBuy.transform.SetParent(pop.btnBuy.transform, false);
            pop.txtVip.transform.SetParent(pop.objVip.transform, false);
            pop.imgVip.transform.SetParent(pop.objVip.transform, false);
        });
        // Its row: a piece's parts sit in objBuyGroup (the dim overlay too, which the row moves among them, with its mark), the coupon
        // list in objCouponGroup; the price with its icon, the sale text and the exclude label in their holders.
        EngineHost.RegisterBlank<ItemBatchBuy>(row =>
        {
            row.txtPrice.transform.SetParent(row.objPrice.transform, false);
            row.imgCost.transform.SetParent(row.objPrice.transform, false);
            row.txtSale.transform.SetParent(row.objSale.transform, false);
            row.imgExcept.transform.SetParent(row.objDimmed.transform, false);
            row.txtExcept.transform.SetParent(row.toggleExcept.transform, false);
            row.couponGrid.transform.SetParent(row.objCouponGroup.transform, false);
            foreach (Transform part in row.transform)
                if (part != row.objBuyGroup.transform && part != row.objCouponGroup.transform && part != row.imgBg.transform) part.SetParent(row.objBuyGroup.transform, false);
        });
        // The surprise store's stock count sits in its holder, which the store hides when the offer counts no stock;
        // the offer's product (one a row) is drawn in its reward slot.
        EngineHost.RegisterBlank<PopSurpriseStore>(pop =>
        {
            pop.txtRemainCnt.transform.SetParent(pop.objRemainCnt.transform, false);
            SetField(pop, "rewardBases", Row<RewardBase>(pop, "reward0"));
        });
        // A cube store row takes its own reward display, the one it was given or a new one (blank, the rows share the first one's).
        EngineHost.RegisterBlank<ItemExchangeStore>(row => SetField(row, "rewardBase", row.transform.Find("rewardBase")?.GetComponent<RewardBase>() ?? Child<RewardBase>(row.transform, "rewardBase")));
        EngineHost.RegisterBlank<GemExchangeEffect>(fx =>   // the bag's gem exchange: one gem, and its clip (the code waits to 4.1 s of it)
        {
            fx.objGems = new[] { Child<MeshRenderer>(fx.transform, "gem") };
            var clip = new AnimationClip { name = fx.gemAni.name };
            JsonUtility.FromJsonOverwrite("{\"m_Length\": 4.2}", clip);
            fx.gemAni.AddClip(clip, clip.name);
            fx.gemAni.clip = clip;
        });
        // The bag's item detail: a gem's (and ring item's) parts in objGemInfo, a ticket's in objTicketInfo with its count rows (one
        // per ShopHelper.NEED_TICKET_COSTUME entry); a gem's stage list in objMoveBagGroup; the couple buttons in their groups, the
        // store's group in the material one (ring items hide it).
        EngineHost.RegisterBlank<PopItemDetail>(pop =>
        {
            foreach (Component part in new Component[] { pop.btnExchange, pop.btnSell, pop.btnSynthesis, pop.imgGemExchange, pop.txtGemExchange })
                part.transform.SetParent(pop.objGemInfo.transform, false);
            pop.btnTicketSell.transform.SetParent(pop.objTicketInfo.transform, false);
            pop.btnStore.transform.SetParent(pop.objTicketInfo.transform, false);
            pop.txtTicketCount = Row<Text>(pop.objTicketInfo.transform, Numbered("txtTicketCount", ShopHelper.NEED_TICKET_COSTUME.Length));
            pop.grid.transform.SetParent(pop.objMoveBagGroup.transform, false);
            pop.btnCoupleMission.transform.SetParent(pop.objMoveCpMaterialGroup.transform, false);
            pop.btnCoupleStore.transform.SetParent(pop.objMoveCoupleStore.transform, false);
            pop.objMoveCoupleStore.transform.SetParent(pop.objMoveCpMaterialGroup.transform, false);
        });
        // Its gem pop-up: the combine's parts (material, target, their count and the need text) in objExchange, the sale's reward in objSell.
        EngineHost.RegisterBlank<PopGemManage>(pop =>
        {
            foreach (string part in new[] { "matRewardBase", "targetRewardBase", "txtMatGemCount", "txtNeedCntDesc" })
                pop.transform.Find(part).SetParent(pop.objExchange.transform, false);
            pop.transform.Find("sellRewardBase").SetParent(pop.objSell.transform, false);
        });
        EngineHost.RegisterPrefab("UI/STORE_PAYMENT", root => PaymentStore(root.AddComponent<UIStore>()));   // its tabs are there before OnEnable wires them
        EngineHost.RegisterBlank<ItemIAPCash>(row =>
        {
            row.sprBorder = new Sprite[2];   // paid, free
            row.txtDesc = BonusText(row);
        });
        EngineHost.RegisterBlank<ItemIAPPack>(row => row.sprButton = new Sprite[2]);   // can buy, sold out
        EngineHost.RegisterBlank<ItemIAPMonthlyAmount>(row => { row.sprBorder = new Sprite[2]; row.sprButton = new Sprite[2]; });
        EngineHost.RegisterBlank<ItemIAPGrowth>(row =>   // not reached, reached; its one reward
        {
            row.sprBorder = new Sprite[2];
            row.sprBtn = new Sprite[2];
            SetField(row, "rewardBases", Row<RewardBase>(row, "reward0"));
        });
        EngineHost.RegisterBlank<UIPacakgeProduct>(PackageProduct);
        EngineHost.RegisterPrefab("UI/STORE_PACKAGE", root => PackageStore(root.AddComponent<UIPackage>()));   // its alert is there before the filling
        EngineHost.RegisterBlank<ItemPlusProduct>(PlusSlot);
        EngineHost.RegisterBlank<UIPayEventDatas>(PayEventPage);
        EngineHost.RegisterBlank<UIEventRoulette>(EventRoulette);
        EngineHost.RegisterBlank<PropsManager>(props => PropsParts(props, null));   // the viewer's props (its camera is found by tag)
        // The currency exchange rows: one price icon per UIHelper.Money.
        EngineHost.RegisterBlank<ItemExchangePayment>(row =>
        {
            row.referICO = new Sprite[System.Enum.GetValues(typeof(UIHelper.Money)).Length];
            row.txtDesc = BonusText(row);
        });
    }

    // A plus store reward slot: its two layouts (alone, beside a basic product), each with its buy-count
    // text, blocking overlay and one reward with its info button.
    private static void PlusSlot(ItemPlusProduct slot)
    {
        slot.objPanels = Objects(slot.transform, true, "panelDefault", "panelSmall");
        slot.txtBuyCounts = System.Array.ConvertAll(slot.objPanels, o => Child<Text>(o.transform, "txtBuyCount"));
        slot.objPrevents = System.Array.ConvertAll(slot.objPanels, o => Objects(o.transform, false, "objPrevent")[0]);
        slot.rectTrans = System.Array.ConvertAll(slot.objPanels, o => (RectTransform)o.transform);
        slot.thisRectTrans = (RectTransform)slot.transform;
        slot.defaultRewardBases = new[] { Child<RewardBase>(slot.objPanels[0].transform, "reward0") };
        slot.smallRewardBases = new[] { Child<RewardBase>(slot.objPanels[1].transform, "reward0") };
        slot.defaultBtnInfos = new[] { Child<Button>(slot.objPanels[0].transform, "btnInfo0") };
        slot.smallBtnInfos = new[] { Child<Button>(slot.objPanels[1].transform, "btnInfo0") };
    }

    // The buy pop-up: three period slots (period, price, currency icon, buy and gift buttons) and
    // the four set-piece marks.
    private static void PeriodSlots(PopItemBuy pop)
    {
        pop.objPeriodSlots = Objects(pop.transform, true, Numbered("slot", 3));
        pop.txtPeriods = System.Array.ConvertAll(pop.objPeriodSlots, o => Child<UnityEngine.UI.Text>(o.transform, "txtPeriod"));
        pop.txtPrices = System.Array.ConvertAll(pop.objPeriodSlots, o => Child<UnityEngine.UI.Text>(o.transform, "txtPrice"));
        pop.imgMoneys = System.Array.ConvertAll(pop.objPeriodSlots, o => Child<UnityEngine.UI.Image>(o.transform, "imgMoney"));
        pop.btnBuys = System.Array.ConvertAll(pop.objPeriodSlots, o => Child<UnityEngine.UI.Image>(o.transform, "btnBuy").gameObject.AddComponent<UnityEngine.UI.Button>());
        pop.btnGifts = System.Array.ConvertAll(pop.objPeriodSlots, o => Child<UnityEngine.UI.Image>(o.transform, "btnGift").gameObject.AddComponent<UnityEngine.UI.Button>());
        pop.objSetParts = Objects(pop.transform, false, Numbered("set", 4));
    }

    // The lobby's sub-menu pop-up (shop, dancing, challenge, dress room) holds its grid: one row of
    // buttons in the pop-up, a clamped view wide enough for all of them (ExtendScrollSubMenu centres the row).
    private static void SubMenuPopup(ElementMainCenter center)
    {
        center.objPopup = Objects(center.transform, false, "objPopup")[0];
        center.grid = List<ExtendScrollSubMenu>(center.objPopup.transform, "grid", true);
        ScrollGrid row = center.grid.GetComponent<ScrollGrid>();
        row.direction = ScrollGrid.Direction.Horizontal;
        row.scRect = center.objPopup.AddComponent<ScrollRectFlip>();
        row.scRect.movementType = UnityEngine.UI.ScrollRect.MovementType.Clamped;
        ((RectTransform)center.objPopup.transform).sizeDelta = new Vector2(800f, 100f);
    }

    // A list of its own: the grid object with the list script on it, in a still view as a blank list's.
    private static T List<T>(Transform parent, string name, bool active) where T : Component
    {
        GameObject go = Objects(parent, active, name)[0];
        ScrollGrid lines = go.AddComponent<ScrollGrid>();
        lines.scRect = Child<ScrollRectFlip>(go.transform, "scRect");
        StillView(lines);
        return go.AddComponent<T>();
    }

    // One item per line, in a view ten rows high that does not move, its rows kept in it (StillRows).
    private static void StillView(ScrollGrid grid)
    {
        grid.columRowAmount = grid.columColAmount = 1;
        ((RectTransform)grid.scRect.transform).sizeDelta = new Vector2(1000f, 1000f);
        grid.scRect.enabled = false;
        grid.gameObject.AddComponent<StillRows>();
    }

    // The avatar shop: its sub-tab row follows ShopHelper.StoreSubTab; the item list sits in its
    // grid frame.
    private static void CostumeStore(MainUICostumeStore page)
    {
        page.btnSubTabs = Buttons(page, Names<ShopHelper.StoreSubTab>("sub"));
        page.objGrid = Objects(page.transform, true, "objGrid")[0];
        page.grids = List<ExtendScrollShopItem>(page.objGrid.transform, "grids", true);
    }

    // The item shop's two lists, each in a frame of its own (the page shows one frame and hides
    // the other), with the five price ribbons ExtendScrollItemShop picks by currency and the
    // lucky-box pictures.
    private static void ItemShopGrids(MainUIItemShop page)
    {
        page.gridItemShop = List<ExtendScrollItemShop>(Objects(page.transform, true, "objItemShop")[0].transform, "grid", true);
        page.gridVipShop = List<ExtendScrollItemShop>(Objects(page.transform, true, "objVipShop")[0].transform, "grid", true);
        page.gridItemShop.sprRibbons = new System.Collections.Generic.List<Sprite>(new Sprite[5]);
        page.gridVipShop.sprRibbons = new System.Collections.Generic.List<Sprite>(new Sprite[5]);
        // One treasure picture per lucky-box draw (named as its ShopHelper.GACHA_PREFIX_KEY id).
        var treasures = new System.Collections.Generic.List<Sprite>();
        foreach (ShopHelper.GachaType type in System.Enum.GetValues(typeof(ShopHelper.GachaType)))
            foreach (int count in new[] { 1, 10 })
            {
                Sprite spr = Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), Vector2.zero);
                spr.name = string.Format(ShopHelper.GACHA_PREFIX_KEY, type, count);
                treasures.Add(spr);
            }
        page.gridItemShop.sprTreasures = treasures;
    }

    // The avatar viewer's part slots (avatar shop, dress room, audition): one per part but t, each a
    // button frame with its icon and not-owned mark; the empty marks of w..t and v.
    private static void AvatarSlots(ExtendAvatarStore viewer)
    {
        var parts = new System.Collections.Generic.List<string>();
        for (var p = UIHelper.PartsCostume.w; p <= UIHelper.PartsCostume.v; p++) if (p != UIHelper.PartsCostume.t) parts.Add(p.ToString());
        viewer.SlotBox = System.Array.ConvertAll(parts.ToArray(), p => Child<Image>(viewer.transform, "slot_" + p));
        foreach (Image box in viewer.SlotBox) box.gameObject.AddComponent<Button>();
        viewer.SlotTexture = System.Array.ConvertAll(viewer.SlotBox, b => Child<Image>(b.transform, "imgIcon"));
        viewer.objNotOwn = System.Array.ConvertAll(viewer.SlotBox, b => Objects(b.transform, false, "notOwn")[0]);
        viewer.objEmptySlot = System.Array.ConvertAll(Numbered("empty", 11), n => Objects(viewer.transform, false, n)[0]);
        viewer.sprGrade = new Sprite[5];   // the ride slot's grade mark, grades 1..5 (the code's top grade 5)
    }

    // The outfit pop-up's viewer: its seven part slots, each a button frame with its icon and its
    // not-owned, empty and change marks.
    private static void CoordiSlots(ExtendAvatarCoordi viewer)
    {
        viewer.SlotBox = Images(viewer.transform, "slot", 7);
        foreach (Image box in viewer.SlotBox) box.gameObject.AddComponent<Button>();
        viewer.SlotTexture = System.Array.ConvertAll(viewer.SlotBox, b => Child<Image>(b.transform, "imgIcon"));
        viewer.objNotOwn = System.Array.ConvertAll(viewer.SlotBox, b => Objects(b.transform, false, "notOwn")[0]);
        viewer.objEmptySlot = System.Array.ConvertAll(viewer.SlotBox, b => Objects(b.transform, false, "empty")[0]);
        viewer.objChange = System.Array.ConvertAll(viewer.SlotBox, b => Objects(b.transform, false, "change")[0]);
    }

    // A package store product prefab (the packageproductprefab bundle's blank prefabs, named by their
    // store product id): one product with its price, and its buy button with the price label.
    private static void PackageProduct(UIPacakgeProduct prefab)
    {
        Button buy = Child<Image>(prefab.transform, "btnAction").gameObject.AddComponent<Button>();
        Child<Text>(buy.transform, "Text");
        prefab.AOS_PRODUCT = new[] { new UIPacakgeProduct.PACKAGE_PRODUCTS
        {
            STORE_ID = prefab.name.Replace("(Clone)", ""), PRICE = 4.99f, STORE = BuildConfiguration.StoreType.Google, btnAction = buy,
        } };
    }

    // A pay event page (the payevent bundle's blank prefabs, PayEvent_NNNN): a sign per reward tier
    // (acc_cnt 1..3) and a button to the ruby store.
    private static void PayEventPage(UIPayEventDatas page)
    {
        SetField(page, "objGetRewardSigns", Objects(page.transform, false, Numbered("reward", 3)));
        page.payEventBtns = new[] { new UIPayEventDatas.PAY_EVENT_BUTTON { btnAction = Buttons(page, "btnRuby")[0] } };
    }

    // An event roulette (the eventrouletteprefab bundle's blank prefab), shown at any level and VIP: its
    // wheel (type 1) and board (types 2, 3) layouts, each with its start button; the wheel's eight
    // prize slots, five reward tiers (each drawn by an Image of its own) and a spin clip; the ticket and progress panel the wheel shares.
    private static void EventRoulette(UIEventRoulette roulette)
    {
        roulette.maxLevel = roulette.maxVipLevel = int.MaxValue;
        roulette.type = Objects(roulette.transform, false, "wheel", "board");
        roulette.btnStart = System.Array.ConvertAll(roulette.type, t => Child<Image>(t.transform, "btnStart").gameObject.AddComponent<Button>());
        var wheel = Child<UIRouletteRotate>(roulette.type[0].transform, "script");
        roulette.script = new UIRoulette[] { wheel, Child<UIRouletteRect>(roulette.type[1].transform, "script") };
        wheel.rotateAnim.clip = new AnimationClip();
        Row<itemRoulette>(wheel.board, Numbered("slot", 8));
        foreach (GameObject tier in Objects(wheel.rewardParent, true, Numbered("reward", 5)))
        {
            tier.AddComponent<AccumulateRewardItem>();   // its icon, hat and background of its own
            tier.AddComponent<Image>();
        }
        roulette.accumulateReward.slProgress = Row<Slider>(roulette.accumulateReward, Numbered("progress", 3));
        wheel.accumulateReward = roulette.accumulateReward;
    }

    // The payment store (UI/STORE_PAYMENT): one tab and one content page per UIStore.IAP value, each page
    // holding its tab's list; one store manager and one alert, which the purchase module shares.
    private static void PaymentStore(UIStore store)
    {
        string[] tabs = { "MONTHLY", "PACKAGE", "RUBY", "ENERGY", "DEN", "GROWTH", "hc" };
        store.tabBtns = Buttons(store, System.Array.ConvertAll(tabs, t => "tab" + t));
        store.tabImgs = Each<Image>(store.tabBtns);
        store.tabBtns[(int)UIStore.IAP.hc].gameObject.SetActive(false);   // Open has no page for the house coin tab: it would lock the tabs
        store.contents = Objects(store.transform, false, System.Array.ConvertAll(tabs, t => "content" + t));
        store.grid_ma = List<ExtendScrollMonthlyAmount>(store.contents[(int)UIStore.IAP.MONTHLY].transform, "grid_ma", true);
        store.grid_pk = List<ExtendScrollPackage>(store.contents[(int)UIStore.IAP.PACKAGE].transform, "grid_pk", true);
        store.grid_rb = List<ExtendScrollIAP>(store.contents[(int)UIStore.IAP.RUBY].transform, "grid_rb", true);
        store.grid_en = List<ExtendScrollExChange>(store.contents[(int)UIStore.IAP.ENERGY].transform, "grid_en", true);
        store.grid_dn = List<ExtendScrollExChange>(store.contents[(int)UIStore.IAP.DEN].transform, "grid_dn", true);
        store.grid_gr = List<ExtendScrollGrowth>(store.contents[(int)UIStore.IAP.GROWTH].transform, "grid_gr", true);
        store.btnGrowthBuy = Buttons(store.contents[(int)UIStore.IAP.GROWTH].transform, "btnGrowthBuy")[0];   // the growth page's buy button and price
        store.growthPrice = Child<Text>(store.btnGrowthBuy.transform, "growthPrice");
        store.btnLegalMonth = Buttons(store.contents[(int)UIStore.IAP.MONTHLY].transform, "btnLegalMonth")[0];   // each page's legal notice
        store.btnLegalPack = Buttons(store.contents[(int)UIStore.IAP.PACKAGE].transform, "btnLegalPack")[0];
        store.btnLegalGrowth = Buttons(store.contents[(int)UIStore.IAP.GROWTH].transform, "btnLegalGrowth")[0];
        StoreParts(store, out store.netStore, out store.alert, out store.iapModule);
    }

    // The package and plus store (UI/STORE_PACKAGE): its page index marks, and one store manager with one alert, shown
    // while open, which the store and its purchase module share (as the payment store's).
    private static void PackageStore(UIPackage store)
    {
        store.btnMoveIdx = Row<Toggle>(store, Numbered("idx", 5));
        StoreParts(store, out store.netStore, out store.alert, out store.iapModule);
    }

    // A store's one store manager and one alert, shown while open, which the store and its purchase module share.
    private static void StoreParts(Component store, out NetStoreManager net, out AlertBox alert, out NetInAppModule module)
    {
        net = Child<NetStoreManager>(store.transform, "netStore");
        alert = net.alert = Objects(net.transform, false, "alert")[0].AddComponent<AlertBox>();
        alert.root = alert.gameObject;
        module = Child<NetInAppModule>(store.transform, "iapModule");
        module._net = net;
        module._alert = alert;
    }

    // A store row's bonus text sits in a panel of its own, which the row hides when there is no bonus.
    private static Text BonusText(Component row)
    {
        return Child<Text>(Objects(row.transform, true, "bonus")[0].transform, "txtDesc");
    }
}

// A list in a still view moves no further than its view's rows reach, as the engine's view would pull it back: one opened
// at its end (or moved to a row) shows its last rows, and one that fits, all of them; a drag on the list moves it.
public class StillRows : MonoBehaviour, UnityEngine.EventSystems.IDragHandler
{
    public void OnDrag(UnityEngine.EventSystems.PointerEventData data)
    {
        GetComponent<ScrollGrid>()._RectTransform.anchoredPosition += new Vector2(0f, data.delta.y);
    }

    void LateUpdate()
    {
        ScrollGrid grid = GetComponent<ScrollGrid>();
        Vector2 at = grid._RectTransform.anchoredPosition;
        if (grid.isCompleteInit) grid._RectTransform.anchoredPosition = new Vector2(at.x, Mathf.Clamp(at.y, 0f, Mathf.Max(0, grid.maxAllowItems - grid.showingAmount) * grid.ItemScale.y));
    }
}
