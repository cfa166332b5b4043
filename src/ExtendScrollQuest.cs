/*
 * Shows the quest screen's achievement list as a limited scroller over one of two data sets, timed
 * (period) achievements or permanent ones. Server data first arrives through OnReciveDatas, then
 * SetCondition filters it to one tab, sorts it, refreshes the tab notice markers and hands the row
 * count to the scroller. Each visible row is filled from the filtered list matching showPage. A
 * reward claim sends a network request, shows the reward popup on success, and after the popup
 * closes stores the returned list and calls SetCondition again with the last tab.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using GameLib;
using static GameLib.NetData;
using static GameLib.UIHelper;

public class ExtendScrollQuest : ScrollLimitedController
{

	#region Member Vars
	public Main				mainScript;
	public GameObject[]		notyTabs;
	
	//쿼리에 의한 조건 리스트
	private List<AchievePeriod>		periodList		= null;		//기간 업적 : 주간, 일일
	private List<AchievePeriod>		nowPeriodList		= new List<AchievePeriod>();
	private List<AchievePermanent>	permanentList	= null;		//영구 업적
	private List<AchievePermanent>	nowPermanenetList	= new List<AchievePermanent>();
	
	public enum Page : int
	{
		Period,
		Permanent
	}
	/// <summary>
	/// Tells OnUpdateItemControll which filtered list and which reward request to use; only
	/// SetCondition sets it.
	/// </summary>
	private Page					showPage;
	
	private PeriodQuestCondition	setPeriodCondition;
	private PermanentQuestCondition	setPermanentCondition;
	#endregion
	
#region 공용 함수 블럭 : 업적 데이터 메니져
	public void OnReciveDatas(List<AchievePeriod> pDatas)
	{
		// A null payload becomes an empty list, so the filters and notice checks below can walk
		// it.
		periodList	= pDatas != null ? pDatas : new List<AchievePeriod>();
	}

	public void OnReciveDatas(List<AchievePermanent> pDatas)
	{
		permanentList = pDatas != null ? pDatas : new List<AchievePermanent>();
	}
	
	public void SetCondition(PeriodQuestCondition pCondition)
	{
		// Showing a period tab empties the permanent data, so the permanent tab has no rows until
		// new permanent data is received.
		nowPermanenetList.Clear();
		permanentList?.Clear();
		
		setPeriodCondition	= pCondition;
		showPage			= Page.Period;
		
		// Period rows match when their dur equals the enum name, for example "d" for condition d.
		string _switch_str	= pCondition.ToString();
		nowPeriodList.Clear();
		if(periodList != null)
		{
			for(int v= 0; v < periodList.Count; v++)
			{
				AchievePeriod _quest = periodList[v];
				
				if(_quest.dur.Equals(_switch_str))
				{
					nowPeriodList.Add(_quest);
				}
			}
		}
		// Sorts unclaimed rows first, because "n" orders before "y" in complete, and within the
		// same complete value puts success "y" before "n". Example: a row that is claimable (n, y)
		// comes before an unfinished one (n, n), and both come before a claimed one (y, y).
		nowPeriodList.Sort(delegate(AchievePeriod x, AchievePeriod y)
		{
			int _compare	= x.complete.CompareTo(y.complete);
			if(_compare == 0)
			{
				_compare = y.success.CompareTo(x.success);
			}
		    return _compare;
		});
		UpdatePeriodNotify();
		
		// The scroller's item count must be set from the filtered list before Init is called.
		gridMaxAmount	= nowPeriodList.Count;
		Init(true, null);
	}
	
	public void SetCondition(PermanentQuestCondition pCondition)
	{
		nowPeriodList.Clear();
		periodList?.Clear();
		
		setPermanentCondition	= pCondition;
		showPage				= Page.Permanent;
		
		// Permanent rows match by the first letter of the condition name, lowercased, as an id
		// prefix: battle gives "b", so an id such as "b03" is included.
		string _switch_str	= pCondition.ToString().Substring(0, 1).ToLower();
		
		nowPermanenetList	= new List<AchievePermanent>();
		if(permanentList != null)
		{
			for(int v= 0; v < permanentList.Count; v++)
			{
				AchievePermanent _quest = permanentList[v];
				
				if(_quest.achiev_id.StartsWith(_switch_str))
				{
					nowPermanenetList.Add(_quest);
				}
			}
		}
		nowPermanenetList.Sort(delegate(AchievePermanent x, AchievePermanent y)
		{
			int _compare	= x.complete.CompareTo(y.complete);
			if(_compare == 0)
			{
				_compare	= y.success.CompareTo(x.success);
			}
		    return _compare;
		});
		UpdatePermanentNotify();
		
		gridMaxAmount		= nowPermanenetList.Count;
		Init(true, null);
	}
#endregion
	
#region 공용 함수 블럭 : 스크롤러 구현부
	protected override void OnUpdateItemControll(int itemIdx, GameObject obj)
	{
		ItemAchieve _item	= obj.GetComponentInChildren<ItemAchieve>();
		_item.Index			= itemIdx;
		if(showPage == Page.Period)
		{
			_item.OnUpdate(nowPeriodList[itemIdx]);
			// The reward listener matches the page, so a claim goes to the period or the permanent
			// request.
			_item.SetListenner(OnRequestPeriodReward);
		}
		else
		{
			_item.OnUpdate(nowPermanenetList[itemIdx]);
			_item.SetListenner(OnRequestPermanentReward);
		}
	}
	
	private void OnRequestPeriodReward(int pItemIdx, string pId, string pDur, List<SelectSbox> pSboxList)
	{
	  // The loader is shown before the request and hidden at the start of the callback, whatever
	  // the result code.
	  UISceneController.Instance.TCPLoader(true);
		NetManager.AchievePeriodReward(pId, pDur, pSboxList
				, delegate(NetManager.ErrorCode pResult, List<ObtainObj> pReward, List<AchievePeriod> pUpdates)
				{
					UISceneController.Instance.TCPLoader(false);
					OnResult(pResult, pReward, delegate()
					{
						OnReciveDatas(pUpdates);
						SetCondition(setPeriodCondition);
					});
				});
	}
	
	private void OnRequestPermanentReward(int pItemIdx, string pId, int pLev, List<SelectSbox> pSboxList)
	{
	  UISceneController.Instance.TCPLoader(true);
		NetManager.AchievePermenetReward(pId, pLev, pSboxList
				, delegate (NetManager.ErrorCode pResult, List<ObtainObj> pReward, List<AchievePermanent> pUpdates)
				{
					UISceneController.Instance.TCPLoader(false);
					OnResult(pResult, pReward, delegate()
					{
						OnReciveDatas(pUpdates);
						SetCondition(setPermanentCondition);
						// After a claim on id "gr01" at level 9, 29 or 59, the review popup is
						// opened once the list has been reloaded.
						if(pId.Equals("gr01")) {
							if (pLev.Equals(9) || pLev.Equals(29) || pLev.Equals(59)) {
								SingletonWithMono<NPluginController>.Instance.OpenReviewPopup();
							}
						}
					});
				});
	}
#endregion
	
#region Event Lister
	/// <summary>
	/// On success, refreshes the profile and shows the rewards, then runs the callback when the
	/// popup completes. On any other code, shows an alert with the system text for the code's name
	/// and runs no callback, so the list is not reloaded.
	/// </summary>
	private void OnResult(NetManager.ErrorCode pResult, List<ObtainObj> pReward, Action pClosePopCallback)
	{
		if(pResult == NetManager.ErrorCode.STATUS_OK)
		{
			CustomEventManager.DispatchEvent(CustomEvt.REFRESH_PROFILE);
			PopGetItem _util		= SingletonWithMono<PopupManager>.Instance.OpenPopup<PopGetItem>();
			
			_util.SetItem(pReward);
			_util.SetCompleteListener(delegate()
			{
				pClosePopCallback();
			});
		}
		else
		{
			UISceneController.Instance.AlertBox(new AlertBox.AlertParam(AlertBox.AlertType.SELECTABLE, new Vector2(700,500), GameLib.NetTable.GetSystemTxt(pResult.ToString()), 32));
		}
	}
#endregion

#region Check Hide & Show Notify
	private void UpdatePeriodNotify()
	{
		//일간, 주간, 한시적 탭을 구성한다.
		bool[] _isExist	= new bool[] {
			IsExistPeriod(PeriodQuestCondition.d.ToString()),
			IsExistPeriod(PeriodQuestCondition.w.ToString()),
			IsExistPeriod(PeriodQuestCondition.m.ToString()) } ;
		
		for(int v= 0; v < notyTabs.Length; v++)
		{
			notyTabs[v].SetActive(_isExist[v]);
		}
	}
	
	private bool IsExistPeriod(string pDur)
	{
		//1. 기간에 맞도록 리스트를 조회한다.
		//2. 완료 가능한 업적이 있다면... true를 반환한다.
		int _exist	= -1;
		
		// A period tab gets a marker if any of its rows is claimable: complete "n" and success
		// "y".
		for(int v= 0; v < periodList.Count; v++)
		{
			if(	periodList[v].dur.Equals(pDur) && 
				(periodList[v].complete.Equals("n") && periodList[v].success.Equals("y")))
			{
				_exist	= v;
				break;
			}
		}
		return (_exist > -1);
	}
	
	private void UpdatePermanentNotify()
	{
		//영구 업적 탭을 구성한다.
		bool[] _isExist	= new bool[] {
			IsExistPermanent(PermanentQuestCondition.story.ToString().Substring(0, 1).ToLower()),
			IsExistPermanent(PermanentQuestCondition.battle.ToString().Substring(0, 1).ToLower()),
			IsExistPermanent(PermanentQuestCondition.grow.ToString().Substring(0, 1).ToLower()),
			IsExistPermanent(PermanentQuestCondition.friend.ToString().Substring(0, 1).ToLower()) } ;
		
		for(int v= 0; v < notyTabs.Length; v++)
		{
			notyTabs[v].SetActive(_isExist[v]);
		}
	}

	private bool IsExistPermanent(string pStartStr)
	{
		//1. 접두어에 맞도록 리스트를 조회한다.
		//2. 완료 가능한 업적이 있다면... true를 반환한다.
		int _exist	= -1;
		
		for(int v= 0; v < permanentList.Count; v++)
		{
			if(	permanentList[v].achiev_id.StartsWith(pStartStr) && 
				(permanentList[v].complete.Equals("n") && permanentList[v].success.Equals("y")))
			{
				_exist	= v;
				break;
			}
		}
		
		return (_exist > -1);
	}
#endregion
}
