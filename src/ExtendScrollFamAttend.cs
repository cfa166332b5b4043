/*
 * Fills a limited scroll grid with attendance rewards from NetTable; SetCondition sets both the
 * list and the row count before rows are drawn.
 */
using GameLib;
using System.Collections.Generic;
using UnityEngine;

public class ExtendScrollFamAttend : ScrollLimitedController {

    private List<FamAttendRewardParam> nowShowList = new List<FamAttendRewardParam>();

    public void SetCondition()
    {
        nowShowList = NetTable.GetFamAttendRewardParamList();
        gridMaxAmount = nowShowList.Count;
    }

    protected override void OnUpdateItemControll(int itemIdx, GameObject obj)
    {
        var item = obj.GetComponent<ItemFamAttendReward>(); item.OnUpdate(nowShowList[itemIdx]);
    }
}
