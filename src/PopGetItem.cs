/*
 * Shows a popup of obtained rewards, six per page in up to two rows of three, with prev/next
 * paging. A caller fills it through SetItem or Set3DItem, and InitData then clears any completion
 * listener, so SetCompleteListener must be called after those. Item and costume types in the list
 * start server refreshes, which run one after the other. OnLeave runs the listener, restores the
 * 3D camera and skips base.OnLeave while an in-app or package purchase is spawned. OnOpenItemShop
 * clears the listener before closing, so that path never runs it.
 */
using GameLib;
using static GameLib.NetData;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Get item 팝업
/// </summary>
public class PopGetItem : UIBasePopup
{
    public delegate void OnCompleteCallBack();
    /// <summary>
    /// Run once by OnLeave; SetItem and InitData reset it to null.
    /// </summary>
    private OnCompleteCallBack onCompleteCallBack = null;

    /// <summary>
    /// Page size. The per-slot arrays rtItems, objJackpot, objNotObtains and rewardBase are indexed
    /// by slot up to MAX_ITEM_CNT - 1, so each needs at least six entries.
    /// </summary>
    readonly int MAX_ITEM_CNT = 6;
    readonly int MAX_PER_LINE = 3;
    readonly int ITEM_SIZE_X = 225;
    readonly int ITEM_SIZE_Y = 225;
    readonly int CONFIRM_DEFALUT_POS_Y = -323;
    readonly int CONFIRM_COUPLE_MISSION_POS_Y = -366;

    public RectTransform[] rtItems;
    public RectTransform rectConfirm;

    public GameObject[] objJackpot;
    public GameObject[] objNotObtains;
    public GameObject[] objNotWeddingTips;
    public GameObject objDefaultTitle;
    public GameObject objCoupleMissionTitle;
    public GameObject objCoupleMission;

    public Sprite[] sprArrow;

    public Button btnPrev;
    public Button btnNext;
    public Button btnConfirm;
    public Button btnMoveItemShop;

    public BaseMain mainScript;

    /// <summary>
    /// Either built by SetItem(List&lt;ObtainObj&gt;) or taken as the caller's own list in the
    /// tutorial overload. Later changes the caller makes to that list therefore show on page
    /// changes.
    /// </summary>
    List<ObtainGacha> itemList;
    bool active3dCam = false;
    /// <summary>
    /// Pages count from 1, so curPage ranges over 1..endPage.
    /// </summary>
    int curPage;
    int endPage;

    [SerializeField]
    private RewardBase[] rewardBase;

    /// <summary>
    /// 확인 버튼 클릭 후 처리될 이벤트를 등록.
    /// </summary>
    public void SetCompleteListener(OnCompleteCallBack callback)
    {
        onCompleteCallBack = callback;
    }

    /// <summary>
    /// 오픈.
    /// </summary>
    public override void OnEnter()
    {
        // Falls back to a scene search when the inspector field is empty. If no BaseMain exists,
        // camera handling is skipped here and in OnLeave.
        if (mainScript == null)
            mainScript = UnityEngine.Object.FindObjectOfType(typeof(BaseMain)) as BaseMain;
        if (mainScript != null)
            mainScript.SetActiveCam3dFromPopEnter(UIHelper.Cam3dDepth.OVERLAYPOP, 0f, 0f, -21.075f, 0f, 0f, 0f);


        // Listeners are cleared first so that reopening the popup does not stack duplicate confirm
        // handlers.
        btnConfirm.onClick.RemoveAllListeners();
        btnConfirm.onClick.AddListener(OnClickConfirm);

        // Hides every slot so nothing from a previous opening shows before SetItem lays out the
        // new page.
        ResetItemList();
    }

    /// <summary>
    /// 닫힘.
    /// </summary>
    public override void OnLeave()
    {
        // 지정된 프로세스
        if (onCompleteCallBack != null)
            onCompleteCallBack();

        // refresh camera
        if (mainScript != null)
            mainScript.SetActiveCam3dFromPopLeave(this.active3dCam, 0f, 0f, -8.43f, 0f, 0f, 0f);

        // set title
        objDefaultTitle.SetActive(false);
        // While an in-app or package purchase is spawned, the popup returns before base.OnLeave.
        // The callback and camera reset above still run.
        objCoupleMissionTitle.SetActive(false);

        if (UISceneController.Instance.IsSpawnIAP()) //인앱 결제와 연관이 있는경우
            return;

        if (UISceneController.Instance.IsSpawnPackage()) //패키지 상품결제와 연관있는 경우          
            return;

        base.OnLeave();
    }

    /// <summary>
    /// 3D 아이템 상자(리워드) 획득 아이템 표시
    /// </summary>
    /// <param name="pList">획득 리스트</param>
    public void Set3DItem(List<ObtainObj> pList, bool bActive3dCam = false)
    {
        // refresh camera
        if (mainScript != null)
            mainScript.SetActiveCam3dFromPopEnter(UIHelper.Cam3dDepth.BASE, 0f, 0f, -21.075f, 0f, 0f, 0f);
        // Same as SetItem with default titles and no mission tip; only the camera depth differs
        // (BASE instead of OVERLAYPOP).
        SetItem(pList, bActive3dCam);
    }

    /// <summary>
    /// 아이템 획득 메뉴.
    /// </summary>
    /// <param name="pList">획득 리스트.</param>
    /// <param name="bCoupleMissionTitle"> 미션 타이틀 </param>
    /// <param name="bCoupleMissionTip"> 미션팁 표시 여부 </param>
    public void SetItem(List<ObtainObj> pList, bool bActive3dCam = false, bool bCoupleMissionTitle = false, bool bCoupleMissionTip = false, List<ObtainObj> pOriginObtainList = null)
    {
        // Runs before the list is built so the titles, tip and confirm position match this call
        // even if an earlier call used mission mode.
        SetObjectState(bCoupleMissionTitle, bCoupleMissionTip);
        bool bError = false;
        itemList = new List<ObtainGacha>();
        for (int i = 0; i < pList.Count; i++)
        {
            // An entry with a null type or id is still added to the list. The flag only raises one
            // alert after the list is complete.
            if (pList[i].type == null || pList[i].id == null)
            {
                //쌍쌍미션 서버 데이터 오류시 에러 교체 (만약 이 오류가 생겼을 경우 리소스에 오류가 있어서 보상 아닌 걸 넘겨준거기 때문에 직접 찾아서 수정해 줘야함)
                bError = true;
            }
            ObtainGacha cObtain = new ObtainGacha();
            cObtain.id = pList[i].id;
            // Jackpot is fixed to "0", so items from this overload never show the jackpot marker.
            cObtain.jackpot = "0";
            cObtain.qty_days = pList[i].qty_days;
            cObtain.type = pList[i].type;
            itemList.Add(cObtain);
        }

        // Entries from the original list missing from the obtained list are appended as not
        // obtained; matching needs both id and type.
        if (pOriginObtainList != null)
        {
            // Each origin entry absent from pList is appended as not obtained, so those slots show
            // the objNotObtains overlay. object.Equals tolerates nulls, and two null ids count as
            // a match.
            for (int i = 0; i < pOriginObtainList.Count; i++)
            {
                ObtainObj cOriginObtained = pOriginObtainList[i];
                bool bCheckObtained = false;
                for (int j = 0; j < pList.Count; j++)
                {
                    ObtainObj cObtain = pList[j];
                    if (Equals(cObtain.id, cOriginObtained.id) && Equals(cObtain.type, cOriginObtained.type))
                    {
                        bCheckObtained = true;
                        break;
                    }
                }
                if (bCheckObtained == false)
                {
                    ObtainGacha cObtain = new ObtainGacha();
                    cObtain.id = pOriginObtainList[i].id;
                    cObtain.jackpot = "0";
                    cObtain.qty_days = pOriginObtainList[i].qty_days;
                    cObtain.type = pOriginObtainList[i].type;
                    cObtain.bObtain = false;
                    itemList.Add(cObtain);
                }
            }
        }

        //쌍쌍미션 서버 데이터 오류시 에러 교체
        if (bError)
        {
            UISceneController.Instance.AlertBox(new AlertBox.AlertParam(AlertBox.AlertType.CONFIRM, new Vector2(700, 260f), NetTable.GetUITxt("error_client_server_out")));
        }

        // Must come last because it pages and lays out the finished itemList.
        InitData(bActive3dCam);
    }

    /// <summary>
    /// 리스트 튜토리얼용.
    /// </summary>
    /// <param name="pList">획득 리스트.</param>
    public void SetItem(List<ObtainGacha> pList, bool bActive3dCam = false)
    {
        // Uses the default state, meaning default title, no tip and the default confirm position.
        SetObjectState();

        itemList = pList;
        InitData(bActive3dCam);
    }

    /// <summary>
    /// 커플 데이터에 따른 표시 오브젝트 변경
    /// </summary>
    /// <param name="bCoupleMissionTitle">커플 미션일 경우 타이틀도 변경한다</param>
    /// <param name="bCoupleMissionTip">팁 표시 유무</param>
    private void SetObjectState(bool bCoupleMissionTitle = false, bool bCoupleMissionTip = false)
    {
        objDefaultTitle.SetActive(!bCoupleMissionTitle);
        objCoupleMissionTitle.SetActive(bCoupleMissionTitle);
        objCoupleMission.SetActive(bCoupleMissionTip);
        // The confirm button moves lower (-366 instead of -323) to leave room for the mission tip.
        rectConfirm.anchoredPosition = Vector2.one.SetY(bCoupleMissionTip ? CONFIRM_COUPLE_MISSION_POS_Y : CONFIRM_DEFALUT_POS_Y);
        if (!bCoupleMissionTip)
            return;

        // The item-shop button and non-wedding tips appear only for an unmarried user. The
        // listener is always cleared, so a hidden button never keeps an old handler.
        bool bCount = NetManager.user.isMarriage == false;
        btnMoveItemShop.gameObject.SetActive(bCount);
        btnMoveItemShop.onClick.RemoveAllListeners();
        if (bCount)
            btnMoveItemShop.onClick.AddListener(OnOpenItemShop);
        for (int i = 0; i < objNotWeddingTips.Length; i++)
        {
            objNotWeddingTips[i].SetActive(bCount);
        }
    }

    /// <summary>
    /// 초기화.
    /// </summary>
    private void InitData(bool bActive3dCam = false)
    {
        // Clearing here means a listener set before SetItem is lost. Register it after SetItem.
        onCompleteCallBack = null;
        active3dCam = bActive3dCam;

        // The server refresh starts before paging and does not delay the layout below.
        RefreshItemList();
        SingletonWithMono<SoundManager>.Instance.PlaySfx(SoundManager.SfxName.reward_popup, 0f, false, SoundManager.FadeState.None, 0f);
        curPage = 1;
        // For example, 7 items give ceil(7/6.0) = 2 pages. An empty list still gives 1 page, so
        // curPage == endPage holds.
        endPage = Mathf.Max(1, Mathf.CeilToInt(itemList.Count / (float)MAX_ITEM_CNT));
        SetItemList();
        // Arrows appear only with more than one page. ClearAndAddListener keeps repeated SetItem
        // calls from stacking handlers.
        bool bSetActive = endPage > 1;
        btnPrev.gameObject.SetActive(bSetActive);
        btnNext.gameObject.SetActive(bSetActive);
        if (bSetActive)
        {
            btnPrev.ClearAndAddListener(OnClickBtnPrev);
            btnNext.ClearAndAddListener(OnClickBtnNext);
            UpdateBtnArrows();
        }
    }

    private void UpdateBtnArrows()
    {
        // Disabling the Button component blocks clicks. The sprite shows sprArrow[0] when disabled
        // and sprArrow[1] when enabled.
        btnPrev.enabled = curPage != 1;
        btnPrev.GetComponent<Image>().sprite = !btnPrev.enabled ? sprArrow[0] : sprArrow[1];
        btnNext.enabled = curPage < endPage;
        btnNext.GetComponent<Image>().sprite = !btnNext.enabled ? sprArrow[0] : sprArrow[1];
    }

    private void ResetItemList()
    {
        int i = 0;
        for (; i < rtItems.Length; i++)
        {
            rtItems[i].gameObject.SetActive(false);
        }
    }

    private void SetItemList()
    {
        int totalCnt = 0;

        // Any page before the last is full. On the last page the remainder is used, except that an
        // exact multiple fills it: 7 items give 1 on page 2, while 12 items give 6.
        if (curPage != endPage)
        {
            totalCnt = MAX_ITEM_CNT;
        }
        else if (itemList.Count == 0 || itemList.Count % MAX_ITEM_CNT != 0)
        {
            totalCnt = itemList.Count % MAX_ITEM_CNT;
        }
        else
        {
            totalCnt = MAX_ITEM_CNT;
        }

        // Up to three items go on one row; otherwise the first row takes three and the second
        // takes the rest. For example, 5 items give rows of 3 and 2.
        int line = totalCnt > MAX_PER_LINE ? 2 : 1;
        int firstCnt = line == 2 ? totalCnt - (totalCnt - MAX_PER_LINE) : totalCnt;
        int secondCnt = totalCnt - firstCnt;

        // Rows are centred on x = 0 using integer division. Three items sit at -225, 0, 225. Two
        // items start at -225 + 112 = -113, giving -113 and 112.
        float xStartPos = firstCnt % 2 == 1 ? -ITEM_SIZE_X * (firstCnt / 2) : -ITEM_SIZE_X * (firstCnt / 2) + (ITEM_SIZE_X / 2);
        // With two rows the first row sits at y = 112 and the second at 112 - 225 = -113.
        float yStartPos = line == 1 ? 0 : ITEM_SIZE_Y / 2;

        bool bSecondXCheck = false;

        int totalCount = Mathf.Min(totalCnt, MAX_ITEM_CNT);
        for (int i = 0; i < totalCount; ++i)
        {
            // Runs once, at the first slot of the second row, and recentres x for that row's own
            // count.
            if (i >= firstCnt && !bSecondXCheck)
            {
                yStartPos -= ITEM_SIZE_Y;
                xStartPos = secondCnt % 2 == 1 ?
                    -ITEM_SIZE_X * (secondCnt / 2) : -ITEM_SIZE_X * (secondCnt / 2) + (ITEM_SIZE_X / 2);
                bSecondXCheck = true;
            }
            rtItems[i].anchoredPosition = new Vector2(xStartPos, yStartPos);
            // Slot i on page p maps to list index i + 6(p - 1), so slot 0 on page 2 shows item 6.
            ObtainGacha cGacha = itemList[i + MAX_ITEM_CNT * (curPage - 1)];
            objJackpot[i].SetActive(cGacha.jackpot.Equals("1"));
            objNotObtains[i].SetActive(!cGacha.bObtain);

            rewardBase[i].UpdateReward(cGacha);

            rtItems[i].gameObject.SetActive(true);
            xStartPos += ITEM_SIZE_X;
        }
    }

    #region private method

    /// <summary>
    /// 아이템 리스트 갱신
    /// </summary>
    private void RefreshItemList()
    {
        // A single pass records whether any item or any costume/set entry is present; other types
        // need no refresh.
        bool isItemExist = false;
        bool refreshCostume = false;
        for (int i = 0; i < itemList.Count; i++)
        {
            UIHelper.ObtainType type = UIHelper.ToEnumObtain(itemList[i].type);
            if (type == UIHelper.ObtainType.item)
                isItemExist = true;
            else if (type == UIHelper.ObtainType.costume || type == UIHelper.ObtainType.set)
                refreshCostume = true;
        }

        if (refreshCostume == false && isItemExist == false)
            return;

        // 아이템이 있을 때 서버에서 상품 정보 가져온 후에 리프레쉬 진행
        if (isItemExist)
        {
            // Costumes are refreshed inside the item callback so the two requests run in sequence.
            // The callback also runs after an item error.
            ReqItemRefresh(() =>
            {
                if (refreshCostume)
                    ReqCostumeRefresh();
            });
        }
        else
        {
            if (refreshCostume)
                ReqCostumeRefresh();
        }
    }

    /// <summary>
    /// 아이템 상점 갱신 요청
    /// </summary>
    /// <param name="pCallback"></param>
    private void ReqItemRefresh(System.Action pCallback)
    {
        NetManager.CostumeItemRefresh((pErrCode) =>
        {
            if (pErrCode != NetManager.ErrorCode.none)
            {
                // Errors are shown in an alert whose text is looked up by the error code's name;
                // nothing is retried.
                var content = NetTable.GetSystemTxt(pErrCode.ToString());
                UISceneController.Instance.AlertBox(new AlertBox.AlertParam(AlertBox.AlertType.CONFIRM, new Vector2(700, 400), content));
            }

            if (pCallback != null)
                pCallback();
        });
    }

    /// <summary>
    /// 코스튬 목록 갱신 요청
    /// </summary>
    private void ReqCostumeRefresh()
    {
        NetManager.OnCompleteResult onCompleteParam = (pErrCode) =>
        {
            if (pErrCode != NetManager.ErrorCode.none)
            {
                var content = NetTable.GetSystemTxt(pErrCode.ToString());

                UISceneController.Instance.AlertBox(new AlertBox.AlertParam(AlertBox.AlertType.CONFIRM, new Vector2(700, 400), content));
            }
        };

        NetManager.CostumeRefresh(onCompleteParam);
    }

    #endregion

    #region 버튼 클릭 이벤트

    /// <summary>
    /// 확인버튼 클릭.
    /// </summary>
    private void OnClickConfirm()
    {
        // While an in-app or package purchase is spawned, OnLeave is called directly instead of
        // going through PopupManager.ClosePopup.
        if (UISceneController.Instance.IsSpawnIAP() || UISceneController.Instance.IsSpawnPackage()) //인앱 결제와 연관이 있는경우
        {
            OnLeave();
        }
        else
        {
            SingletonWithMono<PopupManager>.Instance.ClosePopup();
        }
    }


    /// <summary>
    /// 이전 페이지.
    /// </summary>
    private void OnClickBtnPrev()
    {
        // This guard, like the one in OnClickBtnNext, keeps curPage within 1..endPage even if a
        // click arrives while the arrow is shown as disabled.
        if (curPage == 1)
            return;

        curPage--;
        UpdateBtnArrows();
        // Slots are hidden first because a shorter last page would otherwise leave earlier items
        // visible in its unused slots.
        ResetItemList();

        SetItemList();
    }

    /// <summary>
    /// 다음 페이지.
    /// </summary>
    private void OnClickBtnNext()
    {
        if (curPage >= endPage)
            return;

        curPage++;
        UpdateBtnArrows();
        ResetItemList();

        SetItemList();
    }

    /// <summary>
    /// 아이템 상점으로 이동 버튼
    /// </summary>
    private void OnOpenItemShop()
    {
        // Ignored while a purchase popup is spawned, so the shop cannot open over it.
        if (UISceneController.Instance.IsSpawnIAP() || UISceneController.Instance.IsSpawnPackage()) //인앱결제, 패키지 결제와 연관이 있는경우
            return;

        // The loader stays up across both requests and is hidden on every path, whether success or
        // either error.
        UISceneController.Instance.TCPLoader(true);
        NetManager.GachaCoolTimeRefresh((errCode, list) =>
        {

            // Here itemList is the lambda's parameter, not the field. On success the listener is
            // cleared before ClosePopup, so OnLeave does not run it when moving to the shop.
            NetManager.OnResultCostumeItem function = (error, itemList) =>
            {
                UISceneController.Instance.TCPLoader(false);


                if (error == NetManager.ErrorCode.none)
                {
                    onCompleteCallBack = null;
                    SingletonWithMono<PopupManager>.Instance.ClosePopup();
                    GameLib.ShopHelper.SetProductList(itemList);
                    UISceneController.Instance.ChangePage(UISceneController.Page.MAIN_PAGE_ITEMSHOP);
                    UISceneController.Instance.current.GetComponent<MainUIItemShop>().InitData(UIHelper.CheckPage.ITEMSHOP, list, "p0001");
                }
                else
                    UISceneController.Instance.ShowAlertBox(
                    AlertBox.AlertParam.alertParam_confirm_700_400.SetContentsBySystemKey(error.ToString()));
            };

            if (errCode == NetManager.ErrorCode.none)
            {
                // Runs only after the cool-time refresh succeeds; its list is passed on to the
                // shop's InitData.
                NetManager.CostumeItemRequest(0, new List<string>(), function);
            }
            else
            {
                UISceneController.Instance.ShowAlertBox(
                    AlertBox.AlertParam.alertParam_confirm_700_400.SetContentsBySystemKey(errCode.ToString()));
                UISceneController.Instance.TCPLoader(false);
            }
        });
    }
    #endregion
}
