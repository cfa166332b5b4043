/*
 * Shows one part of a decoration set: its skin image, price with currency icon, a coupon toggle
 * and a reset button. SetSkinType wires the callbacks. OnUpdateItem then fills the slot either
 * from a DecoSkinData, whose coupons and already-decorated state set the price and controls, or
 * from raw values through UpdateSlot. The callbacks read decoParam and partType when pressed, so
 * they report the latest update.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.Text.RegularExpressions;
using GameLib;

public class ItemDecoSetSlot : MonoBehaviour
{

	//--------------------------------variable--------------------------------

	public Image imgItem;
	public Image imgPrice;
	public Image imgDim;
	public Text txtPrice;
	public Toggle togCoupon;
	public Button btnReset;

	private UIHelper.PartsCostume partType;
	private MainUIDecoShop.DecoSkinData decoParam;

	//--------------------------------public--------------------------------

	public delegate void OnCouponCallback(MainUIDecoShop.DecoSkinData pDecoParam, bool pIsOn);
	public delegate void OnResetCallback(UIHelper.PartsCostume pPart);

	/// <summary>
	/// 種類毎のパーツIDを書き換え
	/// </summary>
	/// <param name="pTogGroup"></param>
	/// <param name="pCouponCallback"></param>
	/// <param name="pCallback"></param>
	public void SetSkinType(ToggleGroup pTogGroup, OnCouponCallback pCouponCallback,
	OnResetCallback pCallback)
	{
		togCoupon.group = pTogGroup;
		togCoupon.onValueChanged.RemoveAllListeners();
		// The handlers read the fields at press time, not when wired; a null callback makes the
		// press do nothing.
		togCoupon.onValueChanged.AddListener((isOn) =>
		{
			if (pCouponCallback != null)
				pCouponCallback(decoParam, isOn);
		});
		// Both controls start disabled; only the DecoSkinData overload of OnUpdateItem re-enables
		// the coupon toggle, while UpdateSlot sets only the reset button.
		togCoupon.interactable = false;

		btnReset.ClearAndAddListener(() =>
		{
			if (pCallback != null)
				pCallback(partType);
		});
		btnReset.interactable = false;
	}

	/// <summary>
	/// Set Sprite
	/// 公開部分
	/// ページ毎のParam渡し
	/// </summary>
	public void OnUpdateItem(MainUIDecoShop.DecoSkinData pDecoParam, Dictionary<string, int> pCouponDicList)
	{
		decoParam = pDecoParam;
		partType = decoParam.parts;

		// スキン名整理
		string IdName = Regex.Replace(decoParam.deco_id, "[^0-9]", string.Empty);

		// スキン差し替え
		imgItem.sprite = ResourceManager.LoadDecoSkin<Sprite>(string.Format("deco_{0}{1}.png",
		   MainUIDecoShop.PARTS_TO_DECOSKINS[partType].ToString().ToLower(), IdName));

		// 格納処理整理
		int resultPrice = decoParam.GetPriceAlreadyCheck(pCouponDicList);
		// A result of 0 or below swaps the icon to the rb money type; a price of 120 keeps the
		// item's revalue_type.
		imgPrice.sprite = SprRefer.Instance.GetMoneySprite(resultPrice > 0 ? decoParam.revalue_type : UIHelper.Money.rb.ToString(), false);
		txtPrice.text = string.Format(NetTable.GetUITxt("common_number3"), resultPrice);

		// An already-decorated part gets both controls disabled and the dim overlay shown; any
		// other part gets them enabled and the overlay hidden.
		btnReset.interactable = togCoupon.interactable
		= !decoParam.IsAlreadyDeco();
		imgDim.gameObject.SetActive(decoParam.IsAlreadyDeco());
	}

	/// <summary>
	/// OnUpdateItem 変則版
	/// </summary>
	/// <param name="pDecoId"></param>
	/// <param name="pPart"></param>
	/// <param name="pRevalue_Type"></param>
	/// <param name="pPrice"></param>
	/// <param name="pDefault"></param>
	public void OnUpdateItem(string pDecoId, UIHelper.PartsCostume pPart, string pRevalue_Type, int pPrice, bool pDefault)
	{
		UpdateSlot(pDecoId, pPart, pRevalue_Type, pPrice, pDefault);
	}

	/// <summary>
	/// スロットアップデート
	/// </summary>
	/// <param name="pDecoId"></param>
	/// <param name="pPart"></param>
	/// <param name="pRevalue_Type"></param>
	/// <param name="pPrice"></param>
	/// <param name="pDefault"></param>
	private void UpdateSlot(string pDecoId, UIHelper.PartsCostume pPart, string pRevalue_Type, int pPrice, bool pDefault)
	{
		partType = pPart;

		// スキン名整理
		string IdName = Regex.Replace(pDecoId, "[^0-9]", string.Empty);

		// スキン差し替え
		imgItem.sprite = ResourceManager.LoadDecoSkin<Sprite>(string.Format("deco_{0}{1}.png",
			MainUIDecoShop.PARTS_TO_DECOSKINS[partType].ToString().ToLower(), IdName));

		// 格納処理整理
		imgPrice.sprite = SprRefer.Instance.GetMoneySprite(pRevalue_Type, false);
		txtPrice.text = pPrice.ToString();
		// pDefault acts as the decorated state here: reset is disabled and the dim shown, but the
		// coupon toggle keeps its previous interactable state.
		btnReset.interactable = !pDefault;

		imgDim.gameObject.SetActive(pDefault);
	}


}
