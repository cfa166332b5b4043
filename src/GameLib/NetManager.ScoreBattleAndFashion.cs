using System;
using System.Collections.Generic;
using UnityEngine;

namespace GameLib
{
    using Msg = NetMsg.Request.Msg;

    public partial class NetManager : SingletonWithMono<NetManager>
    {
        #region score battle api methods
        /// <summary>
        /// 점수 대결 결과 전송
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static void ScoreBattleFinish(long pPlaySeq, string pMusicID, int pScore, bool pCrazyTimeOn, OnResultScoreBattleDone pCallback)
        {
            // Each helper builds one message holding several commands. The server answers with a
            // list in the same order, and callbacks here read only li[0], so the command whose
            // result the caller needs must be added first.
            Msg msg = GetMsgHolder();

            // The crazy-time flag goes to the server as the string "y" or "n", not as a bool.
            msg.cmd_list.Add(new NetMsg.Request.ReqStructScoreBattle.ReqScoreBattleDone
                (pPlaySeq, pMusicID, pScore, pCrazyTimeOn ? "y" : "n"));

            // Energy and the monetary query ride in the same round trip after the battle result.
            // Their results sit at li[1] and li[2] and are not passed to pCallback.
            msg.cmd_list.Add(new NetMsg.Request.NoParam.Command(CMD.get_user_energy.ToString()));
            msg.cmd_list.Add(new NetMsg.Request.ReqStructUser.Monetary(true, true, true, true, true));
#if FOREIGN_REQUEST_LAYER // these lines call a request layer found nowhere in src/; the #else lines go through NetManager.RequestHelpers.cs
            BeginNCustomApply(msg, (li) =>
            {
                // li[0] is the score battle result, because it was queued first.
                pCallback?.Invoke(new ApiResults(li[0]));
            });
#else
            BeginNCustomApply(msg, (ErrorCode pErCode, List<NetMsg.NetMsgRes.NetMsgResBlock> li) =>
            {
                pCallback?.Invoke(pErCode, pErCode == ErrorCode.CLEAR ? li[0].Convert<NetData.ScoreBattleDone>() : null);
            });
#endif
        }

        /// <summary>
        /// 점수대결 충전 기회 요청. 상점 화면으로 대체
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static void ReqInqueryScoreBattleChargeCnt(OnResultScoreBattleChargeInfo pCallback)
        {
            Msg msg = GetMsgHolder();
            msg.cmd_list.Add(new NetMsg.Request.NoParam.Command(CMD.get_score_charge.ToString()));
#if FOREIGN_REQUEST_LAYER // these lines call a request layer found nowhere in src/; the #else lines go through NetManager.RequestHelpers.cs
            BeginNCustomApply(msg, (li) =>
            {
                pCallback?.Invoke(new ApiResults(li[0]));
            });
#else
            BeginNCustomApply(msg, (ErrorCode pErCode, List<NetMsg.NetMsgRes.NetMsgResBlock> li) =>
            {
                pCallback?.Invoke(pErCode, pErCode == ErrorCode.CLEAR ? li[0].Convert<NetData.ScoreBattleChargeStatus>() : null);
            });
#endif
        }

        /// <summary>
        /// 점수대결 보상 충전요청
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static void ReqScoreBattleCharge(int pChargeCnt, OnCompleteResult pCallback)
        {
            Msg msg = GetMsgHolder();
            msg.cmd_list.Add(new NetMsg.Request.ReqStructScoreBattle.ReqScoreBattleCharge(pChargeCnt));
            // The monetary query follows the charge so its result never shifts li[0] away from the
            // charge result.
            msg.cmd_list.Add(new NetMsg.Request.ReqStructUser.Monetary(true, true, true, true, true));
#if FOREIGN_REQUEST_LAYER // these lines call a request layer found nowhere in src/; the #else lines go through NetManager.RequestHelpers.cs
            BeginNCustomApply(msg, (li) =>
            {
                // Unlike most helpers here, the callback is not null-checked, so a null pCallback
                // throws when the response arrives.
                pCallback(new ApiResults(li[0]));
            });
#else
            BeginNResultApply(msg, pCallback);
#endif
        }

        /// <summary>
        /// 점수 대전 체크
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static void ReqInqueryScoreBattleAble(OnResultScoreBattleAble pCallback)
        {
            Msg msg = GetMsgHolder();
            msg.cmd_list.Add(new NetMsg.Request.NoParam.Command(CMD.get_score_valid_check.ToString()));
#if FOREIGN_REQUEST_LAYER // these lines call a request layer found nowhere in src/; the #else lines go through NetManager.RequestHelpers.cs
            BeginNCustomApply(msg, (li) =>
            {
                pCallback?.Invoke(new ApiResults(li[0]));
            });
#else
            BeginNCustomApply(msg, (ErrorCode pErCode, List<NetMsg.NetMsgRes.NetMsgResBlock> li) =>
            {
                pCallback?.Invoke(pErCode, pErCode == ErrorCode.CLEAR ? li[0].Convert<NetData.ScoreBattleAble>() : null);
            });
#endif
        }

        /// <summary>
        /// 마지막 수령한 보상 상태
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static void ReqScoreBattleRewardStatus(string pMode, OnResultScoreBattleRewardStatus pCallback)
        {
            Msg msg = GetMsgHolder();
            msg.cmd_list.Add(new NetMsg.Request.ReqStructScoreBattle.ReqScoreBattleRewardInfo(pMode));
#if FOREIGN_REQUEST_LAYER // these lines call a request layer found nowhere in src/; the #else lines go through NetManager.RequestHelpers.cs
            BeginNCustomApply(msg, (li) =>
            {
                pCallback?.Invoke(new ApiResults(li[0]));
            });
#else
            BeginNCustomApply(msg, (ErrorCode pErCode, List<NetMsg.NetMsgRes.NetMsgResBlock> li) =>
            {
                pCallback?.Invoke(pErCode, pErCode == ErrorCode.CLEAR ? li[0].Convert<NetData.ScoreBattleRewardStatus>() : null);
            });
#endif
        }

        /// <summary>
        /// 점수대결 보상 수령
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static void ReqScoreBattleGetReward(string pMode, int pRewardNo, List<NetData.SelectSbox> pSboxList, OnResultScoreBattleReward pCallback)
        {
            Msg msg = GetMsgHolder();
            // The reward command must stay first: the callback reads only li[0].
            msg.cmd_list.Add(new NetMsg.Request.ReqStructScoreBattle.ReqScoreBattleReward(pMode, pRewardNo, pSboxList));
            // The coupon list is queued after the reward so it sits at li[1], and the callback
            // ignores it.
            msg.cmd_list.Add(new NetMsg.Request.NoParam.Command(CMD.get_user_coupons));
#if FOREIGN_REQUEST_LAYER // these lines call a request layer found nowhere in src/; the #else lines go through NetManager.RequestHelpers.cs
            BeginNCustomApply(msg, (li) =>
            {
                pCallback?.Invoke(new ApiResults(li[0]));
            });
#else
            BeginNCustomApply(msg, (ErrorCode pErCode, List<NetMsg.NetMsgRes.NetMsgResBlock> li) =>
            {
                // No money refresh rides in this batch, so the grants are applied here.
                List<NetData.ObtainObj> tObtains = pErCode == ErrorCode.CLEAR ? li[0].ConvertToInData<List<NetData.ObtainObj>>("obtain_list") : null;
                CustomApplyObtain(tObtains);
                pCallback?.Invoke(pErCode, tObtains);
            });
#endif
        }

        #endregion Score battle methods

        #region plan s methods
        /// <summary>
        /// 투표 요청
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static void LocalizePLANS_VOTE(int pChoice, OnResultObtain pCallback)
        {
            Msg msg = GetMsgHolder();
            // The vote is the only command, so the conversion below sees just its result.
            msg.cmd_list.Add(new NetMsg.Request.ReqLocalizePlanS.VOTE(pChoice));
#if FOREIGN_REQUEST_LAYER // these lines call a request layer found nowhere in src/; the #else lines go through NetManager.RequestHelpers.cs
            BeginNCustomApply(msg, (li) =>
            {
                // The whole response list is handed to the converter, not only li[0], unlike the
                // other helpers.
                var newIl = ConvertPlansVoteInquery(li);
                // No null check: a null pCallback throws inside the response handler.
                pCallback(newIl);
            });
#else
            BeginNCustomApply(msg, (ErrorCode pErCode, List<NetMsg.NetMsgRes.NetMsgResBlock> li) =>
            {
                List<NetData.ObtainObj> tObtains = pErCode == ErrorCode.CLEAR ? li[0].ConvertToInData<List<NetData.ObtainObj>>("obtain_list") : null;
                CustomApplyObtain(tObtains);
                pCallback(pErCode, tObtains);
            });
#endif
        }

        /// <summary>
        /// 투표 정보 요청
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static void LocalizePLANS_InQuery(OnResultPlansVoteInquery pCallback)
        {
            Msg msg = GetMsgHolder();
            msg.cmd_list.Add(new NetMsg.Request.NoParam.Command(CMD.get_plans.ToString()));
#if FOREIGN_REQUEST_LAYER // these lines call a request layer found nowhere in src/; the #else lines go through NetManager.RequestHelpers.cs
            BeginNCustomApply(msg, (li) =>
            {
                var newIl = ConvertPlansVoteInquery(li);
                // No null check: a null pCallback throws inside the response handler.
                pCallback(newIl);
            });
#else
            BeginNCustomApply(msg, (ErrorCode pErCode, List<NetMsg.NetMsgRes.NetMsgResBlock> li) =>
            {
                pCallback(pErCode, pErCode == ErrorCode.CLEAR ? li[0].Convert<NetData.PlansVoteInquery>() : null);
            });
#endif
        }

        /// <summary>
        /// 내 권한 확인
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static void LocalizePlanS_QetPermission(OnResultPlansPermission pCallback)
        {
            Msg msg = GetMsgHolder();
            msg.cmd_list.Add(new NetMsg.Request.NoParam.Command(CMD.set_plans_t1.ToString()));
#if FOREIGN_REQUEST_LAYER // these lines call a request layer found nowhere in src/; the #else lines go through NetManager.RequestHelpers.cs
            BeginNCustomApply(msg, (li) =>
            {
                pCallback?.Invoke(new ApiResults(li[0]));
            });
#else
            BeginNCustomApply(msg, (ErrorCode pErCode, List<NetMsg.NetMsgRes.NetMsgResBlock> li) =>
            {
                pCallback?.Invoke(pErCode, pErCode == ErrorCode.CLEAR ? li[0].Convert<NetData.PlansPermission>() : null);
            });
#endif
        }
        #endregion



        #region fasion event methods

        /// <summary>
        /// 최초 진입 시
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static void FashionEnterRequest(string pFlag, int pPage, bool pIsEntered, OnResultFashionEnter pCallback)
        {
            Msg msg = GetMsgHolder();

            // Fashion info is queued first so li[0] is always the info result. The ranker page,
            // badges and the optional joined check follow, and their results are not passed to
            // pCallback.
            msg.cmd_list.Add(new NetMsg.Request.NoParam.Command(CMD.get_fashion_info.ToString()));
            msg.cmd_list.Add(new NetMsg.Request.ReqStructFashion.InqueryFashionRanker(pPage, pFlag));
            msg.cmd_list.Add(new NetMsg.Request.NoParam.Command(CMD.get_badges.ToString()));
            // The joined-entry query is added only for a user who has already entered, so the list
            // has three or four results depending on pIsEntered.
            if (pIsEntered)
            {
                // The check always uses the current user's seq, not a caller-supplied one.
                msg.cmd_list.Add(new NetMsg.Request.ReqStructFashion.InqueryJoinedFashion(user.user_seq));
            }

#if FOREIGN_REQUEST_LAYER // these lines call a request layer found nowhere in src/; the #else lines go through NetManager.RequestHelpers.cs
            BeginNCustomApply(msg, (li) =>
            {
                pCallback?.Invoke(new ApiResults(li[0]));
            });
#else
            BeginNCustomApply(msg, (ErrorCode pErCode, List<NetMsg.NetMsgRes.NetMsgResBlock> li) =>
            {
                // Blocks: 0 info, 1 ranker page, 2 badges (stored already), 3 the joined entry ("user") when entered.
                bool tOK = pErCode == ErrorCode.CLEAR;
                pCallback?.Invoke(pErCode, tOK ? li[0].Convert<NetData.FashionInfo>() : null, tOK ? li[1].Convert<NetData.FashionRanker>() : null, tOK && pIsEntered ? li[3].ConvertToInData<List<NetData.User>>("user") : null);
            });
#endif
        }

        #region Ranker methods

        /// <summary>
        /// 그랜드 텃치 랭킹 요청
        /// </summary>
        /// <param name="pFlag"> 그랜드 터치는 : hot </param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static void ReqInqueryFashionRanker(string pFlag, int pPage, OnResultFashionRanker pCallback)
        {
            Msg msg = GetMsgHolder();

            // pFlag selects the ranking kind. The param doc gives "hot" for Grand Touch.
            msg.cmd_list.Add(new NetMsg.Request.ReqStructFashion.InqueryFashionRanker(pPage, pFlag));
#if FOREIGN_REQUEST_LAYER // these lines call a request layer found nowhere in src/; the #else lines go through NetManager.RequestHelpers.cs
            BeginNCustomApply(msg, (li) =>
            {
                pCallback?.Invoke(new ApiResults(li[0]));
            });
#else
            BeginNCustomApply(msg, (ErrorCode pErCode, List<NetMsg.NetMsgRes.NetMsgResBlock> li) =>
            {
                pCallback?.Invoke(pErCode, pErCode == ErrorCode.CLEAR ? li[0].Convert<NetData.FashionRanker>() : null);
            });
#endif
        }

        #endregion

        #region join befashion methods
        /// <summary>
        /// 패선 이벤트 참여와 기본 다음 스탭 개시 (투표||결과)
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static void ReqJoinFashionistas(string[] pCostumes, OnCompleteResult pCallback)
        {
            Msg msg = GetMsgHolder();
            msg.cmd_list.Add(new NetMsg.Request.ReqStructFashion.ReqFashionEnter(pCostumes));
            // The monetary query goes after the entry so li[0] stays the entry result.
            msg.cmd_list.Add(new NetMsg.Request.ReqStructUser.Monetary(true, true, true, true, true));


#if FOREIGN_REQUEST_LAYER // these lines call a request layer found nowhere in src/; the #else lines go through NetManager.RequestHelpers.cs
            BeginNCustomApply(msg, (li) =>
            {
                // No null check: a null pCallback throws inside the response handler.
                pCallback(new ApiResults(li[0]));
            });
#else
            BeginNResultApply(msg, pCallback);
#endif
        }

        #endregion join befashion methods

        #region vote befashion methods
        /// <summary>
        /// 현재 투표직전에 코디정보 요청
        /// </summary>
        /// <param name="pIsAll"> 코디 2건 다 필요한지에 대한 체크 값 </param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static void ReqInqueryFashionVoteInfo(bool pIsAll, OnResultFashionVoteInfo pCallback)
        {
            Msg msg = GetMsgHolder();

            // When pIsAll is true, set_fashion_match is queued ahead of get_fashion_vote, so li[0]
            // becomes the match result. When it is false, li[0] is the vote info. Callers must
            // read the result according to the flag they passed.
            if (pIsAll) msg.cmd_list.Add(new NetMsg.Request.NoParam.Command(CMD.set_fashion_match.ToString()));
            msg.cmd_list.Add(new NetMsg.Request.NoParam.Command(CMD.get_fashion_vote.ToString()));

#if FOREIGN_REQUEST_LAYER // these lines call a request layer found nowhere in src/; the #else lines go through NetManager.RequestHelpers.cs
            BeginNCustomApply(msg, (li) =>
            {
                pCallback?.Invoke(new ApiResults(li[0]));
            });
#else
            BeginNCustomApply(msg, (ErrorCode pErCode, List<NetMsg.NetMsgRes.NetMsgResBlock> li) =>
            {
                // With pIsAll the match block (the two users) comes first and the vote info last.
                bool tOK = pErCode == ErrorCode.CLEAR;
                pCallback?.Invoke(pErCode, tOK ? li[li.Count - 1].Convert<NetData.FashionVoteInfo>() : null, tOK && pIsAll ? li[0].ConvertToInData<List<NetData.User>>("first_user") : null, tOK && pIsAll ? li[0].ConvertToInData<List<NetData.User>>("second_user") : null);
            });
#endif
        }
        #endregion vote befashion methods

        #region request focus data
        /// <summary>
        /// 주간 주제와 기간 요청
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static void ReqInqueryFashionTopic(OnResultFashionTopic pCallback)
        {
            Msg msg = GetMsgHolder();
            msg.cmd_list.Add(new NetMsg.Request.NoParam.Command(CMD.get_fashion_id.ToString()));
#if FOREIGN_REQUEST_LAYER // these lines call a request layer found nowhere in src/; the #else lines go through NetManager.RequestHelpers.cs
            BeginNCustomApply(msg, (li) =>
            {
                pCallback?.Invoke(new ApiResults(li[0]));
            });
#else
            BeginNCustomApply(msg, (ErrorCode pErCode, List<NetMsg.NetMsgRes.NetMsgResBlock> li) =>
            {
                pCallback?.Invoke(pErCode, pErCode == ErrorCode.CLEAR ? li[0].Convert<NetData.FashionTopic>() : null);
            });
#endif
        }
        #endregion request focus data

        #region vote method 
        /// <summary>
        /// 패션 유저 투표
        /// </summary>
        /// <param name="pWinSeq"> 승리 유저 일련번호 </param>
        /// <param name="pLoseSeq"> 주어진 상황 이외의 사용자 혹은 패배 유저 일련번호 </param>
        /// <param name="pCallback"> 패배 유저 정보 </param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static void ReqVoteFashionUser(long pWinSeq, long pLoseSeq, OnResultFashionVote pCallback)
        {
            Msg msg = GetMsgHolder();

            // Both seqs go in one command. The param docs describe pLoseSeq as either the losing
            // user or one outside the given pair.
            msg.cmd_list.Add(new NetMsg.Request.ReqStructFashion.ReqVoteUser(pWinSeq, pLoseSeq));
#if FOREIGN_REQUEST_LAYER // these lines call a request layer found nowhere in src/; the #else lines go through NetManager.RequestHelpers.cs
            BeginNCustomApply(msg, (li) =>
            {
                pCallback?.Invoke(new ApiResults(li[0]));
            });
#else
            BeginNCustomApply(msg, (ErrorCode pErCode, List<NetMsg.NetMsgRes.NetMsgResBlock> li) =>
            {
                bool tOK = pErCode == ErrorCode.CLEAR;
                pCallback?.Invoke(pErCode, tOK ? li[0].ConvertToInData<int>("win_cnt") : 0, tOK ? li[0].ConvertToInData<int>("lose_cnt") : 0);
            });
#endif
        }
        #endregion vote method
        #region dress code method

        /// <summary>
        /// 드레스 코드 요청
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static void ReqDressCode(System.Action<NetData.FashionDressCodeData> pAction)
        {
            Msg msg = GetMsgHolder();
            msg.cmd_list.Add(new NetMsg.Request.NoParam.Command(CMD.get_fashion_dress.ToString()));
            // The loader is shown before the request is sent; the #else answer below closes it.
            UISceneController.Instance.TCPLoader(true);

#if FOREIGN_REQUEST_LAYER // these lines call a request layer found nowhere in src/; the #else lines go through NetManager.RequestHelpers.cs
            BeginNCustomApply(msg, (li) =>
            {
                // A fresh data object is filled for each response, so earlier results handed to
                // pAction are not overwritten.
                var data = new NetData.FashionDressCodeData();
                data.OverwriteFromTable(new ApiResults(li[0]));
                // No null check: a null pAction throws inside the response handler.
                pAction(data);
            });
#else
            BeginNCustomApply(msg, (ErrorCode pErCode, List<NetMsg.NetMsgRes.NetMsgResBlock> li) =>
            {
                UISceneController.Instance.TCPLoader(false);
                pAction(pErCode == ErrorCode.CLEAR ? li[0].Convert<NetData.FashionDressCodeData>() : new NetData.FashionDressCodeData());
            });
#endif
        }

        #endregion end dress coode method

        #region Fashionistas Rule Methods

        /// <summary>
        /// 명예의 전당 전적 요청
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static void ReqInqueryFashionistas(int pWeek, OnResultFashionistas pCallback)
        {
            Msg msg = GetMsgHolder();
            // pWeek is passed through unchanged, and the server decides how it is interpreted.
            msg.cmd_list.Add(new NetMsg.Request.ReqStructFashion.InqueryFashionistas(pWeek));
#if FOREIGN_REQUEST_LAYER // these lines call a request layer found nowhere in src/; the #else lines go through NetManager.RequestHelpers.cs
            BeginNCustomApply(msg, (li) =>
            {
                pCallback?.Invoke(new ApiResults(li[0]));
            });
#else
            BeginNCustomApply(msg, (ErrorCode pErCode, List<NetMsg.NetMsgRes.NetMsgResBlock> li) =>
            {
                pCallback?.Invoke(pErCode, pErCode == ErrorCode.CLEAR ? li[0].Convert<NetData.Fashionistas>() : null);
            });
#endif
        }

        #endregion

        #region ItItem

        /// <summary>
        /// 베스트 패션 요청
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static void ReqInqueryItItem(OnResultItItem pCallback)
        {
            Msg msg = GetMsgHolder();
            msg.cmd_list.Add(new NetMsg.Request.NoParam.Command(CMD.get_fashion_best_costume.ToString()));
#if FOREIGN_REQUEST_LAYER // these lines call a request layer found nowhere in src/; the #else lines go through NetManager.RequestHelpers.cs
            BeginNCustomApply(msg, (li) =>
            {
                pCallback?.Invoke(new ApiResults(li[0]));
            });
#else
            BeginNCustomApply(msg, (ErrorCode pErCode, List<NetMsg.NetMsgRes.NetMsgResBlock> li) =>
            {
                pCallback?.Invoke(pErCode, pErCode == ErrorCode.CLEAR ? li[0].ConvertToInData<List<string>>("costume_list") : null);
            });
#endif
        }

        #endregion

        #region Join Seq methdos

        /// <summary>
        /// 패션 참여확인
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static void ReqInqueryJoinedFashion(long pUserSeq, OnResultJoinFashion pCallback)
        {
            Msg msg = GetMsgHolder();
            // Unlike FashionEnterRequest, this takes the user seq from the caller, so it can check
            // users other than the current one.
            msg.cmd_list.Add(new NetMsg.Request.ReqStructFashion.InqueryJoinedFashion(pUserSeq));
#if FOREIGN_REQUEST_LAYER // these lines call a request layer found nowhere in src/; the #else lines go through NetManager.RequestHelpers.cs
            BeginNCustomApply(msg, (li) =>
            {
                pCallback?.Invoke(new ApiResults(li[0]));
            });
#else
            BeginNCustomApply(msg, (ErrorCode pErCode, List<NetMsg.NetMsgRes.NetMsgResBlock> li) =>
            {
                bool tOK = pErCode == ErrorCode.CLEAR;
                pCallback?.Invoke(pErCode, tOK ? li[0].ConvertToInData<List<NetData.User>>("user") : null, tOK ? li[0].ConvertToInData<int>("fashion") : -1);
            });
#endif
        }

        #endregion
        /// <summary>
        /// 차림 전당 보상
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static void ReqGetFashionReward(int pRewardNum, OnResultFashionReward pCallback)
        {
            Msg msg = GetMsgHolder();
            // pRewardNum is sent as given, with no range check on the client.
            msg.cmd_list.Add(new NetMsg.Request.ReqStructFashion.ReqGetFashionReward(pRewardNum));
#if FOREIGN_REQUEST_LAYER // these lines call a request layer found nowhere in src/; the #else lines go through NetManager.RequestHelpers.cs
            BeginNCustomApply(msg, (li) =>
            {
                pCallback?.Invoke(new ApiResults(li[0]));
            });
#else
            BeginNCustomApply(msg, (ErrorCode pErCode, List<NetMsg.NetMsgRes.NetMsgResBlock> li) =>
            {
                pCallback?.Invoke(pErCode, pErCode == ErrorCode.CLEAR ? li[0].ConvertToInData<int>("next_vote_no") : -1);
            });
#endif
        }

        /// <summary>
        /// 패션 이벤트 참여시 참여 가능 여부 인벤토리 유무 체크
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static void ReqInqueryFashionValid(OnResultValidFashion pCallback)
        {
            Msg msg = GetMsgHolder();
            msg.cmd_list.Add(new NetMsg.Request.NoParam.Command(CMD.get_fashion_valid_check.ToString()));
#if FOREIGN_REQUEST_LAYER // these lines call a request layer found nowhere in src/; the #else lines go through NetManager.RequestHelpers.cs
            BeginNCustomApply(msg, (li) =>
            {
                pCallback?.Invoke(new ApiResults(li[0]));
            });
#else
            BeginNCustomApply(msg, (ErrorCode pErCode, List<NetMsg.NetMsgRes.NetMsgResBlock> li) =>
            {
                bool tOK = pErCode == ErrorCode.CLEAR;
                pCallback?.Invoke(pErCode, tOK && li[0].ConvertToInData<int>("flag") == 1, tOK ? li[0].ConvertToInData<int>("remain_sec") : -1);
            });
#endif
        }

        #endregion


        #region Garden Event

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static void ReqInqueryGardenProducts(long pSeq, OnCompleteResult pCallback)
        {
            Msg msg = GetMsgHolder();
            // pSeq is passed straight into the status query. The result goes back as a plain
            // ApiResults through OnCompleteResult.
            msg.cmd_list.Add(new NetMsg.Request.ReqStructGarden.InqueryGardenStatus(pSeq));
#if FOREIGN_REQUEST_LAYER // these lines call a request layer found nowhere in src/; the #else lines go through NetManager.RequestHelpers.cs
            BeginNCustomApply(msg, (li) =>
            {
                pCallback?.Invoke(new ApiResults(li[0]));
            });
#else
            BeginNResultApply(msg, pCallback);
#endif
        }


        /// <summary>
        /// 가든 이벤트 보상 박스 정보
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static void ReqInqueryGardenFlowerBox(OnResultGardenFlower pCallback)
        {
            Msg msg = GetMsgHolder();
            msg.cmd_list.Add(new NetMsg.Request.NoParam.Command(CMD.get_garden_acc_box.ToString()));
#if FOREIGN_REQUEST_LAYER // these lines call a request layer found nowhere in src/; the #else lines go through NetManager.RequestHelpers.cs
            BeginNCustomApply(msg, (li) =>
            {
                pCallback?.Invoke(new ApiResults(li[0]));
            });
#else
            BeginNCustomApply(msg, (ErrorCode pErCode, List<NetMsg.NetMsgRes.NetMsgResBlock> li) =>
            {
                bool tOK = pErCode == ErrorCode.CLEAR;
                pCallback?.Invoke(pErCode, tOK ? li[0].ConvertToInData<List<NetData.FlowerBox>>("flower_list") : null, tOK ? li[0].ConvertToInData<List<NetData.FlowerBox>>("acc_list") : null);
            });
#endif
        }
        #endregion
    }
}
