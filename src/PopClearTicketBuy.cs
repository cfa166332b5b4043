/*
 * Shows a popup for buying one clear ticket, sends the exchange request and reports the result.
 * InitData must run first: it stores the purchase id, price and completion callback, fills the
 * texts and wires both buttons. On confirm, the price is checked against monetary.rb before any
 * network call. Too little balance, found locally or reported by the server, raises an alert that
 * can open the ruby store. On success the caller's callback runs and then the popup closes.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Runtime.CompilerServices;

public class PopClearTicketBuy : GameLib.UIBasePopup
{
	public delegate void OnCompleteCallback();

	private PopClearTicketBuy.OnCompleteCallback onCompleteCallback;
	private readonly int BUY_PER_ONCE = 1;	// never given: one ticket a purchase (the data's ex_ts_1 row)

	public Image imgTicket;
	public Image imgMoney;
	public Button btnConfirm;
	public Button btnCancel;
	public Text txtPrice;
	public Text txtLimit;

	private string purchaseID;
	private int price;

	[MethodImpl(MethodImplOptions.NoInlining)]
	public void InitData(int pCount, int pLimit, int pPrice, string pMoneyType, string pID, PopClearTicketBuy.OnCompleteCallback pCallback)
	{
		purchaseID = pID;
		price = pPrice;
		onCompleteCallback = pCallback;
		imgMoney.sprite = SprRefer.Instance.GetMoneySprite(pMoneyType, isBig: false);
		txtLimit.text = string.Format(GameLib.NetTable.GetUITxt("clear_ticket2"), pCount, pLimit);
		txtPrice.text = string.Format(GameLib.NetTable.GetUITxt("clear_ticket1"), price, BUY_PER_ONCE);
		// Clearing listeners before adding keeps a reused popup from stacking handlers, so
		// repeated InitData calls still fire OnBuy once per click.
		btnConfirm.onClick.RemoveAllListeners();
		btnConfirm.onClick.AddListener(OnBuy);
		btnCancel.onClick.RemoveAllListeners();
		btnCancel.onClick.AddListener(() => SingletonWithMono<PopupManager>.Instance.ClosePopup());
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	private void OnBuy()
	{
		// A price equal to the balance is accepted: price 50 with rb 50 goes to the server, while
		// rb 49 shows the charge alert and sends no request.
		if (price <= GameLib.NetManager.monetary.rb)
		{
			// The loader shown here is hidden again at the top of PurchaseCallback, whatever the
			// result.
			UISceneController.Instance.TCPLoader(pIsShow: true);
			GameLib.NetManager.ReqExchangePayment(purchaseID, PurchaseCallback);
		}
		else
		{
			ShowChargeAlert();
		}
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	private void ShowChargeAlert()
	{
		UISceneController.Instance.AlertBox(new AlertBox.AlertParam(AlertBox.AlertType.SELECTABLE, new Vector2(700f, 400f), GameLib.NetTable.GetUITxt("ruby_lack"), 32, "message_btn_confirm", "message_btn_cancel", string.Empty, string.Empty), OnChargeAlertSelected);
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	private void PurchaseCallback(GameLib.NetManager.ErrorCode errCode)
	{
		UISceneController.Instance.TCPLoader(false);
		if (errCode == GameLib.NetManager.ErrorCode.SUCCESS)
		{
			if (onCompleteCallback != null)
			{
				// The callback runs before ClosePopup, while this popup is still the open one.
				onCompleteCallback();
			}
			SingletonWithMono<PopupManager>.Instance.ClosePopup();
		}
		else if (errCode == GameLib.NetManager.ErrorCode.ERROR_INAPP_PURCHASE_RUBY_LACK)
		{
			ShowChargeAlert();
		}
		else
		{
			// Any other error shows a confirm-only alert whose text is looked up by the error
			// code's enum name, and the popup stays open.
			UISceneController.Instance.AlertBox(new AlertBox.AlertParam(AlertBox.AlertType.CONFIRM, new Vector2(700f, 400f), GameLib.NetTable.GetSystemTxt(errCode.ToString()), 32, "message_btn_confirm", "message_btn_cancel", string.Empty, string.Empty), null);
		}
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	private static void OnChargeAlertSelected(AlertBox.UserSelect userSelect)
	{
		// Only CONFIRM opens the ruby store; any other choice just dismisses the alert.
		if (userSelect == AlertBox.UserSelect.CONFIRM)
		{
			UISceneController.Instance.SpwanStoreIAP(UIStore.IAP.RUBY);
		}
	}
}
