/*
 * Defines the A6 step values: INIT is -1, INTRO is 0 and TUTOA6_END is 1.
 */
using UnityEngine;

public enum A6
{
    INIT = -(1),
    INTRO = 0,
    TUTOA6_END = 1,
}
