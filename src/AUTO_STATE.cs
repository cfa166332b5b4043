/*
 * Names four states, HIDE through REWARD, with explicit values 0 to 3.
 */
using UnityEngine;

public enum AUTO_STATE
{
    HIDE = 0,
    COUNT = 1,
    PLAY = 2,
    REWARD = 3,
}
