/*
 * Holds one beat-up note row as three parallel '|'-separated strings and turns them into note
 * objects. GetNoteList splits properties, note_position and Key at the same separator and requires
 * equal piece counts. It then builds one BeatupNote per index, parsing the position as a float and
 * the line number as an int.
 */
using UnityEngine;
using System;

namespace GameLib
{
    /// <summary>
    /// 비트업 노트 파라미터
    /// </summary>
    [Serializable]
    public class BeatupNoteParam
    {
        public class BeatupNote
        {
            public string propertie;//노트 프로퍼티
            public float position;//노트 위치
            public int Key;//줄번호
            public bool isDisposed;
            public GameObject objNote;
            public MUSICSTATION_TOUCH_TEMPO_JUDGE judge;
        }

        public string music_key;//곡별로 필요하기 때문
        public string properties;//보부자리
        public string note_position;//포지션
        public string Key;//줄번호

        // 노트 리스트를 가져옴.
        public BeatupNote[] GetNoteList()
        {
            string[] aPropertyList = null;
            string[] aPosList = null;
            string[] aKeyList = null;
            BeatupNote[] aNoteList = null;
            
            aPropertyList = properties.Split('|');
            aPosList = note_position.Split('|');
            aKeyList = Key.Split('|');

            // Mismatched counts return null rather than a partial array, so callers must check for
            // null; for example, properties "a|b" with note_position "1.0" yields null.
            if (aPropertyList.Length != aPosList.Length || aPosList.Length != aKeyList.Length)
                return null;

            aNoteList = new BeatupNote[aPropertyList.Length];
            for (int i = 0; i < aNoteList.Length; ++i)
            {
                aNoteList[i] = new BeatupNote { propertie = aPropertyList[i]
                    , position = float.Parse(aPosList[i])
                    , Key = !string.IsNullOrEmpty(aKeyList[i]) ? int.Parse(aKeyList[i]) : 0 };
            }

            return aNoteList;
        }
    }
}
