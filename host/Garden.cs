using System.Collections.Generic;
using GameLib;
using GameLib.ScriptableData;
using UnityEngine;
using UnityEngine.UI;

// The garden page's scene content: the tile prefab it instantiates per cell and its base map (a
// 20x20 grid of GardenHelper.TileType: free ground around a fence at 6..12, the 5x5 crop plots
// inside it still closed; the server tells which plots are open).
public static partial class Scenes
{
    private static void GardenParts(MainUIGarden page)
    {
        EngineHost.RegisterPrefab("Host/Garden/GardenTileItem", root =>
        {
            root.AddComponent<GardenTileItem>().sprBubbles = new Sprite[7];
            root.AddComponent<GardenTileName>();
        });
        // The friend popup's tabs follow PopGardenFriend.Tab (friends, family, helpers).
        // The shop's tabs follow PopGardenShop.Tab (decorations, functional items, flowers, storage).
        // Its two lists sit in the frames it switches, in PopGardenShop.PopupType order (shop, storage).
        EngineHost.RegisterPrefab("UI/Pop/PopGardenShop", root =>
        {
            PopGardenShop pop = root.AddComponent<PopGardenShop>();
            pop.btnTabs = Buttons(root.transform, Names<PopGardenShop.Tab>("btn"));
            pop.objGrids = Objects(root.transform, true, "objShop", "objStorage");
            pop.gridShop = List<ExtendScrollGardenShop>(pop.objGrids[0].transform, "gridShop", true);
            pop.gridStorage = List<ExtendScrollGardenStorage>(pop.objGrids[1].transform, "gridStorage", true);
        });
        // The tool popup's slots: three fertilisers or two tonics, each price in the holder a free tool hides.
        EngineHost.RegisterPrefab("UI/Pop/PopGardenItem", root =>
        {
            PopGardenItem pop = root.AddComponent<PopGardenItem>();
            pop.toolItems = Row<GardenToolItem>(root.transform, Numbered("tool", 3));
            foreach (GardenToolItem tool in pop.toolItems)
                tool.txtRevalue = Child<Text>((tool.objBuy = Objects(tool.transform, true, "objBuy")[0]).transform, "txtRevalue");
        });
        EngineHost.RegisterPrefab("UI/Pop/PopGardenFriend", root =>
            root.AddComponent<PopGardenFriend>().btnTabs = Buttons(root.transform, Names<PopGardenFriend.Tab>("btn")));
        page.gardenItemPrefab = Resources.Load<GameObject>("Host/Garden/GardenTileItem");
        // The loading picture sits on the loading panel, which LoadData shows and hides.
        page.imgLoadMap = Child<UnityEngine.UI.RawImage>(Child<RectTransform>(page.transform, "loading"), "imgLoadMap");
        // The placement gesture (shown while one item is placed) finds its marks and buttons by name.
        page.gardenGesture = Child<GardenGesture>(page.transform, "gardenGesture");
        Transform gesture = page.gardenGesture.transform;
        Objects(gesture, false, "imgAble", "imgDisable");
        Child<Text>(Child<RectTransform>(gesture, "imgTxtBG"), "txtRemain");
        Buttons(Child<RectTransform>(gesture, "objBtns"), "btnTurn", "btnConfirm", "btnDelete", "btnStorage");
        gesture.gameObject.SetActive(false);
        page.sprConditions = new Sprite[6];     // one per GardenHelper.FlowerStatus
        page.baseMapData = ScriptableObject.CreateInstance<GardenMapAsset>();
        page.baseMapData.mapInfo.mapData = new List<GardenMap.MapInfo>();
        for (int y = 0; y < GardenHelper.MAX_TILE_HEIGHT; y++)
        {
            var row = new GardenMap.MapInfo { list = new List<int>() };
            for (int x = 0; x < GardenHelper.MAX_TILE_WIDTH; x++) row.list.Add((int)GardenCell(x, y));
            page.baseMapData.mapInfo.mapData.Add(row);
        }
    }

    private static GardenHelper.TileType GardenCell(int x, int y)
    {
        int from = GardenHelper.FENCE_START_X, to = from + GardenHelper.FENCE_LENGTH - 1;
        bool l = x == from, r = x == to, b = y == from, t = y == to;
        if (x < from || x > to || y < from || y > to) return GardenHelper.TileType.AVAILABLE;
        if (l || r) return b ? (l ? GardenHelper.TileType.FENCE_EDGE_LB : GardenHelper.TileType.FENCE_EDGE_RB)
            : t ? (l ? GardenHelper.TileType.FENCE_EDGE_LT : GardenHelper.TileType.FENCE_EDGE_RT)
            : l ? GardenHelper.TileType.FENCE_SIDE_L : GardenHelper.TileType.FENCE_SIDE_R;
        if (b) return GardenHelper.TileType.FENCE_SIDE_B;
        if (t) return GardenHelper.TileType.FENCE_SIDE_T;
        return GardenHelper.TileType.NOT_OPEN_GARDEN;
    }
}

// Names each garden tile by its cell: "tile9_8" for the ground, "item9_8" for the crop or decoration
// on it, "new9_8" for a shop or storage item being placed (its placement gesture sits under it,
// so `drag .../tileParents/new10_10/gardenGesture 0,0 -800,0` moves it 8 cells left), so
// `tap .../tileParents/item9_8/btnTouch` reaches one crop.
public class GardenTileName : MonoBehaviour
{
    private void Update()
    {
        GardenTileItem tile = GetComponent<GardenTileItem>();
        GardenHelper.Location at = tile.Location;
        bool placing = tile.Product == null && tile.GardenItem != null && tile.GardenItem.objectType >= (int)GardenHelper.ObjectType.LANDSCAPE;
        string name = at == null ? gameObject.name : (tile.Product != null ? "item" : placing ? "new" : "tile") + at.x + "_" + at.y;
        if (gameObject.name != name) gameObject.name = name;
    }
}
