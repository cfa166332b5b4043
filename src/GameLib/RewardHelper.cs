/*
 * Builds what a reward slot shows from an obtain type and a reward id: the item sprite, the
 * background sprite and colour, the name, and a caption for the amount or duration. GetRewardData
 * picks the sprite and name for each type from table lookups and resource loaders. Where a lookup
 * finds nothing, it puts in an empty name or a base rectangle sprite, then asks GetRewardCount for
 * the caption. GetRewardCount sends set and costume rewards to GetRewardDay, item and coupon
 * rewards to GetRewardTime, and every other type to format strings chosen by TEXT_TYPE. The other
 * helpers resolve a sprite alone, show or hide rows of reward slots, and wire an info button for
 * event boxes to a popup.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;

namespace GameLib
{
	public static class RewardHelper
	{
		/// <summary>
		/// Chooses which caption template GetRewardCount, GetRewardDay and GetRewardTime use. NONE,
		/// and any value without its own branch, goes to the generic wording.
		/// </summary>
		public enum TEXT_TYPE
		{
			NONE,
			QUEST,
			SUPRISE_STORE,
			MAILBOX,
			EXCHANGE_STORE,
			ATTEND,
			VIP_SHOP
		}

		public enum RewardStatus
		{
			NONE,
			ING,
			CLEAR
		}

		/// <summary>
		/// The single placeholder takes the reward id, so "rb" gives "cube_rb_image01". It is used
		/// only for money and energy icons when the text type is EXCHANGE_STORE.
		/// </summary>
		private static readonly string CUBE_IMAGE_KEY = "cube_{0}_image01";

		/// <summary>
		/// Compares with the case-sensitive string ==, so "n" maps to ING and "y" to CLEAR. Null,
		/// "Y", an empty string or any other value maps to NONE.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static RewardStatus GetStatus(string pStatusStr)
		{
			if (pStatusStr == null)
			{
				return RewardStatus.NONE;
			}
			if (!(pStatusStr == "n"))
			{
				if (pStatusStr == "y")
				{
					return RewardStatus.CLEAR;
				}
				return RewardStatus.NONE;
			}
			return RewardStatus.ING;
		}

		/// <summary>
		/// Fills a RewardData one type at a time, then replaces any missing name or sprite with a
		/// fallback so callers get neither as null. The caption is built last because several
		/// templates put the resolved name into the text.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static RewardData GetRewardData(UIHelper.ObtainType type, string rewardID, int? rewardQty, bool isBigSpr, TEXT_TYPE textType = TEXT_TYPE.NONE)
		{
			RewardData rewardData = new RewardData();
			// Set before the switch so every type keeps the BASIC background unless its branch
			// overrides it (set and costume do).
			rewardData.sprRewardBgFront = SprRefer.Instance.GetRewardBg(SprRefer.Slot_BG.BASIC);
			string text = string.Empty;
			// Stays null for every type except an item whose store entry is found. GetRewardCount
			// passes it on to GetRewardTime.
			int? pItemType = null;
			switch (type)
			{
			case UIHelper.ObtainType.money:
				// The exchange store shows a cube-store icon built from CUBE_IMAGE_KEY instead of
				// the usual money sprite. The name lookup is the same either way.
				if (textType == TEXT_TYPE.EXCHANGE_STORE)
				{
					rewardData.sprRewardItem = ResourceManager.LoadSpriteICO(UIHelper.GetIconPath(UIHelper.ICO.cubeStore, string.Format(CUBE_IMAGE_KEY, rewardID)));
				}
				else
				{
					rewardData.sprRewardItem = SprRefer.Instance.GetMoneySprite(rewardID, isBigSpr);
				}
				rewardData.strRewardName = NetTable.GetObjTxtTitle(UIHelper.GetObjectKeyWithUnderLine(UIHelper.ObtainType.money.ToString(), rewardID));
				break;
			case UIHelper.ObtainType.medal:
				text = UIHelper.GetIconPath(UIHelper.ICO.medal, rewardID);
				rewardData.sprRewardItem = ResourceManager.LoadSpriteICO(text);
				rewardData.strRewardName = NetTable.GetObjTxtTitle(UIHelper.GetObjectKeyWithUnderLine(UIHelper.ICO.medal.ToString(), rewardID));
				break;
			case UIHelper.ObtainType.energy:
				if (textType == TEXT_TYPE.EXCHANGE_STORE)
				{
					rewardData.sprRewardItem = ResourceManager.LoadSpriteICO(UIHelper.GetIconPath(UIHelper.ICO.cubeStore, string.Format(CUBE_IMAGE_KEY, rewardID)));
				}
				else
				{
					rewardData.sprRewardItem = SprRefer.Instance.GetEnergySprite(isBigSpr);
				}
				// The energy name is keyed by the type name alone; rewardID is not part of the
				// key.
				rewardData.strRewardName = NetTable.GetObjTxtTitle(type.ToString());
				break;
			case UIHelper.ObtainType.ticket:
			case UIHelper.ObtainType.gem:
			case UIHelper.ObtainType.box:
			{
				// Ticket rewards use the ticket icon set. Gem and box rewards both use the point
				// icon set, and the same ICO feeds the name key.
				UIHelper.ICO iCO = ((type == UIHelper.ObtainType.ticket) ? UIHelper.ICO.ticket : UIHelper.ICO.point);
				text = UIHelper.GetIconPath(iCO, rewardID);
				rewardData.sprRewardItem = ResourceManager.LoadSpriteICO(text);
				rewardData.strRewardName = NetTable.GetObjTxtTitle(UIHelper.GetObjectKeyWithUnderLine(iCO.ToString(), rewardID));
				rewardData.colorRewardBg = UIHelper.GetItemBgColor(rewardID);
				break;
			}
			case UIHelper.ObtainType.set:
			{
				// int.Parse throws FormatException if the set id is not numeric. The costume
				// lookup also takes the logged-in user's sex.
				int setID = int.Parse(rewardID);
				AvatarCostumeParam setCostumeData = NetTable.GetAvatarCostumeParamSetIDAndGenderAndNotEqualsRevalue(setID, NetManager.user.sex, 0);
				// If no costume is found, the sprite and name stay unset and get the generic
				// fallbacks after the switch.
				if (setCostumeData != null)
				{
					rewardData.sprRewardItem = ResourceManager.LoadSpriteICO(setCostumeData.iconPath);
					rewardData.strRewardName = setCostumeData.title;
					// Brand products get the BRAND slot background. All other costumes keep BASIC.
					rewardData.sprRewardBgFront = SprRefer.Instance.GetRewardBg((!ShopHelper.IsBrandProduct(setCostumeData.view)) ? SprRefer.Slot_BG.BASIC : SprRefer.Slot_BG.BRAND);
					rewardData.colorRewardBg = UIHelper.COLOR_COSTUME_BG;
				}
				break;
			}
			case UIHelper.ObtainType.costume:
			{
				RewardCostumeData rewardCostumeData = GetRewardCostumeData(rewardID);
				rewardData.SetCostumeData(rewardCostumeData);
				rewardData.colorRewardBg = UIHelper.COLOR_COSTUME_BG;
				break;
			}
			case UIHelper.ObtainType.coupon:
			{
				// Strips every non-digit from the id, and the first two characters become the icon
				// key prefix. For "ab7", the digits are "7", the prefix is "ab", and the D2
				// padding builds the name key with "07". Ids shorter than two characters make
				// Substring throw, and ids with no digits make int.Parse throw.
				string input = Regex.Replace(rewardID, "[^0-9]", string.Empty);
				string iconKey = UIHelper.GetObjectKeyWithUnderLine(rewardID.Substring(0, 2), input);
				rewardData.sprRewardItem = UIHelper.GetIconSprite(UIHelper.ICO.coupon, iconKey);
				rewardData.strRewardName = NetTable.GetObjTxtTitle(string.Format("coupon_{0}_{1:D2}", UIHelper.GetCouponTypeStr(rewardID), int.Parse(input)));
				break;
			}
			case UIHelper.ObtainType.item:
			{
				ItemStoreParam itemStoreParam = NetTable.GetItemStoreParam(rewardID);
				// If the store entry is missing, the sprite, the name and pItemType are all left
				// unset.
				if (itemStoreParam != null)
				{
					text = UIHelper.GetIconPath(UIHelper.ICO.item, itemStoreParam.thumb);
					rewardData.sprRewardItem = ResourceManager.LoadSpriteICO(text);
					rewardData.strRewardName = NetTable.GetObjTxtTitle(rewardID);
					pItemType = itemStoreParam.item_type;
				}
				break;
			}
			case UIHelper.ObtainType.ringmt:
			case UIHelper.ObtainType.ringob:
			{
				CoupleItemStoreParam coupleItemStoreParam = NetTable.GetCoupleItemStoreParam(rewardID);
				text = UIHelper.GetIconPath(UIHelper.ICO.ringMaterial, coupleItemStoreParam.couple_item_id);
				rewardData.sprRewardItem = ResourceManager.LoadSpriteICO(text);
				rewardData.strRewardName = NetTable.GetObjTxtTitle(UIHelper.GetObjectKeyWithUnderLine(type.ToString(), rewardID));
				// Only ring materials get an item background colour. Ring objects keep the
				// default.
				if (type == UIHelper.ObtainType.ringmt)
				{
					rewardData.colorRewardBg = UIHelper.GetItemBgColor(rewardID);
				}
				break;
			}
			case UIHelper.ObtainType.flower:
			{
				GardenItemParam gardenItemParam = NetTable.GetGardenItemParam(rewardID);
				rewardData.sprRewardItem = ResourceManager.LoadGardenObjectSprite(gardenItemParam.imgName);
				rewardData.strRewardName = NetTable.GetObjTxtTitle(rewardID);
				break;
			}
			case UIHelper.ObtainType.point:
			{
				// The composed key does double duty: it is both the icon file name and the
				// text-table key.
				text = UIHelper.GetObjectKeyWithUnderLine(UIHelper.ICO.point.ToString(), rewardID);
				rewardData.sprRewardItem = ResourceManager.LoadSpriteICO(UIHelper.GetIconPath(UIHelper.ICO.point, text));
				rewardData.strRewardName = NetTable.GetObjTxtTitle(text);
				break;
			}
			case UIHelper.ObtainType.ebox:
			case UIHelper.ObtainType.wbox:
			case UIHelper.ObtainType.sbox:
			{
				EventBoxParam eventBoxParam = NetTable.GetEventBoxParam(rewardID);
				rewardData.sprRewardItem = ResourceManager.LoadSpriteICO(UIHelper.GetIconPath(UIHelper.ICO.ebox, eventBoxParam.thumb));
				rewardData.strRewardName = NetTable.GetObjTxtTitle(rewardID);
				break;
			}
			case UIHelper.ObtainType.reform:
			{
				UIHelper.ICO reformIcon = UIHelper.ICO.reform;
				text = UIHelper.GetIconPath(reformIcon, rewardID);
				rewardData.sprRewardItem = ResourceManager.LoadSpriteICO(text);
				rewardData.strRewardName = NetTable.GetObjTxtTitle(UIHelper.GetObjectKeyWithUnderLine(reformIcon.ToString(), rewardID));
				rewardData.colorRewardBg = UIHelper.GetItemBgColor(rewardID);
				break;
			}
			case UIHelper.ObtainType.dgjump:
			{
				GradeJumpParam gradeJumpParam = NetTable.GetGradeJumpParam(rewardID);
				rewardData.sprRewardItem = ((gradeJumpParam == null) ? null : ResourceManager.LoadSpriteICO(UIHelper.GetIconPath(UIHelper.ICO.gradeJump, gradeJumpParam.thumb)));
				ObjectTextParam objectTextParam = NetTable.GetObjectTextParam(rewardID);
				// The name here comes from the description field of the object text entry, not
				// from GetObjTxtTitle. An empty string is used if the entry is missing.
				rewardData.strRewardName = ((objectTextParam == null) ? string.Empty : objectTextParam.des);
				break;
			}
			}
			// These fallbacks run for every type, including a type that matched no case.
			if (rewardData.strRewardName == null)
			{
				rewardData.strRewardName = string.Empty;
			}
			if (rewardData.sprRewardItem == null)
			{
				rewardData.sprRewardItem = SprRefer.Instance.GetBaseRect();
			}
			// Receives the name just resolved, so captions that embed the name match the slot.
			rewardData.strRewardAmount = GetRewardCount(type, rewardID, rewardQty, pItemType, textType, rewardData.strRewardName);
			return rewardData;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static Sprite GetRewardItemSprite(string rewardID)
		{
			// Works out the obtain type from the id itself, then uses the typed overload.
			UIHelper.ObtainType rewardType = UIHelper.IdToEnumObtain(rewardID);
			return GetRewardItemSprite(rewardType, rewardID);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static Sprite GetRewardItemSprite(string type, string rewardID)
		{
			// Converts the type string to an ObtainType before delegating.
			UIHelper.ObtainType rewardType = UIHelper.ToEnumObtain(type);
			return GetRewardItemSprite(rewardType, rewardID);
		}

		/// <summary>
		/// Follows the sprite choices of GetRewardData without building a name or caption. It has
		/// no exchange-store cube icon branch. Any type that yields no sprite gets the base
		/// rectangle.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static Sprite GetRewardItemSprite(UIHelper.ObtainType type, string rewardID, bool isBigSpr = false)
		{
			Sprite result = null;
			switch (type)
			{
			case UIHelper.ObtainType.money:
				result = SprRefer.Instance.GetMoneySprite(rewardID, isBigSpr);
				break;
			case UIHelper.ObtainType.energy:
				result = SprRefer.Instance.GetEnergySprite(isBigSpr);
				break;
			case UIHelper.ObtainType.ticket:
			case UIHelper.ObtainType.gem:
			case UIHelper.ObtainType.box:
			{
				UIHelper.ICO iconType = ((type == UIHelper.ObtainType.ticket) ? UIHelper.ICO.ticket : UIHelper.ICO.point);
				string iconPath = UIHelper.GetIconPath(iconType, rewardID);
				result = ResourceManager.LoadSpriteICO(iconPath);
				break;
			}
			case UIHelper.ObtainType.medal:
				result = ResourceManager.LoadSpriteICO(UIHelper.GetIconPath(UIHelper.ICO.medal, rewardID));
				break;
			case UIHelper.ObtainType.set:
			{
				int setID = int.Parse(rewardID);
				AvatarCostumeParam setCostumeData = NetTable.GetAvatarCostumeParamSetIDAndGenderAndNotEqualsRevalue(setID, NetManager.user.sex, 0);
				result = ResourceManager.LoadSpriteICO(setCostumeData.iconPath);
				break;
			}
			case UIHelper.ObtainType.costume:
			{
				RewardCostumeData rewardCostumeData = GetRewardCostumeData(rewardID);
				result = rewardCostumeData.sprRewardItem;
				break;
			}
			case UIHelper.ObtainType.coupon:
			{
				string input = Regex.Replace(rewardID, "[^0-9]", string.Empty);
				string iconKey = UIHelper.GetObjectKeyWithUnderLine(rewardID.Substring(0, 2), input);
				result = UIHelper.GetIconSprite(UIHelper.ICO.coupon, iconKey);
				break;
			}
			case UIHelper.ObtainType.item:
			{
				ItemStoreParam itemStoreParam = NetTable.GetItemStoreParam(rewardID);
				string iconPath = UIHelper.GetIconPath(UIHelper.ICO.item, itemStoreParam.thumb);
				result = ResourceManager.LoadSpriteICO(iconPath);
				break;
			}
			case UIHelper.ObtainType.ringmt:
			case UIHelper.ObtainType.ringob:
			{
				CoupleItemStoreParam coupleItemStoreParam = NetTable.GetCoupleItemStoreParam(rewardID);
				string iconPath = UIHelper.GetIconPath(UIHelper.ICO.ringMaterial, coupleItemStoreParam.couple_item_id);
				result = ResourceManager.LoadSpriteICO(iconPath);
				break;
			}
			case UIHelper.ObtainType.flower:
			{
				GardenItemParam gardenItemParam = NetTable.GetGardenItemParam(rewardID);
				result = ResourceManager.LoadGardenObjectSprite(gardenItemParam.imgName);
				break;
			}
			case UIHelper.ObtainType.point:
			{
				UIHelper.ICO types = UIHelper.ICO.point;
				string text = UIHelper.GetObjectKeyWithUnderLine(types.ToString(), rewardID);
				result = ResourceManager.LoadSpriteICO(UIHelper.GetIconPath(UIHelper.ICO.point, text));
				break;
			}
			case UIHelper.ObtainType.ebox:
			case UIHelper.ObtainType.wbox:
			case UIHelper.ObtainType.sbox:
			{
				EventBoxParam eventBoxParam = NetTable.GetEventBoxParam(rewardID);
				result = ResourceManager.LoadSpriteICO(UIHelper.GetIconPath(UIHelper.ICO.ebox, eventBoxParam.thumb));
				break;
			}
			case UIHelper.ObtainType.reform:
			{
				UIHelper.ICO iCO = UIHelper.ICO.reform;
				string iconPath = UIHelper.GetIconPath(iCO, rewardID);
				result = ResourceManager.LoadSpriteICO(iconPath);
				break;
			}
			case UIHelper.ObtainType.dgjump:
			{
				GradeJumpParam gradeJumpParam = NetTable.GetGradeJumpParam(rewardID);
				result = ((gradeJumpParam == null) ? null : ResourceManager.LoadSpriteICO(UIHelper.GetIconPath(UIHelper.ICO.gradeJump, gradeJumpParam.thumb)));
				break;
			}
			}
			if (result == null)
			{
				result = SprRefer.Instance.GetBaseRect();
			}
			return result;
		}

		/// <summary>
		/// Returns an empty string when there is no quantity. Otherwise set and costume rewards
		/// read the quantity as days, and item rewards read it as a duration measured in the given
		/// item type. Every other type gets a template chosen by pTextType.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static string GetRewardCount(UIHelper.ObtainType pObtainType, string pRewardId, int? rewardQty, int? pItemType, TEXT_TYPE pTextType = TEXT_TYPE.NONE, string pItemName = null)
		{
			string text = string.Empty;
			if (!rewardQty.HasValue)
			{
				return text;
			}
			switch (pObtainType)
			{
			case UIHelper.ObtainType.set:
			case UIHelper.ObtainType.costume:
				return GetRewardDay(rewardQty, pTextType, pItemName);
			case UIHelper.ObtainType.item:
				return GetRewardTime(rewardQty, pItemType, pTextType, pItemName);
			case UIHelper.ObtainType.coupon:
			{
				// A coupon quantity is a count of hours, and only the largest unit is shown. 50
				// hours becomes 2 days 2 hours, so it shows 2 as ItemDay. 5 hours shows 5 as
				// ItemHour. Zero returns an empty string. 26 hours shows only 1 day.
				TimeSpan timeSpan = new TimeSpan(rewardQty.Value, 0, 0);
				bool hasDays = timeSpan.Days > 0;
				if (!hasDays && timeSpan.Hours <= 0)
				{
					return text;
				}
				int? pTime = ((!hasDays) ? timeSpan.Hours : timeSpan.Days);
				int timeItemType = ((!hasDays) ? (int)ShopHelper.ItemType.ItemHour : (int)ShopHelper.ItemType.ItemDay);
				return GetRewardTime(pTime, timeItemType, pTextType, pItemName);
			}
			default:
				// In the surprise store, money uses template 2 for rv and template 1 for rb, sc
				// and fc. Any other money id, or an id that does not parse, leaves the caption
				// empty. Types not listed below, such as flower or point, also stay empty.
				if (pTextType == TEXT_TYPE.SUPRISE_STORE)
				{
					switch (pObtainType)
					{
					case UIHelper.ObtainType.money:
					{
						object moneyObj = GameUtil.ConvertEnumObjectDefaultNull<UIHelper.Money>(pRewardId);
						if (moneyObj == null)
						{
							break;
						}
						UIHelper.Money money = (UIHelper.Money)moneyObj;
						if (money == UIHelper.Money.rv)
						{
							text = string.Format(NetTable.GetUITxt("surpriseshop_buy_number_2"), pItemName, rewardQty);
						}
						else if (money == UIHelper.Money.rb || money == UIHelper.Money.sc || money == UIHelper.Money.fc)
						{
							text = string.Format(NetTable.GetUITxt("surpriseshop_buy_number_1"), pItemName, rewardQty);
						}
						break;
					}
					case UIHelper.ObtainType.energy:
					case UIHelper.ObtainType.ticket:
					case UIHelper.ObtainType.gem:
					case UIHelper.ObtainType.box:
					case UIHelper.ObtainType.medal:
					case UIHelper.ObtainType.ebox:
					case UIHelper.ObtainType.wbox:
					case UIHelper.ObtainType.reform:
					case UIHelper.ObtainType.sbox:
					case UIHelper.ObtainType.dgjump:
						text = string.Format(NetTable.GetUITxt("surpriseshop_buy_number_1"), pItemName, rewardQty);
						break;
					}
				}
				else if (pTextType == TEXT_TYPE.QUEST)
				{
					// Quest captions show only the quantity, never the name.
					text = string.Format(NetTable.GetUITxt("common_number1"), rewardQty);
				}
				else if (pTextType == TEXT_TYPE.VIP_SHOP)
				{
					text = $"{pItemName} {string.Format(NetTable.GetUITxt("common_number1"), rewardQty)}";
				}
				else
				{
					// rewardQty always has a value by this point, so only a negative quantity
					// gives an empty base. The text-type branches below may then replace this base
					// text.
					text = (((rewardQty.HasValue && rewardQty >= 0) ? string.Format(NetTable.GetUITxt("common_number3"), rewardQty) : string.Empty) ?? "");
					if (pTextType == TEXT_TYPE.EXCHANGE_STORE)
					{
						switch (pObtainType)
						{
						case UIHelper.ObtainType.medal:
						case UIHelper.ObtainType.money:
						case UIHelper.ObtainType.energy:
							// The n0 format adds group separators from the current culture, so
							// 12345 becomes "12,345 Name" under an English culture.
							text = $"{rewardQty:n0} {pItemName}";
							break;
						case UIHelper.ObtainType.ebox:
						case UIHelper.ObtainType.wbox:
						case UIHelper.ObtainType.reform:
						case UIHelper.ObtainType.sbox:
						case UIHelper.ObtainType.dgjump:
						case UIHelper.ObtainType.ticket:
						case UIHelper.ObtainType.gem:
						case UIHelper.ObtainType.box:
							text = string.Format(NetTable.GetUITxt("secretcube_shop_ticket"), pItemName, rewardQty);
							break;
						}
					}
					else if (pTextType == TEXT_TYPE.MAILBOX)
					{
						// The mailbox replaces the base text only for rv money. Other money, and
						// all other types, keep the common_number3 text.
						if (pObtainType == UIHelper.ObtainType.money)
						{
							object moneyObj = GameUtil.ConvertEnumObjectDefaultNull<UIHelper.Money>(pRewardId);
							if (moneyObj == null)
							{
								return text;
							}
							if ((UIHelper.Money)moneyObj == UIHelper.Money.rv)
							{
								text = string.Format(NetTable.GetUITxt("store_ruby_title"), rewardQty);
							}
						}
					}
					else if (pTextType == TEXT_TYPE.ATTEND)
					{
						// Both attend groups produce the same text. Types in neither group keep
						// the base caption.
						switch (pObtainType)
						{
						case UIHelper.ObtainType.medal:
						case UIHelper.ObtainType.money:
						case UIHelper.ObtainType.energy:
							text = $"{pItemName} {string.Format(NetTable.GetUITxt("common_number1"), rewardQty)}";
							break;
						case UIHelper.ObtainType.ebox:
						case UIHelper.ObtainType.wbox:
						case UIHelper.ObtainType.reform:
						case UIHelper.ObtainType.sbox:
						case UIHelper.ObtainType.dgjump:
						case UIHelper.ObtainType.ticket:
						case UIHelper.ObtainType.gem:
						case UIHelper.ObtainType.box:
							text = $"{pItemName} {string.Format(NetTable.GetUITxt("common_number1"), rewardQty)}";
							break;
						}
					}
				}
				break;
			}
			return text;
		}

		/// <summary>
		/// A day count of 0 shows the store_costume_purchase_365 text, and -1 gives an empty
		/// string. Any other value goes into the day template; for example, 7 with no text type
		/// formats mailbox_period_day with 7. A null pDay fails the == 0 test but passes != -1, so
		/// it is formatted as an empty placeholder.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static string GetRewardDay(int? pDay, TEXT_TYPE pTextType = TEXT_TYPE.NONE, string pItemName = null)
		{
			string result = string.Empty;
			if (pTextType == TEXT_TYPE.SUPRISE_STORE)
			{
				if (pDay == 0 && pDay.HasValue)
				{
					result = NetTable.GetUITxt("store_costume_purchase_365");
				}
				else if (pDay != -1)
				{
					result = string.Format(NetTable.GetUITxt("surpriseshop_buy_number_3"), pItemName, pDay);
				}
			}
			else if (pTextType == TEXT_TYPE.ATTEND)
			{
				if (pDay == 0 && pDay.HasValue)
				{
					result = $"{pItemName} {NetTable.GetUITxt("store_costume_purchase_365")}";
				}
				else if (pDay != -1)
				{
					result = $"{pItemName} {string.Format(NetTable.GetUITxt("mailbox_period_day"), pDay)}";
				}
			}
			else if (pTextType == TEXT_TYPE.VIP_SHOP)
			{
				if (pDay == 0 && pDay.HasValue)
				{
					result = string.Format(NetTable.GetUITxt("vipshop_write1"), pItemName, NetTable.GetUITxt("store_costume_purchase_365"));
				}
				else if (pDay != -1)
				{
					result = string.Format(NetTable.GetUITxt("vipshop_write3"), pItemName, pDay);
				}
			}
			else if (pDay == 0 && pDay.HasValue)
			{
				result = NetTable.GetUITxt("store_costume_purchase_365");
			}
			else if (pDay != -1)
			{
				result = string.Format(NetTable.GetUITxt("mailbox_period_day"), pDay);
			}
			return result;
		}

		/// <summary>
		/// Requires pItemType to have a value, because .Value throws InvalidOperationException
		/// otherwise. The starting text is the 365 string for zero or negative times, the number
		/// itself for positive times, and empty for a null time. The branches replace it for the
		/// item types they handle.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static string GetRewardTime(int? pTime, int? pItemType, TEXT_TYPE pTextType = TEXT_TYPE.NONE, string pItemName = null)
		{
			ShopHelper.ItemType itemType = (ShopHelper.ItemType)pItemType.Value;
			string text = ((pTime.HasValue && pTime <= 0) ? NetTable.GetUITxt("store_costume_purchase_365") : pTime.ToString());
			if (pTextType == TEXT_TYPE.SUPRISE_STORE)
			{
				switch (itemType)
				{
				case ShopHelper.ItemType.ItemDay:
					// This template gets the raw time, so a day item with time 0 shows 0 here
					// rather than the 365 text.
					text = string.Format(NetTable.GetUITxt("surpriseshop_buy_number_3"), pItemName, pTime);
					break;
				case ShopHelper.ItemType.ItemHour:
					text = string.Format(NetTable.GetUITxt("surpriseshop_buy_number_4"), pItemName, pTime);
					break;
				case ShopHelper.ItemType.ItemInf:
					text = $"{pItemName}\n{NetTable.GetUITxt("store_costume_purchase_365")}";
					break;
				}
			}
			else if (pTextType == TEXT_TYPE.VIP_SHOP)
			{
				switch (itemType)
				{
				case ShopHelper.ItemType.ItemHour:
					text = string.Format(NetTable.GetUITxt("vipshop_write2"), pItemName, pTime);
					break;
				case ShopHelper.ItemType.ItemDay:
					text = string.Format(NetTable.GetUITxt("vipshop_write3"), pItemName, pTime);
					break;
				default:
					// In the VIP shop, an item type other than hour or day shows only its name.
					text = pItemName;
					break;
				}
			}
			else if (pTextType == TEXT_TYPE.EXCHANGE_STORE || pTextType == TEXT_TYPE.ATTEND)
			{
				// The exchange store and attend share one template set: secretcube_shop_item for
				// hours and secretcube_shop_item_vip for days.
				switch (itemType)
				{
				case ShopHelper.ItemType.ItemHour:
					text = string.Format(NetTable.GetUITxt("secretcube_shop_item"), pItemName, pTime);
					break;
				case ShopHelper.ItemType.ItemDay:
					text = string.Format(NetTable.GetUITxt("secretcube_shop_item_vip"), pItemName, pTime);
					break;
				case ShopHelper.ItemType.ItemInf:
					text = $"{pItemName} {NetTable.GetUITxt("store_costume_purchase_365")}";
					break;
				}
			}
			else
			{
				switch (itemType)
				{
				case ShopHelper.ItemType.ItemDay:
					text = string.Format(NetTable.GetUITxt("mailbox_period_day"), pTime);
					break;
				case ShopHelper.ItemType.ItemHour:
					text = string.Format(NetTable.GetUITxt("item_buytime"), pTime);
					break;
				case ShopHelper.ItemType.ItemInf:
					text = NetTable.GetUITxt("store_costume_purchase_365");
					break;
				}
			}
			return text;
		}

		/// <summary>
		/// Splits the reward id into a costume part and a costume id. It returns null when no
		/// costume matches that pair; otherwise it loads the icon and chooses the BRAND or BASIC
		/// background.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static RewardCostumeData GetRewardCostumeData(string rewardID)
		{
			UIHelper.PartsCostume part = UIHelper.PartsCostume.none;
			string costumeID = UIHelper.GetCostumeID(rewardID, out part);
			BaseCostumeParam costumeParam = BaseCostumeParam.GetCostumeParam(part, costumeID);
			if (costumeParam == null)
			{
				return null;
			}
			Sprite rewardIcon = ResourceManager.LoadSpriteICO(costumeParam.iconPath);
			Sprite rewardBg = SprRefer.Instance.GetRewardBg((!ShopHelper.IsBrandProduct(costumeParam.view)) ? SprRefer.Slot_BG.BASIC : SprRefer.Slot_BG.BRAND);
			return new RewardCostumeData(rewardIcon, rewardBg, costumeParam.itemName);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void SetActiveAll(RewardBase[] pRewardBase, bool pActive)
		{
			// Every element must be non-null, because each one's GameObject is switched to the
			// same state.
			for (int i = 0; i < pRewardBase.Length; i++)
			{
				pRewardBase[i].gameObject.SetActive(pActive);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void UpdateRewardAllStrArray(RewardBase[] pRewardBase, string[] strRewards)
		{
			// Slot i is shown and updated only when strRewards has an entry at i. Extra strings
			// beyond the number of slots are ignored.
			for (int i = 0; i < pRewardBase.Length; i++)
			{
				bool hasString = i < strRewards.Length;
				pRewardBase[i].gameObject.SetActive(hasString);
				if (hasString)
				{
					// Runs after the slot is activated, so UpdateReward works on an active
					// GameObject.
					pRewardBase[i].UpdateReward(strRewards[i]);
				}
			}
		}

		/// <summary>
		/// Applies only to event, wbox and sbox boxes; for other types the button is hidden and its
		/// listeners are left as they are. For boxes, old listeners are cleared first so repeated
		/// calls do not stack handlers.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void SetButtonBoxInfo(Button pInfoButton, UIHelper.ObtainType pObtainType, string pRewardId, int? pRewardQty, bool eboxChildPopup, ref List<EventBoxParam> pSboxList, Action pOpenCallback = null, Action pObtatainCallback = null)
		{
			bool isBoxType = pObtainType == UIHelper.ObtainType.ebox || pObtainType == UIHelper.ObtainType.wbox || pObtainType == UIHelper.ObtainType.sbox;
			if (isBoxType)
			{
				EventBoxParam eboxParam = NetTable.GetEventBoxParam(pRewardId);
				pInfoButton.onClick.RemoveAllListeners();
				// Boxes whose reward_type is "reform" keep a visible button with no click handler.
				if (!eboxParam.reward_type.Equals("reform"))
				{
					pInfoButton.onClick.AddListener(delegate
					{
						// The lambda captures eboxParam and both callbacks. The popup opens as a
						// child when eboxChildPopup is set. It sets the open listener before Init
						// and the complete listener after, and hands Init a copy of the box's
						// obtain list made at click time.
						PopObtainInfo popObtainInfo = ((!eboxChildPopup)?SingletonWithMono<PopupManager>.Instance.OpenPopup<PopObtainInfo>() : SingletonWithMono<PopupManager>.Instance.OpenChildPopup<PopObtainInfo>());
						popObtainInfo.SetOpenListener(pOpenCallback);
						popObtainInfo.Init(pObtainType, eboxParam.view, eboxParam.eventbox_id, new List<NetData.ObtainObj>(eboxParam.GetObtainList()));
						popObtainInfo.SetCompleteListener(pObtatainCallback);
					});
				}
				if (pObtainType == UIHelper.ObtainType.sbox)
				{
					// Each sbox adds its param once per unit of quantity, so a quantity of 3 adds
					// three entries and a null quantity adds none. The list must not be null.
					for (int i = 0; pRewardQty.HasValue && i < pRewardQty.Value; i++)
					{
						pSboxList.Add(eboxParam);
					}
				}
			}
			pInfoButton.gameObject.SetActive(isBoxType);
		}
	}
}
