/*
 * Builds the friend list for gifting and shows it in a scrolling grid. SetCondition copies the
 * friends, keeping all of them or only those whose sex matches pGender, and reads the user's
 * couple_seq. SortList then puts the couple partner at the top, and the grid is sized and started.
 * Each row compares its user_seq with that couple_seq to pick the couple or normal background. A
 * click passes through whatever select callback is current.
 */
using System.Collections.Generic;
using GameLib;
using UnityEngine;

public class ExtendScrollGiftFriend : ScrollLimitedController
{
    private MainUIMagicCard.OnGiftFriendCallback onSelectCallback;

    public Sprite sprCouple, sprNormal;

    private List<NetData.Friend> friendList;
    private long coupleSeq;

    /// <summary> 친구 목록을 갱신한다 </summary>
    public void SetCondition(string pGender, MainUIMagicCard.OnGiftFriendCallback pCallback)
    {
        onSelectCallback = pCallback;

        // The same value drives both the move to the top in SortList and the background choice in
        // OnUpdateItemControll.
        coupleSeq = NetManager.user.couple_seq;
        // Empty or "a" shows every friend, in a copy of NetManager.invenFriends, so SortList's
        // Insert and Sort leave that shared list as it is.
        if (true == string.IsNullOrEmpty(pGender) || true == pGender.Equals("a"))
        {
            friendList = new List<NetData.Friend>(NetManager.invenFriends);
        }
        else
        {
            friendList = new List<NetData.Friend>();
            for (int i = 0; i < NetManager.invenFriends.Count; ++i)
            {
                if (true == NetManager.invenFriends[i].sex.Equals(pGender))
                {
                    friendList.Add(NetManager.invenFriends[i]);
                }
            }
        }
        SortList(pGender);
        gridMaxAmount = friendList.Count;

        Init(true);
    }

    private void SortList(string pGender)
    {
        if (NetManager.coupleUser != null)
        { 
            // Nothing is reordered unless the partner's couple_seq is zero or more and the user's
            // own coupleSeq is positive.
            if (NetManager.coupleUser.couple_seq >= 0 && (coupleSeq > 0))
            {
                string sex = NetManager.coupleUser.sex;
                // With a filter of "m" and a partner whose sex is "f", the method returns here and
                // the partner is left out. With no filter or "a", it goes on.
                if (!string.IsNullOrEmpty(pGender) &&
                    (!sex.Equals(pGender) && !pGender.Equals("a")))
                {
                    return;
                }

                if (true == friendList.Exists(x => x.user_seq.Equals(coupleSeq)))
                {
                    // Gives the partner key 0 and everyone else key 1, so the partner sorts to
                    // index 0.
                    friendList.Sort((x, y) =>
                    {
                        int a = x.user_seq.Equals(coupleSeq) ? 0 : 1;
                        int b = y.user_seq.Equals(coupleSeq) ? 0 : 1;
                        return a.CompareTo(b);
                    });
                }
                else
                {
                    // If the partner is not among the listed friends, the coupleUser entry itself
                    // is added at the top, so the grid count includes it.
                    friendList.Insert(0, NetManager.coupleUser);
                }
            }
        }
    }

    protected override void OnUpdateItemControll(int itemIdx, GameObject obj)
    {
        obj.GetComponent<ItemGiftFriend>().OnUpdate(
            friendList[itemIdx],
            (false == friendList[itemIdx].user_seq.Equals(coupleSeq)) ? sprNormal : sprCouple,
            (pSeq, pNick) =>
            {
                // The field is read at click time, so a callback set by a later SetCondition
                // replaces the one in place when the row was filled.
                if (null != onSelectCallback)
                {
                    onSelectCallback(pSeq, pNick);
                }
            });
    }
}
