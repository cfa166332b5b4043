using static GameLib.NetMsg.NetMsgReq;
using System.Collections.Generic;
using static GameLib.NetMsg.Request;
using static GameLib.NetMsg.Request.NoParam;
using static GameLib.NetMsg.Request.ReqStructUser;
using static GameLib.NetMsg.Request.ReqStructCostume;
using static GameLib.NetMsg.Request.ReqStructDancingHall;
using static GameLib.NetMsg.Request.ReqStructItem;
using static GameLib.NetMsg.Request.ReqStructScoreBattle;
using GameLib;
using System;
using UnityEngine;
using System.Runtime.CompilerServices;


namespace GameLib
{
    /// <summary>
    /// Net Manager Partial class ScoreBattle
    /// </summary>
    public partial class NetManager : SingletonWithMono<NetManager>
    {
        // ============================================================
        // Score Battle
        // ============================================================
        /// <summary>
        /// On any error the callback gets the error code and null, after logging.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void ReqScoreBattleTopRankers(string pMode, int pPage, string pFlag, OnResultScoreBattleRankers pCallback){
            var reqMsg = NetManager.GetMsgHolder(true);
            reqMsg.cmd_list.Add(new ReqTopRankers(pMode, pPage, pFlag));
            NetManager.BeginNCustomApply(reqMsg, (ErrorCode pErCode, List<NetMsg.NetMsgRes.NetMsgResBlock> pCmdList) => {
                // Response NetMsg.Response.RspQueryScoreBrankers
                if(pErCode != ErrorCode.CLEAR) {
                    Debug.LogError("scorebattle-top-ranker-info: " + pErCode);
                    pCallback(pErCode, null);
                    return;
                }

                pCallback(pErCode, pCmdList[0].Convert<NetData.ScoreBattleRankers>());
            });
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void ReqInQueryTodayScoreBattle(string pMode, MainUIScoreBattle pPage, System.Action pCallback)
        {
            var reqMsg = NetManager.GetMsgHolder(true);
            // Four commands share one request, and the reply holds one block per command, in the
            // same order.
            reqMsg.cmd_list.Add(new Command(CMD.get_score_valid_check.ToString()));    // 사용 가능 횟수
            reqMsg.cmd_list.Add(new ReqScoreInfo(pMode));   // 랭커 대사
            reqMsg.cmd_list.Add(new Command(CMD.get_badges.ToString()));   // 스코어 배틀뱃지
            reqMsg.cmd_list.Add(new Command(CMD.get_score_cnt.ToString()));    // 랭커들의 접속자 수

            // The loader is shown before sending and hidden in the reply only if the scene
            // controller still exists, since the scene may have changed while waiting.
            UISceneController.Instance.TCPLoader(true);
            NetManager.BeginNCustomApply( reqMsg, (ErrorCode pErCode, List<NetMsg.NetMsgRes.NetMsgResBlock> pCmdList)=>{
                if( UISceneController.Isable() ) UISceneController.Instance.TCPLoader(false);
                if( pErCode != ErrorCode.CLEAR) {
                    // An error passes nulls to the page, which shows the error.
                    pPage.ProgressTodayBattleData(pErCode, null, null);
                    return;
                }
                // Blocks follow the command order: valid check, score info, badges, user count.
                pPage.ProgressTodayBattleData(pErCode, pCmdList[0].Convert<NetData.ScoreBattleAble>(), pCmdList[1].Convert<NetData.TodayScoreBattle>());
                pPage.ProgressScoreCntData(pErCode, pCmdList[3].Convert<NetData.ScoreBattleCount>());
                if( pCallback != null ) pCallback();
            });
        }

        // ScoreBattle Enter Check
        // Check Scorebattle-readyinfo AND Scorebattle-cnt
        /// <summary>
        /// Any error passes nulls with the error code.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void ScoreBattleEnterRequest(string pMode, OnResultScoreBattleEnter pCallback)
        {
            var reqMsg = NetManager.GetMsgHolder(true);
            reqMsg.cmd_list.Add(new Command(CMD.get_score_valid_check.ToString()));
            reqMsg.cmd_list.Add(new ReqScoreInfo(pMode));

            NetManager.BeginNCustomApply( reqMsg, (ErrorCode pErCode, List<NetMsg.NetMsgRes.NetMsgResBlock> pCmdList)=>
            {
                if( pErCode != ErrorCode.CLEAR ){
                    pCallback( pErCode, null, null );
                }else{
                    pCallback( pErCode, pCmdList[0].Convert<NetData.ScoreBattleAble>(), pCmdList[1].Convert<NetData.TodayScoreBattle>());
                }
            });
            
        }

        // 점수 배틀 카운트 조회
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void ReqInQueryScoreBattleCnt(NetManager.OnResultScoreBattleCnt pCallback){

            var reqMsg = NetManager.GetMsgHolder(true);
            reqMsg.cmd_list.Add(new Command(CMD.get_score_cnt.ToString()));

            NetManager.BeginNCustomApply( reqMsg, (ErrorCode pErCode, List<NetMsg.NetMsgRes.NetMsgResBlock> pCmdList)=>{
                // On error the count is null; the page treats that as no data.
                if( pErCode == ErrorCode.CLEAR) {
                    pCallback(pErCode, pCmdList[0].Convert<NetData.ScoreBattleCount>());
                } else {
                    pCallback(pErCode, null);
                }
            });
        }

        // 점수 배틀 시작 , 준비 ( Mode 보낸 후 덱 정보 보낸 후 )
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void ReqScoreBattleReady(string pPlayed, string pGem, bool pGradeOn, OnResultScoreBattleReady pCallback)
        {
            // Request Generate
            var reqMsg = NetManager.GetMsgHolder(true);
            // The grade flag goes to the server as the string "y" or "n", not as a bool.
            reqMsg.cmd_list.Add(new ReqScoreBattleReady(pPlayed, pGem, (pGradeOn== true) ? "y" : "n"));

            NetManager.BeginNCustomApply( reqMsg, (ErrorCode pErCode, List<NetMsg.NetMsgRes.NetMsgResBlock> pCmdList)=>
            {
                if( pErCode != ErrorCode.CLEAR) {
                    pCallback(pErCode, null);
                    return;
                }

                // Only a reply without error is parsed into the ready info.
                pCallback(pErCode, pCmdList[0].Convert<NetData.ScoreBattleReady>());
            });   
        }
    }//end of class NetManager
}//end of namespace GameLib
