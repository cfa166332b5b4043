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
    /// Net Manager Partial class
    /// </summary>
    public partial class NetManager : SingletonWithMono<NetManager>
    {
        // ============================================================
        // 내 댄싱 홀 보드 목록 갱신
        // ============================================================
        public delegate void OnResultBoardHistory(cBoardHist pBoardHist);
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void BoardHistoryRefresh(OnResultBoardHistory pCallback)
        {
            var reqMsg = NetManager.GetMsgHolder(true);
            reqMsg.cmd_list.Add( new Command(CMD.get_signboard_hist.ToString()));

            // Only parameter errors are handled; a result error still builds cBoardHist from the
            // raw reply.
            NetManager.BeginNCustomApply( reqMsg, (result)=>{
                if( result.serverRaw.IsParamError()) {
                    pCallback(null);
                    result.AutoResponseOff();
                    return;
                }
                pCallback( new cBoardHist(result.serverRaw));
            });
        }

        // ============================================================
        // 내 댄싱 홀에 사연 등록
        // 색상선택  pColor, 이미지 등록
        // ============================================================
        public delegate void OnResultBoardRegister(cBoardLastSeq pBoardInfo);
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void BoardRegister(string pMsg, int pColor, UnityEngine.Texture2D pPictureData, OnResultBoardRegister pCallback)
        {
            var reqMsg = NetManager.GetMsgHolder(true);
            // The picture texture goes with the message and colour index, and a Monetary query is
            // added so the reply shows the cost of posting.
            reqMsg.cmd_list.Add(new ReqStructDancingHall.RegisterBoard(pMsg, pColor, pPictureData));
            reqMsg.cmd_list.Add(new ReqStructUser.Monetary (true,true,true,true,true));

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
                // The callback gets the last post sequence only on full success, and null for
                // either kind of error.
                pCallback( new cBoardLastSeq(result.serverRaw));
            });
        }

        // ============================================================
        // 사연 보드 신고 요청.
        // ============================================================
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void BoardReport(long pSeq, int pReason, OnCompleteResult pCallback)
        {
            var reqMsg = NetManager.GetMsgHolder(true);
            reqMsg.cmd_list.Add(new ReportBoard(pSeq, pReason));

            // The reply is never inspected: the automatic response is always switched off and the
            // callback always gets null, whatever the outcome.
            NetManager.BeginNCustomApply( reqMsg, (result)=>{
                result.AutoResponseOff();
                pCallback(null);
            });        
        }
    }//end of class NetManager
}//end of namespace GameLib
