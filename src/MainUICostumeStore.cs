/*
 * Runs an in-game costume shop screen. It builds a catalogue of purchasable items from the static
 * tables (costumes, pets, DJ boxes, emoticons, motions), a list of what the user owns, and badge
 * and surprise-sale lists from server product data. It then filters these into a scrolling grid by
 * a top tab (my items, female, male) and a sub-tab. OnEnter resets state, wires buttons and events
 * through SetInteraction and prepares the avatar preview. Tab clicks run UpdateTab, which ends in
 * UpdateSubTab; that calls UpdateGrid to filter the lists and waits for the grid to load. On
 * leaving, OnPrevLeave switches back to the user's own avatar and offers to save changed outfits
 * before the base leave runs.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using GameLib;
using NetData = GameLib.NetData;

public class MainUICostumeStore : GameLib.UIBaseState
{
    public GameObject objOverlap;
    public GameObject objGrid;
    public RectTransform rtTabs;
    public Image[] imgTabs;
    public Text[] txtTabs;
    public GameObject[] objTabEfts;
    public GameObject objEmpty;
    public GameObject objFound;
    public GameObject objFoundCancel;
    public GameObject objPanelSurprise;
    public GameObject objEmptySurprise;
    public RectTransform rtranHighLight;
    public Button[] btnTabs;
    public Button[] btnSubTabs;
    public Button btnEquipItems;
    public Button btnResetAvatar;
    public Button btnMyCoordi;
    public Button btnHelp;
    public Button btnFind;
    public Button btnSurprise;
    public ExtendScrollShopItem grids;
    public ExtendAvatarStore avatarViewer;
    public UIBaseState prevePage;
    public Dropdown dropDown;
    public NInputFieldCtrl findInput;
    public AvatarBackground avatarBg;

    /// <summary>
    /// Set true only at the end of UpdateMyItemList. While it is false, UpdateTab waits frame by
    /// frame and InitilizeItemList is allowed to rebuild the catalogue.
    /// </summary>
    private bool bInitialize = false;
    /// <summary>
    /// True while UpdateSubTab is building a grid. Any non-forced tab or sub-tab click that arrives
    /// meanwhile is ignored.
    /// </summary>
    private bool bInitGrid = false;
    /// <summary>
    /// Cleared on each OnEnter and set once a grid finishes loading. The first forced sub-tab
    /// update after entering therefore leaves the avatar mode that AvatarInit set.
    /// </summary>
    private bool bEnterInit = false;

    private Tab nowTab = Tab.FEMALE;
    /// <summary>
    /// Derived from the user's gender in OnEnter. It decides which gender tab shows the user's own
    /// surprise sale and which one shows the couple list.
    /// </summary>
    private Tab myGenderTab = Tab.FEMALE;
    private ShopHelper.StoreSubTab nowSubTab = ShopHelper.StoreSubTab.w;
    private ShopHelper.SortType nowSortType = ShopHelper.SortType.Normal;

    /// <summary>
    /// Catalogue of purchasable items keyed by item ID across all item kinds. Server badge and sale
    /// IDs are matched against these keys, and an ID with no entry here is dropped.
    /// </summary>
    private Dictionary<string, ShopHelper.CostumeShopParam> itemList = new Dictionary<string, ShopHelper.CostumeShopParam>();
    /// <summary>
    /// Owned, unexpired items rebuilt by UpdateMyItemList; the MY tab reads only this list.
    /// </summary>
    private List<ShopHelper.CostumeShopParam> myItemList = new List<ShopHelper.CostumeShopParam>();
    private List<ShopHelper.CostumeShopParam> newItemList = new List<ShopHelper.CostumeShopParam>();
    private List<ShopHelper.CostumeShopParam> hotItemList = new List<ShopHelper.CostumeShopParam>();
    /// <summary>
    /// Filled from the server's surprise and couple-surprise product lists. UpdateGrid shows the
    /// first on the user's own gender tab and the second on the other gender tab.
    /// </summary>
    private List<ShopHelper.CostumeShopParam> surpriseItemList = new List<ShopHelper.CostumeShopParam>();
    private List<ShopHelper.CostumeShopParam> surpriseCoupleItemList = new List<ShopHelper.CostumeShopParam>();
    /// <summary>
    /// True when the last UpdateGrid found nothing to show. ActivePage reads it, and so does the
    /// load-wait loop in UpdateSubTab, which would otherwise wait for a grid that is never filled.
    /// </summary>
    private bool bEmptyGrid = false;
    /// <summary>
    /// True while a search filter is applied to the grid; it switches the find button between its
    /// search object and its cancel object.
    /// </summary>
    private bool bFound = false;
    private string strFind = string.Empty;
    /// <summary>
    /// True only when both the user's couple sequence and the partner's user sequence are positive.
    /// It lets the surprise sub-tab appear on the other gender tab.
    /// </summary>
    private bool bCouple = false;

    /// <summary>
    /// Part of the last item equipped through OnEquipItem. On sub-tabs at or before r,
    /// UpdateAvtarMode uses it to choose the avatar view mode.
    /// </summary>
    private UIHelper.PartsCostume prevEquipCostume = UIHelper.PartsCostume.w;


    public delegate void OnBuyItemCallback(ShopHelper.CostumeShopParam pShopItem);
    public delegate void OnSelectItemCallback(ShopHelper.CostumeShopParam pShopItem);
    public delegate void OnShowItemInfoCallback(ShopHelper.CostumeShopParam pShopItem);
    /// <summary>
    /// Order matters here. Button index i is cast to Tab, and the tab images are matched against
    /// (int)nowTab. The first letter of FEMALE or MALE, in lower case, is compared with gender
    /// strings.
    /// </summary>
    public enum Tab
    {
        MY,
        FEMALE,
        MALE
    }
    /// <summary>
    /// When the page object is disabled, the named coroutines are asked to stop. The catalogue is
    /// then ensured and the owned and server lists are rebuilt, so the next visit starts from
    /// current data.
    /// </summary>
    protected override void OnDisable()
    {
        StopCoroutine("UpdateTab");
        StopCoroutine("UpdateSubTab");
        StopCoroutine("DoPrevLeaveProcess");
        InitilizeItemList();
        UpdateMyItemList();
    }

    public override void OnEnter()
    {
        bool hasCostume = true;

        // The loader is switched on here; it is switched off at the end of UpdateSubTab once a
        // grid has loaded or proved empty.
        UISceneController.Instance.CompueteLoader(true);

        // hasCostume stays true when this tutorial phase is already done, so the page then opens
        // on the surprise sub-tab. It becomes false only when the phase is pending and the costume
        // inventory is empty; the tutorial is shown and the page opens on w.
        if (GameConfiguration.Instance.IsTutoComplete(TutorialMgr.Phase.A4) == false)
        {
            hasCostume = NetManager.invenCostume.CostumesList.Count != 0;
            if (hasCostume == false)
            {
                UISceneController.Instance.Tutorial.Show(DEFINE_PAGE, false);
            }
            else
            {
                GameConfiguration.Instance.SetTutoProgress((int)TutorialMgr.Phase.A4, true);
            }
        }

        preve = prevState;
        SetInteraction();

        myGenderTab = (NetManager.user.GetGender().Equals("m")) ? Tab.MALE : Tab.FEMALE;
        bCouple = (NetManager.user.couple_seq > 0 && NetManager.coupleUser.user_seq > 0);

        // The page starts on the user's own gender tab. Tab scroll, search text and search state
        // are reset so UpdateSubTab does not reapply an old search.
        nowTab = myGenderTab;
        nowSubTab = (hasCostume) ? ShopHelper.StoreSubTab.s : ShopHelper.StoreSubTab.w;
        rtTabs.anchoredPosition = Vector2.zero;
        findInput.text = string.Empty;

        strFind = string.Empty;
        bFound = false;
        bEnterInit = false;

        UpdateFindBtn();

        dropDown.Hide();

        gameObject.SetActive(true);
        objOverlap.SetActive(true);

        dropDown.Hide();
        AvatarInit();
    }

    /// <summary>
    /// Listeners are removed by key so the lambdas registered in SetInteraction don't fire while
    /// the page is hidden; the next OnEnter registers them again.
    /// </summary>
    public override void OnLeave()
    {
        RemoveCustomEvent();
        avatarViewer.OnLeave();
        objOverlap.SetActive(false);
        gameObject.SetActive(false);
    }

    private void RegisterCustomEvent()
    {
        // Each listener unpacks its args array by position and casts it. Dispatchers must send
        // exactly these types in this order; EQUIP_COSTUME, for example, expects bool, bool,
        // CostumeShopParam, bool.
        CustomEventManager.AddEventListener(CustomEvt.ACTIVE_COSTUME_PAGE, args => { ActivePage((bool)args[0]); });
        CustomEventManager.AddEventListener(CustomEvt.REFRESH_OWN_COSTUME_LIST, args => { UpdateTabEnforce(); });
        CustomEventManager.AddEventListener(CustomEvt.EQUIP_ALL_COSTUME, args => { List<string> itemList = (List<string>)args[0]; OnEquipItemList(itemList); UpdateSelectID(nowSubTab.ToString()); });
        CustomEventManager.AddEventListener(CustomEvt.EQUIP_COSTUME, args => { bool pEquip = (bool)args[0]; bool pPlaySound = (bool)args[1]; ShopHelper.CostumeShopParam pParam = (ShopHelper.CostumeShopParam)args[2]; bool pUpdateGrid = (bool)args[3]; OnEquipItem(pEquip, pPlaySound, pParam, pUpdateGrid); });
    }

    private void RemoveCustomEvent()
    {
        CustomEventManager.RemoveKey(CustomEvt.ACTIVE_COSTUME_PAGE);
        CustomEventManager.RemoveKey(CustomEvt.REFRESH_OWN_COSTUME_LIST);
        CustomEventManager.RemoveKey(CustomEvt.EQUIP_ALL_COSTUME);
        CustomEventManager.RemoveKey(CustomEvt.EQUIP_COSTUME);
    }

    /// <summary>
    /// Runs on every OnEnter. Each onClick is cleared with RemoveAllListeners before a handler is
    /// added, so repeated visits don't stack handlers.
    /// </summary>
    private void SetInteraction()
    {
        RegisterCustomEvent();

        int i = 0;

        for (i = 0; i < btnTabs.Length; i++)
        {
            // Copying the index into a local on each pass gives each closure its own tab value;
            // button i must stand for the Tab value i.
            Tab tab = (Tab)i;

            btnTabs[i].onClick.RemoveAllListeners();
            btnTabs[i].onClick.AddListener(() => { StartCoroutine(UpdateTab(tab)); });
        }

        i = 0;

        while (i < btnSubTabs.Length)
        {
            // Same per-pass copy for sub-tabs. btnSubTabs must follow the StoreSubTab order,
            // because UpdateSubTabStatus also compares the button index with (int)nowSubTab.
            ShopHelper.StoreSubTab subTab = (ShopHelper.StoreSubTab)i;

            btnSubTabs[i].onClick.RemoveAllListeners();
            btnSubTabs[i].onClick.AddListener(() => { StartCoroutine(UpdateSubTab(subTab)); });
            ++i;
        }

        // When the iOS option is on, the help button is hidden and left without a click handler.
        bool operatetype = NetManager.EnableIOSOption;
        btnHelp.gameObject.SetActive(!operatetype);
        if (!operatetype)
        {
            btnHelp.onClick.RemoveAllListeners();
            btnHelp.onClick.AddListener(() =>
            {
                PopMainGuide pop = SingletonWithMono<PopupManager>.Instance.OpenPopup<PopMainGuide>();
                pop.ChangeGuideType(TheGuide.GUIDETYPE.SHOP);
            });
        }

        btnMyCoordi.onClick.RemoveAllListeners();
        btnMyCoordi.onClick.AddListener(() => { OpenPopupMyCoordi(); });
        btnResetAvatar.onClick.RemoveAllListeners();
        btnResetAvatar.onClick.AddListener(() => { avatarViewer.ResetCosutme(); UpdateSelectID(nowSubTab.ToString()); });
        btnEquipItems.onClick.RemoveAllListeners();
        btnEquipItems.onClick.AddListener(() =>
        {
            // Collects the preview's equipped item IDs and keeps those that have a catalogue
            // entry. It then opens the batch purchase popup on its cart tab with that selection.
            List<string> setItemList = avatarViewer.GetEquipItemList(true);
            List<ShopHelper.CostumeShopParam> selectSet = new List<ShopHelper.CostumeShopParam>();
            for(int itemIdx = 0; itemIdx < setItemList.Count; ++itemIdx)
            {
                var preset = itemList.GetValue(setItemList[itemIdx]);
                if (preset != null)
                    selectSet.Add(preset);
            }

            var pop = SingletonWithMono<PopupManager>.Instance.OpenPopup<PopBatchPurchase>();
            pop.InitData(PopBatchPurchase.CallType.Page, PopBatchPurchase.Tab.Cart, -1, selectSet);
        });

        dropDown.ClearOptions();
        var list = new List<string>();

        // Builds five sort options from UI text keys made from PREFIX_SORT_STR and the index.
        // SortList casts the chosen index straight to SortType, so option 2 becomes SortType value
        // 2; the labels must follow that enum's order.
        for (int sortIdx = 0; sortIdx < 5; ++sortIdx)
        {
            var itemType = sortIdx;

            var nameKey = string.Format(ShopHelper.PREFIX_SORT_STR, itemType);
            list.Add(NetTable.GetUITxt(nameKey));
        }

        dropDown.AddOptions(list);
        dropDown.onValueChanged.RemoveAllListeners();
        dropDown.onValueChanged.AddListener(SortList);

        // Runs when text entry completes. An unchanged string is ignored; otherwise the grid
        // scrolls to the top and is filtered, with the second FindList argument false when the
        // string is empty.
        findInput.SetCompleteTextListenner(str =>
        {
            if (strFind.Equals(str))
                return;
            strFind = str;

            ResetGridPos();
            bFound = grids.FindList(str, string.IsNullOrEmpty(strFind) == false);

            UpdateFindBtn();
        });

        btnFind.onClick.RemoveAllListeners();
        // When a search is active the button acts as cancel: it clears the filter, the stored text
        // and the input. Otherwise it applies the current input text, doing nothing if that text
        // equals the search already applied.
        btnFind.onClick.AddListener(() =>
        {
            if (bFound == true)
            {
                if (string.IsNullOrEmpty(strFind))
                    return;

                strFind = string.Empty;
                bFound = grids.FindList(string.Empty, true);
                findInput.text = string.Empty;
            }
            else
            {
                if (strFind.Equals(findInput.text) == true)
                    return;

                strFind = findInput.text;

                bFound = grids.FindList(findInput.text, string.IsNullOrEmpty(strFind) == false);
            }
            UpdateFindBtn();
        });

        btnSurprise.onClick.RemoveAllListeners();
        btnSurprise.onClick.AddListener(() => { OnSurpriseRefresh(); });
    }

    private void OpenPopupMyCoordi()
    {
        List<string> equipItemList = avatarViewer.GetEquipItemList(false);
        PopMyCoordi pop = SingletonWithMono<PopupManager>.Instance.OpenPopup<PopMyCoordi>();
        pop.InitData(equipItemList);
    }

    private void UpdateFindBtn()
    {
        objFound.SetActive(!bFound);
        objFoundCancel.SetActive(bFound);
    }

    private void ResetGridPos()
    {
        grids.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
    }

    private void SortList(int pIdx)
    {
        nowSortType = (ShopHelper.SortType)pIdx;
        grids.SortList(nowSortType);
    }

    /// <summary>
    /// Reads the surprise-sale counters and returns without any prompt when the current count is
    /// zero. Otherwise it asks for confirmation, with the three counts filled into the message.
    /// </summary>
    private void OnSurpriseRefresh()
    {
        int pNowCnt = 0;
        int pBuyCnt = 0;
        int pMaxCnt = 0;

        ShopHelper.GetSurpriseSaleInfo(out pNowCnt, out pBuyCnt, out pMaxCnt);

        var comment = string.Format(NetTable.GetUITxt("sshop_pop"), pNowCnt, pBuyCnt, pMaxCnt);

        if (pNowCnt == 0)
            return;

        UISceneController.Instance.AlertBox(AlertBox.AlertParam.alertParam_selectable_700_400.SetContents(comment), (pSelect) =>
        {
            if (pSelect != AlertBox.UserSelect.OK)
                return;

            UISceneController.Instance.TCPLoader(true);
            // On success the server's new counts and list are stored and the current tab is
            // reloaded with owned items refreshed. This happens even when the remaining count has
            // reached zero, in which case an extra alert is shown first. ERROR_SURPRISEDISCOUNT_09
            // offers the ruby store; any other error shows its system text.
            NetManager.CostumeSurpriseProductsRefresh((errCode, pSurpriseBuyCnt, pSurpriseNowCnt, pSurpriseList) =>
            {
                UISceneController.Instance.TCPLoader(false);

                if (errCode == NetManager.ErrorCode.OK)
                {
                    var isZero = pSurpriseNowCnt <= 0;

                    if(isZero == true)
                        UISceneController.Instance.AlertBox(AlertBox.AlertParam.alertParam_confirm_700_400.SetContentsByUIKey("sshop_error"));

                    CustomEventManager.DispatchEvent(CustomEvt.REFRESH_PROFILE);
                    ShopHelper.SetSurpriseProductList(pSurpriseBuyCnt, pSurpriseNowCnt, pSurpriseList, isZero);
                    StartCoroutine(UpdateTab(nowTab, true, true));
                }
                else if (errCode == NetManager.ErrorCode.ERROR_SURPRISEDISCOUNT_09)
                {
                    UISceneController.Instance.AlertBox(AlertBox.AlertParam.alertParam_selectable_700_400.SetContentsByUIKey("ruby_lack"), (alertResult) =>
                    {
                        if (alertResult == AlertBox.UserSelect.OK)
                            UISceneController.Instance.SpwanStoreIAP(UIStore.IAP.RUBY);
                    });
                }
                else
                {
                    UISceneController.Instance.AlertBox(AlertBox.AlertParam.alertParam_confirm_700_400.SetContentsBySystemKey(errCode.ToString()));
                }
            });
        });
    }

    /// <summary>
    /// Does its work only while bInitialize is false. Each item kind is added under its ID when
    /// IsBuyAbleItem accepts its view. Dictionary.Add throws on a repeated key, so IDs must be
    /// unique across all five tables.
    /// </summary>
    private void InitilizeItemList()
    {
        if (bInitialize == true)
            return;

        itemList.Clear();

        var costumes = NetTable.GetAvatarCostumeList();
        for (int i = 0; i < costumes.Count; ++i)
        {
            if(ShopHelper.IsBuyAbleItem(costumes[i].view))
                itemList.Add(costumes[i].ID, new ShopHelper.CostumeShopParam(costumes[i]));
        }

        var petList = NetTable.GetPetParamDictionary();
        foreach (var petPair in petList)
        {
            PetParam petParam = petPair.Value;
            if (ShopHelper.IsBuyAbleItem(petParam.view) == false)
                continue;

            // A license product is kept only when IsSellLicenseProduct reports it as on sale;
            // non-license pets pass this check unconditionally.
            var isLicense = ShopHelper.IsLicenseProduct(petParam.view);
            var isSellPet = ShopHelper.IsSellLicenseProduct(petParam.pet_id); 

            // 안판매하는 펫이면 패스
            if(isLicense == true)
            {
                if (isLicense == true && isSellPet == false)
                    continue;
            }

            itemList.Add(petParam.ID, new ShopHelper.CostumeShopParam(petParam));
        }

        var djboxList = NetTable.djboxList;
        for (int i = 0; i < djboxList.Count; i++)
        {
            if (ShopHelper.IsBuyAbleItem(djboxList[i].view) == true)
            {
                // DJ boxes follow the same license rule as pets, checked against djbox_id.
                bool isLicense = ShopHelper.IsLicenseProduct(djboxList[i].view);
                bool isSellPet = ShopHelper.IsSellLicenseProduct(djboxList[i].djbox_id);

                //라이센스인 상품이고 판매여부가 false인 경우
                if (isLicense == true)
                {
                    if (isLicense == true && isSellPet == false)
                        continue;
                }

                itemList.Add(djboxList[i].ID, new ShopHelper.CostumeShopParam(djboxList[i]));
            }
        }

        var emoticons = NetTable.GetEmoticonList();
        for (int i = 0; i < emoticons.Count; ++i)
        {
            var emoticon = emoticons[i];
            if (ShopHelper.IsBuyAbleItem(emoticon.view))
                itemList.Add(emoticon.ID, new ShopHelper.CostumeShopParam(emoticon));
        }

        var motion = NetTable.GetMotionList();
        for (int i = 0; i < motion.Count; ++i)
        {
            var m = motion[i];
            if (ShopHelper.IsBuyAbleItem(m.view))
                itemList.Add(m.ID, new ShopHelper.CostumeShopParam(m));
        }
    }

    /// <summary>
    /// Merges five server product lists into one flag set per item ID. The first time an ID appears
    /// its ManageBadge is created; later appearances add a type through SetInfo, so one item can
    /// carry a badge and be in a surprise sale at once.
    /// </summary>
    private void UpdateServerProuctList()
    {
        newItemList.Clear();
        hotItemList.Clear();
        surpriseItemList.Clear();
        surpriseCoupleItemList.Clear();

        var dic = new Dictionary<string, NetData.BadgeSaleInfo.ManageBadge>();

        var costumes = ShopHelper.ProductList;
        {
            Action<NetData.CostumeProduct> forAction = (item) =>
            {
                SetBadgeInfo(ref dic, item.costume_id, NetData.BadgeSaleInfo.ManageType.Badge);
            };
            costumes.ListEvent(forAction);
        }

        var pets = ShopHelper.LicProductList;
        {
            Action<NetData.LicenseProduct> forAction = (item) =>
            {
                SetBadgeInfo(ref dic, item.costume_id, NetData.BadgeSaleInfo.ManageType.Badge);
            };
            pets.ListEvent(forAction);
        }

        var brands = ShopHelper.BrandProductList;
        {
            Action<NetData.BrandProduct> forAction = (item) =>
            {
                SetBadgeInfo(ref dic, item.costume_id, NetData.BadgeSaleInfo.ManageType.Badge);
            };
            brands.ListEvent(forAction);
        }

        var surprise = ShopHelper.SurpriseProductList;
        {
            Action<NetData.SurpriseShopProduct> forAction = (item) =>
            {
                SetBadgeInfo(ref dic, item.costumeId, NetData.BadgeSaleInfo.ManageType.Surprise);
            };
            surprise.ListEvent(forAction);
        }

        var surpriseCouple = ShopHelper.SurpriseCoupleProductList;
        {
            Action<NetData.SurpriseShopProduct> forAction = (item) =>
            {
                SetBadgeInfo(ref dic, item.costumeId, NetData.BadgeSaleInfo.ManageType.SurpriseCouple);
            };
            surpriseCouple.ListEvent(forAction);
        }


        // Each flagged ID found in the catalogue is routed to the new or hot list and to either
        // surprise list. One item can land in several lists.
        var badgeList = dic.ToList();
        for (int i = 0; i < badgeList.Count; i++)
        {
            ShopHelper.CostumeShopParam item = itemList.GetValue(badgeList[i].Key);
            if (item == null)
                continue;

            var info = badgeList[i].Value;
            if (info.isBadge)
            {
                AddBadgeList(item);
            }

            if (info.isSurprise)
            {
                surpriseItemList.Add(item);
            }

            if (info.isSurpriseCouple)
            {
                surpriseCoupleItemList.Add(item);
            }
        }

        // On the very first build this runs before bInitialize is set, so catalogue items refresh
        // their badge and sale info only on later rebuilds.
        if (bInitialize)
        {
            var itemValues = itemList.Values.ToList();
            for (int i = 0; i < itemValues.Count; i++)
            {
                itemValues[i].UpdateBadgeAndSaleInfo();
            }
        }
    }

    private void SetBadgeInfo(ref Dictionary<string, NetData.BadgeSaleInfo.ManageBadge> pDic, string id, NetData.BadgeSaleInfo.ManageType pType)
    {
        if (!pDic.CheckKey(id))
        {
            pDic.Add(id, new NetData.BadgeSaleInfo.ManageBadge(pType));
        }
        else
        {
            pDic[id].SetInfo(pType);
        }
    }

    /// <summary>
    /// Only n and h badges are routed. An item flagged isBadge with any other badge type ends up in
    /// neither list.
    /// </summary>
    private void AddBadgeList(ShopHelper.CostumeShopParam pParam)
    {
        ShopHelper.BadgeType badgeType = pParam.badgeType;

        if (badgeType == ShopHelper.BadgeType.n)
        {
            newItemList.Add(pParam);
        }
        else if (badgeType == ShopHelper.BadgeType.h)
        {
            hotItemList.Add(pParam);
        }
    }

    /// <summary>
    /// Builds the owned list from six inventory lists. An expiry string that fails to parse counts
    /// as no expiry; a parsed one is kept while it is at or after server time. Entries with no
    /// param are skipped. bInitialize is set at the end, which releases UpdateTab's wait.
    /// </summary>
    private void UpdateMyItemList()
    {
        if(bInitialize == false)
            InitilizeItemList();

        UpdateServerProuctList();

        myItemList.Clear();

        var costumeList = NetManager.invenCostume.CostumesList;
        for (int i = 0; i < costumeList.Count; ++i)
        {
            string expireDate = costumeList[i].expire_dt;
            DateTime expire = new DateTime();

            // 기간제 템 기간 만료시 인벤에서 제거..
            if (DateTime.TryParse(expireDate, out expire) == false ||
                expire >= NetManager.ServerTime)
            {
                if (costumeList[i].param != null && costumeList[i].param.view != 6)
                {
                    myItemList.Add(new ShopHelper.CostumeShopParam(costumeList[i].param));
                }
            }
        }

        var petList = NetManager.invenCostume.PetsList;
        for (int i = 0; i < petList.Count; ++i)
        {
            string expireDate = petList[i].expire_dt;
            DateTime expire = new DateTime();

            // 기간제 템 기간 만료시 인벤에서 제거..
            if (DateTime.TryParse(expireDate, out expire) == false ||
                expire >= NetManager.ServerTime)
            {
                if (petList[i].param == null)
                    continue;

                myItemList.Add(new ShopHelper.CostumeShopParam(petList[i].param));
           }
        }


        var djboxList = NetManager.invenCostume.DjBoxesList;
        for (int i = 0; i < djboxList.Count; i++)
        {
            string expireDate = djboxList[i].expire_dt;
            DateTime expire = new DateTime();

            // 기간제 템 기간 만료시 인벤에서 제거..
            if (DateTime.TryParse(expireDate, out expire) == false ||
                expire >= NetManager.ServerTime)
            {
                if (djboxList[i].param == null)
                    continue;

                myItemList.Add(new ShopHelper.CostumeShopParam(djboxList[i].param));
            }

        }

        var costumeEffectList = NetManager.invenCostume.CostumeEffectsList;
        for (int i = 0; i < costumeEffectList.Count; ++i)
        {
            string expireDate = costumeEffectList[i].expire_dt;
            DateTime expire = new DateTime();

            // 기간제 템 기간 만료시 인벤에서 제거..
            if (DateTime.TryParse(expireDate, out expire) == false ||
                expire >= NetManager.ServerTime)
            {
                if (costumeEffectList[i].param != null)
                {
                    myItemList.Add(new ShopHelper.CostumeShopParam(costumeEffectList[i].param));
                }
            }
        }

        var emoticons = NetManager.invenCostume.EmoticonList;
        for (int i = 0; i < emoticons.Count; ++i)
        {
            string expireDate = emoticons[i].expire_dt;
            DateTime expire = new DateTime();

            // 기간제 템 기간 만료시 인벤에서 제거..
            if (DateTime.TryParse(expireDate, out expire) == false ||
                expire >= NetManager.ServerTime)
            {
                if (emoticons[i].param == null)
                    continue;

                myItemList.Add(new ShopHelper.CostumeShopParam(emoticons[i].param));
            }
        }

        var motion = NetManager.invenCostume.MotionList;
        for (int i = 0; i < motion.Count; ++i)
        {
            string expireDate = motion[i].expire_dt;
            DateTime expire = new DateTime();

            // 기간제 템 기간 만료시 인벤에서 제거..
            if (DateTime.TryParse(expireDate, out expire) == false ||
                expire >= NetManager.ServerTime)
            {
                if (motion[i].param == null)
                    continue;

                myItemList.Add(new ShopHelper.CostumeShopParam(motion[i].param));
            }
        }

        bInitialize = true;
    }

    /// <summary>
    /// Shows either the grid or one of two empty panels, the surprise panel only on the s sub-tab.
    /// With pActive false, all of them and the avatar are hidden. For example, an active page with
    /// an empty grid on sub-tab n shows only objEmpty.
    /// </summary>
    private void ActivePage(bool pActive)
    {
        objGrid.SetActive(pActive && !bEmptyGrid);
        grids.gameObject.SetActive(pActive && !bEmptyGrid);
        var isSurprise = nowSubTab == ShopHelper.StoreSubTab.s;

        objEmpty.SetActive(pActive && bEmptyGrid && !isSurprise);
        objEmptySurprise.SetActive((pActive == true) && bEmptyGrid && isSurprise);

        if (pActive == true)
        {
            avatarViewer.AvatarShow(nowSubTab == ShopHelper.StoreSubTab.v);
        }
        else
        {
            avatarViewer.AvatarHide();
        }

        avatarBg.SetEffectActive(pActive);
    }

    /// <summary>
    /// Prepares the preview avatar and registers UpdateSelectID as its unequip listener, so
    /// removing a part on the avatar refreshes the grid selection.
    /// </summary>
    private void AvatarInit()
    {
        avatarViewer.OnEnter();
        avatarViewer.SetAvatar(true, true, false);
        avatarViewer.ShowPet();
        avatarViewer.SetUnequipListener(UpdateSelectID);
        avatarBg.SetData(NetManager.user.deco.r, true);
        UpdateAvtarMode();
    }

    /// <summary>
    /// The coordi, reset and equip-all buttons are shown only when the preview shows the user's own
    /// avatar.
    /// </summary>
    private void UpdateAvatarGender()
    {
        bool isMyAvatar = IsMyAvatar();
        avatarViewer.SetAvatar(isMyAvatar);
        btnMyCoordi.gameObject.SetActive(isMyAvatar);
        btnResetAvatar.gameObject.SetActive(isMyAvatar);
        btnEquipItems.gameObject.SetActive(isMyAvatar);
    }

    /// <summary>
    /// The MY tab always counts as the user's own avatar. Otherwise the tab name's first letter, in
    /// lower case, is compared with the user's sex: FEMALE gives "f" and MALE gives "m".
    /// </summary>
    private bool IsMyAvatar()
    {
        string myGender = NetManager.user.sex;
        return nowTab == Tab.MY || nowTab.ToString().ToLower().Substring(0, 1).Equals(myGender);
    }

    /// <summary>
    /// Picks the preview mode from the sub-tab's position in StoreSubTab. On sub-tabs at or before
    /// r the last equipped part decides: below d gives Costume, d gives DJBox and above d gives
    /// Etc. After r, sub-tabs before d give Costume, d gives DJBox, and anything after d gives Ride
    /// on v and Etc otherwise. A true argument skips all of this.
    /// </summary>
    private void UpdateAvtarMode(bool pisEnfore= false)
    {
        if (pisEnfore == true)
            return;

        // forMode is v only on the v sub-tab and w on every other sub-tab.
        var forMode = (nowSubTab == ShopHelper.StoreSubTab.v) ? UIHelper.PartsCostume.v : UIHelper.PartsCostume.w;

        if (nowSubTab <= ShopHelper.StoreSubTab.r) 
        {
            if (prevEquipCostume < UIHelper.PartsCostume.d)
            {
                avatarViewer.SetMode(BaseAvatarWindow.Mode.Costume, forMode);
            }
            else if(prevEquipCostume == UIHelper.PartsCostume.d)
            {
                avatarViewer.SetMode(BaseAvatarWindow.Mode.DJBox, forMode);
            }
            else if(prevEquipCostume > UIHelper.PartsCostume.d)
            {
                avatarViewer.SetMode(BaseAvatarWindow.Mode.Etc, forMode);
            }
        }
        else if(nowSubTab > ShopHelper.StoreSubTab.r && nowSubTab < ShopHelper.StoreSubTab.d)
        {
            avatarViewer.SetMode(BaseAvatarWindow.Mode.Costume, forMode);
        }
        else if(nowSubTab == ShopHelper.StoreSubTab.d)
        {
            avatarViewer.SetMode(BaseAvatarWindow.Mode.DJBox, forMode);
        }
        else if(nowSubTab > ShopHelper.StoreSubTab.d)
        {
            if (forMode == UIHelper.PartsCostume.v)
            {
                avatarViewer.SetMode(BaseAvatarWindow.Mode.Ride, forMode);
            }
            else
            {
                avatarViewer.SetMode(BaseAvatarWindow.Mode.Etc, forMode);
            }

        }
    }

    /// <summary>
    /// Runs on REFRESH_OWN_COSTUME_LIST: it shows the page and forces a rebuild of the current tab
    /// with owned items reloaded.
    /// </summary>
    public void UpdateTabEnforce()
    {
        this.ActivePage(true);
        StartCoroutine(UpdateTab(nowTab, true, true));
    }

    /// <summary>
    /// Unless forced, clicks on the tab already shown, or arriving while a grid is building, are
    /// ignored. The tab is switched only after the item lists exist; the coroutine then starts a
    /// forced UpdateSubTab, which builds the grid.
    /// </summary>
    private IEnumerator UpdateTab(Tab pTab, bool enforce = false, bool pRefreshMyItem = false)
    {
        if ((nowTab == pTab || bInitGrid == true) && enforce == false)
            yield break;

        if (pRefreshMyItem == true)
        {
            StopCoroutine("UpdateMyItemList");
            UpdateMyItemList();
        }

        while (bInitialize == false)
            yield return WaitSecond.EndOfFrame;

        var prevTab = nowTab;
        nowTab = pTab;

        // Moving to MY from a sub-tab at or before r falls back to w. Moving to a gender tab picks
        // s on the user's own gender tab or when coupled, and n otherwise. Example: a coupled
        // female user switching to MALE gets s, which then shows the couple surprise list.
        if (nowTab == Tab.MY && nowSubTab <= ShopHelper.StoreSubTab.r)
        {
            nowSubTab = ShopHelper.StoreSubTab.w;
            rtTabs.anchoredPosition = Vector2.zero;
        }
        else if (prevTab != nowTab && nowTab != Tab.MY)
        {
            nowSubTab = (nowTab == myGenderTab || bCouple == true) ? ShopHelper.StoreSubTab.s : ShopHelper.StoreSubTab.n;
            rtTabs.anchoredPosition = Vector2.zero;
        }

        UpdateTabStatus();
        UpdateAvatarGender();

        StartCoroutine(UpdateSubTab(nowSubTab, true));
        yield break;
    }

    /// <summary>
    /// bInitGrid blocks overlapping builds until the grid reports it has loaded or turns out empty.
    /// A forced call keeps the scroll position, while a user click scrolls back to the top. After
    /// loading, an active search is reapplied to the new grid and the loader from OnEnter is
    /// switched off.
    /// </summary>
    private IEnumerator UpdateSubTab(ShopHelper.StoreSubTab pSubTab, bool enforce = false)
    {
        if ((nowSubTab == pSubTab || bInitGrid == true) && enforce == false)
            yield break;

        if (enforce == false)
            ResetGridPos();

        nowSubTab = pSubTab;
        bInitGrid = true;
        UpdateSurprisePanel();
        // On the first forced pass after OnEnter the mode is left as AvatarInit set it; later
        // forced passes still update it.
        UpdateAvtarMode(enforce && bEnterInit == false);
        UpdateGrid();
        UpdateSubTabStatus();

        while (grids.isCompleteGridLoad == false && bEmptyGrid == false)
        {
            yield return WaitSecond.EndOfFrame;
        }

        if (string.IsNullOrEmpty(strFind) == false)
        {
            bFound = grids.FindList(strFind, false);
            UpdateFindBtn();
        }

        UISceneController.Instance.CompueteLoader(false);
        bInitGrid = false;
        bEnterInit = true;
    }

    private void UpdateGrid()
    {
        // parts comes from converting the sub-tab's name to PartsCostume, with w as the fallback.
        // On the surprise sub-tab it is -1, which no part-based filter below relies on.
        var parts = (UIHelper.PartsCostume)((nowSubTab != ShopHelper.StoreSubTab.s) ?
            (int)GameUtil.ConvertEnum<UIHelper.PartsCostume>(nowSubTab.ToString(), UIHelper.PartsCostume.w) : -1);
        string selectId = avatarViewer.GetSlotItemID(IsMyAvatar(), nowSubTab.ToString());

        // The MY tab filters owned items: t keeps only sets, and every other sub-tab keeps non-set
        // items of the matching part. This path never shows the empty panel, even with zero items.
        if (nowTab == Tab.MY)
        {
            List<ShopHelper.CostumeShopParam> equipItemList = new List<ShopHelper.CostumeShopParam>();
            if (nowSubTab == ShopHelper.StoreSubTab.t)
            {
                for (int i = 0; i < myItemList.Count; i++)
                {
                    if (myItemList[i].isSet == false)
                        continue;
                    equipItemList.Add(myItemList[i]);
                }
            }
            else
            {
                for (int i = 0; i < myItemList.Count; ++i)
                {
                    if (myItemList[i].parts != parts || myItemList[i].isSet == true)
                        continue;

                    equipItemList.Add(myItemList[i]);
                }
            }

            bEmptyGrid = false;
            objEmpty.SetActive(bEmptyGrid);
            objGrid.SetActive(!bEmptyGrid);
            grids.gameObject.SetActive(!bEmptyGrid);

            grids.SetCondition(nowTab, nowSortType, equipItemList, true, false);
            grids.UpdateSelectID(selectId, false, true);
            return;
        }

        // Gender tabs compare item gender with the tab's lower-case first letter, "f" or "m".
        var strGender = nowTab.ToString().ToLower().Substring(0, 1);
        List<ShopHelper.CostumeShopParam> tempItemList = new List<ShopHelper.CostumeShopParam>();

        switch (nowSubTab)
        {
            case ShopHelper.StoreSubTab.c:
            case ShopHelper.StoreSubTab.d:
            case ShopHelper.StoreSubTab.o:
            case ShopHelper.StoreSubTab.e:
            case ShopHelper.StoreSubTab.m:
            case ShopHelper.StoreSubTab.v:
                // These sub-tabs filter by part only, with no gender check, so both gender tabs
                // list the same items.
                tempItemList = itemList.Values.Where(item => item.parts == parts).Where(item => item.isSet == false).ToList();
                break;
            case ShopHelper.StoreSubTab.s:
                // The user's own gender tab lists the personal surprise sale, and the other gender
                // tab lists the couple sale. Items with empty or NONE gender are kept in both.
                if (nowTab == myGenderTab)
                {
                    for (int i = 0; i < surpriseItemList.Count; i++)
                    {
                        if (string.IsNullOrEmpty(surpriseItemList[i].gender) == true ||
                            surpriseItemList[i].gender.Equals(AVATAR_GENDER.NONE) == true ||
                            surpriseItemList[i].gender.Equals(strGender) == true)
                        {
                            tempItemList.Add(surpriseItemList[i]);
                        }
                    }
                }
                else
                {
                    for (int i = 0; i < surpriseCoupleItemList.Count; i++)
                    {
                        if (string.IsNullOrEmpty(surpriseCoupleItemList[i].gender) == true ||
                           surpriseCoupleItemList[i].gender.Equals(AVATAR_GENDER.NONE) == true ||
                           surpriseCoupleItemList[i].gender.Equals(strGender) == true)
                        {
                            tempItemList.Add(surpriseCoupleItemList[i]);
                        }
                    }
                }
                break;
            case ShopHelper.StoreSubTab.n:
                for (int i = 0; i < newItemList.Count; i++)
                {
                    // An item is skipped only when it has a specific gender that differs from the
                    // tab's; empty or NONE passes.
                    if (string.IsNullOrEmpty(newItemList[i].gender) == false &&
                        newItemList[i].gender.Equals(AVATAR_GENDER.NONE) == false)
                    {
                        if (!newItemList[i].gender.Equals(strGender))
                            continue;
                    }

                    tempItemList.Add(newItemList[i]);
                }
                break;
            case ShopHelper.StoreSubTab.h:
                for (int i = 0; i < hotItemList.Count; i++)
                {
                    if (string.IsNullOrEmpty(hotItemList[i].gender) == true ||
                        hotItemList[i].gender.Equals(AVATAR_GENDER.NONE) == true ||
                        hotItemList[i].gender.Equals(strGender) == true)
                    {
                        tempItemList.Add(hotItemList[i]);
                    }
                }
                break;
            case ShopHelper.StoreSubTab.r:
                tempItemList = itemList.Values
                    .Where(item => item.viewType == ShopHelper.ViewType.SellBrand)
                    .Where(item => string.IsNullOrEmpty(item.gender) || item.gender.Equals(AVATAR_GENDER.NONE) || item.gender.Equals(strGender))
                    .ToList();
                break;
            // Set items, and the part sub-tabs handled by default, need an exact gender match, so
            // an item with empty or NONE gender does not appear there.
            case ShopHelper.StoreSubTab.t:
                tempItemList = itemList.Values
                    .Where(item => item.isSet)
                    .Where(item => item.gender.Equals(strGender))
                    .ToList();
                break;
            default:
                tempItemList = itemList.Values
                    .Where(item => item.parts == parts)
                    .Where(item => item.isSet == false)
                    .Where(item => item.gender.Equals(strGender))
                    .ToList();
                break;
        }

        bool isSurprise = (nowSubTab == ShopHelper.StoreSubTab.s);
        bEmptyGrid = tempItemList.Count == 0;

        objEmpty.SetActive(bEmptyGrid && !isSurprise);
        objEmptySurprise.SetActive((bEmptyGrid == true) && isSurprise);
        objGrid.SetActive(!bEmptyGrid);
        grids.gameObject.SetActive(!bEmptyGrid);

        // With no items, SetCondition is not called and the grid stays hidden. UpdateSubTab's wait
        // loop then ends through bEmptyGrid instead of isCompleteGridLoad.
        if (bEmptyGrid == true)
            return;

        grids.SetCondition(nowTab, nowSortType, tempItemList, true, isSurprise);
        grids.UpdateSelectID(selectId, false, true);
    }

    /// <summary>
    /// Every unselected tab image is moved to first sibling, which leaves the selected one last in
    /// its parent, so Unity draws it above the others.
    /// </summary>
    private void UpdateTabStatus()
    {
        var newNowtab = (int)nowTab;

        for (int i = 0; i < imgTabs.Length; i++)
        {
            var forFlag = i == newNowtab;

            imgTabs[i].color = (forFlag == true) ? Color.white : Color.gray;
            txtTabs[i].color = (forFlag == true) ? Color.white : Color.gray;
            objTabEfts[i].SetActive(forFlag);

            if (forFlag == false)
                imgTabs[i].transform.SetAsFirstSibling();
        }
    }

    /// <summary>
    /// Sets sub-tab visibility per top tab. The surprise button appears on the user's own gender
    /// tab, or on a gender tab when coupled. New, hot and brand appear only off MY, and v only on
    /// MY; all others always appear.
    /// </summary>
    private void UpdateSubTabStatus()
    {
        var newNowSubTab = (int)nowSubTab;
        var isMyTab = nowTab == Tab.MY;

        for (int i = 0; i < btnSubTabs.Length; i++)
        {
            var forFlag = i == newNowSubTab;
            var isSurpriseTab = (ShopHelper.StoreSubTab)i == ShopHelper.StoreSubTab.s;
            var isNewTab = (ShopHelper.StoreSubTab)i == ShopHelper.StoreSubTab.n;
            var isHotTab = (ShopHelper.StoreSubTab)i == ShopHelper.StoreSubTab.h;
            var isBrandTab = (ShopHelper.StoreSubTab)i == ShopHelper.StoreSubTab.r;
            var isMyCostumeTab = (ShopHelper.StoreSubTab)i == ShopHelper.StoreSubTab.v;

            if (isSurpriseTab)
            {
                btnSubTabs[i].gameObject.SetActive(nowTab == myGenderTab || (isMyTab == false && bCouple == true));
            }
            else if (isNewTab || isHotTab || isBrandTab)
            {
                btnSubTabs[i].gameObject.SetActive(!isMyTab);
            }
            else if (isMyCostumeTab)
            {
                btnSubTabs[i].gameObject.SetActive(isMyTab);
            }
            else
            {
                btnSubTabs[i].gameObject.SetActive(true);
            }

            // The selected button is blue; an unselected brand button is yellow and every other is
            // gray.
            btnSubTabs[i].GetComponent<Image>().sprite = (forFlag == true) ?
                SprRefer.Instance.GetButtonBg(SprRefer.BUTTON_BG.BLUE) : ((isBrandTab == true) ? SprRefer.Instance.GetButtonBg(SprRefer.BUTTON_BG.YELLOW) : SprRefer.Instance.GetButtonBg(SprRefer.BUTTON_BG.GRAY));

            if (forFlag == true)
            {
                // The highlight marker is reparented under the selected button at a fixed offset,
                // so it follows that button's position.
                rtranHighLight.SetParent(btnSubTabs[i].transform);
                rtranHighLight.anchoredPosition = new Vector2(0f, -23f);
            }
        }
    }

    /// <summary>
    /// Entering the surprise sub-tab resets the sort dropdown to its first option and clears any
    /// search. The refresh button is grayed out and disabled on the gender tab that shows the
    /// couple sale.
    /// </summary>
    private void UpdateSurprisePanel()
    {
        var isSurprise = (nowSubTab == ShopHelper.StoreSubTab.s);
        objPanelSurprise.SetActive(isSurprise);

        if (isSurprise == false)
            return;

        var isNotCouple = nowTab == myGenderTab;
        btnSurprise.image.sprite = (isNotCouple == false) ? SprRefer.Instance.GetButtonBg(SprRefer.BUTTON_BG.GRAY) : SprRefer.Instance.GetButtonBg(SprRefer.BUTTON_BG.BLUE);
        btnSurprise.interactable = isNotCouple;
        dropDown.value = 0;
        findInput.text = string.Empty;
        strFind = string.Empty;
        bFound = false;
        UpdateFindBtn();
    }

    private void OnEquipItem(bool pEquip, bool pPlaySound, ShopHelper.CostumeShopParam pParam, bool pUpdateGrid = false)
    {
        // Changes the preview avatar's part first, so UpdateSelectID reads the new slot ID, then
        // remembers the part for later mode choices.
        avatarViewer.ChangeParts(pEquip, pParam.parts, pParam.itemID, pPlaySound, true, pParam.set_motion_id);

        var parts = nowSubTab.ToString();
        UpdateSelectID(parts);

        prevEquipCostume = pParam.parts;

        // On sub-tabs at or before r the mode is refreshed, so the view can follow the item just
        // equipped. This is skipped for motion-part items and for items that carry a motion.
        if ((nowSubTab < ShopHelper.StoreSubTab.r || nowSubTab == ShopHelper.StoreSubTab.r) && pParam != null)
        {
            if (pParam.parts != UIHelper.PartsCostume.m && pParam.hasMotion == false)
            {
                UpdateAvtarMode();
            }
        }
    }

    /// <summary>
    /// List positions map to parts by index but skip part value 4: index 3 goes to part 3, and
    /// index 4 goes to part 5. An ID with no costume param unequips that slot.
    /// </summary>
    private void OnEquipItemList(List<string> pItemList)
    {
        for (int i = 0; i < pItemList.Count; i++)
        {
            var param = NetTable.GetAvatarCostumeParam(pItemList[i]);
            var parts = (UIHelper.PartsCostume)i;
            if (i >= 4)
                parts = (UIHelper.PartsCostume)(i + 1);

            var isSuccess = (param != null);
            avatarViewer.ChangeParts(isSuccess, parts, (isSuccess == false) ? string.Empty : param.costume_id, false, false, "0");
        }
    }

    /// <summary>
    /// On sub-tabs after r the selection is refreshed only when the changed part's name matches the
    /// current sub-tab. Sub-tabs at or before r always refresh.
    /// </summary>
    private void UpdateSelectID(string pParts)
    {
        if (nowSubTab.ToString().Equals(pParts) == false && nowSubTab > ShopHelper.StoreSubTab.r)
            return;

        string selectId = avatarViewer.GetSlotItemID(IsMyAvatar(), nowSubTab.ToString());
        grids.UpdateSelectID(selectId, false, true);
    }

    public override void OnPrevLeave(Action onCallBack = null)
    {
        StartCoroutine(DoPrevLeaveProcess(onCallBack));
    }

    /// <summary>
    /// If the preview shows the other gender, the page first forces a switch back to the user's own
    /// gender tab and waits for it to finish. After one more frame, parts the user doesn't own are
    /// removed, and only remaining changes trigger the save prompt.
    /// </summary>
    private IEnumerator DoPrevLeaveProcess(Action pCallback = null)
    {
        if (IsMyAvatar() == false)
            yield return StartCoroutine(UpdateTab(myGenderTab, true));

        yield return WaitSecond.EndOfFrame;

        avatarViewer.RemoveNotOwnParts();

        if (avatarViewer.IsChangeCostume() == true)
        {
            OnSaveChangeParts(pCallback);
        }
        else
        {
            base.OnPrevLeave(pCallback);
        }
    }

    /// <summary>
    /// Asks whether to save the outfit. Choosing save sends equipped and unequipped lists from
    /// CalcChangedList; on success it confirms, updates the avatar and leaves. Declining restores
    /// the previous avatar through BackAvatar and leaves.
    /// </summary>
    private void OnSaveChangeParts(Action onCallBack = null)
    {
        UISceneController.Instance.AlertBox(new AlertBox.AlertParam(AlertBox.AlertType.SELECTABLE, new Vector2(700.0f, 400.0f), NetTable.GetUITxt("mybag_msg_costume_change"), 32, "message_btn_save", "message_btn_not_save", string.Empty, string.Empty),
            resut =>
            {
                if (resut == AlertBox.UserSelect.OK)
                {
                    List<string> equipCostume = new List<string>();
                    List<string> unEquipCostume = new List<string>();

                    avatarViewer.CalcChangedList(ref equipCostume, ref unEquipCostume);

                    UISceneController.Instance.TCPLoader(true);

                    NetManager.UpdateWearCostumes(equipCostume, unEquipCostume, conpletepErr =>
                    {
                        if (conpletepErr == NetManager.ErrorCode.OK)
                        {
                            UISceneController.Instance.TCPLoader(false);

                            CustomEventManager.DispatchEvent(CustomEvt.REFRESH_PROFILE);

                            UISceneController.Instance.AlertBox(new AlertBox.AlertParam(AlertBox.AlertType.CONFIRM, new Vector2(700.0f, 400.0f), NetTable.GetUITxt("mybag_msg_costume_confirm"), 32, "message_btn_confirm", "message_btn_cancel", string.Empty, string.Empty),
                                resultAlert =>
                                {
                                    avatarViewer.AvatarUpdate();
                                    base.OnPrevLeave(onCallBack);
                                });
                        }
                        else
                        {
                            // After a failed save, costume state is reloaded from the server. If
                            // that reload succeeds, the save error is shown and the page leaves.
                            // If the reload also fails, only its error is shown and
                            // base.OnPrevLeave is not called, so the page stays.
                            NetManager.CostumeRefresh(pErr =>
                            {
                                if (pErr == NetManager.ErrorCode.OK)
                                {
                                    UISceneController.Instance.TCPLoader(false);
                                    UISceneController.Instance.AlertBox(new AlertBox.AlertParam(AlertBox.AlertType.CONFIRM, new Vector2(700.0f, 400.0f), NetTable.GetSystemTxt(conpletepErr.ToString()), 32, "message_btn_confirm", "message_btn_cancel", string.Empty, string.Empty));
                                    base.OnPrevLeave(onCallBack);
                                }
                                else
                                {
                                    UISceneController.Instance.TCPLoader(false);
                                    UISceneController.Instance.AlertBox(new AlertBox.AlertParam(AlertBox.AlertType.CONFIRM, new Vector2(700.0f, 400.0f), NetTable.GetSystemTxt(pErr.ToString()), 32, "message_btn_confirm", "message_btn_cancel", string.Empty, string.Empty));
                                }
                            });
                        }
                    });
                }
                else
                {
                    avatarViewer.BackAvatar();
                    base.OnPrevLeave(onCallBack);
                }
            });
    }
}
