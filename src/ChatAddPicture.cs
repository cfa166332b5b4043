/*
 * A popup whose album and camera buttons hand the chosen result to the plugin callback, and whose
 * basis button reports false. Each result goes through EndMessage, which passes it to the callback
 * stored by OnInit and then closes the chat popup.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class ChatAddPicture : ChatPopBase
{
	[SerializeField]
	private Button btnBasis;
	[SerializeField]
	private Button btnCamera;
	[SerializeField]
	private Button btnAlbum;
	[SerializeField]
	private Button btnClose;

	private System.Action<bool> endCallBack;

	protected override void Awake()
    {
		btnAlbum.onClick.AddListener(delegate ()
		{
			SingletonWithMono<NPluginController>.Instance.OpenAlbum((_) => EndMessage(_),"OnSignBoardSendImage");
		});

		// Closing calls ClosePopup directly, so the callback from OnInit is not invoked.
		btnClose.onClick.AddListener(UISceneController.Instance.chatRefer.ClosePopup);
		btnBasis.onClick.AddListener(() => EndMessage(false));
		btnCamera.onClick.AddListener(delegate ()
		{
			SingletonWithMono<NPluginController>.Instance.OpenCamera((_) => EndMessage(_), "OnSignBoardSendImage");
		});
	}

	public override void OnEnter()
	{
		gameObject.SetActive(true);
	}

	public override void OnLeave()
	{
		gameObject.SetActive(false);
	}

	public void OnInit(System.Action<bool> pCallback)
	{
		endCallBack = pCallback;
	}

	/// <summary>
	/// With no callback set, the popup still closes.
	/// </summary>
	public void EndMessage(bool pisImage)
	{
		if (endCallBack != null)
		{
			endCallBack(pisImage);
		}

		UISceneController.Instance.chatRefer.ClosePopup();
	}
}
