/*
 * Defines the A12 step values: INIT is -1, INTRO is 0 and TUTOA12_END is 1.
 */
using UnityEngine;

public enum A12
{
    INIT = -(1),
    INTRO = 0,
    TUTOA12_END = 1,
}
