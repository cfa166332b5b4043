/*
 * Fills a list of bonus rows from a dictionary that maps bonus text keys to values for one crown
 * type. SetData builds the dictionary and sets the grid size; OnUpdateItemControll reads each row
 * by its position in that dictionary.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using GameLib;

public class ExtendScrollBonuses : ScrollLimitedController 
{
    Dictionary<string, float> dataDic = new Dictionary<string, float>();

    public void SetData(int[] pBounsInfo, CrownHelper.CrownType pType, bool pisShowAuto)
    {
        bool isComplete = false;

        dataDic.Clear();

        var mainCrownData = NetManager.user.GetCrownData(pType);
        // When the user has no data for this crown type, the level-1 table entry is used instead
        // and the bonuses are built as complete.
        if( mainCrownData == null )
        {
            mainCrownData = NetTable.GetCrownInfo(pType, 1);
            isComplete = true;
        }

        dataDic = UIHelper.GetFullIncDic(pBounsInfo, mainCrownData, pisShowAuto, isComplete);
        this.gridMaxAmount = dataDic.Count;
        // The grid is initialised on the first load only; later calls just refresh the items.
        if (!isCompleteGridLoad)
            Init();
        else
            UpdateItems();
    }

    protected override void OnUpdateItemControll(int itemIdx, GameObject obj)
    {
        var item = obj.GetComponentInChildren<ItemBonusesSlot>();

        item.Index = itemIdx;
        // ElementAt walks the dictionary, so rows follow its enumeration order.
        KeyValuePair<string, float> item2 = dataDic.ElementAt(itemIdx);

        item.bonusDesc.text = NetTable.GetUITxt(item2.Key);
        // Only the first row uses the family NPC buff text, and only when that buff percentage is
        // positive.
        item.bonusNum.text = (itemIdx == 0 && NetManager.famBuffInfo.npc_per > 0 ) ? string.Format( NetTable.GetUITxt("fam_npc_storyscore_buff"), item2.Value, NetManager.famBuffInfo.npc_per) : string.Format(NetTable.GetUITxt("story_play_score"), item2.Value);
    }
}
