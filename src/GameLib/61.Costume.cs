using System.Collections.Generic;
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
using NetConstants;
using NetParser;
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
        public delegate void OnResultCostumeItem(cItemForSale pItem);
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void CostumeItemRequest(int pType, List<string> pReqItemList, OnResultCostumeItem pCallback)
        {
            var reqMsg = NetManager.GetMsgHolder(true);
            // pType and the id list pick which sale items come back.
            reqMsg.cmd_list.Add(new ReqStructItem.LIST(pType, pReqItemList));

            NetManager.BeginNCustomApply( reqMsg, (result)=>{
                if( result.serverRaw.IsParamError() ) {
                    // On a parameter error a default DonateRank is passed instead of null, with
                    // the same ITEM_LIST tag, so the caller sees an empty list.
                    pCallback( new cItemForSale{ nsdr=new NetStructItem.DonateRank(), reqName = RequestClass.ItemMake.ITEM_LIST});
                    result.AutoResponseOff();
                    return;
                }
                pCallback( new cItemForSale{ nsdr=new NetStructItem.DonateRank(result.serverRaw), reqName = RequestClass.ItemMake.ITEM_LIST});
            });
        }

        public delegate void OnResultCostumePurchase(string pReqName, bool pbTry);
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void CostumeItemPurchase(string pPeriod, string pItemId, int pType, int pPriceR, int pPriceD, long pSeq, OnResultCostumePurchase pCallback)
        {
            var reqMsg = NetManager.GetMsgHolder(true);

            // Buy, then refresh the item list, then re-read all balances, so one reply carries the
            // new inventory and money.
            reqMsg.cmd_list.Add( new ReqStructItem.BUY (pItemId, pPeriod, pType, pPriceR, pPriceD, pSeq));
            reqMsg.cmd_list.Add( new Command (CMD.get_item_list.ToString()));
            reqMsg.cmd_list.Add( new ReqStructUser.Monetary (true,true, true, true, true));

            NetManager.BeginNCustomApply( reqMsg, (result)=>{
                if( result.serverRaw.IsParamError()) {
                    // The bool only reports whether the parameters were accepted; a server-side
                    // result error still reports true.
                    pCallback( RequestClass.ItemMake.BUY_COSTUME, false);
                    result.AutoResponseOff();
                    return ;
                }
                pCallback( RequestClass.ItemMake.BUY_COSTUME, true);
            });
        }

        // ============================================================
        // 아이템 리스트 업데이트
        // ============================================================
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void CostumeItemRefresh(OnCompleteResult pCallback )
        {
            var reqMsg = NetManager.GetMsgHolder(true);

            reqMsg.cmd_list.Add(new Command(CMD.get_item_list.ToString()));

            NetManager.BeginNCustomApply( reqMsg, (result)=>{
                if( result.serverRaw.IsParamError()) {
                    // Both paths give the state of the get_item_list command; the error path only
                    // adds switching off the automatic response.
                    pCallback(result.serverRaw.CmdState(CMD.get_item_list));
                    result.AutoResponseOff();
                    return;
                }
                pCallback(result.serverRaw.CmdState(CMD.get_item_list));
            });
        }

        // 배틀파티 목록
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void ReqInqueryBattlePartyResetList(OnResultBattlePartyResetInfo pCallback)
        {
            var reqMsg = NetManager.GetMsgHolder(true);
            reqMsg.cmd_list.Add(new Command(CMD.get_item_battleparty_info.ToString()));
            reqMsg.cmd_list.Add(new ReqStructUser.Monetary(true, true, true, true, true));
            NetManager.BeginNCustomApply( reqMsg, (result)=>{
                if( result.serverRaw.IsParamError()) {
                    // A parameter error yields an empty ticket info object, but a server error
                    // yields null, so callers must handle both.
                    pCallback(new cBattlePartyResetInfo{ nspr=new NetStructItem.PurchaseTicket(), reqName = RequestClass.ItemMake.BATTLE_PARTY_RESET});
                    result.AutoResponseOff();
                    return;
                }

                if( result.serverRaw.IsResultError()) {
                    pCallback(null);
                    result.AutoResponseOff();
                    return;
                }
                pCallback(new cBattlePartyResetInfo{ nspr=new NetStructItem.PurchaseTicket(result.serverRaw), reqName = RequestClass.ItemMake.BATTLE_PARTY_RESET});
            });
        }

        // 배틀파티 초기화
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void ReqBattlePartyResest(List<string> pResetList, int pResetPrice, OnCompleteResult pCallback){
            var reqMsg = NetManager.GetMsgHolder(true);
            reqMsg.cmd_list.Add(new ReqStructItem.ReqBattlePartyReset(pResetList, pResetPrice));
            reqMsg.cmd_list.Add(new ReqStructUser.Monetary(true, true, true, true, true));
            NetManager.BeginNCustomApply( reqMsg, (result)=>{
                // Every outcome goes through CmdState, which is given the BATTLE_PARTY_RESET tag
                // marked with mark_error and a reset-failure code; the automatic response is left
                // on.
                pCallback(result.serverRaw.CmdState(CMD.cmd_null, RequestClass.ItemMake.BATTLE_PARTY_RESET|OnCompleteResult.mark_error, RspBattlePartyReset.ERRCODE_RESET_FAIL));
            });
        }

        // ============================================================
        // 티켓 구매
        // ============================================================
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void PurchaseTicket(string pTicketId, int pQty, OnCompleteResult pCallback){
            var reqMsg = NetManager.GetMsgHolder(true);
            reqMsg.cmd_list.Add(new ReqStructItem.PurchaseTicket(pTicketId, pQty));
            reqMsg.cmd_list.Add(new ReqStructUser.Monetary(true, true, true, true, true));
            NetManager.BeginNCustomApply( reqMsg, (result)=>{
                if( result.serverRaw.IsParamError()) {
                    // A parameter error is reported with the no-sale-item code under the
                    // PURCHASE_TICKET tag marked with mark_error.
                    pCallback(result.serverRaw.CmdState(CMD.cmd_null, RequestClass.ItemMake.PURCHASE_TICKET|OnCompleteResult.mark_error, RspPurchaseTicket.ERRCODE_NO_SALE_ITEM));
                    result.AutoResponseOff();
                    return;
                }

                if( result.serverRaw.IsResultError()) {
                    // A server error is reported with SEVER_ERROR, and success with REQ_NONE, both
                    // under the PURCHASE_TICKET tag.
                    pCallback(new OnCompleteResult(OnCompleteResult.SEVER_ERROR,RequestClass.ItemMake.PURCHASE_TICKET));
                    result.AutoResponseOff();
                    return;
                }

                pCallback(new OnCompleteResult(RequestClass.Empty.REQ_NONE, RequestClass.ItemMake.PURCHASE_TICKET));
            });
        }
    }//end of class NetManger
}//end of namespace GameLib
