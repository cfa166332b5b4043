/*
 * Declares the callback delegate types that the NetManager request methods use to return results.
 * Each one takes an ErrorCode first. On failure the callers fill the remaining parameters with
 * defaults such as empty lists, null, false, 0 or -1.
 */
using System.Collections.Generic;
using static GameLib.NetMsg;

namespace GameLib
{
    public partial class NetManager : SingletonWithMono<NetManager>
    {
        public delegate void OnResultPlayerList(ErrorCode pErrCode, List<NetData.Friend> pPlayerList);
        public delegate void OnResultFriendRecommendList(ErrorCode pErrCode, List<NetData.FriendRecommend> pFriendRecommendList, int total);
        public delegate void OnResultRecommendStatus(ErrorCode pErrCode, List<NetData.RecommendStatus> pRecommendStatusList);
        public delegate void OnResultGetRecommendReward(ErrorCode pErrCode, List<NetData.ObtainObj> obtainObjInfo);
        /// <summary>
        /// Receives only the count from "Xcnt"; the list itself is stored in invenFriends.
        /// </summary>
        public delegate void OnResultFriendList(ErrorCode pErrCode, int count);
        public delegate void OnResultObtain(ErrorCode pErrCode, List<NetData.ObtainObj> obtainObjInfo);
        public delegate void OnResultInQueryCouple(ErrorCode pErrCode, List<NetData.CoupleInQuery> pCoupleInQuery);
        public delegate void OnResultDivorce(ErrorCode pErrCode, NetData.DivorceResult pDivorceResult);
        public delegate void OnResultConnectPeerList(ErrorCode pErCode, List<long> pConnectPeerList);
        public delegate void OnResultCoupleDetail(ErrorCode pErCode, NetData.Couple pCoupleInfo);
        /// <summary>
        /// The ring list is null on failure, while the couple info list is never null.
        /// </summary>
        public delegate void OnResultCoupleRingList(ErrorCode pErrCode, List<NetData.CoupleRing> pCoupleRingList, List<NetData.CoupleInQuery> coupleInQuery);
        public delegate void OnCompleteResult(ErrorCode pErrCode);
        public delegate void OnResultPlatformFriends(ErrorCode pErrCode, List<NetData.PlatformFriends> pPlatFormFriendList);
        /// <summary>
        /// bSucceeded is true only when the server's "success" value is exactly "y".
        /// </summary>
        public delegate void OnResultCoupleRingEnchant(ErrorCode pErrCode, bool bSucceeded, int pEnchant);
        public delegate void OnResultObtainGacha(ErrorCode pErrCode, List<NetData.ObtainGacha> pObtainGachaList);
        /// <summary>
        /// PlaySeq and MRewardQuantity are -1 and MReward is empty on failure.
        /// </summary>
        public delegate void OnResultGameBegin(ErrorCode pErrCode, int PlaySeq, string MReward, int MRewardQuantity);
        public delegate void OnResultGameFinish(ErrorCode pErrCode, NetData.GameResult pGameResult);
    }
}
