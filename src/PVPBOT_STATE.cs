/*
 * Six bot states, counting from DEFAULT (0) to ENDING (5).
 */
using UnityEngine;

public enum  PVPBOT_STATE
{
    DEFAULT = 0,
    ENTER,
    READY,
    ENTERTO_ROOM,
    PLAYING,
    ENDING
}
