/*
 * Lists music entries for the BGM popup in a limited scroll grid. SetCondition only stores the
 * tab, the list and the callbacks, so InitOrUpdate must follow it to size the grid and then build
 * or refresh it. OnUpdateItemControll gives each cell its entry and both callbacks.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class ExtendScrollBgmList : ScrollLimitedController
{
    public delegate void OnCallbackSelect(bool pSelect, out bool pSuccess);

    public delegate void OnCallbackDirectPlay(MainUIBgmPlayer.BgmState pBgmState, string pDirectPlayKey);

    private ExtendScrollBgmList.OnCallbackSelect callbackSelect;
    private ExtendScrollBgmList.OnCallbackDirectPlay callbackDirectPlay;

    private List<PopBgmPlayer.ExpendMusicParam> expendMusicList;

    PopBgmPlayer.GridTab gridTab;
    PopBgmPlayer.GridTab beforeGridTab;

    #region Request Callback

    public void SetCondition(PopBgmPlayer.GridTab pGridPage, List<PopBgmPlayer.ExpendMusicParam> pMusicList, OnCallbackSelect pCallbackSelect, OnCallbackDirectPlay pCallbackDirectPlay)
    {
        // Keeping the previous tab lets InitOrUpdate tell a refresh of the same tab from a switch
        // to another tab.
        beforeGridTab = gridTab;
        gridTab = pGridPage;
        callbackSelect = pCallbackSelect;
        callbackDirectPlay = pCallbackDirectPlay;
        expendMusicList = pMusicList;
    }

    public void InitOrUpdate(bool pScrollUp = true)
    {
        gridMaxAmount = expendMusicList.Count;

        if (isCompleteGridLoad == false)
        {
            // The first load builds the grid and makes no scroll change.
            Init();
            return;
        }

        UpdateItems();

        if (pScrollUp == false)
        {
            return;
        }

        // Staying on EDIT_PLAYLIST with at least a view's worth of entries keeps the current
        // scroll position; any other case resets the scroll value to 1.
        if (gridTab == PopBgmPlayer.GridTab.EDIT_PLAYLIST && beforeGridTab == gridTab)
        {
            if (gridMaxAmount >= gridMinViewAmount)
            {
                return;
            }
        }

        UpdateScrollValue(1f);
    }
    #endregion

    protected override void OnUpdateItemControll(int pItemIdx, GameObject pItemObj)
    {
        ItemBgm itemBgm = pItemObj.GetComponent<ItemBgm>();
        // The index is set before OnUpdate so the item has it while updating.
        itemBgm.Index = pItemIdx;
        itemBgm.OnUpdate(gridTab, expendMusicList[pItemIdx], callbackSelect, callbackDirectPlay);
    }

}
