/*
 * Lets the player put owned costumes and motions on an avatar preview and send the chosen slot
 * item IDs to the server as an entry, either a new one or an edit of an existing one. OnEnter
 * resets the search state and wires the UI and event listeners. SetAuditionInfo then sets up the
 * avatar, builds myItemList from the inventory and applies any existing entry's parts. Tab clicks
 * filter myItemList into the grid, and equip events resync the grid selection. Leaving through
 * OnPrevLeave runs a coroutine that queries the server before choosing the page to return to, and
 * bForcePreLeave, set by a failed registration, picks which coroutine runs.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using GameLib;
using static GameLib.NetData;

public class MainUICostumeAudition : UIBaseState
{
    public Main mainScript;

    public Sprite sprSelect;
    public Sprite sprDeselect;

    public Text txtTheme;
    public Text txtPeriod;
    public Text txtRegist;

    public ExtendAvatarStore avatarViewer;

    public Button[] btnTabs;

    public GameObject objOverlap;
    public GameObject objFound;
    public GameObject objFoundCancel;

    public Button btnDressCode;
    public Button btnReset;
    public Button btnRegist;
    public Button btnFind;

    public AvatarBackground avatarBg;

    public ExtendScrollShopItem grid;
    public RectTransform objHighLight;
    public Dropdown dropDown;
    public NInputFieldCtrl findInput;

    /// <summary>
    /// Owned items built by UpdateMyItemList; each tab change filters this list instead of reading
    /// the inventory again.
    /// </summary>
    List<ShopHelper.CostumeShopParam> myItemList = new List<ShopHelper.CostumeShopParam>();
    /// <summary>
    /// Current tab; its integer value is used as an index into btnTabs, so the enum order must
    /// match the button order.
    /// </summary>
    UIHelper.PartsCostume nowTab;
    ShopHelper.SortType nowSortType;
    /// <summary>
    /// Parts of the entry being edited; null when the player is making a new entry.
    /// </summary>
    User.Costume changeCostume;

    /// <summary>
    /// True while the grid shows a search result; UpdateFindBtn uses it to choose between the
    /// search icon and the cancel icon.
    /// </summary>
    bool bFound = false;
    bool bFashionChange = false;

    /// <summary>
    /// Set when registration fails with ERROR_FASHIONISTA_TIME_LACK_00, so the next OnPrevLeave
    /// takes ForceLeaveProcess.
    /// </summary>
    bool bForcePreLeave = false;
    string strFind = "";

    /// <summary>
    /// Resets the search and sets the tab to w, but fills no grid; the grid is filled only when
    /// SetAuditionInfo calls UpdateMyItemList.
    /// </summary>
    public override void OnEnter()
    {
        gameObject.SetActive(true);
        strFind = string.Empty;
        bFound = false;
        objOverlap.SetActive(true);
        nowTab = UIHelper.PartsCostume.w;
        findInput.text = string.Empty;
        SetInteraction();
        UpdateFindBtn();
    }

    public override void OnLeave()
    {
        avatarViewer.OnLeave();
        // Pairs with RegisterCustomEvent, which SetInteraction calls on every OnEnter.
        RemoveCustomEvent();
        objOverlap.SetActive(false);
        gameObject.SetActive(false);
    }

    void RegisterCustomEvent()
    {
        // Dispatched by RefreshMyCostume after a successful refresh, so the list and grid are
        // rebuilt with current ownership.
        CustomEventManager.AddEventListener(CustomEvt.REFRESH_OWN_COSTUME_LIST, (args) =>
        {
            UpdateTabEnforce();
        });

        // The argument layout is fixed: [0] equip flag, [1] play sound, [2] item param, [3]
        // update-grid flag. A dispatcher that sends other types or another order makes these casts
        // throw.
        CustomEventManager.AddEventListener(CustomEvt.EQUIP_COSTUME, (object[] args) => {
            bool pEquip = (bool)args[0];
            bool pPlaySound = (bool)args[1];
            ShopHelper.CostumeShopParam pParam = (ShopHelper.CostumeShopParam)args[2];
            bool pUpdateGrid = (bool)args[3];
            OnEquipItem(pEquip, pPlaySound, pParam, pUpdateGrid);
        });
    }

    void RemoveCustomEvent()
    {
        CustomEventManager.RemoveKey(CustomEvt.REFRESH_OWN_COSTUME_LIST);
        CustomEventManager.RemoveKey(CustomEvt.EQUIP_COSTUME);
    }

    void SetInteraction()
    {
        List<string> pList = new List<string>();
        // Builds five sort labels by putting the index into PREFIX_SORT_STR. SortList casts the
        // chosen dropdown index straight to SortType, so the label order must follow the enum.
        for (int i = 0; i < 5; ++i)
        {
            int pCnt = i;
            string pStr = string.Format(ShopHelper.PREFIX_SORT_STR, pCnt);
            pList.Add(NetTable.GetUITxt(pStr));
        }

        dropDown.ClearOptions();

        dropDown.AddOptions(pList);
        // SetInteraction runs on every OnEnter, so old listeners are cleared first; without this a
        // click would fire one handler for each past entry.
        dropDown.onValueChanged.RemoveAllListeners();
        dropDown.onValueChanged.AddListener(SortList);

        for (int i = 0; i < btnTabs.Length; ++i)
        {
            // Copied into a local so each lambda keeps its own tab value.
            UIHelper.PartsCostume tab = (UIHelper.PartsCostume)i;
            btnTabs[i].onClick.RemoveAllListeners();
            btnTabs[i].onClick.AddListener(
                () => UpdateTab(tab)
            );
        }

        btnDressCode.onClick.RemoveAllListeners();
        btnDressCode.onClick.AddListener(OnOpenDressCode);

        // Searches only when the completed text differs from the last search, and scrolls the grid
        // back to the start first. The second argument is true only for non-empty text.
        findInput.SetCompleteTextListenner(
            (pStr) =>
            {
                if (!strFind.Equals(pStr))
                {
                    strFind = pStr;
                    ResetGridPos();
                    bFound = grid.FindList(pStr, !string.IsNullOrEmpty(strFind));
                    UpdateFindBtn();
                }
            }
        );

        btnFind.onClick.RemoveAllListeners();
        btnFind.onClick.AddListener(
            () =>
            {
                // Works as a toggle. While a result is shown, it clears the search and the input.
                // Otherwise it searches the current input text. Both branches return early when
                // nothing would change.
                if (bFound)
                {
                    if (string.IsNullOrEmpty(strFind)) return;
                    strFind = string.Empty;
                    bFound = grid.FindList(string.Empty, true);
                    findInput.text = string.Empty;
                }
                else
                {
                    if (strFind.Equals(findInput.text)) return;
                    strFind = findInput.text;
                    bFound = grid.FindList(findInput.text, !string.IsNullOrEmpty(strFind));
                }

                UpdateFindBtn();
            }
        );

        RegisterCustomEvent();

        btnReset.onClick.RemoveAllListeners();
        btnReset.onClick.AddListener(
            () => UpdateCostumeParts(true)
        );

        btnRegist.onClick.RemoveAllListeners();
        btnRegist.onClick.AddListener(OnCostumeRegist);
    }

    /// <summary>
    /// Call after OnEnter. A non-null pCostume switches to edit mode, which changes the back and
    /// register labels and shows the reset button. AvatarInit runs before UpdateMyItemList because
    /// UpdateGrid reads the avatar's slot item ID, and parts are applied to the avatar only after
    /// it is set up.
    /// </summary>
    public void SetAuditionInfo(string pStrTheme, string pStrPeriod, User.Costume pCostume)
    {
        txtPeriod.text = pStrPeriod;
        changeCostume = pCostume;
        bFashionChange = (pCostume != null);
        mainScript.UpdateBackText((!bFashionChange) ? NetTable.GetUITxt("fashionista_audition_button_00") : NetTable.GetUITxt("fashionista_audition_button_01"));

        btnReset.gameObject.SetActive(bFashionChange);
        txtRegist.text = (!bFashionChange) ? NetTable.GetUITxt("fashionista_audition_codi_button_00") : NetTable.GetUITxt("fashionista_audition_codi_button_02");

        AvatarInit();

        UpdateMyItemList();
        UpdateCostumeParts();

        txtTheme.text = pStrTheme;
    }

    void UpdateFindBtn()
    {
        objFound.SetActive(!bFound);
        objFoundCancel.SetActive(bFound);
    }

    void ResetGridPos()
    {
        grid.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
    }

    void SortList(int pIdx)
    {
        // The dropdown index is used directly as the sort type; the grid is re-sorted in place.
        nowSortType = (ShopHelper.SortType)pIdx;
        grid.SortList(nowSortType, true, false);
    }

    void UpdateMyItemList()
    {
        myItemList.Clear();

        List<Costume> costumes = NetManager.invenCostume.CostumesList;
        for (int i = 0; i < costumes.Count; ++i)
        {
            // Null params are skipped before view is read. Motions below are added with no such
            // check.
            if (costumes[i].param == null) continue;

            if (costumes[i].param.view != 6)
                myItemList.Add(new ShopHelper.CostumeShopParam(costumes[i].param, false));
        }

        List<Motion> pMotion = NetManager.invenCostume.MotionList;
        for (int i = 0; i < pMotion.Count; ++i)
        {
            myItemList.Add(new ShopHelper.CostumeShopParam(pMotion[i].param, false));
        }

        // enforce is true so the grid is rebuilt even though the tab has not changed.
        UpdateTab(nowTab, true);
    }

    void AvatarInit()
    {
        avatarViewer.OnEnter();
        avatarViewer.SetAvatar(true, true, true, false);
        avatarViewer.SetUnequipListener(UpdateSelectID);
        avatarBg.SetData(NetManager.user.deco.r, true, true);
    }

    public void UpdateTabEnforce()
    {
        UpdateMyItemList();
        UpdateTab(nowTab, true);
    }

    /// <summary>
    /// Without enforce, clicking the current tab does nothing, and switching tabs scrolls back to
    /// the start. With enforce, the grid is rebuilt and keeps its scroll position. An active search
    /// is applied again to the new items; its result is discarded, so bFound keeps its value.
    /// </summary>
    void UpdateTab(UIHelper.PartsCostume pTab, bool enforce = false)
    {
        if (!enforce)
            if (nowTab == pTab) return;

        if (!enforce)
            ResetGridPos();
        nowTab = pTab;
        UpdateSubTabStatus();
        UpdateAvatarSlot();
        UpdateGrid();

        if (!string.IsNullOrEmpty(strFind))
        {
            grid.FindList(strFind, false);
            UpdateFindBtn();
        }
    }

    void UpdateGrid()
    {
        // The item now in this tab's avatar slot is marked as selected before the new list is set.
        string equipItemID = avatarViewer.GetSlotItemID(true, nowTab.ToString());
        grid.UpdateSelectID(equipItemID, false, true);

        List<ShopHelper.CostumeShopParam> items = new List<ShopHelper.CostumeShopParam>();

        // The t tab shows only set items. Every other tab shows items of its own part that are not
        // sets, so a set item appears only under t.
        if (nowTab == UIHelper.PartsCostume.t)
        {
            for (int i = 0; i < myItemList.Count; ++i)
            {
                if (myItemList[i].isSet) items.Add(myItemList[i]);
            }
        }
        else
        {
            for (int idx = 0; idx < myItemList.Count; ++idx)
            {
                if (myItemList[idx].parts != nowTab) continue;
                if (myItemList[idx].isSet) continue;
                items.Add(myItemList[idx]);
            }
        }
        grid.SetCondition(MainUICostumeStore.Tab.MY, nowSortType, items, true, false);
    }

    void UpdateSubTabStatus()
    {
        // The tab enum value stands for the button index, e.g. tab value 2 selects btnTabs[2].
        int idx = (int)nowTab;
        for (int i = 0; i < btnTabs.Length; ++i)
        {
            bool isSelect = (i == idx);
            btnTabs[i].GetComponent<Image>().sprite = (isSelect) ? sprSelect : sprDeselect;

            if (isSelect)
            {
                // The highlight is moved under the selected button and placed at a fixed offset
                // below its centre.
                objHighLight.SetParent(btnTabs[i].transform);
                objHighLight.anchoredPosition = new Vector2(0, -23);
            }
        }
    }

    void UpdateAvatarSlot()
    {
        // Depends on enum order: tabs before d use Costume mode, d uses DJBox mode, and tabs after
        // d use Etc mode.
        if (nowTab < UIHelper.PartsCostume.d)
            avatarViewer.SetMode(BaseAvatarWindow.Mode.Costume, nowTab);
        else if (nowTab == UIHelper.PartsCostume.d)
            avatarViewer.SetMode(BaseAvatarWindow.Mode.DJBox, nowTab);
        else if (nowTab > UIHelper.PartsCostume.d)
            avatarViewer.SetMode(BaseAvatarWindow.Mode.Etc, nowTab);
    }

    /// <summary>
    /// In edit mode, each of changeCostume's eight parts is equipped when its ID is non-empty, and
    /// unequipped when it is empty. Unless this is a reset, five default parts are then set with an
    /// empty ID, and only v gets the equip flag true.
    /// </summary>
    void UpdateCostumeParts(bool pIsReset = false)
    {
        if (bFashionChange)
        {
            // The two arrays are parallel: index i pairs a part with its ID in changeCostume.
            UIHelper.PartsCostume[] pCostumeParts = { UIHelper.PartsCostume.w, UIHelper.PartsCostume.x, UIHelper.PartsCostume.y, UIHelper.PartsCostume.z, UIHelper.PartsCostume.f, UIHelper.PartsCostume.a, UIHelper.PartsCostume.b, UIHelper.PartsCostume.m };
            string[] pCostumeIDs = { changeCostume.w, changeCostume.x, changeCostume.y, changeCostume.z, changeCostume.f, changeCostume.a, changeCostume.b, changeCostume.m };

            for (int i = 0; i < pCostumeParts.Length; ++i)
            {
                avatarViewer.ChangeParts((!string.IsNullOrEmpty(pCostumeIDs[i])), pCostumeParts[i], pCostumeIDs[i], false, false, "0");
            }
        }

        if (!pIsReset)
        {
            UIHelper.PartsCostume[] defCostumeParts = { UIHelper.PartsCostume.c, UIHelper.PartsCostume.d, UIHelper.PartsCostume.o, UIHelper.PartsCostume.e, UIHelper.PartsCostume.v };
            for (int i = 0; i < defCostumeParts.Length; ++i)
            {
                avatarViewer.ChangeParts((defCostumeParts[i] == UIHelper.PartsCostume.v), defCostumeParts[i], string.Empty, false, false, "0");
            }
        }
    }

    /// <summary>
    /// Receives a slot name from the avatar's unequip listener and ignores slots other than the
    /// current tab's. This relies on the tab enum names matching the slot name strings.
    /// </summary>
    void UpdateSelectID(string pParts)
    {
        if (!nowTab.ToString().Equals(pParts)) return;

        string equipItemID = avatarViewer.GetSlotItemID(true, nowTab.ToString());
        grid.UpdateSelectID(equipItemID, false, true);
    }

    void OnEquipItem(bool pEquip, bool pPlaySound, ShopHelper.CostumeShopParam pParam, bool pUpdateGrid = false)
    {
        // The fifth argument is true here, unlike the setup calls in UpdateCostumeParts.
        avatarViewer.ChangeParts(pEquip, pParam.parts, pParam.itemID, pPlaySound, true, "0");

        // A set item (set_id > 0) resyncs the selection only on the t tab. A non-set item resyncs
        // it only when its part is the current tab. A negative set_id matches neither branch.
        if (pParam.set_id > 0 && nowTab == UIHelper.PartsCostume.t)
        {
            UpdateSelectID(nowTab.ToString());
        }
        else if (pParam.set_id == 0 && pParam.parts == nowTab)
        {
            UpdateSelectID(nowTab.ToString());
        }
    }

    void OnOpenDressCode()
    {
        SingletonWithMono<PopupManager>.Instance.OpenPopup<PopFashionDressCodeBuy>();
    }

    void OnCostumeRegist()
    {
        // In edit mode with no changed parts, only an alert is shown and no request is sent.
        if (bFashionChange && !avatarViewer.IsChangeCostume())
        {
            UISceneController.Instance.AlertBox(new AlertBox.AlertParam(AlertBox.AlertType.CONFIRM, new Vector2(700.0f, 400.0f), NetTable.GetUITxt("fashionista_audition_codi_same"), 32, "message_btn_confirm", "message_btn_cancel", string.Empty, string.Empty), null);
        }
        else
        {
            string sNotice = (!bFashionChange) ? NetTable.GetUITxt("fashionista_audition_codi_participation") : NetTable.GetUITxt("fashionista_audition_codi_change");
            UISceneController.Instance.AlertBox(new AlertBox.AlertParam(AlertBox.AlertType.SELECTABLE, new Vector2(700.0f, 400.0f), sNotice, 32, "message_btn_confirm", "message_btn_cancel", string.Empty, string.Empty), (AlertBox.UserSelect pSelect) => {
                if(pSelect == AlertBox.UserSelect.YES)
                {
                    UISceneController.Instance.TCPLoader(true);
                    // Sends every filled slot's item ID; the loader stays up until a branch below
                    // hides it.
                    NetManager.ReqJoinFashionistas(avatarViewer.GetSlotItemIDList(true, true).ToArray(), (NetManager.ErrorCode pError) => {
                        if (pError == NetManager.ErrorCode.ERROR_SUCCEED)
                        {
                            UISceneController.Instance.TCPLoader(false);
                            // A new entry lowers fashion_enter. LeaveProcess later treats a value
                            // of 0 as the enter flag.
                            if(!bFashionChange) NetManager.checkNew.fashion_enter--;
                            CustomEventManager.DispatchEvent(CustomEvt.REFRESH_PROFILE);
                            UISceneController.Instance.BackToMain();
                            return;
                        }

                        // On this error the loader is hidden, and choosing YES opens the in-app
                        // store at its DEN page.
                        if(pError == NetManager.ErrorCode.ERROR_FASHIONISTA_DEN_LACK)
                        {
                            UISceneController.Instance.TCPLoader(false);
                            UISceneController.Instance.AlertBox(new AlertBox.AlertParam(AlertBox.AlertType.SELECTABLE, new Vector2(700.0f, 500.0f), NetTable.GetUITxt("den_lack"), 32, "message_btn_confirm", "message_btn_cancel", string.Empty, string.Empty), (AlertBox.UserSelect pLackSelect) => {
                                if (pLackSelect == AlertBox.UserSelect.YES)
                                {
                                    UISceneController.Instance.SpwanStoreIAP(UIStore.IAP.DEN);
                                }
                            });
                            return;
                        }

                        // Other errors show the system text keyed by the error code name. On an
                        // expiration error the loader stays up until RefreshMyCostume's callback
                        // hides it.
                        UISceneController.Instance.AlertBox(new AlertBox.AlertParam(AlertBox.AlertType.CONFIRM, new Vector2(700.0f, 400.0f), NetTable.GetSystemTxt(pError.ToString()), 32, "message_btn_confirm", "message_btn_cancel", string.Empty, string.Empty), null);
                        
                        if (pError == NetManager.ErrorCode.ERROR_FASHIONISTA_COSTUME_EXPIRATION)
                        {
                            RefreshMyCostume();
                        }
                        else if (pError == NetManager.ErrorCode.ERROR_FASHIONISTA_TIME_LACK_00)
                        {
                            UISceneController.Instance.TCPLoader(false);
                            // Marks the forced path so the next OnPrevLeave skips the entry
                            // request in LeaveProcess.
                            bForcePreLeave = true;
                            UISceneController.Instance.BackToMain();
                        }
                        else
                        {
                            UISceneController.Instance.TCPLoader(false);
                        }
                    });
                }
            });
        }
    }

    void RefreshMyCostume()
    {
        // The loader is hidden whatever the result. Success dispatches the refresh event, whose
        // listener rebuilds the list through UpdateTabEnforce.
        NetManager.CostumeRefresh((NetManager.ErrorCode pErr) =>
        {
            UISceneController.Instance.TCPLoader(false);
            if (pErr == NetManager.ErrorCode.ERROR_SUCCEED)
            {
                CustomEventManager.DispatchEvent(CustomEvt.REFRESH_OWN_COSTUME_LIST);
            }
            else
            {
                UISceneController.Instance.AlertBox(new AlertBox.AlertParam(AlertBox.AlertType.CONFIRM, new Vector2(700.0f, 400.0f), NetTable.GetSystemTxt(pErr.ToString()), 32, "message_btn_confirm", "message_btn_cancel", string.Empty, string.Empty), null);
            }
        });
    }

    public override void OnPrevLeave(System.Action onCallBack = null)
    {
        // Blocks back navigation and shows the loader; both coroutines turn navigation back on
        // when they finish.
        UISceneController.Instance.IsAllowMoveBack = false;
        UISceneController.Instance.TCPLoader(true);
        if(bForcePreLeave)
        {
            StartCoroutine(ForceLeaveProcess());
        }
        else
        {
            StartCoroutine(LeaveProcess());
        }
    }

    /// <summary>
    /// Waits a frame at a time until a callback sets bCompleteNetwork, then hands any results to
    /// DoBack. When the server reports the feature open, a second request fetches the data, and the
    /// flag is set only in that inner callback.
    /// </summary>
    IEnumerator LeaveProcess()
    {
        bool bCompleteNetwork = false;
        NetData.FashionInfo auditionInfo = null;
        NetData.FashionRanker rankerInfo = null;
        List<User> userInfo = null;
        NetManager.ReqInqueryFashionValid((NetManager.ErrorCode pErrCode, bool pIsOpen, int pRemainSec) =>
        {
            if (pErrCode == NetManager.ErrorCode.ERROR_SUCCEED)
            {
                if (pIsOpen)
                {
                    // enter is true only when checkNew exists and fashion_enter is exactly 0.
                    bool enter = (NetManager.checkNew != null && NetManager.checkNew.fashion_enter == 0);
                    NetManager.FashionEnterRequest("m", 0, enter, (pError, pAuditionInfo, pRankerInfo, pUserInfo) => {
                        bCompleteNetwork = true;
                        if (pError == NetManager.ErrorCode.ERROR_SUCCEED)
                        {
                            // Results are kept only when both are non-null; otherwise DoBack just
                            // restores navigation and the loader.
                            if (pRankerInfo != null && pAuditionInfo != null)
                            {
                                auditionInfo = pAuditionInfo;
                                rankerInfo = pRankerInfo;
                                userInfo = pUserInfo;
                            }
                        }
                        else
                        {
                            UISceneController.Instance.AlertBox(new AlertBox.AlertParam(AlertBox.AlertType.CONFIRM, new Vector2(700.0f, 400.0f), NetTable.GetSystemTxt(pError.ToString()), 32, "message_btn_confirm", "message_btn_cancel", string.Empty, string.Empty), null);
                        }
                    });
                }
                else
                {
                    // When the feature is closed, an alert is shown and the page changes to the
                    // idol page here. DoBack still runs afterwards with nulls and only resets the
                    // flags.
                    bCompleteNetwork = true;
                    UISceneController.Instance.IsAllowMoveBack = true;
                    UISceneController.Instance.TCPLoader(false);

                    UISceneController.Instance.AlertBox(new AlertBox.AlertParam(AlertBox.AlertType.CONFIRM, new Vector2(700.0f, 400.0f),
                        NetTable.GetUITxt("fashionista_reckoning"), 32, "message_btn_confirm", "message_btn_cancel", string.Empty, string.Empty), null);

                    UISceneController.Instance.ChangePage(UISceneController.Page.MAIN_PAGE_IDOL, false, true, false);
                    // Depends on ChangePage having made a MainUIIdolStar the current page; any
                    // other page gives null from the as-cast.
                    MainUIIdolStar star = UISceneController.Instance.current as MainUIIdolStar;
                    star.InitBtns(UIHelper.CheckPage.IDOLSTAR, pIsOpen);
                }
            }
            else
            {
                UISceneController.Instance.AlertBox(new AlertBox.AlertParam(AlertBox.AlertType.CONFIRM, new Vector2(700.0f, 400.0f), NetTable.GetSystemTxt(pErrCode.ToString()), 32, "message_btn_confirm", "message_btn_cancel", string.Empty, string.Empty), null);
                bCompleteNetwork = true;
            }
        });

        while (!bCompleteNetwork)
            yield return WaitSecond.EndOfFrame;

        DoBack(rankerInfo, auditionInfo, userInfo);
    }

    /// <summary>
    /// Always turns navigation back on and hides the loader. It navigates only when both results
    /// came back.
    /// </summary>
    void DoBack(NetData.FashionRanker pRankerInfo, NetData.FashionInfo pAuditionInfo, List<User> pUserInfo)
    {
        UISceneController.Instance.IsAllowMoveBack = true;
        UISceneController.Instance.TCPLoader(false);

        if (pAuditionInfo != null && pRankerInfo != null)
        {
            UISceneController.Instance.BackToMain(true);
            // Depends on BackToMain(true) having made MainUIFashionRank the current page.
            MainUIFashionRank audition = UISceneController.Instance.current as MainUIFashionRank;
            audition.SetFashionAuditionInfo(pAuditionInfo, pRankerInfo, pUserInfo);
        }
    }

    /// <summary>
    /// Queries the server only to learn pIsOpen for the idol page buttons. bForcePreLeave is
    /// cleared only on success, so after an error the next leave is also forced.
    /// </summary>
    IEnumerator ForceLeaveProcess()
    {
        bool bCompleteNetwork = false;
        NetManager.ReqInqueryFashionValid((NetManager.ErrorCode pErrCode, bool pIsOpen, int pRemainSec) =>
        {
            UISceneController.Instance.TCPLoader(false);
            bCompleteNetwork = true;
            if (pErrCode == NetManager.ErrorCode.ERROR_SUCCEED)
            {
                UISceneController.Instance.ChangePage(UISceneController.Page.MAIN_PAGE_IDOL, false, true, false);
                MainUIIdolStar star = UISceneController.Instance.current as MainUIIdolStar;
                star.InitBtns(UIHelper.CheckPage.IDOLSTAR, pIsOpen);
                bForcePreLeave = false;
            }
            else
            {
                UISceneController.Instance.AlertBox(new AlertBox.AlertParam(AlertBox.AlertType.CONFIRM, new Vector2(700.0f, 400.0f), NetTable.GetSystemTxt(pErrCode.ToString()), 32, "message_btn_confirm", "message_btn_cancel", string.Empty, string.Empty), null);
            }
        });

        while (!bCompleteNetwork)
            yield return WaitSecond.EndOfFrame;

        // Runs after either outcome, so back navigation is never left blocked once the callback
        // has fired.
        UISceneController.Instance.IsAllowMoveBack = true;
    }
}
