/*
 * Drives a wheel roulette panel. Init binds the board's child slots and the accumulated-reward
 * items to server data, fills the remaining-time and ticket labels, and scales the progress
 * slider. StartButton stores the server-chosen result and items, then StartAction runs a coroutine
 * that sets the board to that slot's angle, waits out the rotation clip and reports the items.
 * CanStart stops a second spin from overlapping one in progress. Claiming an accumulated reward
 * sends a request and, on success, shows the items and notifies parentScript.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

using GameLib;

public class UIRouletteRotate : UIRoulette {
	public Animation rotateAnim;
	public RectTransform board = null;
	public RectTransform rewardParent = null;

	public UIAccumulateReward accumulateReward = null;

	public Text needTicket = null;

	/// <summary>
	/// curNum, maxNum and oneCount are only set by Init when at least one accumulated reward
	/// exists.
	/// </summary>
	[HideInInspector] public float curNum = 0;
	[HideInInspector] public float maxNum = 0;
	[HideInInspector] public float oneCount = 0;
	public int maxCount = 0;

	RectTransform itemParent = null;
	List<itemRoulette> rouletteList = new List<itemRoulette>();

	List<AccumulateRewardItem> rewardList = new List<AccumulateRewardItem>();

	float baseRotation = 66;          // 시작 포지션.
	float oneRotation = -47f;   // 한칸당 회전량.

	int result;

	List<NetData.ObtainObj> obtainObj = new List<NetData.ObtainObj>();

	public UIEventRoulette parentScript = null;

	public override void Init(UIPackage pPackage, string pRouletteId, List<NetData.EventRouletteInfo.Product> pList, List<NetData.EventRouletteInfo.AccuReward> pRewardList, DateTime pTargetTime, int pCurNum, int pNeedTicket, int pRouletteType, UIPackage.OnShowObtainListCallback pShowObtainListCallback, UIPackage.OnShowObtainInfoCallback pShowObtainInfoCallback) {
		onShowObtainListCallback = pShowObtainListCallback;
		onShowObtainInfoCallback = pShowObtainInfoCallback;
		
		package = pPackage;

		rouletteId = pRouletteId;
		needTicket.text = string.Format(NetTable.GetUITxt("roulette_num"), pNeedTicket);

		// Init Data.
		rouletteList.Clear();
		rewardList.Clear();

		itemParent = board.GetComponent<RectTransform>();

		for(int i = 0; i < itemParent.childCount; i++) {
			itemRoulette vRoulette = itemParent.GetChild(i).GetComponent<itemRoulette>();
			if(vRoulette == null) {
				continue;
			}

			vRoulette.isBlankOn = false;
			vRoulette.timeOffset = 0;
			// Slots beyond the product count are hidden and left out of rouletteList, so list
			// position i matches pList[i].
			if(i < pList.Count) {
				vRoulette.gameObject.SetActive(true);
				vRoulette.SetData(pList[i], pRouletteType, pShowObtainInfoCallback);
			}
			else {
				vRoulette.gameObject.SetActive(false);
				continue;
			}

			rouletteList.Add(vRoulette);
		}

		for(int i = 0; i < rewardParent.childCount; i++) {
			AccumulateRewardItem vItem = rewardParent.GetChild(i).GetComponent<AccumulateRewardItem>();
			if(vItem == null) {
				continue;
			}

			if(i < pRewardList.Count) {
				vItem.gameObject.SetActive(true);
				vItem.SetData(pCurNum, pRewardList[i], OnGetAccuReward, onShowObtainInfoCallback);
			} else {
				vItem.gameObject.SetActive(false);
			}
		}

		// The format is chosen by the largest nonzero unit. A target time already in the past
		// falls through to the minutes-only format.
		TimeSpan vSpan = pTargetTime.Subtract(NetManager.ServerTime);
		accumulateReward.gameObject.SetActive(true);
		if (vSpan.Days > 0)
			accumulateReward.txtRemain.text = string.Format(NetTable.GetUITxt("roulette_day1"), vSpan.Days, vSpan.Hours, vSpan.Minutes);
		else if (vSpan.Hours > 0)
			accumulateReward.txtRemain.text = string.Format(NetTable.GetUITxt("roulette_day2"), vSpan.Hours, vSpan.Minutes);
		else
			accumulateReward.txtRemain.text = string.Format(NetTable.GetUITxt("roulette_day3"), vSpan.Minutes);
		accumulateReward.txtTicket.text = string.Format(NetTable.GetUITxt("roulette_num"), NetManager.monetary.to);

		maxCount = pRewardList.Count;

		objAccu01.SetActive(maxCount > 0);
		objAccu02.SetActive(maxCount > 0);

		if (maxCount > 0)
		{
			// Progress bar 0 is used for five or fewer rewards, and bars 1 and 2 for more.
			accumulateReward.slProgress[0].gameObject.SetActive(pRewardList.Count <= 5);
			accumulateReward.slProgress[1].gameObject.SetActive(pRewardList.Count > 5);
			accumulateReward.slProgress[2].gameObject.SetActive(pRewardList.Count > 5);

			// Sorting by reward_num makes Last() the highest threshold, which becomes maxNum.
			pRewardList.Sort((x, y) => x.reward_num.CompareTo(y.reward_num));

			curNum = pCurNum;
			maxNum = pRewardList.Last().reward_num;

			// Example: maxNum 100 with 5 rewards gives oneCount 20, so curNum 30 puts the slider
			// at 1.5 steps.
			oneCount = maxNum / pRewardList.Count;
			accumulateReward.SetSlider(pCurNum / oneCount, pRewardList.Count);
		}
	}

	public override void SetReward(List<NetData.EventRouletteInfo.AccuReward> pRewardList, int pCurNum) {
		// Returning early when Init had no rewards keeps maxCount from being used as a divisor of
		// zero.
		if (maxCount <= 0)
			return;

		for (int i = 0; i < rewardParent.childCount; i++)
		{
			AccumulateRewardItem vItem = rewardParent.GetChild(i).GetComponent<AccumulateRewardItem>();
			if (vItem == null)
			{
				continue;
			}

			if (i < pRewardList.Count)
			{
				vItem.gameObject.SetActive(true);
				vItem.SetData(pCurNum, pRewardList[i], OnGetAccuReward, onShowObtainInfoCallback);
			}
			else
			{
				vItem.gameObject.SetActive(false);
			}
		}

		curNum = pCurNum;

		// The step comes from the maxNum and maxCount stored by Init, so the slider keeps Init's
		// scale whatever list is passed here.
		float vOneCountRatio = maxNum / maxCount;
		accumulateReward.SetSlider(pCurNum / vOneCountRatio, maxCount);
	}

	private void OnEnable() {
		for(int i = 0; i < activeObject.Length; i++) {
			activeObject[i].SetActive(true);
		}
		// Any running rotation is stopped each time the panel is shown.
		rotateAnim.Stop();
	}

	public override void StartButton(int pResult, List<NetData.ObtainObj> pObtainList) {
		result = pResult;
		obtainList = pObtainList;

		StartAction();
	}

	protected override void StartAction() {
		// CanStart stays false while a spin runs, so presses during the animation are ignored.
		if(!CanStart) {
			return;
		}

		CanStart = false;
		// Stopping by name first ensures only one instance of the coroutine is running.
		StopCoroutine("PlayRouletteAction");
		StartCoroutine("PlayRouletteAction");
	}

	IEnumerator PlayRouletteAction() {
		rotateAnim.Play();

		//sound
		SingletonWithMono<SoundManager>.Instance.PlaySfx(SoundManager.SfxName.eventroulette_effect_01);

		// result is 1-based. Example: result 3 gives index 2, so the angle is 66 + 2 × -47 = -28
		// degrees.
		int vItemIndex = result - 1;

		float vLocalRotation = (float)(oneRotation * vItemIndex) + baseRotation;
		board.localRotation = Quaternion.Euler(0, 0, vLocalRotation);

		AnimationClip vClip = rotateAnim.clip;
		// The obtained items are shown only after the whole clip length has passed.
		yield return WaitSecond.Get(vClip.length);

		if(onShowObtainListCallback != null) {
			onShowObtainListCallback(obtainList);
		}

		// Spinning is re-enabled only after the item callback has run.
		CanStart = true;
	}

	/// <summary>
	/// The blocker is raised for the request. In this method it is lowered again only on failure,
	/// together with the error display.
	/// </summary>
	void OnGetAccuReward(int pIndex) {
        package.SetBlocker(true);
		package.netStore.REQ_ROULETTE_ACCU_REWARD(rouletteId, pIndex, (pErrorCode, pObtain) =>
		{
			if (pErrorCode == NetManager.ErrorCode.eSucceed)
			{
				obtainObj.Clear();
				// The old list is emptied before the reference is replaced with the received list.
				obtainObj = pObtain;
				if (onShowObtainListCallback != null)
				{
					onShowObtainListCallback(obtainObj);
				}

				parentScript.SetAccuReward(rouletteId, pIndex);
			}
			else
			{
				package.OnShowErrorCode(pErrorCode);
				package.SetBlocker(false);
			}
		});
	}
}
