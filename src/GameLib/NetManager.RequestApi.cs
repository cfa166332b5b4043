#region Using
using System.Collections.Generic;

using UnityEngine;

using Stopwatch = System.Diagnostics.Stopwatch;

#if UNITY_EDITOR || UNITY_ANDROID
using static NetMsg.NetMsgReq;
using static UISceneController;
using UnityEngine.SceneManagement;
using System.Diagnostics;
#endif
#endregion

namespace GameLib
{
    /// <summary>
    /// API의 특성상 조회, 결과 모두 NetMsgRes로 가져가기때문에 사용가능한 함수에는 제약이 있음
    /// </summary>
    public partial class NetManager : SingletonWithMono<NetManager>
    {
	  /// <summary>
        /// 커스텀 스탬프 선물하기
        /// </summary>
        public void RequestAPI_send_account_stamp(string pTo_uid, bool pIs_extra, OnCompleteResult pCallback)
        {
            NetMsgReq pReq = new NetMsgReq();
            NetMsgReq pReq_send_account_stamp = get_send_account_stamp(pTo_uid, pIs_extra);

            if (pReq == null
                || pReq_send_account_stamp == null)
            {
                if (pCallback != null)
                {
                    pCallback(ErrorCode.InvaliedParam);
                }
                return;
            }
            pReq.Add(pReq_send_account_stamp);
            pReq.Add(get_success_collectres_req());

            Send(pReq, delegate (ErrorCode pErrCode, List<NetMsgRes.NetMsgResBlock> pCmdList) {

                if (pCallback != null)
                {
                    pCallback(pErrCode);
                }
            });
        }
        /// <summary>
        /// 화폐 구매 가능한 달력 정보
        /// </summary>
        public void RequestAPI_calendar_availablebuy(OnResultAvailableCalendarload pCallback)
        {
            NetMsgReq pReq = new NetMsgReq();
            pReq.Add(get_calendar_availablebuy());

            Send(pReq, OnCompleteRequestCalendarAvailable);
        }
        /// <summary>
        /// 양초 사용 가능한 달력 정보
        /// </summary>
        public void RequestAPI_calendar_availableuse(OnResultAvailableCalendarload pCallback)
        {
            NetMsgReq pReq = new NetMsgReq();
            pReq.Add(get_calendar_availableuse());

            Send(pReq, OnCompleteRequestCalendarAvailable);
        }

      
        /// <summary>
        /// 변경된 패션 정보
        /// </summary>
        public void RequestAPI_join_fashion(OnResultJoinFashion pCallback)
        {
            NetMsgReq pReq = new NetMsgReq();
            pReq.Add(get_join_fashion());

            Send(pReq, delegate (ErrorCode pError, List<NetMsgRes.NetMsgResBlock> pCmdList) {

                List<NetData.User> pUsers = null;
                int pFashion = -1;
                if(pError == ErrorCode.Success)
                {
                    pUsers = new List<NetData.User>(pCmdList[0].ConvertToInData<NetData.User[]>("user"));
                    pFashion = pCmdList[0].ConvertToInData<int>("fashion");
                }

                pCallback(pError, pUsers, pFashion);
            });
        }

        /// <summary>
        /// 패션 보상
        /// </summary>
        public void RequestAPI_fashion_reward(OnResultFashionReward pCallback)
        {
            NetMsgReq pReq = new NetMsgReq();
            pReq.Add(get_fashion_reward());
            pReq.Add(get_success_collectres_req());

            Send(pReq, delegate(ErrorCode pError, List<NetMsgRes.NetMsgResBlock> pCmdList)
            {
                int pNextVoteNo = -1;
                if(pError == ErrorCode.Success)
                {
                    pNextVoteNo = pCmdList[0].ConvertToInData<int>("next_vote_no");
                }

                pCallback(pError, pNextVoteNo);
            });
        }

        /// <summary>
        /// 패션 가능 여부
        /// </summary>
        public void RequestAPI_valid_fashion(OnResultValidFashion pCallback)
        {
            NetMsgReq pReq = new NetMsgReq();
            pReq.Add(get_valid_fashion());

            Send(pReq, delegate(ErrorCode pError, List<NetMsgRes.NetMsgResBlock> pCmdList)
            {
                bool pIsValid = false;
                int pRemainSec = -1;
                if(pError == ErrorCode.Success)
                {
                    pIsValid = pCmdList[0].ConvertToInData<int>("flag") == 1;
                    pRemainSec = pCmdList[0].ConvertToInData<int>("remain_sec");
                    
                }

                pCallback(pError, pIsValid, pRemainSec);
            });
        }
        /// <summary>
        /// 튜토리얼 완료
        /// </summary>
        public void RequestAPI_tutorial_end(OnCompleteResult pCallback)
        {
            NetMsgReq pReq = new NetMsgReq();
            pReq.Add(get_tutorial_end());

            Send(pReq, delegate (ErrorCode pErrCode, List<NetMsgRes.NetMsgResBlock> pCmdList) {

                if (pErrCode == ErrorCode.Success)
                {
                    ApplyReciveResultByGetCMD(pCmdList[0]);
                }

                pCallback(pErrCode);
            });
        }
        /// <summary>
        /// 정원꾸미기 화분 정보
        /// </summary>
        public void RequestAPI_garden_flower(OnResultGardenFlower pCallback)
        {
            NetMsgReq pReq = new NetMsgReq();
            pReq.Add(get_garden_flower());
            pReq.Add(get_garden_account_flower());
            Send(pReq, delegate (ErrorCode pErrCode, List<NetMsgRes.NetMsgResBlock> pCmdList) {

                List<NetData.FlowerBox> pFlowerList = null;
                List<NetData.FlowerBox> pAccFlowerList = null;

                if (pErrCode == ErrorCode.Success)
                {
                    pFlowerList = new List<NetData.FlowerBox>(pCmdList[0].ConvertToInData<NetData.FlowerBox[]>("flower_list"));
                    pAccFlowerList = new List<NetData.FlowerBox>(pCmdList[0].ConvertToInData<NetData.FlowerBox[]>("acc_list"));
                }
                pCallback(pErrCode, pFlowerList, pAccFlowerList);
            });
        }
        /// <summary>
        /// 정원꾸미기 친구 목록
        /// </summary>
        public void RequestAPI_garden_friends(OnResultGardenFriends pCallback)
        {
            NetMsgReq pReq = new NetMsgReq();
            pReq.Add(get_garden_friends());

            Send(pReq, delegate (ErrorCode pErrCode, List<NetMsgRes.NetMsgResBlock> pCmdList) {

                List<NetData.Friend> pMutualFollowingList = null;
                List<NetData.Friend> pHelpFriends = null;

                if (pErrCode == ErrorCode.Success)
                {
                    pMutualFollowingList = new List<NetData.Friend>(pCmdList[0].ConvertToInData<NetData.Friend[]>("user_list"));
                    pHelpFriends = new List<NetData.Friend>(pCmdList[1].ConvertToInData<NetData.Friend[]>("user_list"));
                }
                pMutualFollowingList = pMutualFollowingList != null ? pMutualFollowingList : new List<NetData.Friend>();
                pHelpFriends = pHelpFriends != null ? pHelpFriends : new List<NetData.Friend>();
                
                pCallback(pErrCode, pMutualFollowingList, pHelpFriends);
            });
        }
        

        /// <summary>
        /// 정원꾸미기 물주기
        /// </summary>
        public void RequestAPI_garden_water(int pBoxNo, string pCmd, OnCompleteResult pCallback)
        {
            NetMsgReq pReq = new NetMsgReq();
            pReq.Add(get_garden_water(pBoxNo, pCmd));
            pReq.Add(get_check_obtain("garden_watering"));
            pReq.Add(get_patch_cnt());
            pReq.Add(get_success_collectres_req());

            Send(pReq, delegate (ErrorCode pErrCode, List<NetMsgRes.NetMsgResBlock> pCmdList) {

                if (pErrCode == ErrorCode.Success)
                {
                    ApplyReciveResultByGetCMD(pCmdList[0]);
                    ApplyReciveResultByGetCMD(pCmdList[1]);
                }
                pCallback(pErrCode);
            });
        }
        /// <summary>
        /// 정원꾸미기 수확하기
        /// </summary>
        public void RequestAPI_garden_harvest(int pBoxNo, string pCmd, OnResultGardenHarvest pCallback)
        {
            NetMsgReq pReq = new NetMsgReq();
            pReq.Add(get_garden_harvest(pBoxNo, pCmd));
            pReq.Add(get_patch_cnt());
            pReq.Add(get_garden_harvest_info());
            pReq.Add(get_success_collectres_req());

            Send(pReq, delegate (ErrorCode pErrCode, List<NetMsgRes.NetMsgResBlock> pCmdList) {

                List<NetData.ObtainObj> pObjects = null;

                if (pErrCode == ErrorCode.Success)
                {
                    pObjects = new List<NetData.ObtainObj>(pCmdList[0].ConvertToInData<NetData.ObtainObj[]>("obtain_list"));
                    ApplyReciveResultByGetCMD(pCmdList[1]);
                    ApplyReciveResultByGetCMD(pCmdList[2]);
                }
                pCallback(pErrCode, pObjects);
            });
        }
        /// <summary>
        /// 정원꾸미기 전체 수확하기
        /// </summary>
        public void RequestAPI_garden_harvest_func(OnResultGardenHarvestFunc pCallback)
        {
            NetMsgReq pReq = new NetMsgReq();
            pReq.Add(get_garden_harvest_func());
            pReq.Add(get_patch_cnt());
            pReq.Add(get_success_collectres_req());

            Send(pReq, delegate (ErrorCode pErrCode, List<NetMsgRes.NetMsgResBlock> pCmdList) {

                List<NetData.ObtainObj> pObjects = null;

                if (pErrCode == ErrorCode.Success)
                {
                    pObjects = new List<NetData.ObtainObj>(pCmdList[0].ConvertToInData<NetData.ObtainObj[]>("obtain_list"));

                    ApplyReciveResultByGetCMD(pCmdList[0]);
                    ApplyReciveResultByGetCMD(pCmdList[1]);
                }
                pCallback(pErrCode, pObjects);
            });
        }
        /// <summary>
        /// 정원꾸미기 재배 작물 목록
        /// </summary>
        public void RequestAPI_garden_product(OnResultGardenProduct pCallback)
        {
            NetMsgReq pReq = new NetMsgReq();
            pReq.Add(get_garden_product());

            Send(pReq, delegate (ErrorCode pErrCode, List<NetMsgRes.NetMsgResBlock> pCmdList) {

                List<NetData.GardenProduct> pList = new List<NetData.GardenProduct>();

                if (pErrCode == ErrorCode.Success)
                {
                    pList = new List<NetData.GardenProduct>(pCmdList[0].ConvertToInData<NetData.GardenProduct[]>("product_list"));
                }
                pCallback(pErrCode, pList);
            });
        }
        /// <summary>
        /// 정원꾸미기 재배 작물 팔기
        /// </summary>
        public void RequestAPI_garden_item_sell(string pGardenNo, int pBoxNo, string pCmd, NetData.GardenProduct pProduct, OnResultGardenItemSell pCallback)
        {
            NetMsgReq pReq = new NetMsgReq();
            pReq.Add(get_garden_item_sell(pGardenNo, pBoxNo, pCmd, pProduct));
            pReq.Add(get_success_collectres_req());

            Send(pReq, delegate (ErrorCode pErrCode, List<NetMsgRes.NetMsgResBlock> pCmdList) {

                List<NetData.ObtainObj> pObjects = null;

                if (pErrCode == ErrorCode.Success)
                {
                    pObjects = new List<NetData.ObtainObj>(pCmdList[0].ConvertToInData<NetData.ObtainObj[]>("obtain_list"));

                    ApplyReciveResultByGetCMD(pCmdList[1]);
                   
                }
                pCallback(pErrCode, pObjects);
            });
        }
        /// <summary>
        /// 정원꾸미기 텃밭 열기
        /// </summary>
        public void RequestAPI_garden_open_area(OnResultGardenOpenArea pCallback)
        {
            NetMsgReq pReq = new NetMsgReq();
            pReq.Add(get_garden_open_area());
            Send(pReq, delegate (ErrorCode pErrCode, List<NetMsgRes.NetMsgResBlock> pCmdList) {

                List<NetData.OpenGardenInfo> pList = null;

                if (pErrCode == ErrorCode.Success)
                {
                    pList = new List<NetData.OpenGardenInfo>(pCmdList[0].ConvertToInData<NetData.OpenGardenInfo[]>("open_garden_list"));
                }
                pCallback(pErrCode, pList);
            });
        }

        /// <summary>
        /// 정원꾸미기 텃밭 열기
        /// </summary>
        public void RequestAPI_garden_open(string pKind, int pBoxNo, NetData.GardenProduct pProduct, OnCompleteResult pCallback)
        {
            NetMsgReq pReq = new NetMsgReq();
            pReq.Add(get_garden_open(pKind, pBoxNo, pProduct));
            pReq.Add(get_success_collectres_req());
            Send(pReq, delegate (ErrorCode pErrCode, List<NetMsgRes.NetMsgResBlock> pCmdList) {

                if (pCallback != null)
                {
                    pCallback(pErrCode);
                }
                
            });
        }

        /// <summary>
        /// 정원꾸미기 강제 수확하기
        /// </summary>
        public void RequestAPI_garden_harvest_force(int pBoxNo, OnCompleteResult pCallback)
        {
            NetMsgReq pReq = new NetMsgReq();
            pReq.Add(get_garden_harvest_force(pBoxNo));
            pReq.Add(get_success_collectres_req());
            Send(pReq, delegate(ErrorCode pErrCode, List<NetMsgRes.NetMsgResBlock> pCmdList) {

                if (pCallback != null)
                {
                    pCallback(pErrCode);
                }
                
            });
        }

        /// <summary>
        /// 정원꾸미기 수확GO 사용하기
        /// </summary>
        public void RequestAPI_use_supplies(int pBoxNo, Define.DecoItem_Sub pType, OnCompleteResult pCallback)
        {
            NetMsgReq pReq = new NetMsgReq();
            pReq.Add(get_use_supplies(pBoxNo, pType));

            if (pType.Equals(Define.DecoItem_Sub.A_MONEYGARDEN_HARVEST_GO3) == true)
            {
                pReq.Add(get_patch_cnt());
                pReq.Add(get_success_collectres_req());
            }
            else
            {
                pReq.Add(get_success_collectres_req());
            }
            Send(pReq, delegate (ErrorCode pErrCode, List<NetMsgRes.NetMsgResBlock> pCmdList) {

                if (pErrCode == ErrorCode.Success)
                {
                    ApplyReciveResultByGetCMD(pCmdList[1]);
                }
                if (pCallback != null)
                {
                    pCallback(pErrCode);
                }

            });
        }
        /// <summary>
        /// 맞팔 완료
        /// </summary>
        public void RequestAPI_friend_accepted(int pNo, OnCompleteResult pCallback)
        {
            NetMsgReq pReq = new NetMsgReq();
            pReq.Add(get_friend_accepted(pNo));
            pReq.Add(get_success_collectres_req());
            Send(pReq, delegate (ErrorCode pErrCode, List<NetMsgRes.NetMsgResBlock> pCmdList) {

                if (pCallback != null)
                {
                    pCallback(pErrCode);
                }
            });
        }
        #region Shop

        /// <summary>
        /// 상점에서 결제 타입의 아이템 가격을 가져옴 (tcp)
        /// </summary>
        public void RequestAPI_ShopDecoItemPrice(CashProductKind pProductKind, MainUIDefault pDefaultPage, OnResultGetDecoItem pCallback)
        {
            NetMsgReq pReq = new NetMsgReq();
            pReq.Add(GetShopItem(pProductKind));
            pReq.Add(Get_nice_ranks(pProductKind));
            pReq.Add(Get_score_rank());

            Send(pReq, delegate (ErrorCode pErrCode, List<NetMsgRes.NetMsgResBlock> pCmdList) {
                
                if (pErrCode != ErrorCode.Success)
                {
                    if (pDefaultPage != null)
                    {
                        pDefaultPage.IsChanging = false;
                    }
                    UISceneController.Instance.ErrorAlertBox(pErrCode, PreventLoader.Type.TCP, null);
                    return;
                }

                List<NetData.DecoItemProduct> pProducts = new List<NetData.DecoItemProduct>(pCmdList[0].ConvertToInData<NetData.DecoItemProduct[]>("product_list"));
                List<string> decoItemRanks = new List<string>(pCmdList[1].ConvertToInData<string[]>("nice_ranks"));
                NetData.DecoScoreMarkRank scoreInfo = pCmdList[2].ConvertToInData<NetData.DecoScoreMarkRank>("score_rank");
                pCallback(pProducts, decoItemRanks, scoreInfo);
            });
        }
        /// <summary>
        /// 상점에서 결제 타입의 아이템 구매
        /// </summary>
        public void RequestAPI_BuyDecoItem(CashProductKind pProductKind, OnResultBuyDecoItem pCallback)
        {
            NetMsgReq pReq = new NetMsgReq();
            pReq.Add(BuyShopItem(pProductKind));
            pReq.Add(get_success_collectres_req());
            pReq.Add(get_check_achievementdeco());

            Send(pReq, delegate (ErrorCode pErrCode, List<NetMsgRes.NetMsgResBlock> pCmdList) {

                NetData.Deco pResultDeco = null;
                 
                if (pErrCode == ErrorCode.Success)
                {
                    ApplyReciveResultByGetCMD(pCmdList[2]);
                    ApplyReciveResultByGetCMD(pCmdList[1]);
                    pResultDeco = pCmdList[0].ConvertToInData<NetData.Deco>("deco");
                }
                if(pResultDeco == null)
                {
                    //구매 실패시 상점 목록을 갱신 하기 위한 코드.
                    pResultDeco = new NetData.Deco();
                }

                pCallback(pErrCode, pResultDeco);
            });
        }

        /// <summary>
        /// 상점에서 결제 타입의 아이템 구매 (Cash 전용)
        /// </summary>
        public void RequestAPI_BuyDecoItemToCash(CashProductKind pProductKind, OnResultBuyDecoItem pCallback)
        {
            NetMsgReq pReq = new NetMsgReq();
            pReq.Add(BuyShopItemToCash(pProductKind));
            pReq.Add(get_success_collectres_req());

            Send(pReq, delegate (ErrorCode pErrCode, List<NetMsgRes.NetMsgResBlock> pCmdList) {

                NetData.Deco pResultDeco = null;

                if (pErrCode == ErrorCode.Success)
                {
                    if (pCmdList.Count > 2)
                        ApplyReciveResultByGetCMD(pCmdList[2]);
                    ApplyReciveResultByGetCMD(pCmdList[1]);
                    pResultDeco = pCmdList[0].ConvertToInData<NetData.Deco>("deco");
                }
                if (pResultDeco == null)
                {
                    //구매 실패시 상점 목록을 갱신 하기 위한 코드.
                    pResultDeco = new NetData.Deco();
                }

                pCallback(pErrCode, pResultDeco);
            });
        }
        /// <summary>
        /// 콘솔에서 지급한 아이템 보상받기
        /// </summary>
        public void RequestAPI_SetSpecialDecoItem(Define.ConsoleProductItemType pProductKind, int pSpecialNo, OnResultSetSpecialDecoItem pCallback)
        {
            NetMsgReq pReq = new NetMsgReq();
            pReq.Add(SetConsoleDecoItem(pProductKind, pSpecialNo));

            Send(pReq, delegate (ErrorCode pErrCode, List<NetMsgRes.NetMsgResBlock> pCmdList) {

                NetData.Deco pResultDeco = null;

                if (pErrCode != ErrorCode.Success)
                {
                    UISceneController.Instance.ErrorAlertBox(pErrCode, PreventLoader.Type.TCP, null);
                    return;
                }

                UISceneController.Instance.TCPLoader(false);

                pResultDeco = pCmdList[0].ConvertToInData<NetData.Deco>("deco");
                if (pResultDeco == null)
                {
                    return;
                }
                NetManager.user.deco.Copy(pResultDeco);
                pCallback(pResultDeco);
            });
        }
        /// <summary>
        /// 마크 뽑기의 점수를 설정
        /// </summary>
        public void RequestAPI_SetScoreMarkItem(int pState, OnResultSetScoreMarkItem pCallback)
        {
            NetMsgReq pReq = new NetMsgReq();
            pReq.Add(SetDecoScoreMark(pState));

            Send(pReq, delegate (ErrorCode pErCode, List<NetMsgRes.NetMsgResBlock> pCmdList) {

                NetData.Deco pResultDeco = null;

                if (pErCode == ErrorCode.Success)
                    pResultDeco = pCmdList[0].ConvertToInData<NetData.Deco>("deco");

                if (pResultDeco == null)
                {
                    pResultDeco = new NetData.Deco();
                }
                if (pErCode == ErrorCode.Success)
                    NetManager.user.deco.Copy(pResultDeco);
                pCallback(pErCode, pResultDeco);
            });
        }
        /// <summary>
        /// 로또기계 돌리기
        /// </summary>
        public void RequestAPI_UseLotto(BetOptionKind pBetOptionKind, double pPrevTicket, System.Action pFailCallback, System.Action pSuccessCallback)
        {
            CrownHelper.CrownType pCrown_type = CrownHelper.Instance.GetUseableCrownType(pBetOptionKind);
            RouletteStep pRouletteStep = (RouletteStep)(user[pCrown_type] + 1);
            bool isNotStep = false;

            if (pCrown_type == CrownHelper.CrownType.None || pRouletteStep == RouletteStep.None)
            {
                isNotStep = true;
            }

            int pNextStep = 0;

            if(pCrown_type == CrownHelper.CrownType.Vanilla 
                && user_reward_list_get(user[pCrown_type] + 1) == null)
            {
                isNotStep = false;
                pRouletteStep = RouletteStep.BafFriend;
            }

            printLog("@@ pCrown_type = " + pCrown_type);
            printLog("@@ pRouletteStep = " + pRouletteStep);

            NetMsgReq pReq = new NetMsgReq();
            pReq.Add(get_reward_begin(pBetOptionKind));

            if (isNotStep == false)
            {
                NetData.To to = new NetData.To(pBetOptionKind);
                NetMsgReq pRouletteStepReq = nxt_vote_step(to, pRouletteStep, pPrevTicket);

                if(pRouletteStepReq != null)
                {
                    pReq.Add(pRouletteStepReq);
                    pNextStep = user[pCrown_type] + 1;
                }
            }

            pReq.Add(get_success_collectres_req());

            Send(pReq, delegate (ErrorCode pErrCode, List<NetMsgRes.NetMsgResBlock> pCmdList) {
                UISceneController.Instance.TCPLoader(false);
                if (pErrCode != ErrorCode.Success)
                {
                    UISceneController.Instance.ErrorAlertBox(pErrCode, PreventLoader.Type.TCP, null);
                    if (pFailCallback != null)
                    {
                        pFailCallback();
                    }

                    return;
                }

                ApplyReciveResultByGetCMD(pCmdList[1]);
                GameUtil.PopRouletteTicket(NetManager.monetary.to, GameConfiguration.Instance.prevTicket);
                CustomEventManager.DispatchEvent(CustomEvt.REFRESH_PROFILE);
                NetManager.user[pCrown_type] = pNextStep;
                if (pSuccessCallback != null)
                {
                    pSuccessCallback();
                }
            });
        }


        #endregion
    }
}
