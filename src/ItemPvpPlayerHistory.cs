/*
 * Reuses the invite row layout for recent players, but turns the player button into an info
 * button.
 */
using GameLib;
using static GameLib.NetData;
using UnityEngine;
using UnityEngine.UI;

public class ItemPvpPlayerHistory : ItemPvpInvite
{
	public delegate void OnCallbackInformation(int pIndex);
	private OnCallbackInformation callback;

	public void SetListenner(OnCallbackInformation pCallback)
	{
		callback = pCallback;
	}

	protected override void UpdateBaseAction(long pUserSeq, string pNick)
	{
		txtBtn.text = NetTable.GetUITxt("pvproom_btn_info");
		btnPlayer.onClick.RemoveAllListeners();
		btnPlayer.onClick.AddListener(delegate()
										{
											// Reports the row's Index to the listener given to
											// SetListenner; nothing happens if none is set.
											if(callback != null) callback(Index);
										}
										);
	}
}
