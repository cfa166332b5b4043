/*
 * Shows the couple's stored items for the chosen tab, fetched from the server one page at a time.
 * OnEnter wires the tab buttons and loads the item store table. SetBaseInfo then picks a tab, and
 * each tab change requests page 1. Each received page is ordered by the store table and handed to
 * the scroll grid. When the grid scrolls past either edge it calls OnRequest, which loads the
 * neighbouring page after a short loader. nowPage, bLastPage and bShowFirstItem carry paging state
 * between requests and their callbacks.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using GameLib;
using static GameLib.NetData;
using static GameLib.UIHelper;

public class CoupleSubPageMaterial : UIBaseState
{
	public enum Tab
	{
		ALL,
		RING_DECO,
		MATERIAL_STICK
	}

	/// <summary>
	/// Indexed by (int)nowTab, so entries must stay in the same order as Tab, one per tab.
	/// </summary>
	public readonly string[] strStorageType = { "a", CouponType.DECO.ToString(), "STICKY" };

	public Button[] btnTabs;
	public Image[] imgTabs;
	public GameObject[] objHighLight;
    Tab					nowTab					= Tab.ALL;
	public ExtendScrollCoupleMaterial grid;
	/// <summary>
	/// Stays 0 until a page has been applied, and OnRequest ignores scrolling while it is 0.
	/// </summary>
	int					nowPage;
	bool				bShowFirstItem;
	bool				bLastPage;
	List<CoupleItemStoreParam> tableItemList;

	public override void OnEnter()
    {
		gameObject.SetActive(true);
		SetInteraction();
		tableItemList = NetTable.GetCoupleItemStoreParamList();
	}

	/// <summary>
	/// A fresh sub-page resets to the first tab; otherwise the current tab is reloaded, with the
	/// force flag bypassing the same-tab check.
	/// </summary>
	public void SetBaseInfo(bool pIsSubpageInit) {
		UpdateTab(pIsSubpageInit ? 0 : (int)nowTab, true);
	}

	void SetInteraction()
    {
		for (int i = 0; i < btnTabs.Length; i++)
        {
			btnTabs[i].onClick.RemoveAllListeners();
			// Copied per iteration so each listener keeps its own tab index.
			int idx = i;
			btnTabs[i].onClick.AddListener(delegate { UpdateTab(idx); });
		}
	}

	void UpdateTab(int pTabIdx, bool bForce = false)
    {
		if (nowTab == (Tab)pTabIdx && !bForce)
			return;
		nowTab = (Tab)pTabIdx;
		UpdateCategoryImage();
		ReqRankList(1);
		bShowFirstItem = true;
		bLastPage = false;
	}

	void UpdateGrid(bool pEmpty, List<CoupleStorageData> pStorageList)
    {
		// Items missing from the store table get index -1 and sort first; e.g. table [A,B] and
		// list [B,X,A] give X, A, B.
		pStorageList.Sort((x, y) => {
			int idxX = -1, idxY = -1;
			for (int i = 0; i < tableItemList.Count; i++) {
				if (x.item_id.Equals(tableItemList[i].couple_item_id)) idxX = i;
				if (y.item_id.Equals(tableItemList[i].couple_item_id)) idxY = i;
				if (idxX != -1 && idxY != -1) break;
			}
			return idxX.CompareTo(idxY);
		});
		grid.SetCondition(pStorageList, new ExtendScrollCoupleMaterial.OnSelectCallBack(OnSelectItem));
		// Starts at the top after a forward load, at the end after loading the previous page.
		grid.Init(bShowFirstItem ? 0 : pStorageList.Count, false, new ScrollRectFlip.OnRequestListCallBack(OnRequest));
	}

	void OnSelectItem(UIHelper.ObtainType type, CoupleStorageData storageData) {
		UIHelper.ShowItemPopup(type, storageData.item_id, storageData.amount);
	}

	void OnSelectItem(string pItemID, UIHelper.ObtainType pObtainType) {
		if (string.IsNullOrEmpty(pItemID)) return;
		Vector2 popupSize = Vector2.zero;
		string key = string.Empty;
		// Coupons use a fixed popup size and a guide text chosen by coupon type; other items take
		// key and size from ShopHelper.
		if (pObtainType == UIHelper.ObtainType.coupon) {
			popupSize = new Vector2(700f, 400f);
			var couponType = UIHelper.GetCouponType(pItemID);
			if (couponType != null) {
				if (couponType == UIHelper.CouponType.DECO) key = "coupon_guide1";
				else key = "coupon_guide2";
			}
		} else key = ShopHelper.GetItemNoticeKey(pItemID, out popupSize);
		UISceneController.Instance.AlertBox(new AlertBox.AlertParam(AlertBox.AlertType.CONFIRM,
			popupSize, NetTable.GetUITxt(key),
			32,
			"message_btn_confirm",
			"message_btn_cancel",
			string.Empty, string.Empty));
	}

	void OnRequest(bool bNextPage)
    {
		if (nowPage == 0)
			return;
		if (!bNextPage)
        {
			// On page 1 a backward request is ignored.
			if (nowPage > 1)
            {
				bShowFirstItem = false;
				StartCoroutine(WaitForRequest(nowPage - 1));
				return;
			}
        }
		else if (!bLastPage)
        {
			bShowFirstItem = true;
			StartCoroutine(WaitForRequest(nowPage + 1));
        }
	}

	IEnumerator WaitForRequest(int page)
    {
		UISceneController.Instance.CompueteLoader(true, false);
		// The loader stays up for half a second before the request is sent.
		yield return WaitSecond.Get(0.5f);
		UISceneController.Instance.CompueteLoader(false, false);
		ReqRankList(page);
	}

	void ReqRankList(int reqPage)
    {
		UISceneController.Instance.TCPLoader(true);
		NetManager.ReqCoupleStorageList(strStorageType[(int)nowTab], reqPage, (errCode, pList) => {
			UISceneController.Instance.TCPLoader(false);
			if (errCode == NetManager.ErrorCode.SUCCESS) {
				// An empty page only marks the end: on page 3, an empty page 4 leaves nowPage at 3
				// and the grid unchanged. An empty first page still updates the grid.
				bLastPage = pList.Count == 0;
				bool pIsEmpty = reqPage <= 1 && pList.Count == 0;
				if (!bLastPage || pIsEmpty) {
					nowPage = reqPage;
					UpdateGrid(pIsEmpty, pList);
				}
			} else UISceneController.Instance.AlertBox(new AlertBox.AlertParam(AlertBox.AlertType.CONFIRM,
				new Vector2(700f, 400f), NetTable.GetSystemTxt(errCode.ToString()),
				32,
				"message_btn_confirm",
				"message_btn_cancel",
				string.Empty, string.Empty),
			   backType => {
				   switch (backType) {
					   case AlertBox.UserSelect.YES:
					   // Confirming this error asks the couple info to refresh as no longer a
					   // couple.
					   if (errCode == NetManager.ErrorCode.ERROR_COUPLE_NOT_2) {
						   CustomEventManager.DispatchEvent(CustomEvt.REFRESH_COUPLE_INFO, new object[] { MainUICouple.Category.NOT });
					   }
					   break;
				   }
			   });
		});
	}

	void ShowErrCode(NetManager.ErrorCode code) {
		UISceneController.Instance.AlertBox(new AlertBox.AlertParam(AlertBox.AlertType.CONFIRM,
			new Vector2(700f, 400f), NetTable.GetSystemTxt(code.ToString()),
			32,
			"message_btn_confirm",
			"message_btn_cancel",
			string.Empty, string.Empty));
	}

	void UpdateCategoryImage()
    {
		int idx = (int)nowTab;
		// btnTabs and objHighLight need at least as many entries as imgTabs.
		for (int i = 0; i < imgTabs.Length; i++)
        {
			Image thisBut = btnTabs[i].GetComponent<Image>();
			bool isSame = idx == i;
			thisBut.sprite = SprRefer.Instance.GetButtonBg(isSame ? 0 : SprRefer.BUTTON_BG.GRAY);
			objHighLight[i].SetActive(isSame);
		}
	}

	public override void OnLeave()
    {
		gameObject.SetActive(false);
	}
}
