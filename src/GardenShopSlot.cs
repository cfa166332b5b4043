/*
 * Fills one garden shop row from an item definition and the player's ownership entry, which is
 * null when the item is not owned. The ownership entry picks between a buy button and an install
 * button, and both report to the same callback with a flag for install. The row also sets the
 * picture, scaled to the item's footprint, and the price icon. It shows a couple-grade lock, plus
 * new and event badges that depend on the server time. Some skills get a remaining count, and
 * functional objects get a guide button.
 */
using GameLib;
using UnityEngine;
using System;
using UnityEngine.UI;
using GameLib.ScriptableData;

public class GardenShopSlot : ScrollItem
{
    public Sprite sprRuby;
    public Sprite sprDen;
    public GameObject objLock, objNew, objEvent, objRemaind;
    public RawImage imgItem;
    public Image imgRevalue, imgCoupleGrade;
    public Text txtName, txtGradeLock, txtRevalue, txtOwnCnt, txtRemainCnt;
    public Button btnBuy, btnInstall, btnGuide;

    private float MAX_SIZE = 165;

    public void OnUpdate(GardenItemParam pItem, NetData.FlowerBox pOwnInfo, PopGardenShop.OnSelectItemCallback pCallback)
    {
        bool isOwning = null != pOwnInfo;
        btnBuy.gameObject.SetActive(false == isOwning);
        btnInstall.gameObject.SetActive(isOwning);
        txtOwnCnt.text = (false == isOwning) ? string.Empty
            : string.Format(NetTable.GetUITxt("garden_inventory_count"), pOwnInfo.amount);

        // The slot can be filled again for another item, so old listeners are cleared first.
        // Without this, a click would also fire for earlier items.
        btnBuy.onClick.RemoveAllListeners();
        btnBuy.onClick.AddListener(() =>
        {
            if (null != pCallback) pCallback(false, pItem);
        });
        btnInstall.onClick.RemoveAllListeners();
        btnInstall.onClick.AddListener(() =>
        {
            if (null != pCallback) pCallback(true, pItem);
        });

        imgItem.texture = ResourceManager.LoadGardenObjectTexture(pItem.imgName);

        // Sizes below 1 are raised to 1. The longer side is scaled to MAX_SIZE and the aspect
        // ratio is kept. For a 2x1 item, baseLen is 2 and rate is 82.5, so sizeDelta is (165,
        // 82.5).
        int sizeX = Mathf.Max(pItem.sizeX, 1);
        {
            int sizeY = Mathf.Max(pItem.sizeY, 1);
            int baseLen = Mathf.Max(sizeX, sizeY);
            float rate = MAX_SIZE / baseLen;
            imgItem.rectTransform.sizeDelta = new Vector2(sizeX * rate, sizeY * rate);
        }

        // Only a revalue_type equal to the name of Money.rb gets the ruby icon. Every other value
        // shows sprDen.
        imgRevalue.sprite = pItem.revalue_type.Equals(UIHelper.Money.rb.ToString()) ? sprRuby : sprDen;
        txtName.text = NetTable.GetObjTxtTitle(pItem.item_id);
        txtRevalue.text = string.Format(NetTable.GetUITxt("common_number3"), pItem.revalue);
        {
            // An empty couple_grade gives -1, so any couple level of 0 or more leaves the item
            // unlocked.
            int coupleGrade = (false == string.IsNullOrEmpty(pItem.couple_grade)) ? CoupleHelper.GetCoupleGradeLvl(pItem.couple_grade) : -1;
            bool isLock = NetManager.user.couple_lvl < coupleGrade;
            objLock.SetActive(isLock);
            if (isLock)
            {
                imgCoupleGrade.sprite = ResourceManager.LoadSpriteICO(
                    UIHelper.GetIconPath(UIHelper.ICO.coupleGrade, pItem.couple_grade));
            }
        }
        if (null != objNew)
        {
            if (pItem.n_badge.Equals("y"))
            {
                System.DateTime serTime = NetManager.ServerTime;
                System.DateTime newFrTime = DateTime.Parse(pItem.n_fr_dt);    // YYYY-MM-DD hh:mm:ss
                System.DateTime newToTime = DateTime.Parse(pItem.n_to_dt);
                // Both comparisons are strict, so the badge is hidden at exactly the start or end
                // time.
                objNew.SetActive(serTime.CompareTo(newFrTime) > 0 && serTime.CompareTo(newToTime) < 0);
            }
            else
            {
                objNew.SetActive(false);
            }
        }
        if (objEvent != null)
        {
            if (pItem.e_badge.Equals("y"))
            {
                System.DateTime serTime = NetManager.ServerTime;
                System.DateTime eventFrTime = DateTime.Parse(pItem.e_fr_dt);    // YYYY-MM-DD hh:mm:ss
                System.DateTime eventToTime = DateTime.Parse(pItem.e_to_dt);
                objEvent.SetActive(serTime.CompareTo(eventFrTime) > 0 && serTime.CompareTo(eventToTime) < 0);
            }
            else
            {
                objEvent.SetActive(false);
            }
        }

        GardenHelper.SkillType skillType = GardenHelper.ConvertToSkillType(pItem.skill);
        bool isRemain = skillType.ContainEqualss(GardenHelper.SkillType.AUTO_FERT, GardenHelper.SkillType.AUTO_WATER,
            GardenHelper.SkillType.GET_DN, GardenHelper.SkillType.GET_RB);
        // The counter starts hidden, and SetActiveRamain shows it only for a positive count. That
        // way a missing product record, or a skill without a counter, leaves it off.
        objRemaind.SetActive(false);
        if (isRemain)
        {
            NetData.GardenProduct product = NetManager.gardenInfo.GetGardenProduct(pItem.item_id);
            if (null != product)
            {
                switch (skillType)
                {
                    case GardenHelper.SkillType.AUTO_FERT:
                        SetActiveRamain(product.remain_auto_fertilizer_cnt, "garden_shop_notice_drone_00");
                        break;
                    case GardenHelper.SkillType.AUTO_WATER:
                        SetActiveRamain(product.remain_auto_water_cnt, "garden_shop_notice_drone_00");
                        break;
                    default:
                        // GET_DN and GET_RB land here. TimeSpan.Days drops the partial day, so 2
                        // days 23 hours shows 2, and anything under a day gives 0, which hides the
                        // counter.
                        TimeSpan remainDt = product.expiration_time - NetManager.ServerTime;
                        SetActiveRamain(remainDt.Days, "garden_shop_notice_tree_00");
                        break;
                }
            }
        }

        GardenHelper.ObjectType objType = GardenHelper.ConvertToObjectType(pItem.objectType);
        btnGuide.gameObject.SetActive(objType == GardenHelper.ObjectType.FUNCTIONAL);

        btnGuide.onClick.RemoveAllListeners();
        btnGuide.onClick.AddListener(() =>
        {
            // The guide text is looked up when the button is clicked. If there is no entry, the
            // click does nothing.
            ObjectTextParam txtParam = NetTable.GetObjectTextParam(pItem.item_id);
            if (txtParam != null)
            {
                UISceneController.Instance.AlertBox(new AlertBox.AlertParam(AlertBox.AlertType.CONFIRM, new Vector2(700, 400), txtParam.des, 32,
                    "message_btn_confirm", "message_btn_cancel"), null);
            }
        });
    }

    private void SetActiveRamain(int count, string pUIKey)
    {
        // The text is formatted even when the count is zero or negative and the counter is hidden.
        objRemaind.SetActive(0 < count);
        txtRemainCnt.text = string.Format(NetTable.GetUITxt(pUIKey), count);
    }
}
