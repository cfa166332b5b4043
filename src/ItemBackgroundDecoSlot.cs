/*
 * Fills one scroll-list slot for a background decoration with its avatar background, owned, new
 * and hot markers and outline color. OnUpdate stores the param, item and shop, and pressBtn later
 * uses them to pass a selection to SelectDecoItem.
 */
using UnityEngine;
using UnityEngine.UI;
using GameLib;

public class ItemBackgroundDecoSlot : ScrollItem
{
	// Declaration of fields

	public AvatarBackground itemBg;
	public Image imgOutLine;
	public Toggle toggleItem;
	public GameObject objNew;
	public GameObject objHot;
	public GameObject objGetSign;

	private DecoShopParam itemParam;

	// デコレ情報
	private NetData.DecoItemProduct decoItem;

	// 親クラス
	private MainUIDecoShop shop;

	/// <summary>
	/// Update Item Info
	/// </summary>
	public void OnUpdate(DecoShopParam pParam, NetData.DecoItemProduct pItem, MainUIDecoShop pShop)
	{
		itemParam = pParam;

		decoItem = pItem;

		if (shop == null)
			shop = pShop;

		itemBg.SetData(pParam.deco_id, false, true);
		itemBg.StartEfeectMoveCheck();

		objGetSign.SetActive(NetManager.user.IsDecoSkinId(pParam.parts, pParam.deco_id));
		objNew.SetActive(decoItem != null && decoItem.IsNewBadge);
		objHot.SetActive(decoItem != null && decoItem.IsHotBadge);

		toggleItem.group = transform.parent.GetComponent<ToggleGroup>();

		// Listeners are cleared before isOn is restored, so matching the shop's current selection
		// does not call pressBtn; pressBtn is re-added at the end.
		toggleItem.onValueChanged.RemoveAllListeners();
		if (shop.selectShopPram != null)
		{
			// allowSwitchOff is true only while assigning, so this toggle can be turned off even
			// if it is the group's active one.
			toggleItem.group.allowSwitchOff = true;
			toggleItem.isOn = shop.selectShopPram.deco_id.Equals(pParam.deco_id);
			toggleItem.group.allowSwitchOff = false;
			UpdateSlotEdgeColor(toggleItem.isOn);
		}

		toggleItem.onValueChanged.AddListener(pressBtn);
	}

	/// <summary>
	/// Update Slot Edge Color 
	/// </summary>
	/// <param name="pIsOn"></param>
	private void UpdateSlotEdgeColor(bool pIsOn)
	{
		if (pIsOn)
			imgOutLine.color = ShopHelper.selectColor;
		else
			imgOutLine.color = decoItem == null ? Color.clear : ShopHelper.GetShopItemColor(decoItem.IsHotBadge, decoItem.IsNewBadge);
	}

	/// <summary>
	/// Press Button（Profile BackGround）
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
