/*
 * Numbers the A4 steps from INIT (-1) through the costume, ticket and purchase steps to TUTO4_END
 * (6).
 */
using UnityEngine;

public enum A4
{
    INIT = -(1),
    INTRO = 0,
    COSTUME_SELECT = 1,
    COSTUME_POP = 2,
    SELECT_TICKET = 3,
    USE_TICKET = 4,
    PURCHASE = 5,
    TUTO4_END = 6,
}
