/*
 * Sends costume, item, battle party and ticket requests through the shared NetManager. Each method
 * gets a holder from GetMsgHolder(true), adds one or more commands to its cmd_list, and passes it
 * to BeginNCustomApply with a lambda that receives the error code and the reply blocks. The
 * lambdas read reply blocks by index, so the order in which commands are added decides which index
 * holds which answer. The purchase, battle party list, battle party reset and ticket requests also
 * add a Monetary command with all five flags true. Lambdas that return lists hand back empty lists
 * on error and use empty arrays when a field converts to null.
 */
using System.Collections.Generic;
using static GameLib.NetMsg.NetMsgReq;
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
        // 아이템 목록 요청 ( Pack, Costume, uplimit , Limit item check)
        // ============================================================
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void CostumeItemRequest(int pType, List<string> pReqItemList, OnResultCostumeItem pCallback)
        {
            var reqMsg = NetManager.GetMsgHolder(true);
            // A single LIST command, so its answer is block 0, which the lambda reads.
            reqMsg.cmd_list.Add(new ReqStructItem.LIST(pType, pReqItemList));

            NetManager.BeginNCustomApply( reqMsg, (ErrorCode pErCode, List<NetMsg.NetMsgRes.NetMsgResBlock> pCmdList)=>{
                if( pErCode != ErrorCode.CLEAR ) {
                    // On an error an empty list is passed instead of null, so the caller sees an
                    // empty list.
                    pCallback( pErCode, new List<NetData.CostumeItemProduct>());
                    return;
                }
                // A missing "product_list" converts to null, and the ?? turns it into an empty
                // array, so the caller gets an empty list rather than an exception.
                pCallback( pErCode, new List<NetData.CostumeItemProduct>(pCmdList[0].ConvertToInData<NetData.CostumeItemProduct[]>("product_list") ?? new NetData.CostumeItemProduct[0]));
            });
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void CostumeItemPurchase(string pPeriod, string pItemId, int pType, int pPriceR, int pPriceD, long pSeq, OnResultCostumePurchase pCallback)
        {
            var reqMsg = NetManager.GetMsgHolder(true);

            // BUY takes the item id before the period, while this method's parameters take the
            // period first, so the two arguments are swapped on purpose.
            reqMsg.cmd_list.Add( new ReqStructItem.BUY (pItemId, pPeriod, pType, pPriceR, pPriceD, pSeq));
            // Added after BUY, so its answer is block 1 and the inventory is read within the same
            // round trip as the purchase.
            reqMsg.cmd_list.Add( new Command (CMD.get_item_list.ToString()));
            // The Monetary answer would be block 2, which the lambda never reads.
            reqMsg.cmd_list.Add( new ReqStructUser.Monetary (true,true, true, true, true));

            NetManager.BeginNCustomApply( reqMsg, (ErrorCode pErCode, List<NetMsg.NetMsgRes.NetMsgResBlock> pCmdList)=>{
                if( pErCode != ErrorCode.CLEAR) {
                    pCallback( pErCode, new List<NetData.CostumeItem>());
                    return ;
                }
                // The refreshed inventory is the get_item_list block, second in the request.
                pCallback( pErCode, new List<NetData.CostumeItem>(pCmdList[1].ConvertToInData<NetData.CostumeItem[]>("item_list") ?? new NetData.CostumeItem[0]));
            });
        }

        // ============================================================
        // 아이템 리스트 업데이트
        // ============================================================
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void CostumeItemRefresh(OnCompleteResult pCallback )
        {
            var reqMsg = NetManager.GetMsgHolder(true);

            // The item list is asked for, but its block is dropped here.
            reqMsg.cmd_list.Add(new Command(CMD.get_item_list.ToString()));

            NetManager.BeginNCustomApply( reqMsg, (ErrorCode pErCode, List<NetMsg.NetMsgRes.NetMsgResBlock> pCmdList)=>{
                // The caller gets only the reply's error code.
                pCallback(pErCode);
            });
        }

        // 배틀파티 목록
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void ReqInqueryBattlePartyResetList(OnResultBattlePartyResetInfo pCallback)
        {
            var reqMsg = NetManager.GetMsgHolder(true);
            reqMsg.cmd_list.Add(new Command(CMD.get_item_battleparty_info.ToString()));
            // Block 1 holds the Monetary answer, which is not read below.
            reqMsg.cmd_list.Add(new ReqStructUser.Monetary(true, true, true, true, true));
            NetManager.BeginNCustomApply( reqMsg, (ErrorCode pErCode, List<NetMsg.NetMsgRes.NetMsgResBlock> pCmdList)=>{
                // An error yields three empty lists, never null.
                if( pErCode != ErrorCode.CLEAR) {
                    pCallback(pErCode, new List<string>(), new List<string>(), new List<string>());
                    return;
                }

                // All three tag lists come from the first block, under "list", "fbt_list" and
                // "cbt_list".
                pCallback(pErCode, new List<string>(pCmdList[0].ConvertToInData<string[]>("list") ?? new string[0]),
                    new List<string>(pCmdList[0].ConvertToInData<string[]>("fbt_list") ?? new string[0]),
                    new List<string>(pCmdList[0].ConvertToInData<string[]>("cbt_list") ?? new string[0]));
            });
        }

        // 배틀파티 초기화
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void ReqBattlePartyResest(List<string> pResetList, int pResetPrice, OnCompleteResult pCallback){
            var reqMsg = NetManager.GetMsgHolder(true);
            // The list of entries to reset and the price go out together in one command, followed
            // by the Monetary command.
            reqMsg.cmd_list.Add(new ReqStructItem.ReqBattlePartyReset(pResetList, pResetPrice));
            reqMsg.cmd_list.Add(new ReqStructUser.Monetary(true, true, true, true, true));
            NetManager.BeginNCustomApply( reqMsg, (ErrorCode pErCode, List<NetMsg.NetMsgRes.NetMsgResBlock> pCmdList)=>{
                // Every outcome goes to the caller as the reply's error code.
                pCallback(pErCode);
            });
        }

        // ============================================================
        // 티켓 구매
        // ============================================================
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void PurchaseTicket(string pTicketId, int pQty, OnCompleteResult pCallback){
            var reqMsg = NetManager.GetMsgHolder(true);
            // One purchase command with ticket id and quantity; no reply block is parsed, so
            // callers needing new balances must read them elsewhere.
            reqMsg.cmd_list.Add(new ReqStructItem.PurchaseTicket(pTicketId, pQty));
            reqMsg.cmd_list.Add(new ReqStructUser.Monetary(true, true, true, true, true));
            NetManager.BeginNCustomApply( reqMsg, (ErrorCode pErCode, List<NetMsg.NetMsgRes.NetMsgResBlock> pCmdList)=>{
                // Success and every error are reported with the reply's error code.
                pCallback(pErCode);
            });
        }
    }//end of class NetManger
}//end of namespace GameLib
