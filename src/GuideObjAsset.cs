/*
 * Keeps a list of guide entries in a ScriptableObject asset.
 */
using System.Collections.Generic;
using UnityEngine;
using GameLib.ScriptableData;

public class GuideObjAsset : ScriptableObject
{
    public List<GuideInfo> guideList;
}
