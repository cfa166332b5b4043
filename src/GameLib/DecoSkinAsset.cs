/*
 * Stores one music station deco skin as a ScriptableObject asset.
 */
using GameLib.ScriptableData;
using UnityEngine;

namespace GameLib
{
    public class DecoSkinAsset : ScriptableObject
    {
        public MusicStation_DecoSkin decoSkin;
    }
}
