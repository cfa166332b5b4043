/*
 * Fills a limited scroll grid with mailbox rows for the gift tab and three mail tabs. Gifts and
 * mails are kept in separate lists, and gridMaxAmount follows the list of the active tab. Callers
 * load data with AddItemList and pick the tab with SetCondition. The base controller then calls
 * OnUpdateItemControll for each visible row, which picks the row component and sprites by tab. In
 * mail tabs, remove mode hands the rows a callback that collects selected note numbers in
 * removeList.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

using GameLib;

public class ExtendScrollMailBox : ScrollLimitedController {
	private OnReadCallBack onReadCallBack;

	public Sprite[] sprCategories;
	public Sprite[] sprRcvTypes;

	private MainUIMailBox.MailTab nowType = MainUIMailBox.MailTab.Gift;

	private List<NetData.MailObtainObj> giftList = new List<NetData.MailObtainObj>();
	private List<NetData.MailMsg> mailList = new List<NetData.MailMsg>();
	/// <summary>
	/// Sequence numbers the user has ticked for removal; cleared whenever remove mode is switched
	/// on or off.
	/// </summary>
	private List<int> removeList = new List<int>();

	private bool bRemoveMode = false;

	public delegate void OnReadCallBack(int note_seq);

	public void SetReadCallBack(OnReadCallBack callback = null) { onReadCallBack = callback; }

	/// <summary>
	/// Only resizes the grid to the chosen tab's list; the list contents stay as they are.
	/// </summary>
	public void SetCondition(MainUIMailBox.MailTab type) {
		nowType = type;
		switch (type) {
		case MainUIMailBox.MailTab.Gift:
			gridMaxAmount = giftList.Count;
			break;

		case MainUIMailBox.MailTab.ReceiveMail:
		case MainUIMailBox.MailTab.SendMail:
		case MainUIMailBox.MailTab.FamMail:
			gridMaxAmount = mailList.Count;
			break;
		}
	}

	/// <summary>
	/// Ignored on the gift tab. Switching the mode either way drops earlier selections and resets
	/// the marker of every visible row.
	/// </summary>
	public void SetRemoveMode(bool bRemove) {
		if(nowType != MainUIMailBox.MailTab.Gift) {
			removeList.Clear();

			bRemoveMode = bRemove;
			UpdateMode();
		}
	}

	private void UpdateMode() {
		for(int i = 0; i < gridItemList.Count; ++i) {
			ItemMailBoxBase temp = gridItemList[i].GetComponent<ItemMailBoxBase>();
			temp.SetRemoveMode(bRemoveMode, SetRemoveSelected);
			temp.SetSelectFlag(false);
		}
	}

	/// <summary>
	/// Deselecting a number that was never added changes nothing.
	/// </summary>
	private void SetRemoveSelected(bool bSelect, int seq) {
		if (nowType == MainUIMailBox.MailTab.Gift) {
			return;
		}

		if (bSelect) {
			removeList.Add(seq);
		} else {
			if(removeList.Contains(seq)) {
				removeList.Remove(seq);
			}
		}
	}

	/// <summary>
	/// Returns the live list, so later selection changes show through it.
	/// </summary>
	public List<int> GetRemovedList() {
		return removeList;
	}

	public void ClearItemList() {
		switch (nowType) {
		case MainUIMailBox.MailTab.Gift:	giftList.Clear();	break;
		case MainUIMailBox.MailTab.ReceiveMail:	case MainUIMailBox.MailTab.SendMail:	case MainUIMailBox.MailTab.FamMail:	mailList.Clear();	break;
		}
	}

	/// <summary>
	/// bClear goes through ClearItemList, which empties the list of nowType, so giftList is only
	/// emptied here while the gift tab is active.
	/// </summary>
	public void AddItemList(bool bClear, List<NetData.MailObtainObj> list) {
		if (bClear) {
			ClearItemList();
		}

		for(int i = 0; i < list.Count; ++i) {
			giftList.Add(list[i]);
		}

		gridMaxAmount = giftList.Count;
	}

	public void AddItemList(bool bClear, List<NetData.MailMsg> list) {
		if (bClear) {
			ClearItemList();
		}

		for(int i = 0; i < list.Count; ++i) {
			mailList.Add(list[i]);
		}

		gridMaxAmount = mailList.Count;
	}

	/// <summary>
	/// Updates the data for rows drawn later, and recolors only the rows already on screen whose
	/// mailSeq matches.
	/// </summary>
	public void UpdateMailReadStatus(int noteSeq) {
		for(int i = 0; i < mailList.Count; ++i) {
			if(mailList[i].note_seq == noteSeq) {
				mailList[i].read_yn = "y";
			}
		}

		for(int i = 0; i < gridItemList.Count; ++i) {
			ItemMailBoxReceive temp = gridItemList[i].GetComponent<ItemMailBoxReceive>();
			if(temp.mailSeq == noteSeq) {
				temp.UpdateDescColor(true);
			}
		}
	}


	protected override void OnUpdateItemControll(int itemIdx, GameObject obj) {
		int tabIndex = (int)nowType;
		switch (nowType) {
		case MainUIMailBox.MailTab.Gift:
			ItemMailBoxGift itemGift = obj.GetComponentInChildren<ItemMailBoxGift>();
			itemGift.baseItem.UpdateBaseSprite(sprCategories[tabIndex], sprRcvTypes[tabIndex]);
			itemGift.OnUpdate(giftList[itemIdx]);
			break;

		case MainUIMailBox.MailTab.ReceiveMail:
		case MainUIMailBox.MailTab.FamMail:
			int removeIndex = tabIndex;

			// Mails carrying a costume use the category sprite two slots further on, while the
			// receive-type sprite keeps the tab's own index: on a tab whose value is 1, that gives
			// sprCategories[3] with sprRcvTypes[1].
			if (!string.IsNullOrEmpty(mailList[itemIdx].costume_id)) { tabIndex += 2; }

			ItemMailBoxReceive itemReceive = obj.GetComponentInChildren<ItemMailBoxReceive>();
			itemReceive.baseItem.UpdateBaseSprite(sprCategories[tabIndex], sprRcvTypes[removeIndex]);
			// The read callback looks up mailList[itemIdx] at click time and fires only while that
			// mail is still marked "n"; the tick state is rebuilt from removeList because rows are
			// reused.
			itemReceive.OnUpdate(mailList[itemIdx], removeList.Contains(mailList[itemIdx].note_seq), (nowType == MainUIMailBox.MailTab.FamMail), (seq) => { if (mailList[itemIdx].read_yn.Equals("n") && onReadCallBack != null) { onReadCallBack(seq); } });
			break;

		case MainUIMailBox.MailTab.SendMail:
			int sendIndex = (!string.IsNullOrEmpty(mailList[itemIdx].costume_id) ? tabIndex + 2 : tabIndex);

			ItemMailBoxSend itemSend = obj.GetComponentInChildren<ItemMailBoxSend>();
			itemSend.baseItem.UpdateBaseSprite(sprCategories[sendIndex], sprRcvTypes[tabIndex]);
			itemSend.OnUpdate(mailList[itemIdx], removeList.Contains(mailList[itemIdx].note_seq));
			break;
		}
	}

}
