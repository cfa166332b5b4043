/*
 * Runs the decoration shop page, where the player previews and buys nick titles, single and couple
 * backgrounds and deco skins, and picks an effect or score mark to wear. OpenPage fetches the
 * product list and score-battle state, switches to this page and calls Init, which builds a sorted
 * shop list and fills each scroll view. Category toggles start UpdateTab, which calls SetTab to
 * reset coupons, selection and price before the chosen tab sets itself up. Scroll views call back
 * into the Select methods, which update selectShopPram, couponDicList and prices. A successful buy
 * stores the returned deco and calls SetTab again on the current tab.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using GameLib;
using UnityEngine;
using UnityEngine.UI;

public partial class MainUIDecoShop : UIBaseState
{
    #region Enum
    /// <summary>
    /// Awake casts each category toggle's array index to Tab, so these integer values must match
    /// the order of toggleCategory.
    /// </summary>
    enum Tab
    {
        NONE = -1,
        Nick = 0,
        SingleBG,
        CoupleBG,
        Nice,
        ScoreMark,
        DecoSkin,
    }
    #endregion

    #region Value
    /// <summary>
    /// The order of this array is the order of the deco-skin slots: itemDecoSetSlots[i] shows
    /// decoSkinParts[i], and FindIndex on this array gives the slot for a part.
    /// </summary>
    private readonly UIHelper.PartsCostume[] decoSkinParts = { UIHelper.PartsCostume.g, UIHelper.PartsCostume.h, UIHelper.PartsCostume.i,
                                                              UIHelper.PartsCostume.j, UIHelper.PartsCostume.k };
    #endregion

    #region Component
#pragma warning disable
    [SerializeField]
    private ExtendAvatarDeco avatar;

    [SerializeField]
    private GameObject objOverlap;
    [SerializeField]
    private GameObject objCouponGroup;
    [SerializeField]
    private GameObject objNotRewardCP;

    [SerializeField]
    private ToggleActiveObject[] toggleActiveObject;
    [SerializeField]
    private Toggle[] toggleCategory;

    [SerializeField]
    private Toggle[] toggleScoreMarks;
    [SerializeField]
    private Button btnBuy;
    [SerializeField]
    private Button btnChange;
    [SerializeField]
    private Button btnRefesh;
    [SerializeField]
    private Button btnHelp;
    [SerializeField]
    private Button btnPreview;
    [SerializeField]
    private Button btnDecoSkinBuy;
    [SerializeField]
    private Button btnCouponCover;
    [SerializeField]
    private Toggle toggleBody;
    [SerializeField]
    private Toggle toggleNick;
    [SerializeField]
    private Toggle toggleCouponDefault;

    [SerializeField]
    private Text[] txtMyMarks;
    [SerializeField]
    private Text textPrice;
    [SerializeField]
    private Text textNotice;
    [SerializeField]
    private Text textMarkCP;
    [SerializeField]
    private Text textDecoSkinRuby;
    [SerializeField]
    private Text textDecoSkinDen;

    [SerializeField]
    private Sprite[] sprScoreMarks;
    [SerializeField]
    private GameObject[] objGetSigns;

    [SerializeField]
    private Image[] imgMyMarks;
    [SerializeField]
    private Image imgPrcie;
    [SerializeField]
    private Image imgMyMark;
    [SerializeField]
    private Image imgCoupleMark;

    [SerializeField]
    private ExtendScrollNick scrollNick;
    [SerializeField]
    private ExtendScrollDecoBackground scrollBackground;
    [SerializeField]
    private ExtendScrollNice scrollNice;
    [SerializeField]
    private ExtendScrollDecoSkin scrollDecoSkin;


    [SerializeField]
    private ExtendScrollUseCoupon couponGrid;
    [SerializeField]
    private DropdownControllable skinTypeDropdown;
    [SerializeField]
    private ItemDecoSetSlot[] itemDecoSetSlots;
    [SerializeField]
    private ToggleGroup decoSkinSetTogGroup;
    [SerializeField]
    private ToggleGroup[] decoSkinTogGroups;
    [SerializeField]
    private AvatarBackground avatarBg;

    [SerializeField]
    private Camera camera3D;
#pragma warning restore
    #endregion

    #region Variable
    /// <summary>
    /// NONE before any tab is shown, so that the first tab selection always counts as a change in
    /// the Awake listener.
    /// </summary>
    private Tab current_tab = Tab.NONE;
    private int buyPrice;
    private int decoSkinRubyPrice;
    private int decoSkinDenPrice;

    /// <summary>
    /// The item the player last picked or reset to. Price, coupon panel and buy requests all read
    /// it.
    /// </summary>
    public DecoSkinData selectShopPram;
    private string selectNiceID;
    #endregion

    #region Move Camera
    /// <summary>
    /// The running zoom animation, or null. WaitForCamaraMove waits until this returns to null.
    /// </summary>
    private Coroutine cameraMoveCoroutine = null;
    /// <summary>
    /// True while the camera shows the full body. It makes repeated on-events of the body and nick
    /// toggles do nothing.
    /// </summary>
    private bool isBodyOn = true;
    #endregion

    #region Mark
    /// <summary>
    /// Only modes with a ranked score are added, so an index here is not the mode's integer. Each
    /// entry keeps its own mode for that reason.
    /// </summary>
    private List<ScoreMark> myScoreMarkList = new List<ScoreMark>();
    private ScoreMark coupleScoreMark;
    /// <summary>
    /// myScoreMarkMode is the mode the player wears now; selectScoreMode is the one the Change
    /// button would apply.
    /// </summary>
    private UIHelper.ScoreBattleRankMode myScoreMarkMode = UIHelper.ScoreBattleRankMode.NONE;
    private UIHelper.ScoreBattleRankMode selectScoreMode = UIHelper.ScoreBattleRankMode.NONE;
    #endregion

    #region  Deco Skin
    /// <summary>
    /// Set from the dropdown value in UpdateDropdown. It picks which skin list scrollDecoSkin
    /// shows.
    /// </summary>
    private UIHelper.DecoSkinType decoSkinType = UIHelper.DecoSkinType.JUDGE_EFFECT;
    #endregion

    #region Data
    /// <summary>
    /// Maps a deco id to the coupon_seq the player picked for it. At most one coupon per item, and
    /// the Select methods keep at most one item per part here.
    /// </summary>
    private Dictionary<string, int> couponDicList = new Dictionary<string, int>();
    /// <summary>
    /// The deco-skin set being built: one selected item per deco-skin part. CalcDecoSkinAllPrice
    /// and pressDecoSkinBuyBtn read it.
    /// </summary>
    public Dictionary<UIHelper.PartsCostume, DecoSkinData> partIdList = new Dictionary<UIHelper.PartsCostume, DecoSkinData>();
    /// <summary>
    /// The full sorted shop list from InitDecoShopItemList. Every lookup helper below searches it.
    /// </summary>
    private List<DecoShopParam> decoItemList;
    public static Dictionary<UIHelper.PartsCostume, UIHelper.DecoSkinType> PARTS_TO_DECOSKINS = new Dictionary<UIHelper.PartsCostume, UIHelper.DecoSkinType>()
    {
        {UIHelper.PartsCostume.k, UIHelper.DecoSkinType.KEYNOTE },
        {UIHelper.PartsCostume.h, UIHelper.DecoSkinType.KEYNOTE_BG },
        {UIHelper.PartsCostume.i, UIHelper.DecoSkinType.INPUT },
        {UIHelper.PartsCostume.j, UIHelper.DecoSkinType.JUDGE_BAR },
        {UIHelper.PartsCostume.g, UIHelper.DecoSkinType.JUDGE_EFFECT }
    };
    #endregion

    #region Camera
    /// <summary>
    /// Index 0 of each camera array is the full-body view and index 1 is the nick close-up.
    /// SetCameraSetting blends between them.
    /// </summary>
    private static readonly Vector3[] camera_pos = new Vector3[]
    {
        Vector3.forward * -8.43f,
        new Vector3(-1.3f, 3f, -8.43f)
    };
    /// <summary>
    /// A smaller orthographic size draws the avatar larger, so 3.3 at index 1 zooms in compared
    /// with 5 at index 0.
    /// </summary>
    private static readonly float[] camera_size = new float[] { 5f, 3.3f };
    private static readonly float[] camera_y = new float[] { 0f, 0.15f };
    private static readonly float[] camera_h = new float[] { 1f, 5f };
    #endregion
    #region Class
    public partial class DecoSkinData : DecoShopParam
    {
        /// <summary>
        /// The server product row for this item, or null when the data came from the shop table
        /// only. Its sale value feeds the price.
        /// </summary>
        private NetData.DecoItemProduct decoItemProduct;
        /// <summary>
        /// Both constructors forward to the six-argument constructor with the shop row's fields.
        /// This one passes no product, so no product sale applies.
        /// </summary>
        public DecoSkinData(DecoShopParam pDecoShopParam) : this(pDecoShopParam.parts, pDecoShopParam.deco_id, pDecoShopParam.revalue_type,
                                                                  pDecoShopParam.revalue, pDecoShopParam.view, null)
        {

        }
        public DecoSkinData(DecoShopParam pDecoShopParam, NetData.DecoItemProduct pDecoItemProduct) : this(pDecoShopParam.parts, pDecoShopParam.deco_id, pDecoShopParam.revalue_type,
                                                                                                            pDecoShopParam.revalue, pDecoShopParam.view, pDecoItemProduct)
        {

        }

        /// <summary>
        /// Asks the user data whether this part already has this deco id. GetPriceAlreadyCheck uses
        /// it to make a worn item cost nothing.
        /// </summary>
        public bool IsAlreadyDeco()
        {
            return NetManager.user.IsDecoSkinId(this.parts, this.deco_id);
        }
        /// <summary>
        /// Gets the coupon discount for this item. It looks up the coupon_seq chosen for the deco
        /// id, then finds that coupon in the inventory.
        /// </summary>
        public int GetSale(Dictionary<string, int> pCouponDicList)
        {
            bool isCouponSelect = pCouponDicList.ContainsKey(this.deco_id);
            NetData.Coupon coupon = null;
            if (isCouponSelect == true)
            {
                // Linear search by coupon_seq. The first match wins.
                for (int i = 0; i < NetManager.invenCoupon.Count; i++)
                {
                    if (NetManager.invenCoupon[i].coupon_seq.Equals(pCouponDicList[this.deco_id]))
                    {
                        coupon = NetManager.invenCoupon[i];
                        break;
                    }
                }
            }
            // No chosen coupon, or a chosen coupon that is no longer in the inventory, gives a
            // rate of 0.
            return coupon != null ? coupon.GetCouponSaleRate() : 0;
        }

        /// <summary>
        /// Price the player would pay now: 0 when this item is already worn on its part, otherwise
        /// the shop price. That price uses revalue, the product sale (0 without a product row) and
        /// the coupon rate from GetSale.
        /// </summary>
        public int GetPriceAlreadyCheck(Dictionary<string, int> pCouponDicList)
        {
            return !IsAlreadyDeco() ? ShopHelper.GetItemPrice(ShopHelper.PriceType.Normal, UIHelper.Period.none, this.parts, this.revalue,
                                                                  (this.decoItemProduct != null ? this.decoItemProduct.sale : 0), false, false, GetSale(pCouponDicList)) : 0;
        }
    }

    public partial class ScoreMark
    {
        /// <summary>
        /// rank holds the raw score that GetScoreRankType turns into a type. It is not a position
        /// in the list.
        /// </summary>
        public UIHelper.ScoreBattleRankMode mode = UIHelper.ScoreBattleRankMode.NONE;
        public UIHelper.ScoreBattleRankType type = UIHelper.ScoreBattleRankType.NONE;
        public int rank;
    }
    #endregion

    #region Virtual Function
    #region GetDecoItemList
    /// <summary>
    /// Returns, in shop-list order, all rows for one part. Init uses it for the nick, single
    /// background and couple background lists.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private List<DecoShopParam> GetDecoItemList(UIHelper.PartsCostume pParts)
    {
        List<DecoShopParam> temp = new List<DecoShopParam>();
        for (int i = 0, length = decoItemList.Count; i < length; i++)
        {
            if (decoItemList[i].parts == pParts)
                temp.Add(decoItemList[i]);
        }
        return temp;
    }
    /// <summary>
    /// Deco-skin rows are kept in decoItemList even when not buyable. This filter leaves only the
    /// buyable ones for the skin scroll view.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private List<DecoShopParam> GetDecoSkinItemList()
    {
        List<DecoShopParam> temp = new List<DecoShopParam>();
        for (int i = 0; i < decoItemList.Count; i++)
        {
            if (decoSkinParts.Exists(decoItemList[i].parts) == true && ShopHelper.IsBuyAbleItem(decoItemList[i].view))
                temp.Add(decoItemList[i]);
        }
        return temp;
    }

    /// <summary>
    /// First row whose deco_id equals the given id, or null. SetTab and the slot code rely on null
    /// to mean the worn id has no shop row.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private DecoShopParam GetDecoItem(string pDecoId)
    {
        for (int i = 0, length = decoItemList.Count; i < length; i++)
        {

            DecoShopParam shopProductInfo = decoItemList[i];
            if (shopProductInfo.deco_id.Equals(pDecoId))
                return shopProductInfo;
        }
        return null;
    }
    #endregion

    /// <summary>
    /// Wires every listener once. RemoveAllListeners and ClearAndAddListener keep handlers from
    /// stacking if Awake runs again on the same components.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    protected override void Awake()
    {
        toggleCategory.ArrayEvent((i, toggle) =>
        {
            toggle.onValueChanged.RemoveAllListeners();
            toggle.onValueChanged.AddListener(toggleActiveObject[i].ActiveObject);
            // Runs for both on and off events of this toggle. A tab change only starts on an
            // on-event for a tab other than current_tab, so setting the current tab again does
            // nothing.
            toggle.onValueChanged.AddListener((pIsOn) =>
            {
                Tab tab = (Tab)i;
                if (pIsOn && tab != current_tab)
                    StartCoroutine(UpdateTab(tab));
                // The avatar is hidden only while the DecoSkin tab's toggle is the one firing.
                // Other tabs show it.
                avatar.gameObject.SetActive(tab != Tab.DecoSkin);
                avatar.ActiveAvatarAndProfile(tab != Tab.DecoSkin);
            });
        });

        for (int i = 0; i < toggleScoreMarks.Length; i++)
        {
            // A copy of the loop index for the closure. Without it every listener would see the
            // final loop value.
            int captured = i;
            toggleScoreMarks[captured].onValueChanged.RemoveAllListeners();
            toggleScoreMarks[captured].onValueChanged.AddListener((pOn) => SelectScoreMarkItem(captured, pOn));
        }

        // The cover behind the coupon panel closes it. On DecoSkin it clears the set slot toggles.
        // Elsewhere, turning the coupon toggle off fires pressCouponBtn(false).
        btnCouponCover.ClearAndAddListener(() =>
        {
            if (current_tab == Tab.DecoSkin)
                pressCouponBtn_DecoSkin(null, false);
            else
                toggleCouponDefault.isOn = false;
        });
        btnPreview.ClearAndAddListener(() => pressPreviewBtn());
        btnDecoSkinBuy.ClearAndAddListener(pressDecoSkinBuyBtn);

        skinTypeDropdown.gameObject.SetActive(false);
        toggleBody.isOn = true;
        btnBuy.ClearAndAddListener(pressBuyBtn);
        btnChange.ClearAndAddListener(pressChangeBtn);
        btnRefesh.ClearAndAddListener(pressRefeshBtn);
        btnHelp.ClearAndAddListener(pressHelpBtn);

        // These use AddListener without clearing. Toggle events fire only when the value changes,
        // so setting toggleBody.isOn just above does not start a zoom.
        toggleBody.onValueChanged.AddListener(pressBodyToggle);
        toggleNick.onValueChanged.AddListener(pressNickToggle);
        toggleCouponDefault.onValueChanged.AddListener(pressCouponBtn);
    }

    /// <summary>
    /// Two requests run in a chain: the product list, then score-battle availability. A failed or
    /// empty availability reply is replaced with a default object, so Init always gets a value.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static void OpenPage(MainUIDefault pDefaultPage)
    {
        NetManager.ReqDecoProductList(pDefaultPage, (deco_list, nice_list, pScoreMarkRank) =>
        {
            NetManager.ReqInqueryScoreBattleAble((pError, pScoreMarkAble) =>
            {
                UISceneController.Instance.TCPLoader(false);
                if (pError != NetManager.ErrorCode.SUCCESS || pScoreMarkAble == null)
                    pScoreMarkAble = new NetData.ScoreBattleAble();

                // After the page change, current may not be this shop. In that case the default
                // page's IsChanging flag is cleared and Init is skipped.
                UISceneController.Instance.ChangePage(UISceneController.Page.MAIN_PAGE_DECORATION, false, true, false);
                UIBaseState pageState = UISceneController.Instance.current;
                if (!(pageState is MainUIDecoShop))
                {
                    pDefaultPage.IsChanging = false;
                    return;
                }

                MainUIDecoShop pageComponent = pageState as MainUIDecoShop;
                pageComponent.Init(deco_list, nice_list, pScoreMarkRank, pScoreMarkAble);

                FirebaseLogEvnet.Instance.FirebaseLogEvent("DECO_SHOP_BUTTON_TOUCH");
            });
        });
    }

    /// <summary>
    /// Turning toggle 0 off and setting current_tab to NONE means Init's later isOn = true is a
    /// real change. That change fires the listener and opens the Nick tab.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public override void OnEnter()
    {
        base.gameObject.SetActive(true);
        objOverlap.SetActive(true);
        toggleCategory[0].isOn = false;
        current_tab = Tab.NONE;
        // Coupon choices from a previous visit are dropped.
        couponDicList.Clear();
    }
    /// <summary>
    /// WaitForCamaraMove is started by name in SetTab, so it can only be stopped by name here.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public override void OnLeave()
    {
        StopCoroutine("WaitForCamaraMove");
        toggleCategory[0].isOn = true;
        avatar.OnLeave();
        // With the default per of 1 this snaps the camera to the full-body values at index 0.
        SetCameraSetting(false);
        if (cameraMoveCoroutine != null)
            StopCoroutine(cameraMoveCoroutine);
        objOverlap.SetActive(false);
        base.gameObject.SetActive(false);
    }
    #endregion

    #region Init & Load
    /// <summary>
    /// Order matters: decoItemList must be built before the GetDecoItemList calls, and the scroll
    /// views get their rows from it.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private void Init(List<NetData.DecoItemProduct> pDeco_list, List<string> pNice_list,
                      NetData.DecoScoreMarkRank pScoreMarkRank, NetData.ScoreBattleAble pScoreMarkAble)
    {

        InitDecoShopItemList(pDeco_list, out decoItemList);

        UIHelper.PartsCostume title = UIHelper.PartsCostume.n;
        UIHelper.PartsCostume back = UIHelper.PartsCostume.r;
        UIHelper.PartsCostume coupleback = UIHelper.PartsCostume.p;

        scrollNick.Initialized(pDeco_list, GetDecoItemList(title), this);
        scrollBackground.Initialized(pDeco_list, GetDecoItemList(back), GetDecoItemList(coupleback), this);
        scrollNice.Initialized(pNice_list, this);
        scrollDecoSkin.Initialized(pDeco_list, GetDecoSkinItemList(), this, decoSkinTogGroups);

        avatar.Init(true);
        bool isScoreExist;
        InitScoreMarks(pScoreMarkRank, pScoreMarkAble, out isScoreExist);

        // Sets the first tab, the body toggle and isBodyOn together. This opens the Nick tab
        // through the Awake listener and keeps the camera flag in step with the toggle.
        toggleCategory[0].isOn = toggleBody.isOn = isBodyOn = true;

        // Index 3 is Tab.Nice and index 4 is Tab.ScoreMark. Those tabs are hidden when they have
        // nothing to show.
        toggleCategory[3].gameObject.SetActive(scrollNice.gridMaxAmount > 0);
        toggleCategory[4].gameObject.SetActive(isScoreExist);
    }

    /// <summary>
    /// Builds the display order: rows with a new badge, then rows with a hot badge, each in table
    /// order, then all other rows sorted. Rows with no server product count as plain rows.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private void InitDecoShopItemList(List<NetData.DecoItemProduct> pDecoList, out List<DecoShopParam> tempList)
    {
        tempList = new List<DecoShopParam>();
        List<DecoShopParam> listNew = new List<DecoShopParam>();
        List<DecoShopParam> listHot = new List<DecoShopParam>();
        for (int i = 0, length = NetTable.decoShopList.Count; i < length; i++)
        {//완성되지않은 데코는 출력하지 않음

            // A row is skipped only when it is not buyable and is not a deco-skin part. Unbuyable
            // deco-skin rows stay so that worn or default skins can still be found by GetDecoItem.
            if (ShopHelper.IsBuyAbleItem(NetTable.decoShopList[i].view) == false &&
                decoSkinParts.Exists(NetTable.decoShopList[i].parts) == false)
                continue;
            NetData.DecoItemProduct productData = null;
            for (int j = 0, length2 = pDecoList.Count; j < length2; j++)
            {
                if (pDecoList[j].deco_id.Equals(NetTable.decoShopList[i].deco_id) == true)
                {
                    productData = pDecoList[j];
                    break;
                }
            }
            if (productData != null)
            {
                if (productData.IsNewBadge)
                    listNew.Add(NetTable.decoShopList[i]);
                else if (productData.IsHotBadge)
                {
                    listHot.Add(NetTable.decoShopList[i]);
                }
                else
                {
                    tempList.Add(NetTable.decoShopList[i]);
                }
            }
            else
            {
                tempList.Add(NetTable.decoShopList[i]);
            }
        }
        // Only the plain rows are sorted. Inserting hot and then new at index 0 gives the order
        // new, hot, rest.
        Sort(tempList);
        tempList.InsertRange(0, listHot);
        tempList.InsertRange(0, listNew);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void Sort(List<DecoShopParam> pTargetLsit)
    {
        pTargetLsit.Sort((x, y) =>
        {
            // Groups rows by part first. Within a part the deco ids are compared in reverse, so
            // the larger id comes first.
            int compareResult = x.parts.CompareTo(y.parts);
            if (compareResult == 0)
                return y.deco_id.CompareTo(x.deco_id);//최신순 정렬
            else
                return compareResult;
        });
    }

    /// <summary>
    /// Builds the player's marks from three scores read in the order h, n, e. Score i becomes mode
    /// (ScoreBattleRankMode)i. A missing rank object gives three zero scores.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private void InitScoreMarks(NetData.DecoScoreMarkRank pScoreMark, NetData.ScoreBattleAble pScoreMarkAble, out bool pIsScoreExist)
    {
        int[] scores = pScoreMark == null ? new int[3] : new int[]
        {
            pScoreMark.h,
            pScoreMark.n,
            pScoreMark.e
        };

        myScoreMarkList.Clear();

        for (int i = 0; i < scores.Length; i++)
        {
            UIHelper.ScoreBattleRankType type = UIHelper.GetScoreRankType(scores[i]);
            // Scores with no rank type add no entry, so the list can hold zero to three marks.
            if (type == UIHelper.ScoreBattleRankType.NONE)
                continue;
            myScoreMarkList.Add(new ScoreMark((UIHelper.ScoreBattleRankMode)i, type, scores[i]));
        }
        // The score tab is shown only when at least one mark exists and the server flag equals 1.
        pIsScoreExist = myScoreMarkList.Count > 0 && pScoreMarkAble.flag == 1;

        if (!pIsScoreExist)
            return;


        // Slot i of the UI shows myScoreMarkList[i]. Slots past the list end are hidden and cannot
        // be clicked, so toggleScoreMarks and the list indices stay aligned.
        int markIdx = 0;
        for (int i = 0; i < imgMyMarks.Length; i++)
        {
            bool isExistMark;
            if (myScoreMarkList.Count > i)
            {
                markIdx = GetMarkIdx(myScoreMarkList[i].mode, myScoreMarkList[i].type, out isExistMark);
            }
            else
            {
                isExistMark = false;
            }
            toggleScoreMarks[i].interactable = isExistMark;
            imgMyMarks[i].gameObject.SetActive(isExistMark);
            if (isExistMark)
                imgMyMarks[i].sprite = sprScoreMarks[markIdx];
            txtMyMarks[i].text = !isExistMark ? string.Empty : UIHelper.GetScoreMarkRewardToString(myScoreMarkList[i].mode, myScoreMarkList[i].type);
        }

        // The couple mark is built from the couple mode string and couple score. Its image shows
        // only when both mode and type resolve to a value.
        coupleScoreMark = new ScoreMark(UIHelper.GetScoreRankMode(pScoreMark.couple_m),
                                        UIHelper.GetScoreRankType(pScoreMark.couple_r),
                                        pScoreMark.couple_r);
        bool isCoupleMark;
        markIdx = GetMarkIdx(coupleScoreMark.mode, coupleScoreMark.type, out isCoupleMark);
        imgCoupleMark.gameObject.SetActive(isCoupleMark);
        if (isCoupleMark)
            imgCoupleMark.sprite = sprScoreMarks[markIdx];
    }
    #endregion

    #region Change Tab
    /// <summary>
    /// The couple background tab first asks the server to enter couple state. The coroutine polls
    /// once per frame until the callback sets isComplete.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    IEnumerator UpdateTab(Tab pTab)
    {
        if (pTab == Tab.CoupleBG)
        {
            bool isComplete = false;
            bool isSuccess = false;
            UISceneController.Instance.TCPLoader(true);
            NetManager.CoupleOnEnterRequest(NetManager.user.user_seq, false, (error, result) =>
            {
                isComplete = true;
                if (error == NetManager.ErrorCode.SUCCESS)
                {
                    ChatUINetController.bWeddingOrCouple = false;
                    MainUIDefault.IsRefreshAvatar = true;
                    UISceneController.Instance.TCPLoader(false);
                    isSuccess = true;
                }
                else
                {
                    UISceneController.Instance.ErrorAlertBox(error);
                }
            });
            while (isComplete == false)
                yield return WaitSecond.EndOfFrame;
            // On failure the error box was already shown. Switching back to the first tab ends
            // here without calling SetTab.
            if (isSuccess == false)
            {
                toggleCategory[0].isOn = true;
                yield break;
            }
        }

        SetTab(pTab);
    }
    /// <summary>
    /// Shared setup for every tab, also used by the refresh after a buy. It closes coupon UI,
    /// clears coupon choices and selection, shows the worn background, then runs the tab's own
    /// setup.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private void SetTab(Tab pTab)
    {
        current_tab = pTab;
        // Turning the coupon toggle off fires pressCouponBtn(false). Otherwise an open group or a
        // lit set slot is closed through the deco-skin path, which also turns the slot toggles
        // off.
        if (toggleCouponDefault.isOn)
            toggleCouponDefault.isOn = false;
        else if (objCouponGroup.activeSelf || decoSkinSetTogGroup.AnyTogglesOn())
            pressCouponBtn_DecoSkin(null, false);

        // The coupon toggle only exists for the nick and background tabs. Deco skins use per-slot
        // coupon buttons.
        toggleCouponDefault.gameObject.SetActive(current_tab == Tab.Nick || current_tab == Tab.CoupleBG || current_tab == Tab.SingleBG);
        couponDicList.Clear();
        selectShopPram = null;
        // Every tab except CoupleBG counts as single mode. This picks the background (deco r or p)
        // and the camera step after the wait.
        bool isSingleMode = current_tab != Tab.CoupleBG;
        avatarBg.SetData(isSingleMode ? NetManager.user.deco.r : NetManager.user.deco.p, isSingleMode, true);
        avatar.gameObject.SetActive(pTab != Tab.DecoSkin);

        DecoShopParam decoShopParam = null;
        switch (current_tab)
        {
            case Tab.Nick:
                // Preselects the worn nick so the coupon panel has an item. Price stays 0 and
                // buying stays off until the player picks an item.
                decoShopParam = GetDecoItem(NetManager.user.GetDecoSkinId(UIHelper.PartsCostume.n));
                if (decoShopParam != null)
                    selectShopPram = new DecoSkinData(decoShopParam);
                scrollNick.Active();
                imgPrcie.sprite = SprRefer.Instance.GetMoneySprite(UIHelper.Money.rb.ToString());
                buyPrice = 0;
                textPrice.text = "0";
                btnBuy.interactable = false;
                toggleCouponDefault.interactable = false;
                textNotice.text = NetTable.GetUITxt("decoration_shop_notice");
                break;

            case Tab.SingleBG:
            case Tab.CoupleBG:
                decoShopParam = GetDecoItem(NetManager.user.GetDecoSkinId(isSingleMode ? UIHelper.PartsCostume.r : UIHelper.PartsCostume.p));
                if (decoShopParam != null)
                    selectShopPram = new DecoSkinData(decoShopParam);
                scrollBackground.Active(isSingleMode);
                imgPrcie.sprite = SprRefer.Instance.GetMoneySprite(UIHelper.Money.rb.ToString());
                buyPrice = 0;
                textPrice.text = "0";
                btnBuy.interactable = false;
                toggleCouponDefault.interactable = false;
                textNotice.text = isSingleMode ? NetTable.GetUITxt("decoration_s_background_notice") : NetTable.GetUITxt("decoration_c_background_notice");
                break;

            case Tab.Nice:
                scrollNice.Active();
                textNotice.text = NetTable.GetUITxt("decoration_shop_notice_01");
                // The Change button is always enabled here. pressChangeBtn sends "off" when
                // nothing is selected.
                btnChange.interactable = true;
                break;

            case Tab.ScoreMark:
                // The worn mode string becomes myScoreMarkMode. Turning on its toggle fires
                // SelectScoreMarkItem, and the call below then shows the worn mark's details.
                string mode = NetManager.user.deco.score_m;
                myScoreMarkMode = UIHelper.GetScoreRankMode(mode);
                textNotice.text = NetTable.GetUITxt("score_benefit_marknotice");
                int idx = -1;
                for (int i = 0; i < myScoreMarkList.Count; i++)
                {
                    if (myScoreMarkList[i].mode == myScoreMarkMode)
                    {
                        idx = i;
                        break;
                    }
                }
                if (idx >= 0)
                    toggleScoreMarks[idx].isOn = true;
                // The "owned" sign shows only on the slot of the worn mode. When idx is -1 no sign
                // is shown.
                for (int i = 0; i < objGetSigns.Length; i++)
                {
                    objGetSigns[i].SetActive(i == idx);
                }
                UpdateMarkInfos(myScoreMarkMode, NetManager.user.deco.score_r);
                break;

            case Tab.DecoSkin:
                SetTabDecoSkin();
                break;
        }

        toggleBody.isOn = true;
        toggleNick.isOn = false;
        // Started by name so that OnLeave can stop it with the same string.
        StartCoroutine("WaitForCamaraMove", isSingleMode);
    }

    /// <summary>
    /// Clears both totals, then resets each of the five deco-skin slots to the worn skin. A slot
    /// stays hidden when the part's default deco id has no shop row.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private void SetTabDecoSkin()
    {
        decoSkinDenPrice = decoSkinRubyPrice = 0;
        UpdateDecoSetPrice();
        btnDecoSkinBuy.interactable = false;
        textNotice.text = NetTable.GetUITxt("decoration_shop_notice_02");
        for (int i = 0; i < decoSkinParts.Length; i++)
        {
            DecoShopParam shopItem = GetDecoItem(UIHelper.DEFAULT_DECO_IDS[decoSkinParts[i]]);
            bool isActivateSlot = shopItem != null;
            itemDecoSetSlots[i].gameObject.SetActive(isActivateSlot);
            if (isActivateSlot == false)
                continue;
            // The slot callback fires when a part is reset. It restores the worn skin, refreshes
            // the skin list, recomputes totals and closes any coupon panel.
            itemDecoSetSlots[i].SetSkinType(decoSkinSetTogGroup, pressCouponBtn_DecoSkin, pPart =>
            {
                UpdateDecoSetSlot(pPart);
                scrollDecoSkin.Active(decoSkinType);
                CalcDecoSkinAllPrice();
                pressCouponBtn_DecoSkin(null, false);
            });
            UpdateDecoSetSlot(decoSkinParts[i]);
        }
        // Dropdown value 0 is cast to DecoSkinType, so the list starts on the enum's first type.
        UpdateDropdown(0);
    }

    /// <summary>
    /// Waits for any zoom to finish before changing couple avatars. current_tab is read after the
    /// wait, not when the coroutine was started.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    IEnumerator WaitForCamaraMove(bool pIsSingleMode)
    {
        while (cameraMoveCoroutine != null)
            yield return WaitSecond.EndOfFrame;

        // In single mode the couple avatar is removed. In couple mode it is added, except on
        // DecoSkin.
        if (pIsSingleMode)
            avatar.RemoveCoupleAvatar(current_tab == Tab.DecoSkin);
        else if (current_tab != Tab.DecoSkin)
            avatar.SetCoupleAvatar();
        avatar.ResetDeco();
    }
    #endregion

    #region Action Function
    /// <summary>
    /// pValue is cast straight to DecoSkinType, so dropdown option order must match the enum.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private void UpdateDropdown(int pValue)
    {
        decoSkinType = (UIHelper.DecoSkinType)pValue;
        scrollDecoSkin.Active(decoSkinType);
    }

    /// <summary>
    /// Buys selectShopPram for the nick or background tabs. The confirm text key and the currently
    /// worn id depend on the tab. Nick sends an empty worn id.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private void pressBuyBtn()
    {
        string ownDecoId = string.Empty;
        string msg = string.Empty;
        switch (current_tab)
        {
            case Tab.CoupleBG:
                // A couple background needs a couple. Without one a notice is shown and no request
                // is made.
                if (NetManager.user.couple_seq <= 0)
                {
                    UISceneController.Instance.AlertBox(AlertBox.AlertParam.alertParam_confirm_700_400.SetContents(NetTable.GetUITxt("decoration_c_background_buy_lack")), null);
                    return;
                }
                msg = "decoration_c_background_buy";
                ownDecoId = NetManager.user.deco.p;
                break;
            case Tab.SingleBG:
                msg = "decoration_s_background_buy";
                ownDecoId = NetManager.user.deco.r;
                break;
            case Tab.Nick:
                msg = "decoration_shop_buy";
                break;
            default:
                break;
        }

        // At VVIP level or above, the tab text is wrapped in a VVIP message with the level name
        // and deco discount.
        string content = NetManager.vipStatus.vip >= VipHelper.VVIP_OPEN_LVL ? string.Format(NetTable.GetUITxt("vvip_decoration"), VipHelper.GetVipNameIdx(NetManager.vipStatus.vip), NetManager.vipStatus.discount_deco, NetTable.GetUITxt(msg)) : NetTable.GetUITxt(msg);
        UISceneController.Instance.AlertBox(AlertBox.AlertParam.alertParam_selectable_700_400.SetContents(content), (pSelect) =>
        {
            if (pSelect == AlertBox.UserSelect.CANCLE)
                return;
            // buyPrice goes into the ruby or den argument according to the item's currency. The
            // other argument is 0.
            int rubyPrice = selectShopPram.GetMoney == UIHelper.Money.rb ? buyPrice : 0;
            int denPrice = selectShopPram.GetMoney == UIHelper.Money.dn ? buyPrice : 0;
            int couponSeq = 0;
            // The coupon_seq chosen for this item, or 0 when none.
            if (couponDicList.ContainsKey(selectShopPram.deco_id))
                couponSeq = couponDicList[selectShopPram.deco_id];
            NetManager.ReqSetDecoBuy(rubyPrice, denPrice, selectShopPram, ownDecoId, couponSeq, (pErrCode, deco) =>
            {
                // This error clears the local couple state and couple background, then refreshes
                // the tab.
                if (pErrCode == NetManager.ErrorCode.ERROR_ITEM_COUPLEBACKGROUND_00)
                {
                    UISceneController.Instance.ErrorAlertBox(pErrCode);
                    NetManager.CoupleBreak();
                    NetManager.user.deco.p = string.Empty;
                    pressRefeshBtn();
                }
                else if (pErrCode == NetManager.ErrorCode.ERROR_ITEM_COUPLEBACKGROUND_01 || pErrCode == NetManager.ErrorCode.ERROR_ITEM_ALREADY_WEAR)
                {
                    // For these errors the player's own deco is fetched again through the friends
                    // query with the player's own user_seq, stored, and the tab refreshed.
                    UISceneController.Instance.ErrorAlertBox(pErrCode);
                    UISceneController.Instance.TCPLoader(true);
                    List<long> user_Seqs = new List<long>();
                    user_Seqs.Add(NetManager.user.user_seq);
                    NetManager.FriendsInqueryInformation(user_Seqs, (pError, pData) =>
                    {
                        UISceneController.Instance.TCPLoader(false);
                        if (pData.Count > 0 && pData[0] != null && pData[0].deco != null)
                        {
                            NetManager.SetUpdateDeco(pData[0].deco);
                            pressRefeshBtn();
                        }
                    });
                }

                else if (pErrCode == NetManager.ErrorCode.SUCCESS)
                {
                    // On success the profile refresh event is sent and the returned deco stored.
                    // Refreshing the tab resets selection, coupons and prices.
                    UISceneController.Instance.TCPLoader(false);
                    CustomEventManager.DispatchEvent(CustomEvt.REFRESH_PROFILE);
                    NetManager.SetUpdateDeco(deco);
                    pressRefeshBtn();
                }
                else
                {
                    UISceneController.Instance.ErrorAlertBox(pErrCode, PreventLoader.Type.TCP);
                }
            });
        });

    }
    /// <summary>
    /// Buys every deco-skin part in partIdList that has an id and is not already worn, as one pack.
    /// The ruby and den totals come from CalcDecoSkinAllPrice.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private void pressDecoSkinBuyBtn()
    {
        string msg = current_tab == Tab.DecoSkin ? "decoration_keynote_buy" : string.Empty;
        string content = NetManager.vipStatus.vip >= VipHelper.VVIP_OPEN_LVL ? string.Format(NetTable.GetUITxt("vvip_decoration"), VipHelper.GetVipNameIdx(NetManager.vipStatus.vip), NetManager.vipStatus.discount_deco, NetTable.GetUITxt(msg)) : NetTable.GetUITxt(msg);
        UISceneController.Instance.AlertBox(AlertBox.AlertParam.alertParam_selectable_700_400.SetContents(content), pSelect =>
        {
            if (pSelect == AlertBox.UserSelect.CANCLE)
                return;
            List<UIHelper.PartsCostume> partList = new List<UIHelper.PartsCostume>();
            List<string> idList = new List<string>();
            List<int> couponSeqList = new List<int>();
            // Fills three parallel lists. Index k of partList, idList and couponSeqList describe
            // the same part, with coupon 0 when none was chosen.
            foreach (var part in partIdList.Keys)
            {
                if (Extension.Exists(decoSkinParts, part) == false || partIdList[part] == null)
                    continue;
                if (string.IsNullOrEmpty(partIdList[part].deco_id) || partIdList[part].IsAlreadyDeco())
                    continue;
                if (couponDicList.ContainsKey(partIdList[part].deco_id) == true)
                    couponSeqList.Add(couponDicList[partIdList[part].deco_id]);
                else
                    couponSeqList.Add(0);
                partList.Add(part);
                idList.Add(partIdList[part].deco_id);
            }
            NetManager.ReqSetDecoPackBuy(decoSkinRubyPrice, decoSkinDenPrice, partList, idList, couponSeqList, (pErrCode, deco) =>
            {
                if (pErrCode == NetManager.ErrorCode.SUCCESS)
                {
                    UISceneController.Instance.TCPLoader(false);
                    CustomEventManager.DispatchEvent(CustomEvt.REFRESH_PROFILE);
                    NetManager.SetUpdateDeco(deco);
                    pressRefeshBtn();
                }
                else
                    UISceneController.Instance.ErrorAlertBox(PreventLoader.Type.TCP, pErrCode, pSelectState =>
                    {
                        // After the error box, only ERROR_ITEM_ALREADY_WEAR fetches the player's
                        // deco again and refreshes. Other errors just close.
                        if (pErrCode != NetManager.ErrorCode.ERROR_ITEM_ALREADY_WEAR)
                            return;
                        UISceneController.Instance.TCPLoader(true);
                        List<long> user_Seqs = new List<long>();
                        user_Seqs.Add(NetManager.user.user_seq);
                        NetManager.FriendsInqueryInformation(user_Seqs, (pError, pData) =>
                        {
                            UISceneController.Instance.TCPLoader(false);
                            if (pData.Count > 0 && pData[0] != null && pData[0].deco != null)
                            {
                                NetManager.SetUpdateDeco(pData[0].deco);
                                pressRefeshBtn();
                            }
                        });
                    });
            });

        });


    }

    /// <summary>
    /// Applies the selection on the Nice or score-mark tab. Those are the only tabs whose setup
    /// enables btnChange.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private void pressChangeBtn()
    {
        if (current_tab == Tab.Nice)
        {
            // With no selection the string "off" is sent.
            NetManager.ReqSetDecoSpecial(!string.IsNullOrEmpty(selectNiceID) ? selectNiceID : "off", (pDeco) =>
            {
                UISceneController.Instance.TCPLoader(false);
                pressRefeshBtn();
            });
        }
        else
        {
            UISceneController.Instance.TCPLoader(true);
            // Sends the selected mode as its string form.
            NetManager.ReqSetDecoScoreMark(UIHelper.GetScoreRankModeToString(selectScoreMode), (pError, pDeco) =>
            {
                UISceneController.Instance.TCPLoader(false);
                if (pError == NetManager.ErrorCode.SUCCESS)
                {
                    pressRefeshBtn();
                }
                else
                {
                    // This error returns to the main page, and the alert is still shown.
                    if (pError == NetManager.ErrorCode.ERROR_SCORE_BATTLE_00)
                        UISceneController.Instance.BackToMain();
                    UISceneController.Instance.AlertBox(new AlertBox.AlertParam(AlertBox.AlertType.CONFIRM, new Vector2(700f, 400f),
                                                                                FontManager.Instance.GetText(FontManager.TableType.SYSTEM, pError.ToString()),
                                                                                32, "message_btn_confirm", "message_btn_cancel", string.Empty, string.Empty), null);
                }
            });
        }
    }

    /// <summary>
    /// Refreshing is re-running SetTab on the current tab.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private void pressRefeshBtn()
    {
        SetTab(current_tab);
    }

    /// <summary>
    /// Opening the panel fills the coupon grid for selectShopPram with the current choices. Closing
    /// keeps chosen coupons, except when the selected item is already worn; then its entry is
    /// removed.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private void pressCouponBtn(bool pActive)
    {
        objCouponGroup.SetActive(pActive);
        if (pActive)
        {
            couponGrid.SetCondition(selectShopPram, couponDicList, OnSelectCoupon);
            return;
        }
        if (selectShopPram == null || selectShopPram.IsAlreadyDeco() == false || couponDicList.ContainsKey(selectShopPram.deco_id) == false)
            return;
        couponDicList.Remove(selectShopPram.deco_id);
    }

    /// <summary>
    /// A null item with false means close everything and turn all set slot toggles off. Otherwise
    /// the given item becomes the selection before the panel opens or closes.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private void pressCouponBtn_DecoSkin(DecoSkinData pDecoParam, bool pActive)
    {
        if (pDecoParam == null && pActive == false)
        {
            decoSkinSetTogGroup.SetAllTogglesOff();
        }
        else
        {
            selectShopPram = pDecoParam;
        }
        pressCouponBtn(pActive);
    }

    /// <summary>
    /// A coupon change does nothing without a selection. Turning a coupon on records its seq under
    /// the item's deco id; turning it off removes the entry.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private void OnSelectCoupon(NetData.Coupon pCouponData, bool pToggleActive)
    {
        if ((selectShopPram == null))
            return;
        if (pToggleActive == true)
            couponDicList.AddCheck(selectShopPram.deco_id, pCouponData.coupon_seq);
        else
            couponDicList.Remove(selectShopPram.deco_id);
        if (current_tab == Tab.DecoSkin)
        {
            UIHelper.PartsCostume pPart = selectShopPram.parts;
            // On DecoSkin the slot index comes from decoSkinParts, and that slot and the set
            // totals are refreshed. On other tabs the single price is recomputed.
            int idx = decoSkinParts.FindIndex(pPart);
            itemDecoSetSlots[idx].OnUpdateItem(partIdList[pPart], couponDicList);
            CalcDecoSkinAllPrice();
        }
        else
            UpdateDefaultPrice();
    }

    /// <summary>
    /// Opens the guide popup on the deco guide.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private void pressHelpBtn()
    {
        PopMainGuide popMainGuide = SingletonWithMono<PopupManager>.Instance.OpenPopup<PopMainGuide>();
        popMainGuide.ChangeGuideType(TheGuide.GUIDETYPE.DECO);
    }

    /// <summary> 미리보기 버튼 </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void pressPreviewBtn(DecoShopParam pShopParam = null)
    {
        // This local shadows the field. With an item, it builds a preview set with that item on
        // its part and the worn skins on the other parts. Without one, it shows the set being
        // built.
        Dictionary<UIHelper.PartsCostume, DecoSkinData> partIdList;
        if (pShopParam != null)
        {
            partIdList = new Dictionary<UIHelper.PartsCostume, DecoSkinData>();
            for (int i = 0; i < decoSkinParts.Length; i++)
            {
                if (decoSkinParts[i] == pShopParam.parts)
                    partIdList.Add(decoSkinParts[i], new DecoSkinData(pShopParam));
                else
                {
                    // Parts whose worn skin has no shop row are left out of the preview.
                    DecoShopParam hadeValueProduct = GetDecoItem(NetManager.user.GetDecoSkinId(decoSkinParts[i]));
                    if (hadeValueProduct == null)
                        continue;
                    partIdList.Add(decoSkinParts[i], new DecoSkinData(hadeValueProduct));
                }
            }
        }
        else
        {
            partIdList = this.partIdList;
        }
        PopDecoSkinPreview popDecoSkinPreview = SingletonWithMono<PopupManager>.Instance.OpenPopup<PopDecoSkinPreview>();
        popDecoSkinPreview.Init(partIdList);
    }


    /// <summary>
    /// Only an on-event while in nick view changes anything. It stops any running zoom and starts
    /// the zoom back to full body.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private void pressBodyToggle(bool pIsOn)
    {
        if (!pIsOn || isBodyOn==true)
            return;
        isBodyOn = true;
        if (cameraMoveCoroutine != null)
            StopCoroutine(cameraMoveCoroutine);
        cameraMoveCoroutine = StartCoroutine(CharacterViewChange(false));
    }

    /// <summary>
    /// The mirror of pressBodyToggle: only an on-event while in body view zooms in to the nick.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private void pressNickToggle(bool pIsOn)
    {
        if (pIsOn == false || isBodyOn == false)
            return;
        isBodyOn = false;
        if (cameraMoveCoroutine != null)
            StopCoroutine(cameraMoveCoroutine);
        cameraMoveCoroutine = StartCoroutine(CharacterViewChange(true));
    }
    #endregion

    #region Camera
    /// <summary>
    /// Blends the camera over LIMIT = 0.1 seconds. per is elapsed time divided by 0.1. With 0.03 s
    /// frames per goes 0.3, 0.6, 0.9, 1.2 and the loop then ends.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    IEnumerator CharacterViewChange(bool pIsZoom)
    {
        const float LIMIT = 0.1f;
        float nowValue = 0, per;
        // The last pass can give per above 1. Lerp clamps t, so the camera lands on the end values
        // and SetCameraSetting sees per >= 1.
        while (nowValue <= LIMIT)
        {
            nowValue += Time.deltaTime;
            per = nowValue / LIMIT;

            SetCameraSetting(pIsZoom, per);

            yield return null;
        }
        // Clearing the field lets WaitForCamaraMove continue.
        cameraMoveCoroutine = null;
    }

    /// <summary>
    /// Zoom in blends from index 0 to 1, zoom out from 1 to 0. Example at per = 1 zoomed in:
    /// position (-1.3, 3, -8.43), size 3.3, viewport y 0.15, height 5.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private void SetCameraSetting(bool pIsZoom, float per = 1f)
    {
        camera3D.transform.position = Vector3.Lerp(camera_pos[pIsZoom ? 0 : 1], camera_pos[!pIsZoom ? 0 : 1], per);
        camera3D.orthographicSize = Mathf.Lerp(camera_size[pIsZoom ? 0 : 1], camera_size[!pIsZoom ? 0 : 1], per);
        Rect rect = camera3D.rect;
        rect.y = Mathf.Lerp(camera_y[pIsZoom ? 0 : 1], camera_y[!pIsZoom ? 0 : 1], per);
        rect.height = Mathf.Lerp(camera_h[pIsZoom ? 0 : 1], camera_h[!pIsZoom ? 0 : 1], per);
        camera3D.rect = rect;

        // Only the final step switches the avatar: shown in body view and hidden in nick view. The
        // DecoSkin tab is left alone.
        if (per >= 1 && current_tab != Tab.DecoSkin)
            avatar.ActiveAvatar(!pIsZoom);
    }
    #endregion

    #region  Select
    /// <summary>
    /// Called from the nick and background lists. It wraps the picked row with its product, then
    /// drops coupon choices held by other items of the same part.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void SelectDecoItem(NetData.DecoItemProduct pItemParam, DecoShopParam pShopParam)
    {
        selectShopPram = new DecoSkinData(pShopParam, pItemParam);
        // Example: a coupon was chosen for nick A, then nick B is picked. A's entry is removed, so
        // a coupon is never left on an item that is not being bought.
        for (int i = 0, length = decoItemList.Count; i < length; i++)
        {
            DecoShopParam shopData = decoItemList[i];
            if (shopData.parts == selectShopPram.parts && shopData.deco_id.Equals(selectShopPram.deco_id) == false && couponDicList.ContainsKey(shopData.deco_id))
                couponDicList.Remove(shopData.deco_id);
        }
        UpdateDefaultPrice();
    }

    /// <summary>
    /// Previews the pick on the avatar or background, then sets price, currency icon and buttons.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private void UpdateDefaultPrice()
    {
        switch (current_tab)
        {
            case Tab.Nick:
                avatar.Change(selectShopPram.parts, selectShopPram.deco_id);
                break;
            case Tab.SingleBG:
                avatarBg.SetData(selectShopPram.deco_id, true, true);
                break;
            case Tab.CoupleBG:
                avatarBg.SetData(selectShopPram.deco_id, false, true);
                break;
        }
        buyPrice = selectShopPram.GetPriceAlreadyCheck(couponDicList);
        // A price of 0 shows the ruby icon. Otherwise the item's own revalue_type picks the icon.
        imgPrcie.sprite = SprRefer.Instance.GetMoneySprite(buyPrice <= 0 ? UIHelper.Money.rb.ToString() : selectShopPram.revalue_type);
        textPrice.text = string.Format(NetTable.GetUITxt("common_number3"), buyPrice);
        // Buying and the coupon toggle are enabled only when something is left to pay.
        toggleCouponDefault.interactable = btnBuy.interactable = buyPrice > 0;
    }

    /// <summary>
    /// The deco-skin version of SelectDecoItem. After the same coupon pruning it stores the pick in
    /// its slot and recomputes the set totals.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void SelectDecoItemList(NetData.DecoItemProduct pItemParam, DecoShopParam pShopParam)
    {
        selectShopPram = new DecoSkinData(pShopParam, pItemParam);
        for (int i = 0, length = decoItemList.Count; i < length; i++)
        {
            DecoShopParam shopData = decoItemList[i];
            if (shopData.parts != selectShopPram.parts)
                continue;
            if (shopData.deco_id.Equals(selectShopPram.deco_id))
                continue;
            if (couponDicList.ContainsKey(shopData.deco_id))
                couponDicList.Remove(shopData.deco_id);
        }
        UIHelper.PartsCostume part = selectShopPram.parts;
        int idx = decoSkinParts.FindIndex(part);
        UpdateDecoSetSlot(idx, pItemParam);
        CalcDecoSkinAllPrice();
    }
    #endregion

    #region Deco Skin
    /// <summary>
    /// Sums the set by currency. Worn items add 0 through GetPriceAlreadyCheck, and items in
    /// neither ruby nor den are not counted.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private void CalcDecoSkinAllPrice()
    {
        decoSkinDenPrice = decoSkinRubyPrice = 0;
        foreach (UIHelper.PartsCostume key in partIdList.Keys)
        {
            DecoSkinData data = partIdList[key];
            if (data.GetMoney == UIHelper.Money.rb)
                decoSkinRubyPrice += data.GetPriceAlreadyCheck(couponDicList);
            else if (data.GetMoney == UIHelper.Money.dn)
                decoSkinDenPrice += data.GetPriceAlreadyCheck(couponDicList);
        }
        UpdateDecoSetPrice();
    }

    /// <summary>
    /// Stores selectShopPram for its part through AddCheck, reads the stored entry back and shows
    /// it in slot idx with the current coupons.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private void UpdateDecoSetSlot(int idx, NetData.DecoItemProduct pDecoProduct)
    {
        partIdList.AddCheck(selectShopPram.parts, selectShopPram);
        DecoSkinData decoSkinData = partIdList[selectShopPram.parts];
        itemDecoSetSlots[idx].OnUpdateItem(decoSkinData, couponDicList);
    }
    [MethodImpl(MethodImplOptions.NoInlining)]
    private void UpdateDecoSetPrice()
    {
        textDecoSkinRuby.text = decoSkinRubyPrice.ToString();
        textDecoSkinDen.text = decoSkinDenPrice.ToString();
        // The pack buy button turns on when either total is above 0.
        btnDecoSkinBuy.interactable = decoSkinRubyPrice > 0 || decoSkinDenPrice > 0;
    }

    /// <summary>
    /// Resets one part: removes every coupon chosen for that part's items, then selects the worn
    /// skin. The previous pick's coupon does not carry over to it.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private void UpdateDecoSetSlot(UIHelper.PartsCostume pPart)
    {
        for (int i = 0, length = decoItemList.Count; i < length; i++)
        {
            DecoShopParam shopData = decoItemList[i];
            if (shopData.parts == pPart && couponDicList.ContainsKey(shopData.deco_id))
                couponDicList.Remove(shopData.deco_id);
        }
        int idx = decoSkinParts.FindIndex(pPart);
        DecoShopParam shopParams = GetDecoItem(NetManager.user.GetDecoSkinId(pPart));
        // This resets the part to the user's currently worn skin. A worn skin with no shop row is
        // shown as it is, owned and at no price.
        selectShopPram = shopParams != null ? new DecoSkinData(shopParams)
            : new DecoSkinData(pPart, NetManager.user.GetDecoSkinId(pPart), UIHelper.Money.rb.ToString(), 0, 0, null);
        UpdateDecoSetSlot(idx, null);
    }
    #endregion

    #region Nice
    /// <summary>
    /// The previous effect preview is always removed first, so turning a toggle off leaves no
    /// selection and Change would send "off".
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void SelectNiceItem(KeyValuePair<string, string> pID, bool pIsOn)
    {
        selectNiceID = null;
        avatar.RemoveIdoleStartEffect();
        if (pIsOn == false)
            return;
        selectNiceID = pID.Key;
        // The entry's value is converted to an int for the effect preview; the key is the id sent
        // on Change.
        avatar.SetPreviewIdoleStartEffect(Extension.ConvertString<int>(pID.Value), pID.Key);
    }
    #endregion

    #region Score Mark
    /// <summary>
    /// Ignores off-events and indices with no mark. An on-event shows that mark's details.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void SelectScoreMarkItem(int pIdx, bool pIsOn)
    {
        if (myScoreMarkList.Count <= pIdx || pIsOn == false)
            return;
        UpdateMarkInfos(myScoreMarkList[pIdx].mode, myScoreMarkList[pIdx].rank);
    }

    /// <summary>
    /// Shows the mark image, the couple CP bonus and a star preview for one mode and score.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private void UpdateMarkInfos(UIHelper.ScoreBattleRankMode pMode, int pRank)
    {
        int markIdx;
        bool isRewardCoupleMark;
        markIdx = GetMarkIdx(pMode, UIHelper.GetScoreRankType(pRank), out isRewardCoupleMark);
        imgMyMark.gameObject.SetActive(isRewardCoupleMark);
        // Change is enabled only for a valid mark that is not the one worn now.
        btnChange.interactable = isRewardCoupleMark && myScoreMarkMode != pMode;
        // selectScoreMode only changes for a valid mark. The CP below then uses the last valid
        // selection.
        if (isRewardCoupleMark)
        {
            selectScoreMode = pMode;
            imgMyMark.sprite = sprScoreMarks[markIdx];
        }
        // The CP bonus combines the selected mode and score with the couple mark. A result of 0
        // hides the text and shows the no-reward object.
        int cp = UIHelper.GetScoreMarkRewardCP(selectScoreMode, pRank, coupleScoreMark.mode, coupleScoreMark.rank);
        textMarkCP.text = cp != 0 ? string.Format(NetTable.GetUITxt("score_benefit_cp"), cp) : string.Empty;
        objNotRewardCP.SetActive(cp == 0);
        avatar.RemoveScoreStartEffect();
        avatar.SetPreviewScoreStar(UIHelper.GetScoreRankModeToString(pMode), pRank);
    }

    /// <summary>
    /// Sprite index for a mark. sprScoreMarks holds four sprites per mode, in mode order. Example:
    /// mode integer 1 and type integer 3 give 1 * 4 + (3 - 1) = 6.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private int GetMarkIdx(UIHelper.ScoreBattleRankMode pMode, UIHelper.ScoreBattleRankType pType, out bool pIsExist)
    {
        int scoreModeCount = 4;
        // The index is computed even when pIsExist is false. Callers only use it when pIsExist is
        // true.
        pIsExist = pMode != UIHelper.ScoreBattleRankMode.NONE && pType != UIHelper.ScoreBattleRankType.NONE;
        return ((int)pMode * scoreModeCount) + ((int)pType - 1);
    }

    #endregion
}
