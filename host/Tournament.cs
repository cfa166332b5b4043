using System;
using GameLib;
using UnityEngine;

// Host wiring for the tournaments (TournamentLobby scene).
public static partial class Scenes
{
    private static void RegisterTournaments()
    {
        // The ranking list of the tournament page: a score sprite per TournamentHelper.TmType and
        // the medal sprites of the first three places.
        EngineHost.RegisterBlank<ExtendScrollTournamentRanking>(grid =>
        {
            grid.sprScores = new Sprite[Enum.GetValues(typeof(TournamentHelper.TmType)).Length];
            grid.sprRanks = new Sprite[3];
        });
    }

    // The ranking page: its backgrounds by UIHelper.CheckPage (the tournament and world tournament
    // rankings swap the ranking background for their own), and its four top ranker places with
    // their empty-place image, points and family chair.
    private static void TournamentRankingBgs(MainUIRanking page)
    {
        page.pageBgList = Array.ConvertAll(new[] { UIHelper.CheckPage.TOURNAMENT, UIHelper.CheckPage.WORLD_TOURNAMENT },
            p => new MainUIRanking.BgList { checkPage = p });
        page.imgObjNotExistRanker = Row<UnityEngine.UI.Image>(page, Numbered("imgEmpty", 4));
        page.txtWinCnts = Row<UnityEngine.UI.Text>(page, Numbered("txtWinCnt", 4));
        page.objFamChairs = Objects(page.transform, false, Numbered("famChair", 4));
        page.sprObjEmptys = new Sprite[5];
    }
}
