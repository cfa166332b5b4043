/*
 * Sends game requests either to the logon server over HTTP or to the character server over TCP,
 * then routes the replies into the UI state chain. Callers build a NetMsg.NetMsgReq and pass it to
 * DoRequest or DoRequestBegin, which picks HTTPSendReq or TCPSendReq from the request's
 * NetStateIdx and wraps the caller's callback in a reply handler. That handler sorts each result
 * into one of three paths. Transport failures are resent up to
 * BuildConfiguration.NET_ERROR_MAXRETRY times, counted in the shared static autoRetryCount, and
 * server errors are resent without counting. Valid replies go through CheckValidMsgBlock, which
 * applies plain blocks to the current UI state at once and returns the command blocks to the
 * caller. The remaining methods are per-feature requests that build a message set and read the
 * returned blocks by position.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Facebook.Unity;
using UnityEngine;

namespace GameLib
{
    #region << Net Manager >>
    // -----------------------------------------------------------------------
    //  NetManager 네트웍 i/o 관리자
    // -----------------------------------------------------------------------
    // 
    //                                            [클라이언트-서버간 통신 계층]
    //
    // [Client] [**HTTPClient + NetMsg**] [LogonServer] [**TCPClient + NetMsg**] <-----> [CharacterServer]
    //
    //
    // -----------------------------------------------------------------------
    // 
    //                                                  [서비스 도메인 계층]
    //    
    //  [로긴1]     @ HTTPClient.Send( new NetMsg.LogIn2Req(...) ..)
    // 
    //  <-> [로긴1 response] 
    //
    //  [로긴2]     @ HTTPClient.Send( new NetMsg.SelectServerReq(...) ..) 
    //              @ NetTCPClient.ConnectSocket( NetData.Server server )
    //              @ NetTCPClient.Send( string data, Netdata.Socket.delegete_callback cb )
    //
    //  <-> [로긴2 response]
    // 
    //  [게임]      @ NetTCPClient.Send( string data, Netdata.Socket.delegete_callback cb )
    //              @ NetTCPClient::Thread::OnReciveProc < 118 >
    //              <-> [ Reqeuset cmd / Reponse Block cmd ]
    //
    // 
    //------------------------------------------------------------------------
    public partial class NetManager : SingletonWithMono<NetManager>
    {
        /// <summary>
        /// Result codes passed between the send layer, the reply checker and callers. Only CLEAR
        /// means success. DoRequestBegin treats any code at or above ERROR_NET_ERROR (-99990) as a
        /// reply that reached the client. It treats anything lower, such as ERROR_NET_TIMEOUT or
        /// ERROR_UNKNOWN, as a transport failure and resends.
        /// </summary>
        public enum ErrorCode
        {
            INVALID              = -11111111,       // MSG INVALID
            CLEAR                = 0,               // 정상
            ERROR_SERVER         = -100,            // 서버 에러
            ERROR_MSG            = -21,             // 보낼 MSG 오류
            ERROR_IN_RECIVE      = -20,             // 정상이 아님-알수 없는 상황(서버에서 보낸 msg에 에러가 존재.)
            ERROR_NOT_CONNECT    = -31,             // 네트웍 연결 아님
            ERROR_IN_SEND        = -32,             // 에러 넷웍 전송
            ERROR_NOT_FOUND_SVR  = -33,             // 게임서버 서버 주소 오류 
            ERROR_NOT_CONNECT_GS = -34,             // 게임 서버에 연결 실패.
            ERROR_NET_ERROR      = -99990,          // 오류 발생.
            ERROR_NET_TIMEOUT    = -99991,          // 네트웍 TIMEOUT.
            ERROR_UNKNOWN        = -99999,          // 기타오류.
        }

        //---------------------------------------------------------------------------------
        public delegate void delegete_callback(NetManager.NetResult result);                            //
        /// <summary>
        /// Callback shape for requests whose returned command blocks have already been applied to
        /// the UI, so only the outcome code is reported.
        /// </summary>
        public delegate void OnCompleteResult(ErrorCode rErrorCode);                                    //
        /// <summary>
        /// Callback shape for requests whose caller reads the returned blocks itself. On CLEAR the
        /// list holds the blocks CheckValidMsgBlock kept back from the UI. On error codes from
        /// CheckValidMsgBlock it is empty.
        /// </summary>
        public delegate void OnInvalidCheckCompleteList(ErrorCode rErrorCode, List <NetMsg.NetMsgRes.NetMsgResBlock> rCmdList);    //
        //---------------------------------------------------------------------------------

        //---------------------------------------------------------------------------------
        //
        // 【네트웍 라이브러리 PATTEN】 
        // ===========================================================================================================================
        // # ...
        // NetManager.instance.HTTPSendReq( 
        //             new NetMsg.LogIn2Req(idStr,passStr), 
        //             tempCallback
        //         )
        //
        // public static void (TEMP)Callback( ... ) {
        //
        // }
        //-----------------------------------------------------------------------------------


        //
        //-----------------------------------------------------------------------------------
        public static void LogIn1( string rIdString, string rPassString )
        {
            // Goes through SendReq, whose reply handler ReciveCallback has an empty body, so
            // nothing from the login reply is read here.
            NetManager.SendReq(new NetMsg.LogIn2Req(rIdString, rPassString));
        }

        //
        //-----------------------------------------------------------------------------------
        public static void SelectServer( GameData rGameData, OnInvalidCheckCompleteList pCallback )
        {
            // Uses the list-returning DoRequest overload, so the returned blocks are not applied
            // to the UI here and are left to pCallback.
            NetManager.DoRequest(rGameData.GetSelectServerMsgReq(), pCallback);
        }

        //
        //-----------------------------------------------------------------------------------
        public static void GetCheckServer(OnCompleteResult pCallback)
        {
            var msgSet = new NetMsg.NetMsgReq();
            msgSet.cmdBlocks.Add(Identifiers.ChkServer.GetMsgReqBlock());
            // The one-parameter lambda selects the OnCompleteResult overload of DoRequest, so
            // returned blocks are applied to the UI before pCallback sees the code.
            NetManager.DoRequest(msgSet, result => pCallback(result));
        }

        //
        //-----------------------------------------------------------------------------------
        public static void SceneUpdateInfo(OnCompleteResult pCallback)
        {
            // These UI-side counters and flags are read once here and sent as request data in the
            // blocks built below.
            var numberOfInaccessibleButton = UISceneController.Instance.rigging.NumberOfInaccessibleButton;
            var numberWorldLimitOver = UISceneController.Instance.rigging.IsOverWorldLimit;
            var numberdayMissionLimitOver = UISceneController.Instance.rigging.IsOverDayMissionLimit;
            var numberDayLoginMainStory = UISceneController.Instance.rigging.DayLoginMainStory;
            var lastStandBy = UISceneController.Instance.rigging.LastLoginStandby;
            // Starts from the build's default world key. It is replaced only when the current
            // scene is a MissionUI with a non-null current entry, whose last entered world id is
            // used instead.
            var LastEnterWorldId = BuildConfiguration.DEFAULT_WORLD_IDKEY;

            if ((UISceneController.Instance.current is MissionUI) &&
                ((UISceneController.Instance.current as MissionUI).current != null))
            {
              LastEnterWorldId = (UISceneController.Instance.current as MissionUI).current.lastEnterWorldID;
            }

            // The standby state and the world entry go in as command blocks, and the list and
            // limit queries go in as msgs entries. All of them are sent as one request.
            var msgSet = new NetMsg.NetMsgReq();
            msgSet.cmdBlocks.Add("last_stay_standby".InData(lastStandBy).GetMsgReqBlock());
            msgSet.msgs.Add("neighbor_artist_list".MsgReqArray());
            msgSet.msgs.Add("popular_artist_list".MsgReqArray());
            msgSet.msgs.Add("my_media_list".MsgReqArray());
            msgSet.msgs.Add("random_artist_list".MsgReqArray());
            msgSet.msgs.Add("bill_board_list".MsgReqArray());
            msgSet.msgs.Add("module_update".MsgReqArray());
            msgSet.msgs.Add("change_money_list".MsgReqArray());
            msgSet.msgs.Add("disable_button_list".InData(numberOfInaccessibleButton).MsgReqArray());
            msgSet.msgs.Add("world_limit_value".InData(numberWorldLimitOver).MsgReqArray());
            msgSet.msgs.Add("missionday_limit_value".InData(numberdayMissionLimitOver).MsgReqArray());
            msgSet.msgs.Add("maingirl_login_value".InData(numberDayLoginMainStory).MsgReqArray());
            msgSet.msgs.Add("ui_lobby".MsgReqArray());
            msgSet.cmdBlocks.Add(("world_enter".InDataStrings(LastEnterWorldId)).GetMsgReqBlock());

            // Both helpers combine their pending data before the send. The button-list query and
            // the push messages are added only when that data exists. The same conditions are
            // checked again after the reply, so MessageApply runs only for the parts that were
            // added.
            var inaccessibledata = new NetData.InaccessibleButtonData();
            inaccessibledata.Combine();
            if (inaccessibledata.Button_List != null) msgSet.msgs.Add("ui_required_button_list".MsgReqArray());

            var pushdata = new NetData.LocalPushCombine();
            pushdata.Combine();
            if (pushdata.SendMsgCount > 0) msgSet.AddMsgReq(pushdata.SendMsg);

            // Goes through the OnCompleteResult overload, so returned blocks reach the UI first.
            // Local data is applied only on CLEAR, but pCallback is called for every code that
            // comes back.
            NetManager.DoRequest(msgSet, result =>
            {
                if (result == ErrorCode.CLEAR)
                {
                    if (inaccessibledata.Button_List != null) inaccessibledata.MessageApply();
                    if (pushdata.SendMsgCount > 0) pushdata.MessageApply();
                }
                pCallback(result);
            });
        }

        //
        //-----------------------------------------------------------------------------------
        public static void DoRequest( NetMsg.NetMsgReq rRequestSet, OnCompleteResult pCallback )
        {
            // On CLEAR, each block returned by DoRequestBegin (the ones flagged as net commands)
            // is also pushed into the UI chain. Together with the blocks CheckValidMsgBlock
            // already applied, every block of a valid reply ends up applied. pCallback is called
            // for every code DoRequestBegin reports.
            NetManager.DoRequestBegin(rRequestSet, (rErrorCode, rCmdList) =>
            {
                if (rErrorCode == ErrorCode.CLEAR)
                {
                    for (int i = 0; i < rCmdList.Count; i++)
                    {
                        NetManager.ApplyReciveResultByGetCMD(rCmdList[i]);
                    }
                }

                pCallback(rErrorCode);
            });
        }

        //
        //-----------------------------------------------------------------------------------
        public static IEnumerator DoRequestManually(NetMsg.NetMsgReq msgSet, OnCompleteResult pCallback)
        {
            // Coroutine form of DoRequest. The reply lambda captures the result code and a done
            // flag, and the loop below polls them.
            ErrorCode pErCode = ErrorCode.CLEAR;
            bool isResult = false;

            // Passes false for isNetRetryCallback.
            DoRequestBegin(msgSet, (ErrorCode rErrorCode, List<NetMsg.NetMsgRes.NetMsgResBlock> rCmdList) =>
            {
                if (rErrorCode == ErrorCode.CLEAR)
                {
                    for (int i = 0; i < rCmdList.Count; i++)
                    {
                        NetManager.ApplyReciveResultByGetCMD(rCmdList[i]);
                    }
                }

                pErCode = rErrorCode;
                isResult = true;
            }, false);

            // Polls every half second, so pCallback runs up to about 0.5 s after the reply
            // arrives. If DoRequestBegin never reports, for instance when the reply leads to the
            // exit alert, the coroutine keeps waiting.
            while (!isResult)
            {
                yield return WaitSecond.Get(0.5f);
            }

            pCallback(pErCode);
        }

        //
        //-----------------------------------------------------------------------------------
        public static void DoRequest( NetMsg.NetMsgReq rRequestSet, OnInvalidCheckCompleteList pCallback )
        {
            // Hands the raw block list to pCallback without applying anything to the UI, so
            // callers index into it themselves.
            NetManager.DoRequestBegin(rRequestSet, (rErrorCode, rCmdList) =>
            {
                pCallback(rErrorCode, rCmdList);
            });
        }

        /// <summary>
        /// Core send path. It wraps pCallback in a reply handler and sends by HTTP or TCP according
        /// to NetStateIdx. On a transport failure or a server error it calls itself again with the
        /// same msgSet and pCallback, so one request may be sent several times before pCallback
        /// runs once.
        /// </summary>
        public static void DoRequestBegin( NetMsg.NetMsgReq msgSet, OnInvalidCheckCompleteList pCallback, bool isNetRetryCallback = false )
        {
            //
            //---------------------------------------------------------------
            // MARK: RECV DATA 
            NetManager.delegete_callback reciveResult = (NetManager.NetResult result) =>
            {
                List<NetMsg.NetMsgRes.NetMsgResBlock> revBlocks;
                int errorCode;

                // A result code of 0, or any negative above -99990, is treated as a received reply
                // and checked here. ERROR_NET_TIMEOUT, ERROR_UNKNOWN and the -99992 timeout code
                // from TCPSendCo fall to the resend branch instead.
                if (result.resultCode >= (int)ErrorCode.ERROR_NET_ERROR)
                {
                    // Any received reply resets the shared counter, so the retry budget only
                    // limits consecutive transport failures.
                    autoRetryCount = 0;
                    errorCode = NetManager.CheckValidMsgBlock(out revBlocks, result);
                    // Only an exact -20 reaches the exit alert, because CheckValidMsgBlock returns
                    // ERROR_IN_RECIVE plus the server's error code. With err_errCode 0 the sum is
                    // -20 and the app offers to quit. With err_errCode -5 the sum is -25, which
                    // goes to pCallback like any other error.
                    if (errorCode == (int)ErrorCode.ERROR_IN_RECIVE)
                    {
                        // This path offers only quitting, and pCallback is not called.
                        ShowExitError((ErrorCode)errorCode);
                    }
                    else if (errorCode == (int)ErrorCode.ERROR_SERVER)
                    {
                        // Server errors resend without counting toward the retry limit.
                        // isServerProgress is set back to true here, after CheckValidMsgBlock
                        // cleared it.
                        autoRetryCount = 0;
                        UISceneController.Instance.compLoader.isServerProgress = true;
                        NetManager.DoRequestBegin(msgSet, pCallback, true);
                    }
                    else
                    {
                        // Every other code, CLEAR included, reaches pCallback along with the
                        // blocks that were kept.
                        pCallback((ErrorCode)errorCode, revBlocks);
                    }
                }
                else
                {
                    // The counter starts at 0 and grows by one per failed attempt. After
                    // NET_ERROR_MAXRETRY resends in a row have failed (NET_ERROR_MAXRETRY + 1
                    // attempts in all), the next failure opens the retry prompt instead of
                    // resending.
                    if (autoRetryCount >= BuildConfiguration.NET_ERROR_MAXRETRY)
                    {
                        // 일정 입력 가능을 초과하면 Network 오류
                        NetManager.ShowMsgReciveError(msgSet, result, pCallback);
                    }
                    else
                    {
                        autoRetryCount++;
                        //
                        // 100회 이하면 네트웍 오류라고 판단. 자동 재전송.
                        NetManager.DoRequestBegin(msgSet, pCallback, true);
                    }
                }
            };

            //
            //---------------------------------------------------------------
            // MARK: SEND DATA
            if (msgSet.NetStateIdx == NetMsg.NetMsgReq.HTTPNetMsgIdx)
            {
                // Requests marked with the HTTP index go to the logon server; every other
                // NetStateIdx goes over TCP.
                NetManager.HTTPSendReq(msgSet, reciveResult);
            }
            else
            {
                NetManager.TCPSendReq(msgSet, reciveResult);
            }
        }

        //
        //-----------------------------------------------------------------------------------
        public static void DoRequestNoMsgBegin( NetMsg.NetMsgReq msgSet, OnInvalidCheckCompleteList pCallback, bool isNetRetryCallback = false )
        {
            //
            //---------------------------------------------------------------
            // MARK: RECV DATA 
            NetManager.delegete_callback reciveResult = (NetManager.NetResult result) =>
            {
                // Same reply handling as DoRequestBegin, with resends going back through this
                // method. The difference is the end of the retry budget: pCallback gets
                // ERROR_SERVER with an empty list instead of the retry prompt.
                List<NetMsg.NetMsgRes.NetMsgResBlock> revBlocks;
                int errorCode;

                if (result.resultCode >= (int)ErrorCode.ERROR_NET_ERROR)
                {
                    autoRetryCount = 0;
                    errorCode = NetManager.CheckValidMsgBlock(out revBlocks, result);
                    
                    if (errorCode == (int)ErrorCode.ERROR_IN_RECIVE)
                    {
                        ShowExitError((ErrorCode)errorCode);
                    }
                    else if (errorCode == (int)ErrorCode.ERROR_SERVER)
                    {
                        autoRetryCount = 0;
                        UISceneController.Instance.compLoader.isServerProgress = true;
                        NetManager.DoRequestNoMsgBegin(msgSet, pCallback, true);
                    }
                    else
                    {
                        pCallback((ErrorCode)errorCode, revBlocks);
                    }
                }
                else
                {
                    //
                    // 100회 이하면 네트웍 오류라고 판단. 자동 재전송.
                    if (autoRetryCount < BuildConfiguration.NET_ERROR_MAXRETRY)
                    {
                        // Counts the failed attempt before resending. The check above allows
                        // NET_ERROR_MAXRETRY resends, the same number as DoRequestBegin.
                        autoRetryCount++;
                        NetManager.DoRequestNoMsgBegin(msgSet, pCallback, true);
                    }
                    else
                    {
                        // 일정 입력 가능을 초과하면 Network 오류
                        pCallback(ErrorCode.ERROR_SERVER, new List<NetMsg.NetMsgRes.NetMsgResBlock>());
                    }
                }
            };

            //
            //---------------------------------------------------------------
            // MARK: SEND DATA
            if (msgSet.NetStateIdx == NetMsg.NetMsgReq.HTTPNetMsgIdx)
            {
                NetManager.HTTPSendReq(msgSet, reciveResult);
            }
            else
            {
                NetManager.TCPSendReq(msgSet, reciveResult);
            }
        }

        /// <summary>
        /// Asks the user whether to keep trying after the retry budget has run out. OK shows the
        /// TCP loader and resends through DoRequestBegin with the original request and callback.
        /// Any other choice opens a second confirm whose handler quits the app whatever the answer.
        /// </summary>
        private static void ShowMsgReciveError( NetMsg.NetMsgReq pMsgSet, NetManager.NetResult pResult, OnInvalidCheckCompleteList pCallback )
        {
            AlertBox.OnCallbackUserSelected pExitAppCallback = (AlertBox.UserSelect pSelectResult) =>
            {
                // Reset before either branch, so a resend after OK starts with a full retry
                // budget.
                NetManager.autoRetryCount = 0;

                if (pSelectResult == AlertBox.UserSelect.OK)
                {
                    //
                    // 10회 이상 재 시도 완료라면...다시 네트웍을 시도할지 받는다.
                    UISceneController.Instance.compLoader.SetShow(PreventLoader.Type.TCP, true);
                    NetManager.DoRequestBegin(pMsgSet, pCallback, true);
                }
                else
                {
                    // 앱 종료.
                    UISceneController.Instance.compAlert.DoCommand(AlertBox.Act.CONFIRM,
                        new AlertBox.AlertParam(
                            AlertBox.AlertType.CONFIRM,
                            new Vector2(700, 400),
                            NetTable.GetSystemTxt("app_exit_notification"),
                            32,
                            "message_btn_confirm",
                            "message_btn_cancel",
                            string.Empty,
                            string.Empty),
                            (AlertBox.UserSelect pExit) =>
                            {
                                UnityEngine.Application.Quit();
                            },
                            true);
                }
            };

            //
            // 10회 이상되었으면...다시 네트웍을 시도할지 받는다.
            UISceneController.Instance.compAlert.DoCommand(AlertBox.Act.CONFIRM,
                new AlertBox.AlertParam(
                    AlertBox.AlertType.CONFIRM,
                    new Vector2(700, 400),
                    NetTable.GetSystemTxt("app_exit_notification"),
                    32,
                    "message_btn_confirm",
                    "message_btn_cancel",
                    string.Empty,
                    string.Empty),
                    pExitAppCallback,
                    true);
        }

        /// <summary>
        /// Splits a valid reply. Blocks flagged IsNetCmd are returned to the caller in their
        /// original order, and every other block is applied to the current UI state at once.
        /// </summary>
        private static List<NetMsg.NetMsgRes.NetMsgResBlock> ApplyReciveResult(NetMsg.NetMsgRes result)
        {
            //---------------------------------------------------------------
            // MARK: NET CMD 처리.
            var publicBlock = new List<NetMsg.NetMsgRes.NetMsgResBlock>();

            for (int idx = 0; idx < result.CmdList.Count; idx++)
            {
                var curBlock = result.CmdList[idx];

                if (curBlock.IsNetCmd)
                {
                    publicBlock.Add(curBlock);
                }
                else
                {
                    //
                    // 현재 Scene(UI)에 정보를 변경한다.
                    NetManager.ApplyReciveResultByGetCMD(curBlock);
                }

            }

            return publicBlock;
        }

        /// <summary>
        /// Chooses where a block goes. Commands starting with "bill_board" or equal to
        /// "popular_artist_list" go to SystemScene's current state; the test is done in lower case,
        /// so "Bill_Board_List" also counts. All other commands go to the current UI scene, with
        /// SystemScene as the fallback when that is null. The block then walks up the _parent chain
        /// until some state's ApplyNetCMD returns true; if none does, it is dropped.
        /// </summary>
        private static void ApplyReciveResultByGetCMD( NetMsg.NetMsgRes.NetMsgResBlock curBlock )
        {
            //
            // 현재 Scene(UI)에 정보를 변경한다.
            UIBaseState UICmdTarget = (curBlock.cmd.ToLower().StartsWith("bill_board") == true ||
                                           curBlock.cmd.ToLower() == "popular_artist_list" )
                                        ? SystemScene.Instance.current
                                        : UISceneController.Instance.current;

            if (UICmdTarget == null)
            {
                UICmdTarget = SystemScene.Instance.current;
            }

            while (UICmdTarget != null && !UICmdTarget.ApplyNetCMD(curBlock))
            {
                UICmdTarget = UICmdTarget._parent;
            }
        }

        /// <summary>
        /// Unlike ApplyReciveResultByGetCMD, this tries only SystemScene's current state chain and
        /// does nothing when that has no current state.
        /// </summary>
        private static void ApplyReciveStoreCMD( NetMsg.NetMsgRes.NetMsgResBlock curBlock )
        {
            //
            // 현재 Scene(UI)에 정보를 변경한다.
            UIBaseState UICmdTarget = SystemScene.Instance.current;
            if (UICmdTarget == null)
            {
                return;
            }

            while (UICmdTarget != null && !UICmdTarget.ApplyNetCMD(curBlock))
            {
                UICmdTarget = UICmdTarget._parent;
            }
        }

        /// <summary>
        /// Scans the error blocks. Any error block whose errcode is ERROR_MSG (-21) makes the
        /// result false. Every other error block is pushed up the current UI scene's state chain
        /// after the scan. Non-error blocks are ignored, and an empty list returns true.
        /// </summary>
        private static bool CheckReciveResultByCmdError(List <NetMsg.NetMsgRes.NetMsgResBlock> revBlocks)
        {
            //---------------------------------------------------------------
            // MARK: NET CMD 처리.
            var result = true;
            var Errbuffer = new List<NetMsg.NetMsgRes.NetMsgResBlock>();

            for (int idx = 0; idx < revBlocks.Count; idx++)
            {
                var rBlock = revBlocks[idx];
                if (rBlock.IsNetErr)
                {
                    if (rBlock.ConvertToInData<int>("errcode") == (int)ErrorCode.ERROR_MSG)
                    {
                        result = false;
                    }
                    else
                    {
                        Errbuffer.Add(rBlock);
                    }
                }
            }

            if (Errbuffer.Count > 0)
            {
                for (int idx = 0; idx < Errbuffer.Count; ++idx)
                {
                    //
                    // 현재 Scene(UI)에 정보를 변경한다.
                    UIBaseState UICmdTarget = UISceneController.Instance.current;

                    while (UICmdTarget != null && !UICmdTarget.ApplyNetCMD(Errbuffer[idx]))
                    {
                        UICmdTarget = UICmdTarget._parent;
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Turns a raw result into a code plus the blocks kept for the caller. The checks run in
        /// this order: an unusable string gives ERROR_IN_RECIVE; an invalid or maintenance reply
        /// shows its alert and gives ERROR_IN_RECIVE plus the server code; ERROR_SERVER is passed
        /// through; a flagged message error returns its own code; a valid body applies and splits
        /// its blocks and gives CLEAR; anything else gives ERROR_UNKNOWN.
        /// </summary>
        private static int CheckValidMsgBlock( out List<NetMsg.NetMsgRes.NetMsgResBlock> CmdBlocks, NetManager.NetResult result )
        {
            //
            CmdBlocks = new List<NetMsg.NetMsgRes.NetMsgResBlock>();

            if (NetMap.SafeNetString(result.resultCode,result.data) == false)
            {
                return (int)NetManager.ErrorCode.ERROR_IN_RECIVE;
            }
            
            //
            var msg = NetMap.SafeGetRespData( result.data );
            
            // MARK: 서버로부터 받은 Json이 알수 없는 경우(에러)
            if (msg.t_invalid)
            {
                NetManager.ServerInvalidCase( msg.err_result_invalid );
               
                return (int)NetManager.ErrorCode.ERROR_IN_RECIVE + msg.err_errCode;
            }
            else if (msg.server_maintenance) {
                NetManager.ServerMaintenanceList(msg.Server_Maintenance_Err_Block);
                
                return (int)NetManager.ErrorCode.ERROR_IN_RECIVE + msg.err_errCode;
            }
            else if (msg.err_errCode == (int)NetManager.ErrorCode.ERROR_SERVER)
            {
                // Cleared here and set again by DoRequestBegin just before it resends.
                UISceneController.Instance.compLoader.isServerProgress = false;
                return msg.err_errCode;
            }
            else if (msg.Result_Block.MsgHasError)
            {
                return msg.Result_Block.ErrorCode;
            }
            
            //
            if (msg.Result_Block.IsValidate)
            {
                CmdBlocks = ApplyReciveResult(msg.Result_Block);
                return (int)NetManager.ErrorCode.CLEAR;
            }
            
            return (int)NetManager.ErrorCode.ERROR_UNKNOWN;
        }

        private static void ShowExitError(ErrorCode pErrorCode)
        {
            // Error alert using the TCP loader type, whose completion quits the app.
            UISceneController.Instance.ErrorAlertBox(
                pErrorCode,
                PreventLoader.Type.TCP,
                () => { Application.Quit(); });
        }

    }
    #endregion

    #region << 서버 <-> 클라 Structure >>
    // -----------------------------------------------------------------------
    //  SubModule(2) 서버 <-> 클라 Structure
    // -----------------------------------------------------------------------
    public partial class NetManager
    {
        //
        //-----------------------------------------------------------------------------------
        public static IEnumerator TCPSendCo(NetMsg.NetMsgReq pNetReqMsg, delegete_callback pCallback, bool isRetry = false )
        {
            // 재시도 아니면...
            if (isRetry == false)
            {
                // 만일 uid_payload가 0이면.
                if (NetMsg.NetMsgReq.lastPayload == 0)  {
                    // 시간에 비례해서 정보를 업데이트 한다.
                    var curTime = System.DateTime.Now;
                    // Seeds the counter from the millisecond part of the clock (0 to 999) whenever
                    // it is still 0. For example, a reading of 437 makes the first payload 438 and
                    // the next fresh send 439. A reading of 0 leaves it at 0, and the increment
                    // below makes the first payload 1. Retries keep the payload they already
                    // carry.
                    NetMsg.NetMsgReq.lastPayload = curTime.Millisecond;
                }

                // 푸쉬와 GS 간의 시계를 맞춘다.
                pNetReqMsg.payload = ++NetMsg.NetMsgReq.lastPayload;
            }

            //
            if (DynamicEnvironment.RemotServer == null)
            {
                // Without a RemotServer entry, ERROR_UNKNOWN is reported before anything is sent.
                // A null pCallback means nothing is reported.
                NetManager.NetResult errorResult = new NetManager.NetResult();
                errorResult.resultCode = (int)NetManager.ErrorCode.ERROR_UNKNOWN;
                if (pCallback != null) pCallback(errorResult);

                yield break;
            }

            if (DynamicEnvironment.NowGameServer == null ||
                string.IsNullOrEmpty(DynamicEnvironment.NowGameServer.host) ||
                DynamicEnvironment.NowGameServer.PortCharacterServer() <= 0)
            {
                // Same outcome when the game server entry is missing or lacks a host or a positive
                // character-server port.
                NetManager.NetResult errorResult = new NetManager.NetResult();
                errorResult.resultCode = (int)NetManager.ErrorCode.ERROR_UNKNOWN;
                if (pCallback != null) pCallback(errorResult);

                yield break;
            }

            //
            string sendPackData = NJson.Encode(pNetReqMsg);

            //
            NetManager.NetResult result = new NetManager.NetResult();
            // The send callback fills the result that is shared with this coroutine. A null reply
            // becomes ERROR_UNKNOWN (-99999), and anything else becomes code 0 with the raw text.
            bool isReceived = false;
            NetTCPClient.Send(sendPackData, pData =>
            {
                isReceived = true;
                if (pData == null)
                {
                    result.resultCode = (int)NetManager.ErrorCode.ERROR_UNKNOWN;
                }
                else
                {
                    result.resultCode = 0;
                    result.data = pData;
                }
            });

            //
            float elapsedTime = 0f;
            // Loops while the result code is at or below -99991. This relies on a fresh NetResult
            // starting in that range; the Send callback sets the code to 0 or -99999. The loop
            // also ends as soon as the Send callback has run, so a failed send is reported with
            // -99999 at once.
            while (!isReceived && result.resultCode <= -99991)
            {
                elapsedTime += Time.deltaTime;
                // elapsedTime sums Unity's scaled frame time, so TIMEOUT_LIMIT is in seconds of
                // game time. On timeout the code becomes -99992 with empty data, and pCallback
                // runs after a one-second wait. A reply arriving after that no longer reaches
                // pCallback.
                if (elapsedTime > BuildConfiguration.TIMEOUT_LIMIT)
                {
                    result.resultCode = -99992;
                    result.data = string.Empty;

                    yield return WaitSecond.Get(1f);

                    pCallback(result);
                    yield break;
                }

                // Checks once per frame.
                yield return null;
            }

            // Normal exit: pCallback gets 0 with the reply text, or ERROR_UNKNOWN.
            pCallback(result);
            yield return 0;
        }

        //
        //-----------------------------------------------------------------------------------
        public static void HTTPSendReq(NetMsg.NetMsgReq pReqMsg, delegete_callback pCallback )
        {
            //---------------------------------------------------------------
            // MARK: URL(NICKNAME) * REQ

            // req
            var unosecData = NetMap.SafeBoundNetStringByReq(pReqMsg);
            // The request text from SafeBoundNetStringByReq goes through SimpleXOR.Encode and then
            // UTF8.Encode. It is sent to the logon server URL as the only entry, "CODE", of the
            // dictionary passed to HTTPClient.Send.
            var reqEncodeBase64 = UTF8.Encode(SimpleXOR.Encode(unosecData));
            var CODE_PACK = new  Dictionary<string, string> { { "CODE", reqEncodeBase64 } };
            
            // 패킹.
            NetManager.HTTPClient.Send(
                DynamicEnvironment.LogonServerURL,
                CODE_PACK,
                new NetManager.delegete_callback((NetManager.NetResult result) => {
                    // UI->NET 상태 터미널 메세지(내부).
                    if (RuntimeSettings.Instance.DebugLog == true) {
                        // Logs only when debug logging is on. The line carries the request hash
                        // and the raw result code.
                        Debug.Log(@"[NET] TRY STATE : 상태복귀, HASH:..." + pReqMsg.Hash + @" : " + @"...result ret = " + result.resultCode);
                    }
                    
                    // XOR DECODE + 파싱
                    string decodeResultStr = (result.resultCode == 0) ? SimpleXOR.Encode(result.data) : "ERROR_NE";
                    
                    // Only a zero result code has its data passed back through SimpleXOR.Encode;
                    // any other code carries the text "ERROR_NE". The code itself is passed on to
                    // pCallback unchanged.
                    NetManager.NetResult mesultSet = new NetManager.NetResult(result.resultCode, decodeResultStr);
                    pCallback(mesultSet);
                }), 
                "웹 서버 로그인 중...", 0.5f,
                PreventLoader.Type.UTILITY_LOGON);
        }
        
        //
        //-----------------------------------------------------------------------------------
        public static IEnumerator HTTPSendCo( NetMsg.NetMsgReq pNetReqMsg , delegete_callback pCallback )
        {
            // Coroutine variant of the HTTP send. It sends only when server-state interlocking is
            // off or ServerInvalid still holds INVALID_DEFAULT. Otherwise no request is made, and
            // a built-in error reply is used instead.
            string decodeResultStr = string.Empty;

            var unosecData = NetMap.SafeBoundNetStringByReq(pNetReqMsg);
            if (BuildConfiguration.INTERLOCK_SERVER_STATE == false ||
                DynamicEnvironment.ServerInvalid == BuildConfiguration.INVALID_DEFAULT)
            {
                // ResultDat....
                NetManager.NetResult mesultSet = new NetManager.NetResult();
                bool isReceived = false;

                // Query
                string QueryStr = string.Empty;
                // ureqData is added to the request data before encoding, so the body sent here
                // differs from HTTPSendReq's for the same request.
                unosecData.Add(RuntimeSettings.Instance.ureqData);
                // 
                foreach ( var query in RuntimeSettings.Instance.QueryAction(unosecData) )
                {
                    QueryStr += query;
                }

                //---------------------------------------------------------------
                // MARK: URL(NICKNAME) * REQ

                // req
                var reqEncodeBase64 = UTF8.Encode(SimpleXOR.Encode(unosecData));

                var CODE_PACK = new Dictionary<string, string>
                {
                    { "CODE", reqEncodeBase64 },
                };


                // 패킹.
                NetManager.HTTPClient.Send(
                    DynamicEnvironment.LogonServerURL, 
                    CODE_PACK,
                    new NetManager.delegete_callback((NetManager.NetResult result) => {

                        // UI->NET 상태 터미널 메세지(내부).
                        if (RuntimeSettings.Instance.DebugLog == true) {
                            Debug.Log(@"[NET] TRY STATE : 상태복귀, HASH:..." + pNetReqMsg.Hash + @" : " + @"...result ret = " + result.resultCode);
                        }

                        // XOR DECODE + 파싱
                        decodeResultStr = (result.resultCode == 0) ? SimpleXOR.Encode(result.data) : "ERROR_NE";

                        // The HTTP code and the decoded text are stored for use after the wait,
                        // and the flag ends the loop below.
                        mesultSet.resultCode = result.resultCode;
                        mesultSet.data = decodeResultStr;
                        isReceived = true;
                    }), 
                    "웹 서버 로그인 중...", 0.5f, 
                    PreventLoader.Type.UTILITY_LOGON);
                
                //
                while (!isReceived) yield return null;
            }
            else {
                // Built only when nothing is sent: a reply-shaped JSON string whose single command
                // block carries DynamicEnvironment.ServerInvalid as its errcode.
                decodeResultStr = @"{""name"":""action_error"",""home_cmd"":{""cmd"":""invalid"",""result"":""invalid""},""cmdList"":[{""cmd"":""err_invalid"",""result"":""invalid"",""errcode"":" + DynamicEnvironment.ServerInvalid + @"}]}";
            }

            //
            if( pCallback != null ) {
                NetManager.NetResult result = new NetManager.NetResult();
                // The final code does not use the HTTP result code. It is 0 when
                // FuncIsCheckByErrStr accepts the text and ServerInvalid otherwise, so an HTTP
                // failure shows up only through the "ERROR_NE" text.
                result.resultCode = SimpleXOR.FuncIsCheckByErrStr(decodeResultStr) ? 0 : DynamicEnvironment.ServerInvalid;
                result.data = decodeResultStr;
                pCallback(result);
            }
        }
        
        //
        //-----------------------------------------------------------------------------------
        public static void TCPSendReq(NetMsg.NetMsgReq pReqMsg, delegete_callback pCallback)
        {
            // MARK: JSon-> 문자열 인코딩
            string sendPackData = NJson.Encode(pReqMsg);

            //
            if (DynamicEnvironment.RemotServer == null || 
                string.IsNullOrEmpty(DynamicEnvironment.RemotServer.host) ||
                DynamicEnvironment.RemotServer.PortCharacterServer() <= 0) {

                // Checks RemotServer for a host and a positive character-server port, and reports
                // ERROR_UNKNOWN at once when either is missing. Unlike TCPSendCo, it does not set
                // a payload on the request.
                NetManager.NetResult result = new NetManager.NetResult();
                result.resultCode = (int)NetManager.ErrorCode.ERROR_UNKNOWN;
                if (pCallback != null) pCallback(result);

                return;
            }

            // [동일한 메세지가 날라가는 경우가 발생.]
            NetTCPClient.Send(sendPackData, result => {
                // Any non-null reply gives code 0 with the raw text. A null reply gives
                // ERROR_UNKNOWN, which DoRequestBegin resends as a transport failure.
                if(result != null)
                {
                    NetManager.NetResult mesultSet = new NetManager.NetResult();
                    mesultSet.resultCode = 0;
                    mesultSet.data = result;
                    pCallback(mesultSet);
                }
                else
                {
                    NetManager.NetResult mesultSet = new NetManager.NetResult();
                    mesultSet.resultCode = (int)NetManager.ErrorCode.ERROR_UNKNOWN;
                    pCallback(mesultSet);
                }
            });
        }

        // 
        // -----------------------------------------------------------------------
        // 
        //                              [SendReq 계층]
        //                              
        // -----------------------------------------------------------------------
        public static void SendReq(NetMsg.NetMsgReq pReqMsg)
        {
            // Fire-and-forget send. The reply goes to ReciveCallback, so it gets no retry, no
            // checking and no UI application.
            if (pReqMsg.NetStateIdx == NetMsg.NetMsgReq.HTTPNetMsgIdx)   {
                NetManager.HTTPSendReq(pReqMsg, NetManager.ReciveCallback);
            }
            else  {
                NetManager.TCPSendReq(pReqMsg, NetManager.ReciveCallback);
            }
        }
        
        //
        //-----------------------------------------------------------------------------------
        public static void ServerMaintenanceList(NetMsg.NetMsgRes.NetMsgResBlock pBlock)
        {if (pBlock.cmd.Equals("server_maintenance_list")) {
                // Platform tag compared against each maintenance entry: Android gives "AOS",
                // iPhone gives "IOS", and any other platform gives "NONE".
                var option = @"NONE";
                if (DynamicEnvironment.activePlatform == RuntimePlatform.Android)
                {
                    option = @"AOS";
                }
                else if (DynamicEnvironment.activePlatform == RuntimePlatform.IPhonePlayer)
                {
                    option = @"IOS";
                }

                var serverList = pBlock.GetCmdDataToArray();

                for (var i = 0; i < serverList.Length; i++)
                {
                    var char_server = serverList[i]["char_server"];
                    var logon_server = serverList[i]["logon_server"];
                    
                    if(true)
                    {
                        // Each entry's "option" is upper-cased and split on '-', so "aos-ios"
                        // yields "AOS" and "IOS". Every match with this platform's tag opens the
                        // maintenance alert, so it can appear once per matching entry.
                        var maintenance_option = ((string)serverList[i]["option"]).ToUpper().Split('-');
                        for (var j = 0; j < maintenance_option.Length; j++)
                        {
                            if (option.Equals( maintenance_option[j])) ServerMaintenance();
                        }
                    }


                }

            }
        }

        //
        //-----------------------------------------------------------------------------------
        public static void ServerMaintenance()
        {
            // Confirm alert with no result handler, so choosing either button only dismisses it.
            UISceneController.Instance.AlertBox(new AlertBox.AlertParam(
                        AlertBox.AlertType.CONFIRM,
                        new Vector2(800f, 400f),
                        NetTable.GetSystemTxt("terminal_leave_notification"),
                        32,
                        "message_btn_confirm",
                        "message_btn_cancel",
                        string.Empty,
                        string.Empty),
                        null
                        );
        }

        //
        //-----------------------------------------------------------------------------------
        private static void ReciveCallback(NetManager.NetResult result)
        {

        }

        //
        //-----------------------------------------------------------------------------------
        public static void ServerInvalidCase( int NotResultCmdCode )
        {
            // OK quits at once. Any other choice opens a second confirm whose handler quits
            // whatever is picked, so every path ends the app.
            AlertBox.OnCallbackUserSelected pExitAppCallback = (AlertBox.UserSelect pExitResult) => {

                if (pExitResult == AlertBox.UserSelect.OK)
                {
                    // 앱 종료.
                    Application.Quit();
                    return;
                }

                // 앱 종료.
                UISceneController.Instance.compAlert.DoCommand(AlertBox.Act.CONFIRM,
                        new AlertBox.AlertParam(
                            AlertBox.AlertType.CONFIRM,
                            new Vector2(700, 400),
                            NetTable.GetSystemTxt("app_exit_notification"),
                            32,
                            "message_btn_confirm",
                            "message_btn_cancel",
                            string.Empty,
                            string.Empty),
                        (AlertBox.UserSelect pExit) =>
                        {
                            UnityEngine.Application.Quit();
                        },
                        true);
            };

            // First confirm, opened when CheckValidMsgBlock finds an invalid reply.
            UISceneController.Instance.compAlert.DoCommand(AlertBox.Act.CONFIRM,
                    new AlertBox.AlertParam(
                        AlertBox.AlertType.CONFIRM,
                        new Vector2(700, 400),
                        NetTable.GetSystemTxt("app_exit_notification"),
                        32,
                        "message_btn_confirm",
                        "message_btn_cancel",
                        string.Empty,
                        string.Empty),
                    pExitAppCallback,
                    true);
        }
        
    }
    #endregion

    #region << 현재 진행중인 임시 코드 >>
    // -----------------------------------------------------------------------
    //  TEMP SUB(1) : 현재 진행중인 임시 코드
    // -----------------------------------------------------------------------
    public partial class NetManager
    {
        //
        //-----------------------------------------------------------------------------------
        public static void GetDateGiftStore(Action<NetData.DateUserInfo> pCallback)
        {
            // Requests two command blocks. The callback reads them by position, so the reply list
            // needs at least two entries or the indexing throws.
            var msgSet = new NetMsg.NetMsgReq();
            msgSet.cmdBlocks.Add("open_date_receive".GetMsgReqBlock());
            msgSet.cmdBlocks.Add("info_user_gift".GetMsgReqBlock());
            NetManager.DoRequest(msgSet, (ErrorCode pErrorCode, List<NetMsg.NetMsgRes.NetMsgResBlock> pCmdList) =>
            {
                // The TCP loader is hidden before the code is checked, so it also goes away on
                // errors.
                UISceneController.Instance.TCPLoader(false);

                //
                if (pErrorCode != ErrorCode.CLEAR)
                {
                    // On failure the error is shown with no loader type and pCallback is skipped,
                    // so the caller hears nothing.
                    UISceneController.Instance.ErrorAlertBox(pErrorCode, PreventLoader.Type.None);
                    return;
                }

                //
                var userInfo = pCmdList[0].Convert<NetData.DateUserInfo>();
                NetManager.ApplyReciveStoreCMD(pCmdList[1]);
                CustomEventManager.DispatchEvent(CustomEvt.REFRESH_PROFILE);

                pCallback(userInfo);
            }
            );
        }

        //
        //-----------------------------------------------------------------------------------
        public static void GetSecredGift(Action<int, int, List<NetData.DateStoreProduct>> pCallback)
        {
            var msgSet = new NetMsg.NetMsgReq();
            msgSet.cmdBlocks.Add("info_secret_gift".GetMsgReqBlock());
            NetManager.DoRequest(msgSet,
                (ErrorCode pErrorCode, List<NetMsg.NetMsgRes.NetMsgResBlock> pCmdList) =>
            {
                UISceneController.Instance.TCPLoader(false);

                //
                if (pErrorCode != ErrorCode.CLEAR)
                {
                    UISceneController.Instance.ErrorAlertBox(pErrorCode, PreventLoader.Type.None);
                    return;
                }

                //
                int cashHouldValue = pCmdList[0].ConvertToInData<int>("real");
                int bonusHouldValue = pCmdList[0].ConvertToInData<int>("free");
                var itemList = pCmdList[1].ConvertToInData<NetData.DateStoreProduct[]>("secret_list").ToList();

                pCallback(cashHouldValue, bonusHouldValue, itemList);
            }
            );
        }

        //
        //-----------------------------------------------------------------------------------
        public static void RefreshSecredGift(Action pCallback)
        {
            // Three entries are sent: the refresh command, a "wallet" msg and the gift info. The
            // callback reads positions 1 and 2 of the reply list.
            var msgSet = new NetMsg.NetMsgReq();
            msgSet.cmdBlocks.Add("secret_gift_refresh".GetMsgReqBlock());
            msgSet.msgs.Add("wallet".MsgReqArray());
            msgSet.cmdBlocks.Add("info_secret_gift".GetMsgReqBlock());
            NetManager.DoRequest(msgSet,
                (ErrorCode pErrorCode, List<NetMsg.NetMsgRes.NetMsgResBlock> pCmdList) =>
            {
                UISceneController.Instance.TCPLoader(false);

                //
                if (pErrorCode != ErrorCode.CLEAR)
                {
                    UISceneController.Instance.ErrorAlertBox(pErrorCode, PreventLoader.Type.None);
                    return;
                }

                //
                NetManager.ApplyReciveStoreCMD(pCmdList[1]);
                CustomEventManager.DispatchEvent(CustomEvt.REFRESH_PROFILE);
                pCallback();


                //
                int cashHouldValue = pCmdList[2].ConvertToInData<int>("real");
                int bonusHouldValue = pCmdList[2].ConvertToInData<int>("free");

                PopDateGiftStore storePopup = SingletonWithMono<PopupManager>.Instance.GetCurrentPopup<PopDateGiftStore>();
                if (storePopup == null)
                {
                    return;
                }

                //
                storePopup.UpdateHolder(cashHouldValue, bonusHouldValue);
            }
            );
        }

        //
        //-----------------------------------------------------------------------------------
        public static void GetDateStoreBtn(int pColorIdx, string pMessage, Texture2D pTex)
        {
            // A single image-upload command, whose reply carries the url read below.
            var msgSet = new NetMsg.NetMsgReq();
            msgSet.cmdBlocks.Add("date_image_up".GetMsgReqBlock());
            NetManager.DoRequest(msgSet,
                (ErrorCode pErrorCode, List<NetMsg.NetMsgRes.NetMsgResBlock> pCmdList) =>
                {
                    UISceneController.Instance.TCPLoader(false);

                    //
                    if (pErrorCode != ErrorCode.CLEAR)
                    {
                        UISceneController.Instance.ErrorAlertBox(pErrorCode, PreventLoader.Type.None);
                        return;
                    }

                    //
                    var currUI = UISceneController.Instance.current;
                    if (currUI == null) return;
                    if (!(currUI is DateRoom)) return;

                    //
                    string url = pCmdList[0].ConvertToInData<string>("url");
                    (currUI as DateRoom).SendPhotoMessage(pColorIdx, pMessage, url);
                    // The returned url is used both in the photo message and as the key under
                    // which pTex is registered in the image pool.
                    SimpleSingletonWithMono<NetImagePool>.Instance.RegistTexture(url, pTex);
                }
            );
        }

        //
        //-----------------------------------------------------------------------------------
        public static void BillBoardReport(string pUrl)
        {
            var msgSet = new NetMsg.NetMsgReq();
            // The reported url travels as the command's string data.
            msgSet.cmdBlocks.Add("name_bill_report".InDataStrings(pUrl).GetMsgReqBlock());
            NetManager.DoRequest(msgSet,
                (ErrorCode pErrorCode, List<NetMsg.NetMsgRes.NetMsgResBlock> pCmdList) =>
            {
                UISceneController.Instance.TCPLoader(false);

                //
                if (pErrorCode != ErrorCode.CLEAR)
                {
                    UISceneController.Instance.ErrorAlertBox(pErrorCode, PreventLoader.Type.None);
                    return;
                }

                //
                var currUI = UISceneController.Instance.current;
                if (currUI == null) return;
                if (!(currUI is DateRoom)) return;

                //
                DateRoom dateUI = (currUI as DateRoom);

                //
                string msg = NetTable.GetUIFormat("chatting_billboard_report_confirm2", dateUI.somethingUserName);

                //
                UISceneController.Instance.AlertBox(new AlertBox.AlertParam(
                                                    AlertBox.AlertType.CONFIRM,
                                                    new Vector2(800, 400),
                                                    msg,
                                                    32,
                                                    "message_btn_confirm",
                                                    "message_btn_cancel",
                                                    string.Empty,
                                                    string.Empty),
                                                    null);

                //
                dateUI.RegistReport(pUrl);
            }
            );
        }

        //
        //-----------------------------------------------------------------------------------
        public static void LoginFireBase(OnCompleteResult pCallback)
        {
            //
            var msgSet = new NetMsg.NetMsgReq();
            // "firebase_login" is sent with no string arguments through DoRequestBegin, so
            // returned blocks are not applied to the UI.
            msgSet.cmdBlocks.Add("firebase_login".InDataStrings().GetMsgReqBlock());

            // The reply comes after this method returns, so its code goes to pCallback.
            NetManager.DoRequestBegin(msgSet, (ErrorCode rErrorCode, List<NetMsg.NetMsgRes.NetMsgResBlock> rCmdList) =>
            {
                // Log out
                if ((UISceneController.Instance.GetLastError().status != GameLib.PreventLoader.Error.Status.CLEAR) ||
                   (UISceneController.Instance.GetLastError().status != GameLib.PreventLoader.Error.Status.CLEAR))
                {
                    // The branch depends on the loader's last recorded error, not on rErrorCode.
                    // Any status other than CLEAR shows the error popup; otherwise the Facebook
                    // session is logged out. pCallback gets rErrorCode either way.
                    UISceneController.Instance.ShowErrorPopup();
                }
                else {
                    FB.LogOut();
                }

                pCallback(rErrorCode);
                return;
            }
            );
        }
    }
    #endregion
}
