/*
 * Fills one friend row from a Friend record: nickname decoration, level, name, last-login text,
 * shortened self-introduction, avatar thumbnail, grade icon and emoticon. It then wires the visit
 * button to report that friend's user_seq through the callback passed to OnUpdate.
 */
using GameLib;
using static GameLib.NetData;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class GardenFriendSlot : UIBehaviour
{
    #region ---- interface

    private MainUIGarden.OnVisitFriendCallback onVisitCallback;

    public Gradation gradationNickName;
    public AvatarThumb avatarThumb;
    public Text txtLv;
    public Text txtName;
    public Text txtLastLogin;
    public Text txtMent;
    public Image imgGrade;
    public Image imgEmot;

    public Button btnVisit;

    public void OnUpdate(Friend pFriend, MainUIGarden.OnVisitFriendCallback pCallback)
    {
        onVisitCallback = pCallback;

        gradationNickName.Init(pFriend.deco, null);
        UpdateText(pFriend.nickname, pFriend.lvl, pFriend.last_con, pFriend.ment);
        UpdateAvatarThumb(pFriend.sex, pFriend.costume.f, pFriend.costume.w, pFriend.photo);
        UpdateDancerGrade(pFriend.grade);
        UpdateEmoticon(pFriend.costume.e);
        UpdateBtns(pFriend);
    }

    #endregion

    #region ---- ui
    private void UpdateText(string nickName, int lv, int lastLogin, string ment)
    {
        // 마지막 접속시간
        int min = lastLogin;

        // lastLogin is taken as minutes. hour receives whole days of 1440 minutes, and day
        // receives the remaining whole hours. For 1500: hour=1, min=60, day=1, min=0, so the
        // lastconnect1 text shows 1. For 130: hour=0, day=2, min=10, so the lastconnect2 text
        // shows 2.
        int hour = min / 1440;
        min -= (hour * 1440);

        int day = min / 60;
        min -= (day * 60);

        string lastconn;
        // Only the largest nonzero unit is shown; the leftover minutes are used only when both
        // hour and day are zero.
        if (hour > 0)
        {
            lastconn = string.Format(NetTable.GetUITxt("friend_list_lastconnect1"), hour);
        }
        else if (day > 0)
        {
            lastconn = string.Format(NetTable.GetUITxt("friend_list_lastconnect2"), day);
        }
        else
        {
            lastconn = string.Format(NetTable.GetUITxt("friend_list_lastconnect3"), min);
        }
        txtLastLogin.text = lastconn;

        txtLv.text = string.Format(NetTable.GetUITxt("common_level"), lv);
        txtName.text = nickName;

        // 자기소개
        if (ment != null && ment.Length > 20)
        {
            ment = ment.Remove(20);
            ment += "...";
        }

        if (string.IsNullOrEmpty(ment))
        {
            ment = NetTable.GetUITxt("enter_info");
        }
        txtMent.text = ment;
    }

    private void UpdateAvatarThumb(string gender, string faceID, string hairID, Photo photo)
    {
        avatarThumb.SetData(gender, hairID, faceID, photo, false);
    }

    private void UpdateEmoticon(string pEmotID)
    {
        EmoticonParam param = NetTable.GetEmoticonParamKey(pEmotID);
        // A missing emoticon entry or a missing image leaves the current sprite in place.
        if (param != null && imgEmot != null)
        {
            imgEmot.sprite = ResourceManager.LoadSpriteICO(UIHelper.GetIconPath(UIHelper.ICO.emoticon, param.value));
        }
    }

    private void UpdateDancerGrade(int grade)
    {
        string iconPath = UIHelper.GetIconPath(UIHelper.ICO.dancergrade, grade.ToString());
        imgGrade.sprite = ResourceManager.LoadSpriteICO(iconPath);
    }
    #endregion

    #region ---- initialze
    private void UpdateBtns(Friend pFriend)
    {
        // Clearing first keeps repeated OnUpdate calls from stacking listeners. The lambda reads
        // onVisitCallback at click time, so the latest callback is used.
        btnVisit.onClick.RemoveAllListeners();
        btnVisit.onClick.AddListener(() =>
            {
                if(onVisitCallback != null)
                {
                    onVisitCallback(pFriend.user_seq);
                }
            });
    }
    #endregion
}
