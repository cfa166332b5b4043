/*
 * Holds per-player client settings and progress in one object that PlayerPrefsSerializer stores
 * under a string key, reached through a static singleton. Create loads the object for a key or
 * starts a fresh one. Reload saves the current object and loads the one for a server-prefixed key.
 * Clear and ChangeKey wipe or move the stored entry. Most setters and mutating methods call
 * Update, which serializes the whole instance under the static KEY, so changes are written through
 * at once. The wish list and emote timeline are kept twice: as saved JSON strings and as decoded
 * lists built lazily on first use.
 */
using System;
using System.Runtime.CompilerServices;
using System.Collections.Generic;
using UnityEngine;

namespace GameLib
{
	public class GameConfiguration
	{
		//예전 PlayerPref 값들을 Serializer에 담아놓은 객체

		private static GameConfiguration m_Instance = null;
		/// <summary>
		/// Null until Create or Reload runs, so callers check IsInit or call Create before using
		/// it.
		/// </summary>
		public static GameConfiguration Instance {
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return m_Instance; }
		}
		/// <summary>
		/// Storage key that Update writes to. It is static, so it always belongs to whichever
		/// instance Create made last.
		/// </summary>
		private static string KEY = string.Empty;

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void Create(string pKey)
		{
			KEY = pKey;
			// When DeSerialize yields null, a new instance with the field initializers' defaults
			// is used instead, so Instance is never null after Create.
			m_Instance = PlayerPrefsSerializer.DeSerialize<GameConfiguration>(pKey);

			if (m_Instance == null)
				m_Instance = new GameConfiguration();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void Reload(string pKey, string pServerID)
		{
			// Example: pKey "config" with pServerID "3" gives "3_config", while a null or empty
			// server id keeps "config". Each server's settings get their own stored entry.
			var NEW_KEY = !string.IsNullOrEmpty(pServerID) ? string.Format("{0}_{1}", pServerID, pKey) : pKey;

			if (!IsInit())
				Create(NEW_KEY);
			else
			{
				// Saves the current instance under the old KEY before Create replaces both KEY and
				// the instance, so changes made under the previous server are kept.
				Instance.Update();
				m_Instance = null;

				Create(NEW_KEY);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static bool IsInit()
		{
			return m_Instance != null;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void Clear(bool pRemoveKey = true)
		{
			// KEY is copied first because Create reassigns it, and the same key must be passed
			// back in.
			var save_key = KEY;

			// With pRemoveKey, the stored entry is deleted, then a default instance is created for
			// the same key and saved at once, so storage holds defaults. With pRemoveKey false,
			// only the singleton is dropped: the entry stays and Instance is null until Create or
			// Reload runs.
			if (pRemoveKey)
				PlayerPrefsSerializer.Clear(KEY);

			m_Instance = null;

			if (pRemoveKey)
			{
				Create(save_key);
				m_Instance.Update();
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ChangeKey(string pChangeKey)
		{
			// Writes this instance under the new key before deleting the old entry. The data is
			// therefore stored under the new key before the old copy goes.
			var save_key = KEY;
			KEY = pChangeKey;

			Update();
			PlayerPrefsSerializer.Clear(save_key);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void Update()
		{
			// Serializes the entire object, not just the changed field, so every saving setter
			// rewrites the full entry.
			PlayerPrefsSerializer.Serialize(KEY, this);
		}

		//----- Game param

		// 서버 오픈 여부
		bool serverOpened = false;
		public bool IsServerOpen { 
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return serverOpened; } 
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { serverOpened = value; Update(); } 
		}

		bool _isUseEn = false;
		public bool IsUseEN { 
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return _isUseEn; }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { _isUseEn = value; Update(); } 
		}

		// 멘트 매크로
		static readonly int macroSize = 15;
		/// <summary>
		/// Start empty so the getters below pad them to macroSize on first read.
		/// </summary>
		string[] macroMsgs = new string[0];
		string[] macroMotions = new string[0];
		public string[] MacroMsgs {
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				// Stored arrays shorter than macroSize are padded with null up to 15 entries and
				// saved, so callers can index 0 to 14. Longer arrays are returned unchanged.
				if(macroMsgs.Length < macroSize)
				{
					string[] arr = new string[macroSize];
					for(int i=0;i<macroSize;++i)
					{
						if(macroMsgs.Length > i)
							arr[i] = macroMsgs[i];
						else
							arr[i] = null;
					}
					macroMsgs = arr;
					// Saves at once so the padded array is what gets loaded next time.
					Update();
				}
				return macroMsgs;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { macroMsgs = value; Update(); }
		}
		public string[] MacroMotions {
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				// Pads macroMotions the same way MacroMsgs pads its array.
				if(macroMotions.Length < macroSize)
				{
					string[] arr = new string[macroSize];
					for(int i=0;i<macroSize;++i)
					{
						if(macroMotions.Length > i)
							arr[i] = macroMotions[i];
						else
							arr[i] = null;
					}
					macroMotions = arr;
					Update();
				}
				return macroMotions;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { macroMotions = value; Update(); }
		}

		// 마지막 에피소드
		string lastScenarioMode = null;
		/// <summary>
		/// The episode defaults to 1, while stage and the sfx episode default to 0.
		/// </summary>
		int lastEpisoide = 1;
		int lastStage;
		int sfxViewEpisode;
		public string LastScenerioMode { 
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return lastScenarioMode; }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { lastScenarioMode = value; Update(); } 
		}
		public int LastEpi { 
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return lastEpisoide; }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { lastEpisoide = value; Update(); } 
		}
		public int LastStage { 
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return lastStage; } 
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { lastStage = value; Update(); } 
		}
		public int SfxViewEpisode { 
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return sfxViewEpisode; }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { sfxViewEpisode = value; Update(); } 
		}

		// 튜토리얼 진행 상황
		string tutoProgress = null;
		bool isTutoUpdate = false;
		/// <summary>
		/// Per-step flag string where 'y' marks a finished step and 'n' an unfinished one. This
		/// setter does not call Update, unlike SetTutoProgress.
		/// </summary>
		public string TutoProgress { 
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return tutoProgress; }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { tutoProgress = value; } 
		}
		public bool IsTutoUpdate { 
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return isTutoUpdate; } 
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { 
				// Only a progress string of exactly 12 characters can raise the flag. Any other
				// length forces it false, and the value is saved either way.
				if(tutoProgress.Length != 12)
					isTutoUpdate = false;
				else
					isTutoUpdate = value;
				Update(); 
			} 
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void SetTutoProgress(string progressArr)
		{
			// Merges progressArr into the stored string one character at a time. Example: stored
			// "yyn", incoming "ynyy". At i=0 the characters match. At i=1 the incoming 'n' is
			// skipped, so 'y' stays. At i=2, 'y' replaces 'n'. At i=3 the stored length is
			// reached, so "y" is appended, giving "yyyy". An empty progressArr only saves.
			for (int i = 0; i < progressArr.Length; ++i)
			{
				// With nothing stored yet, the incoming string is taken whole. This return path
				// and the append path below do not set IsTutoUpdate.
				if (tutoProgress == null)
				{
					tutoProgress = progressArr;
					Update();
					return;
				}
				if (tutoProgress.Length <= i)
				{
					tutoProgress += progressArr.Substring(i);
					Update();
					return;
				}

				if (tutoProgress[i].Equals(progressArr[i])) continue;

				// An incoming 'n' never overwrites a stored character, so a finished step cannot
				// be reverted by this overload.
				if (progressArr[i].Equals('n')) continue;

				tutoProgress = tutoProgress.Remove(i, 1);
				tutoProgress = tutoProgress.Insert(i, progressArr[i].ToString());
				// Goes through the property, so the flag is raised only if the string is 12
				// characters long at this moment, and each change also saves.
				IsTutoUpdate = true;
			}

			Update();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void SetTutoProgress(int progressIdx, bool isDone = true)
		{
			// progressIdx is 1-based: index 1 maps to character 0.
			int replacedIdx = progressIdx - 1;

			string replaceChar = "n";
			// The enforce-complete flag on UISceneController writes 'y' even when isDone is false.
			if (UISceneController.Instance._TutoEnforceComplete)
				replaceChar = "y";
			else if (isDone)
				replaceChar = "y";
			
			// An index past the end is ignored rather than extending the string, but Update still
			// runs.
			if (replacedIdx < tutoProgress.Length)
			{
				char c = tutoProgress[replacedIdx];
				// If the character already matches, the method returns without saving.
				if (c.ToString().Equals(replaceChar)) return;

				tutoProgress = tutoProgress.Remove(replacedIdx, 1);
				tutoProgress = tutoProgress.Insert(replacedIdx, replaceChar);
				IsTutoUpdate = true;
			}

			Update();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool IsTutoComplete(TutorialMgr.Phase pPhase)
		{
			return IsTutoComplete((int)pPhase);
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool IsTutoComplete(int progressIdx)
		{
			// Uses the same 1-based indexing as SetTutoProgress(int). An index of 0, a negative
			// index or one past the end counts as not complete, and only 'y' counts as done.
			progressIdx--;
			if (progressIdx < 0) return false;
			if (tutoProgress.Length <= progressIdx)	return false;

			char c = tutoProgress[progressIdx];

			return c.Equals('y');
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool IsTutoComplete()
		{
			// Complete only when exactly 12 characters are stored and none is 'n'. Any character
			// other than 'n' passes here, whereas IsTutoComplete(int) requires 'y'.
			if (string.IsNullOrEmpty(tutoProgress)) return false;
			if (tutoProgress.Length != 12) return false;

			for (int i = 0; i < tutoProgress.Length; ++i)
			{
				char c = tutoProgress[i];
				if(c.Equals('n'))	return false;
			}
			return true;
		}

		//----- Option 관리

		// 사인투쟝, 친구요청, 쪽지 수신옵션
		public bool IsInitOption {
			// True only once all three receive options hold non-empty strings. The push and photo
			// options are not checked.
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return !string.IsNullOrEmpty(_recvWhis) && !string.IsNullOrEmpty(_recvNote) && !string.IsNullOrEmpty(_recvInvite); }
		}
		string _recvWhis;
		public string RecvWhisper { 
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return _recvWhis; }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { _recvWhis = value; }
		}
		string _recvNote;
		public string RecvNote { 
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return _recvNote; }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { _recvNote = value; }
		}
		string _recvInvite;
		public string RecvInvite { 
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return _recvInvite; }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { _recvInvite = value; }
		}

		// 프로필 푸쉬
		string _pushProfile;
		public string PushProfile { 
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return _pushProfile; }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { _pushProfile = value; }
		}
		// 이벤트 푸쉬
		string _pushEvent;
		public string PushEvent { 
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return _pushEvent; }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { _pushEvent = value; }
		}
		// 밤의 알림 푸쉬
		string _pushNight;
		public string PushNight { 
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return _pushNight; }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { _pushNight = value; }
		}
		//친구 에너지 알림
		string _pushEnergy;
		public string PushEnergy
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return _pushEnergy; }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { _pushEnergy = value; }
		}

		string _photoOn;
		public string PhotoOn
		{
		    [MethodImpl(MethodImplOptions.NoInlining)]
		    get { return _photoOn; }
		    [MethodImpl(MethodImplOptions.NoInlining)]
		    set { _photoOn = value; }
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void UpdateSetting(string pWhis, string pNote, string pInvite, string pEvent, string pNight, string pEnergy, string pPhotoOn)
		{
			// These property setters do not save, so the single Update at the end writes every
			// value at once.
			RecvWhisper = pWhis;
			RecvNote = pNote;
			RecvInvite = pInvite;
			PushEvent = pEvent;
			PushNight = pNight;
			PushEnergy = pEnergy;
			PushProfile = pPhotoOn;

			Update();
		}

		// Volume
		float _bgmVolume;
		public float BgmVolume { 
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return _bgmVolume; }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { _bgmVolume = value; Update(); }
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		public float GetBgmVolume(bool checkMute = true)
		{
			// With checkMute, a muted channel reports 0 while the stored volume is kept. With
			// checkMute false, the stored volume is returned regardless of mute. Example: volume
			// 0.7 and muted gives 0 by default, or 0.7 when checkMute is false.
			return checkMute ? _bgmMute ? 0.0f : _bgmVolume : _bgmVolume;
		}

		float _sfxVolume;
		public float SfxVolume { 
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return _sfxVolume; }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { _sfxVolume = value; Update();}
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		public float GetSfxVolume(bool checkMute = true)
		{
			// Same mute rule as GetBgmVolume, applied to the sfx fields.
			return checkMute ? _sfxMute ? 0.0f : _sfxVolume : _sfxVolume;
		}

		// Mute
		bool _sfxMute;
		public bool SfxMute { 
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return _sfxMute; }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { _sfxMute = value; Update(); }
		}

		bool _bgmMute;
		public bool BgmMute { 
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return _bgmMute; }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { _bgmMute = value; Update(); }
		}

		// 인게임 카메라 이동
		bool _ingameCamMove;
		public bool IngameCamMove { 
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return _ingameCamMove; }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { _ingameCamMove = value; Update(); }
		}
		bool _ingameBg;
		public bool IngameBg { 
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return _ingameBg; }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { _ingameBg = value; Update(); }
		}
		bool _getEnergyGift;
		public bool GetEnergyGift
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return _getEnergyGift; }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { _getEnergyGift = value; Update(); }
		}

		//----- Energy a player must hold to enter a game room: battle party, family/couple battle party, other modes
		public int deductBPminimumENHaving = 1;
		public int deductFPminimumENHaving = 1;
		public int deductminimumENHaving = 1;

		//----- Wish list
		public static readonly int MAX_ALLOW_WISHLIST = 10;
		/// <summary>
		/// Decoded view of SavedWishList, built lazily by InitWishList. Null means not yet built.
		/// Changes go to both lists through AddWishList and RemoveWishList.
		/// </summary>
		List<WishItem> _wishList = null;
		List<string> _savedWishList = new List<string>();
		public List<string> SavedWishList		{ 
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return _savedWishList; } 
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { _savedWishList = value; Update(); } 
		}

		/// <summary>
		/// One wish list entry. Each is stored as its NJson text in SavedWishList and is looked up
		/// by gender plus slotNum.
		/// </summary>
		[Serializable]
		public class WishItem
		{
			public int slotNum;
			public string nickName;
			public string gender;
			public string w;
			public string x;
			public string y;
			public string z;
			public string f;
			public string a;
			public string b;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void InitWishList()
		{
			// Builds the cache once per instance. Later calls return immediately, so the saved
			// strings are decoded only on first access.
			if (_wishList != null) return;

			_wishList = new List<WishItem>();

			if (SavedWishList != null && SavedWishList.Count > 0)
			{
				for (int i = 0; i < SavedWishList.Count; ++i)
				{
					WishItem item = NJson.Decode<WishItem>(SavedWishList[i]);
					_wishList.Add(item);
				}
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public List<WishItem> GetWishList(string pGender)
		{
			InitWishList();

			// Returns a new list in stored order. Callers can reorder or shrink it without
			// touching the cache, though the items themselves are shared.
			List<WishItem> list = new List<WishItem>();
			for (int i = 0; i < _wishList.Count; ++i)
			{
				WishItem item = _wishList[i];
				if (item.gender.Equals(pGender))
					list.Add(item);
			}

			return list;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public int GetWishListCount(string pGender)
		{
			InitWishList();

			return GetWishList(pGender).Count;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public int GetEmptySlotNum(string pGender)
		{
			InitWishList();

			List<WishItem> list = GetWishList(pGender);
			// An empty list means slot 0 is free. A full list, at MAX_ALLOW_WISHLIST or more,
			// returns -1 for no slot.
			if (list.Count == 0) return 0;
			if (list.Count >= MAX_ALLOW_WISHLIST) return -1;

			int emptySlotNum = -1;

			// Finds the first gap, assuming slot numbers run 0, 1, 2 in list order. Example: slots
			// 0,1,3 return 2, and slots 0,1,2 return 3. A list that starts at slot 2 returns 0 at
			// once.
			for (int i = 0; i < list.Count; ++i)
			{
				if (i != list[i].slotNum)
					return i;
				emptySlotNum = i+1;
			}

			// After a run with no gap, the next number is returned unless it reaches
			// MAX_ALLOW_WISHLIST.
			return emptySlotNum >= MAX_ALLOW_WISHLIST ? -1 : emptySlotNum;
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void AddWishList(WishItem pItem)
		{
			InitWishList();

			// Adds to both the cache and the saved JSON list. Reassigning SavedWishList triggers
			// the save. Slot and duplicate checks are left to the caller, for example through
			// GetEmptySlotNum.
			_wishList.Add(pItem);

			List<string> list = SavedWishList;
			string strJson = NJson.Encode(pItem);
			list.Add(strJson);
			SavedWishList = list;
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void RemoveWishList(string pGender, int pSlotNum)
		{
			InitWishList();

			WishItem find = null;
			for (int i = 0; i < _wishList.Count; ++i)
			{
				if (_wishList[i].slotNum == pSlotNum && _wishList[i].gender.Equals(pGender))
				{
					find = _wishList[i];
					break;
				}
			}
			if (find == null) return;

			// The saved string is found by re-encoding the item and matching text. List.Remove
			// then drops only the first equal string.
			string strJson = NJson.Encode(find);
			_wishList.Remove(find);

			var arr = SavedWishList;
			if (arr.Contains(strJson))
				arr.Remove(strJson);
			SavedWishList = arr;
		}

		//----- Emot Tiem line
		public static readonly int MAX_ALLOW_TIMELINE = 12;
		/// <summary>
		/// Decoded cache of StrEmotTimeLine, kept newest first. It is null until InitTimeLineList
		/// runs.
		/// </summary>
		List<EmotTimeLine> emotTimeLineList;
		string _strEmotTimeLines;
		[Serializable]
		public class EmotTimeLine
		{
			public string value;
			public string time;
		}
		public string StrEmotTimeLine {
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return _strEmotTimeLines; } 
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { _strEmotTimeLines = value; Update(); } 
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void InitTimeLineList()
		{
			if (emotTimeLineList != null) return;
			// An empty saved string gives an empty list. Otherwise the stored JSON array is
			// decoded.
			emotTimeLineList = string.IsNullOrEmpty(StrEmotTimeLine) ? new List<EmotTimeLine>() : new List<EmotTimeLine>(NJson.Decode<EmotTimeLine[]>(StrEmotTimeLine));
			if (emotTimeLineList == null)
				emotTimeLineList = new List<EmotTimeLine>();

			// Times are compared as strings, so newest-first order holds only when the text sorts
			// the same way as the times, such as fixed-width timestamps.
			emotTimeLineList.Sort((x, y) => y.time.CompareTo(x.time));
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void AddEmotTimeLine(EmotTimeLine pParam)
		{
			InitTimeLineList();

			int index = -1;
			string strValue = pParam.value;
			for (int i = 0; i < emotTimeLineList.Count; ++i) {
				// Entries are unique by value. A repeated value only updates its time and re-sorts
				// the list, so the count does not grow.
				if(emotTimeLineList[i].value.Equals(pParam.value))
				{
					index = i;
					break;
				}
			}
			if (index >= 0)
			{
				//시간 정보만 최신화 시켜주면 된다.
				emotTimeLineList[index].time = pParam.time;
				emotTimeLineList.Sort((x, y) => y.time.CompareTo(x.time));
			}
			else
			{
				// At 12 entries, the last entry, which is the oldest under the descending sort, is
				// dropped. The new entry then goes in at the front without a sort.
				if (emotTimeLineList.Count >= MAX_ALLOW_TIMELINE)
				{
					int ri = emotTimeLineList.Count - 1;
					emotTimeLineList.RemoveAt(ri);
				}
				emotTimeLineList.Insert(0, pParam);
			}

			// The whole list is re-encoded and assigned through the property, which saves it.
			StrEmotTimeLine = NJson.Encode(emotTimeLineList);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public List<EmotTimeLine> GetEmotTimeLineList()
		{
			InitTimeLineList();
			// Returns the cache itself. A caller's edits stay in memory and reach StrEmotTimeLine
			// only when AddEmotTimeLine re-encodes the list.
			return emotTimeLineList;
		}

		//----- IAP
		
		// 구매 결과 리시트
		List<string> _recipet = new List<string>();
		public List<string> IAPRecipets {
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return _recipet; }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { _recipet = value; Update(); }
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void AddIAPRecipet(NetInAppModule.ReqPayment pResult)
		{
			// Works on a copy and assigns it back through the property, which saves. The encoded
			// payment text serves as its identity, so the same payment is stored once.
			List<string> list = new List<string>(IAPRecipets);
			string encode = NJson.Encode(pResult);
			if(!list.Contains(encode))
				list.Add(encode);
			IAPRecipets = new List<string>(list);
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void RemoveIAPRecipet(NetInAppModule.ReqPayment pResult)
		{
			List<string> list = new List<string>(IAPRecipets);
			string encode = NJson.Encode(pResult);
			// Removes every equal string. It then also drops the order-to-server entry for the
			// same payment, so the two lists stay paired.
			list.RemoveAll(delegate(string recipet) {
				return recipet == encode;
			});
			IAPRecipets = new List<string>(list);

			RemoveReceiptServerInfo(pResult.orderNum, pResult.server_id);
		}

		// 결제 시 사용한 서버 정보 리시트 (orderNum:server_id)
		List<string> _iapReceiptServers = new List<string>();
		/// <summary>
		/// Entries read as orderNum:serverId, for example order "A1" on server 5 becomes "A1:5".
		/// </summary>
		readonly string PREFIX_RECEIPT_SERVER = "{0}:{1}";
		public List<string> IapReceiptServers {
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return _iapReceiptServers; }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { _iapReceiptServers = value; Update(); }
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void AddReceiptServerInfo(string pOrderNum, int pServerID)
		{
			List<string> list = new List<string>(IapReceiptServers);
			string strInfo = string.Format(PREFIX_RECEIPT_SERVER, pOrderNum, pServerID);
			
			if(!list.Contains(strInfo))
				list.Add(strInfo);
			IapReceiptServers = list;
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void RemoveReceiptServerInfo(string pOrderNum, int pServerID)
		{
			List<string> list = new List<string>(IapReceiptServers);
			string strInfo = string.Format(PREFIX_RECEIPT_SERVER, pOrderNum, pServerID);

			list.RemoveAll(delegate(string x) {
				return x.Equals(strInfo);
			});

			IapReceiptServers = list;
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool IsValidServerReceipt(string pOrderNum, int pServerID)
		{
			// True only if this exact order and server pair was recorded. The same order on
			// another server does not match.
			string strInfo = string.Format(PREFIX_RECEIPT_SERVER, pOrderNum, pServerID);
			return IapReceiptServers.Exists(delegate(string x) {
				return x.Equals(strInfo);
			});
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool IsPromotionReceipt(string pSKU)
		{
			// Only the three listed SKU strings count. GetPromotionPrice returns 0 for any SKU not
			// in its switch.
			return pSKU.Equals("1283") || pSKU.Equals("1284") || pSKU.Equals("1285");
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		public float GetPromotionPrice(string pSKU)
		{
			switch (pSKU)
			{
			case "1284": 
				return 55000.0f;
			case "1285":
				return 9900.0f;
			}
			return 0.0f;
		}

		//----- Quest

		// Quest 유도 여부
		bool induceNewbieQuest;
		public bool InduceNewbieQuest { 
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return induceNewbieQuest; } 
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { induceNewbieQuest = value; Update(); } 
		}

		// 팸시스템 유도 여부
		bool induceFam;
		public bool InduceFam { 
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return induceFam; } 
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { induceFam = value; Update(); } 
		}

		//----- Cart

		public static readonly int MAX_ALLOW_CART = 50;
		List<string> _cartList = new List<string>();
		public List<string> CartList { 
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return _cartList; } 
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { _cartList = value; Update(); } 
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void AddCartItem(string pID)
		{
			// Additions are silently ignored at MAX_ALLOW_CART items or when the id is already
			// present, so the cart never holds duplicates.
			if (_cartList.Count >= MAX_ALLOW_CART) return;
			if (_cartList.Contains(pID)) return;

			_cartList.Add(pID);
			Update();
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool IsInCart(string pID)
		{
			return _cartList.Contains(pID);
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void RemoveCartItem(string pID, bool pNeedUpdate = false)
		{
			// Unlike AddCartItem, this saves only when pNeedUpdate is true and something was
			// removed. Otherwise the removal stays in memory until another save writes it.
			int removeCnt = _cartList.RemoveAll(delegate(string x) {
				return x.Equals(pID);
			});
			if (removeCnt > 0 && pNeedUpdate)
				Update();
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool IsMaxCart()
		{
			return _cartList.Count >= MAX_ALLOW_CART;
		}

		//----- Music

		// 초기 bgm 을 일시정지 상태로 시작할지 여부
		bool _isPauseBgm = false;
		public bool IsPauseBgm
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return _isPauseBgm; }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { _isPauseBgm = value; Update(); }
		}

		// 연속재생 시 랜덤재생 여부
		bool _isRandomBgm = false;
		public bool IsRandomBgm
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return _isRandomBgm; }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { _isRandomBgm = value; Update(); }
		}

		public static readonly int MAX_ALLOW_PLAYLIST = 50;
		List<string> _musicPlayList = new List<string>();
		public List<string> MusicPlayList
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return _musicPlayList; }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { _musicPlayList = value; Update(); }
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void RemovePlayList(List<string> pList)
		{
			// Every occurrence of each given id is removed, and one save then covers the whole
			// batch.
			for (int i = 0; i < pList.Count; ++i)
			{
				var removeID = pList[i];
				_musicPlayList.RemoveAll(delegate(string x) {
					return x.Equals(removeID);
				});
			}
			Update();
		}

		//----- store

		string _surpriseStoreNotView;
		public string SurpriseStoreNotView
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return _surpriseStoreNotView; }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { _surpriseStoreNotView = value; Update(); }
		}

		string _plusStoreNotView;
		public string PlusStoreNotView
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return _plusStoreNotView; }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { _plusStoreNotView = value; Update(); }
		}

		string _payEventNotView;
		public string PayEventNotView
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return _payEventNotView; }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { _payEventNotView = value; Update(); }
		}

		//----- block

		public static readonly int MAX_ALLOW_BAN = 50;
		bool _allowBanUser;
		public bool AllowBanUser
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return _allowBanUser; }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { _allowBanUser = value; Update(); }
		}

		List<string> _banUserList = new List<string>();
		public List<string> BanUserList
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return _banUserList; }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { _banUserList = value; Update(); }
		}

		List<string> _banWordList = new List<string>();
		public List<string> BanWordList
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return _banWordList; }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { _banWordList = value; Update(); }
		}

		// 커스텀 차단 데이터 일괄 저장
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void SaveCustomBan(bool pAllowBanUser, List<string> pBanwordList, List<string> pBanUserList)
		{
			// Writes the fields directly, skipping the three saving setters, so that only one save
			// runs. The lists are kept by reference, so later caller edits change this object too.
			_allowBanUser = pAllowBanUser;
			_banUserList = pBanUserList;
			_banWordList = pBanwordList;

			Update();
		}

		// Quality

		int _quality;
		public int quality
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return _quality; }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { _quality = value; Update(); }
		}

		int _qualityStory;
		public int qualityStory
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return _qualityStory; }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { _qualityStory = value; Update(); }
		}

		/// <summary>
		/// 스코어 배틀
		/// </summary>
		int _qualityScoreBattle;
		public int qualityScoreBattle
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return _qualityScoreBattle; }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { _qualityScoreBattle = value; Update(); }
		}

		/// <summary>
		/// 이벤트 스토리
		/// </summary>
		int _qualityEventStory;
		public int qualityEventStory
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return _qualityEventStory; }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { _qualityEventStory = value; Update(); }
		}

		int _qualityFam;
		public int qualityFam
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return _qualityFam; }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { _qualityFam = value; Update(); }
		}

		// 전면광고 체크

		int _prevticket;
		public int prevTicket
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return _prevticket; }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { _prevticket = value; }	// 저장은 가게에서 한다.
		}

		//----- friendMemo
		List<long> _friendMemoSeqs = new List<long>();
		/// <summary>
		/// Parallel lists: the memo for FriendMemoSeqs[i] is FriendMemoTexts[i], so both must be
		/// changed at the same index together.
		/// </summary>
		List<string> _friendMemoTexts = new List<string>();

		public List<long> FriendMemoSeqs
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return _friendMemoSeqs; }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set {  _friendMemoSeqs = value; Update(); }
		}

		public List<string> FriendMemoTexts
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return _friendMemoTexts; }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set {  _friendMemoTexts = value;  Update(); }
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetFriendMemo (long pFriendSeq)
		{
			int index = -1;
			for (int i = 0;i < FriendMemoSeqs.Count; i++) {
				if(FriendMemoSeqs[i] == pFriendSeq)
				{
					index = i;
					break;
				}
			}

			// An unknown friend gives an empty string rather than null.
			return index >= 0 ? FriendMemoTexts[index] : string.Empty;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void SaveFriendMemo (long pFriendSeq, string pMemo)
		{
			int index = -1;
			for (int i = 0;i < FriendMemoSeqs.Count; i++) {
				if(FriendMemoSeqs[i] == pFriendSeq)
				{
					index = i;
					break;
				}
			}
			// A new friend is appended to both lists. An existing friend only has its text
			// replaced, which keeps the two lists the same length.
			if(index < 0)
			{
				_friendMemoSeqs.Add(pFriendSeq);
				_friendMemoTexts.Add(pMemo);
			}
			else
			{
				_friendMemoTexts[index] = pMemo;
			}

			Update();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void RemoveFriendMemo(long[] pDeleteFriendSeqs)
		{
			for(int i = 0 ; i < pDeleteFriendSeqs.Length; i++)
			{
				long deleteSeq = pDeleteFriendSeqs[i];
				// Only the first match per id is removed, from both lists together. Ids not
				// present are skipped, and a single Update runs at the end.
				for(int j = 0; j < FriendMemoSeqs.Count; j++)
				{
					if(deleteSeq == FriendMemoSeqs[j])
					{
						_friendMemoSeqs.RemoveAt(j);	
						_friendMemoTexts.RemoveAt(j);
						break;
					}
				}
			}

			Update();
		}
	}
}
