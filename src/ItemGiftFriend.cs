/*
 * Fills one gift-friend row with the friend's grade icon, level, nickname and avatar, plus the
 * background sprite the caller picked.
 */
using UnityEngine;
using UnityEngine.UI;
using GameLib;

public class ItemGiftFriend : ScrollItem {
    public Text txtNick;
    public Text txtLevel;
    public Image imgBg;
    public Image imgGrade;
    public Button btnGift;
    public AvatarThumb avatarThumb;

    public void OnUpdate(NetData.Friend pFriend, Sprite pBgSprite, MainUIMagicCard.OnGiftFriendCallback pCallback)
    {
        // Listeners are cleared before adding, because the row may be refilled. The lambda
        // captures pFriend, so a click sends this friend's seq and nickname.
        btnGift.onClick.RemoveAllListeners();
        btnGift.onClick.AddListener(()=>
        {
            if(null != pCallback)
            {
                pCallback(pFriend.user_seq, pFriend.nickname);
            }            
        });

        imgBg.sprite = pBgSprite;
        imgGrade.sprite = ResourceManager.LoadSpriteICO(UIHelper.GetIconPath(UIHelper.ICO.dancergrade, pFriend.grade.ToString()));
        txtLevel.text = string.Format(NetTable.GetUITxt("common_level"), pFriend.lvl);
        txtNick.text = pFriend.nickname;

        avatarThumb.SetData(pFriend.sex, pFriend.costume.w, pFriend.costume.f, pFriend.photo);
    }
}
