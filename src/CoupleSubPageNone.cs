/*
 * Runs a two-tab couple page: one tab lists incoming couple requests page by page, the other shows
 * past couple, wedding and break dates and counts with a reset button. OnEnter wires the buttons
 * and forces the request tab open. UpdateTab sends each switch to its opener, and both openers end
 * in UpdateTabStatus, which highlights the tab, shows its panel and sets the tip. The request list
 * loads through UpdateGrid and CoupleRequestList, which share nowPage, bLastPage and
 * coupleRequestList. Break info is fetched once and cached in breakInfo until a request is
 * accepted.
 */
using System.Collections;
using System.Collections.Generic;
using GameLib;
using static GameLib.NetData;
using UnityEngine;
using UnityEngine.UI;

public class CoupleSubPageNone : UIBaseState
{
    public enum Tab
    {
        REQ_LIST,
        BREAK_INFO,
    }

    /// <summary>
    /// A page holding fewer than this many entries is taken as the last one; for example, 3
    /// returned entries set bLastPage.
    /// </summary>
    readonly int PAGE_MAX_SIZE = 4;
    readonly string DATE_FORM = "yyyy년 MM월 dd일";
    readonly string DATE_EMPTY = "-";

    /// <summary>
    /// Cast to int, this value is the index into imgTabs, txtTabs, objPanels and btnTabs, so the
    /// enum order must match the order of those arrays.
    /// </summary>
    Tab nowTab = Tab.REQ_LIST;

    #region 공용
    public Image[] imgTabs = new Image[2];
    public Text[] txtTabs = new Text[2];
    #endregion

    #region 파혼정보
    public Text txtCoupleDate;
    public Text txtMarriedDate;
    public Text txtBreakDate;

    public Text txtCoupleCnt;
    public Text txtMarriedCnt;

    public Text txtTip;
    
    public Button[] btnTabs = new Button[2];

    public Button btnCoupleDance;
    public Button btnClubMode;

    public Button btnCoupleBreakReset;
    #endregion

    #region 신청 명단
    public GameObject[] objPanels = new GameObject[2];
    
    public ExtendScrollCoupleRequest grid;
    List<Friend> coupleRequestList = new List<Friend>();

    /// <summary>
    /// Starts at 0 because UpdateGrid increments it before the first request, so the pages
    /// requested from the server count from 1.
    /// </summary>
    int nowPage = 0;
    bool bLastPage = false;
    #endregion

    /// <summary>
    /// The forced call reloads the list even though nowTab already starts as REQ_LIST.
    /// </summary>
    public override void OnEnter()
    {
        gameObject.SetActive(true);

        SetInteration();

        // 신청 명단
        UpdateTab(Tab.REQ_LIST, true);
    }

    public override void OnLeave()
    {
        gameObject.SetActive(false);
    }

    void SetInteration()
    {
        // Each listener is cleared before it is added, so entering the page again does not stack
        // duplicate handlers.
        btnCoupleDance.onClick.RemoveAllListeners();

        for (int i = 0; i < btnTabs.Length; i++)
        {
            btnTabs[i].onClick.RemoveAllListeners();

            // Copies the loop variable so each lambda keeps its own tab index instead of the final
            // value of i.
            int indexNum = i;
            btnTabs[i].onClick.AddListener(() => {
                UpdateTab((Tab)indexNum);
            });
        }
        btnCoupleDance.onClick.AddListener(() =>
        {
            // Players below level 5 get an alert and stay on this page.
            if (NetManager.user.lvl < 5)
            {
                UISceneController.Instance.AlertBox(new AlertBox.AlertParam(AlertBox.AlertType.CONFIRM, new Vector2(700, 400), NetTable.GetSystemTxt("ERROR_FAM_LEVEL_LACK")));

                return;
            }

            DynamicEnvironment.ToPvpMode = UIHelper.PvpMode.COUPLE;

            UISceneController.Instance.ChangePage(UISceneController.Page.MAIN_PAGE_LOBBY, true, true, false);
        });

        btnClubMode.onClick.RemoveAllListeners();
        btnClubMode.onClick.AddListener(() =>
        {
            if (NetManager.user.lvl < 5)
            {
                UISceneController.Instance.AlertBox(new AlertBox.AlertParam(AlertBox.AlertType.CONFIRM, new Vector2(700, 400), NetTable.GetSystemTxt("ERROR_FAM_LEVEL_LACK")));

                return;
            }

            DynamicEnvironment.ToPvpMode = UIHelper.PvpMode.CLUB;

            UISceneController.Instance.ChangePage(UISceneController.Page.MAIN_PAGE_LOBBY, true, true, false);
        });

        btnCoupleBreakReset.onClick.RemoveAllListeners();
        btnCoupleBreakReset.onClick.AddListener(() => {
            PopCoupleBreakReset pop = SingletonWithMono<PopupManager>.Instance.OpenPopup<PopCoupleBreakReset>();
            pop.SetResetCompleteListener(()=>
            {
                // After a reset, the page redraws from a freshly constructed result without
                // querying the server again.
                breakInfo = new DivorceResult();

                UpdateBreakInfo();
            });
        });
    }

    /// <summary>
    /// Clicking the tab that is already open does nothing unless pIsForce is set.
    /// </summary>
    void UpdateTab(Tab pTab, bool pIsForce = false)
    {
        if (nowTab == pTab)
        {
            if (!pIsForce)
                return;
        }

        switch (pTab)
        {
            case Tab.REQ_LIST:
                OnOpenReqList();
                break;
            case Tab.BREAK_INFO:
                OnOpenBreakInfo();
                break;
        }
    }

    void OnOpenReqList()
    {
        nowTab = Tab.REQ_LIST;

        UpdateTabStatus();

        // Resets paging so that UpdateGrid(true) below moves from page 0 to page 1.
        nowPage = 0;
        bLastPage = false;

        grid.gameObject.GetComponent<ScrollGrid>().isAlwaysDrag = true;
        grid.SetCallback(OnCoupleReqAccept, OnDetail);

        StartCoroutine(UpdateGrid(true));
    }

    bool bInitBreakInfo = false;
    DivorceResult breakInfo;
    void OnOpenBreakInfo()
    {
        // The server is queried only the first time. nowTab changes only on success, so after an
        // error the previous tab stays displayed.
        if (!bInitBreakInfo)
        {
            UISceneController.Instance.TCPLoader(true);

            NetManager.InQueryDivorce(NetManager.user.user_seq, (errCode, pResult) => {
                UISceneController.Instance.TCPLoader(false);

                if (NetManager.ErrorCode.OK == errCode)
                {
                    bInitBreakInfo = true;

                    nowTab = Tab.BREAK_INFO;

                    breakInfo = pResult;

                    UpdateTabStatus();

                    UpdateBreakInfo();
                }
                else
                {
                    ShowErrorCode(errCode);
                }
            });
        }
        else
        {
            nowTab = Tab.BREAK_INFO;

            UpdateTabStatus();

            UpdateBreakInfo();
        }
    }

    /// <summary>
    /// Moves one page back (false) or forward (true) and reloads the grid. Going back stops at page
    /// 1, and going forward stops once bLastPage is set. For example, from page 2 with bLastPage
    /// set, a forward request ends at once.
    /// </summary>
    IEnumerator UpdateGrid(bool pIsNextPageLoad)
    {
        if(!pIsNextPageLoad)
        {
            if (nowPage > 1)
                --nowPage;
            else
                yield break;
        }
        else
        {
            if (!bLastPage)
                ++nowPage;
            else
                yield break;
        }

        yield return StartCoroutine(CoupleRequestList(nowPage));

        // If the last page is page 1, dragging is turned off because there is nothing more to
        // load. If a later page comes back empty, nowPage steps back and the grid is not
        // reinitialised.
        if(bLastPage)
        {
            if (nowPage == 1)
                grid.gameObject.GetComponent<ScrollGrid>().isAlwaysDrag = false;
            else if (coupleRequestList.Count == 0)
            {
                --nowPage;
                yield break;
            }
        }

        grid.SetCondition(coupleRequestList);

        grid.gridMaxAmount = coupleRequestList.Count;
        // Passes 0 when moving forward and the list count when moving back. The grid's callback
        // reports the next direction and starts this coroutine again.
        grid.Init(pIsNextPageLoad ? 0 : coupleRequestList.Count, false, (isNextPageLoad) =>
        {
            StartCoroutine(UpdateGrid(isNextPageLoad));
        });
    }

    /// <summary>
    /// Turns the callback-based query into a coroutine by polling a flag at each end of frame. The
    /// flag is set on errors too, so the wait always ends once a reply arrives.
    /// </summary>
    IEnumerator CoupleRequestList(int pPage)
    {
        UISceneController.Instance.TCPLoader(true);

        bool isCompleteLoad = false;

        NetManager.InQueryRecCoupleMe(pPage, (errorCode, recList) => {
            UISceneController.Instance.TCPLoader(false);
            isCompleteLoad = true;

            if (NetManager.ErrorCode.OK == errorCode)
            {
                // On an error, neither bLastPage nor coupleRequestList is changed.
                bLastPage = (recList.Count < PAGE_MAX_SIZE);

                coupleRequestList = recList;
            }
            else
            {
                ShowErrorCode(errorCode);
            }
        });

        while (!isCompleteLoad)
            yield return WaitSecond.EndOfFrame;
    }

    void UpdateBreakInfo()
    {
        // DateTime.MinValue means there is no date, and it is shown as DATE_EMPTY.
        txtCoupleDate.text = breakInfo.couple_dt != System.DateTime.MinValue ? breakInfo.couple_dt.ToString(DATE_FORM) : DATE_EMPTY;
        txtMarriedDate.text = breakInfo.wedding_dt != System.DateTime.MinValue ? breakInfo.wedding_dt.ToString(DATE_FORM) : DATE_EMPTY;
        txtBreakDate.text = breakInfo.break_dt != System.DateTime.MinValue ? breakInfo.break_dt.ToString(DATE_FORM) : DATE_EMPTY;

        // Both counts are formatted with the same text key.
        txtCoupleCnt.text = string.Format(NetTable.GetUITxt("breakingcouple_info_information_02_01"), breakInfo.couple_cnt);
        txtMarriedCnt.text = string.Format(NetTable.GetUITxt("breakingcouple_info_information_02_01"), breakInfo.wedding_cnt);

        // The reset button is enabled and shown blue only when ex_seq is positive; otherwise it is
        // disabled and grey.
        bool onReset = breakInfo.ex_seq > 0L;

        btnCoupleBreakReset.interactable = onReset;
        btnCoupleBreakReset.image.sprite = SprRefer.Instance.GetButtonBg(onReset ? SprRefer.BUTTON_BG.BLUE : SprRefer.BUTTON_BG.GRAY);
    }

    void UpdateTabStatus()
    {
        int indexTab = (int)nowTab;

        for (int i = 0; i < imgTabs.Length; i++)
        {
            bool isSelectTab = indexTab == i;

            imgTabs[i].color = isSelectTab ? Color.white : Color.gray;
            txtTabs[i].color = isSelectTab ? Color.white : Color.gray;
            objPanels[i].SetActive(isSelectTab);

            // Unselected tabs move to the first sibling, so the selected tab is drawn on top of
            // them.
            if (!isSelectTab)
                imgTabs[i].transform.SetAsFirstSibling();
        }

        UpdateTip();
    }

    void UpdateTip()
    {
        txtTip.text = (nowTab == Tab.REQ_LIST) ? NetTable.GetUITxt("couple_receive_notice") : NetTable.GetUITxt("farewell_notice");
    }

    void OnCoupleReqAccept(Friend pFriend)
    {
        // Asks for confirmation with the requester's nickname, and sends the accept request only
        // on YES.
        UISceneController.Instance.AlertBox(new AlertBox.AlertParam(AlertBox.AlertType.SELECTABLE, new Vector2(700, 400),
            string.Format(NetTable.GetUITxt("couple_receive"), pFriend.nickname))
            , (pSelect) => {
                if(AlertBox.UserSelect.YES == pSelect)
                {
                    UISceneController.Instance.TCPLoader(true);
                    NetManager.RequestAcceptCouple(pFriend.user_seq, (errorCode) => {
                        UISceneController.Instance.TCPLoader(false);

                        if (NetManager.ErrorCode.OK == errorCode)
                        {
                            // On success, the local couple link is stored, other couple views are
                            // told to refresh, and the break info cache is cleared so the next
                            // visit queries it again.
                            NetManager.user.couple_seq = pFriend.user_seq;
                            CustomEventManager.DispatchEvent(CustomEvt.REFRESH_COUPLE_INFO, MainUICouple.Category.INFO);

                            bInitBreakInfo = false;
                            return;
                        }

                        ShowErrorCode(errorCode);

                        // After showing the error, APPLICATION_01 refreshes the couple views,
                        // while 02 to 04 force the request list to reload from page 1.
                        switch(errorCode)
                        {
                            case NetManager.ErrorCode.ERROR_COUPLE_APPLICATION_01:
                                CustomEventManager.DispatchEvent(CustomEvt.REFRESH_COUPLE_INFO, MainUICouple.Category.INFO);
                                break;

                            case NetManager.ErrorCode.ERROR_COUPLE_APPLICATION_02:
                            case NetManager.ErrorCode.ERROR_COUPLE_APPLICATION_03:
                            case NetManager.ErrorCode.ERROR_COUPLE_APPLICATION_04:
                                UpdateTab(Tab.REQ_LIST, true);
                                break;
                        }
                    });
                }
            }
        );
    }

    void OnDetail(User pUser)
    {
        PopPeerDetail pop = SingletonWithMono<PopupManager>.Instance.OpenPopup<PopPeerDetail>();
        pop.Ready(pUser, PopPeerDetail.From.NORMAL_PAGE);
    }

    void ShowErrorCode(NetManager.ErrorCode pErrorCode, AlertBox.AlertType pAlertType = AlertBox.AlertType.CONFIRM)
    {
        // The enum member's name is used as the system text key for the message.
        string contents = NetTable.GetSystemTxt(pErrorCode.ToString());

        UISceneController.Instance.AlertBox(new AlertBox.AlertParam(pAlertType, new Vector2(700, 400), contents), null);
    }
}
