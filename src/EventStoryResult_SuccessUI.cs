/*
 * Drives the screen shown after an event story stage is won. Show is the entry coroutine. It
 * disables the exit buttons and reports the result to the server, then waits for the reply. After
 * that it plays the win animation, fills in the judge counts and level, tweens the score gauges,
 * and rolls up the reward numbers and items one after another. Last, it shows any level-up popup
 * and then enables the buttons. Every step after the server call reads the reply cached in
 * _resultGame. The button handlers all end in AllTeamReleaseAndChangeScene, which releases both
 * teams and switches the page.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using GameLib;

public class EventStoryResult_SuccessUI : MonoBehaviour {

	/// <summary>
	/// WAIT while the result is pending, CLEAR or ERROR as set by the server reply callback, and
	/// MOVEABLE once Show has finished its whole sequence.
	/// </summary>
	public enum State { WAIT, ERROR, CLEAR, MOVEABLE}

	/// <summary>
	/// X is the width the two score gauges split by score share; Y is the fixed gauge height.
	/// </summary>
	private static readonly Vector2 GAUGE_BASE = new Vector2(407f, 42f);

	public Animation resultAnimation;
    public Text txtStageNum;
    public Text txtLevel;
	public Text txtBlueScore;
	public Text txtRedScore;
    public Text txtDen;
    public Text txtExp;
    public Text txtSp;
	public Text txtExpRatio;

	public Image backCover;
	public Image frontCover;
	public RectTransform gaugeBlue;
	public RectTransform gaugeRed;
	public RectTransform inCreaseEXP;
    public Slider imgLevelAfterProgress;
    public RectTransform imgLevelAfterExp;
    public RectTransform imgLevelNowExp;

	public GameObject root;
	public GameObject winMark;

	public Button btnRetry;
	public Button btnNextMap;
	public Button btnStageMap;
	public Button btnMain;

	public GameObject[] objBuffIcons;
	public Image[] enemyTexture;

	public Text[] txtJudgeResult;

	public AvatarThumb avatarThumb;
	public Image enemyPortrait;

	public GameObject resultWindow;

	public GameObject hotTime;

	/// <summary>
	/// Server reply to the finish request; it stays null when the request fails, and Show uses that
	/// to stop early.
	/// </summary>
	private GameLib.NetData.EventStoryDone _resultGame;
    private EventStoryParam esParam;

	public Animation kissStampAnimation;

	public Story_Result_Popup storyResultPopup;

	/// <summary>
	/// Public, so other code can read where the result screen is in its sequence.
	/// </summary>
	public State _ResultState = State.WAIT;

	[SerializeField]
	private RewardBase[] rewardBases;

    /// <summary>
    /// Buttons are wired first but left disabled, so the player cannot leave before the server has
    /// the result. On a failed request the exit buttons are enabled at once and nothing else is
    /// shown.
    /// </summary>
    public IEnumerator Show(Story_AutoPanel pAutoPanel)
    {
        resultWindow.SetActive(false);

		EventStoryStage stage = FindObjectOfType<EventStoryStage>();
		MusicStation musicStation = FindObjectOfType<MusicStation>();

		_ResultState = State.WAIT;

		if (stage == null || musicStation == null)
		{
			stage = FindObjectOfType<EventStoryStage>();
			musicStation = FindObjectOfType<MusicStation>();
		}

		//리트라이
        btnRetry.enabled = false;
        btnRetry.onClick.RemoveAllListeners();
        btnRetry.onClick.AddListener(() => { RetryStage(); });

        //다음에 수행할 스테이지 정보 가지고 오기
        var _nextParam = GetNextStage();

		// 다음 맵 버튼 셋팅
		btnNextMap.interactable = false;
        btnNextMap.onClick.RemoveAllListeners();
        // The next stage is looked up before the server call so the next-map button can be bound
        // to it. A null result leaves the button with no listener, and it stays non-interactable
        // at the end.
        if (_nextParam != null)
        {
            btnNextMap.onClick.AddListener(() => { NextBattle(_nextParam.mode, _nextParam.stage); });
        }

		// 스테이지맵 셋팅
		btnStageMap.enabled = false;
        btnStageMap.onClick.RemoveAllListeners();
        btnStageMap.onClick.AddListener(() => { GoToStagePage(); });

		// 메인으로 버튼 재정의
		btnMain.enabled = false;
        btnMain.onClick.RemoveAllListeners();
        btnMain.onClick.AddListener(() => { GotoMain(); });

		// Cleared so a reply from an earlier run cannot make a failed request look successful.
		_resultGame = null;
		yield return StartCoroutine(OnSendServerGameResult(pAutoPanel));

		if (_resultGame == null)
		{
			btnMain.enabled = btnStageMap.enabled = btnRetry.enabled = true;
			yield break;
		}

		yield return StartCoroutine(OnWinResultAnimation(stage));

		// Reads _resultGame.before, so it must come after the null check above.
		SetBaseResultInformation(EventStoryForm.EnterTo.stageIndex, stage);

        // Not awaited: buff icons and the stamp appear alongside the rest of the sequence.
        StartCoroutine(OnShowStampe(stage));

        // Result Exp 표시
        esParam = DynamicEnvironment.EventStoryParam;

        enemyPortrait.sprite = ResourceManager.LoadSpriteICO(UIHelper.GetIconPath(UIHelper.ICO.npc, esParam.npc));


        avatarThumb.SetData(NetManager.user.sex, NetManager.user.costume.w, NetManager.user.costume.f, NetManager.user.photo);

        // Both gauge calls get the same scores; InitShowResult sets the start widths and
        // ShowGaugeFx tweens from those.
        InitShowResult(stage.uiMgr.myTeamScore, stage.uiMgr.enemyTeamScore);

        //hide Result FX 
        yield return StartCoroutine(HideResultFX());

        ShowGaugeFx(stage.uiMgr.myTeamScore, stage.uiMgr.enemyTeamScore);

		// 보석 추가
		int gem = _resultGame.base_reward.fever_den + _resultGame.plus_reward.TotalDen;
		// The den bonus shown in green is the fever den plus the extra den total, while the base
		// den rolls up first.
		yield return StartCoroutine(ShowRewardGoods(stage, txtDen, _resultGame.base_reward.den, gem));

        //돈 계산
        yield return StartCoroutine(ShowRewardGoods(stage, txtExp, _resultGame.base_reward.exp, _resultGame.plus_reward.TotalExp));
        yield return StartCoroutine(ShowRewardGoods(stage, txtSp, _resultGame.base_reward.sp, _resultGame.plus_reward.TotalSP));

		if (_resultGame.reward != null) {
			yield return StartCoroutine (ShowRewardItem ());
		}

        // Waits through any level-up popup before the buttons are enabled.
        yield return StartCoroutine(OnShowFx(_nextParam != null));

		_ResultState = State.MOVEABLE;

		// With a result, only now can the player leave the screen.
		btnMain.enabled = btnStageMap.enabled = btnRetry.enabled = true;

		btnNextMap.interactable = (_nextParam != null);
	}

    /// <summary>
    /// Counts the text up from zero to the base value in steps of one 27th, waiting 0.01 s per
    /// step. It then writes the final value and appends any positive bonus in green. Example: base
    /// 270 with bonus 30 shows 0, 10, ... 260, then "270 (+ 30)". A base of zero skips the loop and
    /// shows the final value directly.
    /// </summary>
    private IEnumerator ShowRewardGoods(EventStoryStage pEventStory, Text pTxtReward, int pBaseReward, int pBonusReward)
    {
        pEventStory.PlaySFX(EventStoryStage.STAGE_SFX.ingame_result_numberroll);

        float tImsi = pBaseReward / 27.0f;
        float tImsi2 = 0;
        while (tImsi2 < pBaseReward)
        {
            pTxtReward.text = "<color='#FFFFFF'>" + string.Format("{0:###,###,##0}", tImsi2) + "</color>";
			yield return WaitSecond.Get (0.01f);
            tImsi2 = tImsi2 + tImsi;
        }
        
        pTxtReward.text = "<color='#FFFFFF'>" + string.Format("{0:###,###,##0}", pBaseReward) + "</color>";
        if (pBonusReward > 0)
        {
            pTxtReward.text =
                "<color='#FFFFFF'>" + string.Format("{0:###,###,##0}", pBaseReward) + "</color>" +
                "<color='#22FF22'>" + string.Format(" (+ {0:###,###,##0})", pBonusReward) + "</color>"
                ;
        }
        else
        {
            pTxtReward.text =
            "<color='#FFFFFF'>" + string.Format("{0:###,###,##0}", (pBaseReward + pBonusReward)) + "</color>";
            
        }
        
    }

    /// <summary>
    /// Same count-up as the overload above, driven through a StoryStage and building each string
    /// with a single format call.
    /// </summary>
    private IEnumerator ShowRewardGoods(StoryStage pStore, Text pTxtReward, int pBaseReward, int pBonusReward)
    {
        pStore.PlaySFX(StoryStage.STAGE_SFX.ingame_result_numberroll);

        float tStep = pBaseReward / 27.0f;
        float tValue = 0;
        while (tValue < pBaseReward)
        {
            pTxtReward.text = string.Format("<color='#FFFFFF'>{0:###,###,##0}</color>", tValue);
			yield return WaitSecond.Get (0.01f);
            tValue = tValue + tStep;
        }

        pTxtReward.text = string.Format("<color='#FFFFFF'>{0:###,###,##0}</color>", pBaseReward);
        if (pBonusReward > 0)
        {
            pTxtReward.text = string.Format("<color='#FFFFFF'>{0:###,###,##0}</color><color='#22FF22'> (+ {1:###,###,##0})</color>", pBaseReward, pBonusReward);
        }
        else
        {
            pTxtReward.text = string.Format("<color='#FFFFFF'>{0:###,###,##0}</color>", (pBaseReward + pBonusReward));
        }
    }

	/// <summary>
	/// Lays the rewards out in a row centred on the parent, 100 units apart. Each is revealed in
	/// turn with a punch scale and a 0.4 s pause before its data is filled in. Example: three
	/// rewards start at -3*50+50 = -100, giving -100, 0 and 100. Slots beyond the reward count are
	/// hidden, and rewards beyond the slot count are not shown.
	/// </summary>
	private IEnumerator ShowRewardItem()
	{
		float totalIconWidth = -_resultGame.reward.Count * 100f * 0.5f + 50;

		for (int i = 0; i < rewardBases.Length; i++) {
			bool activeCheck = i < _resultGame.reward.Count;

			rewardBases [i].gameObject.SetActive (activeCheck);

			if (activeCheck == false) continue;

			RectTransform rTrasnform = rewardBases [i].GetComponent<RectTransform> ();

			// Anchors are centred so anchoredPosition becomes an offset from the parent centre.
			rTrasnform.anchorMax = rTrasnform.anchorMin = Vector2.one * 0.5f;
			rTrasnform.anchoredPosition = Vector2.right * (totalIconWidth + i * 100);


			LeanTween.scale (rewardBases [i].gameObject, Vector3.one, 0.4f).setFrom (Vector3.one).setEase (LeanTweenType.punch);

			yield return WaitSecond.Get (0.4f);

			rewardBases [i].UpdateReward (_resultGame.reward [i]);
		}
	}

    /// <summary>
    /// Fades the black back cover in over a few frames. It then plays the result animation by
    /// sampling its clip by hand for about 2.2 seconds of frame time.
    /// </summary>
    private IEnumerator OnWinResultAnimation(EventStoryStage pEventStory)
    {
        //결과 표시
        pEventStory.PlaySFX(EventStoryStage.STAGE_SFX.ingame_result_win);
        backCover.gameObject.SetActive(true);
        float tImsi = 0.0f;
        float tImsi2 = 0;
        // Alpha goes 0, 0.2, 0.4, 0.6, 0.8; the next step passes 0.9, so the cover stops at 0.8
        // rather than full black.
        while (tImsi <= 0.9f)
        {
            backCover.color = new Color(0, 0, 0, tImsi);
			yield return WaitSecond.EndOfFrame;
            tImsi = tImsi + 0.2f;
		}
        
        //visual 올라옴
        //sound
        pEventStory.PlaySFX(EventStoryStage.STAGE_SFX.ingame_result_win_effect);

        resultAnimation.gameObject.SetActive(true);

        while (tImsi2 <= 2.2f)
        {
            resultAnimation.clip.SampleAnimation(resultAnimation.gameObject, tImsi2);

			yield return WaitSecond.EndOfFrame;

			tImsi2 = tImsi2 + Time.deltaTime;
		}
    }

    /// <summary>
    /// Writes the stage number, the judge counts and the level and experience from before the
    /// rewards were added. It then hides all reward slots and shows the window.
    /// </summary>
    private void SetBaseResultInformation(int pStage, EventStoryStage pEventStory)
    {
        //win 정보 표시
        txtStageNum.text = pStage.ToString();

        //TIMING MARK
        int[] tmTempNum = {pEventStory.musicStation.maxComboPerfect,
                pEventStory.musicStation.countPerfect,
                pEventStory.musicStation.countGreat,
                pEventStory.musicStation.countCool,
                pEventStory.musicStation.countBad,
                pEventStory.musicStation.countMiss
                        };

		// Labels must follow the array order: max perfect combo, then perfect, great, cool, bad
		// and miss. More than six labels would run past the array.
		for(int i = 0; i < txtJudgeResult.Length;i++)
		{
			txtJudgeResult[i].text= tmTempNum[i].ToString();
		}

        txtLevel.text = string.Format("Lv.{0}", _resultGame.before.lvl);
        // Fraction of the level already filled before this game. Example: 250 of 1000 gives 0.25,
        // a bar 114.5 wide out of 458, and 25.00 percent in the label.
        imgLevelAfterProgress.value = _resultGame.before.exp / (float)(_resultGame.before.max_exp);
        imgLevelNowExp.sizeDelta = new Vector2(458 * (imgLevelAfterProgress.value), -4);
		txtExpRatio.text = string.Format("({0:P2})", _resultGame.before.exp / (float)(_resultGame.before.max_exp));

		RewardHelper.SetActiveAll(rewardBases, false);

        resultWindow.SetActive(true);

    }

    /// <summary>
    /// Runs alongside Show. After 0.2 s it sets each buff icon visible when its bonus is above zero
    /// and writes its percentage, one icon per frame. After another second it plays the kiss stamp
    /// if a kiss den bonus was given.
    /// </summary>
    private IEnumerator OnShowStampe(EventStoryStage pEventStory)
    {
        yield return WaitSecond.Get(0.2f);

        hotTime.SetActive(_resultGame.buff.IsActiveBuff);

        int[] bufInt = { _resultGame.buff.ExpBuff, _resultGame.buff.DenBuff, _resultGame.buff.SPBuff, _resultGame.buff.GemBuff };
		Story_Result_Success_UI.BUFF[] bufEnum = { Story_Result_Success_UI.BUFF.EXP, Story_Result_Success_UI.BUFF.DEN,  Story_Result_Success_UI.BUFF.SP, Story_Result_Success_UI.BUFF.GEM };

		for (int i = 0; i < objBuffIcons.Length; i++)
		{
			// The icon slot and the bonus value are both picked by the BUFF enum value, so bufInt
			// must follow the enum order.
			int pIdx = (int)bufEnum[i];

			objBuffIcons [pIdx].SetActive (bufInt[pIdx] > 0);

			objBuffIcons[pIdx].GetComponentInChildren<Text>(true).text = string.Format("+{0:d}%", bufInt[pIdx]);

			yield return WaitSecond.EndOfFrame;
		}

		if (_resultGame.plus_reward.kiss_den > 0) {
			yield return WaitSecond.Get(1f);

			pEventStory.PlaySFX(EventStoryStage.STAGE_SFX.ingame_result_stamp);
            kissStampAnimation.gameObject.SetActive(true);
		}
    }

    /// <summary>
    /// Only when the level rose does it show the level-up popup. It then waits frame by frame for
    /// the popup callback and pauses 0.5 s. The front cover is hidden last in either case.
    /// </summary>
    private IEnumerator OnShowFx(bool pIsNextAble)
    {
        yield return WaitSecond.Get(.5f);

        bool isPopupNext = false;

        if (_resultGame.before.lvl < _resultGame.after.lvl)
        {
            isPopupNext = false;
            storyResultPopup.Show(Story_Result_Popup.STORYMODE_RESULT_POPUP_STATE.LEVEL_UP, _resultGame.after.lvl, () => { isPopupNext = true; });

            while (!isPopupNext)
            {
                yield return WaitSecond.EndOfFrame;
            }

            yield return WaitSecond.Get(.5f);
        }

        frontCover.gameObject.SetActive(false);
    }



	/// <summary>
	/// First tries the next stage in the same mode. If there is none, it finds the current mode
	/// among the first two scenarios and moves to stage 1 of the scenario after it. Returns null
	/// when neither lookup finds a stage.
	/// </summary>
	GameLib.EventStoryParam GetNextStage()
	{
        GameLib.EventStoryParam next = null;
        string mode = null;

        //동일 스테이지
		next = NetTable.GetEventStoryParam (DynamicEnvironment.EventStoryHero, DynamicEnvironment.EventStoryParam.mode, 1, DynamicEnvironment.EventStoryParam.stage + 1);

        if (next == null) {
            mode = string.Empty;

            // Only scenarios 0 and 1 are checked, so a match moves to scenario 1 or 2.
            for (int i = 0; i < 2; ++i)
            {
                string mode_ = UIHelper.ConvertScenario((UIHelper.Scenario)i);

                if (!string.IsNullOrEmpty(mode_) && (DynamicEnvironment.EventStoryParam.mode).Equals(mode_))
                {
                    mode = UIHelper.ConvertScenario((UIHelper.Scenario)i + 1);
                    break;
                }
            }

            next = NetTable.GetEventStoryParam(DynamicEnvironment.EventStoryHero, mode, 1, 1);
        }

        return next;
	}

    /// <summary>
    /// Sends the finish request with three member scores per team. It polls once per frame until
    /// the callback sets the flag, so Show can await the reply as a coroutine.
    /// </summary>
    private IEnumerator OnSendServerGameResult(Story_AutoPanel pAutoPanel)
    {
		var _msgReqStatus = 0;

        NetManager.ReqEventStoryFinish(
            EventStoryForm.EnterTo.play_seq,
            EventStoryForm.EnterTo.musicID,
            EventStoryForm.EnterTo.musicEnd,
            EventStoryForm.EnterTo.myMemberScores[0],
            EventStoryForm.EnterTo.myMemberScores[1],
            EventStoryForm.EnterTo.myMemberScores[2],
            EventStoryForm.EnterTo.enemyMemberScores[0],
            EventStoryForm.EnterTo.enemyMemberScores[1],
            EventStoryForm.EnterTo.enemyMemberScores[2],
            (NetManager.ErrorCode pResultErrorCode, GameLib.NetData.EventStoryDone pGameResult)=>
            {
                switch (pResultErrorCode)
                {
                    case NetManager.ErrorCode.None:
						// A success with a null payload still sets CLEAR but leaves _resultGame
						// null, so Show stops early.
						_ResultState = State.CLEAR;

						if (pGameResult != null) {
							_resultGame = pGameResult;

							// During auto key note play, retry is made non-interactable on this
							// screen.
							if (BaseStageForm<StageForm>.EnterTo.isAutoKeyNote) {
								btnRetry.interactable = false;
							}
						}

                        break;
                    default:
                        _ResultState = State.ERROR;

                        if(UISceneController.Instance != null)
                            UISceneController.Instance.AlertBox(new AlertBox.AlertParam(AlertBox.AlertType.CONFIRM, new Vector2(700, 400), FontManager.Instance.GetText(FontManager.TableType.SYSTEM, pResultErrorCode.ToString())
                                , 32
                                , "message_btn_confirm"
                                , "message_btn_cancel"
                            ));

                        break;
                }
                // Set on both paths so the wait below ends after an error as well.
                _msgReqStatus = 1;
            }
        );

        while (_msgReqStatus == 0)
        {
            yield return WaitSecond.EndOfFrame;
        }

        yield break;
    }

    /// <summary>
    /// Fades the back cover from opaque down to about zero in 0.2 steps, hides it, then pauses 0.5
    /// s.
    /// </summary>
    private IEnumerator HideResultFX()
    {
        //hide
        float tImsi = 1;

        while (tImsi >= 0)
        {
            backCover.color = new Color(0, 0, 0, tImsi);
			yield return WaitSecond.EndOfFrame;
            tImsi = tImsi - 0.2f;
		}

		backCover.gameObject.SetActive(false);
		yield return WaitSecond.Get (0.5f);
    }
        
	/// <summary>
	/// Sets the starting gauges, where each side gets its share of the total plus a fixed 80.
	/// Example: 300 to 100 gives 0.75, so red is 80 + 407*0.75 = 385.25 wide and blue is 80 +
	/// 101.75 = 181.75. Two zero scores split evenly instead of dividing by zero.
	/// </summary>
	private void InitShowResult(int prevOwnScore, int preEMScore)
    {

		float ownGaugeTotal = 0, emGaugeTotal = 0;

		if (prevOwnScore == preEMScore && prevOwnScore == 0) {

			ownGaugeTotal = 0.5f;
			emGaugeTotal = 0.5f;

		} else {

			ownGaugeTotal = prevOwnScore / (float)(prevOwnScore + preEMScore);
			emGaugeTotal = 1f - ownGaugeTotal;//다른 음수가 나올 수 없으니 작은 걸 연산하지만 이 작업 필요함

		}

		// After these two lines, red shows the own score and blue the enemy score.
		txtRedScore.text = txtBlueScore.text = string.Format ("{0:###,###,##0}", prevOwnScore);
		txtBlueScore.text = string.Format ("{0:###,###,##0}", preEMScore);

		gaugeRed.sizeDelta = new Vector2 (80 + GAUGE_BASE.x * ownGaugeTotal, GAUGE_BASE.y);
		gaugeBlue.sizeDelta = new Vector2 (80 + GAUGE_BASE.x * emGaugeTotal, GAUGE_BASE.y);
               
        root.SetActive(true);
    }

    private void ShowGaugeFx(int pAfterGauge, int pVsGauge)
    {
		// Tweens from the InitShowResult widths to pure shares without the 80 base. Two zero
		// scores give each side half.
		float ownGaugeTotal = (pVsGauge + pAfterGauge) == 0 ? 0.5f : (float)pAfterGauge/(pVsGauge+pAfterGauge);
		float emGaugeTotal = 1f - ownGaugeTotal;//다른 음수가 나올 수 없으니 작은 걸 연산하지만 이 작업 필요함
		// With 300 to 100, the red gauge tweens to 305.25 and blue to 101.75.
		Vector2 gaugeRedResult = new Vector2 (GAUGE_BASE.x * ownGaugeTotal, GAUGE_BASE.y);
		Vector2 gaugeblueResult = new Vector2 (GAUGE_BASE.x * emGaugeTotal, GAUGE_BASE.y);

		LeanTween.value (gaugeRed.gameObject, gaugeRed.sizeDelta, gaugeRedResult, 0.3f).setEase (LeanTweenType.easeSpring).setOnUpdate ((Vector2 pResult) => {
			gaugeRed.sizeDelta = pResult;
		});

		LeanTween.value (gaugeBlue.gameObject, gaugeBlue.sizeDelta, gaugeblueResult, 0.3f).setEase (LeanTweenType.easeSpring).setOnUpdate ((Vector2 pResult) => {
			gaugeBlue.sizeDelta = pResult;
		});

		txtRedScore.text = string.Format ("{0:###,###,##0}", pAfterGauge);
		txtBlueScore.text = string.Format ("{0:###,###,##0}", pVsGauge);

		inCreaseEXP.gameObject.SetActive (true);
    }

	/// <summary>
	/// Returns to the event story ready page without storing a next stage, so the selected index is
	/// reset to -1.
	/// </summary>
	void RetryStage()
	{
		AllTeamReleaseAndChangeScene (UISceneController.Page.MAIN_PAGE_EVENTSTORY_READY);
	}

    void NextBattle(string pNextMode, int pNextStageIdx)
    {
        AllTeamReleaseAndChangeScene(UISceneController.Page.MAIN_PAGE_EVENTSTORY_READY, true, pNextMode, pNextStageIdx);
    }

    /// <summary>
    /// Also switches off story auto play and resets its play count.
    /// </summary>
    void GotoMain()
    {
        AllTeamReleaseAndChangeScene(UISceneController.Page.MAIN_DEFAULT);

        DynamicEnvironment.IsStoryAuto = false;
        DynamicEnvironment.AutoPlayCount = 0;
    }

    void GoToStagePage()
    {
        AllTeamReleaseAndChangeScene(UISceneController.Page.MAIN_PAGE_EVENTSTORY);

    }

    /// <summary>
    /// Only when EventStoryForm.Check() passes does it clear stage props and release the enemy team
    /// and all three own members. In that case it also stores the next mode and stage, or resets
    /// the selected index to -1. The page change happens in every case.
    /// </summary>
    void AllTeamReleaseAndChangeScene(UISceneController.Page pTargetPage, bool pNextBattle = false, string pNextMode = null, int pNextStageIdx = -1)
    {
        if (EventStoryForm.Check())
        {
			EventStoryStage stage = FindObjectOfType<EventStoryStage> ();

			if (stage != null) {
                //프롭 강제 제거
                stage.propManager.Clear(); 
            }

            EventStoryForm.EnterTo.enemyTeam.ReleaseTeam();
            EventStoryForm.EnterTo.myTeam.ReleaseMember(1);
            EventStoryForm.EnterTo.myTeam.ReleaseMember(2);
            EventStoryForm.EnterTo.myTeam.ReleaseMember(0);

			if (pNextBattle)
                DynamicEnvironment.SetSelectEventStory(pNextMode, pNextStageIdx);
            else
                DynamicEnvironment.SetSelectEventStoryIndex(-1);
        }

        UISceneController.Instance.ChangePage(pTargetPage);
    }

}
