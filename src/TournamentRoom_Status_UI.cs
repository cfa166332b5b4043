/*
 * Runs the status panel of a tournament matching room. Init slides four toolbar groups in, rewires
 * the buttons and starts a looping spinner. Each OnRefreshROOM sets the point-type flag first,
 * then redraws the background, the point table, the info text and the team button, and starts a
 * coroutine that waits for the GetPlayers delegate before updating the begin/ready button.
 * UpdateUI_RemainTime sets bAble, which stops the spinner and blocks the quality popup once the
 * time goes negative. OnLeave stops the named coroutines and hides the panels.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using GameLib;
using static GameLib.UIHelper;

public class TournamentRoom_Status_UI : BaseRoomStatus
{
    [SerializeField]
    public Text[] txtObtainPointSlots;

    [SerializeField]
    public Text txtFound;

    [SerializeField]
    public Text txtStartRemainTime;

    [SerializeField]
    public Button btnObtainPointList;

    [SerializeField]
    public GameObject[] objObtainPointSlots;

    [SerializeField]
    public GameObject objSearch;

    [SerializeField]
    public GameObject objSpin;

    [SerializeField]
    public GameObject panelObtainPoint;

    [SerializeField]
    public RectTransform rectSearch;

    [SerializeField]
    public RectTransform rectSpinParent;

    [SerializeField]
    public RectTransform rectObtainPointArrow;

    [SerializeField]
    public RectTransform rectObtainPointBg;

    /// <summary>
    /// True when the room's tournType is 0. It hides the real stage, music and BPM and shows the
    /// point table. UpdateUI_Info and UpdateUI_MusicInfo read it, so it must be set before they
    /// run.
    /// </summary>
    private bool bTournamentPointType;

    /// <summary>
    /// Cleared when the remaining time is negative. It starts as false, so the quality button shows
    /// the alert until the first non-negative time arrives.
    /// </summary>
    private bool bAble;

    /// <summary>
    /// The number of seated players (Seq &gt; 0) the point table was last built for. An unchanged
    /// count skips the rebuild.
    /// </summary>
    private int _playerCnt;

    /// <summary>
    /// `new` hides the base class member of the same name, so code that uses the base type's field
    /// does not see this delegate. Init sets it to null and other code assigns it.
    /// </summary>
    public new BaseRoom.GetPlayerList<BaseRoom.PlayerInfo> GetPlayers;

    /// <summary>
    /// The order matters. InitTween fills _tweenObjs before OnEnterTween walks it, and SetBtn_Clear
    /// runs before SetBtn_Action so that repeated Inits do not stack listeners.
    /// </summary>
    public override void Init()
    {
        bInitBg = false;
        foldingInfo = true;
        GetPlayers = null;
        GetRoomInfo = null;

        InitTween();
        OnEnterTween();
        SetBtn_Clear();
        SetBtn_Action();
        // The coroutine is started by string name, so StopCoroutine("ShowLoadingAnim") in OnLeave
        // and UpdateUI_RemainTime can stop it.
        StartCoroutine("ShowLoadingAnim");
    }

    public override void OnLeave()
    {
        // StopCoroutine with a string stops only coroutines that were started with that same
        // string name.
        StopCoroutine("LockDownTimer");
        StopCoroutine("ShowCancleObject");
        StopCoroutine("ShowLoadingAnim");

        txtStartRemainTime.text = string.Empty;
        glowing = false;
        rectObtainPointArrow.localScale = Vector3.one;
        panelObtainPoint.SetActive(false);
        // Emptying the list lets the next InitTween add the four objects again.
        _tweenObjs.Clear();
        overUI.SetActive(false);
    }

    public override void OnRefreshROOM(BaseRoom.RoomInfo pInfo, bool pSystemLock, bool pPlayer)
    {
        cur_mode = pInfo.GetMode;

        UpdateUI_BG();
        // Runs before UpdateUI_Info so the stage and music text use the current point-type flag.
        UpdateUI_TournamentObtainPoint(pInfo.tournType == 0u);
        UpdateUI_Info(pInfo.teamMode, pInfo.stage, pInfo.music, (GameLib.UIHelper.Phase)pInfo.Phase, pInfo.Mode);
        UpdateUI_TeamBTN(pInfo.teamMode, pInfo.Mode);
        // A new waiter starts on every refresh. Each one finishes once GetPlayers is assigned.
        StartCoroutine(OnWaitAvatarRefreshROOM());
    }

    IEnumerator OnWaitAvatarRefreshROOM()
    {
        BaseRoom.PlayerInfo player;
        // Init sets GetPlayers to null, so this loop waits, one frame at a time, until the owner
        // supplies the player list.
        while (GetPlayers == null)
            yield return WaitSecond.EndOfFrame;

        yield return WaitSecond.EndOfFrame;

        player = PVPRoomHelper.GetMyPlayerInfo<BaseRoom.PlayerInfo>(GetPlayers());
        if (player != null)
            UpdateUI_BeginNReadyBtn(player.state);
    }

    #region Init UI
    private void InitTween()
    {
        // This guard keeps the objects from being added twice when Init runs again without OnLeave
        // clearing the list.
        if (_tweenObjs.Count == 0)
        {
            _tweenObjs.Add(objHotkey);
            _tweenObjs.Add(objMacro);
            _tweenObjs.Add(objEmot);
            _tweenObjs.Add(roomBottom);
        }

        overUI.SetActive(true);
    }

    private void OnEnterTween()
    {
        for (int i = 0; i < _tweenObjs.Count; ++i)
        {
            int startIdx = i;
            // Entering uses position, time and delay index i + 1, and leaving uses index i. The
            // arrays therefore need Count + 1 entries. For example, objHotkey (i = 0) enters with
            // entry 1 and leaves with entry 0.
            int targetIdx = i + 1;
            // Cancelling first stops a running tween from fighting the new one.
            LeanTween.cancel(_tweenObjs[startIdx]);
            RectTransform objRect = _tweenObjs[startIdx].GetComponent<RectTransform>();
            // The object snaps to its start position so the spring ease always starts from the
            // same place.
            objRect.anchoredPosition = POS_ORG[targetIdx];

            LeanTween.move(objRect, POS_MOVE[targetIdx], MOVE_TIME[targetIdx]).setDelay(MOVE_DELAY[targetIdx]).setEase(LeanTweenType.easeSpring);
        }
    }

    private void OnLeaveTween()
    {
        for (int i = 0; i < _tweenObjs.Count; ++i)
        {
            int startIdx = i;
            LeanTween.cancel(_tweenObjs[startIdx]);
            RectTransform objRect = _tweenObjs[startIdx].GetComponent<RectTransform>();
            objRect.anchoredPosition = POS_MOVE[startIdx];

            LeanTween.move(objRect, POS_ORG[startIdx], MOVE_TIME[startIdx]).setDelay(MOVE_DELAY[startIdx]).setEase(LeanTweenType.easeSpring);
        }
    }

    /// <summary>
    /// The spinner turns 3.5 degrees clockwise per frame. When z reaches -360 or less (after 103
    /// frames it is -360.5), it resets to 0. Meanwhile the search icon tilts slightly and then
    /// rocks back.
    /// </summary>
    IEnumerator ShowLoadingAnim()
    {
        float speed = -360f;
        float addAngle = 3.5f;
        float maxAddAngle = 0.10f;

        rectSpinParent.anchoredPosition = Vector2.zero;
        float z = 0f;
        float bgZ = 0f;

        while (true)
        {
            yield return WaitSecond.EndOfFrame;

            if (z <= speed) z = 0f;
            z -= addAngle;
            // While z is at or above -90, bgZ drops by 0.1 per frame. That is 25 frames, from -3.5
            // to -87.5, for about -2.5 degrees. For the rest of the turn it climbs back by 0.1
            // while it is still at or below 0.
            if (z >= speed / 4f)
                bgZ -= maxAddAngle;
            else if (bgZ <= 0f)
                bgZ += maxAddAngle;

            rectSearch.localEulerAngles = new Vector3(rectSearch.localEulerAngles.x, rectSearch.localEulerAngles.y, bgZ);
            rectSpinParent.localEulerAngles = new Vector3(rectSpinParent.localEulerAngles.x, rectSpinParent.localEulerAngles.y, z);

            // Every frame the search object is moved to the spinner's world position.
            objSearch.transform.position = objSpin.transform.position;
        }
    }
    #endregion

    #region Update UI
    private void UpdateUI_BG()
    {
        // This runs only on the first refresh after Init, because Init clears bInitBg.
        if (bInitBg) return;
        bInitBg = true;

        // The shift is 80% of how much shorter the canvas is than CANVAS_HEIGHT. For example, a
        // canvas 100 units short gives 80, so y becomes -70 + 80 = 10. A taller or equal canvas
        // leaves the position alone.
        float reviseHeight = (CANVAS_HEIGHT - rectCanvas.sizeDelta.y) * 0.8f;

        if (reviseHeight > 0)
            background.GetComponentAndEvent<RectTransform>(rect =>
            {
                Vector2 anchorOrg = rect.anchoredPosition;
                anchorOrg.y = -70f + reviseHeight;

                rect.anchoredPosition = anchorOrg;
                // The avatar UI is given the same anchored position as the background.
                rectAvatarUI.anchoredPosition = anchorOrg;
            });
    }

    public override void UpdateUI_Info(PVPLobby_NetHandler.PVPDataRoom.TeamMode pTeamMode, string pStage, string pMusic, GameLib.UIHelper.Phase pPhase, uint pMode)
    {
        string strModeValue = TournamentHelper.GetModeToString((int)pMode);

        // Text is assigned only when it changes, which avoids needless text rebuilds. The other
        // fields below follow the same pattern.
        if (txtMode.text != strModeValue)
            txtMode.text = strModeValue;

        var pvpMode = (PvpMode)pMode;
        string txtTeamStr = string.Empty;
        string txtPhaseStr = string.Empty;
        // Point-type rooms show a fixed stage title instead of the room's real stage.
        string txtStageStr = bTournamentPointType ? NetTable.GetObjTxtTitle("stage_00_0") : NetTable.GetObjTxtTitle(pStage);
        // Team modes not listed here leave the team text empty and the colour unchanged.
        switch (pTeamMode)
        {
            case PVPLobby_NetHandler.PVPDataRoom.TeamMode.BATTLE_PARTY:
                txtTeamStr = NetTable.GetUITxt("battleparty_room_team");
                sprSetTeamMode.color = ClubColor;
                break;
            case PVPLobby_NetHandler.PVPDataRoom.TeamMode.TEAM:
                // TEAM mode is split further by PvpMode into the wedding, love-party and plain
                // team labels.
                txtTeamStr = (pvpMode == PvpMode.WEDDING) ?
                    NetTable.GetUITxt("pvp_gameroom_info_weddingparty") :
                        (pvpMode == PvpMode.LOVE_PARTY) ?
                            NetTable.GetUITxt("pvp_gameroom_info_loveparty") :
                                NetTable.GetUITxt("pvp_gameroom_info_team");
                sprSetTeamMode.color = TeamColor;
                break;
            case PVPLobby_NetHandler.PVPDataRoom.TeamMode.SOLO:
                txtTeamStr = NetTable.GetUITxt("pvp_gameroom_info_solo");
                sprSetTeamMode.color = SoloColor;
                break;
            case PVPLobby_NetHandler.PVPDataRoom.TeamMode.CLUB:
                txtTeamStr = NetTable.GetUITxt("pvp_gameroom_info_club");
                sprSetTeamMode.color = ClubColor;
                break;
        }

        // Modes 3 and 33 use the "_b_" key family. The phase is padded to two digits, so phase 2
        // becomes "..._02".
        string strPhaseKey = (pMode == 3u || pMode == 33u) ?
            string.Format("pvp_gameroom_setting_notelevel_b_{0:D2}", (int)pPhase) :
                string.Format("pvp_gameroom_setting_notelevel_{0:D2}", (int)pPhase);
        txtPhaseStr = NetTable.GetUITxt(strPhaseKey);

        if (txtTeam.text != txtTeamStr) txtTeam.text = txtTeamStr;
        if (txtStage.text != txtStageStr)
        {
            txtStage.text = txtStageStr;
        }
        if (txtPhase.text != txtPhaseStr)
        {
            txtPhase.text = txtPhaseStr;
        }

        UpdateUI_MusicInfo(pMusic);
    }

    public override void UpdateUI_MusicInfo(string pMusic)
    {
        string txtMusicStr = string.Empty;
        string txtBpmStr = string.Empty;

        if (bTournamentPointType)
        {
            // In point-type rooms the song name is replaced by a label keyed on its BPM band, and
            // the BPM is hidden. An unknown music id is shown as it is.
            MusicParam curParam = NetTable.GetMusicParam(pMusic);
            txtMusicStr = (null != curParam) ?
                NetTable.GetUITxt(string.Format("pvp_gameroom_info_musiclist_{0}", PVPRoomHelper.GetMusicRandomKeyByBpm(curParam.bpm))) : pMusic;
            txtBpmStr = "??? BPM";
        }
        else
        {
            MusicParam curParam = NetTable.GetMusicParam(pMusic);
            txtMusicStr = (null != curParam) ? (string.Format("{0} - {1}", curParam.artist, curParam.songname)) : pMusic;
            // Known songs show their rounded BPM, so 127.6 becomes "128 BPM". Unknown ones show
            // "??? BPM".
            txtBpmStr = (null != curParam) ? (string.Format("{0} BPM", Mathf.RoundToInt(curParam.bpm))) : "??? BPM";
        }

        if (txtMusic.text != txtMusicStr)
            txtMusic.text = txtMusicStr;

        if (txtBpm.text != txtBpmStr)
            txtBpm.text = txtBpmStr;
    }

    public override void UpdateUI_SummaryInfo(string pRoomName, int pRoomNum, uint pCate, bool pVip, uint pBGColor, uint pTxtColor)
    {
        // The category is padded to two digits for the key, so category 5 becomes
        // "pvp_category_05".
        string txtCateStr = NetTable.GetUITxt(string.Format("pvp_category_{0:D2}", pCate));

        if (!txtCate.text.Equals(txtCateStr)) txtCate.text = txtCateStr;

        if (pVip == true)
        {
            // The glowing flag keeps a VIP room from starting OnFxVip more than once. A non-VIP
            // update clears the flag and stops the effect.
            if (!glowing)
            {
                glowing = true;
                StartCoroutine("OnFxVip");
            }
        }
        else
        {
            if (pVip == false)
            {
                glowing = false;
                StopCoroutine("OnFxVip");
                return;
            }
        }
    }

    public override void UpdateUI_TeamBTN(PVPLobby_NetHandler.PVPDataRoom.TeamMode pTeamMode, uint pMode)
    {
        // Modes 31 and above keep the button and label it with the mode name. Lower modes hide it.
        if (pMode >= 31)
        {
            btnTeamBT.GetComponentInChildren<Text>().text = TournamentHelper.GetModeToString((int)pMode);
            return;
        }

        btnTeamBT.gameObject.SetActive(false);
    }
    #endregion

    #region local btn
    /// <summary>
    /// These listeners are cleared; for macro, emoticon and hot-chat only this panel's own handlers
    /// are removed before being added again on every Init.
    /// </summary>
    private void SetBtn_Clear()
    {
        btnMacro.onClick.RemoveListener(OnClickMacroBtn);
        btnEmot.onClick.RemoveListener(OnClickEmotBtn);
        btnHotChat.onClick.RemoveListener(OnClickHotChatBtn);
        btnQuality.onClick.RemoveAllListeners();
        btnObtainPointList.onClick.RemoveAllListeners();
        // These listeners are removed wholesale. The blocker's lambda is a new delegate on every
        // Init, so it could not be removed on its own.
        preventTopPanel.GetComponent<Button>().onClick.RemoveAllListeners();
    }

    private void SetBtn_Action()
    {
        btnMacro.onClick.AddListener(OnClickMacroBtn);
        btnEmot.onClick.AddListener(OnClickEmotBtn);
        btnHotChat.onClick.AddListener(OnClickHotChatBtn);
        btnQuality.onClick.AddListener(OnClickQualityBtn);
        btnObtainPointList.onClick.AddListener(OnClickTournamentObtainPointList);

        // A click on the top blocker reports false with no payload to onValidFun.
        preventTopPanel.GetComponent<Button>().onClick.AddListener(() => { onValidFun(false, null); });
    }
    #endregion

    public void UpdateUI_RemainTime(int pRemainTime)
    {
        // Zero still counts as valid. Only negative values disable the room actions.
        bAble = pRemainTime >= 0 ? true : false;
        if (!bAble)
        {
            StopCoroutine("ShowLoadingAnim");
            // If the quality popup is open when time runs out, it is closed and the same alert the
            // quality button shows is displayed. The countdown text keeps its last value.
            if (SingletonWithMono<PopupManager>.Instance.IsCurrentOpend<PopPvpSetEffectQuality>())
            {
                SingletonWithMono<PopupManager>.Instance.ClosePopup();
                UISceneController.Instance.AlertBox(AlertBox.AlertParam.alertParam_confirm_700_400
                    .SetContentsByUIKey("gm_tournament_matchingroom_02_00"),
                    null);
            }
            return;
        }

        txtStartRemainTime.text = string.Format(NetTable.GetUITxt("gm_tournament_matchingroom_00_01"), pRemainTime);
    }

    public void UpdateUI_TournamentObtainPoint(bool pIsPointType)
    {
        bTournamentPointType = pIsPointType;
        btnObtainPointList.gameObject.SetActive(bTournamentPointType);
        if (false == bTournamentPointType) return;

        // A null delegate is treated as an empty list. Only entries with Seq > 0 count as players.
        var pb = GetPlayers == null ? new List<BaseRoom.PlayerInfo>() : GetPlayers();
        var objs = new List<BaseRoom.PlayerInfo>();

        if (pb != null)
            for (int i = 0; i < pb.Count; ++i)
                if (pb[i].Seq > 0) objs.Add(pb[i]);

        // The table is rebuilt only when the player count changes. The button visibility above is
        // still updated on every call.
        if (objs.Count == 0 || _playerCnt == objs.Count) return;

        _playerCnt = objs.Count;

        int[] arrPoints;

        // A team index of 0 uses the solo table, indexed by player count minus one and clamped to
        // the last slot. For example, 5 players with 4 slots gives index 3.
        if (DynamicEnvironment.TournamentTeamIdx == 0)
        {
            int maxCnt = objObtainPointSlots.Length;
            int obtainIdx = objs.Count <= 0 ? 0 : objs.Count - 1;
            arrPoints = TournamentHelper.SINGLE_OBTAIN_POINT[obtainIdx >= maxCnt ? maxCnt - 1 : obtainIdx];
        }
        else
        {
            // Distinct teams other than NONE are collected. The table row is the team count minus
            // one, clamped to 2, so 2 teams gives index 1 and no teams gives index 0.
            List<BaseRoom.Team> teamIDs = new List<BaseRoom.Team>();
            for (int i = 0; i < objs.Count; ++i)
            {
                var team = objs[i].team;
                if (team == BaseRoom.Team.NONE)
                    continue;

                var hasItem = false;
                for (int j = 0; j < teamIDs.Count; ++j)
                {
                    if (teamIDs[j] == team)
                    {
                        hasItem = true;
                        break;
                    }
                }

                if (!hasItem)
                    teamIDs.Add(team);
            }

            var obtainIdx = teamIDs.Count > 0 ? teamIDs.Count - 1 : 0;
            var maxCnt = 3;
            arrPoints = TournamentHelper.TEAM_OBTAIN_POINT[obtainIdx >= maxCnt ? maxCnt - 1 : obtainIdx];
        }

        float reviseHeight = 39; // default height
        float spacingHeight = 4;
        float marginHeightToEdge = 5 * 2;
        // The background height is rows × 39 + (rows − 1) × 4 + 10. For example, 3 rows give 117 +
        // 8 + 10 = 135.
        rectObtainPointBg.sizeDelta = new Vector2(rectObtainPointBg.sizeDelta.x, (reviseHeight * arrPoints.Length) + (spacingHeight * (arrPoints.Length - 1)) + marginHeightToEdge);

        for (int i = 0; i < objObtainPointSlots.Length; ++i)
        {
            // Slots beyond the point array are hidden and their text cleared. txtObtainPointSlots
            // must be at least as long as objObtainPointSlots. Slot i uses key "..._01" onward (i
            // + 1).
            var isActive = arrPoints.Length > i;
            objObtainPointSlots[i].SetActive(isActive);
            txtObtainPointSlots[i].text = isActive ? string.Format(NetTable.GetUITxt(string.Format("gm_tournament_matchingroom_01_{0:D2}", i + 1)), arrPoints[i]) : string.Empty;
        }
    }
    public override void SetPreventTopPanel(bool pPrevent)
    {
        preventTopPanel.SetActive(pPrevent);
    }

    #region local - acturevent
    /// <summary>
    /// These handlers are static, so the method-group delegates compare equal. That lets
    /// RemoveListener in SetBtn_Clear match the ones SetBtn_Action added.
    /// </summary>
    private static void OnClickMacroBtn()
    {
        UISceneController.Instance.chatRefer.OpenChatPopup<ChatMacro>(ChatPopBase.PopAlign.Center);
    }

    private static void OnClickEmotBtn()
    {
        UISceneController.Instance.chatRefer.OpenChatPopup<ChatEmoticon>(ChatPopBase.PopAlign.Center);
    }

    private static void OnClickHotChatBtn()
    {
        UISceneController.Instance.chatRefer.OpenHotChat();
    }

    private void OnClickQualityBtn()
    {
        bool validBundleFun = false;
        // With no validity callback the result stays false, so the popup is never opened.
        if (onValidBundleFun != null)
        {
            validBundleFun = onValidBundleFun();
        }

        // The bundle check above runs even when the room is no longer able, and then the alert is
        // shown instead.
        if (bAble == false)
        {
            UISceneController.Instance.AlertBox(AlertBox.AlertParam.alertParam_confirm_700_400
                .SetContentsByUIKey("gm_tournament_matchingroom_02_00"),
                null);
            return;
        }

        if (validBundleFun == true)
        {
            PopPvpSetEffectQuality pop = SingletonWithMono<PopupManager>.Instance.OpenPopup<PopPvpSetEffectQuality>();
            pop.InitQualityMode(GameLib.UIHelper.QualityMode.PVP);
        }
    }
    #endregion local - acturevent

    private void OnClickTournamentObtainPointList()
    {
        // activeInHierarchy also reads false when a parent is hidden, in which case this click
        // activates the panel.
        var active = panelObtainPoint.activeInHierarchy;
        panelObtainPoint.SetActive(!active);
        // The arrow is flipped vertically while the panel is open and restored when it closes.
        rectObtainPointArrow.localScale = !active ? new Vector3(1, -1, 1) : Vector3.one;
    }
}
