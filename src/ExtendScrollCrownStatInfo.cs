using GameLib;
using System.Collections.Generic;
using UnityEngine;

public class ExtendScrollCrownStatInfo : ScrollLimitedController
{
    List<CrownMainParam> dataList;

    /// <summary>
    /// The list is referenced, not copied; callers share it with the group slot.
    /// </summary>
    public void OnInit(List<CrownMainParam> pCrownList)
    {
        dataList = pCrownList;
        gridMaxAmount = dataList.Count;
        
        if (!isCompleteGridLoad)
            base.Init();
        else
        {
            UpdateItems();
            // Back to the top after updating items, since the item count can change between groups.
            UpdateScrollValue(1f);
        }
    }

    protected override void OnUpdateItemControll(int itemIdx, GameObject obj)
    {
        var script = obj.GetComponentInChildren<ItemCrownStatInfoSlot>();
        script.Index = itemIdx;

        script.OnInit(dataList[itemIdx]);
    }
}
