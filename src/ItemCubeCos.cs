/*
 * Renders one secret-cube costume slot. OnUpdate with an item shows its background, name, icon,
 * badges and ownership ribbon; with null it shows the empty state. Clicking the button passes the
 * shown item to the callback set through OnSelectCallback. Every call resets the button listeners,
 * and UpdateBaseInfo resets the set-part markers, so an instance can be redrawn for another item.
 */
using System;
using GameLib;
using UnityEngine;
using UnityEngine.UI;

public class ItemCubeCos : ScrollItem {
    /* Private Value. */
    private MainUISecretCube.OnSelectCostume onSelectCallback;

    /* Inspector. */
    public GameObject objSlot;
    public GameObject objEmpty;
    public GameObject objAction;
    public GameObject objLic;
    public GameObject objMotion;

    public GameObject[] objSetParts;

    public Image imgBg;
    public Image imgItem;
    public Image imgRibbon;
    public Text txtName;
    public Text txtRemain;

    public Button btnSelect;
    
    /* Property. */
    public MainUISecretCube.OnSelectCostume OnSelectCallback {
        // The field is written only here and read when the button is clicked, so it may be
        // assigned before or after OnUpdate.
        set { onSelectCallback = value; }
    }
    
    /* Public Function. */
	public void OnUpdate(ShopHelper.CostumeShopParam pItem = null) {
		// A null item selects the empty slot, and the && short-circuits below keep the badge
		// checks from touching pItem in that case.
		bool isEnable = pItem != null;

		objSlot.SetActive(isEnable);
		objEmpty.SetActive(!isEnable);
		objLic.SetActive(isEnable && ShopHelper.IsLicenseProduct(pItem.viewType));
		objMotion.SetActive(isEnable && pItem.hasMotion);

		// Cleared on every call, the empty case included, so a slot redrawn for another item never
		// also fires the previous item's handler.
		btnSelect.onClick.RemoveAllListeners();

		if (isEnable) {
			// Magic gacha is checked before brand, so an item that matches both gets the MAGIC
			// background.
			imgBg.sprite = SprRefer.Instance.GetCostumeBg(ShopHelper.IsMagicGachaItem(pItem.viewType) ? SprRefer.Slot_BG.MAGIC : ShopHelper.IsBrandProduct(pItem.viewType) ? SprRefer.Slot_BG.BRAND : SprRefer.Slot_BG.BASIC);

			// The callback field is read at click time, not when the listener is added.
			btnSelect.onClick.AddListener(() => {
				if (onSelectCallback != null) {
					onSelectCallback(pItem);
				}
			});

			UpdateBaseInfo(pItem);

			UpdateRemainTime(pItem);
		} else {
			imgBg.sprite = SprRefer.Instance.GetCostumeBg(SprRefer.Slot_BG.BASIC);
		}
	}

    /* Private Function. */
    private void UpdateBaseInfo(ShopHelper.CostumeShopParam pItem) {
		string title = string.Empty;

		//검색용 Text Key
		string itemKey = string.Empty;
		ObjectTextParam textItem = null;

	    // Hides parts left over from a previously shown costume, because only costume items
	    // reapply them below.
	    ResetSetParts();

		// Types not listed leave the title empty. Costume text keys combine the type name and ID
		// through UIHelper, while the other types use the raw ID.
		switch (pItem.itemType) {
			case ShopHelper.CostumeType.pet:
			case ShopHelper.CostumeType.djbox:
			case ShopHelper.CostumeType.effect:
			case ShopHelper.CostumeType.emot:
			itemKey = pItem.itemID;
			textItem = NetTable.GetObjectTextParam(itemKey);
			title = textItem.title;
				break;
			case ShopHelper.CostumeType.costume:
				itemKey = UIHelper.GetObjectKeyWithUnderLine(pItem.itemType.ToString(), pItem.itemID);
				textItem = NetTable.GetObjectTextParam(itemKey);
			title = textItem.title;

			pItem.UpdateSetParts(objSetParts);
				break;
			case ShopHelper.CostumeType.motion:
				itemKey = pItem.itemID;
				textItem = NetTable.GetObjectTextParam(itemKey);
			// Motion titles fill a UI format string with the text entry's title and description.
			title = string.Format(NetTable.GetUITxt("store_motion_view"), textItem.title, textItem.des);
				break;
		}
		
		//Image
		txtName.text = title;

		imgItem.sprite = ResourceManager.LoadSpriteICO(pItem.iconPath);
		
		objAction.SetActive(pItem.IsActionEmot);
	}

	private void ResetSetParts() {
		for (int i = 0; i < objSetParts.Length; ++i) {
			objSetParts[i].SetActive(false);
		}
	}

	//상점에서 의상보유일에 따른 리본표시
	private void UpdateRemainTime(ShopHelper.CostumeShopParam pItem) {
		//상점 아이템정보에 남은날짜를 업데이트.
		string expireDT = string.Empty;

		DateTime today = new DateTime();

		NetData.Pet petItem;

		// Each type looks up its own inventory list, and an item the player does not own yields an
		// empty expiry string.
		switch (pItem.itemType) {
			case ShopHelper.CostumeType.costume:
					NetData.Costume costumeItem = NetManager.invenCostume.GetCostumesID(pItem.itemID);
				expireDT = costumeItem == null ? string.Empty : costumeItem.expire_dt;
					break;
			case ShopHelper.CostumeType.djbox:
					NetData.DJBox boxItem = NetManager.invenCostume.GetDjBoxesID(pItem.itemID);
				expireDT = boxItem == null ? string.Empty : boxItem.expire_dt;
					break;
			case ShopHelper.CostumeType.pet:
					petItem = NetManager.invenCostume.GetPetsID(pItem.itemID);
				expireDT = petItem == null ? string.Empty : petItem.expire_dt;
					break;
			case ShopHelper.CostumeType.effect:
				NetData.CostumeEffect effectItem = NetManager.invenCostume.GetCostumeEffectsID(pItem.itemID);
				expireDT = effectItem == null ? string.Empty : effectItem.expire_dt;
				break;
			case ShopHelper.CostumeType.emot:
				NetData.Emoticon emotItem = NetManager.invenCostume.GetEmoticonID(pItem.itemID);
				expireDT = emotItem == null ? string.Empty : emotItem.expire_dt;
				break;
			case ShopHelper.CostumeType.motion:
				NetData.Motion motionItem = NetManager.invenCostume.GetMotionID(pItem.itemID);
				expireDT = motionItem == null ? string.Empty : motionItem.expire_dt;
				break;
			default:
					expireDT = string.Empty;
					break;
			}
		
		// An item missing from the inventory, or an unknown type, clears the text and hides the
		// ribbon before returning early.
		if (string.IsNullOrEmpty(expireDT)) {
			txtRemain.text = string.Empty;
			imgRibbon.enabled = false;
			return;
		}

		imgRibbon.enabled = true;

		//무기한
		if (!DateTime.TryParse(expireDT, out today)) {
			// Reached when a non-empty expiry does not parse as a date: it shows the
			// store_costume_purchase_365 text and ribbon sprite -1, with no countdown.
			txtRemain.text = NetTable.GetUITxt("store_costume_purchase_365");
			imgRibbon.sprite = SprRefer.Instance.GetRemainDaySprites(-1);
			return;
		}

		//기간제(N일)
		TimeSpan timeSpan = today - NetManager.ServerTime;
		// Remaining time is measured against server time.
		float remainDay = (float)timeSpan.TotalDays;

		// One day or more shows a rounded day count and its matching ribbon, e.g. 2.6 days becomes
		// 3.
		if (remainDay >= 1) {
			int days = Mathf.RoundToInt(remainDay);
			txtRemain.text = string.Format(NetTable.GetUITxt("store_costume_period"), days);
			imgRibbon.sprite = SprRefer.Instance.GetRemainDaySprites(days);
			return;
		}

		// Under a day, the hours or minutes component is shown. For example, 5h30m left shows 5
		// hours, 0h45m shows 45 minutes, and anything at or past expiry shows the expired text.
		if (timeSpan.TotalHours >= 1) {
			txtRemain.text = string.Format(NetTable.GetUITxt("costume_period_time"), timeSpan.Hours);
		} else if (timeSpan.TotalSeconds > 0 && timeSpan.TotalHours < 1) {
			txtRemain.text = string.Format(NetTable.GetUITxt("costume_period_minute"), timeSpan.Minutes);
		} else if (timeSpan.TotalSeconds <= 0) {
			txtRemain.text = NetTable.GetUITxt("costume_period_over");
		}

		// Every case under one day, expired included, uses ribbon sprite 0.
		imgRibbon.sprite = SprRefer.Instance.GetRemainDaySprites(0);
	}
}
