/*
 * Runs the main lobby scene's startup sequence. After the base scene check, it collects pending
 * in-app purchase receipts, waits for the chat channel, checks attendance, and then, once the
 * default page is showing, goes through tutorials and a chain of store, event and notice popups.
 * Each step is a coroutine: it sends a network request or opens a popup, its callback sets a local
 * completion flag, and the coroutine polls that flag every frame, so the steps run strictly one
 * after another. bCompleteReconsume is shared by CheckNotConsumeInv, its plugin callback and the
 * timeout loop in CheckState. The page-change overrides choose the back label, 3D camera, view
 * type and background for each page.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using GameLib;

/// <summary>
/// Scene controller for the main lobby, passing itself as the BaseMain type argument; Start fills
/// the scene, network and default-page fields before handing over to the base startup.
/// </summary>
public class Main : BaseMain<Main>
{
    /// <summary>
    /// Optional; SetBaseBackgroundCtrl skips it when it is null and still runs the base background
    /// logic.
    /// </summary>
    public MainUIPageBgControl pageBGControl;

    /// <summary>
    /// Set false in Start and true only after CheckState has finished the whole sequence, including
    /// CheckMainDefaultPage.
    /// </summary>
    bool bInit;
    public bool IsInit 
    {
        get {  return bInit; }
    }

    /// <summary>
    /// Cleared by CheckNotConsumeInv and set either by the plugin's amount callback
    /// (OnReConsumAOS_Amount) or by the timeout loop in CheckState.
    /// </summary>
    bool bCompleteReconsume;
    public bool IsCompleteReconsume
    {
        get
        {
            return bCompleteReconsume;
        }
    }
    public bool IsMoveNewbieQuest
    {
        get
        {
            return bNewbieQuestMove;
        }
    }
    /// <summary>
    /// Written only by the PopBonusQuest close listener in CheckBonusStore, from the flag that the
    /// popup passes when it closes.
    /// </summary>
    bool bNewbieQuestMove;

    // Tells the open family views that the player's family info was refreshed (MainUIDefault.RequestBadges).
    public void FamPublicInfo()
    {
        CustomEventManager.DispatchEvent(CustomEvt.REFRESH_FAM_INFO);
    }

    /// <summary>
    /// Returns true only when reconsume has finished, the configuration is initialised and at least
    /// one stored receipt exists; pList is then pointed at the configuration's own receipt list, so
    /// it is the same list object and not a copy. In every other case pList keeps the caller's list
    /// and the result is false. Example: with 3 stored receipts the result is true and pList.Count
    /// is 3.
    /// </summary>
    public bool IsReconsumeAble(ref List<string> pList)
    {
        if(false == IsCompleteReconsume)
        {
            return false;
        }

        if(false == GameConfiguration.IsInit())
        {
            return false;
        }

        if(null == GameConfiguration.Instance.IAPRecipets)
        {
            return false;
        }

        if(0 < GameConfiguration.Instance.IAPRecipets.Count)
        {
            pList = GameConfiguration.Instance.IAPRecipets;
            return true;
        }

        return GameConfiguration.Instance.IAPRecipets.Count > 0;
    }

    /// <summary>
    /// These fields are assigned before base.Start() is called, so they are already set when the
    /// base startup code runs; the flags are reset so that IsInit and IsMoveNewbieQuest read false
    /// until the sequence sets them.
    /// </summary>
    protected override void Start()
    {
        sceneType = UISceneController.Scene.Main;
        netType = NET_UDP_CONTROLLER_TRANSITION.MAIN;
        defaultPage = UISceneController.Page.MAIN_DEFAULT;

        bInit = bNewbieQuestMove = false;
        DynamicEnvironment.CurQualityMode = UIHelper.QualityMode.NONE;
        bCompleteReconsume = false;
        base.Start();
    }

    /// <summary>
    /// Timeout in seconds for the reconsume wait, compared against the summed Time.deltaTime values
    /// in CheckState.
    /// </summary>
    const long freeTime = 10L;
    /// <summary>
    /// Startup order: base check, receipt collection with timeout, ban lists, chat channel entry,
    /// attendance when needed, then the default-page popup chain; bInit marks the end of the whole
    /// sequence.
    /// </summary>
    protected override IEnumerator CheckState()
    {
        float fTimer = 0.0f;
        yield return StartCoroutine(base.CheckState());

        UISceneController.Instance.CompueteLoader(true);
        yield return StartCoroutine(CheckNotConsumeInv());
        
        // Waits for the plugin to report completion, but gives up after freeTime seconds; at about
        // 60 frames per second (deltaTime ≈ 0.0167) that is roughly 600 frames. After that the
        // sequence continues as if reconsume had finished.
        for(;false == bCompleteReconsume;)
        {
            fTimer += Time.deltaTime;
            if(fTimer > freeTime)
            {
                bCompleteReconsume = true;
            }
            yield return WaitSecond.EndOfFrame;
        }

        // Runs after the reconsume wait, so it happens even when the plugin never answered.
        FilterHelper.SetUserBanLists();

        // Polls every frame until the chat channel reports CLEAR; this loop has no timeout of its
        // own.
        while(ChatNetHandler.EnterResult.CLEAR != UISceneController.Instance.chatRefer.GetChannelEnterState())
        {
            yield return null;
        }

        UISceneController.Instance.CompueteLoader(false);
        // CheckAttend always writes this_time (the server value, "n", or an error code name), so
        // this check runs again only when the value is still empty or the attendance day has
        // changed.
        if(string.IsNullOrEmpty(NetManager.attendHistory.this_time) || DynamicEnvironment.IsChangeAttendDay)
        {
            yield return StartCoroutine(CheckAttend());
        }
        // The loader is switched on for a single frame and then off again before the default-page
        // chain starts.
        UISceneController.Instance.CompueteLoader(true);
        yield return WaitSecond.EndOfFrame;

        UISceneController.Instance.CompueteLoader(false);
        yield return StartCoroutine(CheckMainDefaultPage());
        bInit = true;
    }

    /// <summary>
    /// Waits until a current page exists and is MAIN_DEFAULT, and only then runs tutorials and
    /// popups; each popup step switches the compute loader off while it shows and back on
    /// afterwards.
    /// </summary>
    private IEnumerator CheckMainDefaultPage()
    {
        yield return new WaitUntil( () => (null != UISceneController.Instance.current) && (UISceneController.Instance.current.DEFINE_PAGE == UISceneController.Page.MAIN_DEFAULT));
        UISceneController.Instance.CompueteLoader(true);

        var bTutoA2Complete = GameConfiguration.Instance.IsTutoComplete(TutorialMgr.Phase.A2);

        // A2 is shown only on the default page at episode 1, stage 0. In that case yield break
        // ends the whole chain, so the later stores, the promotion step and the couple notice are
        // skipped on this run; otherwise A2 is marked complete and the chain continues.
        if (false == bTutoA2Complete)
        {
            if (UISceneController.Instance.CurPage == UISceneController.Page.MAIN_DEFAULT && GameConfiguration.Instance.LastEpi == 1 && GameConfiguration.Instance.LastStage == 0)
            {
                UISceneController.Instance.CompueteLoader(false);
                UISceneController.Instance.Tutorial.ShowA2();
                yield break;
            }

            GameConfiguration.Instance.SetTutoProgress((int)TutorialMgr.Phase.A2, true);
        }

        // A9 opens only on the default page, and the wait ends only once A9 is complete and the
        // mailbox page is not the current page.
        if(false == GameConfiguration.Instance.IsTutoComplete(TutorialMgr.Phase.A9) &&
            UISceneController.Instance.CurPage == UISceneController.Page.MAIN_DEFAULT)
        {
            UISceneController.Instance.CompueteLoader(false);
            UISceneController.Instance.Tutorial.ShowA9();
            while(false == GameConfiguration.Instance.IsTutoComplete(TutorialMgr.Phase.A9) ||
                    UISceneController.Instance.CurPage == UISceneController.Page.MAIN_PAGE_MAIL_BOX)
            {
                yield return WaitSecond.EndOfFrame;
            }

            UISceneController.Instance.CompueteLoader(true);
        }

        // Opens the package store and waits every frame while IsSpawnPackage reports it is still
        // up.
        if(false == DynamicEnvironment.ShowedPackaged)
        {
            UISceneController.Instance.CompueteLoader(false);
            UISceneController.Instance.SpwanPackageStore(false);
            while(UISceneController.Instance.IsSpawnPackage())
            {
                yield return WaitSecond.EndOfFrame;
            }
            UISceneController.Instance.CompueteLoader(true);
        }

        if(false == DynamicEnvironment.ShowedPayEvent)
        {
            // The flag is set before the check runs, so an error or a skipped popup still counts
            // as shown for this flag.
            DynamicEnvironment.ShowedPayEvent = true;
            yield return StartCoroutine(CheckPayEvent());
        }

        if(false == DynamicEnvironment.ShowedSurpriseStore)
        {
            DynamicEnvironment.ShowedSurpriseStore = true;
            yield return StartCoroutine(CheckSurpriseStore());
        }

        if(false == DynamicEnvironment.ShowedPlusStore)
        {
            yield return StartCoroutine(CheckPlusStore());
        }

        // CheckBonusStore sets InduceNewbieQuest to true after a successful server reply, so this
        // popup is offered again only until one request succeeds.
        if(false == GameConfiguration.Instance.InduceNewbieQuest)
        {
            yield return StartCoroutine(CheckBonusStore());
        }

        // The loader is turned off for the last two steps, which manage the TCP loader themselves.
        UISceneController.Instance.CompueteLoader(false);
        yield return StartCoroutine(CheckAOSPromotion());
        yield return StartCoroutine(CheckCoupleBreakNotice());
    }

    /// <summary>
    /// Runs only when IsReconsumeAble finds stored receipts and the plugin reports a positive
    /// remaining count for them. In that case OnPromotionItemRequest is started as a separate
    /// coroutine, so this method does not wait for it, and CheckCoupleBreakNotice starts while the
    /// promotion requests are still running.
    /// </summary>
    private IEnumerator CheckAOSPromotion()
    {
        bool bInitNet = false;
        List<string> pItemList = new List<string>();
        if(true == IsReconsumeAble(ref pItemList))
        {
            int remains = SingletonWithMono<NPluginController>.Instance.NIAP.OnAOSItemList(pItemList);
            if(0 < remains)
            {
                StartCoroutine(OnPromotionItemRequest());
            
                bInitNet = true;
            }
            else
            {
                bInitNet = true;
            }
        }
        else
        {
            bInitNet = true;
        }

        while(false == bInitNet)
        {
            yield return WaitSecond.EndOfFrame;
        }
    }

    /// <summary>
    /// Sends one request and shows the notice only when the reply is CLEAR and pBreak is true;
    /// completion is set in every callback path, so an error ends this step without an alert.
    /// </summary>
    private IEnumerator CheckCoupleBreakNotice()
    {
        bool bComplete = false;
        UISceneController.Instance.TCPLoader(true);
        NetManager.ReqCoupleBreakNotice(delegate(NetManager.ErrorCode pError, bool pBreak)
                                            {
                                                UISceneController.Instance.TCPLoader(false);
                                                if(pError == NetManager.ErrorCode.CLEAR &&
                                                    true == pBreak)
                                                {
                                                    UISceneController.Instance.AlertBox(new AlertBox.AlertParam(AlertBox.AlertType.CONFIRM,
                                                                                                                new Vector2(800,400),
                                                                                                                NetTable.GetUITxt("couple_break_notice"),
                                                                                                                32,
                                                                                                                "message_btn_confirm",
                                                                                                                "message_btn_cancel",
                                                                                                                string.Empty,
                                                                                                                string.Empty),
                                                                                                                null);
                                                }
                                                bComplete = true;
                                            });

        while(false == bComplete)
        {
            yield return WaitSecond.EndOfFrame;
        }
    }
    
    /// <summary>
    /// Asks the plugin to reconsume, then sends each queued promotion product to the server one at
    /// a time. After that it collects receipts again and refreshes the profile view.
    /// </summary>
    private IEnumerator OnPromotionItemRequest()
    {
        UISceneController.Instance.CompueteLoader(true);
        SingletonWithMono<NPluginController>.Instance.DO_RECONSUME();
        yield return WaitSecond.EndOfFrame;

        if(true == GameConfiguration.IsInit())
        {
            List<string> pPromotionList = new List<string>();
            // Copies the plugin's list so that the removals below change only the local copy.
            for(int i = 0; i < SingletonWithMono<NPluginController>.Instance.NIAP.promotionList.Count; ++i)
            {
                pPromotionList.Add(SingletonWithMono<NPluginController>.Instance.NIAP.promotionList[i]);
            }

            string sItem;
            NetInAppModule.ReqPayment pObj;
            // Walks from the end so that removing the current entry does not shift the entries
            // still to be visited; entries that are empty or do not decode are skipped.
            for(int i = pPromotionList.Count - 1; i >= 0; --i)
            {
                // 0 means the reply is pending, 1 means success and -1 means failure; the callback
                // sets it and the loop below waits on it.
                int promotionState = 0;
                sItem = pPromotionList[i];
                pObj = NJson.Decode<NetInAppModule.ReqPayment>(sItem);
                if(true == string.IsNullOrEmpty(sItem) || null == pObj)
                {
                    continue;
                }

                GameLib.NetManager.OnRequestPromotionProduct(pObj,
                                                                (NetManager.ErrorCode pResultInput) =>
                                                                {
                                                                    if(NetManager.ErrorCode.CLEAR == pResultInput)
                                                                    {
                                                                        promotionState = 1;
                                                                        UISceneController.Instance.AlertBox(new AlertBox.AlertParam(AlertBox.AlertType.CONFIRM,
                                                                                                                                    new Vector2(600,300),
                                                                                                                                    NetTable.GetUITxt("google_package_notice"),
                                                                                                                                    32,
                                                                                                                                    "message_btn_confirm",
                                                                                                                                    "message_btn_cancel",
                                                                                                                                    string.Empty,
                                                                                                                                    string.Empty),
                                                                                                                                    null);
                                                                    }
                                                                    else
                                                                    {
                                                                        promotionState = -1;
                                                                    }
                                                                });

                // Waits for each reply before sending the next product, so requests never overlap.
                while(0 == promotionState)
                {
                    yield return WaitSecond.EndOfFrame;
                }

                if(1 == promotionState)
                {
                    // The stored receipt is removed only on success; a failed product stays in the
                    // configuration and is tried again the next time receipts are processed.
                    GameConfiguration.Instance.RemoveIAPRecipet(pObj);
                    UISceneController.Instance.AlertBox(new AlertBox.AlertParam(AlertBox.AlertType.CONFIRM,
                                                                                new Vector2(600,300),
                                                                                NetTable.GetUITxt("google_package_notice"),
                                                                                32,
                                                                                "message_btn_confirm",
                                                                                "message_btn_cancel",
                                                                                string.Empty,
                                                                                string.Empty),
                                                                                null);
                }
                pPromotionList.Remove(sItem);
            }
        }

        // Collects receipts again after the reconsume, so GameConfiguration's receipt list
        // reflects what the plugin now reports.
        yield return StartCoroutine(CheckNotConsumeInv());
        yield return WaitSecond.EndOfFrame;

        CustomEventManager.DispatchEvent(CustomEvt.REFRESH_PROFILE, new object[0]);
        UISceneController.Instance.CompueteLoader(false);
    }
    
    /// <summary>
    /// Skips the server request when PayEventNotView parses as a date later than server time; an
    /// empty or unparsable value always leads to a request.
    /// </summary>
    private IEnumerator CheckPayEvent()
    {
        bool bComplete = false;
        UISceneController.Instance.CompueteLoader(false);
        bComplete = false;
        string sTarget = GameConfiguration.Instance.PayEventNotView;
        DateTime pTarget;
        if(DateTime.TryParse(sTarget, out pTarget))
        {
            if(pTarget > NetManager.ServerTime)
            {
                bComplete = true;
            }
        }

        if(false == bComplete)
        {
            UISceneController.Instance.TCPLoader(true);
            NetManager.ReqInqueryPayEvent(BuildConfiguration.BUILD_TARGET_STORE,
                                            (NetManager.ErrorCode pErrCode, GameLib.NetData.PayEventStatus pResult) =>
                                            {
                                                UISceneController.Instance.TCPLoader(false);

                                                GameObject pObj = null;
                                                if(NetManager.ErrorCode.CLEAR != pErrCode)
                                                {
                                                    bComplete = true;
                                                }
                                                else if(pResult == null)
                                                {
                                                    bComplete = true;
                                                }
                                                else
                                                {
                                                    // The prefab name is the event id padded to four
                                                    // digits; for example, event_id 7 loads
                                                    // "PayEvent_0007". If the prefab is missing, the
                                                    // step completes without a popup.
                                                    pObj = ResourceManager.LoadPayEvent(string.Format("PayEvent_{0:D4}", pResult.event_id));
                                                    if(null == pObj)
                                                    {
                                                        bComplete = true;
                                                    }
                                                    else
                                                    {
                                                        PopPayEvent pPopup = SingletonWithMono<PopupManager>.Instance.OpenPopup<PopPayEvent>();
                                                        pPopup.InitData(pObj, pResult, true);
                                                        // When a popup opens, completion waits for the
                                                        // popup's own complete listener and not for the
                                                        // network reply.
                                                        pPopup.SetCompleteListener(
                                                            delegate()
                                                            {
                                                                bComplete = true;
                                                            });
                                                    }
                                                }

                                            });
        }
        while(false == bComplete)
        {
            yield return WaitSecond.EndOfFrame;
        }
        UISceneController.Instance.CompueteLoader(true);
    }
    
    /// <summary>
    /// Same skip-by-date rule as CheckPayEvent, using SurpriseStoreNotView.
    /// </summary>
    private IEnumerator CheckSurpriseStore()
    {
        bool bComplete = false;
        UISceneController.Instance.CompueteLoader(false);

        bComplete = false;
        string sTarget = GameConfiguration.Instance.SurpriseStoreNotView;
        DateTime pTarget;
        if(DateTime.TryParse(sTarget, out pTarget))
        {
            if(pTarget > NetManager.ServerTime)
            {
                bComplete = true;
            }
        }
        if(false == bComplete)
        {
            UISceneController.Instance.TCPLoader(true);
            NetManager.ReqInquerySurpriseProduct(
                delegate(NetManager.ErrorCode pErrCode, GameLib.NetData.SurpriseProduct pResult)
                {
                    if(pErrCode == NetManager.ErrorCode.CLEAR)
                    {
                        // The popup opens only while purchases remain: buy_cnt 1 with buy_max 3
                        // opens it, and 3 with 3 completes at once. An error or a null result also
                        // completes at once.
                        if(null != pResult && pResult.buy_cnt < pResult.buy_max)
                        {
                            PopSurpriseStore pPopup = SingletonWithMono<PopupManager>.Instance.OpenPopup<PopSurpriseStore>();
                            pPopup.InitData(pResult, true);
                            pPopup.SetCompleteListener(
                                delegate()
                                {
                                    bComplete = true;
                                });
                        }
                        else
                        {
                            bComplete = true;
                        }
                    }
                    else
                    {
                        bComplete = true;
                    }
                    UISceneController.Instance.TCPLoader(false);
                });
        }
        while(false == bComplete)
        {
            yield return WaitSecond.EndOfFrame;
        }
        UISceneController.Instance.CompueteLoader(true);
    }
    
    /// <summary>
    /// Same skip-by-date rule, using PlusStoreNotView. The callback marks the step complete before
    /// it spawns the store, so the second loop is what waits for the spawned store to go away.
    /// </summary>
    private IEnumerator CheckPlusStore()
    {
        bool bComplete;
        UISceneController.Instance.CompueteLoader(false);

        bComplete = false;
        string sTarget = GameConfiguration.Instance.PlusStoreNotView;
        DateTime pTarget;
        if(DateTime.TryParse(sTarget, out pTarget))
        {
            if(pTarget > NetManager.ServerTime)
            {
                bComplete = true;
            }
        }

        if(false == bComplete)
        {
            UISceneController.Instance.TCPLoader(true);
            NetManager.ReqInqueryPlusProduct(true,
                                                        1,
                                                        delegate(GameLib.NetManager.ErrorCode pErrCode,
                                                                GameLib.NetData.PlusStoreInfo pPlusStoreInfo,
                                                                GameLib.NetData.ObtainObj pBasicProduct,
                                                                List<GameLib.NetData.PlusProduct>pPlusList)
                                                        {
                                                            UISceneController.Instance.TCPLoader(false);
                                                            bComplete = true;
                                                            // The store is spawned only when the reply is CLEAR
                                                            // and both the store info and the product list are
                                                            // non-null; pBasicProduct is passed even when it is
                                                            // null.
                                                            if(false == (NetManager.ErrorCode.CLEAR != pErrCode || null == pPlusStoreInfo || null == pPlusList))
                                                            {
                                                                UISceneController.Instance.SpwanPlusStore(pPlusStoreInfo, 
                                                                                                            pBasicProduct, 
                                                                                                            pPlusList,
                                                                                                            true);
                                                            }
                                                        });
        }
        while(false == bComplete)
        {
            yield return WaitSecond.EndOfFrame;
        }
        // Waits every frame while IsSpawnPackage reports true; in the paths where nothing was
        // spawned, this loop ends as soon as that check turns false.
        while(UISceneController.Instance.IsSpawnPackage())
        {
            yield return WaitSecond.EndOfFrame;
        }
        UISceneController.Instance.CompueteLoader(true);
    }
    
    /// <summary>
    /// Sends a request for the newbie quest status; on an error it completes without a popup.
    /// </summary>
    private IEnumerator CheckBonusStore()
    {
        UISceneController.Instance.CompueteLoader(false);
        bool bComplete = false;

        UISceneController.Instance.TCPLoader(true);
        NetManager.ReqInqueryNewbieQuestStaus(
            delegate(NetManager.ErrorCode pErrorCode,
                    List<NetData.NewbieQuestInfo> pQuestList,
                    List<NetData.RecommendObj> pRecommender)
            {
                UISceneController.Instance.TCPLoader(false);
                if(pErrorCode != NetManager.ErrorCode.CLEAR)
                {
                    bComplete = true;
                    return;
                }

                // Set before the popup opens, so the popup is not offered again even if OpenPopup
                // returns null.
                GameConfiguration.Instance.InduceNewbieQuest = true;
                
                PopBonusQuest pPopup = SingletonWithMono<PopupManager>.Instance.OpenPopup<PopBonusQuest>();
                if(null == pPopup)
                {
                    bComplete = true;
                    return;
                }
                pPopup.InitData(pQuestList, pRecommender);

                // The close listener ends the step and records whether the player chose to move,
                // which IsMoveNewbieQuest exposes.
                pPopup.SetCloseListener((bool pIsMove) =>
                                            {
                                                bComplete = true;
                                                bNewbieQuestMove = pIsMove;
                                            });
            });

        
        while(false == bComplete)
        {
            yield return WaitSecond.EndOfFrame;
        }
        UISceneController.Instance.CompueteLoader(true);
    }

    /// <summary>
    /// Public entry for running the attendance check outside startup; the coroutine is started and
    /// not waited on.
    /// </summary>
    public void CheckAttendPopup()
    {
        StartCoroutine(CheckAttend());
    }
    
    /// <summary>
    /// Requests attendance, shows the reward popup when both daily flags are "y", and then runs
    /// CheckNewAttend only when new_attend was "y". bNewAttend is set before the daily-flag test,
    /// so new_attend "y" with this_time "n" skips the popup and still runs CheckNewAttend.
    /// </summary>
    private IEnumerator CheckAttend()
    {
        {
            bool bComplete = false;
            bool bNewAttend = false;
            UISceneController.Instance.TCPLoader(true);
            NetManager.AttendRefresh(delegate(NetManager.ErrorCode errCode, NetData.AttendObj attend){
                UISceneController.Instance.TCPLoader(false);

                // Stamped on every reply, errors included, before any branch returns.
                DynamicEnvironment.AttendDate = NetManager.ServerTime;
                if(NetManager.ErrorCode.CLEAR != errCode)
                {
                    UISceneController.Instance.ErrorAlertBox(errCode, PreventLoader.Type.None, null);
                    // Storing the error code name makes this_time non-empty, so the startup check
                    // in CheckState will not repeat the request unless the attendance day changes.
                    NetManager.attendHistory.this_time = errCode.ToString();
                    bComplete = true;
                    return;
                }

                // Runs on every successful reply, including one with a null attend object.
                MainUISenarioSelect.ClearRecordList();

                if(null == attend)
                {
                    // A null object writes "n" into both flags, which also keeps them non-empty
                    // for the startup check.
                    NetManager.attendHistory.this_time = "n";
                    NetManager.attendHistory.cont_att_this_time = "n";
                    bComplete = true;
                    return;
                }

                NetManager.attendHistory = attend;

                bNewAttend = !string.IsNullOrEmpty(attend.new_attend) && attend.new_attend.Equals("y");

                if(false == attend.this_time.Equals("y") ||
                    false == attend.cont_att_this_time.Equals("y"))
                {
                    bComplete = true;
                    return;
                }

                FirebaseLogEvnet.Instance.FirebaseLogEvent("MAIN_STAGE_VISIT");
                FirebaseLogEvnet.Instance.FirebaseLogEvent("ATTEND_PRINT");

                // The preference key guards this event, so it is sent only while that key is
                // absent and is saved right after sending.
                if(false == AppsFlyerLogEvent.Instance.HasPlayerPrefs("MAIN_STAGE_VISIT"))
                {
                    AppsFlyerLogEvent.Instance.AppsFlyerEventLog("MAIN_STAGE_VISIT", "MAIN_STAGE_VISIT_DONE");
                    AppsFlyerLogEvent.Instance.SavePlayerPrefs("MAIN_STAGE_VISIT");
                }

                PopAttendReward pPopup = SingletonWithMono<PopupManager>.Instance.OpenPopup<PopAttendReward>();
                pPopup.SetOnCompleteCallback(()=>
                                            {
                                                bComplete = true;
                                            });
            });
            
            while(false == bComplete)
            {
                yield return WaitSecond.EndOfFrame;
            }

            // The follow-up check is reached only after the popup or an early return has set
            // bComplete.
            if(false == bNewAttend)
            {
                yield break;
            }
        }

        yield return StartCoroutine(CheckNewAttend());
    }
    
    /// <summary>
    /// Shows the bonus attendance popup only when this_time is "y" and the ContainEqualss check of
    /// new_attend_type against 2 and 3 passes; errors show an alert and end the step.
    /// </summary>
    private IEnumerator CheckNewAttend()
    {
        bool bComplete;
        {
            bComplete = false;
            UISceneController.Instance.TCPLoader(true);
            NetManager.NewAttendRefresh(delegate(NetManager.ErrorCode pError, NetData.NewAttendObj pNewAttend)
            {
                UISceneController.Instance.TCPLoader(false);
                if(NetManager.ErrorCode.CLEAR != pError)
                {
                    UISceneController.Instance.ErrorAlertBox(pError, PreventLoader.Type.None, null);
                    bComplete = true;
                    return;
                }
                if(null == pNewAttend)
                {
                    bComplete = true;
                    return;
                }
                if(!pNewAttend.this_time.Equals("y") || !pNewAttend.new_attend_type.ContainEqualss(2,3))
                {
                    bComplete = true;
                    return;
                }
                PopBonusAttendReward pPopup = SingletonWithMono<PopupManager>.Instance.OpenPopup<PopBonusAttendReward>();
                pPopup.Init(pNewAttend.new_attend_type, pNewAttend.attend);
                pPopup.SetOnCompleteCallback(()=>
                    {
                        bComplete = true;
                    });
            });
            while(false == bComplete)
            {
                yield return WaitSecond.EndOfFrame;
            }
        }
    }
    
    /// <summary>
    /// Refreshes both top panels, passing null to each Refresh call.
    /// </summary>
    private void RefreshTopPanel()
    {
        panelUser.Refresh(null);
        panelAsset.Refresh(null);
    }

    /// <summary>
    /// Forwards the view type to the asset panel only; the user panel is not touched.
    /// </summary>
    public void UpdateViewObj(MainUIElemntPropertly.ViewType pType)
    {
        panelAsset.UpdateViewObj(pType);
    }
    
    /// <summary>
    /// Maps related pages to one shared view type, for example all three family pages to Fam; a
    /// page that is not listed gets the base class's view type through GetViewType.
    /// </summary>
    readonly Dictionary<UISceneController.Page, MainUIElemntPropertly.ViewType> ViewTypeDic = new Dictionary<UISceneController.Page, MainUIElemntPropertly.ViewType>
    {
        { UISceneController.Page.MAIN_PAGE_FAM               , MainUIElemntPropertly.ViewType.Fam },
        { UISceneController.Page.MAIN_PAGE_FAM_BATTLE        , MainUIElemntPropertly.ViewType.Fam },
        { UISceneController.Page.MAIN_PAGE_FAM_BATTLE_READY  , MainUIElemntPropertly.ViewType.Fam },
        { UISceneController.Page.MAIN_PAGE_SECRET_CUBE       , MainUIElemntPropertly.ViewType.Cube },
        { UISceneController.Page.MAIN_PAGE_COSTUME           , MainUIElemntPropertly.ViewType.Costume },
        { UISceneController.Page.MAIN_PAGE_COSTUME_STORE     , MainUIElemntPropertly.ViewType.Costume },
        { UISceneController.Page.MAIN_PAGE_COUPLE            , MainUIElemntPropertly.ViewType.Couple },
        { UISceneController.Page.MAIN_PAGE_CROWN             , MainUIElemntPropertly.ViewType.Crown },
        { UISceneController.Page.MAIN_PAGE_EVENTSTORY        , MainUIElemntPropertly.ViewType.Eventstory },
        { UISceneController.Page.MAIN_PAGE_EVENTSTORY_READY  , MainUIElemntPropertly.ViewType.Eventstory },
        { UISceneController.Page.MAIN_DEFAULT                , MainUIElemntPropertly.ViewType.Main},
    };
    /// <summary>
    /// Event story pages run the base handling and then replace the back label. The default page
    /// shows the profile and hides the back button without calling the base, and the gacha pages
    /// only hide the base canvas.
    /// </summary>
    protected override void OnListennerChangePageEvent(UISceneController.Page onLoadPage)
    {
        switch(onLoadPage)
        {
            case UISceneController.Page.MAIN_PAGE_EVENTSTORY_READY:
            case UISceneController.Page.MAIN_PAGE_EVENTSTORY:
            {
                base.OnListennerChangePageEvent(onLoadPage);
                // The text key is built from the upper-cased hero name; for example, a hero value
                // "abc" gives the key "MAIN_PAGE_ABC".
                UpdateBackText(NetTable.GetUITxt("MAIN_PAGE_" + DynamicEnvironment.EventStoryHero.ToUpper()));
                break;
            }
            case UISceneController.Page.MAIN_DEFAULT:
            {
                LTProfile.SetActive(true);
                LTBack.SetActive(false);
                break;
            }
            case UISceneController.Page.MAIN_PAGE_MAGIC_GACHA:
            case UISceneController.Page.MAIN_PAGE_GACHA:
            {
                SetActiveBaseShowCanvas(false);
                break;
            }
            default:
            {
                base.OnListennerChangePageEvent(onLoadPage);
                break;
            }
        }
    }

    protected override MainUIElemntPropertly.ViewType GetViewType(UISceneController.Page onLoadPage)
    {
        // The base view type is passed as the fallback value for pages that are missing from
        // ViewTypeDic.
        return ViewTypeDic.GetValue(onLoadPage, base.GetViewType(onLoadPage));
    }

    /// <summary>
    /// Story ready and begin pages both use the story mode back key, and the ranking list uses the
    /// ranking key; every other page uses the base key.
    /// </summary>
    protected override string ChangeBackKey(UISceneController.Page onLoadPage)
    {
        switch(onLoadPage)
        {
            case UISceneController.Page.MAIN_PAGE_STORYMODE_READY:
            case UISceneController.Page.MAIN_PAGE_STORYMODE_BEGIN:
            {
                return UISceneController.Page.MAIN_PAGE_STORYMODE.ToString();
            }
            case UISceneController.Page.MAIN_PAGE_RANKING_LIST:
            {
                return UISceneController.Page.MAIN_PAGE_RANKING.ToString();
            }
        }
        return base.ChangeBackKey(onLoadPage);
    }

    public void UpdateBackText(string txt)
    {
        topLeftLabel.text = txt;
    }

    /// <summary>
    /// Every listed page forces the 3D camera on; other pages leave the decision to the base class.
    /// </summary>
    protected override void SetActiveCam3d(UISceneController.Page onLoadPage)
    {
        switch(onLoadPage)
        {
            case UISceneController.Page.MAIN_DEFAULT:
            case UISceneController.Page.MAIN_PAGE_STORYMODE_READY:
            case UISceneController.Page.MAIN_PAGE_STORYMODE_BEGIN:
            case UISceneController.Page.MAIN_PAGE_COSTUME:
            case UISceneController.Page.MAIN_PAGE_COSTUME_STORE:
            case UISceneController.Page.MAIN_PAGE_GACHA:
            case UISceneController.Page.MAIN_PAGE_COUPLE:
            case UISceneController.Page.MAIN_PAGE_RANKING:
            case UISceneController.Page.MAIN_PAGE_MYBAG:
            case UISceneController.Page.MAIN_PAGE_MAGIC_CARD:
            case UISceneController.Page.MAIN_PAGE_NICE_RANK:
            case UISceneController.Page.MAIN_PAGE_SCOREBATTLE:
            case UISceneController.Page.MAIN_PAGE_FASHIONISTA:
            case UISceneController.Page.MAIN_PAGE_COSTUME_AUDITION:
            case UISceneController.Page.MAIN_PAGE_DECORATION:
            case UISceneController.Page.MAIN_PAGE_CROWN:
            case UISceneController.Page.MAIN_PAGE_EVENTSTORY:
            case UISceneController.Page.MAIN_PAGE_EVENTSTORY_READY:
            {
                cam3D.gameObject.SetActive(true);
                break;
            }
            default:
            {
                base.SetActiveCam3d(onLoadPage);
                break;
            }
        }
    }

    /// <summary>
    /// The page background is set first, when a controller is assigned, and the base background
    /// control always runs afterwards.
    /// </summary>
    protected override void SetBaseBackgroundCtrl(UISceneController.Page onLoadPage)
    {
        if(null != pageBGControl)
        {
            pageBGControl.SetBG(onLoadPage);
        }
        base.SetBaseBackgroundCtrl(onLoadPage);
    }

    protected void OnDisable()
    {
        // Ends every running step coroutine. If this happens during startup, bInit stays false and
        // the loaders keep whatever state was last set.
        StopAllCoroutines();
    }

    /// <summary>
    /// Clears the completion flag, then registers the per-item receipt listener and only afterwards
    /// starts plugin setup with the amount callback, waiting one frame after each call.
    /// </summary>
    public IEnumerator CheckNotConsumeInv()
    {
        bCompleteReconsume = false;

        SingletonWithMono<NPluginController>.Instance.SetConsumableItemListener(OnReConsumeAOS);
        yield return WaitSecond.EndOfFrame;

        SingletonWithMono<NPluginController>.Instance.OnSetUp_NIAP(OnReConsumAOS_Amount);
        yield return WaitSecond.EndOfFrame;
    }

    /// <summary>
    /// Any amount, zero included, marks reconsume as finished; the value itself is not used.
    /// </summary>
    private void OnReConsumAOS_Amount(int pAmount)
    {
        bCompleteReconsume = true;
    }

    /// <summary>
    /// Turns one reported purchase into a stored payment request. It returns early unless both
    /// configurations are initialised and RecentServer parses as an int.
    /// </summary>
    private void OnReConsumeAOS(NIAP.IAP_AOS_RESULT pResult)
    {
        long lServerID;
        string sServerID;
        int iServerID = 0;
        string[] aDeveloperPayload;
        NetInAppModule.ReqPayment pPaymentContract;
        if(false == AccountConfiguration.IsInit() || false == GameConfiguration.IsInit())
        {
            return;
        }
        lServerID = 0L;
        sServerID = AccountConfiguration.Instance.RecentServer;
        if(false == int.TryParse(sServerID, out iServerID))
        {
            return;
        }
        // The payload holds '|'-separated fields: the first is the order number and the second is
        // the user sequence. For example, "A1|456" gives orderNum "A1" and ownUserSeq 456.
        aDeveloperPayload = pResult.developerPayload.Split('|');

        // A receipt that is valid for this server becomes a full request; otherwise a known
        // promotion SKU becomes a request with an empty order number, and any other purchase is
        // not stored.
        if(true == GameConfiguration.Instance.IsValidServerReceipt(aDeveloperPayload[0], iServerID))
        {
            // If parsing fails, lServerID is left at 0 because TryParse writes 0 to its out
            // argument on failure.
            long.TryParse(aDeveloperPayload[1], out lServerID);

            pPaymentContract = new NetInAppModule.ReqPayment();
            pPaymentContract.store = BuildConfiguration.StoreType.Google;
            pPaymentContract.ownUserSeq = lServerID;
            pPaymentContract.productID = pResult.Sku;
            pPaymentContract.orderNum = aDeveloperPayload[0];
            pPaymentContract.acceptMarketNum = pResult.OrderId;
            pPaymentContract.recipet = pResult.purchaseToken;
            pPaymentContract.server_id = iServerID;

            GameConfiguration.Instance.AddIAPRecipet(pPaymentContract);
        }
        else if(true == GameConfiguration.Instance.IsPromotionReceipt(pResult.Sku))
        {
            NetInAppModule.ReqPayment pPaymentDesc = new NetInAppModule.ReqPayment();
            pPaymentDesc.store = BuildConfiguration.StoreType.Google;
            // lServerID is parsed only in the first branch, so promotion requests always carry
            // ownUserSeq 0 here.
            pPaymentDesc.ownUserSeq = lServerID;
            pPaymentDesc.productID = pResult.Sku;
            pPaymentDesc.orderNum = string.Empty;
            pPaymentDesc.acceptMarketNum = pResult.OrderId;
            pPaymentDesc.recipet = pResult.purchaseToken;
            pPaymentDesc.server_id = iServerID;

            GameConfiguration.Instance.AddIAPRecipet(pPaymentDesc);
        }
    }
}
