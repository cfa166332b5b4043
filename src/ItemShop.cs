/*
 * Fills one slot of a scrolling costume-store list with a shop entry, or an empty placeholder when
 * there is none. The slot shows the entry's name, icon, price, badges, remaining rental time and
 * grade lock, and wires its buy and cart buttons. OnUpdate is the entry point: it clears the slot,
 * stores the entry and its flags, and sets the background. When an entry exists it then calls
 * UpdateItemInfo, which decides button visibility before UpdateBtns attaches listeners, because
 * listeners go only to buttons active in the hierarchy. A click toggles selection, dispatches an
 * equip event and notifies the select callback.
 */
using GameLib;
using static GameLib.NetData;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class ItemShop : ScrollItem, IPointerClickHandler
{
    /// <summary>
    /// Set through SetSelectListener and invoked on click, with the entry, after the selection
    /// state has changed.
    /// </summary>
    private MainUICostumeStore.OnSelectItemCallback onSelectItemCallback;
    /// <summary>
    /// Indexed by the position GetVehicleGrade returns, so its order must match the sorted
    /// riding-grade keys of a set.
    /// </summary>
    public Sprite[] sprGrade;
    public Sprite sprNormalBg;
    public Sprite sprMagicGachaBg;
    public Sprite sprBrandBg;

    public Button btnBuy;
    public Button btnCart;
    public GameObject[] objSetParts;
    public GameObject objEmpty;
    public GameObject objItem;
    public GameObject objRemain;
    public GameObject objHotBound;
    public GameObject objNewBound;
    public GameObject objSale;
    public GameObject objHot;
    public GameObject objNew;
    public GameObject objLic;
    public GameObject objSelected;
    public GameObject objGradeLock;
    public GameObject objAction;
    public GameObject objMotion;
    public GameObject objDisable;
    public Image imgItem;
    public Image imgCostType;
    public Image imgRemainBg;
    public Image imgBg;
    public Image imgRidingGrade;
    public Text txtItemName;
    public Text txtCost;
    public Text txtRemain;
    public Text txtSale;
    public Text txtGradeLock;
    /// <summary>
    /// When false, clicking an already selected slot keeps it selected instead of toggling it off.
    /// </summary>
    private bool canUnselect = true;

    // 표시될 아이템의 정보 (Null이면 비워둠)
    private ShopHelper.CostumeShopParam shopItem = null;

    // 선택된 상태인지
    private bool bSelect = false;

    // 보유한 아이템을 그릴 각각은 아이템임.
    private bool bDisable = false;

    /// <summary>
    /// Set in UpdateItemInfo; on the MY tab the new and hot badges are hidden, the sale rate is
    /// zero and the remaining-time box is shown.
    /// </summary>
    private bool bMyTab = false;
    /// <summary>
    /// True when the slot is in surprise mode and the tab differs from the user's own gender tab;
    /// it switches the sale rate to sale_pw plus the couple surprise bonus and excludes the fashion
    /// sale.
    /// </summary>
    private bool bCoupleSurpriseTab = false;
    private bool bSurprise = false;
    #region Public

    public void SetSelectListener(MainUICostumeStore.OnSelectItemCallback pCallback)
    {
        onSelectItemCallback = pCallback;
    }

    public string ItemID
    {
        get
        {
            // Empty string for an empty slot, so callers can compare IDs without a null check.
            return shopItem == null ? string.Empty : shopItem.itemID;
        }
    }

    #endregion


    #region UI Refresh

    /// <summary>
    /// Slots are reused, so every badge is cleared and old listeners are removed; UpdateBtns adds
    /// new ones on each update, and without the removal the handlers would stack. btnBuy.enabled is
    /// restored here because UpdateGradeLock may have turned it off.
    /// </summary>
    private void ResetSlot()
    {
        for (int i = 0; i < objSetParts.Length; ++i)
        {
            objSetParts[i].SetActive(false);
        }

        objNew.SetActive(false);
        objSale.SetActive(false);
        objLic.SetActive(false);
        objHot.SetActive(false);
        objHotBound.SetActive(false);
        objNewBound.SetActive(false);
        objGradeLock.SetActive(false);
        btnCart.gameObject.SetActive(false);
        btnBuy.enabled = true;

        btnBuy.onClick.RemoveAllListeners();
        btnCart.onClick.RemoveAllListeners();

        txtSale.text = string.Empty;
    }
    /// <summary>
    /// The canUnselect parameter shadows the field, hence the this. qualifier below.
    /// </summary>
    public void OnUpdate(MainUICostumeStore.Tab pTab, bool pIsSurprise, bool pSelect = false, ShopHelper.CostumeShopParam pParam = null, bool canUnselect = true)
    {
        ResetSlot();

        bSurprise = pIsSurprise;
        shopItem = pParam;
        this.canUnselect = canUnselect;

        bool bItem = (null != pParam);

        objEmpty.SetActive(false == bItem);
        objItem.SetActive(bItem);

        // Runs before the early return so that an empty slot still gets the normal background.
        UpdateBg();
        if (false == bItem)
        {
            return;
        }

        UpdateItemInfo(pTab, pSelect);
    }

    private void UpdateItemInfo(MainUICostumeStore.Tab pTab, bool pSelect)
    {
        UpdateBaseInfo();

        UpdateSelected(pSelect);
        bMyTab = (pTab == MainUICostumeStore.Tab.MY);
        // Any sex value other than "m" maps to the FEMALE tab.
        MainUICostumeStore.Tab shopTab = NetManager.user.sex.Equals("m") ? MainUICostumeStore.Tab.MALE : MainUICostumeStore.Tab.FEMALE;
        {
            // For example, a male user viewing a surprise slot on the FEMALE tab gets the couple
            // surprise pricing.
            bCoupleSurpriseTab = bSurprise && (pTab != shopTab);
        }

        // An entry matches the user when its gender is empty, equals the user's sex, or is "a".
        bool bMyGender = string.IsNullOrEmpty(shopItem.gender) || shopItem.gender.Equals(NetManager.user.sex) || shopItem.gender.Equals("a");
        bool bIosOption = NetManager.EnableIOSOption;

        btnCart.gameObject.SetActive(pTab == shopTab);

        // With the iOS option on, buy needs both the own-gender tab and a matching gender.
        // Otherwise, normal slots hide buy only on the MY tab, and surprise slots show it only on
        // the own-gender tab.
        if (bIosOption)
        {
            btnBuy.gameObject.SetActive(pTab == shopTab && bMyGender);
        }
        else
        {
            if (false == bSurprise)
            {
                btnBuy.gameObject.SetActive(false == bMyTab);
            }
            else
            {
                btnBuy.gameObject.SetActive(pTab == shopTab);
            }
        }
        UpdateBadges();
        UpdateRemainTime();

        objRemain.SetActive(bMyTab);
        UpdateSelected(pSelect);
        UpdateBtns();
        // Owned items on the MY tab are never grade-locked.
        UpdateGradeLock(pTab == MainUICostumeStore.Tab.MY);
    }

    private void UpdateBg()
    {
        if (shopItem == null)
        {
            imgBg.sprite = sprNormalBg;
            return;
        }

        // Magic gacha is checked before brand, so an entry matching both gets the gacha
        // background.
        if (ShopHelper.IsMagicGachaItem(shopItem.viewType))
        {
            imgBg.sprite = sprMagicGachaBg;
        }
        else if(ShopHelper.IsBrandProduct(shopItem.viewType))
        {
            imgBg.sprite = sprBrandBg;
        }
        else
        {
            imgBg.sprite = sprNormalBg;
        }
    }

    private void UpdateBtns()
    {
        // The delegates read shopItem and bSurprise when clicked, not when registered; buying
        // passes the negation of the surprise flag.
        if (btnBuy.gameObject.activeInHierarchy)
        {
            // Buy Btn
            btnBuy.onClick.AddListener(delegate
            {
                shopItem.OnBuyItem(!bSurprise);
            });
        }

        if (btnCart.gameObject.activeInHierarchy)
        {
            // cart Btn
            btnCart.onClick.AddListener(delegate
            {
                #region 장바구니 추가 조건 확인
                // A grade-locked entry is ignored without any alert.
                if (shopItem.grade > NetManager.user.grade)
                {
                    return;
                }

                if (GameConfiguration.Instance.IsMaxCart())                                         // 장바구니 최대 개수 체크
                {
                    UISceneController.Instance.AlertBox(new AlertBox.AlertParam(AlertBox.AlertType.CONFIRM, new Vector2(700f, 400f), NetTable.GetUITxt("store_costume_wishlist_full")));
                    return;
                }

                string buyItemEnableDate = GetExpireTime();
                DateTime time = new DateTime();
                // The entry is rejected as a duplicate when it is already in the cart, or when an
                // owned copy has an expiry string that cannot be parsed as a date.
                if (GameConfiguration.Instance.IsInCart(shopItem.itemID) || (false == string.IsNullOrEmpty(buyItemEnableDate) && DateTime.TryParse(buyItemEnableDate, out time) == false))
                {
                    UISceneController.Instance.AlertBox(new AlertBox.AlertParam(AlertBox.AlertType.CONFIRM, new Vector2(700f, 400f), NetTable.GetUITxt("store_costume_wishlist_overlap"))); //이미 구매하신 상품입니다.
                    return;
                }
                #endregion

                // The item is added first, and the confirmation alert follows.
                GameConfiguration.Instance.AddCartItem(shopItem.itemID);
                UISceneController.Instance.AlertBox(new AlertBox.AlertParam(AlertBox.AlertType.CONFIRM, new Vector2(700f, 400f), NetTable.GetUITxt("store_costume_wishlist")));
            });
        }
    }

    #endregion


    #region UI Update

    public void UpdateSelected(bool pOn)
    {
        bSelect = pOn;

        objSelected.SetActive(pOn);
        // The dim overlay shows only for a disabled slot that is not selected; selecting a
        // disabled slot hides it.
        objDisable.SetActive(bDisable && false == pOn);
    }
    private void UpdateBaseInfo()
    {
        string strRidingGradeName = string.Empty;

        imgRidingGrade.gameObject.SetActive(false);

        // Pet, djbox, effect and emot look up text by the bare item ID. Motion formats its title
        // and description together. Costume uses a key built from type and ID, and any other type
        // leaves the name empty.
        switch (shopItem.itemType)
        {
            case ShopHelper.CostumeType.pet:
            case ShopHelper.CostumeType.djbox:
            case ShopHelper.CostumeType.effect:
            case ShopHelper.CostumeType.emot:
                {
                    string key = shopItem.itemID;
                    ObjectTextParam param = NetTable.GetObjectTextParam(key);
                    strRidingGradeName = param.title;
                }
                break;
            case ShopHelper.CostumeType.motion:
                {
                    string key = shopItem.itemID;
                    ObjectTextParam param = NetTable.GetObjectTextParam(key);
                    if (param != null)
                    {
                        strRidingGradeName = string.Format(NetTable.GetUITxt("store_motion_view"), param.title, param.des);
                    }
                    else
                    {
                        Debug.LogErrorFormat("Not Find Object Text Key is : {0}", key);
                    }
                }
                break;
            case ShopHelper.CostumeType.costume:
                {
                    string key = UIHelper.GetObjectKeyWithUnderLine(shopItem.itemType.ToString(), shopItem.itemID);
                    ObjectTextParam param = NetTable.GetObjectTextParam(key);
                    strRidingGradeName = param.title;
                    shopItem.UpdateSetParts(objSetParts);

                    // Only vehicle parts show the riding-grade icon.
                    if (shopItem.parts == UIHelper.PartsCostume.v)
                    {
                        int nVehicleGrade = GetVehicleGrade();
                        imgRidingGrade.sprite = sprGrade[nVehicleGrade];
                        imgRidingGrade.gameObject.SetActive(true);
                    }
                }
                break;
            default:
                strRidingGradeName = string.Empty;
                break;
        }

        txtItemName.text = strRidingGradeName;
        imgItem.sprite = ResourceManager.LoadSpriteICO(shopItem.iconPath);

        bool actionEmot = shopItem.IsActionEmot;
        objAction.SetActive(actionEmot);
    }

    /// <summary>
    /// Returns the item's position among all riding-grade entries of its set_type, sorted by
    /// ascending key. For example, keys 30, 10 and 20 sort to 10, 20, 30, so the item with key 20
    /// gets 1 and shows sprGrade[1].
    /// </summary>
    private int GetVehicleGrade()
    {
        RidingGradeParam param = NetTable.GetRidingGradeParam(shopItem.itemID);
        List<RidingGradeParam> list = NetTable.GetRidingGradeParamListType(param.set_type);

        list.Sort(delegate(RidingGradeParam x, RidingGradeParam y)
        {
            return x.key.CompareTo(y.key);
        });

        return list.IndexOf(param);
    }

    /// <summary>
    /// Looks up the owned inventory entry matching the item's type and returns its expire_dt.
    /// Returns an empty string when the item is not owned or its type is not listed here.
    /// </summary>
    private string GetExpireTime()
    {
        string expireDt = string.Empty;

        switch (shopItem.itemType)
        {
            case ShopHelper.CostumeType.costume:
                {
                    Costume costume = NetManager.invenCostume.GetCostumesID(shopItem.itemID);

                    expireDt = costume == null ? string.Empty : costume.expire_dt;
                }
                break;
            case ShopHelper.CostumeType.djbox:
                {
                    DJBox dj = NetManager.invenCostume.GetDjBoxesID(shopItem.itemID);

                    expireDt = dj == null ? string.Empty : dj.expire_dt;
                }
                break;
            case ShopHelper.CostumeType.pet:
                {
                    Pet pet = NetManager.invenCostume.GetPetsID(shopItem.itemID);

                    expireDt = pet == null ? string.Empty : pet.expire_dt;
                }
                break;
            case ShopHelper.CostumeType.effect:
                {
                    CostumeEffect costumeEffect = NetManager.invenCostume.GetCostumeEffectsID(shopItem.itemID);

                    expireDt = costumeEffect == null ? string.Empty : costumeEffect.expire_dt;
                }
                break;
            case ShopHelper.CostumeType.emot:
                {
                    Emoticon emot = NetManager.invenCostume.GetEmoticonID(shopItem.itemID);

                    expireDt = emot == null ? string.Empty : emot.expire_dt;
                }
                break;
            case ShopHelper.CostumeType.motion:
                {
                    GameLib.NetData.Motion motion = NetManager.invenCostume.GetMotionID(shopItem.itemID);

                    expireDt = motion == null ? string.Empty : motion.expire_dt;
                }
                break;
        }

        return expireDt;
    }

    private void UpdateRemainTime()
    {
        // Remaining time is only shown on the MY tab.
        if (false == bMyTab)
        {
            return;
        }

        string expireDt = GetExpireTime();

        DateTime time = new DateTime();
        TimeSpan remainTime;

        if (DateTime.TryParse(expireDt, out time))
        {
            remainTime = time - NetManager.ServerTime;

            float aFloat = (float)remainTime.TotalDays;

            // At one day or more, days are rounded to the nearest whole number: 2.6 days shows 3,
            // and 1.4 shows 1. The same number picks the background sprite.
            if (aFloat >= 1)
            {
                int round = Mathf.RoundToInt(aFloat);

                txtRemain.text = string.Format(NetTable.GetUITxt("store_costume_period"), round);

                imgRemainBg.sprite = SprRefer.Instance.GetRemainDaySprites(round);
            }
            else
            {
                // Under one day, the text shows whole hours, or minutes when under an hour, or
                // "over" at zero or less.
                if (remainTime.TotalHours >= 1)
                {
                    // Hours is the hour component only, so 5h40m shows 5.
                    txtRemain.text = string.Format(NetTable.GetUITxt("costume_period_time"), remainTime.Hours);
                }
                else if (remainTime.TotalSeconds > 0 && remainTime.TotalHours < 1)
                {
                    txtRemain.text = string.Format(NetTable.GetUITxt("costume_period_minute"), remainTime.Minutes);
                }
                else if (remainTime.TotalSeconds <= 0)
                {
                    txtRemain.text = NetTable.GetUITxt("costume_period_over"); //만료
                }

                // Every case under one day, including expired, uses the day-0 background.
                imgRemainBg.sprite = SprRefer.Instance.GetRemainDaySprites(0);
            }
        }
        else
        {
            // An expiry that is empty or cannot be parsed shows the purchase-period notice with
            // the -1 background.
            txtRemain.text = NetTable.GetUITxt("store_costume_purchase_365"); //구매 후 365일
            imgRemainBg.sprite = SprRefer.Instance.GetRemainDaySprites(-1);
        }
    }
    private void UpdatePriceInfo(string pRevalueType, int pRevalue)
    {
        // The currency icon comes from the entry's revalue type, and the amount uses the shared
        // number format.
        imgCostType.sprite = SprRefer.Instance.GetMoneySprite(pRevalueType);
        txtCost.text = string.Format(NetTable.GetUITxt("common_number3"), pRevalue);
    }

    private void UpdateGradeLock(bool pMyTab)
    {
        int grade = NetManager.user.grade;
        // For example, a grade-3 user looking at a grade-5 entry outside the MY tab gets a lock.
        // The buy button stays visible but its component is disabled.
        bool lockGrade = (grade < shopItem.grade) && false == pMyTab;

        btnBuy.enabled = !lockGrade;
        objGradeLock.SetActive(lockGrade);

        if (lockGrade)
        {
            string gradeKey = shopItem.grade.ToString();
            txtGradeLock.text = string.Format(NetTable.GetUITxt("store_costume_effect_grade"), gradeKey);
        }
    }
    /// <summary>
    /// Chooses a sale rate: zero on the MY tab, sale_pw plus the couple bonus for couple surprise,
    /// and sale_w otherwise. It passes that rate to both the badges and the weekly-period price.
    /// </summary>
    private void UpdateBadges()
    {
        int saleRate = 0;

        bool bNew = false;
        if (bMyTab == false)
        {
            bNew = (shopItem.badgeType == ShopHelper.BadgeType.n);
        }
        else
        {
            bNew = false;
        }

        bool bHot = (bMyTab == false) && (shopItem.badgeType == ShopHelper.BadgeType.h);
        bool bMotion = shopItem.hasMotion;
        bool bLic = ShopHelper.IsLicenseProduct(shopItem.viewType);

        saleRate = bMyTab ? 0 : bCoupleSurpriseTab ? (shopItem.sale_pw+ShopHelper.GetCoupleSurpriseSale(shopItem.itemID)) : shopItem.sale_w;

        ActivateBadge(bNew, bHot, bLic, saleRate, bMotion);

        // The price uses only saleRate; the fashion sale rate is added in ActivateBadge and
        // affects only the sale tag.
        int price = ShopHelper.GetItemPrice(ShopHelper.GetPriceType(shopItem.viewType, true), UIHelper.Period.w, shopItem.parts, shopItem.revalue, saleRate);
        UpdatePriceInfo(shopItem.revalue_type, price);
    }

    private void ActivateBadge(bool pNew, bool pHot, bool pLicense, int pSaleRate, bool pMotionID)
    {
        objHot.SetActive(pHot);
        objHotBound.SetActive(pHot);

        objNew.SetActive(pNew);
        objNewBound.SetActive(pNew);

        objLic.SetActive(pLicense);

        int fashionSaleRate = 0;
        // Reads bMyTab and bCoupleSurpriseTab, so it depends on UpdateItemInfo having set them
        // first.
        if (bMyTab == false && pLicense == false && bCoupleSurpriseTab == false)
        {
            fashionSaleRate = GameLib.NetManager.FashionSaleRate;
        }

        objMotion.SetActive(pMotionID);


        bool bSale = pSaleRate + fashionSaleRate > 0;
        objSale.SetActive(bSale);

        // The shown rate is capped. For example, a sale of 20 plus a fashion sale of 10 shows 30
        // unless MAX_SALE_RATE is lower.
        int sale = System.Math.Min(pSaleRate + fashionSaleRate, ShopHelper.MAX_SALE_RATE);

        txtSale.text = !bSale ? string.Empty : string.Format(NetTable.GetUITxt("store_costume_tag_sale"), sale);
    }
    #endregion

    #region Event Handler

    public void OnPointerClick(PointerEventData eventData)
    {
        if (shopItem == null)
        {
            return;
        }

        // Toggles when unselecting is allowed or the slot is unselected; a selected slot that
        // cannot unselect stays selected.
        UpdateSelected((true == canUnselect || false == bSelect) ? false == bSelect : true);
        // Dispatches the new selection state together with the entry, before the callback runs.
        CustomEventManager.DispatchEvent(CustomEvt.EQUIP_COSTUME, bSelect, true, shopItem, false);

        if (onSelectItemCallback != null)
        {
            onSelectItemCallback(shopItem);
        }
    }

    /// <summary>
    /// Only stores the flag; the overlay changes on the next UpdateSelected call.
    /// </summary>
    public void SetDisable(bool pDisable)
    {
        bDisable = pDisable;
    }

    #endregion
}
