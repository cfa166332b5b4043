/*
 * Switches a user thumbnail between a placeholder image and the full avatar parts. SetInfo turns
 * the parts on before the base class loads the user data.
 */
using GameLib;
using UnityEngine;
using UnityEngine.UI;

public class DateRoom_UserThume : AvatarThumb
{
	[SerializeField] private Image default_image;
	[SerializeField] private Image imgBG;
	[SerializeField] private Text userName;


	public void HideUserInfo()
	{
		userName.text = string.Empty;

		default_image.enabled = true;
		imgBG.enabled = false;
		imgHair.enabled = false;
		// Hair and face are inherited parts, hidden here so that only the placeholder shows.
		rawFace.enabled = false;
	}

	public void SetInfo(NetData.User pUser)
	{
		userName.text = pUser.nickname;

		default_image.enabled = false;
		imgBG.enabled = true;
		imgHair.enabled = true;
		rawFace.enabled = true;

		SetData(pUser);
	}
}
