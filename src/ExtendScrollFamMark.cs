/*
 * Lists every mark level above 1 from the table in ascending order. Each row is tinted white when
 * its level is at or below the level given to SetCondition and gray otherwise.
 */
using System.Collections.Generic;
using UnityEngine;

using GameLib;
using static GameLib.NetData;

public class ExtendScrollFamMark : ScrollLimitedController
{
    private Color colorOwn = Color.white;
    private Color colorNotOwn = Color.gray;
    private int famMarkLv;

    private List<FamMarkParam> showList = new List<FamMarkParam>();

    public void SetCondition(int pMarkLv)
    {
        famMarkLv = pMarkLv;

        // Clearing first keeps repeated calls from stacking duplicate levels.
        showList.Clear();
        List<FamMarkParam> markParam = NetTable.GetFamMarkList();
        for(int i = 0; i < markParam.Count; i ++)
        {
            FamMarkParam param = markParam[i];
            if(param.mark_lv > 1)   // 깃발 레벨 1은 가장 기초 레벨이므로 항상 가지고있음
            {
                showList.Add(param);
            }
        }

        showList.Sort( (x,y) => x.mark_lv.CompareTo( y.mark_lv) );
        gridMaxAmount = showList.Count;
    }

    protected override void OnUpdateItemControll(int itemIdx, GameObject obj)
    {
        // With famMarkLv 3, levels 2 and 3 get white and level 4 gets gray.
        Color color = showList[itemIdx].mark_lv > famMarkLv ? colorNotOwn : colorOwn;
        obj.GetComponent<ItemFamMark>().OnUpdate(color, showList[itemIdx]);
    }
}
