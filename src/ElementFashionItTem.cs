/*
 * Builds the shop entries for a fashion item list and hands them to a scrolling grid. Each input
 * ID is either numeric, naming a set, or a costume ID. InitData converts the IDs and keeps the
 * result in itTemList, which the grid displays.
 */
using GameLib;
using System.Collections.Generic;

public class ElementFashionItTem : BaseElementFashion
{
    public delegate void OnBuyItemCallback(ShopHelper.CostumeShopParam pParam);

    public ExtendScrollFashionItTem grid;
    private List<ShopHelper.CostumeShopParam> itTemList = new List<ShopHelper.CostumeShopParam>();

    public override void OnEnter()
    {
        gameObject.SetActive(true);
    }

    public override void OnLeave()
    {
        gameObject.SetActive(false);
    }

    /// <summary>
    /// With a null argument, the previous itTemList is kept and shown again.
    /// </summary>
    public void InitData(List<string> pItTemList = null)
    {
        if (pItTemList != null)
        {
            InitItTemList(pItTemList);
        }   
        this.grid.SetCondition(itTemList);
    }

    /// <summary>
    /// Null and empty IDs are dropped first. IDs that resolve to no costume are skipped, so the
    /// grid can show fewer entries than the input.
    /// </summary>
    private void InitItTemList(List<string> pItTemList)
    {
        List<string> realItTemList = new List<string>();
        for (int i = 0; i < pItTemList.Count; i++)
        {
            if (!string.IsNullOrEmpty(pItTemList[i]))
            {
                realItTemList.Add(pItTemList[i]);
            }
        }

        this.itTemList.Clear();
        for (int i = 0; i < realItTemList.Count; i++)
        {
            ShopHelper.CostumeShopParam shopParam = null;
            UIHelper.PartsCostume costumType = UIHelper.GetCostumeType(realItTemList[i]);
            int setode = 0;
            BaseCostumeParam costumeParam = null;
            // A numeric ID such as "12" names a set. The first set entry with revalue above 0
            // stands for it, and a set with no such entry is skipped. Other IDs are looked up by
            // the costume type derived from the ID itself.
            if (int.TryParse(realItTemList[i], out setode))
            {
                var setItemList = ShopHelper.GetSetItemList(setode);
                if (setItemList != null && setItemList.Count > 0)
                {
                    for (int j = 0; j < setItemList.Count; j++)
                    {
                        if (setItemList[j].revalue > 0)
                        {
                            costumeParam = setItemList[j];
                            break;
                        }
                    }
                }
            }
            else
            {
                costumeParam = BaseCostumeParam.GetCostumeParam(costumType, realItTemList[i]);
            }
            if (costumeParam != null)
            {
                shopParam = new ShopHelper.CostumeShopParam(costumeParam, true);
            }
            if (shopParam != null)
            {
                this.itTemList.Add(shopParam);
            }
        }
    }
}
