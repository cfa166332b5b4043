/*
 * Drives a popup for saved outfits and per-gender wish lists. The player can browse, preview,
 * save, overwrite, wear and delete outfits, and can view, delete, buy or gift wish-list items.
 * OnEnter sets up the camera, the avatar viewer and all button listeners, then a caller passes the
 * worn costume list to InitData, which loads outfits from NetManager.invenCodies and forces the My
 * tab. Tab changes, outfit touches, wish-item touches and cancels all reach PreviewCoordi, which
 * pushes a seven-entry part list in w, x, y, z, f, a, b order into the avatar viewer and then
 * refreshes the wear and delete buttons. nowEquipCodiSlot holds the selected outfit, with -1
 * meaning none. Save and delete calls publish coordiList back to NetManager.invenCodies on success
 * and then refresh the outfit grid.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using GameLib;

public class PopMyCoordi : UIBasePopup
{
    public enum RequestType
    {
        EQUIP,
        REMOVE,
    }

    /// <summary>
    /// 코디 상태
    /// </summary>
    public enum CoordiState
    {
        REGISTERED, // 등록됨
        EMPTY, // 비어있음
        LOCK, // 잠김
    }

    /// <summary>
    /// 탭
    /// </summary>
    public enum Tab
    {
        /// <summary>
        /// Each value is also a button index: SetInteraction casts button index i to Tab, and
        /// UpdateTabStatus compares (int)nowTab to i, so btnTabs must be ordered My, Female, Male.
        /// </summary>
        My,
        Female,
        Male
    }

    #region delegate

    /// <summary>
    /// These are the callback shapes the child grids and the avatar viewer call back into;
    /// SetInteraction and OnEnter bind each constructed one to a handler of this popup.
    /// </summary>
    public delegate void OnTouchCoordiCallback(NetData.Codi coordi);
    public delegate void OnTouchSlotCallback(UIHelper.PartsCostume pParts, AvatarCostumeParam pParam);
    public delegate void OnTouchWishListCallback(GameConfiguration.WishItem pItem);

    public delegate void OnSaveCoordiCallback(int pSlotNum);
    public delegate void OnEquipItemCallback(bool bEquip, AvatarCostumeParam pParam);
    public delegate void OnBuyItemCallback(AvatarCostumeParam pParam);

    #endregion delegate

    /// <summary>
    /// Assigned from Main.Instance in OnEnter; OnLeave uses it to restore the camera, so OnLeave
    /// relies on OnEnter having run first.
    /// </summary>
    public Main mainScript;

    public ExtendAvatarCoordi avatarViewer = null; // 아바타뷰어 스크립트

    public ExtendScrollMyCoordi gridCoordi = null; // 그리드 스크립트 : 내 코디
    public ExtendScrollCoordiCostume gridCostume = null; // 그리드 스크립트 : 코스튬
    public ExtendScrollWishList gridWishList = null; // 그리드 스크립트 : 갖고 싶어요 코디

    public Sprite sprEnable = null; // 탭 활성화 이미지
    public Sprite sprEnablePurple = null; // 탭 활성화 이미지
    public Sprite sprDisable = null; // 탭 비활성화 이미지

    public Button[] btnTabs = null; // 탭 버튼
    public Button btnClose = null; // 닫기 버튼
    public Button btnEquip = null; // 착용 버튼
    public Button btnRemove = null; // 벗기 버튼
    public Button btnChange = null; // 변경 버튼
    public Button btnCancel = null; // 취소 버튼
    public Button btnDelWishList = null; // 삭제 버튼
    public Button btnBuyWishList = null; // 전체구매 버튼
    public Button btnGiftWishList = null; // 선물하기 버튼

    public Text txtCount = null; // 카운트 텍스트
    public Text txtDesc = null; // 설명 텍스트

    public GameObject objGridCostume = null; // 코스튬 그리드 오브젝트
    public GameObject objGridCoordi = null; // 내 코디 그리드 오브젝트
    public GameObject objGridWishList = null; // 갖고 싶어요 코디 그리드 오브젝트
    public AvatarBackground avatarBg = null; // 아바타 배경 스크립트

    /// <summary>
    /// Saved outfits, each found by its slot number. RefreshData points this at the
    /// NetManager.invenCodies list object itself, while DeleteCody swaps in a copy and then
    /// publishes that copy back.
    /// </summary>
    private List<NetData.Codi> coordiList = null;
    /// <summary>
    /// Worn costume ids in w, x, y, z, f, a, b order, with empty entries for unworn parts;
    /// SendRegisterCodyData reads indices 0 to 6 directly, so at least seven entries are expected.
    /// </summary>
    private List<string> nowEquippedList;
    private Tab nowTab = Tab.My;
    /// <summary>
    /// Slot of the outfit being previewed, or -1 while the avatar shows the worn costumes; the
    /// delete button, slot touches and viewer slot mode all check for -1.
    /// </summary>
    private int nowEquipCodiSlot = -1;
    /// <summary>
    /// Slot picked in OnSaveCoordi for a new outfit; it is held across the name dialog and the
    /// server call, then reset to -1 after success.
    /// </summary>
    private int regSlotNum = -1;
    /// <summary>
    /// Part whose costume grid is shown in slot mode; OnTouchCostumeSlot ignores a repeat touch on
    /// this same part while in that mode.
    /// </summary>
    private UIHelper.PartsCostume strViewParts = UIHelper.PartsCostume.w;

    /// <summary>
    /// Within the My tab, true shows the outfit grid and false shows the costume grid for
    /// strViewParts.
    /// </summary>
    private bool bShowCoordiList = true;
    /// <summary>
    /// True when at least one worn entry is non-empty; this value is passed to the outfit grid with
    /// every SetCondition call.
    /// </summary>
    private bool bRegisterable = false;
    private bool bBuyCostume = false; // 코스트 구매 완료 체크

    private GameConfiguration.WishItem wishItem = null;

    /// <summary>
    /// OnLeave reads this to choose between the costume refresh event and reactivating the costume
    /// page; OnEnter resets it to false.
    /// </summary>
    public bool CompleteBuyCostume
    {
        get { return bBuyCostume; }
        set { bBuyCostume = value; }
    }

    /// <summary>
    /// 코디 구하기
    /// </summary>
    /// <param name="pSlot">찾을 코디 슬롯</param>
    /// <returns>코디</returns>
    private NetData.Codi GetCodi(int pSlot)
    {
        // Linear scan that returns the first outfit whose slot matches, or null; an input of -1
        // returns null unless some outfit has slot -1.
        int i = 0;
        while (i < coordiList.Count)
        {
            if (coordiList[i].slot == pSlot)
                return coordiList[i];
            i++;
        }

        return null;
    }

    /// <summary>
    /// Runs when the popup opens. It moves the 3D camera to overlay depth, hooks slot touches on
    /// the avatar viewer, clears the purchase flag and the selection state, and binds listeners;
    /// outfit data is loaded later by InitData.
    /// </summary>
    public override void OnEnter()
    {
        mainScript = Main.Instance;
        mainScript.SetActiveCam3dFromPopEnter(UIHelper.Cam3dDepth.OVERLAYPOP, 0, 0, -21.075f);

        avatarViewer.OnEnter();
        avatarViewer.SetTouchSlotListener(new OnTouchSlotCallback(OnTouchCostumeSlot));

        bBuyCostume = false;

        avatarBg.SetData(NetManager.user.deco.r, true, true);

        nowEquipCodiSlot = -1;
        regSlotNum = -1;
        bRegisterable = false;

        SetInteraction();
    }

    /// <summary>
    /// Each button gets RemoveAllListeners before AddListener, so opening the popup again does not
    /// stack duplicate handlers.
    /// </summary>
    private void SetInteraction()
    {
        for (int i = 0; i < btnTabs.Length; i++)
        {
            // The tab is copied into a local so each lambda captures its own value; capturing the
            // loop variable i would give every button the final value of i.
            Tab pTab = (Tab)i;
            btnTabs[i].onClick.RemoveAllListeners();
            btnTabs[i].onClick.AddListener(() => UpdateTab(pTab));
        }

        gridCoordi.SetTouchListener(new OnTouchCoordiCallback(OnPreviewCoordi));

        gridCoordi.SetSaveListener(new OnSaveCoordiCallback(OnSaveCoordi));
        btnEquip.onClick.RemoveAllListeners();
        btnEquip.onClick.AddListener(EquipCody);
        btnRemove.onClick.RemoveAllListeners();

        btnRemove.onClick.AddListener(DeleteCody);
        btnCancel.onClick.RemoveAllListeners();
        btnCancel.onClick.AddListener(OnExitChange);
        btnChange.onClick.RemoveAllListeners();
        // The lambda reads nowEquipCodiSlot when the button is clicked, not when it is bound, so
        // it always uses the current selection.
        btnChange.onClick.AddListener(delegate ()
        {
            OnUpdateCoordi(nowEquipCodiSlot);
        });
        btnClose.onClick.RemoveAllListeners();
        btnClose.onClick.AddListener(SingletonWithMono<PopupManager>.Instance.ClosePopup);
        btnDelWishList.onClick.RemoveAllListeners();
        btnDelWishList.onClick.AddListener(OnDeleteWishList);
        btnGiftWishList.onClick.RemoveAllListeners();

        btnGiftWishList.onClick.AddListener(OnGiftWishList);
        btnBuyWishList.onClick.RemoveAllListeners();
        btnBuyWishList.onClick.AddListener(OnBuyWishList);

        gridCostume.SetEquipListener(new OnEquipItemCallback(OnEquipCostume));

        gridCostume.SetBuyListener(new OnBuyItemCallback(OnBuyCostume));
        gridWishList.SetTouchSlotListener(OnPreviewWishList);
    }

    public override void OnLeave()
    {
        // When the popup object is inactive in the hierarchy, none of the viewer, camera, base or
        // event steps run.
        if (!gameObject.activeInHierarchy)
            return;

        avatarViewer.OnLeave();
        mainScript.SetActiveCam3dFromPopLeave(true, 0, 0, -8.43f); // 캠 세팅 원래값으로 되돌림

        base.OnLeave();
        if (bBuyCostume)
        { // 코스튬 구매 시에 코디코스튬 리스트를 다시 리프레쉬해줘야 구매한 코디가 등록됨
            CustomEventManager.DispatchEvent(CustomEvt.REFRESH_OWN_COSTUME_LIST);
        }
        else
        {
            // Reactivates the costume page, reversing the ACTIVE_COSTUME_PAGE false that
            // RefreshData dispatched.
            CustomEventManager.DispatchEvent(CustomEvt.ACTIVE_COSTUME_PAGE, true);
        }
    }

    /// <summary>
    /// 초기화
    /// </summary>
    /// <param name="nowEquipList">현재 착용중인 코스튬 리스트</param>
    public void InitData(List<string> nowEquipList)
    {
        // Selection and pending registration are cleared before loading, so each InitData starts
        // with no outfit selected.
        nowEquipCodiSlot = -1;
        regSlotNum = -1;
        bRegisterable = false;

        RefreshData(nowEquipList);
    }

    /// <summary>
    /// Data 다시 불러옴
    /// </summary>
    /// <param name="nowEquipList">현재 착용중인 코스튬 리스트</param>
    private void RefreshData(List<string> nowEquipList)
    {
        // The caller's list is kept by reference; EquipCody later replaces the reference instead
        // of editing the list.
        nowEquippedList = nowEquipList;
        // This is the same list object as NetManager.invenCodies, so in-place edits through
        // coordiList show up there too.
        coordiList = NetManager.invenCodies;
        // 내 코디 데이터 갱신
        CustomEventManager.DispatchEvent(CustomEvt.ACTIVE_COSTUME_PAGE, false); // 카메라 위치변경

        // Must run after nowEquippedList is assigned because it reads it; the forced My-tab update
        // that follows rebuilds the grid even when My is already the current tab.
        CheckRegisterable();

        // 탭
        UpdateTab(PopMyCoordi.Tab.My, true);
    }

    /// <summary>
    /// 탭 업데이트
    /// </summary>
    /// <param name="pTab">탭</param>
    private void UpdateTab(Tab pTab, bool pEnforce = false)
    {
        // A click on the tab that is already open is ignored unless pEnforce is set, as it is in
        // RefreshData.
        if (!pEnforce && nowTab == pTab)
            return;

        nowTab = pTab;

        // Switching tabs drops the wish selection and the outfit selection, so previews and
        // buttons start neutral in the new tab.
        wishItem = null;
        nowEquipCodiSlot = -1;

        UpdateTabStatus();
        switch (nowTab)
        {
            case Tab.My:
                UpdateMyCoordi();
                break;

            case Tab.Female:
                // The gender strings come from the Gender enum names; OnDeleteWishList and
                // OnGiftWishList rebuild the same single letter from the tab name.
                UpdateWishList(UIHelper.Gender.f.ToString());
                break;

            case Tab.Male:
                UpdateWishList(UIHelper.Gender.m.ToString());
                break;
        }

        // Runs last because it reads bShowCoordiList, which UpdateMyCoordi has just set.
        UpdateDesc();
    }

    /// <summary>
    /// 탭 버튼 및 텍스트 상태 업데이트
    /// </summary>
    private void UpdateTabStatus()
    {
        int idx = (int)nowTab;
        bool bMyCoordi = nowTab == Tab.My; // 내 코디인지 체크

        // 탭 버튼 상태 0:활성 1:비활성
        for (int i = 0; i < btnTabs.Length; i++)
            btnTabs[i].GetComponent<Image>().sprite = i == idx ? sprEnable : sprDisable;

        // 상태값에 따른 그리드 활성화
        objGridCoordi.SetActive(bMyCoordi && bShowCoordiList);
        // The outfit grid and the costume grid share the My tab and exclude each other through
        // bShowCoordiList; the wish-list grid shows on either gender tab.
        objGridCostume.SetActive(bMyCoordi && !bShowCoordiList);
        objGridWishList.SetActive(!bMyCoordi);
    }

    /// <summary>
    /// 내 코디 업데이트
    /// </summary>
    private void UpdateMyCoordi()
    {
        // Every entry into the My tab returns to list mode. Avatar touch is allowed only with a
        // selection, and UpdateTab has just reset nowEquipCodiSlot to -1, so false is passed here
        // when coming from UpdateTab.
        UpdateViewMode(true);
        InitAvatarView(true, !(nowEquipCodiSlot == -1));
        gridCoordi.SetSelectedID(nowEquipCodiSlot);
        gridCoordi.SetCondition(bRegisterable, coordiList);
        gridCoordi.Init(true);
    }

    /// <summary>
    /// 갖고 싶어요 업데이트
    /// </summary>
    private void UpdateWishList(string pGender)
    {
        // bSelf is true only when the tab gender equals the player's sex string, for example sex f
        // on the Female tab. Only then is the player's own avatar loaded and the buy-all button
        // enabled.
        bool bSelf = NetManager.user.sex.Equals(pGender);
        InitAvatarView(bSelf, false);
        // Clears any wish selection and shows the avatar with all seven parts empty.
        OnPreviewWishList(null);
        btnBuyWishList.enabled = bSelf;
        // The buy-all button is greyed for the other gender, matching the gender check in
        // OnBuyWishList.
        btnBuyWishList.GetComponent<Image>().sprite = !bSelf ? sprDisable : sprEnablePurple;
        btnBuyWishList.GetComponentInChildren<Text>().color = !bSelf ? Color.gray : Color.white;
        gridWishList.SetCondition(pGender);
        gridWishList.Init(true);
    }

    /// <summary>
    /// 보기 모드 변경
    /// </summary>
    /// <param name="pShowCoordi">코디보기 여부</param>
    private void UpdateViewMode(bool pShowCoordi)
    {
        bShowCoordiList = pShowCoordi;
        // Refreshes the tab buttons and grid visibility right away, so a mode change takes effect
        // without a tab switch.
        UpdateTabStatus();
    }

    /// <summary>
    /// 설명 및 카운트 텍스트 변경
    /// </summary>
    private void UpdateDesc()
    {
        switch (nowTab)
        {
            case PopMyCoordi.Tab.My:
                // 리스트 view
                if (bShowCoordiList)
                {
                    txtDesc.text = NetTable.GetUITxt("costume_mycodi_list");
                    // Shows the number of saved outfits against NetManager.vipStatus.cody,
                    // formatted with the myinfo_energy text.
                    txtCount.text = string.Format(NetTable.GetUITxt("myinfo_energy"), NetManager.invenCodies.Count, NetManager.vipStatus.cody);
                }
                else
                {
                    // 슬롯 모드
                    switch (strViewParts)
                    {
                        case UIHelper.PartsCostume.w: // 헤어
                            txtDesc.text = NetTable.GetUITxt("mycodi_hair");
                            break;
                        case UIHelper.PartsCostume.f: // 얼굴
                            txtDesc.text = NetTable.GetUITxt("mycodi_face");
                            break;
                        case UIHelper.PartsCostume.a: // 손
                            txtDesc.text = NetTable.GetUITxt("mycodi_hand");
                            break;
                        case UIHelper.PartsCostume.b: // 배경
                            txtDesc.text = NetTable.GetUITxt("mycodi_back");
                            break;
                        // Parts x, y and z each get their own text; any other part value leaves
                        // txtDesc as it was.
                        default: // 상의 하의 신발
                            if (strViewParts == UIHelper.PartsCostume.x)
                                txtDesc.text = NetTable.GetUITxt("mycodi_jarket");
                            else if (strViewParts == UIHelper.PartsCostume.y)
                                txtDesc.text = NetTable.GetUITxt("mycodi_pants");
                            else if (strViewParts == UIHelper.PartsCostume.z)
                                txtDesc.text = NetTable.GetUITxt("mycodi_shoes");
                            break;
                    }
                    // N종
                    txtCount.text = string.Format(NetTable.GetUITxt("common_number3"), gridCostume.ItemCount);
                }
                break;

            case Tab.Female:
                txtDesc.text = NetTable.GetUITxt("wanthave_female");
                // Shows the stored wish items for this gender against
                // GameConfiguration.MAX_ALLOW_WISHLIST.
                txtCount.text = string.Format(NetTable.GetUITxt("myinfo_energy"),
                    GameConfiguration.Instance.GetWishListCount(UIHelper.Gender.f.ToString()), GameConfiguration.MAX_ALLOW_WISHLIST);
                break;

            case Tab.Male:
                txtDesc.text = NetTable.GetUITxt("wanthave_male");
                txtCount.text = string.Format(NetTable.GetUITxt("myinfo_energy"),
                    GameConfiguration.Instance.GetWishListCount(UIHelper.Gender.m.ToString()), GameConfiguration.MAX_ALLOW_WISHLIST);
                break;
        }
    }

    /// <summary>
    /// 등록이 가능한지 체크
    /// </summary>
    private void CheckRegisterable()
    {
        // Becomes true at the first non-empty worn entry; an empty list or all-empty entries leave
        // it false, and that false is handed to the outfit grid.
        bRegisterable = false;
        for (int i = 0; i < nowEquippedList.Count; i++)
        {
            if (string.IsNullOrEmpty(nowEquippedList[i]))
                continue;

            bRegisterable = true;
            break;
        }
    }

    /// <summary>
    /// 착용아이템의 장착 여부 체크
    /// </summary>
    /// <param name="pList">확인할 코스튬리스트</param>
    /// <returns>true:장착 가능, false:장착 불가</returns>
    private bool CheckEquipAble(List<string> pList)
    {
        // Returns false at the first non-empty id that GetCostumesID cannot find; empty entries
        // are skipped, so an all-empty list counts as wearable.
        for (int i = 0; i < pList.Count; i++)
        {
            if (!string.IsNullOrEmpty(pList[i]) && NetManager.invenCostume.GetCostumesID(pList[i]) == null)
                return false;
        }
        return true;
    }

    /// <summary>
    /// 코디 프리뷰 체크
    /// </summary>
    /// <param name="coordi">프리뷰할 코디</param>
    private void OnPreviewCoordi(NetData.Codi coordi)
    {
        // Touching a different outfit selects and previews it. Touching the selected outfit again
        // deselects it to -1 and restores the worn costumes.
        if (nowEquipCodiSlot == -1 || nowEquipCodiSlot != coordi.slot)
        {
            nowEquipCodiSlot = coordi.slot;
            // The parts are listed in w, x, y, z, f, a, b order, which is the order PreviewCoordi
            // and the SaveCody calls use.
            List<string> coordiEquippedList = new List<string>(new string[7] { coordi.w, coordi.x, coordi.y, coordi.z, coordi.f, coordi.a, coordi.b });
            PreviewCoordi(true, coordiEquippedList);
        }
        else
        {
            nowEquipCodiSlot = -1;
            PreviewCoordi(true, nowEquippedList);
        }

        gridCoordi.SetSelectedID(nowEquipCodiSlot);
    }

    private void EquipCody()
    {
        NetData.Codi coordi = GetCodi(nowEquipCodiSlot);
        // Asks for confirmation, naming the selected outfit, before it is worn.
        string strMsg = string.Format(NetTable.GetUITxt("costume_mycodi_confirmwear"), coordi.cody_nm);

        UISceneController.Instance.AlertBox(new AlertBox.AlertParam(AlertBox.AlertType.SELECTABLE, new Vector2(700f, 400f), strMsg, 32, "message_btn_confirm", "message_btn_cancel"), delegate (AlertBox.UserSelect select) {
            if (select == AlertBox.UserSelect.OK)
            {
                List<string> coordiEquippedList = new List<string>(new string[7] { coordi.w, coordi.x, coordi.y, coordi.z, coordi.f, coordi.a, coordi.b });
                // The outfit's parts replace the worn list, so later deselects, cancels and
                // registrations use them; the same list object is then sent with
                // EQUIP_ALL_COSTUME.
                nowEquippedList = coordiEquippedList;
                CustomEventManager.DispatchEvent(CustomEvt.EQUIP_ALL_COSTUME, nowEquippedList);
            }
        });
    }

    /// <summary>
    /// 코디 삭제
    /// </summary>
    private void DeleteCody()
    {
        NetData.Codi coordi = GetCodi(nowEquipCodiSlot);
        string strMsg = string.Format(NetTable.GetUITxt("costume_mycodi_confirmdel"), coordi.cody_nm);

        UISceneController.Instance.AlertBox(new AlertBox.AlertParam(AlertBox.AlertType.SELECTABLE, new Vector2(700f, 400f), strMsg, 32, "message_btn_confirm", "message_btn_cancel"), delegate (AlertBox.UserSelect select) {
            if (select == AlertBox.UserSelect.OK)
            {
                // The loader stays visible during the request and is hidden at the start of the
                // callback, before either the success or the error path runs.
                UISceneController.Instance.TCPLoader(true);
                NetManager.DeleteCody(nowEquipCodiSlot, delegate (NetManager.ErrorCode errCode)
                {
                    UISceneController.Instance.TCPLoader(false);

                    if (errCode == NetManager.ErrorCode.SUCCESS)
                    {
                        // Works on a copy of the shared list and assigns it back to
                        // NetManager.invenCodies, so the removal reaches the shared data.
                        coordiList = new List<NetData.Codi>(NetManager.invenCodies);

                        // 메모리에서 제거
                        int idx = coordiList.Count - 1;
                        while (0 <= idx)
                        {
                            if (coordiList[idx].slot == nowEquipCodiSlot)
                            {
                                coordiList.Remove(coordiList[idx]);
                                NetManager.invenCodies = coordiList; // 로컬 활확성 해쥬자.
                            }
                            idx--;
                        }

                        // The count text is updated first, then the selection is cleared and the
                        // avatar goes back to the worn costumes.
                        UpdateDesc();
                        nowEquipCodiSlot = -1;
                        PreviewCoordi(true, nowEquippedList);
                        gridCoordi.SetSelectedID(nowEquipCodiSlot);
                        gridCoordi.SetCondition(bRegisterable, coordiList);
                        gridCoordi.UpdateItems();
                    }
                    else
                    {
                        ShowErrCode(errCode);
                    }

                });
            }
        });
    }

    /// <summary>
    /// 코디 업데이트
    /// </summary>
    /// <param name="pSlotNum">슬롯번호</param>
    private void OnUpdateCoordi(int pSlotNum)
    {
        // The change button calls this with the selected slot; it returns without action when no
        // outfit has that slot, for example -1.
        NetData.Codi coord = GetCodi(pSlotNum);
        if (coord == null)
            return;

        // Edits the entry in place inside coordiList, which may be the same list object as
        // NetManager.invenCodies. The fields are overwritten before the server call, so on failure
        // the previous values are put back.
        int idx = coordiList.IndexOf(coord);
        if (-1 < idx)
        {
            // 아바타 뷰어 값을 코디 데이터에 복제
            List<string> equipList = avatarViewer.GetEquipItemList();
            // Snapshot of the saved parts, used to restore the outfit if the save fails.
            string[] prevParts = new string[7] { coord.w, coord.x, coord.y, coord.z, coord.f, coord.a, coord.b };
            coordiList[idx].w = equipList[0];
            coordiList[idx].x = equipList[1];
            coordiList[idx].y = equipList[2];
            coordiList[idx].z = equipList[3];
            coordiList[idx].f = equipList[4];
            coordiList[idx].a = equipList[5];
            coordiList[idx].b = equipList[6];

            UISceneController.Instance.TCPLoader(true);
            NetManager.SaveCody(coordiList[idx].slot, coordiList[idx].cody_nm, coordiList[idx].w, coordiList[idx].x, coordiList[idx].y, coordiList[idx].z,
                                    coordiList[idx].f, coordiList[idx].a, coordiList[idx].b, delegate (NetManager.ErrorCode errCode)
                                    {
                                        if (errCode == NetManager.ErrorCode.SUCCESS)
                                        {
                                            NetManager.invenCodies = coordiList;
                                        }
                                        UISceneController.Instance.TCPLoader(false);

                                        if (errCode == NetManager.ErrorCode.SUCCESS)
                                        {
                                            // OnExitChange leaves slot mode and previews the
                                            // outfit again from its updated fields, so the avatar
                                            // matches what was saved.
                                            OnExitChange();
                                            gridCoordi.SetSelectedID(nowEquipCodiSlot);
                                            gridCoordi.SetCondition(bRegisterable, coordiList);
                                            gridCoordi.UpdateItems();
                                        }
                                        else
                                        {
                                            // Restores the snapshot on coord, which is the same
                                            // object as coordiList[idx] and so may also sit in
                                            // NetManager.invenCodies.
                                            coord.w = prevParts[0];
                                            coord.x = prevParts[1];
                                            coord.y = prevParts[2];
                                            coord.z = prevParts[3];
                                            coord.f = prevParts[4];
                                            coord.a = prevParts[5];
                                            coord.b = prevParts[6];
                                            ShowErrCode(errCode);
                                        }

                                    });
        }
    }

    /// <summary>
    /// 코디 등록 요청
    /// </summary>
    /// <param name="pCoordiName"></param>
    private void SendRegisterCodyData(string pCoordiName)
    {
        // The name passes through the chat ban-word filter, and the filtered name is what gets
        // sent and stored locally.
        pCoordiName = FilterHelper.ReplaceBanword(pCoordiName, FilterHelper.FilterType.CHAT);

        UISceneController.Instance.TCPLoader(true);
        // The current worn parts are saved into slot regSlotNum.
        NetManager.SaveCody(regSlotNum, pCoordiName, nowEquippedList[0], nowEquippedList[1], nowEquippedList[2], nowEquippedList[3],
                                nowEquippedList[4], nowEquippedList[5], nowEquippedList[6], delegate (NetManager.ErrorCode errCode)
                                {
                                    UISceneController.Instance.TCPLoader(false);
                                    if (errCode == NetManager.ErrorCode.SUCCESS)
                                    {
                                        NetData.Codi coordi = new NetData.Codi();
                                        coordi.slot = regSlotNum;
                                        coordi.cody_nm = pCoordiName;
                                        // wearable is "y" only when every non-empty part is an
                                        // owned costume, as checked by CheckEquipAble.
                                        coordi.wearable = CheckEquipAble(nowEquippedList) ? "y" : "n";
                                        coordi.w = nowEquippedList[0];
                                        coordi.x = nowEquippedList[1];
                                        coordi.y = nowEquippedList[2];
                                        coordi.z = nowEquippedList[3];
                                        coordi.f = nowEquippedList[4];
                                        coordi.a = nowEquippedList[5];
                                        coordi.b = nowEquippedList[6];

                                        // The new outfit is appended locally and the list is
                                        // published, so no reload from the server is needed.
                                        coordiList.Add(coordi);
                                        NetManager.invenCodies = coordiList;
                                        UpdateDesc();

                                        // Selects the new outfit: unless its slot is already
                                        // selected, OnPreviewCoordi previews it and sets
                                        // nowEquipCodiSlot. regSlotNum must still hold the slot at
                                        // this point, so it is reset only afterwards.
                                        OnPreviewCoordi(GetCodi(regSlotNum));
                                        regSlotNum = -1;
                                        gridCoordi.SetSelectedID(nowEquipCodiSlot);
                                        gridCoordi.SetCondition(bRegisterable, coordiList);
                                        gridCoordi.UpdateItems();
                                    }
                                    else
                                    {
                                        ShowErrCode(errCode);
                                    }
                                });
    }

    /// <summary>
    /// 코디 저장하기
    /// </summary>
    /// <param name="slotNum">슬롯번호</param>
    private void OnSaveCoordi(int slotNum)
    {
        string msg = NetTable.GetUITxt("costume_mycodi_savecody");
        // Stored before the dialog opens, so SendRegisterCodyData can read it once a name is
        // entered.
        regSlotNum = slotNum;

        UISceneController.Instance.InputBox(20, new AlertBox.AlertParam(AlertBox.AlertType.IUPUT_FIELD, new Vector2(700f, 500f), msg, 32, "message_btn_confirm", "message_btn_cancel"), delegate (AlertBox.UserSelect userInput, string codyName) {
            if (userInput == AlertBox.UserSelect.OK)
            {
                // An empty name shows a notice and stops here; regSlotNum keeps its value until
                // the next save overwrites it.
                if (string.IsNullOrEmpty(codyName))
                {
                    UISceneController.Instance.AlertBox(new AlertBox.AlertParam(AlertBox.AlertType.CONFIRM, new Vector2(700f, 400f), NetTable.GetUITxt("common_taxt_null"), 32, "message_btn_confirm", "message_btn_cancel"), null);
                    return;
                }
                SendRegisterCodyData(codyName);
            }
        });
    }

    /// <summary>
    /// 코스튬 구매
    /// </summary>
    /// <param name="pParam"></param>
    private void OnBuyCostume(AvatarCostumeParam pParam)
    {
        // The avatar is hidden during the purchase flow. The callback passed to OnBuyItem shows it
        // again, resets the viewer to part w, refreshes the costume grid and updates the count
        // text.
        avatarViewer.AvatarActive(false);
        ShopHelper.CostumeShopParam item = new ShopHelper.CostumeShopParam(pParam, true);
        item.OnBuyItem(false, true, delegate ()
        {
            avatarViewer.SetMode(BaseAvatarWindow.Mode.Costume, UIHelper.PartsCostume.w);
            avatarViewer.AvatarActive(true);
            gridCostume.UpdateItems();
            UpdateDesc();
        });
    }

    /// <summary>
    /// 착용 버튼 클릭
    /// </summary>
    /// <param name="pParam">파츠 데이터</param>
    private void OnEquipCostume(bool pEquip, AvatarCostumeParam pParam)
    {
        // Null parameters are ignored.
        if (pParam == null)
            return;

        // Changes only the viewer; nothing is saved until the change button runs OnUpdateCoordi.
        avatarViewer.ChangeParts(pEquip, pParam.parts, pParam.costume_id, false);
        avatarViewer.UpdateSlots(nowTab == Tab.My && !(nowEquipCodiSlot == -1));
        CheckChangeable();
    }

    /// <summary>
    /// 코스튬 슬롯 터치 시 그리드 정보 갱신
    /// </summary>
    /// <param name="pParts">파츠</param>
    /// <param name="pParam">파츠 데이터</param>
    void OnTouchCostumeSlot(UIHelper.PartsCostume pParts, AvatarCostumeParam pParam)
    {
        // In slot mode, a second touch on the part already shown does nothing.
        if (!bShowCoordiList)
        {
            if (strViewParts == pParts)
                return;
        }

        // Slot touches act only when an outfit is selected; with -1 the avatar shows the worn
        // costumes, and this method returns without editing them.
        if (nowEquipCodiSlot == -1)
            return;

        strViewParts = pParts;
        UpdateViewMode(false);
        gridCostume.SetCondition(pParts, pParam);
        // A slot with no costume passes an empty string, so no grid item is selected.
        gridCostume.UpdateSelectedID(pParam != null ? pParam.costume_id : string.Empty);
        UpdateDesc();
        CheckChangeable();
    }

    /// <summary>
    /// 코디 변경 체크
    /// </summary>
    private void CheckChangeable()
    {
        // The change button is enabled only if some part is worn and some part differs from the
        // selected outfit's saved parts. With no outfit selected, the reference is seven empty
        // strings. Example: saved x is X1 and the viewer now has X2 at index 1, so both flags
        // become true.
        List<string> equipItems = avatarViewer.GetEquipItemList();
        NetData.Codi c = GetCodi(nowEquipCodiSlot);
        string[] origin = new string[7] { string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty };
        if (c != null)
        {
            origin = new string[7] { c.w, c.x, c.y, c.z, c.f, c.a, c.b };
        }

        bool bEquipped = false;
        bool bWearable = false;

        for (int i = 0; i < equipItems.Count; i++)
        {
            if (!bEquipped && !string.IsNullOrEmpty(equipItems[i]))
            {
                bEquipped = true;
            }
            if (!bWearable && !equipItems[i].Equals(origin[i]))
            {
                bWearable = true;
            }
        }

        btnChange.interactable = bEquipped && bWearable;
        btnChange.GetComponentInChildren<Text>().color = bEquipped && bWearable ? Color.white : Color.gray;
    }

    /// <summary>
    /// 취소 버튼 클릭시
    /// </summary>
    private void OnExitChange()
    {
        // Leaves slot mode and restores the saved parts of the selected outfit, dropping unsaved
        // edits, or the worn costumes when nothing is selected; no motion is played.
        UpdateViewMode(true);
        NetData.Codi coord = GetCodi(nowEquipCodiSlot);
        if (coord == null)
        {
            PreviewCoordi(false, nowEquippedList);
        }
        else
        {
            nowEquipCodiSlot = coord.slot;
            List<string> coordiEquippedList = new List<string>(new string[7] { coord.w, coord.x, coord.y, coord.z, coord.f, coord.a, coord.b });
            PreviewCoordi(false, coordiEquippedList);
        }
        UpdateDesc();
    }

    /// <summary>
    /// 갖고싶어요 프리뷰
    /// </summary>
    /// <param name="pItem">프리뷰할 갖고싶어요</param>
    private void OnPreviewWishList(GameConfiguration.WishItem pItem)
    {
        wishItem = pItem;
        bool pAdded = wishItem != null ? true : false;

        // A null item gives an avatar with seven blank parts.
        List<string> pList = !pAdded ? new List<string>(new string[] { string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty }) :
            new List<string>(new string[] { pItem.w, pItem.x, pItem.y, pItem.z, pItem.f, pItem.a, pItem.b });
        PreviewCoordi(true, pList);
    }

    /// <summary>
    /// 갖고싶어요 삭제
    /// </summary>
    private void OnDeleteWishList()
    {
        if (nowTab == Tab.My)
            return;

        if (wishItem == null)
            return;

        // Female gives f and Male gives m, the same strings UpdateTab gets from the Gender enum.
        string gender = nowTab.ToString().ToLower().Substring(0, 1);
        GameConfiguration.Instance.RemoveWishList(gender, wishItem.slotNum);

        gridWishList.SetCondition(gender);
        gridWishList.UpdateItems();
        UpdateDesc();

        // Clears the selection, so delete, gift and buy return early until another item is
        // touched.
        OnPreviewWishList(null);
    }

    /// <summary>
    /// 갖고싶어요 선물하기
    /// </summary>
    private void OnGiftWishList()
    {
        if (nowTab == Tab.My)
            return;

        if (wishItem == null)
            return;

        // The friends list is refreshed first; if that fails, an alert is shown and the gift flow
        // stops.
        NetManager.FriendsRefresh(delegate (NetManager.ErrorCode errCode) {
            if (errCode != NetManager.ErrorCode.SUCCESS)
            {
                UISceneController.Instance.AlertBox(AlertBox.AlertParam.alertParam_selectable_700_400.SetContentsBySystemKey(errCode.ToString()), null);
                return;
            }

            string gender = nowTab.ToString().ToLower().Substring(0, 1);

            ActivateAvatar(false);
            // The child popup picks a friend and hands the choice to ShowCofirmGiftWishList; the
            // second callback shows the avatar again on return.
            PopGiftFriend pop = SingletonWithMono<PopupManager>.Instance.OpenChildPopup<PopGiftFriend>();
            pop.InitCostumeData(gender, ShowCofirmGiftWishList, delegate ()
            {
                ActivateAvatar(true); // 돌아왔을때 다시 활성화시켜준다.
            });
        });
    }

    private void ShowCofirmGiftWishList(long pUserSeq, string pUserNick)
    {
        SingletonWithMono<PopupManager>.Instance.ClosePopup();

        List<string> pList = new List<string>(new string[] { wishItem.w, wishItem.x, wishItem.y, wishItem.z, wishItem.f, wishItem.a, wishItem.b });
        List<ShopHelper.CostumeShopParam> pItemList = GetShopItemList(pList);
        // When nothing is purchasable, only a notice is shown, and the avatar is not hidden.
        if (pItemList.Count == 0)
        {
            UISceneController.Instance.AlertBox(new AlertBox.AlertParam(AlertBox.AlertType.CONFIRM, new Vector2(700f, 400f), NetTable.GetUITxt("wanthave_giftnot"), 32, "message_btn_confirm", "message_btn_cancel"), null);
            return;
        }

        ActivateAvatar(false);
        PopBatchPurchase pop = SingletonWithMono<PopupManager>.Instance.OpenPopup<PopBatchPurchase>();
        // pUserSeq is passed as the recipient; OnBuyWishList passes -1 in this position.
        pop.InitData(PopBatchPurchase.CallType.Popup, PopBatchPurchase.Tab.EquipItems, pUserSeq, pItemList);
    }

    /// <summary>
    /// 갖고싶어요 전체구매
    /// </summary>
    private void OnBuyWishList()
    {
        if (nowTab == Tab.My)
            return;

        if (wishItem == null)
            return;

        // Buy-all works only for wish items whose gender equals the player's sex string.
        if (!NetManager.user.sex.Equals(wishItem.gender))
            return;

        List<string> pList = new List<string>(new string[] { wishItem.w, wishItem.x, wishItem.y, wishItem.z, wishItem.f, wishItem.a, wishItem.b });
        List<ShopHelper.CostumeShopParam> pItemList = GetShopItemList(pList);
        if (pItemList.Count == 0)
        {
            UISceneController.Instance.AlertBox(new AlertBox.AlertParam(AlertBox.AlertType.CONFIRM, new Vector2(700f, 400f), NetTable.GetUITxt("dress_notbuy"), 32, "message_btn_confirm", "message_btn_cancel"), null);
            return;
        }

        ActivateAvatar(false);
        PopBatchPurchase pop = SingletonWithMono<PopupManager>.Instance.OpenPopup<PopBatchPurchase>();
        pop.InitData(PopBatchPurchase.CallType.Popup, PopBatchPurchase.Tab.EquipItems, -1, pItemList);
    }

    /// <summary>
    /// 구매가 가능한 코스튬리스트를 구하는 함수
    /// </summary>
    /// <param name="pList">구할 리스트</param>
    /// <returns></returns>
    private List<ShopHelper.CostumeShopParam> GetShopItemList(List<string> pList)
    {
        // Keeps ids that have a costume entry, whose view passes ShopHelper.IsBuyAbleItem, and
        // whose grade is at most the player's grade. Empty ids are also looked up and are dropped
        // only when the lookup returns null.
        List<ShopHelper.CostumeShopParam> items = new List<ShopHelper.CostumeShopParam>();
        for (int i = 0; i < pList.Count; i++)
        {
            AvatarCostumeParam costume = NetTable.GetAvatarCostumeParam(pList[i]);
            if (costume == null)
            {
                continue;
            }
            if (ShopHelper.IsBuyAbleItem(costume.view))
            {
                ShopHelper.CostumeShopParam item = new ShopHelper.CostumeShopParam(costume, true);
                if (item != null && NetManager.user.grade >= item.grade)
                {
                    items.Add(item);
                }
            }
        }

        return items;
    }

    /// <summary>
    /// 아바타 활성화 처리
    /// </summary>
    /// <param name="pShow"></param>
    private void ActivateAvatar(bool pShow)
    {
        avatarViewer.AvatarActive(pShow);
    }

    /// <summary>
    /// 아바타뷰어 초기화
    /// </summary>
    /// <param name="pMyAvatar">내 코스튬 여부</param>
    private void InitAvatarView(bool pMyAvatar, bool pAllowTouch)
    {
        // Resets the viewer to costume mode on part w; for the player's own avatar it then applies
        // the worn costumes without motion.
        avatarViewer.SetAvatar(pMyAvatar, pAllowTouch);
        avatarViewer.SetMode(BaseAvatarWindow.Mode.Costume, UIHelper.PartsCostume.w);

        if (pMyAvatar)
            PreviewCoordi(false, nowEquippedList);
    }

    /// <summary>
    /// 코디 프리뷰
    /// </summary>
    /// <param name="bPlayMotion">모션 실행 여부</param>
    /// <param name="pList">착용 정보</param>
    private void PreviewCoordi(bool bPlayMotion, List<string> pList)
    {
        // List index i becomes part value i for indices 0 to 3 and i + 1 from index 4 on, so the
        // w, x, y, z, f, a, b order must line up with part values 0, 1, 2, 3, 5, 6, 7.
        for (int i = 0; i < pList.Count; i++)
        {
            UIHelper.PartsCostume pParts = (UIHelper.PartsCostume)i;
            if (i >= 4)
                pParts = (UIHelper.PartsCostume)(i + 1);

            // An empty or null id takes off that part instead of putting one on.
            bool isWearing = !string.IsNullOrEmpty(pList[i]);
            avatarViewer.ChangeParts(isWearing, pParts, pList[i], false);
        }

        // Slots are editable only on the My tab with a selected outfit, the same condition
        // OnEquipCostume uses.
        avatarViewer.UpdateSlots(nowTab == Tab.My && !(nowEquipCodiSlot == -1));
        UpdateBtns();
    }

    /// <summary>
    /// 착용 및 삭제 버튼 업데이트
    /// </summary>
    private void UpdateBtns()
    {
        bool bChangeable = true;
        // On the costume store page with an outfit selected, the wear button stays enabled; in
        // every other case the viewer's CheckBtnsStatus decides.
        if (UISceneController.Instance.current.DEFINE_PAGE != UISceneController.Page.MAIN_PAGE_COSTUME_STORE || nowEquipCodiSlot == -1)
            bChangeable = avatarViewer.CheckBtnsStatus(nowEquipCodiSlot);

        btnEquip.enabled = bChangeable;
        btnEquip.GetComponent<Image>().color = bChangeable ? Color.white : Color.gray;
        btnEquip.transform.Find("txtEquip").GetComponent<Text>().color = bChangeable ? Color.white : Color.gray;

        // Delete is enabled only while an outfit is selected.
        btnRemove.enabled = !(nowEquipCodiSlot == -1);
        btnRemove.transform.Find("txtRemove").GetComponent<Text>().color = !btnRemove.enabled ? Color.gray : Color.white;
        btnRemove.GetComponent<Image>().color = !btnRemove.enabled ? Color.gray : Color.white;
    }

    /// <summary>
    /// 에러코드 보여주기
    /// </summary>
    /// <param name="pErrCode"></param>
    private void ShowErrCode(NetManager.ErrorCode pErrCode)
    {
        // The error code's enum name is used as the system text key.
        string strMsg = NetTable.GetSystemTxt(pErrCode.ToString());
        UISceneController.Instance.AlertBox(new AlertBox.AlertParam(AlertBox.AlertType.CONFIRM, new Vector2(700f, 400f), strMsg, 32, "message_btn_confirm", "message_btn_cancel"), null);
    }
}
