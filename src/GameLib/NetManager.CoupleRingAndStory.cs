/*
 * Builds and sends the couple, couple-ring, secondary sign-in and story-mode requests. Each method
 * gets a message holder from GetMsgHolder and appends one or more request commands to its
 * cmd_list. It then passes the holder either to BeginNResultApply with the caller's callback or to
 * BeginNCustomApply with a lambda that unpacks the reply blocks. The lambdas read reply blocks by
 * index, in the order the commands were appended, and only when the error code is CLEAR; otherwise
 * they fall back to null, 0 or an empty list. StoryGameFinish also writes level and experience
 * into the shared user object before its callback runs.
 */
using GameLib;
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Runtime.CompilerServices;

namespace GameLib
{
    public partial class NetManager : SingletonWithMono<NetManager>
    {
        /// <summary>
        /// 이혼 신청정보 조회 요청
        /// </summary>
        /// <param name="pSeq">한쪽 유저</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void InQueryDivorce(long pSeq, OnResultDivorce pCallback)
        {
            // Every request method follows this pattern: commands added to msg.cmd_list before the
            // Begin call go out together as one batch.
            var msg = GetMsgHolder();
            msg.cmd_list.Add(new NetMsg.Request.ReqStructFriend.DivorceInQuery(pSeq));
            // When the error code is not CLEAR the block list is never indexed and the callback
            // gets a null result, so callers must null-check it.
            BeginNCustomApply(msg, (ErrorCode pErCode, List<NetMsg.NetMsgRes.NetMsgResBlock> CheckHashTable) =>
            {
                // The divorce query result ("ex_couple") is read before the callback.
                NetData.DivorceResult tResult = pErCode == ErrorCode.CLEAR ? CheckHashTable[0].ConvertToInData<NetData.DivorceResult>("ex_couple") : null;
                // The null check on the callback lets a caller fire the query without a callback
                // and still send it.
                if (null != pCallback)
                    pCallback(pErCode, tResult);
            });
        }

        /// <summary>
        /// Passes the caller's callback straight to BeginNResultApply instead of a lambda, so no
        /// reply field is parsed in this method.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void RequestAcceptCouple(long pUserSeq, OnCompleteResult pCallback)
        {
            var msg = GetMsgHolder();
            msg.cmd_list.Add(new NetMsg.Request.ReqStructFriend.AcceptCouple(pUserSeq));

            BeginNResultApply(msg, pCallback);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void RequestConnectPeer(string pFlag, OnResultConnectPeerList pCallback)
        {
            var msg = GetMsgHolder();
            msg.cmd_list.Add(new NetMsg.Request.ReqStructFriend.ReqConnectPeer(pFlag));
            BeginNCustomApply(msg, (ErrorCode pErCode, List<NetMsg.NetMsgRes.NetMsgResBlock> CheckHashTable) =>
            {
                // On failure the callback gets a new empty list rather than null, so callers can
                // iterate over the result without a null check.
                List<long> tPlayers = pErCode == ErrorCode.CLEAR ? CheckHashTable[0].ConvertToInData<List<long>>("players") : new List<long>();
                if (null != pCallback)
                    pCallback(pErCode, tPlayers);
            });
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void ReqInqueryCoupleRingList(long pOtherSeq, OnResultCoupleRingList pCallback)
        {
            var msg = GetMsgHolder();
            // This command must stay first: the lambda reads ring_list from block 0 and
            // couple_info from block 1, so swapping the two Add calls would read each key from the
            // wrong block.
            msg.cmd_list.Add(new NetMsg.Request.NoParam.Command(CMD.get_ring_list.ToString()));
            msg.cmd_list.Add(new NetMsg.Request.ReqStructFriend.CoupleInQuery(pOtherSeq));

            BeginNCustomApply(msg, (ErrorCode pErCode, List<NetMsg.NetMsgRes.NetMsgResBlock> CheckHashTable) =>
            {
                // Both lists are null on any non-CLEAR code, unlike RequestConnectPeer, which
                // substitutes an empty list.
                if (null != pCallback)
                    pCallback(pErCode, pErCode == ErrorCode.CLEAR ? CheckHashTable[0].ConvertToInData<List<NetData.CoupleRing>>("ring_list") : null, pErCode == ErrorCode.CLEAR ? CheckHashTable[1].ConvertToInData<List<NetData.CoupleInQuery>>("couple_info") : null);
            });
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void ReqEquipCoupleRing(string pRingID, string pRingType, OnCompleteResult pCallback)
        {
            var msg = GetMsgHolder();
            // The ring id and type are forwarded unchanged; the lambda below only relays the error
            // code and reads no reply block.
            msg.cmd_list.Add(new NetMsg.Request.ReqStructFriend.ReqEquipCoupleRing(pRingID, pRingType));

            BeginNCustomApply(msg, (ErrorCode pErCode, List<NetMsg.NetMsgRes.NetMsgResBlock> CheckHashTable) =>
            {
                if (pCallback != null)
                    pCallback(pErCode);
            });
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void ReqUnequipCoupleRing(OnCompleteResult pCallback)
        {
            var msg = GetMsgHolder();
            // Takes no ring id, so the request names no particular ring to remove.
            msg.cmd_list.Add(new NetMsg.Request.NoParam.Command(CMD.set_ring_takeoff.ToString()));

            BeginNCustomApply(msg, (ErrorCode pErCode, List<NetMsg.NetMsgRes.NetMsgResBlock> CheckHashTable) =>
            {
                if (pCallback != null)
                    pCallback(pErCode);
            });
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void ReqPurchaseCoupleRing(string pRingID, string pRingType, OnCompleteResult pCallback)
        {
            var msg = GetMsgHolder();
            msg.cmd_list.Add(new NetMsg.Request.ReqStructFriend.ReqPurchaseCoupleRing(pRingID, pRingType));
            // Monetary is queued after the purchase so the reply stores the post-purchase
            // balance from the same response.
            msg.cmd_list.Add(new NetMsg.Request.ReqStructUser.Monetary());
            // Only the error code reaches the caller; no reply block is parsed, so the purchase
            // outcome is known only through pErCode.
            BeginNCustomApply(msg, (ErrorCode pErCode, List<NetMsg.NetMsgRes.NetMsgResBlock> CheckHashTable) =>
            {
                if (pCallback != null)
                    pCallback(pErCode);
            });
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void ReqEnchantCoupleRing(string pRingID, string pRingType, int pEnchant, bool pIsUseTicket, OnResultCoupleRingEnchant pCallback)
        {
            var msg = GetMsgHolder();
            // The enchant result is read from block 0; the monetary refresh stores the balance.
            msg.cmd_list.Add(new NetMsg.Request.ReqStructFriend.ReqEnchantCoupleRing(pRingID, pRingType, pEnchant, pIsUseTicket));
            msg.cmd_list.Add(new NetMsg.Request.ReqStructUser.Monetary());

            BeginNCustomApply(msg, (ErrorCode pErCode, List<NetMsg.NetMsgRes.NetMsgResBlock> CheckHashTable) =>
            {
                // tSuccess is true only for CLEAR together with the exact string "y"; any other
                // value, such as "Y", "n" or a missing key, gives false.
                bool tSuccess = pErCode == ErrorCode.CLEAR && CheckHashTable[0].ConvertToInData<string>("success") == "y";
                // enchant is read whether or not success was "y". Example: CLEAR with success "n"
                // and enchant 3 calls pCallback(CLEAR, false, 3).
                int tEnchant = pErCode == ErrorCode.CLEAR ? CheckHashTable[0].ConvertToInData<int>("enchant") : 0;
                if (pCallback != null)
                    pCallback(pErCode, tSuccess, tEnchant);
            });
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void ReqCoupleBreakResest(OnCompleteResult pCallback)
        {
            var msg = GetMsgHolder();
            // The reset command and a Monetary refresh are batched, but the caller only gets the
            // error code.
            msg.cmd_list.Add(new NetMsg.Request.NoParam.Command(CMD.set_couple_ex_reset.ToString()));
            msg.cmd_list.Add(new NetMsg.Request.ReqStructUser.Monetary());

            BeginNCustomApply(msg, (ErrorCode pErCode, List<NetMsg.NetMsgRes.NetMsgResBlock> CheckHashTable) =>
            {
                if (pCallback != null)
                    pCallback(pErCode);
            });
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void SetSigninPlusInfo(string pAuth, string pAccount_id_2nd, BuildConfiguration.AccountType pAccount_Type_2nd, Action pCallback)
        {
            var msg = GetMsgHolder();
            msg.cmd_list.Add(new NetMsg.Request.ReqStructUser.SetSigninPlus(pAuth, pAccount_id_2nd, pAccount_Type_2nd));
            // The callback is a plain Action, and the lambda calls it whatever pErCode is, so the
            // caller cannot tell from it whether the request succeeded.
            BeginNCustomApply(msg, (ErrorCode pErCode, List<NetMsg.NetMsgRes.NetMsgResBlock> CheckHashTable) =>
            {
                if (pCallback != null)
                    pCallback();
            });
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void ReqSigninPlusInfo(Action<int, int> pCallback)
        {
            var msg = GetMsgHolder();
            msg.cmd_list.Add(new NetMsg.Request.NoParam.Command(CMD.get_signin_plus_info.ToString()));
            BeginNCustomApply(msg, (ErrorCode pErCode, List<NetMsg.NetMsgRes.NetMsgResBlock> CheckHashTable) =>
            {
                // Each value falls back to 0 when the request fails or the reply lacks the key, so the callback always receives two ints. A missing record can't be told
                // apart from a real 0.
                int linkStatus = pErCode == ErrorCode.CLEAR ? CheckHashTable[0].ConvertToInData<int>("plus_mileage") : 0;
                // The callback's first int is the plus_mileage value and its second is day, going
                // by position rather than the local variable names; no error code is passed.
                int listStatus = pErCode == ErrorCode.CLEAR ? CheckHashTable[0].ConvertToInData<int>("day") : 0;

                if (pCallback != null)
                    pCallback(linkStatus, listStatus);
            });
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void StoryRecordRefresh(List<int> pEpisode, OnCompleteResult pCallback)
        {
            var msg = GetMsgHolder();
            // Records a list of whole episodes, while the overload below records one stage of one
            // episode.
            msg.cmd_list.Add(new NetMsg.Request.ReqStructStoryMode.RecordEpisode(pEpisode));
            BeginNResultApply(msg, pCallback);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void StoryRecordRefresh(string pMode, int pEpisode, int pStage, OnCompleteResult pCallback)
        {
            var msg = GetMsgHolder();
            // The single episode is wrapped in a one-element list because RecordStage takes a
            // list; StoryGameFinish and StoryImmediatlyClear build the same command.
            msg.cmd_list.Add(new NetMsg.Request.ReqStructStoryMode.RecordStage(new List<int>() { pEpisode }, pStage, pMode));
            BeginNResultApply(msg, pCallback);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void StoryRndUsersRefresh(OnResultPlayerList pCallback)
        {
            var msg = GetMsgHolder();
            msg.cmd_list.Add(new NetMsg.Request.NoParam.Command(CMD.get_story_team_recommand.ToString()));
            // The fam buff command's reply block is not parsed here; only block 0's friend_list is
            // read.
            msg.cmd_list.Add(new NetMsg.Request.NoParam.Command(CMD.get_fam_buff.ToString()));
            BeginNCustomApply(msg, (ErrorCode pErCode, List<NetMsg.NetMsgRes.NetMsgResBlock> CheckHashTable) =>
            {
                // On failure the callback gets an empty friend list instead of null.
                List<NetData.Friend> tPlayers = pErCode == ErrorCode.CLEAR ? CheckHashTable[0].ConvertToInData<List<NetData.Friend>>("friend_list") : new List<NetData.Friend>();
                if (null != pCallback)
                    pCallback(pErCode, tPlayers);
            });
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void StoryGameBegin(string pMissionID, string pMode, int pEpisode, int pStage, long pFriendSeq1, long pFriendSeq2, bool pUseAutoPlay, OnResultGameBegin pCallback)
        {
            var msg = GetMsgHolder();
            msg.cmd_list.Add(new NetMsg.Request.ReqStructStoryMode.BeginGame(pMissionID, pMode, pEpisode, pStage, pFriendSeq1, pFriendSeq2, pUseAutoPlay));
            BeginNCustomApply(msg, (ErrorCode pErCode, List<NetMsg.NetMsgRes.NetMsgResBlock> CheckHashTable) =>
            {
                // tOK is computed once and guards all three reads. On failure the callback gets
                // play_seq 0, m_reward null and m_reward_qty 0.
                bool tOK = pErCode == ErrorCode.CLEAR;
                if (null != pCallback)
                    pCallback(pErCode, tOK ? CheckHashTable[0].ConvertToInData<int>("play_seq") : 0, tOK ? CheckHashTable[0].ConvertToInData<string>("m_reward") : null, tOK ? CheckHashTable[0].ConvertToInData<int>("m_reward_qty") : 0);
            });
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void StoryGameFinish(string pMode, int pEpi, int pStage, int pPlaySeq, int pScore, bool pMissionClear, int pFever, int pFerverNote, OnResultGameFinish pCallback)
        {
            var msg = GetMsgHolder();
            // pEpi, pStage and pMode are not part of FinishGame; they are used only for the
            // RecordStage command queued below.
            msg.cmd_list.Add(new NetMsg.Request.ReqStructStoryMode.FinishGame(pPlaySeq, pMissionClear, pScore, pFever, pFerverNote));
            msg.cmd_list.Add(new NetMsg.Request.NoParam.Command(CMD.get_user_energy.ToString()));
            msg.cmd_list.Add(new NetMsg.Request.ReqStructUser.Monetary());
            // Energy, Monetary, the stage record, rate status and the costume list are bundled
            // into the finish request so one round trip carries them all.
            msg.cmd_list.Add(new NetMsg.Request.ReqStructStoryMode.RecordStage(new List<int> { pEpi }, pStage, pMode));
            msg.cmd_list.Add(new NetMsg.Request.ReqStructStoryMode.RateStatus());

            msg.cmd_list.Add(new NetMsg.Request.NoParam.Command(CMD.get_costume_list.ToString()));

            // 튜토 데이터 변경 요구 건은 요청에 포함 시키기
            if (GameConfiguration.Instance.IsTutoUpdate)
            {
                // Appended after every fixed command, so adding it does not shift block 0, which
                // the lambda reads as the game result.
                msg.cmd_list.Add(new NetMsg.Request.ReqStructConfig.ApplyTuto(GameConfiguration.Instance.TutoProgress));
            }

            BeginNCustomApply(msg, (ErrorCode pErCode, List<NetMsg.NetMsgRes.NetMsgResBlock> CheckHashTable) =>
            {
                // Block 0 is converted as a whole into GameResult, not read by key as the other
                // methods do.
                NetData.GameResult tResult = pErCode == ErrorCode.CLEAR ? CheckHashTable[0].Convert<NetData.GameResult>() : null;
                if (null != tResult)
                {
                    // The user's level, exp and max_exp come from tResult.after and are set before
                    // the callback, so the callback sees the new values. On failure tResult is
                    // null and user is left as it was.
                    user.lvl = tResult.after.lvl;
                    user.exp = tResult.after.exp;
                    user.max_exp = tResult.after.max_exp;
                }
                if (null != pCallback)
                    pCallback(pErCode, tResult);
            });
        }

        // 재도전
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void StoryReGame(int pPlaySeq, OnCompleteResult pCallback)
        {
            var msg = GetMsgHolder();
            // Only the play sequence is sent; the caller gets the result through
            // BeginNResultApply.
            msg.cmd_list.Add(new NetMsg.Request.ReqStructStoryMode.RetryGame(pPlaySeq));
            BeginNResultApply(msg, pCallback);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void StoryClearStarStatusRefresh(OnCompleteResult pCallback)
        {
            var msg = GetMsgHolder();
            // Sends RateStatus alone; StoryGameFinish, StoryClearStarRewardObtain and both
            // immediate-clear methods also queue it alongside their main command.
            msg.cmd_list.Add(new NetMsg.Request.ReqStructStoryMode.RateStatus());
            BeginNResultApply(msg, pCallback);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void StoryClearStarRewardObtain(string pMode, int pToRating, OnResultObtain pCallback)
        {
            var msg = GetMsgHolder();
            // The exchange command must stay first because obtain_list is read from block 0; the
            // rate status and coupon commands follow it in the same batch.
            msg.cmd_list.Add(new NetMsg.Request.ReqStructStoryMode.RateExchangeReward(pMode, pToRating));
            msg.cmd_list.Add(new NetMsg.Request.ReqStructStoryMode.RateStatus());
            msg.cmd_list.Add(new NetMsg.Request.NoParam.Command(CMD.get_user_coupons));
            BeginNCustomApply(msg, (ErrorCode pErCode, List<NetMsg.NetMsgRes.NetMsgResBlock> CheckHashTable) =>
            {
                List<NetData.ObtainObj> tObtains = pErCode == ErrorCode.CLEAR ? CheckHashTable[0].ConvertToInData<List<NetData.ObtainObj>>("obtain_list") : new List<NetData.ObtainObj>();
                // CustomApplyObtain runs even when the request fails, in which case it receives
                // the empty list built above.
                CustomApplyObtain(tObtains);
                if (null != pCallback)
                    pCallback(pErCode, tObtains);
            });
        }

        // 한판 즉시 완료
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void StoryImmediatlyClear(string pMode, int pEpisode, int pStage, int pAmount, OnResultGameImmediatlyFinish pCallback)
        {
            var msg = GetMsgHolder();
            // Unlike StoryGameFinish, this path adds no tutorial update and does not touch
            // user.lvl or exp; it only returns the converted result.
            msg.cmd_list.Add(new NetMsg.Request.ReqStructStoryMode.ImmediatlyFinishGame(pMode, pEpisode, pStage, pAmount));
            msg.cmd_list.Add(new NetMsg.Request.NoParam.Command(CMD.get_user_energy.ToString()));
            msg.cmd_list.Add(new NetMsg.Request.ReqStructUser.Monetary());
            msg.cmd_list.Add(new NetMsg.Request.ReqStructStoryMode.RecordStage(new List<int>() { pEpisode }, pStage, pMode));
            msg.cmd_list.Add(new NetMsg.Request.ReqStructStoryMode.RateStatus());
            msg.cmd_list.Add(new NetMsg.Request.NoParam.Command(CMD.get_costume_list.ToString()));

            BeginNCustomApply(msg, (ErrorCode pErCode, List<NetMsg.NetMsgRes.NetMsgResBlock> CheckHashTable) =>
            {
                // Block 0 is converted as a whole into ImmediateGameResult; on failure the
                // callback gets null.
                NetData.ImmediateGameResult tResult = pErCode == ErrorCode.CLEAR ? CheckHashTable[0].Convert<NetData.ImmediateGameResult>() : null;
                if (null != pCallback)
                    pCallback(pErCode, tResult);
            });
        }

        // 일괄 즉시완료
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void AllStoryImmediatlyClear(int pEpisode, List<NetMsg.Request.ParamStageCnt> pStage_cnt, string pMode, int pTotal_ts, int pTotal_en, OnResultAllGameImmediatlyFinish pCallback)
        {
            var msg = GetMsgHolder();
            msg.cmd_list.Add(new NetMsg.Request.ReqStructStoryMode.ImmediatlyFinishAllGame(pEpisode, pStage_cnt, pMode, pTotal_ts, pTotal_en));
            msg.cmd_list.Add(new NetMsg.Request.NoParam.Command(CMD.get_user_energy.ToString()));
            msg.cmd_list.Add(new NetMsg.Request.ReqStructUser.Monetary());
            // RecordEpisode for the single episode is queued here instead of RecordStage, which
            // matches a clear that covers the several stages listed in pStage_cnt.
            msg.cmd_list.Add(new NetMsg.Request.ReqStructStoryMode.RecordEpisode(new List<int>() { pEpisode }));
            msg.cmd_list.Add(new NetMsg.Request.ReqStructStoryMode.RateStatus());
            msg.cmd_list.Add(new NetMsg.Request.NoParam.Command(CMD.get_costume_list.ToString()));
            BeginNCustomApply(msg, (ErrorCode pErCode, List<NetMsg.NetMsgRes.NetMsgResBlock> CheckHashTable) =>
            {
                // As in the single-stage clear, block 0 is converted whole, and the result is null
                // on any non-CLEAR code.
                NetData.ImmediateAllGameResult tResult = pErCode == ErrorCode.CLEAR ? CheckHashTable[0].Convert<NetData.ImmediateAllGameResult>() : null;
                if (null != pCallback)
                    pCallback(pErCode, tResult);
            });
        }
    }
}
