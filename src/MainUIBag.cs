/*
 * Runs the bag screen, which lists the gems and tickets the user owns by category and promotes the
 * avatar to its next grade by spending the required jewels. OnEnter wires the buttons, reads the
 * current grade, works out the promotion panel and listens for REFRESH_BAG, then WaitForInit
 * builds the item list and fills the grid for the current category. A promotion goes from
 * OnAdvanceDancer to the server, then through the AdvanceEffect coroutine, and ends in a result
 * popup whose close calls RefreshBag(true). The fields nowCategory, bPopupMoveEvent, bShowEft and
 * reqGemCount carry state between these steps and across leaving and re-entering.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using GameLib;
using UnityEngine;
using UnityEngine.UI;

public class MainUIBag : UIBaseState
{
    /// <summary>
    /// The values double as indexes into btnCategories, imgCategories and txtCategories. Exception
    /// is not a tab: OnLeave stores it to mark that the next OnEnter should start on Gem.
    /// </summary>
    public enum Category
    {
        Gem = 0,
        Ticket,
        Item,
        Exception,
    }

    /// <summary>
    /// One row of the grid: the obtain type decides the tab it appears in, and key is also the
    /// NetManager.monetary key used to read its balance.
    /// </summary>
    public class BagItem
    {
        public UIHelper.ObtainType type;
        public string key;
    }

    /// <summary>
    /// Background tint for gem slots beyond the number of jewels the next grade needs.
    /// </summary>
    public static readonly Color DEFAULT_COLOR = new Color(0.7f, 0.7f, 0.7f);

    public Sprite sprMaxGrade;
    public Button[] btnCategories;
    public Image[] imgCategories;
    public Text[] txtCategories;
    public ExtendAvatarBag avatarViewer;
    public ExtendScrollBag gridGem;
    public ExtendScrollBagItem gridItem;
    public OverlapBag overlabBag;
    public GameObject objGemGrid;
    public GameObject objItemGrid;
    public AvatarBackground avatarBg;
    /// <summary>
    /// Indexed by gem slot like overlabBag.gemBases, so it needs an entry for every slot a required
    /// jewel can fill.
    /// </summary>
    public Material[] gemMaterials;
    public UIBaseState defaultPage;

    /// <summary>
    /// Starts as Gem (0) on a fresh component; OnLeave may set it to Exception.
    /// </summary>
    private Category nowCategory;

    /// <summary>
    /// Null until the first UpdateNowGrade call, which makes that first call count as a grade
    /// change.
    /// </summary>
    private AvatarGradeParam nowGrade;
    private AvatarGradeParam nextGrade;

    private bool bGradeChange = false;
    /// <summary>
    /// Number of jewels the next grade needs; written by the jewel display and check methods, read
    /// by AdvanceEffect and OnReceiveAdvanceEvent to decide how many effect slots to show.
    /// </summary>
    private int reqGemCount = 0;
    /// <summary>
    /// Set when an item popup reports a move, so that OnLeave keeps the current tab instead of
    /// resetting it.
    /// </summary>
    private bool bPopupMoveEvent = false;

    private List<BagItem> itemList = new List<BagItem>();
    /// <summary>
    /// True while AdvanceEffect runs; OnPrevLeave ignores back navigation during that time.
    /// </summary>
    private bool bShowEft = false;

    /////////////////////////////////////////////////////////////////////
    #region funcs

    private List<BagItem> GetBagItemList(UIHelper.ObtainType pObtainType)
    {
        // Keeps the order of itemList, so gems come out in the order SortItemList gave them.
        List<BagItem> _ResultArr = new List<BagItem>();

        for (int i = 0; i < itemList.Count; ++i)
        {
            if (itemList[i].type == pObtainType)
                _ResultArr.Add(itemList[i]);
        }

        return _ResultArr;
    }

    protected override void OnDisable()
    {
        StopCoroutine("WaitForInit");
        StopCoroutine("AdvanceEffect");
    }

    public override void OnEnter()
    {
        // A tab is kept only when the previous leave came through an item popup move; otherwise
        // the screen opens on Gem.
        if (nowCategory == Category.Exception)
            nowCategory = Category.Gem;

        bPopupMoveEvent = false;

        preve = defaultPage;
        overlabBag.gameObject.SetActive(true);
        gameObject.SetActive(true);
        overlabBag.objAnimation.SetActive(false);
        // Hidden until WaitForInit has rebuilt the item list and filled the grid.
        gridGem.gameObject.SetActive(false);
        avatarViewer.OnEnter();
        avatarViewer.InitAvatar();
        avatarBg.SetData(NetManager.user.deco.r, true);
        UpdateBtns();
        // Must run before UpdateAdvanceInfo, which reads the bGradeChange flag set here; on the
        // first entry nowGrade is null, so the promotion panel is always built.
        UpdateNowGrade();
        UpdateAdvanceInfo();
        // OnLeave removes this listener by key. Refreshes from this event pass false, so the grade
        // is not re-read.
        CustomEventManager.AddEventListener(CustomEvt.REFRESH_BAG, (args) => RefreshBag(false));

        WaitForInit();
    }

    /// <summary>
    /// The bag-room (A3) tutorial step is shown only while the user grade equals T_AVATAR_VIEW. At any
    /// other grade the step counts as done and is marked complete without being shown.
    /// </summary>
    private void WaitForInit()
    {
        if (!GameConfiguration.Instance.IsTutoComplete((int)TutorialMgr.Phase.A3))
        {
            if (NetManager.user.grade == (int)TutoTask.T_AVATAR_VIEW)
            {
                UISceneController.Instance.Tutorial.Show(DEFINE_PAGE);
            }
            else
            {
                // 아바타 보기 튜토리얼을 달성한 경우 해당 튜토리얼 달성
                GameConfiguration.Instance.SetTutoProgress((int)TutorialMgr.Phase.A3, true);
            }
        }

        // Forced so the grid is rebuilt even when nowCategory already equals the tab being shown.
        InitItemList();
        gridGem.gameObject.SetActive(true);
        UpdateCategories((int) nowCategory, true);
    }

    private void UpdateBtns()
    {
        for (int i = 0; i < btnCategories.Length; i++)
        {
            // A per-iteration copy, so each button's lambda keeps its own index rather than the
            // loop's final value.
            int captured = i;
            // Clearing first stops repeated OnEnter calls from stacking duplicate listeners.
            btnCategories[captured].onClick.RemoveAllListeners();
            btnCategories[captured].onClick.AddListener(() => UpdateCategories(captured));
        }

        overlabBag.btnAdvance.onClick.RemoveAllListeners();
        overlabBag.btnAdvance.onClick.AddListener(() => OnAdvanceDancer());

        overlabBag.btnGrade.onClick.RemoveAllListeners();
        overlabBag.btnGrade.onClick.AddListener(() => SingletonWithMono<PopupManager>.Instance.OpenPopup<PopDancerGrade>());
    }

    public override void OnPrevLeave(Action onCallBack = null)
    {
        // Back navigation is dropped while the promotion effect plays, so the effect and the popup
        // after it are not cut off.
        if (bShowEft == true)
            return;

        base.OnPrevLeave(onCallBack);
    }

    public override void OnLeave()
    {
        // The tab survives only if PopupMoveEvent fired; the flag is then cleared so the next
        // leave starts fresh.
        if (!bPopupMoveEvent)
            nowCategory = Category.Exception;

        bPopupMoveEvent = false;
        avatarViewer.OnLeave();

        overlabBag.gameObject.SetActive(false);
        gameObject.SetActive(false);
        CustomEventManager.RemoveKey(CustomEvt.REFRESH_BAG);
    }
    #endregion

    /// <summary>
    /// bRefreshGrade is true only from the promotion result popup. In that case the grade and
    /// avatar are re-read before the panel update. UpdateAdvanceInfo always re-checks balances
    /// through CheckAbleAdvance.
    /// </summary>
    private void RefreshBag(bool bRefreshGrade)
    {
        InitItemList();

        if (bRefreshGrade == true)
        {
            UpdateNowGrade();
            avatarViewer.InitAvatar();
        }

        UpdateCategories((int)nowCategory, true);
        UpdateAdvanceInfo();
    }

    private void InitItemList()
    {
        // The order of this array is the display order of the Ticket tab; a ticket is listed only
        // while its balance is above zero.
        UIHelper.Ticket[] ticketes = new UIHelper.Ticket[]
        {
            UIHelper.Ticket.tf,
            UIHelper.Ticket.ta,
            UIHelper.Ticket.tc,
            UIHelper.Ticket.tj,
            UIHelper.Ticket.tg,
            UIHelper.Ticket.tm,
            UIHelper.Ticket.ts,
            UIHelper.Ticket.tr,
            UIHelper.Ticket.tb,
            UIHelper.Ticket.tw,
            UIHelper.Ticket.tl,
            UIHelper.Ticket.tp,
            UIHelper.Ticket.tt,
            UIHelper.Ticket.tv
        };

        string ticketKey;
        BagItem item;

        itemList.Clear();

        // Gems come from the gem table and are kept only with a positive balance. They are sorted
        // before tickets are appended, so tickets stay in array order after the gems.
        for (int i = 0; i < NetTable.gemParamList.Count; i++)
        {
            string gemKey = NetTable.gemParamList[i].gem_key;
            if (NetManager.monetary[gemKey] > 0)
            {
                item = new BagItem();
                item.type = UIHelper.ObtainType.gem;
                item.key = gemKey;
                itemList.Add(item);
            }
        }

        SortItemList();

        for (int i = 0; i < ticketes.Length; i++)
        {
            ticketKey = ticketes[i].ToString();
            if (NetManager.monetary[ticketKey] <= 0)
                continue;

            item = new BagItem();
            item.type = UIHelper.ObtainType.ticket;
            item.key = ticketKey;
            itemList.Add(item);
        }
    }

    private void SortItemList()
    {
        // 젬, 보석코드 순서로 정렬

        itemList.Sort((x, y) =>
        {
            // Orders by the last character of the key read as a digit, highest first: keys ending
            // in 3 come before keys ending in 1. A last character that is not a digit leaves the
            // number at 0, so such keys go last. List.Sort is not stable, so keys with the same
            // digit may swap.
            int xNum = 0, yNum = 0;
            int.TryParse(x.key.Substring(x.key.Length - 1, 1), out xNum);
            int.TryParse(y.key.Substring(y.key.Length - 1, 1), out yNum);
            return yNum.CompareTo(xNum);
        });
    }

    private void UpdateCategories(int category, bool bForce = false)
    {
        // Tab buttons call without bForce, so clicking the tab already shown does nothing.
        if (nowCategory == (Category) category && !bForce)
            return;

        nowCategory = (Category)category;
        UpdateCategoryImage();

        // Gem and Ticket share gridGem with different filtered lists, while Item uses gridItem,
        // which takes only the selection callback.
        objGemGrid.SetActive(nowCategory != Category.Item);
        objItemGrid.SetActive(nowCategory == Category.Item);
        switch (nowCategory)
        {
            case Category.Gem:
                gridGem.SetCondition(GetBagItemList(UIHelper.ObtainType.gem), OnSelectItem);
                break;
            case Category.Ticket:
                gridGem.SetCondition(GetBagItemList(UIHelper.ObtainType.ticket), OnSelectItem);
                break;
            case Category.Item:
                gridItem.SetCondition(OnSelectItem);
                break;
        }
    }

    private void UpdateCategoryImage()
    {
        int nowIdx = (int) nowCategory;

        for (int i = 0; i < imgCategories.Length; i++)
        {
            var isSelected = i == nowIdx;
            // The selected tab image moves to the last sibling so it draws over the others;
            // unselected ones go to the front of the list. txtCategories is indexed with the same
            // i.
            imgCategories[i].transform.SetSiblingIndex(isSelected ? imgCategories.Length - 1 : 0);
            imgCategories[i].color = isSelected ? Color.white : Color.gray;
            txtCategories[i].color = isSelected ? Color.white : Color.gray;
        }
    }

    private void UpdateNowGrade()
    {
        var curGrade = NetTable.GetAvatarGradeParam(NetManager.user.grade);

        // 등급이 없을 때 ex) 튜토리얼에서 아바타를 받고 → 아바타를 합성한 걸 클라에 쏴줌으로서 내 등급이 아바타 합성결과로 갱신됨
        // 이를 캐치하지 못하는 현상 잡기 위함, 혹은 강등했을 때에도 동작함
        bGradeChange = nowGrade == null || curGrade.grade != nowGrade.grade;
        nowGrade = curGrade;
    }

    /// <summary>
    /// Used by the gem slot buttons of the promotion panel. PopupMoveEvent is handed on as the
    /// popup's callback, so a move out of the popup keeps the current tab on return.
    /// </summary>
    private void OnSelectItem(UIHelper.ObtainType type, string key)
    {
        UIHelper.ShowItemPopup(type, key, null, PopupMoveEvent);
    }

    private void PopupMoveEvent()
    {
        bPopupMoveEvent = true;
    }

    /// <summary>
    /// Coupons use a fixed alert position and choose their message by coupon type; an unrecognised
    /// coupon type leaves the message empty. Other items get both message and position from
    /// ShopHelper. An empty message shows no alert.
    /// </summary>
    private void OnSelectItem(string pItemID, UIHelper.ObtainType pObtainType)
    {
        if (string.IsNullOrEmpty(pItemID))
            return;

        Vector2 _AlertPos = default(Vector2);
        string _MsgKey = string.Empty;

        if (pObtainType == UIHelper.ObtainType.coupon)
        {
            _AlertPos = new Vector2(700f, 400);

            UIHelper.CouponType? _CouponType = UIHelper.GetCouponType(pItemID);

            if (_CouponType != null)
            {
                switch (_CouponType.Value)
                {
                    case UIHelper.CouponType.DECO:
                        _MsgKey = "coupon_guide1";
                        break;
                    default:
                        _MsgKey = "coupon_guide2";
                        break;
                }
            }
        }
        else
        {
            _MsgKey = ShopHelper.GetItemNoticeKey(pItemID, out _AlertPos);
        }

        if (string.IsNullOrEmpty(_MsgKey) == false)
        {
            UISceneController.Instance.AlertBox(new AlertBox.AlertParam(AlertBox.AlertType.CONFIRM, _AlertPos,
                                                NetTable.GetUITxt(_MsgKey), 32, "message_btn_confirm",
                                                "message_btn_cancel"));
        }
    }

    #region advance

    private void UpdateAdvanceInfo()
    {
        // Grade and jewel images are rebuilt only after a grade change, but the affordability
        // check runs every time because balances can change without one.
        if (bGradeChange)
        {
            nextGrade = GetNextGrade();
            UpdateAdvanceGradeImage();
            UpdateAdvanceJewelImage();
        }

        CheckAbleAdvance();
    }

    private void UpdateAdvanceJewelImage()
    {
        // At the top grade nextGrade is null, giving zero required jewels, so every slot is hidden
        // and tinted DEFAULT_COLOR.
        var reqJewel = nextGrade != null ? nextGrade.GetRequireJewelForUpgrade() : new AvatarGradeParam.AvatarGradeUpgradeJewel[0];
        reqGemCount = reqJewel.Length;

        for (int i = 0; i < overlabBag.gemBases.Length; i++)
        {
            var gemIdx = i;
            // For example, with 3 required jewels and 5 slots, slots 3 and 4 hide their icon and
            // have their button disabled.
            bool isShow = gemIdx < reqGemCount;
            overlabBag.gemBases[gemIdx].imgReward.gameObject.SetActive(isShow);

            var btnSelect = overlabBag.gemBases[gemIdx].GetComponent<Button>();
            btnSelect.enabled = isShow;

            if (isShow == false)
            {
                overlabBag.gemBases[gemIdx].imgRewardBg.color = DEFAULT_COLOR;
                continue;
            }

            var gemKey = reqJewel[gemIdx].type;
            btnSelect.onClick.RemoveAllListeners();
            btnSelect.onClick.AddListener(() => OnSelectItem(UIHelper.ObtainType.gem, gemKey));
            var gemAmount = NetManager.monetary[gemKey];

            var iconPath = UIHelper.GetIconPath(UIHelper.ICO.gem, gemKey);
            // Loads the same icon as a texture for the slot's material and as a sprite for its
            // image.
            gemMaterials[gemIdx].mainTexture = ResourceManager.LoadTextureICO(iconPath);
            overlabBag.gemBases[gemIdx].imgReward.sprite = ResourceManager.LoadSpriteICO(iconPath);
            overlabBag.gemBases[gemIdx].UpdateReward(UIHelper.ObtainType.gem, gemKey, gemAmount, reqJewel[gemIdx].amount, false, false);
        }
    }

    private void CheckAbleAdvance()
    {
        // bAbleAdvance starts true only if a next grade exists, and the first short jewel turns it
        // false for good. For example, needing 5 of a gem while owning 3 makes that count red and
        // the advance button gray and disabled. The price in dn is not checked here.
        var reqJewel = nextGrade != null ? nextGrade.GetRequireJewelForUpgrade() : new AvatarGradeParam.AvatarGradeUpgradeJewel[0];
        reqGemCount = reqJewel.Length;

        var bAbleAdvance = nextGrade != null;
        for (int i = 0; i < overlabBag.gemBases.Length; i++)
        {
            var isShow = i < reqGemCount;
            overlabBag.gemBases[i].txtRewardCount.gameObject.SetActive(isShow);

            if (isShow == false)
                continue;

            var gemKey = reqJewel[i].type;
            var gemAmount = NetManager.monetary[gemKey];
            var isHave = nextGrade != null && !(gemAmount < reqJewel[i].amount);
            if (bAbleAdvance == true)
                bAbleAdvance = isHave;

            overlabBag.gemBases[i].imgReward.color = isHave ? Color.white : Color.gray;
            // The format receives the owned amount first and the required amount second.
            overlabBag.gemBases[i].txtRewardCount.text = string.Format(NetTable.GetUITxt("vip_amount"), gemAmount, reqJewel[i].amount);
            overlabBag.gemBases[i].txtRewardCount.color = isHave ? Color.white : Color.red;
        }

        overlabBag.btnAdvance.GetComponent<Image>().sprite = SprRefer.Instance.GetButtonBg(bAbleAdvance ? SprRefer.BUTTON_BG.BLUE : SprRefer.BUTTON_BG.GRAY);
        overlabBag.btnAdvance.enabled = bAbleAdvance;
        overlabBag.txtAdvance.color = bAbleAdvance ? Color.white : Color.gray;
        overlabBag.objAlertAdv.SetActive(bAbleAdvance);

        // At the top grade the cost text shows the max-grade string instead of a price.
        overlabBag.txtCost.text = nextGrade != null ? string.Format(NetTable.GetUITxt("common_number3"), nextGrade.upgrade_price) : NetTable.GetUITxt("bag_grademax");
    }

    private void UpdateAdvanceGradeImage()
    {
        // At the top grade no icon is loaded and sprMaxGrade is shown.
        var iconPath = nextGrade != null ? UIHelper.GetIconPath(UIHelper.ICO.dancergrade, nextGrade.grade.ToString()) : string.Empty;
        overlabBag.imgGrade.sprite = nextGrade != null ? ResourceManager.LoadSpriteICO(iconPath) : sprMaxGrade;
    }

    private void OnAdvanceDancer()
    {
        // The dn price is checked here only when a next grade exists. A lack of dn reported by the
        // server also leads to the charge popup.
        if (nextGrade != null && nextGrade.upgrade_price > NetManager.monetary.dn)
        {
            ShowChargePopup();
            return;
        }

        // 서버 통신
        UISceneController.Instance.TCPLoader(true);
        NetManager.UpdateUserGrade((errCode) =>
        {
            UISceneController.Instance.TCPLoader(false);
            switch (errCode)
            {
                case NetManager.ErrorCode.SUCCESS:
                    StopCoroutine("AdvanceEffect");
                    StartCoroutine(AdvanceEffect());
                    break;
                case NetManager.ErrorCode.ERROR_DEN_LACK_0:
                    ShowChargePopup();
                    break;
                default:
                    UISceneController.Instance.AlertBox(new AlertBox.AlertParam(AlertBox.AlertType.CONFIRM, new Vector2(700, 400),
                        NetTable.GetSystemTxt(errCode.ToString()), 32, "message_btn_confirm", "message_btn_cancel"));
                    break;
            }
        });
    }

    private void ShowChargePopup()
    {
        UISceneController.Instance.AlertBox(new AlertBox.AlertParam(AlertBox.AlertType.SELECTABLE, new Vector2(700, 400),
            NetTable.GetUITxt("den_lack"), 32, "message_btn_confirm", "message_btn_cancel"),
            (userSelected) =>
            {
                // Only a YES answer opens the DEN store; any other choice just closes the alert.
                if (userSelected == AlertBox.UserSelect.YES)
                {
                    UISceneController.Instance.SpwanStoreIAP(UIStore.IAP.DEN);
                }
            });
    }

    private IEnumerator AdvanceEffect()
    {
        // objPrevent stays active from here until the effect ends, and bShowEft blocks back
        // navigation for the same span.
        SingletonWithMono<SoundManager>.Instance.PlaySfx(SoundManager.SfxName.grade_promotion);
        overlabBag.objPrevent.SetActive(true);
        overlabBag.objAnimation.SetActive(true);
        bShowEft = true;

        // One effect gem for each required jewel, as counted by the last jewel display or check.
        for (int i = 0; i < overlabBag.objEftGems.Length; i++)
            overlabBag.objEftGems[i].SetActive(i < reqGemCount);

        // Slot effects start hidden and are turned on one at a time through OnReceiveAdvanceEvent.
        // objEftSlots is indexed with the gemBases count.
        for (int i = 0; i < overlabBag.gemBases.Length; i++)
        {
            overlabBag.objEftSlots[i].gameObject.SetActive(false);
            overlabBag.gemBases[i].imgReward.gameObject.SetActive(false);
        }

        overlabBag.explosionAni.gameObject.SetActive(false);
        overlabBag.advanceAnimation.gameObject.SetActive(true);

        // Polls once per frame until the advance animation stops playing.
        while (overlabBag.advanceAnimation.isPlaying)
            yield return WaitSecond.EndOfFrame;

        overlabBag.explosionAni.gameObject.SetActive(true);
        overlabBag.advanceAnimation.gameObject.SetActive(false);

        // The explosion background fades to white over 0.5 s, then back to transparent over the
        // next 0.5 s. The coroutine resumes when the fade-in ends.
        LeanTween.color(overlabBag.imgExplosionBg.rectTransform, Color.white, 0.5f).setEase(LeanTweenType.easeOutSine);
        LeanTween.color(overlabBag.imgExplosionBg.rectTransform, new Color(1f, 1f, 1f, 0f), 0.5f).setEase(LeanTweenType.easeOutSine).setDelay(0.5f);

        yield return WaitSecond.Get(0.5f);

        overlabBag.explosionAni.gameObject.SetActive(false);
        overlabBag.objAnimation.SetActive(false);
        bShowEft = false;
        overlabBag.objPrevent.SetActive(false);

        CustomEventManager.DispatchEvent(CustomEvt.REFRESH_PROFILE);

        // Finishing a promotion also completes the bag-room (A3) tutorial step.
        if (!GameConfiguration.Instance.IsTutoComplete((int)TutorialMgr.Phase.A3))
        {
            GameConfiguration.Instance.SetTutoProgress((int)TutorialMgr.Phase.A3, true);
        }

        // nowGrade and nextGrade still hold the grades from before the promotion. RefreshBag(true)
        // runs only when the popup calls back, updating the grade, avatar and panel.
        var advancePopup = SingletonWithMono<PopupManager>.Instance.OpenPopup<PopAdvanceGrade>();
        advancePopup.InitData(nowGrade, nextGrade, () =>
        {
            RefreshBag(true);
        });
    }

    /// <summary>
    /// Turns on the effect for slot idx only when that slot holds a required jewel.
    /// </summary>
    public void OnReceiveAdvanceEvent(int idx)
    {
        overlabBag.objEftSlots[idx].SetActive(idx < reqGemCount);
    }
    #endregion

    /// <summary>
    /// Sorts the table's grade list ascending and returns the entry after the user's grade. With
    /// grades 1, 2, 3, a current grade of 2 returns 3, while 3 returns null. A grade not found in
    /// the list also returns null.
    /// </summary>
    public static AvatarGradeParam GetNextGrade()
    {
        var avatarGradeList = NetTable.GetGradeParamList();
        avatarGradeList.Sort((x, y) => x.grade.CompareTo(y.grade));

        var maxGrade = avatarGradeList[avatarGradeList.Count - 1].grade;
        var curGrade = NetManager.user.grade;
        if (curGrade == maxGrade)
            return null;

        for (int i = 0; i < avatarGradeList.Count - 1; i++)
        {
            if (avatarGradeList[i].grade == curGrade)
                return avatarGradeList[i + 1];
        }

        return null;
    }

    /// <summary>
    /// Runs the same jewel test as CheckAbleAdvance without touching the UI and without checking
    /// the price. It gives false for a null grade and true when no jewels are required.
    /// </summary>
    public static bool IsAvailableUpgrade(AvatarGradeParam nextParam)
    {
        if (nextParam == null)
            return false;

        var reqJewel = nextParam.GetRequireJewelForUpgrade();

        for (int i = 0; i < reqJewel.Length; i++)
        {
            if (reqJewel[i].amount > NetManager.monetary[reqJewel[i].type])
                return false;
        }

        return true;
    }
}
