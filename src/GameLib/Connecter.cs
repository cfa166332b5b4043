/*
 * Runs the startup and login sequence against a set of HTTP endpoints, with each result callback
 * starting the next request. ConnectGateServer fetches the gate result and stores it in
 * resultGate. The bundle code request and the bundle check build on resultGate. ConnectWorldServer
 * starts a separate chain: world list, then account auth on the chosen server, then game server
 * info. request_count is shared by every error dialog to limit manual retries, and it is reset
 * after some successful steps. CallAccountExist then checks and joins the account through
 * NetManager.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

namespace GameLib
{
    public class Connecter : SingletonWithMono<Connecter>
    {
        /// <summary>
        /// Gate-server reply decoded from JSON; its fields are read later from resultGate by the
        /// bundle step.
        /// </summary>
        public class CheckServerResult
        {
            public int code;
            public int sdk_sandbox;
            public int loading_game;
            public string asset_url;
            public string asset_version;
            public string asset_list;
            public string store;
            public string video;
            public string timeZone;

            public string close_fr;
            public string close_to;
            public bool IsSandBox
            {
                get
                {
                    return sdk_sandbox == 1;
                }
            }
            /// <summary>
            /// Appends asset_version directly to asset_url with no separator, giving the URL that
            /// ReqNetBundlePathQuery fetches.
            /// </summary>
            public string GetBundleCodePath
            {
                get
                {
                    return asset_url + asset_version;
                }
            }
        }
        public class BundleCode
        {
            public int aos;
            public int ios;
            /// <summary>
            /// Returns aos whatever the build target, so the ios value is never used here.
            /// </summary>
            public int GetCode {
                get {
                    return aos;
                }
            }
        }

        public class WorldServerResult
        {
            public class WorldInformation
            {
                public string id;
                public string name;
                public string closed;
                public int ccu;
                public int max;
                public int exists;
                /// <summary>
                /// Splits closed on '|'. A single piece gives the generic not-connected text;
                /// otherwise the first two pieces fill the inspection message, so "a|b" formats
                /// with a and b. Only called from OnCallbackSelectServer after closed is checked to
                /// be non-empty.
                /// </summary>
                public string closedMessage
                {
                    get
                    {
                        string[] txt = closed.Split('|');
                        if (txt.Length == 1)
                        {
                            return NetTable.GetSystemTxt("ERROR_SERVER_NOT_CONECT");
                        }
                        else
                        {
                            return string.Format(NetTable.GetSystemTxt("ERROR_NET_INSPECTION"), txt[0], txt[1]);
                        }
                    }
                }
                public bool isCreated
                {
                    get
                    {
                        return exists == 1;
                    }
                }
            }
            public int code;
            public List<WorldInformation> server_list;
        }

        public class AccountResult
        {
            public int code;
            public int res_cd;
            public int account_type;
            public string account_id;
            public string auth;
            public string mp_id;
            public string mp_token;
        }

        public class GameServer
        {
            public class GameServerInformation
            {
                public string host;
                public string character;
                public string play;

                /// <summary>
                /// Zero means "not parsed yet". A failed TryParse leaves zero, so the next call
                /// parses the string again.
                /// </summary>
                int _portCharacter = 0;
                int _portPlay = 0;
                public int PortCharacterServer()
                {
                    if (_portCharacter == 0)
                    {
                        int.TryParse(character, out _portCharacter);
                    }
                    return _portCharacter;
                }

                public int PortPlayServer()
                {
                    if (_portPlay == 0)
                    {
                        int.TryParse(play, out _portPlay);
                    }
                    return _portPlay;
                }

                /// <summary>
                /// Replaces play and reparses it at once. An unparsable value sets _portPlay to 0,
                /// so PortPlayServer parses play again on later calls.
                /// </summary>
                public int UpdatePort(string pUpdatePort)  // 포트 이동 시 포트 변경
                {
                    play = pUpdatePort;
                    int.TryParse(play, out _portPlay);
                    return _portPlay;
                }
            }
            public int code;
            public string close_fr;
            public string close_to;
            public GameServerInformation server;
            public GameServerInformation wgServer;
        }

        /// <summary>
        /// Counts the retries the user has accepted in ShowError; at 3 or more the dialogs only
        /// offer quitting. It is reset after the gate, world and account steps succeed.
        /// </summary>
        int request_count;
        /// <summary>
        /// Set only after a gate reply passes its code check; ReqNetBundlePathQuery and
        /// OnResultBundleCode read it, so they must run after that.
        /// </summary>
        CheckServerResult resultGate;

        public Connecter()
        {
        }

        /// <summary>
        /// Makes up to pMaxRequestCount attempts, pumping each WebNet one frame per MoveNext. It
        /// stops early on the first attempt without an error. The callback gets the error and text
        /// of the last attempt made: with 3 attempts where all fail, it is the third attempt's
        /// error.
        /// </summary>
        IEnumerator ReqNetBase(string pPath, int pMaxRequestCount, Action<string, string> pCallback)
        {
            WebNet.SetCert();
            WebNet web = null;
            WebNet.timeOut = 30000;
            for (int i = 0; i < pMaxRequestCount; ++i)
            {
                web = new WebNet(pPath);
                IEnumerator enumerator = web.GetEnumerator();
                while (enumerator.MoveNext())
                {
                    yield return null;
                }
                if (string.IsNullOrEmpty(web.error) || i == (pMaxRequestCount - 1))
                {
                    break;
                }
                // A failed attempt is disposed and one frame passes before a new WebNet is built
                // for the next try.
                web.Dispose();
                web = null;
                yield return null;
            }
            WebNet.timeOut = 30000;
            if (null != pCallback)
            {
                pCallback(web.error, web.text);
            }
            web.Dispose();
            web = null;
        }

        /// <summary>
        /// Forces SSL on, then runs three attempts and decodes the body into T before handing the
        /// error and object to pCallback.
        /// </summary>
        IEnumerator ReqNetBegin<T>(string pPath, Action<string, T> pCallback)
        {
            // ssl 사용 여부
            BuildConfiguration.USE_SSL = true;
            yield return StartCoroutine(ReqNetBase(pPath, 3, (string errorMsg, string result) => {
                // An empty body with no error is turned into an error string, so callers treat it
                // as a failure rather than a successful empty reply.
                if (string.IsNullOrEmpty(errorMsg) && string.IsNullOrEmpty(result))
                {
                    errorMsg = "Check Server Recive Error";
                }
                pCallback(errorMsg, NJson.Decode<T>(result));
            }));
        }

        public void ReqNetInQuery()
        {
            StartCoroutine(ReqNetBegin<CheckServerResult>(BuildConfiguration.CHECKSERVER_PATH, OnResultGateServer));
        }

        public void ReqNetBundlePathQuery()
        {
            // Depends on resultGate being set by OnResultGateServer; the URL is asset_url followed
            // by asset_version.
            StartCoroutine(ReqNetBegin<BundleCode>(resultGate.GetBundleCodePath, OnResultBundleCode));
        }

        public void ReqNetWorldQuery()
        {
            string pPath = BuildConfiguration.WORLDSERVER_PATH(AccountConfiguration.Instance.AccountType, AccountConfiguration.Instance.AccountID);
            StartCoroutine(ReqNetBegin<WorldServerResult>(pPath, OnResultWorldServer));
        }

        public void ReqNetAccountQuery(WorldServerResult.WorldInformation pServer, string pAddParam, string pLeaveType)
        {
            // The stored auth value is URL-escaped before it is placed in the query; pServer.id
            // picks the world and pLeaveType is passed as text.
            string pPath = BuildConfiguration.ACCOUNTSERVER_PATH(AccountConfiguration.Instance.AccountType, AccountConfiguration.Instance.AccountID, UnityEngine.WWW.EscapeURL(AccountConfiguration.Instance.AccountAuth), pServer.id, pLeaveType);
            if (!string.IsNullOrEmpty(pAddParam))
            {
                // Extra parameters from SendAccountAuth are joined with '&'; an empty string adds
                // nothing.
                pPath = string.Format("{0}&{1}", pPath, pAddParam);
            }
            // The lambda keeps pServer so OnResultAccount can both retry with it and save its id.
            StartCoroutine(ReqNetBegin<AccountResult>(pPath, (errorCode, result) => {
                OnResultAccount(errorCode, result, pServer);
            }));
        }

        public void ReqNetServerQuery()
        {
            // RecentServer must already hold the chosen server id; OnResultAccount sets it just
            // before this runs.
            string pPath = BuildConfiguration.GAMESERVER_PATH(AccountConfiguration.Instance.RecentServer);
            StartCoroutine(ReqNetBegin<GameServer>(pPath, OnResultGameServer));
        }

        /// <summary>
        /// Fetches the event key list with five attempts. An empty body leaves
        /// DynamicEnvironment.SetEventKey as it was. Otherwise the set is cleared and refilled with
        /// the non-empty pieces between '|', so "a||b" yields a and b.
        /// </summary>
        public IEnumerator ReqEventKey(BuildConfiguration.AccountType pAccountType)
        {
            yield return StartCoroutine(ReqNetBase(BuildConfiguration.HOST_EVENTKEY(pAccountType), 5, (errorMsg, result) => {
                if (string.IsNullOrEmpty(result))
                {
                    return;
                }
                DynamicEnvironment.SetEventKey.Clear();
                string[] stringArray = result.Split('|');
                Queue<string> queue = new Queue<string>();
                for (int i = 0; i < stringArray.Length; ++i)
                {
                    if (!string.IsNullOrEmpty(stringArray[i]))
                    {
                        queue.Enqueue(stringArray[i]);
                        DynamicEnvironment.SetEventKey.Add(stringArray[i]);
                    }
                }
            }
            ));
            yield return WaitSecond.EndOfFrame;
        }

        void ShowMsg(string pMsg, AlertBox.AlertType pType, Action pConfirmCallback, Action pCancleCallback = null)
        {
            UISceneController.Instance.ShowAlertBox(new AlertBox.AlertParam(pType, new Vector2(800f, 500f), pMsg), pConfirmCallback, pCancleCallback);
        }

        /// <summary>
        /// Only CLEAR returns true. The other listed codes show an alert and return false, and
        /// codes not listed return false with no alert, so callers simply stop.
        /// </summary>
        bool IsReciveParamClear(int pCode, object pResult)
        {
            BuildConfiguration.G_RESULT pResultType = (BuildConfiguration.G_RESULT)pCode;
            switch (pResultType)
            {
                case BuildConfiguration.G_RESULT.CLEAR:
                {
                    return true;
                }
                case BuildConfiguration.G_RESULT.MISS_PARAM:
                {
                    ShowMsg(NetTable.GetSystemTxt("ERROR_SERVER_NOT_CONECT"), AlertBox.AlertType.CONFIRM, Application.Quit);
                    break;
                }
                case BuildConfiguration.G_RESULT.CLOSE_SERVER:
                {
                    // The close_fr and close_to values are pulled from the result object by name,
                    // so any result type with those members works here.
                    ShowMsg(string.Format(NetTable.GetSystemTxt("ERROR_NET_INSPECTION"), Extension.GetValue<string>(pResult, "close_fr"), Extension.GetValue<string>(pResult, "close_to")), AlertBox.AlertType.CONFIRM, Application.Quit);
                    break;
                }
                case BuildConfiguration.G_RESULT.MOVE_STORE:
                {
                    string description;
                    if (BuildConfiguration.BUILD_TARGET_OS == BuildConfiguration.OSType.ios)
                    {
                        description = "luncher_apkdownload_IOS";
                    }
                    else
                    {
                        description = "luncher_apkdownload_Android";
                    }
                    // Whatever the user selects, the store link from the result's store member is
                    // opened and the app quits.
                    UISceneController.Instance.AlertBox(new AlertBox.AlertParam(AlertBox.AlertType.CONFIRM, new Vector2(700f, 400f), NetTable.GetSystemTxt(description)), (AlertBox.UserSelect pUserInput) => {
                        Application.OpenURL(Extension.GetValue<string>(pResult, "store"));
                        Application.Quit();
                    }
                    );
                    break;
                }
                case BuildConfiguration.G_RESULT.WRONG_ACCOUNT_TYPE:
                {
                    // Deletes every saved PlayerPrefs entry before the quit alert.
                    PlayerPrefs.DeleteAll();
                    ShowMsg(NetTable.GetSystemTxt("ERROR_SAVEFILE_CANNOT_FOUND"), AlertBox.AlertType.CONFIRM, Application.Quit);
                    break;
                }
            }
            return false;
        }

        /// <summary>
        /// Below three accepted retries, the dialog offers retry or quit, and accepting increments
        /// request_count and calls pRetryAction. From three on, only a quit alert is shown. The
        /// "\nCODE:BD_101" code gets its own phone-specific texts; other codes have the code
        /// appended to the message.
        /// </summary>
        void ShowError(string pErrorCode, Action pRetryAction)
        {
            if (request_count >= 3)
            {
                if (pErrorCode.Equals("\nCODE:BD_101"))
                {
                    ShowMsg(NetTable.GetSystemTxt("ERROR_NET_ASSETSERVER_PHONESHUTDOWN"), AlertBox.AlertType.CONFIRM, Application.Quit);
                    return;
                }
                ShowMsg(NetTable.GetSystemTxt("ERROR_NET_ASSETSERVER_SHUTDOWN") + pErrorCode, AlertBox.AlertType.CONFIRM, Application.Quit);
                return;
            }
            else if (pErrorCode.Equals("\nCODE:BD_101"))
            {
                ShowMsg(NetTable.GetSystemTxt("ERROR_NET_ASSETSERVER_PHONE"), AlertBox.AlertType.SELECTABLE, () =>
                {
                    request_count++;
                    if (pRetryAction != null)
                    {
                        pRetryAction();
                    }
                }, Application.Quit);
            }
            else
            {
                ShowMsg(NetTable.GetSystemTxt("ERROR_NET_ASSETSERVER_RETRY") + pErrorCode, AlertBox.AlertType.SELECTABLE, () => {
                    request_count++;
                    if (pRetryAction != null)
                    {
                        pRetryAction();
                    }
                }, Application.Quit);
            }

        }

        public void ConnectGateServer()
        {
            ReqNetInQuery();
        }

        /// <summary>
        /// Any transport error or undecodable reply goes to ShowError with the BD_101 code and
        /// ConnectGateServer as the retry.
        /// </summary>
        void OnResultGateServer(string pError, CheckServerResult pResult)
        {
            if (!string.IsNullOrEmpty(pError) || null == pResult)
            {
                ShowError("\nCODE:BD_101", ConnectGateServer);
                return;
            }
            if (!IsReciveParamClear(pResult.code, pResult))
            {
                return;
            }
            // resultGate is stored and the retry count is reset before the bundle request that
            // reads it.
            resultGate = pResult;
            request_count = 0;
            GetBundlePath();
        }

        public void GetBundlePath()
        {
            ReqNetBundlePathQuery();
        }

        void OnResultBundleCode(string pError, BundleCode pResult)
        {
            if (!string.IsNullOrEmpty(pError) || null == pResult)
            {
                ShowError("\nCODE:BD_100", GetBundlePath);
                return;
            }
            // The asset base path is asset_url followed by the bundle code and a slash, for
            // example "A" and code 12 give "A12/"; the asset list name comes from the gate reply.
            SingletonWithMono<BundleManager>.Instance.AllocateBasePath(string.Format(resultGate.asset_url + "{0}/", pResult.GetCode), resultGate.asset_list);
            DynamicEnvironment.VideoPath = resultGate.video;
            DynamicEnvironment.ClientBundleVersion = pResult.GetCode;
            // A sandbox gate reply marks the session as not live and picks the non-live web API;
            // otherwise both are set to live.
            IntroExternCheck._IsLive = !resultGate.IsSandBox;
            BuildConfiguration.SetWEBAPI(!resultGate.IsSandBox);
            CheckGateServer();
        }

        public void CheckGateServer()
        {
            StartCoroutine(CheckBundle());
        }

        IEnumerator CheckBundle()
        {
            // The checksum list and the stored hashes come first: the size check below reads them.
            if (SingletonWithMono<BundleManager>.Instance.isLoadBundleHash() == false)
            {
                UISceneController.Instance.CurPageSendMessage<IntroConnecter>("SetTextMent");
                yield return StartCoroutine(SingletonWithMono<BundleManager>.Instance.Ready());
            }
            // When an update is needed, the size prompt appears and the coroutine ends.
            // EXTERN_CHECK is then not reached from here, and accepting the prompt moves to the
            // download page instead. Declining quits.
            if (SingletonWithMono<BundleManager>.Instance.IsNeedUpdateBundle())
            {
                double one_mb = Math.Pow(1024, 2);
                double totalSize = SingletonWithMono<BundleManager>.Instance.GetBundleTotalSize();
                // Rounds the byte total up to whole megabytes. For 2,621,440 bytes, mbSize is
                // 2,097,152, giving 2, plus 1 for the remainder, which is 3. An exact 2 MB stays
                // 2.
                double mbSize = totalSize - (totalSize % one_mb);
                string popupMsg = NetTable.GetSystemTxt("luncher_assetdownload");
                // The size is only inserted when the localized text has a {0} slot; otherwise the
                // text is shown as is.
                bool isContain = popupMsg.Contains("{0}");
                string resultPopupMsg = isContain == true ? string.Format(popupMsg, mbSize / one_mb + (totalSize % one_mb > 0 ? 1 : 0)) : popupMsg;
                ShowMsg(resultPopupMsg, AlertBox.AlertType.SELECTABLE, () => {
                    UISceneController.Instance.ChangePage(UISceneController.Page.DOWN_BUNDLE);
                    UISceneController.Instance.CurPageSendMessage<IntroBundleBase>("SetBundleDownload");
                    FirebaseLogEvnet.Instance.FirebaseLogEvent("BUNDLE_DOWNLOAD_START");
                }, Application.Quit);
                yield break;
            }
            // With nothing to download, the update routine still runs without progress or finish
            // callbacks before EXTERN_CHECK is shown.
            yield return StartCoroutine(SingletonWithMono<BundleManager>.Instance.BeginUpdateFromServer(null, null));
            UISceneController.Instance.ChangePage(UISceneController.Page.EXTERN_CHECK);
        }

        /// <summary>
        /// Used from the download page; progress goes to pOnProgressByNum and EndBundleDownLoad
        /// runs on completion.
        /// </summary>
        public void BeginUpdateFromServer(Action<float, int, int> pOnProgressByNum = null)
        {
            StartCoroutine(SingletonWithMono<BundleManager>.Instance.BeginUpdateFromServer(pOnProgressByNum, EndBundleDownLoad));
        }

        public static void EndBundleDownLoad()
        {
            FirebaseLogEvnet.Instance.FirebaseLogEvent("BUNDLE_DOWNLOAD_DONE");
            UISceneController.Instance.CurPageSendMessage<IntroBundleBase>("EndSendMessage");
        }

        public void ConnectWorldServer()
        {
            ReqNetWorldQuery();
        }

        void OnResultWorldServer(string pError, WorldServerResult pResult)
        {
            // An empty or missing server_list counts as a failure even when the reply decoded.
            if (!string.IsNullOrEmpty(pError) || null == pResult || null == pResult.server_list || pResult.server_list.Count == 0)
            {
                // When the reply carries code 4, IsReciveParamClear may show its own alert. If it
                // reports not clear, the generic retry dialog is skipped.
                if (null != pResult && pResult.code == 4 && !IsReciveParamClear(pResult.code, pResult))
                {
                    return;
                }
                ShowError("\nCODE:BD_102", ConnectWorldServer);
                return;
            }
            if (!IsReciveParamClear(pResult.code, pResult))
            {
                return;
            }
            request_count = 0;
            UISceneController.Instance.CurPageSendMessage<IntroGameServer>("ShowWold", pResult);
        }

        /// <summary>
        /// A closed server only shows its closed message. Confirming then reloads the world list
        /// when pKeepServerName is set, or quits otherwise.
        /// </summary>
        public void OnCallbackSelectServer(WorldServerResult.WorldInformation pServer, bool pKeepServerName)
        {
            if (!string.IsNullOrEmpty(pServer.closed))
            {
                ShowMsg(pServer.closedMessage, AlertBox.AlertType.CONFIRM, pKeepServerName == true ? (Action)ConnectWorldServer : Application.Quit, null);
                return;
            }
            if (pKeepServerName)
            {
                // The exists checks apply only when pKeepServerName is set. A value of 2 shows the
                // full-server text and reloads the list. A value of 3 needs two confirmations in a
                // row before authenticating with leave type 2, and cancelling either dialog does
                // nothing.
                switch (pServer.exists)
                {
                    case 2:
                        ShowMsg(NetTable.GetSystemTxt("server_login_character_full"), AlertBox.AlertType.CONFIRM, ConnectWorldServer);
                        return;
                    case 3:
                        {
                            ShowMsg(NetTable.GetUITxt("out_retraction1"), AlertBox.AlertType.SELECTABLE, () =>
                            {
                                ShowMsg(NetTable.GetUITxt("out_retraction2"), AlertBox.AlertType.SELECTABLE, () =>
                                {
                                    SendAccountAuth(pServer, pKeepServerName, 2);
                                }, null);
                            }, null);
                            return;
                        }
                }
            }
            SendAccountAuth(pServer, pKeepServerName);
        }

        void SendAccountAuth(WorldServerResult.WorldInformation pServer, bool pKeepServerName, int pLeaveType = 0)
        {
            // The server name and id are stored only when the name is kept; OnResultAccount later
            // infers pKeepServerName from whether NowServerTxT is empty.
            DynamicEnvironment.NowServerTxT = pKeepServerName ? pServer.name : string.Empty;
            DynamicEnvironment.NowServerID = pKeepServerName ? pServer.id : string.Empty;
            UISceneController.Instance.CompueteLoader(true);
            StringBuilder pAddParam = new StringBuilder();
            // Only Google, Naver and GameCenter accounts add extra parameters; other account types
            // send an empty string, which ReqNetAccountQuery skips.
            switch (AccountConfiguration.Instance.AccountType)
            {
                case BuildConfiguration.AccountType.Google:
                    pAddParam.AppendFormat("userEmail={0}", WWW.EscapeURL(SingletonWithMono<NPluginController>.Instance._GameCenter.ID));
                    break;
                case BuildConfiguration.AccountType.Naver:
                    pAddParam.AppendFormat("userEmail={0}", WWW.EscapeURL(SingletonWithMono<NPluginController>.Instance._NaverLogin.GetEmail()));
                    break;
                case BuildConfiguration.AccountType.GameCenter:
                    NIOSGameCenter.IOSGameCenterAuth pAuth = SingletonWithMono<NPluginController>.Instance._IOSGameCenter.gameCenterAuth;
                    pAddParam.AppendFormat("IOSGCBundleId={0}&", WWW.EscapeURL(pAuth.app_bundle_id));
                    pAddParam.AppendFormat("IOSGCName={0}&", WWW.EscapeURL(pAuth.player_id));
                    pAddParam.AppendFormat("IOSGCPublicKeyUrl={0}&", WWW.EscapeURL(pAuth.public_key_url));
                    pAddParam.AppendFormat("IOSGCSignature={0}&", WWW.EscapeURL(pAuth.signature));
                    pAddParam.AppendFormat("IOSGCSalt={0}&", WWW.EscapeURL(pAuth.salt));
                    pAddParam.AppendFormat("IOSGCTimestamp={0}", WWW.EscapeURL(pAuth.timestamp));
                    break;
            }

            ReqNetAccountQuery(pServer, pAddParam.ToString(), pLeaveType.ToString());
        }

        public void OnResultAccount(string pError, AccountResult pResult = null, WorldServerResult.WorldInformation pServer = null)
        {
            UISceneController.Instance.CompueteLoader(false);
            if (!string.IsNullOrEmpty(pError) || null == pResult)
            {
                // The retry goes back through OnCallbackSelectServer, so the closed and exists
                // checks run again before the new auth request.
                ShowError("\nCODE:BD_102", () =>
                {
                    OnCallbackSelectServer(pServer, !string.IsNullOrEmpty(DynamicEnvironment.NowServerTxT));
                });
                return;
            }
            if (!IsReciveParamClear(pResult.code, pResult))
            {
                return;
            }
            // A non-zero res_cd stops the login. Code 11 restarts the app; any other code shows
            // the system text keyed "[M]:" plus the code and quits.
            if (pResult.res_cd != 0)
            {
                if (pResult.res_cd == 11)
                {
                    ShowMsg(NetTable.GetSystemTxt("ERROR_LOGIN_INFORMATIONCHANGE"), AlertBox.AlertType.CONFIRM, GameUtil.RestartAppForAOS);
                }
                else
                {
                    ShowMsg(NetTable.GetSystemTxt("[M]:" + pResult.res_cd), AlertBox.AlertType.CONFIRM, Application.Quit);
                }
                return;
            }
            request_count = 0;
            DynamicEnvironment.MP_ID = pResult.mp_id;
            // The returned id, auth and account type replace the stored ones before the game
            // server request, which reads RecentServer set two lines below.
            AccountConfiguration.Instance.AccountID = pResult.account_id;
            AccountConfiguration.Instance.AccountAuth = pResult.auth;
            AccountConfiguration.Instance.ServerAccountType = (BuildConfiguration.AccountType)pResult.account_type;
            UISceneController.Instance.RefreshAccount();
            // The loader turned off at entry is shown again for the game server request;
            // OnResultGameServer hides it.
            UISceneController.Instance.CompueteLoader(true);
            AccountConfiguration.Instance.RecentServer = pServer.id;
            CallReqNetServerQuery();
        }

        void CallReqNetServerQuery()
        {
            ReqNetServerQuery();
        }

        public void OnResultGameServer(string pError, GameServer pResult)
        {
            UISceneController.Instance.CompueteLoader(false);
            if (!string.IsNullOrEmpty(pError) || null == pResult)
            {
                ShowError("\nCODE:BD_102", CallReqNetServerQuery);
                return;
            }
            if (!IsReciveParamClear(pResult.code, pResult))
            {
                return;
            }
            // The game server hosts and ports are kept in DynamicEnvironment.RemotServer for the
            // user data page that follows.
            DynamicEnvironment.RemotServer = pResult;
            UISceneController.Instance.ChangePage(UISceneController.Page.RECIVE_USERDATA);
        }

        public void CallAccountExist()
        {
            // The stored user state starts empty at each login, as after a restart or logout; the reminders
            // saved at the last leave stay for LoadLocalPush (a logout or restart has already erased them).
            NetData.LocalPush[] saved = PlayerPrefsSerializer.DeSerialize<NetData.LocalPush[]>("LocalPushDataKey");
            NetManager.Clear();
            if (saved != null) PlayerPrefsSerializer.Serialize("LocalPushDataKey", saved);
            // A transport error only shows an alert. A missing account is routed as
            // ERROR_ACCOUNT_MISSING; an existing one is joined, and the join result goes to
            // OnResultInvestigation.
            NetManager.AccountExist(AccountConfiguration.Instance.ServerAccountType, AccountConfiguration.Instance.AccountID, (errorCode, exists) =>
            {
                if (errorCode != NetManager.ErrorCode.SUCCESS)
                {
                    UISceneController.Instance.ErrorAlertBox(errorCode);
                    return;
                }
                if (!exists)
                {
                    OnResultInvestigation(NetManager.ErrorCode.ERROR_ACCOUNT_MISSING);
                    return;
                }
                NetManager.AccountJoin(OnResultInvestigation);
            });
        }

        void OnResultInvestigation(NetManager.ErrorCode pResultSignErrorCode)
        {
            switch (pResultSignErrorCode)
            {
                case NetManager.ErrorCode.ERROR_ACCOUNT_MISSING:
                    {
                        // user_seq is set to -1 before the LOGIN page is shown for a missing
                        // account.
                        NetManager.user.user_seq = -1;
                        UISceneController.Instance.ChangePage(UISceneController.Page.LOGIN);
                        break;
                    }
                case NetManager.ErrorCode.ERROR_ACCOUNT_BANNED:
                    {
                        NetManager.AccountBlockInfo();
                        break;
                    }
                case NetManager.ErrorCode.SUCCESS:
                    {
                        // After a successful join, the user information is loaded. A load failure
                        // quits. A profile image block shows its end time before LOGIN; otherwise
                        // LOGIN opens directly.
                        NetManager.InqueryUserInformation((pResultBasicsErrorCode) =>
                        {
                            if (pResultBasicsErrorCode != NetManager.ErrorCode.SUCCESS)
                            {
                                UISceneController.Instance.ErrorAlertBox(pResultBasicsErrorCode, PreventLoader.Type.None, Application.Quit);
                                return;
                            }
                            if (NetManager.IsProfileBlcok == true)
                            {
                                string description = string.Format(NetTable.GetUITxt("profile_image_block_00"), NetManager.ProfileBlockTime.ToString("yyyy.MM.dd tt HH:mm"));
                                UISceneController.Instance.AlertBox(new AlertBox.AlertParam(AlertBox.AlertType.CONFIRM, new Vector2(800f, 500f), description), (AlertBox.UserSelect pSelect) => {
                                    UISceneController.Instance.ChangePage(UISceneController.Page.LOGIN);
                                });
                                return;
                            }
                            UISceneController.Instance.ChangePage(UISceneController.Page.LOGIN);
                        });
                    }
                    break;
                default:
                    {
                        // Any other code, including a banned account's follow-up being a separate
                        // case, ends with an alert that quits the app.
                        UISceneController.Instance.ErrorAlertBox(pResultSignErrorCode, PreventLoader.Type.None, Application.Quit);
                        break;
                    }
            }
        }
    }
}
