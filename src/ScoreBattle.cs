using UnityEngine;

/// <summary>
/// 스코어 배틀 초기화
/// </summary>
public enum SCORE_BATTLE_INIT
{
    /// <summary>
    /// Stages count up by position from NONE = 0, so DONE is 8.
    /// </summary>
    NONE = 0,       //초기화안됨
    CHECK,          //유효체크
    ENVIRONMENT,    //배경 로딩 시작
    CREATE_AVATARS, //아바타들 생성 완료(GameLib.NetPlayer에 워킹 처리가 끝났을 때 신호)
    WAIT_MUSICSTATION, //뮤직스테이션 초기화까지 기다린다.
    LOAD_DANCE,     //춤 리소스 로딩 완료
    INIT_AVATAR,    //AI 초기화 완료
    INIT_UI,        //UI 초기화 UI 표시 및 가시성 확보 등
    DONE,           //구동까지 전부 완료
}

/// <summary>
/// 스코어배틀 상태
/// </summary>
public enum SCORE_BATTLE_STATE
{
    /// <summary>
    /// INIT is 0 and is what an unassigned state holds.
    /// </summary>
    INIT = 0,           //초기화
    WAIT_INITCOMPLTE,   //모든 초기화가 완료될때까지 신호 기다림
    BEGIN,              //구동 준비
    PLAY,               //실제 진행
    ENDING,             //끝났을 때
    RESULT,             //리절트 UI 를 닫았을 때
}
