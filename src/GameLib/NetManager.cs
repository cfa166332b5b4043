/*
 * Keeps the client's session state from the server in static fields and derives game-facing
 * answers from it. Getters read the costume inventory, hot-time status, sale info or a
 * per-position string flag array. Setters change the cached user, friend and monetary objects, and
 * some of them then rebuild the cached own avatar. Server time is a received timestamp plus the
 * real time elapsed since it arrived, so it keeps advancing between updates. Some getters are
 * read-once and reset their backing value, while Clear swaps the public data fields for empty
 * instances and destroys the avatar object.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using static GameLib.ShopHelper;

namespace GameLib
{
	public partial class NetManager : SingletonWithMono<NetManager>
	{
		/// <summary>
		/// Several setters below use this without a null check, so it needs to be assigned first;
		/// Clear gives an empty instance.
		/// </summary>
		public static NetData.User user;
		public static NetData.Friend coupleUser;
		public static NetData.Monetary monetary;
		public static NetData.CoupleMonetary coupleMonetary; 
		public static NetData.WearableInven invenCostume;
		public static List<NetData.Codi> invenCodies;
		public static List<NetData.Friend> invenFriends;
		public static NetData.StatusVIP vipStatus;
		public static NetData.StatusEnergy energyStatus;
		public static List<NetData.Coupon> invenCoupon;
		public static NetData.AttendObj attendHistory;
		public static NetData.NewBadgeObj checkNew;
		public static NetData.HotTimeStatus hotTimeStatus;
		public static NetData.SyncWinnerInfo syncWinnerInfo;
		public static List<NetData.MarkInfo> markInfos;
		public static NetData.MagicGachaRewardInfo magicGachaRewardInfo;
		public static List<NetData.SenarioRecord> invenSotryRecord;
		public static List<NetData.AchieveSenarioClear> invenStarClear;
		public static NetData.FashionSale fashionSaleInfo;
		public static List<CostumeShopParam> dressCodeList;
		public static NetData.GardenTimeInfo gardenTimeInfo;
		public static NetData.GardenInfo gardenInfo;
		public static NetData.GardenInfo otherGardenInfo;
		public static NetData.FamBuff famBuffInfo;
		public static List<NetData.LocalPush> localPushes = new List<NetData.LocalPush>();

		public static AvatarController MyAvatar
		{
			get
			{
				// The avatar is built lazily from user on first access. While user is null it
				// returns null and caches nothing, so a later call can still build it.
				if (_ownAvatar == null)
				{
					if (user == null)
						return null;
					_ownAvatar = AvatarFactory.CreateAvatar(new AvatarBase(user), true);
				}
				return _ownAvatar;
			}
		}

		public static bool IsVip
		{
			get
			{
				// True only when the inventory holds the item with ID "v0001". A null or empty
				// inventory gives false before any lookup.
				if (invenCostume == null || invenCostume.IsItemsNull() || invenCostume.GetItemsCount() == 0)
					return false;
				var pIDCustom = invenCostume.GetItemsID("v0001");

				return (pIDCustom != null);
			}
		}

		public static bool IsableWedding
		{
			get
			{
				if (invenCostume == null || invenCostume.IsItemsNull() || invenCostume.GetItemsCount() == 0)
					return false;
				var pIDCustom = invenCostume.GetItemsID("p0001");

				return (pIDCustom != null);
			}
		}

		public static bool IsableLoveParty
		{
			get
			{
				if (invenCostume == null || invenCostume.IsItemsNull() || invenCostume.GetItemsCount() == 0)
					return false;
				var pIDCustom = invenCostume.GetItemsID("p0002");

				return (pIDCustom != null);
			}
		}

		public static int UseableAutoTime
		{
			get
			{
				int pExpireDate = 0;
				if (invenCostume == null || invenCostume.IsItemsNull() || invenCostume.GetItemsCount() == 0)
					return 0;
				// Returns 0 when the inventory is empty or this item is absent.
				var pAutoItem = invenCostume.GetItemsID("i0007");

				if (pAutoItem == null)
					return 0;
                
				// Remaining lifetime is expire_dt minus the current ServerTime, cut to whole
				// seconds and floored at zero. For example, 90.7 s left gives 90, and an item that
				// expired 5 s ago gives -5, which becomes 0.
				var pRemainTS = pAutoItem.expire_dt - ServerTime;
				pExpireDate = (int)pRemainTS.TotalSeconds;
				return Mathf.Max(0, pExpireDate);
			}
		}

		public static int FashionSaleRate
		{
			get
			{
				if(fashionSaleInfo == null)
					return 0;

				// MinValue means no sale end is set, so the rate is 0.
				if(fashionSaleInfo.pivotTime == DateTime.MinValue)
					return 0;

				if(ServerTime > fashionSaleInfo.pivotTime) //끝
					return 0;

				// A sale ending at 18:00 returns its rate until ServerTime passes 18:00, then 0.
				return fashionSaleInfo.fashion_sale;
			}
		}

		public static List<NetData.SyncWinner> GetSyncWinner(string pWinnerType, bool pIsCouple)
		{
			// Results go into one shared static list, so every call returns the same instance and
			// a later call overwrites what an earlier caller holds.
			syncWinnerList.Clear();
			if (syncWinnerInfo == null || syncWinnerInfo.winners == null)
				return syncWinnerList;
			
			int pItemCnt = syncWinnerInfo.winners.Count;
			NetData.SyncWinner pInfo;
			for(int i = 0; i < pItemCnt; i++)
			{
				pInfo = syncWinnerInfo.winners[i];
				//경품이 설정된 타입일 경우만 추가한다.
				if (pInfo.winners_type.Equals(pWinnerType))
					syncWinnerList.Add(pInfo);
			}

			//커플경품 타입일 경우 결과가 2건이 아니면 없는 경품에 해당하므로, 리스트를 클리어한다.
			if (pIsCouple && syncWinnerList.Count != 2)
				syncWinnerList.Clear();
			
			return syncWinnerList;
		}

		/// <summary> GM MG토너먼트 열림 여부 </summary>
		public static bool IsOpenGmTournament()
		{
			// The flag must be exactly "y"; any other text, including "Y", reads as closed.
			return (hotTimeStatus != null && !string.IsNullOrEmpty(hotTimeStatus.gm_tournament) && hotTimeStatus.gm_tournament.Equals("y"));
		}

		/// <summary> 월드 MG토너먼트 열림 여부 </summary>
		public static bool IsOpenWorldTournament()
		{
			// The world tournament also needs a configured wgServer entry, whatever the flag says.
			if (DynamicEnvironment.RemotServer.wgServer == null)
				return false;
			return (hotTimeStatus != null && !string.IsNullOrEmpty(hotTimeStatus.wg_tournament) && hotTimeStatus.wg_tournament.Equals("y"));
		}

		public static void SetChangeMyServerInfos(long pSeq, string pToken, string pKa)
		{
			user.user_seq = pSeq;
			user.token = pToken;
			user.ka = pKa;
			// The main UDP handler gets the new sequence and ka only while it is enabled.
			if(NetUDPController.Instance.isMainEnabled)
				NetUDPController.Instance.mainHandler.UpdateMyServerInfos(pSeq, pKa);
		}

		public static void SetUpdateAvatar()
		{
			// Does nothing until the avatar exists, so it never forces MyAvatar to be built. It
			// gives the avatar a fresh AvatarBase copied from the current user before refreshing
			// its star displays.
			if(_ownAvatar != null)
			{
				if(_ownAvatar.avatarBase != null)
				{
					_ownAvatar.avatarBase = new AvatarBase(NetManager.user);
					_ownAvatar.UpdateIdoleStar();
					_ownAvatar.UpdateScoreStar();
				}
			}
		}

		public static void SetUpdateIdoleStar(int pIdoleRank)
		{
			if (user == null)
				return;
			// Writes into the existing deco object, so user.deco must already be set.
			user.deco.nice_r = pIdoleRank;
		}

		public static void SetUpdateScoreBattleStar(string pScoreMode, int pScoreRank)
		{
			if (user == null)
				return;
			user.deco.score_m = pScoreMode;
			user.deco.score_r = pScoreRank;

		}

		public static void SetUpdateCostume(NetData.User.Costume pCostume)
		{
			if (user == null)
				return;
			user.costume = pCostume;
		}

		public static void SetUserAddDen(int pValue)
		{
			// Adds pValue to the "dn" entry through Monetary.SetAdd; monetary must be non-null.
			monetary.SetAdd("dn", pValue);
		}

		public static bool InCreaseLikeUser(long pToSeq)
		{
			if(invenFriends != null)
			{
				int pIdx = -1;
				// Friends are checked first, and only the first entry with a matching user_seq is
				// updated. If the couple partner shares that seq, the partner is left unchanged.
				for(int i=0; i<invenFriends.Count; i++)
				{
					if(invenFriends[i].user_seq == pToSeq)
					{
						pIdx = i;
						break;
					}
				}

				if(pIdx > -1)
				{
					invenFriends[pIdx].nice++;
					invenFriends[pIdx].nice_a++;
					return true;
				}
			}

			// Reached only when no friend matched. Returns false when neither the friends list nor
			// the partner has the seq.
			if(coupleUser != null && coupleUser.user_seq == pToSeq)
			{
				coupleUser.nice++;
				coupleUser.nice_a++;
				return true;
			}

			return false;
		}

		public static void SetUserUpdateExp(int pLev, int pExp, int pMaxExp)
		{
			user.lvl = pLev;
			user.exp = pExp;
			user.max_exp = pMaxExp;
			// Refreshes the avatar so its base copy picks up the new level and experience.
			SetUpdateAvatar();
		}

		public static void SetUserUpdateRouletteTicket(int pTicket)
		{
			// Adds to the existing ticket count rather than replacing it, so a negative value
			// lowers it.
			monetary.to += pTicket;
			SetUpdateAvatar();
		}

		public static void SetUpdateDeco(NetData.Deco pDeco)
		{
			if (user == null)
				return;
			user.deco = pDeco;
		}



		public static void CoupleBreak()
		{
			// Leaves an empty Friend instead of null, the same state Clear produces.
			coupleUser = new NetData.Friend();
		}

		public static bool EnableIOSOption
		{
			get {return false;}
		}

		/// <summary>
		/// These toggles read fixed positions in _ui_off: Enable values are true only for "n",
		/// Disable values only for "y", and anything else gives the opposite. Entry 3 is returned
		/// raw, index 0 is not read here, and reading needs at least 16 entries.
		/// </summary>
		public static bool EnableVote {get { return _ui_off[1].Equals("n"); } }
		public static bool EnableCoupon {get { return _ui_off[2].Equals("n"); } } 
		public static string PromotionURL { get { return _ui_off[3]; } }
		public static bool DisableObserver {get { return _ui_off[4].Equals("y"); } }
		public static bool DisableScoreBattle {get { return _ui_off[5].Equals("y"); } }
		public static bool DisableFashionistas {get { return _ui_off[6].Equals("y"); } }
		public static bool EnableNewCostumeTicketBuy {get { return _ui_off[7].Equals("n"); } }
		public static bool EnableGarden { get { return _ui_off[8].Equals("n"); } }
		public static bool DisableNiceRank { get { return _ui_off[9].Equals("y"); } }
		public static bool DisableDecoShop { get { return _ui_off[10].Equals("y"); } }
		public static bool DisableDate { get { return _ui_off[11].Equals("y"); } }
		public static bool DisableTournamentRank { get { return _ui_off[12].Equals("y"); } }

		public static bool DisableCoupleBattleParty { get { return _ui_off[13].Equals("y"); } }
		public static bool EnableVipTicketShop { get { return _ui_off[14].Equals("n"); } }
		public static bool DisableWorldTournamentRank { get { return _ui_off[15].Equals("y"); } }


		private static AvatarController _ownAvatar;

		private static List<NetData.SyncWinner> syncWinnerList = new List<NetData.SyncWinner> { };

		private static string[] _ui_off = null;

		//받았을 때의 시간
		private static float _serverInterpolateTime;
		/// <summary>
		/// Server time as last received; the float above stores the realtimeSinceStartup value at
		/// that moment.
		/// </summary>
		private static DateTime _serverTime;
		public static DateTime ServerTime
		{
			get
			{
                // Example: set to 12:00:00 at realtime 100.0, a read at realtime 130.5 gives
                // 12:00:30.5. realtimeSinceStartup ignores Time.timeScale, so pausing or slowing
                // the game doesn't slow this clock.
                return _serverTime.AddSeconds(Time.realtimeSinceStartup - _serverInterpolateTime);
			}
			set
			{
                _serverInterpolateTime = Time.realtimeSinceStartup;
				_serverTime = value;
			}
		}

        private static DateTime _profileBlockTime;
        public static bool IsProfileBlcok
        {
            get
            {
                // The check is inclusive, so a block ending at 18:00 still applies at exactly
                // 18:00.
                return ServerTime <= _profileBlockTime;
            }   
        }
        public static DateTime ProfileBlockTime
        {
            get
            {
                return _profileBlockTime;
            }
            set
            {
                _profileBlockTime = value;
                // A block time still in the future hides the photo at once by setting use,
                // visibility and url. A past block time changes nothing and does not restore an
                // earlier photo.
                if(IsProfileBlcok && user != null && user.photo != null)
                {
                    user.photo.use = "n";
                    user.photo.profile_public = NetData.Photo.PublicPhotoType.a;
                    user.photo.url = string.Empty;
                }
            }
        }

        private static bool? _login_plus = null;
        public static bool? login_plus { get { return _login_plus; } set { _login_plus = value; } }

		private static string _s_url;
		public static string s_url { get { return _s_url; } }

		public static void Clear()
		{
			user = new NetData.User();
			coupleUser = new NetData.Friend();
			monetary = new NetData.Monetary();
			coupleMonetary = new NetData.CoupleMonetary();
			invenCostume = new NetData.WearableInven();
			invenCodies = new List<NetData.Codi>();
			invenFriends = new List<NetData.Friend>();
			vipStatus = new NetData.StatusVIP();
			energyStatus = new NetData.StatusEnergy();
			invenCoupon = new List<NetData.Coupon>();
			attendHistory = new NetData.AttendObj();
			markInfos = new List<NetData.MarkInfo>();
			checkNew = new NetData.NewBadgeObj();
			hotTimeStatus = new NetData.HotTimeStatus();
			syncWinnerInfo = new NetData.SyncWinnerInfo();
			magicGachaRewardInfo = new NetData.MagicGachaRewardInfo();
			invenSotryRecord = new List<NetData.SenarioRecord>();
			invenStarClear = new List<NetData.AchieveSenarioClear>();
			fashionSaleInfo = new NetData.FashionSale();
			dressCodeList = null;
			gardenTimeInfo = new NetData.GardenTimeInfo();
			gardenInfo = new NetData.GardenInfo();
			otherGardenInfo = new NetData.GardenInfo();
			famBuffInfo = new NetData.FamBuff();
			// A new list replaces the old one, so callers holding the old list keep a separate
			// copy.
			localPushes = new List<NetData.LocalPush>();
			// Also deletes the saved copy, so memory and PlayerPrefs are both empty.
			RemoveLocalPush();
			if(_ownAvatar != null && _ownAvatar.gameObject != null)
			{
				// DestroyImmediate removes the object right away. The field is then nulled so
				// MyAvatar rebuilds from the new user on its next access.
				DestroyImmediate(_ownAvatar.gameObject);
			}
			_ownAvatar = null;
		}

		public static void SaveLocalPush()
		{
			// Saves the whole list under one key, and LoadLocalPush reads it back as an array.
			PlayerPrefsSerializer.Serialize("LocalPushDataKey", localPushes);
		}

		public static void LoadLocalPush()
		{
			var pPushData = PlayerPrefsSerializer.DeSerialize<NetData.LocalPush[]>("LocalPushDataKey");
			// When nothing is saved, the current in-memory list stays as it is.
			if (pPushData == null)
				return;
			localPushes = System.Linq.Enumerable.ToList(pPushData);
		}

		public static void RemoveLocalPush()
		{
			PlayerPrefsSerializer.Clear("LocalPushDataKey");
		}



		private static bool _needCostumeRefresh = false;
        private static bool _needBagRefresh = false;
		private static NetData.TournamentInfo _tournamentInfo;
		private static NetData.TournamentRank _tournamentRank;
		private static NetData.UserTournamentInfo _userTournamentInfo;

		public static bool IsNeedCostumeRefresh
		{
			get 
			{
				// Read-once flag: a read returns the pending value and resets it to false, so a
				// second read gives false until something sets it again.
				bool isReturn = _needCostumeRefresh;
				_needCostumeRefresh = false;
				return isReturn;
			}
			set
			{
				_needCostumeRefresh = value;
			}
		}

        public static bool IsNeedBagRefresh
        {
            get 
            {
                // Same read-once behavior as the costume flag.
                bool isReturn = _needBagRefresh;
                _needBagRefresh = false;
                return isReturn;
            }
            set
            {
                _needBagRefresh = value;
            }
        }

		public static NetData.TournamentInfo TournamentInfo 
		{ 
			get
			{
				// Each read hands out the stored object and puts an empty TournamentInfo in its
				// place, so later reads get an empty instance until a new value is set. A read
				// before any set returns null.
				NetData.TournamentInfo pInfo = _tournamentInfo; 
				_tournamentInfo = new NetData.TournamentInfo();
				return pInfo;
			}
			set 
			{
				_tournamentInfo = value;
			} 
		}

		public static NetData.TournamentRank TournamentRank 
		{
			get
			{
				// Same hand-off as TournamentInfo: the stored rank goes out once and an empty
				// TournamentRank takes its place.
				NetData.TournamentRank pInfo = _tournamentRank;
				_tournamentRank = new NetData.TournamentRank();
				return pInfo;
			}
			set 
			{
				_tournamentRank = value;
			} 
		}

		private static int autoRetryCount = 0;
		private static Action _callbackAction;
		private static Action _secondCallbackAction;
		private static OnInvalidCheckCompleteList _invalidCheckCompleteCallback;
		private static Action<ElementContentsMark> _contentsMarkCallback;
		private static AlertBox.OnCallbackUserSelected _userSelectedCallback;
	}
}
