/*
 * Shows a list of Friend entries for one find category in a scrolling grid. SetCondition stores
 * the category and list and sets gridMaxAmount to the list's count. For each visible item, the
 * base controller calls OnUpdateItemControll with an index and a GameObject; that method fills the
 * object's ItemFindFriend from the matching entry and hands it the three stored callbacks.
 * RemoveList deletes entries by user_seq and repeats the setup only when something was actually
 * removed.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using GameLib;
using static GameLib.NetData;

public class ExtendScrollFindFriends : ScrollLimitedController
{
    Action<long> onRemoveListener;
    MainUIFriends.OnRequestListener onRequsetListener;
    MainUIFriends.OnDetailListener onDetailListener;
    List<Friend> nowShowList = new List<Friend>();

    ElementFindFriends.FindCategory nowCategory;

    public void SetRemoveListener(Action<long> callback)
    {
        onRemoveListener = callback;
    }

    public void SetRequestListener(MainUIFriends.OnRequestListener callback)
    {
        onRequsetListener = callback;
    }

    public void SetDetailListener(MainUIFriends.OnDetailListener callback)
    {
        onDetailListener = callback;
    }

    public void SetCondition(ElementFindFriends.FindCategory pFindCategory, List<Friend> friendList)
    {
        nowCategory = pFindCategory;
        // The list is kept by reference, so removals here also change the caller's list.
        nowShowList = friendList;
        gridMaxAmount = nowShowList.Count;
    }

    public void RemoveList(long userSeq)
    {
        // RemoveAll removes every entry with this user_seq and returns the count, so duplicates
        // all go; a count of zero skips the refresh.
        int nelRemove = nowShowList.RemoveAll(x => (x.user_seq == userSeq));

        if (nelRemove > 0)
        {
            SetCondition(nowCategory, nowShowList);
            Init();
        }
    }

    protected override void OnUpdateItemControll(int itemIdx, GameObject obj)
    {
        ItemFindFriend getComponet = obj.GetComponent<ItemFindFriend>();

        // itemIdx must be below nowShowList.Count, or the List indexer throws.
        getComponet.OnUpdate(nowCategory, nowShowList[itemIdx]);

        getComponet.gradationNickName.SetViewPos(1.35f, -4.25f);
        // The listeners are reapplied on every update, so a setter called later reaches an item
        // only the next time it is updated.
        getComponet.SetRequestListener(onRequsetListener);
        getComponet.SetDetailListener(onDetailListener);
        getComponet.SetRemoveListener(onRemoveListener);
    }
}
