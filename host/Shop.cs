using System.Reflection;
using GameLib;
using UnityEngine;

// Shops, bag and wardrobe.
public static partial class Scenes
{
    private static void RegisterShops()
    {
        EngineHost.RegisterPrefab("UI/Pop/PopItemBuy", root => PeriodSlots(root.AddComponent<PopItemBuy>()));
    }

    // The buy pop-up: three period slots (period, price, currency icon, buy and gift buttons) and
    // the four set-piece marks.
    private static void PeriodSlots(PopItemBuy pop)
    {
        pop.objPeriodSlots = Objects(pop.transform, true, Numbered("slot", 3));
        pop.txtPeriods = System.Array.ConvertAll(pop.objPeriodSlots, o => Child<UnityEngine.UI.Text>(o.transform, "txtPeriod"));
        pop.txtPrices = System.Array.ConvertAll(pop.objPeriodSlots, o => Child<UnityEngine.UI.Text>(o.transform, "txtPrice"));
        pop.imgMoneys = System.Array.ConvertAll(pop.objPeriodSlots, o => Child<UnityEngine.UI.Image>(o.transform, "imgMoney"));
        pop.btnBuys = System.Array.ConvertAll(pop.objPeriodSlots, o => Child<UnityEngine.UI.Image>(o.transform, "btnBuy").gameObject.AddComponent<UnityEngine.UI.Button>());
        pop.btnGifts = System.Array.ConvertAll(pop.objPeriodSlots, o => Child<UnityEngine.UI.Image>(o.transform, "btnGift").gameObject.AddComponent<UnityEngine.UI.Button>());
        pop.objSetParts = Objects(pop.transform, false, Numbered("set", 4));
    }

    // The lobby's sub-menu pop-up (shop, dancing, challenge, dress room) holds its grid: one row of
    // buttons in the pop-up, a clamped view wide enough for all of them (ExtendScrollSubMenu centres the row).
    private static void SubMenuPopup(ElementMainCenter center)
    {
        center.objPopup = Objects(center.transform, false, "objPopup")[0];
        center.grid = List<ExtendScrollSubMenu>(center.objPopup.transform, "grid", true);
        ScrollGrid row = center.grid.GetComponent<ScrollGrid>();
        row.direction = ScrollGrid.Direction.Horizontal;
        row.scRect = center.objPopup.AddComponent<ScrollRectFlip>();
        row.scRect.movementType = UnityEngine.UI.ScrollRect.MovementType.Clamped;
        ((RectTransform)center.objPopup.transform).sizeDelta = new Vector2(800f, 100f);
    }

    // A list of its own: the grid object with a one-per-line layout and the list script on it.
    private static T List<T>(Transform parent, string name, bool active) where T : Component
    {
        GameObject go = Objects(parent, active, name)[0];
        ScrollGrid lines = go.AddComponent<ScrollGrid>();
        lines.columRowAmount = lines.columColAmount = 1;
        return go.AddComponent<T>();
    }

    // The avatar shop: its sub-tab row follows ShopHelper.StoreSubTab; the item list sits in its
    // grid frame.
    private static void CostumeStore(MainUICostumeStore page)
    {
        page.btnSubTabs = Buttons(page, Names<ShopHelper.StoreSubTab>("sub"));
        page.objGrid = Objects(page.transform, true, "objGrid")[0];
        page.grids = List<ExtendScrollShopItem>(page.objGrid.transform, "grids", true);
    }
}
