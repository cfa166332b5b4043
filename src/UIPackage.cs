/*
 * Builds and runs a purchase screen in one of four modes from server product data and locally
 * loaded prefabs: a paged carousel of packages (OpenHolder), a one-at-a-time queue of packages
 * (OpenALL), a paged carousel of event roulettes (OpenRoulette) and a plus store (OpenPlusStore).
 * The first three start a request coroutine that wires the exit button, calls the net store with
 * callbacks that set flags the coroutine polls once per frame, and on success starts the loading
 * coroutine that the Open method passed in. Loading coroutines instantiate the prefabs in name
 * order, match each product's STORE_ID against the server lists to set purchase counts and time
 * windows, and destroy prefabs they judge unavailable. _holderCheck decides whether leaving closes
 * the whole screen (Exit) or moves to the next queued package (OnHide). One-day hide choices are
 * kept in PlayerPrefs per prefab name, and Exit destroys this game object.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using GameLib;
using static GameLib.NetData;

public class UIPackage : MonoBehaviour {
    public delegate void OnShowObtainInfoCallback(UIHelper.ObtainType pType, string pProductId);
    public delegate void OnShowObtainListCallback(List<ObtainObj> pObtainList);

    /// <summary>
    /// Objects switched on and off together by SetActivateRoots; OnEnable hides them and each
    /// loading coroutine shows them only once its content is set up.
    /// </summary>
    public GameObject[] roots;
    public RectTransform rootChild;
    /// <summary>
    /// In queue mode, switching this toggle on hides the current package for the rest of the day
    /// and moves to the next one; on a first plus store show it hides the plus store until the next
    /// server midnight.
    /// </summary>
    public Toggle btnActivate;
    /// <summary>
    /// Page toggles for the carousel modes: toggle i shows page i, and SetActivateMoveIdx hides any
    /// toggle beyond the page count.
    /// </summary>
    public Toggle[] btnMoveIdx;
    public NetStoreManager netStore;
    public Button btnExit;
    public Button btnArrowL;
    public Button btnArrowR;
    public AlertBox alert;
    public GameObject loader;
    public GameObject holder;
    public GameObject blocker;

    public NetInAppModule iapModule;

    public GameObject panelPop;

    /// <summary>
    /// Pages of the package carousel, in prefab name order; index matches the page toggle index.
    /// </summary>
    private List<UIPacakgeProduct> productsList = new List<UIPacakgeProduct>();
    /// <summary>
    /// Packages still to be shown in queue mode; DoShow takes them off one at a time.
    /// </summary>
    private Queue<UIPacakgeProduct> productsQueu = new Queue<UIPacakgeProduct>();
    /// <summary>
    /// In-app product list from LOAD_PACKAGE_PRODUCT; the callback replaces the instance, so Clear
    /// only empties the list held before a request.
    /// </summary>
    private List<IAP_Product> recvieIAP = new List<IAP_Product>();
    /// <summary>
    /// Package promotion list from LOAD_PACKAGE_ITEMS_PRODUCT; null until that call answers, so the
    /// package loaders only run after RequestServer has found it non-empty.
    /// </summary>
    private List<IAP_Product> recvieIAPPackage;

    private List<UIEventRoulette> rouletteList = new List<UIEventRoulette>();
    /// <summary>
    /// Server roulette entries, paired with roulette prefabs by position in LoadAssetRoulette.
    /// </summary>
    private List<EventRouletteInfo> recvieRouletteList;


    /// <summary>
    /// Package shown in queue mode; null until the first DoShow.
    /// </summary>
    private UIPacakgeProduct current = null;
    /// <summary>
    /// Selected page index, written by the page toggle callback and read by the arrow buttons.
    /// </summary>
    private int nowIdx;

    /// <summary>
    /// True in the carousel, roulette and plus store modes, false in queue mode.
    /// </summary>
    bool _holderCheck;

    /// <summary>
    /// prod_type value of medal promotion entries, used to count them into medalCount.
    /// </summary>
    private static readonly string STR_M = "m";

    private void OnEnable () {
        // Content stays hidden until a loading coroutine finishes; the exit button's old listeners
        // are dropped so each Open path adds its own, and exit is disallowed on the IAP module
        // until a request stage allows it.
        SetActivateRoots(false);

        btnExit.onClick.RemoveAllListeners();
        iapModule._allowExit = false;
    }

    /// <summary>
    /// Opens a confirm alert with the store_withdraw text; each package prefab gets this as its
    /// policy listener.
    /// </summary>
    public void OnShowMsgPolicy () {
        alert.DoCommand(AlertBox.Act.OPEN,
            new AlertBox.AlertParam(
                AlertBox.AlertType.CONFIRM,
                new Vector2(900, 600),
                NetTable.GetUITxt("store_withdraw"),
                24,
                "message_btn_confirm",
                "message_btn_cancel", string.Empty, string.Empty)
        );
    }

    /// <summary>
    /// Looks up the error text by the enum member's name, e.g. _OK looks up "_OK".
    /// </summary>
    public void OnShowErrorCode (NetManager.ErrorCode errCode) {
        alert.DoCommand(AlertBox.Act.OPEN,
            new AlertBox.AlertParam(
                AlertBox.AlertType.CONFIRM,
                new Vector2(700, 400),
                NetTable.GetSystemTxt(errCode.ToString()),
                32,
                "message_btn_confirm",
                "message_btn_cancel", string.Empty, string.Empty)
        );
    }

    public void OpenHolder () {
        // Carousel mode: the holder is shown, exit closes the screen, and both product lists are
        // fetched before LoadAssetNShowALL runs.
        _holderCheck = true;
        UISceneController.Instance.CompueteLoader(true, false);
        StartCoroutine(RequestServer(_holderCheck, LoadAssetNShowALL()));
    }

    public void OpenPlusStore (PlusStoreInfo pPlusStoreInfo, ObtainObj pBasicProduct, List<PlusProduct> pPlusList, bool pIsFirstShow) {
        // Input and back navigation stay blocked until ShowPopGetItem or the plus store's loading
        // callback releases them.
        this.SetBlocker(true);

        UISceneController.Instance.IsAllowMoveBack = false;
        loader.SetActive(true);
        _holderCheck = true;

        SetActivateHolder(false);
        btnExit.onClick.RemoveAllListeners();
        btnExit.onClick.AddListener(Exit);
        btnActivate.gameObject.SetActive(pIsFirstShow);
        if (pIsFirstShow) {
            btnActivate.onValueChanged.RemoveAllListeners();
            btnActivate.onValueChanged.AddListener(delegate (bool isOn) {
                if ( isOn ) {
                    DateTime dt = NetManager.ServerTime;     // 액티브 관련 -> 서버시간으로 변경
                    // Moves to the next midnight of server time, keeping seconds: 14:35 on the 3rd
                    // becomes 14:35 on the 4th, then 00:35, then 00:00 on the 4th.
                    dt = dt.AddDays(1).AddHours(-dt.Hour).AddMinutes(-dt.Minute);
                    GameConfiguration.Instance.PlusStoreNotView = dt.ToString();
                    Exit();
                }
            });
            // The listener acts only on true, so resetting to off does not close the store.
            btnActivate.isOn = false;
        }

        // No request coroutine runs in this mode, so exit is allowed here directly before the plus
        // store is built.
        iapModule._allowExit = true;
        StartCoroutine(this.LoadPlusStore(pPlusStoreInfo, pBasicProduct, pPlusList));
    }

    public void OpenRoulette () {
        // Roulette carousel: RequestRoulette fetches the server roulette list before
        // LoadAssetRoulette builds the pages.
        UISceneController.Instance.CompueteLoader(true, false);
        _holderCheck = true;
        StartCoroutine(RequestRoulette(_holderCheck, LoadAssetRoulette()));
    }


    public void OpenALL () {
        // Queue mode: the holder stays hidden and the exit button advances to the next package
        // instead of closing.
        _holderCheck = false;
        UISceneController.Instance.CompueteLoader(true, false);
        StartCoroutine(RequestServer(_holderCheck, LoadAssetNShowOnece()));
    }

    public void ShowPopObtainInfo (UIHelper.ObtainType pType, string pEventboxId) {
        // Returns without showing anything when the event box id is unknown or the popup cannot be
        // opened.
        EventBoxParam param = NetTable.GetEventBoxParam(pEventboxId);
        if ( param == null ) return;

        PopObtainInfo item = SingletonWithMono<PopupManager>.Instance.OpenStorePopup<PopObtainInfo>(panelPop.transform, UIStore.POP_SIBLING_INDEX);
        if ( item == null ) {
            return;
        }

        panelPop.SetActive(true);
        item.gameObject.SetActive(true);
        item.OnEnter();

        // The obtain list is copied into a new list before being handed to the popup.
        item.Init(pType, param.view, param.eventbox_id, new List<ObtainObj>(param.GetObtainList()), false);
        item.SetCompleteListener(() => { this.HidePopObtainInfo(); });
    }
    public void HidePopObtainInfo () {
        // Hides every popup under panelPop, not only the one that called back.
        for ( int i = 0; i < panelPop.transform.childCount; i++ ) {
            panelPop.transform.GetChild(i).gameObject.SetActive(false);
        }

        panelPop.SetActive(false);

        // Roulettes are reset only when roulette data was received, so in package modes this step
        // does nothing.
        if ( this.recvieRouletteList != null && this.recvieRouletteList.Count > 0 ) {
            for ( int i = 0; i < this.rouletteList.Count; i++ ) {
                this.rouletteList[i].InitRoulette();
            }
        }
    }

    public void ShowPopGetItem (List<ObtainObj> pObtainList) {
        // Shows the obtained items as 3D items and then releases the back lock and blocker that
        // OpenPlusStore or the plus store loading callback set.
        PopGetItem item = SingletonWithMono<PopupManager>.Instance.OpenStorePopup<PopGetItem>(panelPop.transform, UIStore.POP_SIBLING_INDEX);
        if ( item == null ) {
            return;
        }

        panelPop.SetActive(true);
        item.gameObject.SetActive(true);

        UISceneController.Instance.IsAllowMoveBack = true;
        SetBlocker(false);

        item.OnEnter();
        item.Set3DItem(pObtainList, true);
        // On close, every roulette page is reset; with no roulettes loaded the loop does nothing.
        item.SetCompleteListener(() => {
            this.HidePopObtainInfo();

            for ( int i = 0; i < rouletteList.Count; i++ ) {
                this.rouletteList[i].InitRoulette();
            }
        });
    }

    public void SetBlocker (bool pIsOn) {
        this.blocker.SetActive(pIsOn);
    }

    public void KEY_EXIT () {
        // Same choice as the exit button wired in RequestServer: close the screen in holder modes,
        // advance the queue otherwise.
        if ( _holderCheck ) {
            Exit();
        } else {
            OnHide();
        }
    }

    #region SCENE CONTROL NETWORK
    IEnumerator RequestRoulette (bool pHolder, IEnumerator pDoFunction) {
        // One frame is yielded before and after switching the holder, so the holder change happens
        // on its own frame before the request starts.
        yield return WaitSecond.EndOfFrame;

        SetActivateHolder(pHolder);

        yield return WaitSecond.EndOfFrame;

        bool complete = false;
        bool occurError = false;
        // This listener is added without clearing; OnEnable is what removes earlier ones.
        btnExit.onClick.AddListener(delegate () {
            this.Exit();
        });
        iapModule._allowExit = true;

        recvieIAP.Clear();
        if ( this.recvieRouletteList != null && this.recvieRouletteList.Count != 0 )
            this.recvieRouletteList.Clear();

        loader.SetActive(true);
        // A null or empty roulette list counts as an error, the same as a failed error code, and
        // closes the screen.
        netStore.LOAD_EVENT_ROULETTE(delegate (NetManager.ErrorCode pErrorCode, List<EventRouletteInfo> pRoulette) {
            if ( pErrorCode == NetManager.ErrorCode._OK ) {
                this.recvieRouletteList = pRoulette;
                if ( this.recvieRouletteList == null || this.recvieRouletteList.Count == 0 )
                    occurError = true;
            } else {
                occurError = true;
            }
            complete = true;
        });

        while ( !complete ) yield return WaitSecond.EndOfFrame;
        // The loop above yields a frame until the callback sets complete, whether the callback
        // runs at once or later.
        loader.SetActive(false);

        // 오류 발생하면 닫기
        if ( occurError ) {
            // Loader is turned off before Exit destroys this object, so it does not stay on after
            // a failed request.
            UISceneController.Instance.CompueteLoader(false, false);
            this.Exit();
            yield break;
        }

        // The loading coroutine was created by the Open method but only starts running here, after
        // the data it reads is in place.
        this.StartCoroutine(pDoFunction);
    }

    /// <summary>
    /// 데이터를 받아오고 퍼온다. 에셋도 받아온다.
    /// </summary>
    IEnumerator RequestServer (bool pHolder, IEnumerator pDoFunction) {
        yield return WaitSecond.EndOfFrame;

        SetActivateHolder(pHolder);

        yield return WaitSecond.EndOfFrame;

        // Each request has its own completion flag, while both callbacks write the shared
        // occurError, so a failure in either list aborts.
        bool complete = false;
        bool completePackage = false;
        bool occurError = false;
        // pHolder picks what the exit button does: close the screen in carousel mode, or skip to
        // the next package in queue mode.
        btnExit.onClick.AddListener(delegate () {
            if ( pHolder ) {
                this.Exit();
            }
            else {
                this.OnHide();
            }
        });
        iapModule._allowExit = true;

        // 스토어 인앱 상품들 목록
        recvieIAP.Clear();

        // 로딩 시작
        loader.SetActive(true);
        // 스토어 아이템 리스트 가져오기
        netStore.LOAD_PACKAGE_PRODUCT(BuildConfiguration.BUILD_TARGET_STORE, delegate (NetManager.ErrorCode pErrorCode, List<IAP_Product> pProduct) {
            // Success needs both an _OK code and a non-empty list; an empty list is treated like a
            // failure.
            if ( pErrorCode == NetManager.ErrorCode._OK ) {
                this.recvieIAP = pProduct;
                if ( this.recvieIAP == null || this.recvieIAP.Count == 0 )
                    occurError = true;
            } else {
                occurError = true;
            }
            complete = true;
        });

        while ( !complete ) yield return WaitSecond.EndOfFrame;

        // The second request starts only after the first has answered, even when the first failed.
        netStore.LOAD_PACKAGE_ITEMS_PRODUCT(BuildConfiguration.BUILD_TARGET_STORE, delegate (NetManager.ErrorCode pErrorCode, List<IAP_Product> pProduct) {
            if ( pErrorCode == NetManager.ErrorCode._OK ) {
                this.recvieIAPPackage = pProduct;
                if ( this.recvieIAPPackage == null || this.recvieIAPPackage.Count == 0 )
                    occurError = true;
            } else {
                occurError = true;
            }
            completePackage = true;
        });

        while ( !completePackage ) yield return WaitSecond.EndOfFrame;

        loader.SetActive(false);

        // 오류 발생하면 닫기
        if ( occurError ) {
            this.Exit();
            UISceneController.Instance.CompueteLoader(false, false);
            // The alert appears only in holder mode and only when the in-app list itself is
            // missing; a failure of the package list alone closes without an alert.
            if ( (this.recvieIAP == null || this.recvieIAP.Count == 0) && pHolder ) {
                UISceneController.Instance.AlertBox(AlertBox.AlertParam.alertParam_confirm_700_400.SetContentsByUIKey("package_receive_fail"), null);
            }
            yield break;
        }

        // Starts LoadAssetNShowALL or LoadAssetNShowOnece, which read both lists filled above.
        this.StartCoroutine(pDoFunction);
    }

    /// <summary>
    /// Builds the carousel pages: each prefab is kept unless one of its products is missing from
    /// both lists, is a sold out promotion, or its medal products reach the medal count.
    /// </summary>
    IEnumerator LoadAssetNShowALL () {
        List<UnityEngine.Object> loadedPackage = new List<UnityEngine.Object>();
        yield return this.StartCoroutine(
            ResourceManager.LoadPackageProducts(delegate (UnityEngine.Object[] pAssets) {
                // The callback replaces the list, so a null or empty asset array ends the screen
                // below.
                loadedPackage = new List<UnityEngine.Object>(pAssets);
            })
        );

        if ( loadedPackage == null || loadedPackage.Count == 0 ) {
            UISceneController.Instance.CompueteLoader(false, false);
            this.Exit();
            yield break;
        }

        productsList.Clear();
        yield return WaitSecond.EndOfFrame;

        // The hide-for-today toggle is not used in carousel mode.
        btnActivate.gameObject.SetActive(false);
        yield return WaitSecond.EndOfFrame;

        // 메달 프로모션
        int medalCount = 0;
        for ( int i = 0; i < recvieIAPPackage.Count; i++ ) if ( recvieIAPPackage[i].prod_type.Equals(STR_M) ) {
                medalCount++;
            }

        // Sorting by name fixes the page order, e.g. "pkg_01" before "pkg_02", whatever order the
        // assets arrived in.
        loadedPackage.Sort((x, y) => x.name.CompareTo(y.name));

        int loadedCount = 0;
        for ( int x = 0; x < loadedPackage.Count; x++ ) {
            // Each loaded asset must be a GameObject prefab with a UIPacakgeProduct component.
            UIPacakgeProduct showItem = (Instantiate(loadedPackage[x]) as GameObject).GetComponent<UIPacakgeProduct>();
            int activeCount = 0;
            bool IsSoldOut = false;     // 모두 구매

            int i = 0;
            while ( i < showItem.product.Length ) {
                int idx = -1;   // 표시할 인앱 인덱스
                // First in-app entry whose store id matches this product slot; here its buy counts
                // are not checked, so a matched product is kept even when fully bought.
                for ( int j = 0; j < this.recvieIAP.Count; j++ ) {
                    if ( this.recvieIAP[j].store_prod_id.Equals(showItem.product[i].STORE_ID) ) {
                        idx = j;
                        break;
                    }
                }

                int packageIdx = -1;
                for ( int j = 0; j < this.recvieIAPPackage.Count; j++ ) {
                    if ( this.recvieIAPPackage[j].store_prod_id.Equals(showItem.product[i].STORE_ID) ) {
                        packageIdx = j;
                        break;
                    }
                }

                // The in-app match wins; with no match in either list the whole prefab is treated
                // as sold out; otherwise the promotion type decides.
                if ( idx >= 0 ) {
                    showItem.product[i].SetPurchaseAmount(recvieIAP[idx].curr_buy, recvieIAP[idx].max_buy);
                    showItem.SetTime(recvieIAP[idx].fr_dt, recvieIAP[idx].to_dt);
                } else if ( packageIdx < 0 ) {
                    IsSoldOut = true;
                } else {
                    switch ( recvieIAPPackage[packageIdx].prod_type ) {
                        case "m":       // 메달 프로모션
                            // A medal promotion counts as active when remain_days is 0 or more; -1
                            // does not count.
                            if ( recvieIAPPackage[packageIdx].remain_days > -1 ) {
                                ++activeCount;
                            }
                            break;
                        case "a":       // 아이템 프로모션
                        case "u":       // 영웅 프로모션
                        case "n":       // 신규 프로모션
                        case "t":       // 동커플 신규 유저
                            // Sold out when bought as many times as allowed, e.g. curr_buy 1 and
                            // max_buy 1.
                            if ( recvieIAPPackage[packageIdx].curr_buy >= recvieIAPPackage[packageIdx].max_buy ) {
                                IsSoldOut = true;
                            }
                            break;
                        case "c":
                            // Couple promotions also need a couple_seq of at least 1, so users
                            // with no couple see the prefab as sold out.
                            if ( recvieIAPPackage[packageIdx].curr_buy >= recvieIAPPackage[packageIdx].max_buy ||
                                 NetManager.user.couple_seq < 1 ) {
                                IsSoldOut = true;
                            }
                            break;
                        default:
                            break;
                    }

                    showItem.product[i].SetPurchaseAmount(recvieIAPPackage[packageIdx].curr_buy, recvieIAPPackage[packageIdx].max_buy);
                    showItem.SetTime(recvieIAPPackage[packageIdx].fr_dt, recvieIAPPackage[packageIdx].to_dt);
                }

                // Product listeners are set for every slot, and the prefab-level policy and obtain
                // info listeners are set again on each pass.
                showItem.product[i].SetListenner(OnSelectIAP_ITEM);
                showItem.SetListenerPolicy(OnShowMsgPolicy);
                showItem.SetListenerBoxObtainInfo(ShowPopObtainInfo);

                i++;
            }

            // medalCount counts every "m" entry in the package list, and activeCount counts this
            // prefab's "m" products with remain_days above -1. Reaching that count hides the
            // prefab; when the server sends no "m" entries, this rule is skipped.
            if ( medalCount > 0 && activeCount >= medalCount ) {
                IsSoldOut = true;
            }

            if ( IsSoldOut ) {
                loadedPackage.Remove(showItem);
                DestroyImmediate(showItem.gameObject);
                continue;
            }

            // Parenting with worldPositionStays false keeps the prefab's local layout; the page
            // stays hidden until its toggle selects it.
            showItem.transform.SetParent(this.rootChild.transform, false);
            showItem.gameObject.SetActive(false);

            this.productsList.Add(showItem);
            ++loadedCount;

            // One frame per kept prefab spreads instantiation over several frames.
            yield return WaitSecond.EndOfFrame;
        }

        // 로딩된 상품들이 수정되었을셈. ( 이벤트 상품에 대해 남은 수량이 0 이거나, 해당 유저가 이 상품을 구매한 적이 있거나 )
        SetActivateMoveIdx(true, productsList.Count, delegate (int pIndex) {
            for ( int i = 0; i < productsList.Count; i++ ) {
                // Only the selected page stays active, e.g. selecting toggle 1 of 3 hides pages 0
                // and 2.
                productsList[i].gameObject.SetActive((pIndex == i));
            }

            // 현재 idx가 어떤번짼지 기억
            nowIdx = pIndex;
        });

        // A carousel with no pages left closes the screen.
        UISceneController.Instance.CompueteLoader(false, false);
        if ( loadedCount <= 0 ) {
            this.Exit();
        }

        yield return WaitSecond.EndOfFrame;

        // 에셋 세팅 완료후 띄우고
        SetActivateRoots(true);
        // Turning the first toggle on fires the page callback only if the value changes, so the
        // next line shows the first page directly as well.
        btnMoveIdx[0].isOn = true;
        productsList[0].gameObject.SetActive(true);

        btnArrowL.onClick.RemoveAllListeners();
        btnArrowR.onClick.RemoveAllListeners();

        // Arrows move by selecting the neighbouring toggle, so the toggle callback updates both
        // the visible page and nowIdx; with 3 pages and nowIdx 2 the right arrow does nothing.
        btnArrowL.onClick.AddListener(delegate () { if ( nowIdx > 0 ) btnMoveIdx[nowIdx - 1].isOn = true; });
        btnArrowR.onClick.AddListener(delegate () { if ( nowIdx < productsList.Count - 1 ) btnMoveIdx[nowIdx + 1].isOn = true; });
    }

    /// <summary>
    /// Builds the queue of packages shown one at a time, dropping those hidden for today, limited
    /// promotions and those whose medal products reach the medal count.
    /// </summary>
    IEnumerator LoadAssetNShowOnece () {
        List<UnityEngine.Object> loadedPackage = new List<UnityEngine.Object>();
        yield return this.StartCoroutine(
            ResourceManager.LoadPackageProducts(delegate (UnityEngine.Object[] pAssets) {
                loadedPackage = new List<UnityEngine.Object>(pAssets);
            })
        );

        if ( loadedPackage == null || loadedPackage.Count == 0 ) {
            UISceneController.Instance.CompueteLoader(false, false);
            this.Exit();
            yield break;
        }

        // Queue mode yields two frames here and leaves the hide-for-today toggle for DoShow to
        // show.
        productsQueu.Clear();
        yield return WaitSecond.EndOfFrame;
        yield return WaitSecond.EndOfFrame;

        // 메달 프로모션
        int medalCount = 0;
        for ( int i = 0; i < recvieIAPPackage.Count; i++ ) if ( recvieIAPPackage[i].prod_type.Equals(STR_M) ) {
                medalCount++;
            }

        loadedPackage.Sort((x, y) => x.name.CompareTo(y.name));

        int curCount = 0;
        for ( int x = 0; x < loadedPackage.Count; x++ ) {
            UIPacakgeProduct showItem = (Instantiate(loadedPackage[x]) as GameObject).GetComponent<UIPacakgeProduct>();
            bool IsSoldOut = true;     // 모두 구매
            bool IsLimited = false;
            int activeCount = 0;

            int curIndex = 0;
            while ( curIndex < showItem.product.Length ) {
                int idx = -1;   // 표시할 인앱 인덱스
                for ( int i = 0; i < recvieIAP.Count; i++ ) {
                    // An in-app entry matches only while it can still be bought: max_buy 3 with
                    // curr_buy 3, or max_buy 0, is passed over.
                    if ( recvieIAP[i].store_prod_id.Equals(showItem.product[curIndex].STORE_ID)
                        && recvieIAP[i].max_buy != recvieIAP[i].curr_buy
                        && recvieIAP[i].max_buy > 0 ) {
                        idx = i;
                        break;
                    }
                }

                int packageIdx = -1;
                for ( int i = 0; i < this.recvieIAPPackage.Count; i++ ) {
                    if ( this.recvieIAPPackage[i].store_prod_id.Equals(showItem.product[curIndex].STORE_ID) ) {
                        packageIdx = i;
                        break;
                    }
                }

                if ( idx >= 0 ) {
                    showItem.product[curIndex].SetPurchaseAmount(recvieIAP[idx].curr_buy, recvieIAP[idx].max_buy);
                    IsSoldOut = false;
                } else if ( packageIdx >= 0 ) {
                    switch ( recvieIAPPackage[packageIdx].prod_type ) {
                        case "m":       // 메달 프로모션
                            if ( recvieIAPPackage[packageIdx].remain_days > -1 ) {
                                ++activeCount;
                            }
                            break;
                        case "a":       // 아이템 프로모션
                        case "u":       // 영웅 프로모션
                        case "n":       // 신규 프로모션
                        case "t":       // 동커플 신규 유저
                            if ( recvieIAPPackage[packageIdx].curr_buy >= recvieIAPPackage[packageIdx].max_buy ) {
                                IsLimited = true;
                            }
                            break;
                        case "c":
                            if ( recvieIAPPackage[packageIdx].curr_buy >= recvieIAPPackage[packageIdx].max_buy ) {
                                IsLimited = true;
                            }

                            if ( NetManager.user.couple_seq < 1 ) {
                                IsLimited = true;
                            }
                            break;
                        default:
                            break;
                    }

                    IsSoldOut = false;
                    showItem.product[curIndex].SetPurchaseAmount(recvieIAPPackage[packageIdx].curr_buy, recvieIAPPackage[packageIdx].max_buy);
                } else {
                    // With no usable match the product slot is deactivated, and the in-app list is
                    // searched again without buy limits only to find a time window.
                    showItem.product[curIndex].DeActivate();
                    for ( int i = 0; i < recvieIAP.Count; i++ ) {
                        if ( recvieIAP[i].store_prod_id.Equals(showItem.product[curIndex].STORE_ID) ) {
                            idx = i;
                            break;
                        }
                    }
                    IsSoldOut = true;
                }

                // The time window comes from the in-app entry when one was found, otherwise from
                // the promotion entry, and is left unset when neither matched.
                if ( idx >= 0 ) {
                    showItem.SetTime(recvieIAP[idx].fr_dt, recvieIAP[idx].to_dt);
                } else if ( packageIdx >= 0 ) {
                    showItem.SetTime(recvieIAPPackage[packageIdx].fr_dt, recvieIAPPackage[packageIdx].to_dt);
                }

                showItem.SetListenerBoxObtainInfo(ShowPopObtainInfo);

                curIndex++;
            }

            // Uses the instance name from Instantiate, the same name PreventShowAdd stores when
            // the user hides a package for today.
            if ( IsPreventShow(showItem.name) ) {
                IsSoldOut = true;
            }

            if ( ( medalCount > 0 && activeCount >= medalCount ) || IsLimited ) {
                IsSoldOut = true;
            }

            if ( IsSoldOut ) {
                // Unlike the carousel, rejected prefabs are destroyed without touching
                // loadedPackage.
                DestroyImmediate(showItem.gameObject);
            } else {
                showItem.transform.SetParent(this.rootChild.transform, false);
                showItem.gameObject.SetActive(false);

                // Kept packages are queued in prefab name order, which is the order DoShow
                // presents them.
                this.productsQueu.Enqueue(showItem);
                ++curCount;
            }

            // One frame is yielded per prefab, whether it was kept or destroyed.
            yield return WaitSecond.EndOfFrame;
        }

        yield return WaitSecond.EndOfFrame;

        // 에셋 세팅 완료후 띄우고
        SetActivateRoots(true);
        btnActivate.onValueChanged.RemoveAllListeners();
        // Switching the toggle on hides the current package for today and moves on through OnHide.
        btnActivate.onValueChanged.AddListener(delegate (bool isOn) {
            if ( isOn ) {
                OnHide();
            }
        });

        UISceneController.Instance.CompueteLoader(false, false);
        // DoShow presents the first queued package; with an empty queue the screen closes.
        if ( curCount > 0 ) {
            DoShow();
        } else {
            this.Exit();
        }
    }

    /// <summary>
    /// Builds the roulette pages, keeping a prefab only if the server time is inside its start and
    /// end times, the user's level and vip are inside its ranges, and a server entry exists at the
    /// same index.
    /// </summary>
    IEnumerator LoadAssetRoulette () {
        List<UnityEngine.Object> loadedRoulette = new List<UnityEngine.Object>();
        yield return this.StartCoroutine(
            ResourceManager.LoadEventRoulette(delegate (UnityEngine.Object[] pAssets) {
                loadedRoulette = new List<UnityEngine.Object>(pAssets);
            })
        );

        if ( loadedRoulette == null || loadedRoulette.Count == 0 ) {
            UISceneController.Instance.CompueteLoader(false, false);
            this.Exit();
            yield break;
        }

        rouletteList.Clear();
        yield return WaitSecond.EndOfFrame;

        btnActivate.gameObject.SetActive(false);
        yield return WaitSecond.EndOfFrame;

        loadedRoulette.Sort((x, y) => x.name.CompareTo(y.name));

        int loadedCount = 0;
        for ( int x = 0; x < loadedRoulette.Count; x++ ) {
            UIEventRoulette showItem = (Instantiate(loadedRoulette[x]) as GameObject).GetComponent<UIEventRoulette>();

            DateTime startTime;
            // If either time string fails to parse, the time window check is skipped and the
            // prefab is kept on that count.
            bool isStartTimeVaild = DateTime.TryParse(showItem.startTime, out startTime);
            DateTime endTime;
            bool isEndVaild = DateTime.TryParse(showItem.endTime, out endTime);
            
            if ( isStartTimeVaild && isEndVaild ) {
                // Server time before the start or after the end drops the prefab; a time equal to
                // either bound keeps it.
                if ( DateTime.Compare(NetManager.ServerTime, startTime) < 0 ) {
                    loadedRoulette.Remove(showItem);
                    DestroyImmediate(showItem.gameObject);
                    continue;
                } else if ( DateTime.Compare(NetManager.ServerTime, endTime) > 0 ) {
                    loadedRoulette.Remove(showItem);
                    DestroyImmediate(showItem.gameObject);
                    continue;
                }
            }

            // Ranges are inclusive: level 10 with minLevel 10 and maxLevel 20 is kept.
            if( NetManager.user.lvl < showItem.minLevel || NetManager.user.lvl > showItem.maxLevel ) {
                loadedRoulette.Remove(showItem);
                DestroyImmediate(showItem.gameObject);
                continue;
            }

            if( NetManager.user.vip < showItem.minVipLevel || NetManager.user.vip > showItem.maxVipLevel ) {
                loadedRoulette.Remove(showItem);
                DestroyImmediate(showItem.gameObject);
                continue;
            }

            // The x-th sorted prefab is paired with the x-th server entry, so prefabs beyond the
            // server list's length are dropped.
            if ( x >= this.recvieRouletteList.Count ) {
                loadedRoulette.Remove(showItem);
                DestroyImmediate(showItem.gameObject);
                continue;
            }

            // The server's roulette_type number is cast to the prefab's ACTION enum without a
            // range check.
            int idx = this.recvieRouletteList[x].roulette_type;
            showItem.SetListenerPolicy(this, (UIEventRoulette.ROULETTE_TYPES.ACTION)idx, recvieRouletteList[x], ShowPopObtainInfo);

            showItem.transform.SetParent(this.rootChild.transform, false);
            showItem.gameObject.SetActive(false);

            this.rouletteList.Add(showItem);
            ++loadedCount;

            yield return WaitSecond.EndOfFrame;
        }

        SetActivateMoveIdx(true, rouletteList.Count, delegate (int pIndex) {
            for ( int i = 0; i < rouletteList.Count; i++ ) {
                rouletteList[i].gameObject.SetActive((pIndex == i));
            }

            // 현재 idx가 어떤번짼지 기억
            nowIdx = pIndex;
        });

        UISceneController.Instance.CompueteLoader(false, false);
        // A roulette carousel with no pages left closes the screen.
        if ( loadedCount <= 0 ) {
            this.Exit();
        }

        yield return WaitSecond.EndOfFrame;

        // 에셋 세팅 완료후 띄우고
        SetActivateRoots(true);
        // As in the package carousel, the first page is also shown directly in case the toggle was
        // already on and fires no change.
        btnMoveIdx[0].isOn = true;
        rouletteList[0].gameObject.SetActive(true);

        btnArrowL.onClick.RemoveAllListeners();
        btnArrowR.onClick.RemoveAllListeners();

        btnArrowL.onClick.AddListener(delegate () { if ( nowIdx > 0 ) btnMoveIdx[nowIdx - 1].isOn = true; });
        btnArrowR.onClick.AddListener(delegate () { if ( nowIdx < rouletteList.Count - 1 ) btnMoveIdx[nowIdx + 1].isOn = true; });
    }
    #endregion SCENE CONTROL NETWORK

    #region Plus Store
    /// <summary>
    /// Instantiates the UI/PlusStore prefab from Resources under rootChild, shows the roots, waits
    /// one frame and then passes in listeners and data.
    /// </summary>
    IEnumerator LoadPlusStore (PlusStoreInfo pPlusStoreInfo, ObtainObj pBasicProduct, List<PlusProduct> pPlusList) {
        // Create
        UIPlusStore item = Instantiate(UnityEngine.Resources.Load<GameObject>("UI/PlusStore")).GetComponent<UIPlusStore>();
        item.gameObject.SetActive(true);
        item.transform.SetParent(this.rootChild.transform, false);

        SetActivateRoots(true);
        yield return WaitSecond.EndOfFrame;

        // Init
        item.SetListeners(
            delegate (string pPlusId, string pStoreProdId, int pPrice) {
                // The -1 and the plus id are passed straight to DoIAPObsanor to tell a plus-store
                // purchase apart from a package purchase.
                this.iapModule.DoIAPObsanor(BuildConfiguration.BUILD_TARGET_STORE, pStoreProdId, pPrice, -1, pPlusId);
            },
            this.ShowPopObtainInfo,
            delegate (Boolean pIsActive) {
                // The plus store's loading state drives the loader, the back lock and the input
                // blocker together.
                this.loader.SetActive(pIsActive);

                UISceneController.Instance.IsAllowMoveBack = !pIsActive;
                this.SetBlocker(pIsActive);
            }
        );
        // The alert box is shared with the plus store so its messages use this screen's alert.
        item.InitData(pPlusStoreInfo, pBasicProduct, pPlusList, this.alert);

        // After a completed purchase the plus product list is refreshed in place instead of
        // rebuilding the store.
        this.iapModule.SetIAPObsanorCompleteListener(delegate (int pVipNowLev, int pVipChgLev, int rReal, int rBonus) {
            item.RefreshPlusProductList();
        });
    }
    #endregion

    #region MOVEGASHMETHODS
    void OnHide () {
        // A hide is recorded only when the toggle is on; the exit button reaches here with it off
        // and just advances.
        if ( btnActivate.isOn && current != null ) {
            PreventShowAdd(current.name);
        }

        DoShow();
    }

    void DoShow () {
        // Running out of queued packages closes the screen.
        if ( productsQueu.Count <= 0 ) {
            Exit();
            return;
        }

        // Only one package is active at a time: the previous one is hidden before the next is
        // taken.
        if ( current != null ) current.gameObject.SetActive(false);
        current = productsQueu.Dequeue();
        current.gameObject.SetActive(true);
        btnActivate.gameObject.SetActive(true);
        // The reset to off does not trigger OnHide, since the toggle listener acts only on true.
        btnActivate.isOn = false;


        for ( int i = 0; i < current.product.Length; i++ ) {
            // The policy listener is on the package itself and is set again for each product slot.
            current.product[i].SetListenner(OnSelectIAP_ITEM);
            current.SetListenerPolicy(OnShowMsgPolicy);
        }
    }

    void OnSelectIAP_ITEM (UIPacakgeProduct.PACKAGE_PRODUCTS.ACTION pAction, string pProductID, BuildConfiguration.StoreType pStore, float pPrice, Action pRecive = null) {
        switch ( pAction ) {
            case UIPacakgeProduct.PACKAGE_PRODUCTS.ACTION.PURCHASE: {
                    // The completion listener is set before the purchase starts so it is in place
                    // when the purchase finishes.
                    this.iapModule.SetIAPObsanorCompleteListener(delegate (int rNowVipLev, int rChgVipLev, int rReal, int rBonus) {
                        CustomEventManager.DispatchEvent(CustomEvt.UPDATE_BADGE_OBJECT);
                        if ( pRecive != null ) pRecive();
                    });

                    // -1 is passed here, the same value the plus store passes in this position.
                    iapModule.DoIAPObsanor(pStore, pProductID, pPrice, -1);
                }
                break;
            case UIPacakgeProduct.PACKAGE_PRODUCTS.ACTION.MOVE_RUBY_STORE: {
                    // The store tab actions open other store screens and leave this one as it is.
                    UISceneController.Instance.SpwanStoreIAP(UIStore.IAP.RUBY);
                }
                break;
            case UIPacakgeProduct.PACKAGE_PRODUCTS.ACTION.MOVE_MONTHLY_PACKAGE_STORE: {
                    UISceneController.Instance.SpwanStoreIAP(UIStore.IAP.MONTHLY);
                }
                break;
            case UIPacakgeProduct.PACKAGE_PRODUCTS.ACTION.MOVE_GROWTH_PACKAGE_STORE: {
                    UISceneController.Instance.SpwanStoreIAP(UIStore.IAP.GROWTH);
                }
                break;
            default:
                break;
        }
    }

    void SetActivateRoots (bool pActivate) {
        int i = 0;
        while ( i < roots.Length ) {
            roots[i].SetActive(pActivate);
            i++;
        }
    }


    /// <summary>
    /// Toggles from index pLen onward are hidden, e.g. pLen 2 with 5 toggles shows only the first
    /// 2.
    /// </summary>
    void SetActivateMoveIdx (bool pActivate, int pLen = 0, Action<int> pCallback = null) {
        for ( int i = 0; i < btnMoveIdx.Length; i++ ) {
            // A copy per pass gives each closure its own index; the callback fires only when its
            // toggle turns on.
            int capture = i;
            bool isActive = pActivate && capture < pLen;

            btnMoveIdx[capture].gameObject.SetActive(isActive);
            btnMoveIdx[capture].onValueChanged.AddListener(delegate (bool pResult) {
                if ( pCallback != null && pResult ) {
                    pCallback(capture);
                }
            });
        }
    }

    void SetActivateHolder (bool pActivate) {
        holder.SetActive(pActivate);
    }

    #endregion

    #region PACKAGE_ACTIVATE_INTERFACE
    /// <summary>
    /// One PlayerPrefs entry holds every hidden-for-today package as a map from name to the time it
    /// may show again.
    /// </summary>
    static string PREFS_KEY = "UIPackage";
    /// <summary>
    /// 지정한 이벤트가 Activate 되도록 PlayerPrefs 를 변경합니다
    /// </summary>
    public void PreventShowAdd (string pKey) {
        // Same next-midnight rule as the plus store toggle, e.g. 14:35 on the 3rd gives 00:00 on
        // the 4th.
        DateTime dt = NetManager.ServerTime;
        dt = dt.AddDays(1);
        dt = dt.AddHours(-dt.Hour);
        dt = dt.AddMinutes(-dt.Minute);

        Dictionary<string, DateTime> dtList = this.GetSerialize();
        // Hiding the same package again replaces its stored time.
        if ( dtList.ContainsKey(pKey) ) {
            dtList[pKey] = dt;
        } else {
            dtList.Add(pKey, dt);
        }
        PlayerPrefsSerializer.Serialize(PREFS_KEY, dtList);
    }
    /// <summary>
    /// 지정한 이벤트를 보여줘야 하는지를 반환합니다.
    /// </summary>
    public bool IsPreventShow (string pKey) {
        // The end time and today are compared by date only. An entry saved yesterday for
        // midnight tonight shows again from today on.
        DateTime dt = NetManager.ServerTime;
        // Hours and minutes are dropped, but only the date part is compared below.
        dt = dt.AddHours(-dt.Hour);
        dt = dt.AddMinutes(-dt.Minute);

        Dictionary<string, DateTime> dtList = this.GetSerialize();
        if ( dtList.ContainsKey(pKey) ) {
            // On the 3rd, an entry for the 4th keeps the package hidden; once the date is reached
            // the entry is removed and saved back.
            if ( dtList[pKey].Date <= dt.Date ) {
                dtList.Remove(pKey);
                PlayerPrefsSerializer.Serialize(PREFS_KEY, dtList);
                return false;
            } else {
                return true;
            }
        } else {
            return false;
        }
    }

    private Dictionary<string, DateTime> GetSerialize () {
        // A missing or unreadable entry yields an empty map, so callers can add to it without a
        // null check.
        Dictionary<string, DateTime> sel = PlayerPrefsSerializer.DeSerialize<Dictionary<string, DateTime>>(PREFS_KEY);
        return sel != null ? sel : new Dictionary<string, DateTime>();
    }
    #endregion PACKAGE_ACTIVATE_INTERFACE

    void Exit () {
        if ( rouletteList != null ) {
            if ( rouletteList.Count > 0 ) {
                // The smallest buy_qty among the loaded roulettes decides the main screen's
                // roulette badge: it is set when the user's monetary.to reaches that amount.
                int winVal = rouletteList.Min(x => x.getRouletteInfo().buy_qty);
                // The badge is updated only when the current scene has a MainUIDefault component.
                if ( UISceneController.Instance.current.GetComponent<MainUIDefault>() != null ) {
                    UISceneController.Instance.current.GetComponent<MainUIDefault>().eleBadge.UpdateEventRouletteNew(NetManager.monetary.to >= winVal);
                }
            }
        }
        FirebaseLogEvnet.Instance.FirebaseLogEvent("SPECIAL_PACKAGE_CLOES_BUTTON_TOUCH");
        // Destroying immediately removes this screen, its children and the coroutines running on
        // it.
        DestroyImmediate(this.gameObject);
    }
}
