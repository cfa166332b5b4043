/*
 * Shows one connected user in a friends list, storing the passed info in userInfo and drawing
 * either a loading state or the user's nickname, level, grade icon, relation icon and avatar
 * thumbnail. Missing details are fetched through the info callback by user sequence, and the join
 * button passes the same sequence to the play-with callback.
 */
using System;

using UnityEngine;
using UnityEngine.UI;

using GameLib;

public class ItemPvpConnectPeer : ScrollItem
{
    private PVPConnectFriends.OnRequestInfoCallback onReqInfoCallback;
    private PVPConnectFriends.OnRequestPlayWithCallback onPlayWithCallback;

    public Gradation gradationNickName;
    public GameObject objActivate;
    public GameObject objLoading;
	public AvatarThumb avatarThumb;
    public Text	txtLv;
    public Text	txtNick;
    public Image imgGrade;
    public Image imgRelation;
    public Button btnJoin;

    public void SetReqInfoListener(PVPConnectFriends.OnRequestInfoCallback pCallback)
    {
        onReqInfoCallback = pCallback;
    }

    public void SetPlayWithListener(PVPConnectFriends.OnRequestPlayWithCallback pCallback)
    {
        onPlayWithCallback = pCallback;
    }

    public PVPLobby_NetHandler.ConnectUserInfo userInfo;
    public void OnUpdate(PVPLobby_NetHandler.ConnectUserInfo pUserInfo, Sprite pSprRelation) {
        userInfo = pUserInfo;

        // Info is requested until the row has a name (each answer refreshes every row, which asked
        // again at once without end), and the row shows a loading state until name,
        // gender, level and grade have all arrived.
        if (onReqInfoCallback != null && string.IsNullOrEmpty(userInfo.nickName))
            onReqInfoCallback(userInfo.userSeq);
        
        // A level or grade of zero counts as not loaded, just like an empty name or gender.
        bool hasInfo = !string.IsNullOrEmpty(userInfo.nickName) && !string.IsNullOrEmpty(userInfo.gender) && userInfo.lvl > 0 && userInfo.grade > 0;
        objLoading.SetActive(!hasInfo);
        objActivate.SetActive(hasInfo);

        if (hasInfo)
        {
            gradationNickName.Init(pUserInfo.deco_nick);

            txtNick.text = userInfo.nickName;
            txtLv.text = string.Format(NetTable.GetUITxt("common_level"), userInfo.lvl);
            imgGrade.sprite = ResourceManager.LoadSpriteICO(UIHelper.GetIconPath(UIHelper.ICO.dancergrade, userInfo.grade.ToString()));
            imgRelation.sprite = pSprRelation;
			// The photo is marked for use only when its use value is "y".
			avatarThumb.SetData(userInfo.gender, userInfo.hair, userInfo.face, userInfo.photo.url, userInfo.photo.use.Equals("y"));

			// Join is rebound only when info is complete, and the listener reads userInfo at click
			// time, so it uses the row's latest data.
			btnJoin.onClick.RemoveAllListeners();
			btnJoin.onClick.AddListener(()=>{
				if(onPlayWithCallback != null){
					onPlayWithCallback(userInfo.userSeq);
				}
			});
        }

    }
}
