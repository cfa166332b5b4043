using UnityEngine;
using System.Collections.Generic;
using LitJson;
using static GameLib.NetMsg;
using Msg = GameLib.NetMsg.Request.Msg;
using System;

using System.Runtime.CompilerServices;


namespace GameLib
{
    public partial class NetManager : SingletonWithMono<NetManager>
    {
        #region QuestAchievement
        //일일퀘스트
        //Daily Quest
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void AchievePermenetRefresh(string pID, UIHelper.PermanentQuestCondition pCondition, OnResultPermanentStatus pCallback)
        {
            // Sends a single request. An empty or null ID is sent as an empty string, and the
            // "all" condition is sent as an empty string.
            Msg msg = GetMsgHolder();
            msg.cmd_list.Add(new NetMsg.Request.ReqStructAchievement.PermanentList(
                                                    string.IsNullOrEmpty(pID) ? string.Empty : pID,
                                                    pCondition != UIHelper.PermanentQuestCondition.all ? pCondition.ToString() : string.Empty)
				                            );
            // If the reply's type is not get_daily_list, the handler returns without calling
            // pCallback, so the caller never hears back.
#if FOREIGN_REQUEST_LAYER // these lines call a request layer found nowhere in src/; the #else lines go through NetManager.RequestHelpers.cs
            BeginNCustomApply(msg, (rspIfno) =>
            {
                if (!rspIfno.objMsgRead.isValidType(rspIfno.Type, ProtoString.CMD.get_daily_list)) return;
                if (null != pCallback)
                    pCallback(new RspStructAchievement.Permanent(rspIfno.objMsgRead.Root, rspIfno.Status));
            });
#else
            BeginNCustomApply(msg, (ErrorCode pErCode, List<NetMsgRes.NetMsgResBlock> pCmdList) =>
            {
                if (null != pCallback)
                    pCallback(pErCode, pErCode == ErrorCode.CLEAR ? pCmdList[0].ConvertToInData<List<NetData.AchievePermanent>>("achiev_status") : null);
            });
#endif
        }


        //주간/월간 업적
        //Weekly/Monthly achievements
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void AchievePeriodRefresh(string pID, UIHelper.PeriodQuestCondition pCondition, OnResultPeriodStatus pCallback)
        {

            // Sends a single request. The second argument is always an empty string. An empty or
            // null ID and the "all" condition are both sent as empty strings.
            Msg msg = GetMsgHolder();
            msg.cmd_list.Add(new NetMsg.Request.ReqStructAchievement.PeriodList(
                                                string.IsNullOrEmpty(pID) ? string.Empty : pID,
                                                string.Empty,
                                                pCondition != UIHelper.PeriodQuestCondition.all ? pCondition.ToString() : string.Empty));
#if FOREIGN_REQUEST_LAYER // these lines call a request layer found nowhere in src/; the #else lines go through NetManager.RequestHelpers.cs
            BeginNCustomApply(msg, (rspIfno) =>
            {
                // If the reply's type is not get_regular_list, the handler returns without calling
                // pCallback.
                if (!rspIfno.objMsgRead.isValidType(rspIfno.Type, ProtoString.CMD.get_regular_list)) return;
                if (null != pCallback)
                    pCallback(new RspStructAchievement.Period(rspIfno.objMsgRead.Root, rspIfno.Status));
            });
#else
            BeginNCustomApply(msg, (ErrorCode pErCode, List<NetMsgRes.NetMsgResBlock> pCmdList) =>
            {
                if (null != pCallback)
                    pCallback(pErCode, pErCode == ErrorCode.CLEAR ? pCmdList[0].ConvertToInData<List<NetData.AchievePeriod>>("achiev_dur_status") : null);
            });
#endif

        }


        //업적 완료 조회
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void AchieveCompleteInQuery(OnResultAchieveCompleteAlert pCallback)
		{
			// Sends get_achiev_success with no parameters.
			Msg msg = GetMsgHolder();
			msg.cmd_list.Add(new NetMsg.Request.NoParam.Command(CMD.get_achiev_success));
#if FOREIGN_REQUEST_LAYER // these lines call a request layer found nowhere in src/; the #else lines go through NetManager.RequestHelpers.cs
			BeginNCustomApply(msg, (rspIfno) =>
			{
				// The type check is against get_achiev_success. A reply that does not match
				// this type returns without calling pCallback.
				if (!rspIfno.objMsgRead.isValidType(rspIfno.Type, ProtoString.CMD.get_achiev_success)) return;
				if (null != pCallback)
					pCallback(new RspStructAchievement.AchievementComplete(rspIfno.objMsgRead.Root, rspIfno.Status));
			});
#else
			BeginNCustomApply(msg, (ErrorCode pErCode, List<NetMsgRes.NetMsgResBlock> pCmdList) =>
			{
				bool tOK = pErCode == ErrorCode.CLEAR;
				if (null != pCallback)
					pCallback(pErCode, tOK ? pCmdList[0].ConvertToInData<List<NetData.QuestPeriodAlert>>("achiev_dur_success") : null, tOK ? pCmdList[0].ConvertToInData<List<NetData.QuestPermanentAlert>>("achiev_success") : null);
			});
#endif

		}


        //업적 Permanent 보상
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void AchievePermenetReward(string pID, int pQLev, List<NetData.SelectSbox> pSboxList, OnResultRewardPermanent pCallback)
        {
            // Four commands go in one message, in this order: claim the reward, re-read the
            // permanent list, re-read the coupons, then re-read all five monetary flags. The reply
            // can then carry both the reward and the updated state, so no second round trip is
            // needed.
            Msg msg = GetMsgHolder();
            msg.cmd_list.Add(new NetMsg.Request.ReqStructAchievement.PermanentReward(pID, pQLev, pSboxList));
            msg.cmd_list.Add(new NetMsg.Request.ReqStructAchievement.PermanentList(String.Empty, String.Empty));
            msg.cmd_list.Add(new NetMsg.Request.NoParam.Command(CMD.get_user_coupons));
            msg.cmd_list.Add(new NetMsg.Request.ReqStructUser.Monetary(true, true, true, true, true));
#if FOREIGN_REQUEST_LAYER // these lines call a request layer found nowhere in src/; the #else lines go through NetManager.RequestHelpers.cs
            BeginNCustomApply(msg, (rspIfno) =>
            {
                List<RspStructAchievement.PermanentQuest> resultQuestList = new List<RspStructAchievement.PermanentQuest>();
                NetData.ItemInfo resultItemInfo = new NetData.ItemInfo();
                List<NetData.PostItemInfo> resultCouponList = new List<NetData.PostItemInfo>();
                Dictionary<string, string> resultMonetary = new Dictionary<string, string>();
                bool bResultSboxConfirm = false;
				List<NetData.OnetimeShopResult> listOnetimeShopResult = new List<NetData.OnetimeShopResult>();
				// This assumes the root always holds the cmd_result key. The raw code is parsed as
				// an int. If the parse fails or the code is fail, every result stays at its empty
				// default.
				NetResult netResult = rspIfno.objMsgRead.Root[ProtoString.cmd_result_key_name].ToObject<NetResult>();
				int resultCode = 0;
				// When cmd_result is not numeric, the callback still runs, with empty lists, a
				// default ItemInfo, an empty monetary map and sbox confirmation false.
				if (int.TryParse(netResult.cmd_result, out resultCode))
				{
					if (resultCode != (int)NetMsgResultType.fail)
					{
						if (rspIfno.objMsgRead.GetPacket(ProtoString.CMD.update_quest_info) != null)
							resultQuestList.Add(new RspStructAchievement.PermanentQuest(rspIfno.objMsgRead.GetPacket(ProtoString.CMD.update_quest_info)));

						if (rspIfno.objMsgRead.GetPacket(ProtoString.CMD.get_reward) != null)
							resultItemInfo = rspIfno.objMsgRead.GetPacket(ProtoString.CMD.get_reward).ToObject<NetData.ItemInfo>();

						// Each coupon type is checked on its own, and only the first entry of each
						// packet is taken. At most two coupons come back, one achievement coupon
						// and one randombox coupon.
						CMD[] withCheckList = new CMD[] { CMD.achievement_coupon, CMD.randombox_coupon };
						foreach (CMD cmd in withCheckList)
						{
							JsonData rewardCouponData = rspIfno.objMsgRead.GetPacket(cmd.ToString());
							if (rewardCouponData != null && rewardCouponData.Count > 0)
								resultCouponList.Add(rewardCouponData[0].ToObject<NetData.PostItemInfo>());
						}
						JsonData unitBoxData = rspIfno.objMsgRead.GetPacket(ProtoString.CMD.get_unitbox);
						// A full get_monetary packet wins over get_unitbox. The unitbox values are
						// used only when get_monetary is absent. If neither is present, the
						// monetary map stays empty.
						if (rspIfno.objMsgRead.GetPacket(ProtoString.CMD.get_monetary) != null)
						{
							resultMonetary = rspIfno.objMsgRead.GetPacket(ProtoString.CMD.get_monetary).ToObject<Dictionary<string, string>>();
						}
						else if (unitBoxData != null) // unitbox 재화 업데이트 (해당 상자로 인해 증가된 재화 막대 갱신)
						{
							resultMonetary = unitBoxData.ToObject<Dictionary<string, string>>();
						}

						JsonData selectSboxData = rspIfno.objMsgRead.GetPacket(ProtoString.CMD.selectsbox);
						// A chosen box counts as confirmed only when sbox_key equals "done"
						// exactly. Any other value, or a missing packet, leaves it false.
						if (selectSboxData != null && selectSboxData.GetValue("sbox_key") == "done")
							bResultSboxConfirm = true;

						JsonData onetimeShopResultCountDatas = rspIfno.objMsgRead.GetPacket(ProtoString.CMD.get_onetime_shop_result);
						if (onetimeShopResultCountDatas != null)
						{
							listOnetimeShopResult = onetimeShopResultCountDatas.ToObject<List<NetData.OnetimeShopResult>>();
						}

					}
				}

				// The callback always runs, on success or failure. Callers must check Status
				// rather than rely on the lists being empty.
				if (null != pCallback)
                    pCallback(resultQuestList, resultItemInfo, resultCouponList, resultMonetary, bResultSboxConfirm, rspIfno.Status, listOnetimeShopResult);

            });
#else
            BeginNCustomApply(msg, (ErrorCode pErCode, List<NetMsgRes.NetMsgResBlock> pCmdList) =>
            {
                // Block 0 answers the claim, block 1 the refreshed list; coupons and money (2, 3) are stored already.
                bool tOK = pErCode == ErrorCode.CLEAR;
                if (null != pCallback)
                    pCallback(pErCode, tOK ? pCmdList[0].ConvertToInData<List<NetData.ObtainObj>>("obtain") : null, tOK ? pCmdList[1].ConvertToInData<List<NetData.AchievePermanent>>("achiev_status") : null);
            });
#endif
        }


        //업적 Period 보상
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void AchievePeriodReward(string pID, string pDur, List<NetData.SelectSbox> pSboxList, OnResultRewardPeriod pCallback)
        {
            // This mirrors AchievePermenetReward with period requests. The refreshed PeriodList
            // sends all three of its arguments as empty strings.
            Msg msg = GetMsgHolder();
            msg.cmd_list.Add(new NetMsg.Request.ReqStructAchievement.PeriodReward(pID, pDur, pSboxList));
            msg.cmd_list.Add(new NetMsg.Request.ReqStructAchievement.PeriodList(String.Empty, String.Empty, String.Empty));
            msg.cmd_list.Add(new NetMsg.Request.NoParam.Command(CMD.get_user_coupons));
            msg.cmd_list.Add(new NetMsg.Request.ReqStructUser.Monetary(true, true, true, true, true));
#if FOREIGN_REQUEST_LAYER // these lines call a request layer found nowhere in src/; the #else lines go through NetManager.RequestHelpers.cs
            BeginNCustomApply(msg, (rspIfno) =>
            {
                List<RspStructAchievement.PeriodQuest> resultQuestList = new List<RspStructAchievement.PeriodQuest>();
                NetData.ItemInfo resultItemInfo = new NetData.ItemInfo();
                List<NetData.PostItemInfo> resultCouponList = new List<NetData.PostItemInfo>();
                Dictionary<string, string> resultMonetary = new Dictionary<string, string>();
                bool bResultSboxConfirm = false;
                List<NetData.OnetimeShopResult> listOnetimeShopResult = new List<NetData.OnetimeShopResult>();
                // This uses the same parse-then-fail check as the permanent reward. A non-numeric
                // or failing cmd_result gives empty defaults and still calls back.
                NetResult netResult = rspIfno.objMsgRead.Root[ProtoString.cmd_result_key_name].ToObject<NetResult>();
                int resultCode = 0;
                if (int.TryParse(netResult.cmd_result, out resultCode))
                {
                    if (resultCode != (int)NetMsgResultType.fail)
                    {
                        if (rspIfno.objMsgRead.GetPacket(ProtoString.CMD.update_quest_info) != null)
                            resultQuestList.Add(new RspStructAchievement.PeriodQuest(rspIfno.objMsgRead.GetPacket(ProtoString.CMD.update_quest_info)));

                        if (rspIfno.objMsgRead.GetPacket(ProtoString.CMD.get_reward) != null)
                            resultItemInfo = rspIfno.objMsgRead.GetPacket(ProtoString.CMD.get_reward).ToObject<NetData.ItemInfo>();

                        // Only the first element of each coupon packet is kept, as in the
                        // permanent reward.
                        CMD[] withCheckList = new CMD[] { CMD.achievement_coupon, CMD.randombox_coupon };
                        foreach (CMD cmd in withCheckList)
                        {
                            JsonData rewardCouponData = rspIfno.objMsgRead.GetPacket(cmd.ToString());
                            if (rewardCouponData != null && rewardCouponData.Count > 0)
                                resultCouponList.Add(rewardCouponData[0].ToObject<NetData.PostItemInfo>());
                        }

                        JsonData unitBoxData = rspIfno.objMsgRead.GetPacket(ProtoString.CMD.get_unitbox);
                        // get_monetary takes priority over get_unitbox. The unitbox map is the
                        // fallback only.
                        if (rspIfno.objMsgRead.GetPacket(ProtoString.CMD.get_monetary) != null)
                        {
                            resultMonetary = rspIfno.objMsgRead.GetPacket(ProtoString.CMD.get_monetary).ToObject<Dictionary<string, string>>();
                        }
                        else if (unitBoxData != null) // unitbox 재화 업데이트 (해당 상자로 인해 증가된 재화 막대 갱신)
                        {
                            resultMonetary = unitBoxData.ToObject<Dictionary<string, string>>();
                        }

                        JsonData selectSboxData = rspIfno.objMsgRead.GetPacket(ProtoString.CMD.selectsbox);
                        if (selectSboxData != null && selectSboxData.GetValue("sbox_key") == "done")
                            bResultSboxConfirm = true;

                        JsonData onetimeShopResultCountDatas = rspIfno.objMsgRead.GetPacket(ProtoString.CMD.get_onetime_shop_result);
                        if (onetimeShopResultCountDatas != null)
                        {
                            listOnetimeShopResult = onetimeShopResultCountDatas.ToObject<List<NetData.OnetimeShopResult>>();
                        }
                    }
                }

                // The callback runs whatever the result code. Status carries the outcome.
                if (null != pCallback)
                    pCallback(resultQuestList, resultItemInfo, resultCouponList, resultMonetary, bResultSboxConfirm, rspIfno.Status, listOnetimeShopResult);
            });
#else
            BeginNCustomApply(msg, (ErrorCode pErCode, List<NetMsgRes.NetMsgResBlock> pCmdList) =>
            {
                bool tOK = pErCode == ErrorCode.CLEAR;
                if (null != pCallback)
                    pCallback(pErCode, tOK ? pCmdList[0].ConvertToInData<List<NetData.ObtainObj>>("obtain") : null, tOK ? pCmdList[1].ConvertToInData<List<NetData.AchievePeriod>>("achiev_dur_status") : null);
            });
#endif
        }


        /// 서스펜스 업적 mission list query
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void SpecialAchieveInQuery(OnResultSpecialStatus pCallback)
        {
            // Sends get_bm_mission_status with no parameters.
            Msg msg = GetMsgHolder();
            msg.cmd_list.Add(new NetMsg.Request.NoParam.Command(CMD.get_bm_mission_status));
#if FOREIGN_REQUEST_LAYER // these lines call a request layer found nowhere in src/; the #else lines go through NetManager.RequestHelpers.cs
            BeginNCustomApply(msg, (rspIfno) =>
            {
                // If the reply's type is not get_bm_mission_status, the handler returns without
                // calling pCallback.
                if (!rspIfno.objMsgRead.isValidType(rspIfno.Type, ProtoString.CMD.get_bm_mission_status)) return;
                if (null != pCallback)
                    pCallback(new RspStructAchievement.Special(rspIfno.objMsgRead.Root, rspIfno.Status));
                
		    });
#else
            BeginNCustomApply(msg, (ErrorCode pErCode, List<NetMsgRes.NetMsgResBlock> pCmdList) =>
            {
                if (null != pCallback)
                    pCallback(pErCode, pErCode == ErrorCode.CLEAR ? pCmdList[0].ConvertToInData<List<NetData.SpecialInQuery>>("bm_mission_status") : null);
            });
#endif

        }

        /// 서스펜스 업적 mission ? mission reward
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void SpecialAchieveReward(string pMissionID, int pMissionNo, List<NetData.SelectSbox> pSboxList, OnResultSpercialReward pCallback)
		{
			// Claims a mission reward and re-reads the coupons in the same message.
			Msg msg = GetMsgHolder();
		    msg.cmd_list.Add(new NetMsg.Request.ReqStructAchievement.SpecialReward(pMissionID, pMissionNo, pSboxList));
            msg.cmd_list.Add(new NetMsg.Request.NoParam.Command(CMD.get_user_coupons));

#if FOREIGN_REQUEST_LAYER // these lines call a request layer found nowhere in src/; the #else lines go through NetManager.RequestHelpers.cs
            BeginNCustomApply(msg, (rspIfno) =>
            {
                //bm_id, reward, get_user_coupons
                //done_BMREWARD
                if (!rspIfno.objMsgRead.isValidType(rspIfno.Type, ProtoString.CMD.help_boost)) return;

                List<RspStructAchievement.SpecialMission> resultMissionList = new List<RspStructAchievement.SpecialMission>();
                NetData.ItemInfo resultItemInfo = new NetData.ItemInfo();
                List<NetData.PostItemInfo> resultCouponList = new List<NetData.PostItemInfo>();
				bool bResultSboxConfirm = false;
				List<NetData.OnetimeShopResult> listOnetimeShopResult = new List<NetData.OnetimeShopResult>();

				JsonData JTopMissiongroup = rspIfno.objMsgRead.GetPacket(ProtoString.CMD.update_bonus_mission);
                if (JTopMissiongroup != null)
                    resultMissionList.Add(new RspStructAchievement.SpecialMission(JTopMissiongroup));

                JsonData JItemData = rspIfno.objMsgRead.GetPacket(ProtoString.CMD.get_reward);
                if (JItemData != null)
                    resultItemInfo = JItemData.ToObject<NetData.ItemInfo>();

                // Unlike the permanent and period rewards, every entry of each coupon packet is
                // added here, not just the first.
                CMD[] withCheckList = new CMD[] { CMD.achievement_coupon, CMD.randombox_coupon };
				JsonData packetJagCoupon;
				for (int i = 0; i < withCheckList.Length; i++)
				{
					packetJagCoupon = rspIfno.objMsgRead.GetPacket(withCheckList[i].ToString());
					if (packetJagCoupon != null)
					{
						for (int j = 0; j < packetJagCoupon.Count; j++)
							resultCouponList.Add(packetJagCoupon[j].ToObject<NetData.PostItemInfo>());

					}
				}

				JsonData selectSboxData = rspIfno.objMsgRead.GetPacket(ProtoString.CMD.selectsbox);
				// The selected box counts as confirmed only when sbox_key is exactly "done".
				if (selectSboxData != null && selectSboxData.GetValue("sbox_key") == "done")
					bResultSboxConfirm = true;

				JsonData onetimeShopResultCountDatas = rspIfno.objMsgRead.GetPacket(ProtoString.CMD.get_onetime_shop_result);
				if (onetimeShopResultCountDatas != null)
				{
					listOnetimeShopResult = onetimeShopResultCountDatas.ToObject<List<NetData.OnetimeShopResult>>();
				}


				// This callback has no monetary argument. Unlike the achievement rewards, the
				// request adds no Monetary command.
				if (null != pCallback)
                    pCallback(resultMissionList, resultItemInfo, resultCouponList, bResultSboxConfirm, rspIfno.Status, listOnetimeShopResult);

            });
#else
            BeginNCustomApply(msg, (ErrorCode pErCode, List<NetMsgRes.NetMsgResBlock> pCmdList) =>
            {
                // No money refresh rides in this batch, so the grants are applied here.
                List<NetData.ObtainObj> tObtains = pErCode == ErrorCode.CLEAR ? pCmdList[0].ConvertToInData<List<NetData.ObtainObj>>("obtain_list") : null;
                CustomApplyObtain(tObtains);
                if (null != pCallback)
                    pCallback(pErCode, tObtains);
            });
#endif
        }


        //필수 업적! NEW
        //Essential achievement! NEW
        /// 초보 퀘스트 수급 현황 조회
        /// Inquires receipt status of beginner quests
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void ReqInqueryNewbieQuestStaus(OnResultNewbieQuest pCallback)
		{
			// Queries beginner quest status. The command name is passed as a string.
			Msg msg = GetMsgHolder();
			msg.cmd_list.Add(new NetMsg.Request.NoParam.Command(CMD.get_quest_status.ToString()));
#if FOREIGN_REQUEST_LAYER // these lines call a request layer found nowhere in src/; the #else lines go through NetManager.RequestHelpers.cs
			BeginNCustomApply(msg, (rspInfo) =>
			{
				//safe code

				int sSize = rspInfo.objMsgRead.Root[ProtoString.CMD.get_quest_status.ToString()].Count;
				// An empty get_quest_status array ends the handler without calling pCallback, so
				// the caller gets no reply. If the key is absent, the indexer above is reached
				// before this check.
				if (sSize <= 0)
				{
					return;
				}
				string jsonstr = rspInfo.objMsgRead.Root[ProtoString.CMD.get_quest_status.ToString()][0].GetValue("quest_group");

				// The whole root is handed over, so parsing is left to the callback.
				if (null != pCallback)
					pCallback(rspInfo.objMsgRead.Root);

			});
#else
			BeginNCustomApply(msg, (ErrorCode pErCode, List<NetMsgRes.NetMsgResBlock> pCmdList) =>
			{
				bool tOK = pErCode == ErrorCode.CLEAR;
				if (null != pCallback)
					pCallback(pErCode, tOK ? pCmdList[0].ConvertToInData<List<NetData.NewbieQuestInfo>>("quest_status") : null, tOK ? pCmdList[0].ConvertToInData<List<NetData.RecommendObj>>("rcmd") : null);
			});
#endif
		}

        //// 초보 퀘스트 완료처리 후 최신화
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void RequestNewbieQuestComplete(string pQuestID, OnResultNewbieQuest pCallback)
		{
			// The complete request goes first, then the status query, so the status in the reply
			// can reflect the completion.
			Msg msg = GetMsgHolder();
			msg.cmd_list.Add(new NetMsg.Request.ReqStructAchievement.NewbieQuestComplete(pQuestID));
			msg.cmd_list.Add(new NetMsg.Request.NoParam.Command(CMD.get_quest_status.ToString()));
#if FOREIGN_REQUEST_LAYER // these lines call a request layer found nowhere in src/; the #else lines go through NetManager.RequestHelpers.cs
			BeginNCustomApply(msg, (rspInfo) =>
			{
				//safe code
				int sSize = rspInfo.objMsgRead.Root[ProtoString.CMD.get_quest_status.ToString()].Count;
				// An empty status array returns without calling pCallback, the same as in the
				// status query.
				if (sSize <= 0)
				{
					return;
				}
				string jsonstr = rspInfo.objMsgRead.Root[ProtoString.CMD.get_quest_status.ToString()][0].GetValue("quest_group");

				if (null != pCallback)
					pCallback(rspInfo.objMsgRead.Root);

			});
#else
			BeginNCustomApply(msg, (ErrorCode pErCode, List<NetMsgRes.NetMsgResBlock> pCmdList) =>
			{
				bool tOK = pErCode == ErrorCode.CLEAR;
				if (null != pCallback)
					pCallback(pErCode, tOK ? pCmdList[1].ConvertToInData<List<NetData.NewbieQuestInfo>>("quest_status") : null, tOK ? pCmdList[1].ConvertToInData<List<NetData.RecommendObj>>("rcmd") : null);
			});
#endif
		}


        // 미션 이벤트 현황조회
        // Mission event status lookup
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void MissionEventAllStatus(string pMissionID, OnResultMissionEvtStatus pCallback)
        {
            // Sends the status and clear-status requests for the same mission ID in one message.
            Msg msg = GetMsgHolder();
            msg.cmd_list.Add(new NetMsg.Request.ReqStructAchievement.MissionEvtStatus(pMissionID));
            msg.cmd_list.Add(new NetMsg.Request.ReqStructAchievement.MissionEvtClearStatus(pMissionID));
#if FOREIGN_REQUEST_LAYER // these lines call a request layer found nowhere in src/; the #else lines go through NetManager.RequestHelpers.cs
            BeginNCustomApply(msg, (rspIfno) =>
            {                
                // There is no type or result check. The callback always gets the raw root, even on
                // failure.
                if (null != pCallback)
                    pCallback(rspIfno.objMsgRead.Root);
                else
                    Debug.LogError("callback is null");
            });
#else
            BeginNCustomApply(msg, (ErrorCode pErCode, List<NetMsgRes.NetMsgResBlock> pCmdList) =>
            {
                bool tOK = pErCode == ErrorCode.CLEAR;
                if (null != pCallback)
                    pCallback(pErCode, tOK ? pCmdList[0].ConvertToInData<List<NetData.MissionEvtStatus>>("mission_status") : null, tOK ? pCmdList[1].Convert<NetData.MissionEvtClearStatus>() : null);
                else
                    Debug.LogError("callback is null");
            });
#endif
        }

        // 미션 이벤트 보상
        // Mission event reward
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void MissionEventReward(string pMissionID, int pMissionNo, List<NetData.SelectSbox> pSboxList, OnResultMissionEvtReward pCallback)
		{
			// Claims a mission event reward and re-reads the coupons in the same message.
			Msg msg = GetMsgHolder();
			msg.cmd_list.Add(new NetMsg.Request.ReqStructAchievement.MissionEvtReward(pMissionID, pMissionNo, pSboxList));
            msg.cmd_list.Add(new NetMsg.Request.NoParam.Command(CMD.get_user_coupons));
#if FOREIGN_REQUEST_LAYER // these lines call a request layer found nowhere in src/; the #else lines go through NetManager.RequestHelpers.cs
            BeginNCustomApply(msg, (rspIfno) =>
            {                
                //done_BMREWARD
                JsonData JClearData = rspIfno.objMsgRead.GetPacket(ProtoString.CMD.update_achiev_mission_clear);
                JsonData JMissionData = rspIfno.objMsgRead.GetPacket(ProtoString.CMD.update_achiev_mission);

                JsonData JItemData = rspIfno.objMsgRead.GetPacket(ProtoString.CMD.get_reward);

                JsonData JUnitBox = rspIfno.objMsgRead.GetPacket(ProtoString.CMD.get_unitbox);

				List<NetData.OnetimeShopResult> listOnetimeShopResult = new List<NetData.OnetimeShopResult>();
				// The coupons under get_unitbox are converted to PostItemInfo, but they are not
				// passed to the callback.
				if (JUnitBox != null) 
				{
					JsonData JCoupon = JUnitBox["get_coupon"];
					if (JCoupon != null)
					{
						for (int i = 0; i < JCoupon.Count; i++)
						{
							NetData.PostItemInfo coupon = JCoupon[i].ToObject<NetData.PostItemInfo>();
						}
					}
				}

				JsonData onetimeShopResultCountDatas = rspIfno.objMsgRead.GetPacket(ProtoString.CMD.get_onetime_shop_result);
				if (onetimeShopResultCountDatas != null)
				{
					listOnetimeShopResult = onetimeShopResultCountDatas.ToObject<List<NetData.OnetimeShopResult>>();
				}

				// There is no result-code check. The callback runs with whatever packets are
				// present.
				if (null != pCallback)
                    pCallback(JClearData, JMissionData, JItemData, listOnetimeShopResult);
                else
                    Debug.LogError("callback is null");
            });
#else
            BeginNCustomApply(msg, (ErrorCode pErCode, List<NetMsgRes.NetMsgResBlock> pCmdList) =>
            {
                List<NetData.ObtainObj> tObtains = pErCode == ErrorCode.CLEAR ? pCmdList[0].ConvertToInData<List<NetData.ObtainObj>>("obtain_list") : null;
                CustomApplyObtain(tObtains);
                if (null != pCallback)
                    pCallback(pErCode, tObtains);
                else
                    Debug.LogError("callback is null");
            });
#endif
        }

        // 미션 이벤트 클리어 시 보상
        // Reward for clearing mission event
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void MissionEventClearReward(string pMissionID, int pClearCnt, List<NetData.SelectSbox> pSboxList, OnResultMissionEvtReward pCallback)
		{
			// Same flow as MissionEventReward, but keyed by the clear count instead of the mission
			// number.
			Msg msg = GetMsgHolder();
			msg.cmd_list.Add(new NetMsg.Request.ReqStructAchievement.MissionEvtClearReward(pMissionID, pClearCnt, pSboxList));
            msg.cmd_list.Add(new NetMsg.Request.NoParam.Command(CMD.get_user_coupons));
#if FOREIGN_REQUEST_LAYER // these lines call a request layer found nowhere in src/; the #else lines go through NetManager.RequestHelpers.cs
            BeginNCustomApply(msg, (rspIfno) =>
            {
                //done_BMREWARD
                JsonData JClearData = rspIfno.objMsgRead.GetPacket(ProtoString.CMD.update_achiev_mission_clear);
                JsonData JMissionData = rspIfno.objMsgRead.GetPacket(ProtoString.CMD.update_achiev_mission);
                JsonData JItemData = rspIfno.objMsgRead.GetPacket(ProtoString.CMD.get_reward);

				JsonData JUnitBox = rspIfno.objMsgRead.GetPacket(ProtoString.CMD.get_unitbox);

				List<NetData.OnetimeShopResult> listOnetimeShopResult = new List<NetData.OnetimeShopResult>();
				// The unitbox coupons are converted and not passed on, the same as in
				// MissionEventReward.
				if (JUnitBox != null)
				{
					JsonData JCoupon = JUnitBox["get_coupon"];
					if (JCoupon != null)
					{
						for (int i = 0; i < JCoupon.Count; i++)
						{
							NetData.PostItemInfo coupon = JCoupon[i].ToObject<NetData.PostItemInfo>();
						}
					}
				}

				JsonData onetimeShopResultCountDatas = rspIfno.objMsgRead.GetPacket(ProtoString.CMD.get_onetime_shop_result);
				if (onetimeShopResultCountDatas != null)
				{
					listOnetimeShopResult = onetimeShopResultCountDatas.ToObject<List<NetData.OnetimeShopResult>>();
				}
				
				// There is no result-code check. Null packets go straight to the callback.
				if (null != pCallback)
                    pCallback(JClearData, JMissionData, JItemData, listOnetimeShopResult);
                else
                    Debug.LogError("callback is null");
            });
#else
            BeginNCustomApply(msg, (ErrorCode pErCode, List<NetMsgRes.NetMsgResBlock> pCmdList) =>
            {
                List<NetData.ObtainObj> tObtains = pErCode == ErrorCode.CLEAR ? pCmdList[0].ConvertToInData<List<NetData.ObtainObj>>("obtain_list") : null;
                CustomApplyObtain(tObtains);
                if (null != pCallback)
                    pCallback(pErCode, tObtains);
                else
                    Debug.LogError("callback is null");
            });
#endif
		}
        #endregion

        #region Rank
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void InQueryTournamentTopRanker(bool bWorld, OnResultInQueryTournamentTopRanker pCallback)
        {
            // The three gm ranking types are always requested. The user_open and user_person types
            // are added only when bWorld is false.
            Msg msg = GetMsgHolder();
            msg.cmd_list.Add(new NetMsg.Request.ReqStructRank.InQueryTournamentTopRanker(UIHelper.RankTournament.gm_person));
            msg.cmd_list.Add(new NetMsg.Request.ReqStructRank.InQueryTournamentTopRanker(UIHelper.RankTournament.gm_couple));
            msg.cmd_list.Add(new NetMsg.Request.ReqStructRank.InQueryTournamentTopRanker(UIHelper.RankTournament.gm_fam));
            if (!bWorld) msg.cmd_list.Add(new NetMsg.Request.ReqStructRank.InQueryTournamentTopRanker(UIHelper.RankTournament.user_open));
            if (!bWorld) msg.cmd_list.Add(new NetMsg.Request.ReqStructRank.InQueryTournamentTopRanker(UIHelper.RankTournament.user_person));
#if FOREIGN_REQUEST_LAYER // these lines call a request layer found nowhere in src/; the #else lines go through NetManager.RequestHelpers.cs
            BeginNCustomApply(msg, (rspIfno) =>
            {
                // The type check is against get_my_tourn_utourn_rank. A reply that does not match
                // this type returns without calling pCallback.
                if (!rspIfno.objMsgRead.isValidType(rspIfno.Type, ProtoString.CMD.get_my_tourn_utourn_rank)) return;
                if (null != pCallback)
                    pCallback(new RspStructTopRank.Tournament(rspIfno.objMsgRead.Root));
            });
#else
            BeginNCustomApply(msg, (ErrorCode pErCode, List<NetMsgRes.NetMsgResBlock> pCmdList) =>
            {
                // Blocks follow the queue: gm_person, gm_couple, gm_fam, then user_open, user_person when not world.
                Func<int, NetData.TournamentRankingInfo> tGet = i => pErCode == ErrorCode.CLEAR && i < pCmdList.Count ? pCmdList[i].Convert<NetData.TournamentRankingInfo>() : new NetData.TournamentRankingInfo();
                if (null != pCallback)
                    pCallback(pErCode, tGet(3), tGet(4), tGet(0), tGet(1), tGet(2));
            });
#endif
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void InQueryTournamentOwnRank(OnResultInQueryTournamentOwnRank pCallback)
        {
            // Sends get_my_tourn_utourn_rank with no parameters.
            Msg msg = GetMsgHolder();
            msg.cmd_list.Add(new NetMsg.Request.NoParam.Command(CMD.get_my_tourn_utourn_rank));
#if FOREIGN_REQUEST_LAYER // these lines call a request layer found nowhere in src/; the #else lines go through NetManager.RequestHelpers.cs
            BeginNCustomApply(msg, (rspIfno) =>
            {
                if (!rspIfno.objMsgRead.isValidType(rspIfno.Type, ProtoString.CMD.get_my_tourn_utourn_rank)) return;
                if (null != pCallback)
                    pCallback(rspIfno.objMsgRead.Root, rspIfno.Status);
            });
#else
            BeginNCustomApply(msg, (ErrorCode pErCode, List<NetMsgRes.NetMsgResBlock> pCmdList) =>
            {
                if (null != pCallback)
                    pCallback(pErCode, pErCode == ErrorCode.CLEAR ? pCmdList[0].ConvertToInData<List<NetData.OwnTournamentRank>>("my_rank") : null);
            });
#endif
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void InQueryTournamentRank(UIHelper.RankTournament pType, bool pIsAll, int pCurPage, OnResultInQueryRank pCallback, bool pIncludeOwn = false, OnResultInQueryTournamentOwnRank pCallbackOwn = null)
        {
            // When pIncludeOwn is set, the caller's own rank rides in the same message, so one
            // reply feeds both callbacks.
            Msg msg = GetMsgHolder();
            msg.cmd_list.Add(new NetMsg.Request.ReqStructRank.InqueryTournamentRank(pType, pIsAll, pCurPage));
            if (pIncludeOwn) msg.cmd_list.Add(new NetMsg.Request.NoParam.Command(CMD.get_my_tourn_utourn_rank));
#if FOREIGN_REQUEST_LAYER // these lines call a request layer found nowhere in src/; the #else lines go through NetManager.RequestHelpers.cs
            BeginNCustomApply(msg, (rspIfno) =>
            {
                // A reply whose type is not get_rank skips both callbacks, including the own-rank
                // one.
                if (!rspIfno.objMsgRead.isValidType(rspIfno.Type, ProtoString.CMD.get_rank)) return;
                if (null != pCallback)
                    pCallback(new RspStructRank.Common(rspIfno.objMsgRead.Root));
                // The own-rank callback reads the same root as the rank list, and only when
                // pIncludeOwn is true.
                if (pIncludeOwn && null != pCallbackOwn) pCallbackOwn(rspIfno.objMsgRead.Root, rspIfno.Status);
            });
#else
            BeginNCustomApply(msg, (ErrorCode pErCode, List<NetMsgRes.NetMsgResBlock> pCmdList) =>
            {
                bool tOK = pErCode == ErrorCode.CLEAR;
                if (null != pCallback)
                    pCallback(pErCode, tOK && pType != UIHelper.RankTournament.gm_couple && pType != UIHelper.RankTournament.gm_fam ? pCmdList[0].Convert<NetData.InQueryRank>() : null,
                        tOK && pType == UIHelper.RankTournament.gm_couple ? pCmdList[0].Convert<NetData.InQueryRankCP>() : null, tOK && pType == UIHelper.RankTournament.gm_fam ? pCmdList[0].Convert<NetData.InQueryRankFam>() : null);
                if (pIncludeOwn && null != pCallbackOwn) pCallbackOwn(pErCode, tOK ? pCmdList[1].ConvertToInData<List<NetData.OwnTournamentRank>>("my_rank") : null);
            });
#endif
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void InQueryTournamentRank(UIHelper.RankWorldTournament pType, bool pIsAll, int pCurPage, OnResultInQueryRank pCallback, bool pIncludeOwn = false, OnResultInQueryTournamentOwnRank pCallbackOwn = null)
        {
            // This is the world-tournament overload. Its flow is the same as the one above.
            Msg msg = GetMsgHolder();
            msg.cmd_list.Add(new NetMsg.Request.ReqStructRank.InqueryTournamentRank(pType, pIsAll, pCurPage));
            if (pIncludeOwn) msg.cmd_list.Add(new NetMsg.Request.NoParam.Command(CMD.get_my_tourn_utourn_rank));
#if FOREIGN_REQUEST_LAYER // these lines call a request layer found nowhere in src/; the #else lines go through NetManager.RequestHelpers.cs
            BeginNCustomApply(msg, (rspIfno) =>
            {
                // A reply whose type is not get_rank skips both callbacks.
                if (!rspIfno.objMsgRead.isValidType(rspIfno.Type, ProtoString.CMD.get_rank)) return;
                if (null != pCallback)
                    pCallback(new RspStructRank.Common(rspIfno.objMsgRead.Root));

                if (pIncludeOwn && null != pCallbackOwn) pCallbackOwn(rspIfno.objMsgRead.Root, rspIfno.Status);
            });
#else
            BeginNCustomApply(msg, (ErrorCode pErCode, List<NetMsgRes.NetMsgResBlock> pCmdList) =>
            {
                bool tOK = pErCode == ErrorCode.CLEAR;
                if (null != pCallback)
                    pCallback(pErCode, tOK && pType == UIHelper.RankWorldTournament.gm_person ? pCmdList[0].Convert<NetData.InQueryRank>() : null,
                        tOK && pType == UIHelper.RankWorldTournament.gm_couple ? pCmdList[0].Convert<NetData.InQueryRankCP>() : null, tOK && pType == UIHelper.RankWorldTournament.gm_fam ? pCmdList[0].Convert<NetData.InQueryRankFam>() : null);
                if (pIncludeOwn && null != pCallbackOwn) pCallbackOwn(pErCode, tOK ? pCmdList[1].ConvertToInData<List<NetData.OwnTournamentRank>>("my_rank") : null);
            });
#endif
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void InQueryTopRanker(OnResultInQueryTopRanker pCallback)
        {
            // Season, week and honor top rankers are requested together in one message.
            Msg msg = GetMsgHolder();
            msg.cmd_list.Add(new NetMsg.Request.ReqStructRank.InQueryTopRanker(UIHelper.RankSeason.season));
            msg.cmd_list.Add(new NetMsg.Request.ReqStructRank.InQueryTopRanker(UIHelper.RankSeason.week));
            msg.cmd_list.Add(new NetMsg.Request.ReqStructRank.InQueryTopRanker(UIHelper.RankSeason.honor));
#if FOREIGN_REQUEST_LAYER // these lines call a request layer found nowhere in src/; the #else lines go through NetManager.RequestHelpers.cs
            BeginNCustomApply(msg, (rspIfno) =>
            {
                // If the reply's type is not get_href_rank, the handler returns without calling
                // pCallback.
                if (!rspIfno.objMsgRead.isValidType(rspIfno.Type, ProtoString.CMD.get_href_rank)) return;
                if (null != pCallback)
                    pCallback(new RspStructTopRank.Normal(rspIfno.objMsgRead.Root));
            });
#else
            BeginNCustomApply(msg, (ErrorCode pErCode, List<NetMsgRes.NetMsgResBlock> pCmdList) =>
            {
                // Queued season, week, honor; the callback takes week, season, honor.
                bool tOK = pErCode == ErrorCode.CLEAR;
                if (null != pCallback)
                    pCallback(pErCode, tOK ? pCmdList[1].Convert<NetData.InQueryRankingInfo>() : null, tOK ? pCmdList[0].Convert<NetData.InQueryRankingInfo>() : null, tOK ? pCmdList[2].Convert<NetData.InQueryRankingInfo>() : null);
            });
#endif
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void InQueryOwnRank(OnResultInQueryOwnRank pCallback)
        {
            // Sends get_my_rank with no parameters.
            Msg msg = GetMsgHolder();
            msg.cmd_list.Add(new NetMsg.Request.NoParam.Command(CMD.get_my_rank));
#if FOREIGN_REQUEST_LAYER // these lines call a request layer found nowhere in src/; the #else lines go through NetManager.RequestHelpers.cs
            BeginNCustomApply(msg, (rspIfno) =>
            {
                if (!rspIfno.objMsgRead.isValidType(rspIfno.Type, ProtoString.CMD.get_my_rank)) return;
                if (null != pCallback)
                    pCallback(rspIfno.objMsgRead.Root, rspIfno.Status);
            });
#else
            BeginNCustomApply(msg, (ErrorCode pErCode, List<NetMsgRes.NetMsgResBlock> pCmdList) =>
            {
                if (null != pCallback)
                    pCallback(pErCode, pErCode == ErrorCode.CLEAR ? pCmdList[0].Convert<NetData.InQueryOwnRank>() : null);
            });
#endif
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void InQueryRank(UIHelper.RankSeason pSeason, UIHelper.RankType pType, bool pIsAll, int pCurPage, OnResultInQueryRank pCallback, bool pIncludeOwn = false, OnResultInQueryOwnRank pCallbackOwn = null)
        {
            // With pIncludeOwn, get_my_rank is added to the same message as the rank page.
            Msg msg = GetMsgHolder();
            msg.cmd_list.Add(new NetMsg.Request.ReqStructRank.InqueryRank(pSeason, pType, pIsAll, pCurPage));
            if (pIncludeOwn) msg.cmd_list.Add(new NetMsg.Request.NoParam.Command(CMD.get_my_rank));
#if FOREIGN_REQUEST_LAYER // these lines call a request layer found nowhere in src/; the #else lines go through NetManager.RequestHelpers.cs
            BeginNCustomApply(msg, (rspIfno) =>
            {
                // A reply whose type is not get_rank skips both callbacks.
                if (!rspIfno.objMsgRead.isValidType(rspIfno.Type, ProtoString.CMD.get_rank)) return;
                if (null != pCallback)
                    pCallback(new RspStructRank.Common(rspIfno.objMsgRead.Root));
                if (pIncludeOwn && null != pCallbackOwn) pCallbackOwn(rspIfno.objMsgRead.Root, rspIfno.Status);
            });
#else
            BeginNCustomApply(msg, (ErrorCode pErCode, List<NetMsgRes.NetMsgResBlock> pCmdList) =>
            {
                bool tOK = pErCode == ErrorCode.CLEAR;
                if (null != pCallback)
                    pCallback(pErCode, tOK && pType != UIHelper.RankType.cp && pType != UIHelper.RankType.fp ? pCmdList[0].Convert<NetData.InQueryRank>() : null,
                        tOK && pType == UIHelper.RankType.cp ? pCmdList[0].Convert<NetData.InQueryRankCP>() : null, tOK && pType == UIHelper.RankType.fp ? pCmdList[0].Convert<NetData.InQueryRankFam>() : null);
                if (pIncludeOwn && null != pCallbackOwn) pCallbackOwn(pErCode, tOK ? pCmdList[1].Convert<NetData.InQueryOwnRank>() : null);
            });
#endif
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void ObtainRankReward(UIHelper.RankSeason pSeason, UIHelper.RankType pType, OnResultRankReward pCallback)
        {
            // Claims the ranking reward for the given season and type.
            Msg msg = GetMsgHolder();
            msg.cmd_list.Add(new NetMsg.Request.ReqStructRank.ObtainReward(pSeason, pType));
#if FOREIGN_REQUEST_LAYER // these lines call a request layer found nowhere in src/; the #else lines go through NetManager.RequestHelpers.cs
            BeginNCustomApply(msg, (rspIfno) =>
            {
                if (!rspIfno.objMsgRead.isValidType(rspIfno.Type, ProtoString.CMD.get_rank_reward)) return;

                RspStructRank.RewardResult resultData = new RspStructRank.RewardResult(rspIfno.objMsgRead.Root);
                NetData.ItemInfo resultItemInfo = new NetData.ItemInfo();

                // The reward item is read from set_reward, not get_reward. A missing packet leaves
                // the default ItemInfo.
                if (rspIfno.objMsgRead.GetPacket(ProtoString.CMD.set_reward) != null)
                    resultItemInfo = rspIfno.objMsgRead.GetPacket(ProtoString.CMD.set_reward).ToObject<NetData.ItemInfo>();

                // The third argument is always null.
                if (null != pCallback)
                    pCallback(resultData, resultItemInfo, null, rspIfno.Status);
            });
#else
            BeginNCustomApply(msg, (ErrorCode pErCode, List<NetMsgRes.NetMsgResBlock> pCmdList) =>
            {
                if (null != pCallback)
                    pCallback(pErCode, pErCode == ErrorCode.CLEAR ? pCmdList[0].Convert<NetData.InQueryOwnRewardRank>() : null);
            });
#endif
        }

        //너스업 랭킹 시즌에 대한 정보를 조회합니다.
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void InQueryRankNiceSeason(OnResultNiceRankSeason pCallback)
        {
            // Sends get_nice_season with no parameters.
            Msg msg = GetMsgHolder();
            msg.cmd_list.Add(new NetMsg.Request.NoParam.Command(CMD.get_nice_season));
#if FOREIGN_REQUEST_LAYER // these lines call a request layer found nowhere in src/; the #else lines go through NetManager.RequestHelpers.cs
            BeginNCustomApply(msg, (rspIfno) =>
            {
                //safe code
                int sSize = rspIfno.objMsgRead.Root[ProtoString.CMD.get_nice_season].Count;
                // An empty season array ends the handler without calling pCallback.
                if (sSize <= 0)
                {
                    return;
                }

                string jsonstr =  rspIfno.objMsgRead.Root[ProtoString.CMD.get_nice_season][0].GetValue("each_val");

                if (null != pCallback)
                    pCallback(rspIfno.objMsgRead.Root);
                  
            });
#else
            BeginNCustomApply(msg, (ErrorCode pErCode, List<NetMsgRes.NetMsgResBlock> pCmdList) =>
            {
                if (null != pCallback)
                    pCallback(pErCode, pErCode == ErrorCode.CLEAR ? pCmdList[0].ConvertToInData<List<string>>("seasons") : null);
            });
#endif
        }
        #endregion
    }
}
