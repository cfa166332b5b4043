/*
 * Defines the A11 step values: INIT is -1, INTRO is 0 and TUTOA11_END is 1.
 */
using UnityEngine;

public enum A11
{
    INIT = -(1),
    INTRO = 0,
    TUTOA11_END = 1,
}
