/*
 * Scroll list item with editor-assigned text fields for bonus number and description.
 */
using UnityEngine;
using UnityEngine.UI;

using GameLib;
public class ItemBonusesSlot : ScrollItem
{
    #region Editor

    public Text bonusNum;
    public Text bonusDesc;

    #endregion
}
