/*
 * Fills a scrolling list with obtainable items. SetCondition stores the list and the display
 * flags, sets the grid size to the list count and then calls Init. Each item update hands one
 * entry and the shared flags to that row's ItemObtainInfo.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using GameLib;

public class ExtendScrollObtainInfo : ScrollLimitedController
{
    private PopObtainInfo.OnSelectItemCallback selectCallback;
    private List<NetData.ObtainObj> obtainList;

    private bool bOnlyWeddingCouple;
    private bool bShowSelect;

    public void SetCondition(List<NetData.ObtainObj> pObtainList, UIHelper.EventBoxViewType pEventBoxViewType, bool pIsShowSelect = false, PopObtainInfo.OnSelectItemCallback pSelectCallback = null)
    {
        obtainList = pObtainList;

        // Only the WeddingCouple view type sets this; slots use it to mark materials that couples
        // cannot obtain.
        bOnlyWeddingCouple = (pEventBoxViewType == UIHelper.EventBoxViewType.WeddingCouple);
        bShowSelect = pIsShowSelect;
        selectCallback = pSelectCallback;

        gridMaxAmount = obtainList.Count;

        Init();
    }

    protected override void OnUpdateItemControll(int itemIdx, GameObject obj)
    {
        var itemObtainInfo = obj.GetComponent<ItemObtainInfo>();
        itemObtainInfo.OnUpdate(obtainList[itemIdx], bOnlyWeddingCouple, bShowSelect, selectCallback);
    }
}
