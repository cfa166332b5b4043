using UnityEngine;

/// <summary>
/// Pet state sent with each score (NetPlayer.petState); the values match the numbers that
/// MultiStageScoreCalculator.UpdteaPetState sets, and the rank panel reads state - 1 as the
/// pet's mention list.
/// </summary>
public enum AVATAR_PET_STATE
{
    IDLE = 0,
    HAPPY = 1,
    NOTE_CLEARED = 2,
    NOTE_MISSED = 3,
    CLEAR = 4,
}
