/*
 * Shows one secret-cube material slot with an undo button and an estimated reward amount, filled
 * from either a costume or a gem through the two OnUpdate overloads. Each overload stores the slot
 * index and rewires undo. For a filled slot it computes the estimate before UpdateItemImg sets the
 * background, icon and reward area. Costume estimates multiply a base value by a per-currency rate
 * and the days left, and gem estimates multiply a per-grade price by the material count.
 */
using System;
using GameLib;
using UnityEngine;
using UnityEngine.UI;

public class ItemCubeMat : MonoBehaviour {
	// Const Variable. 의상 예상획득 가격
	private readonly int CONST_COSTUME_VALUE_PERIOD = 3000; // 기간제
	private readonly int CONST_COSTUME_VALUE_INF = 6000; // 무기한

	private readonly int COSTUME_VALUE_DN = 5;  //소망의 별
	private readonly int COSTUME_VALUE_RB = 20; //솜사탕
	private readonly int COSTUME_VALUE_RB_LUX = 100; //솜사탕
	private readonly int COSTUME_VALUE_FC = 40; // 환희
	private readonly int COSTUME_VALUE_MG = 1;  //인연의 조각
	
	/// <summary>
	/// Costume IDs whose estimate is forced to 0.
	/// </summary>
	private static readonly string[] TUTORIAL_COSTUMES = { "fw8000", "mw8000" }; // 튜토리얼에서 의상 보상 무료 때문에 계산 따로 해줌.

	// Gem 예상획득 가격
	private readonly int MAX_GEM_GRADE_PASSION = 2; // 젬의 최대 등급. pg 최대 등급 lv2(보석세공사의꿈5개)

	/// <summary>
	/// Indexed by the gem key's final digit minus one.
	/// </summary>
	private readonly int[] GEM_VALUE = { 200, 500 }; // 젬1개가격 지우개 1조각기준, 젬2개가격 보석세공사의 꿈 기준
	
	public delegate void OnUndoCallback(int pIdx);

	// Private Value
	private OnUndoCallback onUndoCallback;

	// Inspector
	public Sprite sprEnable;
	public Sprite sprDisbale;

	public Sprite sprPassion;
	public Sprite sprConfidence;

	public Image imgBg;
	public Image imgItem;
	public Image imgGet;
	public Text txtGet;

	public GameObject objGet;

    public Button btnUndo;
	/// <summary>
	/// Read by the undo listeners at click time, so they report the index from the latest OnUpdate.
	/// </summary>
	private int matIdx;
    
    // Property
    public OnUndoCallback OnUndoListener {
        set { onUndoCallback = value; }
    }

    // Public Function
	public void OnUpdate(int pIdx, ShopHelper.CostumeShopParam pCostume = null) {
        matIdx = pIdx;

        btnUndo.onClick.RemoveAllListeners();
        btnUndo.onClick.AddListener(() => {
            // An empty slot ignores undo clicks.
            if (pCostume == null) {
                return;
            }

            if (onUndoCallback != null) {
                onUndoCallback(matIdx);
            }
        });

		string strIconPath = string.Empty;
		bool isEnable = pCostume != null;

		if (isEnable) {
			strIconPath = pCostume.iconPath;
			EstimateObtainByCostume(pCostume);
		}
		
		UpdateItemImg(isEnable, strIconPath);
	}

	public void OnUpdate(int pIdx, MainUISecretCube.GemMaterial pGem = null) {
		matIdx = pIdx;

		btnUndo.onClick.RemoveAllListeners();
		btnUndo.onClick.AddListener(() => {
			if (pGem == null) {
                return;
            }

            if (onUndoCallback != null) {
                onUndoCallback(matIdx);
            }
        });

		bool isEnable = pGem != null;
		string strIconPath = string.Empty;

		if (isEnable) {
			strIconPath = UIHelper.GetIconPath(UIHelper.ICO.gem, pGem.key);
			EstimateObtainByGem(pGem);
		}

		UpdateItemImg(isEnable, strIconPath);
	}

    // Private Function
	private void UpdateItemImg(bool pEnable = false, string pPath = "") {
		// A disabled slot hides the icon and the reward area, and the icon is loaded only when
		// enabled.
		imgBg.sprite = pEnable ? sprEnable : sprDisbale;

		imgItem.gameObject.SetActive(pEnable);

		if (pEnable) {
			imgItem.sprite = ResourceManager.LoadSpriteICO(pPath);
		}

		objGet.SetActive(pEnable);
	}

	private void UpdateEstimate(UIHelper.Money pMoney, int pEstimateValue) {
		txtGet.text = string.Format(NetTable.GetUITxt("common_number3"), pEstimateValue);
		// Only cs uses the confidence sprite, and every other currency uses the passion sprite.
		imgGet.sprite = pMoney == UIHelper.Money.cs ? sprConfidence : sprPassion;
	}

	private void EstimateObtainByCostume(ShopHelper.CostumeShopParam pItem) {
		string itemID = pItem.itemID;
		string expireDT = string.Empty;

		DateTime expTime = new DateTime();
		switch (pItem.itemType) {
			case ShopHelper.CostumeType.emot:
						NetData.Emoticon emoItem =	NetManager.invenCostume.GetEmoticonID(itemID);
						expireDT = emoItem == null ? string.Empty : emoItem.expire_dt;
						break;
			case ShopHelper.CostumeType.motion:
						NetData.Motion motionItem = NetManager.invenCostume.GetMotionID(itemID);
						expireDT = motionItem == null ? string.Empty : motionItem.expire_dt;
						break;
			case ShopHelper.CostumeType.costume:							
						NetData.Costume costumeItem = NetManager.invenCostume.GetCostumesID(itemID);
						expireDT = costumeItem == null ? string.Empty : costumeItem.expire_dt;
						break;
			case ShopHelper.CostumeType.djbox:
						NetData.DJBox djBoxItem = NetManager.invenCostume.GetDjBoxesID(itemID);
						expireDT = djBoxItem == null ? string.Empty : djBoxItem.expire_dt;
						break;
			case ShopHelper.CostumeType.pet:
						NetData.Pet petItem = NetManager.invenCostume.GetPetsID(itemID);
						expireDT = petItem == null ? string.Empty : petItem.expire_dt;
						break;
			case ShopHelper.CostumeType.effect:
				NetData.CostumeEffect effItme = NetManager.invenCostume.GetCostumeEffectsID(itemID);
				expireDT = effItme == null ? string.Empty : effItme.expire_dt;
				break;
			default:
						expireDT = string.Empty;
						break;
			}

        // An unowned item or unknown type returns without calling UpdateEstimate, so txtGet and
        // imgGet keep whatever they last showed.
        if (string.IsNullOrEmpty(expireDT)) {
			return;
		}

        int moneyRate = 0;
		int periodDay = 1;
		int baseValue = 0;

		UIHelper.Money moneyType = UIHelper.Money.cs;
		UIHelper.Money revalueType = UIHelper.ConvertToMoney(pItem.revalue_type);

		// sc and any unlisted currency leave the rate at 0, which makes the estimate 0.
		switch (revalueType) {
			case UIHelper.Money.dn:
				moneyRate = COSTUME_VALUE_DN;
				break;
			case UIHelper.Money.fc:
				moneyRate = COSTUME_VALUE_FC;
				break;
			case UIHelper.Money.mg:
				moneyRate = COSTUME_VALUE_MG;
				break;
			case UIHelper.Money.sc:
				break;
			case UIHelper.Money.rb:
								moneyRate = ShopHelper.IsBrandProduct(pItem.viewType) ? COSTUME_VALUE_RB_LUX : COSTUME_VALUE_RB;
					break;
		}

		if (DateTime.TryParse(expireDT, out expTime)) {
			TimeSpan timeSpan = expTime - NetManager.ServerTime;

			// Anything under 1.5 days, expired included, counts as 1 day, and longer spans are
			// rounded. For example, 7 days of an rb non-brand item gives 3000 * 20 * 7 = 420000
			// ct.
			periodDay = timeSpan.TotalDays < 1.5 ? 1 : Mathf.RoundToInt((float)timeSpan.TotalDays);
			moneyType = UIHelper.Money.ct;
			baseValue = CONST_COSTUME_VALUE_PERIOD;
		} else {
			// An unparsable expiry is valued once, at 6000 times the rate in cs; e.g. fc gives
			// 240000.
			moneyType = UIHelper.Money.cs;
			baseValue = CONST_COSTUME_VALUE_INF;
		}

		int estimateValue = Array.Exists(TUTORIAL_COSTUMES, x => x.Equals(itemID)) ? 0 : baseValue * moneyRate * periodDay;

		UpdateEstimate(moneyType, estimateValue);
	}

	private void EstimateObtainByGem(MainUISecretCube.GemMaterial pGem) {
		int idx = 0;
		int estimateValue = 0;

		// The key's last character picks the grade: '1' gives 200 per material in cs and '2' gives
		// 500 per material in fc. A non-digit leaves idx 0 and an estimate of 0 in cs.
		if (int.TryParse(pGem.key.Substring(pGem.key.Length - 1, 1), out idx)) {
			--idx;
			estimateValue = GEM_VALUE[idx] * pGem.matCount;
		}

		UpdateEstimate(idx + 1 >= MAX_GEM_GRADE_PASSION ? UIHelper.Money.fc : UIHelper.Money.cs, estimateValue);
	}
}
