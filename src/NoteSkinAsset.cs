/*
 * Bundles the note, bubble and beat-up skin records into one ScriptableObject asset.
 */
using UnityEngine;
using GameLib.ScriptableData;

public class NoteSkinAsset : ScriptableObject
{
    public MusicStation_NoteSkin noteSkin;
    public MusicStation_BubbleSkin bubbleSkin;
    public MusicStation_BeatupSkin beatupSkin;
}
