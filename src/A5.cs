/*
 * Numbers the A5 steps from INIT (-1) through the record and room steps to TUTOA5_END (7).
 */
using UnityEngine;

public enum A5
{
    INIT = -(1),
    INTRO = 0,
    RECENT_RECORD = 1,
    ROOM_FIND = 2,
    IMMEDIATLY_JOIN = 3,
    MAKE_ROOM = 4,
    MAKE_ROOM_DESC = 5,
    MAKE_GUIDE = 6,
    TUTOA5_END = 7,
}
