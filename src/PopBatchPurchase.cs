/*
 * Runs a batch purchase of costume items, either for the player or as a gift, taken from the saved
 * cart or from a supplied list of equipped items. InitData must run after OnEnter and before any
 * button is used, because equipList is only assigned there. InitData records the target and call
 * type and builds cartList from the saved cart, dropping entries that can no longer be bought. It
 * then forces UpdateTab, which fills buyList, rebuilds the grid, resets the period and totals the
 * prices. The grid reports checkbox and coupon toggles back through OnExceptItem and
 * OnSelectCoupon, which adjust exceptList, couponDicList and the running totals priceDn, priceRb,
 * priceLicense and priceBrand. Buying checks those totals against the wallet, asks for
 * confirmation, builds the ID and coupon lists with the same filters the pricing uses, and sends
 * one NetManager.BuyCostume request whose result either prunes the cart and closes popups or maps
 * the error code to an alert.
 */
using GameLib;
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;
using UnityEngine.UI;

public class PopBatchPurchase : UIBasePopup
{
    #region UI variables and being called back variables

    /// <summary>
    /// Decides how the popup hands off to the coordination popup and how many popups it closes
    /// after a purchase. Popup also sets bOpenCoordi in InitData.
    /// </summary>
    public enum CallType:int{
        Page = 0,
        Popup = 1,
    }
    /// <summary>
    /// Values double as indices into btnTabs: SetInteraction casts each button index to Tab, and
    /// UpdateTabBtns compares nowTab's int value to the index, so the button order must match these
    /// values.
    /// </summary>
    public enum Tab:int{
        Cart = 0,
        EquipItems = 1,
    }
    /// <summary>
    /// These two sprites are swapped onto the Image of each tab and period button to mark which one
    /// is selected.
    /// </summary>
    public Sprite                                   sprEnable;          // 버튼 활성화
    public Sprite                                   sprDisable;         // 버튼 비활성화

    [Header("Tab Button")]                                              // -------------------
    public Button[]                                 btnTabs;            // 탭 버튼
    [Header("Period Button")]                                           // -------------------
    public Button[]                                 btnPeriods;         // 기간제 버튼
    [Header("Bottom Button")]                                           // -------------------
    public Button                                   btnRemove;          // 삭제 버튼
    public Button                                   btnCoordi;          // 코디 버튼
    public Button                                   btnBuy;             // 구매 버튼
    public Button                                   btnClose;           // 닫기 버튼
    [Header("Bottom Button popup_remove")]                              // -------------------
    public Button                                   btnRemoveConfirm;   // 선택 상품 삭제 승인
    public Button                                   btnRemoveCancel;    // 선택 상품 삭제 취소
    [Header("Text")]                                                    // -------------------
    public Text                                     txtBuy;             // 구매 버튼 TXT
    /// <summary>
    /// Shows priceDn only.
    /// </summary>
    public Text                                     txtDn;              // Total 가격 TXT
    /// <summary>
    /// Shows the sum priceRb + priceLicense + priceBrand, so license and brand prices are paid in
    /// the same currency as the rb total.
    /// </summary>
    public Text                                     txtRb;              // Total 가격 TXT
    public Text                                     txtVip;             // VIP 할인율
    public GameObject                               objVip;             // VIP 할인시 보여지는 오브젝트
    public GameObject                               objNormalMode;      // 일반 모드 오브젝트
    public GameObject                               objRemoveMode;      // 선택 상품 삭제 모드 오브젝트
    public Image                                    imgVip;             // vip 뱃지
    [Header("Grid")]                                                    // -------------------
    public ExtendScrollBatchBuy                     grid;               // 그리드

    /// <summary>
    /// Assigned in InitData, with null replaced by an empty list, so later code can read Count
    /// without a null check.
    /// </summary>
    private List<ShopHelper.CostumeShopParam>       equipList;          // 장착중인 아이템 ID 리스트
    /// <summary>
    /// Rebuilt by UpdateViewList from either equipList or cartList, keeping only buyable entries,
    /// and passed to the grid in BuildGrid.
    /// </summary>
    private List<ShopHelper.CostumeShopParam>       buyList = new List<ShopHelper.CostumeShopParam>();            // 구매 리스트
    /// <summary>
    /// Holds the items checked in the grid. In normal mode a checked item is left out of the
    /// purchase; in remove mode it is marked for deletion from the cart. Cleared by UpdateViewList
    /// and whenever BuildGrid rebuilds.
    /// </summary>
    private List<ShopHelper.CostumeShopParam>       exceptList = new List<ShopHelper.CostumeShopParam>();         // 구매에서 제외된 리스트
    /// <summary>
    /// Built by BuildCartList from the saved cart IDs, and trimmed by OnRemove when the player
    /// deletes items.
    /// </summary>
    private List<ShopHelper.CostumeShopParam>       cartList = new List<ShopHelper.CostumeShopParam>();           // 서버에 저장되어있는 장바구니 리스트

    /// <summary>
    /// Filled and emptied only through OnSelectCoupon and cleared on every grid rebuild; pricing
    /// reads coupon values back through the grid rather than from this dictionary.
    /// </summary>
    private Dictionary<string, int>                 couponDicList = new Dictionary<string, int>();      // 적용중인 쿠폰 리스트(Dictionary<상품id, 쿠폰Seq>)

    private Tab                                     nowTab;             // 현재 탭
    private CallType                                nowCallType;        // 페이지에서 호출한건지 팝업에서 호출 한건지

    /// <summary>
    /// A value of 0 or more is treated as a gift target in most checks; -1 is the value that
    /// enables the VIP badge and the own-purchase branch of OnCompleteBuy, while IsOwnItem tests
    /// for a value above 0.
    /// </summary>
    private long                                    targetUserSeq;      // 선물 대상 아이디

    /// <summary>
    /// Reset to none in OnLeave; UpdateVipObject skips repricing while it is none.
    /// </summary>
    private UIHelper.Period                         buyPeriod;          // 구매 아이템이 구매될 기간
    /// <summary>
    /// True while the grid is in cart remove mode. Only BuildGrid and UpdateTab change it.
    /// </summary>
    private bool                                    bCartRemove;        // 선택 상품 버튼을 눌렀는지 구분
    /// <summary>
    /// These four totals are rebuilt from zero by CalcAllPrice, adjusted one item at a time by
    /// UpdatePrice, and sent with the purchase request in OnBuy.
    /// </summary>
    private int                                     priceDn;            // 구매 Den 가격
    private int                                     priceRb;            // 구매 Rb 가격
    private int                                     priceLicense;       // 구매 License 가격
    private int                                     priceBrand;         // 구매 Brand 가격
    /// <summary>
    /// Set for every Popup call in InitData and consumed once in OnLeave.
    /// </summary>
    private bool                                    bOpenCoordi;        // 코디 열 예정인가?

    /// <summary>
    /// Overwritten on each UpdatePrice call with the rate for the item being priced, so between
    /// calls it only holds the last item's rate.
    /// </summary>
    private int                                     saleRate;           // 세일할인율
    #endregion

    #region Callback
    public delegate void OnSelectSlotCallback(ShopHelper.CostumeShopParam pItemShopParam, int pItemIdx);
    /// <summary>
    /// Matches OnExceptItem, which SetInteraction registers with the grid.
    /// </summary>
    public delegate void OnExceptCallback(bool pExcept, ShopHelper.CostumeShopParam pItem);
    /// <summary>
    /// Matches OnSelectCoupon, which BuildGrid hands to the grid through SetCondition.
    /// </summary>
    public delegate void OnSelectCouponCallback(ShopHelper.CostumeShopParam pItem, NetData.Coupon pCouponData, bool pToggleActive);
    #endregion

    #region Public

    /// <summary>
    /// Rewires every button each time the popup opens and subscribes to REFRESH_PROFILE, so a
    /// profile change refreshes the VIP badge and prices. OnLeave removes the same listener.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public override void OnEnter()
    {
        // 인터렉션 셋팅
        SetInteraction();

        CustomEventManager.AddEventListener(CustomEvt.REFRESH_PROFILE, UpdateVipObject);
    }
    [MethodImpl(MethodImplOptions.NoInlining)]
    public override void OnLeave()
    {
        // Unsubscribes before the base close so a profile refresh after closing no longer reaches
        // this instance.
        CustomEventManager.RemoveEventListener(CustomEvt.REFRESH_PROFILE, UpdateVipObject);

        // Returning to none keeps UpdateVipObject from repricing until UpdatePeriod sets a real
        // period again.
        buyPeriod = UIHelper.Period.none;

        //팝업 종료
        base.OnLeave();

        // Because InitData sets the flag for every Popup call, leaving a Popup-mode instance
        // reopens the coordination screen whether or not the coordi button was used. The flag is
        // cleared first so it fires only once, and the call is made by name through Unity's Invoke
        // on the current scene controller after base.OnLeave has run.
        if (bOpenCoordi)
        {
            bOpenCoordi = false;
            UISceneController.Instance.current.Invoke("OpenPopupMyCoordi", 0.0f);
        }
    }
    #endregion

    #region Private

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void SetInteraction()
    {
        // 닫기 버튼
        btnClose.onClick.RemoveAllListeners();
        btnClose.onClick.AddListener(() => SingletonWithMono<PopupManager>.Instance.ClosePopup());

        // 현재 탭 버튼
        for (int i = 0; i < btnTabs.Length; i++)
        {
            // The loop index is copied into a local so each lambda captures its own tab; capturing
            // i directly would give every button the loop's final value.
            Tab tab = (Tab)i;
            btnTabs[i].onClick.RemoveAllListeners();
            btnTabs[i].onClick.AddListener(() => UpdateTab(tab));
        }
        // 기간 버튼
        for (int i = 0; i < btnPeriods.Length; i++)
        {
            // Same per-iteration copy as the tab loop, so each period button keeps its own period.
            UIHelper.Period p = (UIHelper.Period)i;
            btnPeriods[i].onClick.RemoveAllListeners();
            btnPeriods[i].onClick.AddListener(() => UpdatePeriod(p));
        }
        // 삭제 버튼 
        btnRemove.onClick.RemoveAllListeners();
        btnRemove.onClick.AddListener(() => OnRemoveMode());

        // 선택 상품 삭제 버튼 
        btnRemoveConfirm.onClick.RemoveAllListeners();
        btnRemoveConfirm.onClick.AddListener(() => OnRemove());
        btnRemoveCancel.onClick.RemoveAllListeners();
        // Cancelling remove mode rebuilds the grid in normal mode, which clears the checked items
        // and coupons. It then forces the current period so the grid prices and the totals are
        // recomputed without the cleared state.
        btnRemoveCancel.onClick.AddListener(() =>
        {
            BuildGrid(false,true);
            UpdatePeriod(buyPeriod, true);
        });

        // 코디 버튼
        btnCoordi.onClick.RemoveAllListeners();
        btnCoordi.onClick.AddListener(() => OnOpenCoordi());

        // 구매 버튼
        btnBuy.onClick.RemoveAllListeners();
        btnBuy.onClick.AddListener(() => OnBatchBuy());

        // Every grid checkbox toggle is routed to OnExceptItem, whether the grid is in normal or
        // remove mode.
        grid.SetExceptListener(OnExceptItem);
    }

    /// <summary>
    /// 일괄구매 데이터 셋팅
    /// </summary>
    /// <param name="pCallType"></param>
    /// <param name="pTab"></param>
    /// <param name="pTargetSeq"></param>
    /// <param name="pEquipList"></param>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void InitData(CallType pCallType, Tab pTab, long pTargetSeq, List<ShopHelper.CostumeShopParam> pEquipList)
    {
        targetUserSeq = pTargetSeq;
        nowCallType = pCallType;

        // A gift is signalled by a target of 0 or more. It forces the EquipItems tab, hides the
        // Cart tab button and switches the buy button's label.
        bool isGift = (targetUserSeq >= 0);
        nowTab = isGift ? Tab.EquipItems : pTab;
        equipList = pEquipList != null ? pEquipList : new List<ShopHelper.CostumeShopParam>();
        // Popup callers get the coordination screen reopened when this popup leaves, as handled in
        // OnLeave.
        bOpenCoordi = pCallType == CallType.Popup;

        txtBuy.text = !isGift ? NetTable.GetUITxt("store_costume_purchase") : NetTable.GetUITxt("store_costume_sendgift");

        btnTabs[(int)Tab.Cart].gameObject.SetActive(!isGift);
        if (!isGift)
        {
            // The saved cart is only read and pruned when buying for oneself; in gift mode
            // cartList is left as it is.
            BuildCartList();
        }

        UpdateVipObject();

        // Forced so UpdateData runs even when nowTab already equals the tab being shown.
        UpdateTab(nowTab, true);
    }
    /// <summary>
    /// 카트 장바구니 셋팅
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private void BuildCartList()
    {
        // Rebuilt from scratch on every call. Each saved ID is classified by
        // UIHelper.GetCostumeType and looked up in the matching table. Buyable entries become cart
        // params; entries that are missing or no longer buyable are collected for removal.
        cartList.Clear();
        List<string> cartItems = GameConfiguration.Instance.CartList;

        // Removals are collected here and applied after the loop rather than while cartItems is
        // being indexed.
        List<string> removeCartList = new List<string>();
        for (int index = 0; index < cartItems.Count; index++)
        {
            UIHelper.PartsCostume costumeType = UIHelper.GetCostumeType(cartItems[index]);
            switch (costumeType)
            {
                // DJ boxes are found by scanning djboxListDictionary for a matching djbox_id. If
                // no entry matches, the ID is added to neither list, so it stays in the saved cart
                // but is not shown.
                case UIHelper.PartsCostume.d:
                    {

                        foreach (var item in NetTable.djboxListDictionary)
                        {
                            if (item.Value.djbox_id == cartItems[index])
                            {
                                DJBoxParam djbox = item.Value;
                                // Covers a dictionary entry whose value is null; the raw cart ID
                                // is then queued for removal.
                                if (djbox != null)
                                {
                                    if (ShopHelper.IsBuyAbleItem(djbox.view))
                                    {
                                        bool bLicenseProduct = ShopHelper.IsLicenseProduct(djbox.view);
                                        bool bIsSellLicenseProduct = ShopHelper.IsSellLicenseProduct(djbox.djbox_id);
                                        // License products are kept only while they are still on
                                        // sale. The condition reduces to "not a license product,
                                        // or IsSellLicenseProduct is true".
                                        if (!bLicenseProduct || (bLicenseProduct && bIsSellLicenseProduct != false))
                                        {
                                            cartList.Add(new ShopHelper.CostumeShopParam(djbox, true));
                                        }
                                        else
                                        {
                                            removeCartList.Add(djbox.djbox_id);
                                        }
                                    }
                                    else
                                    {
                                        removeCartList.Add(djbox.djbox_id);
                                    }
                                }
                                else
                                {
                                    removeCartList.Add(cartItems[index]);
                                }
                                // Stops the scan at the first matching entry, so a duplicated
                                // djbox_id adds only one cart item.
                                break;
                            }
                        }
                    }
                    break;

                case UIHelper.PartsCostume.e:
                    {
                        // Emoticons are looked up by key. A missing entry removes the raw cart ID;
                        // an unbuyable one removes its key.
                        EmoticonParam emoticonParam = NetTable.GetEmoticonParamKey(cartItems[index]);

                        if (emoticonParam != null)
                        {
                            if (ShopHelper.IsBuyAbleItem(emoticonParam.view))
                            {
                                cartList.Add(new ShopHelper.CostumeShopParam(emoticonParam, true));
                            }
                            else
                            {
                                removeCartList.Add(emoticonParam.key);
                            }
                        }
                        else
                        {
                            removeCartList.Add(cartItems[index]);
                        }
                    }
                    break;
                case UIHelper.PartsCostume.m:
                    {
                        // Motions follow the same keep-or-remove rule, keyed by motion_id.
                        MotionParam motionParam = NetTable.GetMotionParam(cartItems[index]);
                        if (motionParam != null)
                        {
                            if (ShopHelper.IsBuyAbleItem(motionParam.view))
                            {
                                cartList.Add(new ShopHelper.CostumeShopParam(motionParam, true));
                            }
                            else
                            {
                                removeCartList.Add(motionParam.motion_id);
                            }
                        }
                        else
                        {
                            removeCartList.Add(cartItems[index]);
                        }
                    }
                    break;
                case UIHelper.PartsCostume.c:
                    {
                        // Pets apply the same license-on-sale rule as DJ boxes, keyed by pet_id.
                        PetParam param = NetTable.GetPetParam(cartItems[index]);
                        if (param != null)
                        {
                            if (ShopHelper.IsBuyAbleItem(param.view))
                            {
                                bool bLicenseProduct = ShopHelper.IsLicenseProduct(param.view);
                                bool bIsSellLicenseProduct = ShopHelper.IsSellLicenseProduct(param.pet_id);
                                if (!bLicenseProduct || (bLicenseProduct && bIsSellLicenseProduct != false))
                                {
                                    cartList.Add(new ShopHelper.CostumeShopParam(param, true));
                                }
                                else
                                {
                                    removeCartList.Add(param.pet_id);
                                }
                            }
                            else
                            {
                                removeCartList.Add(param.pet_id);
                            }
                        }
                        else
                        {
                            removeCartList.Add(cartItems[index]);
                        }
                    }
                    break;
                default:
                    {
                        // Every other type is treated as an avatar costume and keyed by
                        // costume_id.
                        AvatarCostumeParam costumeParam = NetTable.GetAvatarCostumeParam(cartItems[index]);
                        if (costumeParam != null)
                        {
                            if (ShopHelper.IsBuyAbleItem(costumeParam.view))
                            {
                                cartList.Add(new ShopHelper.CostumeShopParam(costumeParam, true));
                            }
                            else
                            {
                                removeCartList.Add(costumeParam.costume_id);
                            }
                        }
                        else
                        {
                            removeCartList.Add(cartItems[index]);
                        }
                     
                        break;
                    }
            }
        }
       
        // 카트에 담겨있던, 판매하지 않는 상품들 장바구니에서 제거
        if (removeCartList != null)
        {
            for (int index = 0; index < removeCartList.Count; index++)
            {
                // Each removal passes false, and a single GameConfiguration.Update follows the
                // loop. Update runs even when nothing was removed.
                GameConfiguration.Instance.RemoveCartItem(removeCartList[index], false);
            }
            GameConfiguration.Instance.Update();
        }
    }
    /// <summary>
    /// 탭이 선택되면 UI 갱신
    /// </summary>
    /// <param name="pTab">선택된 탭</param>
    /// <param name="pEnforce">강제로 실행할 것인가</param>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private void UpdateTab(Tab pTab, bool pEnforce = false)
    {
        if (pEnforce == false)
        {
            // Clicking the tab that is already active does nothing unless the call is forced.
            if (pTab == nowTab)
                return;
        }
        nowTab = pTab;
        // Any tab change leaves remove mode; UpdateData then rebuilds the grid in normal mode.
        bCartRemove = false;
        UpdateData();
    }
    /// <summary>
    /// UI 갱신 모음, 각 UI 개별적으로 날리자
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private void UpdateData()
    {
        // Order matters: UpdateViewList must fill buyList before BuildGrid hands it to the grid.
        // BuildGrid must clear exclusions and coupons before UpdatePeriod totals the prices.
        UpdateTabBtns();
        UpdateBtnActivate();
        UpdateViewList();
        BuildGrid(false,true);
        // Every data refresh, including tab changes and cart deletions, resets the period to w.
        UpdatePeriod(UIHelper.Period.w,true);
    }

    /// <summary>
    /// 그리드 하단에 선택상품 버튼 갱신
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private void UpdateBottomObj()
    {
        // Exactly one of the two bottom button groups is visible, chosen by remove mode.
        objNormalMode.SetActive(!bCartRemove);
        objRemoveMode.SetActive(bCartRemove);
    }

    /// <summary>
    /// 구매 버튼 영역을 활성,비활성화 시킨다.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private void UpdateBtnActivate()
    {
        // 성별 아이템이 있는지 구분하기 위함
        bool bGender = true;

        // 날 성별을 가져온다.
        string MySex = NetManager.user.sex;
        // The coordi button stays available only if every equipped item has an empty gender, "a",
        // or a gender equal to NetManager.user.sex. The first item that fails this check ends the
        // scan.
        for (int i = 0; i < equipList.Count; i++)
        {
            if (bGender && string.IsNullOrEmpty(equipList[i].gender) == false && !equipList[i].gender.Equals("a")
               && !equipList[i].gender.Equals(MySex))
            {
                bGender = false;
                break;
            }
        }

        // Coordi is offered only on the EquipItems tab, and delete only on the other tab.
        btnCoordi.gameObject.SetActive(bGender && nowTab == Tab.EquipItems);
        btnRemove.gameObject.SetActive(nowTab != Tab.EquipItems);
    }
    /// <summary>
    /// 활성화될 기간 버튼 이미지 갱신
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private void UpdatePeriodBtns()
    {
        // Compares the period's numeric value with each button index, which matches the
        // index-to-period mapping set up in SetInteraction.
        int period = (int)buyPeriod;
        for (int index = 0; index < btnPeriods.Length; index++)
        {
            btnPeriods[index].GetComponent<Image>().sprite = period != index ? sprDisable : sprEnable;
        }
    }
    /// <summary>
    /// 탭이 버튼 이미지 갱신
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private void UpdateTabBtns()
    {
        int tab = (int)nowTab;
        for (int index = 0; index < btnTabs.Length; index++)
        {
            // Same selection rule as the period buttons, applied to the tab buttons.
            btnTabs[index].GetComponent<Image>().sprite = tab != index ? sprDisable : sprEnable;
        }
    }
    /// <summary>
    /// 구매 가능한 아이템만 그리드에 표시
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private void UpdateViewList()
    {
        buyList.Clear();
        // Exclusions are cleared together with the list, because they refer to entries of the
        // previous list.
        exceptList.Clear();
        // Cart items were already filtered in BuildCartList; the equipped list is filtered only
        // here, by IsBuyAbleItem on each entry's viewType.
        List<ShopHelper.CostumeShopParam> tempList = nowTab == Tab.EquipItems ? equipList : cartList;
        for (int i = 0; i < tempList.Count; i++)
        {
            if (ShopHelper.IsBuyAbleItem(tempList[i].viewType))
            {
                buyList.Add(tempList[i]);
            }
        }
    }
    /// <summary>
    /// 그리드 갱신
    /// </summary>
    /// <param name="pRemove">선택 상품 버튼 선택 유무</param>
    /// <param name="pEnforce"></param>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private void BuildGrid(bool pRemove,bool pEnforce = false)
    {
        // The grid is rebuilt only when the mode changes or the call is forced. Example:
        // OnRemoveMode calls BuildGrid(true); a second press while already in remove mode returns
        // at once and keeps the current checks. A rebuild clears exclusions and coupons because a
        // checkbox means something different in each mode.
        if(bCartRemove != pRemove || pEnforce)
        {
            bCartRemove = pRemove;
            exceptList.Clear();
            couponDicList.Clear();
        }
        else
        {
            return;
        }

        UpdateBottomObj();

        // Resets the grid's scroll position to the origin on each rebuild.
        grid.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
        // The gift flag is recomputed from targetUserSeq with the same 0-or-more rule as InitData.
        grid.SetCondition(bCartRemove, buyPeriod, targetUserSeq >= 0, buyList, exceptList, couponDicList, OnSelectCoupon);

        // The first build initialises the grid; later builds only refresh its items.
        if (true == grid.isCompleteGridLoad)
        {
            grid.UpdateItems();
        }
        else
        {
            grid.Init(true, null);
        }
    }

    /// <summary>
    /// 쿠폰 선택 처리
    /// </summary>
    /// <param name="pItem"></param>
    /// <param name="pCouponData"></param>
    /// <param name="pToggleActive"></param>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private void OnSelectCoupon(ShopHelper.CostumeShopParam pItem, NetData.Coupon pCouponData, bool pToggleActive)
    {
        if (pToggleActive == true)
        {
            // Turning a coupon on records its coupon_seq under the item ID through
            // Extension.AddCheck. Turning it off removes the key; Dictionary.Remove on a missing
            // key just returns false.
            Extension.AddCheck(couponDicList, pItem.itemID, pCouponData.coupon_seq);
        }
        else
        {
            couponDicList.Remove(pItem.itemID);
        }

        // The slot price and the totals are both refreshed, because a coupon changes the discount
        // that UpdatePrice reads through grid.GetCouponDicSale.
        grid.UpdatePriceSelectSlot();

        //가격 갱신
        CalcAllPrice();
    }

    /// <summary>
    /// 갱신된 vip 정보 갱신
    /// </summary>
    /// <param name="args"></param>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private void UpdateVipObject(params object[] args)
    {
        // Uses a params signature so it can serve as the REFRESH_PROFILE listener. It returns
        // early while the popup object is inactive, for example when another popup is above it.
        if (gameObject == null)
            return;

        if (gameObject.activeInHierarchy == false)
            return;

        //유저 본인일 경우만 가능, 선물하기 시에는 VIP 표시 비활성화
        bool bActive = targetUserSeq == -1 && (NetManager.vipStatus.discount > 0);
        objVip.SetActive(bActive);


        if (!bActive)
            return;
        if (txtVip != null)
        {
            txtVip.text = string.Format(NetTable.GetUITxt("vip_sale"), NetManager.vipStatus.discount);
        }
        if (imgVip != null)
        {
            imgVip.sprite = SprRefer.Instance.GetVipIcon(NetManager.vipStatus.vip);
        }

        // While no period is chosen there is nothing to reprice. With a period set, the grid items
        // and totals are refreshed so the VIP discount takes effect.
        if (buyPeriod == UIHelper.Period.none)
        {
            return;
        }
        grid.UpdateItems();
        CalcAllPrice();
    }

    /// <summary>
    /// 기간제 버튼 처리
    /// </summary>
    /// <param name="pPeriod">선택된 기간</param>
    /// <param name="pEnforce">강제 실행</param>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private void UpdatePeriod(UIHelper.Period pPeriod, bool pEnforce = false)
    {
        //강제가 아닌데
        if (pEnforce == false)
        {
            //기간이 같으면 탈출
            if (buyPeriod == pPeriod)
            {
                return;
            }
        }

        // Order: store the period, update the button sprites, pass the period to the grid, then
        // recompute the totals with the new period.
        buyPeriod = pPeriod;
        UpdatePeriodBtns();
        grid.UpdatePeriod(buyPeriod);
        CalcAllPrice();
    }

    /// <summary>
    /// 저장된 필드의 금액을 텍스트 필드에 반영
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private void CalcAllPrice()
    {
        //금액 초기화
        priceDn = 0;
        // Totals are rebuilt from zero and each buyList item is added through UpdatePrice.
        // Excluded items are matched by itemID, not by reference. With an empty buyList both texts
        // show 0.
        priceRb = 0;
        priceLicense = 0;
        priceBrand = 0;
        //각 가격별 산출
        for (int i = 0; i < buyList.Count; i++)
        {
            if (exceptList.Exists(x => x.itemID.Equals(buyList[i].itemID)))
            {
                continue;
            }
            // UpdatePrice may still add nothing for owned items, surprise-sale items and brand
            // items outside period i.
            UpdatePrice(true, buyList[i]);
        }

        //갱신
        txtRb.text = string.Format(NetTable.GetUITxt("common_number3"), priceRb + priceLicense + priceBrand);
        txtDn.text = string.Format(NetTable.GetUITxt("common_number3"), priceDn);
    }
    /// <summary>
    /// 단일 아이템 가격 조회 후 추가 혹은 차감
    /// </summary>
    /// <param name="pAdd">+, - 판단</param>
    /// <param name="pItem">가격 조회 할 아이템 데이터</param>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private void UpdatePrice(bool pAdd, ShopHelper.CostumeShopParam pItem)
    {
        // Owned items cost nothing, so they are skipped for both adding and subtracting.
        if (IsOwnItem(pItem.itemType, pItem.itemID))
        {
            return;
        }
        // Surprise-sale items are left out of the player's own totals, and CalcItemList leaves
        // them out of the own-purchase request too.
        if (targetUserSeq < 0 && pItem.IsSurpriseSaleItem)
        {
            return;
        }

        // Brand products have a price only for period i; for any other period they contribute 0.
        if(GameLib.ShopHelper.IsBrandProduct(pItem.viewType))
        {
            if (UIHelper.Period.i != this.buyPeriod)
            {
                return;
            }
        }
        UIHelper.Period period = buyPeriod;

        // For period i, DJ boxes and pets are priced with Period.q instead. Only the price lookup
        // uses the substituted period.
        if (period == UIHelper.Period.i)
        {
            if (pItem.itemType == ShopHelper.CostumeType.djbox ||
                pItem.itemType == ShopHelper.CostumeType.pet)
            {
                period = UIHelper.Period.q;
            }
        }

        // Own purchases use the plain sale fields and gifts use the p-prefixed ones; the i rate
        // fills both of the last two slots. The index comes from buyPeriod, not the substituted
        // period. Example: if (int)buyPeriod is 1, the rate is sale_m, or sale_pm for a gift; any
        // value outside 0 to 3 gives a rate of 0.
        int[] saleRates = targetUserSeq < 0
                        ? new int[]{ pItem.sale_w, pItem.sale_m, pItem.sale_i, pItem.sale_i }
                        : new int[]{ pItem.sale_pw, pItem.sale_pm, pItem.sale_pi, pItem.sale_pi };

        int pBuyPeriodIndex = (int)buyPeriod;
        saleRate = (pBuyPeriodIndex < 0 || pBuyPeriodIndex >= saleRates.Length) ? 0 : saleRates[pBuyPeriodIndex];

        // The price type depends on the view type and on whether this is a gift. It also decides
        // which rb total receives the price below.
        ShopHelper.PriceType priceType = ShopHelper.GetPriceType(pItem.viewType, targetUserSeq >= 0);
        

        //쿠폰 리스트에서 해당 상품에 적용중인 쿠폰을 찾아옵니다.
        int CouponDicSale = grid.GetCouponDicSale(pItem.itemID);

        int price = ShopHelper.GetItemPrice(priceType, period, pItem.parts, pItem.revalue, saleRate, false, false,CouponDicSale);
        // The currency is chosen by comparing revalue_type with the enum names. rb prices are
        // split into the License, Brand or plain Rb total by price type; dn prices go to priceDn.
        // Any other revalue_type adds nothing.
        if (pItem.revalue_type.Equals(UIHelper.Money.rb.ToString()))
        {
            // A negative amount is used when OnExceptItem unchecks an item. Example: an item
            // priced 300 that gets excluded lowers the matching total by 300.
            int calcPrice = pAdd ? price : -price;
            switch (priceType)
            {
                case ShopHelper.PriceType.License: priceLicense += calcPrice; break;
                case ShopHelper.PriceType.Brand: priceBrand += calcPrice; break;
                default: priceRb += calcPrice; break;
            }
        }
        else if (pItem.revalue_type.Equals(UIHelper.Money.dn.ToString()))
        {
            int calcPrice = pAdd ? price : -price;
            priceDn += calcPrice;
        }
        //갱신
        txtRb.text = string.Format(NetTable.GetUITxt("common_number3"), priceRb + priceLicense + priceBrand);
        txtDn.text = string.Format(NetTable.GetUITxt("common_number3"), priceDn);
    }

    /// <summary>
    /// 이미 소유한 아이템인지 판단
    /// </summary>
    /// <param name="pItemType">판단할 아이템 종류</param>
    /// <param name="pID">판단할 아이템 ID</param>
    /// <returns>소유하였을 시 : True , 소유하지 못하였을 시 : False</returns>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private bool IsOwnItem(ShopHelper.CostumeType pItemType, string pID)
    {
        DateTime tempDateTime;
        // Gift purchases never count as owned. Note this test is above 0, while the gift test
        // elsewhere is 0 or more.
        if (targetUserSeq > 0)
        {
            return false;
        }
        switch (pItemType)
        {
            case ShopHelper.CostumeType.djbox:
                NetData.DJBox djBox = NetManager.invenCostume.GetDjBoxesID(pID);
                // An item counts as owned only if it is in the inventory and its expire_dt does
                // not parse as a date. An empty or null expiry therefore means permanent
                // ownership, while a timed item with a parseable expiry can be bought again.
                if (djBox != null && !DateTime.TryParse(djBox.expire_dt, out tempDateTime))
                {
                    return true;
                }
                break;
            case ShopHelper.CostumeType.effect:
                NetData.CostumeEffect costumeEffect = NetManager.invenCostume.GetCostumeEffectsID(pID);
                if (costumeEffect != null)
                {
                    if (!DateTime.TryParse(costumeEffect.expire_dt, out tempDateTime))
                    {
                        return true;
                    }
                }
                break;
            case ShopHelper.CostumeType.costume:
                NetData.Costume costume = NetManager.invenCostume.GetCostumesID(pID);
                if (costume != null && !DateTime.TryParse(costume.expire_dt, out tempDateTime))
                {
                    return true;
                }
                break;
            case ShopHelper.CostumeType.pet:
                NetData.Pet pet = NetManager.invenCostume.GetPetsID(pID);
                if (pet != null)
                {
                    if (!DateTime.TryParse(pet.expire_dt, out tempDateTime))
                    {
                        return true;
                    }
                }
                break;
            case ShopHelper.CostumeType.emot:
                NetData.Emoticon emoticon = NetManager.invenCostume.GetEmoticonID(pID);
                if (emoticon != null && !DateTime.TryParse(emoticon.expire_dt, out tempDateTime))
                {
                    return true;
                }
                break;
            case ShopHelper.CostumeType.motion:
                NetData.Motion motion = NetManager.invenCostume.GetMotionID(pID);
                if (motion != null)
                {
                    if (!DateTime.TryParse(motion.expire_dt, out tempDateTime))
                    {
                        return true;
                    }
                }
                break;
        }
        return false;
    }

    /// <summary>
    /// 아이템에 체크를 했을 때
    /// </summary>
    /// <param name="pExcept">체크 유무</param>
    /// <param name="pItem">아이템 데이터</param>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private void OnExceptItem(bool pExcept, ShopHelper.CostumeShopParam pItem)
    {
        if (pExcept == true)
        {
            // List.Remove below drops the first entry equal to pItem, while pricing and purchasing
            // match exclusions by itemID.
            exceptList.Add(pItem);
        }
        else
        {
            exceptList.Remove(pItem);
        }

        //가격갱신
        if (IsOwnItem(pItem.itemType, pItem.itemID))
        {
            //추가된 용도 = 이미 보유한 아이템
        }
        else
        {
            //선택된 건 가격 갱신
            if (bCartRemove == false)
            {
                // Checking an item excludes it and subtracts its price; unchecking adds the price
                // back.
                UpdatePrice(!pExcept, pItem);
            }
        }

        //목록 갱신
        grid.UpdateExceptList(exceptList);
    }

    /// <summary>
    /// 현재 상품 모음으로 코디 팝업 열기
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private void OnOpenCoordi()
    {
        //코디 셋팅
        List<string> openCoordi = new List<string>();
        // Seven empty slots, one per avatar part slot index 0 to 6; an empty string means nothing
        // is worn in that slot.
        openCoordi.Add(string.Empty);
        openCoordi.Add(string.Empty);
        openCoordi.Add(string.Empty);
        openCoordi.Add(string.Empty);
        openCoordi.Add(string.Empty);
        openCoordi.Add(string.Empty);
        openCoordi.Add(string.Empty);
        bool bGender = true;
        string MySex = NetManager.user.sex;
        // Same gender rule as UpdateBtnActivate. If any equipped item is for another gender, the
        // slots stay empty and the coordination popup opens without preset items.
        for (int i = 0; i < equipList.Count; i++)
        {
            if (bGender && string.IsNullOrEmpty(equipList[i].gender) == false && !equipList[i].gender.Equals("a")
               && !equipList[i].gender.Equals(MySex))
            {
                bGender = false;
                break;
            }
        }
        //다른 성별 상품이 있을 경우 코디 셋팅 안함
        if (bGender)
        {
            for (int slot = 0; slot < 7; slot++)
            {
                // Skips slots already filled earlier in this loop by a set costume.
                if (!string.IsNullOrEmpty(openCoordi[slot]))
                    continue;

                // The part for this slot comes from AVATAR_PARTS.GetParts; the first equipped item
                // with that part fills the slot.
                UIHelper.PartsCostume pEquipPart = AVATAR_PARTS.GetParts(slot);
                ShopHelper.CostumeShopParam targetCostumeParam = null;
                for (int i = 0; i < equipList.Count; i++)
                {
                    if (equipList[i].parts == pEquipPart)
                    {
                        targetCostumeParam = equipList[i];
                        break;
                    }
                }

                if (targetCostumeParam != null)
                {
                    //세트의상이면
                    if (targetCostumeParam.set_id > 0)
                    {
                        // A set item fills every slot its set members cover, possibly overwriting
                        // slots filled earlier.
                        List<AvatarCostumeParam> setCostumes = ShopHelper.GetSetItemList(targetCostumeParam.set_id);
                        for (int i = 0; i < setCostumes.Count; i++)
                        {
                            int partsSlot = (int)setCostumes[i].parts;
                            // Part values above 4 shift down one slot. Example: a part whose value
                            // is 6 goes into slot 5, while a part with value 4 stays in slot 4.
                            if (partsSlot > 4)
                                partsSlot--;
                            openCoordi[partsSlot] = setCostumes[i].costume_id;
                        }
                    }
                    else
                    {
                        openCoordi[slot] = targetCostumeParam != null ? targetCostumeParam.itemID : string.Empty;
                    }
                }
            }
        }

        // Page callers open a new coordination popup. Popup callers close this popup and pass the
        // slots to the coordination popup that is then current, if there is one.
        if (nowCallType == CallType.Page)
        {
            PopMyCoordi popupMyCoordi = SingletonWithMono<PopupManager>.Instance.OpenPopup<PopMyCoordi>();
            popupMyCoordi.InitData(openCoordi);
        }
        else
        {
            SingletonWithMono<PopupManager>.Instance.ClosePopup();
            PopMyCoordi popupMyCoordi = SingletonWithMono<PopupManager>.Instance.GetCurrentPopup<PopMyCoordi>();
            if (popupMyCoordi != null)
            {
                popupMyCoordi.InitData(openCoordi);
            }
        }
    }
    [MethodImpl(MethodImplOptions.NoInlining)]
    private void OnRemoveMode()
    {
        // Enters remove mode; if the grid is already in remove mode, BuildGrid returns without
        // changes.
        BuildGrid(true);
    }
    [MethodImpl(MethodImplOptions.NoInlining)]
    private void OnRemove()
    {
        // With nothing checked there is nothing to delete, so only a notice is shown.
        if(exceptList.Count == 0)
        {
            UISceneController.Instance.AlertBox(new AlertBox.AlertParam(AlertBox.AlertType.CONFIRM, new Vector2(700, 400),
                                                NetTable.GetUITxt("store_cart_wishlist_del_2"),
                                                32,
                                                "message_btn_confirm",
                                                "message_btn_cancel",
                                                string.Empty,
                                                string.Empty));
            return;
        }

        // Deletion happens only after the player confirms.
        UISceneController.Instance.AlertBox(new AlertBox.AlertParam(AlertBox.AlertType.SELECTABLE, new Vector2(700, 400),
                                            NetTable.GetUITxt("store_cart_wishlist_del_1"),
                                            32,
                                            "message_btn_confirm",
                                            "message_btn_cancel",
                                            string.Empty,
                                            string.Empty), (pSelect) =>
                                            {
                                                if (pSelect != AlertBox.UserSelect.OK)
                                                {
                                                    return;
                                                }
                                                // Each checked item is removed from cartList by
                                                // itemID and from the saved cart. A single Update
                                                // call follows the loop.
                                                for (int i = 0; i < exceptList.Count; i++)
                                                {
                                                    cartList.RemoveAll(x => x.itemID.Equals(exceptList[i].itemID));
                                                    GameConfiguration.Instance.RemoveCartItem(exceptList[i].itemID, false);
                                                }
                                                GameConfiguration.Instance.Update();
                                                // UpdateData rebuilds buyList from the trimmed
                                                // cartList and returns the grid to normal mode.
                                                UpdateData();
                                            });
    }

#endregion

#region Server
    /// <summary>
    /// 일괄구매
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private void OnBatchBuy()
    {
        // Uses the running totals, so excluded, owned and skipped items are already left out.
        int totalDn = priceDn;
        int totalRb = priceRb + priceLicense + priceBrand;
        // A total of 0 in both currencies means nothing payable is selected, so only a notice is
        // shown.
        if (totalDn == 0 && totalRb == 0)
        {
            UISceneController.Instance.AlertBox(new AlertBox.AlertParam(AlertBox.AlertType.CONFIRM, new Vector2(700, 400),
                                                NetTable.GetUITxt("dress_notbuy"),
                                                32,
                                                "message_btn_confirm",
                                                "message_btn_cancel",
                                                string.Empty,
                                                string.Empty));
            return;
        }
        // The rb total, including license and brand prices, is checked first; if both currencies
        // are short, the ruby charge popup is shown.
        if(totalRb > NetManager.monetary.rb)
        {
            ShowChargePopup(true);
            return;
        }
        if(totalDn > NetManager.monetary.dn)
        {
            ShowChargePopup(false);
            return;
        }
        //팝업 대상자 변경
        string buyText = string.Empty;
        // For own purchases, the confirmation text depends on the tab and on whether an unowned,
        // unexcluded pet or DJ box is being bought with period i. Gifts always use the gift
        // question.
        if (targetUserSeq < 0)
        {
            if (nowTab == Tab.EquipItems)
            {
                buyText = !IsInPetOrDJ() || buyPeriod != UIHelper.Period.i ? NetTable.GetUITxt("store_costume_wearing_pruchase_msg") : NetTable.GetUITxt("store_costume_wearing_pruchase_msg1");
            }
            else if (nowTab == Tab.Cart)
            {
                if (IsInPetOrDJ())
                {
                    buyText = buyPeriod == UIHelper.Period.i ? NetTable.GetUITxt("store_costume_wearing_pruchase_msg3") : NetTable.GetUITxt("store_costume_wearing_pruchase_msg2");
                }
                else
                {
                    buyText = NetTable.GetUITxt("store_costume_wearing_pruchase_msg2");
                }
            }
        }
        else
        {
            buyText = NetTable.GetUITxt("wanthave_giftquestion");
        }
        UISceneController.Instance.AlertBox(new AlertBox.AlertParam(AlertBox.AlertType.SELECTABLE, new Vector2(750, 450),
                                            buyText,
                                            32,
                                            "message_btn_confirm",
                                            "message_btn_cancel",
                                            string.Empty,
                                            string.Empty), (pSelect) =>
                                            {
                                                if (pSelect != AlertBox.UserSelect.OK)
                                                {
                                                    return;
                                                }
                                                // Only an OK answer sends the request.
                                                OnSendBuy();
                                            });
    }

    

    /// <summary>
    /// 구매 대상에 보유하지 않은 펫이나 DJ박스가 있는가?
    /// </summary>
    /// <returns>True : 구매 대상에 펫 or DJ박스 있음 / False : 없음</returns>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private bool IsInPetOrDJ()
    {
        // Applies the same owned and excluded filters as the pricing, and returns true at the
        // first pet or DJ box that passes them.
        for(int index = 0; index < buyList.Count; index++)
        {
            if (IsOwnItem(buyList[index].itemType, buyList[index].itemID))
            {
                //이미 보유한 아이템
                continue;
            }
            if (exceptList.Exists(x => x.itemID.Equals(buyList[index].itemID)))
            {
                continue;
            }

            if (buyList[index].itemType == ShopHelper.CostumeType.pet || buyList[index].itemType == ShopHelper.CostumeType.djbox)
                return true;
        }
        return false;
    }

    /// <summary>
    /// 서버 전송용 데이터 셋팅
    /// </summary>
    /// <param name="pNormals"></param>
    /// <param name="pCoupons"></param>
    /// <param name="pSurpriseBuyList"></param>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private void CalcItemList(ref List<string> pNormals, ref List<int> pCoupons, ref List<NetData.CostumeBasket> pSurpriseBuyList )
    {
        // Filters buyList the same way the totals were built: own-purchase surprise-sale items,
        // owned items and excluded items are skipped. The results are added to pNormals and
        // pCoupons in matching positions.
        for (int index = 0; index < buyList.Count; index++)
        {
            if (buyList[index].IsSurpriseSaleItem && targetUserSeq < 0)
            {
                continue;
            }

            ShopHelper.CostumeType pItemType = buyList[index].itemType;
            string strID = buyList[index].itemID;
            // Coupon seq comes from the grid for this item ID.
            int CouponSeq = grid.GetCouponDicSeq(buyList[index].itemID);

            if (IsOwnItem(pItemType,strID))
            {
                //이미 보유한 아이템
                continue;
            }
            if (exceptList.Exists(x => x.itemID.Equals(strID)))
            {
                continue;
            }

            // Brand products are left out only for periods w and m.
            if (ShopHelper.IsBrandProduct(buyList[index].viewType))
            {
                if (buyPeriod == UIHelper.Period.w || buyPeriod == UIHelper.Period.m)
                {
                    continue;
                }
            }

            if (pItemType == ShopHelper.CostumeType.costume)
            {
                // A costume set is sent as each member costume ID, with the coupon on the first
                // entry only. Example: a three-piece set with coupon seq 17 adds coupons 17, 0 and
                // 0, which keeps both lists aligned.
                if (buyList[index].set_id > 0)
                {
                    //코스튬 세트면 세트의 코스튬 id를 모두 추가
                    List<GameLib.AvatarCostumeParam> setItemList = ShopHelper.GetSetItemList(buyList[index].set_id);
                    for (int idx = 0; idx < setItemList.Count; idx++)
                    {
                        //코스튬 Coupon적용은 최초 1회만 진행
                        pCoupons.Add(idx == 0 ? CouponSeq : (int)0);
                        pNormals.Add(setItemList[idx].costume_id);
                    }

                }
                else
                {
                    // Single costumes and all other item types each add one ID with their coupon
                    // seq.
                    pCoupons.Add(CouponSeq);
                    pNormals.Add(buyList[index].itemID);
                }
            }
            //코스튬 이외 아이템들
            else
            {
                pCoupons.Add(CouponSeq);
                pNormals.Add(buyList[index].itemID);
            }
        }
    }

    /// <summary>
    /// 선택 상품 구매 일괄구매 처리
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private void OnSendBuy()
    {
        List<string> pBuyList = new List<string>();
        List<int> pUseCoupons = new List<int>();
        List<NetData.CostumeBasket> pSurpriseBuyList = new List<NetData.CostumeBasket>();
        CalcItemList(ref pBuyList,ref pUseCoupons, ref pSurpriseBuyList);

        // When nothing passes the filters, no request is sent and no loader is shown.
        if (pBuyList.Count <= 0 && pSurpriseBuyList.Count <= 0)
        {
            return;
        }
        OnBuy(pBuyList, pUseCoupons, pSurpriseBuyList);
    }

    /// <summary>
    /// 상품 구매 처리
    /// </summary>
    /// <param name="pBuyList">상품ID 리스트</param>
    /// <param name="pUseCoupons">적용 쿠폰 리스트</param>
    /// <param name="pSurpriseBuyList">깜짝 할인 상품 리스트</param>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private void OnBuy(List<string> pBuyList, List<int> pUseCoupons, List<NetData.CostumeBasket> pSurpriseBuyList)
    {
        // The loader shown here is hidden in OnCompleteBuy or in the matching branch of
        // OnFailedBuy.
        UISceneController.Instance.TCPLoader(true);
        // The client-side totals and coupon list are sent together with the IDs; only
        // LIST_CONTENT_BUY_SUCCESS counts as success.
        NetManager.BuyCostume(pBuyList, buyPeriod, priceRb, priceDn, priceLicense, priceBrand, false, targetUserSeq, pUseCoupons, pSurpriseBuyList, 0, 0, 0, false, (errCode) =>
        {
            if (errCode == NetManager.ErrorCode.LIST_CONTENT_BUY_SUCCESS)
            {
                OnCompleteBuy();
            }
            else
            {
                OnFailedBuy(errCode);
            }
        });
    }

    /// <summary>
    /// 구매 성공 시 실시
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private void OnCompleteBuy()
    {
        UISceneController.Instance.TCPLoader(false);

        SoundManager.Instance.PlaySfx(SoundManager.SfxName.shop_costume_purchase);

        // Also triggers this popup's own REFRESH_PROFILE listener, which is still registered at
        // this point.
        CustomEventManager.DispatchEvent(CustomEvt.REFRESH_PROFILE);

        //구매 완료된 상품을 장바구니에서 제거
        if (buyPeriod == UIHelper.Period.i)
        {
            for (int i = 0; i < buyList.Count; i++)
            {
                string strID = buyList[i].itemID;
                if ((exceptList.Exists(x => x.itemID.Equals(strID))) ||
                   (buyList[i].itemType == ShopHelper.CostumeType.pet) ||
                   (buyList[i].itemType == ShopHelper.CostumeType.djbox))
                {
                    //건너 뛴 대상들은 제거 하지 않는다
                    continue;
                }
                GameConfiguration.Instance.RemoveCartItem(strID, false);
            }
            GameConfiguration.Instance.Update();
        }

        // Page callers get a refresh event and one ClosePopup. Own purchases from a Popup get a
        // refresh and two ClosePopup calls. Gifts from a Popup get one ClosePopup.
        if (nowCallType == CallType.Page)
        {
            CustomEventManager.DispatchEvent(CustomEvt.REFRESH_OWN_COSTUME_LIST);
        }
        else if (targetUserSeq == -1)
        {
            CustomEventManager.DispatchEvent(CustomEvt.REFRESH_OWN_COSTUME_LIST);
            SingletonWithMono<PopupManager>.Instance.ClosePopup();
        }

        SingletonWithMono<PopupManager>.Instance.ClosePopup();
    }

    /// <summary>
    /// 구매 실패 시 실시
    /// </summary>
    /// <param name="pErrCode">Err 코드</param>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private void OnFailedBuy(NetManager.ErrorCode pErrCode)
    {

        switch (pErrCode)
        {
            // Price, license-expiry and surprise-discount errors show the server message and
            // reload the product list. The loader stays up until RefreshShopProduct's callback
            // hides it.
            case NetManager.ErrorCode.ERROR_PRICE_DIFFERENT_0:
            case NetManager.ErrorCode.ERROR_PRICE_DIFFERENT_1:
            case NetManager.ErrorCode.ERROR_LICENSE_ITEM_EXPIRED:
            case NetManager.ErrorCode.ERROR_SURPRISEDISCOUNT_03:
            case NetManager.ErrorCode.ERROR_SURPRISEDISCOUNT_04:
            case NetManager.ErrorCode.ERROR_SURPRISEDISCOUNT_05:
                {
                    UISceneController.Instance.AlertBox(new AlertBox.AlertParam(AlertBox.AlertType.CONFIRM, new Vector2(700, 400),
                                                        NetTable.GetSystemTxt(pErrCode.ToString()),
                                                        32,
                                                        "message_btn_confirm",
                                                        "message_btn_cancel",
                                                        string.Empty,
                                                        string.Empty));

                    RefreshShopProduct();

                    // In Popup mode this popup closes now; RefreshShopProduct closes another one
                    // when its reload succeeds.
                    if (nowCallType == CallType.Popup)
                    {
                        SingletonWithMono<PopupManager>.Instance.ClosePopup();
                    }
                }
                break;
            // A den shortage reported by the server opens the den charge prompt.
            case NetManager.ErrorCode.ERROR_DEN_LACK_1:
                {
                    UISceneController.Instance.TCPLoader(false);
                    ShowChargePopup(false);
                }
                break;
            // These ruby-related codes open the ruby charge prompt.
            case NetManager.ErrorCode.ERROR_STORYMODE_RESULT_SHORTAGE_RUBY_1:
            case NetManager.ErrorCode.ERROR_LICENSE_ITEM_RB_LACK:
            case NetManager.ErrorCode.ERROR_SURPRISEDISCOUNT_00:
                {
                    UISceneController.Instance.TCPLoader(false);
                    ShowChargePopup(true);
                }
                break;
            default:
                {
                    UISceneController.Instance.TCPLoader(false);
                    // Any other code shows the system text found under the enum name.
                    string errorTxt = NetTable.GetSystemTxt(pErrCode.ToString());
                    ShowAlert(errorTxt);
                }
                break;
        }
    }
    /// <summary>
    /// 서버에서 다이나믹 할인 리스트 요청
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private void RefreshShopProduct()
    {
        UISceneController.Instance.TCPLoader(true);
        // Reloads the costume product list. On success it stores the list, notifies Page callers
        // and closes the current popup; on failure it shows the error text.
        NetManager.CostumeProductsRefresh(true, (error, pBadgeSaleInfo) =>
        {
            UISceneController.Instance.TCPLoader(false);
            if (error == NetManager.ErrorCode.LIST_CONTENT_GET_SUCCESS)
            {
                GameLib.ShopHelper.SetProductList(pBadgeSaleInfo);

                if (nowCallType == CallType.Page)
                {
                    CustomEventManager.DispatchEvent(CustomEvt.REFRESH_OWN_COSTUME_LIST);
                }
                SingletonWithMono<PopupManager>.Instance.ClosePopup();
            }
            else
            {
                UISceneController.Instance.AlertBox(new AlertBox.AlertParam(AlertBox.AlertType.CONFIRM, new Vector2(700, 400),
                                                    NetTable.GetSystemTxt(error.ToString()),
                                                    32,
                                                    "message_btn_confirm",
                                                    "message_btn_cancel",
                                                    string.Empty,
                                                    string.Empty));
            }
        });
    }

#endregion
#region Shop
    /// <summary>
    /// 재화 부족 시 충전 팝업 호출
    /// </summary>
    /// <param name="isRuby">루비 부족 여부</param>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private void ShowChargePopup(bool isRuby)
    {
        // Shared by the client-side balance checks in OnBatchBuy and the shortage codes in
        // OnFailedBuy.
        string msg = isRuby ? NetTable.GetUITxt("ruby_lack") : NetTable.GetUITxt("den_lack");
        // Ruby shortages open the ruby store; all others open the den exchange store.
        UIStore.IAP iapType = isRuby ? UIStore.IAP.RUBY : UIStore.IAP.DEN;

        UISceneController.Instance.AlertBox(new AlertBox.AlertParam(AlertBox.AlertType.SELECTABLE, new Vector2(700, 400),
                                                        msg,
                                                        32,
                                                        "message_btn_confirm",
                                                        "message_btn_cancel",
                                                        string.Empty,
                                                        string.Empty), (pSelect) =>
                                                        {
                                                            if (pSelect != AlertBox.UserSelect.OK)
                                                                return;
                                                            // The store opens only if the player confirms.
                                                            UISceneController.Instance.SpwanStoreIAP(iapType);
                                                        });
    }

    /// <summary>
    /// 팝업 호출부
    /// </summary>
    /// <param name="msg">메세지</param>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private void ShowAlert(string msg)
    {
        // A confirm-only alert used to show server error text that has no dedicated handling.
        UISceneController.Instance.AlertBox(new AlertBox.AlertParam(AlertBox.AlertType.CONFIRM, new Vector2(700, 400),
                                            msg,
                                            32,
                                            "message_btn_confirm",
                                            "message_btn_cancel",
                                            string.Empty,
                                            string.Empty));
    }
#endregion
}
