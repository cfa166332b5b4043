/*
 * Plays the gacha result screen. SetGachaResult stores the purchase parameters, resets the cards
 * and fills each shown card from the server result list in reverse order. It then starts the card
 * animation, and a coroutine keeps the one-more button disabled until the first animation stops.
 * Animation callbacks reveal texts, jackpot pops and particles per card. The one-more button
 * confirms, repeats the same purchase and feeds the new result back into SetGachaResult; leaving
 * may first refresh cooldown data before returning to the item shop.
 */
using GameLib;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using static SoundManager;

public class MainUIGacha : UIBaseState
{
	[Header("Please, Resource data setting!!!")]
	public Sprite sprDisabled;
	public Sprite sprEnabled;
	public Texture textureDen;

	public GameObject	objOverlap;
	public GameObject	objParticle;
	public GameObject	objLastJewel;

	public Transform	aniParents;
	public Button		btnConfirm;
	public Button		btnOneMore;
	public Text			txtOneMore;
	public Text			txtConfirm;

	[Header(" -> Custom setting area")]
	public AnimationClip clip_1Gacha;
	public AnimationClip clip_11Gacha;
	/// <summary>
	/// Slot 0 drives the clip choice and the end-of-animation wait. The per-card arrays below are
	/// indexed by the same slot number, so they need at least as many entries as the slots in use.
	/// </summary>
	public Animation[] gachaAnimations;
	public Material[] gachaMaterials;  // Translucent objects.
	/// <summary>
	/// Picked by the digit at the end of the item id minus one; an id that does not end in a digit
	/// uses element 0.
	/// </summary>
	public Material[] cardMaterials;   // front status by grade 1성 ~ 5성
	public MeshRenderer[] cardFronts;  // front of all matched grade
	public Text[] txtItemNames;
	public Text[] txtCounts;
	public GameObject[] objJackpots;
	public GameObject[] objFlowEfts;

	/// <summary>
	/// One flag per shown card in display order, filled by SetGachaCardResult and read by
	/// OnReceiveAnimationTrigger.
	/// </summary>
	private List<bool> jackpotList = new List<bool>();
	private ShopHelper.GachaType gachaType;
	private UIHelper.Money revalueType;
	private int gachaCount;
	/// <summary>
	/// Kept so the one-more button can repeat exactly the same purchase and price.
	/// </summary>
	private int gachaPrice;

	// UIBaseState Callbacks.......................................................
	protected override void OnDisable()
	{
		if (objJackpots == null)
			return;

		// Cancels any jackpot pop tween still running, so a disabled screen does not keep scaling
		// these objects.
		for (int i = 0; i < objJackpots.Length; i++)
		{
			if (objJackpots[i] != null)
				LeanTween.cancel(objJackpots[i]);
		}

		StopCoroutine("WaitForAnimation");
		StopCoroutine("LeaveProcess");

		objOverlap.SetActive(false);
	}

	public override void OnEnter()
	{
		this.gameObject.SetActive(true);

		objOverlap.SetActive(true);
		// Runs all scaled-time animation and tweens 10% faster while this screen is shown; OnLeave
		// restores 1.
		Time.timeScale = 1.1f;
		// Back navigation stays blocked until OnLeave or the leave process re-enables it.
		UISceneController.Instance.IsAllowMoveBack = false;

		SetInteraction();
	}

	public override void OnLeave()
	{
		Time.timeScale = 1f ;
		UISceneController.Instance.HideAlert();
		UISceneController.Instance.IsAllowMoveBack = true;
		objOverlap.SetActive(false);

		this.gameObject.SetActive(false);
	}
	// -------------------------------------------------------------------------

	public void SetGachaResult(UIHelper.Money pRevalueType, ShopHelper.GachaType pGachaType, int pCount, int pPrice, List<NetData.ObtainGacha> pResult)
	{
		revalueType = pRevalueType;
		gachaType = pGachaType;
		gachaPrice = pPrice;
		gachaCount = pCount;

		objLastJewel.SetActive(false);

		// 뽑기 연출 초기화
		ResetGachaResult();

		// Animation Obtain Jackpot List
		jackpotList.Clear();

		// 뽑기는 1.11로...
		int resultCount = pResult.Count;
		// Exactly one result uses the single clip with an unrotated parent. Any other count,
		// including zero, uses the eleven-card clip with the parent turned 180 degrees around Y.
		// Only slot 0 gets a clip assigned here.
		if (resultCount == 1)
		{
			gachaAnimations[0].clip = clip_1Gacha;
			aniParents.localRotation = Quaternion.identity;
			SingletonWithMono<SoundManager>.Instance.PlaySfx(SfxName.gacha_1);
		}
		else
		{
			gachaAnimations[0].clip = clip_11Gacha;
			aniParents.localRotation = Quaternion.AngleAxis(180, Vector3.up);
			SingletonWithMono<SoundManager>.Instance.PlaySfx(SfxName.gacha_11);
		}

		SetGachaCardResult(resultCount, pResult);

		// Started only after all card data is filled, so the skip and one-more buttons reflect the
		// new run.
		StartCoroutine(WaitForAnimation());
	}

	// 뽑기결과 업데이트
	private void SetGachaCardResult(int resultCount, List<NetData.ObtainGacha> pResult)
	{
		for (int i = 0; i < gachaAnimations.Length; i++)
		{
			// Slots past the result count stay hidden, so their texts and effects are never set.
			bool active = i < resultCount;
			gachaAnimations[i].gameObject.SetActive(active);

			if (i < resultCount)
			{
				// 결과서버에서 History Sort를 하지않아, 클라이언트에서 작업한다.
				int idx = (resultCount - i) - 1;
				txtItemNames[i].text = NetTable.GetObjTxtTitle(UIHelper.GetObjectKeyWithUnderLine(pResult[idx].type, pResult[idx].id));
				txtCounts[i].text = string.Format(NetTable.GetUITxt("common_number1"), pResult[idx].qty_days);

				// An id equal to the dn money name uses the fixed textureDen; every other result
				// loads its icon from its type and id.
				gachaMaterials[i].mainTexture = !pResult[idx].id.Equals(UIHelper.Money.dn.ToString()) ? ResourceManager.LoadTextureICO(UIHelper.GetIconPath(pResult[idx].type, pResult[idx].id)) : textureDen;
				// Only the exact string "y" marks a jackpot.
				jackpotList.Add(pResult[idx].jackpot.Equals("y"));

				// gem Grade에 따른 효과 처리
				GemGradeEfts(pResult, idx, i);

				UpdateCardFront(i, pResult[idx].id);
			}
		}
	}
	// 뽑기연출 - 카드별 Grade 효과 Update
	private void GemGradeEfts(List<NetData.ObtainGacha> pResult, int idx, int i)
	{
		// Takes the last character of the id as grade. For example, an id ending in 5 shows the
		// flow effect, one ending in 3 hides it, and a non-digit hides it.
		string grade = pResult[idx].id.Substring(pResult[idx].id.Length - 1, 1);
		int diamondGrade = -1;
		if (int.TryParse(grade, out diamondGrade))
			objFlowEfts[i].SetActive(diamondGrade > 3);
		else 
			objFlowEfts[i].SetActive(false);
	}
	// 뽑기카드 Front 이미지
	private void UpdateCardFront(int idx, string resultId)
	{
		string grade;
		int intGrade;
		grade = resultId.Substring(resultId.Length - 1, 1);
		intGrade = -1;
		// For example, an id ending in 4 selects cardMaterials[3].
		if (int.TryParse(grade, out intGrade))
			cardFronts[idx].material = cardMaterials[intGrade - 1];
		else
			cardFronts[idx].material = cardMaterials[0];
	}

	private void ResetGachaResult()
	{
		objParticle.SetActive(false);

		for (int i = 0; i < gachaAnimations.Length; i++)
		{
			// 뽑기 animation 리셋
			gachaAnimations[i].Rewind();
			gachaAnimations[i].gameObject.SetActive(false);
		}

		for (int i = 0; i < txtItemNames.Length; i++)
		{
			txtItemNames[i].gameObject.SetActive(false);
			txtCounts[i].gameObject.SetActive(false);

			// Starting at scale 5 lets the jackpot tween in OnReceiveAnimationTrigger shrink the
			// badge into place.
			objJackpots[i].transform.localScale = new Vector3(5, 5, 5);
			objJackpots[i].SetActive(false);
			objFlowEfts[i].SetActive(false);
		}

		StopCoroutine("WaitForAnimation");
	}

	// UI Callbacks...............................................................
	private void SetInteraction()
	{
		// Clearing first keeps repeated OnEnter calls from stacking duplicate handlers.
		btnConfirm.onClick.RemoveAllListeners();
		btnConfirm.onClick.AddListener(() =>
		{
			// While any card animation plays, confirm acts as skip; otherwise it closes the alert
			// and returns to main.
			if (IsPlayAnimation())
				SkipAnimation();
			else
			{
				UISceneController.Instance.HideAlert();
				UISceneController.Instance.BackToMain();
			}
		});

		btnOneMore.onClick.RemoveAllListeners();
		btnOneMore.onClick.AddListener(() =>
		{
			ShowConfirmMsg();
		});
	}

	// 뽑기를 진행할 것인지 확인하는 메시지를 전달한다.
	private void ShowConfirmMsg()
	{
		// Ticket payment applies only when the gacha type matches and the matching balance covers
		// gachaCount. For example, type rb with tg = 5 and count 11 falls back to the currency and
		// gachaPrice.
		bool bPaymentRuby = (gachaType == ShopHelper.GachaType.rb) && !(NetManager.monetary.tg < gachaCount);
		bool bPaymentDen = (gachaType == ShopHelper.GachaType.rb1) && !(NetManager.monetary.tj < gachaCount);
		bool bPaymentRbTicket = (gachaType == ShopHelper.GachaType.rb2) && !(NetManager.monetary.tl < gachaCount);

		var shopKey = string.Format(ShopHelper.GACHA_PREFIX_KEY, gachaType.ToString(), gachaCount);
		var unitKey = UIHelper.GetObjectKeyWithUnderLine(UIHelper.ObtainType.money.ToString(), revalueType.ToString());

		// den, ruby, ticket(rb2)
		string strHaveToKey = string.Empty;
		if (bPaymentRuby)
			strHaveToKey = NetTable.GetObjTxtTitle(UIHelper.GetObjectKeyWithUnderLine(UIHelper.ICO.ticket.ToString(), UIHelper.Ticket.tg.ToString()));
		else if (bPaymentDen)
			strHaveToKey = NetTable.GetObjTxtTitle(UIHelper.GetObjectKeyWithUnderLine(UIHelper.ICO.ticket.ToString(), UIHelper.Ticket.tj.ToString()));
		else if(bPaymentRbTicket)
			strHaveToKey = NetTable.GetObjTxtTitle(UIHelper.GetObjectKeyWithUnderLine(UIHelper.ICO.ticket.ToString(), UIHelper.Ticket.tl.ToString()));
		else
			strHaveToKey = NetTable.GetObjTxtTitle(unitKey);


		// Ticket payments show the draw count as the price; currency payments show gachaPrice.
		var price = ((!bPaymentDen && !bPaymentRuby && !bPaymentRbTicket) ? gachaPrice : gachaCount);
		var cfmMsg = string.Format(NetTable.GetUITxt("treasure_buy"), NetTable.GetObjTxtTitle(shopKey), strHaveToKey, price);

		UISceneController.Instance.AlertBox(new AlertBox.AlertParam(AlertBox.AlertType.SELECTABLE, new Vector2(700, 400), cfmMsg), delegate (AlertBox.UserSelect userSelect)
		{
			if (userSelect == AlertBox.UserSelect.OK)
			{
				SendGachaExcute();
			}
		});
	}

	// 뽑기 진행
	private void SendGachaExcute()
	{
		// 메시지 창 표시)뽑기 종류값에 따라서, 포인트 사용을 변경한다.
		UISceneController.Instance.TCPLoader(true);
		// On success the profile is refreshed and the screen replays with the stored parameters.
		// The two shortage codes lead to the ruby or den store prompt, and any other code shows
		// its system text. The loader is hidden after every outcome.
		NetManager.ExcuteGacha(gachaType, gachaCount, delegate (NetManager.ErrorCode errCode, List<NetData.ObtainGacha> itemList)
		{
			if (errCode == NetManager.ErrorCode.NONE)
			{
				// 재화 갱신
				CustomEventManager.DispatchEvent(CustomEvt.REFRESH_PROFILE);

				// 받은 뽑기 결과로 연출 처리하기
				SetGachaResult(revalueType, gachaType, gachaCount, gachaPrice, itemList);
			}
			else if (errCode == NetManager.ErrorCode.ERROR_GOODS_SHORTAGE)
			{
				// 오닉스 재화 모자름 처리. 상점으로 보내기
				ShowChargePopup(true);
			}
			else if (errCode == NetManager.ErrorCode.ERROR_GOODS_SHORTAGE_1)
			{
				// 다이아 재화 모자름 처리. 상점으로 보내기
				ShowChargePopup(false);
			}
			else
			{
				UISceneController.Instance.AlertBox(new AlertBox.AlertParam(AlertBox.AlertType.CONFIRM, new Vector2(700, 400), NetTable.GetSystemTxt(errCode.ToString())));
			}

			// 로딩 메시지를 숨긴다.
			UISceneController.Instance.TCPLoader(false);
		});
	}

	// 재화 부족 시에 처리를 진행한다.
	private void ShowChargePopup(bool isRuby)
	{
		string cfmMsg = isRuby ? NetTable.GetUITxt("ruby_lack") : NetTable.GetUITxt("den_lack");
		UIStore.IAP iapType = isRuby ? UIStore.IAP.RUBY : UIStore.IAP.DEN;

		// OK opens the in-app store on the matching currency tab; cancel does nothing.
		UISceneController.Instance.AlertBox(new AlertBox.AlertParam(AlertBox.AlertType.SELECTABLE, new Vector2(700, 400), cfmMsg), delegate (AlertBox.UserSelect userSelect)
		{
			if (userSelect == AlertBox.UserSelect.OK)
			{
				UISceneController.Instance.SpwanStoreIAP(iapType);
			}
		});
	}

	public override void OnPrevLeave(System.Action onCallBack = null)
	{
		// Back stays blocked until LeaveProcess finishes its request and calls DoBack.
		UISceneController.Instance.IsAllowMoveBack = false;
		StartCoroutine(this.LeaveProcess());
	}

	IEnumerator LeaveProcess()
	{
		bool completeNet = false;
		bool bReqSuccess = false;
		NetData.CoolTimeGacha coolTimeList = new NetData.CoolTimeGacha();

		// 해당 상점이 1회 뽑기라면, 뽑기 제한 정보를 다시 가져온다.
		if (gachaType == ShopHelper.GachaType.rb && gachaCount == 1)
		{
			UISceneController.Instance.TCPLoader(true);

			NetManager.GachaCoolTimeRefresh(delegate (NetManager.ErrorCode errCode, NetData.CoolTimeGacha list)
			{
				if (errCode == NetManager.ErrorCode.NONE)
				{
					bReqSuccess = true;
					// A null list from the server becomes an empty one, so the item shop never
					// receives null.
					coolTimeList = list ?? new NetData.CoolTimeGacha();
				}

				UISceneController.Instance.TCPLoader(false);
				completeNet = true;
			});
		}
		else
		{
			completeNet = true;
			bReqSuccess = true;
		}

		// Polls once per end of frame until the network callback sets completeNet.
		while (!completeNet)
		{
			yield return WaitSecond.EndOfFrame;
		}

		// Camea View Back & MainMenu...
		DoBack(bReqSuccess, coolTimeList);
	}

	private void DoBack(bool bSuccessRequest, NetData.CoolTimeGacha coolTimes)
	{
		if (UISceneController.Instance == null)
		{
			return;
		}

		// Item Shop Back
		if (!bSuccessRequest)
		{
			// 로드에 실패하면 조정한다
			UISceneController.Instance.BackToMain(true);
			// When the cooldown request failed, the controller steps back twice and does not
			// initialize the item shop.
			UISceneController.Instance.BackToMain(true);
			return;   // 조정 끝...
		}

		UISceneController.Instance.BackToMain(true);
		// After one step back, the item shop is initialized only if it is the current page. It
		// gets the fetched cooldowns, or an empty set when none were requested.
		MainUIItemShop itemPage = UISceneController.Instance.current as MainUIItemShop;
		if (itemPage != null)
		{
			itemPage.InitData(UIHelper.CheckPage.ITEMSHOP, coolTimes);
		}
	}

	// Timeline Callback........................................................
	public void OnReceiveShowParticle()
	{
		objParticle.SetActive(true);
		objLastJewel.SetActive(true);
	}

	/// <summary>
	/// Called per card slot by the animation. A jackpot badge scales from 5 to 1 over 0.3 s,
	/// squashes to (0.2, 0.2, 0) over 0.1 s, then returns to 1 over 0.1 s.
	/// </summary>
	public void OnReceiveAnimationTrigger(int idx)
	{
		txtItemNames[idx].gameObject.SetActive(true);

		txtCounts[idx].gameObject.SetActive(true);

		// A slot beyond the filled flags counts as no jackpot.
		bool bJackpot = idx < jackpotList.Count ? jackpotList[idx] : false;
		objJackpots[idx].SetActive(bJackpot);
		if (bJackpot)
		{
			LeanTween.scale(objJackpots[idx], Vector3.one, 0.3f).setOnComplete(() =>
			{
				LeanTween.scale(objJackpots[idx], new Vector3(0.2f, 0.2f), 0.1f).setOnComplete(() =>
				{
					LeanTween.scale(objJackpots[idx], Vector3.one, 0.1f);
				});
			});
		}
	}
	//---------------------------------------------------------------------------

	IEnumerator WaitForAnimation()
	{
		txtConfirm.text = NetTable.GetUITxt("common_skip");
		btnOneMore.interactable = false;
		btnOneMore.GetComponent<Image>().sprite = sprDisabled;
		txtOneMore.color = Color.gray;

		// Only slot 0 is awaited; the other slots may still be playing when the buttons re-enable.
		while (gachaAnimations[0].isPlaying)
		{
			yield return null;
		}

		// [확인] -> [한번 더]
		// 애니메이션이 끝났다면, 버튼의 텍스트를 변경한다.
		// 버튼의 UI를 재설정한다.
		txtOneMore.color = Color.white;
		btnOneMore.GetComponent<Image>().sprite = sprEnabled;
		btnOneMore.interactable = true;
		txtConfirm.text = NetTable.GetUITxt("common_confirm");
	}

	private bool IsPlayAnimation()
	{
		for (int i = 0; i < gachaAnimations.Length; i++)
		{
			if (gachaAnimations[i].isPlaying)
				return true;
		}

		return false;
	}

	private void SkipAnimation()
	{
		// Stops the sound that SetGachaResult chose: gacha_1 for one draw, gacha_11 otherwise.
		SingletonWithMono<SoundManager>.Instance.StopSfxSoundEnForce(gachaCount != 1 ? SfxName.gacha_11 : SfxName.gacha_1);
		SingletonWithMono<SoundManager>.Instance.PlaySfx(SfxName.gacha_skip);

		for (int i = 0; i < gachaAnimations.Length; i++)
		{
			// Jumps each slot's current clip state to its end so the cards show their final pose.
			gachaAnimations[i][gachaAnimations[i].clip.name].normalizedTime = 1;
		}
	}
}
