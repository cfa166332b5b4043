using UnityEngine;

/// <summary>
/// 이벤트 상태
/// </summary>
public enum EVENT_STORY_STATE
{
    /// <summary>
    /// INIT is 0, so an unassigned state starts here. RESULT is 5.
    /// </summary>
    INIT = 0,           //초기화
    WAIT_INITCOMPLTE,   //모든 초기화가 완료될때까지 신호 기다림
    BEGIN,              //구동 준비
    PLAY,               //실제 진행
    ENDING,             //이벤트가 끝났을 때
    RESULT,             //리절트 UI 를 닫았을 때, 제일 뜬금없음
}

/// <summary>
/// 이벤트 전용 초기화 과정
/// </summary>
public enum EVENT_STORY_INIT
{
    /// <summary>
    /// Stages count up by position from NONE = 0 to DONE = 8. Inserting one shifts every later
    /// stage.
    /// </summary>
    NONE = 0,       //초기화안됨
    CHECK,          //유효체크
    ENVIRONMENT,    //이벤트를 위한 배경 로딩 시작
    CREATE_AVATARS, //이벤트를 위한 아바타들 생성 완료(GameLib.NetPlayer에 워킹 처리가 끝났을 때 신호)
    WAIT_MUSICSTATION, //뮤직스테이션 초기화까지 기다린다.
    LOAD_DANCE,     //이벤트를 위한 춤 리소스 로딩 완료
    INIT_AVATAR,    //이벤트를 위한 AI 초기화 완료
    INIT_UI,        //게임 초기화 UI 표시 및 가시성 확보, NPC 어바타 가시성 확보 및 대사 전송 등
    DONE,           //미니게임 구동까지 전부 완료
}
