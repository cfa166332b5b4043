/*
 * Runs a screen where the player picks up to five owned costume-type items or gems as materials,
 * sends them to the server for extraction, then plays a reveal effect and shows what was obtained.
 * InitData builds two source lists from the inventory. The grids show whichever list the current
 * tab selects. Picking moves entries from a source list into the matching material list. Undo,
 * reset and auto-fill move them back or forward, while remainSlot tracks free slots and drives the
 * description text. Switching tabs first returns every picked material to its source list, so only
 * one tab's materials are held at a time.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using GameLib;
using static GameLib.NetData;
using UnityEngine;
using UnityEngine.UI;

public partial class MainUISecretCube : UIBaseState
{
    #region constant
    /// <summary>
    /// Number of material slots. UpdateMaterial, RefreshMaterialSlot and ClearMaterials walk
    /// indexes 0 to 4, so itemMats needs at least this many entries.
    /// </summary>
    private readonly int MAX_MATERIAL_CNT = 5;
    /// <summary>
    /// A gem is listed only if the number formed by its key's digits is below this value; other
    /// gems are left out of gemList.
    /// </summary>
    private readonly int HIDE_MATERIAL_NUM = 3;
    /// <summary>
    /// Format for the description key. SetDesc fills it with 1 when every slot is free and with 2
    /// otherwise.
    /// </summary>
    private readonly string PREFIX_DESC = "secretcube_desc{0}";
    #endregion
    #region inspector
    public GameObject objOverlap;
    
    public GameObject objGridCos;
    public GameObject objGridGem;
    public GameObject objEnableGem;
    public GameObject objEnableCos;
    public GameObject objDisableGem;
    public GameObject objDisableCos;
    public GameObject objEftBg;
    public GameObject objEft;
    public Button btnStore;
    public Button btnAuto;
    public Button btnExtract;
    public Button btnDress;
    public Button btnGem;
    public Button btnSkip;
    
    public Text txtDesc;

    public ExtendScrollCubeCos gridCos;
    public ExtendScrollCubeGem gridGem;

    public ItemCubeMat[] itemMats;
    #endregion
    #region local variable
    /// <summary>
    /// Names the active tab. Its ToString value is also sent as the type of every extracted entry.
    /// </summary>
    public enum Category
    {
        costume,
        gem
    }
    
    /// <summary>
    /// UpdateMaterial, SortItem, OnAuto, UndoMaterial and extraction all branch on this value, so
    /// it must match the grid being shown.
    /// </summary>
    private Category nowTab;
    /// <summary>
    /// Costume-side items the player can still pick. Entries move from here into matCosList and
    /// back.
    /// </summary>
    private List<ShopHelper.CostumeShopParam> costumeList = new List<ShopHelper.CostumeShopParam>();
    /// <summary>
    /// Owned gems with their counts, shown in the gem grid. A count drops as gems are moved into
    /// matGemList.
    /// </summary>
    private List<GemMaterial> gemList = new List<GemMaterial>();

    /// <summary>
    /// Costume materials in slot order; the entry at index i is drawn in itemMats[i].
    /// </summary>
    private List<ShopHelper.CostumeShopParam> matCosList = new List<ShopHelper.CostumeShopParam>();
    /// <summary>
    /// Gem materials in slot order, with one entry per key, so adding more of a key already picked
    /// does not use another slot.
    /// </summary>
    private List<GemMaterial> matGemList = new List<GemMaterial>();

    /// <summary>
    /// Free material slots. Every path that adds or removes materials keeps this at five minus the
    /// current tab's material count.
    /// </summary>
    private int remainSlot = 0;
    #endregion

    public partial class GemMaterial
    {
        /// <summary>
        /// Matched by string equality when counts are merged. Its last character is parsed for the
        /// gem sort order.
        /// </summary>
        public string key;
        public int matCount;
    }

    protected override void OnDisable()
    {
        StopCoroutine("InitData");
    }

    /// <summary>
    /// Hides the effect layers and skip button, rebinds handlers, then rebuilds the lists. The
    /// RemoveAllListeners calls in SetInteraction keep repeated entries from stacking duplicate
    /// click handlers.
    /// </summary>
    public override void OnEnter()
    {
        objOverlap.SetActive(true);

        objEftBg.SetActive(false);
        objEft.SetActive(false);

        btnSkip.gameObject.SetActive(false);

        SetInteraction();
        gameObject.SetActive(true);
        InitData();
    }

    public override void OnLeave()
    {
        // Stopping by string name works only because StartEffect is started with
        // StartCoroutine(string). Materials are then cleared without returning them, since
        // InitData rebuilds the source lists on the next OnEnter.
        StopCoroutine("StartEffect");

        ClearMaterials();

        objEftBg.SetActive(false);
        objEft.SetActive(false);
        
        objOverlap.SetActive(false);
        gameObject.SetActive(false);
    }

    private void SetInteraction()
    {
        btnDress.onClick.RemoveAllListeners();
        btnDress.onClick.AddListener(OnTabCostumeClicked);

        btnGem.onClick.RemoveAllListeners();
        btnGem.onClick.AddListener(OnTabGemClicked);

        btnStore.onClick.RemoveAllListeners();
        btnStore.onClick.AddListener(OnStoreClicked);
        
        btnAuto.onClick.RemoveAllListeners();
        btnAuto.onClick.AddListener(OnAutoClicked);
        
        btnExtract.onClick.RemoveAllListeners();
        btnExtract.onClick.AddListener(OnExtractClicked);

        // Each slot's undo button reports its own index to UndoMaterial.
        for (int i = 0; i < itemMats.Length; ++i)
        {
            itemMats[i].OnUndoListener = UndoMaterial;
        }

        // grid item callback
        gridCos.OnSelectCallback = OnSelectCosItem;

        gridGem.OnSelectCallback = OnSelectGemItem;
    }

    /// <summary>
    /// Unlike ResetMaterials, this does not put materials back into the source lists. It empties
    /// both material lists, frees all slots and redraws every slot as empty.
    /// </summary>
    private void ClearMaterials()
    {
        matCosList.Clear();
        matGemList.Clear();
        
        remainSlot = MAX_MATERIAL_CNT;
        SetDesc();

        for (int i = 0; i < MAX_MATERIAL_CNT; ++i)
        {
            UpdateMaterial(i);
        }
    }

    private void SetDesc()
    {
        // Example: remainSlot 5 gives "secretcube_desc1", and any lower value gives
        // "secretcube_desc2".
        txtDesc.text = NetTable.GetUITxt(string.Format(PREFIX_DESC, remainSlot == MAX_MATERIAL_CNT ? 1 : 2));
    }

    /// <summary>
    /// Rebuilds both source lists from the inventory on every call. SortItem(true) sorts both lists
    /// regardless of tab, and UpdateTab then forces the costume tab even if it is already current.
    /// </summary>
    private void InitData()
    {
        #region local variable
        List<Costume> frmCos;
        List<string> exceptions;
        List<Pet> frmPets;
        List<DJBox> frmDJ;
        List<CostumeEffect> frmEffects;
        #endregion
        
        costumeList.Clear();
        gemList.Clear();
        
        frmCos = NetManager.invenCostume.GetCostumesListParts(UIHelper.PartsCostume.v, false);
        // Twelve values from NetManager.user.costume form an exclusion list. Any costume, pet, DJ
        // box or effect whose id matches one of them is left out.
        exceptions = new List<string>();
        exceptions.Add(NetManager.user.costume.w);
        exceptions.Add(NetManager.user.costume.x);
        exceptions.Add(NetManager.user.costume.y);
        exceptions.Add(NetManager.user.costume.z);
        exceptions.Add(NetManager.user.costume.f);
        exceptions.Add(NetManager.user.costume.a);
        exceptions.Add(NetManager.user.costume.b);
        exceptions.Add(NetManager.user.costume.c);
        exceptions.Add(NetManager.user.costume.d);
        exceptions.Add(NetManager.user.costume.e);
        exceptions.Add(NetManager.user.costume.m);
        exceptions.Add(NetManager.user.costume.o);
        for (int i = 0; i < frmCos.Count; i++)
        {
            // Beyond the exclusion list, costume parts whose param.view is 6 or 13 are not
            // offered.
            if (frmCos[i].param.view != 6 &&
                frmCos[i].param.view != 13 &&
                !exceptions.Contains(frmCos[i].costume_id))
                costumeList.Add(new ShopHelper.CostumeShopParam(frmCos[i].param));
        }

        // Pets, DJ boxes and effects are filtered only by the exclusion list and are appended
        // after costumes; SortItem reorders the whole list afterwards.
        frmPets = NetManager.invenCostume.PetsList;
        for (int i = 0; i < frmPets.Count; i++)
        {
            if (!exceptions.Contains(frmPets[i].ID))
                costumeList.Add(new ShopHelper.CostumeShopParam(frmPets[i].param));
        }

        frmDJ = NetManager.invenCostume.DjBoxesList;
        for (int i = 0; i < frmDJ.Count; i++)
        {
            if (!exceptions.Contains(frmDJ[i].ID))
                costumeList.Add(new ShopHelper.CostumeShopParam(frmDJ[i].param));
        }

        frmEffects = NetManager.invenCostume.CostumeEffectsList;
        for (int i = 0; i < frmEffects.Count; i++)
        {
            if (!exceptions.Contains(frmEffects[i].ID))
                costumeList.Add(new ShopHelper.CostumeShopParam(frmEffects[i].param));
        }

        for (int i = 0; i < NetTable.gemParamList.Count; i++)
        {
            string tmpKey = NetTable.gemParamList[i].gem_key;
            // Only gems with a positive balance in NetManager.monetary are considered, and the
            // listed count is that balance.
            if (NetManager.monetary[tmpKey] > 0)
            {
                //숨겨진 보석들은 보여지지 않음
                string strNum = Regex.Replace(tmpKey, @"\D", string.Empty);
                // Every non-digit is stripped first, so a key such as "gem12" yields 12 and is
                // skipped, while "gem2" yields 2 and is listed. A key with no digits makes
                // Int32.Parse throw.
                int nCandidate = Int32.Parse(strNum);
                if (nCandidate < HIDE_MATERIAL_NUM)
                    gemList.Add(new GemMaterial(tmpKey, NetManager.monetary[tmpKey]));
            }
        }

        SortItem(true);
        
        UpdateTab(Category.costume, true);
    }

    /// <summary>
    /// With pAll both lists are sorted; otherwise only the list for nowTab is sorted.
    /// </summary>
    private void SortItem(bool pAll = false)
    {
        if (nowTab == Category.costume || pAll)
        {
            // Ascending by the numeric value of convertParts.
            costumeList.Sort((x, y) => ((int)x.convertParts).CompareTo((int)y.convertParts));
        }

        if (nowTab == Category.gem || pAll)
        {
            // Descending by the key's last character read as a digit. A non-digit last character
            // parses to 0 and sorts after digits 1 to 9. Example: keys ending in 3 and 1 put the 3
            // first.
            gemList.Sort((x, y) =>
            {
                int nLeft;
                int nRight = 0;
                int.TryParse(x.key.Substring(x.key.Length - 1, 1), out nLeft);
                int.TryParse(y.key.Substring(y.key.Length - 1, 1), out nRight);
                return nRight.CompareTo(nLeft);
            });
        }
    }

    /// <summary>
    /// Selecting the same tab without pEnforce does nothing. ResetMaterials runs while nowTab still
    /// names the old tab, so picked materials go back to their source lists before the grids
    /// switch.
    /// </summary>
    private void UpdateTab(Category pCategory, bool pEnforce = false)
    {
        if (!pEnforce && (nowTab == pCategory))
            return;
        
        // 로딩스피너 생성
        UISceneController.Instance.CompueteLoader(true);
        ResetMaterials();
        nowTab = pCategory;

        // Each tab's grid and enabled marker are shown together with the other tab's disabled
        // marker.
        bool isCos = nowTab == Category.costume;
        objGridCos.SetActive(isCos);
        objEnableCos.SetActive(isCos);
        objDisableGem.SetActive(isCos);
        objGridGem.SetActive(!isCos);
        objEnableGem.SetActive(!isCos);
        objDisableCos.SetActive(!isCos);

        UpdateGrid(true);
        
        // 로딩스피너 제거
        UISceneController.Instance.CompueteLoader(false);
    }

    /// <summary>
    /// pIsReset moves the grid back to its zero anchored position, while item picks pass false to
    /// keep the scroll position. A grid is initialised on first use and only refreshed after that.
    /// </summary>
    private void UpdateGrid(bool pIsReset = true)
    {
        bool isCos = nowTab == Category.costume;

        if (isCos)
        {
            if (pIsReset)
            {
                gridCos.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;    
            }
            
            gridCos.SetCondition(costumeList);
        
            if(!gridCos.isCompleteGridLoad)
                gridCos.Init();
            else
                gridCos.UpdateItems();
        }
        else
        {
            if (pIsReset)
            {
                gridGem.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
            }
            
            gridGem.SetCondition(gemList);
        
            if(!gridGem.isCompleteGridLoad)
                gridGem.Init();
            else
                gridGem.UpdateItems();
        }
    }

    /// <summary>
    /// Fills free slots with the first items of the current source list in its sorted order.
    /// Example: with remainSlot 5 and 3 eligible costumes, all 3 move and 2 slots remain; with 8
    /// eligible, 5 move and 0 remain.
    /// </summary>
    private void OnAuto()
    {
        int nCnt;
        switch (nowTab)
        {
            case Category.costume:
                List<ShopHelper.CostumeShopParam> candidates = new List<ShopHelper.CostumeShopParam>();
                
                for (int i = 0; i < costumeList.Count; ++i)
                {
                    // Brand products are skipped here but can still be picked by hand.
                    if (ShopHelper.IsBrandProduct(costumeList[i].viewType))
                        continue;
                    
                    candidates.Add(costumeList[i]);
                }
                
                nCnt = candidates.Count >= remainSlot ? remainSlot : candidates.Count;
                
                for (int i = 0; i < nCnt; ++i)
                {
                    matCosList.Add(candidates[i]);
                    // Only the slot just filled, at index Count-1, is redrawn.
                    UpdateMaterial(matCosList.Count - 1);
                    costumeList.Remove(candidates[i]);
                }
                break;
            
            default:
                // Whole gem entries move as materials with their full counts, and each takes one
                // slot.
                nCnt = gemList.Count >= remainSlot ? remainSlot : gemList.Count;
                
                for (int i = 0; i < nCnt; ++i)
                {
                    matGemList.Add(gemList[i]);
                    UpdateMaterial(matGemList.Count - 1);
                }
                
                // Removed after the loop so the indexes read inside it stay valid.
                gemList.RemoveRange(0, nCnt);
                break;
        }
        
        UpdateRemainSlotCnt(false, nCnt);
        UpdateGrid();
    }

    /// <summary>
    /// Returns every material from both lists to its source list, then frees all slots. Gems merge
    /// by key: if gemList still holds the key, the counts add (6 left plus 4 picked gives 10);
    /// otherwise the material entry itself goes back.
    /// </summary>
    private void ResetMaterials(bool pUpdateGrid = false)
    {
        for (int i = 0; i < matCosList.Count; ++i)
        {
            costumeList.Add(matCosList[i]);
        }

        for (int i = 0; i < matGemList.Count; ++i)
        {
            int idx = GetGemMaterialIdx(matGemList[i].key);
            if (idx < 0)
            {
                gemList.Add(matGemList[i]);
            }
            else
            {
                gemList[idx].matCount += matGemList[i].matCount;
            }
        }
        
        matGemList.Clear();
        matCosList.Clear();
        remainSlot = MAX_MATERIAL_CNT;
        
        SetDesc();
        RefreshMaterialSlot();
        // Only the current tab's list is sorted here.
        SortItem();

        if (pUpdateGrid)
        {
            UpdateGrid();    
        }
    }
    
    /// <summary>
    /// A slot calls this with its own index, and indexes out of range for the current material list
    /// are ignored. The material is merged back the same way ResetMaterials does it and one slot is
    /// freed. Later materials shift down one index, so every slot is redrawn.
    /// </summary>
    private void UndoMaterial(int pIdx)
    {
        if (pIdx < 0)
            return;

        switch (nowTab)
        {
            case Category.costume:
                if (pIdx >= matCosList.Count)
                    return;
                
                costumeList.Add(matCosList[pIdx]);
                matCosList.RemoveAt(pIdx);
                break;
            
            default:
                if (pIdx >= matGemList.Count)
                    return;
                
                var key = matGemList[pIdx].key;
                var cnt = matGemList[pIdx].matCount;

                int idx = GetGemMaterialIdx(key);
               
                if (idx < 0)
                {
                    gemList.Add(matGemList[pIdx]);
                }
                else
                {
                    gemList[idx].matCount += cnt;
                }
                
                matGemList.RemoveAt(pIdx);
                break;
        }

        UpdateRemainSlotCnt(true, 1);
        RefreshMaterialSlot();
        SortItem();
        SetDesc();
        UpdateGrid(true);
    }

    private void RefreshMaterialSlot()
    {
        for (int i = 0; i < MAX_MATERIAL_CNT; ++i)
        {
            UpdateMaterial(i);
        }
    }

    /// <summary>
    /// Draws slot pIdx from the current tab's material list, or passes null to show an empty slot
    /// when no material sits at that index.
    /// </summary>
    private void UpdateMaterial(int pIdx)
    {
        if (pIdx >= MAX_MATERIAL_CNT || pIdx < 0)
            return;

        bool isValid = false;
        
        switch (nowTab)
        {
            case Category.costume:
                isValid = pIdx < matCosList.Count;
                itemMats[pIdx].OnUpdate(pIdx, !isValid ? null : matCosList[pIdx]);
                break;
            
            case Category.gem:
                isValid = pIdx < matGemList.Count;
                itemMats[pIdx].OnUpdate(pIdx, !isValid ? null : matGemList[pIdx]);
                break;
        }
    }

    /// <summary>
    /// Signature matching OnSelectCosItem.
    /// </summary>
    public delegate void OnSelectCostume(ShopHelper.CostumeShopParam pItem);

    public delegate void OnSelectGem(GemMaterial pGem);
    
    /// <summary>
    /// Ignored when no slot is free or the gem tab is active. The item goes into the next slot, and
    /// the first costumeList entry with the same itemID is removed, so one pick takes one copy.
    /// </summary>
    private void OnSelectCosItem(ShopHelper.CostumeShopParam pItem)
    {
        if (pItem == null)
            return;
        
        if (remainSlot <= 0 || (nowTab != Category.costume))
            return;

        matCosList.Add(pItem);
        int deleteIdx = -1;
        
        for (int i = 0; i < costumeList.Count; ++i)
        {
            if (costumeList[i].itemID.Equals(pItem.itemID))
            {
                deleteIdx = i;
                break;
            }
        }

        if (deleteIdx >= 0)
        {
            costumeList.RemoveAt(deleteIdx);
        }
        
        var idx = matCosList.Count - 1;
        
        UpdateRemainSlotCnt(false, 1);
        UpdateMaterial(idx);
        // Passing false keeps the scroll position while the grid refreshes.
        UpdateGrid(false);
    }

    /// <summary>
    /// Gems are not moved here. A popup in Sell mode for the cube lets the player choose an amount,
    /// and OnResultGemManage applies that amount.
    /// </summary>
    private void OnSelectGemItem(GemMaterial pItem)
    {
        if (nowTab != Category.gem)
            return;

        if (remainSlot <= 0)
            return;

        PopGemManage gemManagePopup = SingletonWithMono<PopupManager>.Instance.OpenPopup<PopGemManage>();
        gemManagePopup.InitData(PopGemManage.Mode.Sell, PopGemManage.Type.Cube, pItem.key, pItem.matCount);
        gemManagePopup.OnResultListener = OnResultGemManage;
    }

    /// <summary>
    /// Moves pModiCnt of a gem from gemList into the materials. The request is dropped when the key
    /// is not in gemList or fewer gems are owned than asked. Example: with 10 owned, choosing 4
    /// leaves 6 and adds a new material of 4, using a slot; choosing 3 more leaves 3 and raises
    /// that material to 7 without using another slot.
    /// </summary>
    private void OnResultGemManage(string pGemKey, int pModiCnt)
    {
        var idx = GetGemMaterialIdx(pGemKey);
        int pUpdateIdx = -1;

        //去除内容
        if (idx < 0)
            return;

        if (gemList[idx].matCount < pModiCnt)
            return;
        
        gemList[idx].matCount -= pModiCnt;
        // An entry at zero leaves the grid. UndoMaterial or ResetMaterials adds it back when the
        // gems are returned.
        if (gemList[idx].matCount == 0)
        {
            gemList.RemoveAt(idx);
        }

        //添加内容
        for (int i = 0; i < matGemList.Count; i++)
        {
            if (matGemList[i].key.Equals(pGemKey))
            {
                pUpdateIdx = i;
                break;
            }
        }
        if (pUpdateIdx < 0) //新添加的元素
        {
            matGemList.Add(new GemMaterial(pGemKey, pModiCnt));
            pUpdateIdx = matGemList.Count - 1;
            UpdateRemainSlotCnt(false, 1);
        }
        else
        {
            matGemList[pUpdateIdx].matCount += pModiCnt;
        }
        UpdateMaterial(pUpdateIdx);

        UpdateGrid(false);
    }
    
    /// <summary>
    /// With pAdd true, pValue slots are freed; with false, they are used. The description is
    /// refreshed because it depends on remainSlot.
    /// </summary>
    private void UpdateRemainSlotCnt(bool pAdd, int pValue)
    {
        remainSlot = pAdd ? remainSlot + pValue : remainSlot - pValue;
        SetDesc();
    }

    /// <summary>
    /// Returns the first gemList index whose key equals pKey, or -1.
    /// </summary>
    private int GetGemMaterialIdx(string pKey)
    {
        int result = -1;
        for (int i = 0; i < gemList.Count; ++i)
        {
            if (gemList[i].key.Equals(pKey))
            {
                result = i;
                break;
            }
        }

        return result;
    }

    #region callback
    private void OnTabCostumeClicked()
    {
        UpdateTab(Category.costume);
    }

    private void OnTabGemClicked()
    {
        UpdateTab(Category.gem);
    }

    private void OnStoreClicked()
    {
        OnOpenStore();
    }

    private void OnAutoClicked()
    {
        OnAuto();
    }
    
    private void OnExtractClicked()
    {
        OnSendExtract();
    }

    private void OnOpenStore()
    {
        // Shows the network loader, which OnResultStore hides when the reply arrives.
        UISceneController.Instance.TCPLoader(true);

        NetManager.InqueryCubeStoreProduct(OnResultStore);
    }

    /// <summary>
    /// Builds the request from the current tab's materials, or shows a notice and stops when none
    /// are picked. Nothing is sent until the player confirms.
    /// </summary>
    private void OnSendExtract()
    {
        List<ObtainQtyObj> exchangeList = new List<ObtainQtyObj>();

        var type = nowTab.ToString();
        bool hasMotion = false;

        switch (nowTab)
        {
            case Category.costume:
                if (matCosList.Count == 0)
                {
                    UISceneController.Instance.AlertBox(new AlertBox.AlertParam(AlertBox.AlertType.CONFIRM, new Vector2(700, 400),
                            NetTable.GetUITxt("secretcube_extraction_select"), 32,
                            "message_btn_confirm", "message_btn_cancel"), null);
                    return;
                }

                for (int i = 0; i < matCosList.Count; ++i)
                {
                    // A costume with a nonzero set_id is replaced by one entry per part from
                    // GetSetItemList, each with qty 1.
                    if (matCosList[i].set_id != 0)
                    {
                        List<AvatarCostumeParam> pSetItem = ShopHelper.GetSetItemList(matCosList[i].set_id);
                        for (int j = 0; j < pSetItem.Count; ++j)
                        {
                            ObtainQtyObj setPart = new ObtainQtyObj();
                            // Once any part or item has a motion, hasMotion stays true. It only
                            // chooses the confirmation text.
                            hasMotion = ((pSetItem[j].hasMotion || hasMotion) ? true : false);
                        
                            setPart.id = pSetItem[j].costume_id;
                            setPart.type = type;
                            setPart.qty = 1;

                            exchangeList.Add(setPart);
                        }
                        continue;
                    }
                    
                    ObtainQtyObj sole = new ObtainQtyObj();
                    if (matCosList[i].hasMotion)
                    {
                        hasMotion = true;
                    }
                    
                    sole.id = matCosList[i].itemID;
                    sole.type = type;
                    sole.qty = 1;

                    exchangeList.Add(sole);
                }
                break;
            case Category.gem:
                if (matGemList.Count == 0)
                {
                    UISceneController.Instance.AlertBox(new AlertBox.AlertParam(AlertBox.AlertType.CONFIRM, new Vector2(700, 400),
                            NetTable.GetUITxt("secretcube_extraction_select"), 32,
                            "message_btn_confirm", "message_btn_cancel"), null);
                    return;
                }

                for (int i = 0; i < matGemList.Count; ++i)
                {
                    ObtainQtyObj gemObj = new ObtainQtyObj();
                    gemObj.type = type;
                    gemObj.id = matGemList[i].key;
                    // Gem entries carry the picked count instead of 1.
                    gemObj.qty = matGemList[i].matCount;

                    exchangeList.Add(gemObj);
                }
                break;
        }

        string tmpString = NetTable.GetUITxt("secretcube_extraction_confirm");
        if (hasMotion)
            tmpString = NetTable.GetUITxt("secretcube_extraction_confirm_motion");
        
        UISceneController.Instance.AlertBox(new AlertBox.AlertParam(AlertBox.AlertType.SELECTABLE, new Vector2(700, 400),
                tmpString, 32, "message_btn_confirm", "message_btn_cancel"),
            pSelect =>
            {
                if (pSelect == AlertBox.UserSelect.OK)
                {
                    SendExtract(exchangeList);
                }
            });
    }

    /// <summary>
    /// Sends the list and keeps the loader up until every step finishes. On success, the costume
    /// tab first refreshes the costume inventory and then clears motion references that the
    /// inventory no longer resolves; gem extraction goes straight to the effect. Every path hides
    /// the loader, and errors show their system text.
    /// </summary>
    private void SendExtract(List<ObtainQtyObj> pList)
    {
        UISceneController.Instance.TCPLoader(true);
        NetManager.ExchangeTrashBox(pList, (pError, pObtain) =>
        {
            if (pError == NetManager.ErrorCode.none)
            {
                if (nowTab == Category.costume)
                {
                    NetManager.CostumeRefresh(pErrCode =>
                    {
                        UISceneController.Instance.TCPLoader(false);
                        switch (pErrCode)
                        {
                            case NetManager.ErrorCode.none:
                                RemoveCostumeMotion();
                                RemoveMacroMotion();
                                StartCoroutine("StartEffect", pObtain);
                                break;
                            
                            default:
                                UISceneController.Instance.AlertBox(new AlertBox.AlertParam(AlertBox.AlertType.CONFIRM, new Vector2(700, 400),
                                        NetTable.GetSystemTxt(pErrCode.ToString()), 32, 
                                        "message_btn_confirm", "message_btn_cancel"), null);
                                break;
                        }
                    });
                }
                else
                {
                    UISceneController.Instance.TCPLoader(false);
                    StartCoroutine("StartEffect", pObtain);
                }
            }
            else
            {
                UISceneController.Instance.TCPLoader(false);
                UISceneController.Instance.AlertBox(new AlertBox.AlertParam(AlertBox.AlertType.CONFIRM, new Vector2(700, 400),
                        NetTable.GetSystemTxt(pError.ToString()), 32, 
                        "message_btn_confirm", "message_btn_cancel"), null);
            }
        });
    }

    /// <summary>
    /// If GetMotionID returns null for NetManager.user.costume.m, that value is cleared to an empty
    /// string.
    /// </summary>
    public void RemoveCostumeMotion()
    {
        //move motion 제거
        Motion currentMotion = NetManager.invenCostume.GetMotionID(NetManager.user.costume.m);
        if (currentMotion == null)
            NetManager.user.costume.m = string.Empty;
    }

    /// <summary>
    /// Each macro entry that GetMotionID no longer resolves becomes an empty string. The array is
    /// then assigned back through the MacroMotions setter.
    /// </summary>
    public void RemoveMacroMotion()
    {
        string[] macroMotions = GameConfiguration.Instance.MacroMotions;
        for (int i = 0; i < macroMotions.Length; ++i)
        {
            Motion currentMotion = NetManager.invenCostume.GetMotionID(macroMotions[i]);
            if (currentMotion == null)
                macroMotions[i] = string.Empty;
        }
        
        GameConfiguration.Instance.MacroMotions = macroMotions;
    }

    /// <summary>
    /// Static because it uses no instance state. Each product becomes one ExchangeParam, in server
    /// order, for the store popup.
    /// </summary>
    private static void OnResultStore(NetManager.ErrorCode pError, List<CubeStoreProduct> pResult)
    {
        // 로딩스피너 제거
        UISceneController.Instance.TCPLoader(false);

        if (pError == NetManager.ErrorCode.none)
        {
            List<PopExchangeStore.ExchangeParam> excList = new List<PopExchangeStore.ExchangeParam>();
            for (int i = 0; i < pResult.Count; i++)
            {
                excList.Add(new PopExchangeStore.ExchangeParam(pResult[i]));
            }

            PopExchangeStore popup = SingletonWithMono<PopupManager>.Instance.OpenPopup<PopExchangeStore>();
            popup.InitData(PopExchangeStore.StoreType.SecretCube, excList, 0);
        }
        else
        {
            // Show error msg
            UISceneController.Instance.AlertBox(new AlertBox.AlertParam(AlertBox.AlertType.CONFIRM, new Vector2(700, 400),
                    NetTable.GetSystemTxt(pError.ToString()), 32, "message_btn_confirm", "message_btn_cancel"), null);
        }
    }

    /// <summary>
    /// Started by name so that OnSkip and OnLeave can stop it with StopCoroutine("StartEffect").
    /// Back navigation stays blocked until EffectFinish runs. The effect object turns on one frame
    /// after the background and stays for 3 seconds; the background then tweens to white over 0.5
    /// seconds before EffectFinish runs.
    /// </summary>
    private IEnumerator StartEffect(List<ObtainGacha> pList)
    {
        UISceneController.Instance.IsAllowMoveBack = false;
        ShowSkipBtn(pList);
        objEft.SetActive(false);
        objEftBg.SetActive(true);
        
        SingletonWithMono<SoundManager>.Instance.PlaySfx(SoundManager.SfxName.cube_extraction);
        yield return WaitSecond.EndOfFrame;

        objEft.SetActive(true);

        yield return WaitSecond.Get(3);

        objEft.SetActive(false);
        LeanTween.color(objEftBg.GetComponent<RectTransform>(),
            Color.white, 0.5f).setOnComplete(
            () =>
            {
                EffectFinish(pList);
            });
    }

    /// <summary>
    /// The listener is replaced on each call so it holds the current obtained list. The
    /// activeInHierarchy check ignores clicks once the button is hidden.
    /// </summary>
    private void ShowSkipBtn(List<ObtainGacha> pList)
    {
        btnSkip.gameObject.SetActive(true);
        
        btnSkip.onClick.RemoveAllListeners();
        btnSkip.onClick.AddListener(() =>
        {
            if (btnSkip.gameObject.activeInHierarchy)
            {
                OnSkip(pList);
            }
        });
    }

    /// <summary>
    /// Stops the coroutine, the sound and the background tween, then finishes at once. Cancelling
    /// the tween keeps its completion callback from running EffectFinish a second time.
    /// </summary>
    private void OnSkip(List<ObtainGacha> pList)
    {
        StopCoroutine("StartEffect");
        SingletonWithMono<SoundManager>.Instance.StopSfxSoundEnForce(SoundManager.SfxName.cube_extraction);

        LeanTween.cancel(objEftBg);
        objEft.SetActive(false);
        
        EffectFinish(pList);
    }
    
    /// <summary>
    /// Resets the background to half-transparent black, undoing the white tween, so the next reveal
    /// starts from the same look. It then shows the obtained items, allows back navigation again,
    /// dispatches a profile refresh and clears the used materials.
    /// </summary>
    private void EffectFinish(List<ObtainGacha> pList)
    {
        btnSkip.gameObject.SetActive(false);
        
        objEftBg.GetComponent<Image>().color = new Color(0, 0, 0, 0.5f);
        objEftBg.SetActive(false);

        var popup = SingletonWithMono<PopupManager>.Instance.OpenPopup<PopGetItem>();
        popup.SetItem(pList);
        
        UISceneController.Instance.IsAllowMoveBack = true;
        
        CustomEventManager.DispatchEvent(CustomEvt.REFRESH_PROFILE);
        
        ClearMaterials();
    }

    #endregion
}
