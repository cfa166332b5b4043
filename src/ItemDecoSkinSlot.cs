/*
 * Fills one slot in a per-part skin list: loads the skin sprite for the given skin type, shows
 * owned, new and hot markers, and syncs its toggle with the shop's current choice for that part in
 * partIdList. Turning the toggle on calls SelectDecoItemList, and the preview button calls
 * pressPreviewBtn, both with the param stored by the latest OnUpdate.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Text.RegularExpressions;
using GameLib;

public class ItemDecoSkinSlot : ScrollItem
{
	//------------------------------Parameter------------------------------

	public Image imgItem;
	public Image imgOutLine;
	public Toggle toggleItem;
	public GameObject objNew;
	public GameObject objHot;
	public GameObject objGetSign;

	// Button when large preview
	public Button btnPreview;

	private DecoShopParam itemParam;

	// デコレ情報
	private NetData.DecoItemProduct decoItem;

	// 親クラス
	private MainUIDecoShop shop;

	/// <summary>
	/// Update Item Info
	/// </summary>
	public void OnUpdate(DecoShopParam pParam, NetData.DecoItemProduct pItem, MainUIDecoShop pShop, UIHelper.DecoSkinType pDecoSkinType, ToggleGroup pTargetToggleGroup)
	{
		itemParam = pParam;

		decoItem = pItem;

		if (shop == null)
			shop = pShop;

		UpdateSlot(pDecoSkinType);

		objGetSign.SetActive(NetManager.user.IsDecoSkinId(pParam.parts, pParam.deco_id));
		objNew.SetActive(decoItem != null && decoItem.IsNewBadge);
		objHot.SetActive(decoItem != null && decoItem.IsHotBadge);

		toggleItem.group = pTargetToggleGroup;

		// Listeners are cleared before isOn is restored, so the sync does not call pressBtn and
		// re-select the item.
		toggleItem.onValueChanged.RemoveAllListeners();
		// A part with no entry, or a null entry, shows the slot as unselected.
		if (shop.partIdList.ContainsKey(pParam.parts) && shop.partIdList[pParam.parts] != null)
		{
			// allowSwitchOff is true only while assigning, so the toggle can be turned off even
			// when the group would keep one on.
			toggleItem.group.allowSwitchOff = true;
			toggleItem.isOn = shop.partIdList[pParam.parts].deco_id.Equals(pParam.deco_id);
			toggleItem.group.allowSwitchOff = false;
			UpdateSlotEdgeColor(toggleItem.isOn);
		}
		else
		{
			toggleItem.group.allowSwitchOff = true;
			toggleItem.isOn = false;
			toggleItem.group.allowSwitchOff = false;
			UpdateSlotEdgeColor(false);
		}

		toggleItem.onValueChanged.AddListener(pressBtn);

		btnPreview.ClearAndAddListener(PressPreviewBtn);
	}

	/// <summary>
	/// Update Slot
	/// </summary>
	/// <param name="pDecoSkinType"></param>
	private void UpdateSlot(UIHelper.DecoSkinType pDecoSkinType)
	{
		// Clean skin ID
		string idName = Regex.Replace(itemParam.deco_id, "[^0-9]", string.Empty);

		// Change skin
		imgItem.sprite = ResourceManager.LoadDecoSkin<Sprite>(string.Format("deco_{0}{1}.png",
			pDecoSkinType.ToString().ToLower(), idName));
	}

	/// <summary>
	/// Update Slot Edge Color 
	/// </summary>
	/// <param name="pIsOn"></param>
	private void UpdateSlotEdgeColor(bool pIsOn)
	{
		// An unselected slot shows a hot or new color from ShopHelper, or no outline when there is
		// no product data.
		if (pIsOn)
			imgOutLine.color = ShopHelper.selectColor;
		else
			imgOutLine.color = decoItem == null ? Color.clear : ShopHelper.GetShopItemColor(decoItem.IsHotBadge, decoItem.IsNewBadge);
	}

	/// <summary>
	/// Press Button（SkinID）
	/// </summary>
	private void pressBtn(bool pIsOn)
	{
		UpdateSlotEdgeColor(pIsOn);

		if (shop == null)
			return;

		// Only turning on selects; turning off just updates the outline.
		if (pIsOn == false)
			return;

		shop.SelectDecoItemList(decoItem, itemParam);
	}

	/// <summary>
	/// 大きい画像
	/// </summary>
	private void PressPreviewBtn()
	{
		if (shop == null)
			return;

		// Nothing happens if OnUpdate has not yet stored a shop.
		shop.pressPreviewBtn(itemParam);
	}
}
