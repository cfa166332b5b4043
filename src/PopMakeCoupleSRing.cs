/*
 * Popup for crafting a special couple ring: it shows the ring's name, description and bonus, fills
 * up to four material slots from the ring's recipe, and compares each slot against the player's
 * stored amount. It records the ruby or den price from the recipe so the make button can check the
 * player's balance. If the balance is short, it offers a store popup; otherwise it sends a
 * purchase request, then handles success or specific error codes. OnEnter zeroes the price and
 * clears button listeners, and InitData then sets both again, so OnEnter must run before InitData.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using GameLib;
using static GameLib.NetData;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public class PopMakeCoupleSRing : UIBasePopup
{
	/// <summary>
	/// Runs after a successful purchase, and also when the player confirms the ERROR_COUPLE_RING_10
	/// alert.
	/// </summary>
	private Action onPurchaseCompleteCallback;
	public CoupleRing ringScript;
	public Image[] imgBgs;
	public Image[] imgMats;
	public Text txtCpBonus;
	public Text[] txtMatCnts;
	public Image imgRevalue;
	public Text txtName;
	public Text txtDesc;
	public Text txtRevalue;
	public Button btnInfo;
	public Button btnMake;
	public Button btnClose;
	public Button[] btnRingMaterials;
	public RewardBase[] ringMaterialBases;
	/// <summary>
	/// Set by UpdateRingInfo and read by UpdateMaterial and the purchase request, which is why
	/// InitData updates the ring info before the materials.
	/// </summary>
	private CoupleRingParam ringParam;
	private int enchant;
	private int reqRuby;
	private int reqDen;
	private List<CoupleStorageData> coupleStorageList;
	/// <summary>
	/// Slot count; imgBgs, imgMats, ringMaterialBases and btnRingMaterials are indexed 0..3, so
	/// each needs at least four entries.
	/// </summary>
	private readonly int MAX_MATERIAL = 4;

	[MethodImpl(MethodImplOptions.NoInlining)]
	public void SetPurchaseCompleteListener(Action pCallback)
	{
		onPurchaseCompleteCallback = pCallback;
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	public override void OnEnter()
	{
		reqRuby = 0;
		reqDen = 0;
		SetIntearction();
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	public override void OnLeave()
	{
		base.OnLeave();
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	private void SetIntearction()
	{
		// Listeners are removed before being added so that entering the popup again does not stack
		// duplicate handlers.
		this.btnClose.onClick.RemoveAllListeners();
		this.btnClose.onClick.AddListener(SingletonWithMono<PopupManager>.Instance.ClosePopup);
		this.btnMake.onClick.RemoveAllListeners();
		this.btnMake.onClick.AddListener(OnMakeSpecialRing);
		for (int i = 0; i < btnRingMaterials.Length; i++)
		{
			this.btnRingMaterials[i].onClick.RemoveAllListeners();
		}
		// The info and material buttons are only cleared here; InitData and UpdateMaterial attach
		// their handlers, so calling this after InitData would leave those buttons without
		// handlers.
		this.btnInfo.onClick.RemoveAllListeners();
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	public void InitData(CoupleRingParam pCoupleRing, List<CoupleStorageData> pCoupleStorageList, GameLib.NetData.CoupleRing pRingInfo)
	{
		coupleStorageList = pCoupleStorageList;
		// The handler captures the arguments passed to InitData, so the info popup shows the ring
		// given here.
		btnInfo.onClick.AddListener(delegate
		{
			OnOpenRingInfo(pCoupleRing, pRingInfo);
		});
		UpdateRingInfo(pCoupleRing);
		UpdateMaterial(0);
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	private void OnOpenRingInfo(CoupleRingParam pParam, GameLib.NetData.CoupleRing pRingInfo)
	{
		var popup = SingletonWithMono<PopupManager>.Instance.OpenPopup<PopCoupleRingInfo>();
		popup.InitData(false, pParam, pRingInfo);
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	private void UpdateMaterial(int pEnchant)
	{
		CoupleSRingRecipeParam recipe = NetTable.GetCoupleSRingRecipeParam(ringParam.id);
		List<ObtainObj> matList = recipe.GetNeedMaterials(out ObtainObj obtain);
		// The recipe's second output is the price. It is always displayed, but only a money price
		// with id rb or dn is stored for the balance check in OnMakeSpecialRing.
		if (obtain != null)
		{
			this.imgRevalue.sprite = SprRefer.Instance.GetMoneySprite(obtain.id, false);
			this.txtRevalue.text = obtain.qty_days.ToString();
			if (UIHelper.ToEnumObtain(obtain.type) == UIHelper.ObtainType.money)
			{
				bool isRuby = obtain.id.Equals(UIHelper.Money.rb.ToString());
				bool isDen = obtain.id.Equals(UIHelper.Money.dn.ToString());
				if (isRuby)
				{
					reqRuby = obtain.qty_days;
				}
				if (isDen)
				{
					reqDen = obtain.qty_days;
				}
			}
		}
		for (int i = 0; i < MAX_MATERIAL; i++)
		{
			int idx = i;
			// Example: with two recipe materials, slots 0 and 1 are filled, and slots 2 and 3 are
			// grayed out with their reward views hidden.
			bool isNeedCheck = idx < matList.Count;
			this.imgBgs[idx].color = !isNeedCheck ? Color.gray : Color.white;
			this.ringMaterialBases[i].gameObject.SetActive(isNeedCheck);
			if (!isNeedCheck)
			{
				continue;
			}
			CoupleStorageData storageData = null;
			// This is a linear search that takes the first storage entry whose item_id matches; if
			// nothing matches, the owned count stays 0.
			for (int j = 0; j < coupleStorageList.Count; j++)
			{
				if (coupleStorageList[j].item_id.Equals(matList[idx].id))
				{
					storageData = coupleStorageList[j];
					break;
				}
			}
			int ownCnt = 0;
			if (storageData != null)
			{
				ownCnt = storageData.amount;
			}
			this.ringMaterialBases[i].UpdateReward(matList[idx], ownCnt);
			int needCnt = matList[idx].qty_days;
			// Example: if 5 are needed and 3 are owned, the slot image and background turn gray;
			// with 5 or more owned they stay white.
			bool isComplete = ownCnt >= needCnt;
			var color = !isComplete ? Color.gray : Color.white;
			this.imgMats[idx].color = color;
			this.imgBgs[idx].color = color;
			UIHelper.ObtainType giftType = UIHelper.ToEnumObtain(matList[idx].type);
			// Only ringmt and gem materials get a clickable detail button; i and idx are equal
			// here.
			this.btnRingMaterials[i].enabled = matList[i].type.Equals(UIHelper.ObtainType.ringmt.ToString()) || matList[i].type.Equals(UIHelper.ObtainType.gem.ToString());
			if (btnRingMaterials[i].enabled)
			{
				// The delegate captures this iteration's idx, giftType and ownCnt, so each button
				// opens the popup for its own material.
				btnRingMaterials[i].onClick.AddListener(delegate
				{
					UIHelper.ShowItemPopup(giftType, matList[idx].id, ownCnt);
				});
			}
		}
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	private void UpdateRingInfo(CoupleRingParam pCoupleRing)
	{
		enchant = 0;
		ringParam = NetTable.GetCoupleRingParam(pCoupleRing.id);
		this.ringScript.InitData(true, pCoupleRing.id, enchant);
		// Because enchant is reset to 0 above, the bonus shown equals base_bonus; for example,
		// base 10 with enchant_bonus 2 shows 10.
		var bonus = ringParam.base_bonus + (ringParam.enchant_bonus * enchant);
		this.txtCpBonus.text = string.Format(NetTable.GetUITxt("couple_ring_bonus"), bonus);
		ObjectTextParam param = NetTable.GetObjectTextParam(ringParam.id);
		this.txtName.text = param.title;
		this.txtDesc.text = param.des;
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	private void OnMakeSpecialRing()
	{
		// Ruby is checked first, so if both currencies are short, only the ruby charge popup
		// appears.
		if (reqRuby > NetManager.monetary.rb)
		{
			ShowChargePopup(true);
		}
		else if (reqDen > NetManager.monetary.dn)
		{
			ShowChargePopup(false);
		}
		else
		{
			// The loader is hidden in the response callback whether the request succeeds or fails.
			UISceneController.Instance.TCPLoader(true);
			NetManager.ReqPurchaseCoupleSpecialRing(ringParam.id, delegate(NetManager.ErrorCode pErrorCode)
			{
				UISceneController.Instance.TCPLoader(false);
				if (pErrorCode == NetManager.ErrorCode.SUCCESS)
				{
					if (onPurchaseCompleteCallback != null)
					{
						onPurchaseCompleteCallback();
					}
					CustomEventManager.DispatchEvent(CustomEvt.REFRESH_PROFILE);
					SingletonWithMono<PopupManager>.Instance.ClosePopup();
				}
				else
				{
					UISceneController.Instance.AlertBox(new AlertBox.AlertParam(AlertBox.AlertType.CONFIRM, new Vector2(700, 400), NetTable.GetSystemTxt(pErrorCode.ToString())), delegate(AlertBox.UserSelect pSelect)
					{
						// Any selection other than OK only dismisses the alert and leaves this
						// popup open.
						if (pSelect != AlertBox.UserSelect.OK)
						{
							return;
						}
						// Error codes not listed here leave this popup open after the alert.
						switch (pErrorCode)
						{
							case NetManager.ErrorCode.ERROR_COUPLE_NOT_6:
								SingletonWithMono<PopupManager>.Instance.ClosePopup();
								CustomEventManager.DispatchEvent(CustomEvt.REFRESH_COUPLE_INFO, MainUICouple.Category.NOT);
								break;
							case NetManager.ErrorCode.ERROR_COUPLE_RING_09:
							case NetManager.ErrorCode.ERROR_COUPLE_RING_11:
								SingletonWithMono<PopupManager>.Instance.ClosePopup();
								CustomEventManager.DispatchEvent(CustomEvt.REFRESH_COUPLE_INFO, MainUICouple.Category.COUPLE_RING, false);
								break;
							// Closes the popup and runs the completion callback as on success, but
							// without dispatching REFRESH_PROFILE.
							case NetManager.ErrorCode.ERROR_COUPLE_RING_10:
								SingletonWithMono<PopupManager>.Instance.ClosePopup();
								if (onPurchaseCompleteCallback != null)
								{
									onPurchaseCompleteCallback();
								}
								break;
						}
					});
				}
			});
		}
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	public void ShowChargePopup(bool isRuby)
	{
		string msg = isRuby ? NetTable.GetUITxt("ruby_lack") : NetTable.GetUITxt("den_lack");
		UIStore.IAP iapType = isRuby ? UIStore.IAP.RUBY : UIStore.IAP.DEN;
		UISceneController.Instance.AlertBox(new AlertBox.AlertParam(AlertBox.AlertType.SELECTABLE, new Vector2(700, 400), msg), delegate(AlertBox.UserSelect userSelect)
		{
			switch (userSelect)
			{
				case AlertBox.UserSelect.OK:
					// This popup is closed before the store opens; other selections leave it open.
					SingletonWithMono<PopupManager>.Instance.ClosePopup();
					UISceneController.Instance.SpwanStoreIAP(iapType);
					break;
			}
		});
	}
}
