/*
 * Supplies the world-tournament behaviour that a ranking page drives through IRanking: tab
 * buttons, the detail button, the reward popup, the help guide type and the tip text. The page
 * hands itself over through Ready, which has to run before OnOpenRankingList reports an error or
 * OnOpenSubButton runs, since both use pageRanking. The selected tab is held in nowTab. Tab clicks
 * change it through UpdateTab, and it is read back as an integer index into the own-rank results
 * and into HideRankers. Tab indices and RankWorldTournament values convert by a plain cast in both
 * directions.
 */
using UnityEngine;
using UnityEngine.UI;

public class MakeWorldTournamentRanking : MonoBehaviour, IRanking
{
    private MainUIRanking pageRanking;
    private GameLib.UIHelper.RankWorldTournament nowTab;
    /// <summary>
    /// Only the button at this index is wired to open the full ranking list.
    /// </summary>
    private readonly int allRankingIdx = 2;

    public bool ActiveNewBadge()
    {
        return false;
    }

    public bool CheckDetail(Button pBtn, int pIdx)
    {
        var retBool = false;
        // For example, pIdx 2 returns true and adds the click listener, while any other index
        // returns false and adds nothing.
        retBool  = pIdx == allRankingIdx;
        if (retBool)
            pBtn.onClick.AddListener(() => OnOpenRankingList());
        return retBool;
    }

    private void OnOpenRankingList()
    {
        // The loader is hidden again inside the callback, on both success and error.
        UISceneController.Instance.TCPLoader(true);
        
        GameLib.NetManager.InQueryTournamentOwnRank((errCode, myInfo) => 
        {
            UISceneController.Instance.TCPLoader(false);
            
            if (errCode == GameLib.NetManager.ErrorCode.NONE)
            {
                UISceneController.Instance.ChangePage(UISceneController.Page.MAIN_PAGE_RANKING_LIST, false, true, false);
                (UISceneController.Instance.current as MainUIRankingList).InitData(GameLib.UIHelper.CheckPage.WORLD_TOURNAMENT, nowTab, myInfo.Count != 0 ? myInfo[GetTabIdx()] : null);
            }
            else
            {
                // Failures are shown through the ranking page, so Ready must have been called
                // first.
                pageRanking.ShowErrCode(errCode);
            }
        });
    }

    public TheGuide.GUIDETYPE CheckHelp()
    {
        return TheGuide.GUIDETYPE.TOURNAMENT;
    }

    public void CheckSubButton(Button pBtn, System.Action pMyRankAction)
    {
        pBtn.GetComponentInChildren<Text>().
             text = GameLib.NetTable.GetUITxt("tourank_reward");
        pBtn.onClick.AddListener(() => OnOpenSubButton(pMyRankAction)
                                 );
    }

    public void CheckTip(Text pText)
    {
        pText.text = GameLib.NetTable.GetUITxt("word_tournament_01");
    }

    public bool CheckTab(Button pBtn, int pIdx, System.Action pUpdateTabAction)
    {
        // GetTypeCnt returns 3, so only indices 0 to 2 are accepted; for example, pIdx 3 returns
        // false and leaves the button unchanged.
        var retBool = pIdx < GetTypeCnt();
        if (!retBool)
            return retBool;

        var pSeason = (GameLib.UIHelper.RankWorldTournament)pIdx;

        pBtn.GetComponentInChildren<Text>().text = GameLib.TournamentHelper.GetWorldRankingString(pSeason);
        pBtn.onClick.AddListener(() => UpdateTab(pSeason, pUpdateTabAction));

        return retBool;
    }

    public void UpdateTab(GameLib.UIHelper.RankWorldTournament pSeason, System.Action pUpdateTabAction, bool enForce = false)
    {
        // Clicking the tab that is already active does nothing unless enForce is set. The page
        // callback runs only after nowTab has been updated.
        if (!enForce && nowTab == pSeason)
            return;

        SetNowSeason(pSeason);
        pUpdateTabAction();
    }

    public void SetNowSeason(GameLib.UIHelper.RankWorldTournament pSeason)
    {
        nowTab = pSeason;
    }

    public GameLib.UIHelper.RankWorldTournament GetNowSeason()
    {
        return nowTab;
    }

    public MainUIRanking.AvatarDataType GetNowAvatarType()
    {
        // gm_fam maps to FAM and gm_couple to COUPLE; every other tab gets NONE.
        if (GetNowSeason() == GameLib.UIHelper.RankWorldTournament.gm_fam)
        {
            return MainUIRanking.AvatarDataType.FAM;
        }
        else if (GetNowSeason() == GameLib.UIHelper.RankWorldTournament.gm_couple)
        {
            return MainUIRanking.AvatarDataType.COUPLE;
        }

        return MainUIRanking.AvatarDataType.NONE;
    }

    public bool IsNowTab(int pIdx)
    {
        return pIdx == (int)GetNowSeason();
    }

    public void SetNowSeason(int pIdx)
    {
        SetNowSeason((GameLib.UIHelper.RankWorldTournament)pIdx);
    }

    public int GetTabIdx(GameLib.UIHelper.RankWorldTournament pSeason)
    {
        return (int)pSeason;
    }

    public int GetTabIdx()
    {
        return GetTabIdx(nowTab);
    }

    /// <summary>
    /// Tab indices already equal enum values, so the index is returned unchanged.
    /// </summary>
    public int GetTabIdx(int pIdx)
    {
        return pIdx;
    }

    public int GetTypeCnt()
    {
        return 3;
    }

    public void OnOpenSubButton(System.Action pMyRankAction)
    {
        // Chairs and the current tab's rankers are hidden while the reward popup is open; the
        // close listener below brings the rankers back.
        for (var i = 0; i < pageRanking.objFamChairs.Length; i++)
        {
            pageRanking.objFamChairs[i].gameObject.SetActive(false);
        }

        pageRanking.HideRankers(GetTabIdx());

        // One list is built per rankAllData entry, holding one costume ID per reward: the male ID
        // when the user is male, the female ID otherwise.
        var imgID = new System.Collections.Generic.List<string>[pageRanking.rankAllData.Count];

        for (var j = 0; j < imgID.Length; j++)
        {
            var data = pageRanking.rankAllData[j].tabRewards;
            imgID[j] = new System.Collections.Generic.List<string>();
            for (var k = 0; k < data.Count; k++)
            {
                var costumeID = GameLib.NetManager.user.GetGender() ==
                                GameLib.AVATAR_GENDER.MALE
                                    ? data[k].costume_id_m
                                    : data[k].costume_id_f;
                imgID[j].Add(costumeID);
            }
        }

        var pop = SingletonWithMono<PopupManager>
            .Instance
            .OpenPopup<PopNiceReward>();
        pop.InitData(GameLib.UIHelper.CheckPage.WORLD_TOURNAMENT, imgID);
        pop.SetCloseListener(() => pageRanking.ShowRankers());
    }
    
    public void Ready(MainUIRanking pPage)
    {
        pageRanking = pPage;
    }
}
