using UnityEngine;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using static GameLib.NetData;
using static GameLib.NetMsg;
using Msg = GameLib.NetMsg.Request.Msg;


namespace GameLib {
public partial class NetManager : SingletonWithMono<NetManager>
{
    #region ***** Inquery Lank

    [MethodImpl(MethodImplOptions.NoInlining)]
    public static void InQueryRankNiceTop5(string pNowSeason, OnResultNiceRankTOP5 pCallback)
    {
        Msg lMsg;

        lMsg = GetMsgHolder();
        // Each query takes a fresh holder from GetMsgHolder before commands are added to it.
        lMsg.cmd_list.Add(new Request.ReqStructRank.InQueryNiceRankTop5(pNowSeason));

#if FOREIGN_REQUEST_LAYER // these lines call a request layer found nowhere in src/; the #else lines go through NetManager.RequestHelpers.cs
        BeginNCustomApply(lMsg, delegate (CheckResult pResult) {
            // Each CustomApply pairs an assign type with the command whose result it reads; the
            // two must match the command put in the batch.
            CustomApply(pResult, pCallback, CUSTOM_ASSIGN_TYPE.NICE_TOP5, CMD.get_nice_rank_top5);
        });
#else
        BeginNCustomApply(lMsg, (ErrorCode pErCode, List<NetMsgRes.NetMsgResBlock> pCmdList) => {
            pCallback(pErCode, pErCode == ErrorCode.CLEAR ? pCmdList[0].Convert<InQueryNiceTop5>() : new InQueryNiceTop5());
        });
#endif
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public static void InQueryNiceRanking(int pReqPage, string pNowSeason, OnResultNiceRanking pCallback)
    {
        Msg lMsg;

        lMsg = GetMsgHolder();
        lMsg.cmd_list.Add(new Request.ReqStructRank.InQueryNiceRank(pReqPage, pNowSeason));

#if FOREIGN_REQUEST_LAYER // these lines call a request layer found nowhere in src/; the #else lines go through NetManager.RequestHelpers.cs
        BeginNCustomApply(lMsg, delegate (CheckResult pResult) {
            CustomApply(pResult, pCallback, CUSTOM_ASSIGN_TYPE.NICE_RANKING, CMD.get_nice_rank);
        });
#else
        BeginNCustomApply(lMsg, (ErrorCode pErCode, List<NetMsgRes.NetMsgResBlock> pCmdList) => {
            pCallback(pErCode, pErCode == ErrorCode.CLEAR ? pCmdList[0].Convert<InQueryNiceRanking>() : new InQueryNiceRanking());
        });
#endif
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public static void InQueryOwnNice(OnResultOwnNice pCallback)
    {
        Msg lMsg;

        lMsg = GetMsgHolder();
        lMsg.cmd_list.Add(new Request.NoParam.Command(CMD.get_my_nice.ToString()));

#if FOREIGN_REQUEST_LAYER // these lines call a request layer found nowhere in src/; the #else lines go through NetManager.RequestHelpers.cs
        BeginNCustomApply(lMsg, delegate (CheckResult pResult) {
            CustomApply(pResult, pCallback, CUSTOM_ASSIGN_TYPE.OWN_NICE, CMD.get_my_nice);
        });
#else
        BeginNCustomApply(lMsg, (ErrorCode pErCode, List<NetMsgRes.NetMsgResBlock> pCmdList) => {
            bool tOK = pErCode == ErrorCode.CLEAR;
            pCallback(pErCode, tOK ? pCmdList[0].ConvertToInData<int>("rank") : 0, tOK ? pCmdList[0].ConvertToInData<long>("accumulate") : 0, tOK ? pCmdList[0].ConvertToInData<int>("today") : 0, tOK ? pCmdList[0].ConvertToInData<int>("fs_enable") : 0);
        });
#endif
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public static void InQueryTodayMyFan(int pReqPage, OnResultNiceFans pCallback)
    {
        Msg lMsg;

        lMsg = GetMsgHolder();
        lMsg.cmd_list.Add(new Request.ReqStructRank.InQueryNiceFan(pReqPage));

#if FOREIGN_REQUEST_LAYER // these lines call a request layer found nowhere in src/; the #else lines go through NetManager.RequestHelpers.cs
        BeginNCustomApply(lMsg, delegate (CheckResult pResult) {
            CustomApply(pResult, pCallback, CUSTOM_ASSIGN_TYPE.NICE_FANS , CMD.get_my_fan);
        });
#else
        BeginNCustomApply(lMsg, (ErrorCode pErCode, List<NetMsgRes.NetMsgResBlock> pCmdList) => {
            pCallback(pErCode, pErCode == ErrorCode.CLEAR ? pCmdList[0].Convert<InQueryNiceFans>() : new InQueryNiceFans());
        });
#endif
    }


	[MethodImpl(MethodImplOptions.NoInlining)]
	public static void ReqSendFanService(long pToSeq, OnCompleteResult pCallback)
	{
		Msg	lMsg;

		lMsg = GetMsgHolder();
		lMsg.cmd_list.Add(new Request.ReqStructRank.SetFanService(pToSeq));

		//재화 갱신
		lMsg.cmd_list.Add(new Request.ReqStructUser.Monetary(true, true, true, true, true));		//코인, 아이템 갱신

		BeginNResultApply(lMsg, pCallback);
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	public static void ReqSendFanServiceALL(OnReultFanServiceAll pCallback)
	{
		Msg lMsg;

		lMsg = GetMsgHolder();
		// Sends fan service to every fan at once; currencies are refreshed after it in the same
		// batch.
		lMsg.cmd_list.Add(new Request.NoParam.Command(CMD.set_my_fan_service_bulk.ToString()));

		//재화 갱신
		lMsg.cmd_list.Add(new Request.ReqStructUser.Monetary(true, true, true, true, true));		//코인, 아이템 갱신

#if FOREIGN_REQUEST_LAYER // these lines call a request layer found nowhere in src/; the #else lines go through NetManager.RequestHelpers.cs
		BeginNCustomApply(lMsg, delegate (CheckResult pResult) {
			CustomApply(pResult, pCallback, CUSTOM_ASSIGN_TYPE.FAN_SERVICE_ALL, CMD.set_my_fan_service_bulk);
		});
#else
		BeginNCustomApply(lMsg, (ErrorCode pErCode, List<NetMsgRes.NetMsgResBlock> pCmdList) => {
			bool tOK = pErCode == ErrorCode.CLEAR;
			pCallback(pErCode, tOK ? pCmdList[0].ConvertToInData<int>("spent_dn") : 0, tOK ? pCmdList[0].ConvertToInData<List<long>>("to_users") : new List<long>());
		});
#endif
	}

	#endregion



	#region ***** Send Mail

	[MethodImpl(MethodImplOptions.NoInlining)]
    public static void SendMail(string pToNick, string pContents, string pCostumeID, OnResultSendMail pCallback)
    {
        Msg lMsg;

        lMsg = GetMsgHolder();
        // The costume id goes with the note, so a mail can carry an attached costume.
        lMsg.cmd_list.Add(new Request.ReqStructMail.Send(pToNick, pContents, pCostumeID));

#if FOREIGN_REQUEST_LAYER // these lines call a request layer found nowhere in src/; the #else lines go through NetManager.RequestHelpers.cs
        BeginNCustomApply(lMsg, delegate (CheckResult pResult) {
            CustomApply(pResult, pCallback, CUSTOM_ASSIGN_TYPE.SEND_MAIL, CMD.set_note_send);
        });
#else
        BeginNCustomApply(lMsg, (ErrorCode pErCode, List<NetMsgRes.NetMsgResBlock> pCmdList) => {
            pCallback(pErCode, pErCode == ErrorCode.CLEAR ? pCmdList[0].Convert<MailSendResult>() : null);
        });
#endif
    }
    #endregion


    #region ***** Send Mail

    [MethodImpl(MethodImplOptions.NoInlining)]
    public static void SendMailBoxRefresh(int pLastSeq, OnResultMailBox pCallback)
    {
        Msg lMsg;

        lMsg = GetMsgHolder();
        // The sent box and the received box share MailList and OnResultMailBox; only the command
        // and assign type tell them apart.
        lMsg.cmd_list.Add(new Request.ReqStructMail.MailList(CMD.get_note_send_list, pLastSeq));

#if FOREIGN_REQUEST_LAYER // these lines call a request layer found nowhere in src/; the #else lines go through NetManager.RequestHelpers.cs
        BeginNCustomApply(lMsg, delegate (CheckResult pResult) {
            CustomApply(pResult, pCallback, CUSTOM_ASSIGN_TYPE.MAIL_SEND_BOX, CMD.get_note_send_list);
        });
#else
        BeginNCustomApply(lMsg, (ErrorCode pErCode, List<NetMsgRes.NetMsgResBlock> pCmdList) => {
            bool tOK = pErCode == ErrorCode.CLEAR;
            pCallback(pErCode, tOK ? pCmdList[0].ConvertToInData<List<MailMsg>>("send_list") : new List<MailMsg>(), tOK ? pCmdList[0].ConvertToInData<int>("cnt") : -1);
        });
#endif
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public static void ReqMailProductsRefresh(int pType, List<string> pReqItemList, OnResultMailProducts pCallback)
    {
        Msg lMsg;
        lMsg = GetMsgHolder();
        // These three commands travel in one batch, and CMResultMailProducts carries both the
        // product list result and the fashion sale result.
        lMsg.cmd_list.Add(new Request.ReqStructCostume.ProductList());
        lMsg.cmd_list.Add(new Request.ReqStructItem.LIST(pType, pReqItemList));
        lMsg.cmd_list.Add(new Request.NoParam.Command(CMD.get_fashion_sale.ToString()));

#if FOREIGN_REQUEST_LAYER // these lines call a request layer found nowhere in src/; the #else lines go through NetManager.RequestHelpers.cs
        BeginNCustomApply(lMsg, delegate (CheckResult pResult) {
            Response.Custom.CMResultMailProducts lRes = (Response.Custom.CMResultMailProducts)pResult.res_cmd;

            // Both results overwrite the shared NetContext before the callback runs, so the
            // callback reads the freshly fetched sale and product lists.
            Env.env.NetContext.product_info.fashion_item_list = lRes.package_point_result.fashion_item_list;
            Env.env.NetContext.costume.prod_info_list = lRes.product_list_result.prod_info_list;

            pCallback((int)pResult.pID);
        });
#else
        BeginNCustomApply(lMsg, (ErrorCode pErCode, List<NetMsgRes.NetMsgResBlock> pCmdList) => {
            // Block 0 answers the costume product list (the sale badges), block 1 the item list.
            bool tOK = pErCode == ErrorCode.CLEAR;
            pCallback(pErCode, tOK ? pCmdList[0].Convert<BadgeSaleInfo>() : new BadgeSaleInfo(), tOK ? pCmdList[1].ConvertToInData<List<CostumeItemProduct>>("product_list") : new List<CostumeItemProduct>());
        });
#endif
    }
    #endregion



    #region ***** Recv Mail

    [MethodImpl(MethodImplOptions.NoInlining)]
    public static void RecvMailBoxRefresh(int pLastSeq, OnResultMailBox pCallback)
    {
        Msg lMsg;

        lMsg = GetMsgHolder();
        // pLastSeq is passed so the server returns mail following the last one the client holds.
        lMsg.cmd_list.Add(new Request.ReqStructMail.MailList(CMD.get_note_recv_list, pLastSeq));

#if FOREIGN_REQUEST_LAYER // these lines call a request layer found nowhere in src/; the #else lines go through NetManager.RequestHelpers.cs
        BeginNCustomApply(lMsg, delegate (CheckResult pResult) {
            CustomApply(pResult, pCallback, CUSTOM_ASSIGN_TYPE.MAIL_RECV_BOX, CMD.get_note_recv_list);
        });
#else
        BeginNCustomApply(lMsg, (ErrorCode pErCode, List<NetMsgRes.NetMsgResBlock> pCmdList) => {
            bool tOK = pErCode == ErrorCode.CLEAR;
            pCallback(pErCode, tOK ? pCmdList[0].ConvertToInData<List<MailMsg>>("recv_list") : new List<MailMsg>(), tOK ? pCmdList[0].ConvertToInData<int>("cnt") : -1);
        });
#endif
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public static void RecvFamBoxRefresh(int pLastSeq, OnResultMailBox pCallback)
    {
        Msg lMsg;

        lMsg = GetMsgHolder();
        // Family mail uses its own list command and assign type, but the same callback type as
        // normal mail.
        lMsg.cmd_list.Add(new Request.ReqStructMail.MailList(CMD.get_fam_note_recv_list, pLastSeq));

#if FOREIGN_REQUEST_LAYER // these lines call a request layer found nowhere in src/; the #else lines go through NetManager.RequestHelpers.cs
        BeginNCustomApply(lMsg, delegate (CheckResult pResult) {
            CustomApply(pResult, pCallback, CUSTOM_ASSIGN_TYPE.FAM_RECV_BOX, CMD.get_fam_note_recv_list);
        });
#else
        BeginNCustomApply(lMsg, (ErrorCode pErCode, List<NetMsgRes.NetMsgResBlock> pCmdList) => {
            bool tOK = pErCode == ErrorCode.CLEAR;
            pCallback(pErCode, tOK ? pCmdList[0].ConvertToInData<List<MailMsg>>("recv_list") : new List<MailMsg>(), tOK ? pCmdList[0].ConvertToInData<int>("cnt") : -1);
        });
#endif
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public static void RecvGiftBoxRefresh(int pLastSeq, string pOrder, OnResultGiftBox pCallback)
    {
        Msg lMsg;

        lMsg = GetMsgHolder();
        lMsg.cmd_list.Add(new Request.ReqStructMail.GiftList(CMD.get_gift_list, pLastSeq, pOrder));

        // A pending tutorial update rides along with the gift list request, so the progress is
        // saved without a separate call.
        if (GameConfiguration.Instance.IsTutoUpdate) {
            lMsg.cmd_list.Add(new Request.ReqStructConfig.ApplyTuto(GameConfiguration.Instance.TutoProgress));
        }

#if FOREIGN_REQUEST_LAYER // these lines call a request layer found nowhere in src/; the #else lines go through NetManager.RequestHelpers.cs
        BeginNCustomApply(lMsg, delegate (CheckResult pResult) {
            CustomApply(pResult, pCallback, CUSTOM_ASSIGN_TYPE.GIFT_BOX, CMD.get_gift_list);
        });
#else
        BeginNCustomApply(lMsg, (ErrorCode pErCode, List<NetMsgRes.NetMsgResBlock> pCmdList) => {
            bool tOK = pErCode == ErrorCode.CLEAR;
            // The tutorial step that rode along is saved now.
            if (tOK) GameConfiguration.Instance.IsTutoUpdate = false;
            pCallback(pErCode, tOK ? pCmdList[0].ConvertToInData<List<MailObtainObj>>("gift_list") : new List<MailObtainObj>(), tOK ? pCmdList[0].ConvertToInData<int>("cnt") : -1);
        });
#endif
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public static void ReadMail(int pSeq, OnCompleteResult pCallback)
    {
        Msg lMsg = GetMsgHolder();
        lMsg.cmd_list.Add(new Request.ReqStructMail.Read(CMD.set_note_read, pSeq));
        BeginNResultApply(lMsg, pCallback);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public static void ReadFamMail(int pSeq, OnCompleteResult pCallback)
    {
        Msg lMsg = GetMsgHolder();
        // Family mail has its own read command; the plain set_note_read would not mark it.
        lMsg.cmd_list.Add(new Request.ReqStructMail.Read(CMD.set_fam_note_read, pSeq));
        BeginNResultApply(lMsg, pCallback);
    }
    #endregion

    [MethodImpl(MethodImplOptions.NoInlining)]
    public static void DelMail(List<int> pDelteSeqs, OnCompleteResult pCallback)
    {
        Msg lMsg = GetMsgHolder();
        // All seqs in the list go in one delete command and one request.
        lMsg.cmd_list.Add(new Request.ReqStructMail.Delete(CMD.set_note_del, pDelteSeqs));
        BeginNResultApply(lMsg, pCallback);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public static void DelFamMail(List<int> pDelteSeqs, OnCompleteResult pCallback)
    {
        Msg lMsg = GetMsgHolder();
        // Family mail deletion uses its own command, separate from set_note_del.
        lMsg.cmd_list.Add(new Request.ReqStructMail.Delete(CMD.set_fam_note_del, pDelteSeqs));
        BeginNResultApply(lMsg, pCallback);
    }


	[MethodImpl(MethodImplOptions.NoInlining)]
	public static void ObtainGiftMail(int pGiftSeq, int pObtainAmount, bool pNeedObtainEN, string pOrder, List<SelectSbox> pSboxList, int pChangeGrade,OnResultObtain pCallback)
	{
		Msg lMsg;

		lMsg = GetMsgHolder();
		lMsg.cmd_list.Add(new Request.ReqStructMail.GiftObtain(pGiftSeq, pObtainAmount, pNeedObtainEN, pOrder, pSboxList));

		// 쿠폰 갱신 처리.
		lMsg.cmd_list.Add(new Request.NoParam.Command(CMD.get_user_coupons));

#if FOREIGN_REQUEST_LAYER // these lines call a request layer found nowhere in src/; the #else lines go through NetManager.RequestHelpers.cs
		BeginNCustomApply(lMsg, delegate (CheckResult pResult) {
			Response.Custom.CMResultObtain lRes = (Response.Custom.CMResultObtain)pResult.res_cmd;
			
			// The result list can hold several obtained gifts, so the requested one is found by
			// seq rather than by position.
			int lCount = lRes.result.obtain_gift_result_list.Count;
			for(int i =0 ; i < lCount ; i++ )
			{
				if (lRes.result.obtain_gift_result_list[i].seq == pGiftSeq)
				{
					// Only the gift whose seq matches pGiftSeq is checked; if its converted
					// msg_key1 equals "sp004", u_fashion_list is rebuilt from the locally held
					// fashion inventory before the callback runs.
					if( CoreUtility.getServerPureIDToClientID(lRes.result.obtain_gift_result_list[i].msg_key1) == "sp004")
					{
						// 쿠폰 선물을 사용 했다면.
						lRes.u_fashion_list = NetManager.FashionList.CoverUserInvenToList(Env.env.NetContext.fashion);

					}
				}
			}

			pCallback((int)pResult.pID);
		});
#else
		BeginNCustomApply(lMsg, (ErrorCode pErCode, List<NetMsgRes.NetMsgResBlock> pCmdList) => {
			// A grade change applies only the grade; other gifts are applied here, as no money refresh rides along.
			List<ObtainObj> tObtains = pErCode == ErrorCode.CLEAR && pChangeGrade <= 0 ? pCmdList[0].ConvertToInData<List<ObtainObj>>("obtain_list") : new List<ObtainObj>();
			if (pErCode == ErrorCode.CLEAR && pChangeGrade > 0) CustomApplyReciveUserGrade(pChangeGrade);
			CustomApplyObtain(tObtains);
			pCallback(pErCode, tObtains);
		});
#endif
	}


	[MethodImpl(MethodImplOptions.NoInlining)]
	public static void ReqExchangePayment(string pProductID, OnCompleteResult pCallback)
	{
		Msg lMsg;

		lMsg = GetMsgHolder();
		lMsg.cmd_list.Add(new Request.ReqStructInApp.ExchangeMonetary(pProductID));

		//재화 갱신
		lMsg.cmd_list.Add(new Request.ReqStructUser.Monetary(true,true,true,true,true));
		
		// Energy is fetched as well, since an exchange can change it along with the currencies.
		lMsg.cmd_list.Add(new Request.NoParam.Command(CMD.get_user_energy.ToString()));

#if FOREIGN_REQUEST_LAYER // these lines call a request layer found nowhere in src/; the #else lines go through NetManager.RequestHelpers.cs
		BeginNCustomApply(lMsg, delegate (CheckResult pResult) {
			// The result is matched on set_exchange_monetary, the command ExchangeMonetary sends.
			CustomApply(pResult, pCallback, CUSTOM_ASSIGN_TYPE.MONETARY_EXCHANGE, CMD.set_exchange_monetary);
		});
#else
		BeginNResultApply(lMsg, pCallback);
#endif
	}



	[MethodImpl(MethodImplOptions.NoInlining)]
	public static void ReqTsPrice(OnResultTsProductList pCallback)
	{
		Msg lMsg;

		lMsg = GetMsgHolder();

		lMsg.cmd_list.Add(new Request.NoParam.Command(CMD.get_ts_price.ToString()));

#if FOREIGN_REQUEST_LAYER // these lines call a request layer found nowhere in src/; the #else lines go through NetManager.RequestHelpers.cs
		BeginNCustomApply(lMsg, delegate (CheckResult pResult) {
			CustomApply(pResult, pCallback, CUSTOM_ASSIGN_TYPE.PRODUCT_TSPRICE, CMD.get_ts_price);
		});
#else
		BeginNCustomApply(lMsg, (ErrorCode pErCode, List<NetMsgRes.NetMsgResBlock> pCmdList) => {
			pCallback(pErCode, pErCode == ErrorCode.CLEAR ? pCmdList[0].ConvertToInData<List<TS_Product>>("prod_list") : new List<TS_Product>());
		});
#endif
	}


	[MethodImpl(MethodImplOptions.NoInlining)]
	public static void ReqPurchaseSecreatBox(string pProductID,List<SelectSbox> pSboxList,OnResultSecreatBox pCallback)
	{
		Msg lMsg;

		lMsg = GetMsgHolder();

		lMsg.cmd_list.Add(new Request.ReqStructInApp.SecretBoxPurchase(pProductID, pSboxList));
		
		//재화 갱신
		lMsg.cmd_list.Add(new Request.ReqStructUser.Monetary(true,true,true,true,true));
		// Energy is refreshed after the purchase in the same batch, next to the currencies.
		lMsg.cmd_list.Add(new Request.NoParam.Command(CMD.get_user_energy.ToString()));

		// The parsed result is not assigned here; the callback only receives the request id.
#if FOREIGN_REQUEST_LAYER // these lines call a request layer found nowhere in src/; the #else lines go through NetManager.RequestHelpers.cs
		BeginNCustomApply(lMsg, delegate (CheckResult pResult) {
			pCallback((int)pResult.pID);
		});
#else
		BeginNCustomApply(lMsg, (ErrorCode pErCode, List<NetMsgRes.NetMsgResBlock> pCmdList) => {
			pCallback(pErCode, pErCode == ErrorCode.CLEAR ? pCmdList[0].ConvertToInData<List<ObtainObj>>("obtain_list") : new List<ObtainObj>());
		});
#endif
	}


	[MethodImpl(MethodImplOptions.NoInlining)]
	public static void ReqPurchaseSurpriseProduct(string pID, OnCompleteResult pCallback)
	{
		Msg lMsg;

		lMsg = GetMsgHolder();

		lMsg.cmd_list.Add(new Request.ReqStructInApp.SurpriseProductPurchase(pID));

		//재화 갱신
		lMsg.cmd_list.Add(new Request.ReqStructUser.Monetary(true,true,true,true,true));

#if FOREIGN_REQUEST_LAYER // these lines call a request layer found nowhere in src/; the #else lines go through NetManager.RequestHelpers.cs
		BeginNCustomApply(lMsg, delegate (CheckResult pResult) {
			CustomApply(pResult, pCallback, CUSTOM_ASSIGN_TYPE.INAPP_SURPRICE_PRODUCT_PURCHASE, CMD.set_surprise_purchase);
		});
#else
		BeginNResultApply(lMsg, pCallback);
#endif
	}


	[MethodImpl(MethodImplOptions.NoInlining)]
	public static void ReqInquerySurpriseProduct(OnResultSurpriseProduct pCallback)
	{
		Msg lMsg = GetMsgHolder();
		lMsg.cmd_list.Add(new Request.NoParam.Command(CMD.get_surprise_list.ToString()));
#if FOREIGN_REQUEST_LAYER // these lines call a request layer found nowhere in src/; the #else lines go through NetManager.RequestHelpers.cs
		BeginNCustomApply(lMsg, delegate (CheckResult pResult) {
			CustomApply(pResult, pCallback, CUSTOM_ASSIGN_TYPE.INAPP_SURPRISE_PRODUCT_LIST, CMD.get_surprise_list);
		});
#else
		BeginNCustomApply(lMsg, (ErrorCode pErCode, List<NetMsgRes.NetMsgResBlock> pCmdList) => {
			pCallback(pErCode, pErCode == ErrorCode.CLEAR ? pCmdList[0].Convert<SurpriseProduct>() : new SurpriseProduct());
		});
#endif
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	public static void ReqInqueryPlusProduct(bool pIsReqInfo,int pPage, OnResultPlusProduct pCallback)
	{
		// The store build target goes into both plus-product commands, so the list and the info
		// are always asked for the same store.
		int lOS = (int)BuildConfiguration.BUILD_TARGET_STORE;

		Msg lMsg = GetMsgHolder();

		lMsg.cmd_list.Add(new Request.ReqStructInApp.InqueryPlusProductList(lOS, pPage));

		// The info command is added only on request; without it the batch holds just the page
		// list.
		if (pIsReqInfo)
		{
			lMsg.cmd_list.Add(new Request.ReqStructInApp.InqueryPlusProduct(lOS));
		}
		
		// Like the secret box purchase, only the request id is passed on and nothing is stored
		// here.
#if FOREIGN_REQUEST_LAYER // these lines call a request layer found nowhere in src/; the #else lines go through NetManager.RequestHelpers.cs
		BeginNCustomApply(lMsg, delegate (CheckResult pResult) {
			pCallback((int)pResult.pID);
		});
#else
		BeginNCustomApply(lMsg, (ErrorCode pErCode, List<NetMsgRes.NetMsgResBlock> pCmdList) => {
			// Block 0 holds the store list and the basic product (bp_*); block 1 the store info when asked.
			bool tOK = pErCode == ErrorCode.CLEAR;
			ObtainObj tBasic = new ObtainObj();
			tBasic.type = tOK ? pCmdList[0].ConvertToInData<string>("bp_type") ?? string.Empty : string.Empty;
			tBasic.id = tOK ? pCmdList[0].ConvertToInData<string>("bp_id") ?? string.Empty : string.Empty;
			tBasic.qty_days = tOK ? pCmdList[0].ConvertToInData<int>("bp_qty") : 0;
			pCallback(pErCode, tOK && pIsReqInfo ? pCmdList[1].Convert<PlusStoreInfo>() : null, tBasic, tOK ? pCmdList[0].ConvertToInData<List<PlusProduct>>("store_list") : null);
		});
#endif
	}


	[MethodImpl(MethodImplOptions.NoInlining)]
	public static void ReqPurchaseStoreProduct(string pPlusId,string pProdType,string pProdId, int pProdQty, string pBuyType, string pBuyId, int pBuyQty,OnCompleteResult pCallback)
	{
		Msg lMsg;

		lMsg = GetMsgHolder();

		lMsg.cmd_list.Add(new Request.ReqStructInApp.PlusProductPurchase(pPlusId, pProdType, pProdId, pProdQty, pBuyType, pBuyId, pBuyQty));

		//재화 갱신
		lMsg.cmd_list.Add(new Request.ReqStructUser.Monetary(true, true, true, true, true));

		BeginNResultApply(lMsg, pCallback);
	}


	[MethodImpl(MethodImplOptions.NoInlining)]
    public static void ReqGrowthPackageStatus(string pProductID, OnResultGrowthStatus pCallback)
    {
        Msg lMsg;
        lMsg = GetMsgHolder();
        lMsg.cmd_list.Add(new Request.ReqStructInApp.GrowthPackageStatus(pProductID));
		
#if FOREIGN_REQUEST_LAYER // these lines call a request layer found nowhere in src/; the #else lines go through NetManager.RequestHelpers.cs
		BeginNCustomApply(lMsg, delegate (CheckResult pResult) {
			Response.Custom.CMResultPackageStatus lRes = (Response.Custom.CMResultPackageStatus)pResult.res_cmd;

			// Copies gold_amount into gold for the first five repeat_to_lv entries so readers of
			// goods.gold see the amount the server sent; the list must hold at least five entries.
			for (int i = 0; i < 5; i++)
			{
				lRes.result.repeat_to_lv[i].goods.gold = lRes.result.repeat_to_lv[i].goods.gold_amount;
			}

			pCallback((int)pResult.pID);
		});
#else
		BeginNCustomApply(lMsg, (ErrorCode pErCode, List<NetMsgRes.NetMsgResBlock> pCmdList) => {
			pCallback(pErCode, pErCode == ErrorCode.CLEAR ? pCmdList[0].Convert<GrowthStatus>() : new GrowthStatus());
		});
#endif
	}
}
}
