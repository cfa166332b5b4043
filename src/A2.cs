/*
 * Numbers the A2 steps in ascending order, from INIT (-1) through the intro, world map, stage and
 * result steps to TUTOA2_END (13).
 */
using UnityEngine;

public enum A2
{
    INIT = -(1),
    INTRO = 0,
    INTRO2 = 1,
    WORLD_MAP = 2,
    WORLD_MAP_DESC1 = 3,
    WORLD_MAP_DESC2 = 4,
    SELECT_STAGE = 5,
    READY = 6,
    PEER_DESC1 = 7,
    PEER_DESC2 = 8,
    BEGIN = 9,
    CLEAR = 10,
    GO_MAIN = 11,
    FAILE = 12,
    TUTOA2_END = 13,
}
