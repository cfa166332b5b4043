/*
 * Shows a popup that hosts a pay-event page prefab under transfPrefabParent. OnEnter subscribes to
 * PAY_EVENT and keeps the popup hidden until InitData instantiates the page and wires its buttons.
 * Each PAY_EVENT notification re-queries the server, and OnResultPayEvent either refreshes the
 * page or alerts and closes. OnLeave destroys the page, unsubscribes, restores the chat window and
 * fires the completion callback.
 */
using System;

using UnityEngine;
using UnityEngine.UI;

using GameLib;

public class PopPayEvent : UIBasePopup
{
	System.Action			onCompleteCallback = null;

	public Transform			transfPrefabParent;

	public Button				btnClose;
	public Toggle				toggleNotToday;
	
	private GameObject			prefabPayEvent = null;

	private UIPayEventDatas		payEventData = null;
	private int					payEventId = 0;

	public void SetCompleteListener(System.Action pCallback)
	{
		this.onCompleteCallback = pCallback;
	}

	public override void OnEnter()
	{
		CustomEventManager.AddEventListener(CustomEvt.PAY_EVENT, OnRefreshPage);

		// Stays hidden until InitData has built the page and activates the popup.
		this.gameObject.SetActive(false);
		UISceneController.Instance.chatRefer.HideChatWindow();

		this.SetInteraction();
	}

	public override void OnLeave()
	{
		if( null != this.prefabPayEvent)
		{
			GameObject.DestroyImmediate(this.prefabPayEvent);
		}

		CustomEventManager.RemoveKey(CustomEvt.PAY_EVENT);

		base.OnLeave();

		UISceneController.Instance.chatRefer.ShowPreviousWindow(ChatRefer.WINDOW_TYPE.MAIN_SMALL);

		if( null != this.onCompleteCallback)
		{
			this.onCompleteCallback();
		}
		// Cleared so a later OnLeave cannot invoke the same callback again.
		this.onCompleteCallback = null;
	}	

	private void OnRefreshPage(System.Object[] args)
	{
		UISceneController.Instance.TCPLoader(true);
		NetManager.ReqInqueryPayEvent(BuildConfiguration.BUILD_TARGET_STORE, this.OnResultPayEvent);
	}

	public void InitData(GameObject pInstanceObj, NetData.PayEventStatus pPayDatas, bool pIsFirstShow = false)
	{
		// InitData may run more than once, so the previous page instance is destroyed before a new
		// one replaces it.
		if( null != this.prefabPayEvent)
		{
			GameObject.DestroyImmediate(this.prefabPayEvent);
		}

		// The refresh handler compares this id with the server result, so the page only refreshes
		// for the same event.
		this.payEventId = pPayDatas.event_id;
		this.prefabPayEvent = GameObject.Instantiate(pInstanceObj);

		// If no instance results, the popup closes and nothing else is set up.
		if( null == this.prefabPayEvent)
		{
			SingletonWithMono<PopupManager>.Instance.ClosePopup();
			return;
		}

		this.prefabPayEvent.transform.SetParent(this.transfPrefabParent);
		this.prefabPayEvent.transform.localPosition = Vector3.zero;
		this.prefabPayEvent.transform.localScale = Vector3.one;

		this.payEventData = this.prefabPayEvent.GetComponent<UIPayEventDatas>();
		this.payEventData.SetPayEventPageAndCallback(pPayDatas, OnSelectIAP_ITEM);

		this.gameObject.SetActive(true);

		// The "not today" toggle is only offered on the first showing.
		this.toggleNotToday.gameObject.SetActive(pIsFirstShow);
	}

	private void SetInteraction()
	{
		// Clearing first keeps repeated OnEnter calls from stacking duplicate handlers.
		this.btnClose.onClick.RemoveAllListeners();
		this.btnClose.onClick.AddListener(
		delegate()
		{
			SingletonWithMono<PopupManager>.Instance.ClosePopup();
		});

		toggleNotToday.onValueChanged.RemoveAllListeners();
		toggleNotToday.onValueChanged.AddListener(
			delegate(bool pOn)
			{	
				DateTime dtNow = NetManager.ServerTime;
				DateTime dt = new DateTime();

				// Gives midnight of the next day, keeping the current seconds: 14:35 on day D
				// becomes D+1 14:35, then D+1 00:35, then D+1 00:00.
				dt = dtNow.AddDays(1).AddHours(-dtNow.Hour).AddMinutes(-dtNow.Minute);
				GameConfiguration.Instance.PayEventNotView = dt.ToString();

				SingletonWithMono<PopupManager>.Instance.ClosePopup();
			}
		);
	}

	private void OnSelectIAP_ITEM(UIPayEventDatas.PAY_EVENT_BUTTON.ACTION pAction)
	{
		// Any other action does nothing.
		switch(pAction)
		{
		case UIPayEventDatas.PAY_EVENT_BUTTON.ACTION.MOVE_MONTHLY_PACKAGE_STORE :
			UISceneController.Instance.SpwanStoreIAP(UIStore.IAP.MONTHLY);
			break;
		case UIPayEventDatas.PAY_EVENT_BUTTON.ACTION.MOVE_RUBY_STORE :
			UISceneController.Instance.SpwanStoreIAP(UIStore.IAP.RUBY);
			break;
		case UIPayEventDatas.PAY_EVENT_BUTTON.ACTION.MOVE_GROWTH_PACKAGE_STORE :
			UISceneController.Instance.SpwanStoreIAP(UIStore.IAP.GROWTH);
			break;
		}
	}

	private void OnResultPayEvent(NetManager.ErrorCode pErrCode, NetData.PayEventStatus pResult)
	{
		// Hides the loader that OnRefreshPage showed.
		UISceneController.Instance.TCPLoader(false);

		if( pErrCode != NetManager.ErrorCode.ERR_NONE)
		{
			UISceneController.Instance.AlertBox(new AlertBox.AlertParam(AlertBox.AlertType.CONFIRM, new Vector2(700, 400), NetTable.GetSystemTxt(pErrCode.ToString()), 32, "message_btn_confirm", "message_btn_cancel"));
			SingletonWithMono<PopupManager>.Instance.ClosePopup();
		}
		else
		{
			// A null result or one for another event is treated as ended: alert and close.
			if( null != pResult && this.payEventId == pResult.event_id)
			{
				payEventData.SetPayEventPage(pResult);
			}
			else
			{
				UISceneController.Instance.AlertBox(new AlertBox.AlertParam(AlertBox.AlertType.CONFIRM, new Vector2(700, 400), NetTable.GetUITxt("store_accrue_03"), 32, "message_btn_confirm", "message_btn_cancel"));
				SingletonWithMono<PopupManager>.Instance.ClosePopup();
			}
		}
	}
	
}
