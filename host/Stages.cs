using System;
using System.Reflection;
using UnityEngine;

// Host wiring for the single-player stages' way in from the lobby.
public static partial class Scenes
{
    private static void RegisterStages()
    {
        // The shared sprite table: its content-mark row (NEW, HOT) is indexed by the lists' marks.
        EngineHost.RegisterPrefab("UI/common/SprRefer", root => typeof(SprRefer).GetField("markSprite", BindingFlags.Instance | BindingFlags.NonPublic)
            .SetValue(root.AddComponent<SprRefer>(), new Sprite[Enum.GetValues(typeof(SprRefer.CONTENT_MARK)).Length]));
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
}
