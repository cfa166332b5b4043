/*
 * Defines the A7 step values: INIT is -1, INTRO is 0 and TUTOA7_END is 1.
 */
using UnityEngine;

public enum A7
{
    INIT = -(1),
    INTRO = 0,
    TUTOA7_END = 1,
}
