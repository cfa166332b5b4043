/*
 * Fills one row of the couple grade list from a CoupleGradeParam: the grade icon is loaded by the
 * grade id, three benefit texts are formatted from localized templates, and the background turns
 * purple for the viewer's own grade and teal for any other.
 */
using UnityEngine;
using UnityEngine.UI;
using GameLib;

public class ItemCoupleGradeSlot : ScrollItem
{
    public Image imgBg;
    public Image imgGrade;
    public Text[] txtBenefit;

    private static readonly Color colorMyGrade = new Color(0.400f, 0.176f, 0.569f);
    private static readonly Color colorOtherGrade = new Color(0f, 0.455f, 0.420f);

    public void OnUpdate(CoupleGradeParam pParam, bool pIsMyGrade)
    {
        string path;

        path = UIHelper.GetIconPath(UIHelper.ICO.coupleGrade, pParam.id);
        imgGrade.sprite = ResourceManager.LoadSpriteICO(path);

        txtBenefit[0].text = string.Format(NetTable.GetUITxt("story_play_score"), pParam.den_inc);
        txtBenefit[1].text = string.Format(NetTable.GetUITxt("story_play_score"), pParam.exp_inc);
        txtBenefit[2].text = string.Format(NetTable.GetUITxt("common_number2"), pParam.cpbonus_inc);

        imgBg.color = pIsMyGrade ? colorMyGrade : colorOtherGrade;
    }
}
