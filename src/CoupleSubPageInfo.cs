/*
 * Drives a couple information page that shows either a dating view or a married view, chosen from
 * the couple level, around a row of heart buttons that track a kiss exchange between the two
 * users. SetData stores the couple record, sets the view flag, then refreshes panel visibility,
 * heart buttons, heart fill, heart effects, grade and ring info, names, benefit text and the
 * online mark, in that order. InitOverlapCouple must run before OnEnter, OnLeave or SetData,
 * because all three use the shared overlapCouple object without a null check. Pressing the active
 * heart sends a kiss to the server. On success a tween moves an effect between a fixed position
 * and that heart, and the HeartFill coroutine then fills the heart, may advance kisspt, and calls
 * UpdateHeartEffect again. Start creates the two effect instances that the tween and HeartFill
 * reuse.
 */
using System;
using System.Collections;
using GameLib;
using static GameLib.NetData;
using UnityEngine;
using UnityEngine.UI;
using static MainUICouple;

public class CoupleSubPageInfo : UIBaseState
{
    /// <summary>
    /// Called from HeartFill once a received kiss has finished filling in the dating view; it stays
    /// null until SetCoupleFullMotionListener assigns it.
    /// </summary>
    private Action onCoupleFullMotionCallback;

    #region Row
    public Sprite[] sprGradeMark = null;                                    // 결혼/연애 마크 이미지
    public Sprite[] sprGradeTip = null;                                     // 결혼팁 이미지

    public Image[] imgPinkHeart = null;                                     // 하트이미지
    public Image imgTouch = null;                                           // 캐릭터터치하는 이미지
    public Image imgNowGrade = null;                                        // 현재 결혼/데이트 이미지
    public Image imgNextGrade = null;                                       // 다음 결혼/데이트이미지
    public Image imgGradeMark = null;                                       // 현재 반지 마크 이미지
    public Image imgNextGradeMark = null;                                   // 다음 반지 마크 이미지
    public Image imgGradeTip = null;                                        // 팁 이미지
	public Image imgCoupleStampBg = null;									// 커플도장
	public Image imgCoupleStampIcon = null;									// 커플도장
    public Text[] txtManInfo = null;                                        // 남자 정보
    public Text[] txtWomanInfo = null;                                      // 여자 정보

    public Text txtWeddManName = null;                                      // 결혼 - 남자 닉네임
    public Text txtWeddWomanName = null;                                    // 결혼 - 여자 닉네임
	public AvatarThumb avatarManThumb = null;								// 결혼 - 남자 섬네일
	public AvatarThumb avatarWomanThumb = null;								// 결혼 - 여자 섬네일
    public Text txtFullGageNotice = null;                                   // 수치 완충 텍스트
    public Text txtHeartRemainTime = null;                                  // 하트이미지 남은시간
    public Text txtCoupleDate = null;                                       // 연애 신청일
    public Text txtRanking = null;                                          // 연애 랭킹
    public Text txtCoupleBenefitSum = null;                                 // 특전 합계
    public Text txtCP = null;                                               // 연애점수(LOVE CP)
    public Text txtCoupleNickname = null;                                   // 연애 하는 사람 닉네임
    public Text txtCoupleMent = null;                                       // 연애 닉네임
    public Text txtWeddCoupleDate = null;                                   // 결혼 - 연애 신청일
	public Text txtMarriedDate = null;										// 결혼  - 결혼 신청일
    public Text txtWeddRanking = null;                                      // 결혼 - 연애 랭킹
    public Text txtGradeBenefitSum = null;                                  // 결혼 - 특전 합계
    public Text txtSliderCP = null;                                         // 현재 갖고있는 CP
    public Text txtWeddBonusCP = null;                                      // 결혼 - 결혼 보너스 CP,
    public Text txtBonusCP = null;                                          // 커플 CP 보너스
    public Text txtWeddCoupleNickname = null;                               // 결혼 - 연애 닉네임
    public Text txtWeddCoupleMent = null;                                   // 결혼 - 연애 멘트

    public GameObject objCoupleBenefit = null;                              // 커플 CP 특전
    public GameObject objCouple = null;                                     // 연애 기본/결혼 보기
    public GameObject objMarried = null;                                    // 결혼 보기
    public GameObject objCP = null;                                         // 연애시 보이는 CP
    public GameObject objExpandCP = null;                                   // 결혼시 보이는 CP
    public GameObject objGradeBenefit = null;                               // 결혼 보기 특전
    public GameObject objCoupleHeart = null;                                // 연애시 et, 결혼보기는 안보이는 하트 버튼
    public GameObject objCoupleGrade = null;                                // 연애 등급

    public Button[] btnHearts = null;                                       // 하트 버튼(하트 차는 Image)
    public Button btnCoupleGrade = null;                                    // 연애, 결혼 등급
    public Button btnCP = null;                                             // 연애 CP 버튼
    public Button btnCoupleNick = null;                                     // 연애 하는 사람 닉네임 변경 버튼
    public Button btnCoupleMentChange = null;                               // 연애 멘트 변경 버튼
    public Button btnWeddCoupleNick = null;                                 // 결혼 - 연애 하는 사람 닉네임 변경 버튼
    public Button btnCoupleWeddMentChange = null;                           // 결혼 - 연애 멘트 변경 버튼

    public Slider sliderCP = null;                                          // 연애 - 게이지바

    public GameObject starEffect = null;                                    // 연애 포인트 차는 이펙트
    public GameObject twinkelEffect = null;                                 // 포인트 다차면 나오는 반짝이
    public GameObject objCpParent = null;                                   // CP Effect
    public GameObject prefHeartEffect = null;                               // 연애 신청하러 가는 하트 이펙트
    public GameObject prefPopEffect = null;                                 // 연애 포인트 증가 이펙트

    /// <summary>
    /// Created once in Start from the two prefabs and reused for every animation, so their scale
    /// and position are reset by the code that shows them.
    /// </summary>
    private GameObject heartEffect = null;                                  // 연애 하트 이펙트
    private GameObject popEffect = null;                                    // 하트 증가 이펙트

    public CoupleRing ringScript = null;                                    // 기본 - 커플 반지
    public CoupleRing nextRingScript = null;                                // 기본 - 다음 커플 반지
    #endregion


    #region Const
    readonly Vector3 posHeartEffect = new Vector3(0f, 0f, -100f);           // 하트 이펙트 초기 포지션
    readonly Vector3 posPopEffect = new Vector3(0f, 0f, -100f);             // 하트 증가 이펙트 포지션
    readonly Vector3 scalsePopEffect = new Vector3(0.4f, 0.4f, 0.4f);       // 하트 이펙트 초기 스케일
    #endregion

    #region Member
    /// <summary>
    /// Tween endpoints and scales for heartEffect in SendingKissEffect. CHARPOS is the start point
    /// for a sent kiss, CPPOS and EXCPPOS are the end points for a received kiss in the dating and
    /// married views, and CONVERT_POS is an offset added to a heart button position unless kisspt
    /// equals FULL_KISS_POINT.
    /// </summary>
    static readonly Vector3 HEARTEFFECT_CPPOS = new Vector3(208f, -95.5f, -100f);
    static readonly Vector3 HEARTEFFECT_EXCPPOS = new Vector3(116f, -12f, -100f);
    static readonly Vector3 HEARTEFFECT_CONVERT_POS = new Vector3(242f, -38f, -100f);
	static readonly Vector3 HEARTEFFECT_CHARPOS = new Vector3(-391f, 0.2f, -100f);
    static readonly Vector3 HEARTEFFECT_SSCALE = new Vector3(20f, 20f, 20f);
    static readonly Vector3 HEARTEFFECT_LSCALE = new Vector3(50f, 50f, 50f);

    /// <summary>
    /// Serves both as the point count for a full gauge and as the index of the extra heart beyond
    /// it, so btnHearts and imgPinkHeart need at least six entries for the full-gauge paths.
    /// </summary>
    static readonly int FULL_KISS_POINT = 5;                                // 풀 게이지
    static readonly int KISS_PER_POINT = 2;                                 // 포인트 하나 당 특전 증가 점수
    #endregion

    /// <summary>
    /// Assigned by SetData and then changed in place by this page: kiss_send, kisspt, couple_exp,
    /// couple_nickname and couple_ment are written back after user actions.
    /// </summary>
    private CoupleInQuery coupleInfo = null;                                // 정보 페이지에 표시할 연애 정보
    /// <summary>
    /// Only UpdateGradeInfo fills these, and it runs only in the married view. They are never
    /// cleared, so in the dating view they stay null or keep the values of an earlier married
    /// SetData. The grade button, UpdateGradeBar and UpdateBenefitInfo all return early while
    /// nowGrade is null.
    /// </summary>
    private CoupleGradeParam nowGrade = null;                               // 현재 등급
    private CoupleGradeParam nextGrade = null;                              // 다음 등급
    private OverlapCouple overlapCouple = null;                             // CP Verify모든 패이지. 공통 요소가 된 부분의 데이터 통합.
    /// <summary>
    /// True when couple_lvl is above 1; level 1 or below selects the dating view.
    /// </summary>
    private bool bMarried = false;                                          // 결혼 여부

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public void SetCoupleFullMotionListener(Action pCallback)
    {
        onCoupleFullMotionCallback = pCallback;
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    protected override void Start()
    {
        heartEffect = GameObject.Instantiate(prefHeartEffect);
        // Each effect is parented under objCpParent with its initial local position, rotation and
        // scale, then hidden until SendingKissEffect or HeartFill shows it.
        heartEffect.transform.SetParent(objCpParent.transform, posHeartEffect, Quaternion.identity, scalsePopEffect);
        heartEffect.SetActive(false);
        popEffect = GameObject.Instantiate(prefPopEffect);
        popEffect.transform.SetParent(objCpParent.transform, posPopEffect, Quaternion.identity, Vector3.one);
        popEffect.SetActive(false);
    }

    /// <summary>
    /// 화면 Enter
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public override void OnEnter()
    {
        this.gameObject.SetActive(true);
        // Listeners are removed and added again on every enter so repeated entries do not stack
        // duplicate handlers.
        SetInteration();
    }

    /// <summary>
    /// 화면 Leave
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public override void OnLeave()
    {
        this.gameObject.SetActive(false);
        // OnLeave undoes everything a running animation or subscription left behind. It clears the
        // chat listener from UpdateCoupleOnOff and stops both coroutines; stopping by name works
        // because they were started by name. It also cancels the touch tween, hides the blocker
        // and restores back navigation that SendingKissEffect turned off, which matters if the
        // page closes mid-animation.
        NetUDPController.Instance.chatHandler.chat.ClearOnListenner();
        StopCoroutine("RemainTimeCompute");
        StopCoroutine("HeartFill");
        LeanTween.cancel(imgTouch.gameObject);
        overlapCouple.prevent.SetActive(false);
        UISceneController.Instance.IsAllowMoveBack = true;
    }

    /// <summary>
    /// 데이터 전달 처리
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public void InitOverlapCouple(OverlapCouple pOverlapCouple)
    {
        overlapCouple = pOverlapCouple;
    }

    /// <summary>
    /// 연애 정보 Set Data
    /// </summary>
    /// <param name="pCoupleInfo"> 연애 정보 </param>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public void SetData(CoupleInQuery pCoupleInfo)
    {
        coupleInfo = pCoupleInfo;

        // For example, couple_lvl 1 gives the dating view, and 2 or more gives the married view.
        bMarried = coupleInfo.couple_lvl > 1;

        UpdateActivity();

        // In the married view both loops start at FULL_KISS_POINT, so only the extra heart and
        // anything after it is updated; in the dating view every heart from index 0 is processed.
        UpdateHeartBtnActive((bMarried == false) ? 0 : FULL_KISS_POINT);
        UpdateHeartGage((bMarried == false) ? 0 : FULL_KISS_POINT);
        UpdateHeartEffect();

        // This must run before UpdateBenefitInfo, which reads nowGrade in the married view.
        if (bMarried == true)
            UpdateGradeInfo();

        UpdateCoupleInfo();

        UpdateBenefitInfo();

        UpdateCoupleOnOff();
    }

    #region private
    /// <summary>
    /// 초기 버튼 설정
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private void SetInteration()
    {
        // 연애 하는 사람 변경
        btnCoupleNick.onClick.RemoveAllListeners();
        // The dating and married variants of each button share one handler, because both edit the
        // same fields of coupleInfo.
        btnCoupleNick.onClick.AddListener(OnCoupleNickChange);
        btnWeddCoupleNick.onClick.RemoveAllListeners();
        btnWeddCoupleNick.onClick.AddListener(OnCoupleNickChange);

        // 연애 멘트 변경
        btnCoupleMentChange.onClick.RemoveAllListeners();
        btnCoupleMentChange.onClick.AddListener(OnCoupleMentChange);
        btnCoupleWeddMentChange.onClick.RemoveAllListeners();
        btnCoupleWeddMentChange.onClick.AddListener(OnCoupleMentChange);

        // 등급
        btnCoupleGrade.onClick.RemoveAllListeners();
        btnCoupleGrade.onClick.AddListener(() =>
        {
            // The grade popup opens only after UpdateGradeInfo has found a current grade.
            if (nowGrade == null) return;
            var popUI = SingletonWithMono<PopupManager>.Instance.OpenPopup<PopCoupleGrade>();
            popUI.Init(nowGrade);
        });

        // 파토내기
        overlapCouple.btnCoupleEnd.onClick.RemoveAllListeners();
        overlapCouple.btnCoupleEnd.onClick.AddListener(delegate ()
        {
            PopCoupleBreak popUI = SingletonWithMono<PopupManager>.Instance.OpenPopup<PopCoupleBreak>();
            // The partner's sex, costume parts and photo are passed so the break-up popup can draw
            // the partner's thumbnail.
            popUI.SetAvatarThumb(NetManager.coupleUser.sex, NetManager.coupleUser.costume.w, NetManager.coupleUser.costume.f, NetManager.coupleUser.photo);
        });
    }

    /// <summary>
    /// 커플 Active 여부
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private void UpdateActivity()
    {
        // The dating panels and the married panels are switched as opposite groups from the single
        // bMarried flag.
        objCoupleBenefit.SetActive(bMarried == false);
        objCP.SetActive(bMarried == false);
        objCoupleHeart.SetActive(bMarried == false);
        objCouple.SetActive(bMarried == false);
        objMarried.SetActive(bMarried == true);
        objExpandCP.SetActive(bMarried == true);
        objGradeBenefit.SetActive(bMarried == true);
    }

    /// <summary>
    /// 등급 업데이트
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private void UpdateGradeInfo()
    {
        bool isNextGrade = false;
        string gradeIconPath = null;

        //연애등급 정보
        if (NetTable.GetCoupleGradeList() != null && NetTable.GetCoupleGradeListCount() >= coupleInfo.couple_lvl)
        {
            // The grade list is sorted by id in place, so position couple_lvl - 1 holds the
            // current grade and position couple_lvl holds the next one. For example, level 3 reads
            // entries 2 and 3, and nextGrade is null when the table has exactly 3 entries.
            NetTable.GetCoupleGradeList().Sort((x, y) =>
            {
                return x.id.CompareTo(y.id);
            });
            nowGrade = (NetTable.GetCoupleGradeListCount() <= coupleInfo.couple_lvl - 1) ? null : NetTable.GetCoupleGradeList()[coupleInfo.couple_lvl - 1];
            if (nowGrade == null) return;

            nextGrade = (NetTable.GetCoupleGradeListCount() <= coupleInfo.couple_lvl) ? null : NetTable.GetCoupleGradeList()[coupleInfo.couple_lvl];
            isNextGrade = nextGrade != null;
            // The next-grade image is hidden at the top grade, where nextGrade is null.
            imgNextGrade.gameObject.SetActive(isNextGrade);

            // 등급 텍스트 이미지
            gradeIconPath = UIHelper.GetIconPath(UIHelper.ICO.coupleGrade, nowGrade.id);
            imgNowGrade.sprite = ResourceManager.LoadSpriteICO(gradeIconPath);

            // 커플링
            bool bMark = string.IsNullOrEmpty(coupleInfo.ring_id);
            // Index couple_lvl - 2 maps level 2 to the first mark sprite. The index is in range
            // only because this method runs for married levels of 2 or more.
            imgGradeMark.sprite = sprGradeMark[coupleInfo.couple_lvl - 2];
            imgGradeMark.gameObject.SetActive(bMark == true);
            ringScript.InitData(true, bMark == true ? string.Empty : coupleInfo.ring_id, bMark == true ? 0 : coupleInfo.enchant);

            // 보유 커플링 Bonus
            if (bMark == false)
            {
                CoupleRingParam param = NetTable.GetCoupleRingParam(coupleInfo.ring_id);
                // For example, base_bonus 10, enchant_bonus 2 and enchant 3 give a bonus of 10 + 2
                // × 3 = 16 in the bonus text.
                int bonus = param.base_bonus + (param.enchant_bonus * coupleInfo.enchant);
                txtBonusCP.text = string.Format(NetTable.GetUITxt("couple_ring_bonus"), bonus);
            }
            else
                txtBonusCP.text = string.Empty;

            // Stamp images appear only for rings of type special. The background sprite is always
            // Couple_stamp00, and the icon name pads enchant + 1 to two digits, so enchant 0 loads
            // Couple_stamp01.
            bool isSpecialRing = coupleInfo != null && coupleInfo.ring_type.Equals("special");
            bool isCoupleStampActive = isSpecialRing == true && coupleInfo.enchant >= 0;
            imgCoupleStampBg.gameObject.SetActive(isCoupleStampActive);
            // activeSelf is read back so a sprite is loaded only when its image is actually shown.
            if(imgCoupleStampBg.gameObject.activeSelf)
                imgCoupleStampBg.sprite = ResourceManager.LoadCoupleDecoSprite(coupleInfo.ring_id, "Couple_stamp00");
            imgCoupleStampIcon.gameObject.SetActive(isCoupleStampActive);
            if (imgCoupleStampIcon.gameObject.activeSelf)
                imgCoupleStampIcon.sprite = ResourceManager.LoadCoupleDecoSprite(coupleInfo.ring_id, string.Format("Couple_stamp{0:D2}", coupleInfo.enchant + 1));

            // 다음 등급
            if (isNextGrade == true)
            {
                gradeIconPath = UIHelper.GetIconPath(UIHelper.ICO.coupleGrade, nextGrade.id);
                imgNextGrade.sprite = ResourceManager.LoadSpriteICO(gradeIconPath);
                // The next grade's ring row is looked up by the next grade id. When none exists,
                // the next mark and the next ring keep whatever they showed before.
                CoupleRingParam param = NetTable.GetCoupleRingParamGrade(nextGrade.id);
                if (param != null)
                {
                    // The next mark uses index couple_lvl - 1, one sprite past the current mark.
                    imgNextGradeMark.sprite = sprGradeMark[coupleInfo.couple_lvl - 1];
                    // With no ring equipped, or with a special ring, the next mark is shown and
                    // the next ring gets an empty id. Otherwise the mark is hidden and the ring
                    // shows the next grade's ring id.
                    imgNextGradeMark.gameObject.SetActive(bMark == true ? true : isSpecialRing);
                    nextRingScript.InitData(true, bMark == true || isSpecialRing == true ? string.Empty : param.id, 0);
                }
            }

            // The bar is redrawn only inside the table check, so when the grade table is missing
            // or too short the whole grade section keeps its previous contents.
            UpdateGradeBar(isNextGrade);
        }
    }

    /// <summary>
    /// 게이지 업데이트
    /// </summary>
    /// <param name="pIsNextGrade"> 다음 등급 사용할면 true </param>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private void UpdateGradeBar(bool pIsNextGrade)
    {
        if (nowGrade == null) return;

        // The tip sprite is 0 while exp is below the grade-up threshold, 1 once it is reached, and
        // 2 at the top grade.
        imgGradeTip.sprite = (pIsNextGrade == true) ? (coupleInfo.couple_exp < nowGrade.gradeup_cp_exp ? sprGradeTip[0] : sprGradeTip[1]) : sprGradeTip[2];

        // For example, exp 150 against gradeup_cp_exp 200 fills the slider to 0.75. At the top
        // grade the slider is full and the text shows only the exp number.
        sliderCP.value = pIsNextGrade == true ? (float)coupleInfo.couple_exp / (float)nowGrade.gradeup_cp_exp : 1.0f;
        txtSliderCP.text = pIsNextGrade == true ? string.Format(NetTable.GetUITxt("common_exp1"), coupleInfo.couple_exp, nowGrade.gradeup_cp_exp) : string.Format(NetTable.GetUITxt("common_number3"), coupleInfo.couple_exp);
    }

    /// <summary>
    /// 하트 버튼 셋업
    /// </summary>
    /// <param name="pNum"> 시작 인덱스 </param>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private void UpdateHeartBtnActive(int pNum)
    {
        for (int i = pNum; i < btnHearts.Length; i++)
        {
            // Only the heart at index kisspt can be pressed, and only while IsSendingKiss is true;
            // kisspt 2, for instance, enables btnHearts[2]. Listeners are replaced only on that
            // heart, so the other hearts keep earlier listeners but are not interactable.
            bool bIndex = (i == coupleInfo.kisspt);
            btnHearts[i].interactable = bIndex && coupleInfo.IsSendingKiss;

            if (bIndex == true)
            {
                // The loop index is copied so the click closure keeps this heart's index.
                int captured = i;
                btnHearts[captured].onClick.RemoveAllListeners();
                btnHearts[captured].onClick.AddListener(delegate ()
                {
                    // The heart is disabled and the loader shown before the request so the same
                    // kiss cannot be sent twice; the heart is enabled again only when the request
                    // fails.
                    btnHearts[captured].interactable = false;
                    UISceneController.Instance.TCPLoader(true);

                    NetManager.CoupleSendKiss((errorCode) =>
                    {
                        UISceneController.Instance.TCPLoader(false);
                        if (errorCode == NetManager.ErrorCode.NONE)
                        {
                            // The local record is marked as sent before the animation starts.
                            coupleInfo.kiss_send = 1;
                            SendingKissEffect();
                        }
                        else
                        {
                            btnHearts[captured].interactable = true;
                            ShowErrorCode(errorCode, AlertBox.AlertType.CONFIRM, delegate (AlertBox.UserSelect pSelect)
                            {
                                if (pSelect == AlertBox.UserSelect.CONFIRM)
                                {
                                    // Only this error, after the user confirms, raises an event to
                                    // reload couple info; any other error just shows its alert.
                                    if (errorCode == NetManager.ErrorCode.ERROR_COUPLE_NOT_ALEADY1)
                                    {
                                        CustomEventManager.DispatchEvent(CustomEvt.REFRESH_COUPLE_INFO, Category.NOT);
                                    }
                                }
                            });
                        }
                    });
                });
            }
        }
    }

    /// <summary>
    /// 하트 게이지 업데이트
    /// </summary>
    /// <param name="pNum"> 시작 인덱스 </param>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private void UpdateHeartGage(int pNum)
    {
        for (int i = pNum; i < imgPinkHeart.Length; i++)
        {
            // Hearts below kisspt are full. The heart at kisspt is half full when IsSendingKiss
            // equals IsRecivedKiss and empty otherwise, and hearts above it are empty. For
            // example, kisspt 2 with both flags false gives 1, 1, 0.5, 0, 0 and so on.
            float fillAmount =  ((i == coupleInfo.kisspt && (coupleInfo.IsSendingKiss == coupleInfo.IsRecivedKiss)) ? 0.5f : 0.0f);
            imgPinkHeart[i].fillAmount = (i >= coupleInfo.kisspt) ? fillAmount : 1f;
        }

        // At a full gauge the extra heart is set again. It is fully filled only when a kiss was
        // received and none can be sent; otherwise it is half full when both flags match and empty
        // when they differ.
        if(coupleInfo.kisspt == FULL_KISS_POINT)
        {
            float fillAmount = (coupleInfo.IsSendingKiss == coupleInfo.IsRecivedKiss) ? 0.5f : 0f;
            imgPinkHeart[FULL_KISS_POINT].fillAmount = (coupleInfo.IsSendingKiss || coupleInfo.IsRecivedKiss == false) ? fillAmount : 1f;
        }
    }

    /// <summary>
    /// 하트 이펙트
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private void UpdateHeartEffect()
    {
        bool bFullGage = coupleInfo.kisspt == FULL_KISS_POINT;
        // bRecivedKiss is true only when a kiss was received and none can currently be sent.
        bool bRecivedKiss = coupleInfo.IsRecivedKiss && !coupleInfo.IsSendingKiss;
        bool bSendingKiss = coupleInfo.IsSendingKiss;

        // 커플 보기만 풀게이지일 텍스트
        if (bMarried == false)
        {
            txtFullGageNotice.gameObject.SetActive(bFullGage);
            twinkelEffect.SetActive(bFullGage);
        }

        // The countdown is stopped before it is restarted at the end, so only one copy runs.
        StopCoroutine("RemainTimeCompute");

        // The remaining-time text is moved under the heart at kisspt, 11 units below its centre;
        // the touch image goes 11 units above it.
        UpdateEffectTransform(txtHeartRemainTime.gameObject, coupleInfo.kisspt, new Vector3(0f, -11f, 0f));
        if(bRecivedKiss)
        {
            // The star goes on the heart just filled, which is kisspt - 1. It goes on heart 0 when
            // kisspt is 0, and on FULL_KISS_POINT at a full gauge. For example, kisspt 3 puts it
            // on heart 2.
            int index = (bFullGage == false) ? coupleInfo.kisspt <= 0 ? coupleInfo.kisspt : coupleInfo.kisspt - 1 : FULL_KISS_POINT;
            UpdateEffectTransform(starEffect, index, Vector3.zero);
        }

        if (bSendingKiss == true)
        {
            UpdateEffectTransform(imgTouch.gameObject, coupleInfo.kisspt, new Vector3(0f, 11f, 0f));

            // The ping-pong scale starts only when no tween is already running, so repeated calls
            // do not stack tweens; the scale is reset to 1 first.
            if(LeanTween.isTweening(imgTouch.gameObject) == false)
            {
                imgTouch.transform.localScale = Vector3.one;
                LeanTween.scale(imgTouch.gameObject, new Vector3(1.2f, 1.2f, 0f), 1.5f).setLoopPingPong();
            }
        }

        btnCP.gameObject.SetActive(bFullGage);
        imgTouch.gameObject.SetActive(bSendingKiss);
        // The countdown text is hidden when a kiss has been received and none can be sent, and the
        // star is shown in exactly that case.
        txtHeartRemainTime.gameObject.SetActive(!bRecivedKiss);
        starEffect.SetActive(bRecivedKiss);

        StartCoroutine("RemainTimeCompute");
    }

    /// <summary>
    /// 남은 시간 표시
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private IEnumerator RemainTimeCompute()
    {
        // The coroutine counts down a local copy, so coupleInfo.remain_sec itself never changes.
        // If remain_sec is 0 or less, the loop never runs and the text keeps its old value.
        int remainSec = coupleInfo.remain_sec;
        int remainHour = 0;
        int remainMinute = 0;
        int remainSecond = 0;

        while(gameObject.activeInHierarchy && remainSec > 0)
        {
            remainHour = remainSec / 3600;
            remainMinute = (remainSec % 3600) / 60;
            remainSecond = (remainSec % 3600) % 60;
            // Under an hour the text shows minutes and seconds, and otherwise hours and minutes.
            // For example, 125 shows 02:05 and 3725 shows 01:02. The loop ends when the object
            // goes inactive or the count reaches zero, and the last value shown stays on screen.
            txtHeartRemainTime.text = remainHour <= 0 ? string.Format("{0:D2}:{1:D2}", remainMinute, remainSecond) : string.Format("{0:D2}:{1:D2}", remainHour, remainMinute);
            
            --remainSec;
            yield return WaitSecond.Get(1f);
        }
    }

    /// <summary>
    /// 커플 정보
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private void UpdateCoupleInfo()
    {
        if (bMarried == false)
        {
            // couplePeople is the local user when the local sex equals the m gender string, and
            // the partner otherwise; mePeople is the other account. The first fills the man fields
            // and the second the woman fields.
            bool isMan = NetManager.user.sex.Equals(UIHelper.Gender.m.ToString());
            User couplePeople = isMan == false ? NetManager.coupleUser : NetManager.user;
            User mePeople = isMan == false ? NetManager.user : NetManager.coupleUser;

            txtManInfo[0].text = string.Format(NetTable.GetUITxt("common_level"), couplePeople.lvl);
            txtManInfo[1].text = couplePeople.nickname;
            txtWomanInfo[0].text = string.Format(NetTable.GetUITxt("common_level"), mePeople.lvl);
            txtWomanInfo[1].text = mePeople.nickname;

            txtCoupleDate.text = coupleInfo.GetMakeTime(false);
            txtRanking.text = string.Format(NetTable.GetUITxt("common_number3"), coupleInfo.couple_rank);

            txtCP.text = string.Format(NetTable.GetUITxt("common_number3"), coupleInfo.couple_exp);
            // An empty nickname or message falls back to a table text.
            txtCoupleNickname.text = string.IsNullOrEmpty(coupleInfo.couple_nickname) ? NetTable.GetUITxt("couple_nickname_notice1") : coupleInfo.couple_nickname;
            txtCoupleMent.text = string.IsNullOrEmpty(coupleInfo.couple_ment) ? NetTable.GetUITxt("couple_information") : coupleInfo.couple_ment;
        }
        // 결혼
        else
        {
            bool isMan = NetManager.user.sex.Equals(UIHelper.Gender.m.ToString());
            User couplePeople = isMan == false ? NetManager.coupleUser : NetManager.user;
            User mePeople = isMan == false ? NetManager.user : NetManager.coupleUser;

            txtWeddManName.text = couplePeople.nickname;
            txtWeddWomanName.text = mePeople.nickname;
			avatarManThumb.SetData(couplePeople.sex, couplePeople.costume.w, couplePeople.costume.f, couplePeople.photo, true);
			avatarWomanThumb.SetData(mePeople.sex, mePeople.costume.w, mePeople.costume.f, mePeople.photo, true);
            txtWeddCoupleDate.text = coupleInfo.GetMakeTime(false);
            txtWeddRanking.text = string.Format(NetTable.GetUITxt("common_number3"), coupleInfo.couple_rank);
			// GetMakeTime(true) gives the marriage date, while GetMakeTime(false) above gives the
			// date the couple was formed.
			txtMarriedDate.text = coupleInfo.GetMakeTime(true);
            txtWeddCoupleNickname.text = string.IsNullOrEmpty(coupleInfo.couple_nickname) ? NetTable.GetUITxt("couple_nickname_notice1") : coupleInfo.couple_nickname;
            txtWeddCoupleMent.text = string.IsNullOrEmpty(coupleInfo.couple_ment) ? NetTable.GetUITxt("couple_information") : coupleInfo.couple_ment;
        }
    }

    /// <summary>
    /// 특전 정보
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private void UpdateBenefitInfo()
    {
        if (bMarried == false)
            txtCoupleBenefitSum.text = coupleInfo.kisspt <= 0 ? NetTable.GetUITxt("couple_kisspoint_benefit1") :
                string.Format(NetTable.GetUITxt("couple_kisspoint_benefit2"), KISS_PER_POINT * coupleInfo.kisspt, KISS_PER_POINT * coupleInfo.kisspt);
        else
        {
            if (nowGrade == null) return;
            // In the married view the text lists the current grade's three increments. It is
            // skipped when no grade was resolved, which leaves the old text in place.
            txtGradeBenefitSum.text = string.Format(NetTable.GetUITxt("couple_info_wedding_grade_benefit_04"), nowGrade.den_inc, nowGrade.exp_inc, nowGrade.cpbonus_inc);
        }
    }

    /// <summary>
    /// 연애 정보 요청
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private void UpdateCoupleOnOff()
    {
        // The request is sent first and the listener registered after it. Each mark is checked
        // through the UnityEngine.Object bool conversion, so a missing or destroyed mark is
        // skipped. OnLeave clears this listener.
        NetUDPController.Instance.chatHandler.chat.RequestCoupleOn(false);
        NetUDPController.Instance.chatHandler.chat.SetIsOnListenner((pResult) =>
        {
            bool isOn = pResult == ChatNetHandler.CoupleOnState.ON;
            if ((bool)overlapCouple.coupleMarkOn)
                overlapCouple.coupleMarkOn.SetActive(isOn);
            if ((bool)overlapCouple.coupleMarkOff)
                overlapCouple.coupleMarkOff.SetActive(!isOn);
        });
    }

    /// <summary>
    /// 연애 하트 보내기 이펙트
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private void SendingKissEffect()
    {
        // Back navigation is locked and the blocker shown for the whole animation. Both are
        // released in HeartFill when the heart reaches its goal, or in OnLeave.
        UISceneController.Instance.IsAllowMoveBack = false;

        // CONVERT_POS is added to the heart position unless the gauge is full; z is forced to -100
        // in both cases.
        Vector3 offset = (coupleInfo.kisspt != FULL_KISS_POINT) ? HEARTEFFECT_CONVERT_POS : Vector3.zero;
        offset.z = -100f;

        overlapCouple.prevent.SetActive(true);

        Vector3 defaultPos = Vector3.zero;
        Vector3 endPos = Vector3.zero;
        Vector3 scale = Vector3.zero;

        heartEffect.SetActive(true);

        // For a sent kiss not yet answered, the effect flies from the character position to heart
        // kisspt and grows to the large scale. For a received kiss, it flies from that heart to
        // the CP display and ends at the small scale. popEffect is placed at the end point in both
        // cases.
        if (coupleInfo.IsRecivedKiss == false)
        {
            defaultPos = HEARTEFFECT_CHARPOS; 
            endPos = btnHearts[coupleInfo.kisspt].transform.localPosition + offset;
            popEffect.transform.localPosition = endPos;

            scale = HEARTEFFECT_LSCALE;
        }
        else
        {
            defaultPos = btnHearts[coupleInfo.kisspt].transform.localPosition + offset;
            endPos = bMarried == false ? HEARTEFFECT_CPPOS : HEARTEFFECT_EXCPPOS;
            popEffect.transform.localPosition = endPos;

            scale = HEARTEFFECT_SSCALE;
        }

        // Any running tween on the effect is cancelled first, so the move restarts from
        // defaultPos. HeartFill is started by name on completion so that OnLeave can stop it.
        LeanTween.cancel(heartEffect);

        if(LeanTween.isTweening(heartEffect) == false)
        {
            heartEffect.transform.localPosition = defaultPos;
            LeanTween.scale(heartEffect, scale, 1.5f);
            LeanTween.moveLocal(heartEffect, endPos, 1.5f).setOnComplete(() =>
            {
                StartCoroutine("HeartFill");
            });
        }
    }

    /// <summary>
    /// 커플 하트 올리기
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private IEnumerator HeartFill()
    {
        // The goal is half a heart when only this user's kiss applies, and a full heart once a
        // kiss was received.
        float goalGage = (coupleInfo.IsRecivedKiss == false) ? 0.5f : 1f;
        yield return WaitSecond.Get(0.5f);

        heartEffect.SetActive(false);
        // The scale is reset to the large value because the tween may have shrunk the effect.
        heartEffect.transform.localScale = new Vector3(50f, 50f, 50f);

        popEffect.SetActive(true);

        if (coupleInfo.IsSendingKiss == false && coupleInfo.IsRecivedKiss == true)
        {
            // When a kiss was received and none can be sent, the new CP is exp + min(kisspt + 1,
            // 5) + (couple_lvl - 1). For example, exp 100, kisspt 2 and level 1 give 103. In the
            // dating view only the text changes; in the married view the value is written into
            // couple_exp and the bar is redrawn.
            int upperPoint = Mathf.Clamp(coupleInfo.kisspt + 1, 0, 5);
            int upperDate = coupleInfo.couple_lvl - 1;
            string popEffectCPText = string.Format(NetTable.GetUITxt("common_number3"), coupleInfo.couple_exp + upperPoint + upperDate);

            if(bMarried == false)
                txtCP.text = popEffectCPText;
            else
            {
                coupleInfo.couple_exp = coupleInfo.couple_exp + upperPoint + upperDate;
                UpdateGradeBar(nextGrade != null);
            }
        }

        yield return WaitSecond.Get(1f);
        popEffect.SetActive(false);

        // The fill adds 0.02 every 0.02 seconds, so half a heart takes about 25 steps. The loop
        // ends when IsAllowMoveBack becomes true, which happens below or in OnLeave.
        while (UISceneController.Instance.IsAllowMoveBack == false)
        {
            imgPinkHeart[coupleInfo.kisspt].fillAmount += 0.02f;
            yield return WaitSecond.Get(0.02f);

            if (imgPinkHeart[coupleInfo.kisspt].fillAmount < goalGage)
                continue;

            // If a received kiss fills heart 4, kisspt moves to 5, the extra heart appears at 0,
            // and the loop keeps filling that heart up to the goal.
            if (coupleInfo.IsRecivedKiss == true && coupleInfo.kisspt == FULL_KISS_POINT - 1)
            {
                coupleInfo.kisspt++;
                btnHearts[FULL_KISS_POINT].gameObject.SetActive(true);
                imgPinkHeart[FULL_KISS_POINT].fillAmount = 0f;
                continue;
            }

            // When the goal is reached, the screen is unlocked, and kisspt is advanced for a
            // received kiss unless the gauge is already full. UpdateHeartEffect then moves the
            // effects to the new index.
            UISceneController.Instance.IsAllowMoveBack = true;
            overlapCouple.prevent.SetActive(false);

            if (coupleInfo.IsRecivedKiss == true && coupleInfo.kisspt != FULL_KISS_POINT)
                coupleInfo.kisspt++;

            UpdateHeartEffect();

            if (bMarried == false)
            {
                if (coupleInfo.IsRecivedKiss == true && coupleInfo.IsSendingKiss == false)
                {
                    if (onCoupleFullMotionCallback != null)
                        onCoupleFullMotionCallback();
                }
            }
        }

        // After the loop, the dating benefit text is refreshed with the new kisspt.
        if (bMarried == false)
            UpdateBenefitInfo();
    }

    /// <summary>
    /// 이펙트 Parent 변경
    /// </summary>
    /// <param name="effectObject"> 이펙트 오브젝트 </param>
    /// <param name="index"> 하트 Image 인덱스 </param>
    /// <param name="pos"> 포지션 </param>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private void UpdateEffectTransform(GameObject effectObject, int index, Vector3 pos)
    {
        // index must be a valid imgPinkHeart index; the effect becomes a child of that heart, so
        // it follows the heart's transform.
        effectObject.transform.SetParent(imgPinkHeart[index].transform);
        effectObject.transform.localPosition = pos;
    }

    /// <summary>
    /// ShowAlert 로직. Main Controller에서 가져옴.
    /// </summary>
    /// <param name="pErrorCode"> Result ErrorCode </param>
    /// <param name="pAlertType"> Alert Type </param>
    /// <param name="pCallback"> 2버튼 반납 callBack </param>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private void ShowErrorCode(NetManager.ErrorCode pErrorCode, AlertBox.AlertType pAlertType = AlertBox.AlertType.CONFIRM, AlertBox.OnCallbackUserSelected pCallback = null)
    {
        Vector2 vec = new Vector2(700.0f, 400.0f);
        string text = string.Empty;
        // The alert text is the system text keyed by the error enum's name, shown in a fixed 700
        // by 400 box with the confirm and cancel button keys.
        text = NetTable.GetSystemTxt(pErrorCode.ToString());

        UISceneController.Instance.AlertBox(new AlertBox.AlertParam(pAlertType, vec, text, 32, "message_btn_confirm", "message_btn_cancel", string.Empty, string.Empty), pCallback);
    }

    /// <summary>
    /// 연애 닉네임 변경
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private void OnCoupleNickChange()
    {
        var popUI = SingletonWithMono<PopupManager>.Instance.OpenPopup<PopChangeName>();
        popUI.Init(PopChangeName.Name_Type.couple_nickname, coupleInfo.couple_nickname, 0);
        // When the popup reports a new name, it is stored on the local record and both name views
        // are redrawn.
        popUI.SetRefreshNameListener((pCoupleNickname) => 
        {
            coupleInfo.couple_nickname = pCoupleNickname;
            UpdateCoupleInfo();
        });
    }

    /// <summary>
    /// Opens the message popup with the current message; on change it writes the new text to
    /// coupleInfo and redraws the couple info.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private void OnCoupleMentChange()
    {
        var popUI = SingletonWithMono<PopupManager>.Instance.OpenPopup<PopCoupleMentChange>();
        popUI.Init(coupleInfo.couple_ment, (pChangeCoupleMent) =>
        {
            coupleInfo.couple_ment = pChangeCoupleMent;
            UpdateCoupleInfo();
        });
    }
    #endregion
}
