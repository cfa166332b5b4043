/*
 * Drives a slot-style roulette and its accumulated-reward track. Init binds the child slots to
 * products and the reward items to reward thresholds, writes the remaining-time text, and sizes
 * the progress slider. StartButton stores the server result and starts a timed coroutine. The
 * coroutine spins the slots and highlights the slot whose id matches that result, then hands the
 * obtain list to the callback. CanStart is shared between StartAction and the coroutine so only
 * one spin runs at a time. Claiming a reward goes through OnGetAccuReward and reports back to
 * parentScript.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using GameLib;
using static GameLib.NetData;
using UnityEngine.UI;
using System.Linq;

public class UIRouletteRect : UIRoulette
{
	public RectTransform itemParent = null;
	public RectTransform rewardParent = null;
	public UIAccumulateReward accumulateReward = null;
	public Text needTicket = null;

	[HideInInspector]
	public float curNum = 0;
	[HideInInspector]
	public float maxNum = 0;
	[HideInInspector]
	public float oneCount = 0;

	public int maxCount = 0;

	private List<itemRoulette> rouletteList = new List<itemRoulette>();
	private List<AccumulateRewardItem> rewardList = new List<AccumulateRewardItem>();
	private int result = 0;
	private List<ObtainObj> obtainObj = new List<ObtainObj>();
	public UIEventRoulette parentScript = null;

	public override void Init( UIPackage pPackage, string pRouletteId, List<EventRouletteInfo.Product> pList, List<EventRouletteInfo.AccuReward> pRewardList, DateTime pTargetTime, int pCurNum, int pNeedTicket, int pRouletteType, UIPackage.OnShowObtainListCallback pShowObtainListCallback, UIPackage.OnShowObtainInfoCallback pShowObtainInfoCallback)
	{
		onShowObtainListCallback = pShowObtainListCallback;
		onShowObtainInfoCallback = pShowObtainInfoCallback;
		package = pPackage;
		rouletteId = pRouletteId;

		needTicket.text = string.Format(NetTable.GetUITxt("roulette_num"), pNeedTicket);

		rouletteList.Clear();
		rewardList.Clear();
		// Each slot starts 0.2 s after the previous one, so children 0, 1 and 2 start at 0, 0.2
		// and 0.4. The delay also advances for slots that end up hidden, because InitBlank runs
		// before the count check.
		float pDelay = 0.0f;
		for (int i = 0; i < itemParent.childCount; i++)
		{
			itemRoulette item = itemParent.GetChild(i).GetComponent<itemRoulette>();
			if (item == null)
				continue;
			
			item.InitBlank(pDelay, UnityEngine.Random.Range(0.3f, 1f));
			pDelay += 0.2f;

			// Children beyond the product count are hidden and left out of rouletteList, so spins
			// and result matching touch only filled slots.
			if (i < pList.Count)
			{
				item.gameObject.SetActive(true);
				item.SetData(pList[i], pRouletteType, pShowObtainInfoCallback);
			}
			else
			{
				item.gameObject.SetActive(false);
				continue;
			}

			rouletteList.Add(item);
		}

		for (int i = 0; i < rewardParent.childCount; i++)
		{
			AccumulateRewardItem item = rewardParent.GetChild(i).GetComponent<AccumulateRewardItem>();
			if (item == null)
				continue;

			if (i < pRewardList.Count)
			{
				item.gameObject.SetActive(true);
				item.SetData(pCurNum, pRewardList[i], OnGetAccuReward, pShowObtainInfoCallback);
			}
			else
			{
				item.gameObject.SetActive(false);
			}
		}
			

		// The text uses the coarsest unit present. For example, 2 days 3 hours uses the day
		// format, 0 days 5 hours uses the hour format, and anything under an hour shows minutes
		// only.
		TimeSpan diff = pTargetTime.Subtract(NetManager.ServerTime);
		accumulateReward.gameObject.SetActive(true);

		if(diff.Days > 0 )
		{			
			accumulateReward.txtRemain.text =  string.Format(NetTable.GetUITxt("roulette_day1"), diff.Days, diff.Hours, diff.Minutes);
		}
		else if(diff.Hours > 0)
		{			
			accumulateReward.txtRemain.text =  string.Format(NetTable.GetUITxt("roulette_day2"), diff.Hours, diff.Minutes);
		}
		else
		{			
			accumulateReward.txtRemain.text =  string.Format(NetTable.GetUITxt("roulette_day3"), diff.Minutes);
		}
		accumulateReward.txtTicket.text = string.Format(NetTable.GetUITxt("roulette_num"), NetManager.monetary.to);

		maxCount = pRewardList.Count;
		objAccu01.SetActive(maxCount > 0);
		objAccu02.SetActive(maxCount > 0);
		if (maxCount > 0)
		{
			// One progress bar is shown for five or fewer rewards; the other two are shown for
			// more than five.
			accumulateReward.slProgress[0].gameObject.SetActive(pRewardList.Count <= 5);
			accumulateReward.slProgress[1].gameObject.SetActive(pRewardList.Count > 5);
			accumulateReward.slProgress[2].gameObject.SetActive(pRewardList.Count > 5);
			
			// Sorting ascending lets Last() return the highest threshold. With thresholds 10, 20
			// and 30, maxNum is 30 and oneCount is 10, so a count of 15 puts the slider at 1.5.
			pRewardList.Sort((x, y) => x.reward_num.CompareTo(y.reward_num));
			curNum = pCurNum;
			maxNum = pRewardList.Last().reward_num;
			oneCount = maxNum / pRewardList.Count;
			accumulateReward.SetSlider(pCurNum / oneCount, pRewardList.Count);
		}
		CanStart = true;
	}

	/// <summary>
	/// Resets the blank animations on the filled slots with the same staggered delays that Init
	/// uses.
	/// </summary>
	void InitItems()
	{
		float pDelay = 0.0f;
		for (int i = 0; i < rouletteList.Count; i++)
		{
			itemRoulette item = rouletteList[i];
			if(item == null)
				continue;

			item.InitBlank(pDelay, UnityEngine.Random.Range(0.3f, 1f));
			pDelay += 0.2f;
		}
	}

	private void OnEnable()
	{
		for (int i = 0; i < activeObject.Length; i++)
		{
			activeObject[i].SetActive(true);
		}
	}

	public override void StartButton(int pResult, List<ObtainObj> pObtainList)
	{
		result = pResult;
		obtainList = pObtainList;
		StartAction();
	}

	protected override void StartAction()
	{
		// Blocks a second spin until PlayRouletteAction sets CanStart again. Stopping the
		// coroutine by name first keeps only one copy of it running.
		if (!CanStart)
		{
			return;
		}
		CanStart = false;
		StopCoroutine("PlayRouletteAction");
		StartCoroutine("PlayRouletteAction");
	}

	/// <summary>
	/// Spins all slots for 4.5 s, then stops each one, highlighting only the slot whose id equals
	/// the stored result. After 1 s more it shows the obtain list and allows another spin.
	/// </summary>
	IEnumerator PlayRouletteAction()
	{
		SingletonWithMono<SoundManager>.Instance.PlaySfx(SoundManager.SfxName.eventroulette_effect_02);
		for (int i = 0; i < rouletteList.Count; i++)
		{
			rouletteList[i].StartBlank();
		}
		
		yield return WaitSecond.Get(4.5f);

		for (int i = 0; i < rouletteList.Count; i++)
		{
			rouletteList[i].StopBlank(rouletteList[i].id == result);
		}

		yield return WaitSecond.Get(1);

		if (onShowObtainListCallback != null)
		{
			onShowObtainListCallback(obtainList);
		}
		
		CanStart = true;		
	}

	/// <summary>
	/// Requests the accumulated reward at pIndex. The blocker is cleared only on failure, while the
	/// loader is hidden after either outcome.
	/// </summary>
	void OnGetAccuReward(int pIndex)
	{
		package.SetBlocker(true);
		UISceneController.Instance.TCPLoader(true);
		package.netStore.REQ_ROULETTE_ACCU_REWARD(rouletteId, pIndex, delegate(NetManager.ErrorCode pErrorCode, List<ObtainObj> pObtain)
		{
			if (pErrorCode == NetManager.ErrorCode.Success)
			{			
				obtainObj.Clear();
				obtainObj = pObtain;
				if (onShowObtainListCallback != null)
				{
					onShowObtainListCallback(obtainObj);
				}
				// Lets the parent record the claim for this roulette id and index.
				parentScript.SetAccuReward(rouletteId, pIndex);
			}
			else
			{
				package.OnShowErrorCode(pErrorCode);
				package.SetBlocker(false);
			}
			UISceneController.Instance.TCPLoader(false);
		});
	}

	public override void SetReward(List<EventRouletteInfo.AccuReward> pRewardList, int pCurNum)
	{
		// Relies on maxCount and maxNum set by Init, so it does nothing unless Init found rewards.
		if (maxCount <= 0)
			return;
		
		for (int i = 0; i < rewardParent.childCount; i++)
		{
			AccumulateRewardItem item = rewardParent.GetChild(i).GetComponent<AccumulateRewardItem>();
			if (item == null)
				continue;
			
			if (i < pRewardList.Count)
			{
				item.gameObject.SetActive(true);
				item.SetData(pCurNum, pRewardList[i], OnGetAccuReward, onShowObtainInfoCallback);
			}
			else
			{
				item.gameObject.SetActive(false);
			}
		}
		
		curNum = pCurNum;
		// This local shadows the field and is recomputed from maxNum and maxCount, so the slider
		// position is pCurNum measured in reward steps.
		float oneCount = maxNum / maxCount;
		accumulateReward.SetSlider(pCurNum / oneCount, maxCount);
	}
}
