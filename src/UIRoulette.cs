/*
 * Base roulette panel: Init, StartButton, StartAction and SetReward do nothing here, so a subclass
 * supplies all roulette behaviour. On enable it turns on every object in activeObject. Subclasses
 * share the package, roulette id, obtain list and the two obtain callbacks held in the protected
 * fields.
 */
using UnityEngine;
using GameLib;
using System;
using System.Collections.Generic;
using static GameLib.NetData;

public class UIRoulette : MonoBehaviour
{
	protected UIPackage.OnShowObtainListCallback onShowObtainListCallback = null;
	protected UIPackage.OnShowObtainInfoCallback onShowObtainInfoCallback = null;

	public GameObject[] activeObject;
	public GameObject panelPop = null;

	public GameObject objAccu01 = null;
	public GameObject objAccu02 = null;
	public RectTransform accumulateRewardPos = null;


	protected UIPackage package;
	protected string rouletteId = "";
	protected List<ObtainObj> obtainList = null;

	/// <summary>
	/// Starts true. While it holds, a spin may begin; subclasses clear it during a spin and set it
	/// again afterwards.
	/// </summary>
	private bool canStart = true;
	public bool CanStart
	{
		get { return canStart; }
		set { canStart = value; }
	}
	
	void OnEnable()
	{
		// Every entry is dereferenced, so a null array or a null element throws here.
		for (int i = 0; i < activeObject.Length; i++)
		{
			activeObject[i].SetActive(true);
		}
	}

	public virtual void Init(UIPackage pPackage, string pRouletteId, List<EventRouletteInfo.Product> pList, List<EventRouletteInfo.AccuReward> pRewardList, System.DateTime pTargetTime, int pCurNum, int pNeedTicket, int pRouletteType, UIPackage.OnShowObtainListCallback pShowObtainListCallback, UIPackage.OnShowObtainInfoCallback pShowObtainInfoCallback)
	{

	}

	public virtual void StartButton(int pResult, List<ObtainObj> pObtainList)
	{

	}

	protected virtual void StartAction()
	{

	}

	public virtual void SetReward(List<EventRouletteInfo.AccuReward> pRewardList, int pCurNum)
	{

	}
}
