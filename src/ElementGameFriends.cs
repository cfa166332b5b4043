/*
 * Drives a friends-list panel. On entry it wires the button and dropdown handlers, then fetches
 * the friend list through a coroutine that polls a network callback each frame, and finally
 * refreshes the grid, the remove-mode buttons and the remove counter. Sorting, sending gifts (to
 * one friend or to all) and batch removal each call the network layer with a loader shown. On
 * success they update the shared NetManager.invenFriends data or the remove count before
 * redrawing. sortType, bSortAscending and friendRemoveCount live on the component and feed
 * grid.SetCondition on every redraw.
 */
using System.Collections;
using System.Collections.Generic;
using GameLib;
using UnityEngine;
using UnityEngine.UI;


public class ElementGameFriends : BaseElementFriends
{

    /// <summary>
    /// RemoveFriends compares only the number of friends currently selected against this cap; a
    /// larger selection shows a notice and sends no request.
    /// </summary>
    public  const int MAX_REMOVE_PER_DAY = 10; 



    /// <summary>
    /// The numeric values must match the option order built in SetInteraction, because the dropdown
    /// index is cast straight to SortType.
    /// </summary>
    public enum SortType
	{
		Grade = 0,
		Name = 1,
		Login = 2,
	}

	private SortType	sortType;
	private bool		bSortAscending;
	private bool		bRemoveMode;
	/// <summary>
	/// Set from the server's reply in RequestFriendList and RemoveFriends, and shown added to the
	/// number of friends currently selected for removal.
	/// </summary>
	private int			friendRemoveCount;

	public Sprite		sprSelect;
	public Sprite		sprDeselect;

	public Button		btnRemove;
	public Button		btnRemoveConfirm;
	public Button		btnRemoveCancel;
	public Button		btnSendAll;
	public Button		btnSort;

	public Text			txtSendAll;
	public Text			txtFriendCnt;
	public Text			txtRemoveCnt;

	public Dropdown		dropSort;
	public Transform	tranSortArrow;

	public GameObject			objNoFriends;
	public ExtendScrollFriends	grid;



	protected override void OnDisable()
	{
		StopRoutine();
	}

	public override void OnEnter()
	{
		// Cleared here and set again by UpdateGrid once the fetched list has been applied.
		_init = false;
		dropSort.Hide();
		base.gameObject.SetActive(true);
		dropSort.Hide();
		SetInteraction();
		StartCoroutine(RequestFriendList());
	}

	public override void OnLeave()
	{
		StopRoutine();
		base.gameObject.SetActive(false);
	}

	void StopRoutine()
	{
		StopCoroutine("RequestFriendList");
	}

	public override void SetCallback(MainUIFriends.OnDetailListener pDetailCallback)
	{
		grid.SetGiftListener(SendGift);
		grid.SetRemoveListener(UpdateRemoveFrientCount);
		grid.SetDetailListener(pDetailCallback);
	}

	void SetInteraction()
	{
		// Listeners are cleared before being added because OnEnter runs this on every visit;
		// without clearing, each visit would stack another handler on every button.
		btnRemove.onClick.RemoveAllListeners();
		btnRemove.onClick.AddListener(() => UpdateRemoveMode(true));
				
		btnRemoveConfirm.onClick.RemoveAllListeners();
		btnRemoveConfirm.onClick.AddListener(() => RemoveFriends());
		
		btnRemoveCancel.onClick.RemoveAllListeners();
		btnRemoveCancel.onClick.AddListener(() =>{ UpdateRemoveMode(false); UpdateRemoveFrientCount();});

		btnSendAll.onClick.RemoveAllListeners();
		btnSendAll.onClick.AddListener(SendGiftAll);

		dropSort.onValueChanged.RemoveAllListeners();
		List<Dropdown.OptionData> dropDatas = new List<Dropdown.OptionData>();	
		dropDatas.Add(new Dropdown.OptionData(NetTable.GetUITxt("friend_list_sorting_class")));
		dropDatas.Add(new Dropdown.OptionData(NetTable.GetUITxt("friend_list_sorting_name")));
		dropDatas.Add(new Dropdown.OptionData(NetTable.GetUITxt("friend_list_sorting_connect")));
		dropSort.ClearOptions();
		dropSort.AddOptions(dropDatas);
		// The value is restored while no listener is attached, so bringing back the previous
		// selection does not trigger an extra sort.
		dropSort.value = (int)sortType;
		dropSort.onValueChanged.AddListener((int value) =>{ sortType = (SortType)value; grid.Sort(sortType, bSortAscending);});
		btnSort.onClick.RemoveAllListeners();
		// The arrow is flipped vertically (y scale -1) while the order is ascending.
		btnSort.onClick.AddListener(() => { bSortAscending = !bSortAscending; grid.Sort(sortType, bSortAscending); tranSortArrow.localScale = bSortAscending ? new Vector3(1f, -1f, 1f) : new Vector3(1f, 1f, 1f);});
	}

	/// <summary>
	/// Waits one frame at a time until the callback sets completeNet. The grid refresh after the
	/// loop runs even when the request failed, keeping the previous friendRemoveCount.
	/// </summary>
	IEnumerator RequestFriendList()
	{
		UISceneController.Instance.TCPLoader(true);

		bool completeNet = false;
		NetManager.FriendsRefresh(
			(err,pFriendRemoveCount)=>{
				completeNet = true;
				if(err == NetManager.ErrorCode.NONE)
				{	friendRemoveCount = pFriendRemoveCount;					
				}else
				{	ShowErrCode(err);								
				}
				UISceneController.Instance.TCPLoader(false);				
		});

		while(!completeNet)
		{
			yield return WaitSecond.EndOfFrame;
		}

		UpdateGrid();
		UpdateRemoveMode(false);
		UpdateRemoveFrientCount();
	}

	void UpdateGrid()
	{
		txtFriendCnt.text = string.Format(NetTable.GetUITxt("friend_list_number"), NetManager.invenFriends.Count, NetManager.vipStatus.friend);
		objNoFriends.SetActive(NetManager.invenFriends.Count == 0);
		grid.SetCondition(sortType, bSortAscending,friendRemoveCount);
		_init = true;
	}

	void UpdateRemoveFrientCount()
	{
		// For example, if the server reports 3 removals already made and 2 friends are selected,
		// the text shows 5.
		txtRemoveCnt.text = string.Format(NetTable.GetUITxt("friend_delete_num"), friendRemoveCount + grid.GetRemoveList().Count);
	}

	void UpdateRemoveMode(bool pRemove)
	{
		bRemoveMode = pRemove;
		btnRemove.gameObject.SetActive(!bRemoveMode);
		btnRemoveConfirm.gameObject.SetActive(bRemoveMode);
		btnRemoveCancel.gameObject.SetActive(bRemoveMode);
		grid.SetRemoveMode(bRemoveMode);
		UpdateSendAllBtn();
	}

	/// <summary>
	/// Send-all stays active only while some friend has enable_gift "y" and remove mode is off;
	/// otherwise the button is disabled and its sprite and text color switch to the deselected
	/// look.
	/// </summary>
	void UpdateSendAllBtn()
	{
		bool enableSend = false;
		for(int i=0; i<NetManager.invenFriends.Count; ++i)
		{
			if(NetManager.invenFriends[i].enable_gift.Equals("y"))
			{	enableSend = true;
				break;
			}
		}
		enableSend = enableSend && !bRemoveMode;
		btnSendAll.enabled = enableSend;
		btnSendAll.GetComponent<Image>().sprite = enableSend ? sprSelect : sprDeselect;
		txtSendAll.color = enableSend ? UnityEngine.Color.white : UnityEngine.Color.gray;
	}

	void SendGift(long userSeq)
	{

		UISceneController.Instance.TCPLoader(true);
		NetManager.FriendSendSC( userSeq, (errCode, obtain) => {
			UISceneController.Instance.TCPLoader(false);
			if(errCode == NetManager.ErrorCode.NONE) {
				CustomEventManager.DispatchEvent(CustomEvt.REFRESH_PROFILE);
				PopGetItem pop = PopupManager.Instance.OpenPopup<PopGetItem>();

				pop.SetItem(obtain,false,false,false,null);

				for(int i=0; i<NetManager.invenFriends.Count; ++i)
				{	if(NetManager.invenFriends[i].user_seq == userSeq)
					{	NetManager.invenFriends[i].enable_gift = "n" ;
					}
				}

				UpdateGrid();
				UpdateSendAllBtn();
			}else {
				ShowErrCode(errCode);
			}
		});

	}

	/// <summary>
	/// An empty obtain list changes nothing and opens no popup.
	/// </summary>
	void SendGiftAll()
	{

		UISceneController.Instance.TCPLoader(true);
		NetManager.FriendSendSCAll( (errCode, obtainList) => {
			UISceneController.Instance.TCPLoader(false);
			if(errCode == NetManager.ErrorCode.NONE) {
				if(obtainList.Count > 0)
				{
					// Every reward's qty_days is summed into one item that takes its id and type
					// from the first entry; three rewards of 5 each show as a single item of 25.
					int qty_days = 0;
					for(int i=0; i<obtainList.Count; ++i)
					{	qty_days += obtainList[i].qty_days;
					}

					for(int i=0; i<NetManager.invenFriends.Count; ++i)
					{	NetManager.invenFriends[i].enable_gift = "n" ;
					}

					UpdateSendAllBtn();

					NetData.ObtainObj obtain = new NetData.ObtainObj();
					obtain.id = obtainList[0].id;
					obtain.qty_days = qty_days;
					obtain.type = obtainList[0].type;

					PopGetItem pop = PopupManager.Instance.OpenPopup<PopGetItem>();
					pop.SetItem(new List<NetData.ObtainObj>{obtain},false,false,false,null);

					CustomEventManager.DispatchEvent(CustomEvt.REFRESH_PROFILE);
					UpdateGrid();
				}
			}else {
				ShowErrCode(errCode);
			}
		});

	}

	void RemoveFriends()
	{
		long[] arr = null;
		List<long> list = grid.GetRemoveList();
		// An empty selection, or one larger than the cap, shows an alert and returns before any
		// request is made.
		if(list.Count == 0)
		{
			UISceneController.Instance.AlertBox(new AlertBox.AlertParam(AlertBox.AlertType.CONFIRM, new Vector2(700f, 400f),NetTable.GetUITxt("friend_delete_not"), 32, "message_btn_confirm", "message_btn_cancel", string.Empty, string.Empty), null);
			return;
		}else if(list.Count > MAX_REMOVE_PER_DAY)
		{
			UISceneController.Instance.AlertBox(new AlertBox.AlertParam(AlertBox.AlertType.CONFIRM, new Vector2(700f, 400f),NetTable.GetUITxt("friend_delete_notice"), 32, "message_btn_confirm", "message_btn_cancel", string.Empty, string.Empty), null);
			return;
		}

		arr = new long[list.Count];
		for(int i=0; i<arr.Length; ++i)
		{	arr[i] = list[i];
		}

		UISceneController.Instance.TCPLoader(true);
		NetManager.RequestPeerUnFollow(arr,(errCode, pFriendRemoveCount) => {
			UISceneController.Instance.TCPLoader(false);
			if(errCode == NetManager.ErrorCode.NONE) {
				friendRemoveCount = pFriendRemoveCount;
				// The memo entries for the removed ids are dropped only after the server confirms
				// the removal.
				GameConfiguration.Instance.RemoveFriendMemo(arr);

				UpdateGrid();
				// Leaving remove mode also redraws the buttons and re-evaluates send-all.
				UpdateRemoveMode(false);
				UpdateRemoveFrientCount();
			}else {
				ShowErrCode(errCode);
			}
		});

	}

  
	void ShowErrCode(NetManager.ErrorCode errCode)
	{
		// The error code's enum name is used as the key for the system text shown in the dialog.
		UISceneController.Instance.AlertBox(new AlertBox.AlertParam(AlertBox.AlertType.CONFIRM, new Vector2(700f, 400f), NetTable.GetSystemTxt(errCode.ToString()), 32, "message_btn_confirm", "message_btn_cancel", string.Empty, string.Empty), null);
	}
}
