/*
 * Runs a tabbed panel for a fam screen. Each tab button maps by its index to the Tab enum. The
 * Info tab shows cached data, while the other tabs request data from the server before they
 * switch. SetData stores the fam info, member list, attendance and weekly info, then forces the
 * Info tab open, and later calls replace or change the cached lists. Server-backed tabs show a
 * loader and only change nowTab and the visible panel on success. On failure they show a localized
 * error, and on ERROR_FAM_NOT_JOIN they also dispatch a refresh event.
 */
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

using GameLib;
using static GameLib.FamHelper;
using static GameLib.NetData;
using ErrorCode = GameLib.NetManager.ErrorCode;


public class FamSubPageInfo : UIBaseState {
    /// <summary>
    /// The values are used as indexes into btnTabs and panelFamTab, so the enum order must match
    /// the order of those arrays.
    /// </summary>
    public enum Tab {
        Info = 0,
        Effect,
        History,
        Support,
        Store,
    }

    /// <summary>
    /// These are set by the owner through the two setters and only forwarded from the Info tab's
    /// listeners; either may be null.
    /// </summary>
    MainUIFam.OnModifyFamInfoCallback onModifyFamInfoCallback;
    MainUIFam.OnRefreshFamUserList onRefreshUserListCallback;

    public MainUIFam famPage;

    public Button[] btnTabs;
    public Button btnHelp;
    public Button btnMsgBoard;
    public GameObject[] panelFamTab;
    public GameObject objMsgBoardNew;

    public ElementFamInfo infoTab;
    public ElementFamEffect effectTab;
    public ElementFamHistory historyTab;
    public ElementFamSupport supportTab;
    public ElementFamStore storeTab;

    /// <summary>
    /// This starts at its default, Info (0), which is why SetData passes pEnforce as true;
    /// otherwise the first UpdateTab(Tab.Info) would return early.
    /// </summary>
    Tab nowTab;

    FamInfo famInfo;
    List<Friend> famUserList;
    List<FamWeekUserInfo> weekInfoList;
    FamAttendStatus attendInfo;

    public void SetModifyFamInfoListener(MainUIFam.OnModifyFamInfoCallback pCallback) {
        onModifyFamInfoCallback = pCallback;
    }

    public void SetRefreshUserListListener(MainUIFam.OnRefreshFamUserList pCallback) {
        onRefreshUserListCallback = pCallback;
    }
    public override void OnEnter() {
        gameObject.SetActive(true);

        // Listeners are rebound on every enter, and RemoveAllListeners first keeps repeated enters
        // from stacking duplicate handlers.
        SetInteraction();
    }
    public override void OnLeave() {
        gameObject.SetActive(false);
    }
    void SetInteraction() {
        for(int i = 0; i < btnTabs.Length; i++) {
            // The index is copied into a local so each lambda captures its own tab; capturing i
            // would leave every button using the value btnTabs.Length.
            Tab tab = (Tab)i;
            btnTabs[i].onClick.RemoveAllListeners();
            btnTabs[i].onClick.AddListener(() => { UpdateTab(tab); });
        }

        btnMsgBoard.onClick.RemoveAllListeners();
        btnMsgBoard.onClick.AddListener(OnOpenFamMessageBoard);

        btnHelp.onClick.RemoveAllListeners();
        btnHelp.onClick.AddListener(() => {
            PopMainGuide pop = PopupManager.Instance.OpenPopup<PopMainGuide>();
            pop.ChangeGuideType(TheGuide.GUIDETYPE.FAM);
        });
    }

    /// <summary>
    /// The lists are kept by reference, so UpdateMyInfo edits the same entries later; pTodayInfo is
    /// stored as weekInfoList.
    /// </summary>
    public void SetData(FamInfo pFamInfo, List<Friend> pUserList, FamAttendStatus pAttend, List<FamWeekUserInfo> pTodayInfo) {
        famInfo = pFamInfo;
        famUserList = pUserList;
        weekInfoList = pTodayInfo;
        attendInfo = pAttend;

        UpdateNewFlag();
        UpdateTab(Tab.Info, true);
    }

    /// <summary>
    /// Only the Info tab is pushed the new lists right away; if another tab is showing, OnOpenInfo
    /// passes the cached lists the next time Info opens.
    /// </summary>
    public void UpdateFamUserList(List<Friend> pUserList, List<FamWeekUserInfo> pWeekInfoList) {
        famUserList = pUserList;
        weekInfoList = pWeekInfoList;

        if(nowTab == Tab.Info) {
            infoTab.UpdateFamUserList(famUserList, weekInfoList);
        }
    }

    /// <summary>
    /// This finds the local user's entries by user_seq, sets contribute and adds one to supply_cnt
    /// (for example 2 becomes 3). If no entry matches, it changes nothing. It needs SetData to have
    /// run first so the lists are not null, and it does not redraw any tab.
    /// </summary>
    public void UpdateMyInfo(int pContribute) {
        Friend myInfo = null;
        for(int i = 0; i < famUserList.Count; i++) {
            if(famUserList[i].user_seq == NetManager.user.user_seq) {
                myInfo = famUserList[i];
                break;
            }
        }
        if(myInfo != null) {
            myInfo.contribute = pContribute;
        }

        FamWeekUserInfo weekInfo = null;
        for(int i = 0; i < weekInfoList.Count; i++) {
            if(weekInfoList[i].user_seq == NetManager.user.user_seq) {
                weekInfo = weekInfoList[i];
                break;
            }
        }

        if(weekInfo != null) {
            weekInfo.supply_cnt = weekInfo.supply_cnt + 1;
        }
    }

    /// <summary>
    /// Server-backed tabs set nowTab only on success, so after a failed request the same button can
    /// be pressed again and will retry.
    /// </summary>
    void UpdateTab(Tab pTab, bool pEnforce = false) {
        if(!pEnforce && nowTab == pTab) {
            return;
        }

        switch(pTab) {
            case Tab.Info: OnOpenInfo(); break;
            case Tab.Effect: OnOpenEffcet(); break;
            case Tab.History: OnOpenFamHistory(); break;
            case Tab.Support: OnOpenFamSupport(); break;
            case Tab.Store: OnOpenFamStore(); break;
        }
    }

    void UpdateNewFlag(bool pIsActive = true) {
        // The badge shows only when pIsActive is true, checkNew exists and fam_notice is above
        // zero; passing false always hides it.
        objMsgBoardNew.SetActive(pIsActive && NetManager.checkNew != null && NetManager.checkNew.fam_notice > 0);
    }

    void OnOpenInfo() {
        nowTab = Tab.Info;
        UpdateTabBtnSprite();
        UpdatePanel();

        //Init
        infoTab.SetBaseInfo(famInfo, famUserList, attendInfo, weekInfoList);
        // The local famInfo is replaced before the owner is told, so tabs opened later read the
        // updated fam_lvl.
        infoTab.SetModifyListener((pInfo) => {
            ModifyFamInfo(pInfo);

            if(onModifyFamInfoCallback != null) {
                onModifyFamInfoCallback(pInfo);
            }
        });
        infoTab.SetRefreshUserListListener(() => {
            if(onRefreshUserListCallback != null) {
                onRefreshUserListCallback();
            }
        });
    }

    void OnOpenEffcet() {
        UISceneController.Instance.TCPLoader(true);
        // The tab switches only when the error code is OK and the effect info, its buff and the
        // mission are all non-null; otherwise the current tab stays shown.
        NetManager.ReqFamEffectInfo((errCode, pFamEffectInfo, pFamMission) => {
            UISceneController.Instance.TCPLoader(false);
            if(ErrorCode.OK == errCode) {

                if(pFamEffectInfo != null && pFamEffectInfo.buff != null
                    && pFamMission != null) {

                    nowTab = Tab.Effect;
                    UpdateTabBtnSprite();
                    UpdatePanel();


                    // This reads the cached famInfo, so SetData must have supplied it.
                    effectTab.InitData(famInfo.fam_lvl, pFamEffectInfo, pFamMission);
                }
            }
            else {
                UISceneController.Instance.TCPLoader(false);
                ShowErrorCode(errCode);
                if(ErrorCode.ERROR_FAM_NOT_JOIN == errCode) {
                    OnRefresh();
                }
            }
        });
    }
    void OnOpenFamHistory() {
        UISceneController.Instance.TCPLoader(true);
        NetManager.ReqInqueryHistoryFam((errCode, pList) => {
            UISceneController.Instance.TCPLoader(false);
            if(ErrorCode.OK == errCode) {
                nowTab = Tab.History;
                UpdateTabBtnSprite();
                UpdatePanel();

                historyTab.InitData(pList);
            }
            else {
                ShowErrorCode(errCode);
                if(ErrorCode.ERROR_FAM_NOT_JOIN == errCode) {
                    OnRefresh();
                }
            }
        });
    }
    void OnOpenFamSupport() {
        UISceneController.Instance.TCPLoader(true);
        // Support and Store send the same request, told apart only by SupportType.a or
        // SupportType.s.
        NetManager.ReqInQuerySupplyFam(SupportType.a, (pErrCode, pSupportList) => {
            UISceneController.Instance.TCPLoader(false);
            if(ErrorCode.OK == pErrCode) {
                nowTab = Tab.Support;
                UpdateTabBtnSprite();
                UpdatePanel();

                supportTab.InitData(famInfo.fam_lvl, pSupportList);
            }
            else {
                ShowErrorCode(pErrCode);
                if(ErrorCode.ERROR_FAM_NOT_JOIN == pErrCode) {
                    OnRefresh();
                }
            }
        });
    }
    void OnOpenFamStore() {
        UISceneController.Instance.TCPLoader(true);
        NetManager.ReqInQuerySupplyFam(SupportType.s, (pErrCode, pSupportList) => {
            UISceneController.Instance.TCPLoader(false);
            if(ErrorCode.OK == pErrCode) {
                nowTab = Tab.Store;
                UpdateTabBtnSprite();
                UpdatePanel();

                // The store level is taken from the first entry. If the list is empty, the Store
                // panel is still shown but storeTab is not initialised.
                if(pSupportList.Count > 0) {
                    storeTab.InitData(pSupportList[0].lvl);
                }
            }
            else {
                ShowErrorCode(pErrCode);
                if(ErrorCode.ERROR_FAM_NOT_JOIN == pErrCode) {
                    OnRefresh();
                }
            }
        });
    }

    void OnOpenFamMessageBoard() {
        UISceneController.Instance.TCPLoader(true);
        // The loader stays on across both chained requests and is turned off either in the inner
        // callback or when the first request fails.
        NetManager.ReqFamMessageBoardNotice((pNoticeErrCode, pNoticeList) => {
            if(ErrorCode.OK == pNoticeErrCode) {
                NetManager.ReqFamMessageBoardPost(0, (pPostErrCode, pPostList) => {
                    UISceneController.Instance.TCPLoader(false);
                    if(ErrorCode.OK == pPostErrCode) {
                        PopupManager.Instance.OpenPopup<PopFamMessageBoard>();
                        // The popup is fetched back as the current popup, and it is filled in only
                        // if that lookup returns one.
                        PopFamMessageBoard msgBoard = PopupManager.Instance.GetCurrentPopup<PopFamMessageBoard>();

                        if(msgBoard != null) {
                            msgBoard.InitData(pNoticeList, pPostList);
                        }

                        // Once the board has been shown, the new-post badge is hidden whatever
                        // fam_notice holds.
                        UpdateNewFlag(false);
                        
                    }
                    else {
                        ShowErrorCode(pPostErrCode);
                    }
                });
                
            }
            else {
                UISceneController.Instance.TCPLoader(false);
                ShowErrorCode(pNoticeErrCode);
            }
        });
    }

    void UpdateTabBtnSprite() {
        for(int i = 0; i < btnTabs.Length; i++) {
            bool isSelTab = (i == (int)nowTab);
            // The selected tab gets the green background and every other tab gets the blue one.
            btnTabs[i].GetComponent<Image>().sprite = SprRefer.Instance.GetButtonBg((isSelTab) ? SprRefer.BUTTON_BG.GREEN : SprRefer.BUTTON_BG.BLUE);
        }
    }

    void UpdatePanel() {
        // The sort dropdown is closed on every tab change so it does not stay open over a panel
        // that is now hidden.
        infoTab.dropSort.Hide();

        for(int i = 0; i < panelFamTab.Length; i++) {
            bool isSel = (i == (int)nowTab);
            // Only the panel whose index equals nowTab stays active.
            panelFamTab[i].SetActive(isSel);

            if((Tab)i == Tab.Info && isSel) {
                infoTab.dropSort.Hide();
            }
        }
    }

    void ModifyFamInfo(FamInfo pInfo) {
        famInfo = pInfo;
    }
    void OnRefresh() {
        // Only the event is sent here; whoever listens for REFRESH_FAM_INFO decides what to
        // reload.
        CustomEventManager.DispatchEvent(CustomEvt.REFRESH_FAM_INFO);
    }

    void ShowCommingSoon() {
        // Shows a confirm alert with the common_comingsoon UI text.
        UISceneController.Instance.AlertBox(new AlertBox.AlertParam(AlertBox.AlertType.CONFIRM, new Vector2(700.0f, 400.0f), NetTable.GetUITxt("common_comingsoon"), 32));
    }

    void ShowErrorCode(ErrorCode errCode) {
        // The error enum's name is used as the system text key, so each ErrorCode needs a matching
        // text entry.
        UISceneController.Instance.AlertBox(new AlertBox.AlertParam(AlertBox.AlertType.CONFIRM, new Vector2(700.0f, 400.0f), NetTable.GetSystemTxt(errCode.ToString()), 32));
    }
}
