/*
 * Shows a scrolling grid of battle-party crew items. SetCondition stores the list and sizes the
 * grid, and UpdateBuyList stores the IDs already bought. Each row then gets its crew entry, a
 * bought flag and the shared select listener.
 */
using System.Collections.Generic;
using GameLib;
using UnityEngine;

public class ExtendScrollBattlePartyCrew : ScrollLimitedController
{
    private PopBattlePartyItemBuy.OnCrewSelectListener onCrewSelectCallback;
    private List<ItemStoreParam> crewList;
    private List<string> buyList;

    public void SetCrewSelectListener(PopBattlePartyItemBuy.OnCrewSelectListener pCallback)
    {
        onCrewSelectCallback = pCallback;
    }

    public void SetCondition(List<ItemStoreParam> pCrewList)
    {
        crewList = pCrewList;
        gridMaxAmount = crewList.Count;

        // The first call goes through Init(true). Later calls, once the grid has loaded, only
        // refresh the rows already there.
        if (!isCompleteGridLoad)
        {
            Init(true);
        }
        else
        {
            UpdateItems();
        }
    }

    protected override void OnUpdateItemControll(int idx, GameObject obj)
    {
        ItemBattlePartyCrewSlot slot = obj.GetComponent<ItemBattlePartyCrewSlot>();
        // The bought flag comes from buyList, which only UpdateBuyList sets, so that call must
        // come before any row is filled.
        slot.OnUpdate(crewList[idx], IsCrewItemBuy(crewList[idx].item_id));
        slot.SetCrewSelectListener(onCrewSelectCallback);
    }

    /// <summary>
    /// Updates the buy list.
    /// </summary>
    /// <param name="pBuyList">P buy list.</param>
    public void UpdateBuyList(List<string> pBuyList)
    {
        buyList = pBuyList;
    }

    private bool IsCrewItemBuy(string pCrewID)
    {
        return buyList.Contains(pCrewID);
    }
}
