/*
 * Popup showing a reward guide text formatted with a theme name; the close button is rewired each
 * time it opens.
 */
using GameLib;
using UnityEngine;
using UnityEngine.UI;

public class PopFashionRewardInfo : UIBasePopup
{
    public Text txtDesc1;
    public Button btnClose;

    string strPreTheme = string.Empty;

    public override void OnEnter()
    {
        btnClose.onClick.RemoveAllListeners();
        btnClose.onClick.AddListener(SingletonWithMono<PopupManager>.Instance.ClosePopup);
    }

    public void InitData(string pStrTheme = null)
    {
        // The theme is stored only on the first call; later calls reuse it, and a null or empty
        // argument becomes "-".
        if (string.IsNullOrEmpty(strPreTheme))
        {
            if (string.IsNullOrEmpty(pStrTheme))
                pStrTheme = "-";

            strPreTheme = pStrTheme;
        }

        txtDesc1.text = string.Format(NetTable.GetUITxt("fashionista_rewardpop_guide_00"), strPreTheme);
    }
}
