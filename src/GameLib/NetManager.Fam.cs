using static GameLib.NetMsg.NetMsgReq;
using static GameLib.NetMsg.Request;
using static GameLib.NetMsg.Request.NoParam;
using static GameLib.NetMsg.Request.ReqStructFAM;
using GameLib;
using System.Collections.Generic;
using UnityEngine;
using System.Runtime.CompilerServices;

namespace GameLib 
{
    /// <summary>
    /// Net Manager Partial class Fam
    /// </summary>
    public partial class NetManager : SingletonWithMono<NetManager>
    {
        /// <summary>
        /// 공지사항 수정
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void ReqFamSetBoardNotice(int pSlot, string pNotice, NetManager.OnCompleteResult pCallback)
        {
            // Each request takes a message holder, fills cmd_list in the order the commands should
            // run, then hands the holder to a Begin call that sends it and applies the reply.
            var reqMsg = NetManager.GetMsgHolder(true);
            reqMsg.cmd_list.Add(new ReqUpdateBoardNotice(pSlot, pNotice));

            NetManager.BeginNResultApplyOnBackground(reqMsg, pCallback);
        }

        /// <summary>
        /// 게시판에 글 쓰기
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void ReqFamSetBoardPost(string pContent, NetManager.OnCompleteResult pCallback)
        {
            var reqMsg = NetManager.GetMsgHolder(true);
            reqMsg.cmd_list.Add(new ReqUpdateBoardPost(pContent));

            NetManager.BeginNResultApplyOnBackground(reqMsg, pCallback);
        }

        /// <summary>
        ///  게시판 글 삭제
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void ReqFamDelBoardPost(int pPostSeq, NetManager.OnCompleteResult pCallback)
        {
            var reqMsg = NetManager.GetMsgHolder(true);
            reqMsg.cmd_list.Add(new ReqDeleteBoardPost(pPostSeq));

            NetManager.BeginNResultApplyOnBackground(reqMsg, pCallback );
        }

        /// <summary>
        /// Asks for the clan buff and the clan mission in one round trip; on an error the callback
        /// gets an empty info and an empty mission list, never null.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void ReqFamEffectInfo(NetManager.OnResultFamEffectInfo pCallback)
        {
            var reqMsg = NetManager.GetMsgHolder(true);
            reqMsg.cmd_list.Add(new Command(CMD.get_fam_monetary_buff.ToString()));   // 문파버프
            reqMsg.cmd_list.Add(new Command(CMD.get_fam_mission.ToString()));   // 문파미션

            NetManager.BeginNCustomApply( reqMsg, (ErrorCode pErCode, List<NetMsg.NetMsgRes.NetMsgResBlock> pCmdList)=>{
                if( pErCode != ErrorCode.CLEAR ){
                    pCallback( pErCode, new NetData.FamEffectInfo(), new List<NetData.FamMission>() );
                    return ;
                }

                // The buff info is the whole first block; the missions are the second block's
                // "mission" list.
                pCallback( pErCode, pCmdList[0].Convert<NetData.FamEffectInfo>(), new List<NetData.FamMission>(pCmdList[1].ConvertToInData<NetData.FamMission[]>("mission") ?? new NetData.FamMission[0]));
            });
        }

        /// <summary>
        /// Donation is followed by a Monetary query with all five flags set, so the same reply
        /// carries the balances left after the donation.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void ReqSetFamDonate(int pFCoin, NetManager.OnCompleteResult pCallback)
        {
            var reqMsg = NetManager.GetMsgHolder(true);
            reqMsg.cmd_list.Add(new ReqSetDonate(pFCoin)); 
            reqMsg.cmd_list.Add(new ReqStructUser.Monetary(true, true, true, true, true));

            NetManager.BeginNResultApplyOnBackground(reqMsg, pCallback);
        }
        
        // =============================================================================
        // 문파 기여도 랭킹 (in-game)
        // =============================================================================
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void ReqInQueryFamDonateRank(int pPage, NetManager.OnResultFamDonateRank pCallback)
        {
            // Any error gives the callback null; only a clean reply builds the rank list.
            var reqMsg = NetManager.GetMsgHolder(true);
            reqMsg.cmd_list.Add( new ReqInQueryDonateRanker(pPage));
            NetManager.BeginNCustomApply( reqMsg, (ErrorCode pErCode, List<NetMsg.NetMsgRes.NetMsgResBlock> pCmdList)=>{
                if( pErCode != ErrorCode.CLEAR) {
                    pCallback(pErCode, null);
                    return;
                }
                pCallback( pErCode, pCmdList[0].Convert<NetData.FamDonateRanker>()) ;
            });
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void ReqPurchaseFamEventStore(string pStockId, string pMonetary, int pPrice, NetManager.OnCompleteResult pCallback)
        {
            var reqMsg = NetManager.GetMsgHolder(true);
            // The monetary kind and price are sent as given; no check is made here that they match
            // the stock item.
            reqMsg.cmd_list.Add(new ReqPurchaseFamEventStore(pStockId, pMonetary, pPrice));
            NetManager.BeginNResultApplyOnBackground(reqMsg, pCallback);
        }

        // 문파버프 버프명 + upgrade
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void ReqUpgradeFamBuff(string pBuffName, NetManager.OnCompleteResult pCallback)
        {
            var reqMsg = NetManager.GetMsgHolder(true);
            reqMsg.cmd_list.Add(new ReqUpgradeFamBuff(pBuffName));
            NetManager.BeginNResultApplyOnBackground(reqMsg, pCallback );
        }

        // 문파 이벤트 스토어
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void ReqFamEventStore(NetManager.OnResultFamEventStore pCallback)
        {
            var reqMsg = NetManager.GetMsgHolder(true);
            reqMsg.cmd_list.Add( new Command(CMD.get_fam_event_store.ToString()) );
            // On any failure the callback gets an empty list, never null, so callers can read it
            // without a null check.
            NetManager.BeginNCustomApply( reqMsg, (ErrorCode pErCode, List<NetMsg.NetMsgRes.NetMsgResBlock> pCmdList)=> {
                if( pErCode != ErrorCode.CLEAR ) {
                    pCallback( pErCode, new List<NetData.FamEventStoreProduct>());
                    return;
                }
                pCallback( pErCode, new List<NetData.FamEventStoreProduct>(pCmdList[0].ConvertToInData<NetData.FamEventStoreProduct[]>("fam_event_store") ?? new NetData.FamEventStoreProduct[0]));
            });
        }
    }//end of class NetManager
}//end of namespace GameLib
