/*
 * Starts story and event-story stages, either by hand or as repeated auto-play runs. CheckAutoPlay
 * gates each auto run, and OnAutoPlay and OnCrownAutoPlay confirm with the player before
 * DoCountDownAuto finds or creates the auto panel. The panel is given reqStoryGameBegin or
 * reqEventStoryGameBegin as its start request. Each request asks the server to begin the run, then
 * fills the matching EnterTo form and changes scene. Auto state lives in
 * DynamicEnvironment.IsStoryAuto and AutoPlayCount, which DoCancelAuto and every failed server
 * request reset together.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using GameLib;
using static GameLib.NetData;
using Manager = GameLib.NetManager;

/// <summary>
/// Holds static helpers only, so all state passes through DynamicEnvironment, NetManager and the
/// forms' static EnterTo objects.
/// </summary>
public static class StageHelper
{
    // ====================================================================================================
    // 	Auto Constans
    // ----------------------------------------------------------------------------------------------------
    public const string Jessy_KEY = "npc001";
    public const string Jackson_KEY = "npc002";
    // ====================================================================================================
    // 	Delegate
    // ----------------------------------------------------------------------------------------------------
    public delegate void ReqStoryStart(long pFriend1 = -1, long pFriend2 = -2, Story_AutoPanel pAutoPanel = null, bool pIsCrownAuto = false, GameObject pPrevent = null, IEnumerator pRoutine = null);
    #region Check AutoPlay
    /// <summary>
    /// Returns false without any alert when auto-play is off. Otherwise it returns true only if
    /// every check passes, and shows an alert for the first failure.
    /// </summary>
    public static bool CheckAutoPlay(int pUseEnergy, SenarioRecord pRecord = null)
    {
        if (!DynamicEnvironment.IsStoryAuto)
        {
            return false;
        }

        // The do/while(false) lets each check break at its first failure, so checks win in order:
        // energy, then the elite daily cap, then the auto count. With energy 5 and pUseEnergy 10,
        // the energy message shows even if the count is also used up.
        string errorMessage = string.Empty;

        // 자동 플레이를 실행할 수 없는 에러 메시지 미리 체크
        do
        {
            // Out Of Energy
            if (NetManager.energyStatus.energy < pUseEnergy)
            {
                errorMessage = "auto_notenough_eg";
                break;
            }

            // The daily cap applies only when a record is passed and its mode has a maximum.
            // Example: today_clear 3 with a max of 3 fails.
            if (pRecord != null && UIHelper.ISScenarioMax(pRecord.mode) && pRecord.today_clear >= UIHelper.ScenarioMaxClearCount(pRecord.mode))
            {
                errorMessage = "auto_notenough_elite";
                break;
            }

            // Out Of AutoPlay Count
            if (DynamicEnvironment.AutoPlayCount >= UIHelper.MAX_AUTO_PLAY_CNT)
            {
                errorMessage = "auto_play_finish";
                break;
            }
        }
        while (false);

        if (string.IsNullOrEmpty(errorMessage))
        {
            return true;
        }

        UISceneController.Instance.AlertBox(AlertBox.AlertParam.alertParam_confirm_700_400.SetContents(NetTable.GetUITxt(errorMessage)));
        return false;
    }
    #endregion
    #region Crown Auto Storage. [동명지서]
    /// <summary>
    /// 동명지서 오토 플레이 처리 함수
    /// </summary>
    /// <param name="pToggleAuto"></param>
    public static void OnCrownAutoPlay(Toggle pToggleAuto)
    {
        // 경고창을 보여준다.
        UISceneController.Instance.IsAllowMoveBack = false;
        // Back navigation stays blocked while the notice is open and is restored first in the
        // callback, whichever button was pressed.
        UISceneController.Instance.AlertBox(new AlertBox.AlertParam(AlertBox.AlertType.SELECTABLE, new Vector2(700, 500), NetTable.GetUITxt("crown_auto_notice1"),
            32, "message_btn_confirm", "message_btn_cancel"), (AlertBox.UserSelect pSelect) =>
            {
                UISceneController.Instance.IsAllowMoveBack = true;

                if (pSelect != AlertBox.UserSelect.OK)
                {
                    DoCancelAuto(pToggleAuto);
                }
                else
                {
                    // Crown auto uses the current scenario mode string and passes true so the
                    // panel is marked as crown.
                    DoCountDownAuto(DynamicEnvironment.SenarioModeString, true);
                }
            });
    }
    #endregion
    #region Normal Auto
    /// <summary>
    /// Rejects runs without a qualifying record or over the daily cap, unchecking the toggle. If
    /// auto is already on it skips confirmation; otherwise it asks first.
    /// </summary>
    public static void OnAutoPlay(StoryParam pStoryParam, SenarioRecord pRecord, Toggle pToggleAuto)
    {
        // 일반 난이도를 클리어했는지 체크
        if (pRecord == null || pRecord.rating < 3)
        {
            // A missing record or a rating below 3 both count as not cleared. Example: rating 2 is
            // rejected.
            UISceneController.Instance.AlertBox(new AlertBox.AlertParam(AlertBox.AlertType.CONFIRM, new Vector2(700, 400), NetTable.GetUITxt("auto_notenough_star")));
            // Toggle UI 재설정
            DoCancelAuto(pToggleAuto);
            return;
        }

        // The daily cap is checked only when the record's mode is the mode being started.
        if (pRecord.mode.Equals(pStoryParam.storytype) && UIHelper.ISScenarioMax(pRecord.mode) && pRecord.today_clear >= UIHelper.ScenarioMaxClearCount(pRecord.mode))
        {
            UISceneController.Instance.AlertBox(new AlertBox.AlertParam(AlertBox.AlertType.CONFIRM, new Vector2(700, 400), NetTable.GetUITxt("auto_notenough_elite")));
            DoCancelAuto(pToggleAuto);
            return;
        }

        // Already in auto mode, so the panel restarts its countdown with no confirmation dialog.
        if (DynamicEnvironment.IsStoryAuto)
        {
            DoCountDownAuto(pRecord.mode, false);
            return;
        }
        // Blocks back navigation until the confirmation answer arrives, when the callback
        // re-enables it.
        UISceneController.Instance.IsAllowMoveBack = false;
        UISceneController.Instance.AlertBox(new AlertBox.AlertParam(AlertBox.AlertType.SELECTABLE, new Vector2(700, 500), NetTable.GetUITxt("auto_ready"),
            32, "message_btn_confirm", "message_btn_cancel"), (AlertBox.UserSelect pSelect) =>
            {
                UISceneController.Instance.IsAllowMoveBack = true;

                if (pSelect != AlertBox.UserSelect.OK)
                {
                    DoCancelAuto(pToggleAuto);
                }
                else
                {
                    DoCountDownAuto(pRecord.mode, false);
                }
            });
    }
    #endregion
    #region AutoPlay의 Count Down 창 Show/Hide 처리 부분
    /// <summary>
    /// Toggle 자동 재생을 Cancel 처리함. 두 군데서 쓰이기 때문에 구분해 놓은 것.
    /// </summary>
    /// <param name="pToggleAuto"></param>
    public static void DoCancelAuto(Toggle pToggleAuto = null)
    {
        // Auto 플레이를 하지 않는다.
        DynamicEnvironment.IsStoryAuto = false;
        // Auto 카운트를 리셋한다.
        DynamicEnvironment.AutoPlayCount = 0;

        // 자동 플레이 재생 버튼에 Toggle은 리셋한다.
        if (pToggleAuto != null)
        {
            // Unchecking the toggle keeps its display matched to the cleared auto flag.
            pToggleAuto.isOn = false;
        }
    }

    /// <summary>
    /// 경고창에서 자동 재생 플레이 버튼을 누르면 Count down 패널을 보여주는 부분
    /// </summary>
    /// <param name="pStoryType"></param>
    /// <param name="pisCrown"></param>
    public static void DoCountDownAuto(string pStoryType, bool pisCrown)
    {
        // Sets the flag before the panel is configured, so runs the panel starts see auto mode on.
        DynamicEnvironment.IsStoryAuto = true;
        // Reuses a panel already in the scene; only when none exists is the prefab loaded from
        // Resources and instantiated.
        Story_AutoPanel pAutoPanel = Object.FindObjectOfType<Story_AutoPanel>();

        if (pAutoPanel == null)
        {
            GameObject panelObj = Object.Instantiate<GameObject>(Resources.Load<GameObject>("UI/AutoPanel"));
            panelObj.name = "AutoPanel";
            pAutoPanel = panelObj.GetComponent<Story_AutoPanel>();
        }

        // Casting one branch gives the conditional a delegate type for both method groups. Normal
        // mode gets the story request, and every other mode gets the event request.
        pAutoPanel.reqStoryStart = DynamicEnvironment.storyMode == DynamicEnvironment.StoryMode.Normal ? reqStoryGameBegin : (ReqStoryStart)reqEventStoryGameBegin;
        pAutoPanel.isCrown = pisCrown;
        // Event modes use the global auto limit, and normal mode uses the per-mode daily clear
        // count.
        pAutoPanel.MaxPlayCount = DynamicEnvironment.storyMode != DynamicEnvironment.StoryMode.Normal ? UIHelper.MAX_AUTO_PLAY_CNT : UIHelper.ScenarioMaxClearCount(pStoryType);

        // A negative per-mode count is replaced by MAX_AUTO_PLAY_CNT, so the panel always gets a
        // usable limit.
        if (pAutoPanel.MaxPlayCount < 0)
        {
            pAutoPanel.MaxPlayCount = UIHelper.MAX_AUTO_PLAY_CNT;
        }
        // Configuration must be finished before this call puts the panel into its countdown state.
        pAutoPanel.SetTransition(AUTO_STATE.COUNT);
    }
    #endregion
    #region StoryGameBegin
    /// <summary>
    /// Picks a random mission for the current story mode and sends the begin request. A non-null
    /// auto panel marks the run as auto.
    /// </summary>
    public static void reqStoryGameBegin(long pFriend1 = -1, long pFriend2 = -2, Story_AutoPanel pAutoPanel = null, bool pIsCrownAuto = false, GameObject pPrevent = null, IEnumerator pRoutine = null)
    {
        StoryParam storyParam = DynamicEnvironment.GetStoryParam();
        List<StoryMissionParam> lstStoryMissionParam = NetTable.GetStoryMissionParamListMode(storyParam.mode);
        StoryMissionParam pMissionParam = Randomizer.GetRandomElement(lstStoryMissionParam);
        bool isAuto = pAutoPanel != null;

        // The loader stays visible until the server callback hides it, on success and on failure.
        UISceneController.Instance.TCPLoader(true);

        NetManager.StoryGameBegin(pMissionParam.id, storyParam.storytype, storyParam.episode, storyParam.stage,
            pFriend1, pFriend2, isAuto, (NetManager.ErrorCode pResultErrorCode, int pPlaySeq, string pRewardType, int pRewardQty) =>
            {
                UISceneController.Instance.TCPLoader(false);

                // 자동 모드가 끝났을 때 처리해야 할 부분들
                if (pResultErrorCode != NetManager.ErrorCode.OK)
                {
                    // Any error ends auto mode by clearing both the flag and the run count, like
                    // DoCancelAuto but leaving the toggle alone.
                    DynamicEnvironment.IsStoryAuto = false;
                    DynamicEnvironment.AutoPlayCount = 0;
                }
                else
                {
                    void endAction()
                    {
                        StoryGameBeginSuccess(pAutoPanel, pIsCrownAuto, pPlaySeq, pMissionParam, isAuto, pRewardQty, pRewardType);
                    }

                    // Success waits on pRoutine through GameTimer.CallInterval, then enters the
                    // stage. The early return skips the error handling below.
                    GameTimer.CallInterval(pRoutine, () =>
                    {
                        // Only an auto rerun (AutoPlayCount above 0) releases the previous team
                        // and form first. The first auto run, with count 0, keeps them.
                        if (isAuto && DynamicEnvironment.AutoPlayCount > 0)
                        {
                            StageForm.TeamRelease(true);
                            StageForm.Release();
                        }
                        endAction();
                    });
                    return;
                }

                // Energy shortage gets an offer to open the energy store; every other error code
                // gets the generic error alert.
                if (pResultErrorCode == NetManager.ErrorCode.ERROR_STORYMODE_RESULT_SHORTAGE_ENERGY)
                {
                    ShowEnergyAlert();
                }
                else
                {
                    UISceneController.Instance.ErrorAlertBox(pResultErrorCode);
                }

                // Prevent Close
                if (pPrevent != null)
                {
                    // Hides the caller's blocking object so the screen becomes usable again after
                    // a failure.
                    pPrevent.SetActive(false);
                }

                UISceneController.Instance.IsAllowMoveBack = true;
            });
    }
    #endregion
    #region Event Game Begin
    /// <summary>
    /// The event counterpart of reqStoryGameBegin. It sends a ready request for the current event
    /// stage, and success has no team release step.
    /// </summary>
    public static void reqEventStoryGameBegin(long pFriend1 = -1, long pFriend2 = -2, Story_AutoPanel pAutoPanel = null, bool pIsCrownAuto = false, GameObject pPrevent = null, IEnumerator pRoutine = null)
    {
        EventStoryParam eventStoryParam = DynamicEnvironment.EventStoryParam;

        // 음악 ID 생성
        bool isAuto = pAutoPanel != null;

        UISceneController.Instance.TCPLoader(true);

        // The music is chosen from the stage's bpm before the request, because its ID is sent to
        // the server and stored on the form.
        EventStoryForm.EnterTo.musicID = PVPRoomHelper.GetConfigMusic(eventStoryParam.bpm, false);

        NetManager.ReqEventStoryReadyStatus(eventStoryParam.episode, eventStoryParam.stage, eventStoryParam.mode, EventStoryForm.EnterTo.musicID, pFriend1, pFriend2, isAuto,
            (NetManager.ErrorCode pResultErrorCode, EventStoryReady pResult) =>
            {
                UISceneController.Instance.TCPLoader(false);

                if (pResultErrorCode != NetManager.ErrorCode.OK)
                {
                    DynamicEnvironment.IsStoryAuto = false;
                    DynamicEnvironment.AutoPlayCount = 0;
                }
                else
                {
                    void endAction()
                    {
                        EventStoryGameBeginSuccess(pAutoPanel, pIsCrownAuto, pResult.play_seq, isAuto, eventStoryParam, pResult);
                    }

                    // Waits on pRoutine, then applies the server result and changes scene.
                    GameTimer.CallInterval(pRoutine, endAction);
                    return;
                }

                // Same failure handling as the story path: energy alert or error alert, then hide
                // pPrevent and allow back navigation.
                if (pResultErrorCode == NetManager.ErrorCode.ERROR_STORYMODE_RESULT_SHORTAGE_ENERGY)
                {
                    ShowEnergyAlert();
                }
                else
                {
                    UISceneController.Instance.ErrorAlertBox(pResultErrorCode);
                }

                // Prevent Close
                if (pPrevent != null)
                {
                    pPrevent.SetActive(false);
                }

                UISceneController.Instance.IsAllowMoveBack = true;
            });
    }
    #endregion
    #region Energy Alert
    /// <summary>
    /// Offers a selectable alert. Its confirm callback opens the in-app store on the energy tab.
    /// </summary>
    public static void ShowEnergyAlert()
    {
        UISceneController.Instance.ShowAlertBox(AlertBox.AlertParam.alertParam_selectable_700_400.SetContents(NetTable.GetUITxt("energy_lack")), () =>
        {
            // Go To Energy
            UISceneController.Instance.SpwanStoreIAP(UIStore.IAP.ENERGY);
        });
    }
    #endregion
    #region Story Game Begin Success - Object 초기화
    /// <summary>
    /// Fills StageForm.EnterTo from the server result and the environment, then picks the target
    /// scene. Auto runs build a three-member team and go straight to the stage. Manual runs go to
    /// the scenario scene only when a scenario map exists.
    /// </summary>
    static void StoryGameBeginSuccess(Story_AutoPanel pAutoPanel, bool pIsCrownAuto, int pPlaySeq, StoryMissionParam pMissionParam, bool pIsAuto, int pRewardQty, string pRewardType)
    {
        UISceneController.Scene toScene = UISceneController.Scene.Senario;

        if (pMissionParam != null)
        {
            // A non-crown auto run keeps the mission's table reward. Manual and crown auto runs
            // overwrite it with the reward type and quantity the server returned.
            if (pIsAuto && !pIsCrownAuto)
            {
            }
            else
            {
                pMissionParam.reward_type = pRewardType;
                pMissionParam.reward_value = pRewardQty;
            }
            StageForm.EnterTo.missionParam = pMissionParam;
        }

        // Notes play automatically during auto runs, and also in manual runs while
        // NetManager.UseableAutoTime is above 0.
        StageForm.EnterTo.isAutoKeyNote = pIsAuto || NetManager.UseableAutoTime > 0;
        StageForm.EnterTo.crown_auto = pIsCrownAuto;
        StageForm.EnterTo.play_seq = pPlaySeq;

        // Set EnterTo: the stage reads all four, on every way in (an auto rerun starts from a released form).
        StageForm.EnterTo.difficulty_mode = DynamicEnvironment.SenarioMode;
        StageForm.EnterTo.isBossStage = DynamicEnvironment.IsBoss;
        StageForm.EnterTo.episodeIndex = DynamicEnvironment.EpisodeIndex;
        StageForm.EnterTo.stageIndex = DynamicEnvironment.StageIndex;

        if (pIsAuto)
        {
            // Auto runs play the stage itself, as the event story's do (no scenario talk).
            toScene = UISceneController.Scene.StoryStage;
            NPCParam jessyNpcParam = NetTable.GetNPCParam(Jessy_KEY);
            NPCParam jacksonNpcParam = NetTable.GetNPCParam(Jackson_KEY);

            // Slot 0 is the player's own avatar, and slots 1 and 2 are avatars created from the
            // two NPC keys.
            StageForm.EnterTo.myTeam.EnterTo(NetManager.MyAvatar, 0);
            StageForm.EnterTo.myTeam.EnterTo(AvatarFactory.CreateAvatar(new AvatarBase(jessyNpcParam), true), 1);
            StageForm.EnterTo.myTeam.EnterTo(AvatarFactory.CreateAvatar(new AvatarBase(jacksonNpcParam), true), 2);
            
            for (int i = 0; i < StageForm.EnterTo.myTeam.member.Length; i++)
            {
                StageForm.EnterTo.myTeam.member[i].Hide();
            }
            // Moves the auto panel to its play state once the team is built.
            pAutoPanel.SetTransition(AUTO_STATE.PLAY);

            // Keeps the three team objects alive across the scene load that follows. These calls
            // touch slots 0 to 2 directly.
            Object.DontDestroyOnLoad(StageForm.EnterTo.myTeam.member[0].gameObject);
            Object.DontDestroyOnLoad(StageForm.EnterTo.myTeam.member[1].gameObject);
            Object.DontDestroyOnLoad(StageForm.EnterTo.myTeam.member[2].gameObject);
        }
        else
        {
            // The team stays in its usual setup for a scenario run.
            StageForm.EnterTo.myTeam.SetSenarioBeginEnd();

            // A scenario map is looked up only in normal difficulty, using the episode index
            // string and the stage index; other difficulties get null and go to the stage.
            SenarioMap senarioMap = DynamicEnvironment.SenarioMode == UIHelper.ConvertScenario(UIHelper.ScenarioShort.n.ToString()) ? NetTable.GetSenarioMap(DynamicEnvironment.EpisodeIndex.ToString(), DynamicEnvironment.StageIndex) : null;

            // Enter
            toScene = senarioMap != null ? UISceneController.Scene.Senario : UISceneController.Scene.StoryStage;
        }

        // Play 할 스토리 모드 Quality 체크
        if (toScene == UISceneController.Scene.StoryStage)
            DynamicEnvironment.CurQualityMode = UIHelper.QualityMode.STORY;

        // The second argument is true only for the stage scene. The callback initialises the
        // scenario player for story once the scenario scene is loaded.
        UISceneController.Instance.ChangeScene(toScene, (toScene == UISceneController.Scene.StoryStage), () =>
        {
            // 보통 게임모드
            if (toScene == UISceneController.Scene.Senario)
            {
                // 스토리 시나리오 셋팅
                object cSearch = GameObject.FindObjectOfType<SenarioPlayer>();
                (cSearch as SenarioPlayer).Init(UISenario.CalledScene.STORY);
            }
        }, pIsAuto);   // an auto rerun starts from the stage scene itself
    }
    #endregion
    #region Event Story Game Begin Success - Object 초기화
    /// <summary>
    /// Fills EventStoryForm.EnterTo from the ready result and enters the event stage. A manual
    /// normal-mode run with a scenario map enters the scenario scene instead.
    /// </summary>
    static void EventStoryGameBeginSuccess(Story_AutoPanel pAutoPanel, bool pIsCrownAuto, int pPlaySeq, bool pIsAuto, EventStoryParam pEventParam, EventStoryReady pResult)
    {
        UISceneController.Scene toScene = UISceneController.Scene.Senario;

        EventStoryForm.EnterTo.isAutoKeyNote = pIsAuto || NetManager.UseableAutoTime > 0;
        EventStoryForm.EnterTo.isCrownAuto = pIsCrownAuto;
        // play_seq and the two heroes come from the ready result itself.
        EventStoryForm.EnterTo.play_seq = pResult.play_seq;
        EventStoryForm.EnterTo.hero1 = pResult.hero1;
        EventStoryForm.EnterTo.hero2 = pResult.hero2;
        // The event stage is the default target; only the manual branch below can switch it to the
        // scenario scene.
        toScene = UISceneController.Scene.EventStoryStage;
        if (pIsAuto)
        {
            pAutoPanel.SetTransition(AUTO_STATE.PLAY);
        }
        else
        {
            // The map is keyed by heroine and stage and is only looked up for the normal mode;
            // other modes stay on the event stage.
            SenarioMap senarioMap = pEventParam.mode.Equals(UIHelper.ScenarioShort.n.ToString()) ? NetTable.GetSenarioMap(pEventParam.heroine, pEventParam.stage) : null;
            if (senarioMap != null)
            {
                // Enter
                toScene = UISceneController.Scene.Senario;
            }
        }

        // Play 할 스토리 모드 Quality 체크
        if (toScene == UISceneController.Scene.EventStoryStage)
            DynamicEnvironment.CurQualityMode = UIHelper.QualityMode.EVENT_STORY;

        // Mirrors the story scene change, initialising the scenario player for event story when
        // the scenario scene is loaded.
        UISceneController.Instance.ChangeScene(toScene, (toScene == UISceneController.Scene.EventStoryStage), () =>
        {
            // 보통 게임모드
            if (toScene == UISceneController.Scene.Senario)
            {
                // 스토리 시나리오 셋팅
                object cSearch = GameObject.FindObjectOfType<SenarioPlayer>();
                (cSearch as SenarioPlayer).Init(UISenario.CalledScene.EVENT_STORY);
            }
        }, pIsAuto);   // an auto rerun starts from the stage scene itself
    }
    #endregion
}
