/*
 * Shows a family's donation ranking one page at a time in a scroll grid, and opens a member's
 * detail popup when a row asks for it. InitData fills the first page. When the grid reports a
 * scroll past either end, OnNextPage waits half a second through WaitForRequest, and then
 * ReqRankList fetches the neighbouring page. curPage, bLastPage and bShowFirstItem carry the
 * paging state between these calls.
 */
using GameLib;
using static GameLib.NetData;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PopFamDonateRank : UIBasePopup
{
	public delegate void OnUserDetailCalback(long pSeq);

	public Button btnConfirm;

	public ExtendScrollFamDonateRank grid;

	/// <summary>
	/// Page now shown in the grid; while it is zero, OnNextPage ignores every scroll request.
	/// </summary>
	private int curPage;

	/// <summary>
	/// True after paging forward and false after paging back; UpdateGrid uses it to choose the
	/// start argument for grid.Init.
	/// </summary>
	private bool bShowFirstItem;

	private bool bLastPage;

	public override void OnEnter()
	{
		btnConfirm.onClick.RemoveAllListeners();
		btnConfirm.onClick.AddListener(SingletonWithMono<PopupManager>.Instance.ClosePopup);
	}

	public void InitData(FamDonateRanker pRankInfo)
	{
		UpdateGrid(pRankInfo.page, pRankInfo.list);
	}

	private void ReqRankList(int pReqPage)
	{
		UISceneController.Instance.TCPLoader(true);
		NetManager.ReqInQueryFamDonateRank(pReqPage, delegate(NetManager.ErrorCode pErrCode, FamDonateRanker pResult)
		{
			UISceneController.Instance.TCPLoader(false);
			if (pErrCode == NetManager.ErrorCode.SUCCESS)
			{
				if (pResult != null && pResult.list != null)
				{
					// An empty page means the one before it was the last, so the grid keeps its
					// rows and later forward scrolls send no request.
					bLastPage = (pResult.list.Count == 0);
					if (bLastPage)
					{
						return;
					}
					curPage = pResult.page;
					UpdateGrid(pReqPage, pResult.list);
				}
			}
			else
			{
				ShowErrorCode(pErrCode);
				if (pErrCode == NetManager.ErrorCode.ERROR_FAM_NOT_JOIN)
				{
					CustomEventManager.DispatchEvent(CustomEvt.REFRESH_FAM_INFO);
				}
			}
		});
	}

	private void UpdateGrid(int pCurPage, List<FamDonateRanker.RankInfo> pRankingList)
	{
		curPage = pCurPage;
		grid.SetDetailListener(OnDetail);
		grid.SetCondition(pRankingList);
		// A 20-row page reached by paging back passes 20, and one reached by paging forward passes
		// 0; OnNextPage is handed to the grid as its end-of-scroll callback.
		grid.Init((!bShowFirstItem) ? pRankingList.Count : 0, false, OnNextPage);
	}

	private void OnNextPage(bool pNext)
	{
		if (curPage == 0)
		{
			return;
		}
		if (pNext)
		{
			if (!bLastPage)
			{
				bShowFirstItem = true;
				// The coroutine is started by its name as a string, so renaming WaitForRequest
				// stops paging without a compile error.
				StartCoroutine("WaitForRequest", curPage + 1);
			}
		}
		else if (curPage > 1)
		{
			bShowFirstItem = false;
			StartCoroutine("WaitForRequest", curPage - 1);
		}
	}

	protected void OnDetail(long pSeq)
	{
		List<long> list = null;
		list = new List<long>();
		list.Add(pSeq);
		UISceneController.Instance.TCPLoader(true);
		NetManager.FriendsInqueryInformation(list, delegate(NetManager.ErrorCode result, List<Friend> data)
		{
			UISceneController.Instance.TCPLoader(false);
			if (result == NetManager.ErrorCode.SUCCESS)
			{
				if (data.Count > 0)
				{
					User pData = data[0];
					PopPeerDetail popPeerDetail = SingletonWithMono<PopupManager>.Instance.OpenPopup<PopPeerDetail>();
					popPeerDetail.Ready(pData);
				}
			}
			else
			{
				ShowErrorCode(result);
			}
		});
	}

	private IEnumerator WaitForRequest(int pReqPage)
	{
		UISceneController.Instance.CompueteLoader(true);
		// The request goes out only after this half-second wait, while the compute loader is
		// shown.
		yield return WaitSecond.Get(0.5f);
		UISceneController.Instance.CompueteLoader(false);
		ReqRankList(pReqPage);
	}

	private void ShowErrorCode(NetManager.ErrorCode errCode)
	{
		UISceneController.Instance.AlertBox(new AlertBox.AlertParam(AlertBox.AlertType.CONFIRM, new Vector2(700f, 400f), NetTable.GetSystemTxt(errCode.ToString())));
	}
}
