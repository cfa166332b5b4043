/*
 * Wraps garden and deco server calls as static requests. Each one fills a message holder from
 * GetMsgHolder(true) with commands in cmd_list, sends it through BeginNCustomApply, and passes the
 * outcome to a caller-supplied callback. The response delegate receives an error code plus a list
 * of result blocks, and block i is read as the reply to the i-th command added, so the order of
 * the Add calls fixes which index holds which data. Payloads are read only when the code is
 * ErrorCode.CLEAR; otherwise the callback gets an empty list, null or a blank object, depending on
 * the method. Several requests append a Monetary command, and some a user energy or coupon
 * command, after the main one; those extra blocks are never read here.
 */
using UnityEngine;
using System.Collections.Generic;
using static GameLib.NetMsg;
using static GameLib.NetMsg.Request;


namespace GameLib
{
    public partial class NetManager : SingletonWithMono<NetManager>
    {

        /// <summary>
        /// Sends two InqueryGardenFriends commands, "fam" then "help", in one message, so a single
        /// round trip fills both lists. On any code other than CLEAR, both lists passed to the
        /// callback are new empty lists rather than null.
        /// </summary>
        public static void ReqInqueryGardenFriends(OnResultGardenFriends pCallback)
        {
            NetMsg.Request.Msg msg = GetMsgHolder(true);
            msg.cmd_list.Add(new NetMsg.Request.ReqStructGarden.InqueryGardenFriends("fam"));
            msg.cmd_list.Add(new NetMsg.Request.ReqStructGarden.InqueryGardenFriends("help"));

            // Reordering the two Add calls above would swap which list the callback receives as
            // its second and third argument, because the blocks are read by position.
            BeginNCustomApply(msg,
            delegate (ErrorCode pErCode, List<NetMsgRes.NetMsgResBlock> pCmdList)
            {
                // Block 0 answers the fam list, block 1 the helper list.
                pCallback(pErCode, pErCode == ErrorCode.CLEAR ? pCmdList[0].ConvertToInData<List<NetData.Friend>>("user_list") : new List<NetData.Friend>(), pErCode == ErrorCode.CLEAR ? pCmdList[1].ConvertToInData<List<NetData.Friend>>("user_list") : new List<NetData.Friend>());
            });
        }

        //L#####################################################################
        //L개인 정원
        //L#####################################################################

        public static void ReqGardenBuyAcc(string pID, int pPriceR, int pPriceD, int pX, int pY, int pWidth, int pHeight, OnCompleteResult pCallback)
        {
            // Buys accessory pID with both prices and its placement rectangle. The callback gets
            // only the error code, and neither returned block is read in this delegate.
            NetMsg.Request.Msg msg = GetMsgHolder(true);
            msg.cmd_list.Add(new NetMsg.Request.ReqStructGarden.ReqBuyAccessory(pID, pPriceR, pPriceD, pX, pY, pWidth, pHeight));
            // Monetary is added after the purchase command, so the purchase reply stays at block 0
            // and the same round trip also carries the Monetary reply.
            msg.cmd_list.Add(new NetMsg.Request.ReqStructUser.Monetary(true, true, true, true, true));

            BeginNCustomApply(msg,
            delegate (ErrorCode pErCode, List<NetMsgRes.NetMsgResBlock> pCmdList)
            {
                pCallback(pErCode);
            });
        }




        /// <summary>
        /// Harvests one product by its sequence number and passes on block 0's obtain_list. On
        /// failure the callback gets null, unlike the friend and product requests, which fall back
        /// to empty lists, so callers must null-check.
        /// </summary>
        public static void ReqGardenFlowerHarvest(int pProdSeq, OnResultGardenHarvest pCallback)
        {
            NetMsg.Request.Msg msg = GetMsgHolder(true);
            msg.cmd_list.Add(new NetMsg.Request.ReqStructGarden.ReqGardenHarvest(pProdSeq));
            msg.cmd_list.Add(new NetMsg.Request.ReqStructUser.Monetary(true, true, true, true, true));
            // The energy command is added third, passing the CMD name as a string. Its reply lands
            // at index 2 and is not read here.
            msg.cmd_list.Add(new NetMsg.Request.NoParam.Command(CMD.get_user_energy.ToString()));

            BeginNCustomApply(msg,
            delegate (ErrorCode pErCode, List<NetMsgRes.NetMsgResBlock> pCmdList)
            {
                pCallback(pErCode, pErCode == ErrorCode.CLEAR ? pCmdList[0].ConvertToInData<List<NetData.ObtainObj>>("obtain_list") : null);
            });
        }




        /// <summary>
        /// Follows ReqGardenFlowerHarvest but uses ReqGardenHarvestFunc and omits the energy
        /// command, so the reply has two blocks. obtain_list is still read from block 0 and is null
        /// on failure.
        /// </summary>
        public static void ReqGardenAccHarvest(int pProdSeq, OnResultGardenHarvestFunc pCallback)
        {
            NetMsg.Request.Msg msg = GetMsgHolder(true);
            msg.cmd_list.Add(new NetMsg.Request.ReqStructGarden.ReqGardenHarvestFunc(pProdSeq));
            msg.cmd_list.Add(new NetMsg.Request.ReqStructUser.Monetary(true, true, true, true, true));

            BeginNCustomApply(msg,
            delegate (ErrorCode pErCode, List<NetMsgRes.NetMsgResBlock> pCmdList)
            {
                pCallback(pErCode, pErCode == ErrorCode.CLEAR ? pCmdList[0].ConvertToInData<List<NetData.ObtainObj>>("obtain_list") : null);
            });
        }

        /// <summary>
        /// Helps a friend's product, identified by the friend's long sequence and the product's int
        /// sequence. The callback gets block 0's product_list, or an empty list when the code is
        /// not CLEAR.
        /// </summary>
        public static void ReqGardenHelp(long pFrSeq, int pProdSeq, OnResultGardenProduct pCallback)
        {
            NetMsg.Request.Msg msg = GetMsgHolder(true);
            msg.cmd_list.Add(new NetMsg.Request.ReqStructGarden.ReqGardenHelp(pFrSeq, pProdSeq));

            BeginNCustomApply(msg,
            delegate (ErrorCode pErCode, List<NetMsgRes.NetMsgResBlock> pCmdList)
            {
                pCallback(pErCode, pErCode == ErrorCode.CLEAR ? pCmdList[0].ConvertToInData<List<NetData.GardenProduct>>("product_list") : new List<NetData.GardenProduct>());
            });
        }


        /// <summary>
        /// Sells pAmount of flower pID and hands block 0's obtain_list to the callback, or null
        /// when the code is not CLEAR.
        /// </summary>
        public static void ReqGardenFlowerSell(string pID, int pAmount, OnResultGardenItemSell pCallback)
        {
            NetMsg.Request.Msg msg = GetMsgHolder(true);
            msg.cmd_list.Add(new NetMsg.Request.ReqStructGarden.ReqSellFlower(pID, pAmount));
            msg.cmd_list.Add(new NetMsg.Request.ReqStructUser.Monetary(true, true, true, true, true));

            BeginNCustomApply(msg,
            delegate (ErrorCode pErCode, List<NetMsgRes.NetMsgResBlock> pCmdList)
            {
                pCallback(pErCode, pErCode == ErrorCode.CLEAR ? pCmdList[0].ConvertToInData<List<NetData.ObtainObj>>("obtain_list") : null);
            });
        }



        /// <summary>
        /// pSeqs is copied with ToArray before queuing, so later edits to the caller's list do not
        /// reach the command; a null list throws here before anything is sent. ReqSetFertilizer
        /// takes the sequences before the fertilizer value, while the couple version below takes
        /// them in the reverse order.
        /// </summary>
        public static void ReqGardenSetFertilizer(int pFert, List<int> pSeqs, OnCompleteResult pCallback)
        {
            NetMsg.Request.Msg msg = GetMsgHolder(true);
            msg.cmd_list.Add(new NetMsg.Request.ReqStructGarden.ReqSetFertilizer(pSeqs.ToArray(), pFert));

            BeginNCustomApply(msg,
            delegate (ErrorCode pErCode, List<NetMsgRes.NetMsgResBlock> pCmdList)
            {
                pCallback(pErCode);
            });
        }




        /// <summary>
        /// Fetches open_garden_list with a parameterless command; on failure the callback gets null
        /// rather than an empty list.
        /// </summary>
        public static void ReqInqueryGardenOpenArea(OnResultGardenOpenArea pCallback)
        {
            NetMsg.Request.Msg msg = GetMsgHolder(true);
            msg.cmd_list.Add(new NetMsg.Request.NoParam.Command(CMD.get_garden_open_garden_list.ToString()));

            BeginNCustomApply(msg,
            delegate (ErrorCode pErCode, List<NetMsgRes.NetMsgResBlock> pCmdList)
            {
                pCallback(pErCode, pErCode == ErrorCode.CLEAR ? pCmdList[0].ConvertToInData<List<NetData.OpenGardenInfo>>("open_garden_list") : null);
            });
        }





        /// <summary>
        /// Removes the garden item with sequence pSeq and reports only the error code.
        /// </summary>
        public static void ReqGardenRemoveItem(int pSeq, OnCompleteResult pCallback)
        {
            NetMsg.Request.Msg msg = GetMsgHolder(true);
            msg.cmd_list.Add(new NetMsg.Request.ReqStructGarden.ReqRemoveItem(pSeq));

            BeginNCustomApply(msg,
            delegate (ErrorCode pErCode, List<NetMsgRes.NetMsgResBlock> pCmdList)
            {
                pCallback(pErCode);
            });
        }

        /// <summary>
        /// Opens the garden area at (pX, pY) and refreshes currency in the same message; only the
        /// error code reaches the callback.
        /// </summary>
        public static void ReqGardenOpenArea(int pX, int pY, OnCompleteResult pCallback)
        {
            NetMsg.Request.Msg msg = GetMsgHolder(true);
            msg.cmd_list.Add(new NetMsg.Request.ReqStructGarden.ReqGardenOpen(pX, pY));
            msg.cmd_list.Add(new NetMsg.Request.ReqStructUser.Monetary(true, true, true, true, true));

            BeginNCustomApply(msg,
            delegate (ErrorCode pErCode, List<NetMsgRes.NetMsgResBlock> pCmdList)
            {
                pCallback(pErCode);
            });
        }

        /// <summary>
        /// Applies tonic pTonic to the products in pSeqs at the given price pair. The updated
        /// product_list comes from block 0, or an empty list on failure.
        /// </summary>
        public static void ReqGardenNutrient(int[] pSeqs, int pTonic, int pPriceR, int pPriceD, OnResultGardenProduct pCallback)
        {
            NetMsg.Request.Msg msg = GetMsgHolder(true);
            msg.cmd_list.Add(new NetMsg.Request.ReqStructGarden.ReqSetNutrient(pSeqs, pTonic, pPriceR, pPriceD));
            msg.cmd_list.Add(new NetMsg.Request.ReqStructUser.Monetary(true, true, true, true, true));

            BeginNCustomApply(msg,
            delegate (ErrorCode pErCode, List<NetMsgRes.NetMsgResBlock> pCmdList)
            {
                pCallback(pErCode, pErCode == ErrorCode.CLEAR ? pCmdList[0].ConvertToInData<List<NetData.GardenProduct>>("product_list") : new List<NetData.GardenProduct>());
            });
        }



        /// <summary>
        /// Moves item pSeq, with id pItemID, to (pX, pY); only the error code reaches the callback.
        /// </summary>
        public static void ReqGardenItemChangePosition(int pSeq, string pItemID, int pX, int pY, OnCompleteResult pCallback)
        {
            NetMsg.Request.Msg msg = GetMsgHolder(true);
            msg.cmd_list.Add(new NetMsg.Request.ReqStructGarden.ReqItemChangePosition(pSeq, pItemID, pX, pY));

            BeginNCustomApply(msg,
            delegate (ErrorCode pErCode, List<NetMsgRes.NetMsgResBlock> pCmdList)
            {
                pCallback(pErCode);
            });
        }

        /// <summary>
        /// Sends item pSeq back to the box and reports only the error code.
        /// </summary>
        public static void ReqGardenAccToBox(int pSeq, OnCompleteResult pCallback)
        {
            NetMsg.Request.Msg msg = GetMsgHolder(true);
            msg.cmd_list.Add(new NetMsg.Request.ReqStructGarden.ReqAccToBox(pSeq));

            BeginNCustomApply(msg,
            delegate (ErrorCode pErCode, List<NetMsgRes.NetMsgResBlock> pCmdList)
            {
                pCallback(pErCode);
            });
        }

        /// <summary>
        /// Places accessory pID on the tile at (pX, pY). It takes a string id, while the box, move
        /// and remove requests take an int sequence.
        /// </summary>
        public static void ReqGardenAccToTile(string pID, int pX, int pY, OnCompleteResult pCallback)
        {
            NetMsg.Request.Msg msg = GetMsgHolder(true);
            msg.cmd_list.Add(new NetMsg.Request.ReqStructGarden.ReqAccToTile(pID, pX, pY));

            BeginNCustomApply(msg,
            delegate (ErrorCode pErCode, List<NetMsgRes.NetMsgResBlock> pCmdList)
            {
                pCallback(pErCode);
            });
        }

        /// <summary>
        /// Requests the garden time with a parameterless command. The callback sees only the error
        /// code, and the result block is not read in this delegate.
        /// </summary>
        public static void ReqInqueryGardenTimeInfo(OnCompleteResult pCallback)
        {
            NetMsg.Request.Msg msg = GetMsgHolder(true);
            msg.cmd_list.Add(new NetMsg.Request.NoParam.Command(CMD.get_garden_time.ToString()));

            BeginNCustomApply(msg,
            delegate (ErrorCode pErCode, List<NetMsgRes.NetMsgResBlock> pCmdList)
            {
                pCallback(pErCode);
            });
        }

        /// <summary>
        /// Plants everything with one parameterless command and returns block 0's product_list, or
        /// an empty list on failure.
        /// </summary>
        public static void ReqGardenPlantAll(OnResultGardenProduct pCallback)
        {
            NetMsg.Request.Msg msg = GetMsgHolder(true);
            msg.cmd_list.Add(new NetMsg.Request.NoParam.Command(CMD.set_garden_put_crop_all.ToString()));

            BeginNCustomApply(msg,
            delegate (ErrorCode pErCode, List<NetMsgRes.NetMsgResBlock> pCmdList)
            {
                pCallback(pErCode, pErCode == ErrorCode.CLEAR ? pCmdList[0].ConvertToInData<List<NetData.GardenProduct>>("product_list") : new List<NetData.GardenProduct>());
            });
        }






        //L#####################################################################
        //L연인 정원
        //L#####################################################################

        public static void ReqInqueryCoupleGardenVisit(int pX, int pY, OnResultGardenProduct pCallback)
        {
            // Queries the couple garden status for cell (pX, pY) and returns block 0's
            // product_list, or an empty list on failure.
            NetMsg.Request.Msg msg = GetMsgHolder(true);
            msg.cmd_list.Add(new NetMsg.Request.ReqStructGarden.InqueryCoupleGardenStatus(pX, pY));

            BeginNCustomApply(msg,
            delegate (ErrorCode pErCode, List<NetMsgRes.NetMsgResBlock> pCmdList)
            {
                pCallback(pErCode, pErCode == ErrorCode.CLEAR ? pCmdList[0].ConvertToInData<List<NetData.GardenProduct>>("product_list") : new List<NetData.GardenProduct>());
            });
        }




        /// <summary>
        /// The couple version passes the fertilizer first and the copied sequence array second.
        /// Unlike the personal ReqGardenSetFertilizer, it returns the updated product_list, which
        /// is empty on failure.
        /// </summary>
        public static void ReqCoupleGardenSetFertilizer(int pFert, List<int> pSeqs, OnResultGardenProduct pCallback)
        {
            NetMsg.Request.Msg msg = GetMsgHolder(true);
            msg.cmd_list.Add(new NetMsg.Request.ReqStructGarden.ReqCoupleSetFertilizer(pFert, pSeqs.ToArray()));

            BeginNCustomApply(msg,
            delegate (ErrorCode pErCode, List<NetMsgRes.NetMsgResBlock> pCmdList)
            {
                pCallback(pErCode, pErCode == ErrorCode.CLEAR ? pCmdList[0].ConvertToInData<List<NetData.GardenProduct>>("product_list") : new List<NetData.GardenProduct>());
            });
        }

        /// <summary>
        /// Marks product pProductSeq as helped and returns block 0's product_list, or an empty list
        /// on failure.
        /// </summary>
        public static void ReqGardenHelped(int pProductSeq, OnResultGardenProduct pCallback)
        {
            NetMsg.Request.Msg msg = GetMsgHolder(true);
            msg.cmd_list.Add(new NetMsg.Request.ReqStructGarden.ReqGardenHelped(pProductSeq));

            BeginNCustomApply(msg,
            delegate (ErrorCode pErCode, List<NetMsgRes.NetMsgResBlock> pCmdList)
            {
                pCallback(pErCode, pErCode == ErrorCode.CLEAR ? pCmdList[0].ConvertToInData<List<NetData.GardenProduct>>("product_list") : new List<NetData.GardenProduct>());
            });
        }






        //=====================================================================================================
        //L덱코아이템
        //=====================================================================================================


        public static void ReqDecoProductList(MainUIDefault pDefaultPage, OnResultGetDecoItem pCallback)
        {
            // Asks for the deco product list, the special nice ranks and the caller's score rank
            // in one message. The loader is shown here, but this delegate never hides it. The
            // callback receives no error code, so a failure appears only as two empty lists and a
            // null rank.
            UISceneController.Instance.TCPLoader(true);

            NetMsg.Request.Msg msg = GetMsgHolder(true);
            msg.cmd_list.Add(new NetMsg.Request.NoParam.Command(CMD.get_deco_product_list));
            msg.cmd_list.Add(new NetMsg.Request.NoParam.Command(CMD.get_deco_special));
            msg.cmd_list.Add(new NetMsg.Request.NoParam.Command(CMD.get_deco_score_my_rank));

            BeginNCustomApply(msg,
            delegate (ErrorCode pErCode, List<NetMsgRes.NetMsgResBlock> pCmdList)
            {
                // Block 0 is read as product_list, block 1 as nice_ranks and block 2 as
                // score_rank, matching the order of the three Add calls above.
                pCallback(pErCode == ErrorCode.CLEAR ? pCmdList[0].ConvertToInData<List<NetData.DecoItemProduct>>("product_list") : new List<NetData.DecoItemProduct>(), pErCode == ErrorCode.CLEAR ? pCmdList[1].ConvertToInData<List<string>>("nice_ranks") : new List<string>(), pErCode == ErrorCode.CLEAR ? pCmdList[2].ConvertToInData<NetData.DecoScoreMarkRank>("score_rank") : null);
            });
        }

        public static void ReqSetDecoBuy(int pPrcie_r, int pPrice_d, DecoShopParam pParam, string pOwnsDecoId, int pCouponSeq, OnResultBuyDecoItem pCallback)
        {
            // Changes or buys a single deco using the price pair, shop parameters, the owned deco
            // id and a coupon sequence. The coupon list is requested third so the same response
            // also refreshes it.
            UISceneController.Instance.TCPLoader(true);
            NetMsg.Request.Msg msg = GetMsgHolder(true);
            msg.cmd_list.Add(new NetMsg.Request.ReqStructDeco.InquerySetDecoChange(pParam, pOwnsDecoId, pCouponSeq, pPrcie_r, pPrice_d));
            msg.cmd_list.Add(new NetMsg.Request.ReqStructUser.Monetary(true, true, true, true, true));
            msg.cmd_list.Add(new NetMsg.Request.NoParam.Command(CMD.get_user_coupons));

            BeginNCustomApply(msg,
            delegate (ErrorCode pErCode, List<NetMsgRes.NetMsgResBlock> pCmdList)
            {
                // The ?? guarantees the callback a non-null Deco: a failed request, or a null
                // converted value, becomes a new empty NetData.Deco.
                pCallback(pErCode, (pErCode == ErrorCode.CLEAR ? pCmdList[0].ConvertToInData<NetData.Deco>("deco") : null) ?? new NetData.Deco());
            });
        }












        public static void ReqSetDecoPackBuy(int pPrcie_r, int pPrice_d, List<UIHelper.PartsCostume> pParts, List<string> pDecoIds, List<int> pCoupons, OnResultBuyDecoItem pCallback)
        {
            // Pack version of ReqSetDecoBuy, taking lists of parts, deco ids and coupons. It uses
            // the same command order and the same non-null Deco fallback.
            UISceneController.Instance.TCPLoader(true);

            NetMsg.Request.Msg msg = GetMsgHolder(true);
            msg.cmd_list.Add(new NetMsg.Request.ReqStructDeco.InquerySetDecoPackChange(pParts, pDecoIds, pCoupons, pPrcie_r, pPrice_d));
            msg.cmd_list.Add(new NetMsg.Request.ReqStructUser.Monetary(true, true, true, true, true));
            msg.cmd_list.Add(new NetMsg.Request.NoParam.Command(CMD.get_user_coupons));

            BeginNCustomApply(msg,
            delegate (ErrorCode pErCode, List<NetMsgRes.NetMsgResBlock> pCmdList)
            {
                pCallback(pErCode, (pErCode == ErrorCode.CLEAR ? pCmdList[0].ConvertToInData<NetData.Deco>("deco") : null) ?? new NetData.Deco());
            });
        }




        public static void ReqSetDecoSpecial(string pNice_s, OnResultSetSpecialDecoItem pCallback)
        {
            // Sets the special deco pNice_s. On success, the shared NetManager.user.deco is
            // overwritten with Copy before the callback runs, so the callback already sees the
            // updated user state. The callback gets only the deco, which is null on failure.
            UISceneController.Instance.TCPLoader(true);

            NetMsg.Request.Msg msg = GetMsgHolder(true);
            msg.cmd_list.Add(new NetMsg.Request.ReqStructDeco.InquerySetDecoSpecial(pNice_s));

            BeginNCustomApply(msg,
            delegate (ErrorCode pErCode, List<NetMsgRes.NetMsgResBlock> pCmdList)
            {
                NetData.Deco deco = pErCode == ErrorCode.CLEAR ? pCmdList[0].ConvertToInData<NetData.Deco>("deco") : null;
                // The null check leaves user.deco untouched when the request fails or returns no
                // deco.
                if (deco != null)
                    NetManager.user.deco.Copy(deco);
                pCallback(deco);
            });
        }
    }
}
