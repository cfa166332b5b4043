using UnityEngine;

/// <summary>
/// 튜토리얼 타입 별로 다른 qGirl을 다른 위치에 위치시키도록 사용되는 상태값.
/// </summary>
public enum TUTORIAL_STORYMODE
{
    /// <summary>
    /// INIT, PROLOGUE_SPEECH and PLAY_READY are negative, so a default of 0 lands on PLAY_INTRO.
    /// </summary>
    INIT = -(3),
    PROLOGUE_SPEECH = -(2),
    PLAY_READY = -(1),
    PLAY_INTRO = 0,
    PLAY_KEYNOTE = 1,
    PLAY_KEYNOTE_INPUT = 2,
    PLAY_INPUT_RESULT = 3,
    PLAY_JUDGEMENT_PREV = 4,
    PLAY_JUDGEMENT = 5,
    PLAY_FREE_INPUT = 6,
    PLAY_FREE_FAIL = 7,
    PLAY_FREE_SKIP = 8,
    PLAY_SCORE_DESC = 9,
    PLAY_SHOWTIME_DESC = 10,
    PLAY_FINISH = 11,
    /// <summary>
    /// No member has the value 12. EPILOGUE_SPEECH follows PLAY_FINISH as 13.
    /// </summary>
    EPILOGUE_SPEECH = 13,
    TUTOA1_END = 14,
}
