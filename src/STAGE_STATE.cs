using System;

/// <summary>
/// 댄스 씬의 문제해결 스테이트 머신의 STATE를 정의하는 EnumClass
/// </summary>
[Serializable]
public enum STAGE_STATE
{
    /// <summary> 스테이지가 시작되는 단계(유저 아바타와 카메라)</summary>
    START               =0,

    /// <summary> 경쟁자 아바타, 카메라, 피버게이지의 단계</summary>
    NORMAL              =1,

    /// <summary> 최종 평가 피버 FEVER 단계</summary>
    FEVER               =2,

    /// <summary> 버스트 BURST 단계</summary>
    SHOWTIME            =3
}
