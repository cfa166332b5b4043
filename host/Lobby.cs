using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

// The lobby's pop-ups.
public static partial class Scenes
{
    // The settings pop-up: one toggle (drawn with an Image) per receive setting (a, f, x) and per push setting (y, n) of each option;
    // each option's toggles are one group (turning one on turns the others off), as PopOption.UpdateToggles counts on.
    private static void RegisterLobbyPopups()
    {
        EngineHost.RegisterBlank<PopOption>(pop =>
        {
            pop.tgWhis = OneOf(pop, Names<PopOption.RecvSetting>("tgWhis_"));
            pop.tgMail = OneOf(pop, Names<PopOption.RecvSetting>("tgMail_"));
            pop.tgPvpRoom = OneOf(pop, Names<PopOption.RecvSetting>("tgPvpRoom_"));
            pop.tgProfile = OneOf(pop, Names<PopOption.PushSetting>("tgProfile_"));
            pop.tgEvent = OneOf(pop, Names<PopOption.PushSetting>("tgEvent_"));
            pop.tgNight = OneOf(pop, Names<PopOption.PushSetting>("tgNight_"));
            pop.tgEnergy = OneOf(pop, Names<PopOption.PushSetting>("tgEnergy_"));
        });
        // The new character's attendance: six day boxes, the last day's box in each of its two frames, the two
        // lines, and the day stamp with its animation and effect.
        // A box takes its own reward display (blank, it would share the first box's).
        Func<Transform, string, AttendReward> day = (parent, name) =>
        {
            AttendReward box = Child<AttendReward>(parent, name);
            if (box.rewardBase.transform.parent != box.transform) box.rewardBase = Child<RewardBase>(box.transform, "rewardBase");
            return box;
        };
        EngineHost.RegisterBlank<PopBonusAttendReward>(pop =>
        {
            pop.rewardList = new List<AttendReward>(Array.ConvertAll(new[] { "day0", "day1", "day2", "day3", "day4", "day5" }, name => day(pop.transform, name)));
            pop.objLastItem = Objects(pop.transform, true, "last0", "last1");
            pop.lastReward = Array.ConvertAll(pop.objLastItem, o => day(o.transform, "day"));
            pop.rectLine = Row<RectTransform>(pop, "line0", "line1");
            pop.rectCheck.gameObject.AddComponent<Animation>();
            Child<ParticleSystem>(pop.rectCheck, "effect");
        });
        // The daily attendance: the type 1 row's two day boxes, the every-day row's one box, the two rows' check
        // frames and the two day stamps with their animation and effect.
        EngineHost.RegisterBlank<PopAttendReward>(pop =>
        {
            pop.rewardList = new List<AttendReward>(Array.ConvertAll(new[] { "day0", "day1" }, name => day(pop.transform, name)));
            pop.everyRewardList = new List<AttendReward> { day(pop.transform, "every0") };
            pop.checkParents = Objects(pop.transform, true, "check0", "check1");
            pop.checkRect = Row<RectTransform>(pop, "stamp0", "stamp1");
            foreach (RectTransform stamp in pop.checkRect)
            {
                stamp.gameObject.AddComponent<Animation>();
                Child<ParticleSystem>(stamp, "effect");
            }
        });
        // A guide quest row takes its own reward display (blank, it would share the first row's).
        EngineHost.RegisterBlank<ItemBonusQuestSlot>(row => SetField(row, "rewardBase", Child<RewardBase>(row.transform, "rewardBase")));
        // The help guide's category list: a view as high as its 25 rows (TheGuide.GUIDETYPE), so each type's button shows.
        EngineHost.RegisterBlank<PopMainGuide>(pop => ((RectTransform)pop.gridGuideInfo.GetComponent<ScrollGrid>().scRect.transform).sizeDelta = new Vector2(1000f, 2500f));
        RegisterProfilePhoto();
    }

    // The lobby's tip bubble (ElementMainTip, which the lobby scene holds: no script refers to it): the buttons it
    // points at in its keys' order (the profile and the energy, den and ruby buttons of the bars, the quest
    // button; the challenge button for the score and story keys, the crown for the treasure key), the bubble with
    // its text, and the quest button group that hides it. The currency bar sits in the scene's base canvas, which the
    // draw pages hide and each page change shows again (the bar redraws as it is shown).
    private static void MainTip(global::Main main, MainUIDefault page)
    {
        var user = Child<MainUIElementProfile>(main.transform, "panelUser");
        GameObject show = Objects(main.transform, true, "canvasBaseShow")[0];
        var asset = Child<MainUIElemntPropertly>(show.transform, "panelAsset");
        SetField(main, "canvasBaseShow", show);
        SetField(main, "panelUser", user);
        SetField(main, "panelAsset", asset);
        user.btnMyProfile = Buttons(user, "btnMyProfile")[0];
        Button[] bar = Buttons(asset, "btnStamina", "btnDen", "btnCash");
        asset.btnStamina = bar[0]; asset.btnDen = bar[1]; asset.btnCash = bar[2];
        page.eleRB.popQuestBtn = Buttons(page.eleRB, "popQuestBtn")[0];
        page.eleRB.popQuestBtns = Objects(page.eleRB.transform, false, "popQuestBtns")[0];
        Button[] lc = page.eleLC.popupBtns, rc = page.eleRC.subPageBtns, center = page.eleCenter.mainBtns, rb = page.eleRB.subPageBtns;
        var tip = Child<ElementMainTip>(page.transform, "eleTip");
        tip.objOrigins = Array.ConvertAll(new[] { lc[0], lc[1], lc[2], lc[3], rc[1], rc[2], rc[3], user.btnMyProfile, bar[0], bar[1], bar[2],
            center[1], center[1], center[0], center[3], center[4], center[2], rb[0], rb[1], page.eleRB.popQuestBtn, rb[4], rb[5], rb[8], rb[6], rb[7] }, b => b.gameObject);
        tip.objTip = Child<Image>(tip.transform, "objTip").gameObject;
        tip.objTip.SetActive(false);
        tip.txtTip = Child<Text>(tip.objTip.transform, "txtTip");
        tip.objQuestGroup = page.eleRB.popQuestBtns;
    }

    // The profile's photo panel (shown by its photo button): avatar, camera and album buttons, and one toggle per
    // photo visibility (a, f, m).
    private static void RegisterProfilePhoto()
    {
        EngineHost.RegisterBlank<PopProfile>(pop =>
        {
            pop.objPopChangePhoto.SetActive(false);
            var panel = pop.objPopChangePhoto.AddComponent<PopProfileChangePhoto>();
            panel.parent = pop;
            panel.tgPublicType = Toggles(panel, Names<GameLib.NetData.Photo.PublicPhotoType>("tgPublic_"));
        });
    }

    private static Toggle[] Toggles(Component owner, string[] names)
    {
        Toggle[] row = Row<Toggle>(owner, names);
        Each<Image>(row);
        return row;
    }

    // A row of toggles in one group of their own (an object named after the row, e.g. tgWhis_).
    private static Toggle[] OneOf(Component owner, string[] names)
    {
        Toggle[] row = Toggles(owner, names);
        var group = Child<ToggleGroup>(owner.transform, names[0].Substring(0, names[0].IndexOf('_') + 1));
        foreach (Toggle t in row) t.group = group;
        return row;
    }
}
