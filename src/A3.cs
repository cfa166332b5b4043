/*
 * Numbers the A3 steps from INIT (-1) through the grade steps to TUTO3_END (5).
 */
using UnityEngine;

public enum A3
{
    INIT = -(1),
    INTRO = 0,
    GRADE_INFO = 1,
    GRADE_CONFIRM = 2,
    GRADE_ADVANCE = 3,
    GRADE_RESULT = 4,
    TUTO3_END = 5,
}
