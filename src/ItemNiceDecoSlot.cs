/*
 * Shows one nice entry as a toggle in the parent's ToggleGroup, with its name, icon and an owned
 * mark, and reports every toggle change to SelectNiceItem on MainUIDecoShop.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using GameLib;
using NetData = GameLib.NetData;

public class ItemNiceDecoSlot : ScrollItem
{
	// Declaration of member

	[SerializeField] private Image outlineImage;
	[SerializeField] private Image itemImage;
	[SerializeField] private Text textItemName;
	[SerializeField] private Toggle button;
	[SerializeField] private GameObject objGetSign;

	// 親クラス
	private MainUIDecoShop shop;

	// いいねデータ
	KeyValuePair<string, string> nice_id;

	protected override void Awake()
	{
		// The listener is added once in Awake, so setting isOn in Init runs pressBtn whenever the
		// value changes, after shop is stored.
		button.onValueChanged.AddListener(pressBtn);
		button.group = transform.parent.GetComponent<ToggleGroup>();
	}
	public void Init(KeyValuePair<string, string> pNiceID, MainUIDecoShop pShop)
	{
		nice_id = pNiceID;

		if (shop == null)
			shop = pShop;

		textItemName.text = string.Format("{0}", nice_id.Key);
		itemImage.sprite = ResourceManager.LoadSpriteICO(string.Format("wonderful/nice_body{0}_{1}", nice_id.Value, nice_id.Key));
		// A slot is on when its key matches the user's current nice_s.
		button.isOn = NetManager.user.deco.nice_s.Equals(nice_id.Key);
		objGetSign.gameObject.SetActive(button.isOn);
	}

	/// <summary>
	/// Press Button（Decoration）
	/// </summary>
	private void pressBtn(bool pIsOn)
	{
		if (pIsOn)
		{
			outlineImage.color = ShopHelper.selectColor;
		}
		else
		{
			outlineImage.color = Color.clear;
		}

		if (shop == null)
			return;

		shop.SelectNiceItem(nice_id, pIsOn);
	}

}
