/*
 * Fills one shop row from either an item shop entry or a VIP ticket entry. Each OnUpdate clears
 * per-row state, rewires the buy button, then sets the sprites, texts, lock overlay, badges and
 * price. For a gacha entry with cooldown data it starts StartGachaTimer, which counts down once
 * per second and then switches the row to its free state. The coroutines are started and stopped
 * by name, so OnUpdate and OnDisable can stop a timer left over from earlier binding.
 */
using GameLib;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ItemShopSlot : ScrollItem
{
    public GameObject objHot;
    public GameObject objNew;
    public GameObject objSale;
    public GameObject objFree;
    public GameObject objCoolTime;
    public GameObject objLock;

    public Text txtName;
    public Text txtDesc;
    public Text txtPrice;
    public Text txtSale;
    public Text txtRemainTime;
    public Text txtLock;

    public Image imgItem;
    public Image imgRibbon;
    public Image imgPrice;

    public Slider sliderTime;

    public Button btnInfo;
    public Button btnBuy;

    /// <summary>
    /// The buy listener reads this when clicked, not when bound, so it reports true once the
    /// countdown has ended.
    /// </summary>
    private bool bFree;
    [HideInInspector]
    public List<EventBoxParam> sboxParamList = new List<EventBoxParam>();
    protected override void OnDisable()
    {
        StopCoroutine("StartGachaTimer");
    }

    public void OnUpdate(ShopHelper.ItemShopParam pParam, Sprite pSprRibbon, Sprite pSprItem, MainUIItemShop.OnBuyItemCallback pOnBuyItemCallback = null)
    {
        // Crew entries show a purchase label with no number in place of a price.
        bool _isEquipItem = pParam.itemType == ShopHelper.ItemType.Crew;

        sboxParamList.Clear();
        // A recycled row may still be counting down for its previous entry; stopping here keeps
        // that timer from writing into the new one.
        StopCoroutine("StartGachaTimer");

        bFree = false;
        // Listeners are cleared first so a recycled row never fires the callback of an earlier
        // entry.
        btnBuy.onClick.RemoveAllListeners();
        btnBuy.onClick.AddListener(() =>
        {
            pOnBuyItemCallback?.Invoke(pParam, this.bFree);
        });

        imgItem.sprite = pSprItem != null ? pSprItem : RewardHelper.GetRewardItemSprite(pParam.itemID);
        imgRibbon.sprite = pSprRibbon;

        ObjectTextParam objectText = NetTable.GetObjectTextParam(pParam.itemID);
        if (objectText != null)
        {
            txtName.text = objectText.title;

            string[] desParts = objectText.des.Split('|');
            // With a '|' present, only the second segment is shown, e.g. "a|b|c" shows "b";
            // otherwise the whole text is shown.
            txtDesc.text = desParts.Length <= 1 ? objectText.des : desParts[1];
        }
        UpdateLock(pParam.grade, pParam.lvl);

        if (pParam.itemType == ShopHelper.ItemType.Gacha)
        {
            // bFree is still false here, so cooldown data shows the cooldown object and hides the
            // free one.
            UpdateCoolTimeObj(pParam.coolTimeData);
            UpdateBadges(false, false);

            // Cooldown data takes priority over any price choice; its price text is replaced by
            // the free label when the timer ends.
            if (pParam.coolTimeData != null)
                StartCoroutine("StartGachaTimer", pParam);
            else if (pParam.gachaType == ShopHelper.GachaType.rb && pParam.count > NetManager.monetary.tg)
                UpdateUIData(pParam.revalueType, "common_number3", pParam.revalue);
            else if (pParam.gachaType == ShopHelper.GachaType.rb2)
            {
                // rb2 draws are checked against the tl balance rather than tg or tj.
                if (pParam.count <= NetManager.monetary.tl)
                    UpdateUIData(pParam.GetTicketType(), "common_number1", NetManager.monetary[pParam.GetTicketType().ToString()]);
                else
                    UpdateUIData(pParam.revalueType, "common_number3", pParam.revalue);
            }
            else
            {
                // When the draw's own ticket (tg for rb, tj for rb1) covers it, the price shows the
                // owned ticket count with the ticket icon. Otherwise it falls back to the revalue
                // price.
                if (pParam.gachaType == ShopHelper.GachaType.rb && pParam.count <= NetManager.monetary.tg)
                    UpdateUIData(pParam.GetTicketType(), "common_number1", NetManager.monetary[pParam.GetTicketType().ToString()]);
                else if (pParam.gachaType == ShopHelper.GachaType.rb1 && pParam.count <= NetManager.monetary.tj)
                    UpdateUIData(pParam.GetTicketType(), "common_number1", NetManager.monetary[pParam.GetTicketType().ToString()]);
                else
                    UpdateUIData(pParam.revalueType, "common_number3", pParam.revalue);
            }
        }
        else
        {
            // With no argument, both the cooldown and free objects are hidden.
            UpdateCoolTimeObj();

            //상품
            NetData.CostumeItemProduct productdata = ShopHelper.GetItemProduct(pParam.itemID);
            if (productdata != null)
            {
                ShopHelper.BadgeType _badge = ShopHelper.GetBadgeTypeFromString(productdata.badge);

                // Badge n turns on the new marker, h the hot marker; sale_s is the sale rate.
                UpdateBadges(_badge == ShopHelper.BadgeType.n, _badge == ShopHelper.BadgeType.h, (productdata.sale_s));
            }
            else
                UpdateBadges(false, false);

            // For crew items the price object is null, so the label is formatted with no argument.
            UpdateUIData(pParam.revalueType, _isEquipItem ? "store_costume_pop_purchase" : "common_number3", _isEquipItem ? null : pParam.revalue.ToString());
        }
    }

    public void OnUpdate(VipTicketShopParam pParam, Sprite pSprRibbon, System.Action<VipTicketShopParam, RewardData, List<EventBoxParam>> pOnBuyShopCallback)
    {
        sboxParamList.Clear();
        bFree = false;

        UIHelper.ObtainType _obtainType = UIHelper.IdToEnumObtain(pParam.item_id, true, true);

        // The reward data is built once at bind time and captured by the buy listener below.
        RewardData rewardData = RewardHelper.GetRewardData(_obtainType, pParam.item_id, pParam.item_revalue, true, RewardHelper.TEXT_TYPE.VIP_SHOP);

        btnBuy.onClick.RemoveAllListeners();
        btnBuy.onClick.AddListener(() =>
        {
            pOnBuyShopCallback?.Invoke(pParam, rewardData, this.sboxParamList);
        });

        imgItem.sprite = rewardData.sprRewardItem;
        imgRibbon.sprite = pSprRibbon;
        txtName.text = rewardData.strRewardAmount;

        // Shrinks the name font after it is set; see UpdateTextSize.
        StartCoroutine("UpdateTextSize");
        RewardHelper.SetButtonBoxInfo(btnInfo, _obtainType, pParam.item_id, pParam.item_revalue, false, ref sboxParamList);

        ObjectTextParam objectText = NetTable.GetObjectTextParam(pParam.item_id);

        // Description text is only shown for item-type rewards and is cleared for every other
        // type.
        if (objectText != null && _obtainType == UIHelper.ObtainType.item)
        {
            string[] _split = objectText.des.Split('|');
            txtDesc.text = _split.Length <= 1 ? objectText.des : _split[1];
        }
        else
            txtDesc.text = string.Empty;

        UpdateLock(pParam.grade, pParam.lvl);

        //상품
        NetData.CostumeItemProduct productdata = ShopHelper.GetItemProduct(pParam.item_id);
        if (productdata != null)
        {
            ShopHelper.BadgeType _badge = ShopHelper.GetBadgeTypeFromString(productdata.badge);

            // No sale rate is passed, so the sale badge is always hidden for VIP entries.
            UpdateBadges(_badge == ShopHelper.BadgeType.n, _badge == ShopHelper.BadgeType.h);
        }
        else
            UpdateBadges(false, false);

        UpdateUIData(pParam.revalue_type, "common_number3", pParam.revalue.ToString());
    }

    IEnumerator UpdateTextSize()
    {
        // Resets to 20, then WaitWhile lowers the size by one each time it checks, until the text
        // fits; e.g. if it fits at 17, three checks shrink it.
        this.txtName.fontSize = 20;

        yield return new WaitWhile(() => UpdateTextFontSize());
    }

    private bool UpdateTextFontSize()
    {
        bool _result = false;

        // Stops at font size 0, so text that never fits cannot loop forever.
        if (this.txtName.preferredHeight > this.txtName.rectTransform.sizeDelta.y
            && this.txtName.fontSize > 0)
        {
            this.txtName.fontSize -= 1;
            _result = true;
        }

        return _result;
    }

    private void UpdateUIData(object pImgPriceId, string pTxtPrefix, object pObjPrice)
    {
        imgPrice.sprite = RewardHelper.GetRewardItemSprite(pImgPriceId.ToString());
        // A null price formats the template with no argument.
        txtPrice.text = pObjPrice != null ? string.Format(NetTable.GetUITxt(pTxtPrefix), pObjPrice) : string.Format(NetTable.GetUITxt(pTxtPrefix));
    }

    private void UpdateCoolTimeObj(NetData.CoolTimeGacha.Cool pCoolTime = null)
    {
        objCoolTime.SetActive(pCoolTime != null && !bFree);
        objFree.SetActive(pCoolTime != null && bFree);
    }

    IEnumerator StartGachaTimer(ShopHelper.ItemShopParam pParam)
    {
        int _hour = 0, _min = 0, _sec = 0;

        // Seconds passed on the server clock since pivotTime; DateTime.MinValue means no pivot, so
        // nothing is counted.
        int nowAccTime = (pParam.pivotTime != System.DateTime.MinValue) ? (int)(GameLib.NetManager.ServerTime - pParam.pivotTime).TotalSeconds : 0;//현재 쿨타임

        // For example, remain_sec 600 with 100 seconds passed leaves 500; a value of zero or less
        // skips the loop and makes the row free at once.
        int _remainSec = pParam.coolTimeData.remain_sec - nowAccTime;//쿨타임 - 누적쿨타임

        while (_remainSec > 0)
        {
            //나머지 시간
            _hour = _remainSec / (60 * 60);
            // For example, 3725 seconds gives 1 hour, then (3725 - 3600) / 60 = 2 minutes, then 5
            // seconds.
            _min = (_remainSec - (_hour * 60 * 60)) / 60;
            _sec = (_remainSec - ((_hour * 60 * 60) + (_min * 60)));

            //남은 시간 표시
            txtRemainTime.text = string.Format(GameLib.NetTable.GetUITxt("store_gacha_free_time"), _hour, _min, _sec);

            //슬라이더 (유저기준시간~끝나는시간 사이)
            sliderTime.value = (float)(pParam.coolTimeData.cooltime - _remainSec) / (float)pParam.coolTimeData.cooltime;
            // The slider above uses (cooltime - remaining) / cooltime, e.g. 3600 and 900 give
            // 0.75; the count drops one per loop with a one-second wait between.
            --_remainSec;

            yield return WaitSecond.Get(1f);
        }

        // Waits one frame after the countdown before switching the row to free.
        yield return null;

        // The objects are toggled directly here instead of through UpdateCoolTimeObj, and bFree
        // makes the existing buy listener report a free draw.
        bFree = true;
        objCoolTime.SetActive(false);
        objFree.SetActive(true);
        txtPrice.text = GameLib.NetTable.GetUITxt("store_gacha_free");
    }

    private void UpdateBadges(bool pNew = false, bool pHot = false, int pSaleRate = 0)
    {
        objNew.SetActive(pNew);

        // The sale badge appears only for a positive rate; otherwise the sale text is cleared.
        bool _bSale = pSaleRate > 0;

		objHot.SetActive(pHot);
		objSale.SetActive(_bSale);
		txtSale.text = !_bSale ? string.Empty : string.Format(NetTable.GetUITxt("store_costume_tag_sale"), pSaleRate);
    }

    private void UpdateLock(int pGradeLock, int pLvlLock)
    {
        // Grade is checked before level, so when both lock the row the grade message is shown;
        // when neither does, the overlay hides and txtLock keeps its old text.
        bool _isLockByGrade = pGradeLock > NetManager.user.grade;
        bool _isLockByLvl = pLvlLock > NetManager.user.lvl;

        objLock.SetActive(_isLockByGrade || _isLockByLvl);

        if (_isLockByGrade)
        {
            string _strGrade = pGradeLock.ToString();
            // The grade number, as a string, is the key for its title text.
            txtLock.text = string.Format(NetTable.GetUITxt("store_costume_effect_grade"), NetTable.GetObjTxtTitle(_strGrade));
        }
        else if (_isLockByLvl)
        {
            // Level locks reuse the grade template with a formatted level string in its place.
            string _strLvl = string.Format(NetTable.GetUITxt("common_level"), pLvlLock);
            txtLock.text = string.Format(NetTable.GetUITxt("store_costume_effect_grade"), _strLvl);
        }
    }
}
