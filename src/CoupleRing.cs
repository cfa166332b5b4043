/*
 * Displays one couple ring. It looks up the ring's table entry by ID, loads its icon, writes the
 * enchant level and shows one of two enchant effect objects by level band. A separate pair of
 * calls records which effect object matches a level and later toggles just that object.
 */
using UnityEngine;
using UnityEngine.UI;

public class CoupleRing : MonoBehaviour
{
    #region INSPECTOR
    public Text txtEnchant;
    public Image imgBg;
    public Image imgRing;
    public GameObject objEnchant_1;
    public GameObject objEnchant_2;
    #endregion

    #region PRIVATE
    public static readonly int EFF_ENCHANT_LVL_1 = 5;
    private static readonly int EFF_ENCHANT_LVL_2 = 10;
    public GameObject objNowEnchant;
    #endregion

    #region PUBLIC_METHOD
    public void InitData(bool pEnableBg, string pID, int pEnchant)
    {
        GameLib.CoupleRingParam param;

        if (imgBg) imgBg.enabled = pEnableBg;

        objEnchant_1.SetActive(false);
        objEnchant_2.SetActive(false);

        param = GameLib.NetTable.GetCoupleRingParam(pID);

        // An unknown ID hides the ring and clears the text; both effect objects stay off from the
        // reset above.
        if (param == null)
        {
            imgRing.gameObject.SetActive(false);

            if (txtEnchant)
                txtEnchant.text = string.Empty;

            return;
        }

        string thumbName = param.thumb;

        if (param.ring_type.Equals("special"))
        {
            // For special rings the icon name is built from the second underscore-separated part
            // of the ID plus the enchant level, using an empty part if the ID has no underscore.
            var split = param.id.Split('_');
            thumbName = string.Format(MainUICouple.SPECIALRING_THUMB_KEY, (split.Length < 2 ? string.Empty : split[1]), pEnchant);
        }
        imgRing.sprite = GameLib.ResourceManager.LoadSpriteICO(GameLib.UIHelper.GetIconPath(GameLib.UIHelper.ICO.coupleRing, thumbName));

        if (txtEnchant != null)
        {
            txtEnchant.text = (pEnchant >= 0) ? string.Format(GameLib.NetTable.GetUITxt("common_number2"), pEnchant) : string.Empty;
        }

        imgRing.gameObject.SetActive(true);
        objEnchant_1.SetActive(pEnchant >= EFF_ENCHANT_LVL_1 && pEnchant < EFF_ENCHANT_LVL_2);
        objEnchant_2.SetActive(pEnchant >= EFF_ENCHANT_LVL_2);
    }

    public void SetNowEnchant(int pEnchant)
    {
        // Example: 4 gives null, so UpdateEnchantEffectActive does nothing; 7 gives the first
        // effect and 12 the second.
        objNowEnchant = pEnchant < EFF_ENCHANT_LVL_1 ? null :
            pEnchant < EFF_ENCHANT_LVL_2 ? objEnchant_1 : objEnchant_2;
    }

    public void UpdateEnchantEffectActive(bool pIsActive)
    {
        if (objNowEnchant != null)
            objNowEnchant.SetActive(pIsActive);
    }
    #endregion
}
