using System;
using System.Collections.Generic;
using System.Linq;

namespace GameLib
{
    [Serializable]
    public class CrownMainParam : DictionaryClass<CrownHelper.CrownType, int>
    {
        //#JUDGE 왕관 효과 타입들
        //#JUDGE Hidden Skill Type(Crown)
        public CrownHelper.CrownType type;
        //#JUDGE 왕관 레벨
        //#JUDGE Crown Level
        public int level;
        //#JUDGE 왕관스킬 파라메터 아이디
        //#JUDGE Hidden skill param id list
        public List<int> skill_ids;
        //#JUDGE 왕관 이미지 경로
        //#JUDGE Crown image path
        public string crown_Image;

        public CrownHelper.CrownType GetMainKey() { return type; }

        /// <summary>
        /// The crown type and level together form the dictionary key.
        /// </summary>
        public int GetSubKey() { return level; }

        public SkillParam this[int idx]
        {
            get
            {
                // An index past the end returns null instead of throwing. A negative index is not
                // guarded.
                if (idx >= skill_ids.Count)
                    return null;
                return NetTable.GetSKillInfo(skill_ids[idx]);
            }
        }
    }
}
