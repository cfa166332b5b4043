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
        // A ranking row's info panel for each TournamentHelper.TeamType (solo, pair, couple, family),
        // its rank change arrows, one Image per RankChangeState, and the family row's mark parts, one per FamHelper.MarkType.
        // These, the names, buttons and marks sit in objNormalRect, which a broken couple's or left family's row turns off
        // (ItemTournamentRanking.OnUpdate); its out text and rank info (place, points, fail mark) are beside it.
        EngineHost.RegisterBlank<ItemTournamentRanking>(item =>
        {
            item.imgMarks = Row<UnityEngine.UI.Image>(item, Names<FamHelper.MarkType>("mark"));
            item.objInfoRects = Objects(item.transform, false, Names<TournamentHelper.TeamType>("info"));
            item.objChangeRank = Array.ConvertAll(Row<UnityEngine.UI.Image>(item, Names<ExtendScrollTournamentRanking.RankChangeState>("changeRank")), i => i.gameObject);
            Transform[] beside = Array.ConvertAll(new Component[] { item.txtBreak, item.imgRank, item.txtRank, item.imgScore, item.txtScore, item.objFail.transform, item.objNormalRect.transform }, c => c.transform);
            foreach (Transform part in item.transform)
                if (Array.IndexOf(beside, part) < 0) part.SetParent(item.objNormalRect.transform, false);
        });
        // The spawn pop-up's team dropdown is its own (blank, it would share the mode dropdown, the one of its kind made first).
        EngineHost.RegisterBlank<PopTournamentSpwanOption>(pop => pop.dropdownTeamType = Child<DropdownControllable>(pop.transform, "dropdownTeamType"));
        // A tier's row in its reward list (ExtendScrollTournamentReward): the tier's rewards (three, a guess), or its empty mark.
        EngineHost.RegisterBlank<ItemTournamentReward>(row => row.rewardBases = Row<RewardBase>(row, Numbered("reward", 3)));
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
        RankingPlaces(page);
    }

    // The matching room's panels, laid out as the dancing-hall room's: one object per seat in each
    // per-seat array, and the status panel's sprite sets.
    private static void TournamentRoomPanels(TournamentRoom room)
    {
        room.Status_UI = Child<TournamentRoom_Status_UI>(room.transform, "Status_UI");
        room.Avatar_UI = Child<TournamentRoom_Avatar_UI>(room.transform, "Avatar_UI");
        room.Avatar_Ctrl = Child<TournamentRoom_AvatarCtrl>(room.transform, "Avatar_Ctrl");
        SlotArrays(room.Avatar_UI);
        SlotArrays(room.Avatar_Ctrl);
        room.Avatar_Ctrl.sprPin = new Sprite[5];
        SpriteArrays(room.Status_UI);
        // The points a place earns, one row per place of TournamentHelper's tables (up to six).
        room.Status_UI.objObtainPointSlots = Objects(room.Status_UI.transform, false, Numbered("obtainPoint", 6));
        room.Status_UI.txtObtainPointSlots = Array.ConvertAll(room.Status_UI.objObtainPointSlots, o => Child<UnityEngine.UI.Text>(o.transform, "txtPoint"));
    }
}

// A user tournament row shows its unfolding part (where the detail is moved) only while unfolded: folded (79 high,
// ItemTournament.OnDetailInfo), the row's mask clips it.
public class FoldClip : MonoBehaviour
{
    void LateUpdate()
    {
        ItemTournament row = GetComponent<ItemTournament>();
        row.transDatailParent.gameObject.SetActive(row.layoutElementTm.preferredHeight > 79f);
    }
}
