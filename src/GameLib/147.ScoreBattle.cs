using NetMsg.NetMsgReq;
using NetMsg.Response;
using NetMsg.Request;
using NetMsg.Request.NoParam;
using NetMsg.Request.ReqUser;
using NetMsg.Request.ReqStructUser;
using NetMsg.Request.ReqStructCostume;
using NetMsg.Request.ReqStructDancingHall;
using NetMsg.Request.ReqStructItem;
using NetMsg.Response.RspRedundancy;
using NetMsg.Request.ReqStructScoreBattle;
using GameLib;
using GameLib.Log;
using GameLib.BackgroundWorker;
using System;
using UnityEngine;
using System.Runtime.CompilerServices;
using NetConstants;
using NetParser;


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
        /// Score Battle DanceRank Info.
        /// </summary>
        public delegate void OnResultScoreBattleRankers(cSBRanking pRankList);
        /// <summary>
        /// On a server error the callback gets null after logging; parameter errors are not checked
        /// separately, and the automatic response is left on.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void ReqScoreBattleTopRankers(string pMode, int pPage, string pFlag, OnResultScoreBattleRankers pCallback){
            var reqMsg = NetManager.GetMsgHolder(true);
            reqMsg.cmd_list.Add(new ReqTopRankers(pMode, pPage, pFlag));
            NetManager.BeginNCustomApply(reqMsg, (result) => {
                // Response NetMsg.Response.RspQueryScoreBrankers
                if(result.serverRaw.IsResultError()) {
                    result.error.Write("scorebattle-top-ranker-info");
                    pCallback(null);
                    return;
                }

                pCallback(new cSBRanking(result.serverRaw));
            });
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void ReqInQueryTodayScoreBattle(string pMode, MainUIScoreBattle pPage, System.Action pCallback)
        {
            var reqMsg = NetManager.GetMsgHolder(true);
            // Four commands share one request, and each reply struct below reads its own part from
            // the same serverRaw.
            reqMsg.cmd_list.Add(new Command(CMD.get_score_valid_check.ToString()));    // 사용 가능 횟수
            reqMsg.cmd_list.Add(new ReqScoreInfo(pMode));   // 랭커 대사
            reqMsg.cmd_list.Add(new Command(CMD.get_badges.ToString()));   // 스코어 배틀뱃지
            reqMsg.cmd_list.Add(new Command(CMD.get_score_cnt.ToString()));    // 랭커들의 접속자 수

            // The loader is shown before sending and hidden in the reply only if the scene
            // controller still exists, since the scene may have changed while waiting.
            UISceneController.Instance.TCPLoader(true);
            NetManager.BeginNCustomApply( reqMsg, (result)=>{
                if( UISceneController.IsInstanceOn ) UISceneController.Instance.TCPLoader(false);
                if( result.serverRaw.IsParamError()) {
                    // Parameter error passes nulls plus a count of 999 to the page.
                    pPage._OnTodayScoreBattle(null, null, null, 999);
                    result.AutoResponseOff();
                    return;
                }
                // A server error still builds the check, info, dialogue and badge structs; only
                // the user count falls back to 1 instead of being parsed.
                pPage._OnTodayScoreBattle(new cSBDayPlayInfo{check = new NetStructScoreBattle.Check(result.serverRaw),info= new NetStructScoreBattle.BattleInfo(result.serverRaw)},
                    new NetStructScoreBattle.BaseBangInfo(result.serverRaw), new NetStructScoreBattle.DancenRankBadgeInfo(result.serverRaw),  
                    result.serverRaw.IsResultError()==true?1:new NetStructScoreBattle.ScoreCnt(result.serverRaw).cnt);
            });
        }

        // ScoreBattle Enter Check
        // Check Scorebattle-readyinfo AND Scorebattle-cnt
        public delegate void OnResultScoreBattleEnter(cSBDayPlayInfo pCheckInfo);
        /// <summary>
        /// Unlike the other handlers, a server error here passes null without switching off the
        /// automatic response.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void ScoreBattleEnterRequest(string pMode, OnResultScoreBattleEnter pCallback)
        {
            var reqMsg = NetManager.GetMsgHolder(true);
            reqMsg.cmd_list.Add(new Command(CMD.get_score_valid_check.ToString()));
            reqMsg.cmd_list.Add(new ReqScoreInfo(pMode));

            NetManager.BeginNCustomApply( reqMsg, (result)=>
            {
                if( result.serverRaw.IsParamError()) {
                    pCallback(null);
                    result.AutoResponseOff();
                } else {

                    if( result.serverRaw.IsResultError() ){
                        pCallback( null );
                    }else{
                        pCallback(new cSBDayPlayInfo{ check = new NetStructScoreBattle.Check(result.serverRaw), info = new NetStructScoreBattle.BattleInfo(result.serverRaw)});
                    }
                }
            });
            
        }

        // 점수 배틀 카운트 조회
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void ReqInQueryScoreBattleCnt(NetManager.OnResultScoreBattleCnt pCallback){

            var reqMsg = NetManager.GetMsgHolder(true);
            reqMsg.cmd_list.Add(new Command(CMD.get_score_cnt.ToString()));

            NetManager.BeginNCustomApply( reqMsg, (result)=>{
                // Both branches return an object; on error ScoreCnt is built from null, so the
                // callback never receives null.
                if( !result.serverRaw.IsResultError()) {
                    pCallback(new cScoreBattleCnt{ nsscnt=new NetStructScoreBattle.ScoreCnt(result.serverRaw) });
                } else {
                    pCallback(new cScoreBattleCnt{ nsscnt=new NetStructScoreBattle.ScoreCnt(null) });
                }
            });
        }

        public delegate void OnResultScoreBattleReady(cDicScore pDic);

        // 점수 배틀 시작 , 준비 ( Mode 보낸 후 덱 정보 보낸 후 )
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void ReqScoreBattleReady(string pPlayed, string pGem, bool pGradeOn, OnResultScoreBattleReady pCallback)
        {
            // Request Generate
            var reqMsg = NetManager.GetMsgHolder(true);
            // The grade flag goes to the server as the string "y" or "n", not as a bool.
            reqMsg.cmd_list.Add(new ReqScoreBattleReady(pPlayed, pGem, (pGradeOn== true) ? "y" : "n"));

            NetManager.BeginNCustomApply( reqMsg, (result)=>
            {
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

                // Only a reply with neither a parameter nor a result error is parsed into the
                // score dictionary.
                pCallback(new cDicScore(result.serverRaw));
            });   
        }
    }//end of class NetManager
}//end of namespace GameLib
