/*
 * Names camera states for intros, dancing, finishes, story results, club, fam, battle and wedding
 * shots.
 */
using UnityEngine;

namespace GameLib
{
    /// <summary>
    /// AvatarCamera의 스테이트 값.
    /// </summary>
    public enum STAGE_CAMERA_STATE
    {
        /// <summary>
        /// Values count up from 0 with no gaps, so inserting a member renumbers every later one;
        /// WEDDING_SUCCESS is 22.
        /// </summary>
        DEFAULT = 0,
        NORMAL_INTRO,
        BOSS_INTRO,
        DANCING_NORMAL,
        DANCING_FAIL,
        FINISH_WIN,
        FINISH_LOSE,
        ENEMY_KO,
        RESULT,
        STORY_WIN,
        STORY_LOSE,
        STOP_PVP_CAMERA,
        CLUB_SELECTPARTHNER,
        CLUB_BASE_DANCE,
        CLUB_COLLABO_A,
        CLUB_COLLABO_B,
        FAM_FOCUS_CENTER,
        FAM_FOCUS_CUTSCENE,
        FAM_WIN,
        FAM_LOSE,
        BATTLE_SHOWNPC,
        BATTLE_SHOWUSER,
        WEDDING_SUCCESS,
    }
}
