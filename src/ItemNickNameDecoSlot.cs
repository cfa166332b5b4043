using UnityEngine;
using UnityEngine.UI;
using GameLib;

/// <summary>
/// Slot that previews a nickname style by drawing the player's own nickname with the item's
/// gradation.
/// </summary>
public class ItemNickNameDecoSlot : ScrollItem
{

	[SerializeField] private Gradation gradient;
	[SerializeField] private Text text;
	[SerializeField] private Image outlineImage;
	[SerializeField] private GameObject objNew;
	[SerializeField] private GameObject objHot;
	[SerializeField] private Toggle button;
	[SerializeField] private Canvas canvasGetSign;// Sorting layer of this canvas changes to back side depending on the inspector.
	// 本体データ情報
	private NetData.DecoItemProduct decoItem;

	private DecoShopParam itemParam;

	// 親クラス
	private MainUIDecoShop shop;

	/// <summary>
	/// Initial setting of this slot
	/// </summary>
	/// <param name="pShopParam"></param>
	public void Init(DecoShopParam pShopParam, NetData.DecoItemProduct pItem, MainUIDecoShop pShop)
	{
		decoItem = pItem;

		// DB情報を格納
		itemParam = pShopParam;

		if (shop == null)
			shop = pShop;

		text.text = NetManager.user.nickname;
		canvasGetSign.gameObject.SetActive(NetManager.user.IsDecoSkinId(pShopParam.parts, pShopParam.deco_id));
		// Turning override sorting off puts the owned-mark canvas behind the parent canvas.
		canvasGetSign.overrideSorting = false; // If this value is set "false", the sorting layer of this canvas changes to the back side of the canvas.
		objNew.SetActive(decoItem != null && decoItem.IsNewBadge);
		objHot.SetActive(decoItem != null && decoItem.IsHotBadge);

		// The group is taken from the parent, so this slot must sit directly under a ToggleGroup
		// object.
		button.group = transform.parent.GetComponent<ToggleGroup>();

		button.onValueChanged.RemoveAllListeners();
		if (shop.selectShopPram != null)
		{
			button.group.allowSwitchOff = true;
			button.isOn = shop.selectShopPram.deco_id.Equals(pShopParam.deco_id);
			button.group.allowSwitchOff = false;
			UpdateSlotEdgeColor(button.isOn);
		}

		button.onValueChanged.AddListener(pressBtn);

		// Create gradation
		gradient.text = text;
		// The gradation gets the owned-mark canvas only when the mark is visible; otherwise it
		// gets null.
		gradient.Init(itemParam.deco_id, canvasGetSign.gameObject.activeSelf == false ? null : canvasGetSign);
		gradient.SetViewPos(3.6f);
	}

	/// <summary>
	/// Update Slot Edge Color 
	/// </summary>
	/// <param name="pIsOn"></param>
	private void UpdateSlotEdgeColor(bool pIsOn)
	{
		if (pIsOn)
			outlineImage.color = ShopHelper.selectColor;
		else
			outlineImage.color = decoItem == null ? Color.clear : ShopHelper.GetShopItemColor(decoItem.IsHotBadge, decoItem.IsNewBadge);
	}

	/// <summary>
	/// Press Button（Decoration）
	/// </summary>
	private void pressBtn(bool pIsOn)
	{
		UpdateSlotEdgeColor(pIsOn);

		if (shop == null)
			return;

		if (pIsOn == false)
			return;

		shop.SelectDecoItem(decoItem, itemParam);
	}
}
