/*
 * Runs the shop page in one of two modes: the item shop, driven by makeItemShop, or the VIP ticket
 * shop, driven by makeVIPTicketShop. Each InitData overload sets checkPage and iItemShop, readies
 * the matching maker, rebuilds tabs through InitAllData, then opens a starting tab with UpdateTab
 * as the refresh callback. Buy clicks from the two grids land in the two OnBuyItem overloads.
 * These chain confirmation alerts into popups or server requests (gacha, VIP purchase), turning
 * the TCP loader on before each request and off in its callback. InitData must run before any tab,
 * tip or buy handling, because checkPage and iItemShop are only set there.
 */
using GameLib;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 상점
/// </summary>
public class MainUIItemShop : UIBaseState
{
    /// <summary>
    /// Matched by page against checkPage in InitAllData to pick the content ID passed on to
    /// contentsMarks.
    /// </summary>
    [SerializeField] CustomEventMarkData[] tabBtns;
    /// <summary>
    /// Hidden in OnEnter, then re-enabled with the matched content ID in InitAllData.
    /// </summary>
    [SerializeField] ElementContentsMark[] contentsMarks;

    /// <summary>
    /// Indexed in parallel with objHighLight by UpdateBtnSprite, so objHighLight needs at least as
    /// many entries as btnTabs.
    /// </summary>
    public Button[] btnTabs;
    public GameObject[] objHighLight;
    public Text txtTip;
    public ExtendScrollItemShop gridItemShop;
    public ExtendScrollItemShop gridVipShop;
    public MakeItemShop makeItemShop;
    public MakeVIPTicketShop makeVIPTicketShop;
    /// <summary>
    /// Set by InitData to whichever maker drives the current mode. SetInteraction, UpdateTip and
    /// UpdateBtnSprite all read it, so it is null until InitData runs.
    /// </summary>
    public IItemShop iItemShop;
    public delegate void OnBuyItemCallback(ShopHelper.ItemShopParam pParam, bool bFree);

    public UIBaseState defaultPage;
    private List<ShopHelper.ItemShopParam> itemList = new List<ShopHelper.ItemShopParam>();
    private UIHelper.CheckPage checkPage;

    /// <summary>
    /// Content marks start hidden here; only InitAllData turns them back on for the chosen page.
    /// </summary>
    public override void OnEnter()
    {
        UIHelper.SetActiveChangeContentsID(contentsMarks, false);
        gameObject.SetActive(true);
    }

    public override void OnPrevLeave(System.Action onCallBack = null)
    {
        // When the shop was opened from the couple page, going back re-requests couple data and
        // rebuilds that page instead of using the base behaviour. Back navigation stays blocked
        // until the reply arrives.
        if (preve != null && preve.DEFINE_PAGE == UISceneController.Page.MAIN_PAGE_COUPLE)
        {
            UISceneController.Instance.IsAllowMoveBack = false;
            UISceneController.Instance.TCPLoader(true);

            long usreSeq = NetManager.user.user_seq;
            bool reload = true;
            NetManager.CoupleOnEnterRequest(usreSeq, reload, (errCode, pResult) =>
                {
                    UISceneController.Instance.TCPLoader(false);
                    UISceneController.Instance.IsAllowMoveBack = true;

                    if (errCode == NetManager.ErrorCode.NONE)
                    {
                        ChatUINetController.bWeddingOrCouple = false;
                        MainUIDefault.IsRefreshAvatar = true;
                        UISceneController.Instance.ChangePage(UISceneController.Page.MAIN_PAGE_COUPLE);

                        // An empty or null result means no couple yet: InitData gets null and the
                        // page opens on NOT; otherwise the first entry is used and the page opens
                        // on INFO.
                        bool haveCouple = (pResult != null && pResult.Count > 0);
                        // The page is changed first so that current refers to the couple page when
                        // its component is fetched.
                        UISceneController.Instance.current.GetComponent<MainUICouple>().InitData(haveCouple == false ? null : pResult[0]);
                        UISceneController.Instance.current.GetComponent<MainUICouple>().UpdateCategoryEnforce(haveCouple == false ? MainUICouple.Category.NOT : MainUICouple.Category.INFO);
                    }
                    else
                    {
                        // On failure the loader is already off and the shop page stays open. The
                        // alert text is looked up by the error code's name.
                        UISceneController.Instance.AlertBox(new AlertBox.AlertParam(AlertBox.AlertType.CONFIRM, new Vector2(700f, 400f), NetTable.GetSystemTxt(errCode.ToString())));
                    }
                });
        }
        else
        {
            base.OnPrevLeave(onCallBack);
        }
    }

    public override void OnLeave()
    {
        gameObject.SetActive(false);
    }

    public void InitAllData()
    {
        // Array.Find yields null when no tab entry matches checkPage, and a null content ID is
        // then passed on.
        CustomEventMarkData findTabData = System.Array.Find(tabBtns, (pParam) => pParam.page == checkPage);
        UIHelper.SetActiveChangeContentsID(contentsMarks, true, findTabData != null ? findTabData.strElementContents : null);
        SetInteraction();
    }

    private void SetInteraction()
    {
        for (int i = 0; i < btnTabs.Length; i++)
        {
            int index = i;
            // Clears handlers from an earlier InitAllData call so repeated initialisation does not
            // stack them. CheckTab, given UpdateTab, decides whether each tab is shown.
            btnTabs[index].onClick.RemoveAllListeners();

            if (iItemShop.CheckTab(btnTabs[index], index, UpdateTab))
            {
                btnTabs[index].gameObject.SetActive(true);
            }
            else
            {
                btnTabs[index].gameObject.SetActive(false);
            }
        }

        // Only the grid whose page matches checkPage is visible, but both grids get a buy
        // listener. Overload resolution picks the OnBuyItem overload that fits each listener's
        // delegate type.
        gridItemShop.transform.parent.gameObject.SetActive(checkPage == UIHelper.CheckPage.ITEMSHOP);
        gridVipShop.transform.parent.gameObject.SetActive(checkPage == UIHelper.CheckPage.VIP_TICKETSHOP);
        //아이템상점 구매
        gridItemShop.SetBuyListener(OnBuyItem);

        //VIP상점 구매
        gridVipShop.SetShopBuyListener(OnBuyItem);
    }

    /// <summary>
    /// Used as the callback the makers invoke on a tab change. It refreshes the tab sprites, the
    /// tip, then the active maker's grid; any other checkPage value refreshes no grid.
    /// </summary>
    void UpdateTab()
    {
        UpdateBtnSprite();
        UpdateTip();
        switch (checkPage)
        {
            case UIHelper.CheckPage.ITEMSHOP:
                makeItemShop.UpdateGrid();
                break;
            case UIHelper.CheckPage.VIP_TICKETSHOP:
                makeVIPTicketShop.UpdateGrid();
                break;
        }
    }

    /// <summary>
    /// Item-shop entry. A null pData is replaced with a default CoolTimeGacha so InitItemList still
    /// gets values. iItemShop must be assigned before InitAllData, because SetInteraction calls
    /// iItemShop.CheckTab.
    /// </summary>
    public void InitData(UIHelper.CheckPage pPage, NetData.CoolTimeGacha pData, string pMoveItemId = "")
    {
        checkPage = pPage;

        BaseMain<Main>.Instance.UpdateBackText(NetTable.GetUITxt("MAIN_PAGE_ITEMSHOP"));

        iItemShop = makeItemShop;
        makeItemShop.Ready(this);
        InitAllData();

        if (pData == null)
        {
            pData = new NetData.CoolTimeGacha();
        }

        makeItemShop.InitItemList(pData.cooltime, pData.unit_price);

        // With no item to jump to, the page opens on the Treasure tab. Otherwise the maker is
        // given the item ID and the Item tab opens.
        if (string.IsNullOrEmpty(pMoveItemId))
        {
            makeItemShop.UpdateTab(MakeItemShop.Tab.Treasure, UpdateTab, true);
        }
        else
        {
            // Replacing preve makes OnPrevLeave return to defaultPage rather than to the page that
            // opened the shop.
            preve = defaultPage;
            makeItemShop.SetMoveItemId(pMoveItemId);
            makeItemShop.UpdateTab(MakeItemShop.Tab.Item, UpdateTab, true);
        }
    }

    /// <summary>
    /// VIP-shop entry. It follows the same order as the item-shop overload, and also switches the
    /// top view to show VIP tickets.
    /// </summary>
    public void InitData(UIHelper.CheckPage pPage)
    {
        checkPage = pPage;

        BaseMain<Main>.Instance.UpdateBackText(NetTable.GetUITxt("MAIN_PAGE_VIPSHOP"));
        BaseMain<Main>.Instance.UpdateViewObj(MainUIElemntPropertly.ViewType.VipTicket);

        iItemShop = makeVIPTicketShop;
        makeVIPTicketShop.Ready(this);
        InitAllData();

        makeVIPTicketShop.UpdateTab(MakeVIPTicketShop.Tab.Item, UpdateTab, true);
    }

    void UpdateTip()
    {
        txtTip.text = iItemShop.GetTipKey();
    }

    /// <summary>
    /// GetTabIdx is read on each pass; -1 means no tab is selected and leaves the remaining sprites
    /// unchanged. Example: with three tabs and idx 1, tabs 0 and 2 turn gray with no highlight and
    /// tab 1 turns yellow and highlighted.
    /// </summary>
    void UpdateBtnSprite()
    {
        int i = 0;
        while (i < btnTabs.Length)
        {
            int idx = iItemShop.GetTabIdx();

            if (idx == -1)
                return;

            // The selected tab gets the yellow background and its highlight; every other tab gets
            // gray with no highlight.
            bool check = (idx == i) ? true : false;
            btnTabs[i].GetComponent<Image>().sprite = SprRefer.Instance.GetButtonBg((check) ? SprRefer.BUTTON_BG.YELLOW : SprRefer.BUTTON_BG.GRAY);
            objHighLight[i].SetActive(check);

            i++;
        }
    }

    /// <summary>
    /// Routes an item-shop purchase by the maker's current tab. On the Item tab, crew items first
    /// fetch battle-party lists, and other items pass the notice check then open the period-item
    /// popup. The Ticket tab goes through the notice check to the count popup, and the Treasure tab
    /// goes to the gacha confirmation.
    /// </summary>
    void OnBuyItem(ShopHelper.ItemShopParam pParam, bool pFree)
    {
        MakeItemShop.Tab tab = makeItemShop.GetNowTab();

        switch (tab)
        {
            case MakeItemShop.Tab.Item:
                if (pParam.itemType == ShopHelper.ItemType.Crew)
                {
                    UISceneController.Instance.TCPLoader(true);
                    // The three lists come back together; the item ID decides which one the popup
                    // receives.
                    NetManager.ReqInqueryBattlePartyResetList(
                        (pError, pResetList, pResultList_fbt, pResultList_cbt) =>
                        {
                            UISceneController.Instance.TCPLoader(false);

                            if (pError == NetManager.ErrorCode.NONE)
                            {
                                SingletonWithMono<PopupManager>.Instance.OpenPopup<PopBattlePartyItemBuy>();
                                PopBattlePartyItemBuy popupBattlePartyItemBuy = SingletonWithMono<PopupManager>.Instance.GetCurrentPopup<PopBattlePartyItemBuy>();

                                // If the popup is not the current one, nothing more happens; the
                                // loader was already turned off above.
                                if (popupBattlePartyItemBuy == null)
                                    return;

                                List<string> buyList = null;

                                // "fbt_main" gets the fbt list, "cbt_main" the cbt list, and any
                                // other ID the reset list.
                                switch (pParam.itemID)
                                {
                                    case "fbt_main":
                                        buyList = pResultList_fbt;
                                        break;
                                    case "cbt_main":
                                        buyList = pResultList_cbt;
                                        break;
                                    default:
                                        buyList = pResetList;
                                        break;
                                }

                                popupBattlePartyItemBuy.Init(pParam, buyList);
                                // The grid is rebuilt through this listener after the popup
                                // finishes a purchase.
                                popupBattlePartyItemBuy.SetRefreshItemListListener(this.makeItemShop.UpdateGrid);
                            }
                            else
                            {
                                UISceneController.Instance.AlertBox(new AlertBox.AlertParam(AlertBox.AlertType.CONFIRM, new Vector2(700f, 400f), NetTable.GetSystemTxt(pError.ToString())));
                            }
                        });
                }
                else
                {
                    ShowItemBuyConfirm(pParam.itemID, () =>
                    {
                        OnOpenItemBuyPopup(pParam, true);
                    });
                }
                break;
            case MakeItemShop.Tab.Ticket:
                ShowItemBuyConfirm(pParam.itemID, () =>
                {
                    OnOpenItemBuyPopup(pParam, false);
                });
                break;
            case MakeItemShop.Tab.Treasure:
                ShowGachaConfirm(pParam, pFree);
                break;
        }
    }

    /// <summary>
    /// VIP-shop purchase. If even one select box was found, it is treated as a select-box purchase
    /// and the player picks boxes in a popup. Otherwise the obtain type comes from the item ID.
    /// Items pass the notice check and then the buy confirmation; other types need only the buy
    /// confirmation, and both send an empty select-box list.
    /// </summary>
    void OnBuyItem(VipTicketShopParam pParam, RewardData pRewardData, List<EventBoxParam> pSboxParamList)
    {
        //박스가 발견된게 1개라도 존재하면 보상이 섞여있든 아니든 선택박스.
        if (pSboxParamList.Count > 0)
        {
            // The tv balance is checked before the picker opens. Example: tv 50 against revalue
            // 100 shows ERROR_VIPSHOP_02 and stops.
            if (NetManager.monetary.tv < pParam.revalue)
            {
                UISceneController.Instance.AlertBox(new AlertBox.AlertParam(AlertBox.AlertType.CONFIRM, new Vector2(700, 400), NetTable.GetSystemTxt(NetManager.ErrorCode.ERROR_VIPSHOP_02.ToString())),
                    null);
                return;
            }

            PopObtainSelect popObtainSelect = SingletonWithMono<PopupManager>.Instance.OpenPopup<PopObtainSelect>();
            popObtainSelect.Init(pSboxParamList, (pSboxList) =>
                {
                    OnAllBuy(pParam, UIHelper.ObtainType.sbox, pSboxList);
                });
        }
        else
        {
            UIHelper.ObtainType obtainType = UIHelper.IdToEnumObtain(pParam.item_id);

            if (obtainType == UIHelper.ObtainType.item)
            {
                ShowItemBuyConfirm(pParam.item_id, () =>
                {
                    ShowAllBuyConfirm(pRewardData.strRewardAmount, () =>
                    {
                        OnAllBuy(pParam, obtainType, new List<NetData.SelectSbox>());
                    });
                });
            }
            else
            {
                ShowAllBuyConfirm(pRewardData.strRewardAmount, () =>
                {
                    OnAllBuy(pParam, obtainType, new List<NetData.SelectSbox>());
                });
            }
        }
    }

    /// <summary>
    /// 아이템 긴급공지(인벤토리)
    /// </summary>
    private void ShowItemBuyConfirm(string pParamId, System.Action pCallback)
    {
        Vector2 v2AlertSize;
        // GetItemNoticeKey returns a warning key and fills in the alert size. An empty key runs
        // the callback at once; otherwise the callback runs only when the player answers YES.
        string warningKey = ShopHelper.GetItemNoticeKey(pParamId, out v2AlertSize);

        if (string.IsNullOrEmpty(warningKey))
        {
            pCallback.Invoke();
        }
        else
        {
            UISceneController.Instance.AlertBox(
                    new AlertBox.AlertParam(AlertBox.AlertType.CONFIRM, v2AlertSize, NetTable.GetUITxt(warningKey)),
                    (UserSelect) =>
                    {
                        if (UserSelect == AlertBox.UserSelect.YES)
                        {
                            pCallback.Invoke();
                        }
                    });
        }
    }

    /// <summary>
    /// 박스 긴급공지
    /// </summary>
    private void ShowAllBuyConfirm(string pBuyName, System.Action pCallback)
    {
        // Shows the vipshop_buy text with pBuyName filled in. Any answer other than YES drops the
        // purchase.
        UISceneController.Instance.AlertBox(
            new AlertBox.AlertParam(AlertBox.AlertType.SELECTABLE,
                                    new Vector2(700, 400),
                                    string.Format(NetTable.GetUITxt("vipshop_buy"), pBuyName)), (UserSelect) =>
                                    {
                                        if (UserSelect == AlertBox.UserSelect.YES)
                                        {
                                            pCallback.Invoke();
                                        }
                                    });
    }

    void OnAllBuy(VipTicketShopParam pParam, UIHelper.ObtainType pObtainType, List<NetData.SelectSbox> pSboxList)
    {
        // Items the player already owns without expiry are refused before any request is sent.
        if (NetManager.invenCostume.IsExpireInfinity(pObtainType, pParam.item_id))
        {
            UISceneController.Instance.AlertBox(AlertBox.AlertParam.alertParam_confirm_700_400.SetContents(NetTable.GetUITxt("costume_purchase_alreadyown")));
            return;
        }

        UISceneController.Instance.TCPLoader(true);
        // The request carries the obtain type name, the item and its revalue, the chosen boxes,
        // the ticket type name, and the price type and amount.
        NetManager.ReqPurchaseFromVipShop(pObtainType.ToString(), pParam.item_id, pParam.item_revalue, pSboxList, UIHelper.ObtainType.ticket.ToString(), pParam.revalue_type, pParam.revalue,
                                        (errCode, obtainList) =>
                                        {
                                            UISceneController.Instance.TCPLoader(false);

                                            if (errCode == NetManager.ErrorCode.NONE)
                                            {
                                                // On success the obtained items appear in a child
                                                // popup, and a profile refresh event is sent so
                                                // balances shown elsewhere update.
                                                PopGetItem item = SingletonWithMono<PopupManager>.Instance.OpenChildPopup<PopGetItem>();
                                                item.SetItem(obtainList);
                                                CustomEventManager.DispatchEvent(CustomEvt.REFRESH_PROFILE);
                                            }
                                            else
                                            {
                                                UISceneController.Instance.AlertBox(new AlertBox.AlertParam(AlertBox.AlertType.CONFIRM, new Vector2(700, 400), NetTable.GetSystemTxt(errCode.ToString())));
                                            }
                                        });
    }

    /// <summary>
    /// pIsPeriodItem is true from the Item tab and opens PopItemBuy. False comes from the Ticket
    /// tab and opens the count popup in Get mode. Both refresh the item grid when they finish.
    /// </summary>
    void OnOpenItemBuyPopup(ShopHelper.ItemShopParam pParam, bool pIsPeriodItem)
    {
        if (!pIsPeriodItem)
        {
            PopItemCountManage item = SingletonWithMono<PopupManager>.Instance.OpenPopup<PopItemCountManage>();
            item.InitData(PopItemCountManage.ItemType.Ticket,
                        PopItemCountManage.Mode.Get,
                        pParam.itemID,
                        pParam.thumb,
                        pParam.revalueType,
                        pParam.revalue);
            item.SetRefreshListener(makeItemShop.UpdateGrid);
        }
        else
        {
            PopItemBuy popNotice = SingletonWithMono<PopupManager>.Instance.OpenPopup<PopItemBuy>();
            popNotice.InitData(pParam);
            popNotice.SetRefreshItemListListener(makeItemShop.UpdateGrid);
        }
    }

    void ShowGachaConfirm(ShopHelper.ItemShopParam pParam, bool pFree)
    {
        // Free draws skip the confirmation and go straight to the request.
        if (pFree)
        {
            UISceneController.Instance.TCPLoader(true);
            SendGachaExcute(pParam.revalueType, pParam.gachaType, pParam.count, pParam.revalue, pFree);
            return;
        }

        GameLib.UIHelper.ObtainType ticket;
        // A ticket path applies when the player holds at least count of the matching ticket: rb
        // checks tg, rb2 checks tl, and tj is compared by integer value across the two enums.
        bool checkRuby = pParam.gachaType == ShopHelper.GachaType.rb && NetManager.monetary.tg >= pParam.count;
        bool checkFriendship = (int)pParam.gachaType == (int)UIHelper.Ticket.tj && NetManager.monetary.tj >= pParam.count;
        bool checkSilver = pParam.gachaType == ShopHelper.GachaType.rb2 && NetManager.monetary.tl >= pParam.count;
        int gachaPrice = pParam.revalue;

        ticket = UIHelper.ObtainType.money;
        string moneyIconType = UIHelper.GetObjectKeyWithUnderLine(ticket.ToString(), pParam.revalueType.ToString());
        string totalPriceStr = string.Empty;

        // The price label names the ticket when a ticket path applies, with friendship first, then
        // silver, then the tg ticket. Otherwise it names the currency given by revalueType.
        if (checkRuby || checkFriendship || checkSilver)
        {
            if (checkFriendship)
            {
                totalPriceStr = NetTable.GetObjTxtTitle(UIHelper.GetObjectKeyWithUnderLine(UIHelper.ICO.ticket.ToString(), UIHelper.Ticket.tj.ToString()));
            }
            else if (checkSilver)
            {
                totalPriceStr = NetTable.GetObjTxtTitle(UIHelper.GetObjectKeyWithUnderLine(UIHelper.ICO.ticket.ToString(), UIHelper.Ticket.tl.ToString()));
            }
            else
            {
                totalPriceStr = NetTable.GetObjTxtTitle(UIHelper.GetObjectKeyWithUnderLine(UIHelper.ICO.ticket.ToString(), UIHelper.Ticket.tg.ToString()));
            }
        }
        else
        {
            totalPriceStr = NetTable.GetObjTxtTitle(moneyIconType);
        }

        // Example: with count 10 and revalue 300, the text shows 10 when paying by ticket and 300
        // when paying by currency.
        int calcPirce = checkRuby == false && checkFriendship == false && checkSilver == false ? gachaPrice : pParam.count;
        string noticeCon = string.Format(NetTable.GetUITxt("treasure_buy"), NetTable.GetObjTxtTitle(pParam.itemID), totalPriceStr, calcPirce);

        UISceneController.Instance.AlertBox(new AlertBox.AlertParam(AlertBox.AlertType.SELECTABLE, new Vector2(700, 400), noticeCon), (select) =>
        {
            if (select == AlertBox.UserSelect.YES)
                SendGachaExcute(pParam.revalueType, pParam.gachaType, pParam.count, gachaPrice, pFree);
        });
    }

    /// <summary>
    /// Checks balances on the client before asking the server. A ruby shortage counts only when no
    /// ticket path applies, while den and sc shortages are checked even with a ticket path.
    /// Example: pType rb, price 300, rb balance 200 and no tickets opens the ruby charge popup.
    /// </summary>
    public void SendGachaExcute(UIHelper.Money pType, ShopHelper.GachaType pGachaType, int pCount, int pPrice, bool pFree = false)
    {
        bool checkRuby = pGachaType == ShopHelper.GachaType.rb && NetManager.monetary.tg >= pCount;
        bool checkFriendship = (int)pGachaType == (int)UIHelper.Ticket.tj && NetManager.monetary.tj >= pCount;
        bool checkSilver = pGachaType == ShopHelper.GachaType.rb2 && NetManager.monetary.tl >= pCount;

        if (!pFree && !checkRuby && !checkFriendship)
        {
            if (checkSilver == false && pType == UIHelper.Money.rb && pPrice > NetManager.monetary.rb)
            {
                ShowChargePopup(true);
                return;
            }
        }

        if (!pFree && pType == UIHelper.Money.dn && pPrice > NetManager.monetary.dn)
        {
            ShowChargePopup(false);
            return;
        }

        if (!pFree && pType == UIHelper.Money.sc && pPrice > NetManager.monetary.sc)
        {
            UISceneController.Instance.AlertBox(new AlertBox.AlertParam(AlertBox.AlertType.CONFIRM, new Vector2(700, 400), NetTable.GetSystemTxt("ERROR_GOODS_SHORTAGE_2")));
            return;
        }

        UISceneController.Instance.TCPLoader(true);
        // On success, the cooldowns are refreshed and the item list rebuilt, and then the gacha
        // page is opened with the drawn items. The loader stays on across both requests.
        NetManager.ExcuteGacha(
        pGachaType, pCount,
        (errCode, itemList) =>
        {
            if (errCode == NetManager.ErrorCode.NONE)
            {
                NetManager.GachaCoolTimeRefresh((err, coolTimelist) =>
                {
                    if (err == NetManager.ErrorCode.NONE)
                    {
                        makeItemShop.InitItemList(coolTimelist.cooltime, coolTimelist.unit_price);
                        UISceneController.Instance.ChangePage(UISceneController.Page.MAIN_PAGE_GACHA);
                        MainUIGacha page = (UISceneController.Instance.current as MainUIGacha);
                        page.SetGachaResult(pType, pGachaType, pCount, pPrice, itemList);
                    }
                    else
                    {
                        UISceneController.Instance.AlertBox(new AlertBox.AlertParam(AlertBox.AlertType.CONFIRM, new Vector2(700, 400), NetTable.GetSystemTxt(err.ToString())));
                    }

                    // The loader is turned off only after the cooldown refresh answers, whether it
                    // succeeded or failed.
                    UISceneController.Instance.TCPLoader(false);
                });
            }
            else
            {
                // ERROR_GOODS_SHORTAGE offers a ruby top-up and ERROR_GOODS_SHORTAGE_1 a den
                // top-up; any other error shows its system text.
                if (errCode == NetManager.ErrorCode.ERROR_GOODS_SHORTAGE)
                {
                    ShowChargePopup(true);
                }
                else if (errCode == NetManager.ErrorCode.ERROR_GOODS_SHORTAGE_1)
                {
                    ShowChargePopup(false);
                }
                else
                {
                    UISceneController.Instance.AlertBox(new AlertBox.AlertParam(AlertBox.AlertType.CONFIRM, new Vector2(700, 400), NetTable.GetSystemTxt(errCode.ToString())));
                }

                UISceneController.Instance.TCPLoader(false);
            }
        });
    }

    /// <summary>
    /// Offers a top-up in the store: isRuby picks the ruby text and IAP, and false picks the den
    /// text and the DEN IAP.
    /// </summary>
    public void ShowChargePopup(bool isRuby)
    {
        string ment = isRuby == true ? NetTable.GetUITxt("ruby_lack") : NetTable.GetUITxt("den_lack");
        UIStore.IAP iapType = isRuby == true ? UIStore.IAP.RUBY : UIStore.IAP.DEN;
        // The store opens on the chosen IAP only when the player answers YES.
        UISceneController.Instance.AlertBox(new AlertBox.AlertParam(AlertBox.AlertType.SELECTABLE, new Vector2(700, 400), ment), (UserSelect) =>
        {
            if (UserSelect == AlertBox.UserSelect.YES)
                UISceneController.Instance.SpwanStoreIAP(iapType);
        });
    }
}
