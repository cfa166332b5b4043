/*
 * Sends store, roulette and in-app purchase requests to the game server and hands the parsed
 * results back through typed callbacks. Each public request method builds a fresh message with
 * GetMsgHolder and appends one or more commands. It then passes the message to BeginNCustomApply
 * with a handler that reads response blocks by position, so block i answers the i-th command
 * added. BeginNCustomApply goes through DoRequestBegin, which runs NetManager's send coroutine and
 * resends automatically on transport failures while autoRetryCount stays under the configured
 * limit. DoRequestBegin also resends on a relogin code and otherwise forwards the error code and
 * blocks. When retries run out, ShowMsgReciveError lets the user resend or quit, and a cheat-guard
 * code goes to ShowExitError, which quits the application.
 */
using UnityEngine;
using System.Collections.Generic;
using GameLib;
using System;

/// <summary>
/// Requests run as coroutines started on this component, so it must be active in the scene while a
/// request is pending. alert must be set before any request can fail, while loader may stay null
/// because ShowLoader checks for it.
/// </summary>
public class NetStoreManager : MonoBehaviour
{
    public AlertBox alert;
    public GameObject loader;

    /// <summary>
    /// Counts automatic resends after transport failures. It is shared by every request sent
    /// through this component, so overlapping requests add to the same count. It returns to zero on
    /// any completed response, on a relogin resend, and when the user answers the failure dialog.
    /// </summary>
    private int autoRetryCount = 0;

    /// <summary>
    /// Holds the handler given to the cheat-guard dialog; being static, one delegate serves every
    /// instance of this component.
    /// </summary>
    private static AlertBox.OnCallbackUserSelected _userSelectedCallbackForExit;

    // 상점 상품 정보 리스트 요청
    public void LOAD_PACKAGE_PRODUCT(BuildConfiguration.StoreType pStore, OnLoadCompleteProduct pCallback)
    {
        // Only one command is sent, so block 0 carries the product array under iap_list. On
        // failure the callback gets an empty list, not null.
        NetMsg.Request.Msg _msg = GetMsgHolder(); // 메세지 홀더를 가져옵니다.
        _msg.cmd_list.Add(new NetMsg.Request.ReqStructInApp.ProductList((int)pStore, "p")); // 패키지 항목
        BeginNCustomApply(_msg, delegate (NetManager.ErrorCode pErCode, List<NetMsg.NetMsgRes.NetMsgResBlock> pCmdList) // 실제 처리될 응답 함수
        {
            List<NetData.IAP_Product> _result = new List<NetData.IAP_Product>();

            if (pErCode == NetManager.ErrorCode.OK)
            {
                _result = new List<NetData.IAP_Product>(pCmdList[0].ConvertToInData<NetData.IAP_Product[]>("iap_list"));
            }
            pCallback.Invoke(pErCode, _result);
        });
    }
    // 상점 상품 정보 리스트 요청 (요청을 보내면 응답이 돌아오는 방식)
    public void LOAD_PACKAGE_ITEMS_PRODUCT(BuildConfiguration.StoreType pStore, OnLoadCompleteProduct pCallback)
    {
        NetMsg.Request.Msg _msg = GetMsgHolder(); // 메세지 홀더를 가져옵니다.
        // Six category lists are requested in one message. The handler below concatenates blocks 0
        // to 5 in this exact order, so adding or removing a category here means changing the
        // indexes there as well.
        _msg.cmd_list.Add(new NetMsg.Request.ReqStructInApp.ProductList((int)pStore, "m"));
        _msg.cmd_list.Add(new NetMsg.Request.ReqStructInApp.ProductList((int)pStore, "u"));
        _msg.cmd_list.Add(new NetMsg.Request.ReqStructInApp.ProductList((int)pStore, "c"));
        _msg.cmd_list.Add(new NetMsg.Request.ReqStructInApp.ProductList((int)pStore, "a"));
        _msg.cmd_list.Add(new NetMsg.Request.ReqStructInApp.ProductList((int)pStore, "n")); //일반
        _msg.cmd_list.Add(new NetMsg.Request.ReqStructInApp.ProductList((int)pStore, "t")); //코인 패키지
        BeginNCustomApply(_msg, delegate (NetManager.ErrorCode pErCode, List<NetMsg.NetMsgRes.NetMsgResBlock> pCmdList) // 실제 처리될 응답 함수
        {
            // Starts empty so the callback gets an empty list when the request fails. In that case
            // BeginNCustomApply passes no blocks, and indexing them would throw.
            List<NetData.IAP_Product> _result = new List<NetData.IAP_Product>();

            if (pErCode == NetManager.ErrorCode.OK)
            {
                // 분리되어 들어온 정보를 모두 합친다. (무과금 패키지는 해금 과정을 서버에서 처리 하지 않음)
                _result.AddRange(pCmdList[0].ConvertToInData<NetData.IAP_Product[]>("iap_list"));
                _result.AddRange(pCmdList[1].ConvertToInData<NetData.IAP_Product[]>("iap_list"));
                _result.AddRange(pCmdList[2].ConvertToInData<NetData.IAP_Product[]>("iap_list"));
                _result.AddRange(pCmdList[3].ConvertToInData<NetData.IAP_Product[]>("iap_list"));
                _result.AddRange(pCmdList[4].ConvertToInData<NetData.IAP_Product[]>("iap_list"));
                _result.AddRange(pCmdList[5].ConvertToInData<NetData.IAP_Product[]>("iap_list"));
            }
            pCallback.Invoke(pErCode, _result);
        });
    }

    public void LOAD_EVENT_ROULETTE(OnLoadCompleteRoulette pCallback)
    {
        NetMsg.Request.Msg _msg = GetMsgHolder(); // 메세지 홀더를 가져옵니다.
        // Block 0 answers the roulette list and block 1 the currency refresh. The handler applies
        // block 1 to NetManager before building the result.
        _msg.cmd_list.Add(new NetMsg.Request.NoParam.Command(CMD.get_roulette_list.ToString()));
        // 룰렛은 업데이트 해 줄 재화가 없으므로 아임포트의 유저 재화만 
        _msg.cmd_list.Add(new NetMsg.Request.ReqStructUser.Monetary(true,true,true,true,true));

        BeginNCustomApply(_msg, delegate (NetManager.ErrorCode pErCode, List<NetMsg.NetMsgRes.NetMsgResBlock> pCmdList) // 실제 처리될 응답 함수
        {
            List<NetData.EventRouletteInfo> _result = new List<NetData.EventRouletteInfo>();

            if (pErCode == NetManager.ErrorCode.OK)
            {
                // The currency block is applied before the callback runs, so the caller is
                // notified only after NetManager has taken the server's balances.
                NetManager.ApplyReciveStoreCMD(pCmdList[1]);

                _result = new List<NetData.EventRouletteInfo>(pCmdList[0].ConvertToInData<NetData.EventRouletteInfo[]>("roulette"));
            }

            pCallback.Invoke(pErCode, _result);
        });
    }

    public void REQ_ROULETTE_RESULT(string pRouletteId, OnReqRouletteResult pCallback)
    {
        NetMsg.Request.Msg _msg = GetMsgHolder(); // 메세지 홀더를 가져옵니다.
        _msg.cmd_list.Add(new NetMsg.Request.ReqEventRoulette.RouletteResult(pRouletteId));

        _msg.cmd_list.Add(new NetMsg.Request.ReqStructUser.Monetary(true, true, true, true, true));

        BeginNCustomApply(_msg, delegate (NetManager.ErrorCode pErCode, List<NetMsg.NetMsgRes.NetMsgResBlock> pCmdList) // 실제 처리될 응답 함수
        {
            // The list stays empty and both numbers stay -1 when the request fails; the error code
            // passed alongside tells the caller which case it is.
            List<NetData.ObtainObj> _result = new List<NetData.ObtainObj>();
            int _productId = -1;
            int _curNum = -1;


            if (pErCode == NetManager.ErrorCode.OK)
            {
                _result = new List<NetData.ObtainObj>(pCmdList[0].ConvertToInData<NetData.ObtainObj[]>("obtain_list"));

                _productId = pCmdList[0].ConvertToInData<int>("prod_id");
                _curNum = pCmdList[0].ConvertToInData<int>("curr_num");


                // The currency block is applied before the profile refresh event is raised, so the
                // event follows the updated balances.
                NetManager.ApplyReciveStoreCMD(pCmdList[1]);
                CustomEventManager.DispatchEvent(CustomEvt.REFRESH_PROFILE);
            }

            pCallback.Invoke(pErCode, _result, _productId, _curNum);
        });
    }

    public void REQ_ROULETTE_ACCU_REWARD(string pRouletteId, int pRewardIndex, OnReqRouletteAccuReward pCallback)
    {
        NetMsg.Request.Msg _msg = GetMsgHolder(); // 메세지 홀더를 가져옵니다.
        // Uses the same layout as the roulette spin: block 0 holds the obtained rewards and block
        // 1 the currency refresh.
        _msg.cmd_list.Add(new NetMsg.Request.ReqEventRoulette.GetRouletteAccuReward(pRouletteId, pRewardIndex));
        _msg.cmd_list.Add(new NetMsg.Request.ReqStructUser.Monetary(true, true, true, true, true));

        BeginNCustomApply(_msg, delegate (NetManager.ErrorCode pErCode, List<NetMsg.NetMsgRes.NetMsgResBlock> pCmdList) // 실제 처리될 응답 함수
        {
            List<NetData.ObtainObj> _result = new List<NetData.ObtainObj>();

            if (pErCode == NetManager.ErrorCode.OK)
            {
                _result = new List<NetData.ObtainObj>(pCmdList[0].ConvertToInData<NetData.ObtainObj[]>("obtain_list"));

                NetManager.ApplyReciveStoreCMD(pCmdList[1]);
                CustomEventManager.DispatchEvent(CustomEvt.REFRESH_PROFILE);
            }

            pCallback.Invoke(pErCode, _result);
        });
    }

    // 요정 뽑기 상품 정보 리스트 요청
    public void LOAD_CASH_PRODUCT(BuildConfiguration.StoreType pStore, OnLoadCompleteProductWithCash pCallback)
    {
        NetMsg.Request.Msg _msg = GetMsgHolder(); // 메세지 홀더를 가져옵니다.
        // Block 0 returns the product list and block 1 the user's ruby balance, which the handler
        // reads as separate real and free amounts.
        _msg.cmd_list.Add(new NetMsg.Request.ReqStructInApp.ProductList((int)pStore, "rb"));
        _msg.cmd_list.Add(new NetMsg.Request.NoParam.Command(CMD.get_user_ruby.ToString()));

        BeginNCustomApply(_msg, delegate (NetManager.ErrorCode pErCode, List<NetMsg.NetMsgRes.NetMsgResBlock> pCmdList) // 실제 처리될 응답 함수
        {
            List<NetData.IAP_Product> _result = new List<NetData.IAP_Product>();
            int _load_real = 0; // 캐쉬 보유 수치
            int _load_free = 0; // 캐쉬 보유 수치

            if (pErCode == NetManager.ErrorCode.OK)
            {
                // 보유 중인 캐쉬 수치를 갱신시켜준다.
                _result = new List<NetData.IAP_Product>(pCmdList[0].ConvertToInData<NetData.IAP_Product[]>("iap_list"));

                // Both amounts stay 0 on failure, so a zero balance in the callback means
                // something only when the error code is OK.
                _load_real = pCmdList[1].ConvertToInData<int>("real");
                _load_free = pCmdList[1].ConvertToInData<int>("free");
            }
            pCallback.Invoke(pErCode, _result, _load_real, _load_free);
        });
    }
    // 후원 1번 상품 정보 리스트 요청
    public void LOAD_CASH_PRODUCT_PKG(BuildConfiguration.StoreType pStore, OnLoadCompleteProductWithCash pCallback)
    {
        NetMsg.Request.Msg _msg = GetMsgHolder(); // 메세지 홀더를 가져옵니다.
        // Sends the same command pair as LOAD_CASH_PRODUCT and differs only in the category code
        // of the product list command. The handler reads the same two blocks.
        _msg.cmd_list.Add(new NetMsg.Request.ReqStructInApp.ProductList((int)pStore, "k"));
        _msg.cmd_list.Add(new NetMsg.Request.NoParam.Command(CMD.get_user_ruby.ToString()));

        BeginNCustomApply(_msg, delegate (NetManager.ErrorCode pErCode, List<NetMsg.NetMsgRes.NetMsgResBlock> pCmdList) // 실제 처리될 응답 함수
        {
            List<NetData.IAP_Product> _result = new List<NetData.IAP_Product>();
            int _load_real = 0; // 캐쉬 보유 수치
            int _load_free = 0; // 캐쉬 보유 수치

            if (pErCode == NetManager.ErrorCode.OK)
            {
                // 보유 중인 캐쉬 수치를 갱신시켜준다.
                _result = new List<NetData.IAP_Product>(pCmdList[0].ConvertToInData<NetData.IAP_Product[]>("iap_list"));

                _load_real = pCmdList[1].ConvertToInData<int>("real");
                _load_free = pCmdList[1].ConvertToInData<int>("free");
            }
            pCallback.Invoke(pErCode, _result, _load_real, _load_free);
        });
    }

    // 후원 2번 상품 정보 리스트 요청
    public void LOAD_MONTHLY_PRODUCT_PKG(BuildConfiguration.StoreType pStore, OnLoadCompleteProductWithCash pCallback)
    {
        NetMsg.Request.Msg _msg = GetMsgHolder(); // 메세지 홀더를 가져옵니다.
        // This is the same pair with category m. The same m code is also one of the six categories
        // merged by LOAD_PACKAGE_ITEMS_PRODUCT.
        _msg.cmd_list.Add(new NetMsg.Request.ReqStructInApp.ProductList((int)pStore, "m"));
        _msg.cmd_list.Add(new NetMsg.Request.NoParam.Command(CMD.get_user_ruby.ToString()));

        BeginNCustomApply(_msg, delegate (NetManager.ErrorCode pErCode, List<NetMsg.NetMsgRes.NetMsgResBlock> pCmdList) // 실제 처리될 응답 함수
        {
            List<NetData.IAP_Product> _result = new List<NetData.IAP_Product>();
            int _load_real = 0; // 캐쉬 보유 수치
            int _load_free = 0; // 캐쉬 보유 수치

            if (pErCode == NetManager.ErrorCode.OK)
            {
                // 보유 중인 캐쉬 수치를 갱신시켜준다.
                _result = new List<NetData.IAP_Product>(pCmdList[0].ConvertToInData<NetData.IAP_Product[]>("iap_list"));

                _load_real = pCmdList[1].ConvertToInData<int>("real");
                _load_free = pCmdList[1].ConvertToInData<int>("free");
            }
            pCallback.Invoke(pErCode, _result, _load_real, _load_free);
        });
    }

    // 후원 3번 상품 정보 리스트 요청
    public void LOAD_GROWTH_PRODUCT_PKG(BuildConfiguration.StoreType pStore, OnLoadCompleteProductWithCash pCallback)
    {
        NetMsg.Request.Msg _msg = GetMsgHolder(); // 메세지 홀더를 가져옵니다.
        // Category u is likewise one of the categories merged in LOAD_PACKAGE_ITEMS_PRODUCT; the
        // handler matches the other cash-product loads.
        _msg.cmd_list.Add(new NetMsg.Request.ReqStructInApp.ProductList((int)pStore, "u"));
        _msg.cmd_list.Add(new NetMsg.Request.NoParam.Command(CMD.get_user_ruby.ToString()));


        BeginNCustomApply(_msg, delegate (NetManager.ErrorCode pErCode, List<NetMsg.NetMsgRes.NetMsgResBlock> pCmdList) // 실제 처리될 응답 함수
        {
            List<NetData.IAP_Product> _result = new List<NetData.IAP_Product>();

            // 보유 중인 캐쉬 수치를 갱신시켜준다.
            int _load_real = 0; // 캐쉬 보유 수치
            int _load_free = 0; // 캐쉬 보유 수치

            if (pErCode == NetManager.ErrorCode.OK)
            {
                _result = new List<NetData.IAP_Product>(pCmdList[0].ConvertToInData<NetData.IAP_Product[]>("iap_list"));

                _load_real = pCmdList[1].ConvertToInData<int>("real");
                _load_free = pCmdList[1].ConvertToInData<int>("free");
            }

            pCallback.Invoke(pErCode, _result, _load_real, _load_free);
        });
    }

    // 에너지/루비 교환 요청
    public void REQ_EXCHANGE_PAYMENT(string pProductID, NetManager.OnCompleteResult pCallback)
    {
        NetMsg.Request.Msg _msg = GetMsgHolder(); // 메세지 홀더를 가져옵니다.
        // Three commands are sent: the exchange itself at block 0, then the currency and energy
        // refreshes at blocks 1 and 2, which the handler applies in that order. Block 0 is never
        // read, so the callback receives only the error code.
        _msg.cmd_list.Add(new NetMsg.Request.ReqStructInApp.ExchangeMonetary(pProductID));

        // 교환이 되어 데이터가 업데이트 되는 것들은 강제 업로드
        _msg.cmd_list.Add(new NetMsg.Request.ReqStructUser.Monetary(true, true, true, true, true)); // 아임포트 변경 사항이 생김
        _msg.cmd_list.Add(new NetMsg.Request.NoParam.Command(CMD.get_user_energy.ToString())); // 강제 업로드를 구조적으로 하기로 했으나 아직 데이터 일원화가 되어 있지 않아서 임시 작업 해 두기로 함.


        BeginNCustomApply(_msg, delegate (NetManager.ErrorCode pErCode, List<NetMsg.NetMsgRes.NetMsgResBlock> pCmdList) // 실제 처리될 응답 함수
        {
            // 받아온 데이터 테이블 우선 적용
            if (pErCode == NetManager.ErrorCode.OK)
            {
                // 캐쉬 수치를 갱신시켜준다.
                NetManager.ApplyReciveStoreCMD(pCmdList[1]);

                // 에너지 수치를 갱신시켜준다.
                NetManager.ApplyReciveStoreCMD(pCmdList[2]);
            }

            // Runs on success and failure alike; on failure nothing is applied to NetManager.
            pCallback.Invoke(pErCode);
        });
    }

    // 해당 상품을 구매할 수 있는 유저의 서버정보 요청
    public void REQ_ORDER_NUM(string pProductID, BuildConfiguration.StoreType pStore, float pPrice, string pPlusStoreId, OnInQueryResultOrderNum pCallback)
    {
        NetMsg.Request.Msg _msg = GetMsgHolder(); // 메세지 홀더를 가져옵니다.
        // A null or empty plus store id selects the standard order-number command; any other value
        // sends the plus variant carrying that id.
        if (String.IsNullOrEmpty(pPlusStoreId))
        {
            //iamport
            _msg.cmd_list.Add(new NetMsg.Request.ReqStructInApp.IAP_OrderNumber(pProductID, (int)pStore, pPrice));
        }
        else
        {
            //iamport_plus
            _msg.cmd_list.Add(new NetMsg.Request.ReqStructInApp.IAP_Plus_OrderNumber(pProductID, (int)pStore, pPrice, pPlusStoreId));
        }
        BeginNCustomApply(_msg, delegate (NetManager.ErrorCode pErCode, List<NetMsg.NetMsgRes.NetMsgResBlock> pCmdList) // 실제 처리될 응답 함수
        {
            // On failure the callback receives an empty order number and server id -1.
            string _orderNum = string.Empty;
            int _serverID = -1;

            if (pErCode == NetManager.ErrorCode.OK)
            {
                _orderNum = pCmdList[0].ConvertToInData<string>("orderNum");
                _serverID = pCmdList[0].ConvertToInData <int>("server_id");
            }

            pCallback.Invoke(pErCode, _orderNum, _serverID);
        });
    }

    // 인앱 결제 최종 승인 요청
    public void REQUEST_EXTERNSTORE_RESULT(BuildConfiguration.StoreType pStore, string pProductId, long pGiftSeq, string pOrderNum, string pAcpNum, string pReceipt, int pServerID, string pPlusStoreId, OnCompleteIAP pCallback)
    {
        NetMsg.Request.Msg _msg = GetMsgHolder(); // 메세지 홀더를 가져옵니다.
        // Applies the same null-or-empty test on pPlusStoreId as REQ_ORDER_NUM to choose between
        // the standard and the plus result command.
        if (string.IsNullOrEmpty(pPlusStoreId))
        {
            _msg.cmd_list.Add(new NetMsg.Request.ReqStructInApp.ResultSendGameServer((int)pStore, pProductId, pGiftSeq, pReceipt, pOrderNum, pAcpNum, pServerID));
        }
        else
        {
            _msg.cmd_list.Add(new NetMsg.Request.ReqStructInApp.ResultSendGameServer_Plus((int)pStore, pProductId, pGiftSeq, pReceipt, pOrderNum, pAcpNum, pServerID, pPlusStoreId));
        }
        _msg.cmd_list.Add(new NetMsg.Request.ReqStructUser.Monetary(true, true, true, true, true)); // 아임포트 변경 사항이 생김
        _msg.cmd_list.Add(new NetMsg.Request.NoParam.Command(CMD.get_vip.ToString()));// VIP 레벨 강제 갱신
        // Block 3 returns the ruby balance read below as real and free, while blocks 1 and 2 carry
        // the currency and VIP refreshes.
        _msg.cmd_list.Add(new NetMsg.Request.NoParam.Command(CMD.get_user_ruby.ToString()));

        BeginNCustomApply(_msg, delegate (NetManager.ErrorCode pErCode, List<NetMsg.NetMsgRes.NetMsgResBlock> pCmdList) // 실제 처리될 응답 함수
        {
            // The VIP level is read from NetManager before anything is applied, so it holds the
            // level from before this purchase, and on failure both levels stay equal. Example: a
            // cached level of 2 and a response level of 3 give the callback 2, then 3.
            int _beforeLev = NetManager.vipStatus.vip;
            int _nowLev = _beforeLev;
            int _pReal = 0;
            int _pBonus = 0;
            // 받아온 데이터 테이블 우선 적용
            if (pErCode == NetManager.ErrorCode.OK)
            {
                // The VIP block is converted to a local value before ApplyReciveStoreCMD stores
                // it, so _nowLev comes straight from the response rather than from NetManager's
                // state.
                NetData.StatusVIP _vipBuffer = pCmdList[2].Convert<NetData.StatusVIP>();
                _nowLev = _vipBuffer.vip;

                // 캐쉬 수치를 갱신시켜준다.
                NetManager.ApplyReciveStoreCMD(pCmdList[1]);
                // 업뎃된 VIP정보를 갱신시켜준다.
                NetManager.ApplyReciveStoreCMD(pCmdList[2]);

                _pReal = pCmdList[3].ConvertToInData<int>("real");
                _pBonus = pCmdList[3].ConvertToInData<int>("free");
            }

            // OnCompleteIAP receives the earlier VIP level first and the new one second, followed
            // by the real and free ruby amounts.
            pCallback.Invoke(pErCode, _beforeLev, _nowLev, _pReal, _pBonus);
        });
    }

    #region NET_CORE_PROCESS - 네트워크 관련 자동화된 코드

    // 메시지 요청 및 실패시 과정에 대한 처리
    void BeginNCustomApply(NetMsg.NetMsgReq msgSet, NetManager.OnInvalidCheckCompleteList pCallback)
    {
        // Any non-OK code replaces the block list with an empty one. Handlers must therefore index
        // blocks only inside their OK branch, as each request method above does.
        DoRequestBegin(msgSet, delegate (NetManager.ErrorCode rErrorCode, List<NetMsg.NetMsgRes.NetMsgResBlock> rCmdList) // 실제 처리될 응답 함수
        {
            // 옳바르지 않을 경우
            if (rErrorCode != NetManager.ErrorCode.OK)
            {
                rCmdList = new List<NetMsg.NetMsgRes.NetMsgResBlock>();         // 내용물은 비어있음
            }

            pCallback(rErrorCode, rCmdList);
        });
    }
    // 실제 호출하는 메소드
    void DoRequestBegin(NetMsg.NetMsgReq msgSet, NetManager.OnInvalidCheckCompleteList pCallback, bool isSlefRetry = false)
    {
        // isSlefRetry is false only on the first send. Every resend, whether from this method, the
        // relogin branch or the failure dialog, passes true.
        StartCoroutine(NetManager.Instance.SendAndRecieve(msgSet, isSlefRetry, delegate (NetManager.NetResult result)
        {
            // 오류 발생 시 재시도
            if (result.resultCode < -99990)
            {
                // Result codes below -99990 count as transport failures and are resent
                // automatically. Example with a limit of 3: the count goes 0 to 1, 1 to 2 and 2 to
                // 3 across three resends, and the fourth failure opens the dialog instead, so a
                // request gets four attempts in all.
                if (autoRetryCount < BuildConfiguration.NET_ERROR_MAXRETRY)
                {
                    autoRetryCount++;
                    DoRequestBegin(msgSet, pCallback, true);
                    return;
                }
                else
                {
                    // The callback is not called here. It is handed to the dialog, which resends
                    // with it if the user chooses to retry.
                    ShowMsgReciveError(msgSet, result, pCallback);
                    return;
                }
            }
      
               autoRetryCount = 0;  // 정상 완료 시 retryCount 초기화

            List<NetMsg.NetMsgRes.NetMsgResBlock> _resultCMD;        // 서버가 내려준 명령을 읽음
            int _validErrCode = NetManager.CheckValidMsgBlock(out _resultCMD, result);      // 서버로 부터 받은 메시지를 분해하여 리스트 형태로 변환 후 에러코드를 반환 받음


            // On a cheat-guard code the caller's callback is never invoked; the exit dialog is
            // shown instead, and the application quits once the user answers.
            if (_validErrCode == (int)NetManager.ErrorCode.CHEAT_GUARD)
            {
                ShowExitError((NetManager.ErrorCode.CHEAT_GUARD));
            }
            else if (_validErrCode == (int)NetManager.ErrorCode.RELOGIN_REQ)
            {
                // A relogin code clears the retry count, sets the loader's server-progress flag
                // and resends the same message. The caller's callback waits until a later response
                // reaches another branch.
                autoRetryCount = 0;
                UISceneController.Instance.compLoader.isServerProgress = true;
                DoRequestBegin(msgSet, pCallback, true);
                return;
            }
            else
            {
                // Every other code, including OK and ordinary server errors, reaches the caller
                // together with the parsed blocks.
                pCallback((NetManager.ErrorCode)_validErrCode, _resultCMD);
            }

        }));
    }

    // 익셉션 오류 발생시 어플리케이션 종료
    void ShowExitError(NetManager.ErrorCode pErrorCode)
    {
        // The delegate is assigned on first use and reused for later dialogs.
        if (_userSelectedCallbackForExit == null)
        {
            _userSelectedCallbackForExit = ExitSelectCallbackFunc;
        }

        // 메시지를 보여줌
        alert.DoCommand(AlertBox.Act.OPEN, new AlertBox.AlertParam(AlertBox.AlertType.CONFIRM, new Vector2(700, 400), NetTable.GetSystemTxt(pErrorCode.ToString())), _userSelectedCallbackForExit, true);
    }

    // 익셉션 오류 발생시 어플리케이션 종료
    private static void ExitSelectCallbackFunc(AlertBox.UserSelect pExit)
    {
        // 어플리케이션 종료
        Application.Quit();
    }

    // 통신 실패시 처리
    void ShowMsgReciveError(NetMsg.NetMsgReq pMsgSet, NetManager.NetResult pResult, NetManager.OnInvalidCheckCompleteList pCallback)
    {
        // The loader is shown while the failure dialog is open and is hidden again only if the
        // user picks retry. On the quit path it stays visible until the application exits.
        ShowLoader(true);

        alert.DoCommand(AlertBox.Act.OPEN,
                new AlertBox.AlertParam(AlertBox.AlertType.SELECTABLE, new Vector2(700, 500), NetTable.GetSystemTxt(((NetManager.ErrorCode)pResult.resultCode).ToString())),
                delegate (AlertBox.UserSelect pSelectResult)
                {
                    autoRetryCount = 0; // retryCount 초기화                                        
                    // BUTTON_A resends the original message; any other choice opens a second
                    // confirmation whose only action is quitting.
                    if (pSelectResult == AlertBox.UserSelect.BUTTON_A)
                    {
                        ShowLoader(false);
                        DoRequestBegin(pMsgSet, pCallback, true);
                    }
                    else
                    {
                        alert.DoCommand(AlertBox.Act.OPEN,
                            new AlertBox.AlertParam(AlertBox.AlertType.CONFIRM, new Vector2(700, 400), NetTable.GetSystemTxt("app_exit_notification")), delegate (AlertBox.UserSelect pExit)
                        {
                            Application.Quit();
                        }, true);
                    }
                }, true);
    }

    // 메시지 홀더를 가져옵니다.
    NetMsg.Request.Msg GetMsgHolder()
    {
        // A new holder is built on every call with the current user token, so commands from
        // separate requests never share a message.
        NetMsg.Request.Msg _msg = new NetMsg.Request.Msg();
        _msg.token = NetManager.user.GetToken();
        return _msg;
    }

    public void ShowLoader(bool pIsActive)
    {
            // The null check lets the component work when no loader object is assigned.
            if (loader == null)
                return;
        
        loader.SetActive(pIsActive);
    }

    #endregion

    // 상점 리스트 요청 콜백
    public delegate void OnLoadCompleteProduct(NetManager.ErrorCode errorCode, List<NetData.IAP_Product> pProducts);
    // 캐쉬 리스트 요청 콜백
    public delegate void OnLoadCompleteProductWithCash(NetManager.ErrorCode errorCode, List<NetData.IAP_Product> pProducts, int pReal, int pBonus);
    // 룰렛 정보 콜백
    public delegate void OnLoadCompleteRoulette(NetManager.ErrorCode errorCode, List<NetData.EventRouletteInfo> pRoulette);
    // 룰렛 실행 결과 콜백
    public delegate void OnReqRouletteResult(NetManager.ErrorCode errorCode, List<NetData.ObtainObj> pObtain, int pProductId, int pCurNum);
    // 룰렛 누적 보상 획득 결과 콜백
    public delegate void OnReqRouletteAccuReward(NetManager.ErrorCode errorCode, List<NetData.ObtainObj> pObtain);
    // 상품 주문 번호 요청 콜백
    public delegate void OnInQueryResultOrderNum(NetManager.ErrorCode errorCode, string pOrderNum, int pServerID);
    // 인앱 결제 최종 확정 콜백
    public delegate void OnCompleteIAP(NetManager.ErrorCode errorCode, int nowLev, int afterLev, int pReal, int pBonus);
}
