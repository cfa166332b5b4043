/*
 * Runs the client side of a PVP game room and ties its UI, avatars and networking to the room's
 * mode. OnEnter registers the room's event listeners, starts the avatar setup coroutine and, after
 * a cleared wedding or love party, asks whether to move on to the next couple mission. Player and
 * observer lists, the room info and the system lock are shared by the fire checks, the exit path
 * and the teardown. CheckQuietPlayerFire and CheckMasterFire start their countdown coroutines only
 * when their flag turns true, and the matching Stop methods reset that flag. OnDisable and OnLeave
 * remove the listeners that OnEnter adds.
 */
using UnityEngine;

using System.Collections.Generic;

using GameLib;

using System;


using System.Runtime.CompilerServices;

public partial class PVPRoom : BaseRoom
{
    public PVPUILobby pvpUILobby;

    public GameObject pref_Curtain;
    public PopPvpRoomVehicle vehiclePopup;
    /// <summary>
    /// Set to false on every OnEnter, along with isCancelOut and isChangeCostume.
    /// </summary>
    private bool isObWait;
    private bool isCancelOut;
    private bool isChangeCostume;
    private bool isComplt;      // a cleared wedding / love party alert is still unanswered
    /// <summary>
    /// Static, so its value is shared by every PVPRoom instance rather than held per room.
    /// </summary>
    private static bool isCreatePool = false;
    /// <summary>
    /// Emptied in OnLeave together with the player and observer lists.
    /// </summary>
    private List<PVPRoom.PVP_PlayerInfo> changeCpstumePool = new List<PVPRoom.PVP_PlayerInfo>();

    public PVPRoom_Status_UI Status_UI = null;
    public PVPRoom_AvatarCtrl Avatar_Ctrl = null;
    public PVPRoom_Avatar_UI Avatar_UI = null;

    /// <summary>
    /// Searched by slot in GetObserverSlotIdx and emptied in OnLeave.
    /// </summary>
    protected List<PVPRoomHelper.ObserverInfo> observerInfoList = new List<PVPRoomHelper.ObserverInfo>();
    protected List<PVPRoomHelper.ObserverInfo.Observer> observerUserList = new List<PVPRoomHelper.ObserverInfo.Observer>();
    /// <summary>
    /// While set, neither fire timer can start and a seated player cannot leave. DoBack clears it.
    /// </summary>
    protected bool _systemLock;

    protected bool _reqObserverAction;
    public bool _isMemChange;

    protected int _gradeOff;

    protected bool _useStemina;
    protected bool _masterFire;
    protected bool _quietPlayerFire;
    /// <summary>
    /// NONE means no auto-ready setting is held. Any other value turns off both quiet-player fire
    /// and master fire.
    /// </summary>
    protected BaseRoom.ConfigState _quietPlayerAutoReady;

    protected BaseRoom.LockDownState _lockDownDisplay;

    protected List<PVPRoom.PVP_PlayerInfo> playerList = new List<PVPRoom.PVP_PlayerInfo>();

    private int try_access_exitCnt;

    private int _remainSyncTime;

    /// <summary>
    /// Reads from the current room info, which OnLeave replaces with a fresh RoomInfo.
    /// </summary>
    public int GetSeq
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        get { return this.info.Seq; }
    }

    /// <summary>
    /// Linear search that returns the index of the first observer entry whose slot matches, or -1
    /// when no entry has that slot or the list is empty.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private int GetObserverSlotIdx(uint pSlot)
    {
        for (int i = 0; i < this.observerInfoList.Count; i++)
        {
            if (this.observerInfoList[i].slot == pSlot)
            {
                return i;
            }
        }

        return -1;
    }

    /// <summary>
    /// Gives the minimum energy a player must have to be charged in the given mode, and uses the
    /// room's own mode when none is passed. BATTLE_PARTY uses the BP setting. FAM_BATTLE_PARTY and
    /// COUPLE_BATTLE_PARTY share the FP setting, and every other mode falls to the default. For
    /// example, COUPLE_BATTLE_PARTY returns deductFPminimumENHaving.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public int Min_en(System.Nullable<GameLib.UIHelper.PvpMode> pMode = default(System.Nullable<GameLib.UIHelper.PvpMode>))
    {
        if (!pMode.HasValue)
        {
            pMode = new System.Nullable<GameLib.UIHelper.PvpMode>(this.info.GetMode);
        }

        // Always true at this point, because a null argument was replaced by the room's mode just
        // above.
        if (pMode.HasValue)
        {
            GameLib.UIHelper.PvpMode mode = pMode.Value;
            if (mode != GameLib.UIHelper.PvpMode.BATTLE_PARTY)
            {
                if (mode == GameLib.UIHelper.PvpMode.FAM_BATTLE_PARTY || mode == GameLib.UIHelper.PvpMode.COUPLE_BATTLE_PARTY)
                {
                    return GameLib.GameConfiguration.Instance.deductFPminimumENHaving;
                }
            }
            else
            {
                return GameLib.GameConfiguration.Instance.deductBPminimumENHaving;
            }
        }

        return GameLib.GameConfiguration.Instance.deductminimumENHaving;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public bool IsThisMode(GameLib.UIHelper.PvpMode pMode)
    {
        return this.info.GetMode == pMode;
    }

    /// <summary>
    /// Returns a text key chosen by the room's mode. Any mode other than the three battle parties
    /// gets the plain bp key.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    protected string GetRankingGameRoomMessage()
    {
        GameLib.UIHelper.PvpMode mode = this.info.GetMode;
        if (mode == GameLib.UIHelper.PvpMode.BATTLE_PARTY)
        {
            return "ranking_gameroom_bp_battleparty";
        }

        if (mode == GameLib.UIHelper.PvpMode.FAM_BATTLE_PARTY)
        {
            return "ranking_gameroom_Fp_fambattleparty";
        }

        if (mode == GameLib.UIHelper.PvpMode.COUPLE_BATTLE_PARTY)
        {
            return "ranking_gameroom_cp_couplebattleparty";
        }

        return "ranking_gameroom_bp";
    }

    /// <summary>
    /// Same mode mapping as the ranking key, except the fallback for other modes is the
    /// BATTLE_PARTY key itself.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    protected string GetBattlePartyNotiMessage()
    {
        GameLib.UIHelper.PvpMode mode = this.info.GetMode;
        if (mode == GameLib.UIHelper.PvpMode.BATTLE_PARTY)
        {
            return "pvp_gameroom_ready_battleparty_bp";
        }

        if (mode == GameLib.UIHelper.PvpMode.FAM_BATTLE_PARTY)
        {
            return "pvp_gameroom_ready_fambattleparty_fp";
        }

        if (mode == GameLib.UIHelper.PvpMode.COUPLE_BATTLE_PARTY)
        {
            return "pvp_gameroom_ready_couplebattleparty_cp";
        }

        return "pvp_gameroom_ready_battleparty_bp";
    }



    [MethodImpl(MethodImplOptions.NoInlining)]
    public override void OnEnter()
    {
        // The object is activated before the version check, so an early return leaves it active
        // without any listeners or coroutines set up.
        base.gameObject.SetActive(true);
        if (!this.IsCorrectVersion())
        {
            return;
        }

        bool isCleared = DynamicEnvironment.IsClearWp || DynamicEnvironment.IsClearLp;
        // Ready and begin stay off while the cleared-party alert is open. OK turns them back on
        // through Req_ChangePvpMission. Cancel only sets HadAlert, so they stay off here.
        this.Status_UI.SetAbleReadyNBegin(!isCleared);
        if (isCleared)
        {
            this.isComplt = true;
            UISceneController.Instance.AlertBox(new AlertBox.AlertParam(AlertBox.AlertType.CONFIRM, new Vector2(700f, 400f), NetTable.GetUITxt(DynamicEnvironment.IsClearWp ? "pvp_gameroom_weddingparty_success" : "pvp_gameroom_loveparty_success"), 32, "message_btn_confirm", "message_btn_cancel", string.Empty, string.Empty), delegate (AlertBox.UserSelect response)
            {
                this.isComplt = false;
                if (response == AlertBox.UserSelect.OK)
                {
                    this.Req_ChangePvpMission();
                }
                else
                {
                    GameLib.DynamicEnvironment.HadAlert = true;
                }
            });
        }

        GameLib.DynamicEnvironment.CurQualityMode = GameLib.UIHelper.QualityMode.NONE;
        this.isChangeCostume = false;
        this.isObWait = false;
        this.isCancelOut = false;
        // Started by name so that OnDisable can stop it by the same string.
        base.StartCoroutine("OnAvatarSetting");
        UISceneController.Instance.chatRefer.IsQuiet = false;
        UISceneController.Instance.chatRefer.SetMotionCallBack(new ChatRefer.OnReceiveMotionMacro(this.Avatar_Ctrl.OnBeginAvtarMotionByChatMacro));
        // Each listener added here is removed by key in both OnDisable and OnLeave, so a room
        // re-entered after either one registers cleanly again.
        CustomEventManager.AddEventListener(CustomEvt.REQ_ROOM_INVITE, new CustomEventManager.EventListener(this.SendHideInvitePeer));
        CustomEventManager.AddEventListener(CustomEvt.REQ_ROOM_INVITE_OB, new CustomEventManager.EventListener(this.HideObserver));
        CustomEventManager.AddEventListener(CustomEvt.REQ_OBSERVER_BAN, new CustomEventManager.EventListener(this.KickObserver));
        CustomEventManager.AddEventListener(CustomEvt.BE_COUPLE, new CustomEventManager.EventListener(this.OnCouple));
        CustomEventManager.AddEventListener(CustomEvt.BE_NICE, new CustomEventManager.EventListener(this.OnResultLikeUser));
        base.preve = this.pvpUILobby;
    }

    /// <summary>
    /// The couple mission of a cleared wedding or love party is done: the clear flags are reset,
    /// ready and begin are enabled again and the next mission is shown.
    /// </summary>
    private void Req_ChangePvpMission()
    {
        DynamicEnvironment.IsClearWp = false;
        DynamicEnvironment.IsClearLp = false;
        this.Status_UI.SetAbleReadyNBegin(true);
        // Stopping before starting keeps a single UpdateCoupleMission coroutine running even if
        // one is already active.
        base.StopCoroutine("UpdateCoupleMission");
        base.StartCoroutine("UpdateCoupleMission");
    }

    /// <summary>
    /// _useStemina is true only when energy use is enabled, the current energy reaches Min_en for
    /// this mode, and the mode is neither WEDDING nor LOVE_PARTY. For example, energy 30 against a
    /// minimum of 50 gives false whatever the mode. The UI also learns whether the team mode is
    /// BATTLE_PARTY.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private void CalcEnergyStatus()
    {
        this._useStemina = (GameLib.GameConfiguration.Instance.IsUseEN && GameLib.NetManager.energyStatus.energy >= this.Min_en(null));
        if (this._useStemina)
        {
            this._useStemina = (!this.IsThisMode(GameLib.UIHelper.PvpMode.WEDDING) && !this.IsThisMode(GameLib.UIHelper.PvpMode.LOVE_PARTY));
        }

        this.Status_UI.UpdateENUI(this._useStemina, this.info.teamMode == PVPLobby_NetHandler.PVPDataRoom.TeamMode.BATTLE_PARTY);
    }

    /// <summary>
    /// Applies only in quiet rooms. pData takes precedence, and pBattleData is compared only when
    /// pData is null. A missing stored battlePartyInfo counts as a change. If both arguments are
    /// null, nothing is treated as changed and the call does nothing.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void UpdateConfigsQuietAutoReady(PVPLobby_NetHandler.PVPDataRoom pData, PVPLobby_NetHandler.BattlePartyInfo pBattleData, BaseRoom.ConfigState pConfigState)
    {
        if (!this.info.isQuiet)
        {
            return;
        }

        bool dataChanged = false;
        if (pData != null)
        {
            dataChanged = (this.info != pData);
        }
        else if (pBattleData != null)
        {
            dataChanged = this.battlePartyInfo == null || !this.battlePartyInfo.Equals(pBattleData);
        }

        if (!dataChanged)
        {
            return;
        }

        this.UpdateConfigQuiet(pConfigState);
    }

    /// <summary>
    /// Stores the auto-ready setting only while the local player is READY. Otherwise the previous
    /// value is kept.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private void UpdateConfigQuiet(BaseRoom.ConfigState pConfigState)
    {
        BaseRoom.PlayerInfo playerInfo = PVPRoomHelper.GetMyPlayerInfo<PVPRoom.PVP_PlayerInfo>(this.playerList);
        if (playerInfo != null && playerInfo.state == BaseRoom.UserState.READY)
        {
            this._quietPlayerAutoReady = pConfigState;
        }
    }

    /// <summary>
    /// In a quiet room, a READY local player stores the setting and re-sends slot ready. A player
    /// who is not ready stores it only while one of the fire countdowns is active. A missing local
    /// player leaves it untouched.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private void InitFireCount(BaseRoom.ConfigState pConfigType)
    {
        if (!this.info.isQuiet)
        {
            return;
        }

        BaseRoom.PlayerInfo myPlayerInfo = PVPRoomHelper.GetMyPlayerInfo<PVPRoom.PVP_PlayerInfo>(this.playerList);
        if (myPlayerInfo == null)
        {
            return;
        }

        if (myPlayerInfo.state == BaseRoom.UserState.READY)
        {
            this._quietPlayerAutoReady = pConfigType;
            this.pvpNet.RequestSlotReady(true);
        }
        else if (!this._quietPlayerFire && !this._masterFire)
        {
            return;
        }

        this._quietPlayerAutoReady = pConfigType;
    }

    /// <summary>
    /// A quiet start is possible only for a non-master local player in a room of at least six, with
    /// no auto-ready setting held. For example, with six players, the local one IDLE and the other
    /// five READY, PVPRoomHelper.IsFireConditionQuietPlayer makes the decision. A non-idle local
    /// player never qualifies.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private void CheckQuietPlayerFire()
    {
        if (!this.info.isQuiet || this._quietPlayerAutoReady != BaseRoom.ConfigState.NONE)
        {
            this._quietPlayerFire = false;
            return;
        }

        BaseRoom.PlayerInfo myPlayerInfo = PVPRoomHelper.GetMyPlayerInfo<PVPRoom.PVP_PlayerInfo>(this.playerList);
        if (myPlayerInfo == null)
        {
            this._quietPlayerFire = false;
            return;
        }

        if (myPlayerInfo.state == BaseRoom.UserState.MASTER || this.playerList.Count < 6)
        {
            this._quietPlayerFire = false;
            return;
        }

        // Every other player in the list must have left IDLE, so one other idle player blocks the quiet start.
        bool canQuietFire = true;
        for (int i = 0; i < this.playerList.Count; i++)
        {
            if (this.playerList[i] != myPlayerInfo && this.playerList[i].state == BaseRoom.UserState.IDLE)
            {
                canQuietFire = false;
                break;
            }
        }

        if (canQuietFire && myPlayerInfo.state != BaseRoom.UserState.IDLE)
        {
            canQuietFire = false;
        }
        else if (canQuietFire && myPlayerInfo.state == BaseRoom.UserState.IDLE)
        {
            canQuietFire = PVPRoomHelper.IsFireConditionQuietPlayer<PVPRoom.PVP_PlayerInfo>(this.info, this.playerList);
        }

        bool quietPlayerFire = this._quietPlayerFire;
        // Comparing with the old value starts CoroutineHU only when the flag turns from false to
        // true, so repeated checks do not stack coroutines.
        this._quietPlayerFire = (canQuietFire && !this._systemLock);
        if (this._quietPlayerFire && this._quietPlayerFire != quietPlayerFire)
        {
            base.StartCoroutine("CoroutineHU");
        }
    }

    /// <summary>
    /// Clearing the flag here lets a later CheckQuietPlayerFire see a false-to-true edge and start
    /// the coroutine again.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private void StopQuietPlayerFireTimer()
    {
        this._quietPlayerFire = false;
        if (this._quietPlayerAutoReady != BaseRoom.ConfigState.NONE)
        {
            this._quietPlayerAutoReady = BaseRoom.ConfigState.NONE;
        }

        base.StopCoroutine("CoroutineHU");
    }

    /// <summary>
    /// Applies only to the local MASTER in a room of at least six, outside the WEDDING and
    /// LOVE_PARTY modes, and not while a quiet room holds an auto-ready setting.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private void CheckMasterFire()
    {
        if (this.IsThisMode(GameLib.UIHelper.PvpMode.WEDDING) || this.IsThisMode(GameLib.UIHelper.PvpMode.LOVE_PARTY) || (this.info.isQuiet && this._quietPlayerAutoReady != BaseRoom.ConfigState.NONE))
        {
            this._masterFire = false;
            return;
        }

        BaseRoom.PlayerInfo myPlayerInfo = PVPRoomHelper.GetMyPlayerInfo<PVPRoom.PVP_PlayerInfo>(this.playerList);
        if (myPlayerInfo == null || myPlayerInfo.state != BaseRoom.UserState.MASTER || this.playerList.Count < 6)
        {
            this._masterFire = false;
            return;
        }

        bool noIdlePlayer = true;
        bool isLonely = true;
        for (int i = 0; i < this.playerList.Count; i++)
        {
            if (this.playerList[i].state == BaseRoom.UserState.IDLE)
            {
                noIdlePlayer = false;
                break;
            }
        }

        // isLonely is an out value from GetBeginErrorMsg. A true isLonely or any non-empty message
        // blocks the start, as does any IDLE player or a system lock.
        string beginErrorMsg = PVPRoomHelper.GetBeginErrorMsg<PVPRoom.PVP_PlayerInfo>(this.info, this.playerList, out isLonely);
        bool masterFire = this._masterFire;
        this._masterFire = (noIdlePlayer && !isLonely && string.IsNullOrEmpty(beginErrorMsg) && !this._systemLock);
        // As with the quiet check, CoroutineTurnOver starts only when _masterFire turns from false
        // to true.
        if (this._masterFire && this._masterFire != masterFire)
        {
            base.StartCoroutine("CoroutineTurnOver");
        }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void StopMasterFireTimer()
    {
        // Resetting the flag lets the next CheckMasterFire restart the countdown.
        this._masterFire = false;
        base.StopCoroutine("CoroutineTurnOver");
    }

    /// <summary>
    /// Going back is disabled first and re-enabled on every path that ends here. A seated player is
    /// blocked by the system lock, or by being READY on a playing team, and sees an alert. Other
    /// seated players and observers leave through DoReqExitProcess. Anyone who is neither goes
    /// straight back to Main.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public override void OnPrevLeave(Action onCallBack = null)
    {
        UISceneController.Instance.IsAllowMoveBack = false;
        BaseRoom.PlayerInfo myPlayerInfo = PVPRoomHelper.GetMyPlayerInfo<PVPRoom.PVP_PlayerInfo>(this.playerList);
        bool isObserver = PVPRoomHelper.isMyObserverInfo(this.observerUserList);
        if (myPlayerInfo != null)
        {
            string text = string.Empty;
            if (this._systemLock)
            {
                text = NetTable.GetUITxt("pvproom_start_not_use");
            }
            else if (myPlayerInfo.state == BaseRoom.UserState.READY && myPlayerInfo.team != BaseRoom.Team.NOT_PLAY)
            {
                text = NetTable.GetUITxt("pvproom_ready_not_use");
            }

            if (!string.IsNullOrEmpty(text))
            {
                UISceneController.Instance.AlertBox(new AlertBox.AlertParam(AlertBox.AlertType.CONFIRM, new Vector2(700f, 500f), text, 32, "message_btn_confirm", "message_btn_cancel", string.Empty, string.Empty), null);
                UISceneController.Instance.IsAllowMoveBack = true;
            }
            else
            {
                base.StartCoroutine("DoReqExitProcess");
            }
        }
        else if (!isObserver)
        {
            this.DoBack();
            UISceneController.Instance.ChangeScene(UISceneController.Scene.Main, true, null, false);
        }
        else
        {
            if (isObserver)
            {
                base.StartCoroutine("DoReqExitProcess");
            }
        }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public override void OnUpdateCurrentChannel(uint pWhere, int pNumber)
    {
        // Any running exit coroutine is stopped first, so at most one DoReqExitProcess runs when
        // it is restarted for pWhere 2. Any other value returns through DoBack.
        base.StopCoroutine("DoReqExitProcess");
        if (pWhere == 2u)
        {
            base.StartCoroutine("DoReqExitProcess");
        }
        else
        {
            this.DoBack();
        }
    }

    /// <summary>
    /// Clears the pending stage target and finish mode, and adds the main lobby as the previous
    /// page when the current page has none. It then resets the system lock and the one-game start
    /// setting, hides alerts and the UDP loader, and returns to main.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private void DoBack()
    {
        BaseStageForm<NetStageForm>.EnterTo = null;
        DynamicEnvironment.SetFinishMode(UIHelper.GameMode.NONE);
        if (UISceneController.Instance.current.preve == null)
        {
            UISceneController.Instance.AddPrevPage(UISceneController.Page.MAIN_PAGE_LOBBY);
        }

        this._systemLock = false;
        this._OneGameStartSetting = false;
        UISceneController.Instance.HideAlert();
        UISceneController.Instance.UDPLoader(false);
        UISceneController.Instance.IsAllowMoveBack = true;
        UISceneController.Instance.BackToMain(true);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    protected override void OnDisable()
    {
        base.StopCoroutine("OnAvatarSetting");
        base.StopCoroutine("OnWaitUpdateCoupleSeq");
        base.StopCoroutine("UpdateCoupleMission");
        // Both teardown paths call OnReceiveObserverAction before the room's event keys are
        // removed.
        this.OnReceiveObserverAction();
        if (UISceneController.Isable())
        {
            UISceneController.Instance.chatRefer.IsQuiet = false;
            UISceneController.Instance.chatRefer.ClosePopup();
        }

        CustomEventManager.RemoveKey(CustomEvt.REQ_ROOM_INVITE);
        CustomEventManager.RemoveKey(CustomEvt.REQ_ROOM_INVITE_OB);
        CustomEventManager.RemoveKey(CustomEvt.REQ_OBSERVER_BAN);
        CustomEventManager.RemoveKey(CustomEvt.BE_COUPLE);
        CustomEventManager.RemoveKey(CustomEvt.BE_NICE);
    }

    /// <summary>
    /// Full teardown: listeners and popups are closed, pooled curtain objects are returned by the
    /// prefab name, and the avatar and status parts are told to leave. All lists are cleared, and
    /// the room info is replaced with an empty RoomInfo before the next OnEnter.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public override void OnLeave()
    {
        CustomEventManager.RemoveKey(CustomEvt.REQ_ROOM_INVITE);
        CustomEventManager.RemoveKey(CustomEvt.REQ_ROOM_INVITE_OB);
        CustomEventManager.RemoveKey(CustomEvt.REQ_OBSERVER_BAN);
        CustomEventManager.RemoveKey(CustomEvt.BE_COUPLE);
        CustomEventManager.RemoveKey(CustomEvt.BE_NICE);
        base.StopCoroutine("OnWaitUpdateCoupleSeq");
        this.OnReceiveObserverAction();
        SingletonWithMono<PopupManager>.Instance.ClosePopup();
        UISceneController.Instance.chatRefer.ExpandWindowType = ChatRefer.WINDOW_TYPE.MAIN_EXPEND;
        UISceneController.Instance.chatRefer.IsQuiet = false;
        UISceneController.Instance.chatRefer.ClosePopup();
        SingletonWithMono<PoolManager>.Instance.PushAllKey(this.pref_Curtain.name);
        this.Avatar_Ctrl.OnLeave();
        this.Status_UI.OnLeave();
        this.playerList.Clear();
        this.observerInfoList.Clear();
        this.observerUserList.Clear();
        this.changeCpstumePool.Clear();
        this._reserveOrder = 0u;
        this.bRecvPlay = false;
        base.gameObject.SetActive(false);
        this.info = new BaseRoom.RoomInfo();
        DynamicEnvironment.ChanceLevel = 0;
        if (this.vehiclePopup != null)
        {
            this.vehiclePopup.currentVehicle = string.Empty;
        }
    }

    /// <summary>
    /// OnEnter continues only when this returns true.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private bool IsCorrectVersion()
    {
        return GameLib.DynamicEnvironment.CheckBundleMsgRestart();
    }
}
