/*
 * Holds the game's data tables in static fields and answers lookups on them. LoadForce takes one
 * GameDataTable from ResourceManager, keeps many of its lists as they are, indexes others into
 * dictionaries by an id field, and sets isLoadComplete as its last step. Init runs that load at
 * most once. Clear empties the tables and resets the flag so the next Init loads again. System
 * texts come from a separate JSON resource through LoadSystemTable, which LoadForce calls only
 * when asked. The static getters read the shared fields directly and rely on a completed load;
 * list getters scan for the first match or null, keyed getters go through the dictionaries, and
 * two helpers turn pipe-separated reward strings into ObtainObj records.
 */
namespace GameLib
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using UnityEngine;

	public class NetTable
	{
		/// <summary>
		/// The three battle party tables, one for each PvP mode, are private and are reached
		/// through GetBattlePartyList, which picks one by UIHelper.PvpMode.
		/// </summary>
		private static List<BattlePartyParam> battlePartyList;
		private static List<BattlePartyFamParam> fambattlePartyList;
		private static List<BattlePartyCoupleParam> coupleBattbleBattlePartyList;
		/// <summary>
		/// Assigned directly from the loaded GameDataTable, so it is the same list instance that
		/// table holds; Clear empties it in place.
		/// </summary>
		public static List<LoadingSceneParam> loadinSceneList;
		/// <summary>
		/// Index over djboxList keyed by djbox_id. LoadForce rebuilds it with Add, so two rows with
		/// the same djbox_id make the load throw.
		/// </summary>
		public static Dictionary<string, DJBoxParam> djboxListDictionary = new Dictionary<string, DJBoxParam>();
		public static List<DJBoxParam> djboxList;
		public static List<GemParam> gemParamList;
		/// <summary>
		/// Maps each ticket's ticket_key to its revalue. Clear does not touch it; only the next
		/// LoadForce replaces it.
		/// </summary>
		public static Dictionary<string, int> ticketValueDic;
		public static List<RankRewwardParam> rankRewardParamList;
		public static List<TutorialParam> tutorialParam;
		public static List<BmQuestParam> bmQuestList;
		/// <summary>
		/// Maps btns to mark_num. LoadForce clears and refills it; Clear leaves it alone.
		/// </summary>
		public static Dictionary<string, int> newmarkDic = new Dictionary<string, int>();
		public static List<HackToolName> hackToolList;
		public static List<DecoShopParam> decoShopList;
		public static List<RecommendRewardItemParam> recRewardList;
		public static List<SubMenuParam> subMenuList;
		/// <summary>
		/// Key-to-content UI strings, created anew on each LoadForce. While it is null, GetUITxt
		/// answers "EmptyTable".
		/// </summary>
		public static Dictionary<string, string> uiTextList;
		/// <summary>
		/// VipParam rows keyed by their vip field, created anew on each LoadForce.
		/// </summary>
		public static Dictionary<string, VipParam> vipCondition;
		/// <summary>
		/// Two-level index built by CreateDic: the outer key is each row's main key and the inner
		/// key is its sub key. GetCrownInfo reads it with a crown type and a level.
		/// </summary>
		public static Dictionary<CrownHelper.CrownType, Dictionary<int, CrownMainParam>> crownDic;
		/// <summary>
		/// Same two-level shape for material rows. GetCrownMatarial reads one row and
		/// GetCrownMatarialGroup returns the whole inner dictionary for a crown type.
		/// </summary>
		public static Dictionary<CrownHelper.CrownType, Dictionary<int, CrownMaterialParam>> crownMatarialDic;
		/// <summary>
		/// For BATTLE_PARTY the stored list itself is returned, so a caller's edits change the
		/// table. The family and couple modes build a new list with ConvertAll on each call,
		/// casting each row to BattlePartyParam. Any other mode gets a new empty list.
		/// </summary>
		[NoToLua()]
        public static List<BattlePartyParam> GetBattlePartyList(UIHelper.PvpMode pMode)
        {
            switch (pMode)
            {
				case UIHelper.PvpMode.BATTLE_PARTY:
                    return  battlePartyList;
                case UIHelper.PvpMode.FAM_BATTLE_PARTY:
                    return fambattlePartyList.ConvertAll(x => (BattlePartyParam)x);
                case UIHelper.PvpMode.COUPLE_BATTLE_PARTY:
					return coupleBattbleBattlePartyList.ConvertAll(x => (BattlePartyParam)x);
				default:
                    return new List<BattlePartyParam>();
            }
        }
        /// <summary>
        /// Scans the list for the chosen mode and returns the first row whose crew_group and crew
        /// both match, or null. Example: mode FAM_BATTLE_PARTY, group 2, index 1 walks the
        /// converted family list until a row has crew_group 2 and crew 1.
        /// </summary>
        [NoToLua()]
        public static BattlePartyParam GetBattlePartyParam(UIHelper.PvpMode pMode, int pCrewGroup, int pCrewIdx)
        {
            List<BattlePartyParam> lvList = GetBattlePartyList(pMode);
            for (int i = 0; i < lvList.Count; i++)
            {
                if (lvList[i].crew_group == pCrewGroup && lvList[i].crew == pCrewIdx)
                {
                    return lvList[i];
                }
            }

            return null;
        }

		/// <summary>
		/// Both levels go through CheckKey before the indexer runs. A failed check on either the
		/// crown type or the level returns null.
		/// </summary>
		[NoToLua()]
		public static CrownMainParam GetCrownInfo(CrownHelper.CrownType pType, int plevel)
		{
			if(!crownDic.CheckKey(pType) || !crownDic[pType].CheckKey(plevel))
			{
				return null;
			}

			return crownDic[pType][plevel];
		}

		/// <summary>
		/// Same two-step check as GetCrownInfo, here on crownMatarialDic with a crown type and a
		/// level step.
		/// </summary>
		[NoToLua()]
		public static CrownMaterialParam GetCrownMatarial(CrownHelper.CrownType pType, int pLevelStep)
		{
			if(!crownMatarialDic.CheckKey(pType) || !crownMatarialDic[pType].CheckKey(pLevelStep))
			{
				return null;
			}

			return crownMatarialDic[pType][pLevelStep];
		}

		/// <summary>
		/// Returns the inner dictionary instance held in crownMatarialDic, not a copy, or null when
		/// the crown type has no rows.
		/// </summary>
		[NoToLua()]
		public static Dictionary<int, CrownMaterialParam> GetCrownMatarialGroup(CrownHelper.CrownType pType)
		{
			if(!crownMatarialDic.CheckKey(pType))
			{
				return null;
			}

			return crownMatarialDic[pType];
		}

		/// <summary>
		/// Reads skillInfoDic, which LoadForce fills keyed by skill_id. Unknown IDs give null.
		/// </summary>
		public static SkillParam GetSKillInfo (int pID)
		{
			if(!skillInfoDic.CheckKey(pID))
				return null;
			
			return skillInfoDic[pID];
		}

		/// <summary>
		/// The query is lazy, so Any and ToArray each run the lookups over pIDs. IDs with no skill
		/// are dropped, and if none resolve the result is null rather than an empty array. Example:
		/// IDs [3, 99, 5] with no skill 99 give a two-element array for 3 and 5; IDs [99] alone
		/// give null.
		/// </summary>
		public static SkillParam[] GetSKillsInfo (List<int> pIDs)
		{
			var lvInfos = pIDs.Select(x=>GetSKillInfo(x)).Where(info=>info != null);
			if(!lvInfos.Any())
				return null;
			
			return lvInfos.ToArray();
		}

		/// <summary>
		/// Keyed by costume_id and filled from avatarCostumeList during LoadForce with Add, so
		/// every costume_id must be unique for the load to finish.
		/// </summary>
		private static Dictionary<string, AvatarCostumeParam> avatarCostumeDictionary = new Dictionary<string, AvatarCostumeParam>();
		private static List<AvatarCostumeParam> avatarCostumeList;
		private static List<MusicParam> musicList;

		/// <summary>
		/// NPC rows keyed by their key field. GetNPCParamIndex walks this dictionary in enumeration
		/// order.
		/// </summary>
		private static Dictionary<string, NPCParam> npcDictionary = new Dictionary<string, NPCParam>();
		private static List<StoryParam> storyList;
		private static List<EventStoryParam> eventStoryList;
		private static List<StoryMissionParam> storyMissionList;
		/// <summary>
		/// Object text rows keyed by key, read by GetObjectTextParam and GetObjTxtTitle.
		/// </summary>
		private static Dictionary<string, ObjectTextParam> objectTextDictionary = new Dictionary<string, ObjectTextParam>();
		private static List<MusicTextParam> musicTextList;
		private static List<EmoticonParam> emoticonList;
		private static List<NpcMentTextParam> npcMentTextList;

		private static List<KeynoteParam> keynoteList;
		private static List<MotionParam> motionList;

		/// <summary>
		/// Pet rows keyed by pet_id.
		/// </summary>
		private static Dictionary<string, PetParam> petDictionary = new Dictionary<string, PetParam>();
		private static List<StageParam> stageList;
		private static List<SenarioMap> senarioMap;
		/// <summary>
		/// Mission text rows keyed by id.
		/// </summary>
		private static Dictionary<string, MissionTxtParam> missionTextDictionary = new Dictionary<string, MissionTxtParam>();
		private static List<QuestParam> questRewardList;
		private static List<AttendParam> attendParamList;
		private static List<ExchangeParam> exchangeParamList;
		private static List<AvatarGradeParam> gradeParamList;
		private static List<MagicCardObtain> magicCardObtainList;
		private static List<FamStageParam> famStageList;
		private static List<FamStoreParam> famStoreList;
		private static List<FamBuffParam> famBuffList;
		private static List<FamMarkParam> famMarkList;
		private static List<FamSupportLimitParam> famSupportLimitList;
		private static List<ItemStoreParam> itemStoreList;

		private static List<CoupleGradeParam> coupleGradeList;
		private static List<ScoreBattleParam> scoreBattleList;

		[NoToLua()]
		private static Dictionary<string, GuideMissionParam> guideMissionDictionary = new Dictionary<string, GuideMissionParam>();
		private static List<CoupleRingParam> coupleRingList;
		private static List<CoupleRingEnchantParam> coupleRingEnchantList;
		private static List<FashionistasParam> fashionistasList;
		private static List<MissionEventParam> missionEventList;
        private static List<GardenItemParam> gardenItemList;
        private static List<GrowthPackageItemParam> growthItemList;
		/// <summary>
		/// Event box rows keyed by eventbox_id.
		/// </summary>
		private static Dictionary<string, EventBoxParam> eventBoxDictionary = new Dictionary<string, EventBoxParam>();
		private static List<FamEffectBuffParam> famEffectBuffList;

		[NoToLua()]
		private static Dictionary<string, DecoParam> decoNickDictionary = new Dictionary<string, DecoParam>();

		[NoToLua()]
		private static Dictionary<string, string> systemTextList;
		/// <summary>
		/// Skill rows keyed by skill_id. LoadForce clears and refills it; Clear leaves it as it is.
		/// </summary>
		private static Dictionary<int, SkillParam> skillInfoDic = new Dictionary<int, SkillParam>();

        private static List<DecoBackgroundParam> decoBackgroundList;
        
		private static List<FamAttendRewardParam> famAttendRewardParamList;

		/// <summary>
		/// Beat-up note rows keyed by music_key.
		/// </summary>
		private static Dictionary<string, BeatupNoteParam> BeatupNoteListDictionary = new Dictionary<string, BeatupNoteParam>();


		private static List<RidingGradeParam> ridingGradeList;

		#region Tournament

		private static List<TournamentSpwanParam> tournamentSpwanList;
		/// <summary>
		/// Tournament reward rows keyed by ut_id.
		/// </summary>
		private static Dictionary<string, TournamentRewardParam> tournamentRewardDictionary = new Dictionary<string, TournamentRewardParam>();

		#endregion Tournament


		#region Couple Mission
		private static List<CoupleMissionParam> coupleMissionList;
		#endregion

		#region vip

		private static List<VipTicketShopParam> vipTicketShopList;

		#endregion vip

		#region CoupleItemStore
		/// <summary>
		/// Couple item store rows keyed by couple_item_id. The two list getters enumerate this
		/// dictionary directly.
		/// </summary>
		private static Dictionary<string, CoupleItemStoreParam> CoupleItemStoreDictionary = new Dictionary<string, CoupleItemStoreParam>();
		#endregion

		#region CoupleSRingRecipeParam

		//반지 교환 Trable

		private static List<CoupleSRingRecipeParam> coupleSRingRecipeList;
		#endregion

		#region GradeEffectDictionary
		/// <summary>
		/// Grade effect rows keyed by their integer grade.
		/// </summary>
		private static Dictionary<int, GradeEffectParam> GradeEffectDictionary = new Dictionary<int, GradeEffectParam>();
		#endregion GradeEffect

		private static List<GradeJumpParam> gradeJumpingList;

		/// <summary>
		/// Set true only as the last step of LoadForce and set back to false by Clear. Init and
		/// LoadForce both return early while it is true, so a second load needs Clear first.
		/// </summary>
		[NoToLua()]
		public static bool isLoadComplete = false;

		/// <summary>
		/// Does nothing until a load has completed, because before then the list fields are still
		/// null and calling Clear on them would throw.
		/// </summary>
		[NoToLua()]
		public static void Clear()
		{
			if(!isLoadComplete){
				return;
			}

			// The list fields point at the lists inside the loaded GameDataTable, so these calls
			// empty those lists as well.
			avatarCostumeDictionary.Clear();
			avatarCostumeList.Clear();
			musicList.Clear();
			npcDictionary.Clear();
			storyList.Clear();
			eventStoryList.Clear();

			storyMissionList.Clear();
			objectTextDictionary.Clear();
			musicTextList.Clear();
			emoticonList.Clear();
			npcMentTextList.Clear();
			keynoteList.Clear();

			motionList.Clear();
			loadinSceneList.Clear();
			petDictionary.Clear();
			djboxListDictionary.Clear();
			djboxList.Clear();

			stageList.Clear();
			senarioMap.Clear();
			missionTextDictionary.Clear();
			questRewardList.Clear();
			attendParamList.Clear();
			exchangeParamList.Clear();
			gradeParamList.Clear();

			gemParamList.Clear();
			rankRewardParamList.Clear();
			tutorialParam.Clear();
			bmQuestList.Clear();
			uiTextList.Clear();
			systemTextList.Clear();
			vipCondition.Clear();
			magicCardObtainList.Clear();
			famStageList.Clear();
			famStoreList.Clear();
			famMarkList.Clear();
			famBuffList.Clear();
			famSupportLimitList.Clear();
			itemStoreList.Clear();
			famAttendRewardParamList.Clear();
			battlePartyList.Clear();
			fambattlePartyList.Clear();
			coupleBattbleBattlePartyList.Clear();

			coupleGradeList.Clear();
			scoreBattleList.Clear();
			guideMissionDictionary.Clear();
			coupleRingList.Clear();
			coupleRingEnchantList.Clear();
			fashionistasList.Clear();
			missionEventList.Clear();
			gardenItemList.Clear();
			growthItemList.Clear();
			eventBoxDictionary.Clear();
			famEffectBuffList.Clear();
			decoNickDictionary.Clear();
			decoShopList.Clear();

			recRewardList.Clear();
			subMenuList.Clear();
			decoBackgroundList.Clear();
			BeatupNoteListDictionary.Clear();

			ridingGradeList.Clear();
			tournamentSpwanList.Clear();
			tournamentRewardDictionary.Clear();
			coupleMissionList.Clear();
			vipTicketShopList.Clear();
			CoupleItemStoreDictionary.Clear();

			coupleSRingRecipeList.Clear();
			GradeEffectDictionary.Clear();
			gradeJumpingList.Clear();
			// Resetting the flag last lets the next Init or LoadForce run a full load. Fields not
			// cleared above, such as ticketValueDic, newmarkDic, hackToolList, skillInfoDic and
			// the two crown dictionaries, keep their contents until that load replaces or refills
			// them.
			isLoadComplete = false;
		}

		/// <summary>
		/// Replaces systemTextList with a new dictionary on each call, then fills it from the JSON
		/// text of the "language_kr_system" game table resource, mapping each key to its
		/// content_for_service. Add throws on a repeated key, which leaves the new dictionary
		/// partly filled. It does not read or change isLoadComplete, so it can run on its own after
		/// Init, which skips it.
		/// </summary>
		[NoToLua()]
        public static void LoadSystemTable()
        {
            systemTextList = new Dictionary<string, string>();

			TextAsset lvTable = ResourceManager.LoadResourceGameTable("language_kr_system");
            List<SystemTextParam> lvDatas = new List<SystemTextParam>(NJson.Decode<SystemTextParam[]>(lvTable.text));

            for (int i = 0; i < lvDatas.Count; i++)
                systemTextList.Add(lvDatas[i].key, lvDatas[i].content_for_service);
        }

		/// <summary>
		/// Returns the object text's title. Both a null dictionary and a missing key give a message
		/// with the key appended. Example: a missing key "door" returns "NotFound Obj Txt List Key
		/// : door".
		/// </summary>
		[NoToLua()]
		public static string GetObjTxtTitle(string key)
		{
			if(objectTextDictionary == null)
			{
				return "NotFound Obj Txt List Key : " + key;
			}

			ObjectTextParam lvParam = GetObjectTextParam(key);
			return lvParam != null ? lvParam.title : "NotFound Obj Txt List Key : " + key;
		}

		/// <summary>
		/// True only when system text has been loaded and holds the key. Callers can test this
		/// before GetSystemTxt falls back to an error message.
		/// </summary>
		[NoToLua()]
		public static bool IsExistSystemText(string pKey)
		{
			return systemTextList != null && systemTextList.ContainsKey(pKey);
		}

		/// <summary>
		/// Falls back in two stages. A table that is not loaded gives "EmptyTable". A missing key
		/// uses the ERROR_SERVER_ERRORCODE entry as a format string with the key as {0}, or
		/// "Unknown Error Code : " plus the key if that entry is also absent. Example: a missing
		/// key "5003" with ERROR_SERVER_ERRORCODE set to "Error ({0})" returns "Error (5003)".
		/// </summary>
		[NoToLua()]
		public static string GetSystemTxt(string key)
		{
			if (systemTextList == null)
				return "EmptyTable";

			if (systemTextList.ContainsKey(key))
				return systemTextList[key];

			return systemTextList.ContainsKey("ERROR_SERVER_ERRORCODE") ? string.Format(systemTextList["ERROR_SERVER_ERRORCODE"], key) : string.Format("Unknown Error Code : {0}", key);
		}

		/// <summary>
		/// Gives "EmptyTable" before the first load and "UnKnown Error Code : " plus the key for a
		/// missing key, so callers get displayable text instead of null.
		/// </summary>
		[NoToLua()]
		public static string GetUITxt(string key)
		{
			if (uiTextList == null)
				return "EmptyTable";

			return uiTextList.ContainsKey(key) ? uiTextList[key] : "UnKnown Error Code : "+key;
		}

		/// <summary>
		/// The format string is whatever GetUITxt returns, so a missing key formats the fallback
		/// message. As with any string.Format call, a placeholder index beyond the supplied param
		/// count throws FormatException.
		/// </summary>
		[NoToLua()]
		public static string GetUIFormat(string key, params object[] param)
		{
			return string.Format(GetUITxt(key), param);
		}

		/// <summary>
		/// Loads at most once. If isLoadComplete is already true it returns true without touching
		/// the tables; otherwise it calls LoadForce(false), which skips LoadSystemTable. The result
		/// tells whether the tables are loaded afterwards.
		/// </summary>
		[NoToLua()]
		public static bool Init()
		{
			return isLoadComplete || LoadForce(false);
		}

		/// <summary>
		/// Returns early once a load has completed, so Clear must run before a reload. If
		/// ResourceManager gives a null GameDataTable, it returns false and leaves every field
		/// unchanged. Most dictionary indexes below use Add, so a repeated key throws partway
		/// through and leaves isLoadComplete false; the next Init then retries from the start.
		/// </summary>
		[NoToLua()]
		public static bool LoadForce(bool pInitSystemMessage = true)
		{
			if (isLoadComplete == true)
			{
				return isLoadComplete;
			}

            GameDataTable lvTable = ResourceManager.LoadGameTable();

            if (lvTable == null)
            {
				return isLoadComplete;
			}

			#region 아바타 의상
			avatarCostumeList = lvTable.avatarCostumeList;

			// avatarCostumeDictionary is cleared first, like the other dictionaries below, so a
			// reload after a failed attempt starts from an empty dictionary.
			avatarCostumeDictionary.Clear();
			for (int i = 0; i < avatarCostumeList.Count; i++)
			{
				avatarCostumeDictionary.Add(avatarCostumeList[i].costume_id, avatarCostumeList[i]);
			}

			#endregion 아바타 의상

			#region 음악 리스트
			musicList = lvTable.musicList;
			#endregion 음악 리스트

			#region NPC
			npcDictionary.Clear();

			for (int i = 0; i < lvTable.npcList.Count; i++)
			{
				NPCParam lvParam = lvTable.npcList[i];
				npcDictionary.Add(lvParam.key, lvParam);
			}
			#endregion NPC

			#region StoryParam
			storyList = lvTable.storyList;
			eventStoryList = lvTable.eventStoryList;
			#endregion StoryParam

			keynoteList = lvTable.keynoteList;
			motionList = lvTable.motionList;

            objectTextDictionary.Clear();
            for (int i = 0; i < lvTable.objectTextList.Count; i++)
            {
                ObjectTextParam lvParam = lvTable.objectTextList[i];
                // The ContainsKey check keeps the first row for each key. A later row with the
                // same key is skipped instead of making Add throw.
                if(!objectTextDictionary.ContainsKey(lvParam.key))
                    objectTextDictionary.Add(lvParam.key, lvParam);
            }

            musicTextList = lvTable.musicTextList;
            emoticonList = lvTable.emoticonList;

            #region 로딩씬 연출 (랜덤)
            loadinSceneList = lvTable.loadinSceneList;
            #endregion 로딩씬 연출 (랜덤)

            #region PetParameter 라이브 테이블
            petDictionary.Clear();
            for (int i = 0; i < lvTable.petList.Count; i++)
            {
                PetParam lvParam = lvTable.petList[i];
                petDictionary.Add(lvParam.pet_id, lvParam);
            }
            #endregion PetParameter 라이브 테이블

            #region BossParam 라이브 테이블
            djboxList = lvTable.djboxList;
			djboxListDictionary.Clear();
			for (int i = 0; i < djboxList.Count; i++)
			{
				DJBoxParam lvParam = djboxList[i];
				djboxListDictionary.Add(lvParam.djbox_id, lvParam);
			}
            #endregion BossParam 라이브 테이블

            stageList = lvTable.stageList;
            npcMentTextList = lvTable.npcMentTextList;

            missionTextDictionary.Clear();
            for (int i = 0; i < lvTable.missionTextList.Count; i++)
            {
                MissionTxtParam lvParam = lvTable.missionTextList[i];
                missionTextDictionary.Add(lvParam.id, lvParam);
            }

			#region Avatar Grade
            gradeParamList = lvTable.gradeParamList;
			#endregion Avatar Grade
			#region GemParam
			gemParamList = lvTable.gemParamList;
			#endregion

			#region TicketParamDic
			// ToDictionary replaces the previous dictionary instead of clearing it, and it throws
			// ArgumentException on a repeated ticket_key.
			ticketValueDic = lvTable.ticketParamList.ToDictionary(x => x.ticket_key, x => x.revalue);
			#endregion

			rankRewardParamList = lvTable.rankRewardParamList;
			tutorialParam = lvTable.tutorialParam;

            bmQuestList = lvTable.bmQuestList;
            senarioMap = lvTable.senarioMap;
			storyMissionList = lvTable.storyMissionList;
			questRewardList = lvTable.questRewardList;
			attendParamList = lvTable.attendParamList;
			exchangeParamList = lvTable.exchangeParamList;
			famAttendRewardParamList = lvTable.famAttendRewardParamList;
			magicCardObtainList = lvTable.magicCardObtainList;

			#region famtable
            famStageList = lvTable.famStageList;
			famStoreList = lvTable.famStoreList;
			famBuffList = lvTable.famBuffList;
			famMarkList = lvTable.famMarkList;
			famSupportLimitList = lvTable.famSupportLimitList;
            itemStoreList = lvTable.itemStoreList;

			// The family and couple lists keep their own row types. GetBattlePartyList casts them
			// to BattlePartyParam only when a caller asks for those modes.
			battlePartyList = lvTable.battlePartyList;
			fambattlePartyList = lvTable.battlePartyFamList;
			coupleBattbleBattlePartyList = lvTable.battlePartyCoupleList;

			coupleGradeList = lvTable.coupleGradeList;
			scoreBattleList = lvTable.scoreBattleList;
			#endregion famtable

            guideMissionDictionary.Clear();
			for (int i = 0; i < lvTable.guideMissionList.Count; i++)
			{
				GuideMissionParam lvParam = lvTable.guideMissionList[i];
				guideMissionDictionary.Add(lvParam.mission_id, lvParam);
			}

			coupleRingList = lvTable.coupleRingList;
			coupleRingEnchantList = lvTable.coupleRingEnchantList;
			fashionistasList = lvTable.fashionistasList;

			missionEventList = lvTable.missionEventList;

            gardenItemList = lvTable.gardenItemList;
            growthItemList = lvTable.growthItemList;

            // Cleared here rather than in Clear, so a reload starts this dictionary empty.
            newmarkDic.Clear();
            for (int i = 0; i < lvTable.newmarkList.Count; i++)
            {
                NewMarkParam lvParam = lvTable.newmarkList[i];
                newmarkDic.Add(lvParam.btns, lvParam.mark_num);
            }

            hackToolList = lvTable.hackToolList;

			#region guide
			eventBoxDictionary.Clear();
			for (int i = 0; i < lvTable.eventBoxList.Count; i++)
			{
				EventBoxParam lvParam = lvTable.eventBoxList[i];
				eventBoxDictionary.Add(lvParam.eventbox_id, lvParam);
			}
			famEffectBuffList = lvTable.famEffectBuffList;
			#endregion guide
	
			decoNickDictionary.Clear();
			for (int i = 0; i < lvTable.decoNickList.Count; i++)
			{
				DecoParam lvParam = lvTable.decoNickList[i];
				decoNickDictionary.Add(lvParam.deco_id, lvParam);
			}
			decoShopList = lvTable.decoShopList;
			recRewardList = lvTable.recRewardList;
			subMenuList = lvTable.subMenuList;

			// CreateDic assigns brand-new dictionaries through ref, so crown data from an earlier
			// load is dropped, not merged.
			CreateDic(ref crownDic , lvTable.crownList);
			CreateDic(ref crownMatarialDic , lvTable.crownMatarialList);

			skillInfoDic.Clear();
            for (int i = 0; i < lvTable.SkillInfoList.Count; i++)
            {
                SkillParam lvParam = lvTable.SkillInfoList[i];
                skillInfoDic.Add(lvParam.skill_id, lvParam);
            }

			decoBackgroundList = lvTable.decoBackgroundList;

			BeatupNoteListDictionary.Clear();
			for (int i = 0; i < lvTable.beatupNoteList.Count; i++)
			{
				BeatupNoteListDictionary.Add(lvTable.beatupNoteList[i].music_key, lvTable.beatupNoteList[i]);
			}

			ridingGradeList = lvTable.ridingGradeList;
			tournamentSpwanList = lvTable.tournamentSpwanList;

			tournamentRewardDictionary.Clear();
			for (int i = 0; i < lvTable.tournamentRewardList.Count; i++)
			{
				var lvValue = lvTable.tournamentRewardList[i];
				tournamentRewardDictionary.Add(lvValue.ut_id, lvValue);
			}

			coupleMissionList = lvTable.coupleMissionList;
			vipTicketShopList = lvTable.vipTicketShopList;

			CoupleItemStoreDictionary.Clear();
			for (int i = 0; i < lvTable.coupleItemStoreList.Count; i++)
			{
				string itemID = lvTable.coupleItemStoreList[i].couple_item_id;
				CoupleItemStoreDictionary.Add(itemID, lvTable.coupleItemStoreList[i]);
			}

			coupleSRingRecipeList = lvTable.coupleSRingRecipeList;

			GradeEffectDictionary.Clear();
			for (int i = 0; i < lvTable.gradeEffectList.Count; i++)
			{
				int grade = lvTable.gradeEffectList[i].grade;
				GradeEffectDictionary.Add(grade, lvTable.gradeEffectList[i]);
			}
			gradeJumpingList = lvTable.gradeJumpList;

			// uiTextList and vipCondition are replaced by new dictionaries rather than cleared, so
			// code still holding an old instance keeps seeing the old contents.
			uiTextList = new Dictionary<string, string>();
			for( int i=0; i<lvTable.uiTextList.Count; ++i )
			{
				uiTextList.Add( lvTable.uiTextList[i].key, lvTable.uiTextList[i].content );
			}

			vipCondition = new Dictionary<string, VipParam>();
			for( int i=0; i<lvTable.vipCondition.Count; ++i )
			{
				vipCondition.Add( lvTable.vipCondition[i].vip, lvTable.vipCondition[i] );
			}

			// System texts load here only when asked. Init passes false, so after Init the system
			// table has to come from a separate LoadSystemTable call.
			if (pInitSystemMessage)
            	LoadSystemTable();

			// The ban word list is handed to FilterHelper before the flag is set, so if this call
			// throws the load stays incomplete.
			FilterHelper.InitializeBanwordDic(lvTable.banwordList);

			#region 로딩 완료
			// Because the flag is set last, true means every step above ran without throwing.
			isLoadComplete = true;
			#endregion 로딩 완료
			
			return isLoadComplete;
		}

		/// <summary>
		/// Groups a flat list into a two-level dictionary by each row's GetMainKey and GetSubKey,
		/// which the DictionaryClass constraint provides. Example: rows with keys (A,1), (A,2) and
		/// (B,1) give {A: {1, 2}, B: {1}}. A repeated (main, sub) pair makes the inner Add throw.
		/// The ref parameter lets the caller's field receive the new dictionary.
		/// </summary>
		private static void CreateDic<TMK , TSK , TV>(ref Dictionary<TMK , Dictionary<TSK , TV>> pDic ,List<TV>pList) where TV : DictionaryClass<TMK,TSK>
		{
			pDic = new Dictionary<TMK, Dictionary<TSK, TV>>();
			for(int i =0 ;i < pList.Count; i++)
			{
				var lvParam = pList[i];
				if(!pDic.CheckKey(lvParam.GetMainKey()))
				{
					pDic.Add(lvParam.GetMainKey() , new Dictionary<TSK, TV>());
				}
				pDic[lvParam.GetMainKey()].Add(lvParam.GetSubKey() , lvParam);
			}
		}

		/// <summary>
		/// Splits three pipe-separated strings in parallel, and position i of each forms one
		/// ObtainObj. Any length mismatch returns null. A quantity that does not parse becomes 0
		/// instead of failing. Example: type "item|gold", id "A1|G", qty "3|x" give (item, A1, 3)
		/// and (gold, G, 0); qty "3" alone gives null, because the counts are 2 and 1.
		/// </summary>
		[NoToLua()]
		public static NetData.ObtainObj[] GetObtainArrayList(string pRewardType, string pRewardId, string pRewardQty)
        {
            string[] lvReward =  pRewardType.Split('|');
            string[] lvId = pRewardId.Split('|');
            string[] lvQty = pRewardQty.Split('|');

            // An empty string splits into one empty element, so three empty inputs produce a
            // single ObtainObj with empty type and id and quantity 0.
            if (lvReward.Length != lvId.Length)
                return null;

            if (lvReward.Length != lvQty.Length)
                return null;

            NetData.ObtainObj[] lvObtains = new NetData.ObtainObj[lvReward.Length];
            for (int i = 0; i < lvObtains.Length; i++)
            {
                NetData.ObtainObj lvObtain = new NetData.ObtainObj();
                lvObtain.type = lvReward[i];
                lvObtain.id = lvId[i];
                int qty = 0;
                int.TryParse(lvQty[i], out qty);
                lvObtain.qty_days = qty;
                lvObtains[i] = lvObtain;
            }

            return lvObtains;
        }

		/// <summary>
		/// Same parsing and quantity rule as GetObtainArrayList, with both length checks in one
		/// test, returning a List instead of an array.
		/// </summary>
		[NoToLua()]
		public static List<NetData.ObtainObj> GetObtainList(string pRewardType, string pRewardId, string pRewardQty)
		{
			string[] lvReward = pRewardType.Split('|');
			string[] lvId = pRewardId.Split('|');
			string[] lvQty = pRewardQty.Split('|');

			if (lvReward.Length != lvId.Length || lvReward.Length != lvQty.Length)
				return null;

			List<NetData.ObtainObj> lvObtains = new List<NetData.ObtainObj>();
			for (int i = 0; i < lvReward.Length; i++)
			{
				NetData.ObtainObj lvObtain = new NetData.ObtainObj();
				lvObtain.type = lvReward[i];
				lvObtain.id = lvId[i];
				int qty = 0;
				int.TryParse(lvQty[i], out qty);
				lvObtain.qty_days = qty;
				lvObtains.Add(lvObtain);
			}

			return lvObtains;
		}

		/// <summary>
		/// Collects attend rows whose attend_type equals attendtype, in table order. No match gives
		/// an empty list, not null.
		/// </summary>
		[NoToLua()]
		public static List<AttendParam> GetAttendParamList(int attendtype)
		{
			List<AttendParam> Paramlist = new List<AttendParam>();

			for (int i = 0; i < attendParamList.Count; i++)
			{
				AttendParam lvItem = attendParamList[i];
				if (lvItem.attend_type == attendtype)
				{
					Paramlist.Add(lvItem);
				}
			}
			return Paramlist;
		}

		/// <summary>
		/// Returns the stored list itself, so a caller's changes alter the table that the other
		/// costume getters scan.
		/// </summary>
		[NoToLua()]
		public static List<AvatarCostumeParam> GetAvatarCostumeList()
		{
			return avatarCostumeList;
		}

		/// <summary>
		/// Dictionary lookup by costume_id. The overloads below scan the list instead and add a
		/// parts or gender test.
		/// </summary>
		[NoToLua()]
		public static AvatarCostumeParam GetAvatarCostumeParam(string costumeID)
		{
			if (avatarCostumeDictionary.ContainsKey(costumeID))
				return avatarCostumeDictionary[costumeID];
			return null;
		}

		/// <summary>
		/// Returns the first row in list order whose costume_id and parts both match, or null.
		/// </summary>
		[NoToLua()]
        public static AvatarCostumeParam GetAvatarCostumeParam(string costumeID, UIHelper.PartsCostume parts)
		{
			for (int i = 0; i < avatarCostumeList.Count; ++i)
			{
				AvatarCostumeParam lvParam = avatarCostumeList[i];
				if (!lvParam.costume_id.Equals(costumeID))
				{
					continue;
				}

				if (lvParam.parts == parts)
				{
					return lvParam;
				}
			}

			return null;
		}

		/// <summary>
		/// Returns the first row whose costume_id and gender both match, or null. Gender is
		/// compared with string Equals, so the case must match.
		/// </summary>
		[NoToLua()]
		public static AvatarCostumeParam GetAvatarCostumeParam(string costumeID, string gender)
		{
			for (int i = 0; i < avatarCostumeList.Count; i++)
			{
				AvatarCostumeParam lvParam = avatarCostumeList[i];
				if (!lvParam.costume_id.Equals(costumeID) || !lvParam.gender.Equals(gender))
				{
					continue;
				}

				return lvParam;
			}

			return null;
		}

		/// <summary>
		/// Returns the first row whose thumbs equals the argument, or null.
		/// </summary>
		[NoToLua()]
		public static AvatarCostumeParam GetAvatarCostumeParamThumbs(string thumbs)
		{
			for (int i = 0; i < avatarCostumeList.Count; ++i)
			{
				AvatarCostumeParam lvParam = avatarCostumeList[i];
				if (lvParam.thumbs.Equals(thumbs))
				{
					return lvParam;
				}
			}

			return null;
		}


        /// <summary>
        /// Returns the first row with this set_id in table order. For a set with several rows, only
        /// the earliest one comes back.
        /// </summary>
        [NoToLua()]
		public static AvatarCostumeParam GetAvatarCostumeParamSetID(int setID)
        {
            for (int i = 0; i < avatarCostumeList.Count; i++)
            {
                AvatarCostumeParam lvParam = avatarCostumeList[i];
                if (lvParam.set_id == setID)
                    return lvParam;
            }
            return null;
        }
		
		/// <summary>
		/// Returns the first row of the set whose parts matches, or null.
		/// </summary>
		[NoToLua()]
		public static AvatarCostumeParam GetAvatarCostumeParamSetIDAndParts(int setID, UIHelper.PartsCostume parts)
		{
			for (int i = 0; i < avatarCostumeList.Count; i++)
			{
				AvatarCostumeParam lvParam = avatarCostumeList[i];
				if (lvParam.set_id != setID)
					continue;

				if (lvParam.parts == parts)
					return lvParam;
			}

			return null;
		}

		/// <summary>
		/// Returns the first row of the set whose gender matches and whose revalue differs from
		/// notEqualsRevalue. Example: set 7 with rows (F, revalue 0) and then (F, revalue 2), asked
		/// for gender F with notEqualsRevalue 0, returns the second row.
		/// </summary>
		[NoToLua()]
		public static AvatarCostumeParam GetAvatarCostumeParamSetIDAndGenderAndNotEqualsRevalue(int setID, string gender, int notEqualsRevalue)
		{
			for (int i = 0; i < avatarCostumeList.Count; i++)
			{
				AvatarCostumeParam lvParam = avatarCostumeList[i];
				if (lvParam.set_id != setID)
					continue;

				if (lvParam.gender.Equals(gender) && lvParam.revalue != notEqualsRevalue)
					return lvParam;
			}

			return null;
		}

		/// <summary>
		/// Returns the first row of the set whose view differs from notEqualsView, or null.
		/// </summary>
		[NoToLua()]
		public static AvatarCostumeParam GetAvatarCostumeParamSetIDAndNotEqualsView(int setID, int notEqualsView)
		{
			for (int i = 0; i < avatarCostumeList.Count; i++)
			{
				AvatarCostumeParam lvParam = avatarCostumeList[i];
				if (lvParam.set_id != setID)
					continue;

				if (lvParam.view != notEqualsView)
					return lvParam;
			}

			return null;
		}

		/// <summary>
		/// Collects every row with this set_id into a new list. An unknown set gives an empty list.
		/// </summary>
		[NoToLua()]
        public static List<AvatarCostumeParam> GetAvatarCostumeParamListSetID(int setID)
        {
            List<AvatarCostumeParam> lvList = new List<AvatarCostumeParam>();
            for (int i = 0; i < avatarCostumeList.Count; i++)
            {
                AvatarCostumeParam lvParam = avatarCostumeList[i];
                if (lvParam.set_id == setID)
                    lvList.Add(lvParam);
            }
            return lvList;
        }

		/// <summary>
		/// Collects every costume row for one part into a new list, in table order.
		/// </summary>
		[NoToLua()]
		public static List<AvatarCostumeParam> GetAvatarCostumeParamListParts(UIHelper.PartsCostume parts)
		{
			List<AvatarCostumeParam> lvList = new List<AvatarCostumeParam>();
			for (int i = 0; i < avatarCostumeList.Count; i++)
			{
				AvatarCostumeParam lvParam = avatarCostumeList[i];
				if (lvParam.parts == parts)
					lvList.Add(lvParam);
			}
			return lvList;
		}

		/// <summary>
		/// Collects rows that match both set_id and gender. An empty list means no match.
		/// </summary>
		[NoToLua()]
		public static List<AvatarCostumeParam> GetAvatarCostumeParamListSetIDAndGender(int setID, string gender)
		{
			List<AvatarCostumeParam> lvList = new List<AvatarCostumeParam>();
			for (int i = 0; i < avatarCostumeList.Count; i++)
			{
				AvatarCostumeParam lvParam = avatarCostumeList[i];
				if (lvParam.set_id == setID && lvParam.gender.Equals(gender))
					lvList.Add(lvParam);
			}
			return lvList;
		}

		/// <summary>
		/// Returns the stored grade list itself, not a copy.
		/// </summary>
		[NoToLua()]
        public static List<AvatarGradeParam> GetGradeParamList()
        {
            return gradeParamList;
        }

		/// <summary>
		/// Returns every grade row at or above the given grade, not only an exact match. Example:
		/// rows for grades 1 through 5 and grade 3 return the rows for 3, 4 and 5.
		/// </summary>
		[NoToLua()]
        public static List<AvatarGradeParam> GetGradeParamList(int grade)
        {
            List<AvatarGradeParam> lvList = new List<AvatarGradeParam>();

            for (int i = 0; i < gradeParamList.Count; i++)
            {
                AvatarGradeParam lvParam = gradeParamList[i];
                if (lvParam.grade >= grade)
                    lvList.Add(lvParam);            
            }
            return lvList;
        }

		/// <summary>
		/// Exact-grade lookup that returns the first matching row, or null.
		/// </summary>
		[NoToLua()]
		public static AvatarGradeParam GetAvatarGradeParam(int grade)
		{
			for (int i = 0; i < gradeParamList.Count; i++)
			{
				AvatarGradeParam lvParam = gradeParamList[i];
				if (lvParam.grade == grade)
					return lvParam;
			}

			return null;
		}

		/// <summary>
		/// Dictionary lookup by music_key. A missing key gives null.
		/// </summary>
		[NoToLua()]
        public static BeatupNoteParam GetBeatupNoteParam(string musicKey)
        {
            if (BeatupNoteListDictionary.ContainsKey(musicKey))
                return BeatupNoteListDictionary[musicKey];
            return null;
        }

		/// <summary>
		/// Returns the stored couple grade list itself.
		/// </summary>
		[NoToLua()]
        public static List<CoupleGradeParam> GetCoupleGradeList()
        {
            return coupleGradeList;
        }

		/// <summary>
		/// Count of the stored couple grade list. It reads the field directly, so it relies on a
		/// completed load.
		/// </summary>
		[NoToLua()]
		public static int GetCoupleGradeListCount()
		{
			return coupleGradeList.Count;
		}

		/// <summary>
		/// Returns the first couple grade row whose id matches, or null.
		/// </summary>
		[NoToLua()]
		public static CoupleGradeParam GetCoupleGradeParam(string id)
		{
            for (int i = 0; i < coupleGradeList.Count; i++)
            {
                CoupleGradeParam lvParam = coupleGradeList[i];
                if (lvParam.id.Equals(id))
                    return lvParam;
            }

            return null;
        }

		/// <summary>
		/// Returns the id's position in coupleGradeList, or -1 when it is absent. The index follows
		/// table order, so it lines up with the list from GetCoupleGradeList.
		/// </summary>
		[NoToLua()]
		public static int GetCoupleGradeParamIndex(string id)
		{
			int count = coupleGradeList.Count;
			for (int i = 0; i < count; ++i)
			{
				CoupleGradeParam param = coupleGradeList[i];
				if (param.id.Equals(id))
				{
					return i;
				}

			}

			return -1;
		}

		/// <summary>
		/// Uses a strict comparison, so a row whose cpbonus_inc equals value is left out. Example:
		/// value 10 keeps rows with 11 and 20 but not the row with 10.
		/// </summary>
		[NoToLua()]
		public static List<CoupleGradeParam> GetCoupleGradeCpbonusOverList(int value)
		{
			List<CoupleGradeParam> gradeList = new List<CoupleGradeParam>();
			int count = coupleGradeList.Count;
			for (int i = 0; i < count; ++i)
			{
				CoupleGradeParam param = coupleGradeList[i];
				if (param.cpbonus_inc > value)
				{
					gradeList.Add(param);
				}
			}

			return gradeList;
		}


		/// <summary>
		/// Dictionary lookup by couple_item_id. A missing id gives null.
		/// </summary>
		[NoToLua()]
        public static CoupleItemStoreParam GetCoupleItemStoreParam(string itemID)
        {
            if (CoupleItemStoreDictionary.ContainsKey(itemID))
                return CoupleItemStoreDictionary[itemID];
            return null;
        }

		/// <summary>
		/// Copies the dictionary's values into a new list. The order follows Dictionary
		/// enumeration, which .NET does not define.
		/// </summary>
		[NoToLua()]
        public static List<CoupleItemStoreParam> GetCoupleItemStoreParamList()
        {
            List<CoupleItemStoreParam> lvList = new List<CoupleItemStoreParam>();

            foreach (KeyValuePair<string, CoupleItemStoreParam> lvPair in CoupleItemStoreDictionary)
            {
                CoupleItemStoreParam lvParam = lvPair.Value;
                lvList.Add(lvParam);
            }
            return lvList;
        }

		/// <summary>
		/// Substring match on couple_item_id: "ring" matches both "ring_01" and "s_ring". An empty
		/// itemID matches every row, since every string contains the empty string.
		/// </summary>
		[NoToLua()]
        public static List<CoupleItemStoreParam> GetCoupleItemStoreParamList(string itemID)
        {
            List<CoupleItemStoreParam> lvList = new List<CoupleItemStoreParam>();

            foreach (KeyValuePair<string, CoupleItemStoreParam> lvPair in CoupleItemStoreDictionary)
            {
                CoupleItemStoreParam lvParam = lvPair.Value;
                if (lvParam.couple_item_id.Contains(itemID))
                    lvList.Add(lvParam);
            }
            return lvList;
        }

		#region 커플 미션
		/// <summary>
		/// Returns the stored couple mission list itself.
		/// </summary>
		[NoToLua()]
		public static List<CoupleMissionParam> GetCoupleMissionList()
		{
			return coupleMissionList;
		}
		#endregion

		#region
		/// <summary>
		/// Returns the stored enchant list itself. The overload below filters it by ring type.
		/// </summary>
		[NoToLua()]
		public static List<CoupleRingEnchantParam> GetCoupleRingEnchantList()
		{
			return coupleRingEnchantList;
		}

		/// <summary>
		/// Collects every enchant row for ring_type, in table order.
		/// </summary>
		[NoToLua()]
		public static List<CoupleRingEnchantParam> GetCoupleRingEnchantList(string ring_type)
		{
			List<CoupleRingEnchantParam> RingList = new List<CoupleRingEnchantParam>();
			for (int i = 0; i < coupleRingEnchantList.Count; i++)
			{
				CoupleRingEnchantParam lvItem = coupleRingEnchantList[i];
				if (lvItem.ring_type.Equals(ring_type))
				{
					RingList.Add(lvItem);
				}
			}
			return RingList;
		}

		/// <summary>
		/// Returns the first enchant row for ring_type whose upgrade_no matches, or null.
		/// </summary>
		[NoToLua()]
		public static CoupleRingEnchantParam GetCoupleRingEnchantParam(string ring_type, int upgrade_no)
		{
			for (int i = 0; i < coupleRingEnchantList.Count; i++)
			{
				CoupleRingEnchantParam lvItem = coupleRingEnchantList[i];
				if (lvItem.ring_type.Equals(ring_type))
				{
					if (lvItem.upgrade_no == upgrade_no)
						return lvItem;
				}
			}

			return null;
		}
		#endregion

		/// <summary>
		/// Returns the stored couple ring list itself.
		/// </summary>
		[NoToLua()]
		public static List<CoupleRingParam> GetCoupleRingList()
		{
			return coupleRingList;
		}

		/// <summary>
		/// Collects the rings of one ring_type into a new list. No match gives an empty list.
		/// </summary>
		[NoToLua()]
		public static List<CoupleRingParam> GetCoupleRingListRingType(string ringType)
		{
			List<CoupleRingParam> RingList = new List<CoupleRingParam>();
			for (int i = 0; i < coupleRingList.Count; i++)
			{
				CoupleRingParam lvItem = coupleRingList[i];
				if (lvItem.ring_type.Equals(ringType))
				{
					RingList.Add(lvItem);
				}
			}
			return RingList;
		}

		/// <summary>
		/// Returns the first ring whose id matches, or null.
		/// </summary>
		[NoToLua()]
		public static CoupleRingParam GetCoupleRingParam(string id)
		{
			for (int i = 0; i < coupleRingList.Count; i++)
			{
				CoupleRingParam lvItem = coupleRingList[i];
				if (lvItem.id.Equals(id))
					return lvItem;
			}

			return null;
		}

		/// <summary>
		/// Returns the first ring whose require_grade equals the argument. Later rings with the
		/// same requirement are never returned.
		/// </summary>
		[NoToLua()]
		public static CoupleRingParam GetCoupleRingParamGrade(string grade)
		{
			for (int i = 0; i < coupleRingList.Count; i++)
			{
				CoupleRingParam lvItem = coupleRingList[i];
				if (lvItem.require_grade.Equals(grade))
					return lvItem;
			}

			return null;
		}

		/// <summary>
		/// Returns the stored recipe list itself.
		/// </summary>
		[NoToLua()]
		#region CoupleSRingRecipeParams
		public static List<CoupleSRingRecipeParam> GetCoupleSRingRecipeParamList()
		{
			return coupleSRingRecipeList;
		}

		/// <summary>
		/// Collects every recipe row for ring_id. The single-row getter below returns only the
		/// first of these.
		/// </summary>
		[NoToLua()]
		public static List<CoupleSRingRecipeParam> GetCoupleSRingRecipeParamList(string ring_id)
		{
			List<CoupleSRingRecipeParam> RingList = new List<CoupleSRingRecipeParam>();
			for (int i = 0; i < coupleSRingRecipeList.Count; i++)
			{
				CoupleSRingRecipeParam lvItem = coupleSRingRecipeList[i];
				if (lvItem.ring_id.Equals(ring_id))
				{
					RingList.Add(lvItem);
				}
			}
			return RingList;
		}

		/// <summary>
		/// Returns the first recipe row whose ring_id matches, or null.
		/// </summary>
		[NoToLua()]
		public static CoupleSRingRecipeParam GetCoupleSRingRecipeParam(string ring_id)
		{
			for (int i = 0; i < coupleSRingRecipeList.Count; i++)
			{
				CoupleSRingRecipeParam lvItem = coupleSRingRecipeList[i];
				if (lvItem.ring_id.Equals(ring_id))
				{
					return lvItem;
				}
			}

			return null;
		}
		#endregion CoupleSRingRecipeParams

		/// <summary>
		/// Returns the first background row whose thumb matches, or null.
		/// </summary>
		[NoToLua()]
		public static DecoBackgroundParam GetDecoBackgroundParamThumb(string thumb)
		{
			for (int i = 0; i < decoBackgroundList.Count; ++i)
			{
				DecoBackgroundParam lvParam = decoBackgroundList[i];
				if (lvParam.thumb.Equals(thumb))
				{
					return lvParam;
				}
			}

			return null;
		}

		/// <summary>
		/// Returns the first background row whose deco_id matches, or null.
		/// </summary>
		[NoToLua()]
		public static DecoBackgroundParam GetDecoBackgroundParamDecoID(string decoID)
		{
			for (int i = 0; i < decoBackgroundList.Count; ++i)
			{
				DecoBackgroundParam lvParam = decoBackgroundList[i];
				if (lvParam.deco_id.Equals(decoID))
				{
					return lvParam;
				}
			}

			return null;
		}

		/// <summary>
		/// Dictionary lookup in decoNickDictionary by deco_id.
		/// </summary>
		[NoToLua()]
		public static DecoParam GetDecoParam(string decoID)
		{
			if (decoNickDictionary.ContainsKey(decoID))
				return decoNickDictionary[decoID];
			return null;
		}

		/// <summary>
		/// Null only before the first LoadForce. Clear empties the list but keeps the reference, so
		/// afterwards this returns false even though the list holds nothing.
		/// </summary>
		[NoToLua()]
		public static bool IsEmoticonListNull()
		{
			return emoticonList == null;
		}

		/// <summary>
		/// Returns the stored emoticon list itself.
		/// </summary>
		[NoToLua()]
		public static List<EmoticonParam> GetEmoticonList()
		{
			return emoticonList;
		}

		/// <summary>
		/// Returns the first emoticon whose key matches, or null.
		/// </summary>
		[NoToLua()]
		public static EmoticonParam GetEmoticonParamKey(string key)
		{
			for (int i = 0; i < emoticonList.Count; ++i)
			{
				EmoticonParam lvParam = emoticonList[i];
				if (lvParam.key.Equals(key))
				{
					return lvParam;
				}
			}

			return null;
		}

		/// <summary>
		/// Reverse lookup: returns the first emoticon whose value matches, or null.
		/// </summary>
		[NoToLua()]
		public static EmoticonParam GetEmoticonParamValue(string value)
		{
			for (int i = 0; i < emoticonList.Count; ++i)
			{
				EmoticonParam lvParam = emoticonList[i];
				if (lvParam.value.Equals(value))
				{
					return lvParam;
				}
			}

			return null;
		}

		/// <summary>
		/// Dictionary lookup by eventbox_id. A missing id gives null.
		/// </summary>
		[NoToLua()]
		public static EventBoxParam GetEventBoxParam(string eventBoxID)
		{
			if (eventBoxDictionary.ContainsKey(eventBoxID))
				return eventBoxDictionary[eventBoxID];
			return null;
		}

		/// <summary>
		/// Returns the stored event story list itself.
		/// </summary>
		[NoToLua()]
		public static List<EventStoryParam> GetEventStoryList()
		{
			return eventStoryList;
		}

		/// <summary>
		/// All four fields must match: heroine, mode, boss and stage. The first such row in table
		/// order is returned.
		/// </summary>
		[NoToLua()]
		public static EventStoryParam GetEventStoryParam(string heroine, string mode, int boss, int stage)
		{
			for(int i = 0; i < eventStoryList.Count; ++i)
			{
				EventStoryParam param = eventStoryList[i];
				if(param.heroine.Equals(heroine) && param.mode.Equals(mode) && param.boss == boss && param.stage == stage)
				{
					return param;
				}
			}

			return null;
		}

		/// <summary>
		/// Collects every event story row for one heroine. GetEventStoryParamHeroine below returns
		/// only the first of them.
		/// </summary>
		[NoToLua()]
		public static List<EventStoryParam> GetEventStoryParamHeroineList(string heroine)
		{
			List<EventStoryParam> paramList = new List<EventStoryParam>();

			int listCount = eventStoryList.Count;
			for (int i = 0; i < listCount; ++i)
			{
				EventStoryParam param = eventStoryList[i];
				if(param.heroine.Equals(heroine) )
				{
					paramList.Add(param);
				}
			}

			return paramList;
		}

		/// <summary>
		/// Returns the first event story row for the heroine, or null.
		/// </summary>
		[NoToLua()]
		public static EventStoryParam GetEventStoryParamHeroine(string heroine)
		{
			for (int i = 0; i < eventStoryList.Count; ++i)
			{
				EventStoryParam param = eventStoryList[i];
				if (param.heroine.Equals(heroine))
				{
					return param;
				}
			}

			return null;
		}

		/// <summary>
		/// Collects exchange rows whose goods equals goodsType, from every store.
		/// </summary>
		[NoToLua()]
		public static List<ExchangeParam> GetExchangeParamList(string goodsType)
		{
			List<ExchangeParam> lvList = new List<ExchangeParam>();

			for(int i = 0; i < exchangeParamList.Count; i++)
			{
				ExchangeParam lvItem = exchangeParamList[i];
				if(lvItem.goods.Equals(goodsType))
				{
					lvList.Add(lvItem);
				}
			}

			return lvList;
		}

		/// <summary>
		/// Same filter as the overload above, narrowed to one store number.
		/// </summary>
		[NoToLua()]
		public static List<ExchangeParam> GetExchangeParamList(string goodsType, int store)
		{
			List<ExchangeParam> lvList = new List<ExchangeParam>();

			for (int i = 0; i < exchangeParamList.Count; i++)
			{
				ExchangeParam lvItem = exchangeParamList[i];
				if (lvItem.goods.Equals(goodsType) && lvItem.store == store)
				{
					lvList.Add(lvItem);
				}
			}

			return lvList;
		}

		/// <summary>
		/// Returns the stored list itself.
		/// </summary>
		[NoToLua()]
		public static List<FamAttendRewardParam> GetFamAttendRewardParamList()
		{
			return famAttendRewardParamList;
		}
		/// <summary>
		/// Returns the first fam buff row whose buff_lv matches, or null.
		/// </summary>
		[NoToLua()]
		public static FamBuffParam GetFamBuffParam(int buffLevel)
		{
			for (int i = 0; i < famBuffList.Count; ++i)
			{
				FamBuffParam lvParam = famBuffList[i];
				if (lvParam.buff_lv == buffLevel)
				{
					return lvParam;
				}
			}

			return null;
		}

		/// <summary>
		/// Matches the buffFrom argument against the buff_form field together with buff_lv. The
		/// first row that matches both is returned.
		/// </summary>
		[NoToLua()]
		public static FamEffectBuffParam GetFamEffectBuffParam(string buffFrom, int buffLevel)
		{
			for (int i = 0; i < famEffectBuffList.Count; ++i)
			{
				FamEffectBuffParam lvParam = famEffectBuffList[i];
				if (lvParam.buff_form.Equals(buffFrom) && lvParam.buff_lv == buffLevel)
				{
					return lvParam;
				}
			}

			return null;
		}

		/// <summary>
		/// Returns the stored fam mark list itself.
		/// </summary>
		[NoToLua()]
		public static List<FamMarkParam> GetFamMarkList()
		{
			return famMarkList;
		}

		/// <summary>
		/// Returns the first fam mark row whose mark_lv matches, or null.
		/// </summary>
		[NoToLua()]
		/// <summary>
		/// MarkLevel로 권한 정보 찾기
		/// </summary>
		public static FamMarkParam GetFamMarkParamMarkLevel(int markLevel)
		{
			for (int i = 0; i < famMarkList.Count; ++i)
			{
				FamMarkParam lvParam = famMarkList[i];
				if (lvParam.mark_lv == markLevel)
				{
					return lvParam;
				}
			}

			return null;
		}
		/// <summary>
		/// Finds a row by the value of its stage field, which can differ from its position.
		/// GetFamStageParamIndex below looks up by position instead.
		/// </summary>
		[NoToLua()]
		public static FamStageParam GetFamStageParam(int stage)
		{
			for (int i = 0; i < famStageList.Count; ++i)
			{
				FamStageParam lvValue = famStageList[i];
				if (lvValue.stage == stage)
				{
					return lvValue;
				}
			}

			return null;
		}

		/// <summary>
		/// Looks up by position. Indices outside 0 to Count-1 give null instead of throwing.
		/// </summary>
		[NoToLua()]
		public static FamStageParam GetFamStageParamIndex(int index)
		{
			if (index >= 0 && index < famStageList.Count)
			{
				return famStageList[index];
			}

			return null;
		}

		/// <summary>
		/// Returns the stored fam store list itself.
		/// </summary>
		[NoToLua()]
		public static List<FamStoreParam> GetFamStoreList()
		{
			return famStoreList;
		}

		/// <summary>
		/// Returns the first store row whose store_lv matches, or null.
		/// </summary>
		[NoToLua()]
		public static FamStoreParam GetFamStoreParam(int storeLevel)
		{
			for (int i = 0; i < famStoreList.Count; ++i)
			{
				FamStoreParam lvParam = famStoreList[i];
				if (lvParam.store_lv == storeLevel)
				{
					return lvParam;
				}
			}

			return null;
		}
		/// <summary>
		/// Returns the stored support limit list itself.
		/// </summary>
		[NoToLua()]
        public static List<FamSupportLimitParam> GetFamSupportLimitList()
        {
            return famSupportLimitList;
        }
        /// <summary>
        /// MarkLevel로 권한 정보 찾기
        /// </summary>
        /// <param name="markLevel"></param>
        /// <returns></returns>
        public static  FamSupportLimitParam GetFamSupportLimitParamMarkLevel(int markLevel)
		{
			// Returns the first support limit row whose mark_lv matches, or null. The two getters
			// below search the same table by buff_lv and by store_lv.
			for (int i = 0; i < famSupportLimitList.Count; ++i)
			{
				FamSupportLimitParam lvParam = famSupportLimitList[i];
				if(lvParam.mark_lv == markLevel)
				{
					return lvParam;
				}
			}

			return null;
		}

        /// <summary>
        /// Returns the first support limit row whose buff_lv matches, or null.
        /// </summary>
        [NoToLua()]
        public static FamSupportLimitParam GetFamSupportLimitParamBuffLevel(int buffLevel)
		{
			for (int i = 0; i < famSupportLimitList.Count; ++i)
			{
				FamSupportLimitParam param = famSupportLimitList[i];
				if (param.buff_lv == buffLevel)
				{
					return param;
				}
			}

			return null;
		}

		/// <summary>
		/// Returns the first support limit row whose store_lv matches, or null.
		/// </summary>
		[NoToLua()]
		public static FamSupportLimitParam GetFamSupportLimitParamStoreLevel( int storeLevel)
		{
			for (int i = 0; i < famSupportLimitList.Count; ++i)
			{
				FamSupportLimitParam param = famSupportLimitList[i];
				if (param.store_lv == storeLevel)
				{
					return param;
				}
			}

			return null;
		}

		/// <summary>
		/// Exact match on vote_no, or null.
		/// </summary>
		[NoToLua()]
		public static FashionistasParam GetFashionistasParam(int vote_no)
		{
			for (int i = 0; i < fashionistasList.Count; ++i)
			{
				FashionistasParam lvParam = fashionistasList[i];
				if (lvParam.vote_no == vote_no)
				{
					return lvParam;
				}
			}

			return null;
		}

		/// <summary>
		/// Scans from the end of the list backwards and returns the last row in table order whose
		/// vote_no is at or below the argument. Example: rows with vote_no 0, 10 and 50 and an
		/// argument of 30 return the row with 10; an argument of -1 returns null. If the table is
		/// in ascending order, this is the highest threshold the count has reached.
		/// </summary>
		[NoToLua()]
		public static FashionistasParam GetFashionistasParamLastAndEqualOrMin(int vote_no)
		{
			FashionistasParam lvParam = null;
			for (int i = fashionistasList.Count - 1; i >= 0; --i)
			{
				lvParam = fashionistasList[i];
				if (lvParam.vote_no <= vote_no)
				{
					return lvParam;
				}
			}

			return null;
		}

		/// <summary>
		/// Returns the stored garden item list itself.
		/// </summary>
		[NoToLua()]
        public static List<GardenItemParam> GetGardenItemList()
        {
            return gardenItemList;
        }

		/// <summary>
		/// Returns the first garden item whose item_id matches, or null.
		/// </summary>
		[NoToLua()]
        public static GardenItemParam GetGardenItemParam(string itemID)
        {
            for (int i = 0; i < gardenItemList.Count; i++)
            {
                GardenItemParam lvParam = gardenItemList[i];
                if (lvParam.item_id.Equals(itemID))
                    return lvParam;
            }
            return null;
        }

		/// <summary>
		/// Returns the first garden item with this skill, whatever its object type.
		/// </summary>
		[NoToLua()]
		public static GardenItemParam GetGardenItemParamSkill(int skill)
		{
			for (int i = 0; i < gardenItemList.Count; i++)
			{
				GardenItemParam lvParam = gardenItemList[i];
				if (lvParam.skill == skill)
					return lvParam;
			}
			return null;
		}

		/// <summary>
		/// Returns the first garden item that matches both objectType and skill. The list version
		/// below returns all of them.
		/// </summary>
		[NoToLua()]
		public static GardenItemParam GetGardenItemParamObjectTypeAndSkill(int objectType, int skill)
		{
			for (int i = 0; i < gardenItemList.Count; i++)
			{
				GardenItemParam lvParam = gardenItemList[i];
				if (lvParam.objectType == objectType && lvParam.skill == skill)
					return lvParam;
			}
			return null;
		}

		/// <summary>
		/// Like GetGardenItemParamSkill, but it skips rows whose couple_grade is null or empty.
		/// </summary>
		[NoToLua()]
		public static GardenItemParam GetGardenItemParamSkillAndCoupleGradeNotNull(int skill)
		{
			for (int i = 0; i < gardenItemList.Count; i++)
			{
				GardenItemParam lvParam = gardenItemList[i];
				if (lvParam.skill == skill && !string.IsNullOrEmpty(lvParam.couple_grade))
					return lvParam;
			}
			return null;
		}

		/// <summary>
		/// Collects every garden item that matches both objectType and skill. No match gives an
		/// empty list.
		/// </summary>
		[NoToLua()]
		public static List<GardenItemParam> GetGardenItemParamListObjectTypeAndSkill(int objectType, int skill)
		{
			List<GardenItemParam> lvList = new List<GardenItemParam>();
			for (int i = 0; i < gardenItemList.Count; i++)
			{
				GardenItemParam lvParam = gardenItemList[i];
				if (lvParam.objectType == objectType && lvParam.skill == skill)
					lvList.Add(lvParam);
			}
			return lvList;
		}

		/// <summary>
		/// Collects garden items that match objectType and the buyable value exactly.
		/// </summary>
		public static List<GardenItemParam> GetGardenItemParamListObjectTypeAndBuyable(int objectType, int buyable)
		{
			List<GardenItemParam> lvList = new List<GardenItemParam>();
			for (int i = 0; i < gardenItemList.Count; i++)
			{
				GardenItemParam lvParam = gardenItemList[i];
				if (lvParam.objectType == objectType && lvParam.buyable == buyable)
					lvList.Add(lvParam);
			}
			return lvList;
		}

		/// <summary>
		/// Dictionary lookup by grade. A missing grade gives null.
		/// </summary>
		[NoToLua()]
		public static GradeEffectParam GetGradeEffectParam(int pGrade)
		{
			if (GradeEffectDictionary.ContainsKey(pGrade))
			{
				return GradeEffectDictionary[pGrade];
			}
			return null;
		}

		/// <summary>
		/// Collects growth package rows whose pakege_id equals packageID, in table order.
		/// </summary>
		[NoToLua()]
		public static List<GrowthPackageItemParam> GetGrowthPackageItemParamList(string packageID)
		{
			List<GrowthPackageItemParam> lvList = new List<GrowthPackageItemParam>();
			for (int i = 0; i < growthItemList.Count; ++i)
			{
				GrowthPackageItemParam lvParam = growthItemList[i];
				if (lvParam.pakege_id.Equals(packageID))
				{
					lvList.Add(lvParam);
				}
			}

			return lvList;
		}

		/// <summary>
		/// Dictionary lookup by mission_id. A missing id gives null.
		/// </summary>
		[NoToLua()]
        public static GuideMissionParam GetGuideMissionParam(string missionID)
        {
            if (guideMissionDictionary.ContainsKey(missionID))
                return guideMissionDictionary[missionID];
            return null;
        }

		/// <summary>
		/// Returns the stored item store list itself.
		/// </summary>
		[NoToLua()]
		public static List<ItemStoreParam> GetItemStoreList()
		{
			return itemStoreList;
		}

		/// <summary>
		/// Returns the first item store row whose item_id matches, or null.
		/// </summary>
		[NoToLua()]
		public static ItemStoreParam GetItemStoreParam(string itemID)
		{
			for (int i = 0; i < itemStoreList.Count; ++i)
			{
				ItemStoreParam lvParam = itemStoreList[i];
				if (lvParam.item_id.Equals(itemID))
				{
					return lvParam;
				}
			}
			return null;
		}

		/// <summary>
		/// Returns the stored keynote list itself.
		/// </summary>
		[NoToLua()]
		public static List<KeynoteParam> GetKeynoteList()
		{
			return keynoteList;
		}

		/// <summary>
		/// Keeps rows that match difficulty, level and keytype together. No match gives an empty
		/// list.
		/// </summary>
		[NoToLua()]
		public static List<KeynoteParam> GetKeynoteParamList(int difficulty, int level, int keytype)
		{
			List<KeynoteParam> KeynoteParamList = new List<KeynoteParam>();

			for (int i = 0; i < keynoteList.Count; ++i)
			{
				KeynoteParam lvParam = keynoteList[i];
				if (lvParam.difficulty == difficulty && lvParam.level == level && lvParam.keytype == keytype)
				{
					KeynoteParamList.Add(lvParam);
				}
			}
			return KeynoteParamList;
		}

		/// <summary>
		/// Count of the stored magic card list. GetMagicCardObtainIndex takes indices from 0 to
		/// this count minus 1.
		/// </summary>
		[NoToLua()]
		public static int GetGetMagicCardObtainListCount()
		{
			return magicCardObtainList.Count;
		}

		/// <summary>
		/// Looks up by position. Out-of-range indices give null.
		/// </summary>
		[NoToLua()]
		public static MagicCardObtain GetMagicCardObtainIndex(int index)
		{
			if( index >= 0 && index < magicCardObtainList.Count )
			{
				return magicCardObtainList[index];
			}

			return null;
		}
		/// <summary>
		/// True when any magic card row has this id. It scans the whole list when the id is absent.
		/// </summary>
		[NoToLua()]
		public static bool IsExistsID(string id)
		{
			for (int i = 0; i < magicCardObtainList.Count; ++i)
			{
				MagicCardObtain lvParam = magicCardObtainList[i];
				if (lvParam.id.Equals(id))
				{
					return true;
				}
			}
			return false;

		}

		/// <summary>
		/// Collects magic card rows with this integer type.
		/// </summary>
		[NoToLua()]
		public static List<MagicCardObtain> GetMagicCardObtainTypeList(int type)
		{
			List<MagicCardObtain> lvList = new List<MagicCardObtain>();
			for (int i = 0; i < magicCardObtainList.Count; ++i)
			{
				MagicCardObtain lvParam = magicCardObtainList[i];
				if (lvParam.type == type)
				{
					lvList.Add(lvParam);
				}
			}
			return lvList;
		}

		/// <summary>
		/// Collects magic card rows for one costume part.
		/// </summary>
		[NoToLua()]
		public static List<MagicCardObtain> GetMagicCardObtainPartsList(UIHelper.PartsCostume parts)
		{
			List<MagicCardObtain> lvList = new List<MagicCardObtain>();
			for (int i = 0; i < magicCardObtainList.Count; ++i)
			{
				MagicCardObtain lvParam = magicCardObtainList[i];
				if (lvParam.parts == parts)
				{
					lvList.Add(lvParam);
				}
			}
			return lvList;
		}

		/// <summary>
		/// bCheckEqual flips the mission id test. With true, the row's mission_id must equal
		/// missionID; with false, it must differ. group_id and mission_no must match either way.
		/// Example: group "g1", missionID "m1", false and no 2 return the first row in g1 with
		/// mission_no 2 whose mission_id is not "m1".
		/// </summary>
		[NoToLua()]
		public static MissionEventParam GetMissionEventParam(string groupID, string missionID, bool bCheckEqual, int missionNo)
		{
			for(int i = 0; i < missionEventList.Count; ++i)
			{
				MissionEventParam lvParam = missionEventList[i];
				if (lvParam.group_id.Equals(groupID) 
					&& lvParam.mission_id.Equals(missionID) == bCheckEqual
					&& lvParam.mission_no == missionNo )
				{
					return lvParam;
				}
			}

			return null;
		}
		/// <summary>
		/// Dictionary lookup by id in missionTextDictionary.
		/// </summary>
		[NoToLua()]
		public static MissionTxtParam GetMissionTxtParam(string id)
		{
			if (missionTextDictionary.ContainsKey(id))
				return missionTextDictionary[id];
			return null;
		}

		/// <summary>
		/// Null only before the first LoadForce. After Clear the list is empty but not null, so
		/// this returns false.
		/// </summary>
		[NoToLua()]
		public static bool IsMotionNull()
		{
			return motionList == null;
		}

		/// <summary>
		/// Returns the stored motion list itself.
		/// </summary>
		[NoToLua()]
		public static List<MotionParam> GetMotionList()
		{
			return motionList;
		}

		/// <summary>
		/// Returns the first motion whose motion_id matches, or null.
		/// </summary>
		[NoToLua()]
		public static MotionParam GetMotionParam(string id)
		{
			for (int i = 0; i < motionList.Count; ++i)
			{
				MotionParam lvParam = motionList[i];
				if (lvParam.motion_id.Equals(id))
				{
					return lvParam;
				}
			}

			return null;
		}

		/// <summary>
		/// Collects every motion of one MotionType into a new list.
		/// </summary>
		[NoToLua()]
		public static List<MotionParam> GetMotionParamListType(MotionParam.MotionType type)
		{
			List<MotionParam> lvParamList = new List<MotionParam>();
			for (int i = 0; i < motionList.Count; ++i)
			{
				MotionParam lvParam = motionList[i];
				if (lvParam.motion_type == type)
				{
					lvParamList.Add(lvParam);
				}
			}

			return lvParamList;
		}
		/// <summary>
		/// Null only before the first LoadForce. Clear empties the list but leaves it non-null.
		/// </summary>
		[NoToLua()]
		public static bool IsMusicListNull()
		{
			return musicList == null;
		}

		/// <summary>
		/// Returns the stored music list itself.
		/// </summary>
		[NoToLua()]
		public static List<MusicParam> GetMusicList()
		{
			return musicList;
		}

		/// <summary>
		/// Returns the first music row whose key matches, or null.
		/// </summary>
		[NoToLua()]
		public static MusicParam GetMusicParam(string musicKey)
		{
			for (int i = 0; i < musicList.Count; ++i)
			{
				MusicParam lvParam = musicList[i];
				if (lvParam.key.Equals(musicKey))
				{
					return lvParam;
				}
			}

			return null;
		}

		/// <summary>
		/// Both music_level and key must match. The same key at another level is skipped.
		/// </summary>
		[NoToLua()]
		public static MusicParam GetMusicParam(int musicLevel, string musicKey)
		{
			for (int i = 0; i < musicList.Count; ++i)
			{
				MusicParam lvParam = musicList[i];
				if (lvParam.music_level == musicLevel && lvParam.key.Equals(musicKey))
				{
					return lvParam;
				}
			}

			return null;
		}

		/// <summary>
		/// Compares the text form of the row's id with the argument. Example: id 105 matches "105"
		/// but not "0105" or " 105".
		/// </summary>
		[NoToLua()]
		public static MusicParam GetMusicParamID(string id)
		{
			for (int i = 0; i < musicList.Count; ++i)
			{
				MusicParam lvParam = musicList[i];
				if (lvParam.id.ToString().Equals(id))
				{
					return lvParam;
				}
			}

			return null;
		}

		/// <summary>
		/// Collects every music row at one music_level.
		/// </summary>
		[NoToLua()]
		public static List<MusicParam> GetMusicParamListLevel(int musicLevel)
		{
			List<MusicParam> lvParam = new List<MusicParam>();
			for (int i = 0; i < musicList.Count; ++i)
			{
				MusicParam lvItem = musicList[i];
				if (lvItem.music_level == musicLevel)
				{
					lvParam.Add(lvItem);
				}
			}
			return lvParam;
		}

		/// <summary>
		/// Same level filter as above, also requiring IsBGM on the row.
		/// </summary>
		[NoToLua()]
		public static List<MusicParam> GetMusicParamListLevelAndBGM(int musicLevel)
		{
			List<MusicParam> lvParam = new List<MusicParam>();
			for (int i = 0; i < musicList.Count; ++i)
			{
				MusicParam lvItem = musicList[i];
				if (lvItem.music_level == musicLevel && lvItem.IsBGM)
				{
					lvParam.Add(lvItem);
				}
			}
			return lvParam;
		}

		/// <summary>
		/// Returns the stored music text list itself.
		/// </summary>
		[NoToLua()]
		public static List<MusicTextParam> GetMusicTextList()
		{
			return musicTextList;
		}

		/// <summary>
		/// Returns the first music text row whose key matches, or null.
		/// </summary>
		[NoToLua()]
		public static MusicTextParam GetMusicTextParam(string key)
		{
			for(int i = 0; i < musicTextList.Count; ++ i)
			{
				MusicTextParam lvParam = musicTextList[i];
				if (lvParam.key.Equals(key))
				{
					return lvParam;
				}
			}

			return null;
		}

		/// <summary>
		/// Returns the stored dictionary instance. A caller's changes affect GetNPCParam and
		/// GetNPCParamIndex.
		/// </summary>
		[NoToLua()]
		public static Dictionary<string, NPCParam> GetNpcDictionary()
		{
			return npcDictionary;
		}

		/// <summary>
		/// Dictionary lookup by NPC key. A missing key gives null.
		/// </summary>
		[NoToLua()]
        public static NPCParam GetNPCParam(string key)
        {
            if (npcDictionary.ContainsKey(key))
                return npcDictionary[key];
            return null;
        }

		/// <summary>
		/// Walks the dictionary to the entry at the given position, which costs time in proportion
		/// to the index. The order follows Dictionary enumeration, which .NET does not define. A
		/// negative index or one at or past the count gives null. The using block disposes the
		/// enumerator on both the early return and the fall-through.
		/// </summary>
		[NoToLua()]
        public static NPCParam GetNPCParamIndex(int index)
        {
            using (Dictionary<string, NPCParam>.Enumerator lvEnum = npcDictionary.GetEnumerator())
            {
                int i = 0;
                while (lvEnum.MoveNext())
                {
                    if (i == index)
                    {
                        return lvEnum.Current.Value;
                    }
                    i++;
                }
            }
            return null;
        }

		/// <summary>
		/// Returns the stored NPC line list itself.
		/// </summary>
		[NoToLua()]
		public static List<NpcMentTextParam> GetNpcMentTextList()
		{
			return npcMentTextList;
		}

		/// <summary>
		/// Returns the first line that matches both id and state. The list version below returns
		/// every such line.
		/// </summary>
		[NoToLua()]
		public static NpcMentTextParam GetNpcMentTextParam(string id, int state)
		{
			for(int i = 0; i < npcMentTextList.Count; ++i)
			{
				NpcMentTextParam lvParam = npcMentTextList[i];
				if (lvParam.id.Equals(id) && lvParam.state == state)
				{
					return lvParam;
				}
			}

			return null;
		}

		/// <summary>
		/// Collects every NPC line that matches id and state, in table order.
		/// </summary>
		[NoToLua()]
		public static List<NpcMentTextParam> GetNpcMentTextParamList(string id, int state)
		{
			List<NpcMentTextParam> list = new List<NpcMentTextParam>();
			for (int i = 0; i < npcMentTextList.Count; ++i)
			{
				NpcMentTextParam lvParam = npcMentTextList[i];
				if (    lvParam.id.Equals(id) && lvParam.state == state)
				{
					list.Add(lvParam);
				}
			}

			return list;
		}

		/// <summary>
		/// Dictionary lookup in objectTextDictionary. Because of the first-row rule in LoadForce, a
		/// repeated key returns the earliest row.
		/// </summary>
		[NoToLua()]
		public static ObjectTextParam GetObjectTextParam(string key)
        {
            if (objectTextDictionary.ContainsKey(key))
                return objectTextDictionary[key];
            return null;
        }

		/// <summary>
		/// Returns the stored pet dictionary instance.
		/// </summary>
		[NoToLua()]
		public static Dictionary<string, PetParam> GetPetParamDictionary()
		{
			return petDictionary;
		}

		/// <summary>
		/// Dictionary lookup by pet_id. A missing id gives null.
		/// </summary>
		[NoToLua()]
		public static PetParam GetPetParam(string id)
		{
			if (petDictionary.ContainsKey(id))
				return petDictionary[id];
			return null;
		}

		/// <summary>
		/// Matches arch_id against id and arch_no against no. The first such row is returned.
		/// </summary>
		[NoToLua()]
		public static QuestParam GetQuestParam(string id, int no)
		{
			for (int i = 0; i < questRewardList.Count; ++i)
			{
				QuestParam lvParam = questRewardList[i];
				if (lvParam.arch_id.Equals(id) && lvParam.arch_no == no)
				{
					return lvParam;
				}
			}

			return null;
		}
		/// <summary>
		/// Returns the stored riding grade list itself.
		/// </summary>
		[NoToLua()]
		public static List<RidingGradeParam> GetRidingGradeList()
		{
			return ridingGradeList;
		}

		/// <summary>
		/// Matches the itemID argument against each row's key field.
		/// </summary>
		[NoToLua()]
		public static RidingGradeParam GetRidingGradeParam(string itemID)
		{
			for (int i = 0; i < ridingGradeList.Count; i++)
			{
				RidingGradeParam lvParam = ridingGradeList[i];
				if (lvParam.key.Equals(itemID))
					return lvParam;
			}
			return null;
		}

		/// <summary>
		/// Returns the first riding grade row with this set_type and grade, or null.
		/// </summary>
		[NoToLua()]
		public static RidingGradeParam GetRidingGradeParamTypeAndGrade(int type, int grade)
		{
			for (int i = 0; i < ridingGradeList.Count; i++)
			{
				RidingGradeParam lvParam = ridingGradeList[i];
				if(lvParam.set_type == type && lvParam.grade == grade)
					return lvParam;
			}
			return null;
		}

		/// <summary>
		/// Collects every riding grade row of one set_type.
		/// </summary>
		[NoToLua()]
		public static List<RidingGradeParam> GetRidingGradeParamListType(int type)
		{
			List<RidingGradeParam> lvList = new List<RidingGradeParam>();
			for (int i = 0; i < ridingGradeList.Count; i++)
			{
				RidingGradeParam lvParam = ridingGradeList[i];
				if(lvParam.set_type == type)
					lvList.Add(lvParam);
			}
			return lvList;
		}

		/// <summary>
		/// Count of the stored score battle list. GetScoreBattleParamIndex takes indices below this
		/// count.
		/// </summary>
		[NoToLua()]
		public static int ScoreBattleListCount()
		{
			return scoreBattleList.Count;
		}

		/// <summary>
		/// Rows whose music is null are skipped before the comparison, so they never match and
		/// never throw here.
		/// </summary>
		[NoToLua()]
        public static ScoreBattleParam GetScoreBattleParam(string musicID)
        {
            for (int i = 0; i < scoreBattleList.Count; i++)
            {
                ScoreBattleParam lvParam = scoreBattleList[i];
                if (lvParam.music != null && lvParam.music.Equals(musicID))
                    return lvParam;
            }
            return null;
        }

		/// <summary>
		/// Looks up by position. Out-of-range indices give null.
		/// </summary>
		[NoToLua()]
		public static ScoreBattleParam GetScoreBattleParamIndex(int index)
		{
			if( index >= 0 && index < scoreBattleList.Count )
			{
                return scoreBattleList[index];
			}

			return null;
		}


		/// <summary>
		/// Returns the first map row whose EPISODE and STAGE both match, or null.
		/// </summary>
		[NoToLua()]
		public static SenarioMap GetSenarioMap(string episode, int stage)
		{
			for (int i = 0; i < senarioMap.Count; i++)
			{
				SenarioMap lvItem = senarioMap[i];
				if (lvItem.EPISODE.Equals(episode) && lvItem.STAGE == stage)
					return lvItem;
			}
			return null;
		}

		/// <summary>
		/// Returns the first stage whose stage_key matches, or null.
		/// </summary>
		[NoToLua()]
		public static StageParam GetStageParam(string stageKey)
		{
			for (int i = 0; i < stageList.Count; ++i)
			{
				StageParam lvParam = stageList[i];
				if (lvParam.stage_key.Equals(stageKey))
				{
					return lvParam;
				}
			}

			return null;
		}

		/// <summary>
		/// isStartWithTrue chooses between keeping and excluding the prefix. Rows must always match
		/// use. Example: prefix "ev" with true keeps "ev_01"; with false it keeps every matching
		/// row whose key does not start with "ev".
		/// </summary>
		[NoToLua()]
		public static List<StageParam> GetStageParamList(int use, string startsWith, bool isStartWithTrue)
		{
			List<StageParam> lvResult = new List<StageParam>();

			for (int i = 0; i < stageList.Count; ++i)
			{
				StageParam lvParam = stageList[i];
				if (lvParam.use == use && lvParam.stage_key.StartsWith(startsWith) == isStartWithTrue)
				{
					lvResult.Add(lvParam);
				}
			}

			return lvResult;
		}

		/// <summary>
		/// Keeps every stage with the given use except the one whose stage_key equals pStageRandom.
		/// </summary>
		[NoToLua()]
		public static List<StageParam> GetRandomStageParamList(int use, string pStageRandom)
		{
			List<StageParam> lvResult = new List<StageParam>();

			for (int i = 0; i < stageList.Count; ++i)
			{
				StageParam lvParam = stageList[i];
				if (lvParam.use == use && !lvParam.stage_key.Equals(pStageRandom))
				{
					lvResult.Add(lvParam);
				}
			}

			return lvResult;
		}

		/// <summary>
		/// Returns the first story mission whose id matches, or null.
		/// </summary>
		[NoToLua()]
		public static StoryMissionParam GetStoryMissionParam(string id)
		{
			for (int i = 0; i < storyMissionList.Count; i++)
			{
				StoryMissionParam lvParam = storyMissionList[i];
				if (lvParam.id.Equals(id))
				{
					return lvParam;
				}
			}

			return null;
		}

		/// <summary>
		/// Collects story missions whose mode equals the argument.
		/// </summary>
		[NoToLua()]
		public static List<StoryMissionParam> GetStoryMissionParamListMode(int mode)
		{
			List<StoryMissionParam> storyMissionParamList = new List<StoryMissionParam>();

			for (int i = 0; i < storyMissionList.Count; i++)
			{
				StoryMissionParam lvItem = storyMissionList[i];
				if (lvItem.mode == mode)
				{
					storyMissionParamList.Add(lvItem);
				}
			}

			return storyMissionParamList;
		}

		/// <summary>
		/// Returns the stored story list itself.
		/// </summary>
		[NoToLua()]
		public static List<StoryParam> GetStoryList()
		{
			return storyList;
		}

		/// <summary>
		/// Returns the first row for the episode and stage, whatever its storytype. The overload
		/// below also requires storytype.
		/// </summary>
		[NoToLua()]
		public static StoryParam GetStoryParam(int episode, int stage)
		{
			for (int i = 0; i < storyList.Count; i++)
			{
				StoryParam lvItem = storyList[i];
				if (lvItem.episode == episode && lvItem.stage == stage)
					return lvItem;
			}

			return null;
		}

		/// <summary>
		/// Returns the first row matching episode, stage and storytype, or null.
		/// </summary>
		[NoToLua()]
		public static StoryParam GetStoryParam(int episode, int stage, string storytype)
		{
			for (int i = 0; i < storyList.Count; i++)
			{
				StoryParam lvItem = storyList[i];
				if (lvItem.episode == episode && lvItem.stage == stage && lvItem.storytype.Equals(storytype))
					return lvItem;
			}

			return null;
		}
		/// <summary>
		/// Returns the stored tournament spawn list itself.
		/// </summary>
		[NoToLua()]
        public static List<TournamentSpwanParam> GetTournamentSpwanList()
        {
            return tournamentSpwanList;
        }

        /// <summary>
        /// Dictionary lookup by ut_id. A missing id gives null.
        /// </summary>
        [NoToLua()]
        public static TournamentRewardParam GetTournamentRewardParam(string ut_id)
        {
            if (tournamentRewardDictionary.ContainsKey(ut_id))
                return tournamentRewardDictionary[ut_id];

            return null;
        }

        /// <summary>
        /// Returns the first grade jump row whose item_id matches, or null.
        /// </summary>
        [NoToLua()]
        public static GradeJumpParam GetGradeJumpParam(string pId)
        {
            for (int i = 0; i < gradeJumpingList.Count; i++)
            {
                if (gradeJumpingList[i].item_id.Equals(pId))
                    return gradeJumpingList[i];
            }
            return null;
        }

		#region Vip Ticket Shop
		/// <summary>
		/// Returns the stored VIP ticket shop list itself.
		/// </summary>
		[NoToLua()]
		public static List<VipTicketShopParam> GetVipTicketShopList()
		{
			return vipTicketShopList;
		}
		#endregion Vip Ticket Shop
	}
}
