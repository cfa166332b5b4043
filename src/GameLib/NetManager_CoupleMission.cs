using System;
using System.Collections.Generic;
using static GameLib.NetData;
using static GameLib.NetMsg.NetMsgReq;
using static GameLib.NetMsg.NetMsgRes;
using static GameLib.NetMsg.Request;
using static GameLib.NetMsg.Request.NoParam;
using System.Runtime.CompilerServices;

namespace GameLib
{
	public partial class NetManager
	{
       [MethodImpl(MethodImplOptions.NoInlining)]
        public static void UpdateCoupleNickName(string pCurCoupleNickName, string pCoupleNickName, OnCompleteResult pCallback)
        {
            var z_Msg = GetMsgHolder(true);
            z_Msg.cmd_list.Add(new ReqStructCoupleMission.CoupleNickName(pCurCoupleNickName, pCoupleNickName));
            // Currency is refreshed after the nickname change, so any charge it made appears in
            // the returned totals.
            z_Msg.cmd_list.Add(new ReqStructUser.Monetary(true, true, true, true, true));
            BeginNCustomApply(z_Msg, config => pCallback(config.errorCode));
        }

		/* -----------------------------------------------------------------------------------
		 * 177. couple.mission.all_status
		 ----------------------------------------------------------------------------------- */
        [MethodImpl(MethodImplOptions.NoInlining)]
		public static void CoupleMissionAllStatus(String pGroupID, OnResultCoupleMissionStatus pCallback)
		{
            // pGroupID is not sent; the command asks for the statuses of all couple missions.
            var z_Msg = GetMsgHolder(true);
            z_Msg.cmd_list.Add(new Command(CMD.get_couple_mission_statuses));
            BeginNCustomApply(z_Msg, config => pCallback(config.errorCode, config.errorCode == ErrorCode.CLEAR ? config.cmdList[0].Convert<CoupleMissionStatus>() : null));
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void CoupleMissionGetReward(String pGroup_id, String pMission_id, int pMission_num, List<SelectSbox> pSelectBoxs, OnResultCoupleMissionReward pCallback)
		{
			var z_Msg = GetMsgHolder (true);
			z_Msg.cmd_list.Add (new ReqStructCoupleMission.CoupleMissionGetReward(pGroup_id, pMission_id, pMission_num, pSelectBoxs));

			// Coupons and mission statuses are queued after the reward claim so they come back
			// already updated by it.
			z_Msg.cmd_list.Add (new Command (CMD.get_user_coupons));
			z_Msg.cmd_list.Add (new Command (CMD.get_couple_mission_statuses));

#if FOREIGN_REQUEST_LAYER // these lines call a request layer found nowhere in src/; the #else lines go through NetManager.RequestHelpers.cs
            // Wraps the caller's callback to record analytics for each reward result before
            // handing over the whole response.
            OnInvalidCheckCompleteList tempCallcack = (config) =>
            {
                var z_List = config.GetResultList<ResultCoupleMission.CoupleMissionGetReward>();
                foreach (var z_Reward in z_List)
                {
                    if (z_Reward.result != CouponResultConvert.Success)
                    {
                        // Every non-success result is tracked together with its result code.
                        AnalyticsManager.Instance.TrackNetwork("Couple_Attend_Success_Fail", z_Reward.result);
                    }
                    else
                    {
						// A success event is tracked only while the current story type is COUPLE.
						if(StoryCollectionController.GetCurStoryType() == StoryType.COUPLE)
							AnalyticsManager.Instance.TrackNetwork("Couple_Attend_Success", Datas.Instance().member_no);
                    }
                }

                // pCallback always runs once, whatever the outcome and even when no reward results
                // came back.
                pCallback(config);
            };
#else
            // Block 0 answers the claim, block 2 the refreshed statuses; the coupons (block 1)
            // are stored already.
            OnInvalidCheckCompleteList tempCallcack = (pErCode, pCmdList) =>
            {
                bool tOK = pErCode == ErrorCode.CLEAR;
                pCallback(pErCode, tOK ? pCmdList[0].ConvertToInData<List<ObtainObj>>("obtain_list") : null, tOK ? pCmdList[2].Convert<CoupleMissionStatus>() : null);
            };
#endif

			BeginNCustomApply (z_Msg, tempCallcack);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void CoupleMissionGetClearReward(String pGroup_id, int pNum, List<SelectSbox> pSelectBoxs, OnResultCoupleMissionReward pCallback)
		{
			var z_Msg = GetMsgHolder (true);
			z_Msg.cmd_list.Add (new ReqStructCoupleMission.CMGetHeartStampReward(pGroup_id,pNum, pSelectBoxs));

			// As with mission rewards, coupons and statuses are refreshed after the heart stamp
			// claim in the same batch.
			z_Msg.cmd_list.Add (new Command (CMD.get_user_coupons));
			z_Msg.cmd_list.Add (new Command (CMD.get_couple_mission_statuses));
			BeginNCustomApply (z_Msg, config => pCallback(config.errorCode, config.errorCode == ErrorCode.CLEAR ? config.cmdList[0].ConvertToInData<List<ObtainObj>>("obtain_list") : null, config.errorCode == ErrorCode.CLEAR ? config.cmdList[2].Convert<CoupleMissionStatus>() : null));
		}

		/* -----------------------------------------------------------------------------------
		 * 185. couple.mission.storage
		 ----------------------------------------------------------------------------------- */
        [MethodImpl(MethodImplOptions.NoInlining)]
		public static void ReqCoupleStorageList(String pStorageType, int pCurPage, OnResultCoupleStorageList pCallback)
		{
			var z_Msg = GetMsgHolder(true);
			z_Msg.cmd_list.Add(new ReqStructCoupleMission.CoupleStorage(pStorageType, pCurPage));
			BeginNCustomApply(z_Msg, config => pCallback(config.errorCode, config.errorCode == ErrorCode.CLEAR ? config.cmdList[0].ConvertToInData<List<CoupleStorageData>>("inven_list") : null));
		}

		/* =======================================================================================
         * 183. couple.mission.item.sell
           ======================================================================================= */
        [MethodImpl (MethodImplOptions.NoInlining)]
        public static void ReqSellCoupleItem (String pItem_id, int pAmount, OnResultSellCoupleItemInfo pCallback)
        {
            var z_Msg = GetMsgHolder (true);
            z_Msg.cmd_list.Add (new ReqStructCoupleMission.CoupleItemSell (pItem_id, pAmount));

            BeginNCustomApply (z_Msg, config => pCallback(config.errorCode, config.errorCode == ErrorCode.CLEAR ? config.cmdList[0].Convert<SellCoupleItemInfo>() : null));
        }

		/* =======================================================================================
         * 184. couple.mission.item.upgrade
           ======================================================================================= */
		[MethodImpl (MethodImplOptions.NoInlining)]
		public static void ReqUpgradeCoupleItem(String pItem_id, String pMonetary, int pPrice, int pAmount, OnResultUpgradeCoupleItemInfo pCallback)
		{
			var z_Msg = GetMsgHolder (true);
			// Price and currency type come from the client together with the amount; nothing
			// refreshes currency in this batch.
			z_Msg.cmd_list.Add (new ReqStructCoupleMission.CoupleItemUpgrade (pItem_id, pMonetary, pPrice, pAmount));

			BeginNCustomApply(z_Msg, config => pCallback(config.errorCode, config.errorCode == ErrorCode.CLEAR ? config.cmdList[0].Convert<UpgradeCoupleItemInfo>() : null));
		}
	}
}
