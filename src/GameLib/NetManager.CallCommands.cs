/*
 * Turns game server commands into typed client calls. Each public method builds one or more
 * command parameters and sends them as one batch through ApplyRequestByCMD, or through
 * ResetManager's reset check. In the completion lambda it reads each response from the returned
 * command list by its position in that batch. On success, extra responses go to
 * ApplyReciveResultByGetCMD before the caller's callback runs. Every shown lambda then invokes the
 * caller's callback whether or not the request succeeded, so callers must check the error code
 * before using the data.
 */
using System.Collections.Generic;

//게임클라이언트에 어떤 명령어랑 함꼐가야할지 정리정돈해줌
namespace GameLib
{
	public partial class NetManager : SingletonWithMono<NetManager>
	{
		private delegate void CallbackMethod<T1, T2>(T1 pParam1, T2 pParam2);
		//---------------------------------------------------------------in battle
		public delegate void OnResultInBattleProcessData(ErrorCode pErCode, List<NetData.RewardObj> pRewards);
		/// <summary>
		/// Each delegate below is the callback shape one request method hands back: the error code
		/// first, then the parsed payload.
		/// </summary>
		public delegate void OnResultInBattleStart(ErrorCode pErCode, NetData.InBattleProcessData pInBattleProcessData, NetData.InBattleStartData pInBattleStartData);

		//---------------------------------------------------------------register
		public delegate void OnResultBoardRegister(ErrorCode pErCode, int pOrder);

		//---------------------------------------------------------------costume shop
		public delegate void OnResultCostumeItem(ErrorCode pErCode, List<NetData.CostumeItemProduct> pProducts);
		public delegate void OnResultCostumePurchase(ErrorCode pErCode, List<NetData.CostumeItem> pItems);

		//---------------------------------------------------------------battle start page
		public delegate void OnResultBattlePartyResetInfo(ErrorCode pErCode, List<string> pListRewardTag, List<string> pListForceBossTag, List<string> pListCleanBossTag);

		//---------------------------------------------------------------score battle
		public delegate void OnResultScoreBattleRankers(ErrorCode pErCode, NetData.ScoreBattleRankers pRankers);
		public delegate void OnResultScoreBattleEnter(ErrorCode pErCode, NetData.ScoreBattleAble pAbleInfo, NetData.TodayScoreBattle pScoreBattleInfo);
		public delegate void OnResultScoreBattleCnt(ErrorCode pErCode, NetData.ScoreBattleCount pCntInfo);
		public delegate void OnResultScoreBattleReady(ErrorCode pErCode, NetData.ScoreBattleReady pReadyInfo);
		public delegate void OnResultScoreBattleDone(ErrorCode pErCode, NetData.ScoreBattleDone pResult);
		public delegate void OnResultScoreBattleChargeInfo(ErrorCode pErCode, NetData.ScoreBattleChargeStatus pChargeInfo);
		public delegate void OnResultScoreBattleAble(ErrorCode pErCode, NetData.ScoreBattleAble pAbleInfo);
		public delegate void OnResultScoreBattleRewardStatus(ErrorCode pErCode, NetData.ScoreBattleRewardStatus pRewardStatus);
		public delegate void OnResultScoreBattleReward(ErrorCode pErCode, List<NetData.ObtainObj> pListReward);

		//---------------------------------------------------------------plan
		public delegate void OnResultPlans(ErrorCode pErCode, NetData.Plans pPlans);
		public delegate void OnResultPlansVoteInquery(ErrorCode pErCode, NetData.PlansVoteInquery pPlansResult);
		public delegate void OnResultPlansPermission(ErrorCode pErCode, NetData.PlansPermission pPermission);

		//---------------------------------------------------------------fashion
		public delegate void OnResultFashionEnter(ErrorCode pErCode, NetData.FashionInfo pFashionInfo, NetData.FashionRanker pFashionRanker, List<NetData.User> pUser);
		public delegate void OnResultFashionRanker(ErrorCode pErCode, NetData.FashionRanker pFashionRanker);
		public delegate void OnResultJoinFashion(ErrorCode pErCode);
		public delegate void OnResultFashionVoteInfo(ErrorCode pErCode, NetData.FashionVoteInfo pFashionVoteInfo, List<NetData.User> pFirstUser, List<NetData.User> pSecondUser);
		public delegate void OnResultFashionTopic(ErrorCode pErCode, NetData.FashionTopic pFashionTopic);
		public delegate void OnResultFashionVote(ErrorCode pErCode, int pUserFashion, int pNoUserFashion);
		public delegate void OnResultFashionistas(ErrorCode pErCode, NetData.Fashionistas pFashionistas);
		public delegate void OnResultItItem(ErrorCode pErCode, List<string> pCostumesList);

		/// <summary>
		/// Looks only at obtain entries whose target is "monetary" and ignores the rest; an empty
		/// list does nothing. It compares the incoming xpr with the current static monetary.xpr and
		/// grants stamps for the gain. For example, 1200 now and 1500 incoming passes 300 to
		/// EarnStampCountByExperience. A lower or equal value grants nothing, and the comparison
		/// only makes sense before monetary is overwritten.
		/// </summary>
		private static void CustomApplyObtain(List<NetData.ObtainObj> pObtainList)
		{
			for (int i = 0; i < pObtainList.Count; i++)
			{
				NetData.ObtainObj _ObtainObj = pObtainList[i];
				if (_ObtainObj.to == "monetary")
				{
					NetData.Monetary _MonetaryData = _ObtainObj.result.ConvertToTypeSynchronously<NetData.Monetary>();

					if (NetManager.monetary.xpr < _MonetaryData.xpr)
					{
						ScoreBattleManager.Instance.EarnStampCountByExperience(_MonetaryData.xpr - NetManager.monetary.xpr);
					}
				}
			}
		}

		public delegate void OnCompleteResult(ErrorCode pErCode);

		/// <summary>
		/// Sends the billboard notice and a "board_activate" cash purchase in one batch. Response
		/// index 0 is the notice and index 1 is the purchase.
		/// </summary>
		public void OnBoardRegister(int pNo, string pName, string pContents, OnResultBoardRegister pCallback)
		{
			ApplyRequestByCMD(
				new NetMsg.NetMsgCmd_PeakTimeBillboardNotice(pNo, pName, pContents).ToParam(),
				new NetMsg.NetMsgCmd_CashHistoryBuy("board_activate").ToParam(), (pErCode, pCmdList) =>
				{
					// Stays -1 unless the request succeeds or fails with the specific billboard
					// notice error.
					int _order = -1;

					if (pErCode == ErrorCode.NONE)
					{
						// Applies the purchase response to client state before reading queue_order
						// from the notice response.
						ApplyReciveResultByGetCMD(pCmdList[1]);
						_order = pCmdList[0].ConvertToInData<int>("queue_order");
					}
					else if (pErCode == ErrorCode.ERROR_CHATTING_BILLBOARD_NOTICE_01)
					{
						// For this error the queue order comes as the first message text.
						// int.Parse throws if that text is not a whole number.
						_order = int.Parse(pCmdList[0].messages[0]);
					}

					pCallback.Invoke(pErCode, _order);

				}
			);
		}

		/// <summary>
		/// Only the error code is forwarded; no response data is read or applied.
		/// </summary>
		public void CallNotice_Shop_money_buy_CMD(OnCompleteResult pCallback)
		{
			ApplyRequestByCMD(
				new NetMsg.NetMsgCmd_NoticeShopMonetaryBuy().ToParam(), (pErCode, pCmdList) =>
				{
					pCallback.Invoke(pErCode);
				}
			);
		}

		/// <summary>
		/// pVersion goes into the product request. On failure the callback gets an empty list, not
		/// null.
		/// </summary>
		public void CallCostumeItemCMD(string pVersion, OnResultCostumeItem pCallback)
		{
			ApplyRequestByCMD(
				new NetMsg.NetMsgCmd_CashItemProduct(pVersion).ToParam(), (pErCode, pCmdList) =>
				{
					List<NetData.CostumeItemProduct> _CostumeItemProducts = new List<NetData.CostumeItemProduct>();

					if (pErCode == ErrorCode.NONE)
					{
						// Copies the product_list array into a new list for the caller.
						_CostumeItemProducts = new List<NetData.CostumeItemProduct>(pCmdList[0].ConvertToInData<NetData.CostumeItemProduct[]>("product_list"));
					}

					pCallback.Invoke(pErCode, _CostumeItemProducts);

				}
			);
		}

		/// <summary>
		/// Batches the purchase with roulette info and ticket requests. Indices 0, 1 and 2 follow
		/// this order.
		/// </summary>
		public void CallCostumePurchase(string pItemKey, string pCostumeKey, OnResultCostumePurchase pCallback)
		{
			ApplyRequestByCMD(
				new NetMsg.NetMsgCmd_CashHistoryBuy(pItemKey, pCostumeKey).ToParam(),
				new NetMsg.NetMsgCmd_RouletteInfo().ToParam(),
				new NetMsg.NetMsgCmd_RouletteTicket().ToParam(), (pErCode, pCmdList) =>
				{
					List<NetData.CostumeItem> _CostumeItem = new List<NetData.CostumeItem>();

					if (pErCode == ErrorCode.NONE)
					{
						_CostumeItem = new List<NetData.CostumeItem>(pCmdList[0].ConvertToInData<NetData.CostumeItem[]>("item_list"));
						// Applies both roulette responses before the ticket popup step, which
						// reads monetary.to.
						ApplyReciveResultByGetCMD(pCmdList[1]);
						ApplyReciveResultByGetCMD(pCmdList[2]);
						// Receives the current monetary.to and GameConfiguration's prevTicket
						// after the responses are applied.
						GameUtil.PopRouletteTicket(monetary.to, GameConfiguration.Instance.prevTicket);
					}

					pCallback.Invoke(pErCode, _CostumeItem);

				}
			);
		}

	public void CallNoticeShopMonthBonus(OnCompleteResult pCallback)
	{
		ApplyRequestByCMD(new NetMsg.NetMsgCmd_NoticeShopMonthBonus().ToParam(), (pErcode, pCmdList) =>
		{
			// Only on success is response index 0 applied to client state; either way the error
			// code is forwarded.
			if (pErcode == ErrorCode.NONE)
			{
				ApplyReciveResultByGetCMD(pCmdList[0]);
			}

			pCallback.Invoke(pErcode);
		}
		);
	}

	//---------------------------------------------------------------------
	// RESET 관련
	//---------------------------------------------------------------------
	public void CallGetBattlePartyResetInfo(OnResultBattlePartyResetInfo pCallback)
	{
		// Goes through ResetManager.ResetCheck with the BattlePartyReset flag instead of
		// ApplyRequestByCMD. Response index 0 holds the tag lists and index 1 is applied as a
		// general result.
		ResetManager.Instance.ResetCheck(UserInfo.ResetFlag.BattlePartyReset, (pErCode, pCmdList) =>
		{
			// Empty lists are returned on failure so the callback never receives null lists.
			List<string> _ListRewardTag = new List<string>();
			List<string> _ListForceBossTag = new List<string>();
			List<string> _ListCleanBossTag = new List<string>();

			if (pErCode == ErrorCode.NONE)
			{
				// All three tag arrays come from the same response entry, under the keys list,
				// fbt_list and cbt_list.
				_ListRewardTag = new List<string>(pCmdList[0].ConvertToInData<string[]>("list"));
				_ListForceBossTag = new List<string>(pCmdList[0].ConvertToInData<string[]>("fbt_list"));
				_ListCleanBossTag = new List<string>(pCmdList[0].ConvertToInData<string[]>("cbt_list"));

				ApplyReciveResultByGetCMD(pCmdList[1]);
				// Runs after index 1 is applied, so it sees the monetary.to value current at that
				// point.
				GameUtil.PopRouletteTicket(NetManager.monetary.to, GameConfiguration.Instance.prevTicket);
			}

			pCallback.Invoke(pErCode, _ListRewardTag, _ListForceBossTag, _ListCleanBossTag);
		});
	}

	public void CallResetCheckMission(OnCompleteResult pCallback)
	{
		// Sends the mission reset check and applies its single response only on success.
		ApplyRequestByCMD(new NetMsg.NetMsgCmd_ResetCheckMission().ToParam(), (pErcode, pCmdList) =>
		{
			if (pErcode == ErrorCode.NONE)
			{
				ApplyReciveResultByGetCMD(pCmdList[0]);
			}

			pCallback.Invoke(pErcode);
		}
		);
	}

	public void CallResetCheckCashHistory(OnCompleteResult pCallback)
	{
		// Same pattern as the mission reset, followed by the roulette ticket step once the cash
		// history response is applied.
		ApplyRequestByCMD(new NetMsg.NetMsgCmd_ResetCheckCashHistory().ToParam(), (pErcode, pCmdList) =>
		{
			if (pErcode == ErrorCode.NONE)
			{
				ApplyReciveResultByGetCMD(pCmdList[0]);
				GameUtil.PopRouletteTicket(NetManager.monetary.to, GameConfiguration.Instance.prevTicket);
			}

			pCallback.Invoke(pErcode);
		}
		);
	}
}
}
