using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

// The lobby's pop-ups.
public static partial class Scenes
{
    // The settings pop-up: one toggle (drawn with an Image) per receive setting (a, f, x) and per push setting (y, n) of each option.
    private static void RegisterLobbyPopups()
    {
        EngineHost.RegisterBlank<PopOption>(pop =>
        {
            pop.tgWhis = Toggles(pop, Names<PopOption.RecvSetting>("tgWhis_"));
            pop.tgMail = Toggles(pop, Names<PopOption.RecvSetting>("tgMail_"));
            pop.tgPvpRoom = Toggles(pop, Names<PopOption.RecvSetting>("tgPvpRoom_"));
            pop.tgProfile = Toggles(pop, Names<PopOption.PushSetting>("tgProfile_"));
            pop.tgEvent = Toggles(pop, Names<PopOption.PushSetting>("tgEvent_"));
            pop.tgNight = Toggles(pop, Names<PopOption.PushSetting>("tgNight_"));
            pop.tgEnergy = Toggles(pop, Names<PopOption.PushSetting>("tgEnergy_"));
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
            pop.lastReward = Array.ConvertAll(Objects(pop.transform, true, "last0", "last1"), o => day(o.transform, "day"));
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
        RegisterProfilePhoto();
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
}
