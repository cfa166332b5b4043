/*
 * Shows NetManager.invenFriends in a scrolling grid, sorted by grade, login or name, with a
 * removal mode for picking friends. SetCondition takes that shared list, sets the grid count, then
 * sorts it in place; Sort always ends by calling Init. In removal mode, items report toggles
 * through OnSelectRemove. These toggles fill removeList with user_seq values and fire
 * onRemoveCallback, and items receive IsRemoveSelectAble as a delegate so they can check the cap
 * of 10 when a selection is made.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using GameLib;
using static GameLib.NetData;

public class ExtendScrollFriends : ScrollLimitedController
{
    Action onRemoveCallback;
    Action<long> onSendGiftListener;
    MainUIFriends.OnDetailListener onDetailListener;

    List<Friend> friendList;
    List<long> removeList = new List<long>();

    bool	bRemoveMode;

    bool bRemoveSelectAble;
    int friendRemoveCount;

    public void SetRemoveListener(Action callback)
    {
        onRemoveCallback = callback;
    }

    public void SetGiftListener(Action<long> callback)
    {
        onSendGiftListener = callback;
    }

    public void SetDetailListener(MainUIFriends.OnDetailListener callback)
    {
        onDetailListener = callback;
    }

    public void SetCondition(ElementGameFriends.SortType pSortType, bool bAscending, int pFriendRemoveCount)
    {
        // This is a reference to the shared list, not a copy, so the sorting below reorders
        // NetManager.invenFriends itself.
        friendList = NetManager.invenFriends;
        friendRemoveCount = pFriendRemoveCount;

        bRemoveSelectAble = friendRemoveCount < 10;

        gridMaxAmount = friendList.Count;
        Sort(pSortType, bAscending);
    }

    protected override void OnUpdateItemControll(int itemIdx, GameObject obj)
    {
        ItemFriend getComponet = obj.GetComponent<ItemFriend>();

        // An item is selectable only in removal mode and only if its user_seq is not already in
        // removeList.
        bool bSelectAble = bRemoveMode && !removeList.Contains(friendList[itemIdx].user_seq);

        // IsRemoveSelectAble is passed as a method, so the item evaluates the cap at the moment of
        // use rather than at update time.
        getComponet.OnUpdate(friendList[itemIdx], bRemoveMode, bSelectAble, IsRemoveSelectAble);
        getComponet.gradationNickName.SetViewPos(1.3f, -3.4f);
        getComponet.SetRemoveListener(OnSelectRemove);
        getComponet.SetDetailListener(ListenerSetFriendData);
        getComponet.SetGiftListener(ListenerSendGift);
    }

    #region RemoveMode
    public void SetRemoveMode( bool pRemoveEnable )
    {
        // Selections are cleared on every mode switch, whether removal mode is being turned on or
        // off.
        removeList.Clear();

        bRemoveMode = pRemoveEnable;

		// Updates the existing item objects directly instead of calling Init.
		for(int i=0;i<gridItemList.Count;++i)
		{
			ItemFriend getComponet = gridItemList[i].GetComponent<ItemFriend>();

            getComponet.UpdateRemoveMode( bRemoveMode );
        
		}
    }

    void UpdateRemoveList(bool bRemove, long userSeq)
    {
        if (bRemove)
        {
            // Add does not check for an existing entry; Remove takes out only one occurrence.
            removeList.Add(userSeq);
        }
        else
        {
            removeList.Remove(userSeq);
        }
		
		// The callback fires after every change, both selections and deselections.
		if(onRemoveCallback != null)
		{
			onRemoveCallback();
		}
    }

    public bool IsRemoveSelectAble()
    {
		// For example, with 7 already removed and 2 selected, 9 < 10 allows another pick; after
		// that pick, 10 < 10 is false.
		return friendRemoveCount + removeList.Count < 10;
    }

    public List<long> GetRemoveList()
    {
        // Returns the live list, so a later SetRemoveMode call empties what the caller holds.
        return removeList;
    }
    #endregion

    #region Sort
    public void Sort(ElementGameFriends.SortType pSortType, bool bAscending)
    {
        // A sort type not matched here leaves the order unchanged, but Init still runs.
        if (pSortType == ElementGameFriends.SortType.Grade) SortByGrade(bAscending);
        else if (pSortType == ElementGameFriends.SortType.Login) SortByLogin(bAscending);
        else if (pSortType == ElementGameFriends.SortType.Name) SortByName(bAscending);

        Init();
    }

    void SortByGrade(bool bAsecending)
    {
        // Ascending sorts by grade low to high, then by nickname; descending reverses both keys.
        // For example, grades 2 and 2 with nicknames "b" and "a" give a, b ascending and b, a
        // descending.
        friendList.Sort((x, y) =>
        {
            if (bAsecending)
            {
                int c = x.grade.CompareTo(y.grade);

                if (c == 0)
                {
                    return x.nickname.CompareTo(y.nickname);
                }

                return c;
            }
            else
            {
                int c = y.grade.CompareTo(x.grade);

                if (c == 0)
                {
                    return y.nickname.CompareTo(x.nickname);
                }

                return c;
            }
        });
    }

    /// <summary>
    /// Ascending gives nickname order, descending the reverse.
    /// </summary>
    void SortByName(bool bAscending)
    {
        friendList.Sort((x, y) =>
        {
            string friendOne = bAscending ? x.nickname : y.nickname;
            string friendTwo = bAscending ? y.nickname : x.nickname;

            return friendOne.CompareTo(friendTwo);
        });
    }

    void SortByLogin(bool bAscending)
    {
        friendList.Sort((x, y) =>
        {
            // Ascending puts the larger last_con first, because y is compared against x; equal
            // values fall back to nickname in the same direction as bAscending.
            int c = bAscending ? y.last_con.CompareTo(x.last_con) : x.last_con.CompareTo(y.last_con);
            if(c != 0) return c;

            string friendOne = bAscending ? x.nickname : y.nickname;
            string friendTwo = bAscending ? y.nickname : x.nickname;
            return friendOne.CompareTo(friendTwo);
        });
    }
    #endregion

    #region Listener
    /// <summary>
    /// Connects the item's (bool, long) callback to the removal list.
    /// </summary>
    void OnSelectRemove(bool bSelect, long userSeq)
    {
        UpdateRemoveList(bSelect, userSeq);
    }

    void ListenerSetFriendData(Friend pFriend)
    {
        // Both listeners are optional; with none set, the event is dropped.
        if (onDetailListener != null)
            onDetailListener(pFriend);
    }

    void ListenerSendGift(long userSeq)
    {
        if(onSendGiftListener != null)
            onSendGiftListener(userSeq);
    }
    #endregion
}
