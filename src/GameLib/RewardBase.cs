/*
 * Fills a reusable reward slot in the UI. Each UpdateReward overload unpacks a reward or cost
 * record into a type, an ID and amounts, and funnels it into UpdateObtainData. That method asks
 * RewardHelper.GetRewardData for a RewardData, stores it in rewardData, and copies its name,
 * amount, sprites and background colour into whichever optional Text, Image and Button references
 * are assigned. The info button is wired last through RewardHelper.SetButtonBoxInfo, which
 * receives sboxParamList by reference after it has been cleared.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using GameLib;

public class RewardBase : MonoBehaviour
{
#pragma warning disable 0649
	/// <summary>
	/// Every UI reference is optional; each method tests it with Unity's object truth check, so an
	/// unassigned or destroyed component is skipped instead of throwing.
	/// </summary>
	public Text txtRewardName;
	public Text txtRewardCount;
	public Image imgReward;
	public Image imgRewardBg;
	public Image imgRewardBgFront;
	public Button btnRewardInfo;

	/// <summary>
	/// Holds the RewardData from the latest UpdateObtainData call; Init and UpdateCustomData leave
	/// it unchanged.
	/// </summary>
	public GameLib.RewardData rewardData;
#pragma warning restore 0649

	/// <summary>
	/// Cleared on each update, then filled through the ref argument of SetButtonBoxInfo, so it
	/// stays empty when btnRewardInfo is not assigned.
	/// </summary>
	[HideInInspector]
	public List<EventBoxParam> sboxParamList = new List<EventBoxParam>();

	/// <summary>
	/// Blanks both texts and resets the background tint to white; sprites keep whatever the
	/// previous reward set.
	/// </summary>
	public void Init()
	{
		if (txtRewardName)
		{
			txtRewardName.text = string.Empty;
		}
		if (txtRewardCount)
		{
			txtRewardCount.text = string.Empty;
		}
		if (imgRewardBg)
		{
			imgRewardBg.color = Color.white;
		}
	}

	#region while combine Reward obtian Type or Nss.ItemData
	/// <summary>
	/// Derives the ObtainType from the trimmed ID itself, then passes that trimmed string on as the
	/// ID, leaving every later option at its default.
	/// </summary>
	public void UpdateReward(string rewardID, int? rewardQty = null)
	{
		string rewardType = rewardID.Trim();
		UIHelper.ObtainType type = UIHelper.IdToEnumObtain(rewardType, true, true);
		UpdateReward(type, rewardType, rewardQty);
	}

	/// <summary>
	/// Converts a string reward type with ToEnumObtain; this is the only public overload that
	/// forwards a text type and the open and obtain callbacks.
	/// </summary>
	public void UpdateReward(string rewardType, string rewardID, int? rewardQty = null, int? secondQty = null, bool isBigSpr = false, bool eboxChildPopup = false, RewardHelper.TEXT_TYPE textType = RewardHelper.TEXT_TYPE.NONE, System.Action pOpenCallback = null, System.Action pObtatainCallback = null)
	{
		UIHelper.ObtainType enumType = UIHelper.ToEnumObtain(rewardType);

		this.UpdateObtainData(enumType, rewardID, rewardQty, secondQty, isBigSpr, eboxChildPopup, textType, pOpenCallback, pObtatainCallback);
	}

	public void UpdateReward(UIHelper.ObtainType type, string rewardID, int? rewardQty = null, int? secondQty = null, bool isBigSpr = false, bool eboxChildPopup = false)
    {
		this.UpdateObtainData(type, rewardID, rewardQty, secondQty, isBigSpr, eboxChildPopup, textType: RewardHelper.TEXT_TYPE.NONE, null, null);
	}

	private void UpdateObtainData(UIHelper.ObtainType type, string rewardID, int? rewardQty, int? secondQty, bool isBigSpr, bool eboxChildPopup, RewardHelper.TEXT_TYPE textType = RewardHelper.TEXT_TYPE.NONE, System.Action pOpenCallback = null, System.Action pObtatainCallback = null)
	{
		this.rewardData = RewardHelper.GetRewardData(type, rewardID, rewardQty, isBigSpr, textType);

		// Cleared before the button step so parameters from a previous reward never carry over
		// into the new one.
		this.sboxParamList.Clear();

		if (txtRewardName)
		{
			txtRewardName.text = this.rewardData.strRewardName;
		}

		bool bSecond = secondQty.HasValue;
		if (txtRewardCount)
		{
			// With no secondQty the text comes from rewardData; with one, the vip_amount format
			// string receives rewardQty and secondQty as its two arguments.
			txtRewardCount.text = !bSecond ? this.rewardData.strRewardAmount : string.Format(NetTable.GetUITxt("vip_amount"), rewardQty, secondQty);

			// Red only when both amounts exist and the second exceeds the first: rewardQty 3 with
			// secondQty 5 turns red, 5 with 3 stays white.
			txtRewardCount.color = (bSecond && secondQty.HasValue && rewardQty.HasValue && secondQty.Value > rewardQty.Value) ? Color.red : Color.white;
		}
		if (imgReward)
		{
			imgReward.sprite = this.rewardData.sprRewardItem;
		}
		if (imgRewardBg)
		{
			imgRewardBg.color = this.rewardData.colorRewardBg;
		}
		if (imgRewardBgFront)
 		{
			imgRewardBgFront.sprite = this.rewardData.sprRewardBgFront;
		}
		if (btnRewardInfo)
        {
			RewardHelper.SetButtonBoxInfo(btnRewardInfo, type, rewardID, rewardQty, eboxChildPopup, ref this.sboxParamList, pOpenCallback, pObtatainCallback);
		}
	}

	//新的獲得polo選取單獨寫在這個 call以方便維護or防止事故發生
	public void UpdateCustomData(Sprite pItemSpr, string pItemCnt)
    {
		// Sets only the amount text and item sprite; name, backgrounds, button, rewardData and
		// sboxParamList stay as the last UpdateReward left them.
		if (txtRewardCount)
		{
			txtRewardCount.text = pItemCnt;
		}

		if (imgReward)
        {
			imgReward.sprite = pItemSpr;
		}
	}
	#endregion

	#region 消耗品資料
	/// <summary>
	/// Passes firstQty as the main amount and cost_number as secondQty, so both numbers show and
	/// the text turns red when cost_number is larger than firstQty.
	/// </summary>
	public void UpdateReward(CrownMaterialParam.CostParam pParam, int? firstQty)
    {
		this.UpdateReward(pParam.cost_type, pParam.cost_id, firstQty, pParam.cost_number, isBigSpr: true);
	}
	#endregion

	#region 屬於Data/Json的資料結構，在塞入物件play實例化id等等 塞在一起(改太多地方了，寫個wrapper來縫合)
	/// <summary>
	/// These wrappers differ only in which fields they read and which eboxChildPopup and textType
	/// flags they pass; every one sets isBigSpr. Here qty_days is the single amount, while the
	/// overload below shows firstQty and qty_days as a pair.
	/// </summary>
	public void UpdateReward(NetData.ObtainObj pParam)
	{
		this.UpdateReward(pParam.type, pParam.id, pParam.qty_days, isBigSpr: true);
	}

	public void UpdateReward(NetData.ObtainObj pParam, int? firstQty)
	{
		this.UpdateReward(pParam.type, pParam.id, firstQty, pParam.qty_days, isBigSpr: true);
	}

	public void UpdateReward(NetData.ObtainGacha pParam)
	{
		this.UpdateReward(pParam.type, pParam.id, pParam.qty_days, isBigSpr: true);
	}

	public void UpdateReward(NetData.ObtainQtyObj pParam)
	{
		this.UpdateReward(pParam.type, pParam.id, pParam.qty, isBigSpr: true);
	}

	public void UpdateReward(RecommendRewardItemParam.Obtain pParam)
	{
		this.UpdateReward(pParam.rewardType, pParam.rewardID, pParam.rewardQty, isBigSpr: true);
	}

    public void UpdateReward(QuestParam pParam)
	{
		this.UpdateReward(pParam.rewar_type, pParam.reward_id, pParam.reward_qty, isBigSpr: true, textType: RewardHelper.TEXT_TYPE.QUEST);
	}

	public void UpdateReward(GrowthPackageItemParam.Obtain pParam)
    {
		this.UpdateReward(pParam.rewardType, pParam.rewardID, pParam.rewardQty, isBigSpr: true);
	}

	public void UpdateReward(NetData.ScoreBattleRewardStatus.ScoreBattleReward pParam)
    {
		this.UpdateReward(pParam.reward_type, pParam.reward_id, pParam.reward_qty, isBigSpr: true);
	}

	public void UpdateReward(BmQuestParam.Obtain pParam)
	{
		this.UpdateReward(pParam.rewardType, pParam.rewardID, pParam.rewardQty, isBigSpr: true);
	}
	
	public void UpdateReward(NetData.SurpriseProduct.Product pParam)
    {
		this.UpdateReward(pParam.prod_type, pParam.prod_id, pParam.prod_qty, isBigSpr: true, eboxChildPopup: true, textType: RewardHelper.TEXT_TYPE.SUPRISE_STORE);
	}

	public void UpdateReward(NetData.MailObtainObj pParam)
	{
		this.UpdateReward(pParam.gift_type, pParam.gift_id, pParam.gift_qty, isBigSpr: true, textType: RewardHelper.TEXT_TYPE.MAILBOX);
	}

	public void UpdateReward(PopExchangeStore.ExchangeParam pParam)
	{
		this.UpdateReward(pParam.stockType, pParam.stockId, pParam.stockAmount, isBigSpr: true, eboxChildPopup: true, textType: RewardHelper.TEXT_TYPE.EXCHANGE_STORE);
	}

	public void UpdateReward(GuideMissionParam pParam)
	{
		this.UpdateReward(pParam.reward_type, pParam.reward_id, pParam.reward_qty, isBigSpr: true, textType: RewardHelper.TEXT_TYPE.SUPRISE_STORE);
	}

	public void UpdateReward(AttendParam pParam, System.Action pOpenCallback, System.Action pObtatainCallback)
	{
		this.UpdateReward(pParam.reward_type, pParam.reward_id, pParam.reward_qty, isBigSpr: true, eboxChildPopup: true, textType: RewardHelper.TEXT_TYPE.ATTEND, pOpenCallback: pOpenCallback, pObtatainCallback: pObtatainCallback);
	}

	public void UpdateReward(NetData.DateStoreProduct pProduct)
    {
		// Calls UpdateObtainData directly, so stock_type must already be an ObtainType and no
		// string conversion happens; no callbacks are passed.
		this.UpdateObtainData(pProduct.stock_type, pProduct.stock_id, pProduct.stock_amount, secondQty: null, isBigSpr: true, eboxChildPopup: true, textType: RewardHelper.TEXT_TYPE.EXCHANGE_STORE);
	}

	#endregion

}

// 各构件懓價的 Sprite / Color 等信息
namespace GameLib
{
	/// <summary>
	/// 本來所有資料都是雜揉一起 直接來個資料缺失或載入異常不堪設想
	/// 所以這裡創了另一個資料結構包住基本欄位的資料 以解決混亂不穩的情況
	/// </summary>
	public class RewardData : RewardCostumeData
	{
		//一般使用的資料結構 但在多數port項目類型中 基本上只會使用上面父類別的3個sprite資源物件 []其他都透過客製化區塊底下的新資料結構做隔離[]
		public string strRewardAmount;
		/// <summary>
		/// Starts white, the same tint Init restores, until it is overwritten.
		/// </summary>
		public Color colorRewardBg = Color.white;

		//客製化資料結構
		public void SetCostumeData(RewardCostumeData pCostumeData)
		{
			// Copies only the three inherited display fields; strRewardAmount and colorRewardBg
			// keep their current values.
			this.strRewardName = pCostumeData.strRewardName;
			this.sprRewardBgFront = pCostumeData.sprRewardBgFront;
			this.sprRewardItem = pCostumeData.sprRewardItem;
		}
	}

	/// <summary>
	/// 這個結構屬於客製化資料結構本身 額外資訊寫在子類別
	/// </summary>
	public class RewardCostumeData
    {
		//各Reward設計獨立 potol圖可以管控這邊的欄位來達成動態化
		public string strRewardName;
		public Sprite sprRewardItem;
		public Sprite sprRewardBgFront;

		/// <summary>
		/// Leaves the name and both sprites null.
		/// </summary>
		public RewardCostumeData() {}

		public RewardCostumeData(Sprite pRewardItem, Sprite pRewardBgFront, string pRewardName)
		{
			sprRewardItem = pRewardItem;
			sprRewardBgFront = pRewardBgFront;
			strRewardName = pRewardName;
		}
	}
}
