namespace GameLib
{
    using System.Collections.Generic;
    using UnityEngine;

    /// <summary>
    /// Content lists for the whole game, held in one asset so every table loads together. Unity
    /// serializes these public List fields; a renamed field loses its saved data, so odd spellings
    /// like loadinSceneList and senarioMap must stay as they are.
    /// </summary>
    public class GameDataTable : ScriptableObject
    {
        // 아바타 의상
        public List<AvatarCostumeParam> avatarCostumeList;
        // 음악
        public List<MusicParam>         musicList;
        // NPC
        public List<NPCParam>           npcList;
        // 스토리
        public List<StoryParam>         storyList;
        // 이벤트 스토리
        public List<EventStoryParam>    eventStoryList;
        // 스토리 미션
        public List<StoryMissionParam>  storyMissionList;
        // (선택)터치 텍스트 (키노트, npc 말풍선, emoticon, music ment )
        public List<ObjectTextParam>    objectTextList;
        // 곡별멘트
        public List<MusicTextParam> musicTextList;
        // 이모티콘
        public List<EmoticonParam>  emoticonList;
        // npc멘트
        public List<NpcMentTextParam> npcMentTextList;
        // 키노트
        public List<KeynoteParam>   keynoteList;
        // 모션
        public List<MotionParam>    motionList;
        // 로딩 화면
        public List<LoadingSceneParam>  loadinSceneList;
        // 펫
        public List<PetParam> petList;
        // DJBox
        public List<DJBoxParam> djboxList;
        // 스테이지
        public List<StageParam> stageList;
        // 시나리오 맵
        public List<SenarioMap> senarioMap;
        // 미션 텍스트
        public List<MissionTxtParam> missionTextList;
        // 우편함 퀘스트
        public List<QuestParam> questRewardList;
        // 출석
        public List<AttendParam> attendParamList;
        // 재화 교환
        public List<ExchangeParam> exchangeParamList;
        // 스타등급
        public List<AvatarGradeParam> gradeParamList;
        // 보석
        public List<GemParam> gemParamList;
        // 이용권
        public List<TicketParam> ticketParamList;
        // 랭킹보상
        public List<RankRewwardParam> rankRewardParamList;
        // 튜토리얼
        public List<TutorialParam> tutorialParam;
        // 빔파이어 퀘스트
        public List<BmQuestParam> bmQuestList;
        // 비속어
        public List<BanwordParam> banwordList;
        // 연합 출석 보상
        public List<FamAttendRewardParam> famAttendRewardParamList;
        // (선택)UI 텍스트
        public List<UITextParam> uiTextList;
        // VIP 혜택
        public List<VipParam> vipCondition;
        // 매직 카드 습득
        public List<MagicCardObtain> magicCardObtainList;
        // 연합 스테이지
        public List<FamStageParam> famStageList;
        // 연합 교역
        public List<FamStoreParam> famStoreList;
        // 연합 도장
        public List<FamMarkParam> famMarkList;
        // 연합 버프
        public List<FamBuffParam> famBuffList;
        // 연합 지원 제한
        public List<FamSupportLimitParam> famSupportLimitList;
        // 아이템 상점
        public List<ItemStoreParam> itemStoreList;
        // 전투 파티
        public List<BattlePartyParam> battlePartyList;
        // 연합 전투 파티
        public List<BattlePartyFamParam> battlePartyFamList;
        // 커플 전투 파티
        public List<BattlePartyCoupleParam> battlePartyCoupleList;
        // 커플 등급
        public List<CoupleGradeParam> coupleGradeList;
        // 협동 전투
        public List<ScoreBattleParam> scoreBattleList;
        // 가이드 미션
        public List<GuideMissionParam> guideMissionList;
        // 커플 링
        public List<CoupleRingParam> coupleRingList;
        // 강화 정보
        public List<CoupleRingEnchantParam> coupleRingEnchantList;
        // 패셔니스타 테스트
        public List<FashionistasParam> fashionistasList;
        // 미션 이벤트
        public List<MissionEventParam> missionEventList;
        // 정원 아이템
        public List<GardenItemParam> gardenItemList;
        // 성장 패키지
        public List<GrowthPackageItemParam> growthItemList;
        // 새로운 도장
        public List<NewMarkParam> newmarkList;
        // 핵 툴 네임 데이터
        public List<HackToolName> hackToolList;
        // 이벤트 박스
        public List<EventBoxParam> eventBoxList;
        // 연합 버프 2
        public List<FamEffectBuffParam> famEffectBuffList;
        // 데코레이션 - 상점
        public List<DecoShopParam> decoShopList;
        // 데코레이션 - 닉네임
        public List<DecoParam> decoNickList;
        // 성장, 데일리, 데이터 보상
        public List<RecommendRewardItemParam> recRewardList;
        // sub 메뉴
        public List<SubMenuParam> subMenuList;
        // 왕관 정보
        public List<CrownMainParam> crownList;
        // 왕관 작 재료
        public List<CrownMaterialParam> crownMatarialList;
        // 스킬
        public List<SkillParam> SkillInfoList;
        // 데코 배경
        public List<DecoBackgroundParam> decoBackgroundList;
        // 비트업 노트
        public List<BeatupNoteParam> beatupNoteList;
        // 라이딩 틀
        public List<RidingGradeParam> ridingGradeList;
        // 토너먼트 연출
        public List<TournamentSpwanParam> tournamentSpwanList;
        // 토너먼트 보상
        public List<TournamentRewardParam> tournamentRewardList;
        // 커플 미션 이벤트
        public List<CoupleMissionParam> coupleMissionList;
        // VIP 티켓 상점
        public List<VipTicketShopParam> vipTicketShopList;
        // 커플 재료 상점
        public List<CoupleItemStoreParam> coupleItemStoreList;
        // 커플sr 레시피
        public List<CoupleSRingRecipeParam> coupleSRingRecipeList;
        // 등급별 강화 이펙트
        public List<GradeEffectParam> gradeEffectList;
        // 등급별 강화 jump
        public List<GradeJumpParam> gradeJumpList;

        /// <summary>
        /// ScriptableObject instances should come from ScriptableObject.CreInstance or an asset,
        /// not new; this constructor runs during Unity's own creation, so it must not touch Unity
        /// APIs or fill lists here.
        /// </summary>
        public GameDataTable()
        {
        }
    }
}
