/*
 * Shows a popup for sending a costume or shop item to another player as a gift, with one price
 * slot per offered period. InitData stores the recipient and item, then SetData sorts the item ID
 * into a store item or a costume, derives the purchase type, price type, sale rates and badge, and
 * fills the labels, background and period slots. Each active slot button opens a confirmation that
 * leads to either the item purchase request or the costume purchase request, both sending
 * targetSeq as the recipient. Those requests, and the ruby refresh hooked to REFRESH_PROFILE
 * between OnEnter and OnLeave, answer through callbacks that toggle the network loader, show
 * alerts, offer top-ups or close the popup.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using GameLib;

public class PopCostumeGift : UIBasePopup
{
    #region Variables
    //- Public ---------------------------
    public Text txtTarget;
    public Text txtItemName;
    public Text txtSale;
    public Text[] txtPrices;
    public Text[] txtPeriods;
    public Button btnClose;
    public Button[] btnGift;
    public GameObject objAction;
    public GameObject objNew;
    public GameObject objHot;
    public GameObject objLic;
    public GameObject objMotion;
    public GameObject objSale;
    public GameObject objBrandBg;
    public GameObject[] objSetParts;
    public GameObject[] objGiftSlot;
    public Image imgItem;
    public Image imgItemBg;
    public BonusPaymentHolder bonusRbInfo;

    //- Private --------------------------
    private long targetSeq;
    /// <summary>
    /// Recipient nickname, shown in txtTarget and inserted into the confirmation and success
    /// messages.
    /// </summary>
    private string targetNick;
    private string itemID;

    /// <summary>
    /// Decided by SetData; it selects the period list in BuildPeriodSlots and the background in
    /// UpdateBg, and through IsItem it decides which purchase request a confirmed gift uses.
    /// </summary>
    private PopItemBuy.PurchaseType purchaseType;
    /// <summary>
    /// Sale rates indexed by period slot; BuildPeriodSlots reads entry i for slot i and uses 0 for
    /// any slot past the array's end, so the two-entry array built on the item path leaves a third
    /// slot without a rate.
    /// </summary>
    private int[] eventSaleRates;
    private UIHelper.PartsCostume parts;
    /// <summary>
    /// Passed unchanged to ShopHelper.GetItemPrice for every slot price.
    /// </summary>
    private float revalue;
    /// <summary>
    /// Nonzero only for costumes that belong to a set; a positive value makes OnSendGiftCostume
    /// send every set member instead of itemID alone, and UpdateBaseInfo passes it on to mark the
    /// set parts.
    /// </summary>
    private int setID;
    /// <summary>
    /// Stays -1 for costumes; the item path overwrites it with the store item type, which is what
    /// makes SetData skip the costume purchase-type rule.
    /// </summary>
    private int itemType;
    private ShopHelper.PriceType priceType;
    private ShopHelper.BadgeType badgeType;
    #endregion

    #region CallBacks
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public override void OnEnter()
    {
        // SetInteraction clears the close button's listeners before adding one, so entering the
        // popup again does not stack close handlers.
        SetInteraction();
        // Paired with the removal in OnLeave, so a profile refresh updates the ruby holder only
        // while this popup is entered.
        CustomEventManager.AddEventListener(CustomEvt.REFRESH_PROFILE, RefreshRuby);
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public override void OnLeave()
    {
        CustomEventManager.RemoveEventListener(CustomEvt.REFRESH_PROFILE, RefreshRuby);
        base.OnLeave();
    }
    #endregion

    #region Initialize
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    void SetInteraction()
    {
        btnClose.onClick.RemoveAllListeners();
        btnClose.onClick.AddListener(() =>
        {
            SingletonWithMono<PopupManager>.Instance.ClosePopup();
        });
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public void InitData(long pTargetSeq, string pTargetNick, string pItemID, int pOriginRb, int pBonusRb)
    {
        targetSeq = pTargetSeq;
        // The nickname goes to both the label and targetNick in one chained assignment.
        txtTarget.text = targetNick = pTargetNick;
        itemID = pItemID;
        // SetData has to run before any slot price exists, since it sets the purchase type, price
        // type and sale rates that BuildPeriodSlots uses.
        SetData();
        UpdateRubyInfo(pOriginRb, pBonusRb);
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    void RefreshRuby(params object[] args)
    {
        // Asks the server for the current ruby balances; on OK the bonus holder is redrawn with
        // the returned original and bonus amounts, and any other code is shown as its system text.
        NetManager.RubyInformation((pErrCode, pOrigin, pBonus) =>
        {
            UISceneController.Instance.TCPLoader(false);
            switch (pErrCode)
            {
                case NetManager.ErrorCode.OK:
                    UpdateRubyInfo(pOrigin, pBonus);
                    break;
                default:
                    ShowAlert(NetTable.GetSystemTxt(pErrCode.ToString()));
                    break;
            }
        });
    }
    #endregion

    #region UI Control
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    void SetData()
    {
        bool isItem = false;
        bool isEmot = false;
        string itemName = string.Empty;
        string iconPath = string.Empty;
        // Resets per-item state so a reused popup does not keep the set, type or purchase kind of
        // a previous item.
        setID = 0;
        purchaseType = PopItemBuy.PurchaseType.Costume;
        itemType = -1;

        var cosPartsType = UIHelper.GetCostumeType(itemID);
        // IDs beginning with one of these four letters take the store-item path; every other ID is
        // read as a costume through BaseCostumeParam.
        if (itemID.StartsWith("i") || itemID.StartsWith("v") || itemID.StartsWith("p") || itemID.StartsWith("r"))
        {
            isItem = true;
            var itemParam = NetTable.GetItemStoreParam(itemID);

            itemName = NetTable.GetObjTxtTitle(itemID);
            parts = UIHelper.PartsCostume.none;
            revalue = itemParam.revalue;
            itemType = itemParam.item_type;
            iconPath = UIHelper.GetIconPath(UIHelper.ICO.item, itemParam.thumb);
            // Only these four store item types remap the purchase type; any other type keeps the
            // Costume value set above.
            ShopHelper.ItemType shopType = (ShopHelper.ItemType)itemParam.item_type;
            priceType = ShopHelper.PriceType.Gift;
            switch (shopType)
            {
                case ShopHelper.ItemType.ItemDay:
                    purchaseType = PopItemBuy.PurchaseType.ItemDay;
                    break;
                case ShopHelper.ItemType.ItemHour:
                    purchaseType = PopItemBuy.PurchaseType.ItemHour;
                    break;
                case ShopHelper.ItemType.ItemInf:
                    purchaseType = PopItemBuy.PurchaseType.ItemInf;
                    break;
                case ShopHelper.ItemType.ItemGift:
                    purchaseType = PopItemBuy.PurchaseType.ItemGift;
                    break;
            }
        }
        else
        {
            var costumeParam = BaseCostumeParam.GetCostumeParam(cosPartsType, itemID);

            parts = costumeParam.convertParts;
            revalue = costumeParam.revalue;
            itemName = costumeParam.itemName;
            iconPath = costumeParam.iconPath;
            setID = costumeParam.GetValue<int>("set_id");
            isEmot = costumeParam.isEmoticon;
            priceType = ShopHelper.GetPriceType(costumeParam.view, true);

            // On the costume path, badgeType and the three event sale rates come from this call;
            // the remaining out values are not used here.
            ShopHelper.GetCostumeProduct((ShopHelper.ViewType)costumeParam.view, itemID, out badgeType, out int saleRate0, out int saleRate1, out int saleRate2, out int chara, out int cosrate, out int hairrate);
            eventSaleRates = new int[] { saleRate0, saleRate1, saleRate2 };
        }

        // Example: a costume with priceType Brand and parts c gets BrandPD, and with parts other
        // than c or d it gets Brand; a non-brand costume with parts c or d gets PetOrDJ, and any
        // other gets Costume.
        if (itemType < 0)
        {
            bool isBasket = parts == UIHelper.PartsCostume.c || parts == UIHelper.PartsCostume.d;
            purchaseType =
                priceType == ShopHelper.PriceType.Brand ? (isBasket ? PopItemBuy.PurchaseType.BrandPD : PopItemBuy.PurchaseType.Brand) :
                (isBasket ? PopItemBuy.PurchaseType.PetOrDJ : PopItemBuy.PurchaseType.Costume);
        }

        // Order matters: UpdateProductInfo reads the eventSaleRates filled above and, on the item
        // path, replaces it and badgeType; UpdateBg and BuildPeriodSlots then read the final
        // purchaseType.
        UpdateProductInfo(isItem);
        UpdateBaseInfo(itemName, iconPath, setID, isEmot);
        UpdateBg();
        BuildPeriodSlots();
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    void UpdateProductInfo(bool pItem)
    {
        // Looked up on both paths only to decide whether the motion marker shows; a null result
        // hides it.
        var costumeParam = NetTable.GetAvatarCostumeParam(itemID);
        if (pItem)
        {
            var itemProduct = ShopHelper.GetItemProduct(itemID);
            var isItemNull = itemProduct == null;
            // A missing product entry gives badge x, no sale tag and a zero-filled two-slot rate
            // array.
            badgeType = isItemNull ? ShopHelper.BadgeType.x : ShopHelper.GetBadgeTypeFromString(itemProduct.badge);
            int itemSaleRate = isItemNull ? 0 : itemProduct.sale_s;
            objLic.SetActive(false);
            objMotion.SetActive(costumeParam != null && costumeParam.hasMotion);

            bool isItemSale = itemSaleRate > 0;
            objSale.SetActive(isItemSale);
            txtSale.text = !isItemSale ? string.Empty :
                string.Format(NetTable.GetUITxt("store_costume_tag_sale"), itemSaleRate);
            // Slot 0 gets the short sale rate and slot 1 the long one.
            eventSaleRates = isItemNull ? new int[2] : new int[] { itemProduct.sale_s, itemProduct.sale_l };
        }
        else
        {
            bool isLicense = priceType == ShopHelper.PriceType.License;
            // License costumes ignore the global fashion sale; other costumes add it on top of the
            // first event rate.
            var saleRate = !isLicense ? NetManager.FashionSaleRate : 0;
            objLic.SetActive(isLicense);
            objMotion.SetActive(costumeParam != null && costumeParam.hasMotion);

            // Example: an event rate of 10 plus a fashion rate of 15 gives 25, so the sale tag
            // shows; the figure printed on it is then capped, so a sum above
            // ShopHelper.MAX_SALE_RATE displays the cap.
            int originalSaleRate = eventSaleRates[0] + saleRate;
            bool isSale = originalSaleRate > 0;
            objSale.SetActive(isSale);
            int finalSaleRate = Math.Min(eventSaleRates[0] + saleRate, ShopHelper.MAX_SALE_RATE);
            txtSale.text = !isSale ? string.Empty :
                string.Format(NetTable.GetUITxt("store_costume_tag_sale"), finalSaleRate);
        }

        //new - hot tags
        objNew.SetActive(badgeType == ShopHelper.BadgeType.n);
        // Badge n shows only the new marker and h only the hot marker; any other badge, such as x
        // for a missing item product, hides both.
        objHot.SetActive(badgeType == ShopHelper.BadgeType.h);
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    void UpdateBaseInfo(string pItemName, string pIconPath, int pSetID, bool pActionEmot)
    {
        txtItemName.text = pItemName;
        // A set ID of 0 is passed for store items and for costumes outside a set; how objSetParts
        // reacts is up to ShopHelper.UpdateSetParts.
        ShopHelper.UpdateSetParts(pSetID, objSetParts);
        objAction.SetActive(pActionEmot);
        // The item path builds pIconPath from the thumb field, while the costume path takes the
        // costume param's own icon path.
        imgItem.sprite = ResourceManager.LoadSpriteICO(pIconPath);
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    void UpdateRubyInfo(int pOriginRb, int pBonusRb)
    {
        bonusRbInfo.UpdateHolder(pOriginRb, pBonusRb);
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    void UpdateBg()
    {
        // Only the Brand purchase type gets the brand background; BrandPD uses the basic one.
        bool isBrand = purchaseType == PopItemBuy.PurchaseType.Brand;
        objBrandBg.SetActive(isBrand);
        imgItemBg.sprite = SprRefer.Instance.GetCostumeBg(isBrand ? SprRefer.Slot_BG.BRAND : SprRefer.Slot_BG.BASIC);
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    void BuildPeriodSlots()
    {
        UIHelper.Period[] periodArr = null;
        // Each case lists the offered periods in order, one per slot; Brand and BrandPD start with
        // none, which hides slot 0 and shows their real period in slot 1.
        switch (purchaseType)
        {
            case PopItemBuy.PurchaseType.ItemDay:
                periodArr = new UIHelper.Period[] { UIHelper.Period.td, UIHelper.Period.w };
                break;
            case PopItemBuy.PurchaseType.ItemHour:
                periodArr = new UIHelper.Period[] { UIHelper.Period.oh, UIHelper.Period.th };
                break;
            case PopItemBuy.PurchaseType.ItemInf:
                periodArr = new UIHelper.Period[] { UIHelper.Period.i };
                break;
            case PopItemBuy.PurchaseType.Brand:
                periodArr = new UIHelper.Period[] { UIHelper.Period.none, UIHelper.Period.i };
                break;
            case PopItemBuy.PurchaseType.BrandPD:
                periodArr = new UIHelper.Period[] { UIHelper.Period.none, UIHelper.Period.q };
                break;
            case PopItemBuy.PurchaseType.PetOrDJ:
                periodArr = new UIHelper.Period[] { UIHelper.Period.w, UIHelper.Period.m, UIHelper.Period.q };
                break;
            case PopItemBuy.PurchaseType.ItemGift:
                periodArr = new UIHelper.Period[] { UIHelper.Period.gift_rb_1, UIHelper.Period.gift_rb_3 };
                break;
            default:
                periodArr = new UIHelper.Period[] { UIHelper.Period.w, UIHelper.Period.m, UIHelper.Period.i };
                break;
        }

        for (int i = 0; i < objGiftSlot.Length; i++)
        {
            // Slots beyond the list length or holding none are hidden and get no listener or
            // texts.
            bool isActive = i < periodArr.Length && periodArr[i] != UIHelper.Period.none;
            // A for loop has one shared i, so the click lambda captures this per-iteration copy;
            // capturing i would make every button read the index left after the loop ends.
            int idx = i;

            objGiftSlot[i].SetActive(isActive);
            if (isActive)
            {
                // The sale rate comes from the matching index of eventSaleRates; a null array or a
                // missing index means a rate of 0 for that slot.
                int saleRate = (eventSaleRates != null && idx < eventSaleRates.Length) ? eventSaleRates[idx] : 0;
                bool isItem = IsItem(periodArr[idx]);

                // The computed price is captured by the click handler, so the confirmation and the
                // request use the figure shown on the slot rather than a recomputed one.
                int itemPrice = ShopHelper.GetItemPrice(priceType, periodArr[i], parts, revalue, saleRate, isItem, false, 0);
                txtPrices[idx].text = String.Format(NetTable.GetUITxt("common_number3"), itemPrice);
                // Old listeners are cleared so running SetData again on the same popup does not
                // fire several confirmations per click.
                btnGift[idx].onClick.RemoveAllListeners();
                btnGift[idx].onClick.AddListener(() =>
                {
                    ShowConfirmMsg(periodArr[idx], itemPrice);
                });

                string periodString = GetPeriodString(periodArr[i]);
                txtPeriods[idx].text = periodString;
            }
        }
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    void ShowConfirmMsg(UIHelper.Period pPeriod, int pPrice)
    {
        // Compares against the cached ruby balance in NetManager.monetary; a price above it opens
        // the ruby top-up prompt instead of a confirmation.
        if (pPrice > NetManager.monetary.rb)
        {
            ShowChargePopup(true);
            return;
        }
        string periodStr = GetPeriodString(pPeriod);
        // itemType 2 picks a separate message key; both keys take the item name, period text and
        // nickname in that order.
        string txt = String.Format(itemType == 2 ? NetTable.GetUITxt("item_wedding_love_send") : NetTable.GetUITxt("store_send"),
            txtItemName.text, periodStr, targetNick);

        UISceneController.Instance.AlertBox(new AlertBox.AlertParam(
            AlertBox.AlertType.SELECTABLE, new Vector2(700, 400), txt, 32,
            "message_btn_confirm", "message_btn_cancel"), (AlertBox.UserSelect userSelect) =>
            {
                if (userSelect == AlertBox.UserSelect.select)
                {
                    // IsItem decides the request: store items use CostumeItemPurchase, costumes
                    // use BuyCostume.
                    if (IsItem(pPeriod)) OnSendGiftItem(pPeriod, pPrice);
                    else OnSendGiftCostume(pPeriod, pPrice);
                }
            });
    }
    #endregion

    #region Api Procedure
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    void OnSendGiftCostume(UIHelper.Period pPeriod, int pPrice)
    {
        List<string> costumeList = new List<string>();
        List<int> priceList = new List<int>();
        // For a set, every costume ID of the set is sent with a per-entry price of 0; otherwise
        // the list holds itemID alone.
        if (setID > 0)
        {
            var setItems = ShopHelper.GetSetItemList(setID);
            for (int i = 0; i < setItems.Count; i++)
            {
                priceList.Add(0);
                costumeList.Add(setItems[i].costume_id);
            }
        }
        else
        {
            priceList.Add(0);
            costumeList.Add(itemID);
        }
        // Example: a 500 ruby license gift sends price 0 and sale_s 500, a 500 ruby brand gift
        // sends price 0 and sale_l 500, and any other price type sends price 500 with both at 0.
        int sale_s = priceType == ShopHelper.PriceType.License ? pPrice : 0;
        int sale_l = priceType == ShopHelper.PriceType.Brand ? pPrice : 0;
        int price = pPrice - sale_s - sale_l;

        // The loader stays on until the callback turns it off, or, for the price and discount
        // errors, until RefreshShopProduct's own callback does.
        UISceneController.Instance.TCPLoader(true);
        NetManager.BuyCostume(costumeList, pPeriod, price, 0, sale_s, sale_l,
            false, targetSeq,
            priceList, new List<NetData.CostumeBasket>(),
            0, 0, 0, false, (errCode) =>
            {
                switch (errCode)
                {
                    // These three codes are treated as a ruby shortage and open the ruby top-up
                    // prompt.
                    case NetManager.ErrorCode.ERROR_STORYMODE_RESULT_SHORTAGE_RUBY_1:
                    case NetManager.ErrorCode.ERROR_LICENSE_ITEM_RB_LACK:
                    case NetManager.ErrorCode.ERROR_SURPRISEDISCOUNT_00:
                        UISceneController.Instance.TCPLoader(false);
                        ShowChargePopup(true);
                        break;
                    case NetManager.ErrorCode.OK:
                        UISceneController.Instance.TCPLoader(false);
                        string msg = String.Format(NetTable.GetUITxt("store_sendconfirm"), targetNick);
                        ShowAlert(msg);
                        // REFRESH_PROFILE is dispatched before ClosePopup, so profile listeners
                        // can fetch new balances after the gift.
                        CustomEventManager.DispatchEvent(CustomEvt.REFRESH_PROFILE);
                        SingletonWithMono<PopupManager>.Instance.ClosePopup();
                        break;
                    case NetManager.ErrorCode.ERROR_PRICE_DIFFERENT_0:
                    case NetManager.ErrorCode.ERROR_PRICE_DIFFERENT_1:
                    case NetManager.ErrorCode.ERROR_LICENSE_ITEM_EXPIRED:
                    case NetManager.ErrorCode.ERROR_SURPRISEDISCOUNT_03:
                    case NetManager.ErrorCode.ERROR_SURPRISEDISCOUNT_04:
                    case NetManager.ErrorCode.ERROR_SURPRISEDISCOUNT_05:
                        // Price and discount mismatch codes alert the user, then reload the
                        // costume product list, which closes this popup when the reload succeeds.
                        UISceneController.Instance.AlertBox(new AlertBox.AlertParam(
                           AlertBox.AlertType.CONFIRM, new Vector2(700, 400), NetTable.GetSystemTxt(errCode.ToString()), 32,
                           "message_btn_confirm", "message_btn_cancel"), null);
                        RefreshShopProduct(true);
                        break;
                    // Only this code leads to the den top-up prompt.
                    case NetManager.ErrorCode.ERROR_DEN_LACK_1:
                        UISceneController.Instance.TCPLoader(false);
                        ShowChargePopup(false);
                        break;
                    default:
                        UISceneController.Instance.TCPLoader(false);
                        string msg1 = NetTable.GetSystemTxt(errCode.ToString());
                        ShowAlert(msg1);
                        break;
                }
            });
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    void OnSendGiftItem(UIHelper.Period pPeriod, int pPrice)
    {
        // Maps the chosen period to the amount string the item purchase takes; for example th
        // gives "3", w gives "7", and i or any unlisted period gives 0, which is sent as an empty
        // string.
        int amount = -1;

        switch (pPeriod)
        {
            case UIHelper.Period.oh:
            case UIHelper.Period.gift_rb_1:
                amount = 1;
                break;
            case UIHelper.Period.td:
            case UIHelper.Period.th:
            case UIHelper.Period.gift_rb_3:
                amount = 3;
                break;
            case UIHelper.Period.w:
                amount = 7;
                break;
            case UIHelper.Period.m:
                amount = 30;
                break;
            case UIHelper.Period.q:
                amount = 90;
                break;
            default:
                amount = 0;
                break;
        }

        string amountStr = amount <= 0 ? string.Empty : amount.ToString();

        UISceneController.Instance.TCPLoader(true);
        NetManager.CostumeItemPurchase(amountStr, itemID, itemType, pPrice, 0, targetSeq, (errCode, pItemList) =>
        {
            if (errCode == NetManager.ErrorCode.OK)
            {
                UISceneController.Instance.TCPLoader(false);
                string msg = String.Format(NetTable.GetUITxt("store_sendconfirm"), targetNick);
                ShowAlert(msg);
                CustomEventManager.DispatchEvent(CustomEvt.REFRESH_PROFILE);
                SingletonWithMono<PopupManager>.Instance.ClosePopup();
            }
            else if (errCode == NetManager.ErrorCode.ERROR_ITEM_NOT_RUBY_BUY || errCode == NetManager.ErrorCode.ERROR_ITEM_NOT_DEN_BUY)
            {
                ShowAlert(NetTable.GetSystemTxt(errCode.ToString()));
                RefreshShopProduct(false);
            }
            else
            {
                UISceneController.Instance.TCPLoader(false);
                // Purchase shortage codes lead to the ruby or den top-up prompt; any other code is
                // shown as its system text.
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

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    void ShowAlert(string msg)
    {
        // A confirm-type box with no callback, so closing it triggers nothing further.
        UISceneController.Instance.AlertBox(new AlertBox.AlertParam(
           AlertBox.AlertType.CONFIRM, new Vector2(700, 400), msg, 32,
           "message_btn_confirm", "message_btn_cancel"), null);
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    void RefreshShopProduct(bool pIsCostume)
    {
        UISceneController.Instance.TCPLoader(true);
        // pIsCostume picks the reload: the costume product refresh, or the item product request
        // with an empty ID list; on success either result is stored through
        // ShopHelper.SetProductList and the popup closes, otherwise the error is shown and the
        // popup stays open.
        if (pIsCostume)
            NetManager.CostumeProductsRefresh(true, (error, pBadgeSaleInfo) =>
            {
                UISceneController.Instance.TCPLoader(false);
                if (error == NetManager.ErrorCode.OK)
                {
                    ShopHelper.SetProductList(pBadgeSaleInfo);
                    SingletonWithMono<PopupManager>.Instance.ClosePopup();
                }
                else
                {
                    ShowAlert(NetTable.GetSystemTxt(error.ToString()));
                }
            });
        else
            NetManager.CostumeItemRequest(0, new List<string>(), (pErrCode, pProduct) =>
            {
                UISceneController.Instance.TCPLoader(false);
                if (pErrCode == NetManager.ErrorCode.OK)
                {
                    ShopHelper.SetProductList(pProduct);
                    SingletonWithMono<PopupManager>.Instance.ClosePopup();
                }
                else
                {
                    ShowAlert(NetTable.GetSystemTxt(pErrCode.ToString()));
                }
            });
    }
    #endregion

    #region Utility
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    string GetPeriodString(UIHelper.Period pPeriod)
    {
        string periodStr = string.Empty;
        // Periods with no case here, including none, yield an empty string, which then appears as
        // the slot label and in the confirmation text.
        switch (pPeriod)
        {
            case UIHelper.Period.w:
                periodStr = NetTable.GetUITxt("store_costume_purchase_7");
                break;
            case UIHelper.Period.m:
                periodStr = NetTable.GetUITxt("store_costume_purchase_30");
                break;
            case UIHelper.Period.i:
                periodStr = NetTable.GetUITxt("store_costume_purchase_365");
                break;
            case UIHelper.Period.q:
                periodStr = NetTable.GetUITxt("store_costume_purchase_90");
                break;
            case UIHelper.Period.td:
                periodStr = NetTable.GetUITxt("purchase_3day");
                break;
            case UIHelper.Period.oh:
                periodStr = String.Format(NetTable.GetUITxt("item_buytime"), 1);
                break;
            case UIHelper.Period.th:
                periodStr = String.Format(NetTable.GetUITxt("item_buytime"), 3);
                break;
            case UIHelper.Period.gift_rb_1:
                // The ruby gift periods show a ruby amount instead of a duration: 1000 for
                // gift_rb_1 and 3000 for gift_rb_3.
                periodStr = string.Format(NetTable.GetUITxt("store_ruby_title"), 1000);
                break;
            case UIHelper.Period.gift_rb_3:
                periodStr = string.Format(NetTable.GetUITxt("store_ruby_title"), 3000);
                break;
        }

        return periodStr;
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    bool IsItem(UIHelper.Period pPeriod)
    {
        // && binds tighter than ||, so the hour, infinite and day types always count as items,
        // while ItemGift counts as an item only for the two ruby gift periods.
        return purchaseType == PopItemBuy.PurchaseType.ItemHour ||
            purchaseType == PopItemBuy.PurchaseType.ItemInf ||
            purchaseType == PopItemBuy.PurchaseType.ItemDay ||
            purchaseType == PopItemBuy.PurchaseType.ItemGift &&
            (pPeriod == UIHelper.Period.gift_rb_1 || pPeriod == UIHelper.Period.gift_rb_3);
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    void ShowChargePopup(bool pRuby)
    {
        // pRuby picks both the message and the store tab; false means den.
        string msg = pRuby ? NetTable.GetUITxt("ruby_lack") : NetTable.GetUITxt("den_lack");
        UIStore.IAP iapType = pRuby ? UIStore.IAP.RUBY : UIStore.IAP.DEN;

        UISceneController.Instance.AlertBox(new AlertBox.AlertParam(AlertBox.AlertType.SELECTABLE, new Vector2(700, 400), msg, 32,
            "message_btn_confirm", "message_btn_cancel"), (userSelect) =>
            {
                if (userSelect == AlertBox.UserSelect.select)
                {
                    // Only the confirm choice opens the store; cancel just closes the box.
                    UISceneController.Instance.SpwanStoreIAP(iapType);
                }
            });
    }
    #endregion
}
