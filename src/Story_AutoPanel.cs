/*
 * Runs the overlay for repeated automatic story play as a controller over AUTO_STATE, with a
 * STATE_ coroutine for each of the HIDE, COUNT, PLAY and REWARD phases. COUNT shows a sprite
 * countdown, then hides the panel and, if story auto is still on, calls reqStoryStart to begin the
 * next run. PLAY waits until SetMusicStation is called before showing the play counter. REWARD
 * waits for the result screen, raises DynamicEnvironment.AutoPlayCount, and then either goes back
 * to COUNT or leaves through OnExitInGame, which stops music, clears stage props, can release
 * teams and destroys the panel. The panel survives scene loads, so one instance spans several
 * stages.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using GameLib;
using static GameLib.NetData;


public class Story_AutoPanel : GameLib.ControllerBase<AUTO_STATE>
{
	/// <summary>
	/// Outcomes of the countdown, handled by OnStateCallback: COUNT_CANCLE comes from the confirmed
	/// exit dialog, and COUNT_COMPLETE comes after the countdown sprites finish.
	/// </summary>
	public enum STATE
	{
		COUNT_COMPLETE, COUNT_CANCLE,
	}

	public Canvas canvas;
	public GameObject root;
	public GameObject objCommon;
	public GameObject objCrown;

	public GameObject objPrevent;

	public Button btnExit;
	public RectTransform rectPlaying;
	public RectTransform rectPlayingCnt;

	public Text txtPlayCnt;
	public Text txtCrownCnt;
	public Image numberCnt;
	public Sprite[] numbers;

	public bool isCrown;
	public StageHelper.ReqStoryStart reqStoryStart;

	private int maxPlayCnt;
	private MusicStation musicStation;
	/// <summary>
	/// True while STATE_PLAY is blocked in OnWaitToBeginGame, and cleared only by SetMusicStation.
	/// </summary>
	private bool _waitGame = true;

	public int MaxPlayCount { get { return maxPlayCnt; } set { maxPlayCnt = value; } }

	void Awake()
	{
		// With a scene camera, the canvas renders through it, the camera's culling mask is
		// narrowed to the controller's and the canvas's layers, and the canvas is placed one
		// sibling before the controller; an index of 0 gives -1, which is clamped to 0.
		if( UISceneController.Instance.CamScene != null )
		{
			string[] layerMaskName = new string[] { LayerMask.LayerToName( UISceneController.Instance.gameObject.layer ), LayerMask.LayerToName( this.canvas.gameObject.layer ) };

			UISceneController.Instance.CamScene.cullingMask = LayerMask.GetMask( layerMaskName );
			int siblingIndex = UISceneController.Instance.transform.GetSiblingIndex() - 1;

			canvas.renderMode = RenderMode.ScreenSpaceCamera;
			canvas.worldCamera = UISceneController.Instance.CamScene;

			siblingIndex = Mathf.Max( siblingIndex, 0 );
			canvas.transform.SetSiblingIndex( siblingIndex );
		}

		// Keeps the panel alive across stage loads; it goes away only through AutoExit.
		DontDestroyOnLoad( gameObject );
	}

	public void SetTransition(AUTO_STATE pToState)
	{
		SetState(pToState, true);
	}

	void OnStateCallback(STATE pState)
	{
		switch(pState)
		{
		case STATE.COUNT_CANCLE:
			MainUIBaseAuto mainUIBaseAuto = UISceneController.Instance.current as MainUIBaseAuto;
			// Passes the current page's auto toggle when that page is a MainUIBaseAuto, otherwise
			// null.
			StageHelper.DoCancelAuto(mainUIBaseAuto != null ? mainUIBaseAuto.toggleAuto : null);
			break;
		case STATE.COUNT_COMPLETE:
			if(DynamicEnvironment.IsStoryAuto)
			{
				// Starts the next story run, passing this panel and the crown flag so the new run
				// can drive it again.
				reqStoryStart(-1, -2, this, isCrown, null, null);
			}
			break;
		}
	}

	void ShowAutoCount(bool pisCrown)
	{
		// In crown mode the common view and objPrevent are hidden and only the crown view shows.
		objCommon.SetActive(!pisCrown);
		objCrown.SetActive(pisCrown);
		objPrevent.SetActive(!pisCrown);
	}

	protected IEnumerator STATE_HIDE()
	{
		root.SetActive(false);

		yield return new WaitWhile(() => currentState == AUTO_STATE.HIDE);
	}

	protected IEnumerator STATE_COUNT()
	{
		btnExit.onClick.RemoveAllListeners();
		// Listeners are cleared first so a handler from an earlier state does not also fire. An
		// answer of 0 in the dialog cancels auto play.
		btnExit.onClick.AddListener(()=>
			{
				UISceneController.Instance.AlertBox(new AlertBox.AlertParam(AlertBox.AlertType.SELECTABLE, new Vector2(900.0f, 400.0f), NetTable.GetUITxt("auto_msg_cancel"), 32,"message_btn_confirm", "message_btn_cancel", string.Empty, string.Empty), 
					pInputResult => { if (pInputResult == 0) OnStateCallback(STATE.COUNT_CANCLE); });
			});

		numberCnt.sprite = numbers[0];
		numberCnt.gameObject.SetActive(true);
		rectPlaying.anchoredPosition = Vector2.up * 30.0f;
		rectPlayingCnt.anchoredPosition = Vector2.down * 5.0f;
		// Both labels show the current run against the maximum, e.g. "(2/5)".
		txtPlayCnt.text = txtCrownCnt.text = string.Format("({0}/{1})", DynamicEnvironment.AutoPlayCount, MaxPlayCount);
		root.SetActive(true);
		ShowAutoCount(false);

		yield return WaitSecond.EndOfFrame;

		// COUNT_DOWN deactivates numberCnt when it finishes, and the loop below polls that to know
		// the countdown is over.
		StartCoroutine("COUNT_DOWN");

		while (numberCnt.gameObject.activeInHierarchy) yield return WaitSecond.EndOfFrame;

		// The panel moves to HIDE before the callback, which may start the next story run.
		SetTransition(AUTO_STATE.HIDE);

		OnStateCallback(STATE.COUNT_COMPLETE);
	}

	private IEnumerator COUNT_DOWN()
	{
		yield return WaitSecond.EndOfFrame;

		// Each sprite shows for one second, so three sprites make about a three-second countdown.
		for (int i = 0; i < numbers.Length; i++)
		{
			numberCnt.sprite = numbers[i];

			yield return WaitSecond.Get(1.0f);
		}

		numberCnt.gameObject.SetActive(false);
	}

	protected IEnumerator STATE_PLAY()
	{
		root.SetActive(false);
		
		// Blocks until SetMusicStation supplies the station.
		yield return StartCoroutine(OnWaitToBeginGame());

		// The exit button is rewired to leave the game and release the team only while music is
		// playing; otherwise the earlier listener stays.
		if (musicStation.isPlaying)
		{
			btnExit.onClick.RemoveAllListeners();
			btnExit.onClick.AddListener(
				()=> 
					{
						UISceneController.Instance.AlertBox(new AlertBox.AlertParam(AlertBox.AlertType.SELECTABLE, new Vector2(900.0f, 400.0f), NetTable.GetUITxt("auto_msg_cancel"), 32, "message_btn_confirm", "message_btn_cancel", string.Empty, string.Empty), 
							pInputResult =>
							{
								if (pInputResult == 0) 
								{
									OnExitInGame( false, true );
								}
							}
						);
					}
				);
			
			numberCnt.gameObject.SetActive(false);
			rectPlaying.anchoredPosition = Vector2.up * 40.0f;
			rectPlayingCnt.anchoredPosition = Vector2.zero;
		}
		else
		{
			yield return WaitSecond.EndOfFrame;
		}
		
		txtPlayCnt.text = txtCrownCnt.text = string.Format("({0}/{1})", DynamicEnvironment.AutoPlayCount, MaxPlayCount);
		root.SetActive(true);
		ShowAutoCount(isCrown);

		yield return new WaitWhile(() => currentState == AUTO_STATE.PLAY);
	}

	protected IEnumerator STATE_REWARD()
	{
		btnExit.onClick.RemoveAllListeners();
		btnExit.onClick.AddListener(AutoExitNotContinue);

		if (DynamicEnvironment.storyMode == DynamicEnvironment.StoryMode.Normal)
		{
			StoryStage storyStage = FindObjectOfType<StoryStage>();

			if (storyStage != null)
			{
				// Polls the result screen each frame until it becomes movable; an ERROR state ends
				// auto play at once.
				while (storyStage.resultSuccessUI._ResultState != Story_Result_Success_UI.State.MOVEABLE)
				{
					if (storyStage.resultSuccessUI._ResultState == Story_Result_Success_UI.State.ERROR) 
					{
						AutoExitNotContinue ();

						yield break;
					}

					yield return WaitSecond.EndOfFrame;
				}

				StoryParam storyParam = BaseStageForm<StageForm>.EnterTo.param;
				SenarioRecord senarioRecord = NetManager.GetSenarioRecord (storyParam.episode, storyParam.stage, storyParam.storytype);
				
				bool autoContinue = StageHelper.CheckAutoPlay (storyParam.energy, senarioRecord);
				
				numberCnt.sprite = numbers[0];
				numberCnt.gameObject.SetActive(true);
				rectPlaying.anchoredPosition = Vector2.up * 30.0f;
				rectPlayingCnt.anchoredPosition = Vector2.down * 5.0f;
				// The label shows the count before the increment below: with AutoPlayCount at 2 it
				// reads "(2/5)" and the count then becomes 3.
				txtPlayCnt.text = txtCrownCnt.text = string.Format ("({0}/{1})", DynamicEnvironment.AutoPlayCount, MaxPlayCount);
				
				DynamicEnvironment.AutoPlayCount++;
				
				if (autoContinue) 
				{
					// Switches to COUNT first; OnExitInGame(true, …) then returns early, so the
					// panel is not destroyed.
					SetTransition (AUTO_STATE.COUNT);
				}
				
				OnExitInGame (autoContinue, false);
			}
		}
		else 
		{
			// If the check fails, nothing more happens here and the exit button stays wired to
			// AutoExitNotContinue.
			if (EventStoryForm.Check ())
			{
				EventStoryStage storyStage = FindObjectOfType<EventStoryStage>();

				while (storyStage.resultSuccessUI._ResultState != EventStoryResult_SuccessUI.State.MOVEABLE) 
				{
					if (storyStage.resultSuccessUI._ResultState == EventStoryResult_SuccessUI.State.ERROR) 
					{
						AutoExitNotContinue ();

						yield break;
					}

					yield return WaitSecond.EndOfFrame;
				}

				// The energy of the first event parameter is the only input to the continue check.
				bool autoContinue = StageHelper.CheckAutoPlay (EventStoryForm.EnterTo.eventParams[0].energy, null);

				numberCnt.sprite = numbers[0];
				numberCnt.gameObject.SetActive(true);
				rectPlaying.anchoredPosition = Vector2.up * 30.0f;
				rectPlayingCnt.anchoredPosition = Vector2.down * 5.0f;
				txtPlayCnt.text = txtCrownCnt.text = string.Format ("({0}/{1})", DynamicEnvironment.AutoPlayCount, MaxPlayCount);

				DynamicEnvironment.AutoPlayCount++;

				if (autoContinue) 
				{
					SetTransition (AUTO_STATE.COUNT);
				}

				OnExitInGame (autoContinue, false);
			}
		}
	}

	private IEnumerator OnWaitToBeginGame()
	{
		_waitGame = true;

		while( _waitGame ) yield return null;
	}

	/// <summary>
	/// Releases the wait in OnWaitToBeginGame; it must be called after STATE_PLAY starts, because
	/// that wait sets _waitGame back to true.
	/// </summary>
	public void SetMusicStation(MusicStation pMusicStation)
	{
		musicStation = pMusicStation;

		_waitGame = false;
	}

	public void OnExitInGame(bool pContinueAuto, bool pIsReleaseTeam)
	{
		DynamicEnvironment.IsStoryAuto = pContinueAuto;

		if (pContinueAuto == false)
		{
			DynamicEnvironment.AutoPlayCount = 0;
		}

		// The music station is searched for again here instead of using the stored field.
		MusicStation musicStation = FindObjectOfType<MusicStation>();
		if (musicStation != null)
		{
			musicStation.musicPlayer.Stop();
		}

		if (DynamicEnvironment.storyMode == DynamicEnvironment.StoryMode.Normal)
		{
			var storyStage = FindObjectOfType<StoryStage>();
			if (storyStage != null)
			{
				storyStage.propManager.Clear();
			}

			if (pContinueAuto == false)
			{
				if (pIsReleaseTeam)
				{
					StageForm.TeamRelease(false, null);
				}
			}
		}
		else
		{
			if (EventStoryForm.Check())
			{
				EventStoryStage storyStage = FindObjectOfType<EventStoryStage>();

				if (storyStage != null)
				{
					storyStage.propManager.Clear();
				}

				if (pContinueAuto == false)
				{
					if (pIsReleaseTeam)
					{
						EventStoryForm.EnterTo.enemyTeam.ReleaseTeam();
						EventStoryForm.EnterTo.myTeam.ReleaseMember(1);
						EventStoryForm.EnterTo.myTeam.ReleaseMember(2);
						EventStoryForm.EnterTo.myTeam.GetLeader().ReadyMenuMode();
						EventStoryForm.EnterTo.myTeam.GetLeader().Hide();
					}
				}

				DynamicEnvironment.SetSelectEventStoryIndex(-1);
			}
		}

		// When auto play continues, the panel stays alive for the next countdown.
		if (pContinueAuto) 
		{
			return;
		}

		// The page returns to story ready only outside crown mode and only when the team was
		// released.
		if (isCrown == false)
		{
			if (pIsReleaseTeam) 
			{
				UISceneController.Instance.ChangePage(UISceneController.Page.MAIN_PAGE_STORYMODE_READY, true, true, false);
			}
		}

		AutoExit();
	}

	void AutoExit()
	{
		root.SetActive(false);
		// DestroyImmediate removes the panel at once, along with its running coroutines.
		if (gameObject != null) DestroyImmediate(gameObject);
	}

	/// <summary>
	/// Resets the auto counters and destroys the panel, but neither stops music nor clears props.
	/// </summary>
	void AutoExitNotContinue()
	{
		DynamicEnvironment.AutoPlayCount = 0;
		DynamicEnvironment.IsStoryAuto = false;

		AutoExit();
	}
}
