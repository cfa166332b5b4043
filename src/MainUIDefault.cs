/*
 * Drives the main-screen UI state. On entry it wires event listeners and the reconsume button,
 * initializes the seven screen elements, and starts coroutines that wait for the chat channel and
 * the main script before querying achievements, refreshing badges and possibly prompting a guild
 * join. OnReconsume re-validates stored in-app purchase receipts one at a time, and
 * ResetExpandMenu then decides whether the reconsume button stays visible. Coroutines are started
 * by name so that OnDisable can stop them by the same strings. OnEnter positions and starts the
 * widget SDK, and OnDisable stops it.
 */
using System.Collections;
using System.Collections.Generic;
using GameLib;
using UnityEngine;
using UnityEngine.UI;

public class MainUIDefault : UIBaseState
{
    public Main                 mainScript;
    public GameObject           panelOveray;

    public ElementMainAvatar    eleAvatar;
    public ElementMainBadges    eleBadge;
    public ElementMainCenter    eleCenter;
    public ElementMainExpand    eleExpand;
    public ElementMainLC        eleLC;
    public ElementMainRB        eleRB;
    public ElementMainRC        eleRC;

    // IAP 패킷 재요청
    public Button               btnReconsume;

    public RectTransform        rtWidgetPos;

    /// <summary>
    /// OnEnter resets this flag to false on every entry.
    /// </summary>
    private bool bChangePage = false;
    public bool IsChanging { get { return bChangePage; } set { bChangePage = value; } }

    private static bool bRefreshAvatar = false;
    public static bool IsRefreshAvatar { get { return bRefreshAvatar; } set { bRefreshAvatar = value; } }

    protected override void OnDisable()
    {
        // Stopping by string only affects coroutines started with StartCoroutine(string), so each
        // coroutine here must keep being started by name.
        StopCoroutine("RequestQuestAlert");            
        StopCoroutine("RequestBadges");
        StopCoroutine("CheckInduceMovement");
        StopCoroutine("ResetExpandMenu");

        StopCoroutine("OnReconsume");
        StopCoroutine("OnPromotionItemRequest");

        // Runs on any deactivation, including the SetActive(false) in OnLeave, so the widget stops
        // whenever the screen is left.
        GLink.sharedInstance().stopWidget();
    }
    
    public override void OnEnter()
    {       
        IsChanging = false;
        base.gameObject.SetActive(true);
        panelOveray.SetActive(true);

        // The key is removed before the listener is added, mirroring OnLeave and OnDestroy, which
        // remove the same key.
        CustomEventManager.RemoveKey(CustomEvt.UPDATE_BADGE_OBJECT);
        CustomEventManager.AddEventListener(CustomEvt.UPDATE_BADGE_OBJECT, (args) => 
        {
            RefreshBadges();
        });
              
        ElementInit();

        // Clearing the click listeners first keeps repeated OnEnter calls from stacking extra
        // reconsume handlers on the button.
        btnReconsume.onClick.RemoveAllListeners();
        btnReconsume.onClick.AddListener(() =>
        {
            StartCoroutine("OnReconsume");
        });
        // The button stays hidden until ResetExpandMenu finishes its check.
        btnReconsume.gameObject.SetActive(false);

        StartCoroutine("ResetExpandMenu");

        CustomEventManager.RemoveKey(CustomEvt.IAP_FAILED);
        // A failed purchase reruns the visibility check for the reconsume button.
        CustomEventManager.AddEventListener(CustomEvt.IAP_FAILED, (args) =>
        {
            StartCoroutine("ResetExpandMenu");
        });

        StartCoroutine("RequestQuestAlert");        
        StartCoroutine("CheckInduceMovement");
                  
        CheckBundleVersion();

        // iPhone X uses a fixed 90 percent. Otherwise the anchored y is taken as a percentage of
        // screen height, floored, then made positive. For example, y = -540 on a 1920-pixel screen
        // gives -28.125, which floors to -29, so the percent is 29.
        int widgetPosYPercent = 90;
        if (!GameUtil.IsIPhoneX)
            widgetPosYPercent = Mathf.Abs(Mathf.FloorToInt((rtWidgetPos.anchoredPosition.y / (float)Screen.height) * 100.0f));
        GLink.sharedInstance().setWidgetStartPosition(true, widgetPosYPercent);

        // GLink sdk 관련
        GLink.sharedInstance().setShowWidgetWhenUnloadSDK(true);
        // The user id is sent as "userSeq,serverId".
        GLink.sharedInstance().syncGameUserId(string.Format("{0},{1}", GameLib.NetManager.user.user_seq, GameLib.DynamicEnvironment.NowServerID));
        GLink.sharedInstance().startWidget();
    }

    private IEnumerator OnReconsume()
    {
        // The loader shown here is hidden at the end of the coroutine.
        UISceneController.Instance.CompueteLoader(true, false);
        SingletonWithMono<NPluginController>.Instance.DO_RECONSUME();
        yield return WaitSecond.EndOfFrame;
            
        // Counts only receipts the server reports as CLEAR. A count above zero triggers the
        // success alert.
        int missingClearCnt = 0;
        if (GameLib.GameConfiguration.IsInit())
        {
            // Iterating a local copy keeps the indices here independent of what RemoveIAPRecipet
            // does to the stored collection.
            var missingRecipetList = new List<string>();
            for (int i = 0; i < GameLib.GameConfiguration.Instance.IAPRecipets.Count; i++)
                missingRecipetList.Add(GameLib.GameConfiguration.Instance.IAPRecipets[i]);

            // Walks back to front, so removing the current entry at the end of each pass does not
            // shift indices still to be visited.
            for (int i = missingRecipetList.Count - 1; i >= 0; i--)
            {
                string strRecipet = missingRecipetList[i];
            
                NetInAppModule.ReqPayment recipetInfo = NJson.Decode<NetInAppModule.ReqPayment>(strRecipet);
                // Entries that are empty or fail to decode are skipped and left in the
                // configuration.
                if (string.IsNullOrEmpty(strRecipet) || recipetInfo == null)
                {
                    continue;
                }

                // 0 means the reply is pending, 1 means the receipt is resolved and removed, and
                // -1 means it is kept for a later attempt.
                int missingState = 0;                
                GameLib.NetManager.OnRequestMissingRecipetValid(recipetInfo, (pResultInput) =>
                {
                    switch (pResultInput)
                    {
                        case GameLib.NetManager.ErrorCode.CLEAR:
                            missingClearCnt++;
                            missingState = 1;
                            break;

                        // These payment failures also count as resolved, so the receipt is
                        // dropped, but they do not add to missingClearCnt.
                        case GameLib.NetManager.ErrorCode.ERROR_RUBY_STORE_PAY_FAIL01:
                        case GameLib.NetManager.ErrorCode.ERROR_RUBY_STORE_PAY_FAIL02:
                        case GameLib.NetManager.ErrorCode.ERROR_RUBY_STORE_PAY_FAIL03:
                        case GameLib.NetManager.ErrorCode.ERROR_RUBY_STORE_PAY_RETRY01:
                            missingState = 1;
                            break;

                        default:
                            missingState = -1;
                            break;
                    }
                });

                // Polls each frame until the callback sets a state, so receipts are validated
                // strictly one after another.
                while (missingState == 0)
                {
                    yield return WaitSecond.EndOfFrame;
                }

                if (missingState == 1)
                    GameLib.GameConfiguration.Instance.RemoveIAPRecipet(recipetInfo);

                missingRecipetList.Remove(strRecipet);
            }
        }

        // The main script's unconsumed-inventory check runs after all receipts and is awaited
        // before the alert.
        yield return StartCoroutine(mainScript.CheckNotConsumeInv());
        yield return WaitSecond.EndOfFrame;

        if (missingClearCnt > 0)
        {
            UISceneController.Instance.AlertBox(new AlertBox.AlertParam( 
                                                            AlertBox.AlertType.CONFIRM,
                                                            new Vector2(600f, 300f),
                                                            GameLib.NetTable.GetUITxt("ruby_error_success_notice"), 32, 
                                                            "message_btn_confirm", "message_btn_cancel",
                                                            string.Empty, string.Empty), null);
        }

        // Waiting on ResetExpandMenu means the button visibility is settled before the profile
        // refresh event and before the loader hides.
        yield return StartCoroutine("ResetExpandMenu");
        CustomEventManager.DispatchEvent(CustomEvt.REFRESH_PROFILE);

        UISceneController.Instance.CompueteLoader(false, false);
    }

    private IEnumerator ResetExpandMenu()
    {
        // Blocks until the main script reports that its reconsume pass is complete.
        while (mainScript.IsCompleteReconsume == false)
        {
            yield return WaitSecond.EndOfFrame;
        }

        var missingType = new List<string>();
        
        // IsReconsumeAble fills missingType through the ref argument.
        if(mainScript.IsReconsumeAble(ref missingType))
        {                
            int missingCnt = SingletonWithMono<NPluginController>.Instance.NIAP.OnAOSItemList(missingType);
            // Shown only when the list is non-empty and the returned count differs from its size.
            // With 3 types, a return of 3 hides the button and a return of 2 shows it.
            btnReconsume.gameObject.SetActive(missingType.Count == 0 || missingCnt == missingType.Count ? false : true);
        }
        else
        {
            btnReconsume.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Deactivating the object at the end also triggers OnDisable, which stops the coroutines and
    /// the widget.
    /// </summary>
    public override void OnLeave()
    {
        CustomEventManager.RemoveKey(CustomEvt.UPDATE_BADGE_OBJECT);

        CustomEventManager.RemoveKey(CustomEvt.IAP_FAILED);
        UISceneController.Instance.chatRefer.SetMotionCallBack(null);
        eleAvatar.OnExit();
        panelOveray.SetActive(false);
        base.gameObject.SetActive(false);

    }

    /// <summary>
    /// Removes both keys even if the object is destroyed without passing through OnLeave.
    /// </summary>
    protected override void OnDestroy()
    {
        CustomEventManager.RemoveKey(CustomEvt.IAP_FAILED);
        CustomEventManager.RemoveKey(CustomEvt.UPDATE_BADGE_OBJECT);
    }

    void OnApplicationPause(bool pauseStatus)
    {
        // On resume the bundle version is rechecked. On pause, an open web view is closed and the
        // background music paused.
        if (!pauseStatus)
        {
            // 앱 상태 복원시 번들 버젼 체크
            CheckBundleVersion();
        }
        else
        {
            // IOS HTTP 강제종료 방지
            if (SingletonWithMono<NPluginController>.Instance.IsOpenedWebView)
            {
                SingletonWithMono<NPluginController>.Instance.OnExitWebView();
                SingletonWithMono<SoundManager>.Instance.PauseBgm(false, true);			
            }
        }
    }

    private void CheckBundleVersion()
    {
        // bundle version mismatch;
        if(GameLib.DynamicEnvironment.CheckBundleMsgRestart()) return;
    }

    void ElementInit()
    {
        // Every element except the badge element receives this state.
        eleAvatar.Init(this);
        eleBadge.Init();
        eleCenter.Init(this);
        eleExpand.Init(this);

        eleLC.Init(this);
        eleRB.Init(this);
        eleRC.Init(this);
    }

    private IEnumerator CheckInduceMovement()
    {
        while(mainScript.IsInit == false)
        {
            yield return WaitSecond.EndOfFrame;
        }

        // The guild prompt needs level 5 or higher, InduceFam still false, and no pending move to
        // the newbie quest. Setting InduceFam afterward keeps it from showing again while that
        // flag holds.
        if(GameLib.NetManager.user.lvl >= 5 && GameLib.GameConfiguration.Instance.InduceFam == false && mainScript.IsMoveNewbieQuest == false)
        {  
            //가입된 길드가 없음
            if(GameLib.NetManager.user.fam_seq <= 0)
            {
                UISceneController.Instance.InduceMovement.InitMode(InduceMovement.InduceMode.Fam);
                GameLib.GameConfiguration.Instance.InduceFam = true;
            }
        }
    }

    private void RefreshBadges()
    {
        StartCoroutine("RequestBadges");
    }

    /// <summary>
    /// Polls each frame until chat channel entry is CLEAR, then makes a single refresh pass and
    /// exits.
    /// </summary>
    private IEnumerator RequestBadges()
    {
        while(true)
        {
            if (UISceneController.Instance.chatRefer.GetChannelEnterState() == ChatNetHandler.EnterResult.CLEAR)
            {
                if (GameLib.NetManager.user.fam_seq > 0)
                {
                    //내 길드 정보도 갱신
                    if(GameLib.NetManager.FamInfo.fam_seq == GameLib.NetManager.user.fam_seq)
                    {
                        GameLib.NetManager.Fam.ReqGetUserMyGuildInfo((errCode) =>
                            {
                                if (errCode == GameLib.NetManager.ErrorCode.CLEAR)
                                {
                                    mainScript.FamPublicInfo();
                                }
                            });
                    }
                    else
                    {
                        GameLib.NetManager.Fam.ReqGetUserMyGuildInfo(null);
                    }                    
                }

                GameLib.NetManager.NewBadgeRefresh((errCode) =>
                {
                    // The reply may arrive after destruction. Unity's overloaded equality makes a
                    // destroyed component compare equal to null.
                    if (this == null)                   
                        return;

                    if (gameObject.activeInHierarchy == false)
                        return;

                    // Badges and the couple timer update for any error code, while the store,
                    // event and mission updates below run only on CLEAR.
                    eleBadge.UpdateBadge();
                    eleRC.UpdateCoupleMissionTimer();
                    switch (errCode)
                    {
                        case GameLib.NetManager.ErrorCode.CLEAR:
                            {
                                eleLC.UpdatePayEvent();
                                eleLC.UpdatePlusStore();
                                eleLC.UpdateEventRoullet();

                                eleRC.UpdateBmMission();
                                eleRC.UpdateMagicGachaTimer();

                                eleLC.UpdateSurpriseStore();
                                eleLC.UpdateBonusQuest();
                                eleLC.UpdateMissionEvent();
                            }
                            break;

                        default:
                            break;
                    }
                });
            
                yield return WaitSecond.EndOfFrame;
                break;
            }

            yield return WaitSecond.EndOfFrame;
        }
    }

    /// <summary>
    /// Waits for chat entry, queries achievements and waits for that callback, then waits for the
    /// main script to initialize before the first badge refresh. Later refreshes come from
    /// UPDATE_BADGE_OBJECT.
    /// </summary>
    private IEnumerator RequestQuestAlert()
    {
        while(true)
        {
            if(UISceneController.Instance.chatRefer.GetChannelEnterState() == ChatNetHandler.EnterResult.CLEAR)
            {
                bool bRequest = true;
                UISceneController.Instance.InQueryAchievement(() => 
                {
                    bRequest = false;
                });

                while(bRequest)
                {
                    yield return WaitSecond.EndOfFrame;
                }
                
                break;
            }
    
            yield return WaitSecond.EndOfFrame;
        }

        while(mainScript.IsInit == false)
        {
            yield return WaitSecond.EndOfFrame;
        }

        RefreshBadges();
    }

    private void ShowErrorCode(GameLib.NetManager.ErrorCode errCode)
    {
        // The error enum's name is used as the system-text key.
        UISceneController.Instance.AlertBox(new AlertBox.AlertParam( 
                                            AlertBox.AlertType.CONFIRM,
                                            new Vector2(700f, 400f),
                                            GameLib.NetTable.GetSystemTxt(errCode.ToString()), 32, 
                                            "message_btn_confirm", "message_btn_cancel",
                                            string.Empty, string.Empty), null);
    }

    private void ShowCommingSoon()
    {
        // Shows the "common_comingsoon" UI text in a 700 by 400 confirm box.
        UISceneController.Instance.AlertBox(new AlertBox.AlertParam(AlertBox.AlertType.CONFIRM,
                                                          new Vector2(700f, 400f),
                                                          GameLib.NetTable.GetUITxt("common_comingsoon"), 32,
                                                          "message_btn_confirm", "message_btn_cancel",
                                                          string.Empty, string.Empty), null);
    }
}
