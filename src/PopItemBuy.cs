/*
 * Runs a shop popup that buys or gifts one costume or consumable item. InitData loads the item's
 * price, currency, sale rates and whether it can be bought, gifted or paid with a ticket.
 * BuildItemSlot then sets up the pay-type dropdown, and UpdatePriceType rebuilds the period slots,
 * badges and prices each time the mode changes between the item's own price type, Ticket and Gift.
 * A buy or gift click stores buyPrice from ShopHelper.GetItemPrice, and ShowConfirmMsg checks the
 * balance and asks for confirmation. The request then goes to the fam store, the item purchase or
 * the costume purchase call, chosen by currency and item kind. InitData must run before the update
 * methods, because they read purchaseType, the sale-rate arrays and the price types it sets.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using GameLib;
using Period = GameLib.UIHelper.Period;
using Coupon = GameLib.NetData.Coupon;
using Friend = GameLib.NetData.Friend;

public class PopItemBuy : UIBasePopup
{
    /// <summary>
    /// Runs in OnLeave and is then cleared, so a listener set through SetCloseListener fires for
    /// one close only.
    /// </summary>
    private Action onCloseCallback;
    /// <summary>
    /// Called from UpdatePage only when no PopMyCoordi popup is current, after a costume purchase
    /// succeeds or products are refetched; it is not cleared on leave.
    /// </summary>
    private Action onRefreshItemListCallback;

    /// <summary>
    /// The slot arrays (objPeriodSlots, txtPeriods, txtPrices, btnBuys, btnGifts, imgMoneys) share
    /// one index per period slot. UpdatePrice writes txtPrices and imgMoneys for up to three
    /// periods whether or not the slot is shown.
    /// </summary>
    public GameObject[] objPeriodSlots;
    public GameObject[] objSetParts;
    public GameObject objAction;
    public GameObject objNew;
    public GameObject objHot;
    public GameObject objLic;
    public GameObject objMotion;
    public GameObject objSale;
    public GameObject objVip;
    public GameObject objNormalPanel;
    public GameObject objGiftPanel;
    public GameObject objBonusInfo;
    public GameObject objBrandBg;

    public RectTransform rectItemSlot;

    public Text[] txtPeriods;
    public Text[] txtPrices;
    public Text txtSale;
    public Text txtVip;
    public Text txtItemName;
    public Text txtGiftPeriod;
    public Text txtGiftPrice;
    public Text txtDesc;

    public Button[] btnBuys;
    public Button[] btnGifts;
    public Button btnWant;
    public Button btnCancelGift;
    public Button btnClose;

    public Image[] imgMoneys;
    public Image imgItem;
    public Image imgItemBg;
    public Image imgVip;

    /// <summary>
    /// Receives the origin and bonus values returned by NetManager.RubyInformation in
    /// RequestRbInfo.
    /// </summary>
    public BonusPaymentHolder bonusRbInfo;

    /// <summary>
    /// Friend picker for gifts; RequestFriendInfo gives it the filtered friend list and sets
    /// ShowConfirmMsg as its gift listener, so picking a friend continues the gift flow.
    /// </summary>
    public ExtendScrollGiftTarget targetGrid;
    public DropdownControllable dropdownCtrl;
    public ExtendScrollUseCoupon couponGrid;
    public GameObject couponGroup;

    /// <summary>
    /// The dropdown's current choice, reset by UpdateDropdownCoupon; UpdateSlot shows gift buttons
    /// only while this is NOT.
    /// </summary>
    public UsePayType curCouponType;

    #region Define

    readonly static Vector3[] ITEM_SLOT_POSITION = new[]
    {
        new Vector3(5.0f, -121f, 0f),
        new Vector3(5.0f, -151f, 0f)
    };

    public delegate void OnSelectCouponCallback(Coupon pCouponData, bool pToggleActive);

    /// <summary>
    /// The order of members matters beyond this class: OnSendBuyItem sends (int)purchaseType to the
    /// server, so ItemDay goes as 2, ItemHour as 3, ItemInf as 4 and ItemGift as 7, and reordering
    /// changes what is sent.
    /// </summary>
    public enum PurchaseType
    {
        Costume
        , PetOrDJ
        , ItemDay
        , ItemHour
        , ItemInf
        , Brand
        , BrandPD
        , ItemGift
    }

    /// <summary>
    /// SetDropDown loops over these values by number and builds text keys from the lowercased
    /// names, such as "shop_pop_ticket". Renaming or reordering them changes both the dropdown
    /// labels and the mapping from option index back to pay type.
    /// </summary>
    public enum UsePayType
    {
        NOT
        , TICKET
        , COUPON
    }
    #endregion

    /// <summary>
    /// Chooses the period list in BuildPeriodSlots and UpdatePrice, and through IsItem whether the
    /// item or the costume purchase path runs.
    /// </summary>
    PurchaseType purchaseType;

    /// <summary>
    /// initPriceType is fixed by InitData from the item. nowPriceType moves to Ticket or Gift while
    /// the popup is open and returns to initPriceType through the dropdown or the cancel-gift
    /// button.
    /// </summary>
    ShopHelper.PriceType nowPriceType;
    ShopHelper.PriceType initPriceType;

    /// <summary>
    /// bBuyable decides whether buy buttons show at all. bBuyInteractable only greys them out once
    /// the surprise-sale buy count reaches its maximum.
    /// </summary>
    bool bBuyable;
    bool bBuyInteractable;
    bool bGiftable;
    bool bTicketable;

    /// <summary>
    /// Sale percentages indexed by period slot: three entries for costumes and two for items. The
    /// _s array is added on top except for gift pricing, and any positive entry in it makes a self
    /// purchase go through the cart path in OnSendBuyCostume.
    /// </summary>
    int[] eventSaleRates;
    int[] eventSaleRates_s;

    UIHelper.Money revalueType;
    float revalue;
    UIHelper.PartsCostume parts;

    string itemID;
    string gender;
    UIHelper.Period buyPeriod;

    /// <summary>
    /// Written by OnBuy or OnGift; ShowConfirmMsg checks it against the balance or ticket count,
    /// and the send methods pass it to the server.
    /// </summary>
    int buyPrice;
    int setID;
    /// <summary>
    /// -1 for costumes and the item's ItemType as an int for items; UpdateBadges uses itemType
    /// &gt;= 0 to leave the fashion sale off for items.
    /// </summary>
    int itemType;

    /// <summary>
    /// Null for items, so every read of it outside the costume-only paths is guarded by a null
    /// check.
    /// </summary>
    ShopHelper.CostumeShopParam shopItem;

    /// <summary>
    /// Both are zeroed by UpdateDropdownCoupon each time the pay type changes and set again only by
    /// OnSelectCoupon.
    /// </summary>
    int couponSale;
    int coupon_seq;
    bool bNew;
    bool bHot;

    #region Event function

    public void SetCloseListener(Action pCallback)
    {
        onCloseCallback = pCallback;
    }

    public void SetRefreshItemListListener(Action pCallback)
    {
        onRefreshItemListCallback = pCallback;
    }

    #endregion
    /// <summary>
    /// The REFRESH_PROFILE listener added here is removed in OnLeave. Purchases dispatch that
    /// event, which refreshes the VIP line and prices while the popup stays open.
    /// </summary>
    public override void OnEnter()
    {
        CustomEventManager.AddEventListener(CustomEvt.REFRESH_PROFILE, RefreshVipSaleInfo);
        SetInteraction();
    }

    public override void OnLeave()
    {
        CustomEventManager.RemoveEventListener(CustomEvt.REFRESH_PROFILE, RefreshVipSaleInfo);
        base.OnLeave();
        // The close callback runs after base.OnLeave, and is then cleared so the next use of the
        // popup has to set it again.
        if (onCloseCallback != null)
        {
            onCloseCallback();
        }

        onCloseCallback = null;

        // RefreshVipSaleInfo compares nowPriceType with initPriceType. Resetting it here keeps a
        // License or Brand type from the last item out of that comparison until InitData runs
        // again.
        initPriceType = ShopHelper.PriceType.Normal;
    }

    #region Initialize

    void SetInteraction()
    {
        // Every button has its listeners removed before one is added, so entering the popup
        // repeatedly does not stack handlers.
        btnClose.onClick.RemoveAllListeners();
        btnClose.onClick.AddListener(delegate ()
        {
            SingletonWithMono<PopupManager>.Instance.ClosePopup();
        });
        btnWant.onClick.RemoveAllListeners();

        // Closes this popup before opening the mail popup in send mode, which is given the current
        // itemID.
        btnWant.onClick.AddListener(delegate ()
        {
            SingletonWithMono<PopupManager>.Instance.ClosePopup();

            var tPopup = SingletonWithMono<PopupManager>.Instance.OpenPopup<PopMail>();
            tPopup.SetMode(PopMail.MailMode.SEND, -1, -1, string.Empty, string.Empty, false, itemID, false);
        });

        btnCancelGift.onClick.RemoveAllListeners();
        // Leaves the gift view by going back to the item's own price type, which shows the normal
        // panel again.
        btnCancelGift.onClick.AddListener(delegate ()
        {
            UpdatePriceType(initPriceType);
        });
    }

    /// <summary>
    /// Builds the pay-type options unless the item does not use them. Every path ends with
    /// UpdateDropdownCoupon(NOT), so the popup always opens in the item's own price type with no
    /// coupon.
    /// </summary>
    void SetDropDown(bool noUseDropdown)
    {
        dropdownCtrl.ClearOptions();

        if (noUseDropdown == false)
        {
            var optionLists = new List<DropdownControllable.OptionData>();
            for (int i = 0; i < (int)UsePayType.COUPON + 1; ++i)
            {
                // The TICKET option is left out when the item can't be bought with tickets, which
                // shifts COUPON down to option index 1.
                if (bTicketable == false && i == (int)UsePayType.TICKET) continue;

                optionLists.Add(new DropdownControllable.OptionData(new List<string>() { NetTable.GetUITxt(string.Format("shop_pop_{0}", (UsePayType)i).ToLower()) }));
            }

            dropdownCtrl.AddOptions(optionLists);
            dropdownCtrl.onValueChanged.RemoveAllListeners();
            dropdownCtrl.onValueChanged.AddListener(delegate (int pValue)
            {
                // Maps the option index back to a pay type. With bTicketable false the options are
                // [NOT, COUPON], so pValue 1 becomes 2 (COUPON) and pValue 0 stays NOT. With
                // tickets allowed the index is used as is.
                UpdateDropdownCoupon((UsePayType)(bTicketable == false && pValue > 0 ? pValue + 1 : pValue));
            });

            // When the dropdown already shows option 0 the handler is called directly. Otherwise
            // the value is set to 0 and the listener added above is relied on to make the same
            // call.
            var selectNo = 0;
            if (dropdownCtrl.value == selectNo)
            {
                UpdateDropdownCoupon(UsePayType.NOT);
            }
            else
            {
                dropdownCtrl.value = selectNo;
            }
        }
        else
        {
            UpdateDropdownCoupon(UsePayType.NOT);
        }

        dropdownCtrl.gameObject.SetActive(noUseDropdown == false);
    }

    /// <summary>
    /// Clears any coupon choice first, so switching pay type never carries a coupon discount over.
    /// For COUPON the coupon grid is bound to OnSelectCoupon, and prices stay at the item's own
    /// type until a coupon is picked.
    /// </summary>
    public void UpdateDropdownCoupon(UsePayType pType)
    {
        couponSale = coupon_seq = 0;
        curCouponType = pType;
        var use_coupon = (pType == UsePayType.COUPON);
        couponGroup.SetActive(use_coupon);
        UpdateBadges();

        switch (pType)
        {
            case UsePayType.NOT:
                UpdatePriceType(initPriceType);
                break;
            case UsePayType.TICKET:
                UpdatePriceType(ShopHelper.PriceType.Ticket);
                break;
            case UsePayType.COUPON:
                couponGrid.SetCondition(initPriceType, OnSelectCoupon);
                UpdatePriceType(initPriceType);
                break;
        }
    }

    /// <summary>
    /// Sets up the popup for a costume, pet or DJ box. The order matters: bTicketable must be set
    /// before SetCostumeSaleData, which may turn it off, and purchaseType must be set before
    /// RefreshVipSaleInfo and BuildItemSlot, which rebuild slots from it.
    /// </summary>
    public void InitData(ShopHelper.CostumeShopParam pCostume, bool isGift = true)
    {
        nowPriceType = initPriceType = ShopHelper.GetPriceType(pCostume.viewType);

        itemID = pCostume.itemID;
        gender = pCostume.gender;

        revalueType = UIHelper.ConvertToMoney(pCostume.revalue_type);
        revalue = pCostume.revalue;

        // A costume can be bought when it has no gender, when its gender matches the user's sex,
        // or when its gender is "a".
        bBuyable = string.IsNullOrEmpty(pCostume.gender) || pCostume.gender.Equals(NetManager.user.sex) || pCostume.gender.Equals("a");
        // Gifting needs the isGift argument, the iOS option off, and an item priced in rb.
        bGiftable = isGift == true && !NetManager.EnableIOSOption && pCostume.revalue_type.Equals(UIHelper.Money.rb.ToString());
        // Ticket payment needs a ticket-capable part, a currency other than fc, a buyable gender,
        // no set id, and a price type other than Brand.
        bTicketable = ShopHelper.IsTicketBuyable(pCostume.parts) && revalueType != UIHelper.Money.fc && bBuyable && pCostume.set_id == 0 && initPriceType != ShopHelper.PriceType.Brand;

        parts = pCostume.parts;

        setID = pCostume.set_id;
        itemType = -1;

        shopItem = pCostume;
        // A surprise-sale item stays clickable only while ShopHelper.SurpriseBuyCnt is below
        // MAX_SURPRISE_BUY_CNT; other items are always clickable.
        bBuyInteractable = !shopItem.IsSurpriseSaleItem || ShopHelper.SurpriseBuyCnt < ShopHelper.MAX_SURPRISE_BUY_CNT;

        SetCostumeSaleData();

        var isPet = (pCostume.itemType == ShopHelper.CostumeType.pet) || (pCostume.itemType == ShopHelper.CostumeType.djbox);
        // Brand items split into Brand and BrandPD by whether they are a pet or DJ box; all other
        // costumes split into PetOrDJ and Costume the same way.
        purchaseType = initPriceType == ShopHelper.PriceType.Brand ? (isPet ? PurchaseType.BrandPD : PurchaseType.Brand) : (isPet ? PurchaseType.PetOrDJ : PurchaseType.Costume);
        // If the popup is active and still in its initial price type, this already runs
        // UpdatePriceType once; BuildItemSlot then runs it again through the dropdown.
        RefreshVipSaleInfo();

        BuildItemSlot(pCostume.itemName, pCostume.iconPath, pCostume.IsActionEmot, pCostume.set_id);

        UpdateBg();
    }

    /// <summary>
    /// Sets up the popup for a consumable item: no gender, no set, no tickets, no shopItem and no
    /// costume parts. Those values send it down the item branches of the price, badge and purchase
    /// methods.
    /// </summary>
    public void InitData(ShopHelper.ItemShopParam pItem)
    {
        itemID = pItem.itemID;
        gender = string.Empty;
        setID = 0;
        nowPriceType = initPriceType = ShopHelper.PriceType.Normal;

        itemType = (int)pItem.itemType;
        shopItem = null;
        // Gift items can't be bought for oneself; BuildItemSlot still shows the wish button for
        // them when gifting is allowed.
        bBuyable = (pItem.itemType != ShopHelper.ItemType.ItemGift);
        bGiftable = !NetManager.EnableIOSOption && pItem.revalueType == UIHelper.Money.rb;
        bTicketable = false;
        bBuyInteractable = true;

        revalue = pItem.revalue;
        revalueType = pItem.revalueType;
        parts = UIHelper.PartsCostume.none;

        SetItemSaleData(itemID);

        switch (pItem.itemType)
        {
            case ShopHelper.ItemType.ItemDay:
                purchaseType = PurchaseType.ItemDay;
                break;
            case ShopHelper.ItemType.ItemHour:
                purchaseType = PurchaseType.ItemHour;
                break;
            case ShopHelper.ItemType.ItemInf:
                purchaseType = PurchaseType.ItemInf;
                break;
            case ShopHelper.ItemType.ItemGift:
                purchaseType = PurchaseType.ItemGift;
                break;
        }

        RefreshVipSaleInfo();

        var iconPath = UIHelper.GetIconPath(UIHelper.ICO.item, pItem.thumb);
        var title = NetTable.GetObjTxtTitle(pItem.itemID);

        BuildItemSlot(title, iconPath);

        UpdateBg();
    }
    #endregion

    /// <summary>
    /// Reads the badge and the per-period sale rates of the costume. The three entries follow the
    /// slot order of the default costume periods (w, m, i).
    /// </summary>
    void SetCostumeSaleData()
    {
        bNew = shopItem.badgeType == ShopHelper.BadgeType.n;

        // A new-badge costume keeps ticket payment only when the server flag
        // EnableNewCostumeTicketBuy allows it.
        if (bNew && bTicketable)
        {
            bTicketable = NetManager.EnableNewCostumeTicketBuy;
        }

        bHot = shopItem.badgeType == ShopHelper.BadgeType.h;
        eventSaleRates = new int[] { shopItem.sale_pw, shopItem.sale_pm, shopItem.sale_pi };
        eventSaleRates_s = new int[] { shopItem.sale_sw, shopItem.sale_sm, shopItem.sale_si };
    }

    /// <summary>
    /// Item badges are matched by substring in the product's badge string. A missing product gives
    /// zero rates and no badges. The _s rates are always two zeros for items, so items get no extra
    /// sale.
    /// </summary>
    void SetItemSaleData(string pItemId)
    {
        var product = ShopHelper.GetItemProduct(pItemId);

        if (product != null)
        {
            bNew = product.badge.Contains("n");
            bHot = product.badge.Contains("h");
            eventSaleRates = new[] { product.sale_s, product.sale_l };
        }
        else
        {
            bNew = false;
            bHot = false;
            eventSaleRates = new int[2];
        }

        eventSaleRates_s = new int[2];
    }

    /// <summary>
    /// Fills the name, action-emote mark and set-part markers, then builds the dropdown.
    /// SetDropDown triggers the first full price and slot build.
    /// </summary>
    void BuildItemSlot(string pName, string pPath, bool pActionEmot = false, int pSetID = 0)
    {
        txtItemName.text = pName;
        objAction.SetActive(pActionEmot);
        ShopHelper.UpdateSetParts(pSetID, objSetParts);

        // The wish-list button needs gifting and either a buyable item or a gift-only item.
        btnWant.gameObject.SetActive(bGiftable && (bBuyable || purchaseType == PurchaseType.ItemGift));

        // && binds tighter than ||, so the dropdown is left out for every item (parts none) and
        // for costumes whose view type is a license product.
        var noUseDropdown = parts == UIHelper.PartsCostume.none || shopItem != null && ShopHelper.IsLicenseProduct(shopItem.viewType);

        SetDropDown(noUseDropdown);
        imgItem.sprite = ResourceManager.LoadSpriteICO(pPath);
    }

    /// <summary>
    /// A coupon that is toggled off or null resets both the discount and the coupon number to 0,
    /// and only the badge and price texts are refreshed.
    /// </summary>
    public void OnSelectCoupon(Coupon pCouponData, bool pToggleActive)
    {
        couponSale = pToggleActive && pCouponData != null ? pCouponData.GetCouponSaleRate() : 0;
        coupon_seq = pToggleActive && pCouponData != null ? pCouponData.coupon_seq : 0;

        UpdateBadges();
        UpdatePrice();
    }

    #region Update

    /// <summary>
    /// The central refresh for a mode change: description text, panels, period slots, any network
    /// fetch the mode needs, then badges and prices. Gift mode fetches friends, which chains the rb
    /// bonus fetch; License and Brand fetch the rb bonus directly.
    /// </summary>
    private void UpdatePriceType(ShopHelper.PriceType pPriceType)
    {
        nowPriceType = pPriceType;
        var isGift = nowPriceType == ShopHelper.PriceType.Gift;

        txtDesc.text = isGift == true ? NetTable.GetUITxt("store_costume_gift_notice")
              : (initPriceType == ShopHelper.PriceType.License || initPriceType == ShopHelper.PriceType.Brand ? NetTable.GetUITxt("license_notice")
              : NetTable.GetUITxt("store_costume_period_select"));
        objNormalPanel.SetActive(isGift == false);
        objGiftPanel.SetActive(isGift == true);
        objBonusInfo.SetActive(isGift == true || initPriceType == ShopHelper.PriceType.License || initPriceType == ShopHelper.PriceType.Brand);

        BuildPeriodSlots();
        if (isGift == true)
        {
            // 선물하기
            RequestFriendInfo();
        }
        else if (initPriceType == ShopHelper.PriceType.License || initPriceType == ShopHelper.PriceType.Brand)
        {
            // 라이센스
            RequestRbInfo();
        }

        UpdateBadges();
        UpdatePrice();
    }

    /// <summary>
    /// Chooses the periods shown per slot and rebinds each visible slot's buttons. Period.none
    /// leaves a slot hidden, so Brand items show their single period in the second slot. Ticket
    /// mode drops the third period of costumes and pets. For example, a Costume in Ticket mode gets
    /// [w, m] and its third slot is hidden.
    /// </summary>
    void BuildPeriodSlots()
    {
        Period[] period = null;

        switch (purchaseType)
        {
            case PurchaseType.ItemGift:
                period = new[] { Period.gift_rb_1, Period.gift_rb_3 };
                break;
            case PurchaseType.ItemDay:
                period = new[] { Period.td, Period.w };
                break;
            case PurchaseType.ItemHour:
                period = new[] { Period.oh, Period.th };
                break;
            case PurchaseType.ItemInf:
                period = new[] { Period.i };
                break;
            case PurchaseType.Brand:
                period = new[] { Period.none, Period.i };
                break;
            case PurchaseType.BrandPD:
                period = new[] { Period.none, Period.q };
                break;
            case PurchaseType.PetOrDJ:
                period = nowPriceType == ShopHelper.PriceType.Ticket ? new[] { Period.w, Period.m } : new[] { Period.w, Period.m, Period.q };
                break;
            default:
                period = nowPriceType == ShopHelper.PriceType.Ticket ? new[] { Period.w, Period.m } : new[] { Period.w, Period.m, Period.i };
                break;
        }

        var slot_count = objPeriodSlots.Length;
        for (var i = 0; i < slot_count; ++i)
        {
            // Slots beyond the list and slots holding Period.none are hidden and keep their old
            // bindings.
            bool ableToOpen = i < period.Length && period[i] != Period.none;
            objPeriodSlots[i].SetActive(ableToOpen);

            if (ableToOpen == true)
            {
                UpdateSlot(i, period[i]);
            }
        }
    }

    /// <summary>
    /// Writes the price and currency icon for each period. The lists match BuildPeriodSlots except
    /// that Ticket mode is not narrowed here, so a hidden third slot still gets a price.
    /// </summary>
    void UpdatePrice()
    {
        Period[] period = null;

        switch (purchaseType)
        {
            case PurchaseType.ItemDay:
                period = new[] { Period.td, Period.w };
                break;
            case PurchaseType.ItemHour:
                period = new[] { Period.oh, Period.th };
                break;
            case PurchaseType.ItemInf:
                period = new[] { Period.i };
                break;
            case PurchaseType.Brand:
                period = new[] { Period.none, Period.i };
                break;
            case PurchaseType.BrandPD:
                period = new[] { Period.none, Period.q };
                break;
            case PurchaseType.PetOrDJ:
                period = new[] { Period.w, Period.m, Period.q };
                break;
            case PurchaseType.ItemGift:
                period = new[] { Period.gift_rb_1, Period.gift_rb_3 };
                break;
            default:
                period = new[] { Period.w, Period.m, Period.i };
                break;
        }

        var tutorial_type = UISceneController.Instance.tutorialMgr != null && GameConfiguration.Instance.IsTutoComplete(4) == false;
        // Ticket mode prices in tickets. Otherwise the type comes from the costume's view type, or
        // from Sell for items, with the gift flag raised only for ItemGift.
        var individual_type = nowPriceType == ShopHelper.PriceType.Ticket ? ShopHelper.PriceType.Ticket : ShopHelper.GetPriceType(shopItem == null ? ShopHelper.ViewType.Sell : shopItem.viewType, purchaseType == PurchaseType.ItemGift);

        for (int i = 0; i < period.Length; ++i)
        {
            // Adds the extra _s rate unless the type is Gift. For example, a costume's second slot
            // with sale_pm 10 and sale_sm 5 is priced at 15, or at 10 under Gift pricing; slots
            // past the rate array get 0.
            var saleRate = i < eventSaleRates.Length ? (eventSaleRates[i] + (individual_type == ShopHelper.PriceType.Gift ? 0 : eventSaleRates_s[i])) : 0;
            // During the tutorial (tutorial manager present and IsTutoComplete(4) false) every
            // price reads "0".
            txtPrices[i].text = tutorial_type == true ? "0" : string.Format(NetTable.GetUITxt("common_number3"), ShopHelper.GetItemPrice(individual_type, period[i], parts, revalue, saleRate, IsItem(), revalueType == UIHelper.Money.fc, couponSale));
            imgMoneys[i].sprite = nowPriceType == ShopHelper.PriceType.Ticket ? ResourceManager.LoadSpriteICO(ShopHelper.GetTicketIconPathFromParts(parts)) : SprRefer.Instance.GetMoneySprite(revalueType.ToString());
        }
    }

    /// <summary>
    /// pIdx and pPeriod are parameters, so each slot's click handlers capture their own index and
    /// period.
    /// </summary>
    void UpdateSlot(int pIdx, Period pPeriod)
    {
        btnBuys[pIdx].interactable = bBuyInteractable;
        btnBuys[pIdx].image.sprite = SprRefer.Instance.GetButtonBg(bBuyInteractable ? SprRefer.BUTTON_BG.BLUE : SprRefer.BUTTON_BG.GRAY);
        btnBuys[pIdx].gameObject.SetActive(bBuyable);
        btnBuys[pIdx].onClick.RemoveAllListeners();
        if (bBuyable)
            btnBuys[pIdx].onClick.AddListener(delegate () { OnBuy(pIdx, pPeriod); });

        // Gift buttons show only when gifting is allowed and no ticket or coupon is chosen. Their
        // click handler is bound only outside Ticket mode.
        btnGifts[pIdx].gameObject.SetActive(bGiftable && curCouponType == UsePayType.NOT);
        btnGifts[pIdx].onClick.RemoveAllListeners();
        if (bGiftable && nowPriceType != ShopHelper.PriceType.Ticket)
            btnGifts[pIdx].onClick.AddListener(delegate () { OnGift(pIdx, pPeriod); });

        var desc = GetPeriodString(pPeriod);
        txtPeriods[pIdx].text = desc;
    }

    /// <summary>
    /// The sale badge adds the first slot's rates, the coupon discount and the account-wide fashion
    /// sale. The fashion sale is left out for items, fc prices and license items. Example: sale_pw
    /// 10, sale_sw 5 and a 10 coupon give 25, capped at MAX_SALE_RATE for the label; the badge
    /// hides when the sum is 0 or less.
    /// </summary>
    void UpdateBadges()
    {
        var my_license = initPriceType == ShopHelper.PriceType.License;
        var individual_type = nowPriceType;
        var fashion_b = NetManager.FashionSaleRate <= 0 || itemType >= 0 || revalueType == UIHelper.Money.fc || my_license ? 0 : NetManager.FashionSaleRate;

        objNew.SetActive(bNew);
        objHot.SetActive(bHot);
        objLic.SetActive(my_license);
        objMotion.SetActive(shopItem != null && shopItem.hasMotion);

        // Only slot 0's rates feed the badge, whichever period the user later picks.
        var sale_values = eventSaleRates[0] + (individual_type == ShopHelper.PriceType.Gift ? 0 : eventSaleRates_s[0]) + couponSale + fashion_b;
        bool isShow = sale_values > 0;

        objSale.SetActive(isShow);
        var sale_rate = Math.Min(sale_values, ShopHelper.MAX_SALE_RATE);
        txtSale.text = isShow == true ? string.Format(NetTable.GetUITxt("store_costume_tag_sale"), sale_rate) : string.Empty;
    }

    void UpdateBg()
    {
        // Only PurchaseType.Brand gets the brand background; BrandPD uses the basic one.
        var brand = purchaseType == PurchaseType.Brand;
        imgItemBg.sprite = SprRefer.Instance.GetCostumeBg(brand ? SprRefer.Slot_BG.BRAND : SprRefer.Slot_BG.BASIC);
        rectItemSlot.anchoredPosition = ITEM_SLOT_POSITION[0];
        objBrandBg.SetActive(brand);
    }

    /// <summary>
    /// Uses the params object[] signature so it can be registered as a CustomEventManager listener.
    /// It does nothing while the popup is inactive.
    /// </summary>
    void RefreshVipSaleInfo(params object[] args)
    {
        if (gameObject == null || gameObject.activeInHierarchy == false)
        {
            return;
        }
        if (txtVip != null)
        {
            txtVip.text = string.Format(NetTable.GetUITxt("vip_sale"), NetManager.vipStatus.discount);
        }
        if (imgVip != null)
        {
            imgVip.sprite = SprRefer.Instance.GetVipIcon(NetManager.vipStatus.vip);
        }
        if (objVip != null)
        {
            objVip.SetActive(NetManager.vipStatus.discount > 0 && initPriceType != ShopHelper.PriceType.License && initPriceType != ShopHelper.PriceType.Brand);
        }
        // Prices are rebuilt only in the initial mode, so a profile refresh does not throw the
        // user out of an open Ticket or Gift view.
        if (nowPriceType == initPriceType)
        {
            UpdatePriceType(initPriceType);
        }
    }
    #endregion

    /// <summary>
    /// Shows the loader and refreshes the friend list. On success the loader stays on until
    /// RequestRbInfo's callback turns it off. On failure the view falls back to Normal only when
    /// Normal is the item's own type.
    /// </summary>
    void RequestFriendInfo()
    {
        UISceneController.Instance.TCPLoader(true);
        NetManager.FriendsRefresh(delegate (NetManager.ErrorCode errCode)
        {
            if (errCode == NetManager.ErrorCode.SUCCESS)
            {
                RequestRbInfo();

                var friendList = NetManager.invenFriends;

                // When a partner exists, they are added at the front if missing from the list, or
                // else moved to the front by sorting on a 0/1 key. List.Sort is not a stable sort,
                // so the order of the other friends may change.
                if (NetManager.user.couple_seq > 0 && NetManager.coupleUser.user_seq > 0)
                {
                    var isSearchResult = false;
                    for (int i = 0; i < friendList.Count; ++i)
                    {
                        if (friendList[i].user_seq == NetManager.coupleUser.user_seq)
                        {
                            isSearchResult = true;
                            break;
                        }
                    }

                    if (isSearchResult == false)
                    {
                        friendList.Insert(0, NetManager.coupleUser);
                    }
                    else
                    {
                        var coupleSeq = NetManager.coupleUser.user_seq;

                        friendList.Sort(delegate (Friend x, Friend y)
                        {
                            return (x.user_seq.Equals(coupleSeq) ? 0 : 1).CompareTo(y.user_seq.Equals(coupleSeq) ? 0 : 1);
                        });
                    }
                }

                // Gendered items can be gifted only to friends of the same sex; an empty gender or
                // AVATAR_GENDER.NONE skips the filter.
                if (string.IsNullOrEmpty(gender) == false && gender.Equals(AVATAR_GENDER.NONE) == false)
                {
                    var tempList = new List<Friend>();
                    for (int i = 0; i < friendList.Count; ++i)
                    {
                        if (friendList[i].sex.Equals(gender) == false)
                        {
                            continue;
                        }

                        tempList.Add(friendList[i]);
                    }

                    friendList = tempList;
                }
                // The grid's gift listener re-enters ShowConfirmMsg with the chosen friend's seq
                // and nickname.
                targetGrid.SetGiftListener(ShowConfirmMsg);
                targetGrid.SetCondition(friendList);
                targetGrid.Init();
            }
            else // 친구 리스트 조회 실패
            {
                UISceneController.Instance.TCPLoader(false);
                if (initPriceType == ShopHelper.PriceType.Normal)
                {
                    UpdatePriceType(ShopHelper.PriceType.Normal);
                }
                UISceneController.Instance.AlertBox(new AlertBox.AlertParam(AlertBox.AlertType.CONFIRM, new Vector2(700, 400), NetTable.GetSystemTxt(errCode.ToString()), 32, "message_btn_confirm", "message_btn_cancel", string.Empty, string.Empty), null);
            }
        });
    }

    /// <summary>
    /// Fetches the rb origin and bonus amounts for the bonus panel. On failure, a Normal item
    /// returns to Normal view and any other price type closes the popup; the error text is shown
    /// either way.
    /// </summary>
    void RequestRbInfo()
    {
        UISceneController.Instance.TCPLoader(true);
        NetManager.RubyInformation(delegate (NetManager.ErrorCode pErrCode, int pOrigin, int pBonus)
        {
            UISceneController.Instance.TCPLoader(false);
            if (pErrCode == NetManager.ErrorCode.SUCCESS)
            {
                bonusRbInfo.UpdateHolder(pOrigin, pBonus);
            }
            else // 루비 보너스 정보 조회 실패
            {
                if (initPriceType == ShopHelper.PriceType.Normal)
                {
                    UpdatePriceType(ShopHelper.PriceType.Normal);
                }
                else
                {
                    SingletonWithMono<PopupManager>.Instance.ClosePopup();
                }
                UISceneController.Instance.AlertBox(new AlertBox.AlertParam(AlertBox.AlertType.CONFIRM, new Vector2(700, 400), NetTable.GetSystemTxt(pErrCode.ToString()), 32, "message_btn_confirm", "message_btn_cancel", string.Empty, string.Empty), null);
            }
        });
    }

    #region Buy
    /// <summary>
    /// Only prepares a gift: it stores the period and price, then switches to the gift view. The
    /// purchase waits until a friend is picked in targetGrid. The _s rates are not added, the fc
    /// flag is always false, and a Normal item is priced as Gift while other types keep their own
    /// type.
    /// </summary>
    void OnGift(int pIdx, Period pPeriod)
    {
        txtGiftPeriod.text = GetPeriodString(pPeriod);
        buyPeriod = pPeriod;

        var sale_rate = eventSaleRates.Length > pIdx ? eventSaleRates[pIdx] : 0;
        var individual_type = initPriceType != ShopHelper.PriceType.Normal ? initPriceType : ShopHelper.PriceType.Gift;
        buyPrice = ShopHelper.GetItemPrice(individual_type, buyPeriod, parts, revalue, sale_rate, IsItem(), false, couponSale);
        txtGiftPrice.text = string.Format(NetTable.GetUITxt("common_number3"), buyPrice);

        UpdatePriceType(ShopHelper.PriceType.Gift);
    }

    /// <summary>
    /// Prices a purchase for oneself in the current mode, adding the _s rate unless in Gift mode.
    /// It then confirms with the default friend seq -1.
    /// </summary>
    void OnBuy(int pIdx, Period pPeriod)
    {
        buyPeriod = pPeriod;

        var sale_rate = eventSaleRates.Length > pIdx ? (eventSaleRates[pIdx] + (nowPriceType == ShopHelper.PriceType.Gift ? 0 : eventSaleRates_s[pIdx])) : 0;
        buyPrice = ShopHelper.GetItemPrice(nowPriceType, pPeriod, parts, revalue, sale_rate, IsItem(), revalueType == UIHelper.Money.fc, couponSale);
        ShowConfirmMsg();
    }

    /// <summary>
    /// Maps a period to its display text; the hour and rb-gift periods fill a number into a shared
    /// format, and Period.none or any unlisted period gives an empty string.
    /// </summary>
    string GetPeriodString(Period pPeriod)
    {
        string period = string.Empty;

        switch (pPeriod)
        {
            case Period.w:
                period = NetTable.GetUITxt("store_costume_purchase_7");
                break;
            case Period.m:
                period = NetTable.GetUITxt("store_costume_purchase_30");
                break;
            case Period.i:
                period = NetTable.GetUITxt("store_costume_purchase_365");
                break;
            case Period.q:
                period = NetTable.GetUITxt("store_costume_purchase_90");
                break;
            case Period.td:
                period = NetTable.GetUITxt("purchase_3day");
                break;
            case Period.oh:
                period = string.Format(NetTable.GetUITxt("item_buytime"), 1);
                break;
            case Period.th:
                period = string.Format(NetTable.GetUITxt("item_buytime"), 3);
                break;
            case Period.gift_rb_1:
                period = string.Format(NetTable.GetUITxt("ruby_present"), 1000);
                break;
            case Period.gift_rb_3:
                period = string.Format(NetTable.GetUITxt("ruby_present"), 3000);
                break;
            default:
                period = string.Empty;
                break;
        }

        return period;
    }

    /// <summary>
    /// pFriendSeq stays -1 for a purchase for oneself. Outside the tutorial the rb and dn balances,
    /// or the ticket count, are checked against buyPrice first, and a shortfall ends the flow. An
    /// empty confirmation text sends at once. In the tutorial the balance checks are skipped and a
    /// confirm without cancel always leads to the costume request.
    /// </summary>
    void ShowConfirmMsg(long pFriendSeq = -1, string pFriendNick = "")
    {
        var isTutorial = UISceneController.Instance.tutorialMgr != null && GameConfiguration.Instance.IsTutoComplete(4) == false;

        if (isTutorial == false)
        {
            if (nowPriceType != ShopHelper.PriceType.Ticket && (revalueType == UIHelper.Money.rb && NetManager.monetary.rb < buyPrice))
            {
                ShowChargePopup(true);
                return;
            }

            if (nowPriceType != ShopHelper.PriceType.Ticket && revalueType == UIHelper.Money.dn && NetManager.monetary.dn < buyPrice)
            {
                ShowChargePopup(false);
                return;
            }

            if (nowPriceType == ShopHelper.PriceType.Ticket)
            {
                var ticket_count = ShopHelper.GetTicketCountFromParts(parts);
                // >= binds tighter than ==, so this reads "ticket_count is not at least buyPrice".
                if (ticket_count >= buyPrice == false)
                {
                    var systemMsg = NetTable.GetSystemTxt("ERROR_COSTUME_TICKET_INSUFFICIENT");
                    ShowAlert(systemMsg);
                    return;
                }
            }
        }

        var message = GetBuyConfirmMsg(pFriendNick);

        if (isTutorial == false)
        {
            if (string.IsNullOrEmpty(message) == false)
            {
                UISceneController.Instance.AlertBox(new AlertBox.AlertParam(AlertBox.AlertType.SELECTABLE, new Vector2(700, 400), message, 32, "message_btn_confirm", "message_btn_cancel", string.Empty, string.Empty), delegate (AlertBox.UserSelect pSelect)
                {
                    if (pSelect == AlertBox.UserSelect.OK)
                    {
                        OnSendGift(pFriendSeq, pFriendNick);
                    }
                });
            }
            else
            {
                OnSendGift(pFriendSeq, pFriendNick);
            }
        }
        else
        {
            UISceneController.Instance.AlertBoxDisableCancel(new AlertBox.AlertParam(AlertBox.AlertType.SELECTABLE, new Vector2(700, 400), message, 32, "message_btn_confirm", "message_btn_cancel", string.Empty, string.Empty), delegate (AlertBox.UserSelect pSelect)
            {
                if (pSelect == AlertBox.UserSelect.OK)
                {
                    UISceneController.Instance.Tutorial.EnforceClickCallback();
                    OnSendBuyCostume(pFriendSeq, pFriendNick);
                }
            });
        }
    }

    /// <summary>
    /// Chooses the request for both purchases and gifts: fc prices go to the fam store, items to
    /// the item purchase, and everything else to the costume purchase.
    /// </summary>
    void OnSendGift(long pFriendSeq, string pFriendNick)
    {
        if (revalueType == UIHelper.Money.fc)
        {
            OnSendBuyFamItem();
        }
        else
        {
            if (IsItem())
            {
                OnSendBuyItem(pFriendSeq, pFriendNick);
            }
            else
            {
                OnSendBuyCostume(pFriendSeq, pFriendNick);
            }
        }
    }

    /// <summary>
    /// Builds the confirmation from the shown item name and the chosen period, and for gifts also
    /// the friend nickname. Prices not in rb use the fam-shop text, and itemType 2 (or 6 for gifts)
    /// gets its own text key.
    /// </summary>
    string GetBuyConfirmMsg(string pFriendNick)
    {
        var period = GetPeriodString(buyPeriod);
        var item = txtItemName.text;
        var msg = string.Empty;

        switch (nowPriceType)
        {
            case ShopHelper.PriceType.Normal:
            case ShopHelper.PriceType.License:
            case ShopHelper.PriceType.Brand:
                msg = string.Format(NetTable.GetUITxt(revalueType != UIHelper.Money.rb ? "fam_shop_confirm_01" : (itemType == 2 ? "item_wedding_love_confirm" : "costume_purchase_confirm"))
                          , item
                          , period);
                break;
            case ShopHelper.PriceType.Ticket:
                msg = string.Format(NetTable.GetUITxt("store_ticketconfirm")
                , item
                , period);
                break;
            case ShopHelper.PriceType.Gift:
                if (itemType == 2 || itemType == 6)
                {
                    msg = string.Format(NetTable.GetUITxt("item_wedding_love_send")
                                    , item
                                    , period
                                    , pFriendNick);
                }
                else
                {
                    msg = string.Format(NetTable.GetUITxt("store_send")
                                , item
                                , period
                                , pFriendNick);
                }
                break;
        }

        return msg;
    }

    /// <summary>
    /// Sends a costume purchase or gift. Surprise mode applies only outside Ticket mode, for a
    /// purchase for oneself (pFrSeq &lt; 0) when some _s rate is positive. Surprise orders go in
    /// the cart basket list, and other orders go in the parallel buyList and couponList.
    /// </summary>
    private void OnSendBuyCostume(long pFrSeq, string pFrNick)
    {
        var bSurprise = false;
        if (nowPriceType != ShopHelper.PriceType.Ticket && Array.Exists(eventSaleRates_s, x => x > 0))
        {
            bSurprise = pFrSeq < 0;
        }

        List<string> buyList = new List<string>();
        List<int> couponList = new List<int>();
        List<NetData.CostumeBasket> cart = new List<NetData.CostumeBasket>();
        var itemSetId = setID;

        // For a set, every piece is ordered but the coupon rides on the first piece only. For
        // example, a three-piece set with coupon 55 sends coupons [55, 0, 0].
        if (itemSetId > 0)
        {
            // 악세서리 세트
            var list = ShopHelper.GetSetItemList(itemSetId);

            if (bSurprise)
            {
                for (int i = 0; i < list.Count; ++i)
                {
                    cart.Add(new NetData.CostumeBasket { costume_id = list[i].costume_id, coupon_seq = i == 0 ? coupon_seq : 0 });
                }
            }
            else
            {
                for (int i = 0; i < list.Count; ++i)
                {
                    couponList.Add(i == 0 ? coupon_seq : 0);
                    buyList.Add(list[i].costume_id);
                }
            }
        }
        else
        {
            if (bSurprise)
            {
                cart.Add(new NetData.CostumeBasket { costume_id = itemID, coupon_seq = coupon_seq });
            }
            else
            {
                couponList.Add(coupon_seq);
                buyList.Add(itemID);
            }
        }

        UISceneController.Instance.TCPLoader(true);

        var den_price = 0;
        var ruby_price = 0;
        var license_den = 0;
        var brand_den = 0;
        var git_den_price = 0;
        var git_ruby_price = 0;
        var git_den_price_b = 0;

        // In each path buyPrice goes into the first field when the price is in rb and into the
        // second when it is in dn. The license or brand field copies it only when the first field
        // is positive and the item type matches.
        if (bSurprise == false)
        {
            den_price = revalueType == UIHelper.Money.rb ? buyPrice : 0;
            ruby_price = revalueType == UIHelper.Money.dn ? buyPrice : 0;

            if (den_price > 0)
            {
                license_den = (initPriceType == ShopHelper.PriceType.License) ? buyPrice : 0;
                brand_den = (initPriceType == ShopHelper.PriceType.Brand) ? buyPrice : 0;
            }
        }
        else
        {
            git_den_price = revalueType == UIHelper.Money.rb ? buyPrice : 0;
            git_ruby_price = revalueType == UIHelper.Money.dn ? buyPrice : 0;

            if (git_den_price > 0)
            {
                git_den_price_b = initPriceType == ShopHelper.PriceType.Brand ? buyPrice : 0;
            }
        }

        // With a tutorial manager present, den_price and ruby_price are sent as 0 and useTicket is
        // false.
        var pTutorial = UISceneController.Instance.tutorialMgr != null;
        if (pTutorial)
        {
            // 구매 가격 항상 0으로 설정
            den_price = ruby_price = 0;
        }

        var useTicket = nowPriceType == ShopHelper.PriceType.Ticket && pTutorial == false;
        NetManager.BuyCostume(buyList, buyPeriod, den_price, ruby_price, license_den, brand_den, useTicket, pFrSeq, couponList, cart, git_den_price, git_ruby_price, git_den_price_b, useTicket && shopItem.IsSurpriseSaleItem, delegate (NetManager.ErrorCode errCode)
        {
            if (errCode == NetManager.ErrorCode.SUCCESS)
            {
                UISceneController.Instance.TCPLoader(false);
                // On success the popup clears bought costumes from the cart (outside the
                // tutorial), raises REFRESH_PROFILE, refreshes the owner page and closes. It then
                // finishes the tutorial, or outside the tutorial records tutorial progress step 4.
                if (pTutorial == false && nowPriceType == ShopHelper.PriceType.Gift)
                {
                    var msg = string.Format(NetTable.GetUITxt("store_sendconfirm"), pFrNick);
                    ShowAlert(msg);
                }
                if (pTutorial == false)
                {
                    for (int buyIndex = 0; buyIndex < buyList.Count; buyIndex++)
                    {
                        GameConfiguration.Instance.RemoveCartItem(buyList[buyIndex], false);
                    }
                }
                CustomEventManager.DispatchEvent(CustomEvt.REFRESH_PROFILE);
                UpdatePage();
                SingletonWithMono<PopupManager>.Instance.ClosePopup();

                if (pTutorial == true)
                {
                    UISceneController.Instance.Tutorial.Done();
                }
                else
                {
                    GameConfiguration.Instance.SetTutoProgress(4);
                }
            }
            else
            {
                // Price, license-expiry and surprise-sale errors leave the loader on.
                // RefreshShopProduct then refetches products, and its callback turns the loader
                // off and closes the popup on success.
                if (errCode == NetManager.ErrorCode.ERROR_PRICE_DIFFERENT_0 || errCode == NetManager.ErrorCode.ERROR_PRICE_DIFFERENT_1 || errCode == NetManager.ErrorCode.ERROR_LICENSE_ITEM_EXPIRED || errCode == NetManager.ErrorCode.ERROR_SURPRISEDISCOUNT_03 || errCode == NetManager.ErrorCode.ERROR_SURPRISEDISCOUNT_04)
                {
                    UISceneController.Instance.AlertBox(new AlertBox.AlertParam(AlertBox.AlertType.CONFIRM, new Vector2(700, 400), NetTable.GetSystemTxt(errCode.ToString()), 32, "message_btn_confirm", "message_btn_cancel", string.Empty, string.Empty), null);
                    CustomEventManager.DispatchEvent(CustomEvt.EQUIP_COSTUME, true, true, shopItem, true);
                    RefreshShopProduct();
                }
                else
                {
                    UISceneController.Instance.TCPLoader(false);
                    // Shortfall errors open the matching charge prompt; any other error shows its
                    // system text.
                    if (errCode == NetManager.ErrorCode.ERROR_STORYMODE_RESULT_SHORTAGE_RUBY_1 || errCode == NetManager.ErrorCode.ERROR_LICENSE_ITEM_RB_LACK || errCode == NetManager.ErrorCode.ERROR_SURPRISEDISCOUNT_00)
                    {
                        ShowChargePopup(true);
                    }
                    else if (errCode == NetManager.ErrorCode.ERROR_DEN_LACK_1)
                    {
                        ShowChargePopup(false);
                    }
                    else
                    {
                        var alertMsg = NetTable.GetSystemTxt(errCode.ToString());
                        ShowAlert(alertMsg);
                    }
                }
            }
        });
    }

    /// <summary>
    /// Sends an fc purchase to the fam store using days: w 7, m 30, q 90, td 3, and i as 0. A set
    /// sends its set id with the set obtain type; anything else sends the itemID as a costume.
    /// </summary>
    void OnSendBuyFamItem()
    {
        int period = 0;

        switch (buyPeriod)
        {
            case Period.w:
                period = 7;
                break;
            case Period.m:
                period = 30;
                break;
            case Period.i:
                period = 0;
                break;
            case Period.q:
                period = 90;
                break;
            case Period.td:
                period = 3;
                break;
            default:
                break;
        }

        UISceneController.Instance.TCPLoader(true);
        NetManager.ReqPurchaseFromFamStore(setID <= 0 ? UIHelper.ObtainType.costume.ToString() : UIHelper.ObtainType.set.ToString()
        , setID > 0 ? setID.ToString() : itemID

        , period
        , new List<NetData.SelectSbox>()
        , delegate (NetManager.ErrorCode pErrCode, List<NetData.ObtainObj> pObtains)
        {
            UISceneController.Instance.TCPLoader(false);

            if (pErrCode == NetManager.ErrorCode.SUCCESS)
            {
                CustomEventManager.DispatchEvent(CustomEvt.REFRESH_PROFILE);
                var getItem = SingletonWithMono<PopupManager>.Instance.OpenPopup<PopGetItem>();
                // The obtained objects from the server are shown in a PopGetItem popup; this popup
                // is not closed here on success.
                getItem.SetItem(pObtains);
            }
            else
            {
                ShowAlert(NetTable.GetSystemTxt(pErrCode.ToString()));

                // A not-joined error also refreshes fam info and closes this popup after the
                // alert.
                if (pErrCode == NetManager.ErrorCode.ERROR_FAM_NOT_JOIN)
                {
                    CustomEventManager.DispatchEvent(CustomEvt.REFRESH_FAM_INFO);
                    SingletonWithMono<PopupManager>.Instance.ClosePopup();
                }
            }
        });
    }
    /// <summary>
    /// Sends an item purchase or gift. Periods become day or hour counts (td, th and gift_rb_3
    /// become 3; oh and gift_rb_1 become 1; i becomes 0). A count of 0 or less is sent as an empty
    /// string, so unlimited items go with "".
    /// </summary>
    void OnSendBuyItem(long pFrSeq, string pFrNick)
    {
        UISceneController.Instance.TCPLoader(true);

        var den_price = revalueType == UIHelper.Money.rb ? buyPrice : 0;
        var ruby_price = revalueType == UIHelper.Money.dn ? buyPrice : 0;
        int period = -1;

        switch (buyPeriod)
        {
            case Period.w:
                period = 7;
                break;
            case Period.m:
                period = 30;
                break;
            case Period.i:
                period = 0;
                break;
            case Period.q:
                period = 90;
                break;
            case Period.td:
            case Period.th:
            case Period.gift_rb_3:
                period = 3;
                break;
            case Period.oh:
            case Period.gift_rb_1:
                period = 1;
                break;
            default:
                break;
        }

        var strPeriod = period <= 0 ? string.Empty : period.ToString();
        NetManager.CostumeItemPurchase(strPeriod, itemID, (int)purchaseType, den_price, ruby_price, pFrSeq, delegate (NetManager.ErrorCode errCode, List<NetData.CostumeItem> pItemList)
        {
            if (errCode == NetManager.ErrorCode.SUCCESS)
            {
                UISceneController.Instance.TCPLoader(false);
                if (nowPriceType == ShopHelper.PriceType.Gift)
                {
                    var msg = string.Format(NetTable.GetUITxt("store_sendconfirm"), pFrNick);
                    ShowAlert(msg);
                }

                CustomEventManager.DispatchEvent(CustomEvt.REFRESH_PROFILE);
                SingletonWithMono<PopupManager>.Instance.ClosePopup();
            }
            else if (errCode == NetManager.ErrorCode.ERROR_ITEM_NOT_RUBY_BUY || errCode == NetManager.ErrorCode.ERROR_ITEM_NOT_DEN_BUY)
            {
                ShowAlert(NetTable.GetSystemTxt(errCode.ToString()));
                RefreshShopProduct();
            }
            else
            {
                UISceneController.Instance.TCPLoader(false);
                if (errCode == NetManager.ErrorCode.ERROR_ITEM_PURCHASE_RUBY_BUY)
                {
                    ShowChargePopup(true);
                }
                else if (errCode == NetManager.ErrorCode.ERROR_ITEM_PURCHASE_DEN_BUY)
                {
                    ShowChargePopup(false);
                }
                else
                {
                    ShowAlert(NetTable.GetSystemTxt(errCode.ToString()));
                }
            }
        });
    }

    /// <summary>
    /// If PopMyCoordi is the current popup, it is only flagged so it can handle the new costume
    /// itself; otherwise the owned-costume list event and the item-list callback run.
    /// </summary>
    void UpdatePage()
    {
        var currPop = SingletonWithMono<PopupManager>.Instance.GetCurrentPopup<PopMyCoordi>();
        if (currPop != null)
        {
            currPop.CompleteBuyCostume = true;
        }
        else
        {
            CustomEventManager.DispatchEvent(CustomEvt.REFRESH_OWN_COSTUME_LIST);
            if (onRefreshItemListCallback != null)
            {
                onRefreshItemListCallback();
            }
        }
    }

    /// <summary>
    /// Refetches product data after the server rejected a price. Items use CostumeItemRequest and
    /// costumes use CostumeProductsRefresh. On success the page is refreshed and the popup closes;
    /// on failure only an alert is shown and the popup stays open.
    /// </summary>
    void RefreshShopProduct()
    {
        UISceneController.Instance.TCPLoader(true);

        if (IsItem())
        {
            NetManager.CostumeItemRequest(0, new List<string>(), delegate (NetManager.ErrorCode pError, List<NetData.CostumeItemProduct> pItemList)
            {
                UISceneController.Instance.TCPLoader(false);
                if (pError == NetManager.ErrorCode.SUCCESS)
                {
                    ShopHelper.SetProductList(pItemList);
                    UpdatePage();
                    SingletonWithMono<PopupManager>.Instance.ClosePopup();
                }
                else
                {
                    ShowAlert(NetTable.GetSystemTxt(pError.ToString()));
                }
            });
        }
        else
        {
            NetManager.CostumeProductsRefresh(true, delegate (NetManager.ErrorCode error, NetData.BadgeSaleInfo pBadgeSaleInfo)
            {
                UISceneController.Instance.TCPLoader(false);

                if (error == NetManager.ErrorCode.SUCCESS)
                {
                    ShopHelper.SetProductList(pBadgeSaleInfo);
                    UpdatePage();
                    SingletonWithMono<PopupManager>.Instance.ClosePopup();
                }
                else
                {
                    ShowAlert(NetTable.GetSystemTxt(error.ToString()));
                }
            });
        }
    }

    /// <summary>
    /// Asks the user to top up rb or dn. For rb the text depends on nowPriceType (License, Brand or
    /// general), and OK opens the matching in-app store page.
    /// </summary>
    void ShowChargePopup(bool pRuby)
    {
        var iapType = pRuby ? UIStore.IAP.RUBY : UIStore.IAP.DEN;
        var msg = string.Empty;
        if (pRuby)
        {
            switch (nowPriceType)
            {
                case ShopHelper.PriceType.License:
                    msg = NetTable.GetUITxt("license_warn");
                    break;
                case ShopHelper.PriceType.Brand:
                    msg = NetTable.GetUITxt("brand_pop");
                    break;
                default:
                    msg = NetTable.GetUITxt("ruby_lack");
                    break;
            }
        }
        else
        {
            msg = NetTable.GetUITxt("den_lack");
        }

        UISceneController.Instance.AlertBox(new AlertBox.AlertParam(AlertBox.AlertType.SELECTABLE, new Vector2(700, 400), msg, 32, "message_btn_confirm", "message_btn_cancel", string.Empty, string.Empty), delegate (AlertBox.UserSelect userSelect)
        {
            if (userSelect == AlertBox.UserSelect.OK)
            {
                UISceneController.Instance.SpwanStoreIAP(iapType);
            }
        });
    }
    #endregion

    /// <summary>
    /// Plain confirm alert from the shared 700x400 parameter preset with the given text and no
    /// callback.
    /// </summary>
    void ShowAlert(string msg)
    {
        UISceneController.Instance.AlertBox(AlertBox.AlertParam.alertParam_confirm_700_400.SetContents(msg), null);
    }

    /// <summary>
    /// True for the four consumable purchase types; Costume, PetOrDJ, Brand and BrandPD follow the
    /// costume flow.
    /// </summary>
    bool IsItem()
    {
        return ((purchaseType == PurchaseType.ItemHour) || (purchaseType == PurchaseType.ItemDay) || (purchaseType == PurchaseType.ItemInf) || (purchaseType == PurchaseType.ItemGift));
    }

}
