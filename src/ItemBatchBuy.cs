/*
 * Renders one row of a batch-purchase list, either as a coupon-picker row or as an item row with
 * title, icon, badges, price, sale tag, ownership state and toggles. The item-row OnUpdate stores
 * its arguments in fields, resets shared visuals and builds per-period sale rates. It then calls
 * UpdateOwnStatus, which reprices through UpdateSalePrice, so the rates and the coupon must
 * already be set by then. Next it narrows the caller's coupon-tag flags, draws the base info, and
 * wires the toggles and slot button. Those handlers report back through the popup's callbacks with
 * the stored item and index.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

using GameLib;

using NetData = GameLib.NetData;
using ShopHelper = GameLib.ShopHelper;
using UIHelper = GameLib.UIHelper;

public class ItemBatchBuy : ScrollItem
{
    // Delegate
    private PopBatchPurchase.OnExceptCallback     onExceptCallback;       // SetExcept 결과 알림
    private PopBatchPurchase.OnSelectSlotCallback onSelectSlotCallback;   // SelectSlot 결과 알림

    public Button    btnSlot;

    public GameObject objBuyGroup     = null;
    public GameObject objCouponGroup  = null;

    public Sprite    sprOwn;
    public Sprite    sprNotOwn;
    public Sprite    sprBrandOwn;
    public Sprite    sprBrandNotOwn;
    public Sprite    sprOn;
    public Sprite    sprOff;
    public Sprite    sprBrandTag;
    public Sprite    sprNormalTag;
    public Sprite    sprRemove;         // 삭제모드 배경
    public Sprite    sprNotRemove;      // 일반모드 배경

    public GameObject objPrice;
    public GameObject objOwned;
    public GameObject objDimmed;
    public GameObject objNew;
    public GameObject objHot;
    public GameObject objLic;
    public GameObject objSale;
    public GameObject objAction;

    public Text      txtTitle;
    public Text      txtPrice;
    public Text      txtRemain;
    public Text      txtSale;
    public Text      txtExcept;

    public Image     imgBg;
    public Image     imgItemBg;
    public Image     imgItem;
    public Image     imgCost;
    public Image     imgExcept;   // Dim 체크일때 나오는 머리
    public Image     imgCoupon;

    public Toggle    toggleExcept;  // 제외 체크
    public Toggle    toggleRemove;  // 삭제 선택

    public ExtendScrollUseCoupon  couponGrid;


    private ShopHelper.CostumeShopParam shopItem       = null;      // 아이템
    private UIHelper.Period             buyPeriod;                  // 구입할 기간
    /// <summary>
    /// Sale rate for each purchase period, indexed by (int)buyPeriod; slots 2 and 3 both hold the
    /// _i rate.
    /// </summary>
    private int[]                       eventSaleRates = null;
    private bool                        bGift          = false;     // 선물하기일경우 할인요인이 달라진다. 그래서 넘어옴
    private bool                        bBrand         = false;
    private bool                        bLicense       = false;
    /// <summary>
    /// Index handed back together with shopItem when the slot button is clicked.
    /// </summary>
    private int                         itemIdx        = 0;

    /// <summary>
    /// Applied coupon; null means no coupon rate in either the price or the badge.
    /// </summary>
    private NetData.Coupon              couponData;


    /// <summary>
    /// Reference comparison: true only for the very same param instance, not for an equal copy.
    /// </summary>
    public bool IsSameCustumShopParam(ShopHelper.CostumeShopParam pShopItem)
    {
        return shopItem == pShopItem;
    }

    /// <summary>
    /// Coupon-row variant: shows only the coupon group and lets couponGrid list coupons for the
    /// item's non-gift price type.
    /// </summary>
    public void OnUpdate(ShopHelper.CostumeShopParam pParam, ExtendScrollBatchBuy.SlotType pSlotType, Dictionary<string, int> pCouponDicList, PopBatchPurchase.OnSelectCouponCallback pCallback)
    {
        shopItem = pParam;
        objBuyGroup.SetActive(pSlotType == ExtendScrollBatchBuy.SlotType.COSTUME);
        objCouponGroup.SetActive(pSlotType == ExtendScrollBatchBuy.SlotType.COUPON);

        if (pSlotType == ExtendScrollBatchBuy.SlotType.COUPON)
        {
            var priceType = ShopHelper.GetPriceType(shopItem.viewType, false);
            // The lambda reads the shopItem field when it fires, so it reports whatever item this
            // row holds at that moment, which may no longer be pParam.
            couponGrid.SetCondition(priceType, shopItem, pCouponDicList, (pCouponData, pToggleActive)=>
            {
                pCallback(shopItem, pCouponData, pToggleActive);
            });
        }
    }

    public void OnUpdate(NetData.Coupon pCouponData, ShopHelper.CostumeShopParam pParam, bool pRemoveMode, UIHelper.Period pPeriod, bool pGift, bool pExcept, bool[] pCouponTag, int pItemIdx, ExtendScrollBatchBuy.SlotType pSlotType, PopBatchPurchase.OnSelectSlotCallback pSlotCallback, PopBatchPurchase.OnExceptCallback pCallback)
    {
        bool bOwn;
        bool bNotArrangement;

        // Set first because UpdateOwnStatus reprices using couponData.
        couponData    = pCouponData;

        objBuyGroup.SetActive(true);
        objCouponGroup.SetActive(false);


        bGift                =    pGift;                                // 선물하기
        shopItem            =    pParam;
        buyPeriod            =    pPeriod;
        itemIdx                =    pItemIdx;
        onSelectSlotCallback =    pSlotCallback;
        onExceptCallback    =    pCallback;


        // Runs before the badge, dim and toggle objects are switched back on below, so a reused
        // row carries nothing over from its previous item.
        ResetSlot();
        bBrand        = ShopHelper.IsBrandProduct(shopItem.viewType);
        bLicense    = ShopHelper.IsLicenseProduct(shopItem.viewType);

        bool bNew    = shopItem.badgeType == ShopHelper.BadgeType.n;
        bool bHot    = shopItem.badgeType == ShopHelper.BadgeType.h;

        //1개 가격,2개가격, 4개 가격.
        eventSaleRates        = !bGift ? new int[] { shopItem.sale_w, shopItem.sale_m, shopItem.sale_i, shopItem.sale_i }
                                        : new int[] { shopItem.sale_pw, shopItem.sale_pm, shopItem.sale_pi, shopItem.sale_pi };

        objNew.SetActive(bNew);
        objHot.SetActive(bHot);
        objLic.SetActive(bLicense);

        // 보유정보에 따른 Dim 표시 설정
        bOwn    = UpdateOwnStatus();

        // bOwn holds UpdateOwnStatus's result, which is true only for a held, non-gift item whose
        // expiry text fails to parse; remove mode, gift mode or that result each rule out coupon
        // tags.
        bNotArrangement    = pRemoveMode || pGift || bOwn;

        // Tags can only be cleared, never set: a true tag 0 survives only for brand items, and a
        // true tag 1 only for the Normal price type. The array belongs to the caller, so the
        // caller sees the narrowed values.
        if (pCouponTag[0])
        {
            pCouponTag[0]    = !bNotArrangement && bBrand;     //! 정산 대상
        }
        if (pCouponTag[1])
        {
            pCouponTag[1]    = !bNotArrangement && ShopHelper.GetPriceType(shopItem.viewType, false) == ShopHelper.PriceType.Normal;     //! 정산 대상
        }

        // UpdateBaseInfo and UpdateToggle must see the narrowed tags, so they run after the
        // narrowing.
        UpdateBaseInfo(pCouponTag);

        UpdateToggle(pCouponTag, pExcept, pRemoveMode);                         // 삭제, 예외 선택 부분 업데이트
    }


    // items -------------------------------------------------------------
    private void ResetSlot()
    {
        // Hides badges, sale tag, dim and both toggles; the later steps switch back on only what
        // the current item needs.
        objNew.SetActive(false);
        objHot.SetActive(false);
        objLic.SetActive(false);

        objSale.SetActive(false);
        objDimmed.SetActive(false);

        toggleExcept.gameObject.SetActive(false);
        toggleRemove.gameObject.SetActive(false);
        txtSale.text = string.Empty;
    }

    private void UpdateToggle(bool[] pCouponTag, bool pExcept, bool pRemoveMode)
    {
        toggleExcept.gameObject.SetActive(!pRemoveMode);
        toggleRemove.gameObject.SetActive(pRemoveMode);

        // Old handlers are dropped before isOn is assigned below, so those assignments fire no
        // handler, and repeated OnUpdate calls on a reused row do not pile up listeners.
        toggleExcept.onValueChanged.RemoveAllListeners();
        toggleRemove.onValueChanged.RemoveAllListeners();

        // Dim applies only outside remove mode, and only when a brand item has a period other than
        // i, or a surprise-sale item is bought rather than gifted.
        bool    bDim    = !pRemoveMode && (bBrand && (buyPeriod != UIHelper.Period.i) || (shopItem.IsSurpriseSaleItem && !bGift));   // 브랜드는 Permenant만 선택 가능
        toggleExcept.isOn                                = pExcept && !pRemoveMode;
        objDimmed.SetActive                                (toggleExcept.isOn ? true : bDim);                                                   // Exception 상태인 경우 Dim 표시 유지. 배경보다 위로 표시하기 위해 순서 바꾸기
        // The index comes from objBuyGroup's child count: last when bDim is true, second to last
        // otherwise.
        objDimmed.transform.SetSiblingIndex                (!bDim ? objBuyGroup.transform.childCount - 2 : objBuyGroup.transform.childCount - 1);

        // 삭제/일반 슬롯 배경모양 설정
        toggleRemove.isOn                                = pExcept ? pRemoveMode : false;
        // The remove toggle is on only in remove mode with pExcept set, and its state picks the
        // background.
        imgBg.sprite                                    = !toggleRemove.isOn ? sprNotRemove : sprRemove;

        // Only the toggle visible in the current mode gets a handler.
        if ( pRemoveMode == true )
        {
            toggleRemove.onValueChanged.AddListener(UpdateRemove);
        }
        else
        {
            toggleExcept.onValueChanged.AddListener(UpdateExcept);
        }

        // The slot is clickable only when a coupon tag survived narrowing; both branches attach
        // the same OnSelect.
        btnSlot.onClick.RemoveAllListeners();
        if (pCouponTag[0] == true)
        {
            btnSlot.onClick.AddListener(OnSelect);
        }
        else if(pCouponTag[1] == true)
        {
            btnSlot.onClick.AddListener(OnSelect);
        }
    }

    /// <summary>
    /// Except-toggle handler: dims the row to match the new state and reports it along with the
    /// item.
    /// </summary>
    private void UpdateExcept(bool pOn)
    {
        objDimmed.SetActive(pOn);

        if (onExceptCallback != null)
        {
            onExceptCallback(pOn, shopItem);
        }
    }

    /// <summary>
    /// Remove-toggle handler: swaps the background and reports through the same except callback
    /// that UpdateExcept uses.
    /// </summary>
    private void UpdateRemove(bool pOn)
    {
        imgBg.sprite = !pOn ? sprNotRemove : sprRemove;

        if (onExceptCallback != null)
            onExceptCallback(pOn, shopItem);
    }

    /// <summary>
    /// Shows the sale tag when the event, coupon and fashion sale rates add up to more than zero;
    /// license items skip the fashion rate. Example: 10 + 20 + 5 = 35 is shown as 35, capped at
    /// ShopHelper.MAX_SALE_RATE.
    /// </summary>
    private void UpdateBadge(int pCouponSale = 0)
    {
        int sale = (bLicense) ? 0 : NetManager.FashionSaleRate;
        int iPerCnt = (int)buyPeriod;

        // A period outside the four rate slots falls back to slot 0.
        if (iPerCnt < 0 || iPerCnt >= eventSaleRates.Length)
        {
            iPerCnt = 0;
        }

        // SALE표시 여부
        int through = eventSaleRates[iPerCnt] + pCouponSale + sale;

        bool bOn    = 0 < through;
        objSale.SetActive(bOn);
        int rate    = Math.Min(eventSaleRates[iPerCnt] + pCouponSale + sale, ShopHelper.MAX_SALE_RATE);

        txtSale.text    = bOn ? string.Format(NetTable.GetUITxt("store_costume_tag_sale"), rate) : string.Empty;
    }

    /// <summary>
    /// Public entry for applying a new coupon: reprices, then redraws the badge with the coupon's
    /// rate, or with 0 when the coupon is null.
    /// </summary>
    public void UpdateSalePrice(NetData.Coupon pCouponData)
    {
        couponData = pCouponData;
        UpdatePrice();
        UpdateBadge(couponData != null ? couponData.GetCouponSaleRate() : 0);
    }

    /// <summary>
    /// The price uses the gift-aware price type, the period's event rate (0 when out of range) and
    /// the coupon rate.
    /// </summary>
    private void UpdatePrice()
    {
        // 구입가격정보
        ShopHelper.PriceType buyType = ShopHelper.GetPriceType(shopItem.viewType, bGift);

        // 구입기간
        int iPeromCnt    = (int)buyPeriod;

        int couponSale = couponData != null ? couponData.GetCouponSaleRate() : 0;

        // 구입가격 표시
        int price = ShopHelper.GetItemPrice(buyType, buyPeriod, shopItem.parts, shopItem.revalue
                                        , (iPeromCnt >= eventSaleRates.Length || iPeromCnt < 0) ? 0 : eventSaleRates[iPeromCnt]
                                        , false, false, couponSale);

        //재화주머니 아이콘 표시
        imgCost.sprite       = SprRefer.Instance.GetMoneySprite(shopItem.revalue_type, false);
        txtPrice.text        = string.Format(NetTable.GetUITxt("common_number3"), price);
    }

    private void UpdateBaseInfo(bool[] pCouponTag)
    {
        string keyword = string.Empty;

        // Costume keys are built with the underline helper from the type name and ID; the other
        // listed types use the ID as is, and any other type leaves the key empty.
        switch (shopItem.itemType)
        {
            case ShopHelper.CostumeType.costume:
                keyword = UIHelper.GetObjectKeyWithUnderLine(shopItem.itemType.ToString(), shopItem.itemID);
                break;

            case ShopHelper.CostumeType.emot:
            case ShopHelper.CostumeType.motion:
            case ShopHelper.CostumeType.effect:
            case ShopHelper.CostumeType.djbox:
            case ShopHelper.CostumeType.pet:
                keyword = shopItem.itemID;
                break;

        }

        objAction.SetActive(shopItem.IsActionEmot);

        var objectParam = NetTable.GetObjectTextParam(keyword);
        // A missing text entry leaves the title blank.
        txtTitle.text   = objectParam == null ? string.Empty : objectParam.title;
        imgItem.sprite  = ResourceManager.LoadSpriteICO(shopItem.iconPath);
        // The brand tag takes precedence when both flags are true.
        if ( pCouponTag[0] )
        {
            imgCoupon.sprite    = sprBrandTag;
        }
        else if (pCouponTag[1])
        {
            imgCoupon.sprite    = sprNormalTag;
        }

        imgCoupon.gameObject.SetActive(pCouponTag[0] || pCouponTag[1]);
    }

    /// <summary>
    /// Looks up the held copy by type, writes the remaining-days text, and picks the background and
    /// the price or owned panel. Returns true only when a held, non-gift item's expiry fails to
    /// parse.
    /// </summary>
    private bool UpdateOwnStatus()
    {
        string expire_dt;
        string itemID       = string.Empty;
        bool ownned         = false;
        bool expired        = false;
        expire_dt           = string.Empty;
        DateTime serverTime    = default(DateTime);

        // Each case asks the inventory about its own type; an unlisted type counts as not owned.
        switch (shopItem.itemType)
        {
            case ShopHelper.CostumeType.costume:
            {
                itemID    = shopItem.itemID;
                var own   = NetManager.invenCostume.GetCostumesID(itemID);

                ownned    = own != null;
                expire_dt = own != null ? own.expire_dt : string.Empty;
                break;
            }

            case ShopHelper.CostumeType.effect:
            {
                itemID            = shopItem.itemID;
                var own            = NetManager.invenCostume.GetCostumeEffectsID(itemID);

                ownned            = own != null;
                expire_dt        = own != null ? own.expire_dt : string.Empty;
                break;
            }

            case ShopHelper.CostumeType.emot:
            {
                itemID            = shopItem.itemID;
                var own            = NetManager.invenCostume.GetEmoticonID(itemID);

                ownned            = own != null;
                expire_dt        = own != null ? own.expire_dt : string.Empty;
                break;
            }

                case    ShopHelper.CostumeType.motion:
            {
                itemID            = shopItem.itemID;
                var own            = NetManager.invenCostume.GetMotionID(itemID);

                ownned            = own != null;
                expire_dt        = own != null ? own.expire_dt : string.Empty;
                break;
            }

            case ShopHelper.CostumeType.djbox:
            {
                itemID            = shopItem.itemID;
                var own            = NetManager.invenCostume.GetDjBoxesID(itemID);

                ownned            = own != null;
                expire_dt        = own != null ? own.expire_dt : string.Empty;
                break;
            }

            case ShopHelper.CostumeType.pet:
            {
                itemID            = shopItem.itemID;
                var own            = NetManager.invenCostume.GetPetsID(itemID);

                ownned            = own != null;
                expire_dt        = own != null ? own.expire_dt : string.Empty;
                break;
            }
        }

        ownned              = ownned && !bGift;             // 선물하기면 보유하고 있어도 아이템을 선택가능해야함.
        txtRemain.text      = string.Empty;

        if (ownned)
        {
            // Expiry text that fails to parse counts as expired and shows a fixed UI text instead
            // of a day count.
            expired     = !DateTime.TryParse(expire_dt, out serverTime);

            if (expired)
            {
                txtRemain.text = NetTable.GetUITxt("store_costume_purchase_365");
            }
            else
            {
                // Days left are rounded, so an expiry 2.6 days after server time shows 3.
                TimeSpan time    = serverTime - NetManager.ServerTime;
                txtRemain.text    = string.Format(NetTable.GetUITxt("store_costume_period"), Mathf.RoundToInt((float)time.TotalDays));
            }
        }

        // Reprices here, so eventSaleRates and couponData must already be set.
        UpdateSalePrice(couponData);

        imgItemBg.sprite    = !bBrand ? (!ownned ? sprNotOwn : sprOwn) : (!ownned ? sprBrandNotOwn : sprBrandOwn);

        // The owned panel replaces the price only for an expired, non-gift item.
        bool    onOwn        = !expired || bGift;
        objOwned.SetActive    (!onOwn);
        objPrice.SetActive    (onOwn);

        return expired;
    }

    //button ---------------------------------------
    private void OnSelect()
    {
        // Reports the stored item and index to the popup.
        if (onSelectSlotCallback != null)
        {
            onSelectSlotCallback(shopItem, itemIdx);
        }
    }
}
