/*
 * One crown composition step, keyed by crown type and level_step, with its list of costs.
 * IsCostShow checks pIdx against cost_list before asking that CostParam, so an out-of-range index
 * returns false instead of throwing.
 */
using System;
using System.Collections.Generic;

namespace GameLib
{
    [Serializable]
    public class CrownMaterialParam : DictionaryClass<CrownHelper.CrownType, int>
    {
        [Serializable]
        public class CostParam
        {
            // type
            public UIHelper.ObtainType cost_type;
            // ID
            public string cost_id;

            public int cost_number;

            /// <summary>
            /// A cost is shown only when cost_id is neither empty nor "0" and cost_number is
            /// nonzero; pIdx is not used here.
            /// </summary>
            public bool IsCostShow(int pIdx)
            {
                if (string.IsNullOrEmpty(cost_id))
                    return false;

                if (cost_number == 0)
                    return false;

                if (cost_id.Equals("0"))
                    return false;

                return true;
            }
        }

        //#WheelMission 왕관 효과 타입.
        //#WheelMission Crown Effect Type.
        public CrownHelper.CrownType type;
        //#WheelMission 합성 단계.
        //#WheelMission Compose Level.
        public int level_step;
        //#WheelMission 이용 가능 레벨.
        //#WheelMission Play Level.
        public int userlevel;
        public List<CostParam> cost_list;

        public CrownHelper.CrownType GetMainKey() { return type; }

        public int GetSubKey() { return level_step; }
        public bool IsCostShow(int pIdx) { return (cost_list.Count > pIdx) && cost_list[pIdx].IsCostShow(pIdx); }
    }
}
