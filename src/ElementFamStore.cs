/*
 * A store panel that builds a cached list of purchasable entries from the store table, sorts them
 * into three tabs, and gives the chosen tab's entries to a scrolling grid along with a buy
 * callback. InitData must run first: it stores the store level, fills the cache if it is empty,
 * wires the tab buttons and forces the Costume tab. When the grid reports a buy, costume and set
 * entries open a costume purchase popup. Other entries go through a confirm alert and then a
 * purchase request, whose reply shows the obtained items or an error alert.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using System;
using System.Collections.Generic;
using GameLib;
using static GameLib.FamHelper;
using static GameLib.NetData;

public class ElementFamStore : UIBehaviour {
	public ExtendScrollFamStore grid;
	public Button[] btnTabs;

	/// <summary>
	/// Starts at Costume, the enum's zero value, so InitData must pass pEnforce true or UpdateTab
	/// would return before drawing anything.
	/// </summary>
	private Tab nowTab;
	private int famStoreLv;

	/// <summary>
	/// Filled only while empty, so later InitData calls reuse it; only famStoreLv is refreshed, and
	/// it reaches the grid separately.
	/// </summary>
	private List<FamStoreItem> obtainList = new List<FamStoreItem>();

	public enum Tab { Costume, Gem, Ticket };
	public delegate void OnBuyItemCallback( FamStoreItem pObtain );

	public void InitData( int pStoreLv ) {
		famStoreLv = pStoreLv;
		if( obtainList.Count == 0 ) InitObtainList();
		SetInteraction();
		UpdateTab( Tab.Costume, true );
	}

	private void SetInteraction() {
		for(int i=0; i<btnTabs.Length; i++ ) {
			// Buttons map to tabs by array position (0 Costume, 1 Gem, 2 Ticket). Copying into a
			// local gives each closure its own value instead of the shared loop variable.
			Tab tab = (Tab)i;
			// Clearing first keeps repeated InitData calls from stacking duplicate handlers.
			btnTabs[i].onClick.RemoveAllListeners();
			btnTabs[i].onClick.AddListener(delegate{ UpdateTab( tab ); });
		}
	}

	private void InitObtainList() {
		List<FamStoreParam> list = NetTable.GetFamStoreList();

		// Costume and set entries are kept only when their table gender equals this value.
		string sex = NetManager.user.sex;

		for( int i=0; i<list.Count; i++ ) {
			FamStoreParam.Obtain[] obtains = list[i].GetObtainList();

			for( int j=0; j<obtains.Length; j++ ) {
				FamStoreParam.Obtain obtain = obtains[j];

				switch( UIHelper.ToEnumObtain(obtain.obtainType) ) {
					case UIHelper.ObtainType.costume:
						string id = obtain.obtainID;
						AvatarCostumeParam param = NetTable.GetAvatarCostumeParam(id);

						// A costume with no table entry is still added, with an empty gender. A
						// found costume is added only when its gender matches the user's.
						if( param != null ) {
							if( param.gender.Equals(sex) ) obtainList.Add(new FamStoreItem { type = obtain.obtainType, id = obtain.obtainID, gender = param.gender, storeLv = list[i].store_lv, revalue = obtain.revalue });
						} else {
							obtainList.Add(new FamStoreItem { type = obtain.obtainType, id = obtain.obtainID, gender = string.Empty, storeLv = list[i].store_lv, revalue = obtain.revalue });
						}
						break;

					case UIHelper.ObtainType.set:
						int setID;
						// A set needs a numeric id and a table entry of the user's gender;
						// otherwise it is dropped.
						if( int.TryParse(obtain.obtainID, out setID) ) {
							AvatarCostumeParam setAvatarCostumeParam = NetTable.GetAvatarCostumeParamSetID(setID);
							if( setAvatarCostumeParam != null && setAvatarCostumeParam.gender.Equals(sex) ) {
								obtainList.Add(new FamStoreItem { type = obtain.obtainType, id = obtain.obtainID, gender = setAvatarCostumeParam.gender, storeLv = list[i].store_lv, revalue = obtain.revalue });
							}
						}
						break;

					// Every other obtain type is added without any gender check.
					default:
						obtainList.Add(new FamStoreItem { type = obtain.obtainType, id = obtain.obtainID, gender = string.Empty, storeLv = list[i].store_lv, revalue = obtain.revalue });
						break;
				}
			}
		}
	}

	private void UpdateTab( Tab pTab, bool pEnforce = false ) {
		// Clicking the tab that is already active does nothing.
		if(!pEnforce && pTab == nowTab) return;

		nowTab = pTab;
		UpdateBtnSprite();
		UpdateGrid();
	}

	private void UpdateBtnSprite() {
		int nowTabInt = (int)nowTab;
		for(int i=0; i<btnTabs.Length; i++ ) {
			bool isOn = i == nowTabInt;

			// The active tab gets the green background and all others get blue.
			btnTabs[i].GetComponent<Image>().sprite = SprRefer.Instance.GetButtonBg( isOn ? SprRefer.BUTTON_BG.GREEN : SprRefer.BUTTON_BG.BLUE );
		}
	}

	private void UpdateGrid() {
		List<FamStoreItem> itemList = new List<FamStoreItem>();

		// Costume shows set, costume and item entries; Gem shows gem, box and sbox; Ticket shows
		// ticket only. Cached entries of any other type appear on no tab.
		switch( nowTab ) {
			case Tab.Costume:
				for( int i=0; i<obtainList.Count; i++ ) {
					UIHelper.ObtainType type = UIHelper.ToEnumObtain(obtainList[i].type);
					if( type == UIHelper.ObtainType.set || type == UIHelper.ObtainType.costume || type == UIHelper.ObtainType.item ) {
						itemList.Add(obtainList[i]);
					}
				}
				break;

			case Tab.Gem:
				for( int i=0; i<obtainList.Count; i++ ) {
					UIHelper.ObtainType type = UIHelper.ToEnumObtain(obtainList[i].type);
					if( type == UIHelper.ObtainType.gem || type == UIHelper.ObtainType.box || type == UIHelper.ObtainType.sbox ) {
						itemList.Add(obtainList[i]);
					}
				}
				break;

			case Tab.Ticket:
				for( int i=0; i<obtainList.Count; i++ ) {
					UIHelper.ObtainType type = UIHelper.ToEnumObtain(obtainList[i].type);
					if( type == UIHelper.ObtainType.ticket ) {
						itemList.Add(obtainList[i]);
					}
				}
				break;
		}

		grid.SetCondition(famStoreLv, itemList, OnBuyItem );
		grid.Init(true);
	}

	private void OnBuyItem( FamStoreItem pObtain ) {
		if( pObtain == null ) return;

		UIHelper.ObtainType obtainType = UIHelper.ToEnumObtain(pObtain.type);
		// Set and costume entries skip the confirm alert and open the costume purchase popup
		// instead.
		if( obtainType == UIHelper.ObtainType.set || obtainType == UIHelper.ObtainType.costume ) {
			ShowCostumeBuyPopup(pObtain, obtainType == UIHelper.ObtainType.set);
		} else {
			ShowConfirmMessage( pObtain );
		}
	}

	private void ShowConfirmMessage( FamStoreItem pObtain ) {
		UIHelper.ObtainType obtainType = UIHelper.ToEnumObtain(pObtain.type);
		string id = string.Empty;
		// Builds the title key: gem and box join the gem icon name with the entry id, money and
		// ticket join the type with the id, and energy uses the type alone.
		switch( obtainType ) {
			case UIHelper.ObtainType.gem:
			case UIHelper.ObtainType.box:
				UIHelper.ICO obtainValue = UIHelper.ICO.gem;
				id = UIHelper.GetObjectKeyWithUnderLine( obtainValue.ToString(), pObtain.id );
				break;

			case UIHelper.ObtainType.money:
				id = UIHelper.GetObjectKeyWithUnderLine( pObtain.type, pObtain.id );
				break;

			case UIHelper.ObtainType.ticket:
				id = UIHelper.GetObjectKeyWithUnderLine( pObtain.type, pObtain.id );
				break;

			case UIHelper.ObtainType.energy:
				id = pObtain.type;
				break;

		}

		string itemName = NetTable.GetObjTxtTitle( id );
		string message = string.Format( NetTable.GetUITxt("fam_shop_confirm_02"), itemName );

		UISceneController.Instance.AlertBox( new AlertBox.AlertParam(AlertBox.AlertType.SELECTABLE, new Vector2(700, 400), message, 32,
			"message_btn_confirm", "message_btn_cancel" ), delegate ( AlertBox.UserSelect pUserSelect) {
			switch (pUserSelect) {
				case AlertBox.UserSelect.CONFIRM:
					// On confirm, an sbox entry first opens a selection popup for one pick and
					// sends the chosen selections. Other types send an empty selection list.
					// Cancel sends nothing.
					if( obtainType == UIHelper.ObtainType.sbox ) {
						PopObtainSelect popup = SingletonWithMono<PopupManager>.Instance.OpenPopup<PopObtainSelect>();
						popup.Init( pObtain.id, 1, delegate( List<SelectSbox> pSboxList ){
							this.SendNotCostumeBuy( pObtain, pSboxList );
						});
					} else {
						SendNotCostumeBuy( pObtain,  new List<SelectSbox>());
					}
					break;
				}
		});
	}

	private void SendNotCostumeBuy( FamStoreItem pObtain, List<SelectSbox> pSboxList ) {
		// The loader is shown before the request and hidden first in the reply, whatever the
		// outcome.
		UISceneController.Instance.TCPLoader(true);
		NetManager.ReqPurchaseFromFamStore( pObtain.type, pObtain.id, 1, pSboxList, delegate( NetManager.ErrorCode pErrCode, List<ObtainObj> pObtains ) {
			UISceneController.Instance.TCPLoader( false );

			// On success, the obtained items are shown and a profile refresh event is dispatched.
			if( pErrCode == NetManager.ErrorCode.SUCCESS ) {
				PopGetItem popup = SingletonWithMono<PopupManager>.Instance.OpenPopup<PopGetItem>();
				popup.SetItem( pObtains );

				CustomEventManager.DispatchEvent(CustomEvt.REFRESH_PROFILE);
			} else {
				UISceneController.Instance.AlertBox( new AlertBox.AlertParam( AlertBox.AlertType.CONFIRM, new Vector2( 700, 400 ),
					NetTable.GetSystemTxt( pErrCode.ToString() ), 32,
					"message_btn_confirm", "message_btn_cancel" ), null );

				// After the error alert, this one code also triggers a fam info refresh.
				if( pErrCode == NetManager.ErrorCode.ERROR_FAM_NOT_JOIN )
					OnRefresh();
			}
		});
	}

	private void ShowCostumeBuyPopup( FamStoreItem pObtain, bool pIsSet ) {
		string itemID = pObtain.id;
		GameLib.UIHelper.PartsCostume partsCostume = UIHelper.GetCostumeType(itemID);
		ShopHelper.CostumeShopParam param = null;
		// The value passed to CostumeShopParam is the name of UIHelper.Money.fc, not the user's
		// sex.
		string sex = UIHelper.Money.fc.ToString();

		if( pIsSet ) {
			int setID;
			if( !int.TryParse( pObtain.id, out setID ) ) return;

			List<AvatarCostumeParam> setItemList = ShopHelper.GetSetItemList(setID);
			// A set is shown through one member item: the first item in the set whose parts equals
			// the set's top part.
			int partsInt = ShopHelper.GetSetItemTopParts(setID);
			UIHelper.PartsCostume topParts = (UIHelper.PartsCostume)partsInt;

			AvatarCostumeParam topPartsItem = null;
			for(int i=0; i<setItemList.Count; i++ ){
				if(setItemList[i].parts == topParts){
					topPartsItem = setItemList[i];
					break;
				}
			}
			if(topPartsItem != null) param = new ShopHelper.CostumeShopParam(topPartsItem, pObtain.revalue, sex);
		} else {
			BaseCostumeParam baseCostumeParam = BaseCostumeParam.GetCostumeParam(partsCostume, itemID);
			if(baseCostumeParam != null) param = new ShopHelper.CostumeShopParam(baseCostumeParam, pObtain.revalue, sex);
		}
		// Nothing opens if the set id, the top-part item or the costume lookup failed.
		if(param == null) return;

		PopItemBuy popup = SingletonWithMono<PopupManager>.Instance.OpenPopup<PopItemBuy>();
		popup.InitData(param, true);
	}

	private void OnRefresh() {
		CustomEventManager.DispatchEvent(CustomEvt.REFRESH_FAM_INFO);
	}
}
