/*
 * Runs the in-battle HUD for a party battle. It slides the music-time, score and function panels
 * in and out with LeanTween, counts score text up to new totals and shows the remaining music
 * time. It also plays the intro, dance-mode, ace, finish and result animations. Ready must be
 * called first, because SHOW_INPUTPANNEL and BEGIN_MUSICTIMER read the stage's music station. For
 * results, SHOW_RESULT_SC throws ball objects from the bonus texts to a boom effect and then
 * counts up the sum, and SHOW_RESULT_MSG slides in the win or lose panel.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

using GameLib;

public class BattlePartyUI : MonoBehaviour
{
	public Button btnFunEmot;
	public Button btnFunMacro;
	public Button btnFunHotChat;

	public Slider timeSlider;
	public Text txtRemainTime;
	public Text txtStageLabel;
	public Text txtAceNotification;
	public Text txtBossScore;
	public Text txtUserScore;

	public GameObject stageBackground;
	public GameObject stageEmptyBackground;

	public GameObject logoFxObj;
	public GameObject logoAceBattleFx;
	public GameObject logoPerfectBattleFx;

	public RectTransform panel_MusicTime;
	public RectTransform panel_Functions;
	public RectTransform panel_score;
	public RectTransform AceNotification;
	public RectTransform finishNotification;
	public Toggle btnStageBack;
	public Camera uiCam;
	public Canvas root;

	public GameObject result_panel;
	public GameObject result_SC_panel;
	public GameObject result_sc;
	public GameObject result_bonus;

	public GameObject result_sc_boom;

	public Image	resultIMG;
	public Sprite[] resultRefer;
	public Text		resultMent;

	public Text[] txtResult_Bonus;
	public Text txtResult_sc_boss;
	public Text txtResult_sc_sum;

	public GameObject throwBallSrc;
	public GameObject[] throwBalls;

	public GameObject eff_boom;

	/// <summary>
	/// Holds the last user total passed in; it is compared to skip unchanged updates and becomes
	/// the start value of the next count-up.
	/// </summary>
	private int _scoreShowUserSum = 0;
	private int _scoreShowBossSum = 0;

	/// <summary>
	/// Looks up the camera controller in the scene and caches it; the search runs again on each
	/// access while the cache is still null.
	/// </summary>
	public GameLib.StageCameraController GetStageCam
	{
		get
		{
			if(stageCamera == null)
			{
				stageCamera = GameObject.FindObjectOfType<StageCameraController>();
			}
			return stageCamera;
		}
	}

	private StageCameraController stageCamera;

	private BattlePartyStage battleStage;
	public void Ready(BattlePartyStage pStage)
	{
		battleStage = pStage;
	}

	public IEnumerator InitUI (int pCntPlayer)
	{
		// The array is rebuilt here; clones from an earlier round are destroyed first and are
		// cloned again on the next result.
		if(throwBalls != null)
		{
			// Starts at 1 so slot 0, the source object, survives; the throwBallSrc check also
			// keeps the source if it sits in a later slot.
			for(int i = 1; i < throwBalls.Length; i++)
			{
				if(throwBalls[i] != null && throwBalls[i] != throwBallSrc) Destroy(throwBalls[i]);
			}
		}
		// Slot 0 is the source itself and is thrown as the first ball; SHOW_RESULT_SC clones only
		// slots 1 and 2.
		throwBalls = new GameObject[]{throwBallSrc, null, null, null, null, null, null, null, null};

		// score set
		_scoreShowBossSum = 0;
		_scoreShowUserSum = 0;

		// Init Buttons
		btnFunEmot.onClick.RemoveAllListeners();
		btnFunEmot.onClick.AddListener(() =>
		{
			UISceneController.Instance.chatRefer.OpenChatPopup<ChatEmoticon>(ChatPopBase.PopAlign.Center);
		});

		btnFunHotChat.onClick.RemoveAllListeners();
		btnFunHotChat.onClick.AddListener(() =>
		{
			UISceneController.Instance.chatRefer.OpenHotChat();
		});

		btnFunMacro.onClick.RemoveAllListeners();
		btnFunMacro.onClick.AddListener(() =>
		{
			UISceneController.Instance.chatRefer.OpenChatPopup<ChatMacro>(ChatPopBase.PopAlign.Center);
		});

		HideUI();

		while(LeanTween.isTweening(this.gameObject)) yield return WaitSecond.EndOfFrame;
	}

	
	public void ShowIntro ()
	{
		UISceneController.Instance.chatRefer.ShowChatWindow(ChatRefer.WINDOW_TYPE.MAIN_SMALL, ChatWindowBase.AnchorAndPivot.LeftTop, new Vector2(0f, -100f), new Vector2(300f, 200f));
		// Only the functions panel is placed, with no tween; the time and score panels keep
		// whatever position they had.
		panel_Functions.anchoredPosition = new Vector2(0f, 0f);
	}

	public void ShowUI ()
	{
		
		UISceneController.Instance.chatRefer.ShowChatWindow(ChatRefer.WINDOW_TYPE.MAIN_SMALL, ChatWindowBase.AnchorAndPivot.LeftTop, new Vector2(0f, -100f), new Vector2(300f, 200f));
		// All three panels share one Y value and move together from 200 to 0 over 0.35s; the score
		// panel keeps the X from VEC_X14.
		LeanTween.value(this.gameObject, 200f, 0f, 0.35f).setOnUpdate((float pY)=> {
			panel_MusicTime.anchoredPosition = Vector2.zero.SetY(pY);
			panel_score.anchoredPosition = MultiStageBase.VEC_X14.SetY(pY);
			panel_Functions.anchoredPosition = Vector2.zero.SetY(pY);
		});
	}

	public void HideUI ()
	{
		UISceneController.Instance.chatRefer.HideChatWindow();
		// Reverse of ShowUI, moving the panels out to Y 290 over 0.5s.
		LeanTween.value(this.gameObject, 0f, 290f, 0.5f).setOnUpdate((float pY)=> {
			panel_MusicTime.anchoredPosition = Vector2.zero.SetY(pY);
			panel_score.anchoredPosition = MultiStageBase.VEC_X14.SetY(pY);
			panel_Functions.anchoredPosition = Vector2.zero.SetY(pY);
		});
	}
		
	public void SetTurnBackground (bool pIsOn)
	{
		stageBackground.SetActive(pIsOn);
		stageEmptyBackground.SetActive(!pIsOn);

		txtStageLabel.text = GameLib.NetTable.GetUITxt(pIsOn ? "TOGGLE_BTN_STAGE_BACKGROUND_ON" : "TOGGLE_BTN_STAGE_BACKGROUND_OFF");
	}

	/// <summary>
	/// Toggle listener; unlike SetTurnBackground, it also stores the choice in the configuration.
	/// </summary>
	private void TurnBackground (bool pIsOn)
	{
		GameLib.GameConfiguration.Instance.IngameBg = pIsOn;

		SetTurnBackground(pIsOn);
	}

	public void SetToggle ()
	{
		btnStageBack.onValueChanged.RemoveAllListeners();
		btnStageBack.onValueChanged.AddListener(TurnBackground);

		// Changing isOn fires TurnBackground, which writes back the same stored value; the
		// explicit call after it applies the visuals even when the value did not change and no
		// event fired.
		btnStageBack.isOn = GameLib.GameConfiguration.Instance.IngameBg;
		SetTurnBackground(btnStageBack.isOn);
	}

	public void ActivateStageBackBtn( bool pActivate )
	{
		btnStageBack.gameObject.SetActive(pActivate);
	}
	
	public void SHOW_INPUTPANNEL (bool pIsActivate)
	{
		for(int i = 0; i < battleStage.musicStation.prop_TouchNoteKeys.Length; i++)
		{
			// Switches the parent of each touch key, so the whole key group shows or hides.
			battleStage.musicStation.prop_TouchNoteKeys[i].transform.parent.gameObject.SetActive(pIsActivate);
		}
	}
	
	public IEnumerator SHOW_BATTLE_INTROLOGO ()
	{

		logoFxObj.SetActive(true);

		Animation anim = logoFxObj.GetComponentInChildren<Animation>();

		// Ends when the first Animation found among the logo's children stops playing.
		while(anim.isPlaying)
		{
			yield return WaitSecond.EndOfFrame;
		}

		logoFxObj.SetActive(false);
	}

	public void UPDATE_SCORE_USER (int pScore)
	{
		// An equal value skips both the count-up and the punch tween.
		if(_scoreShowUserSum == pScore)
		{
			return;
		}

		int pStart = _scoreShowUserSum;

		// The target is stored before the animation runs, so the next call counts from this value.
		_scoreShowUserSum = pScore;

		StartCoroutine(ScoreAddRun(true, pStart, _scoreShowUserSum));
	}

	public void UPDATE_SCORE_BOSS (int pScore)
	{
		if(_scoreShowBossSum == pScore)
		{
			return;
		}

		int pStart = _scoreShowBossSum;

		_scoreShowBossSum = pScore;

		StartCoroutine(ScoreAddRun(false, pStart, _scoreShowBossSum));
	}

	private IEnumerator ScoreAddRun (bool pIsUser, int pStart, int pEnd)
	{
		Text pScoreTxt = pIsUser ? txtUserScore : txtBossScore;
		
		// Steps by diff/20 in integer division over 20 frames, so 0 to 1005 moves 50 per frame and
		// reaches 1000; the line after the loop then writes the exact 1005. A negative diff counts
		// down.
		int pDiffrence = (pEnd - pStart);
		
		// Skips the punch when one is already running on this text, so quick updates do not stack
		// tweens.
		if(!LeanTween.isTweening(pScoreTxt.gameObject))
		{
			LeanTween.moveLocalY(pScoreTxt.gameObject, 20.0f, 0.5f).setEase(LeanTweenType.punch);
		}
		
		for(int i = 0; i < 20; i++)
		{
			pScoreTxt.text = string.Format("{0:###,###,###,##0}", (pStart += (pDiffrence / 20)));
			yield return WaitSecond.EndOfFrame;
		}

		pScoreTxt.text = string.Format("{0:###,###,###,##0}", pEnd );

		yield return WaitSecond.Get(0.6f);

		// After the 0.6s wait both texts are reset to Y 25, whichever one was animated.
		txtUserScore.GetComponent<RectTransform>().anchoredPosition = new Vector2(0.0f, 25.0f);
		txtBossScore.GetComponent<RectTransform>().anchoredPosition = new Vector2(0.0f, 25.0f);
	}
	
	public IEnumerator BEGIN_MUSICTIMER ()
	{
		float timePrev;
		float timeTotal;
		float timeLeft;

		timePrev = battleStage.musicStation.musicPlayer.time; 
		timeTotal = battleStage.musicStation.musicInfo.time;
		timeLeft = timeTotal - timePrev;

		while(timeLeft > 0.0f)
		{
			timePrev = battleStage.musicStation.musicPlayer.time; 
			timeLeft = timeTotal - timePrev;
			
			// The slider runs from 1 to 0. With a total of 185s and 60s played, it is 1 - 60/185 ≈
			// 0.676, and 125s left shows "02:05".
			timeSlider.value = 1 - (timePrev / timeTotal);
			
			txtRemainTime.text = string.Format("{0:00}:{1:00}", (int)(timeLeft / 60.0f), (int)(timeLeft % 60.0f));
			
			yield return WaitSecond.EndOfFrame;

		}
	}
	
	public IEnumerator SHOW_DANCEMODE_FX(BattlePartyStage.DanceState pState, float pDuration)
	{
		GameObject pObj = null;
		// NONE shows nothing and returns at once; ACE_BATTLE uses the ace logo, and any other
		// state uses the perfect logo.
		if(pState != BattlePartyStage.DanceState.NONE)
		{
			pObj = pState == BattlePartyStage.DanceState.ACE_BATTLE ? logoAceBattleFx : logoPerfectBattleFx;
			pObj.SetActive(true);
			yield return WaitSecond.Get(pDuration);

			pObj.SetActive(false);
		}
	}

	public IEnumerator SHOW_ACE_NOTIFICATION(string pNick, float pDuration)
	{
		AceNotification.gameObject.SetActive(true);
		
		txtAceNotification.text = pNick;
		
		// Slides in to X 0, holds for pDuration, then slides out to X 277. It waits out that 0.3s
		// slide before deactivating.
		LeanTween.move(AceNotification, new Vector3(0.0f, -168.0f, 0.0f), 0.3f).setEase(LeanTweenType.easeSpring);
		
		yield return WaitSecond.Get(pDuration);

		LeanTween.move(AceNotification, new Vector3(277.0f, -168.0f, 0.0f), 0.3f).setEase(LeanTweenType.easeSpring);
		yield return WaitSecond.Get(0.3f);
		AceNotification.gameObject.SetActive(false);						
	}
	
	public IEnumerator SHOW_FINISH_NOTIFICATION(float pDuration)
	{

		finishNotification.gameObject.SetActive(true);
		
		LeanTween.move(finishNotification, new Vector3(0.0f, -196.0f, 0.0f), 0.3f).setEase(LeanTweenType.easeSpring);
		
		yield return WaitSecond.Get(pDuration);

		LeanTween.move(finishNotification, new Vector3(232.0f, -196.0f, 0.0f), 0.3f).setEase(LeanTweenType.easeSpring);
		yield return WaitSecond.Get(0.3f);
		finishNotification.gameObject.SetActive(false);
	}

	public IEnumerator SHOW_RESULT_SC(int pBossScore, int pSumScore, int pBonus, int pFanta, int pGrand, int pSync)
	{
		result_SC_panel.gameObject.SetActive(true);

		txtResult_sc_boss.text = string.Format("{0:###,###,###,##0}", pBossScore);
		txtResult_sc_sum.text = string.Format("{0:###,###,###,##0}", pSumScore);

		result_sc.SetActive(true);
		result_bonus.SetActive(true);

		txtResult_Bonus[0].text = string.Format("<color='#FFFFFF'>{0:###,###,##0}</color>", pFanta);
		txtResult_Bonus[1].text = string.Format("<color='#FFFFFF'>{0:###,###,##0}</color>", pGrand);
		txtResult_Bonus[2].text = string.Format("<color='#FFFFFF'>{0:###,###,##0}</color>", pSync);

		// The score block starts above at Y 330 and the bonus block to the right at X 772, and
		// both slide in; the bonus block starts 0.2s later.
		result_sc.GetComponent<RectTransform>().anchoredPosition = new Vector2(0.0f, 330.0f);

		result_bonus.GetComponent<RectTransform>().anchoredPosition = new Vector2(772.0f, -16.0f);
		LeanTween.move(result_sc.GetComponent<RectTransform>(), new Vector3(0.0f, -30.0f, 0.0f), 0.4f).setEase(LeanTweenType.easeInOutSine);
		LeanTween.move(result_bonus.GetComponent<RectTransform>(), new Vector3(0.0f, -16.0f, 0.0f), 0.3f).setEase(LeanTweenType.easeInOutSine).setDelay(0.2f);

		// Clones are made only for empty slots, so each round creates them once; InitUI destroys
		// them. They sit at local X 8 and 16 and are named ThrowBall_2 and ThrowBall_3.
		for(int i = 1; i < 3; i++)
		{
			if(throwBalls[i] == null)
			{
				throwBalls[i] = Instantiate(throwBalls[0]) as GameObject;
				throwBalls[i].transform.SetParent(result_SC_panel.transform);
				throwBalls[i].transform.localScale = Vector3.one;
				throwBalls[i].transform.localPosition = Vector3.zero;
				throwBalls[i].transform.localPosition = new Vector3((i * 8), 0f, 0f);
				throwBalls[i].name = "ThrowBall_" + (i + 1);
			}
		}

		yield return WaitSecond.Get(0.5f);

		int[] pResults = new int[]{pFanta, pGrand, pSync};
		Vector3[] pPos = new Vector3[]{Vector3.zero, Vector3.zero, Vector3.zero};

		// A zero position marks a bonus with no ball; SetBall skips zero positions, so only
		// bonuses above 0 throw a ball.
		for(int i = 0; i < pResults.Length; i++)
		{
			if(pResults[i] > 0)
			{
				pPos[i] = txtResult_Bonus[i].transform.position;
			}
			else
			{
				pPos[i] = Vector3.zero;
			}
		}

		// Waits until every ball has landed before the sum starts counting.
		yield return StartCoroutine(SetBall(pPos));

		StartCoroutine(UPDATE_BONUS_ADDRUN(pSumScore, pBonus));

		yield return WaitSecond.Get(1.0f);

		eff_boom.SetActive(false);
	}

	private IEnumerator UPDATE_BONUS_ADDRUN (int pSum, int pBouns)
	{
		// Adds pBonus/27 after each 0.01s wait. A bonus of 270 adds 10 per step over 27 steps. A
		// bonus of 0 or less skips the loop, and only the final text is written.
		float pAdd = pBouns / 27.0f;
		float pSumed = 0f;

		LeanTween.moveLocalY(txtResult_sc_sum.gameObject, 20.0f, 0.5f).setEase(LeanTweenType.punch);

		while(pSumed < pBouns)
		{
			txtResult_sc_sum.text = string.Format("<color='#FFFFFF'>{0:###,###,##0}</color>", pSum + pSumed);
			
			yield return WaitSecond.Get(0.01f);

			pSumed += pAdd;
		}

		txtResult_sc_sum.text = string.Format("<color='#FFFFFF'>{0:###,###,##0}</color>", pSum + pBouns);
	}

	private IEnumerator SetBall (Vector3[] pPos)
	{
		result_sc_boom.SetActive(true);

		Vector3 pEffPos = Vector3.zero;

		for(int i = 0; i < pPos.Length; i++)
		{
			if(pPos[i] != Vector3.zero)
			{
				throwBalls[i].transform.position = pPos[i];
				// Every ball targets the boom effect's position.
				StartCoroutine(THORW_BALL_FX(throwBalls[i], pEffPos = eff_boom.transform.position));
			}
		}

		// StartCoroutine runs THORW_BALL_FX up to its first yield, so each counter increment
		// happens before this check. With no balls, the loop exits at once.
		while(throwingballCount > 0)
		{
			yield return WaitSecond.Get(0.01f);
		}

		eff_boom.SetActive(true);
	}

	private IEnumerator THORW_BALL_FX(GameObject pThrowingBall, Vector3 pTargetPos)
	{
		throwingballCount++;
		pThrowingBall.gameObject.SetActive(true);

		while(Vector3.Distance(pThrowingBall.transform.position, pTargetPos + new Vector3(0f, 0f, -1f)) > 0.1f)
		{
			// Each step closes 5*deltaTime of the remaining gap toward a point 1 unit nearer on Z,
			// and stops within 0.1 of it.
			pThrowingBall.transform.position = Vector3.Lerp(pThrowingBall.transform.position, pTargetPos + new Vector3(0f, 0f, -1f), 5.0f * Time.deltaTime);
			yield return WaitSecond.Get(0.01f);
		}

		pThrowingBall.gameObject.SetActive(false);
		throwingballCount--;
	}
	
	private int throwingballCount = 0;


	public IEnumerator SHOW_RESULT_MSG(int pResult)
	{
		result_panel.SetActive(true);

		// The index is clamped to 0..3, so resultRefer needs four sprites; -1 maps to 0 and 5 to
		// 3. For the text, 2 uses the mail-win key, any other value above 0 uses the plain win
		// key, and 0 or less uses the lose key.
		resultIMG.sprite = resultRefer[Mathf.Min(3, Mathf.Max(0, pResult))];

		if(pResult > 0)
		{
			resultMent.text = GameLib.NetTable.GetUITxt(pResult == 2 ? "battleparty_ingame_result_win_mail" : "battleparty_ingame_result_win");
		}
		else
		{
			resultMent.text = GameLib.NetTable.GetUITxt("battleparty_ingame_result_lose");
		}

		result_panel.GetComponent<RectTransform>().anchoredPosition = new Vector2(-300.0f, -40.0f);
		// The panel is first placed off to the left at X -300 and waits one frame before the slide
		// to X 0 starts.
		yield return WaitSecond.EndOfFrame;

		LeanTween.move(result_panel.GetComponent<RectTransform>(), new Vector3(0.0f, -40.0f, 0.0f), 0.3f).setEase(LeanTweenType.easeInOutSine);
	}
}
