namespace GameLib
{
    using System.Collections.Generic;
    using System.Net.Security;
    using UnityEngine;

	public partial class NetManager 
	{
        /// <summary>
		/// 차량 미리보기 분해
		/// </summary>
        public static void VehicleTakeApart(string[] pId, OnResultVehicleDisassemble pCallback)
        {
			// The Monetary command rides in the same batch so the balance after disassembly comes
			// back in one round trip with the result.
			NetMsg.Request.Msg param = GetMsgHolder();

			param.cmd_list.Add(new NetMsg.Request.ReqStructCostume.VehicleTakeApart(pId));

			param.cmd_list.Add(new NetMsg.Request.ReqStructUser.Monetary());
			// The loader shown here is removed only inside the result callback, on both branches;
			// every path through the switch must reach the removal or the loader stays up.
			UISceneController.Instance.TCPLoader(true);
#if FOREIGN_REQUEST_LAYER // these lines call a request layer found nowhere in src/; the #else lines go through NetManager.RequestHelpers.cs
			BeginNCustomApply(param, (List<NetMsg.Response.Msg> pResultData) =>
				InvalidCheck(pResultData, (code, cmd, body) =>
				{
					switch (code)
					{
						case 0:
							NetData.VehicleDisassemble couponInfo = new NetData.VehicleDisassemble(body);
							pCallback(true, couponInfo);
							break;
						default:
							if (errorHandle(code, cmd, body) == false)
								errorPopup(code, cmd, body);
							pCallback(false, null);
							break;
					}
					// Runs after pCallback, so a callback that throws leaves the loader on screen.
					UISceneController.Instance.TCPLoaderRemove();
				}
			));
#else
			BeginNCustomApply(param, (ErrorCode pErCode, List<NetMsg.NetMsgRes.NetMsgResBlock> pCmdList) =>
			{
				pCallback(pErCode, pErCode == ErrorCode.CLEAR ? pCmdList[0].ConvertToInData<List<NetData.ObtainObj>>("obtain_list") : null);
				UISceneController.Instance.TCPLoader(false);
			});
#endif
		}

		#region Friends
		/// <summary>
        /// 친구 정보 갱신
        /// </summary>
        public static void FriendsRefresh(OnCompleteResult pCallback)
        {
            NetMsg.Request.Msg param = GetMsgHolder();
            param.cmd_list.Add(new NetMsg.Request.ReqStructFriend.ListByType(UIHelper.FriendType.f));	//following
            BeginNResultApply(param, pCallback);
        }

		/// <summary>
		/// 친구 정보 갱신
		/// </summary>
		public static void FriendsRefresh(OnResultFriendList pCallback)
		{
			NetMsg.Request.Msg param = GetMsgHolder();
			param.cmd_list.Add(new NetMsg.Request.ReqStructFriend.ListByType(UIHelper.FriendType.f));   //following
#if FOREIGN_REQUEST_LAYER // these lines call a request layer found nowhere in src/; the #else lines go through NetManager.RequestHelpers.cs
			BeginNCustomApply(param, (pResultData) =>
			{
				InvalidCheck(pResultData, (code, cmd, body) =>
				{
					switch (code)
					{
						case 0:
							List<NetData.ProfileVO> followingVO = null, followerVO = null, friendList = null;
							followingVO = Util.ParseLst<NetData.ProfileVO>("seq_id_followinglist", body);
							followerVO = Util.ParseLst<NetData.ProfileVO>("seq_id_followerlist", body);
							friendList = Util.ParseLst<NetData.ProfileVO>("seq_id_friendlist", body) ?? new List<NetData.ProfileVO>();

                            // ret1 collects following ids and ret2 follower ids, each minus mutual
                            // friends; a missing following or follower list yields an empty result
                            // rather than null.
                            List<long> ret1 = new List<long>();
							foreach (NetData.ProfileVO profile in followingVO ?? new List<NetData.ProfileVO>())
                            {
								// Only one-way follows are kept: a profile that also appears in
								// the friend list is mutual and is left out here. If the server
								// omits the friend list, it is treated as empty.
								if (friendList.Exists(x => x.seq_id == profile.seq_id) == false)
                                {
								    // Ids that CompatibilityMap reports true for are dropped, so
								    // ret1 can be shorter than the following list even when no one
								    // is mutual.
								    if (Protocol.CompatibilityMap(Protocol.MapType.Friend, profile.seq_id) == false)
	                                    ret1.Add(profile.seq_id);
                                }
							}

                            List<long> ret2 = new List<long>();
							foreach (NetData.ProfileVO profile in followerVO ?? new List<NetData.ProfileVO>())
							{
								if (friendList.Exists(x => x.seq_id == profile.seq_id) == false)
                                {
								    if (Protocol.CompatibilityMap(Protocol.MapType.Friend, profile.seq_id) == false)
	                                    ret2.Add(profile.seq_id);
                                }
							}

                            pCallback(true, ret1, ret2); //following, follower는 + 되어서 나가겠다.
							break;
						// ERROR_017 is reported as success with both lists null, so callers must
						// handle null lists on a true result.
						case (int)Protocol.EXP_CODE.ERROR_017:
						{
                            pCallback(true, null, null);
                            break;
						}
						default:
							if (errorHandle(code, cmd, body) == false)
								errorPopup(code, cmd, body);
							pCallback(false, null, null);
							break;
					}
				});
			});
#else
			BeginNCustomApply(param, (ErrorCode pErCode, List<NetMsg.NetMsgRes.NetMsgResBlock> pCmdList) =>
			{
				// The following list itself is stored as invenFriends when the reply is applied.
				pCallback(pErCode, pErCode == ErrorCode.CLEAR ? pCmdList[0].ConvertToInData<int>("Xcnt") : 0);
			});
#endif
		}

        /// <summary>
        /// 친구 관련 리스트 요청(내 친구, 내게 요청한, 내가 요청한, 기타) 
        /// </summary>
        public static void FriendsRequestRefresh(OnResultPlayerList pCallback)
		{
			NetMsg.Request.Msg param = GetMsgHolder();
			param.cmd_list.Add(new NetMsg.Request.ReqStructFriend.ListByType(UIHelper.FriendType.q));	//requestd
#if FOREIGN_REQUEST_LAYER // these lines call a request layer found nowhere in src/; the #else lines go through NetManager.RequestHelpers.cs
			BeginNCustomApply(param, (pResultData) =>
			{
				InvalidCheck(pResultData, (code, cmd, body) =>
				{
					switch (code)
					{
						case 0:
							// An empty key is passed, so the whole body is parsed as the list.
							List<NetData.ProfileVO> players = Util.ParseLst<NetData.ProfileVO>("", body);
							pCallback(true, players);
							break;
						// ERROR_032 counts as success with a null list, so callers must treat null
						// as an empty result.
						case (int)Protocol.EXP_CODE.ERROR_032:
							pCallback(true, null);
							break;
						default:
							if (errorHandle(code, cmd, body) == false)
								errorPopup(code, cmd, body);
							pCallback(false, null);
							break;
					}
				});
			});
#else
			BeginNCustomApply(param, (ErrorCode pErCode, List<NetMsg.NetMsgRes.NetMsgResBlock> pCmdList) =>
			{
				pCallback(pErCode, pErCode == ErrorCode.CLEAR ? pCmdList[0].ConvertToInData<List<NetData.Friend>>("friend_list") : null);
			});
#endif
		}

		/// <summary>
		/// 친구 관련 리스트 요청(내 친구, 내게 요청한, 내가 요청한, 기타) 
		/// </summary>
		public static void FriendsReciveRefresh(OnResultPlayerList pCallback)
		{
			NetMsg.Request.Msg param = GetMsgHolder();
			param.cmd_list.Add(new NetMsg.Request.ReqStructFriend.ListByType(UIHelper.FriendType.s));    //waiting
#if FOREIGN_REQUEST_LAYER // these lines call a request layer found nowhere in src/; the #else lines go through NetManager.RequestHelpers.cs
			BeginNCustomApply(param, (pResultData) =>
			{
				InvalidCheck(pResultData, (code, cmd, body) =>
				{
					switch (code)
					{
						case 0:
							List<NetData.ProfileVO> players = Util.ParseLst<NetData.ProfileVO>("", body);
							pCallback(true, players);
							break;
                        // Same as the sent-request list: ERROR_032 means success with a null list.
                        case (int)Protocol.EXP_CODE.ERROR_032:
                            pCallback(true, null);
                            break;
						default:
							if (errorHandle(code, cmd, body) == false)
								errorPopup(code, cmd, body);
							pCallback(false, null);
							break;
					}
				});
			});
#else
			BeginNCustomApply(param, (ErrorCode pErCode, List<NetMsg.NetMsgRes.NetMsgResBlock> pCmdList) =>
			{
				pCallback(pErCode, pErCode == ErrorCode.CLEAR ? pCmdList[0].ConvertToInData<List<NetData.Friend>>("friend_list") : null);
			});
#endif
		}

		/// <summary>
		/// 친구 검색
		/// </summary>
		public static void FriendsSearchByOption(bool pGradeLimit, string pSex, bool pIsSingle, OnResultPlayerList pCallback)
		{
			NetMsg.Request.Msg param = GetMsgHolder();
			param.cmd_list.Add(new NetMsg.Request.ReqStructFriend.ListByRecommand(pGradeLimit, pSex, pIsSingle));
#if FOREIGN_REQUEST_LAYER // these lines call a request layer found nowhere in src/; the #else lines go through NetManager.RequestHelpers.cs
			BeginNCustomApply(param, (pResultData) =>
			{
				InvalidCheck(pResultData, (code, cmd, body) =>
				{
					switch (code)
					{
						case 0:
							List<NetData.ProfileVO> players = Util.ParseLst<NetData.ProfileVO>("", body);
							pCallback(true, players);
							break;
						default:
							if (errorHandle(code, cmd, body) == false)
								errorPopup(code, cmd, body);
							pCallback(false, null);
							break;
					}
				});
			});
#else
			BeginNCustomApply(param, (ErrorCode pErCode, List<NetMsg.NetMsgRes.NetMsgResBlock> pCmdList) =>
			{
				pCallback(pErCode, pErCode == ErrorCode.CLEAR ? pCmdList[0].ConvertToInData<List<NetData.Friend>>("friend_list") : null);
			});
#endif
		}

		/// <summary>
		/// 친구 검색
		/// </summary>
		public static void FriendsSearchByNick(string pNick, OnResultPlayerList pCallback)
		{
			NetMsg.Request.Msg param = GetMsgHolder();
			param.cmd_list.Add(new NetMsg.Request.ReqStructFriend.ListByNickName(pNick));

#if FOREIGN_REQUEST_LAYER // these lines call a request layer found nowhere in src/; the #else lines go through NetManager.RequestHelpers.cs
			BeginNCustomApply(param, (pResultData) =>
			{
				InvalidCheck(pResultData, (code, cmd, body) =>
				{
					switch (code)
					{
						case 0:
							List<NetData.ProfileVO> players = Util.ParseLst<NetData.ProfileVO>("", body);
							pCallback(true, players);
							break;
						default:
							if (errorHandle(code, cmd, body) == false)
								errorPopup(code, cmd, body);
							pCallback(false, null);
							break;
					}
				});
			});
#else
			BeginNCustomApply(param, (ErrorCode pErCode, List<NetMsg.NetMsgRes.NetMsgResBlock> pCmdList) =>
			{
				pCallback(pErCode, pErCode == ErrorCode.CLEAR ? pCmdList[0].ConvertToInData<List<NetData.Friend>>("friend_list") : null);
			});
#endif
		}

		/// <summary>
		/// 친구 관련 어떤 유저정보 인큐리
		/// </summary>
		public static void FriendsInqueryInformation(List<long> pSeqIDs, OnResultPlayerList pCallback)
		{
			NetMsg.Request.Msg param = GetMsgHolder();
			param.cmd_list.Add(new NetMsg.Request.ReqStructFriend.InQueryInformation(pSeqIDs));
#if FOREIGN_REQUEST_LAYER // these lines call a request layer found nowhere in src/; the #else lines go through NetManager.RequestHelpers.cs
			BeginNCustomApply(param, (pResultData) =>
			{
				InvalidCheck(pResultData, (code, cmd, body) =>
				{
					switch (code)
					{
						case 0:
							List<NetData.ProfileVO> players = Util.ParseLst<NetData.ProfileVO>("", body);
							pCallback(true, players);
							break;
						default:
							if (errorHandle(code, cmd, body) == false)
								errorPopup(code, cmd, body);
							pCallback(false, null);
							break;
					}
				});
			});
#else
			BeginNCustomApply(param, (ErrorCode pErCode, List<NetMsg.NetMsgRes.NetMsgResBlock> pCmdList) =>
			{
				pCallback(pErCode, pErCode == ErrorCode.CLEAR ? pCmdList[0].ConvertToInData<List<NetData.Friend>>("others_list") : null);
			});
#endif
		}

		/// <summary>
		/// 요청하기
		/// </summary>
		public static void RequestFriendShip(bool isListUpdate, long pSeqID, OnCompleteResult pCallback)
		{
			NetMsg.Request.Msg param = GetMsgHolder();
            // Follow goes first so that, when isListUpdate is set, the following list fetched in
            // the same batch already reflects the new follow.
            param.cmd_list.Add(new NetMsg.Request.ReqStructFriend.Follow(pSeqID));
            if (isListUpdate)
            {
				param.cmd_list.Add(new NetMsg.Request.ReqStructFriend.ListByType(UIHelper.FriendType.f));
            }
			BeginNResultApply(param, pCallback);
		}

		/// <summary>
		/// 추천ME
		/// </summary>
		public static void RequestRecommendFriends(int pPage, OnResultFriendRecommendList pCallback)
		{
			NetMsg.Request.Msg param = GetMsgHolder();
			param.cmd_list.Add(new NetMsg.Request.ReqStructFriend.RecommendMeList(pPage));
#if FOREIGN_REQUEST_LAYER // these lines call a request layer found nowhere in src/; the #else lines go through NetManager.RequestHelpers.cs
			BeginNCustomApply(param, (pResultData) =>
			{
				InvalidCheck(pResultData, (code, cmd, body) =>
				{
					switch (code)
					{
						case 0:
							List<NetData.ProfileVO> players = Util.ParseLst<NetData.ProfileVO>("profile_recommend_list", body);
							// If total_page_count is missing or not numeric, TryParse sets total
							// to 0, not -1; the -1 is always overwritten.
							int total = -1;
							string _total = body.GetVal<string>("total_page_count");
							int.TryParse(_total, out total);
							pCallback(true, players, total);
							break;
						// NO_RESULT is success with a null list and zero pages.
						case (int)Protocol.EXP_CODE.NO_RESULT:
							pCallback(true, null, 0);
							break;
						default:
							if (errorHandle(code, cmd, body) == false)
								errorPopup(code, cmd, body);
							pCallback(false, null, 0);
							break;
					}
				});
			});
#else
			BeginNCustomApply(param, (ErrorCode pErCode, List<NetMsg.NetMsgRes.NetMsgResBlock> pCmdList) =>
			{
				pCallback(pErCode, pErCode == ErrorCode.CLEAR ? pCmdList[0].ConvertToInData<List<NetData.FriendRecommend>>("list") : null, pErCode == ErrorCode.CLEAR ? pCmdList[0].ConvertToInData<int>("total") : 0);
			});
#endif
		}

		/// <summary>
		/// 추천 친구 퀘스트 상태 확인
		/// </summary>
		public static void RequestRecommendQuestStatus(OnResultRecommendStatus pCallback)
		{
			NetMsg.Request.Msg param = GetMsgHolder();
			param.cmd_list.Add(new NetMsg.Request.ReqStructFriend.RecommendQuestStatus());
#if FOREIGN_REQUEST_LAYER // these lines call a request layer found nowhere in src/; the #else lines go through NetManager.RequestHelpers.cs
			BeginNCustomApply(param, (pResultData) =>
			{
				InvalidCheck(pResultData, (code, cmd, body) =>
				{
					switch (code)
					{
						case 0:
							// The body is not read here; the callback gets a default ProgressInfo.
							NetData.ProgressInfo _info = new NetData.ProgressInfo();
							pCallback(true, _info);
							break;
						default:
							if (errorHandle(code, cmd, body) == false)
								errorPopup(code, cmd, body);
							pCallback(false, null);
							break;
					}
				});
			});
#else
			BeginNCustomApply(param, (ErrorCode pErCode, List<NetMsg.NetMsgRes.NetMsgResBlock> pCmdList) =>
			{
				pCallback(pErCode, pErCode == ErrorCode.CLEAR ? pCmdList[0].ConvertToInData<List<NetData.RecommendStatus>>("rcmd_status") : null);
			});
#endif
		}

		/// <summary>
		/// 퀘스트 목록에 보상받기
		/// </summary>
		public static void RequestGetRecommendReward(int pIndex, List<NetData.SelectSbox> pSboxList,
			OnResultGetRecommendReward pCallback)
		{
			NetMsg.Request.Msg param = GetMsgHolder();
			// Monetary and coupon commands are batched after the reward claim so balances and
			// coupons come back updated in the same reply.
			param.cmd_list.Add(new NetMsg.Request.ReqStructFriend.ReceiveRecommendReward(pIndex, pSboxList));
			param.cmd_list.Add(new NetMsg.Request.ReqStructUser.Monetary());
			param.cmd_list.Add(new NetMsg.Request.NoParam.Command(CMD.get_user_coupons));
#if FOREIGN_REQUEST_LAYER // these lines call a request layer found nowhere in src/; the #else lines go through NetManager.RequestHelpers.cs
			BeginNCustomApply(param, (pResultData) =>
			{
				InvalidCheck(pResultData, (code, cmd, body) =>
				{
					switch (code)
					{
						case 0:
							NetData.ObtainJackpotObj ojo = new NetData.ObtainJackpotObj(body);
							// info is built empty, not from the body; only ojo carries server
							// data.
							NetData.FriendRecommendData info = new NetData.FriendRecommendData();
							pCallback(true, ojo, info);
							break;
						default:
							if (errorHandle(code, cmd, body) == false)
								errorPopup(code, cmd, body);
							pCallback(false, null, null);
							break;
					}
				});
			});
#else
			BeginNCustomApply(param, (ErrorCode pErCode, List<NetMsg.NetMsgRes.NetMsgResBlock> pCmdList) =>
			{
				pCallback(pErCode, pErCode == ErrorCode.CLEAR ? pCmdList[0].ConvertToInData<List<NetData.ObtainObj>>("obtain_list") : null);
			});
#endif
		}

		/// <summary>
		/// 한명 친구 끊기
		/// </summary>
		public static void RequestPeerUnFollow(bool pIsListUpdate, long[] pSeqIDs, OnCompleteResult pCallback)
		{
            NetMsg.Request.Msg param = GetMsgHolder();
			// UnFollow is queued before the list fetch so the returned following list already
			// excludes the removed ids.
			param.cmd_list.Add(new NetMsg.Request.ReqStructFriend.UnFollow(pSeqIDs));
			if (pIsListUpdate)
				param.cmd_list.Add(new NetMsg.Request.ReqStructFriend.ListByType(UIHelper.FriendType.f));
			BeginNResultApply(param, pCallback);
		}

		/// <summary>
		/// 한명 친구 끊기
		/// </summary>
		public static void RequestPeerUnFollow(long[] pSeqIDs, OnResultFriendList pCallback)
		{
            NetMsg.Request.Msg param = GetMsgHolder();
            param.cmd_list.Add(new NetMsg.Request.ReqStructFriend.UnFollow(pSeqIDs));
            param.cmd_list.Add(new NetMsg.Request.ReqStructFriend.ListByType(UIHelper.FriendType.f));
#if FOREIGN_REQUEST_LAYER // these lines call a request layer found nowhere in src/; the #else lines go through NetManager.RequestHelpers.cs
			BeginNCustomApply(param, (pResultData) =>
			{
				InvalidCheck(pResultData, (code, cmd, body) =>
				{
					switch (code)
					{
						case 0:
							List<NetData.ProfileVO> followingVO = null, followerVO = null, friendList = null;
							followingVO = Util.ParseLst<NetData.ProfileVO>("seq_id_followinglist", body);
							followerVO = Util.ParseLst<NetData.ProfileVO>("seq_id_followerlist", body);
							friendList = Util.ParseLst<NetData.ProfileVO>("seq_id_friendlist", body) ?? new List<NetData.ProfileVO>();

                            List<long> ret1 = new List<long>();
							foreach (NetData.ProfileVO profile in followingVO ?? new List<NetData.ProfileVO>())
							{
								// Same filtering as FriendsRefresh: mutual friends and
								// CompatibilityMap-matched ids are left out, and a missing friend
								// list is treated as empty.
								if (friendList.Exists(x => x.seq_id == profile.seq_id) == false)
                                {
                                    if (Protocol.CompatibilityMap(Protocol.MapType.Friend, profile.seq_id) == false)
							            ret1.Add(profile.seq_id);
                                }
							}

                            List<long> ret2 = new List<long>();
							foreach (NetData.ProfileVO profile in followerVO ?? new List<NetData.ProfileVO>())
							{
								if (friendList.Exists(x => x.seq_id == profile.seq_id) == false)
                                {
                                    if (Protocol.CompatibilityMap(Protocol.MapType.Friend, profile.seq_id) == false)
							            ret2.Add(profile.seq_id);
                                }
							}

                            pCallback(true, ret1, ret2); //following, follower는 + 되어서 나가겠다.
							break;
						// ERROR_017 shows a popup and calls back success with null lists only when
						// the popup closes, so the caller waits on the player.
						case (int)Protocol.EXP_CODE.ERROR_017:
						{
							string str = string.Format("이미 삭제된 친구입니다!");
							AddPopup(new PopupPram(str,
								pHeader: "삭제 실패",
							pCallback: (() =>
							{
                                pCallback(true, null, null);
							})));
							break;
						}
                        default:
                            if (errorHandle(code, cmd, body) == false)
                                errorPopup(code, cmd, body);
                            pCallback(false, null, null);
                            break;
					}
				});
			});
#else
			BeginNCustomApply(param, (ErrorCode pErCode, List<NetMsg.NetMsgRes.NetMsgResBlock> pCmdList) =>
			{
				// Block 1 is the refreshed following list.
				pCallback(pErCode, pErCode == ErrorCode.CLEAR ? pCmdList[1].ConvertToInData<int>("Xcnt") : 0);
			});
#endif
		}

		/// <summary>
		/// 친구 하트 보내기
		/// </summary>
		public static void FriendSendSC(long pSeqIDs, OnResultObtain pCallback)
		{
			NetMsg.Request.Msg param = GetMsgHolder();
			param.cmd_list.Add(new NetMsg.Request.ReqStructFriend.SendSocial(pSeqIDs));
#if FOREIGN_REQUEST_LAYER // these lines call a request layer found nowhere in src/; the #else lines go through NetManager.RequestHelpers.cs
			BeginNCustomApply(param, (pResultData) =>
			{
				InvalidCheck(pResultData, (code, cmd, body) =>
				{
					switch (code)
					{
						case 0:
							NetData.ObtainSocialCoin info = new NetData.ObtainSocialCoin(body);
							pCallback(true, info);
							break;
						default:
							if (errorHandle(code, cmd, body) == false)
								errorPopup(code, cmd, body);
							pCallback(false, null);
							break;
					}
				});
			});
#else
			BeginNCustomApply(param, (ErrorCode pErCode, List<NetMsg.NetMsgRes.NetMsgResBlock> pCmdList) =>
			{
				// No money refresh rides in this batch, so the grants are applied here.
				List<NetData.ObtainObj> tObtains = pErCode == ErrorCode.CLEAR ? pCmdList[0].ConvertToInData<List<NetData.ObtainObj>>("obtain_list") : null;
				CustomApplyObtain(tObtains);
				pCallback(pErCode, tObtains);
			});
#endif
		}

		/// <summary>
		/// 친구 하트 Full
		/// </summary>
		public static void FriendSendSCAll(OnResultObtain pCallback)
		{
			NetMsg.Request.Msg param = GetMsgHolder();
			// Sends to every eligible friend at once; unlike FriendSendSC it takes no target id.
			param.cmd_list.Add(new NetMsg.Request.NoParam.Command(CMD.set_friend_gift_bulk.ToString()));
#if FOREIGN_REQUEST_LAYER // these lines call a request layer found nowhere in src/; the #else lines go through NetManager.RequestHelpers.cs
			BeginNCustomApply(param, (pResultData) =>
			{
				InvalidCheck(pResultData, (code, cmd, body) =>
				{
					switch (code)
					{
						case 0:
							NetData.ObtainSocialCoin info = new NetData.ObtainSocialCoin(body);
							pCallback(true, info);
							break;
						default:
							if (errorHandle(code, cmd, body) == false)
								errorPopup(code, cmd, body);
							pCallback(false, null);
							break;
					}
				});
			});
#else
			BeginNCustomApply(param, (ErrorCode pErCode, List<NetMsg.NetMsgRes.NetMsgResBlock> pCmdList) =>
			{
				List<NetData.ObtainObj> tObtains = pErCode == ErrorCode.CLEAR ? pCmdList[0].ConvertToInData<List<NetData.ObtainObj>>("obtain_list") : null;
				CustomApplyObtain(tObtains);
				pCallback(pErCode, tObtains);
			});
#endif
		}

		#endregion
		
		//커플
		#region Couple
		/// <summary>
		/// 커플 입장
		/// </summary>
		public static void CoupleOnEnterRequest(long pOtherSeq, bool pCoupleMonetary, OnResultInQueryCouple pCallback)
		{
			//상대 커플에 대한 정보 호출
			NetMsg.Request.Msg param = GetMsgHolder();
			// The information query uses the cached user.couple_seq while the couple query uses
			// pOtherSeq; both profile and couple are built from the same body.
			param.cmd_list.Add(new NetMsg.Request.ReqStructFriend.InQueryInformation(new List<long>() {
				user.couple_seq}));
			param.cmd_list.Add(new NetMsg.Request.ReqStructFriend.CoupleInQuery(pOtherSeq));
#if FOREIGN_REQUEST_LAYER // these lines call a request layer found nowhere in src/; the #else lines go through NetManager.RequestHelpers.cs
			BeginNCustomApply(param, (pResultData) =>
			{
				InvalidCheck(pResultData, (code, cmd, body) =>
				{
					switch (code)
					{
						case 0:
							NetData.ProfileVO profile = new NetData.ProfileVO(body);
							NetData.CoupleVO couple = new NetData.CoupleVO(body);
							pCallback(true, profile, couple);
							break;
						default:
							if (errorHandle(code, cmd, body) == false)
								errorPopup(code, cmd, body);
							pCallback(false, null, null);
							break;
					}
				});
			});
#else
			BeginNCustomApply(param, (ErrorCode pErCode, List<NetMsg.NetMsgRes.NetMsgResBlock> pCmdList) =>
			{
				// Block 0 holds the partner ("others_list"), block 1 the pair ("couple_info").
				List<NetData.Friend> tOthers = pErCode == ErrorCode.CLEAR ? pCmdList[0].ConvertToInData<List<NetData.Friend>>("others_list") : null;
				if (tOthers != null && tOthers.Count > 0 && tOthers[0] != null && tOthers[0].couple_seq == user.user_seq)
					coupleUser = tOthers[0];
				pCallback(pErCode, pErCode == ErrorCode.CLEAR ? pCmdList[1].ConvertToInData<List<NetData.CoupleInQuery>>("couple_info") : null);
			});
#endif
		}

		/// <summary>
		/// 쿼리 유저 정보 셋팅
		/// </summary>
		public static void CoupleUserInQuery(OnCompleteResult pCallback)
		{
			NetMsg.Request.Msg param = GetMsgHolder();
			param.cmd_list.Add(new NetMsg.Request.ReqStructFriend.InQueryInformation(new List<long>() {
					user.couple_seq}));
#if FOREIGN_REQUEST_LAYER // these lines call a request layer found nowhere in src/; the #else lines go through NetManager.RequestHelpers.cs
			BeginNCustomApply(param, (pResultData) =>
			{
				InvalidCheck(pResultData, (code, cmd, body) =>
				{
					switch (code)
					{
						case 0:
							NetData.ProfileVO profile = new NetData.ProfileVO(body);
							// The fetched partner profile is cached and saved to local data right
							// away, before the callback.
							data.de.coupleProfile = profile;
							data.Save();

							pCallback(true);
							break;
						default:
							if (errorHandle(code, cmd, body) == false)
								errorPopup(code, cmd, body);
							pCallback(false);
							break;
					}
				});
			});
#else
			BeginNCustomApply(param, (ErrorCode pErCode, List<NetMsg.NetMsgRes.NetMsgResBlock> pCmdList) =>
			{
				// The fetched partner profile is kept before the callback.
				List<NetData.Friend> tOthers = pErCode == ErrorCode.CLEAR ? pCmdList[0].ConvertToInData<List<NetData.Friend>>("others_list") : null;
				if (tOthers != null && tOthers.Count > 0)
					coupleUser = tOthers[0];
				pCallback(pErCode);
			});
#endif
		}

		/// <summary>
		/// 상대 커플 정보 가져오기
		/// </summary>
		public static void CoupleInformation(long pOtherSeq, OnResultInQueryCouple pCallback)
		{
			NetMsg.Request.Msg param = GetMsgHolder();
			param.cmd_list.Add(new NetMsg.Request.ReqStructFriend.CoupleInQuery(pOtherSeq));
#if FOREIGN_REQUEST_LAYER // these lines call a request layer found nowhere in src/; the #else lines go through NetManager.RequestHelpers.cs
			BeginNCustomApply(param, (pResultData) =>
			{
				InvalidCheck(pResultData, (code, cmd, body) =>
				{
					switch (code)
					{
						case 0:
							NetData.ProfileVO profile = new NetData.ProfileVO(body);
							NetData.CoupleVO couple = new NetData.CoupleVO(body);
							pCallback(true, profile, couple);
							break;
						default:
							if (errorHandle(code, cmd, body) == false)
								errorPopup(code, cmd, body);
							pCallback(false, null, null);
							break;
					}
				});
			});
#else
			BeginNCustomApply(param, (ErrorCode pErCode, List<NetMsg.NetMsgRes.NetMsgResBlock> pCmdList) =>
			{
				pCallback(pErCode, pErCode == ErrorCode.CLEAR ? pCmdList[0].ConvertToInData<List<NetData.CoupleInQuery>>("couple_info") : null);
			});
#endif
		}

		/// <summary>
		/// 마중 나가기 버튼
		/// </summary>
		public static void CoupleSendKiss(OnCompleteResult pCallback)
		{
			NetMsg.Request.Msg param = GetMsgHolder();
			param.cmd_list.Add(new NetMsg.Request.NoParam.Command(CMD.set_couple_kiss.ToString()));
			BeginNResultApply(param, pCallback);
		}

		/// <summary>
		/// 커플 인사말 변경
		/// </summary>
		public static void UpdateMentCouple(string pMent, OnCompleteResult pCallback)
		{
			NetMsg.Request.Msg param = GetMsgHolder();
            param.cmd_list.Add(new NetMsg.Request.ReqStructFriend.Comment(pMent));
			BeginNResultApply(param, pCallback);
		}

		/// <summary>
		/// 커플 해체
		/// </summary>
		public static void CoupleBreak(OnCompleteResult pCallback)
		{
            NetMsg.Request.Msg param = GetMsgHolder();
            param.cmd_list.Add(new NetMsg.Request.NoParam.Command(CMD.set_couple_break.ToString()));

			BeginNResultApply(param, (pResult) =>
			{
				if (pResult == ErrorCode.CLEAR)
				{
					// Local couple state is cleared only after the server confirms; on failure
					// nothing local changes.
					user.couple_seq = 0;
#if FOREIGN_REQUEST_LAYER // these lines call a request layer found nowhere in src/; the #else line clears the partner kept here
					user.couple_status = false;

					data.de.checkSlotFreeChargeTime();
                    // Records the break time in local unix seconds so later couple-related timers
                    // start from this moment.
                    SphynxIntegrationData.ResetCoupleBreakTime((long)ServerTime.NowLocal.ToUnixTimeStamp());
					data.Save();
#else
					CoupleBreak();
#endif
				}
				pCallback(pResult);
			});
		}
		#endregion

		/// <summary>
		/// 친구 목록
		/// </summary>
		public static void PlatformFriends(BuildConfiguration.AccountType pAccountType, List<string> pAccountIDs, OnResultPlatformFriends pCallback)
		{
            NetMsg.Request.Msg param = GetMsgHolder();
            // pAccountType is sent as its integer value, so reordering the enum changes what the
            // server receives.
            param.cmd_list.Add(new NetMsg.Request.ReqStructFriend.PlatformFriends((int)pAccountType, pAccountIDs.ToArray()));
#if FOREIGN_REQUEST_LAYER // these lines call a request layer found nowhere in src/; the #else lines go through NetManager.RequestHelpers.cs
			BeginNCustomApply(param, (pResultData) =>
			{
				InvalidCheck(pResultData, (code, cmd, body) =>
				{
					switch (code)
					{
						case 0:
							List<NetData.ProfileVO> body1 = Util.ParseLst<NetData.ProfileVO>("", body);
						// This overload of CompatibilityMap takes the whole list; when it reports
						// true only the count is logged and processing goes on.
						if (Protocol.CompatibilityMap(Protocol.MapType.Friend, body1) == true)
						    Debug.LogError("Quantity(" + body1.Count + ")");
							List<long> retVal = new List<long>();
							for (int i = 0; i < body1.Count; i++)
							{
								NetData.ProfileVO profile = body1[i];
                                // Ids matching CompatibilityMap are left out, so retVal can be
                                // shorter than body1.
                                if (Protocol.CompatibilityMap(Protocol.MapType.Friend, profile.seq_id) == false)
							        retVal.Add(profile.seq_id);
							}
							// The account type and ids sent are handed back so the caller can
							// match the reply to its request; a null list marks failure.
							pCallback(pAccountType, pAccountIDs, retVal);
							break;
						default:
							if (errorHandle(code, cmd, body) == false)
								errorPopup(code, cmd, body);
							pCallback(pAccountType, pAccountIDs, null);
							break;
					}
				});
			});
#else
			BeginNCustomApply(param, (ErrorCode pErCode, List<NetMsg.NetMsgRes.NetMsgResBlock> pCmdList) =>
			{
				pCallback(pErCode, pErCode == ErrorCode.CLEAR ? pCmdList[0].ConvertToInData<List<NetData.PlatformFriends>>("friends") : null);
			});
#endif
		}
        
        /// <summary>
		/// 좋아요 기능
		/// </summary>
		public static void NiceToUser(long pToSeq, OnCompleteResult pCallback)
		{
			NetMsg.Request.Msg param = GetMsgHolder();
			param.cmd_list.Add(new NetMsg.Request.ReqStructFriend.LikeUser(pToSeq));
			BeginNResultApply(param, pCallback);
		}
        
		/// <summary>
		/// 지류 체험단 원하는 보상으로 교환
		/// </summary>
		public static void ExchangeTrashBox(List<NetData.ObtainQtyObj> pExchangeItems,
			OnResultObtainGacha pCallback)
		{
			NetMsg.Request.Msg param = GetMsgHolder();
			// Monetary follows the exchange so the updated balance comes back in the same reply.
			param.cmd_list.Add(new NetMsg.Request.ReqStructUser.ExchangeTrashBox(pExchangeItems));
			param.cmd_list.Add(new NetMsg.Request.ReqStructUser.Monetary());
#if FOREIGN_REQUEST_LAYER // these lines call a request layer found nowhere in src/; the #else lines go through NetManager.RequestHelpers.cs
			BeginNCustomApply(param, (pResultData) =>
			{
				InvalidCheck(pResultData, (code, cmd, body) =>
				{
					switch (code)
					{
						case 0:
							NetData.ObtainGacha couponInfo = new NetData.ObtainGacha(body);
							pCallback(true, couponInfo);
							break;
						default:
							if (errorHandle(code, cmd, body) == false)
								errorPopup(code, cmd, body);
							pCallback(false, null);
							break;
					}
				});
			});
#else
			BeginNCustomApply(param, (ErrorCode pErCode, List<NetMsg.NetMsgRes.NetMsgResBlock> pCmdList) =>
			{
				pCallback(pErCode, pErCode == ErrorCode.CLEAR ? pCmdList[0].ConvertToInData<List<NetData.ObtainGacha>>("obtain_list") : null);
			});
#endif
		}
        
        /// <summary>
		/// 나를 제일 좋아하는 커플
		/// </summary>
		public static void InQueryRecCoupleMe(int pPage, OnResultPlayerList pCallback)
		{
			NetMsg.Request.Msg param = GetMsgHolder();
			param.cmd_list.Add(new NetMsg.Request.ReqStructFriend.InQueryRecCoupleMe(pPage));
#if FOREIGN_REQUEST_LAYER // these lines call a request layer found nowhere in src/; the #else lines go through NetManager.RequestHelpers.cs
			BeginNCustomApply(param, (pResultData) =>
			{
				InvalidCheck(pResultData, (code, cmd, body) =>
				{
					switch (code)
					{
						case 0:
							List<NetData.ProfileVO> body1 = Util.ParseLst<NetData.ProfileVO>("", body);
							List<long> retVal = new List<long>();
							for (int i = 0; i < body1.Count; i++)
							{
								// Every profile in this reply is marked like_me before filtering,
								// even those left out of retVal.
								body1[i].like_me = true;
								NetData.ProfileVO profile = body1[i];
                                if (Protocol.CompatibilityMap(Protocol.MapType.Friend, profile.seq_id) == false)
							        retVal.Add(profile.seq_id);
							}

							// The callback always gets an empty profile list; only the filtered
							// ids in retVal carry results.
							List<NetData.ProfileVO> sortProfiles = new List<NetData.ProfileVO>();
							pCallback(true, sortProfiles, retVal);
							break;
						default:
							if (errorHandle(code, cmd, body) == false)
								errorPopup(code, cmd, body);
							pCallback(false, null, null);
							break;
					}
				});
			});
#else
			BeginNCustomApply(param, (ErrorCode pErCode, List<NetMsg.NetMsgRes.NetMsgResBlock> pCmdList) =>
			{
				pCallback(pErCode, pErCode == ErrorCode.CLEAR ? pCmdList[0].ConvertToInData<List<NetData.Friend>>("friend_list") : null);
			});
#endif
		}
	}
}
