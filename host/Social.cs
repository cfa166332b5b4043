using System;
using GameLib;
using UnityEngine;
using UnityEngine.UI;

// Rankings, profiles and fashionistas: the rows their code indexes.
public static partial class Scenes
{
    private static void RegisterSocial()
    {
        // Another player's profile: the couple heart whole and broken, the friend request button's two sprites
        // (already friends, not yet), and one costume slot per part w, x, y, z, f, a, b, v (its icon, its frame, its
        // empty mark).
        EngineHost.RegisterBlank<PopPeerDetail>(pop =>
        {
            pop.sprHeartAndBroken = new Sprite[2];
            pop.sprReferBtn = new Sprite[2];
            pop.imgSlots = Row<Image>(pop, Numbered("slot", 8));
            pop.imgThumbs = Array.ConvertAll(pop.imgSlots, slot => Child<Image>(slot.transform, "icon"));
            pop.objParts = Array.ConvertAll(pop.imgSlots, slot => Objects(slot.transform, true, "empty")[0]);
        });
        // A likes ranking or fan row: its slot size and info position for the ranking (0) and the fan (1) layout.
        EngineHost.RegisterBlank<ItemNiceUser>(row =>
        {
            SetField(row, "slotSize", new Vector2[2]);
            SetField(row, "baseInfoPos", new Vector2[2]);
        });
        // My rank and its rewards: a tab per UIHelper.RankType (its reward icon, its bottom bar, its alert) and a
        // reward button per kind week, season, daily (as UIHelper.RankSeason begins), and the reward list in a view of
        // its own (the season's reward hides that view).
        EngineHost.RegisterBlank<PopMyRank>(pop =>
        {
            pop.grid = List<ExtendScrollRankingReward>(Objects(pop.transform, true, "view")[0].transform, "grid", true);
            pop.btnTabs = Buttons(pop, Names<UIHelper.RankType>("tab"));
            pop.imgTabRewards = Array.ConvertAll(pop.btnTabs, tab => Child<Image>(tab.transform, "reward"));
            pop.imgTabBtms = Array.ConvertAll(pop.btnTabs, tab => Child<Image>(tab.transform, "bottom"));
            pop.objTabAlerts = Array.ConvertAll(pop.btnTabs, tab => Objects(tab.transform, false, "alert")[0]);
            pop.btnRewards = Buttons(pop, "btnWeek", "btnSeason", "btnDaily");
            pop.objRewardAlerts = Array.ConvertAll(pop.btnRewards, btn => Objects(btn.transform, false, "alert")[0]);
        });
        RegisterSocialPopups();
    }

    // Pop-ups a ranker's or a fashionista's row opens: the couple profile's grade marks (the married grades, couple levels
    // 2 and up), the vote's two sides (vote button and count, avatar spot, its background, its blocker and the spot of
    // the like effect).
    private static void RegisterSocialPopups()
    {
        EngineHost.RegisterBlank<PopCoupleInformation>(pop => pop.sprGradeMark = new Sprite[3]);
        EngineHost.RegisterBlank<PopFashionVote>(pop =>
        {
            pop.btnUserVote = Buttons(pop, "vote0", "vote1");
            pop.txtUserVote = Labels(pop.btnUserVote);
            pop.avatarParent = Objects(pop.transform, true, "avatar0", "avatar1");
            pop.objAvatarPrevent = Objects(pop.transform, false, "prevent0", "prevent1");
            pop.niceParent = Array.ConvertAll(Row<RectTransform>(pop, "nice0", "nice1"), t => (Transform)t);
            pop.imgAvatarBg = Row<Image>(pop, "bg0", "bg1");
            pop.avatarBackgrounds = Row<AvatarBackground>(pop, "background0", "background1");
        });
    }

    // The ranking page's tabs (up to five: the tournament ranking's kinds) with their labels and highlights, and its
    // four places: each with its avatar spot, win bar, badge, three family chairs and its "show list" button.
    private static void RankingPlaces(MainUIRanking page)
    {
        page.btnTabs = Buttons(page, Numbered("tab", 5));
        Labels(page.btnTabs);
        page.objHighLight = Objects(page.transform, false, Numbered("hl", 5));
        RectTransform[] places = Row<RectTransform>(page, Numbered("place", 4));
        page.avatarParents = Array.ConvertAll(places, place => (Transform)Child<RectTransform>(place, "avatar"));
        page.famChairParents = Array.ConvertAll(Numbered("chair", 12), name => (Transform)Child<RectTransform>(places[int.Parse(name.Substring(5)) / 3], name));
        page.objWinBars = Array.ConvertAll(places, place => Objects(place, false, "winBar")[0]);
        page.objOverlabBadges = Array.ConvertAll(places, place => Objects(place, false, "badge")[0]);
        page.btnShowList = Array.ConvertAll(places, place => Buttons(place, "btnShowList")[0]);
    }

    // The full ranking's lists scroll in the page, its view ten rows high: a drag past either end of a list turns
    // its page. Each grid sits in the area the page shows for its kind and lays out one row per line, 100 high, from
    // its row template. The couple ranking's row shows both partners (thumb, level, nickname with its gradation,
    // grade); the family ranking's row a mark part per FamHelper.MarkType.
    private static void RankingLists(MainUIRankingList page)
    {
        ScrollRectFlip view = page.gameObject.AddComponent<ScrollRectFlip>();
        ((RectTransform)page.transform).sizeDelta = new Vector2(1000f, 1000f);
        page.normalGrid = RankingList<ExtendScrollRanking, ItemRankingSlot>(page, view, "normal", out page.objNormalRect, row => { });
        page.coupleGrid = RankingList<ExtendScrollCoupleRanking, ItemRankingCoupleSlot>(page, view, "couple", out page.objCoupleRect, row =>
        {
            row.avatarThumb = Row<AvatarThumb>(row, "thumb0", "thumb1");
            row.txtLevel = Row<Text>(row, "level0", "level1");
            row.txtNickName = Row<Text>(row, "nick0", "nick1");
            row.gradationNickName = Array.ConvertAll(row.txtNickName, nick => nick.gameObject.AddComponent<Gradation>());
            Array.ForEach(row.gradationNickName, g => g.text = g.GetComponent<Text>());
            row.imgGrade = Row<Image>(row, "grade0", "grade1");
        });
        page.famGrid = RankingList<ExtendScrollFamRanking, ItemRankingFamSlot>(page, view, "fam", out page.objFamRect,
            row => row.imgMarks = Row<Image>(row, Names<FamHelper.MarkType>("mark")));
        page.objNoList = Objects(page.transform, false, "objNoList")[0];   // an empty list's notice holds its text: hidden with it
        page.txtNoList = Child<Text>(page.objNoList.transform, "txtNoList");
    }

    private static T RankingList<T, TRow>(Component page, ScrollRectFlip view, string kind, out GameObject area, Action<TRow> setRow)
        where T : Component where TRow : Component
    {
        RectTransform rect = Child<RectTransform>(page.transform, kind + "Rect");
        rect.sizeDelta = new Vector2(1000f, 1000f);   // the view's rect
        area = rect.gameObject;
        area.SetActive(false);
        T list = Child<RectTransform>(area.transform, kind + "Grid").gameObject.AddComponent<T>();
        ScrollGrid grid = list.GetComponent<ScrollGrid>();
        grid.columRowAmount = grid.columColAmount = 1;
        grid.isAlwaysDrag = true;   // a short page can still be dragged back
        grid.scRect = view;
        grid.instatiateTrs = Child<RectTransform>(list.transform, "row");
        grid.instatiateTrs.sizeDelta = new Vector2(100f, 100f);
        setRow(grid.instatiateTrs.gameObject.AddComponent<TRow>());
        return list;
    }

    // The fashionistas tab: five ranker places (avatar spot, stand-in avatar, votes and the profile button),
    // three past themes and the shown theme after them (txtThemes and txtPeriods hold one more than btnLastThemes).
    private static void Fashionistas(ElementFashionFashionista tab)
    {
        tab.btnRankers = Buttons(tab, Numbered("ranker", 5));
        tab.avatarParents = Array.ConvertAll(tab.btnRankers, r => (Transform)Child<RectTransform>(r.transform, "avatar"));
        tab.dummyAvatars = Array.ConvertAll(tab.btnRankers, r => Objects(r.transform, true, "dummy")[0]);
        tab.txtVoteCnts = Labels(tab.btnRankers);
        tab.btnLastThemes = Buttons(tab, Numbered("theme", 3));
        tab.txtThemes = Array.ConvertAll(Numbered("txtTheme", 4), n => Child<Text>(tab.transform, n));
        tab.txtPeriods = Array.ConvertAll(Numbered("txtPeriod", 4), n => Child<Text>(tab.transform, n));
    }
}
