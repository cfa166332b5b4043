/*
 * One row of the date gift store. It shows a product's reward, price and stock text, and it buys
 * the product as a gift for the other user in the current DateRoom. Buying asks for confirmation
 * first. If the reward has selectable boxes, the user picks their contents. The purchase is then
 * sent, and on success a gift message goes out and the bought count rises.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using GameLib;

//============================================
/// < InGame_Store_Product 아이템 >
public class ItemDateGiftStore : ScrollItem
{
    #region editor
    [SerializeField] Text txtPrice;
	[SerializeField] Text txtPeriod;
    [SerializeField] Button btnBuy;
    [SerializeField] RewardBase rewardBase;
    #endregion
    //===== < Private > ======	
    NetData.DateStoreProduct product;

	/// <summary>
	/// The listener is added once per object, so a row reused for another product buys whatever the
	/// product field holds at click time.
	/// </summary>
	protected override void Awake()
	{
		btnBuy.onClick.AddListener (OnBuy);
	}

	//===== < Public_Method > ======		
	public void OnUpdate (NetData.DateStoreProduct pProduct)
	{
		product = pProduct;
		rewardBase.UpdateReward(product);
		txtPrice.text = string.Format(NetTable.GetUITxt("common_number3"), pProduct.price);
		SetGiftAbleText();
	}
	
	void SetGiftAbleText()
	{
		// When stock_cond is 0, no limit text shows. Otherwise the format gets cnt and stock_max.
		txtPeriod.text = product.stock_cond != 0 
			? NetTable.GetUIFormat("dancinghall_gameroom_date_09_05", product.cnt, product.stock_max) 
			: string.Empty;
	}
	
	void OnBuy()
	{
		var state = UISceneController.Instance.current;
		if (state == null || state is DateRoom == false)
			return;

		var room = (state as DateRoom);
		string desc = NetTable.GetUIFormat ("dancinghall_gameroom_date_09_01", rewardBase.rewardData.strRewardAmount, room.somethingUserName);
		UISceneController.Instance.ShowAlertBox(AlertBox.AlertParam.alertParam_selectable_700_400.SetContents(desc), () =>
		{
			if (rewardBase.sboxParamList.Count > 0)
			{
				var pop = PopupManager.Instance.OpenPopup<PopObtainSelect>();
				pop.Init(rewardBase.sboxParamList, RequestBuy);
			}
			else
			{
				RequestBuy(null);
			}
		});
	}

	void RequestBuy(List<NetData.SelectSbox> pList)
	{
		var state = UISceneController.Instance.current;
		if (state == null || state is DateRoom == false)
			return;

		var room = (state as DateRoom);
		NetManager.BuyDateStorePurchase(room.somethingUserSeq, product.prod_id, pList, () =>
			{
				UISceneController.Instance.ShowAlertBox(AlertBox.AlertParam.alertParam_confirm_700_400.SetContents(NetTable.GetUIFormat ("dancinghall_gameroom_date_09_02", room.somethingUserName)));
				room.pvpNet.RequestDateGiftMessage(product);
				// The count is bumped locally after the server call succeeds, so the limit text
				// updates without reloading the product.
				product.cnt++;
				this.SetGiftAbleText();
			});
	}
}
