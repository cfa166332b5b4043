/*
 * Shows and wires the main screen's row of popup buttons: store, event, quest and web-view
 * entries. Init binds each button by its index in popupBtns to the Pop value with the same number.
 * It then shows or hides the time-limited buttons from NetManager.hotTimeStatus and the current
 * server time. A click runs OnOpenPopup, which sets the default page's IsChanging flag as a lock
 * so only one popup flow runs at a time. Each path clears the flag later, from a web-view
 * callback, a store-polling coroutine, a popup close listener or a network response. CheckOpen
 * coroutines hide the timed buttons again once their window ends.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System;
using UnityEngine.EventSystems;
using GameLib;
using static GameLib.NetData;
using static AlertBox;

/// <summary>
/// Button row whose buttons map one-to-one onto Pop by array index.
/// </summary>
public class ElementMainLC : UIBehaviour
{
    public Sprite[] sprBonusQuest;
    public Sprite[] sprMissionEvents;

    /// <summary>
    /// Must be ordered exactly like the Pop enum, since Init casts each index to Pop and every
    /// Update method looks a button up by (int)Pop value.
    /// </summary>
    public Button[] popupBtns;

    private MainUIDefault defaultPage;
    /// <summary>
    /// Handles of the CheckOpen coroutines for the timed buttons, kept so OnDisable can stop them.
    /// Only the most recent handle per button is stored.
    /// </summary>
    private Coroutine coSurprise;
    private Coroutine coMissionEvt;
    private Coroutine coPayEvt;
    private Coroutine coPlus;

    /// <summary>
    /// Values double as indices into popupBtns, so reordering members also changes which button
    /// opens which popup.
    /// </summary>
    public enum Pop
    {
        Notice,
        Package,
        SpecialPackage,
        Vip,
        Event,
        SpecialEvent,
        SurpriseStore,
        BonusQuest,
        MissionEvent,
        PayEvent,
        PlusStore,
        EventRoulette
    }

    protected override void OnDisable()
    {
        base.StopCoroutine("ShowEventPage");
        base.StopCoroutine("ShowNoticeOnWebView");
        base.StopCoroutine("ShowSpecialEventOnWebView");
        base.StopCoroutine("CheckPackageStore");

        // The timer coroutines are stopped through their stored handles; a null handle means that
        // button's window was never open.
        if (this.coSurprise != null) base.StopCoroutine(this.coSurprise);
        if (this.coMissionEvt != null) base.StopCoroutine(this.coMissionEvt);
        if (this.coPayEvt != null) base.StopCoroutine(this.coPayEvt);
        if (this.coPlus != null) base.StopCoroutine(this.coPlus);
    }

    /// <summary>
    /// Stores the page whose IsChanging flag serves as the popup lock, binds all buttons and then
    /// refreshes every timed button.
    /// </summary>
    public void Init(MainUIDefault pDefaultPage)
    {
        this.defaultPage = pDefaultPage;

        for (int i = 0; i < this.popupBtns.Length; i++)
        {
            // The cast uses the loop index, so a button array longer than the enum produces Pop
            // values with no switch case in OnOpenPopup.
            Pop popup = (Pop)i;
            // Clearing listeners first keeps a repeated Init from stacking several OnOpenPopup
            // calls on one click.
            this.popupBtns[i].onClick.RemoveAllListeners();
            // popup is declared inside the loop, so each lambda captures its own value rather than
            // the final loop index.
            this.popupBtns[i].onClick.AddListener(() => this.OnOpenPopup(popup));

            if (popup == Pop.SpecialEvent)
            {
                // The special event button exists only when a promotion URL was received; an empty
                // or null URL hides it.
                this.popupBtns[i].gameObject.SetActive(!string.IsNullOrEmpty(NetManager.PromotionURL));
            }
        }

        this.UpdateSurpriseStore();
        this.UpdateBonusQuest();
        this.UpdateMissionEvent();
        this.UpdatePayEvent();
        this.UpdatePlusStore();
        this.UpdateEventRoullet();
    }

    public void UpdateSurpriseStore()
    {
        int surBtnIndex = (int)Pop.SurpriseStore;
        NetData.SurpriseStore surpriseStore = NetManager.hotTimeStatus.surprise_store;
        // Visible only while fr_dt <= server time <= to_dt, both ends inclusive; a missing store
        // entry hides the button.
        bool isShow = surpriseStore != null && surpriseStore.fr_dt <= NetManager.ServerTime && surpriseStore.to_dt >= NetManager.ServerTime;

        this.popupBtns[surBtnIndex].gameObject.SetActive(isShow);
        if (isShow)
            this.coSurprise = base.StartCoroutine(CheckOpen(popupBtns[surBtnIndex].gameObject, surpriseStore.fr_dt, surpriseStore.to_dt));
    }

    public void UpdateBonusQuest()
    {
        // -1 stands for "no quest data" and falls outside the range check below, so the button is
        // hidden.
        int questType = (NetManager.hotTimeStatus == null || NetManager.hotTimeStatus.quest == null ? -1 : NetManager.hotTimeStatus.quest.quest_type);
        // quest_type also indexes the sprite array. For example, with three sprites, types 0 to 2
        // show the button and type 3 hides it.
        bool isShow = questType >= 0 && questType < sprBonusQuest.Length;

        int bqBtnIndex = (int)Pop.BonusQuest;
        this.popupBtns[bqBtnIndex].gameObject.SetActive(isShow);
        if (isShow)
            this.popupBtns[bqBtnIndex].GetComponent<Image>().sprite = sprBonusQuest[NetManager.hotTimeStatus.quest.quest_type];
    }

    public void UpdateMissionEvent()
    {
        int missionBtnIndex = (int)Pop.MissionEvent;
        NetData.MissionEvent missionEvent = NetManager.hotTimeStatus.mission_event;

        bool isShow = missionEvent != null && missionEvent.fr_dt <= NetManager.ServerTime && missionEvent.to_dt >= NetManager.ServerTime;
        this.popupBtns[missionBtnIndex].gameObject.SetActive(isShow);
        if (!isShow) return;

        int attendType = NetManager.hotTimeStatus.mission_event.attend_type;
        // Unlike the bonus quest, an out-of-range attend_type keeps the button visible but leaves
        // its image without a sprite.
        this.popupBtns[missionBtnIndex].image.sprite = attendType < 0 || attendType >= sprMissionEvents.Length ? null : sprMissionEvents[attendType];
        this.coMissionEvt = base.StartCoroutine(CheckOpen(popupBtns[missionBtnIndex].gameObject, missionEvent.fr_dt, missionEvent.to_dt));
    }

    public void UpdatePayEvent()
    {
        int payBtnIndex = (int)Pop.PayEvent;
        NetData.PayEvent payEvent = NetManager.hotTimeStatus.iap_acc_event;

        bool isShow = payEvent != null && payEvent.fr_dt <= NetManager.ServerTime && payEvent.to_dt >= NetManager.ServerTime;
        this.popupBtns[payBtnIndex].gameObject.SetActive(isShow);
        if (isShow)
            this.coPayEvt = base.StartCoroutine(CheckOpen(popupBtns[payBtnIndex].gameObject, payEvent.fr_dt, payEvent.to_dt));
    }

    public void UpdatePlusStore()
    {
        int plsBtnIndex = (int)Pop.PlusStore;
        NetData.SurpriseStore plusStore = NetManager.hotTimeStatus.plus_store;
        // The plus store uses the same SurpriseStore data shape and the same inclusive time window
        // as the surprise store.
        bool isShow = plusStore != null && plusStore.fr_dt <= NetManager.ServerTime && plusStore.to_dt >= NetManager.ServerTime;
        this.popupBtns[plsBtnIndex].gameObject.SetActive(isShow);
        if (isShow)
            this.coPlus = base.StartCoroutine(CheckOpen(popupBtns[plsBtnIndex].gameObject, plusStore.fr_dt, plusStore.to_dt));
    }

    public void UpdateEventRoullet()
    {
        int plsBtnIndex = (int)Pop.EventRoulette;
        // Only the exact, case-sensitive string "y" shows the roulette button; any other value or
        // missing data hides it. No timer is started for it.
        bool isShow = NetManager.hotTimeStatus != null && NetManager.hotTimeStatus.roulette != null ? NetManager.hotTimeStatus.roulette.Equals("y") : false;
        this.popupBtns[plsBtnIndex].gameObject.SetActive(isShow);
    }

    /// <summary>
    /// Entry point for every button click. Any branch that returns or hands off must eventually
    /// reset defaultPage.IsChanging, or every popup button stays locked.
    /// </summary>
    private void OnOpenPopup(Pop popupType)
    {
        // Ignores clicks while a previous popup flow still holds the lock.
        if (this.defaultPage.IsChanging) return;

        // 팝업오픈 불가 조건
        if (!base.gameObject.activeInHierarchy || PopupManager.Instance.IsOpend()) return;

        // 선행처리
        this.defaultPage.IsChanging = true;
        PopVipInfo popVip;

        // 팝업 종류별 로직
        switch (popupType)
        {
            case Pop.Notice:
                FirebaseLogEvnet.Instance.FirebaseLogEvent("NOTICE_BUTTON_TOUCH");
                // The web view is not opened over a spawned IAP or package store; the lock is
                // released here because no later step would release it.
                if (UISceneController.Instance.IsSpawnIAP() || UISceneController.Instance.IsSpawnPackage()) { this.defaultPage.IsChanging = false; return; }
                base.StartCoroutine(ShowNoticeOnWebView());
                break;

            case Pop.Package:
                UISceneController.Instance.SpwanStoreIAP(UIStore.IAP.MONTHLY);
                // The monthly IAP store is spawned first, so the coroutine then holds the lock
                // until that store is gone.
                base.StartCoroutine(CheckIAPStore());
                break;

            case Pop.SpecialPackage:
                FirebaseLogEvnet.Instance.FirebaseLogEvent("SPECIAL_PACKAGE_BUTTON_TOUCH");
                UISceneController.Instance.SpwanPackageStore(true);
                base.StartCoroutine(CheckPackageStore());
                break;

            case Pop.Vip:
                FirebaseLogEvnet.Instance.FirebaseLogEvent("VIP_BUTTON_TOUCH");
                popVip = PopupManager.Instance.OpenPopup<PopVipInfo>();
                // The lock stays held until the VIP popup closes.
                popVip.SetCloseListener(() => defaultPage.IsChanging = false);
                break;

            case Pop.Event:
                if (UISceneController.Instance.IsSpawnIAP() || UISceneController.Instance.IsSpawnPackage()) { this.defaultPage.IsChanging = false; return; }
                base.StartCoroutine(ShowEventPage());
                break;

            case Pop.SpecialEvent:
                if (UISceneController.Instance.IsSpawnIAP() || UISceneController.Instance.IsSpawnPackage()) { this.defaultPage.IsChanging = false; return; }
                base.StartCoroutine(ShowSpecialEventOnWebView());
                break;

            case Pop.SurpriseStore:
                FirebaseLogEvnet.Instance.FirebaseLogEvent("SURPRISE_STORE_BUTTON_TOUCH");
                ShowSurpriseStore();
                break;

            case Pop.BonusQuest:
                ShowBonusStore();
                break;

            case Pop.MissionEvent:
                ShowMissionEvent();
                break;

            case Pop.PayEvent:
                FirebaseLogEvnet.Instance.FirebaseLogEvent("PAY_EVENT_BUTTON_TOUCH");
                ShowPayEvent();
                break;

            case Pop.PlusStore:
                FirebaseLogEvnet.Instance.FirebaseLogEvent("PLUS_STORE_BUTTON_TOUCH");
                ShowPlusStore();
                break;

            case Pop.EventRoulette:
                FirebaseLogEvnet.Instance.FirebaseLogEvent("EVENT_ROULETTE_BUTTON_TOUCH");
                UISceneController.Instance.SpwanEventRoulette(true);
                // Shares the package-store poller, so the lock is held while IsSpawnPackage
                // reports true.
                base.StartCoroutine(CheckPackageStore());
                break;
        }
    }

    /// <summary>
    /// Hides chat and opens the notice page for the current account type, then polls each frame
    /// until the close callback clears the flag.
    /// </summary>
    IEnumerator ShowNoticeOnWebView()
    {
        UISceneController.Instance.chatRefer.HideChatWindow();

        bool isHoldNotice = true;
        NPluginController.Instance.ShowObsanorWeb(BuildConfiguration.HOST_NOTICE(AccountConfiguration.Instance.AccountType), new Vector4(0, 80, 0, 0), () => isHoldNotice = false);
        while (isHoldNotice)
            yield return WaitSecond.EndOfFrame;

        // Chat is restored to the small main window before the lock is released one frame later.
        UISceneController.Instance.chatRefer.ShowPreviousWindow(ChatRefer.WINDOW_TYPE.MAIN_SMALL);
        yield return WaitSecond.EndOfFrame;
        defaultPage.IsChanging = false;
    }

    /// <summary>
    /// Converts every queued event id into a page URL through HOST_EVENT, keeping queue order, and
    /// shows them in one web view.
    /// </summary>
    IEnumerator ShowEventPage()
    {
        Queue<string> _events = DynamicEnvironment.GetEventQueue;
        // With no events the lock is released at once and no web view opens.
        if (_events == null || _events.Count <= 0)
        {
            this.defaultPage.IsChanging = false;
            yield break;
        }

        Queue<string> _convertedStrQueue = new Queue<string>();
        // Dequeue removes the entries from the queue the property returned while they are
        // converted.
        while (_events.Count > 0)
        {
            _convertedStrQueue.Enqueue(BuildConfiguration.HOST_EVENT(_events.Dequeue()));
        }

        bool isHoldEvent = true;
        NPluginController.Instance.ShowObsanorWeb(_convertedStrQueue, new Vector4(0, 80, 0, 0), () => isHoldEvent = false);
        while (isHoldEvent)
            yield return WaitSecond.EndOfFrame;

        yield return WaitSecond.EndOfFrame;
        defaultPage.IsChanging = false;
    }

    IEnumerator ShowSpecialEventOnWebView()
    {
        int serverid = 0;
        // The promotion URL needs a numeric server id; if NowServerID does not parse, the flow
        // waits a frame and ends without opening anything.
        bool isConvert = int.TryParse(DynamicEnvironment.NowServerID, out serverid);
        if (!isConvert)
        {
            yield return WaitSecond.EndOfFrame;

            defaultPage.IsChanging = false;
            yield break;
        }

        bool isHoldSpecialEvent = true;
        UISceneController.Instance.chatRefer.HideChatWindow();

        // The account auth value is URL-escaped because it is placed inside the promotion URL.
        string escapedId = WWW.EscapeURL(AccountConfiguration.Instance.AccountAuth);
        NPluginController.Instance.ShowObsanorWeb(BuildConfiguration.HOST_PROMOTION(NetManager.PromotionURL, DynamicEnvironment.MP_ID, AccountConfiguration.Instance.AccountType, escapedId, NetManager.user.user_seq, serverid), new Vector4(0, 80, 0, 0), () => isHoldSpecialEvent = false);
        while (isHoldSpecialEvent)
            yield return WaitSecond.EndOfFrame;

        UISceneController.Instance.chatRefer.ShowPreviousWindow(ChatRefer.WINDOW_TYPE.MAIN_SMALL);
        yield return WaitSecond.EndOfFrame;
        defaultPage.IsChanging = false;
    }

    /// <summary>
    /// Holds the lock while a package-type store is spawned. The first frame wait comes before the
    /// first check, so a store spawned just before this starts is checked only after that frame.
    /// </summary>
    IEnumerator CheckPackageStore()
    {
        yield return WaitSecond.EndOfFrame;

        while (UISceneController.Instance.IsSpawnPackage())
            yield return WaitSecond.EndOfFrame;

        defaultPage.IsChanging = false;
    }

    /// <summary>
    /// Same polling as CheckPackageStore, but keyed on the IAP store.
    /// </summary>
    IEnumerator CheckIAPStore()
    {
        yield return WaitSecond.EndOfFrame;

        while (UISceneController.Instance.IsSpawnIAP())
            yield return WaitSecond.EndOfFrame;

        defaultPage.IsChanging = false;
    }

    private void ShowSurpriseStore()
    {
        // A loading indicator covers the request and is hidden as soon as any response arrives.
        UISceneController.Instance.TCPLoader(true);
        NetManager.ReqInquerySurpriseProduct((NetManager.ErrorCode pErrCode, NetData.SurpriseProduct pResult) =>
        {
            UISceneController.Instance.TCPLoader(false);
            // The lock is released before the popup opens, so it does not stay held while the
            // surprise store popup is shown. A null result with no error shows nothing.
            this.defaultPage.IsChanging = false;

            if (pErrCode == NetManager.ErrorCode.NONE)
            {
                if (pResult == null) return;

                PopSurpriseStore pop = PopupManager.Instance.OpenPopup<PopSurpriseStore>();
                pop.InitData(pResult);
            }
            else
                UISceneController.Instance.AlertBox(new AlertParam(AlertType.CONFIRM, new Vector2(700, 400), NetTable.GetSystemTxt(pErrCode.ToString()), 32, "message_btn_confirm", "message_btn_cancel"));
        });
    }

    /// <summary>
    /// Unlike the other network flows, a successful response keeps the lock until the bonus quest
    /// popup's close listener runs.
    /// </summary>
    private void ShowBonusStore()
    {
        UISceneController.Instance.TCPLoader(true);
        NetManager.ReqInqueryNewbieQuestStaus((NetManager.ErrorCode pErrorCode, List<NewbieQuestInfo> pQuestList, List<RecommendObj> pRecommender) =>
        {
            UISceneController.Instance.TCPLoader(false);
            if (pErrorCode == NetManager.ErrorCode.NONE)
            {
                PopBonusQuest pop = PopupManager.Instance.OpenPopup<PopBonusQuest>();
                pop.InitData(pQuestList, pRecommender);
                pop.SetCloseListener((pIsMove) => this.defaultPage.IsChanging = false);
            }
            else
            {
                // Errors show a confirm alert whose text is looked up by the error code's name.
                UISceneController.Instance.AlertBox(new AlertParam(AlertType.CONFIRM, new Vector2(700, 400), NetTable.GetSystemTxt(pErrorCode.ToString()), 32, "message_btn_confirm", "message_btn_cancel"));
                this.defaultPage.IsChanging = false;
            }
        });
    }

    private void ShowMissionEvent()
    {
        // The id and end time are read at click time and passed through the callback into the
        // mission page.
        string missionId = NetManager.hotTimeStatus.mission_event.mission_id;
        DateTime to_dt = NetManager.hotTimeStatus.mission_event.to_dt;

        UISceneController.Instance.TCPLoader(true);
        NetManager.MissionEventAllStatus(missionId, (errCode,  pMissionList, pMissionClearList) =>
        {
            UISceneController.Instance.TCPLoader(false);
            this.defaultPage.IsChanging = false;

            if (errCode == NetManager.ErrorCode.NONE)
            {
                // An empty mission list or a missing clear list ends the flow quietly. The lock
                // was already released above.
                if (pMissionList == null || pMissionList.Count == 0 || pMissionClearList == null)
                    return;

                // Switches the main page first, then initializes the MainUIMissionEvent component
                // on the page that became current.
                UISceneController.Instance.ChangePage(UISceneController.Page.MAIN_PAGE_MISSION_EVENT);
                UISceneController.Instance.current.GetComponent<MainUIMissionEvent>().InitData(missionId, to_dt, pMissionList, pMissionClearList);
            }
            else
                UISceneController.Instance.AlertBox(new AlertParam(AlertType.CONFIRM, new Vector2(700, 400), NetTable.GetSystemTxt(errCode.ToString()), 32, "message_btn_confirm", "message_btn_cancel"));
        });
    }

    private void ShowPayEvent()
    {
        UISceneController.Instance.TCPLoader(true);
        NetManager.ReqInqueryPayEvent(BuildConfiguration.BUILD_TARGET_STORE, (pErrCode, pResult) =>
        {
            UISceneController.Instance.TCPLoader(false);

            this.defaultPage.IsChanging = false;
            if (pErrCode == NetManager.ErrorCode.NONE)
            {
                // The resource name pads event_id to four digits, for example 7 becomes
                // "PayEvent_0007"; a null result skips the load.
                GameObject payImgObj = pResult == null ? null : ResourceManager.LoadPayEvent(string.Format("PayEvent_{0:D4}", pResult.event_id));
                // The popup opens only when both the data and its image prefab exist; otherwise
                // nothing is shown.
                if (pResult != null && payImgObj != null)
                {
                    PopPayEvent pop = PopupManager.Instance.OpenPopup<PopPayEvent>();
                    pop.InitData(payImgObj, pResult, true);
                }
            }
            else
                UISceneController.Instance.AlertBox(new AlertParam(AlertType.CONFIRM, new Vector2(700, 400), NetTable.GetSystemTxt(pErrCode.ToString()), 32, "message_btn_confirm", "message_btn_cancel"));
        });
    }

    private void ShowPlusStore()
    {
        UISceneController.Instance.TCPLoader(true);
        NetManager.ReqInqueryPlusProduct(true, 1, (NetManager.ErrorCode pErrCode, NetData.PlusStoreInfo pPlusStoreInfo, NetData.ObtainObj pBasicProduct, List<NetData.PlusProduct> pPlusList) =>
        {
            UISceneController.Instance.TCPLoader(false);

            if (pErrCode == NetManager.ErrorCode.NONE)
            {
                if (pPlusStoreInfo != null && pPlusList != null)
                {
                    // After the plus store spawns, the lock is held while IsSpawnPackage reports
                    // true.
                    UISceneController.Instance.SpwanPlusStore(pPlusStoreInfo, pBasicProduct, pPlusList);
                    base.StartCoroutine(CheckPackageStore());
                }
                else
                {
                    this.defaultPage.IsChanging = false;
                }
            }
            else
            {
                // Same error alert as the other flows, built from a preset 700x400 confirm
                // parameter.
                UISceneController.Instance.AlertBox(AlertParam.alertParam_confirm_700_400.SetContentsBySystemKey(pErrCode.ToString()));
                this.defaultPage.IsChanging = false;
            }
        });
    }

    /// <summary>
    /// 시간 체크 코루틴
    /// </summary>
    IEnumerator CheckOpen(GameObject pTargetBtn, DateTime pFrDt, DateTime pExpireDt)
    {
        // Re-checks a timed button's window and hides it once the window has closed.
        var waitSec = 1f;

        while (this.gameObject.activeInHierarchy)
        {
            // The loop ends by hiding the button once server time reaches the expiry or is at or
            // before the start time.
            if (NetManager.ServerTime >= pExpireDt || NetManager.ServerTime <= pFrDt)
            {
                pTargetBtn.SetActive(false);
                break;
            }

            // 만료시간 계산
            TimeSpan restTime = pExpireDt - NetManager.ServerTime;
            // More than an hour left means re-checking hourly, otherwise every second. For
            // example, 90 minutes left waits 3600 s, then 30 minutes remain and checks run each
            // second until expiry.
            if (restTime.TotalHours > 1)
                waitSec = 3600;
            else
                waitSec = 1;

            // 만료시간 재확인
            yield return WaitSecond.Get(waitSec);
        }
    }
}
