/*
 * A ScriptableObject asset holding note skins: each keyed entry bundles one sprite per note state,
 * and a single input sprite is shared by all entries.
 */
using UnityEngine;

namespace GameLib.ScriptableData
{
    [CreateAssetMenu(fileName = "MusicStation_NoteSkin.asset", menuName="GameLib/ScriptableData/MusicStation_NoteSkin")]
    public class MusicStation_NoteSkin : ScriptableObject
    {
        [System.Serializable]
        public class SkinInfo
        {
            /// <summary>
            /// Each key must be unique, since entries are added to a dictionary by key.
            /// </summary>
            public string key;

            public Sprite noteNormalSprite;     //노멀
            public Sprite noteFinishSprite;     //피니쉬   
            public Sprite noteShowtimeSprite;   //쇼타임   
            public Sprite noteFeverSprite;      //피버     
            public Sprite noteChanceSprite;     //찬스     
            public Sprite noteSuccessSprite;    //정답     
            public Sprite noteFailSprite;       //오답     
            public Sprite noteDisableSprite;    //힌트
        }

        public SkinInfo[] skinInfos;
        public Sprite noteInputSprite;
    }
}
