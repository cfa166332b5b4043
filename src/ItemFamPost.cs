/*
 * Fills one message-board row from a FamBoardPost with its background, post text, poster's grade
 * icon, level, nickname, avatar, nickname decoration and rank ribbon. OnUpdate drives the refresh.
 * The delete button's click passes the post's post_seq to the callback stored by
 * SetRemovePostListener, which is read at click time, so it may be registered before or after
 * OnUpdate.
 */
using GameLib;
using UnityEngine;
using UnityEngine.UI;

public class ItemFamPost : ScrollItem
{
    private PopFamMessageBoard.OnRemovePostCallback onRemovePostCallback;

    public Gradation gradationNickName;

    public Image imgBg;
    public Image imgGrade;
    public Image imgRibbon;
    public Text txtLv;
    public Text txtName;
    public Text txtPost;
    public Text txtRibbon;
    public Button btnDelete;
    public AvatarThumb avatarThumb;

    public void SetRemovePostListener(PopFamMessageBoard.OnRemovePostCallback pCallback)
    {
        onRemovePostCallback = pCallback;
    }

    public void OnUpdate(NetData.FamBoardPost pPost, Sprite pSprBg, bool pIsDeleteAble)
    {
        imgBg.sprite = pSprBg;

        txtPost.text = pPost.content;
        UpdateUserInfo(pPost);
        btnDelete.gameObject.SetActive(pIsDeleteAble);

        if (true == pIsDeleteAble)
        {
            // Rows are reused, so old listeners are cleared first; otherwise one click would
            // request removal of every post this row has shown.
            btnDelete.onClick.RemoveAllListeners();
            btnDelete.onClick.AddListener(() =>
            {
                if (null != onRemovePostCallback)
                    onRemovePostCallback.Invoke(pPost.post_seq);
            });
        }
    }

    private void UpdateUserInfo(NetData.FamBoardPost pPost)
    {
        string path = UIHelper.GetIconPath(UIHelper.ICO.dancergrade, pPost.grade.ToString());

        imgGrade.sprite = ResourceManager.LoadSpriteICO(path);
        txtLv.text = string.Format(NetTable.GetUITxt("common_level"), pPost.lvl);
        txtName.text = pPost.nickname;
        avatarThumb.SetData(pPost.sex, pPost.w, pPost.f, pPost.photo);
        gradationNickName.Init(pPost.deco);

        UpdateRibbonText(pPost.auth);

        // Values below 8 show the ribbon image: auth 1 gets image and text, auth 5 an image with
        // empty text, auth 8 or more no image.
        bool hasAuth = 8 > pPost.auth;

        imgRibbon.gameObject.SetActive((hasAuth));

        if (true == hasAuth)
            imgRibbon.sprite = SprRefer.Instance.GetFamAuthSprite(pPost.auth);
    }

    private void UpdateRibbonText(int auth)
    {
        switch (auth)
        {
            case 0:
                txtRibbon.text = NetTable.GetUITxt("fam_info_master_rb");
                break;

            case 1:
                txtRibbon.text = NetTable.GetUITxt("fam_info_second_master_rb");
                break;

            case 2:
                txtRibbon.text = NetTable.GetUITxt("fam_info_three_master_rb");
                break;

            // Only auth 0, 1 and 2 have ribbon text; any other value blanks it so a reused row
            // drops the old label.
            default:
                txtRibbon.text = string.Empty;
                break;
        }
    }
}
