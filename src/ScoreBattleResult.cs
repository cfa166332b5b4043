/*
 * Runs the end-of-match result screen for a score battle. Show waits until the stage and music
 * station objects exist, then gets a result, either from the server or, in editor mode, as a fixed
 * sample built locally. It then plays a fade and win animation, fills in the judge counts and
 * level bar, counts up the rewards and score, and pops in the obtained items. The result field is
 * the shared state: it is set first and read by every later display step, so it must be assigned
 * before those steps run. Both the OK button and a server error alert lead to GotoScoreBattle,
 * which removes the avatars and changes page.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ScoreBattleResult : MonoBehaviour
{
    public Animation resultAnimation;

    public RectTransform imgLevelNowExp;

    public UnityEngine.UI.Text txtTotalScore;
    public UnityEngine.UI.Text txtRewardDen;
    public UnityEngine.UI.Text txtRewardExp;

    public UnityEngine.UI.Text txtLvl;
    public UnityEngine.UI.Text txtExpRatio;


    public Text[] txtJudgeResult;

    public Image backCover;
    public Image frontCover;
    public UnityEngine.UI.Slider imgLevelAfterProgress;
    public GameObject winMark;

    public GameObject resultWindow;

    public UnityEngine.UI.Button btnOK;

    /// <summary>
    /// Reward item slots, filled one per obtained item in obtain_list order.
    /// </summary>
    [SerializeField] private RewardBase[] rewardBases;

    /// <summary>
    /// Stays null until a result arrives, and is reset to null at the start of each server request.
    /// </summary>
    private GameLib.NetData.ScoreBattleDone result = null;
    public GameLib.NetData.ScoreBattleDone getResult
    {
        get { return result; }
    }


    /// <summary>
    /// Coroutine that must be started through StartCoroutine; it yields until the whole
    /// presentation except the score count-up has finished.
    /// </summary>
    public IEnumerator Show()
    {
        ScoreBattleStage stage = null;
        MusicStationScoreBattle musicStation = null;

        this.gameObject.SetActive(true);
        // Polls once per frame and keeps waiting for as long as either object is missing from the
        // scene.
        do
        {
            stage = FindObjectOfType<ScoreBattleStage>();
            musicStation = FindObjectOfType<MusicStationScoreBattle>();

            if (stage == null || musicStation == null)
                yield return WaitSecond.EndOfFrame;

        } while (stage == null || musicStation == null);

        // The button is disabled until the sequence ends. Old listeners are removed so that
        // repeated Show calls do not stack several GotoScoreBattle handlers.
        btnOK.enabled = false;
        btnOK.onClick.RemoveAllListeners();
        btnOK.onClick.AddListener(() =>
        {
            GotoScoreBattle();
        });


        long pGameSeq = BaseStageForm<ScoreBattleStageForm>.EnterTo.play_seq;
        string pMusicID = BaseStageForm<ScoreBattleStageForm>.EnterTo.musicID;

        if (stage.isEditorMode == false)
        {
            // Blocks until the server callback has stored a non-null result.
            yield return StartCoroutine(OnSendServerGameResult(pGameSeq, pMusicID, stage.resultInfo.score.RawValue, stage.isCrazyTime));
        }
        else
        {
            // Editor mode skips the server and builds a fixed sample result with rewards, level
            // data and one obtained item.
            result = new GameLib.NetData.ScoreBattleDone();
            result.before = new GameLib.NetData.ScoreBattleDone.LevelData();
            result.after = new GameLib.NetData.ScoreBattleDone.LevelData();
            result.obtain_list = new List<GameLib.NetData.ObtainObj>();

            result.plus_reward = new GameLib.NetData.ScoreBattleDone.BaseReward();
            result.base_reward = new GameLib.NetData.ScoreBattleDone.BaseReward();
            result.base_reward.den = 10000;
            result.base_reward.exp = 500;

            result.plus_reward.exp = 750;
            result.plus_reward.den = 15000;

            {
                result.before.exp = GameLib.NetManager.user.exp;
                result.before.lvl = GameLib.NetManager.user.lvl;
                result.before.max_exp = GameLib.NetManager.user.max_exp;
                result.before.max_episode = 1;
                result.before.max_energy = GameLib.NetManager.energyStatus.max_energy;

                // The level stays the same here, so ShowScore's level loop runs once and only
                // moves the bar. For example, user exp 100 with max 2000 gives after.exp 1350, and
                // the bar animates to 0.675.
                result.after.exp = GameLib.NetManager.user.exp + result.base_reward.exp + result.plus_reward.exp;
                result.after.max_exp = GameLib.NetManager.user.max_exp;
                result.after.lvl = GameLib.NetManager.user.lvl;
                result.after.max_exp = GameLib.NetManager.user.max_exp;
                result.after.max_episode = 1;
                result.after.max_energy = GameLib.NetManager.energyStatus.max_energy;

                GameLib.NetData.ObtainObj add_obj = new GameLib.NetData.ObtainObj();
                add_obj.id = "g6";
                add_obj.qty_days = 99;
                add_obj.type = "gem";
                result.obtain_list.Add(add_obj);
            }
        }

        // The steps run in strict order: darken and win animation, fill the static stats while
        // covered, uncover, then run the counters.
        yield return StartCoroutine(BeginResultFX(stage));

        SetBaseResultInformation(stage);

        yield return StartCoroutine(HideResultFX());

        // ShowScore is started without being awaited, so it runs alongside the reward pop-ins. The
        // OK button is enabled once the pop-ins finish, even if the counters are still rolling.
        StartCoroutine(ShowScore(stage, stage.resultInfo.score.RawValue));
        yield return StartCoroutine(ShowObtainReward());

        btnOK.enabled = true;
    }

    private IEnumerator OnSendServerGameResult(long pGameSeq, string pMusicID, int pScore, bool pIsCrazyTime)
    {
        // Completion flag for the polling loop below. It is set to 1 only when a non-null result
        // has been stored.
        int _msgReqStatus = 0;
        result = null;

        GameLib.NetManager.ScoreBattleFinish(pGameSeq, pMusicID, pScore, pIsCrazyTime, (GameLib.NetManager.ErrorCode pErorCode, GameLib.NetData.ScoreBattleDone pResult) =>
        {
            // On an error the result stays null and the flag stays 0, so this coroutine keeps
            // waiting. Either alert choice leaves through GotoScoreBattle.
            if (pErorCode != GameLib.NetManager.ErrorCode.NONE)
            {
                UISceneController.Instance.AlertBox(new AlertBox.AlertParam(AlertBox.AlertType.CONFIRM
                    , new Vector2(800f, 400f)
                    , GameLib.NetTable.GetSystemTxt(pErorCode.ToString())
                    , 32
                    , "message_btn_confirm"
                    , "message_btn_cancel"
                    , string.Empty
                    , string.Empty), (AlertBox.UserSelect pInputResult) =>
                    {
                        GotoScoreBattle();
                    });
            }
            else
            {
                result = pResult;
            }

            if (result != null)
            {
                _msgReqStatus = 1;
            }
        });

        while (_msgReqStatus == 0)
        {
            yield return WaitSecond.EndOfFrame;
        }
    }

    private IEnumerator BeginResultFX(ScoreBattleStage pStage)
    {
        pStage.PlaySFX(ScoreBattleStage.STAGE_SFX.ingame_result_win);


        backCover.gameObject.SetActive(true);

        // The alpha steps through 0, 0.2, 0.4, 0.6 and 0.8, one per frame, then stops because 1.0
        // exceeds 0.9. The last alpha drawn is about 0.8.
        float _alpha = 0;
        while (_alpha <= 0.9f)
        {
            backCover.color = new Color(0, 0, 0, _alpha);

            yield return WaitSecond.EndOfFrame;

            _alpha += 0.2f;
        }
        pStage.PlaySFX(ScoreBattleStage.STAGE_SFX.ingame_result_win_effect);

        resultAnimation.gameObject.SetActive(true);
        float elapTime = 0;
        while (true)
        {
            // The clip is sampled by hand at the accumulated frame time instead of being played.
            // After 2.2 seconds the loop shows the win mark and exits.
            resultAnimation.clip.SampleAnimation(resultAnimation.gameObject, elapTime);

            yield return WaitSecond.EndOfFrame;

            elapTime += Time.deltaTime;

            if (elapTime > 2.2f)
            {
                winMark.SetActive(true);
                break;
            }
        }
    }

    private IEnumerator HideResultFX()
    {
        // Starts from full black, which is a jump from the roughly 0.8 left by BeginResultFX. It
        // then fades down by 0.2 per frame until below zero.
        float _alpha = 1;

        while (_alpha >= 0)
        {
            this.backCover.color = new Color(0, 0, 0, _alpha);

            yield return WaitSecond.EndOfFrame;

            _alpha -= 0.2f;
        }

        {
            // The cover is deactivated, then a half-second pause follows before the counters
            // start.
            this.backCover.gameObject.SetActive(false);

            yield return WaitSecond.Get(0.5f);
        }
    }

    private void SetBaseResultInformation(ScoreBattleStage pStage)
    {
        // The order here must match the order of the txtJudgeResult labels. The loop is bounded by
        // the label array, so it can have no more than six entries.
        int[] judgeResult = new int[]
        {
            pStage.musicStation.maxComboPerfect,                            // 콤보
            pStage.musicStation.countPerfect,                               // 퍼펙트
            pStage.musicStation.countGreat,                                 // 그레이트
            pStage.musicStation.countCool,                                  // 쿨
            pStage.musicStation.countBad,                                   // 배드
            pStage.musicStation.countMiss,                                  // 미스
        };

        for (int i = 0; i < txtJudgeResult.Length; i++)
        {
            this.txtJudgeResult[i].text = judgeResult[i].ToString();
        }
        txtLvl.text = string.Format("Lv.{0}", result.before.lvl);

        // Bar value is the before-exp ratio. For example, 300 of 1000 gives 0.3, a 137.4-wide exp
        // image (458 × 0.3) and the label (30.00%).
        imgLevelAfterProgress.value = (float)result.before.exp / (float)result.before.max_exp;
        // This width is set only here and zeroed on a level-up; the tweens below do not update it.
        imgLevelNowExp.sizeDelta = new Vector2(458 * (imgLevelAfterProgress.value), -4);
        txtExpRatio.text = string.Format("({0:P2})", ((float)result.before.exp / (float)result.before.max_exp));

        // All reward slots are hidden before the window opens. ShowObtainReward turns them back on
        // one by one.
        GameLib.RewardHelper.SetActiveAll(rewardBases, false);
        resultWindow.SetActive(true);
    }

    /// <summary>
    /// Walks every level from before.lvl to after.lvl inclusive. Each level passed fills the bar to
    /// 1 over 0.2 seconds, then resets it to 0 and raises the label. The last iteration tweens to
    /// the final ratio. For example, 5→7 fills twice (Lv.6, Lv.7), then moves to
    /// after.exp/after.max_exp.
    /// </summary>
    private IEnumerator ShowScore(ScoreBattleStage pStage, int pTotalScore)
    {
        int _before_lvl = result.before.lvl;
        txtLvl.text = string.Format("Lv.{0}", result.before.lvl);

        // 레벨업 했을 경우
        for (int index = result.before.lvl; index <= result.after.lvl; index++)
        {
            // 레벨 증감 코루틴
            if (index < result.after.lvl)
            {
                LeanTween.value(imgLevelAfterProgress.gameObject, (updateSize) =>
                {
                    imgLevelAfterProgress.value = updateSize;
                    txtExpRatio.text = string.Format("({0:P2})", updateSize);
                }, imgLevelAfterProgress.value
                , 1, 0.2f);

                // The wait of 0.21 seconds outlasts the 0.2-second tween, so the reset below is
                // not overwritten by a still-running tween.
                yield return WaitSecond.Get(0.21f);

                imgLevelAfterProgress.value = 0;
                txtExpRatio.text = string.Format("({0:P2})", 0f);
                imgLevelNowExp.sizeDelta = new Vector2(0, -4);

                txtLvl.text = string.Format("Lv.{0}", ++_before_lvl);
            }
            else
            {
                LeanTween.value(imgLevelAfterProgress.gameObject, (updateSize) =>
                {
                    imgLevelAfterProgress.value = updateSize;
                    txtExpRatio.text = string.Format("({0:P2})", updateSize);
                }, imgLevelAfterProgress.value
                , (float)result.after.exp / (float)result.after.max_exp, 0.2f);

                yield return WaitSecond.Get(0.21f);
            }
        }
        pStage.PlaySFX(ScoreBattleStage.STAGE_SFX.ingame_result_numberroll);

        float _showRewardDen = 0;
        // Counts up in about 27 steps of 0.01 seconds. Each step shows the value from before that
        // step's increment. A zero reward skips the loop, and the exact total is written
        // afterwards either way.
        float _addRewardDen = result.base_reward.den / 27f;

        while (_showRewardDen < result.base_reward.den)
        {
            txtRewardDen.text = string.Format("<color='#FFFFFF'>{0:###,###,##0}</color>", _showRewardDen);

            yield return WaitSecond.Get(0.01f);

            _showRewardDen += _addRewardDen;
        }

        // A plus reward, when present and nonzero, is appended in green inside parentheses after
        // the base amount.
        if (result.plus_reward == null || result.plus_reward.den == 0)
        {
            txtRewardDen.text = string.Format("<color='#FFFFFF'>{0:###,###,##0}</color>", result.base_reward.den);
        }
        else
        {
            txtRewardDen.text = string.Format("<color='#FFFFFF'>{0:###,###,##0}</color><color='#22FF22'> (+ {1:###,###,##0})</color>", result.base_reward.den, result.plus_reward.den);
        }

        pStage.PlaySFX(ScoreBattleStage.STAGE_SFX.ingame_result_numberroll);

        float _showRewardExp = 0;
        // Same 27-step count-up as the den counter, this time applied to base exp.
        float _addRewardExp = result.base_reward.exp / 27f;

        while (_showRewardExp < result.base_reward.exp)
        {
            txtRewardExp.text = string.Format("<color='#FFFFFF'>{0:###,###,##0}</color>", _showRewardExp);

            yield return WaitSecond.Get(0.01f);

            _showRewardExp += _addRewardExp;
        }
        if (result.plus_reward == null || result.plus_reward.exp == 0)
        {
            txtRewardExp.text = string.Format("<color='#FFFFFF'>{0:###,###,##0}</color>", result.base_reward.exp);
        }
        else
        {
            txtRewardExp.text = string.Format("<color='#FFFFFF'>{0:###,###,##0}</color><color='#22FF22'> (+ {1:###,###,##0})</color>", result.base_reward.exp, result.plus_reward.exp);
        }

        pStage.PlaySFX(ScoreBattleStage.STAGE_SFX.ingame_result_numberroll);

        float _showScore = 0;
        // Float step, so scores smaller than 27 still advance. The displayed value is truncated to
        // an int each step, and the exact score is set after the loop.
        float _addScore = pTotalScore / 27f;

        while (_showScore < pTotalScore)
        {
            txtTotalScore.text = string.Format("{0:###,###,##0}", (int)_showScore);

            yield return WaitSecond.Get(0.01f);

            _showScore += _addScore;
        }

        txtTotalScore.text = string.Format("{0:###,###,##0}", (int)pTotalScore);
    }

    private IEnumerator ShowObtainReward()
    {

        # region Obtain Reward
        {
            List<GameLib.NetData.ObtainObj> rewardList = result.obtain_list;
            // A null obtain list shows no items, and the coroutine ends at once.
            if (rewardList != null)
            {
                for (int listIndex = 0; listIndex < rewardList.Count; listIndex++)
                {
                    int rewardIndex = listIndex;

                    rewardBases[rewardIndex].gameObject.SetActive(true);
                    rewardBases[rewardIndex].UpdateReward(rewardList[rewardIndex]);

                    // Punch-eased scale over 0.4 seconds. The matching 0.4-second wait makes the
                    // items appear strictly one after another.
                    LeanTween.scale(rewardBases[rewardIndex].gameObject, Vector3.one, 0.4f)
                .setFrom(Vector3.one)
                .setEase(LeanTweenType.punch);
                    yield return WaitSecond.Get(0.4f);
                }
            }
        }
        # endregion
    }

    /// <summary>
    /// Reached from the OK button and from the server error alert. It clears the stored avatars,
    /// then tears down each avatar that still exists on the stage.
    /// </summary>
    private void GotoScoreBattle()
    {
        #region 플레이한 아바타 모두 삭제
        ScoreBattleStageForm.EnterTo.ClearAvatar();

        ScoreBattleStage SBStage = FindObjectOfType<ScoreBattleStage>();
        if (SBStage != null)
        {
            if (SBStage.enemyAvatar != null)
            {
                // ExitVersusMode is called before destruction. DestroyImmediate makes sure the
                // objects are gone before the page change below.
                SBStage.enemyAvatar.ExitVersusMode();
                DestroyImmediate(SBStage.enemyAvatar.gameObject);
            }
            if (SBStage.bossAvatar != null)
            {
                SBStage.bossAvatar.ExitVersusMode();
                DestroyImmediate(SBStage.bossAvatar.gameObject);
            }
            if (SBStage.ownAvatar != null)
            {
                SBStage.ownAvatar.ExitVersusMode();
                DestroyImmediate(SBStage.ownAvatar.gameObject);
            }
        }
        #endregion

        UISceneController.Instance.ChangePage(UISceneController.Page.MAIN_PAGE_SCOREBATTLE, true, true, false);

    }

}
