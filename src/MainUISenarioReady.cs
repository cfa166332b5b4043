/*
 * Drives the ready screen shown before a story stage. On entry it stores the current scenario
 * mode, episode and stage in GameConfiguration. It then loads the stage, NPC, music and the
 * player's record from NetTable and NetManager into the text, star and reward widgets, and rewires
 * every button. BuildElement keeps the stage parameters and the record in fields, and the button
 * handlers read them later, so BuildElement must run before SetInteraction. Auto-clear runs from
 * OnAutoClear through a confirmation alert to SendAutoClear, whose server reply updates the user's
 * level data and opens a result popup. Ticket purchases go through a price request and a buy
 * popup, and both paths end in UpdateAutoClearInfo to redraw the ticket count.
 */
using System.Collections.Generic;
using GameLib;
using UnityEngine;
using UnityEngine.UI;

public class MainUISenarioReady : MainUIBaseAuto
{
    /// <summary>
    /// BuildElement picks one of these star sprites for each image by comparing the record's rating
    /// with the image index.
    /// </summary>
    public Sprite sprEnableStar;
    public Sprite sprDisableStar;

    public OverlapSenarioReady overlapSenarioR;
    public UIBaseState scenerioSelect;

    public ExtendAvatarStory avatarViewer;

    public Text txtHighScore;
    public Text txtGameMode;
    public Text txtMusicName;
    public Text txtGoalScore;
    public Text txtItemCount;
    public Text txtMusicTime;
    public Text txtMusicBpm;

    public Text txtAuto_1;
    public Text txtAuto_10;

    /// <summary>
    /// Daily clear cap: the ready button refuses to start once the cached record's today_clear
    /// reaches this value and its mode equals the stage's storytype.
    /// </summary>
    readonly int ELITE_MAX_LIMIT = 3;

    public Image[] imgStars;

    public Button btnReady;

    public Button btnAutoClear_1;

    public Button btnAutoClear_10;

    public Button btnPlus;

    public Button btnQuality;
    public Button btnHelp;
    [SerializeField]
    RewardBase[] rewardBases;

    UIHelper.Scenario mode;

    StoryParam stageParam;
    /// <summary>
    /// A null record means no stored result for this stage. The screen then shows a score of zero
    /// and no lit stars, and auto-clear is disabled.
    /// </summary>
    GameLib.NetData.SenarioRecord record;

    public override void OnEnter()
    {
        base.gameObject.SetActive(true);
        overlapSenarioR.gameObject.SetActive(true);
        avatarViewer.OnEnter();

        // Points the inherited preve field at the scenario selection state.
        preve = scenerioSelect;

        mode = DynamicEnvironment.SenarioMode;
        // Stores only the lowercased first letter of the enum name, so MASTER becomes "m".
        // BuildElement derives the same letter to look up the stage.
        GameConfiguration.Instance.LastScenerioMode = mode.ToString().Substring(0, 1).ToLower();
        GameConfiguration.Instance.LastEpi = DynamicEnvironment.EpisodeIndex;
        GameConfiguration.Instance.LastStage = DynamicEnvironment.StageIndex;

        // BuildElement must come first, because SetInteraction reads record to decide which
        // auto-clear buttons are enabled.
        BuildElement();
        SetInteraction();
    }

    public override void OnLeave()
    {
        avatarViewer.OnLeave();
        base.gameObject.SetActive(false);
        overlapSenarioR.gameObject.SetActive(false);
    }

    /// <summary>
    /// Each handler is removed before it is added, so entering the screen again does not stack
    /// duplicate listeners.
    /// </summary>
    void SetInteraction()
    {
        // HELP
        btnHelp.onClick.RemoveAllListeners();
        btnHelp.onClick.AddListener(() =>
        {
            PopMainGuide popGuide = PopupManager.Instance.OpenPopup<PopMainGuide>();
            popGuide.ChangeGuideType(TheGuide.GUIDETYPE.STORY);
        });

        // BEGIN
        btnReady.onClick.RemoveAllListeners();
        btnReady.onClick.AddListener(() =>
        {
            // The cap is checked against the cached record without a server call. SendAutoClear
            // adds its clears to today_clear when ISScenarioMax holds, so auto-clears count toward
            // this cap.
            if (record != null && record.mode.Equals(stageParam.storytype) && record.today_clear >= ELITE_MAX_LIMIT)
            {
                UISceneController.Instance.AlertBox(new AlertBox.AlertParam(
                    AlertBox.AlertType.CONFIRM, new Vector2(700, 400), NetTable.GetSystemTxt("ERROR_STORYMODE_ELEIT_DAILYCOUNT_EXCESS"),
                    32, "message_btn_confirm", "message_btn_cancel", "", ""), null);
                return;
            }

            UISceneController.Instance.TCPLoader(true);
           // The loader stays up until the friends refresh answers. Only OK opens the begin page;
           // any other code is shown as the system text keyed by its enum name.
           NetManager.FriendsRefresh((errorCode) =>
            {
                UISceneController.Instance.TCPLoader(false);
                switch (errorCode)
                {
                    case NetManager.ErrorCode.OK:
                        UISceneController.Instance.ChangePage(UISceneController.Page.MAIN_PAGE_STORYMODE_BEGIN, false, true, false);
                        break;

                    default:
                        UISceneController.Instance.AlertBox(new AlertBox.AlertParam(
                            AlertBox.AlertType.CONFIRM, new Vector2(700, 400), NetTable.GetSystemTxt(errorCode.ToString()),
                            32, "message_btn_confirm", "message_btn_cancel", "", ""), null);
                        break;
                }
            });
        });

        // 자동완료
        btnAutoClear_1.onClick.RemoveAllListeners();
        btnAutoClear_1.onClick.AddListener(() =>
        {
            OnAutoClear(1);
        });

        // In MASTER mode the multi-clear button is hidden and gets no new listener.
        bool elitestageYn = !(mode == UIHelper.Scenario.MASTER);
        btnAutoClear_10.gameObject.SetActive(elitestageYn);

        if (elitestageYn)
        {
            int clearCnt = UIHelper.ScenarioMaxClearCount(mode);
            btnAutoClear_10.enabled = record != null && record.rating >= 3;
            btnAutoClear_10.onClick.RemoveAllListeners();
            btnAutoClear_10.onClick.AddListener(() =>
            {
                // A count of -1 from ScenarioMaxClearCount falls back to 10 clears; any other
                // value is used as is.
                OnAutoClear((clearCnt == -1) ? 10 : clearCnt);
            });
        }
        // Auto-clear needs a record with a rating of at least three. Without it the single button
        // is disabled, and both buttons and both labels are tinted gray.
        bool isAbleClean = record != null && record.rating >= 3;
        btnAutoClear_1.enabled = isAbleClean;

        btnAutoClear_1.GetComponent<Image>().color = (isAbleClean == false) ? Color.gray : Color.white;
        btnAutoClear_10.GetComponent<Image>().color = (isAbleClean == false) ? Color.gray : Color.white;
        txtAuto_1.color = (isAbleClean == false) ? Color.gray : Color.white;
        txtAuto_10.color = (isAbleClean == false) ? Color.gray : Color.white;

        // 자동진행권 구매
        btnPlus.onClick.RemoveAllListeners();
        btnPlus.onClick.AddListener(OnBuyClearTicket);

        // QUALITY
        btnQuality.onClick.RemoveAllListeners();
        btnQuality.onClick.AddListener(() =>
        {
            PopPvpSetEffectQuality popPvpSetEffectQuality = PopupManager.Instance.OpenPopup<PopPvpSetEffectQuality>();
            popPvpSetEffectQuality.InitQualityMode(GameLib.UIHelper.QualityMode.STORY);
        });
    }

    protected override void OnActiveAutoToggle()
    {
        // Passes the current stage, record and toggle to StageHelper. Both fields are only set
        // once BuildElement has run.
        StageHelper.OnAutoPlay(stageParam, record, toggleAuto);
    }

    void BuildElement()
    {
        string searchMode = mode.ToString().Substring(0, 1).ToLower();
        // Looks the stage up by episode, stage and the one-letter mode code, while the record
        // lookup below uses the string from ConvertScenario instead.
        stageParam = NetTable.GetStoryParam(DynamicEnvironment.EpisodeIndex, DynamicEnvironment.StageIndex, searchMode);
        avatarViewer.NPCInit(stageParam.npc1sn);
        string tStatistics = UIHelper.ConvertScenario(mode);
        NPCParam npc = NetTable.GetNPCParam(stageParam.npc1sn);
        overlapSenarioR.txtNpcName.text = npc.title;
        overlapSenarioR.txtStageNum.text = string.Format(NetTable.GetUITxt("story_common_title"), UIHelper.GetModeText(tStatistics), stageParam.episode, stageParam.stage);
        overlapSenarioR.txtStageName.text = stageParam.title;
        overlapSenarioR.txtStageDesc.text = stageParam.des;
        txtGameMode.text = NetTable.GetUITxt(UIHelper.STAGEMODE_KEY(stageParam.mode));
        txtGoalScore.text = string.Format(NetTable.GetUITxt("myinfo_payment"), stageParam.resultscore1);

        record = NetManager.GetSenarioRecord(stageParam.episode, stageParam.stage, tStatistics);
        int record_score = (record != null) ? record.score : 0;
        txtHighScore.text = string.Format(NetTable.GetUITxt("myinfo_payment"), record_score);

        for (int i = 0; i < imgStars.Length; i++)
        {
            // Image i is lit only when the rating exceeds i. With rating 2 and three images,
            // indices 0 and 1 are lit and index 2 is not.
            imgStars[i].sprite = ((record == null) || (record.rating <= i)) ? sprDisableStar : sprEnableStar;
        }

        RewardHelper.UpdateRewardAllStrArray(rewardBases, stageParam.dropDetailList);

        MusicParam musicParam = NetTable.GetMusicParam(stageParam.music);
        // Splits the length in seconds into minutes and remaining seconds, e.g. 135 gives 2 and
        // 15.
        int currMin = musicParam.time / 60;
        int currSec = musicParam.time - (currMin * 60);
        txtMusicTime.text = string.Format(NetTable.GetUITxt("common_music_time"), currMin, currSec);
        txtMusicBpm.text = string.Format("{0}", musicParam.bpm);
        txtMusicName.text = string.Format(NetTable.GetUITxt("common_music_info"), musicParam.artist, musicParam.songname);

        UpdateAutoClearInfo();
        // Energy is refreshed in the background after the widgets are filled. Only an OK result
        // raises the profile refresh event, and any other code is ignored.
        NetManager.EnergyRefreshBackground((errorCode) =>
        {
            switch (errorCode)
            {
                case NetManager.ErrorCode.OK:
                    CustomEventManager.DispatchEvent(CustomEvt.REFRESH_PROFILE);
                    break;
            }
        });
    }

    void OnBuyClearTicket()
    {
        UISceneController.Instance.TCPLoader(true);
        NetManager.ReqTsPrice(OnReqTsPrice);
    }

    /// <summary>
    /// Only the first product in the list is offered. A null or empty list on OK shows a notice
    /// instead of the popup. UpdateAutoClearInfo is handed to the popup so the ticket count is
    /// redrawn after a purchase.
    /// </summary>
    void OnReqTsPrice(NetManager.ErrorCode errCode, List<GameLib.NetData.TS_Product> pList)
    {
        UISceneController.Instance.TCPLoader(false);
        if (errCode == NetManager.ErrorCode.OK)
        {
            if (pList == null || pList.Count == 0)
            {
                UISceneController.Instance.AlertBox(new AlertBox.AlertParam(
                    AlertBox.AlertType.CONFIRM, new Vector2(700, 400), NetTable.GetUITxt("clear_limited"),
                    32, "message_btn_confirm", "message_btn_cancel", "", ""), null);
                return;
            }
            PopClearTicketBuy popup = PopupManager.Instance.OpenPopup<PopClearTicketBuy>();
            popup.InitData(pList[0].cnt, pList[0].max, pList[0].price, pList[0].monetary, pList[0].prod_id, UpdateAutoClearInfo);
        }
        else
        {
            UISceneController.Instance.AlertBox(new AlertBox.AlertParam(
                AlertBox.AlertType.CONFIRM, new Vector2(700, 400), NetTable.GetSystemTxt(errCode.ToString()),
                32, "message_btn_confirm", "message_btn_cancel", "", ""), null);
        }
    }

    void OnAutoClear(int clearCount)
    {
        // Tickets are checked before energy, and a ticket shortfall also refreshes the count
        // display. The energy check compares against a single stage's energy cost.
        if (clearCount > NetManager.monetary.ts)
        {
            UISceneController.Instance.AlertBox(new AlertBox.AlertParam(
                AlertBox.AlertType.CONFIRM, new Vector2(700, 400), NetTable.GetUITxt("story_ready_pass_lack"),
                32, "message_btn_confirm", "message_btn_cancel", "", ""), null);
            UpdateAutoClearInfo();
            return;
        }

        if (NetManager.energyStatus.energy < stageParam.energy)
        {
            StageHelper.ShowEnergyAlert();
            return;
        }

        // Nothing is sent unless the player picks confirm in the selectable alert.
        UISceneController.Instance.AlertBox(new AlertBox.AlertParam(
            AlertBox.AlertType.SELECTABLE, new Vector2(700, 400), NetTable.GetUITxt("use_ticket"),
            32, "message_btn_confirm", "message_btn_cancel", "", ""),
            (pSelect) =>
            {
                if (pSelect == AlertBox.UserSelect.CONFIRM)
                {
                    SendAutoClear(clearCount);
                }
            });
    }

    void SendAutoClear(int pCount)
    {
        UISceneController.Instance.TCPLoader(true);
        string modeParam = UIHelper.ConvertScenario(mode);
        NetManager.StoryImmediatlyClear(modeParam, stageParam.episode, stageParam.stage, pCount,
            (errCode, resultList) =>
            {
                UISceneController.Instance.TCPLoader(false);
                switch (errCode)
                {
                    case NetManager.ErrorCode.OK:
                        // An OK reply with no histories is handled as an energy shortage and opens
                        // no result popup.
                        if (resultList.story_histories.Count == 0)
                        {
                            StageHelper.ShowEnergyAlert();
                            return;
                        }

                        if (record != null && UIHelper.ISScenarioMax(stageParam.storytype))
                        {
                            record.today_clear += resultList.story_histories.Count;
                        }

                        // Level, exp and max exp are taken from the after state of the last
                        // history, which is the player's state after the final clear.
                        var curIndex = resultList.story_histories.Count - 1;
                        NetManager.user.exp = resultList.story_histories[curIndex].after.exp;
                        NetManager.user.max_exp = resultList.story_histories[curIndex].after.max_exp;
                        NetManager.user.lvl = resultList.story_histories[curIndex].after.lvl;

                        PopAutoClearResult popup = PopupManager.Instance.OpenPopup<PopAutoClearResult>();
                        // The ticket count is redrawn only when the result popup calls back.
                        popup.InitData(pCount, resultList, () =>
                        {
                            UpdateAutoClearInfo();
                        });
                        break;

                    default:
                        UISceneController.Instance.AlertBox(new AlertBox.AlertParam(
                            AlertBox.AlertType.CONFIRM, new Vector2(700, 400), NetTable.GetSystemTxt(errCode.ToString()),
                            32, "message_btn_confirm", "message_btn_cancel", "", ""), null);
                        // On failure the count is redrawn at once, because no result popup will
                        // call back.
                        UpdateAutoClearInfo();
                        break;
                }
            });
    }

    void UpdateAutoClearInfo()
    {
        CustomEventManager.DispatchEvent(CustomEvt.REFRESH_PROFILE);
        txtItemCount.text = string.Format(NetTable.GetUITxt("common_number1"), NetManager.monetary.ts);
        // The label depends only on whether mode is the enum's default value, not on the clear
        // count that the button actually sends.
        txtAuto_10.text = (mode != default(UIHelper.Scenario)) ? NetTable.GetUITxt("story_ready_direct_3") : NetTable.GetUITxt("story_ready_direct_2");
    }
}
