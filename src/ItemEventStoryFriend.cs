/*
 * Drives one friend or helper entry in an event-story selection list. OnUpdate resets the entry to
 * collapsed and stores the select and detail callbacks plus the NPC flag. UpdateFriends then
 * applies server data, filling the icons and texts and wiring button handlers that call those
 * stored callbacks. OnUpdate should therefore come before UpdateFriends, because the handlers and
 * the nickname choice read fields that OnUpdate sets. OnDetailInfo switches between two sizes, and
 * the remaining public methods set the select button and hidden state from outside.
 */
using GameLib;
using System;
using UnityEngine;
using UnityEngine.UI;
using EventSystems = UnityEngine.EventSystems;

public class ItemEventStoryFriend : EventSystems.UIBehaviour
{
    #region Delegator

    /// <summary>
    /// The detail callback gets the friend number, or -1 when the entry collapses, plus the
    /// transform that holds the detail content.
    /// </summary>
    public delegate void OnCallbackDetail(long pFriendNumber, Transform pParents);
    public delegate void OnCallbackSelect(long pFriendNumber);
    public delegate void OnCallbackPhoto(long pUserSeq, string pUrl);
    public delegate void OnCallbackUpdate(long pFriendNumber);

    #endregion Delegator

    #region Inspector

    //Avatar
    public AvatarThumb avatarThumb;

    //Base
    public RectTransform rtExpand;
    public Transform detailParents;
    public Image sprBG;
    public GameObject objActivate;
    /// <summary>
    /// UpdateFriends shows or hides the crown's parent object, and the crown itself must carry an
    /// Image component.
    /// </summary>
    public GameObject crown;

    public GameObject objDetailBack;

    public GameObject objDeselect;
    public GameObject objHide;
    public Text txtLevel;
    public Text txtNickname;
    public Text txtButton;
    public Text txtCooldown;
    public Text txtRelation;

    public Gradation gradationNickName;
    public Image imgGrade;

    //Button
    public Button btnSelect;
    public Button btnDetail;

    //Data
    public NetData.EstoryFriend friend;

    //Resource
    public Sprite sprSelected;
    public Sprite sprUnSelected;

    #endregion Inspector

    //Private
    private OnCallbackSelect selectCallback;
    private OnCallbackDetail detailCallback;
    /// <summary>
    /// Set by OnUpdate and passed to both callbacks when their buttons are clicked.
    /// </summary>
    [HideInInspector] public long SeqFriend;

    /// <summary>
    /// Expanded state, reset to false by OnUpdate and flipped by the detail button.
    /// </summary>
    private bool bExpand;
    /// <summary>
    /// The inverse of pIsFriend; when it is true, the nickname is looked up through
    /// NetTable.GetObjTxtTitle instead of shown as received.
    /// </summary>
    private bool bIsNPC;

    private Vector2 vecOrigin;
    private Vector2 vecExpand;

    #region Mono

    private void OnDisable()
    {
    }

    #endregion Mono

    /// <summary>
    /// Load & Set New
    /// </summary>
    /// <param name="pIsFriend"></param>
    /// <param name="pFriendSeq"></param>
    /// <param name="pCooldown"></param>
    /// <param name="pCallback"></param>
    /// <param name="pDetailCallback"></param>
    public void OnUpdate(bool pIsFriend, long pFriendSeq, long pCooldown, OnCallbackSelect pCallback, OnCallbackDetail pDetailCallback)
    {
        SeqFriend = pFriendSeq;

        bExpand = false;

        // Restores the collapsed size, so the entry starts collapsed whatever state it was left
        // in.
        rtExpand.sizeDelta = vecOrigin;

        //Parameter
        selectCallback = pCallback;
        detailCallback = pDetailCallback;

        //Show
        bIsNPC = !pIsFriend;
    }

    /// <summary>
    /// Network Response Apply
    /// </summary>
    /// <param name="pData"></param>
    public void UpdateFriends(NetData.EstoryFriend pData)
    {
        // An inactive entry ignores the data entirely, so friend and all visuals keep their old
        // values.
        if (!base.gameObject.activeSelf) { return; }

        friend = pData;
        string gradePath = UIHelper.GetIconPath(UIHelper.ICO.dancergrade, pData.grade.ToString());
        imgGrade.sprite = ResourceManager.LoadSpriteICO(gradePath);
        // The crown slot appears only when the data has an s-type crown, whose image is loaded as
        // an avatar-head icon.
        if (pData.GetCrownData(CrownHelper.CrownType.s) != null) {
            crown.transform.parent.gameObject.SetActive(true);
            crown.GetComponent<Image>().sprite = UIHelper.GetIconSprite(UIHelper.ICO.avatarHead, pData.GetCrownData(CrownHelper.CrownType.s).crown_Image);
        } else {
            crown.transform.parent.gameObject.SetActive(false);
        }
        avatarThumb.SetData(pData.sex, pData.costume.w, pData.costume.f, pData.photo, false);

        if (bIsNPC) {
            UpdateText(pData.GetLevel(), NetTable.GetObjTxtTitle(pData.nickname), pData.estory_hire_sec, pData.isFriend, pData.user_seq);
        } else {
            UpdateText(pData.GetLevel(), pData.nickname, pData.estory_hire_sec, pData.isFriend, pData.user_seq);
        }

        gradationNickName.Init(pData.deco);

        //Select
        btnSelect.onClick.RemoveAllListeners();
        // Clearing listeners just before this keeps one handler per button however often
        // UpdateFriends runs; with no select callback the click does nothing.
        btnSelect.onClick.AddListener(() => {
            if (selectCallback != null) {
                selectCallback(SeqFriend);
                OnSelectFriend(false);
            }
        });

        //Detail
        btnDetail.onClick.RemoveAllListeners();
        btnDetail.onClick.AddListener(() => {
            if (detailCallback != null) {
                // The state flips before the callback, so the callback gets SeqFriend when
                // expanding and -1 when collapsing.
                bExpand = !bExpand;
                OnDetailInfo(bExpand);
                detailCallback(!bExpand ? -1 : SeqFriend, detailParents);
            }
        });

        // Once data is applied, the entry counts as active, with full background alpha and its
        // active objects shown.
        SetActivateShow(true);
    }

    /// <summary>
    /// Detail 정보 확장 처리
    /// </summary>
    public void OnDetailInfo(bool pExpand)
    {
        bExpand = pExpand;
        // Both the RectTransform size and the LayoutElement preferred height change, so a parent
        // layout also uses the new height.
        GetComponent<RectTransform>().sizeDelta = !bExpand ? vecOrigin : vecExpand;
        GetComponent<LayoutElement>().preferredHeight = !bExpand ? vecOrigin.y : vecExpand.y;
    }

    private void UpdateText(int pLevel, string pNickname, long pCooldown, bool pIsFriend, long pSeq)
    {
        // A nonzero cooldown in seconds is shown as hours and minutes; for example, 5400 becomes
        // 1:30 through the eventstory_time format. Only Hour and Minute are read, so whole days
        // drop out.
        if (!pCooldown.Equals(0L)) {
            txtCooldown.gameObject.SetActive(true);
            DateTime cooldownTime = DateTime.MinValue.AddSeconds(pCooldown);
            txtCooldown.text = string.Format(NetTable.GetUITxt("eventstory_time"), cooldownTime.Hour, cooldownTime.Minute);
        } else {
            txtCooldown.gameObject.SetActive(false);
        }

        txtLevel.text = string.Concat("LV.", pLevel.ToString());
        txtNickname.text = pNickname;
        // The helper label is the default, and pIsFriend switches it to the game-friends label.
        txtRelation.text = NetTable.GetUITxt("story_ready_helper");
        if (pIsFriend) { txtRelation.text = NetTable.GetUITxt("dancinghall_team_gamefriends"); }
        else if (pSeq < 0) { txtRelation.text = NetTable.GetUITxt("story_ready_helper"); }
    }

    /// <summary>
    /// 캐릭터 활성화/비활성화 비쥬얼 변경
    /// </summary>
    private void SetActivateShow(bool pIsActivate)
    {
        objActivate.SetActive(pIsActivate);
        objDetailBack.SetActive(pIsActivate);

        Color bgColor = sprBG.color;
        // An inactive entry draws its background at 0.6 alpha and an active one at full alpha.
        bgColor.a = !pIsActivate ? 0.6f : 1f;
        sprBG.color = bgColor;
    }

    #region Interface

    private void OnSelectFriend(bool pObserver) { return; }

    /// <summary>
    /// 버튼 표시 여부
    /// </summary>
    public void ShowSelectButton(bool pIsShow) { txtButton.transform.parent.gameObject.SetActive(pIsShow); }

    /// <summary>
    /// 버튼 문자열
    /// </summary>
    /// <param name="pBtnStr"></param>
    /// <param name="pSelected"></param>
    public void SetBtnText(string pBtnStr, bool pSelected) { txtButton.text = pBtnStr; btnSelect.GetComponent<Image>().sprite = !pSelected ? sprUnSelected : sprSelected; objDeselect.SetActive(!pSelected); }

    /// <summary>
    /// Hiding turns objHide on and objActivate off; showing does the reverse.
    /// </summary>
    public void SetHide(bool pIsHide) { objHide.SetActive(pIsHide); objActivate.SetActive(!pIsHide); }

    #endregion
}
