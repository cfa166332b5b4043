/*
 * Fills one slot of a costume shop list, or shows an empty placeholder and clears the slot's state
 * when it gets null. For a real entry, UpdateItemInfo first decides whether the cart and buy
 * buttons show, based on the item's gender. It then fills the name and icon, the badges and price,
 * the button listeners, the grade lock and the background, in that order. UpdateBtns relies on
 * that order because it attaches listeners only to buttons that are active. A cart click runs, in
 * order, a grade check, a full-cart check, an already-in-cart check and an expiry check before the
 * item is added.
 */
using System;
using GameLib;
using UnityEngine;
using UnityEngine.UI;

public class ItemFashionItTem : ScrollItem {
    public Sprite sprNormalBg;
    public Sprite sprBrandBg;

    public Image imgItem;
    public Image imgCostType;
    public Image imgBg;

    public Text txtItemName;
    public Text txtCost;
    public Text txtSale;
    public Text txtGradeLock;

    public Button btnBuy;
    public Button btnCart;

    public GameObject[] objSetParts;

    public GameObject objEmpty;
    public GameObject objItem;
    public GameObject objHotBound;
    public GameObject objNewBound;
    public GameObject objSale;
    public GameObject objHot;
    public GameObject objNew;
    public GameObject objLic;
    public GameObject objGradeLock;
    public GameObject objAction;
    public GameObject objMotion;

    private ShopHelper.CostumeShopParam shopItem;

    /// <summary>
    /// 무늬만 리셋
    /// </summary>
    void ResetSlot() {
        // Badges, the sale tag, the grade lock and the set parts are all turned off, so an empty
        // slot keeps nothing from the entry it showed before.
        objHot.SetActive(false);
        objNew.SetActive(false);
        objLic.SetActive(false);
        objMotion.SetActive(false);
        objHotBound.SetActive(false);
        objNewBound.SetActive(false);
        objSale.SetActive(false);
        objGradeLock.SetActive(false);

        btnCart.gameObject.SetActive(false);
        txtSale.text = string.Empty;

        for (var i = 0; i < objSetParts.Length; ++i) {
            objSetParts[i].SetActive(false);
        }

        // The buy component is turned back on and both buttons lose their listeners, so a later
        // fill starts from a clean state.
        btnBuy.enabled = true;
        btnBuy.onClick.RemoveAllListeners();
        btnCart.onClick.RemoveAllListeners();
    }

    public void OnUpdate(ShopHelper.CostumeShopParam pParam = null) {
        var hasData = pParam != null;
        shopItem = pParam;

        // The empty placeholder and the item view are opposite states of the same slot.
        objEmpty.SetActive(!hasData);
        objItem.SetActive(hasData);
        if (!hasData) {
            ResetSlot();
            return;
        }

        UpdateItemInfo();
    }

    void UpdateItemInfo() {
        // An item counts as the player's own when its gender is empty, equals the user's sex, or
        // is "a".
        bool isOwnGenderItem = string.IsNullOrEmpty(shopItem.gender) || shopItem.gender.Equals(NetManager.user.sex) || shopItem.gender.Equals("a");
        var isIOSOption = NetManager.EnableIOSOption;

        btnCart.gameObject.SetActive(isOwnGenderItem);

        // With the iOS option on, the buy button hides for another gender's item as well;
        // otherwise it always shows.
        if (isIOSOption) {
            btnBuy.gameObject.SetActive(isOwnGenderItem);
        }
        else {
            btnBuy.gameObject.SetActive(true);
        }

        UpdateBaseInfo();
        UpdateBadges();
        UpdateBtns();
        UpdateGradeLock();
        UpdateBg();
    }

    void UpdateBtns() {
        // Listeners are cleared first, so a reused slot does not stack handlers from its earlier
        // entries.
        btnCart.onClick.RemoveAllListeners();
        btnBuy.onClick.RemoveAllListeners();
        // activeInHierarchy also needs objItem and its parents to be active; OnUpdate turns
        // objItem on before this runs.
        if (btnCart.gameObject.activeInHierarchy) {
            btnCart.onClick.AddListener(delegate {
                //사용할 레벨보다 낮으면 담을 수 없음
                if (shopItem.grade > NetManager.user.grade) {
                    return;
                }

                //장바구니 최대 수량을 넘겼으면
                if (GameConfiguration.Instance.IsMaxCart()) {
                    UISceneController.Instance.AlertBox(new AlertBox.AlertParam(AlertBox.AlertType.CONFIRM, new Vector2(700, 400), NetTable.GetUITxt("store_costume_wishlist_full"), 32, "message_btn_confirm", "message_btn_cancel"));
                    return;
                }

                // GetExpireTime gives an empty string when the player does not own the item.
                var expireTime = GetExpireTime();
                DateTime parsedDate;

                //장바구니에 담겨 있거나
                if (GameConfiguration.Instance.IsInCart(shopItem.itemID)) {
                    UISceneController.Instance.AlertBox(new AlertBox.AlertParam(AlertBox.AlertType.CONFIRM, new Vector2(700, 400), NetTable.GetUITxt("store_costume_wishlist_overlap"), 32, "message_btn_confirm", "message_btn_cancel"));
                    return;
                }

                // The item is added when it is not owned, or when its expiry string parses as a
                // date; a non-empty string that does not parse shows the overlap message instead.
                if (string.IsNullOrEmpty(expireTime) || DateTime.TryParse(expireTime, out parsedDate)) {
                    GameConfiguration.Instance.AddCartItem(shopItem.itemID);
                    UISceneController.Instance.AlertBox(new AlertBox.AlertParam(AlertBox.AlertType.CONFIRM, new Vector2(700, 400), NetTable.GetUITxt("store_costume_wishlist"), 32, "message_btn_confirm", "message_btn_cancel"));
                }
                else {
                    UISceneController.Instance.AlertBox(new AlertBox.AlertParam(AlertBox.AlertType.CONFIRM, new Vector2(700, 400), NetTable.GetUITxt("store_costume_wishlist_overlap"), 32, "message_btn_confirm", "message_btn_cancel"));
                }
            });
        }

        if (btnBuy.gameObject.activeInHierarchy) {
            // The handler is bound to the entry stored at this fill, and UpdateBtns clears it
            // before the next fill.
            btnBuy.onClick.AddListener(shopItem.OnBuyItem);
        }
    }

    void UpdateBaseInfo() {
        imgItem.sprite = ResourceManager.LoadSpriteICO(shopItem.iconPath);
        objAction.SetActive(shopItem.IsActionEmot);

        string szTitle = string.Empty;
        string szKeyString = string.Empty;
        ObjectTextParam objTextParam = null;

        // Every set part is hidden first, and only the costume type turns its own parts back on.
        for (var i = 0; i < objSetParts.Length; ++i) {
            objSetParts[i].SetActive(false);
        }

        // An item type not listed here leaves the name empty.
        switch (shopItem.itemType) {
            case ShopHelper.CostumeType.costume:
            // Costume text keys are built from the type name and the item ID; the other types look
            // up their text by the bare item ID.
            szKeyString = UIHelper.GetObjectKeyWithUnderLine(shopItem.itemType.ToString(), shopItem.itemID);
            objTextParam = NetTable.GetObjectTextParam(szKeyString);
            szTitle = objTextParam == null ? string.Empty : objTextParam.title;
            shopItem.UpdateSetParts(objSetParts);
            break;

            case ShopHelper.CostumeType.pet:
            case ShopHelper.CostumeType.djbox:
            case ShopHelper.CostumeType.effect:
            case ShopHelper.CostumeType.emot:
            szKeyString = shopItem.itemID;
            objTextParam = NetTable.GetObjectTextParam(szKeyString);
            szTitle = objTextParam == null ? string.Empty : objTextParam.title;
            break;

            case ShopHelper.CostumeType.motion:
            szKeyString = shopItem.itemID;
            objTextParam = NetTable.GetObjectTextParam(szKeyString);
            // A motion's label combines its title and description through the store_motion_view
            // format.
            string szSetString = objTextParam == null ? string.Empty : string.Format(NetTable.GetUITxt("store_motion_view"), objTextParam.title, objTextParam.des);
            szTitle = szSetString;
            break;
        }

        txtItemName.text = szTitle;
    }

    /// <summary>
    /// 이용기간을 체크
    /// </summary>
    string GetExpireTime() {
        // Each item type reads expire_dt from its own inventory collection; a type that is not
        // listed returns empty.
        string szExpireTime = string.Empty;

        switch (shopItem.itemType) {
            case ShopHelper.CostumeType.emot:
            var emoticon = NetManager.invenCostume.GetEmoticonID(shopItem.itemID);
            szExpireTime = emoticon == null ? string.Empty : emoticon.expire_dt;
            break;

            case ShopHelper.CostumeType.motion:
            var motion = NetManager.invenCostume.GetMotionID(shopItem.itemID);
            szExpireTime = motion == null ? string.Empty : motion.expire_dt;
            break;

            case ShopHelper.CostumeType.costume:
            var costume = NetManager.invenCostume.GetCostumesID(shopItem.itemID);
            szExpireTime = costume == null ? string.Empty : costume.expire_dt;
            break;

            case ShopHelper.CostumeType.djbox:
            var djbox = NetManager.invenCostume.GetDjBoxesID(shopItem.itemID);
            szExpireTime = djbox == null ? string.Empty : djbox.expire_dt;
            break;

            case ShopHelper.CostumeType.pet:
            var pet = NetManager.invenCostume.GetPetsID(shopItem.itemID);
            szExpireTime = pet == null ? string.Empty : pet.expire_dt;
            break;

            case ShopHelper.CostumeType.effect:
            var effect = NetManager.invenCostume.GetCostumeEffectsID(shopItem.itemID);
            szExpireTime = effect == null ? string.Empty : effect.expire_dt;
            break;
        }

        return szExpireTime;
    }

    /// <summary>
    /// 재화타입/가격 업데이트
    /// </summary>
    void UpdatePriceInfo(string pRevalueType, int pRevalue) {
        // Shows the currency sprite for the revalue type and the price in the common_number3
        // format.
        imgCostType.sprite = SprRefer.Instance.GetMoneySprite(pRevalueType);
        txtCost.text = string.Format(GameLib.NetTable.GetUITxt("common_number3"), pRevalue);
    }

    void UpdateGradeLock() {
        var isPlayerGrade = NetManager.user.grade >= shopItem.grade;

        if (!isPlayerGrade) {
            txtGradeLock.text = string.Format(GameLib.NetTable.GetUITxt("store_costume_effect_grade"), GameLib.NetTable.GetObjTxtTitle(shopItem.grade.ToString()));
        }

        // Below the required grade, the Button component itself is turned off and the lock overlay
        // shows.
        btnBuy.enabled = isPlayerGrade;
        objGradeLock.SetActive(!isPlayerGrade);
    }

    void UpdateBadges() {
        bool isLicense = ShopHelper.IsLicenseProduct(shopItem.viewType);
        var isNew = shopItem.badgeType == ShopHelper.BadgeType.n;
        var isHot = shopItem.badgeType == ShopHelper.BadgeType.h;
        // Only the item's own sale_w goes into the price; the banner sale affects the sale tag
        // alone.
        int saleRate = shopItem.sale_w;
        ActivateBadge(isNew, isHot, isLicense, saleRate, shopItem.hasMotion);

        // The price uses the type derived from viewType, the w period, the parts, the base revalue
        // and that sale rate.
        int revalue = ShopHelper.GetItemPrice(ShopHelper.GetPriceType(shopItem.viewType),
            UIHelper.Period.w,
            shopItem.parts,
            shopItem.revalue,
            saleRate);
        UpdatePriceInfo(shopItem.revalue_type, revalue);
    }

    void UpdateBg() {
        if (shopItem == null) {
            imgBg.sprite = sprNormalBg;
        }
        else {
            // Brand products get the brand background; everything else gets the normal one.
            imgBg.sprite = ShopHelper.IsBrandProduct(shopItem.viewType) ? sprBrandBg : sprNormalBg;
        }
    }
    void ActivateBadge(bool pNew, bool pHot, bool pLicense, int pSaleRate, bool pMotion) {
        var fashionSaleRate = pLicense ? 0 : NetManager.FashionSaleRate; //상단 배너 세일

        objHot.SetActive(pHot);
        objHotBound.SetActive(pHot);
        objNew.SetActive(pNew);
        objNewBound.SetActive(pNew);

        objLic.SetActive(pLicense);
        objMotion.SetActive(pMotion);

        const string kSale = "store_costume_tag_sale";
        // The tag hides when the combined rate is zero or less, e.g. sale 0 with banner 0; 15 with
        // banner 10 shows 25 if MAX_SALE_RATE is not lower.
        var isSaleZero = pSaleRate + fashionSaleRate <= 0;
        objSale.SetActive(!isSaleZero);

        var saleValue = Math.Min(pSaleRate + fashionSaleRate, ShopHelper.MAX_SALE_RATE);
        // The shown value is capped at MAX_SALE_RATE, but whether the tag shows is decided by the
        // uncapped sum.
        txtSale.text = isSaleZero ? string.Empty : string.Format(GameLib.NetTable.GetUITxt(kSale), saleValue);
    }
}
