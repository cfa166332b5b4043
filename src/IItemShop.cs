using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Declares tab handling for a shop view: picking a tab by button and index, and reading the
/// current tab, the type count and a tip key.
/// </summary>
public interface IItemShop
{
    bool CheckTab(Button pBtn, int pIdx, System.Action pUpdateTabAction);
    int GetTabIdx();
    int GetTabIdx(int pIdx);
    int GetTypeCnt();
    string GetTipKey();
    bool IsNowTab(int pIdx);
}
