/*
 * Asks for a room password. The caller registers a callback with SetListenner, and each enter
 * clears the input and rewires both buttons. Confirm passes the typed text to the callback, if one
 * is set, and then closes; cancel only closes.
 */
using GameLib;
using UnityEngine;
using UnityEngine.UI;

public class PopJoinRoomByPW : UIBasePopup
{
	public delegate void OnCallbackJoinByPW(string pPass);

	private PopJoinRoomByPW.OnCallbackJoinByPW callback;
	public Button btnCancle;
	public Button btnConfirm;
	public NInputFieldCtrl inputPassNum;

	public void SetListenner(PopJoinRoomByPW.OnCallbackJoinByPW pCallback)
	{
		this.callback = pCallback;
	}

	public override void OnEnter()
	{
		this.inputPassNum.text = string.Empty;
		this.SetBaseAnction();
	}

	private void SetBaseAnction()
	{
		// Listeners are cleared before each rewiring so repeated enters do not fire a handler more
		// than once.
		this.btnCancle.onClick.RemoveAllListeners();
		this.btnCancle.onClick.AddListener(delegate
		{
			SingletonWithMono<PopupManager>.Instance.ClosePopup();
		});
		this.btnConfirm.onClick.RemoveAllListeners();
		this.btnConfirm.onClick.AddListener(delegate
		{
			if (this.callback != null)
			{
				this.callback(this.inputPassNum.text);
			}
			SingletonWithMono<PopupManager>.Instance.ClosePopup();
		});
	}
}
