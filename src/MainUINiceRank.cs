/*
 * Shows the top five ranked users of a chosen season as 3D avatars, with buttons that open
 * ranking, own-fan, reward, guide and user-detail popups. InitData fills the season dropdown and
 * calls GetRankTop5, whose server reply goes to InitAvatar, which rebuilds the avatar list slot by
 * slot through UpdateRankerInfo and UpdateNiceCnt. The rankers list and nowSeasonStr are shared by
 * the button handlers. Each server request shows the TCP loader, and its callback hides it on both
 * success and error.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using GameLib;
using static GameLib.NetData;
using static GameLib.NetManager;

public class MainUINiceRank : GameLib.UIBaseState
{
    /// <summary>
    /// Slot count for InitAvatar, which indexes dummyAvatars, avatarParents and txtNiceCnts from 0
    /// to 4, so each of those arrays needs at least five entries.
    /// </summary>
    private static readonly int MAX_RANKER_CNT = 5;

    /// <summary>
    /// Popups receive this so that selecting a user there calls back into RequestDetailInfo.
    /// </summary>
    public delegate void OnReqDetailCallback(long pUserSeq);

    public GameObject objOverlap;
    public GameObject objNiceMent;
    public Transform[] avatarParents;
    public Button btnRank;
    public Button btnMyFan;
    public Button btnReward;
    public Button btnHelp;
    public Button[] btnRankers;
    public Text[] txtNiceCnts;
    public GameObject[] dummyAvatars;
    public Dropdown sortSeasonChoice;
    /// <summary>
    /// Filled in slot order, so index i matches avatarParents[i] and btnRankers[i]; slots whose
    /// user_seq is -1 hold null, and slots past the server list have no entry.
    /// </summary>
    private List<AvatarController> rankers = new List<AvatarController>();
    private List<string> seasonList;
    /// <summary>
    /// Season of the last request, replaced by the season the server reports; when empty, the
    /// reward button does nothing.
    /// </summary>
    private string nowSeasonStr;

    public override void OnEnter()
    {
        sortSeasonChoice.Hide();

        SetInteraction();

        // The tutorial page is shown only while phase A6 is incomplete, and it is marked complete
        // at once, so it appears on a single entry.
        if (!GameConfiguration.Instance.IsTutoComplete((int)TutorialMgr.Phase.A6))
            UISceneController.Instance.Tutorial.Show(UISceneController.Page.MAIN_PAGE_NICE_RANK, false);
        GameConfiguration.Instance.SetTutoProgress((int)TutorialMgr.Phase.A6, true);

        this.gameObject.SetActive(true);
        objOverlap.SetActive(true);
    }

    public override void OnLeave()
    {
        // Avatars are destroyed on leave, so the next visit needs a fresh InitData to rebuild
        // them.
        DestoryAllAvatar();

        objOverlap.SetActive(false);
        this.gameObject.SetActive(false);
    }

    #region Nice 랭킹 시즌 Avatar 셋팅

    /// <summary>
    /// Listeners are removed before adding, so repeated OnEnter calls do not stack handlers on the
    /// same button.
    /// </summary>
    private void SetInteraction()
    {
        btnRank.onClick.RemoveAllListeners();
        btnRank.onClick.AddListener(OnOpenNiceRankList);
        btnMyFan.onClick.RemoveAllListeners();
        btnMyFan.onClick.AddListener(OnOpenMyFan);
        btnReward.onClick.RemoveAllListeners();
        btnReward.onClick.AddListener(OnOpenNiceReward);
        btnHelp.onClick.RemoveAllListeners();
        btnHelp.onClick.AddListener(() =>
        {
            var p = SingletonWithMono<PopupManager>.Instance.OpenPopup<PopMainGuide>();
            p.ChangeGuideType(TheGuide.GUIDETYPE.NICE);
        });

        for (int i = 0; i < btnRankers.Length; i++)
        {
            // Copies the loop index so each closure keeps its own slot rather than the final value
            // of i.
            var idx = i;
            btnRankers[idx].onClick.RemoveAllListeners();
            btnRankers[idx].onClick.AddListener(() =>
            {
                // 닉랭킹 친구목록에서 넘어가므로 별도의 UserSeq값을 찾아주지 않는다. 단, null exception 우려가 있으니 처리 해두자.
                if (idx < rankers.Count)
                {
                    if (rankers[idx] != null)
                        RequestDetailInfo(rankers[idx].avatarBase.user_seq);
                }
            });
        }
    }

    /// <summary>
    /// Option 0 uses the ended-season text and the rest use the ongoing-season text, each formatted
    /// with its season name; with an empty or null list the dropdown is hidden and an empty season
    /// is requested.
    /// </summary>
    public void InitData(List<string> pSeasonList)
    {
        seasonList = pSeasonList;

        sortSeasonChoice.ClearOptions();

        sortSeasonChoice.gameObject.SetActive(seasonList != null && seasonList.Count > 0);
        sortSeasonChoice.Hide();

        if (sortSeasonChoice.gameObject.activeSelf)
        {
            var tmpOptionData = new List<string>();
            for (int i = 0; i < seasonList.Count; i++)
                tmpOptionData.Add(string.Format(GameLib.NetTable.GetUITxt(i == 0 ? "wonderful_season_end" : "wonderful_season_ing"), seasonList[i]));

            sortSeasonChoice.AddOptions(tmpOptionData);
            // The old listener is cleared before value is set to 0, so that assignment sends no
            // request; the request is then made once, explicitly.
            sortSeasonChoice.onValueChanged.RemoveAllListeners();
            sortSeasonChoice.value = 0;
            sortSeasonChoice.onValueChanged.AddListener((value) => { GetRankTop5(seasonList[value]); });

            GetRankTop5(seasonList[sortSeasonChoice.value]);
        }
        else
            GetRankTop5(string.Empty);

        // The message object is shown only when there is no season dropdown.
        objNiceMent.SetActive(!sortSeasonChoice.gameObject.activeSelf);
    }

    private void GetRankTop5(string pNowSeason)
    {
        UISceneController.Instance.TCPLoader(true);

        // Set before the request so the value is available while waiting; the callback overwrites
        // it with the server's season.
        nowSeasonStr = pNowSeason;
        NetManager.InQueryRankNiceTop5(nowSeasonStr, (pErrCode, pRankers) =>
        {
            UISceneController.Instance.TCPLoader(false);

            if (ErrorCode.SUCCESS == pErrCode)
            {
                nowSeasonStr = pRankers.season;
                InitAvatar(pRankers.top5);
            }
            else
                ShowErrorCode(pErrCode);
        });
    }

    #endregion Nice 랭킹 시즌 Avatar 셋팅

    #region Avatar 관련

    /// <summary>
    /// For each of five slots, isExist means the server sent an entry and isUser means its user_seq
    /// is not -1. Example: three entries where the third has user_seq -1 give avatars in slots 0
    /// and 1, a dummy with count 0 in slot 2 (a null entry in rankers), and dummies in slots 3 and
    /// 4 with no entries, so rankers.Count ends as 3.
    /// </summary>
    private void InitAvatar(List<NetData.Friend> pRankerInfos)
    {
        // Old avatars must be removed first, because UpdateRankerInfo appends and expects the list
        // index to equal the slot.
        if (rankers.Count > 0)
            DestoryAllAvatar();

        if (pRankerInfos == null)
            pRankerInfos = new List<NetData.Friend>();

        for (int i = 0; i < MAX_RANKER_CNT; i++)
        {
            var isExist = i < pRankerInfos.Count;
            var isUser = isExist && pRankerInfos[i].user_seq != -1;
            var nice = isUser ? pRankerInfos[i].nice : 0;

            dummyAvatars[i].SetActive(!isUser);
            avatarParents[i].gameObject.SetActive(isUser);

            if (isExist)
                UpdateRankerInfo(i, pRankerInfos[i]);

            UpdateNiceCnt(i, nice);
        }
    }

    /// <summary>
    /// Toggles every existing avatar while a popup covers the page; on show it restores the ranking
    /// mode with rank i + 1, as UpdateRankerInfo set it.
    /// </summary>
    private void ActivateAvatars(bool pShow)
    {
        for (int i = 0; i < rankers.Count; i++)
        {
            if (rankers[i] == null)
                continue;

            if (pShow)
            {
                rankers[i].Show();
                rankers[i].ReadyRankingMode(RANKING_MODE.NICE, new AvatarController[] { rankers[i] }, i + 1, string.Empty, true);
            }
            else
            {
                rankers[i].ExitRankingMode();
                rankers[i].Hide();
            }
        }
    }

    private void DestoryAllAvatar()
    {
        for (int i = 0; i < rankers.Count; i++)
        {
            if (rankers[i] == null)
                continue;

            rankers[i].ExitRankingMode();

            // DestroyImmediate removes the object at once instead of at the end of the frame,
            // before InitAvatar creates replacements.
            DestroyImmediate(rankers[i].gameObject);
        }

        rankers.Clear();
    }

    /// <summary>
    /// 아바타 생성/연출/배치
    /// </summary>
    private void UpdateRankerInfo(int pIdx, NetData.User pUserInfo)
    {
        // Appends one entry per call, so rankers[pIdx] is this user only when calls come in slot
        // order after the list was cleared.
        rankers.Add(pUserInfo.user_seq != -1 ? AvatarFactory.CreateAvatar(new AvatarBase(pUserInfo), false) : null);

        if (rankers[pIdx] == null)
            return;

        rankers[pIdx].transform.SetParent(avatarParents[pIdx]);
        rankers[pIdx].transform.localPosition = Vector3.zero;
        rankers[pIdx].transform.localScale = new Vector3(180, 180, 180);
        // Places the avatar at its slot origin, scaled by 180 and turned half a turn about the Y
        // axis.
        rankers[pIdx].transform.localRotation = Quaternion.AngleAxis(180, new Vector3(0f, 1f, 0f));
        rankers[pIdx].HidePet();
        rankers[pIdx].HideDJBox();
        rankers[pIdx].RideMotion(rankers[pIdx].avatarBase.costume.v);

        // 랭킹이 3위까지만 있어서 3위까지만 따지니, '1위 아이돌 시점 연출' 하자.
        if (pIdx >= 0 && pIdx < 3)
            rankers[pIdx].SetPreviewIdoleStartEffect(pIdx + 1, nowSeasonStr);

        // 공용
        rankers[pIdx].Show();
        rankers[pIdx].ReadyRankingMode(RANKING_MODE.NICE, new AvatarController[] { rankers[pIdx] }, pIdx + 1, string.Empty, true);
    }

    private void UpdateNiceCnt(int pIdx, long pCnt = 0)
    {
        // Formats the count for the slot's label; empty slots get 0.
        txtNiceCnts[pIdx].text = GameLib.UIHelper.GetType_CntStr(pCnt, false, false, 0, false);
    }

    #endregion Avatar 관련

    #region 넥스트 페이지 이동

    /// <summary>
    /// Needs a known season; the avatars stay hidden while the reward popup is open and are shown
    /// again by its close listener.
    /// </summary>
    private void OnOpenNiceReward()
    {
        if (string.IsNullOrEmpty(nowSeasonStr))
            return;

        ActivateAvatars(false);
        var openPopup = SingletonWithMono<PopupManager>.Instance.OpenPopup<PopNiceReward>();
        openPopup.InitData(UIHelper.CheckPage.IDOLSTAR, seasonList, nowSeasonStr);
        openPopup.SetCloseListener(() => { ActivateAvatars(true); });
    }

    private void OnOpenNiceRankList()
    {
        UISceneController.Instance.TCPLoader(true);

        // Asks for page 1 of the current season's ranking.
        NetManager.InQueryNiceRanking(1, nowSeasonStr, (pErrCode, pResult) =>
        {
            UISceneController.Instance.TCPLoader(false);

            if (ErrorCode.SUCCESS == pErrCode)
            {
                // An empty ranking shows an alert instead of opening the list popup.
                if (pResult.ranking.Count == 0)
                    UISceneController.Instance.AlertBox(new AlertBox.AlertParam(AlertBox.AlertType.CONFIRM, new Vector2(700, 400), NetTable.GetUITxt("wonderful_null"), 32, "message_btn_confirm"));
                else
                {
                    var openPopup = SingletonWithMono<PopupManager>.Instance.OpenPopup<PopNiceRank>();
                    openPopup.SetDetailListener(new OnReqDetailCallback(RequestDetailInfo));
                    openPopup.InitData(1, nowSeasonStr, pResult.ranking);
                }
            }
            else
                ShowErrorCode(pErrCode);
        });
    }

    private void OnOpenMyFan()
    {
        UISceneController.Instance.TCPLoader(true);

        // The server reply (rank, accumulated, today, enable flag) goes unchanged into the my-fan
        // popup.
        NetManager.InQueryOwnNice((pErrCode, pRank, pAccum, pToday, pEnableFs) =>
        {
            UISceneController.Instance.TCPLoader(false);

            if (ErrorCode.SUCCESS == pErrCode)
            {
                var openPopup = SingletonWithMono<PopupManager>.Instance.OpenPopup<PopMyFan>();
                openPopup.SetDetailListener(new OnReqDetailCallback(RequestDetailInfo));
                openPopup.InitData(pRank, pAccum, pToday, pEnableFs);
            }
            else
                ShowErrorCode(pErrCode);
        });
    }

    /// <summary>
    /// Asks the server about a single user; a successful reply with no data ends silently with no
    /// popup.
    /// </summary>
    private void RequestDetailInfo(long user_seq)
    {
        UISceneController.Instance.TCPLoader(true);

        var inqUser_seq = new List<long>();
        inqUser_seq.Add(user_seq);
        NetManager.FriendsInqueryInformation(inqUser_seq, (pResult, pData) =>
        {
            UISceneController.Instance.TCPLoader(false);

            if (pResult == ErrorCode.SUCCESS)
            {
                if (pData.Count < 1)
                    return;

                // A popup is closed before the detail popup opens, so a list popup that called
                // this is replaced rather than stacked.
                SingletonWithMono<PopupManager>.Instance.ClosePopup();

                PopPeerDetail p = SingletonWithMono<PopupManager>.Instance.OpenPopup<PopPeerDetail>();
                var k = pData[0];
                p.Ready(k, PopPeerDetail.From.NORMAL_PAGE, false);
            }
            else
            {
                ShowErrorCode(pResult);
            }
        });
    }

    #endregion 넥스트 페이지 이동

    #region Net

    private void ShowErrorCode(NetManager.ErrorCode errCode)
    {
        // The alert text is the system text whose key is the error code's enum name.
        AlertBox.AlertParam alertParam = new AlertBox.AlertParam(AlertBox.AlertType.CONFIRM, new Vector2(700, 400), NetTable.GetSystemTxt(errCode.ToString()), 32, "message_btn_confirm", "message_btn_cancel", string.Empty, string.Empty);
        UISceneController.Instance.AlertBox(alertParam, null);
    }

    private void ShowCommingSoon()
    {
        AlertBox.AlertParam alertParam = new AlertBox.AlertParam(AlertBox.AlertType.CONFIRM, new Vector2(700, 400), NetTable.GetUITxt("common_comingsoon"), 32, "message_btn_confirm", "message_btn_cancel", string.Empty, string.Empty);
        UISceneController.Instance.AlertBox(alertParam, null);
    }

    #endregion Net

    /// <summary>
    /// Going back first checks fashion validity on the server, then switches to the idol page and
    /// passes it the returned open flag; on error the page does not change.
    /// </summary>
    public override void OnPrevLeave(Action onCallBack = null)
    {
        UISceneController.Instance.TCPLoader(true);
        NetManager.ReqInqueryFashionValid((pErrCode, bIsOpen, pRemainSec) =>
        {
            UISceneController.Instance.TCPLoader(false);

            if (pErrCode == ErrorCode.SUCCESS)
            {
                UISceneController.Instance.ChangePage(UISceneController.Page.MAIN_PAGE_IDOL, false, true, false);
                var tPage = UISceneController.Instance.current as MainUIIdolStar;
                tPage.InitBtns(UIHelper.CheckPage.IDOLSTAR, bIsOpen);
            }
            else
                ShowErrorCode(pErrCode);
        });
    }
}
