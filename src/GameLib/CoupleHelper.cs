/*
 * Static helpers over the couple tables. They derive the top couple level and top ring enchant,
 * find a grade entry by level, judge whether a couple can level up, and name the ring effect for
 * an enchant level. Grade IDs carry the level after one leading character. The two maxima are read
 * from the tables on first use and kept in static fields.
 */
using System.Collections.Generic;

namespace GameLib
{
    public static class CoupleHelper
    {
        public static readonly string PREFIX_COUPLE_GRADE_ID = "l{0:D4}";
        public enum CoupleRingEffect
        {
            EFFECT_1 = 5,
            EFFECT_2 = 10
        }

        #region PRIVATE
        private static int maxCoupleLvl = -1;
        private static int maxRingEnchant = -1;
        #endregion

        #region PUBLIC_PROPERTY
        public static int MAX_COUPLE_LEVEL
        {
            get
            {
                // The number of grade entries is taken as the top level; a count of zero or less
                // is fetched again on the next read.
                if (maxCoupleLvl <= 0)
                    maxCoupleLvl = NetTable.GetCoupleGradeListCount();

                return maxCoupleLvl;
            }
        }

        public static int MAX_COUPLE_RING_ENCHANT
        {
            get
            {
                if (maxRingEnchant <= 0)
                {
                    List<CoupleRingEnchantParam> list = NetTable.GetCoupleRingEnchantList();

                    for (int i = 0; i < list.Count; ++i)
                    {
                        // Keeps the largest upgrade_no, e.g. entries 0 to 15 give 15. If none is
                        // above zero, the scan repeats on each read.
                        if (maxRingEnchant <= list[i].upgrade_no)
                            maxRingEnchant = list[i].upgrade_no;
                    }
                }

                return maxRingEnchant;
            }
        }
        #endregion

        #region PUBLIC_METHOD
        public static CoupleGradeParam GetCoupleGradeParam(int pCoupleLvl)
        {
            List<CoupleGradeParam> list = NetTable.GetCoupleGradeList();
            int lvl;

            for (int i = 0; i < list.Count; ++i)
            {
                // Entries are matched by the level parsed from their ID, not by list position.
                lvl = GetCoupleGradeLvl(list[i].id);

                if (lvl == pCoupleLvl)
                    return list[i];
            }

            return null;
        }

        public static int GetCoupleGradeLvl(string pCoupleGradeID)
        {
            int l = 0;

            // Skips the first character, so "l0012" gives 12; a remainder that is not an integer
            // gives -1.
            if (int.TryParse(pCoupleGradeID.Substring(1), out l))
                return l;
            else
                return -1;
        }

        public enum LovePartyCondition
        {
            NOT_ABLE = 0,
            ABLE = 1,
            MAX_GRADE,
        }

        public static LovePartyCondition GetLovePartyCondition(int pCoupleLv, int pExp)
        {
            CoupleGradeParam param;

            if (pCoupleLv >= MAX_COUPLE_LEVEL)
            {
                return LovePartyCondition.MAX_GRADE;
            }
            else
            {
                param = GetCoupleGradeParam(pCoupleLv);

                // Reaching gradeup_cp_exp exactly counts as enough to level up.
                if (param.gradeup_cp_exp <= pExp)
                    return LovePartyCondition.ABLE;
                else
                    return LovePartyCondition.NOT_ABLE;
            }
        }

        public static string GetCoupleEffectName(int pEnchant)
        {
            // Uses the enum's 5 and 10 thresholds, e.g. 7 gives "eff_ring_03".
            if (pEnchant < (int)CoupleRingEffect.EFFECT_1)
                return string.Empty;
            else if (pEnchant < (int)CoupleRingEffect.EFFECT_2)
                return "eff_ring_03";
            else
                return "eff_ring_04";
        }
        #endregion
    }
}
