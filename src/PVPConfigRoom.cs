/// <summary>
/// Drives the room-settings panel of a PVP config popup: category tabs, a five-slot rotating disc
/// carousel for picking the game mode, observer toggles, quiet and password switches, and the
/// room-name input. Every setting is read from and written to the parent popup (its roomInfo,
/// RoomCategory and RoomMode) through proxy properties, so OnInitialize must supply that popup
/// before BuildElement, run from OnEnable, does anything. BuildElement filters the available modes
/// into modeList and lays the discs out around the current mode. OnSelectedMode then syncs the mode
/// label, confirm button, quiet toggle and observer toggles. Buttons and horizontal drags rotate
/// the carousel through RemoveNInsertDisc, which sets RoomMode to whatever lands in the center slot
/// and regenerates the room name.
/// </summary>
public class PVPConfigRoom : UnityEngine.EventSystems.UIBehaviour {

    /// <summary>
    /// Half-transparent grey applied to the password and silence labels while their option is off.
    /// </summary>
    private static readonly UnityEngine.Color DIM_COLOR      = new UnityEngine.Color32(200, 200, 200, 128);
    /// <summary>
    /// Slot index of the center disc; the mode shown there is the selected RoomMode.
    /// </summary>
    private static readonly int  MODE_PIVOT_IDX = 2;
    /// <summary>
    /// DISC_POSX, DISC_SIZE and DISC_DEPTH are parallel five-entry tables indexed by slot from left
    /// to right, used for the initial layout in RefrormDiscImage and as tween targets in MoveDisc;
    /// showModeList is read with the same indices, so it can hold at most five images.
    /// </summary>
    private static readonly float[]  DISC_POSX       = new float[] { -185f, -100f, 0f, 100f, 185f };
    private static readonly UnityEngine.Vector2[] DISC_SIZE       = new UnityEngine.Vector2[] { UnityEngine.Vector2.one * 113f, UnityEngine.Vector2.one * 138f, UnityEngine.Vector2.one * 155f, UnityEngine.Vector2.one * 138f, UnityEngine.Vector2.one * 113f }; 
    private static readonly int[]    DISC_DEPTH      = new int[] { 0, 2, 3, 2, 1 };

    /// <summary>
    /// Position in modeList whose disc carries the rectNotObserver marker. BuildElement sets it to
    /// 3 when mode 4 is in the list; otherwise it keeps its earlier value, starting at 2.
    /// </summary>
    private int NOT_AVAILABLE_OBSERVER_IDX = 2;

    /// <summary>
    /// Tab categories for players above level 10; the tab index from TabGroup is a position in
    /// whichever of these two lists categoryGroups points at.
    /// </summary>
    private static readonly System.Collections.Generic.List<GameLib.UIHelper.PvpCategory> NormalCategory = new System.Collections.Generic.List<GameLib.UIHelper.PvpCategory>{
                                                                                GameLib.UIHelper.PvpCategory.Relation,
                                                                                GameLib.UIHelper.PvpCategory.Famliy,
                                                                                GameLib.UIHelper.PvpCategory.Couple, 
                                                                                GameLib.UIHelper.PvpCategory.Beginner,
                                                                                GameLib.UIHelper.PvpCategory.Experter,
                                                                                GameLib.UIHelper.PvpCategory.Master,
                                                                            };

    /// <summary>
    /// Tabs for players at level 10 or below: Freshman comes first and Master is dropped.
    /// </summary>
    private static readonly System.Collections.Generic.List<GameLib.UIHelper.PvpCategory> FreshCategory = new System.Collections.Generic.List<GameLib.UIHelper.PvpCategory>{
                                                                                GameLib.UIHelper.PvpCategory.Freshman,
                                                                                GameLib.UIHelper.PvpCategory.Relation,
                                                                                GameLib.UIHelper.PvpCategory.Famliy,
                                                                                GameLib.UIHelper.PvpCategory.Couple, 
                                                                                GameLib.UIHelper.PvpCategory.Beginner,
                                                                                GameLib.UIHelper.PvpCategory.Experter,
                                                                            };

    [UnityEngine.SerializeField] private ButtonGroup                          TabGroup;
    [UnityEngine.SerializeField] private UnityEngine.UI.Button                btnL;
    [UnityEngine.SerializeField] private UnityEngine.UI.Button                btnR;

    [UnityEngine.SerializeField] private UnityEngine.UI.Toggle toggleSilence;
    [UnityEngine.SerializeField] private UnityEngine.UI.Toggle                toggleUsePass;

    /// <summary>
    /// Indexed by observer mode value: observerModeIdx selects the toggle that should be on.
    /// </summary>
    [UnityEngine.SerializeField] private UnityEngine.UI.Toggle[] tgObservers;
    [UnityEngine.SerializeField] private UnityEngine.GameObject objFreshMan;
    [UnityEngine.SerializeField] private UnityEngine.GameObject objFreshMan_img;
    [UnityEngine.SerializeField] private UnityEngine.GameObject objBeginner;

    [UnityEngine.SerializeField] private UnityEngine.GameObject objQuiet;

    [UnityEngine.SerializeField] private UnityEngine.UI.Dropdown              dropBGColor;
    [UnityEngine.SerializeField] private UnityEngine.UI.Dropdown              dropTxtColor;

    [UnityEngine.SerializeField] private NInputFieldCtrl                      inputRoomName;
    [UnityEngine.SerializeField] private NInputFieldCtrl                      inputPassword;
    [UnityEngine.SerializeField] private DragDirection                        gestureJudgement;

    [UnityEngine.SerializeField] private UnityEngine.UI.Text                  textSelectMode;
    [UnityEngine.SerializeField] private UnityEngine.UI.Text                  txtPasssWord;
    [UnityEngine.SerializeField] private UnityEngine.UI.Text                  txtSilenceMent;
    [UnityEngine.SerializeField] private UnityEngine.UI.Image                 crownSpr;
    [UnityEngine.SerializeField] private UnityEngine.Sprite[]                 referSprBG;
    [UnityEngine.SerializeField] private UnityEngine.Sprite[]                 referSprDisc;
    [UnityEngine.SerializeField] private UnityEngine.RectTransform            inputRoomNameRect;
    [UnityEngine.SerializeField] private UnityEngine.RectTransform rectFreshMan;
    [UnityEngine.SerializeField] private UnityEngine.RectTransform rectBeginner;
    [UnityEngine.SerializeField] private UnityEngine.RectTransform rectNotObserver;
    [UnityEngine.SerializeField] private UnityEngine.Sprite                   referSprBlack;

    [UnityEngine.SerializeField] private  System.Collections.Generic.List<UnityEngine.UI.Image> showModeList;

    /// <summary>
    /// These four properties keep no state of their own; they read and write the parent popup, so
    /// parentPop must be set before any of them is touched.
    /// </summary>
    private bool pvpQuietMode {
        get { return parentPop.roomInfo.isQuiet;    }
        set { parentPop.roomInfo.isQuiet = value;   }
    }

    private GameLib.UIHelper.PvpCategory pvpCategory {
        get { return parentPop.RoomCategory; }
        set { parentPop.RoomCategory = value; }
    }

    private int optionModeIndex {
        get { return (int)parentPop.RoomMode; }
        set {
            parentPop.RoomMode = (GameLib.UIHelper.PvpMode)value;
        }
    }

    private int observerModeIdx {
        get   { return (int)parentPop.roomInfo.observerMode;  }
        set   { parentPop.roomInfo.observerMode =  (PVPLobby_NetHandler.PVPDataRoom.ObserverMode)value;}
    }

    /// <summary>
    /// Modes offered in the carousel, in ascending mode order: Key is the PvpMode value, Value is
    /// the disc sprite. Positions in this list, not mode values, are what modeSprIdxList and
    /// NOT_AVAILABLE_OBSERVER_IDX hold.
    /// </summary>
    private     System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<int, UnityEngine.Sprite>>  modeList = new System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<int, UnityEngine.Sprite>>();
    /// <summary>
    /// Parallel to showModeList: entry n is the modeList position shown by slot n, so entry
    /// MODE_PIVOT_IDX is the selected mode.
    /// </summary>
    private     System.Collections.Generic.List<int> modeSprIdxList = new System.Collections.Generic.List<int>();

    /// <summary>
    /// Title, caret and placeholder rects of the room-name field, looked up once in InitQuietRect
    /// and shifted together by UpdateTitleSilenceStatus.
    /// </summary>
    private UnityEngine.RectTransform rectTransfInputCaret;
    private UnityEngine.RectTransform rectTransfTitle;
    private UnityEngine.RectTransform rectTransfPlaceHolder;
    /// <summary>
    /// Original parent of the marker, restored whenever no visible disc shows the marked position.
    /// </summary>
    private UnityEngine.Transform notObserverParent;

    private PopPvpRoomConfig parentPop;

    private System.Collections.Generic.List<GameLib.UIHelper.PvpCategory> categoryGroups;

    /// <summary>
    /// Number of 80-pixel drag steps already turned into disc moves during the current drag; reset
    /// to 0 at drag start and in BuildElement.
    /// </summary>
    private     int      preveModeIdx;
    /// <summary>
    /// Silence toggle state saved on entering mode 8 or 11; null means nothing is saved and the
    /// toggle is under user control.
    /// </summary>
    private     bool? isPreQuietMode;

    protected override void Awake() {
        // Cached here, before the marker is ever reparented onto a disc.
        notObserverParent = rectNotObserver.parent;
        for (int idx = 0; idx < tgObservers.Length; idx++) {
            // Copy the loop index so each listener captures its own value rather than the shared
            // loop variable.
            int observerIdx = idx;
            this.tgObservers[idx].onValueChanged.AddListener((pOn)=> {
                // Toggles being switched off, including those UpdateObserverToggles turns off, do
                // nothing; only the newly selected one records the mode.
                if(!pOn) return;
                observerModeIdx = observerIdx;
                UpdateObserverToggles();
            });
        }

        toggleSilence.onValueChanged.AddListener(OnSilenceChanged);
        toggleUsePass.onValueChanged.AddListener(OnPAssFlagChanged);

        // The left button acts as a rightward drag: the last disc is dropped and the previous mode
        // enters on the left. The right button does the reverse.
        this.btnL.onClick.AddListener(()=> { this.OnMoveDisc(DragDirection.Direction.RIGHT);});
        this.btnR.onClick.AddListener(()=> { this.OnMoveDisc(DragDirection.Direction.LEFT); });
    }

    /// <summary>
    /// Must run before the panel is enabled; BuildElement returns immediately while parentPop is
    /// null.
    /// </summary>
    public void OnInitialize(PopPvpRoomConfig pPop) { parentPop = pPop;}

    protected override void OnDisable() {
        // The coroutines were started by name, so they can only be stopped by the same names here.
        base.StopCoroutine("FreshmanTimer");
        base.StopCoroutine("BeginnerTimer");
    }

    protected override void OnEnable() {
        this.BuildElement();
    }

    /// <summary>
    /// Labels each tab from the text table with the key pvp_category_ plus the two-digit category
    /// value, e.g. 3 gives pvp_category_03, and pins the Freshman and Beginner badges next to their
    /// tabs.
    /// </summary>
    private void InitQuietRect() {
        for (int idx = 0; idx < categoryGroups.Count; idx++) {
            GameLib.UIHelper.PvpCategory pvpCategory = categoryGroups[idx];
            var buttonFx = TabGroup.GetButtonFx(idx);

            if (buttonFx == null) continue;
            buttonFx.GetComponentInChildren<UnityEngine.UI.Text>().text = GameLib.NetTable.GetUITxt(string.Format("pvp_category_{0:D2}", (int)pvpCategory));

            if(!pvpCategory.ContainEqualss(GameLib.UIHelper.PvpCategory.Freshman, GameLib.UIHelper.PvpCategory.Beginner)) continue;

            UnityEngine.RectTransform rt = buttonFx.GetComponent<UnityEngine.RectTransform>();
            if(rt == null) continue;

            // World-space offset from the tab: 0.67 units left and 1.25 units up.
            UnityEngine.Vector2 pos = new UnityEngine.Vector2(rt.position.x - 0.67f, rt.position.y + 1.25f);
            UnityEngine.RectTransform applyElem = pvpCategory == GameLib.UIHelper.PvpCategory.Freshman ? rectFreshMan : rectBeginner;
            
            applyElem.position = pos;
        }

        // The field's child rects are looked up only on the first call.
        if(rectTransfTitle == null) {
            UnityEngine.UI.LayoutElement layoutTitle = null;
            layoutTitle = inputRoomName.inputText.GetComponentInChildren<UnityEngine.UI.LayoutElement>();
            rectTransfInputCaret = layoutTitle != null ? layoutTitle.GetComponent<UnityEngine.RectTransform>() : null;
            rectTransfTitle = inputRoomName.inputText.textComponent.GetComponent<UnityEngine.RectTransform>();
            rectTransfPlaceHolder = inputRoomName.inputText.placeholder.GetComponent<UnityEngine.RectTransform>();
        }

        bool present = parentPop.roomInfo.isQuiet;
        // Setting isOn to its current value raises no change event, so the layout is applied
        // directly; otherwise assigning it runs OnSilenceChanged, which also writes quiet mode
        // back and regenerates the room name.
        if(toggleSilence.isOn == present) {
            UpdateTitleSilenceStatus(toggleSilence.isOn); 
        } else {
            toggleSilence.isOn = present;
        }
        // OnActivatePassword runs here only when the value actually changes.
        toggleUsePass.isOn = parentPop.roomInfo.isPassLock;
    }
    
    public void BuildElement() {

        // OnEnable can fire before OnInitialize; nothing is built until the parent is known.
        if(parentPop == null) return;

        objFreshMan.SetActive(false);
        objBeginner.SetActive(false);
        dropBGColor.Hide();
        dropTxtColor.Hide();

        isPreQuietMode = null;

        // Level 10 or below counts as freshman: it selects FreshCategory and starts the extra
        // badge timer.
        bool freshman = GameLib.NetManager.user.lvl <= 10;
        
        categoryGroups = freshman ? FreshCategory : NormalCategory;

        InitQuietRect();

        objFreshMan_img.SetActive(freshman);

        if (freshman) {
            base.StartCoroutine("FreshmanTimer");
        }

        // The Beginner badge is shown for three seconds on every build, whatever the level.
        base.StartCoroutine("BeginnerTimer");

        var isVip = GameLib.NetManager.IsVip;
        dropBGColor.gameObject.SetActive(isVip);
        dropTxtColor.gameObject.SetActive(isVip);
        crownSpr.gameObject.SetActive(isVip);
        if (isVip) {
            // Listeners are cleared first because BuildElement runs on every enable and would
            // otherwise stack duplicates.
            dropBGColor.onValueChanged.RemoveAllListeners();
            dropBGColor.onValueChanged.AddListener((pResult) => {
                parentPop.roomInfo.bgColor = (uint)pResult;
                inputRoomName.inputText.image.sprite = referSprBG[pResult];
            });
            dropTxtColor.onValueChanged.RemoveAllListeners();
            dropTxtColor.onValueChanged.AddListener((pResult) => {
                parentPop.roomInfo.txtColor = (uint)pResult;
                inputRoomName.inputText.textComponent.color = GameLib.UIHelper.COLOR_VIP_TEXT[pResult];
            });
            // Assigning the stored values fires the listeners above when the value differs, which
            // applies the matching background sprite and text colour.
            dropBGColor.value = (int)parentPop.roomInfo.bgColor;
            dropTxtColor.value = (int)parentPop.roomInfo.txtColor;
        } else {
            // In this branch isVip is false, so these always pick the black sprite and white text.
            inputRoomName.inputText.image.sprite           = (!isVip) ? referSprBlack : referSprBG[0];
            inputRoomName.inputText.textComponent.color    = (!isVip) ? UnityEngine.Color.white : GameLib.UIHelper.COLOR_VIP_TEXT[0];
        }
        // Without the colour dropdowns the name field is 623 wide; with them it is 343.
        inputRoomNameRect.sizeDelta = (!isVip) ? new UnityEngine.Vector2(623f, 41f) : new UnityEngine.Vector2(343f, 41f);

        TabGroup.SetCallback(OnTabGroup);

        // Tab index of the stored category, or -1 if that category is not in the current tab list,
        // e.g. Master for a freshman.
        int c = -1;

        for (int idx = 0; idx < categoryGroups.Count; idx++) {
            if (categoryGroups[idx] == parentPop.RoomCategory) {
                c = idx;
                break;
            }
        }

        TabGroup.ShowFirst(c);

        preveModeIdx = 0;

        gestureJudgement.SetBeginDragListenner(OnGestureBeginDrag);
        gestureJudgement.SetDragListenner(this.OnDragListenner);

        inputRoomName.text = parentPop.roomInfo.topic;

        inputRoomName.SetChangedTextListenner(OnTextChangedRoomName);
        inputRoomName.SetCompleteTextListenner(OnTextCompleteRoomName);
        inputPassword.text = string.Empty;
        inputPassword.SetChangedTextListenner(OnTextChangedPassword);

        // Both lists are rebuilt from scratch; RefrormDiscImage appends to modeSprIdxList and
        // relies on it starting empty.
        modeList.Clear();
        modeSprIdxList.Clear();

        // referSprDisc is indexed by PvpMode value, so i is both the mode and its sprite index.
        for (int i = 0; i < referSprDisc.Length; ++i) {
            if (((GameLib.UIHelper.PvpMode)i).ContainEqualss(GameLib.UIHelper.PvpMode.WEDDING, GameLib.UIHelper.PvpMode.LOVE_PARTY, GameLib.UIHelper.PvpMode.ALL)) {
                continue;
            }

            // Mode 8 is offered only to players in a family, mode 11 only to couples while it is
            // not disabled.
            if (i == 8 && !GameLib.NetManager.user.isFamJoin) {
                continue;
            }

            if (i == 11 && (!GameLib.NetManager.user.isCouple || GameLib.NetManager.DisableCoupleBattleParty)) {
                continue;
            }

            modeList.Add(new System.Collections.Generic.KeyValuePair<int, UnityEngine.Sprite>(i, referSprDisc[i]));

            // This runs after the add, so mode 4 is present; the marker position becomes 3
            // regardless of where mode 4 sits in modeList.
            if(i == 4) {
                // 아이템 사용불가시 인덱스
                NOT_AVAILABLE_OBSERVER_IDX = i - 1;
            }
        }

        // Layout must come before OnSelectedMode, which reads optionModeIndex to refresh labels
        // and toggles.
        RefrormDiscImage();
        OnSelectedMode();
    }

    /// <summary>
    /// Stores the lock flag, dims the password label when off and blocks input to the password
    /// field.
    /// </summary>
    private void OnActivatePassword(bool pActivate) {
        parentPop.roomInfo.isPassLock = pActivate;
        txtPasssWord.color        = !pActivate ? DIM_COLOR : UnityEngine.Color.white;
        inputPassword.inputText.interactable = inputPassword.interactable = pActivate;
    }

    /// <summary>
    /// With silence on, the title, caret and placeholder are narrowed by 140 instead of 30 and
    /// moved to x 60 instead of 5 together, so they stay aligned, and the quiet object is shown.
    /// </summary>
    private void UpdateTitleSilenceStatus(bool pSilence) {
        txtSilenceMent.color    = !pSilence ? DIM_COLOR : UnityEngine.Color.white;
        // Before InitQuietRect has cached the rects, only the label colour changes.
        if(rectTransfTitle == null) return;
        UnityEngine.Vector2 inputArea = new UnityEngine.Vector2((!pSilence) ? -30f : -140f, rectTransfTitle.sizeDelta.y);
        UnityEngine.Vector2 inputPos  = new UnityEngine.Vector2( (!pSilence) ?   5f :  60f, rectTransfTitle.anchoredPosition.y);
        rectTransfTitle.sizeDelta = inputArea;
        rectTransfTitle.anchoredPosition = inputPos;
        if(rectTransfInputCaret != null) {
            rectTransfInputCaret.sizeDelta = inputArea; 
            rectTransfInputCaret.anchoredPosition = inputPos; 
        }
        if(rectTransfPlaceHolder != null) {
            rectTransfPlaceHolder.sizeDelta = inputArea;
            rectTransfPlaceHolder.anchoredPosition = inputPos;
        }
        objQuiet.SetActive(pSilence);
    }

    /// <summary>
    /// Lays the five discs out around the current mode: baseIdx is the mode's position in modeList,
    /// and slot n shows position baseIdx - (2 - n), wrapping around the list.
    /// </summary>
    private void RefrormDiscImage() {
        UnityEngine.Transform pParents = null;

        int                                                   baseIdx = -1;
        System.Collections.Generic.KeyValuePair<int, UnityEngine.Sprite> recvSpr;
        for (int i = 0; i < modeList.Count; ++i) {
            recvSpr = modeList[i];
            if (recvSpr.Key != optionModeIndex) {
                continue;
            }

            baseIdx = i;
            break;
        }

        for (int i = 0; i < this.showModeList.Count; ++i) {
            int refSrcIdx        = MODE_PIVOT_IDX - i;
            // Example with 10 modes and baseIdx 0: slots 0 to 4 get positions 8, 9, 0, 1, 2. If
            // the mode is not in the list, baseIdx stays -1 and the center slot gets position
            // Count - 1.
            int refModeIdx       = (baseIdx - refSrcIdx >= 0 ? baseIdx - refSrcIdx : modeList.Count - (refSrcIdx - baseIdx)) % modeList.Count;
            modeSprIdxList.Add(refModeIdx);
            this.showModeList[i].sprite              = modeList[refModeIdx].Value;
            this.showModeList[i].rectTransform.anchoredPosition = new UnityEngine.Vector2(DISC_POSX[i], 0);
            this.showModeList[i].rectTransform.sizeDelta        = DISC_SIZE[i];
            this.showModeList[i].transform.SetSiblingIndex(DISC_DEPTH[i]);
            // If several slots show the marked position, as with fewer than five modes, the last
            // one wins.
            if (refModeIdx == NOT_AVAILABLE_OBSERVER_IDX) {
                pParents = this.showModeList[i].transform;
            }
        }

        UpdateTransformNotAvailableObserver(pParents);
    }

    /// <summary>
    /// Turns a horizontal drag into disc moves: total x movement since the drag began is counted in
    /// steps of 80, and one move is made each time a new step is reached. Example: 170 pixels gives
    /// 2 steps; with one step already used, one more move is made and preveModeIdx becomes 2.
    /// </summary>
    private void OnDragListenner(DragDirection.Direction pDir, UnityEngine.Vector2 pStDelta, UnityEngine.Vector2 pDeltaSum) {
        float dragDelta = pDeltaSum.x - pStDelta.x;

        if (UnityEngine.Mathf.Abs(dragDelta) < 80f ) {
            return;
        }

        int steps = (int)UnityEngine.Mathf.Abs(dragDelta / 80f);

        if (steps > preveModeIdx ) {
            // While the discs are still tweening the step is not recorded, so a later drag event
            // retries it.
            if (LeanTween.isTweening(showModeList[0].gameObject)) {
                return;
            }
            // Only one move is made per event even if several steps were crossed at once;
            // preveModeIdx still jumps to the full count.
            OnMoveDisc(pDir);
            preveModeIdx = steps;
        }
    }

    /// <summary>
    /// A LEFT move advances to the next mode and RIGHT goes back; OnSelectedMode then refreshes
    /// everything that depends on the new mode.
    /// </summary>
    private void OnMoveDisc(DragDirection.Direction pDir) {
        RemoveNInsertDisc(pDir == DragDirection.Direction.LEFT);
        this.OnSelectedMode();
    }

    /// <summary>
    /// Rotates the carousel by one. With pRemoveFirst, slot 0 is dropped and the position after the
    /// last slot is appended, wrapping to 0; otherwise the last slot is dropped and the position
    /// before slot 0 is prepended, wrapping to Count - 1. Example with 10 modes: 8,9,0,1,2 becomes
    /// 9,0,1,2,3 and the center shows position 1.
    /// </summary>
    private void RemoveNInsertDisc(bool pRemoveFirst) {
        int removeIdx  = (!pRemoveFirst ? this.showModeList.Count - 1 : 0); // index
        int reInsertOrigin = -1;

        this.modeSprIdxList.RemoveAt(removeIdx);

        if (pRemoveFirst) {
            int modLastIdx = this.modeSprIdxList.Count-1;
            reInsertOrigin = this.modeSprIdxList[modLastIdx] + 1;
            reInsertOrigin = reInsertOrigin < modeList.Count ? reInsertOrigin : 0;
        } else {
            reInsertOrigin = modeSprIdxList[0] - 1;
            reInsertOrigin = reInsertOrigin >= 0 ? reInsertOrigin : modeList.Count - 1;
        }

        this.modeSprIdxList.Insert(!pRemoveFirst ? 0 : this.modeSprIdxList.Count, reInsertOrigin);

        // The dropped Image is reused for the entering disc rather than creating a new one.
        UnityEngine.UI.Image item = this.showModeList[removeIdx];
        

        System.Collections.Generic.KeyValuePair<int, UnityEngine.Sprite> recvSpr = modeList[reInsertOrigin];
        item.sprite = recvSpr.Value;

        // The reused disc starts 200 left or right of center at zero size, so the tweens in
        // MoveDisc grow it into its slot.
        item.rectTransform.anchoredPosition = !pRemoveFirst ? new UnityEngine.Vector2(-200, 0) :  new UnityEngine.Vector2(200f, 0);
        item.rectTransform.sizeDelta        = UnityEngine.Vector2.zero;
        
        // showModeList is reordered the same way as modeSprIdxList, keeping the two lists
        // parallel.
        this.showModeList.RemoveAt(removeIdx);
        this.showModeList.Insert(!pRemoveFirst ? 0 : this.showModeList.Count, item);

        for (int idx = 0; idx < showModeList.Count; idx++) {
            MoveDisc(idx);
        }

        // The center entry decides the new RoomMode.
        int pivotModeIdx = this.modeSprIdxList[MODE_PIVOT_IDX];

        UnityEngine.Transform pParents = null;
        for (int i = 0; i < this.modeSprIdxList.Count; ++i) {
            if (this.modeSprIdxList[i] == NOT_AVAILABLE_OBSERVER_IDX) {
                pParents = this.showModeList[i].transform;
            }
        }

        UpdateTransformNotAvailableObserver(pParents);
        System.Collections.Generic.KeyValuePair<int, UnityEngine.Sprite> recvMode = modeList[pivotModeIdx];
        optionModeIndex = recvMode.Key;

        // Moving the carousel replaces the room name with a fresh random one for the new mode.
        UpdateRandomRoomName();
    }

    /// <summary>
    /// Shows rectNotObserver on the given disc at offset -10,-10 with unit scale, or hides it and
    /// returns it to its original parent when no disc was found.
    /// </summary>
    private void UpdateTransformNotAvailableObserver(UnityEngine.Transform pParents) {
        bool exsitItem =  pParents != null;
        rectNotObserver.gameObject.SetActive(exsitItem);
        if(exsitItem) {
            rectNotObserver.SetParent(pParents);
            rectNotObserver.localScale = UnityEngine.Vector3.one;
            rectNotObserver.anchoredPosition = new UnityEngine.Vector2(-10f, -10f);
        } else {
            rectNotObserver.SetParent(notObserverParent);
        }
    }

    /// <summary>
    /// Tweens slot pIdx's image to that slot's x and size over 0.3 seconds; the draw order from
    /// DISC_DEPTH is applied at once.
    /// </summary>
    private void MoveDisc(int pIdx) {
        LeanTween.moveX(showModeList[pIdx].rectTransform, DISC_POSX[pIdx], 0.3f);
        this.showModeList[pIdx].transform.SetSiblingIndex(DISC_DEPTH[pIdx]);
        LeanTween.size(showModeList[pIdx].rectTransform, DISC_SIZE[pIdx], 0.3f);
    }

    /// <summary>
    /// Refreshes everything that depends on RoomMode. Values of 12 and above are shown with text
    /// key 12 and disable the confirm button.
    /// </summary>
    private void OnSelectedMode() {
        int i = optionModeIndex;
        bool isAvailableMode = optionModeIndex < 12;
        if(!isAvailableMode) i = 12;

        // Entering mode 8 or 11 saves the silence state, forces it off and locks the toggle; mode
        // 8 also cannot keep observer mode 1. The else branch restores the saved state whenever
        // one exists, including on a direct switch from one of these modes to the other.
        if (!isPreQuietMode.HasValue && optionModeIndex.ContainEqualss(8, 11)) {
            isPreQuietMode = toggleSilence.isOn;
            // Turning the toggle off runs OnSilenceChanged if it was on, which also updates quiet
            // mode and the room name.
            toggleSilence.isOn = false;
            toggleSilence.interactable = false;
            if (optionModeIndex == 8 && observerModeIdx == 1) { // 도전장<->BG관전
                observerModeIdx = 0;
            }
        } else {
            if (isPreQuietMode != null) {
                toggleSilence.interactable = true;
                toggleSilence.isOn = isPreQuietMode.Value;
                isPreQuietMode = null;
            }
        }

        textSelectMode.text = GameLib.NetTable.GetUITxt(string.Format("pvp_gamemode_{0:D2}", i));

        parentPop.ActiveBtnConfirm(isAvailableMode);

        // This runs the toggle's listener when it was off; UpdateObserverToggles is called
        // afterwards in any case so the others are switched off and the checkmarks refreshed.
        tgObservers[observerModeIdx].isOn = true;
        this.UpdateObserverToggles();

        parentPop.UpdateShowTab();
    }

    /// <summary>
    /// CLUB disables every observer toggle, FAM_BATTLE_PARTY disables toggle 1, and other modes
    /// enable all unless observing is disabled globally. Only the selected toggle keeps isOn, and
    /// its checkmark shows only when it is enabled.
    /// </summary>
    private void UpdateObserverToggles() {
        var mode = (GameLib.UIHelper.PvpMode)optionModeIndex;
        for (int i = 0; i < tgObservers.Length; i++) {
            bool result;
            switch (mode) {
                case GameLib.UIHelper.PvpMode.CLUB:
                    result = false;
                    break;
                case GameLib.UIHelper.PvpMode.FAM_BATTLE_PARTY:
                    result = (i != 1) && !GameLib.NetManager.DisableObserver;
                    break;
                default:
                    result = !GameLib.NetManager.DisableObserver;
                    break;
            }
            this.tgObservers[i].enabled = result;
            bool isSelected = observerModeIdx == i;
            if(!isSelected && tgObservers[i].isOn) tgObservers[i].isOn = false;
            tgObservers[i].graphic.gameObject.SetActive(result&&isSelected);
        }
    }

    /// <summary>
    /// The name depends on the mode and the silence toggle; it is written to the hint, the stored
    /// topic, the field and its text component, replacing any name the user typed.
    /// </summary>
    private void UpdateRandomRoomName() {
        string randomName = GameLib.UIHelper.GetPVPRandomRoomName(optionModeIndex, toggleSilence.isOn);
        inputRoomName.Hint = randomName;
        parentPop.roomInfo.topic = randomName;
        inputRoomName.inputText.text = randomName;
        inputRoomName.inputText.textComponent.text = randomName;
    }

    /// <summary>
    /// Shows the freshman badge for three seconds; started by name so OnDisable and OnTabGroup can
    /// stop it.
    /// </summary>
    private System.Collections.IEnumerator FreshmanTimer() {
        const float SEC = 3f;

        objFreshMan.SetActive(true);

        yield return WaitSecond.Get(SEC);

        objFreshMan.SetActive(false);
    }

    private System.Collections.IEnumerator BeginnerTimer() {
        objBeginner.SetActive(true);

        yield return WaitSecond.Get(3f);

        objBeginner.SetActive(false);
    }

    /// <summary>
    /// Updates the layout, stores the flag in roomInfo and regenerates the room name to match.
    /// </summary>
    private void OnSilenceChanged(bool pActive) {
        this.UpdateTitleSilenceStatus(pActive);

        pvpQuietMode = pActive;

        this.UpdateRandomRoomName();
    }

    private void OnPAssFlagChanged(bool pResult) {
        OnActivatePassword(pResult);
    }

    /// <summary>
    /// Records the chosen category from the current tab list. For Freshman and Beginner only, the
    /// timer named after the enum value, e.g. FreshmanTimer, is restarted so the badge shows again,
    /// and a random music pick is made.
    /// </summary>
    private void OnTabGroup(int pidx) {
        pvpCategory = categoryGroups[pidx];
        if(!pvpCategory.ContainEqualss(GameLib.UIHelper.PvpCategory.Freshman, GameLib.UIHelper.PvpCategory.Beginner)) return;

        string timerName = string.Format("{0}Timer", this.pvpCategory);
        base.StopCoroutine(timerName);
        base.StartCoroutine(timerName);
        parentPop.configMusic.SetRandomMusic();
    }

    /// <summary>
    /// Each new drag counts its steps from zero.
    /// </summary>
    private void OnGestureBeginDrag() {
        this.preveModeIdx = 0;
    }

    /// <summary>
    /// Banned words are replaced in both the field and the stored topic, on every change and again
    /// on completion.
    /// </summary>
    private void OnTextChangedRoomName(string pInputResult) {
        parentPop.roomInfo.topic = inputRoomName.text = FilterHelper.ReplaceBanword(pInputResult, FilterHelper.FilterType.CHAT);
    }
    private void OnTextCompleteRoomName(string pInputResult) {
        parentPop.roomInfo.topic = inputRoomName.text = FilterHelper.ReplaceBanword(pInputResult, FilterHelper.FilterType.CHAT);
    }
    /// <summary>
    /// The password is stored as typed, with no filtering.
    /// </summary>
    private void OnTextChangedPassword(string pInputResult) {
        parentPop.Password = inputPassword.text = pInputResult;
    }
}
