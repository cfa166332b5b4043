/*
 * Drives the in-game HUD for a stage fought against up to five enemies in sequence. It shows a
 * music countdown, an HP display that splits one accumulated damage total across the enemies,
 * thrown-ball effects before damage lands, random enemy speech bubbles, and camera and background
 * toggles. SetHPENMY must run before any damage call, because it builds the per-enemy HP table,
 * the damage counter and the enemy-change callback. Ready must supply the stage before the timer,
 * the pause button or the input panel are used. Which enemy is current is never stored; nowEnIdx
 * recomputes it from the damage total each time.
 */
using UnityEngine;
using System.Collections;

using System.Collections.Generic;

using UnityEngine.UI;
using GameLib;
using System;
using System.Linq;

public class FamUI : MonoBehaviour
{
	static readonly string[] NPCMENTKEY = {"npc1sn", "npc2sn", "npc3sn", "npc4sn", "npc5sn"};

	public delegate void OnChangeNPC();
	public OnChangeNPC onCallbckChangeNPC;

	StageCameraController stageCamera;
	Camera _worldCam;

	[HideInInspector]public Camera uiCam;

	public Slider timeSlider;
	public Text txtRemainTime;

	static readonly Vector2 HP_BASE = new Vector2(897, 60);
	static readonly int HP_PER_SCORE = 5000;

	public Button pauseButton;

	public Toggle btnCam, btnStageBack;

	public RectTransform panel_npcs, panel_info;
	public RectTransform panel_hp;

	public Image totalHPCircle, nowENEMY, nowMentHolder;
	public Image[] poolENEMY;
	public GameObject[] poolDeath;

	public Sprite[] referHP, referDMG;

	public RectTransform fxHP, previewHP, frontHP;
	public Text remainHpAmount, txtAddDamage, txtStageLabel, nowMent;

	public GameObject stageBackground, stageEmptyBackground;


	public GameObject throwingPrefab, throwingRoot, throwingToObj;
	public GameObject[] throwingBallPool;

	public StageCameraController GetStageCam { get { if(stageCamera == null) { stageCamera = FindObjectOfType<StageCameraController>();} return stageCamera; } }
	/// <summary>
	/// Only resolves once GetStageCam has cached the controller; until then this returns null.
	/// </summary>
	public Camera WorldCam { get { if(_worldCam == null && stageCamera != null) { _worldCam = stageCamera.GetComponent<Camera>(); } return _worldCam; } }
	public float TOTAL_DMG { get { return totalHpDamage.RawValue; } }
	public string[] NPC_SNS
	{
		get { return ORG_NPC_SN; }
	}


	ShieldFloat totalHpDamage;

	/// <summary>
	/// HP per enemy slot: four fixed slots of HP_PER_SCORE, with the last slot sized by InitHP.
	/// </summary>
	int[] NPC_HP = { HP_PER_SCORE, HP_PER_SCORE, HP_PER_SCORE, HP_PER_SCORE, 0 };
	/// <summary>
	/// Number of 5000-point bars each enemy shows; the last entry is filled in by InitHP.
	/// </summary>
	int[] NPC_BAR_AMOUNT = { 1, 1, 1, 1, 0 };
	string[] NPC_TEXTURE;
	string[] ORG_NPC_SN;

	FamStage fam;

	public void Ready(FamStage pStage)
	{
		fam = pStage;
	}

	int throwingAmount;

	/// <summary>
	/// Slot 0 reuses the scene prefab itself, so the pool holds the prefab plus eight hidden
	/// clones, named ThrowBall_2 to ThrowBall_9 and offset 8 units apart under throwingRoot.
	/// </summary>
	public void InitFx()
	{
		throwingAmount = 0;

		throwingBallPool = new GameObject[9];
		throwingBallPool[0] = throwingPrefab;

		for (int i = 1; i < throwingBallPool.Length; i++)
		{
			throwingBallPool[i] = Instantiate(throwingPrefab);
			throwingBallPool[i].transform.SetParent(throwingRoot.transform);
			throwingBallPool[i].transform.localScale = Vector3.one;
			throwingBallPool[i].transform.localPosition = new Vector3(i * 8, 0, 0);
			throwingBallPool[i].name = "ThrowBall_" + (i + 1);
			throwingBallPool[i].SetActive(false);
		}
	}

	/// <summary>
	/// pPosition can hold at most the nine pooled balls. Each ThrowingTo raises throwingAmount
	/// before its first yield, so the wait loop below only ends after every ball has landed. The
	/// target then flashes for 0.2 s.
	/// </summary>
	IEnumerator SetBall(Vector3[] pPosition)
	{
		for (int i = 0; i < pPosition.Length; i++)
		{
			throwingBallPool[i].transform.position = pPosition[i];
			StartCoroutine(ThrowingTo(throwingBallPool[i], throwingToObj.transform.position));
		}

		while (throwingAmount > 0)
		{
			yield return WaitSecond.Get(0.01f);
		}

		throwingToObj.SetActive(true);
		yield return WaitSecond.Get(0.2f);
		throwingToObj.SetActive(false);
		yield break;
	}

	IEnumerator ThrowingTo(GameObject pThrowingBall, Vector3 pToPosition)
	{
		throwingAmount++;
		pThrowingBall.gameObject.SetActive(true);
		LeanTween.move(pThrowingBall.gameObject, pToPosition, 0.5f).setEase(LeanTweenType.easeOutSine);

		// Waits slightly longer than the 0.5 s tween, so the ball is hidden only after it arrives.
		yield return WaitSecond.Get(0.52f);

		pThrowingBall.gameObject.SetActive(false);
		throwingAmount--;

		yield break;
	}

	/// <summary>
	/// Updates once per second with the fraction of the track left and mm:ss. For example, 125.7 s
	/// remaining shows "02:05". The loop stops once 0.1 s or less remains.
	/// </summary>
	public IEnumerator BEGIN_MUSICTIMER()
	{
		float onePlayTime = fam.musicStation.musicPlayer.time;
		float playTime = fam.musicStation.musicInfo.time;
		float remainTime = playTime - onePlayTime;

		while (true)
		{
			if (remainTime <= 0.1f)
			{
				txtRemainTime.text = "00:00";
				break;
			}

			onePlayTime = fam.musicStation.musicPlayer.time;
			remainTime = playTime - onePlayTime;
			timeSlider.value = 1f - (onePlayTime / playTime);

			txtRemainTime.text = string.Format("{0:00}:{1:00}", (int)(remainTime / 60f), (int)(remainTime% 60f));

			yield return WaitSecond.Get(1f);
		}
		yield break;
	}

	/// <summary>
	/// Slides both panels from y 0 to 290 over 0.5 s after the delay; ShowUI brings them back from
	/// 200 to 0.
	/// </summary>
	public void HideUI(float delay = 0f)
	{
		LeanTween.delayedCall(this.gameObject, delay, ()=>
		{
			LeanTween.value(this.gameObject, (pY)=>
			{
				panel_npcs.anchoredPosition = Vector2.zero.SetY(pY);
				panel_info.anchoredPosition = Vector2.zero.SetY(pY);
			}, 0, 290, 0.5f);
		});
	}
	public void ShowUI()
	{
		LeanTween.value(this.gameObject, (pY)=>
		{
			panel_npcs.anchoredPosition = Vector2.zero.SetY(pY);
			panel_info.anchoredPosition = Vector2.zero.SetY(pY);
		}, 200, 0, 0.35f);
	}

	/// <summary>
	/// Clears any earlier callbacks before InitHP adds OnCallbackSwitchNPC, so a repeated setup
	/// does not stack handlers. ORG_NPC_SN keeps the original order because NPC_TEXTURE is
	/// reordered as enemies fall.
	/// </summary>
	public IEnumerator SetHPENMY(string[] pNpcs, int pMaxHpAmount)
	{
		onCallbckChangeNPC = null;

		NPC_TEXTURE = pNpcs;
		ORG_NPC_SN = (string[])NPC_TEXTURE.Clone();

		InitHP(pMaxHpAmount);

		yield return StartCoroutine(UPDATE_NPC_TEXTURE());

		yield break;
	}

	/// <summary>
	/// Slot 0 feeds the main portrait and the rest feed the pool portraits. Death marks are shown
	/// on the first nowEnIdx pool slots, but only once at least one enemy is down.
	/// </summary>
	IEnumerator UPDATE_NPC_TEXTURE()
	{
		int encouterIndex = nowEnIdx;
		for (int i = 0; i < NPC_TEXTURE.Length; i++)
		{
			if (i == 0)
			{
				nowENEMY.sprite = ResourceManager.LoadSpriteICO(UIHelper.GetIconPath(UIHelper.ICO.npc, NPC_TEXTURE[i]));
			}
			else
			{
				poolENEMY[i - 1].sprite = ResourceManager.LoadSpriteICO(UIHelper.GetIconPath(UIHelper.ICO.npc, NPC_TEXTURE[i]));
			}
		}

		if (encouterIndex > 0)
		{
			int convIndex = 0;
			for (int i = 0; i < poolDeath.Length; i++)
			{
				convIndex = i;
				poolDeath[convIndex].SetActive(convIndex < encouterIndex);
			}
		}

		yield return null;
	}

	void InitHP(int pMaxHpAmount)
	{
		totalHpDamage = new ShieldFloat(0f);

		// The last slot takes whatever remains of the total after the first four enemies, so the
		// sum of NPC_HP always equals pMaxHpAmount * HP_PER_SCORE.
		NPC_HP[4] = (pMaxHpAmount * HP_PER_SCORE) - (NPC_HP[0] + NPC_HP[1] + NPC_HP[2] + NPC_HP[3]);

		// Integer division. For example, pMaxHpAmount 10 gives NPC_HP[4] = 30000 and 6 bars.
		NPC_BAR_AMOUNT[4] = NPC_HP[4] / HP_PER_SCORE;

		onCallbckChangeNPC += OnCallbackSwitchNPC;

		pauseButton.interactable = false;
		pauseButton.onClick.RemoveAllListeners();
		pauseButton.onClick.AddListener
		(
			delegate()
			{
				if (fam != null)
				{
					if (!fam.isShowCutScene)
					{
						fam.pauseUI.gameObject.SetActive(true);
					}
				}
			}
		);

		RefreshHP();
	}

	public void RefreshHP()
	{
		// Zero damage redraws the bars with a forced refresh, and skips the shake and the floating
		// number.
		AddDamage(0, true);
	}


	public void ShowDoubleMent(bool pShow)
	{
		// Stopping by name only works because the coroutine is also started by name below.
		StopCoroutine("DoubleMent");

		nowMentHolder.gameObject.SetActive(false);

		if (pShow)
		{
			string str = null;
			List<NpcMentTextParam> lst = NetTable.GetNpcMentTextParamList(GetMentKey(nowEnIdx), 0);

			if (lst.Count == 0) return;

			int index = UnityEngine.Random.Range(0, lst.Count);

			str = lst[index].des;

			StartCoroutine("DoubleMent", str);
		}
	}

	public string GetMentKey(int pIndex)
	{
		// Clamps to 0..4, so the all-cleared index 5 still uses the last key.
		int index = Mathf.Min(4, Mathf.Max(0, pIndex));
		return NPCMENTKEY[index];
	}

	IEnumerator DoubleMent(string pMsg)
	{
		nowMentHolder.gameObject.SetActive(true);

		// Waits for the font so preferredWidth is meaningful when sizing the bubble.
		while (nowMent.font == null)
		{
			yield return null;
		}

		nowMent.text = pMsg;

		nowMentHolder.GetComponent<RectTransform>().sizeDelta = new Vector2(nowMent.preferredWidth + 60f, 93);

		yield return WaitSecond.Get(3f);

		nowMentHolder.gameObject.SetActive(false);
	}

	/// <summary>
	/// Bar counts are the ceiling of remaining HP / 5000, taken before and after the damage. Take a
	/// total of 50000 with the last slot at 30000, and 12000 damage: 38000 remain, so 8 bars;
	/// nowEnIdx is 2; later enemies hold 1+6 = 7 bars, so the current enemy shows 1. The bar within
	/// it is 2.4 bars consumed, so it is 0.6 full.
	/// </summary>
	public void AddDamage(int pDamage, bool pEnforceRefresh = false)
	{
		int oldEnIdx = nowEnIdx;

		float totalHPScore = TotalHPScore;

		float totalHPNow   = totalHPScore - Mathf.Min(totalHPScore, totalHpDamage.RawValue);
		int totalViewRemainBar = Mathf.CeilToInt(totalHPNow / HP_PER_SCORE);

		totalHpDamage.RawValue += pDamage;

		float elapsedHpScore    = Mathf.Min(totalHPScore, totalHpDamage.RawValue);
		float totalRemainRatio  = 1 - (elapsedHpScore / totalHPScore);

		StartCoroutine(UpdateTotalHP(pDamage, totalRemainRatio));

		float heal1               = totalHPScore - elapsedHpScore;
		int healedViewRemainBar = Mathf.CeilToInt(heal1 / HP_PER_SCORE);

		// nowEnIdx already reflects the new damage here, so bars of enemies after the current one
		// are excluded.
		int eachSumBar = GetEachSumHPBar(nowEnIdx);
		float eachHPNow   = elapsedHpScore / HP_PER_SCORE; 
		float eachRemainRatio = 1 - (eachHPNow - Mathf.FloorToInt(eachHPNow));

		StartCoroutine(ShakeHP(pDamage));

		// Bar widgets are rebuilt only when the visible bar count changes, when forced, or when
		// nothing remains.
		if (totalViewRemainBar != healedViewRemainBar || pEnforceRefresh || healedViewRemainBar == 0)
		{
			StartCoroutine(UpdateEachHP(healedViewRemainBar - eachSumBar, eachRemainRatio));

			// 몬스터 상태 체크

			if (oldEnIdx != nowEnIdx && onCallbckChangeNPC != null)
			{
				onCallbckChangeNPC();
			}
			else
			{
				if (IsAcllClearNPC()) 
				{ 
					onCallbckChangeNPC();
				}
			}
		}
	}

	/// <summary>
	/// Plays the ball flight to completion before the damage is applied and shown.
	/// </summary>
	public IEnumerator AddDMG(int pDamage, Vector3[] pPosition)
	{
		yield return StartCoroutine(SetBall(pPosition));

		AddDamage(pDamage, true);

		yield break;
	}

	IEnumerator ShakeHP(int pDamage)
	{
		while (true)
		{
			if (pDamage > 0)
			{
				LeanTween.value(panel_hp.gameObject, new Vector2(-10, 20), new Vector2(10, -10), 0.4f).setEase(LeanTweenType.easeOutElastic).setOnUpdate(delegate(Vector2 pUpdate) { panel_hp.anchoredPosition = pUpdate; }).setLoopCount(2);
			}

			break;
		}

		yield break;
	}

	IEnumerator UpdateTotalHP(int pDamage, float pRemainRatio)
	{
		while (true)
		{
			// The ring eases to the fraction of total HP left; positive damage also pops a
			// comma-grouped number for 1 s.
			LeanTween.value(totalHPCircle.gameObject, totalHPCircle.fillAmount, pRemainRatio, 0.6f).setOnUpdate((pResult)=> { totalHPCircle.fillAmount = pResult; }).setEase(LeanTweenType.easeInExpo);

			if (pDamage > 0)
			{
				txtAddDamage.text = string.Format("-{0:###,###,###,##0}", pDamage);
				txtAddDamage.gameObject.SetActive(true);
				LeanTween.moveLocalY(txtAddDamage.gameObject, 20, 0.5f).setEase(LeanTweenType.punch);
				yield return WaitSecond.Get(1f);
				txtAddDamage.gameObject.SetActive(false);
			}

			break;
		}

		yield break;
	}

	/// <summary>
	/// When the "X n" label changes, the damage layer collapses, both layers reset to full width,
	/// and sprites are chosen for this bar and the one revealed beneath it. That next bar is the
	/// enemy's next bar, or the first tier of the following enemy. The front then snaps to the new
	/// width while the damage layer eases after it.
	/// </summary>
	IEnumerator UpdateEachHP(int pViewRemainBar, float pRemainRatio)
	{
		int refer     = 0;

		string beforeNumber;
		string afterNumber;

		float fillTime = 0.65f;

		beforeNumber = remainHpAmount.text;
		afterNumber  = string.Format("X{0}", pViewRemainBar);

		if (beforeNumber != afterNumber)
		{
			frontHP.sizeDelta = new Vector2(0, HP_BASE.y);

			LeanTween.value(fxHP.gameObject, fxHP.sizeDelta, frontHP.sizeDelta, 0.25f).setOnUpdate((Vector2 pResult) => { fxHP.sizeDelta = pResult; }).setEase(LeanTweenType.easeInExpo);

			yield return WaitSecond.Get(0.25f);

			fxHP.sizeDelta   = HP_BASE;
			frontHP.sizeDelta = HP_BASE;

			int prev = this.GetHpReferIndex(pViewRemainBar);
			int next = 0;

			if (pViewRemainBar > 1)
			{
				next = GetHpReferIndex(pViewRemainBar - 1);
			}
			else
			{
				refer = nowEnIdx + 1;
				next = refer <= 4 ? GetHpReferIndex(NPC_BAR_AMOUNT[refer]) : 0;
			}

			frontHP.GetComponent<Image>().sprite   = referHP[prev];
			fxHP.GetComponent<Image>().sprite   = referDMG[prev];
			previewHP.GetComponent<Image>().sprite = referHP[next];

			remainHpAmount.text = afterNumber;
			remainHpAmount.GetComponent<TweenObjScale>().PlayOneShot();

			fillTime = 0.4f;
		}

		float frontFillRatioX = HP_BASE.x * pRemainRatio;
		Vector2 frontSize = new Vector2(frontFillRatioX, HP_BASE.y);

		LeanTween.value(fxHP.gameObject, fxHP.sizeDelta, frontSize, fillTime).setOnUpdate((Vector2 pResult) => { fxHP.sizeDelta = pResult; }).setEase(LeanTweenType.easeInExpo);
		frontHP.sizeDelta = frontSize;

		yield return null;
	}

	public void SHOW_INPUTPANNEL(bool pIsActivate)
	{
		for (int i = 0; i < fam.musicStation.prop_TouchNoteKeys.Length; i++)
		{
			MusicStation_Prop_TouchNote comp = fam.musicStation.prop_TouchNoteKeys[i];
			comp.transform.parent.gameObject.SetActive(pIsActivate);
		}
	}

	/// <summary>
	/// Index 0 needs no swap, and index 5 means everyone is down, so only 1..4 reorder portraits.
	/// </summary>
	void OnCallbackSwitchNPC()
	{
		if (nowEnIdx == 0)
			return;

		if (nowEnIdx <= 4)
		{
			DO_UPDATE_NPC();
		}
	}

	/// <summary>
	/// Swaps the current enemy into slot 0 and moves the previous one into the vacated slot.
	/// Defeated enemies thus fill the pool in order, matching the death marks.
	/// </summary>
	void DO_UPDATE_NPC()
	{
		string after  = NPC_TEXTURE[0];
		string before = NPC_TEXTURE[Mathf.Min(4, nowEnIdx)];

		NPC_TEXTURE[0] = before;
		NPC_TEXTURE[Mathf.Min(4, nowEnIdx)] = after;

		StartCoroutine(UPDATE_NPC_TEXTURE());
	}

	int TotalHPScore
	{
		get
		{
			int allHP = 0;
			int i = 0;

			allHP = 0;

			for (i = 0; i < NPC_HP.Length; i++)
			{
				allHP += NPC_HP[i];
			}

			return allHP;
		}

	}

	int GetEachSumHPBar(int pExclude)
	{
		int singlePri = 0;
		int i = 0;

		singlePri = 0;

		for (i = 0; i < NPC_BAR_AMOUNT.Length; i++)
		{
			if (i > pExclude)
			{
				singlePri += NPC_BAR_AMOUNT[i];
			}
		}

		return singlePri;
	}

	/// <summary>
	/// Sprite tier by bar count: 0, 1-4, 5-8, 9-12, 13 and above.
	/// </summary>
	int GetHpReferIndex(int pNowHPAmount)
	{
		if (pNowHPAmount < 1)
		{
			return 0;
		}
		else if (pNowHPAmount < 5)
		{
			return 1;
		}
		else if (pNowHPAmount < 9)
		{
			return 2;
		}
		else if (pNowHPAmount < 13)
		{
			return 3;
		}
		else
		{
			return 4;
		}
	}

	/// <summary>
	/// Walks the cumulative HP table and returns the first slot whose running total exceeds damage.
	/// With 12000 damage the totals are 5000, 10000 and 15000, giving 2. Damage at or past the full
	/// total yields 5.
	/// </summary>
	public int nowEnIdx
	{
		get
		{
			int findIdx = 0, prev2 = 0, prev1 = 0;

			for (prev1 = 0; prev1 < NPC_HP.Length; prev1++)
			{
				prev2 += NPC_HP[prev1];

				if (totalHpDamage.RawValue < prev2)
				{
					findIdx = prev1;
					break;
				}
			}

			if (totalHpDamage.RawValue >= prev2 && findIdx == 0)
			{
				findIdx = 5;
			}

			return findIdx;
		}
	}

	/// <summary>
	/// True once the first enemy's HP is exhausted.
	/// </summary>
	public bool IsWinGame()
	{
		return totalHpDamage.RawValue >= NPC_HP[0];
	}
	public bool IsAcllClearNPC()
	{
		return totalHpDamage.RawValue >= TotalHPScore;
	}
	public void SetTurnCameraDance(bool pIsOn)
	{
		if (pIsOn)
		{
			GetStageCam.StartDance();
		}
		else
		{
			GetStageCam.StopPVPCamera();
		}
	}
	public void SetTurnBackground(bool pIsOn)
	{
		stageBackground.SetActive(pIsOn);
		stageEmptyBackground.SetActive(!pIsOn);

		txtStageLabel.text = NetTable.GetUITxt(!pIsOn ? "TOGGLE_BTN_STAGE_BACKGROUND_OFF" : "TOGGLE_BTN_STAGE_BACKGROUND_ON");
	}

	/// <summary>
	/// The Turn methods persist the choice to GameConfiguration; the SetTurn methods only apply it.
	/// </summary>
	void TurnCameraDance(bool pIsOn)
	{
		GameConfiguration.Instance.IngameCamMove = pIsOn;

		SetTurnCameraDance(pIsOn);
	}
	void TurnBackground(bool pIsOn)
	{
		GameConfiguration.Instance.IngameBg = pIsOn;

		SetTurnBackground(pIsOn);
	}

	/// <summary>
	/// Listeners are cleared first so repeated calls do not add duplicates. Assigning isOn only
	/// fires a listener when the value changes, so both states are then applied explicitly.
	/// </summary>
	public void SetToggle()
	{
		btnCam.onValueChanged.RemoveAllListeners();
		btnStageBack.onValueChanged.RemoveAllListeners();

		btnCam.onValueChanged.AddListener(TurnCameraDance);
		btnStageBack.onValueChanged.AddListener(TurnBackground);

		btnCam.isOn       = GameConfiguration.Instance.IngameCamMove;
		btnStageBack.isOn = GameConfiguration.Instance.IngameBg;

		SetTurnBackground(btnStageBack.isOn);
		SetTurnCameraDance(btnCam.isOn);
	}
}
