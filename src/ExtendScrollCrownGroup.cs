/*
 * Groups one crown type's entries into scroll rows keyed by crown image and required user level,
 * and picks the row that starts selected. Each bound row gets its group and the stat scroll, and
 * the selection goes to a single binding only.
 */
using GameLib;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class ExtendScrollCrownGroup : ScrollLimitedController
{
    Dictionary<KeyValuePair<string, int>, List<CrownMainParam>> dataDic;
    ExtendScrollCrownStatInfo statScroll;

    int? selectIdx;
    
    public void OnInit(CrownHelper.CrownType pType, ExtendScrollCrownStatInfo pStatScroll)
    {
        var crownDic = NetTable.crownDic[pType];
        var crownMatarialDic = NetTable.crownMatarialDic[pType];
        var item = NetManager.user.GetCrownData(pType);
        statScroll = pStatScroll;

        // Matches each crown level to the material whose level_step is level*100+1 (level 3 →
        // 301). A level with no match takes the material with the highest userlevel.
        var pItems = from info in crownDic.Values
            join mat in crownMatarialDic.Values on info.level * 100 + 1 equals mat.level_step into temp
            from a in temp.DefaultIfEmpty(crownMatarialDic.Values.OrderByDescending(x => x.userlevel).First())
            orderby info.level
            select new { info = info, userlevel = a.userlevel };

        // With no owned crown, row 0 is selected. Otherwise selectIdx goes up by one for each new
        // group until a group's image matches the owned one: groups A, B and C with B owned end at
        // 1.
        bool check = item == null;
        selectIdx = check ? 0 : -1;

        dataDic = new Dictionary<KeyValuePair<string, int>, List<CrownMainParam>>();
        foreach (var data in pItems)
        {
            var kv = new KeyValuePair<string, int>(data.info.crown_Image, data.userlevel);

            if (!dataDic.CheckKey(kv))
            {
                dataDic.Add(kv, new List<CrownMainParam>());

                if (!check)
                {
                    check = data.info.crown_Image.Equals(item.crown_Image);
                    selectIdx += 1;
                }
            }

            dataDic[kv].Add(data.info);
        }

        gridMaxAmount = dataDic.Count;
        if (!isCompleteGridLoad)
            base.Init(selectIdx.Value);
        else
            UpdateItems();
    }

    protected override void OnDisable()
    {
        dataDic.Clear();
        dataDic = null;
    }
    
    protected override void OnUpdateItemControll(int itemIdx, GameObject obj)
    {
        var slot = obj.GetComponentInChildren<ItemCrownGroupSlot>();
        slot.Index = itemIdx;

        var viewInfo = dataDic.ElementAt(itemIdx);

        var isOn = selectIdx != null && selectIdx == itemIdx;
        slot.OnInit(viewInfo.Key, viewInfo.Value, statScroll, isOn);

        // Cleared after first use, so later bindings of this row don't force its toggle on again.
        if(isOn)
            selectIdx = null;
    }
}
