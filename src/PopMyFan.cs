/*
 * Shows the player's own rank, counts and avatar above a paged list of fans, and lets the player
 * send gifts to one fan or to all of them. InitData is the entry call: it stores the count of
 * sendable gifts, wires the buttons and grid listeners, fills the header from NetManager.user and
 * requests page 1. Paging runs from the grid's OnGridNext through WaitForLoad, which shows a
 * loader for half a second before ReqFanInfos fetches the next or previous page. enableFsCnt is
 * shared by both send paths and drives the send-all button's look. Every server failure goes
 * through ShowErrorCode.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using GameLib;
using static GameLib.NetData;
using static GameLib.NetManager;
using static PopupManager;

public class PopMyFan : UIBasePopup
{
    /// <summary>
    /// Set by SetDetailListener and called through OnDetailCallback when the grid asks for a user's
    /// details; if it is null, those requests are ignored.
    /// </summary>
    MainUINiceRank.OnReqDetailCallback onDetailCallback;

    public AvatarThumb   myThumb;
    public Image         imgRank;
    public Image         imgGrade;
    public Gradation     gradationNickName;
    public Text          txtLv;
    public Text          txtNick;
    public Text          txtNiceCnt;
    public Text          txtRank;
    public Button        btnSendAll;
    public Button        btnClose;
    public ExtendScrollNiceUser    grid;
    public GameObject    objNoVote;
    public GameObject    objScroll;

    /// <summary>
    /// The per-gift cost and the cap are used only to work out the total shown in the send-all
    /// confirmation.
    /// </summary>
    readonly int GIFT_PRICE = UIDefine.FANSERVICE_GOODS_COST;
    readonly int MAX_SENDABLE = 50;

    /// <summary>
    /// Remaining gifts the player can send; lowered after each successful send and read by
    /// UpdateSendAllBtn.
    /// </summary>
    int enableFsCnt;
    /// <summary>
    /// Stays 0 until a non-empty page loads, which blocks OnGridNext; after that it holds the page
    /// number the server returned.
    /// </summary>
    int curPage;
    /// <summary>
    /// Picks where the grid starts after a page change: the first item when moving forward, the end
    /// of the list when moving back.
    /// </summary>
    bool bShowFirstItem;
    /// <summary>
    /// Set when the server returns an empty page, which stops any further forward paging.
    /// </summary>
    bool bLastPage = false;
    /// <summary>
    /// Tracks whether WaitForLoad has the compute loader up, so OnDisable can hide it.
    /// </summary>
    bool bComputeLoaderShown;

    public void SetDetailListener(MainUINiceRank.OnReqDetailCallback pCallback)
    {
        onDetailCallback = pCallback;
    }

    protected override void OnDisable()
    {
        StopCoroutine("WaitForLoad");
        // If the popup closes during the half-second wait, the loader is hidden here so it is not
        // left on screen.
        if (bComputeLoaderShown)
        {
            bComputeLoaderShown = false;
            UISceneController.Instance.CompueteLoader(false, false);
        }
    }

    void SetInteraction()
    {
        // Listeners are cleared before adding, so calling InitData again does not stack duplicate
        // handlers.
        btnClose.onClick.RemoveAllListeners();
        btnClose.onClick.AddListener(SingletonWithMono<PopupManager>.Instance.ClosePopup);

        UpdateSendAllBtn();

        btnSendAll.onClick.RemoveAllListeners();
        btnSendAll.onClick.AddListener(OnSendAll);
        grid.SetGiftListener(OnSendGift);
        grid.SetDetailListener(OnDetailCallback);
    }

    void UpdateSendAllBtn()
    {
        // A count of zero or less disables the button and shows it with a gray background and gray
        // text.
        bool bEnable = (enableFsCnt > 0);
        btnSendAll.enabled = bEnable;
        btnSendAll.GetComponent<Image>().sprite = SprRefer.Instance.GetButtonBg(bEnable?SprRefer.BUTTON_BG.YELLOW:SprRefer.BUTTON_BG.GRAY);
        btnSendAll.GetComponentInChildren<Text>().color = bEnable ? Color.white : Color.gray;
    }

    public void InitData(int pMyRank, long pTotal, int pToday, int pEnableFsCnt)
    {
        // The count must be stored before SetInteraction, because that call sets the send-all
        // button's state from it.
        enableFsCnt = pEnableFsCnt;

        SetInteraction();
        UpdateMyInfo(pMyRank, pTotal, pToday);

        ReqFanInfos(1);
    }

    void UpdateMyInfo(int pMyRank, long pTotal, int pToday)
    {
        // 등급 그레이드
        string grade = UIHelper.GetIconPath(UIHelper.ICO.dancergrade, NetManager.user.grade.ToString());
        imgGrade.sprite = ResourceManager.LoadSpriteICO(grade);
        // 레벨
        txtLv.text = string.Format(NetTable.GetUITxt("common_level"), NetManager.user.lvl);
        // 닉네임
        txtNick.text = NetManager.user.nickname;
        gradationNickName.Init(NetManager.user.deco);
        // 추천수
        long userTotal = pTotal;
        // The total is capped and then shortened with integer division, for example 2,345,678
        // gives 2 with the "m" text and 45,600 gives 45 with the "k" text.
        if (userTotal >= 999999999)
            userTotal = 999999999;
        string strTotal = string.Empty;
        if (userTotal >= 1000000)
            strTotal = string.Format(NetTable.GetUITxt("wonderful_number_m"), Mathf.FloorToInt(userTotal / 1000000));
        else if (userTotal >= 1000 && userTotal < 1000000)
            strTotal = string.Format(NetTable.GetUITxt("wonderful_number_k"), Mathf.FloorToInt(userTotal / 1000));
        else
            strTotal = string.Format(NetTable.GetUITxt("wonderful_number"), userTotal);
        string strToday = string.Format(NetTable.GetUITxt("wonderful_plus"), pToday);
        txtNiceCnt.text = string.Format("{0}{1}", strTotal, strToday);
        // 랭크
        bool bRank = pMyRank > 0;
        bool bRankImg = bRank && pMyRank <= 3;
        imgRank.gameObject.SetActive(bRank && bRankImg);
        txtRank.gameObject.SetActive(!bRankImg);
        if (!bRank)
            txtRank.text = NetTable.GetUITxt("ranking_hyphen1");
        else if (bRankImg)
            imgRank.sprite = SprRefer.Instance.GetRankSprite(pMyRank - 1);
        else 
            txtRank.text = string.Format(NetTable.GetUITxt("wonderful_rank"), pMyRank);
        // 아바타
        myThumb.SetData(NetManager.user.sex, NetManager.user.costume.w, NetManager.user.costume.f, NetManager.user.photo);
    }

    void ReqFanInfos(int pPage)
    {
        // The TCP loader stays up until the reply arrives, on success and on failure alike.
        UISceneController.Instance.TCPLoader(true);
        InQueryTodayMyFan(pPage, delegate(ErrorCode pErrCode, InQueryNiceFans pResult)
        {
            UISceneController.Instance.TCPLoader(false);
            if(pErrCode == ErrorCode.ERROR_SUCCESS)
            {
                // An empty result marks the last page. If it is not page 1, the grid keeps the
                // page it already shows because UpdateGrid is skipped.
                bLastPage = pResult.my_fans.Count == 0;

                // An empty first page swaps the grid and scroll view for the no-vote placeholder.
                bool bNoItem = (pPage <= 1 && pResult.my_fans.Count == 0);
                grid.gameObject.SetActive(bNoItem == false);
                objScroll.SetActive(bNoItem == false);
                objNoVote.SetActive(bNoItem);

                if(bLastPage == false && bNoItem == false)
                {
                    curPage = pResult.page;
                    UpdateGrid(pResult.my_fans);
                }
            }
            else
            {
                ShowErrorCode(pErrCode);
            }
        });
    }

    void OnGridNext(bool pNext)
    {
        // Nothing has loaded yet, so there is no page to move from.
        if (curPage == 0)
            return;

        if(pNext == false && curPage > 1)
        {
            bShowFirstItem = false;
            StartCoroutine(WaitForLoad(curPage-1));
        }
        else if(pNext == true && bLastPage == false)
        {
            bShowFirstItem = true;
            StartCoroutine(WaitForLoad(curPage+1));
        }
    }

    void UpdateGrid(List<InQueryNiceFans.NiceFan> pFanList)
    {
        grid.SetFanCondition(pFanList, 1.5f, -1.60f);
        // The start index is 0 for a forward move, or the list count so that a backward move opens
        // at the bottom of the earlier page.
        grid.Init(bShowFirstItem ? 0 : pFanList.Count, bLastPage, OnGridNext);
    }

    IEnumerator WaitForLoad(int pReqPage)
    {
        // The loader is shown for 0.5 seconds before the request, and the flag lets OnDisable
        // clean it up if the popup closes first.
        UISceneController.Instance.CompueteLoader(true, false);
        bComputeLoaderShown = true;
        yield return WaitSecond.Get(0.5f);
        bComputeLoaderShown = false;
        UISceneController.Instance.CompueteLoader(false, false);

        ReqFanInfos(pReqPage);
    }

    /// <summary>
    /// After the player confirms and the send succeeds, the count drops by one, the button and
    /// profile are refreshed, and the gift option is turned off for that one user in the grid.
    /// </summary>
    void OnSendGift(long pUserSeq, string pUserNick)
    {
        string msg = string.Format(NetTable.GetUITxt("wonderful_gift"), pUserNick);
        UISceneController.Instance.AlertBox(
            new AlertBox.AlertParam(
                AlertBox.AlertType.SELECTABLE,
                new Vector2(700, 400),
                msg,
                32,
                "message_btn_confirm",
                "message_btn_cancel",
                string.Empty,
                string.Empty),
            delegate(AlertBox.UserSelect pUserSelect)
            {
                if (pUserSelect == AlertBox.UserSelect.CONFIRM)
                {
                    UISceneController.Instance.TCPLoader(true);

                    ReqSendFanService(pUserSeq, delegate(ErrorCode pErrCode) 
                    {
                        UISceneController.Instance.TCPLoader(false);
                        if (pErrCode == ErrorCode.ERROR_SUCCESS)
                        {
                            enableFsCnt--;
                            UpdateSendAllBtn();
                            CustomEventManager.DispatchEvent(CustomEvt.REFRESH_PROFILE);

                            List<long> lstUseq = new List<long>();
                            lstUseq.Add(pUserSeq);
                            grid.DisableGiftCondition(lstUseq);
                        }
                        else
                        {
                            ShowErrorCode(pErrCode);
                        }
                    });
                }
            });
    }

    void OnSendAll()
    {
        // Equal to the smaller of enableFsCnt and 50, so 80 sendable gifts show a total of 50
        // times GIFT_PRICE.
        int sendCnt = enableFsCnt > MAX_SENDABLE ? MAX_SENDABLE : enableFsCnt;
        int totalPrice = sendCnt * GIFT_PRICE;

        string msg = string.Format(NetTable.GetUITxt("wonderful_giftall"), totalPrice);
        UISceneController.Instance.AlertBox(
            new AlertBox.AlertParam(
                AlertBox.AlertType.SELECTABLE,
                new Vector2(700, 400),
                msg,
                32,
                "message_btn_confirm",
                "message_btn_cancel",
                string.Empty,
                string.Empty),
            delegate(AlertBox.UserSelect pUserSelect)
            {
                if (pUserSelect == AlertBox.UserSelect.CONFIRM)
                {
                    UISceneController.Instance.TCPLoader(true);

                    ReqSendFanServiceALL(delegate (ErrorCode pErrCode, int pConsumeDn, List<long> pList) 
                    {
                        UISceneController.Instance.TCPLoader(false);
                        if (pErrCode == ErrorCode.ERROR_SUCCESS)
                        {
                            // The count is lowered by the number of users the server returns, not
                            // by sendCnt.
                            enableFsCnt -= pList.Count;
                            UpdateSendAllBtn();
                            CustomEventManager.DispatchEvent(CustomEvt.REFRESH_PROFILE);
                            grid.DisableGiftCondition(pList);
                        }
                        else
                        {
                            ShowErrorCode(pErrCode);
                        }
                    });
                }
            });
    }

    /// <summary>
    /// Confirming this prompt opens the store on the DEN purchase page.
    /// </summary>
    void ShowChargePopup()
    {
        UISceneController.Instance.AlertBox(
            new AlertBox.AlertParam(
                AlertBox.AlertType.SELECTABLE,
                new Vector2(700, 400),
                NetTable.GetUITxt("den_lack"),
                32,
                "message_btn_confirm",
                "message_btn_cancel",
                string.Empty,
                string.Empty),
            delegate(AlertBox.UserSelect userSelect)
            {
                if (userSelect == AlertBox.UserSelect.CONFIRM)
                {
                    UISceneController.Instance.SpwanStoreIAP(UIStore.IAP.DEN);
                }
            });
    }

    void ShowErrorCode(ErrorCode errCode)
    {
        // Both goods-shortage codes lead to the charge prompt. Any other code shows system text
        // looked up by the error code's name.
        if (errCode == ErrorCode.ERROR_VOTE_ALLSERVICE_GOODSSHORTAGE || errCode == ErrorCode.ERROR_VOTE_SERVICE_GOODSSHORTAGE)
            ShowChargePopup();
        else
            UISceneController.Instance.AlertBox(new AlertBox.AlertParam(AlertBox.AlertType.CONFIRM, new Vector2(700, 400), NetTable.GetSystemTxt(errCode.ToString())));
    }

    void ShowCommingSoon()
    {
        UISceneController.Instance.AlertBox(
            new AlertBox.AlertParam(
                AlertBox.AlertType.CONFIRM,
                new Vector2(700, 400),
                NetTable.GetUITxt("common_comingsoon")));
    }

    #region Listener
    /// <summary>
    /// Forwards the grid's detail request to the listener only if one is set.
    /// </summary>
    void OnDetailCallback(long pSeq)
    {
        if (onDetailCallback != null)
            onDetailCallback(pSeq);
    }
    #endregion
}
