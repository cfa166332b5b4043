/*
 * Runs a costume page with three views: an entry view with two buttons, a costume bag where owned
 * items are listed by tab, searched, sorted and tried on an avatar, and a reform room where ride
 * items are reinforced or taken apart. OnEnter first registers the custom event listeners and
 * button handlers (SetInteraction), then shows the entry buttons. The costume button opens the bag
 * only after the server enter request succeeds, while the reform button opens the room directly.
 * Both views rebuild myItemList from the costume inventory and filter it into grid or gridRide.
 * Reinforcing chains VehicleReinforce, CostumeRefresh and CostumePutonsRefresh, then plays a
 * coroutine animation. Leaving the bag with unsaved avatar changes prompts a save through
 * UpdateWearCostumes before the base leave runs.
 */
using System.Collections;
using System.Collections.Generic;

using GameLib;
using static GameLib.NetData;
using static GameLib.ShopHelper;
using static GameLib.UIHelper;

using UnityEngine;
using UnityEngine.UI;

/** MainUIBagCostume */
public class MainUIBagCostume : GameLib.UIBaseState {
    /// <summary>
    /// UpdateSubTabStatus puts this sprite on the Image of the tab button that matches nowTab, and
    /// sprDeselect on every other tab button.
    /// </summary>
    public Sprite sprSelect; ///< 선택 스프라이트
    public Sprite sprDeselect; ///< 비선택 스프라이트

    /// <summary>
    /// Copied into preve by OnLeave, but only when the page is left from the entry view, that is,
    /// when neither sub-view is open.
    /// </summary>
    public GameLib.UIBaseState prevPage; ///< 이전 상태

    public ExtendAvatarStore avatarViewer; ///< 아바타
    public ScrollRectFlip scrollRectFlip; ///< 스크롤 렉트

    /// <summary>
    /// The button at index i is bound to tab (PartsCostume)i, and UpdateSubTabStatus compares
    /// indices with (int)nowTab, so the array order must follow the enum order.
    /// </summary>
    public Button[] btnTabs; ///< 탭 버튼 목록
    public GameObject objOverlap; ///< 오버랩 오브젝트
    public GameObject objFound; ///< 찾기 오브젝트
    public GameObject objFoundCancel; ///< 찾기 취소 오브젝트
    /// <summary>
    /// Whether this or objReformRoom is active decides which sub-view is open. OnLeave, the
    /// EQUIP_COSTUME listener, UpdateTabEnforce and UpdateSelectID all branch on their activeSelf.
    /// </summary>
    public GameObject objCostumeBag;
    public GameObject objReformRoom;
    public Button btnReset; ///< 리셋 버튼
    public Button btnCoordi; ///< 코디층 버튼
    public Button btnFind; ///< 찾기 버튼
    public Button btnCostume;
    public Button btnReform;
    /// <summary>
    /// Grid of the costume bag; gridRide below is the ride grid used in the reform room.
    /// </summary>
    public ExtendScrollShopItem grid; ///< 상점 그리드
    public RectTransform objHighLight; ///< 선택 효과하이라이트
    public Dropdown dropDown; ///< 드랍다운
    public NInputFieldCtrl findInput; ///< 찾기 인풋필드

    public AvatarBackground avatarBg;
    public Main mainScript;
    /// <summary>
    /// Rebuilt from the inventory by UpdateMyItemList. It holds costumes only while isRinding is
    /// set, and also pets, boxes, effects, emoticons and motions otherwise.
    /// </summary>
    List<CostumeShopParam> myItemList = new List<CostumeShopParam>(); ///< 아이템 목록
    /// <summary>
    /// Set to w when the bag opens and to v when the reform room opens. It picks the grid filter,
    /// the avatar mode and the slot used for highlighting.
    /// </summary>
    PartsCostume nowTab; ///< 현재 탭
    ShopHelper.SortType nowSortType; ///< 현재 정렬 타입

    /// <summary>
    /// True while a search result is shown, which makes btnFind clear the search instead of running
    /// one.
    /// </summary>
    bool bFound; ///< 찾기 여부
    string strFind; ///< 찾기 문자열

    public ExtendScrollShopItem gridRide;
    /// <summary>
    /// Parallel to objSpannerDisable by index. UpdateReinforceSpannerImage fills the first
    /// reqSpannerCount slots and clears the rest.
    /// </summary>
    public RewardBase[] spannerBases;
    /// <summary>
    /// Only indices 1, 2 and 3 are used: 1 for an enabled info button, 2 for an enabled reinforce
    /// button, 3 for a disabled look.
    /// </summary>
    public Sprite[] sprButtons;
    public GameObject[] objSpannerDisable;
    /// <summary>
    /// Exactly one of objGradeUp, objGradeNonSelect and objGradeMax is shown. Up appears when
    /// materials are needed, NonSelect when none are needed and nothing is selected, and Max when
    /// none are needed but a ride is selected.
    /// </summary>
    public GameObject objGradeUp;
    public GameObject objGradeNonSelect;
    public GameObject objGradeMax;
    /// <summary>
    /// Blocks input from the reinforce response until the animation coroutine finishes, or until an
    /// error is shown.
    /// </summary>
    public GameObject objPrevent;
    public Text txtBefore;
    public Text txtAfter;
    public Text txtCost;
    public Text txtTakeApart;
    public Button btnTakeApart;
    public Button btnTakeApartCancel;
    public Button btnReinforce;
    public Button btnReinforceInfo;
    public Image imgReinforceBase;
    /// <summary>
    /// Point the material effects fly to during the reinforce animation.
    /// </summary>
    public RectTransform targetTransform;

    private RidingGradeParam nowGrade; //현재 등급
    private RidingGradeParam nextGrade; //다음 등급
    /// <summary>
    /// UpdateNowGrade always sets this to true, so UpdateReinforceInfo always recomputes the next
    /// grade and the panel.
    /// </summary>
    private bool bGradeChange; //등급을 바꾸었는가?
    private int reqSpannerCount; //재료 개수

    /// <summary>
    /// True in the reform room. It makes UpdateMyItemList collect costumes only and skip the tab
    /// and grid refresh.
    /// </summary>
    private bool isRinding;
    /// <summary>
    /// Cleared on enter and set by the first UpdateTab. A forced UpdateTab that runs before it is
    /// set skips UpdateAvatarSlot, because AvatarInit has already set the mode.
    /// </summary>
    private bool bEnterInit;

    /// <summary>
    /// Item ID of the ride chosen for reinforcement. An empty string means nothing is selected and
    /// the panel shows its non-select state.
    /// </summary>
    private string selectedVehicle; //자동차 주소
    /// <summary>
    /// Snapshot of selectedVehicle taken when reinforcement starts. The refresh chain clears
    /// selectedVehicle through UpdateTabEnforce, so the follow-up steps use this copy to find the
    /// next grade.
    /// </summary>
    private string beforeVehicle;
    /// <summary>
    /// IDs marked for disassembly in take-apart mode. OnSelectRideItem toggles entries, and the
    /// list is sent as an array by OnTakeApart.
    /// </summary>
    private List<string> selectedTakeApart = new List<string>();
    private bool isTakeApartMode;

    GameObject objMasterEffect;
    /// <summary>
    /// Reset to 0 by ReinforceEvent and advanced by 0.05 per coroutine step until it reaches 2.
    /// </summary>
    private float moveTimer;
    private float[] moveOffset;
    //levelUp Effect
    [SerializeField] RewardBase[] rawardBase;
    /// <summary>
    /// One effect per rawardBase entry, added in the same order, so index idx in the coroutine
    /// refers to the same slot in both.
    /// </summary>
    private List<GameObject> objUpgradeEffectList = new List<GameObject>();

    ///<summary>Awake</summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    protected override void Awake() {
        // Crown effect that stays hidden until the reinforce animation shows it for one second.
        objMasterEffect = Instantiate(GameLib.ResourceManager.LoadTrainerEffect("eff_crown_03"),transform);
        objMasterEffect.SetActive(false);

        GameObject gimmicEff = Instantiate(GameLib.ResourceManager.LoadTrainerEffect("eff_crown_get"),imgReinforceBase.transform.parent);
        gimmicEff.SetActive(false);

        // One offset per reward slot, all 0: the effects start moving together.
        moveOffset = new float[rawardBase.Length];
        // Effects are created per reward slot in index order, which keeps objUpgradeEffectList
        // aligned with rawardBase.
        rawardBase.ArrayEvent((idx,box) =>
        {
            GameObject eff = Instantiate(GameLib.ResourceManager.LoadTrainerEffect("eff_reform_01"),transform);
            objUpgradeEffectList.Add(eff);
            eff.SetActive(false);
        });
    }

    ///<summary>OnDisable</summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    protected override void OnDisable() {
    }

    ///<summary>OnEnter</summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public override void OnEnter() {
        // Resetting this makes the first forced tab update after entering skip setting the avatar
        // mode again.
        bEnterInit = false;
        // SetInteraction removes the event keys and button listeners before adding them, so
        // entering repeatedly does not stack handlers.
        SetInteraction();
        InitDressRoom();
        objOverlap.SetActive(false);
        gameObject.SetActive(true);
    }

    /// <summary>OnLeave</summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public override void OnLeave() {
        // Back works in layers: from a sub-view it returns to the entry buttons. Only from the
        // entry view does the page restore preve and drop its event listeners, so those listeners
        // stay registered while either sub-view is open.
        if(objCostumeBag.activeSelf){
            CloseCostumeBag();
        }else if(objReformRoom.activeSelf){
            CloseReformRoom();
        }else{
            preve = prevPage;
            RemoveCustomEvent();
            gameObject.SetActive(false);
        }
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    void InitDressRoom(){
        mainScript.UpdateBackText(GameLib.NetTable.GetUITxt("MAIN_PAGE_COSTUME"));
        btnCostume.gameObject.SetActive(true);
        btnReform.gameObject.SetActive(true);
        // InitDressRoom runs again on every close, so existing listeners are cleared first to keep
        // a single handler per button.
        btnCostume.onClick.RemoveAllListeners();
        btnCostume.onClick.AddListener(()=>{
            // The loader stays up until the enter request answers, and it is hidden before either
            // branch runs.
            UISceneController.Instance.TCPLoader(true);
            GameLib.NetManager.CostumeEnterRequest((err, pBadgeSaleInfo, coordis) => {
                UISceneController.Instance.TCPLoader(false);
                if (err == GameLib.NetManager.ErrorCode.Success){
                    OpenCostumeBag(true);
                    ShopHelper.SetProductList(pBadgeSaleInfo);
                }else{
                    ShowErrorCode(err);
                }
            });
        });

        btnReform.onClick.RemoveAllListeners();
        btnReform.onClick.AddListener(()=>{
            OpenReformRoom(true);
        });
    }



    /// <summary>OpenCostumeBag</summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    void OpenCostumeBag(bool pActive) {
        // Pointing preve at this page keeps back navigation inside this page while the bag is
        // open.
        preve = this;
        mainScript.UpdateBackText(GameLib.NetTable.GetUITxt("MAIN_PAGE_COSTUME"));
        objCostumeBag.SetActive(true);
        objReformRoom.SetActive(false);
        btnCostume.gameObject.SetActive(false);
        btnReform.gameObject.SetActive(false);
        dropDown.Hide();

        FirebaseLogEvnet.Instance.FirebaseLogEvent("DRESS_BUTTON_TOUCH");
        // This compute loader is hidden at the end of UpdateMyItemList, which runs a few lines
        // below.
        UISceneController.Instance.CompueteLoader(true,false);

        gameObject.SetActive(true);
        objOverlap.SetActive(true);
        dropDown.Hide();
        // Must be false before UpdateMyItemList so that pets and the other lists are collected and
        // the bag grid is rebuilt.
        isRinding = false;
        AvatarInit();
        // The tab and search are reset before UpdateMyItemList, which rebuilds the grid for them.
        nowTab = PartsCostume.w;
        findInput.text = string.Empty;
        strFind = string.Empty;
        bFound = false;
        UpdateMyItemList();

        btnCoordi.gameObject.SetActive(true);
        btnReset.gameObject.SetActive(true);
        UpdateFindBtn();

    }

    ///<summary>CloseCostumeBag</summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    void CloseCostumeBag(System.Action onCallBack = null) {
        // Calls the base version directly, so the unsaved-change check in this class's OnPrevLeave
        // does not run on this path.
        base.OnPrevLeave(onCallBack);
        avatarViewer.OnLeave();
        objOverlap.SetActive(false);
        objCostumeBag.SetActive(false);
        objReformRoom.SetActive(false);
        mainScript.UpdateBackText(GameLib.NetTable.GetUITxt("MAIN_PAGE_COSTUME"));
        // Restores the entry view and rebinds its two buttons.
        InitDressRoom();
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    void OpenReformRoom(bool pActive){
        FirebaseLogEvnet.Instance.FirebaseLogEvent("REFORM_BUTTON_TOUCH");
        preve = this;
        mainScript.UpdateBackText(GameLib.NetTable.GetUITxt("MAIN_PAGE_REFOM"));
        objReformRoom.SetActive(true);
        objCostumeBag.SetActive(false);

        // Leaving the reform room through CloseReformRoom switches this view type back to Costume.
        mainScript.UpdateViewObj(MainUIElemntPropertly.ViewType.Reform);

        gameObject.SetActive(true);
        objOverlap.SetActive(true);
        txtTakeApart.text = GameLib.NetTable.GetUITxt("ride_disassemble");
        // Set before UpdateMyItemList, so the list holds costumes only and no bag tab or grid
        // refresh runs. nowTab becomes v only afterwards.
        isRinding = true;
        UpdateMyItemList();
        nowTab = PartsCostume.v;
        selectedVehicle = string.Empty;
        // With isReform set, AvatarInit builds the reform riding element instead of setting a slot
        // mode.
        AvatarInit(true ,true);
        // Rebuilds the ride grid with the ride the avatar currently has in its v slot marked as
        // selected.
        UpdateRideGrid();

        isTakeApartMode = false;
        selectedTakeApart.Clear();
        btnTakeApartCancel.gameObject.SetActive(false);
        btnCostume.gameObject.SetActive(false);
        btnReform.gameObject.SetActive(false);
        btnCoordi.gameObject.SetActive(false);
        btnReset.gameObject.SetActive(false);
        // Clears any ride selection and refreshes the reinforcement panel to its non-select state.
        UnSelectVehicle();
        
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    void CloseReformRoom(System.Action onCallBack = null)
    {
        // Unlike CloseCostumeBag, this path makes no base leave call and shows no save prompt.
        mainScript.UpdateViewObj(MainUIElemntPropertly.ViewType.Costume);
        avatarViewer.OnLeave();
        objOverlap.SetActive(false);
        objCostumeBag.SetActive(false);
        objReformRoom.SetActive(false);
        mainScript.UpdateBackText(GameLib.NetTable.GetUITxt("MAIN_PAGE_COSTUME"));
        InitDressRoom();
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    void UnSelectVehicle(bool pDisable = false){
        selectedVehicle = string.Empty;
        avatarViewer.HideVehicle();
        // pDisable is passed on to the grid; the take-apart paths call this with true.
        gridRide.UpdateSelectID(selectedVehicle, pDisable);
        UpdateReinforceInfo();
    }

    [System.Runtime.CompilerServices.MethodImpl (System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    void ForceSelectVehicle(string pSelectId){
        // pSelectId is the ride as it was before reinforcement. The next row is the one with the
        // same set_type and grade + 1, so a grade 2 ride selects the set's grade 3 row.
        RidingGradeParam param = GameLib.NetTable.GetRidingGradeParam(pSelectId);
        RidingGradeParam nextParam = GameLib.NetTable.GetRidingGradeParamTypeAndGrade(param.set_type, param.grade + 1);
        selectedVehicle = nextParam.key;

        avatarViewer.ShowVehicle();
        gridRide.UpdateSelectID(selectedVehicle);
        UpdateReinforceInfo();
        CostumeShopParam selectParam = gridRide.FindItem(nextParam.key);
        // Puts the upgraded ride on the avatar without sound, through the same handler the ride
        // grid uses.
        OnSelectRideItem(true, false, selectParam);
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    void ShowErrorCode(GameLib.NetManager.ErrorCode errCode){
        UISceneController.Instance.AlertBox(new AlertBox.AlertParam(AlertBox.AlertType.CONFIRM, new Vector2(700, 400), GameLib.NetTable.GetSystemTxt(errCode.ToString()), 32, "message_btn_confirm", "message_btn_cancel"), null);
    }

    ///<summary>이벤트 등록</summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    void RegisterCustomEvent() {
        // Listeners are keyed by event; RemoveCustomEvent removes the same four keys.
        CustomEventManager.AddEventListener(CustomEvt.ACTIVE_COSTUME_PAGE, (args) => ActivePage((bool)args[0]));
        CustomEventManager.AddEventListener(CustomEvt.REFRESH_OWN_COSTUME_LIST, (args) =>
        {
            // REFRESH_OWN_COSTUME_LIST is dispatched by RefreshMyCostume after the server costume
            // refresh.
            UpdateTabEnforce();
        });
        CustomEventManager.AddEventListener(CustomEvt.EQUIP_ALL_COSTUME, (args) =>
        {
            List<string> pItemList = (List<string>)args[0];
            OnEquipItemList(pItemList);
            UpdateSelectID(nowTab.ToString());
        });
        CustomEventManager.AddEventListener(CustomEvt.EQUIP_COSTUME, (args)=>{

            bool pEquip = (bool)args[0];
            bool pPlaySound = (bool)args[1];
            CostumeShopParam pParam = (CostumeShopParam) args[2];
            bool pUpdateGrid = (bool)args[3];
            // The args order is equip flag, sound flag, item param and grid flag. The open
            // sub-view decides whether the ride handler or the bag handler receives them.
            if (objReformRoom.activeSelf)
            {
                OnSelectRideItem(pEquip, pPlaySound, pParam, pUpdateGrid);
            }else{
                OnEquipItem(pEquip, pPlaySound, pParam, pUpdateGrid);
            }
        });
    }

    ///<summary>이벤트 제거</summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    void RemoveCustomEvent() {
        CustomEventManager.RemoveKey(CustomEvt.ACTIVE_COSTUME_PAGE);
        CustomEventManager.RemoveKey(CustomEvt.REFRESH_OWN_COSTUME_LIST);
        CustomEventManager.RemoveKey(CustomEvt.EQUIP_ALL_COSTUME);
        CustomEventManager.RemoveKey(CustomEvt.EQUIP_COSTUME);
    }

    /// <summary>인터렉션 셋팅</summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    void SetInteraction() {
        RemoveCustomEvent();
        RegisterCustomEvent();
        dropDown.ClearOptions();
        List<string> ItemList = new List<string>();

        // Five sort labels. Dropdown index i is later cast straight to SortType in SortList, so
        // label order must match the enum.
        for (int i = 0; i < 5; i++) {
            string sortStr = string.Format(ShopHelper.PREFIX_SORT_STR, i); ///< 소트 스트링
            ItemList.Add(GameLib.NetTable.GetUITxt(sortStr));
        }

        for (int i = 0; i < btnTabs.Length; i++) {
            // A local copy per iteration, so each lambda keeps its own tab instead of the final
            // loop value.
            PartsCostume TabNum = (PartsCostume)i;
            btnTabs[i].onClick.RemoveAllListeners();
            btnTabs[i].onClick.AddListener(() => {
                UpdateTab(TabNum);
            });
        }

        btnCoordi.onClick.RemoveAllListeners();
        btnCoordi.onClick.AddListener(OpenPopupMyCoordi);
        btnReset.onClick.RemoveAllListeners();
        btnReset.onClick.AddListener(()=>{
            avatarViewer.ResetCosutme();
            UpdateSelectID(nowTab.ToString());
        });

        dropDown.AddOptions(ItemList);
        dropDown.onValueChanged.RemoveAllListeners();
        dropDown.onValueChanged.AddListener(SortList);
        findInput.SetCompleteTextListenner(pStr => {
            // Submitting the same text again does nothing. A new text scrolls the grid to the top
            // and runs the search, with the second argument true only for a non-empty query.
            if (pStr.Equals(strFind)) {
                return;
            }
            else {
                strFind = pStr;
                ResetGridPos();
                bFound = grid.FindList(pStr, !string.IsNullOrEmpty(strFind));
            }
            UpdateFindBtn();
        });

        btnFind.onClick.RemoveAllListeners();
        btnFind.onClick.AddListener(() => {
            // Toggles between modes: while a result is shown, the button clears the search;
            // otherwise it runs the input text. For example, with input "abc" and no search it
            // sets strFind to "abc", and the next press clears it.
            if (bFound) {
                if (string.IsNullOrEmpty(strFind)){ return; }
                strFind = string.Empty;
                bFound = grid.FindList(string.Empty, true);
                findInput.text = string.Empty;
            }
            else {
                if (strFind.Equals(findInput.text)){ return; }
                strFind = findInput.text;
                bFound = grid.FindList(findInput.text, !string.IsNullOrEmpty(strFind));
            }
            UpdateFindBtn();
        });

        btnReinforce.onClick.RemoveAllListeners();
        btnReinforce.onClick.AddListener(OnReinforce);

        btnReinforceInfo.onClick.RemoveAllListeners();
        btnReinforceInfo.onClick.AddListener(OnReinforceInfo);

        btnTakeApart.onClick.RemoveAllListeners();
        btnTakeApart.onClick.AddListener(() =>
        {
            if (isTakeApartMode)
            {
                OnTakeApart();
            }
            else
            {
                OnClickTakeApart();
            }
        });

        btnTakeApartCancel.onClick.RemoveAllListeners();
        btnTakeApartCancel.onClick.AddListener(OnClickTakeApartCancel);
    }

    /// <summary>팝업 마이코디 열기</summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    void OpenPopupMyCoordi() {
        // Passes the avatar's current equipped IDs, taken with the false flag, to the coordination
        // popup.
        List<string> itemID = avatarViewer.GetEquipItemList(false);
        PopMyCoordi popup = SingletonWithMono<PopupManager>.Instance.OpenPopup<PopMyCoordi>();
        popup.InitData(itemID);
    }

    ///<summary>강화</summary>
    [System.Runtime.CompilerServices.MethodImpl (System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    void OnReinforce(){
        UISceneController.Instance.TCPLoader(true);
        // Saved before the request because the refresh chain clears selectedVehicle before the
        // upgraded ride is selected again.
        beforeVehicle = selectedVehicle;
        GameLib.NetManager.VehicleReinforce(selectedVehicle, errCode =>
        {
            UISceneController.Instance.TCPLoader(false);
            // Blocks input until the reinforce animation finishes; the coroutine hides it again,
            // and the error branches here and in RefreshMyCostume hide it at once.
            objPrevent.SetActive(true);
            if (errCode == GameLib.NetManager.ErrorCode.Success)
            {
                // On success the chain continues with CostumeRefresh, then CostumePutonsRefresh,
                // with the effect flag set.
                RefreshMyCostume();
            }
            else
            {
                ShowErrorCode(errCode);
                objPrevent.SetActive(false);
            }
        });
    }

    /// <summary>나의 코스튬 갱신</summary>
    [System.Runtime.CompilerServices.MethodImpl (System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    void RefreshMyCostume(bool pEffect = true){
        GameLib.NetManager.CostumeRefresh(pErr=>{
            UISceneController.Instance.TCPLoader(false);
            if(pErr != GameLib.NetManager.ErrorCode.Success){
                UISceneController.Instance.AlertBox(new AlertBox.AlertParam(AlertBox.AlertType.CONFIRM, new Vector2(700, 400), GameLib.NetTable.GetSystemTxt(pErr.ToString()), 32, "message_btn_confirm", "message_btn_cancel"), null);
                objPrevent.SetActive(false);
                return;
            }
            // True after reinforcement, which starts the animation. It is false after a
            // take-apart, which only refreshes the lists.
            if (pEffect){
                ReinforceEvent();
            }
            // Handled by UpdateTabEnforce, which rebuilds myItemList and the grid of the open
            // view.
            CustomEventManager.DispatchEvent(CustomEvt.REFRESH_OWN_COSTUME_LIST, new object[0]);
            CostumePutonsRefresh(pEffect);
        });
    }

    /// <summary>나의 마이코스튬 갱신</summary>
    [System.Runtime.CompilerServices.MethodImpl (System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    void CostumePutonsRefresh(bool pEffect){
        UISceneController.Instance.TCPLoader(true);
        GameLib.NetManager.CostumePutonsRefresh(pErrCode=>{
            UISceneController.Instance.TCPLoader(false);
            if(pErrCode != GameLib.NetManager.ErrorCode.Success){
                ShowErrorCode(pErrCode);
                return;
            }
            // The profile is refreshed and the avatar is rebuilt from the saved wear state before
            // any ride is selected again.
            CustomEventManager.DispatchEvent(CustomEvt.REFRESH_PROFILE, new object[0]);
            avatarViewer.UpdateAvatar();
            AvatarInit(true);
            if(!pEffect){ return; }
            // Only after reinforcement: selects the next grade of the ride that was reinforced,
            // using the snapshot in beforeVehicle.
            ForceSelectVehicle(beforeVehicle);
        });
    }

    /// <summary>강화 포인트 정보</summary>
    [System.Runtime.CompilerServices.MethodImpl (System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    void OnReinforceInfo(){
        // The info popup needs a selected ride to pick its grade set.
        if(string.IsNullOrEmpty(selectedVehicle)){
            return;
        }
        // Hides the avatar and grid while the popup is open. The close callback below shows them
        // again and rebuilds the avatar with the selected ride in its v slot.
        ActiveCommonPage(false);
        PopRidingReinforceInfo popup = SingletonWithMono<PopupManager>.Instance.OpenPopup<PopRidingReinforceInfo>();
        popup.Init(selectedVehicle);
        popup.SetCloseCallback(()=>{
            ActiveCommonPage(true);
            avatarBg.SetData(GameLib.NetManager.user.deco.r, true);
            avatarViewer.UpdateAvatar();
            avatarViewer.OnEnter();
            avatarViewer.SetAvatar(true, true, false,true);
            avatarViewer.ShowPet();
            // Same unequip behaviour as in AvatarInit: reapply the ride selection that matches
            // selectedVehicle, then refresh the highlight for the part.
            avatarViewer.SetUnequipListener((pPart)=>{
                CostumeShopParam selectParam = null;
                for (int i = 0; i < myItemList.Count; i++) {
                    if (myItemList[i].ID.Equals(selectedVehicle)) {
                        selectParam = myItemList[i];
                        break;
                    }
                }
                OnSelectRideItem(selectParam);
                UpdateSelectID(pPart);
            });
            avatarViewer.BuildElementReformRiding();
            avatarViewer.ChangeParts(true , PartsCostume.v, selectedVehicle, true,true);

        });
    }

    [System.Runtime.CompilerServices.MethodImpl (System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    void OnClickTakeApart(){
        // Enters multi-select mode. The button label changes to its completion text, and the next
        // press of the same button runs OnTakeApart.
        txtTakeApart.text = GameLib.NetTable.GetUITxt("ride_decomposition_complet");
        selectedVehicle = string.Empty;

        gridRide.UpdateSelectID(string.Empty);
        // With true, the ride currently worn by the user is left out of the grid, so it cannot be
        // marked.
        UpdateRideGrid(true);
        isTakeApartMode = true;
        selectedTakeApart.Clear();
        gridRide.UpdateMultiSelect(selectedTakeApart, true);
        // Disables reinforce and info while marking; SetReinforcebuttons also clears the selection
        // and refreshes the panel.
        SetReinforcebuttons(!isTakeApartMode);
        avatarViewer.BuildElementReformRiding(true);
        UnSelectVehicle(true);
        btnTakeApartCancel.gameObject.SetActive(true);
    }

    [System.Runtime.CompilerServices.MethodImpl (System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    void OnClickTakeApartCancel(){
        // Reverses OnClickTakeApart: the full ride grid returns, the marks are cleared and the
        // reinforcement buttons are enabled again.
        selectedVehicle = string.Empty;
        gridRide.UpdateSelectID(selectedVehicle);
        UpdateRideGrid();
        txtTakeApart.text = GameLib.NetTable.GetUITxt("ride_disassemble");
        isTakeApartMode = false;
        selectedTakeApart.Clear();
        gridRide.UpdateMultiSelect(selectedTakeApart, false);
        SetReinforcebuttons(!isTakeApartMode);
        avatarViewer.BuildElementReformRiding(true);
        btnTakeApartCancel.gameObject.SetActive(false);
    }

    [System.Runtime.CompilerServices.MethodImpl (System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    void OnTakeApart(){
        // Nothing is sent when no ride is marked.
        if (selectedTakeApart.Count <= 0)
        {
            return;
        }
        UISceneController.Instance.AlertBox(new AlertBox.AlertParam(AlertBox.AlertType.SELECTABLE, new Vector2(700, 400), GameLib.NetTable.GetUITxt("ride_decomposition_pop"), 32, "message_btn_confirm", "message_btn_cancel", string.Empty, string.Empty), select =>
        {
            if (select == AlertBox.UserSelect.Confirm){
                // The loader is shown only on Confirm; any other choice leaves without a request.
                UISceneController.Instance.TCPLoader(true);
            }
            else
            {
                return;
            }
            // On success the obtained items popup opens and the page is hidden. Closing the popup
            // runs CloseGetItemPopup, which refreshes the lists without the reinforce effect and
            // shows the page.
            GameLib.NetManager.VehicleTakeApart(selectedTakeApart.ToArray(), (errCode, pObtainInfo)=>{
                UISceneController.Instance.TCPLoader(false);
                if (errCode == GameLib.NetManager.ErrorCode.Success){
                    PopGetItem popup = SingletonWithMono<PopupManager>.Instance.OpenPopup<PopGetItem>();
                    popup.SetItem(pObtainInfo);
                    popup.SetCompleteListener(CloseGetItemPopup);
                    ActivePage(false);
                    selectedTakeApart.Clear();
                    UnSelectVehicle(true);
                    
                }else{
                    ShowErrCode(errCode);
                }
            });
        });
    }

    /// <summary>획득 팝업 닫기</summary>
    [System.Runtime.CompilerServices.MethodImpl (System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    void CloseGetItemPopup(){
        RefreshMyCostume(false);
        ActivePage(true);
    }

    [System.Runtime.CompilerServices.MethodImpl (System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    void OnTakeApartCancel(){

    }

    /// <summary>찾기 버튼 갱신</summary>
    [System.Runtime.CompilerServices.MethodImpl (System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    void UpdateFindBtn() {
        // Exactly one of the two is shown: the search icon while no result is active, the cancel
        // icon while one is.
        objFound.SetActive(!bFound);
        objFoundCancel.SetActive(bFound);
    }

    /// <summary>그리드 포지션 초기화</summary>
    [System.Runtime.CompilerServices.MethodImpl (System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    void ResetGridPos() {
        // Scrolls the bag grid back to its start, used when the tab or search text changes.
        grid.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
    }

    /// <summary>리스트 정렬</summary>
    [System.Runtime.CompilerServices.MethodImpl (System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    void SortList(int pIdx) {
        // The dropdown index maps directly onto SortType, following the label order built in
        // SetInteraction.
        nowSortType = (SortType)pIdx;
        grid.SortList(nowSortType, true);
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    void UpdateMyItemList() {
        myItemList.Clear();
        List<Costume> costumeList = GameLib.NetManager.invenCostume.CostumesList;
        for (int i = 0; i < costumeList.Count; i++) {
            Costume item = costumeList[i];
            // Costumes with no param, and those whose param.view equals 6, are left out of both
            // grids.
            if (item.param == null) { continue; }
            if(item.param.view == 6) { continue; }
            myItemList.Add(new CostumeShopParam(item.param));
        }
        // In the reform room only costumes are collected and no grid is rebuilt here; the ride
        // grid is rebuilt separately by UpdateRideGrid.
        if (!isRinding) {
            List<Pet> petsList = GameLib.NetManager.invenCostume.PetsList;
            for (int i = 0; i < petsList.Count; i++) {
                myItemList.Add(new CostumeShopParam(petsList[i].param));
            }
            List<DJBox> boxList = GameLib.NetManager.invenCostume.DjBoxesList;
            for(int i = 0; i < boxList.Count; i++){
                myItemList.Add(new CostumeShopParam(boxList[i].param));
            }

            List<CostumeEffect> costumeEffectList = GameLib.NetManager.invenCostume.CostumeEffectsList;
            for(int i = 0; i < costumeEffectList.Count; i++){
                myItemList.Add(new CostumeShopParam(costumeEffectList[i].param));
            }

            List<Emoticon> emotionList = GameLib.NetManager.invenCostume.EmoticonList;
            for (int i = 0; i < emotionList.Count; i++) {
                myItemList.Add(new CostumeShopParam(emotionList[i].param));
            }
            List<GameLib.NetData.Motion> motionList = GameLib.NetManager.invenCostume.MotionList;
            for (int i = 0; i < motionList.Count; i++) {
                if (motionList[i].param == null) { continue; }
                myItemList.Add(new CostumeShopParam(motionList[i].param));
            }

            // A forced tab update refreshes the grid even when nowTab has not changed, then both
            // scroll positions return to the top.
            UpdateTab(nowTab, true);
            grid.MoveGridItems(0, true);
            scrollRectFlip.content.anchoredPosition = scrollRectFlip.content.anchoredPosition.SetY(0);
        }

        // Runs in both branches and hides the loader shown by OpenCostumeBag.
        UISceneController.Instance.CompueteLoader(false,false);
    }


    /// <summary>아바타 초기화</summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    void AvatarInit(bool isReform = false, bool pIsInit = false) {
        avatarViewer.OnEnter();
        avatarViewer.SetAvatar(true, true, false, false);
        avatarViewer.ShowPet();
        // When the avatar takes off a part, the grid highlight for that part is refreshed. The
        // ride whose ID matches selectedVehicle is then passed to OnSelectRideItem; when none
        // matches, it receives null and only the panel is refreshed.
        avatarViewer.SetUnequipListener((pPart =>
        {
            UpdateSelectID(pPart);
            CostumeShopParam avatarParams = null;
            for (int i = 0; i < myItemList.Count; i++)
            {
                if (myItemList[i].ID.Equals(selectedVehicle))
                {
                    avatarParams = myItemList[i];
                    break;
                }
            }
            OnSelectRideItem(avatarParams);
        }));
        avatarBg.SetData(GameLib.NetManager.user.deco.r, true);
        // The reform room builds the riding element. The bag sets the avatar mode from nowTab
        // instead.
        if (isReform){
            avatarViewer.BuildElementReformRiding(pIsInit);
        }else{
            UpdateAvatarSlot(false);
        }
    }

    /// <summary>갱신되는 정보만 갱신</summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public void UpdateTabEnforce() {
        // Runs on REFRESH_OWN_COSTUME_LIST. In the reform room it rebuilds the costume list and,
        // because isReform is false, sets the avatar mode for tab v. It then rebuilds the ride
        // grid and keeps the take-apart filter if that mode is on. Finally it clears the selection
        // and refreshes the panel.
        if (objReformRoom.activeSelf)
        {
            UpdateMyItemList();
            nowTab = PartsCostume.v;
            AvatarInit(false, false);
            UpdateRideGrid(isTakeApartMode);
            selectedVehicle = string.Empty;
            UpdateReinforceInfo();
        }
        else
        {
            RefreshPage();
        }
    }


    /// <summary>페이지 새로 고침</summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    void RefreshPage() {
        ActivePage(true);
        UpdateMyItemList();
        UpdateTab(nowTab, true);
    }

    /// <summary>탭 갱신</summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    void UpdateTab(PartsCostume pTab, bool enforce = false) {
        // A normal tab press on the current tab does nothing, and switching tabs scrolls to the
        // top. Forced calls skip both checks and keep the scroll position.
        if (!enforce){
            if(nowTab == pTab){
                return;
            }
            ResetGridPos();
        }
        nowTab = pTab;
        UpdateSubTabStatus();
        // Skipped only for a forced update before the first one since OnEnter, because AvatarInit
        // has already set the mode.
        UpdateAvatarSlot(enforce && !bEnterInit);
        UpdateGrid();
        // An active search is applied again to the new tab's items, so switching tabs keeps the
        // filter.
        if (!string.IsNullOrEmpty(strFind)) {
            grid.FindList(strFind, false);
            UpdateFindBtn();
        }
        bEnterInit = true;
    }


    /// <summary>목록 갱신</summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    void UpdateGrid() {
        // The highlight is taken from the avatar's slot for the current tab before the list is
        // rebuilt.
        grid.UpdateSelectID(avatarViewer.GetSlotItemID(true, nowTab.ToString()));
        List<CostumeShopParam> myList = new List<CostumeShopParam>();
        // Tab t shows every set item of any part. Other tabs show only non-set items of their own
        // part. For example, a set item whose part is the current tab appears under t only.
        if (nowTab == PartsCostume.t) {
            for (int i = 0; i < myItemList.Count; i++) {
                if (!myItemList[i].isSet) { continue; }
                myList.Add(myItemList[i]);
            }
        }
        else {
            for (int i = 0; i < myItemList.Count; i++) {
                if (myItemList[i].parts != nowTab) {
                    continue;
                }
                if (myItemList[i].isSet == true)
                {
                    continue;
                }
                myList.Add(myItemList[i]);
            }
        }
        grid.SetCondition(MainUICostumeStore.Tab.MY, nowSortType, myList);
    }

    /// <summary>라이딩목록갱신</summary>
    [System.Runtime.CompilerServices.MethodImpl (System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    void UpdateRideGrid(bool pIsTakeApart = false)
    {
        string selectID = avatarViewer.GetSlotItemID(true, PartsCostume.v.ToString());
        gridRide.UpdateSelectID(selectID, pIsTakeApart);
        List<CostumeShopParam> myList = new List<CostumeShopParam>();
        for (int i = 0; i < myItemList.Count; i++) {
            if (myItemList[i].parts != PartsCostume.v) { continue; }
            // Items of view type NotSellReward never appear in the ride grid.
            if (myItemList[i].viewType == ShopHelper.ViewType.NotSellReward) { continue; }
            myList.Add(myItemList[i]);

        }
        // In take-apart mode the ride the user is wearing (user.costume.v) is removed from the
        // list, so it cannot be disassembled.
        if (pIsTakeApart && !string.IsNullOrEmpty(GameLib.NetManager.user.costume.v))
        {
            CostumeShopParam findParam = null;
            for(int i = 0; i < myList.Count; i++){
                if(myList[i].ID.Equals(GameLib.NetManager.user.costume.v)){
                    findParam = myList[i];
                    break;
                }
            }
            if(findParam != null){
                myList.Remove(findParam);
            }
        }
        // The grid's select listener is this class's one-argument OnSelectRideItem.
        gridRide.SetSelectListener(OnSelectRideItem);
        gridRide.SetCondition(MainUICostumeStore.Tab.MY, nowSortType, myList);
    }

    /// <summary>라이딩탭 선택</summary>
    void OnSelectRideItem(CostumeShopParam pParam)
    {
        // Outside take-apart mode a second tap on the selected ride clears it. With
        // selectedVehicle "A", tapping A gives an empty selection and tapping B gives "B". A null
        // param keeps the selection and only refreshes the panel.
        if (!isTakeApartMode)
        {
            if(pParam != null){
                selectedVehicle = selectedVehicle.Equals(pParam.itemID) ? string.Empty : pParam.itemID;
            }
            UpdateReinforceInfo();
        }
        else
        {
            if (pParam != null)
            {
                // In take-apart mode each tap toggles the item ID in the mark list, and the grid
                // redraws all marks.
                if (selectedTakeApart.Contains(pParam.itemID))
                {
                    selectedTakeApart.Remove(pParam.itemID);
                }
                else
                {
                    selectedTakeApart.Add(pParam.itemID);
                }
                gridRide.UpdateMultiSelect(selectedTakeApart, true);
            }
        }
    }

    /// <summary>탭 상태 갱신</summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    void UpdateSubTabStatus() {
        int TabNum = (int)nowTab;
        for (int i = 0; i < btnTabs.Length; i++) {
            bool isSelect = i == TabNum;
            btnTabs[i].GetComponent<Image>().sprite = isSelect ? sprSelect : sprDeselect;
            if (isSelect) {
                // The highlight is reparented to the selected button and placed at (0, -23) inside
                // it.
                objHighLight.SetParent(btnTabs[i].transform);
                objHighLight.anchoredPosition = new Vector2(0, -23);
            }
        }
    }

    /// <summary>아바타 슬롯 갱신</summary>
    [System.Runtime.CompilerServices.MethodImpl (System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    void UpdateAvatarSlot(bool pisEnfore = false) {
        // A forced call here is the skip requested by UpdateTab before the first tab update.
        if (pisEnfore)
        {
            return;
        }
        // Chosen by enum position: tabs below w get Costume mode, d gets DJBox, v gets Ride, and
        // other tabs above w get Etc.
        if (nowTab < PartsCostume.w)
        {
            avatarViewer.SetMode(BaseAvatarWindow.Mode.Costume, nowTab);
        }
        else if (nowTab == PartsCostume.d)
        {
            avatarViewer.SetMode(BaseAvatarWindow.Mode.DJBox, nowTab);
        }
        else if (nowTab == PartsCostume.v)
        {
            avatarViewer.SetMode(BaseAvatarWindow.Mode.Ride, nowTab);
        }
        else if (nowTab > PartsCostume.w)
        {
            avatarViewer.SetMode(BaseAvatarWindow.Mode.Etc, nowTab);
        }
        
    }



    /// <summary>아이템 장착</summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    void OnEquipItem(bool pEquip, bool pPlaySound, CostumeShopParam pParam, bool pUpdateGrid = false) {
        // The avatar part is changed first. The grid highlight is refreshed only when the item
        // belongs to the current tab, meaning a set item while on tab t or a non-set item of the
        // current tab's part.
        avatarViewer.ChangeParts(pEquip, pParam.parts, pParam.itemID, pPlaySound, true, "0");
        string equipPart = nowTab.ToString();
        if (pParam.set_id > 0 && nowTab == PartsCostume.t) {
            UpdateSelectID(equipPart);
        }
        else if (pParam.set_id == 0 && pParam.parts == nowTab) {
            UpdateSelectID(equipPart);
        }
    }

    /// <summary>아이템 장착</summary>
    [System.Runtime.CompilerServices.MethodImpl (System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    void OnSelectRideItem(bool pEquip, bool pPlaySound, CostumeShopParam pParam , bool pUpdateGrid = false){
        // In take-apart mode the avatar is not changed; only the highlight logic below runs.
        if (!isTakeApartMode){
            avatarViewer.ChangeParts(pEquip, pParam.parts, pParam.itemID, pPlaySound, true, "0");
        }
        string equipPart = nowTab.ToString();
        if (pParam.set_id > 0 && nowTab == PartsCostume.t)
        {
            UpdateSelectID(equipPart);
        }
        else if (pParam.set_id == 0 && pParam.parts == nowTab)
        {
            UpdateSelectID(equipPart);
        }
    }

    /// <summary>아이템 목록 장착</summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    void OnEquipItemList(List<string> pItemList) {
        // List position i is mapped to a part: 0 to 3 map to the same value, and 4 and above shift
        // by one. So position 4 equips part 5, and part value 4 is never set from this list.
        for (int i = 0; i < pItemList.Count; i++) {
            GameLib.AvatarCostumeParam param = GameLib.NetTable.GetAvatarCostumeParam(pItemList[i]);
            bool isOwn = GameLib.NetManager.invenCostume.GetCostumesID(pItemList[i]) != null;

            PartsCostume tabPartsCostume = (PartsCostume)i;
            if (i >= 4)
            {
                tabPartsCostume = (PartsCostume)(i + 1);
            }
            // A part is cleared with an empty ID when the ID has no costume param or the user does
            // not own it.
            bool equipCostume = param == null ? false : isOwn;
            avatarViewer.ChangeParts(equipCostume, tabPartsCostume, equipCostume == false ? string.Empty : param.costume_id, false, false, "0");
        }
    }

    /// <summary>ID로 고르기</summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    void UpdateSelectID(string pParts){
        // Events for parts other than the current tab are ignored.
        if(!nowTab.ToString().Equals(pParts)){
            return;
        }
        string selectID = avatarViewer.GetSlotItemID(true, nowTab.ToString());
        if (objReformRoom.activeSelf)
        {
            // In the ride grid the third argument is true only outside take-apart mode.
            gridRide.UpdateSelectID(selectID, false, !isTakeApartMode);
        }
        else
        {
            grid.UpdateSelectID(selectID);
        }
       
    }

    /// <summary>페이지 활성유무</summary>
    [System.Runtime.CompilerServices.MethodImpl (System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    void ActivePage(bool pActive){
        grid.gameObject.SetActive(pActive);
        if (pActive){
            // AvatarShow receives whether the current tab is v.
            avatarViewer.AvatarShow(nowTab == PartsCostume.v);
        }else{
            avatarViewer.AvatarHide();
        }
    }

    [System.Runtime.CompilerServices.MethodImpl (System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    void ActiveCommonPage(bool pActive){
        if (pActive){
            avatarViewer.AvatarCommonShow();
        }else{
            avatarViewer.AvatarHide();
        }
        grid.gameObject.SetActive(pActive);
    }

    /// <summary>현재 그레이드 갱신</summary>
    [System.Runtime.CompilerServices.MethodImpl (System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    void UpdateNowGrade(){
        // Run by UpdateReinforceInfo before GetNextGrade, which reads nowGrade.set_type.
        RidingGradeParam newParam = GameLib.NetTable.GetRidingGradeParam(selectedVehicle);
        nowGrade = newParam;
        bGradeChange = true;
    }

    /// <summary>다음 등급 불러오기</summary>
    [System.Runtime.CompilerServices.MethodImpl (System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public RidingGradeParam GetNextGrade(){
        // No selection means no next grade, and the panel then shows zero materials.
        if (string.IsNullOrEmpty(selectedVehicle))
        {
            return null;
        }
        List<RidingGradeParam> gradeList = GameLib.NetTable.GetRidingGradeList();
        gradeList.Sort((x, y) => x.key.CompareTo(y.key));
        // The numeric part of the key after removing "va": "va0012" gives 12, and the next key is
        // "va0013", padded to four digits.
        int nowKey = int.Parse(selectedVehicle.Replace("va", string.Empty));
        List<RidingGradeParam> currentMoveVehicleList = new List<RidingGradeParam>();
        for(int i = 0; i < gradeList.Count; i++){
            if (gradeList[i].set_type != nowGrade.set_type){
                continue;
            }
            currentMoveVehicleList.Add(gradeList[i]);
        }
        string nextKey = string.Format("va{0:D4}", nowKey + 1);
        // The next key is returned only if a row with that key has the same set_type as nowGrade.
        // Otherwise null means the ride has no next grade.
        for(int i = 0; i < currentMoveVehicleList.Count; i++){
            if(currentMoveVehicleList[i].key.Equals(nextKey)){
                return currentMoveVehicleList[i];
            }
        }
        return null;
    }

    /// <summary>현재 등급 가져오기</summary>
    [System.Runtime.CompilerServices.MethodImpl (System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    int GetCurrentGrade(){
        // Returns 0 both when nothing is selected and when the key has no grade row.
        if(string.IsNullOrEmpty(selectedVehicle)){
            return 0;
        }
        RidingGradeParam param = GameLib.NetTable.GetRidingGradeParam(selectedVehicle);
        if(param == null){
            return 0;
        }
        return param.grade;
    }

    /// <summary>강화 정보 갱신</summary>
    [System.Runtime.CompilerServices.MethodImpl (System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    void UpdateReinforceInfo(){
        UpdateNowGrade();
        if (bGradeChange) {
            nextGrade = GetNextGrade();
            UpdateReinforceSpannerImage();
        }
    }

    /// <summary>강화 부분 갱신</summary>
    [System.Runtime.CompilerServices.MethodImpl (System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    void UpdateReinforceSpannerImage(){
        RidingGradeParam.NeedMaterial[] reqSpannerCounts;
        // With no next grade the material list is empty, which shows either the non-select or the
        // max state below.
        if (nextGrade == null) {
            reqSpannerCounts = new RidingGradeParam.NeedMaterial[0];
        }
        else {
            reqSpannerCounts = nextGrade.GetMaterialList();
        }
        reqSpannerCount = reqSpannerCounts.Length;
        objGradeNonSelect.SetActive(reqSpannerCount == 0 && string.IsNullOrEmpty(selectedVehicle));
        objGradeMax.SetActive(reqSpannerCount == 0 && !string.IsNullOrEmpty(selectedVehicle));
        objGradeUp.SetActive(!(reqSpannerCount == 0));

        int beforeGrade = GetCurrentGrade();
        // Before and after step texts: grade 2 shows 2 and 3, and no selection shows 0 and 1.
        txtBefore.text = string.Format(GameLib.NetTable.GetUITxt("ride_step"), beforeGrade);
        txtAfter.text = string.Format(GameLib.NetTable.GetUITxt("ride_step"), beforeGrade + 1);

        RidingGradeParam param = GameLib.NetTable.GetRidingGradeParam(selectedVehicle);
        RidingGradeParam needGrade;
        // Grade 5 is treated as the top: its own row is used. Otherwise the cost comes from the
        // same set's grade + 1 row.
        if(param == null || param.grade == 5){
            needGrade = param;
        }else{
            needGrade = GameLib.NetTable.GetRidingGradeParamTypeAndGrade(param.set_type, param.grade + 1 );
        }
        // Shows an empty cost when there is no row, the max text when the ride is at grade 5, and
        // otherwise den_qty of the next grade formatted with myinfo_payment.
        if (needGrade == null) {
            txtCost.text = string.Empty;
        }
        else if (needGrade.grade == 5 && param.grade == 5) {
            txtCost.text = GameLib.NetTable.GetUITxt("bag_grademax");
        }
        else {
            txtCost.text = string.Format(GameLib.NetTable.GetUITxt("myinfo_payment"), needGrade.den_qty);
        }

        for (int i = 0, length = spannerBases.Length; i < length; i++) {
            GameLib.UIHelper.ICO type;
            GameLib.UIHelper.ObtainType obtType;
            // Only the first reqSpannerCount slots show a material. Remaining slots have their
            // icon cleared, their button disabled and their overlay hidden.
            bool isActive = i < reqSpannerCount;
            spannerBases[i].imgReward.gameObject.SetActive(isActive);
            Button btn = spannerBases[i].GetComponent<Button>();
            btn.enabled = isActive;

            if (!isActive) {
                spannerBases[i].imgReward.sprite = null;
                spannerBases[i].UpdateReward((string)null, null, null, null, false, false, GameLib.RewardHelper.TEXT_TYPE.NONE, null, null);
                objSpannerDisable[i].SetActive(false);
                continue;
            }
            string matType = reqSpannerCounts[i].matType;
            type = GameLib.UIHelper.ICO.reform; ///< 강화
            obtType = GameLib.UIHelper.ObtainType.reform;
            // Only the three listed matType codes use the reform icon and obtain type; any other
            // material uses the ticket ones.
            if (!(matType.Equals("rs") || matType.Equals("bs") || matType.Equals("ys")))
            {
                type = GameLib.UIHelper.ICO.ticket;
                obtType = GameLib.UIHelper.ObtainType.ticket;
            }
            int hasCount = GameLib.NetManager.monetary[matType];
            string path = GameLib.UIHelper.GetIconPath(type, matType); ///< 스프라이트 이름
            spannerBases[i].imgReward.sprite = GameLib.ResourceManager.LoadSpriteICO(path);
            spannerBases[i].UpdateReward(obtType, matType, hasCount, reqSpannerCounts[i].matQty);
            // A shortfall turns the count red and shows the disable overlay; holding 3 of 5 needed
            // does both.
            spannerBases[i].txtRewardCount.color = hasCount < reqSpannerCounts[i].matQty ? Color.red : Color.white;
            objSpannerDisable[i].SetActive(hasCount < reqSpannerCounts[i].matQty);
        }

        // Listeners are rebuilt on every refresh. A disabled button gets sprite 3 and no listener,
        // which covers no selection, grade 5 or take-apart mode.
        btnReinforce.onClick.RemoveAllListeners();
        btnReinforceInfo.onClick.RemoveAllListeners();
        if (param == null) {
            btnReinforce.GetComponent<Image>().sprite = sprButtons[3];
            btnReinforceInfo.GetComponent<Image>().sprite = sprButtons[3];
        }
        else {
            btnReinforceInfo.onClick.AddListener(OnReinforceInfo);                
            btnReinforceInfo.GetComponent<Image>().sprite = sprButtons[1];

            if (param.grade == 5 || isTakeApartMode) {
                btnReinforce.GetComponent<Image>().sprite = sprButtons[3];
            }
            else{
                btnReinforce.onClick.AddListener(OnReinforce);
                btnReinforce.GetComponent<Image>().sprite = sprButtons[2];
            }
        }

    }

    /// <summary>에러코드 갱신</summary>
    [System.Runtime.CompilerServices.MethodImpl (System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    void ShowErrCode(GameLib.NetManager.ErrorCode pErrCode) {
        // Looks up the system text for the error name and shows it in a confirm box.
        string errorType = pErrCode.ToString(); ///< 에러 코드 타입
        string txt = GameLib.NetTable.GetSystemTxt(errorType); ///< 설명
        UISceneController.Instance.AlertBox(new AlertBox.AlertParam(AlertBox.AlertType.CONFIRM, new Vector2(700, 400), txt, 32, "message_btn_confirm", "message_btn_cancel"), null);
        return;
    }

    /// <summary>이전페이지 돌아가기</summary>
    [System.Runtime.CompilerServices.MethodImpl (System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public override void OnPrevLeave(System.Action onCallBack = null) {
        // Applies only when the bag is open and the avatar is initialized. Parts the user does not
        // own are removed first. If the costume still differs from the saved one, the base leave
        // is deferred into the save prompt.
        if (objCostumeBag.activeSelf && avatarViewer.IsInit()){
            ///언장착하지 않고 나갔을 경우
            avatarViewer.RemoveNotOwnParts();
            if(!objReformRoom.activeSelf && avatarViewer.IsChangeCostume()){
                OnSaveChangeParts(onCallBack);
                return;
            }
        }
        base.OnPrevLeave(onCallBack);
    }

    /// <summary>저장여부 출력</summary>
    [System.Runtime.CompilerServices.MethodImpl (System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    void OnSaveChangeParts(System.Action onCallBack = null) {
        // Save sends the old and new part lists. On success the profile is refreshed and the page
        // leaves after the confirm box. On failure the costumes are reloaded, the original error
        // is shown and the page leaves; if the reload also fails, its error is shown and the page
        // stays. Not saving restores the avatar and leaves.
        UISceneController.Instance.AlertBox(new AlertBox.AlertParam(AlertBox.AlertType.SELECTABLE, new Vector2(700, 400), GameLib.NetTable.GetUITxt("mybag_msg_costume_change"), 32, "message_btn_save", "message_btn_not_save"), pResut => {
            if (pResut == AlertBox.UserSelect.Confirm) {
                List<string> oldList = new List<string>();
                List<string> newList = new List<string>();
                avatarViewer.CalcChangedList(ref oldList, ref newList);
               UISceneController.Instance.TCPLoader(true);
                GameLib.NetManager.UpdateWearCostumes(oldList, newList, pErrCode=>{
                    if(pErrCode == GameLib.NetManager.ErrorCode.Success){
                        UISceneController.Instance.TCPLoader(false);
                        CustomEventManager.DispatchEvent(CustomEvt.REFRESH_PROFILE, new object[0]);
                        UISceneController.Instance.AlertBox(new AlertBox.AlertParam(AlertBox.AlertType.CONFIRM, new Vector2(700, 400), GameLib.NetTable.GetUITxt("mybag_msg_costume_confirm"), 32, "message_btn_confirm", "message_btn_cancel"), resultAlert => {
                            avatarViewer.AvatarUpdate();
                            base.OnPrevLeave(onCallBack);
                        });
                    }else{
                        GameLib.NetManager.CostumeRefresh((pErr) =>{
                            UISceneController.Instance.TCPLoader(false);
                            if (pErr != GameLib.NetManager.ErrorCode.Success){
                                UISceneController.Instance.AlertBox(new AlertBox.AlertParam(AlertBox.AlertType.CONFIRM, new Vector2(700, 400), GameLib.NetTable.GetSystemTxt(pErr.ToString()), 32, "message_btn_confirm", "message_btn_cancel"), null);
                                return;
                            }
                            UISceneController.Instance.AlertBox(new AlertBox.AlertParam(AlertBox.AlertType.CONFIRM, new Vector2(700, 400), GameLib.NetTable.GetSystemTxt(pErrCode.ToString()), 32, "message_btn_confirm", "message_btn_cancel"), null);
                            base.OnPrevLeave(onCallBack);
                        });
                    }
                });


            }
            else {
                avatarViewer.BackAvatar();
                base.OnPrevLeave(onCallBack);
            }

        });
    }

    /// <summary>
    /// Each effect starts on its reward box, showing the box's reward sprite.
    /// </summary>
    private IEnumerator reqReinforceIEnumerator(){
        rawardBase.ArrayEvent((idx, box) =>
        {
            objUpgradeEffectList[idx].transform.position = box.transform.position;
            objUpgradeEffectList[idx].transform.Find("ReinforceMat").GetComponent<Image>().sprite = box.imgReward.sprite;
            objUpgradeEffectList[idx].SetActive(true);
        });
        SingletonWithMono<SoundManager>.Instance.PlaySfx(SoundManager.SfxName.grade_promotion, 0f, false, SoundManager.FadeState.None, 0f);

        // Steps of 0.05 every 0.025 s reach 2 after 40 steps. The lerp factor is moveTimer - 1
        // plus the offset, clamped, so with offset 0 the effects stay on their boxes for the first
        // half and move linearly to targetTransform in the second; at 1.5 they are halfway.
        while (moveTimer < 2)
        {
            rawardBase.ArrayEvent((idx, box) => {
                Vector3 target = Vector3.Lerp(box.transform.position, targetTransform.position, Mathf.Clamp01(moveTimer - 1f + moveOffset[idx]));
                objUpgradeEffectList[idx].transform.position = target;
            });
            //일정시간 까지 움적이기
            moveTimer += 0.05f;
            yield return WaitSecond.Get(0.025f);
        }

        ///일정 타임지나고
        objMasterEffect.SetActive(true);

        // After one second, back navigation is allowed again and the crown effect is hidden.
        GameLib.GameTimer.CallInterval(this,1f, () => {
            UISceneController.Instance.IsAllowMoveBack = true;
            objMasterEffect.SetActive(false);
        });

        // White fade in over 0.5 s, then fade out while the flying effects are hidden.
        UISceneController.Instance.SetFader(ScreenFader.Type.FadeIn, Color.white, 0.5f, 0, true);
        yield return WaitSecond.Get(0.5f);
        UISceneController.Instance.SetFader(ScreenFader.Type.FadeOut, Color.white, 0.5f, 0, false);
        objUpgradeEffectList.ListEvent(effect =>
        {
            effect.SetActive(false);
        });
        yield return WaitSecond.Get(0.3f);

        // Refreshes the panel and lifts the input block before the result popup opens.
        UpdateReinforceInfo();
        objPrevent.SetActive(false);

        PopAdvanceVehicle pav = SingletonWithMono<PopupManager>.Instance.OpenPopup<PopAdvanceVehicle>();

        // The upgraded ride is the same set's grade + 1 row of the ride that was reinforced, and
        // it becomes the selection shown in the popup.
        RidingGradeParam pa = GameLib.NetTable.GetRidingGradeParam(beforeVehicle);
        RidingGradeParam nextParam = GameLib.NetTable.GetRidingGradeParamTypeAndGrade(pa.set_type, pa.grade + 1);
        selectedVehicle = nextParam.key;

        pav.InitData(selectedVehicle,()=>{
        });
    }

    [System.Runtime.CompilerServices.MethodImpl (System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    void ReinforceEvent(){
        // Stopping by name only stops coroutines started with the string overload, as the call
        // below is, so a running animation restarts from moveTimer 0.
        StopCoroutine("reqReinforceIEnumerator");
        moveTimer = 0;
        StartCoroutine("reqReinforceIEnumerator");
    }

    /// <summary>버튼 비활성</summary>
    [System.Runtime.CompilerServices.MethodImpl (System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    void SetReinforcebuttons(bool pEnable){
        // The sprites and listeners set here are set again by UpdateReinforceInfo, which runs
        // below on the cleared selection.
        btnReinforce.onClick.RemoveAllListeners();
        btnReinforceInfo.onClick.RemoveAllListeners();
        if (!pEnable){
            btnReinforce.GetComponent<Image>().sprite = sprButtons[3];
            btnReinforceInfo.GetComponent<Image>().sprite = sprButtons[3];
        }else{
            btnReinforce.GetComponent<Image>().sprite = sprButtons[2];
            btnReinforceInfo.GetComponent<Image>().sprite = sprButtons[1];
            btnReinforce.onClick.AddListener(OnReinforce);
            btnReinforceInfo.onClick.AddListener(OnReinforceInfo);
        }
        selectedVehicle = string.Empty;
        UpdateReinforceInfo();
    }
}
