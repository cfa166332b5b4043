/*
 * Runs the tournament "ready" page: it loads the tournament info and rank cached in NetManager,
 * builds a TournamentHelper.TournamentParam from that info, and uses the round state to set the
 * panels, texts, the enter button and the ranking grid. It then starts a countdown coroutine that
 * refreshes or leaves the page when the round ends. Button presses go through nowEnterState to
 * register, join, claim a reward or start the tournament. Joins, observer entry and banishing go
 * through DoReqCommand, which resends a PVP request every three seconds until one of the public
 * OnRecive/OnBegin callbacks clears bReqDuringCommand. bRefreshWaiting lets only one tournament
 * refresh run at a time, and OnLeave tears down listeners and coroutines at most once per entry.
 */
using UnityEngine;
using UnityEngine.UI;

using PacketDataRoom = PVPLobby_NetHandler.PVPDataRoom;
using OBSERVER_MODE = PVPLobby_NetHandler.PVPDataRoom.ObserverMode;
using ErrorCode = GameLib.NetManager.ErrorCode;
using GameLib;
using static GameLib.NetData;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Net;

/// <summary>
/// Every indexed UI array (txtTimes, txtRegisterCnts, txtModes, txtGradeOnOffs, txtBuffs,
/// imgSliderTimes, sliderTimes, objPanels) is read at nowRegistIdx, so each must hold an entry for
/// every registration type this page can be opened with.
/// </summary>
public class TournamentUIReady : UIBaseState
{
    /// <summary>
    /// Selects which PVP request DoReqCommand resends on each pass; NONE is never issued by this
    /// class.
    /// </summary>
    public enum DO_COMMAND
    {
        NONE = 0,
        JOIN_GM_TOURN = 1,
        JOIN_GM_TOURN_MATCH = 2,
        JOIN_USER_TOURN = 3,
        JOIN_TOURN_OBSERVER = 4,
        BANISH_USER = 5,
    }

    /// <summary>
    /// The order of these values matters: UpdateBtnEnter makes btnEnter interactable for every
    /// value from NONE_ON upward (6 to 9), so any new clickable state must go after NONE_ON and any
    /// disabled state before it.
    /// </summary>
    public enum EnterState
    {
        HIDE = 0,
        NONE_OFF = 1,
        NONE_OFF_EVENT = 2,
        NONE_OFF_MAX = 3,
        ENTER_OFF = 4,
        REWARD_OFF = 5,
        NONE_ON = 6,
        ENTER_ON = 7,
        REWARD_ON = 8,
        HOST_ON = 9,
    }

    /// <summary>
    /// Built from the server's byte in OnReciveMatchingResult, with EXCEPTION passed as the
    /// fallback value; a value that is not listed here reaches the default branch and shows the
    /// generic matching error alert.
    /// </summary>
    public enum MatchingResult
    {
        CLEAR = 0,
        WAIT = 1,
        NOT_TOURNAMENT_JOIN = 2,
        NOT_TOURNAMENT_TIME = 3,
        NO_EXIST_FAM = 4,
        NO_EXIST_COUPLE = 5,
        EXCEPTION = -1,
    }

    /// <summary>
    /// Button index in btnRankTabs is cast straight to this enum, so tab button 0 is t and tab
    /// button 1 is m; in SetInteraction, m requests rank page 0 and t requests page 1.
    /// </summary>
    public enum RANK_TAB
    {
        t = 0,
        m = 1,
    }

    enum RoundLimit
    {
        ROUND16 = 16,
        ROUND8 = 8,
        ROUND4 = 4,
        ROUND2 = 2,
        ROUND1 = 1,
    }

    public delegate void OnBanishCallback(long pSeq);
    public delegate void OnDetailCallback(long[] pSeq);
    public delegate void OnObserverCallback(int pRoomNum);


    public PVPUINetController pvpNet;
    /// <summary>
    /// Entry count at which bExistRound16 turns on. With 50 or more entries the last LIMIT slot in
    /// UpdateGrid becomes 16 instead of 8, and a REST_TIME countdown in a ROUND-type round labels
    /// round tmInfo.round - 1 instead of 3.
    /// </summary>
    static readonly int EXIST_ROUND_16_COUNT = 50;
    /// <summary>
    /// Threshold that OnUserTournamentStart compares with enterMaxCnt, the rank's max_cnt. Below 20
    /// the host only gets an alert and no start request is sent.
    /// </summary>
    static readonly int MIN_ENTER_COUNT = 20;
    /// <summary>
    /// True while a DoReqCommand loop is running. The join, matching, observer and banish result
    /// callbacks clear it, as does OnLeave, and the loop exits at its next three-second wake.
    /// </summary>
    bool bReqDuringCommand = false;
    /// <summary>
    /// Set just before a matching join is sent. For team types that are not single, WaitForMatching
    /// waits on it until the matching popup's complete callback clears it.
    /// </summary>
    bool bWaitMatching = false;
    /// <summary>
    /// The targets of the last grid observer or banish click, which DoReqCommand reads on every
    /// pass; doReqRoomNum is also used to hide that room's observer button when the room is gone.
    /// </summary>
    long doReqUserSeq = 0;
    int doReqRoomNum = 0;

    public UIBaseState pageTournamentLobby;

    public Text[] txtTimes;
    public Text[] txtRegisterCnts;
    public Text[] txtModes;
    public Text[] txtGradeOnOffs;
    public Text[] txtBuffs;
    public Text txtEnter;
    public Text txtTip;
    public Text txtNotRank;
    public Text txtGmType;
    public Text txtMyMax;
    public Text txtMyResult;
    public Text txtHostLvl;
    public Text txtHostNick;
    public Text txtUerTmNo;
    public Text txtUserTmName;
    public Sprite[] sprRemainTimes;
    public Image[] imgSliderTimes;
    public Image imgHostGrade;

    public Button[] btnRankTabs;
    public Button btnGuide;
    public Button btnRefresh;
    public Button btnEnter;
    public Button btnCancel;
    public Button btnInvite;
    public Button btnHostInfo;
    public Slider[] sliderTimes;

    public GameObject[] objPanels;
    public GameObject objRankTabPanel;
    public GameObject objNotRank;
    public GameObject objGridRect;

    public ExtendScrollTournamentRanking grid;
    public Gradation gradationHostNick;
    public AvatarThumb hostAvatarThumb;

    /// <summary>
    /// The current tournament snapshot, replaced on every successful refresh. tmParam is always
    /// rebuilt from tmInfo so that roundState, roundType and teamType match the info they came
    /// from.
    /// </summary>
    NetData.TournamentInfo tmInfo = null;
    NetData.TournamentRank tmRank = null;
    TournamentHelper.TournamentParam tmParam = null;

    /// <summary>
    /// Chosen in UpdateBtnEnter and read by the enter and cancel button handlers to decide what a
    /// press does.
    /// </summary>
    EnterState nowEnterState = EnterState.HIDE;
    /// <summary>
    /// Starts true, so RefreshPage and the REFRESH_TOURNAMENT handler do nothing until the first
    /// UpdateData gets through. It is set again while any refresh, registration or start request is
    /// in flight, and by OnBack and OnLeave.
    /// </summary>
    bool bRefreshWaiting = true;
    bool bGmTournament = false;
    bool bExistRound16 = false;
    /// <summary>
    /// Registration type taken from DynamicEnvironment when the page is entered; it picks the
    /// visible panel and the per-panel texts and slider.
    /// </summary>
    int nowRegistIdx = 0;
    RANK_TAB nowRankTab = RANK_TAB.t;
    /// <summary>
    /// Tells grid.Init where to start: item 0 when true, or the end of the loaded list when false,
    /// which is used when paging backward.
    /// </summary>
    bool bShowFirstItem = false;
    /// <summary>
    /// True when the last rank response held no rows. UpdateGrid then leaves the grid as it is, and
    /// OnRequest stops asking for later pages.
    /// </summary>
    bool bLastPage = false;
    /// <summary>
    /// The page number last shown in the grid. It is kept when a response comes back empty, so
    /// paging backward starts from the last page that had rows.
    /// </summary>
    int nowPage = 1;
    bool bHost = false;
    /// <summary>
    /// Zero for GM tournaments, which turns off the full-entry check in UpdateBtnEnter and always
    /// fails the MIN_ENTER_COUNT check.
    /// </summary>
    int enterMaxCnt = 0;

    /// <summary>
    /// Stops OnLeave from running twice, since deactivating the gameObject inside OnLeave fires
    /// OnDisable, which calls OnLeave again. OnEnter resets it.
    /// </summary>
    bool isCallOnLeave = false;

    /// <summary>
    /// Shows the page, wires the buttons and, after a short delay, loads data from NetManager's
    /// cache. It also subscribes to tournament refresh and invite events until OnLeave removes
    /// them.
    /// </summary>
    public override void OnEnter()
    {
        bGmTournament = DynamicEnvironment.IsGmTournament;

        gameObject.SetActive(true);
        SetInteraction();

        nowRegistIdx = (int)DynamicEnvironment.ToGamePageRegistType;
        // Unity's Invoke finds the method by its name string, so renaming the parameterless
        // UpdateData breaks this call without a compile error.
        Invoke("UpdateData", 0.1f);

        // Refreshes only while the page is active, the info has a host, and the local user's
        // nickname differs from the host's; a host never refreshes from this event.
        CustomEventManager.AddEventListener(CustomEvt.REFRESH_TOURNAMENT, delegate (object[] args)
        {
            if (gameObject != null && gameObject.activeSelf &&
                tmInfo != null && tmInfo.host_user != null && !tmInfo.host_user.nickname.Equals(NetManager.user.nickname))
            {
                RefreshPage();
            }
        });

        // arg[0] is unboxed with a (long) cast, so the event must carry a boxed long user seq; any
        // other boxed type throws an InvalidCastException.
        CustomEventManager.AddEventListener(CustomEvt.REQ_ROOM_INVITE, delegate (object[] arg)
        {
            if (gameObject != null && gameObject.activeSelf)
                this.pvpNet.RequestTournInvitePeer(DynamicEnvironment.UserTournamentId, (long)arg[0]);
        });

        isCallOnLeave = false;
    }

    /// <summary>
    /// Called directly and also from OnDisable. The isCallOnLeave guard makes the nested call
    /// caused by gameObject.SetActive(false) at the end return immediately.
    /// </summary>
    public override void OnLeave()
    {
        if (isCallOnLeave)
            return;

        isCallOnLeave = true;

        CustomEventManager.RemoveKey(CustomEvt.REFRESH_TOURNAMENT);
        CustomEventManager.RemoveKey(CustomEvt.REQ_ROOM_INVITE);

        if (coroutineDoReqCommand != null)
            StopCoroutine(coroutineDoReqCommand);
        if (coroutineCalcRemainTime != null)
            StopCoroutine(coroutineCalcRemainTime);

        // Resetting bRefreshWaiting to true means any RefreshPage call that arrives from a late
        // callback returns at once until UpdateData runs again.
        bReqDuringCommand = false;
        bRefreshWaiting = true;
        bWaitMatching = false;
        SingletonWithMono<PopupManager>.Instance.ClosePopup();
        // The HIDE state turns btnEnter off, so it is turned back on here for the next entry.
        this.btnEnter.gameObject.SetActive(true);
        objGridRect.SetActive(false);
        objNotRank.SetActive(false);
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Disabling the object for any reason goes through OnLeave, so coroutines and event listeners
    /// never outlive the visible page.
    /// </summary>
    protected override void OnDisable()
    {
        base.OnDisable();
        OnLeave();
    }

    /// <summary>
    /// Each button's listeners are removed before a new one is added, so calling this on every
    /// OnEnter never stacks duplicate handlers.
    /// </summary>
    void SetInteraction()
    {
        btnGuide.onClick.RemoveAllListeners();
        btnGuide.onClick.AddListener(delegate ()
        {
            PopMainGuide popup = SingletonWithMono<PopupManager>.Instance.OpenPopup<PopMainGuide>();
            popup.ChangeGuideType(TheGuide.GUIDETYPE.TOURNAMENT);
        });

        this.btnEnter.onClick.RemoveAllListeners();
        this.btnEnter.onClick.AddListener(delegate ()
        {
            // Only the four clickable states act. Other states fall through and do nothing, which
            // matches the button being non-interactable for them.
            switch (nowEnterState)
            {
                case EnterState.NONE_ON:
                    OnTournamentRegist();
                    break;
                case EnterState.ENTER_ON:
                    OnTournamentJoin();
                    break;
                case EnterState.REWARD_ON:
                    OnTournamentReward();
                    break;
                case EnterState.HOST_ON:
                    OnUserTournamentStart();
                    break;
            }
        });

        this.btnRefresh.onClick.RemoveAllListeners();
        this.btnRefresh.onClick.AddListener(delegate ()
        {
            // The refresh button only toggles the rank tab panel; the actual rank request happens
            // when a tab is picked.
            objRankTabPanel.SetActive(!objRankTabPanel.activeInHierarchy);
        });

        for (int i = 0; i < this.btnRankTabs.Length; i++)
        {
            // Copies the loop index so each closure keeps its own tab value instead of sharing the
            // final value of i.
            int captured = i;
            btnRankTabs[i].onClick.RemoveAllListeners();
            btnRankTabs[i].onClick.AddListener(delegate ()
            {
                RANK_TAB tab = (RANK_TAB)captured;
                // Tab m requests page 0 and tab t requests page 1. UpdateReqTmRankList treats page
                // 0 specially and looks for the local user's own entry in it.
                ReqTmRankList((tab == RANK_TAB.m) ? 0 : 1, tab);
                objRankTabPanel.SetActive(false);
                bShowFirstItem = true;
            });
        }
    }

    /// <summary>
    /// Wired only for user tournaments, and again on every UpdateData so the handlers read the
    /// latest nowEnterState and tmInfo.
    /// </summary>
    void SetUserInteraction()
    {
        btnCancel.onClick.RemoveAllListeners();
        btnCancel.onClick.AddListener(delegate ()
        {
            // In HIDE the user leaves at once (the server is still told if enter_yn is y), entered
            // states ask for confirmation first, and not-entered states just go back. REWARD and
            // HOST states do nothing here.
            switch (nowEnterState)
            {
                case EnterState.HIDE:
                    OnUserTournamentLeave();
                    break;
                case EnterState.ENTER_ON:
                case EnterState.ENTER_OFF:
                    OnUserTournamentLeaveMsg();
                    break;
                case EnterState.NONE_ON:
                case EnterState.NONE_OFF:
                case EnterState.NONE_OFF_MAX:
                case EnterState.NONE_OFF_EVENT:
                    OnBack();
                    break;
            }
        });

        this.btnInvite.onClick.RemoveAllListeners();
        this.btnInvite.onClick.AddListener(delegate ()
        {
            // Only the host opens the recommend list, starting on tab 1; for other users the
            // button does nothing even if shown.
            if (bHost)
                OnUserTournamentRecommendList(1);
        });

        btnHostInfo.onClick.RemoveAllListeners();
        btnHostInfo.onClick.AddListener(delegate ()
        {
            // The host is looked up by nickname through FriendsSearchByNick instead of by seq.
            OnDetail(tmInfo.host_user.nickname);
        });
    }

    /// <summary>
    /// Parameterless overload used by Invoke, RefreshPage and the success path of a refresh; it
    /// reads the snapshot that NetManager cached from the last tournament request.
    /// </summary>
    void UpdateData()
    {
        if (DynamicEnvironment.IsWorldServer)
        {
            BaseMain<MainTournament>.Instance.UpdateBackText(NetTable.GetUITxt("MAIN_PAGE_WORD_TOURNAMENT"));
        }

        UpdateData(NetManager.TournamentInfo, NetManager.TournamentRank);
    }

    /// <summary>
    /// Main rebuild path. It stores the snapshot, derives tmParam, bHost and enterMaxCnt, then
    /// redraws panels, texts, buttons and the grid, and restarts the countdown.
    /// </summary>
    void UpdateData(NetData.TournamentInfo pTmInfo, NetData.TournamentRank pTmRank)
    {
        // A round start or end of DateTime.MinValue is taken as "no running round": the page shows
        // the end message and goes back without touching the stored snapshot.
        if (DateTime.MinValue.Equals(pTmInfo.round_start_dt) ||
            DateTime.MinValue.Equals(pTmInfo.round_end_dt))
        {
            ShowTournamentEnd();
            return;
        }

        // These fields must be set before the Update* calls below, since every one of them reads
        // tmInfo, tmRank, tmParam, bHost or enterMaxCnt.
        tmInfo = pTmInfo;
        tmRank = pTmRank;

        tmParam = new TournamentHelper.TournamentParam(pTmInfo);
        bHost = (!bGmTournament && pTmInfo.is_host.Equals("y"));
        // GM tournaments get 0 here, so the full-entry check and the user entry/max text never
        // apply to them.
        enterMaxCnt = (bGmTournament ? 0 : tmRank.max_cnt);

        // Reopens the refresh gate that RefreshPage, registration or force start closed.
        bRefreshWaiting = false;
        UpdatePanelActive();
        UpdateTournamentTexts();
        UpdateBtns();

        if (!bGmTournament)
        {
            SetUserInteraction();
            UpdateHostInfo();
        }

        nowRankTab = RANK_TAB.t;
        nowPage = pTmRank.page;
        bShowFirstItem = true;
        // A response with no ranking rows counts as the last page and makes the grid show its
        // empty view.
        bLastPage = (pTmRank.ranking.Count == 0);
        UpdateGrid(bLastPage);

        // Any running countdown is stopped first, so only one CalcRemainTime writes to the timer
        // text and slider.
        if (coroutineCalcRemainTime != null)
            StopCoroutine(coroutineCalcRemainTime);
        coroutineCalcRemainTime = StartCoroutine(CalcRemainTime());
    }

    /// <summary>
    /// Fills the host avatar, grade icon, nickname and level from tmInfo.host_user, which must be
    /// non-null here.
    /// </summary>
    void UpdateHostInfo()
    {
        NetData.HostUser tmHost = null;

        tmHost = tmInfo.host_user;
        hostAvatarThumb.SetData(tmHost.sex, tmHost.w, tmHost.f, tmHost.photo, false);
        imgHostGrade.sprite = ResourceManager.LoadSpriteICO(UIHelper.GetIconPath(UIHelper.ICO.dancergrade, tmHost.grade.ToString()));
        txtHostNick.text = tmHost.nickname;
        txtHostLvl.text = string.Format(NetTable.GetUITxt("common_level"), tmHost.lvl);

    }

    /// <summary>
    /// Exactly one panel is active, the one at nowRegistIdx; an index outside the array leaves
    /// every panel hidden.
    /// </summary>
    void UpdatePanelActive()
    {
        for (int i = 0; i < objPanels.Length; i++)
        {
            objPanels[i].SetActive(i == nowRegistIdx);
        }

        objRankTabPanel.SetActive(false);
    }

    /// <summary>
    /// Updates cancel and invite visibility, then works out the enter button state.
    /// </summary>
    void UpdateBtns()
    {
        // Cancel shows only in user tournaments, for non-hosts with no unclaimed reward, and not
        // while results are being calculated.
        btnCancel.gameObject.SetActive(!bGmTournament && !bHost && !tmInfo.exist_reward.Equals("y") && tmParam.roundState != TournamentHelper.RoundState.CALCULATE);
        // Invite shows only for the host of a user tournament while registration is OPEN.
        btnInvite.gameObject.SetActive(!bGmTournament && bHost && tmParam.roundState == TournamentHelper.RoundState.OPEN);
        UpdateBtnEnter();
    }

    /// <summary>
    /// Chooses nowEnterState from the round state and the user's entry flags, then sets the button
    /// label, the tip text and whether the button can be clicked.
    /// </summary>
    void UpdateBtnEnter()
    {
        // enter_yn y means the user is entered; anything else counts as not entered.
        bool bEnterYn = tmInfo.enter_yn.Equals("y");
        // A drop_round of 0 counts as still in the running; any other value sends entered users of
        // non-point tournaments to REWARD_OFF.
        bool bAccessGdOk = tmRank.drop_round == 0;
        // A null or empty allow_yn counts as allowed; only the value n blocks entry.
        bool bNotAllowYn = !string.IsNullOrEmpty(tmInfo.allow_yn) ? tmInfo.allow_yn.Equals("n") : false;
        // With a max of 32 and entry_cnt 32, this is true and gives NONE_OFF_MAX; an enterMaxCnt
        // of 0 is never full.
        bool bIsEnterFull = enterMaxCnt > 0 && tmRank.entry_cnt >= enterMaxCnt;

        // The not-entered state in order of priority: blocked by allow_yn, then full, then open to
        // register.
        EnterState noneState = (bNotAllowYn ? EnterState.NONE_OFF_EVENT : (bIsEnterFull ? EnterState.NONE_OFF_MAX : EnterState.NONE_ON));

        switch (tmParam.roundState)
        {
            // OPEN: the host gets HOST_ON (start button), an entered user waits in ENTER_OFF, and
            // anyone else gets the not-entered state.
            case TournamentHelper.RoundState.OPEN:
                if (bHost)
                    nowEnterState = EnterState.HOST_ON;
                else if (bEnterYn)
                    nowEnterState = EnterState.ENTER_OFF;
                else
                    nowEnterState = noneState;
                break;
            // ROUND_START: entered users join (ENTER_ON), except in non-point tournaments once
            // dropped. Non-entered users can still register only in a ROUND-type round; in later
            // rounds they get NONE_OFF.
            case TournamentHelper.RoundState.ROUND_START:
                if (bEnterYn)
                    nowEnterState = (!tmParam.IsPointType && !bAccessGdOk ? EnterState.REWARD_OFF : EnterState.ENTER_ON);
                else if (tmParam.roundType == TournamentHelper.RoundType.ROUND)
                    nowEnterState = noneState;
                else
                    nowEnterState = EnterState.NONE_OFF;
                break;
            // CALCULATE or REST_TIME: entered users see REWARD_OFF in point tournaments, when
            // dropped, or in ROUND2; otherwise they wait in ENTER_OFF.
            case TournamentHelper.RoundState.CALCULATE:
            case TournamentHelper.RoundState.REST_TIME:
                if (!bEnterYn)
                    nowEnterState = EnterState.NONE_OFF;
                else
                    nowEnterState = (tmParam.IsPointType || !bAccessGdOk || tmParam.roundType == TournamentHelper.RoundType.ROUND2 ? EnterState.REWARD_OFF : EnterState.ENTER_OFF);
                break;
            // TOURNAMENT_COMPLETE: an unclaimed reward gives REWARD_ON. Otherwise GM tournaments
            // show a disabled reward button and user tournaments hide the button. Any round state
            // not listed keeps the previous nowEnterState.
            case TournamentHelper.RoundState.TOURNAMENT_COMPLETE:
                nowEnterState = (tmInfo.exist_reward.Equals("y") ?
                                    EnterState.REWARD_ON :
                                    (bGmTournament ? EnterState.REWARD_OFF : EnterState.HIDE));
                break;
        }

        // Each state sets the label and tip from UI text keys. Only the texts change here; colour
        // and interactivity are set below for all states.
        switch (nowEnterState)
        {
            // HIDE turns the button off and leaves txtEnter as it was; OnLeave turns the button
            // back on.
            case EnterState.HIDE:
                btnEnter.gameObject.SetActive(false);
                txtTip.text = NetTable.GetUITxt("user_tournament_information_77"); break;
            case EnterState.NONE_OFF:
                txtEnter.text = NetTable.GetUITxt("gm_tournament_information_button_00");
                txtTip.text = NetTable.GetUITxt("gm_tournament_information_button_00_05");
                break;
            case EnterState.NONE_OFF_EVENT:
                txtEnter.text = NetTable.GetUITxt("gm_tournament_information_button_00");
                txtTip.text = NetTable.GetUITxt("gm_tournament_information_23");
                break;
            case EnterState.NONE_OFF_MAX:
                txtEnter.text = NetTable.GetUITxt("gm_tournament_information_button_00");
                txtTip.text = NetTable.GetUITxt("user_tournament_information_69");
                break;
            case EnterState.NONE_ON:
                txtEnter.text = NetTable.GetUITxt("gm_tournament_information_button_00");
                txtTip.text = NetTable.GetUITxt("gm_tournament_information_button_00_04");
                break;
            case EnterState.ENTER_OFF:
                txtEnter.text = NetTable.GetUITxt("gm_tournament_information_button_01");
                txtTip.text = (!bGmTournament ? NetTable.GetUITxt("user_tournament_information_72") : NetTable.GetUITxt("gm_tournament_information_button_01_02"));
                break;
            case EnterState.ENTER_ON:
                txtEnter.text = NetTable.GetUITxt("gm_tournament_information_button_01");
                txtTip.text = NetTable.GetUITxt("gm_tournament_information_button_01_03");
                break;
            case EnterState.REWARD_OFF:
            case EnterState.REWARD_ON:
                txtEnter.text = NetTable.GetUITxt("gm_tournament_information_button_02");
                txtTip.text = NetTable.GetUITxt("gm_tournament_information_button_01_04");
                break;
            case EnterState.HOST_ON:
                txtEnter.text = NetTable.GetUITxt("user_tournament_information_64");
                txtTip.text = NetTable.GetUITxt("user_tournament_information_65");
                break;
        }

        // True for NONE_ON, ENTER_ON, REWARD_ON and HOST_ON, the enum values 6 to 9.
        bool bIsEnterOn = nowEnterState >= EnterState.NONE_ON;

        txtEnter.color = (bIsEnterOn ? Color.white : Color.gray);
        btnEnter.interactable = bIsEnterOn;
    }

    /// <summary>
    /// Writes the mode, grade and buff lines into the active panel, then either the GM round type
    /// or the user tournament number and name.
    /// </summary>
    void UpdateTournamentTexts()
    {
        txtModes[nowRegistIdx].text = string.Format(NetTable.GetUITxt("gm_tournament_information_03"), TournamentHelper.GetModeToString(tmInfo.mode), TournamentHelper.GetTeamToString(tmParam.teamType));
        // apply_grade n picks key suffix 01, and any other value picks 00; {0:D2} pads the number
        // to two digits.
        txtGradeOnOffs[nowRegistIdx].text = string.Format(NetTable.GetUITxt("gm_tournament_information_04"), NetTable.GetUITxt(string.Format("gm_tournament_information_04_{0:D2}", (tmInfo.apply_grade.Equals("n") ? 1 : 0))));
        txtBuffs[nowRegistIdx].text = string.Format(NetTable.GetUITxt("gm_tournament_information_05"), tmInfo.buff_per);

        if (bGmTournament)
        {
            // Point tournaments get a fixed label; others get a label built from the current
            // round.
            txtGmType.text = (tmParam.IsPointType ? NetTable.GetUITxt("gm_tournament_information_00") : string.Format(NetTable.GetUITxt("gm_tournament_information_01"), TournamentHelper.GetRoundToString(tmInfo.round)));
        }
        else
        {
            txtUerTmNo.text = string.Format(NetTable.GetUITxt("user_tournament_information_56"), tmInfo.utourn_id);
            txtUserTmName.text = tmInfo.utourn_name;
        }
    }

    /// <summary>
    /// pFailRank comes from UpdateGrid as the rank limit of the previous round; the local banish
    /// path passes 0.
    /// </summary>
    void UpdateTournamentRefreshTexts(int pFailRank)
    {
        if (bGmTournament)
        {
            // Single team types use the _02 count key and all other team types use _24.
            string strUITKey = !tmParam.IsSingleTeamType ? "gm_tournament_information_24" : "gm_tournament_information_02";
            txtRegisterCnts[nowRegistIdx].text = string.Format(NetTable.GetUITxt(strUITKey), tmRank.entry_cnt);

            if (tmParam.IsPointType)
            {
                txtMyMax.text = string.Format(NetTable.GetUITxt("gm_tournament_information_08"), tmRank.my_rank);
                txtMyResult.text = string.Format(NetTable.GetUITxt("gm_tournament_information_09"), tmRank.p_my_score);
            }
            else
            {
                txtMyMax.text = string.Format(NetTable.GetUITxt("gm_tournament_information_10"), tmRank.s_my_score);
                // A result message is shown only when drop_round is at least 0 and registration is
                // no longer OPEN; otherwise the result reads "-".
                string result = (tmRank.drop_round >= 0 && tmParam.roundState != TournamentHelper.RoundState.OPEN ?
                                                    GetScoreResultMsg(pFailRank) : "-");
                txtMyResult.text = string.Format(NetTable.GetUITxt("gm_tournament_information_11"), result);
            }
        }
        else
        {
            // User tournaments show entry_cnt together with enterMaxCnt.
            txtRegisterCnts[nowRegistIdx].text = string.Format(NetTable.GetUITxt("user_tournament_information_62"), tmRank.entry_cnt, enterMaxCnt);
        }
    }

    /// <summary>
    /// Picks a result text key. A user who has dropped gets the key for the round they dropped in.
    /// Otherwise the key follows the current round, and during play a rank within pFailRank picks
    /// the other key. Example: ROUND8 in progress with pFailRank 4 gives _11_14 for my_rank 3 and
    /// _11_13 for my_rank 5.
    /// </summary>
    string GetScoreResultMsg(int pFailRank)
    {
        string strResult = string.Empty;
        // Depends on the declared order of RoundState: every state up to and including CALCULATE
        // counts as during the round.
        bool bIsDuring = (tmParam.roundState <= TournamentHelper.RoundState.CALCULATE);

        // drop_round is cast straight to RoundType, so its number must match that enum's values.
        if (tmRank.drop_round != 0)
        {
            switch ((TournamentHelper.RoundType)tmRank.drop_round)
            {
                case TournamentHelper.RoundType.ROUND:
                    strResult = "gm_tournament_information_11_00";
                    break;
                case TournamentHelper.RoundType.ROUND16:
                    strResult = "gm_tournament_information_11_08";
                    break;
                case TournamentHelper.RoundType.ROUND8:
                    strResult = "gm_tournament_information_11_12";
                    break;
                case TournamentHelper.RoundType.ROUND4:
                    strResult = "gm_tournament_information_11_16";
                    break;
                case TournamentHelper.RoundType.ROUND2:
                    strResult = "gm_tournament_information_11_20";
                    break;
            }
        }
        else
        {
            // After a round is over (bIsDuring false), each round type has a single fixed key,
            // whatever the rank.
            switch (tmParam.roundType)
            {
                case TournamentHelper.RoundType.ROUND:
                    strResult = (bIsDuring ? (tmRank.my_rank <= pFailRank ? "gm_tournament_information_11_02" : "gm_tournament_information_11_01") : "gm_tournament_information_11_03");
                    break;
                case TournamentHelper.RoundType.ROUND16:
                    strResult = (bIsDuring ? (tmRank.my_rank <= pFailRank ? "gm_tournament_information_11_10" : "gm_tournament_information_11_09") : "gm_tournament_information_11_11");
                    break;
                case TournamentHelper.RoundType.ROUND8:
                    strResult = (bIsDuring ? (tmRank.my_rank <= pFailRank ? "gm_tournament_information_11_14" : "gm_tournament_information_11_13") : "gm_tournament_information_11_15");
                    break;
                case TournamentHelper.RoundType.ROUND4:
                    strResult = (bIsDuring ? (tmRank.my_rank <= pFailRank ? "gm_tournament_information_11_18" : "gm_tournament_information_11_17") : "gm_tournament_information_11_19");
                    break;
                case TournamentHelper.RoundType.ROUND2:
                    // ROUND2 ignores pFailRank and the round state: rank 2 gets _11_20, every
                    // other rank gets _11_21.
                    strResult = (tmRank.my_rank != 2 ? "gm_tournament_information_11_21" : "gm_tournament_information_11_20");
                    break;
            }
        }

        return NetTable.GetUITxt(strResult);
    }

    /// <summary>
    /// Handles kept so the resend loop and the countdown can be stopped by OnLeave, OnBack and the
    /// refresh paths.
    /// </summary>
    Coroutine coroutineDoReqCommand = null;
    Coroutine coroutineCalcRemainTime = null;
    /// <summary>
    /// Countdown coroutine. It picks text keys and the slider sprite from roundState, updates the
    /// timer every 0.1 s until server time reaches round_end_dt, then acts on the state that ended.
    /// </summary>
    IEnumerator CalcRemainTime()
    {
        // uiKey[1] is the hours/minutes format, used only while more than one hour is left and
        // only by states that set it.
        string[] uiKey = new string[2];
        string strRound = string.Empty;

        switch (tmParam.roundState)
        {
            case TournamentHelper.RoundState.OPEN:
                uiKey[0] = "gm_tournament_information_06_00";
                imgSliderTimes[nowRegistIdx].sprite = sprRemainTimes[0];
                break;
            case TournamentHelper.RoundState.ROUND_START:
                uiKey[0] = "gm_tournament_information_06_02";
                uiKey[1] = "gm_tournament_information_06_01";
                imgSliderTimes[nowRegistIdx].sprite = sprRemainTimes[1];
                break;
            case TournamentHelper.RoundState.CALCULATE:
                uiKey[0] = (!tmParam.IsPointType ? "gm_tournament_information_06_07" : "gm_tournament_information_06_03");
                imgSliderTimes[nowRegistIdx].sprite = sprRemainTimes[2];
                break;
            case TournamentHelper.RoundState.TOURNAMENT_COMPLETE:
                uiKey[0] = "gm_tournament_information_06_04";
                uiKey[1] = "gm_tournament_information_06_06";
                imgSliderTimes[nowRegistIdx].sprite = sprRemainTimes[0];
                break;
            case TournamentHelper.RoundState.REST_TIME:
                uiKey[0] = "gm_tournament_information_06_05";
                // The round label for REST_TIME: a ROUND-type round without round 16 uses 3,
                // otherwise tmInfo.round - 1 (round 4 gives 3).
                int round = ((tmParam.roundType == TournamentHelper.RoundType.ROUND && !bExistRound16) ? 3 : tmInfo.round - 1);
                strRound = TournamentHelper.GetRoundToString(round);
                imgSliderTimes[nowRegistIdx].sprite = sprRemainTimes[0];
                break;
            default:
                break;
        }

        // The text and slider are taken once at the start, so the loop keeps writing to the same
        // panel for its whole run.
        Text txt = txtTimes[nowRegistIdx];
        Slider slider = sliderTimes[nowRegistIdx];

        // Full round length, used as the divisor that turns the time left into a slider fraction.
        TimeSpan totalRound = tmInfo.round_end_dt - tmInfo.round_start_dt;

        while (NetManager.ServerTime < tmInfo.round_end_dt)
        {
            TimeSpan diff = tmInfo.round_end_dt.Subtract(NetManager.ServerTime);
            // With more than one hour left and a second key, hours and minutes are shown (1h30m
            // left gives 1 and 30). Otherwise minutes and seconds are shown, with the round label
            // first when strRound is set.
            txt.text = ((diff.TotalHours > 1 && uiKey[1] != null) ?
                                    string.Format(NetTable.GetUITxt(uiKey[1]), diff.Hours, diff.Minutes) :
                                    (!string.IsNullOrEmpty(strRound) ?
                                            string.Format(NetTable.GetUITxt(uiKey[0]), strRound, diff.Minutes, diff.Seconds) :
                                            string.Format(NetTable.GetUITxt(uiKey[0]), diff.Minutes, diff.Seconds)
                                    )
                               );

            // The slider shows the fraction of the round left; 30 minutes left of a 60-minute
            // round gives 0.5.
            slider.value = (float)(diff.TotalSeconds / totalRound.TotalSeconds);
            yield return new WaitForSeconds(0.1f);
        }

        // Runs once server time reaches the round end. Each state either refreshes, leaves, or
        // asks for confirmation first.
        switch (tmParam.roundState)
        {
            case TournamentHelper.RoundState.OPEN:
                // When registration closes, an open invite popup is closed with a notice before
                // the refresh.
                if (SingletonWithMono<PopupManager>.Instance.IsCurrentOpend<PopInviteFriends>())
                {
                    SingletonWithMono<PopupManager>.Instance.ClosePopup();
                    UISceneController.Instance.AlertBox(AlertBox.AlertParam.alertParam_confirm_700_400.SetContentsByUIKey("user_tournament_information_82"));
                }
                RefreshPage();
                break;
            // When the round closes, an open matching popup is closed with a notice before the
            // refresh.
            case TournamentHelper.RoundState.ROUND_START:
                if (SingletonWithMono<PopupManager>.Instance.IsCurrentOpend<PopTournamentMatching>())
                {
                    SingletonWithMono<PopupManager>.Instance.ClosePopup();
                    UISceneController.Instance.AlertBox(AlertBox.AlertParam.alertParam_confirm_700_400.SetContentsByUIKey("gm_tournament_information_16_00"));
                }
                RefreshPage();
                break;
            case TournamentHelper.RoundState.TOURNAMENT_COMPLETE:
                ShowTournamentEnd();
                break;
            // The refresh waits until the user confirms the calculation notice.
            case TournamentHelper.RoundState.CALCULATE:
                UISceneController.Instance.AlertBox(AlertBox.AlertParam.alertParam_confirm_700_400.SetContentsByUIKey("gm_tournament_information_19"), delegate (AlertBox.UserSelect pSelect)
                {
                    RefreshPage();
                });
                break;
            default:
                RefreshPage();
                break;
        }
    }

    /// <summary>
    /// Marks the user as not entered when info exists, since OnPrevLeave reads enter_yn to pick the
    /// page to return to, then leaves with the end message.
    /// </summary>
    void ShowTournamentEnd()
    {
        if (tmInfo != null)
            tmInfo.enter_yn = "n";
        OnBack(NetTable.GetUITxt("gm_tournament_information_21"));
    }

    /// <summary>
    /// Does nothing while bRefreshWaiting is set. Otherwise it stops the countdown, asks the server
    /// for the tournament again, and rebuilds from NetManager's cache on success. On failure
    /// ShowTmErrCode decides whether the gate reopens.
    /// </summary>
    void RefreshPage(int pPage = 1)
    {
        // This gate stops a second refresh from starting while one is in flight or while the page
        // is leaving.
        if (bRefreshWaiting) return;
        if (coroutineCalcRemainTime != null)
            StopCoroutine(coroutineCalcRemainTime);

        bRefreshWaiting = true;
        UISceneController.Instance.TCPLoader(true);
        NetManager.ReqTournamentEnter(pPage, delegate (ErrorCode pErrCode)
        {
            UISceneController.Instance.TCPLoader(false);
            switch (pErrCode)
            {
                case ErrorCode.ERROR_NONE:
                    UpdateData();
                    break;
                default:
                    ShowTmErrCode(pErrCode);
                    break;
            }
        });
    }

    /// <summary>
    /// Registers the user. The returned snapshot is applied at once after an alert showing the
    /// server's order number.
    /// </summary>
    void OnTournamentRegist()
    {
        // Closing the refresh gate keeps REFRESH_TOURNAMENT events from rebuilding the page while
        // the registration is in flight.
        bRefreshWaiting = true;
        UISceneController.Instance.TCPLoader(true);

        NetManager.ReqJoinTournament((ErrorCode pErrCode, int pOrderNum, NetData.TournamentInfo pTournamentInfo, NetData.TournamentRank pTournamentRank) =>
        {
            switch (pErrCode)
            {
                case ErrorCode.ERROR_NONE:
                    UISceneController.Instance.TCPLoader(false);
                    UISceneController.Instance.AlertBox(AlertBox.AlertParam.alertParam_confirm_700_400.SetContents(string.Format(NetTable.GetUITxt("gm_tournament_information_button_00_00"), pOrderNum)));
                    UpdateData(pTournamentInfo, pTournamentRank);
                    break;
                default:
                    UISceneController.Instance.TCPLoader(false);
                    ShowTmErrCode(pErrCode);
                    break;
            }
        });
    }

    /// <summary>
    /// Single team types join the round directly, other GM team types join through matching, and
    /// user tournaments always use the user tournament join.
    /// </summary>
    void OnTournamentJoin()
    {
        DO_COMMAND status = (tmParam.IsSingleTeamType ? DO_COMMAND.JOIN_GM_TOURN : DO_COMMAND.JOIN_GM_TOURN_MATCH);
        status = (bGmTournament ? status : DO_COMMAND.JOIN_USER_TOURN);

        coroutineDoReqCommand = StartCoroutine(DoReqCommand(status));
    }

    /// <summary>
    /// Requests the tournament reward. On success exist_reward is set to n and the buttons are
    /// worked out again.
    /// </summary>
    void OnTournamentReward()
    {
        // Switching to REWARD_OFF straight away makes further enter presses do nothing until the
        // response arrives.
        nowEnterState = EnterState.REWARD_OFF;
        UISceneController.Instance.TCPLoader(true);

        NetManager.ReqGetTournamentReward((ErrorCode pErrCode) =>
        {
            switch (pErrCode)
            {
                case ErrorCode.ERROR_NONE:
                    UISceneController.Instance.TCPLoader(false);
                    UISceneController.Instance.AlertBox(AlertBox.AlertParam.alertParam_confirm_700_400.SetContentsByUIKey("gm_tournament_information_button_02_00"));
                    // Clearing exist_reward locally makes UpdateBtns move past REWARD_ON and lets
                    // the cancel button show again where other rules allow it.
                    tmInfo.exist_reward = "n";
                    UpdateBtns();
                    break;
                default:
                    UISceneController.Instance.TCPLoader(false);
                    ShowTmErrCode(pErrCode);
                    break;
            }
        });
    }

    /// <summary>
    /// Asks for confirmation and leaves only if the user picks OK.
    /// </summary>
    void OnUserTournamentLeaveMsg()
    {
        UISceneController.Instance.AlertBox(AlertBox.AlertParam.alertParam_selectable_700_400.SetContentsByUIKey("user_tournament_information_92"), delegate (AlertBox.UserSelect pSelect)
        {
            if (pSelect == AlertBox.UserSelect.OK)
                OnUserTournamentLeave();
        });
    }

    /// <summary>
    /// Only an entered user needs a server leave request; a user who is not entered just goes back.
    /// </summary>
    void OnUserTournamentLeave()
    {
        // On a successful leave enter_yn is cleared before OnBack, so OnPrevLeave sends the user
        // to the user tournament list.
        if (tmInfo.enter_yn.Equals("y"))
        {
            UISceneController.Instance.TCPLoader(true);
            NetManager.ReqUserTournamentLeave(tmInfo.utourn_id, delegate (ErrorCode errCode)
            {
                UISceneController.Instance.TCPLoader(false);
                switch (errCode)
                {
                    case ErrorCode.ERROR_NONE:
                        tmInfo.enter_yn = "n";
                        OnBack();
                        break;
                    default:
                        ShowTmErrCode(errCode);
                        break;
                }
            });
        }
        else
        {
            OnBack();
        }
    }

    /// <summary>
    /// The host start. It needs enterMaxCnt of at least MIN_ENTER_COUNT, then a confirmation, and
    /// applies the returned snapshot on success.
    /// </summary>
    void OnUserTournamentStart()
    {
        // With an enterMaxCnt of 16, for example, only the alert shows and no request is sent.
        if (enterMaxCnt < MIN_ENTER_COUNT)
        {
            UISceneController.Instance.AlertBox(AlertBox.AlertParam.alertParam_confirm_700_400.SetContentsByUIKey("user_tournament_information_79"));
        }
        else
        {
            UISceneController.Instance.AlertBox(AlertBox.AlertParam.alertParam_selectable_700_400.SetContentsByUIKey("user_tournament_information_80"), delegate (AlertBox.UserSelect pSelect)
            {
                if (pSelect == AlertBox.UserSelect.OK)
                {
                    // Closes the refresh gate so events cannot rebuild the page while the start
                    // request is in flight.
                    bRefreshWaiting = true;
                    UISceneController.Instance.TCPLoader(true);
                    NetManager.ReqUserTournamentForceStart(tmInfo.utourn_id, delegate (ErrorCode pErrCode, NetData.TournamentInfo pTournamentInfo, NetData.TournamentRank pTournamentRank)
                    {
                        UISceneController.Instance.TCPLoader(false);
                        switch (pErrCode)
                        {
                            case ErrorCode.ERROR_NONE:
                                UpdateData(pTournamentInfo, pTournamentRank);
                                break;
                            default:
                                ShowTmErrCode(pErrCode);
                                break;
                        }
                    });
                }
            });
        }
    }

    /// <summary>
    /// Fetches invite candidates for a tab. An invite popup that is already open is reused, so
    /// switching tabs only replaces its list.
    /// </summary>
    void OnUserTournamentRecommendList(int pTabIdx)
    {
        UISceneController.Instance.TCPLoader(true);
        NetManager.ReqInqueryUserTournamentRecommendList(tmInfo.utourn_id, pTabIdx, delegate (ErrorCode errCode, List<NetData.Friend> recommentList)
        {
            UISceneController.Instance.TCPLoader(false);
            if (errCode == ErrorCode.ERROR_NONE)
            {
                // When the popup is first opened, its tab callback calls this method again with
                // the chosen tab index.
                PopPvpInvite popPvpInvite = SingletonWithMono<PopupManager>.Instance.GetCurrentPopup<PopPvpInvite>();
                if (popPvpInvite == null)
                {
                    popPvpInvite = SingletonWithMono<PopupManager>.Instance.OpenPopup<PopPvpInvite>();
                    popPvpInvite.InitData(OBSERVER_MODE.NOT_ALLOW, false, delegate (uint type)
                    {
                        OnUserTournamentRecommendList((int)type);
                    });
                }

                popPvpInvite.SetCondition(recommentList);
            }
            else ShowTmErrCode(errCode);
        });
    }

    /// <summary>
    /// Resend loop for PVP lobby requests. With a reply 4 s after the start, the request goes out
    /// at 0 s and 3 s, and the loop exits when it wakes at 6 s.
    /// </summary>
    IEnumerator DoReqCommand(DO_COMMAND pStatus)
    {
        bReqDuringCommand = true;
        UISceneController.Instance.UDPLoader(true);

        // The team type, the mode-based efficacy index and the apply_grade flag are stored once,
        // before the first request goes out.
        DynamicEnvironment.SetTournamentInfo((int)tmParam.teamType, CrownHelper.GetTournamentEfficacyIdx((UIHelper.PvpMode)tmInfo.mode), tmInfo.apply_grade.Equals("n"));

        // Only the result callbacks and OnLeave clear this flag; nothing else ends the loop.
        while (bReqDuringCommand == true)
        {
            switch (pStatus)
            {
                case DO_COMMAND.JOIN_USER_TOURN:
                    pvpNet.RequestJoinByUserTournId(tmInfo.utourn_id);
                    break;
                case DO_COMMAND.JOIN_TOURN_OBSERVER:
                    pvpNet.RequestHideObserverJoin(doReqRoomNum, string.Empty);
                    break;
                case DO_COMMAND.BANISH_USER:
                    // With a doReqUserSeq of 0 or less, no banish is sent and the loop keeps
                    // waiting.
                    if (doReqUserSeq > 0)
                        pvpNet.RequestTournBanish(tmInfo.utourn_id, doReqUserSeq);
                    break;
                case DO_COMMAND.JOIN_GM_TOURN:
                    pvpNet.RequestJoinByTournId(tmInfo.tourn_id, (byte)tmInfo.round);
                    break;
                case DO_COMMAND.JOIN_GM_TOURN_MATCH:
                    // bWaitMatching is set before the request so WaitForMatching waits for the
                    // matching popup to finish.
                    bWaitMatching = true;
                    pvpNet.RequestJoinByTournIdMatching(tmInfo.tourn_id, (byte)tmInfo.round);
                    break;
            }

            yield return new WaitForSeconds(3.0f);
        }
    }

    /// <summary>
    /// Confirm alert sized 800x350 with the common confirm and cancel labels, used for all join
    /// results.
    /// </summary>
    AlertBox.AlertParam GetJoinAlertParam(string pContents)
    {
        return new AlertBox.AlertParam(AlertBox.AlertType.CONFIRM, new Vector2(800f, 350f), pContents, 32, "message_btn_confirm", "message_btn_cancel", string.Empty, string.Empty);
    }

    /// <summary>
    /// Result of a join or observer join. It stops the resend loop and hides the loader, then shows
    /// the alert or takes the action for that result.
    /// </summary>
    public void OnReciveJoinRoomResult(PVPLobby_NetHandler.PVPResult pResult)
    {
        bReqDuringCommand = false;
        UISceneController.Instance.UDPLoader(false);

        switch (pResult)
        {
            case PVPLobby_NetHandler.PVPResult.ALREADY_PLAY: UISceneController.Instance.AlertBox(GetJoinAlertParam(NetTable.GetSystemTxt("ERROR_ALREADY_PLAY"))); break;
            // Once the user confirms, the observer button of the room that no longer exists is
            // hidden in the grid.
            case PVPLobby_NetHandler.PVPResult.ALREADY_NOEXIST:
                UISceneController.Instance.AlertBox(GetJoinAlertParam(NetTable.GetUITxt("gm_tournament_information_button_01_07")), delegate (AlertBox.UserSelect pSelect)
                {
                    grid.HideObserverBtn(doReqRoomNum);
                });
                break;
            case PVPLobby_NetHandler.PVPResult.UNCORRECT_PW: UISceneController.Instance.AlertBox(GetJoinAlertParam(NetTable.GetSystemTxt("ERROR_DANCE_JOIN_PASSWORD"))); break;
            case PVPLobby_NetHandler.PVPResult.NO_EXIST_ROOMUSER: UISceneController.Instance.AlertBox(GetJoinAlertParam(NetTable.GetSystemTxt("ERROR_ROOM_NOT_ENTER"))); break;
            // This result is handled silently, with the loop and loader already stopped above.
            case PVPLobby_NetHandler.PVPResult.WHITOUT_PWFOR_WITHPLAY: break;
            case PVPLobby_NetHandler.PVPResult.NEED_VIPPERMISSION: UISceneController.Instance.AlertBox(GetJoinAlertParam(NetTable.GetSystemTxt("ERROR_VIP_ROOM"))); break;
            case PVPLobby_NetHandler.PVPResult.NOT_FRESHMAN: UISceneController.Instance.AlertBox(GetJoinAlertParam(NetTable.GetSystemTxt("ERROR_FRESHMAN"))); break;
            case PVPLobby_NetHandler.PVPResult.NOT_AVAILABLE_OBSERVER: UISceneController.Instance.AlertBox(GetJoinAlertParam(NetTable.GetSystemTxt("NOT_AVAILABLE_OBSERVER"))); break;
            case PVPLobby_NetHandler.PVPResult.OBSERVER_FULL: UISceneController.Instance.AlertBox(GetJoinAlertParam(NetTable.GetSystemTxt("OBSERVER_FULL"))); break;
            case PVPLobby_NetHandler.PVPResult.NOT_OWN_TICKET: UISceneController.Instance.AlertBox(GetJoinAlertParam(NetTable.GetSystemTxt("NOT_OWN_TICKET"))); break;
            case PVPLobby_NetHandler.PVPResult.NOT_COUPLE_WITH_MASTER: UISceneController.Instance.AlertBox(GetJoinAlertParam(NetTable.GetSystemTxt("NOT_COUPLE_WITH_MASTER"))); break;
            case PVPLobby_NetHandler.PVPResult.NOT_ALLOW_SAME_GENDER: UISceneController.Instance.AlertBox(GetJoinAlertParam(NetTable.GetSystemTxt("NOT_ALLOW_SAME_GENDER"))); break;
            case PVPLobby_NetHandler.PVPResult.NOT_ACHIEVE_CONDITION_WP: UISceneController.Instance.AlertBox(GetJoinAlertParam(NetTable.GetSystemTxt("ERROR_GAMEROOM_WEDDING_CREATRFAIL"))); break;
            case PVPLobby_NetHandler.PVPResult.NOT_ACHIEVE_CONDITION_LP: UISceneController.Instance.AlertBox(GetJoinAlertParam(NetTable.GetSystemTxt("ERROR_GAMEROOM_LOVE_CREATRFAIL"))); break;
            case PVPLobby_NetHandler.PVPResult.ALREADY_WP_PLAYED: UISceneController.Instance.AlertBox(GetJoinAlertParam(NetTable.GetSystemTxt("ALREADY_WP_PLAYED"))); break;
            case PVPLobby_NetHandler.PVPResult.MAX_COUPLE_GRADE: UISceneController.Instance.AlertBox(GetJoinAlertParam(NetTable.GetSystemTxt("MAX_COUPLE_GRADE"))); break;
            case PVPLobby_NetHandler.PVPResult.NOT_FAM_USER_CREATE: UISceneController.Instance.AlertBox(GetJoinAlertParam(NetTable.GetSystemTxt("ERROR_FAMBATTLEPARTY_NOT_JOIN_00"))); break;
            case PVPLobby_NetHandler.PVPResult.OTHER_FAM_GAME: UISceneController.Instance.AlertBox(GetJoinAlertParam(NetTable.GetSystemTxt("ERROR_FAMBATTLEPARTY_NOT_JOIN_01"))); break;
            case PVPLobby_NetHandler.PVPResult.NOT_FAM_USER_JOIN: UISceneController.Instance.AlertBox(GetJoinAlertParam(NetTable.GetSystemTxt("ERROR_FAMBATTLEPARTY_NOT_JOIN_02"))); break;
            // Time, entry and round-pass failures refresh the page after the user confirms.
            case PVPLobby_NetHandler.PVPResult.NOT_TOURNAMENT_TIME:
                UISceneController.Instance.AlertBox(GetJoinAlertParam(NetTable.GetUITxt("gm_tournament_information_button_01_05")), delegate (AlertBox.UserSelect pSelect)
                {
                    RefreshPage();
                });
                break;
            case PVPLobby_NetHandler.PVPResult.NOT_TOURNAMENT_JOIN:
                UISceneController.Instance.AlertBox(GetJoinAlertParam(NetTable.GetUITxt("gm_tournament_information_button_01_06")), delegate (AlertBox.UserSelect pSelect)
                {
                    RefreshPage();
                });
                break;
            case PVPLobby_NetHandler.PVPResult.NOT_ROUND_PASS:
                UISceneController.Instance.AlertBox(GetJoinAlertParam(NetTable.GetUITxt("gm_tournament_information_20")), delegate (AlertBox.UserSelect pSelect)
                {
                    RefreshPage();
                });
                break;
            // The lobby is asked to leave the other room before the instability notice is shown.
            case PVPLobby_NetHandler.PVPResult.ALREADY_OTHERJOINROOM:
                pvpNet.RequestHideExitRoom();
                UISceneController.Instance.AlertBox(GetJoinAlertParam(NetTable.GetSystemTxt("UDP_PVP_NET_INSTABILITY")));
                break;
            // A successful join changes to the matching room page, after the matching popup
            // finishes when the team type needs matching.
            case PVPLobby_NetHandler.PVPResult.CLEAR:
                StartCoroutine(WaitForMatching());
                break;
            // The loader is shown again while the observer room data arrives; OnBeginObserverUser
            // hides it.
            case PVPLobby_NetHandler.PVPResult.OBSERVER:
                UISceneController.Instance.UDPLoader(true);
                break;
            // Results with no case show their enum name as the message.
            default:
                UISceneController.Instance.AlertBox(GetJoinAlertParam(pResult.ToString()));
                break;
        }
    }

    /// <summary>
    /// pUserSeq stays -1 until a partner is found; a positive seq tells the open matching popup
    /// that matching succeeded.
    /// </summary>
    public void OnReciveMatchingResult(byte pResult, long pUserSeq = -1)
    {
        bReqDuringCommand = false;
        UISceneController.Instance.UDPLoader(false);

        string errMsgUIKey = string.Empty;

        // Any byte outside MatchingResult becomes EXCEPTION and reaches the default branch.
        switch (Extension.ConvertEnum<MatchingResult>(pResult, MatchingResult.EXCEPTION))
        {
            // The matching popup is opened once and reused for later WAIT or CLEAR replies. Its
            // complete callback lets WaitForMatching continue, and on failure it tells the server
            // to leave matching.
            case MatchingResult.CLEAR:
            case MatchingResult.WAIT:
                PopTournamentMatching popup = SingletonWithMono<PopupManager>.Instance.GetCurrentPopup<PopTournamentMatching>();
                if (popup == null)
                {
                    popup = SingletonWithMono<PopupManager>.Instance.OpenPopup<PopTournamentMatching>();
                    popup.Init(tmParam.teamType);
                    popup.SetCompleteCallback(delegate (bool pIsMatchSuccess)
                    {
                        bWaitMatching = false;
                        if (!pIsMatchSuccess)
                            pvpNet.RequestExitTournMatching(tmInfo.tourn_id, (byte)tmInfo.round);
                    });
                }

                // Only a positive user seq marks matching as complete in the popup.
                if (pUserSeq > 0)
                    popup.OnMatchingSuccess(pUserSeq);
                break;
            case MatchingResult.NOT_TOURNAMENT_JOIN:
                // For entered users the message depends on team type: c gets _01_00, f gets
                // _01_01, and the rest get _01_06. Users who are not entered always get _01_06.
                if (tmInfo.enter_yn.Equals("y"))
                {
                    if (tmParam.teamType == TournamentHelper.TeamType.c)
                        errMsgUIKey = "gm_tournament_information_button_01_00";
                    else if (tmParam.teamType == TournamentHelper.TeamType.f)
                        errMsgUIKey = "gm_tournament_information_button_01_01";
                    else
                        errMsgUIKey = "gm_tournament_information_button_01_06";
                }
                else
                    errMsgUIKey = "gm_tournament_information_button_01_06";
                break;
            case MatchingResult.NOT_TOURNAMENT_TIME:
                errMsgUIKey = "gm_tournament_information_button_01_05";
                break;
            case MatchingResult.NO_EXIST_FAM:
                errMsgUIKey = "gm_tournament_information_button_01_01";
                break;
            case MatchingResult.NO_EXIST_COUPLE:
                errMsgUIKey = "gm_tournament_information_button_01_00";
                break;
            // Unknown results get a fixed message. errMsgUIKey stays empty, so no popup close or
            // refresh follows.
            default:
                UISceneController.Instance.AlertBox(AlertBox.AlertParam.alertParam_confirm_700_400.SetContents("Tournament Matching\n Server Error"));
                break;
        }

        // Key-based errors close any matching popup and refresh the page after the user confirms.
        if (!string.IsNullOrEmpty(errMsgUIKey))
        {
            UISceneController.Instance.AlertBox(AlertBox.AlertParam.alertParam_confirm_700_400.SetContentsByUIKey(errMsgUIKey), delegate (AlertBox.UserSelect pSelect)
            {
                if (SingletonWithMono<PopupManager>.Instance.IsCurrentOpend<PopTournamentMatching>())
                    SingletonWithMono<PopupManager>.Instance.ClosePopup();
                RefreshPage();
            });
        }
    }

    /// <summary>
    /// Single team types change to the matching room page at once. Others first wait frame by frame
    /// until the matching popup's callback clears bWaitMatching.
    /// </summary>
    IEnumerator WaitForMatching()
    {
        if (!tmParam.IsSingleTeamType)
        {
            while (bWaitMatching)
            {
                yield return new WaitForEndOfFrame();
            }
        }

        UISceneController.Instance.ChangePage(UISceneController.Page.MAIN_PAGE_MATCHINGROOM);
    }

    /// <summary>
    /// Builds the stage entry form from the observed room's data and switches to the PVP stage
    /// scene as an observer or player.
    /// </summary>
    public void OnBeginObserverUser(PacketDataRoom pData)
    {
        bReqDuringCommand = false;
        UISceneController.Instance.UDPLoader(false);

        // Results that arrive after the page has closed are dropped, after the loop and loader
        // have been stopped.
        if (gameObject == null || !gameObject.activeSelf)
            return;

        // Invalid seqs, a UDP handler that is not alive, or a failed bundle check each abort
        // without a message, leaving the page as it is.
        bool isValidUser = PVPRoomHelper.IsValidUser(pData.UserSeq);
        bool isValidRoom = PVPRoomHelper.IsValidRoomSeq(pData.Seq);

        if (!isValidUser || !isValidRoom)
            return;

        if (!NetUDPController.Instance.mainHandler.isNetAlive)
            return;

        if (!DynamicEnvironment.CheckBundleMsgRestart())
            return;

        // A fresh NetStageForm is assigned to the shared EnterTo slot, and the fields below fill
        // it before the scene change reads it.
        BaseStageForm<NetStageForm>.EnterTo = new NetStageForm();
        NetStageForm enterTo = BaseStageForm<NetStageForm>.EnterTo;
        enterTo.musicID = pData.music;
        // A room without a stage key uses stage_01_01.
        enterTo.stageKey = (!string.IsNullOrEmpty(pData.stage) ? pData.stage : "stage_01_01");
        // Phase 0 falls back to mode level 22; any other phase is used as it is.
        enterTo.modeLevel = (pData.Phase == 0 ? 22 : pData.Phase);
        enterTo.difficultyLevel = 2;
        enterTo.rankPT = 0;

        // Mode numbers 3 and 33 select BUBBLE control, 10 and 40 select BEATUP, and every other
        // mode selects STANDARD.
        if (pData.Mode == 3 || pData.Mode == 33)
            enterTo.musicStationControlMode = MUSICSTATION_CONTROLL_MODE.BUBBLE;
        else if (pData.Mode == 10 || pData.Mode == 40)
            enterTo.musicStationControlMode = MUSICSTATION_CONTROLL_MODE.BEATUP;
        else
            enterTo.musicStationControlMode = MUSICSTATION_CONTROLL_MODE.STANDARD;

        enterTo.isAutoKeyNote = false;
        enterTo.beatupKey = new byte[6];
        enterTo.isGradeOff = DynamicEnvironment.IsTournamentGradeOff;
        enterTo.isTournamentMode = true;
        enterTo.hasFreepass = (pData.hasFreepass == 1);

        // The listed group modes break without setting stageMode or isClassicRule. Beatup modes
        // and all other modes choose single or team versus from teamMode.
        UIHelper.PvpMode modeType = (UIHelper.PvpMode)pData.Mode;
        switch (modeType)
        {
            case UIHelper.PvpMode.COUPLE:
            case UIHelper.PvpMode.CLUB:
            case UIHelper.PvpMode.BATTLE_PARTY:
            case UIHelper.PvpMode.WEDDING:
            case UIHelper.PvpMode.LOVE_PARTY:
            case UIHelper.PvpMode.FAM_BATTLE_PARTY:
            case UIHelper.PvpMode.COUPLE_BATTLE_PARTY:
                break;
            case UIHelper.PvpMode.BEATUP:
            case UIHelper.PvpMode.TM_BEATUP:
                enterTo.stageMode = (pData.teamMode != PacketDataRoom.TeamMode.TEAM) ? NetStageForm.STAGE_MODE.VERSUS_SINGLE : NetStageForm.STAGE_MODE.VERSUS_TEAM;
                break;
            default:
                enterTo.isClassicRule = (modeType == UIHelper.PvpMode.CLASSIC || modeType == UIHelper.PvpMode.TM_CLASSIC);
                enterTo.stageMode = (pData.teamMode != PacketDataRoom.TeamMode.TEAM) ? NetStageForm.STAGE_MODE.VERSUS_SINGLE : NetStageForm.STAGE_MODE.VERSUS_TEAM;
                break;
        }

        List<BaseRoom.PlayerInfo> list = new List<BaseRoom.PlayerInfo>();
        // Slots whose seq is -1 or lower are empty and skipped. Array index i becomes slot i + 1,
        // so index 0 is slot 1.
        for (int i = 0; i < pData.UserSeq.Length; i++)
        {
            if (pData.UserSeq[i] > -1)
                list.Add(
                    new BaseRoom.PlayerInfo(
                        pData.UserSeq[i],
                        (uint)(i + 1),
                        (BaseRoom.UserState)pData.SlotStatus[i],
                        (BaseRoom.Team)pData.SlotTeamStatus[i],
                        BaseRoom.Chance.NONE,
                        string.Empty)
                    );
        }

        List<NetPlayer> players = new List<NetPlayer>();
        // One endpoint object is shared by every NetPlayer built below.
        IPEndPoint ep = new IPEndPoint(IPAddress.Parse("0.0.0.0"), 0);

        BaseRoom.PlayerInfo playerTmp = null;
        for (int i = 0; i < list.Count; ++i)
        {
            playerTmp = list[i];

            // Only players in the READY or MASTER state join the player list; other slots are left
            // out.
            if (!Extension.ContainEqualss(playerTmp.state, BaseRoom.UserState.READY, BaseRoom.UserState.MASTER))
                continue;

            NET_PLAYER_GROUP group = NET_PLAYER_GROUP.NONE;

            // Club and party modes keep group NONE. Other modes group by slot without teams and by
            // team with teams; slot 3 without teams gives group value 2.
            if (!Extension.ContainEqualss(modeType,
                UIHelper.PvpMode.CLUB, UIHelper.PvpMode.BATTLE_PARTY,
                UIHelper.PvpMode.FAM_BATTLE_PARTY, UIHelper.PvpMode.COUPLE_BATTLE_PARTY))
            {
                group = (pData.teamMode != PacketDataRoom.TeamMode.TEAM) ? (NET_PLAYER_GROUP)(playerTmp.Slot - 1) : (NET_PLAYER_GROUP)(playerTmp.team - 1);
            }

            players.Add(
                    new NetPlayer(
                        playerTmp.Seq,
                        null,
                        ep,
                        (int)playerTmp.Slot,
                        (playerTmp.state == BaseRoom.UserState.MASTER),
                        (int)playerTmp.chanceLevel,
                        group
                        )
                    );
        }

        // The local user is added last with slot -1, after the room's players.
        players.Add(new NetPlayer(NetManager.user.GetSeq(), null, ep, -1, false, NetManager.user.nickname, true));
        BaseStageForm<NetStageForm>.EnterTo.players = players;
        // Observer mode is taken from the room status and also sets the expanded chat window type.
        BaseStageForm<NetStageForm>.EnterTo.isObserverMode = (pData.Status == PVPLobby_NetHandler.PVPResult.OBSERVER);
        UISceneController.Instance.chatRefer.ExpandWindowType = (BaseStageForm<NetStageForm>.EnterTo.isObserverMode) ?
                ChatRefer.WINDOW_TYPE.OBSERVER_EXPAND : ChatRefer.WINDOW_TYPE.MAIN_EXPEND;

        // Observers are allowed unless the room's observerMode is NOT_ALLOW.
        BaseStageForm<NetStageForm>.EnterTo.isAllowObserver = (pData.observerMode != PacketDataRoom.ObserverMode.NOT_ALLOW);

        UISceneController.Instance.UDPLoader(false);
        DynamicEnvironment.CurQualityMode = UIHelper.QualityMode.PVP;
        UISceneController.Instance.HideAlert();
        UISceneController.Instance.ChangeScene(UISceneController.Scene.PVPCombineStage, true, null, false);
    }

    /// <summary>
    /// Banish notice for a user tournament. The host removes the row locally, and a non-host leaves
    /// the page.
    /// </summary>
    public void OnUserTournamentBanish(int pTournId, long pSeq)
    {
        // Notices for another tournament id are ignored.
        if (tmInfo.utourn_id != pTournId)
            return;

        // The host's banish resend loop is stopped here, since this notice is the reply to
        // RequestTournBanish.
        if (bHost)
        {
            bReqDuringCommand = false;
            UISceneController.Instance.UDPLoader(false);

            // A negative index means the seq is not in the loaded page; then the counts and grid
            // stay as they are.
            int delidx = tmRank.GetRankIdx(tmParam.teamType, pSeq);
            if (delidx >= 0)
            {
                tmRank.ranking.RemoveAt(delidx);
                tmRank.entry_cnt--;
                UpdateTournamentRefreshTexts(0);
                grid.RemoveRank();
            }
            return;
        }

        // force out
        tmInfo.enter_yn = "n";
        OnBack(NetTable.GetUITxt("user_tournament_information_73"));
    }

    /// <summary>
    /// Loads a rank page. A user tournament still in OPEN reloads the whole tournament, so host and
    /// round state are refreshed too; other cases load only the rank.
    /// </summary>
    void ReqTmRankList(int pReqPage, RANK_TAB pTab)
    {
        if (!bGmTournament && tmParam.roundState == TournamentHelper.RoundState.OPEN)
        {
            ReqTmRankListForForceStart(pReqPage, pTab);
        }
        else
        {
            UISceneController.Instance.TCPLoader(true);
            NetManager.ReqTournamentRank(pReqPage, delegate (ErrorCode pErrCode, NetData.TournamentRank pTmRank)
            {
                UISceneController.Instance.TCPLoader(false);

                switch (pErrCode)
                {
                    case ErrorCode.ERROR_NONE:
                        // A successful reply with no rank object changes nothing.
                        if (pTmRank == null) return;
                        UpdateReqTmRankList(pReqPage, pTab, pTmRank);
                        break;
                    default:
                        ShowTmErrCode(pErrCode);
                        break;
                }
            });
        }
    }

    /// <summary>
    /// Goes through the same bRefreshWaiting gate as RefreshPage. On success it refreshes tmInfo,
    /// tmParam and bHost but redraws only the rank grid and buttons, then restarts the countdown.
    /// </summary>
    void ReqTmRankListForForceStart(int pReqPage, RANK_TAB pTab)
    {
        // A request already in flight makes this tab or page change do nothing.
        if (bRefreshWaiting) return;

        if (coroutineCalcRemainTime != null)
            StopCoroutine(coroutineCalcRemainTime);

        bRefreshWaiting = true;
        UISceneController.Instance.TCPLoader(true);
        NetManager.ReqTournamentEnter(pReqPage, (ErrorCode pErrCode) =>
        {
            switch (pErrCode)
            {
                case ErrorCode.ERROR_NONE:
                    // The rank passed below also comes from NetManager's cache, which the
                    // ReqTournamentEnter request fills.
                    tmInfo = NetManager.TournamentInfo;

                    tmParam = new TournamentHelper.TournamentParam(tmInfo);
                    bHost = (!bGmTournament && tmInfo.is_host.Equals("y"));

                    UpdateReqTmRankList(pReqPage, pTab, NetManager.TournamentRank);
                    coroutineCalcRemainTime = StartCoroutine(CalcRemainTime());
                    bRefreshWaiting = false;
                    break;
                default:
                    ShowTmErrCode(pErrCode);
                    break;
            }

            // The loader is hidden after either branch; on failure the gate is left to
            // ShowTmErrCode.
            UISceneController.Instance.TCPLoader(false);
        });
    }

    /// <summary>
    /// Applies a rank page. It decides whether the grid shows its empty view and whether paging has
    /// reached the end, then redraws the grid and buttons.
    /// </summary>
    void UpdateReqTmRankList(int pReqPage, RANK_TAB pTab, NetData.TournamentRank pTmRank)
    {
        tmRank = pTmRank;
        bLastPage = (pTmRank.ranking.Count == 0);
        // Only the first page (page 1 or below) can show the empty view; an empty later page just
        // marks the end of paging.
        bool isEmpty = (pReqPage <= 1 && bLastPage);

        // Page 0 (tab m) counts as empty unless the local user's entry is found. For c either
        // user_seq or user_seq1 may match, for f the fam_seq must match, and otherwise user_seq
        // must match.
        if (pReqPage == 0)
        {
            isEmpty = true;
            long uid = NetManager.user.GetSeq();
            TournamentHelper.TeamType tmType = tmParam.teamType;
            switch (tmType)
            {
                case TournamentHelper.TeamType.c:
                    for (int i = 0; i < pTmRank.ranking.Count; i++)
                    {
                        // The search stops at the first match; finding one row is enough to show
                        // the grid.
                        if (pTmRank.ranking[i].user_seq == uid || pTmRank.ranking[i].user_seq1 == uid)
                        {
                            isEmpty = false;
                            break;
                        }
                    }
                    break;
                case TournamentHelper.TeamType.f:
                    long famSeq = NetManager.user.fam_seq;
                    for (int i = 0; i < pTmRank.ranking.Count; i++)
                    {
                        if (pTmRank.ranking[i].fam_seq == famSeq)
                        {
                            isEmpty = false;
                            break;
                        }
                    }
                    break;
                default:
                    for (int i = 0; i < pTmRank.ranking.Count; i++)
                    {
                        if (pTmRank.ranking[i].user_seq == uid)
                        {
                            isEmpty = false;
                            break;
                        }
                    }
                    break;
            }

            bLastPage = isEmpty;
        }

        // An empty page leaves nowPage unchanged, so the next backward request starts from the
        // last page that had rows.
        if (!bLastPage)
            nowPage = pTmRank.page;

        nowRankTab = pTab;
        UpdateGrid(isEmpty);
        UpdateBtns();
    }

    /// <summary>
    /// Works out the round rank limits, updates the score texts and the empty view, then, unless
    /// paging is over, rebinds the grid callbacks and fills the grid.
    /// </summary>
    void UpdateGrid(bool pIsEmpty)
    {
        bool bIsDuring = (tmParam.roundState <= TournamentHelper.RoundState.CALCULATE);
        // UpdateData calls this before starting CalcRemainTime, which reads bExistRound16 for its
        // REST_TIME label.
        bExistRound16 = (tmRank.entry_cnt >= EXIST_ROUND_16_COUNT);

        // For non-point types, LIMIT is {1,2,4,8,8}, or {1,2,4,8,16} with 50 or more entries.
        // Point types get null.
        int[] LIMIT = (!tmParam.IsPointType ? new int[] { 1, 2, 4, 8, (!bExistRound16 ? 8 : 16) } : null);
        int idx = (!tmParam.IsPointType ? (!bIsDuring ? tmInfo.round - 1 : tmInfo.round) : -1);
        int limit = (idx >= 0 && idx < LIMIT.Length) ? LIMIT[idx] : 0;
        // With round 3 in progress, idx is 3, so limit is 8 and beforeFailRank is 4. For point
        // types idx is -1: both values become 0, and the short-circuit checks never index the null
        // LIMIT.
        int beforeFailRank = ((idx - 1) >= 0 && (idx - 1) < LIMIT.Length ? LIMIT[idx - 1] : 0);
        UpdateTournamentRefreshTexts(beforeFailRank);

        // The grid and the not-ranked view are shown as exact opposites.
        objGridRect.SetActive(!pIsEmpty);
        objNotRank.SetActive(pIsEmpty);

        // On the last page the texts and visibility are already updated, but the grid keeps its
        // previous rows and listeners.
        if (bLastPage)
            return;

        // Team types s and t open a single user detail, c opens the couple view with two seqs, and
        // f opens the fam view from one seq.
        switch (tmParam.teamType)
        {
            case TournamentHelper.TeamType.s:
            case TournamentHelper.TeamType.t:
                grid.SetDetailListener(delegate (long[] pUserSeq)
                {
                    OnDetail(pUserSeq[0]);
                });
                break;
            case TournamentHelper.TeamType.c:
                grid.SetDetailListener(delegate (long[] pUserSeq)
                {
                    OnCoupleDetail(pUserSeq[0], pUserSeq[1]);
                });
                break;
            // The fam seq arrives as a long and is cast to int for OnFamDetail.
            case TournamentHelper.TeamType.f:
                grid.SetDetailListener(delegate (long[] pFamSeq)
                {
                    OnFamDetail((int)pFamSeq[0]);
                });
                break;
        }

        // The grid gets tmParam and bHost before its rows, which it may use to decide which
        // per-row buttons to show.
        grid.SetData(tmParam, bHost);

        grid.SetCondition(tmRank.ranking, LIMIT, limit, beforeFailRank);
        // A local copy of the command is captured by the observer callback below.
        DO_COMMAND command = DO_COMMAND.JOIN_TOURN_OBSERVER;
        grid.SetObserverListener(delegate (int pRoomNum)
        {
            doReqRoomNum = pRoomNum;
            coroutineDoReqCommand = StartCoroutine(DoReqCommand(command));
        });

        // Each banish click stores the seq and starts a new resend loop.
        grid.SetBanishListener(delegate (long pSeq)
        {
            doReqUserSeq = pSeq;
            coroutineDoReqCommand = StartCoroutine(DoReqCommand(DO_COMMAND.BANISH_USER));
        });

        // The grid starts at the first item or at the end of the list, depending on the paging
        // direction; OnRequest is its page callback.
        grid.Init(
            (bShowFirstItem ? 0 : tmRank.ranking.Count),
            false,
            OnRequest);

        // On tab m, when the list is longer than the grid's minimum visible amount, the grid
        // scrolls to the local user's row, or to their fam's row for f.
        if (nowRankTab == RANK_TAB.m)
        {
            if (tmRank.ranking.Count > grid.gridMinViewAmount)
            {
                long seq = (tmParam.teamType == TournamentHelper.TeamType.f ? NetManager.user.fam_seq : NetManager.user.GetSeq());
                int myPos = tmRank.GetRankIdx(tmParam.teamType, seq);
                if (myPos >= 0)
                    grid.MoveGridItems(myPos, true);
            }
        }
    }

    /// <summary>
    /// Grid paging callback. A forward request goes only when the last page had rows; a backward
    /// request goes only from page 2 or higher and starts at the end of the earlier page.
    /// </summary>
    void OnRequest(bool bNextPage)
    {
        // A nowPage of 0 turns paging off in both directions.
        if (nowPage == 0)
            return;

        if (bNextPage)
        {
            if (!bLastPage)
            {
                bShowFirstItem = true;
                ReqTmRankList(nowPage + 1, nowRankTab);
            }
        }
        else
        {
            // Page 1 is the first page, so paging backward stops there.
            if (nowPage > 1)
            {
                bShowFirstItem = false;
                ReqTmRankList(nowPage - 1, nowRankTab);
            }
        }
    }

    /// <summary>
    /// On a world server the detail views only show a notice; otherwise the user's info is fetched
    /// and the first result opens in a peer detail popup.
    /// </summary>
    void OnDetail(long pUserSeq)
    {
        if (DynamicEnvironment.IsWorldServer)
        {
            UISceneController.Instance.AlertBox(AlertBox.AlertParam.alertParam_confirm_700_400.SetContentsByUIKey("world_tournament_01"));
            return;
        }

        UISceneController.Instance.TCPLoader(true);

        List<long> seqs = new List<long>();
        seqs.Add(pUserSeq);
        NetManager.FriendsInqueryInformation(seqs, delegate (ErrorCode pResult, List<NetData.Friend> pData)
        {
            UISceneController.Instance.TCPLoader(false);

            if (pResult == ErrorCode.ERROR_NONE)
            {
                PopPeerDetail popup = SingletonWithMono<PopupManager>.Instance.OpenPopup<PopPeerDetail>();
                // The popup uses only the first entry of the returned list.
                popup.Ready(pData[0], PopPeerDetail.From.NORMAL_PAGE, false);
            }
            else ShowErrCode(pResult);
        });
    }

    /// <summary>
    /// Same as the seq overload but found by nickname search; it is used for the host button.
    /// </summary>
    void OnDetail(string pNickName)
    {
        if (DynamicEnvironment.IsWorldServer)
        {
            UISceneController.Instance.AlertBox(AlertBox.AlertParam.alertParam_confirm_700_400.SetContentsByUIKey("world_tournament_01"));
            return;
        }

        UISceneController.Instance.TCPLoader(true);
        NetManager.FriendsSearchByNick(pNickName, (ErrorCode pErrorCode, List<NetData.Friend> pData) =>
        {
            UISceneController.Instance.TCPLoader(false);

            if (pErrorCode == ErrorCode.ERROR_NONE)
            {
                PopPeerDetail popPeerDetail = SingletonWithMono<PopupManager>.Instance.OpenPopup<PopPeerDetail>();
                popPeerDetail.Ready(pData[0], PopPeerDetail.From.NORMAL_PAGE, false);
            }
            else ShowErrCode(pErrorCode);
        });
    }

    /// <summary>
    /// Two requests in a row: first the friend info for both seqs, then the couple info, keyed by
    /// pCoupleSeq. The loader is hidden on every exit path.
    /// </summary>
    void OnCoupleDetail(long pUserSeq, long pCoupleSeq)
    {
        if (DynamicEnvironment.IsWorldServer)
        {
            UISceneController.Instance.AlertBox(AlertBox.AlertParam.alertParam_confirm_700_400.SetContentsByUIKey("world_tournament_01"));
            return;
        }

        UISceneController.Instance.TCPLoader(true);

        List<long> seqs = new List<long>();
        seqs.Add(pUserSeq);
        seqs.Add(pCoupleSeq);
        // The second request runs only when both friend entries come back non-null; otherwise the
        // loader is hidden without a message.
        NetManager.FriendsInqueryInformation(seqs, (ErrorCode pErorCode, List<NetData.Friend> pResultAvatarCouple) =>
        {
            if (pErorCode == ErrorCode.ERROR_NONE)
            {
                // The two avatars are built before the couple request, so its callback can pass
                // them straight to the popup.
                if (pResultAvatarCouple.Count == 2
                    && pResultAvatarCouple[0] != null
                    && pResultAvatarCouple[1] != null)
                {
                    AvatarBase coupleBase1 = new AvatarBase(pResultAvatarCouple[0]);
                    AvatarBase coupleBase2 = new AvatarBase(pResultAvatarCouple[1]);

                    NetManager.CoupleInformation(pCoupleSeq, (pErorCodeInfo, pResultCoupleInfo) =>
                    {
                        UISceneController.Instance.TCPLoader(false);

                        switch (pErorCodeInfo)
                        {
                            case ErrorCode.ERROR_NONE:
                                if (pResultCoupleInfo != null && pResultCoupleInfo.Count > 0)
                                {
                                    ChatUINetController.bWeddingOrCouple = false;
                                    MainUIDefault.IsRefreshAvatar = true;
                                    PopCoupleInformation popup = SingletonWithMono<PopupManager>.Instance.OpenPopup<PopCoupleInformation>();
                                    popup.Init(coupleBase1, coupleBase2, pResultCoupleInfo[0]);
                                }
                                break;
                            default:
                                UISceneController.Instance.AlertBox(new AlertBox.AlertParam(AlertBox.AlertType.CONFIRM, new Vector2(700f, 400f), FontManager.Instance.GetText(FontManager.TableType.SYSTEM, pErorCodeInfo.ToString()), 32, "message_btn_confirm", "message_btn_cancel", string.Empty, string.Empty), null);
                                break;
                        }
                    });
                }
                else
                {
                    // Here fewer than two entries, or a null entry, came back; no popup opens.
                    UISceneController.Instance.TCPLoader(false);
                }
            }
            else
            {
                UISceneController.Instance.TCPLoader(false);
                UISceneController.Instance.AlertBox(new AlertBox.AlertParam(AlertBox.AlertType.CONFIRM, new Vector2(700f, 400f), FontManager.Instance.GetText(FontManager.TableType.SYSTEM, pErorCode.ToString()), 32, "message_btn_confirm", "message_btn_cancel", string.Empty, string.Empty), null);
            }
        });
    }

    /// <summary>
    /// On a world server only a notice is shown; otherwise fam members are fetched and the first
    /// info entry opens in the fam popup.
    /// </summary>
    void OnFamDetail(int pFamSeq)
    {
        if (DynamicEnvironment.IsWorldServer)
        {
            UISceneController.Instance.AlertBox(AlertBox.AlertParam.alertParam_confirm_700_400.SetContentsByUIKey("world_tournament_01"));
            return;
        }

        UISceneController.Instance.TCPLoader(true);
        NetManager.ReqFAM_MemberWithInfo(pFamSeq, false, (ErrorCode errCode, List<NetData.FamInfo> pInfo, List<NetData.Friend> pList, List<FamWeekUserInfo> pTodayInfo) =>
        {
            UISceneController.Instance.TCPLoader(false);
            if (errCode == ErrorCode.ERROR_NONE)
            {
                PopFamInfo popup = SingletonWithMono<PopupManager>.Instance.OpenPopup<PopFamInfo>();
                popup.SetFamInfo(pInfo[0], pList);
            }
            else ShowErrCode(errCode);
        });
    }

    /// <summary>
    /// Leaves the page. It closes the refresh gate and stops the countdown first, so nothing
    /// refreshes on the way out.
    /// </summary>
    void OnBack(string pMsg = "")
    {
        // Keeps the gate closed so late callbacks cannot rebuild a page that is going away.
        bRefreshWaiting = true;

        if (coroutineCalcRemainTime != null)
            StopCoroutine(coroutineCalcRemainTime);

        // With a message, the return to main waits for the user to confirm; with an empty message
        // it happens at once.
        if (!string.IsNullOrEmpty(pMsg))
        {
            UISceneController.Instance.AlertBox(AlertBox.AlertParam.alertParam_confirm_700_400.SetContents(pMsg), delegate (AlertBox.UserSelect pSelect)
            {
                UISceneController.Instance.BackToMain();
            });
        }
        else
        {
            UISceneController.Instance.BackToMain();
        }
    }

    /// <summary>
    /// Chooses the page to return to. A user in a user tournament who is not entered goes back to a
    /// freshly loaded user tournament list; everyone else goes to the default main page.
    /// </summary>
    public override void OnPrevLeave(System.Action onCallBack = null)
    {
        // A null or empty enter_yn, or a GM tournament, takes the else branch and clears the world
        // server flag.
        if (!bGmTournament && tmInfo != null && !string.IsNullOrEmpty(tmInfo.enter_yn) && !tmInfo.enter_yn.Equals("y"))
        {
            UISceneController.Instance.TCPLoader(true);
            NetManager.ReqUserTournamentList((ErrorCode pErrorCode, NetData.UserTournamentInfo pUserTournamentInfo) =>
            {
                UISceneController.Instance.TCPLoader(false);
                if (pErrorCode == ErrorCode.ERROR_NONE && pUserTournamentInfo != null)
                {
                    NetManager.UserTournamentInfo = pUserTournamentInfo;
                    UISceneController.Instance.ChangePage(UISceneController.Page.MAIN_PAGE_USER_TOURNAMENT);
                }
                else
                {
                    UISceneController.Instance.ChangePage(UISceneController.Page.MAIN_DEFAULT, true, true);
                }
            });
        }
        else
        {
            // The world server flag is cleared only on this path; the user tournament branch
            // leaves it as it is.
            DynamicEnvironment.IsWorldServer = false;
            UISceneController.Instance.ChangePage(UISceneController.Page.MAIN_DEFAULT, true, true);
        }
    }

    /// <summary>
    /// Sorts tournament errors into three groups: alert then refresh, leave with a message, or
    /// reopen the gate and restart the countdown under the generic error box.
    /// </summary>
    void ShowTmErrCode(ErrorCode pErrCode)
    {
        switch (pErrCode)
        {
            // These errors let the user stay: after the user confirms, the gate is reopened and
            // the page refreshed.
            case ErrorCode.ERROR_USER_TOURNAMENT_12:
            case ErrorCode.ERROR_USER_TOURNAMENT_13:
            case ErrorCode.ERROR_USER_TOURNAMENT_14:
            case ErrorCode.ERROR_USER_TOURNAMENT_15:
            case ErrorCode.ERROR_USER_TOURNAMENT_17:
            case ErrorCode.ERROR_USER_TOURNAMENT_21:
            case ErrorCode.ERROR_USER_TOURNAMENT_22:
            case ErrorCode.ERROR_18_VEHICLE_08:
            case ErrorCode.ERROR_TOURNAMENT_FAIL_01:
            case ErrorCode.ERROR_TOURNAMENT_FAIL_02:
            case ErrorCode.ERROR_TOURNAMENT_FAIL_03:
            case ErrorCode.ERROR_TOURNAMENT_REWARD_FAIL_00:
            case ErrorCode.ERROR_TOURNAMENT_REWARD_FAIL_01:
            case ErrorCode.ERROR_TOURNAMENT_REWARD_FAIL_02:
            case ErrorCode.ERROR_USER_TOURNAMENT_09:
            case ErrorCode.ERROR_USER_TOURNAMENT_10:
            case ErrorCode.ERROR_USER_TOURNAMENT_11:
            case ErrorCode.ERROR_USER_TOURNAMENT_18:
            case ErrorCode.ERROR_USER_TOURNAMENT_19:
            case ErrorCode.ERROR_USER_TOURNAMENT_20:
                UISceneController.Instance.AlertBox(AlertBox.AlertParam.alertParam_confirm_700_400.SetContentsBySystemKey(pErrCode.ToString()), delegate (AlertBox.UserSelect pSelect)
                {
                    // The gate must be opened before RefreshPage, which does nothing while
                    // bRefreshWaiting is true.
                    bRefreshWaiting = false;
                    RefreshPage();
                });
                break;
            // These errors end the visit: OnBack shows the system text and returns to main.
            case ErrorCode.ERROR_TOURNAMENT_FAIL_00:
            case ErrorCode.ERROR_USER_TOURNAMENT_08:
            case ErrorCode.ERROR_USER_TOURNAMENT_05:
            case ErrorCode.ERROR_USER_TOURNAMENT_06:
            case ErrorCode.ERROR_USER_TOURNAMENT_16:
                OnBack(NetTable.GetSystemTxt(pErrCode.ToString()));
                break;
            // Any other error reopens the gate and restarts the countdown, since RefreshPage
            // stopped it.
            default:
                bRefreshWaiting = false;
                if (coroutineCalcRemainTime != null)
                    StopCoroutine(coroutineCalcRemainTime);
                coroutineCalcRemainTime = StartCoroutine(CalcRemainTime());
                ShowErrCode(pErrCode);
                break;
        }
    }

    /// <summary>
    /// Shared generic error box, shown with PreventLoader.Type.None.
    /// </summary>
    void ShowErrCode(ErrorCode pErrCode)
    {
        UISceneController.Instance.ErrorAlertBox(pErrCode, PreventLoader.Type.None);
    }
}
