/*
 * Runs the ranking screen in three modes: regular ranking, tournament and world tournament. Each
 * mode points iRanking at its maker, fills rankAllData from server results and builds avatars for
 * a tab only when that tab is first shown. Every InitData variant keeps the same order: set
 * checkPage, Ready the maker, InitAllData (which locks the loader and back button and creates one
 * RankerTourAvatar per type), optionally reset the default season, load the data, then let the
 * maker call UpdateTab. UpdateTab either starts InitRankerAvatar or shows cached avatars, and both
 * paths release the lock. OnLeave destroys all avatars.
 */
using System;
using System.Collections; 
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using GameLib;

public class MainUIRanking : UIBaseState
{
    /// <summary>
    /// Spacing of the avatar roots: root i sits at x = 380 * i, y = 12, so slot 2 is at x 760.
    /// </summary>
    private readonly Vector2 AVATAR_ROOT_POS = new Vector2(380f, 12f);
    /// <summary>
    /// Per-slot offsets added to AVATAR_ROOT_POS only when bAvatarAlignLine is false (tournament
    /// modes). For example, slot 1 lands at (400, -18) instead of (380, 12), which lowers slots 1
    /// and 3.
    /// </summary>
    private readonly Vector2[] AVATAR_ROOT_CHECKPOS = new Vector2[]
    {
            new Vector2(0f, 0f),
            new Vector2(20f, -30f),
            new Vector2(0f, 0f),
            new Vector2(-20f, -30f)
    };

    public GameObject objRankingBg;
    public Image imgChangeBg;
    public BgList[] pageBgList;
    public Button[] btnTabs = null;
    public Button[] btnShowList = null;
    public Button btnMyRank;
    public Button btnHelp;
    public GameObject[] objWinBars;
    public GameObject[] objOverlabBadges;
    public GameObject[] objHighLight;
    public GameObject[] objFamChairs;  //팸전용 의자
    public GameObject objNewReward;
    public GameObject overlapBadge;
    public Text[] txtWinCnts;
    public Text txtTip;
    public Image[] imgObjNotExistRanker;
    public Sprite[] sprObjEmptys;
    /// <summary>
    /// One avatar root per slot; InitAllData repositions each root's parent RectTransform.
    /// </summary>
    public Transform[] avatarParents = new Transform[4];   
    /// <summary>
    /// Three chairs per slot, used when a slot holds FAM data; UpdateAvatarPos picks chair i + slot
    /// * 3.
    /// </summary>
    public Transform[] famChairParents = new Transform[12]; 
    public UIHelper.CheckPage checkPage;
    public MakeRanking makeRanking = null;
    public MakeTournamentRanking makeTournmtRanking = null;
    public MakeWorldTournamentRanking makeWorldTournmtRanking = null; 
    /// <summary>
    /// Whichever maker the last InitData call selected; SetInteraction, InitAllData and the tab
    /// routines all query it, so it must be set before InitAllData runs.
    /// </summary>
    public IRanking iRanking = null; 

    //정렬중인지 참조용 
    private bool bAvatarAlignLine = false;
    /// <summary>
    /// One entry per ranking type, indexed by the same number as the maker's tab index; InitAllData
    /// rebuilds it and DestoryAllAvatars clears it.
    /// </summary>
    public List<RankerTourAvatar> rankAllData = new List<RankerTourAvatar>();
#region 강제 디스페치 
    /// <summary>
    /// Overrides the base OnDisable with an empty body, so the base class's OnDisable logic does
    /// not run when this object is deactivated.
    /// </summary>
    protected override void OnDisable()
    {
    }
#endregion 
#region state
    public override void OnEnter()
    {
        gameObject.SetActive(true);
        overlapBadge.SetActive(true);

        // Hides every empty-seat placeholder and the family chair of the same slot; objFamChairs
        // is indexed with the placeholder count, so it needs at least as many entries.
        for (int i = 0; i < imgObjNotExistRanker.Length; i++)
        {
            imgObjNotExistRanker[i].gameObject.SetActive(false);
            objFamChairs[i].SetActive(false);
        }
    }
    public override void OnLeave()
    {
        gameObject.SetActive(false);
        overlapBadge.SetActive(false);
        // Avatars are rebuilt on the next visit, because DestoryAllAvatars also clears
        // rankAllData.
        DestoryAllAvatars();
    }

    ///<summary>랭킹.</summary>
    ///<param name="pPage">CheckPage ranking</param>
    ///<param name="season">시즌 랭킹 데이터</param>
    ///<param name="week">주간 랭킹 데이터</param>
    ///<param name="honor">명예 랭킹 데이터</param>
    public void InitData(UIHelper.CheckPage pPage, GameLib.NetData.InQueryRankingInfo season, GameLib.NetData.InQueryRankingInfo week, GameLib.NetData.InQueryRankingInfo honor, bool pDidBack = false)
    {
        checkPage = pPage;
        BaseMain<Main>.Instance.UpdateBackText(NetTable.GetUITxt("MAIN_PAGE_RANKING"));

        // iRanking must be assigned before InitAllData, which calls SetInteraction and GetTypeCnt
        // on it.
        iRanking = makeRanking;
        makeRanking.Ready(this, season.curr_season);

        InitAllData(true);
        // When pDidBack is true the maker keeps whatever season it already had instead of being
        // reset to week.
        if (!pDidBack) /// <-- 강제 처리 
        {
            makeRanking.SetNowSeason(UIHelper.RankSeason.week);
            UpdateSeasonButton();
        }
        // The array order sets the type index: rankAllData[0] is week, [1] season, [2] honor,
        // which must match the maker's tab order.
        ResettingData(new GameLib.NetData.InQueryRankingInfo[] { week, season, honor });
        objNewReward.SetActive(iRanking.ActiveNewBadge());
        // The maker is given UpdateTab as a callback, which builds or shows the avatars for the
        // chosen tab.
        makeRanking.UpdateTab(makeRanking.GetNowSeason(),UpdateTab, true);
    }

    public void InitData(UIHelper.CheckPage pPage, GameLib.NetData.TournamentRankingInfo[] pRankingDatas, bool pDidBack = false)
    {
        checkPage = pPage;

        BaseMain<Main>.Instance.UpdateBackText(NetTable.GetUITxt("MAIN_PAGE_TOURNAMENTRANKING"));

        iRanking = makeTournmtRanking;
        makeTournmtRanking.Ready(this);
        // false turns off line alignment, so ConvertPosition reorders slots and the roots get the
        // AVATAR_ROOT_CHECKPOS offsets.
        InitAllData(false);
        if (!pDidBack) /// <-- 강제 처리 
        {
            makeTournmtRanking.SetNowSeason(UIHelper.RankTournament.user_open);
            UpdateSeasonButton();
        }

        ResettingData(pRankingDatas);

        objNewReward.SetActive(iRanking.ActiveNewBadge());
        makeTournmtRanking.UpdateTab(makeTournmtRanking.GetNowSeason(), UpdateTab, true);
    }
    public void InitDataWorld(UIHelper.CheckPage pPage, GameLib.NetData.TournamentRankingInfo[] pRankingDatas, bool pDidBack = false)
    {
        checkPage = pPage;

        BaseMain<Main>.Instance.UpdateBackText(NetTable.GetUITxt("MAIN_PAGE_WORD_TOURNAMENT"));

        iRanking = makeWorldTournmtRanking;
        makeWorldTournmtRanking.Ready(this);
        InitAllData(false);
        if (!pDidBack) /// <-- 강제 처리 
        {
            makeWorldTournmtRanking.SetNowSeason(UIHelper.RankWorldTournament.gm_person);
            UpdateSeasonButton();
        }

        ResettingDataWorld(pRankingDatas);

        objNewReward.SetActive(iRanking.ActiveNewBadge());
        makeWorldTournmtRanking.UpdateTab(makeWorldTournmtRanking.GetNowSeason(), UpdateTab, true);
    }
#endregion 



#region data 
    /// <summary>
    /// Fills rankAllData for the regular ranking page. Here the slot comes from the rank_type
    /// field, not from the list position j. A missing category, a null or short top_rankers list,
    /// or an empty ranker_info leaves that slot untouched.
    /// </summary>
    public void ResettingData(GameLib.NetData.InQueryRankingInfo[] pRankingDatas)
    {
        for (int i = 0; i < rankAllData.Count; i++)
        {
            for (int j = 0; j < rankAllData[i].tabRanks.Length; j++)
            {
                bool isEmpty = i >= pRankingDatas.Length || pRankingDatas[i].top_rankers == null || j >= pRankingDatas[i].top_rankers.Count
                    || pRankingDatas[i].top_rankers[j].ranker_info == null || pRankingDatas[i].top_rankers[j].ranker_info.Count < 1;
                object pCalssType = null;
                if (!isEmpty)
                    pCalssType = Enum.Parse(typeof(UIHelper.RankType), pRankingDatas[i].top_rankers[j].rank_type);
                int pType = pCalssType != null ? (int)pCalssType : -1;
                if (pType > -1)
                {
                    // Slot index is the enum value passed through ConvertPosition; on this page
                    // alignment is on, so it is the enum value itself.
                    int tabIdx = ConvertPosition(pType);
                    UIHelper.RankType pRankType = (UIHelper.RankType)pCalssType;
                    if (pRankType == UIHelper.RankType.cp) //가족 정렬
                    {
                        ChangeCoupleData(ref pRankingDatas[i].top_rankers[j].ranker_info);
                    }
                    rankAllData[i].tabRanks[tabIdx] = new RankAvatarData(pRankType, pRankingDatas[i].top_rankers[j].ranker_info);
                }
            }
        }
    }

    /// <summary>
    /// Tournament loader: type i is the array index cast to RankTournament, and slot j shows the
    /// ranker at rank index ConvertPosition(j). For example, slot 2 shows top5[0], the first place.
    /// Slots with an empty ranker_info stay null.
    /// </summary>
    public void ResettingData(GameLib.NetData.TournamentRankingInfo[] pRankingDatas)
    {
        for (int i = 0; i < rankAllData.Count; i++)
        {
            for (int j = 0; j < rankAllData[i].tabRanks.Length; j++)
            {
                int pTab = ConvertPosition(j);

                if (i >= pRankingDatas.Length || pRankingDatas[i] == null || pTab >= pRankingDatas[i].top5.Count)
                    continue;
                else if (pRankingDatas[i].top5[pTab].ranker_info != null && pRankingDatas[i].top5[pTab].ranker_info.Count >= 1)
                {
                    UIHelper.RankTournament pRankType = (UIHelper.RankTournament)i;
                    if (pRankType == UIHelper.RankTournament.gm_couple) //가족 정렬
                    {
                        ChangeCoupleData(ref pRankingDatas[i].top5[pTab].ranker_info);
                    }

                    rankAllData[i].tabRanks[j] = new RankAvatarData(pRankType, pRankingDatas[i].top5[pTab].ranker_info, pRankingDatas[i].top5[pTab].pt);
                }
            }

            // Rewards are stored per type even when no ranker was filled; InitRankerAvatar later
            // uses them to dress the rankers.
            if (i < pRankingDatas.Length && pRankingDatas[i] != null)
                rankAllData[i].tabRewards = pRankingDatas[i].reward_data;
        }
    }

    /// <summary>국내서버 1위대회(탭) 갱신 루틴.</summary>
    /// <param name="pRankingDatas"></param>
    public void ResettingDataWorld(GameLib.NetData.TournamentRankingInfo[] pRankingDatas)
    {
        for (int i = 0; i < rankAllData.Count; i++)
        {
            for (int j = 0; j < rankAllData[i].tabRanks.Length; j++)
            {
                int pTab = ConvertPosition(j);

                if (i >= pRankingDatas.Length || pRankingDatas[i] == null || pTab >= pRankingDatas[i].top5.Count)
                    continue;
                else if (pRankingDatas[i].top5[pTab].ranker_info != null && pRankingDatas[i].top5[pTab].ranker_info.Count >= 1)
                {
                    UIHelper.RankWorldTournament pRankType = (UIHelper.RankWorldTournament)i;
                    if (pRankType == UIHelper.RankWorldTournament.gm_couple) //가족 정렬
                    {
                        ChangeCoupleData(ref pRankingDatas[i].top5[pTab].ranker_info);
                    }

                    rankAllData[i].tabRanks[j] = new RankAvatarData(pRankType, pRankingDatas[i].top5[pTab].ranker_info, pRankingDatas[i].top5[pTab].pt);
                }

            }
            if (i < pRankingDatas.Length && pRankingDatas[i] != null)
                rankAllData[i].tabRewards = pRankingDatas[i].reward_data;
        }
    }

    //커플의 경우 첫 번째 자리가 여성이면 뒤로 정렬한다.
    public void ChangeCoupleData(ref List<GameLib.NetData.Friend> pDatas)
    {
        int femaleIdx = -1;
        for (int i = 0; i < pDatas.Count; i++)
        {
            if (!pDatas[i].GetGender().Equals(AVATAR_GENDER.FEMALE))
                continue;

            femaleIdx = i;
            break;
        }

        if (femaleIdx == 0)
        {
            GameLib.NetData.Friend tFriend = pDatas[femaleIdx];
            pDatas.Remove(tFriend);
            pDatas.Add(tFriend);
        }
    }
#endregion  
#region 초기조작 루틴 
    /// <summary>
    /// Must run after iRanking is set and before the ResettingData call, because it sizes
    /// rankAllData from iRanking.GetTypeCnt() and discards earlier data.
    /// </summary>
    public void InitAllData(bool pAvatarAlignLine)
    {
        bAvatarAlignLine = pAvatarAlignLine;
        SetBg(checkPage); //check page 변경했으니 이때마다 배경을 업데이트해준다.(원본 배경과 변경 배경 바꾸기)

        for (int i = 0; i < objWinBars.Length; i++)
        {
            // Win bars and overlap badges only appear on the regular ranking page.
            objWinBars[i].SetActive(checkPage == UIHelper.CheckPage.RANKING);
            objOverlabBadges[i].SetActive(checkPage == UIHelper.CheckPage.RANKING);
            // Positions the parent of each avatar root. With alignment on, slot i sits at (380 *
            // i, 12); otherwise the checkpos offset for that slot is added.
            avatarParents[i].parent.GetComponent<RectTransform>().anchoredPosition =
                    new Vector2(AVATAR_ROOT_POS.x * i + (!bAvatarAlignLine ? AVATAR_ROOT_CHECKPOS[i].x : 0),
                        AVATAR_ROOT_POS.y + (!bAvatarAlignLine ? AVATAR_ROOT_CHECKPOS[i].y : 0));
        }

        // Locks the loader and the back button until avatars are ready; InitRankerAvatar or the
        // direct path in UpdateTab releases them.
        UISceneController.Instance.CompueteLoader(true);

        SetInteraction();
        UISceneController.Instance.IsAllowMoveBack = false;

        rankAllData.Clear();
        for (int i = 0; i < iRanking.GetTypeCnt(); i++)
        {
            rankAllData.Add(new RankerTourAvatar());
        }
    }

    /// <summary>
    /// Clears old listeners before the maker rebinds them; without this, switching modes would
    /// stack handlers from the previous maker on the same buttons.
    /// </summary>
    public void SetInteraction() //back 버튼 add, 대회 on/off 나누기.
    {
        //Tab 탭 선택 관련
        for (int i = 0; i < btnTabs.Length; i++)
        {
            btnTabs[i].onClick.RemoveAllListeners();
            // CheckTab receives UpdateTab and decides whether this tab button is visible for the
            // current mode.
            btnTabs[i].gameObject.SetActive(iRanking.CheckTab(btnTabs[i], i, UpdateTab));
        }

        for (int i = 0; i < btnShowList.Length; i++)
        {
            btnShowList[i].onClick.RemoveAllListeners();
            btnShowList[i].gameObject.SetActive(iRanking.CheckDetail(btnShowList[i], i));
        }

        btnMyRank.gameObject.SetActive(!(checkPage == UIHelper.CheckPage.WORLD_TOURNAMENT)); //세계대회에서는 해당 버튼을 숨긴다.
        btnMyRank.onClick.RemoveAllListeners(); //My Rank 

        // After the maker's my-rank action, the callback refreshes the new-reward badge.
        iRanking.CheckSubButton(btnMyRank, () =>
        {
            objNewReward.SetActive(iRanking.ActiveNewBadge());
        });

        //? 인포메이션
        iRanking.CheckTip(txtTip);

        btnHelp.onClick.RemoveAllListeners();

        if (checkPage == UIHelper.CheckPage.TOURNAMENT)
        {
            btnHelp.gameObject.SetActive(false);
        }
        else
        {
            btnHelp.onClick.AddListener(() =>
            {
                PopMainGuide pop = SingletonWithMono<PopupManager>.Instance.OpenPopup<PopMainGuide>();
                pop.ChangeGuideType(iRanking.CheckHelp());
            });

            btnHelp.gameObject.SetActive(true);
        }
    }
#endregion 
#region 배경 변경 
    /// <summary>
    /// The regular ranking page uses objRankingBg. Any other page shows imgChangeBg with the sprite
    /// of the first pageBgList entry for that page, so each such page needs an entry.
    /// </summary>
    public void SetBg(UIHelper.CheckPage pPage)
    {
        bool bChangeBg = !(pPage == UIHelper.CheckPage.RANKING);
        objRankingBg.SetActive(!bChangeBg);
        imgChangeBg.gameObject.SetActive(bChangeBg);

        if (bChangeBg)
            imgChangeBg.sprite = Array.Find(pageBgList, pParam => pParam.checkPage == pPage).sprBg;
    }

    /// <summary>
    /// Inspector-editable pairing of a page with its background sprite.
    /// </summary>
    [Serializable]
    public class BgList
    {
        public UIHelper.CheckPage checkPage;
        public Sprite sprBg;
    }
#endregion 


#region 캐릭터 로딩 & 인포 셋
    #region Island 파일로 부터 아바타 로딩  


    /// <summary>
    /// Coroutine that builds avatars for one type. bAvatarInit is set first so that a second
    /// UpdateTab for the same tab shows the cache instead of rebuilding. It yields a frame after
    /// each slot and releases the loader lock only after all slots are built.
    /// </summary>
    IEnumerator InitRankerAvatar(int pTabIdx)
    {
        rankAllData[pTabIdx].bAvatarInit = true;
        RankAvatarData[] pTabData = rankAllData[pTabIdx].tabRanks;

        for (int i = 0; i < pTabData.Length; i++)
        {
            if (pTabData[i] == null)
                continue;
            // The list keeps a null entry for each missing position, so avatar index j still
            // matches posDatas index j; ShowRankers relies on this for RANKING_MODE and for the
            // couple partner at index 1.
            pTabData[i].rankAvatars = new List<AvatarController>();
            for (int j = 0; j < pTabData[i].posDatas.Count; j++)
            {
                AvatarController tAvatar = null;
                if (pTabData[i].posDatas[j] != null)
                {
                    AvatarBase avatarData = new AvatarBase(pTabData[i].posDatas[j]);
                    // Slot i maps back to its rank index for the reward lookup; on the regular
                    // page tabRewards is never set, so no costume change happens.
                    ChangeCostumeData(ConvertPosition(i), ref avatarData, rankAllData[pTabIdx].tabRewards); //날개 정보 연동하여 바꿔주는 부분.
                    tAvatar = AvatarFactory.CreateAvatar(avatarData, true);
                }
                pTabData[i].rankAvatars.Add(tAvatar);
            }

            // Parents, places and hides the new avatars; ShowRankers makes them visible later.
            UpdateAvatarPos(i, pTabData[i].avatarDataType, pTabData[i].rankAvatars);
            yield return WaitSecond.EndOfFrame; //아바타 셋팅을 부드럽게. 
        }

        ShowRankers();
        UpdateSeasonButton();

        UISceneController.Instance.CompueteLoader(false); //(완료) 아바타가 다 만들어지고 나서 잠금을 푼다!
        UISceneController.Instance.IsAllowMoveBack = true;
    }
#endregion 
#region 비주얼 요소 구성
    /// <summary>
    /// Applies every reward whose fr_rank equals the 1-based rank. For example, index 0 matches
    /// fr_rank 1. Each matching reward sets the male or female costume id by the avatar's gender,
    /// then Reset is called on the avatar data. It returns early when no reward list exists.
    /// </summary>
    void ChangeCostumeData(int pRankIdx, ref GameLib.AvatarBase pUserData, List<GameLib.NetData.TournamentRankingInfo.RewardData> pRewardList)
    {
        if (pRewardList == null) return;
        int pRank = pRankIdx + 1;
        List<GameLib.NetData.TournamentRankingInfo.RewardData> pCurReward = new List<GameLib.NetData.TournamentRankingInfo.RewardData>();
        for (int i = 0; i < pRewardList.Count; i++)
        {
            if (pRewardList[i].fr_rank == pRank)
                pCurReward.Add(pRewardList[i]);
        }

        for (int i = 0; i < pCurReward.Count; i++)
        {
            string wingId = pUserData.GetGender() == AVATAR_GENDER.MALE ? pCurReward[i].costume_id_m : pCurReward[i].costume_id_f;
            pUserData.SetPartsBaseData(wingId);
        }

        pUserData.Reset();
    }


    /// <summary>
    /// Maps a display slot to a rank index when alignment is off: 0→3, 1→1, 2→0, 3→2, 4→4, so first
    /// place stands in the middle slot with 2nd and 3rd beside it. With alignment on it returns the
    /// index unchanged.
    /// </summary>
    int ConvertPosition(int pIdx)
    {
        if (bAvatarAlignLine) return pIdx;
        if (pIdx == 0) return 3;
        if (pIdx == 2) return 0;
        if (pIdx == 3) return 2;
        return pIdx;
    }
    #endregion

#region HIDE/Destroy/Show
    //모든 아바타 제거 (해당 씬에서 튀게 보이는 아바타가 없게만)
    void DestoryAllAvatars()
    {
        // Destroys every type's avatars from the last index down to 0, then empties rankAllData.
        for (int i = iRanking.GetTypeCnt() - 1; i >= 0; i--)
        {
            DestoryAllAvatars(i);
        }
        rankAllData.Clear();
    }

    void DestoryAllAvatars(int pIdx)
    {
        if (rankAllData[pIdx].tabRanks == null) return;
        for (int i = 0; i < rankAllData[pIdx].tabRanks.Length; i++)
        {
            RankAvatarData pData = rankAllData[pIdx].tabRanks[i];
            if (pData == null) continue;
            if (pData.rankAvatars == null) continue;
            for (int j = 0; j < pData.rankAvatars.Count; j++)
            {
                AvatarController pAvatar = pData.rankAvatars[j];

                if (pAvatar == null) continue;
                // A leader that still has a parent avatar controller leaves ranking mode before it
                // is destroyed.
                if (!(pAvatar.avatarCanvas.parentAvatarController == null))
                {
                    if (j == 0)
                        pAvatar.ExitRankingMode();
                }
                GameObject.DestroyImmediate(pAvatar.gameObject);
            }
        }
    }

    /// <summary>
    /// FAM avatars sit on chairs famChairParents[i + idx * 3]; for example, slot 2, avatar 1 uses
    /// chair 7, with zero offset and unit scale. All other avatars go under the slot root at
    /// AVATAR_POS, scaled 180 and turned 180° around Y. Every avatar is deactivated here.
    /// </summary>
    void UpdateAvatarPos(int idx, AvatarDataType pAvatarType, List<AvatarController> pList)
    {
        for (int i = 0; i < pList.Count; i++)
        {
            if (pList[i] == null) continue;
            bool isFam = pAvatarType == AvatarDataType.FAM;

            pList[i].transform.SetParent(isFam ? famChairParents[i + (idx * 3)] : avatarParents[idx]);       //가족 랭킹이 적용될 경우 의자 위치로 다시 설정한다.
            pList[i].transform.localPosition = isFam ? Vector3.zero : AVATAR_POS;
            pList[i].transform.localScale = isFam ? Vector3.one : new Vector3(180, 180, 180);
            pList[i].transform.localRotation = isFam ? Quaternion.identity : Quaternion.AngleAxis(180, new Vector3(0, 1, 0));
            pList[i].HidePet();
            pList[i].HideDJBox();
            pList[i].gameObject.SetActive(false);
        }

    }
    


    //모든 아바타 Hide (단 현재 보고 있는 탭 제외)
    public void HideRankers()
    {
        // Skips the tab being viewed so that its avatars stay visible during the switch.
        for (int i = 0; i < iRanking.GetTypeCnt(); i++)
        {
            if (iRanking.IsNowTab(i))
                continue;
            HideRankers(i);
        }
    }
    //타입 1개 Hide
    public void HideRankers(int pIdx)
    {
        if (rankAllData[pIdx].tabRanks == null) return;

        for (int i = 0; i < rankAllData[pIdx].tabRanks.Length; i++)
        {
            RankAvatarData pData = rankAllData[pIdx].tabRanks[i];
            if (pData == null) continue;
            if (pData.rankAvatars == null) continue;
            for (int j = 0; j < pData.rankAvatars.Count; j++)
            {
                AvatarController pAvatar = pData.rankAvatars[j];
                bool active = pAvatar != null;
                if (active)
                {
                    pAvatar.HideProfile();
                    pAvatar.Hide();
                }
            }
        }
    }


    //아바타 보여주기
    public void ShowRankers()
    {
        // A tab index of -1 means the maker has no current tab, so nothing is shown.
        int tabIdx = iRanking.GetTabIdx();
        if (tabIdx == -1)
            return;
        ShowRankers(tabIdx);
    }
    //아바타 보여주기(pIdx)
    void ShowRankers(int pIdx)
    {
        if (rankAllData[pIdx].tabRanks == null) return;

        for (int i = 0; i < rankAllData[pIdx].tabRanks.Length; i++)
        {
            RankAvatarData pData = rankAllData[pIdx].tabRanks[i];
            // Empty slots keep the placeholder that UpdateTab turned on.
            if (pData == null || pData.rankAvatars == null || pData.rankAvatars.Count == 0)
                continue;

            bool active = true;

            //만약 커플에 대한 데이터가 없으면 
            if (pData.avatarDataType == AvatarDataType.COUPLE && pData.rankAvatars.Count < 2)
            {
                active = false;
            }
            else if (pData.avatarDataType == AvatarDataType.FAM && pData.rankAvatars.Count == 0)
            {
                //가족이 한 명도 채워지지 않을 경우 비워둔다.
                active = false;
            }

            //아바타 보여주기
            for (int j = 0; j < pData.rankAvatars.Count; j++)
            {
                AvatarController pAvatar = pData.rankAvatars[j];
                if (pAvatar == null) continue;
                if (!active) continue;
                // Couple and family avatars skip per-index ranking modes; their leader is set up
                // after the loop.
                if (pData.avatarDataType == AvatarDataType.COUPLE || pData.avatarDataType == AvatarDataType.FAM)
                {
                    pAvatar.HideVehicle();
                    pAvatar.Show();

                    if (pData.avatarDataType == AvatarDataType.COUPLE) //Couple의 경우 위치 한 번 강제 해준다
                        pAvatar.transform.localPosition = AVATAR_POS;
                    continue;
                }
                pAvatar.Show();
                // Single rankers get the ranking mode that matches their index in the list, then
                // ride the vehicle from their costume.
                pAvatar.ReadyRankingMode((RANKING_MODE)j);
                pAvatar.RideMotion(pAvatar.avatarBase.costume.v);
            }

            imgObjNotExistRanker[i].gameObject.SetActive(!active);    //해당 자리에 캐릭터가 없을 경우에 보여준다.
            if (active)
                txtWinCnts[i].text = pData.pt.ToString();

            // 보정 1. 
            if (pData.avatarDataType == AvatarDataType.COUPLE)
            {
                if (active)
                    pData.rankAvatars[0].ReadyRankingMode(RANKING_MODE.COUPLE, new AvatarController[] { pData.rankAvatars[1] });
            }
            // 보정 2. 1위 유저(RANKING_MODE.FAM) 팸 의자
            else if (pData.avatarDataType == AvatarDataType.FAM && active)
            {
                objFamChairs[i].SetActive(active);
                // The family leader gets the whole list, itself included, and the slot's chair is
                // shown.
                pData.rankAvatars[0].ReadyRankingMode(RANKING_MODE.FAM, pData.rankAvatars.ToArray());
            }
        }
    }
    #endregion
#endregion 
    /// <summary>
    /// Callback given to the makers. It locks the loader, hides the other tabs' avatars and resets
    /// every slot to its placeholder. It then builds the current tab's avatars once, or shows the
    /// cached ones and releases the lock at once.
    /// </summary>
    void UpdateTab()
    {
        UISceneController.Instance.CompueteLoader(true);
        HideRankers();

        for (int i = 0; i < imgObjNotExistRanker.Length; ++i)
        {
            bool isMyRanking = checkPage == UIHelper.CheckPage.RANKING; //Ranking이면 자리 순서, 그 외에는 Tab 번호로 Image 출력.

            // On the regular page the placeholder art follows the slot's rank position; on
            // tournament pages every slot uses the tab index. For example, tab 3 gives sprite 1 in
            // all slots.
            imgObjNotExistRanker[i].sprite = sprObjEmptys[GetPersonType(!isMyRanking ? iRanking.GetTabIdx() : ConvertPosition(i))];

            imgObjNotExistRanker[i].SetNativeSize();
            imgObjNotExistRanker[i].gameObject.SetActive(true);
            objFamChairs[i].gameObject.SetActive(false);
            if (!isMyRanking) txtWinCnts[i].text = "-";
            txtWinCnts[i].gameObject.SetActive(!isMyRanking); //RankingText도 표시.
        }

        // If rankAllData is empty this falls to the direct path, which still releases the loader
        // and back lock.
        if (rankAllData.Count > 0 && !rankAllData[iRanking.GetTabIdx()].bAvatarInit)
            StartCoroutine(InitRankerAvatar(iRanking.GetTabIdx()));
        else
        {
            ShowRankers();
            UpdateSeasonButton();
            UISceneController.Instance.CompueteLoader(false);
            UISceneController.Instance.IsAllowMoveBack = true;
        }
    }
#region 시즌 버튼 

    void UpdateSeasonButton()
    {
        for (int i = 0; i < btnTabs.Length; ++i)
        {
            //현재 위치한 TAB이면 true
            bool isOn = iRanking.GetTabIdx() == i;

            // The check sits inside the loop but returns before any button changes, so with no
            // current tab all buttons keep their previous look.
            if (iRanking.GetTabIdx() == -1)
                return;
            btnTabs[i].GetComponent<Image>().sprite = SprRefer.Instance.GetButtonBg(isOn ? SprRefer.BUTTON_BG.BLUE : SprRefer.BUTTON_BG.GRAY);
            objHighLight[i].SetActive(isOn);
        }

    }

    public void ShowErrCode(GameLib.NetManager.ErrorCode code)
    {
        // The alert message comes from the system text table, looked up by the error code's enum
        // name.
        UISceneController.Instance.AlertBox(new AlertBox.AlertParam
        (
            AlertBox.AlertType.CONFIRM,
            new Vector2(700, 400),
            NetTable.GetSystemTxt(code.ToString()),
            32,
            "message_btn_confirm",
            "message_btn_cancel"
        ), null);
    }
    /// <summary>
    /// Local position of a single or couple avatar under its slot root.
    /// </summary>
    private static readonly Vector3 AVATAR_POS = new Vector3(0f, -150f, 0f);

    void ShowCommingSoon()
    {
        UISceneController.Instance.AlertBox(new AlertBox.AlertParam
        (
            AlertBox.AlertType.CONFIRM,
            new Vector2(700, 400),
            NetTable.GetUITxt("common_comingsoon"),
            32,
            "message_btn_confirm",
            "message_btn_cancel"
        ), null);
    }
#endregion 

    /// <summary>
    /// Chooses how a slot is laid out: NONE means single rankers, COUPLE two avatars, FAM seated
    /// members on chairs.
    /// </summary>
    public enum AvatarDataType
    {
        NONE = 0,
        COUPLE,
        FAM,
    }

    /// <summary>
    /// One slot's ranker data: the server friend entries, their display points and the avatars
    /// built from them in the same order.
    /// </summary>
    public class RankAvatarData
    {
        public AvatarDataType avatarDataType;
        public int pt;
        public List<GameLib.NetData.Friend> posDatas;
        public List<AvatarController> rankAvatars;

        public RankAvatarData()
        {
        }
        public RankAvatarData(AvatarDataType pAvatarDataType, List<GameLib.NetData.Friend> pPosDatas, int pPt = 0)
        {
            avatarDataType = pAvatarDataType;
            posDatas = pPosDatas;
            pt = pPt;
        }

        /// <summary>
        /// Maps the ranking rank type: fp gives FAM, cp gives COUPLE, anything else NONE.
        /// </summary>
        public RankAvatarData(UIHelper.RankType pRankType, List<GameLib.NetData.Friend> pPosDatas, int pPt = 0)
            : this((pRankType == UIHelper.RankType.fp) ? AvatarDataType.FAM : ((pRankType == UIHelper.RankType.cp) ? AvatarDataType.COUPLE : AvatarDataType.NONE), pPosDatas, pPt)
        {
        }

        /// <summary>
        /// For tournaments, gm_fam gives FAM, gm_couple gives COUPLE, anything else NONE.
        /// </summary>
        public RankAvatarData(UIHelper.RankTournament pRankTournmtType, List<GameLib.NetData.Friend> pPosDatas, int pPt = 0)
            : this((pRankTournmtType == UIHelper.RankTournament.gm_fam) ? AvatarDataType.FAM : ((pRankTournmtType == UIHelper.RankTournament.gm_couple) ? AvatarDataType.COUPLE : AvatarDataType.NONE), pPosDatas, pPt)
        {
        }

        public RankAvatarData(UIHelper.RankWorldTournament pRankTournmtType, List<GameLib.NetData.Friend> pPosDatas, int pPt = 0)
            : this((pRankTournmtType == UIHelper.RankWorldTournament.gm_fam) ? AvatarDataType.FAM : ((pRankTournmtType == UIHelper.RankWorldTournament.gm_couple) ? AvatarDataType.COUPLE : AvatarDataType.NONE), pPosDatas, pPt)
        {
        }
    }
    /// <summary>
    /// Holds one type's data: five slots, the reward list that dresses its rankers, and whether its
    /// avatars have been built.
    /// </summary>
    public class RankerTourAvatar
    {
        public RankAvatarData[] tabRanks = new RankAvatarData[5];
        public List<GameLib.NetData.TournamentRankingInfo.RewardData> tabRewards = null;
        public bool bAvatarInit = false;
    }

    /// <summary>
    /// Clears the world-server flag. If either tournament ranking is enabled, back goes to the idol
    /// page and its buttons are re-initialised; otherwise the base back handling runs.
    /// </summary>
    public override void OnPrevLeave(Action onCallBack = null)
    {
        if (DynamicEnvironment.IsWorldServer)
        {
            DynamicEnvironment.IsWorldServer = false;
        }

        if (NetManager.DisableTournamentRank && NetManager.DisableWorldTournamentRank)
        {
            base.OnPrevLeave(onCallBack);
        }
        else
        {
            UISceneController.Instance.ChangePage(UISceneController.Page.MAIN_PAGE_IDOL, false, true, false);
            MainUIIdolStar idolStar = UISceneController.Instance.current as MainUIIdolStar;
            idolStar.InitBtns();
        }
    }

    //순위별 빈 자리 이미지 타입
    int GetPersonType(int pIdx)
    {
        // Picks the empty-seat sprite: indexes 0–2 (1st to 3rd place) use sprite 0, index 3 uses
        // sprite 1, index 4 uses sprite 2; any other index returns -1.
        if (pIdx <= 2) //1,2,3위
            return 0;
        if (pIdx == 3) //4위
            return 1;
        if (pIdx == 4) //5위
            return 2;

        return -1;
    }
}
