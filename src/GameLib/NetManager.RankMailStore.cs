/*
 * Wraps ranking, nice-rank, mailbox, gift and store server calls in callback-style NetManager
 * methods. Nearly every method builds an index list and a list of request objects, passes the
 * request list and an id string to GetVariables, then hands both lists to ReqNetCMD together with
 * a lambda. When that lambda gets ErrorCode.NONE, it reads response blocks by position with
 * Convert or ConvertToInData. Some methods first push extra blocks into local state through
 * ApplyReciveResultByGetCMD, ApplyReciveStoreCMD or CustomApplyObtain. On any other code, parsing
 * is skipped and the caller's callback runs with defaults that are null, empty or -1 depending on
 * the method.
 */
using System;
using System.Security;
using System.Text;
using System.Collections.Generic;
using UnityEngine;
using System.Security.Cryptography;
using UnityEngine.Networking;
using UnityEngine.UI;
using static GameLib.NetData;
using UnityEngine.SceneManagement;
using static GameLib.NetMsg;

namespace GameLib {
    public class NetManager : SingletonWithMono<NetManager> {
        #region rank
        /// <summary>
        /// Builds one ranking request whose class depends on pType (cp, fp or anything else). When
        /// pIncludeOwn is true it appends an own-rank request, so cp with pIncludeOwn true sends
        /// InQueryRankCP then InQueryOwnRank("cp"). Only the ranking result matching pType can
        /// reach pCallback non-null; the other two are always null, and all three are null on
        /// error.
        /// </summary>
        public void InQueryRank(CommunityUtil.OnResultMaintenanceCheck pFunc, UIHelper.RankType pType, string pIdx, int pPage, int pCnt, bool pIncludeOwn, string pCpId, OnResultInQueryOwnRank pCallbackOwn, OnResultInQueryRank pCallback) {
            List<int> tIdxList = new List<int>();
            List<IDataReqBase> tReqList = new List<IDataReqBase>();

            // Any RankType other than cp and fp falls through to the general InQueryRank request.
            if(pType == UIHelper.RankType.cp) {                
                tReqList.Add(new NetData.InQueryRankCP(pIdx, pPage, pCnt, pIncludeOwn, pCpId));
            } else if(pType == UIHelper.RankType.fp) {
                tReqList.Add(new NetData.InQueryRankFam(pIdx, pPage, pCnt, pIncludeOwn, pCpId));
            } else {
                tReqList.Add(new NetData.InQueryRank(pIdx, pPage, pCnt, pIncludeOwn, pCpId));
            }

            if(pIncludeOwn == true) {
                // The own-rank request names the ranking type by the enum's ToString text, so
                // RankType.fp becomes "fp".
                tReqList.Add(new NetData.InQueryOwnRank(pType.ToString()));
            }

            tIdxList.Add(0);
            // GetVariables receives the finished request list before ReqNetCMD sends it, so every
            // request has to be added before this call.
            this.GetVariables(pIdx, tReqList);
            this.ReqNetCMD(tIdxList, tReqList, (ErrorCode pErCode, List<NetMsg.NetMsgRes.NetMsgResBlock> pCmdList) => {
                NetData.InQueryRank tInQueryRank = null;
                NetData.InQueryRankCP tInQueryRankCP = null;
                NetData.InQueryRankFam tInQueryRankFam = null;
                NetData.InQueryOwnRank tInQueryOwnRank = null;

                if(pErCode == NetManager.ErrorCode.NONE) {
                    if(pType == UIHelper.RankType.cp) {
                        // Blocks are read by position: the ranking block at 0 and, when requested,
                        // the own-rank block at 1, matching the order the requests were added in.
                        tInQueryRankCP = pCmdList[0].Convert<NetData.InQueryRankCP>();
                    } else if (pType == UIHelper.RankType.fp) {
                        tInQueryRankFam = pCmdList[0].Convert<NetData.InQueryRankFam>();
                    } else {
                        tInQueryRank = pCmdList[0].Convert<NetData.InQueryRank>();
                    }

                    if(pIncludeOwn == true) {
                        tInQueryOwnRank = pCmdList[1].Convert<NetData.InQueryOwnRank>();
                    }
                }

                // pCallbackOwn never receives null: on error, or when own rank was not requested,
                // it gets a fresh empty InQueryOwnRank.
                if(tInQueryOwnRank == null) {
                    tInQueryOwnRank = new NetData.InQueryOwnRank();
                }

                // pCallbackOwn is optional and runs before pCallback; pCallback is invoked with no
                // null check.
                if(pCallbackOwn != null) {
                    pCallbackOwn(pErCode, tInQueryOwnRank);
                }

                pCallback(pErCode, tInQueryRank, tInQueryRankCP, tInQueryRankFam);
            });
        }

        /// <summary>
        /// Requests the caller's own ranking reward for a type and id. GetVariables is keyed by
        /// pType here rather than pIdx, and the callback receives null on error.
        /// </summary>
        public void InQueryOwnRankReward(string pType, string pIdx, OnResultRankReward pCallback) {
            List<int> tIdxList = new List<int>();
            List<IDataReqBase> tReqList = new List<IDataReqBase>();

            tIdxList.Add(0);
            tReqList.Add(new NetData.InQueryOwnRewardRank(pType, pIdx));
            this.GetVariables(pType, tReqList);
            this.ReqNetCMD(tIdxList, tReqList, (ErrorCode pErCode, List<NetMsg.NetMsgRes.NetMsgResBlock> pCmdList) => {
                NetData.InQueryOwnRewardRank tInQueryOwnRewardRank = null;

                if(pErCode == NetManager.ErrorCode.NONE) {
                    tInQueryOwnRewardRank = pCmdList[0].Convert<NetData.InQueryOwnRewardRank>();
                }

                pCallback(pErCode, tInQueryOwnRewardRank);
            });
        }
        #endregion

        #region nice rank
        /// <summary>
        /// Fetches the list of nice-rank seasons for pIdx as plain strings.
        /// </summary>
        public void InQuerySeasons(CommunityUtil.OnResultMaintenanceCheck pFunc, string pIdx, bool pReflesh, OnResultNiceRankSeason pCallback) {
            List<int> tIdxList = new List<int>();
            List<IDataReqBase> tReqList = new List<IDataReqBase>();

            tIdxList.Add(0);
            tReqList.Add(new NetData.InQueryNiceSeasons(pIdx));
            this.GetVariables(pIdx, tReqList);
            this.ReqNetCMD(tIdxList, tReqList, (ErrorCode pErCode, List<NetMsg.NetMsgRes.NetMsgResBlock> pCmdList) => {
                List<string> tSeasons = null;

                if(pErCode == NetManager.ErrorCode.NONE) {
                    // The seasons array is copied into a new List; on error the callback gets
                    // null, not an empty list.
                    tSeasons = new List<string>(pCmdList[0].ConvertToInData<string[]>("seasons"));
                }
                pCallback(pErCode, tSeasons);
            });
        }

        /// <summary>
        /// Fetches the top-five nice-rank entries for pIdx. The result starts as an empty object
        /// and is replaced by the converted block on success. If conversion yields null, it is
        /// replaced again by an empty object, so pCallback never gets null.
        /// </summary>
        public void InQueryNiceRankTOP5Season(string pIdx, OnResultNiceRankTOP5 pCallback) {
            List<int> tIdxList = new List<int>();
            List<IDataReqBase> tReqList = new List<IDataReqBase>();

            tIdxList.Add(0);
            tReqList.Add(new NetData.InQueryNiceSeasonTOP5(pIdx));
            this.GetVariables(pIdx, tReqList);
            this.ReqNetCMD(tIdxList, tReqList, (ErrorCode pErCode, List<NetMsg.NetMsgRes.NetMsgResBlock> pCmdList) => {
                NetData.InQueryNiceTop5 tInQueryNiceTop5 = new NetData.InQueryNiceTop5();

                if(pErCode == NetManager.ErrorCode.NONE) {
                    tInQueryNiceTop5 = pCmdList[0].Convert<NetData.InQueryNiceTop5>();
                }

                if(tInQueryNiceTop5 == null) {
                    tInQueryNiceTop5 = new NetData.InQueryNiceTop5();
                }

                pCallback(pErCode, tInQueryNiceTop5);
            });
        }

        /// <summary>
        /// Queries one page of nice-rank entries for a type and season; pPage and pCnt go into
        /// InQueryNiceRankSeason unchanged, and GetVariables is keyed by pSeason. Like the top-five
        /// query, the callback never receives null.
        /// </summary>
        public void InQueryNiceRank(string pType, string pSeason, int pPage, int pCnt, OnResultNiceRanking pCallback) {
            List<int> tIdxList = new List<int>();
            List<IDataReqBase> tReqList = new List<IDataReqBase>();

            tIdxList.Add(0);
            tReqList.Add(new NetData.InQueryNiceRankSeason(pType, pSeason, pPage, pCnt));
            this.GetVariables(pSeason, tReqList);
            this.ReqNetCMD(tIdxList, tReqList, (ErrorCode pErCode, List<NetMsg.NetMsgRes.NetMsgResBlock> pCmdList) => {
                NetData.InQueryNiceRanking tInQueryOwnRank = new NetData.InQueryNiceRanking();

                if(pErCode == NetManager.ErrorCode.NONE) {
                    tInQueryOwnRank = pCmdList[0].Convert<NetData.InQueryNiceRanking>();
                }

                if(tInQueryOwnRank == null) {
                    tInQueryOwnRank = new NetData.InQueryNiceRanking();
                }
                pCallback(pErCode, tInQueryOwnRank);
            });
        }

        /// <summary>
        /// Sends the same request as InQueryNiceRank with the same null-free result, but
        /// GetVariables is keyed by pIdx, so the season and the variable key can differ.
        /// </summary>
        public void InQueryNiceRankBySeason(CommunityUtil.OnResultMaintenanceCheck pFunc, string pType, string pIdx, string pSeason, int pPage, int pCnt, OnResultNiceRanking pCallback) {
            List<int> tIdxList = new List<int>();
            List<IDataReqBase> tReqList = new List<IDataReqBase>();

            tIdxList.Add(0);
            tReqList.Add(new NetData.InQueryNiceRankSeason(pType, pSeason, pPage, pCnt));
            this.GetVariables(pIdx, tReqList);
            this.ReqNetCMD(tIdxList, tReqList, (ErrorCode pErCode, List<NetMsg.NetMsgRes.NetMsgResBlock> pCmdList) => {
                NetData.InQueryNiceRanking tInQueryOwnRank = new NetData.InQueryNiceRanking();

                if(pErCode == NetManager.ErrorCode.NONE) {
                    tInQueryOwnRank = pCmdList[0].Convert<NetData.InQueryNiceRanking>();
                }

                if(tInQueryOwnRank == null) {
                    tInQueryOwnRank = new NetData.InQueryNiceRanking();
                }
                pCallback(pErCode, tInQueryOwnRank);
            });
        }

        /// <summary>
        /// Reads the caller's own nice totals from named fields of block 0. The callback's argument
        /// order (rank, accumulate, today, fs_enable) differs from the read order, so keep both in
        /// step when adding fields. On error every value stays 0, which only the error code tells
        /// apart from a real zero.
        /// </summary>
        public void InQueryOwnNice(string pType, OnResultOwnNice pCallback) {
            List<int> tIdxList = new List<int>();
            List<IDataReqBase> tReqList = new List<IDataReqBase>();

            tIdxList.Add(0);
            tReqList.Add(new NetData.InQueryOwnNice(pType));
            this.GetVariables(pType, tReqList);
            this.ReqNetCMD(tIdxList, tReqList, (ErrorCode pErCode, List<NetMsg.NetMsgRes.NetMsgResBlock> pCmdList) => {
                // accumulate is read as a long while today, rank and fs_enable are read as int.
                long tAccumulate = 0;
                int tDailyAccmulate = 0;
                int tRank = 0;
                int tFsRank = 0;

                if(pErCode == NetManager.ErrorCode.NONE) {
                    tAccumulate = pCmdList[0].ConvertToInData<long>("accumulate");
                    tDailyAccmulate = pCmdList[0].ConvertToInData<int>("today");
                    tRank = pCmdList[0].ConvertToInData<int>("rank");
                    tFsRank = pCmdList[0].ConvertToInData<int>("fs_enable");
                }
                pCallback(pErCode, tRank, tAccumulate, tDailyAccmulate, tFsRank);
            });
        }

        /// <summary>
        /// Fetches nice-fan data for pIdx, with the same empty-object fallback as the other
        /// nice-rank queries, so the callback never receives null.
        /// </summary>
        public void InQueryNeiceFans(CommunityUtil.OnResultMaintenanceCheck pFunc, string pIdx, OnResultNiceFans pCallback) {
            List<int> tIdxList = new List<int>();
            List<IDataReqBase> tReqList = new List<IDataReqBase>();

            tIdxList.Add(0);
            tReqList.Add(new NetData.InQueryNiceFans(pIdx));
            this.GetVariables(pIdx, tReqList);
            this.ReqNetCMD(tIdxList, tReqList, (ErrorCode pErCode, List<NetMsg.NetMsgRes.NetMsgResBlock> pCmdList) => {
                NetData.InQueryNiceFans tInQuerNiceFans = new NetData.InQueryNiceFans();

                if(pErCode == NetManager.ErrorCode.NONE) {
                    tInQuerNiceFans = pCmdList[0].Convert<NetData.InQueryNiceFans>();
                }

                if(tInQuerNiceFans == null) {
                    tInQuerNiceFans = new NetData.InQueryNiceFans();
                }
                pCallback(pErCode, tInQuerNiceFans);
            });
        }
        #endregion

        #region mailbox
        /// <summary>
        /// Sends a fan-service product to a list of user ids and, in the same batch, an
        /// InProductItem("get") request whose result updates local product state. Indices 0 and 1
        /// are registered, one per request.
        /// </summary>
        public void FanServiceAll(string pIdx, int pProductId, List<long> pToUsers, OnReultFanServiceAll pCallback) {
            List<int> tIdxList = new List<int>();
            List<IDataReqBase> tReqList = new List<IDataReqBase>();

            tIdxList.Add(0);
            tIdxList.Add(1);

            tReqList.Add(new NetData.InFanServiceAll(pIdx, pProductId, pToUsers));
            tReqList.Add(new NetData.InProductItem("get"));

            this.GetVariables(pIdx, tReqList);
            this.ReqNetCMD(tIdxList, tReqList, (ErrorCode pErCode, List<NetMsg.NetMsgRes.NetMsgResBlock> pCmdList) => {
                int tSpentDn = 0;
                List<long> tToUser = new List<long>();

                // On success, block 0 supplies the spent amount and recipient ids, and block 1 is
                // applied before the callback so callers see updated state. On error the callback
                // gets 0 and an empty list.
                if(pErCode == NetManager.ErrorCode.NONE) {
                    tSpentDn = pCmdList[0].ConvertToInData<int>("spent_dn");
                    tToUser = new List<long>(pCmdList[0].ConvertToInData<long[]>("to_users"));
                    ApplyReciveResultByGetCMD(pCmdList[1]);
                }
                pCallback(pErCode, tSpentDn, tToUser);
            });
        }

        /// <summary>
        /// Sends a mail request object built entirely by the caller; this method only batches it.
        /// The callback gets null on error, so the result is usable only when the code is NONE.
        /// </summary>
        public void InSendMail(string pIdx, NetData.InMailSend pMailSend, OnResultSendMail pCallback) {
            List<int> tIdxList = new List<int>();
            List<IDataReqBase> tReqList = new List<IDataReqBase>();

            tIdxList.Add(0);
            tReqList.Add(pMailSend);

            this.GetVariables(pIdx, tReqList);
            this.ReqNetCMD(tIdxList, tReqList, (ErrorCode pErCode, List<NetMsg.NetMsgRes.NetMsgResBlock> pCmdList) => {
                NetData.MailSendResult tSendResult = null;

                if(pErCode == NetManager.ErrorCode.NONE) {
                    tSendResult = pCmdList[0].Convert<NetData.MailSendResult>();
                }
                pCallback(pErCode, tSendResult);
            });
        }

        /// <summary>
        /// Lists sent mail with the fixed arguments 0 and 100 given to InMailList. tCount starts at
        /// -1 so an error can be told apart from a real count of 0, while the list is empty rather
        /// than null.
        /// </summary>
        public void GetSendlist(string pIdx, OnResultMailBox pCallback) {
            List<int> tIdxList = new List<int>();
            List<IDataReqBase> tReqList = new List<IDataReqBase>();

            tIdxList.Add(0);
            tReqList.Add(new NetData.InMailList(0, 100));

            this.GetVariables(pIdx, tReqList);
            this.ReqNetCMD(tIdxList, tReqList, (ErrorCode pErCode, List<NetMsg.NetMsgRes.NetMsgResBlock> pCmdList) => {
                int tCount = -1;
                List<NetData.MailMsg> tSendList = new List<NetData.MailMsg>();

                if(pErCode == NetManager.ErrorCode.NONE) {
                    tSendList = new List<NetData.MailMsg>(pCmdList[0].ConvertToInData<NetData.MailMsg[]>("send_list"));
                    tCount = pCmdList[0].ConvertToInData<int>("cnt");
                }
                pCallback(pErCode, tSendList, tCount);
            });
        }

        /// <summary>
        /// Fetches badge sale info, the costume product list and a "sales" product item in one
        /// batch of three requests under the single index 0. Block 0 becomes the sale info, block
        /// 1's product_list the product list, and block 2 is applied to local state.
        /// </summary>
        public void GetBadgeProducts(string pIdx, OnResultMailProducts pCallback) {
            List<int> tIdxList = new List<int>();
            List<IDataReqBase> tReqList = new List<IDataReqBase>();

            tIdxList.Add(0);
            tReqList.Add(new NetData.InBadgeSaleInfo(0, 100, 500));
            tReqList.Add(new NetData.InCostumeItemProductList());
            tReqList.Add(new NetData.InProductItem("sales"));

            this.GetVariables(pIdx, tReqList);
            this.ReqNetCMD(tIdxList, tReqList, (ErrorCode pErCode, List<NetMsg.NetMsgRes.NetMsgResBlock> pCmdList) => {
                NetData.BadgeSaleInfo tBadgeSaleInfo = null;
                List<NetData.CostumeItemProduct> tBadgeProductList = new List<NetData.CostumeItemProduct>();

                if(pErCode == NetManager.ErrorCode.NONE) {
                    tBadgeSaleInfo = pCmdList[0].Convert<NetData.BadgeSaleInfo>();
                    tBadgeProductList = new List<CostumeItemProduct>(pCmdList[1].ConvertToInData<NetData.CostumeItemProduct[]>("product_list"));
                    ApplyReciveResultByGetCMD(pCmdList[2]);
                }
                // The sale info passed on is never null: an empty BadgeSaleInfo stands in on
                // error.
                pCallback(pErCode, tBadgeSaleInfo==null?new NetData.BadgeSaleInfo():tBadgeSaleInfo, tBadgeProductList);
            });
        }

        /// <summary>
        /// Lists received mail for the type App.Type.Mail filtered by pMode and paged by pPage and
        /// pCnt. It follows the same -1 count and empty-list convention as GetSendlist.
        /// </summary>
        public void GetReciveMailByUser(string pIdx, int pMode, int pPage, int pCnt, OnResultMailBox pCallback) {
            List<int> tIdxList = new List<int>();
            List<IDataReqBase> tReqList = new List<IDataReqBase>();

            tIdxList.Add(0);
            tReqList.Add(new NetData.InMailReceiveByUser(App.Type.Mail, pMode, pPage, pCnt));

            this.GetVariables(pIdx, tReqList);
            this.ReqNetCMD(tIdxList, tReqList, (ErrorCode pErCode, List<NetMsg.NetMsgRes.NetMsgResBlock> pCmdList) => {
                int tCount = -1;
                List<NetData.MailMsg> tMailList = new List<NetData.MailMsg>();

                if(pErCode == NetManager.ErrorCode.NONE) {
                    tMailList = new List<NetData.MailMsg>(pCmdList[0].ConvertToInData<NetData.MailMsg[]>("recv_list"));
                    tCount = pCmdList[0].ConvertToInData<int>("cnt");
                }
                pCallback(pErCode, tMailList, tCount);
            });
        }


        /// <summary>
        /// Has the same response shape as GetReciveMailByUser (recv_list and cnt), but the request
        /// carries only the paging values, no type or mode.
        /// </summary>
        public void GetReciveMailByMe(string pIdx, int pMode, int pPage, int pCnt, OnResultMailBox pCallback) {
            List<int> tIdxList = new List<int>();
            List<IDataReqBase> tReqList = new List<IDataReqBase>();

            tIdxList.Add(0);
            tReqList.Add(new NetData.InMailReceiveByMe(pPage, pCnt));

            this.GetVariables(pIdx, tReqList);
            this.ReqNetCMD(tIdxList, tReqList, (ErrorCode pErCode, List<NetMsg.NetMsgRes.NetMsgResBlock> pCmdList) => {
                int tCount = -1;
                List<NetData.MailMsg> tMailList = new List<NetData.MailMsg>();

                if(pErCode == NetManager.ErrorCode.NONE) {
                    tMailList = new List<NetData.MailMsg>(pCmdList[0].ConvertToInData<NetData.MailMsg[]>("recv_list"));
                    tCount = pCmdList[0].ConvertToInData<int>("cnt");
                }
                pCallback(pErCode, tMailList, tCount);
            });
        }

        /// <summary>
        /// Lists gift-box entries for pGBN and pIsReward with mode and paging, reading gift_list
        /// and cnt from block 0. On error the count is -1 and the list is empty.
        /// </summary>
        public void GetMailByMode(string pIdx, string pGBN, bool pIsReward, int pMode, int pPage, int pCnt, OnResultGiftBox pCallback) {
            List<int> tIdxList = new List<int>();
            List<IDataReqBase> tReqList = new List<IDataReqBase>();

            tIdxList.Add(0);
            tReqList.Add(new NetData.InReqGiftBox(pGBN, pIsReward, pMode, pPage, pCnt));

            this.GetVariables(pIdx, tReqList);
            this.ReqNetCMD(tIdxList, tReqList, (ErrorCode pErCode, List<NetMsg.NetMsgRes.NetMsgResBlock> pCmdList) => {
                int tCount = -1;
                List<NetData.MailObtainObj> tMailList = new List<NetData.MailObtainObj>();

                if(pErCode == NetManager.ErrorCode.NONE) {
                    tMailList = new List<NetData.MailObtainObj>(pCmdList[0].ConvertToInData<NetData.MailObtainObj[]>("gift_list"));
                    tCount = pCmdList[0].ConvertToInData<int>("cnt");

                    // A successful gift-box load clears GameConfiguration's shared IsTutoUpdate
                    // flag before the callback runs, so code reading the flag afterwards sees
                    // false.
                    if(GameConfiguration.Instance.IsTutoUpdate == true) {
                        GameConfiguration.Instance.IsTutoUpdate = false;
                    }
                }
                pCallback(pErCode, tMailList, tCount);
            });
        }

        /// <summary>
        /// Claims a mail entry through a connect transaction for pGBN and pUid, followed by an
        /// InUserUpdatefs request in the same batch.
        /// </summary>
        public void ObtainMail(string pIdx, string pGBN, int pUid, int pChangeGrade, OnResultObtain pCallback) {
            List<int> tIdxList = new List<int>();
            List<IDataReqBase> tReqList = new List<IDataReqBase>();

            tIdxList.Add(0);
            NetData.InConnectTransaction tReqCMD = new NetData.InConnectTransaction(pGBN, pUid);
            // Both flags are strings; this call sends "Y" for each, while ObtainProduct,
            // ObtainSingleItem and the cube draw send isClient "N".
            tReqCMD.isClient = "Y";
            tReqCMD.isServer = "Y";
            tReqList.Add(tReqCMD);
            tReqList.Add(new NetData.InUserUpdatefs());

            this.GetVariables(pIdx, tReqList);
            this.ReqNetCMD(tIdxList, tReqList, (ErrorCode pErCode, List<NetMsg.NetMsgRes.NetMsgResBlock> pCmdList) => {
                List<NetData.ObtainObj> tObjList = new List<NetData.ObtainObj>();

                if(pErCode == NetManager.ErrorCode.NONE) {
                    // pChangeGrade selects the path. Zero or less parses obtain_list, applies it
                    // with CustomApplyObtain and applies block 1. A positive value such as 3 skips
                    // parsing and calls CustomApplyReciveUserGrade(3), so the callback then gets
                    // an empty list.
                    if(pChangeGrade <= 0) {
                        tObjList = new List<NetData.ObtainObj>(pCmdList[0].ConvertToInData<NetData.ObtainObj[]>("obtain_list"));
                        NetManager.CustomApplyObtain(tObjList);
                        ApplyReciveResultByGetCMD(pCmdList[1]);
                    } else {
                        CustomApplyReciveUserGrade(pChangeGrade);
                    }
                }
                pCallback(pErCode, tObjList);
            });
        }
        #endregion

        /// <summary>
        /// Queries package products, with one request per entry in pPackageProduct and indexes 0 to
        /// n-1. Every block is parsed, so the products of all packages reach the callback. An
        /// empty input sends an empty batch.
        /// </summary>
        public void GetTSProductList(string pIdx, List<NetData.TS_Product> pPackageProduct, OnResultTsProductList pCallback) {
            List<int> tIdxList = new List<int>();
            List<IDataReqBase> tReqList = new List<IDataReqBase>();
            for(int i = 0; i < pPackageProduct.Count; i++) {
                tIdxList.Add(i);

                // The market name depends only on the running platform: Android gives playstore,
                // iPhone gives appstore, and every other platform, including the editor, leaves it
                // empty.
                string tMarket = string.Empty;

                if(UnityEngine.Application.platform == RuntimePlatform.Android) {
                    tMarket = "playstore";
                } else if(UnityEngine.Application.platform == RuntimePlatform.IPhonePlayer) {
                    tMarket = "appstore";
                }
                // Each request also carries the current user's uid, the language and the goods
                // value. These are read from UserDataManager at call time, and the goods value
                // passes through Convert.ToInt32, which throws for values it cannot convert before
                // anything is sent.
                tReqList.Add(new NetData.InTsPackageProductAll(pPackageProduct[i].pkg_id, UserDataManager.Instance.UserData().uid, LocExtensionFunc.GetLanguage(), Convert.ToInt32(UserDataManager.Instance.UserData().load.goods), tMarket));
            }
            this.GetVariables(pIdx, tReqList);
            this.ReqNetCMD(tIdxList, tReqList, (ErrorCode pErCode, List<NetMsg.NetMsgRes.NetMsgResBlock> pCmdList) => {
                List<NetData.TS_Product> tProductList = new List<NetData.TS_Product>();

                if(pErCode == NetManager.ErrorCode.NONE) {
                    // The loop is bounded by the outer tIdxList.Count rather than pCmdList.Count,
                    // and products are appended in package order.
                    for(int i = 0; i < tIdxList.Count; i++) {
                        tProductList.AddRange(pCmdList[i].ConvertToInData<NetData.TS_Product[]>("prod_list"));
                    }
                }
                pCallback(pErCode, tProductList);
            });
        }

        /// <summary>
        /// Fetches secret-cube results: obtain_list comes from block 0, and blocks 1 and 2 go to
        /// ApplyReciveStoreCMD before the callback. On error the callback gets an empty list.
        /// </summary>
        public void InSecretCubeList(string pIdx, OnResultSecreatBox pCallback) {
            List<int> tIdxList = new List<int>();
            List<IDataReqBase> tReqList = new List<IDataReqBase>();

            tIdxList.Add(0);
            tReqList.Add(new NetData.InSecretCube());
            
            this.GetVariables(pIdx, tReqList);
            this.ReqNetCMD(tIdxList, tReqList, (ErrorCode pErCode, List<NetMsg.NetMsgRes.NetMsgResBlock> pCmdList) => {
                List<ObtainObj> tObtainList = new List<ObtainObj>();

                if(pErCode == NetManager.ErrorCode.NONE) {
                    tObtainList = new List<ObtainObj>(pCmdList[0].ConvertToInData<NetData.ObtainObj[]>("obtain_list"));
                    ApplyReciveStoreCMD(pCmdList[1]);
                    ApplyReciveStoreCMD(pCmdList[2]);
                }
                pCallback(pErCode, tObtainList==null?new List<ObtainObj>():tObtainList);
            });
        }

        /// <summary>
        /// Sends a purchase request built by the caller. On success blocks 1 and 2 go to
        /// ApplyReciveStoreCMD; the callback receives only the error code.
        /// </summary>
        public void InPurchaseStore(string pIdx, NetData.InPurchaseStore pPurchaseStore, OnCompleteResult pCallback) {
            List<int> tIdxList = new List<int>();
            List<IDataReqBase> tReqList = new List<IDataReqBase>();

            tIdxList.Add(0);
            tReqList.Add(pPurchaseStore);

            this.GetVariables(pIdx, tReqList);
            this.ReqNetCMD(tIdxList, tReqList, (ErrorCode pErCode, List<NetMsg.NetMsgRes.NetMsgResBlock> pCmdList) => {
                if(pErCode == NetManager.ErrorCode.NONE) {
                    ApplyReciveStoreCMD(pCmdList[1]);
                    ApplyReciveStoreCMD(pCmdList[2]);
                }
                pCallback(pErCode);
            });
        }

        /// <summary>
        /// Fetches credit-product information for pProductId. An empty SurpriseProduct is passed on
        /// error, and on success the converted block is passed as is.
        /// </summary>
        public void InQuerySupriseTimeProductInfo(string pIdx, int pProductId, OnResultSurpriseProduct pCallback) {
            List<int> tIdxList = new List<int>();
            List<IDataReqBase> tReqList = new List<IDataReqBase>();

            tIdxList.Add(0);
            tReqList.Add(new NetData.InCreditProduct(pProductId));

            this.GetVariables(pIdx, tReqList);
            this.ReqNetCMD(tIdxList, tReqList, (ErrorCode pErrCode, List<NetMsg.NetMsgRes.NetMsgResBlock> pCmdList) => {
                NetData.SurpriseProduct tSurpriseTimeInfo = new SurpriseProduct();

                if(pErrCode == NetManager.ErrorCode.NONE) {
                    tSurpriseTimeInfo= pCmdList[0].Convert<NetData.SurpriseProduct>();
                }
                pCallback(pErrCode, tSurpriseTimeInfo);
            });
        }

        /// <summary>
        /// Fetches plus-store data for pProductId and, when pIsReqInfo is true, appends an
        /// InPlusStoreInfo request under a second index 1.
        /// </summary>
        public void InQueryPlusStoreData(string pIdx, string pProductId, bool pIsReqInfo, OnResultPlusProduct pCallback) {
            List<int> tIdxList = new List<int>();
            List<IDataReqBase> tReqList = new List<IDataReqBase>();

            tIdxList.Add(0);
            tReqList.Add(new NetData.InPlusStoreData(pProductId));
            // With pIsReqInfo false the batch has one request and one index, and tPlusInfo stays
            // null in the callback.
            if(pIsReqInfo) {
                tIdxList.Add(1);
                tReqList.Add(new NetData.InPlusStoreInfo());
            }
                
            this.GetVariables(pIdx, tReqList);
            this.ReqNetCMD(tIdxList, tReqList, (ErrorCode pErCode, List<NetMsg.NetMsgRes.NetMsgResBlock> pCmdList) => {
                string type  = null;
                string id = null;
                int days = 0;
                List<NetData.PlusProduct> tPlusList = null;
                NetData.PlusStoreInfo tPlusInfo = null;

                if(pErCode == NetManager.ErrorCode.NONE) {
                    type = pCmdList[0].ConvertToInData<string>("bp_type");
                    id = pCmdList[0].ConvertToInData<string>("bp_id");
                    days = pCmdList[0].ConvertToInData<int>("bp_qty");
                    tPlusList = new List<NetData.PlusProduct>(pCmdList[0].ConvertToInData<NetData.PlusProduct[]>("store_list"));

                    if(pIsReqInfo) {
                        tPlusInfo = pCmdList[1].Convert<NetData.PlusStoreInfo>();
                    }
                   
                }

                // An ObtainObj is built on every path from bp_type, bp_id and bp_qty, with null
                // strings turned into empty ones. On error it holds empty strings and 0 days,
                // while tPlusList and tPlusInfo stay null.
                NetData.ObtainObj tObj = new NetData.ObtainObj();
                tObj.type = type == null ? string.Empty : type;
                tObj.id = id == null ? string.Empty : id;
                tObj.qty_days = days;
                pCallback(pErCode, tPlusInfo, tObj as NetData.ObtainObj, tPlusList);
            });
        }

        /// <summary>
        /// Fetches growth status; an empty GrowthStatus is passed on error, the converted block
        /// otherwise.
        /// </summary>
        public void GrowthStatus(string pIdx, OnResultGrowthStatus pCallback) {
            List<int> tIdxList = new List<int>();
            List<IDataReqBase> tReqList = new List<IDataReqBase>();

            tIdxList.Add(0);
            tReqList.Add(new NetData.InQueryGrowthStatus());

            this.GetVariables(pIdx, tReqList);
            this.ReqNetCMD(tIdxList, tReqList, (ErrorCode pErrCode, List<NetMsg.NetMsgRes.NetMsgResBlock> pCmdList) => {
                NetData.GrowthStatus tGrowth = new GrowthStatus();

                if(pErrCode == NetManager.ErrorCode.NONE) {
                    tGrowth = pCmdList[0].Convert<NetData.GrowthStatus>();
                }
                pCallback(pErrCode, tGrowth);
            });
        }

        /// <summary>
        /// Sends two server-side connect transactions for pGBN, one typed App.Type.Item and one
        /// App.Type.Cube, both with uid -1 and isClient "N".
        /// </summary>
        public void ObtainProduct(string pIdx, string pGBN, OnResultObtain pCallback) {
            List<int> tIdxList = new List<int>();
            List<IDataReqBase> tReqList = new List<IDataReqBase>();

            tIdxList.Add(0);
            NetData.InConnectTransaction tReqCMD = new NetData.InConnectTransaction(pGBN, -1);
            tReqCMD.isClient = "N";
            tReqCMD.isServer = "Y";
            tReqCMD.type = App.Type.Item;
            tReqList.Add(tReqCMD);
            // tReqCMD is reassigned to a new object, so the Item request already in the list keeps
            // its own type.
            tReqCMD = new NetData.InConnectTransaction(pGBN, -1);
            tReqCMD.isClient = "N";
            tReqCMD.isServer = "Y";
            tReqCMD.type = App.Type.Cube;
            tReqList.Add(tReqCMD);

            this.GetVariables(pIdx, tReqList);
            this.ReqNetCMD(tIdxList, tReqList, (ErrorCode pErrCode, List<NetMsg.NetMsgRes.NetMsgResBlock> pCmdList) => {
                List<NetData.ObtainObj> tObjList = new List<NetData.ObtainObj>();

                // On success, obtain_list from block 0 is returned, and blocks 1 to 3 are applied
                // in order through ApplyReciveResultByGetCMD before the callback.
                if(pErrCode == NetManager.ErrorCode.NONE) {
                    tObjList = new List<NetData.ObtainObj>(pCmdList[0].ConvertToInData<NetData.ObtainObj[]>("obtain_list"));
                    ApplyReciveResultByGetCMD(pCmdList[1]);
                    ApplyReciveResultByGetCMD(pCmdList[2]);
                    ApplyReciveResultByGetCMD(pCmdList[3]);
                }
                pCallback(pErrCode, tObjList);
            });
        }

        /// <summary>
        /// Queries pay-event status with InPayEventState(false); an empty PayEventStatus is passed
        /// on error.
        /// </summary>
        public void PayEventState(string pIdx, OnResultPayEvent pCallback) {
            List<int> tIdxList = new List<int>();
            List<IDataReqBase> tReqList = new List<IDataReqBase>();

            tIdxList.Add(0);
            tReqList.Add(new NetData.InPayEventState(false));

            this.GetVariables(pIdx, tReqList);
            this.ReqNetCMD(tIdxList, tReqList, (ErrorCode pErrCode, List<NetMsg.NetMsgRes.NetMsgResBlock> pCmdList) => {
                NetData.PayEventStatus tStatus = new NetData.PayEventStatus();

                if(pErrCode == NetManager.ErrorCode.NONE) {
                    tStatus = pCmdList[0].Convert<NetData.PayEventStatus>();
                }
                pCallback(pErrCode, tStatus);
            });
        }

        /// <summary>
        /// Claims the pay-event reward. The obtained list is applied with CustomApplyObtain, then
        /// blocks 1 and 2 with ApplyReciveResultByGetCMD, all before the callback, which gets an
        /// empty list on error.
        /// </summary>
        public void ReqPayEventReward(string pIdx, OnResultObtain pCallback) {
            List<int> tIdxList = new List<int>();
            List<IDataReqBase> tReqList = new List<IDataReqBase>();

            tIdxList.Add(0);
            tReqList.Add(new NetData.InRequestPayEventReward());

            this.GetVariables(pIdx, tReqList);
            this.ReqNetCMD(tIdxList, tReqList, (ErrorCode pErrCode, List<NetMsg.NetMsgRes.NetMsgResBlock> pCmdList) => {
                List<NetData.ObtainObj> tObjList = new List<NetData.ObtainObj>();

                if(pErrCode == NetManager.ErrorCode.NONE) {
                    tObjList = new List<NetData.ObtainObj>(pCmdList[0].ConvertToInData<NetData.ObtainObj[]>("obtain_list"));
                    NetManager.CustomApplyObtain(tObjList);
                    ApplyReciveResultByGetCMD(pCmdList[1]);
                    ApplyReciveResultByGetCMD(pCmdList[2]);
                }
                pCallback(pErrCode, tObjList);
            });
        }

        /// <summary>
        /// Queries server configuration as a GameConfig; callers receive null on error and have to
        /// check before use.
        /// </summary>
        public void GetServerTime(string pIdx, OnResultConfig pCallback) {
            List<int> tIdxList = new List<int>();
            List<IDataReqBase> tReqList = new List<IDataReqBase>();

            tIdxList.Add(0);
            tReqList.Add(new NetData.InQueryServConfig());

            this.GetVariables(pIdx, tReqList);
            this.ReqNetCMD(tIdxList, tReqList, (ErrorCode pErCode, List<NetMsg.NetMsgRes.NetMsgResBlock> pCmdList) => {
                NetData.GameConfig tConfig = null;

                if(pErCode == NetManager.ErrorCode.NONE) {
                    tConfig = pCmdList[0].Convert<NetData.GameConfig>();
                }
                pCallback(pErCode, tConfig);
            });
        }

        /// <summary>
        /// Queries attendance state; the AttendObj passed on is null on error.
        /// </summary>
        public void InQueryAttend(CommunityUtil.OnResultMaintenanceCheck pFunc, string pIdx, OnResultAttend pCallback) {
            List<int> tIdxList = new List<int>();
            List<IDataReqBase> tReqList = new List<IDataReqBase>();

            tIdxList.Add(0);
            tReqList.Add(new NetData.InQueryAttend());
            this.GetVariables(pIdx, tReqList);
            this.ReqNetCMD(tIdxList, tReqList, (ErrorCode pErCode, List<NetMsg.NetMsgRes.NetMsgResBlock> pCmdList) => {
                NetData.AttendObj tAttend = null;

                if(pErCode == NetManager.ErrorCode.NONE) {
                    tAttend = pCmdList[0].Convert<NetData.AttendObj>();
                }
                pCallback(pErCode, tAttend);
            });
        }

        /// <summary>
        /// Sends the new-attendance request; the NewAttendObj passed on is null on error.
        /// </summary>
        public void InRequestNewAttend(CommunityUtil.OnResultMaintenanceCheck pFunc, string pIdx, OnResultNewAttend pCallback) {
            List<int> tIdxList = new List<int>();
            List<IDataReqBase> tReqList = new List<IDataReqBase>();

            tIdxList.Add(0);
            tReqList.Add(new NetData.InRequestNewAttend());
            this.GetVariables(pIdx, tReqList);
            this.ReqNetCMD(tIdxList, tReqList, (ErrorCode pErCode, List<NetMsg.NetMsgRes.NetMsgResBlock> pCmdList) => {
                NetData.NewAttendObj tAttend = null;

                if(pErCode == NetManager.ErrorCode.NONE) {
                    tAttend = pCmdList[0].Convert<NetData.NewAttendObj>();
                }
                pCallback(pErCode, tAttend);
            });
        }

        /// <summary>
        /// Receives the items named by pIds through a "get" connect transaction typed App.Type.Item
        /// with uid -1. On success block 1 is applied to local state, and the callback gets only
        /// the error code.
        /// </summary>
        public void ObtainSingleItem(string pIdx, string pIds, OnCompleteResult pCallback) {
            List<int> tIdxList = new List<int>();
            List<IDataReqBase> tReqList = new List<IDataReqBase>();

            tIdxList.Add(0);
            NetData.InConnectTransaction tReqCMD = new NetData.InConnectTransaction("get", -1);
            tReqCMD.isClient = "N";
            tReqCMD.isServer = "Y";
            tReqCMD.ids = pIds;
            tReqCMD.type = App.Type.Item;
            tReqList.Add(tReqCMD);

            this.GetVariables(pIdx, tReqList);
            this.ReqNetCMD(tIdxList, tReqList, (ErrorCode pErCode, List<NetMsg.NetMsgRes.NetMsgResBlock> pCmdList) => {
                if(pErCode == NetManager.ErrorCode.NONE) {
                    ApplyReciveResultByGetCMD(pCmdList[1]);
                }
                pCallback(pErCode);
            });
        }

        /// <summary>
        /// Lists secret-cube store products from secret_list in block 0; an empty list is passed on
        /// error.
        /// </summary>
        public void QuerySecretCubeList(string pIdx, OnResultSecretCubeStore pCallback) {
            List<int> tIdxList = new List<int>();
            List<IDataReqBase> tReqList = new List<IDataReqBase>();

            tIdxList.Add(0);
            tReqList.Add(new NetData.InQuerySecretCubeList());

            this.GetVariables(pIdx, tReqList);
            this.ReqNetCMD(tIdxList, tReqList, (ErrorCode pErCode, List<NetMsg.NetMsgRes.NetMsgResBlock> pCmdList) => {
                List<CubeStoreProduct> tProductList = new List<CubeStoreProduct>();

                if(pErCode == NetManager.ErrorCode.NONE) {
                    tProductList = new List<CubeStoreProduct>(pCmdList[0].ConvertToInData<NetData.CubeStoreProduct[]>("secret_list"));
                }
                pCallback(pErCode,tProductList==null?new List<CubeStoreProduct>():tProductList);
            });
        }

        /// <summary>
        /// Runs a secret-cube draw with two requests under indices 0 and 1: a "get" item
        /// transaction carrying cube_key pKeyIdx, plus InProductItem("cube-rnd"). On success blocks
        /// 1 and 2 are applied before the callback, which gets only the error code.
        /// </summary>
        public void InRequestSecretCubeGacha(string pIdx, int pKeyIdx, OnCompleteResult pCallback) {
            List<int> tIdxList = new List<int>();
            List<IDataReqBase> tReqList = new List<IDataReqBase>();

            tIdxList.Add(0);
            tIdxList.Add(1);
            NetData.InConnectTransaction tReqCMD = new NetData.InConnectTransaction("get", -1);
            tReqCMD.isClient = "N";
            tReqCMD.isServer = "Y";
            tReqCMD.cube_key = pKeyIdx;
            tReqCMD.type = App.Type.Item;
            tReqList.Add(tReqCMD);
            tReqList.Add(new NetData.InProductItem("cube-rnd"));

            this.GetVariables(pIdx, tReqList);
            this.ReqNetCMD(tIdxList, tReqList, (ErrorCode pErCode, List<NetMsg.NetMsgRes.NetMsgResBlock> pCmdList) => {
                if(pErCode == NetManager.ErrorCode.NONE) {
                    ApplyReciveResultByGetCMD(pCmdList[1]);
                    ApplyReciveResultByGetCMD(pCmdList[2]);
                }
                pCallback(pErCode);
            });
        }

        public void InRequestFamilyRecommendMember(string pIdx, OnResultFamRecommand pCallback) {
            List<int> tIdxList = new List<int>();
            List<IDataReqBase> tReqList = new List<IDataReqBase>();
        }
    }
}
