using System;
using System.Collections.Generic;

using static GameLib.NetData;


using static GameLib.NetMsg.Request;


namespace GameLib
{
	public partial class NetManager : SingletonWithMono<NetManager>
	{
        #region (PC) Costume : Requests

        // The scene controller that shows the TCP loader; kept inside NetManager so the engine's
        // SceneManager stays visible everywhere else.
        static UISceneController SceneManager { get { return UISceneController.Instance; } }
        

        #region 닉네임 변경

        public static void UpdateUserNickName_NickTicket(int pGift_seq, string pNick, OnCompleteResult pCallback)
        {
            NetMsg.Request.Msg wMsgSet = NetManager.GetMsgHolder(true);

            wMsgSet.cmd_list.Add
            (
                new ReqStructUser.NickTicket
                (   
                    pGift_seq,
                    pNick
                )
            );

            // Queued after the nickname command so the balances reflect any ticket spent by the
            // rename. The five flags ask for every currency kind.
            wMsgSet.cmd_list.Add
            (
                new ReqStructUser.Monetary(true, true, true, true, true)
            );

            NetManager.BeginNCustomApply(wMsgSet, (ErrorCode te, List<NetMsg.NetMsgRes.NetMsgResBlock> pk) =>
            {
                SceneManager.TCPLoader(false);

                if (te == ErrorCode.CLEAR)
                    CustomApplyReciveUserNickName(pNick);

                if (pCallback != null)
                {
                    pCallback(te);
                }

                // The flag is cleared after the caller's callback runs, so the callback still sees
                // the value from before the request. It is cleared whatever the result, even on
                // failure.
                NetManager.IsNeedCostumeRefresh = false;
            });
        }

        #endregion

        #region 코스튬 시즌권 판매
        public static void SellTicket(string pKey, int pSellCnt, Action pCallback)
        {
            NetMsg.Request.Msg wMsgSet = NetManager.GetMsgHolder(true);

            wMsgSet.cmd_list.Add
            (
                new ReqStructUser.SellTicket(pKey, pSellCnt)
            );            

            // The loader is turned on here and off in the response. Other methods only turn it
            // off, so it is expected to be already on when they are called.
            UISceneController.Instance.TCPLoader(true);

            NetManager.BeginNCustomApply(wMsgSet, (ErrorCode te, List<NetMsg.NetMsgRes.NetMsgResBlock> pk) =>
            {
                UISceneController.Instance.TCPLoader(false);

                // The caller's Action takes no result, so it runs on success and failure alike and
                // cannot tell which happened.
#if FOREIGN_REQUEST_LAYER // these lines call a request layer found nowhere in src/; the #else lines go through NetManager.RequestHelpers.cs
                if (te == NetProtocols.NP_RES_DAT_SUCCESS)
                {
                    // This runs only on data success and before DataRenewal, so the renewal below
                    // sees the costume info marked stale. A failed sale leaves the cached info
                    // unchanged.
                    NetData.Setting.STORAGE.IsCostumeUserInfoRenewal = false;
                    NetData.User.DataRenewal(false, true, null); // 보유액 갱신
                }
#else
                if (te == ErrorCode.CLEAR)
                {
                    // The sale answers the ticket count left ("ea") and the dn balance after it.
                    monetary[pKey] = pk[0].ConvertToInData<int>("ea");
                    monetary.dn = pk[0].ConvertToInData<int>("dn"); // 보유액 갱신
                    CustomEventManager.DispatchEvent(CustomEvt.REFRESH_PROFILE);
                    CustomEventManager.DispatchEvent(CustomEvt.REFRESH_BAG, false);
                }
#endif

                if (pCallback != null)
                {
                    pCallback();
                }
            });
        }
        
        #endregion

        #region 코스튬 마법상자 보상 받기
        public static void GetMagicGachaReward(OnResultMagicGachaReward pCallback)
        {
            NetMsg.Request.Msg wReq = NetManager.GetMsgHolder(true);
           
            wReq.cmd_list.Add
            (
                new ReqStructUser.GetMagicGachaReward()
            );
            
            UISceneController.Instance.TCPLoader(true);

            NetManager.BeginNCustomApply(wReq, (ErrorCode te, List<NetMsg.NetMsgRes.NetMsgResBlock> pk) =>
            {
                UISceneController.Instance.TCPLoader(false);

                if (pCallback != null)
                {
                    pCallback(te, te == ErrorCode.CLEAR ? pk[0].ConvertToInData<int>("cnt") : 0, te == ErrorCode.CLEAR ? pk[0].ConvertToInData<int>("receive_cnt") : 0);
                }
            });
        }
        #endregion

        #region 코스튬 보석 판매
        public static void SellGem(List<NetMsg.Request.ParamGem> pSellGems, OnCompleteResult pCallback)
        {
            NetMsg.Request.Msg wReq = NetManager.GetMsgHolder(true);

            wReq.cmd_list.Add
            (
                new ReqStructUser.SellGem(pSellGems)
            );

            wReq.cmd_list.Add
            (
                new ReqStructUser.Monetary(true, true, true, true, true)
            );

            // Results go through BeginNResultApply, so the loader is not cleared here, unlike the
            // custom-apply requests.
            NetManager.BeginNResultApply(wReq, pCallback);
        }
        #endregion

        #region SR 보석 교환
        public static void ExchangeGem(string pGemTyp, int qty, OnCompleteResult pCallback)
        {
            NetMsg.Request.Msg wReq = NetManager.GetMsgHolder(true);

            wReq.cmd_list.Add
            (
                new ReqStructUser.ExchangeGem(pGemTyp, qty)
            );

            wReq.cmd_list.Add
            (
                new ReqStructUser.Monetary(true, true, true, true, true)
            );

            NetManager.BeginNResultApply(wReq, pCallback);
        }
        #endregion

        #region 코스튬 등급 업데이트
        public static void UpdateUserGrade(OnCompleteResult pCallback)
        {
            NetMsg.Request.Msg wReq = NetManager.GetMsgHolder(true);
            wReq.cmd_list.Add
            (
                new NetMsg.Request.NoParam.Command(CMD.set_dancer_upgrade.ToString())
            );

            wReq.cmd_list.Add
            (
                new ReqStructUser.Monetary(true, true, true, true, true)
            );

            NetManager.BeginNCustomApply(wReq, (ErrorCode te, List<NetMsg.NetMsgRes.NetMsgResBlock> pk) =>
            {
                if(pCallback != null)
                {
                    pCallback(te);
                }

                // The caller's callback runs before the local refresh, so it reads the user data
                // from before DataRenewal. Only a success result inside a data-success packet
                // marks the costume info stale and renews it.
#if FOREIGN_REQUEST_LAYER // these lines call a request layer found nowhere in src/; the #else lines go through NetManager.RequestHelpers.cs
                switch(te)
                {
                    case NetProtocols.NP_RES_DAT_SUCCESS:
                        {
                            // A data-success packet is treated as a ResRPC. Any other packet type
                            // here throws InvalidCastException.
                            ResRPC wRes = (ResRPC)pk;

                            if (wRes.Result == NetProtocols.NP_RES_RESULT_SUCCESS)
                            {
                                NetData.Setting.STORAGE.IsCostumeUserInfoRenewal = false;

                                User.DataRenewal(false, true, null);
                            }
                        }
                        break;
                }
#else
                if (te == ErrorCode.CLEAR)
                    CustomApplyReciveUserGrade(pk[0].ConvertToInData<int>("grade"));
#endif
            });
        }
        #endregion            

        #region 뽑기 Top 쿨타임
        public static void GachaCoolTimeRefresh(OnResultGachaGoolTime pCallback)
        {
            NetMsg.Request.Msg wReq = NetManager.GetMsgHolder(true);

            wReq.cmd_list.Add
            (
                new NetMsg.Request.NoParam.Command(CMD.get_gacha_free_cooltime.ToString())
            );

            NetManager.BeginNCustomApply(wReq, (ErrorCode te, List<NetMsg.NetMsgRes.NetMsgResBlock> pk) =>
            {
                SceneManager.TCPLoader(false);

                if (pCallback != null)
                {
                    pCallback(te, te == ErrorCode.CLEAR ? pk[0].Convert<NetData.CoolTimeGacha>() : new NetData.CoolTimeGacha());
                }
            });
        }
        #endregion

        #region 언락 뽑기 시행
        public static void ExcuteGacha(ShopHelper.GachaType pGachaType, int pAmount, OnResultGachaExcute pCallback)
        {
            NetMsg.Request.Msg wReq = NetManager.GetMsgHolder(true);            
            
            wReq.cmd_list.Add
            (
                new ReqStructUser.ExcuteGhacha(pGachaType, pAmount)
            );
            
            // Balances are queried after the draw so the cost of the draw is included in the
            // reply.
            wReq.cmd_list.Add
            (
                new ReqStructUser.Monetary(true, true, true, true, true)
            );

            NetManager.BeginNCustomApply(wReq, (ErrorCode te, List<NetMsg.NetMsgRes.NetMsgResBlock> pk) =>
            {
                SceneManager.TCPLoader(false);

                if (pCallback != null)
                {
                    pCallback(te, te == ErrorCode.CLEAR ? pk[0].ConvertToInData<List<NetData.ObtainGacha>>("obtain_list") : new List<NetData.ObtainGacha>());
                }
            });
        }
        #endregion

        #region 코스튬, 머리 뽑기 시행        
        public static void ExcuteCostumeCacha(int pType, int pCnt, long pToSeq, OnResultObtain pCallback)
        {
            NetMsg.Request.Msg wReq = NetManager.GetMsgHolder(true);

            wReq.cmd_list.Add
            (
                new ReqStructUser.ExcuteCostumeGacha(pType, pCnt, pToSeq)
            );
            
            wReq.cmd_list.Add
            (
                new ReqStructUser.Monetary(true, true, true, true, true)
            );

            NetManager.BeginNCustomApply(wReq, (ErrorCode te, List<NetMsg.NetMsgRes.NetMsgResBlock> pk) =>
            {
                SceneManager.TCPLoader(false);

                if (pCallback != null)
                {
                    pCallback(te, te == ErrorCode.CLEAR ? pk[0].ConvertToInData<List<NetData.ObtainObj>>("obtain_list") : new List<NetData.ObtainObj>());
                }
            });
        }

        #endregion

        #region 프로필 이미지 등록/해제

        /// <summary>
        /// 프로필 이미지를 등록 하거나/해제하는 처리
        /// 이 함수를 실행한다고 해서 바로 성공하는것은 아님.
        /// 리스폰스를 받아야 완료되는 처리임.
        /// </summary>
        /// <param name="pUse">true 일 경우 등록 상태, false 일 경우 해제상태, pData : true 일 경우 이미지 data를 필수적으로 넣어 주어야 한다.</param>
        /// <param name="pData">이미지 정보를 전달</param>
        /// <param name="pCallback">이미지 등록 및 해제 에 대한 응답 함수</param>
        public static void ChangePhoto(bool pUse, string pData, OnResultChangePhoto pCallback)
        {
            NetMsg.Request.Msg wReq = NetManager.GetMsgHolder(true);

            wReq.cmd_list.Add
            (
                new ReqStructUser.SetUserPhoto(pUse, pData)
            );

            // No loader call here, unlike most requests, so any loader the caller showed stays up
            // until the caller clears it.
            NetManager.BeginNCustomApply(wReq, (ErrorCode te, List<NetMsg.NetMsgRes.NetMsgResBlock> pk) =>
            {
                if (te == ErrorCode.CLEAR)
                {
                    user.photo.use = pUse ? "y" : "n";
                    user.photo.url = pk[0].ConvertToInData<string>("url");
                }

                if (pCallback != null)
                {
                    pCallback(te, pk.Count > 0 ? pk[0].messages : null, te == ErrorCode.CLEAR ? pk[0].ConvertToInData<string>("url") : string.Empty);
                }
            });
        }        

        #endregion

        #region 프로필 이미지 공개 여부를 설정
        /// <summary>
        /// There is no callback, so the caller never learns whether the change was applied. The
        /// response only hides the loader.
        /// </summary>
        public static void SetProfilePublic(NetData.Photo.PublicPhotoType pType)
        {
            NetMsg.Request.Msg wReq = NetManager.GetMsgHolder(true);

            wReq.cmd_list.Add
            (
                new ReqStructUser.SetProfilePublic(pType)
            );

            NetManager.BeginNCustomApply(wReq, (ErrorCode te, List<NetMsg.NetMsgRes.NetMsgResBlock> pk) =>
            {
                SceneManager.TCPLoader(false);
            });
        }

        #endregion

        #region User Info
        public static void GetUserInfo(long pSeq, Action<NetData.Friend> pCallback)
        {
            NetMsg.Request.Msg wMsgSet = NetManager.GetMsgHolder(true);

            wMsgSet.cmd_list.Add
            (
                new ReqStructUser.GetUserInfo(pSeq)
            );

            NetManager.BeginNCustomApply(wMsgSet, (ErrorCode te, List<NetMsg.NetMsgRes.NetMsgResBlock> pk) =>
            {
                SceneManager.TCPLoader(false);

                if (pCallback != null)
                {
                    // The callback receives the user of the reply block; on failure an empty one,
                    // not the info for pSeq.
                    pCallback(te == ErrorCode.CLEAR ? pk[0].Convert<NetData.Friend>() : new NetData.Friend());
                }
            });
        }

        #endregion 

        #region 코스튬 들어 왔을때 갱신작업
        public static void CostumeEnterRequest(OnResultCostumeEnter pCallback)
        {
            NetMsg.Request.Msg wReq = NetManager.GetMsgHolder(true);

            // The surprise flag is always true on shop entry. CostumeProductsRefresh lets the
            // caller choose it instead.
            wReq.cmd_list.Add
            (
                new ReqStructCostume.ProductList(null, true)
            );

            wReq.cmd_list.Add
            (
                new NetMsg.Request.NoParam.Command(CMD.get_cody_list.ToString())
            );

            wReq.cmd_list.Add
            (
                new NetMsg.Request.NoParam.Command(CMD.get_fashion_sale.ToString())
            );

            // 요청 시점에 따라 결정해야 하는 처리
            if (NetManager.IsNeedCostumeRefresh == true || IsOpenGmTournament() == true)
            {
                wReq.cmd_list.Add
                (
                    new NetMsg.Request.NoParam.Command(CMD.get_costume_list.ToString())
                );
            }

            NetManager.BeginNCustomApply(wReq, (ErrorCode te, List<NetMsg.NetMsgRes.NetMsgResBlock> pk) =>
            {
                SceneManager.TCPLoader(false);

                if (pCallback != null)
                {
                    pCallback(te, te == ErrorCode.CLEAR ? pk[0].Convert<NetData.BadgeSaleInfo>() : new NetData.BadgeSaleInfo(), te == ErrorCode.CLEAR ? pk[1].ConvertToInData<List<NetData.Codi>>("cody_list") : new List<NetData.Codi>());
                }
            });
        }

        #endregion

        
        #region 코스튬 갱신
        /// <summary>
        /// 코스튬 상품 갱신
        /// </summary>
        /// <param name="pIsSurpriseRefresh">surprice_dc_custom </param>
        public static void CostumeProductsRefresh(bool pIsSurpriseRefresh, OnResultCostumeProducts pCallback)
        {
            NetMsg.Request.Msg wReq = NetManager.GetMsgHolder(true);

            wReq.cmd_list.Add
            (
                new ReqStructCostume.ProductList(null, pIsSurpriseRefresh)
            );

            wReq.cmd_list.Add
            (
                new NetMsg.Request.NoParam.Command(CMD.get_fashion_sale.ToString())
            );

            NetManager.BeginNCustomApply(wReq, (ErrorCode te, List<NetMsg.NetMsgRes.NetMsgResBlock> pk) =>
            {
                SceneManager.TCPLoader(false);

                if (pCallback != null)
                {
                    pCallback(te, te == ErrorCode.CLEAR ? pk[0].Convert<NetData.BadgeSaleInfo>() : new NetData.BadgeSaleInfo());
                }
            });
        }

        #endregion

        
        #region 서프라이즈 코스튬 목록을 갱신        
        public static void CostumeSurpriseProductsRefresh(OnResultSupriseProducts pCallback)
        {
            NetMsg.Request.Msg wReq = NetManager.GetMsgHolder(true);

            // set_surprise_dc_renew is followed by Monetary, so the reply carries the balances
            // after the renewal cost.
            wReq.cmd_list.Add
            (
                new NetMsg.Request.NoParam.Command(CMD.set_surprise_dc_renew.ToString())
            );

            wReq.cmd_list.Add
            (
                new ReqStructUser.Monetary(true, true, true, true, true)
            );                       

            NetManager.BeginNCustomApply(wReq, (ErrorCode te, List<NetMsg.NetMsgRes.NetMsgResBlock> pk) =>
            {
                SceneManager.TCPLoader(false);

                if (pCallback != null)
                {
                    pCallback(te, te == ErrorCode.CLEAR ? pk[0].ConvertToInData<int>("sur_dc_buy_cnt") : 0, te == ErrorCode.CLEAR ? pk[0].ConvertToInData<int>("cnt") : 0, te == ErrorCode.CLEAR ? pk[0].ConvertToInData<List<NetData.SurpriseShopProduct>>("product_list") : new List<NetData.SurpriseShopProduct>());
                }
            });
        }
        #endregion

        #region  코스튬을 구매

        public static void BuyCostume(
            List<string> pCostumeIDs
            , UIHelper.Period pPeriod
            , int pPriceRb
            , int pPriceDn
            , int pPriceLicense
            , int pPriceBrand
            , bool pIsUseTicket
            , long pFriendSeq
            , List<int> pCoupon_seqs
            , List<NetData.CostumeBasket> pCostumeBasketList
            , int pSurPriceRb
            , int pSurPriceDn
            , int pSurPriceBrand
            , bool pIsUseTicketSurprise
            , OnCompleteResult pCallback
            )
        {            
            NetMsg.Request.Msg wReq = NetManager.GetMsgHolder(true);

            // The purchase goes first and the Monetary query after it, so the returned balances
            // already include this purchase.
            wReq.cmd_list.Add(new ReqStructCostume.Purchase(pCostumeIDs, pPeriod, pPriceRb, pPriceDn, pPriceLicense, pPriceBrand, pIsUseTicket, pFriendSeq, pCoupon_seqs, pCostumeBasketList, pSurPriceRb, pSurPriceDn, pSurPriceBrand, pIsUseTicketSurprise));
            wReq.cmd_list.Add(new ReqStructUser.Monetary(true, true, true, true, true));

            // 코스튬 구매 이후 재화 시발 비용 때문에 한번더 쿠폰 받아옴
            wReq.cmd_list.Add(new NetMsg.Request.NoParam.Command(CMD.get_user_coupons));

            NetManager.BeginNResultApply(wReq, pCallback);
        }

        #endregion

        #region  코스튬 구매 후 재요청
        public static void CostumeRefresh(OnCompleteResult pCallback)
        {
            NetMsg.Request.Msg wReq = NetManager.GetMsgHolder(true);

            wReq.cmd_list.Add
            (
                new NetMsg.Request.NoParam.Command(CMD.get_costume_list.ToString())
            );


            NetManager.BeginNResultApply(wReq, pCallback);
        }
        #endregion

        #region 코스튬 Putons

        public static void CostumePutonsRefresh(OnCompleteResult pCallback)
        {
            NetMsg.Request.Msg wReq = NetManager.GetMsgHolder(true);
            wReq.cmd_list.Add
            (
                new NetMsg.Request.NoParam.Command(CMD.get_costume_wearing.ToString())
            );

            NetManager.BeginNResultApply(wReq, pCallback);
        }


        #endregion

        #region Cody Puton Takeoff
        public static void UpdateWearCostumes(List<string> pPutonCostumeIds, List<string> pPutoffCostumeParts, OnCompleteResult pCallback)
        {
            NetMsg.Request.Msg wReq = NetManager.GetMsgHolder(true);

            // PutonProduct and TakeoffProduct are added only when their lists are non-empty. Null
            // lists throw here. get_costume_wearing is always queued last, so the reply shows the
            // state after both changes.
            if (pPutonCostumeIds.Count > 0)
            {
                wReq.cmd_list.Add
                (
                    new ReqStructCostume.PutonProduct(pPutonCostumeIds)
                );
            }

            if (pPutoffCostumeParts.Count > 0)
            {
                wReq.cmd_list.Add
                (
                    new ReqStructCostume.TakeoffProduct(pPutoffCostumeParts)
                );
            }

            wReq.cmd_list.Add
            (
                new NetMsg.Request.NoParam.Command(CMD.get_costume_wearing.ToString())
            );

            NetManager.BeginNResultApply(wReq, pCallback);
        }


        #endregion

        #region Cody Refresh
        public static void CodyRefresh(OnResultCodyProducts pCallback)
        {
            NetMsg.Request.Msg wReq = NetManager.GetMsgHolder(true);

            wReq.cmd_list.Add
            (
                new NetMsg.Request.NoParam.Command(CMD.get_cody_list.ToString())
            );

            // Same rule as CostumeEnterRequest: the costume list is refetched only when the flag
            // is set or a GM tournament is open. The two branches add the same command.
            if (NetManager.IsNeedCostumeRefresh == true)
            {
                wReq.cmd_list.Add
                (
                    new NetMsg.Request.NoParam.Command(CMD.get_costume_list.ToString())
                );
            }
            else
            {
                if(IsOpenGmTournament() == true)
                {
                    wReq.cmd_list.Add
                    (
                        new NetMsg.Request.NoParam.Command(CMD.get_costume_list.ToString())
                    );
                }
            }

            // 코스튬 갱신
            NetManager.BeginNCustomApply(wReq, (ErrorCode te, List<NetMsg.NetMsgRes.NetMsgResBlock> pk) =>
            {
                SceneManager.TCPLoader(false);

                if (pCallback != null)
                {
                    // The cody list of the reply, empty on failure.
                    pCallback(te, te == ErrorCode.CLEAR ? pk[0].ConvertToInData<List<NetData.Codi>>("cody_list") : new List<NetData.Codi>());
                }
            });
        }

        #endregion

        #region Save Cody
        public static void SaveCody(int pSlot, string pName, string pW, string pX, string pY, string pZ, string pF, string pA, string pB, OnCompleteResult pCallback)
        {
            NetMsg.Request.Msg wReq = NetManager.GetMsgHolder(true);

            wReq.cmd_list.Add
            (
                new ReqStructCostume.SaveCody(pSlot, pName, pW, pX, pY, pZ, pF, pA, pB)
            );
            
            NetManager.BeginNResultApply(wReq, pCallback);
        }


        #endregion

        #region Delete Cody
        public static void DeleteCody(int pSlot, OnCompleteResult pCallback)
        {
            NetMsg.Request.Msg wReq = NetManager.GetMsgHolder(true);
            
            wReq.cmd_list.Add
            (
                new ReqStructCostume.DelCody(pSlot)
            );

            NetManager.BeginNResultApply(wReq, pCallback);
        }


        #endregion

        #region Drop Cody
        public static void PutonCody(int pSlot, OnCompleteResult pCallback)
        {
            NetMsg.Request.Msg wReq = NetManager.GetMsgHolder(true);
            
            wReq.cmd_list.Add
            (
                new ReqStructCostume.PutonCody(pSlot)
            );

            NetManager.BeginNResultApply(wReq, pCallback);
        }


        #endregion

        #region NarewVehicle Enforce
        public static void VehicleReinforce(string pId, OnCompleteResult pCallback)
        {
            NetMsg.Request.Msg wReq = NetManager.GetMsgHolder(true);            
            
            wReq.cmd_list.Add
            (
                new ReqStructCostume.VehicleReinforce(pId)
            );                        

            // Balances are refreshed in the same batch because reinforcing may spend currency.
            wReq.cmd_list.Add
            (
                new ReqStructUser.Monetary(true, true, true, true, true)
            );

            NetManager.BeginNResultApply(wReq, pCallback);
        }
        #endregion

        #endregion
    }
}

namespace GameLib
{

    // 이쪽에 함부로 callback 넣지 마세요
	public partial class NetManager : SingletonWithMono<NetManager> {}
}
