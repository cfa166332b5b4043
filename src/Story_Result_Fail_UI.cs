/*
 * Shows the story-mode defeat screen and handles its two exits. Show plays the lose sound, handles
 * the first-stage tutorial case and reports the finished play to the server with StoryGameFinish.
 * Its callback writes the retry cost and enables retry only when current energy covers it; on a
 * server error it alerts and calls ExitBattle. ExitBattle clears the stage, resets story auto-play
 * and returns to the story page. RetryBattle asks the server to restart the same play_seq, and
 * isRetryRequest blocks repeat requests.
 */
using UnityEngine;
using UnityEngine.UI;
using GameLib;

public class Story_Result_Fail_UI : MonoBehaviour
{
    public Story_AdvisePanel storyAdvisePanel;

    public GameObject panel;

    public Text stageNumber;

    // 재도전 요청
    // true 일경우 재도전 요청을 하지 않음.
    public bool isRetryRequest;

    // 리트라이 횟수
    public int retryCount;
    // Retry 버튼
    public Button btnRetry;

    // Condition Text
    public Text txtRetryCondition;

    // Keytalk Speak Text
    public Text txtRetryNPCSpeak;

    public float retryAdvantage;

    public void Show(Story_AutoPanel pAutoPanel)
    {
        // Reset the retry guard for this new defeat screen; the retry button stays disabled until
        // the server reply confirms there is enough energy.
        isRetryRequest = false;
        btnRetry.enabled = false;

        StoryStage storyStage = FindObjectOfType<StoryStage>();
        if (storyStage == null)
            storyStage = FindObjectOfType<StoryStage>();

        storyStage.PlaySFX(StoryStage.STAGE_SFX.ingame_result_lose);

        bool isTutorial = false;
        // The tutorial case covers only episode 1 stage 1 while phase A2 is not complete: it hides
        // the panel and records A2 progress.
        if (BaseStageForm<StageForm>.EnterTo.episodeIndex == 1 && BaseStageForm<StageForm>.EnterTo.stageIndex == 1 && !GameConfiguration.Instance.IsTutoComplete(TutorialMgr.Phase.A2))
        {
            panel.SetActive(false);
            GameConfiguration.Instance.SetTutoProgress((int)TutorialMgr.Phase.A2, true);
            isTutorial = true;
        }

        // The A2 fail guidance shows only if the tutorial manager is currently in phase A2.
        if (isTutorial && UISceneController.Instance.Tutorial.nowPhase == TutorialMgr.Phase.A2)
            UISceneController.Instance.Tutorial.ShowA2Fail();

        stageNumber.text = BaseStageForm<StageForm>.EnterTo.stageIndex.ToString();
        string gameMode = UIHelper.ConvertScenario(BaseStageForm<StageForm>.EnterTo.difficulty_mode);

        // The stage parameters are read before the request; if they are null, the cost text and
        // button are left untouched.
        var param = NetTable.GetStoryParam(BaseStageForm<StageForm>.EnterTo.episodeIndex, BaseStageForm<StageForm>.EnterTo.stageIndex, gameMode);

        // Reports the loss for this play_seq; the reply decides between showing the retry cost and
        // leaving the battle.
        NetManager.StoryGameFinish(gameMode, BaseStageForm<StageForm>.EnterTo.episodeIndex, BaseStageForm<StageForm>.EnterTo.stageIndex, BaseStageForm<StageForm>.EnterTo.play_seq, 0, false, 0, 0, (pResultErrorCode, pGameResult) =>
        {
            if (pResultErrorCode == NetManager.ErrorCode.Success && param != null)
            {
                var count = param.energy;

                if (this.txtRetryCondition != null)
                {
                    // The "##0" format keeps at least one digit, so a cost of 5 shows "X5" and 0
                    // shows "X0".
                    this.txtRetryCondition.text = string.Format("X{0:##0}", count);
                    // For example, a cost of 5 with 4 energy leaves the button disabled.
                    btnRetry.enabled = NetManager.energyStatus.energy >= count;

                    // Retry cannot be pressed while auto key-note play is on.
                    if (BaseStageForm<StageForm>.EnterTo.isAutoKeyNote)
                    {
                        this.btnRetry.interactable = false;
                    }
                }
            }

            // On failure, alert and leave; the auto panel branch below still runs afterwards.
            if (pResultErrorCode != NetManager.ErrorCode.Success)
            {
                if (UISceneController.Instance != null)
                    UISceneController.Instance.AlertBox(new AlertBox.AlertParam(AlertBox.AlertType.CONFIRM, new Vector2(700f, 400f), FontManager.Instance.GetText(FontManager.TableType.SYSTEM, pResultErrorCode.ToString()), 32, "message_btn_confirm", "message_btn_cancel"));
                this.ExitBattle();
            }

            // When an auto panel is given, it is told the game ended and retry is locked even if
            // the energy check passed.
            if (pAutoPanel != null)
            {
                pAutoPanel.OnExitInGame(false, false);
                this.btnRetry.interactable = false;
            }
        });

        // The integer Random.Range excludes its upper bound, so one of tips _01 to _03 is picked.
        txtRetryNPCSpeak.text = NetTable.GetUITxt(string.Format("ingame_result_lose_tip_{0:00}", Random.Range(1, 4)));

        gameObject.SetActive(true);
        storyAdvisePanel.Show(true);
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }

    //미션 종료
    public void ExitBattle()
    {
        // Exceptions during cleanup are swallowed so the page change below always runs.
        try
        {
            var pStage = FindObjectOfType<StoryStage>();
            if (pStage != null)
            {
                pStage.propManager.Clear();

                StageForm.TeamRelease(true, null);
            }
            else
            {
                StageForm.TeamRelease(true, null);
            }

            // Clearing the auto-play state makes the next story entry start without auto.
            DynamicEnvironment.IsStoryAuto = false;
            DynamicEnvironment.AutoPlayCount = 0;
        }
        catch (System.Exception) { }

        UISceneController.Instance.ChangePage(UISceneController.Page.MAIN_PAGE_STORYMODE, true, true, false);
    }


    public void RetryBattle()
    {
        // Ignore taps while a request is pending, or after one has succeeded.
        if (isRetryRequest)
        {
            return;
        }

        isRetryRequest = true;

        StoryStage storyStage = FindObjectOfType<StoryStage>();

        NetManager.StoryReGame(BaseStageForm<StageForm>.EnterTo.play_seq, (pErrorCode) =>
        {

            if (pErrorCode != NetManager.ErrorCode.Success)
            {
                UISceneController.Instance.AlertBox(new AlertBox.AlertParam(AlertBox.AlertType.CONFIRM, new Vector2(700f, 400f), FontManager.Instance.GetText(FontManager.TableType.SYSTEM, pErrorCode.ToString()), 32, "message_btn_confirm", "message_btn_cancel"));
                // Clear the guard on failure before leaving the battle.
                isRetryRequest = false;
                this.ExitBattle();
            }
            else
            {
                // Auto key-note stays on only while auto time remains.
                if (BaseStageForm<StageForm>.EnterTo.isAutoKeyNote)
                    BaseStageForm<StageForm>.EnterTo.isAutoKeyNote = NetManager.UseableAutoTime > 0;

                // The stage is looked up before the request; it is flagged as a retry before
                // RetryGame runs.
                storyStage.isRetry = true;
                storyStage.RetryGame();

                storyAdvisePanel.Hide();
            }
        });
    }
}
