/*
 * Drives a mail box screen with four tabs: gifts, family mail, received mail and sent mail. Each
 * tab change clears the matching local list and asks the server for the first page. The tab
 * becomes current only inside that request's success callback, through CompleteRequest, which
 * rebuilds the scroll grid. Further pages arrive through RequestItem, which the grid calls; they
 * are appended using the shared lastSeq cursor until a server page comes back empty. Claiming
 * gifts, deleting mail, marking mail read, sorting and sent-mail results all end by reloading the
 * tab, refreshing the new-item badges or patching the list in place.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using UnityEngine.UI;
using GameLib;
using static GameLib.NetData;
using static GameLib.UIHelper;

public class MainUIMailBox : GameLib.UIBaseState
{
    /// <summary>
    /// The declaration order must match btnTabs, because SetBtns casts each button index straight
    /// to a MailTab. Index 1 (FamMail) is also the button hidden for users without a family.
    /// </summary>
    public enum MailTab
    {
        Gift,
        FamMail,
        ReceiveMail,
        SendMail,
    }

    /// <summary>
    /// This is set only by CompleteRequest, so while a first-page request is pending it still holds
    /// the previous tab.
    /// </summary>
    private MailTab nowTab;
    public Sprite sprSelect;
    public Sprite sprDeselect;
    public Sprite sprCheck;
    public Sprite sprUncheck;

    public Button[] btnTabs;
    public Button btnSendMail;
    public Button btnGetAll;
    public Button btnSort;
    public Button btnRemove;
    public Button btnRemoveConfirm;
    public Button btnRemoveCancel;
    public Toggle toggleEnergy;
    public Image imgCheck;
    public Text txtGiftDesc;
    public Text txtMailDesc;
    public Text txtViewCount;
    public Text txtSort;
    public GameObject[] objNews;

    public ExtendScrollMailBox gridMailBox;

    /// <summary>
    /// Only the Gift tab uses this list. The other three tabs share mailList, so their request
    /// methods must clear it before loading a first page.
    /// </summary>
    private List<MailObtainObj> giftList = new List<MailObtainObj>();
    private List<MailMsg> mailList = new List<MailMsg>();

    /// <summary>
    /// Becomes true when a page request returns zero entries. RequestItem then stops paging, and
    /// SetGrid passes it to the grid.
    /// </summary>
    private bool isCompleteLoad;
    /// <summary>
    /// Chooses the "a" or "d" order string sent with gift list and gift claim requests. It is
    /// flipped only by OnSort.
    /// </summary>
    private bool bAscending;
    /// <summary>
    /// While true, gift lists are requested in "a" order whatever bAscending says. It is decided
    /// once per OnEnter.
    /// </summary>
    private bool bTutorial;
    /// <summary>
    /// Paging cursor shared by all tabs. It is the sequence of the last element in the current
    /// list, or 0 when the list is empty, and is sent as the start point for the next page. A
    /// first-page request sends 0 instead, so a stale value from another tab does no harm.
    /// </summary>
    private int lastSeq;
    /// <summary>
    /// The server total from the latest page response. completeSendMailFunc adds one to it for each
    /// locally inserted sent mail.
    /// </summary>
    private int itemTotalCount;

    public override void OnEnter()
    {
        gameObject.SetActive(true);

        // On the first entry before tutorial phase A9 is complete, the phase is marked as in
        // progress and bTutorial forces ascending gift order for this visit. Later entries clear
        // the flag.
        if (GameConfiguration.Instance.IsTutoComplete(
                (int)TutorialMgr.Phase.A9) == false)
        {
            bTutorial = true;
            GameConfiguration.Instance.SetTutoProgress(
                (int)TutorialMgr.Phase.A9, true);
        }
        else
        {
            bTutorial = false;
        }

        // Buttons are wired before the first load, so the Gift request below already sees the
        // restored energy toggle value.
        SetBtns();

        UpdateNewFlag();

        // Forced, because nowTab may already equal Gift from an earlier visit, and an unforced
        // call would return without loading.
        OnChangeTab(MailTab.Gift, true);

        // These subscriptions are made on every OnEnter and are keyed by event, so OnLeave removes
        // them by the same keys.
        CustomEventManager.AddEventListener(CustomEvt.REMOVE_MAIL_BOX_ITEM, RemoveItem);
        CustomEventManager.AddEventListener(CustomEvt.REQUEST_GET_MAIL_GIFT, requestGetGiftFunc);

        CustomEventManager.AddEventListener(CustomEvt.COMPLETE_SEND_MAIL, completeSendMailFunc);
    }

    public override void OnLeave()
    {
        CustomEventManager.RemoveKey(CustomEvt.COMPLETE_SEND_MAIL);

        CustomEventManager.RemoveKey(CustomEvt.REMOVE_MAIL_BOX_ITEM);
        CustomEventManager.RemoveKey(CustomEvt.REQUEST_GET_MAIL_GIFT);

        gameObject.SetActive(false);
    }

    /// <summary>
    /// Every binding first removes existing listeners, so calling this on each OnEnter does not
    /// stack duplicate handlers.
    /// </summary>
    private void SetBtns()
    {
        for (int i = 0; i < btnTabs.Length; i++)
        {
            // The closure needs a per-iteration copy; capturing i directly would leave every
            // button with the final loop value.
            int captured = i;
            btnTabs[captured].onClick.RemoveAllListeners();
            btnTabs[captured].onClick.AddListener(() =>
            {
                OnChangeTab((MailTab)captured);
            });
        }

        // The family mail tab is shown only when the user's fam_seq is positive.
        btnTabs[1].gameObject.SetActive(NetManager.user.fam_seq > 0);

        btnSort.onClick.RemoveAllListeners();
        btnSort.onClick.AddListener(OnSort);

        btnSendMail.onClick.RemoveAllListeners();
        btnSendMail.onClick.AddListener(() =>
        {
            var ppSendMail = SingletonWithMono<PopupManager>.Instance.OpenPopup<PopMail>();
            ppSendMail.SetMode(PopMail.MailMode.SEND);
        });

        btnGetAll.onClick.RemoveAllListeners();
        btnGetAll.onClick.AddListener(() =>
        {
            OnGetAll();
        });

        btnRemove.onClick.RemoveAllListeners();
        btnRemove.onClick.AddListener(() =>
        {
            OnRemove(true);
        });

        btnRemoveCancel.onClick.RemoveAllListeners();
        btnRemoveCancel.onClick.AddListener(() =>
        {
            OnRemove(false);
        });

        btnRemoveConfirm.onClick.RemoveAllListeners();
        btnRemoveConfirm.onClick.AddListener(() =>
        {
            OnRemoveConfirm();
        });

        toggleEnergy.onValueChanged.RemoveAllListeners();
        // Swaps the checkbox sprite and stores the choice in GameConfiguration, so it persists
        // beyond this screen.
        toggleEnergy.onValueChanged.AddListener((ison) =>
        {
            imgCheck.sprite = !ison
                ? sprUncheck
                : sprCheck;

            GameConfiguration.Instance.GetEnergyGift = ison;
        });

        // The listener is attached before this assignment, so when the stored value differs from
        // the toggle's current state, the sprite and setting go through the handler above.
        toggleEnergy.isOn = GameConfiguration.Instance.GetEnergyGift;
    }

    /// <summary>
    /// Asks the server for fresh new-item counts with the loader shown. On success it redraws the
    /// badge markers; on failure it shows the error text for the error code.
    /// </summary>
    private void RefreshBadgeInfo()
    {
        UISceneController.Instance.TCPLoader(true);
        NetManager.NewBadgeRefresh(errCode =>
        {
            UISceneController.Instance.TCPLoader(false);

            if (errCode == NetManager.ErrorCode.ERROR_NONE)
            {
                UpdateNewFlag();
            }
            else
            {
                UISceneController.Instance.AlertBox(new AlertBox.AlertParam(AlertBox.AlertType.CONFIRM,
                    new Vector2(700, 400),
                    NetTable.GetSystemTxt(errCode.ToString()),
                    (int)UIConst.AlertFontSize.X32,
                    "message_btn_confirm",
                    "message_btn_cancel"), null);
            }
        });
    }

    /// <summary>
    /// objNews indices 0, 1 and 2 map to the gift, family mail and received mail counters. If
    /// checkNew is null, all three markers are hidden. The sent mail tab has no marker.
    /// </summary>
    private void UpdateNewFlag()
    {
        objNews[0].SetActive(
            NetManager.checkNew != null && NetManager.checkNew.gift > 0
            );

        objNews[1].SetActive(
            NetManager.checkNew != null && NetManager.checkNew.fam_note > 0
            );

        objNews[2].SetActive(
            NetManager.checkNew != null && NetManager.checkNew.note > 0
            );
    }

    /// <summary>
    /// 탭 변경
    /// </summary>
    /// <param name="tab"></param>
    private void OnChangeTab(MailTab tab, bool bForce = false)
    {
        // A click on the tab that is already current does nothing. Forced calls always reload,
        // which is how the refresh paths below rebuild the current tab.
        if (bForce == false && nowTab == tab)
            return;

        // Each branch clears the list it will fill and requests from cursor 0, so the new data
        // replaces the old list rather than being appended to it.
        switch (tab)
        {
            case MailTab.Gift:
                giftList.Clear();
                RequestGiftList(true);
                break;
            case MailTab.FamMail:
                mailList.Clear();
                RequestFamMailList(true);
                break;
            case MailTab.ReceiveMail:
                mailList.Clear();
                RequestRcvMailList(true);
                break;
            case MailTab.SendMail:
                mailList.Clear();
                RequestSendMailList(true);
                break;
        }
    }

    /// <summary>
    /// The gift description shows only on the Gift tab, and the mail description on the other
    /// three. Both fields are optional.
    /// </summary>
    private void UpdateDesc()
    {
        if (txtGiftDesc != null)
        {
            txtGiftDesc.gameObject.SetActive(nowTab == MailTab.Gift);
        }

        if (txtMailDesc != null)
        {
            txtMailDesc.gameObject.SetActive(nowTab != MailTab.Gift);
        }
    }

    /// <summary>
    /// 아이템 or 스타 획득
    /// </summary>
    private void RequestGetGift(int gift_seq, int giftAmount, bool pIsCoupleRewardTip, List<SelectSbox> pSboxList)
    {
        // The third ObtainGiftMail argument is true whenever exactly one unit is claimed, whatever
        // the energy toggle says. For example, a single claim passes amount 1 and true. OnGetAll
        // passes amount 10, so there the toggle decides: 10 with the toggle off passes false.
        UISceneController.Instance.TCPLoader(true);

        //진화재료/과일/티켓은 1개만 얻어지도록
        bool isOne = giftAmount == 1;
        //에너지는 모두 수령 옵션 적용여부 (진화재료/과일/티켓 1개만 얻어지는 것이 우선)
        NetManager.ObtainGiftMail(gift_seq, giftAmount, isOne || toggleEnergy.isOn, bAscending == true ? "a" : "d", pSboxList, -1,
            (errCode, list) =>
            {
                UISceneController.Instance.TCPLoader(false);

                if (errCode == NetManager.ErrorCode.ERROR_NONE)
                {
                    PopGetItem itemPop = SingletonWithMono<PopupManager>.Instance.OpenPopup<PopGetItem>();
                    itemPop.SetItem(list, false, false, pIsCoupleRewardTip);
                    // The reload, badge refresh and profile refresh run only once the reward popup
                    // completes, not when the server call returns.
                    itemPop.SetCompleteListener(() =>
                    {
                        OnChangeTab(nowTab, true);
                        RefreshBadgeInfo();
                        CustomEventManager.DispatchEvent(CustomEvt.REFRESH_PROFILE);
                    });                    
                }
                else
                {
                    UISceneController.Instance.AlertBox(new AlertBox.AlertParam(AlertBox.AlertType.CONFIRM,
                    new Vector2(700, 400),
                    NetTable.GetSystemTxt(errCode.ToString()),
                    (int)UIConst.AlertFontSize.X32,
                    "message_btn_confirm",
                    "message_btn_cancel"), null);
                }
            });
    }

    /// <summary>
    /// Claims a grade-jump gift as a single unit with no selections. The grade is read before the
    /// request, so the popup can show the old grade next to pChangeGrade.
    /// </summary>
    private void RequestGetGiftGradeJump(int pGiftSeq, int pChangeGrade)
    {
        int tPreGrade = NetManager.user.GetGrade();
        UISceneController.Instance.TCPLoader(true);
        NetManager.ObtainGiftMail(pGiftSeq, 1, true, bAscending == true ? "a" : "d", new List<SelectSbox>(), pChangeGrade,
            (errCode, list) =>
            {
                UISceneController.Instance.TCPLoader(false);

                if (errCode == NetManager.ErrorCode.ERROR_NONE)
                {
                    var popAdvanceGrade = SingletonWithMono<PopupManager>.Instance.OpenPopup<PopAdvanceGrade>();
                    popAdvanceGrade.InitData(NetTable.GetAvatarGradeParam(tPreGrade), NetTable.GetAvatarGradeParam(pChangeGrade),
                        () =>
                        {
                            // The tab reloads and badges refresh only after the grade popup
                            // finishes. Unlike RequestGetGift, no profile refresh event is sent
                            // here.
                            OnChangeTab(nowTab, true);
                            RefreshBadgeInfo();
                        });
                }
                else
                {
                    UISceneController.Instance.AlertBox(new AlertBox.AlertParam(AlertBox.AlertType.CONFIRM,
                    new Vector2(700, 400),
                    NetTable.GetSystemTxt(errCode.ToString()),
                    (int)UIConst.AlertFontSize.X32,
                    "message_btn_confirm",
                    "message_btn_cancel"), null);
                }
            });
    }

    /// <summary>
    /// Create Object : List
    /// </summary>
    /// <param name="tab"></param>
    private void SetGrid(MailTab tab)
    {
        // Also resets remove mode to off, so every grid rebuild starts outside delete selection.
        UpdateBtnActivate();

        // The loader is turned on here but not turned off in this method. Each caller's request
        // callback turns it off as its last step.
        UISceneController.Instance.TCPLoader(true);

        // The switch uses nowTab while SetCondition uses tab. They agree because CompleteRequest,
        // the only caller, assigns nowTab = tab first.
        switch (nowTab)
        {
            case MailTab.Gift:
                gridMailBox.AddItemList(true, giftList);
                break;
            default:
                gridMailBox.AddItemList(true, mailList);
                break;
        }

        // Only received mail and family mail get a read callback, each using its own server call.
        // Gifts and sent mail get null, so opening those entries sends no read request.
        if (nowTab == MailTab.ReceiveMail)
        {
            gridMailBox.SetReadCallBack(SetOnRead);
        }
        else if (nowTab == MailTab.FamMail)
        {
            gridMailBox.SetReadCallBack(SetOnFamRead);
        }
        else
        {
            gridMailBox.SetReadCallBack(null);
        }

        UpdateTabColor();

        gridMailBox.SetCondition(tab);

        // Passes RequestItem to the grid as its page-request hook, along with the current
        // end-of-data flag.
        gridMailBox.Init(isCompleteLoad, RequestItem);
    }

    /// <summary>
    /// 삭제 모드 변경
    /// </summary>
    /// <param name="pIsRemoveMode"></param>
    private void UpdateRemoveMode(bool pIsRemoveMode)
    {
        // On the Gift tab all three delete buttons are hidden. On other tabs the delete button
        // shows outside remove mode, and confirm and cancel show only inside it.
        bool isGiftTab = nowTab == MailTab.Gift;

        if (btnRemove != null)
        {
            btnRemove.gameObject.SetActive(!isGiftTab && !pIsRemoveMode);
        }

        if (btnRemoveConfirm != null)
        {
            btnRemoveConfirm.gameObject.SetActive(!isGiftTab ? pIsRemoveMode : false);
        }

        if (btnRemoveCancel != null)
        {
            btnRemoveCancel.gameObject.SetActive(!isGiftTab ? pIsRemoveMode : false);
        }

        gridMailBox.SetRemoveMode(pIsRemoveMode);
    }

    /// <summary>
    /// 획득 버튼 활성화 여부
    /// </summary>
    private void UpdateBtnActivate()
    {
        // Sort, claim-all and the energy toggle exist only for gifts, so they are hidden on every
        // mail tab.
        bool isGiftTab = nowTab == MailTab.Gift;

        if (btnSort != null)
        {
            btnSort.gameObject.SetActive(isGiftTab);
        }

        if (btnGetAll != null)
        {
            btnGetAll.gameObject.SetActive(isGiftTab);
        }

        if (toggleEnergy != null)
        {
            toggleEnergy.gameObject.SetActive(isGiftTab);
        }

        UpdateRemoveMode(false);
    }

    /// <summary>
    /// 버튼 색상 업데이트
    /// </summary>
    private void UpdateTabColor()
    {
        int iTab = (int)nowTab;
        for (int i = 0; i < btnTabs.Length; i++)
        {
            btnTabs[i].GetComponent<Image>().sprite = i == iTab
                ? sprSelect
                : sprDeselect;
        }
    }

    /// <summary>
    /// 아이템 요청
    /// </summary>
    private void RequestItem(bool bMoveNext)
    {
        // Stops paging once a page has come back empty, and ignores grid calls whose bMoveNext is
        // false.
        if (isCompleteLoad == true)
        {
            return;
        }

        if (bMoveNext == false)
        {
            return;
        }

        // Each branch passes false, so the request starts from lastSeq and appends the page
        // instead of rebuilding the grid.
        switch (nowTab)
        {
            case MailTab.Gift:
                RequestGiftList(false);
                break;
            case MailTab.FamMail:
                RequestFamMailList(false);
                break;
            case MailTab.ReceiveMail:
                RequestRcvMailList(false);
                break;
            case MailTab.SendMail:
                RequestSendMailList(false);
                break;
        }
    }

    /// <summary>
    /// 모두 획득 (선물함)
    /// </summary>
    private void OnGetAll()
    {
        if (nowTab == MailTab.Gift)
        {
            // Claim-all uses the first loaded gift's sequence with amount 10. With nothing loaded,
            // it shows the no-more-gifts alert instead of calling the server.
            if (giftList.Count != 0)
            {
                RequestGetGift(giftList[0].gift_seq, 10, false, new List<SelectSbox>());
            }
            else
            {
                UISceneController.Instance.AlertBox(new AlertBox.AlertParam(AlertBox.AlertType.CONFIRM,
                    new Vector2(700, 400),
                    NetTable.GetUITxt("mailbox_nomore_gift"),
                    (int)UIConst.AlertFontSize.X32,
                    "message_btn_confirm",
                    "message_btn_cancel"), null);
            }
        }
    }

    /// <summary>
    /// 삭제 모드
    /// </summary>
    /// <param name="pIsRemove"></param>
    private void OnRemove(bool pIsRemove)
    {
        // Remove mode is never entered on the Gift tab. Gifts leave the list by being claimed.
        if (nowTab == MailTab.Gift)
        {
            return;
        }

        UpdateRemoveMode(pIsRemove);
    }

    /// <summary>
    /// 이벤트 전용 아이템 삭제
    /// </summary>
    /// <param name="arg"></param>
    private void RemoveItem(object[] arg)
    {
        RemoveItem((int)arg[0]);
    }

    /// <summary>
    /// 아이템 삭제
    /// </summary>
    /// <param name="seq"></param>
    private void RemoveItem(int seq)
    {
        // Family mail goes to the family delete call. Every other tab, including Gift, goes to the
        // regular mail delete call.
        if (nowTab != MailTab.FamMail)
        {
            List<int> removeList = new List<int>();
            removeList.Add(seq);
            SendRemove(removeList);
        }
        else
        {
            List<int> removeList = new List<int>();
            removeList.Add(seq);
            SendFamRemove(removeList);
        }
    }

    /// <summary>
    /// 삭제(서버 전송)
    /// </summary>
    private void OnRemoveConfirm()
    {
        if (nowTab == MailTab.Gift)
        {
            return;
        }

        // The grid holds the sequences checked in remove mode. A null or empty result shows an
        // alert and sends nothing.
        var removeList = gridMailBox.GetRemovedList();
        if (removeList == null || removeList.Count == 0)
        {
            UISceneController.Instance.AlertBox(new AlertBox.AlertParam(AlertBox.AlertType.CONFIRM,
                new Vector2(700, 400),
                NetTable.GetUITxt("mailbox_nomore_notice"),
                (int)UIConst.AlertFontSize.X32,
                "message_btn_confirm",
                "message_btn_cancel"), null);
            return;
        }

        if (nowTab == MailTab.FamMail)
        {
            SendFamRemove(removeList);
        }
        else
        {
            SendRemove(removeList);
        }
    }

    /// <summary>
    /// After a successful delete it reloads the current tab, which also leaves remove mode through
    /// SetGrid. Badges refresh only on the received tab, since sent mail has no badge. The loader
    /// is hidden after either outcome.
    /// </summary>
    private void SendRemove(List<int> pRemoveList)
    {
        UISceneController.Instance.TCPLoader(true);
        NetManager.DelMail(pRemoveList,
            pResult =>
            {
                if (pResult == NetManager.ErrorCode.ERROR_NONE)
                {
                    OnChangeTab(nowTab, true);
                    if (nowTab == MailTab.ReceiveMail)
                    {
                        RefreshBadgeInfo();
                    }
                }
                else
                {
                    UISceneController.Instance.AlertBox(new AlertBox.AlertParam(AlertBox.AlertType.CONFIRM,
                    new Vector2(700, 400),
                    NetTable.GetSystemTxt(pResult.ToString()),
                    (int)UIConst.AlertFontSize.X32,
                    "message_btn_confirm",
                    "message_btn_cancel"), null);
                }
                UISceneController.Instance.TCPLoader(false);
            }
        );
    }

    /// <summary>
    /// Like SendRemove, but it always refreshes badges, because the family tab has its own marker.
    /// </summary>
    private void SendFamRemove(List<int> pRemoveList)
    {
        UISceneController.Instance.TCPLoader(true);
        NetManager.DelFamMail(pRemoveList,
            pResult =>
            {
                if (pResult == NetManager.ErrorCode.ERROR_NONE)
                {
                    OnChangeTab(nowTab, true);
                    RefreshBadgeInfo();
                }
                else
                {
                    UISceneController.Instance.AlertBox(new AlertBox.AlertParam(AlertBox.AlertType.CONFIRM,
                    new Vector2(700, 400),
                    NetTable.GetSystemTxt(pResult.ToString()),
                    (int)UIConst.AlertFontSize.X32,
                    "message_btn_confirm",
                    "message_btn_cancel"), null);
                }
                UISceneController.Instance.TCPLoader(false);
            }
        );   
    }

    /// <summary>
    /// 메일 읽음 처리
    /// </summary>
    /// <param name="noteSeq"></param>
    private void SetOnRead(int noteSeq)
    {
        UISceneController.Instance.TCPLoader(true);
        NetManager.ReadMail(noteSeq,
            pResult =>
            {
                if (pResult == NetManager.ErrorCode.ERROR_NONE)
                {
                    for (int i = 0; i < mailList.Count; i++)
                    {
                        if (mailList[i].note_seq == noteSeq)
                        {
                            mailList[i].read_yn = "y";
                            gridMailBox.UpdateMailReadStatus(noteSeq);
                        }
                    }

                    RefreshBadgeInfo();
                }
                else
                {
                    string msg = NetTable.GetSystemTxt(pResult.ToString());
                    UISceneController.Instance.AlertBox(new AlertBox.AlertParam(AlertBox.AlertType.CONFIRM,
                        new Vector2(700, 400),
                        msg,
                        (int)UIConst.AlertFontSize.X32,
                        "message_btn_confirm",
                        "message_btn_cancel"), null);
                }

                UISceneController.Instance.TCPLoader(false);
            });
    }

    /// <summary>
    /// 패밀리 메일 읽음 처리
    /// </summary>
    /// <param name="noteSeq"></param>
    private void SetOnFamRead(int noteSeq)
    {
        UISceneController.Instance.TCPLoader(true);
        NetManager.ReadFamMail(noteSeq,
            pResult =>
            {
                if (pResult == NetManager.ErrorCode.ERROR_NONE)
                {
                    for (int i = 0; i < mailList.Count; i++)
                    {
                        if (mailList[i].note_seq == noteSeq)
                        {
                            mailList[i].read_yn = "y";
                            gridMailBox.UpdateMailReadStatus(noteSeq);
                        }
                    }

                    RefreshBadgeInfo();
                }
                else
                {
                    string msg = NetTable.GetSystemTxt(pResult.ToString());
                    UISceneController.Instance.AlertBox(new AlertBox.AlertParam(AlertBox.AlertType.CONFIRM,
                        new Vector2(700, 400),
                        msg,
                        (int)UIConst.AlertFontSize.X32,
                        "message_btn_confirm",
                        "message_btn_cancel"), null);
                }

                UISceneController.Instance.TCPLoader(false);
            });
    }

    /// <summary>
    /// 아이템 갯수 표시
    /// </summary>
    /// <param name="totalCount"></param>
    private void UpdateViewCount(int totalCount)
    {
        // On the Gift tab the format receives the loaded count and the server total; for example,
        // 20 loaded of 57 fills "mailbox_number" with 20 and 57. Mail tabs pass only the total to
        // "mailbox_msg_number".
        this.itemTotalCount = totalCount;

        int current = nowTab == MailTab.Gift
            ? giftList.Count
            : mailList.Count;
        txtViewCount.text = nowTab == MailTab.Gift
            ? string.Format(NetTable.GetUITxt("mailbox_number"),
                current,
                itemTotalCount)
            : string.Format(NetTable.GetUITxt("mailbox_msg_number"),
                itemTotalCount);
    }

    /// <summary>
    /// 요청 완료
    /// </summary>
    /// <param name="tab"></param>
    private void CompleteRequest(MailTab tab)
    {
        // nowTab must be assigned first, because UpdateDesc, SetGrid and UpdateTabColor all read
        // it to pick the visible controls and list.
        nowTab = tab;

        UpdateDesc();

        SetGrid(tab);

        UpdateTabColor();
    }

    /// <summary>
    /// 선물 리스트 요청
    /// </summary>
    private void RequestGiftList(bool bInit)
    {
        // Paging request for gifts. An empty page marks the end of data. lastSeq then becomes the
        // last accumulated gift_seq, or 0 if nothing is loaded. A first page switches the tab and
        // rebuilds the grid, while a later page is appended to it.
        UISceneController.Instance.TCPLoader(true);

        NetManager.RecvGiftBoxRefresh(bInit == true ? 0 : lastSeq, bAscending == true || bTutorial == true ? "a" : "d",
            (errCode, list, totalCount) =>
            {
                if (errCode == NetManager.ErrorCode.ERROR_NONE)
                {
                    // Set before the grid is built, so Init in SetGrid already knows whether more
                    // pages exist.
                    isCompleteLoad = list.Count == 0;

                    for (int i = 0; i < list.Count; i++)
                    {
                        giftList.Add(list[i]);
                    }

                    lastSeq = giftList.Count != 0 ? giftList[giftList.Count - 1].gift_seq : 0;

                    if (bInit == true)
                    {
                        CompleteRequest(MailTab.Gift);
                    }
                    else
                    {
                        gridMailBox.AddItemList(false, list);
                        gridMailBox.UpdateItems();
                    }

                    // Runs after the grid update, so the displayed loaded count includes the page
                    // just added.
                    UpdateViewCount(totalCount);
                }
                else
                {
                    string msg = NetTable.GetSystemTxt(errCode.ToString());
                    UISceneController.Instance.AlertBox(new AlertBox.AlertParam(AlertBox.AlertType.CONFIRM,
                        new Vector2(700, 400),
                        msg,
                        (int)UIConst.AlertFontSize.X32,
                        "message_btn_confirm",
                        "message_btn_cancel"), null);

                }

                UISceneController.Instance.TCPLoader(false);
            });
    }

    /// <summary>
    /// 쪽지함 조회
    /// </summary>
    private void RequestFamMailList(bool bInit)
    {
        // Family mail paging, with the same cursor, end-of-data and first-page rules as
        // RequestGiftList. No sort order is sent.
        UISceneController.Instance.TCPLoader(true);

        NetManager.RecvFamBoxRefresh(bInit == true ? 0 : lastSeq,
            (errCode, list, totalCount) =>
            {
                if (errCode == NetManager.ErrorCode.ERROR_NONE)
                {
                    isCompleteLoad = list.Count == 0;

                    for (int i = 0; i < list.Count; i++)
                    {
                        mailList.Add(list[i]);
                    }

                    lastSeq = mailList.Count != 0 ? mailList[mailList.Count - 1].note_seq : 0;

                    if (bInit == true)
                    {
                        CompleteRequest(MailTab.FamMail);
                    }
                    else
                    {
                        gridMailBox.AddItemList(false, list);
                        gridMailBox.UpdateItems();
                    }

                    UpdateViewCount(totalCount);
                }
                else
                {
                    string msg = NetTable.GetSystemTxt(errCode.ToString());
                    UISceneController.Instance.AlertBox(new AlertBox.AlertParam(AlertBox.AlertType.CONFIRM,
                        new Vector2(700, 400),
                        msg,
                        (int)UIConst.AlertFontSize.X32,
                        "message_btn_confirm",
                        "message_btn_cancel"), null);
                }

                UISceneController.Instance.TCPLoader(false);
            }
        );
    }

    /// <summary>
    /// 받은 쪽지 리스트 요청
    /// </summary>
    private void RequestRcvMailList(bool bInit)
    {
        // Received mail paging, with the same cursor, end-of-data and first-page rules as
        // RequestFamMailList.
        UISceneController.Instance.TCPLoader(true);

        NetManager.RecvMailBoxRefresh(bInit == true ? 0 : lastSeq,
            (errCode, list, totalCount) =>
            {
                if (errCode == NetManager.ErrorCode.ERROR_NONE)
                {
                    isCompleteLoad = list.Count == 0;

                    for (int i = 0; i < list.Count; i++)
                    {
                        mailList.Add(list[i]);
                    }

                    lastSeq = mailList.Count != 0 ? mailList[mailList.Count - 1].note_seq : 0;

                    if (bInit == true)
                    {
                        CompleteRequest(MailTab.ReceiveMail);
                    }
                    else
                    {
                        gridMailBox.AddItemList(false, list);
                        gridMailBox.UpdateItems();
                    }

                    UpdateViewCount(totalCount);
                }
                else
                {
                    string msg = NetTable.GetSystemTxt(errCode.ToString());
                    UISceneController.Instance.AlertBox(new AlertBox.AlertParam(AlertBox.AlertType.CONFIRM,
                        new Vector2(700, 400),
                        msg,
                        (int)UIConst.AlertFontSize.X32,
                        "message_btn_confirm",
                        "message_btn_cancel"), null);

                }

                UISceneController.Instance.TCPLoader(false);
            });
    }

    /// <summary>
    /// 보낸 쪽지 리스트 요청
    /// </summary>
    private void RequestSendMailList(bool bInit)
    {
        // Sent mail paging, with the same cursor, end-of-data and first-page rules as
        // RequestFamMailList.
        UISceneController.Instance.TCPLoader(true);

        NetManager.SendMailBoxRefresh(bInit == true ? 0 : lastSeq,
            (errCode, list, totalCount) =>
            {
                if (errCode == NetManager.ErrorCode.ERROR_NONE)
                {
                    isCompleteLoad = list.Count == 0;

                    for (int i = 0; i < list.Count; i++)
                    {
                        mailList.Add(list[i]);
                    }

                    lastSeq = mailList.Count != 0 ? mailList[mailList.Count - 1].note_seq : 0;

                    if (bInit == true)
                    {
                        CompleteRequest(MailTab.SendMail);
                    }
                    else
                    {
                        gridMailBox.AddItemList(false, list);
                        gridMailBox.UpdateItems();
                    }

                    UpdateViewCount(totalCount);
                }
                else
                {
                    string msg = NetTable.GetSystemTxt(errCode.ToString());
                    UISceneController.Instance.AlertBox(new AlertBox.AlertParam(AlertBox.AlertType.CONFIRM,
                        new Vector2(700, 400),
                        msg,
                        (int)UIConst.AlertFontSize.X32,
                        "message_btn_confirm",
                        "message_btn_cancel"), null);

                }

                UISceneController.Instance.TCPLoader(false);
            });
    }

    /// <summary>
    /// Handler for the REQUEST_GET_MAIL_GIFT event. Only the gift is required. The couple tip flag,
    /// selection list and the int passed to the grade jump default to false, an empty list and -1
    /// when the args array is shorter.
    /// </summary>
    private void requestGetGiftFunc(object[] args)
    {
        MailObtainObj tGift = (MailObtainObj)args[0];
        bool tPIsCoupleRewardTip = args.Length <= 1 ? false : (bool)args[1];
        List<SelectSbox> tPSboxList = args.Length <= 2 ? new List<SelectSbox>() : (List<SelectSbox>)args[2];
        int tPGradeUpUserSeq = args.Length <= 3 ? -1 : (int)args[3];

        // A gift whose id matches Ticket.ni makes no claim request here; the tab is reloaded and
        // badges refreshed.
        if (tGift.gift_id.Equals(Ticket.ni.ToString()) == true)
        {
            OnChangeTab(nowTab, true);

            RefreshBadgeInfo();
            return;
        }
        else if (tGift.gift_type.Equals(ObtainType.dgjump.ToString()) == true && tPGradeUpUserSeq > 0)
        {
            RequestGetGiftGradeJump(tGift.gift_seq, tPGradeUpUserSeq);
            return;
        }

        RequestGetGift(tGift.gift_seq, 1, tPIsCoupleRewardTip, tPSboxList);
    }

    /// <summary>
    /// Runs when a send completes, but only if the sent tab is open. The new entry is built locally
    /// from args[0] (the send result), args[1] (nickname) and args[2] (contents), so no reload is
    /// needed.
    /// </summary>
    private void completeSendMailFunc(params object[] args)
    {
        if (nowTab == MailTab.SendMail)
        {
            MailMsg tNewSendMail = new MailMsg();

            MailSendResult tSendResult = (MailSendResult)args[0];
            tNewSendMail.sex = tSendResult.sex;

            // A missing or empty sex value falls back to "m".
            if (string.IsNullOrEmpty(tNewSendMail.sex) == true)
            {
                tNewSendMail.sex = "m";
            }

            tNewSendMail.note_seq = tSendResult.note_seq;
            tNewSendMail.f = tSendResult.f;
            tNewSendMail.w = tSendResult.w;
            tNewSendMail.nickname = (string)args[1];
            tNewSendMail.contents = (string)args[2];
            tNewSendMail.send_dt = NetManager.ServerTime;
            tNewSendMail.photo = tSendResult.photo;

            // Inserted at the front and the whole list handed back to the grid. Since the tail is
            // unchanged, lastSeq and further paging are unaffected. The displayed total rises by
            // one locally.
            mailList.Insert(0, tNewSendMail);
            gridMailBox.AddItemList(true, mailList);
            gridMailBox.UpdateItems();

            UpdateViewCount(itemTotalCount + 1);
        }
    }

    private void OnSort()
    {
        if (nowTab != MailTab.Gift)
        {
            return;
        }

        // Flips the order and relabels the button before reloading. The reload is forced and
        // starts from cursor 0, so the list restarts in the new order. An empty gift list is not
        // reloaded.
        bAscending = !bAscending;

        txtSort.text = NetTable.GetUITxt(bAscending == false ? "mailbox_new" : "mailbox_past");

        if (giftList.Count > 0)
        {
            OnChangeTab(MailTab.Gift, true);
        }
    }
}
