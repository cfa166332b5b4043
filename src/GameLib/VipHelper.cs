/*
 * Looks up VIP level data in NetTable.vipCondition, whose keys are "vip_N", and builds the names
 * and asset paths shown for a level. The slot and colour lookups scan the table in its enumeration
 * order and return the N of the first entry whose allowance reaches the requested amount, or -1 if
 * none does. MaxVipLv caches the top level, and the max-slot and required-experience lookups build
 * their keys from it.
 */
using System.Collections.Generic;

namespace GameLib
{
  public static class VipHelper
  {
    public static readonly string VIP_KEY = "vip_{0}";
    /// <summary>
    /// d2 pads to two digits, so level 5 gives level_image_05.
    /// </summary>
    public static readonly string VIP_BENEFIT_KEY = "level_image_{0:d2}";
    public static readonly int VIP_EFF_MIN_LVL = 15;

    public static readonly int VVIP_OPEN_LVL = 21;

    public static int GetMacroSlotVipLv(int slotNum)
    {
      foreach (KeyValuePair<string, VipParam> data in NetTable.vipCondition)
      {
        if (data.Value.macro_slot >= slotNum)
        {
          string[] keyData = data.Key.Split('_');
          // The level is the number after the underscore, so key vip_7 gives 7.
          return int.Parse(keyData[1]);
        }
      }

      return -1;
    }

    public static int GetCoordiSlotVipLv(int slotNum)
    {
      foreach (KeyValuePair<string, VipParam> data in NetTable.vipCondition)
      {
        if (data.Value.cody_slot >= slotNum)
        {
          string[] keyData = data.Key.Split('_');
          return int.Parse(keyData[1]);
        }
      }

      return -1;
    }

    public static int GetNickColorVipLv(int colorIdx)
    {
      // The index is zero-based while nick_color counts colours, so index 0 needs an entry with at
      // least 1.
      colorIdx++;

      foreach (KeyValuePair<string, VipParam> data in NetTable.vipCondition)
      {
        if (data.Value.nick_color >= colorIdx)
        {
          string[] keyData = data.Key.Split('_');
          return int.Parse(keyData[1]);
        }
      }

      return -1;
    }
    
    private static int maxVipLv = -1;
    public static int MaxVipLv()
    {
      // Cached on first call, so the level count is fixed by the table as it was then loaded.
      // Levels start at vip_0, so the top one is the count less one.
      if (maxVipLv == -1)
        maxVipLv = NetTable.vipCondition.Count - 1;

      return maxVipLv;
    }

    public static int MaxCoordiSlotCount()
    {
      int lv = MaxVipLv();
      string key = string.Format(VIP_KEY, lv);
      if (!NetTable.vipCondition.ContainsKey(key))
        return -1;

      return NetTable.vipCondition[key].cody_slot;
    }

    public static int GetRequireVipExp(int level)
    {
      bool isMaxVip = MaxVipLv() == level;
      // Returns the experience needed to reach the next level, so level 3 reads vip_4; the top
      // level has no next entry, so its own row is read.
      string key = string.Format(VIP_KEY, isMaxVip ? level : level + 1);
      return NetTable.vipCondition[key].require;
    }

    public static string GetVipBenefitPath(int level)
    {
      string iconName = string.Format(VIP_BENEFIT_KEY, level);
      return string.Format("{0}/{1}", UIHelper.ICO.vipbenefit.ToString(), iconName);
    }

    public static string GetVipEffectName(int pLevel)
    {
      pLevel -= VIP_EFF_MIN_LVL;
      // Effects start at level 15 and change every two levels: 15 and 16 give eff_vip_circle_01,
      // and 17 gives 02.
      return string.Format("eff_vip_circle_{0:D2}", pLevel / 2 + 1);
    }

    public static string GetVipName(int pLevel)
    {
      return NetTable.GetUITxt(string.Format("vip_name_{0}", pLevel >= VVIP_OPEN_LVL ? 2 : 1));
    }

    public static int GetVipNameIdx(int pLevel)
    {
      // From level 21 the numbering restarts under the second name, so 21 gives 1 and 22 gives 2;
      // lower levels keep their own number.
      return pLevel >= VVIP_OPEN_LVL ? pLevel - VVIP_OPEN_LVL + 1 : pLevel;
    }
  }
}
