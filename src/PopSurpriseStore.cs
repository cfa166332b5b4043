/*
 * Shows one surprise-store product in a popup. InitData stores the product and fills the counts,
 * price, reward slots and a countdown. The buy button asks for confirmation, sends a purchase
 * request, then queries the product again and runs InitData with the result. The UpdateRemainTime
 * coroutine restarts on each refresh, stops on disable, and turns buying off once server time
 * reaches the product's end time. OnLeave sends a badge update only after a successful purchase,
 * then calls and clears the completion callback.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using GameLib;
using static GameLib.NetData;

public class PopSurpriseStore : UIBasePopup {

	/// <summary>
	/// Called once in OnLeave and then set to null, so a listener set by SetCompleteListener fires
	/// for one close only.
	/// </summary>
	private Action onCompleteCallback;

	public GameObject objRemainTime;
	public GameObject objRemainCnt;
	public GameObject objSoldOut;

	public Text txtBuyCnt;
	public Text txtRemainTime;
	public Text txtRemainCnt;
	public Text txtBuyPrice;

	public Button btnBuy;
	public Button btnClose;

	public Image imgItem;
	public Image imgBuyMonetary;

	public Toggle toggleNotToday;

	[SerializeField]
	private RewardBase[] rewardBases;

	private SurpriseProduct product;

	/// <summary>
	/// Kept so the refresh after a purchase passes the same flag back to InitData.
	/// </summary>
	private bool isFirstShow;

	/// <summary>
	/// Set only by a successful purchase; OnLeave reads it to dispatch UPDATE_BADGE_OBJECT.
	/// </summary>
	private bool bBadgeRefresh;

	public void SetCompleteListener(Action pCallback)
	{
		onCompleteCallback = pCallback;
	}

	protected override void OnDisable()
	{
		StopCoroutine("UpdateRemainTime");
	}

	public override void OnEnter()
	{
		bBadgeRefresh = false;
		UISceneController.Instance.chatRefer.HideChatWindow();
		SetInteraction();
	}

	public override void OnLeave()
	{
		if (bBadgeRefresh) {
			CustomEventManager.DispatchEvent (CustomEvt.UPDATE_BADGE_OBJECT);
		}

		base.OnLeave();
		UISceneController.Instance.chatRefer.ShowPreviousWindow(ChatRefer.WINDOW_TYPE.MAIN_SMALL);

		if( onCompleteCallback != null )
		{
			onCompleteCallback();
		}

		onCompleteCallback = null;
	}

	public void InitData(SurpriseProduct pProduct, bool pIsFirstShow = false)
	{ 
		product     = pProduct;
		isFirstShow = pIsFirstShow;

		UpdateBaseInfo();

		toggleNotToday.gameObject.SetActive(pIsFirstShow);
	}

	private void SetInteraction()
	{
		btnClose.onClick.RemoveAllListeners();
		btnClose.onClick.AddListener( delegate{ SingletonWithMono<PopupManager>.Instance.ClosePopup(); } );

		btnBuy.onClick.RemoveAllListeners();
		btnBuy.onClick.AddListener(OnBuy);

		toggleNotToday.onValueChanged.RemoveAllListeners();
		// Runs on any value change, on or off. It subtracts the current hour and minute from the
		// same time tomorrow, so seconds stay: 14:37:20 gives 00:00:20 next day, stored as a
		// string before the popup closes.
		toggleNotToday.onValueChanged.AddListener( delegate(bool pOn) {
			
			DateTime now = NetManager.ServerTime;
			DateTime next= now.AddDays(1);
			next         = next.AddHours  ( - now.Hour);
			next         = next.AddMinutes( - now.Minute);

			GameConfiguration.Instance.SurpriseStoreNotView = next.ToString();
			SingletonWithMono<PopupManager>.Instance.ClosePopup();
		});
	}

	private bool IsSoldOut()
	{
		// Only exactly zero counts as sold out, so a negative remain_cnt, which also hides the
		// remaining-count object, still allows buying.
		return product.remain_cnt == 0;
	}

	private bool IsBuyable()
	{
		// With buy_cnt 2 and buy_max 2 the button is disabled even while stock remains.
		return !IsSoldOut() && product.buy_cnt < product.buy_max;
	}

	private void UpdateBaseInfo()
	{
		// 남은 수량
		objRemainCnt.SetActive(product.remain_cnt >= 0);
		txtRemainCnt.text = String.Format(NetTable.GetUITxt("surpriseshop_number"), product.remain_cnt);
		txtBuyCnt.text = String.Format(NetTable.GetUITxt("number_1"), product.buy_cnt, product.buy_max);

		objSoldOut.SetActive(IsSoldOut());
		btnBuy.interactable = IsBuyable();

		// 만기 시간 체크 및 업데이트 루틴
		StopCoroutine("UpdateRemainTime");
		// Stopping by name first leaves a single countdown running when InitData is called again
		// after a purchase.
		StartCoroutine("UpdateRemainTime");

		// 구매 재화 아이콘
		imgBuyMonetary.sprite = RewardHelper.GetRewardItemSprite(product.buy_type, product.buy_id);
		// 구매 가격
		txtBuyPrice.text = String.Format(NetTable.GetUITxt("common_number3"), product.buy_qty);

		// Slots past prod_list.Count are hidden; products past the number of slots are not shown.
		for( int i=0; i<rewardBases.Length; ++i )
		{
			bool isShow = i < product.prod_list.Count;
			rewardBases[i].gameObject.SetActive(isShow);
			if (isShow) {
				SurpriseProduct.Product p = product.prod_list [i];
				rewardBases[i].UpdateReward( p );
			}
		}
	}

	IEnumerator UpdateRemainTime()
	{
		WaitForSeconds wait;
		DateTime toDt;
		float waitTime = 1f;
		TimeSpan term;

		toDt = product.to_dt;
		waitTime = 1f;

		while(true)
		{
			term = toDt - NetManager.ServerTime;

			if (term.TotalDays > 1) {
				txtRemainTime.text = String.Format(NetTable.GetUITxt("surpriseshop_time_1"), term.Days, term.Hours);
				// Waits until the remaining time reaches the next whole hour: 30.25 hours left has
				// a fraction of 0.25, so it waits 3600 - 900 = 2700 seconds and updates at exactly
				// 30 hours.
				waitTime = 3600f - (((float)term.TotalHours - (int)term.TotalHours) * 3600f);
			} else if (term.TotalHours > 1) {
				txtRemainTime.text = String.Format(NetTable.GetUITxt("surpriseshop_time_2"), term.Hours, term.Minutes);
				// The same alignment at minute scale, so the minute text changes on the minute.
				waitTime = 60f - ((float)term.TotalMinutes - (int)term.TotalMinutes) * 60f;
			} else {
				// A negative minute value, past the end time, is shown as 1.
				txtRemainTime.text = String.Format(NetTable.GetUITxt("surpriseshop_time_3"), (term.Minutes >= 0) ? term.Minutes : 1);
				waitTime = 1f;
			}

			wait = WaitSecond.Get(waitTime);
			yield return wait;

			// The loop ends once the popup is no longer active, and a new run starts only from
			// UpdateBaseInfo.
			if (gameObject.activeInHierarchy == false)
				break;

			// At or after the end time, buying is turned off and the expired text replaces the
			// countdown.
			if (NetManager.ServerTime >= toDt)
			{
				btnBuy.interactable = false;
				txtRemainTime.text = NetTable.GetUITxt("surpriseshop_time_4");
				break;
			}
		}
	}

	private void OnBuy()
	{
		UISceneController.Instance.AlertBox(new AlertBox.AlertParam(AlertBox.AlertType.SELECTABLE, new Vector2(700, 400), NetTable.GetUITxt("surpriseshop_buy"), 32, "message_btn_confirm", "message_btn_cancel"), delegate(AlertBox.UserSelect pSelect) {
			switch(pSelect)
			{
			case AlertBox.UserSelect.CLOSE:
				break;
			case AlertBox.UserSelect.OK:
				{
					UISceneController.Instance.TCPLoader(true);
					// The loader shown before the request is hidden first in the callback,
					// whatever the result.
					NetManager.ReqPurchaseSurpriseProduct(product.surprise_id, delegate(NetManager.ErrorCode errCode)
						{
							UISceneController.Instance.TCPLoader(false);
							if (errCode == NetManager.ErrorCode.SUCCESS)
							{
								CustomEventManager.DispatchEvent(CustomEvt.REFRESH_PROFILE);
								UISceneController.Instance.AlertBox(new AlertBox.AlertParam(AlertBox.AlertType.CONFIRM, new Vector2(700, 400), NetTable.GetUITxt("surpriseshop_buy_complete"), 32), null);

								// Querying again brings back the new counts, and InitData restarts
								// the countdown from the returned product.
								RefreshSurpriseProduct();
								bBadgeRefresh = true;
							}
							else
							{
								UISceneController.Instance.AlertBox(new AlertBox.AlertParam(AlertBox.AlertType.CONFIRM, new Vector2(700, 400), NetTable.GetSystemTxt(errCode.ToString()), 32), null);
							}
						});
				}
				break;
			}
		});
	}

	private void RefreshSurpriseProduct()
	{
		UISceneController.Instance.TCPLoader(true);
		NetManager.ReqInquerySurpriseProduct(delegate(NetManager.ErrorCode pErrCode, SurpriseProduct pResult)	
			{
				UISceneController.Instance.TCPLoader(false);
				if (pErrCode == NetManager.ErrorCode.SUCCESS)
				{
					if (pResult == null)
					{
						UISceneController.Instance.AlertBox( new AlertBox.AlertParam( AlertBox.AlertType.CONFIRM, new Vector2(700, 400), NetTable.GetUITxt("surpriseshop_comingsoon"), 32), null );
						// A successful query with a null result means nothing is on sale, so the
						// popup closes after the notice.
						SingletonWithMono<PopupManager>.Instance.ClosePopup();
					}
					else{
						InitData(pResult, isFirstShow);
					}
				}
				else
				{
					UISceneController.Instance.AlertBox(new AlertBox.AlertParam(AlertBox.AlertType.CONFIRM, new Vector2(700, 400), NetTable.GetSystemTxt(pErrCode.ToString()), 32), null);
					SingletonWithMono<PopupManager>.Instance.ClosePopup();
				}
			});		
	}
}
