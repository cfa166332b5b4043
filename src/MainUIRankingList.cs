/*
 * Shows a paged ranking list from one of three sources: regular rankings by season and rank type,
 * tournament rankings, or world tournament rankings. The InitData overload the caller uses picks
 * the source. Each overload stores the source in checkPage along with the selection fields,
 * rewires the buttons, fills the player's own-rank panel and forces a request for the All tab.
 * RequestRankList dispatches on checkPage to a network query. Its callback picks the normal,
 * couple or family grid, updates bLastPage and nowPage, and gives the grid OnRequest so it can
 * fetch the neighbouring page after a short loader delay. Detail buttons in the grids open user,
 * couple or family popups through further queries. OnPrevLeave queries top rankers to decide which
 * page to return to.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using static GameLib.UIHelper;
using static GameLib.NetData;
using GameLib;
using UnityEngine.Events;

public class MainUIRankingList : UIBaseState
{
    /// <summary>
    /// Values are cast from the btnCategory index in SetInteraction, so button order in the
    /// inspector must follow All, Friends, My. Friends is the only tab that sends false as the
    /// query flag, and My is the only tab that asks for page 0.
    /// </summary>
    public enum Category
    {
        All,
        Friends,
        My
    };

    /// <summary>
    /// Keys into dicPointColors. Regular lists use ORANGE for sp, BLUE for bp and GREEN for every
    /// other normal type. Tournament normal lists always use BLUE, couple lists PINK and family
    /// lists PURPLE.
    /// </summary>
    private enum POINT_COLOR
    {
        ORANGE,     //SP랭킹 색
        BLUE,       //BP랭킹 색
        GREEN,      //Lv랭킹 색
        PINK,       //커플 색
        PURPLE      //패밀리 색
    };

    public delegate void OnCoupleDetailCallback(long userSeq, long couleSeq);
    public delegate void OnDetailCallback(long userSeq);
    public delegate void OnFamDetailCallback(long pFamSeq);

    /// <summary>
    /// UpdateTabSprite reads btnCategory and objHighLight with the same index, so objHighLight
    /// needs at least as many entries as btnCategory.
    /// </summary>
    public Button[] btnCategory;
    public GameObject[] objHighLight;
    public GameObject objNoList;
    public GameObject objNewReward;
    public Button btnMyInfo;
    public Text txtRanking;
    public Text txtEmptyRank;
    public Text txtVariation;
    public Text txtPointTitle;
    public Text txtPoint;
    public Text txtDesc;
    public Text txtNoList;
    /// <summary>
    /// The three grids sit under objNormalRect, objCoupleRect and objFamRect. ChangeTab hides all
    /// three rects, and a response re-shows only the one matching its result type.
    /// </summary>
    public ExtendScrollRanking normalGrid;
    public ExtendScrollCoupleRanking coupleGrid;
    public ExtendScrollFamRanking famGrid;
    public GameObject objNormalRect;
    public GameObject objCoupleRect;
    public GameObject objFamRect;
    public MainUIRanking pageRanking;
    public Scrollbar itemScrollBar;

    /// <summary>
    /// nowSeason and nowRankType only matter for the RANKING source. nowTournmtType and
    /// nowWorldTournmtType only matter for the two tournament sources. Each InitData overload sets
    /// only its own fields.
    /// </summary>
    private Category nowCategory;
    private RankType nowRankType;
    private RankSeason nowSeason;
    private RankTournament nowTournmtType;
    private RankWorldTournament nowWorldTournmtType;

    /// <summary>
    /// Page number taken from the last response that updated a grid. At 0 (the My tab, or before
    /// any grid update), OnRequest refuses to page.
    /// </summary>
    private int nowPage;

    /// <summary>
    /// True when the grid should open at its first row (tab change or next page). False when paging
    /// backwards, so the grid opens at the last row of the earlier page.
    /// </summary>
    private bool bShowFirstItem;
    /// <summary>
    /// Set when a response comes back with no rows. It blocks further forward paging until
    /// ChangeTab resets it.
    /// </summary>
    private bool bLastPage;

    /// <summary>
    /// Only PopMyRank reads currentSeason and ownRank. Both are empty or null for tournaments,
    /// where the my-info button is hidden.
    /// </summary>
    private string currentSeason;
    private InQueryOwnRank ownRank;
    private CheckPage checkPage;

    private Dictionary<POINT_COLOR, Color32> dicPointColors = new Dictionary<POINT_COLOR, Color32>()
    { 
        { POINT_COLOR.ORANGE, Color.red },  //SP랭킹 색
        { POINT_COLOR.BLUE, Color.blue },    //BP랭킹 색
        { POINT_COLOR.GREEN, Color.green },  //Lv랭킹 색
        { POINT_COLOR.PINK, Color.magenta },    //커플 색
        { POINT_COLOR.PURPLE, new Color32(178,0,255,255)}   //패밀리 색
    };

    /// <summary>
    /// Stops the paging delay coroutine by name when the object is disabled, for example by
    /// OnLeave.
    /// </summary>
    protected override void OnDisable()
    {
        StopCoroutine("WaitForRequest");
    }

    public override void OnEnter()
    {
        gameObject.SetActive(true);
        prevState = pageRanking;
    }

    public override void OnLeave()
    {
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Yields once and ends; this state does no per-frame work.
    /// </summary>
    public override IEnumerator OnUpdate()
    {
        yield return null;
    }

    /// <summary>
    /// Fields must be set before the calls below: UpdateOwnRank reads nowSeason, and the request
    /// fired by ChangeTab reads nowSeason and nowRankType.
    /// </summary>
    public void InitData(CheckPage pPage, RankSeason pSeason, RankType pRankType, string pCurrentSeason, InQueryOwnRank pOwnRank)
    {
        checkPage = pPage;
        nowSeason = pSeason;
        nowRankType = pRankType;
        currentSeason = pCurrentSeason;
        ownRank = pOwnRank;
        // The my-info button is active only for week and season, not for honor.
        SetInteraction(nowSeason != RankSeason.honor);
        // GetRankingTxt gives a format such as "ranking_story_{0}", filled with the season name.
        // For sp and week the UI key becomes "ranking_story_week".
        UpdateBackTxt(GetRankingTxt(), pSeason.ToString());

        string key = nowRankType.ToString();

        InQueryOwnRank.Rank pCurrentRank = ownRank.GetMyRank(key);
        // Week and season pick their own entries; any other season value falls through to the
        // honor entry.
        InQueryOwnRank.OwnRank rank = nowSeason == RankSeason.week ? pCurrentRank.week :
            (nowSeason == RankSeason.season ? pCurrentRank.season : pCurrentRank.honor);

        // Point text uses a per-type key, for example "ranking_page_bp" for bp. The description
        // line is enabled for this source only.
        UpdateOwnRank(rank.rank, rank.pt, rank.prev_rank, "ranking_page_none", "ranking_my_point",
            string.Format("ranking_page_{0}", nowRankType.ToString()), true);
        // The new-reward badge shows when either the season or the week counter on checkNew is
        // above zero.
        UpdateNewBadge(NetManager.checkNew.rank_season > 0 || NetManager.checkNew.rank_week > 0);
        // enforce is true so the request goes out even if nowCategory is already All from an
        // earlier opening.
        ChangeTab(Category.All, true);
    }

    /// <summary>
    /// Tournament source: no previous rank (-1, so the variation text is blank), no description and
    /// no my-info button. user_open uses the "open" UI keys and every other tournament type uses
    /// the "winner" keys.
    /// </summary>
    public void InitData(CheckPage pPage, RankTournament pTourmtRank, OwnTournamentRank pOwnRank)
    {
        checkPage = pPage;
        currentSeason = string.Empty;
        nowTournmtType = pTourmtRank;
        ownRank = null;
        SetInteraction(false);
        // A null format becomes "{0}", so the UI key is the tournament type name itself, for
        // example "user_open".
        UpdateBackTxt(null, pTourmtRank.ToString());

        var isUserType = pTourmtRank == RankTournament.user_open;
        UpdateOwnRank(pOwnRank.rank, pOwnRank.pt, -1, !isUserType ? "tourank_winner_null" : "tourank_open_null",
            !isUserType ? "tourank_winner_me" : "tourank_open_me", !isUserType ? "tourank_winner_mycount" : "tourank_open_mycount", false);
        UpdateNewBadge(false);
        ChangeTab(Category.All, true);
    }


    /// <summary>
    /// World tournament source. The back text comes ready-made from TournamentHelper and goes
    /// through the one-argument overload, so it is not looked up in NetTable here.
    /// </summary>
    public void InitData(CheckPage pPage, RankWorldTournament pWorldTourmtRank, OwnTournamentRank pOwnRank)
    {
        checkPage = pPage;
        currentSeason = string.Empty;
        nowWorldTournmtType = pWorldTourmtRank;
        ownRank = null;
        SetInteraction(false);
        UpdateBackTxt(TournamentHelper.GetWorldRankingString(nowWorldTournmtType));
        UpdateOwnRank(pOwnRank.rank, pOwnRank.pt, -1, "tourank_winner_null", "tourank_winner_me", "tourank_winner_mycount", false);
        UpdateNewBadge(false);
        ChangeTab(Category.All, true);
    }

    /// <summary>
    /// Turns a format and a suffix into a UI key and shows the looked-up text as the back text. A
    /// null or empty format makes pAddText the whole key.
    /// </summary>
    private void UpdateBackTxt(string pStrUiText, string pAddText)
    {
        if (string.IsNullOrEmpty(pStrUiText))
            pStrUiText = "{0}";

        UpdateBackTxt(NetTable.GetUITxt(string.Format(pStrUiText, pAddText)));
    }

    private void UpdateBackTxt(string pText)
    {
        BaseMain<Main>.Instance.UpdateBackText(pText);
    }

    /// <summary>
    /// Format strings for the back-text key by rank type. An unknown type returns empty, so the
    /// season name alone becomes the key.
    /// </summary>
    private string GetRankingTxt()
    {
        switch (nowRankType)
        {
            case RankType.sp:
                return "ranking_story_{0}";
            case RankType.bp:
                return "ranking_dancing_{0}";
            case RankType.exp:
                return "ranking_level_{0}";
            case RankType.cp:
                return "ranking_couple_{0}";
            case RankType.fp:
                return "ranking_fam_{0}";
            default:
                return string.Empty;
        }
    }


    /// <summary>
    /// Listeners are removed before they are added, so calling InitData again does not stack
    /// handlers. pCategory is copied per iteration so that each lambda captures its own index;
    /// capturing i would give every button the final loop value.
    /// </summary>
    private void SetInteraction(bool pOnBtnMyInfo)
    {
        for (int i = 0; i < btnCategory.Length; ++i)
        {
            Category pCategory = (Category)i;

            btnCategory[i].onClick.RemoveAllListeners();
            btnCategory[i].onClick.AddListener(() => ChangeTab(pCategory, false));
        }

        btnMyInfo.onClick.RemoveAllListeners();

        if (pOnBtnMyInfo)
            btnMyInfo.onClick.AddListener(() => OnOpenMyInfo());

        btnMyInfo.gameObject.SetActive(pOnBtnMyInfo);

        normalGrid.SetDetailListener((userSeq) => RequestDetailInfo(userSeq));
        coupleGrid.SetDetailListener((userSeq, coupleSeq) => RequestCoupleDetailInfo(userSeq, coupleSeq));
        // The grid passes the family seq as a number, which is narrowed to int for OnReqFamDetail.
        famGrid.SetDetailListener((famSeq) => OnReqFamDetail((int)famSeq));
    }

    /// <summary>
    /// A rank of 0 means the player is unranked: the rank text is hidden and the empty-rank text is
    /// shown instead. The rank text is still formatted, just not visible.
    /// </summary>
    private void UpdateOwnRank(int pRank, int pPt, int pPrevRank, string pEmptyRankText, string pPtTitleUiText, string pPtUiText, bool pActiveDescText)
    {
        txtRanking.gameObject.SetActive(!(pRank == 0));

        if (pRank == 0)
            txtEmptyRank.text = NetTable.GetUITxt(pEmptyRankText);

        txtEmptyRank.gameObject.SetActive(pRank == 0);
        txtRanking.text = string.Format(NetTable.GetUITxt("ranking_placing1"), pRank);
        txtPointTitle.text = NetTable.GetUITxt(pPtTitleUiText);

        // Honor-season points of 1,000,000,000 or more go through UIHelper.GetType_CntStr. All
        // other points are formatted with the given UI key, which falls back to "{0}" when empty.
        if (nowSeason == RankSeason.honor && pPt >= 1000000000)
        {
            txtPoint.text = UIHelper.GetType_CntStr(pPt, false, false, 0, true);
        }
        else
        {
            if (string.IsNullOrEmpty(pPtUiText))
                pPtUiText = "{0}";

            txtPoint.text = string.Format(NetTable.GetUITxt(pPtUiText), pPt);
        }

        // subRank = previous rank minus current rank, so a positive value means the player
        // climbed. Previous 10 and current 7 gives 3, shown with "ranking_placing2". Previous 5
        // and current 8 gives -3, shown as 3 with "ranking_placing3". No change, or a zero on
        // either side, shows "ranking_my_rank4".
        int subRank = pPrevRank - pRank;
        //가변 수치 값에 따라서 그에 맞는 표현 달라지게
        if (pPrevRank == -1)
            txtVariation.text = string.Empty;
        else if (subRank == 0 || pPrevRank == 0 || pRank == 0)
            txtVariation.text = NetTable.GetUITxt("ranking_my_rank4");
        else
            txtVariation.text = string.Format(NetTable.GetUITxt(subRank > 0 ? "ranking_placing2" : "ranking_placing3"), Mathf.Abs(subRank));

        // Season uses "ranking_notice2"; week and honor use "ranking_notice1". The text is blank
        // when the caller disables the description.
        txtDesc.text = !pActiveDescText ? string.Empty : (nowSeason == RankSeason.season ? NetTable.GetUITxt("ranking_notice2") : NetTable.GetUITxt("ranking_notice1"));
    }

    private void UpdateNewBadge(bool pActiveObjNew)
    {
        objNewReward.SetActive(pActiveObjNew);
    }

    /// <summary>
    /// Clicking the tab that is already selected does nothing unless enforce is set. The no-list
    /// panel and all grid rects are hidden first so a stale list from another tab never stays
    /// visible. My asks for page 0; All and Friends start at page 1.
    /// </summary>
    private void ChangeTab(Category pCategory, bool enforce = false)
    {
        if (nowCategory == pCategory && !enforce)
            return;

        nowCategory = pCategory;

        if (objNoList != null)
            objNoList.SetActive(false);

        if (objNormalRect != null)
            objNormalRect.SetActive(false);

        if (objCoupleRect != null)
            objCoupleRect.SetActive(false);

        if (objFamRect != null)
            objFamRect.SetActive(false);

        RequestRankList(nowCategory == Category.My ? 0 : 1);
        bShowFirstItem = true;
        bLastPage = false;

        UpdateTabSprite();
    }

    /// <summary>
    /// The selected tab gets the blue background and its highlight object; every other tab gets
    /// gray with its highlight off.
    /// </summary>
    private void UpdateTabSprite()
    {
        int currentCategory = (int)nowCategory;
        for (int i = 0; i < btnCategory.Length; ++i)
        {
            bool isSelectedButton = currentCategory == i;
            btnCategory[i].GetComponent<Image>().sprite = SprRefer.Instance.GetButtonBg(isSelectedButton ? SprRefer.BUTTON_BG.BLUE : SprRefer.BUTTON_BG.GRAY);

            objHighLight[i].SetActive(isSelectedButton);
        }
    }

    /// <summary>
    /// Paging callback handed to every grid. Example: on page 3, backwards requests page 2 with
    /// bShowFirstItem false, and forwards requests page 4 unless the last request returned nothing.
    /// Backwards from page 1 is ignored.
    /// </summary>
    private void OnRequest(bool bNextPage)
    {
        if (nowPage == 0)
            return;

        if (bNextPage == false && nowPage > 1)
        {
            bShowFirstItem = false;
            StartCoroutine(WaitForRequest(nowPage - 1));
        }
        else if (bNextPage == true && bLastPage == false)
        {
            bShowFirstItem = true;
            StartCoroutine(WaitForRequest(nowPage + 1));
        }
    }

    /// <summary>
    /// Shows the compute loader for half a second, hides it, then sends the page request.
    /// </summary>
    IEnumerator WaitForRequest(int page)
    {
        UISceneController.Instance.CompueteLoader(true, false);

        yield return WaitSecond.Get(0.5f);

        UISceneController.Instance.CompueteLoader(false, false);

        RequestRankList(page);
    }

    /// <summary>
    /// A checkPage value other than the three listed sends no request.
    /// </summary>
    private void RequestRankList(int reqPage)
    {
        CheckPage pPage = checkPage;
        switch (pPage)
        {
            case CheckPage.RANKING:
                ReqRankList(reqPage);
                break;
            case CheckPage.TOURNAMENT:
                ReqTournamentRankList(reqPage);
                break;
            case CheckPage.WORLD_TOURNAMENT:
                ReqWorldTournamentRankList(reqPage);
                break;
        }
    }

    /// <summary>
    /// The TCP loader is turned off first in the callback, so it also clears on error. The third
    /// query argument is false only for the Friends tab. The callback carries normal, couple and
    /// family results, and the rank type decides which one is read.
    /// </summary>
    private void ReqRankList(int reqPage)
    {
        UISceneController.Instance.TCPLoader(true);

        NetManager.InQueryRank(nowSeason, nowRankType, nowCategory != Category.Friends, reqPage,
            (code, result, cpResult, famResult) =>
            {
                string key;
                Color32 color;
                bool bEmptyRank;

                UISceneController.Instance.TCPLoader(false);

                if (code != NetManager.ErrorCode.OK)
                {
                    ShowErrCode(code);
                    return;
                }

                key = string.Format("ranking_page_{0}", nowRankType);

                switch (nowRankType)
                {
                    case RankType.cp:
                        #region CP
                        // An empty page sets bLastPage and skips the grid update, so the grid
                        // keeps the previous page and nowPage stays put. If page 4 comes back
                        // empty, nowPage stays 3 and forward paging stops.
                        bLastPage = cpResult.ranking_c.Count == 0;
                        // The no-list text only appears when page 0 or 1 is empty; an empty later
                        // page leaves the list as it is.
                        bEmptyRank = reqPage <= 1 && cpResult.ranking_c.Count == 0;

                        // On the My tab (page 0), emptiness is decided by IsNotExistRanking with
                        // the user's seq, not by the row count.
                        if (reqPage == 0)
                            bEmptyRank = cpResult.IsNotExistRanking(NetManager.user.user_seq);

                        UpdateEmptyMent(bEmptyRank);
                        if (!bLastPage)
                            UpdateCoupleGrid(key, dicPointColors[POINT_COLOR.PINK], bEmptyRank, cpResult);
                        #endregion
                        break;
                    case RankType.fp:
                        #region fam
                        bLastPage = famResult.ranking_f.Count == 0;
                        bEmptyRank = reqPage <= 1 && famResult.ranking_f.Count == 0;

                        // Family rankings check the user's family seq, not the user seq.
                        if (reqPage == 0)
                            bEmptyRank = famResult.IsNotExistRanking(NetManager.user.fam_seq);

                        UpdateEmptyMent(bEmptyRank);
                        if (!bLastPage)
                            UpdateFamGrid(key, dicPointColors[POINT_COLOR.PURPLE], bEmptyRank, famResult);
                        #endregion
                        break;
                    default:
                        #region default
                        switch (nowRankType)
                        {
                            case RankType.sp:
                                color = dicPointColors[POINT_COLOR.ORANGE];
                                break;
                            case RankType.bp:
                                color = dicPointColors[POINT_COLOR.BLUE];
                                break;
                            default:
                                color = dicPointColors[POINT_COLOR.GREEN];
                                break;
                        }

                        bLastPage = result.ranking.Count == 0;
                        bEmptyRank = reqPage <= 1 && result.ranking.Count == 0;

                        if (reqPage == 0)
                            bEmptyRank = result.IsNotExistRanking(NetManager.user.user_seq);

                        UpdateEmptyMent(bEmptyRank);
                        if (!bLastPage)
                            UpdateNormalGrid(key, color, bEmptyRank, result);
                        #endregion
                        break;
                }
            });
    }

    /// <summary>
    /// Follows the same flow as ReqRankList, with a fixed point key "tourank_winner_count". It
    /// branches on the tournament type, and normal lists always use BLUE.
    /// </summary>
    private void ReqTournamentRankList(int reqPage)
    {
        UISceneController.Instance.TCPLoader(true);

        NetManager.InQueryTournamentRank(nowTournmtType, nowCategory != Category.Friends, reqPage,
            (code, result, cpResult, famResult) =>
            {
                string key;
                bool bEmptyRank;

                UISceneController.Instance.TCPLoader(false);

                if (code != NetManager.ErrorCode.OK)
                {
                    ShowErrCode(code);
                    return;
                }

                key = "tourank_winner_count";

                switch (nowTournmtType)
                {
                    case RankTournament.gm_couple:
                        #region CP
                        bLastPage = cpResult.ranking_c.Count == 0;

                        bEmptyRank = reqPage <= 1 && cpResult.ranking_c.Count == 0;

                        if (reqPage == 0)
                            bEmptyRank = cpResult.IsNotExistRanking(NetManager.user.user_seq);

                        UpdateEmptyMent(bEmptyRank);
                        if (!bLastPage)
                            UpdateCoupleGrid(key, dicPointColors[POINT_COLOR.PINK], bEmptyRank, cpResult);
                        #endregion
                        break;
                    case RankTournament.gm_fam:
                        #region Fam
                        bLastPage = famResult.ranking_f.Count == 0;

                        bEmptyRank = reqPage <= 1 && famResult.ranking_f.Count == 0;

                        if (reqPage == 0)
                            bEmptyRank = famResult.IsNotExistRanking(NetManager.user.fam_seq);

                        UpdateEmptyMent(bEmptyRank);
                        if (!bLastPage)
                            UpdateFamGrid(key, dicPointColors[POINT_COLOR.PURPLE], bEmptyRank, famResult);
                        #endregion
                        break;
                    default:
                        #region default
                        bLastPage = result.ranking.Count == 0;
                        bEmptyRank = reqPage <= 1 && result.ranking.Count == 0;

                        if (reqPage == 0)
                            bEmptyRank = result.IsNotExistRanking(NetManager.user.user_seq);

                        UpdateEmptyMent(bEmptyRank);
                        if (!bLastPage)
                            UpdateNormalGrid(key, dicPointColors[POINT_COLOR.BLUE], bEmptyRank, result);
                        #endregion
                        break;
                }
            });
    }

    /// <summary>
    /// Follows the same flow as the tournament version, using the world tournament type with the
    /// same query method and point key.
    /// </summary>
    private void ReqWorldTournamentRankList(int reqPage)
    {
        UISceneController.Instance.TCPLoader(true);

        NetManager.InQueryTournamentRank(nowWorldTournmtType, nowCategory != Category.Friends, reqPage,
            (code, result, cpResult, famResult) =>
            {
                string key;
                bool bEmptyRank;

                UISceneController.Instance.TCPLoader(false);

                if (code != NetManager.ErrorCode.OK)
                {
                    ShowErrCode(code);
                    return;
                }

                key = "tourank_winner_count";

                RankWorldTournament worldTourmtType = nowWorldTournmtType;
                switch (worldTourmtType)
                {
                    case RankWorldTournament.gm_couple:
                        #region CP
                        bLastPage = cpResult.ranking_c.Count == 0;

                        bEmptyRank = reqPage <= 1 && cpResult.ranking_c.Count == 0;

                        if (reqPage == 0)
                            bEmptyRank = cpResult.IsNotExistRanking(NetManager.user.user_seq);

                        UpdateEmptyMent(bEmptyRank);
                        if (!bLastPage)
                            UpdateCoupleGrid(key, dicPointColors[POINT_COLOR.PINK], bEmptyRank, cpResult);
                        #endregion
                        break;
                    case RankWorldTournament.gm_fam:
                        #region Fam
                        bLastPage = famResult.ranking_f.Count == 0;

                        bEmptyRank = reqPage <= 1 && famResult.ranking_f.Count == 0;

                        if (reqPage == 0)
                            bEmptyRank = famResult.IsNotExistRanking(NetManager.user.fam_seq);

                        UpdateEmptyMent(bEmptyRank);
                        if (!bLastPage)
                            UpdateFamGrid(key, dicPointColors[POINT_COLOR.PURPLE], bEmptyRank, famResult);
                        #endregion
                        break;
                    default:
                        #region default
                        bLastPage = result.ranking.Count == 0;
                        bEmptyRank = reqPage <= 1 && result.ranking.Count == 0;

                        if (reqPage == 0)
                            bEmptyRank = result.IsNotExistRanking(NetManager.user.user_seq);

                        UpdateEmptyMent(bEmptyRank);
                        if (!bLastPage)
                            UpdateNormalGrid(key, dicPointColors[POINT_COLOR.BLUE], bEmptyRank, result);
                        #endregion
                        break;
                }
            });
    }

    /// <summary>
    /// The rect is shown only when there are rows, and nowPage is always taken from the response.
    /// The grid opens at row 0 or at the row count (the last row) depending on bShowFirstItem, and
    /// it pages through OnRequest.
    /// </summary>
    private void UpdateNormalGrid(string pStrPtPrefixKey, Color32 pPointColor, bool emptyRank, InQueryRank rankList)
    {
        objNormalRect.SetActive(!emptyRank);
        nowPage = rankList.page;

        if (!emptyRank)
        {
            normalGrid.SetCondition(pStrPtPrefixKey, pPointColor, rankList.ranking);
            normalGrid.Init(bShowFirstItem ? 0 : rankList.ranking.Count, false, (bNextPage) => OnRequest(bNextPage));
        }
    }

    /// <summary>
    /// Couple version of UpdateNormalGrid, reading ranking_c.
    /// </summary>
    private void UpdateCoupleGrid(string pStrPtPrefixKey, Color32 pPointColor, bool emptyRank, InQueryRankCP rankList)
    {
        objCoupleRect.SetActive(!emptyRank);
        nowPage = rankList.page;

        if (!emptyRank)
        {
            coupleGrid.SetCondition(pStrPtPrefixKey, pPointColor, rankList.ranking_c);
            coupleGrid.Init(bShowFirstItem ? 0 : rankList.ranking_c.Count, false, (bNextPage) => OnRequest(bNextPage));
        }
    }

    /// <summary>
    /// Family version of UpdateNormalGrid, reading ranking_f.
    /// </summary>
    private void UpdateFamGrid(string pStrPtPrefixKey, Color32 pPointColor, bool emptyRank, InQueryRankFam pRankList)
    {
        objFamRect.SetActive(!emptyRank);
        nowPage = pRankList.page;

        if (!emptyRank)
        {
            famGrid.SetCondition(pStrPtPrefixKey, pPointColor, pRankList.ranking_f);
            famGrid.Init(bShowFirstItem ? 0 : pRankList.ranking_f.Count, false, (bNextPage) => OnRequest(bNextPage));
        }
    }

    /// <summary>
    /// The loop body always runs exactly once. When pActive is false nothing is touched; ChangeTab
    /// has already hidden objNoList. When true, the text is chosen by tab: Friends "ranking_none2",
    /// My "ranking_none3", All "ranking_none".
    /// </summary>
    private void UpdateEmptyMent(bool pActive)
    {
        while (true)
        {
            switch (pActive)
            {
                case false:
                    break;
                default:
                    if (objNoList != null)
                    {
                        if (txtNoList != null)
                        {
                            switch (nowCategory)
                            {
                                case Category.Friends:
                                    txtNoList.text = NetTable.GetUITxt("ranking_none2");
                                    break;
                                case Category.My:
                                    txtNoList.text = NetTable.GetUITxt("ranking_none3");
                                    break;
                                default:
                                    txtNoList.text = NetTable.GetUITxt("ranking_none");
                                    break;
                            }
                        }
                        objNoList.SetActive(pActive);
                    }
                    break;
            }
            break;
        }
    }

    #region Button Event
    /// <summary>
    /// Opens the my-rank popup with the current type, season and own-rank data. It passes a
    /// callback that recomputes the new badge from the season and week counters.
    /// </summary>
    private void OnOpenMyInfo()
    {
        PopMyRank pop = PopupManager.Instance.OpenPopup<PopMyRank>();
        pop.InitData(nowRankType, currentSeason, ownRank, () => UpdateNewBadge(NetManager.checkNew.rank_season > 0 || NetManager.checkNew.rank_week > 0));
    }

    /// <summary>
    /// On a world server, an alert is shown and no request is made. Otherwise the one user's info
    /// is fetched and the first returned entry fills PopPeerDetail.
    /// </summary>
    private void RequestDetailInfo(long user_seq)
    {
        if (DynamicEnvironment.IsWorldServer)
        {
            UISceneController.Instance.AlertBox(AlertBox.AlertParam.alertParam_confirm_700_400.SetContentsByUIKey("world_tournament_01"));
            return;
        }

        UISceneController.Instance.TCPLoader(true);

        List<long> userSeqList = new List<long>();
        userSeqList.Add(user_seq);

        NetManager.FriendsInqueryInformation(userSeqList, (err, data) =>
        {
            UISceneController.Instance.TCPLoader(false);

            if (err == NetManager.ErrorCode.OK)
            {
                PopPeerDetail pop = PopupManager.Instance.OpenPopup<PopPeerDetail>();
                Friend friend = data[0];
                pop.Ready(friend, PopPeerDetail.From.NORMAL_PAGE, false);
            }
            else
                ShowErrCode(err);
        });
    }
    /// <summary>
    /// Two chained requests: couple info first, then both users' info. The loader stays on until
    /// the second answers or the first fails. The popup opens only when couple info is non-empty
    /// and at least two users came back; the users are passed in index order with the first couple
    /// entry.
    /// </summary>
    private void RequestCoupleDetailInfo(long user_seq, long couple_seq)
    {
        if (DynamicEnvironment.IsWorldServer)
        {
            UISceneController.Instance.AlertBox(AlertBox.AlertParam.alertParam_confirm_700_400.SetContentsByUIKey("world_tournament_01"));
            return;
        }

        UISceneController.Instance.TCPLoader(true);
        NetManager.CoupleInformation(user_seq, (code, cInfo) =>
        {
            if (code == NetManager.ErrorCode.OK)
            {
                List<long> userSeqList = new List<long>();
                userSeqList.Add(user_seq);
                userSeqList.Add(couple_seq);

                NetManager.FriendsInqueryInformation(userSeqList, (err, data) =>
                {
                    UISceneController.Instance.TCPLoader(false);

                    if (err == NetManager.ErrorCode.OK)
                    {
                        if (cInfo != null && cInfo.Count > 0 && data.Count >= 2)
                        {
                            ChatUINetController.bWeddingOrCouple = false;
                            MainUIDefault.IsRefreshAvatar = true;
                            PopCoupleInformation pop = PopupManager.Instance.OpenPopup<PopCoupleInformation>();
                            pop.Init(data[0], data[1], cInfo[0]);
                        }
                    }
                    else
                        ShowErrCode(err);
                });
            }
            else
            {
                UISceneController.Instance.TCPLoader(false);
                ShowErrCode(code);
            }
        });
    }
    /// <summary>
    /// Blocked with an alert on a world server. Otherwise it fetches the family's members and opens
    /// PopFamInfo with the first info entry and the member list.
    /// </summary>
    private void OnReqFamDetail(int pFamSeq)
    {
        if (DynamicEnvironment.IsWorldServer)
        {
            UISceneController.Instance.AlertBox(AlertBox.AlertParam.alertParam_confirm_700_400.SetContentsByUIKey("world_tournament_01"));
            return;
        }

        UISceneController.Instance.TCPLoader(true);
        NetManager.ReqFAM_MemberWithInfo(pFamSeq, false, (errCode, pInfo, pList, pTodayInfo) =>
        {
            UISceneController.Instance.TCPLoader(false);
            if (errCode == NetManager.ErrorCode.OK)
            {
                PopFamInfo pop = PopupManager.Instance.OpenPopup<PopFamInfo>();
                pop.SetFamInfo(pInfo[0], pList);
            }
            else
                ShowErrCode(errCode);
        });
    }


    /// <summary>
    /// Shows a 700x400 confirm box whose text is the system text keyed by the error code's name.
    /// </summary>
    private void ShowErrCode(NetManager.ErrorCode code)
    {
        UISceneController.Instance.AlertBox(new AlertBox.AlertParam(AlertBox.AlertType.CONFIRM, new Vector2(700, 400), NetTable.GetSystemTxt(code.ToString())));
    }
    #endregion
    #region Leave
    /// <summary>
    /// Back navigation is blocked and the TCP loader shown until the top-ranker query for the
    /// current source answers. Each Leave callback turns both back.
    /// </summary>
    public override void OnPrevLeave(System.Action onCallBack = null)
    {
        UISceneController.Instance.IsAllowMoveBack = false;
        UISceneController.Instance.TCPLoader(true);
        CheckPage pPage = checkPage;
        switch (pPage)
        {
            case CheckPage.RANKING:
                LeaveRankingProcess();
                break;
            case CheckPage.TOURNAMENT:
                LeaveTournmtRankingProcess();
                break;
            case CheckPage.WORLD_TOURNAMENT:
                LeaveWorldTournmtRankingProcess();
                break;
        }
    }


    /// <summary>
    /// Three outcomes. With all top rankers present, it returns to main and re-initializes
    /// pageRanking. With both tournament rankings disabled, it goes to the default main page.
    /// Otherwise it opens the idol page with its buttons set for rankings.
    /// </summary>
    private void LeaveRankingProcess()
    {
        NetManager.InQueryTopRanker((code, season, week, honor) =>
        {
            UISceneController.Instance.TCPLoader(false);
            UISceneController.Instance.IsAllowMoveBack = true;

            if (code != NetManager.ErrorCode.OK)
            {
                ShowErrCode(code);
                return;
            }

            ///top_rankers가 null이면 순위권하고 관련이 없어서 돌아간다. 
            bool isEmptyTopRanker = season.top_rankers == null || week.top_rankers == null || honor.top_rankers == null;

            if (isEmptyTopRanker == false)
            {
                UISceneController.Instance.BackToMain(true);
                pageRanking.InitData(CheckPage.RANKING, season, week, honor, true);
            }
            else if (NetManager.DisableTournamentRank == true && NetManager.DisableWorldTournamentRank == true)
            {
                UISceneController.Instance.ChangePage(UISceneController.Page.MAIN_DEFAULT, false, true, false);
            }
            else
            {
                UISceneController.Instance.ChangePage(UISceneController.Page.MAIN_PAGE_IDOL, false, true, false);
                (UISceneController.Instance.current as MainUIIdolStar).InitBtns(CheckPage.RANKING, false);
            }
        });
    }
    /// <summary>
    /// Treated as empty if any of the five top5 lists is null. With all present, the five lists go
    /// to pageRanking in the order shown.
    /// </summary>
    private void LeaveTournmtRankingProcess()
    {
        NetManager.InQueryTournamentTopRanker(false, (code, userOpens, userPersons, gmPersons, gmCouple, gmFam) =>
        {
            UISceneController.Instance.TCPLoader(false);
            UISceneController.Instance.IsAllowMoveBack = true;

            if (code != NetManager.ErrorCode.OK)
            {
                ShowErrCode(code);
                return;
            }

            bool isEmptyTopRanker = userOpens.top5 == null || userPersons.top5 == null || gmPersons.top5 == null || gmCouple.top5 == null || gmFam.top5 == null;

            if (isEmptyTopRanker == false)
            {
                UISceneController.Instance.BackToMain(true);
                pageRanking.InitData(CheckPage.TOURNAMENT, new TournamentRankingInfo[]{
                    userOpens, userPersons, gmPersons, gmCouple, gmFam
                }, true);
            }
            else if (NetManager.DisableTournamentRank == true && NetManager.DisableWorldTournamentRank == true)
            {
                UISceneController.Instance.ChangePage(UISceneController.Page.MAIN_DEFAULT, false, true, false);
            }
            else
            {
                UISceneController.Instance.ChangePage(UISceneController.Page.MAIN_PAGE_IDOL, false, true, false);
                (UISceneController.Instance.current as MainUIIdolStar).InitBtns(CheckPage.RANKING, false);
            }
        });
    }

    /// <summary>
    /// Only the three gm lists are checked and passed on, through InitDataWorld instead of
    /// InitData.
    /// </summary>
    private void LeaveWorldTournmtRankingProcess()
    {
        NetManager.InQueryTournamentTopRanker(true, (code, userOpens, userPersons, gmPersons, gmCouple, gmFam) =>
        {
            UISceneController.Instance.TCPLoader(false);
            UISceneController.Instance.IsAllowMoveBack = true;

            if (code != NetManager.ErrorCode.OK)
            {
                ShowErrCode(code);
                return;
            }

            bool isEmptyTopRanker = gmPersons.top5 == null || gmCouple.top5 == null || gmFam.top5 == null;

            if (isEmptyTopRanker == false)
            {
                UISceneController.Instance.BackToMain(true);
                pageRanking.InitDataWorld(CheckPage.WORLD_TOURNAMENT, new TournamentRankingInfo[]{
                    gmPersons, gmCouple, gmFam
                }, true);
            }
            else if (NetManager.DisableTournamentRank == true && NetManager.DisableWorldTournamentRank == true)
            {
                UISceneController.Instance.ChangePage(UISceneController.Page.MAIN_DEFAULT, false, true, false);
            }
            else
            {
                UISceneController.Instance.ChangePage(UISceneController.Page.MAIN_PAGE_IDOL, false, true, false);
                (UISceneController.Instance.current as MainUIIdolStar).InitBtns(CheckPage.RANKING, false);
            }
        });
    }
    #endregion
}
