/*
 * Shows costume shop items in a limited scroll grid, with sorting, text search and single or
 * multiple selection highlighting. SetCondition stores the source list and rebuilds through
 * UpdateGridData, which can sort the list in place, then copies it, puts a tutorial costume first
 * while that tutorial is unfinished, and pads with null entries to fill the last row. FindList
 * filters the source list by text-table titles and rebuilds from the matches, or shows the
 * not-found object instead. Rows are marked selected when their ID is found in the selection
 * string or list, and item taps go out through the registered select callback.
 */
using GameLib;
using static GameLib.NetData;
using System.Collections.Generic;
using UnityEngine;
using static GameLib.ShopHelper;
using static GameLib.UIHelper;
using static MainUICostumeStore;

public class ExtendScrollShopItem : ScrollLimitedController
{

    public GameObject objNotFound = null;

    private OnSelectItemCallback onSelectItemCallback = null;
    
    /// <summary>
    /// originList is the list given to SetCondition and is reused by every search; findList holds
    /// search matches and is cleared by SetCondition and FindList; nowShowList is what rows read,
    /// usually a copy with the tutorial item and null padding.
    /// </summary>
    private List<CostumeShopParam> originList = null;
    private List<CostumeShopParam> findList = new List<CostumeShopParam>();
    private List<CostumeShopParam> nowShowList = null;

    private List<string> selectList = new List<string>();

    private Tab nowTab = Tab.MY;
    private SortType sortType = SortType.Normal;
    /// <summary>
    /// Tested with string Contains, so a row whose ID occurs anywhere inside this string is marked
    /// selected.
    /// </summary>
    private string strSelectID = string.Empty;

    private bool canUnselect = false; //더는 선택이 안됨! (랭킹)
    /// <summary>
    /// When set, the normal sort orders real items by convertParts alone.
    /// </summary>
    private bool bSurprise = false;

    public void SetSelectListener(OnSelectItemCallback pCallback)
    {
        this.onSelectItemCallback = pCallback;
    }

    public void UpdateSelectID(string pID, bool pDisable = false, bool pIsClear = true)
    {
        // A null or empty ID clears the multi-selection only when pIsClear is true.
        if (pIsClear && string.IsNullOrEmpty(pID)) selectList.Clear();

        strSelectID = pID;
        UpdateSelected(pDisable);
    }

    //선택의 케이스는 단순 포커스, 중복 구매, 비활성 포커스(중복 비활성)이다.
    private void UpdateSelected(bool pDisable = false)
    {
        // Only rows already created in gridItemList change here; rows drawn later take their state
        // from OnUpdateItemControll.
        for (var i = 0; i < gridItemList.Count; i++)
        {
            var temp = gridItemList[i].GetComponent<ItemShop>();

            if (temp != null)
            {
                temp.SetDisable(pDisable);
                temp.UpdateSelected(strSelectID.Contains(temp.ItemID));
            }
        }
    }

    public void UpdateMultiSelect(List<string> pIds, bool pDisable = false)
    {
        for (var i = 0; i < gridItemList.Count; i++)
        {
            var temp = gridItemList[i].GetComponent<ItemShop>();

            if (temp != null)
            {
                temp.SetDisable(pDisable);
                temp.UpdateSelected(pIds.Contains(temp.ItemID));
            }
        }

        // Keeps a reference to the caller's list rather than a copy, so later changes to it affect
        // rows drawn afterwards.
        selectList = pIds;
    }

    public void SetCondition(Tab pTab, SortType pSortType, List<CostumeShopParam> pViewList, bool pCanUnselect = true, bool pIsSurprise = false)
    {
        objNotFound.SetActive(false);

        canUnselect = pCanUnselect;
        nowTab = pTab;
        sortType = pSortType;

        originList = pViewList;
        findList.Clear();

        bSurprise = pIsSurprise;

        // Starts from the full source list with sorting applied, and any earlier search result is
        // dropped.
        UpdateGridData(false, true, originList);
    }

    private void UpdateGridData(bool pNotFound, bool pSort, List<CostumeShopParam> pList)
    {
        nowShowList = pList;

        // With no matches the grid object is hidden and objNotFound shown, and nowShowList stays
        // the empty findList, so gridMaxAmount becomes 0.
        gameObject.SetActive(!pNotFound);
        objNotFound.SetActive(pNotFound);

        if (!pNotFound)
        {
            if (pSort == true)
            {
                // This sorts nowShowList in place, which here is the caller's list or findList, so
                // a later search that does not sort keeps this order.
                this.SortList(this.sortType, false, true);
            }

            // The tutorial item and the padding go into a copy, so the given list never holds them.
            nowShowList = new List<CostumeShopParam>(nowShowList);

            //맨 처음 무료 미스터리 아이템 추가, 최초 실행후 바로 변수값 변경
            AddTutoItem();
            //모자란 그리드 칸 맞추기 위해서 데이터 추가
            AddEmptySlot();
        }

        gridMaxAmount = nowShowList.Count;

        // The first build initializes the grid; later builds only refresh the existing rows.
        if (!isCompleteGridLoad) Init();
        else UpdateItems();
    }

    private void AddEmptySlot()
    {
        // Pads with nulls to a multiple of gridMaxRow, and an empty list gets gridMaxRow nulls.
        // Example: gridMaxRow 4 and 10 entries leave remainder 2, so 2 nulls are added, giving 12.
        var length = gridMaxRow;

        if (nowShowList.Count == 0)
        {
            for (int i = 0; i < length; i++)
            {
                nowShowList.Add(null);
            }
        }
        else
        {
            var remainder = nowShowList.Count % length;

            if (remainder > 0)
            {
                var addCount = length - remainder;

                for (var i = 0; i < addCount; i++)
                {
                    nowShowList.Add(null);
                }
            }
        }
    }

    protected override void OnUpdateItemControll(int itemIdx, GameObject obj)
    {
        ItemShop itemController = obj.GetComponent<ItemShop>();

        var param = nowShowList[itemIdx];
        // Padding entries get a placeholder ID for the selection test and a null param for the
        // row.
        var id = param == null ? "dummy" : nowShowList[itemIdx].itemID;
        var select = strSelectID.Contains(id) || selectList.Contains(id);

        obj.name = string.Format("{0}.Contents", itemIdx);
        itemController.SetSelectListener(OnSelectCallback);

        itemController.OnUpdate(nowTab, bSurprise, select, param, canUnselect);
    }

    public CostumeShopParam FindItem(string pID)
    {
        // Searches only the displayed list, so an item left out by the current search is not
        // found, while the inserted tutorial costume is.
        for (var i = 0; i < nowShowList.Count; i++)
        {
            var param = nowShowList[i];

            if (param != null && param.itemID.Equals(pID)) return param;
        }

        return null;
    }

    /// <summary>
    /// 아이템 찾기
    /// </summary>
    /// <param name="pStrFind"></param>
    public bool FindList(string pStrFind, bool pSort)
    {
        findList.Clear();

        // An empty query restores the full source list and returns false; any other query returns
        // true, even with no matches.
        if (string.IsNullOrEmpty(pStrFind))
        {
            UpdateGridData(false, pSort, originList);
            return false;
        }

        var temp = string.Empty;
        var tempFind = string.Empty;

        ObjectTextParam param = null;

        for (var i = 0; i < originList.Count; i++)
        {
            var item = originList[i];

            if (item == null) continue;

            switch (item.itemType)
            {
                case CostumeType.costume: // 링크 아트는 costume 키로 따로 관리 아이템 타입 기준 검색
                    // Costumes use a key built from the type name and item ID, while pet, djbox,
                    // effect and emot use the bare ID.
                    tempFind = UIHelper.GetObjectKeyWithUnderLine(item.itemType.ToString(), item.itemID);
                    param = NetTable.GetObjectTextParam(tempFind);
                    temp = param.title;
                    break;
                case CostumeType.pet:
                case CostumeType.djbox:
                case CostumeType.effect:
                case CostumeType.emot:
                    tempFind = item.itemID;
                    param = NetTable.GetObjectTextParam(tempFind);
                    temp = param.title;
                    break;
                case CostumeType.motion:
                    tempFind = item.itemID;
                    param = NetTable.GetObjectTextParam(tempFind);
                    // Motion text is the formatted UI string holding title and description, so a
                    // query can match either.
                    temp = string.Format(NetTable.GetUITxt("store_motion_view"), param.title, param.des);
                    break;
            }

            // Case-sensitive ordinal substring match against the chosen text.
            if (temp.Contains(pStrFind)) findList.Add(item);
        }

        var visible = findList.Count > 0;

        UpdateGridData(!visible, pSort, findList);

        return true;
    }

    public void SortList(SortType pType, bool pNeedUpdate = false, bool pEnforce = false)
    {
        // Returns early when the type is unchanged unless pEnforce is set, and on an empty list,
        // where sortType also keeps its old value. Called directly, it sorts the built copy, so
        // padding moves to the end and the tutorial costume is sorted with the rest.
        if (!pEnforce && pType == this.sortType)
        {
            return;
        }

        if (this.nowShowList.Count == 0)
        {
            return;
        }

        this.sortType = pType;

        switch (this.sortType)
        {
            case SortType.Ruby_High:
                this.CostumeSortByPrice(true, true);
                break;

            case SortType.Ruby_Low:
                this.CostumeSortByPrice(true, false);
                break;

            case SortType.Den_High:
                this.CostumeSortByPrice(false, true);
                break;

            case SortType.Den_Low:
                this.CostumeSortByPrice(false, false);
                break;

            default:
                this.CostumeSortByNormal();
                break;
        }

        // Rows are redrawn only when asked and the grid has already been built.
        if (isCompleteGridLoad && pNeedUpdate)
        {
            this.UpdateItems();
        }
    }

    private void CostumeSortByNormal()
    {
        this.nowShowList.Sort((x, y) =>
        {
            if (x == null)
            {
                // Null padding always sorts after real items.
                return y == null ? 0 : 1;
            }

            if (y == null)
            {
                return -1;
            }

            if (bSurprise)
            {
                return x.convertParts.CompareTo(y.convertParts);
            }

            // Key order: badgeType, sale_w, then brand flag and license flag descending (true
            // first), convertParts ascending, revalue_type and revalue descending, itemID
            // ascending.
            int comparison = y.badgeType.CompareTo(x.badgeType);

            //0. + 노제휴 할인
            if (comparison == 0)
            {
                comparison = y.sale_w.CompareTo(x.sale_w);
            }

            //1. + 제휴
            if (comparison == 0)
            {
                comparison = ShopHelper.IsBrandProduct(y.viewType).CompareTo(ShopHelper.IsBrandProduct(x.viewType));
            }

            if (comparison == 0)
            {
                comparison = ShopHelper.IsLicenseProduct(y.viewType).CompareTo(ShopHelper.IsLicenseProduct(x.viewType));
            }

            if (comparison == 0)
                comparison = x.convertParts.CompareTo(y.convertParts);

            //2. + 가격
            if (comparison == 0)
                comparison = y.revalue_type.CompareTo(x.revalue_type);

            if (comparison == 0)
                comparison = y.revalue.CompareTo(x.revalue);
            //4. + 코드
            if (comparison == 0)
                comparison = x.itemID.CompareTo(y.itemID);

            return comparison;
        });
    }

    private void CostumeSortByPrice(bool pRuby, bool pHigh)
    {
        this.nowShowList.Sort((x, y) =>
        {
            if (x == null)
            {
                return y == null ? 0 : 1;
            }

            if (y == null)
            {
                return -1;
            }

            int comparison = 0;

            string valueType;
            string targetValueType;

            float valueX;
            float valueY;

            // pRuby true orders revalue_type descending and false ascending; then revalue is
            // descending when pHigh and ascending otherwise, with convertParts and itemID as
            // ascending tie-breakers.
            if (pRuby)
            {
                valueType = y.revalue_type;
                targetValueType = x.revalue_type;
            }
            else
            {
                valueType = x.revalue_type;
                targetValueType = y.revalue_type;
            }

            comparison = valueType.CompareTo(targetValueType);

            if (comparison != 0)
            {
                return comparison;
            }

            valueX = pHigh ? y.revalue : x.revalue;
            valueY = pHigh ? x.revalue : y.revalue;
            comparison = valueX.CompareTo(valueY);

            if (comparison == 0)
                comparison = x.convertParts.CompareTo(y.convertParts);

            if (comparison == 0)
                comparison = x.itemID.CompareTo(y.itemID);

            return comparison;
        });
    }

    private void AddTutoItem()
    {
        //4,5 번째의 상점 튜토리얼 이후에 다음 튜토리얼이 있으면

        if (!GameConfiguration.Instance.IsTutoComplete((int)TutorialMgr.Phase.A4)
            && UISceneController.Instance.tutorialMgr != null)
        {
            //튜토리얼 무료 옷 가져옴
            var costume = NetManager.user.sex.Equals(UIHelper.Gender.m.ToString()) ? "mw8000" : "fw8000";
            // Inserted only while phase A4 is incomplete and a tutorial manager exists; the ID
            // depends on whether the user's sex string equals the male gender name.
            var param = NetTable.GetAvatarCostumeParam(costume, NetManager.user.sex);

            //리스트 맨 앞에 넣어줌
            var shopParam = new CostumeShopParam(param, 0, UIHelper.Money.rb.ToString());
            // Placed before the padding is added, so the padding count includes this item. Each
            // rebuild inserts it into a fresh copy of the list.
            nowShowList.Insert(0, shopParam);

        }
    }

    private void OnSelectCallback(CostumeShopParam pParam)
    {
        // Without a registered listener, row selections are dropped.
        if (onSelectItemCallback != null)
        {
            onSelectItemCallback(pParam);
        }
    }
}
