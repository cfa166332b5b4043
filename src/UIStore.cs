/*
 * Runs a tabbed in-game store whose tab values index the tab buttons, tab images and content
 * panels alike. Open guards against repeated or overlapping switches, recolours the tabs and
 * starts a per-tab loader. Most loaders ask netStore for server products, then yield each frame
 * until the reply callback clears a captured flag. Afterwards ActivateTab shows the panel and
 * releases the switch lock, and iapModule._allowExit is set. The ruby tab also drives a VIP
 * progress and benefit view, with a level-up effect. Popups opened from grid items are layered
 * through ActivatePop.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using GameLib;
using static GameLib.NetData;

/// <summary>
/// 상점 UI
/// </summary>
public class UIStore : MonoBehaviour {
    public static readonly int POP_SIBLING_INDEX = 2;
    public static readonly string GROWTH_PACKAGE_ID = "d0001";

    /// <summary>
    /// Enum values double as array indices into tabBtns, tabImgs and contents. The short aliases
    /// share numbers with the long names, so rb and RUBY are the same tab.
    /// </summary>
    public enum IAP {
        MONTHLY = 0, //월별상품
        PACKAGE = 1, //패키지
        RUBY = 2,    //루비 구입
        rb = 2,
        ENERGY = 3,  //에너지 
        en = 3,
        DEN = 4,     //다이아 교환
        dn = 4,
        GROWTH = 5,  //성장패키지
        hc = 6,      //하우스 코인 교환
    }

    /// <summary>
    /// Matches the listener that ReqMA_PRODUCTS hands to grid_ma: a product id plus the obtain
    /// entries to show in a popup.
    /// </summary>
    public delegate void OnCallbackOpenPopObtainInfo(string pProductID, ObtainObj[] pObtains);
    public delegate void OnCallbackRequestPurchase(BuildConfiguration.StoreType pStore, string pProductID, float pPrice, Action pFun);
    public delegate void OnCallbackRequestPurchaseAssets(UIStore.IAP pType, string pProductID, string pMsg);

    /// <summary>
    /// Starts at PACKAGE, but _isInit keeps the first Open from being skipped even when PACKAGE is
    /// asked for.
    /// </summary>
    private IAP _prevTab = IAP.PACKAGE;
    /// <summary>
    /// Written only by ActivatePop and read through IsPopOpend.
    /// </summary>
    private bool bOpenPopup = false;
    /// <summary>
    /// Set by Open before a tab loads and cleared only by ActivateTab.
    /// </summary>
    private bool _isChaningTab = false;
    private bool _isInit = false;

    public OnCallbackRequestPurchase onCallback;

    public NetStoreManager netStore;

    public NetInAppModule iapModule;

    public AlertBox alert;
    public GameObject loader;

    public Button btnClose;
    public Button btnLegalMonth;
    public Button btnLegal;
    public Button btnLegalPack;
    public Button btnLegalGrowth;
    public FxVipCard fxCard;
    public BonusPaymentHolder assetsInfo;
    /// <summary>
    /// Indexed by (int)IAP, so contents[2] is the ruby panel that OnToggleBenefit keeps visible.
    /// </summary>
    public GameObject[] contents;
    public ExtendScrollMonthlyAmount grid_ma;
    public ExtendScrollPackage grid_pk;
    public ExtendScrollIAP grid_rb;
    public ExtendScrollExChange grid_dn;
    public ExtendScrollExChange grid_en;
    public ExtendScrollGrowth grid_gr;
    /// <summary>
    /// Button i opens (IAP)i. Element 5 is the growth tab, which Open hides outside one scene.
    /// </summary>
    public Button[] tabBtns;
    public Image[] tabImgs;
    public Sprite disableTab;
    public Sprite activatePackTab;
    public Sprite activateNomarlTab;
    //vip
    public Image sprVipLev;
    public Button btnVipBenefit;
    public Button btnRubyCharge;
    public Slider vipPoint;
    public GameObject benefit;
    public Text txtVipDesc;
    public RectTransform[] decoStar;
    //grow
    public Button btnGrowthBuy;
    public Text growthPrice;
    //fx
    public Canvas fxHolder;
    public GameObject fxPrevent;
    public GameObject fxCam;
    public Transform transPopParent;
    public Transform transPrevent;

    /// <summary>
    /// Each binding removes old listeners first so that re-enabling the object does not stack
    /// duplicate handlers.
    /// </summary>
    void OnEnable() {
        for (int i = 0; i < tabBtns.Length; ++i) {
            tabBtns[i].onClick.RemoveAllListeners();
            // A C# for-loop variable is shared across iterations, so the copy gives each lambda
            // its own tab index.
            int idx = i;
            tabBtns[i].onClick.AddListener(() => { Open((UIStore.IAP)idx); });
        }
        btnLegalMonth.onClick.RemoveAllListeners();
        btnLegalMonth.onClick.AddListener(() => { ShowMsg(NetTable.GetUITxt("store_withdraw")); });
        btnLegal.onClick.RemoveAllListeners();
        btnLegal.onClick.AddListener(() => { ShowMsg(NetTable.GetUITxt("store_withdraw")); });
        btnLegalPack.onClick.RemoveAllListeners();
        btnLegalPack.onClick.AddListener(() => { ShowMsg(NetTable.GetUITxt("store_withdraw")); });
        btnLegalGrowth.onClick.RemoveAllListeners();
        btnLegalGrowth.onClick.AddListener(() => { ShowMsg(NetTable.GetUITxt("store_withdraw")); });
        btnClose.onClick.RemoveAllListeners();
        // Immediate destruction also disables the object, so OnDisable's event still fires.
        btnClose.onClick.AddListener(() => { GameObject.DestroyImmediate(gameObject); });

        // Exit stays blocked until a tab finishes loading, and each loader sets it back to true.
        iapModule._allowExit = false;
    }

    void OnDisable() {
        // Fires on every disable, including closing through the button or KEY_EXIT.
        CustomEventManager.DispatchEvent(CustomEvt.PAY_EVENT);
    }

    /// <summary>
    /// 팝업이 켜져있는지 조회
    /// </summary>
    /// <returns></returns>
    public bool IsPopOpend() {
        return bOpenPopup;
    }

    /// <summary>
    /// 상점을 킨다
    /// </summary>
    /// <param name="pTab">보기를 원하는 상점</param>
    /// <param name="pServer">서버에서 상품정보 가지고 실행할지 여부</param>
    /// <param name="pEnforce">이전 탭 상태라도 강제로 새로 실행할지 여부</param>
    public void Open(IAP pTab, bool pServer = true, bool pEnforce = false) {
        // Clicking the already-shown tab does nothing unless pEnforce asks for a reload.
        if (_isInit && _prevTab == pTab && !pEnforce) {
            return;
        }
        _isInit = true;

        // Blocks a second tab switch while a load is in flight. ActivateTab clears the flag, so a
        // request that never answers leaves every tab locked.
        if (_isChaningTab) {
            return;
        }
        _isChaningTab = true;
        // The tab is recorded before its data arrives, so a quick repeat click on it is ignored by
        // the check above.
        _prevTab = pTab;

        for (int i = 0; i < tabBtns.Length; ++i) {
            bool isSelected = i == (int)pTab;
            // The selected tab gets activatePackTab for PACKAGE and activateNomarlTab otherwise;
            // every other tab gets disableTab. For example, opening RUBY gives index 2
            // activateNomarlTab.
            tabImgs[i].sprite = !isSelected ? disableTab : (pTab != IAP.PACKAGE ? activateNomarlTab : activatePackTab);
        }

        switch (pTab) {
            //성장패키지
            case IAP.GROWTH:
                StartCoroutine(ReqGR_PRODUCTS(pTab, pServer));
                break;
            //월별상품
            case IAP.MONTHLY:
                StartCoroutine(ReqMA_PRODUCTS(pServer));
                break;
            //루비 패키지
            case IAP.PACKAGE:
                StartCoroutine(ReqPK_PRODUCTS(pServer));
                break;
            //루비
            case IAP.RUBY:
                StartCoroutine(ReqIAP_PRODUCTS(pServer));
                break;
            //하우스 에너지, 다이아 교환
            case IAP.ENERGY:
            case IAP.DEN:
                //하우스 에너지 다이아
                ActivateTab(pTab);
                ReqITEM_PRODUCTS(pTab);
                iapModule._allowExit = true;
                break;
        }

        // This runs after the switch on every Open that passes the guards, hiding the growth tab
        // whenever the active scene's build index is not 2.
        Scene scene = SceneManager.GetActiveScene();
        int _id = scene.buildIndex;
        if (!_id.Equals(2)) {
            tabBtns[5].gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// 먼슬리 서버 연결 정보
    /// </summary>
    /// <param name="pServer"></param>
    /// <returns></returns>
    private IEnumerator ReqMA_PRODUCTS(bool pServer) {
        // The list starts empty, so a failed reply or pServer false leaves no server products.
        List<IAP_Product> reciveProducts = new List<IAP_Product>();

        {
            // pLock is captured by the callback. The coroutine polls it each frame, and it clears
            // on any reply; a failed load keeps the starting empty list.
            bool pLock = pServer;
            if (pLock) {
                loader.SetActive(true);
                netStore.LOAD_MONTHLY_PRODUCT_PKG(BuildConfiguration.BUILD_TARGET_STORE, new NetStoreManager.OnLoadCompleteProductWithCash((pErrorCode, pProduct, pReal, pBonuse) => {
                    loader.SetActive(false);
                    pLock = false;
                    if (pErrorCode == GameLib.NetManager.ErrorCode.NONE) {
                        reciveProducts = pProduct;
                        // The currency holder is refreshed only on a successful reply.
                        assetsInfo.UpdateHolder(pReal, pBonuse);
                    }
                }));
            }

            // Yields once per frame until the callback flips the captured flag. With pServer false
            // the loop never runs.
            while (pLock) { yield return WaitSecond.EndOfFrame; }
        }

        // Called even on failure, so the panel appears and the switch lock is released either way.
        ActivateTab(IAP.MONTHLY);
        iapModule._allowExit = true;
        // Without a server load the grid is left as it was, with no new listener or data.
        if (pServer) {
            grid_ma.SetListenner((pProdID, pObtains) => {
                // Opens the obtain-info popup under transPopParent at the fixed sibling index. A
                // null popup ends the handler with nothing shown.
                PopObtainInfo pop = SingletonWithMono<PopupManager>.Instance.OpenStorePopup<PopObtainInfo>(transPopParent, POP_SIBLING_INDEX);
                if (pop == null) {
                    return;
                }
                // Activated and layered before Init. The complete listener below hides it again
                // and clears bOpenPopup.
                ActivatePop(pop.gameObject, true);
                pop.OnEnter();
                pop.Init(PopObtainInfo.CallType.PACKAGE, UIHelper.EventBoxViewType.Default, pProdID, new List<ObtainObj>(pObtains), false);
                pop.SetCompleteListener(() => {
                    ActivatePop(pop.gameObject, false);
                });
            });
            grid_ma.SetCondition(reciveProducts != null ? reciveProducts : new List<IAP_Product>(), this);
        }
    }

    /// <summary>
    /// 서버 루비 정보
    /// </summary>
    /// <param name="pServer"></param>
    /// <returns></returns>
    private IEnumerator ReqIAP_PRODUCTS(bool pServer) {
        // Same wait-then-show flow as the monthly loader, using the cash product list and grid_rb.
        List<IAP_Product> reciveProducts = new List<IAP_Product>();
        {
            bool pLock = pServer;
            if (pLock) {
                loader.SetActive(true);
                netStore.LOAD_CASH_PRODUCT(BuildConfiguration.BUILD_TARGET_STORE, new NetStoreManager.OnLoadCompleteProductWithCash((pErrorCode, pProduct, pReal, pBonuse) => {
                    loader.SetActive(false);
                    pLock = false;
                    if (pErrorCode == GameLib.NetManager.ErrorCode.NONE) {
                        reciveProducts = pProduct;
                        assetsInfo.UpdateHolder(pReal, pBonuse);
                    }
                }));
            }
            while (pLock) { yield return WaitSecond.EndOfFrame; }
        }
        ActivateTab(IAP.RUBY);
        iapModule._allowExit = true;
        if (pServer) {
            grid_rb.SetCondition(reciveProducts != null ? reciveProducts : new List<IAP_Product>(), this);
        }
    }

    /// <summary>
    /// 서버 정보
    /// </summary>
    /// <param name="pServer"></param>
    /// <returns></returns>
    private IEnumerator ReqPK_PRODUCTS(bool pServer) {
        // Same wait-then-show flow, using the package product list and grid_pk.
        List<IAP_Product> reciveProducts = new List<IAP_Product>();
        {
            bool pLock = pServer;
            if (pLock) {
                loader.SetActive(true);
                netStore.LOAD_CASH_PRODUCT_PKG(BuildConfiguration.BUILD_TARGET_STORE, new NetStoreManager.OnLoadCompleteProductWithCash((pErrorCode, pProduct, pReal, pBonuse) => {
                    loader.SetActive(false);
                    pLock = false;
                    if (pErrorCode == GameLib.NetManager.ErrorCode.NONE) {
                        reciveProducts = pProduct;
                        assetsInfo.UpdateHolder(pReal, pBonuse);
                    }
                }));
            }
            while (pLock) { yield return WaitSecond.EndOfFrame; }
        }
        ActivateTab(IAP.PACKAGE);
        iapModule._allowExit = true;
        if (pServer) {
            grid_pk.SetCondition(reciveProducts != null ? reciveProducts : new List<IAP_Product>(), this);
        }
    }

    /// <summary>
    /// 하우스 에너지, 다이아 교환 시 상품리스트 가져오는 함수
    /// </summary>
    /// <param name="pTab"></param>
    private void ReqITEM_PRODUCTS(IAP pTab) {
        // ENERGY reads the "en" table, and every other tab reads the table named by
        // UIHelper.Money.dn.
        List<ExchangeParam> list = null;
        if (pTab == IAP.ENERGY) {
            list = NetTable.GetExchangeParamList("en");
        } else {
            list = NetTable.GetExchangeParamList(UIHelper.Money.dn.ToString());
        }
        if (pTab == IAP.ENERGY) {
            grid_en.SetCondition(list, this);
        } else if (pTab == IAP.DEN) {
            grid_dn.SetCondition(list, this);
        }
    }

    /// <summary>
    /// 성장 패키지 연결 정보
    /// </summary>
    /// <param name="pTab"></param>
    /// <param name="pServer"></param>
    /// <returns></returns>
    private IEnumerator ReqGR_PRODUCTS(IAP pTab, bool pServer) {
        // Growth rewards come from the local table and do not depend on the server reply.
        List<GrowthPackageItemParam> gitem = NetTable.GetGrowthPackageItemParamList(GROWTH_PACKAGE_ID);

        List<IAP_Product> reciveProducts = new List<IAP_Product>();
        {
            bool pLock = pServer;
            if (pLock) {
                loader.SetActive(true);
                netStore.LOAD_GROWTH_PRODUCT_PKG(BuildConfiguration.BUILD_TARGET_STORE, new NetStoreManager.OnLoadCompleteProductWithCash((pErrorCode, pProduct, pReal, pBonuse) => {
                    loader.SetActive(false);
                    pLock = false;
                    if (pErrorCode == GameLib.NetManager.ErrorCode.NONE) {
                        reciveProducts = pProduct;
                        assetsInfo.UpdateHolder(pReal, pBonuse);
                    }
                }));
            }
            while (pLock) { yield return WaitSecond.EndOfFrame; }
            // Runs even without a server load. The list is then empty, so SetGrowthPrice hides the
            // buy button.
            SetGrowthPrice(reciveProducts);
        }

        ActivateTab(IAP.GROWTH);
        iapModule._allowExit = true;
        if (pServer) {
            // The grid shows table rewards, while server data only decides the buy button in
            // SetGrowthPrice.
            grid_gr.SetCondition(gitem, this);
        }
    }

    /// <summary>
    /// 성장패키지 구매 상품
    /// </summary>
    /// <param name="pProducts"></param>
    public void SetGrowthPrice(List<IAP_Product> pProducts) {
        // Takes the first server entry whose prod_id equals GROWTH_PACKAGE_ID.
        IAP_Product product = null;
        for (int i = 0; i < pProducts.Count; i++) {
            if (pProducts[i].prod_id.Equals(GROWTH_PACKAGE_ID)) {
                product = pProducts[i];
                break;
            }
        }

        // The button is hidden when the package is absent or its purchase limit is used up. For
        // example, curr_buy 1 with max_buy 1 hides it.
        if (product == null || product.curr_buy >= product.max_buy) {
            btnGrowthBuy.gameObject.SetActive(false);
            return;
        }

        List<ExchangeParam> list = new List<ExchangeParam>();
        list.Clear();
        // Pairs the server products with the "u" exchange table so that store ids and prices are
        // available.
        list.AddRange(GetIntergrationProducts(pProducts,"u"));

        int simpleStore = (int)BuildConfiguration.BUILD_TARGET_STORE;
        ExchangeParam iapProduct = null;
        for (int i = 0; i < list.Count; i++) {
            // Requires both the package id and the store code of the current build.
            if (list[i].prod_id.Equals(GROWTH_PACKAGE_ID) && list[i].store.Equals(simpleStore)) {
                iapProduct = list[i];
                break;
            }
        }
        if (iapProduct == null) {
            btnGrowthBuy.gameObject.SetActive(false);
            return;
        }

        btnGrowthBuy.gameObject.SetActive(true);

        btnGrowthBuy.onClick.RemoveAllListeners();
        btnGrowthBuy.onClick.AddListener(() => {
            // After a completed purchase the growth tab reloads from the server, which rebuilds
            // this button and its price.
            iapModule.SetIAPObsanorCompleteListener((rNowVipLev, rChgVipLev, rReal, rBonus) => {
                StartCoroutine(ReqGR_PRODUCTS(IAP.GROWTH, true));
                return;
            });
            iapModule.DoIAPObsanor((BuildConfiguration.StoreType)iapProduct.store, iapProduct.store_prod_id, iapProduct.price, -1, string.Empty);
        });
        // The price is shown as an absolute value in the localized price format.
        growthPrice.text = string.Format(NetTable.GetUITxt("common_android_price"), Mathf.Abs(iapProduct.price));
    }

    /// <summary>
    /// 네트웍(서버) 상품과 에디터에서 가지고 있는 테이블 정보랑 일치 시키기
    /// </summary>
    /// <param name="pList">서버 상품 정보</param>
    /// <param name="pType">상품 타입</param>
    /// <returns></returns>
    private List<ExchangeParam> GetIntergrationProducts(List<IAP_Product> pList, string pType) {
        // For each server product, in server order, takes the first table entry with the same
        // prod_id and a price above 0. It copies the server's amounts, store id and event flags
        // onto that entry object. Products with no such entry are dropped.
        int simpleStore = (int)BuildConfiguration.BUILD_TARGET_STORE;
        List<ExchangeParam> list = new List<ExchangeParam>();
        List<ExchangeParam> tempList = NetTable.GetExchangeParamList(pType, simpleStore);
        for (int i = 0; i < pList.Count; i++) {
            ExchangeParam temp = null;
            for (int u = 0; u < tempList.Count; u++) {
                if (tempList[u].prod_id.Equals(pList[i].prod_id) && tempList[u].price > 0) {
                    temp = tempList[u];
                    break;
                }
            }
            if (temp != null) {
                temp.amount = pList[i].base_ruby;
                temp.amount_bonus = pList[i].bonus_ruby;
                temp.store_prod_id = pList[i].store_prod_id;
                temp.twice = pList[i].twice ;
                temp.fam_event = pList[i].fam_event;
                list.Add(temp);
            }
        }

        return list;
    }

    /// <summary>
    /// 상점 탭 활성화
    /// </summary>
    /// <param name="pTab">활성화 할 탭</param>
    private void ActivateTab(IAP pTab) {
        // Exactly one panel is left active: the one whose index equals the tab value.
        for (int i = 0; i < contents.Length; ++i) {
            bool isSelected = i == (int)pTab;
            contents[i].SetActive(isSelected);
        }

        // Entering the ruby tab refreshes VIP data, rebinds the toggle buttons and resets to the
        // charge view.
        if (pTab == IAP.RUBY) {
            UpdateVIP();
            OnToggleActionBtn();
            OnToggleBenefit(false);
        }
        // This is the only place the switch lock from Open is released.
        _isChaningTab = false;
    }

    public void ActivatePop(GameObject pObjPop, bool pIsActive) {
        // When showing a popup, transPrevent is placed just below it; a popup at sibling 3 puts it
        // at 2. When hiding, it goes to index 0.
        transPrevent.SetSiblingIndex(!pIsActive ? 0 : pObjPop.transform.GetSiblingIndex() - 1);
        pObjPop.SetActive(pIsActive);
        // The popup and all of its children take the store's layer.
        pObjPop.gameObject.layer = base.gameObject.layer;
        pObjPop.transform.TransformChildEvent((child) => {
            child.gameObject.layer = base.gameObject.layer;
        });
        bOpenPopup = pIsActive;
    }

    /// <summary>
    /// VIP 정보 갱신
    /// </summary>
    public void UpdateVIP() {
        int need = 0;//기준 경험치
        int stack = 0;//현재 쌓은 경험치
        string strDesc = string.Empty;

        // need is the experience required at the current VIP level, and stack is what has been
        // gathered.
        need = VipHelper.GetRequireVipExp(NetManager.vipStatus.vip);
        stack = NetManager.vipStatus.stacked;
        sprVipLev.sprite = SprRefer.Instance.GetVipIcon(NetManager.vipStatus.vip);
        sprVipLev.gameObject.SetActive(true);
        vipPoint.GetComponentInChildren<Text>().text = string.Format(NetTable.GetUITxt("vip_amount"), stack, need);
        // Fill ratio of gathered to required experience. For example, 30 of 120 gives 0.25.
        vipPoint.value = (float)stack / (float)need;

        strDesc = string.Empty;
        // At the maximum level a fixed text is shown. Otherwise the text gives the remaining
        // points and the next level's name; 120 - 30 leaves 90.
        if (NetManager.vipStatus.vip == VipHelper.MaxVipLv()) {
            strDesc = NetTable.GetUITxt("vip_charge_max");
            txtVipDesc.text = strDesc;
        } else {
            strDesc = NetTable.GetUITxt("vip_charge");
            txtVipDesc.text = string.Format(strDesc, (need - stack), VipHelper.GetVipName(NetManager.vipStatus.vip + 1), VipHelper.GetVipNameIdx(NetManager.vipStatus.vip + 1));
        }
    }

    /// <summary>
    /// VIP 포인트 버튼 동작
    /// </summary>
    private void OnToggleActionBtn() {
        // The two buttons flip between benefit view and charge view. Only one of them is visible
        // at a time.
        btnVipBenefit.onClick.RemoveAllListeners();
        btnVipBenefit.onClick.AddListener(() => {
            OnToggleBenefit(true);
        });

        btnRubyCharge.onClick.RemoveAllListeners();
        btnRubyCharge.onClick.AddListener(() => {
            OnToggleBenefit(false);
        });
    }

    private void OnToggleBenefit(bool pActive) {
        // Keeps the ruby panel on, which matters after ShowVipGradeUp has hidden every panel, then
        // swaps the product grid and the benefit panel.
        contents[2].SetActive(true);
        grid_rb.gameObject.SetActive(!pActive);
        btnVipBenefit.gameObject.SetActive(!pActive);
        btnRubyCharge.gameObject.SetActive(pActive);
        benefit.SetActive(pActive);

        if (pActive) {
            benefit.GetComponent<VipBenefit>().InitData(NetManager.vipStatus.vip);
        }
    }

    /// <summary>
    /// VIP 상승
    /// </summary>
    /// <param name="pNowLev"></param>
    /// <param name="pChgLev"></param>
    public void ShowVipGradeUp(int pNowLev, int pChgLev) {
        // Hides all panels while the level-up effect plays.
        for (int i = 0; i < contents.Length; ++i) {
            contents[i].SetActive(false);
        }
        // The effect takes levels one lower than the values passed in, so level 3 becomes 2.
        fxCard.nowLev = pNowLev - 1;
        fxCard.chgLev = pChgLev - 1;
        fxCard.Init();
        fxCam.SetActive(true);

        fxPrevent.SetActive(true);
        fxHolder.gameObject.SetActive(true);
        StartCoroutine(FxWaiting());
    }

    /// <summary>
    /// VIP 애니메이션 종료 체크
    /// </summary>
    /// <returns></returns>
    private IEnumerator FxWaiting() {
        SingletonWithMono<SoundManager>.Instance.PlaySfx(SoundManager.SfxName.vip_levelup);
        // Waits for the card to become active, then for its finish flag, before tearing down the
        // effect objects.
        while (!fxCard.isActiveAndEnabled) {
            yield return WaitSecond.EndOfFrame;
        }
        while (!fxCard.isFinish) {
            yield return WaitSecond.EndOfFrame;
        }
        fxHolder.gameObject.SetActive(false);
        fxPrevent.SetActive(false);
        fxCam.SetActive(false);

        // Afterwards the ruby panel returns with the benefit view and refreshed VIP data.
        OnToggleBenefit(true);
        UpdateVIP();
    }

    /// <summary>
    /// 경고 비중 큰거
    /// </summary>
    /// <param name="pMsg"></param>
    public void ShowMsg(string pMsg) {
        // The larger confirm box uses a 900 by 600 size with 24 as the next argument. ShowMsgSmall
        // uses 600 by 300 with 32.
        alert.DoCommand(AlertBox.Act.OPEN, new AlertBox.AlertParam(AlertBox.AlertType.CONFIRM, new Vector2(900, 600), pMsg, 24,
        "message_btn_confirm",
        "message_btn_cancel", string.Empty, string.Empty));
    }
    /// <summary>
    /// 경고 비중 작은거
    /// </summary>
    /// <param name="pMsg"></param>
    public void ShowMsgSmall(string pMsg) {
        alert.DoCommand(AlertBox.Act.OPEN, new AlertBox.AlertParam(AlertBox.AlertType.CONFIRM, new Vector2(600, 300), pMsg, 32,
           "message_btn_confirm",
           "message_btn_cancel", string.Empty, string.Empty));
    }

    //////////////////////////////////////////////////////////////////////////
    // KEY

    /// <summary>
    /// KEY_EXIT
    /// 인앱 종료 버튼
    /// </summary>
    public void KEY_EXIT() {
        // Same effect as the close button: immediate destruction, which also raises PAY_EVENT
        // through OnDisable.
        DestroyImmediate(gameObject);
    }
    //////////////////////////////////////////////////////////////////////////
}
