/*
 * Holds the fixed grid sizes, asset and item keys, and enum codes for a 20 by 20 garden tile map,
 * plus static checks over that map. Integer codes read from data become enums through
 * ConvertToTileType, ConvertToObjectType and ConvertToSkillType, each handing ConvertEnum a
 * fallback member. IsMoveableTile uses the object and skill conversions to pick the single tile
 * code an item's footprint must cover, then scans the map array indexed as [x, y]. All values are
 * set once in the static constructor and no method writes to them, so the helpers share no
 * changing state.
 */
using System;
using Object = UnityEngine.Object;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace GameLib
{
    public static class GardenHelper
    {
        /// <summary>
        /// Map bounds in tiles; IsMoveableTile rejects any footprint whose last column or row
        /// reaches these values.
        /// </summary>
        public static readonly int MAX_TILE_WIDTH;
        public static readonly int MAX_TILE_HEIGHT;
        public static readonly int TILE_WIDTH;
        public static readonly int TILE_HEIGHT;
        public static readonly int FENCE_START_X;
        public static readonly int FENCE_START_Y;
        public static readonly int FENCE_LENGTH;
        public static readonly string GARDEN_OPEN_AREA;
        public static readonly string GARDEN_CLOSE_AREA;
        public static readonly string GARDEN_WATER_ITEM;
        public static readonly string GARDEN_FERT_ITEM01;
        public static readonly string GARDEN_FERT_ITEM02;
        public static readonly string GARDEN_FERT_ITEM03;
        public static readonly string GARDEN_NUTR_ITEM01;
        public static readonly string GARDEN_NUTR_ITEM02;
        public static readonly string GARDEN_AUTO_WATER;
        public static readonly string GARDEN_AUTO_FERT;
        public static readonly string GARDEN_TOUCH_EFFECT;
        public static readonly string GARDEN_FULLBLOOM_EFFECT;
        public static readonly string GARDEN_WILT_EFFECT;
        public static readonly string GARDEN_DN_TREE_EFFECT;
        public static readonly string GARDEN_RB_TREE_EFFECT;
        /// <summary>
        /// As a composite format string, arguments 3, 7 and 1 give "lvl03_007_01": the fields are
        /// zero-padded to two, three and two digits.
        /// </summary>
        public static readonly string PREFIX_FLOWER_NAME;
        public static readonly string TURN_L;
        public static readonly string TURN_R;

        public class Location
        {
            public int x;
            public int y;
        }

        /// <summary>
        /// Ordered from best to worst; GetFlowerStatus casts a threshold index straight to this
        /// enum, so the member order must match its threshold array.
        /// </summary>
        public enum FlowerStatus : int
        {
            GREAT = 0,
            GOOD = 1,
            NORMAL = 2,
            BAD = 3,
            SERIOUS = 4,
            DEAD = 5,
        }

        public enum ObjectType : int
        {
            NONE = 0,
            GARDEN = 1,
            LANDSCAPE = 2,
            FUNCTIONAL = 3,
            ITEM = 4,
        }

        public enum SkillType : int
        {
            NONE = -1,
            CLOSE_GARDEN = 0,
            OPEN_GARDEN = 1,
            WATER = 2,
            FERTILIZER = 3,
            NUTRIENT = 4,
            SICKLE = 5,
            SEED = 6,
            GET_RB = 7,
            GET_DN = 8,
            AUTO_WATER = 9,
            UNLOCK_GARDEN = 10,
            AUTO_FERT = 11,
        }

        /// <summary>
        /// These integers are the codes stored in the map array; IsGardenArea and IsMoveableTile
        /// compare raw values 1, 2 and 3 against cells, so renumbering members breaks those checks.
        /// </summary>
        public enum TileType : int
        {
            NOT_AVAILABLE = 0,
            AVAILABLE = 1,
            NOT_OPEN_GARDEN = 2,
            OPEN_GARDEN = 3,
            FENCE_SIDE_B = 4,
            FENCE_SIDE_L = 5,
            FENCE_SIDE_T = 6,
            FENCE_SIDE_R = 7,
            FENCE_EDGE_LB = 8,
            FENCE_EDGE_LT = 9,
            FENCE_EDGE_RT = 10,
            FENCE_EDGE_RB = 11,
            OCCUPIED = 99,
        }

        static GardenHelper()
        {
            MAX_TILE_WIDTH = 20;
            MAX_TILE_HEIGHT = 20;
            TILE_WIDTH = 100;
            TILE_HEIGHT = 100;
            FENCE_START_X = 6;
            FENCE_START_Y = 6;
            FENCE_LENGTH = 7;
            GARDEN_OPEN_AREA = "garden_open_area";
            GARDEN_CLOSE_AREA = "garden_close_area";
            GARDEN_WATER_ITEM = "item_water";
            GARDEN_FERT_ITEM01 = "item_fertilizer_01";
            GARDEN_FERT_ITEM02 = "item_fertilizer_02";
            GARDEN_FERT_ITEM03 = "item_fertilizer_03";
            GARDEN_NUTR_ITEM01 = "item_nutrition_01";
            GARDEN_NUTR_ITEM02 = "item_nutrition_02";
            GARDEN_AUTO_WATER = "water_auto_item";
            GARDEN_AUTO_FERT = "fertilizer_auto_item";
            GARDEN_TOUCH_EFFECT = "eff_flower_created";
            GARDEN_FULLBLOOM_EFFECT = "eff_flower_fullbloom";
            GARDEN_WILT_EFFECT = "eff_flower_wilt";
            GARDEN_DN_TREE_EFFECT = "eff_wood_02";
            GARDEN_RB_TREE_EFFECT = "eff_wood_03";
            PREFIX_FLOWER_NAME = "lvl{0:D2}_{1:D3}_{2:D2}";
            TURN_L = "_l";
            TURN_R = "_r";
        }

        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public static FlowerStatus GetFlowerStatus(int pStatus)
        {
            // Descending lower bounds, one per FlowerStatus in declared order; the first bound not
            // above pStatus picks the status. For 75, the bound 90 is skipped and 70 matches,
            // giving GOOD; 100 gives GREAT and 0 gives DEAD.
            int[] FlowerLeaf = new int[] { 90, 70, 40, 20, 1, 0 };

            for (int i = 0; i < FlowerLeaf.Length; ++i)
            {
                if (FlowerLeaf[i] > pStatus)
                    continue;

                return (FlowerStatus)i;
            }

            // Reached only for negative input, since the last bound 0 matches any non-negative
            // value.
            return FlowerStatus.DEAD;
        }

        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public static TileType ConvertToTileType(int pIndex)
        {
            // The fallback argument differs per enum; for skills it is NONE, which is -1 rather
            // than the first declared value.
            return pIndex.ConvertEnum(TileType.NOT_AVAILABLE);
        }

        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public static ObjectType ConvertToObjectType(int pIndex)
        {
            return pIndex.ConvertEnum(ObjectType.NONE);
        }

        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public static SkillType ConvertToSkillType(int pIndex)
        {
            return pIndex.ConvertEnum(SkillType.NONE);
        }

        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public static bool IsGardenArea(int pX, int pY, int[,] pMapData)
        {
            // The array is indexed [x, y] and the codes passed are OPEN_GARDEN (3) and
            // NOT_OPEN_GARDEN (2); a coordinate outside the array throws IndexOutOfRangeException.
            return pMapData[pX, pY].ContainEqualss(3, 2);
        }

        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public static bool IsTurnable(string pID)
        {
            // A null pID throws NullReferenceException here.
            return pID.EndsWith(TURN_L) || pID.EndsWith(TURN_R);
        }

        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public static bool IsMoveableTile(GardenItemParam pItem, int pPosX, int pPosY, int[,] pMapData)
        {
            // Checks that the whole footprint fits the 20 by 20 grid: a 3-wide item at x 17 ends
            // on column 19 and passes, while at x 18 it ends on column 20 and fails.
            if (pPosX >= 0 && pPosY >= 0 && pItem.sizeX + pPosX - 1 < MAX_TILE_WIDTH && pItem.sizeY + pPosY - 1 < MAX_TILE_HEIGHT)
            {
                // Stays -1 for NONE, ITEM or unrecognised object types, so those pass only where
                // every covered cell holds -1.
                int needType = -1;
                switch (ConvertToObjectType(pItem.objectType))
                {
                    case GardenHelper.ObjectType.LANDSCAPE:
                        needType = 1;
                        break;
                    case GardenHelper.ObjectType.GARDEN:
                        needType = 3;
                        break;
                    case GardenHelper.ObjectType.FUNCTIONAL:
                        // Items with the unlock skill must sit on NOT_OPEN_GARDEN tiles; other
                        // functional items need AVAILABLE tiles, like landscape.
                        if (ConvertToSkillType(pItem.skill) != SkillType.UNLOCK_GARDEN)
                            needType = 1;
                        else
                            needType = 2;
                        break;
                }
                // Every covered cell must equal needType exactly, so an OCCUPIED (99) or fence
                // cell fails the whole placement. A zero or negative size skips both loops and
                // returns true.
                for (int y = 0; y < pItem.sizeY; ++y)
                {
                    for (int x = 0; x < pItem.sizeX; ++x)
                    {
                        if (pMapData[pPosX + x, pPosY + y] != needType)
                            return false;
                    }
                }

                return true;
            }

            return false;
        }
    }
}
