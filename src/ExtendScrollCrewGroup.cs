/*
 * Feeds a limited scroll list of PvP crew groups, handing each drawn item the current mode, the
 * selected group and member, its group entry and the selection callback. SetCondition stores this
 * state and sets the item count but draws nothing itself. UpdateListData swaps the list and
 * redraws through UpdateItems. UpdateSelect changes the selection and pushes it to items already
 * built.
 */
using System.Collections.Generic;
using UnityEngine;
using GameLib;
using static GameLib.NetData;

public class ExtendScrollCrewGroup : ScrollLimitedController
{
	private PVPCrewInfo.OnSelectCrewCallback onSelectCallback;
	private List<PVPLobby_NetHandler.BattlePartyGroupInfo> viewList;

	private int selectGroup;    // 그룹 인덱스
	private int selectCrew;		// 그룹내 멤버 인덱스

    private UIHelper.PvpMode cur_mode;

    public void SetSelectListener ( PVPCrewInfo.OnSelectCrewCallback pCallback )
    {
        onSelectCallback = pCallback;
    }

    public void UpdateSelect ( UIHelper.PvpMode pMode, int pSelectGroup, int pSelectCrew )
    {
        cur_mode        = pMode;
        selectGroup     = pSelectGroup;
        selectCrew      = pSelectCrew;

        // Only existing grid items are touched here; items drawn later get the stored selection
        // through OnUpdateItemControll.
        for (int i = 0 ; i < gridItemList.Count ; ++i )
        {
            gridItemList[i].GetComponent<ItemCrewGroup>().UpdateSelected(selectGroup, selectCrew);
        }
    }

    public void UpdateListData ( List<PVPLobby_NetHandler.BattlePartyGroupInfo> pList )
    {
        viewList = pList;

        UpdateItems();
    }

    public void SetCondition ( UIHelper.PvpMode pMode, int pSelectGroup, int pSelectCrew, List<PVPLobby_NetHandler.BattlePartyGroupInfo> pList )
    {
        cur_mode      = pMode;
        selectGroup = pSelectGroup;
        selectCrew  = pSelectCrew;
        viewList    = pList;
        // The item count follows the list length at this call and is not changed by
        // UpdateListData.
        gridMaxAmount = viewList.Count;
    }

    protected override void OnUpdateItemControll(int itemIdx, GameObject obj)
    {
        ItemCrewGroup item = obj.GetComponent<ItemCrewGroup>();
		// itemIdx indexes viewList directly, so it must stay below viewList.Count.
		item.OnUpdate(cur_mode, selectGroup, selectCrew, viewList[itemIdx], onSelectCallback);
    }
}
