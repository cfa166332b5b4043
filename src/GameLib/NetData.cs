using System;
using System.Collections.Generic;

using UnityEngine;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine.UI;


namespace GameLib {
	public class NetData {
			[System.Serializable]
			public class User {
				public long user_seq = -1;
				public string nickname = null;
				public string sex = null;
				public int lvl;
				public int grade;
				public string ment = null;
				public int lss;
				public int lsd;
				public int lsb;
				public int lst;
				public int vip;
				public int couple_lvl;
				public long couple_seq;
				public string couple_nick = null;
				public string ring_id = null;
				public int ring_enchant;
				public string ring_type = null;
				public int fam_seq;
				public string fam_nm = null;
				public string fam_color = null;
				public string fam_mark = null;
				public DateTime server_time;
				public int auth;
				public int contribute;
				public long nice;
				public long nice_a;
				[System.Obsolete("deco.nice_r use",true)]
				public int nice_r;
				[System.Obsolete("deco.score_r use",true)]
				public int score_r;
				public int npc_buf;
				public string ui_off;
				public int exp;
				public int max_exp;
				public Rank rank;
				public string token;
				public DateTime ment_block;
				public string ka;
				public int last_con;
				public string enable_gift;
				public DateTime last_hire_dt;
				public UIHelper.FriendType friendship;
				public Tournament utourn;
				public bool login_plus;
				public Costume costume;
				public string s_url;
				public Photo photo;
				public Deco deco;

					

				public class Rank {

					public int sp; 
					public int bp;
					public int exp; 
					public int cp; 
					public int fp;

					public Rank() {}

					/// <summary>
					/// Copy has no null check, so passing null throws.
					/// </summary>
					public Rank(Rank pRank) {
						Copy(pRank);
					}

					public void Copy(Rank pRank) {
						sp = pRank.sp;
						bp = pRank.bp;
						exp = pRank.exp;
						cp = pRank.cp;
						fp = pRank.fp;
					}
				}

				public class Tournament {

					public int win;
					public int host; 

					public Tournament() {}

					public Tournament(Tournament pTournament) {
						Copy(pTournament);
					}

					public void Copy(Tournament pTournament) {
						// A null source leaves the existing values unchanged.
						if(pTournament == null)
							return;
						
						win = pTournament.win;
						host = pTournament.host;
					}
				}

				public class Costume {
					public string w;
					public string x; 
					public string y; 
					public string z; 
					public string f; 
					public string a; 
					public string b; 
					public string c; 
					public string d; 
					public string o; 
					public string e;
					public string m;
					public string v;


					public Costume() {}

					public Costume(Costume pCostume) {
						Copy(pCostume);
					}

					public void Copy(Costume pCostume) {
						// A null source leaves every part unchanged.
						if(pCostume == null)
							return;
						
						w = pCostume.w;
						x = pCostume.x;
						y = pCostume.y;
						z = pCostume.z;
						f = pCostume.f; 
						a = pCostume.a; 
						b = pCostume.b;
						c = pCostume.c;
						d = pCostume.d;
						o = pCostume.o;
						e = pCostume.e;
						m = pCostume.m;
						v = pCostume.v;
					}
				}

				public bool isCouple { get { return couple_lvl > 0; } }
				public bool isMarriage { get { return couple_lvl > 1; } }
				public bool isFriend { get { return friendship == UIHelper.FriendType.f; } }
				public bool isFamJoin { get{ return fam_seq > 0; } }

				/// <summary>
				/// Crown types other than s, b, d and t read as 0, and writes to them are silently
				/// dropped.
				/// </summary>
				public int this[CrownHelper.CrownType pType] {
					get {
						switch(pType) {
						case CrownHelper.CrownType.s	: return lss;
						case CrownHelper.CrownType.b	: return lsb;
						case CrownHelper.CrownType.d	: return lsd;
						case CrownHelper.CrownType.t	: return lst;
						default: return 0;
						}
					}

					set {
						switch(pType) {
						case CrownHelper.CrownType.s : lss = value; break;
						case CrownHelper.CrownType.d : lsd = value; break;
						case CrownHelper.CrownType.b : lsb = value; break;
						case CrownHelper.CrownType.t : lst = value; break;
						}
					}
				}

				public CrownMainParam GetCrownData(CrownHelper.CrownType pType) {
					// The stored crown value is divided by 100 with integer division before the
					// table lookup, so 250 looks up tier 2 and 99 looks up tier 0.
					return NetTable.GetCrownInfo(pType, this[pType] / 100);
				}

				/// <summary>
				/// A missing deco id counts as the default as well as an id equal to the default
				/// table entry.
				/// </summary>
				public bool IsDefaultDecoSkinId(UIHelper.PartsCostume pType) {
					string lDecoSkinID = GetDecoSkinId(pType);

					return string.IsNullOrEmpty(lDecoSkinID) || lDecoSkinID.Equals(UIHelper.DEFAULT_DECO_IDS[pType]);

				}

				/// <summary>
				/// Returns true when no deco id is set, whatever pTargetDecoID is. GetDecoSkinId
				/// already falls back to the default, so this empty case is reached only if the
				/// default entry itself is empty.
				/// </summary>
				public bool IsDecoSkinId(UIHelper.PartsCostume pType, string pTargetDecoID) {
					string lDecoSkinID = GetDecoSkinId(pType);

					return string.IsNullOrEmpty(lDecoSkinID) || lDecoSkinID.Equals(pTargetDecoID);
				}

				/// <summary>
				/// A null deco, a part type outside the eight cases, or an empty id all fall back
				/// to UIHelper.DEFAULT_DECO_IDS for that part. That lookup throws if the part has
				/// no entry.
				/// </summary>
				public string GetDecoSkinId(UIHelper.PartsCostume pType) {
					string lResultDecoID = null;

					if(deco != null) {
						switch(pType) {
						case UIHelper.PartsCostume.n : lResultDecoID = deco.n; break;
						case UIHelper.PartsCostume.h : lResultDecoID = deco.h; break;
						case UIHelper.PartsCostume.i : lResultDecoID = deco.i; break;
						case UIHelper.PartsCostume.j : lResultDecoID = deco.j; break;
						case UIHelper.PartsCostume.g : lResultDecoID = deco.g; break;
						case UIHelper.PartsCostume.p : lResultDecoID = deco.p; break;
						case UIHelper.PartsCostume.k : lResultDecoID = deco.k; break;
						case UIHelper.PartsCostume.r : lResultDecoID = deco.r; break;
						}
					}

					if(string.IsNullOrEmpty(lResultDecoID))
						return UIHelper.DEFAULT_DECO_IDS[pType];
					else
						return lResultDecoID;
					
				}

				public GameLib.AvatarGradeParam GetGradeParam {
					get {
						return NetTable.GetAvatarGradeParam(grade);
					}
				}


				public virtual long GetSeq() { return user_seq; }
				public virtual string GetNickname() { return nickname; }
				public virtual string GetGender() { return sex; }
				public virtual int GetLevel() { return lvl; }
				public virtual int GetGrade() { return grade; }
				public virtual string GetMent() { return ment; }
				public virtual int GetVip() { return vip; }
				public virtual int GetCoupleLev() { return couple_lvl; }
				public virtual bool GetIsCouple() { return couple_lvl > 0; }
				public virtual string GetToken() { return token; }
				public virtual string GetKeepAliveKEY() { return ka; }
				public virtual long GetNice() { return nice; }
				public virtual long GetNiceAll() { return nice_a; }
				/// <summary>
				/// These read deco directly and throw when deco is null, unlike GetDecoSkinId.
				/// </summary>
				public virtual int GetTopIdoleRank() { return deco.nice_r; }
				public virtual int GetTopScoreRank() { return deco.score_r; }
				public virtual string GetTopScoreMode() { return deco.score_m; }

				public virtual bool IsScoreBattleStar() { return deco.score_r > 0; }

				/// <summary>
				/// Throws when costume is null.
				/// </summary>
				public virtual string GetConstumeFace() { return costume.f; }
				public virtual string GetConstumeHair() { return costume.w; }

				/// <summary>
				/// No photo gives an empty string, not null.
				/// </summary>
				public virtual string GetPhotoUrl() { return photo == null ? string.Empty : photo.url; }
				/// <summary>
				/// A last_con of 0 means online here; any other value means offline.
				/// </summary>
				public virtual bool IsOnAir() { return last_con == 0; }
				/// <summary>
				/// A missing rank is returned as a new Rank with every field set to -1, so callers
				/// can tell "no data" from a real 0. The stored field stays null.
				/// </summary>
				public virtual Rank GetRank() { return rank != null ? rank : new Rank() { sp = -1, bp = -1, exp = -1, cp = -1, fp = -1}; }
				/// <summary>
				/// A missing tournament is returned as a zeroed new instance that is not stored.
				/// </summary>
				public virtual Tournament GetTournament() { return utourn != null ? utourn : new Tournament() { win = 0, host = 0 }; }
				public virtual string GetFamName() { return fam_nm ?? string.Empty; }
				public virtual int GetFamSeq() { return fam_seq; }
				/// <summary>
				/// Falls back to a fixed colour string when no family colour is set.
				/// </summary>
				public virtual string GetFamColor() { return (!string.IsNullOrEmpty(fam_color) ? fam_color : "#3DB7CCFF"); }
				/// <summary>
				/// An empty mark gives null; the all-zero mark "000,000,000" maps to the
				/// "empty_mark" key; any other value passes through.
				/// </summary>
				public virtual string GetFamMark() { return (!string.IsNullOrEmpty(fam_mark) ? (fam_mark != "000,000,000" ? fam_mark : "empty_mark") : null); }
			}

				
			public class SyncWinner : User {
				public string winners_type;

				public string tourn_type;
				public int tourn_num;

				public int fam_lvl;
			}

			[System.Serializable]
			public class Friend : User   { }

			public class FriendRecommend : Friend {
				public string quest_done;	// 일반, 전용 상점에 대한 2개 퀘스트에 대한 현재 상태를 표시

			}

			public class EstoryFriend : Friend {
				public long estory_hire_sec;
			}

			[System.Serializable]
			public class Monetary {
				public int dn;
				public int rb;
				public int sc;
				public int fc;
				public int ct;
				public int cs;
				public int tc;
				public int ta;
				public int tf;
				public int tb;
				public int tj;
				public int tr;
				public int tw;
				public int tl;
				public int tp;
				public int to;
				public int tt;
				public int tv;
				public int ts;
				public int tg;
				public int tm;
				public int a1;
				public int a2;
				public int a3;
				public int a4;
				public int a5;
				public int a6;
				public int a7;
				public int c1;
				public int c2;
				public int c3;
				public int c4;
				public int c5;
				public int c6;
				public int c7;
				public int g1;
				public int g2;
				public int g3;
				public int g4;
				public int g5;
				public int g6;
				public int g7;
				public int t1;
				public int t2;
				public int t3;
				public int t4;
				public int t5;
				public int t6;
				public int t7;
				public int s1;
				public int s2;
				public int s3;
				public int s4;
				public int s5;
				public int s6;
				public int s7;
				public int gg;
				public int ge;
				public int da;
				public int ds;
				public int bs;
				public int ys;
				public int rs;
				private bool mIsChanged;
				/// <summary>
				/// Reading isChanged clears the flag, so only the first read after a change sees
				/// true; a second read in the same frame returns false.
				/// </summary>
				public bool isChanged { 
					get { 
						bool mIsChangedChache = mIsChanged;
						mIsChanged = false;
						return mIsChangedChache;
					}
				}

				/// <summary>
				/// Looks the field up by name through GetValue/SetValue, so pKey must match a field
				/// name exactly, such as "dn" or "rb".
				/// </summary>
				public int this[string pKey] {
					get {
						return this.GetValue<int>(pKey);
					}

					set {
						this.SetValue<int>(pKey, value);
					}
				}

				/// <summary>
				/// Read-modify-write through the name indexer; the int sum can overflow with no
				/// check.
				/// </summary>
				public void SetAdd(string pMonetaryType, int pAddValue) {
					this[pMonetaryType] += pAddValue;
				}

				/// <summary>
				/// Only dn and rb are handled; any other money type returns false without showing
				/// an alert. When the balance is short, shows the matching lack message and offers
				/// the store for that currency.
				/// </summary>
				public bool CheckMonetary(UIHelper.Money obtainType, int pNeedMonetary) {

					int lHasMonetary = 0;
					UIStore.IAP lTargetIap = UIStore.IAP.RUBY;
					string lLackKey = null;

					switch (obtainType) {
					case UIHelper.Money.dn :
						lHasMonetary = dn;
						lTargetIap = UIStore.IAP.DEN;
						lLackKey = "den_lack";
						break;
					case UIHelper.Money.rb :
						lHasMonetary = rb;
						lTargetIap = UIStore.IAP.RUBY;
						lLackKey = "ruby_lack";
						break;
					default		:	return false;
					}

					if (lHasMonetary < pNeedMonetary) {
						UISceneController.Instance.ShowAlertBox(AlertBox.AlertParam.alertParam_selectable_700_400.SetContentsByUIKey(lLackKey), () => UISceneController.Instance.SpwanStoreIAP(lTargetIap), null);
						return false;
					} else
						return true;
				}
			}

			[System.Serializable]
			public class CoupleMonetary {
				public int hc;

				public CoupleMonetary() { }

				/// <summary>
				/// Sets each balance named in get_couple_monetary_list's "list" through the indexer.
				/// </summary>
				public CoupleMonetary(Monetary[] pList) {
					for (int i = 0; i < pList.Length; i++)
						this[pList[i].monetary] = pList[i].amount;
				}
				private bool mIsChanged;
				/// <summary>
				/// Reading clears the flag, as in Monetary.isChanged; only the first reader sees
				/// true.
				/// </summary>
				public bool isChanged { 
					get { 
						bool mIsChangedChache = mIsChanged;
						mIsChanged = false;
						return mIsChangedChache;
					}
				}
					
				public int this[string pKey] {
					get {
						return this.GetValue<int>(pKey);
					}

					set {
						this.SetValue<int>(pKey, value);
					}
				}

				public void SetAdd(string pMonetaryType, int pAddValue) {
					this[pMonetaryType] += pAddValue;
				}

				public class Monetary {
					public string monetary;
					public int amount;
				}

			}

			public class Photo {
				public enum PublicPhotoType {
                    a, f, m
                }

				public string use;
				public string url;
				public PublicPhotoType profile_public;

				public Photo() {}

				public Photo(Photo pPhoto) {
					Copy(pPhoto);
				}

				public void Copy(Photo pPhoto) {
					// Throws when pPhoto is null.
					use = pPhoto.use;
					url = pPhoto.url;
					profile_public = pPhoto.profile_public;
				}

				/// <summary>
				/// Only the exact lowercase "y" counts as in use; null, empty or other values give
				/// false.
				/// </summary>
				public bool IsUse { get { return string.IsNullOrEmpty(use) ? false : use.Equals("y"); } }
			}
	
			public class RecommendStatus {
				public int rcmd_no;
				public int num;	// 현재값
				public int to_num; // 목표값
				public string success;
				public string complete;
			}

			public class Deco {
				public string p;
				public string r;
				public string u;
				public string n;
				public string k;
				public string h;
				public string i;
				public string j;
				public string g;
				public string nice_s;
				public string score_m;
				public int nice_r;
				public int score_r;

				/// <summary>
				/// Throws when score_m is null; requires mode "h" and rank 1.
				/// </summary>
				public bool IsTopScoreStar() {
					return score_m.Equals("h") && score_r == 1;
				}

				/// <summary>
				/// Finds the field named exactly like the enum member, so each PartsCostume value
				/// used must have a same-named string field on Deco. A missing field gives null and
				/// throws. If the current value is null, Equals throws. Returns false when the
				/// value is unchanged, so callers can skip a resend.
				/// </summary>
				public bool ChangeDeco(UIHelper.PartsCostume pParts, string pParts_id) {

					var f = this.GetType().GetField(pParts.ToString());

					if(f.GetValue(this).Equals(pParts_id))
						return false;

					f.SetValue(this, pParts_id);
					return true;
				}

				public void Copy(Deco pDeco) {
					p = pDeco.p;
					r = pDeco.r;
					u = pDeco.u;
					n = pDeco.n;
					k = pDeco.k;
					h = pDeco.h;
					i = pDeco.i;
					j = pDeco.j;
					g = pDeco.g;
					nice_s = pDeco.nice_s;
					nice_r = pDeco.nice_r;
					score_m = pDeco.score_m;
					score_r = pDeco.score_r;
				}
			}

			public class DivorceResult {
				public long ex_seq;
				public string ex_nick;
				public int ex_user_lvl;
				public int couple_cnt;
				public int wedding_cnt;
				public DateTime couple_dt;
				public DateTime wedding_dt;
				public DateTime break_dt;
			}

			public class AccountBlock {
				public string block_yn;
				public string reason;
				public DateTime fr_dt;
				public DateTime to_dt;

				/// <summary>
				/// Throws when block_yn is null; only "y" means blocked.
				/// </summary>
				public bool IsBlocked { get { return block_yn.Equals("y"); } }
			}

			[System.Serializable]
			public class StatusVIP {

			    public string	vip_title;
			    public int   	vip;
			    public int   	stacked;    /** 누적 충전 요루비 금액 */
			    public int   	macro;
			    public int   	cody;
			    public int   	friend;
			    public int   	inven;
			    public int   	discount;
			    public int   	discount_deco;
			    public int   	nick_color;
			}

			public class StatusEnergy {
				public int energy;
				public int max_energy;
				public float next_energy_remain_sec;
				public DateTime reciveTime;		/** 해당 데이터를 받은 시간. 파괴 게이지를 이용한 따른 Enery계산에 사용한다.*/

				public bool IsFull {
					get {
						// Treats energy above max_energy as full as well.
						return energy >= max_energy;
					}
				}

			}

			/// <summary>
			/// 착용가능한 아이템 총괄
			/// 보유중인 코스튬, 펫 등을 관리
			/// </summary>
			public class WearableInven {
				private List<Costume>					costumes = new List<Costume>();
				private List<Pet>						pets = new List<Pet>();
				private List<DJBox>						djBoxes = new List<DJBox>();
				private List<CostumeEffect>				costumeEffects = new List<CostumeEffect>();
				private List<Motion>					motion = new List<Motion>();
				private List<Emoticon>					emoticon = new List<Emoticon>();
				private List<CostumeItem>				items = new List<CostumeItem>();


				public List<Costume> CostumesList { get { return costumes; } }

				/// <summary>
				/// Linear search by ID; returns the first match, or null if there is none. Throws
				/// if the costumes list was never assigned.
				/// </summary>
				public Costume GetCostumesID(string id) {
					for (int i = 0; i < costumes.Count; i++) {
						var lC = costumes[i];

						if(lC.ID.Equals(id))
							return lC;
					}

					return null;
				}

				/// <summary>
				/// With pCheckEqual false, this returns every costume not on pParts instead.
				/// </summary>
				public List<Costume> GetCostumesListParts(UIHelper.PartsCostume pParts, bool pCheckEqual = true) {
					List<Costume> lList = new List<Costume>();

					for (int i = 0; i < costumes.Count; i++) {
						var lCos = costumes[i];

						if((lCos.parts == pParts) == pCheckEqual)
							lList.Add(lCos);
					}

					return lList;
				}

				/// <summary>
				/// Returns -1 when the id is not found.
				/// </summary>
				public int FindeCostumesIndexID(string id) {
					for (int i = 0; i < costumes.Count; i++) {
						var lC = costumes[i];

						if(lC.ID.Equals(id))
							return i;
					}

					return -1;
				}

				public List<Pet> PetsList { get { return pets; } }

				public Pet GetPetsID(string petID) {
					for (int i = 0; i < pets.Count; i++) {
						var lPet = pets[i];

						if(lPet.pet_id.Equals(petID))
							return lPet;
					}
					
					return null;
				}

				public int GetPetsIndexID(string petID) {
					for (int i = 0; i < pets.Count; i++) {
						var lPet = pets[i];

						if(lPet.pet_id.Equals(petID))
							return i;
					}

					return -1;
				}

				public List<DJBox> DjBoxesList { get { return djBoxes; } }

				public DJBox GetDjBoxesID(string id) {
					for (int i = 0; i < djBoxes.Count; i++) {
						var lC = djBoxes[i];

						if(lC.djbox_id.Equals(id))
							return lC;
					}

					return null;
				}

				public int GetDjBoxesIndexID(string id) {
					for (int i = 0; i < djBoxes.Count; i++) {
						var djbox = djBoxes[i];
						if(djbox.djbox_id.Equals(id))
						{
							return i;
						}
					}

					return -1;
				}

				public List<CostumeEffect> CostumeEffectsList { get { return costumeEffects; } }

				public CostumeEffect GetCostumeEffectsID(string id) {
					for (int i = 0; i < costumeEffects.Count; i++) {
						var lC = costumeEffects[i];

						if(lC.ID.Equals(id))
							return lC;
					}

					return null;
				}

				public int GetCostumeEffectsIndexID(string id) {
					for (int i = 0; i < costumeEffects.Count; i++) {
						var lC = costumeEffects[i];
						if(lC.ID.Equals(id))
						{
							return i;
						}
					}

					return -1;
				}

				public List<Motion> MotionList { get { return motion; } }

				

				public bool MotionExistsID(string id) {
					for (int i = 0; i < motion.Count; i++) {
						var lC = motion[i];

						if(lC.ID.Equals(id))
							return true;
					}

					return false;
				}

				public Motion GetMotionID(string id) {
					for (int i = 0; i < motion.Count; i++) {
						var lC = motion[i];

						if(lC.ID.Equals(id))
							return lC;

					}
					
					return null;
				}

				public int GetMotionIndexID(string id) {
					for (int i = 0; i < motion.Count; i++) {
						var lC = motion[i];
						if(lC.ID.Equals(id))
						{
							return i;
						}
					}

					return -1;
				}

				public List<Emoticon> EmoticonList { get { return emoticon; } }

				public Emoticon GetEmoticonID(string id) {
					for (int i = 0; i < emoticon.Count; i++) {
						var lC = emoticon[i];

						if(lC.emoticon_id.Equals(id))
							return lC;
					}

					return null;
				}

				public int GetEmoticonIndexID(string id) {
					for (int i = 0; i < emoticon.Count; i++) {
						var lC = emoticon[i];
						if(lC.emoticon_id.Equals(id))
						{
							return i;
						}
					}

					return -1;
				}

				/// <summary>
				/// The items list can be null while the other lists are in use, so check here
				/// before GetItemsCount or the lookups.
				/// </summary>
				public bool IsItemsNull() { return items == null; }

				public int GetItemsCount() { return items.Count; }

				public List<CostumeItem> ItemsList { get { return items; } set { items = value; } }

				public CostumeItem GetItemsID(string id) {
					for (int i = 0; i < items.Count; i++) {
						var lC = items[i];

						if(lC.item_id.Equals(id))
							return lC;

					}
					
					return null;
				}

				public int GetItemsIndexID(string id) {
					for (int i = 0; i < items.Count; i++) {
						var lC = items[i];
						if(lC.item_id.Equals(id))
						{
							return i;
						}
					}

					return -1;
				}


				/// <summary>
				/// items is not cleared here, so owned items survive a Clear.
				/// </summary>
				public void Clear() {
					costumes.Clear();

					pets.Clear();
					djBoxes.Clear();
					costumeEffects.Clear();
					motion.Clear();
					emoticon.Clear();
				}

				/// <summary>
				/// Types not listed, such as items, always report as not owned.
				/// </summary>
				public bool isGetItem(BaseCostumeParam pParam) {
					switch(pParam.GetCostumeType()) {
					case ShopHelper.CostumeType.costume  : return !(GetCostumesID(pParam.ID) == null);
					case ShopHelper.CostumeType.djbox    : return !(GetDjBoxesID(pParam.ID) == null);
					case ShopHelper.CostumeType.effect   : return !(GetCostumeEffectsID(pParam.ID) == null);
					case ShopHelper.CostumeType.emot     : return !(GetEmoticonID(pParam.ID) == null);
					case ShopHelper.CostumeType.motion   : return !(GetMotionID(pParam.ID) == null);
					case ShopHelper.CostumeType.pet      : return !(GetPetsID(pParam.ID) == null);
					}

					return false;
				}

				/// <summary>
				/// Items count as infinite only when expire_dt equals DateTime.MaxValue.Date, the
				/// 9999-12-31 marker. Costumes resolve their shop type from the id before the
				/// check. Sets parse pId as an int, so a non-numeric id throws FormatException;
				/// they then check the set's costume for the current user's sex.
				/// </summary>
				public bool IsExpireInfinity(UIHelper.ObtainType pType, string pId) {
					switch (pType) {
					case UIHelper.ObtainType.item	:
						CostumeItem lItemInfo = GetItemsID(pId);
						if (lItemInfo != null)
							return (DateTime.MaxValue.Date).Equals(lItemInfo.expire_dt);
						break;

					case UIHelper.ObtainType.costume:
						UIHelper.PartsCostume lCostumeType = UIHelper.GetCostumeType(pId);

						return IsExpireInfinity(ShopHelper.GetCostumeType(lCostumeType), pId);

					case UIHelper.ObtainType.@set	:
						int lSetID = int.Parse(pId);
						AvatarCostumeParam lSetParam = NetTable.GetAvatarCostumeParamSetIDAndGenderAndNotEqualsRevalue(lSetID, NetManager.user.sex, 0);

						return lSetParam != null && IsExpireInfinity(ShopHelper.CostumeType.costume, lSetParam.costume_id);
					}

					return false;
				}

				public bool IsExpireInfinity(ShopHelper.CostumeType pCostumeType, string pId) {
					switch (pCostumeType) {
					case ShopHelper.CostumeType.costume :
						Costume lCostume = GetCostumesID(pId);

						return lCostume != null && lCostume.isInfinity;

					case ShopHelper.CostumeType.pet		:

						Pet lPet = GetPetsID(pId);
						return lPet != null && lPet.isInfinity;

					case ShopHelper.CostumeType.djbox	:
						DJBox lBox = GetDjBoxesID(pId);
						return lBox != null && lBox.isInfinity;

					case ShopHelper.CostumeType.effect	:
						CostumeEffect lEffect = GetCostumeEffectsID(pId);
						return lEffect != null && lEffect.isInfinity;
                    
					case ShopHelper.CostumeType.emot		:
						Emoticon lEmot = GetEmoticonID(pId);
						return lEmot != null && lEmot.isInfinity;

					case ShopHelper.CostumeType.motion	:
						Motion lMotion = GetMotionID(pId);
						return lMotion != null && lMotion.isInfinity;

					}

					return false;
				}
			}

			public class ExpireItem<T> where T : BaseCostumeParam {
			    public string	expire_dt;
				public T param;

				public ExpireItem() {}

				/// <summary>
				/// Passes an empty expiry, so isInfinity is false for items built this way.
				/// </summary>
				public ExpireItem(string pID, bool pFindParam = true) {
					SetData(pID, string.Empty, pFindParam);
				}

				public ExpireItem(string pID, string pExpireDT, bool pFindParam = true) {
					SetData(pID, pExpireDT, pFindParam);
				}

				/// <summary>
				/// Throws when pParam is null. ID is set explicitly because the base ID setter
				/// ignores the value; subclasses store it in their own field.
				/// </summary>
				public ExpireItem(T pParam) {
					param = pParam;
					ID = pParam.ID;
					expire_dt = string.Empty;
				}

				/// <summary>
				/// The base setter discards its value; only subclasses that override ID keep it.
				/// </summary>
				public virtual string ID { get { return param != null ? param.ID : string.Empty; }  set {} }
				public UIHelper.PartsCostume PARTS { get { return param != null ? param.parts : UIHelper.PartsCostume.none; } }
				public string THUMB { get { return param != null ? param.thumbs : string.Empty; } }

				/// <summary>
				/// ID and expiry are always stored, even when the param lookup is skipped. A lookup
				/// that finds a param of another type logs an error and leaves param unchanged.
				/// </summary>
				public virtual void SetData(string pID, string pExpireDT, bool pFindParam = true) {
					ID = pID;
					expire_dt = pExpireDT;

					if(pFindParam == false || string.IsNullOrEmpty(pID))
						return;

					BaseCostumeParam lParam = NetTable.GetAvatarCostumeParam(pID);

					if(lParam == null) {
						Debug.LogFormat("Not Find Costume param : {0}", pID);
					} else if(lParam is T == false) {
						Debug.LogErrorFormat("Type of Error : {0} != {1}", typeof (T), lParam == null ? null : lParam.GetType());
					} else {
						param = lParam as T;
					}
				}

				/// <summary>
				/// An empty expire_dt means not infinite; a non-empty expire_dt that does not parse
				/// as a date counts as infinite, so a readable date is always treated as a finite
				/// expiry.
				/// </summary>
				public bool isInfinity {
					get {
						DateTime dt = DateTime.Now;
						return !string.IsNullOrEmpty(expire_dt) && !DateTime.TryParse(expire_dt, out dt);
					}
				}
			}

			/// <summary>
			/// Costume set data.
			/// </summary>
			[System.Serializable]
			public class Costume: ExpireItem<AvatarCostumeParam> {
				public string costume_id;
				public UIHelper.PartsCostume	parts;

				public Costume() {}

				/// <summary>
				/// parts is read from param after the base constructor has run the table lookup, so
				/// an unknown id gives parts none.
				/// </summary>
				public Costume(string pCostumeID) : base(pCostumeID) {
					parts = param == null ? UIHelper.PartsCostume.none : param.parts;
				}

				public Costume(AvatarCostumeParam pParam) : base(pParam) {
					parts = param == null ? UIHelper.PartsCostume.none : param.parts;
				}

				/// <summary>
				/// The slot is given by the caller, and param is the table row matching both id and slot.
				/// </summary>
				public Costume(string pCostumeID, UIHelper.PartsCostume pParts) {
					costume_id = pCostumeID;
					parts = pParts;
					FindParam();
				}

				public override string ID { get { return costume_id; } set { costume_id = value; } }
				public bool hasMotion { get { return param != null && param.hasMotion; } }
				/// <summary>
				/// Throws when param is null; hasMotion guards the common case.
				/// </summary>
				public string MOTION { get { 
						MotionParam lMotionInfo = NetTable.GetMotionParam(param.set_motion_id);
						return lMotionInfo != null ? lMotionInfo.motion_key : string.Empty; } 
				}

				/// <summary>
				/// Re-resolves param by ID and parts, replacing any earlier value, possibly with
				/// null; returns this so the call can be chained.
				/// </summary>
				public NetData.Costume FindParam() {
					param = NetTable.GetAvatarCostumeParam(ID, parts);

					return this;
				}
			}

			/// <summary>
			/// Pet data.
			/// </summary>
			public class Pet : ExpireItem<PetParam> {
				public string pet_id;

				public Pet() {}

				public Pet(string pID, string expire_dt) : base(pID, expire_dt) {}

				public Pet(string pID) : base(pID) {}

				public override string ID { get { return pet_id; } set { pet_id = value; } }

				/// <summary>
				/// Passes false to skip the generic costume-table lookup, then fills param from the
				/// pet table. This override ignores pFindParam.
				/// </summary>
				public override void SetData(string pID, string pExpireDT, bool pFindParam = true) {
					base.SetData(pID, pExpireDT, false);

					param = NetTable.GetPetParam(pID);
				}
			}

			/// <summary>
			/// DJ Box info data.
			/// </summary>
			public class DJBox : ExpireItem<DJBoxParam> {
			    public string	djbox_id;
				public DJBox () {}

				public DJBox(string pID, string expire_dt) : base(pID, expire_dt) {}

				public DJBox(string pID) : base(pID) {}

				public override string ID { get { return djbox_id; } set { djbox_id = value; } }

				/// <summary>
				/// The dictionary indexer throws KeyNotFoundException for an unknown id, unlike the
				/// other lookups that return null.
				/// </summary>
				public override void SetData(string pID, string pExpireDT, bool pFindParam = true) {
					base.SetData(pID, pExpireDT, false);

					param = NetTable.djboxListDictionary[pID];
				}
			}

			public class CostumeEffect : ExpireItem<AvatarCostumeParam> {
			    public string	costumeeffect_id;
				public CostumeEffect() {}

				public CostumeEffect(string pID, string expire_dt) : base(pID, expire_dt) {}

				public CostumeEffect(string pID) : base(pID) {}

				public override string ID { get { return costumeeffect_id; } set { costumeeffect_id = value; } }

				/// <summary>
				/// Throws when no costume matches the thumbnail.
				/// </summary>
				public static CostumeEffect Create(string pThumbs) {
					var ce = new CostumeEffect ();
					var avatarCostumeParam = NetTable.GetAvatarCostumeParamThumbs (pThumbs);
					ce.costumeeffect_id = avatarCostumeParam.costume_id;
					ce.param = avatarCostumeParam;
					return ce;
				}
			}

			public class Emoticon : ExpireItem<EmoticonParam> {
			    public string	emoticon_id;

				public Emoticon(string pID, string pExpireDT) : base(pID, pExpireDT) {}

				public Emoticon(string pID) : base(pID) {}

				public override string ID { get { return emoticon_id; } set { emoticon_id = value; } }

				/// <summary>
				/// Skips the costume-table lookup and resolves from the emoticon table, ignoring
				/// pFindParam.
				/// </summary>
				public override void SetData(string pID, string pExpireDT, bool pFindParam = true) {
					base.SetData(pID, pExpireDT, false);

					param = NetTable.GetEmoticonParamKey(pID);
				}
			}

			public class Motion : ExpireItem<MotionParam> {
			    public string	motion_id;

				public Motion(string pID, string pExpireDT) : base(pID, pExpireDT) {}

				public Motion(string pID) : base(pID) {}

				public override string ID { get { return motion_id; } set { motion_id = value; } }

				/// <summary>
				/// Skips the costume-table lookup and resolves from the motion table, ignoring
				/// pFindParam.
				/// </summary>
				public override void SetData(string pID, string pExpireDT, bool pFindParam = true) {
					base.SetData(pID, pExpireDT, false);

					param = NetTable.GetMotionParam(pID);

				}
			}

			public class SenarioRecord {
				public int episode;
				public int stage;
				public string mode;
				public int score;
				public int today_clear;
				public int rating;
			}

			public class BadgeSaleInfo {

				public enum ManageType {
					Badge, Surprise, SurpriseCouple
				}

				public class ManageBadge {
					public bool isBadge;
					public bool isSurprise;
					public bool isSurpriseCouple;

					public ManageBadge(ManageType pType) {
						SetInfo(pType);
					}

					/// <summary>
					/// Sets only one flag and never clears the others, so repeated calls accumulate
					/// flags.
					/// </summary>
					public void SetInfo(ManageType pType) {
						switch(pType) {
						case ManageType.Badge : 			isBadge = true; 			break;
						case ManageType.Surprise: 			isSurprise = true; 			break;
						case ManageType.SurpriseCouple: 	isSurpriseCouple = true;	break;
						default: 							isBadge = true; 			break;
						}
					}
				}

				public List<CostumeProduct>				product_list;
				public List<LicenseProduct>				license_list;
				public List<BrandProduct>				brand_list;
				public List<SurpriseShopProduct>		surprise_products;
				public int								cnt;
				public int								sur_dc_buy_cnt;
				public List<SurpriseShopSalePrice>		surprise_dc;
				public List<SurpriseShopProduct>		c_surprise_products;
				public int								couple_fashiony_star_sale;		


			}

			public class CostumeProduct {
				public string costume_id;
				public string badge;
				public int sale_w;
				public int sale_m;
				public int sale_i;
			}

			public class LicenseProduct {
				public string costume_id;
				public string badge;
				public int sale_w;
				public int sale_m;
				public int sale_i;
			}

			public class BrandProduct {
				public string costume_id;
				public string badge;
				public int sale;
			}

			public class SurpriseShopProduct {
			    public string costumeId;
			    public int sale_w;
			    public int sale_m;
			    public int sale_i;
			}

			public class SurpriseShopSalePrice {
			    public int cnt;
			    public int ruby;
			    public int dc;
			}


			public class Codi {
				public int slot;
				public string cody_nm;
				public string wearable;
				public string w;
				public string x;
				public string y;
				public string z;
				public string f;
				public string a;
				public string b;
			}

			public class FashionSale {
				public DateTime pivotTime = DateTime.MinValue;
				public int remain_sec;
				public int fashion_sale;

			}

			/// <summary>
			/// Coupon Param
			/// </summary>
			public class Coupon {
			    public int		coupon_seq;
				public string	coupon_id;
				public DateTime	expire_dt;
				public DateTime possession_dt;
				public DateTime reg_dt;

				/// <summary>
				/// Strips every non-digit from coupon_id and parses what is left, so an id with
				/// digits "ab15c" gives 15. An id with no digits, or digits too long for an int,
				/// gives 0. A null coupon_id makes Regex.Replace throw.
				/// </summary>
				public int GetCouponSaleRate() {
					int lSalesNum = 0;

					bool lSuccess = false;
					if (!(lSuccess = int.TryParse(Regex.Replace(coupon_id, @"[^0-9]", string.Empty), out lSalesNum))) {
						lSalesNum = 0;
					}

					return lSalesNum;
				}
			}

			public class MarkInfo {
				public int cmark_group;
				public string badge;
			}

			public class MagicGachaRewardInfo {
				public int max_cnt;
				public int cnt;
			}

			public class FamBuff {
				public int exp_lvl;
				public int den_lvl;
				public int npc_lvl;
				public int exp_per;
				public int den_per;
				public int npc_per;
			}

			public class GachaObj {
				public string type;
				public string id;
				public int qty_days;
				public string jackpot;
			}

			public class GachaDetailObj {
				public string g_type;
				public string quality;
				public string goods;
				public int price;
			}

			public class CoolTimeGacha {
				public class Price {
					public int rb;
					public int sc;
					public int dn;
					public int rb1;
					public int rb2;				
				}
				public class Cool {
					public int remain_sec;
					public int cooltime;
					public string quality;
				}

				public Price unit_price;
				public List<Cool> cooltime;
			}

			/// <summary>
			/// 보상 정보
			/// </summary>
			public class GameResult {
				/// <summary>
				/// 밤,낮 게임 타입의 배율
				/// </summary>
				public class Buff {
					/// <summary>
					/// 히어로 던전 배율 경험치
					/// </summary>
					public int h_exp;
					/// <summary>
					/// 히어로 던전 배율 던전 다이아
					/// </summary>
					public int h_den;
					/// <summary>
					/// 히어로 던전 배율 컨스템
					/// </summary>
					public int h_gem;
					/// <summary>
					/// 국가 대항전 배율 경험치
					/// </summary>
					public int i_exp;
					/// <summary>
					/// 국가 대항전 배율 던전 다이아
					/// </summary>
					public int i_den;
					/// <summary>
					/// 국가 대항전 배율 국가 경험치
					/// </summary>
					public int i_sp;
					/// <summary>
					/// 패밀리 캠프 배율 경험치
					/// </summary>
					public int f_exp;
					/// <summary>
					/// 패밀리 캠프 배율 던전 다이아
					/// </summary>
					public int f_den;

					/// <summary>
					/// True when any one multiplier is positive.
					/// </summary>
					public bool IsActiveBuff { get { return (h_exp > 0 || h_den > 0 || h_gem > 0 || i_exp > 0 || i_den > 0 || i_sp > 0 || f_exp > 0 || f_den > 0 ); } }

					/// <summary>
					/// Totals the den multipliers across dungeon, tournament and family camp.
					/// </summary>
					public int DenBuff { get { return  h_den + i_den + f_den; } }
					public int ExpBuff { get { return h_exp + i_exp + f_exp; } }
					public int GemBuff { get { return h_gem; } }
					public int SPBuff { get { return i_sp; } }
				}

				/// <summary>
				/// 게임결과
				/// </summary>
				/// <remarks>
				/// 게임 종료시 얻는 기본 경험치
				/// </remarks>
				public class BaseReward {

					/// <summary>
					/// 기본 경험치
					/// </summary>
					public int exp;
					/// <summary>
					/// 기본 던전 다이아
					/// </summary>
					public int den;

					/// <summary>
					/// 히어로 상점 던전 다이아 - 현재 어드벤쳐 퀘스트 보상 없어짐(더이상 사용 안함)
					/// </summary>
					public int fever_den;
					/// <summary>
					/// 국가 경험치 - 현재 어드벤쳐 퀘스트 보상 획득 리워드(더이상 사용 안함)
					/// </summary>
					public int sp;
				}

				/// <summary>
				/// 게임결과
				/// </summary>
				/// <remarks>
				///	게임 종료시 얻는 항목별 추가 경험치
				/// </remarks>
				public class AddReward {

					/// <summary>
					/// 키스 보상 경험치
					/// </summary>
					public int kiss_exp;
					/// <summary>
					/// 키스 보상 던전 다이아
					/// </summary>
					public int kiss_den;

					/// <summary>
					/// 히어로 리워드 경험치
					/// </summary>
					public int h_exp;
					/// <summary>
					/// 히어로 리워드 던전 다이아
					/// </summary>
					public int h_den;

					/// <summary>
					/// 국가별 리워드 경험치
					/// </summary>
					public int i_exp;
					/// <summary>
					/// 국가별 리워드 던전 다이아
					/// </summary>
					public int i_den;
					/// <summary>
					/// 국가별 SP 값
					/// </summary>
					public int i_sp;
					/// <summary>
					/// 패밀리 캠프 리워드 경험치
					/// </summary>
					public int f_exp;
					/// <summary>
					/// 패밀리 캠프 리워드 던전 다이아
					/// </summary>
					public int f_den;

					/// <summary>
					/// These are plain int sums with no overflow check.
					/// </summary>
					public int TotalDen { get { return kiss_den + h_den + i_den + f_den; } }
					public int TotalExp { get { return kiss_exp + h_exp + i_exp + f_exp; } }
					public int TotalSP { get { return i_sp; } }
				}

				public class LevelResult {
					public int lvl;			
					public int exp;			
					public int max_exp;		
					public int episode;		
					public string mode;		
				}

				public Buff buff;				
				public BaseReward base_reward;		
    			public AddReward plus_reward;		
    			public List<ObtainObj> ex_reward;	
    			public List<ObtainObj> mission_reward;
				public LevelResult	before;
				public LevelResult	after;
			}

			/// <summary>
			/// 스토리 결과값
			/// </summary>
			public class ImmediateGameResult {
				
				/// <summary>
				/// 이벤트 배율
				/// </summary>
				public GameResult.Buff buff;

				/// <summary>
				/// 부가 경험치
				/// </summary>
				public GameResult.AddReward plusReward;

				/// <summary>
				/// 몇회 얼마나 플레이 하였는지에 대한 결과값 
				/// </summary>
				public List<StoryHistory> story_histories;

				public class StoryHistory {
					public GameResult.BaseReward base_reward;
					public List<ObtainObj> ex_reward;
					public GameResult.LevelResult after;
					public GameResult.LevelResult before;
				}
			}

			public class ImmediateAllGameResult {
				public int plus_energy;

				public GameResult.Buff buff;
				public GameResult.BaseReward base_reward;
				public GameResult.AddReward plus_reward;
				public List<ObtainObj> ex_reward;
				public GameResult.LevelResult before;

				public GameResult.LevelResult after;
			}

			/// <summary>
			/// 핫타임 정보
			/// </summary>
			public class HotTimeStatus {
				/// <summary>
				/// 연애술사 에피소드 오픈 시퀀스
				/// </summary>
				public List<int>					estory_episodes;
				/// <summary>
				/// 핫타임 배율 정보
				/// </summary>
				public List<HotTime>				hottime;
				/// <summary>
				/// 마법 파트너 가챠 정보
				/// </summary>
				public List<MagicGacha>				magic_gacha_list;
				/// <summary>
				/// 멤버쉽 상점 기간 한정 상품 정보
				/// </summary>
				public SurpriseStore				surprise_store;
				/// <summary>
				/// 기간 한정 이벤트 상품 정보
				/// </summary>
				public SurpriseStore				plus_store;
				/// <summary>
				/// iap 이벤트 정보
				/// </summary>
				public PayEvent						iap_acc_event;
				/// <summary>
				/// 현재 진행중인 조건 이벤트(연애 게이지 모으기)
				/// </summary>
				public NewbieQuest					quest;

				public string						bm_mission;

				public string						gm_tournament;

				public string 						wg_tournament;

				/// <summary>
				/// 멤버십 보석상자 이벤트 O/X
				/// </summary>
				public string						roulette;

				/// <summary>
				/// 아이템 이벤트 보석상자 이벤트 O/X
				/// </summary>
				public string 						exist_roulette;

				/// <summary>
				/// 미션 이벤트 정보
				/// </summary>
				public MissionEvent					mission_event;

				/// <summary>
				/// 커플 미션 이벤트 정보
				/// </summary>
				public CoupleMission				couple_mission;

				private DateTime					_RegTime;
				public DateTime						SetRegTime { set { _RegTime = value; } }
				/// <summary>
				/// Whole seconds since the value stored through SetRegTime, measured against server
				/// time. Left unset, it is counted from DateTime.MinValue, which gives a huge value
				/// that overflows the int cast.
				/// </summary>
				public int							GetElaspedSeconds { get { return (int)(NetManager.ServerTime - _RegTime).TotalSeconds; } }

				public int							user_tournament_no;
			}

			/// <summary>
			/// 핫타임 배율 정보
			/// </summary>
			public class HotTime {
				/// <summary>
				/// 버프의 종류
				/// </summary>
				/// <remarks>
				/// x1 : 전체, d1 : finger tap, d4 : 던전, i1 : 국가대항
				/// </remarks>
				public string buff_type;	
				/// <summary>
				/// 배율 값
				/// </summary>
				public int buff_per;	
				/// <summary>
				/// 남은 시간 초
				/// </summary>
				public int remain_sec;
			}
				
			/// <summary>
			/// 멤버쉽 상점 기간 한정 상품 정보
			/// </summary>
			public class SurpriseStore {
				/// <summary>
				/// 시작 일자
				/// </summary>
				public DateTime	fr_dt;
				/// <summary>
				/// 종료 일자
				/// </summary>
				public DateTime to_dt;	
			}

			/// <summary>
			/// 멤버십 보석상자 이벤트 정보
			/// </summary>
			public class EventRoulette {
				/// <summary>
				/// 멤버십 보석상자 이벤트 O/X
				/// </summary>
				public bool roulette;	
				/// <summary>
				/// 아이템 보석상자 이벤트 O/X
				/// </summary>
				public bool exist_roulette;
			}

			/// <summary>
			/// iap 이벤트 정보
			/// </summary>
			public class PayEvent	{

				/// <summary>
				/// 시작 일자
				/// </summary>
				public DateTime	fr_dt;	
				/// <summary>
				/// 종료 일자
				/// </summary>
				public DateTime to_dt;
			}

			/// <summary>
			/// 기간 한정 이벤트 정보
			/// </summary>
			public class MissionEvent {
				public string mission_id;
				/// <summary>
				/// 출석 타입
				/// </summary>
				public int attend_type;
				/// <summary>
				/// 배지 
				/// </summary>
				public int badge;				
				/// <summary>
				/// 시작 일자
				/// </summary>
				public DateTime	fr_dt;				
				/// <summary>
				/// 종료 일자
				/// </summary>
				public DateTime to_dt;
			}

			/// <summary>
			/// 연인 미션 정보
			/// </summary>
			public class CoupleMission {
				public string group_id;
				public int badge;
				public int clear;
				public DateTime	fr_dt;			
				public DateTime to_dt;					
			}

			/// <summary>
			/// 캡슐 가챠 정보
			/// </summary>
			public class MagicGacha {
				/// <summary>
				/// 시작 일자
				/// </summary>
				public DateTime	fr_dt;
				/// <summary>
				/// 종료 일자
				/// </summary>
				public DateTime to_dt;
				/// <summary>
				/// 단일 가챠 가격 
				/// </summary>
				public int unit_price;	
			}

			/// <summary>
			/// 조건 이벤트 정보
			/// </summary>
			public class NewbieQuest {
				/// <summary>
				/// 조건 이벤트 종류
				/// </summary>
				/// <remarks>
				/// 0 : 키스조각, 1 - 리워드
				/// </remarks>
				public int quest_type;
				/// <summary>
				/// 조건 이벤트 배율
				/// </summary>
				public int quest;
			}

			/// <summary>
			/// 글로벌 게시판 정보
			/// </summary>
			public class GlobalBoardObj {
				/// <summary>
				/// 게시물 시퀀스
				/// </summary>
				public long sb_seq;					
				/// <summary>
				/// 해당 유저의 시퀀스
				/// </summary>
				public long user_seq;					
				/// <summary>
				/// 신고 대상
				/// </summary>
				public string rprt;						
				/// <summary>
				/// 작성자의 닉네임
				/// </summary>
				public string nickname;					
				/// <summary>
				/// 게시물 내용
				/// </summary>
				public string message;					
				/// <summary>
				/// 프로필 이미지 주소
				/// </summary>
				public string url;						
				/// <summary>
				/// 글 색상
				/// </summary>
				public int color;
				/// <summary>
				/// 닉네임 사용여부
				/// </summary>
				public int imgidx;
				/// <summary>
				/// 글 등록일
				/// </summary>
				public DateTime	send_dt;
			}

			/// <summary>
			/// 국가대항전 우승국 정보
			/// </summary>
			public class SyncWinnerInfo {
				/// <summary>
				/// 우승국 목록 만료 기간.
				/// </summary>
				public DateTime					expire_date;
				/// <summary>
				/// 우승국 목록
				/// </summary>
				public List<NetData.SyncWinner>	winners;

			}

			/// <summary>
			/// 새로운 배지, 배지갯수
			/// </summary>
			/// <remarks>
			/// n : new , 생존신고(gift), 채팅(note), 친구신청(friend), 패밀리 채팅(fam_note), 업적(achiev), 업적(기간제)(achiev_dur), 주간랭킹(rank_week), 시즌랭킹(rank_season), 일간랭킹(rank_daily),
			/// 보드과밀리(bm_mission), 무료가챠(gacha_free), 패밀리 공지사항(fam_notice), 패션피플 선정(fashion_enter), 패션피플 투표(fashion_cnt), 글로벌 매너 배틀 히어로 승수(score_battle_h)
			/// 일반 승수(score_battle_n), 엑스트라 승수(score_battle_e)
			/// </remarks>
			public class NewBadgeObj {
				public int gift;
				public int note;
				public int friend;
				public int fam_note;
				public int achiev;
				public int achiev_dur;
				public int rank_week;
				public int rank_season;
				public int rank_daily;
				public int bm_mission;
				public int gacha_free;
				public int fam_notice;
				public int fashion_enter;
				public int fashion_cnt;
				public int score_battle_h;
				public int score_battle_n;
				public int score_battle_e;
				public DateTime last_nice_time;
			}	
			
			/// <summary>
			/// 메일 결과
			/// </summary>
			public class MailSendResult {
				public int note_seq;					
				public string sex;					
				public string w;						
				public string f;						
				public string costume_id;				
				public Photo photo;	
			}		

			/// <summary>
			/// 메일 정보
			/// </summary>
			public class MailMsg {
				public int note_seq;					
				public long user_seq;					
				public string read_yn;					
				public string nickname;					
				public string contents;					
				public string sex;					
				public string w;						
				public string f;						
				public string costume_id;				
				public DateTime	send_dt;
				public Photo photo;
			}	

			/// <summary>
			/// 우편함 보상품 데이터
			/// </summary>
			public class MailObtainObj {
				/// <summary>
				/// 보상품의 시퀀스
				/// </summary>
				public int gift_seq;
				/// <summary>
				/// 수량
				/// </summary>
				public int gift_qty;
				/// <summary>
				/// 보상종류
				/// </summary>
				/// <remarks>
				/// F : 키스, S : 코스튬 , D : 던전 다이아 , R : 요루비 , P : 펫
				/// </remarks>
				public string gift_type;
				/// <summary>
				/// 보상품 아이디
				/// </summary>
				public string gift_id;
				/// <summary>
				/// 보낸사람(운영팀)시퀀스
				/// </summary>
				public string source1;
				/// <summary>
				/// 보낸사람(운영팀)시퀀스
				/// </summary>
				public string source2;
				/// <summary>
				/// 보낸사람(운영팀)시퀀스
				/// </summary>
				public string source3;
				/// <summary>
				/// 코스튬 만료 일시
				/// </summary>
				/// <remarks>
				/// 코스튬(set)만 만료 일시가 들어온다.(만료된 일시는 지급 후 우편함에서 삭제 시킨다.)
				/// </remarks>
				public DateTime expire_dt;
			}

			/// <summary>
			/// 가챠/일반 보상품 데이터
			/// </summary>
			public class ObtainObj {
				/// <summary>
				/// 기간(일). 0이면 무제한
				/// </summary>
				public int qty_days;
				/// <summary>
				/// 보상 타입
				/// </summary>
				/// <remarks>
				/// F : 키스, S : 코스튬 , D : 던전 다이아 
				/// </remarks>
				public string type;
				/// <summary>
				/// 보상품 아이디
				/// </summary>
				public string id;	
			}

			/// <summary>
			/// 쿠폰 가챠/일반 보상품 데이터
			/// </summary>
			public class ObtainQtyObj {
				/// <summary>
				/// 지급될 아이템 수량
				/// </summary>
				/// <remarks>
				/// 아이템인경우 1
				/// 던전 다이아인 경우는 type이 D이고 지급될 던전 다이아 수량
				/// 스토리 키스인 경우도 type이 F이고 지급될 스토리 키스 수량
				/// </remarks>
				public int qty;
				/// <summary>
				/// 보상 타입
				/// </summary>
				/// <remarks>
				/// F : 키스, S : 코스튬 , D : 던전 다이아 
				/// </remarks>
				public string type;
				/// <summary>
				/// 보상품 아이디
				/// </summary>
				public string id;	
			}

			/// <summary>
			/// 가챠 결과
			/// </summary>
			public class ObtainGacha : ObtainObj {
				/// <summary>
				/// 잭팟 당첨 여부
				/// </summary>
				public string jackpot;
				public bool bObtain = true;
			}

			/// <summary>
			/// 선택 상자
			/// </summary>
			public class SelectSbox {
				/// <summary>
				/// 선택 상자에 담긴 아이템의 시퀀스
				/// </summary>
				public string id;
				/// <summary>
				/// 선택한 아이템의 시퀀스
				/// </summary>
				/// <remarks>
				/// 미지정시 0, 아니면 seq
				/// </remarks>
				public string sel;	
			}

			/// <summary>
			/// 기본업적 업적
			/// </summary>
			public class Achieve {
				public long achiev_num;
				public long to_num;
				public string achiev_id;
				public string success;
				public string complete;
			 }

			/// <summary>
			/// 기간제 업적 데이터
			/// </summary>
			public class AchievePermanent : Achieve {
				/// <summary>
				/// 업적의 시퀀스. (업적 완료 후 보상 받을 때 서버로 전달)
				/// </summary>
				public int achiev_no;
			 }

			/// <summary>
			/// 기간제 업적 데이터
			/// </summary>
			public class AchievePeriod : Achieve {
				public string dur;
			}

			/// <summary>
			/// 스토리 모드별 누적 합(수집업적)
			/// </summary>
			public class AchieveSenarioClear {
				/// <summary>
				/// 수집업적 종류
				/// </summary>
				/// <remarks>
				/// B : 밤 스토리 총 합, D : 낮 스토리 총합, G : 밤+낮 총합, F : 연애술사 총합, M : 밤+낮+연술 총합
				/// </remarks>
				public string mode;			 	
				/// <summary>
				/// 업적 달성 여부(y,n)
				/// </summary>
				public string success;			 	
				/// <summary>
				/// 완료 보상 수령 여부(y,n)
				/// </summary>
				public string complete;
				/// <summary>
				/// 목표값
				/// </summary>
				public long to_rating; 
				/// <summary>
				/// 현재값
				/// </summary>
				public long user_rating;	
			}

			/// <summary>
			/// 기간제 업적 알림 데이터
			/// </summary>
			public class QuestPeriodAlert {
				/// <summary>하루동안 없앨때 사용 */
				public string achiev_id;
				/// <summary> d : 하루, w : 주간, m : 월 */
				public string dur;
			}

			/// <summary>
			/// 기간제 업적 알림 데이터
			/// </summary>
			public class QuestPermanentAlert {
				public string achiev_id;
				public int achiev_no;
			}

			/// <summary>
			/// 특수 미션 조회 데이터
			/// </summary>
			public class SpecialInQuery {
			   /// <summary>
			   /// 미션의 아이디
			   /// </summary>
			   public string mission_id;
			   /// <summary>
			   /// 성공 여부(y,n)
			   /// </summary>
			   public string success;
			   /// <summary>
			   /// 완료 보상 수령 여부(y,n)
			   /// </summary>
			   public string complete;
			   /// <summary>
			   /// 특수 미션의 시퀀스(payment.txt 참조)
			   /// </summary>
			   public int mission_no;
			   /// <summary>
			   /// 현재값
			   /// </summary>
			   public int num;
			   /// <summary>
			   /// 목표값
			   /// </summary>
			   public int to_num;
			   /// <summary>
			   /// 남은 시간(초 단위)
			   /// </summary>
			   public int remain_sec;
			}

			/// <summary>
			/// 추천 친구 파라메터
			/// </summary>
			public class RecommendObj {
				/// <summary>
				/// (추천한)유저 시퀀스
				/// </summary>
				public long user_seq;
				/// <summary>
				/// (추천한)유저 레벨 
				/// </summary>
				public int lvl;

				public string nickname;
				public string deco_n;
			}

			/// <summary>
			/// 추천 퀘스트 조회 데이터
			/// </summary>
			public class NewbieQuestInfo {
				/// <summary>
				/// 퀘스트 타입
				/// </summary>
				/// <remarks>
				/// 1: 생존신고, 2: 1:1채팅 보내기, 3: 사진찍기, 4: 인삿말 수정, 5: 코스튬 5번 변경, 6: 미션 5회 플레이, 
				/// 7: 글로벌 게시판 글쓰기, 8: 목걸이 장착하기,9: ARS인증, 10: 패밀리가입, 11 고등학교 입학
				/// </remarks>
				public int quest_type;
				/// <summary>
				/// 퀘스트 시퀀스
				/// </summary>
				public int quest_no;
				/// <summary>
				/// 목표 횟수
				/// </summary>
				public int to_num;
				/// <summary>
				/// 현재 횟수
				/// </summary>
				public int num;
				/// <summary>
				/// 퀘스트의 아이디
				/// </summary>
				public string quest_id;
				/// <summary>
				/// 성공 여부 (y,n)
				/// </summary>
				public string success;
				/// <summary>
				/// 보상 획득 여부 (y,n)
				/// </summary>
				public string complete;
				/// <summary>
				/// 와이브스 사용 현황
				/// </summary>
				public List<RecommendObj> rcmd;
			}

			/// <summary>
			/// 글로벌 미션 현황
			/// </summary>
			public class MissionEvtStatus {
				/// <summary>
				/// 글로벌 미션의 시퀀스(m_mission.txt 참조)
				/// </summary>
				public int mission_no;
				/// <summary>
				/// 현재 횟수
				/// </summary>
				public int curr_num;
				/// <summary>
				/// 목표 횟수
				/// </summary>
				public int to_num;
				/// <summary>
				/// 달성 여부(y,n)
				/// </summary>
				public string success;
				/// <summary>
				/// 보상 획득 여부(y,n)
				/// </summary>
				public string complete;
			} 

			/// <summary>
			/// 전체 미션 클리어 현황 데이터
			/// </summary>
			public class MissionEvtClearStatus {
				/// <summary>
				/// 전체 클리어한 미션 수
				/// </summary> 
				public int clear_cnt;
				/// <summary>
				/// 클리어 단계별 현황
				/// </summary> 
				public List<MissionEvtClear> clear_status;
				/// <summary>
				/// 클리어 단계별 현황을 가져오는 함수
				/// </summary> 
				public MissionEvtClear GetMissionEvtClear(int pClearStatus) {
					// Returns the first entry whose clear_cnt equals the requested count, or null.
					for(int i = 0; i < clear_status.Count; ++i) {
						if(clear_status[i].clear_cnt == pClearStatus) {
							return clear_status[i];
						}
					}
					return null;
				}
			}

			/// <summary>
			/// 출석 보상 정보 데이터
			/// </summary>
			public class MissionEvtClear {
			   /// <summary>
			   /// 전체 글로벌 미션 달성 수
			   /// </summary>
			   public int clear_cnt;
			   /// <summary>
			   /// 달성 여부(y,n)
			   /// </summary>
			   public string success;
			   /// <summary>
			   /// 보상 획득 여부(y,n)
			   /// </summary>
			   public string complete;
			}

			/// <summary>
			/// 출석 보상 argument
			/// </summary>
			public class AttendObj {
				/// <summary>
				/// 출석 여부
				/// </summary>
				public string this_time;
				/// <summary>
				/// 신모델(2, 3) 출석 여부
				/// </summary>
				public string new_attend;
				/// <summary>
				/// 연속 출석 여부
				/// </summary>
				public string cont_att_this_time;
				/// <summary>
				/// 무료 출석 여부
				/// </summary>
				public int attend;
				/// <summary>
				/// 출석 타입
				/// </summary>
				public int attend_type;
				/// <summary>
				/// 연속 출석 일수
				/// </summary>
				public int cont_att_days;
			}

			/// <summary>
			/// 신모델 출석 보상 argument
			/// </summary>
			public class NewAttendObj {
				/// <summary>
				/// 출석 한 날짜
				/// </summary>
				public string this_time;
				/// <summary>
				/// 출석하고자 하는 출석 타입( 1 - 요루비, 2 - 다이아, 3 - 키스)
				/// </summary>
				public int new_attend_type;
				/// <summary>
				/// 출석 현황
				/// </summary>
				public int attend;
			}

			/// <summary>
			/// iap 상품 정보
			/// </summary>
			public class IAP_Product {

				/// <summary>
				/// 실제 스토어에 등록되어있는 키값
				/// </summary>
				public string store_prod_id;
				/// <summary>
				/// 서버에서 내부적으로 사용하고 있는 키값
				/// </summary>
				public string prod_id; 
				/// <summary>
				/// 상품의 타입(범용/프리미엄/스토리 컨텐츠/코스튬)
				/// </summary>
				/// <remarks>
				/// y : 범용 패키지, p : 프리미엄 패키지, s : 스토리 관련, c : 새 코스튬 입장(캐쉬)
				/// </remarks>
				public string prod_type;
				/// <summary>
				/// 일반 상품의 다이아 수량
				/// </summary>
				public int base_ruby; 
				/// <summary>
				/// 보너스 다이아 수량
				/// </summary>
				public int bonus_ruby;
				/// <summary>
				/// 패키지인 경우 포함 키스 수량
				/// </summary>
				public int gift; 
				/// <summary>
				/// 패키지 두배 배율
				/// </summary>
				public int twice; 
				/// <summary>
				/// 이벤트중인지 여부
				/// </summary>
				public int fam_event;
				/// <summary>
				/// 최고로 구매할 수 있는 수량
				/// </summary>
				public int max_buy; 
				/// <summary>
				/// 현재 유저가 구매한 수량
				/// </summary>
				public int curr_buy; 
				/// <summary>
				/// 유저 - 남은 시간
				/// </summary>
				public int remain_days;
				/// <summary>
				/// 다이아 보너스 %
				/// </summary>
				public int rb_event;
				/// <summary>
				/// 프로모션 지속시간 (초 단위)
				/// </summary>
				public int prom_bonus_sec; 
				/// <summary>
				/// 이벤트 시작일
				/// </summary>
				public DateTime fr_dt; 
				/// <summary>
				/// 이벤트 종료일
				/// </summary>
				public DateTime to_dt; 
			}

			/// <summary>
			/// 스토리 별 보상 정보
			/// </summary>
			public class TS_Product {
				 /// <summary>
				 /// 유저가 마지막에 스타를 획득 했을 때의 누적 개수
				 /// </summary>
				public int cnt;
				/// <summary>
				/// 구매 최대 갯수
				/// </summary>
				public int max;
				/// <summary>
				/// 패키지 가격 (pay_id가 r인 경우에만 받음)
				/// </summary>
				public int price;
				/// <summary>
				/// 스타패키지의 키값
				/// </summary>
				public string prod_id;
				/// <summary>
				/// 통화 키값
				/// </summary>
				/// <remarks>
				/// r :  요루비, i : 아이템, d : 결제포인트) 
				/// </remarks>
				public string monetary;
			}

			/// <summary>
			/// 상품 정보
			/// </summary>
			public class SurpriseProduct {
				/// <summary>
				/// 이벤트 시작일
				/// </summary>
				public DateTime fr_dt;		
				/// <summary>
				/// 이벤트 종료일
				/// </summary>
				public DateTime to_dt;	
				/// <summary>
				/// 유저가 이벤트로 구매한 다른 코스튬과 중복 여부 확인용 (0일 경우 구매 이력이 있는 코스튬임)
				/// </summary>
				public int buy_cnt;	
				/// <summary>
				/// 기간 내 최고 구매 가능 횟수
				/// </summary>
				public int buy_max;	
				/// <summary>
				/// 남은 구매 횟수
				/// </summary>
				public int remain_cnt;		
				/// <summary>
				/// 상품 구매 시 판매 수량(상품 지급 수량 아님, 일부 상품의 경우 판매 수량과 지급 수량이 다를 수 있음)
				/// </summary>
				public int buy_qty;		
				/// <summary>
				/// 이벤트 아이디
				/// </summary>
				public string surprise_id;	
				/// <summary>
				/// 결제 타입
				/// </summary>
				/// <remarks>
				/// d : 던전다이아, r : 요루비
				/// </remarks>
				public string buy_type;		
				/// <summary>
				/// 구매 월정액 id
				/// </summary>
				public string buy_id;
				/// <summary>
				/// 이벤트로 판매되는 상품 목록
				/// </summary>
				public List<Product> prod_list;

				/// <summary>
				/// 개별 상품 정보
				/// </summary>
				public class Product {

					/// <summary>
					/// 보상 타입
					/// </summary>
					/// <remarks>
					/// F : 키스, S : 코스튬 , R : 요루비 , P : 펫
					/// </remarks>
					public string prod_type;

					/// <summary>
					/// 보상품 아이디
					/// </summary>
					public string prod_id;

					/// <summary>
					/// 기간(일). 0이면 무제한
					/// </summary>
					public int prod_qty;
				}

			}

			public class PlusStoreInfo {
				public DateTime fr_dt;
				public DateTime to_dt;
				public DateTime to_dt_with_maintain;
				public int my_buy_cnt;
				public int buy_max_cnt;
				public int buy_cnt;
				public int pay_qty;
				public string plus_id;
				public string pay_type;
				public string pay_id;
				public string store_prod_id;
			}

			public class PlusProduct {
				public string gift_type;
				public int psl_seq;
				public int buy_fr;
				public int buy_to;
				public List<RewardInfo> rewards;

				public class RewardInfo {
					public int psr_seq;
					public int prod_qty;
					public string prod_type;
					public string prod_id;
				}
			}

			/// <summary>
			/// 상태별 데이터
			/// </summary>
			public class GrowthStatus {

				public List<Status> status;

				public class Status {
					public int require_lvl;
					public string success;
					public string complete;
				}
			}

			public class PayEventStatus {
				public class PayData {
					public int acc_cnt;
					public string type;
					public string id;
					public int qty;
					public int receipt;
				}
				public int event_id;
				public int acc;
				public List<PayData> rewards;
				public DateTime fr_dt;
				public DateTime to_dt;
			}
			/// <summary>
			/// 설정 정보
			/// </summary>
			public class GameConfig {
				/// <summary>
				/// 연인의 귓속말
				/// </summary>
				public string whisp;
				/// <summary>
				/// 쪽지
				/// </summary>
				public string note;
				/// <summary>
				/// 패밀리
				/// </summary>
				public string invite;
				/// <summary>
				/// 우편함
				/// </summary>
				public string notice;
				/// <summary>
				/// 야간게임
				/// </summary>
				public string night;
				/// <summary>
				/// 연애술사의 선물
				/// </summary>
				public string gift;
				/// <summary>
				/// 리필 미니 게임
				/// </summary>
				public string energy;
				/// <summary>
				/// 프로필 공개 범위
				/// </summary>
				/// <remarks>
				/// public_photo 변수 추가
				/// </remarks>
				public string profile;	
			}

			/// <summary>
			/// 커플 정보 class
			/// </summary>
			public class CoupleInQuery {
				public int couple_lvl;
				public int couple_exp;
				public int couple_rank;
				public int kisspt;
				public int kiss_send;
				public int kiss_recv;
				public int remain_sec;
				public int enchant;
                public string couple_ment;
				public string couple_nickname;
				public string ring_id;
				public string ring_type;
				public DateTime couple_dt;
				public DateTime wedding_dt;

				public bool IsCouple { get { return couple_lvl > 0; } }
				/// <summary>
				/// The flags are inverted from each other: a kiss_send of 0 means a kiss can still
				/// be sent, while a kiss_recv of 1 means one was received.
				/// </summary>
				public bool IsSendingKiss { get { return kiss_send == 0; } }
				public bool IsRecivedKiss { get { return kiss_recv == 1; } }

				/// <summary>
				/// Fields are not zero-padded, so a date of 2 March gives "Y-3-2".
				/// </summary>
				public string GetMakeTime(bool pIsWedding = false) {
					return pIsWedding == false ? (couple_dt.Year + "-" + couple_dt.Month + "-" + couple_dt.Day) : 
						(wedding_dt.Year + "-" + wedding_dt.Month + "-" + wedding_dt.Day);
				}
			}

			/// <summary>
			/// 랭킹 상위 5명의 유저 정보
			/// </summary>
			public class InQueryTopRank
			{
				/// <summary>
				/// 랭킹 타입 : 주간(w), 시즌(d), 명예의 전당(s)
				/// </summary>
				public string rank_type;
				/// <summary>
				/// 유저 포인트 
				/// </summary>
				public int pt;
				/// <summary>
				/// 랭커 정보
				/// </summary>
				public List<Friend> ranker_info;
			}
			/// <summary>
			/// 상위 5등 랭커 정보
			/// </summary>
			public class InQueryRankingInfo
			{
				public List<InQueryTopRank> top_rankers;
				public string curr_season;
			}
			/// <summary>
			/// 내 지지도 정보
			/// </summary>
			public class InQueryOwnRank {
				public class OwnRank : OwnTournamentRank
				{
					/// <summary>
					/// 오늘/이번주/현재 시즌/명예의전당 - 랭킹 ( 0 이면 집계되지 않은 상태 )
					/// </summary>
					public int prev_rank;	
					/// <summary>
					/// 오늘/이번주/현재 시즌/명예의전당 - 상위 %
					/// </summary>
					public int percent;		
				}

				public class Rank {

					//// <summary>
					/// 오늘(D)/이번주(W)/현재 시즌(S)/명예의전당(H) - 지지표 
					/// </summary>
					public OwnRank week;
					public OwnRank season;
					public OwnRank honor;

					/// <summary>
					/// 랭크타입
					/// </summary>
					public string rank_type;	
					/// <summary>
					/// 오늘 랭킹에 집계되었는지 여부 (y, n)
					/// </summary>
					public string enable_w;		
					/// <summary>
					/// 이번주 랭킹에 집계되었는지 여부 (y, n)
					/// </summary>
					public string enable_d;		
					/// <summary>
					/// 현재시즌 랭킹에 집계되었는지 여부 (y, n)
					/// </summary>
					public string enable_s;		
					/// <summary>
					/// 오늘 지지표 집계시 사용된 비율값
					/// </summary>
					public float r_rank_w;		
					/// <summary>
					/// 이번주 지지표 집계시 사용된 비율값
					/// </summary>
					public float r_rank_d;	
					/// <summary>
					/// 현재 시즌 지지표 집계시 사용된 비율값
					/// </summary>
					public float r_rank_s;	
					/// <summary>
					/// 오늘 지지표 집계 비율 
					/// </summary>
					public float r_per_w;		
					/// <summary>
					/// 이번주 지지표 집계 비율
					/// </summary>
					public float r_per_d;
				}

				/// <summary>
				/// 나의 지지도 리스트
				/// </summary>
				public List<Rank> my_rank;
				/// <summary>
				/// 현재 시즌의 남은 시간
				/// </summary>
				public int season_remain;

				/// <summary>
				/// Returns null when no entry has this rank_type.
				/// </summary>
				public Rank GetMyRank(string pStrType)
				{
					int rankIdx = GetMyRankIdx(pStrType);

					if (rankIdx < 0) {
						return null;
					}

					return my_rank[rankIdx];
				}
				public int GetMyRankIdx(string pStrType)
				{
					for(int i = 0; i < my_rank.Count; ++i)
					{
						// Throws if any entry has a null rank_type.
						if(my_rank[i].rank_type.Equals(pStrType))
						{
							return i;
						}
					}

					return -1;
				}
			}

			/// <summary>
			/// 특정 랭킹에 대한 top5, 내 랭킹 정보
			/// </summary>
			public class TournamentTopRank
			{
				/// <summary>
				/// 유저 포인트
				/// </summary>
				public int pt;
				/// <summary>
				/// 유저 랭킹
				/// </summary>
				public List<Friend> ranker_info;
			}
			/// <summary>
			/// 국가 대항전에 대한 랭킹 정보
			/// </summary>
			public class TournamentRankingInfo
			{
				/// <summary>
				/// 현재 진행 중인 순위 상위 5명 (count가 0인 경우, 참가한 국가 없음, 필드가 아예 없으면, 국가 대항전 중이 아님)
				/// </summary>
				public List<TournamentTopRank> top5;
				public List<RewardData> reward_data;

				/// <summary>
				/// 남/녀 코스튬 보상 정보
				/// </summary>
				public class RewardData
				{
					/// <summary>
					/// 보상 순서(d-1, d-2, d-3, d-4, w-1, w-2, w-3, w-4, m-1, m-2, f-1, f-2, f-3, f-4, f-5)
					/// </summary>
					public string period;	
					/// <summary>
					/// 여성 보상 코스튬
					/// </summary>
					public string costume_id_f;	
					/// <summary>
					/// 남성 보상 코스튬
					/// </summary>
					public string costume_id_m;	
					/// <summary>
					/// from rank (차지하는 순위)
					/// </summary>
					public int fr_rank;		
				}
			}

			/// <summary>
			/// 자신의 국가순위 정보
			/// </summary>
			public class OwnTournamentRank : OwnCommonRank
			{
				public string rank_type;
			}
			/// <summary>
			/// 자신의 공통 순위 정보
			/// </summary>
			public class OwnCommonRank
			{
				/// <summary>
				/// 획득한 포인트
				/// </summary>
				public int pt;		
				/// <summary>
				/// 일간/주간/월간/기간제 내 순위
				/// </summary>
				public int rank;	
			}

			/// <summary>
			/// 특정 순위의 일간/주간/월간/기간제 순위 정보 queryType Value
			/// </summary>
			public class InQueryRank
			{
				/// <summary>
				/// 페이지
				/// </summary>
				public int page;
				public List<Ranking> ranking;

				public class Ranking
				{
					/// <summary>
					/// 순위
					/// </summary>
					public int rank;		
					/// <summary>
					/// 순위에 사용된 점수
					/// </summary>
					public int pt;	
					/// <summary>
					/// 레벨
					/// </summary>
					public int lvl;		
					/// <summary>
					/// 이모티콘 id
					/// </summary>
					public int emoticon;	
					/// <summary>
					/// 등급 id
					/// </summary>
					public int grade;	
					/// <summary>
					/// 회원 seq
					/// </summary>
					public long user_seq; 
					/// <summary>
					/// 유저 닉네임
					/// </summary>
					public string nickname;
					/// <summary>
					/// 유저 성별
					/// </summary>
					public string sex;		
					/// <summary>
					/// 상의
					/// </summary>
					public string w;		
					/// <summary>
					/// 하의
					/// </summary>
					public string f;	
					/// <summary> 
					/// 이모티콘
					/// </summary>
					public string e;		
					/// <summary>
					/// 피쳐 사진
					/// </summary>
					public Photo photo;
					/// <summary>
					/// 꾸미기 정보
					/// </summary>
					public Deco deco;

					/// <summary>
					/// The last decimal digit of user_seq is taken as the server index, so 1234567
					/// gives 7.
					/// </summary>
					public long GetUserServer()
					{
						return (user_seq % 10);
					}
				}

				/// <summary>
				/// Matches only on the first user_seq.
				/// </summary>
				public bool IsNotExistRanking(long pUserSeq)
				{
					for (int i = 0; i < ranking.Count; ++i)
					{
						if(ranking[i].user_seq == pUserSeq)
						{
							return false;
						}
					}
					return true;
				}
			}
			public class InQueryRankCP
			{
			/// <summary>
			/// 페이지
			/// </summary>
				public int page;
				public List<Ranking> ranking_c;

				public class Ranking
				{
					/// <summary>
					/// 순위
					/// </summary>
					public int rank;
					/// <summary>
					/// 순위에 사용된 점수
					/// </summary>
					public int pt;	
					/// <summary>
					/// 레벨
					/// </summary>
					public int lvl;	
					/// <summary>
					/// 레벨
					/// </summary>
					public int lvl1;
					/// <summary>
					/// 등급 id
					/// </summary>
					public int grade;
					/// <summary>
					/// 등급 id
					/// </summary>
					public int grade1;
					/// <summary>
					/// 회원 seq
					/// </summary>
					public long user_seq;
					/// <summary>
					/// 회원 seq
					/// </summary>
					public long user_seq1;
					/// <summary>
					/// 유저 닉네임
					/// </summary>
					public string nickname;
					/// <summary>
					/// 유저 닉네임
					/// </summary>
					public string nickname1;
					/// <summary>
					/// 유저 성별
					/// </summary>
					public string sex;
					public string sex1;
					/// <summary>
					/// 상의
					/// </summary>
					public string w;
					/// <summary>
					/// 상의
					/// </summary>
					public string w1;
					/// <summary>
					/// 하의
					/// </summary>
					public string f;
					/// <summary>
					/// 하의
					/// </summary>
					public string f1;
					/// <summary> 
					/// 이모티콘
					/// </summary>
					public string e;
					/// <summary> 
					/// 이모티콘
					/// </summary>
					public string e1;
					/// <summary>
					/// 피쳐 사진
					/// </summary>
					public Photo photo;
					/// <summary>
					/// 피쳐 사진
					/// </summary>
					public Photo photo1;
					/// <summary>
					/// 꾸미기 정보
					/// </summary>
					public Deco deco;
					/// <summary>
					/// 꾸미기 정보
					/// </summary>
					public Deco deco1;

					/// <summary>
					/// The last decimal digit of each seq is used as that user's server, so 4503
					/// gives server 3.
					/// </summary>
					public long GetUser0Server()
					{
						return (user_seq % 10);
					}
					public long GetUser1Server()
					{
						return (user_seq1 % 10);
					}
				}

				/// <summary>
				/// Only user_seq is compared; a partner who appears only as user_seq1 is reported
				/// as absent.
				/// </summary>
				public bool IsNotExistRanking(long pUserSeq)
				{
					for(int i = 0; i < ranking_c.Count; ++i)
					{
						if(ranking_c[i].user_seq == pUserSeq)
						{
							return false;
						}
					}
					return true;
				}
			}
			public class InQueryRankFam
			{
				/// <summary>
				/// 페이지
				/// </summary>
				public int page;
				public List<Ranking> ranking_f;

				public class Ranking
				{
					/// <summary>
					/// 순위
					/// </summary>
					public int rank;
					/// <summary>
					/// 순위에 사용된 점수
					/// </summary>
					public int pt;	
					/// <summary>
					/// 패밀리 SEQ
					/// </summary>
					public int fam_seq;
					/// <summary>
					/// 패밀리 레벨
					/// </summary>
					public int fam_lvl;			
					/// <summary>
					/// 패밀리 히어로 클래스(프론트 엔드는 4로 사용한다.)
					/// </summary>
					public int ctg1;
					/// <summary>
					/// 패밀리 국가 코드(프론트 엔드는 82로 사용한다.)
					/// </summary>
					public int ctg2;
					/// <summary>
					/// 미사용 필드(프론트 엔드는 0으로 사용한다.)
					/// </summary>
					public int ctg3;			
					/// <summary>
					/// 패밀리의 이름
					/// </summary>
					public string fam_nm;
					/// <summary>
					/// 패밀리 마크
					/// </summary>
					public string fam_mark;			
				}

				public bool IsNotExistRanking(long pFamSeq)
				{
					for(int i = 0; i < ranking_f.Count; ++i)
					{
						if(ranking_f[i].fam_seq == pFamSeq)
						{
							return false;
						}
					}
					return true;
				}
			}

			/// <summary>
			/// 나의 플랫폼 친구 리스트 정보
			/// </summary>
			public class PlatformFriends
			{
				/// <summary>
				/// 로그인한 페이스북 계정 번호
				/// </summary>
				public string account_id;
				public Info info;

				public class Info
				{
					/// <summary>
					/// 로그인한 페이스북 계정 번호 회원 시퀀스
					/// </summary>
					public long user_seq;
					/// <summary>
					/// 스토리의 닉네임
					/// </summary>
					public string nickname;
					/// <summary>
					/// 이모티콘
					/// </summary>
					public string e;
					/// <summary>
					/// 프로필 imgurl 주소
					/// </summary>
					public string profile;
					/// <summary>
					/// 친구상태 f 친구, d 친구아님
					/// </summary>
					public string relation;
					/// <summary>
					/// 레벨
					/// </summary>
					public int lvl;
					/// <summary>
					/// 등급
					/// </summary>
					public int grade;
					/// <summary>
					/// 접속여부 0 온라인, 나머지 오프라인
					/// </summary>
					public int last_con;
				}
			}

			/// <summary>
			/// 히어로, 지지도 보상
			/// </summary>
			public class InQueryOwnRewardRank
			{
				/// <summary>
				/// 히어로, 지지도 : 보상 수령 여부(n : 수령안함, al : 수령함, ar : 기간만료)
				/// </summary>
				public string rank;
			}

			/// <summary>
			/// 인기도 - 상위 5위 정보
			/// </summary>
			public class InQueryNiceTop5
			{
				/// <summary>
				/// 현재 시즌(yyyyMM)
				/// </summary>
				public string season;
				public List<Friend> top5;
			}

			/// <summary>
			/// 인기도 - 순위정보
			/// </summary>
			public class InQueryNiceRanking
			{
				/// <summary>
				/// 페이지
				/// </summary>
				public int page;
				public List<NiceRank> ranking;

				public class NiceRank
				{
					/// <summary>
					/// 해당 랭킹
					/// </summary>
					public int rank;
					/// <summary>
					/// 레벨
					/// </summary>
					public int lvl;
					/// <summary>
					/// 등급
					/// </summary>
					public int grade;
					/// <summary>
					/// 회원 seq
					/// </summary>
					public long user_seq;	
					/// <summary>
					/// 인기도
					/// </summary>
					public long nice;
					/// <summary>
					/// 난잠
					/// </summary>
					public string nickname;	
					/// <summary>
					/// 유저 성별
					/// </summary>
					public string sex;	
					/// <summary>
					/// 이모티콘 id
					/// </summary>
					public string e;	
					/// <summary>
					/// 하의
					/// </summary>
					public string f;		
					/// <summary>
					/// 상의
					/// </summary>
					public string w;
					/// <summary>
					/// 피쳐 사진
					/// </summary>
					public Photo photo;
					/// <summary>
					/// 꾸미기 정보
					/// </summary>
					public Deco deco;
				}
			}

			/// <summary>
			/// 인기도 - 이전 팬 리스트
			/// </summary>
			public class InQueryNiceFans
			{
				/// <summary>
				/// 페이지
				/// </summary>
				public int page;
				public List<NiceFan> my_fans;

				public class NiceFan
				{
					/// <summary>
					/// 인기도 팬 수
					/// </summary>
					public int nice;
					/// <summary>
					/// 레벨
					/// </summary>
					public int lvl;
					/// <summary>
					/// 등급
					/// </summary>
					public int grade;
					/// <summary>
					/// 오늘 인기도 획득 수
					/// </summary>
					public int today_nice;	
					/// <summary>
					/// 회원 seq
					/// </summary>
					public long user_seq;	
					/// <summary>
					/// 난잠
					/// </summary>
					public string nickname;	
					/// <summary>
					/// 유저 성별
					/// </summary>
					public string sex;	
					/// <summary>
					/// 이모티콘 id
					/// </summary>
					public string e;	
					/// <summary>
					/// 하의
					/// </summary>
					public string f;		
					/// <summary>
					/// 상의
					/// </summary>
					public string w;	
					/// <summary>
					/// 친구신청 여부
					/// </summary>
					public string enable_fs;
					/// <summary>
					/// 피쳐 사진
					/// </summary>
					public Photo photo;
					/// <summary>
					/// 꾸미기 정보
					/// </summary>
					public Deco deco;
				}
			}

			/// <summary>
			/// 패밀리 단체방 리스트
			/// </summary>
			public class Fam
			{
				/// <summary>
				/// 패밀리 SEQ
				/// </summary>
				public int fam_seq;
				/// <summary>
				/// 패밀리 레벨
				/// </summary>
				public int fam_lvl;			
				/// <summary>
				/// 패밀리 현재 히어로 클래스(프론트 엔드는 4로 사용한다.)
				/// </summary>
				public int ctg1;
				/// <summary>
				/// 패밀리 국가 코드(프론트 엔드는 82로 사용한다.)
				/// </summary>
				public int ctg2;
				/// <summary>
				/// 미사용 필드(프론트 엔드는 0으로 사용한다.)
				/// </summary>
				public int ctg3;			
				/// <summary>
				/// 패밀리의 이름
				/// </summary>
				public string fam_nm;
				/// <summary>
				/// 패밀리 마크
				/// </summary>
				public string fam_mark;		
				/// <summary>
				/// 패밀리 가입 시 허락여부(y, n) y - 자동 가입 접수, n - 신청필요
				/// </summary>
				public string confirm;		
			}

			/// <summary>
			/// 패밀리 인원 수 리스트
			/// </summary>
			public class FamInfo
			{
				/// <summary>
				/// 패밀리 SEQ
				/// </summary>
				public int fam_seq;
				/// <summary>
				/// 패밀리 레벨
				/// </summary>
				public int fam_lvl;			
				/// <summary>
				/// 패밀리 경험치
				/// </summary>
				public int fam_exp;	
				/// <summary>
				/// 패밀리 현재 경험치 최대값
				/// </summary>
				public int fam_max_exp;	
				/// <summary>
				/// 패밀리 현재 히어로 클래스(프론트 엔드는 4로 사용한다.)
				/// </summary>
				public int ctg1;
				/// <summary>
				/// 패밀리 국가 코드(프론트 엔드는 82로 사용한다.)
				/// </summary>
				public int ctg2;
				/// <summary>
				/// 미사용 필드(프론트 엔드는 0으로 사용한다.)
				/// </summary>
				public int ctg3;
				/// <summary>
				/// 현재 인원
				/// </summary>
				public int curr_user;	
				/// <summary>
				/// 패밀리 최대 인원
				/// </summary>
				public int max_user;	
				/// <summary>
				/// 패밀리의 이름
				/// </summary>
				public string fam_nm;	
				/// <summary>
				/// 패밀리장 닉네임
				/// </summary>
				public string nickname;	
				/// <summary>
				/// 패밀리 가입시 허락 여부(y, n) y - 자동 가입 접수, n - 신청필요
				/// </summary>
				public string confirm;	
				/// <summary>
				/// 패밀리 공지사항
				/// </summary>
				public string notice;	
				/// <summary>
				/// 패밀리 마크
				/// </summary>
				public string fam_mark;	
				/// <summary>
				/// 설립일
				/// </summary>
				public DateTime establish_dt;
			}

			public class FamAttendStatus
			{
				/// <summary>
				/// 일별 길드 경험치 수급 전용 지표
				/// </summary>
				public int today;
				/// <summary>
				/// 전날 기준 길드 경험치
				/// </summary>
				public int yesterday;
				/// <summary>
				/// 일일 길드 경험치 수급량 );
				/// </summary>
				public int remain;
				/// <summary>
				/// 남은 길드 경험치 수급량
				/// </summary>
				public int done;
			}

			public class FamAttend
			{
				public int yesterday;
				public string this_time;
			}

			public class FamHistory
			{
				/// <summary>
				/// 패밀리 번호
				/// </summary>
				public int fam_seq;
				/// <summary>
				/// 로그 타입
				/// </summary>
				/// <remarks>
				/// 1 : 일일 건의 이벤트 지급, 2 : 패밀리 개설, 3 : 패밀리 레벨업, 4 : 패밀리 가입, 5 : 탈퇴, 6 : 추방
				/// 7 : 펫 변경, 8 : 자동 가입신청에 따른 가입여부, 9 : 공지사항 변경, 10 : 패밀리 기부, 11 : 패밀리 건의, 12 : 집합중지(이복구 스위치 사용시)
				/// 13 : 직위 변경, 14 : 패밀리 북마크 변경 마크 생성 사용 이력, 15 - 패밀리 북마크 변경 마크 변경 사용 이력
				/// </remarks>
				public int type;
				/// <summary>
				/// 로그 수량(기부 시)
				/// </summary>
				public int qty;				
				/// <summary>
				/// 관련 유저 닉네임
				/// </summary>
				public string name;			
				/// <summary>
				/// 펫, 배경 아이디
				/// </summary>
				public string id;			
				/// <summary>
				/// 로그 일시
				/// </summary>
				public DateTime	dt;
			}

			public class FamSupply
			{
				/// <summary>
				/// 보급품 타입
				/// </summary>
				/// <remarks>
				/// camp : 캠프 경험치 획득, npc : npc버프, den : 던젼보너스
				/// </remarks>
				public string type;
				/// <summary>
				/// 보급품 레벨
				/// </summary>
				public int lvl;
				/// <summary>
				/// 보급품 다음 레벨 previewPoint;
				/// </summary>
				public int exp;
				/// <summary>
				/// 보급품 사용 수량
				/// </summary>
				public int cnt;
			}

			public class FamCampStatus
			{
				/// <summary>
				/// 패밀리이름
				/// </summary>
				public string fam_nm;
				/// <summary>
				/// 패밀리 SEQ
				/// </summary>
				public int fam_seq;
				/// <summary>
				/// 패밀리 색상(블루타입, 레드타입, 노말타입)
				/// </summary>
				public int blue_red;			// NONE = 0, BLUE, RED
				/// <summary>
				/// 1번 캠프 눈금(21칸씩 증가)
				/// </summary>
				public int camp1;
				/// <summary>
				/// 2번  캠프 눈금(21칸씩 증가)
				/// </summary>
				public int camp2;
				/// <summary>
				/// 3번  캠프 눈금(21칸씩 증가)
				/// </summary>
				public int camp3;
				/// <summary>
				/// 4번  캠프 눈금(21칸씩 증가)
				/// </summary>
				public int camp4;
				/// <summary>
				/// 5번  캠프 눈금(21칸씩 증가)
				/// </summary>
				public int camp5;
			}

			public class FamCamp
			{
				public List<FamCampStatus> camp_status;				
				public string calc_yn;				// y : 결과발표, n : 대기
				public int remain_cnt;
				public int remain_sec;
				public int flag;					// NONE = 0, OK, NOT_OPEN, NOT_ENTRY, REMAIN_CNT, CLOSED, COMMING, CLOSING
				public int win_fp;					// NOT USED
			}

			public class FamGameResult
			{
				public string fam_nm;				// 게임을 플레이한 패밀리의 이름
				public string vs_fam_nm;			// 많은 타일수의 색상을 가진 가족 이름(있는 경우 - 없는 경우 - 다시 해시 제출에 따라)
				public int prev_fam_score;			// 점수에 대한 이전
				public int result_fam_score;		// 전체 점수
				public int vs_fam_score;			// 상대방 패밀리 점수
				public int obtain_dn;				// 획득한 다이아
				public int obtain_fam_exp;			// 오늘 패밀리 경험치 획득 (캠프 +액티브 기본 + 액티브 던전 +액티브 보상)
				public int obtain_fc;				// 캠프 충돌 포인트 총 합
			}

			public class FamBattleResetPrice
			{
				public int price;					// SENARIO_RESET_COST 키의 g 값으로 계산한 값
				public string monetary;				// 구매 조건에 사용할 금액의 종류
			}

			public class FamWeekUserInfo
			{
				public long user_seq;						// 유저 시퀀스
				public int supply_cnt;						// 보급품 지급 횟수 (0~1회)
				public int battle_cnt;						// 패밀리 전투 횟수  (0~3회)
				public string att_yn;							// 출석 여부 (y / n)	(출석 올리기)
			}

			public class FamBoardNotice
			{
				public int slot;							// 패밀리 게시판 공지 순서
				public string notice;						// 공지사항
			} 

			public class FamBoardPost
			{
				public int post_seq;				// 글 시퀀스 
				public int grade;					// 유저 grade
				public int lvl;						// 유저 lvl
				public int auth;					// 유저의 패밀리 지위
				public long user_seq;				// 유저 시퀀스
				public string nickname;			// 유저 닉네임
				public string sex;					// 유저 성별
				public string f;					// 패밀리 파츠 id
				public string w;					// skt 파츠 id
				public string content;				// 글
				public Photo photo;					// 피쳐 사진
				public Deco deco;					// 꾸미기
			}
			/// <summary>
			/// 패밀리 현재 미션 현황
			/// </summary>
			public class FamMission
			{
				/// <summary>
				/// 미션/ 반복 미션 구분
				/// </summary>
				/// <remarks>
				/// RE - 반복미션, 이외 ,  
				/// </remarks>
				public string dur;				  
				/// <summary>
				/// 미션 아이디
				/// </summary>
				public string mission_id;			// mission id
				/// <summary>
				/// 미션 달성 여부
				/// </summary>
				public string complete;				// 미션 완료 여부 그 값이 y인 경우 완료 
				public int curr_num;				// 달성여부 
				public int max_num;					// 달성 횟수
				public int mission_point;			// 미션 보상으로 주는 포인트 
				public int remain_sec;				// 미션이 클리어 되고 남은 초 
			}

			public class FamEffectInfo {
				public int fc;
				public int pt;
				public int newbie;
				public FamBuff buff;
			}

			public class FamDonateRanker {
				public class RankInfo {
					public int fc;
					public int lvl;								// 유저 Lvl
									
					public int grade;							// 유저 Grade
					
					public int rank;							// 순위
					
					public string e;							// 이모티콘
					
					public string f;							// 하의
					public string sex;							// 성별
					public string w;							// 상의
					public string nickname;						// 유저 닉네임
					public long user_seq;						// 유저 시퀀스
					public Photo photo;							// 피쳐 사진
					public Deco deco;							// 꾸미기
				}

				public int page;								// 현재 페이지

				public List<RankInfo> list;						// 순위 정보
			}

			public class FamEventStoreProduct
			{
				public string stock_id;				// 아이템 또는 코스튬  id
				public string monetary;				// 구매 조건에 사용할 금액의 종류
				public string reward_type;			// 지급품 종류는 코스튬 S 또는  아이템 I 
				public string reward_id;			// 지급품 id
				public int price;					// 가격
				public int max_buy;					// 최대 횟수
				public int curr_buy;				// 구매 횟수
				public int reward_qty;				// 보상품의 수량 
			}

			public class CostumeBasket
			{
				/// <summary>
				/// 획득한 코스튬 id
				/// </summary>
				public string costume_id;
				/// <summary>
				/// 지급시 의상 보급 코폰 
				/// </summary>
				/// <remarks>
				/// 3시 코스튬은 NULL
				/// </remarks>
				public int coupon_seq;
			}

			public class CostumeItemProduct
			{
				public string item_id;
				public string badge;
				public int sale_s;
				public int sale_l;
			}

			public class CostumeItem
			{
				public string item_id;				// 아템인 경우 아이템의 item_id
				public DateTime expire_dt;			// 유효기간 없음 : 9999-12-31 무제한 :  yyyy-mm-dd 실제 시간
			}

			public class CubeStoreProduct
			{
				public string stock_type;			// 보상품 종류
				public string monetary;				// 구매 조건에 사용할 금액의 종류
				public string stock_id;				// 상품키 (종류키값을 추가하여 관계를 가지도록 변경함(아이템, 코스튬 키))
				public string prod_id;				// 결제 패키기 ( 결제시에만 사용되는 키)
				public int stock_cond;				// 구매 조건 조건쿠분에 해당하는 가격이 표시, 실, 수량(amount)이 0이면 무료
				public int stock_max;				// 최대 가능 횟수
				public int price;					// 비용
				public int cnt;						// 큐브 개수 (fair_gift_rnd 테이블과 조인하여 획득), 1 고정
				public int stock_amount;			// 아이템 수량 1 고정
			}

			public class EventStoryStoreProduct
			{
				public string prod_id;				// 판매상품키
				public string stock_type;			// 재고타입 (코스튬, 아이템 )
				public string stock_id;				// 재고 아이디
				public string monetary;				// 구매 조건에 사용할 금액의 종류
				public int stock_qty;				// 재고 갯수
				public int stock_cond;				// 한도제한 타입 (i loyalty_reward_history테이블에 지금요청품목의 수량만큼 기록 / 없는 경우 type, target_id가 null, a total_buy_cnt 전채구매사용자 sum구매수량 loyalty_reward_history 테이블 query, b cond_buy_cnt 한도제한 타입이 a면 음수, b면 양수
				public int stock_max;				// 한도제한 갯수
				public int price;					// 비용
				public int cond_buy_cnt;			// 한도 제한 조건의 구매건수
				public int total_buy_cnt;			// 총구매건
				public int remain_cnt;				// 남은 사는 횟수
 			}

			public class ScoreBattleRankers
			{
				public class Ranking
				{
					public int rank;					// 순위
					public int grade;                   // grade
					public int lvl;						// Lvl
					public int score;					// 점수
					public long user_seq;				// 유저 코드
					public string sex;                  // 성별
					public string w;					// skt 파츠 id 	
					public string f;					// frt 파츠id
					public string e;					// emot 파츠 id
					public string nickname;             // 닉네임
					public Photo photo;					// 피쳐 사진
					public Deco deco;					// 꾸미기
				}

				public int page;						//페이지
				public List<Ranking> list;
		
			}

			public class TodayScoreBattle
			{
				public List<Friend> ranker;				// 유저의 목록
				public string grade_yn;						// 등급이 있는지 여부 진행 중 인 게임을 종료하지 않고 내용 새로 고침 있기 때문에 채워져 있으면 보상을 n y y
				public string played;						// 오늘 vs의 히어로 대결을 이미 진행했는지 여부 
														// 보상이 y면 played가 n 이면 n
				public string gem;							// 젬 획득 여부	"played": played && gm_w < 부에 따라 같습니다.
			}

            public class ScoreBattleCount
            {
                public int remain_cnt;                  //잔여값
                public long remain_sec;                 //재설치
            }

			public class ScoreBattleReady
			{
				public long play_seq;					//플레이 시퀀스
				public int hero;						//플레이한 상대 히어로
			}

			public class ScoreBattleDone
			{
				public class LevelData
				{
					public string mode;                     //게임 모드 
					public int lvl;							//레벨 
					public int max_energy;					//에너지의 최대 수
					public int max_exp;						//최대 경험치
					public int max_episode;                 //진행한 에피소드 최대 값
					public int episode;                     //어느 스토리 에피소드 진행 했는지
					public int exp;							//수정 경험치 
				};

				public class BaseReward
				{
					public int exp;							//기본 경험치
					public int den;							//던전 다이아 
				}
				public LevelData before;                    //게임 진행 전 경험치 
				public LevelData after;                     //게임 진행 후 경험치 
				public BaseReward base_reward;              //매너배틀 기본 경험치 
				public BaseReward plus_reward;              //매너배틀 추가 경험치 
				public List<ObtainObj> obtain_list;
			}

            public class ScoreBattleChargeStatus
            {
                public int charge_cnt;
                public int price;
            }

            public class ScoreBattleAble
            {
                public int flag;
                public long remain_sec;
            }

            public class ScoreBattleRewardStatus
            {
                public class ScoreBattleReward
                {
                    public int reward_no;
                    public int reward_num;
                    public int reward_qty;
                    public string reward_type;
                    public string reward_id;
                    public string success;
					public string complete;
                }
                public int curr_num;
                public List<ScoreBattleReward> reward_status;
            }


            public class FashionRanker
            {
                public class RankerInfo
                {
                    public int fashion;             // 유저 得票數 (= fashion_choice 테이블 의 choice_no 값)
                    public int lvl;                 // 유저 Lvl
                    public int grade;                // 유저 Grade
                    public int rank;                // 순위
                    public string e;                // emot 파츠 id
                    public string f;                 // frt 파츠id
                    public string sex;               // 성별
                    public string w;                 // skt 파츠 id 
                    public string nickname;          // 유저 닉네임
                    public long user_seq;           //  유저 시퀀스
                    public Photo photo;              // 피쳐 사진
                    public Deco deco;                // 꾸미기
                }

                public int page;                 // 현재 페이지
                public List<FashionRanker.RankerInfo> list;

                /// <summary>
                /// Returns true when the user is absent from the list.
                /// </summary>
                public bool IsEmptyRankerInfo(long pUserSeq)
                {
                    for(int i = 0; i < list.Count; ++i)
                    {
                        if (list[i].user_seq == pUserSeq)
                        {
                            return false;
                        }
                    }

                    return true;
                }
            }

			public class FashionInfo
			{
				public string enter_yn;				/* y : 투표 페이지 조회 가능(y),  이미 패치서버에 proc가져오는 퀴리가 동일 트랜잭션에서 실행되므로 동시 요청시에 둘중 하나는 무조건 no로 뜰것 */	
				public string vote_yn;				/* y : 투표 가능(a), s : 이미 투표한상태임 */	
				public string last_week_id;			/* 마지막 투표 이벤트의 snum주차(YYYYWW) 이번주가 5주차라면 last_week_id는 4주차 투표가 이벤트가 진행되어있지 않았다면 NULL */
			}

			public class FashionVoteInfo
			{
				public int remain_cnt;				/* 오늘 남은 투표권 수 3 이면 무료로 */
				public int remain_sec;				/* 군중 유저 경우 이시간 뒤에 투표권 충전 가능 */
				public int total_cnt;				/* 이벤트 기간 누적 투표 횟수 */
				public int vote_no;				/* 히어로가 선택되어 지는 경우 지글로의 히어로 선택 테이블의 PK fashion_choice.choice_no에 기록 */
			}

			/// <summary>
			/// 투표 현황 정보 
			/// </summary>
			public class FashionTopic
			{
				public string weeks_ago_1;			// 현재 사용하지 않음 사용하지 않음 -> 삭제 가능
				public string weeks_ago_2;			// 현재 사용하지 않음 사용하지 않음 -> 삭제 가능
				public string weeks_ago_3;			// 이전 주차의 패션 테마이름  
			}

			public class FashionDressCodeData
			{
				public string costume_id;
				public string remain_sec;
			}

			public class Fashionistas
			{
				public class Rank
				{
					public int rank;					// 순위
					public int fashion;				// 히어로 득표수 
					public long user_seq;				// 유저 시퀀스
				}

				public List<NetData.Fashionistas.Rank> rank_info;
				public List<User> rank_list;
			}

			public class CoupleRing
			{
				public string ring_id;
				public string ring_type;
				public int enchant;
			}


			/// <summary>
			/// 클라이언트 푸시 Item
			/// </summary>
			public class LocalPush
			{
				public string message;
				/// <summary>
				/// 푸쉬 이벤트 일시 오늘 기준
				/// </summary>
				public DateTime time;
				/// <summary>
				/// 푸쉬 이벤트 일시 오늘 기준 + 시간
				/// </summary>
				public List<int> AddHourTimeList;
				/// <summary>
				/// 푸쉬 이벤트 키 값
				/// </summary>
				public string key;
			}

			public class GardenTimeInfo
			{
				public int time_status;				//0 : 일반 배경 1: 토끼 2: 금 배경 나무구분 나무 나지 않는 경우(4, 5, 6)은 자라지 않은 나무 4는 물 나무 5는 비료 6 미작동 나무
				public int time_water;				// 물 만료 시간 0 < time_water 보다 큰 현재 나무에 물이 없는 상태 
				public int time_fertilizer;			// 비료 만료 시간 0 < time_water 보다 큰 현재 나무에 물이 없는 상태
				public int time_dn_tree;			//다음 황금 나무 남은 시간 time_dn_tree < 0 황금 나무 생명 나무 끝 다음 생명 나무 time_rb_tree > 0 다음 황금 나무
				public int time_rb_tree;			// 다음 생명 나무 남은 시간 time_dn_tree < 0 황금 나무 생명 나무 끝 다음 생명 나무 time_rb_tree > 0 다음 생명 나무 
			}

			/// <summary>
			/// 가든 정보
			/// </summary>
			public class GardenInfo
			{
				public List<NetData.GardenProduct> product_list;				// 가든 아이템 리스트
				/// <summary>
				/// 커플 가든 방문처리 관리 y : 방문 , n : 미방문
				/// </summary>
				/// <remarks>
				/// 메인화면 가든 NEW 뱃지 사용
				/// </remarks>
				public string couple_visit;
				/// <summary>
				/// 1이면 내 가든 보여줌 mygarden == 1인 경우 accesscontroll.updategardenmain(myaccountid 안해줌)
				/// </summary>
				/// <remarks>
				/// mygarden == 1 나의 가든 공개
				/// mygarden == 0 남의 가든 URL 오픈
				/// </remarks>
				public string my_garden;
				public int remain_help_cnt;						// 남은 도우미 횟수

				/// <summary>
				/// Returns the first positive helper count across products, or 0 when none has one.
				/// </summary>
				public int remain_auto_water_cnt
				{
					get
					{
						var water_remain = product_list.Where(product => product.remain_auto_water_cnt > 0)
							.Select(product => product.remain_auto_water_cnt);
						return water_remain.Any() ? water_remain.First() : 0;
					}
				}

				public int remain_auto_fertilizer_cnt
				{
					get {
						var fertilizer_remain = product_list.Where(product => product.remain_auto_fertilizer_cnt > 0)
							.Select(product => product.remain_auto_fertilizer_cnt);
						return fertilizer_remain.Any() ? fertilizer_remain.First() : 0;
					}
				}

				public Nullable<long> remain_den_tree {
					get {
						return remain_tree(8, NetManager.gardenTimeInfo.time_dn_tree);
					}
				}

				public Nullable<long> remain_rb_tree {
					get {
						return remain_tree(7, NetManager.gardenTimeInfo.time_rb_tree);
					}
				}

				/// <summary>
				/// Finds the garden item ids with the given skill type, then the first owned
				/// product with one of those ids. The remaining seconds are that product's last
				/// status time plus pNextTime, minus server time, and can be negative. For example,
				/// a status time of 10:00 with pNextTime 3600 at 10:30 gives 1800. Returns null
				/// when either lookup finds nothing.
				/// </summary>
				private Nullable<long> remain_tree(int pCompareType, int pNextTime) {

					var tree = NetTable.GetGardenItemList().Where(item => item.skill == pCompareType).Select(item => item.item_id).ToArray();
					if (!tree.Any())
						return null;

					var last_status_time = product_list.Where(product => product.compareID(tree)).Select(product => product.last_status_time);
					if (!last_status_time.Any())
						return null;
					
					var remain_TS = last_status_time.First().AddSeconds(pNextTime).Subtract(NetManager.ServerTime);
					return Convert.ToInt64(remain_TS.TotalSeconds);
				}

				/// <summary>
				/// A cell can hold several products; GetGardenProduct returns only the first one.
				/// </summary>
				public List<GardenProduct> GetGardenProductList(int pX, int pY)
				{
					List<GardenProduct> temp = new List<GardenProduct>();
					for (int i = 0; i < product_list.Count; ++i)
					{
						if(product_list[i].x == pX && product_list[i].y == pY)
							temp.Add(product_list[i]);
					}
					return temp;
				}

				public NetData.GardenProduct GetGardenProduct(int pX, int pY)
				{
					for (int i = 0; i < product_list.Count; ++i)
					{
						NetData.GardenProduct product = product_list[i];
						if(product.x == pX && product.y == pY)
						{
							return product;
						}						
					}
					return null;
				}

				public NetData.GardenProduct GetGardenProduct(string pCompareId)
				{
					for (int i = 0; i < product_list.Count; ++i)
					{
						NetData.GardenProduct product = product_list[i];
						if(product.compareID(pCompareId))
						{
							return product;
						}						
					}
					return null;
				}

				public int GetGardenProductIdx(int pProductSeq)
				{
					for (int i = 0; i < product_list.Count; ++i)
					{
						if(product_list[i].product_seq == pProductSeq)
						{
							return i;
						}						
					}
					return -1;
				}
			} 
			public class GardenProduct
			{
				public int lvl;						//물을 준 횟수 (0 ~ 6)
				public int type;					// 결과 코드 (0이면 씨앗, 현재 사용하지 않는 코드(빨강, 노랑, 파란))
				public int flower;					// 씨앗의 종류 (-1은 전체 클리어 꽃 종류별로 가능)
				public int x;						// X좌표 
				public int y;						// Y좌표
				public int status;					// 상태값 (0 : 씨앗, 1 물뿌려 싹틈, 2: 물2회 주어 꽃 피우기 직전, 3: 꽃 핌, )
				public int product_seq;				// g_mygarden테이블 primary key 
				public int water_cnt;				// 물주기 횟수
				public int red_clay_cnt;			// 찰흙 횟수
				public int iron_cnt;				// 쇠 양
				public int mineral_cnt;				// 반짝이의 개수
				public int remain_auto_water_cnt;		//2, 가든 도우미 물 잔여 횟
				public int remain_auto_fertilizer_cnt;  //2, 가드 도우미 비료 잔여 횟수
				public string acc_id;					// 유저의 휴대폰 시퀀스
				public DateTime last_status_time;		// z 마지막 status 바뀐 시간, 무슨 시간이라...음 톡씨로 10분에 한번 톡씨를 체크하고, 성장상황은 여기에 계산해서 리턴해줌
				public DateTime last_water_time;			// 마지막으로 물을 준 시간
				public DateTime last_water_dn_time;		// 물을 주면 바뀌는 다음 시기의 물을 공급 할수 있는 다음 시간
				public DateTime last_fertilizer_time;			// 마지막으로 비료를 준 시간
				public DateTime last_fertilizer_dn_time;			// 비료를 주면 바뀌는 다음 시기의 물을 공급 할수 있는 다음 시간
				public DateTime expiration_time;			// 만료 시간
				public Helper helper;

				/// <summary>
				/// An empty acc_id never matches.
				/// </summary>
				public bool compareID(params string[] pID)
				{
					if(string.IsNullOrEmpty(acc_id))
					{
						return false;
					}
					return acc_id.ContainEqualss(pID);
				}
				public class Helper
				{
					public NetData.Deco deco;					// 가든 주인 유저의 deco
					public long user_seq;						// 가든 주인 유저의 시퀀스
					public string nickname;                  // 가든 주인 유저의 닉네임
					public string sex;                       // 가든 주인 유저의 성별
					public string w;                            // 상의
					public string f;                            // 하의
					public Photo photo;                         // 프로필 이미지의 경로(use,url,public)
				}
			}

			public class FlowerBox
			{
				public int amount;					// 개수
				public string acc_id;				// 아이템 ID 
			}

			public class OpenGardenInfo
			{
				public int x;
				public int y;
			 }

			public class DecoItemProduct
			{
				public string deco_id;
				public string badge;
				public int sale;
				/// <summary>
				/// Throws when badge is null; isNotBadge is the null-tolerant check.
				/// </summary>
				public bool IsNewBadge { get { return badge.Equals("n"); } }
				public bool IsHotBadge { get { return badge.Equals("h"); } }
				public bool isNotBadge { get { return string.IsNullOrEmpty(badge) || badge.Equals("x"); } }
			}

			public class DecoScoreMarkRank
			{
				public int h;
				public int n;
				public int e;
				public string couple_m;
				public int couple_r;

			}

			public class PlansVoteInquery
			{
				public class Ticket
				{
					public int ticket1;
					public int ticket2;
				}

				public class Member
				{
					public int member_seq;
					public int alive;
					public string member_nm;
				}

				public Ticket tickets;
				public List<Member> members;

				

			}

			/// <summary>
			/// 프깐 시즌2 투표 정보
			/// </summary>
			public class PlansPermission
			{
				/// <summary>
				/// 투표 조회 가능 여부 (a - 조회 가능, n - 조회 불가능)
				/// </summary>
				public string plans_t1;
			}

			public class EventStoryRecord {

				public class RecordList
				{
					/// <summary>
					/// 연애술사에 다녀온 Episode은 무엇인지 체크 된 에피수와 같다.
					/// </summary>
					public int episode;

					/// <summary>
					/// 연애술사에 다녀온 Stage
					/// </summary>
					public int stage; // each bit has one stage information

					/// <summary>
					/// 연애술사에 다녀온 Stage - snum	0(21mx/비공개 만남), 1(일반 만남), 2(피로감 회복 - 판매 C, K, S, T), 3(힌트판매 - 특수 C, K), 4(최종 만남), 5(비공개 - K, S)
					/// </summary>
					public int today_clear;

					/// <summary>
					/// 연인술사 스토리 게임 모드 - FEMALE(여성), MALE(남성)
					/// </summary>
					public string mode;
					/// <summary>
					/// 연애술사에 다녀온 Episode의 해당 Stage - snum 0(성공/보상키스를 획득 한 경우), 1 (실패/얻은 보상이 없는 경우)
					/// </summary>
					public string win;
				}

				public double remain_sec;                                        // 다음 연애술사에 가능한 시간 ()
				public List<RecordList> record_list;

				/// <summary>
				/// All three fields must match, and a record with a null mode throws.
				/// </summary>
				public RecordList GetRecord(int pEpisode, int pStage, string pMode)
				{
					for(int i = 0; i < record_list.Count; ++i)
					{
						if(record_list[i].episode == pEpisode && record_list[i].stage == pStage && record_list[i].mode.Equals(pMode))
						{
							return record_list[i];
						}
					}
					return null;
				}

				public List<RecordList> GetRecordList(int pEpisode, string pMode)
				{
					List<RecordList> result = new List<RecordList>();
					for (int i = 0; i < record_list.Count; ++i)
					{
						if (record_list[i].episode == pEpisode && record_list[i].mode.Equals(pMode))
						{
							result.Add(record_list[i]);
						}
					}

					return result;
				}
			}

			public class EventStoryCooldown {
				public int clear_hire_cnt;
				public int max_clear_hire_cnt;
			}

			public class EventStoryReady {
				public int hero1;
				public int hero2;
				public int play_seq;
			}

			public class EventStoryDone {
				public class LevelData {
					public int lvl;								// 유저 Lvl
					public int exp;							// 획득 경험치
					public int max_exp;						// 필요 경험치
				}

				public GameResult.Buff buff;
				public GameResult.BaseReward base_reward;
				public GameResult.AddReward plus_reward;
				public List<ObtainObj> reward;
				public LevelData before;						// 진행전
				public LevelData after;							// 진행후
			}

			public class HostUser
			{
				public int lvl;								// 레벨
				public int grade;								// 등급
				public string nickname;						// 닉네임
				public string sex;							// 성별
				public string fam_nm;							// 패밀리 이름
				// 앞에서 4개는 코스튬 정보(프런트에서 프리뷰 사용) + 꾸미기 정보
				public string f;
				public string w;
				public Photo photo;
				public Deco deco;

			}

			public class TournamentInfo
			{
				public string tourn_id;						// 토너먼트 ID
				public string type;							// 홀짝 대회 구분 s - 홀짝 , d - 짝, h - 홀
				public string team;							// 남녀 구분 c - 남녀, f(female) - 여성, m(male) - 남성
				public string apply_grade;
				public int round;								// 현재 몇 라운드 인지 ex) 1위면 1라운드 <-- 가져올 유저의 라운드, 1부터 참가를 의미
				public int round_state;							// 0 - 대기 , 1 - 진행중, 2 - 종료
				public int mode;								// 0 - 기본, 1 - 연인 전용, 2- 기본 전용
				public string exist_reward;					// 보상이 남아있는지
				public string enter_yn;						// 등록 여부
				public string allow_yn;						// 일반유저의 참가 여부
				public int buff_per;							// 버프 배율 백분율(기본 점수: 100 실제 획득 점수 = 버프배율 * 힉득 점수) 예) 160 = 160% 점수 획득
				public DateTime round_start_dt;				// 라운드 시작 시간
				public DateTime round_end_dt;					// 라운드 종료 시간
				public int utourn_id;							// 유저 토너먼트 번호 - 일반유저의 자유참여
				public string utourn_name;                     //유저 토너먼트 이름
				public string is_host;                         // 현재 회원이 유저대회 진행자인지 y - 진행자, n - 진행자 아님
				

				public HostUser host_user;						// 호스트 정보
			}

			public class TournamentRank
			{
				public class Rank
				{
					public string nickname;				// 유저 닉네임
					public string nickname1;			// 연인일 경우 첫 유저475
					public string sex;					// 유저 성별
					public string sex1;					// 연인일 경우 첫 유저 성별
					public string w;					// 상의
					public string w1;					// 연인일 경우 첫번째 유저 상의
					public string f;					// 하의
					public string f1;					// 연인일 경우 첫번째 유저 하의
					public string fam_nm;				// 패밀리 이름
					public string fam_mark;			// 패밀리 마크
					public string is_break;				// 이별 여부
					public int rank;					// 순위
					public int prev_rank;				// 이전 순위 (새로 진입한 경우 0)
					public int score;					// 획득 점수
					public int playOn;					// 현재 자유 토너먼트에 자유참여 중인지 (0 - 점수계산 x, 1- 연승 점수계산 시작, 2 - 게임 중, 3 - 대기중, -1 - 목록제외)
					public int room_id;					// 유저가 있는 room id
					public long user_seq;				// 유저 시퀀스 코드
					public long user_seq1;				// 연인일 경우 첫번째 유저 시퀀스  코드
					public long fam_seq;				// 패밀리 일 경우 패밀리 시퀀스 코드
					public Photo photo;					// 피쳐 사진
					public Photo photo1;				// 연인일 경우 첫번째 유저의  피쳐 사진
					public Deco deco;					// 꾸미기
					public Deco deco1;					// 연인일 경우 첫번째 유저의 꾸미기
					public List<ObtainQtyObj> reward_list;

					public long GetUser0Server()
					{
						return (user_seq % 10);
					}
					public long GetUser1Server()
					{
						return (user_seq1 % 10);
					}
				};

				public int entry_cnt;					// 등록된 유저의 수
				public int max_cnt;						// 최대 등록 가능 수
				public int my_rank;						// 유저의 현재 rank 1부터 시작
				public int p_my_score;					// 예선 유저의 획득 점수
				public int s_my_score;					// 결선 유저의 획득 점수
				public int drop_round;
				public int page;						// 페이지
				public List<NetData.TournamentRank.Rank> ranking;

				/// <summary>
				/// For couple teams, either partner's seq matches. For family teams, fam_seq is
				/// matched. For all other types, only user_seq is matched. Returns -1 when nothing
				/// matches.
				/// </summary>
				public int GetRankIdx(TournamentHelper.TeamType pTeamType, long pSeq)
				{
					if(pTeamType == TournamentHelper.TeamType.c)
					{
						for (int i = 0; i < ranking.Count; ++i)
						{
							if(ranking[i].user_seq == pSeq || ranking[i].user_seq1 == pSeq)
							{
								return i;
							}
							
						}
						return -1;
					}
					else
					{
						if (pTeamType == TournamentHelper.TeamType.f)
						{
							for (int i = 0; i < ranking.Count; ++i)
							{
								if(ranking[i].fam_seq == pSeq)
								{
									return i;
								}
							}
							return -1;
						}
						else
						{
							for (int i = 0; i < ranking.Count; ++i)
							{
								if(ranking[i].user_seq == pSeq)
								{
									return i;
								}
							}
							return -1;
						}
					}
				}
			}

			public class UserTournamentInfo
			{
				public class MyRecord
				{
					public int join_cnt;					// 참가한 횟수
					public int challenge_cnt;				// 도전 횟수
					public int winner_cnt;					// 우승횟수
					public int host_cnt;					// 호스트를 한 횟수
				}

				public class UserTournament
				{
					public int utourn_id;					// 유저 토너먼트 시퀀스
					public int mode;						// 0 - 기본, 1 - 연인 전용, 2- 기본 전용
					public int entry_cnt;					// 등록된 유저의 수
					public string utourn_name;				// 유저 대회 이름
					public string winner_reward_no;			// 해당 대회 우승 보상 코스튬 id
					public string password_yn;				// 대회 참여 비밀번호 여부
					public DateTime start_dt;				// 유저 대회 시작 시간
					public DateTime end_dt;					// 유저 대회 참여 마감 및 우승자 선정 시간
					public HostUser host_user;				// 대회를 생성한 유저의 정보
				}

				public MyRecord my_record;							// 대회 참여 히스토리
				public List<UserTournament> utourn_list;			// 대회 신청 가능 목록
			}

			public class EventRouletteInfo
			{
				public DateTime fr_dt;				// 시작 일자	( from date time)
				public DateTime to_dt;				// 종료 일자	( to   date time)

				// 판매 가능 이벤트타입
				public int roulette_type;			// 이벤트 유형 1 - 아이템 혼합 ( event_total )2 - 개별상품 이벤트(individual)
				public string roulette_id;			// 이벤트 아이디
				public int buy_qty;					// 유저가 구매한 수량
				public string buy_type;				// i - 아이템, d - 다이아, r - 요루비
				public string buy_id;				// 구매에 사용되는 t_cube의 스토어 아이템 아이디
				// 상품 정보
				public class Product
				{
					public string prod_type;			//p s yn 보급품의 종류
					public string prod_id;				//p s yn 보급품의 종류
					public int curr_num;				//p s yn 보급품의 종류
					public int item_max;				//p s yn 보급품의 종류
					public int prod_qty;				//p s yn 보급품의 종류
					public int id;						//p s yn 보급품의 종류
				}

				public List<Product> prod_list;

				// 달성 통 정보
				public class AccuReward
				{
					public string reward_type;			// 달성 통 보상 종류
					public string reward_id;			// 달성 통  id
					public string success;				// 달성 여부 y, n
					public string complete;				// 완료 여부 y, n
					public int reward_no;				// 달성 통 시퀀스
					public int reward_num;				// 달성 통 달성 갯수
					public int reward_qty;				// 달성 통 보상품 개수
				};

				public int curr_num;				//유저의 달성된 rewards
				public List<AccuReward> reward_status;

				/// <summary>
				/// Matches the product's numeric id, not prod_id.
				/// </summary>
				public Product GetProduct(int pProductId)
				{
					for(int i = 0; i < prod_list.Count; ++i)
					{
						if(prod_list[i].id == pProductId)
						{
							return prod_list[i];
						}
					}
					return null;
				}
			}

			public class EventRouletteResult
			{
				public NetData.ObtainObj obtain;
			}

			public class EventRouletteAccuReward
			{
				public List<NetData.ObtainObj> obtain_list; // 새로 지급된 보상 목록(갯수에 제한이 없다. 1 - n 까지 모두 가능, 지급될 확률도 없음)
			}

			public class CoupleMissionStatus
			{
				public class HeartStamp
				{
					public string group_id;
					public int num;
					public string success;
					public string complete;
				}

				public class CoupleMission : HeartStamp
				{
					public string mission_id;   //H미션 아이디
					public int mission_no;      //C연인 미션 시퀀스(C_ms_all.txt 참조)
					public int to_num;          //H목표 횟수
					public long remain_sec;
				}

				public List<CoupleMission> my_cm;                       //D유저의 C_ms테이블 데이터 
				public List<CoupleMission> couple_cm;                   //D커플 C_ms테이블 데이터
				public List<HeartStamp> my_heartstamps;                 //H유저의 c_history_heart테이블 데이터
				public List<HeartStamp> couple_heartstamps;             ////H커플 c_history_heart테이블 데이터
			}

			public class CoupleStorageData
			{
				public string item_id; //S Couple 아이템 아이디 (CXXXXXXXXXXXXXXXXX merge > B provide c_stock_id and merge target  > A create c_gift_box, if c_gift_box already exist add amount)
				public int amount; //M Couple 아이템 수	
			}

			public class SellCoupleItemInfo
			{
				public string result_monetary;	//S 결과 통화 종류	(D: 던전), (R: 루비), (I: 커플 보석)
				public int result_amount;	//M 결과 수량
			}

			public class UpgradeCoupleItemInfo
			{
				public string result_item;	//S 결과 보석	
				public int result_amount;	//M 결과 수량	
			}

			[System.Serializable]
			public class CoupleBankBookData
			{
				[System.Serializable]
				public class BankBook
				{
					public string nickname;					// 커플 이름
					public string nickname2;
					public int couple_lvl;					// 커플 레벨
				};

				public class BankBookDetail
				{
					public long user_seq;                   //S 유저 시퀀스
					public string nickname;                 //S 닉네임	
					public string sex;                      //S 성별 m: 남   f: 여 (여자면 붉은색 남자면 푸른색으로 보이면 됩니다.)
					public string reason_type;              //S 적립 유형	기부 DONATE    특수 미션 달성 SPECIALMISSION 1개    코스튬 판매 SALECOSTUME   일반 미션 달성 BASICMISSION  2개
					public string reason1;                  //S 기부/미션 관련사유 코드   개별 특수 미션 : 미션 코드(통합포인트상점2.2.0기획2.68.3.1 커플 미션 코드의 적립 설명 항목 참고)   그외 기부/코스튬 판매 : 통합포인트상점2.2.0기획2.68.3.1 커플 미션 코드의 사용 설명 항목 참고
					public string reason2;                  //S 코스튬 판매 관련 사용
					public string reason3;                  //S 여자코스튬 아이디 (기부일 경우 빈 스트링 전송, , 미션, 일 경우 N/A)
					public string reason4;                  //S 남자코스튬 아이디 (기부일 경우 스토리 키스, , 미션, 일 경우 N/A)
					public string reason5;                  //S 코스튬 판매 관련 사용		
					public DateTime reg_dt;                 //S 획득 일시	
					public int amount;                      //M 획득 수량
				}

				[UnityEngine.SerializeField]
				public BankBook book;
				public List<BankBookDetail> list;
			}

			public class DateUserInfo {
				public int age;
				public int blood;
				public int region;
				public int interest;
				public int play;
				public int connection;

				/// <summary>
				/// The server values are 1-based and are returned 0-based, so 1 becomes 0.
				/// Categories not listed return 0.
				/// </summary>
				public int GetInfo(DateHelper.DateRoomCategory pCategory) {
					switch (pCategory) {
					case DateHelper.DateRoomCategory.age:
						// A missing value of 0 becomes -1.
						return age - 1;
					case DateHelper.DateRoomCategory.bType:
						return blood - 1;
					case DateHelper.DateRoomCategory.area:
						return region - 1;
					case DateHelper.DateRoomCategory.interest:
						return interest - 1;
					case DateHelper.DateRoomCategory.gameType:
						return play - 1;
					case DateHelper.DateRoomCategory.accessTime:
						return connection - 1;
					}

					return 0;
				}
			}

			public class DateStoreProduct {
				public string prod_id;
				public string stock_id;				// 상품키 (종류키값을 추가하여 관계를 가지도록 변경함(아이템, 코스튬 키))
				public UIHelper.Money monetary;				// 구매 조건에 사용할 금액의 종류
				public int price;					// 비용
				public int stock_amount;			// 아이템 수량 1 고정
				public int stock_cond;				// 구매 조건 조건쿠분에 해당하는 가격이 표시, 실, 수량(amount)이 0이면 무료
				public int stock_max;				// 최대 가능 횟수
				public int cnt;						// 큐브 개수 (fair_gift_rnd 테이블과 조인하여 획득), 1 고정
				public UIHelper.ObtainType stock_type;			// 보상품 종류
			}
		}
}
