/*
 * Defines the A10 step values: INIT is -1, INTRO is 0 and TUTOA10_END is 1.
 */
using UnityEngine;

public enum A10
{
    INIT = -(1),
    INTRO = 0,
    TUTOA10_END = 1,
}
