/*
 * Serializable row classes for the game's data tables: gems, tutorials, quests, family store and
 * stages, shops, battle parties, couple rings, score battles, events and more. Many tables keep
 * lists as delimited strings, and helper methods here split those strings into typed arrays.
 * Reward-style helpers split parallel type, id and quantity columns on '|' and pair the pieces by
 * index. Most helpers use int.Parse, so a non-numeric piece throws a FormatException instead of
 * being skipped. The battle party classes form a small hierarchy in which each subclass overrides
 * the extra reward and the UI text keys.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace GameLib
{
	[Serializable]
	public partial class GemParam
	{
		public string gem_key;
		public int revalue;
		public string stage_n;
		public string stage_e;
		public string stage_m;
		public int up_value;

		public partial class ObjecticeStage
		{
			public int episode;
			public int stage;
			public UIHelper.Scenario mode;

			/// <summary>
			/// Holds one episode/stage pair together with the scenario mode it was requested for.
			/// </summary>
			public ObjecticeStage(int pEpisode, int pStage, UIHelper.Scenario pMode)
			{
				episode = pEpisode; stage = pStage; mode = pMode;
			}
		}

		/// <summary>
		/// Reads the column named "stage_" plus the converted scenario code. Pairs are separated by
		/// '|' and each pair is "episode,stage". For example, "3,5|4,1" gives two entries, (3,5)
		/// and (4,1), both tagged with pStageMode. An empty or missing column returns null rather
		/// than an empty array.
		/// </summary>
		public ObjecticeStage[] GetObjectiveStageList(UIHelper.Scenario pStageMode)
		{
			string list_str = this.GetValue<string>(string.Format("stage_{0}", UIHelper.ConvertScenario(pStageMode)));
			if (string.IsNullOrEmpty(list_str) == true) return null;
			string[] arr_str = list_str.Split('|');
			var arr_obj = new ObjecticeStage[arr_str.Length];
			for(int i = 0; i < arr_str.Length; ++ i)
			{
				var stage_arr = arr_str[i].Split(',');
				// Only the first two comma pieces are read. A pair with fewer than two pieces, or
				// a non-numeric piece, throws.
				arr_obj[i] = new ObjecticeStage(int.Parse(stage_arr[0]), int.Parse(stage_arr[1]), pStageMode);
			}
			return arr_obj;
		}
	}

	[Serializable]
	public class TutorialParam
	{
		/// <summary>
		/// Values count up from 0 in declaration order. Inserting or reordering names changes the
		/// number each one maps to, which breaks stored numeric values.
		/// </summary>
		public enum DialogueType
		{
			TXT = 0,
			TEXTNFOCUS1,
			TEXTNFOCUS2,
			FOCUS,
			TEXTNFOCUS_NO_TOUCH,
			FOCUS_IN,
			TUTO_STAND_BY,
			TEXTNFOCUS_ARROW,
			TEXTNFOCUS_SPRITENAME,
		}

		public enum FocusType
		{
			NONE = 0,
			RECT,
			CIRCLE,
			RECTNCIRCLE,
			CIRCLENRECT,
			RECTNRECT,
			CIRCLENCIRCLE,
			HEXAGON,
		}

		public enum ArrowType
		{
			NONE = 0,
			UP,
			DOWN,
		}

		public string	   page;
		public string 		description;
		public string 		find_object;
		public int 		order;
		public int     	phase;
		public DialogueType direct_type;
		public FocusType	focus_type;
		public ArrowType    arrow_type;
	}

	[Serializable]
	public partial class BmQuestParam
	{
		public partial class Obtain
		{
			public string rewardType;
			public string rewardID;
			public int rewardQty;

			public Obtain(string pType, string pID, int pQty)
			{
				rewardType = pType; rewardID = pID; rewardQty = pQty;
			}
		}

		public string mission_id;
		public string reward_type;
		public string reward_id;
		public string reward_qty;
		public int mission_no;

		/// <summary>
		/// Splits the three reward columns on '|' and zips them by index. For example, types
		/// "gold|item", ids "g|a1" and quantities "100|2" give (gold,g,100) and (item,a1,2). The
		/// method returns null when the three piece counts differ.
		/// </summary>
		public Obtain[] GetObtainList()
		{
			var arr_types = reward_type.Split('|');
			var arr_ids = reward_id.Split('|');
			var arr_qty = reward_qty.Split('|');
			if (arr_types.Length != arr_qty.Length ||
				arr_ids.Length != arr_qty.Length) return null;
			var obj_arr = new Obtain[arr_types.Length];
			for(int i = 0; i < obj_arr.Length; ++ i)
			{
				obj_arr[i] = new Obtain(arr_types[i], arr_ids[i], int.Parse(arr_qty[i]));
			}
			return obj_arr;
		}
	}

	[Serializable]
	public class BanwordParam
	{
		public string type;
		public string banword;
	}

	[Serializable]
	public class MagicCardObtain
	{
		public string id;
		public UIHelper.PartsCostume parts;
		public int type;
	}

	[Serializable]
	public class FamAttendRewardParam
	{
		public int check_fr;
		public string reward_type;
		public string reward_id;
		public string reward_qty;
	}

	[Serializable]
	public partial class FamStoreParam
	{
		public partial class Obtain
		{
			public string obtainType;
			public string obtainID;
			public int revalue;
			public int storeLv;

			public Obtain(string pType, string pID, int pRevalue)
			{
				obtainType = pType; obtainID = pID; revalue = pRevalue;
			}
		}

		public int store_lv;
		public int store_exp;
		public string obtain_type;
		public string obtain_id;
		public string revalue;

		/// <summary>
		/// Works like the other reward splitters, but a quantity that fails TryParse is skipped
		/// with continue. Its slot stays null, so callers may meet null entries inside the array.
		/// Mismatched piece counts return null.
		/// </summary>
		public Obtain[] GetObtainList()
		{
			var arr_types = obtain_type.Split('|');
			var arr_ids = obtain_id.Split('|');
			var arr_qty = revalue.Split('|');
			if (arr_types.Length != arr_ids.Length || arr_ids.Length != arr_qty.Length) return null;
			var obj_arr = new Obtain[arr_types.Length];
			for(int i = 0; i < obj_arr.Length; ++ i)
			{
				int qty;
				if (int.TryParse(arr_qty[i], out qty) == false) continue;
				obj_arr[i] = new Obtain(arr_types[i], arr_ids[i], qty);
			}
			return obj_arr;	
		}
	}

	[Serializable]
	public class FamMarkParam
	{
		public int mark_lv;
		public int mark_exp;
		public string mark_type;
		public string icon_name;
	}	

	[Serializable]
	public class FamSupportLimitParam
	{
		public int to;
		public int buff_lv;
		public int store_lv;
		public int mark_lv;
	}

	[Serializable]
	public class FamBuffParam
	{
		public int buff_lv;
		public int buff_exp;
	}

	[Serializable]
	public class FamStageParam 
	{
		public int stage;
		public int mode;
		public int bpm_fr;
		public int bpm_to;
		public int gage_count;
		public string map;
		public string npc1sn;
		public string npc2sn;
		public string npc3sn;
		public string npc4sn;
		public string npc5sn;
	}

	[Serializable]
	public class FamEffectBuffParam
	{
		public string buff_form;
		public int buff_lv;
		public int fam_lv;
		public int fam_fcoin;
		public int fam_mpoint;
		public int inc;
	}

	[Serializable]
	public class ItemStoreParam
	{
		public string item_id;
		public string thumb;
		public string revalue_type;
		public int item_type;
		public int revalue;
		public int view;
		public int lvl;
		public int grade;
	}

	[Serializable]
	public class VipTicketShopParam
	{
		public string item_id;
		public string revalue_type;
		public int shop_type;
		public int item_revalue;
		public int revalue;
		public int view;
		public int lvl;
		public int grade;

		/// <summary>
		/// Declaring the copy constructor removes the implicit parameterless one. This explicit
		/// empty constructor keeps plain construction available.
		/// </summary>
		public VipTicketShopParam() {}

		/// <summary>
		/// Copies every field one by one. Strings are immutable, so sharing their references
		/// between the two objects is harmless.
		/// </summary>
		public VipTicketShopParam(VipTicketShopParam pParam) {
			item_id = pParam.item_id;
			revalue_type = pParam.revalue_type;
			shop_type = pParam.shop_type;
			item_revalue = pParam.item_revalue;
			revalue = pParam.revalue;
			view = pParam.view;
			lvl = pParam.lvl;
			grade = pParam.grade;
		}
	}

	[Serializable]
	public class CoupleItemStoreParam
	{
		public string couple_item_id;
		public string couple_item_type;
		public string sell_type;
		public string upgrade_cost_type;

		public string thumb;
		public int sell_value;
		public int upgrade_cost;
	}

	[Serializable]
	public class BattlePartyParam
	{
		public string npc_key;
		public string bpm;
		public int crew_group;
		public int crew; 
		public int grade;
		public int mode;
		public int x_p;
		public int p;
		public int g;
		public int c;
		public int b;
		public int base_reward;
		public float NPCinc;

		/// <summary>
		/// Floors base_reward times the rate chosen by rateIdx. For example, base_reward 150 with a
		/// rate of 0.33 gives 49.5, which floors to 49. rateIdx must be a valid index into the rate
		/// table, or the lookup throws.
		/// </summary>
		protected int GetRewardDen(int rateIdx)
		{
			return Mathf.FloorToInt(this.base_reward * PVPRoomHelper.BT_DEN_RATE[rateIdx]);
		}

		/// <summary>
		/// The base class has no second reward, so it returns 0. The family and couple subclasses
		/// scale their own base value instead.
		/// </summary>
		public virtual int GetRewardOther(int rateIdx) { return 0; }

		/// <summary>
		/// Formats the floored base reward into the UI string for this room type. Subclasses switch
		/// the key and add the second reward.
		/// </summary>
		public virtual string GetRewardText(int rateIdx) { return NetTable.GetUIFormat("battleparty_room_setting_reward_01", GetRewardDen(rateIdx)); }
		public virtual string GetTip { get { return NetTable.GetUITxt("battleparty_room_setting_tip"); } }
	}

	[Serializable]
	public class BattlePartyFamParam : BattlePartyParam
	{
		public int base_fp;

		/// <summary>
		/// Floors base_fp times the "other" rate at the same index used for the base reward.
		/// </summary>
		public override int GetRewardOther(int rateIdx)
		{
			return Mathf.FloorToInt(base_fp * PVPRoomHelper.BT_Other_RATE[rateIdx]);
		}

		public override string GetRewardText(int rateIdx)
		{
			// The format string gets two arguments: the base reward first, then the family reward.
			return NetTable.GetUIFormat("fambattleparty_room_setting_reward_01", GetRewardDen(rateIdx), GetRewardOther(rateIdx));
		}

		public override string GetTip { get { return NetTable.GetUITxt("fambattleparty_room_setting_tip"); } }
    }

	[Serializable]
	public class BattlePartyCoupleParam : BattlePartyParam
	{
		public int base_cp;

		/// <summary>
		/// Floors base_cp times the shared "other" rate table, which mirrors the family variant.
		/// </summary>
		public override int GetRewardOther(int rateIdx)
		{
			return Mathf.FloorToInt(base_cp * PVPRoomHelper.BT_Other_RATE[rateIdx]);
		}

		public override string GetRewardText(int rateIdx)
		{
			return NetTable.GetUIFormat("couplebattleparty_room_setting_reward", GetRewardDen(rateIdx), GetRewardOther(rateIdx));
		}

		public override string GetTip { get { return NetTable.GetUITxt("couplebattleparty_room_setting_tip"); } }
	}

	[Serializable]
	public class CoupleGradeParam
	{
		public string id;
		public int gradeup_cp_exp;
		public int mode;
		public int synchro;
		public int perfect;
		public int score;
		public int den_inc;
		public int exp_inc;
		public int cpbonus_inc;
	}

	[Serializable]
	public class CoupleRingParam
	{
		public string id;
		public string ring_type;
		public string require_grade;
		public string monetary;
		public string thumb;
		public string ring_ui_deco;
		public int price;
		public int base_bonus;
		public int enchant_bonus;

		/// <summary>
		/// ring_ui_deco holds up to three '|' groups, and each group is a comma list of hex
		/// colours. Each group becomes one row of colours. Rows past the number of groups stay
		/// null. An empty column, or any empty group, makes the whole result null.
		/// </summary>
		public Color[][] GetEnchantDecoColors()
		{
			if (string.IsNullOrEmpty(this.ring_ui_deco)) return null;
			var colors = new Color[3][];
			var arr_decos = this.ring_ui_deco.Split('|');
			for(int i = 0; i < arr_decos.Length; ++ i)
			{
				if (string.IsNullOrEmpty(arr_decos[i])) return null;
				var color_list = arr_decos[i].Split(',');
				colors[i] = new Color[color_list.Length];
				for(int j = 0; j < color_list.Length; ++ j)
				{
					colors[i][j] = GameUtil.hexToColor(color_list[j]);
				}
			}
			return colors;
		}
	}

	[Serializable]
	public class CoupleRingEnchantParam
	{
		public int upgrade_no;
		public int ringshield_number;
		public string ring_type;
		public string monetary_type;
		public string require_material;

		/// <summary>
		/// monetary_type gives one currency type per material, separated by ':'. require_material
		/// gives "id:qty" entries separated by ','. For example, types "gold:gem" with materials
		/// "g1:500,m2:3" give (gold,g1,500) and (gem,m2,3). The out value starts as null so every
		/// return path has assigned it.
		/// </summary>
		public List<NetData.ObtainObj> GetEnchantMaterials(out NetData.ObtainObj pRevalueData)
		{
			var arr_types = this.monetary_type.Split(':');
			var arr_material = this.require_material.Split(',');
			pRevalueData = null;
			var arr_obj = new List<NetData.ObtainObj>();
			// If the piece counts differ, an empty list is returned, not null. pRevalueData stays
			// null in that case.
			if (arr_types.Length != arr_material.Length) return arr_obj;
			for(int i = 0; i < arr_material.Length; ++ i)
			{
				var material_arr = arr_material[i].Split(':');
				// Entries that do not split into exactly id and quantity are skipped. Their type
				// slot is still used up because types are matched by index.
				if(material_arr.Length != 2) continue;
				var material_qty = new NetData.ObtainObj();
				material_qty.type = arr_types[i];
				material_qty.id = material_arr[0];
				material_qty.qty_days 	= int.Parse(material_arr[1]);

				// For special rings, the first material is the purchase cost. It goes out through
				// pRevalueData instead of the list, so the list holds only the remaining
				// materials.
				if (this.ring_type.Equals("special") && i == 0)
					pRevalueData = material_qty;
				else
					arr_obj.Add(material_qty);
			}
			return arr_obj;
		}
	}

	[Serializable]
	public class ScoreBattleParam
	{
		public string music;
		public string drop; 
		public string resultscore;
		public string map; 
		public string drop_num; 
		public string drop_den; 
		public int crazyscore; 
		public int grade;
		public int difficulty;

		/// <summary>
		/// Parses the comma-separated score thresholds in their stored order. A non-numeric piece
		/// throws.
		/// </summary>
		public int[] GetRewardArr()
		{
			var arr_strs = resultscore.Split(',');
			var arr_scores = new int[arr_strs.Length];
			for (int i = 0; i < arr_strs.Length; ++i)
			{
				arr_scores[i] = int.Parse(arr_strs[i]);
			}
			return arr_scores;
		}

		/// <summary>
		/// Returns the same thresholds in reverse order. For example, "100,200,300" gives
		/// [300,200,100]. Index i reads piece Length-1-i.
		/// </summary>
		public int[] GetReverseRewardScoreArr()
		{
			var arr_strs = resultscore.Split(',');
			var arr_scores = new int[arr_strs.Length];
			for (int i = 0; i < arr_scores.Length; ++i)
			{
				arr_scores[i] = int.Parse(arr_strs[arr_scores.Length - 1 - i]);
			}
			return arr_scores;
		}

		/// <summary>
		/// Reverses drop_num in the same way but keeps each piece as a string without parsing it.
		/// </summary>
		public string[] GetReverseRewardGemArr()
		{
			var arr_strs = drop_num.Split(',');
			var arr_gems = new string[arr_strs.Length];
			for (int i = 0; i < arr_gems.Length; i++)
			{
				arr_gems[i] = arr_strs[arr_gems.Length - 1 - i];
			}
			return arr_gems;
		}

		/// <summary>
		/// Reverses drop_den and parses each piece, so its order matches the other reversed arrays
		/// index for index.
		/// </summary>
		public int[] GetReverseRewardDenArr()
		{
			var arr_strs = drop_den.Split(',');
			var arr_dens = new int[arr_strs.Length];
			for (int i = 0; i < arr_dens.Length; ++i)
			{
				arr_dens[i] = int.Parse(arr_strs[arr_dens.Length - 1 - i]);
			}
			return arr_dens;
		}
	}

	[Serializable]
	public class GuideMissionParam
	{
		public int 		num;
		public string 	mission_id;
		public string 	reward_type;
		public string 	reward_id;
		public int 		reward_qty;
		public string 	find_type;
	}

	[Serializable]
	public class FashionistasParam
	{
		public int vote_no;
		public int reward_qty;
		public string rewar_type;
		public string reward_id;
	}

	[Serializable]
	public class MissionEventParam
	{
		public string group_id;
		public string mission_id;
		public string reward_type;
		public string reward_id;
		public string reward_qty;
		public int mission_no;
		public int icon;
		public int thumb;

		/// <summary>
		/// Passes the three raw reward columns to the shared table parser unchanged.
		/// </summary>
		public NetData.ObtainObj[] GetObtainList()
		{
			return NetTable.GetObtainArrayList(reward_type, reward_id, reward_qty);
		}
	}

	[Serializable]
	public partial class GrowthPackageItemParam
	{
		public partial class Obtain
		{
			public string rewardType;
			public string rewardID;
			public int rewardQty;

			public Obtain(string pType, string pID, int pQty)
			{
				rewardType = pType; rewardID = pID; rewardQty = pQty;
			}
		}

		public string pakege_id;
		public string reward_type;
		public string reward_id;
		public string reward_qty;
		public int qualification;

		/// <summary>
		/// Splits on '|' and zips by index, returning null when the piece counts differ. Unlike the
		/// family store helper, a bad quantity throws here instead of leaving a null slot.
		/// </summary>
		public Obtain[] GetObtainList()
		{
			var arr_types = reward_type.Split('|');
			var arr_ids = reward_id.Split('|');
			var arr_qty = reward_qty.Split('|');
			if (arr_types.Length != arr_ids.Length || arr_ids.Length != arr_qty.Length) return null;
			var obj_arr = new Obtain[arr_types.Length];
			for(int i = 0; i < obj_arr.Length; ++ i)
			{
				obj_arr[i] = new Obtain(arr_types[i], arr_ids[i], int.Parse(arr_qty[i]));
			}
			return obj_arr;
		}
	}

	[Serializable]
	public class GardenItemParam
	{
		public string item_id;
		public string imgName;
		public string revalue_type;
		public string couple_grade;
		public string sell_revalue_type;
		public string n_badge;
		public string e_badge;
		public string n_fr_dt;
		public string n_to_dt;
		public string e_fr_dt;
		public string e_to_dt;
		public int buyable;
		public int sizeX;
		public int sizeY;
		public int objectType;
		public int revalue;
		public int skill;
		public int sell_revalue;
	}

	[Serializable]
	public class NewMarkParam
	{
		public string btns;
		public int mark_num;
	}

	[Serializable]
	public class HackToolName
	{
		public string package_name;
	}

	[Serializable]
	public class EventBoxParam
	{
		public string eventbox_id;
		public string eventbox_type;
		public string reward_type;
		public string reward_id;
		public string reward_qty;
		public string thumb;
		public UIHelper.EventBoxViewType view;

		/// <summary>
		/// Delegates to the same shared parser used by the mission event rows, with this row's
		/// reward columns.
		/// </summary>
		public NetData.ObtainObj[] GetObtainList()
		{
			return NetTable.GetObtainArrayList(reward_type, reward_id, reward_qty);
		}
	}
	
}
