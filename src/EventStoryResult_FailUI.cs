/*
 * Runs the lose-result screen of an event story battle. Show plays the lose sound, wires both
 * buttons while disabled, shows the retry energy cost and a random NPC tip, then waits on
 * OnSendServerGameResult. That coroutine reports the match to the server, and its callback decides
 * whether retry becomes clickable. Only after that does the map button turn on. Retry sends a
 * regame request, and on error it falls back to GoToStagePage, which releases the teams and
 * returns to the event story page.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class EventStoryResult_FailUI : MonoBehaviour
{
    public GameObject root;
    public Story_AdvisePanel storyAdvisePanel;

    public Button btnMap;
    public Button btnRetry;  
    public bool isRetryRequest;
    #region retry
    public Text txtRetryCondition;
    public Text txtRetryNPCSpeak;
    #endregion retry

    public IEnumerator Show(Story_AutoPanel pAutoPanel)
    {
        gameObject.SetActive(true);
        // If the stage is not found yet, wait two frames for it to appear, then look again before
        // playing the sound.
        EventStoryStage module = FindObjectOfType<EventStoryStage>();
        if (module == null)
        {
            yield return WaitSecond.EndOfFrame;
            yield return WaitSecond.EndOfFrame;
            module = FindObjectOfType<EventStoryStage>();
        }
        module.PlaySFX(EventStoryStage.STAGE_SFX.ingame_result_lose);

        isRetryRequest = false;
        btnMap.enabled = false;
        // Clearing listeners first keeps repeated Show calls from stacking handlers. The retry
        // lambda captures module, so a retry restarts this same stage.
        btnMap.onClick.RemoveAllListeners();
        btnMap.onClick.AddListener(GoToStagePage);

        btnRetry.interactable = false;
        btnRetry.onClick.RemoveAllListeners();
        btnRetry.onClick.AddListener(() => RetryBattle(module));

        // 재시도 경우 에너지 수치
        if (txtRetryCondition != null)
        {
            int energy = EventStoryForm.EnterTo.GetParam().energy;
            // With an energy cost of 5 this shows "X5". The format always prints at least one
            // digit, so 0 shows as "X0".
            txtRetryCondition.text = string.Format("X{0:##0}", energy);
        }
        // 재시도 Npc 말 
        txtRetryNPCSpeak.text = GameLib.NetTable.GetUITxt(string.Format("ingame_result_lose_tip_{0:00}", UnityEngine.Random.Range(1, 4)));

        storyAdvisePanel.Show(false);
        yield return StartCoroutine(OnSendServerGameResult(pAutoPanel));

        btnMap.enabled = true;
    }

    private IEnumerator OnSendServerGameResult(Story_AutoPanel pAutoPanel)
    {
        // The callback sets this to 1, and the loop at the end polls it each frame, so Show
        // resumes only after the server answers.
        int _msgReqStatus = 0 ;

        GameLib.NetManager.ReqEventStoryFinish(
            EventStoryForm.EnterTo.play_seq,
            EventStoryForm.EnterTo.musicID, EventStoryForm.EnterTo.musicEnd,
            EventStoryForm.EnterTo.myMemberScores[0],
            EventStoryForm.EnterTo.myMemberScores[1],
            EventStoryForm.EnterTo.myMemberScores[2],
            EventStoryForm.EnterTo.enemyMemberScores[0],
            EventStoryForm.EnterTo.enemyMemberScores[1],
            EventStoryForm.EnterTo.enemyMemberScores[2],
			(pResultErrorCode, pGameResult) =>
            {
				if (pResultErrorCode == GameLib.NetManager.ErrorCode.NONE)
				{
					// Retry becomes clickable only on success with a result, outside auto key-note
					// mode, and when current energy covers the cost. For example, energy 3 against
					// a cost of 5 keeps it disabled.
					if (pGameResult != null && txtRetryCondition != null)
					{
						int reqEnergy = EventStoryForm.EnterTo.GetParam().energy;
						if (BaseStageForm<StageForm>.EnterTo.isAutoKeyNote)
							btnRetry.interactable = false;
						else
						if (GameLib.NetManager.energyStatus.energy < reqEnergy)
							btnRetry.interactable = false;
						else
							btnRetry.interactable = true;
					}
				}
				else
				{
					if (UISceneController.Instance != null)
						UISceneController.Instance.AlertBox(
							new AlertBox.AlertParam(
								AlertBox.AlertType.CONFIRM,
								new Vector2(700, 400),
								SingletonWithMono<GameLib.FontManager>.Instance.GetText(GameLib.FontManager.TableType.SYSTEM, pResultErrorCode.ToString()),
								32,
								"message_btn_confirm",
								"message_btn_cancel"), null);
				}

				// With an auto panel, the in-game session is exited and retry is disabled,
				// whatever the outcome above.
				if (pAutoPanel != null)
				{
					pAutoPanel.OnExitInGame(false, false);
					btnRetry.interactable = false;
				}
				_msgReqStatus = 1;
			});

        while (_msgReqStatus == 0)
            yield return WaitSecond.EndOfFrame;
    }

    private void GoToStagePage()
    {
        // If the check fails, the page changes without cleanup. Otherwise props and teams are
        // released and the selected index is reset to -1 first.
        if (EventStoryForm.Check() == false)
            UISceneController.Instance.ChangePage(UISceneController.Page.MAIN_PAGE_EVENTSTORY, true, true, false);
        else
        {
            EventStoryStage module = FindObjectOfType<EventStoryStage>();
            if (module != null)
                module.propManager.Clear();

            EventStoryForm.EnterTo.enemyTeam.ReleaseTeam();
            EventStoryForm.EnterTo.myTeam.ReleaseMember(1);
            EventStoryForm.EnterTo.myTeam.ReleaseMember(2);
            EventStoryForm.EnterTo.myTeam.ReleaseMember(0);

            GameLib.DynamicEnvironment.SetSelectEventStoryIndex(-1);

            UISceneController.Instance.ChangePage(UISceneController.Page.MAIN_PAGE_EVENTSTORY, true, true, false);
        }
    }

    public void RetryBattle(EventStoryStage pModule)
    {
        // This blocks repeat taps while a request is pending. The flag is reset only on error, so
        // after a successful request further taps are ignored.
        if (isRetryRequest)
            return;

        isRetryRequest = true;
        GameLib.NetManager.ReqEventStoryReGame(EventStoryForm.EnterTo.play_seq, (pResultErrorCode) =>
		{
			if (pResultErrorCode != GameLib.NetManager.ErrorCode.NONE)
			{
				UISceneController.Instance.AlertBox(
					new AlertBox.AlertParam(
						AlertBox.AlertType.CONFIRM,
						new Vector2(700, 400),
						SingletonWithMono<GameLib.FontManager>.Instance.GetText(GameLib.FontManager.TableType.SYSTEM, pResultErrorCode.ToString()),
						32,
						"message_btn_confirm",
						"message_btn_cancel"), null);

				isRetryRequest = false;
				GoToStagePage();
			}
			else
			{
				storyAdvisePanel.Hide();

				pModule.isRetry = true;
				pModule.RetryGame();
			}
		});
    }
}
