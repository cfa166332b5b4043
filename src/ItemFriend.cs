/*
 * Fills one friend-list row from a Friend record and sends its button clicks to callbacks set by
 * the owner. OnUpdate writes level, name, last-connection text, avatar, grade icon, gift state,
 * button handlers and the saved memo, then applies remove mode and the dim state. In remove mode
 * the action button toggles selection instead of opening details, the dim overlay marks unselected
 * rows, and the gift and memo buttons are disabled. Memo edits pass empty and banned-word checks
 * before being saved in GameConfiguration and shown again.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using GameLib;
using static GameLib.NetData;

public class ItemFriend : ScrollItem
{
    public delegate void OnRemoveCallback(bool bSelect, long userSeq);

    private OnRemoveCallback          onRemoveCallback  = null;
    private MainUIFriends.OnDetailListener onDetailCallback = null;
    private System.Action<long>       onSendGiftCallback = null;

    public Sprite sprEnable;
    public Sprite sprDisable;

    public Gradation gradationNickName;

    public Image imgGrade   = null;
    public Image imgGift    = null;
    public Image imgGiftBtn = null;
    public Text  txtLv      = null;
    public Text  txtName    = null;
    public Text  txtLastLogin = null;

    public Text txtEdit = null;

    public ButtonFxSound btnGift  = null;

    public Button btnAction    = null;
    public Button btnMemo      = null;

    public AvatarThumb avatarThumb = null;

    public GameObject  objDimmed = null;

    public NInputFieldCtrl inputMemo;

    /// <summary>
    /// Kept so that UpdateRemoveMode re-enables the gift button on leaving remove mode only when
    /// this friend accepts gifts.
    /// </summary>
    private bool bEnableGift    = false;

    private bool bRemoveMode    = false;
    /// <summary>
    /// True while this row is picked for removal; in remove mode the dim overlay shows only when
    /// this is false.
    /// </summary>
    private bool bRemoveSelect  = false;

    /// <summary>
    /// Supplied by OnUpdate and asked by OnRemove before a new selection; it is invoked without a
    /// null check.
    /// </summary>
    private System.Func<bool> IsRemoveSelectAble = null;

    public void SetRemoveListener(OnRemoveCallback callback)
    {
        onRemoveCallback = callback;
    }

    // 선물 하기 리스너
    public void SetGiftListener(System.Action<long> callback)
    {
        onSendGiftCallback = callback;
    }

    public void SetDetailListener(MainUIFriends.OnDetailListener callback)
    {
        onDetailCallback = callback;
    }


    public void OnUpdate(Friend pFriend, bool pIsRemoveMode, bool bActiveDim, System.Func<bool> pIsRemoveSelectAble)
    {
        gradationNickName.Init(pFriend.deco, null);

        UpdateText(pFriend.nickname, pFriend.lvl, pFriend.last_con);
        UpdateAvatarThumb(pFriend.sex, pFriend.costume.f, pFriend.costume.w, pFriend.photo);
        UpdateDancerGrade(pFriend.grade);

        // Must run before UpdateRemoveMode, which reads bEnableGift to set the gift button's
        // enabled state.
        UpdateGiftImage(pFriend.enable_gift.Equals("y"));
        UpdateBtns(pFriend);
        UpdateMemoInfo(pFriend.user_seq);

        // UpdateRemoveMode clears bRemoveSelect and sets the overlay, so the next two lines must
        // follow it to apply the caller's dim state; a row given bActiveDim false counts as
        // already selected.
        UpdateRemoveMode(pIsRemoveMode);

        bRemoveSelect = !bActiveDim;
        objDimmed.SetActive(bActiveDim);
        IsRemoveSelectAble = pIsRemoveSelectAble;
    }

    public void UpdateRemoveMode(bool pRemove)
    {
        bRemoveMode = pRemove;

        btnGift.enabled     = !pRemove && bEnableGift;
        btnMemo.enabled     = !pRemove;
        bRemoveSelect = false;

        objDimmed.SetActive(bRemoveMode);
    }

    private void UpdateText(string nickName, int lv, int lastLogin)
    {
        // The value is treated as minutes and split into days and leftover hours: 1500 gives hour
        // 25, day 1, hour 1, so the day text shows 1; 90 gives day 0, hour 1. Minutes show only
        // when both are zero, where min is the raw value.
        int min     = lastLogin;
        int hour    = min / 60;
        int day     = hour / 24;
        hour = hour - (day * 24);
        min = min - (hour * 60);

        txtLv.text      = string.Format(NetTable.GetUITxt("common_level"), lv);
        txtName.text    = nickName;

        string pastSince = "";
        if (day > 0)
        {
            pastSince = string.Format( NetTable.GetUITxt("friend_list_lastconnect1"), day );
        }
        else if (hour > 0)
        {
            pastSince = string.Format(NetTable.GetUITxt("friend_list_lastconnect2"), hour);
        }
        else
        {
            pastSince = string.Format(NetTable.GetUITxt("friend_list_lastconnect3"), min);
        }
        txtLastLogin.text = pastSince;
    }

    private void UpdateAvatarThumb(string gender, string faceID, string hairID, Photo photo)
    {
        avatarThumb.SetData(gender, hairID, faceID, photo, false);
    }

    private void UpdateDancerGrade(int grade)
    {
        string iconPath = UIHelper.GetIconPath(UIHelper.ICO.dancergrade, grade.ToString());
        imgGrade.sprite = ResourceManager.LoadSpriteICO(iconPath);
    }


    private void UpdateGiftImage(bool enableGift)
    {
        bEnableGift = enableGift;

        imgGiftBtn.sprite = !bEnableGift ? sprDisable : sprEnable;
        imgGift.color     = !bEnableGift ? Color.gray : Color.white;

        btnGift.enabled = bEnableGift;
    }

    private void UpdateBtns(Friend pFriend)
    {
        // Clearing first makes each OnUpdate call replace the handlers bound to the previous
        // friend instead of adding to them.
        btnGift.onClick.RemoveAllListeners();
        btnGift.onClick.AddListener(() => SendGift(pFriend.user_seq));

        btnAction.onClick.RemoveAllListeners();
        btnAction.onClick.AddListener(()=> 
        { 
            // bRemoveMode is read at click time, so a later UpdateRemoveMode changes the behaviour
            // without rebinding.
            if (bRemoveMode)
            {
                OnRemove(pFriend.user_seq);
            }
            else
            {
                OnDetail(pFriend);
            }
        });

        btnMemo.onClick.RemoveAllListeners();
        btnMemo.onClick.AddListener(OnFriendMemo);

        inputMemo.Hint = NetTable.GetUITxt("friend_memo_notice");
        inputMemo.SetCompleteTextListenner((msg) => { OnInputCompleteText(msg, pFriend.user_seq); });
    }

    private void OnInputCompleteText(string pMsg, long pSeq)
    {
        // Undoes the enabling done in OnFriendMemo; every path ends in UpdateMemoInfo, so rejected
        // input is replaced by the stored memo.
        inputMemo.enabled = false;

        if (pMsg == null || pMsg.Trim().Length == 0 ||
            pMsg == "")
        {
            UISceneController.Instance.AlertBox(AlertBox.AlertParam.alertParam_confirm_700_400.SetContentsByUIKey("common_taxt_null"));
            UpdateMemoInfo(pSeq);
            return;
        }

        if (FilterHelper.IsBanword(pMsg, FilterHelper.FilterType.CHAT))
        {
            var param = new AlertBox.AlertParam(AlertBox.AlertType.CONFIRM, new Vector2(700.0f, 400),
                                                                NetTable.GetUITxt("creat_char_fail_01"),
                                                                32, "message_btn_confirm",
                                                                "message_btn_cancel", string.Empty, string.Empty);
            UISceneController.Instance.AlertBox(param);
            UpdateMemoInfo(pSeq);
            return;
        }

        GameConfiguration.Instance.SaveFriendMemo(pSeq, pMsg);
        UpdateMemoInfo(pSeq);
    }

    private void UpdateMemoInfo(long pSeq)
    {
        var memo = GameConfiguration.Instance.GetFriendMemo(pSeq);
        bool isEmpty = string.IsNullOrEmpty(memo);

        inputMemo.text = memo;
        txtEdit.text = !isEmpty ? NetTable.GetUITxt("friend_formal") : NetTable.GetUITxt("friend_memo");
    }

    private void SendGift(long userSeq)
    {
        if (onSendGiftCallback != null)
        {
            onSendGiftCallback(userSeq);
        }
    }

    private void OnDetail(Friend pFriend)
    {
        if (onDetailCallback != null)
        {
            onDetailCallback(pFriend);
        }
    }


    private void OnRemove(long userSeq)
    {
        if (!bRemoveMode)
            return;

        // Deselecting is always allowed; a new selection needs IsRemoveSelectAble to agree, and a
        // refusal leaves state and overlay unchanged.
        if (!bRemoveSelect && false == IsRemoveSelectAble())
            return;

        bRemoveSelect = !bRemoveSelect;
        // An unselected row clicked with permission becomes selected, its overlay hides, and the
        // callback receives true with the user's seq.
        objDimmed.SetActive(bRemoveMode && !bRemoveSelect);

        if (onRemoveCallback != null)
        {
            onRemoveCallback(bRemoveSelect, userSeq);
        }
    }

    private void OnFriendMemo()
    {
        // Enables the field, focuses it through the EventSystem and calls its click handler with
        // no event data to start editing.
        inputMemo.enabled = true;
        EventSystem.current.SetSelectedGameObject(inputMemo.gameObject);
        inputMemo.OnPointerClick(null);
    }
}
