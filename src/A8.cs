/*
 * Defines the A8 step values: INIT is -1, INTRO is 0 and TUTOA8_END is 1.
 */
using UnityEngine;

public enum A8
{
    INIT = -(1),
    INTRO = 0,
    TUTOA8_END = 1,
}
