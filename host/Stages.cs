using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

// Host wiring for the single-player stages' way in from the lobby: the challenge sub-menu popup
// with its scroll grid of sub-menu buttons (BtnStory, BtnScore, ... from the data's subMenuList).
public static partial class Scenes
{
    private static void RegisterStages()
    {
        SceneManager.sceneLoaded += (scene, mode) =>
        {
            ElementMainCenter center = Object.FindObjectOfType<ElementMainCenter>();
            if (center != null) SubMenu(center);
        };
    }

    // The popup holds the grid, so opening it enables the grid, which then lists the menu's rows.
    private static void SubMenu(ElementMainCenter center)
    {
        GameObject popup = new GameObject("objPopup");
        popup.transform.SetParent(center.transform, false);
        popup.SetActive(false);
        center.objPopup = popup;
        center.grid = Grid<ExtendScrollSubMenu, ItemSubMenuSlot>(popup.transform, "grid", item => item.btnSlot = Child<Button>(item.transform, "btnSlot"));
    }

    // A scroll list as its prefab holds it: the controller and its ScrollGrid on one object (the grid
    // asks its own object for the controller), an inactive item template, one item per line, and
    // view and item sizes that make room for a few items.
    public static TList Grid<TList, TItem>(Transform parent, string name, System.Action<TItem> item)
        where TList : ScrollLimitedController where TItem : Component
    {
        GameObject go = new GameObject(name);
        go.SetActive(false);
        go.transform.SetParent(parent, false);
        ((RectTransform)go.transform).sizeDelta = new Vector2(400f, 400f);
        go.AddComponent<ScrollRectFlip>();
        ScrollGrid layout = go.AddComponent<ScrollGrid>();
        layout.direction = ScrollGrid.Direction.Vertical;
        layout.columRowAmount = layout.columColAmount = 1;
        TItem template = Child<TItem>(go.transform, "item");
        ((RectTransform)template.transform).sizeDelta = new Vector2(100f, 100f);
        if (item != null) item(template);
        layout.instatiateTrs = (RectTransform)template.transform;
        TList list = go.AddComponent<TList>();
        typeof(ScrollLimitedController).GetField("grid", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(list, layout);
        go.SetActive(true);
        return list;
    }
}
