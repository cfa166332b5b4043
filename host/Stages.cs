using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

// Host wiring for the single-player stages' way in from the lobby.
public static partial class Scenes
{
    private static void RegisterStages()
    {
        // The shared sprite table: its content-mark row (NEW, HOT) is indexed by the lists' marks, the
        // reward backgrounds by slot kind, ...: every row gets room for every index asked for.
        EngineHost.RegisterPrefab("UI/common/SprRefer", root =>
        {
            SprRefer refer = root.AddComponent<SprRefer>();
            foreach (FieldInfo f in typeof(SprRefer).GetFields(BindingFlags.Instance | BindingFlags.NonPublic))
                if (f.FieldType == typeof(Sprite[])) f.SetValue(refer, new Sprite[Math.Max(32, Enum.GetValues(typeof(SprRefer.CONTENT_MARK)).Length)]);
        });
        // A stage model's colour: one normal colour per level, and the stages set only level 1.
        EngineHost.RegisterBlank<State_Stage_Color>(color => color.normalColor = new[] { Color.white });
        // The story auto play's panel (StageHelper.DoCountDownAuto loads it): the countdown's three numbers,
        // the play count texts, the exit button and the input blocker.
        EngineHost.RegisterPrefab("UI/AutoPanel", root =>
        {
            Story_AutoPanel panel = root.AddComponent<Story_AutoPanel>();
            panel.canvas = root.AddComponent<Canvas>();
            panel.root = Objects(root.transform, false, "root")[0];
            panel.btnExit = Child<Button>(panel.root.transform, "btnExit");
            panel.numberCnt = Child<Image>(panel.root.transform, "numberCnt");
            panel.numbers = new Sprite[3];
            panel.objCommon = Objects(panel.root.transform, true, "objCommon")[0];
            panel.txtPlayCnt = Child<Text>(panel.objCommon.transform, "txtPlayCnt");
            panel.objCrown = Objects(panel.root.transform, false, "objCrown")[0];
            panel.txtCrownCnt = Child<Text>(panel.objCrown.transform, "txtCrownCnt");
            panel.objPrevent = Objects(panel.root.transform, false, "objPrevent")[0];
        });
        // The whole-episode clear: a stage slot per stage of the data's first episode, in the slot group.
        EngineHost.RegisterBlank<PopUseClearTicket>(pop => pop.stageInfoSlot = Enumerable.Range(0, GameLib.NetTable.GetStoryList()
            .Count(r => r.episode == 1 && r.storytype == "n")).Select(i => Child<ItemStageInfo>(pop.objSlotGroup.transform, "slot" + i)).ToArray());
    }

    // The story map page: one episode map per episode of the data (the prefab each episode loads),
    // each with a slot per stage of the data's first episode (three stars each) that open the ready page.
    private static void StorySelectPage(MainUISenarioSelect page)
    {
        ((RectTransform)page.transform).sizeDelta = new Vector2(1280f, 720f);
        page.grid = Child<ExtendScrollEpisodeMap>(page.transform, "grid");
        // The map prefab is kept under an inactive holder: it is active itself, as its clones must be.
        ItemEpisodeMap map = Child<ItemEpisodeMap>(Objects(page.grid.transform, false, "prefabs")[0].transform, "map");
        map.stageList = new System.Collections.Generic.List<ItemStageSlot>();
        int slots = GameLib.NetTable.GetStoryList().Where(r => r.episode == 1 && r.storytype == "n").Count();
        for (int i = 1; i <= slots; i++)
        {
            ItemStageSlot slot = Child<ItemStageSlot>(map.transform, "stage" + i);
            slot.btnSlot = Child<Button>(slot.transform, "btnSlot");
            slot.imgStars = Row<Image>(Child<RectTransform>(slot.transform, "stars"), "star1", "star2", "star3");
            map.stageList.Add(slot);
        }
        page.grid.InstantiateTrs = new System.Collections.Generic.List<RectTransform>();
        for (int e = 0; e < MainUISenarioSelect.GetMaxEpisode(); e++) page.grid.InstantiateTrs.Add((RectTransform)map.transform);
    }

}
