/*
 * Shows FamHistory records in the scrolling grid, pairing each record with an icon chosen from its
 * numeric type. SetCondition stores the list, sets the item count and calls Init, and each row is
 * then filled by OnUpdateItemControll through GetTypeIcon.
 */
using System.Collections.Generic;
using UnityEngine;

using GameLib;
using static GameLib.NetData;
using static GameLib.FamHelper;

public class ExtendScrollFamHistory : ScrollLimitedController
{
    private List<FamHistory> nowShowList;

    /// <summary>
    /// Indexed by HistoryIconType values cast to int, so the array order must follow that enum.
    /// </summary>
    public Sprite[] sprIcons;

    public void SetCondition(List<FamHistory> pList)
    {
       // A null list becomes an empty one, so gridMaxAmount is 0 and no row indexes into a null
       // list.
       nowShowList = pList != null ? pList : new List<FamHistory>();
        gridMaxAmount = nowShowList.Count;
        Init();
    }

    protected override void OnUpdateItemControll(int itemIdx, GameObject obj)
    {
        ItemFamHistory item = obj.GetComponent<ItemFamHistory>();
        item.OnUpdate(nowShowList[itemIdx], GetTypeIcon(nowShowList[itemIdx].type));
    }

    /// <summary>
    /// 이력 타입에 따른 아이콘
    /// </summary>
    public Sprite GetTypeIcon(int pType)
    {
        // State (GraphicType) -------------------------------------------------
        switch (pType)
        {
            // Several types share one icon. For example, type 12 returns sprIcons[(int)Festival],
            // and types 2 and 14 both return the General icon. A type not listed, such as 0 or 15,
            // returns null.
            case 1:
            case 9:
                return sprIcons[(int)LookFamHistory.HistoryIconType.Special];
            case 3:
            case 4:
                return sprIcons[(int)LookFamHistory.HistoryIconType.Hallhoe];
            case 2:
            case 5:
            case 6:
            case 7:
            case 8:
            case 13:
            case 14:
                return sprIcons[(int)LookFamHistory.HistoryIconType.General];
            case 10:
                return sprIcons[(int)LookFamHistory.HistoryIconType.Mudal];
            case 11:
                return sprIcons[(int)LookFamHistory.HistoryIconType.Purchase];
            case 12:
                return sprIcons[(int)LookFamHistory.HistoryIconType.Festival];
        }
        //-----------------------------------------------------------------------

        return null;
    }
}
