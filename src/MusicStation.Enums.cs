/// <summary>
/// 조작 모드
/// </summary>
public enum MUSICSTATION_CONTROLL_MODE
{
    /// <summary>
    /// STANDARD is 0 and is the default control mode.
    /// </summary>
    STANDARD = 0,       //스탠다드
    BUBBLE,             //방방이
    BEATUP,             //비트업
}

/// <summary>
/// 노트 스킨
/// </summary>
public enum MUSICSTATION_NOTE_SKIN
{
    /// <summary>
    /// NORMAL is 0 and is the default skin.
    /// </summary>
    NORMAL = 0,         //일반
    HEART,              //하트
}

/// <summary>
/// 노트 터치 평가
/// </summary>
public enum MUSICSTATION_TOUCH_TEMPO_JUDGE
{
    /// <summary>
    /// NONE is 0, so an unset judgement means no judgement at all, not MISS.
    /// </summary>
    NONE = 0,           //판정불가
    PERFECT,            //완벽
    GREAT,              //아주좋음
    COOL,               //괜찮음
    BAD,                //별로
    MISS,               //놓침
}

/// <summary>
/// Madi kind passed as the animation index of updateMadiCallback by the standard tempo bar.
/// </summary>
public enum MUSICSTATION_MADI_TYPE
{
    NORMAL = 0,
}
