/*
 * Builds the event story requests: record, helper friends, ready, clear, retry, cooldown reset,
 * store purchase and store list. Each request puts one event story command in a message holder,
 * sometimes followed by energy or currency refreshes, and hands it to BeginNCustomApply or
 * BeginNResultApply with a handler. Most handlers read only the first typed result and pass it to
 * the caller. Those results are read by position, so the event story command has to stay first in
 * each batch.
 */
using static GameLib.NetMsg.Request;
using static GameLib.NetMsg.NetMsgReq;
using static GameLib.NetMsg.NetMsgRes;
using static GameLib.NetData;
using static GameLib.NetMsg.Request.NoParam;
using System.Runtime.CompilerServices;

namespace GameLib {
    public partial class NetManager {
        /* -------------------------------------------------------------------------------
         * 185. event.story.record
         ------------------------------------------------------------------------------- */
        [MethodImpl (MethodImplOptions.NoInlining)]
        public static void ReqEventStoryRecord (int pEpisode, OnResultEventStoryRecord pCallback) {
            var z_Msg = GetMsgHolder (true);
            z_Msg.cmd_list.Add (new ReqStructEventStory.ReqEventStoryInfo (pEpisode));
            BeginNCustomApply (z_Msg, config => OnResultEventStoryRecordInfo (config, pCallback));
        }
        /// <summary>
        /// Gives pCallback only the first EventStoryRecord result and then returns; if the list is
        /// empty, pCallback is never called, unlike the ready and clear handlers, which fall back
        /// to null.
        /// </summary>
        private static void OnResultEventStoryRecordInfo (TcpResult config, OnResultEventStoryRecord pCallback) {
            var z_List = config.GetResultList<NetData.EventStoryRecord> ();
            foreach (var z_Data in z_List) {
                pCallback (config.errorCode, z_Data);
                return;
            }
        }

        /* -------------------------------------------------------------------------------
         * 186. event.story.friend
         ------------------------------------------------------------------------------- */
        [MethodImpl (MethodImplOptions.NoInlining)]
        public static void ReqEventStoryFriendList (OnResultEventStoryRecommandList pCallback) {
            var z_Msg = GetMsgHolder (true);
            z_Msg.cmd_list.Add (new ReqStructEventStory.ReqEventStoryFriends ());
            BeginNCustomApply (z_Msg, config => OnResultEventStoryFriendList (config, pCallback));
        }
        /// <summary>
        /// Calls pCallback at most once, when an EventStoryCooldown result exists; the friend list
        /// is read from block 0 of the same answer and goes along with that first cooldown, and an
        /// empty result list leaves pCallback uncalled.
        /// </summary>
        private static void OnResultEventStoryFriendList (TcpResult config, OnResultEventStoryRecommandList pCallback) {
            var z_List = config.GetResultList<EventStoryCooldown> ();
            foreach (var z_Data in z_List) {
                pCallback (config.errorCode, config.cmdList[0].ConvertToInData<System.Collections.Generic.List<EstoryFriend>> ("friend_list"), z_Data);
                return;
            }
        }

        /* -------------------------------------------------------------------------------
         * 187. event.story.ready
         ------------------------------------------------------------------------------- */
        [MethodImpl (MethodImplOptions.NoInlining)]
        public static void ReqEventStoryReadyStatus (int pEpisode, int pStage, string pMode, string pMusicID, long pFriendSeq1, long pFriendSeq2, bool pIsAuto, OnResultEventStoryReady pCallback) {
            var z_Msg = GetMsgHolder (true);
            // The auto flag goes to the server as the string "y" or "n", not as a bool; true
            // becomes "y".
            z_Msg.cmd_list.Add (new ReqStructEventStory.ReqEventStoryReady (pEpisode, pStage, pMode, pMusicID, pFriendSeq1, pFriendSeq2, (pIsAuto) ? "y" : "n"));
            BeginNCustomApply (z_Msg, config => OnResultEventStoryReadyStatus (config, pCallback));
        }

        /// <summary>
        /// Delivers only the first ready result; with none (an error) the callback gets the code and null.
        /// </summary>
        private static void OnResultEventStoryReadyStatus (TcpResult config, OnResultEventStoryReady pCallback) {
            var z_List = config.GetResultList<NetData.EventStoryReady> ();
            foreach (var z_Data in z_List) {
                pCallback (config.errorCode, z_Data);
                return;
            }
            pCallback (config.errorCode, null);
        }

        /* -------------------------------------------------------------------------------
         * 188. event.story.clear
         ------------------------------------------------------------------------------- */
        [MethodImpl (MethodImplOptions.NoInlining)]
        public static void ReqEventStoryFinish (int pPlaySeq, string pMusicID, string pIsDone, int pUser1Score, int pUser2Score, int pUser3Score, int pNpc1Score, int pNpc2Score, int pNpc3Score, OnResultEventStoryDone pCallback) {
            var z_Msg = GetMsgHolder (true);
            z_Msg.cmd_list.Add (new ReqStructEventStory.ReqEventStoryClear (pPlaySeq, pMusicID, pIsDone, pUser1Score, pUser2Score, pUser3Score, pNpc1Score, pNpc2Score, pNpc3Score));

            // Energy and currency refreshes are queued after the clear command, so the values that
            // come back already include any rewards or costs the clear applied.
            z_Msg.cmd_list.Add (new Command (CMD.get_user_energy.ToString ()));
            z_Msg.cmd_list.Add (new ReqStructUser.Monetary (true, true, true, true, true));
            BeginNCustomApply (z_Msg, config => OnResultEventStoryFinish (config, pCallback));
        }

        /// <summary>
        /// Only the first EventStoryDone result reaches pCallback; with none (an error) it gets the code and null.
        /// </summary>
        private static void OnResultEventStoryFinish (TcpResult config, OnResultEventStoryDone pCallback) {
            var z_List = config.GetResultList<NetData.EventStoryDone> ();
            foreach (var z_Data in z_List) {
                pCallback (config.errorCode, z_Data);
                return;
            }
            pCallback (config.errorCode, null);
        }

        /* -------------------------------------------------------------------------------
        * 189. event.story.retry
        ------------------------------------------------------------------------------- */
        [MethodImpl (MethodImplOptions.NoInlining)]
        public static void ReqEventStoryReGame (int pPlaySeq, OnCompleteResult pCallback) {
            var z_Msg = GetMsgHolder (true);
            z_Msg.cmd_list.Add (new ReqStructEventStory.ReqEventStoryRetry (pPlaySeq));
            // The retry request has no handler of its own; pCallback goes straight to
            // BeginNResultApply, so it receives only what that helper passes on.
            BeginNResultApply (z_Msg, pCallback);
        }

        /* -------------------------------------------------------------------------------
       * 191. event.story.friends.reset
       ------------------------------------------------------------------------------- */
        [MethodImpl (MethodImplOptions.NoInlining)]
        public static void ReqEventStoryHelperCooldownReset (int pCost, OnCompleteResult pCallback) {
            var z_Msg = GetMsgHolder (true);
            // The cost is sent by the client, and the currency refresh follows in the same batch
            // so the caller's totals reflect the reset; the callback gets only the error code.
            z_Msg.cmd_list.Add (new ReqStructEventStory.ReqEventStoryFriendsReset (pCost));
            z_Msg.cmd_list.Add (new ReqStructUser.Monetary (true, true, true, true, true));
            BeginNCustomApply (z_Msg, config => pCallback (config.errorCode));
        }

        /* -------------------------------------------------------------------------------
       * 192. event.story.store.purchase - 이벤트 스토리 구매처리
       ------------------------------------------------------------------------------- */
        [MethodImpl (MethodImplOptions.NoInlining)]
        public static void ReqEventStoryStorePurchase (int pEpisode, string pProductID, OnCompleteResult pCallback) {
            var z_Msg = GetMsgHolder (true);
            // The purchase comes first and the currency refresh after it, so the returned totals
            // already include what the purchase spent or granted.
            z_Msg.cmd_list.Add (new ReqStructEventStory.ReqEventStoryStorePurchase (pEpisode, pProductID));
            z_Msg.cmd_list.Add (new ReqStructUser.Monetary (true, true, true, true, true));
            BeginNCustomApply (z_Msg, config => pCallback (config.errorCode));
        }

        /* -------------------------------------------------------------------------------
        * 199. event.story.store.list use DB
        ------------------------------------------------------------------------------- */
        [MethodImpl (MethodImplOptions.NoInlining)]
        public static void ReqEventStoryStoreProduct (int pEpisode, OnResultEventStoryStore pCallback) {
            var z_Msg = GetMsgHolder (true);
            z_Msg.cmd_list.Add (new ReqStructEventStory.ReqEventStoryStoreList (pEpisode));

            BeginNCustomApply (z_Msg, config => OnResultEventStoryStoreProduct (config, pCallback));
        }

        /// <summary>
        /// Passes on the store list ("prod_list") of the answer; a failed request leaves pCallback uncalled.
        /// </summary>
        private static void OnResultEventStoryStoreProduct (TcpResult config, OnResultEventStoryStore pCallback) {
            // The product list is read from block 0, the store list command, since it is the only
            // command in this batch.
            if (config.errorCode == ErrorCode.CLEAR)
                pCallback (config.errorCode, config.cmdList[0].ConvertToInData<System.Collections.Generic.List<EventStoryStoreProduct>> ("prod_list"));
        }
    }
}
