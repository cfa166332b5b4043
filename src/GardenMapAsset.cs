/*
 * Stores one garden map, created empty by default, as a ScriptableObject asset.
 */
using UnityEngine;
using GameLib.ScriptableData;
using GameLib;

public class GardenMapAsset : ScriptableObject
{
    public GardenMap mapInfo = new GardenMap();
}
