/*
 * Runs the couple screen, which shows the player's avatar and the partner's avatar, has tabs for
 * couple info, rings and storage, and plays the ring enchant result. InitData stores the server's
 * couple record, copies its ring fields onto NetManager.user and NetManager.coupleUser, and
 * rebuilds the avatars. Tab buttons, popups and the REFRESH_COUPLE_INFO event all end in
 * UpdateCategories, which switches between the sub pages. UpdateCouplePage handles that event by
 * fetching the couple data again, calling InitData and choosing the tab. OnReceiveEnchantResult
 * starts the ShowEnchantAnimation coroutine, which the skip button can cut short; the confirm
 * button closes the result and fires a refresh. The enchant objects are created in Start, so
 * OnLeave and the enchant methods need Start to have run.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Collections.Generic;
using GameLib;
using static GameLib.NetData;

public class MainUICouple : UIBaseState
{
    public delegate void OnCoupleReqAcceptCallback(Friend pFriend);
    public delegate void OnOpenPopupUserDetailCallback(Friend pFriend);
    /// <summary>
    /// Matches OnTouchRing, which SetInteration hands to subPageRing.SetTouchListener.
    /// </summary>
    public delegate void OnTouchRingCallback(RingStatus pStatus, CoupleRingParam pParam, NetData.CoupleRing pRingInfo);

    /// <summary>
    /// Picks the popup that OnTouchRing opens. BUY opens the purchase popup, INFO opens the ring
    /// info popup, and MAKE fetches the storage list and then opens the make popup.
    /// </summary>
    public enum RingStatus
    {
        BUY,
        INFO,
        MAKE,
    }

    /// <summary>
    /// The numeric values are the indexes into btnCategories and imgCategories, because
    /// UpdateCategories takes the button index and casts it. NOT has no button: it shows the "none"
    /// sub page. The COLLECTION branch of the switch does nothing.
    /// </summary>
    public enum Category
    {
        INFO = 0,
        COUPLE_RING,
        STORAGE,
        COLLECTION,
        NOT
    }

    /// <summary>
    /// Filled with the second '_' segment of the ring id and the enchant level. For example, id
    /// "x_7" at enchant 3 gives "coupleRing7_3".
    /// </summary>
    public static readonly string SPECIALRING_THUMB_KEY = "coupleRing{0}_{1}";
    public static readonly string SPECIALRING_INFO_KEY = "couple_info_{0}_{1}";
    
    /// <summary>
    /// Compared with CoupleRingParam.ring_type to decide whether an enchant result uses the
    /// special-ring thumbnail and texts.
    /// </summary>
    public const string STR_SPECIAL = "special";

    /// <summary>
    /// Anchored positions for the help button. UpdateCategories uses BASIC for NOT and for INFO at
    /// couple_lvl 1 or lower, where the category group is hidden. Every other tab uses CATEGORY.
    /// </summary>
    private readonly Vector2 COUPLE_BASIC_HELP_POS = new Vector2(-361.0f, 247.0f);
    private readonly Vector2 COUPLE_CATEGORY_HELP_POS = new Vector2(-227.0f, 247.0f);

    /// <summary>
    /// InitAvatar gives every avatar the same local scale, position and rotation under
    /// avatarParent, and gives the parent the 180° Y rotation.
    /// </summary>
    private static readonly Vector3 AVATAR_SCALE = Vector3.one * 220.0f;
    private static readonly Vector3 AVATAR_POSITION = new Vector3(0.0f, -235.0f, -500.0f);
    private static readonly Quaternion AVATAR_ROTATION = Quaternion.Euler(new Vector3(0.0f, 1.0f, 0.00f));
    private static readonly Quaternion AVATAR_PARENT_ROTATION = Quaternion.AngleAxis(180.0f, Vector3.up);
    /// <summary>
    /// InitData clamps kisspt to this upper bound. InitAvatar plays the kiss when kisspt equals it.
    /// </summary>
    private static readonly int FULL_KISS_POINT = 5;

    public OverlapCouple overlapCouple;

    public GameObject avatarParent;

    /// <summary>
    /// Parent of the three objects that Start creates. ShowEnchantAnimation shows it and
    /// ResetEnchantResult hides it.
    /// </summary>
    public GameObject objEnchantResult;
    private Animation enchantAnimation;
    private Animation enchantSuccAnimation;
    private GameObject objResultBg;
    /// <summary>
    /// Set by OnReceiveEnchantResult and read by ShowEnchantAnimation and OnSkip.
    /// ResetEnchantResult sets it back to false.
    /// </summary>
    private bool isEnchantSuccess = false;

    public AvatarGesture gesture;

    public CoupleSubPageNone  subPageNone;
    public CoupleSubPageInfo  subPageInfo;
    public CoupleSubPageRing  subPageRing;
    public CoupleSubPageMaterial subPageMaterial;

    public GameObject objCategoryGroup;
    public Button[] btnCategories;              // 0. 정보, 1.커플링, 2.보관함, 3.도감
    public Image[]  imgCategories;

    public AvatarBackground avatarBg;

    public GameObject prefEnchantAnimation;
    public GameObject prefEnchantSuccAnimation;
    public GameObject prefBackgroundBlack;

    /// <summary>
    /// Index 0 is always the player's avatar. Index 1 is the partner avatar and exists only when
    /// there is a couple. After InitAvatar the list holds one or two entries; after AvatarExit it
    /// is empty.
    /// </summary>
    private List<AvatarController> avatarList = new List<AvatarController>();

    /// <summary>
    /// Null means there is no couple. UpdateCouplePage sends the null case to Category.NOT. The NOT
    /// branch of UpdateCategories short-circuits before it reads couple_lvl.
    /// </summary>
    private CoupleInQuery coupleInfo;

    /// <summary>
    /// Starts at INFO, the enum's zero value. A request for INFO that isn't forced therefore
    /// returns early until another tab has been set, which is why the refresh paths use
    /// UpdateCategoryEnforce.
    /// </summary>
    private Category nowCategory;
    /// <summary>
    /// Cleared on every OnEnter and set again for each enchant result.
    /// </summary>
    private bool bSpecialRingUpgrade = false;

    protected override void Awake()
    {
        // Gives the info sub page the shared overlay before any OnEnter can show it.
        this.subPageInfo.InitOverlapCouple(this.overlapCouple);
    }

    protected override void Start()
    {
        // Each prefab is parented under objEnchantResult while keeping its own local transform,
        // and then hidden. enchantAnimation, enchantSuccAnimation and objResultBg stay null until
        // this runs.
        GameObject enchantAni = Instantiate(this.prefEnchantAnimation);

        this.enchantAnimation = enchantAni.GetComponent<Animation>();
        Extension.SetParent(enchantAni.transform, this.objEnchantResult.transform, enchantAni.transform.localPosition, enchantAni.transform.localRotation, enchantAni.transform.localScale);
        enchantAni.SetActive(false);

        GameObject enchantSuccAni = Instantiate(this.prefEnchantSuccAnimation);
        this.enchantSuccAnimation = enchantSuccAni.GetComponent<Animation>();
        Extension.SetParent(enchantSuccAni.transform, this.objEnchantResult.transform, enchantSuccAni.transform.localPosition, enchantSuccAni.transform.localRotation, enchantSuccAni.transform.localScale);
        enchantSuccAni.SetActive(false);

        this.objResultBg = Instantiate(this.prefBackgroundBlack);
        Extension.SetParent(this.objResultBg.transform, this.objEnchantResult.transform, this.objResultBg.transform.localPosition, this.objResultBg.transform.localRotation, this.objResultBg.transform.localScale);
        this.objResultBg.SetActive(false);
    }

    /// <summary>
    /// Shows the screen with the overlay in info mode and hides the category group until
    /// UpdateCategories decides whether to show it. It also hooks chat motions and wires the
    /// buttons. No couple data or tab is set here; InitData and UpdateCategoryEnforce are the
    /// public entry points for that.
    /// </summary>
    public override void OnEnter()
    {
        this.bSpecialRingUpgrade = false;

        this.gameObject.SetActive(true);

        // InitAvatar later sets this again, according to whether a couple exists.
        this.gesture.SetPrevent(true);

        this.overlapCouple.gameObject.SetActive(true);
        this.overlapCouple.objOverlapEnchant.SetActive(false);
        this.overlapCouple.objOverlapInfo.SetActive(true);
        this.objCategoryGroup.SetActive(false);

        UISceneController.Instance.chatRefer.SetMotionCallBack(this.OnMotionCallback);

        this.SetInteration();
    }

    /// <summary>
    /// Called only from the NOT branch of UpdateCategories. The loader stays up during the request.
    /// The alert appears only when the request succeeds and the server reports a break. Its
    /// callback is null, so either button just closes it. Errors show nothing.
    /// </summary>
    void CheckCoupleBreakNotice()
    {
        UISceneController.Instance.TCPLoader(true);
        NetManager.ReqCoupleBreakNotice((NetManager.ErrorCode pError, bool pBreak) =>
        {
            UISceneController.Instance.TCPLoader(false);
            if(NetManager.ErrorCode.SUCCESS == pError)
            {
                if(pBreak == true)
                {
                    UISceneController.Instance.AlertBox(new AlertBox.AlertParam(AlertBox.AlertType.CONFIRM, new Vector2(800, 400), NetTable.GetUITxt("couple_break_notice"), 32, "message_btn_confirm", "message_btn_cancel", string.Empty, string.Empty), null);
                }
            }
        });
    }

    /// <summary>
    /// Undoes OnEnter. It unhooks the chat motion callback and destroys the avatars. It leaves
    /// every sub page, resets the enchant overlay (which also stops the coroutine) and removes the
    /// REFRESH_COUPLE_INFO key that SetInteration registers.
    /// </summary>
    public override void OnLeave()
    {
        this.overlapCouple.objOverlapCoupleBtns.SetActive(false);

        this.overlapCouple.gameObject.SetActive(false);

        UISceneController.Instance.chatRefer.SetMotionCallBack(null);

        this.AvatarExit();
        this.subPageNone.OnLeave();
        this.subPageInfo.OnLeave();
        this.ResetEnchantResult();
        CustomEventManager.RemoveKey(CustomEvt.REFRESH_COUPLE_INFO);
        this.subPageRing.OnLeave();
        this.subPageMaterial.OnLeave();

        this.gameObject.SetActive(false);
    }

    #region Data

    /// <summary>
    /// Each button's listeners are cleared before new ones are added, so entering the screen again
    /// doesn't stack handlers. The event listener is added without being removed first; OnLeave
    /// removes its key instead.
    /// </summary>
    private void SetInteration()
    {
        this.overlapCouple.btnHelp.onClick.RemoveAllListeners();
        this.overlapCouple.btnHelp.onClick.AddListener(() =>
        {
            PopMainGuide pop = PopupManager.Instance.OpenPopup<PopMainGuide>();
            pop.ChangeGuideType(TheGuide.GUIDETYPE.COUPLE);
        });

        CustomEventManager.AddEventListener(CustomEvt.REFRESH_COUPLE_INFO, this.UpdateCouplePage);

        for (int index = 0; index < this.btnCategories.Length; ++index)
        {
            // Copies the loop variable so that each click lambda captures its own index and not
            // the value after the loop ends.
            int idx = index;

            this.btnCategories[idx].onClick.RemoveAllListeners();
            // Only the last category button is disabled (index 3 with four buttons). It stays
            // visible only while EnableIOSOption is false. Enabled buttons are always visible and
            // are the only ones that get a click handler.
            this.btnCategories[idx].enabled = (idx != this.btnCategories.Length - 1);
            this.btnCategories[idx].gameObject.SetActive(this.btnCategories[idx].enabled == true || NetManager.EnableIOSOption == false);
            if(this.btnCategories[idx].enabled == true)
            {
                this.btnCategories[idx].onClick.AddListener(delegate
                {
                    this.UpdateCategories(idx);
                });
            }
        }

        this.subPageRing.SetTouchListener(this.OnTouchRing);

        this.overlapCouple.btnCoupleGuide.onClick.RemoveAllListeners();
        this.overlapCouple.btnCoupleGuide.onClick.AddListener(() =>
        {
            PopupManager.Instance.OpenPopup<PopCoupleGuide>();
        });

        this.overlapCouple.btnConfirm.onClick.RemoveAllListeners();
        this.overlapCouple.btnConfirm.onClick.AddListener(() =>
        {
            this.OnCloseEnchantResult();
        });

        this.overlapCouple.btnSkip.onClick.RemoveAllListeners();
        this.overlapCouple.btnSkip.onClick.AddListener(() =>
        {
            this.OnSkip();
        });

        this.subPageInfo.SetCoupleFullMotionListener(this.OnCoupleFullMotion);
    }

    /// <summary>
    /// When a couple exists, it clamps kisspt to 0..5 (7 becomes 5, -1 becomes 0) and turns a null
    /// ring_id into an empty string. It then writes ring id, enchant and type to both
    /// NetManager.user and NetManager.coupleUser. With null it skips all of that, and InitAvatar
    /// calls NetManager.CoupleBreak.
    /// </summary>
    public void InitData(CoupleInQuery pCoupleInfo)
    {
        this.UpdateCoupleInfo(pCoupleInfo);

        if (this.coupleInfo != null)
        {
            this.coupleInfo.kisspt = Mathf.Clamp(this.coupleInfo.kisspt, 0, FULL_KISS_POINT);
            string categoryRingId = string.IsNullOrEmpty(this.coupleInfo.ring_id) ? string.Empty : this.coupleInfo.ring_id;
            NetManager.coupleUser.ring_id = categoryRingId;
            NetManager.user.ring_id       = categoryRingId;
            // pCoupleInfo is the same object that was just stored in coupleInfo.
            NetManager.coupleUser.ring_enchant = NetManager.user.ring_enchant = pCoupleInfo.enchant;
            NetManager.coupleUser.ring_type    = NetManager.user.ring_type    = pCoupleInfo.ring_type;
        }

        this.InitAvatar();
    }

    private void UpdateCoupleInfo(CoupleInQuery pCoupleInfo)
    {
        this.coupleInfo = pCoupleInfo;
    }

    #endregion

    #region Category Tab Status

    /// <summary>
    /// Returns early when the requested tab is already current, unless bForce is set. bSubpageInit
    /// is passed only to the ring and storage pages. COLLECTION updates only the tab images and the
    /// help position.
    /// </summary>
    private void UpdateCategories(int category, bool bForce = false, bool bSubpageInit = true)
    {
        if ((int)this.nowCategory == category && bForce == false)
        {
            return;
        }
        this.nowCategory = (Category)category;

        this.UpdateCategoryImage();

        // && binds tighter than ||. INFO at couple_lvl 1 gets the basic position, while INFO at
        // level 2 gets the category position.
        this.overlapCouple.rectfBtnHelp.anchoredPosition = (this.nowCategory == Category.NOT || this.nowCategory == Category.INFO && this.coupleInfo.couple_lvl <= 1) ? this.COUPLE_BASIC_HELP_POS : this.COUPLE_CATEGORY_HELP_POS;

        switch (this.nowCategory)
        {
            case Category.INFO:
                {
                    this.OnEnterCoupleInfo();
                    // The tab row for the other categories is shown only from couple_lvl 2 upward.
                    this.objCategoryGroup.SetActive(this.coupleInfo.couple_lvl > 1);
                    break;
                }
            case Category.COUPLE_RING:
                {
                    this.OnEnterCoupleRing(bSubpageInit);
                    this.objCategoryGroup.SetActive(true);
                    break;
                }
            case Category.STORAGE:
                {
                    this.objCategoryGroup.SetActive(true);
                    this.OnEnterCoupleStorage(bSubpageInit);
                    break;
                }
            case Category.COLLECTION:
                {
                    break;
                }
            case Category.NOT:
                {
                    this.OnEnterNotCouple();
                    this.objCategoryGroup.SetActive(false);
                    this.CheckCoupleBreakNotice();
                    break;
                }
        }
    }

    /// <summary>
    /// The tab whose index equals the category number turns white and the rest turn gray. NOT
    /// returns early and keeps the previous colors.
    /// </summary>
    private void UpdateCategoryImage()
    {
        if(this.nowCategory == Category.NOT)
        {
            return;
        }

        int category = (int)this.nowCategory;

        for (int index = 0; index < this.imgCategories.Length; ++index)
        {
            this.imgCategories[index].color = (index == category) ? Color.white : Color.gray;
        }
    }

    /// <summary>
    /// Forces a redraw of the given tab even when it is already current. Popup callbacks and
    /// UpdateCouplePage use it.
    /// </summary>
    public void UpdateCategoryEnforce(Category pCategory, bool pSubPageInit = true)
    {
        this.UpdateCategories((int)pCategory, true, pSubPageInit);
    }

    /// <summary>
    /// The couple buttons show on every couple tab. The couple guide button shows only when there
    /// is no couple.
    /// </summary>
    private void UpdateTabStatus()
    {
        this.overlapCouple.objOverlapCoupleBtns.SetActive(this.nowCategory != Category.NOT);
        this.overlapCouple.btnCoupleGuide.gameObject.SetActive(this.nowCategory == Category.NOT);
    }

    #endregion

    #region Category Tabs Enter

    /// <summary>
    /// Each Enter method leaves the sub pages it doesn't use and enters its own, so only one page
    /// is active afterwards.
    /// </summary>
    private void OnEnterNotCouple()
    {
        this.UpdateTabStatus();

        this.subPageRing.OnLeave();
        this.subPageMaterial.OnLeave();

        this.subPageInfo.OnLeave();
        this.subPageNone.OnEnter();
    }

    private void OnEnterCoupleInfo()
    {
        // OnEnter comes before SetData so that the page is active when it receives the data.
        this.subPageInfo.OnEnter();
        this.subPageInfo.SetData(this.coupleInfo);
        this.UpdateTabStatus();

        this.subPageRing.OnLeave();
        this.subPageMaterial.OnLeave();
        this.subPageNone.OnLeave();
    }

    private void OnEnterCoupleRing(bool bSubpageInit = true)
    {
        this.subPageInfo.OnLeave();
        this.subPageNone.OnLeave();
        this.subPageRing.OnEnter();

        // The first callback replaces coupleInfo and equips that record's ring on both avatars.
        // The second opens the same ring info popup as an INFO touch.
        this.subPageRing.SetBaseInfo(this.coupleInfo, bSubpageInit, delegate (CoupleInQuery pCoupleInfo)
            {
                this.UpdateCoupleInfo(pCoupleInfo);
                this.UpdateAvartarAndRinginfo(true, pCoupleInfo.ring_id, pCoupleInfo.enchant, pCoupleInfo.ring_type);
            }
            , delegate (CoupleRingParam pCoupleParam, NetData.CoupleRing pCoupleData)
            {
                this.OnOpenRingInfo(pCoupleParam, pCoupleData);
            }
        );

        this.UpdateTabStatus();

        this.subPageMaterial.OnLeave();
    }

    private void OnEnterCoupleStorage(bool bSubpageInit = true)
    {
        this.subPageRing.OnLeave();

        this.UpdateTabStatus();
        this.subPageInfo.OnLeave();
        this.subPageNone.OnLeave();

        this.subPageMaterial.OnEnter();
        this.subPageMaterial.SetBaseInfo(bSubpageInit);
    }
    #endregion

    #region Avatars

    /// <summary>
    /// AvatarExit runs first, so the list is empty before the avatars are added again. The partner
    /// avatar is built from NetManager.coupleUser, so InitData must have copied the ring fields
    /// before this runs.
    /// </summary>
    private void InitAvatar()
    {
        this.AvatarExit();

        avatarParent.transform.localRotation = AVATAR_PARENT_ROTATION;
        avatarList.Add(NetManager.MyAvatar);

        bool isCouple = (coupleInfo != null);
        if (isCouple == true)
        {
            avatarList.Add(AvatarFactory.CreateAvatar(new AvatarBase(NetManager.coupleUser), true));
        }
        else
        {
            NetManager.CoupleBreak();
        }

        for (int i = 0; i < avatarList.Count; ++i)
        {
            avatarList[i].transform.SetParent(avatarParent.transform);
            avatarList[i].transform.localScale    = AVATAR_SCALE;
            avatarList[i].transform.localPosition = AVATAR_POSITION;
            avatarList[i].transform.localRotation = AVATAR_ROTATION;

            avatarList[i].HideVehicle();
        }

        // Gestures always target the player's avatar. coupleAvatar is set only in couple mode.
        gesture.avatar = avatarList[0];

        gesture.SetPrevent(coupleInfo != null);

        if (isCouple == true)
        {
            bool bPlayKissm = false;
            // Plays the kiss when kisspt is at the full value of 5, or when a kiss has been
            // received and none is being sent.
            if(this.coupleInfo.kisspt == FULL_KISS_POINT || (this.coupleInfo.IsRecivedKiss == true && this.coupleInfo.IsSendingKiss == false))
            {
                bPlayKissm = true;
            }

            gesture.coupleAvatar = avatarList[1];

            gesture.SetCoupleMode(true);

            avatarList[0].ReadyCoupleMode(avatarList[1], bPlayKissm, true);
        }
        else
        {
            gesture.coupleAvatar = null;
            gesture.SetCoupleMode(false);
            avatarList[0].ReadyCommonMode(false);
        }

        // Uses the background key of the partner's decoration, or an empty key when coupleUser has
        // none.
        this.avatarBg.SetData(NetManager.coupleUser.deco == null ? string.Empty : NetManager.coupleUser.deco.p, false, true);
    }

    /// <summary>
    /// Registered with subPageInfo. It restarts couple mode with the kiss flag forced on and reads
    /// avatarList[1].
    /// </summary>
    private void OnCoupleFullMotion()
    {
        avatarList[0].ExitCoupleMode();

        avatarList[0].ReadyCoupleMode(avatarList[1], true, true);
    }

    private void OnMotionCallback(string pNick, string pMotionKey)
    {
        this.OnMotion(pMotionKey);
    }

    /// <summary>
    /// Chat motions play only when the player's avatar is alone. In couple mode they are ignored,
    /// and the sender's nick is not used.
    /// </summary>
    private void OnMotion(string pMotionKey)
    {
        if (avatarList.Count == 1)
        {
            if (avatarList[0] != null)
            {
                avatarList[0].MyMotion(pMotionKey, false, false);
            }
        }
    }

    /// <summary>
    /// When the first entry is null it returns and leaves the list as it is. Otherwise it leaves
    /// couple or common mode, destroys the partner (if any) and then the player's avatar object,
    /// which InitAvatar took from NetManager.MyAvatar. Finally it empties the list.
    /// </summary>
    private void AvatarExit()
    {
        if (avatarList.Count > 0)
        {
            if (avatarList[0] == null)
            {
                return;
            }

            if (avatarList.Count > 1 && avatarList[1] != null)
            {
                avatarList[0].ExitCoupleMode();
                DestroyImmediate(avatarList[1].gameObject);
            }
            else
            {
                avatarList[0].ExitCommonMode();
            }
            DestroyImmediate(avatarList[0].gameObject);

            avatarList.Clear();
        }
    }

    #endregion

    private void OnTouchRing(RingStatus pStatus, CoupleRingParam pParam, NetData.CoupleRing pRingInfo)
    {
        switch (pStatus)
        {
            case RingStatus.BUY: this.OnOpenBuyRing(pParam); break;
            case RingStatus.INFO: this.OnOpenRingInfo(pParam, pRingInfo); break;
            case RingStatus.MAKE: this.OnOpenMakeRing(pParam, pRingInfo); break;
        }
    }

    /// <summary>
    /// After a purchase, the ring tab is redrawn by force with bSubpageInit false.
    /// </summary>
    private void OnOpenBuyRing(CoupleRingParam pParam)
    {
        PopBuyCoupleRing popup = PopupManager.Instance.OpenPopup<PopBuyCoupleRing>();
        popup.SetRingInfo(pParam);
        popup.SetPurchaseCompleteListener(delegate ()
        {
            this.UpdateCategoryEnforce(Category.COUPLE_RING, false);
        });
    }

    /// <summary>
    /// The storage list is fetched before the make popup opens, because the popup needs it in
    /// InitData. The completion listener is set before InitData.
    /// </summary>
    private void OnOpenMakeRing(CoupleRingParam pParam, NetData.CoupleRing pRingInfo)
    {
        UISceneController.Instance.TCPLoader(true);
        NetManager.ReqCoupleStorageList("a", 0, delegate (NetManager.ErrorCode errCode, List<CoupleStorageData> pList)
        {
            UISceneController.Instance.TCPLoader(false);
            if(errCode == NetManager.ErrorCode.SUCCESS)
            {
                PopMakeCoupleSRing popup = PopupManager.Instance.OpenPopup<PopMakeCoupleSRing>();
                popup.SetPurchaseCompleteListener(delegate ()
                {
                    this.UpdateCategoryEnforce(Category.COUPLE_RING, false);
                });
                popup.InitData(pParam, pList, pRingInfo);
            }
            else
            {
                // The alert text is looked up by the name of the error code.
                UISceneController.Instance.AlertBox(new AlertBox.AlertParam(AlertBox.AlertType.CONFIRM, new Vector2(700, 400), NetTable.GetSystemTxt(errCode.ToString()), 32, "message_btn_confirm", "message_btn_cancel", string.Empty, string.Empty),
                                                    delegate(AlertBox.UserSelect pSelect)
                                                    {
                                                        if (pSelect == AlertBox.UserSelect.CONFIRM)
                                                        {
                                                            // 만듬에 실팬거면 커플 링을 갱신.
                                                            if (errCode == NetManager.ErrorCode.ERROR_COUPLE_NOT_2)
                                                            {
                                                                // UpdateCouplePage handles this: it fetches the
                                                                // couple data again, and Category.NOT makes it land
                                                                // on the no-couple page whatever the result.
                                                                CustomEventManager.DispatchEvent(CustomEvt.REFRESH_COUPLE_INFO, new object[] { Category.NOT });
                                                            }
                                                        }
                                                    });
            }
        });
    }

    /// <summary>
    /// The popup's first argument is true only when a ring is equipped and its id equals pParam.id.
    /// An empty or null ring_id gives false.
    /// </summary>
    private void OnOpenRingInfo(CoupleRingParam pParam, NetData.CoupleRing pRingInfo)
    {
        PopCoupleRingInfo popup = PopupManager.Instance.OpenPopup<PopCoupleRingInfo>();
        popup.InitData((string.IsNullOrEmpty(this.coupleInfo.ring_id) == false) ? this.coupleInfo.ring_id.Equals(pParam.id) : false, pParam, pRingInfo);
        popup.SetEquipListener(delegate (bool pEquip, NetData.CoupleRing pInfo)
        {
            this.UpdateAvartarAndRinginfo(pEquip, pInfo.ring_id, pInfo.enchant, pInfo.ring_type);
            // 현재 화면이 커플 - 반지 탭이므로 해당 화면만 갱신
            this.UpdateCategories(1, true, false);
        });
    }

    /// <summary>
    /// Unequipping clears the id and type to empty strings and the enchant to 0. Equipping copies
    /// the values given. The avatars are updated only when both exist. Unlike InitData, this does
    /// not write NetManager.user or coupleUser.
    /// </summary>
    private void UpdateAvartarAndRinginfo(bool pEquip, string pRingId, int pRingEnchant, string pRingType)
    {
        this.coupleInfo.ring_id  = pEquip == false ? string.Empty : pRingId;
        this.coupleInfo.enchant  = pEquip == false ? 0            : pRingEnchant;
        this.coupleInfo.ring_type= pEquip == false ? string.Empty : pRingType;

        if (this.avatarList.Count >= 2)
        {
            if(this.avatarList[0] != null && this.avatarList[1] != null)
            {
                this.avatarList[0].avatarBase.ring_id = this.avatarList[1].avatarBase.ring_id = this.coupleInfo.ring_id;
                this.avatarList[0].avatarBase.ring_enchant = this.avatarList[1].avatarBase.ring_enchant = this.coupleInfo.enchant;
                this.avatarList[0].avatarBase.ring_type    = this.avatarList[1].avatarBase.ring_type    = this.coupleInfo.ring_type;

                // Both avatars are set up again in common mode so that their models pick up the
                // new ring fields.
                avatarList[0].ReadyCommonMode(false);
                avatarList[1].ReadyCommonMode(false);
            }
        }
    }

    #region Update Callback

    /// <summary>
    /// args[0] must be a Category. args[1] is an optional bool that defaults to true. CoupleBreak
    /// runs before the request, so a failed request leaves the couple cleared and the page not
    /// redrawn.
    /// </summary>
    private void UpdateCouplePage(params object[] args)
    {
        Category movedCategory = (Category)args[0];
        bool bSubpageInit = (args.Length > 1) ? (bool)args[1] : true;

        NetManager.CoupleBreak();

        UISceneController.Instance.TCPLoader(true);

        NetManager.CoupleOnEnterRequest(NetManager.user.user_seq, true, delegate (NetManager.ErrorCode pError, List<CoupleInQuery> pResult)
        {
            UISceneController.Instance.TCPLoader(false);

            if (NetManager.ErrorCode.SUCCESS == pError)
            {
                ChatUINetController.bWeddingOrCouple = false;
                MainUIDefault.IsRefreshAvatar        = true;
                bool bCouple                         = pResult != null && pResult.Count > 0;
                // Only the first record of the result is used. An empty or null result passes
                // null, which leads to the no-couple path in InitAvatar.
                this.InitData(bCouple == false ? null : pResult[0]);

                // 커플 입장후 전달받은 커플 정보로 커플 탭 갱신.
                this.UpdateCategoryEnforce( (Category)(bCouple == false || (bCouple == true && movedCategory == Category.NOT) == true ? (int)Category.NOT : (int)movedCategory), bSubpageInit);
            }
            else
            {
                UISceneController.Instance.AlertBox(new AlertBox.AlertParam(AlertBox.AlertType.CONFIRM, new Vector2(700, 400), NetTable.GetSystemTxt(pError.ToString()), 32, "message_btn_confirm", "message_btn_cancel", string.Empty, string.Empty), null);
            }
        });
    }

    #endregion

    #region Enchant Result

    /// <summary>
    /// The coroutine is started by name because StopCoroutine(string) can only stop coroutines that
    /// were started with the string overload. StartCoroutine runs it at once up to its first yield,
    /// so the flags set below are seen only by the parts after that yield.
    /// </summary>
    public void OnReceiveEnchantResult(string pRingID, bool pSuccess, int pEnchant)
    {
        overlapCouple.txtEnchantResult.gameObject.SetActive(false);
        this.overlapCouple.objSUpgradeMent.SetActive(false);
        this.overlapCouple.objSUpgradeDesc.SetActive(false);

        StopCoroutine("ShowEnchantAnimation");
        StartCoroutine("ShowEnchantAnimation");

        #region 텍스트 라벨 설정
        isEnchantSuccess = pSuccess;

        CoupleRingParam data = NetTable.GetCoupleRingParam(pRingID);
        // GetCoupleRingParam's result is read without a null check, so pRingID must exist in the
        // table.
        bSpecialRingUpgrade = data.ring_type.Equals(STR_SPECIAL);

        string thumpKey = data.thumb;
        if(this.bSpecialRingUpgrade == true)
        {
            string[] splitIds = data.id.Split('_');
            // A ring id with fewer than two '_' segments gives an empty first argument. For
            // example, "x" at enchant 2 gives "coupleRing_2".
            thumpKey = string.Format(SPECIALRING_THUMB_KEY, splitIds.Length < 2 ? string.Empty : splitIds[1], pEnchant);
        }
        overlapCouple.imgRing.sprite = ResourceManager.LoadSpriteICO(UIHelper.GetIconPath(UIHelper.ICO.coupleRing, thumpKey));
        overlapCouple.txtRingEnchant.text = string.Format(NetTable.GetUITxt("common_number2"), pEnchant);
        overlapCouple.txtEnchantResult.text = NetTable.GetUITxt(pSuccess ? "ring_enchant_succ" : "ring_enchant_fail");
        overlapCouple.txtEnchantResult.color = pSuccess ? new Color(1.0f, 0.9176f, 0.0117f) : new Color(0.7304f, 0.7304f, 0.7304f);
        overlapCouple.txtEnchantResult.GetComponent<Outline>().effectColor = pSuccess ? new Color(0.3593f, 0.2382f, 0.0039f) : Color.black;

        // The ring icon and the enchant number stay hidden until the coroutine or OnSkip calls
        // OnEnchantResult.
        overlapCouple.imgRing.gameObject.SetActive(false);
        overlapCouple.txtRingEnchant.gameObject.SetActive(false);
        #endregion
    }

    /// <summary>
    /// Back navigation stays blocked until OnCloseEnchantResult allows it again. The first loop
    /// runs at most once: when the clip isn't playing yet, it fades the explode image in over 0.5 s
    /// and waits the same time. The second loop waits each frame until the clip stops or reaches
    /// normalized time 1.
    /// </summary>
    IEnumerator ShowEnchantAnimation()
    {
        UISceneController.Instance.IsAllowMoveBack = false;

        this.objEnchantResult.SetActive(true);
        this.overlapCouple.objOverlapInfo.SetActive(false);
        this.overlapCouple.objOverlapEnchant.SetActive(true);

        #region 채팅창 숨기기

        UISceneController.Instance.chatRefer.HideChatWindow();

        #endregion

        objResultBg.SetActive(true);

        overlapCouple.btnSkip.gameObject.SetActive(true);
        overlapCouple.btnConfirm.gameObject.SetActive(false);

        #region 인챈트 애니메이션 Rewind
        enchantAnimation.Rewind();
        enchantAnimation.gameObject.SetActive(true);

        string _aniName = enchantAnimation.clip.name;
        while (enchantAnimation.isPlaying == false)
        {
            overlapCouple.imgExplode.gameObject.SetActive(true);
            LeanTween.color(overlapCouple.imgExplode.rectTransform, Color.white, 0.5f).setEase(LeanTweenType.easeInOutSine);

            yield return WaitSecond.Get(0.5f);
            break;
        }

        while (enchantAnimation.isPlaying == true)
        {
            if (enchantAnimation[_aniName].normalizedTime >= 1.0f)
            {
                break;
            }

            yield return WaitSecond.EndOfFrame;
        }

        enchantAnimation.gameObject.SetActive(false);
        #endregion

        overlapCouple.txtEnchantResult.gameObject.SetActive(true);
        #region 인챈트 성공시
        // The special-upgrade texts show only for special rings, and either the success effect or
        // the fail object is shown.
        overlapCouple.objSUpgradeMent.SetActive(this.bSpecialRingUpgrade);
        overlapCouple.objSUpgradeDesc.SetActive(this.bSpecialRingUpgrade);

        enchantSuccAnimation.gameObject.SetActive(isEnchantSuccess);
        overlapCouple.objEnchantFail.SetActive(!isEnchantSuccess);

        LeanTween.color(overlapCouple.imgExplode.rectTransform, new Color(1.0f, 1.0f, 1.0f, 0.0f), 0.5f).setEase(LeanTweenType.easeInOutSine);

        yield return WaitSecond.Get(0.5f);

        overlapCouple.imgExplode.gameObject.SetActive(false);

        // On success the ring fades in over 0.7 s. The coroutine waits for both the success
        // animation and that fade to finish, then holds for 1.8 s. On failure it goes straight to
        // OnEnchantResult after the 0.5 s fade-out.
        if (isEnchantSuccess == true)
        {
            bool bRingAniComplete = false;
            overlapCouple.imgRing.gameObject.SetActive(true);
            overlapCouple.imgRing.color = new Color(1.0f, 1.0f, 1.0f, 0.0f);

            LeanTween.color(overlapCouple.imgRing.rectTransform, new Color(1.0f, 1.0f, 1.0f, 1.0f), 0.7f).setEase(LeanTweenType.easeInOutSine).setOnComplete(() =>
            {
                bRingAniComplete = true;
            });

            while (enchantSuccAnimation.isPlaying == true)
            {
                yield return WaitSecond.EndOfFrame;
            }

            while (bRingAniComplete == false)
            {
                yield return WaitSecond.EndOfFrame;
            }

            yield return WaitSecond.Get(1.8f);
        }
        #endregion

        OnEnchantResult();
    }

    /// <summary>
    /// The final state shared by the end of the coroutine and by OnSkip: a fully opaque ring and
    /// the enchant number, with confirm in place of skip.
    /// </summary>
    private void OnEnchantResult()
    {
        this.overlapCouple.imgRing.gameObject.SetActive(true);
        this.overlapCouple.imgRing.color = Color.white;
        this.overlapCouple.txtRingEnchant.gameObject.SetActive(true);
        this.overlapCouple.btnSkip.gameObject.SetActive(false);
        this.overlapCouple.btnConfirm.gameObject.SetActive(true);
    }

    /// <summary>
    /// Stops the coroutine and sets the end state directly. Setting the success clip's normalized
    /// time to 1 shows its last frame.
    /// </summary>
    private void OnSkip()
    {
        overlapCouple.btnSkip.gameObject.SetActive(false);
        overlapCouple.btnConfirm.gameObject.SetActive(true);

        overlapCouple.txtEnchantResult.gameObject.SetActive(true);

        StopCoroutine("ShowEnchantAnimation");

        overlapCouple.objSUpgradeMent.SetActive(this.bSpecialRingUpgrade);
        overlapCouple.objSUpgradeDesc.SetActive(this.bSpecialRingUpgrade);

        overlapCouple.imgExplode.gameObject.SetActive(false);
        enchantAnimation.gameObject.SetActive(false);

        enchantSuccAnimation.gameObject.SetActive(isEnchantSuccess);
        overlapCouple.objEnchantFail.SetActive(!isEnchantSuccess);
        if(isEnchantSuccess == true)
        {
            enchantSuccAnimation[this.enchantSuccAnimation.clip.name].normalizedTime = 1.0f;
        }
        this.OnEnchantResult();
    }

    /// <summary>
    /// Asks the ring tab to refresh without a sub page init, then resets the overlay. The chat
    /// window and back navigation that ShowEnchantAnimation took away are restored.
    /// </summary>
    private void OnCloseEnchantResult()
    {
        CustomEventManager.DispatchEvent(CustomEvt.REFRESH_PROFILE);
        CustomEventManager.DispatchEvent(CustomEvt.REFRESH_COUPLE_INFO, new object[] { Category.COUPLE_RING, false });
        ResetEnchantResult();

        UISceneController.Instance.chatRefer.ShowChatWindow(ChatRefer.WINDOW_TYPE.MAIN_SMALL, ChatWindowBase.AnchorAndPivot.LeftCenter, new Vector2(13.0f, -239.0f), new Vector2(472, 181));
        UISceneController.Instance.IsAllowMoveBack = true;
    }

    /// <summary>
    /// Also called from OnLeave. The ring and explode images are reset to alpha 0, so the next
    /// result fades in from transparent.
    /// </summary>
    void ResetEnchantResult()
    {
        StopCoroutine("ShowEnchantAnimation");

        enchantAnimation.Rewind();

        enchantSuccAnimation.Rewind();
        isEnchantSuccess = false;

        overlapCouple.objOverlapEnchant.SetActive(false);
        overlapCouple.objOverlapInfo.SetActive(true);

        this.overlapCouple.txtEnchantResult.gameObject.SetActive(false);
        this.overlapCouple.objEnchantFail.SetActive(false);
        this.overlapCouple.objSUpgradeMent.SetActive(false);
        this.overlapCouple.objSUpgradeDesc.SetActive(false);

        this.overlapCouple.imgRing.color = new Color(1.0f, 1.0f, 1.0f, 0.0f);
        this.overlapCouple.imgExplode.color = new Color(1.0f, 1.0f, 1.0f, 0.0f);
        this.overlapCouple.imgExplode.gameObject.SetActive(false);
        this.enchantSuccAnimation.gameObject.SetActive(false);
        this.enchantAnimation.gameObject.SetActive(false);

        this.objResultBg.SetActive(false);

        this.objEnchantResult.SetActive(false);
    }

    #endregion
}
