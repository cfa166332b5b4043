/*
 * Static helpers that turn game ids, mode values and ranks into resource paths, text-table keys,
 * enum values and display strings for the UI. Text comes from NetTable lookups and the current
 * player from NetManager.user. Many methods delegate to each other. GetCostumeIconPath builds on
 * GetIconPath. IdToEnumObtain tests an item id against several tables and hands event boxes to
 * ToEnumObtain. The score-mark methods feed GetScoreRankType bands into a reward formula. The
 * GetFullIncDic overloads step from a grade param to an int array and a skill list, then sum both
 * into one dictionary. The nested enums and constants hold the names, values and thresholds these
 * helpers depend on.
 */
using System.Linq;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;


namespace GameLib
{
	/// <summary>
	/// Kept static and top-level because it also declares extension methods (SetColor,
	/// ConvertTIme), which C# only allows in a non-nested static class.
	/// </summary>
	public static class UIHelper
	{
		#region Function

		[System.Runtime.CompilerServices.MethodImplAttribute (System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static int GetMagicCardPickCnt (int pCnt) {
			// Only an input of exactly 1 yields 1; every other value, including 0 or negatives,
			// yields 6, so 3 gives 6.
			return (pCnt == 1) ? 1 : 6;
		}

		/// <param name="type">prefix of resources path</param>
		/// <param name="key">resource id</param>
		[System.Runtime.CompilerServices.MethodImplAttribute (System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static string GetObjectKeyWithUnderLine(string type, string key)
		{
			// Joins the two parts with an underscore, so type "npc" and key "001" give "npc_001";
			// nothing is trimmed or validated.
			return $"{type}_{key}";
		}
		
		[System.Runtime.CompilerServices.MethodImplAttribute (System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static string GetPVPRandomRoomName(int pModeIdx, bool pIsQuiet)
		{
			// The int is cast without a range check; a value with no PvpMode member matches none
			// of the party branches and falls through to a random name.
			PvpMode mode =(PvpMode)pModeIdx;
			// The party modes win over pIsQuiet, and the family battle party formats with the
			// family name fam_nm instead of the nickname.
			if(mode == PvpMode.LOVE_PARTY)
				return string.Format(NetTable.GetUITxt("pvp_makeroom_loveparty_name"), NetManager.user.nickname);
			else if(mode == PvpMode.WEDDING)
				return string.Format(NetTable.GetUITxt("pvp_makeroom_weddingparty_name"), NetManager.user.nickname);
			else if(mode == PvpMode.FAM_BATTLE_PARTY)
				return string.Format(NetTable.GetUITxt("fambattleparty_makeroom_name"), NetManager.user.fam_nm);	
			else if(mode == PvpMode.COUPLE_BATTLE_PARTY)
				return string.Format(NetTable.GetUITxt("couplebattleparty_makeroom_name"), NetManager.user.nickname);
				
			if(pIsQuiet)
			 	return NetTable.GetUITxt($"pvp_makeroom_hush_name_ex_{Random.Range(1, 5):D2}");
			// Random.Range(1, 6) picks 1 to 5, giving a key suffix "01" through "05".
			return NetTable.GetUITxt($"pvp_makeroom_name_ex_{Random.Range(1, 6):D2}");
		}

		[System.Runtime.CompilerServices.MethodImplAttribute (System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static string GetCrewGroupKey (string pGroupIdx, PvpMode pMode)
		{
			int groupIdx=0;
			// TryParse sets groupIdx to 0 on failure and the empty block ignores it, so "abc" with
			// BATTLE_PARTY produces "crew_group00".
			if(!int.TryParse(pGroupIdx, out groupIdx)){}
			
			return GetCrewGroupKey(groupIdx, pMode);
		}

		[System.Runtime.CompilerServices.MethodImplAttribute (System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static string GetCrewGroupKey (int pGroupIdx, PvpMode pMode)
		{
			// D2 pads to at least two digits: 3 gives "crew_group03" and 123 gives
			// "crew_group123". Modes other than the three battle parties get an empty string.
			switch(pMode)
			{
				case PvpMode.BATTLE_PARTY:			return $"crew_group{pGroupIdx:D2}";
				case PvpMode.FAM_BATTLE_PARTY:		return $"fam_crew_group{pGroupIdx:D2}";
				case PvpMode.COUPLE_BATTLE_PARTY:	return $"couple_crew_group{pGroupIdx:D2}";
				default: return string.Empty;
			}
		}

		[System.Runtime.CompilerServices.MethodImplAttribute (System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static string GetCrewNPCKey(string pCrewGroup, string pCrewIdx, PvpMode pMode)
		{
			int groupIdx = 0;
			int crewIdx = 0;

			// Both strings must parse. Because || short-circuits, crewIdx is not parsed when the
			// group fails, and either failure returns empty before the table lookup.
			if(!int.TryParse(pCrewGroup, out groupIdx) || !int.TryParse(pCrewIdx, out crewIdx)){
				return string.Empty;
			}
			BattlePartyParam param = NetTable.GetBattlePartyParam(pMode, groupIdx, crewIdx);
			// A missing table row yields an empty string instead of a NullReferenceException;
			// otherwise the title text for the row's npc_key is returned.
			return (param == null) ? string.Empty : NetTable.GetObjTxtTitle(param.npc_key);
		}

		[System.Runtime.CompilerServices.MethodImplAttribute (System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		[System.Obsolete("Use GetCostumeIconPath(BaseCostumeParam)")]
		public static string GetCostumeIconPath(PartsCostume parts, string name, string gender = "")
		{
			string path;

			// The part letter picks the folder layout. e and m go to flat roots through
			// GetIconPath. f adds the lowercased gender. a and b rewrite "_m_" and "_f_" to "_a_"
			// so both genders share one icon ("a_m_01" gives "acc/a/a_a_01"). w to t nest under
			// costume/gender. With the default empty gender, an f id gives "acc/f//name".
			switch(parts){
			case PartsCostume.e:
				path = GetIconPath(ICO.emoticon, name);
				break;
			case PartsCostume.m:
				path = GetIconPath(ICO.emotion, name);
				break;
			case PartsCostume.f:
				path = $"{ICO.acc.ToString()}/{parts}/{gender.ToLower()}/{name}";
				break;
			case PartsCostume.a:
			case PartsCostume.b:
				path = $"{ICO.acc.ToString()}/{parts}/{name.Replace("_m_", "_a_").Replace("_f_", "_a_")}";
				break;
			case PartsCostume.c:
			case PartsCostume.d:
			case PartsCostume.o:
			case PartsCostume.v:
				path = $"{ICO.acc.ToString()}/{parts}/{name}";
				break;
			case PartsCostume.w:
			case PartsCostume.x:
			case PartsCostume.y:
			case PartsCostume.z:
			case PartsCostume.t:
				path = $"{ICO.costume.ToString()}/{gender.ToLower()}/{parts}/{name}";
				break;
			default:
				path = string.Empty;
				break;
			}
			return path;
		}

		[System.Runtime.CompilerServices.MethodImplAttribute (System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static string GetCostumeIconPath(BaseCostumeParam pParam) 
		{
		
			string path = string.Empty;

			// A null param or one without an ID returns empty before convertParts is read.
			if(pParam == null || string.IsNullOrEmpty(pParam.ID)){ 	//empty일 경우에는 리턴
				return string.Empty;
			}


			// convertParts picks the branch, while loadFolder supplies the folder segment that the
			// obsolete overload took from the part letter.
			var type = pParam.convertParts;
		
			switch(type){
				case PartsCostume.e:
					path = GetIconPath(ICO.emoticon, pParam.fileName);
					break;
				case PartsCostume.m:
					path = GetIconPath(ICO.emotion, pParam.fileName);
					break;
				case PartsCostume.f:
					// Gender is read from the param's "gender" value and lowercased, so a gender
					// value stored as "M" still resolves to the folder "m".
					path = $"{ICO.acc.ToString()}/{pParam.loadFolder}/{pParam.GetValue<string>("gender").ToLower()}/{pParam.fileName}";
					break;
				case PartsCostume.a:
				case PartsCostume.b:
					path = $"{ICO.acc.ToString()}/{pParam.loadFolder}/{pParam.fileName.Replace("_m_", "_a_").Replace("_f_", "_a_")}";
					break;
				case PartsCostume.v:
					path = $"{ICO.acc.ToString()}/{pParam.loadFolder}/{pParam.fileName}";
					break;
				case PartsCostume.o:
					path = $"{ICO.acc.ToString()}/{pParam.loadFolder}/{pParam.fileName}";
					break;
				case PartsCostume.c:
				case PartsCostume.d:
					// Unlike o and v, the c and d layouts keep the part letter as a folder and
					// nest loadFolder beneath it, for example "acc/c/<loadFolder>/<fileName>".
					path = $"{ICO.acc.ToString()}/{type}/{pParam.loadFolder}/{pParam.fileName}";
					break;
				case PartsCostume.w:
				case PartsCostume.x:
				case PartsCostume.y:
				case PartsCostume.z:
				case PartsCostume.t:
					// Costume parts put the gender folder before loadFolder, which is the reverse
					// of the f accessory layout above.
					path = $"{ICO.costume.ToString()}/{pParam.GetValue<string>("gender").ToLower()}/{pParam.loadFolder}/{pParam.fileName}";
					break;

				default:
					path = string.Empty;
					break;
			}
			return path;
		}

		[System.Runtime.CompilerServices.MethodImplAttribute (System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static string GetIconPath(ICO type, string name)
		{
			// The enum member name becomes the root folder, so ICO.gem with "g1" gives "gem/g1";
			// renaming an ICO member changes every path built from it.
			return $"{type.ToString()}/{name}";
		}

		[System.Runtime.CompilerServices.MethodImplAttribute (System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static Sprite GetIconSprite(ICO type, string name)
		{
			// Builds the same path as GetIconPath and hands it to ResourceManager.LoadSpriteICO.
			return ResourceManager.LoadSpriteICO(GetIconPath(type, name));
		}

		[System.Runtime.CompilerServices.MethodImplAttribute (System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static string GetIconPath(string type, string name)
		{
			// String overload for roots that have no ICO member; it uses the same "root/name"
			// layout.
			return $"{type}/{name}";
		}

		[System.Runtime.CompilerServices.MethodImplAttribute (System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static string GetAvatarHeadIconPath(AvatarHeadIcon iconType, int pLv = 1, string pMode = "")
		{
			// Starts empty so that types without a case, including AvatarHeadIcon.crown, return an
			// empty path.
			string iconPath = string.Empty;
		
			switch(iconType){
			case AvatarHeadIcon.couple:
				// The level is padded to two digits: level 3 gives "avatarHead/couple_03".
				iconPath = $"{ICO.avatarHead.ToString()}/{string.Format("couple_{0:D2}", pLv)}";
				break;
			case AvatarHeadIcon.vip:
				// The VIP icon name comes from the VipHelper.VIP_KEY format filled with the level.
				string vipKey = string.Format(VipHelper.VIP_KEY, pLv);
				iconPath = $"{ICO.avatarHead.ToString()}/{vipKey}";
				break;
			case AvatarHeadIcon.coupleRing:
				iconPath = $"{ICO.avatarHead.ToString()}/{string.Format("ring_{0:D2}",  pLv)}";
				break;
			case AvatarHeadIcon.scorebattle:
				// The mode string comes before the padded level: mode "h" at level 2 gives
				// "avatarHead/scorebattle_mark_h_02".
				iconPath = $"{ICO.avatarHead.ToString()}/{string.Format("scorebattle_mark_{0}_{1:D2}",  pMode, pLv)}";
				break;
			default:
				break;
			}
			return iconPath;
		}

		[System.Runtime.CompilerServices.MethodImplAttribute (System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static Gender GetGenderFromString(string gender)
		{
			// Only an exact, case-sensitive "m" maps to Gender.m; "M", "a" or any other text maps
			// to f, and Gender.a is never returned. A null argument throws when Equals is called
			// on it.
			return gender.Equals(Gender.m.ToString()) ? Gender.m : Gender.f;
		}

		[System.Runtime.CompilerServices.MethodImplAttribute (System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static string EPISODE_KEY(int episodeIndex)
		{
			// The key text is "epsode_" as written, so index 3 gives "epsode_3".
			return $"epsode_{episodeIndex}";
		}
		[System.Runtime.CompilerServices.MethodImplAttribute (System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static string STAGEMODE_KEY(int mode)
		{
			return $"dancinghall_stageinfo_mode_{mode}";
		}

		[System.Runtime.CompilerServices.MethodImplAttribute (System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static PartsCostume GetCostumePartFromString(string part)
		{
			// GameUtil.ConvertEnum is given PartsCostume.w as its default value.
			return GameUtil.ConvertEnum<PartsCostume>(part, PartsCostume.w);
		}

		[System.Runtime.CompilerServices.MethodImplAttribute (System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static void ChangeLayer(Transform root, int layer)
		{
			// The child count is read once. The root's layer is set before the recursive walk
			// visits each child depth-first, so the whole hierarchy ends on the same layer.
			int nChildCount = root.childCount;
			root.gameObject.layer = layer;

			for (int i = 0; i < nChildCount; i++) 
			{
				ChangeLayer(root.GetChild(i), layer);
			}
		}

		[System.Runtime.CompilerServices.MethodImplAttribute (System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static ObtainType IdToEnumObtain(string itemID, bool bExceptPoint = true, bool bExceptFlower = true)
		{
			// The checks run in a fixed order and the first hit wins, so an id that is in the item
			// store is never classified by its shape below.
			if(NetTable.GetItemStoreParam(itemID) != null)
				return ObtainType.item;

			CoupleItemStoreParam coupleItem = NetTable.GetCoupleItemStoreParam(itemID);
			if(coupleItem != null)
			{
				// A couple store item whose type is neither "ringmt" nor "ringob" returns
				// exception instead of falling through to the shape checks.
				if(coupleItem.couple_item_type.Equals("ringmt"))
					return ObtainType.ringmt;
				else if(coupleItem.couple_item_type.Equals("ringob"))
					return ObtainType.ringob;
				else
					return ObtainType.exception;
			}

			// Point ids are recognised only when the caller passes bExceptPoint false; the id is
			// tested with ContainsStr against the RankType names.
			if(!bExceptPoint && itemID.ContainsStr(RankType.bp, RankType.cp, RankType.exp, RankType.fp, RankType.sp))
				return ObtainType.point;

			int tmp = -1;
			// A fully numeric id is a set, and this test comes before the length test, so "5" is a
			// set rather than a gem or box.
			if (int.TryParse (itemID, out tmp))
				return ObtainType.set;
			else if (itemID.Length <= 2) {
				// A trailing digit is tested first: "b3" is a box, and "g2" or even "t1" is a gem,
				// so the ticket branch below only sees ids without a digit, such as "tf".
				if (int.TryParse (itemID.Substring (itemID.Length - 1, 1), out tmp))
					return (itemID.Substring (0, 1).Equals ("b")) ? ObtainType.box : ObtainType.gem;
				else if (itemID.Equals (Money.en.ToString ()))
					return ObtainType.energy;
				else if (itemID.Substring (0, 1).Equals ("t") || itemID.Substring (0, 1).Equals ("g") || itemID.Equals (Ticket.ni.ToString ()))
					return ObtainType.ticket;
				else if (itemID.Equals (Money.da.ToString ()) || itemID.Equals (Money.ds.ToString ()))
					return ObtainType.medal;
				else if(itemID.Equals("rs") || itemID.Equals("ys") || itemID.Equals("bs"))
					return ObtainType.reform;
				else
					return ObtainType.money;
			} else {
				// Flowers are recognised only when bExceptFlower is false and the garden table
				// knows the id.
				if (!bExceptFlower && NetTable.GetGardenItemParam (itemID) != null)
					return ObtainType.flower;

				EventBoxParam eventBox = NetTable.GetEventBoxParam(itemID);
				// Event boxes map through their eventbox_type string, so an unknown type there
				// ends as exception.
				if(eventBox != null)
					return ToEnumObtain(eventBox.eventbox_type);
				
				GradeJumpParam gradeJump = NetTable.GetGradeJumpParam(itemID);
				if(gradeJump != null)
					return ObtainType.dgjump;

				// These prefixes match the coupon ids whose second letter GetCouponType reads.
				if(itemID.StartsWith("cc") || itemID.StartsWith("cl") || itemID.StartsWith("cd"))
					return ObtainType.coupon;

				// Any longer id that no table or prefix claimed defaults to costume.
				return ObtainType.costume;
			}
		}

		[System.Runtime.CompilerServices.MethodImplAttribute (System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static ObtainType ToEnumObtain (string pType)
		{
			// Matching is exact and lowercase. "emoticon" and "emot" both give emot. Any other
			// text, including null (which a C# string switch allows), falls out to exception.
			switch (pType) {
			case "energy":
				return ObtainType.energy;
			case "money":
				return ObtainType.money;
			case "medal":
				return ObtainType.medal;
			case "ticket":
				return ObtainType.ticket;
			case "costume":
				return ObtainType.costume;
			case "coupon":
				return ObtainType.coupon;
			case "emoticon":
			case "emot":
				return ObtainType.emot;
			case "motion":
				return ObtainType.motion;
			case "gem":
				return ObtainType.gem;
			case "box":
				return ObtainType.box;
			case "set":
				return ObtainType.set;
			case "item":
				return ObtainType.item;
			case "flower":
				return ObtainType.flower;
			case "point":
				return ObtainType.point;
			case "ebox":
				return ObtainType.ebox;
			case "wbox":
				return ObtainType.wbox;
			case "reform":
				return ObtainType.reform;
			case "sbox":
				return ObtainType.sbox;
			case "ringmt":
				return ObtainType.ringmt;
			case "ringob":
				return ObtainType.ringob;
			case "dgjump":
				return ObtainType.dgjump;
			}

			return ObtainType.exception;
		}

		/// <summary>
		/// Values follow declaration order, with exception last; inserting a member shifts the int
		/// value of every member after it.
		/// </summary>
		public enum ObtainType : int
		{
			energy,
			money,
			ticket,
			gem,
			costume,
			emot,
			motion,
			box,
			set,
			item,
			flower,
			point,
			ebox,
			medal,
			wbox,
			coupon,
			reform,
			sbox,
			ringmt,
			ringob,
			dgjump,
			exception
		}

		[System.Runtime.CompilerServices.MethodImplAttribute (System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static PartsCostume GetCostumeType (string pCostume_id, out bool pContainGender)
		{
			PartsCostume type = PartsCostume.none;
			pContainGender = false;
			if (!string.IsNullOrEmpty (pCostume_id)) {
				// Strips every digit and keeps the letters to decide whether the id starts with a
				// gender letter.
				var formatCharArray = System.Text.RegularExpressions.Regex.Replace (pCostume_id, @"[0-9]", string.Empty);
				// More than one letter means a gender prefix, except "va", which has two letters
				// but no gender. "ma0012" leaves "ma" (true), "c0100" leaves "c" (false), and
				// "va001" is false.
				pContainGender = !formatCharArray.Equals ("va") && formatCharArray.Length > 1;

				// With a gender prefix the part letter is the second character ('a' in "ma0012");
				// otherwise it is the first.
				int idx = (pContainGender) ? 1 : 0;
				char c = pCostume_id [idx];
				type = UIHelper.GetCostumePartFromString (c.ToString ());
			} else
				return PartsCostume.w;
			return type;
		}

		[System.Runtime.CompilerServices.MethodImplAttribute (System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static PartsCostume GetCostumeType (string pCostume_id)
		{
			bool containGender;
			// Same lookup; the gender flag is discarded.
			return GetCostumeType (pCostume_id, out containGender);
		}

		[System.Runtime.CompilerServices.MethodImplAttribute (System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static string GetCostumeID (string pCostume_id, out PartsCostume pType, string pGender = null)
		{
			bool containGender = default (bool);
			pType = GetCostumeType (pCostume_id, out containGender);

			// Ids that already carry a gender are returned unchanged.
			if (containGender)
				return pCostume_id;
			else if (pType.ContainEqualss (
				         PartsCostume.c,
				         PartsCostume.d,
				         PartsCostume.o,
				         PartsCostume.e,
				         PartsCostume.m,
				         PartsCostume.v
			         ))
				return pCostume_id;
			else
				return $"{(pGender ?? NetManager.user.GetGender())}{pCostume_id}";
		}

		[System.Runtime.CompilerServices.MethodImplAttribute (System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static bool IsCostumeWearable (string pCostumeId)
		{
			bool containGender;
			UIHelper.GetCostumeType (pCostumeId, out containGender);

			// Compares the first character of the user's gender string with the id's first
			// character, so a "m" user cannot wear "fw0100". Ids without a gender prefix are
			// always wearable.
			return containGender
				? NetManager.user.GetGender ()[0].Equals (pCostumeId[0])
				: true;
		}

		[System.Runtime.CompilerServices.MethodImplAttribute (System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static Color GetItemBgColor(string itemKey)
		{
			// The last character picks the color. A digit n selects COLOR_GEM_BG[n - 1], so "g3"
			// gives index 2. Only digits 1 to 7 fit that seven-entry array; 0, 8 or 9 throw
			// IndexOutOfRangeException. Any non-digit ending gives the ticket color, and an empty
			// key throws in Substring.
			string subKey = itemKey.Substring(itemKey.Length - 1, 1);
			int numKey = 0;
			if(int.TryParse(subKey, out numKey))
				return COLOR_GEM_BG[numKey - 1];
				
			return COLOR_TICKET_BG;
		}
			
		[System.Runtime.CompilerServices.MethodImplAttribute (System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static bool SetColor(this Graphic pGraphic, string pColorText)
		{
			Color color;
			// Unity's TryParseHtmlString accepts forms such as "#RRGGBB", "#RRGGBBAA" or color
			// names. On failure the graphic keeps its color and false is returned.
			if(!ColorUtility.TryParseHtmlString(pColorText, out color))return false;
			pGraphic.color = color;
			return true;

		}

		[System.Runtime.CompilerServices.MethodImplAttribute (System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static CouponType? GetCouponType(string pCouponId)
		{
			// Compares the first letter of each lowercased CouponType name with the id's second
			// character, in declaration order: "cc…" gives COSTUME, "cl…" LUXURY and "cd…" DECO.
			// Ids shorter than two characters throw, and no match returns null.
			CouponType[] list = (CouponType[])System.Enum.GetValues(typeof(CouponType));
			for (int i = 0; i < list.Length; i++)
			{
				string type = list[i].ToString().ToLower();
				if(type.Substring(0, 1).Equals(pCouponId.Substring(1, 1)))
					return list[i];
			}
			return null;
		}

		[System.Runtime.CompilerServices.MethodImplAttribute (System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static string GetCouponTypeStr(string pCouponId)
		{
			// Same scan as GetCouponType, but it returns the lowercased name ("luxury") or an
			// empty string.
			CouponType[] list = (CouponType[])System.Enum.GetValues(typeof(CouponType));
			for (int i = 0; i < list.Length; i++)
			{
				string type = list[i].ToString().ToLower();
				if(type.Substring(0, 1).Equals(pCouponId.Substring(1, 1)))
					return type;
			}
			return string.Empty;
		}

		[System.Runtime.CompilerServices.MethodImplAttribute (System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static Money ConvertToMoney(string pMoney)
		{
			// GameUtil.ConvertEnum is given Money.mg as its default value.
			return GameUtil.ConvertEnum<Money>(pMoney, Money.mg);
		}


        [System.Runtime.CompilerServices.MethodImplAttribute (System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static ScoreBattleRankType GetScoreRankType(int pRank)
		{
        	ScoreBattleRankType reuturnRankType;
			
			// Bands come from ScoreBattleRankLimit: rank 1 is TOP, 2–10 GOLD, 11–50 SILVER and
			// 51–100 BRONZE. Rank 0, negatives and anything above 100 are NONE, so 37 gives
			// SILVER.
			if(pRank == 1)
			{
				reuturnRankType = ScoreBattleRankType.TOP;
			}
			else if(pRank > 1 && pRank <= (int)ScoreBattleRankLimit.TO_GOLD)
			{
				reuturnRankType = ScoreBattleRankType.GOLD;
			}
			else if(pRank > (int)ScoreBattleRankLimit.TO_GOLD && pRank <= (int)ScoreBattleRankLimit.TO_SILVER)
			{
        		reuturnRankType = ScoreBattleRankType.SILVER;
			}
			else if(pRank > (int)ScoreBattleRankLimit.TO_SILVER && pRank <= (int)ScoreBattleRankLimit.TO_BRONZE)
			{
				reuturnRankType = ScoreBattleRankType.BRONZE;                        		
			}
			else
			{
				reuturnRankType = ScoreBattleRankType.NONE;
			}

        	return reuturnRankType;
		}

		[System.Runtime.CompilerServices.MethodImplAttribute (System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static ScoreBattleRankMode GetScoreRankMode(string pMode)
		{
			// Only the lowercase single letters match; anything else, including null, gives NONE.
			switch (pMode) {
			case "e":
				return ScoreBattleRankMode.EASY;
			case "n":
				return ScoreBattleRankMode.NORMAL;
			case "h":
				return ScoreBattleRankMode.HARD;
			}

			return ScoreBattleRankMode.NONE;
		}

		[System.Runtime.CompilerServices.MethodImplAttribute (System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static string GetScoreRankModeToString(ScoreBattleRankMode pMode)
		{
			// Reverse of GetScoreRankMode; NONE or any other value gives an empty string.
			switch (pMode) {
			case ScoreBattleRankMode.EASY:
				return "e";
			case ScoreBattleRankMode.NORMAL:
				return "n";
			case ScoreBattleRankMode.HARD:
				return "h";
			}

			return string.Empty;
		}

		[System.Runtime.CompilerServices.MethodImplAttribute (System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static int GetScoreMarkRewardCP(ScoreBattleRankMode pMarkMode1, int pMarkRank1, ScoreBattleRankMode pMarkMode2, int pMarkRank2)
		{
			// A zero rank means no mark, and marks from different modes never pair, so both cases
			// earn nothing.
			if(pMarkRank1 == 0 || pMarkRank2 == 0)
				return 0;

			if(pMarkMode1 != pMarkMode2)
				return 0;

			// The smaller rank number is the better mark: ranks 5 and 1 give high 1 and low 5.
			// Equal ranks give the same value for both.
			var preCond = pMarkRank1 < pMarkRank2;
			var high = !preCond ? pMarkRank2 : pMarkRank1;
			var low = !preCond ? pMarkRank1 : pMarkRank2;

			var highType = GetScoreRankType(high);
			var lowType = GetScoreRankType(low);

			// Both marks must lie within rank 100 to count.
			if(highType == ScoreBattleRankType.NONE || lowType == ScoreBattleRankType.NONE)
				return 0;

			// TOP is 1 and GOLD is 2 in the enum, so a greater value is a worse band; the better
			// mark must be TOP or GOLD (rank 10 or better).
			if(highType > ScoreBattleRankType.GOLD)
				return 0;
			
			return GetScoreMarkRewardCP(pMarkMode1, highType, lowType);
		}

 		[System.Runtime.CompilerServices.MethodImplAttribute (System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static int GetScoreMarkRewardCP(ScoreBattleRankMode pMarkMode, ScoreBattleRankType pHighRankType, ScoreBattleRankType pLowRankType)
		{
			// The mode name is matched to the ScoreBattleMarkDefaultCP name (EASY 0, NORMAL 4,
			// HARD 10), with EASY as the default value passed for NONE or a mismatch.
			int defaultCP = (int)GameUtil.ConvertEnum<ScoreBattleMarkDefaultCP>(pMarkMode.ToString(), ScoreBattleMarkDefaultCP.EASY);
			int highRankOffset = ((int)ScoreBattleRankType.GOLD - (int)pHighRankType);
			// Worked values: the high offset is 1 for TOP and 0 for GOLD, and 5 minus the low type
			// is 4, 3, 2 or 1 from TOP to BRONZE. HARD with ranks 1 and 30 gives 1*3 + 2 + 10 =
			// 15. EASY with ranks 5 and 80 gives 0 + 1 + 0 = 1.
			return (highRankOffset * 3) + (5 - (int)pLowRankType) + defaultCP;
		}

        [System.Runtime.CompilerServices.MethodImplAttribute (System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static string GetScoreMarkRewardToString(ScoreBattleRankMode pMarkMode, ScoreBattleRankType pRankType)
		{
			// Both NONE values are rejected first because HARD is 0 and NONE is -1, which could
			// not index the word arrays.
			if(pRankType == ScoreBattleRankType.NONE)
				return string.Empty;

			if(pMarkMode == ScoreBattleRankMode.NONE)
				return string.Empty;

			// The mode's int value indexes both arrays: HARD 0, NORMAL 1, EASY 2.
			int cdx = (int)pMarkMode;

			string[] rewardWord = new string[] { "untouchable", "specialdancer", "diadancer" };
			string[] rewardName = new string[] { "crown", "star", "dia" };
			// TOP uses the word alone (HARD gives "score_untouchable"); other bands join the
			// lowercased band with the name (SILVER on NORMAL gives "score_silverstar").
			string returnStr = pRankType == ScoreBattleRankType.TOP
				? NetTable.GetUITxt(string.Format("score_{0}", rewardWord[cdx]))
				: NetTable.GetUITxt(string.Format("score_{0}{1}", pRankType.ToString().ToLower(), rewardName[cdx]));

			return returnStr;
		}

		[System.Runtime.CompilerServices.MethodImplAttribute (System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static string GetType_CntStr(float pCnt, bool pNiceRank = false, bool pNiceFan = false, float pSecCnt = 0.0f, bool pCheckRankG = false)
		{
			// pNiceRank wins over pNiceFan when choosing the key, but the extra pSecCnt argument
			// below depends only on pNiceFan.
			string langKey;
			if (pNiceRank)
				langKey = "wonderful_number";
			else if (pNiceFan)
				langKey = "wonderful_me";
			else
				langKey = "vote_number";

			// The giga form applies only when pCheckRankG is set and always uses "ranking_giga":
			// 2,500,000,000 shows as 2.
			if (pCheckRankG && pCnt >= CNT_G)
				return string.Format (NetTable.GetUITxt ("ranking_giga"), Mathf.FloorToInt(pCnt / (float)CNT_G));
			// Counts are floored to whole units: 1,234,567 fills the "_m" text with 1, and 5,600
			// fills the "_k" text with 5.
			if (pCnt >= CNT_M) {
				if (pNiceFan)
					return string.Format (NetTable.GetUITxt ($"{langKey}_m"), Mathf.FloorToInt(pCnt / (float)CNT_M), pSecCnt);
				else
					return string.Format (NetTable.GetUITxt ($"{langKey}_m"), Mathf.FloorToInt(pCnt / (float)CNT_M));
			} else if (pCnt >= CNT_K) {
				if (pNiceFan)
					return string.Format (NetTable.GetUITxt ($"{langKey}_k"), Mathf.FloorToInt(pCnt / (float)CNT_K), pSecCnt);
				else
					return string.Format (NetTable.GetUITxt ($"{langKey}_k"), Mathf.FloorToInt(pCnt / (float)CNT_K));
			} else {
				// Below 1000 the float count itself is passed to the text.
				if (pNiceFan)
					return string.Format (NetTable.GetUITxt (langKey), pCnt, pSecCnt);
				else
					return string.Format (NetTable.GetUITxt (langKey), pCnt);
            }
		}

		[System.Runtime.CompilerServices.MethodImplAttribute (System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static string remainTime (long pTime, long pStandardTime, string pNotTimeKey, params string[] pTimeKey) 
		{
			long remain = pTime;
		
			// A zero or negative time, or no unit keys at all, shows the pNotTimeKey text.
			if (pTime <= 0) 
				return NetTable.GetUITxt (pNotTimeKey);

			if (pTimeKey == null || pTimeKey.Length == 0)
				return NetTable.GetUITxt (pNotTimeKey);

			else if(pTimeKey.Length == 1)
				return string.Format(NetTable.GetUITxt(pTimeKey[0]), pTime / pStandardTime, pTime % pStandardTime);
			
			// Each pass divides by pStandardTime and stops at the first key whose quotient cannot
			// be divided again. With 60 and 4000: pass 0 gives 66, which is 60 or more, so remain
			// becomes 66. Pass 1 gives 1, so key 1 receives 1 and 6. A time of 50 stops at key 0
			// with 0 and 50.
			for (int i = 0; i < pTimeKey.Length; i++) {
				long value = remain / pStandardTime;
				if (value == 0 || value / pStandardTime == 0) 
					return string.Format (NetTable.GetUITxt (pTimeKey [i]), value, remain % pStandardTime);
				else if (i != (pTimeKey.Length - 1))
					remain = value;
			}
			// Reached only when even the last key's quotient is 60 or more: two keys, 60 and
			// 500000 give remain 8333, so the last key receives 138 and 53.
			return string.Format (NetTable.GetUITxt (pTimeKey [pTimeKey.Length - 1]), remain / pStandardTime, remain % pStandardTime);

		}

		[System.Runtime.CompilerServices.MethodImplAttribute (System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static int GetTicketPrice(string pKey)
		{
			// GetValue is given 0 as the default price.
			return NetTable.ticketValueDic.GetValue (pKey, 0);
		}

		[System.Runtime.CompilerServices.MethodImplAttribute (System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static void ShowItemPopup(ObtainType type, string key, int? amount = null, System.Action pCallBack = null)
		{
			// An empty key and reform items open no popup.
			if(string.IsNullOrEmpty(key))
			{
				return;
			}
			
			if(type == ObtainType.reform)
				return;

			if (type == ObtainType.ticket)
			{
				//미니티켓제외 전용 티켓으로 이동
				if(!key.ContainEqualss(Ticket.tf.ToString(), Ticket.ta.ToString(), Ticket.tc.ToString()))
				{
					var popup = SingletonWithMono<PopupManager>.Instance.OpenPopup<PopTicketDetail>();
					popup.InitData(key, pCallBack);
					return;
				}
			}

			var itemPopup = SingletonWithMono<PopupManager>.Instance.OpenPopup<PopItemDetail>();
			// The optional amount and callback are handed to the item popup unchanged.
			itemPopup.InitData (type, key, amount, pCallBack);
		}

		[System.Runtime.CompilerServices.MethodImplAttribute (System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static int[] GetIncArray (List<AvatarGradeParam> pParamList, int[] pBaseIncArr = null)
		{
			// Aggregate uses pBaseIncArr as its seed. The first call allocates a six-slot array
			// when the seed is null, and later params add into that same array. An empty list
			// returns the seed unchanged, which may be null.
			return pParamList.Aggregate (pBaseIncArr, (current, t) => UIHelper.GetIncArray (t, current));
		}

		[System.Runtime.CompilerServices.MethodImplAttribute (System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static int[] GetIncArray(AvatarGradeParam pParam, int[] pBaseIncArr = null)
		{
			// Fills the passed array in place and also returns it; only a null argument gets a new
			// six-slot array. The loop reads pParam[0] up to Length - 1.
			if(pBaseIncArr == null) pBaseIncArr = new int[6];
			for(int i=0; i<pBaseIncArr.Length; i++){
				pBaseIncArr[i] += pParam[i];
			}
			return pBaseIncArr;
		}

		[System.Runtime.CompilerServices.MethodImplAttribute (System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static Dictionary<string, float> GetFullIncDic(AvatarGradeParam pGradeParam, int plevelStep, CrownHelper.CrownType pCrownType, bool pAddAuto = false, Dictionary<string, float> pReturnDic = null)
		{
			bool isShowZeroDic = false;
			// Integer division maps the level step to a crown level: 250 gives 2.
			CrownMainParam crownParam = NetTable.GetCrownInfo(pCrownType, plevelStep/100);
			if(crownParam == null)
			{
				// When no crown row exists, level 1 is used only for its skill keys, and
				// isShowZeroDic makes their values 0.
				crownParam = NetTable.GetCrownInfo(pCrownType, 1);
				isShowZeroDic = true;
			}

			// Starts the stat sums from a fresh array built from this single grade param.
			return GetFullIncDic(GetIncArray(pGradeParam), crownParam, pAddAuto, isShowZeroDic, pReturnDic);
		}

		[System.Runtime.CompilerServices.MethodImplAttribute (System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static Dictionary<string, float> GetFullIncDic(int[] pBaseIncArr, CrownMainParam pCrownParam, bool pAddAuto = false, bool pisShowZero = false, Dictionary<string, float> pReturnDic = null)
		{
			// Resolves the crown's skill ids to skill params and continues with the array-based
			// overload.
			return GetFullIncDic(pBaseIncArr, NetTable.GetSKillsInfo(pCrownParam.skill_ids), pAddAuto, pisShowZero, pReturnDic);
		}
		
		[System.Runtime.CompilerServices.MethodImplAttribute (System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static Dictionary<string, float> GetFullIncDic(int[] pBaseIncArr, SkillParam[] pSkillParam, bool pAddAuto = false, bool pisShowZero = false, Dictionary<string, float> pReturnDic = null)
		{
			// A passed dictionary is added to, not cleared, so several calls can sum into one
			// result.
			if(pReturnDic == null) pReturnDic = new Dictionary<string, float>();

			#region [필수 파라미터 표시]
			pBaseIncArr.ArrayEvent((idx, value) => { 
				// Keys are 1-based: index 0 becomes "story_bonus_score_1".
				string key = $"story_bonus_score_{idx+1}";

				if(pReturnDic.CheckKey(key))
					pReturnDic[key] += value;
				else
					pReturnDic.Add(key, value);
			});
			#endregion

			#region [단계별 표시 능력치]
			pSkillParam.ArrayEvent( (info) => {
				// Auto-effect skills are left out unless pAddAuto is true.
				if(!pAddAuto && info.effect_number == CrownHelper.CrownEffect.Auto)	return;

				string key = CrownHelper.GetStorySkillInfoText(info);

				// pisShowZero keeps the skill's key visible while adding 0 instead of efficacy_2.
				float value = pisShowZero ? 0.0f : info.efficacy_2;

				// Skills whose info text is the same add into one entry.
				if(pReturnDic.CheckKey(key))
					pReturnDic[key] += value;
				else
					pReturnDic.Add(key, value);
			});
			#endregion
			
			return pReturnDic;
		}

		[System.Runtime.CompilerServices.MethodImplAttribute (System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static void OnOpenEventStory(string pBtnName)
		{
			FirebaseLogEvnet.Instance.FirebaseLogEvent("EVENT_STORY_BUTTON_TOUCH");
			// Every "Btn" is removed and the rest lowercased, so "StarBtn" becomes "star".
			DynamicEnvironment.EventStoryHero = pBtnName.Replace("Btn", string.Empty).ToLower();
			DynamicEnvironment.storyMode = DynamicEnvironment.StoryMode.Event;
			// The page change is made after the hero name and story mode are set.
			UISceneController.Instance.ChangePage(UISceneController.Page.MAIN_PAGE_EVENTSTORY, false, true);
		}

		[System.Runtime.CompilerServices.MethodImplAttribute (System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static Scenario ConvertScenario(string pMode)
		{
			// Only "e" and "m" are recognised; "n", null or any other text gives NORMAL.
			switch(pMode)
			{
				case "e": return Scenario.ELITE;
				case "m": return Scenario.MASTER;
			}
			return Scenario.NORMAL;
		}

		[System.Runtime.CompilerServices.MethodImplAttribute (System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static ScenarioShort ConvertScenarioShort(string pMode)
		{
			// Maps a mode letter to the short enum through the full Scenario value, so unknown
			// letters give n.
			return ConvertScenarioShort(ConvertScenario(pMode));
		}

		[System.Runtime.CompilerServices.MethodImplAttribute (System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static string ConvertScenario(Scenario pMode)
		{
			// Returns the short letter: "n", "e" or "m".
			return ConvertScenarioShort(pMode).ToString();
		}

		[System.Runtime.CompilerServices.MethodImplAttribute (System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static int ScenarioMaxClearCount(string pMode)
		{
			return ScenarioMaxClearCount(ConvertScenario(pMode));
		}

		[System.Runtime.CompilerServices.MethodImplAttribute (System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static int ScenarioMaxClearCount(Scenario pMode)
		{	
			// ELITE allows 3 clears and MASTER 1; NORMAL returns -1.
			switch (pMode) {
			case Scenario.ELITE:	return 3;
			case Scenario.MASTER:	return 1; // 마스터는 한번만 클리어
			}
			return -1;
		}

		[System.Runtime.CompilerServices.MethodImplAttribute (System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static ScenarioShort ConvertScenarioShort(Scenario pMode)
		{
				switch(pMode)
				{
					case Scenario.ELITE: return ScenarioShort.e;
					case Scenario.MASTER: return ScenarioShort.m;
				}
				return ScenarioShort.n;
		}

		[System.Runtime.CompilerServices.MethodImplAttribute (System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static bool ISScenarioMax(Scenario pMode)
		{
			// True only for modes with a positive clear count, which are ELITE and MASTER.
			return ScenarioMaxClearCount(pMode) > 0;
		}

		[System.Runtime.CompilerServices.MethodImplAttribute (System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static bool ISScenarioMax(string pMode)
		{
			return ScenarioMaxClearCount(ConvertScenario(pMode)) > 0;
		}

		[System.Runtime.CompilerServices.MethodImplAttribute (System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static string GetModeText(string pMode)
		{
			// The string overload of ConvertScenario returns the Scenario enum, so the full name
			// is used: "e" gives the key "eventstory_elite".
			return NetTable.GetUITxt(string.Format("eventstory_{0}", ConvertScenario(pMode).ToString().ToLower()));
		}

		[System.Runtime.CompilerServices.MethodImplAttribute (System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static void SetActiveChangeContentsID(ElementContentsMark[] pContentsMark, bool pActive, string[] pChangeIDs = null)
		{
			// A null array is ignored and null entries are skipped.
			if(pContentsMark == null) return;

			for (int i = 0; i < pContentsMark.Length; i++) {
				if(pContentsMark[i] == null) continue;
				
				if(pActive)
				{
					// On activation each mark takes the id at its own index. Marks beyond the end
					// of pChangeIDs, or every mark when it is null, are cleared to empty.
					// Deactivation leaves ids unchanged.
					if(pChangeIDs != null && i < pChangeIDs.Length)
					{
						pContentsMark[i].id = pChangeIDs[i];
					}
					else
					{
						pContentsMark[i].id = string.Empty;
					}
				}

				pContentsMark[i].gameObject.SetActive(pActive);
			}
		}

		[System.Runtime.CompilerServices.MethodImplAttribute (System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static bool IsImpossibleCoupleMaterial(string pObtainType) {
			// Only ring material and ring items depend on marriage and are blocked for an
			// unmarried user; every other type gives false.
			var obtainType = ToEnumObtain(pObtainType);
			if(obtainType == ObtainType.ringob || obtainType == ObtainType.ringmt)
				return !NetManager.user.isMarriage;
			
			return false;
		}
		
		[System.Runtime.CompilerServices.MethodImplAttribute (System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static string ConvertTIme(this float pSecond){
			// Whole minutes and seconds, each padded to two digits: 125.7 gives "02:05", and 6000
			// gives "100:00".
			return string.Format("{0:00}:{1:00}", Mathf.FloorToInt(pSecond / 60f), (int)(pSecond % 60f));
		}

		[System.Runtime.CompilerServices.MethodImplAttribute (System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static string ConvertTIme(this int pSecond){
			// Same format for int seconds: 125 gives "02:05".
			return string.Format("{0:00}:{1:00}", Mathf.FloorToInt(pSecond / 60f), (int)(pSecond % 60));
		}

		#endregion
		#region Enum

		public enum Avatar : int
		{
			Leader,
			Left,
			Right
		}
		public enum Cam3dDepth : int
		{
			BASE = 1,
			OVERLAYPOP = 6,
		}

		/// <summary>
		/// The tens digit follows the TWO, FOUR and SIX names and the units digit follows EASY,
		/// NORMAL and HARD as 1, 2 and 3: FOUR_HARD is 43.
		/// </summary>
		public enum Phase : int
		{
			NONE = 0,
			TWO_EASY   = 21,
			TWO_NORMAL = 22,
			TWO_HARD   = 23,
			FOUR_EASY  = 41,
			FOUR_NORMAL= 42,
			FOUR_HARD  = 43,
			SIX_EASY   = 61,
			SIX_NORMAL = 62,
			SIX_HARD   = 63,
		}

		public enum QualityMode : int
		{
			NONE,
			PVP,
			STORY,
			SCORE_BATTLE,
			EVENT_STORY,
			FAM,
		}

		public enum PvpRoomStatus : int
		{
			WAIT,
			PLAY,
			FULL,
			NOEXIST
		}

		public enum PvpRoomQuiteMode : int
		{
			OFF,
			ON,
			IGNORE
		}

		public enum FriendType : int
		{
			n,
			f,
			q,
			s,
			x
		}

		/// <summary>
		/// GetGenderFromString returns only m or f, never a.
		/// </summary>
		public enum Gender : int
		{
			a,
			m,
			f
		}

		/// <summary>
		/// GetPVPRandomRoomName casts raw ints to this enum. Each TM_ value is its base mode plus
		/// 30: MOTION 1 and TM_MOTION 31, BEATUP 10 and TM_BEATUP 40.
		/// </summary>
		public enum PvpMode : int
		{
			ALL,
			MOTION,
			COUPLE,
			BUBBLE,
			CLUB,
			BATTLE_PARTY,
			WEDDING,
			LOVE_PARTY,
			FAM_BATTLE_PARTY,
			CLASSIC,
			BEATUP,
			COUPLE_BATTLE_PARTY,
			COMMINGSOON,
			TM_MOTION = 31,
			TM_BUBBLE = 33,
			TM_CLASSIC =39,
			TM_BEATUP = 40,
			NONE = 41
		}

		public enum PvpCategory : int
		{
			ALL,
			Relation,
			Famliy,
			Couple,
			Beginner,
			Experter,
			Master,
			Freshman,
			Tournment = 30,
		}

		public enum RankSeason : int
		{
			week,
			season,
			daily,
			honor,
			all,
		}

		/// <summary>
		/// These names are the markers IdToEnumObtain tests to classify point ids.
		/// </summary>
		public enum RankType : int
		{
			sp,
			bp,
			exp,
			cp,
			fp,
		}
		
		public enum RankWorldTournament : int
		{
			gm_person,
			gm_couple,
			gm_fam,
		}
		
		public enum RankTournament : int
		{
			user_open,
			user_person,
			gm_person,
			gm_couple,
			gm_fam,
		}

		public enum AttendType : int
		{
			none,
			return_user_0 = 1,
			new_user = 2,
			return_user_1 = 3,
		}

		public enum GameMode : int
		{
			NONE,
			PVP_CLEAR,
			PVP_EXIT
		}

		public enum PvpMan : int
		{
			EMPTY,
			MALE,
			FEMALE
		}

		public enum SenarioAvatar : int
		{
			None,
			UserAvatar
		}

		public enum StageState : int
		{
			OnNomarl,
			OffNomarl,
			ClearNomarl,
			OnBoss,
			OffBoss,
			ClearBoss
		}


		/// <summary>
		/// Member names are used as root folders through ToString, so renaming one changes every
		/// icon path built from it.
		/// </summary>
		public enum ICO
		{
			costume,
			acc,
			item,
			emotion,
			emoticon,
			stage,
			vipbenefit,
			gem,
			ticket,
			dancergrade,
			avatarHead,
			rankReward,
			avatarprofile,
			bmQuest,
			store,
			guide,
			actionEmot,
			npc,
			famMark,
			cubeStore,
			coupleGrade,
			coupleRing,
			missionEvent,
			point,
			ebox,
			crown,
			medal,
			coupon,
			reform,
			vehicle,
			magicgacha,
			ringMaterial,
			gradeJump,
		}

		public enum Scenario
		{
			NORMAL,
			ELITE,			//고난이도
			MASTER,			//영구 전용
		}
		/// <summary>
		/// ConvertScenarioShort maps from Scenario by its switch cases, not by int value.
		/// </summary>
		public enum ScenarioShort
		{
			n,
			e,
			m,
		}

		/// <summary>
		/// none is -1, so w starts at 0.
		/// </summary>
		public enum Period : int
		{
			none = -1,
			w, 							//주간상점
			m, 							//월간상점
			i, 							//아이템상점
			q, 							//큐빅상점
			td, 						//tailyday
			oh, 						//오늘의특별한 상점
			th,							//밤의 특별한 상점
			gift_rb_1,					//수줍은 고백
			gift_rb_3,					//전략적 프로포즈
		}

		public enum PeriodQuestCondition : int
		{
			d,
			w,
			m,
			all,
		}

		public enum PermanentQuestCondition : int
		{
			story,
			battle,
			grow,
			friend,
			all,
		}

		public enum RegistType : int
		{
			GM,
			USER,
			PVPLobby,
			PVPFamWar
		}

		public enum EventBoxViewType : int
		{
			Default = 1,
			WeddingCouple = 2,	
		}

		public enum MusicLevel : int
		{
			BASE = 0,
			PVP,
		}
		
		/// <summary>
		/// Sixteen consecutive values from 0x0 to 0xF.
		/// </summary>
		public enum SkinDetailType : int
		{
			KEYNOTE_BG_PREVIEW = 0x0,
			KEYNOTE_BG_MUSICSTATION = 0x1,
			BUBBLE_BG = 0x2,
			BEATUP_BG = 0x3,
			BEATUP_KEYBOX = 0x4,
			BEATUP_KEYBOX2 = 0x5,
			BEATUP_KEYBOX3 = 0x6,
			JUDGEBAR_PREVIEW = 0x7,
			JUDGEBAR_MUSICSTATION = 0x8,
			INPUT_PREVIEW = 0x9,
			INPUT_MUSICSTATION = 0xA,
			JUDGE_PERFECT = 0xB,
			JUDGE_GREATE = 0xC,
			JUDGE_COOL = 0xD,
			JUDGE_BAD = 0xE,
			JUDGE_MISS = 0xF,
		}
		
		/// <summary>
		/// GetAvatarHeadIconPath has no case for crown and returns an empty path for it.
		/// </summary>
		public enum AvatarHeadIcon : int
		{
			couple,
			vip,
			scorebattle,
			coupleRing,
			crown
		}

		/// <summary>
		/// ShowItemPopup checks the names tf, ta and tc, and IdToEnumObtain checks ni.
		/// </summary>
		public enum Ticket
		{
			ta,	//permanent all
			tb,	//blackmarket
			tc,	// co-op
			tf,	// free lock
			ts,
			tg,	// 티켓리롤
			tj,	// memory
			tm,	// magver
			tr,	// beatup all
			tw,	// slpit
			ni,
			tl,
			tp,	// pack
			tt,
			tv, //가변 - VIP_Ticket
		}

		public enum DecoSkinType : int
		{
			ALL,
			KEYNOTE,
			KEYNOTE_BG,
			INPUT,
			JUDGE_BAR,
			JUDGE_EFFECT
		}

		/// <summary>
		/// The numbers are used in reward math: GOLD (2) minus the high type and 5 minus the low
		/// type in GetScoreMarkRewardCP.
		/// </summary>
		public enum ScoreBattleRankType : int
		{
			NONE,
			TOP,
			GOLD,
			SILVER,
			BRONZE
		}

		/// <summary>
		/// Inclusive upper rank for each band in GetScoreRankType.
		/// </summary>
		public enum ScoreBattleRankLimit : int
		{
			NONE,
			TO_TOP,
			TO_GOLD = 10,
			TO_SILVER = 50,
			TO_BRONZE = 100
		}

		/// <summary>
		/// Looked up by name from ScoreBattleRankMode, so the member names must match that enum's
		/// names.
		/// </summary>
		public enum ScoreBattleMarkDefaultCP : int
		{
			EASY = 0,
			NORMAL = 4,
			HARD = 10,
		}

		/// <summary>
		/// HARD 0, NORMAL 1 and EASY 2 index the reward word arrays in GetScoreMarkRewardToString.
		/// </summary>
		public enum ScoreBattleRankMode : int
		{
			NONE = -1,
			HARD,
			NORMAL,
			EASY
		}

		/// <summary>
		/// GetCostumeType parses these letters from characters of a costume id.
		/// </summary>
		public enum PartsCostume : int
		{
			s = -2,	// set: the part a whole set is shown as (BaseCostumeParam.convertParts)
			none = -1,
			w,	//Setting
			x,	//update
			y,	//no display
			z,	//no
			t,	//view thumnail in shop
			f,
			a,
			b,
			c,
			d,
			o,
			e,
			m,
			v,
			n, // Hair 
			r, // Skin
			p, // Couple Decoration [k, h ,i ,j ]
			u, //couple effect
			k, // keynote
			h, // background
 			i, // input
 			j, // judgebar
			g, // judgeEffect
		}

		public enum CheckPage : int
		{
			IDOLSTAR,
			RANKING,
			TOURNAMENT,
			ITEMSHOP,
			VIP_TICKETSHOP,
			WORLD_TOURNAMENT
		}

		/// <summary>
		/// GetCouponType takes the first name whose first letter matches, so the first letters must
		/// stay distinct (c, l, d).
		/// </summary>
		public enum CouponType : int
		{
			COSTUME,
			LUXURY,
			DECO,
		}

		/// <summary>
		/// ConvertToMoney uses mg as its default, and IdToEnumObtain checks en, da and ds by name.
		/// </summary>
		public enum Money : int
		{
			dn,
			rb,
			sc,
			mg,
			fc,
			ct,
			cs,
			en,
			rv,
			da, // 메달 아이템 형식으로 보여질 수 있도록 viewtype 에 medal 지정해놨음, item 으로 구분할 필요 없음
			ds,
			hc,
		}
		#endregion

		/// <summary>
		/// Same values as the first COLOR_GEM_BG entry.
		/// </summary>
		public static readonly Color COLOR_COSTUME_BG = new Color(0.631372f, 0.631372f, 0.631372f);
		/// <summary>
		/// Default id for each deco part: n, r, p, k, h, i, j and g, which are the PartsCostume
		/// members after v except u.
		/// </summary>
		public static readonly Dictionary<PartsCostume,string> DEFAULT_DECO_IDS = new Dictionary<PartsCostume, string>
		{
			{ PartsCostume.n, "ni0000" },
			{ PartsCostume.r, "sb0000" },
			{ PartsCostume.p, "cb0000" },
			{ PartsCostume.k, "kn0000" },
			{ PartsCostume.h, "nb0000" },
			{ PartsCostume.i, "in0000" },
			{ PartsCostume.j, "ju0000" },
			{ PartsCostume.g, "ne0000" },
		};
		/// <summary>
		/// Seven entries, indexed by GetItemBgColor with the key's last digit minus one.
		/// </summary>
		public static readonly Color[] COLOR_GEM_BG = new Color[]
		{
			new Color(0.631372f, 0.631372f, 0.631372f),
			new Color(0.29411766f, 0.9647059f, 0.16470589f),
			new Color(0.27450982f, 0.8f, 1f),
			new Color(0.9529412f, 0.29803923f, 1f),
			new Color(1f, 0.15294118f, 0.07450981f),
			new Color(1f, 0.9647059f, 0.3019608f),
			new Color(1f, 0.32941177f, 0.68235296f),
		};
		/// <summary>
		/// Returned by GetItemBgColor when the key does not end in a digit.
		/// </summary>
		public static readonly Color COLOR_TICKET_BG = new Color(1f, 0.26666668f, 0f);
		/// <summary>
		/// Six entries, the same count as COLOR_VIP_TEXT.
		/// </summary>
		public static readonly Color[] COLOR_VIP_BG = new Color[]
		{
			new Color(1f, 0.80784315f, 0.5882353f),
			new Color(0.5411765f, 0.8352941f, 1f),
			new Color(0.5803922f, 1f, 0.8352941f),
			new Color(1f, 0.5882353f, 0.7882353f),
			new Color(0.8901961f, 0.8901961f, 0.8901961f),
			new Color(0.7921569f, 0.5882353f, 1f),
		};
		public static readonly Color[] COLOR_VIP_TEXT = new Color[]
		{
			new Color(0.41960785f, 0.12156863f, 0.22745098f),
			new Color(0f, 0.37254903f, 0.03529412f),
			new Color(0.9372549f, 0.28627452f, 0f),
			new Color(0f, 0.37254903f, 0.8352941f),
			new Color(0.8392157f, 0.05882353f, 0.40784314f),
			new Color(0.3372549f, 0f, 0.68235296f),
		};
		/// <summary>
		/// 360 minutes is six hours.
		/// </summary>
		public static readonly double FILTER_HIRE_TIME_MINUTE = 360d;
		public static readonly int MAX_AUTO_PLAY_CNT = 20;
		
		/// <summary>
		/// Same text as the Money.en name.
		/// </summary>
		public const string ENERGY = "en";
		public const string NONE = "None";
		/// <summary>
		/// Pads to four digits: 12 gives "l0012".
		/// </summary>
		public const string COUPLE_GRADE_KEY = "l{0:D4}";
		public const string SPECIALRING_THUMB_KEY = "coupleRing{0}_{1}";

		public const string STR_Y = "y";
		public const string STR_N = "n";

		public const int DANCINGHALL_OPEN_LV = 5;
		public const int FAM_OPEN_LV = 5;
		public const int SCOREBATTLE_OPEN_LV = 3;
		public const int PACKAGE_SHOW_LEVEL = 3;
		public const int GARDEN_OPEN_LV = 10;
		public const int CROWN_OPEN_LV = 25;
		public const int CHAT_REPORT_LV = 10;
		public const int Freshman_LV = 10;
		public const int BASE_FIND_BEGINNER_GRADE = 1601;
		public const int COSTUME_OBTAIN_GRADE = 2301;
		
		public const int MAX_NICE_CNT = 999999999;				//Nice 받는 개수 최대 - 9자리
		public const int NICE_COOLTIME_SEC = (6 * 60) * 60;		//Nice 받는 쿨타임 - 6시간
		/// <summary>
		/// Thresholds for GetType_CntStr's unit choice; CNT_G, at one billion, still fits in an
		/// int.
		/// </summary>
		public const int CNT_K = 1000;
		public const int CNT_M = 1000000;						//M
		public const int CNT_G = 1000000000;					//G
	}
}
