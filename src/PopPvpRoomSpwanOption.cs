/*
 * Runs a popup for creating a PvP room. The player picks a game mode from a five-slot rotating
 * disc carousel, a category from toggle buttons, an observer option and silence and password
 * settings, and VIP players also pick the name's background and text colours. OnEnter runs Init
 * (category set, VIP layout, input filters), then InitDisc (available modes and disc layout), then
 * SetBaseAction (button and toggle listeners), and then selects a default category. Rotating the
 * carousel with the buttons or a drag sets optionModeIndex from the centred disc and calls
 * OnSelectedMode, which relabels the mode and updates the confirm, silence, category and observer
 * controls. Confirm checks the input, passes every choice to the listener registered with
 * SetListenner, and closes the popup.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

using GameLib;

public class PopPvpRoomSpwanOption : UIBasePopup
{
    /// <summary>
    /// Light grey at about half alpha. It is applied to the silence and password labels while their
    /// option is off.
    /// </summary>
    private static readonly Color   DIM_COLOR = new Color(200f/255f, 200f/255f, 200f/255f, 128f/255f);

    private static float    DISC_POSY       = 20f;
    private static int      MODE_PIVOT_IDX      = 2;

    /// <summary>
    /// Layout for the five visible disc slots, indexed by slot. Slot 2 (MODE_PIVOT_IDX) sits at x 0
    /// with full scale and the highest sibling depth, so the centred disc is largest and drawn on
    /// top; the outer slots shrink to 0.725.
    /// </summary>
    private static float[]  DISC_POSX   =
        new float[5]{ -185f, -100f, 0f, 100f, 185f };
    private static float[]  DISC_RATIO =
        new float[5]{ .725f, .90f, 1f, .90f, .725f };
    private static int[]    DISC_DEPTH      =     
        new int[5]{ 0, 2, 3, 2, 1 };
    /// <summary>
    /// A position in modeList, not a mode key: whichever visible disc shows this list entry
    /// receives the rtNotObserver badge.
    /// </summary>
    private static readonly int     NOT_AVAILABLE_OBSERVER_IDX = 4;

    public  Toggle[]    btnCateGroups;

    public  Toggle[]    tgObservers;
    public  Toggle      toggleSilence;
    public  Toggle      toggleUsePass;
    public  Dropdown    dropBGColor;
    public  Dropdown    dropTxtColor;

    public  Button      btnConfirm;
    public  Button      btnCancle;
    public  Button      btnL, btnR;
    public  Button      btnGuide;

    public  NInputFieldCtrl     inputRoomName;
    public  NInputFieldCtrl     inputPassword;

    public  DragDirection       gestureJudgement;
    public  Text                textSelectMode;
    public  Text                txtPasssWord;

    public  Text                txtTitle;
    public  Text                txtSilenceMent;

    public  RectTransform       rectTransfSilence;
    private RectTransform       rectTransfInputCaret;
    private RectTransform       rectTransfTitle;
    private RectTransform       rectTransfPlaceHolder;

    /// <summary>
    /// Sprite slots as used here: [0] enabled confirm, [1] unselected or disabled, [2] selected,
    /// [3] unselected Freshman button.
    /// </summary>
    public  Sprite[]            referSprBtn;
    public  Sprite[]            referSprBG;
    public  Sprite[]            referSprDisc;
    public  Sprite              referSprBlack;
    public  Image               crownSpr;

    public  RectTransform       rtNotObserver;
    private Transform           notObserverParent;
    public  GameObject          objFreshMan;
    public  GameObject          objBeginner;
    public  GameObject[]        objObserverHls;

    public  List<Image>         showModeList;

    /// <summary>
    /// Modes offered on the carousel, in order. Each Key is the disc sprite index, and the centred
    /// entry's Key becomes optionModeIndex.
    /// </summary>
    private List< KeyValuePair<int, Sprite> >       modeList = new List<KeyValuePair<int, Sprite>>();
    /// <summary>
    /// For each visible slot, the modeList position it shows. It stays parallel to showModeList,
    /// five entries each.
    /// </summary>
    private List<int>                               modeSprIdxList = new List<int>();

    [SerializeField]
    private int optionCateIndex = 0;
    /// <summary>
    /// The category that was active before the last toggle switched on, used to restore it when a
    /// forced category is lifted.
    /// </summary>
    private UIHelper.PvpCategory prevCate = UIHelper.PvpCategory.ALL;

    [SerializeField]
    private int optionModeIndex = 0;
    /// <summary>
    /// The number of 80-unit drag steps already used in the current drag. It is reset when a drag
    /// begins.
    /// </summary>
    private int preveModeIdx = 0;

    private int observerModeIdx = 0;
    /// <summary>
    /// True while modes 6 or 7 force the Couple category and the category buttons are disabled.
    /// </summary>
    private bool bEnforceFixCategory = false;

    /// <summary>
    /// Null means no silence state is saved. A value is the silence setting saved before a mode
    /// forced it off.
    /// </summary>
    private bool? isPreQuietMode = null;

    public delegate void OnCallbackSpwanRoomOption(
        UIHelper.PvpMode pMode, UIHelper.PvpCategory pCate, string pRoomName,
        string pPass, int pBgColor, int pTxtColor,
        int pObserverMode, UIHelper.PvpRoomQuiteMode pQuietMode);
    private OnCallbackSpwanRoomOption callback;

    /// <summary>
    /// The categories behind btnCateGroups, one per button in the same order.
    /// </summary>
    private List<UIHelper.PvpCategory> categoryGroups;

    [MethodImpl(MethodImplOptions.NoInlining)]
    private int GetCategoryIdx(UIHelper.PvpCategory pCategory)
    {
        for(int a=0; a<categoryGroups.Count; ++a)
        {
            if(categoryGroups[a] == pCategory)
            {
                return a;
            }
        }
        
        return -1;
    }
    
    
    // ( ------------------------------------------------------ [ MonoBehaviour ] )
    [MethodImpl(MethodImplOptions.NoInlining)]
    protected override void OnDisable()
    {
        // The badge timers are started by name, so they can be stopped by name here and restarted
        // from the category listeners.
        StopCoroutine("FreshmanTimer");
        StopCoroutine("BeginnerTimer");
    }

    
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void SetListenner(OnCallbackSpwanRoomOption pCallback)
    {
        this.callback = pCallback;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public override void OnEnter()
    {
        FirebaseLogEvnet.Instance.FirebaseLogEvent("DANCING_HALL_ROOM_CREATE");

        objFreshMan.SetActive(false);
        objBeginner.SetActive(false);

        dropBGColor.Hide();
        dropTxtColor.Hide();

        // A non-null value makes the first OnSelectedMode call take its restore branch, which
        // unlocks the silence toggle and sets it off.
        isPreQuietMode = false;

        prevCate = UIHelper.PvpCategory.ALL;

        // The caret object may be missing, so it is stored as null and skipped by the null checks
        // in UpdateTitleSilenceStatus.
        LayoutElement inputCarot = inputRoomName.inputText.GetComponentInChildren<LayoutElement>();
        rectTransfInputCaret    = inputCarot != null ? inputCarot.GetComponent<RectTransform>() : null;
        rectTransfTitle         = inputRoomName.inputText.textComponent.GetComponent<RectTransform>();
        rectTransfPlaceHolder   = inputRoomName.inputText.placeholder.GetComponent<RectTransform>();

        // Init must run first: it fills categoryGroups and optionCateIndex handling, which
        // InitDisc's OnSelectedMode call needs through UpdateCategoryToggles.
        this.Init();
        this.InitDisc();

        this.SetBaseAction();

        // Grade below 1601 defaults to Famliy, otherwise Master. If the current group lacks that
        // category, the index is -1 and every button goes off.
        int defaultCateIdx = this.GetCategoryIdx(  NetManager.user.GetGrade() < 1601 ? UIHelper.PvpCategory.Famliy: UIHelper.PvpCategory.Master );
        for(int a=0; a<btnCateGroups.Length; ++a)
        {
            // Switching a toggle on fires the listener set in Init, which records optionCateIndex
            // and the selected sprite.
            btnCateGroups[a].isOn    = (a == defaultCateIdx);
        }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public override void OnLeave()
    {
        base.OnLeave();

        toggleSilence.isOn  = false;
        toggleUsePass.isOn  = false;
    }

    private void SetBaseAction()
    {
        btnL.onClick.RemoveAllListeners();
        btnR.onClick.RemoveAllListeners();

        // btnL passes RIGHT, so the discs shift right and the previous mode enters from the left;
        // btnR passes LEFT and brings in the next mode from the right.
        btnL.onClick.AddListener(()=>
        {
            OnMoveDisc( DragDirection.Direction.RIGHT );
        });

        btnR.onClick.AddListener(()=>
        {
            OnMoveDisc( DragDirection.Direction.LEFT );
        });


        btnGuide.onClick.RemoveAllListeners();
        btnGuide.onClick.AddListener(()=> {
            // Mode 0 and modes from 12 upward open no guide. Modes below 12 that match no case
            // still open the popup with its own default type.
            if(this.optionModeIndex <= 0)
                return;

            PopMainGuide guidePop = null;
            if(this.optionModeIndex < 12)
            {
                guidePop = SingletonWithMono<PopupManager>.Instance.OpenPopup<PopMainGuide>();
                switch((UIHelper.PvpMode)this.optionModeIndex)
                {
                case UIHelper.PvpMode.CLUB:
                    guidePop.ChangeGuideType(TheGuide.GUIDETYPE.CLUBDANCE);
                    break;
                case UIHelper.PvpMode.COUPLE_BATTLE_PARTY:
                case UIHelper.PvpMode.FAM_BATTLE_PARTY:
                case UIHelper.PvpMode.BATTLE_PARTY:
                    guidePop.ChangeGuideType(TheGuide.GUIDETYPE.BATTLEPARTY);
                    break;
                case UIHelper.PvpMode.LOVE_PARTY:
                case UIHelper.PvpMode.WEDDING:
                    guidePop.ChangeGuideType(TheGuide.GUIDETYPE.WEDDING);
                    break;
                case UIHelper.PvpMode.CLASSIC:
                    guidePop.ChangeGuideType(TheGuide.GUIDETYPE.CLASSIC);
                    break;
                case UIHelper.PvpMode.BEATUP:
                    guidePop.ChangeGuideType(TheGuide.GUIDETYPE.BEATUP);
                    break;
                case UIHelper.PvpMode.BUBBLE:
                    guidePop.ChangeGuideType(TheGuide.GUIDETYPE.BUBBLEPANG);
                    break;
                case UIHelper.PvpMode.COUPLE:
                    guidePop.ChangeGuideType(TheGuide.GUIDETYPE.COUPLEDANCE);
                    break;
                case UIHelper.PvpMode.MOTION:
                    guidePop.ChangeGuideType(TheGuide.GUIDETYPE.DANCEBATTLE);
                    break;
                }
            }
        });

        btnCancle.onClick.RemoveAllListeners();
        btnCancle.onClick.AddListener(() =>
        {
            SingletonWithMono<PopupManager>.Instance.ClosePopup();
        });

        btnConfirm.onClick.RemoveAllListeners();
        btnConfirm.onClick.AddListener(()=>
        {
            // A password is required only while the password toggle is on; otherwise an alert is
            // shown and nothing is sent.
            if(this.toggleUsePass.isOn && string.IsNullOrEmpty(inputPassword.text))
            {
                UISceneController.Instance.AlertBox(
                    new AlertBox.AlertParam(
                        AlertBox.AlertType.CONFIRM, new Vector2(800, 350),
                        NetTable.GetUITxt("pvproom_create_err"), 32,
                        "message_btn_confirm", "message_btn_cancel",
                        string.Empty, string.Empty), null);

                return;
            }

            // An empty name falls back to the hint text, which UpdateRndRoomName sets to the
            // random name.
            if(string.IsNullOrEmpty(inputRoomName.text))
            {
                inputRoomName.text  = inputRoomName.hintText.text;
            }

            if(this.optionModeIndex == 0)
            {
                // Range is exclusive at the top for ints, so mode 0 becomes 1 or 2.
                this.optionModeIndex    = UnityEngine.Random.Range( 1, 3 );
            }

            if(callback != null)
            {
                // Dropdown values are 0-based, so colours are sent 1-based (first option → 1). The
                // password is sent empty whenever the toggle is off.
                this.callback(
                    (UIHelper.PvpMode)this.optionModeIndex,
                    (UIHelper.PvpCategory)this.optionCateIndex,
                    this.inputRoomName.text,
                    !(this.toggleUsePass.isOn) ? string.Empty : this.inputPassword.text,
                    dropBGColor.value + 1,
                    dropTxtColor.value + 1,
                    this.observerModeIdx,
                    !(this.toggleSilence.isOn) ? UIHelper.PvpRoomQuiteMode.OFF : UIHelper.PvpRoomQuiteMode.ON);
            }

            // Closes the popup even when no listener was set.
            SingletonWithMono<PopupManager>.Instance.ClosePopup();
        });

        for(int a=0; a<tgObservers.Length; ++a)
        {
            // Copies the loop variable, so each closure keeps its own toggle index.
            int idx = a;
            tgObservers[idx].onValueChanged.RemoveAllListeners();
            tgObservers[idx].onValueChanged.AddListener(
                delegate(bool pOn)
                {
                    // Only the toggle turning on changes the chosen index; every change redraws
                    // all observer toggles.
                    if(pOn)
                        this.observerModeIdx = idx;

                    this.UpdateObserverToggles();
                });
        }

        toggleSilence.onValueChanged.RemoveAllListeners();
        toggleSilence.onValueChanged.AddListener( delegate(bool pActive)
        {
            this.UpdateTitleSilenceStatus( pActive );
            this.UpdateRndRoomName();
        });

        // Setting isOn to false fires the listener above, which updates the title; if it is
        // already off no event fires, so the update is called directly. Both paths end with
        // silence off.
        if(toggleSilence.isOn)  this.toggleSilence.isOn     = false;
        else
        {
            this.UpdateTitleSilenceStatus( toggleSilence.isOn );
            this.UpdateRndRoomName();
        }

        toggleUsePass.onValueChanged.RemoveAllListeners();
        toggleUsePass.onValueChanged.AddListener
        (        
            delegate (bool pResult)
            {
                this.OnActivatePassword(pResult);
            }
        );
        toggleUsePass.isOn  = false;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void Init()
    {
        dropBGColor.Hide();
        dropTxtColor.Hide();
        objFreshMan.SetActive( false );
        objBeginner.SetActive( false );

        {
            // Level 10 or below gets the group that starts with Freshman; higher levels get a
            // group that ends with Master instead.
            bool isLvlowerTen = NetManager.user.lvl <= 10;

            List<UIHelper.PvpCategory> prevGroups      = new List<UIHelper.PvpCategory>(
                new UIHelper.PvpCategory[]{ UIHelper.PvpCategory.Freshman, UIHelper.PvpCategory.Relation, UIHelper.PvpCategory.Famliy, UIHelper.PvpCategory.Couple, UIHelper.PvpCategory.Beginner, UIHelper.PvpCategory.Experter });
            List<UIHelper.PvpCategory> upperGroups     = new List<UIHelper.PvpCategory>(
                new UIHelper.PvpCategory[]{  UIHelper.PvpCategory.Relation, UIHelper.PvpCategory.Famliy, UIHelper.PvpCategory.Couple, UIHelper.PvpCategory.Beginner, UIHelper.PvpCategory.Experter, UIHelper.PvpCategory.Master });


            this.categoryGroups     = isLvlowerTen ? prevGroups : upperGroups;

            if(isLvlowerTen)
            {
                // The first button of the low-level group is Freshman, so it takes the Freshman
                // sprite.
                btnCateGroups[0].image.sprite   = this.referSprBtn[3];
                StartCoroutine("FreshmanTimer");
            }

            // Shows the Beginner badge for three seconds on every open, and the Freshman badge as
            // well for low-level players.
            StartCoroutine("BeginnerTimer");
        }

        bool isVip      = NetManager.IsVip;
        txtTitle.text   = NetTable.GetUITxt( isVip ? "viproom_make" : "pvproom_create_title" );

        dropTxtColor.gameObject.SetActive( isVip );
        dropBGColor.gameObject.SetActive( isVip );
        crownSpr.gameObject.SetActive( isVip );
            
        if(isVip)
        {
            dropBGColor.onValueChanged.RemoveAllListeners();
            dropBGColor.onValueChanged.AddListener(
                delegate(int pResult)
                {
                    // The dropdown index selects the sprite directly, so referSprBG and
                    // COLOR_VIP_TEXT need at least as many entries as the dropdown options.
                    this.inputRoomName.inputText.image.sprite   = referSprBG[pResult];
                });

            dropTxtColor.onValueChanged.RemoveAllListeners();
            dropTxtColor.onValueChanged.AddListener(
                delegate(int pResult)
                {
                    this.inputRoomName.inputText.textComponent.color    = UIHelper.COLOR_VIP_TEXT[pResult];
                });

            // Resets both choices to the first colour for each open.
            dropBGColor.value   = 0;
            dropTxtColor.value  = 0;
        }

        // VIP layout narrows the name field to leave room for the colour dropdowns.
        inputRoomName.GetComponent<RectTransform>().sizeDelta = isVip ? new Vector2(359, 50) : new Vector2(623, 50);
        inputRoomName.inputText.image.sprite  = isVip ? this.referSprBG[0] : this.referSprBlack;
        inputRoomName.inputText.textComponent.color = isVip ? UIHelper.COLOR_VIP_TEXT[0] : Color.white;
        
        // Reads categoryGroups[count], so btnCateGroups must not exceed the six categories in
        // either group.
        for(int count=0; count<btnCateGroups.Length; ++count)
        {
            UIHelper.PvpCategory cate       = categoryGroups[count];
            int                  capture    = count;

            if(cate == UIHelper.PvpCategory.Freshman)
            {
                Vector2 fixSize = btnCateGroups[capture].GetComponent<RectTransform>().anchoredPosition;
                // Places the badge at the button's anchored position offset by (33.5, 12.5), for
                // example (100, 0) gives (133.5, 12.5).
                Vector2 centerpos  = new Vector2( fixSize.x + 33.5f, fixSize.y + 12.5f);
                objFreshMan.GetComponent<RectTransform>().anchoredPosition   = centerpos;
            }
                

            if(cate == UIHelper.PvpCategory.Beginner)
            {
                Vector2 fixSize = btnCateGroups[capture].GetComponent<RectTransform>().anchoredPosition;
                Vector2 centerpos  = new Vector2( fixSize.x + 33.5f, fixSize.y + 12.5f);
                objBeginner.GetComponent<RectTransform>().anchoredPosition   = centerpos;
            }

            // The key uses the enum value as two digits, for example value 3 gives
            // "pvp_category_03".
            btnCateGroups[capture].GetComponentInChildren<Text>().text  =
                NetTable.GetUITxt( string.Format("pvp_category_{0:D2}", (int)cate) );

            btnCateGroups[capture].onValueChanged.RemoveAllListeners();
            btnCateGroups[capture].onValueChanged.AddListener(
                delegate(bool pResult)
                {
                    if(pResult)
                    {
                        // Reselecting Freshman or Beginner restarts its three-second badge.
                        if(cate == UIHelper.PvpCategory.Freshman)
                        {
                            StopCoroutine("FreshmanTimer");
                            StartCoroutine("FreshmanTimer");
                        }
                        else if(cate == UIHelper.PvpCategory.Beginner)
                        {
                            StopCoroutine("BeginnerTimer");
                            StartCoroutine("BeginnerTimer");
                        }
                        
                        // Saves the outgoing category before overwriting it; UpdateCategoryToggles
                        // relies on this to undo a forced Couple selection.
                        this.prevCate = (UIHelper.PvpCategory)this.optionCateIndex;
                        btnCateGroups[capture].image.sprite     = this.referSprBtn[2];
                        this.optionCateIndex    = (int)cate;
                    }
                    else
                    {
                        // Freshman keeps its own unselected sprite; other buttons use the plain
                        // one.
                        btnCateGroups[capture].image.sprite     = cate == UIHelper.PvpCategory.Freshman ? this.referSprBtn[3] : this.referSprBtn[1];
                    }
                });
        }

        // InitDisc later overwrites this with 1; the value here only seeds the first random room
        // name below.
        optionModeIndex = 2;
        this.preveModeIdx = 0;
        // Beginning a drag clears the used step count, so each drag can step the carousel again
        // from its start.
        gestureJudgement.SetBeginDragListenner( new DragDirection.OnCallbackBeginDrag(
            delegate()
            {
                this.preveModeIdx   = 0;
            }));
        gestureJudgement.SetDragListenner( this.OnDragListenner );
        UpdateRndRoomName();

        // Banned words are replaced both while typing and on completion.
        inputRoomName.SetChangedTextListenner(
            delegate(string pInputResult)
            {
                inputRoomName.text  = FilterHelper.ReplaceBanword(pInputResult, FilterHelper.FilterType.CHAT);
            });
        inputRoomName.SetCompleteTextListenner(
            delegate(string pInputResult)
            {
                inputRoomName.text  = FilterHelper.ReplaceBanword(pInputResult, FilterHelper.FilterType.CHAT);
            });

        inputPassword.text  = string.Empty;
        inputPassword.SetChangedTextListenner(delegate(string pInputResult)
        {
            inputPassword.text  = pInputResult;
        });
        this.observerModeIdx    = 0;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void UpdateTitleSilenceStatus(bool pSilence)
    {
        Vector2 newSizeVec;
        Vector2 newAnchoredPos;

        float   posX;

        // Silence on makes the notice white and dims it otherwise.
        txtSilenceMent.color    = ( !pSilence ? DIM_COLOR : Color.white );

        // Silence on makes the title 140 units narrower than its anchor span and moves it to x 60;
        // silence off uses -30 and x 5. The caret and placeholder get the same values so they stay
        // aligned with the text.
        posX            = !pSilence ? -30 : -140;
        newSizeVec      = new Vector2( posX, rectTransfTitle.sizeDelta.y );

        posX                    = !pSilence ? 5 : 60;
        newAnchoredPos          = new Vector2(posX, rectTransfTitle.anchoredPosition.y );

        // Uses Unity's object truth test, so a missing or destroyed transform is skipped.
        if(!!rectTransfTitle)
        {
            rectTransfTitle.sizeDelta       = newSizeVec;
            rectTransfTitle.anchoredPosition = newAnchoredPos;
        }

        if(!!rectTransfInputCaret)        rectTransfInputCaret.sizeDelta          = newSizeVec;
        if(!!rectTransfInputCaret)        rectTransfInputCaret.anchoredPosition   = newAnchoredPos;
        if(!!rectTransfPlaceHolder)       rectTransfPlaceHolder.sizeDelta         = newSizeVec;
        if(!!rectTransfPlaceHolder)       rectTransfPlaceHolder.anchoredPosition  = newAnchoredPos;
        // The silence marker is shown only while silenced, in the space the shifted title frees.
        rectTransfSilence.gameObject.SetActive(pSilence);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void UpdateRndRoomName()
    {
        // The random name depends on both the mode and the silence setting, so it is regenerated
        // whenever either changes.
        string  modeRndname     = UIHelper.GetPVPRandomRoomName(this.optionModeIndex, this.toggleSilence.isOn);
        this.inputRoomName.inputText.text   = modeRndname;

        inputRoomName.inputText.textComponent.text  = modeRndname;
        inputRoomName.Hint  = modeRndname;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void InitDisc()
    {
        // Starts centred on modeList position 1, treated here as both the list index and the mode
        // value.
        this.optionModeIndex    = 1;

        this.modeList.Clear();
        this.modeSprIdxList.Clear();

        for( int resIdx=0; resIdx < referSprDisc.Length; ++resIdx )
        {
            switch( resIdx )
            {
            // Disc 6 is offered only when weddings are allowed.
            case 6:
                {
                    if( !NetManager.IsableWedding )
                        continue;

                    break;
                }
            default:
                {
                    // Disc 7 needs love parties enabled, disc 8 needs family membership, and disc
                    // 11 needs a couple with couple battle parties not disabled. Skipped discs
                    // shift later entries down in modeList.
                    if( resIdx == 7 && !NetManager.IsableLoveParty
                    ||  resIdx == 8 && !NetManager.user.isFamJoin
                    ||  resIdx == 11 && (!NetManager.user.isCouple || NetManager.DisableCoupleBattleParty) )
                        continue;

                    break;
                }
            }          

            modeList.Add( new KeyValuePair<int, Sprite>( resIdx, referSprDisc[resIdx] ) );
        }

        this.RefrormDiscImage();
        // Applies the initial mode to the label, confirm button and toggles.
        this.OnSelectedMode();
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void RefrormDiscImage()
    {
        Transform not_available_observer_par   = null;

        // Slot count maps to offset POS_INDEX = 2 - count from the centre. With optionModeIndex 1
        // and nine modes, slots 0..4 show list positions 8, 0, 1, 2, 3; the first wraps from the
        // end of the list.
        for( int count = 0, POS_INDEX = MODE_PIVOT_IDX - count; count < showModeList.Count; ++count, POS_INDEX = MODE_PIVOT_IDX - count)
        {
            if( this.optionModeIndex - POS_INDEX < 0 )
            {
                // Wraps a negative position to the end: optionModeIndex 1, POS_INDEX 2 gives Count
                // - 1.
                int fixIdx  = modeList.Count - ( POS_INDEX - this.optionModeIndex );
                modeSprIdxList.Add( fixIdx );

                showModeList[count].sprite  = modeList[fixIdx].Value;
                showModeList[count].rectTransform.anchoredPosition  = new Vector2(DISC_POSX[count], DISC_POSY );
                showModeList[count].transform.localScale            = new Vector3(DISC_RATIO[count], DISC_RATIO[count], DISC_RATIO[count] );
                showModeList[count].transform.SetSiblingIndex( DISC_DEPTH[count] );

                // Remembers which slot shows the badge entry so the badge can be reparented after
                // the loop.
                if(fixIdx == NOT_AVAILABLE_OBSERVER_IDX )
                {
                    not_available_observer_par   = showModeList[count].transform;
                }
            }
            else
            {
                int normalIdx   = this.optionModeIndex - POS_INDEX;
                modeSprIdxList.Add( normalIdx );

                showModeList[count].sprite  = modeList[normalIdx].Value;
                showModeList[count].rectTransform.anchoredPosition  = new Vector2(DISC_POSX[count], DISC_POSY );
                showModeList[count].transform.localScale            = new Vector3(DISC_RATIO[count], DISC_RATIO[count], DISC_RATIO[count] );
                showModeList[count].transform.SetSiblingIndex( DISC_DEPTH[count] );

                if(normalIdx == NOT_AVAILABLE_OBSERVER_IDX )
                {
                    not_available_observer_par   = showModeList[count].transform;
                }
            }
        }

        this.UpdateTransformNotAvailableObserver( not_available_observer_par );
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void UpdateTransformNotAvailableObserver(Transform pParents)
    {
        bool active = pParents != null;
        // Keeps the badge's original parent the first time, so it can be returned when no visible
        // disc needs it.
        if( notObserverParent == null )
            notObserverParent = rtNotObserver.parent;

        rtNotObserver.gameObject.SetActive( active );
        if( active )
        {
            rtNotObserver.SetParent(pParents );
            rtNotObserver.localScale          = Vector3.one;
            // The badge is attached to the disc's transform at a fixed (-10, -10) offset, so it
            // moves and scales with the disc.
            rtNotObserver.anchoredPosition    = new Vector2(-10, -10);
        }
        else
        {
            rtNotObserver.SetParent( notObserverParent );
        }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void RemoveNInsertDisc( bool pRemoveFirst )
    {
        int carret      = 0;
        // Removing the first slot rotates forward: [8,0,1,2,3] loses 8 and gains 4 at the end,
        // giving [0,1,2,3,4]. Removing the last slot rotates backward and prepends the position
        // before the first.
        int removeIdx   = !pRemoveFirst ? ( showModeList.Count - 1 ) : 0;
        modeSprIdxList.RemoveAt(removeIdx);

        carret  = -1;
        if(pRemoveFirst)
        {
            int lastIdx = modeSprIdxList.Count - 1;
            carret  = modeSprIdxList[lastIdx] + 1;
            // Past the last mode it wraps to position 0.
            carret  = carret < modeList.Count ? carret : 0;
        }
        else
        {
            carret  = modeSprIdxList[0] - 1;
            if(carret < 0)
            {
                // Before position 0 it wraps to the last mode.
                carret  = modeList.Count - 1;
            }

        }

        int insertIdx   = !pRemoveFirst ? 0 : modeSprIdxList.Count;
        modeSprIdxList.Insert( insertIdx, carret );

        {
            // Reuses the Image that left the view as the incoming disc: it starts at x ±200 on the
            // entering side with zero scale, then MoveDisc grows and slides it into its slot.
            Image fixComp   = showModeList[removeIdx];
            fixComp.sprite  = modeList[carret].Value;
            fixComp.rectTransform.anchoredPosition  = !pRemoveFirst ? new Vector2(-200, DISC_POSY) : new Vector2(200, DISC_POSY);
            fixComp.transform.localScale            = Vector3.zero;

            showModeList.RemoveAt(removeIdx);
            // Keeps showModeList parallel to modeSprIdxList so that slot indices match the DISC_*
            // arrays.
            showModeList.Insert(insertIdx, fixComp);
        }
        
        // Tweens every slot to its new position and scale, since all discs shift by one slot.
        for(int a=0; a<showModeList.Count; ++a)
        {
            MoveDisc(a);
        }

        int centerIdx   = modeSprIdxList[ MODE_PIVOT_IDX ];
        {
            Transform not_available_observer_par   = null;
            for(int a=0; a<modeSprIdxList.Count; ++a)
            {
                if(modeSprIdxList[a] == NOT_AVAILABLE_OBSERVER_IDX )
                {
                    not_available_observer_par  = showModeList[a].transform;
                }
            }
            
            this.UpdateTransformNotAvailableObserver( not_available_observer_par );
        }

        // The centre slot's Key, not its list position, becomes the selected mode.
        this.optionModeIndex    = modeList[centerIdx].Key;
        this.UpdateRndRoomName();
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void MoveDisc(int pIdx)
    {
        // Scale and x position tween over 0.3 s, while the sibling order changes at once so the
        // new centre draws on top.
        LeanTween.scale( showModeList[pIdx].gameObject, new Vector3( DISC_RATIO[pIdx], DISC_RATIO[pIdx], DISC_RATIO[pIdx] ), 0.300f );
        LeanTween.moveX( showModeList[pIdx].rectTransform, DISC_POSX[pIdx], 0.300f );

        showModeList[pIdx].transform.SetSiblingIndex( DISC_DEPTH[ pIdx ] );
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void OnMoveDisc( DragDirection.Direction pDir )
    {
        RemoveNInsertDisc( pDir == DragDirection.Direction.LEFT );
        this.OnSelectedMode();
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void OnDragListenner(DragDirection.Direction pDir, Vector2 pStDelta, Vector2 pDeltaSum)
    {
        // The horizontal travel since the drag start, for example -170 gives absolute value 170.
        float absSum    = pDeltaSum.x - pStDelta.x;

        // Under 80 units the drag has not yet moved a step.
        if(Mathf.Abs( absSum ) < 80f)    return;

        // Each new 80-unit run moves exactly one step. The count holds the runs already used in
        // this drag, so the next step needs a new 80-unit run.
        int steps   = (int)Mathf.Abs( absSum / 80f );
        // No step is taken while the first disc is still tweening; with 170 units, steps is 2, so
        // a drag that used only 1 step moves again once the tween ends.
        if( steps > this.preveModeIdx && !LeanTween.isTweening( showModeList[0].gameObject ) )
        {
            this.OnMoveDisc( pDir );
            this.preveModeIdx   = steps;
        }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void OnSelectedMode()
    {
        bool isNormalMode   = false;
        int fixModeIdx      = this.optionModeIndex;

        if(this.optionModeIndex < 12 )
        {
            isNormalMode    = true;
        }
        else
        {
            // Modes from 12 upward share label 12 and cannot be confirmed.
            fixModeIdx  = 12;
        }

        // Modes 8 and 11 save the silence setting, force it off and lock it. The next selection
        // after a save, whatever its mode, unlocks and restores it and clears the saved value.
        if( !isPreQuietMode.HasValue && (optionModeIndex == 8 || optionModeIndex == 11) )
        {
            isPreQuietMode = toggleSilence.isOn;
            toggleSilence.isOn = false;
            toggleSilence.interactable = false;
        }
        else if( isPreQuietMode.HasValue )
        {
            toggleSilence.interactable = true;
            toggleSilence.isOn = isPreQuietMode.Value;
            isPreQuietMode = null;
        }

        textSelectMode.text = NetTable.GetUITxt( string.Format("pvp_gamemode_{0:D2}", fixModeIdx) );

        btnConfirm.enabled          = isNormalMode;
        // The confirm button is disabled and shown with the unselected sprite for unconfirmable
        // modes.
        btnConfirm.image.sprite     = !isNormalMode ? this.referSprBtn[1] : this.referSprBtn[0];

        // Every mode change returns the observer choice to the first toggle.
        this.observerModeIdx = 0;
        tgObservers[this.observerModeIdx].isOn = true;

        this.UpdateCategoryToggles();
        this.UpdateObserverToggles();
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void OnActivatePassword(bool pActivate)
    {
        txtPasssWord.color              = !pActivate ? DIM_COLOR : Color.white;
        // Both the wrapper and the underlying input field are toggled, so the password can only be
        // typed while the option is on.
        this.inputPassword.interactable = pActivate;
        this.inputPassword.inputText.interactable   = pActivate;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void UpdateObserverToggles()
    {
        UIHelper.PvpMode pMode  = (UIHelper.PvpMode)this.optionModeIndex;
        
        // CLUB mode or a global observer switch-off disables every observer toggle.
        bool isObserverable     = ( pMode != UIHelper.PvpMode.CLUB && !NetManager.DisableObserver );

        for( int observerIdx=0; observerIdx < this.tgObservers.Length; ++observerIdx)
        {
            // In FAM_BATTLE_PARTY only observer option 1 is disabled.
            tgObservers[observerIdx].enabled   = isObserverable && ( pMode != UIHelper.PvpMode.FAM_BATTLE_PARTY || observerIdx != 1 );

            bool selected                   = tgObservers[observerIdx].isOn;
            // The sprite and highlight follow isOn, so a toggle that is on but disabled still
            // shows as selected.
            tgObservers[observerIdx].image.sprite   = !selected ? this.referSprBtn[1] : this.referSprBtn[2];
            objObserverHls[observerIdx].SetActive( selected );
        }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void EnableCateToggles()
    {
        // All category buttons are disabled while a category is forced and enabled otherwise.
        for(int index=0; index<btnCateGroups.Length; ++index)
        {
            ( btnCateGroups[index] ).enabled  = !this.bEnforceFixCategory;
        }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void UpdateCategoryToggles()
    {
        bool pPrevMode                      = this.bEnforceFixCategory;
        // Modes 6 and 7 force the Couple category. The code acts only on a change, so staying
        // inside or outside these modes leaves the category alone.
        this.bEnforceFixCategory            = optionModeIndex == 6 || optionModeIndex == 7;
        if(pPrevMode != bEnforceFixCategory)
        {
            if(this.bEnforceFixCategory)
            {
                int idx     = this.GetCategoryIdx(UIHelper.PvpCategory.Couple);
                if(this.optionCateIndex != (int)UIHelper.PvpCategory.Couple)
                {
                    // Turning Couple on runs its listener, which stores the current category in
                    // prevCate before the buttons are locked.
                    if( idx >= 0 ) this.btnCateGroups[idx].isOn = true;
                }
                
                this.EnableCateToggles();
            }
            else
            {
                this.EnableCateToggles();
                int beforeIdx   = this.GetCategoryIdx(this.prevCate);
                // Re-enables the buttons first, then turns the saved category back on; without a
                // Couple switch beforehand, prevCate holds the category from the last toggle
                // change.
                if( beforeIdx >= 0 ) this.btnCateGroups[beforeIdx].isOn = true;
            }
        }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    IEnumerator FreshmanTimer()
    {
        // Shows the Freshman badge for three seconds; restarting the coroutine restarts the delay.
        objFreshMan.SetActive(true);
        yield return WaitSecond.Get(3f);
        objFreshMan.SetActive(false);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    IEnumerator BeginnerTimer()
    {
        // Shows the Beginner badge for three seconds, just as FreshmanTimer does.
        objBeginner.SetActive(true);
        yield return WaitSecond.Get(3f);
        objBeginner.SetActive(false);
    }
}
