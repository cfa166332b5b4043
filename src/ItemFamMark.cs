/*
 * Shows one entry of the fam mark level list: background tint, level text, icon, and a description
 * chosen by mark type. Both icon name and type are read as the text before the first '|'. An empty
 * icon name hides the image, and the pt type enlarges the icon to 1.3 while every other type
 * resets it to 1.
 */
using UnityEngine;
using UnityEngine.UI;

public class ItemFamMark : ScrollItem {
    public Text txtLv;
    public Text txtDesc;
    public Image imgBg;
    public Image imgMark;

	public void OnUpdate(Color pColor, GameLib.FamMarkParam pMarkParam) {
        imgBg.color = pColor;

        txtLv.text = string.Format(GameLib.NetTable.GetUITxt("common_level"), pMarkParam.mark_lv);

        string iconName = GetIconName(pMarkParam.icon_name);
        bool hasIcon = !string.IsNullOrEmpty(iconName);

        imgMark.gameObject.SetActive(hasIcon);

        if (hasIcon)
        {
            string path = GameLib.UIHelper.GetIconPath(GameLib.UIHelper.ICO.famMark, iconName);
            imgMark.sprite = GameLib.ResourceManager.LoadSpriteICO(path);
        }

        string markType = GetIconType(pMarkParam.mark_type);

        // Compared with the enum member names, so mark_type must begin with the exact name; "pt|x"
        // yields "pt" and takes this branch.
        if (markType.Equals(GameLib.FamHelper.MarkType.pt.ToString()))
        {
            txtDesc.text = GameLib.NetTable.GetUITxt("fam_Support_mark_info_list_01");
            imgMark.transform.localScale = new Vector3(1.3f, 1.3f, 1.3f);
        }
        else if (markType.Equals(GameLib.FamHelper.MarkType.ac.ToString()))
        {
            txtDesc.text = GameLib.NetTable.GetUITxt("fam_Support_mark_info_list_03");
            imgMark.transform.localScale = Vector3.one;
        }
        else if (markType.Equals(GameLib.FamHelper.MarkType.bg.ToString()))
        {
            txtDesc.text = GameLib.NetTable.GetUITxt("fam_Support_mark_info_list_02");
            imgMark.transform.localScale = Vector3.one;
        }
        else {
            // An unknown type also resets the scale to one, so a previous row's 1.3 scale is not kept.
            txtDesc.text = string.Empty;
            imgMark.transform.localScale = Vector3.one;
        }
    }

    /// <summary>
    /// Split always yields at least one element, so index 0 exists: "abc|def" gives "abc", and a
    /// string with no '|' is returned whole.
    /// </summary>
    private string GetIconName(string pMarkName)
    {
        if (string.IsNullOrEmpty(pMarkName))
            return string.Empty;

        string[] strArray = pMarkName.Split('|');
        return strArray[0];
    }

    /// <summary>
    /// Same rule as GetIconName; an empty type returns empty, matches no enum name and lands in the
    /// final else.
    /// </summary>
    private string GetIconType(string pMarkType)
    {
        if (string.IsNullOrEmpty(pMarkType))
            return string.Empty;

        string[] strArray = pMarkType.Split('|');
        return strArray[0];
    }
}
