/*
 * Builds, filters and sorts the member list behind a scrolling grid, and binds each row of the
 * grid to one entry of that list. SetCondition joins friend records to weekly records by user
 * sequence and drops rows the grid mode excludes. It then sets gridMaxAmount and forces a re-sort,
 * and Sort calls Init to rebuild the rows. OnUpdateItemControll reads nowShowList by item index,
 * so the list and gridMaxAmount must stay in step; RemoveUserFromGrid keeps them in step after a
 * removal. Row clicks are forwarded to the select and detail listeners when those are set.
 */
using System.Collections.Generic;
using UnityEngine;

public class ExtendScrollFamUser : ScrollLimitedController
{
	/// <summary>
	/// Pairs a friend record with its weekly record. After UpdateShowList, weekInfo is never null,
	/// because a blank record fills in when no weekly entry matches.
	/// </summary>
	public class FamUserInfo
	{
		public long userSeq;
		public GameLib.NetData.Friend userInfo;
		public GameLib.NetData.FamWeekUserInfo weekInfo;
	}

	public enum GridType
	{
		Normal,
		Exile,
		ChangeMaster,
		ChangeManagers,
		Pending,
		Attend,
		Popup,
		WeekInfo
	}

	private MainUIFam.OnSelectUserCallback onSelectUserCallback = null;

	private MainUIFam.OnUserDetailCalback onUserDetailCallback = null;

	private GridType nowGridType = GridType.Normal;

	/// <summary>
	/// Keeps the last chosen sort. SetCondition re-applies it with pEnforce set, so the chosen
	/// order survives a change of condition.
	/// </summary>
	private ElementFamInfo.SortType nowSortType;

	private List<FamUserInfo> nowShowList = new List<FamUserInfo>();

	/// <summary>
	/// Stored by SetCondition and passed to every row's nickname gradation as its view range.
	/// </summary>
	private float ViewMinPosY;

	private float ViewMaxPosY;

	public void SetSelectListener(MainUIFam.OnSelectUserCallback pCallback)
	{
		onSelectUserCallback = pCallback;
	}

	public void SetDetailListener(MainUIFam.OnUserDetailCalback pCallback)
	{
		onUserDetailCallback = pCallback;
	}

	/// <summary>
	/// Exile keeps only members whose auth is greater than the local user's: with a local auth of
	/// 2, members with auth 3 or higher stay. ChangeMaster keeps only auth 1. Every other grid type
	/// keeps the full list.
	/// </summary>
	public void SetCondition(GridType pGridType, List<GameLib.NetData.Friend> pFriendList, List<GameLib.NetData.FamWeekUserInfo> pWeekInfoList, float pMax, float pMin)
	{
		nowGridType = pGridType;
		UpdateShowList(pFriendList, pWeekInfoList);
		switch (nowGridType)
		{
		case GridType.Exile:
		{
			int auth = GameLib.NetManager.user.auth;
			// Iterates backwards so that RemoveAt does not shift the next unchecked entry into an
			// index that has already been visited.
			for (int i = nowShowList.Count - 1; i >= 0; i--)
			{
				FamUserInfo famUserInfo = nowShowList[i];
				if (famUserInfo.userInfo.auth <= auth)
				{
					nowShowList.RemoveAt(i);
				}
			}
			break;
		}
		case GridType.ChangeMaster:
		{
			int masterAuth = 1;
			for (int i = nowShowList.Count - 1; i >= 0; i--)
			{
				FamUserInfo famUserInfo = nowShowList[i];
				if (famUserInfo.userInfo.auth != masterAuth)
				{
					nowShowList.RemoveAt(i);
				}
			}
			break;
		}
		}
		// The count must be set before Sort, because Sort ends in Init. Passing true makes the
		// sort run even when the sort type has not changed.
		gridMaxAmount = nowShowList.Count;
		Sort(nowSortType, true);
		ViewMinPosY = pMin;
		ViewMaxPosY = pMax;
	}

	/// <summary>
	/// For each friend, the first weekly entry with an equal user_seq wins and later duplicates are
	/// ignored. The search is a linear scan per friend.
	/// </summary>
	private void UpdateShowList(List<GameLib.NetData.Friend> pFriendList, List<GameLib.NetData.FamWeekUserInfo> pWeekInfoList)
	{
		nowShowList.Clear();
		for (int i = 0; i < pFriendList.Count; i++)
		{
			long user_seq = pFriendList[i].user_seq;
			GameLib.NetData.FamWeekUserInfo famWeekUserInfo = null;
			for (int j = 0; j < pWeekInfoList.Count; j++)
			{
				if (pWeekInfoList[j].user_seq.Equals(user_seq))
				{
					famWeekUserInfo = pWeekInfoList[j];
					break;
				}
			}
			nowShowList.Add(new FamUserInfo
			{
				userSeq = user_seq,
				userInfo = pFriendList[i],
				weekInfo = ((famWeekUserInfo != null) ? famWeekUserInfo : new GameLib.NetData.FamWeekUserInfo())
			});
		}
	}

	/// <summary>
	/// Removes every entry with that sequence. The remaining order is kept, so the grid is rebuilt
	/// without sorting again.
	/// </summary>
	public void RemoveUserFromGrid(long userSeq)
	{
		nowShowList.RemoveAll((FamUserInfo x) => x.userSeq == userSeq);
		gridMaxAmount = nowShowList.Count;
		Init();
	}

	protected override void OnUpdateItemControll(int itemIdx, GameObject obj)
	{
		// Copies the grid's layer onto the row and every child transform.
		int layer = base.gameObject.layer;
		ItemFamUser item = obj.GetComponent<ItemFamUser>();
		item.gameObject.layer = layer;
		Extension.TransformChildEvent(item.transform, delegate(Transform child)
		{
			child.gameObject.layer = layer;
		});
		item.OnUpdate(nowGridType, nowShowList[itemIdx]);
		// Listeners are set again on each update of a reused row. The null checks run at click
		// time, so callbacks registered later still fire.
		item.SetSelectUserListener(delegate(bool pOn, GameLib.NetData.Friend pUser, int pAuth)
		{
			if (onSelectUserCallback != null)
			{
				onSelectUserCallback(pOn, pUser, pAuth);
			}
		});
		item.SetUserDetailListener(delegate(GameLib.NetData.Friend pUser)
		{
			if (onUserDetailCallback != null)
			{
				onUserDetailCallback(pUser);
			}
		});
		// Note the order of arguments: the maximum comes first, then the minimum.
		item.gradationNickName.SetViewPos(ViewMaxPosY, ViewMinPosY);
	}

	public void Sort(ElementFamInfo.SortType pSortType, bool pEnforce = false)
	{
		// Skips both the work and the Init when the same sort is requested again without pEnforce.
		if (!pEnforce && nowSortType == pSortType)
		{
			return;
		}
		nowSortType = pSortType;
		switch (nowSortType)
		{
		case ElementFamInfo.SortType.Grade:
			SortByGrade();
			break;
		case ElementFamInfo.SortType.Name:
			SortByName();
			break;
		case ElementFamInfo.SortType.TodayInfo:
			SortByTodayInfo();
			break;
		case ElementFamInfo.SortType.Login:
			SortByLogin();
			break;
		}
		Init();
	}

	private void SortByGrade()
	{
		// Sorts by grade, highest first, because y is compared to x. Equal grades are ordered by
		// nickname, ascending.
		nowShowList.Sort(delegate(FamUserInfo x, FamUserInfo y)
		{
			int yGrade = y.userInfo.grade;
			int result = yGrade.CompareTo(x.userInfo.grade);
			if (result == 0)
			{
				string nickname = x.userInfo.nickname;
				string nickname2 = y.userInfo.nickname;
				result = nickname.CompareTo(nickname2);
			}
			return result;
		});
	}

	private void SortByName()
	{
		nowShowList.Sort(delegate(FamUserInfo x, FamUserInfo y)
		{
			string nickname = x.userInfo.nickname;
			string nickname2 = y.userInfo.nickname;
			return nickname.CompareTo(nickname2);
		});
	}

	private void SortByTodayInfo()
	{
		// Sorts by contribute, highest first. In WeekInfo mode it sorts by the weekly supply_cnt
		// instead. There is no tie-break, and List.Sort is not stable, so rows with equal values
		// may change places.
		nowShowList.Sort(delegate(FamUserInfo x, FamUserInfo y)
		{
			int xValue = 0;
			int yValue = 0;
			switch (nowGridType)
			{
			default:
				xValue = x.userInfo.contribute;
				yValue = y.userInfo.contribute;
				break;
			case GridType.WeekInfo:
				xValue = x.weekInfo.supply_cnt;
				yValue = y.weekInfo.supply_cnt;
				break;
			}
			return yValue.CompareTo(xValue);
		});
	}

	private void SortByLogin()
	{
		// Sorts by last_con, ascending, with equal values ordered by nickname.
		nowShowList.Sort(delegate(FamUserInfo x, FamUserInfo y)
		{
			int last_con = x.userInfo.last_con;
			int yLastCon = y.userInfo.last_con;
			int result = last_con.CompareTo(yLastCon);
			if (result == 0)
			{
				string nickname = x.userInfo.nickname;
				string nickname2 = y.userInfo.nickname;
				result = nickname.CompareTo(nickname2);
			}
			return result;
		});
	}
}
