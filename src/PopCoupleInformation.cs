/*
 * Fills a couple-information popup from a CoupleInQuery record and the two partners' User data.
 * Init stores the record in a field, wires the close button, shows both avatars and the first
 * player's background, and then runs three passes. UpdateBaseInfo fills the text fields and the
 * grade icon. UpdateRingInfo sets the ring widget and the experience display. UpdateCoupleDeco
 * then turns on decoration tiers by enchant level, but only for a ring whose table entry is of
 * type "special" and that has a color table. The base and ring passes read the stored record, so
 * Init must assign it before calling them.
 */
using GameLib;
using static GameLib.NetData;
using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Popup view whose serialized references are assigned in the Unity inspector; Init is its only
/// public entry point.
/// </summary>
public class PopCoupleInformation : UIBasePopup
{
    #region Public Variable
    /// <summary>
    /// Receives both partners' avatars, first player first, in Init.
    /// </summary>
    public AvatarCoupleSupport avatarViewer;

    [Header("[Sprite]")]
    [HideInInspector] public Sprite sprBasicTitleBarT;
    /// <summary>
    /// Fallback sprites used whenever a special ring lacks its own title bar, intro or ring
    /// background art.
    /// </summary>
    [HideInInspector] public Sprite sprBasicTitleBarB;
    [HideInInspector] public Sprite sprBasicIntro;
    [HideInInspector] public Sprite sprBasicRingBg;
    /// <summary>
    /// Indexed by couple_lvl - 2, so entry 0 is the icon for level 2.
    /// </summary>
    public Sprite[]                 sprGradeMark;

    [Header("[Gameobject]")]
    public GameObject   objCoupleBgLingDecoGroup;
    public GameObject   objCoupleBgDecoGroup;
    public GameObject   objBasicThumbGroup;
    public GameObject   objCoupleTitleGroup;
    public GameObject   objCoupleTitleTxt;
    public GameObject   objCoupleIntroBgDecoGroup;
    /// <summary>
    /// Expected to hold at least two side groups; extra entries are never touched.
    /// </summary>
    public GameObject[] objCoupleSideGroups;

    [Header("[Image]")]
    public Image   imgGradeMark;
    public Image   imgCoupleInfoBg;
    public Image   imgCoupleNickBg;
    public Image   imgRingBg;
    public Image   imgCoupleStampBg;
    public Image   imgCoupleStampIcon;
    public Image   imgCoupleIntroBg;
    public Image   imgCoupleTopBg;
    public Image   imgCoupleTitleBg;
    public Image   imgCoupleTitleDeco;
    public Image   imgCoupleBottomBg;
    public Image   imgCoupleBgDeco;
    public Image[] imgCoupleNickDecos;
    public Image[] imgCoupleIntroDecos;
    public Image[] imgCoupleInfoBgs;
    public Image[] imgCoupleBgLineDecos;
    public Image[] imgCoupleBgDecos;
    /// <summary>
    /// Slot 0 is the top bar, 1 the bottom bar, 2 the left piece and 3 the right piece; decoration
    /// is skipped unless all four exist.
    /// </summary>
    public Image[] imgCoupleTitleBars;
    /// <summary>
    /// Slot 0 appears from enchant 23 and slot 1 from enchant 24; at least two entries are
    /// required.
    /// </summary>
    public Image[] imgCoupleTitleDecos;
    public Image[] imgCoupleSideDecos;

    [Header("[Text]")]
    public Text[] txtCoupleInfos;
    public Text[] txtCoupleInfoValues;
    public Outline[] lineCoupleInfoBgs;
    public Outline[] lineCpInfoTxts;
    public Outline[] lineCpInfoValueTxts;
    public Outline lineCoupleNickBg;
    public Outline lineCoupleNick;
    public Outline lineCoupleIntro;
    [Space(5f)]
    public Text txtCoupleNick;
    public Text txtTitleNickM;
    public Text txtTitleNickF;
    public Text txtCoupleIntro;

    [Header("[AvatarThumb]")]
    public AvatarThumb basicThumbM;
    public AvatarThumb basicThumbF;
    public AvatarThumb bigThumbM;
    public AvatarThumb bigThumbF;

    [Header("[Button]")]
    public Button btnClose;

    [Header("[Slider]")]
    public Slider sliderCP;

    public Text txtIntroduce;
    public Text txtRank;
    public Text txtMake;
    public Text txtWedd;
    public Text txtCPLevel;
    public Text txtCP;
    public Text txtSliderCP;
    public Text txtNickM;
    public Text txtNickF;

    public Image imgCPLevel;

    public CoupleRing ringScript;

    public AvatarBackground avatarBg;
    #endregion

    #region Private Variable
    /// <summary>
    /// Set first in Init and read by UpdateBaseInfo, UpdateRingInfo and UpdateGradeBar.
    /// </summary>
    private CoupleInQuery data;

    #region Basic Color
    /// <summary>
    /// Nick and info backgrounds use this white when no special-ring color applies.
    /// </summary>
    private readonly Color COLOR_BASIC_NICKBG = new Color(1f, 1f, 1f);
    private readonly Color COLOR_BASIC_INFO = new Color(0f, 0f, 0f);
    #endregion

    #region Title
    /// <summary>
    /// Fixed sizes for the top and bottom title bars whenever the fallback or enchant 22–23 sprites
    /// are used instead of native size.
    /// </summary>
    private readonly Vector2 TITLEBAR_TOP_BASIC_SIZE = new Vector2(96f, 42f);
    private readonly Vector2 TITLEBAR_BOTTOM_BASIC_SIZE = new Vector2(96f, 36f);
    private readonly Vector2 TITLEBAR_TOP_BIG_SIZE = new Vector2(156f, 59f);
    private readonly Vector2 TITLEBAR_BOTTOM_BIG_SIZE = new Vector2(100f, 60f);

    /// <summary>
    /// Local position of title decoration slot 0: basic below enchant 24, big from 24 on.
    /// </summary>
    private readonly Vector2 TITLEBAR_TOP_DECO_BASIC_POS = new Vector2(-64f, -1f);
    private readonly Vector2 TITLEBAR_TOP_DECO_BIG_POS = new Vector2(-98f, 0f);
    #endregion

    private readonly Color COLOR_BASIC_INFO_BG = new Color(1f, 1f, 1f);

    /// <summary>
    /// Intro text box size; it shrinks to the small size once the description decorations appear at
    /// enchant 8.
    /// </summary>
    private readonly Vector2 INTRO_BASIC_SIZE = new Vector2(160f, 80f);
    private readonly Vector2 INTRO_SMALL_SIZE = new Vector2(128f, 64f);
    #endregion

    #region Init Function
    /// <summary>
    /// The ring ID and enchant shown in the ring widget always come from pData; the optional ring
    /// ID and enchant only drive the decorations, so a caller can preview another ring or enchant
    /// level on the same couple.
    /// </summary>
    public void Init(User pPlayerData1, User pPlayerData2, CoupleInQuery pData, string pCoupleDecoRingId = null, int? pTargetEnchant = null)
    {
        data = pData;

        #region Interaction
        SetInteraction();
        #endregion

        avatarViewer.Init(new AvatarBase[] { new AvatarBase(pPlayerData1), new AvatarBase(pPlayerData2) });
        avatarBg.SetData(pPlayerData1.deco.p, false, true);

        // With no explicit enchant, decoration follows the couple's current enchant.
        if (!pTargetEnchant.HasValue) pTargetEnchant = pData.enchant;

        if (pCoupleDecoRingId == null) pCoupleDecoRingId = pData.ring_id;

        var coupleDecoRingParam = NetTable.GetCoupleRingParam(pCoupleDecoRingId);
        // A ring counts as special only when its table entry exists and its ring_type is
        // "special"; only then is its color table passed on.
        var isKijunSpecialRing = coupleDecoRingParam != null && coupleDecoRingParam.ring_type.Equals("special");

        UpdateBaseInfo();
        // Couple level above 1 counts as married for the ring widget and grade mark.
        UpdateRingInfo(pData.ring_id, pData.enchant, data.couple_lvl > 1);
        UpdateCoupleDeco(
            pCoupleDecoRingId, 
            pTargetEnchant.Value, 
            pPlayerData1, 
            pPlayerData2, 
            isKijunSpecialRing, 
            isKijunSpecialRing ? coupleDecoRingParam.GetEnchantDecoColors() : null);
    }
    #endregion

    #region Interaction
    private void SetInteraction()
    {
        // Clearing first keeps repeated Init calls from stacking close handlers.
        btnClose.onClick.RemoveAllListeners();
        btnClose.onClick.AddListener(() =>
        {
            PopupManager.Instance.ClosePopup();
        });
    }
    #endregion

    #region Bg
    /// <summary>
    /// Applies enchant tiers cumulatively: stamp and nick decorations from 0, intro background from
    /// 4, description decorations from 8, ring background from 12, top and info decorations from
    /// 14, title profile from 16, bottom decoration from 18, background lines from 20, partial
    /// background from 21, title bars from 22, title decoration from 23, side groups from 24, six
    /// side pieces from 25. With no special ring every tier falls back to basic art.
    /// </summary>
    private void UpdateCoupleDeco(string pRingId, int pEnchant, User pUser1, User pUser2, bool pSpecialRing, Color[][] pColorEnchantDecos)
    {
        var isActive = false;
        // Requiring a non-null color table here lets every later use of pColorEnchantDecos rely on
        // isActive or pSpecialRing being true.
        pSpecialRing = pSpecialRing && pColorEnchantDecos != null;

        #region SuperStamp
        isActive = pSpecialRing && pEnchant >= 0;
        imgCoupleStampBg.gameObject.SetActive(isActive);
        if (imgCoupleStampBg.gameObject.activeSelf) imgCoupleStampBg.sprite = ResourceManager.LoadCoupleDecoSprite(pRingId, "Couple_stamp00");

        imgCoupleStampIcon.gameObject.SetActive(isActive);
        // Stamp names are one-based and two-digit: enchant 0 loads Couple_stamp01, enchant 9 loads
        // Couple_stamp10.
        if (imgCoupleStampIcon.gameObject.activeSelf) imgCoupleStampIcon.sprite = ResourceManager.LoadCoupleDecoSprite(pRingId, $"Couple_stamp{pEnchant + 1:D2}");
        #endregion

        #region NickBg(+Deco)
        // Row 0 of the color table holds nick colors: background, background outline, text, text
        // outline.
        this.imgCoupleNickBg.color = pSpecialRing ? pColorEnchantDecos[0][0] : COLOR_BASIC_NICKBG;
        this.lineCoupleNickBg.enabled = isActive;
        if (this.lineCoupleNickBg.enabled) this.lineCoupleNickBg.effectColor = pColorEnchantDecos[0][1];
        for (var i = 0; i < this.imgCoupleNickDecos.Length; i++)
        {
            imgCoupleNickDecos[i].gameObject.SetActive(isActive);
            if (imgCoupleNickDecos[i].gameObject.activeSelf) imgCoupleNickDecos[i].sprite = ResourceManager.LoadCoupleDecoSprite(pRingId, "Name_Deco01");
        }
        this.txtCoupleNick.color = isActive ? pColorEnchantDecos[0][2] : Color.white;
        this.lineCoupleNick.enabled = isActive;
        if (this.lineCoupleNick.enabled && pColorEnchantDecos[0][2] != pColorEnchantDecos[0][3]) this.lineCoupleNick.effectColor = pColorEnchantDecos[0][3];
        #endregion

        #region Intro
        // Row 1 holds intro text and intro outline colors.
        isActive = pSpecialRing && pEnchant >= 4;
        imgCoupleIntroBg.sprite = isActive ? ResourceManager.LoadCoupleDecoSprite(pRingId, "CommonUi_Inbox8") : sprBasicIntro;
        this.txtCoupleIntro.color = isActive ? pColorEnchantDecos[1][0] : Color.white;
        // The outline is turned on only when its color differs from the text color.
        this.lineCoupleIntro.enabled = isActive && pColorEnchantDecos[1][0] != pColorEnchantDecos[1][1];
        if (this.lineCoupleIntro.enabled) this.lineCoupleIntro.effectColor = pColorEnchantDecos[1][1];
        #endregion

        #region DescDeco
        isActive = pSpecialRing && pEnchant >= 8;
        this.txtIntroduce.rectTransform.sizeDelta = isActive ? INTRO_SMALL_SIZE : INTRO_BASIC_SIZE;

        objCoupleIntroBgDecoGroup.SetActive(isActive);
        if (objCoupleIntroBgDecoGroup.activeSelf)
        {
            // Chooses which box decoration art to load. From 8 to 19 it steps once every two
            // levels: 8 and 9 give 1, 10 gives 2, 19 gives 6. From 20 it rises once per level: 20
            // gives 7, 22 gives 9, 25 gives 12.
            var introDecoCount = pEnchant >= 20 ? pEnchant - 13 : (pEnchant - 8) / 2 + 1;
            // From enchant 22 the first four intro decoration slots are shown; below that only the
            // first two. All visible slots share the same sprite.
            if (pEnchant >= 22)
            {
                for (var i = 0; i < this.imgCoupleIntroDecos.Length; i++)
                {
                    imgCoupleIntroDecos[i].gameObject.SetActive(i < 4);
                    if (imgCoupleIntroDecos[i].gameObject.activeSelf) imgCoupleIntroDecos[i].sprite = ResourceManager.LoadCoupleDecoSprite(pRingId, $"Couple_boxDeco{introDecoCount:D2}");
                }
            }
            else
            {
                for (var i = 0; i < imgCoupleIntroDecos.Length; i++)
                {
                    imgCoupleIntroDecos[i].gameObject.SetActive(i < 2);
                    if (imgCoupleIntroDecos[i].gameObject.activeSelf) imgCoupleIntroDecos[i].sprite = ResourceManager.LoadCoupleDecoSprite(pRingId, $"Couple_boxDeco{introDecoCount:D2}");
                }
            }
        }
        #endregion

        #region Ring
        // Only the ring background sprite changes; the ring widget itself is set in
        // UpdateRingInfo.
        isActive = pSpecialRing && pEnchant >= 12;
        this.imgRingBg.sprite = isActive ? ResourceManager.LoadCoupleDecoSprite(pRingId, "Ring_Bg01") : sprBasicRingBg;
        #endregion

        #region TopDeco
        isActive = pSpecialRing && pEnchant >= 14;
        imgCoupleTopBg.gameObject.SetActive(isActive);
        if (imgCoupleTopBg.gameObject.activeSelf) imgCoupleTopBg.sprite = ResourceManager.LoadCoupleDecoSprite(pRingId, "Couple_Bg01");
        #endregion

        #region Info Deco
        // Info colors reuse isActive from the enchant 14 tier. Row 2 holds info background, its
        // outline, label text, its outline, value text and its outline.
        for (var i = 0; i < this.imgCoupleInfoBgs.Length; i++)
        {
            imgCoupleInfoBgs[i].color = isActive ? pColorEnchantDecos[2][0] : COLOR_BASIC_NICKBG;
            this.lineCoupleInfoBgs[i].enabled = isActive && pColorEnchantDecos[2][0] != pColorEnchantDecos[2][1];
            if (this.lineCoupleInfoBgs[i].enabled) this.lineCoupleInfoBgs[i].effectColor = isActive ? pColorEnchantDecos[2][1] : Color.white;

            txtCoupleInfos[i].color = isActive ? pColorEnchantDecos[2][2] : COLOR_BASIC_INFO;
            this.lineCpInfoTxts[i].enabled = isActive && pColorEnchantDecos[2][2] != pColorEnchantDecos[2][3];
            if (this.lineCpInfoTxts[i].enabled) this.lineCpInfoTxts[i].effectColor = isActive ? pColorEnchantDecos[2][3] : Color.white;
        }
        for (var i = 0; i < this.txtCoupleInfoValues.Length; i++)
        {
            txtCoupleInfoValues[i].color = isActive ? pColorEnchantDecos[2][4] : Color.white;
            this.lineCpInfoValueTxts[i].enabled = isActive && pColorEnchantDecos[2][4] != pColorEnchantDecos[2][5];
            if (this.lineCpInfoValueTxts[i].enabled) this.lineCpInfoValueTxts[i].effectColor = isActive ? pColorEnchantDecos[2][5] : Color.white;
        }
        #endregion

        #region Profile
        isActive = pSpecialRing && pEnchant >= 16;
        // The basic thumbnails and the big title layout are mutually exclusive; the title text
        // follows the basic group.
        this.objBasicThumbGroup.SetActive(!isActive);
        this.objCoupleTitleTxt.SetActive(this.objBasicThumbGroup.activeSelf);
        this.objCoupleTitleGroup.SetActive(isActive);
        // Fills whichever thumbnail set was just made visible.
        UpdateProfileInfo(isActive, pUser1, pUser2);
        if (this.objCoupleTitleGroup.activeSelf)
        {
            imgCoupleTitleBg.sprite = ResourceManager.LoadCoupleDecoSprite(pRingId, "Top_Deco01");
            imgCoupleTitleBg.SetNativeSize();

            // Enchant 24 and above loads Top_heart02, lower tiers Top_heart01.
            imgCoupleTitleDeco.sprite = ResourceManager.LoadCoupleDecoSprite(pRingId, $"Top_heart0{(pEnchant >= 24 ? 2 : 1)}");
            imgCoupleTitleDeco.SetNativeSize();
        }
        #endregion

        #region BottomDeco
        isActive = pSpecialRing && pEnchant >= 18;
        imgCoupleInfoBg.color = isActive ? Color.white : COLOR_BASIC_INFO_BG;
        imgCoupleBottomBg.gameObject.SetActive(isActive);
        if (imgCoupleBottomBg.gameObject.activeSelf) imgCoupleBottomBg.sprite = ResourceManager.LoadCoupleDecoSprite(pRingId, "Couple_Bg02");
        #endregion

        #region BackgroundDeco
        // The first two line decorations get Couple_Bg03 and the rest Couple_Bg04.
        isActive = pSpecialRing && pEnchant >= 20;
        this.objCoupleBgLingDecoGroup.SetActive(isActive);
        if (this.objCoupleBgLingDecoGroup.activeSelf)
        {
            for (var i = 0; i < this.imgCoupleBgLineDecos.Length; i++)
            {
                imgCoupleBgLineDecos[i].sprite = ResourceManager.LoadCoupleDecoSprite(pRingId, i < 2 ? "Couple_Bg03" : "Couple_Bg04");
            }
        }
        #endregion

        #region BackgroundDeco(PartialTransparent)
        isActive = pSpecialRing && pEnchant >= 21;
        this.objCoupleBgDecoGroup.SetActive(isActive);
        if (this.objCoupleBgDecoGroup.activeSelf)
        {
            for (var i = 0; i < this.imgCoupleBgDecos.Length; i++)
            {
                imgCoupleBgDecos[i].sprite = ResourceManager.LoadCoupleDecoSprite(pRingId, "Couple_Bg05");
                imgCoupleBgDecos[i].SetNativeSize();
            }
        }
        #endregion

        #region Title
        isActive = pSpecialRing && pEnchant >= 22;
        #region TitleBar
        // Without four title bar slots, title bar and left/right decoration are skipped entirely.
        if (imgCoupleTitleBars.Length >= 4)
        {
            if (isActive)
            {
                // At enchant 22–23 a dedicated Top02 or Bottom02 sprite is tried first at native
                // size. At 24 and above that step is skipped and the Top01 or Bottom01 sprite is
                // shown at native size. If a ring lacks these sprites, the basic sprite is used at
                // the fixed basic size.
                var isBasicResize = pEnchant < 24;

                var topSp = isBasicResize ? ResourceManager.LoadCoupleDecoSprite(pRingId, "CommonUi_Top02") : null;
                if (topSp != null)
                {
                    imgCoupleTitleBars[0].sprite = topSp;
                    imgCoupleTitleBars[0].SetNativeSize();
                }
                else
                {
                    topSp = ResourceManager.LoadCoupleDecoSprite(pRingId, "CommonUi_Top01");
                    imgCoupleTitleBars[0].sprite = topSp != null ? topSp : sprBasicTitleBarT;
                    if (isBasicResize || topSp == null)
                    {
                        imgCoupleTitleBars[0].rectTransform.sizeDelta = TITLEBAR_TOP_BASIC_SIZE;
                    }
                    else
                    {
                        imgCoupleTitleBars[0].SetNativeSize();
                    }
                }

                var botSp = isBasicResize ? ResourceManager.LoadCoupleDecoSprite(pRingId, "CommonUi_Bottom02") : null;
                if (botSp != null)
                {
                    imgCoupleTitleBars[1].sprite = botSp;
                    imgCoupleTitleBars[1].SetNativeSize();
                }
                else
                {
                    botSp = ResourceManager.LoadCoupleDecoSprite(pRingId, "CommonUi_Bottom01");
                    imgCoupleTitleBars[1].sprite = botSp != null ? botSp : sprBasicTitleBarB;
                    if (isBasicResize || botSp == null)
                    {
                        imgCoupleTitleBars[1].rectTransform.sizeDelta = TITLEBAR_BOTTOM_BASIC_SIZE;
                    }
                    else
                    {
                        imgCoupleTitleBars[1].SetNativeSize();
                    }
                }
            }
            else
            {
                // Outside the title tier, both bars revert to basic sprites and sizes so earlier
                // special art does not linger.
                imgCoupleTitleBars[0].sprite = sprBasicTitleBarT;
                imgCoupleTitleBars[0].rectTransform.sizeDelta = TITLEBAR_TOP_BASIC_SIZE;
                this.imgCoupleTitleBars[1].sprite = sprBasicTitleBarB;
                this.imgCoupleTitleBars[1].rectTransform.sizeDelta = TITLEBAR_BOTTOM_BASIC_SIZE;
            }

            isActive = pSpecialRing && pEnchant >= 24;
            imgCoupleTitleBars[2].gameObject.SetActive(isActive);
            if (imgCoupleTitleBars[2].gameObject.activeSelf) imgCoupleTitleBars[2].sprite = ResourceManager.LoadCoupleDecoSprite(pRingId, "CommonUi_left01");
            imgCoupleTitleBars[3].gameObject.SetActive(isActive);
            if (imgCoupleTitleBars[3].gameObject.activeSelf) imgCoupleTitleBars[3].sprite = ResourceManager.LoadCoupleDecoSprite(pRingId, "CommonUi_right01");
        }
        #endregion

        isActive = pSpecialRing && pEnchant >= 23;
        if (imgCoupleTitleDecos.Length >= 2)
        {
            imgCoupleTitleDecos[0].gameObject.SetActive(isActive);
            // isActive is reassigned here for the enchant 24 checks, but slot 0 was already
            // activated using the enchant 23 value.
            isActive = pSpecialRing && pEnchant >= 24;
            if (imgCoupleTitleDecos[0].gameObject.activeSelf)
            {
                imgCoupleTitleDecos[0].sprite = ResourceManager.LoadCoupleDecoSprite(pRingId, "Top_Deco02");
                imgCoupleTitleDecos[0].rectTransform.localPosition = !isActive ? TITLEBAR_TOP_DECO_BASIC_POS : TITLEBAR_TOP_DECO_BIG_POS;
            }
            
            if (isActive) imgCoupleTitleDecos[1].sprite = ResourceManager.LoadCoupleDecoSprite(pRingId, "Top_Deco03");
            // Slot 1 stays hidden if the ring has no Top_Deco03 sprite.
            imgCoupleTitleDecos[1].gameObject.SetActive(isActive && imgCoupleTitleDecos[1].sprite != null);
        }

        isActive = pSpecialRing && pEnchant >= 24;
        if (objCoupleSideGroups.Length >= 2)
        {
            objCoupleSideGroups[0].SetActive(isActive);
            objCoupleSideGroups[1].SetActive(isActive);

            #region SuperSideDeco
            if (isActive)
            {
                // Side pieces load in pairs: slots 0 and 1 use Couple_Side01, 2 and 3
                // Couple_Side02, and 4 and 5 Couple_Side03 (only shown at 25+).
                var decoCount = pEnchant >= 25 ? 6 : 4;
                for (var i = 0; i < imgCoupleSideDecos.Length; i++)
                {
                    imgCoupleSideDecos[i].gameObject.SetActive(i < decoCount);

                    if (imgCoupleSideDecos[i].gameObject.activeSelf) imgCoupleSideDecos[i].sprite = ResourceManager.LoadCoupleDecoSprite(pRingId, $"Couple_Side0{i / 2 + 1}");
                }
            }
            #endregion
        }
        #endregion
    }
    #endregion

    #region GradeBar
    /// <summary>
    /// Needs data to be set; a null grade leaves the slider and its text unchanged.
    /// </summary>
    private void UpdateGradeBar(CoupleGradeParam pNowGrade, bool pIsNextGrade)
    {
        if (pNowGrade == null) return;

        // The cast avoids integer division: 150 exp of 300 needed gives 0.5. Without a next grade
        // the bar is full and only the raw exp is shown.
        sliderCP.value = pIsNextGrade ? (float)data.couple_exp / pNowGrade.gradeup_cp_exp : 1f;
        txtSliderCP.text = pIsNextGrade ? string.Format(NetTable.GetUITxt("common_exp1"), data.couple_exp, pNowGrade.gradeup_cp_exp) : string.Format(NetTable.GetUITxt("common_number3"), data.couple_exp);
    }
    #endregion

    #region Profile
    private string ConvertNickname(User pTargetPlayer)
    {
        // Wraps the level in a rich-text color tag above the nickname, e.g. level 10 gives a
        // yellow "Lv.10" line followed by the nickname.
        return string.Format("<color=#fff00f>Lv.{0}</color>\n{1}", pTargetPlayer.GetLevel(), pTargetPlayer.GetNickname());
    }

    private void UpdateProfileInfo(bool bCoupleTitleMode, User pUser1, User pUser2)
    {
        // Puts pUser1 in the M slots when its gender equals the Gender.m name, otherwise pUser2
        // goes there.
        var isLessMale = pUser1.GetGender() == UIHelper.Gender.m.ToString();
        var coupleUsers = new User[2];
        coupleUsers[0] = isLessMale ? pUser1 : pUser2;
        coupleUsers[1] = isLessMale ? pUser2 : pUser1;
        if (bCoupleTitleMode)
        {
            #region TitleMode
            this.bigThumbM.SetData(coupleUsers[0].sex, coupleUsers[0].costume.w, coupleUsers[0].costume.f, coupleUsers[0].photo, true);
            this.bigThumbF.SetData(coupleUsers[1].sex, coupleUsers[1].costume.w, coupleUsers[1].costume.f, coupleUsers[1].photo, true);
            this.txtTitleNickM.text = coupleUsers[0].GetNickname();
            this.txtTitleNickF.text = coupleUsers[1].GetNickname();
            #endregion
        }
        else
        {
            #region BasicMode
            this.basicThumbM.SetData(coupleUsers[0].sex, coupleUsers[0].costume.w, coupleUsers[0].costume.f, coupleUsers[0].photo, true);
            this.basicThumbF.SetData(coupleUsers[1].sex, coupleUsers[1].costume.w, coupleUsers[1].costume.f, coupleUsers[1].photo, true);
            this.txtNickM.text = coupleUsers[0].GetNickname();
            this.txtNickF.text = coupleUsers[1].GetNickname();
            #endregion
        }
    }
    #endregion

    #region Base
    private void UpdateBaseInfo() 
    {
        // 가입일
        txtWedd.text = (data.wedding_dt == default(DateTime)) ? "-" : data.GetMakeTime(true);

        // Grade icon is shown only for level 2 or more and only if the level's grade id exists in
        // the table.
        var isMaxCoupleLv = data.couple_lvl >= 2;
        if (isMaxCoupleLv)
        {
            // Grade ids are the letter l plus a four-digit level, so level 3 becomes "l0003".
            var gradeId = string.Format("l{0:D4}", data.couple_lvl);
            var gradeIndex = NetTable.GetCoupleGradeParamIndex(gradeId);
            var bFind = gradeIndex > -1;
            if (bFind)
            {
                var path = UIHelper.GetIconPath(UIHelper.ICO.coupleGrade, NetTable.GetCoupleGradeList()[gradeIndex].id);
                imgCPLevel.sprite = ResourceManager.LoadSpriteICO(path);
            }

            imgCPLevel.enabled = bFind;
        }
        else
        {
            imgCPLevel.enabled = false;
        }

        // 커플명
        txtCoupleNick.text = string.IsNullOrEmpty(data.couple_nickname) ? "-" : data.couple_nickname;
        // 상태메시지
        txtIntroduce.text = string.IsNullOrEmpty(data.couple_ment) ? NetTable.GetUITxt("enter_info") : data.couple_ment;
        // Unlike the wedding date, this time is shown without a default-date check.
        txtMake.text = data.GetMakeTime(false);

        // A rank of zero or below shows the no-rank text.
        txtRank.text = (data.couple_rank <= 0) ? NetTable.GetUITxt("ranking_hyphen1") : string.Format(NetTable.GetUITxt("ranking_placing1"), data.couple_rank);
    }
    #endregion

    #region Ring
    private void UpdateRingInfo(string pRingID, int pEnchant, bool pMarried)
    {
        var bNeedRing = !String.IsNullOrEmpty(pRingID);

        // The grade mark appears for a married couple with no ring ID and uses the level-based
        // sprite.
        imgGradeMark.gameObject.SetActive(pMarried && !bNeedRing);
        if (imgGradeMark.gameObject.activeSelf)
        {
            imgGradeMark.sprite = sprGradeMark[data.couple_lvl - 2];
        }
        // The widget gets an empty ID and enchant 0 unless the couple is married and has a ring
        // ID.
        ringScript.InitData(true, !pMarried || !bNeedRing ? string.Empty : pRingID, !pMarried || !bNeedRing ? 0 : pEnchant);

        #region Progress Bar
        // With no grade table the exp display is left untouched.
        if (NetTable.GetCoupleGradeList() == null) return;

        if (NetTable.GetCoupleGradeListCount() >= data.couple_lvl)
        {
            // Sorting by id before indexing makes list position match level: level 1 reads index 0
            // as current grade and index 1 as next.
            NetTable.GetCoupleGradeList().Sort((x, y) =>
            {
                return x.id.CompareTo(y.id);
            });

            var NowCoupleGrade = (NetTable.GetCoupleGradeListCount() <= data.couple_lvl - 1) ? null : NetTable.GetCoupleGradeList()[data.couple_lvl - 1];
            if (NowCoupleGrade != null)
            {
                var NextCoupleGrade = (NetTable.GetCoupleGradeListCount() <= data.couple_lvl) ? null : NetTable.GetCoupleGradeList()[data.couple_lvl];
                var bNextGradeInfo = NextCoupleGrade != null;

                var isMaxCoupleLv = data.couple_lvl >= 2;
                // Level 2 and above shows the progress slider; level 1 shows only the plain exp
                // number.
                sliderCP.gameObject.SetActive(isMaxCoupleLv);
                txtCP.gameObject.SetActive(!isMaxCoupleLv);
                if (isMaxCoupleLv)
                {
                    UpdateGradeBar(NowCoupleGrade, bNextGradeInfo);
                }
                else
                {
                    txtCP.text = string.Format(NetTable.GetUITxt("common_number3"), data.couple_exp);
                }
            }
        }
        #endregion
    }
    #endregion
}
