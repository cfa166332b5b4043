/*
 * Names five chat transitions, counting from TO_DISCONNECT (0) to TO_PVP (4).
 */
using UnityEngine;

public enum ChAT_TRANSITION
{
    TO_DISCONNECT = 0,
    TO_ENFORCE_CONNECT,
    TO_BEGIN_CONNECT,
    TO_MAIN,
    TO_PVP
}
