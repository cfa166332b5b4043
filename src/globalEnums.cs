using UnityEngine;

/// <summary>
/// 채팅 서버 상태
/// </summary>
public enum ChatState
{
    /// <summary>
    /// READY is 0 and is therefore the default. Later states count up by position, so CONNECT_P2P
    /// is 6.
    /// </summary>
    READY = 0,                  // 채팅 연결 ready 상태
    CONNECT_FIRE,               // 일반 채팅 서버를 연결 해야함.
    ENFORCE_CONNECT,            // 강제 연결해야할 대상이 있음.
    BEGIN_CONNECT,              // PvP 혹은 클럽에 들어가기 전에 강제 연결해야할 대상이 있음.
    CONNECT_FULL,               // 강제 연결 끝 + 일반 채팅서버 연결 끝
    CONNECT_MAIN,               // 메인 채팅 서버에 연결 되어 있음.
    CONNECT_P2P,                // P2P 채팅 서버를 잡아 야함.
};

/// <summary>
/// 커스텀 이벤트
/// </summary>
public enum CustomEvt
{
    // 우편보내기(아이템보내기)
    REMOVE_MAIL_BOX_ITEM = 0,

    // 우편함에서 수령하기
    REQUEST_GET_MAIL_GIFT,

    // 쪽지보내기 성공
    COMPLETE_SEND_MAIL,

    // 방초대요청을 보냄
    REQ_ROOM_INVITE,

    // 관객 초대 요청을 보냄
    REQ_ROOM_INVITE_OB,

    // 옵저버 강퇴
    REQ_OBSERVER_BAN,

    // 다른 유저 프로필에서 좋아요 정보 갱신 필요할 때
    REFRESH_PROFILE,
    /// <summary>
    /// Every event here takes its number from its position, so UPDATE_BADGE_OBJECT is 7. Inserting
    /// an event above shifts all that follow.
    /// </summary>
    UPDATE_BADGE_OBJECT,

    /// 인벤화면 새로고침
    REFRESH_BAG,

    /// 만약 대상이 되었다면	
    BE_COUPLE,

    /// 만약 대상을 되었다면
    BE_NICE,

    /// 패밀리 정보 갱신
    REFRESH_FAM_INFO,

    /// 커플 정보 갱신
    REFRESH_COUPLE_INFO,

    /// 의상탭 키기
    ACTIVE_COSTUME_PAGE,

    /// 의상 목록 새로고침
    REFRESH_OWN_COSTUME_LIST,

    /// 의상 세트 적용 완료
    EQUIP_ALL_COSTUME,

    /// 의상 몇개의 구매가 완료되거나 착용 상태 변경, 혹은 세트아이템 구매 상태 변경 등의 이벤트에서 발생되는 연구
    EQUIP_COSTUME,

    /// 자유대전 정보 갱신 (자유대전에 참여가 완료되었을 경우)
    REFRESH_TOURNAMENT,

    /// 인앱결제 실패
    IAP_FAILED,

    /// 결제 이벤트
    PAY_EVENT
}
