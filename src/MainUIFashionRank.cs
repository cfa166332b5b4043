/*
 * Shows a fashion ranking screen with three tabs (Audition, Fashionista, ItTem), each filled from
 * a server request. A tab click goes through UpdateTab to the tab's request method, and the reply
 * callback calls UpdatePanel to leave the old element, enter the new one and record nowTab before
 * the tab view is given its data. The Tab value is used directly as an index into btnTabs and
 * elements, so the inspector arrays must follow the enum order. The loading indicator is raised
 * with TCPLoader(true) before each request and lowered on both the success and the error path of
 * its reply.
 */
using GameLib;
using static GameLib.NetData;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MainUIFashionRank : UIBaseState
{
	public delegate void OnDetailCallback(User pFriend);
	/// <summary>
	/// None (-1) means no panel is active, and every other value is also an array index.
	/// </summary>
	public enum Tab
	{
		None = -1,
		Audition,
		Fashionista,
		ItTem
	}

	public Sprite sprEnable;
	public Sprite sprDisbale;
	public Button[] btnTabs;
	public Button btnRewardInfo;
	public Button btnHelp;
	public GameObject[] panelFashionTab;
	public GameObject objOverlap;
	public BaseElementFashion[] elements;
	[Space]
	public ElementFashionAudition auditionTab;
	public ElementFashionFashionista fashionistaTab;
	public ElementFashionItTem itTemTab;
	/// <summary>
	/// Starting at None means the first UpdatePanel call has no element to leave.
	/// </summary>
	private MainUIFashionRank.Tab nowTab = MainUIFashionRank.Tab.None;
	/// <summary>
	/// The flags below are reset on every OnEnter, so the first open of reward info or ItTem in
	/// each visit asks the server and later opens reuse the earlier result.
	/// </summary>
	private bool bRewardInfoInit;
	private bool bItTemInit;
	public override void OnEnter()
	{
		base.gameObject.SetActive(true);
		this.objOverlap.SetActive(true);
		this.bRewardInfoInit = false;
		this.bItTemInit = false;
		this.SetInteraction();
		// The tutorial page is shown only while phase A7 is incomplete, but progress for A7 is set
		// on every entry.
		if (!GameConfiguration.Instance.IsTutoComplete(TutorialMgr.Phase.A7))
		{
			UISceneController.Instance.Tutorial.Show(UISceneController.Page.MAIN_PAGE_FASHIONISTA, false);
		}
		GameConfiguration.Instance.SetTutoProgress((int)TutorialMgr.Phase.A7, true);
	}
	public override void OnLeave()
	{
		// Passing None calls OnLeave on the active element without entering another and resets
		// nowTab, so the same tab is not skipped as "already open" on the next visit.
		this.UpdatePanel(MainUIFashionRank.Tab.None);
		this.objOverlap.SetActive(false);
		base.gameObject.SetActive(false);
	}
	private void SetInteraction()
	{
		for (int i = 0; i < this.btnTabs.Length; i++)
		{
			// The per-iteration copy gives each closure its own tab value, so button 0 opens
			// Audition, button 1 Fashionista and button 2 ItTem.
			MainUIFashionRank.Tab tab = (MainUIFashionRank.Tab)i;
			// Listeners are cleared first because OnEnter runs on every visit, and without this
			// each click would send one request per past visit.
			this.btnTabs[i].onClick.RemoveAllListeners();
			this.btnTabs[i].onClick.AddListener(delegate
			{
				this.UpdateTab(tab, false);
			});
		}
		this.btnRewardInfo.onClick.RemoveAllListeners();
		this.btnRewardInfo.onClick.AddListener(new UnityEngine.Events.UnityAction(this.OnOpenRewardInfo));
		this.btnHelp.onClick.RemoveAllListeners();
		this.btnHelp.onClick.AddListener(delegate
		{
			PopMainGuide popMainGuide = SingletonWithMono<PopupManager>.Instance.OpenPopup<PopMainGuide>();
			popMainGuide.ChangeGuideType(TheGuide.GUIDETYPE.FASHION);
		});
	}
	public void SetFashionAuditionInfo(FashionInfo pAuditionInfo, FashionRanker pRankerInfo, List<User> pUserInfo)
	{
		// The panel is switched before the data is set, so the element's OnEnter has already run
		// when it receives the info.
		this.UpdatePanel(MainUIFashionRank.Tab.Audition);
		this.auditionTab.SetAuditionInfo(pAuditionInfo, pRankerInfo, pUserInfo);
		// A vote refresh passes pEnforce true, which reloads Audition even though it is already
		// the current tab.
		this.auditionTab.SetVoteRefreshListener(delegate
		{
			this.UpdateTab(MainUIFashionRank.Tab.Audition, true);
		});
	}
	private void UpdateTab(MainUIFashionRank.Tab pTab, bool pEnforce = false)
	{
		// A click on the current tab does nothing unless forced, and nowTab only changes once a
		// reply has called UpdatePanel.
		if (this.nowTab == pTab)
		{
			if (!pEnforce)
			{
				return;
			}
		}
		if (pTab != MainUIFashionRank.Tab.Audition)
		{
			if (pTab != MainUIFashionRank.Tab.Fashionista)
			{
				if (pTab == MainUIFashionRank.Tab.ItTem)
				{
					this.OnOpenItItem();
				}
			}
			else
			{
				this.OnOpenFashionista();
			}
		}
		else
		{
			this.OnOpenFashionAudition();
		}
	}
	private void OnOpenFashionAudition()
	{
		UISceneController.Instance.TCPLoader(true);
		// doNotDrawTicket is true only when checkNew exists and its fashion_enter is 0.
		bool doNotDrawTicket = NetManager.checkNew != null && NetManager.checkNew.fashion_enter == 0;
		NetManager.FashionEnterRequest("m", 0, doNotDrawTicket, new NetManager.OnResultFashionEnter(this.InquiryFashion));
	}
	private void OnOpenFashionista()
	{
		UISceneController.Instance.TCPLoader(true);
		NetManager.ReqInqueryFashionTopic(new NetManager.OnResultFashionTopic(this.OnReceiveFashionTopic));
	}
	private void OnOpenItItem()
	{
		if (this.bItTemInit)
		{
			// On the cached path no request is sent and InitData receives null instead of a list.
			this.UpdatePanel(MainUIFashionRank.Tab.ItTem);
			this.itTemTab.InitData(null);
		}
		else
		{
			UISceneController.Instance.TCPLoader(true);
			NetManager.ReqInqueryItItem(new NetManager.OnResultItItem(this.OnResultItItem));
		}
	}
	private void OnOpenRewardInfo()
	{
		PopFashionRewardInfo popup;
		if (this.bRewardInfoInit)
		{
			popup = SingletonWithMono<PopupManager>.Instance.OpenPopup<PopFashionRewardInfo>();
			popup.InitData(null);
		}
		else
		{
			UISceneController.Instance.TCPLoader(true);
			// Reward info uses the same topic request as the Fashionista tab, but only weeks_ago_1
			// is read from it.
			NetManager.ReqInqueryFashionTopic(delegate(NetManager.ErrorCode pError, FashionTopic pLastThemeList)
			{
				UISceneController.Instance.TCPLoader(false);
				if (pError == NetManager.ErrorCode.NONE)
				{
					this.bRewardInfoInit = true;
					// If the reply or weeks_ago_1 is null, the id is empty, no table lookup runs,
					// and the popup gets an empty title.
					string lastThemeId = (pLastThemeList == null || pLastThemeList.weeks_ago_1 == null) ? string.Empty : pLastThemeList.weeks_ago_1;
					MissionTxtParam missionTxtParam = (!string.IsNullOrEmpty(lastThemeId)) ? NetTable.GetMissionTxtParam(lastThemeId) : null;
					PopFashionRewardInfo popFashionRewardInfo = SingletonWithMono<PopupManager>.Instance.OpenPopup<PopFashionRewardInfo>();
					popFashionRewardInfo.InitData((missionTxtParam != null) ? missionTxtParam.title : string.Empty);
				}
				else
				{
					this.ShowErrCode(pError);
				}
			});
		}
	}
	private void UpdatePanel(MainUIFashionRank.Tab pTab)
	{
		// This guard is needed because None (-1) cannot index elements.
		if (this.nowTab > MainUIFashionRank.Tab.None)
		{
			this.elements[(int)this.nowTab].OnLeave();
		}
		if (pTab > MainUIFashionRank.Tab.None)
		{
			int tabIndex = (int)pTab;
			this.elements[tabIndex].OnEnter();
			this.UpdateTabBtnSprite(tabIndex);
		}
		this.nowTab = pTab;
	}
	private void UpdateTabBtnSprite(int pTabIdx)
	{
		for (int i = 0; i < this.btnTabs.Length; i++)
		{
			bool isSelected = i == pTabIdx;
			// For example, with pTabIdx 1, button 1 gets sprEnable and buttons 0 and 2 get
			// sprDisbale.
			this.btnTabs[i].GetComponent<Image>().sprite = ((!isSelected) ? this.sprDisbale : this.sprEnable);
		}
	}
	private void OnDetail(User pUserInfo)
	{
		PopPeerDetail popPeerDetail = SingletonWithMono<PopupManager>.Instance.OpenPopup<PopPeerDetail>();
		popPeerDetail.Ready(pUserInfo, PopPeerDetail.From.NORMAL_PAGE, false);
	}
	private void ShowErrCode(NetManager.ErrorCode errCode)
	{
		// The error code's enum name is used as the key for the system text shown in the alert.
		UISceneController.Instance.AlertBox(new AlertBox.AlertParam(AlertBox.AlertType.CONFIRM, new Vector2(700f, 400f), NetTable.GetSystemTxt(errCode.ToString()), 32, "message_btn_confirm", "message_btn_cancel", string.Empty, string.Empty), null);
	}
	public override void OnPrevLeave(Action onCallBack = null)
	{
		UISceneController.Instance.TCPLoader(true);
		// Before leaving, the screen asks the server whether fashion is valid, then switches to
		// the idol page and passes pIsOpen to its buttons through the current page.
		NetManager.ReqInqueryFashionValid(delegate(NetManager.ErrorCode pErrCode, bool pIsOpen, int pRemainSec)
		{
			UISceneController.Instance.TCPLoader(false);
			if (pErrCode == NetManager.ErrorCode.NONE)
			{
				UISceneController.Instance.ChangePage(UISceneController.Page.MAIN_PAGE_IDOL, false, true, false);
				MainUIIdolStar mainUIIdolStar = UISceneController.Instance.current as MainUIIdolStar;
				mainUIIdolStar.InitBtns(UIHelper.CheckPage.IDOLSTAR, pIsOpen);
			}
			else
			{
				this.ShowErrCode(pErrCode);
			}
		});
	}
	private void InquiryFashion(NetManager.ErrorCode pErrCode, FashionInfo pAuditionInfo, FashionRanker pRankerInfo, List<User> pUserInfo)
	{
		if (pErrCode == NetManager.ErrorCode.NONE)
		{
			UISceneController.Instance.TCPLoader(false);
			// On success with missing audition or ranker data, the loader is hidden but the panel
			// stays unchanged.
			if (pAuditionInfo != null && pRankerInfo != null)
			{
				this.SetFashionAuditionInfo(pAuditionInfo, pRankerInfo, pUserInfo);
			}
		}
		else
		{
			UISceneController.Instance.TCPLoader(false);
			this.ShowErrCode(pErrCode);
		}
	}
	private void OnReceiveFashionTopic(NetManager.ErrorCode pTopicError, FashionTopic pLastThemeList)
	{
		if (pTopicError == NetManager.ErrorCode.NONE)
		{
			// The two requests are chained, so the loader stays up until the second reply arrives.
			NetManager.ReqInqueryFashionistas(-1, delegate(NetManager.ErrorCode pFashioninstasError, Fashionistas pFashionistaList)
			{
				if (pFashioninstasError == NetManager.ErrorCode.NONE)
				{
					// The tab opens only when the list and both its rank_info and rank_list are
					// present.
					if (pFashionistaList != null && pFashionistaList.rank_info != null && pFashionistaList.rank_list != null)
					{
						this.UpdatePanel(MainUIFashionRank.Tab.Fashionista);
						this.fashionistaTab.InitData(pLastThemeList, pFashionistaList);
						this.fashionistaTab.SetDetailListener(new MainUIFashionRank.OnDetailCallback(this.OnDetail));
					}
				}
				else
				{
					this.ShowErrCode(pFashioninstasError);
				}
				UISceneController.Instance.TCPLoader(false);
			});
		}
		else
		{
			this.ShowErrCode(pTopicError);
			UISceneController.Instance.TCPLoader(false);
		}
	}
	private void OnResultItItem(NetManager.ErrorCode pErrCode, List<string> pItTemList)
	{
		UISceneController.Instance.TCPLoader(false);
		if (pErrCode == NetManager.ErrorCode.NONE)
		{
			if (pItTemList != null)
			{
				// The flag is set only for a non-null list, so a null reply leaves the next open
				// to ask the server again.
				this.bItTemInit = true;
				this.UpdatePanel(MainUIFashionRank.Tab.ItTem);
				this.itTemTab.InitData(pItTemList);
			}
		}
		else
		{
			this.ShowErrCode(pErrCode);
		}
	}
}
