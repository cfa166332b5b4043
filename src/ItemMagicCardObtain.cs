/*
 * Draws one row for an obtained shop item, with its name, icon, grade badge, set parts and
 * action-emote marker. It also wires an equip button that asks for a preview and a reinforce-info
 * button. OnUpdate stores the item, fills the visuals through UpdateBaseInfo and rebinds both
 * buttons. GetVehicleGrade supplies the badge only for costume parts v.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using GameLib;

public class ItemMagicCardObtain : ScrollItem {
	public Image imtBg;
	public Image imgItem;
	public Image imgGrade;
	public Text txtName;
	public GameObject[] objSetParts;
	public GameObject objActionEmot;

	public Button btnEquip;
	public Button btnReinforceInfo;

	private ShopHelper.CostumeShopParam shopItem;

	public Sprite[] sprGrade;

	public void OnUpdate(ShopHelper.CostumeShopParam pItem, PopMagicCardObtain.OnPreviewCallback pCallback, PopMagicCardObtain.OnReinforceInfoCallback pReinforceCallback = null) {
		shopItem = pItem;
		UpdateBaseInfo();
		// Listeners are removed first because a reused row would otherwise also fire the callbacks
		// of every item it showed before.
		btnEquip.onClick.RemoveAllListeners();
		btnEquip.onClick.AddListener(() => {
				if (pCallback != null) {
					pCallback(shopItem.gender, shopItem.parts, shopItem.itemID);
				}});
		btnReinforceInfo.onClick.RemoveAllListeners();
		// Reinforce info is only sent for costume items of parts v, the same case in which
		// UpdateBaseInfo shows this button.
		btnReinforceInfo.onClick.AddListener(() => { if (pItem.itemType == ShopHelper.CostumeType.costume && pItem.parts == UIHelper.PartsCostume.v && pReinforceCallback != null) { pReinforceCallback(shopItem.itemID); }});
	}

	// 바이크 등급 리턴.
	private int GetVehicleGrade() {
		RidingGradeParam param = NetTable.GetRidingGradeParam(shopItem.itemID);
		List<RidingGradeParam> list = NetTable.GetRidingGradeParamListType(param.set_type);
		list.Sort((x, y) => x.key.CompareTo(y.key));	// Key가 높을수록 +등급
		// The grade is the item's rank within its set type by ascending key: with keys 10, 20 and
		// 30 in the set, key 20 gives 1 and selects sprGrade[1].
		return list.IndexOf(param);
	}


	// 상세정보
	private void UpdateBaseInfo() {
		string text = "";
		string key = "";
		ObjectTextParam param = null;

		// The first switch gets the name for non-costume types and hides the badge and reinforce
		// button for them. Costumes only get their lookup key here and are finished in the second
		// switch.
		switch (shopItem.itemType) {
		case ShopHelper.CostumeType.costume:	key = UIHelper.GetObjectKeyWithUnderLine(shopItem.itemType.ToString(), shopItem.itemID);	break;
		case ShopHelper.CostumeType.pet:
		case ShopHelper.CostumeType.djbox:
		case ShopHelper.CostumeType.effect:
		case ShopHelper.CostumeType.emot:		key = shopItem.itemID;		param = NetTable.GetObjectTextParam(key);	text = param.title;		btnReinforceInfo.gameObject.SetActive(false);	imgGrade.gameObject.SetActive(false);	break;
		case ShopHelper.CostumeType.motion:		key = shopItem.itemID;		param = NetTable.GetObjectTextParam(key);	text = string.Format(NetTable.GetUITxt("store_motion_view"), param.title, param.des);	btnReinforceInfo.gameObject.SetActive(false);	imgGrade.gameObject.SetActive(false);	break;
		default:	key = string.Empty;		text = string.Empty;		btnReinforceInfo.gameObject.SetActive(false);	imgGrade.gameObject.SetActive(false);	break;
		}

		switch (shopItem.itemType) {
		case ShopHelper.CostumeType.costume:
			param = NetTable.GetObjectTextParam(key);
			text = param.title;

			btnReinforceInfo.gameObject.SetActive(shopItem.parts == UIHelper.PartsCostume.v);
			imgGrade.gameObject.SetActive(shopItem.parts == UIHelper.PartsCostume.v);
			if(shopItem.parts == UIHelper.PartsCostume.v) {
				imgGrade.sprite = sprGrade[GetVehicleGrade()];
			}
			break;
		}

		// Set 구성 부품 업데이트.
		shopItem.UpdateSetParts(objSetParts);

		// 이름
		txtName.text = text;
		// 아이콘
		imgItem.sprite = ResourceManager.LoadSpriteICO(shopItem.iconPath);
		// 액션 이몬
		objActionEmot.SetActive(shopItem.IsActionEmot);
	}

}
