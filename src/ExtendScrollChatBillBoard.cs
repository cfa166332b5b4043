/*
 * Fills a scroll grid with sign-board review entries. SetCondition stores the review list and
 * popup and sizes the grid, then each visible slot receives the whole list, its own index and the
 * popup.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ExtendScrollChatBillBoard : ScrollLimitedController
{
    private List<ChatSignBoardReview.FilterGlobalBoard> reviewList;
    private ChatSignBoardReview reviewPopup;

    public void SetCondition(List<ChatSignBoardReview.FilterGlobalBoard> list, ChatSignBoardReview pReviewPopup)
    {
        reviewPopup = pReviewPopup;
        reviewList = list;
        gridMaxAmount = reviewList.Count;
    }

    protected override void OnUpdateItemControll(int itemIdx, GameObject obj)
    {
        ItemChatBillBoard item = obj.GetComponentInChildren<ItemChatBillBoard>();
        // Every slot's toggle joins this object's ToggleGroup, so toggles in recycled slots act as
        // one exclusive group.
        item.toggleMove.group = GetComponent<ToggleGroup>();
        item.OnUpdate(reviewList, itemIdx, reviewPopup);
    }
}
