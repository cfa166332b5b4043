/*
 * Drives a friends screen with two lists: incoming friend requests and recommended or searched
 * users. OnEnter wires the buttons and search box, then runs InitData. InitData loads the received
 * list and fetches recommendations only on the first pass, reusing the cached recommendList after
 * that. Search, refresh and the option popup all feed the same recommendList and gridFind.
 * Accepting, requesting or removing a user calls the server and, on success, drops that user from
 * the matching grid and updates the waiting count.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using static GameLib.NetData;

public class ElementFindFriends : BaseElementFriends
{
    /// <summary>
    /// Passed to each grid through SetCondition so the grid knows which of the two lists it is
    /// showing.
    /// </summary>
    public enum FindCategory
    {
        Receive,
        Find,
    }

    public Button btnSetting;
    public Button btnRefresh;
    public Text txtWaitCnt;
    public NInputFieldCtrl inputFind;
    public ExtendScrollFindFriends gridReceive;
    public ExtendScrollFindFriends gridFind;
    public MainUIFriends friendPage;

    /// <summary>
    /// Shared by the nickname search and the option search, so whichever finishes last decides what
    /// gridFind shows.
    /// </summary>
    private List<Friend> recommendList = null;
    /// <summary>
    /// True until ReqRecommendList has run once, so later visits redraw the cached list instead of
    /// asking the server again.
    /// </summary>
    private bool bReqRecommend = true;

    /// <summary>
    /// Search filters sent with FriendsSearchByOption; only the option popup changes them.
    /// </summary>
    private bool bGradeAll = false;
    private bool bCoupleLimit = false;
    private string strGenderLimit = "a";

    protected override void OnDisable()
    {
        StopRoutines();
    }

    public override void OnEnter()
    {
        // Cleared here and set again only at the end of InitData, after both grids have been
        // filled.
        _init = false;

        gameObject.SetActive(true);

        SetInteraction();

        StartCoroutine(InitData());
    }

    public override void OnLeave()
    {
        StopRoutines();
        gameObject.SetActive(false);
    }

    private void StopRoutines()
    {
        StopCoroutine("InitData");
        StopCoroutine("ReqRecommendList");
    }

    /// <summary>
    /// Both grids share the detail callback; only the receive grid gets a remove listener.
    /// </summary>
    public override void SetCallback(MainUIFriends.OnDetailListener pDetailCallback)
    {
        gridReceive.SetRemoveListener(RemoveFriends);

        gridFind.SetDetailListener(pDetailCallback);

        gridReceive.SetRequestListener(FriendRequestInRecv);
        gridReceive.SetDetailListener(pDetailCallback);

        gridFind.SetRequestListener(FriendRequestInFind);
    }

    IEnumerator InitData()
    {
        UISceneController.Instance.TCPLoader(true);

        bool completeNet = false;
        List<Friend> recvList = new List<Friend>();

        // The callback hides the loader and sets completeNet, which the loop below polls once per
        // frame to wait for it.
        GameLib.NetManager.FriendsReciveRefresh(delegate (GameLib.NetManager.ErrorCode errCode, List<Friend> pRecvList)
        {
            UISceneController.Instance.TCPLoader(false);

            if (GameLib.NetManager.ErrorCode.NONE == errCode)
            {
                // On error recvList stays the empty list created above, so the grid is still
                // rebuilt, just with no rows.
                recvList = pRecvList;
            }
            else
            {
                ShowErrCode(errCode);
            }

            completeNet = true;
        });

        while (false == completeNet)
            yield return WaitSecond.EndOfFrame;

        UpdateRecvGrid(recvList);

        if (bReqRecommend)
        {
            yield return StartCoroutine(ReqRecommendList());
        }
        else
        {
            UpdateRecommendGrid();
        }

        _init = true;
    }

    private void SetInteraction()
    {
        // Listeners are removed before being added because OnEnter runs on every visit and would
        // otherwise stack duplicate handlers.
        btnSetting.onClick.RemoveAllListeners();
        btnSetting.onClick.AddListener(OnClickSettingOption);

        // 초기화 버튼
        btnRefresh.onClick.RemoveAllListeners();
        btnRefresh.onClick.AddListener(OnClickFindRefreshBtn);

        // 검색
        inputFind.SetCompleteTextListenner(delegate (string msg)
        {
            // A non-empty name searches by nickname; clearing the box brings back the option-based
            // recommendations.
            if (!string.IsNullOrEmpty(msg))
            {
                FindFriendByName(msg);
            }
            else
            {
                StartCoroutine(ReqRecommendList());
            }
        });
    }
    private void UpdateRecommendGrid()
    {
        gridFind.SetCondition(FindCategory.Find, recommendList);
        gridFind.Init();
    }
    private void UpdateRecvGrid(List<Friend> pRecvList)
    {
        gridReceive.SetCondition(FindCategory.Receive, pRecvList);
        gridReceive.Init();

        UpdateRecvCount();
    }

    private void UpdateRecvCount()
    {
        // Uses the receive grid's gridMaxAmount and the constant 30 as the format arguments, then
        // refreshes the new-friend badge on the parent page.
        txtWaitCnt.text = string.Format(GameLib.NetTable.GetUITxt("friend_accept"), gridReceive.gridMaxAmount, 30);
        friendPage.UpdateNewBadge();
    }

    private void FindFriendByName(string fNickname)
    {
        UISceneController.Instance.TCPLoader(true);

        GameLib.NetManager.FriendsSearchByNick(fNickname, delegate (GameLib.NetManager.ErrorCode errCode, List<Friend> findList)
        {
            UISceneController.Instance.TCPLoader(false);

            if (GameLib.NetManager.ErrorCode.NONE == errCode)
            {
                // A successful search replaces the cached recommendations, so re-entering the page
                // shows these results until the next option search.
                recommendList = findList;
                UpdateRecommendGrid();
            }
            else
            {
                ShowErrCode(errCode);
            }
        });
    }

    IEnumerator ReqRecommendList()
    {
        bool completeNet = false;

        UISceneController.Instance.TCPLoader(true);

        // Works like InitData's wait: it polls each frame until the callback sets completeNet.
        completeNet = false;

        GameLib.NetManager.FriendsSearchByOption(bGradeAll, strGenderLimit, bCoupleLimit, delegate (GameLib.NetManager.ErrorCode err, List<Friend> recList)
        {
            if (GameLib.NetManager.ErrorCode.NONE == err)
            {
                recommendList = recList;
            }
            else
            {
                ShowErrCode(err);
            }
            UISceneController.Instance.TCPLoader(false);
            completeNet = true;
        });

        while (false == completeNet)
            yield return WaitSecond.EndOfFrame;

        // Cleared whether or not the request succeeded, so later entries reuse recommendList as it
        // stands.
        bReqRecommend = false;

        // The search box is emptied so the text shown matches the option-based list in the grid.
        inputFind.text = string.Empty;

        UpdateRecommendGrid();
    }

    private void FriendRequest(bool isRecvGrid, bool isRefresh, long userSeq, string fNickName)
    {
        UISceneController.Instance.TCPLoader(true);

        // The isRefresh flag reaches the server only for the receive grid; requests from the find
        // grid always send false.
        GameLib.NetManager.RequestFriendShip((isRecvGrid) ? isRefresh : false, userSeq, delegate (GameLib.NetManager.ErrorCode errCode)
        {
            UISceneController.Instance.TCPLoader(false);

            if (GameLib.NetManager.ErrorCode.NONE == errCode)
            {
                if (isRecvGrid)
                {
                    gridReceive.RemoveList(userSeq);

                    // Keeps the unread friend counter in step with the row just removed before the
                    // count label and badge are redrawn.
                    GameLib.NetManager.checkNew.friend--;
                    UpdateRecvCount();
                }
                else
                {
                    gridFind.RemoveList(userSeq);
                }
            }
            else
            {
                ShowErrCode(errCode);
            }
        });
    }

    private void RemoveFriends(long pSeq)
    {
        UISceneController.Instance.TCPLoader(true);

        // The unfollow call takes an array, so the single id is wrapped in a one-element array.
        long[] pSeqList = { pSeq };

        GameLib.NetManager.RequestPeerUnFollow(true, pSeqList, delegate (GameLib.NetManager.ErrorCode errCode)
        {
            UISceneController.Instance.TCPLoader(false);

            if (GameLib.NetManager.ErrorCode.NONE == errCode)
            {
                gridReceive.RemoveList(pSeq);

                UpdateRecvCount();

                GameLib.NetManager.checkNew.friend--;
            }
            else
            {
               ShowErrCode(errCode);
            }
        });
    }

    private void ShowErrCode(GameLib.NetManager.ErrorCode errCode)
    {
        // The error enum's name is used as the key for the system text shown in a 700 by 400
        // confirm box.
        UISceneController.Instance.AlertBox(new AlertBox.AlertParam(AlertBox.AlertType.CONFIRM, new Vector2(700, 400), GameLib.NetTable.GetSystemTxt(errCode.ToString())));
    }

    private void FriendRequestInFind(bool isReq, long userSeq, string nickname)
    {
        // The grid's isReq flag is ignored here because find-grid requests never send it.
        FriendRequest(false, false, userSeq, nickname);
    }

    private void FriendRequestInRecv(bool isReq, long userSeq, string nickname)
    {
        FriendRequest(true, isReq, userSeq, nickname);
    }

    private void OnClickSettingOption()
    {
        var popup = SingletonWithMono<PopupManager>.Instance.OpenPopup<PopFriendOption>();
        // Only stores the chosen filters; they take effect on the next refresh, empty search or
        // first-visit fetch.
        popup.SetOnCompleteListener(delegate (bool gradeAll, string genderLimit, bool coupleLimit) {
            bGradeAll = gradeAll;
            strGenderLimit = genderLimit;
            bCoupleLimit = coupleLimit;
        });
    }

    private void OnClickFindRefreshBtn()
    {
        StartCoroutine(ReqRecommendList());
    }
}
