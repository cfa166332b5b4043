/*
 * Runs the victory result screen after a fam battle as a single coroutine chain. Show sends the
 * play sequence, camp, cleared NPC index and raw score to the server and waits for the reply,
 * which is stored in result. It then fades in a dark backdrop and the win animation, fills the
 * panel with the pre-battle scores, and fades the backdrop out. Next it marks the defeated NPCs,
 * springs the team gauges to the post-battle scores and reveals three reward amounts. The OK
 * button stays disabled until the chain ends, and its listener returns to the fam battle page.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using GameLib;
using static GameLib.NetData;

public class FamResult_SuccessUI : MonoBehaviour
{
	public Animation resultAnimation;

	public Text txtTotalScore; // 캐릭터 점수

	public Text txtBlueScore; // 내가 파란팀일때는 내 스코어, 빨간팀일때는 적의 스코어, 점수
	public Text txtRedScore; // 내가 파란팀일때는 적의 스코어, 빨간팀일때는 내 스코어, 점수
	public Text txtFamName; // 피플 명

	public Text txtExp; // 상승할 fam exp

	public Image		backCover;
	public Image		frontCover;
	public RectTransform	gaugeBlue;
	public RectTransform	gaugeRed;

	public RectTransform	inCreaseEXP;

	/// <summary>
	/// Width scale and fixed height for both team gauges: each bar gets its share times x plus 80,
	/// so an even split makes both bars 345 * 0.5 + 80 = 252.5 wide.
	/// </summary>
	private static readonly Vector2 GAUGE_BASE = new Vector2(345f, 42f);


	public GameObject root; // on / off

	// win mark
	public GameObject winMark;

	// 승리 보상 아이템
	public Button btnOK;
	public GameObject[] objRewardItems; // 보상받은 아이템 웜홀, 다이아, 경험치
	public GameObject[] enemyNPC;
	public GameObject[] enemyKill;
	public GameObject[] enemyAlpha;
	public Image[] enemyTexture;
	public Text[] objRewardTxt;

	/// <summary>
	/// Server reply, set inside the OnSendServerGameResult callback; every later step of Show reads
	/// it.
	/// </summary>
	private GameLib.NetData.FamGameResult result;


	public IEnumerator Show ()
	{
		gameObject.SetActive(true);

		FamStage _stage = FindObjectOfType<FamStage>();
		MusicStation _Music = FindObjectOfType<MusicStation>();
		if (_stage == null || _Music == null) {
			_stage = FindObjectOfType<FamStage>();
			_Music = FindObjectOfType<MusicStation>();
		}

		btnOK.enabled = false;

		int _playSeq = FamStageForm.EnterTo.playSeq;
		int _campIndex = FamStageForm.EnterTo.campIndex;
		// Used as the count of cleared NPCs: ShowClearNPC marks each enemyKill entry whose index
		// is below it.
		int _clearedNpc = _stage.uiMgr.nowEnIdx;

		bool _isBlueCamp = FamStageForm.EnterTo.isBlueCamp;
		// Blocks until the reply has arrived, so result is filled before any score or reward is
		// read from it.
		yield return StartCoroutine(OnSendServerGameResult(_playSeq, _campIndex, _clearedNpc, _stage.resultInfo.score.RawValue));

		// Gain is the fam score after minus before, floored at zero; for example 1200 to 1500
		// shows "+ 300", and a drop shows "+ 0".
		txtExp.text = string.Format("+ {0:###,###,##0}", Mathf.Max(0, result.result_fam_score - result.prev_fam_score));
		// Places the gain label on the player's side (x 280 for blue, -280 for red); it stays
		// hidden until ShowGaugeFx ends.
		inCreaseEXP.anchoredPosition = new Vector2(_isBlueCamp ? 280f : -280f, -146f);
		inCreaseEXP.gameObject.SetActive(false);
		yield return StartCoroutine(BeginResultFX(_stage));
		yield return StartCoroutine(InitShowResult(_isBlueCamp, result.prev_fam_score, result.vs_fam_score, result.fam_nm, _stage.uiMgr.NPC_SNS));
		yield return StartCoroutine(HideResultFX());

		// Clearing first keeps repeated Show calls from stacking several GotoFamCamp handlers.
		btnOK.onClick.RemoveAllListeners();
		btnOK.onClick.AddListener(delegate {
			GotoFamCamp();
		});

		// Not awaited, so the score count-up runs alongside the NPC marks and gauge effects.
		StartCoroutine(ShowScore(_stage, _stage.resultInfo.score.RawValue));

		yield return StartCoroutine(ShowClearNPC(_clearedNpc));

		yield return StartCoroutine(ShowGaugeFx(_isBlueCamp, result.result_fam_score, result.vs_fam_score));

		yield return StartCoroutine(ShowObtainReward(new int[] {result.obtain_dn, result.obtain_fc, result.obtain_fam_exp}));
		
		btnOK.enabled = true;
	}

	IEnumerator OnSendServerGameResult(int pGameSeq, int pCamp, int pClearNPC, int pScore)
	{
		int _msgReqStatus = 0;
		// On success the reply is stored; on any error an alert is shown, and whichever button is
		// pressed leads back to the fam camp.
		NetManager.ReqFamBattleFinish(pGameSeq, pCamp, pClearNPC, pScore, delegate(NetManager.ErrorCode pErorCode, FamGameResult pResult) {
			if(NetManager.ErrorCode.SUCCESS == pErorCode) {
				result = pResult;
			} else {
				UISceneController.Instance.AlertBox(
					new AlertBox.AlertParam(AlertBox.AlertType.CONFIRM, new Vector2(800,400), NetTable.GetSystemTxt(pErorCode.ToString()), 32,"message_btn_confirm", "message_btn_cancel" , "", ""),
					delegate(AlertBox.UserSelect pInputResult) { GotoFamCamp();	}
				);
			}
			// The wait flag is set only once result is non-null, so after an error with no earlier
			// result the loop below keeps polling every frame while the alert is up.
			if(result != null) {
				_msgReqStatus = 1;
			}
		});

		while( _msgReqStatus==0) {
			yield return WaitSecond.EndOfFrame;
		}
	}

	IEnumerator BeginResultFX(FamStage pStage) {
		pStage.PlaySFX(FamStage.STAGE_SFX.ingame_result_win);

		// background
		backCover.gameObject.SetActive(true);
		// The float steps run 0, 0.2, 0.4, 0.6, 0.8, and the next step passes 0.9, so the backdrop
		// reaches about 0.8 alpha after five frames.
		for(float _alpha=0f; _alpha<=0.9f; _alpha+=0.2f) {
			backCover.color = new Color(0f, 0f, 0f, _alpha);
			yield return WaitSecond.EndOfFrame;
		}
		pStage.PlaySFX(FamStage.STAGE_SFX.ingame_result_win_effect);

		// win
		resultAnimation.gameObject.SetActive(true);
		// Samples the clip by hand for 2.2 seconds of accumulated frame time instead of playing
		// it.
		for(float _time=0f; _time<=2.2f; _time+=Time.deltaTime) {
			resultAnimation.clip.SampleAnimation(resultAnimation.gameObject, _time);
			yield return WaitSecond.EndOfFrame;
		}
		winMark.SetActive(true);
	}
	
	IEnumerator HideResultFX ()
	{
		// background
		for(float _alpha=1f; _alpha>=0f; _alpha-=0.2f) {
			// Fades from full alpha downward in 0.2 steps, about five frames, before the backdrop
			// is hidden.
			backCover.color = new Color(0f, 0f, 0f, _alpha);
			yield return WaitSecond.EndOfFrame;
		}
		backCover.gameObject.SetActive(false);
		yield return WaitSecond.Get(0.5f);
	}


	IEnumerator InitShowResult(bool isBlue, int prevOwnScore, int preEMScore, string txtFamName, string[] pNPCS)
	{
		txtTotalScore.text = string.Format("{0:###,###,##0}", 0);
		txtBlueScore.text = string.Format("{0:###,###,##0}", isBlue ? prevOwnScore : preEMScore);
		txtRedScore.text = string.Format("{0:###,###,##0}", isBlue ? preEMScore: prevOwnScore);
		this.txtFamName.text = txtFamName;

		float _blScore;
		float _rdScore;

		// Both scores at zero would divide 0 by 0, so the split is set to even. Otherwise own 300
		// vs enemy 100 gives 0.75, which is 338.75 wide for the player's bar and 166.25 for the
		// other.
		if (prevOwnScore == preEMScore && prevOwnScore == 0)
		{
			_blScore = 0.5f;
			_rdScore = 0.5f;
		}
		else
		{
			_blScore = (float)prevOwnScore / (prevOwnScore + preEMScore);
			_rdScore = 1f - _blScore;
		}

		// _blScore is always the player's share; isBlue decides whether it lands on the blue bar
		// or the red bar.
		gaugeBlue.sizeDelta = new Vector2(GAUGE_BASE.x * (isBlue ? _blScore : _rdScore) + 80f, GAUGE_BASE.y);
		gaugeRed.sizeDelta = new Vector2(GAUGE_BASE.x * (isBlue ? _rdScore : _blScore) + 80f, GAUGE_BASE.y);

		for (int i = 0; i < objRewardItems.Length; i++)
		{
			objRewardItems[i].SetActive(false);
		}

		for(int i=0;i<enemyNPC.Length;i++)
		{
			enemyNPC[i].SetActive(true);
			// enemyTexture and pNPCS are indexed by enemyNPC positions, so they need at least as
			// many entries.
			enemyTexture[i].sprite = ResourceManager.LoadSpriteICO(UIHelper.GetIconPath(UIHelper.ICO.npc, pNPCS[i]));
		}
		
		for(int j = 0; j< enemyKill.Length;j++)
		{
			// enemyAlpha is indexed by enemyKill positions.
			enemyAlpha[j].SetActive(false);
			enemyKill[j].SetActive(false);
		}

		// Waits one frame after the values are set, then makes the panel visible.
		yield return null;
		
		root.SetActive(true);
	}
	
	IEnumerator ShowScore (FamStage pStage, int pTotalScore)
	{
		pStage.PlaySFX(FamStage.STAGE_SFX.ingame_result_numberroll);

		// Each step is a 27th of the total; for example 2700 counts up by 100 per 0.01 s wait. A
		// total of zero or less skips the loop and writes the final value directly.
		float _time = pTotalScore / 27f;
		float _score = 0f;

		for(; _score<pTotalScore; _score+=_time) {
			txtTotalScore.text = string.Format("{0:###,###,##0}", (int) _score);
			yield return WaitSecond.Get(0.01f);
		}
		txtTotalScore.text = string.Format("{0:###,###,##0}", pTotalScore);
	}


	IEnumerator ShowClearNPC(int pClearIdx)
	{
		for(int i=0;i<enemyKill.Length;i++)
		{
			// The break means the body runs at most once, so it acts as a check that i is below
			// pClearIdx. With pClearIdx 2, entries 0 and 1 are marked 0.3 s apart, and each
			// entry's enemyAlpha appears when its punch tween completes.
			for(int j=i;j<pClearIdx;) {
				enemyKill[j].SetActive(true);
				LeanTween.scale(enemyKill[j], new Vector3(1f, 1f, 1f),  0.6f)
					.setEase(LeanTweenType.punch).setOnCompleteParam(j).setOnComplete((object pResult) => {
						enemyAlpha[(int) pResult].SetActive(true);
					});
				yield return WaitSecond.Get(0.3f);
				break;
			}
		}
	}

	IEnumerator ShowGaugeFx(bool pIsBlue, int pAfterGauge, int pVsGauge)
	{
		float _blScore;
		float _rdScore;

		if (pAfterGauge == pVsGauge && pAfterGauge == 0)
		{
			_blScore = 0.5f;
			_rdScore = 0.5f;
		}
		else
		{
			// The same split rule as InitShowResult, now using the post-battle scores; the bars
			// tween from their current widths over 0.3 s.
			_blScore = (float) pAfterGauge/ (pVsGauge + pAfterGauge);
			_rdScore = 1f - _blScore;
		}

		Vector2 _toBlueSize = new Vector2(GAUGE_BASE.x * (pIsBlue ? _blScore : _rdScore) + 80f, GAUGE_BASE.y);
		Vector2 _toRedSize = new Vector2(GAUGE_BASE.x * (pIsBlue ? _rdScore : _blScore) + 80f, GAUGE_BASE.y);

		LeanTween.value(gaugeBlue.gameObject, gaugeBlue.sizeDelta, _toBlueSize, 0.3f)
			.setEase(LeanTweenType.easeSpring).setOnUpdate((Vector2 pResult) => {
			gaugeBlue.sizeDelta = pResult;
		});
		LeanTween.value(gaugeRed.gameObject, gaugeRed.sizeDelta, _toRedSize, 0.3f)
			.setEase(LeanTweenType.easeSpring).setOnUpdate((Vector2 pResult) => {
			gaugeRed.sizeDelta = pResult;
		});

		txtBlueScore.text = string.Format("{0:###,###,##0}", pIsBlue ? pAfterGauge : pVsGauge);
		txtRedScore.text = string.Format("{0:###,###,##0}", pIsBlue ? pVsGauge : pAfterGauge);

		yield return null;
		// Shown one frame after the gauge tweens and labels start.
		inCreaseEXP.gameObject.SetActive(true);
	}

	IEnumerator ShowObtainReward(int[] pAmount)
	{
		// Exactly three entries, in the order Show passes them: obtain_dn, obtain_fc,
		// obtain_fam_exp. Both arrays need at least three slots.
		for(int i=0; i<3; ++i) {
			int _i = i;
			objRewardItems[_i].SetActive(true);
			objRewardTxt[_i].text = string.Format("<color='#FFFFFF'>{0:###,###,##0}</color>", pAmount[_i]);		
			LeanTween.scale(objRewardItems[_i].gameObject, Vector3.one,  0.4f).setFrom(Vector3.one).setEase(LeanTweenType.punch);
			yield return WaitSecond.Get(0.4f);
		}
	}

	/// <summary>
	/// Ends versus mode on each remaining enemy avatar and on the player's avatar, destroys them,
	/// clears the stored avatars, and then changes page. The page change happens even when no
	/// FamStage is found.
	/// </summary>
	void GotoFamCamp() {
		FamStage _famStage = FindObjectOfType<FamStage>();

		if (_famStage != null) {
			for (int i = 0; i < _famStage.enemyAvatars.Count; ++i) {
				if (_famStage.enemyAvatars[i] != null) {
					_famStage.enemyAvatars[i].ExitVersusMode();
					DestroyImmediate(_famStage.enemyAvatars[i]);
				}
			}

			FamStageForm.EnterTo.ClearAvatar();
			if (_famStage.ownAvatar != null) {
				_famStage.ownAvatar.ExitVersusMode();
				DestroyImmediate(_famStage.ownAvatar.gameObject);
			}
		}

		UISceneController.Instance.ChangePage(UISceneController.Page.MAIN_PAGE_FAM_BATTLE, true, true, false);
	}
}
