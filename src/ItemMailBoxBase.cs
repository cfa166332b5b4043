/*
 * Base row for mailbox lists, holding the shared visuals and the click-to-select logic used in
 * remove mode. A click always flips bSelected. The marker appears, and the owner's callback fires
 * with item_seq, only while remove mode is on.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

using GameLib;

public class ItemMailBoxBase : ScrollItem, IPointerClickHandler {
	public delegate void OnSelectRemoveCallBack(bool isSelected, int seq);
	private OnSelectRemoveCallBack selectCallBack;

	public Button btnGet;
	public Text txtRemainTime;
	public Text txtMain, txtDesc;
	public Text txtGet;
	public Image imgCategory;
	public Image imgReceiveType;
	public AvatarThumb avatarThumb;
	public GameObject objSelected;
	public GameObject objItemThumb;
	public RewardBase rewardBase;

	/// <summary>
	/// Stays -99 until set; it is the number a click reports to the callback.
	/// </summary>
	[HideInInspector]
	public int item_seq = -99;
	[HideInInspector]
	public bool bSelected = false;
	private bool bRemoveMode = false;

	public bool removeMode { get { return bRemoveMode; } set { bRemoveMode = value; } }

	/// <summary>
	/// Gift rows show the item thumbnail, other rows the avatar.
	/// </summary>
	public void ActivateObject(bool isGift) {
		objItemThumb.SetActive(isGift);
		avatarThumb.gameObject.SetActive(!isGift);
	}

	public void SetRemoveMode(bool isRemoveMode, OnSelectRemoveCallBack callback) {
		removeMode = isRemoveMode;
		selectCallBack = callback;
	}

	public void UpdateBaseSprite(Sprite sprCate, Sprite sprRcv) {
		imgCategory.sprite = sprCate;
		imgReceiveType.sprite = sprRcv;
	}

	public void SetSelectFlag(bool isSelected) {
		bSelected = isSelected;
		UpdateSelectedObj();
	}

	/// <summary>
	/// The marker is active while the row is selected in remove mode, so it is hidden while
	/// unselected and always hidden outside remove mode.
	/// </summary>
	public void UpdateSelectedObj() {
		objSelected.SetActive(bSelected && removeMode);
	}

	/// <summary>
	/// Writes the same field as SetRemoveMode, so whichever is called last decides the callback.
	/// </summary>
	public void SetSelectCallBack(OnSelectRemoveCallBack callback) {
		selectCallBack = callback;
	}

	public void OnPointerClick(PointerEventData eventData) {
		SetSelectFlag(!bSelected);

		if (removeMode) {
			if (selectCallBack != null) {
				selectCallBack(bSelected, item_seq);
			}
		}
	}
}
