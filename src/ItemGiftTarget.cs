/*
 * Fills one gift-recipient row with a friend's nickname, avatar and background, and binds the gift
 * button to the given callback.
 */
using UnityEngine;
using UnityEngine.UI;

using GameLib;

using NetData = GameLib.NetData;

public class ItemGiftTarget : ScrollItem
{
    public Text txtNick;
    public Image imgBg;

    public AvatarThumb avatarThumb;

    public Button btnGift;

    public void OnUpdate(Sprite sprBg, NetData.Friend friend,System.Action callback)
    {
        imgBg.sprite = sprBg;

        txtNick.text = friend.nickname;

        //update avatar thumb
        avatarThumb.SetData(friend.sex, friend.costume.w, friend.costume.f, friend.photo, false);

        // Clearing first keeps a reused row from invoking earlier callbacks.
        btnGift.onClick.RemoveAllListeners();
        btnGift.onClick.AddListener(() =>
        {
            if (callback != null)
                callback();
        });
    }
}
