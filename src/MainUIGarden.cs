/*
 * Runs the garden screen. It loads one garden: the player's own, a friend's or the couple garden.
 * It builds a grid of tile objects from a map asset and the server's product list, then turns
 * touches and drag gestures into server requests whose callbacks update the tiles. mapData holds a
 * tile type per cell, including occupied and available, and placement checks read it. tileList
 * holds the tile objects and, once sorted, fixes their draw order. controllItem is the tile being
 * dragged, while toolAction, selectTool and modifyList hold the active tool and the tiles picked
 * for a water or fertilizer batch, sent when the tool is deselected.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using GameLib;
using static GameLib.NetData;
using UnityEngine;
using UnityEngine.UI;

public class MainUIGarden : GameLib.UIBaseState
{
    /// <summary>
    /// Texture names passed to ResourceManager.LoadGardenBgTexture in OnEnter, one for the garden
    /// background and one for the loading-screen image.
    /// </summary>
    private static readonly string PREFIX_BG_NAME = "garden_bg1";
    private static readonly string PREFIX_LOADING_NAME = "Garden_loading";

    /// <summary>
    /// Order matters: SetInteraction casts each btnMains index to this enum, so btnMains[i] must be
    /// the button for value i. ActivateUIs reads btnMains[(int)COUPLE_GARDEN], so the array needs
    /// at least nine buttons.
    /// </summary>
    public enum MainAction
    {
        VISIT,
        PET,
        TOOL,
        LANDSCAPE,
        STORAGE,
        HELP,
        FR_VISIT,
        RETURN,
        COUPLE_GARDEN, 
        COUPLE_TOOL, 
        COUPLE_RETURN,
    }

    /// <summary>
    /// Order matters in the same way for btnTools, where button i selects ToolAction i. NONE is the
    /// idle state, and OnToolAction returns at once when asked for the mode already set.
    /// </summary>
    public enum ToolAction
    {
        SEED,
        WATER,
        FERT,
        SICKLE,
        NUTRIENT,
        NONE,
    }

    public delegate void OnVisitFriendCallback(long pUserSeq);

    public delegate void OnTouchTileCallback(GameLib.GardenHelper.ObjectType objectType, GardenTileItem pTileItem);

    public delegate void OnTouchBubbleCallback(GardenTileItem.BubbleMode bubbleMode, GardenTileItem pTileItem);

    public delegate void OnExpireTileCallback(GardenTileItem pTile);

    /// <summary>
    /// Position and size of the tool panel rtTools while the player is in their own garden. The
    /// SHRINK pair below is used when ActivateUIs hides the seed, nutrient and sickle buttons in
    /// any other garden.
    /// </summary>
    private readonly Vector2 TOOL_BG_ORIGIN_POS = new Vector2(0f, 27f);
    private readonly Vector2 TOOL_BG_ORIGIN_SIZE = new Vector2(113f, 482f);

    private readonly Vector2 TOOL_BG_SHRINK_POS = new Vector2(0f, -13f);
    private readonly Vector2 TOOL_BG_SHRINK_SIZE = new Vector2(113f, 394f);

    /// <summary>
    /// Passed to actionTimeInfoSubPage.Show when a planted garden tile is touched with no tool
    /// active.
    /// </summary>
    public Sprite[] sprConditions = null;

    /// <summary>
    /// Price icons for a buyable tool in UpdateSelectToolBtn, chosen by whether the tool's
    /// revalue_type converts to Money.rb.
    /// </summary>
    public Sprite sprRb = null;

    public Sprite sprDen = null;

    /// <summary>
    /// Icons shown in place of a price while the player holds a positive gg count (sprNutr1) or ge
    /// count (sprNutr2) for the matching nutrient item.
    /// </summary>
    public Sprite sprNutr1 = null;

    public Sprite sprNutr2 = null;

    /// <summary>
    /// Every tile object is parented here by UpdateObjectTransform; sibling order under it is the
    /// draw order that UpdateAllObjectSibling sets.
    /// </summary>
    public Transform tileParents = null;

    public RectTransform rtTools = null;

    public GameObject objOverlap = null;

    public GameObject gardenItemPrefab = null;

    public GameObject objToolMenu = null;

    public GameObject objSelectTool = null;

    public GameObject objRbTool = null;

    public GameObject objMainBtns = null;

    public GameObject objVisitBtns = null;

    public GameObject objCoupleBtns = null;

    /// <summary>
    /// The drone objects also act as state: OnBuyImmediate reads their active flag to choose the
    /// already-owned text, and RequestGardenProducts and RequestPurchaseDrone switch them on.
    /// </summary>
    public GameObject objWaterDrone = null;

    public GameObject objFertDrone = null;

    /// <summary>
    /// Drives dragging of controllItem; it reports proposed cells to OnMoveTile and its buttons to
    /// OnGestureAction, both wired in SetInteraction.
    /// </summary>
    public GardenGesture gardenGesture = null;

    public RawImage imgBg = null;

    public RawImage imgLoadMap = null;

    /// <summary>
    /// Base layout copied into mapData by InitMapData at the start of every load.
    /// </summary>
    public GardenMapAsset baseMapData = null;

    public Button[] btnMains = null;

    public Button[] btnTools = null;

    public Button btnToolModeExit = null;

    public Button btnDeselectTool = null;

    public Button btnGuide = null;

    public Button btnCancelHelp = null;

    public Button btnHelped = null;

    public Image imgSelectTool = null;

    public Image imgToolRevalue = null;

    public Text txtToolRevalue = null;

    public Text txtLoading = null;

    public Text txtRemainHelpCnt = null;

    public Slider sliderLoading = null;

    public RemainDefaultInfoSubPage defaultinfoSubPage = null;

    public RemainActionTimeInfoSubPage actionTimeInfoSubPage = null;

    /// <summary>
    /// User whose garden is loaded; set by OnVisitGarden and sent with friend help requests.
    /// </summary>
    private long visitUserSeq = 0L;

    /// <summary>
    /// Both flags are recomputed in LoadData from visitUserSeq, and most touch and tool handlers
    /// return early unless one of them is true.
    /// </summary>
    private bool bMyGarden = false;

    private bool bCoupleGarden = false;

    /// <summary>
    /// Tile type per cell as an int, indexed [x, y]. It is reset from baseMapData on each load,
    /// patched with opened cells and occupied footprints, and read by GardenHelper.IsMoveableTile
    /// for placement checks.
    /// </summary>
    private int[,] mapData = new int[GameLib.GardenHelper.MAX_TILE_WIDTH, GameLib.GardenHelper.MAX_TILE_HEIGHT];

    /// <summary>
    /// Active tool mode; it is written only by OnSelectTool and DeselectTools.
    /// </summary>
    private ToolAction toolAction = ToolAction.NONE;

    /// <summary>
    /// Item param of the tool in use; it also decides the item index of a water or fertilizer batch
    /// and the type of a nutrient request.
    /// </summary>
    private GameLib.GardenItemParam selectTool = null;

    /// <summary>
    /// Tile currently held by the gesture, or null. Handlers treat a negative ProductSeq as a tile
    /// with no server product, such as a shop dummy, and destroy it instead of storing or moving
    /// it.
    /// </summary>
    private GardenTileItem controllItem = null;

    /// <summary>
    /// Every tile object on screen. After UpdateAllObjectSibling its order equals the sibling
    /// order, which UpdateToolMode reapplies.
    /// </summary>
    private List<GardenTileItem> tileList = new List<GardenTileItem>();

    /// <summary>
    /// Product seqs picked for the next water or fertilizer batch; UpdateModifyList toggles entries
    /// and RequestWaterOrFertilizer sends them and clears the list on success.
    /// </summary>
    private List<int> modifyList = new List<int>();

    /// <summary>
    /// Friend help uses left, loaded together with the own garden's products and decremented after
    /// each successful help.
    /// </summary>
    private int remainHelpCnt = 0;

    /// <summary>
    /// Set together with the tool by OnSelectTool. When true and no nutrient tickets are held,
    /// RequestNutrient asks the player before paying with currency.
    /// </summary>
    private bool bUseTicket = false;

    protected override void OnDisable()
    {
        // Stops the bobbing tween of btnHelped started by OnHelpedMoveUp so it does not keep
        // running while the screen is disabled.
        LeanTween.cancel(btnHelped.GetComponent<RectTransform>());
    }

    public override void OnEnter()
    {
        objOverlap.SetActive(true);

        // Both textures are reloaded on each entry, before the first load starts.
        imgBg.texture = ResourceManager.LoadGardenBgTexture(PREFIX_BG_NAME);
        imgLoadMap.texture = ResourceManager.LoadGardenBgTexture(PREFIX_LOADING_NAME);
        // Listeners are removed before being added, so repeated entries leave each button with a
        // single click handler.
        this.SetInteraction();

        // Only has an effect if a tool mode survived a previous visit; with toolAction already
        // NONE, OnToolAction returns at once.
        OnToolAction(ToolAction.NONE);
        gameObject.SetActive(true);
        UISceneController.Instance.chatRefer.ShowChatWindow(ChatRefer.WINDOW_TYPE.MAIN_SMALL, ChatWindowBase.AnchorAndPivot.LeftBottom, new Vector2(3f, 0f), new Vector2(426f, 181f));
        // Each entry starts in the player's own garden.
        this.OnVisitGarden(NetManager.user.user_seq);
    }

    public override void OnLeave()
    {
        // ResetData destroys every tile, so the next OnEnter rebuilds the grid from scratch.
        UISceneController.Instance.chatRefer.HideChatWindow();
        ResetData();
        objOverlap.SetActive(false);
        objToolMenu.SetActive(false);
        this.gameObject.SetActive(false);
    }

    public override void OnPrevLeave(Action onCallBack = null)
    {
        // Back from the own garden leaves the screen; back from any other garden reloads the own
        // garden instead.
        if (bMyGarden)
        {
            UISceneController.Instance.BackToMain(true);
        }
        else
        {
            OnVisitGarden(NetManager.user.user_seq);
        }
    }

    public override IEnumerator OnUpdate()
    {
        // Sends a garden keep-alive over the UDP chat handler every five seconds while the screen
        // object is active; the loop ends by itself once the object is deactivated.
        while (this.gameObject.activeInHierarchy)
        {
            NetUDPController.Instance.chatHandler.SendGardenAlive();
            yield return new WaitForSeconds(5f);   
        }
    }

    private void SetInteraction()
    {
        // Each button index is cast to MainAction, so the array order must match the enum.
        for (int i = 0; i < this.btnMains.Length; ++i)
        {
            // idx is copied per iteration because a C# for-loop variable is shared by all
            // iterations; capturing i directly would make every listener see the final value.
            int idx = i;
            this.btnMains[idx].onClick.RemoveAllListeners();
            this.btnMains[idx].onClick.AddListener(() => { this.OnMainAction((MainAction)idx); });
        }

        for (int i = 0; i < this.btnTools.Length; ++i)
        {
            int idx = i;
            this.btnTools[idx].onClick.RemoveAllListeners();
            this.btnTools[idx].onClick.AddListener(() => { this.OnToolAction((ToolAction)idx); });
        }

        this.btnToolModeExit.onClick.RemoveAllListeners();
        // Closes only the tool menu and leaves any selected tool in place.
        this.btnToolModeExit.onClick.AddListener(() => { this.objToolMenu.SetActive(false); });

        this.btnDeselectTool.onClick.RemoveAllListeners();
        this.btnDeselectTool.onClick.AddListener(() => { this.OnToolAction(ToolAction.NONE); });

        // OnMoveTile validates each cell the gesture proposes during a drag.
        this.gardenGesture.SetCheckPositionListener(OnMoveTile);

        this.btnGuide.onClick.RemoveAllListeners();
        this.btnGuide.onClick.AddListener(() =>
        {
            PopMainGuide pop = SingletonWithMono<PopupManager>.Instance.OpenPopup<PopMainGuide>();
            pop.ChangeGuideType(TheGuide.GUIDETYPE.GARDEN);
        });
        this.btnCancelHelp.onClick.RemoveAllListeners();
        this.btnCancelHelp.onClick.AddListener(OnCancelFriendHelp);

        this.btnHelped.onClick.RemoveAllListeners();
        this.btnHelped.onClick.AddListener(() =>
        {
            // The couple notice appears only when a partner seq and nickname are known; the button
            // hides either way.
            if (NetManager.coupleUser.user_seq >= 0
                && !string.IsNullOrEmpty(NetManager.coupleUser.nickname))
            {
                UISceneController.Instance.AddNotice(string.Format(NetTable.GetUITxt("garden_couple_notice"), NetManager.coupleUser.nickname));
            }
            this.btnHelped.gameObject.SetActive(false);
        });

        this.gardenGesture.SetButtonActionListener(OnGestureAction);
    }

    private void OnVisitGarden(long pSeq)
    {
        SingletonWithMono<PopupManager>.Instance.ClosePopup();

        this.visitUserSeq = pSeq;
        // Stopping by name before restarting keeps at most one LoadData running. This works
        // because LoadData is always started by its string name, which StopCoroutine(string)
        // needs.
        this.StopCoroutine("LoadData");
        this.StartCoroutine("LoadData", this.visitUserSeq);
    }

    private IEnumerator LoadData(long pTargetSeq)
    {
        // Tiles of the previous garden are removed first so none survive into the new grid.
        this.ResetData();

        UISceneController.Instance.chatRefer.HideChatWindow();
        UISceneController.Instance.IsAllowMoveBack = false;
        // The flags must be set before any tile is built, because CreateObject passes them into
        // each tile's UpdateTile.
        this.bMyGarden = (this.visitUserSeq == NetManager.user.user_seq);
        this.bCoupleGarden = (this.visitUserSeq == NetManager.user.couple_seq);

        this.imgLoadMap.transform.parent.gameObject.SetActive(true);

        this.UpdateLoadingBar(0f);
        // Order matters here: InitMapData restores the base layout, RequestOpenArea patches opened
        // cells, CreateDefaultArea builds tiles from the patched map, and RequestGardenProducts
        // needs those tiles to attach products by cell.
        this.InitMapData();
        this.objWaterDrone.SetActive(false);

        this.objFertDrone.SetActive(false);
        // Leaves any friend-help mode from the previous garden and hides its cancel button.
        OnCancelFriendHelp();

        // Opened areas are only requested for the own garden; other gardens are built from the
        // base layout alone.
        if (this.bMyGarden)
            yield return StartCoroutine("RequestOpenArea");

        UpdateLoadingBar(0.3f);

        yield return StartCoroutine("CreateDefaultArea");
        UpdateLoadingBar(0.7f);

        yield return StartCoroutine("RequestGardenProducts", pTargetSeq);
        UpdateLoadingBar(0.95f);

        ActivateUIs();
        UpdateLoadingBar(1f);

        this.imgLoadMap.transform.parent.gameObject.SetActive(false);
        UISceneController.Instance.IsAllowMoveBack = true;

        UISceneController.Instance.chatRefer.ShowPreviousWindow(ChatRefer.WINDOW_TYPE.MAIN_SMALL);

        // The tutorial page opens only while phase A8 is incomplete, and the phase is then marked
        // on every load.
        if (GameConfiguration.Instance.IsTutoComplete(TutorialMgr.Phase.A8) == false)
        {
            UISceneController.Instance.Tutorial.Show(this.DEFINE_PAGE, false);
        }
        GameConfiguration.Instance.SetTutoProgress((int)TutorialMgr.Phase.A8, true);

        defaultinfoSubPage.Show(this.bMyGarden);
    }

    private void ActivateUIs()
    {
        // The couple-garden shortcut shows only in the own garden and only when the player is in a
        // couple.
        btnMains[(int)MainAction.COUPLE_GARDEN].gameObject.SetActive((this.bMyGarden)
            && NetManager.user.isCouple);
        // Seed, nutrient and sickle tools show only in the own garden; the other tool buttons are
        // left as they are.
        btnTools[(int)ToolAction.SEED].gameObject.SetActive(this.bMyGarden);
        btnTools[(int)ToolAction.NUTRIENT].gameObject.SetActive(this.bMyGarden);
        btnTools[(int)ToolAction.SICKLE].gameObject.SetActive(this.bMyGarden);

        objCoupleBtns.SetActive(bCoupleGarden);

        // With three tool buttons hidden, the panel uses the shorter SHRINK size and position.
        rtTools.sizeDelta = (this.bMyGarden) ? this.TOOL_BG_ORIGIN_SIZE : this.TOOL_BG_SHRINK_SIZE;
        rtTools.anchoredPosition = (this.bMyGarden) ? this.TOOL_BG_ORIGIN_POS : this.TOOL_BG_SHRINK_POS;

        // Visit buttons show only in a friend's garden, that is neither own nor couple.
        this.objVisitBtns.SetActive(!this.bMyGarden
            && !bCoupleGarden);
        this.objMainBtns.SetActive(this.bMyGarden);
    }

    private void UpdateLoadingBar(float pValue)
    {
        this.sliderLoading.value = pValue;
        // Shows the fraction as a percentage, e.g. 1f gives "100%" and 0f gives "0%".
        this.txtLoading.text = string.Format("{0}%", pValue * 100);
    }

    private void OnExceptionToLoad(bool pMyData)
    {
        // Called when a load fails: a failure on own data leaves the screen, while a failure on
        // another garden falls back to the own garden.
        if (pMyData)
            UISceneController.Instance.BackToMain();
        else
            this.OnVisitGarden(NetManager.user.user_seq);
    }

    private void OnMainAction(MainAction pAction)
    {
        // While a tool is active, any main button only ends tool mode, and the player must press
        // again for the button's own action.
        if (this.toolAction != ToolAction.NONE)
        {
            this.OnToolAction(ToolAction.NONE);
            return;
        }

        // Both info pages return to the default view before any main action runs.
        actionTimeInfoSubPage.HIde();
        defaultinfoSubPage.Show(this.bMyGarden);
        switch (pAction)
        {
            case MainAction.TOOL:
            case MainAction.COUPLE_TOOL:
                this.OnTools();
                break;
            // VISIT and FR_VISIT both open the friend list; RETURN and COUPLE_RETURN both reload
            // the own garden.
            case MainAction.VISIT:
            case MainAction.FR_VISIT:
                this.OnVisit();
                break;
            case MainAction.LANDSCAPE:
                this.OnLandScape();
                break;
            case MainAction.STORAGE:
                this.OnStorage();
                break;
            case MainAction.PET:
                this.OnPet();
                break;
            case MainAction.HELP:
                this.OnFriendHelp();
                break;
            case MainAction.RETURN:
            case MainAction.COUPLE_RETURN:
                this.OnVisitGarden(NetManager.user.user_seq);
                break;
            case MainAction.COUPLE_GARDEN:
                OnVisitCouple();
                break;
        }
    }

    private void OnVisit()
    {
        this.RequestFriendList();
    }

    private void OnVisitCouple()
    {
        // The couple garden is visited only when couple_seq is not negative.
        if (NetManager.user.couple_seq >= 0)
        {
            this.OnVisitGarden(NetManager.user.couple_seq);
        }
    }

    private void OnPet()
    {
        this.ShowCommingSoon();
    }

    private void OnTools()
    {
        this.objToolMenu.SetActive(true);
    }

    private void OnLandScape()
    {
        // TCPLoader(true) shows a loader for the request, and each callback hides it before
        // handling the result; most request methods below follow this pattern.
        UISceneController.Instance.TCPLoader(true);
        NetManager.ReqInqueryGardenFlowerBox((GameLib.NetManager.ErrorCode pErrCode, List<GameLib.NetData.FlowerBox> pFlowers, List<GameLib.NetData.FlowerBox> pAccs) =>
        {
            UISceneController.Instance.TCPLoader(false);
            if (pErrCode == GameLib.NetManager.ErrorCode.None)
            {
                // Shop mode gets a select listener, so a pick goes on to OnSelectShopItem;
                // OnStorage opens the same popup without setting one.
                var popShop = SingletonWithMono<PopupManager>.Instance.OpenPopup<PopGardenShop>();
                popShop.UpdatePopupType(PopGardenShop.PopupType.SHOP, pFlowers, pAccs);
                popShop.SetSelectListener(OnSelectShopItem);
            }
            else
                this.ShowErrorCode(pErrCode);
        });
    }

    private void OnStorage()
    {
        UISceneController.Instance.TCPLoader(true);
        NetManager.ReqInqueryGardenFlowerBox((GameLib.NetManager.ErrorCode pErrCode, List<GameLib.NetData.FlowerBox> pFlowers, List<GameLib.NetData.FlowerBox> pAccs) =>
        {
            UISceneController.Instance.TCPLoader(false);
            if (pErrCode == GameLib.NetManager.ErrorCode.None)
            {
                var popShop = SingletonWithMono<PopupManager>.Instance.OpenPopup<PopGardenShop>();
                popShop.UpdatePopupType(PopGardenShop.PopupType.STORAGE, pFlowers, pAccs);
            }
            else
                this.ShowErrorCode(pErrCode);
        });
    }

    private void OnFriendHelp()
    {
        // With no help uses left, help mode is refused with a notice.
        if (this.remainHelpCnt <= 0)
        {
            this.ShowAlertMsg(NetTable.GetUITxt("garden_friend_visit_help_notice_limit"));
            return;
        }

        // Switches every tile's bubble to HELP and refreshes the remaining-count text.
        this.UpdateToolMode(GardenTileItem.BubbleMode.HELP);
        this.UpdateRemainFriendCnt(this.remainHelpCnt);
        this.btnCancelHelp.gameObject.SetActive(true);
    }

    private void OnCancelFriendHelp()
    {
        this.btnCancelHelp.gameObject.SetActive(false);
        this.UpdateToolMode(GardenTileItem.BubbleMode.NONE);
    }

    private void UpdateRemainFriendCnt(int pCnt)
    {
        this.remainHelpCnt = pCnt;
        this.txtRemainHelpCnt.text = string.Format(NetTable.GetUITxt("garden_friend_visit_help_notice"), remainHelpCnt);
    }

    private void OnHelpedMoveUp()
    {
        // Together with OnHelpedMoveDown this bobs btnHelped between y -440 and -470, two seconds
        // each way, with each tween's completion starting the other. The chain stops once the
        // button is inactive, for example after its click hides it.
        if (this.btnHelped.gameObject.activeInHierarchy)
            LeanTween.moveY(this.btnHelped.GetComponent<RectTransform>(), -440f, 2f).setOnComplete(OnHelpedMoveDown);
    }
    private void OnHelpedMoveDown()
    {
        if (this.btnHelped.gameObject.activeInHierarchy)
            LeanTween.moveY(this.btnHelped.GetComponent<RectTransform>(), -470f, 2f).setOnComplete(OnHelpedMoveUp);
    }

    private void OnToolAction(ToolAction pAction)
    {
        // Repeating the current mode does nothing, so asking for NONE while idle is also ignored.
        if (this.toolAction == pAction)
        {
            return;
        }

        // The previous mode is kept because DeselectTools must know whether a water or fertilizer
        // batch is pending.
        var prev = this.toolAction;

        this.objToolMenu.SetActive(false);

        switch (pAction)
        {
            // SEED plants everything in one request, and FERT and NUTRIENT only open a popup whose
            // choice later reaches OnSelectTool. WATER and SICKLE call OnSelectTool directly.
            case ToolAction.SEED:
                this.OnSeed();
                break;
            case ToolAction.SICKLE:
                this.OnSiclkle();
                break;
            case ToolAction.FERT:
                this.OnFert();
                break;
            case ToolAction.WATER:
                this.OnWater();
                break;
            case ToolAction.NUTRIENT:
                this.OnNutrient();
                break;
            case ToolAction.NONE:
                DeselectTools(prev);
                break;
        }

        // Back navigation is allowed only while no tool is active, judged after the switch. After
        // SEED, FERT or NUTRIENT, toolAction still holds the mode from before the press.
        UISceneController.Instance.IsAllowMoveBack = (this.toolAction == ToolAction.NONE);
    }

    private void OnSelectTool(MainUIGarden.ToolAction pAction, GameLib.GardenItemParam pParam, bool pUseTicket)
    {
        // Called directly and as the PopGardenItem callback; a null param drops any tool instead
        // of setting one.
        this.selectTool = pParam;
        this.bUseTicket = pUseTicket;

        if (this.selectTool == null)
        {
            this.DeselectTools(ToolAction.NONE);
            return;
        }

        this.toolAction = pAction;
        UpdateSelectToolBtn();
    }

    private void UpdateSelectToolBtn()
    {
        // The selected-tool indicator shows only while a tool is set, and nothing else is updated
        // without one.
        this.objSelectTool.SetActive(!(this.selectTool == null));

        if (this.selectTool == null)
            return;

        // Maps the tool to the bubble every tile shows. NUTRIENT hides bubbles, and any unlisted
        // mode falls back to NONE.
        GardenTileItem.BubbleMode mode = GardenTileItem.BubbleMode.NONE;
        switch (this.toolAction)
        {
            case ToolAction.SEED:
                mode = GardenTileItem.BubbleMode.SEED;
                break;
            case ToolAction.SICKLE:
                mode = GardenTileItem.BubbleMode.SICKLE;
                break;
            case ToolAction.FERT:
                mode = GardenTileItem.BubbleMode.FERT;
                break;
            case ToolAction.WATER:
                mode = GardenTileItem.BubbleMode.WATER;
                break;
            case ToolAction.NUTRIENT:
                mode = GardenTileItem.BubbleMode.HIDE;
                break;
        }

        UpdateToolMode(mode);

        this.imgSelectTool.sprite = GameLib.ResourceManager.LoadGardenItemSprite(selectTool.imgName);

        // Only items with buyable equal to 1 show a cost panel. NUTR_ITEM01 with gg above zero
        // shows the gg count, and NUTR_ITEM02 with ge above zero shows ge. Otherwise the panel
        // shows the revalue price with a ruby or den icon.
        bool isRtTool = (this.selectTool.buyable == 1);
        if (isRtTool)
        {
            if (this.selectTool.item_id.Equals(GameLib.GardenHelper.GARDEN_NUTR_ITEM01)
                && GameLib.NetManager.monetary.gg > 0)
            {
                this.imgToolRevalue.sprite = this.sprNutr1;
                this.txtToolRevalue.text = string.Format(GameLib.NetTable.GetUITxt("common_number1"), 
                    GameLib.NetManager.monetary.gg);
            }
            else if(selectTool.item_id.Equals(GameLib.GardenHelper.GARDEN_NUTR_ITEM02)
                && GameLib.NetManager.monetary.ge > 0)
            {
                this.imgToolRevalue.sprite = this.sprNutr2;
                this.txtToolRevalue.text = string.Format(GameLib.NetTable.GetUITxt("common_number1"),
                    GameLib.NetManager.monetary.ge);
            }
            else
            {
                this.imgToolRevalue.sprite = (GameLib.UIHelper.ConvertToMoney(selectTool.revalue_type) == GameLib.UIHelper.Money.rb) 
                    ? this.sprRb : this.sprDen;

                this.txtToolRevalue.text = string.Format(GameLib.NetTable.GetUITxt("garden_crop_tool_notice_tonic_01"), selectTool.revalue);
            }
        }

        this.objRbTool.SetActive(isRtTool);

    }

    private void DeselectTools(ToolAction pPrevAction)
    {
        // A pending water or fertilizer batch is sent before selectTool is cleared, since
        // RequestWaterOrFertilizer reads selectTool to pick the item index. modifyList is not
        // cleared here because the own-garden callback filters products by it.
        if (pPrevAction == ToolAction.FERT || pPrevAction == ToolAction.WATER)
            this.RequestWaterOrFertilizer();

        this.toolAction = ToolAction.NONE;
        this.selectTool = null;
        bUseTicket = false;

        this.UpdateToolMode(GardenTileItem.BubbleMode.NONE);
        this.UpdateSelectToolBtn();

        this.objToolMenu.SetActive(false);
    }

    private void UpdateToolMode(GardenTileItem.BubbleMode pTargetBubble)
    {
        // Applies the bubble to every tile and rewrites each sibling index from tileList order.
        // This restores the draw order after OnBeginGesture moved a tile to the end.
        for (int i = 0; i < this.tileList.Count; ++i)
        {
            tileList[i].UpdateToolAction(pTargetBubble);

            tileList[i].transform.SetSiblingIndex(i);
        }
    }

    private void OnSeed()
    {
        this.RequestPlantAll();
    }

    private void OnWater()
    {
        // Looks up the water tool by the table keys 4 and 2 and selects it, which sets toolAction
        // to WATER.
        int itemIdx = 4;
        int itemType = 2;
        GameLib.GardenItemParam water = GameLib.NetTable.GetGardenItemParamObjectTypeAndSkill(itemIdx, itemType);
        OnSelectTool(MainUIGarden.ToolAction.WATER, water, false);

        // Collects every planted tile that needs water into a fresh list, so one water tap covers
        // all of them.
        this.modifyList.Clear();
        for (int i = 0; i < this.tileList.Count; ++i)
        {
            GardenTileItem item = tileList[i];
            if (item.Product == null)
                continue;

            if (!item.IsNeedWater)
                continue;

            modifyList.Add(item.ProductSeq);
        }

        // Ending the mode at once runs DeselectTools with WATER as the previous mode, which sends
        // the batch just built. If nothing needs water, modifyList is empty and no request goes
        // out.
        this.OnToolAction(ToolAction.NONE);
    }

    private void OnFert()
    {
        // Opens the item popup; the player's pick reaches OnSelectTool, which sets FERT mode.
        var popTool = SingletonWithMono<PopupManager>.Instance.OpenPopup<PopGardenItem>();
        popTool.InitData(ToolAction.FERT, OnSelectTool);
    }

    private void OnSiclkle()
    {
        // Looks up the sickle tool by the table keys 4 and 5 and makes it the active tool.
        int itemIdx = 4;
        int itemType = 5;
        GameLib.GardenItemParam water = GameLib.NetTable.GetGardenItemParamObjectTypeAndSkill(itemIdx, itemType);
        OnSelectTool(MainUIGarden.ToolAction.SICKLE, water, false);
    }

    private void OnNutrient()
    {
        var popTool = SingletonWithMono<PopupManager>.Instance.OpenPopup<PopGardenItem>();
        popTool.InitData(ToolAction.NUTRIENT, OnSelectTool);
    }

    private void OnSelectShopItem(bool pOwn, GameLib.GardenItemParam pItem)
    {
        if (pItem == null)
            return;

        // Any tile still in a gesture is settled first: a dummy with no server product is
        // destroyed, and a placed tile is just released.
        if (this.controllItem != null)
        {
            if (this.controllItem.ProductSeq < 0)
                ResetGestureNDestoryTile(controllItem);
            else
                OnFinishGesture();
        }

        GameLib.GardenHelper.SkillType skill = GameLib.GardenHelper.ConvertToSkillType(pItem.skill);
        // Drones get no tile; they are bought right away after a confirmation.
        if (skill == GameLib.GardenHelper.SkillType.AUTO_WATER
            || skill == GameLib.GardenHelper.SkillType.AUTO_FERT)
        {
            this.OnBuyImmediate(pItem);
            return;
        }

        this.OnPlacementItem(pOwn, pItem);
    }

    /// <summary>
    /// The new dummy is the one tile not in tileList before it was made (the sort may move it off
    /// the end). It starts at (0,0), is then moved to (10,10) for the drag, and only becomes real after purchase.
    /// </summary>
    private void OnPlacementItem(bool pOwn, GameLib.GardenItemParam pItem)
    {
        // CheckTree returns true when it has handled the item itself, by blocking it or offering
        // an extension, and then no dummy is placed.
        if (!this.CheckTree(pItem))
        {
            List<GardenTileItem> before = new List<GardenTileItem>(this.tileList);
            this.CreateObject(0, 0, pItem.item_id);
            GardenTileItem added = this.tileList.Find(t => !before.Contains(t));
            // pOwn is passed on as the gesture's inventory flag.
            this.OnBeginGesture(true, pOwn, added);

            this.UpdateGesturePosition(10, 10);
        }
    }

    private bool CheckTree(GameLib.GardenItemParam pItem)
    {
        // Only GET_RB and GET_DN skill items are checked; every other item returns false and goes
        // on to placement.
        var skill = GameLib.GardenHelper.ConvertToSkillType(pItem.skill);
        if (skill != GameLib.GardenHelper.SkillType.GET_RB
         && skill != GameLib.GardenHelper.SkillType.GET_DN)
            return false;

        GardenTileItem tree = null;
        // Finds the first placed tile, one with a positive ProductSeq, that has the same skill.
        for (int i = 0; i < this.tileList.Count; ++i)
        {
            if (tileList[i].ProductSeq <= 0
                || tileList[i].GardenItem == null
                || tileList[i].GardenItem.skill != pItem.skill)
                continue;

            tree = tileList[i];
            break;
        }

        if (tree == null)
            return false;

        // A different item with the same skill is refused with a notice, and returning true stops
        // placement.
        if (!tree.GardenItem.item_id.Equals(pItem.item_id))
        {
            UISceneController.Instance.AlertBox(
                AlertBox.AlertParam.alertParam_confirm_700_400.SetContents(NetTable.GetUITxt("garden_shop_notice_tree_01")),
                null);
            return true;
        }

        // For the same item again, the prompt text is formatted from the item title and the number
        // 30. YES buys with pAddPeriod true, which makes RequestPurchaseItem target this existing
        // tile.
        string comment = string.Format(NetTable.GetUITxt("garden_shop_functionality_check_01"), NetTable.GetObjTxtTitle(pItem.item_id), 30);

        UISceneController.Instance.AlertBox(
            new AlertBox.AlertParam(AlertBox.AlertType.SELECTABLE, new Vector2(700f, 400f), comment),
            (pSelect) =>
            {
                if (pSelect == AlertBox.UserSelect.YES)
                    this.RequestPurchaseItem(true, pItem);
            });

        return true;
    }

    private void OnBuyImmediate(GameLib.GardenItemParam pParam)
    {
        // The drone is identified only by comparing against GARDEN_AUTO_WATER, so any other id
        // counts as the fertilizer drone. An already active drone object selects the already-owned
        // text.
        bool isWater = pParam.item_id.Equals(GameLib.GardenHelper.GARDEN_AUTO_WATER);
        bool alreadyHave = (isWater) ? this.objWaterDrone.activeInHierarchy : this.objFertDrone.activeInHierarchy;
        string comment = (alreadyHave) ? "garden_shop_functionality_check_02" : "garden_shop_drone";
        comment = NetTable.GetUITxt(comment);
        UISceneController.Instance.AlertBox(
            new AlertBox.AlertParam(AlertBox.AlertType.SELECTABLE, new Vector2(700f, 400f), comment),
            (pSelect) =>
            {
                if (pSelect == AlertBox.UserSelect.YES)
                    this.RequestPurchaseDrone(pParam);
            });
    }

    private void OnBeginGesture(bool pControllDummy, bool pInventoryItem, GardenTileItem pTile)
    {
        // Takes control of the tile and draws it on top. Its footprint is released in mapData so
        // the item does not block its own cells while moving, and RequestMoveItem marks it again
        // on success.
        this.controllItem = pTile;
        this.controllItem.transform.SetAsLastSibling();
        if (this.controllItem.Product != null)
            UpdateOccupiedArea(false, this.controllItem.Product);

        this.gardenGesture.InitTargetObject(pControllDummy, pInventoryItem, this.controllItem);
    }

    private void OnFinishGesture()
    {
        // Ends the gesture and moves the gesture object back under this screen. It then re-sorts
        // all tiles so the released tile returns to its depth slot, and clears controllItem.
        this.gardenGesture.OnFinishTileGesture();
        this.gardenGesture.transform.SetParent(this.transform);

        this.UpdateAllObjectSibling();
        this.controllItem = null;
    }

    private void UpdateGesturePosition(int pX, int pY)
    {
        // Moves the gesture and its target to (pX, pY) and marks the spot as not placeable until
        // OnMoveTile checks a real move.
        this.gardenGesture.UpdateGestureLocation(new GameLib.GardenHelper.Location { x = pX, y = pY });
        this.gardenGesture.UpdateTargetLocation(false, pX, pY);
    }

    private void OnMoveTile(GameLib.GardenItemParam pItem, int pPosX, int pPosY)
    {
        // Checks the item at the proposed cell against mapData and tells the gesture whether it
        // may be dropped there.
        bool isMoveable = GameLib.GardenHelper.IsMoveableTile(pItem, pPosX, pPosY, this.mapData);
        this.gardenGesture.UpdateTargetLocation(isMoveable, pPosX, pPosY);
    }

    private void OnGestureAction(GardenGesture.ButtonAction pAction)
    {
        // Gesture buttons are ignored when nothing is held.
        if (this.controllItem == null)
            return;

        switch (pAction)
        {
            // CONFIRM sends the tile's current Location as its new position.
            case GardenGesture.ButtonAction.CONFIRM:
                this.RequestMoveItem(this.controllItem.ProductSeq, this.controllItem.GardenItem.item_id,
                    this.controllItem.Location.x, this.controllItem.Location.y);
                break;
            case GardenGesture.ButtonAction.DELETE:
                this.RequestRemoveItem(this.controllItem);
                break;
            case GardenGesture.ButtonAction.TURN:
                this.TurnObject();
                break;
            case GardenGesture.ButtonAction.STORAGE:
                this.RequestStorage();
                break;
            case GardenGesture.ButtonAction.INSTALL:
                this.RequestInstall();
                break;
            case GardenGesture.ButtonAction.CANCEL:
                this.ResetGestureNDestoryTile(this.controllItem);
                break;
            // BUY unlocks a garden cell when the held item has the UNLOCK_GARDEN skill; otherwise
            // it buys the held item at its cell.
            case GardenGesture.ButtonAction.BUY:
                GameLib.GardenItemParam item = this.controllItem.GardenItem;
                GameLib.GardenHelper.SkillType skill = GameLib.GardenHelper.ConvertToSkillType(item.skill);
                if (skill == GameLib.GardenHelper.SkillType.UNLOCK_GARDEN)
                    this.RequestUnlockGarden();
                else
                    this.CheckPurchaseItem();
                break;
        }
    }

    private void TurnObject()
    {
        GameLib.GardenItemParam pCurItem = controllItem.GardenItem;
        if (pCurItem == null)
            return;

        // Only ids that GardenHelper.IsTurnable accepts can turn.
        string itemID = pCurItem.item_id;
        if (!GameLib.GardenHelper.IsTurnable(itemID))
            return;

        int nDir;
        // An id ending in TURN_L turns to TURN_R, and any other turnable id turns from TURN_R to
        // TURN_L. string.Replace swaps every occurrence of that text in the id.
        if (itemID.EndsWith(GameLib.GardenHelper.TURN_L))
        {
            nDir = -1;
        }
        else
        {
            nDir = 1;
        }

        string pPrev = (nDir > 0) ? GameLib.GardenHelper.TURN_R : GameLib.GardenHelper.TURN_L;
        string pNext = (nDir > 0) ? GameLib.GardenHelper.TURN_L : GameLib.GardenHelper.TURN_R;
        itemID = itemID.Replace(pPrev, pNext);

        // If the table has no entry for the turned id, the turn is dropped.
        GameLib.GardenItemParam pNextItem = GameLib.NetTable.GetGardenItemParam(itemID);
        if (pNextItem == null)
            return;

        // The tile takes the turned item, and placement is checked again at the same cell because
        // the turned footprint can differ.
        this.controllItem.UpdateTile(bMyGarden, bCoupleGarden, false, pNextItem, OnExpireTile);

        bool isMoveable = GameLib.GardenHelper.IsMoveableTile(pNextItem, this.controllItem.Location.x, this.controllItem.Location.y, this.mapData);
        this.gardenGesture.UpdateTargetObject(this.controllItem);
        this.gardenGesture.UpdateTargetLocation(isMoveable, this.controllItem.Location.x, this.controllItem.Location.y);
    }

    private void OnDeleteObject()
    {
        this.RequestRemoveItem(this.controllItem);
    }

    private void ResetGestureNDestoryTile(GardenTileItem pTile)
    {
        // Releases the gesture first, then removes the tile; controllItem ends as null even when
        // pTile was a different tile.
        if (this.controllItem != null)
            this.OnFinishGesture();

        DestroyTile(pTile);
        this.controllItem = null;
    }

    private void OnTouchTile(GameLib.GardenHelper.ObjectType objectType, GardenTileItem pTile)
    {
        // Visitors to a friend's garden cannot act on tiles, and in the couple garden only GARDEN
        // tiles react.
        if (bMyGarden == false 
            && bCoupleGarden == false)
            return;

        if (bCoupleGarden 
            && objectType != GameLib.GardenHelper.ObjectType.GARDEN)
            return;

        // While another item is held, landscape tiles and non-harvesting functional tiles cannot
        // take the gesture.
        if (objectType == GameLib.GardenHelper.ObjectType.LANDSCAPE
            || (objectType == GameLib.GardenHelper.ObjectType.FUNCTIONAL && pTile.IsHarvestFunc == false))
        {
            if (this.controllItem != null)
            {
                return;
            }
        }

        this.actionTimeInfoSubPage.HIde();
        // CheckingShow is told whether this touch is not LANDSCAPE, as ContainEqualss reports it.
        this.defaultinfoSubPage.CheckingShow(!objectType.ContainEqualss(GameLib.GardenHelper.ObjectType.LANDSCAPE));
        switch (objectType)
        {
            case GameLib.GardenHelper.ObjectType.LANDSCAPE:
                this.OnBeginGesture(false, false, pTile);
                break;

            case GameLib.GardenHelper.ObjectType.GARDEN:
            {
                // With a tool active, a garden tile receives the tool; without one, a planted tile
                // shows its timing info in place of the default page.
                if (this.toolAction != ToolAction.NONE)
                {
                    this.OnUseTool(pTile);
                }
                else if(this.toolAction == ToolAction.NONE
                    && pTile.Product != null)
                {
                    this.actionTimeInfoSubPage.Show(pTile, this.sprConditions);
                    this.defaultinfoSubPage.Hide();
                }
            }
            break;

            // ITEM tiles also go to OnUseTool, which does nothing unless a tool mode is set.
            case GameLib.GardenHelper.ObjectType.ITEM:
                OnUseTool(pTile);
                break;

            case GameLib.GardenHelper.ObjectType.FUNCTIONAL:
            {
                // A harvesting functional tile is harvested on touch, and any other functional
                // tile starts a move gesture.
                if (pTile.IsHarvestFunc)
                {
                    this.RequestHarvestFunc(pTile);
                    break;
                }
                this.OnBeginGesture(false, false, pTile);
            }
            break;

        }
    }

    private void OnTouchBubble(GardenTileItem.BubbleMode pBubbleType, GardenTileItem pTile)
    {
        // Only bubbles on GARDEN-type tiles respond.
        if (pTile.GardenItem.objectType != (int)GameLib.GardenHelper.ObjectType.GARDEN)
            return;

        this.actionTimeInfoSubPage.HIde();
        this.defaultinfoSubPage.Show(this.bMyGarden);

        switch (pBubbleType)
        {
            case GardenTileItem.BubbleMode.SEED:
                this.OnSeed();
                break;
            case GardenTileItem.BubbleMode.WATER:
                this.OnWater();
                break;
            // In FERT mode, a FERT bubble toggles this tile in the batch if it needs fertilizer;
            // otherwise the bubble enters FERT mode, which opens the item popup.
            case GardenTileItem.BubbleMode.FERT:
            {
                if (this.toolAction == ToolAction.FERT
                    && pTile.IsNeedFert)
                {
                    this.UpdateModifyList(pTile);
                }
                else
                {
                    this.OnToolAction(ToolAction.FERT);
                }
            }
            break;
            case GardenTileItem.BubbleMode.SICKLE:
                this.OnHarvestItem(pTile);
                break;
            case GardenTileItem.BubbleMode.HELP:
                this.RequestFriendHelp(pTile);
                break;
            case GardenTileItem.BubbleMode.HELPED:
            {
                OnHelped(pTile);
            }
            break;
        }
    }

    private void OnUseTool(GardenTileItem pTile)
    {
        if (!bMyGarden
            && !bCoupleGarden)
            return;

        switch (this.toolAction)
        {
            case ToolAction.SEED:
                this.OnSeed();
                break;
            // FERT only adds tiles that need fertilizer, while WATER toggles any tile;
            // UpdateModifyList still skips tiles with a negative ProductSeq.
            case ToolAction.FERT:
            {
                if (pTile.IsNeedFert)
                {
                    this.UpdateModifyList(pTile);
                }
            }
            break;
            case ToolAction.WATER:
                this.UpdateModifyList(pTile);
                break;
            // Nutrient is sent for this single tile at once instead of being batched.
            case ToolAction.NUTRIENT:
                this.RequestNutrient(pTile);
                break;
            case ToolAction.SICKLE:
                this.OnHarvestItem(pTile);
                break;
        }
    }

    private void UpdateModifyList(GardenTileItem pTile)
    {
        if (!bMyGarden
            && !bCoupleGarden)
            return;

        int prodSeq = pTile.ProductSeq;
        if (prodSeq < 0)
            return;

        // Selection toggles, so touching a selected tile again removes it and clears its
        // highlight. For example, touches on seq 7, 9 and 7 leave modifyList as [9].
        if (modifyList.Contains(prodSeq))
        {
            modifyList.Remove(prodSeq);
            pTile.UpdateSelected(false);
            return;
        }

        modifyList.Add(prodSeq);
        pTile.UpdateSelected(true);
    }

    private void OnHarvestItem(GardenTileItem pTile)
    {
        if (!bMyGarden)
            return;

        // Any held tile is released and destroyed first.
        if (this.controllItem != null)
            this.ResetGestureNDestoryTile(this.controllItem);

        // A harvestable flower is harvested; any other tile is offered for removal with a
        // confirmation.
        if (pTile.IsHarvestFlower)
        {
            RequestHarvest(pTile);
        }
        else
        {
            RequestRemoveItem(pTile);
        }
    }

    private void OnUpdateProduct(List<GameLib.NetData.GardenProduct> pList, bool pShowSlider)
    {
        for (int i = 0; i < pList.Count; ++i)
        {
            // Tiles are matched by product seq first and then by cell; products with no matching
            // tile are skipped.
            var tile = this.GetTile(pList[i].product_seq, pList[i].x, pList[i].y);
            if (tile != null)
                tile.UpdateProduct(pList[i], pShowSlider);
        }
    }

    private void OnHelped(GardenTileItem pTile)
    {
        if (!bMyGarden)
            return;

        UISceneController.Instance.TCPLoader(true);
        GameLib.NetManager.ReqGardenHelped(pTile.ProductSeq, (pErrCode, pResult) => 
        {
            UISceneController.Instance.TCPLoader(false);
            if (pErrCode == GameLib.NetManager.ErrorCode.None)
            {
                // Only the first returned product is applied to the touched tile.
                pTile.UpdateProduct(pResult[0], false);
            } else
            {
                ShowErrorCode(pErrCode);
            }
        });
         
    }

    private void InitMapData()
    {
        // The asset stores rows by y with columns in each list, while mapData is indexed [x, y].
        // For example, mapData[3, 1] takes mapInfo.mapData[1].list[3].
        for (int i = 0; i < GameLib.GardenHelper.MAX_TILE_HEIGHT; ++i)
        {
            for (int j = 0; j < GameLib.GardenHelper.MAX_TILE_WIDTH; ++j)
            {
                this.mapData[j, i] = this.baseMapData.mapInfo.mapData[i].list[j];
            }
        }
    }

    private void UpdateOccupiedArea(bool pOccupy, GameLib.NetData.GardenProduct pProduct)
    {
        // Null products, and products whose cell GardenHelper.IsGardenArea accepts, leave the map
        // unchanged.
        if (pProduct == null)
            return;

        if (GameLib.GardenHelper.IsGardenArea(pProduct.x, pProduct.y, this.mapData))
            return;

        // The footprint size comes from the accessory's table entry, and an unknown acc_id leaves
        // the map as it is.
        GameLib.GardenItemParam obj = GameLib.NetTable.GetGardenItemParam(pProduct.acc_id);
        if (obj == null)
            return;

        // Footprint cells run from the product's cell toward larger x and y. For example, sizeX 2
        // and sizeY 1 at (4, 6) gives (4, 6) and (5, 6). pOccupy true writes OCCUPIED, false
        // writes AVAILABLE.
        List<GameLib.GardenHelper.Location> list = new List<GameLib.GardenHelper.Location>();
        for (int i = 0; i < obj.sizeY; ++i)
        {
            for (int j = 0; j < obj.sizeX; ++j)
            {
                list.Add(new GameLib.GardenHelper.Location { x = pProduct.x + j, y = pProduct.y + i });
            }
        }

        for (int i = 0; i < list.Count; ++i)
        {
            int posX = list[i].x;
            int posY = list[i].y;
            this.UpdateMapData(posX, posY, (pOccupy == false) ? GameLib.GardenHelper.TileType.AVAILABLE : GameLib.GardenHelper.TileType.OCCUPIED);
        }
    }

    private void UpdateMapData(int pX, int pY, GameLib.GardenHelper.TileType pType)
    {
        this.mapData[pX, pY] = (int)pType;
    }

    private IEnumerator CreateDefaultArea()
    {
        // Builds a tile for each fence, open-garden or closed-garden cell of mapData, and other
        // cells get none. The single yield comes after the whole grid, so all tiles are created
        // within one frame.
        for (int y = 0; y < GameLib.GardenHelper.MAX_TILE_HEIGHT; ++y)
        {
            for (int x = 0; x < GameLib.GardenHelper.MAX_TILE_WIDTH; ++x)
            {
                this.CreateTile(x, y);
            }
        }
        yield return null;
    }

    private bool CreateTile(int pX, int pY)
    {
        GameLib.GardenHelper.TileType type = GameLib.GardenHelper.ConvertToTileType(this.mapData[pX, pY]);
        string name = string.Empty;

        // Fence types use their enum name in lower case as the item id, e.g. FENCE_SIDE_B becomes
        // "fence_side_b".
        switch (type)
        {
            case GameLib.GardenHelper.TileType.FENCE_SIDE_B:
            case GameLib.GardenHelper.TileType.FENCE_SIDE_L:
            case GameLib.GardenHelper.TileType.FENCE_SIDE_T:
            case GameLib.GardenHelper.TileType.FENCE_SIDE_R:
            case GameLib.GardenHelper.TileType.FENCE_EDGE_LB:
            case GameLib.GardenHelper.TileType.FENCE_EDGE_LT:
            case GameLib.GardenHelper.TileType.FENCE_EDGE_RT:
            case GameLib.GardenHelper.TileType.FENCE_EDGE_RB:
                name = type.ToString().ToLower();
                break;
            case GameLib.GardenHelper.TileType.OPEN_GARDEN:
                name = GameLib.GardenHelper.GARDEN_OPEN_AREA;
                break;
            case GameLib.GardenHelper.TileType.NOT_OPEN_GARDEN:
                name = GameLib.GardenHelper.GARDEN_CLOSE_AREA;
                break;
        }

        // Returns whether a tile was made. After a removal or harvest it restores the base tile of
        // the cell, and for cells of no listed type it creates nothing.
        if (string.IsNullOrEmpty(name) == false)
        {
            this.CreateObject(pX, pY, name);
            return true;
        }
        return false;
    }

    private void CreateObject(int pX, int pY, string pItemID)
    {
        // Creates a tile from an item id with no product; used for the base grid and for shop
        // dummies.
        GameObject obj = Instantiate<GameObject>(this.gardenItemPrefab);

        this.UpdateObjectTransform(pX, pY, obj);

        var item = obj.GetComponent<GardenTileItem>();
        // The tile joins tileList before UpdateAllObjectSibling runs so that the re-sort places
        // it.
        this.tileList.Add(item);

        item.UpdateTile(bMyGarden, bCoupleGarden, false, GameLib.NetTable.GetGardenItemParam(pItemID), OnExpireTile);
        item.SetListener(OnTouchTile, OnTouchBubble, this.defaultinfoSubPage.Show);
        // Location must be set before the sort, since CompareSibling reads it.
        item.Location = new GameLib.GardenHelper.Location { x = pX, y = pY };
        this.UpdateAllObjectSibling();
    }

    private void CreateObject(GameLib.NetData.GardenProduct pProduct)
    {
        // Works like the overload above, but for a server product: the item comes from acc_id and
        // the product data is applied without a slider.
        GameObject obj = Instantiate<GameObject>(this.gardenItemPrefab);

        this.UpdateObjectTransform(pProduct.x, pProduct.y, obj);

        var item = obj.GetComponent<GardenTileItem>();
        this.tileList.Add(item);
        item.UpdateTile(bMyGarden, bCoupleGarden, false, GameLib.NetTable.GetGardenItemParam(pProduct.acc_id), OnExpireTile);

        item.SetListener(OnTouchTile, OnTouchBubble, this.defaultinfoSubPage.Show);
        item.Location = new GameLib.GardenHelper.Location { x = pProduct.x, y = pProduct.y };
        item.UpdateProduct(pProduct, false);

        this.UpdateAllObjectSibling();
    }

    private void UpdateObjectTransform(int pX, int pY, GameObject pObj)
    {
        // Parents the object under tileParents and resets its local position, scale and rotation.
        pObj.transform.SetParent(this.tileParents);
        pObj.transform.localPosition = Vector3.zero;
        pObj.transform.localScale = Vector3.one;
        pObj.transform.localRotation = Quaternion.identity;
    }

    private void OnExpireTile(GardenTileItem pTile)
    {
        // Callback given to each tile's UpdateTile. If the expiring tile is the held one, matched
        // by ProductSeq, the gesture is released before the tile goes.
        if (pTile == null)
            return;

        if ((this.controllItem != null) 
            && pTile.ProductSeq == this.controllItem.ProductSeq)
        {
            ResetGestureNDestoryTile(pTile);
        }
        else
        {
            DestroyTile(pTile);
        }
    }

    private void DestroyTile(GardenTileItem pTile)
    {
        if (pTile == null)
            return;

        // Tiles not in tileList are ignored, so destroying the same tile twice does nothing the
        // second time.
        if (this.tileList.Contains(pTile) == false)
            return;

        // The footprint is freed in mapData before the tile leaves the list.
        UpdateOccupiedArea(false, pTile.Product);
        this.tileList.Remove(pTile);
        GameObject.Destroy(pTile.gameObject);
    }

    private void ResetData()
    {
        // Walks backwards so each removal only shifts entries already visited; DestroyImmediate
        // removes the objects at once instead of at the end of the frame.
        for (int i = this.tileList.Count - 1; i >= 0; --i)
        {
            GameObject.DestroyImmediate(this.tileList[i].gameObject);
            this.tileList.Remove(this.tileList[i]);
        }

        // mapData is not touched here; LoadData resets it with InitMapData.
        this.tileList.Clear();
        this.modifyList.Clear();
        this.actionTimeInfoSubPage.HIde();
        this.defaultinfoSubPage.Hide();
    }

    private void UpdateAllObjectSibling()
    {
        // Sorts tiles by CalcSiblingPrioty and writes each list index as the sibling index, so
        // tiles later in the list draw over earlier ones. List.Sort is unstable, so tiles with
        // equal priority have no fixed order.
        this.tileList.Sort(CompareSibling);

        for (int i = 0; i < tileList.Count; ++i)
            tileList[i].transform.SetSiblingIndex(i);
    }

    private int CompareSibling(GardenTileItem objA, GardenTileItem objB)
    {
        int nPrioty_A = this.CalcSiblingPrioty(objA.Location.x, objA.Location.y);
        int nPrioty_B = this.CalcSiblingPrioty(objB.Location.x, objB.Location.y);

        return nPrioty_A.CompareTo(nPrioty_B);
    }

    private int CalcSiblingPrioty(int pPosX, int pPosY)
    {
        // Each step in y changes the result by 100, so y decides first and x only breaks ties
        // while the width stays under 100. For example, (2, 5) scores 100 less than (2, 4), and
        // (3, 5) scores 1 less than (2, 5). Tiles with larger y and x therefore sort earlier and
        // are drawn behind.
        return (GameLib.GardenHelper.MAX_TILE_HEIGHT - pPosY) * 100 + (GameLib.GardenHelper.MAX_TILE_WIDTH - pPosX);
    }

    private GardenTileItem GetTile(int pProdSeq, int pX, int pY)
    {
        // The seq lookup comes first, and the cell is the fallback when no tile has that seq.
        var tile = this.GetTileBySeq(pProdSeq);
        if (tile != null)
            return tile;

        return this.GetTileByLocation(pX, pY);
    }

    private GardenTileItem GetTileBySeq(int pProductSeq)
    {
        GardenTileItem tile = null;
        for (int i = 0; i < this.tileList.Count; ++i)
        {
            if (this.tileList[i].ProductSeq != pProductSeq)
                continue;

            tile = this.tileList[i];
            break;
        }
        return tile;
    }

    private GardenTileItem GetTileByLocation(int pX, int pY)
    {
        GardenTileItem tile = null;
        for (int i = 0; i < this.tileList.Count; ++i)
        {
            if (this.tileList[i].Location.x != pX || this.tileList[i].Location.y != pY)
                continue;

            tile = this.tileList[i];
            break;
        }
        return tile;
    }

    private Vector2 GetTileLocation(int pTileKey)
    {
        // Splits a key into x = key % 100 and y = key / 100, e.g. 1203 gives (3, 12).
        return new Vector2(pTileKey % 100, pTileKey / 100);
    }

    private IEnumerator RequestOpenArea()
    {
        bool bReqComplete = false;
        List<GameLib.NetData.OpenGardenInfo> openAreaList = null;

        // The callback only fills locals, and the coroutine polls bReqComplete at each end of
        // frame until the reply arrives.
        NetManager.ReqInqueryGardenOpenArea((pErrCode, pOpenList) =>
        {
            bReqComplete = true;
            if (pErrCode == NetManager.ErrorCode.None)
            {
                openAreaList = pOpenList;
            }
        });

        while (bReqComplete == false)
            yield return WaitSecond.EndOfFrame;

        // A failed or empty reply counts as a failure to load own data, which leaves the screen.
        if (openAreaList == null || openAreaList.Count == 0)
        {
            OnExceptionToLoad(true);
            yield break;
        }

        // Each opened cell gets the raw value 3 in mapData before the tiles are built.
        for (int i = 0; i < openAreaList.Count; ++i)
        {
            int x = openAreaList[i].x;
            int y = openAreaList[i].y;
            this.mapData[x, y] = 3;
        }
    }

    private IEnumerator RequestGardenProducts(long pTargetSeq)
    {
        bool bReqComplete = false;
        bool bCoupleVisit = false;
        List<GameLib.NetData.GardenProduct> productList = null;
        // Own and friend gardens use ReqInqueryGardenProducts and read the result from the cached
        // gardenInfo or otherGardenInfo. The own garden also loads remainHelpCnt and whether
        // couple_visit equals "y".
        if (!bCoupleGarden)
            NetManager.ReqInqueryGardenProducts(pTargetSeq, (pErrCode) =>
            {
                bReqComplete = true;
                if (pErrCode == NetManager.ErrorCode.None)
                {
                    if (pTargetSeq == NetManager.user.user_seq)
                    {
                        productList = NetManager.gardenInfo.product_list;
                        remainHelpCnt = NetManager.gardenInfo.remain_help_cnt;
                        bCoupleVisit = NetManager.gardenInfo.couple_visit.Equals("y");
                    }
                    else
                    {
                        productList = NetManager.otherGardenInfo.product_list;
                    }
                }
            });
        else
            NetManager.ReqInqueryCoupleGardenVisit(-1, -1, 
                (pErrCode, pResult) => 
                {
                    // The couple-garden reply is used directly, and a null list becomes empty so
                    // the load still succeeds. An error shows an alert and leaves productList
                    // null.
                    bReqComplete = true;
                    if (pErrCode == NetManager.ErrorCode.None)
                    {
                        productList =
                            pResult != null
                                ? pResult : new List<GameLib.NetData.GardenProduct>();
                        bCoupleVisit = false;
                    }
                    else
                    {
                        UISceneController.Instance.ErrorAlertBox(pErrCode);
                    }
                });

        while (bReqComplete == false)
            yield return WaitSecond.EndOfFrame;

        // A null list after either request aborts the load through OnExceptionToLoad.
        if (productList == null)
        {
            OnExceptionToLoad(bMyGarden);
            yield break;
        }

        // btnHelped shows and starts bobbing only when couple_visit was "y" for the own garden.
        btnHelped.gameObject.SetActive(bCoupleVisit);
        if (bCoupleVisit)
            OnHelpedMoveUp();

        for (int i = 0; i < productList.Count; ++i)
        {
            var p = productList[i];

            bool isObj_Water = (!string.IsNullOrEmpty(p.acc_id)) && p.acc_id.Equals(GameLib.GardenHelper.GARDEN_AUTO_WATER);
            bool isObj_Fert = (!string.IsNullOrEmpty(p.acc_id)) && p.acc_id.Equals(GameLib.GardenHelper.GARDEN_AUTO_FERT);

            // Drone products only switch on their drone object and get no tile or footprint.
            if (isObj_Water)
            {
                this.objWaterDrone.SetActive(true);
                continue;
            }
            if (isObj_Fert)
            {
                this.objFertDrone.SetActive(true);
                continue;
            }

            var type = GameLib.GardenHelper.ConvertToObjectType(p.type);

            // GARDEN products attach to the ground tile already built at their cell. Other
            // products update the tile with the same seq or get a new tile.
            if (type == GameLib.GardenHelper.ObjectType.GARDEN)
            {
                var tile = GetTileByLocation(p.x, p.y);
                if (tile != null)
                    tile.UpdateProduct(p, false);
            }
            else
            {
                var exObj = this.GetTileBySeq(p.product_seq);
                if (exObj != null)
                    exObj.UpdateProduct(p, false);
                else
                    this.CreateObject(p);
            }
            // Every non-drone product goes through UpdateOccupiedArea, which leaves cells that
            // IsGardenArea accepts unchanged.
            this.UpdateOccupiedArea(true, p);
        }
    }

    private void RequestPlantAll()
    {
        UISceneController.Instance.TCPLoader(true);
        NetManager.ReqGardenPlantAll((pErrCode, pResult) =>
        {
            UISceneController.Instance.TCPLoader(false);
            if (pErrCode == NetManager.ErrorCode.None)
            {
                for (int i = 0; i < pResult.Count; ++i)
                {
                    GameLib.NetData.GardenProduct p = pResult[i];
                    var tile = this.GetTileByLocation(p.x, p.y);
                    // A tile that had no product before, with a negative ProductSeq, shows the
                    // growth slider; already planted tiles update without it.
                    if (p != null && tile != null)
                        tile.UpdateProduct(p, (tile.ProductSeq < 0));
                }
            }
            else
            {
                this.ShowErrorCode(pErrCode);
            }
        });
    }

    private void RequestWaterOrFertilizer()
    {
        if (this.modifyList == null || this.modifyList.Count == 0)
            return;

        // Item index 1 stands for the water item and 2 to 4 for the three fertilizer items; any
        // other selected item sends nothing.
        int itemIdx = 0;

        if (this.selectTool == null)
            return;
        else
        {
            if (selectTool.item_id.Equals(GameLib.GardenHelper.GARDEN_WATER_ITEM))
                itemIdx = 1;
            else if (selectTool.item_id.Equals(GameLib.GardenHelper.GARDEN_FERT_ITEM01))
                itemIdx = 2;
            else if (selectTool.item_id.Equals(GameLib.GardenHelper.GARDEN_FERT_ITEM02))
                itemIdx = 3;
            else if (selectTool.item_id.Equals(GameLib.GardenHelper.GARDEN_FERT_ITEM03))
                itemIdx = 4;
        }

        if (itemIdx == 0)
            return;

        UISceneController.Instance.TCPLoader(true);

        // In the own garden the response carries only an error, so the updated products are read
        // from the cached gardenInfo and filtered by modifyList. In the couple garden the response
        // list is applied directly. Both branches clear modifyList only on success.
        if (bMyGarden) 
        NetManager.ReqGardenSetFertilizer(itemIdx, this.modifyList, (pErrCode) =>
        {
            UISceneController.Instance.TCPLoader(false);
            if (pErrCode == NetManager.ErrorCode.None)
            {
                List<GameLib.NetData.GardenProduct> pList = new List<GameLib.NetData.GardenProduct>();
                for (int i = 0; i < GameLib.NetManager.gardenInfo.product_list.Count; ++i)
                {
                    if (this.modifyList.Contains(GameLib.NetManager.gardenInfo.product_list[i].product_seq))
                        pList.Add(GameLib.NetManager.gardenInfo.product_list[i]);
                }

                this.OnUpdateProduct(pList, true);
                this.modifyList.Clear();
                if (itemIdx == 1)
                    this.OnToolAction(ToolAction.NONE);
            }
            else
            {
                this.ShowErrorCode(pErrCode);
            }

        });
        else
            NetManager.ReqCoupleGardenSetFertilizer(itemIdx, this.modifyList, (pErrCode, pResult) => 
            {
                UISceneController.Instance.TCPLoader(false);
                if (pErrCode == NetManager.ErrorCode.None)
                {
                    this.OnUpdateProduct(pResult, true);
                    this.modifyList.Clear();
                    if (itemIdx == 1)
                        this.OnToolAction(ToolAction.NONE);
                }
                else
                {
                    this.ShowErrorCode(pErrCode);
                }
            });
    }

    private void RequestNutrient(GardenTileItem pTile)
    {
        if (pTile.ProductSeq < 0)
            return;

        if (this.selectTool == null)
            return;

        int itemType = 0;
        int itemCount = 0;
        // NUTR_ITEM01 maps to type 1 with the gg ticket count, and NUTR_ITEM02 maps to type 2 with
        // ge; any other item leaves type 0 and sends nothing.
        if (selectTool.item_id.Equals(GameLib.GardenHelper.GARDEN_NUTR_ITEM01))
        {
            itemType = 1;
            itemCount = GameLib.NetManager.monetary.gg;
        }
        else if (selectTool.item_id.Equals(GameLib.GardenHelper.GARDEN_NUTR_ITEM02))
        {
            itemType = 2;
            itemCount = GameLib.NetManager.monetary.ge;
        }

        // If tickets were chosen but none are held, the player is asked. YES retries with
        // bUseTicket cleared; NO ends tool mode.
        if (bUseTicket)
        {
            if (itemCount <= 0)
            {
                UISceneController.Instance.AlertBox(
                    new AlertBox.AlertParam(AlertBox.AlertType.SELECTABLE, new Vector2(700f, 400f),
                    NetTable.GetUITxt("garden_crop_tool_notice_tonic_06")),
                    (pSelect) =>
                    {
                        this.bUseTicket = false;
                        if (pSelect == AlertBox.UserSelect.YES)
                            this.RequestNutrient(pTile);
                        else
                        {
                            this.OnToolAction(ToolAction.NONE);
                        }
                    });
                return;
            }
        }

        if (itemType == 0)
            return;

        // Type 1 refuses harvestable flowers and tiles with Status 0. Type 2 ignores a negative
        // Status without a message and refuses 0 or any value of 100 and up.
        if (itemType == 1)
        {
            if (pTile.IsHarvestFlower)
            {
                this.ShowAlertMsg(NetTable.GetUITxt("garden_crop_tool_notice_tonic_03"));
                return;
            }

            if (pTile.Status == 0)
            {
                this.ShowAlertMsg(NetTable.GetUITxt("garden_crop_tool_notice_tonic_04"));
                return;
            }
        }
        else if (itemType == 2)
        {
            if (pTile.Status < 0)
                return;

            if (pTile.Status == 0)
            {
                this.ShowAlertMsg(NetTable.GetUITxt("garden_crop_tool_notice_tonic_04"));
                return;
            }

            if (pTile.Status >= 100)
            {
                this.ShowAlertMsg(NetTable.GetUITxt("garden_crop_tool_notice_tonic_05"));
                return;
            }
        }

        GameLib.UIHelper.Money mType = GameLib.UIHelper.ConvertToMoney(selectTool.revalue_type);
        // The cost is zero while any ticket is held and the item's revalue otherwise, whatever
        // bUseTicket says. For example, with bUseTicket false, no tickets, revalue 50 and balance
        // 30, the charge popup opens and nothing is sent.
        int mCount = (itemCount > 0) ? 0 : selectTool.revalue;
        if (itemCount <= 0
            && NetManager.monetary[selectTool.revalue_type] < mCount)
        {
            this.ShowChargePopup(mType == GameLib.UIHelper.Money.rb);
            return;
        }

        int[] pRequestSeq = new int[] { pTile.ProductSeq };

        UISceneController.Instance.TCPLoader(true);
        // The cost goes in the ruby or the den argument by currency, and the other gets 0. On
        // success the tool button is redrawn because ticket counts may have changed.
        NetManager.ReqGardenNutrient(pRequestSeq, itemType,
            (mType == GameLib.UIHelper.Money.rb) ? mCount : 0,
            (mType == GameLib.UIHelper.Money.dn) ? mCount : 0,
            (pErrCode, pResultList) =>
        {
            UISceneController.Instance.TCPLoader(false);
            if (pErrCode == NetManager.ErrorCode.None)
            {
                CustomEventManager.DispatchEvent(CustomEvt.REFRESH_PROFILE);
                this.UpdateSelectToolBtn();
                this.OnUpdateProduct(pResultList, true);
            }
            else
            {
                this.ShowErrorCode(pErrCode);
            }
        });
    }

    private void RequestRemoveItem(GardenTileItem pTile)
    {
        // Tiles without a server product are not removed here.
        if (pTile.ProductSeq < 0)
            return;

        // Tiles with the OPEN_GARDEN skill use the harvest warning text, and all others use the
        // removal warning.
        bool isOpenArea = (GameLib.GardenHelper.ConvertToSkillType(pTile.GardenItem.skill) == GameLib.GardenHelper.SkillType.OPEN_GARDEN);

        UISceneController.Instance.AlertBox(
            AlertBox.AlertParam.alertParam_selectable_700_400.SetContents(
                NetTable.GetUITxt((isOpenArea) ? "garden_crop_tool_harvest_Warning" : "garden_objec_removal_Warning")),
            (pSelect) =>
            {
                if (pSelect != AlertBox.UserSelect.YES)
                    return;

                UISceneController.Instance.TCPLoader(true);
                NetManager.ReqGardenRemoveItem(pTile.ProductSeq, (pErrCode) =>
                {
                    UISceneController.Instance.TCPLoader(false);
                    if (pErrCode == NetManager.ErrorCode.None)
                    {
                        // The cell is read before the tile is destroyed, and the base tile for
                        // that cell is then rebuilt.
                        int x = pTile.Location.x;
                        int y = pTile.Location.y;
                        GameLib.NetManager.gardenInfo.product_list.RemoveAll(item => item.product_seq.Equals(pTile.ProductSeq));
                        this.ResetGestureNDestoryTile(pTile);
                        this.CreateTile(x, y);
                    }
                    else
                    {
                        this.ShowErrorCode(pErrCode);
                    }
                });
            });
    }

    private void RequestHarvest(GardenTileItem pTile)
    {
        UISceneController.Instance.TCPLoader(true);
        NetManager.ReqGardenFlowerHarvest(pTile.ProductSeq, (pError, pObtains) => 
        {
            UISceneController.Instance.TCPLoader(false);
            if (pError == NetManager.ErrorCode.None)
            {
                // Obtained items open a reward popup, while an empty or null list shows a
                // harvest-fail notice. In both cases the tile is replaced by the cell's base tile.
                if (pObtains != null && pObtains.Count > 0)
                {
                    var popGetItem = SingletonWithMono<PopupManager>.Instance.OpenPopup<PopGetItem>();
                    popGetItem.SetItem(pObtains);

                    // The reward popup needs back navigation while it is open. When closed,
                    // navigation follows whether a tool is still selected.
                    UISceneController.Instance.IsAllowMoveBack = true;
                    popGetItem.SetCompleteListener(delegate {
                        UISceneController.Instance.IsAllowMoveBack = (this.toolAction == ToolAction.NONE);
                    });
                }
                else
                {
                    this.ShowAlertMsg(NetTable.GetUITxt("garden_harvest_fail"));
                }

                int x = pTile.Location.x;
                int y = pTile.Location.y;
                ResetGestureNDestoryTile(pTile);
                CreateTile(x, y);
                NetManager.gardenInfo.product_list.RemoveAll(item => item.product_seq.Equals(pTile.ProductSeq));
                CustomEventManager.DispatchEvent(CustomEvt.REFRESH_PROFILE);
            }
            else
            {
                this.ShowErrorCode(pError);
            }
        });
    }

    private void CheckPurchaseItem()
    {
        if(this.controllItem == null)
        {
            return;
        }

        this.RequestPurchaseItem(false, this.controllItem.GardenItem);
    }

    private void RequestPurchaseItem(bool pAddPeriod, GameLib.GardenItemParam pParam)
    {
        int posX;
        int posY;
        bool bAddPeriod;
        GardenTileItem addedItem = null;

        // With pAddPeriod set, the first placed tile with a positive ProductSeq and the same skill
        // becomes the target; CheckTree only asks for this after finding such a tile.
        if (pAddPeriod)
        {
            for (int i = 0; i < this.tileList.Count; ++i)
            {
                if (this.tileList[i].ProductSeq > 0 && this.tileList[i].GardenItem != null
                    && this.tileList[i].GardenItem.skill == pParam.skill)
                {
                    addedItem = this.tileList[i];
                    break;
                }
            }
        }

        // If no target is found, the purchase falls back to the held tile's cell.
        bAddPeriod = (addedItem != null) && pAddPeriod;
        posX = (!bAddPeriod) ? this.controllItem.Location.x : addedItem.Location.x;
        posY = (!bAddPeriod) ? this.controllItem.Location.y : addedItem.Location.y;

        UISceneController.Instance.TCPLoader(true);
        GameLib.UIHelper.Money requestMoney = GameLib.UIHelper.ConvertToMoney(pParam.revalue_type);
        NetManager.ReqGardenBuyAcc(
            pParam.item_id,
            (requestMoney == GameLib.UIHelper.Money.rb) ? pParam.revalue : 0,
            (requestMoney == GameLib.UIHelper.Money.dn) ? pParam.revalue : 0,
            posX, posY, pParam.sizeX, pParam.sizeY,
            (pErrCode) => 
            {
                if (pErrCode == NetManager.ErrorCode.None)
                {
                    CustomEventManager.DispatchEvent(CustomEvt.REFRESH_PROFILE);
                    // The bought product is looked up in the cached gardenInfo at the purchase
                    // cell.
                    GameLib.NetData.GardenProduct p = GameLib.NetManager.gardenInfo.GetGardenProduct(posX, posY);
                    // For a new placement, the held dummy takes the product, its footprint is
                    // occupied and the gesture ends. For an extension, any held tile is discarded
                    // and the existing tile is refreshed.
                    if (!bAddPeriod)
                    {
                        this.controllItem.UpdateProduct(p, true);
                        this.UpdateOccupiedArea(true, p); 
                        this.OnFinishGesture();
                    }
                    else
                    {
                        ResetGestureNDestoryTile(controllItem);
                        addedItem.UpdateProduct(p, true);
                    }

                    defaultinfoSubPage.Show(bMyGarden, true);
                }
                else
                {
                    this.ShowErrorCode(pErrCode);
                }
                // The loader is hidden after the result is handled, in both branches.
                UISceneController.Instance.TCPLoader(false);
            });
    }

    private void RequestPurchaseDrone(GameLib.GardenItemParam pParam)
    {
        GameLib.UIHelper.Money requestMoney = GameLib.UIHelper.ConvertToMoney(pParam.revalue_type);
        UISceneController.Instance.TCPLoader(true);
        // Drones are bought at cell (0, 0) with the item's size, and no tile is made; only the
        // drone object is shown. Any id other than GARDEN_AUTO_WATER lights the fertilizer drone.
        NetManager.ReqGardenBuyAcc(
            pParam.item_id,
            (requestMoney == GameLib.UIHelper.Money.rb) ? pParam.revalue : 0,
            (requestMoney == GameLib.UIHelper.Money.dn) ? pParam.revalue : 0,
            0, 0,
            pParam.sizeX, pParam.sizeY,
            (pErrCode) =>
            {
                if (pErrCode == NetManager.ErrorCode.None)
                {
                    CustomEventManager.DispatchEvent(CustomEvt.REFRESH_PROFILE);
                    if (pParam.item_id.Equals(GameLib.GardenHelper.GARDEN_AUTO_WATER))
                        this.objWaterDrone.SetActive(true);
                    else
                        this.objFertDrone.SetActive(true);

                    defaultinfoSubPage.Show(bMyGarden, true);
                }
                else
                {
                    this.ShowErrorCode(pErrCode);
                }
                UISceneController.Instance.TCPLoader(false);
            });
    }

    private void RequestUnlockGarden()
    {
        if (this.controllItem == null)
            return;

        UISceneController.Instance.TCPLoader(true);
        GameLib.NetManager.ReqGardenOpenArea(this.controllItem.Location.x, this.controllItem.Location.y, (pError) =>
        {
            if (pError == NetManager.ErrorCode.None)
            {
                // The held cell becomes OPEN_GARDEN in mapData, and the closed-area tile at that
                // cell switches to the open-area item. The held unlock item is then discarded.
                this.UpdateMapData(this.controllItem.Location.x, this.controllItem.Location.y, GameLib.GardenHelper.TileType.OPEN_GARDEN);

                GardenTileItem closedArea = null;
                for (int i = 0; i < this.tileList.Count; ++i)
                {
                    if (this.tileList[i].GardenItem.item_id.Equals(GameLib.GardenHelper.GARDEN_CLOSE_AREA) 
                        && this.tileList[i].Location.x == this.controllItem.Location.x 
                        && this.tileList[i].Location.y == this.controllItem.Location.y)
                    {
                        closedArea = this.tileList[i];
                        break;
                    }
                }

                if (closedArea != null)
                {
                    closedArea.UpdateTile(bMyGarden, bCoupleGarden,
                        true, GameLib.NetTable.GetGardenItemParam(GameLib.GardenHelper.GARDEN_OPEN_AREA), OnExpireTile);
                }
                this.ResetGestureNDestoryTile(this.controllItem);
                CustomEventManager.DispatchEvent(CustomEvt.REFRESH_PROFILE);
            }
            else
            {
                this.ShowErrorCode(pError);
            }

            UISceneController.Instance.TCPLoader(false);
        });
    }

    private void RequestMoveItem(int pProductSeq, string pAccID, int pX, int pY)
    {
        UISceneController.Instance.TCPLoader(true);
        NetManager.ReqGardenItemChangePosition(pProductSeq, pAccID, pX, pY, (pErrCode) =>
        {
            UISceneController.Instance.TCPLoader(false);
            if (pErrCode == NetManager.ErrorCode.None)
            {
                // Marks the held product's footprint occupied again, undoing the release in
                // OnBeginGesture, before the gesture is released.
                if (this.controllItem != null && this.controllItem.Product != null)
                    this.UpdateOccupiedArea(true, this.controllItem.Product);

                this.OnFinishGesture();
            }
            else
            {
                this.ShowErrorCode(pErrCode);
            }
        });
    }

    private void RequestStorage()
    {
        // A tile with no server product is just discarded without a request.
        if (controllItem.ProductSeq < 0)
        {
            this.ResetGestureNDestoryTile(controllItem);
            return;
        }

        UISceneController.Instance.TCPLoader(true);
        GameLib.NetManager.ReqGardenAccToBox(this.controllItem.ProductSeq, (pErrCode) =>
        {
            UISceneController.Instance.TCPLoader(false);
            if (pErrCode == NetManager.ErrorCode.None)
            {
                // After storing, the product leaves the cached list and the tile is destroyed; the
                // cell's base tile is not rebuilt here.
                GameLib.NetManager.gardenInfo.product_list.RemoveAll(item => item.product_seq.Equals(controllItem.ProductSeq));
                this.ResetGestureNDestoryTile(controllItem);
            }
            else
            {
                this.ShowErrorCode(pErrCode);
            }
        });

    }

    private void RequestInstall()
    {
        UISceneController.Instance.TCPLoader(true);
        GameLib.NetManager.ReqGardenAccToTile(this.controllItem.GardenItem.item_id,
            this.controllItem.Location.x, this.controllItem.Location.y, (pErrCode) =>
            {
                UISceneController.Instance.TCPLoader(false);
                if (pErrCode == NetManager.ErrorCode.None)
                {
                    // Products at the held cell are read from the cached gardenInfo and applied to
                    // matching tiles before the gesture ends.
                    List<GameLib.NetData.GardenProduct> pList = NetManager.gardenInfo.GetGardenProductList(this.controllItem.Location.x, this.controllItem.Location.y);
                    OnUpdateProduct(pList, false);
                    this.OnFinishGesture();
                }
                else
                {
                    this.ShowErrorCode(pErrCode);
                }
            });
    }

    private void RequestFriendList()
    {
        UISceneController.Instance.TCPLoader(true);
        GameLib.NetManager.ReqInqueryGardenFriends((pErrCode, pFams, pHelpers) =>
        {
            UISceneController.Instance.TCPLoader(false);
            if (pErrCode == NetManager.ErrorCode.None)
            {
                PopGardenFriend popFriend = SingletonWithMono<PopupManager>.Instance.OpenPopup<PopGardenFriend>();
                // The popup receives OnVisitGarden, so choosing a friend loads that garden.
                popFriend.InitFriendList(pFams, pHelpers, OnVisitGarden);
            }
            else
            {
                this.ShowErrorCode(pErrCode);
            }
        });
    }

    private void RequestHarvestFunc(GardenTileItem pTile)
    {
        if (pTile.ProductSeq < 0)
            return;

        UISceneController.Instance.TCPLoader(true);
        GameLib.NetManager.ReqGardenAccHarvest(pTile.ProductSeq, (pErrCode, pObtains) =>
        {
            UISceneController.Instance.TCPLoader(false);
            if (pErrCode == NetManager.ErrorCode.None)
            {
                var popGetItem = SingletonWithMono<PopupManager>.Instance.OpenPopup<PopGetItem>();
                popGetItem.SetItem(pObtains);
                // Every cached product is reapplied to its tile after the harvest.
                this.OnUpdateProduct(GameLib.NetManager.gardenInfo.product_list, false);
                CustomEventManager.DispatchEvent(CustomEvt.REFRESH_PROFILE);
            }
            else
            {
                this.ShowErrorCode(pErrCode);
            }
        });
    }

    private void RequestFriendHelp(GardenTileItem pTile)
    {
        UISceneController.Instance.TCPLoader(true);
        GameLib.NetManager.ReqGardenHelp(this.visitUserSeq, pTile.ProductSeq, (pErrCode, pResult) =>
        {
            UISceneController.Instance.TCPLoader(false);
            if (pErrCode == NetManager.ErrorCode.None)
            {
                // Each success spends one help, updates the tile from the first result and keeps
                // its HELP bubble; reaching zero leaves help mode.
                remainHelpCnt--;
                UpdateRemainFriendCnt(remainHelpCnt);
                pTile.UpdateProduct(pResult[0], false);
                pTile.UpdateToolAction(GardenTileItem.BubbleMode.HELP);
                if(remainHelpCnt <= 0)
                    OnCancelFriendHelp();
            }
            else
            {
                this.ShowErrorCode(pErrCode);
            }
        });
    }

    private void ShowErrorCode(GameLib.NetManager.ErrorCode pError)
    {
        UISceneController.Instance.ErrorAlertBox(pError);
    }

    private void ShowChargePopup(bool pIsRb)
    {
        // Text and store page follow the currency, ruby when pIsRb is true and den otherwise; YES
        // opens the store.
        string comment = (pIsRb) ? NetTable.GetUITxt("ruby_lack") : NetTable.GetUITxt("den_lack");
        UIStore.IAP iapType = (pIsRb) ? UIStore.IAP.RUBY : UIStore.IAP.DEN;
        UISceneController.Instance.AlertBox(
            new AlertBox.AlertParam(AlertBox.AlertType.SELECTABLE, new Vector2(700f, 400f), comment),
            (userSelect) =>
            {
                if (userSelect == AlertBox.UserSelect.YES)
                    UISceneController.Instance.SpwanStoreIAP(iapType);
            });
    }

    private void ShowCommingSoon()
    {
        this.ShowAlertMsg(NetTable.GetUITxt("common_comingsoon"));
    }

    private void ShowAlertMsg(string pMsg)
    {
        // Plain confirm box in the 700 by 400 size used for alerts across this screen.
        UISceneController.Instance.AlertBox(
            new AlertBox.AlertParam(AlertBox.AlertType.CONFIRM, new Vector2(700f, 400f), pMsg),
            null);
    }
}
