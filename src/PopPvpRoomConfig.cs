/*
 * Popup for editing an existing PvP room's settings. OnInitialized snapshots the incoming room and
 * battle-party data into working copies and remembers the previous mode and lock state. The Room,
 * Crew, Music, Phase and Stage panels each receive this popup and edit those copies through its
 * properties. UpdateShowTab switches which tabs are visible when the mode changes. EndMessage
 * checks the edits, applies mode-dependent corrections, sends every field to the server in one
 * request and closes the popup.
 */
using GameLib;
using System;
using UnityEngine;
using UnityEngine.UI;
using static GameLib.UIHelper;

public class PopPvpRoomConfig : UIBasePopup
{
    public Button[] btnTabs;
    public ButtonGroup btnGroup;

    public RectTransform backGray;
    public PVPConfigRoom configRoom;
    public PVPConfigCrew configCrew;
    public PVPConfigMusic configMusic;
    public PVPConfigPhase configPhase;
    public PVPConfigStage configStage;
    public ButtonFxSound btnOK;
    public ButtonFxSound btnCancel;

    /// <summary>
    /// Values follow the order of btnTabs, so (int)Tab indexes the matching button.
    /// </summary>
    public enum Tab { Room, Crew, Music, Phase, Stage }
    public BaseRoom.RoomInfo roomInfo;
    public PVPLobby_NetHandler.BattlePartyInfo battlePartyInfo;
    /// <summary>
    /// These properties write straight into roomInfo, the working copy, casting enums to the uint
    /// fields it stores.
    /// </summary>
    public PvpMode RoomMode { get => roomInfo.GetMode; set => roomInfo.Mode = (uint)value; }
    public PVPLobby_NetHandler.PVPDataRoom.TeamMode TeamMode { get => roomInfo.teamMode; set => roomInfo.teamMode = value; }
    public UIHelper.PvpCategory RoomCategory { get => roomInfo.GetCate; set => roomInfo.Cate = (uint)value; }
    public Phase RoomPhase { get => (Phase)roomInfo.Phase; set => roomInfo.Phase = (uint)value; }
    public string RoomMusic { get => roomInfo.music; set => roomInfo.music = value; }
    public string RoomStage { get => roomInfo.stage; set => roomInfo.stage = value; }
    public string Password { get => password; set => password = value; }
    public int MusicBPM { get => bpm_idx; set => bpm_idx = value; }

    private PVPUINetController pvpUINet;

    private bool isInit;
    private bool isBeforePassword;
    private string password;

    /// <summary>
    /// Mode and lock state when the popup opened; EndMessage compares the edited room against
    /// these.
    /// </summary>
    private PvpMode beforePvPMode;

    private int bpm_idx;
    [HideInInspector] public bool isShowPhase;

    private Func<bool, string, bool> IsAbleFun;
    protected override void Awake()
    {
        base.Awake();
        btnCancel.onClick.AddListener(SingletonWithMono<PopupManager>.Instance.ClosePopup);

        btnOK.onClick.AddListener(EndMessage);
        btnGroup.SetCallback(OnTabSelected);
    }


    public void OnInitialized(BaseRoom.RoomInfo pRoominfo, PVPLobby_NetHandler.BattlePartyInfo pBattleInfo, PVPUINetController p_pvpNet, Func<bool, string, bool> pIsAbleFun)
    {
        isShowPhase = false;
        beforePvPMode = pRoominfo.GetMode;
        isBeforePassword = pRoominfo.isPassLock;
        // A new RoomInfo is built from the caller's room so edits stay here until EndMessage sends
        // them.
        roomInfo = new BaseRoom.RoomInfo(pRoominfo);
        roomInfo.VipColorToArrayValue();

        battlePartyInfo = new PVPLobby_NetHandler.BattlePartyInfo(pBattleInfo, roomInfo.GetMode);
        pvpUINet = p_pvpNet;
        IsAbleFun = pIsAbleFun;

        // Password is cleared on every open, so an already-locked room starts with an empty field.
        password = string.Empty;

        // The popup is reused, so the sub-panels are initialised once and only rebuilt on later
        // opens.
        if (!isInit)
        {
            configRoom.OnInitialize(this);
            configCrew.OnInitialize(this);
            configMusic.OnInitialize(this);
            configPhase.OnInitialize(this);
            configStage.OnInitialize(this);
            isInit = true;
        }

        btnGroup.ShowFirst(0);
        configRoom.BuildElement();
    }

    public void UpdateShowTab()
    {
        bool showCrew = RoomMode.ContainEqualss(UIHelper.PvpMode.BATTLE_PARTY, UIHelper.PvpMode.FAM_BATTLE_PARTY, UIHelper.PvpMode.COUPLE_BATTLE_PARTY);

        // The loop covers Crew, Music and Phase only, since the bound is < Stage; the Room and
        // Stage buttons are left as they are.
        for(Tab showTab = Tab.Crew; showTab < Tab.Stage; showTab ++)
        {
            int idx = (int)showTab;
            Button showBtn = btnTabs[idx];

            switch (showTab)
            {
                case PopPvpRoomConfig.Tab.Crew:
                    showBtn.gameObject.SetActive(showCrew);
                    break;

                case PopPvpRoomConfig.Tab.Phase:
                case PopPvpRoomConfig.Tab.Music:
                    showBtn.gameObject.SetActive(!showCrew);
                    break;
            }
        }

        isShowPhase = false;
        configStage.BuildElement();

        // In battle-party modes the crew panel is told about the new mode so it can refresh its
        // data.
        if (showCrew)
        {
            battlePartyInfo.pvpMode = RoomMode;
            configCrew.ChangeModeEvent();
        }
    }

    public void EndMessage()
    {
        // A password is demanded only when the lock is newly switched on; a room that was already
        // locked may be sent with an empty password.
        if (!isBeforePassword && roomInfo.isPassLock)
        {
            if (string.IsNullOrEmpty(password))
            {
                UISceneController.Instance.ShowAlertBox(AlertBox.AlertParam.alertParam_confirm_800_350.SetContentsByUIKey("pvproom_create_err"), null);
                return;
            }
        }

        //동호회 옵저버모드 변경
        if (RoomMode == UIHelper.PvpMode.CLUB && roomInfo.observerMode != PVPLobby_NetHandler.PVPDataRoom.ObserverMode.NOT_ALLOW)
            roomInfo.observerMode = PVPLobby_NetHandler.PVPDataRoom.ObserverMode.NOT_ALLOW;

        //the 분조로 바뀌면 못하는 bpm 인경우.
        if (RoomMode == UIHelper.PvpMode.BEATUP && !PVPRoomHelper.CheckBeatUpMusic(roomInfo.music))
            configMusic.NewRandMusic();

        // Phase corrections run only if the mode changed while the phase panel was not shown.
        // Example: BATTLE_PARTY to BEATUP passes the outer test, and BEATUP is not a battle mode,
        // so the default phase is set. BATTLE_PARTY to FAM_BATTLE_PARTY is skipped because both
        // are battle modes.
        if (beforePvPMode != RoomMode && !isShowPhase)
        {
            if (PhaseModeCheckDefault(beforePvPMode) || NowPhaseModeCheckDefault(RoomMode))
            {
                if (!(PhaseModeCheckBattle(beforePvPMode) && PhaseModeCheckBattle(RoomMode)))
                    if (!PhaseModeCheckBattle(RoomMode))
                        configPhase.SetDefaultPhase();
            }

            if (TeamModeCheckDefault(beforePvPMode) || TeamModeCheckDefault(RoomMode))
            {
                configPhase.CheckMode(false);
            }
        }

        // Colours are sent as index + 1, booleans as 1 or 0, and a null password as an empty
        // string.
        pvpUINet.RequestChangePVPRoomConfig((Byte)RoomMode, (Byte)RoomCategory, roomInfo.topic, (Byte)(roomInfo.isPassLock ? 1 : 0), password ?? string.Empty,
            (Byte)(roomInfo.bgColor + 1), (Byte)(roomInfo.txtColor + 1), (Byte)roomInfo.observerMode, (Byte)(roomInfo.isQuiet ? 1 : 0), roomInfo.stage, roomInfo.music,
            (Byte)MusicBPM, (Byte)RoomPhase, (Byte)TeamMode, (Byte)battlePartyInfo.CrewGroup, (Byte)battlePartyInfo.Crew);

        SingletonWithMono<PopupManager>.Instance.ClosePopup();
    }

    private bool PhaseModeCheckBattle(PvpMode pMode)
    {
        return pMode.ContainEqualss(UIHelper.PvpMode.BATTLE_PARTY, UIHelper.PvpMode.FAM_BATTLE_PARTY, UIHelper.PvpMode.COUPLE_BATTLE_PARTY);
    }
    private bool PhaseModeCheckDefault(PvpMode pMode)
    {
        return pMode.ContainEqualss(UIHelper.PvpMode.BATTLE_PARTY, UIHelper.PvpMode.FAM_BATTLE_PARTY, UIHelper.PvpMode.COUPLE_BATTLE_PARTY, UIHelper.PvpMode.BEATUP, UIHelper.PvpMode.BUBBLE);
    }
    private bool NowPhaseModeCheckDefault(PvpMode pMode)
    {
        return pMode.ContainEqualss(UIHelper.PvpMode.BEATUP, UIHelper.PvpMode.BUBBLE);
    }
    private bool TeamModeCheckDefault(PvpMode pMode)
    {
        return pMode.ContainEqualss(UIHelper.PvpMode.CLUB, UIHelper.PvpMode.COUPLE, UIHelper.PvpMode.FAM_BATTLE_PARTY, UIHelper.PvpMode.BATTLE_PARTY, UIHelper.PvpMode.COUPLE_BATTLE_PARTY);
    }

    /// <summary>
    /// The second check runs only if IsAbleFun(false, "") returns true; the group request needs
    /// both.
    /// </summary>
    public void UpdateBT(int pGroup)
    {
        if (IsAbleFun(false, string.Empty) && DynamicEnvironment.CheckBundleMsgRestart())
            pvpUINet.RequestHideBattlePartyGroupInfo(pGroup, (int)roomInfo.Mode);
    }

    /// <summary>
    /// Hands the cleared group data to the crew panel first, then asks the server to hide
    /// battle-party info.
    /// </summary>
    public void OnRecvClearInfo(PVPLobby_NetHandler.BattlePartyGroupInfo pInfo)
    {
        configCrew.OnRecvClearInfo(pInfo);
        pvpUINet.RequestHideBattlePartyInfo();
    }

    public void ActiveBtnConfirm(bool pIsActive)
    {
        // Hides the OK button and also blocks clicks on it.
        btnOK.SetActiveObject(pIsActive);
        btnOK.interactable = pIsActive;
    }

    void OnTabSelected(int idx)
    {
        // Index 2, the Music position in Tab, gets a gray backing 380 high; every other index gets
        // 434. The width is kept.
        backGray.sizeDelta = new Vector2(backGray.sizeDelta.x, idx == 2 ? 380 : 434);
    }
}
