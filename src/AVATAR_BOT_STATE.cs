/*
 * Only CREATE has an explicit value (0); the rest count up from it, so ENDING is 8.
 */
using UnityEngine;

public enum AVATAR_BOT_STATE
{
    CREATE = 0,
    SPWAN,
    GEN_COMPLETE,
    INGAME,
    WAIT_SYNC,
    PRTIME,
    PARTHNER_SELECT,
    DANCE,	
	ENDING		
}
