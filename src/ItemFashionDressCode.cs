/*
 * Shows one costume dress-code set in a scrollable shop list and lets the player buy it. OnUpdate
 * stores the shop entry, then fills the set parts, name, icon, badges, sale tag and price, then
 * the ownership state, then the background. Ownership decides the buy button: an owned item
 * unlocks it, and an unowned one is locked or unlocked by the player's grade. A buy click hands
 * the stored entry's purchase flow the owned-and-infinite flag and UpdatePossessionInfo as a
 * callback, so OnUpdate must run before any click.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 코스튬 드레스코디 단일 아이템
/// </summary>
public class ItemFashionDressCode : ScrollItem
{
    public Button btnBuy;
    public GameObject[] objParts;
    public GameObject[] objBadge;
    public GameObject objPossession;
    public GameObject ObjSale;
    public GameObject ObjGradeLock;
    public Image imgItem;
    public Image imgCostType;
    public Image imgBg;
    public Sprite sprNormalBg;
    public Sprite sprBrandBg;
    public Text txtItemName;
    public Text txtCost;
    public Text txtSale;
    public Text txtGradeLock;

    GameLib.ShopHelper.CostumeShopParam shopItem;
    /// <summary>
    /// Set only for an owned item whose isInfinity is true, and passed to the purchase flow on
    /// every buy click.
    /// </summary>
    bool isPossessionAndInfinity = false;

    protected override void Start()
    {
        base.Start();
        // The listener is added once here and reads whatever shopItem the latest OnUpdate stored.
        btnBuy.onClick.AddListener(OnBuyItem);
    }

    public void OnUpdate(GameLib.ShopHelper.CostumeShopParam pParam)
    {
        shopItem = pParam;
        SetDisplayInfo();
        UpdatePossessionInfo();
        UpdateBg();
    }

    /// <summary>
    /// FashionDressSubMenu(GameObject) Child 설정
    /// </summary>
    void SetDisplayInfo()
    {
        shopItem.UpdateSetParts(objParts); //코디 아이템만.

        txtItemName.text = shopItem.itemName;
        imgItem.sprite = GameLib.ResourceManager.LoadSpriteICO(shopItem.iconPath);

        int saleRate = 0;
        GameLib.ShopHelper.PriceType type = GameLib.ShopHelper.GetPriceType(shopItem.viewType); //프라이스 타입
        // Licensed products get no banner sale, so only their own sale_w counts for them.
        int fashionSaleRate = GameLib.ShopHelper.IsLicenseProduct(shopItem.viewType) ? 0 : GameLib.NetManager.FashionSaleRate; //상단 배너 세일
        bool[] isBadge = GetBadgeInfo(ref saleRate);
        // The badge rate adds the item and banner sales and caps the sum, e.g. sale_w 20 plus
        // banner 10 gives 30 unless MAX_SALE_RATE is lower.
        int saleRate2 = Math.Min(saleRate + fashionSaleRate, GameLib.ShopHelper.MAX_SALE_RATE);
        ActiveBadge(isBadge, saleRate2);
        // The price takes saleRate, which GetBadgeInfo filled from sale_w alone, at the w period.
        int price = GameLib.ShopHelper.GetItemPrice(type, GameLib.UIHelper.Period.w, shopItem.parts, shopItem.revalue, saleRate, false, false);

        imgCostType.sprite = SprRefer.Instance.GetMoneySprite(shopItem.revalue_type);//재화
        txtCost.text = string.Format(GameLib.NetTable.GetUITxt("common_number3"), price);
    }

    /// <summary>
    /// parameter data에서  뱃지 정보 얻어옴.
    /// new[0] hot[1] licence[2] action[3] motion[4] 이게 순서
    /// </summary>
    bool[] GetBadgeInfo(ref int iSalePer)
    {
        // The order of these flags must match the order of objBadge, because ActiveBadge pairs
        // them by index.
        bool[] isBadge =
        {
            shopItem.badgeType == GameLib.ShopHelper.BadgeType.n,
            shopItem.badgeType == GameLib.ShopHelper.BadgeType.h,
            GameLib.ShopHelper.IsLicenseProduct(shopItem.viewType),
            shopItem.IsActionEmot,
            shopItem.hasMotion
        };

        iSalePer = shopItem.sale_w;
        return isBadge;
    }

    void BuyButtonLock(bool isLock)
    {
        btnBuy.interactable = !isLock;
        imgCostType.color = isLock ? Color.gray : Color.white;
        txtCost.color = isLock ? Color.gray : Color.white;
    }

    void ActiveBadge(bool[] pisBadge, int piSaleRate)
    {
        // Each objBadge element reads the flag with the same index, so objBadge can hold at most
        // the five flags built in GetBadgeInfo.
        Extension.ArrayEvent(objBadge, (i, go) => { go.SetActive(pisBadge[i]); });
        SetSaleInfo(piSaleRate);
    }

    void SetSaleInfo(int piSaleRate)
    {
        // A rate of zero or less hides the sale tag and leaves its old text unchanged.
        var isSale = piSaleRate > 0;
        ObjSale.SetActive(isSale);
        if (isSale)
        {
            txtSale.text = string.Format(GameLib.NetTable.GetUITxt("store_costume_tag_sale"), piSaleRate);
        }
    }

    void UpdatePossessionInfo()
    {
        //파츠가 다 보유중인지나.
        var iPart = GameLib.NetManager.invenCostume.GetCostumesID(shopItem.itemID);
        // A costume entry in the inventory with this item ID counts as owned.
        if (iPart != null)
        {
            objPossession.SetActive(true);
            isPossessionAndInfinity = iPart.isInfinity;
            BuyButtonLock(false);
        }
        else
        {
            objPossession.SetActive(false);
            isPossessionAndInfinity = false;
            // The grade is checked only for unowned items. An owned item always has the button
            // unlocked.
            CheckGrade();
        }
    }

    void UpdateBg()
    {
        // With no entry stored, the normal background is used.
        if (shopItem == null)
        {
            imgBg.sprite = sprNormalBg;
        }
        else
        {
            imgBg.sprite = GameLib.ShopHelper.IsBrandProduct(shopItem.viewType) ? sprBrandBg : sprNormalBg;
        }
    }

    void CheckGrade()
    {
        // Players at or above the item's grade may buy it.
        var isPlayerGrade = GameLib.NetManager.user.grade >= shopItem.grade;

        //잠김
        if (btnBuy.interactable != isPlayerGrade)
        {
            // The lock state changes only when the button's current interactable state disagrees
            // with the grade result.
            BuyButtonLock(!isPlayerGrade);
        }

        if (!isPlayerGrade)
        {
            txtGradeLock.text = string.Format(GameLib.NetTable.GetUITxt("store_costume_effect_grade"), GameLib.NetTable.GetObjTxtTitle(shopItem.grade.ToString()));
        }
    }

    void OnBuyItem()
    {
        // After a purchase, the callback re-reads ownership, so the badge and the button state
        // follow the new inventory.
        shopItem.OnBuyItem(isPossessionAndInfinity, false, UpdatePossessionInfo);
    }
}
