/*
 * Numbers club states; INIT (-99) and WAIT (-98) sit apart from the unbroken sequence that runs
 * from ALLOC (0) to ENFORCE_TO_ROOM (12).
 */
using UnityEngine;

public enum CLUB_STATE
{
    INIT = -99,   
    WAIT = -98,
    ALLOC = 0,
    READY =1,
    VOTE =2,
    VOTE_RESULT_WAIT = 3,
    PLAY_MUSIC = 4,
    PRTIME = 5,
    READY_PARTHNER = 6,
    PARTHNER_SELECT = 7,
    DANCE_READY = 8,
    DANCE = 9,
    ENDING = 10,
    GAME_RESULT = 11,
    ENFORCE_TO_ROOM = 12,
}
