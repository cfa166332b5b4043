/*
 * Draws one row of a nice-ranking list in either a ranker layout or a fan layout. OnUpdateRanker
 * and OnUpdateFan each apply the nickname decoration and switch the layout with UpdateSlotSize.
 * Both then fill the shared grade, level, name and avatar through UpdateBaseInfo before filling
 * their own section. The detail and gift callbacks are read only when a button is clicked, so the
 * listener setters may run before or after an update. Each update clears the old button listeners,
 * so a row updated for another user no longer fires for the previous one.
 */
using UnityEngine;
using GameLib;
using static GameLib.NetData;
using UnityEngine.UI;

public class ItemNiceUser : ScrollItem
{
    private MainUINiceRank.OnReqDetailCallback onDetailCallback;
    private ExtendScrollNiceUser.OnGiftUserCallback onGiftCallback;
    /// <summary>
    /// Each array holds two entries: index 0 for the ranker layout and index 1 for the fan layout,
    /// as chosen in UpdateSlotSize.
    /// </summary>
    [SerializeField] private Vector2[] slotSize;
    [SerializeField] private Vector2[] baseInfoPos;

    public Button btnGift;
    public Button btnUserInfo;

    public RectTransform rtBaseInfo;
    public RectTransform rtSlot;

    public GameObject objRankInfo;
    public GameObject objFanInfo;

    public AvatarThumb avatarThumb;
    public Image imgGrade;
    public Image imgRank;
    public Image icoGift;
    public Text txtRank;
    public Text txtLv;
    public Text txtName;
    public Text txtNiceCnt;
    public Text txtTotalVote;

    public Gradation gradationNickName;

    public void SetDetailListener(MainUINiceRank.OnReqDetailCallback pCallback)
    {
        onDetailCallback = pCallback;
    }

    public void SetGiftListener(ExtendScrollNiceUser.OnGiftUserCallback pCallback)
    {
        onGiftCallback = pCallback;
    }

    public void OnUpdateFan(InQueryNiceFans.NiceFan pFan)
    {
        gradationNickName.Init(pFan.deco, null);

        UpdateSlotSize(false);
        UpdateBaseInfo(pFan.user_seq, pFan.grade, pFan.lvl, pFan.nickname, pFan.sex, pFan.w, pFan.f, pFan.photo);
        // Gifting counts as enabled only when enable_fs equals "y" exactly; any other value,
        // including "Y", turns it off.
        UpdateFanInfo(pFan.nice, pFan.user_seq, pFan.nickname, pFan.enable_fs.Equals("y"), pFan.today_nice);
    }

    public void OnUpdateRanker(InQueryNiceRanking.NiceRank pRanker)
    {
        gradationNickName.Init(pRanker.deco, null);

        UpdateSlotSize(true);
        UpdateBaseInfo(pRanker.user_seq, pRanker.grade, pRanker.lvl, pRanker.nickname, pRanker.sex, pRanker.w, pRanker.f, pRanker.photo);
        UpdateRankerInfo(pRanker.rank, pRanker.nice);
    }

    private void UpdateSlotSize(bool pIsRank)
    {
        objRankInfo.SetActive(pIsRank);

        int index = pIsRank ? 0 : 1;
        objFanInfo.SetActive(!pIsRank);
        rtBaseInfo.anchoredPosition = baseInfoPos[index];
        rtSlot.sizeDelta = slotSize[index];
    }

    private void UpdateBaseInfo(long pSeq, int pGrade, int pLv, string pNick, string pGender, string pW, string pF, Photo pPhoto)
    {
        string path = UIHelper.GetIconPath(UIHelper.ICO.dancergrade, pGrade.ToString());
        imgGrade.sprite = ResourceManager.LoadSpriteICO(path);
        txtLv.text = string.Format(NetTable.GetUITxt("common_level"), pLv);
        txtName.text = pNick;
        avatarThumb.SetData(pGender, pW, pF, pPhoto, false);

        btnUserInfo.onClick.RemoveAllListeners();
        // The lambda captures pSeq, so a click reports the user from the most recent update.
        btnUserInfo.onClick.AddListener(() =>
        {
            if (onDetailCallback != null)
                onDetailCallback(pSeq);
        });
    }

    private void UpdateRankerInfo(int pRank, long pNiceCnt)
    {
        // Ranks up to 3 get a medal sprite at index rank - 1, so rank 1 uses sprite 0 and rank 3
        // uses sprite 2. Rank 4 and below show the localized rank text instead.
        bool bOverThird = pRank <= 3;
        imgRank.gameObject.SetActive(bOverThird);
        txtRank.gameObject.SetActive(!bOverThird);
        if (bOverThird)
        {
            imgRank.sprite = SprRefer.Instance.GetRankSprite(pRank - 1);
        }
        else
        {
            txtRank.text = string.Format(NetTable.GetUITxt("wonderful_rank"), pRank);
        }

        // The count is capped before formatting, so 1,234,567,890 is displayed as 999,999,999.
        if (pNiceCnt >= 999999999)
            pNiceCnt = 999999999;
        
        txtNiceCnt.text = UIHelper.GetType_CntStr(pNiceCnt, true, false);
    }

    private void UpdateFanInfo(int pVoteCnt, long pUserSeq, string pUserNick, bool pEnableFs, int pTodayVote)
    {
        // When enabled, the gift button uses background 0 and a white icon. When disabled, it uses
        // the gray background and a gray icon.
        btnGift.GetComponent<Image>().sprite = SprRefer.Instance.GetButtonBg((pEnableFs)? 0 : SprRefer.BUTTON_BG.GRAY);
        icoGift.color = (!pEnableFs) ? Color.gray : Color.white;

        btnGift.onClick.RemoveAllListeners();
        btnGift.onClick.AddListener(() =>
        {
            if (onGiftCallback != null)
                onGiftCallback(pUserSeq, pUserNick);
        });

        if (pVoteCnt >= 999999999)
            pVoteCnt = 999999999;

        // The vote total goes through the same formatter as the ranker count, but with different
        // flags and with today's votes as an extra argument.
        txtTotalVote.text = UIHelper.GetType_CntStr(pVoteCnt, false, true, pTodayVote);
        // Turning off the Button component blocks clicks, while the listener added above stays
        // attached.
        btnGift.enabled = pEnableFs;
    }
}
