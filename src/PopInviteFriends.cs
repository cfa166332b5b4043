/*
 * A popup whose buttons either close it or ask the native plugin controller to invite friends; the
 * listeners are rebound on every OnEnter.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using GameLib;

/// <summary>
/// Popup invite friends.
/// </summary>
public class PopInviteFriends : UIBasePopup {

    public Button btnKakao;
    public Button btnLine;
    public Button btnClose;

    public override void OnEnter() {
        SetBtns();
    }

    private void SetBtns() {
        btnClose.onClick.RemoveAllListeners();
        btnClose.onClick.AddListener(
            () => {
                SingletonWithMono<PopupManager>.Instance.ClosePopup();
            }
        );

        // Removing old listeners first keeps one invite request per tap after the popup is entered
        // again.
        btnKakao.onClick.RemoveAllListeners();
        btnKakao.onClick.AddListener(
            () => {
                SingletonWithMono<NPluginController>.Instance.InviteFriends();
            }
        );
    }
}
