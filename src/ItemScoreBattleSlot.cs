/*
 * Fills one score battle ranking row from a ranking entry and routes its detail button to a
 * caller-supplied callback with that entry's user_seq.
 */
using GameLib;
using static GameLib.NetData;
using UnityEngine;
using UnityEngine.UI;

public class ItemScoreBattleSlot : ScrollItem {
    private MainUIScoreBattle.OnDetailCallback onDetailCallBack;
    public Gradation gradationNickName;
    public Image imgRank;
    public Image imgGrade;
    public Text txtLevel;
    public Text txtNickName;
    public Text txtPoint;
    public Text txtRank;
    public Button btnDetail;
    public AvatarThumb avatarThumb;

    public void OnUpdate(ScoreBattleRankers.Ranking rankData, Sprite sprRank, MainUIScoreBattle.OnDetailCallback callback) {
        // A null rank sprite switches the row to a formatted text rank, so the image shows only
        // when a sprite is given.
        bool _isText = sprRank == null;
        txtRank.gameObject.SetActive(_isText);
        imgRank.gameObject.SetActive(!_isText);
        if (_isText) {
            txtRank.text = string.Format(NetTable.GetUITxt("ranking_placing1"), rankData.rank);
        } else {
            imgRank.sprite = sprRank;
        }
        string _path = UIHelper.GetIconPath(UIHelper.ICO.dancergrade, rankData.grade.ToString());
        imgGrade.sprite = ResourceManager.LoadSpriteICO(_path);
        gradationNickName.Init(rankData.deco);
        txtLevel.text = string.Format(NetTable.GetUITxt("common_level"), rankData.lvl);
        txtNickName.text = rankData.nickname;
        txtPoint.text = string.Format(NetTable.GetUITxt("scorebattle_score"), rankData.score);
        btnDetail.onClick.RemoveAllListeners();
        // The handler reads onDetailCallBack when clicked, not when added, so assigning it just
        // below still takes effect; each OnUpdate replaces both handler and callback.
        btnDetail.onClick.AddListener(() => {
            if (onDetailCallBack != null) {
                onDetailCallBack(rankData.user_seq);
            }
        });
        this.onDetailCallBack = callback;

        avatarThumb.SetData(rankData.sex, rankData.w, rankData.f, rankData.photo);
    }
}
