using UnityEngine;
using UnityEngine.UI;
using static GameLib.NetData;
using GameLib;

public class ItemFashionRank : ScrollItem
{
    public Gradation gradationNickName;

    public Image imgRank;
    public Image imgGrade;
    public Text txtLevel;
    public Text txtNickName;
    public Text txtVote;
    public Button btnDetail;
    public AvatarThumb avatarThumb;
    public Text txtRank;

    public void OnUpdate(FashionRanker.RankerInfo rankData, Sprite sprRank, ElementFashionAudition.OnDetailCallback pCallback)
    {
        bool bTopRank = (sprRank == null);
        txtRank.gameObject.SetActive(bTopRank);
        imgRank.gameObject.SetActive(!bTopRank);

        if(bTopRank == true)
        {
            txtRank.text = string.Format(NetTable.GetUITxt("ranking_placing1"), rankData.rank);
        }
        else
        {
            imgRank.sprite = sprRank;
        }

        string sGradeSpr = UIHelper.GetIconPath(UIHelper.ICO.dancergrade, rankData.grade.ToString());
        imgGrade.sprite = ResourceManager.LoadSpriteICO(sGradeSpr);

        // Clearing first keeps a reused row from also firing the callbacks of earlier data;
        // without it, each update would stack another listener.
        btnDetail.onClick.RemoveAllListeners();
        btnDetail.onClick.AddListener(() =>
        {
            // The callback and rankData are captured at this call, and a null callback makes the
            // click do nothing.
            if (pCallback != null)
                pCallback(rankData.user_seq);
        });

        gradationNickName.Init(rankData.deco);
        avatarThumb.SetData(rankData.sex, rankData.w, rankData.f, rankData.photo, false);
        txtLevel.text = string.Format(NetTable.GetUITxt("common_level"), rankData.lvl);
        txtNickName.text = rankData.nickname;
        // Fills one fashion ranking row from a RankerInfo. A null rank sprite selects a text rank
        // filled from the ranking_placing1 format; any sprite hides the text and shows the image
        // instead. The grade icon is loaded from a path built from rankData.grade, and the detail
        // button is rewired on each call to report rankData.user_seq.
        txtVote.text = string.Format(NetTable.GetUITxt("common_number3"), rankData.fashion);
    }
}
