/*
 * Shows one friend in a gift-recipient list with avatar, grade icon, level and nickname. Pressing
 * Send passes that friend's user_seq and nickname to the callback stored by SetListenner, and a
 * null callback makes the button do nothing.
 */
using System;

using GameLib;
using UnityEngine;
using UnityEngine.UI;

using Random = UnityEngine.Random;

public class ItemGiftPeer : ScrollItem
{
    public AvatarThumb thumb;
    public Image grade;
    public Text txtLev;
    public Text txtNick;
    public Button btnSend;

    private UIStoreGiftPop.OnCallBackGiftUser _callback;

    public void SetListenner(UIStoreGiftPop.OnCallBackGiftUser pCallback)
    {
        _callback = pCallback;
    }

    public void OnUpdate(NetData.Friend pData)
    {
        thumb.SetData(pData.GetGender(), pData.GetConstumeHair(), pData.GetConstumeFace());
        grade.sprite = ResourceManager.LoadSpriteICO(UIHelper.GetIconPath(UIHelper.ICO.dancergrade, pData.GetGrade().ToString()));
        txtLev.text = string.Format(NetTable.GetUITxt("myinfo_level"), pData.GetLevel());
        txtNick.text = pData.GetNickname();

        // Removing old listeners leaves one handler per OnUpdate, so a click reports only the
        // latest friend.
        btnSend.onClick.RemoveAllListeners();
        btnSend.onClick.AddListener(() =>
        {
            if (_callback != null)
            {
                _callback(pData.user_seq, pData.GetNickname());
            }
        });
    }
}
