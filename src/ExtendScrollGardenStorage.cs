/*
 * Shows a list of flower boxes in a limited scroll view. Each visible row is filled by a
 * GardenItemSlot, and that row's sell click is passed to the listener from SetListener.
 * SetCondition sets the row count to the list size.
 */
using System.Collections.Generic;
using GameLib;
using static GameLib.NetData;
using UnityEngine;
using UnityEngine.UI;

public class ExtendScrollGardenStorage : ScrollLimitedController
{
    private List<FlowerBox> nowShowList = new List<FlowerBox>();
    private PopGardenShop.OnSellItemCallback onSellCallback;

    #region ---- interface

    public void SetListener(PopGardenShop.OnSellItemCallback pCallback)
    {
        onSellCallback = pCallback;
    }

    public void SetCondition(List<FlowerBox> pList)
    {
        nowShowList = pList;
        gridMaxAmount = nowShowList.Count;
    }

    protected override void OnUpdateItemControll(int itemIdx, GameObject obj)
    {
        GardenItemSlot slot = obj.GetComponent<GardenItemSlot>();
        slot.OnUpdate(nowShowList[itemIdx], OnSellItemCallback);
    }

    #endregion

    #region ---- callback

    private void OnSellItemCallback(FlowerBox pBox)
    {
        // Clicks that happen before SetListener is called are dropped.
        if(onSellCallback != null)
        {
            onSellCallback(pBox);
        }
    }

    #endregion
}
