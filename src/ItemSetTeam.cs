/*
 * Fills one selectable row in a team-building scroll list from a Friend record: relation label,
 * emoticon, a shortened status message, avatar, grade icon, level, nickname and social point
 * value. The row's toggle reports Add or Remove through the supplied callback. The callback may
 * refuse the change, and it receives SetSelected so it can drive the deselect overlay.
 */
using GameLib;
using static GameLib.NetData;
using System;
using UnityEngine.UI;

public class ItemSetTeam : ScrollItem
{
	public enum Act
	{
		Add,
		Remove
	}

	/// <summary>
	/// Returns whether the owner accepts the change; the Action&lt;bool&gt; lets the owner update
	/// this row's deselect overlay.
	/// </summary>
	public delegate bool onCallbackSelect(Act act, Friend friend, Action<bool> activateSlot);

	public Gradation gradationNickName;

	public Toggle btn;

	public Image imgDeselect;

	public Image imgGrade;

	public Image imgNoSocial;

	public RawImage textureEmoticon;

	public Text txtLev;

    public Text txtNick;

    public Text txtRelation;

    public Text txtMent;

	public Text txtSocialPoint;

	public AvatarThumb avatarThumb;

	private onCallbackSelect callback;

	public void OnUpdate(Friend friend, onCallbackSelect callback, bool isSelected, bool pisControl)
	{
		// Game friends are checked first; other rows with a non-negative user_seq get the vagabond
		// label, and a negative user_seq marks a helper.
		if (friend.friendship == UIHelper.FriendType.f)
		{
            txtRelation.text = NetTable.GetUITxt("dancinghall_team_gamefriends");
        }
        else if (friend.user_seq >= 0)
        {
            txtRelation.text = NetTable.GetUITxt("dancinghall_team_vagabond");
        }
        else if (friend.user_seq < 0)
        {
            txtRelation.text = NetTable.GetUITxt("story_ready_helper");
        }

        string key = friend.costume.e;
        EmoticonParam emoticonParamKey = NetTable.GetEmoticonParamKey(key);
        textureEmoticon.texture = (emoticonParamKey != null) ? ResourceManager.LoadTextureICO(UIHelper.GetIconPath(UIHelper.ICO.emoticon, emoticonParamKey.value)) : null;

        string text = friend.ment;
        if (string.IsNullOrEmpty(text))
        {
            text = NetTable.GetUITxt("enter_info");
        }
        // Messages longer than 9 characters keep their first 9 and gain "...", so a 12-character
        // message shows as 9 characters plus the ellipsis.
        if (text.Length > 9)
        {
            text = text.Substring(0, 9);
            text += "...";
        }
        txtMent.text = text;

        avatarThumb.SetData(friend.sex, friend.costume.w, friend.costume.f, friend.photo);

        string path = UIHelper.GetIconPath(UIHelper.ICO.dancergrade, friend.grade.ToString());
		imgGrade.sprite = ResourceManager.LoadSpriteICO(path);

        this.callback = callback;
        gradationNickName.Init(friend.deco);
        btn.interactable = pisControl;
		// Old listeners are cleared and isOn is set before the new listener is attached, so
		// restoring the stored selection on a reused row does not invoke the callback.
		btn.onValueChanged.RemoveAllListeners();
        btn.isOn = isSelected;

        btn.onValueChanged.AddListener(delegate (bool result)
        {
            bool accepted = result;
            if (this.callback != null)
            {
                accepted = callback((!result) ? Act.Remove : Act.Add, friend, new Action<bool>(SetSelected));
            }
            // When the owner's answer differs from the toggle's new state, the toggle is turned
            // off.
            if (!accepted.Equals(result))
            {
                btn.isOn = false;
            }
        });
        SetSelected(isSelected);

        txtLev.text = string.Format(NetTable.GetUITxt("myinfo_level"), friend.lvl);

        bool isHelper = friend.user_seq < 0;
		// Helpers whose nickname starts with "npc0" show a looked-up title instead of the raw
		// nickname.
		txtNick.text = ((isHelper && friend.nickname.StartsWith("npc0")) ? NetTable.GetObjTxtTitle(friend.nickname) : friend.nickname);
		imgNoSocial.gameObject.SetActive(isHelper);
		txtSocialPoint.gameObject.SetActive(!isHelper);
		bool isGameFriend = friend.friendship == GameLib.UIHelper.FriendType.f;
		// Non-helpers show a social point value of 4 for game friends and 2 for everyone else;
		// helpers hide it and show imgNoSocial instead.
		if (!isHelper)
		{
			if (isGameFriend)
			{
				txtSocialPoint.text = string.Format(NetTable.GetUITxt("common_number2"), 4);
			}
			else
			{
                txtSocialPoint.text = string.Format(NetTable.GetUITxt("common_number2"), 2);
            }
		}
	}

	public void SetSelected(bool isSelected)
	{
		imgDeselect.gameObject.SetActive(!isSelected);
	}
}
