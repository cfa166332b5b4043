using System.Collections.Generic;
using GameLib;
using UnityEngine;

/// <summary>
/// 대화 꾸미이(접대어) 리스트
/// </summary>
public class ExtendScrollNice : ScrollLimitedController
{
	#region [Private]
	private MainUIDecoShop shop;
    private List<KeyValuePair<string,string>> niceDecoList = new List<KeyValuePair<string, string>>();
    #endregion
	#region [Public_Method]		
    /// <summary>
    /// 대화 꾸미이(접대어) 상점 스킨  초기화 (최초 한번 함)
    /// </summary>
    /// <param name="pItemList"></param> <!--보유하고 있는 소지품 리스트-->
    /// <param name="pShop"></param> <!--창 정보-->
	public void Initialized(List<string> pItemList, MainUIDecoShop pShop)
	{
        niceDecoList.Clear();
        for (int i = 0; i < pItemList.Count; i++)
        {
            // Entries are read as "key:value", and an entry with no colon throws on split[1].
            var split = pItemList[i].Split(':');
            // Entries whose value is "0" are skipped, so they never take up a slot.
            if (split[1].Equals("0"))
                continue;
            niceDecoList.Add(new KeyValuePair<string, string>(split[0], split[1]));
        }
        
		this.shop = pShop;
        this.gridMaxAmount = niceDecoList.Count;
    }

    /// <summary>
    /// 대화 꾸미이(접대어) 상점 스킨 Active
    /// </summary>
    public void Active()
    {

        if (!isCompleteGridLoad)
        {
            Init(true);
        }
        else
        {
            UpdateItems();
        }
    }
    #endregion		

    #region [Protected_Method]		
    protected override void OnUpdateItemControll(int itemIdx, GameObject obj)
    {
        var item = obj.GetComponentInChildren<ItemNiceDecoSlot>();
		// The slot component may sit on a child object and the index may exceed a list changed
		// since the grid was sized, so both cases skip the item.
		if (item == null || niceDecoList.Count <= itemIdx)
			return;

        item.Init(niceDecoList[itemIdx], shop);
    }
	#endregion
}
