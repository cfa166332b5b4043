/*
 * Fills one reused mailbox row for a gift mail and turns its claim button into a gift-claim
 * request. OnUpdate stores the gift and resets the row held in baseItem. It writes a source line
 * through GetMailBoxSourceString, lets rewardBase load the reward data, picks a Set* helper by
 * obtain type to write the description, then shows the remaining time. OnGet reads the gift and
 * type that OnUpdate stored, so it needs OnUpdate to have run first; depending on type it
 * dispatches REQUEST_GET_MAIL_GIFT at once or only after a popup or alert answers. A static
 * lookup, built on first use, maps a source key to the layout of the source line.
 */
using System;
using System.Collections.Generic;
using System.Text;
using GameLib;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using static GameLib.UIHelper;
using static GameLib.NetData;

public class ItemMailBoxGift : UIBehaviour
{
	/// <summary>
	/// Row widgets that this component writes into; the row is reused across gifts, so OnUpdate
	/// resets every value it shows.
	/// </summary>
	public ItemMailBoxBase baseItem;

	/// <summary>
	/// Last gift passed to OnUpdate; the claim lambdas read this field when they run, not when they
	/// are created, so a later OnUpdate changes what a pending popup sends.
	/// </summary>
	private MailObtainObj giftItem;

	// 수령처 키 -> 표시 방식 인덱스 (최초 1회 생성)
	private static Dictionary<string, int> sourceDictionary;

	/// <summary>
	/// Holds exception until OnUpdate parses gift_type; OnGet branches on it.
	/// </summary>
	private ObtainType giftType = ObtainType.exception;

	public void OnUpdate(MailObtainObj gift)
	{
		giftItem = gift;

		// 공통으로 적용되는 부분
		baseItem.ActivateObject(true);
		// Selection state and sequence are reset here because the row may still hold a previous
		// gift's values.
		baseItem.item_seq = gift.gift_seq;
		baseItem.bSelected = false;
		// Cleared first so a reused row runs OnGet once per click instead of once per past
		// OnUpdate.
		baseItem.btnGet.onClick.RemoveAllListeners();

		baseItem.btnGet.onClick.AddListener(OnGet);

		baseItem.txtMain.text = GetMailBoxSourceString(giftItem.source1, giftItem.source2, giftItem.source3);
		baseItem.txtDesc.color = Color.black;
		// Must run before the switch below: SetItem, SetCoupon, SetSetAndCostume and
		// SetMailCountItem read rewardData.strRewardName, and OnGet's dgjump path reads it later.
		baseItem.rewardBase.UpdateReward(giftItem);

		giftType = UIHelper.ToEnumObtain(giftItem.gift_type);

		// Cleared before the switch so that unhandled types, and helpers that write nothing, show
		// empty text instead of the previous gift's text.
		baseItem.txtDesc.text = string.Empty;

		// Any type not listed here leaves txtDesc.text empty.
		switch (giftType)
		{
			case ObtainType.costume:
			case ObtainType.set:
				SetSetAndCostume();
				break;
			case ObtainType.energy:
				SetEnergyItem();
				break;
			case ObtainType.money:
				SetGoodsItem();
				break;
			case ObtainType.ticket:
			case ObtainType.gem:
			case ObtainType.box:
			case ObtainType.ebox:
			case ObtainType.medal:
			case ObtainType.wbox:
			case ObtainType.reform:
			case ObtainType.sbox:
			case ObtainType.ringmt:
			case ObtainType.ringob:
			case ObtainType.dgjump:
				SetMailCountItem();
				break;
			case ObtainType.item:
				SetItem();
				break;
			case ObtainType.coupon:
				SetCoupon();
				break;
		}

		baseItem.txtGet.text = NetTable.GetUITxt("mailbox_receive");
		// Runs after bSelected was reset above, so the selection marker matches the cleared state.
		baseItem.UpdateSelectedObj();

		UpdateRemainTime();
	}

	/// <summary>
	/// Each path ends in a REQUEST_GET_MAIL_GIFT dispatch carrying giftItem, except when a table
	/// lookup returns null, which ends the click silently. The extra arguments are a flag that is
	/// true only for a WeddingCouple box view, a chosen-box list, and for dgjump a grade.
	/// </summary>
	void OnGet()
	{
		ObtainType type = giftType;

		switch (type)
		{
			case ObtainType.ebox:
			case ObtainType.wbox:
				{
					EventBoxParam eventBoxParam = NetTable.GetEventBoxParam(giftItem.gift_id);
					// Without a box entry for gift_id the click does nothing: no event and no
					// message.
					if (eventBoxParam == null)
						return;

					CustomEventManager.DispatchEvent(CustomEvt.REQUEST_GET_MAIL_GIFT, giftItem, eventBoxParam.view == EventBoxViewType.WeddingCouple);
					return;
				}

			case ObtainType.sbox:
				{
					EventBoxParam sboxParam = NetTable.GetEventBoxParam(giftItem.gift_id);
					if (sboxParam == null)
						return;

					// The contents must be chosen first; the claim is sent only from the popup
					// callback, together with the chosen list.
					PopObtainSelect popObtainSelect = SingletonWithMono<PopupManager>.Instance.OpenPopup<PopObtainSelect>();
					popObtainSelect.Init(giftItem.gift_id, giftItem.gift_qty, (List<SelectSbox> pSboxList) =>
					{
						CustomEventManager.DispatchEvent(CustomEvt.REQUEST_GET_MAIL_GIFT, giftItem, sboxParam.view == EventBoxViewType.WeddingCouple, pSboxList);
					});
					return;
				}
		}

		if (type == ObtainType.ticket)
		{
			// Only the ticket whose id equals the name of Ticket.ni opens the rename popup, and
			// the claim fires from its name callback without the new name. Any other ticket is
			// claimed at once.
			if (giftItem.gift_id.Equals(Ticket.ni.ToString()))
			{
				PopChangeName popChangeName = SingletonWithMono<PopupManager>.Instance.OpenPopup<PopChangeName>();
				popChangeName.Init(PopChangeName.Name_Type.nickTicket, NetManager.user.nickname, giftItem.gift_seq);
				popChangeName.SetRefreshNameListener((string pName) =>
				{
					CustomEventManager.DispatchEvent(CustomEvt.REQUEST_GET_MAIL_GIFT, giftItem);
				});
			}
			else
			{
				CustomEventManager.DispatchEvent(CustomEvt.REQUEST_GET_MAIL_GIFT, giftItem);
			}
			return;
		}

		if (type == ObtainType.dgjump)
		{
			GradeJumpParam gradeJumpParam = NetTable.GetGradeJumpParam(giftItem.gift_id);
			if (gradeJumpParam == null)
				return;

			// The confirmation text combines the reward name, the param's color and the title of
			// the target grade; nothing is claimed until that alert is confirmed.
			string strMsg = string.Format(NetTable.GetUITxt("dgjump_receive"), baseItem.rewardBase.rewardData.strRewardName, gradeJumpParam.color, NetTable.GetObjTxtTitle(gradeJumpParam.grade.ToString()));
			UISceneController.Instance.ShowAlertBox(AlertBox.AlertParam.alertParam_confirm_700_400.SetContents(strMsg), () =>
			{
				// 유저의 그레이드 체크
				if (NetManager.user.GetGrade() >= gradeJumpParam.grade)
				{
					// The user already holds the target grade or higher, so a second alert
					// explains the substitution, then a selection popup opens and the claim
					// carries the chosen list and no grade.
					strMsg = string.Format(NetTable.GetUITxt("dgjump_substitution"), baseItem.rewardBase.rewardData.strRewardName);
					UISceneController.Instance.ShowAlertBox(AlertBox.AlertParam.alertParam_confirm_700_400.SetContents(strMsg), () =>
					{
						PopObtainSelect popObtainSelect = SingletonWithMono<PopupManager>.Instance.OpenPopup<PopObtainSelect>();
						popObtainSelect.Init(giftItem.gift_id, giftItem.gift_qty, (List<SelectSbox> pSboxList) =>
						{
							CustomEventManager.DispatchEvent(CustomEvt.REQUEST_GET_MAIL_GIFT, giftItem, false, pSboxList);
						});
					});
				}
				else
				{
					// Below the target grade, the claim carries an empty list rather than null,
					// plus the grade to jump to.
					CustomEventManager.DispatchEvent(CustomEvt.REQUEST_GET_MAIL_GIFT, giftItem, false, new List<SelectSbox>(), gradeJumpParam.grade);
				}
			});
		}
		else// 일반
		{
			CustomEventManager.DispatchEvent(CustomEvt.REQUEST_GET_MAIL_GIFT, giftItem);
		}
	}

	void SetCoupon()
	{
		RewardData rewardData = baseItem.rewardBase.rewardData;
		// gift_qty is read as hours. For example, 50 becomes 2 days and 2 hours, and only "2" days
		// is shown. Below one hour (0 or less), txtDesc is left empty.
		TimeSpan span = new TimeSpan(giftItem.gift_qty, 0, 0);

		if (span.Days > 0)
		{
			// Days use the same text key that SetItem uses for day items, and hours the key for
			// hour items; 30 hours gives Days 1, so "1" is shown.
			baseItem.txtDesc.text = string.Format(NetTable.GetUITxt("mailbox_costume"), rewardData.strRewardName, span.Days);
		}
		else if (span.Hours > 0)
		{
			baseItem.txtDesc.text = string.Format(NetTable.GetUITxt("mailbox_item"), rewardData.strRewardName, span.Hours);
		}
	}

	void SetItem()
	{
		RewardData rewardData = baseItem.rewardBase.rewardData;

		// The store entry for gift_id decides the text through its item_type.
		ItemStoreParam param = NetTable.GetItemStoreParam(giftItem.gift_id);

		// A quantity of 0 or less shows the 365 store text in place of a number; 7 shows "7".
		string strPeriod = giftItem.gift_qty <= 0 ? NetTable.GetUITxt("store_costume_purchase_365") : giftItem.gift_qty.ToString();
		// Item types other than the three listed leave txtDesc empty.
		switch ((GameLib.ShopHelper.ItemType)param.item_type)
		{
			// ItemDay and ItemInf share the day text, and ItemHour uses the hour text; all three
			// get the same strPeriod.
			case ShopHelper.ItemType.ItemDay:
				baseItem.txtDesc.text = string.Format(NetTable.GetUITxt("mailbox_costume"), rewardData.strRewardName, strPeriod);
				break;
			case ShopHelper.ItemType.ItemHour:
				baseItem.txtDesc.text = string.Format(NetTable.GetUITxt("mailbox_item"), rewardData.strRewardName, strPeriod);
				break;
			case ShopHelper.ItemType.ItemInf:
				baseItem.txtDesc.text = string.Format(NetTable.GetUITxt("mailbox_costume"), rewardData.strRewardName, strPeriod);
				break;
		}
	}

	void SetSetAndCostume()
	{
		RewardData rewardData = baseItem.rewardBase.rewardData;

		// Three cases: 0 shows the 365 store text, -1 leaves the period empty, and any other value
		// prints its digits, so 30 gives "30" and -5 gives "-5".
		string strPeriod = string.Empty;
		if (giftItem.gift_qty == 0)
		{
			strPeriod = NetTable.GetUITxt("store_costume_purchase_365");
		}
		else if (giftItem.gift_qty != -1)
		{
			strPeriod = giftItem.gift_qty.ToString();
		}

		baseItem.txtDesc.text = string.Format(NetTable.GetUITxt("mailbox_costume"), rewardData.strRewardName, strPeriod);
	}

	void SetEnergyItem()
	{
		baseItem.txtDesc.text = string.Format(NetTable.GetUITxt("mailbox_energy"), giftItem.gift_qty);
	}

	void SetGoodsItem()
	{
		// A gift_id that matches none of these ids leaves txtDesc empty.
		if (giftItem.gift_id.Equals(Money.dn.ToString()))
		{
			baseItem.txtDesc.text = string.Format(NetTable.GetUITxt("mailbox_den"), giftItem.gift_qty);
		}
		else if (giftItem.gift_id.Equals(Money.rb.ToString()))
		{
			baseItem.txtDesc.text = string.Format(NetTable.GetUITxt("mailbox_ruby"), giftItem.gift_qty);
		}
		else if (giftItem.gift_id.Equals(Money.sc.ToString()))
		{
			baseItem.txtDesc.text = string.Format(NetTable.GetUITxt("mailbox_social"), giftItem.gift_qty);
		}
		else if (giftItem.gift_id.Equals(Money.rv.ToString()))
		{
			// The rv case reuses the ruby text but passes a prebuilt string: the voucher title,
			// then the quantity with group separators of the current culture, such as 12000
			// becoming "12,000" under an English culture.
			baseItem.txtDesc.text = string.Format(NetTable.GetUITxt("mailbox_ruby"), string.Format("{0} {1:n0}", NetTable.GetObjTxtTitle("rbvoucher"), giftItem.gift_qty));
		}
	}

	void SetMailCountItem()
	{
		RewardData rewardData = baseItem.rewardBase.rewardData;
		baseItem.txtDesc.text = string.Format(NetTable.GetUITxt("mailbox_count"), rewardData.strRewardName, giftItem.gift_qty);
	}

	void UpdateRemainTime()
	{
		// Remaining time is measured against server time, not device time.
		TimeSpan remainTimeSpan = giftItem.expire_dt - NetManager.ServerTime;

		// More than 1000 days left is shown as the 365 store text inside the day format, not as a
		// count.
		if (remainTimeSpan.TotalDays > 1000f)
		{
			baseItem.txtRemainTime.text = string.Format(NetTable.GetUITxt("mailbox_period_day"), (NetTable.GetUITxt("store_costume_purchase_365")));
			return;
		}

		// 기간에 따른 읽기
		if (remainTimeSpan.TotalDays >= 1.0f && remainTimeSpan.TotalDays <= 1000f)
		{
			// Rounds to the nearest day, so 2.6 days shows 3; Mathf.RoundToInt sends an exact half
			// to the even neighbour, so 2.5 shows 2.
			baseItem.txtRemainTime.text = string.Format(NetTable.GetUITxt("mailbox_period_day"), Mathf.RoundToInt((float)remainTimeSpan.TotalDays));
		}
		else if (remainTimeSpan.TotalHours >= 1.0f)
		{
			// Between one hour and one day, the hour and minute components are shown, such as 5
			// and 42 for 5h42m.
			baseItem.txtRemainTime.text = string.Format(NetTable.GetUITxt("mailbox_period_time"), remainTimeSpan.Hours, remainTimeSpan.Minutes);
		}
		else
		{
			// Under one hour only minutes are shown; a mail already past expiry also lands here,
			// with a Minutes value of zero or less.
			baseItem.txtRemainTime.text = string.Format(NetTable.GetUITxt("mailbox_period_minute"), remainTimeSpan.Minutes);
		}
	}

	/// <summary>
	/// source1 picks the layout, while source2 and source3 supply its values. The result is empty
	/// when source1 is null or unknown, or when a case finds no input of the shape it expects.
	/// </summary>
	private string GetMailBoxSourceString(string source1, string source2, string source3)
	{
		StringBuilder sb = new StringBuilder();
		// Used by cases 21 and 37 to build a text key from source2; source2 "abc" gives the key
		// "package_abc".
		string packageFormat = "package_{0}";

		String[] sourceSplit, scoreSplit;
		String rankingName = string.Empty;
		String placingText = string.Empty;

		int placing, lastPart, rangeStart, rangeEnd;

		if (source1 == null)
			return sb.ToString();

		// Built once and shared by every instance because the field is static; keys that share an
		// index get the same text.
		if (sourceDictionary == null)
		{
			Dictionary<string, int> dictionary = new Dictionary<string, int>(58);
			dictionary.Add("frg", 0);
			dictionary.Add("fgs", 0);
			dictionary.Add("fgc", 0);
			dictionary.Add("fgi", 0);
			dictionary.Add("fsr", 1);
			dictionary.Add("fgr", 1);
			dictionary.Add("fgd", 2);
			dictionary.Add("stb", 3);
			dictionary.Add("str", 4);
			dictionary.Add("atr", 5);
			dictionary.Add("natr", 6);
			dictionary.Add("ratr", 7);
			dictionary.Add("nqr", 8);
			dictionary.Add("rqr", 9);
			dictionary.Add("vip", 10);
			dictionary.Add("stf", 11);
			dictionary.Add("gmo", 12);
			dictionary.Add("gme", 13);
			dictionary.Add("gmi", 14);
			dictionary.Add("gmp", 15);
			dictionary.Add("rww", 16);
			dictionary.Add("rsd", 17);
			dictionary.Add("rss", 18);
			dictionary.Add("vdt", 19);
			dictionary.Add("mat", 20);
			dictionary.Add("imo", 21);
			dictionary.Add("ipk", 21);
			dictionary.Add("cpn", 22);
			dictionary.Add("erf", 23);
			dictionary.Add("fmc", 24);
			dictionary.Add("fms", 24);
			dictionary.Add("unr", 25);
			dictionary.Add("nfs", 26);
			dictionary.Add("bth", 27);
			dictionary.Add("btc", 28);
			dictionary.Add("fbh", 29);
			dictionary.Add("fbc", 30);
			dictionary.Add("cbh", 31);
			dictionary.Add("cbc", 32);
			dictionary.Add("sur", 33);
			dictionary.Add("wpw", 34);
			dictionary.Add("lpw", 35);
			dictionary.Add("far", 36);
			dictionary.Add("ire", 37);
			dictionary.Add("ghg", 38);
			dictionary.Add("msp", 39);
			dictionary.Add("nug", 40);
			dictionary.Add("nur", 41);
			dictionary.Add("est", 42);
			dictionary.Add("tur", 43);
			dictionary.Add("iae", 44);
			dictionary.Add("mgar", 45);
			dictionary.Add("utr", 46);
			dictionary.Add("dsp", 47);
			dictionary.Add("psp", 48);
			dictionary.Add("pspr", 49);
			dictionary.Add("dgur", 50);
			dictionary.Add("wtur", 51);
			sourceDictionary = dictionary;
		}

		int sourceIndex;
		// An unknown key yields an empty source line, not an error.
		if (!sourceDictionary.TryGetValue(source1, out sourceIndex))
			return sb.ToString();

		switch (sourceIndex)
		{
			case 0:
				sb.AppendFormat(NetTable.GetUITxt("mailbox_to_gift"), source2);
				break;
			case 1:
				sb.AppendFormat(NetTable.GetUITxt("mailbox_return_gift"), source2);
				break;
			case 2:
				sb.AppendFormat(NetTable.GetUITxt("mailbox_oneday_gift"), source2);
				break;
			case 3:

				// Only exactly three parts are used, and then just the second and third; "a-b-c"
				// passes b and c, while any other count falls back to the generic story text.
				sourceSplit = source2.Split('-');

				if (sourceSplit.Length == 3)
				{
					sb.AppendFormat(NetTable.GetUITxt("mailbox_story_full"), sourceSplit[1] /*에피소드명*/, sourceSplit[2] /*보상별명*/);
				}
				else
				{
					sb.AppendFormat(NetTable.GetUITxt("story_mail"));
				}
				break;

			case 4:

				// Same split as case 3 but with no fallback, so any part count other than three
				// leaves the line empty.
				sourceSplit = source2.Split('-');

				if (sourceSplit.Length == 3)
				{
					sb.AppendFormat(NetTable.GetUITxt("mailbox_story_onemore"), sourceSplit[1] /*에피소드명*/, sourceSplit[2] /*보상별명*/);
				}
				break;

			case 5:
				// Only source2 equal to "4" selects the daily attendance text.
				if (source2.Equals("4"))
				{
					sb.Append(NetTable.GetUITxt("mailbox_attendance_daily"));
				}
				else
				{
					sb.Append(NetTable.GetUITxt("mailbox_attendance"));
				}
				break;

			case 6:
				sb.Append(NetTable.GetUITxt("mailbox_newattendance"));
				break;

			case 7:
				sb.Append(NetTable.GetUITxt("mailbox_returnattendance"));
				break;

			case 8:
				sb.Append(NetTable.GetUITxt("guidemission_pop_reward_00"));
				break;

			case 9:
				sb.Append(NetTable.GetUITxt("guidemission_pop_reward_01"));
				break;

			case 10:
				{
					//vip등급
					int vip = 0;

					// A non-numeric source2 leaves the line empty.
					if (int.TryParse(source2, out vip))
						sb.AppendFormat(NetTable.GetUITxt("mailbox_vip"), VipHelper.GetVipName(vip), VipHelper.GetVipNameIdx(vip));

					break;
				}

			case 11:
				//스토리 제목
				sb.AppendFormat(NetTable.GetUITxt("mailbox_story_gift"), source2);
				break;

			case 12:
				//1:1문의 답변
				sb.Append(NetTable.GetUITxt("mailbox_gmquestion"));
				break;

			case 13:

				// A non-empty source2 is shown verbatim instead of the default event text.
				if (!string.IsNullOrEmpty(source2))
				{
					sb.Append(source2);
				}
				else
				{
					sb.Append(NetTable.GetUITxt("mailbox_gmevent"));
				}
				break;

			case 14:
				//점검
				sb.Append(NetTable.GetUITxt("mailbox_serverdown"));
				break;

			case 15:
				//푸쉬메세지
				sb.Append(NetTable.GetUITxt("mailbox_gmpush"));
				break;

			case 16:
			case 17:
			case 18:
				{
					// 예) "sp:4:1", "sp:1:2~9" 형태
					sourceSplit = source3.Split(':');

					// Any shape other than three colon-separated parts leaves the line empty.
					if (sourceSplit.Length != 3)
						break;

					// An unknown prefix leaves rankingName empty, but the line is still built.
					if (sourceSplit[0].Equals("sp"))
						rankingName = NetTable.GetUITxt("ranking_story");
					else if (sourceSplit[0].Equals("bp"))
						rankingName = NetTable.GetUITxt("ranking_dancinghall");
					else if (sourceSplit[0].Equals("exp"))
						rankingName = NetTable.GetUITxt("ranking_level");
					else if (sourceSplit[0].Equals("cp"))
						rankingName = NetTable.GetUITxt("ranking_couple");
					else if (sourceSplit[0].Equals("fp"))
						rankingName = NetTable.GetUITxt("ranking_fam");

					// When both the middle and last parts are integers, the middle part is the
					// single placing ("sp:4:1" gives 4). Otherwise the last part is read as a
					// range ("2~9" gives 2 and 9). If it fits neither, placingText stays empty.
					if (int.TryParse(sourceSplit[2], out lastPart) && int.TryParse(sourceSplit[1], out placing)) // 단일
						placingText = string.Format(NetTable.GetUITxt("ranking_placing1"), placing);
					else
					{
						scoreSplit = sourceSplit[2].Split('~');

						if (scoreSplit.Length == 2 && int.TryParse(scoreSplit[0], out rangeStart) && int.TryParse(scoreSplit[1], out rangeEnd))  // 랭킹
							placingText = string.Format(NetTable.GetUITxt("ranking_placing6"), rangeStart, rangeEnd);
					}

					string rankKey;
					// The index picks the wording: 16 uses the weekly text, 17 the first season
					// text, and 18 the second.
					if (sourceIndex == 16)
						rankKey = "mailbox_rank_week";
					else if (sourceIndex == 17)
						rankKey = "mailbox_rank_season1";
					else
						rankKey = "mailbox_rank_season2";

					sb.AppendFormat(NetTable.GetUITxt(rankKey), rankingName, placingText);
					break;
				}

			case 19:
				{
					int vip = 0;

					// Same parsing as case 10, with a different text key.
					if (int.TryParse(source2, out vip))
						sb.AppendFormat(NetTable.GetUITxt("mailbox_vip1"), VipHelper.GetVipName(vip), VipHelper.GetVipNameIdx(vip));

					break;
				}

			case 20:
				sb.Append(NetTable.GetUITxt("mailbox_fam_attend"));
				break;

			case 21:
				sb.Append(NetTable.GetUITxt(string.Format(packageFormat, source2)));
				break;

			case 22:
				sb.Append(NetTable.GetUITxt("mailbox_coupon"));
				break;

			case 23:
				sb.AppendFormat(NetTable.GetUITxt("mailbox_fam_gift"), source2);
				break;

			case 24:
				sb.AppendFormat(NetTable.GetUITxt("magic_from"), source2);
				break;

			case 25:
				sb.Append(NetTable.GetUITxt("mailbox_vote_reward"));
				break;

			case 26:
				sb.AppendFormat(NetTable.GetUITxt("mailbox_votegift"), source2);
				break;

			case 27:
				// Cases 27, 29 and 31 share one text and differ only in the PvpMode used to look
				// up the crew key; 28, 30 and 32 show a group title instead.
				sb.AppendFormat(NetTable.GetUITxt("mailbox_battleparty_npc"), UIHelper.GetCrewNPCKey(source2, source3, UIHelper.PvpMode.BATTLE_PARTY));
				break;

			case 28:
				sb.AppendFormat(NetTable.GetUITxt("mailbox_battleparty"), NetTable.GetObjTxtTitle(UIHelper.GetCrewGroupKey(source2, UIHelper.PvpMode.BATTLE_PARTY)));
				break;

			case 29:
				sb.AppendFormat(NetTable.GetUITxt("mailbox_battleparty_npc"), UIHelper.GetCrewNPCKey(source2, source3, UIHelper.PvpMode.FAM_BATTLE_PARTY));
				break;

			case 30:
				sb.AppendFormat(NetTable.GetUITxt("mailbox_fambattleparty"), NetTable.GetObjTxtTitle(UIHelper.GetCrewGroupKey(source2, UIHelper.PvpMode.FAM_BATTLE_PARTY)));
				break;

			case 31:
				sb.AppendFormat(NetTable.GetUITxt("mailbox_battleparty_npc"), UIHelper.GetCrewNPCKey(source2, source3, UIHelper.PvpMode.COUPLE_BATTLE_PARTY));
				break;

			case 32:
				sb.AppendFormat(NetTable.GetUITxt("mailbox_couplebattleparty"), NetTable.GetObjTxtTitle(UIHelper.GetCrewGroupKey(source2, UIHelper.PvpMode.COUPLE_BATTLE_PARTY)));
				break;

			case 33:
				// 깜짝이벤트
				sb.Append(NetTable.GetUITxt("mailbox_surprise"));
				break;

			case 34:
				sb.Append(NetTable.GetUITxt("mailbox_weddingparty_watch_reward"));
				break;

			case 35:
				sb.Append(NetTable.GetUITxt("mailbox_loveparty_watch_reward"));
				break;

			case 36:
				sb.Append(NetTable.GetUITxt("fashionista_audition_vote_gift_reward"));
				break;

			case 37:
				sb.Append(NetTable.GetUITxt(string.Format(packageFormat, source2)));
				break;

			case 38:
				sb.Append(NetTable.GetUITxt("mailbox_garden_reward"));
				break;

			case 39:
				sb.AppendFormat(NetTable.GetUITxt("mailbox_fambenefit_reward"), source2);
				break;

			case 40:
				sb.Append(NetTable.GetUITxt("mailbox_tuto"));
				break;

			case 41:
				// 추천인 보상
				sb.Append(NetTable.GetUITxt("mailbox_recommender_gift"));
				break;

			case 42:
				{
					EventStoryParam param = null;
					// Linear scan for the first event story whose episode, as a string, equals
					// source2; its heroine completes the text key, and no match leaves the line
					// empty.
					List<EventStoryParam> paramList = NetTable.GetEventStoryList();

					for (int i = 0; i < paramList.Count; i++)
					{
						if (paramList[i].episode.ToString().Equals(source2))
						{
							param = paramList[i];
							break;
						}
					}

					if (param != null)
						sb.Append(NetTable.GetUITxt(string.Format("mailbox_event_{0}", param.heroine)));

					break;
				}

			case 43:
				//대회 관련
				sourceSplit = source3.Split(':');

				// Needs exactly four colon-separated parts: the first and last are shown as given,
				// and the middle two go through TournamentHelper. Case 51 has the same shape with
				// a different key.
				if (sourceSplit.Length == 4)
				{
					sb.Append(string.Format(NetTable.GetUITxt("mailbox_gm_tournament"),
						sourceSplit[0],
						TournamentHelper.GetTournamentTypeToString(sourceSplit[1]),
						TournamentHelper.GetTeamToString(sourceSplit[2]),
						sourceSplit[3]));
				}

				break;

			case 44: //스토어 - VIP 누적 보상
				sb.AppendFormat(NetTable.GetUITxt("store_accrue_01"));
				break;

			case 45: //카드 - VIP 누적 보상
				sb.AppendFormat(NetTable.GetUITxt("magic_accumulate_mail"));
				break;

			case 46: //VIP 대회 추천보상
				sourceSplit = source3.Split(':');
				// Needs exactly two colon-separated parts, both shown as given.
				if (sourceSplit.Length == 2)
				{
					sb.Append(string.Format(NetTable.GetUITxt("user_tournament_information_87"), sourceSplit[0], sourceSplit[1]));
				}

				break;

			case 47:
				// Any sex other than MALE selects the _00 text.
				sb.Append(NetTable.GetUITxt(!NetManager.user.sex.Equals(AVATAR_GENDER.MALE)
					? "dancinghall_gameroom_date_08_00"
					: "dancinghall_gameroom_date_08_01"));
				break;

			case 48:
				sb.Append(NetTable.GetUITxt("plusstore_02"));
				break;

			case 49:
				sb.Append(NetTable.GetUITxt("plusstore_03"));
				break;

			case 50: //그레이드 관련 우편 메시지
				// source2 is treated as a grade key whose title is shown.
				sb.Append(string.Format(NetTable.GetUITxt("mailbox_grade_gift"), NetTable.GetObjTxtTitle(source2.ToString())));
				break;

			case 51:
				sourceSplit = source3.Split(':');

				if (sourceSplit.Length != 4)
					break;

				sb.Append(string.Format(NetTable.GetUITxt("mailbox_word_tournament"),
					sourceSplit[0],
					TournamentHelper.GetTournamentTypeToString(sourceSplit[1]),
					TournamentHelper.GetTeamToString(sourceSplit[2]),
					sourceSplit[3]));

				break;
		}

		return sb.ToString();
	}
}
