using static GameLib.NetMsg.NetMsgReq;
using System.Collections.Generic;
using static GameLib.NetMsg.Request;
using static GameLib.NetMsg.Request.NoParam;
using static GameLib.NetMsg.Request.ReqStructUser;
using static GameLib.NetMsg.Request.ReqStructCostume;
using static GameLib.NetMsg.Request.ReqStructDancingHall;
using static GameLib.NetMsg.Request.ReqStructItem;
using GameLib;
using UnityEngine;
using System.Runtime.CompilerServices;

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
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void BoardHistoryRefresh(OnResultBoardHistory pCallback)
        {
            var reqMsg = NetManager.GetMsgHolder(true);
            reqMsg.cmd_list.Add( new Command(CMD.get_signboard_hist.ToString()));

            // On any error the callback gets an empty list, never null.
            NetManager.BeginNCustomApply( reqMsg, (ErrorCode pErCode, List<NetMsg.NetMsgRes.NetMsgResBlock> pCmdList)=>{
                if( pErCode != ErrorCode.CLEAR) {
                    pCallback(pErCode, new List<NetData.GlobalBoardObj>());
                    return;
                }
                pCallback(pErCode, new List<NetData.GlobalBoardObj>(pCmdList[0].ConvertToInData<NetData.GlobalBoardObj[]>("history") ?? new NetData.GlobalBoardObj[0]));
            });
        }

        // ============================================================
        // 내 댄싱 홀에 사연 등록
        // 색상선택  pColor, 이미지 등록
        // ============================================================
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void BoardRegister(string pMsg, int pColor, UnityEngine.Texture2D pPictureData, OnResultBoardRegister pCallback)
        {
            var reqMsg = NetManager.GetMsgHolder(true);
            // The picture texture goes with the message and colour index, and a Monetary query is
            // added so the reply shows the cost of posting.
            reqMsg.cmd_list.Add(new ReqStructDancingHall.RegisterBoard(pMsg, pColor, pPictureData));
            reqMsg.cmd_list.Add(new ReqStructUser.Monetary (true,true,true,true,true));

            NetManager.BeginNCustomApply( reqMsg, (ErrorCode pErCode, List<NetMsg.NetMsgRes.NetMsgResBlock> pCmdList)=>{
                // The queue order is -1 when unknown. On success it comes from the first block;
                // with the billboard-notice error the server puts the wait in its first message.
                int order = -1;
                if( pErCode == ErrorCode.CLEAR)
                    order = pCmdList[0].ConvertToInData<int>("queue_order");
                else if( pErCode == ErrorCode.ERROR_CHATTING_BILLBOARD_NOTICE_01)
                    order = int.Parse(pCmdList[0].messages[0]);
                pCallback(pErCode, order);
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

            // The reply body is never inspected; the callback gets only the error code.
            NetManager.BeginNCustomApply( reqMsg, (ErrorCode pErCode, List<NetMsg.NetMsgRes.NetMsgResBlock> pCmdList)=>{
                pCallback(pErCode);
            });        
        }
    }//end of class NetManager
}//end of namespace GameLib
