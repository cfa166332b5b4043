/*
 * Fills one crown stat row: the description comes from the current level's entry at pIdx, or the
 * next level's when there is no current one, and the stat text is built from both.
 */
using GameLib;
using UnityEngine;
using UnityEngine.UI;

public class ElementCrownBar : MonoBehaviour
{
    [SerializeField] Text txtDesc;
    [SerializeField] Text txtStatNum;

    public void OnUpdate(CrownMainParam pCur, int pIdx)
    {
        OnUpdate(pCur, null, pIdx);
    }

    public void OnUpdate(CrownMainParam pCur, CrownMainParam pNext, int pIdx)
    {
        // Needs pCur or pNext to be non-null, since a null pNext is indexed directly when pCur is
        // null.
        txtDesc.text = CrownHelper.GetSkillInfoText(pCur != null ? pCur[pIdx] : pNext[pIdx]);
        var descSize = txtDesc.rectTransform.sizeDelta;
        txtDesc.rectTransform.sizeDelta = descSize.SetX(300);
        txtStatNum.text = CrownHelper.GetStatInfo(pCur?[pIdx], pNext?[pIdx]);
    }
}
