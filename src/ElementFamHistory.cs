/*
 * Hands a fam history list to its scroll grid for display.
 */
using System.Collections.Generic;
using UnityEngine.EventSystems;
using static GameLib.NetData;

public class ElementFamHistory : UIBehaviour
{
    public ExtendScrollFamHistory grid;

    public void InitData(List<FamHistory> pList)
    {
        grid.SetCondition(pList);
    }
}
