/*
 * Drives a floating profile label above an avatar, showing nickname, family name, level and grade,
 * attribute icons, crowns and a family mark, and keeps it placed relative to the avatar's head.
 * Show is the main entry. It calls BaseShow to set the names and reset IsRatingShow, then handles
 * rating, attribute icons, family mark, pivot ratio and crowns in that order, because later steps
 * read the IsRatingShow flag and the family-name label state set by earlier ones. Each frame,
 * Update points the position tracker at the head bone and feeds it an offset built from
 * frontRatioX/Y/Z, posY and a gender offset. Independence detaches the canvas from its avatar and
 * rescales it, while Topless and AvatarFront adjust sort order and front offsets.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Runtime.CompilerServices;

using GameLib;

public class AvatarCanvas : MonoBehaviour
{
    /// <summary>
    /// Assigned by BaseShow, and looked up in the parents by the Independence setter when null.
    /// Update, SetpivotRatio and SetScoreMark read it, and Update and SetScoreMark do nothing while
    /// it is null.
    /// </summary>
    public AvatarController parentAvatarController;
    public Gradation gradationNickName;
    public Text txtNickName;
    public Text txtFamName;
    public Text txtLevel;
    public Text txtTournamentWinCnt;
    public AvatarCanvasGrade avatarGrade;
    public AvatarCanvasFamMark avatarFamMark;
    /// <summary>
    /// Slots are fixed by index: 0 VIP, 1 couple ring, 2 score battle, 3 tournament wins.
    /// ShowOthersAll hides any further slot, and SetScoreMark writes slot 2 directly.
    /// </summary>
    public Image[] imgAttributes;
    public Image[] imgCrown;
    public RectTransform rectAttributeParent;

    /// <summary>
    /// Set by SetpivotRatio from gender and IsRatingShow, ranging from 1.65 to 1.95.
    /// </summary>
    public float pivotRatio;
    public float forwardRatio;
    /// <summary>
    /// frontRatioX/Y/Z become the X, part of the Y, and the Z of the tracker offset in Update.
    /// AvatarFront and SetAvatarCorrectionPos write them.
    /// </summary>
    public float frontRatioX;
    public float frontRatioY;
    public float frontRatioZ;

    public Canvas mainCanvas;

    /// <summary>
    /// Spawned effect objects matched by index with imgAttributes. An existing instance is
    /// destroyed before a new one is put in its slot.
    /// </summary>
    private GameObject[] objAttributeEffs;
    /// <summary>
    /// True when a level or grade is visible, or when Show gets isMostDown. BaseShow resets it. It
    /// raises the crown and attribute rows and lowers pivotRatio.
    /// </summary>
    private bool IsRatingShow = false;
    public bool IsForwradDirection = false;

    [SerializeField] private ObjectPositionTracker _positionTracker;
    /// <summary>
    /// The gender-specific offsets are added to the tracker Y in Update after being multiplied by
    /// the canvas lossyScale.x.
    /// </summary>
    private float _malePositionTrackerOffsetY = 0;
    private float _femalePositionTrackerOffsetY = 0;
    private Vector3 _trakingPos = Vector3.zero;
    /// <summary>
    /// Extra vertical offset added unscaled to the tracker Y in Update.
    /// </summary>
    [HideInInspector] public float posY = 0;

    /// <summary> 파트너 AvatarController에 속하지 않고 독립적으로 카메라 방향을 바라볼 AvatarCanvas인가? </summary>
    public bool Independence
    {
        [MethodImpl(MethodImplOptions.NoInlining)]                // 이렇게 해주는게 안전. 함수콜을 강제함 (일부 상황에서 iOS 만 에러 발생해서 추가 했음)
        get
        {
            return transform.parent == null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]                // 이렇게 해주는게 안전. 함수콜을 강제함 (일부 상황에서 iOS 만 에러 발생해서 추가 했음)
        set
        {
            try
            {
                // True detaches the canvas to the scene root. False re-parents it under the
                // avatar, finding and caching the controller in the parents when the field is
                // null. If none is found, reading .transform throws, the catch swallows it, and
                // the ratio and scale below stay unchanged.
                transform.SetParent(value ? null : (parentAvatarController != null ? parentAvatarController.transform : (parentAvatarController = GetComponentInParent<AvatarController>()).transform));
                // Detached canvases get a forwardRatio of -0.5; attached ones get 0.
                forwardRatio = !value ? 0.0F : -0.5F;
                this.GetComponentAndEvent<RectTransform>(rect =>
                {
                    // Attached canvases are fixed at 0.01 scale. Detached ones are capped at 0.03,
                    // so an x of 0.05 becomes 0.03 while 0.02 is kept. The gradation then receives
                    // the resulting x scale.
                    rect.localScale = !value ? Vector3.one * 0.01F : rect.localScale.x >= 0.03F ? Vector3.one * 0.03F : rect.localScale;
                    gradationNickName.scale_correction = rect.localScale.x;
                });
            }
            catch (Exception)
            {
            }
        }
    }

    /// <summary> 탑리스 모드 인가? 탑리스일 경우 프로필 캔버스가 아바타보다 위에 그려진다 </summary>
    public bool Topless
    {
        [MethodImpl(MethodImplOptions.NoInlining)]                // 이렇게 해주는게 안전. 함수콜을 강제함 (일부 상황에서 iOS 만 에러 발생해서 추가 했음)
        get
        {
            // Topless is judged only by a sort order of exactly 100; -1 or any other value reads
            // as false.
            return mainCanvas != null && mainCanvas.sortingOrder == 100;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]                // 이렇게 해주는게 안전. 함수콜을 강제함 (일부 상황에서 iOS 만 에러 발생해서 추가 했음)
        set
        {
            if (mainCanvas != null)
            {
                mainCanvas.sortingOrder = value ? 100 : -1;
            }
        }
    }

    /// <summary> 아바타 앞에 보일지 뒤에 보일지 체크하여 닉네임, 패밀리명 위치 설정 </summary>
    public bool AvatarFront
    {
        [MethodImpl(MethodImplOptions.NoInlining)] set
        {
            switch (value)
            {
                case true:  frontRatioZ = -2.5F; break;
                // False zeroes all three front ratios, which also clears a correction from
                // SetAvatarCorrectionPos. True sets only Z to -2.5 and keeps X and Y.
                case false: frontRatioX = frontRatioY = frontRatioZ = 0.0F;  break;
            }
        }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void SetCrownPos(bool pIsFamMark)
    {
        Transform crown_parent_trf = imgCrown[0].transform.parent;
        // The crown row sits 14 units above the attribute row, so with a family and a rating shown
        // it is at 35 + 14 = 49.
        float crown_pos_y = others_pos_y(pIsFamMark) + 14;
        crown_parent_trf.localPosition = crown_parent_trf.localPosition.SetY(crown_pos_y);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private float others_pos_y(bool pIsFam)
    {
        // Row height grows with the extra lines beneath it: 35 with both a family and a rating, 25
        // with one, 11 with neither.
        if (pIsFam && IsRatingShow)
            return 35;

        if (pIsFam)
            return 25;

        if (IsRatingShow)
            return 25;
        
        return 11;
    }
    
    /// <summary> 아바타 캔버스 보여주기 </summary>
    /// <param name="isOthersAll"> 다른 사람들 프로필 UI? </param>
    /// <param name="isMostDown"> 가장 추가로 붙는 정보가 있는 UI? </param>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Show(AvatarController pAvatarController, AvatarBase pAvatarBase,
                     bool    isFamMark    = false,
                     bool    isRatingShow = false,
                     bool    isOthersAll  = false,
                     bool    isMostDown   = false,
                     bool    isFamName    = true,
                     int?    customRank   = null)
    {
        // An empty nickname becomes "Player" plus a random integer from 1 to 99998, so it can
        // differ on every call.
        string nickName = !string.IsNullOrEmpty(pAvatarBase.GetNickname()) ? pAvatarBase.GetNickname() : "Player" + UnityEngine.Random.Range(1, 99999).ToString();

        // Must run first, because BaseShow resets IsRatingShow, which ShowRating and isMostDown
        // then set again.
        BaseShow(pAvatarController, nickName, pAvatarBase, isFamName);

        if (isRatingShow)
            ShowRating(pAvatarBase);
        else
            HideRating();

        if (isMostDown)
            IsRatingShow = true;

        if (isOthersAll)
        {
            // Passes the quality check for this avatar; when it is true, ShowOthersAll skips
            // spawning the VIP effect.
            ShowOthersAll(pAvatarBase,nickName, customRank, DynamicEnvironment.isQualityTypeCheck(pAvatarController.isMyAvatar));
        }
        else
            HideOthersAll();

        if (isFamMark)
            ShowFamMark(pAvatarBase.GetFamMark());

        // Runs after every step that can set IsRatingShow. It relies on BaseShow having set
        // parentAvatarController.
        SetpivotRatio();
        
        if (isOthersAll || isRatingShow)
            ShowCrown(pAvatarBase, txtFamName.gameObject.activeSelf);
        else
            HideCrown();
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void BaseShow(AvatarController pAvatarController, string pNickname, AvatarBase pAvatarBase, bool isFamName)
    {
        if (isFamName && !string.IsNullOrEmpty(pAvatarBase.GetFamName()))
        {
            txtFamName.gameObject.SetActive(true);
            // Shown with angle brackets around it, e.g. "<Name>".
            txtFamName.text = string.Format("<{0}>", pAvatarBase.GetFamName());

            Color color;
            ColorUtility.TryParseHtmlString(pAvatarBase.GetFamColor(), out color);

            txtFamName.color = color;
        }
        else
            txtFamName.gameObject.SetActive(false);

        IsRatingShow = false;

        parentAvatarController = pAvatarController;

        txtNickName.text = pNickname;

        Color col;
        ColorUtility.TryParseHtmlString(pAvatarBase.NICKNAME_COLOR, out col);

        txtNickName.color = col;
        txtNickName.gameObject.SetActive(true);

        gameObject.SetActive(true);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void ShowCrown(AvatarBase pAvatarBase, bool pIsFamMark)
    {
        // Returns early without repositioning when there are no crown images.
        if(imgCrown == null || imgCrown.Length == 0)
        {
            return;
        }

        for(int index = 0; index < imgCrown.Length; index++)
        {
            // Each array index is cast to CrownType, so the image order must follow the enum
            // order.
            var _type = (CrownHelper.CrownType)index;
            var _data = pAvatarBase.GetCrownData(_type);
            imgCrown[index].gameObject.SetActive(_data != null);
            if(_data == null)
            {
                continue;
            }
            imgCrown[index].sprite = UIHelper.GetIconSprite(UIHelper.ICO.avatarHead, _data.crown_Image);
        }

        SetCrownPos(pIsFamMark);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void HideCrown()
    {
        for (int i = 0; i < imgCrown.Length; ++i)
            imgCrown[i].gameObject.SetActive(false);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void ShowRating(AvatarBase pAvatarBase)
    {
        // Level and grade sit at y 12.5, or at 23 when the avatar has joined a family so they
        // clear the family-name line.
        float pos_y = !pAvatarBase.isFamJoin ? 12.5F : 23F;

        if (pAvatarBase.GetLevel() > 0)
        {
            txtLevel.text = string.Format("Lv.{0}", pAvatarBase.GetLevel());

            txtLevel.rectTransform.Event<RectTransform>((rect) =>
            {
                rect.anchoredPosition = new Vector2(rect.anchoredPosition.x, pos_y);
            });

            txtLevel.gameObject.SetActive(true);

            IsRatingShow = true;
        }
        else
            txtLevel.gameObject.SetActive(false);

        if (pAvatarBase.GetGrade() > 0)
        {
            avatarGrade.GetComponentAndEvent<RectTransform>(rect =>
            {
                rect.anchoredPosition = new Vector2(rect.anchoredPosition.x, pos_y);
            });

            avatarGrade.Show(pAvatarBase.GetGrade());

            IsRatingShow = true;
        }
        else
            avatarGrade.Hide();
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void HideRating(bool pOnlyGrade = false)
    {
        // Both branches hide the grade; pOnlyGrade only decides whether the level label is hidden
        // too.
        if (pOnlyGrade)
        {
            avatarGrade.Hide();
            return;
        }
        else
            avatarGrade.Hide();

        txtLevel.gameObject.SetActive(false);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void ShowOthersAll(AvatarBase pAvatarBase,string pNickname, int? customRank, bool bQualityCheck)
    {
        // Row height uses isFamJoin rather than whether the family name is displayed. It also uses
        // IsRatingShow as left by the earlier Show steps.
        rectAttributeParent.anchoredPosition = new Vector2(rectAttributeParent.anchoredPosition.x, others_pos_y(pAvatarBase.isFamJoin));

        for (int i = 0; i < imgAttributes.Length; ++i)
        {
            if (i == 0 && pAvatarBase.GetVip() > 0)
            {
                // For the local user's own nickname, the VIP icon is hidden when the lowercased
                // VIP title contains "n".
                if (pNickname.Equals(NetManager.user.nickname) && NetManager.vipStatus.vip_title.ToLower().IndexOf("n") >= 0)
                {
                    imgAttributes[i].gameObject.SetActive(false);
                }
                else
                {
                    imgAttributes[i].sprite = ResourceManager.LoadSpriteICO(UIHelper.GetAvatarHeadIconPath(UIHelper.AvatarHeadIcon.vip, pAvatarBase.GetVip()));
                    imgAttributes[i].gameObject.SetActive(true);

                    if (pAvatarBase.GetVip() >= VipHelper.VIP_EFF_MIN_LVL)
                    {
                        // Destroying the old instance keeps repeated Show calls from stacking
                        // effects on the same icon.
                        if (objAttributeEffs[i] != null)
                            DestroyImmediate(objAttributeEffs[i]);

                        // 옵션이 낮음일때는 이펙트 생성 안함
                        if (!bQualityCheck)
                        {
                            objAttributeEffs[i] = Instantiate(ResourceManager.LoadAvatarCanvasEffect(VipHelper.GetVipEffectName(pAvatarBase.GetVip())), imgAttributes[i].transform);
                            // The effect and all its children take the canvas layer so they render
                            // under the same camera culling as the label.
                            objAttributeEffs[i].layer = gameObject.layer;
                            objAttributeEffs[i].transform.TransformChildEvent(child => child.gameObject.layer = gameObject.layer);
                        }
                    }
                }
            }
            else if (i == 1 && pAvatarBase.isCouple)
            {
                string ring_type = pAvatarBase.COUPLE_RING;
                // Special rings build the icon name from the second underscore-separated part of
                // COUPLE_RING plus ring_enchant. For example, "x_3" with enchant 2 gives
                // "coupleRing3_2", and a name with no underscore gives "coupleRing_2". This name
                // is used only when COUPLE_RING is non-empty; otherwise the couple-level icon is
                // shown.
                if(pAvatarBase.ring_type.Equals("special"))
                {
                    string[] tempStr = pAvatarBase.COUPLE_RING.Split('_');
                    ring_type = string.Format("coupleRing{0}_{1}", tempStr.Length < 2 ? string.Empty : tempStr[1], pAvatarBase.ring_enchant);
                }
                

                imgAttributes[i].sprite = ResourceManager.LoadSpriteICO(!string.IsNullOrEmpty(pAvatarBase.COUPLE_RING) ? UIHelper.GetIconPath(UIHelper.ICO.avatarHead, ring_type) : UIHelper.GetAvatarHeadIconPath(UIHelper.AvatarHeadIcon.couple, pAvatarBase.GetCoupleLev()));
                imgAttributes[i].gameObject.SetActive(true);

                // 커플 반지 인챈트 이펙트 표시
                string ring_effect = CoupleHelper.GetCoupleEffectName(pAvatarBase.COUPLE_RING_ENCHANT);
                // An enchant effect is spawned only when the helper returns a non-empty effect
                // name.
                if (!string.IsNullOrEmpty(ring_effect))
                {
                    if (objAttributeEffs[i] != null)
                        DestroyImmediate(objAttributeEffs[i]);

                    objAttributeEffs[i] = Instantiate(ResourceManager.LoadAvatarCanvasEffect(ring_effect), imgAttributes[i].transform);
                    objAttributeEffs[i].layer = gameObject.layer;
                    objAttributeEffs[i].transform.TransformChildEvent(child => child.gameObject.layer = gameObject.layer);
                }
            }
            else if (i == 2 && (customRank.HasValue || pAvatarBase.IsScoreBattleStar()))
            {
                // customRank, when given, replaces the stored top rank. The icon appears only for
                // a positive rank type and a recognized mode.
                int scoreRankType = (int)UIHelper.GetScoreRankType(!customRank.HasValue ? pAvatarBase.GetTopScoreRank() : customRank.Value);
                string scoreRankMode = pAvatarBase.GetTopScoreMode();

                if (scoreRankType > 0 && UIHelper.GetScoreRankMode(scoreRankMode) != UIHelper.ScoreBattleRankMode.NONE)
                {
                    imgAttributes[i].sprite = ResourceManager.LoadSpriteICO(UIHelper.GetAvatarHeadIconPath(UIHelper.AvatarHeadIcon.scorebattle, scoreRankType, scoreRankMode));
                    imgAttributes[i].gameObject.SetActive(true);
                }
                else
                    imgAttributes[i].gameObject.SetActive(false);
            }
            else if (i == 3 && pAvatarBase.GetTournament().win > 0)
            {
                // The tournament slot also writes the win count into its text label.
                txtTournamentWinCnt.text = pAvatarBase.GetTournament().win.ToString();
                imgAttributes[i].gameObject.SetActive(true);
            }
            else
                imgAttributes[i].gameObject.SetActive(false);
        }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void HideOthersAll()
    {
        for (int i = 0; i < imgAttributes.Length; ++i)
        {
            imgAttributes[i].gameObject.SetActive(false);
        }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void ShowFamMark(string pFamMark)
    {
        if (avatarFamMark != null)
            avatarFamMark.Show(pFamMark);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void SetScoreMark(string pMode, int rankIdx)
    {
        // Does nothing while the canvas is not bound to an avatar.
        if (parentAvatarController == null)
            return;

        int scoreRankType = (int)UIHelper.GetScoreRankType(rankIdx);
        if (scoreRankType <= 0 || UIHelper.GetScoreRankMode(pMode) == UIHelper.ScoreBattleRankMode.NONE)
        {
            imgAttributes[2].gameObject.SetActive(false);
            return;
        }

        imgAttributes[2].sprite = ResourceManager.LoadSpriteICO(UIHelper.GetAvatarHeadIconPath(UIHelper.AvatarHeadIcon.scorebattle, scoreRankType, pMode));
        imgAttributes[2].gameObject.SetActive(true);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void SetpivotRatio()
    {
        bool isFemale = parentAvatarController.avatarBase.GetGender().Equals(AVATAR_GENDER.FEMALE);

        // Being female or having a rating each lowers the ratio by 0.15 from 1.95: 1.8 for one of
        // them, 1.65 for both.
        if (isFemale && IsRatingShow)        pivotRatio = 1.65F;
        else if (isFemale)                   pivotRatio = 1.8F;
        else if (IsRatingShow)               pivotRatio = 1.8F;
        else                                 pivotRatio = 1.95F;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void SetAvatarCorrectionPos(float pCorrectionX, float pCorrectionY)
    {
        frontRatioX = pCorrectionX;
        frontRatioY = pCorrectionY;
    }

    /// <summary>
    ///     혹시 몰라서 이와 같이 해줌 (여자 아바타가 나가는 문제...)
    ///     원인을 못찾았는데... 이와 같이 해주면 Update() 문에서 에러가 나지 않음...
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Hide()
    {
        gameObject.SetActive(false);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    void Update()
    {
        try
        {
            // Waits until the animator's root bone exists, so the tracker is not set up before the
            // rig is loaded.
            if (parentAvatarController == null ||
                parentAvatarController.avatarAnimator == null ||
                parentAvatarController.avatarAnimator.aniRootBone == null)
                return;

            if (_positionTracker)
            {
                if(!_positionTracker.target)
                {
                    // The head bone is assigned only when the tracker has no target, so a target
                    // set elsewhere is kept.
                    _positionTracker.target = parentAvatarController.avatarAnimator.HeadBone;
                }
            }

            if (parentAvatarController.avatarBase != null)
            {
                var isMale = parentAvatarController.avatarBase.GetGender().Equals(AVATAR_GENDER.MALE);
                // Y = parent y × lossyScale.x + posY + frontRatioY + gender offset × lossyScale.x.
                // For example, parent y 2, scale 0.01, posY 1 and zero offsets give 1.02.
                _trakingPos.Set(frontRatioX,
                    parentAvatarController.transform.position.y * transform.lossyScale.x + posY + frontRatioY +
                    (isMale ? _malePositionTrackerOffsetY : _femalePositionTrackerOffsetY) * transform.lossyScale.x, frontRatioZ);
                _positionTracker.offSet = _trakingPos;
            }

            if (IsForwradDirection)
                transform.rotation = Quaternion.AngleAxis(180, Vector3.up);

        }
        catch (Exception)
        {
        }
    }
}
