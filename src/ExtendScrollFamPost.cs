/*
 * Shows message board posts in the scrolling grid and keeps the list in step as posts are appended
 * or removed. After each change it recounts gridMaxAmount and calls UpdateItems. Each row gets an
 * own-or-other sprite and a removal flag, and its remove click goes back through OnRemovePost to
 * the owner's listener.
 */
using System.Collections.Generic;
using UnityEngine;

using GameLib;
using static GameLib.NetData;

public class ExtendScrollFamPost : ScrollLimitedController
{
    private List<FamBoardPost> postList = new List<FamBoardPost>();

    private PopFamMessageBoard.OnRemovePostCallback onRemovePostCallback;

    public void SetRemovePostListener(PopFamMessageBoard.OnRemovePostCallback pCallback)
    {
        onRemovePostCallback = pCallback;
    }

    public void SetCondition(List<FamBoardPost> pPostList, bool pIsManage)
    {
        // Kept by reference, so AddItemList and RemoveItem also change the caller's list.
        postList = pPostList;
        gridMaxAmount = pPostList.Count;
        // When true, every row gets the removal flag, not only the viewer's own posts.
        // SetCondition itself does not call UpdateItems.
        bManage = pIsManage;
    }

    public void AddItemList(List<FamBoardPost> pUpdateList)
    {
        for(int i = 0; i < pUpdateList.Count; i ++)
        {
            postList.Add(pUpdateList[i]);
        }
        gridMaxAmount = postList.Count;

        UpdateItems();
    }

    public void RemoveItem(int pPostSeq)
    {
        // A linear search finds the first post with a matching post_seq. An unknown seq returns
        // early, with no change and no redraw.
        int foundIdx = -1;

        for(int i = 0; i < postList.Count; i ++)
        {
            if(postList[i].post_seq == pPostSeq)
            {
                foundIdx = i;
                break;
            }
        }

        if(foundIdx < 0) { return; }

        postList.RemoveAt(foundIdx);
        gridMaxAmount = postList.Count;

        UpdateItems();
    }

    public Sprite sprMy;
    public Sprite sprOther;
    private bool bManage;

    protected override void OnUpdateItemControll(int itemIdx, GameObject obj)
    {
        ItemFamPost item = obj.GetComponent<ItemFamPost>();

        bool bMy = NetManager.user.user_seq == postList[itemIdx].user_seq;
        // On bools, | gives the same result as ||. A row is removable if it is the viewer's own
        // post or management is on.
        item.OnUpdate(postList[itemIdx], bMy ? sprMy : sprOther, bMy | bManage);
        item.SetRemovePostListener(OnRemovePost);
    }

    // -----------------------------------------------------------------------
    private void OnRemovePost(int pPostSeq)
    {
        if(onRemovePostCallback != null)
        {
            onRemovePostCallback(pPostSeq);
        }
    }
}
