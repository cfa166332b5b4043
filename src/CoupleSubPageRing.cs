/*
 * Runs a couple-ring sub page. OnEnter clears the cached couple state and wires the tab buttons
 * and the grid's touch handler. SetBaseInfo then stores the couple record and callbacks, draws the
 * equipped ring, grade, bonus and license button, and selects a tab. Selecting a tab asks the
 * server for the user's ring list. A reply with couple data replaces the cached record, reports it
 * through the couple-info callback, redraws the base info and refills the grid. Grid touches go
 * unchanged to the listener given to SetTouchListener.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using GameLib;
using static GameLib.NetData;


public class CoupleSubPageRing : UIBaseState
{
    private MainUICouple.OnTouchRingCallback onTouchCallback;
    private Action<CoupleRingParam, GameLib.NetData.CoupleRing> onMakeInfoCallback;
    private Action<CoupleInQuery> onChangeCoupleInfoCallback;
    
    public UnityEngine.UI.Button[] btnTabs;
    public UnityEngine.UI.Image[] imgTabs;
    public GameObject[] objHighLight;
    
    /// <summary>
    /// Not reset by OnEnter, so the last selected tab carries over to the next SetBaseInfo call; it
    /// starts as GRADE.
    /// </summary>
    private Tab nowTab;
    public Sprite[] sprAbleLovePartys;
    public Sprite[] sprGradeMarks;
    public CoupleRing ringScript;
    
    public Sprite[] sprLicenseActiveOrNot;
    
    public Button btnCoupleLicense;
    public Image imgCoupleLicense;
    public Image imgNowGrade;
    public Image imgGradeMark;
    public Text txtSpecialTitle;
    public Text txtCoupleLicense;
    
    // Bonus
    public Text txtBonusCP;
    public Text txtEnchant;
    public Text txtGradeBenefitSum;
    
    public ExtendScrollCoupleRing grid;
    
    private CoupleInQuery coupleInfo;
    private CoupleGradeParam nowGradeParam;
    private CoupleRingParam equipRingInfo;
    private List<GameLib.NetData.CoupleRing> ownRingList;
    private GameLib.NetData.CoupleRing equipRingData;
    /// <summary>
    /// Anchored position that txtEnchant returns to whenever the equipped ring is not special.
    /// </summary>
    readonly Vector2 TITLE_ENCHANT_BASIC_POS = new Vector2(38f, 16f);
    /// <summary>
    /// Only x is read: the title width at or above which best-fit is turned on and the enchant text
    /// is placed at a fixed offset.
    /// </summary>
    readonly Vector2 TITLE_MAX_SIZE = new Vector2(176f, 45f);
    
    /// <summary>
    /// Set by SetBaseInfo or by any tab click, and passed to the grid's UpdateGrid; in SetBaseInfo,
    /// true selects tab 0 and false keeps nowTab.
    /// </summary>
    private bool bSubpageInit = false;
    public void SetTouchListener(MainUICouple.OnTouchRingCallback pCallback)
    {
        onTouchCallback = pCallback;
    }
    
    public override void OnEnter()
    {
        nowGradeParam = null;
        coupleInfo = null;
        ownRingList = new List<GameLib.NetData.CoupleRing>();
        equipRingInfo = null;
        equipRingData = null;
        
        SetInteraction();
        
        this.gameObject.SetActive(true);
    }
    
    public override void OnLeave()
    {
        this.gameObject.SetActive(false);
    }
    
    private void SetInteraction()
    {
        for (int i = 0; i < btnTabs.Length; i++)
        {
            // Copies the index so each lambda captures its own tab number instead of the shared
            // loop variable.
            int idx = i;
            btnTabs[idx].onClick.RemoveAllListeners();
            btnTabs[idx].onClick.AddListener (()=>
            {
                bSubpageInit = true;
                UpdateTab( idx );
            });
        }
        
        // UpdateBtnCoupleLicense adds the click listener only when a special ring is equipped.
        btnCoupleLicense.onClick.RemoveAllListeners ();
        
        grid.SetTouchListener(TouchGrid);
    }
    
    public void SetBaseInfo(CoupleInQuery pCoupleInfo, bool pIsSubpageInit, Action<CoupleInQuery> pCoupleInfoCallback, Action<CoupleRingParam, GameLib.NetData.CoupleRing> pCallback)
    {
        coupleInfo = pCoupleInfo;
        bSubpageInit = pIsSubpageInit;
        onMakeInfoCallback = pCallback;
        onChangeCoupleInfoCallback = pCoupleInfoCallback;

        nowGradeParam = CoupleHelper.GetCoupleGradeParam(pCoupleInfo.couple_lvl);

        // equipRingInfo is set only for a non-empty ring id; otherwise it keeps its value, which
        // is null after OnEnter.
        if (string.IsNullOrEmpty (coupleInfo.ring_id) == false) {
            equipRingInfo = NetTable.GetCoupleRingParam (pCoupleInfo.ring_id);
        }

        UpdateBaseInfo();
        // bForce makes the list request run even when the chosen tab equals nowTab.
        UpdateTab(!bSubpageInit ? (int)nowTab : 0, true);
    }

    private void UpdateBaseInfo()
    {
        if (equipRingInfo != null) {
            ringScript.InitData (true, coupleInfo.ring_id, coupleInfo.enchant);
    
            // A negative enchant shows no text.
            txtEnchant.text = coupleInfo.enchant >= 0 ? string.Format(NetTable.GetUITxt ("common_number2"), coupleInfo.enchant) : string.Empty;
    
            // Example: base_bonus 100, enchant_bonus 20, enchant 3 gives 100 + 20*3 = 160.
            int nBonus = equipRingInfo.base_bonus + (equipRingInfo.enchant_bonus * coupleInfo.enchant);
            txtBonusCP.text = string.Format (NetTable.GetUITxt ("couple_ring_bonus"), nBonus);
        } else {
            ringScript.InitData (true, string.Empty, 0);
    
            txtEnchant.text = string.Empty;
            txtBonusCP.text = string.Empty;
        }

        UpdateBtnCoupleLicense();
        UpdateBenefitInfo();
        
        // The sprite index is the level minus two, so level 2 uses sprite 0; couple_lvl must lie
        // between 2 and sprGradeMarks.Length + 1.
        imgGradeMark.sprite = sprGradeMarks[coupleInfo.couple_lvl-2];

        // The grade mark shows only when no ring is equipped.
        imgGradeMark.gameObject.SetActive (equipRingInfo == null);
        
        // ★ 타이틀, 인첸트 자동 사이즈 ★
        bool bIsSpecial = equipRingInfo != null && equipRingInfo.ring_type.Equals("special");
        txtSpecialTitle.gameObject.SetActive(bIsSpecial);
        imgNowGrade.gameObject.SetActive(!bIsSpecial);
        
        // ★ 특별한 강화 타이틀
        if(bIsSpecial)
        {
            ObjectTextParam param = NetTable.GetObjectTextParam(equipRingInfo.id);
            txtSpecialTitle.text = param.title;
            Vector2 vPos = txtSpecialTitle.rectTransform.localPosition;
            // Titles 176 or wider get best-fit text (max size 22) and the enchant text goes at x +
            // 184; narrower titles put it 8 past their width, e.g. x 10 and width 120 give 138.
            if(txtSpecialTitle.preferredWidth >= TITLE_MAX_SIZE.x)
            {
                txtSpecialTitle.resizeTextForBestFit = true;
                txtSpecialTitle.resizeTextMaxSize = 22;
                txtEnchant.rectTransform.localPosition =new Vector2(vPos.x + TITLE_MAX_SIZE.x + 8f, vPos.y);
            }
            else
            {
                txtSpecialTitle.resizeTextForBestFit = false;
                txtEnchant.rectTransform.localPosition = new Vector2(vPos.x + txtSpecialTitle.preferredWidth + 8f , vPos.y);
            }
        }
        else
        {
            //등급
            imgNowGrade.sprite = ResourceManager.LoadSpriteICO(UIHelper.GetIconPath(UIHelper.ICO.coupleGrade, nowGradeParam.id));
            // ★ 일반강화 시 원래 위치로 복귀
            txtEnchant.rectTransform.anchoredPosition = TITLE_ENCHANT_BASIC_POS;
        }
    }

    private void UpdateBtnCoupleLicense()
    {
        // The license button is enabled only for an equipped ring whose type is "special".
        bool bInteractable = false;

        if(equipRingInfo != null)
        {
            if(equipRingInfo.ring_type.Equals("special"))
                bInteractable = true;
        }

        btnCoupleLicense.interactable = bInteractable;
        // Sprite 0 marks the active state, sprite 1 the inactive one.
        imgCoupleLicense.sprite = sprLicenseActiveOrNot[bInteractable ? 0 : 1];
        
        if( !bInteractable )
        {
            txtCoupleLicense.text = NetTable.GetUITxt ("couple_ring_ui_info_not");
            return;
        }
        
        txtCoupleLicense.text = string.Format (
            NetTable.GetUITxt ("couple_ring_ui_info")
            , NetTable.GetObjTxtTitle (equipRingInfo.id)
            , coupleInfo.enchant);
        // The lambda reads equipRingInfo and equipRingData at click time, so it sees the
        // equipRingData that UpdateTab finds after calling UpdateBaseInfo.
        btnCoupleLicense.onClick.RemoveAllListeners ();
        btnCoupleLicense.onClick.AddListener (()=>
        {
            if (onMakeInfoCallback != null)
                onMakeInfoCallback(equipRingInfo, equipRingData);
        });
    }
    
    private void UpdateTab(int pTabIdx, bool bForce = false)
    {
        // Choosing the current tab again does nothing unless forced.
        if (nowTab == (Tab)pTabIdx && bForce == false)
            return;
        
        nowTab = (Tab)pTabIdx;
        // The tab visuals change before the request, so they update even when the request fails.
        UpdateCategoryImage();
        
        NetManager.ReqInqueryCoupleRingList(NetManager.user.user_seq, (pErrCode, pOwnList, pCoupleList)=>
        {
            // The loader is hidden on every reply, success or error.
            UISceneController.Instance.TCPLoader(false);
            
            if(pErrCode == NetManager.ErrorCode.NONE)
            {
                bool bExistData = (pCoupleList != null && pCoupleList.Count > 0);
                if(bExistData)
                {
                    // bExistData is always true here, so the first couple record is taken.
                    coupleInfo = bExistData ? pCoupleList[0] : null;
                    ownRingList = pOwnList;
                    nowGradeParam = CoupleHelper.GetCoupleGradeParam(coupleInfo.couple_lvl);

                    //커플 등급, 링 아이디, 강화가 정상적으로 갱신되었으면 MainSceneCharacterInfo의 coupleInfo 갱신.
                    if( onChangeCoupleInfoCallback != null )
                        onChangeCoupleInfoCallback(coupleInfo);

                    // Unlike SetBaseInfo, an empty ring id here clears equipRingInfo.
                    if (string.IsNullOrEmpty (coupleInfo.ring_id) == false) {
                        equipRingInfo = NetTable.GetCoupleRingParam (coupleInfo.ring_id);
                    } else {
                        equipRingInfo = null;
                    }

                    // Runs before the loop below, so equipRingData is still the earlier value
                    // while the base info is drawn.
                    UpdateBaseInfo();

                    // The first owned ring whose ring_id matches the equipped ring's id becomes
                    // equipRingData.
                    if( equipRingInfo != null )
                        for( int i = 0; i < ownRingList.Count; i++ )
                            if(ownRingList[i].ring_id.Equals(equipRingInfo.id))
                            {
                                equipRingData = ownRingList[i];
                                break;
                            }
                    
                    UpdateGrid();
                }
                else
                {
                    // A reply without couple data sends REFRESH_COUPLE_INFO with Category.NOT.
                    CustomEventManager.DispatchEvent(CustomEvt.REFRESH_COUPLE_INFO, MainUICouple.Category.NOT);
                }
            }
            else
            {
                // On error, the alert shows the system text for the error code; only
                // ERROR_COUPLERING_NOT_ALEADY_02 confirmed by the user sends the refresh event,
                // and every other case just closes the alert.
                UISceneController.Instance.AlertBox(new AlertBox.AlertParam(AlertBox.AlertType.CONFIRM, new Vector2(700f, 400f), NetTable.GetSystemTxt(pErrCode.ToString()), 32
                    , "message_btn_confirm" , "message_btn_cancel", string.Empty, string.Empty), (pSelect) => 
                    {
                        if(pErrCode == NetManager.ErrorCode.ERROR_COUPLERING_NOT_ALEADY_02)
                        {
                            if(pSelect == AlertBox.UserSelect.CONFIRM)
                                CustomEventManager.DispatchEvent(CustomEvt.REFRESH_COUPLE_INFO, MainUICouple.Category.NOT);
                            return;
                        }
                    });
            }
        });
    }
    
    private void UpdateCategoryImage()
    {
        int nSelect = (int)nowTab; 
        // The loop runs to imgTabs.Length but indexes btnTabs and objHighLight, so each of those
        // must have at least that many entries.
        for (int i = 0; i < imgTabs.Length; i++)
        {
            bool bSelect = nSelect == i;
            btnTabs[i].GetComponent<Image> ().sprite = SprRefer.Instance.GetButtonBg (bSelect ? SprRefer.BUTTON_BG.BLUE : SprRefer.BUTTON_BG.GRAY);
            objHighLight[i].SetActive(bSelect);
        }
    }
    
    private void UpdateBenefitInfo()
    {
        // Before any grade param has been loaded, the benefit text is left as it is.
        if(nowGradeParam == null)
            return;
        
        txtGradeBenefitSum.text = string.Format(NetTable.GetUITxt("couple_info_wedding_grade_benefit_04"), nowGradeParam.den_inc, nowGradeParam.exp_inc, nowGradeParam.cpbonus_inc);
    }
    
    private void UpdateGrid()
    {
        // The grid gets the owned rings, the current tab, the equipped ring id and the couple
        // level before it rebuilds.
        grid.SetCondition(ownRingList, nowTab, coupleInfo.ring_id, coupleInfo.couple_lvl);
        grid.UpdateGrid (bSubpageInit);
    }
    
    private void TouchGrid(MainUICouple.RingStatus pStatus, CoupleRingParam pParam, GameLib.NetData.CoupleRing pInfo)
    {
        if (onTouchCallback != null)
            onTouchCallback (pStatus, pParam, pInfo);
    }
    
    /// <summary>
    /// The values follow btnTabs order, since a click on button i casts i to Tab.
    /// </summary>
    public enum Tab
    {
        GRADE,
        SPECIAL
    }
}
