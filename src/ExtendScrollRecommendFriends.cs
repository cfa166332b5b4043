/*
 * Shows FriendRecommend entries for one recommend category in a scrolling grid. SetCondition
 * stores the category and list and sets the grid count. OnUpdateItemControll fills each
 * ItemFriendRecommendMe from its entry and passes it the request and detail callbacks. UpdateList
 * marks one entry's friendship as UIHelper.FriendType.q and then refreshes.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using GameLib;
using static GameLib.NetData;

public class ExtendScrollRecommendFriends : ScrollLimitedController
{
    MainUIFriends.OnRequestListener onRequsetListener;
    MainUIFriends.OnDetailListener onDetailListener;
    List<FriendRecommend> nowShowList = new List<FriendRecommend>();

    ElementRecommendReward.RecommendCategory nowCategory;

    public void SetRequestListener(MainUIFriends.OnRequestListener callback)
    {
        onRequsetListener = callback;
    }

    public void SetDetailListener(MainUIFriends.OnDetailListener callback)
    {
        onDetailListener = callback;
    }

    public void SetCondition(ElementRecommendReward.RecommendCategory pFindCategory, List<FriendRecommend> friendList)
    {
        nowCategory = pFindCategory;
        nowShowList = friendList;

        gridMaxAmount = nowShowList.Count;
    }

    public void UpdateList(long userSeq)
    {
		FriendRecommend friend = null;

        // This is a linear search that stops at the first match, so only one entry changes even if
        // user_seq repeats.
        for (int i = 0; i < nowShowList.Count; i++)
        {
            if (nowShowList[i].user_seq == userSeq)
            {
				friend = nowShowList[i];
                break;
            }
        }

		// If no entry matches, nothing is changed or refreshed.
		if( friend != null )
		{
			// This changes the object inside the shared list, so the caller's list sees the new
			// friendship value too.
			friend.friendship = UIHelper.FriendType.q;

			// Setup and Init are re-run even though the count stays the same.
			SetCondition(nowCategory, nowShowList);
			Init();
		}
    }

    protected override void OnUpdateItemControll(int itemIdx, GameObject obj)
    {
        ItemFriendRecommendMe getComponet = obj.GetComponent<ItemFriendRecommendMe>();

        getComponet.OnUpdate(nowCategory, nowShowList[itemIdx]);

        getComponet.gradationNickName.SetViewPos(1.35f, -4.25f);
        getComponet.SetRequestListener(onRequsetListener);
        getComponet.SetDetailListener(onDetailListener);
    }
}
