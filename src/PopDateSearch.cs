/*
 * Runs the waiting screen while a date match is searched for. On enter it shows the local user,
 * clears the partner slot, sets the Searching text and rotates a spinner every frame. When
 * ReceiveSomethingUser is given a matched user's sequence number, that user's details are fetched,
 * the partner avatar is filled, the state becomes Match, and the date room page opens five seconds
 * later. Closing or quitting sends a cancel through the net controller from SetNetController,
 * unless a match is already shown.
 */
using GameLib;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PopDateSearch : UIBasePopup
{
	/// <summary>
	/// The integer values of the members choose the status text key. OnPage (-1) is the reset value
	/// before searching starts.
	/// </summary>
	private enum DateSearchType
	{
		OnPage = -1,
		Searching,
		Match
	}

	[SerializeField]
	private ExtendAvatarSearch myAvatar;
	[SerializeField]
	private ExtendAvatarSearch somethingAvatar;
	[SerializeField]
	private Text txtSearch;
	[SerializeField]
	private Button btnClose;
	[SerializeField]
	private RectTransform rectSearch;
	[SerializeField]
	private RectTransform rectSpinParent;
	[SerializeField]
	private RectTransform rectSpinPoint;
	private PVPUINetController netController;
	private PopDateSearch.DateSearchType searchType = PopDateSearch.DateSearchType.OnPage;

	protected override void Awake()
	{
		this.btnClose.onClick.AddListener(new UnityEngine.Events.UnityAction(this.CancelSearch));
	}

	public override void OnEnter()
	{
		this.searchType = PopDateSearch.DateSearchType.OnPage;
		this.myAvatar.Init(NetManager.user);
		this.somethingAvatar.Init(null);
		this.SetSearchState(PopDateSearch.DateSearchType.Searching);
		base.StartCoroutine(this.ShowLoadingAnim());
	}

	public override void OnLeave()
	{
		base.StopAllCoroutines();
		this.myAvatar.OnLeave();
		this.somethingAvatar.OnLeave();
		base.OnLeave();
	}

	private void OnApplicationQuit()
	{
		this.CancelSearch();
	}

	private void SetSearchState(PopDateSearch.DateSearchType pType)
	{
		this.searchType = pType;
		// The value is formatted as two digits, so Searching (0) picks the key ending _00 and
		// Match (1) picks the one ending _01.
		this.txtSearch.text = NetTable.GetUITxt(string.Format("dancinghall_gameroom_date_01_{0:00}", pType.Toint<PopDateSearch.DateSearchType>()));
	}

	public void SetNetController(PVPUINetController pNetController)
	{
		this.netController = pNetController;
	}

	public void ReceiveSomethingUser(long pUserSeq)
	{
		UISceneController.Instance.TCPLoader(true);
		List<long> list = new List<long>();
		list.Add(pUserSeq);
		// The lookup takes a list, so the single matched sequence number is wrapped in one.
		NetManager.FriendsInqueryInformation(list, new NetManager.OnResultPlayerList(this.OnResultMatchedUser));
	}

	private void CancelSearch()
	{
		// Once Match is set, both the close button and app quit do nothing, and the room opens on
		// its timer.
		if (this.searchType != PopDateSearch.DateSearchType.Match)
		{
			this.netController.RequestDateCancel();
			SingletonWithMono<global::PopupManager>.Instance.ClosePopup();
		}
	}

	private void OpenDateRoom()
	{
		UISceneController.Instance.ChangePage(UISceneController.Page.MAIN_PAGE_DATE, false, true, false);
	}

	private IEnumerator ShowLoadingAnim()
	{
		while (true)
		{
			yield return WaitSecond.EndOfFrame;
			// Turns the spinner parent 3.5 degrees per frame about the z axis. It then moves the
			// search graphic onto the spin point so it follows the rotation.
			this.rectSpinParent.localEulerAngles = this.rectSpinParent.localEulerAngles + Vector3.back * 3.5f;
			this.rectSearch.position = this.rectSpinPoint.position;
		}
	}

	private void OnResultMatchedUser(NetManager.ErrorCode errorCode, List<NetData.Friend> list)
	{
		if (errorCode != NetManager.ErrorCode.Success)
		{
			UISceneController.Instance.ErrorAlertBox(PreventLoader.Type.TCP, errorCode, null);
			return;
		}
		// The TCP loader is hidden here only on success. The error path hands off to ErrorAlertBox
		// instead.
		UISceneController.Instance.TCPLoader(false);
		NetData.Friend friend = list[0];
		this.somethingAvatar.Init(friend);
		this.SetSearchState(PopDateSearch.DateSearchType.Match);
		// Invoke calls OpenDateRoom by name after 5 seconds. StopAllCoroutines in OnLeave only
		// stops coroutines, not Invoke calls.
		base.Invoke("OpenDateRoom", 5f);
	}
}
