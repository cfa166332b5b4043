/*
 * Names five effect stamps and a None value.
 */
using UnityEngine;

namespace GameLib
{
    /// <summary>
    /// 스탬프 타입
    /// </summary>
    public enum StampType
    {
        effect_stamp_angry,
        effect_stamp_fun,
        effect_stamp_love,
        effect_stamp_rage,
        effect_stamp_surprise,
        /// <summary>
        /// None is -1, outside the values 0 to 4 that the five stamps take by counting up from the
        /// first member.
        /// </summary>
        None = -1
    }
}
