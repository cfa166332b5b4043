/*
 * Wraps the server requests for the date feature and the bulk refresh of a signed-in user's
 * secondary data, plus in-memory lookups over the stored scenario records. Each date request
 * method fills a holder from GetMsgHolder with one or more commands, switches the TCP loader on,
 * and passes the batch to BeginNCustomApply. That call's callback receives an error code and the
 * answer blocks in command order. RefreshEnumerator instead runs several batches one after another
 * through BeginNResultApplyEnumerator as a coroutine. The static constructor creates the shared
 * static stores, such as user and invenSotryRecord, that these methods and the scenario readers
 * work on.
 */
namespace GameLib
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Runtime.CompilerServices;
    using static GameLib.NetData;
    using static GameLib.NetMsg;
    using UnityEngine;

    public partial class NetManager : SingletonWithMono<NetManager>
    {
        /// <summary>
        /// Holds a result code and a string payload; resultCode starts at a fixed default until
        /// something assigns it.
        /// </summary>
        public class NetResult : IDisposable
        {
            public int resultCode = -99991;
            public string data = null;
            [MethodImpl(MethodImplOptions.NoInlining)]
            public NetResult() { }
            #region IDisposable implementation
            [MethodImpl(MethodImplOptions.NoInlining)]
            public void Dispose()
            {
                // Only the payload is released here; resultCode keeps its last value, so an
                // instance read after disposal still reports its code.
                data = null;
            }
            #endregion
        }

        #region methods

        #region read

        #region someshing

        /// <summary>
        /// Asks for the partner's date profile together with a monetary refresh in one batch. After
        /// the loader is switched off, REFRESH_PROFILE is dispatched before the callback runs, and
        /// the callback receives the first answer block converted to DateUserInfo.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void GetDateUserInfo(long pSomethinhUserSeq, Action<DateUserInfo> pCallback)
        {
            NetMsg.Request.Msg tPackage = NetManager.GetMsgHolder(true);

            tPackage.cmd_list.Add(new NetMsg.ReqStructDate.GetDateUserInfo(pSomethinhUserSeq));
            tPackage.cmd_list.Add(new NetMsg.Request.ReqStructUser.Monetary(true, true, true, true, true));
            UISceneController.Instance.TCPLoader(true);
            NetManager.BeginNCustomApply(
                tPackage,
                (ErrorCode pErCode, List<NetMsgRes.NetMsgResBlock> pCmdList) =>
                {
                    UISceneController.Instance.TCPLoader(false);
                    object tFriendObj = string.Empty;
                    bool tIsMe = false;
                    if (pErCode == ErrorCode.CLEAR)
                    {
                        pCmdList[0].TryGetValue("is_me", out tFriendObj);
                        tIsMe = tFriendObj.ToString().ToLower() == "true";
                    }
                    CustomEventManager.DispatchEvent(CustomEvt.REFRESH_PROFILE);
                    pCallback.Invoke(pCmdList[0].Convert<DateUserInfo>());
                });
        }

        /// <summary>
        /// Reads the ruby balance and the date store in a single round trip, then hands the
        /// callback the ruby count, the free count and the converted item list.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void GetDateStoreList(Action<int, int, List<DateStoreProduct>> pCallback)
        {
            NetMsg.Request.Msg tPackage = NetManager.GetMsgHolder(true);

            // The order of these two commands fixes the indexes read in the callback; adding a
            // command in front would shift ruby and the store to other blocks.
            tPackage.cmd_list.Add(new NetMsg.Request.NoParam.Command(CMD.get_user_ruby.ToString()));
            tPackage.cmd_list.Add(new NetMsg.Request.NoParam.Command(CMD.get_date_store_list.ToString()));
            UISceneController.Instance.TCPLoader(true);
            NetManager.BeginNCustomApply(
                tPackage,
                (ErrorCode pErCode, List<NetMsgRes.NetMsgResBlock> pCmdList) =>
                {
                    UISceneController.Instance.TCPLoader(false);
                    // Blocks answer in request order: the ruby command first, then the store list.
                    pCallback.Invoke
                    (
                        (int)pCmdList[0]["ruby"],
                        (int)pCmdList[1]["free_cnt"],
                        pCmdList[1].ConvertToInData<List<DateStoreProduct>>("item_list")
                    );
                });
        }

        /// <summary>
        /// The purchase is sent together with a monetary refresh and a ruby read, so balances are
        /// updated within the same round trip. The callback runs only when the purchase went through.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void BuyDateStorePurchase(long pToSeq, string pItemID, List<SelectSbox> pList, Action pCallback)
        {
            NetMsg.Request.Msg tPackage = NetManager.GetMsgHolder(true);

            tPackage.cmd_list.Add(new NetMsg.ReqStructDate.SetDateStorePurchase(pToSeq, pItemID, pList));
            tPackage.cmd_list.Add(new NetMsg.Request.ReqStructUser.Monetary(true, true, true, true, true));
            tPackage.cmd_list.Add(new NetMsg.Request.NoParam.Command(CMD.get_user_ruby.ToString()));
            UISceneController.Instance.TCPLoader(true);
            NetManager.BeginNCustomApply(
                tPackage,
                (ErrorCode pErCode, List<NetMsgRes.NetMsgResBlock> pCmdList) =>
                {
                    UISceneController.Instance.TCPLoader(false);
                    // On failure only the error box appears: REFRESH_PROFILE is not dispatched
                    // either, so profile listeners see no change for a rejected purchase.
                    if (pErCode != ErrorCode.CLEAR)
                    {
                        UISceneController.Instance.ErrorAlertBox(pErCode, PreventLoader.Type.None);
                        return;
                    }
                    CustomEventManager.DispatchEvent(CustomEvt.REFRESH_PROFILE);
                    pCallback.Invoke();
                });
        }

        /// <summary>
        /// Only the texture goes into the request; the answered url goes to the date partner with
        /// pColorIdx and pMessage, as GetDateStoreBtn does.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void SendDatePhoto(int pColorIdx, string pMessage, Texture2D pTex)
        {
            NetMsg.Request.Msg post = NetManager.GetMsgHolder(true);

            post.cmd_list.Add(new NetMsg.ReqStructDate.SetDatePhoto(pTex));
            UISceneController.Instance.TCPLoader(true);
            NetManager.BeginNCustomApply(
                post,
                (ErrorCode pErCode, List<NetMsgRes.NetMsgResBlock> pCmdList) =>
                {
                    UISceneController.Instance.TCPLoader(false);
                    // The answer is dropped when the current scene is no longer a DateRoom, for
                    // example after the user left while the upload was pending. In that case the
                    // texture is not registered in NetImagePool either.
                    DateRoom room = UISceneController.Instance.current as DateRoom;
                    if (pErCode != ErrorCode.CLEAR || room == null) return;
                    string url = pCmdList[0].ConvertToInData<string>("url");
                    room.SendPhotoMessage(pColorIdx, pMessage, url);
                    // Registration happens only after the photo message went out, keyed by the url
                    // the server returned rather than by any local name.
                    SimpleSingletonWithMono<NetImagePool>.Instance.RegistTexture(url, pTex);
                });
        }

        /// <summary>
        /// Sends a report about pUserSeq with a url and a numeric reason code; nothing is passed
        /// back to the caller.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void SetDateReport(long pUserSeq, string pUrl, int pReason)
        {
            NetMsg.Request.Msg post = NetManager.GetMsgHolder(true);

            post.cmd_list.Add(new NetMsg.ReqStructDate.SetDateReport(pUserSeq, pUrl, pReason));
            UISceneController.Instance.TCPLoader(true);
            NetManager.BeginNCustomApply(
                post,
                (ErrorCode pErCode, List<NetMsgRes.NetMsgResBlock> pCmdList) =>
                {

                });
        }

        #endregion someshing

        #region history

        /// <summary>
        /// Returns the shared list itself, not a copy, so a caller that adds or removes entries
        /// changes what every other reader of the scenario records sees.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<SenarioRecord> GetSenarioRecordList()
        { return invenSotryRecord; }

        /// <summary>
        /// Keeps the records whose episode and mode both match, in stored order. The mode
        /// comparison is ordinal and case-sensitive. When nothing matches, the result is a new
        /// empty list rather than null.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<SenarioRecord> GetSenarioRecordList(int pEpisode, string pMode)
        {
            List<SenarioRecord> result = new List<SenarioRecord>();

            for (int i = 0, end = invenSotryRecord.Count; i < end; i++)
            {
                SenarioRecord el = invenSotryRecord[i];
                if (el.episode == pEpisode && el.mode.Equals(pMode))
                {
                    result.Add(el);
                }
            }
            return result;
        }
        /// <summary>
        /// Same filter as the overload above but by mode alone, so every episode of that mode is
        /// returned.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<SenarioRecord> GetSenarioRecordList(string pMode)
        {
            List<SenarioRecord> result = new List<SenarioRecord>();

            for (int i = 0, end = invenSotryRecord.Count; i < end; i++)
            {
                SenarioRecord el = invenSotryRecord[i];
                if (el.mode.Equals(pMode))
                {
                    result.Add(el);
                }
            }
            return result;
        }
        /// <summary>
        /// Keeps every record of the mode except those of pExceptEpisode. For example, records of
        /// episodes 1, 2 and 3 with pExceptEpisode 2 give the records of episodes 1 and 3.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<SenarioRecord> GetSenarioRecordExceptEpisodeList(int pExceptEpisode, string pMode)
        {
            List<SenarioRecord> result = new List<SenarioRecord>();

            for (int i = 0, end = invenSotryRecord.Count; i < end; i++)
            {
                SenarioRecord el = invenSotryRecord[i];
                if (el.mode.Equals(pMode) && el.episode != pExceptEpisode)
                {
                    result.Add(el);
                }
            }
            return result;
        }

        /// <summary>
        /// Returns the first record in list order that matches episode, stage and mode, or null
        /// when none does.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static SenarioRecord GetSenarioRecord(int pEpisode, int pStage, string pMode)
        {
            for (int i = 0, end = invenSotryRecord.Count; i < end; i++)
            {
                SenarioRecord el = invenSotryRecord[i];
                // Records of another episode are skipped before the stage and mode checks are
                // made.
                if (el.episode != pEpisode)
                {
                    continue;
                }
                if (el.stage == pStage && el.mode.Equals(pMode))
                {
                    return el;
                }
            }
            return null;
        }
        /// <summary>
        /// Uses the same match as GetSenarioRecord but yields the record's position in
        /// invenSotryRecord, or -1 when there is no match, so the value can index that list
        /// directly.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static int GetSenarioRecordIdx(int pEpisode, int pStage, string pMode)
        {
            for (int i = 0, end = invenSotryRecord.Count; i < end; i++)
            {
                SenarioRecord el = invenSotryRecord[i];
                if (el.episode == pEpisode && el.stage == pStage && el.mode.Equals(pMode))
                {
                    return i;
                }
            }
            return -1;
        }

        #endregion history

        #endregion read

        #region util

        /// <summary>
        /// Has the BeginNCustomApply callback shape and ends the app on every path. An error shows
        /// the error box and quits when it is closed. Success reads the first block as an
        /// AccountBlock, shows its reason and period, and quits on confirm.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static void InitAccount(ErrorCode pErCode, List<NetMsgRes.NetMsgResBlock> pCmdList)
        {
            if (pErCode != ErrorCode.CLEAR)
            {
                UISceneController.Instance.ErrorAlertBox(pErCode, PreventLoader.Type.None, () =>
                {
                    Application.Quit();
                });
                return;
            }

            AccountBlock blockObj = pCmdList[0].Convert<AccountBlock>();

            // The reason comes first, then a blank line, then the from and to times as
            // year.month.day hour:minute joined by a tilde.
            string contentDesc = blockObj.reason + "\n\n" + blockObj.fr_dt.ToString("yyyy.MM.dd HH:mm") + " ~ " + blockObj.to_dt.ToString("yyyy.MM.dd HH:mm");

            UISceneController.Instance.ShowAlertBox(
                AlertBox.AlertParam.alertParam_confirm_700_400.SetContents(contentDesc)
                , () =>
                {
                    Application.Quit();
                }
                , null);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        static void RefreshMarkObjs(ElementContentsMark mark)
        {
            mark.UpdateMarks();
        }

        /// <summary>
        /// The chosen button is ignored, so any selection quits the application.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static void DoExit(AlertBox.UserSelect pExit)
        {
            Application.Quit();
        }

        #endregion util

        #region handlers

        #region COMMUNICATION

        /// <summary>
        /// Checks whether a date user exists. The callback always receives the error code. The flag
        /// is true only when the call succeeded and the exists value reads as true in any letter
        /// case; after a failure the placeholder string is compared instead, so the flag is false.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void Id_exist(OnAccountExists pCallback)
        {
            NetMsg.Request.Msg tPackage = GetMsgHolder(true);
            tPackage.cmd_list.Add(
                new NetMsg.Request.ReqStructCheck.DateUserExsist()
            );

            BeginNCustomApply(
                tPackage,
                (ErrorCode pErCode, List<NetMsgRes.NetMsgResBlock> pCmdList) =>
                {
                    UISceneController.Instance.TCPLoader(false);
                    object tFriendObj = string.Empty;
                    bool tExist = false;
                    if (pErCode == ErrorCode.CLEAR)
                    {
                        pCmdList[0].TryGetValue("exists", out tFriendObj);
                    }
                    tExist = tFriendObj.ToString().ToLower() == "true";
                    pCallback.Invoke(pErCode, tExist);
                });
        }

        #endregion MISC

        #region SUPPORT - SECONDARY USER DATA

        /// <summary>
        /// Coroutine that reloads secondary user data in up to five sequential batches, each
        /// awaited before the next is built. A failure does not stop the chain: the batch adds its
        /// error code and a command tag, and later batches still run. One code is reported at the
        /// end.
        /// </summary>
        public static IEnumerator RefreshEnumerator(NetManager.OnCompleteResult pCallback)
        {
            List<CMD> FaliureCMD = new List<CMD>();
            List<ErrorCode> failureCode = new List<ErrorCode>();
            NetMsg.Request.Msg reqMsgFriendly;
            NetMsg.Request.Msg reqMsgCostume;
            NetMsg.Request.Msg reqMsgBase;
            NetMsg.Request.Msg reqMsgGraden;

            // A pending tutorial update is pushed before anything else. The IsTutoUpdate flag is
            // cleared only on success, so after a failed push it stays set and a later refresh
            // sends it again.
            if (GameConfiguration.Instance.IsTutoUpdate)
            {
                reqMsgBase = NetManager.GetMsgHolder(true);
                reqMsgBase.cmd_list.Add(new Request.ReqStructConfig.ApplyTuto(GameConfiguration.Instance.TutoProgress));

                yield return NetManager.BeginNResultApplyEnumerator(reqMsgBase, (ErrorCode pResultCode) =>
                {
                    if (pResultCode != ErrorCode.CLEAR)
                    {
                        failureCode.Add(pResultCode);
                        FaliureCMD.Add(CMD.set_tutorial_status);
                    }
                    else
                    {
                        GameConfiguration.Instance.IsTutoUpdate = false;
                    }
                });
            }

            // Only friends of type f are requested here.
            reqMsgFriendly = NetManager.GetMsgHolder(true);
            reqMsgFriendly.cmd_list.Add(new Request.ReqStructFriend.ListByType(UIHelper.FriendType.f));

            yield return NetManager.BeginNResultApplyEnumerator(reqMsgFriendly, (ErrorCode pResultCode) =>
            {
                if (pResultCode != ErrorCode.CLEAR)
                {
                    failureCode.Add(pResultCode);
                    FaliureCMD.Add(CMD.get_friend_list);
                }
            });

            reqMsgCostume = NetManager.GetMsgHolder(true);
            reqMsgCostume.cmd_list.Add(new Request.NoParam.Command(CMD.get_costume_list.ToString()));

            yield return NetManager.BeginNResultApplyEnumerator(reqMsgCostume, (ErrorCode pResultCode) =>
            {
                if (pResultCode != ErrorCode.CLEAR)
                {
                    failureCode.Add(pResultCode);
                    FaliureCMD.Add(CMD.get_costume_list);
                }
            });

            reqMsgBase = NetManager.GetMsgHolder(true);
            reqMsgBase.cmd_list.Add(new Request.NoParam.Command(CMD.get_vip.ToString()));
            reqMsgBase.cmd_list.Add(new Request.NoParam.Command(CMD.get_cody_list.ToString()));
            reqMsgBase.cmd_list.Add(new Request.NoParam.Command(CMD.get_user_energy.ToString()));
            reqMsgBase.cmd_list.Add(new Request.NoParam.Command(CMD.get_item_list.ToString()));
            reqMsgBase.cmd_list.Add(new Request.NoParam.Command(CMD.get_user_coupons.ToString()));
            // get_tutorial_status is requested only while the tutorial is incomplete, so this
            // batch carries five or six commands.
            if (!GameConfiguration.Instance.IsTutoComplete())
                reqMsgBase.cmd_list.Add(new Request.NoParam.Command(CMD.get_tutorial_status.ToString()));

            yield return NetManager.BeginNResultApplyEnumerator(reqMsgBase, (ErrorCode pResultCode) =>
            {
                if (pResultCode != ErrorCode.CLEAR)
                {
                    failureCode.Add(pResultCode);
                    // Any failure of this batch is tagged with get_vip alone, whichever of its
                    // commands is involved.
                    FaliureCMD.Add(CMD.get_vip);
                }
            });

            reqMsgGraden = NetManager.GetMsgHolder(true);
            reqMsgGraden.cmd_list.Add(new Request.NoParam.Command(CMD.get_garden_time.ToString()));
            reqMsgGraden.cmd_list.Add(new Request.ReqStructGarden.InqueryGardenStatus(NetManager.user.user_seq, -1, -1));
            yield return NetManager.BeginNResultApplyEnumerator(reqMsgGraden, (ErrorCode pResultCode) =>
            {
                if (pResultCode != ErrorCode.CLEAR)
                {
                    failureCode.Add(pResultCode);
                    FaliureCMD.Add(CMD.get_garden_time);
                }
            });

            // With no failures, couple data is also fetched when couple_seq is positive, and that
            // call's code becomes the result. Otherwise failureCode[0], the earliest recorded
            // failure, is reported; for example, if the costume and garden batches both fail, the
            // costume batch's code is reported.
            if (FaliureCMD.Count == 0)
            {

                if (user.couple_seq > 0)
                {
                    NetManager.CoupleUserInQuery((ErrorCode pErCode) =>
                    {
                        pCallback.Invoke(pErCode);
                    });
                }
                else
                {
                    pCallback.Invoke(ErrorCode.CLEAR);
                }
            }
            else
            {
                pCallback.Invoke(failureCode[0]);
            }
        }

        #endregion SUPPORT - SECONDARY USER DATA

        #endregion handlers

        #endregion methods

        /// <summary>
        /// Runs once before NetManager's static members are first used, so shared stores such as
        /// invenSotryRecord start out as empty objects rather than null. Because of this, the
        /// scenario readers can iterate the list without checking it first.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static NetManager()
        {
            #region user

            user = new User();
            #endregion user

            #region secondary

            coupleUser = new Friend();
            monetary = new Monetary();
            coupleMonetary = new CoupleMonetary();
            invenCostume = new WearableInven();
            invenCodies = new List<Codi>();
            invenFriends = new List<Friend>();
            vipStatus = new StatusVIP();
            energyStatus = new StatusEnergy();
            invenCoupon = new List<Coupon>();
            attendHistory = new AttendObj();
            checkNew = new NewBadgeObj();
            hotTimeStatus = new HotTimeStatus();

            #endregion secondary

            #region Achievement & Tutorial
            syncWinnerInfo = new SyncWinnerInfo();
            markInfos = new List<MarkInfo>();
            magicGachaRewardInfo = new MagicGachaRewardInfo();
            #endregion Achievement & Tutorial

            #region senario

            invenSotryRecord = new List<SenarioRecord>();
            invenStarClear = new List<AchieveSenarioClear>();

            #endregion senario
            fashionSaleInfo = new FashionSale();
            // dressCodeList, _login_plus, _s_url and _userTournamentInfo start null, unlike the
            // stores around them, so code reading them has to allow for null.
            dressCodeList = null;

            gardenTimeInfo = new GardenTimeInfo();
            gardenInfo = new GardenInfo();
            otherGardenInfo = new GardenInfo();
            famBuffInfo = new FamBuff();
            localPushes = new List<LocalPush>();
            syncWinnerList = new List<SyncWinner>();

            // _ui_off gets 16 slots, each null until it is set.
            _ui_off = new string[16];
            _serverInterpolateTime = 0f;
            // _profileBlockTime starts at the default DateTime value.
            _profileBlockTime = new DateTime();

            #region conditional compile with plus

            _login_plus = null;
            _s_url = null;
            #endregion conditional compile with plus

            _needCostumeRefresh = false;
            _needBagRefresh = false;

            #region tournament
            _tournamentInfo = new TournamentInfo();
            _tournamentRank = new TournamentRank();
            _userTournamentInfo = null;
            #endregion tournament

            autoRetryCount = 0;
        }
    }
}
