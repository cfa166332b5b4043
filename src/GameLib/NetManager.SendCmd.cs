/*
 * Sends event-story, tournament, couple-mission, couple-storage, user-tournament, recommend-list,
 * device-transfer and UI-refresh commands to the server as part of NetManager. Each public method
 * builds a NetMsgReq, or a list of them for the event-story advance, and posts it through
 * SendPostAndGetInstantMessage or SendPostAndGetInstantMessageAndSave. A local OnResult function
 * captures the method's parameters and handles the reply. On NET_SUCCESS it reads response blocks
 * by position, converts them to NetData types, and often updates static NetManager state such as
 * user, ServerTime, TournamentInfo or coupleMonetary, or passes blocks to
 * ApplyReciveResultByGetCMD. Most handlers then call the caller's callback on failure too, with
 * default, empty or null results, so callers must check the error code first.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using static GameLib.NetMsg;
using static GameLib.NetData;
using UnityEngine.SceneManagement;

namespace GameLib
{
    public partial class NetManager : SingletonWithMono<NetManager>
    {
        /// <summary>
        /// 결혼식방 랭킹 시스템이 연동된 이후의 리스트 갱신은 그 랭킹코드 여부에 따라 두개로 나눠져야 하지만, 그 갱신시간은 동기화되어 있다. 이 갱신시간은 그 동기화된 시간 확인 및 갱신을 위한 변수
        /// </summary>
        public static DateTime RecommendFriendListRefreshingTime = new DateTime();

        /// <summary>
        /// 이벤트 진행 요청
        /// </summary>
        public static void Send_CMD_EVENTSTORY_ADVANCE(int pCode, int pChapter, OnResultEventStoryAdvance pOnResultEventStoryAdvance, bool pBattle = false, UnityEvent OnStartEvenstoryBattle = null)
        {
            // story_lvl is read into a local before the requests are built; nothing below reads
            // it.
            ChapterIncreaseInfo store = GameConfiguration.Instance.story_lvl;


            // The schedule-info check is added to the batch first, so its reply takes block 0 and
            // the advance reply is read from block 1 in OnResult.
            NetMsgReq NetMsgCheckReq = new NetMsgReq(NetCommand.CMD_EVENTSTORY_SCHEDULE_INFO,
                                                        new JsonKeyValue("event_cd", NetManager.event_id));

            // boss_break_yn is the negation of pBattle: with the default pBattle false the server
            // gets true, and with pBattle true it gets false.
            NetMsgReq NetMsgReq = new NetMsgReq(NetCommand.CMD_EVENTSTORY_ADVANCE,
                                                JsonKeyValue.Create("event_cd", NetManager.event_id),
                                                JsonKeyValue.Create("eventstory_code", pCode),
                                                JsonKeyValue.Create("chapter", pChapter),
                                                JsonKeyValue.Create("boss_break_yn", !pBattle));


            List<NetMsgReq> NetMsgReqList = new List<NetMsgReq>();

            NetMsgReqList.Add(NetMsgCheckReq);

            NetMsgReqList.Add(NetMsgReq);

            // Both requests go out in one post, and OnResult receives their replies as one ordered
            // list.
            SendPostAndGetInstantMessageAndSave(NetMsgReqList, null, OnResult);

     
            // Local function capturing pCode, pChapter and the callback; it runs when the server
            // reply for the batch arrives.
            void OnResult(ErrorCode pErCode, List<NetMsgRes.NetMsgResBlock> pCmdList)
            {
                // Starts as an empty EventStoryAdvance, so a failed request still hands the
                // callback a non-null object.
                EventStoryAdvance result = new EventStoryAdvance();                          
                printLog("OnResultEventStoryAdvance 파라메터 전달 확인. pCode " + pCode + ", pChapter : " + pChapter);
                printLog("OnResult 2. " + pErCode);

                if (pErCode == ErrorCode.NET_SUCCESS)
                {
                    // Block 1 holds the advance result, matching the position of the advance
                    // request in the batch.
                    result = pCmdList[1].Convert<EventStoryAdvance>();
                    // The returned event_history is appended to the shared history list before the
                    // chapter bookkeeping below.
                    NetManager.history.Add(result.event_history);
                    // The end marker is saved with scenario_chapter as read before
                    // IncreaseStoryEventChapter is called on the next line, so swapping these two
                    // steps changes which chapter is stored.
                    GameConfiguration.Instance.SetSaveStoryLVL_End(GameConfiguration.Instance.scenario_chapter);
                    GameUtil.IncreaseStoryEventChapter(true);

                    // Block 2 goes to ApplyReciveResultByGetCMD so the remaining server state in
                    // the reply is applied locally.
                    ApplyReciveResultByGetCMD(pCmdList[2]);
                }

                //network이슈로 이벤트 스토리가 리로드 되는 상황에서 PopupManager.sIinstance가 null이면 작동하지 않도록 한다.
                if (PopupManager.sInstance != null) 
                    pOnResultEventStoryAdvance(pErCode, result);
                else
                    Debugging.LogError("NetManager2805");
            }
        }

        /// <summary>
        /// Sends the same four fields as the advance command but as a single request, and leaves
        /// all local story state unchanged; only the converted result reaches the callback.
        /// </summary>
        public static void Send_CMD_EVENTSTORY_BOSSBATTLE_SELECT(int pCode, int pChapter, OnResultEventStoryAdvance pOnResultEventStoryAdvance, bool pBattle = false, UnityEvent OnStartEvenstoryBattle = null)
        {

            NetMsgReq NetMsgReq = new NetMsgReq(NetCommand.CMD_EVENTSTORY_BOSSBATTLE_SELECT,
                                                JsonKeyValue.Create("event_cd", NetManager.event_id),
                                                JsonKeyValue.Create("eventstory_code", pCode),
                                                JsonKeyValue.Create("chapter", pChapter),
                                                JsonKeyValue.Create("boss_break_yn", !pBattle));

            SendPostAndGetInstantMessageAndSave(NetMsgReq, null, OnResult);

            void OnResult(ErrorCode pErCode, List<NetMsgRes.NetMsgResBlock> pCmdList)
            {
                EventStoryAdvance result = new EventStoryAdvance();
                printLog("OnResultEventStoryAdvance 파라메터 전달 확인. pCode " + pCode + ", pChapter : " + pChapter);
                printLog("OnResult 2. " + pErCode);

                if (pErCode == ErrorCode.NET_SUCCESS)
                {
                    // The result is read from block 1 of the reply.
                    result = pCmdList[1].Convert<EventStoryAdvance>();

                    // A true boss_break_yn passes the server's before and after values through
                    // unchanged; only the false branch rewrites them.
                    if (result.boss_break_yn)
                    {
                    }
                    else
                    {
                        // 결과가 status 가 read 로 내려오니 각 status 를 ready 로 변경해서 사용합니다
                        result.before.daily_status = EnumData.CalendarStatus.ready.ToString();
                        result.after.daily_status = EnumData.CalendarStatus.ready.ToString();
                    }



                }

                // Unlike the advance handler, this calls back with no PopupManager check.
                pOnResultEventStoryAdvance(pErCode, result);
            }
        }

        /// <summary>
        /// Fetches helper candidates for one event-story code and returns friends and helpers as
        /// one list plus the hire counters.
        /// </summary>
        public static void Send_CMD_EVENTSTORY_RECOMMENDED_HELPER(int pCode, OnResultEventStoryRecommandList pCallback)
        {
            NetMsgReq NetMsgReq = new NetMsgReq(NetCommand.CMD_EVENTSTORY_RECOMMENDED_HELPER
                                           , JsonKeyValue.Create("event_cd", NetManager.event_id),
                                             JsonKeyValue.Create("eventstory_code", pCode));

            SendPostAndGetInstantMessage(NetMsgReq, null, OnResult);

            void OnResult(ErrorCode pErCode, List<NetMsgRes.NetMsgResBlock> pCmdList)
            {
                // EventStoryCooldown is used here only to carry clear_hire_cnt and
                // max_clear_hire_cnt to the callback.
                EventStoryCooldown result = new EventStoryCooldown();
                List<EstoryFriend> recommendedHelperResult = new List<EstoryFriend>();

                if (pErCode == ErrorCode.NET_SUCCESS)
                {
                    result.clear_hire_cnt = pCmdList[0].ConvertToInData<int>("clear_hire_cnt");
                    result.max_clear_hire_cnt = pCmdList[0].ConvertToInData<int>("max_clear_hire_cnt");
                    // friend_list is added and sorted before helper_list is appended, so only the
                    // friends are ordered and the helpers follow them in server order.
                    recommendedHelperResult.AddRange(new List<EstoryFriend>(pCmdList[0].ConvertToInData<EstoryFriend[]>("friend_list"))); //list
                    if (recommendedHelperResult == null)
                        recommendedHelperResult = new List<EstoryFriend>();
                    // Sorts friends by grade descending, then lss descending, then nickname
                    // descending. Example: grades 3 and 5 put the grade-5 friend first; equal
                    // grades with lss 10 and 20 put lss 20 first.
                    recommendedHelperResult.Sort((x, y) =>
                    {
                        int ret = y.grade.CompareTo(x.grade);
                        if (ret == 0)
                        {
                            ret = y.lss.CompareTo(x.lss);
                            if (ret == 0)
                            {
                                ret = y.nickname.CompareTo(x.nickname);
                            }
                        }
                        return ret;
                    });

                    // helper_list is appended after the sort, so the helper entries are never
                    // reordered.
                    recommendedHelperResult.AddRange(new List<EstoryFriend>(pCmdList[0].ConvertToInData<EstoryFriend[]>("helper_list"))); //list
                }

                if (recommendedHelperResult == null)
                    recommendedHelperResult = new List<EstoryFriend>();

                // On failure the callback gets an empty list and a default-constructed
                // EventStoryCooldown.
                pCallback(pErCode, recommendedHelperResult, result);
            }
        }


        /// <summary>
        /// Requests ready-state data for one event-story code; nothing in NetManager is changed,
        /// and the converted block 0 is returned.
        /// </summary>
        public static void Send_CMD_EVENTSTORY_READY(int pCode, OnResultEventStoryReady pCallback)
        {


            NetMsgReq NetMsgReq = new NetMsgReq(NetCommand.CMD_EVENTSTORY_READY
                                             ,new JsonKeyValue("event_cd", NetManager.event_id),
                                             new JsonKeyValue("eventstory_code", pCode));

            SendPostAndGetInstantMessage(NetMsgReq, null, OnResult);

            void OnResult(ErrorCode pErCode, List<NetMsgRes.NetMsgResBlock> pCmdList)
            {
                EventStoryReady result = new EventStoryReady();

                if (pErCode == ErrorCode.NET_SUCCESS)
                {
                    result = pCmdList[0].Convert<EventStoryReady>();
                }

                pCallback(pErCode, result);

            }
        }

        /// <summary>
        /// 이벤트 스토리 이동포인트에서 전투 종료 - 패배 : next_* 값은 모두 0 / 승리 : 보상 적용.
        /// </summary>
        public static void Send_CMD_EVENTSTORY_DONE(OnResultEventStoryDone pCallback)
        {


            // Reports the end of an event-story battle; the server reply decides win or loss, and
            // the callback receives the parsed EventStoryDone.
            NetMsgReq NetMsgReq = new NetMsgReq(NetCommand.CMD_EVENTSTORY_DONE
                                             , new JsonKeyValue("event_cd", NetManager.event_id));

            SendPostAndGetInstantMessageAndSave(NetMsgReq, null, OnResult);

            void OnResult(ErrorCode pErrCode, List<NetMsgRes.NetMsgResBlock> pCmdList)
            {
                EventStoryDone result = new EventStoryDone();

                if (pErrCode == ErrorCode.NET_SUCCESS)
                {
                    // Block 0 is the battle result, and blocks 1 and 2 are applied in order after
                    // it.
                    result = pCmdList[0].Convert<EventStoryDone>();
                    ApplyReciveResultByGetCMD(pCmdList[1]);
                    ApplyReciveResultByGetCMD(pCmdList[2]);
                    // Level, exp and max_exp are copied from result.after onto the static user, so
                    // user shows the post-battle values as soon as the callback runs.
                    NetManager.user.lvl = result.after.lvl;
                    NetManager.user.exp = result.after.exp;
                    NetManager.user.max_exp = result.after.max_exp;
                    // Runs last, after the blocks are applied and the user fields are set,
                    // comparing NetManager.monetary.to with the ticket count kept in prevTicket.
                    GameUtil.PopRouletteTicket(NetManager.monetary.to, GameConfiguration.Instance.prevTicket);
                }

                pCallback(pErrCode, result);
            }
        }

        /// <summary>
        /// 이벤트 스토리 전투 상태 변경.
        /// </summary>
        public static void Send_CMD_EVENTSTORY_TURN_ON_OFF(bool on, OnCompleteResult pCallback)
        {
            // on is negated for boss_break_yn: turning battles on sends false, and turning them
            // off sends true.
            NetMsgReq NetMsgReq = new NetMsgReq(NetCommand.CMD_EVENTSTORY_TURN_ON_OFF
                                             , new JsonKeyValue("boss_break_yn", !on));

            SendPostAndGetInstantMessageAndSave(NetMsgReq, null, OnResult);

            void OnResult(ErrorCode pErrCode, List<NetMsgRes.NetMsgResBlock> pCmdList)
            {


                if (pErrCode == ErrorCode.NET_SUCCESS)
                {
                    // Only block 1 is applied; block 0 of the reply is not read.
                    ApplyReciveResultByGetCMD(pCmdList[1]);
                }


                pCallback(pErrCode);
            }
        }

        /// <summary>
        /// 이벤트 스토리 전용 상점 구매 목록 요청
        /// </summary>
        public static void Send_CMD_EVENTSTORY_STORE(OnResultEventStoryStore pCallback)
        {

            // Fetches the event-story store product list for the current event_id; nothing in
            // NetManager is changed.
            NetMsgReq NetMsgReq = new NetMsgReq(NetCommand.CMD_EVENTSTORY_STORE
                                             , new JsonKeyValue("event_cd", NetManager.event_id));

            SendPostAndGetInstantMessage(NetMsgReq, null, OnResult);

            void OnResult(ErrorCode pErCode, List<NetMsgRes.NetMsgResBlock> pCmdList)
            {
                List<EventStoryStoreProduct> result = new List<EventStoryStoreProduct>();

                if (pErCode == ErrorCode.NET_SUCCESS)
                {
                    result = new List<EventStoryStoreProduct>(pCmdList[0].ConvertToInData<EventStoryStoreProduct[]>("prod_list"));
                }
                // The callback never gets null here; a failure yields an empty product list.
                pCallback(pErCode, result == null ? new List<EventStoryStoreProduct>() : result);


            }
        }

        /// <summary>
        /// 이벤트 스토리 전용 상점 제품 구매
        /// </summary>
        public static void Send_CMD_EVENTSTORY_STORE_MERCHAN_PURCHASE(int item_cd, int qty, OnCompleteResult pCallback)
        {

            // Buys qty units of item_cd from the event-story store for the current event_id.
            NetMsgReq NetMsgReq = new NetMsgReq(NetCommand.CMD_EVENTSTORY_STORE_MERCHAN_PURCHASE
                                                                        , new JsonKeyValue("event_cd", NetManager.event_id),
                                                                          new JsonKeyValue("item_cd", item_cd),
                                                                          new JsonKeyValue("qty", qty));

            SendPostAndGetInstantMessageAndSave(NetMsgReq, null, OnResult);

            void OnResult(ErrorCode pErCode, List<NetMsgRes.NetMsgResBlock> pCmdList)
            {


                if (pErCode == ErrorCode.NET_SUCCESS)
                {
                    // Block 1 goes to ApplyReciveStoreCMD rather than ApplyReciveResultByGetCMD,
                    // the routine used by most other handlers here.
                    ApplyReciveStoreCMD(pCmdList[1]);
                }

                pCallback(pErCode);
            }
        }

        // 이벤트 시나리오 시작.
        /// <summary>
        ///  이벤트 스토리 시작.
        /// </summary>
        public static void Send_CMD_EVENTSTORY_STORY_START(OnCompleteResult pCallback)
        {
            // Starts the event story; on success the chapter start is recorded locally before the
            // callback.
            NetMsgReq NetMsgReq = new NetMsgReq(NetCommand.CMD_EVENTSTORY_STORY_START
                                             , new JsonKeyValue("event_cd", NetManager.event_id));

            SendPostAndGetInstantMessageAndSave(NetMsgReq, null, OnResult);

            void OnResult(ErrorCode pErrCode, List<NetMsgRes.NetMsgResBlock> pCmdList)
            {


                if (pErrCode == ErrorCode.NET_SUCCESS)
                {
                    // The start marker is saved for the current scenario_chapter, then
                    // IncreaseStoryEventChapter is called with no argument, whereas the advance
                    // handler passes true.
                    GameConfiguration.Instance.SetSaveStoryLVL_Start(GameConfiguration.Instance.scenario_chapter);
                    GameUtil.IncreaseStoryEventChapter();
                }

                pCallback(pErrCode);
            }
        }

        //------------------대회

        public static void Send_CMD_TOURNAMENT_STATUS(OnCompleteResult pCallback)
        {
            // Loads tournament status and stores it in the static TournamentInfo and
            // TournamentRank fields for other code to read.
            NetMsgReq NetMsgReq = new NetMsgReq(NetCommand.CMD_TOURNAMENT_STATUS);

            SendPostAndGetInstantMessageAndSave(NetMsgReq, null, OnResult);

            void OnResult(ErrorCode pErrorCode, List<NetMsgRes.NetMsgResBlock> pCmdList)
            {
                TournamentInfo TournamentInfo = null;
                TournamentRank TournamentRank = null;
                if (pErrorCode == ErrorCode.NET_SUCCESS)
                {
                    // Block 0 is the tournament info, and block 1 carries both the rank and
                    // server_time.
                    TournamentInfo = pCmdList[0].Convert<TournamentInfo>();
                    TournamentRank = pCmdList[1].Convert<TournamentRank>();
                    NetManager.ServerTime = pCmdList[1].ConvertToInData<DateTime>("server_time");
                }
                // If either object is null, both are replaced with new empty ones, so a valid info
                // is discarded when only the rank is missing.
                if (TournamentInfo == null || TournamentRank == null)
                {
                    TournamentInfo = new NetData.TournamentInfo();
                    TournamentRank = new NetData.TournamentRank();
                }

                // The static fields are overwritten even on failure, with the empty objects built
                // above, so they are not left null by this handler.
                NetManager.TournamentInfo = TournamentInfo;
                NetManager.TournamentRank = TournamentRank;

                pCallback(pErrorCode);
            }
        }

        /// <summary>
        /// Fetches the rank list and updates ServerTime on success; the static TournamentRank field
        /// is left alone.
        /// </summary>
        public static void Send_CMD_TOURNAMENT_RANK_LIST(OnResultTournamentRank pCallback)
        {
            NetMsgReq NetMsgReq = new NetMsgReq(NetCommand.CMD_TOURNAMENT_RANK_LIST);

            SendPostAndGetInstantMessageAndSave(NetMsgReq, null, OnResult);

            void OnResult(ErrorCode pErrCode, List<NetMsgRes.NetMsgResBlock> pCmdList)
            {
                TournamentRank TournamentRank = null;
                if (pErrCode == ErrorCode.NET_SUCCESS)
                {
                    TournamentRank = pCmdList[0].Convert<TournamentRank>();
                    NetManager.ServerTime = pCmdList[0].ConvertToInData<DateTime>("server_time");
                }

                // Unlike the status handler, this passes null to the callback on failure.
                pCallback(pErrCode, TournamentRank);
            }
        }

        /// <summary>
        /// 개인대회 1회 플레이
        /// </summary>
        public static void Send_CMD_TOURNAMENT_JOIN(OnCompleteResult pCallback)
        {
            // Plays one round of the personal tournament and updates the stored win count.
            NetMsgReq NetMsgReq = new NetMsgReq(NetCommand.CMD_TOURNAMENT_JOIN);

            SendPostAndGetInstantMessageAndSave(NetMsgReq, null, OnResult);

            void OnResult(ErrorCode pErCode, List<NetMsgRes.NetMsgResBlock> pCmdList)
            {

                if (pErCode == ErrorCode.NET_SUCCESS)
                {
                    // Raises the costume-refresh flag for other code to act on after a successful
                    // play.
                    IsNeedCostumeRefresh = true;
                    var wins = 0;
                    // In GM tournament mode win is not read and stays 0, so utourn.win is left
                    // unchanged.
                    if (!DynamicEnvironment.IsGmTournament)
                        wins = pCmdList[0].ConvertToInData<int>("win");
                    // Only a positive count is written: a server win of 3 sets utourn.win to 3,
                    // while 0 leaves the old value.
                    if (wins > 0)
                        NetManager.user.utourn.win = wins;
                }


                pCallback(pErCode);
            }
        }

        /// <summary>
        /// Enters a tournament and returns the order number together with info and rank; the static
        /// tournament fields are not set.
        /// </summary>
        public static void Send_CMD_TOURNAMENT_ENTER(OnResultJoinTournament pCallback)
        {
            NetMsgReq NetMsgReq = new NetMsgReq(NetCommand.CMD_TOURNAMENT_ENTER);

            SendPostAndGetInstantMessageAndSave(NetMsgReq, null, OnResult);

            void OnResult(ErrorCode pErCode, List<NetMsgRes.NetMsgResBlock> pCmdList)
            {
                int resultNum = 0;
                TournamentInfo TournamentInfo = null;
                TournamentRank TournamentRank = null;
                if (pErCode == ErrorCode.NET_SUCCESS)
                {
                    // Block 0 carries order_num, block 1 the info, and block 2 the rank plus
                    // server_time.
                    resultNum = pCmdList[0].ConvertToInData<int>("order_num");
                    TournamentInfo = pCmdList[1].Convert<TournamentInfo>();
                    TournamentRank = pCmdList[2].Convert<TournamentRank>();
                    NetManager.ServerTime = pCmdList[2].ConvertToInData<DateTime>("server_time");
                }

                // Either object being null replaces both with empty ones, so the callback never
                // gets null info or rank.
                if (TournamentInfo == null || TournamentRank == null)
                {
                    TournamentInfo = new NetData.TournamentInfo();
                    TournamentRank = new NetData.TournamentRank();
                }

                pCallback(pErCode, resultNum, TournamentInfo, TournamentRank);
            }
        }

        /// <summary>
        /// 요청 성공 시 갱신 결과를 적용하고 완료를 알립니다.
        /// </summary>
        private static void ApplyResultAndComplete(ErrorCode pErCode, List<NetMsgRes.NetMsgResBlock> pCmdList, OnCompleteResult pCallback)
        {
            if (pErCode == ErrorCode.NET_SUCCESS)
            {
                ApplyReciveResultByGetCMD(pCmdList[1]);
            }

            pCallback(pErCode);
        }




        /// <summary>
        /// Reads couple-mission status from block 0; the callback gets a default-constructed status
        /// on failure.
        /// </summary>
        public static void Send_CMD_COUPLEMISSION_STATUS(OnResultCoupleMissionStatus pCallback)
        {
            NetMsgReq NetMsgCheckReq = new NetMsgReq(NetCommand.CMD_COUPLEMISSION_STATUS);

            SendPostAndGetInstantMessage(NetMsgCheckReq, null, OnResult);

            void OnResult(ErrorCode pErCode, List<NetMsgRes.NetMsgResBlock> pCmdList)
            {

                NetData.CoupleMissionStatus rewardStatus = new NetData.CoupleMissionStatus();

                if (pErCode == ErrorCode.NET_SUCCESS)
                {
                    rewardStatus = pCmdList[0].Convert<NetData.CoupleMissionStatus>();
                }



                pCallback(pErCode, rewardStatus);
            }
        }

        public static void Send_CMD_COUPLEMISSION_REWARD(OnResultCoupleMissionReward pCallback)
        {
            NetMsgReq NetMsgCheckReq = new NetMsgReq(NetCommand.CMD_COUPLEMISSION_REWARD);
            // result and rewardStatus live in the outer method and are captured by OnResult, so
            // each call gets its own pair.
            List<NetData.ObtainObj> result = new List<ObtainObj>();
            NetData.CoupleMissionStatus rewardStatus = null;

            SendPostAndGetInstantMessageAndSave(NetMsgCheckReq, null, OnResult);

            void OnResult(ErrorCode pErCode, List<NetMsgRes.NetMsgResBlock> pCmdList)
            {


                if (pErCode == ErrorCode.NET_SUCCESS)
                {
                    // The obtain list is applied through CustomApplyObtain before block 1 is
                    // applied and block 2 is read as the new status.
                    result = new List<NetData.ObtainObj>(pCmdList[0].ConvertToInData<NetData.ObtainObj[]>("obtain_list"));
                    NetManager.CustomApplyObtain(result);
                    ApplyReciveResultByGetCMD(pCmdList[1]);
                    rewardStatus = pCmdList[2].Convert<NetData.CoupleMissionStatus>();
                }
                else
                {
                    // For the nine couple-mission error codes, block 2 is still read when its own
                    // err_cd is 0, so the caller can refresh status after a refused reward; any
                    // other error leaves rewardStatus null.
                    switch (pErCode)
                    {
                        case ErrorCode.ERROR_COUPLE_MISSION_01:
                        case ErrorCode.ERROR_COUPLE_MISSION_02:
                        case ErrorCode.ERROR_COUPLE_MISSION_03:
                        case ErrorCode.ERROR_COUPLE_MISSION_04:
                        case ErrorCode.ERROR_COUPLE_MISSION_05:
                        case ErrorCode.ERROR_COUPLE_MISSION_06:
                        case ErrorCode.ERROR_COUPLE_MISSION_07:
                        case ErrorCode.ERROR_COUPLE_MISSION_08:
                        case ErrorCode.ERROR_COUPLE_MISSION_09:
                            if (pCmdList[2].err_cd == 0)
                                rewardStatus = pCmdList[2].Convert<NetData.CoupleMissionStatus>();
                            break;
                    }
                }
                // Keeps the reward list non-null for the callback.
                if (result == null)
                    result = new List<ObtainObj>();

                pCallback(pErCode, result, rewardStatus);
            }
        }

        // 한방+ 보상을 받아본 횟수가 가장 적은 날짜의 완주보상 받기.
        /// <summary>
        /// 부부통장 보상을 받기
        /// </summary>
        public static void Send_CMD_COUPLEMISSION_MIN_REWARD(OnResultCoupleMissionReward pCallback)
        {
            // Same flow as Send_CMD_COUPLEMISSION_REWARD, including the error-code fallback, but
            // posts CMD_COUPLEMISSION_MIN_REWARD.
            NetMsgReq NetMsgCheckReq = new NetMsgReq(NetCommand.CMD_COUPLEMISSION_MIN_REWARD);
            List<NetData.ObtainObj> result = new List<ObtainObj>();
            NetData.CoupleMissionStatus rewardStatus = null;

            SendPostAndGetInstantMessageAndSave(NetMsgCheckReq, null, OnResult);

            void OnResult(ErrorCode pErCode, List<NetMsgRes.NetMsgResBlock> pCmdList)
            {


                if (pErCode == ErrorCode.NET_SUCCESS)
                {
                    // Obtained items are applied first, then block 1, and block 2 becomes the
                    // refreshed status.
                    result = new List<NetData.ObtainObj>(pCmdList[0].ConvertToInData<NetData.ObtainObj[]>("obtain_list"));
                    NetManager.CustomApplyObtain(result);
                    ApplyReciveResultByGetCMD(pCmdList[1]);
                    rewardStatus = pCmdList[2].Convert<NetData.CoupleMissionStatus>();
                }
                else
                {
                    switch (pErCode)
                    {
                        case ErrorCode.ERROR_COUPLE_MISSION_01:
                        case ErrorCode.ERROR_COUPLE_MISSION_02:
                        case ErrorCode.ERROR_COUPLE_MISSION_03:
                        case ErrorCode.ERROR_COUPLE_MISSION_04:
                        case ErrorCode.ERROR_COUPLE_MISSION_05:
                        case ErrorCode.ERROR_COUPLE_MISSION_06:
                        case ErrorCode.ERROR_COUPLE_MISSION_07:
                        case ErrorCode.ERROR_COUPLE_MISSION_08:
                        case ErrorCode.ERROR_COUPLE_MISSION_09:
                            // Status from block 2 is used only when that block itself reports
                            // err_cd 0.
                            if (pCmdList[2].err_cd == 0)
                                rewardStatus = pCmdList[2].Convert<NetData.CoupleMissionStatus>();
                            break;
                    }
                }
                if (result == null)
                    result = new List<ObtainObj>();

                pCallback(pErCode, result, rewardStatus);
            }
        }

        //------부부 통장

        public static void Send_CMD_COUPLE_STORE_ITEM_LIST(OnResultCoupleStorageList photoResultCallback)
        {
            // Lists couple-storage items from block 0's item_list; nothing is saved or applied
            // locally.
            NetMsgReq NetMsgPhotoListReq = new NetMsgReq(NetCommand.CMD_COUPLE_STORE_ITEM_LIST);

            SendPostAndGetInstantMessage(NetMsgPhotoListReq, null, OnResult);

            void OnResult(ErrorCode pErCode, List<NetMsgRes.NetMsgResBlock> pCmdList)
            {


                List<CoupleStorageData> result = new List<CoupleStorageData>();
                if (pErCode == ErrorCode.NET_SUCCESS)
                {
                    result = new List<CoupleStorageData>(pCmdList[0].ConvertToInData<CoupleStorageData[]>("item_list"));
                }
                photoResultCallback(pErCode, result);
            }
        }

        /// <summary>
        /// Sells one couple-storage item, sending pCharId as dear_id, and returns the nested
        /// sell_result object.
        /// </summary>
        public static void Send_CMD_COUPLE_STORE_SELL_ITEM(long pCharId, OnResultSellCoupleItemInfo pCallback)
        {
            NetMsgReq NetMsgReq = new NetMsgReq(NetCommand.CMD_COUPLE_STORE_SELL_ITEM
                                                , new JsonKeyValue("dear_id", pCharId));
            SendPostAndGetInstantMessage(NetMsgReq, null, OnResult);

            void OnResult(ErrorCode pErCode, List<NetMsgRes.NetMsgResBlock> pCmdList)
            {


                SellCoupleItemInfo result = new SellCoupleItemInfo();
                if (pErCode == ErrorCode.NET_SUCCESS)
                {
                    result = pCmdList[0].ConvertToInData<SellCoupleItemInfo>("sell_result");
                }

                pCallback(pErCode, result);
            }
        }

        /// <summary>
        /// Upgrades one couple-storage item by dear_id and returns the nested upgrade_result
        /// object.
        /// </summary>
        public static void Send_CMD_COUPLE_STORE_UPGRADE_ITEM(long pCharId, OnResultUpgradeCoupleItemInfo pCallback)
        {
            NetMsgReq NetMsgReq = new NetMsgReq(NetCommand.CMD_COUPLE_STORE_UPGRADE_ITEM
                                                , new JsonKeyValue("dear_id", pCharId));
            SendPostAndGetInstantMessage(NetMsgReq, null, OnResult);

            void OnResult(ErrorCode pErCode, List<NetMsgRes.NetMsgResBlock> pCmdList)
            {


                UpgradeCoupleItemInfo result = new UpgradeCoupleItemInfo();
                if (pErCode == ErrorCode.NET_SUCCESS)
                {
                    result = pCmdList[0].ConvertToInData<UpgradeCoupleItemInfo>("upgrade_result");
                }

                pCallback(pErCode, result);
            }
        }

        /// <summary>
        /// Upgrades every couple-storage item at once; no per-item result is returned, and only
        /// block 1 is applied.
        /// </summary>
        public static void Send_CMD_COUPLE_STORE_UPGRADE_ITEM_All(OnCompleteResult pCallback)
        {
            NetMsgReq NetMsgReq = new NetMsgReq(NetCommand.CMD_COUPLE_STORE_UPGRADE_ALL);
            SendPostAndGetInstantMessageAndSave(NetMsgReq, null, OnResult);

            void OnResult(ErrorCode pErrCode, List<NetMsgRes.NetMsgResBlock> pCmdList)
            {
                if (pErrCode == ErrorCode.NET_SUCCESS)
                    ApplyReciveResultByGetCMD(pCmdList[1]);

                pCallback(pErrCode);
            }
        }

        /// <summary>
        /// Asks whether a couple break notice applies; result stays false on failure, so callers
        /// must use the error code to tell a failure from a real false.
        /// </summary>
        public static void Send_CMD_COUPLE_BREAK_NOTICE(OnResultCoupleBreakNotice pCallback)
        {
            NetMsgReq NetMsgReq = new NetMsgReq(NetCommand.CMD_COUPLE_BREAK_NOTICE);
            bool result = false;
            SendPostAndGetInstantMessage(NetMsgReq, null, OnResult);

            void OnResult(ErrorCode pErrCode, List<NetMsgRes.NetMsgResBlock> pCmdList)
            {


                if (pErrCode == ErrorCode.NET_SUCCESS)
                {
                    result = pCmdList[0].ConvertToInData<bool>("break_yn");
                }

                pCallback(pErrCode, result);
            }
        }

        /// <summary>
        /// Loads the couple bankbook log and rebuilds the shared coupleMonetary from the same
        /// block.
        /// </summary>
        public static void Send_CMD_COUPLE_BANKBOOK_LOG(OnResultGetCoupleBankBookHistory pCallback)
        {
            NetMsgReq NetMsgReq = new NetMsgReq(NetCommand.CMD_COUPLE_BANKBOOK_LOG);

            SendPostAndGetInstantMessageAndSave(NetMsgReq, null, OnResult);

            void OnResult(ErrorCode pErrCode, List<NetMsgRes.NetMsgResBlock> pCmdList)
            {
                CoupleBankBookData result = null;

                if (pErrCode == ErrorCode.NET_SUCCESS)
                {
                    result = pCmdList[0].Convert<CoupleBankBookData>();
                    // coupleMonetary is replaced only when the log converts to non-null; otherwise
                    // the previous value stays.
                    if (result != null)
                        coupleMonetary = new CoupleMonetary(pCmdList[0].ConvertToInData<CoupleMonetary.Monetary[]>("monetary"));
                }

                pCallback(pErrCode, result);
            }
        }

        //---------------

        /// <summary>
        /// 유저의 특별 개인대회 전체 리스트를 가져옵니다.
        /// </summary>
        public static void Send_CMD_UTOURN_LIST(OnResultUserTournamentList pCallback)
        {
            // Lists the user's special tournaments and updates ServerTime from block 0; the
            // callback gets null on failure.
            NetMsgReq NetMsgReq = new NetMsgReq(NetCommand.CMD_UTOURN_LIST);

            SendPostAndGetInstantMessage(NetMsgReq, null, OnResult);

            void OnResult(ErrorCode pErrCode, List<NetMsgRes.NetMsgResBlock> pCmdList)
            {
                UserTournamentInfo result = null;
                if (pErrCode == ErrorCode.NET_SUCCESS)
                {
                    result = pCmdList[0].Convert<UserTournamentInfo>();
                    NetManager.ServerTime = pCmdList[0].ConvertToInData<DateTime>("server_time");
                }

                pCallback(pErrCode, result);
            }
        }

        /// <summary>
        /// 특별 개인대회를 생성합니다.
        /// </summary>
        public static void Send_CMD_UTOURN_CREATE(OnResultCreateUserTournament pCallback)
        {
            // Creates a special tournament and returns its utourn_id, or 0 on failure.
            NetMsgReq NetMsgReq = new NetMsgReq(NetCommand.CMD_UTOURN_CREATE);

            SendPostAndGetInstantMessageAndSave(NetMsgReq, null, OnResult);

            void OnResult(ErrorCode pErCode, List<NetMsgRes.NetMsgResBlock> pCmdList)
            {
                int resultNum = 0;
                if (pErCode == ErrorCode.NET_SUCCESS)
                {
                    // Success also applies block 1 and raises the costume-refresh flag.
                    IsNeedCostumeRefresh = true;
                    resultNum = pCmdList[0].ConvertToInData<int>("utourn_id");
                    ApplyReciveResultByGetCMD(pCmdList[1]);
                }
                // Block 0's messages are passed whenever the reply has at least one block, even on
                // failure, so server messages reach the caller; an empty reply passes null.
                pCallback(pErCode, pCmdList.Count >= 1 ? pCmdList[0].messages : null, resultNum);
            }
        }

        /// <summary>
        /// 대회 입장 결과에서 대회 정보와 순위를 읽어 전달합니다.
        /// </summary>
        private static void ApplyTournamentEnterResult(ErrorCode pErrCode, List<NetMsgRes.NetMsgResBlock> pCmdList, OnResultTournamentEnter pCallback)
        {
            TournamentInfo TournamentInfo = null;
            TournamentRank TournamentRank = null;
            if (pErrCode == ErrorCode.NET_SUCCESS)
            {
                TournamentInfo = pCmdList[1].Convert<TournamentInfo>();
                TournamentRank = pCmdList[2].Convert<TournamentRank>();
                NetManager.ServerTime = pCmdList[2].ConvertToInData<DateTime>("server_time");
            }

            // Both objects are replaced together, so the callback never receives null.
            if (TournamentInfo == null || TournamentRank == null)
            {
                TournamentInfo = new NetData.TournamentInfo();
                TournamentRank = new NetData.TournamentRank();
            }

            pCallback(pErrCode, TournamentInfo, TournamentRank);
        }

        //------------------------

        /// <summary>
        /// 추천친구 목록을 가져옵니다.
        /// </summary>
        public static void Send_RecommendList(OnResultPlayerList pCallback)
        {
            // Posts CMD_UI_REFRESH but reads only recommend_list from block 0, and uses the
            // non-saving send, unlike Send_CMD_UI_REFRESH below.
            NetMsgReq NetMsgCheckReq = new NetMsgReq(NetCommand.CMD_UI_REFRESH);

            SendPostAndGetInstantMessage(NetMsgCheckReq, null, OnResult);

            void OnResult(ErrorCode pErCode, List<NetMsgRes.NetMsgResBlock> pCmdList)
            {
                List<NetData.Friend> result = null;
                if (pErCode == NetManager.ErrorCode.NET_SUCCESS)
                {
                    result = new List<Friend>(pCmdList[0].ConvertToInData<NetData.Friend[]>("recommend_list"));
                }

                // A failed request yields an empty friend list rather than null.
                pCallback(pErCode, result == null ? new List<Friend>() : result);
            }
        }



        //-------------

        public static void Send_CMD_DEVICE_TRANSFER(OnCompleteResult pCallback)
        {
            // Asks the server to move the account, identified by the current user_seq, to a new
            // device.
            NetMsgReq NetMsgCheckReq = new NetMsgReq(NetCommand.CMD_DEVICE_TRANSFER
                , new JsonKeyValue("user_seq", user.user_seq));

            SendPostAndGetInstantMessageAndSave(NetMsgCheckReq, null, OnResult);

            void OnResult(ErrorCode pErCode, List<NetMsgRes.NetMsgResBlock> pCmdList)
            {
                // Defaults are -1 and string.Empty; SetChangeMyServerInfos below is called on
                // failure too, with these values.
                long uSeq = -1;
                string t = string.Empty;
                string k = string.Empty;
                if (pErCode == NetManager.ErrorCode.NET_SUCCESS)
                {
                    // user_seq is read as int and widened into the long uSeq.
                    uSeq = pCmdList[0].ConvertToInData<int>("user_seq");
                    t = pCmdList[0].ConvertToInData<string>("token");
                    k = pCmdList[0].ConvertToInData<string>("ka");
                }

                // Runs before the callback on every outcome.
                SetChangeMyServerInfos(uSeq, t, k);
                pCallback(pErCode);
            }
        }

        /// <summary>
        /// 갱신을 위한 최소한의 설명만필요
        /// </summary>
        public static void Send_CMD_UI_REFRESH(OnCompleteResult pCallback)
        {
            // Refreshes UI state by applying every block of the reply.
            NetMsgReq NetMsgCheckReq = new NetMsgReq(NetCommand.CMD_UI_REFRESH);

            SendPostAndGetInstantMessageAndSave(NetMsgCheckReq, null, OnResult);

            void OnResult(ErrorCode rErrorCode, List<NetMsgRes.NetMsgResBlock> rCmdList)
            {

                if (rErrorCode == ErrorCode.NET_SUCCESS)
                {
                    // Every block is applied in reply order, unlike the other handlers, which pick
                    // fixed indices.
                    for (int i = 0; i < rCmdList.Count; i++)
                    {
                        ApplyReciveResultByGetCMD(rCmdList[i]);
                    }

                }

                pCallback(rErrorCode);
            }
        }

        //------------------
    }
}
