/*
 * Runs a lobby screen that lists user-created tournaments. OnEnter shows the player's record
 * counts and fills a fixed pool of list items from the cached tournament info. It also starts two
 * coroutines: one sends a lobby keep-alive every 10 seconds, and one shows queued invites as timed
 * alerts. The join-by-number, create, list-item and invite paths all end in OnTournamentEnter,
 * which stores the id and password in DynamicEnvironment, requests entry and switches page. One
 * detail panel is moved under whichever item asked for it, and nowDetailID records which
 * tournament it shows. OnLeave stops both coroutines, sends a lobby exit and closes popups, and
 * OnDisable routes into the same path.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

using GameLib;
using static GameLib.NetData;

public class TournamentUILobby : UIBaseState
{
    /// <summary>
    /// Has the same signature as OnTournamentDetailInfo, which closes the panel when the id is 0 or
    /// less.
    /// </summary>
    public delegate void OnTournamentDetailCallback(Transform pParent, int pTournamentId, HostUser pHostUser, List<ObtainQtyObj> pRewardList);
    public delegate void OnTournamentEnterCallback(int pTournamentId);
    public delegate void OnTournemantEndCallback(int pTournamentId);

    public Text txtTmWinCnt;
    public Text txtTmEnterCnt;
    public Text txtEnterCnt;
    public Text txtWinCnt;
    public Text txtHostCnt;
    public Button btnGuide;
    public Button btnRefresh;
    public Button btnFound;
    public Button btnSpwan;
    public PVPUINetController pvpNet;
    public Text txtHostNickName;
    public Text txtHostLvl;
    public Text txtHostFamName;
    public Sprite[] sprModes;
    public Image imgHostGrade;
    public GameObject objRoomEmpty;
    public GameObject objRoomDetailInfo;
    public GameObject objRewardEmpty;
    /// <summary>
    /// A fixed pool of list items. Only the first tournamentList.Count items are shown, and
    /// tournaments beyond the pool length get no item.
    /// </summary>
    public ItemTournament[] touranemnts;
    public Gradation gradationHostNickName;
    public AvatarThumb avatarThumbHost;
    /// <summary>
    /// Reward slots for the detail panel. These are filled in order, and any slot past the reward
    /// count is hidden.
    /// </summary>
    public RewardBase[] rewardBases;

    /// <summary>
    /// Holds the utourn_list reference from the last UpdateData call. OnRemoveTournament edits this
    /// list in place.
    /// </summary>
    private List<UserTournamentInfo.UserTournament> tournamentList;
    private Coroutine coroutineLobbyKeep;
    private Coroutine coroutineInviteMsg;
    /// <summary>
    /// Id of the tournament whose detail panel is open. 0 means no panel is open.
    /// </summary>
    private int nowDetailID;
    /// <summary>
    /// Filled by OnReciveInviteMsg and drained one invite at a time by OnShowInviteMsg.
    /// </summary>
    private Queue<InviteMsg> msgInviteList = new Queue<InviteMsg>();
    /// <summary>
    /// Guards OnLeave against re-entry. Its own SetActive(false) triggers OnDisable, which calls
    /// OnLeave again.
    /// </summary>
    private bool isLeaving;

    public override void OnEnter()
    {
        preve = currentState;
        gameObject.SetActive(true);
        pvpNet.SetTransition = PVPUINetController.PVPUIState.NONE;
        // Listeners are cleared before they are added, so entering the state repeatedly does not
        // stack duplicate handlers.
        SetInteraction();

        // Both coroutines also wait while A12 is incomplete, so neither keep-alives nor invites
        // run during this tutorial.
        if (false == GameConfiguration.Instance.IsTutoComplete(TutorialMgr.Phase.A12))
        {
            UISceneController.Instance.Tutorial.Show(UISceneController.Page.MAIN_PAGE_USER_TOURNAMENT, true);
        }

        // The handles are kept so OnLeave can stop these endless loops.
        coroutineLobbyKeep = StartCoroutine(CheckTournamentLobbyKeep());
        coroutineInviteMsg = StartCoroutine(OnShowInviteMsg());
        // The first fill uses the cached NetManager info without a network request. Refresh
        // fetches fresh data.
        UpdateData(NetManager.UserTournamentInfo);
    }

    public override void OnLeave()
    {
        if (isLeaving)
        {
            // This return is reached when OnLeave's own SetActive(false) fires OnDisable during
            // the same call.
            return;
        }
        isLeaving = true;

        // Stopping before the exit request means no keep-alive can be sent after the exit.
        StopCheckTournamentLobbyKeep();

        if (null != coroutineInviteMsg)
        {
            StopCoroutine(coroutineInviteMsg);
        }

        SingletonWithMono<PopupManager>.Instance.ClosePopup();
        gameObject.SetActive(false);
        // The flag is reset so a later leave, or a disable without OnLeave, runs the full path
        // again.
        isLeaving = false;
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        // Covers deactivation that bypasses the state machine, for example a disabled parent, so
        // coroutines and the lobby session still end.
        OnLeave();
    }

    private void SetInteraction()
    {
        btnGuide.onClick.RemoveAllListeners();
        btnGuide.onClick.AddListener(() =>
        {
            PopMainGuide pop = SingletonWithMono<PopupManager>.Instance.OpenPopup<PopMainGuide>();
            pop.ChangeGuideType(TheGuide.GUIDETYPE.TOURNAMENT);
        });

        btnRefresh.onClick.RemoveAllListeners();
        btnRefresh.onClick.AddListener(() =>
        {
            OnRefresh();
        });

        btnFound.onClick.RemoveAllListeners();
        btnFound.onClick.AddListener(() =>
        {
            PopPvpJoinByRoomNumber pop = SingletonWithMono<PopupManager>.Instance.OpenPopup<PopPvpJoinByRoomNumber>();
            // pIsPlayer is ignored. The room number is used as the tournament id, and a failed
            // entry only shows an alert.
            pop.Init(PopPvpJoinByRoomNumber.CallType.TOURNAMENT, (pRoomNum, pPass, pIsPlayer) =>
            {
                OnTournamentEnter(false, pRoomNum, pPass);
            });
        });

        btnSpwan.onClick.RemoveAllListeners();
        btnSpwan.onClick.AddListener(() =>
        {
            PopTournamentSpwanOption pop = SingletonWithMono<PopupManager>.Instance.OpenPopup<PopTournamentSpwanOption>();
            pop.Init((pRoomName, pMode, pTeamType, pGradeOnOff, pPassword, pRewardId, pMonetary, pPrice) =>
            {
                OnCreateUserTournament(pRoomName, pMode, pTeamType, pGradeOnOff, pPassword, pRewardId, pMonetary, pPrice);
            });
        });
    }

    private void UpdateData(UserTournamentInfo pUserTournamentInfo)
    {
        // The first count comes from the user object rather than the passed info. All five use the
        // same format key with one argument.
        txtTmWinCnt.text = string.Format(NetTable.GetUITxt("user_tournament_information_08"), GameLib.NetManager.user.GetTournament().win);
        txtTmEnterCnt.text = string.Format(NetTable.GetUITxt("user_tournament_information_08"), pUserTournamentInfo.my_record.join_cnt);
        txtEnterCnt.text = string.Format(NetTable.GetUITxt("user_tournament_information_08"), pUserTournamentInfo.my_record.challenge_cnt);
        txtWinCnt.text = string.Format(NetTable.GetUITxt("user_tournament_information_08"), pUserTournamentInfo.my_record.winner_cnt);
        txtHostCnt.text = string.Format(NetTable.GetUITxt("user_tournament_information_08"), pUserTournamentInfo.my_record.host_cnt);

        tournamentList = pUserTournamentInfo.utourn_list;
        UpdateUserTournamentList();
    }

    private void UpdateUserTournamentList()
    {
        // The empty indicator is shown only when the list has no tournaments.
        objRoomEmpty.SetActive(tournamentList.Count == 0);

        // Rebuilding closes any open detail panel, because items may now hold different
        // tournaments.
        nowDetailID = 0;
        objRoomDetailInfo.SetActive(false);
        for (int i = 0; i < touranemnts.Length; ++i)
        {
            bool isActive = tournamentList.Count > i;
            touranemnts[i].gameObject.SetActive(isActive);
            if (false == isActive)
            {
                continue;
            }

            // Subtracting 31 makes mode 31 use sprite 0 and mode 32 use sprite 1. Any result
            // outside sprModes gives a null sprite instead of an index error.
            int modeIndex = tournamentList[i].mode - 31;
            Sprite sprMode;
            if (modeIndex < 0 || modeIndex >= sprModes.Length)
            {
                sprMode = null;
            }
            else
            {
                sprMode = sprModes[modeIndex];
            }

            // Each item receives three callbacks: detail display, a non-forced enter with no
            // password, and local removal.
            touranemnts[i].OnUpdate(tournamentList[i], sprMode, OnTournamentDetailInfo, (pTournamentId) =>
            {
                OnTournamentEnter(false, pTournamentId);
            }, OnRemoveTournament);
        }
    }

    private void OnRefresh()
    {
        // The loading overlay stays up until the response arrives, and the callback hides it first
        // on every path.
        UISceneController.Instance.TCPLoader(true);
        NetManager.ReqUserTournamentList((pErrorCode, pUserTournamentInfo) =>
        {
            UISceneController.Instance.TCPLoader(false);

            switch (pErrorCode)
            {
                case NetManager.ErrorCode.SUCCESS:
                    // A success that returns null info leaves the screen unchanged.
                    if (null != pUserTournamentInfo)
                    {
                        UpdateData(pUserTournamentInfo);
                    }
                    break;

                default:
                    UISceneController.Instance.AlertBox(AlertBox.AlertParam.alertParam_confirm_700_400.SetContentsBySystemKey(pErrorCode.ToString()));
                    break;
            }
        });
    }

    private void OnTournamentEnter(bool pIsErrorForceExit, int pTournamentId, string pTournamentPassword = "")
    {
        // These are set before the request, which itself receives only the constant 1.
        DynamicEnvironment.UserTournamentId = pTournamentId;
        DynamicEnvironment.UserTournamentPassword = pTournamentPassword;
        UISceneController.Instance.TCPLoader(true);
        NetManager.ReqTournamentEnter(1, (pErrorCode) =>
        {
            UISceneController.Instance.TCPLoader(false);

            switch (pErrorCode)
            {
                case NetManager.ErrorCode.SUCCESS:
                    UISceneController.Instance.ChangePage(UISceneController.Page.MAIN_PAGE_TOURNAMENT, false, true, false);
                    break;

                default:
                    UISceneController.Instance.AlertBox(AlertBox.AlertParam.alertParam_confirm_700_400.SetContentsBySystemKey(pErrorCode.ToString()), (pSelect) =>
                    {
                        // Forced exit is used after creating a tournament. Whichever button closes
                        // the alert, the screen returns to the main page.
                        if (pIsErrorForceExit)
                        {
                            UISceneController.Instance.ChangePage(UISceneController.Page.MAIN_DEFAULT, true, true, false);
                        }
                    });
                    break;
            }
        });
    }

    private void OnCreateUserTournament(string pRoomName, int pMode, string pTeamType, string pGradeOnOff, string pPassword, string pRewardId, string pMonetary, int pPrice)
    {
        UISceneController.Instance.TCPLoader(true);
        // On SUCCESS the loader is not hidden here, because OnTournamentEnter turns it on again
        // and hides it when entry finishes. Every other branch hides it.
        NetManager.ReqCreateUserTournament(pRoomName, pMode, pTeamType, pGradeOnOff, pPassword, pRewardId, pMonetary, pPrice, (pErrorCode, pMessages, pTournId) =>
        {
            switch (pErrorCode)
            {
                // On a Yes the alert offers the ruby store.
                case NetManager.ErrorCode.ERROR_USER_TOURNAMENT_03:
                    UISceneController.Instance.TCPLoader(false);
                    UISceneController.Instance.AlertBox(AlertBox.AlertParam.alertParam_selectable_700_400.SetContentsBySystemKey(pErrorCode.ToString()), (pSelect) =>
                    {
                        if (pSelect == AlertBox.UserSelect.Yes)
                        {
                            UISceneController.Instance.SpwanStoreIAP(UIStore.IAP.RUBY);
                        }
                    });
                    break;

                case NetManager.ErrorCode.SUCCESS:
                    // The profile is refreshed first. Entry is then forced, so a failure to enter
                    // the new tournament returns to the main page.
                    CustomEventManager.DispatchEvent(CustomEvt.REFRESH_PROFILE);
                    OnTournamentEnter(true, pTournId);
                    break;

                case NetManager.ErrorCode.ERROR_USER_TOURNAMENT_25:
                    UISceneController.Instance.TCPLoader(false);
                    // Without a message the alert is skipped entirely, with the loader already
                    // hidden.
                    if (null == pMessages || pMessages.Length < 1)
                    {
                        return;
                    }
                    // The first server message fills the placeholder in the system text for this
                    // error code.
                    UISceneController.Instance.AlertBox(AlertBox.AlertParam.alertParam_confirm_700_400.SetContents(string.Format(NetTable.GetSystemTxt(pErrorCode.ToString()), pMessages[0])));
                    break;

                case NetManager.ErrorCode.ERROR_USER_TOURNAMENT_27:
                    UISceneController.Instance.TCPLoader(false);
                    // Uses a fixed UI key rather than the error code's text. On a Yes it offers
                    // the den store.
                    UISceneController.Instance.AlertBox(AlertBox.AlertParam.alertParam_selectable_700_400.SetContentsByUIKey("den_lack"), (pSelect) =>
                    {
                        if (pSelect == AlertBox.UserSelect.Yes)
                        {
                            UISceneController.Instance.SpwanStoreIAP(UIStore.IAP.DEN);
                        }
                    });
                    break;

                // These codes are listed explicitly but handled the same as default: a confirm
                // alert keyed by the error code.
                case NetManager.ErrorCode.ERROR_USER_TOURNAMENT_04:
                case NetManager.ErrorCode.ERROR_USER_TOURNAMENT_24:
                case NetManager.ErrorCode.ERROR_USER_TOURNAMENT_26:
                default:
                    UISceneController.Instance.TCPLoader(false);
                    UISceneController.Instance.AlertBox(AlertBox.AlertParam.alertParam_confirm_700_400.SetContentsBySystemKey(pErrorCode.ToString()));
                    break;
            }
        });
    }

    private void OnTournamentDetailInfo(Transform pParent, int pTournamentId, HostUser pHostUser, List<ObtainQtyObj> pRewardList)
    {
        // An id of 0 or less closes the panel and sets nowDetailID to that value without touching
        // the host or reward fields.
        bool isActive = pTournamentId > 0;
        if (isActive)
        {
            // Finds the previously opened tournament's slot (another one's) by its list position and
            // turns its detail state off. If that id is no longer in the list, nothing is reset.
            if (0 < nowDetailID && nowDetailID != pTournamentId)
            {
                int prevSeq = -1;
                for (int i = 0; i < tournamentList.Count; ++i)
                {
                    if (tournamentList[i].utourn_id == nowDetailID)
                    {
                        prevSeq = i;
                        break;
                    }
                }
                if (0 <= prevSeq && prevSeq < touranemnts.Length)
                {
                    touranemnts[prevSeq].OnDetailInfo(false);
                }
            }

            // The host's avatar, decorated nickname, level, family name and grade icon are all
            // taken from pHostUser.
            avatarThumbHost.SetData(pHostUser.sex, pHostUser.w, pHostUser.f, pHostUser.photo, false);
            gradationHostNickName.Init(pHostUser.deco);
            gradationHostNickName.SetViewPos(2.8f, -3.3f);
            txtHostNickName.text = pHostUser.nickname;
            txtHostLvl.text = pHostUser.lvl.ToString();
            txtHostFamName.text = pHostUser.fam_nm;
            imgHostGrade.sprite = ResourceManager.LoadSpriteICO(UIHelper.GetIconPath(UIHelper.ICO.dancergrade, pHostUser.grade.ToString()));

            // With 4 slots and 2 rewards, slots 0 and 1 are filled and slots 2 and 3 are hidden.
            // With 5 rewards, only the first 4 are shown.
            int lenBind = rewardBases.Length;
            int lenList = pRewardList.Count;
            for (int i = 0; i < lenBind; ++i)
            {
                bool isActiveReward = i < lenList;
                rewardBases[i].gameObject.SetActive(isActiveReward);
                if (isActiveReward)
                {
                    rewardBases[i].UpdateReward(pRewardList[i]);
                }
            }

            objRewardEmpty.SetActive(0 == lenList);

            // The single panel is moved under the requesting item and centred on its anchor, so it
            // appears beside that entry.
            objRoomDetailInfo.transform.SetParent(pParent);
            objRoomDetailInfo.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
        }
        // This is recorded after the previous item's reset, so the next call can find this
        // tournament as the one to close.
        nowDetailID = pTournamentId;
        objRoomDetailInfo.SetActive(isActive);
    }

    private void OnRemoveTournament(int pTournamentId)
    {
        // A linear search by id. An id not in the list leaves everything unchanged.
        int removeSeq = -1;
        for (int i = 0; i < tournamentList.Count; ++i)
        {
            if (tournamentList[i].utourn_id == pTournamentId)
            {
                removeSeq = i;
                break;
            }
        }

        if (0 > removeSeq)
        {
            return;
        }

        tournamentList.RemoveAt(removeSeq);
        // The rebuild also clears nowDetailID and hides the detail panel.
        UpdateUserTournamentList();
    }

    private IEnumerator CheckTournamentLobbyKeep()
    {
        // Both the keep-alive and invite display wait until the A12 tutorial is complete and no
        // tutorial manager is active, then until a network handler exists.
        while (false == GameConfiguration.Instance.IsTutoComplete(TutorialMgr.Phase.A12)
            || UISceneController.Instance.isTutorialMgr())
        {
            yield return WaitSecond.EndOfFrame;
        }

        // The keep-alive request needs a network handler, so the loop polls each frame until one
        // exists.
        while (null == pvpNet.Handler)
        {
            yield return WaitSecond.EndOfFrame;
        }

        while (true)
        {
            // Repeats every 10 seconds until StopCheckTournamentLobbyKeep stops the coroutine.
            pvpNet.RequestKeepTournLobby();
            yield return WaitSecond.Get(10);
        }
    }

    private void StopCheckTournamentLobbyKeep()
    {
        if (null != coroutineLobbyKeep)
        {
            StopCoroutine(coroutineLobbyKeep);
        }

        // The exit is sent only when a handler exists, matching the keep-alive's own precondition.
        if (null != pvpNet.Handler)
        {
            pvpNet.RequestExitTournLobby();
        }
    }

    /// <summary>
    /// Public entry point for incoming invites. They are only queued here and appear later while
    /// OnShowInviteMsg runs.
    /// </summary>
    public void OnReciveInviteMsg(string pByUserNick, int pByRoomSeq, string pByRoomPass)
    {
        InviteMsg invite = new InviteMsg();
        invite.byUserNick = pByUserNick;
        invite.byRoomPW = pByRoomPass;
        invite.byRoomSeq = pByRoomSeq;
        msgInviteList.Enqueue(invite);
    }

    private IEnumerator OnShowInviteMsg()
    {
        while (false == GameConfiguration.Instance.IsTutoComplete(TutorialMgr.Phase.A12)
            || UISceneController.Instance.isTutorialMgr())
        {
            yield return WaitSecond.EndOfFrame;
        }

        while (null == pvpNet.Handler)
        {
            yield return WaitSecond.EndOfFrame;
        }

        while (true)
        {
            // An invite is shown only while the alert component is idle, so it never replaces
            // another alert. Otherwise it stays queued.
            if (0 < msgInviteList.Count && AlertBox.State.IDLE == UISceneController.Instance.compAlert.STATEPOP)
            {
                InviteMsg pMsg = msgInviteList.Dequeue();
                string message = string.Format(NetTable.GetUITxt("user_tournament_information_82"), pMsg.byUserNick, 3f);
                // A confirm/cancel alert. On a Yes, entry is attempted, not forced, with the
                // invite's room number and password.
                UISceneController.Instance.AlertBox(new AlertBox.AlertParam(AlertBox.AlertType.SELECTABLE, new Vector2(700f, 400f), message, 32, "message_btn_confirm", "message_btn_cancel", string.Empty, string.Empty), (pInputResult) =>
                {
                    if (AlertBox.UserSelect.Yes == pInputResult)
                    {
                        OnTournamentEnter(false, pMsg.byRoomSeq, pMsg.byRoomPW);
                    }
                });

                // The invite stays up for 5 seconds and is then hidden if the alert allows
                // closing. Polling then resumes every half second.
                yield return WaitSecond.Get(5);

                if (UISceneController.Instance.compAlert.IsCloseAble())
                {
                    UISceneController.Instance.HideAlert();
                }
            }

            yield return WaitSecond.Get(0.5f);
        }
    }

    /// <summary>
    /// A value type, so the dequeued copy captured by the alert callback is not affected by later
    /// queue changes.
    /// </summary>
    private struct InviteMsg
    {
        public string byUserNick;
        public string byRoomPW;
        public int byRoomSeq;
    }
}
