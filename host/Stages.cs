using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

// Host wiring for the single-player stages' way in from the lobby.
public static partial class Scenes
{
    private static void RegisterStages()
    {
        // The shared sprite table: its rows (goods, button backgrounds, marks, ranks, ...) are indexed
        // by enums and fixed numbers; each row has room for them (no sprite is drawn).
        EngineHost.RegisterPrefab("UI/common/SprRefer", root =>
        {
            SprRefer table = root.AddComponent<SprRefer>();
            foreach (FieldInfo f in typeof(SprRefer).GetFields(BindingFlags.Instance | BindingFlags.NonPublic))
                if (f.FieldType == typeof(Sprite[])) f.SetValue(table, new Sprite[16]);
        });
    }

    // The lobby's sub-menu popup holds its grid, as the prefab does: opening the popup enables the
    // grid, which then lists the chosen menu (BtnStory, BtnScore, ... of the data's subMenuList).
    private static void SubMenuPopup(ElementMainCenter center)
    {
        center.objPopup = Objects(center.transform, false, "objPopup")[0];
        center.grid = List<ExtendScrollSubMenu>(center.objPopup.transform, "grid");
    }

    // A scroll list as its prefab holds it: the list script and its ScrollGrid on one object (the grid
    // asks its own object for the list), one item per line.
    public static T List<T>(Transform parent, string name) where T : ScrollLimitedController
    {
        ScrollGrid grid = Child<ScrollGrid>(parent, name);
        grid.columRowAmount = grid.columColAmount = 1;
        return grid.gameObject.AddComponent<T>();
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
