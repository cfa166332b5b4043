/*
 * Feeds a list of Fam entries into the scrolling grid and passes detail, join and join-cancel
 * clicks from each row back to the owner. SetCondition must run before rows are drawn, because
 * OnUpdateItemControll indexes nowShowList by item index.
 */
using System.Collections.Generic;
using UnityEngine;

using GameLib;
using static GameLib.NetData;

public class ExtendScrollFamFind : ScrollLimitedController
{
    /// <summary>
    /// The chosen value is passed unchanged to every row's OnUpdate, so one row type serves all
    /// three lists.
    /// </summary>
    public enum GridType { Pend, Recommend, Find }

    private MainUIFam.OnFamDetailCallback onFamDetailCallback;
    private MainUIFam.OnFamJoinCallback onFamJoinCallback;
    private MainUIFam.OnFamJoinCancelCallback onFamJoinCancelCallback;

    private GridType gridType;
    private List<Fam> nowShowList = new List<Fam>();

    public void SetFamDetailListener(MainUIFam.OnFamDetailCallback pCallback)
    {
        onFamDetailCallback = pCallback;
    }

    public void SetFamJoinCallback(MainUIFam.OnFamJoinCallback pCallback)
    {
        onFamJoinCallback = pCallback;
    }

    public void SetFamJoinCancelCallback(MainUIFam.OnFamJoinCancelCallback pCallback)
    {
        onFamJoinCancelCallback = pCallback;
    }

    public void SetCondition(GridType pGridType, List<Fam> pFamList)
    {
        gridType = pGridType;
        // The list is kept by reference, not copied, but gridMaxAmount keeps the count taken here
        // until SetCondition runs again.
        nowShowList = pFamList;
        gridMaxAmount = nowShowList.Count;
    }

    protected override void OnUpdateItemControll(int itemIdx, GameObject obj)
    {
        ItemFamFind item = obj.GetComponent<ItemFamFind>();
        item.OnUpdate(gridType, nowShowList[itemIdx]);
        // Rows are wired to this class's wrappers rather than the owner's delegates, so a callback
        // set after rows are drawn is still used at click time.
        item.SetFamDetailListener(OnDetail);
        item.SetFamJoinCancelCallback(OnJoinCancel);
        item.SetFamJoinListener(OnJoin);
    }

    // -----------------------------------------------------------------------
    private void OnDetail(int pSeq)
    {
        // With no listener registered, the click is dropped.
        if(onFamDetailCallback != null)
        {
            onFamDetailCallback(pSeq);
        }
    }

    private void OnJoinCancel(int pSeq)
    {
        if(onFamJoinCancelCallback != null)
        {
            onFamJoinCancelCallback(pSeq);
        }
    }

    private void OnJoin(int pSeq)
    {
        if(onFamJoinCallback != null)
        {
            onFamJoinCallback(pSeq);
        }
    }
}
