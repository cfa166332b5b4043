/*
 * Builds and sends client-to-server requests for friends, friend recommendations, rewards, couple
 * and ring features, gacha, and game start and finish. Each public method fills one or more
 * NetMsgReqBlock objects with named parameters and a Protocol.CS command code, puts them in a
 * list, and passes the list and a receive delegate to SendData. The delegate parses the reply. On
 * ErrorCode.ERR_NONE it reads response blocks by position and by key through ConvertToInData, and
 * some handlers also apply extra blocks to shared fields such as user, monetary, invenFriends or
 * coupleUser. On any other code it skips all parsing and hands the callback default values.
 */
using System;
using System.Collections.Generic;
using System.Text;
using static GameLib.NetMsg;
using static GameLib.NetData;

namespace GameLib
{
    public partial  class NetManager : SingletonWithMono<NetManager>
    {
        /// <summary>
        /// 게임 랭크에 들어가기 전 요청
        /// </summary>
        /// <param name="pCallback"></param>
        public void CMD_GetGameRankPlayerList(OnResultPlayerList pCallback)
        {
            // Only one entry is requested; the value goes out as "qry_cnt".
            const int QRY_COUNT = 1;
            List<NetMsgReq.NetMsgReqBlock> l = new List<NetMsgReq.NetMsgReqBlock>();
            NetMsgReq.NetMsgReqBlock block = new NetMsgReq.NetMsgReqBlock();
            block.AddParam("qry_cnt", QRY_COUNT);
            block.fCmd = (int)Protocol.CS.GET_GAME_RANK_PLAYER_LIST;

            //리시브
            NetMsgReq.OnReceive receive = delegate (ErrorCode pErCode, List<NetMsgRes.NetMsgResBlock> pCmdList)
            {
                // Starts as an empty list so that a failed request still gives the callback a
                // non-null list.
                List<Friend> lFriendList = new List<Friend>();
                if (pErCode == ErrorCode.ERR_NONE)
                {
                    // Only the first response block is read, and its "others_list" array is copied
                    // into a new list.
                    lFriendList = new List<Friend>(pCmdList[0].ConvertToInData<Friend[]>("others_list"));
                }

                lFriendList = lFriendList == null ? new List<Friend>() : lFriendList;
                pCallback(pErCode, lFriendList);
            };

            l.Add(block);
            // SendData receives both the request blocks and the handler that will parse the
            // reply's blocks by index.
            SendData(l, receive);
        }

        /// <summary>
        /// 친구 추천 목록 가져오기
        /// </summary>
        /// <param name="pCallback"></param>
        public void CMD_GetFriendRecommendList(OnResultFriendRecommendList pCallback)
        {
            const int QRY_COUNT = 20;
            const int QRY_GET_CNT = 0;
            List<NetMsgReq.NetMsgReqBlock> l = new List<NetMsgReq.NetMsgReqBlock>();
            NetMsgReq.NetMsgReqBlock block = new NetMsgReq.NetMsgReqBlock();
            block.AddParam("qry_cnt", QRY_COUNT);
            block.AddParam("qry_get_cnt", QRY_GET_CNT);
            block.fCmd = (int)Protocol.CS.RECOMMENDATION_LIST;

            //리시브
            NetMsgReq.OnReceive receive = delegate (ErrorCode pErCode, List<NetMsgRes.NetMsgResBlock> pCmdList)
            {
                // On failure the callback gets these defaults: an empty list and a total of 0.
                List<FriendRecommend> lFriendRecommendList = new List<FriendRecommend>();
                int total = 0;
                if (pErCode == ErrorCode.ERR_NONE)
                {
                    lFriendRecommendList = new List<FriendRecommend>(pCmdList[0].ConvertToInData<FriendRecommend[]>("list"));
                    // "total" is read from its own key and passed through unchanged; it is not
                    // derived from the length of the returned list.
                    total = pCmdList[0].ConvertToInData<int>("total");
                }

                pCallback(pErCode, lFriendRecommendList, total);
            };

            l.Add(block);
            SendData(l, receive);
        }

        /// <summary>
        /// 친구 추천 상태 가져오기
        /// </summary>
        /// <param name="pCallback"></param>
        public void CMD_GetRecommendConfig(OnResultRecommendStatus pCallback)
        {
            // No parameters are added, so the command code alone defines this request.
            List<NetMsgReq.NetMsgReqBlock> l = new List<NetMsgReq.NetMsgReqBlock>();
            NetMsgReq.NetMsgReqBlock block = new NetMsgReq.NetMsgReqBlock();
            block.fCmd = (int)Protocol.CS.RECOMMENDATION_CONFIG;

            //리시브
            NetMsgReq.OnReceive receive = delegate (ErrorCode pErCode, List<NetMsgRes.NetMsgResBlock> pCmdList)
            {
                List<RecommendStatus> lConfig = new List<RecommendStatus>();
                if (pErCode == ErrorCode.ERR_NONE)
                {
                    // The status array is read from the "rcmd_status" key of the first response
                    // block.
                    lConfig = new List<RecommendStatus>(pCmdList[0].ConvertToInData<RecommendStatus[]>("rcmd_status"));
                }

                pCallback(pErCode, lConfig);
            };

            l.Add(block);
            SendData(l, receive);
        }

        /// <summary>
        /// 친구 추천 보상 받기
        /// </summary>
        /// <param name="pCallback"></param>
        public void CMD_GetRecommendReward(OnResultGetRecommendReward pCallback)
        {
            List<NetMsgReq.NetMsgReqBlock> l = new List<NetMsgReq.NetMsgReqBlock>();
            NetMsgReq.NetMsgReqBlock block = new NetMsgReq.NetMsgReqBlock();
            block.fCmd = (int)Protocol.CS.RECOMMENDATION_REWARD;

            //리시브
            NetMsgReq.OnReceive receive = delegate (ErrorCode pErCode, List<NetMsgRes.NetMsgResBlock> pCmdList)
            {
                // On failure the callback receives this empty list and no local state is changed.
                List<ObtainObj> obtainObjInfo = new List<ObtainObj>();
                if (pErCode == ErrorCode.ERR_NONE)
                {
                    // Only one request block is sent, yet the handler reads three response blocks
                    // by position. Blocks 1 and 2 go to ApplyReciveResultByGetCMD before the
                    // reward list in block 0 is read, so these indexes must match the reply layout
                    // for this command.
                    ApplyReciveResultByGetCMD(pCmdList[1]);
                    ApplyReciveResultByGetCMD(pCmdList[2]);
                    // Rewards here come from the "obtain_list" key, while the obtain commands
                    // further down read "obtain".
                    obtainObjInfo = new List<ObtainObj>(pCmdList[0].ConvertToInData<ObtainObj[]>("obtain_list"));
                }

                pCallback(pErCode, obtainObjInfo);
            };

            l.Add(block);
            SendData(l, receive);
        }

        /// <summary>
        /// 친구 목록
        /// </summary>
        /// <param name="pCallback"></param>
        public void CMD_GetFriendList(OnResultFriendList pCallback)
        {
            // The define index is sent cast to sbyte as "qry_list_define_idx". A QRY_CNT_FRIEND of
            // 0 is marked in the code as meaning all.
            const sbyte QRY_FRIEND_DEFINE_IDX = 1;
            const int QRY_COUNT = 20;
            const int QRY_CNT_FRIEND = 0;   // 0: 전체
            // Two blocks go out in one SendData call, FRIEND_NEW first and then FRIEND_LIST. The
            // handler reads only index 1, so reordering them would make it parse the FRIEND_NEW
            // reply instead.
            List<NetMsgReq.NetMsgReqBlock> tlist = new List<NetMsgReq.NetMsgReqBlock>();
            {
                NetMsgReq.NetMsgReqBlock block = new NetMsgReq.NetMsgReqBlock();
                block.fCmd = (int)Protocol.CS.FRIEND_NEW;
                tlist.Add(block);
            }

            {
                NetMsgReq.NetMsgReqBlock block = new NetMsgReq.NetMsgReqBlock();
                block.AddParam("qry_list_define_idx", (sbyte)QRY_FRIEND_DEFINE_IDX);
                block.AddParam("qry_cnt", QRY_COUNT);
                block.AddParam("qry_cnt_friend", QRY_CNT_FRIEND);
                block.fCmd = (int)Protocol.CS.FRIEND_LIST;
                tlist.Add(block);
            }
            NetMsgReq.OnReceive receive = delegate (ErrorCode pErCode, List<NetMsgRes.NetMsgResBlock> pCmdList)
            {
                // Passed to the callback as 0 when the request fails.
                int count = 0;
                if (pErCode == ErrorCode.ERR_NONE)
                {
                    // The friend list is not handed to the callback. Instead it replaces the
                    // invenFriends field, which callers then read. On failure invenFriends keeps
                    // its previous contents.
                    invenFriends = new List<NetData.Friend>(pCmdList[1].ConvertToInData<NetData.Friend[]>("friend_list"));
                    invenFriends = invenFriends == null ? new List<NetData.Friend>() : invenFriends;
                    // The count comes from the "Xcnt" key, not from invenFriends.Count.
                    count = pCmdList[1].ConvertToInData<int>("Xcnt");
                }

                pCallback(pErCode, count);
            };

            SendData(tlist, receive);
        }

        /// <summary>
        /// 획득 보상 받기
        /// </summary>
        /// <param name="pCallback"></param>
        public void CMD_GetObtain(OnResultObtain pCallback)
        {
            // Sent as "get_code". CMD_GetNewObtain sends the same value, and CMD_GetFriendObtain
            // sends 3 with the same GET_OBTAIN command.
            const sbyte getCode = 2;
            List<NetMsgReq.NetMsgReqBlock> l = new List<NetMsgReq.NetMsgReqBlock>();
            NetMsgReq.NetMsgReqBlock block = new NetMsgReq.NetMsgReqBlock();
            block.AddParam("get_code", getCode);
            block.fCmd = (int)Protocol.CS.GET_OBTAIN;

            //리시브
            NetMsgReq.OnReceive receive = delegate (ErrorCode pErCode, List<NetMsgRes.NetMsgResBlock> pCmdList)
            {
                List<ObtainObj> obtainObjInfo = new List<ObtainObj>();
                if (pErCode == ErrorCode.ERR_NONE)
                {
                    // The reward list is passed to CustomApplyObtain before the callback runs, so
                    // local handling happens first.
                    obtainObjInfo = new List<ObtainObj>(pCmdList[0].ConvertToInData<ObtainObj[]>("obtain"));
                    CustomApplyObtain(obtainObjInfo);
                }

                obtainObjInfo = obtainObjInfo == null ? new List<ObtainObj>() : obtainObjInfo;
                pCallback(pErCode, obtainObjInfo);
            };

            l.Add(block);
            SendData(l, receive);
        }

        /// <summary>
        /// 신규 획득 보상 받기
        /// </summary>
        /// <param name="pCallback"></param>
        public void CMD_GetNewObtain(OnResultObtain pCallback)
        {
            // Same request and reply handling as CMD_GetObtain; only the command code differs
            // (GET_NEW_OBTAIN).
            const sbyte getCode = 2;
            List<NetMsgReq.NetMsgReqBlock> l = new List<NetMsgReq.NetMsgReqBlock>();
            NetMsgReq.NetMsgReqBlock block = new NetMsgReq.NetMsgReqBlock();
            block.AddParam("get_code", getCode);
            block.fCmd = (int)Protocol.CS.GET_NEW_OBTAIN;

            //리시브
            NetMsgReq.OnReceive receive = delegate (ErrorCode pErCode, List<NetMsgRes.NetMsgResBlock> pCmdList)
            {
                List<ObtainObj> obtainObjInfo = new List<ObtainObj>();
                if (pErCode == ErrorCode.ERR_NONE)
                {
                    obtainObjInfo = new List<ObtainObj>(pCmdList[0].ConvertToInData<ObtainObj[]>("obtain"));
                    CustomApplyObtain(obtainObjInfo);
                }

                obtainObjInfo = obtainObjInfo == null ? new List<ObtainObj>() : obtainObjInfo;
                pCallback(pErCode, obtainObjInfo);
            };

            l.Add(block);
            SendData(l, receive);
        }

        /// <summary>
        /// 커플리스트
        /// </summary>
        /// <param name="pCallback"></param>
        public void CMD_GetCoupleList(OnResultInQueryCouple pCallback)
        {
            // Up to 20 couple entries are requested. A QRY_COMPLETE_CNT of 0 is marked as meaning
            // all.
            const int QRY_COUNT = 20;
            const int QRY_COMPLETE_CNT = 0;   // 0: 전체
            // COUPLE_LIST is added first and IN_QUERY_COUPLE second. The handler depends on that
            // order: it reads the list from index 0 and the couple info from index 1.
            List<NetMsgReq.NetMsgReqBlock> tlist = new List<NetMsgReq.NetMsgReqBlock>();
            {
                NetMsgReq.NetMsgReqBlock block = new NetMsgReq.NetMsgReqBlock();
                block.AddParam("qry_cnt", QRY_COUNT);
                block.AddParam("qry_complete_cnt", QRY_COMPLETE_CNT);
                block.fCmd = (int)Protocol.CS.COUPLE_LIST;
                tlist.Add(block);
            }

            {
                NetMsgReq.NetMsgReqBlock block = new NetMsgReq.NetMsgReqBlock();
                block.fCmd = (int)Protocol.CS.IN_QUERY_COUPLE;
                tlist.Add(block);
            }
            NetMsgReq.OnReceive receive = delegate (ErrorCode pErCode, List<NetMsgRes.NetMsgResBlock> pCmdList)
            {
                List<NetData.Friend> coupleUsers = new List<NetData.Friend>();
                // Left null rather than empty, so on failure the fallback before the callback
                // supplies an empty list.
                List<CoupleInQuery> coupleInQuery = null;
                if (pErCode == ErrorCode.ERR_NONE)
                {
                    coupleUsers = new List<NetData.Friend>(pCmdList[0].ConvertToInData<NetData.Friend[]>("others_list"));
                    if (coupleUsers != null && coupleUsers.Count > 0)
                    {
                        // Only the first entry is checked. It becomes the coupleUser field when
                        // its couple_seq equals the local user's user_seq; otherwise coupleUser is
                        // reset to a new Friend. Example: with user_seq 1001, a first entry whose
                        // couple_seq is 1001 is kept, while one with couple_seq 0 gives an empty
                        // Friend.
                        coupleUser = (coupleUsers[0] != null && coupleUsers[0].couple_seq == user.user_seq) ? coupleUsers[0] : new NetData.Friend();

                        // The partner's deco.p is copied onto the local user only when the partner
                        // has deco data.
                        if (coupleUser.deco != null)
                        {
                            user.deco.p = coupleUser.deco.p;
                        }
                    }

                    coupleInQuery = new List<CoupleInQuery>(pCmdList[1].ConvertToInData<CoupleInQuery[]>("couple_info"));

                    if (coupleInQuery != null)
                    {
                        // A non-empty list sets couple_lvl from its first entry. An empty list
                        // clears couple_lvl, couple_seq and deco.p, which leaves the local user
                        // with no couple.
                        if (coupleInQuery.Count > 0)
                        {
                            user.couple_lvl = coupleInQuery[0].couple_lvl;
                        }
                        else
                        {
                            user.couple_lvl = 0;
                            user.couple_seq = 0;
                            user.deco.p = string.Empty;
                        }
                    }

                }

                coupleInQuery = coupleInQuery == null ? new List<CoupleInQuery>() : coupleInQuery;
                // This is the only handler in this class that checks the callback for null before
                // calling it.
                if (pCallback != null) pCallback(pErCode, coupleInQuery);
            };

            SendData(tlist, receive);
        }

        /// <summary>
        /// 이혼
        /// </summary>
        /// <param name="pCallback"></param>
        public void CMD_GetDivorce(OnResultDivorce pCallback)
        {
            const int RECORD_COUNT = 0;
            List<NetMsgReq.NetMsgReqBlock> l = new List<NetMsgReq.NetMsgReqBlock>();
            NetMsgReq.NetMsgReqBlock block = new NetMsgReq.NetMsgReqBlock();
            block.AddParam("record_count", RECORD_COUNT);
            block.fCmd = (int)Protocol.CS.DIVORCE;

            //리시브
            NetMsgReq.OnReceive receive = delegate (ErrorCode pErCode, List<NetMsgRes.NetMsgResBlock> pCmdList)
            {
                // Null on failure. On success it is never null, because of the fallback below.
                NetData.DivorceResult divorceResult = null;
                if (pErCode == ErrorCode.ERR_NONE)
                {
                    // The same block 0 is first applied to local state and then read for
                    // "ex_couple".
                    ApplyReciveResultByGetCMD(pCmdList[0]);
                    divorceResult = pCmdList[0].ConvertToInData<DivorceResult>("ex_couple");
                    divorceResult = divorceResult == null ? new NetData.DivorceResult() : divorceResult;
                }

                pCallback(pErCode, divorceResult);
            };

            l.Add(block);
            SendData(l, receive);
        }

        /// <summary>
        /// 최초 로그인 프로세스가 완료된 이후로, 일일 업데이터 프로세스 및 날짜로 데이터가 결정되는 내용에 대해 업데이트.
        /// </summary>
        /// <param name="pCallback"></param>
        public void CMD_Login_After_Connected(OnResultConnectPeerList pCallback)
        {
            // Three blocks are sent together in this order: TODAY, INSERT_TODAY, then
            // GET_ATTENDANCE_NOTICE.
            List<NetMsgReq.NetMsgReqBlock> l = new List<NetMsgReq.NetMsgReqBlock>();

            {
                NetMsgReq.NetMsgReqBlock block = new NetMsgReq.NetMsgReqBlock();
                block.fCmd = (int)Protocol.CS.TODAY;
                l.Add(block);
            }

            {
                NetMsgReq.NetMsgReqBlock block = new NetMsgReq.NetMsgReqBlock();
                block.fCmd = (int)Protocol.CS.INSERT_TODAY;
                l.Add(block);
            }

            {
                NetMsgReq.NetMsgReqBlock block = new NetMsgReq.NetMsgReqBlock();
                block.AddParam("definedata_code", DefaultProcessData.DefinedataAttendance);
                // "season_seq" carries the user's user_seq, or 0 when user is not yet set.
                block.AddParam("season_seq", user != null ? user.user_seq : 0);
                block.fCmd = (int)Protocol.CS.GET_ATTENDANCE_NOTICE;
                l.Add(block);
            }

            NetMsgReq.OnReceive receive = delegate (ErrorCode pErrCode, List<NetMsgRes.NetMsgResBlock> pCmdList)
            {
                List<long> list = new List<long>();
                if (pErrCode == ErrorCode.ERR_NONE)
                {
                    // Only the "players" array from block 0 is read; the replies to the other two
                    // blocks are not parsed here.
                    list = new List<long>(pCmdList[0].ConvertToInData<long[]>("players"));
                }
                list = list == null ? new List<long>() : list;
                pCallback(pErrCode, list);
            };

            SendData(l, receive);
        }

        /// <summary>
        /// 커플상세정보보기
        /// </summary>
        /// <param name="pCallback"></param>
        public void CMD_GetCoupleDetail(OnResultCoupleDetail pCallback)
        {
            const int COUPLE_SEQ = 0; // 0 내 커플 정보
            List<NetMsgReq.NetMsgReqBlock> l = new List<NetMsgReq.NetMsgReqBlock>();
            NetMsgReq.NetMsgReqBlock block = new NetMsgReq.NetMsgReqBlock();
            block.AddParam("couple_seq", COUPLE_SEQ);
            block.fCmd = (int)Protocol.CS.COUPLE_DETAIL;

            //리시브
            NetMsgReq.OnReceive receive = delegate (ErrorCode pErCode, List<NetMsgRes.NetMsgResBlock> pCmdList)
            {
                // Passed to the callback as null when the request fails. On success it is whatever
                // the "couple_info" key converts to, with no fallback object.
                NetData.Couple coupleInfo = null;
                if (pErCode == ErrorCode.ERR_NONE)
                {
                    coupleInfo = pCmdList[0].ConvertToInData<NetData.Couple>("couple_info");
                }

                pCallback(pErCode, coupleInfo);
            };

            l.Add(block);
            SendData(l, receive);
        }

        /// <summary>
        /// 커플밴드 출력
        /// </summary>
        /// <param name="pCallback"></param>
        /// <param name="pManagerData"></param>
        public void CMD_GetCoupleRingList(OnResultCoupleRingList pCallback, NetData.MonetaryManager pManagerData)
        {
            // One request block is sent, but the handler reads block 0 for rings and block 1 for
            // couple info.
            List<NetMsgReq.NetMsgReqBlock> l = new List<NetMsgReq.NetMsgReqBlock>();
            NetMsgReq.NetMsgReqBlock block = new NetMsgReq.NetMsgReqBlock();
            block.fCmd = (int)Protocol.CS.MYCOUPLE_RING_LIST;

            //리시브
            NetMsgReq.OnReceive receive = delegate (ErrorCode pErrCode, List<NetMsgRes.NetMsgResBlock> pCmdList)
            {
                // The ring list stays null on failure, while the couple info list is replaced by
                // an empty one below. Callers must therefore null-check only the ring list.
                List<CoupleRing> lResCoupleRingList = null;
                List<CoupleInQuery> coupleInQuery = null;

                if (pErrCode == ErrorCode.ERR_NONE)
                {
                    lResCoupleRingList = new List<CoupleRing>(pCmdList[0].ConvertToInData<CoupleRing[]>("ring_list"));
                    coupleInQuery = new List<CoupleInQuery>(pCmdList[1].ConvertToInData<CoupleInQuery[]>("couple_info"));
                    // Same couple-state update as in CMD_GetCoupleList: the first entry's level,
                    // or a full reset when the list is empty.
                    if (coupleInQuery != null)
                    {
                        if (coupleInQuery.Count > 0)
                        {
                            user.couple_lvl = coupleInQuery[0].couple_lvl;
                        }
                        else
                        {
                            user.couple_lvl = 0;
                            user.couple_seq = 0;
                            user.deco.p = string.Empty;
                        }
                    }
                }
                coupleInQuery = coupleInQuery == null ? new List<CoupleInQuery>() : coupleInQuery;
                pCallback(pErrCode, lResCoupleRingList, coupleInQuery);
            };

            l.Add(block);
            SendData(l, receive);
        }

        #region 코스튬 시스템
        /// <summary>
        /// 코스튬시스템 사용
        /// </summary>
        /// <param name="pCallback"></param>
        public void CMD_GetCoupleSetCostume(OnCompleteResult pCallback)
        {
            List<NetMsgReq.NetMsgReqBlock> l = new List<NetMsgReq.NetMsgReqBlock>();
            NetMsgReq.NetMsgReqBlock block = new NetMsgReq.NetMsgReqBlock();
            block.fCmd = (int)Protocol.CS.COUPLE_SET_COSTUME;

            //리시브
            NetMsgReq.OnReceive receive = delegate (ErrorCode pErrCode, List<NetMsgRes.NetMsgResBlock> pCmdList)
            {
                // The reply body is ignored; only the error code reaches the callback.
                pCallback(pErrCode);
            };

            l.Add(block);
            SendData(l, receive);
        }

        /// <summary>
        /// 부상 개별장착
        /// </summary>
        /// <param name="pCallback"></param>
        /// <param name="ringIDX"></param>
        public void CMD_GetSetRIngFloat(OnCompleteResult pCallback, int ringIDX, byte ringPosition)
        {
            List<NetMsgReq.NetMsgReqBlock> l = new List<NetMsgReq.NetMsgReqBlock>();
            NetMsgReq.NetMsgReqBlock block = new NetMsgReq.NetMsgReqBlock();
            // The key strings are sent exactly as written, including the spelling
            // "enchant_postion" that the other ring requests share.
            block.AddParam("enchant_idx", ringIDX);
            block.AddParam("enchant_postion", ringPosition);
            block.fCmd = (int)Protocol.CS.SET_ENCHANT_RING_FLOAT;

            //리시브
            NetMsgReq.OnReceive receive = delegate (ErrorCode pErrCode, List<NetMsgRes.NetMsgResBlock> pCmdList)
            {
                pCallback(pErrCode);
            };

            l.Add(block);
            SendData(l, receive);
        }

        /// <summary>
        /// 커플밴드 슬롯 개방
        /// </summary>
        /// <param name="pCallback"></param>
        /// <param name="ringPosition"></param>
        public void CMD_GetOpenRingSlot(OnCompleteResult pCallback, byte ringPosition)
        {
            List<NetMsgReq.NetMsgReqBlock> l = new List<NetMsgReq.NetMsgReqBlock>();
            NetMsgReq.NetMsgReqBlock block = new NetMsgReq.NetMsgReqBlock();
            block.AddParam("enchant_postion", ringPosition);
            block.fCmd = (int)Protocol.CS.COUPLE_RING_SLOT_OPEN;

            //리시브
            NetMsgReq.OnReceive receive = delegate (ErrorCode pErrCode, List<NetMsgRes.NetMsgResBlock> pCmdList)
            {
                // Only reply block 1 is applied to local state; block 0 is not read.
                if (pErrCode == ErrorCode.ERR_NONE)
                {
                    ApplyReciveResultByGetCMD(pCmdList[1]);
                }

                pCallback(pErrCode);
            };

            l.Add(block);
            SendData(l, receive);
        }

        /// <summary>
        /// 커플밴드 슬롯 터치
        /// </summary>
        /// <param name="pCallback"></param>
        public void CMD_GetTouchRing(OnResultCoupleRingEnchant pCallback, bool bFirstTouch, int ringIDX, byte ringPosition)
        {
            List<NetMsgReq.NetMsgReqBlock> l = new List<NetMsgReq.NetMsgReqBlock>();
            NetMsgReq.NetMsgReqBlock block = new NetMsgReq.NetMsgReqBlock();
            // The bool is sent as the string "y" or "n".
            block.AddParam("first_touch", bFirstTouch == true ? "y" : "n");
            block.AddParam("enchant_postion", ringPosition);
            block.AddParam("enchant_idx", ringIDX);
            block.fCmd = (int)Protocol.CS.COUPLE_RING_TOUCH;

            //리시브
            NetMsgReq.OnReceive receive = delegate (ErrorCode pErrCode, List<NetMsgRes.NetMsgResBlock> pCmdList)
            {
                // Failure defaults: success stays empty, so the callback gets false, and enchant
                // stays 0.
                string success = string.Empty;
                int enchant = 0;

                if (pErrCode == ErrorCode.ERR_NONE)
                {
                    success = pCmdList[0].ConvertToInData<string>("success");
                    enchant = pCmdList[0].ConvertToInData<int>("enchant");
                    // Block 1 is applied before the roulette ticket call. That call reads
                    // monetary.to and the stored prevTicket.
                    ApplyReciveResultByGetCMD(pCmdList[1]);

                    GameUtil.PopRouletteTicket(monetary.to, GameConfiguration.Instance.prevTicket);
                }

                // Only the exact string "y" counts as success; any other value gives false.
                pCallback(pErrCode, success.Equals("y"), enchant);
            };

            l.Add(block);
            SendData(l, receive);
        }

        /// <summary>
        /// 연애물품 변신 교체
        /// </summary>
        /// <param name="pCallback"></param>
        /// <param name="enchantIdx"></param>
        /// <param name="enchantPosition"></param>
        public void CMD_GetSetMetmorpho(OnCompleteResult pCallback, int enchantIdx, byte enchantPosition)
        {
            List<NetMsgReq.NetMsgReqBlock> l = new List<NetMsgReq.NetMsgReqBlock>();
            NetMsgReq.NetMsgReqBlock block = new NetMsgReq.NetMsgReqBlock();
            block.AddParam("enchant_idx", enchantIdx);
            block.AddParam("enchant_postion", enchantPosition);
            block.fCmd = (int)Protocol.CS.SET_ENCHANT_RING_MORPHO;

            //리시브
            NetMsgReq.OnReceive receive = delegate (ErrorCode pErrCode, List<NetMsgRes.NetMsgResBlock> pCmdList)
            {
                if (pErrCode == ErrorCode.ERR_NONE)
                {
                    // As with slot opening, only reply block 1 is applied.
                    ApplyReciveResultByGetCMD(pCmdList[1]);
                }
                pCallback(pErrCode);
            };

            l.Add(block);
            SendData(l, receive);
        }
        #endregion

        /// <summary>
        /// 플랫폼 친구 목록 받아오기
        /// </summary>
        /// <param name="pCallback"></param>
        /// <param name="pLoginType"></param>
        public void CMD_MutualPeers(OnResultPlatformFriends pCallback, BuildConfiguration.AccountType pLoginType)
        {
            List<NetMsgReq.NetMsgReqBlock> l = new List<NetMsgReq.NetMsgReqBlock>();
            NetMsgReq.NetMsgReqBlock block = new NetMsgReq.NetMsgReqBlock();
            // "account" is the same for every pLoginType; only "platform_message" depends on the
            // login type.
            block.AddParam("account", 4);
            // The platform id for the given login type is fetched from NPluginController when the
            // request is built.
            block.AddParam("platform_message", NPluginController.Instance.GetMyPlatformId(pLoginType));
            block.fCmd = (int)Protocol.CS.MUTUAL_PEERS;

            //리시브
            NetMsgReq.OnReceive receive = delegate (ErrorCode pErCode, List<NetMsgRes.NetMsgResBlock> pCmdList)
            {
                List<PlatformFriends> lPlatFormFriendList = null;
                if (pErCode == ErrorCode.ERR_NONE)
                {
                    lPlatFormFriendList = new List<PlatformFriends>(pCmdList[0].ConvertToInData<PlatformFriends[]>("friends"));
                }
                lPlatFormFriendList = lPlatFormFriendList == null ? new List<PlatformFriends>() : lPlatFormFriendList;
                pCallback(pErCode, lPlatFormFriendList);
            };

            l.Add(block);
            SendData(l, receive);

        }

        /// <summary>
        /// 몬스터 가챠 하기
        /// </summary>
        /// <param name="pCallback"></param>
        /// <param name="pObtainNum"></param>
        public void CMD_OnPurchaseGacha(OnResultObtainGacha pCallback, int pObtainNum)
        {
            List<NetMsgReq.NetMsgReqBlock> l = new List<NetMsgReq.NetMsgReqBlock>();
            NetMsgReq.NetMsgReqBlock block = new NetMsgReq.NetMsgReqBlock();
            // pObtainNum is passed through unchanged as "obtain_num".
            block.AddParam("obtain_num", pObtainNum);
            block.fCmd = (int)Protocol.CS.GET_GACHA;

            //리시브
            NetMsgReq.OnReceive receive = delegate (ErrorCode pErCode, List<NetMsgRes.NetMsgResBlock> pCmdList)
            {
                // Empty on failure. On success, block 1 is applied to local state before the gacha
                // results in block 0 are read.
                List<ObtainGacha> obtainGachaInfo = new List<ObtainGacha>();
                if (pErCode == ErrorCode.ERR_NONE)
                {
                    ApplyReciveResultByGetCMD(pCmdList[1]);
                    obtainGachaInfo = new List<ObtainGacha>(pCmdList[0].ConvertToInData<ObtainGacha[]>("obtain_list"));
                }
                pCallback(pErCode, obtainGachaInfo);
            };

            l.Add(block);
            SendData(l, receive);
        }

        /// <summary>
        /// 친구 요청
        /// </summary>
        public void CMD_GetFriendReq(OnResultPlayerList pCallback)
        {
            List<NetMsgReq.NetMsgReqBlock> l = new List<NetMsgReq.NetMsgReqBlock>();
            NetMsgReq.NetMsgReqBlock block = new NetMsgReq.NetMsgReqBlock();
            block.fCmd = (int)Protocol.CS.FRIEND_REQ;

            //리시브
            NetMsgReq.OnReceive receive = delegate (ErrorCode pErCode, List<NetMsgRes.NetMsgResBlock> pCmdList)
            {
                List<Friend> lFriendRequest = new List<Friend>();
                if (pErCode == ErrorCode.ERR_NONE)
                {
                    // Block 0 is both applied to local state and read for "req_list".
                    ApplyReciveResultByGetCMD(pCmdList[0]);
                    lFriendRequest = new List<Friend>(pCmdList[0].ConvertToInData<Friend[]>("req_list"));
                }

                pCallback(pErCode, lFriendRequest);
            };

            l.Add(block);
            SendData(l, receive);
        }

        /// <summary>
        /// 친구 획득 보상 받기
        /// </summary>
        public void CMD_GetFriendGarObtain(OnResultObtain pCallback)
        {
            // Sent as "get_code" with GET_FRIEND_GAR_OBTAIN. As in CMD_GetObtain, the reward list
            // goes through CustomApplyObtain before the callback.
            const int OBTAIN_CODE = 4;

            List<NetMsgReq.NetMsgReqBlock> l = new List<NetMsgReq.NetMsgReqBlock>();
            NetMsgReq.NetMsgReqBlock block = new NetMsgReq.NetMsgReqBlock();
            block.AddParam("get_code", OBTAIN_CODE);
            block.fCmd = (int)Protocol.CS.GET_FRIEND_GAR_OBTAIN;

            //리시브
            NetMsgReq.OnReceive receive = delegate (ErrorCode pErCode, List<NetMsgRes.NetMsgResBlock> pCmdList)
            {
                List<ObtainObj> lObtainObjInfo = new List<ObtainObj>();
                if (pErCode == ErrorCode.ERR_NONE)
                {
                    lObtainObjInfo = new List<ObtainObj>(pCmdList[0].ConvertToInData<ObtainObj[]>("obtain"));
                    CustomApplyObtain(lObtainObjInfo);
                }

                lObtainObjInfo = lObtainObjInfo == null ? new List<ObtainObj>() : lObtainObjInfo;
                pCallback(pErCode, lObtainObjInfo);
            };

            l.Add(block);
            SendData(l, receive);
        }

        /// <summary>
        /// 친구 보상 받기 (1년) 
        /// </summary>
        public void CMD_GetFriendObtain(System.Action<bool> pCallback)
        {
            // Uses GET_OBTAIN like CMD_GetObtain, but with get_code 3 and a different result path.
            // No reward list is returned, and the whole reply is passed to
            // CustomReadComplatedPopUp.
            const int OBTAIN_CODE = 3;

            List<NetMsgReq.NetMsgReqBlock> l = new List<NetMsgReq.NetMsgReqBlock>();
            NetMsgReq.NetMsgReqBlock block = new NetMsgReq.NetMsgReqBlock();
            block.AddParam("get_code", OBTAIN_CODE);
            block.fCmd = (int)Protocol.CS.GET_OBTAIN;

            //리시브
            NetMsgReq.OnReceive receive = delegate (ErrorCode pErCode, List<NetMsgRes.NetMsgResBlock> pCmdList)
            {
                if (pErCode == ErrorCode.ERR_NONE)
                {
                    ApplyReciveResultByGetCMD(pCmdList[0]);
                    CustomReadComplatedPopUp(pCmdList);
                }

                // The callback learns only whether the request succeeded, not the error code.
                pCallback(pErCode == ErrorCode.ERR_NONE);
            };

            l.Add(block);
            SendData(l, receive);
        }

        /// <summary>
        /// 게임 시작
        /// </summary>
        public void CMD_GetGameBegin(NetManager.OnResultGameBegin pCallback)
        {
            const int GAME_DEFINE_IDX = 1;
            const int SEATSER_SEQ = 0;
            List<NetMsgReq.NetMsgReqBlock> l = new List<NetMsgReq.NetMsgReqBlock>();
            {
                NetMsgReq.NetMsgReqBlock block = new NetMsgReq.NetMsgReqBlock();
                block.AddParam("define_idx", GAME_DEFINE_IDX);
                block.AddParam("gc_master_seq", SEATSER_SEQ);
                block.fCmd = (int)Protocol.CS.GAME_BEGIN;
                l.Add(block);
            }

            //리시브
            NetMsgReq.OnReceive receive = delegate (ErrorCode pErCode, List<NetMsgRes.NetMsgResBlock> pCmdList)
            {
                // Failure defaults passed to the callback: -1 for both numbers and an empty reward
                // string.
                int playSeq = -1;
                int mRewardQuantity = -1;
                string mReward = string.Empty;
                if (pErCode == ErrorCode.ERR_NONE)
                {
                    // All three values come from block 0. "play_seq" is the same key that
                    // CMD_GetGameFinish sends in its request.
                    playSeq = pCmdList[0].ConvertToInData<int>("play_seq");
                    mRewardQuantity = pCmdList[0].ConvertToInData<int>("m_reward_qty");
                    mReward = pCmdList[0].ConvertToInData<string>("m_reward");
                }
                pCallback(pErCode, playSeq, mReward, mRewardQuantity);
            };

            SendData(l, receive);
        }

        /// <summary>
        /// 게임 끝
        /// </summary>
        public void CMD_GetGameFinish(OnResultGameFinish pCallback, int pPlaySeq, int pGetScore, string pGetStageInfo,
            sbyte pGetCode, List<GameConfiguration.IndividualMissionResult> pIndividualMissionResult, int pPassedGroupCount = 0)
        {
            List<NetMsgReq.NetMsgReqBlock> l = new List<NetMsgReq.NetMsgReqBlock>();

            // The current result comes from GameConfiguration, and AddGameResultParams adds its
            // fields to the block below.
            GameConfiguration.GameResult gameResult = GameConfiguration.Instance.GetResult();
            // Gives "y" when at least one individual mission result exists and "n" for an empty
            // list. pIndividualMissionResult must not be null, or Count throws.
            string strOnlyOneTime = pIndividualMissionResult.Count <= 0 ? "n" : "y";
            NetMsgReq.NetMsgReqBlock blockGameResult = new NetMsgReq.NetMsgReqBlock();
            // pGetCode is widened from sbyte to int and sent as "record_count".
            blockGameResult.AddParam("record_count", (int)pGetCode);
            blockGameResult.AddParam("play_seq", pPlaySeq);
            blockGameResult.AddParam("get_score", pGetScore);
            blockGameResult.AddParam("get_stage_info", pGetStageInfo);
            blockGameResult.AddParam("one_time", strOnlyOneTime);
            GameConfiguration.AddGameResultParams(blockGameResult, gameResult);
            blockGameResult.fCmd = (int)Protocol.CS.GAME_RESULT;

            //Game_Finish
            NetMsgReq.OnReceive receive = delegate (ErrorCode pErCode, List<NetMsgRes.NetMsgResBlock> pCmdList)
            {
                // Null on failure.
                NetData.GameResult pGameResult = null;
                if (pErCode == ErrorCode.ERR_NONE)
                {
                    // Block 0 is converted as a whole with Convert, not read by key.
                    pGameResult = pCmdList[0].Convert<NetData.GameResult>();

                    // Blocks 1 through 5 are applied in order before the user fields change. The
                    // reply must therefore carry at least six blocks, even though only the
                    // GAME_RESULT block is sent.
                    ApplyReciveResultByGetCMD(pCmdList[1]);
                    ApplyReciveResultByGetCMD(pCmdList[2]);
                    ApplyReciveResultByGetCMD(pCmdList[3]);
                    ApplyReciveResultByGetCMD(pCmdList[4]);
                    ApplyReciveResultByGetCMD(pCmdList[5]);
                    // Runs only after the five state blocks have been applied, as in
                    // CMD_GetTouchRing.
                    GameUtil.PopRouletteTicket(monetary.to, GameConfiguration.Instance.prevTicket);

                    // The local user's level and experience are overwritten with the after-game
                    // values from block 0.
                    user.lvl = pGameResult.after.lvl;
                    user.exp = pGameResult.after.exp;
                    user.max_exp = pGameResult.after.max_exp;
                    // IsTutoUpdate is reset to false after a successful result.
                    if(GameConfiguration.Instance.IsTutoUpdate)
                    {
                        GameConfiguration.Instance.IsTutoUpdate = false;
                    }
                }

                pCallback(pErCode, pGameResult);
            };

            // Only the GAME_RESULT block is sent.
            l.Add(blockGameResult);

            SendData(l, receive);
        }
    }
}
