using UnityEngine;

namespace GameLib
{
    /// <summary>
    /// UDP 워치의 State
    /// </summary>
    public enum NET_UDP_CONTROLLER_STATE
    {
        /// <summary>
        /// Seven states, counting by position from WAIT = 0 to WEDDING_INGAME = 6.
        /// </summary>
        WAIT = 0,
        MAIN,
        PVP_LOBBY,
        PVPSTAGES_INGAME,
        CLUB_INGAME,
        BATTLEPARTY_INGAME,
        WEDDING_INGAME,
    }

    /// <summary>
    /// UDP 워치의 State 변경 커멘드
    /// </summary>
    public enum NET_UDP_CONTROLLER_TRANSITION
    {
        /// <summary>
        /// These have the same names and values as NET_UDP_CONTROLLER_STATE, so an int cast between
        /// the two keeps each pairing. Add or move members in both enums together.
        /// </summary>
        WAIT = 0,
        MAIN,
        PVP_LOBBY,
        PVPSTAGES_INGAME,
        CLUB_INGAME,
        BATTLEPARTY_INGAME,
        WEDDING_INGAME,
    }

    /// <summary>
    /// UDP를 이용한 채팅시스템의 ErrCode
    /// </summary>
    public enum UDP_ERROR_CODE
    {
        /// <summary>
        /// No code is 0, so a default-valued UDP_ERROR_CODE matches no named error.
        /// </summary>
        CLOSED = 1,
        INCORRECT_MSG_RECIVED = 2,
        NOT_INIT_SENDER = 3,
        /// <summary>
        /// UNKNOWN sits at 9999, apart from the small numbered codes.
        /// </summary>
        UNKNOWN = 9999,
    }

    /// <summary>
    /// 랭킹 모드
    /// </summary>
    public enum RANKING_MODE
    {
        /// <summary>
        /// All six modes are pinned, so reordering the lines keeps their values 0 to 5.
        /// </summary>
        STORY = 0,
        DANING_HALL = 1,
        LEVEL = 2,
        COUPLE = 3,
        FAM = 4,
        NICE = 5,
    }

    /// <summary>
    /// Each command's value is its position. set_switch_platform is 0 and set_plans_vote, the last,
    /// is 312, giving 313 commands. Inserting a member shifts every value below it. Renaming one
    /// changes the text that Enum.ToString yields for it.
    /// </summary>
    public enum CMD 
    {
        set_switch_platform = 0,    // 플래폼 전환
        tw_signup,                  // 트위터 가입
        tw_signin,                  // 트위터 로그인
        guest,                      // 게스트 가입/로그인
        signup,                     // 일반 가입 (네이버로그인으로 가입한 유저는 가입 커맨드 보내면 에러 날라감)
        signin,                     // 일반 로그인
        /// <summary>
        /// get_user_account is 6 and get_user_monetary is 7 by position.
        /// </summary>
        get_user_account,           // 계정정보(gem_vip_lv 폐기2019-05-02)
        get_user_monetary,          // 계정정보 콜차일드 (2019-05-02 생김)
        get_user_energy,            // 에너지
        set_ment,                   // 유저 모토변경
        get_user_ruby,              // 재화(보석, 럭키코인)
        get_badges,                 // 배지정보(day, week 필드 보내주지만 안씀 전체로만 씀)
        get_vip,                    // vip사용 이력
        set_vip_title,              // vip 타이틀변경
        set_vip_nick_color,         // vip 컬러변경
        set_nick_modify,            // 닉네임 변경
        set_gift_nick_modify_ticket,// 닉네임변경_쿠폰사용("token"는 앱패키지 명으로 보낸다")
        set_gem_sell,               // 젬 치환
        set_gem_exchange,           // 젬 교환
        set_dancer_upgrade,         // 희소성 등급
        get_gacha_free_cooltime,    // 무료가챠 쿨타임
        set_gacha_exec,             // 무료가챠 실행
        get_hottime,                // 핫타임 정보
        account_exists,             // 계정 확인
        set_magic_gacha_exec,       // 큐브 뽑기(마법)
        set_secret_exchange,        // 시크릿 티켓 교환
        get_block_info,             // 사건발생 여부
        set_photo,                  // 사진 촬영
        /// <summary>
        /// Keep this member in place even though its note marks it discarded. It is 28, and
        /// deleting it would shift every later command down by one.
        /// </summary>
        get_fam_buff,               // 패밀리 버프(폐기된 api입니다 "2019-04-29")
        set_rcmd,                   // 패밀리 추천등록
        set_signin_plus,            // 출석체크(플러스보상)
        get_signin_plus_info,       // 출석체크(플러스보상)
        set_profile_public,         // 프로필 공개여부 설정
        get_user_info,              // 유저 프로필 조회
        get_contents_mark_info,     // 컨텐츠 각인 정보 조회(린zmzm이랑 일루전)
        set_ticket_sell,            // 댄싱티켓 구입
        get_magic_gacha_acc_rewards,// 큐브뽑기 누적 보상 목록 조회(마법)
        set_magic_gacha_acc_rewards, // 큐브뽑기 누적 보상 받기(마법)
        get_user_coupons,           // 쿠폰 목록 
        get_winners,                // 아이디 어워드 수상자 확인
        get_costume_product_list,   // 콜체인지 의상 상품 목록
        set_surprise_dc_renew,      // 상품갱신기회 확보(Default)
        set_costume_purchase,       // 콜체인지 의상, ditto의상 구입
        get_costume_list,           // 콜체인지 보유 의상 목록
        get_costume_wearing,        // 콜체인지 장착 준비
        set_costume_puton,          // 콜체인지 의상 장착
        set_costume_takeoff,        // 콜체인지 의상 장착해제
        get_cody_list,              // 코디 목록
        set_cody_save,              // 코디 저장(기존 코디 있으면 덮어쓰기)
        set_cody_del,               // 코디 삭제
        set_cody_puton,             // 코디 변경
        get_fashion_sale,           // 패션인 여성의류 주간 판매 상품 확인
        set_vehicle_grade,          // 콜카 진화(등급)
        set_vehicle_disassemble,    // 콜카 분해
        get_friend_list,            // 친구 조회
        get_friend_recommand_list,  // 친구 추천 조회
        get_friend_find_list,       // 친구 찾기
        get_others_info,            // 친구 정보 확인
        set_friend_follow,          // 친구 신청 
        set_friend_unfollow,        // 친구 해제
        set_friend_gift,            // 친구 선물 보내기
        set_friend_gift_bulk,       // 친구 선물 보내기(전체 발송)
        get_couple_info,            // 커플 정보 조회
        set_couple_kiss,            // 커플 긴급뽀뽀
        set_couple_ment,            // 커플 긴급모토 변경
        set_couple_break,           // 커플 결별 요청
        get_platform_friend,        // 페이스북 친구 확인
        set_user_nice,              // 유저 좋아요 요청
        get_couple_req,             // 커플 신청 대기중인 정보
        set_couple_res,             // 커플 요청에 대한 응답
        get_player_connected,       // 친구 접속정보 얻기(온라인여부)
        get_couple_ex,              // 커플확장 정보 얻기
        get_ring_list,              // 반지 상품 목록
        set_ring_puton,             // 반지 장착
        set_ring_takeoff,           // 반지 해제
        set_ring_purchase,          // 반지 구매
        set_ring_up,                // 반지 강화
        set_couple_ex_reset,        // 커플확장 숫자 초기화
        get_rcmd_by_me,             // 같이 할래요!  추천 시도
        get_rcmd_status,            // 같이 할래요! 추천 내역 확인 (추천집계방식)
        set_rcmd_reward,            // 같이 할래요! 추천보물 받기
        /// <summary>
        /// get_story_record_list is 81. Its note marks it discarded, but it still holds a position
        /// that every later value depends on.
        /// </summary>
        get_story_record_list,      // 폐기
        /// <summary>
        /// get_story_team_recommand is 82. Removing it would renumber everything below.
        /// </summary>
        get_story_team_recommand,   // 팀 추천(폐기)
        set_story_ready,            // 미니게임 참여
        set_story_done,             // 미니게임 완료
        set_story_retry,            // 미니게임 재도전(컨텐츠로 이동 필요 ex. 패션인, 보물찾기...), 레벨체크필요
        get_story_rating_status,    // 에피소드 별점보상 내역 확인
        set_story_rating_complete,  // 에피소드 별점보상 받기
        set_story_immediately,      // 스테이지 바로가기 참여
        set_story_immediately_bulk, // 스테이지 바로가기 참여(대량 발송 OB 보너스 버전), 레벨 상관없이 즉시참여
        get_achiev_status,          // 업적 내역 확인
        get_achiev_dur_status,      // 기간업적 내역 확인
        get_achiev_success,         // 업적 달성 정보
        set_achiev_complete,        // 업적 보상받기
        set_achiev_dur_complete,    // 기간 업적 보상 받기
        get_bm_mission_status,      // (신규)비즈보드 경험치에 대한 주간미션
        set_bm_mission_complete,    // (신규)비즈보드 경험치에 대한 주간미션 보상
        get_quest_status,           // 비즈니스보드 퀘스트 
        set_quest_complete,         // 비즈니스보드 퀘스트 보상
        get_mission_event_status,   // 이벤트 - 일반 퀘스트 VIP관련 이벤트
        get_mission_event_clear_status, // 이벤트 - 발렌타인 데이의 경우? 2019 초코 이벤트 미션 클리어 상태 조회
        set_mission_event_complete, // 이벤트 - 일반 퀘스트 VIP관련 이벤트 보상받기
        set_mission_event_clear_complete, // 이벤트 - 발렌타인 데이의 경우? 2019 초코 이벤트 미션 보상받기
        /// <summary>
        /// get_tourn_utourn_rank_top5 is 103.
        /// </summary>
        get_tourn_utourn_rank_top5, // 자유대전 대회와 대회 top 5 랭킹 조회(모드별)
        get_my_tourn_utourn_rank,   // 내 대회 랭킹(모드별)
        get_tourn_utourn_rank_list, // 선택한 대회 랭킹 조회(모드별)
        get_top_rank,               // 명예의 전당 랭킹
        get_my_rank,                // 내 랭킹
        get_rank_list,              // 동네별 순위 (패밀리 리더보드) 
        set_rank_reward,            // 동네별 순위 - 보상받기
        get_nice_rank_top5,         // 좋아요 순위 - top5 
        get_nice_rank_list,         // 좋아요 랭킹 - 일반
        get_nice_season,            // 좋아요 시즌 ? 
        get_my_nice,                // 내 좋아요 개수 - 랭킹api와 상관없는 개수
        get_my_fan,                 // 팬 모집 정보 조회 - Id 레벨상승했는지, 추천한게 있는 지, 
        set_my_fan_service,         // 팬관리 하기
        set_my_fan_service_bulk,    // 팬관리 하기(대량)
        set_send_note,              // 쪽지보내기
        get_note_send_list,         // 쪽지 내역 
        get_note_recv_list,         // 쪽지 수신 목록
        set_note_read,              // 쪽지 확인
        set_note_del,               // 쪽지 삭제
        get_gift_list,              // 선물 목록
        set_gift_obtain,            // 선물 받기
        get_fam_note_recv_list,     // 패밀리 쪽지 수신 목록 
        set_fam_note_read,          // 패밀리 쪽지 확인
        set_fam_note_del,           // 패밀리 쪽지 삭제
        get_iap_list,               // 상점 상품 목록(캐쉬 상품)
        /// <summary>
        /// set_iap_done is 128 and set_exchange 129. Both hold positions that later values rely on.
        /// </summary>
        set_iap_done,               // 상점 구매 보상 수령 요청(더이상 디옛에서 안사용하고있음으로 봐서 폐기 의심)
        set_exchange,               // 상점 교환(더이상 디옛에서 안사용하고있음으로 봐서 폐기 의심)
        get_ts_price,               // 후불금액 확인
        set_iap_ready,              // 구매 요청(유료상품 공통)
        set_secret_purchase,        // 일반 시크릿 상품 구매 요청
        get_secret_list,            // 일반 상품 목록
        set_surprise_purchase,      // 댄스홀 시크릿 상품 구매 요청
        get_surprise_list,          // 댄스홀 상품 목록
        set_google_redeem,          // 구글 레더케 코드 확인
        get_upgrowth_package_status,// 패키지 리뷰업
        set_upgrowth_package_obtain,// 패키지 리뷰업
        get_iap_acc_event,          // 인앱결제 누적 이벤트
        get_plus_store_info,        // 플러스 상점 정보
        get_plus_store_rewards,     // 플러스 상점 상품 목록
        set_plus_store_purchase,    // 플러스 상점 스킯 구매
        set_plus_store_iap_ready,   // 플러스 상점 유료 상품 구매 신청
        set_plus_store_iap_done,    // 플러스 상점 유료 상품 구매 완결
        set_vip_store_purchase,     // vip 상점 캐쉬 구매 버전 (원하는 타입의 VIP를 구매)
        /// <summary>
        /// get_config is 146.
        /// </summary>
        get_config,                 // 기존 사용자 정보
        set_config,                 // 기존 사용자 정보 설정 
        set_attend,                 // 출석
        set_signout,                // 로그아웃
        set_secede,                 // 탈퇴 완료 
        revoke_secede,              // 탈퇴 철회 
        /// <summary>
        /// get_tutorial_status is 152 and set_tutorial_status 153.
        /// </summary>
        get_tutorial_status,        // 튜토리얼 진행도 확인
        set_tutorial_status,        // 튜토리얼 진행도 설정
        /// <summary>
        /// set_use_coupon is 154, set_new_attend 155 and set_secede_reserve 156.
        /// </summary>
        set_use_coupon,                 // 쿠폰 사용
        set_new_attend,             // new attend
        set_secede_reserve,         // 탈퇴 신청        
        get_signboard_hist,         // 간판 내역 조회
        set_signboard,              // 간판 변경 
        set_signboard_report,       // 커플간판 신고하기
        set_fam_establish,          // 패밀리 만들기
        get_fam_recommand,          // 패밀리 추천 목록 조회
        get_fam_join_req,           //픽업 리스트 
        get_fam_wait_confirm,       // 신청한 패밀리 대기 상태만 확인(대기 패밀리가 있는지 없는지 확인)
        get_fam_info,               // 패밀리 정보 상세 확인
        get_fam_users,              // 패밀리 일반멤버 리스트 확인
        set_fam_confirm,            // 패밀리 추천 리스트에서 가입 승인
        set_fam_manager,            // 패밀리 관리자 선정
        set_fam_master,             // 패밀리 마스터 권한을 양도
        set_fam_reject,             // 패밀리 추천 리스트에서 가입 거절
        set_fam_banish,             // 패밀리 맴버 퇴출
        set_fam_ctg,                // 패밀리 카테고리/ 패밀리 지방 수정
        set_fam_confirm_type,       // 패밀리 가입 방식 수정
        set_fam_notice,             // 패밀리 공지사항
        get_fam_attend,             // 패밀리 출석체크 상태 조회
        set_fam_join_req,           // 패밀리 가입 요청
        set_fam_join_req_cancel,    // 패밀리 가입 요청 취소
        get_fam_wait_users,         // 패밀리 대기자 리스트 확인
        set_fam_leave,              // 패밀리 탈퇴
        set_fam_attend,             // 패밀리 출석 - 출석파써 같은거 
        get_fam_non_attend_member,  // 미출석 패밀리멤버 목록
        get_fam_history,            // 패밀리 출석 히스토리 내역조회
        set_fam_store_purchase,     // 패밀리 상점 구매 요청
        get_fam_supply,             // 패밀리 원조 신청 조회 - MP_ME_U 결혼할 때 필요한가
        set_fam_supply,             // 패밀리 원조 요청하기 - MP_ME_U 결혼할 때 필요한가
        set_fam_battle_ready,       // 패밀리 대 패밀리 대전 참가신청
        get_fam_battle_camp,        // 패밀리 대전 진영 확인
        set_fam_battle_done,        // 패밀리 대전 종료
        set_fam_mark,               // 패밀리 각인하기
        set_fam_battle_cnt_reset,   // 패밀리 대전 다시하기
        get_fam_battle_reset_price, // 패밀리 대전 다시하기 가격
        get_fam_today_cnt,          // 패밀리 원조 남은 횟수
        set_fam_name_modify,        // 패밀리 이름 변경
        set_fam_new_manager,        // 패밀리 이민가기
        get_fam_notice_board,       // 패밀리 이벤트 이미지 확인
        set_fam_notice_board,       // 패밀리 이벤트 이미지 수정
        get_fam_board,              // 패밀리 게시판
        set_fam_post_reg,           // 패밀리 게시글 등록
        set_fam_post_del,           // 패밀리 게시글 삭제
        get_fam_mission,            // 패밀리 공동구매 리스트
        get_fam_monetary_buff,      //패밀리 버프 상세조회
        set_fam_donate,             // 패밀리에게 기부하기
        get_fam_donate,             //  패밀리 기부 리스트
        set_fam_event_store_purchase, // 패밀리 이벤트테스트 - 구매 응답
        set_fam_buff_up,            // 패밀리 매점 버프 증가
        get_fam_event_store,        // 패밀리 이벤트 테스트 스토어 정보조회
        get_item_product_list,      // 아이템샵 목록 조회
        set_item_purchase,          // 일반 아이템 구매요청
        get_item_list,              // 아이템 보유 조회
        get_item_battleparty_info,  // 배틀 파티 정보 조회
        set_item_battleparty_reset, // 배틀 파티 초기화
        set_ticket_purchase,        // 유료 아이템샵 구매 응답
        /// <summary>
        /// get_score_list is 212 and get_score_info 213. Both are noted as discarded but must stay
        /// to keep the numbering below them.
        /// </summary>
        get_score_list,             // 스코어 배틀 대기 콜예정(폐기된 api "2019-05-28") 
        get_score_info,             // 스코어 배틀 상세 조회 콜예정(폐기된 api "2019-05-28")
        get_score_cnt,              // 스코어 배틀 도전 횟수 조회
        set_score_ready,            // 스코어 배틀 시작 알림
        set_score_done,             // 스코어 배틀 보고
        get_score_charge,           // 스코어 배틀 충전 확인
        set_score_charge,           // 스코어 배틀 충전
        get_score_valid_check,      // 보상 지급 전유효 확인
        get_score_week_reward,      // 보상 지급
        set_score_week_reward,      // 보상 지급
        get_fashion_list,           // 패션인 주간 대회 목록
        get_fashion_info,           // 패션인 대회 상세
        set_fashion_enter,          // 패션인 대회 도전의사 전달
        set_fashion_match,          // 패션인 대회 매칭 요청
        get_fashion_id,             // 네트워크 닉 > 쪽지 발송용
        set_fashion_vote,           // 패션인 대회 투표
        get_fashion_dress,          // 패션인 의상 정보 얻어오기
        get_fashion_star,           // 패션인 스타붙여주기
        get_fashion_best_costume,   // 패션인 이전 대회 의상 조회
        get_fashion_vote,           // 패션인 대회 투표 조회
        set_fashion_reward,         // 패션인 보상 받기(코인/다이아)
        get_fashion_avatar,         // 패션인 FashionAvatar 조회
        get_fashion_valid_check,      // 보상 지급전 유효 확인
        get_garden_product_list,    // 꾸미기 상품 목록
        get_garden_couple_product_list, // 커플 정원 상품 목록
        get_garden_acc_box,         // 꾸미기 도구함 표시
        get_garden_friend_list,     // 꾸미기 남의 농장 표시
        set_garden_put_acc,         // 밭에 작물 심기
        set_garden_harvest,         // 밭에 작물 수확하기
        set_garden_acc_ex_reward,   // 업적 받기
        set_garden_help,            // 친구의 밭에 도움주기
        set_garden_acc_sell,        // 작물 판매
        set_garden_put_fertilizer,  // 다른 작물 심기, 작물 재배
        get_garden_open_garden_list, // 확장 가능 밭 리스트
        set_garden_product_remove,  // 밭에 있는 작물 제거
        set_garden_open_garden,     // 정원 확장
        set_garden_put_tonic,       // 정원 효능외 강화제
        set_garden_change_location, // 작물 위치 변경
        set_garden_acc_to_box,      // 작물을 밭에서 박스로
        set_garden_acc_to_tile,     // 작물을 박스에서 밭으로
        get_garden_time,            // 가든 전용 타임컨버터 서버시간을 조회
        set_garden_put_crop_all,    // 보유 씨앗을 모두 심기
        set_garden_couple_put_fertilizer, // 쌍둥이 보유 거름으로 재배하기
        set_garden_use_help,        // 도움 받아 물주기
        get_deco_product_list,      // 데코레이션 시즌상품 목록 조회
        set_deco_change,            // 데코레이션 데코스타일 변경
        set_deco_pack_change,       // 데코레이션 데코팩 변경
        get_deco_special,           // 데코팩 스페셜 조회
        set_deco_special,           // 데코팩 스페셜 적용
        get_deco_score_my_rank,     // 데코레이션 점수 순위 조회
        set_deco_score_mark,        // 다른 유저의 데코 순위 각인
        set_cr_up,                  // 기록 갱신
        get_estory_records,         // record 목록 (가장잘함 친한친구 부)
        get_estory_friends,         // 같이 플레이할 친구
        set_estory_ready,           // 게임시작
        set_estory_done,            // 게임결과 보내기
        set_estory_retry,           // 결과화면에서 재도전
        set_estory_friends_reset,   // 다른 친구 목록 20명 불러오기
        set_estory_store_purchase,  // e-story 상점에서 구매(줄당기기/리본마술)
        get_estory_store_list,      // 상점 상품 목록
        get_tourn_status,           // 공식 대회 시작, 끝시간 확인 + 종류
        get_tourn_rank_list,        // 자유대전 랭킹 목록(공식)
        set_tourn_reward,           // 자유대전 보상 받기(공식)
        set_tourn_join,             // 자유대전 참여 버튼(뉴비 체크)
        get_utourn_list,            // 유저 자유대전 목록
        get_utourn_status,          // 유저 자유대전 정보
        get_utourn_rank_list,       // 유저 자유대전 랭킹 리스트
        get_utourn_recommend_list,  // 유저 자유대전 추천 리스트
        set_utourn_create,          // 유저 자유대전 신청
        set_utourn_force_start,     // 유저 자유대전 강제 시작
        set_utourn_invite,          // 유저 자유대전 초대
        set_utourn_join,            // 유저 자유대전 참가
        set_utourn_reward,          // 유저 자유대전 보상
        set_utourn_leave,           // 유저 자유대전 탈퇴
        set_date_photo,             // 데이트 스폿 포토에 사용되는 API 
        set_date_photo_report,      // 사진 신고
        get_date_user_info,         // 사진 신고
        get_date_store_list,        // 포토 상점 상품리스트
        set_date_store_purchase,    // 포토 상점 코인 구매
        set_date_store_purchase_signboard,   // 포토 상점 간판 구매
        get_roulette_list,          // 룰렛 목록
        set_roulette_play,          // 룰렛 플레이 1회
        set_roulette_accu_reward,   // 누적 보상 받기
        set_couple_nickname,        // 커플 닉네임 변경
        get_couple_mission_statuses,// 커플 미션 진행률
        set_couple_mission_complete,// 커플 미션 보상 수령
        set_couple_mission_heartstamp_complete,// 커플 미션 하트스탬프 보상
        get_couple_inven_list,      // 경험치 보유 상품 목록
        set_couple_item_sell,       // 경험치 보유 상품 판매
        set_couple_item_upgrade,    // 경험치 보유 상품 업그레이드
        get_couple_monetary_list,   // 경험치 보유량
        set_make_special_couple_ring,//  특별커플반지 제작
        get_couple_break_notice,    // 결별신청 시간 확인
        get_couple_products_list,   // creators 상품 리스트
        set_couple_product_purchase,// creators 상품 구매
        set_couple_costume_sell,    // 사용하지 않는 creators 판매 
        get_couple_monetary_history,// 사용 히스토리
        /// <summary>
        /// wg_enter is 309.
        /// </summary>
        wg_enter,                   // 계정 이전
        set_plans_t1,               // 내가 설문응답
        get_plans,                  // 설문 올림픽 설문지 받아오기
        /// <summary>
        /// set_plans_vote is the last member, with value 312.
        /// </summary>
        set_plans_vote,             // 설문지에 대한 투표응답
    }
}
