using UnityEngine;

namespace GameLib
{
    /// <summary>
    /// 네크워크 상태
    /// </summary>
    public enum NET_PLAYER_STATE
    {
        /// <summary>
        /// LOADING is 0 and is the default state. END is 7.
        /// </summary>
        LOADING = 0,
        ENTER,
        UPDATE,
        EXIT,
        TIMEOUT,
        SUCCESS,
        FAIL,
        END,
        READY,
        SYNC,
        VIEW_SYNC,
        SCORE,
        DONE,
        CLEAR_FAIL,
        CLAER_SUCCESS,
        LOAD_COMPLETE,
        LOAD_FAIL,
        /// <summary>
        /// NONE and WAIT name the default state (0); DISCONNECT is the server's state 4.
        /// </summary>
        NONE = LOADING,
        WAIT = LOADING,
        DISCONNECT = TIMEOUT,
    }

    /// <summary>
    /// 네트워크 팀
    /// </summary>
    public enum NET_PLAYER_GROUP
    {
        TEAM_A = 0,     //붉은 AI들
        TEAM_B = 1,     //푸른 AI들
        TEAM_C = 2,     //자유대전에서 적측 AI 전체
        /// <summary>
        /// TEAM_D is 4, not 3. No group uses the value 3.
        /// </summary>
        TEAM_D = 4,     //자유대전에서 아군측 AI 전체
        /// <summary>
        /// NONE is 99, apart from the team values.
        /// </summary>
        NONE = 99,      //타클라이언트
        /// <summary>
        /// DRAW is 100: no team leads.
        /// </summary>
        DRAW = 100,
    }

}
