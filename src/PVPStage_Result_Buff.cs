/*
 * Shows the result screen's buff panel, which appears only when at least one of five bonuses
 * (experience, DEN, CP, jewel, BP) is nonzero. Each positive bonus gets a "+N%" label with a
 * punch-scale tween. A DEN or CP value of IGNORE_VAL shows that buff's ignore object instead.
 */
using UnityEngine;
using UnityEngine.UI;

public class PVPStage_Result_Buff : MonoBehaviour
{
    private static readonly int IGNORE_VAL = -1;

    public GameObject ignoreDenBuff;
    public GameObject ignoreCpBuff;
    public GameObject[] buffObjs;

    public void Show(int pBuffExp, int pBuffDen, int pBuffCP, int pBuffJewel, int pBuffBP)
    {
        // Order must match the BUFF_KIND values that ShowBuffs compares indices against.
        int[] buffs = new int[] { pBuffExp, pBuffDen, pBuffCP, pBuffJewel, pBuffBP };
        bool isShged = false;
        for (int i = 0; i < buffs.Length; ++i)
        {
            // IGNORE_VAL (-1) counts as nonzero, so a single ignored buff still shows the panel.
            if (buffs[i] != 0)
            {
                isShged = true;
            }
        }

        gameObject.SetActive(isShged);

        if (isShged == true)
        {
            ShowBuffs(buffs);
        }
    }

    private void ShowBuffs(int[] pBuffs)
    {
        for (int i = 0; i < pBuffs.Length; ++i)
        {
            if (i == (int)PVPStage_Result.BUFF_KIND.DEN && SetIgnoreBuff(pBuffs, i, ignoreDenBuff) == true)
            {
                continue;
            }
            if (i == (int)PVPStage_Result.BUFF_KIND.CP && SetIgnoreBuff(pBuffs, i, ignoreCpBuff) == true)
            {
                continue;
            }

            // Negative values other than IGNORE_VAL also hide the object.
            buffObjs[i].SetActive(0 < pBuffs[i]);
            buffObjs[i].GetComponentInChildren<Text>(true).text = string.Format("+{0:d}%", pBuffs[i]);   // a zero bonus's object was just hidden
            LeanTween.scale(buffObjs[i], Vector3.one, 1.0f).setEase(LeanTweenType.punch);
        }
    }

    /// <summary>
    /// Always hides the buff object and returns true only for IGNORE_VAL; on false the caller
    /// re-activates it from the value.
    /// </summary>
    private bool SetIgnoreBuff(int[] pBuffs, int pIdx, GameObject pIgnoreBtn)
    {
        bool isIgnored = pBuffs[pIdx] == IGNORE_VAL;

        if (pIgnoreBtn != null)
        {
            pIgnoreBtn.SetActive(isIgnored);
        }
        buffObjs[pIdx].SetActive(false);

        return isIgnored;
    }
}
