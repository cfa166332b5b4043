/*
 * Shows a list of friends who can receive a gift. One of two init methods stores the caller's pick
 * and close callbacks, switches between the friend list and an empty-state object, and gives the
 * grid a condition plus ShowConfirmMsg. Leaving the popup fires the close callback, then clears
 * both callbacks.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using GameLib;

/// <summary>
/// Popup gift friend.
/// </summary>
public class PopGiftFriend : UIBasePopup {

    public delegate void OnGiftFriendCallback(long pUserSeq, string pUserNick);
    private OnGiftFriendCallback onGiftFriendCallback;

    public delegate void OnCloseCallback();
    private OnCloseCallback onCloseCallback;

    public GameObject objFriend;
    public GameObject objNoFriend;

    public Button btnClose;

    public ExtendScrollGiftFriend grid;

    public override void OnEnter() {

        SetInteraction();
    }

    /// <summary>
    /// The close callback runs before both callbacks are cleared, so a reopened popup cannot fire a
    /// handler from an earlier opening.
    /// </summary>
    public override void OnLeave() {
        if(onCloseCallback != null) {
            onCloseCallback();
        }

        onGiftFriendCallback = null;

        onCloseCallback = null;
        base.OnLeave();
    }

    private void SetInteraction() {
        // Clearing listeners first stops repeated OnEnter calls from stacking duplicate close
        // handlers.
        btnClose.onClick.RemoveAllListeners();
        btnClose.onClick.AddListener(
            () => {
                SingletonWithMono<PopupManager>.Instance.ClosePopup();
            }
        );
    }

    public void InitMagicGachaData(OnGiftFriendCallback pCallback, OnCloseCallback pCloseCallback = null) {
        this.onGiftFriendCallback = pCallback;
        this.onCloseCallback = pCloseCallback;

        // A user has friends if the friend inventory is non-empty or the couple user's sequence is
        // zero or more; no friends with a couple sequence of -1 shows the empty state.
        bool hasFriend = NetManager.invenFriends.Count > 0 || NetManager.coupleUser.user_seq >= 0;
        objFriend.SetActive(hasFriend);
        objNoFriend.SetActive(!hasFriend);

        if(hasFriend) {
            // Passes an empty condition, where InitCostumeData passes the view gender.
            this.grid.SetCondition(string.Empty, ShowConfirmMsg);
        }
    }

    public void InitCostumeData(string pViewGender, OnGiftFriendCallback pCallback, OnCloseCallback pCloseCallback = null) {
        this.onGiftFriendCallback = pCallback;
        this.onCloseCallback = pCloseCallback;

        bool hasFriend = NetManager.invenFriends.Count > 0 || NetManager.coupleUser.user_seq >= 0;

        objFriend.SetActive(hasFriend);
        objNoFriend.SetActive(!hasFriend);

        if(hasFriend) {
            this.grid.SetCondition(pViewGender, ShowConfirmMsg);
        }
    }

    private void ShowConfirmMsg(long pSeq, string pNick) {
        // Without a stored pick callback, grid selections are ignored.
        if(onGiftFriendCallback != null) {
            onGiftFriendCallback(pSeq, pNick);
        }
    }
}
