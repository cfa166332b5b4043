/*
 * Fills three text fields with the original, bonus and summed ruby amounts, each formatted through
 * the same myinfo_payment UI text.
 */
using UnityEngine;
using GameLib;
using UnityEngine.UI;

public class BonusPaymentHolder : MonoBehaviour {
    public Text txtOrg;
    public Text txtBonus;
    public Text txtTotal;

    public void UpdateHolder(int pOrgRuby, int pBonusRuby)
    {
        this.txtOrg.text = string.Format(NetTable.GetUITxt("myinfo_payment"), pOrgRuby);

        this.txtBonus.text = string.Format(NetTable.GetUITxt("myinfo_payment"), pBonusRuby);

        // The total is computed here as the sum of both arguments rather than passed in.
        this.txtTotal.text = string.Format(NetTable.GetUITxt("myinfo_payment"), (pOrgRuby + pBonusRuby));
    }

}
