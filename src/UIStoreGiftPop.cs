/*
 * Opens a gift-recipient popup: Show binds the close button, activates the panel and hands the
 * friend list and pick callback to the grid.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using GameLib;
using static GameLib.NetData;

public class UIStoreGiftPop : MonoBehaviour
{
	public delegate void OnCallBackGiftUser(long pSeq, string pNick);

	public Button btnHide;
	public ExtendScrollGift grid;


	public void Show(List<Friend> pPeerList, OnCallBackGiftUser pCallback)
	{
		// Cleared first so repeated Show calls do not stack Hide handlers.
		btnHide.onClick.RemoveAllListeners();
		btnHide.onClick.AddListener(Hide);
		this.gameObject.SetActive(true);

		grid.SetCondition(pPeerList, pCallback);
	}


	public void Hide()
	{
		this.gameObject.SetActive(false);
	}

}
