/*
 * Plain serializable data holders for scenario scripts and for skin and map configuration, plus
 * lookup helpers on the deco skin. A Senario carries one background name and an ordered list of
 * Dialogue entries, and each Dialogue describes both sides of a conversation through paired left
 * and right fields. The skin classes group keyed sprite sets with shared sprites, and
 * MusicStation_DecoSkin finds entries by SkinDetailType with linear scans over its two lists.
 */
using GameLib;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace GameLib
{
    /// <summary>
    /// Marked Serializable so Unity serialization can store the episode name and stage number
    /// together.
    /// </summary>
    [Serializable]
    public class SenarioMap
    {
        public string EPISODE;
        public int STAGE;
    }

    public class Dialogue
    {
        public string dialoug;

        /// <summary>
        /// Fields come in L and R pairs, one for each side; SenarioPlayer likewise keeps a separate
        /// avatar and name label for Direction.LEFT and Direction.RIGHT.
        /// </summary>
        public string npcL;
        public string npcR;

        public StampType stampL;
        public StampType stampR;

        public ActiveNpc activeNpc;

        public string motionL;
        public string motionR;
    }

    public class Senario
    {
        public string bgName;
        /// <summary>
        /// Starts as an empty list, so a Senario built with new can be iterated at once without a
        /// null check.
        /// </summary>
        public List<Dialogue> dialouge = new List<Dialogue>();
    }

    namespace ScriptableData
    {
        [Serializable]
        public class GuideInfo
        {
            public int guideType;
            public string imgName;
            public string txtDesc;
            public string buttonTextKey;
        }

        [Serializable]
        public class MusicStation_NoteSkin
        {
            [Serializable]
            public class SkinInfo
            {
                public string key;
                public Sprite noteNormalSprite;
                public Sprite noteFeverSprite;
                public Sprite noteShowtimeSprite;
                public Sprite noteFinishSprite;
                public Sprite noteFailSprite;
                public Sprite noteSuccessSprite;
                public Sprite noteChanceSprite;
            }

            public SkinInfo[] skinInfos;
            public Sprite noteInputSprite;
        }

        [Serializable]
        public class MusicStation_BeatupSkin
        {
            [Serializable]
            public class SkinInfo
            {
                public string key;
                public Sprite noteSprite;
                public Sprite noteSuccessSprite;
                public Sprite noteBgJudgeSprite;
            }

            public SkinInfo[] skinInfos;
            public Sprite beatupFailSprite;
        }

        [Serializable]
        public class MusicStation_BubbleSkin
        {
            [Serializable]
            public class SkinInfo
            {
                public string key;
                public Sprite noteSprite;
                public Sprite noteSuccessSprite;
            }

            public SkinInfo[] skinInfos;
            public Sprite bubblePocketSprite;
            public Sprite bubbleLastPocketSprite;
            public Sprite bubbleJudgeBgOnSprite;
            public Sprite bubbleJudgeBgOffSprite;
            public UnityEngine.Object noteInputObject;
        }

        [Serializable]
        public class MusicStation_DecoSkin
        {
            [Serializable]
            public class SkinSprite
            {
                public UIHelper.SkinDetailType type;
                public Sprite targetSpr;
            }
            [Serializable]
            public class SkinPrefab
            {
                public UIHelper.SkinDetailType type;
                public UnityEngine.Object targetObj;
            }
            public List<SkinSprite> skinSprites;
            public List<SkinPrefab> skinPrefabs;

            /// <summary>
            /// Linear scan that returns the first entry whose type matches, or null when none does;
            /// skinSprites must not be null, or reading Count throws.
            /// </summary>
            public SkinSprite GetSkinSprite(UIHelper.SkinDetailType pType)
            {
                for (int i = 0; i < skinSprites.Count; ++i)
                {
                    SkinSprite ss = skinSprites[i];
                    if (ss.type == pType)
                    {
                        return ss;
                    }
                }

                return null;
            }

            /// <summary>
            /// Same first-match scan as GetSkinSprite, over skinPrefabs; returns null when no entry
            /// has pType.
            /// </summary>
            public SkinPrefab GetSkinPrefab(UIHelper.SkinDetailType pType)
            {
                for (int i = 0; i < skinPrefabs.Count; ++i)
                {
                    SkinPrefab ss = skinPrefabs[i];
                    if (ss.type == pType)
                    {
                        return ss;
                    }
                }

                return null;
            }

            /// <summary>
            /// Scans from the end, so when a type appears more than once it returns the last such
            /// entry: for a list [A1, B, A2], type A gives A2 here but A1 from GetSkinPrefab.
            /// </summary>
            public SkinPrefab GetLastSkinPrefab(UIHelper.SkinDetailType pType)
            {
                for (int i = skinPrefabs.Count - 1; i >= 0; --i)
                {
                    SkinPrefab ss = skinPrefabs[i];
                    if (ss.type == pType)
                    {
                        return ss;
                    }
                }

                return null;
            }
        }

        [Serializable]
        public class GardenMap
        {
            [Serializable]
            public class MapInfo
            {
                public List<int> list;
            }

            /// <summary>
            /// Nested integer lists, read as mapData[i].list[j]; each MapInfo wraps its list.
            /// </summary>
            public List<MapInfo> mapData;
        }
    }
}
