/*
 * Runs a tournament matching room. On enter it checks the bundle version, gives the status, avatar
 * and avatar-UI components delegates that read the shared playerList and room info, and posts chat
 * notices. The base room's network callbacks then edit playerList and info and refresh those
 * components. These callbacks cover room refresh, slot status and team, user enter and exit, and
 * the sync countdown. A begin callback copies the READY and MASTER players into a static
 * NetStageForm and switches to the PVP stage scene. Invalid room data starts an exit coroutine
 * that polls the server for the current channel with a retry limit.
 */
using GameLib;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Uses info, pvpNet, _reserveOrder, bRecvPlay, _userAuto and SYNC_TIME from BaseRoom, since none
/// of them is declared in this class.
/// </summary>
public class TournamentRoom : BaseRoom {

    public TournamentRoom_Status_UI Status_UI;
    public TournamentRoom_AvatarCtrl Avatar_Ctrl;
    public TournamentRoom_Avatar_UI Avatar_UI;

    /// <summary>
    /// One entry per occupied or emptied slot. The components read this same list object through
    /// their GetPlayers delegates, so OnLeave clears it in place instead of assigning a new list.
    /// </summary>
    protected List<PlayerInfo> playerList = new List<PlayerInfo>();
    /// <summary>
    /// Counts location requests in DoReqExitProcess. It is reset each time the process starts.
    /// </summary>
    private int try_access_exitCnt;
    /// <summary>
    /// Last countdown value accepted by OnBeginAllSync, kept so repeated ticks can be dropped.
    /// </summary>
    private int _remainSyncTime;

    /// <summary>
    /// The object is activated before anything else because Unity cannot start a coroutine on an
    /// inactive GameObject. A failed version check returns before the components are initialised.
    /// </summary>
    public override void OnEnter() {

        gameObject.SetActive(true);

        if (!IsCorrectVersion()) return;

        DynamicEnvironment.CurQualityMode = UIHelper.QualityMode.NONE;
        // Started by name so that OnDisable can stop it by the same string.
        StartCoroutine("InitReferFun");

        UISceneController.Instance.chatRefer.IsQuiet = false;
        // Chat macros are routed to the avatar controller so they play avatar motions.
        UISceneController.Instance.chatRefer.SetMotionCallBack(Avatar_Ctrl.OnBeginAvtarMotionByChatMacro);

        // Only on the world server is the common chat log cleared and the join notice added. The
        // matching-room notice below is posted in both cases.
        if (DynamicEnvironment.IsWorldServer)
        {
            UISceneController.Instance.chatRefer.ClearChatLog(false, ChatRefer.CHAT_TYPE.COMMON);
            UISceneController.Instance.chatRefer.AddNotifyMsg(NetTable.GetUITxt("chatting_channel_word_tournament_join"), false, ChatRefer.CHAT_TYPE.ALL);
        }
        UISceneController.Instance.chatRefer.AddNotifyMsg(NetTable.GetUITxt("gm_tournament_matchingroom_chatting"), false, ChatRefer.CHAT_TYPE.ALL);
    }
    /// <summary>
    /// The delegates are lambdas, so each call reads the current playerList and this.info; the
    /// fresh RoomInfo that OnLeave assigns is picked up without rewiring. The loop then waits frame
    /// by frame until a network handler exists, the UDP state is settled, and info.Seq is at least
    /// 1. Nothing runs after the loop.
    /// </summary>
    private IEnumerator InitReferFun() {
        Status_UI.Init();
        Avatar_UI.Init();
        Avatar_Ctrl.Init();
        Status_UI.SetPreventTopPanel(false);
        Status_UI.GetPlayers = () => { return playerList; };
        Avatar_UI.GetPlayers = () => { return playerList; };
        Avatar_Ctrl.GetPlayers = () => { return playerList; };
        Status_UI.GetRoomInfo = () => { return this.info; };
        Status_UI.onValidFun = new OnValidPermissionFun(IsAbleFun);
        Status_UI.onValidBundleFun = new OnValidBundleVersion(IsCorrectVersion);

        _OneGameStartSetting = false;

        // A positive auto time turns on autoplay, which OnCommonBegin copies into
        // EnterTo.isAutoKeyNote.
        if (NetManager.UseableAutoTime > 0) _userAuto = true;

        while (true) {
            if (this.pvpNet.Handler == null) {
                yield return WaitSecond.EndOfFrame;
            }
            else if (NetUDPController.Instance.isStateChanged || this.info.Seq < 1) {
                yield return WaitSecond.EndOfFrame;
            }
            else break;
        }
    }

    /// <summary>
    /// Waits like InitReferFun but without the info.Seq check, then switches the PVP UI to ROOM.
    /// After that it requests room info every 5 seconds until the coroutine is stopped, and also
    /// requests player moves while _reserveOrder is above zero.
    /// </summary>
    public override IEnumerator OnUpdate() {
        
        while (true) {
            if (this.pvpNet.Handler == null) {
                yield return WaitSecond.EndOfFrame;
            }
            else if (NetUDPController.Instance.isStateChanged) {
                yield return WaitSecond.EndOfFrame;
            }
            else break;
        }

        pvpNet.SetTransition = PVPUINetController.PVPUIState.ROOM;
        pvpNet.RequestHideInviteAble(false);
        yield return WaitSecond.EndOfFrame;

        // A failed bundle check ends the coroutine before the polling loop starts.
        if (!GameLib.DynamicEnvironment.CheckBundleMsgRestart()) yield break;

        while (true) {
            pvpNet.RequestHideRoomInfo();
            if (_reserveOrder > 0) {
                pvpNet.RequestHidePlayerMove(true);
            }
            yield return WaitSecond.Get(5f);
        }
    }
    /// <summary>
    /// Back navigation leaves the room only when the local player is not in playerList. Otherwise
    /// an alert is shown and back moves are allowed again.
    /// </summary>
    public override void OnPrevLeave(Action onCallBack = null) {
        // Blocks further back presses while this leave request is handled.
        UISceneController.Instance.IsAllowMoveBack = false;

        if (PVPRoomHelper.GetMyPlayerInfo<PlayerInfo>(playerList) == null) {
            DoBack();
            UISceneController.Instance.ChangeScene(UISceneController.Scene.Main, true);
        }
        else {
            string msg = NetTable.GetUITxt("pvproom_start_not_use");
            UISceneController.Instance.AlertBox(new AlertBox.AlertParam(AlertBox.AlertType.CONFIRM, new Vector2(700, 500), msg), null);
            UISceneController.Instance.IsAllowMoveBack = true;
        }

    }
    /// <summary>
    /// Sends the exit request and then asks for the current location every 3 seconds. The reply
    /// arrives in OnUpdateCurrentChannel, which stops this coroutine. Example with
    /// NET_ERROR_MAXRETRY of 3: after the first request, the loop sends requests on passes 1 to 3,
    /// and pass 4 shows the alert about nine seconds later. Choosing OK restarts the process if the
    /// object is still active; the other choice calls DoBack.
    /// </summary>
    private IEnumerator DoReqExitProcess() {
        yield return WaitSecond.EndOfFrame;

        UISceneController.Instance.UDPLoader(true);
        pvpNet.RequestHideExitRoom();
        // Resetting here gives a restart from the alert a full new set of retries.
        try_access_exitCnt = 0;
        yield return WaitSecond.EndOfFrame;

        pvpNet.RequestHideWhereAmI();
        yield return WaitSecond.EndOfFrame;

        while (true) {
            try_access_exitCnt++;
            if (try_access_exitCnt > BuildConfiguration.NET_ERROR_MAXRETRY) {
                string msg = NetTable.GetSystemTxt("ERROR_NET_INSTABILITY");
                UISceneController.Instance.AlertBox(new AlertBox.AlertParam(AlertBox.AlertType.SELECTABLE, new Vector2(800, 500), msg), delegate (AlertBox.UserSelect pUserInput)
                {
                    if (pUserInput == AlertBox.UserSelect.OK)
                    {
                        if (gameObject.activeSelf) StartCoroutine("DoReqExitProcess");
                    }
                    else DoBack();
                });
                break;
            }
            pvpNet.RequestHideWhereAmI();
            yield return WaitSecond.Get(3f);
        }
        yield break;
    }

    /// <summary>
    /// Any location reply cancels the pending retry loop first. A value of 2 starts the exit
    /// process again; every other value returns to the main scene through DoBack.
    /// </summary>
    public override void OnUpdateCurrentChannel(uint pWhere, int pNumber) {
        StopCoroutine("DoReqExitProcess");

        if (pWhere == 2) {
            StartCoroutine("DoReqExitProcess");
        }
        else {
            DoBack();
        }
    }

    /// <summary>
    /// Shows the tournament error alert and clears the pending stage form and finish mode before
    /// changing to the main scene. It then turns off the UDP loader and re-enables back navigation.
    /// </summary>
    private void DoBack() {
        UISceneController.Instance.AlertBox(AlertBox.AlertParam.alertParam_confirm_700_400.SetContentsByUIKey("gm_tournament_error_00"), null);

        BaseStageForm<NetStageForm>.EnterTo = null;
        DynamicEnvironment.SetFinishMode(UIHelper.GameMode.NONE);
        UISceneController.Instance.ChangeScene(UISceneController.Scene.Main, true);
        UISceneController.Instance.HideAlert();

        UISceneController.Instance.UDPLoader(false);
        UISceneController.Instance.IsAllowMoveBack = true;
    }

    /// <summary>
    /// Coroutines are stopped by the same names used to start them. The UISceneController.Isable
    /// check guards singleton access while the scene is torn down.
    /// </summary>
    protected override void OnDisable() {
        StopCoroutine("InitReferFun");
        StopCoroutine("OnWaitUpdateCoupleSeq");

        if (UISceneController.Isable())
        {
            UISceneController.Instance.chatRefer.IsQuiet = false;
            UISceneController.Instance.chatRefer.ClosePopup();
        }
    }

    /// <summary>
    /// Resets chat, the components and the per-room state. playerList is cleared in place because
    /// the components' delegates return that same object. Deactivating the object triggers
    /// OnDisable, and info is then replaced with an empty RoomInfo.
    /// </summary>
    public override void OnLeave() {
        SingletonWithMono<PopupManager>.Instance.ClosePopup();

        UISceneController.Instance.chatRefer.ExpandWindowType = ChatRefer.WINDOW_TYPE.MAIN_EXPEND;
        UISceneController.Instance.chatRefer.IsQuiet = false;
        UISceneController.Instance.chatRefer.ClosePopup();

        Avatar_Ctrl.OnLeave();
        Status_UI.OnLeave();
        StopCoroutine("OnWaitUpdateCoupleSeq");

        _reserveOrder = 0;
        bRecvPlay = false;
        playerList.Clear();

        gameObject.SetActive(false);
        this.info = new RoomInfo();
    }
    /// <summary>
    /// Passed to Status_UI as its OnValidBundleVersion delegate as well as used directly.
    /// </summary>
    private bool IsCorrectVersion() {
        return DynamicEnvironment.CheckBundleMsgRestart();
    }
    /// <summary>
    /// Passed to Status_UI as its permission check. The result depends only on whether the local
    /// player is in playerList.
    /// </summary>
    private bool IsAbleFun(bool pNeedMaster, string pMsg = "") {

        PlayerInfo myInfo = PVPRoomHelper.GetMyPlayerInfo<PlayerInfo>(playerList);
        if (myInfo == null) return false;

        return true;
    }
    private void OnRequestWhisperFun(string pNick) {
        UISceneController.Instance.chatRefer.ShowChatWindow(ChatRefer.CHAT_TYPE.WHISPER, pNick);
    }
    /// <summary>
    /// The update is applied only when the user and room sequence numbers are valid and the main
    /// handler is alive. In that case each slot goes through OnEnterUser without spawning, and
    /// avatars are then spawned and refreshed once for the whole batch. Otherwise back is blocked
    /// and the exit process starts.
    /// </summary>
    public override void OnRefresh_ROOM(PVPLobby_NetHandler.PVPDataRoom pData, bool pisRejoin) {
        if (gameObject == null) return;
        if (!gameObject.activeSelf) return;

        bool validUser = PVPRoomHelper.IsValidUser(pData.UserSeq);
        bool validRoomSeq = PVPRoomHelper.IsValidRoomSeq(pData.Seq);

        if (validUser && validRoomSeq && NetUDPController.Instance.mainHandler.isNetAlive) {
            if (!IsCorrectVersion()) return;

            info.ApplyRoomInfo(pData);
            // Array index i is slot number i + 1; for example, index 0 is slot 1. Entries at -1 or
            // below are skipped. A SlotStatus of 0 passes EMPTY and any other value passes LOCK.
            for (int index = 0; index < pData.UserSeq.Length; index++) {
                if (pData.UserSeq[index] <= -1) continue;
                OnEnterUser(pData.UserSeq[index], (uint)(index + 1),
                    pData.SlotStatus[index] == 0 ? UserState.EMPTY : UserState.LOCK,
                    (Team)pData.SlotTeamStatus[index], false);
            }

            var player = PVPRoomHelper.GetMyPlayerInfo<PlayerInfo>(playerList);
            // Chat is muted only when the room is quiet and the local player is in it.
            UISceneController.Instance.chatRefer.IsQuiet = info.isQuiet && player != null;

            Avatar_Ctrl.OnRefreshSlotCount((int)info.maxSlot);
            Avatar_Ctrl.AddSpwan();
            // Avatars are refreshed with false while the room status is ALREADY_PLAY.
            Avatar_Ctrl.OnRefreshROOM(info.Status != PVPLobby_NetHandler.PVPResult.ALREADY_PLAY);
            Avatar_UI.OnRefreshROOM();
            Status_UI.OnRefreshROOM(info, true, (player != null));
            if (player != null) Status_UI.SetPreventTopPanel(true);
        }
        else {
            UISceneController.Instance.IsAllowMoveBack = false;
            base.StartCoroutine("DoReqExitProcess");
        }
    }

    /// <summary>
    /// The status number is cast straight to UserState. Slots are 1-based while avatar indices are
    /// 0-based, so slot 1 maps to index 0. Unknown slots are ignored.
    /// </summary>
    public override void OnUpdateSlotStatus(uint pUpdateSlot, uint pUpdateStatus) {
        PlayerInfo target;

        target = PVPRoomHelper.GetPlayerInfo<PlayerInfo>(playerList, pUpdateSlot);
        if (target == null) return;

        target.state = (UserState)((int)pUpdateStatus);
        Avatar_Ctrl.Update3D_SetUnderCircle((int)target.Slot - 1, target.state);

        PlayerInfo my = PVPRoomHelper.GetMyPlayerInfo<PlayerInfo>(playerList);
        if (my != null) Status_UI.SetPreventTopPanel(true);
    }
    /// <summary>
    /// Same lookup as OnUpdateSlotStatus, but it sets the team and updates the light spot at the
    /// 0-based index.
    /// </summary>
    public override void OnUpdateSlotTeam(uint pUpdateSlot, uint pUpdateTeam) {
        PlayerInfo target;

        target = PVPRoomHelper.GetPlayerInfo<PlayerInfo>(playerList, pUpdateSlot);
        if (target == null) return;

        target.team = (Team)((int)pUpdateTeam);
        Avatar_Ctrl.Update3D_LightSpot((int)target.Slot - 1, target.team, target);
    }
    public override void OnReciveRoomStatus(PVPLobby_NetHandler.PVPResult pStatus) {
        info.Status = pStatus;
    }
    public override void OnBeginFailur() {
        UISceneController.Instance.chatRefer.AddNotifyMsg(NetTable.GetUITxt("pvproom_not_ready_all"), false, ChatRefer.CHAT_TYPE.ALL);
    }
    /// <summary>
    /// Ignored while inactive. If the slot already holds the same Seq, only team and state are
    /// updated, and a MASTER state is kept. If it holds a different Seq, that entry's avatar is
    /// deleted and the entry is replaced. A slot not yet listed is added only while the list has
    /// fewer than 6 entries and no entry with the same positive Seq exists.
    /// </summary>
    public override void OnEnterUser(long pEnterSeq, uint pEnterSlot, UserState pEnterState, Team pTeam, bool pAutoSpwanAvatar = true, string pVehicleId = "") {
        if (!gameObject.activeSelf) return;

        PlayerInfo target = new PlayerInfo(pEnterSeq, pEnterSlot, pEnterState, pTeam, Chance.NONE, pVehicleId);

        // The local player's entry clears _reserveOrder, which stops OnUpdate's move requests.
        if (pEnterSeq == NetManager.user.GetSeq()) {
            _reserveOrder = 0;
        }

        var findUser = PVPRoomHelper.GetPlayerInfo<PlayerInfo>(playerList, pEnterSlot);
        if (findUser != null) {
            if (findUser.Seq == target.Seq) {
                findUser.team = pTeam;
                findUser.state = (findUser.state == UserState.MASTER) ? UserState.MASTER : pEnterState;
            }
            else {
                findUser.DelAvatar();
                playerList.Remove(findUser);
                playerList.Add(target);
            }
        }
        else {
            if (playerList.Count < 6) {
                int sameUser = -1;
                for (int j = 0; j < playerList.Count; j++) {
                    if (playerList[j].Seq == target.Seq && playerList[j].Seq > 0) {
                        sameUser = j; break;
                    }
                }
                if (sameUser < 0) playerList.Add(target);
            }

        }

        // OnRefresh_ROOM passes false here so that spawning happens once per refresh.
        if (pAutoSpwanAvatar) {
            Avatar_Ctrl.AddSpwan();
            Avatar_Ctrl.OnRefreshROOM(true);
        }
    }

    /// <summary>
    /// In a team tournament (TournamentTeamIdx not 0), a leaver on the local player's team makes
    /// the local player exit and re-enter the tournament with stage type 1. The callback ignores
    /// err and goes to the tournament page. Otherwise the slot is emptied and the master is
    /// updated, unless the leaver is the local player.
    /// </summary>
    public override void OnReciveExitUser(long pUserSeq, uint pExitSlot, uint pMasterSlot, bool pVip, uint pBgColor, uint pTxtColor) {
        PlayerInfo pPulltoSeq = PVPRoomHelper.GetPlayerInfo<PlayerInfo>(playerList, pExitSlot);

        if (pPulltoSeq == null) return;

        PlayerInfo pMyUser = PVPRoomHelper.GetMyPlayerInfo<PlayerInfo>(playerList);
        if (DynamicEnvironment.TournamentTeamIdx != 0 && pMyUser != null && pPulltoSeq.team == pMyUser.team) {
            pvpNet.RequestHideExitRoom();
            UISceneController.Instance.TCPLoader(true);
            int pStageType = 1;
            NetManager.ReqTournamentEnter(pStageType, (err) => {
                UISceneController.Instance.TCPLoader(false);
                UISceneController.Instance.ChangePage(UISceneController.Page.MAIN_PAGE_TOURNAMENT);
                UISceneController.Instance.AlertBox(AlertBox.AlertParam.alertParam_confirm_700_400.SetContentsByUIKey("gm_tournament_teammatching_00_00"));
            });
        }
        else {
            // pPulltoSeq still points to the removed entry, so its Seq can be read after
            // DeleteUser.
            DeleteUser(pExitSlot, true);
            if (pPulltoSeq.Seq != NetManager.user.GetSeq()) {
                UpdateMasterInfo(pMasterSlot, pVip, pBgColor, pTxtColor);
            }
            Status_UI.OnRefreshROOM(info, true, (pMyUser != null));
        }
    }

    /// <summary>
    /// When there is no current master, or the master is not on pMasterSlot, both the old master
    /// (if any) and the player on pMasterSlot are set to READY.
    /// </summary>
    private void UpdateMasterInfo(uint pMasterSlot, bool pVip, uint pBgColor, uint pTxtColor) {
        PlayerInfo pMaster = PVPRoomHelper.GetMasterPlayer<PlayerInfo>(playerList);
        PlayerInfo pMasterTarget = PVPRoomHelper.GetPlayerInfo<PlayerInfo>(playerList, pMasterSlot);

        if (pMaster == null || pMaster.Slot != pMasterTarget.Slot) {
            if (pMaster != null) pMaster.state = UserState.READY;
            pMasterTarget.state = UserState.READY;
        }

    }
    /// <summary>
    /// Clears the slot's light spot and ready UI at the 0-based index, then deletes the avatar. The
    /// entry is replaced with an EMPTY placeholder (Seq 0, Team NONE) on the same slot, so the slot
    /// stays listed and OnEnterUser later updates it instead of adding a new entry.
    /// </summary>
    private void DeleteUser(uint pExitUser, bool pIsBanned) {
        PlayerInfo targetUser = PVPRoomHelper.GetPlayerInfo<PlayerInfo>(playerList, pExitUser);

        if (targetUser == null) return;

        int index = (int)targetUser.Slot - 1;
        Avatar_Ctrl.Update3D_LightSpot(index, targetUser.team, targetUser, false);
        Avatar_UI.UpdateUI_UserReady(index, UserState.EMPTY);

        targetUser.DelAvatar();
        PlayerInfo replaceUser = new PlayerInfo(0, pExitUser, UserState.EMPTY, Team.NONE, Chance.NONE);

        playerList.Remove(targetUser);
        playerList.Add(replaceUser);
    }

    /// <summary>
    /// Fills the static BaseStageForm&lt;NetStageForm&gt;.EnterTo, which the stage scene reads
    /// after the scene change. An empty stage key falls back to "stage_01_01".
    /// </summary>
    public override void OnCommonBegin(string pMusic, string pStageKey, bool pIsPlayer, byte[] pBeatupKey) {
        DynamicEnvironment.SyncPrevPvpMode = info.GetMode;

        UISceneController.Instance.HideAlert();
        BaseStageForm<NetStageForm>.EnterTo = new NetStageForm();

        BaseStageForm<NetStageForm>.EnterTo.musicID = pMusic;
        BaseStageForm<NetStageForm>.EnterTo.stageKey = !string.IsNullOrEmpty(pStageKey) ? pStageKey : "stage_01_01";
        // Phase 0 gives modeLevel 22, and any other phase is used as is; for example, Phase 3
        // gives 3.
        BaseStageForm<NetStageForm>.EnterTo.modeLevel = info.Phase == 0 ? 22 : (int)info.Phase;
        BaseStageForm<NetStageForm>.EnterTo.difficultyLevel = 2;
        BaseStageForm<NetStageForm>.EnterTo.rankPT = 0;
        // Room modes 3 and 33 map to bubble control, 10 and 40 map to beat-up control, and every
        // other mode gets STANDARD.
        BaseStageForm<NetStageForm>.EnterTo.musicStationControlMode = info.Mode == 3 || info.Mode == 33 ? MUSICSTATION_CONTROLL_MODE.BUBBLE
            : (info.Mode == 10 || info.Mode == 40 ? MUSICSTATION_CONTROLL_MODE.BEATUP : MUSICSTATION_CONTROLL_MODE.STANDARD);

        BaseStageForm<NetStageForm>.EnterTo.isAutoKeyNote = _userAuto;

        BaseStageForm<NetStageForm>.EnterTo.beatupKey = pBeatupKey;
        BaseStageForm<NetStageForm>.EnterTo.isGradeOff = DynamicEnvironment.IsTournamentGradeOff;
        BaseStageForm<NetStageForm>.EnterTo.isTournamentMode = true;

        BaseStageForm<NetStageForm>.EnterTo.hasFreepass = info.hasFreepass;

        UIHelper.PvpMode style = (UIHelper.PvpMode)((int)info.Mode);

        // COUPLE and CLUB map directly. The two beat-up modes and every other mode choose team or
        // single versus play from teamMode, and only the default branch sets isClassicRule.
        switch (style) {
            case UIHelper.PvpMode.COUPLE: BaseStageForm<NetStageForm>.EnterTo.stageMode = NetStageForm.STAGE_MODE.COUPLE; break;
            case UIHelper.PvpMode.CLUB: BaseStageForm<NetStageForm>.EnterTo.stageMode = NetStageForm.STAGE_MODE.CLUB; break;
            case UIHelper.PvpMode.BEATUP:
            case UIHelper.PvpMode.TM_BEATUP:
                BaseStageForm<NetStageForm>.EnterTo.stageMode = (info.teamMode == PVPLobby_NetHandler.PVPDataRoom.TeamMode.TEAM) ? NetStageForm.STAGE_MODE.VERSUS_TEAM : NetStageForm.STAGE_MODE.VERSUS_SINGLE; break;
            default:
                BaseStageForm<NetStageForm>.EnterTo.isClassicRule = (style == UIHelper.PvpMode.CLASSIC || style == UIHelper.PvpMode.TM_CLASSIC);
                BaseStageForm<NetStageForm>.EnterTo.stageMode = (info.teamMode == PVPLobby_NetHandler.PVPDataRoom.TeamMode.TEAM) ? NetStageForm.STAGE_MODE.VERSUS_TEAM : NetStageForm.STAGE_MODE.VERSUS_SINGLE; break;
        }

        List<NetPlayer> listPlayer = new List<NetPlayer>();
        System.Net.IPEndPoint ipep = new System.Net.IPEndPoint(System.Net.IPAddress.Parse("0.0.0.0"), 0);
        PlayerInfo target = null;

        // Only READY or MASTER players are passed on. Their avatars are detached from the room,
        // leave room mode, and are marked DontDestroyOnLoad so they survive the scene change.
        for (int i = 0; i < playerList.Count; i++) {
            target = playerList[i];
            if (!target.state.ContainEqualss(UserState.READY, UserState.MASTER)) continue;

            AvatarController sharedavatar = target.GetAvatar();

            if (sharedavatar != null) {
                Avatar_Ctrl.Update3D_SetShow(sharedavatar, (int)target.Slot - 1, target.state, target);
                Avatar_Ctrl.Update3D_SetDjBox(sharedavatar, false);
                sharedavatar.transform.SetParent(null);
                sharedavatar.ExitRoomMode();
                UnityEngine.Object.DontDestroyOnLoad(sharedavatar.gameObject);
            }

            // Team mode groups by team minus one, for example team 1 is group 0. Otherwise each
            // slot is its own group, for example slot 3 is group 2.
            int groupIndex;
            if (info.teamMode == PVPLobby_NetHandler.PVPDataRoom.TeamMode.TEAM) groupIndex = ((int)target.team - 1);
            else groupIndex = ((int)target.Slot - 1);

            NET_PLAYER_GROUP group = (NET_PLAYER_GROUP)groupIndex;

            listPlayer.Add(new NetPlayer(target.Seq, sharedavatar, ipep, (int)target.Slot, info.MasterSlot == target.Slot, (int)target.chanceLevel, group));
        }
        BaseStageForm<NetStageForm>.EnterTo.players = listPlayer;

        BaseStageForm<NetStageForm>.EnterTo.isObserverMode = info.Status == PVPLobby_NetHandler.PVPResult.OBSERVER;
        // isAllowObserver is set only when this client is a player.
        if (pIsPlayer)
            BaseStageForm<NetStageForm>.EnterTo.isAllowObserver = !(info.observerMode == PVPLobby_NetHandler.PVPDataRoom.ObserverMode.NOT_ALLOW);

        // If a change to the stage scene is already pending, only EnterTo is refreshed and the
        // scene is not changed a second time.
        if (UISceneController.Instance.MoveToScne == UISceneController.Scene.PVPCombineStage) return;

        DynamicEnvironment.CurQualityMode = UIHelper.QualityMode.PVP;
        UISceneController.Instance.chatRefer.AllClosePopup();
        UISceneController.Instance.ChangeScene(UISceneController.Scene.PVPCombineStage, true);
        UISceneController.Instance.HideAlert();
    }
    /// <summary>
    /// A plain begin reuses the beat-up path with a zero-filled 6-byte key.
    /// </summary>
    public override void OnBeginPVPGame(string pMusic, string pStageKey) {
        this.OnBeginPVPBeatupGame(pMusic, pStageKey, new byte[6]);
    }
    /// <summary>
    /// Begins only when PVPRoomHelper reports no start error; otherwise the error text is shown in
    /// an alert.
    /// </summary>
    public override void OnBeginPVPBeatupGame(string pMusic, string pStageKey, byte[] pBeatupKey) {
        bool isWaitDJ;
        string err = PVPRoomHelper.GetBeginErrorMsg<PlayerInfo>(info, playerList, out isWaitDJ);
        if (!string.IsNullOrEmpty(err))
        {
            UISceneController.Instance.AlertBox(new AlertBox.AlertParam(AlertBox.AlertType.CONFIRM, new Vector2(700, 500), err), null);
        }
        else OnCommonBegin(pMusic, pStageKey, true, pBeatupKey);
        
    }

    /// <summary>
    /// Each tick reports the local sync state before repeated values are dropped. The UI shows the
    /// time minus SYNC_TIME. Example with SYNC_TIME 3 and ticks 5 to 0: the UI shows 2 down to -3,
    /// the chat posts "ready" at 3, counts at 2 and 1, and "start" at 0. The start sound begins
    /// once the value reaches SYNC_TIME and is not restarted while it is playing.
    /// </summary>
    public override void OnBeginAllSync(int pRemainTime) {
        OnSendSyncStatus();

        if (_remainSyncTime == Math.Max(pRemainTime, 0)) return;
        _remainSyncTime = pRemainTime;

        Status_UI.UpdateUI_RemainTime(_remainSyncTime - (int)SYNC_TIME);

        if (_remainSyncTime > SYNC_TIME) return;
        if (!SingletonWithMono<SoundManager>.Instance.IsPlayingSfx(SoundManager.SfxName.gameroom_start))
            SingletonWithMono<SoundManager>.Instance.PlaySfx(SoundManager.SfxName.gameroom_start, 0, false, SoundManager.FadeState.None, 0);

        if (_remainSyncTime == SYNC_TIME) {
            UISceneController.Instance.chatRefer.AddNotifyMsg(NetTable.GetUITxt("chatting_room_ready"), false, ChatRefer.CHAT_TYPE.ALL);
        }
        else if (_remainSyncTime > 0) {
            string word = string.Format(NetTable.GetUITxt("chatting_room_count"), _remainSyncTime);
            UISceneController.Instance.chatRefer.AddNotifyMsg(word, false, ChatRefer.CHAT_TYPE.ALL);
        }
        else {
            UISceneController.Instance.chatRefer.AddNotifyMsg(NetTable.GetUITxt("chatting_room_start"), false, ChatRefer.CHAT_TYPE.ALL);
            // Clamp to 0 so that later values at or below zero count as no change and are ignored.
            _remainSyncTime = 0;
        }
    }

    /// <summary>
    /// Observers and clients without a local entry send nothing. A missing avatar reports CANCLE.
    /// Otherwise an IDLE local player first requests ready, then the report is COMPLETE when
    /// IsSyncComplete passes and WAIT when it does not.
    /// </summary>
    private void OnSendSyncStatus() {
        if (info.Status == PVPLobby_NetHandler.PVPResult.OBSERVER) return;

        PlayerInfo pMyUser = PVPRoomHelper.GetMyPlayerInfo<PlayerInfo>(playerList);
        PVPLobby_NetHandler.PVPSYNC pResult = PVPLobby_NetHandler.PVPSYNC.WAIT;

        if (pMyUser == null) return;

        if (pMyUser.GetAvatar() == null) {
            pResult = PVPLobby_NetHandler.PVPSYNC.CANCLE;
        }
        else {
            if (pMyUser.state == UserState.IDLE) {
                pvpNet.RequestSlotReady(true);
            }

            if (IsSyncComplete()) {
                pResult = PVPLobby_NetHandler.PVPSYNC.COMPLETE;
            }
        }
        pvpNet.ResponseSync(pMyUser.Slot, pMyUser.Seq, pResult);
    }
    /// <summary>
    /// Stores a peer's sync result on the entry that matches both slot and Seq.
    /// </summary>
    public override void OnUpdateSyncStatus(uint pSlot, long pSeq, PVPLobby_NetHandler.PVPSYNC pResult) {
        PlayerInfo pUser = PVPRoomHelper.GetPlayerInfo<PlayerInfo>(playerList, pSlot, true, pSeq);
        if (pUser == null) return;
        pUser.syncResult = pResult;
    }
    /// <summary>
    /// Returns true only when CheckPlayerAvatarinfoState passes for every entry, and stops at the
    /// first failure. An empty list returns true.
    /// </summary>
    private bool IsSyncComplete() {
        bool complete = true;
        for (int i = 0; i < playerList.Count; i++) {
            if (!PVPRoomHelper.CheckPlayerAvatarinfoState(playerList[i], UserState.EMPTY, UserState.LOCK)) {
                complete = false;
                break;
            }
        }

        return complete;
    }
}
