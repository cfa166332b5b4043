/*
 * Fills one obtain-info slot from a NetData.ObtainObj. OnUpdate stores the entry, hides the
 * license, action and set-part markers, and flags the slot as impossible when the wedding-couple
 * view meets a material UIHelper rejects for couples. It then sets up the select button and the
 * reward display. Costume and set entries take their icon, name, background and markers from the
 * costume parameters, and every other type goes through RewardBase.UpdateReward. Selecting asks
 * for confirmation before the entry and its shown name reach the callback.
 */
using UnityEngine;
using UnityEngine.UI;
using GameLib;
using static GameLib.NetData;

public class ItemObtainInfo : ScrollItem
{
    public RewardBase rewardBase;
    public Text txtSelect;
    public Image imgBg;
    public Image imgRewardQty;
    public Button btnSelect;
    public GameObject[] objSetParts;
    public GameObject objLic;
    public GameObject objAction;
    public GameObject objImpossible;
    private NetData.ObtainObj obtainInfo;

    public void OnUpdate(NetData.ObtainObj pObtainInfo, bool pIsOnlyWeddingCouple, bool pIsShowSelect, PopObtainInfo.OnSelectItemCallback pSelectCallback)
    {
        obtainInfo = pObtainInfo;

        // This must run first because SetCostumeSlot only switches markers on. Without it, a slot
        // updated again would keep the markers of its previous entry.
        ResetSlot();
        
        bool bObtainImpossible = pIsOnlyWeddingCouple && UIHelper.IsImpossibleCoupleMaterial(obtainInfo.type);
        objImpossible.SetActive(bObtainImpossible);
        
        UpdateSelectBtn(bObtainImpossible, pIsShowSelect, pSelectCallback);
        UpdateItemInfo();
    }

    private void ResetSlot()
    {
        objLic.SetActive(false);
        objAction.SetActive(false);
        for (int idx = 0; idx < objSetParts.Length; idx++)
            objSetParts[idx].SetActive(false);
    }

    private void UpdateSelectBtn(bool bObtainImpossible, bool pIsShowSelect, PopObtainInfo.OnSelectItemCallback pSelectCallback)
    {
        // The button is clickable only when there is a callback and the entry is obtainable. A
        // missing callback alone grays the tint but keeps the blue background, while an impossible
        // entry also gets the gray background.
        bool bIsEnable = (pSelectCallback != null) && !bObtainImpossible;
        btnSelect.interactable = bIsEnable;
        btnSelect.image.sprite = SprRefer.Instance.GetButtonBg((bObtainImpossible) ? SprRefer.BUTTON_BG.GRAY : SprRefer.BUTTON_BG.BLUE);
        btnSelect.image.color = (!bIsEnable) ? Color.gray : Color.white;
        txtSelect.color = (!bIsEnable) ? Color.gray : Color.white;

        btnSelect.onClick.RemoveAllListeners();
        btnSelect.onClick.AddListener(() =>
        {
            // The prompt is built at click time from the name and count that UpdateItemInfo wrote
            // into rewardBase. Buff items use a different text key.
            string strTitle = string.Format(NetTable.GetUITxt(ShopHelper.IsBuffItem(obtainInfo.id) ? "couple_mission_des20" : "sbox_confirm"), rewardBase.txtRewardName.text, rewardBase.txtRewardCount.text);
            UISceneController.Instance.AlertBox(AlertBox.AlertParam.alertParam_selectable_700_400.SetContents(strTitle), (pSelect) =>
            {
                // Any answer other than OK closes the alert without selecting.
                if (pSelect != AlertBox.UserSelect.OK)
                    return;

                if (pSelectCallback != null)
                    pSelectCallback(obtainInfo, rewardBase.txtRewardName.text);
            });
        });
        // Visibility depends only on pIsShowSelect, so even a fully configured button stays hidden
        // when it is false.
        btnSelect.gameObject.SetActive(pIsShowSelect);
    }

    private void UpdateItemInfo()
    {
        UIHelper.ObtainType type = UIHelper.ToEnumObtain(obtainInfo.type);

        switch (type)
        {
            case UIHelper.ObtainType.set:
            case UIHelper.ObtainType.costume:
                SetCostumeSlot();
                // On this path UpdateReward is not called, so the count text is taken from
                // RewardHelper using qty_days.
                rewardBase.txtRewardCount.text = RewardHelper.GetRewardCount(type, obtainInfo.id, obtainInfo.qty_days, null);
                break;

            default:
                rewardBase.UpdateReward(obtainInfo);
                imgBg.sprite = SprRefer.Instance.GetCostumeBg(SprRefer.Slot_BG.BASIC);
                break;
        }

        UpdateRemainTime(type == UIHelper.ObtainType.set || type == UIHelper.ObtainType.costume);
    }

    private void UpdateRemainTime(bool bCostume)
    {
        // Costume slots show the sprite for qty_days (7 requests sprite 7), and a qty_days of 0
        // requests -1. Every other reward type requests sprite 0.
        if (bCostume)
            imgRewardQty.sprite = (obtainInfo.qty_days != 0) ? SprRefer.Instance.GetRemainDaySprites(obtainInfo.qty_days) : SprRefer.Instance.GetRemainDaySprites(-1);
        else
            imgRewardQty.sprite = SprRefer.Instance.GetRemainDaySprites(0);
    }

    private void SetCostumeSlot()
    {
        UIHelper.PartsCostume type = UIHelper.GetCostumeType(obtainInfo.id);

        // The parameters chosen by costume type and id supply the icon, the name, the view and the
        // set-part markers to turn back on.
        var param = BaseCostumeParam.GetCostumeParam(type, obtainInfo.id);
        param.UpdateSetParts(objSetParts);

        rewardBase.imgReward.sprite = ResourceManager.LoadSpriteICO(param.iconPath);
        rewardBase.txtRewardName.text = param.itemName;

        imgBg.sprite = SprRefer.Instance.GetCostumeBg(SprRefer.Slot_BG.BASIC);

        // Magic and brand views change the background; other views keep the basic background
        // set above.
        switch ((ShopHelper.ViewType)param.view)
        {
            // 특별 효과 코스튬
            case ShopHelper.ViewType.MgItem:
            case ShopHelper.ViewType.MgSet:
                imgBg.sprite = SprRefer.Instance.GetCostumeBg(SprRefer.Slot_BG.MAGIC);
                break;

            // 액션/이모션
            case ShopHelper.ViewType.SellActEmot:
            case ShopHelper.ViewType.NotSellActEmot:
                objAction.SetActive(true);
                break;

            // 면허
            case ShopHelper.ViewType.SellLicense:
            case ShopHelper.ViewType.NotSellLicense:
                objLic.SetActive(true);
                break;

            // 브랜드
            case ShopHelper.ViewType.NotSellBrand:
            case ShopHelper.ViewType.SellBrand:
                imgBg.sprite = SprRefer.Instance.GetCostumeBg(SprRefer.Slot_BG.BRAND);
                break;

            // 판매 세트, 이벤트 세트, 미공개 세트
            case ShopHelper.ViewType.SellSet:
            case ShopHelper.ViewType.EventSet:
            // Set views add nothing beyond the basic background and the set-part markers.
            case ShopHelper.ViewType.NotViewSet:
                break;
        }
    }
}
