/*
 * Renders one candidate in the couple request list: level, nickname with its gradation decoration,
 * avatar thumbnail and dancer grade icon. Two buttons pass the shown friend to the callbacks
 * stored by SetCallback. One sends the request and the other opens the user detail popup. The
 * callbacks are stored apart from OnUpdate, so they stay in place when the item is refilled with
 * another friend.
 */
using UnityEngine;
using GameLib;
using UnityEngine.UI;

using System;
public class ItemCoupleRequest : ScrollItem
{
	// delegate, event
	private MainUICouple.OnCoupleReqAcceptCallback onCoupleRequestCallback;
	private MainUICouple.OnOpenPopupUserDetailCallback onOpenPopupUserDetailCallback;
    
	// public, protected variables
	public Gradation gradationNickName;
	public Image imgGrade;
	public Text txtLv;
	public Text txtName;
	public Button btnCoupleRequest;
	public Button btnDetail;
	
	public AvatarThumb	avatarThumb;

	// private variables

	// functions
	public void SetCallback(MainUICouple.OnCoupleReqAcceptCallback coupleRequestCallback, MainUICouple.OnOpenPopupUserDetailCallback openPopupUserDetailCallback)
	{
		onCoupleRequestCallback = coupleRequestCallback;
		onOpenPopupUserDetailCallback = openPopupUserDetailCallback;
	}
	
    public void OnUpdate(NetData.Friend pFriend)
    {
		UpdateText(pFriend.nickname, pFriend.lvl);
		UpdateAvatarThumb(pFriend.sex, pFriend.costume.f, pFriend.costume.w, pFriend.photo);
		UpdateDancerGrade(pFriend.grade);
		gradationNickName.Init(pFriend.deco);
		UpdateButton(pFriend);
    }
    
    private void UpdateAvatarThumb(string gender, string faceID, string hairID, NetData.Photo photo)
    {
		avatarThumb.SetData(gender, hairID, faceID, photo, false);
    }
    
    private void UpdateDancerGrade(int grade)
    {
        // The grade is passed as its decimal string to build the icon path.
        string gradPath = UIHelper.GetIconPath(UIHelper.ICO.dancergrade, grade.ToString());
        imgGrade.sprite = ResourceManager.LoadSpriteICO(gradPath);
    }
    
    private void UpdateText(string nickName, int lv)
    {
        // The localized common_level text is used as a format string that receives lv.
        txtLv.text = String.Format(NetTable.GetUITxt("common_level"), lv);
        txtName.text = nickName;
    }
    
    private void UpdateButton(NetData.Friend pFriend)
    {
		// Clearing first stops a refilled item from also firing for the friend it showed before.
		btnCoupleRequest.onClick.RemoveAllListeners();
		btnCoupleRequest.onClick.AddListener(() => OnCoupleRequestCallback(pFriend));
        btnDetail.onClick.RemoveAllListeners();
		btnDetail.onClick.AddListener(() => OnOpenPopupUserDetailCallback(pFriend));
    }
	
	/// <summary>
	/// The null check lets the buttons be clicked before SetCallback without an error.
	/// </summary>
	private void OnCoupleRequestCallback(NetData.Friend pFriend)
	{
        if(onCoupleRequestCallback != null)
            onCoupleRequestCallback(pFriend);
	}
	
	private void OnOpenPopupUserDetailCallback(NetData.Friend pFriend)
	{
        if(onOpenPopupUserDetailCallback != null)
            onOpenPopupUserDetailCallback(pFriend);
	}
}
