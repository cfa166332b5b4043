/*
 * Names L, R and M as 0 to 2, with ALL as 3.
 */
using UnityEngine;

namespace GameLib
{
    public enum ActiveNpc
    {
        L = 0,
        R = 1,
        M = 2,
        ALL = 3,
    }
}
