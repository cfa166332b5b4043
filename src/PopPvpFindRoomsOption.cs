/*
 * Popup for choosing room-search filters: game mode, BPM, category and entry setting. Awake fills
 * both dropdowns once; each OnEnter restores the stored filters from DynamicEnvironment in Init
 * and then wires the handlers in SetBaseAction. The category button opens a scroll grid with a
 * blocker behind it, and while the grid is open the other controls are disabled. Confirm writes
 * all four values back through UpdatePvpRoomFindOption, invokes the optional refresh callback and
 * closes the popup. Wedding and love-party modes pin the category to Couple.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

using GameLib;

public class PopPvpFindRoomsOption : UIBasePopup
{
    public delegate void OnCallbackRefresh();

    /// <summary>
    /// Optional; when null, confirm only saves the filters and closes.
    /// </summary>
    private OnCallbackRefresh callback = null;

    public Dropdown dropGameMode;
    public Dropdown dropBPM;
    public GameObject objImgScrollRect;
    public ExtendScrollCategory extendGrid;
    public Text txtCurCategory;
    public Toggle[] tgEnterSetting;
    public GameObject[] objEnterSetHighlight; // 방 입장 설정 - 'ㅇ' 형태의 강조 이미지
    public Sprite[] sprActiveAndNon; // Set을 위한 0 : sprOn, 1 : sprOff // On : square, Off : square_BG

    public Button btnCategory;
    public Button btnConfirm;

    /// <summary>
    /// True while the selected mode is WEDDING or LOVE_PARTY, which makes OnClickCategory ignore
    /// every category except Couple.
    /// </summary>
    private bool beforeWeddingMode = false;
    private UIHelper.PvpCategory pvpCategory;
    private UIHelper.PvpRoomQuiteMode pvpRoomQuietMode;
    [SerializeField]
    private Button blocker = null;


    /// <summary>
    /// Rebuilt in Init from the user level; strCategoryList holds the display text at the same
    /// index.
    /// </summary>
    private List<UIHelper.PvpCategory> categoryGroups;
    private List<string> strCategoryList = new List<string>();

    //--------------------------------------------------

    public void SetRefreshListener(OnCallbackRefresh pCallback)
    {
        callback = pCallback;
    }

    //--------------------------------------------------

    private int GetNowCategoryIdx()
    {
        // Returns -1 when the current category is not in the list, and callers then show an empty
        // caption.
        for (int loop = 0; loop < categoryGroups.Count; loop++)
        {
            if (categoryGroups[loop] == pvpCategory)
            {
                return loop;
            }
        }

        return -1;
    }

    //--------------------------------------------------
    protected override void Awake()
    {
        // Options are added here, which runs once per object, so reopening the popup does not
        // duplicate them.
        base.Awake();

        // Dropdown GameMode: Init
        int optsLoop = 0;
        // Option index must equal the PvpMode value, because Init and confirm cast the dropdown
        // value directly to PvpMode; keys run from pvp_gamemode_00 to pvp_gamemode_11.
        int optsLen = 12;
        for (; optsLoop < optsLen; ++optsLoop)
        {
            Dropdown.OptionData tmpOpt = new Dropdown.OptionData(NetTable.GetUITxt(string.Format("pvp_gamemode_{0:D2}", optsLoop)));
            dropGameMode.options.Add(tmpOpt);
        }

        // Dropdown BPM: Init
        string[] bpmRnds = PVPRoomHelper.MUSIC_RNDS;
        int bpmRndLen = bpmRnds.Length;

        // Index 0 uses the category-00 text, and indices 1 onward follow MUSIC_RNDS in order;
        // confirm sends the index itself.
        Dropdown.OptionData bpmOpt = new Dropdown.OptionData(NetTable.GetUITxt("pvp_category_00"));
        dropBPM.options.Add(bpmOpt);

        int bpmLoop = 0;
        for (; bpmLoop < bpmRndLen; bpmLoop++)
        {
            bpmOpt = new Dropdown.OptionData(NetTable.GetUITxt($"watch_{bpmRnds[bpmLoop]}"));
            dropBPM.options.Add(bpmOpt);
        }
    }

    public override void OnEnter()
    {
        // Each opening starts with the category list closed and the blocker hidden.
        objImgScrollRect.SetActive(false);

        blocker.gameObject.SetActive(false);
        dropGameMode.Hide();

        Init();

        SetBaseAction();
    }

    protected override void OnEnable()
    {
        base.OnEnable();

        dropGameMode.Hide();
    }


    void Init()
    {
        dropGameMode.value = (int)DynamicEnvironment.FindPvpMode;

        var selectedPvpMode = (UIHelper.PvpMode)dropGameMode.value;
        beforeWeddingMode = selectedPvpMode == UIHelper.PvpMode.WEDDING || selectedPvpMode == UIHelper.PvpMode.LOVE_PARTY;

        dropGameMode.RefreshShownValue();
        // BPM is reset to index 0 on every opening instead of being restored.
        dropBPM.value = 0;
        dropBPM.RefreshShownValue();

        // Both lists have seven entries: level 10 or lower gets Freshman without Master, higher
        // levels get Master without Freshman.
        if (NetManager.user.lvl <= 10)
        {
            categoryGroups = new List<UIHelper.PvpCategory>() { UIHelper.PvpCategory.ALL, UIHelper.PvpCategory.Freshman, UIHelper.PvpCategory.Relation, UIHelper.PvpCategory.Famliy, UIHelper.PvpCategory.Couple, UIHelper.PvpCategory.Beginner, UIHelper.PvpCategory.Experter };
        }
        else
        {
            categoryGroups = new List<UIHelper.PvpCategory>() { UIHelper.PvpCategory.ALL, UIHelper.PvpCategory.Relation, UIHelper.PvpCategory.Famliy, UIHelper.PvpCategory.Couple, UIHelper.PvpCategory.Beginner, UIHelper.PvpCategory.Experter, UIHelper.PvpCategory.Master };
        }

        strCategoryList.Clear();
        for (int loop = 0; loop < categoryGroups.Count; loop++)
        {
            // A category whose value is 3 becomes the key "pvp_category_03".
            strCategoryList.Add(NetTable.GetUITxt($"pvp_category_{((int)categoryGroups[loop]):D2}"));
        }

        pvpCategory = DynamicEnvironment.FindPvpCate;

        var nowCategoryIdx = GetNowCategoryIdx();
        txtCurCategory.text = nowCategoryIdx != -1 ? strCategoryList[nowCategoryIdx] : string.Empty;

        pvpRoomQuietMode = DynamicEnvironment.FindPvpQuiteMode;

        UpdateButtonsEnable(true);
    }

    /// <summary>
    /// Only the toggles, confirm button and mode dropdown are switched; the BPM dropdown stays
    /// enabled.
    /// </summary>
    private void UpdateButtonsEnable(bool pEnable)
    {
        for (int loop = 0; loop < tgEnterSetting.Length; ++loop)
        {
            tgEnterSetting[loop].enabled = pEnable;
        }

        btnConfirm.enabled = pEnable;
        dropGameMode.enabled = pEnable;
    }

    //--------------------------------------------------

    private void OnClickCategory(UIHelper.PvpCategory pClickCategory)
    {
        // Other clicks return early, so the list stays open and the controls stay disabled.
        if (beforeWeddingMode && pClickCategory != UIHelper.PvpCategory.Couple)    // 결혼식 또는 LP룸에서 커플룸 조회: 커플룸 조회to강제
        {
            return;
        }

        pvpCategory = pClickCategory;

        var nowCategoryIdx = GetNowCategoryIdx();
        txtCurCategory.text = nowCategoryIdx != -1 ? strCategoryList[nowCategoryIdx] : string.Empty;
        objImgScrollRect.SetActive(false);

        blocker.gameObject.SetActive(false);

        UpdateButtonsEnable(true);
    }

    //-------------------------------------------------- Grid

    private void InitGridCategory()
    {
        // #. 원본 데이터 전달.
        extendGrid.SetCondition(categoryGroups, strCategoryList, OnClickCategory);

        // The first opening builds the grid, and later openings only refresh its items with the
        // new condition.
        if (false == extendGrid.isCompleteGridLoad)
        {
            extendGrid.Init(true, null);
        }
        else
        {
            extendGrid.UpdateItems();
        }
    }

    //--------------------------------------------------

    private void SetBaseAction()
    {
        for (int loop = 0; loop < tgEnterSetting.Length; ++loop)
        {
            // The index is copied so that each lambda captures its own value rather than the
            // shared loop variable.
            int idx = loop;
            tgEnterSetting[idx].onValueChanged.RemoveAllListeners();
            tgEnterSetting[idx].onValueChanged.AddListener((pActive) =>
            {
                // Only a toggle turning on reacts; its index becomes the mode, so toggle order
                // must match the PvpRoomQuiteMode order.
                if (pActive == true)
                {
                    UpdateTgEnterSetting(idx);
                    pvpRoomQuietMode = (UIHelper.PvpRoomQuiteMode)idx;
                }
            });
        }

        // Setting isOn to a value it already has raises no event, so visuals are updated directly
        // in that case; otherwise the assignment fires the listener above.
        if (tgEnterSetting[(int)pvpRoomQuietMode].isOn) UpdateTgEnterSetting((int)pvpRoomQuietMode);
        else tgEnterSetting[(int)pvpRoomQuietMode].isOn = true;

        btnConfirm.onClick.RemoveAllListeners();
        btnConfirm.onClick.AddListener(() => {
            DynamicEnvironment.UpdatePvpRoomFindOption((UIHelper.PvpMode)dropGameMode.value, pvpCategory, pvpRoomQuietMode, (byte)dropBPM.value);
            if (callback != null) callback();

            PopupManager.Instance.ClosePopup();
        });

        dropGameMode.onValueChanged.RemoveAllListeners();
        dropGameMode.onValueChanged.AddListener((pModeIdx) =>
        {
            var pvpMode = (UIHelper.PvpMode)pModeIdx;
            // Picking wedding or love party forces Couple; switching back does not restore the
            // earlier category.
            bool beforeLovePartyMode = pvpMode == UIHelper.PvpMode.LOVE_PARTY;
            bool beforeWeddingRoom = pvpMode == UIHelper.PvpMode.WEDDING;
            if (beforeLovePartyMode || beforeWeddingRoom)
            {
                if (pvpCategory != UIHelper.PvpCategory.Couple)
                {
                    pvpCategory = UIHelper.PvpCategory.Couple;
                    var nowCategoryIdx = GetNowCategoryIdx();
                    txtCurCategory.text = nowCategoryIdx != -1 ? strCategoryList[nowCategoryIdx] : string.Empty;
                }
            }

            beforeWeddingMode = pvpMode == UIHelper.PvpMode.WEDDING || pvpMode == UIHelper.PvpMode.LOVE_PARTY;
        });

        btnCategory.ClearAndAddListener(pressCategotyEvent);
        // The blocker shares the button's handler, so tapping outside the list closes it.
        blocker.ClearAndAddListener(pressCategotyEvent);
    }

    void pressCategotyEvent()
    {
        // The blocker mirrors the list, controls are enabled only while it is closed, and the grid
        // is refreshed only when it opens.
        objImgScrollRect.SetActive(!objImgScrollRect.activeSelf);
        blocker.gameObject.SetActive(objImgScrollRect.activeSelf);

        UpdateButtonsEnable(!objImgScrollRect.activeSelf);

        if (objImgScrollRect.activeSelf)
        {
            InitGridCategory();
        }
    }

    void UpdateTgEnterSetting(int pIdx)
    {
        for (int loop = 0; loop < tgEnterSetting.Length; ++loop)
        {
            bool isActive = pIdx == loop;
            // Index 0 of sprActiveAndNon is the on sprite and index 1 is the off sprite;
            // objEnterSetHighlight needs at least as many entries as tgEnterSetting.
            tgEnterSetting[loop].GetComponent<Image>().sprite = isActive ? sprActiveAndNon[0] : sprActiveAndNon[1];
            objEnterSetHighlight[loop].SetActive(isActive);
        }
    }
}
