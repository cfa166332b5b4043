/*
 * Renders one costume slot in a scrolling coordination list and reports taps and purchases through
 * callbacks. OnUpdate is the entry point: it clears buy listeners, stores the costume, switches
 * between the empty and filled views and picks the background. For a filled slot it then fills the
 * icon and name, the selection mark, the set-part previews and the grade lock, and finally the
 * ownership block. Ownership decides between two displays: owned items show their remaining time,
 * and unowned items show the buy button with a discounted price and a sale tag. Tapping the slot
 * flips its selection and passes the new state to the equip callback.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using GameLib;

public class ItemShopCoordi : ScrollItem, IPointerClickHandler
{
    /// <summary>
    /// Invoked from OnPointerClick with the selection state after it has been toggled.
    /// </summary>
    private PopMyCoordi.OnEquipItemCallback onEquipCallback = null;
    private PopMyCoordi.OnBuyItemCallback onBuyCallback = null;

    public Sprite sprNormal = null;
    public Sprite sprMagicGacha = null;
    public Sprite sprBrand = null;

    public GameObject objEmpty = null;
    public GameObject objSlot = null;
    public GameObject[] objSetParts = null; // 코스튬. 한벌의 미리보기에 쓰임.

    public GameObject objRemain = null;

    public GameObject objSale = null;
    public GameObject objSelected = null;
    public GameObject objLock = null;
    public GameObject objMotion = null;

    public Button btnBuy = null;
    public Image imgItem = null;
    public Image imgRevalue = null;
    public Image imgBg = null;
    public Image imgRemainBg = null;
    public Text txtRemain = null;

    public Text txtPrice = null;
    public Text txtSale = null;
    public Text txtLock = null;
    public Text txtItemName = null;

    AvatarCostumeParam costumeParam;

    /// <summary>
    /// Kept in step with objSelected by UpdateSelected, so OnPointerClick toggles from the state
    /// that is on screen.
    /// </summary>
    bool bSelected = false;
    /// <summary>
    /// Reset to 0 on every OnUpdate; only the unowned branch of UpdateOwnStatus raises it, so owned
    /// and empty slots never show a sale tag.
    /// </summary>
    int saleRate = 0;

    /// <summary>
    /// 장착 or 해제 이벤트 리스너 설정
    /// </summary>
    public void SetEquipListener(PopMyCoordi.OnEquipItemCallback pCallback)
    {
        onEquipCallback = pCallback;
    }

    /// <summary>
    /// 구매하기 이벤트 리스너 설정
    /// </summary>
    public void SetBuyListener(PopMyCoordi.OnBuyItemCallback pCallback)
    {
        onBuyCallback = pCallback;
    }

    public string ItemID
    {
        get
        {
            return costumeParam != null ? costumeParam.costume_id : string.Empty;
        }
    }

    public void OnUpdate(AvatarCostumeParam pParam, bool pSelected)
    {
        // Slots are reused for different costumes, and UpdateOwnStatus adds a listener on each
        // refresh, so old listeners must go first or one press would fire for earlier items too.
        btnBuy.onClick.RemoveAllListeners();

        costumeParam = pParam;

        bool bIsNull = (null == costumeParam);

        saleRate = 0;

        objEmpty.SetActive(bIsNull);
        objSlot.SetActive(!bIsNull);

        // Runs for empty slots as well; with no costume it falls back to sprNormal.
        UpdateItemBg();

        if (!bIsNull)
        {
            UpdateItemInfo();

            UpdateSelected(pSelected);

            pParam.UpdateSetParts(objSetParts);

            UpdateLock(pParam.grade);
            // Dereferences costumeParam, so it is only reached inside the non-null branch.
            UpdateOwnStatus();
        }
    }

    void UpdateItemBg()
    {
        if (null == costumeParam)
        {
            imgBg.sprite = sprNormal;
        }

        else if (costumeParam.revalue_type.Equals(UIHelper.Money.mg.ToString()))
        {
            imgBg.sprite = sprMagicGacha;
        }

		else
		{
			imgBg.sprite = ShopHelper.IsBrandProduct(costumeParam.view) ? sprBrand : sprNormal;
		}
    }

    void UpdateOwnStatus()
    {
        string id = costumeParam.costume_id;

        // The item counts as owned exactly when the inventory returns a costume for this id.
        NetData.Costume cCostume = NetManager.invenCostume.GetCostumesID(id);

        bool bOwn = (null != cCostume);

        btnBuy.gameObject.SetActive(!bOwn);
        objRemain.SetActive(bOwn);

        if (bOwn)
        {
            // If the expiry string fails to parse, the slot shows the fixed purchase_365 text and
            // the remaining-day sprite for -1.
            if (System.DateTime.TryParse(cCostume.expire_dt, out var expire) == false)
            {
                txtRemain.text = NetTable.GetUITxt("store_costume_purchase_365");
                imgRemainBg.sprite = SprRefer.Instance.GetRemainDaySprites(-1);
            }
            else
            {
                // Measured against server time. With at least one day left the count is rounded,
                // so 2.6 days shows 3 and 1.4 shows 1. Anything under one day, such as 0.8 days,
                // falls through to the hour and minute texts below.
                var diff = expire - NetManager.ServerTime;
                var days = (float)diff.TotalDays;
                if (days >= 1f)
                {
                    var remainDay = Mathf.RoundToInt(days);
                    txtRemain.text = string.Format(NetTable.GetUITxt("store_costume_period"), remainDay);
                    imgRemainBg.sprite = SprRefer.Instance.GetRemainDaySprites(remainDay);
                }
                else
                {
                    // Under one day, diff.Hours equals the whole hours left, so 5h30m shows 5.
                    // Forty minutes shows 40 from the minute branch, and zero or negative time
                    // shows the expired text. All of these use the sprite for 0.
                    if (diff.TotalHours >= 1f)
                    {
                        txtRemain.text = string.Format(NetTable.GetUITxt("costume_period_time"), diff.Hours);
                    }
                    else if (diff.TotalSeconds > 0f)
                    {
                        txtRemain.text = string.Format(NetTable.GetUITxt("costume_period_minute"), diff.Minutes);
                    }
                    else if (diff.TotalSeconds <= 0f)
                    {
                        txtRemain.text = NetTable.GetUITxt("costume_period_over");
                    }
                    imgRemainBg.sprite = SprRefer.Instance.GetRemainDaySprites(0);
                }
            }
        }
        else
        {
            imgRevalue.sprite = SprRefer.Instance.GetMoneySprite(costumeParam.revalue_type, false);

            // The lambda reads the costumeParam field when it is pressed, which is the costume
            // stored by the latest OnUpdate.
            btnBuy.onClick.AddListener(() =>
            {
                if (onBuyCallback != null)
                {
                    onBuyCallback(costumeParam);
                }
            });

            // 할인율 구하기
            ShopHelper.GetCostumeProduct(
                (ShopHelper.ViewType)costumeParam.view,
                costumeParam.costume_id, 
                out var badgeType,
                out var event_sale,
                out var best_rate,
                out var prd_sale,
                out var launch_sale,
                out var cate_sale,
                out var coupon);

            int totalSale = event_sale + launch_sale;

            // License products get no fashion rate. For example, event 10, launch 5 and fashion 20
            // give 35, capped at MAX_SALE_RATE. That figure only drives the tag; the price gets
            // the 15 from the event and launch rates.
            int AdageSale = ShopHelper.IsLicenseProduct(costumeParam.view) ? 0 : NetManager.FashionSaleRate;

            saleRate = Mathf.Min(totalSale + AdageSale, ShopHelper.MAX_SALE_RATE);

            // GetItemPrice adds the fashion discount itself, so only the event and launch rates go in.
            int nPrice = ShopHelper.GetItemPrice(
                ShopHelper.GetPriceType(costumeParam.view, true),
                UIHelper.Period.w,
                costumeParam.parts,
                costumeParam.revalue,
                totalSale,
                false,
                false,
                0);

            txtPrice.text = string.Format(NetTable.GetUITxt("common_number3"), nPrice);
        }

        bool bIsSale = saleRate > 0;
        objSale.SetActive(bIsSale);

        // The tag uses the capped saleRate, so an owned item, where saleRate stays 0, hides both
        // the tag object and its text.
        txtSale.text = bIsSale ? string.Format(NetTable.GetUITxt("store_costume_tag_sale"), saleRate) : string.Empty;
    }

    void UpdateItemInfo()
    {
        objMotion.SetActive(costumeParam.hasMotion);

        imgItem.sprite = ResourceManager.LoadSpriteICO(costumeParam.iconPath);

        txtItemName.text = costumeParam.title;
    }

    // 등급 잠금 정보 갱신
    void UpdateLock(int pGrade)
    {
        // Locked when the user's grade is below the item's grade. For example, a user grade of 2
        // against an item grade of 3 shows the lock.
        bool bLock = NetManager.user.grade < pGrade;
        objLock.SetActive(bLock);

        // 텍스트
        if (bLock)
        {
            string strKey = pGrade.ToString();
            // The grade number itself serves as the object-text key for the grade title shown in
            // the lock message.
            txtLock.text = string.Format(NetTable.GetUITxt("store_costume_effect_grade"), NetTable.GetObjTxtTitle(strKey));
        }
    }

    public void UpdateSelected(bool pSelect)
    {
        bSelected = pSelect;
        objSelected.SetActive(pSelect);
    }

    // 선택시
    public void OnPointerClick(PointerEventData eventData)
    {
        // Empty slots ignore taps, so neither selection nor the callback changes.
        if (costumeParam == null)
        {
            return;
        }

        // The toggle happens before the callback, so the callback receives the new state.
        UpdateSelected(!bSelected);
        if (onEquipCallback != null)
        {
            onEquipCallback(bSelected, costumeParam);
        }
    }
}
