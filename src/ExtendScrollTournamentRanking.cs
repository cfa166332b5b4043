using System;
using System.Collections.Generic;
using static GameLib.NetData;
using UnityEngine;
using static GameLib.TournamentHelper;

/// <summary>
/// 토너먼트 랭킹 리스트
/// </summary>
public class ExtendScrollTournamentRanking : ScrollLimitedController
{
    /// <summary> 순위 관련 타입 </summary>
    public enum RankChangeState { UP, EQUAL, DOWN }

    /// <summary> 순위에 대한 상승/하강 처리 델리게이트 </summary>
    private Func<int, bool, Sprite> onGetSpriteRank = null;

    /// <summary> 상세보기 리스너 </summary>
    private TournamentUIReady.OnDetailCallback onDetailCallback = null;

    /// <summary> 관전하기 리스너 </summary>
    private TournamentUIReady.OnObserverCallback onObserverCallback = null;

    /// <summary> 강퇴하기 리스너 </summary>
    private TournamentUIReady.OnBanishCallback onBanishCallback = null;

    /// <summary> 랭킹관련 순위이미지 </summary>
    public Sprite[] sprRanks = null;

    /// <summary> 스코어관련 순위이미지 </summary>
    public Sprite[] sprScores = null;

    /// <summary> 1위 점점전 토너먼트일 경우의 1위 이미지 </summary>
    public Sprite sprRank1 = null;

    /// <summary> 2라운드 판전 실패가 되었을 경우 1위 이미지 </summary>
    public Sprite sprRank2 = null;

    /// <summary> 1라운드 판전 실패가 되었을 경우 1위 이미지 </summary>
    public Sprite sprRank4Fail = null;

    /// <summary> 8강전 탈락 판정을 받았을 경우 회색으로 처리 </summary>
    public Sprite sprRank8Fail = null;

    /// <summary> 16강전 탈락 판정을 받았을 경우 회색으로 처리 </summary>
    public Sprite sprRank16Fail = null;

    /// <summary> 다음라운드 진출 가능 이미지 </summary>
    public Sprite sprNextSucess = null;

    /// <summary> 토너먼트 공통 파라미터 </summary>
    private TournamentParam tmParam = null;

    /// <summary> 랭킹 리스트 </summary>
    private List<TournamentRank.Rank> rankList = null;

    /// <summary> 점수 관련 이미지 </summary>
    private Sprite sprScore = null;

    /// <summary> 강퇴버튼 활성화 여부 </summary>
    private bool bBanishOn = false;

    /// <summary> 승급/강등 순위 </summary>
    private int[] scoreFailRanks = null;

    /// <summary> 탈락한 순위 </summary>
    private int failedRank = 0;

    /// <summary> 다음 라운드 승급 순위 </summary>
    private int failRank = 0;

    /// <summary>
    /// 상세보기 리스너 등록
    /// </summary>
    /// <param name="pCallback">상세보기를 눌렀을 때 이벤트 처리 모음</param>
    public void SetDetailListener(TournamentUIReady.OnDetailCallback pCallback)
    {
        onDetailCallback = pCallback;
    }

    /// <summary>
    /// 관전하기 리스너 등록
    /// </summary>
    /// <param name="pCallback">관전하기 버튼이 눌렸을 경우 이벤트 처리 모음</param>
    public void SetObserverListener(TournamentUIReady.OnObserverCallback pCallback)
    {
        onObserverCallback = pCallback;
    }

    /// <summary>
    /// 강퇴하기 리스너 등록
    /// </summary>
    /// <param name="pCallback"></param>
    public void SetBanishListener(TournamentUIReady.OnBanishCallback pCallback)
    {
        onBanishCallback = pCallback;
    }

    /// <summary>
    /// 토너먼트 리스트 구성을 위한 데이터 등록
    /// </summary>
    /// <param name="pTmParam">토너먼트 파라미터</param>
    /// <param name="pIsBanishOn">강퇴하기 버튼 활성화 여부</param>
    public void SetData(TournamentParam pTmParam, bool pIsBanishOn)
    {
        tmParam = pTmParam;
        bBanishOn = pIsBanishOn;
    }

    /// <summary>
    /// 랭킹 정보 및 기타 컨디션 정보 등록
    /// </summary>
    /// <param name="pRankingList">랭킹 정보 리스트</param>
    /// <param name="pScoreFailRanks">승급/강등 순위 정보</param>
    /// <param name="pFailedRank">탈락한 순위</param>
    /// <param name="pFailRank">다음 라운드 승급 순위</param>
    public void SetCondition(List<TournamentRank.Rank> pRankingList, int[] pScoreFailRanks, int pFailedRank, int pFailRank)
    {
        rankList = pRankingList;
        scoreFailRanks = pScoreFailRanks;
        failedRank = pFailedRank;
        failRank = pFailRank;
        // SetData must run before this, because tmParam is read here. tmType, cast to int, picks
        // the score sprite and must be below sprScores.Length.
        sprScore = sprScores[(int)tmParam.tmType];
        // The rank-sprite rule is chosen once per SetCondition. Point tournaments ignore the fail
        // flag and use only the rank.
        if (tmParam.IsPointType)
        {
            onGetSpriteRank = (pItemIdx, pIsFailUser) => GetSpritePointRank(pItemIdx);
        }
        else
        {
            onGetSpriteRank = (pItemIdx, pIsFailUser) => GetSpriteScoreRank(pItemIdx, pIsFailUser);
        }

        // rankList keeps the caller's list rather than a copy, so RemoveRank and HideObserverBtn
        // act on the same entries.
        gridMaxAmount = rankList.Count;
    }

    /// <summary>
    /// 아이템 갱신
    /// </summary>
    /// <param name="itemIdx">아이템의 인덱스</param>
    /// <param name="obj">아이템 객체</param>
    protected override void OnUpdateItemControll(int itemIdx, GameObject obj)
    {
        ItemTournamentRanking item = obj.GetComponent<ItemTournamentRanking>();
        bool bIsFailScore = false;

        // A failedRank of 0 means no cutoff, so nobody is marked as failed. Otherwise ranks
        // strictly above it fail: with failedRank 8, rank 8 passes and rank 9 fails.
        if (failedRank != 0)
        {
            bIsFailScore = rankList[itemIdx].rank > failedRank;
        }

        // The delegate is given the rank value, not the row index.
        Sprite sprRank = onGetSpriteRank != null ? onGetSpriteRank(rankList[itemIdx].rank, bIsFailScore) : null;
        item.SetListeners(onDetailCallback, onObserverCallback, onBanishCallback);
        item.OnUpdate(tmParam, rankList[itemIdx], sprRank, sprScore, bIsFailScore, bBanishOn);

        // Only the nickname gradients get these offsets. Team type t reuses the s offsets, and any
        // other team type keeps its current position.
        switch (tmParam.teamType)
        {
            case TeamType.s:
                item.gradationNickName.SetViewPos(2.1f, -4f);
                break;
            case TeamType.c:
                item.gradationNickNameC1.SetViewPos(2.4f, -4.3f);
                item.gradationNickNameC2.SetViewPos(2.4f, -4.3f);
                break;
            case TeamType.t:
                goto case TeamType.s;
        }
    }

    /// <summary>
    /// 랭킹 이미지 얻기
    /// </summary>
    /// <param name="pRank">랭킹</param>
    /// <returns>해당 이미지</returns>
    private Sprite GetSpritePointRank(int pRank)
    {
        Sprite sprRank;
        // Ranks start at 1, so rank 1 maps to sprRanks[0]. Rank 0, a negative rank or a rank past
        // the array end gives null, meaning no icon.
        int itemIdx = pRank - 1;

        if (itemIdx < sprRanks.Length && itemIdx >= 0)
        {
            sprRank = sprRanks[itemIdx];
        }
        else
        {
            sprRank = null;
        }

        return sprRank;
    }

    /// <summary>
    /// 승급/강등 이미지 얻기
    /// </summary>
    /// <param name="pRank">승급/강등 순위 이미지</param>
    /// <param name="pIsFailUser">다음 라운드로 승급이 안될 경우 여부</param>
    /// <returns></returns>
    private Sprite GetSpriteScoreRank(int pRank, bool pIsFailUser)
    {
        Sprite sprRank = null;

        if (pIsFailUser)
        {
            // Indices 1 to 4 of scoreFailRanks are read, so the array needs at least 5 entries, in
            // ascending order. The first threshold the rank fits wins. With {_, 2, 4, 8, 16}, rank
            // 3 gets sprRank4Fail and rank 17 gets no icon.
            if (pRank <= scoreFailRanks[1])
            {
                sprRank = sprRank2;
            }
            else if (pRank <= scoreFailRanks[2])
            {
                sprRank = sprRank4Fail;
            }
            else if (pRank <= scoreFailRanks[3])
            {
                sprRank = sprRank8Fail;
            }
            else if (pRank <= scoreFailRanks[4])
            {
                sprRank = sprRank16Fail;
            }
        }
        else
        {
            // A roundState of 2 or lower uses failRank as the advancing cutoff. Later states use
            // failedRank instead.
            if ((int) tmParam.roundState <= 2)
            {
                if (pRank <= failRank)
                {
                    sprRank = sprNextSucess;
                }
            }
            else
            {
                // In ROUND2, every player who has not failed gets sprRank1, whatever the rank.
                if (tmParam.roundType == RoundType.ROUND2)
                {
                    sprRank = sprRank1;
                }
                else if (pRank <= failedRank)
                {
                    sprRank = sprNextSucess;
                }
            }
        }

        return sprRank;
    }

    /// <summary>
    /// 경기가 시작된 토너먼트의 하나라도 관전하기 버튼을 눌렀을 경우 
    /// 리스트의 모든 동료의 관전하기 버튼을 숨김 처리
    /// </summary>
    /// <param name="pRoomNum">관전버튼이 눌러진 방번호</param>
    public void HideObserverBtn(int pRoomNum)
    {
        // Changing the data means rows redrawn later from rankList no longer match pRoomNum. The
        // second loop updates the rows that are built now.
        for (int i = 0; i < rankList.Count; i++)
        {
            if (rankList[i].room_id == pRoomNum)
            {
                rankList[i].room_id = -1;
            }
        }

        for (int i = 0; i < gridItemList.Count; i++)
        {
            ItemTournamentRanking item = gridItemList[i].GetComponent<ItemTournamentRanking>();

            if (item.RoomId == pRoomNum)
            {
                item.HideObserverBtn();
            }
        }
    }

    /// <summary>
    /// 강퇴 처리시 리스트 삭제
    /// </summary>
    public void RemoveRank()
    {
        // The caller must already have removed the entry from the shared rankList. This method
        // only recounts the rows and redraws them.
        gridMaxAmount = rankList.Count;
        UpdateItems();
    }
}
