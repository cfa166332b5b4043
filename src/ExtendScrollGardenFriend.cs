/*
 * Drives a limited scroll list of friends. SetCondition supplies the list and the row count. The
 * base class calls OnUpdateItemControll to fill each visible row, and a row's visit click reaches
 * the listener from SetListner through OnClickVisitFriend.
 */
using System.Collections.Generic;
using GameLib;
using static GameLib.NetData;
using UnityEngine;
using UnityEngine.UI;

public class ExtendScrollGardenFriend : ScrollLimitedController
{
    private MainUIGarden.OnVisitFriendCallback onVisitCallback;
    private List<Friend> nowShowList;

    #region ---- interface

    public void SetListner(MainUIGarden.OnVisitFriendCallback pCallback)
    {
        onVisitCallback = pCallback;
    }

    public void SetCondition(List<Friend> pList)
    {
        // The list is kept by reference, so the caller's later changes to it show on the next row
        // refresh.
        nowShowList = pList;
        gridMaxAmount = nowShowList.Count;
    }

    protected override void OnUpdateItemControll(int itemIdx, GameObject obj)
    {
        GardenFriendSlot slot = obj.GetComponent<GardenFriendSlot>();
        slot.OnUpdate(nowShowList[itemIdx], OnClickVisitFriend);
        slot.gradationNickName.SetViewPos(3.3f, -3.65f);
    }

    #endregion

    #region ---- callback

    private void OnClickVisitFriend(long pSeq)
    {
        if(onVisitCallback != null)
        {
            onVisitCallback(pSeq);
        }
    }

    #endregion
}
