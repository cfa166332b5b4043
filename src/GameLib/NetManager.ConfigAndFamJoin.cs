/*
 * Builds and sends client requests to the game server for growth packages, pay events, VIP shop
 * purchases, server config, attendance, sign-out and account deletion, coupons, the cube store,
 * and family creation, search, joining and membership. Every method takes a message from
 * GetMsgHolder, appends one or more commands to its cmd_list in a fixed order, and hands it to
 * BeginNCustomApply or BeginNResultApply. Custom-apply callbacks read result blocks by position
 * and convert a payload only when the code is CLEAR, passing null otherwise. Result-apply methods
 * report just an ErrorCode to the caller.
 */
using GameLib;
using static GameLib.NetData;
using static GameLib.NetMsg.Request;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using UnityEngine;
using System.Runtime.CompilerServices;
namespace GameLib
{
    public partial class NetManager : SingletonWithMono<NetManager>
    {

        /// <summary>
        /// 그로스 패키지 받기
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
		public static void ReqGetGrowthPackageItem(string pProductID,int pLevel, List<NetData.SelectSbox> pSboxList, NetManager.OnResultObtain pCallback)
		{
			// Every command added below goes out together in this one message.
			NetMsg.Request.Msg _msg = GetMsgHolder(true);
			// The grant command is added first because the callback reads its obtain_list from
			// _result[0]. Moving any command in front of it would make that read hit the wrong
			// block.
			_msg.cmd_list.Add(new NetMsg.Request.ReqStructInApp.GetGrowthPackageItem(pProductID, pLevel, pSboxList));
			// The monetary query with all five flags, the energy query and the coupon query follow
			// the grant in the same message. This callback never reads their result blocks.
			_msg.cmd_list.Add(new NetMsg.Request.ReqStructUser.Monetary(true, true, true, true, true));
			_msg.cmd_list.Add(new NetMsg.Request.NoParam.Command(CMD.get_user_energy.ToString()));
			_msg.cmd_list.Add(new NetMsg.Request.NoParam.Command(CMD.get_user_coupons));
			// On any code other than CLEAR, the callback gets null as its payload and _result is
			// never indexed, so an empty result list on failure is not touched.
			BeginNCustomApply(_msg, (ErrorCode pErCode, List<NetMsg.NetMsgRes.NetMsgResBlock> _result) => {

				if (pCallback != null)
					pCallback(pErCode, pErCode == ErrorCode.CLEAR ? _result[0].ConvertToInData<List<NetData.ObtainObj>>("obtain_list") : null);
			});
		}

        /// <summary>
        /// 가능한 이벤트 상품 갱신
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void ReqInqueryPayEvent(BuildConfiguration.StoreType pStore, NetManager.OnResultPayEvent pCallback)
		{
			NetMsg.Request.Msg msg = GetMsgHolder(true);
			// The store type enum is sent as its integer value.
			msg.cmd_list.Add(new NetMsg.Request.ReqStructInApp.GetPayEventDatas((int)pStore));
			// The whole first block is converted to PayEventStatus rather than one named field
			// inside it.
			BeginNCustomApply(msg, (ErrorCode pErCode, List<NetMsg.NetMsgRes.NetMsgResBlock> _result) => {
				if (pCallback != null)
					pCallback(pErCode, pErCode == ErrorCode.CLEAR ? _result[0].Convert<NetData.PayEventStatus>() : null);
			});
		}

        /// <summary>
        /// 상점에서 구매
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
		public static void ReqPurchaseFromVipShop(string pProd_type, string pProd_id, int pProd_qty, List<NetData.SelectSbox> pSboxList,
			string pBuy_type, string pBuy_id, int pBuy_qty, NetManager.OnResultObtain pCallback)
		{
			NetMsg.Request.Msg _msg = GetMsgHolder(true);
			// The purchased item (type, id, quantity, sbox choices) and the payment (type, id,
			// quantity) are passed as two separate groups of arguments.
			_msg.cmd_list.Add(new NetMsg.Request.ReqStructInApp.ReqPurchaseVipShop(pProd_type, pProd_id, pProd_qty, pSboxList,
				pBuy_type, pBuy_id, pBuy_qty));
			// The monetary and coupon queries ride after the purchase; unlike the growth package,
			// no energy query is added. The callback reads only block 0.
			_msg.cmd_list.Add(new NetMsg.Request.ReqStructUser.Monetary(true, true, true, true, true));
			_msg.cmd_list.Add(new NetMsg.Request.NoParam.Command(CMD.get_user_coupons));
			BeginNCustomApply(_msg, (ErrorCode pErCode, List<NetMsg.NetMsgRes.NetMsgResBlock> _result) => {
				if (pCallback != null)
					pCallback(pErCode, pErCode == ErrorCode.CLEAR ? _result[0].ConvertToInData<List<NetData.ObtainObj>>("obtain_list") : null);
			});
		}

        /// <summary>
        /// 서버설정 갱신 받기
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void ConfigRefresh(NetManager.OnResultConfig pCallback)
		{
			NetMsg.Request.Msg msg = GetMsgHolder(true);
			// A single command, so the config is always block 0.
			msg.cmd_list.Add(new NetMsg.Request.NoParam.Command(CMD.get_config.ToString()));
			// On CLEAR the whole first block becomes a GameConfig; otherwise the callback gets
			// null.
			BeginNCustomApply(msg, (ErrorCode pErCode, List<NetMsg.NetMsgRes.NetMsgResBlock> _result) => {

				if (pCallback != null)
					pCallback(pErCode, pErCode == ErrorCode.CLEAR ? _result[0].Convert<NetData.GameConfig>() : null);
			});
		}

		/// <summary>
		/// 설정 적용 요청
		/// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void ApplyConfig(string pWhisp, string pNote, string pInvite, bool pNotice, bool pNight, bool pGift, bool pEnergy, bool profile, OnCompleteResult pCallback)
		{
			NetMsg.Request.Msg msg = GetMsgHolder(true);

			// The eight settings are passed positionally, so the argument order here must match
			// the Apply constructor.
			msg.cmd_list.Add(new NetMsg.Request.ReqStructConfig.Apply(pWhisp, pNote, pInvite,
				pNotice, pNight, pGift, pEnergy, profile));

			// Only an ErrorCode comes back; no settings are read from the response.
			BeginNResultApply(msg, pCallback);
		}

        /// <summary>
        /// 출석부 정보 갱신
        /// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void AttendRefresh(OnResultAttend pCallback)
		{
			NetMsg.Request.Msg msg = GetMsgHolder(true);
			// The set_attend command is what returns the attendance state, converted from block 0
			// to AttendObj.
			msg.cmd_list.Add(new NetMsg.Request.NoParam.Command(CMD.set_attend.ToString()));
			BeginNCustomApply(msg, (ErrorCode pErCode, List<NetMsg.NetMsgRes.NetMsgResBlock> _result) => {

				if (pCallback != null)
					pCallback(pErCode, pErCode == ErrorCode.CLEAR ? _result[0].Convert<NetData.AttendObj>() : null);
			});
		}

        /// <summary>
        /// 신규 출석부 계산 추가
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void NewAttendRefresh(OnResultNewAttend pCallback)
		{
			NetMsg.Request.Msg msg = GetMsgHolder(true);
			// Same shape as AttendRefresh, but uses set_new_attend and converts to NewAttendObj.
			msg.cmd_list.Add(new NetMsg.Request.NoParam.Command(CMD.set_new_attend.ToString()));
			BeginNCustomApply(msg, (ErrorCode pErCode, List<NetMsg.NetMsgRes.NetMsgResBlock> _result) => {
				if (pCallback != null)
					pCallback(pErCode, pErCode == ErrorCode.CLEAR ? _result[0].Convert<NetData.NewAttendObj>() : null);
			});
		}
        /// <summary>
        /// 계정 로그아웃
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void AccountSingout(OnCompleteResult pCallback)
		{
			NetMsg.Request.Msg msg = GetMsgHolder(true);
			// Sign-out sends no parameters and reports only an ErrorCode.
			msg.cmd_list.Add(new NetMsg.Request.NoParam.Command(CMD.set_signout.ToString()));
			BeginNResultApply(msg, pCallback);
		}


		/// <summary>
		/// 계정 탈퇴 신청 (애플)
		/// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void BookingDelAccount(OnCompleteResult pCallback)
		{
			NetMsg.Request.Msg msg = GetMsgHolder(true);
			// Deletion is requested with set_secede and no parameters; only an ErrorCode is
			// reported.
			msg.cmd_list.Add(new NetMsg.Request.NoParam.Command(CMD.set_secede.ToString()));
			BeginNResultApply(msg, pCallback);
		}

		/// <summary>
		///  계정 탈퇴 취소
		/// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void RevokBookingDelAccount(string pAccountType, string pAccountID, OnCompleteResult pCallback)
		{
			// This is the only request in this file that passes false to GetMsgHolder. The account
			// is named explicitly by its type and ID.
			NetMsg.Request.Msg msg = GetMsgHolder(false);
			msg.cmd_list.Add(new NetMsg.Request.ReqStructConfig.RevokeAccount(pAccountType, pAccountID));
			BeginNResultApply(msg, pCallback);
		}

		/// <summary>
		/// 계정 탈퇴 신청 (계정 데이터 웹 삭제 예약)
		/// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void AvatarDelReserve(OnCompleteResult pCallback)
		{
			NetMsg.Request.Msg msg = GetMsgHolder(true);
			// Reserves deletion with set_secede_reserve, a different command from
			// BookingDelAccount.
			msg.cmd_list.Add(new NetMsg.Request.NoParam.Command(CMD.set_secede_reserve.ToString()));
			BeginNResultApply(msg, pCallback);
		}

        /// <summary>
        /// 쿠폰 사용 요청
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void ReqCuponUse(string pCode, OnCompleteResult pCallback)
		{
			NetMsg.Request.Msg _msg = GetMsgHolder(true);
			// The code string is sent as given; no empty or null check is made here.
			_msg.cmd_list.Add(new NetMsg.Request.ReqStructConfig.Cupon(pCode));
			BeginNResultApply(_msg, pCallback);
		}

        /// <summary>
        /// 큐브 스토어 상품 조회
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void InqueryCubeStoreProduct(NetManager.OnResultSecretCubeStore pCallback)
		{
			NetMsg.Request.Msg msg = GetMsgHolder(true);
			// The product list is read from the secret_list field of block 0.
			msg.cmd_list.Add(new NetMsg.Request.NoParam.Command(CMD.get_secret_list.ToString()));
			BeginNCustomApply(msg, (ErrorCode pErCode, List<NetMsg.NetMsgRes.NetMsgResBlock> _result) => {
				if (pCallback != null)
					pCallback(pErCode, pErCode == ErrorCode.CLEAR ? _result[0].ConvertToInData<List<NetData.CubeStoreProduct>>("secret_list") : null);
			});
		}


        #region ##### FAM ##### 가문 관련한...
        // 가문 생성
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void ReqCreateFAM(string pFamNM, string pConfirm, int[] pCtg, OnCompleteResult pCallback)
		{
			NetMsg.Request.Msg msg = GetMsgHolder(true);
			// The create command comes first, followed by an account query and a monetary query
			// with all five flags.
			msg.cmd_list.Add(new ReqStructFAM.Create(pFamNM, pConfirm, pCtg));
			msg.cmd_list.Add(new NetMsg.Request.NoParam.Command(CMD.get_user_account.ToString()));
			msg.cmd_list.Add(new ReqStructUser.Monetary(true, true, true, true, true));
			// The callback gets only the error code; none of the three result blocks are read
			// here.
			BeginNCustomApply(msg, (ErrorCode pErCode, List<NetMsg.NetMsgRes.NetMsgResBlock> _result) =>
			{
				if (pCallback != null)
					pCallback(pErCode);
			});
		}

        /// <summary>
        /// 추천 가문 요청.
        /// name null 이면 자동인식
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void ReqRecommandFAM(int[] pCtg, string pFamNM, OnResultFamRecommand pCallback)
		{
			NetMsg.Request.Msg msg = GetMsgHolder(true);
			{
				// A null or empty name is sent as string.Empty and a null category array as a
				// zero-length array, so neither field is null in the request.
				msg.cmd_list.Add(new ReqStructFAM.Recommand(
					!string.IsNullOrEmpty(pFamNM) ? pFamNM : string.Empty,
					pCtg != null ? pCtg : new int[0]
				));
			}
			BeginNCustomApply(msg, (ErrorCode pErCode, List<NetMsg.NetMsgRes.NetMsgResBlock> _result) => {
				// The recommendations come from the recommand_list field of block 0.
				if (pCallback != null)
					pCallback(pErCode, pErCode == ErrorCode.CLEAR ? _result[0].ConvertToInData<List<NetData.Fam>>("recommand_list") : null);
			});
		}

        /// <summary>
        /// 가문 가입 승인 요청 (가문장)
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void ReqJoinFAM(int pFamSeq, OnResultFamSendJoin pCallback)
		{
			NetMsg.Request.Msg msg = GetMsgHolder(true);
			// Uses get_fam_join_req with the family sequence number; the callback reads the
			// join_immediate field of block 0 as a string.
			msg.cmd_list.Add(new ReqStructFAM.ReqFamCommand(CMD.get_fam_join_req, pFamSeq));
			BeginNCustomApply(msg, (ErrorCode pErCode, List<NetMsg.NetMsgRes.NetMsgResBlock> _result) => {
				if (pCallback != null)
					pCallback(pErCode, pErCode == ErrorCode.CLEAR ? _result[0].ConvertToInData<string>("join_immediate") : null);
			});
		}

        /// <summary>
        /// 가문 가입 신청
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void ReqSendJoinFam(int pFamSeq, OnResultFamSendJoin pCallback)
		{
			NetMsg.Request.Msg msg = GetMsgHolder(true);
			// Same shape as ReqJoinFAM but with set_fam_join_req, so both share the
			// OnResultFamSendJoin callback and the join_immediate string.
			msg.cmd_list.Add(new ReqStructFAM.ReqFamCommand(CMD.set_fam_join_req, pFamSeq));
			BeginNCustomApply(msg, (ErrorCode pErCode, List<NetMsg.NetMsgRes.NetMsgResBlock> _result) => {
				if (pCallback != null)
					pCallback(pErCode, pErCode == ErrorCode.CLEAR ? _result[0].ConvertToInData<string>("join_immediate") : null);
			});
		}

        /// <summary>
        /// 가문 가입 신청 취소
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void ReqSendRevokeJoinFam(int pFamSeq, OnCompleteResult pCallback)
		{
			NetMsg.Request.Msg msg = GetMsgHolder(true);
			// Cancels a pending application by family sequence number; only an ErrorCode is
			// reported.
			msg.cmd_list.Add(new ReqStructFAM.ReqFamCommand(CMD.set_fam_join_req_cancel, pFamSeq));
			BeginNResultApply(msg, pCallback);
		}

        /// <summary>
        /// 가문 탈퇴
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void ReqSendLeaveFam(OnCompleteResult pCallback)
		{
			NetMsg.Request.Msg msg = GetMsgHolder(true);
			msg.cmd_list.Add(new NetMsg.Request.NoParam.Command(CMD.set_fam_leave.ToString()));
			// The caller's callback is wrapped so it is invoked only when it is not null.
			BeginNResultApply(msg, (ErrorCode _result) => {
				if (pCallback != null)
					pCallback(_result);
			});
		}


        /// <summary>
        /// 가입 신청 중인 가문 목록
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void ReqWaitFAMList(OnResultFamRecommand pCallback)
		{
			NetMsg.Request.Msg msg = GetMsgHolder(true);
			// The families with pending applications are read from the wait_list field of block 0.
			msg.cmd_list.Add(new NetMsg.Request.NoParam.Command(CMD.get_fam_wait_confirm.ToString()));
			
			BeginNCustomApply(msg, (ErrorCode pErCode, List<NetMsg.NetMsgRes.NetMsgResBlock> _result) => {
				if (pCallback != null)
					pCallback(pErCode, pErCode == ErrorCode.CLEAR ? _result[0].ConvertToInData<List<NetData.Fam>>("wait_list") : null);
			});
		}

        /// <summary>
        /// 가입 신청 중인 유저 목록
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void ReqWaitFAMUserList(OnResultFam_Member pCallback)
		{
			NetMsg.Request.Msg msg = GetMsgHolder(true);
			msg.cmd_list.Add(new NetMsg.Request.NoParam.Command(CMD.get_fam_wait_users.ToString()));

			// The third callback argument is always null here because no today-count command is
			// added.
			BeginNCustomApply(msg, (ErrorCode pErCode, List<NetMsg.NetMsgRes.NetMsgResBlock> _result) => {
				if (pCallback != null)
					pCallback(pErCode, pErCode == ErrorCode.CLEAR ? _result[0].ConvertToInData<List<NetData.Friend>>("fam_user_list") : null, null);
			});
		}



        /// <summary>
        /// 패밀리 정보 요청, pFamSeq==0 이면 현재 USER에 존재하는 PVP/이벤트 가문에대한 정보
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void ReqFAM_INFO(int pFamSeq, OnResultFam_Info pCallback)
		{
			NetMsg.Request.Msg msg = GetMsgHolder(true);
			// pFamSeq is passed through unchanged, including 0.
			msg.cmd_list.Add(new ReqStructFAM.ReqFamCommand(
				CMD.get_fam_info,
				pFamSeq));

			BeginNCustomApply(msg, (ErrorCode pErCode, List<NetMsg.NetMsgRes.NetMsgResBlock> _result) => {
				if (pCallback != null)
					pCallback(pErCode, pErCode == ErrorCode.CLEAR ? _result[0].ConvertToInData<List<NetData.FamInfo>>("info") : null);
			});
		}

        /// <summary>
        /// 가문원 목록 요청
        /// </summary>
        /// <param name="pReqTodayInfo">오늘 일자가 변경되었는지 체크하고 싶은 경우 요청.</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void ReqFAM_Member(int pFamSeq, bool pReqTodayInfo, OnResultFam_Member pCallback)
		{
			NetMsg.Request.Msg msg = GetMsgHolder(true);
			msg.cmd_list.Add(new ReqStructFAM.ReqFamCommand(
				CMD.get_fam_users,
				pFamSeq));
			// When requested, the today-count command is appended after get_fam_users and so lands
			// at index 1.
			if (pReqTodayInfo)
				msg.cmd_list.Add(new NetMsg.Request.NoParam.Command(CMD.get_fam_today_cnt.ToString()));

			// The member list comes from block 0. The list from block 1 is read only when the code
			// is CLEAR and pReqTodayInfo is true. For example, with pReqTodayInfo false there is
			// only one command and the third argument is null.
			BeginNCustomApply(msg, (ErrorCode pErCode, List<NetMsg.NetMsgRes.NetMsgResBlock> _result) => {
				if (pCallback != null)
					pCallback(pErCode, pErCode == ErrorCode.CLEAR ? _result[0].ConvertToInData<List<NetData.Friend>>("fam_user_list") : null, pErCode == ErrorCode.CLEAR && pReqTodayInfo ? _result[1].ConvertToInData<List<NetData.FamWeekUserInfo>>("list") : null);
			});
		}


        /// <summary>
        /// 가문원 목록 요청
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void ReqFAM_MemberWithInfo(int pFamSeq, bool pReqTodayInfo, OnResultFam_MemberWithInfo pCallback)
		{
			NetMsg.Request.Msg msg = GetMsgHolder(true);

			// The info command goes first, making its result block 0.
			msg.cmd_list.Add(new ReqStructFAM.ReqFamCommand(
				CMD.get_fam_info,
				pFamSeq));
			// Members go second, so their list is read from block 1.
			msg.cmd_list.Add(new ReqStructFAM.ReqFamCommand(
				CMD.get_fam_users,
				pFamSeq));

			// Appended last when requested, so its block is index 2.
			if (pReqTodayInfo)
				msg.cmd_list.Add(new NetMsg.Request.NoParam.Command(CMD.get_fam_today_cnt.ToString()));

			// Three payloads are passed: info from block 0 and members from block 1 on CLEAR, and
			// the today list from block 2 only when CLEAR and pReqTodayInfo are both true.
			BeginNCustomApply(msg, (ErrorCode pErCode, List<NetMsg.NetMsgRes.NetMsgResBlock> _result) => {
				if (pCallback != null)
					pCallback(pErCode, pErCode == ErrorCode.CLEAR ? _result[0].ConvertToInData<List<NetData.FamInfo>>("info") : null, pErCode == ErrorCode.CLEAR ? _result[1].ConvertToInData<List<NetData.Friend>>("fam_user_list") : null, pErCode == ErrorCode.CLEAR && pReqTodayInfo ? _result[2].ConvertToInData<List<NetData.FamWeekUserInfo>>("list") : null);
			});
		}

		#endregion


	}
}
