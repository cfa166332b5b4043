/*
 * Shows a scrolling list of magic card purchase/exchange entries. SetCondition stores the list,
 * sizes the grid from it and calls Init. Each row is bound to local relay methods that forward
 * preview and reinforce-info requests to listeners set through the two setters.
 */
using GameLib;
using System.Collections.Generic;
using UnityEngine;

public class ExtendScrollMagicCardObtain : ScrollLimitedController
{
    //==============================================================//
    /// 만능카드 구매-교환하기
    //==============================================================//
    private List<ShopHelper.CostumeShopParam> viewList;
    private PopMagicCardObtain.OnPreviewCallback onPreviewCallback;
    private PopMagicCardObtain.OnReinforceInfoCallback onReinforceInfoCallback;
    
    public void SetPreviewListener(PopMagicCardObtain.OnPreviewCallback pCallback)
    {
        onPreviewCallback = pCallback;
    }

    public void SetReinforceInfoListner(PopMagicCardObtain.OnReinforceInfoCallback pCallback)
    {
        onReinforceInfoCallback = pCallback;
    }

    public void SetCondition(List<ShopHelper.CostumeShopParam> pShowList)
    {
        this.viewList = pShowList;
        // The count is set before Init runs, so Init sees the new entry count; a null list throws
        // here.
        this.gridMaxAmount = viewList.Count;

        Init();
    }

    protected override void OnUpdateItemControll(int itemIdx, GameObject obj)
    {
        // The relays are passed instead of the stored delegates, so a listener set after rows are
        // bound still gets events, and an unset listener drops them.
        obj.GetComponent<ItemMagicCardObtain>().OnUpdate(viewList[itemIdx],  OnPreviewCallback, OnReinforceInfoCallback);
    }

    void OnPreviewCallback(string pGender, UIHelper.PartsCostume pParts, string pID)
    {
        // 만능카드 교환창 UI, 고유번호 PopMagicCardObtain
        // 교환한 만능카드의 프리뷰
        if (onPreviewCallback != null) onPreviewCallback(pGender, pParts, pID);
    }
    void OnReinforceInfoCallback(string pReinforceID)
    {
        // 만능카드 교환창 UI, 고유번호 PopMagicCardObtain
        // 만능카드의 강화 정보 창
        if (onReinforceInfoCallback != null) onReinforceInfoCallback(pReinforceID);
    }
}
