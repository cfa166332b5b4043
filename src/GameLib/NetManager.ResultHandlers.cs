/*
 * Builds the completion callbacks that NetManager passes to its request senders. Each static
 * factory captures the caller's arguments and callback, and returns a lambda that runs when the
 * server answers. On success the lambdas read fields out of the response blocks in pCmdList by
 * position and key, write them into shared static state such as user, monetary and invenFriends,
 * or pass a trailing block to ApplyReciveResultByGetCMD. Most then call the caller back with
 * defaults on failure, while the buy, magic gacha reward, public photo and friend lookup handlers
 * show an error alert box and stop. The block indexes read here must match the order in which the
 * request added its commands.
 */
namespace GameLib
{
    using static GameLib.NetMsg;
    using static GameLib.NetMsg.NetMsgReq;
    using static GameLib.NetMsg.NetMsgRes;
    using static GameLib.NetMsg.Request;
    using System;
    using System.Collections.Generic;
    using System.Runtime.CompilerServices;
    using UnityEngine;
    using Debug = UnityEngine.Debug;

    /// <summary>
    /// Net Manager
    /// </summary>
    public partial class NetManager : SingletonWithMono<NetManager>
    {
        /// <summary>
        /// Every result delegate takes the error code first. The handlers below fill the remaining
        /// arguments from response data on success and with zero, empty or freshly constructed
        /// values otherwise.
        /// </summary>
        public delegate void OnCompleteResult(NetManager.ErrorCode pResultCode);
        public delegate void OnCompleteResultIncludeMessages(NetManager.ErrorCode pErrCode, List<string> messages);
        /// <summary>
        /// Receives the raw response blocks, one per command in the request, in the order the
        /// commands were added.
        /// </summary>
        public delegate void OnInvalidCheckCompleteList(NetManager.ErrorCode pErrCode, List<NetMsgResBlock> pCmdList);
        public delegate void OnResultCodyProducts(NetManager.ErrorCode pErCode, List<NetData.Codi> pList);
        public delegate void OnResultCostumeEnter(NetManager.ErrorCode pErCode, NetData.BadgeSaleInfo pList, List<NetData.Codi> appliedList);
        public delegate void OnResultCostumeProducts(NetManager.ErrorCode pErCode, NetData.BadgeSaleInfo pList);
        public delegate void OnResultGachaExcute(NetManager.ErrorCode pErrorCode, List<NetData.ObtainGacha> obtainList);
        public delegate void OnResultGachaGoolTime(NetManager.ErrorCode pErrorCode, NetData.CoolTimeGacha cool);
        public delegate void OnResultMagicGachaReward(NetManager.ErrorCode pErrorCode, int playCnt, int receiveCnt);
        public delegate void OnResultObtain(NetManager.ErrorCode pErCode, List<NetData.ObtainObj> obtainList);
        public delegate void OnResultChangePhoto(NetManager.ErrorCode pErCode, List<string> messages, string changeUrl);
        public delegate void OnResultRubyInformation(NetManager.ErrorCode pErCode, int garden, int free);
        public delegate void OnResultSupriseProducts(NetManager.ErrorCode pErCode, int useCnt, int totalCnt, List<NetData.SurpriseShopProduct> pList);
        public delegate void OnResultVehicleDisassemble(NetManager.ErrorCode pErCode, List<NetData.ObtainObj> list);
        public delegate void OnResultFriendList(NetManager.ErrorCode pErCode, int limitedCnt);
        public delegate void OnResultPlayerList(NetManager.ErrorCode pErCode, List<NetData.Friend> pList);

        /// <summary>
        /// Returns a callback that ignores Success and, for any other code, appends the code and
        /// CMD.get_garden_time to the two caller-owned lists. A caller batching several requests
        /// can inspect both lists afterward, and because they grow in step, index i in each
        /// describes the same failure.
        /// </summary>
        private static OnCompleteResult CollectGardenTimeFailure(List<ErrorCode> failureCode, List<CMD> FaliureCMD)
        {
            return (pResultCode) =>
            {
                if (pResultCode == ErrorCode.Success)
                {
                    return;
                }
                failureCode.Add(pResultCode);
                FaliureCMD.Add(CMD.get_garden_time);
            };
        }

        /// <summary>
        /// Wraps pCallback in a new lambda that only forwards the code. A null pCallback is not
        /// detected here; it throws when the result arrives.
        /// </summary>
        private static OnCompleteResult ForwardResult(OnCompleteResult pCallback)
        {
            return (pErrorCode) => pCallback(pErrorCode);
        }

        /// <summary>
        /// On success reads "real" into garden and "free" into free from block 0. On failure both
        /// stay 0 and pCmdList is never indexed, so an empty list is harmless in that case.
        /// </summary>
        private static OnInvalidCheckCompleteList OnRubyInformationResult(OnResultRubyInformation pCallback)
        {
            return (pErCode, pCmdList) =>
            {
                int garden = 0;
                int free = 0;
                if (pErCode == ErrorCode.Success)
                {
                    garden = pCmdList[0].ConvertToInData<int>("real");
                    free = pCmdList[0].ConvertToInData<int>("free");
                }
                pCallback(pErCode, garden, free);
            };
        }

        /// <summary>
        /// Applies the new ment to local user state only after the server confirms it, then calls
        /// the caller back whatever the outcome.
        /// </summary>
        private static OnCompleteResult OnUserMentResult(string pMent, OnCompleteResult pCallback)
        {
            return (pErCode) =>
            {
                if (pErCode == ErrorCode.Success)
                {
                    CustomApplyReciveUserMent(pMent);
                }
                pCallback(pErCode);
            };
        }

        /// <summary>
        /// The ment is applied locally only when the request actually carried one (pReqMent) and it
        /// succeeded. Messages come from block 0, or null when no blocks came back; Count is read
        /// even on failure, so pCmdList itself must not be null.
        /// </summary>
        private static OnInvalidCheckCompleteList OnUserMentMessagesResult(bool pReqMent, string pMent, OnCompleteResultIncludeMessages pCallback)
        {
            return (pErrCode, pCmdList) =>
            {
                if (pErrCode == ErrorCode.Success && pReqMent)
                {
                    CustomApplyReciveUserMent(pMent);
                }
                pCallback(pErrCode, pCmdList.Count >= 1 ? pCmdList[0].messages : null);
            };
        }

        /// <summary>
        /// Updates the local VIP mark to pShow only on success, then forwards the code.
        /// </summary>
        private static OnCompleteResult OnMarkVIPResult(bool pShow, OnCompleteResult pCallback)
        {
            return (pErCode) =>
            {
                if (pErCode == ErrorCode.Success)
                {
                    CustomApplyReciveUserMarkVIP(pShow);
                }
                pCallback(pErCode);
            };
        }

        /// <summary>
        /// Updates the local nick colour to pColorIdx only on success, then forwards the code.
        /// </summary>
        private static OnCompleteResult OnNickColorResult(int pColorIdx, OnCompleteResult pCallback)
        {
            return (pErCode) =>
            {
                if (pErCode == ErrorCode.Success)
                {
                    CustomApplyReciveUserNickColor(pColorIdx);
                }
                pCallback(pErCode);
            };
        }

        /// <summary>
        /// On success expects at least two blocks. Block 1 goes to ApplyReciveResultByGetCMD before
        /// the nickname is set locally, and block 0 is not read.
        /// </summary>
        private static OnInvalidCheckCompleteList OnNickNameResult(string pNick, OnCompleteResult pCallback)
        {
            return (pErCode, pCmdList) =>
            {
                if (pErCode == ErrorCode.Success)
                {
                    ApplyReciveResultByGetCMD(pCmdList[1]);
                    CustomApplyReciveUserNickName(pNick);
                }
                pCallback(pErCode);
            };
        }

        /// <summary>
        /// Hides the TCP loader first on every path. On failure it shows an alert and returns
        /// without calling pCallback. On success it stores block 0's "ea" in monetary under pKey
        /// and "dn" in monetary.dn, then raises the profile and bag refresh events so listeners
        /// read the new amounts. Finally it closes the current popup and runs the optional
        /// callback.
        /// </summary>
        private static OnInvalidCheckCompleteList OnMonetaryBuyResult(string pKey, Action pCallback)
        {
            return (pErrorCode, pCmdList) =>
            {
                UISceneController.Instance.TCPLoader(false);
                if (pErrorCode != ErrorCode.Success)
                {
                    UISceneController.Instance.ErrorAlertBox(pErrorCode, PreventLoader.Type.None, null);
                    return;
                }
                monetary[pKey] = pCmdList[0].ConvertToInData<int>("ea");
                monetary.dn = pCmdList[0].ConvertToInData<int>("dn");
                CustomEventManager.DispatchEvent(CustomEvt.REFRESH_PROFILE, new object[0]);
                CustomEventManager.DispatchEvent(CustomEvt.REFRESH_BAG, new object[] { false });
                SingletonWithMono<PopupManager>.Instance.ClosePopup();
                if (pCallback != null)
                {
                    pCallback();
                }
            };
        }

        /// <summary>
        /// Same loader and alert pattern as the buy handler: pCallback runs only on success, with
        /// "cnt" as the play count and "receive_cnt" as the received count from block 0.
        /// </summary>
        private static OnInvalidCheckCompleteList OnMagicGachaRewardResult(OnResultMagicGachaReward pCallback)
        {
            return (pErrorCode, pCmdList) =>
            {
                UISceneController.Instance.TCPLoader(false);
                if (pErrorCode != ErrorCode.Success)
                {
                    UISceneController.Instance.ErrorAlertBox(pErrorCode, PreventLoader.Type.None, null);
                    return;
                }
                int playCnt = pCmdList[0].ConvertToInData<int>("cnt");
                int receiveCnt = pCmdList[0].ConvertToInData<int>("receive_cnt");
                if (pCallback != null)
                {
                    pCallback(pErrorCode, playCnt, receiveCnt);
                }
            };
        }

        /// <summary>
        /// On success needs two blocks. Block 1 is applied and the grade is read from block 0's
        /// "grade" before the roulette ticket pop, which compares monetary.to with
        /// GameConfiguration's prevTicket.
        /// </summary>
        private static OnInvalidCheckCompleteList OnGradeResult(OnCompleteResult pCallback)
        {
            return (pErCode, pCmdList) =>
            {
                if (pErCode == ErrorCode.Success)
                {
                    ApplyReciveResultByGetCMD(pCmdList[1]);
                    CustomApplyReciveUserGrade(pCmdList[0].ConvertToInData<int>("grade"));
                    GameUtil.PopRouletteTicket(monetary.to, GameConfiguration.Instance.prevTicket);
                }
                pCallback(pErCode);
            };
        }

        /// <summary>
        /// On failure the caller receives a newly constructed CoolTimeGacha instead of parsed data.
        /// </summary>
        private static OnInvalidCheckCompleteList OnGachaCoolTimeResult(OnResultGachaGoolTime pCallback)
        {
            return (pErCode, pCmdList) =>
            {
                NetData.CoolTimeGacha cool = new NetData.CoolTimeGacha();
                if (pErCode == ErrorCode.Success)
                {
                    cool = pCmdList[0].Convert<NetData.CoolTimeGacha>();
                }
                pCallback(pErCode, cool);
            };
        }

        /// <summary>
        /// On success block 1 is applied first, then "obtain_list" from block 0 is copied into a
        /// new list and the roulette ticket pop runs. On failure the caller gets an empty list.
        /// </summary>
        private static OnInvalidCheckCompleteList OnGachaExcuteResult(OnResultGachaExcute pCallback)
        {
            return (pErCode, pCmdList) =>
            {
                List<NetData.ObtainGacha> obtainList = new List<NetData.ObtainGacha>();
                if (pErCode == ErrorCode.Success)
                {
                    ApplyReciveResultByGetCMD(pCmdList[1]);
                    obtainList = new List<NetData.ObtainGacha>(pCmdList[0].ConvertToInData<NetData.ObtainGacha[]>("obtain_list"));
                    GameUtil.PopRouletteTicket(monetary.to, GameConfiguration.Instance.prevTicket);
                }
                pCallback(pErCode, obtainList);
            };
        }

        /// <summary>
        /// Reads "obtain_list" as ObtainGacha entries and hands them to the caller as ObtainObj
        /// items. The steps and order otherwise match the gacha execute handler.
        /// </summary>
        private static OnInvalidCheckCompleteList OnObtainResult(OnResultObtain pCallback)
        {
            return (pErCode, pCmdList) =>
            {
                List<NetData.ObtainObj> obtainList = new List<NetData.ObtainObj>();
                if (pErCode == ErrorCode.Success)
                {
                    ApplyReciveResultByGetCMD(pCmdList[1]);
                    obtainList = new List<NetData.ObtainObj>(pCmdList[0].ConvertToInData<NetData.ObtainGacha[]>("obtain_list"));
                    GameUtil.PopRouletteTicket(monetary.to, GameConfiguration.Instance.prevTicket);
                }
                pCallback(pErCode, obtainList);
            };
        }

        /// <summary>
        /// On success stores "url" from block 0 as the photo url and sets the use flag to "y" or
        /// "n" from pUse. On failure changeUrl stays string.Empty and user.photo is untouched.
        /// </summary>
        private static OnInvalidCheckCompleteList OnChangePhotoResult(bool pUse, OnResultChangePhoto pCallback)
        {
            return (pErCode, pCmdList) =>
            {
                string changeUrl = string.Empty;
                if (pErCode == ErrorCode.Success)
                {
                    changeUrl = pCmdList[0].ConvertToInData<string>("url");
                    user.photo.use = pUse ? "y" : "n";
                    user.photo.url = changeUrl;
                }
                pCallback(pErCode, pCmdList.Count >= 1 ? pCmdList[0].messages : null, changeUrl);
            };
        }

        /// <summary>
        /// Takes no caller callback. The only effects are setting user.photo.profile_public to
        /// pType on success or showing an alert on failure.
        /// </summary>
        private static OnInvalidCheckCompleteList OnPublicPhotoResult(NetData.Photo.PublicPhotoType pType)
        {
            return (pErCode, pCmdList) =>
            {
                if (pErCode != ErrorCode.Success)
                {
                    UISceneController.Instance.ErrorAlertBox(pErCode, PreventLoader.Type.None, null);
                    return;
                }
                user.photo.profile_public = pType;
            };
        }

        /// <summary>
        /// Chains two requests. The first response yields "user_seq"; a second message then queries
        /// information for that one sequence through BeginNCustomApply. The caller gets the first
        /// entry of "others_list" only if both requests succeed and the list is non-empty; a
        /// failure at either step shows an alert instead.
        /// </summary>
        private static OnInvalidCheckCompleteList OnFriendSeqResult(Action<NetData.Friend> pCallback)
        {
            return (pErCode, pCmdList) =>
            {
                if (pErCode != ErrorCode.Success)
                {
                    UISceneController.Instance.ErrorAlertBox(pErCode, PreventLoader.Type.None, null);
                    return;
                }
                long userSeq = pCmdList[0].ConvertToInData<long>("user_seq");
                // Requests a message holder with the flag set to true to carry the follow-up
                // query.
                Msg msgSet = GetMsgHolder(true);
                List<long> seqList = new List<long>();
                seqList.Add(userSeq);
                msgSet.cmd_list.Add(new ReqStructFriend.InQueryInformation(seqList));
                BeginNCustomApply(msgSet, (pErCode2, pCmdList2) =>
                {
                    if (pErCode2 != ErrorCode.Success)
                    {
                        UISceneController.Instance.ErrorAlertBox(pErCode2, PreventLoader.Type.None, null);
                        return;
                    }
                    NetData.Friend[] others = pCmdList2[0].ConvertToInData<NetData.Friend[]>("others_list");
                    if (pCallback != null && others != null && others.Length > 0)
                    {
                        pCallback(others[0]);
                    }
                });
            };
        }

        /// <summary>
        /// On success reads the sale info from block 0 and "cody_list" from block 1, and applies
        /// block 2. Block 3 is applied only when exactly four blocks came back. Failure yields a
        /// new BadgeSaleInfo and an empty list, and the ?? also covers a null conversion result.
        /// </summary>
        private static OnInvalidCheckCompleteList OnCostumeEnterResult(OnResultCostumeEnter pCallback)
        {
            return (pErCode, pCmdList) =>
            {
                NetData.BadgeSaleInfo saleInfo = null;
                List<NetData.Codi> appliedList = new List<NetData.Codi>();
                if (pErCode == ErrorCode.Success)
                {
                    saleInfo = pCmdList[0].Convert<NetData.BadgeSaleInfo>();
                    appliedList = new List<NetData.Codi>(pCmdList[1].ConvertToInData<NetData.Codi[]>("cody_list"));
                    ApplyReciveResultByGetCMD(pCmdList[2]);
                    if (pCmdList.Count == 4)
                    {
                        ApplyReciveResultByGetCMD(pCmdList[3]);
                    }
                }
                pCallback(pErCode, saleInfo ?? new NetData.BadgeSaleInfo(), appliedList);
            };
        }

        /// <summary>
        /// On success expects two blocks: sale info from block 0, and block 1 applied. A null sale
        /// info is replaced by a new one.
        /// </summary>
        private static OnInvalidCheckCompleteList OnCostumeProductsResult(OnResultCostumeProducts pCallback)
        {
            return (pErCode, pCmdList) =>
            {
                NetData.BadgeSaleInfo saleInfo = null;
                if (pErCode == ErrorCode.Success)
                {
                    saleInfo = pCmdList[0].Convert<NetData.BadgeSaleInfo>();
                    ApplyReciveResultByGetCMD(pCmdList[1]);
                }
                pCallback(pErCode, saleInfo ?? new NetData.BadgeSaleInfo());
            };
        }

        /// <summary>
        /// The caller receives useCnt before totalCnt. For example, block 0 with "cnt" 5 and
        /// "sur_dc_buy_cnt" 2 yields pCallback(code, 2, 5, products), with products never null.
        /// </summary>
        private static OnInvalidCheckCompleteList OnSupriseProductsResult(OnResultSupriseProducts pCallback)
        {
            return (pErCode, pCmdList) =>
            {
                int totalCnt = 0;
                int useCnt = 0;
                List<NetData.SurpriseShopProduct> products = null;
                if (pErCode == ErrorCode.Success)
                {
                    totalCnt = pCmdList[0].ConvertToInData<int>("cnt");
                    useCnt = pCmdList[0].ConvertToInData<int>("sur_dc_buy_cnt");
                    products = new List<NetData.SurpriseShopProduct>(pCmdList[0].ConvertToInData<NetData.SurpriseShopProduct[]>("product_list"));
                    ApplyReciveResultByGetCMD(pCmdList[1]);
                }
                pCallback(pErCode, useCnt, totalCnt, products ?? new List<NetData.SurpriseShopProduct>());
            };
        }

        /// <summary>
        /// Block 1 is applied only when exactly two blocks came back; otherwise only "cody_list"
        /// from block 0 is used.
        /// </summary>
        private static OnInvalidCheckCompleteList OnCodyProductsResult(OnResultCodyProducts pCallback)
        {
            return (pErCode, pCmdList) =>
            {
                List<NetData.Codi> codyList = new List<NetData.Codi>();
                if (pErCode == ErrorCode.Success)
                {
                    codyList = new List<NetData.Codi>(pCmdList[0].ConvertToInData<NetData.Codi[]>("cody_list"));
                    if (pCmdList.Count == 2)
                    {
                        ApplyReciveResultByGetCMD(pCmdList[1]);
                    }
                }
                pCallback(pErCode, codyList);
            };
        }

        /// <summary>
        /// On success applies block 1, then copies "obtain_list" from block 0. Unlike the gacha
        /// handlers, it does not pop a roulette ticket.
        /// </summary>
        private static OnInvalidCheckCompleteList OnVehicleDisassembleResult(OnResultVehicleDisassemble pCallback)
        {
            return (pErCode, pCmdList) =>
            {
                List<NetData.ObtainObj> obtainList = new List<NetData.ObtainObj>();
                if (pErCode == ErrorCode.Success)
                {
                    ApplyReciveResultByGetCMD(pCmdList[1]);
                    obtainList = new List<NetData.ObtainObj>(pCmdList[0].ConvertToInData<NetData.ObtainObj[]>("obtain_list"));
                }
                pCallback(pErCode, obtainList);
            };
        }

        /// <summary>
        /// On success replaces the shared invenFriends with "friend_list" from block 0 and reads
        /// "Xcnt" as the limit passed to the caller. On failure invenFriends keeps its previous
        /// contents and the limit is 0.
        /// </summary>
        private static OnInvalidCheckCompleteList OnFriendListResult(OnResultFriendList pCallback)
        {
            return (pErCode, pCmdList) =>
            {
                int limitedCnt = 0;
                if (pErCode == ErrorCode.Success)
                {
                    invenFriends = new List<NetData.Friend>(pCmdList[0].ConvertToInData<NetData.Friend[]>("friend_list"));
                    invenFriends = invenFriends != null ? invenFriends : new List<NetData.Friend>();
                    limitedCnt = pCmdList[0].ConvertToInData<int>("Xcnt");
                }
                pCallback(pErCode, limitedCnt);
            };
        }

        /// <summary>
        /// Returns the "friend_list" players only through the callback and leaves the shared
        /// invenFriends untouched. On failure the caller gets an empty list.
        /// </summary>
        private static OnInvalidCheckCompleteList OnPlayerListResult(OnResultPlayerList pCallback)
        {
            return (pErCode, pCmdList) =>
            {
                List<NetData.Friend> players = new List<NetData.Friend>();
                if (pErCode == ErrorCode.Success)
                {
                    players = new List<NetData.Friend>(pCmdList[0].ConvertToInData<NetData.Friend[]>("friend_list"));
                }
                pCallback(pErCode, players);
            };
        }
    }
}
