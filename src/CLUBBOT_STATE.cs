/*
 * Names four bot states; DEFAULT is 0, so READY_ROOM is 3.
 */
using UnityEngine;

public enum CLUBBOT_STATE
{
    DEFAULT = 0,
    ENTER,
    ENTER_ROOM,
    READY_ROOM,
}
