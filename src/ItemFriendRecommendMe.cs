/*
 * Fills one recommended-friend row from a FriendRecommend record and passes its add and detail
 * clicks to callbacks set by the owner. OnUpdate fixes the row size, writes level, nickname,
 * quest-complete marker and last-connection text, binds the buttons, then sets the avatar,
 * nickname decoration and grade icon.
 */
using GameLib;
using static GameLib.NetData;
using UnityEngine;
using UnityEngine.UI;

public class ItemFriendRecommendMe : ScrollItem
{
    private MainUIFriends.OnRequestListener      onRequestCallback   = null;
    private MainUIFriends.OnDetailListener       onDetailCallback    = null;


    public Gradation gradationNickName;

    public RectTransform _rectTransform;

    public Image imgGrade = null;

    /// <summary>
    /// Index 0 is the add-button sprite when a request can be sent and index 1 when it cannot, so
    /// at least two entries are needed.
    /// </summary>
    public Sprite[] sprBtn = null;

    public Text txtLv       = null;
    public Text txtNick     = null;
    public Text txtLastCon  = null;

    public Button btnAdd        = null;
    public Button btnDetail     = null;

    public AvatarThumb avatarThumb = null;

    public GameObject objComplete = null;


    public void SetRequestListener(MainUIFriends.OnRequestListener callback)
    {
        onRequestCallback = callback;
    }


    public void SetDetailListener(MainUIFriends.OnDetailListener callback)
    {
        onDetailCallback = callback;
    }


    public void OnUpdate(ElementRecommendReward.RecommendCategory pFindCategory, FriendRecommend pFriend)
    {
        _rectTransform.sizeDelta = new Vector2(555f, 87f);

        UpdateBaseText(pFriend.lvl, pFriend.nickname, pFriend.quest_done);
        UpdateLastConnect(pFriend.last_con);
        UpdateBtns(pFriend);

        avatarThumb.SetData(pFriend.sex, pFriend.costume.w, pFriend.costume.f, pFriend.photo, false);
        gradationNickName.Init(pFriend.deco, null);
        UpdateGrade(pFriend.grade);
    }


    private void UpdateGrade(int grade)
    {
        string iconPath = UIHelper.GetIconPath(UIHelper.ICO.dancergrade, grade.ToString());
        imgGrade.sprite = ResourceManager.LoadSpriteICO(iconPath);
    }


    private void UpdateBaseText(int lv, string nick, string pQuestStatus)
    {
        txtLv.text      = string.Format(NetTable.GetUITxt("common_level"), lv);
        txtNick.text    = nick;
        // The completion marker shows only when quest_done is exactly "y".
        objComplete.SetActive(pQuestStatus.Equals("y"));
    }


    private void UpdateLastConnect(int lastTime)
    {
        // Same split as the friend row: 150 gives hour 2 and day 0, so the hour text shows 2;
        // minutes show only when both are zero.
        int min     = lastTime;
        int hour    = min / 60;
        int day     = hour / 24;

        hour = hour - (day * 24);
        min = min - (hour * 60);

        string pastSince = "";
        if (day > 0)
        {
            pastSince = string.Format( NetTable.GetUITxt("friend_list_lastconnect1"), day );
        }
        else if (hour > 0)
        {
            pastSince = string.Format( NetTable.GetUITxt("friend_list_lastconnect2"), hour );
        }
        else
        {
            pastSince = string.Format( NetTable.GetUITxt("friend_list_lastconnect3"), min );
        }

        txtLastCon.text = pastSince;
    }


    private void UpdateBtns(FriendRecommend pFriend)
    {
        // showBtn is fixed when the handler is bound; when false the button stays clickable but
        // its handler returns at once.
        bool showBtn = pFriend.friendship.ContainEqualss(UIHelper.FriendType.x, UIHelper.FriendType.s);
        
        btnAdd.GetComponent<Image>().sprite = showBtn ? sprBtn[0] : sprBtn[1];

        // Listeners are cleared first so repeated OnUpdate calls replace, rather than stack, the
        // handlers bound to earlier records.
        btnAdd.onClick.RemoveAllListeners();
        btnAdd.onClick.AddListener(()=> 
        {
            if (!showBtn)
                return;

            if (onRequestCallback == null)
                return;

            onRequestCallback(true, pFriend.user_seq, pFriend.nickname);
        });

        btnDetail.onClick.RemoveAllListeners();
        btnDetail.onClick.AddListener(()=> 
        {
            if (onDetailCallback != null)
            {
                onDetailCallback(pFriend);
            }
        });
    }
}
