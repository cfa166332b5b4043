/*
 * Runs the friend-recommendation panel, which has a reward grid and a paged list of recommended
 * users. The reward grid combines the static reward table with quest status from the server. On
 * entry, InitData fetches the current page of recommendations and then the quest status, waiting
 * one frame at a time for each callback, and only then fills both grids. Paging goes through
 * OnRequest, which shows a half-second loader and then calls ReqRecommendMeList. A successful
 * reply stores the page in prevPage, and UpdateRecommendGrid copies it back into nowPage.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using GameLib;
using static GameLib.NetData;

public class ElementRecommendReward : BaseElementFriends
{
    #region VARIABLE
    public Text txtRecommendCnt = null;
    public ExtendScrollRecommendReward gridReward = null;
    public ExtendScrollRecommendFriends gridFriend = null;
    public MainUIFriends friendPage = null;

    private List<FriendRecommend> recommendList = new List<FriendRecommend>();
    private List<RecommendStatus> recQuestStatus = null;
    private bool bReqRecommend = false;

    public enum RecommendCategory
    {
        Reward,
        Friend
    }

    private int prevPage;
    private int nowPage;
    private int totalCount;
    private bool bLastPage;
    private bool bShowFirstItem;
    #endregion
    #region EVENT
    protected override void OnDisable()
    {
        StopRoutines();
    }
    #endregion
    #region MEHTOD
    public override void OnEnter()
    {
        // _init stays false from here until the end of InitData, after both requests have finished
        // and the grids are filled.
        _init = false;

        gameObject.SetActive(true);
        SetInteraction();
        StartCoroutine(InitData());
    }

    public override void OnLeave()
    {
        StopRoutines();

        // Resetting to page 1 makes the next OnEnter request the first page again.
        nowPage = prevPage = 1;
        bShowFirstItem = true;

        gameObject.SetActive(false);
    }

    /// <summary>
    /// Called from both OnDisable and OnLeave, so hiding the panel either way halts these routines
    /// by name.
    /// </summary>
    private void StopRoutines()
    {
        StopCoroutine("InitData");
        StopCoroutine("UpdateRecommendGrid");
        StopCoroutine("WaitForRequest");
    }

    public override void SetCallback(MainUIFriends.OnDetailListener pDetailCallback)
    {
        // The grid's isReq flag is ignored, and both flags passed to FriendRequest are false, so
        // the server always receives false for its refresh argument.
        gridFriend.SetRequestListener((bool isReq, long userSeq, string nickname) =>
        {
            FriendRequest(false, false, userSeq, nickname);
        });

        gridFriend.SetDetailListener(pDetailCallback);
    }

    IEnumerator InitData()
    {
        bool completeNet = false;
        bool completeRewardNet = false;
        UISceneController.Instance.TCPLoader(true);
        NetManager.RequestRecommendFriends(nowPage, (err, recList, pTotal) =>
        {
            if (err == NetManager.ErrorCode.OK)
            {
                recommendList = recList;
                totalCount = pTotal;
                bLastPage = ((totalCount - 1) / 10 + 1) == nowPage;
            }
            else
            {
                ShowErrCode(err);
            }

            // This is set on failure too, so the wait loop below ends even when the request
            // returns an error.
            completeNet = true;
        });

        // The quest-status request is sent only after this loop ends, so the two calls run one
        // after the other.
        while (!completeNet)
            yield return WaitSecond.EndOfFrame;

        NetManager.RequestRecommendQuestStatus((err, recList) => 
        {
            if(err == NetManager.ErrorCode.OK)
            {
                recQuestStatus = recList;
            }
            else
            {
                ShowErrCode(err);
            }
            completeRewardNet = true;
        });

        while (!completeRewardNet)
            yield return WaitSecond.EndOfFrame;

        // If the status request failed and no earlier call succeeded, recQuestStatus is still null
        // here.
        UpdateRewardGrid(NetTable.recRewardList, recQuestStatus);

        // With bReqRecommend set, the page is fetched again, and ReqRecommendMeList clears the
        // loader in its callback. Otherwise the list fetched above is shown, and the loader is
        // cleared here.
        if (bReqRecommend)
            ReqRecommendMeList(nowPage);
        else
        {
            UpdateRecommendGrid();
            UISceneController.Instance.TCPLoader(false);
        }

        _init = true;
    }

    private void SetInteraction()
    {
    }

    private void UpdateRecommendGrid()
    {
        // ReqRecommendMeList sets prevPage only on success, so a failed page request leaves
        // nowPage unchanged.
        nowPage = prevPage;

        gridFriend.SetCondition(RecommendCategory.Friend, recommendList);

        // Init receives 0 when bShowFirstItem is true and the list length otherwise. OnRequest
        // sets the flag to true for the next page and false for the previous page.
        gridFriend.Init(!bShowFirstItem ? recommendList.Count : 0, false, OnRequest);
    }

    /// <summary>
    /// Re-reads quest status and rebuilds the reward grid without touching the recommend list.
    /// </summary>
    public void UpdateRewardGrid()
    {
        StartCoroutine("UpdateReward");
    }

    IEnumerator UpdateReward()
    {
        bool completeRewardNet = false;
        UISceneController.Instance.TCPLoader(true);
        NetManager.RequestRecommendQuestStatus((err, recList) => 
        {
            if(err == NetManager.ErrorCode.OK)
            {
                recQuestStatus = recList;
            }
            else
            {
                ShowErrCode(err);
            }
            completeRewardNet = true;
        });

        while (!completeRewardNet)
            yield return WaitSecond.EndOfFrame;

        UpdateRewardGrid(NetTable.recRewardList, recQuestStatus);
        UISceneController.Instance.TCPLoader(false);
    }

    private void UpdateRewardGrid(List<RecommendRewardItemParam> pRewardList, List<RecommendStatus> pRecQuestStatus)
    {
        gridReward.SetCondition(RecommendCategory.Reward, pRewardList, pRecQuestStatus);
        gridReward.Init(true, null);
        // The count shown is totalCount from the last successful recommendation request, not the
        // length of the reward list.
        UpdateRecvCount();
    }

    private void UpdateRecvCount()
    {
        txtRecommendCnt.text = string.Format(NetTable.GetUITxt("friend_recommender_reward_03"), totalCount);
        friendPage.UpdateNewBadge();
    }

    private void FriendRequest(bool isRecvGrid, bool isRefresh, long userSeq, string fNickName)
    {
        UISceneController.Instance.TCPLoader(true);
        // Refresh is sent as true only when isRecvGrid and isRefresh are both true. On success,
        // the friend grid updates the entry matching userSeq.
        NetManager.RequestFriendShip(isRecvGrid && isRefresh, userSeq, (err) => 
        {
            UISceneController.Instance.TCPLoader(false);
            if(err == NetManager.ErrorCode.OK)
            {
                gridFriend.UpdateList(userSeq);
            }
            else
            {
                ShowErrCode(err);
            }
        });
    }

    private void RemoveFriends(long pSeq)
    {
        UISceneController.Instance.TCPLoader(true);
        NetManager.RequestPeerUnFollow(true, new long[] { pSeq }, (errCode) => 
        {
            UISceneController.Instance.TCPLoader(false);

            if (errCode != NetManager.ErrorCode.OK)
                ShowErrCode(errCode);
        });
    }


    private void ShowErrCode(NetManager.ErrorCode errCode)
    {
        // The name of the error enum value is the key used to look up the message text.
        UISceneController.Instance.AlertBox(new AlertBox.AlertParam(AlertBox.AlertType.CONFIRM, new Vector2(700, 400),
                NetTable.GetSystemTxt(errCode.ToString()), 32, "message_btn_confirm", "message_btn_cancel", string.Empty, string.Empty), null);
    }

    private void OnRequest(bool bNextPage)
    {
        // While nowPage is 0, page requests are ignored.
        if (0 == nowPage)
        {
            return;
        }

        // For example, with totalCount 25 and nowPage 3, bLastPage is true, so a next-page request
        // does nothing. On page 1, a previous-page request does nothing.
        if (bNextPage && !bLastPage)
        {
            bShowFirstItem = true;
            StartCoroutine(WaitForRequest(nowPage + 1));
        }

        else if (!bNextPage && 1 < nowPage)
        {
            bShowFirstItem = false;
            StartCoroutine(WaitForRequest(nowPage - 1));
        }
    }

    IEnumerator WaitForRequest(int page)
    {
        UISceneController.Instance.CompueteLoader(true, false);
        // The compute loader stays up for half a second before the page request is sent.
        yield return WaitSecond.Get(0.5f);

        UISceneController.Instance.CompueteLoader(false, false);
        ReqRecommendMeList(page);
    }

    private void ReqRecommendMeList(int reqPage)
    {
        UISceneController.Instance.TCPLoader(true);
        NetManager.RequestRecommendFriends(reqPage, (err, recList, pTotal) => 
        {
            if (err == NetManager.ErrorCode.OK)
            {
                totalCount = pTotal;
                // A page holds ten entries, so the last page is (totalCount - 1) / 10 + 1; with 25
                // entries that is page 3, and with exactly 30 entries it is also page 3.
                bLastPage = ((totalCount - 1) / 10 + 1) == reqPage;
                recommendList = recList;
                prevPage = reqPage;
                UpdateRecommendGrid();
            }
            else
            {
                ShowErrCode(err);
            }

            // The loader is cleared on both success and failure.
            UISceneController.Instance.TCPLoader(false);
        });
    }
    #endregion
}
