using NetMsg.NetMsgReq;
using NetMsg.Request;
using NetMsg.Request.NoParam;
using NetMsg.Request.ReqStructFAM;
using GameLib;
using GameLib.Log;
using GameLib.BackgroundWorker;
using UnityEngine;
using System.Runtime.CompilerServices;
using NetConstants;
using NetParser;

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
        /// Asks for the clan buff and the clan mission in one round trip; the callback gets null on
        /// a parameter error, and on a server error gets only the buff part with nsmm left unset.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void ReqFamEffectInfo(NetManager.OnResultFamEffectInfo pCallback)
        {
            var reqMsg = NetManager.GetMsgHolder(true);
            reqMsg.cmd_list.Add(new Command(CMD.get_fam_monetary_buff.ToString()));   // 문파버프
            reqMsg.cmd_list.Add(new Command(CMD.get_fam_mission.ToString()));   // 문파미션

            NetManager.BeginNCustomApply( reqMsg, (result)=>{
                if( result.serverRaw.IsParamError() ) {
                    pCallback( null );
                    result.AutoResponseOff();
                    return ;
                }
                // The buff is parsed before the result-error check, so a partial reply still shows
                // the buff even when the mission part failed.
                var nsmmb = new NetStructFAM.MonetaryBuff(result.serverRaw);
                
                if( result.serverRaw.IsResultError() ){
                    var info = new cFAMEffectInfo();
                    info.nsmb = nsmmb;
                    pCallback( info );
                    // Unlike the other failure paths here, this one writes to the error log before
                    // the automatic response is switched off.
                    result.error.Write("서버처리 실패");
                    result.AutoResponseOff();
                    return ;
                }

                // Mission metadata is read only on full success, so a caller must expect nsmm to
                // be null after a server error.
                pCallback( new cFAMEffectInfo{ nsmb=nsmmb, nsmm=new NetStructFAM.MissionMeta(result.serverRaw) });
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
            // Parameter and server errors both give the callback null; only a clean reply builds
            // the rank and the member list from the same raw data.
            var reqMsg = NetManager.GetMsgHolder(true);
            reqMsg.cmd_list.Add( new ReqInQueryDonateRanker(pPage));
            NetManager.BeginNCustomApply( reqMsg, (result)=>{
                if( result.serverRaw.IsParamError()) {
                    pCallback(null);
                    result.AutoResponseOff();
                    return;
                }

                if( result.serverRaw.IsResultError()) {
                    pCallback(null);
                    result.AutoResponseOff();
                    return;
                }
                pCallback( new cFAMDonateRank{ nsdr= new NetStructFAM.DonateRank(result.serverRaw), nsml=new NetStructFAM.MemberList(result.serverRaw) }) ;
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
            // On any failure the callback gets an empty cFAMEventStore, never null, so callers can
            // read it without a null check.
            NetManager.BeginNCustomApply( reqMsg, (result)=> {
                if( result.serverRaw.IsParamError() ) {
                    pCallback( new NetParser.cFAMEventStore());
                    result.AutoResponseOff();
                    return ;
                }

                if( result.serverRaw.IsResultError() ) {
                    pCallback( new NetParser.cFAMEventStore());
                    result.error.Write("게임서버 처리 실패");
                    result.AutoResponseOff();
                    return;
                }
                pCallback( new NetParser.cFAMEventStore(result.serverRaw));
            });
        }
    }//end of class NetManager
}//end of namespace GameLib
