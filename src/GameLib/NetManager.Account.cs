using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Security.Cryptography;

// 네트워크 매니저
namespace GameLib {
	public partial class NetManager : SingletonWithMono<NetManager>
	{
		/// <summary>
		/// Reading this property clears the stored value, so each assigned tournament info can be
		/// read only once; a second read returns null until it is set again.
		/// </summary>
		public static NetData.UserTournamentInfo UserTournamentInfo {
			get {
				NetData.UserTournamentInfo r = _userTournamentInfo;
				_userTournamentInfo = null;
				return r;
			}
			set {
				_userTournamentInfo = value;
			}
		}

		/// <summary>
		/// 인앱 상품 구매 검증 -> 게임서버 응답 (일반 요청과 동일)
		/// </summary>
		public static void OnRequestMissingRecipetValid(NetInAppModule.ReqPayment pPayment, OnCompleteResult pCallback)
		{
			NetMsg.Request.Msg tMsg = GetMsgHolder(true);
			tMsg.cmd_list.Add(new NetMsg.Request.ReqStructInApp.ResultSendGameServer((int)pPayment.store, pPayment.productID, pPayment.ownUserSeq, pPayment.recipet, pPayment.orderNum, pPayment.acceptMarketNum, pPayment.server_id));
			// After verification the same batch refreshes all monetary fields, VIP and ruby, so
			// balances show the purchase without a second request.
			tMsg.cmd_list.Add(new NetMsg.Request.ReqStructUser.Monetary(true, true, true, true, true));
			tMsg.cmd_list.Add(new NetMsg.Request.NoParam.Command(CMD.get_vip.ToString()));
			tMsg.cmd_list.Add(new NetMsg.Request.NoParam.Command(CMD.get_user_ruby.ToString()));
			BeginNResultApplyOnBackground(tMsg, pCallback);
		}

		/// <summary>
		/// 추(프로모션) 인앱 상품 구매 검증 -> 게임서버 응답 (일반 요청과 동일)
		/// </summary>
		public static void OnRequestPromotionProduct(NetInAppModule.ReqPayment pPayment, OnCompleteResult pCallback)
		{
			NetMsg.Request.Msg tMsg = GetMsgHolder(true);
			// The price sent comes from the client configuration for this product, not from the
			// payment object.
			tMsg.cmd_list.Add(new NetMsg.Request.ReqStructInApp.PromotionProductPurchase((int)pPayment.store, pPayment.productID, GameConfiguration.Instance.GetPromotionPrice(pPayment.productID), pPayment.recipet, pPayment.acceptMarketNum));
			tMsg.cmd_list.Add(new NetMsg.Request.ReqStructUser.Monetary(true, true, true, true, true));
			tMsg.cmd_list.Add(new NetMsg.Request.NoParam.Command(CMD.get_vip.ToString()));
			tMsg.cmd_list.Add(new NetMsg.Request.NoParam.Command(CMD.get_user_ruby.ToString()));
			BeginNResultApplyOnBackground(tMsg, pCallback);
		}

		/// <summary>
		/// 입력된 연동된 계정 있는지 체크.
		/// </summary>
		public static void AccountExist(BuildConfiguration.AccountType pAccountType, string pAccountID, OnAccountExists pCallback)
		{
			NetMsg.Request.Msg tMsg = GetMsgHolder(false);
			tMsg.cmd_list.Add(new NetMsg.Request.ReqStructUser.AccountExists((int)pAccountType, pAccountID));
			// pCallback gets the code too; the reply's "exists" is read only on success.
#if FOREIGN_REQUEST_LAYER // these lines call a request layer found nowhere in src/; the #else lines go through NetManager.RequestHelpers.cs
			BeginNCustomApply(tMsg, (NetData.lResult result) =>{
				if(result.nErrorCode == NetMsg.RESULT_SUCCESS_CODE)
				{
					pCallback(result.pData as NetResult.AccountExists);
				}
			});
#else
			BeginNCustomApply(tMsg, (ErrorCode pErCode, List<NetMsg.NetMsgRes.NetMsgResBlock> pCmdList) =>{
				pCallback(pErCode, pErCode == ErrorCode.CLEAR && pCmdList[0].ConvertToInData<bool>("exists"));
			});
#endif
		}

		/// <summary>
		/// 계정 블럭 확인
		/// </summary>
		public static void AccountBlockInfo()
		{
			NetMsg.Request.Msg tMsg = GetMsgHolder(false);
			tMsg.cmd_list.Add(new NetMsg.Request.ReqStructUser.AccountBlockInfo((int)AccountConfiguration.Instance.AccountType, AccountConfiguration.Instance.AccountID));
			// The result handler is cached in cne on first use, so later calls reuse the same
			// delegate instance.
			BeginNCustomApply(tMsg, cne ?? (cne = InitAccount));
		}

		/// <summary>
		/// 회원 가입. 비회원이 계정 생성하는 개념.
		/// </summary>
		public static void AccountJoin(OnCompleteResult pCallback)
		{
			// 로그인, 회원가입에서만 사용되는 값은 serverAccountType 값으로 설정해준다!

			NetMsg.Request.Msg tMsg = GetMsgHolder(false);
			// Join sends ServerAccountType, not AccountType, since only login and join use the
			// server-side type.
			AccountConfiguration tAccountConfiguration = AccountConfiguration.Instance;
			tMsg.cmd_list.Add(new NetMsg.Request.ReqStructUser.AccountJoin(tAccountConfiguration.GCM_TOKEN, (int)tAccountConfiguration.ServerAccountType, tAccountConfiguration.AccountID, tAccountConfiguration.AccountAuth));
			BeginNResultApply(tMsg, pCallback);
		}

		public static void AccountCreate(string pToken, BuildConfiguration.AccountType pAccountType, string pAccount_id, string pAccount_Auth, string pNick, string pSex, OnCompleteResult pCallback)
		{
			NetMsg.Request.Msg tMsg = GetMsgHolder(false);
			tMsg.cmd_list.Add(new NetMsg.Request.ReqStructUser.AccountCreate(pToken, (int)pAccountType, pAccount_id, pAccount_Auth, pNick, pSex));
			BeginNResultApply(tMsg, pCallback);
		}

		/// <summary>
		/// 추천인 기입.
		/// </summary>
		public static void AccountRcmd(string pRecommender, OnCompleteResult pCallback)
		{
			NetMsg.Request.Msg tMsg = GetMsgHolder(true);
			tMsg.cmd_list.Add(new NetMsg.Request.ReqStructUser.AccountRcmd(pRecommender));
			BeginNResultApply(tMsg, pCallback);
		}

		/// <summary>
		/// 계정 정보 갱신.
		/// </summary>
		public static void AccountRefresh(OnCompleteResult pCallback)
		{
			NetMsg.Request.Msg tMsg = GetMsgHolder(true);
			tMsg.cmd_list.Add(new NetMsg.Request.NoParam.Command(CMD.get_user_account.ToString()));
			BeginNResultApply(tMsg, pCallback);
		}

		/// <summary>
		/// 유저 정보 갱신(어플 명령-명령 처리함수.cs)
		/// </summary>
		public static void InqueryUserInformation(OnCompleteResult pCallback)
		{
			// This runs on the singleton's MonoBehaviour, so the coroutine stops if that object is
			// disabled or destroyed.
#if FOREIGN_REQUEST_LAYER // these lines call a request layer found nowhere in src/; the #else lines go through NetManager.RequestHelpers.cs
			SingletonWithMono<NetManager>.Instance.StartCoroutine(RequestInqueryUserInformation(
				(int nErrorCode, NetMsg.lResultRecv recv) => {
					pCallback(nErrorCode, recv);
				}
			));
#else
			// The account and money first (as RequestInqueryUserInformation below asks them) with the settings
			// the lobby reads (GameConfiguration: the photo and push options), then the secondary user data of
			// RefreshEnumerator (NetManager.UserData.cs); pCallback gets the first failure.
			NetMsg.Request.Msg tMsg = GetMsgHolder(true);
			tMsg.cmd_list.Add(new NetMsg.Request.NoParam.Command(CMD.get_user_account.ToString()));
			tMsg.cmd_list.Add(new NetMsg.Request.ReqStructUser.Monetary(true, true, true, true, true));
			tMsg.cmd_list.Add(new NetMsg.Request.NoParam.Command(CMD.get_config.ToString()));
			BeginNResultApply(tMsg, (ErrorCode pErCode) => {
				if (pErCode != ErrorCode.CLEAR)
					pCallback(pErCode);
				else
					SingletonWithMono<NetManager>.Instance.StartCoroutine(RefreshEnumerator(pCallback));
			});
#endif
		}

#if FOREIGN_REQUEST_LAYER

		/// <summary>
		/// Startup sequence, and the order matters: the patch check finishes first, then the block
		/// check and account request, then data fetch and patch update, then the monetary refresh.
		/// Each wait polls once per frame on a flag set by a callback, so a callback that never
		/// fires leaves the coroutine waiting forever.
		/// </summary>
		static IEnumerator RequestInqueryUserInformation(OnCompleteResult pCallback)
		{
			bool requestReady = false;
			NetMsg.lResultRecv result = null;

			// 업데이트 관련
			App_Patch.PatchManager.CheckResourceUpdate();
			while(!App_Patch.PatchManager.CheckComplete)
			{
				yield return new WaitForEndOfFrame();
			}

			// 계정블럭확인
			AccountBlockInfo();

			// 웹 주소 리시브
			NetMsg.Request.Msg tMsg = GetMsgHolder(true);
			tMsg.cmd_list.Add(new NetMsg.Request.NoParam.Command(CMD.get_user_account.ToString()));
			// This callback sets requestReady before it reads the result, and it also starts the
			// scene change. The same get_user_account result is read as both bool and string, so
			// both reads depend on that one command's payload.
			BeginNResultApply(tMsg, (int nErrorCode, NetMsg.lResultRecv lTempResult) => {
                result = lTempResult as NetMsg.lResultRecv;
				requestReady = true;

				GameData.BundleUpdate._BundleVersion.SetData(result.GetResult<bool>(CMD.get_user_account.ToString()));
				GameData.WebAddress.SetData(result.GetResult<string>(CMD.get_user_account.ToString()));

				GameCommon.Instance.ChangeScene(GameCommon.NextScene());
				// 웹 주소 리시브 완료
			});
			while(!requestReady)
			{
				yield return new WaitForEndOfFrame();
			}

			// 유저 정보 요청
			PublicPlugin.Plugins.FetchData();
			// Waits on UpdateComplete, which is a separate flag from CheckComplete above. The
			// flags are reset next so the monetary wait starts clean.
			while(!App_Patch.PatchManager.UpdateComplete)
			{
				yield return new WaitForEndOfFrame();
			}
			requestReady = false;
			result = null;

			// 유저 정보 요청
			MonetaryRefresh((int nErrorCode, NetMsg.lResultRecv recv) => {
				result = (NetMsg.lResultRecv)recv;
				requestReady = true;
			});
			while(!requestReady)
			{
				yield return new WaitForEndOfFrame();
			}

			// A null result here means the monetary callback gave nothing back. The coroutine
			// stops without calling pCallback, so the caller gets no completion in that case.
			if(null == result) yield break;			// 유저 정보 없음 (회원가입도 보낸게 없음)
			{
				ResultCheck tInvalidCheck = result.GetAllResultCheck();
				// The coroutine stops only when the alert check passes and a fatal error occurred.
				// Any other error still reaches pCallback below with its error code.
				if(tInvalidCheck.CheckWithAlert() && tInvalidCheck.OccurredFatalError()) yield break;		// 조작에 의한 종료
			}

			#region MAJOR UPDATE EVENT CHECK

			if(!UIConfiguration.Instance.IsMajorUpdateExamDone)
			{
				UIConfiguration.Instance.OnIntroSuccess();
			}
			else
			{
				// Haptic
				if(UserConfiguration.Instance.haptic)
				{
					GameCommon.Haptic.Haptic.SetMode(GameCommon.Haptic.Haptic.Mode.Enable);
				}
				else
				{
					GameCommon.Haptic.Haptic.SetMode(GameCommon.Haptic.Haptic.Mode.SystemDisable);
				}

				// Music or Sound or Voice
				if(SoundManager.MuteSound != null)
				{
					SoundManager.MuteSound();
				}
			}

			#endregion

			if(null != pCallback) pCallback(result.nErrorCode, result);
		}
#endif

		/// <summary>
		/// 머니 정보만 갱신.
		/// </summary>
		public static void MonetaryRefresh(OnCompleteResult pCallback)
		{
			NetMsg.Request.Msg tMsg = GetMsgHolder(true);
			tMsg.cmd_list.Add(new NetMsg.Request.ReqStructUser.Monetary(true, true, true, true, true));
			BeginNResultApply(tMsg, pCallback);
		}
		
	    /// <summary>
	    /// 웹충전창 띄우기 전에 갱신
	    /// </summary>
		public static void RefreshWebPay(OnCompleteResult pCallback)
		{
            NetMsg.Request.Msg tMsg = GetMsgHolder(true);
            tMsg.cmd_list.Add(new NetMsg.Request.ReqStructUser.Monetary(true, true, true, true, true));
            tMsg.cmd_list.Add(new NetMsg.Request.NoParam.Command(CMD.get_vip.ToString()));
            tMsg.cmd_list.Add(new NetMsg.Request.NoParam.Command(CMD.get_user_energy.ToString()));
			BeginNResultApply(tMsg, pCallback);
		}

        // 루비 정보(패킷 리미터 무시버전)
        public static void RubyInformation( OnResultRubyInformation pCallback )
        {
            NetMsg.Request.Msg tMsg = GetMsgHolder(true);
            tMsg.cmd_list.Add(new NetMsg.Request.NoParam.Command(CMD.get_user_ruby.ToString()));

#if FOREIGN_REQUEST_LAYER // these lines call a request layer found nowhere in src/; the #else lines go through NetManager.RequestHelpers.cs
            BeginNCustomApply(tMsg, (NetData.lResult temp) => {
                if(lFunc.IsNULL(pCallback)) return;

                NetMsg.lResultRecv pResult = (NetMsg.lResultRecv)temp;

                // 삭제된 유저 체크. 여긴 패킷 순서 상 반드시 필요하니 예외
                bool pSuccess = false;
                // A deleted-account error triggers a rejoin, then shows the block popup, resets
                // the user, reports failure with zero rubies and releases the global UI lock. This
                // path returns before the ruby result is read.
                if(pResult.nErrorCode == (int)MsgWrongInfo.UserServerMngDeleteUserAccount)
                {
                    // 유저 다시가입
                    AccountJoin( (int nErrorCode, NetMsg.lResultRecv pResultTemp) =>
                    {
						LobbyUIManager.Instance.popupBlockUser.SetPopup();
                        // 로그아웃
						UserConfiguration.Reset(true);
                        pCallback(false, 0, 0);
						UIConfiguration.Instance.globalUILock = false;
                    } );
                    return;
                }

                // 결과에서 루비정보 저장
                NetData.RubyInformation tRubyInfo = pResult.GetResult<NetData.RubyInformation>(CMD.get_user_ruby.ToString());
                if(NetMsg.RESULT_SUCCESS_CODE == pResult.nErrorCode)
                {
                    pSuccess = true;
                }
            
                // 결과 반환
                if(null == tRubyInfo)
                {
                    pCallback(false, 0, 0);
                    return;
                }
                pCallback(pSuccess, tRubyInfo.ruby, tRubyInfo.ruby_free);
            });
#else
            BeginNCustomApply(tMsg, (ErrorCode pErCode, List<NetMsg.NetMsgRes.NetMsgResBlock> pCmdList) => {
                if(pCallback == null) return;
                // 결과에서 루비정보 저장 (get_user_ruby answers "real" and "free", as NetStoreManager reads them)
                bool pSuccess = pErCode == ErrorCode.CLEAR;
                pCallback(pErCode, pSuccess ? pCmdList[0].ConvertToInData<int>("real") : 0, pSuccess ? pCmdList[0].ConvertToInData<int>("free") : 0);
            });
#endif
        }

		// 에너지 정보 갱신.
		public static void EnergyRefresh(OnCompleteResult pCallback)
		{
			NetMsg.Request.Msg tMsg = GetMsgHolder(true);
			tMsg.cmd_list.Add(new NetMsg.Request.NoParam.Command(CMD.get_user_energy.ToString()));
			BeginNResultApply(tMsg, pCallback);
		}

		// 에너지 정보 갱신 "백그라운드"
		public static void EnergyRefreshBackground(OnCompleteResult pCallback)
		{
			NetMsg.Request.Msg tMsg = GetMsgHolder(true);
			tMsg.cmd_list.Add(new NetMsg.Request.NoParam.Command(CMD.get_user_energy.ToString()));
			BeginNResultApplyOnBackground(tMsg, pCallback);
		}
		
		// 유저 메모 갱신.
		public static void UpdateUserMent(string pMent, OnCompleteResult pCallback)
		{
			NetMsg.Request.Msg tMsg = GetMsgHolder(true);
			tMsg.cmd_list.Add(new NetMsg.Request.ReqStructUser.Comment(pMent));
#if FOREIGN_REQUEST_LAYER // these lines call a request layer found nowhere in src/; the #else lines go through NetManager.RequestHelpers.cs
			BeginNResultApply(tMsg, (int nErrorCode, NetMsg.lResultRecv recv) => {

				pCallback(recv.nErrorCode, recv);
			});
#else
			BeginNResultApply(tMsg, pCallback);
#endif
		}
		
        // 메모 한방패킷
        public static void UpdateProfileALL(bool pReqMent, string pMent, OnCompleteResultIncludeMessages pCallback)
        {
            NetMsg.Request.Msg tMsg = GetMsgHolder(true);
			
            // When pReqMent is false the batch holds no commands, yet it is still sent and the
            // callback still runs.
            if(pReqMent)
            {
				tMsg.cmd_list.Add(new NetMsg.Request.ReqStructUser.Comment(pMent));
            }

#if FOREIGN_REQUEST_LAYER // these lines call a request layer found nowhere in src/; the #else lines go through NetManager.RequestHelpers.cs
            BeginNCustomApply(tMsg, (NetData.lResult result) => {
                ResultCheck tInvalidCheck = result.GetAllResultCheck();
                tInvalidCheck.CheckWithAlert();
                // Passes whether a fatal error occurred instead of the raw error code; the alert
                // has already been shown at this point.
                pCallback(tInvalidCheck.OccurredFatalError(), result);
            } );
#else
            BeginNCustomApply(tMsg, (ErrorCode pErCode, List<NetMsg.NetMsgRes.NetMsgResBlock> pCmdList) => {
                pCallback(pErCode, pCmdList.Count > 0 ? pCmdList[0].messages : null);
            } );
#endif
        }


		// 새로운 뱃지 갱신.
		public static void NewBadgeRefresh(OnCompleteResult pCallback)
		{
			NetMsg.Request.Msg tMsg = GetMsgHolder(true);
			tMsg.cmd_list.Add(new NetMsg.Request.NoParam.Command(CMD.get_badges.ToString()));
			// 핫타임추가
			tMsg.cmd_list.Add(new NetMsg.Request.NoParam.Command(CMD.get_hottime.ToString()));

            // 신규 콘텐츠 추가에 따른 마크 추가
            tMsg.cmd_list.Add(new NetMsg.Request.NoParam.Command(CMD.get_contents_mark_info.ToString()));

            // 신규 패밀리 버프 추가에 따른 마크 추가
            tMsg.cmd_list.Add(new NetMsg.Request.NoParam.Command(CMD.get_fam_buff.ToString()));

			// 윈너 기간 체크
			if(null == syncWinnerInfo || syncWinnerInfo.expire_date.Year == DateTime.MinValue.Year || syncWinnerInfo.expire_date < NetManager.ServerTime)
			{
				tMsg.cmd_list.Add(new NetMsg.Request.NoParam.Command(CMD.get_winners.ToString()));
			}


			BeginNResultApply(tMsg, pCallback);
		}

		/// <summary>
		/// 매직 뽑기 보상 갱신
		/// </summary>
		public static void MagicGachaRewardRefresh(OnCompleteResult pCallback)
		{
			NetMsg.Request.Msg tMsg = GetMsgHolder(true);
			tMsg.cmd_list.Add(new NetMsg.Request.NoParam.Command(CMD.get_magic_gacha_acc_rewards.ToString()));
			BeginNResultApply(tMsg, pCallback);
		}
		
		/// <summary>
		/// VIP 상태 갱신.
		/// </summary>
		public static void VipStatusRefresh(OnCompleteResult pCallback)
		{
			NetMsg.Request.Msg tMsg = GetMsgHolder(true);
			tMsg.cmd_list.Add(new NetMsg.Request.NoParam.Command(CMD.get_vip.ToString()));
			BeginNResultApply(tMsg, pCallback);
		}

        /// <summary>
        /// 프로필 vip 마크 on off.
        /// </summary>
        public static void UpdateUserMarkVIP(bool pShow, OnCompleteResult pCallback)
        {
            NetMsg.Request.Msg tMsg = GetMsgHolder(true);
            tMsg.cmd_list.Add(new NetMsg.Request.ReqStructUser.MarkVIP(pShow));
#if FOREIGN_REQUEST_LAYER // these lines call a request layer found nowhere in src/; the #else lines go through NetManager.RequestHelpers.cs
            BeginNResultApply(tMsg, (int nErrorCode, NetMsg.lResultRecv recv) => {
                ResultCheck tInvalidCheck = recv.GetAllResultCheck();
                tInvalidCheck.CheckWithAlert();
                pCallback(nErrorCode, recv);
            });
#else
            BeginNResultApply(tMsg, (ErrorCode pErCode) =>
            {
                if (pErCode == ErrorCode.OK) CustomApplyReciveUserMarkVIP(pShow);
                pCallback(pErCode);
            });
#endif
        }

        /// <summary>
        /// 프로필 닉네임 칼라 변경 요청.
        /// </summary>
        public static void UpdateUserNickColor(int pColorIdx, OnCompleteResult pCallback)
        {
            NetMsg.Request.Msg tMsg = GetMsgHolder(true);
            tMsg.cmd_list.Add(new NetMsg.Request.ReqStructUser.NickColor(pColorIdx));
#if FOREIGN_REQUEST_LAYER // these lines call a request layer found nowhere in src/; the #else lines go through NetManager.RequestHelpers.cs
            BeginNResultApply(tMsg, (int nErrorCode, NetMsg.lResultRecv recv) =>
            {
                ResultCheck tInvalidCheck = recv.GetAllResultCheck();
                tInvalidCheck.CheckWithAlert();
                pCallback(nErrorCode, recv);
            });
#else
            BeginNResultApply(tMsg, (ErrorCode pErCode) =>
            {
                if (pErCode == ErrorCode.OK) CustomApplyReciveUserNickColor(pColorIdx);
                pCallback(pErCode);
            });
#endif
        }

        /// <summary>
        /// 닉네임 변경.
        /// </summary>
        public static void UpdateUserNickName(string pNick, OnCompleteResult pCallback)
        {
            NetMsg.Request.Msg tMsg = GetMsgHolder(true);
            tMsg.cmd_list.Add(new NetMsg.Request.ReqStructUser.Nickname(pNick));
            // 닉네님 변경후 돈업데이트
            tMsg.cmd_list.Add(new NetMsg.Request.ReqStructUser.Monetary(true, true, true, true, true));
#if FOREIGN_REQUEST_LAYER // these lines call a request layer found nowhere in src/; the #else lines go through NetManager.RequestHelpers.cs
			BeginNCustomApply(tMsg, (NetData.lResult result) => {
                ResultCheck tInvalidCheck = result.GetAllResultCheck();
                tInvalidCheck.CheckWithAlert();
                // The result is cast straight to lResultRecv, which assumes BeginNCustomApply
                // always delivers that type.
                pCallback(result.nErrorCode, (NetMsg.lResultRecv)result);
			} );
#else
			BeginNResultApply(tMsg, pCallback);
#endif
        }

	}
}
