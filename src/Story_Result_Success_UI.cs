/*
 * Runs the win-result screen for a story stage as one coroutine sequence. Show sends the final
 * score to the server, waits for the reply, plays the win animation, then fills the panel with
 * judgement counts, stars, a rolling score, buff and bonus stamps, level and experience progress,
 * and rewards. The server reply is kept in _resultGame, and every later step that reads it depends
 * on Show waiting for OnSendServerGameResult first. Navigation buttons stay disabled until the
 * whole sequence ends. Each button clears the stage's props, releases the team and changes page,
 * and GetNextStage decides whether a next stage can be offered.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using GameLib;

public class Story_Result_Success_UI : MonoBehaviour
{
    public Animation resultAnimation;
    /// <summary>
    /// Index 0 is the next-stage button's sprite when a next stage exists; index 1 is its sprite
    /// otherwise, and also its sprite while the screen is running.
    /// </summary>
    public Sprite[] sprBtnRefer;
    public Image[] resultStar;
    public Text txtStageNumber;
    public Text txtResultScore;
    public Text txtRemindChaboCount;
    public Text txtLevel;
    public Text txtRewardExp;
    public Text txtRewardDen;
    public Text txtRewardPt;
    public Text txtExpRatio;

    /// <summary>
    /// Filled in this order: max perfect combo, perfect, great, cool, bad, miss.
    /// SetBaseResultInformation indexes that six-value array by this array's length.
    /// </summary>
    public Text[] txtJudgeResult;

    public Image backCover;
    public Image frontCover;

    /// <summary>
    /// Experience bar animated from the level before the stage to the level after it;
    /// imgLevelNowExp is its fixed 458-unit-wide marker for the starting experience.
    /// </summary>
    public Slider imgLevelAfterProgress;
    public RectTransform imgLevelAfterExp;
    public RectTransform imgLevelNowExp;

    /// <summary>
    /// Indexed by the BUFF enum values (EXP, DEN, SP, GEM) in OnShowStampe.
    /// </summary>
    public GameObject[] objBuffIcons;

    public GameObject resultWindow;
    public GameObject hotTime;

    public Button nextStageButton;
    public Button goMainButton;

    public Button goRetryButton;

    public Button goStageMap;

    public Image missionReswardTab;
    public Image missionRewardIcon;
    public Text missionRewardValue;

    public Animation showtimeStampAnimation;
    public Animation feverStampAnimation;
    public Animation kissStampAnimation;

    public Story_Result_Popup storyResultPopup;
    public Story_AdvisePanel storyAdvisePanel;

    /// <summary>
    /// Server reply to the finish request; null until OnSendServerGameResult's callback succeeds,
    /// and read by every later display step.
    /// </summary>
    private NetData.GameResult _resultGame = null;

    private int prevRouletteTicket;

    public enum BUFF
    {
        EXP, DEN, SP, GEM
    }
    public enum State
    {
        WAIT, ERROR, CLEAR, MOVEABLE
    }
    /// <summary>
    /// Moves from WAIT to CLEAR when the server accepts the result, or to ERROR after a failed
    /// request's alert is confirmed; it becomes MOVEABLE once all buttons are enabled.
    /// </summary>
    public State _ResultState = State.WAIT;

    [SerializeField]
    RewardBase[] rewardBases;

    public IEnumerator Show(StoryStage pStageStore, MusicStation pStaionStore)
    {
        // When either store is missing, waits two frames so the stage objects can appear, then
        // looks them up in the scene.
        if (pStageStore == null || pStaionStore == null)
        {
            yield return WaitSecond.EndOfFrame;
            yield return WaitSecond.EndOfFrame;
            pStageStore = FindObjectOfType<StoryStage>();
            pStaionStore = FindObjectOfType<MusicStation>();
        }

        // Computed before the server call so the same value is both sent and shown.
        var isMissionComplete = IsMissionComplete(pStageStore);

        string cid = GameLib.UIHelper.ConvertScenario(StageForm.EnterTo.difficulty_mode);
        int episode = StageForm.EnterTo.episodeIndex;
        int stage = StageForm.EnterTo.stageIndex;
        int play_seq = StageForm.EnterTo.play_seq;
        bool isTutorialOnlineComplete = false;
        // Marks tutorial phase A2 done on the first clear of episode 1 stage 1, but not in scenes
        // whose name ends with "Editor". The flag lets the A2 clear notice show after the effects
        // finish.
        if (episode == 1 && stage == 1 && !GameLib.GameConfiguration.Instance.IsTutoComplete(TutorialMgr.Phase.A2))
        {
            var activeScene = SceneManager.GetActiveScene();
            if (false == activeScene.name.EndsWith("Editor"))
            {
                isTutorialOnlineComplete = true;
                GameLib.GameConfiguration.Instance.SetTutoProgress((int)TutorialMgr.Phase.A2, true);
            }
        }

        // Notes not yet reached are worth 600 * 9 / 2 = 2700 points each. For example, 40 total
        // and 36 reached leaves 4, which adds 10800 to the score that is sent.
        int remainChaboCnt = Mathf.Max(0, pStaionStore.musicInfo.totalChabo - pStaionStore.currentCHABO);
        int remainChaboScore = (int)(remainChaboCnt * 600 * 9f / 2);

        InitElement();

        var _nextParam = GetNextStage(StageForm.EnterTo.param);
        // Listeners are removed before being added so repeated Show calls on this object don't
        // stack handlers. The next-stage handler does nothing when GetNextStage found no stage.
        nextStageButton.onClick.RemoveAllListeners();
        nextStageButton.onClick.AddListener(() =>
        {
            if (_nextParam == null) return;
            NextBattle(_nextParam);
        });

        goMainButton.onClick.RemoveAllListeners();
        goMainButton.onClick.AddListener(GotoMain);

        goRetryButton.onClick.RemoveAllListeners();
        goRetryButton.onClick.AddListener(RetryStage);

        goStageMap.onClick.RemoveAllListeners();
        goStageMap.onClick.AddListener(GoToStagePage);

        // Blocks until the server replies with success; everything after this point reads
        // _resultGame.
        yield return StartCoroutine(OnSendServerGameResult(pStageStore, cid, episode, stage, play_seq, remainChaboScore, isMissionComplete));

        yield return StartCoroutine(OnWinResultAnimation(pStageStore));

        SetBaseResultInformation(stage, pStageStore);
        StageForm.EnterTo.enemyTeam.ReleaseTeam();

        // Fades the dark cover out in steps of 0.2 alpha per frame, then hides it.
        float alphaTick = 1;
        while (alphaTick >= 0)
        {
            backCover.color = new Color(0, 0, 0, alphaTick);
            yield return WaitSecond.EndOfFrame;
            alphaTick -= 0.2f;
        }
        backCover.gameObject.SetActive(false);
        yield return WaitSecond.Get(0.5f);

        // Stars, score roll and stamps run alongside each other; only the experience and reward
        // display is awaited before the level and episode popups.
        StartCoroutine(OnShowStarGrade(pStageStore));
        StartCoroutine(OnShowAccquiredScore(pStageStore, remainChaboCnt, remainChaboScore));
        StartCoroutine(OnShowStampe(pStageStore));
        yield return StartCoroutine(OnShowAccquiredInformation(isMissionComplete, pStageStore));

        yield return StartCoroutine(OnShowFx(_nextParam != null));
        if (isTutorialOnlineComplete)
        {
            UISceneController.Instance.Tutorial.ShowA2Clear();
        }
        // A review prompt opens only in mode "n" outside auto play: after episode 1 stage 3, or
        // after a boss stage in any other episode.
        if (cid.Equals("n") && false == GameLib.DynamicEnvironment.IsStoryAuto)
        {
            if (episode == 1)
            {
                if (stage == 3) SingletonWithMono<NPluginController>.Instance.OpenReviewPopup();
            }
            else if (StageForm.EnterTo.isBossStage)
            {
                SingletonWithMono<NPluginController>.Instance.OpenReviewPopup();
            }
        }

        // Buttons are enabled only at this point, so no navigation is possible while the result
        // sequence runs.
        nextStageButton.GetComponent<Image>().sprite = (_nextParam != null) ? sprBtnRefer[0] : sprBtnRefer[1];
        nextStageButton.enabled = _nextParam != null;
        goMainButton.enabled = true;
        goRetryButton.enabled = true;
        goStageMap.enabled = true;
        _ResultState = State.MOVEABLE;
        // The advice panel appears when the score falls short of the third star threshold.
        if (pStageStore.totalScore.RawValue < pStageStore.stepScore[2])
        {
            storyAdvisePanel.Show(true);
        }
    }

    /// <summary>
    /// Puts the buttons and state back to their waiting values; tables are force-loaded first if
    /// they haven't finished loading.
    /// </summary>
    private void InitElement()
    {
        if (false == GameLib.NetTable.isLoadComplete)
        {
            GameLib.NetTable.LoadForce(true);
        }

        nextStageButton.GetComponent<Image>().sprite = sprBtnRefer[1];
        nextStageButton.enabled = false;
        goMainButton.enabled = false;
        goRetryButton.enabled = false;
        goStageMap.enabled = false;

        _resultGame = null;
        _ResultState = State.WAIT;
    }

    /// <summary>
    /// "bad" and "miss" missions pass when the count is strictly below the objective. For example,
    /// objective 3 with 2 misses passes, and 3 misses fails. Any other mission type uses the
    /// stage's own flag, and no mission means false.
    /// </summary>
    private bool IsMissionComplete(StoryStage pStore)
    {
        bool result;
        if (StageForm.EnterTo.missionParam == null)
        {
            result = false;
        }
        else if (StageForm.EnterTo.missionParam.type.Equals("bad"))
        {
            result = pStore.musicStation.countBad < StageForm.EnterTo.missionParam.objective;
        }
        else if (StageForm.EnterTo.missionParam.type.Equals("miss"))
        {
            result = pStore.musicStation.countMiss < StageForm.EnterTo.missionParam.objective;
        }
        else
        {
            result = pStore.isMissionComplete;
        }

        return result;
    }

    /// <summary>
    /// Sends the score, including the remaining-note bonus, and polls each frame until the callback
    /// sets the flag. On an error code the flag stays 0, so this coroutine does not finish; the
    /// alert's confirm goes to the main page and sets ERROR.
    /// </summary>
    private IEnumerator OnSendServerGameResult(StoryStage pStageStore, string pMode, int pEpi, int pStageIdx, int pPlaySeq, int pRemainChaboScore, bool pMissionComplete)
    {
        int resultScore = pStageStore.totalScore.RawValue + pRemainChaboScore;
        int _msgReqStatus = 0;
        // Keeps the currency value from before the request is sent.
        prevRouletteTicket = GameLib.NetManager.monetary.to;
        NetManager.StoryGameFinish(pMode, pEpi, pStageIdx, pPlaySeq, resultScore, pMissionComplete, pStageStore.musicStation.countFever, pStageStore.totalGetFeverCoin, (pErCode, pGameResult) =>
        {
            if (pErCode != 0)
            {
                UISceneController.Instance.AlertBox(new AlertBox.AlertParam(
                    AlertBox.AlertType.CONFIRM,
                    new Vector2(800, 400),
                    GameLib.NetTable.GetSystemTxt(pErCode.ToString()),
                    32,
                    "message_btn_confirm",
                    "message_btn_cancel",
                    string.Empty,
                    string.Empty
                ), pInputResult =>
                {
                    GotoMain();
                    _ResultState = State.ERROR;
                });
                return;
            }

            _resultGame = pGameResult;
            _ResultState = State.CLEAR;
            _msgReqStatus = 1;
        });

        while (_msgReqStatus.Equals(0))
        {
            yield return WaitSecond.EndOfFrame;
        }
    }

    /// <summary>
    /// Fades the dark cover in by 0.2 alpha per frame, stopping once alpha passes 0.9. It then
    /// samples the result clip by hand each frame until 2.2 seconds of frame time have passed.
    /// </summary>
    private IEnumerator OnWinResultAnimation(StoryStage pStore)
    {
        float alphaTick;
        float animeTick;
        pStore.PlaySFX(StoryStage.STAGE_SFX.ingame_result_win);
        backCover.gameObject.SetActive(true);
        alphaTick = 0;

        while (alphaTick <= 0.9f)
        {
            backCover.color = new Color(0, 0, 0, alphaTick);
            alphaTick += 0.2f;
            yield return WaitSecond.EndOfFrame;
        }

        pStore.PlaySFX(StoryStage.STAGE_SFX.ingame_result_win_effect);
        resultAnimation.gameObject.SetActive(true);
        animeTick = 0;

        while (true)
        {
            resultAnimation.clip.SampleAnimation(resultAnimation.gameObject, animeTick);
            yield return WaitSecond.EndOfFrame;

            animeTick += Time.deltaTime;

            if (2.2f < animeTick) break;
        }
    }

    /// <summary>
    /// Shows the counts and the pre-stage level. The bar starts at before.exp / before.max_exp; for
    /// example, 30 / 120 gives 0.25 and a marker width of 114.5. Reward slots are hidden until the
    /// experience display reveals them.
    /// </summary>
    private void SetBaseResultInformation(int pStage, StoryStage pStore)
    {
        int[] result = new int[]
        {
            pStore.musicStation.maxComboPerfect,
            pStore.musicStation.countPerfect,
            pStore.musicStation.countGreat,
            pStore.musicStation.countCool,
            pStore.musicStation.countBad,
            pStore.musicStation.countMiss
        };

        txtStageNumber.text = pStage.ToString();

        for (int i = 0; i < txtJudgeResult.Length; i++)
            txtJudgeResult[i].text = result[i].ToString();

        txtLevel.text = string.Format("Lv.{0}", _resultGame.before.lvl);
        imgLevelAfterProgress.value = (float)_resultGame.before.exp / (float)_resultGame.before.max_exp;
        imgLevelNowExp.sizeDelta = new Vector2(458 * imgLevelAfterProgress.value, -4);
        txtExpRatio.text = string.Format("({0:P2})", (float)_resultGame.before.exp / (float)_resultGame.before.max_exp);

        GameLib.RewardHelper.SetActiveAll(rewardBases, false);

        resultWindow.SetActive(true);
    }

    /// <summary>
    /// Star count is 1 by default, 2 at stepScore[1] and 3 at stepScore[2]. Stored as a zero-based
    /// last index, so 3 stars gives maxTick 2. Stars appear 0.5 seconds apart with no wait after
    /// the last one.
    /// </summary>
    private IEnumerator OnShowStarGrade(StoryStage pStore)
    {
        StoryStage.STAGE_SFX[] starSfx;
        int tick;
        int maxTick;

        starSfx = new StoryStage.STAGE_SFX[] {
            StoryStage.STAGE_SFX.ingame_star_score_01,
            StoryStage.STAGE_SFX.ingame_star_score_02,
            StoryStage.STAGE_SFX.ingame_star_score_02
        };

        maxTick = 1;
        if (pStore.totalScore.RawValue >= pStore.stepScore[2]) maxTick = 3;
        else if (pStore.totalScore.RawValue >= pStore.stepScore[1]) maxTick = 2;

        maxTick -= 1;

        for (tick = 0; tick < maxTick + 1; tick++)
        {
            int compareTick = tick;
            pStore.PlaySFX(starSfx[compareTick]);
            resultStar[compareTick].gameObject.SetActive(true);
            LeanTween.scale(resultStar[compareTick].gameObject, Vector3.one, 0.5f)
                .setFrom(Vector3.one).setEase(LeanTweenType.punch);

            if(compareTick < maxTick)
                yield return WaitSecond.Get(0.5f);
        }   
    }

    /// <summary>
    /// Rolls the displayed score up in steps of one 27th of the base score every 0.01 seconds, then
    /// adds the remaining-note bonus one note at a time. Each note adds pRemainChaboScore / count
    /// (2700) while the counter counts down. A base score of 0 skips the first roll.
    /// </summary>
    private IEnumerator OnShowAccquiredScore(StoryStage pStore, int pRemainChaboCnt, int pRemainChaboScore)
    {
        float calcTick;
        float calcTimeAccumulateTick;
        float resultScoreDivide;
        int remainChaboCnt;

        pStore.PlaySFX(StoryStage.STAGE_SFX.ingame_result_numberroll);

        resultScoreDivide = pStore.totalScore.RawValue / 27f;                                                      //대략 27번 정도로 정한다

        calcTick = 0;
        while (calcTick < pStore.totalScore.RawValue)
        {
            txtResultScore.text = string.Format("{0:###,###,##0}", (int)calcTick);
            yield return WaitSecond.Get(0.01f);

            calcTick += resultScoreDivide;
        }

        if (0 < pRemainChaboCnt)
        {
            txtRemindChaboCount.text = pRemainChaboCnt.ToString();
            txtRemindChaboCount.gameObject.SetActive(true);
            yield return WaitSecond.Get(0.1f);

            float addScorePerCalc = (float)pRemainChaboScore / (float)pRemainChaboCnt;
            remainChaboCnt = pRemainChaboCnt;
            calcTimeAccumulateTick = 0;
            while (calcTimeAccumulateTick < pRemainChaboScore)
            {
                // The shown count is clamped to 0..1000 while the real counter keeps decreasing.
                txtRemindChaboCount.text = Mathf.Max(0, Mathf.Clamp(remainChaboCnt--, 0, 1000)).ToString();
                txtResultScore.text = string.Format("{0:###,###,##0}", (pStore.totalScore.RawValue + (int)calcTimeAccumulateTick));

                yield return WaitSecond.Get(0.05f);
                calcTimeAccumulateTick += addScorePerCalc;
            }
        }
        // Always ends on the exact final total, since the stepped float rolls can stop short of
        // it.
        txtRemindChaboCount.text = "0";
        txtResultScore.text = string.Format("{0:###,###,##0}", (pStore.totalScore.RawValue + pRemainChaboScore));
        txtRemindChaboCount.gameObject.SetActive(false);
    }

    /// <summary>
    /// After 0.2 seconds, shows the top-score stamp at the third star threshold, then the hot-time
    /// marker and each buff icon with its "+N%" value. The fever and kiss stamps each appear after
    /// a further second, only when a fever occurred or a kiss bonus was paid.
    /// </summary>
    private IEnumerator OnShowStampe(StoryStage pStore)
    {
        yield return WaitSecond.Get(0.2f);
        if (pStore.totalScore.RawValue >= pStore.stepScore[2])
        {
            pStore.PlaySFX(StoryStage.STAGE_SFX.ingame_result_stamp);
            showtimeStampAnimation.gameObject.SetActive(true);
        }

        var hot_time = _resultGame.buff.IsActiveBuff;
        hotTime.SetActive(hot_time);
        int[] BuffValues = { _resultGame.buff.ExpBuff, _resultGame.buff.DenBuff, _resultGame.buff.SPBuff, _resultGame.buff.GemBuff };
        BUFF[] buffType = { BUFF.EXP, BUFF.DEN, BUFF.SP, BUFF.GEM };

        for (int i = 0; i < objBuffIcons.Length; i++)
        {
            int tick = (int)buffType[i];
            objBuffIcons[tick].SetActive(BuffValues[tick] > 0);
            objBuffIcons[tick].GetComponentInChildren<Text>(true).text = string.Format("+{0:d}%", BuffValues[tick]);
            yield return WaitSecond.EndOfFrame;
        }

        if(pStore.musicStation.countFever > 0)
        {
            yield return WaitSecond.Get(1.0f);
            pStore.PlaySFX(StoryStage.STAGE_SFX.ingame_result_stamp);
            feverStampAnimation.gameObject.SetActive(true);
        }
        if (_resultGame.plus_reward.kiss_den > 0)
        {
            yield return WaitSecond.Get(1.0f);
            pStore.PlaySFX(StoryStage.STAGE_SFX.ingame_result_stamp);
            kissStampAnimation.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Animates the bar through every level gained, then shows the mission tab and rolls each
    /// reward.
    /// </summary>
    private IEnumerator OnShowAccquiredInformation(bool pMissionComplete, StoryStage pStore)
    {
        int sumOfRoulletTicket;
        int nowLevel;

        nowLevel = _resultGame.before.lvl;
        txtLevel.text = string.Format("Lv.{0}", _resultGame.before.lvl);
        // For example, going from level 5 to 7: at 5 and 6 the bar fills to 1, resets to 0 and the
        // label goes up by one; at 7 it fills to after.exp / after.max_exp. Waiting 0.21 seconds
        // lets each 0.2-second tween end before the reset.
        for (int levelCounter = _resultGame.before.lvl; levelCounter <= _resultGame.after.lvl; levelCounter++)
        {
            if (levelCounter < _resultGame.after.lvl)
            {
                LeanTween.value(imgLevelAfterProgress.gameObject, updateSize =>
                {
                    imgLevelAfterProgress.value = updateSize;
                    txtExpRatio.text = string.Format("({0:P2})", updateSize);
                },
                imgLevelAfterProgress.value, 1, 0.2f);

                yield return WaitSecond.Get(0.21f);

                imgLevelAfterProgress.value = 0;
                txtExpRatio.text = string.Format("({0:P2})", 0f);
                imgLevelNowExp.sizeDelta = new Vector2(0, -4);

                txtLevel.text = string.Format("Lv.{0}", ++nowLevel);
            }
            else if (levelCounter >= _resultGame.after.lvl)
            {
                LeanTween.value(imgLevelAfterProgress.gameObject, updateSize =>
                {
                    imgLevelAfterProgress.value = updateSize;
                    txtExpRatio.text = string.Format("({0:P2})", updateSize);
                },
                imgLevelAfterProgress.value, (float)_resultGame.after.exp / (float)_resultGame.after.max_exp, 0.2f);
                yield return WaitSecond.Get(0.21f);
            }
        }

        missionReswardTab.gameObject.SetActive(pMissionComplete);
        missionRewardIcon.sprite = pStore.missionRewardImage.sprite;
        missionRewardValue.text = pStore.missionRewardValue.text;
        yield return WaitSecond.Get(0.01f);

        // The bonus shown next to the base currency reward adds fever currency, the total bonus
        // currency and the quantity of every mission reward whose id matches the dn money type.
        sumOfRoulletTicket = _resultGame.base_reward.fever_den + _resultGame.plus_reward.TotalDen;

        for (int j = 0; j < _resultGame.mission_reward.Count; j++)
        {
            if (_resultGame.mission_reward[j].id.Equals(GameLib.UIHelper.Money.dn.ToString()))
            {
                sumOfRoulletTicket += _resultGame.mission_reward[j].qty_days;
            }
        }

        yield return StartCoroutine(ShowRewardGoods(pStore, txtRewardDen, _resultGame.base_reward.den, sumOfRoulletTicket));

        yield return StartCoroutine(ShowRewardGoods(pStore, txtRewardExp, _resultGame.base_reward.exp, _resultGame.plus_reward.TotalExp));

        yield return StartCoroutine(ShowRewardGoods(pStore, txtRewardPt, _resultGame.base_reward.sp, _resultGame.plus_reward.TotalSP));

        // With no extra rewards, the sequence ends here without touching the reward slots.
        if (_resultGame.ex_reward == null) yield break;

        // Centres the slots 100 units apart. For example, 3 rewards give a start of -150 + 50 =
        // -100, so the slots sit at -100, 0 and 100.
        float rewardGroupHalf = -_resultGame.ex_reward.Count * 100 * 0.5f + 50;
        for (int i = 0; i < _resultGame.ex_reward.Count; i++)
        {
            yield return StartCoroutine(ShowRewardItem(rewardBases[i], _resultGame.ex_reward[i], Vector2.right * (rewardGroupHalf + i * 100)));
        }
    }

    /// <summary>
    /// Rolls the base amount up in white in steps of one 27th, then shows the exact base amount,
    /// adding the bonus in green only when the bonus is positive. Otherwise the text shows base
    /// plus bonus as a single number.
    /// </summary>
    IEnumerator ShowRewardGoods(StoryStage pStore, Text pTxtReward, int pBaseReward, int pBonusReward)
    {
        float calcTick = 0;

        pStore.PlaySFX(StoryStage.STAGE_SFX.ingame_result_numberroll);

        float resultScoreDivide = pBaseReward / 27f;

        while (calcTick < pBaseReward)
        {
            pTxtReward.text = string.Format("<color='#FFFFFF'>{0:###,###,##0}</color>", calcTick);
            yield return WaitSecond.Get(0.01f);

            calcTick += resultScoreDivide;
        }

        if (pBonusReward > 0)
        {
            pTxtReward.text = string.Format("<color='#FFFFFF'>{0:###,###,##0}</color><color='#22FF22'> (+ {1:###,###,##0})</color>", pBaseReward, pBonusReward);
        }
        else
        {
            pTxtReward.text = string.Format("<color='#FFFFFF'>{0:###,###,##0}</color>", pBaseReward + pBonusReward);
        }
    }

    /// <summary>
    /// Centres the slot's anchors so pPos is measured from the middle of the parent, fills it with
    /// the reward, and waits one frame before the punch-scale effect.
    /// </summary>
    IEnumerator ShowRewardItem(RewardBase pRewardBase, NetData.ObtainObj pObj, Vector2 pPos)
    {
        RectTransform rectTr = null;

        rectTr = pRewardBase.GetComponent<RectTransform>();

        rectTr.anchorMax = rectTr.anchorMin = Vector2.one * 0.5f;
        rectTr.anchoredPosition = pPos;

        pRewardBase.gameObject.SetActive(true);
        pRewardBase.UpdateReward(pObj);

        yield return WaitSecond.EndOfFrame;

        LeanTween.scale(pRewardBase.gameObject, Vector3.one, 0.4f).setFrom(Vector3.one).setEase(LeanTweenType.punch);

        yield return WaitSecond.Get(0.4f);
    }

    /// <summary>
    /// For set rewards the id is parsed as an integer and looked up with the user's gender;
    /// int.Parse throws on a non-numeric id. Other types are looked up directly by id.
    /// </summary>
    private AvatarCostumeParam GetAvatarCostumeInfo(UIHelper.ObtainType pType, string pID)
    {
        if (pType == UIHelper.ObtainType.set)
        {
            int parseId = int.Parse(pID);
            return GameLib.NetTable.GetAvatarCostumeParamSetIDAndGenderAndNotEqualsRevalue(parseId, GameLib.NetManager.user.sex, 0);
        }
        else
        {
            return GameLib.NetTable.GetAvatarCostumeParam(pID);
        }
    }

    /// <summary>
    /// Shows the level-up popup only when the level went up, and the new-episode popup only when
    /// the episode advanced and a next stage exists. Each waits until its popup's callback runs.
    /// The front cover is hidden last.
    /// </summary>
    private IEnumerator OnShowFx(bool pIsNextAble)
    {
        bool isPopupNext;

        yield return WaitSecond.Get(0.5f);

        isPopupNext = false;
        if (_resultGame.before.lvl < _resultGame.after.lvl)
        {
            isPopupNext = false;
            storyResultPopup.Show(Story_Result_Popup.STORYMODE_RESULT_POPUP_STATE.LEVEL_UP, _resultGame.after.lvl, () => isPopupNext = true);
            while (false == isPopupNext)
            {
                yield return WaitSecond.EndOfFrame;
            }

            yield return WaitSecond.Get(0.5f);
        }

        if (_resultGame.before.episode < _resultGame.after.episode && pIsNextAble)
        {
            isPopupNext = false;
            storyResultPopup.Show(Story_Result_Popup.STORYMODE_RESULT_POPUP_STATE.NEW_EPISODE_OPEN, _resultGame.after.episode, () => isPopupNext = true);
            while (!isPopupNext)
            {
                yield return WaitSecond.EndOfFrame;
            }
        }

        frontCover.gameObject.SetActive(false);
    }
    
    public void Hide()
    {
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Clears the stage's props, releases the team with no next stage, and returns to the story
    /// ready page for the same stage.
    /// </summary>
    private void RetryStage()
    {
        var store = FindObjectOfType<StoryStage>();
        store.propManager.Clear();
        StageForm.TeamRelease(false, null);
        UISceneController.Instance.ChangePage(UISceneController.Page.MAIN_PAGE_STORYMODE_READY, true, true, false);
    }

    // 다음 스테이지용
    private void NextBattle(StoryParam pNextParam)
    {
        var store = FindObjectOfType<StoryStage>();
        store.propManager.Clear();

        StageForm.TeamRelease(false, pNextParam);
        UISceneController.Instance.ChangePage(UISceneController.Page.MAIN_PAGE_STORYMODE_READY, true, true, false);
    }

    /// <summary>
    /// Besides leaving the stage, turns story auto play off and resets its count.
    /// </summary>
    private void GotoMain()
    {
        var store = FindObjectOfType<StoryStage>();
        store.propManager.Clear();

        StageForm.TeamRelease(false, null);

        UISceneController.Instance.ChangePage(UISceneController.Page.MAIN_DEFAULT, true, true, false);

        GameLib.DynamicEnvironment.IsStoryAuto = false;
        GameLib.DynamicEnvironment.AutoPlayCount = 0;
    }

    private void GoToStagePage()
    {
        var store = FindObjectOfType<StoryStage>();
        store.propManager.Clear();

        StageForm.TeamRelease(false, null);

        UISceneController.Instance.ChangePage(UISceneController.Page.MAIN_PAGE_STORYMODE, true, true, false);
    }

    /// <summary>
    /// Looks for a next stage among stages of the same story type whose required level the user
    /// meets. Returns null when nothing qualifies.
    /// </summary>
    private StoryParam GetNextStage(StoryParam pStoryParam)
    {
        StoryParam sameStory;
        int tickStory;

        // In mode "n", a current stage below the highest reachable stage in its episode needs
        // stage + 1 to exist in that list. For example, reachable stages 1 to 4 and current 3 give
        // stage 4.
        if (pStoryParam.storytype.Equals("n"))
        {
            List<StoryParam> storyList = new List<StoryParam>();
            var infinityStoryList = GameLib.NetTable.GetStoryList();

            for (tickStory = 0; tickStory < infinityStoryList.Count; tickStory++)
            {
                sameStory = infinityStoryList[tickStory];
                if (!sameStory.storytype.Equals(pStoryParam.storytype) || sameStory.episode != pStoryParam.episode || sameStory.level > GameLib.NetManager.user.GetLevel()) continue;
                storyList.Add(sameStory);
            }

            if (storyList.Count <= 0) return null;

            // Sorting by stage, highest first, makes index 0 the highest reachable stage.
            storyList.Sort((x, y) => y.stage.CompareTo(x.stage));
            if (pStoryParam.stage < storyList[0].stage)
            {
                for (int index = 0; index < storyList.Count; index++)
                {
                    if (storyList[index].stage == pStoryParam.stage + 1)
                        return storyList[index];
                }
                return null;
            }

            storyList.Clear();

            // After the last reachable stage, the next stage is stage 1 of the next episode. This
            // search keeps only the same storytype.
            int episode = pStoryParam.episode + 1;
            for (tickStory = 0; tickStory < infinityStoryList.Count; tickStory++)
            {
                sameStory = infinityStoryList[tickStory];
                if (!sameStory.storytype.Equals(pStoryParam.storytype) || sameStory.episode != episode) continue;
                if (sameStory.level > GameLib.NetManager.user.GetLevel()) continue;
                storyList.Add(sameStory);
            }
            if (storyList.Count <= 0) return null;

            for (int index = 0; index < storyList.Count; index++)
            {
                if (storyList[index].stage == 1)
                {
                    return storyList[index];
                }
            }

            return null;
        }
        else
        {
            // Other story types never move to another episode: the last reachable stage of an
            // episode returns null.
            List<StoryParam> tmpNextStoryList = new List<StoryParam>();
            var sentoryList = GameLib.NetTable.GetStoryList();

            for (int tickNextStory = 0; tickNextStory < sentoryList.Count; tickNextStory++)
            {
                var news = sentoryList[tickNextStory];
                if (!news.storytype.Equals(pStoryParam.storytype)) continue;
                if (news.episode != pStoryParam.episode) continue;
                if (news.level > GameLib.NetManager.user.GetLevel()) continue;
                tmpNextStoryList.Add(news);
            }
            if (tmpNextStoryList.Count <= 0) return null;

            tmpNextStoryList.Sort((x, y) => y.stage.CompareTo(x.stage));

            var story = tmpNextStoryList[0];
            if (pStoryParam.stage >= story.stage) return null;

            for (int index = 0; index < tmpNextStoryList.Count; index++)
            {
                var nextStory = tmpNextStoryList[index];
                // The level check repeats the filter above, so any entry with stage + 1 qualifies.
                if (nextStory.stage == pStoryParam.stage + 1 && nextStory.level <= GameLib.NetManager.user.GetLevel()) return nextStory;
            }

            return null;
        }
    }
}
