/*
 * Shows a couple badge on an avatar canvas: it turns on the enchant effect that matches the level,
 * moves the badge to the requested height, and loads an icon chosen from the ring ID or, without
 * one, the couple value.
 */
using UnityEngine;
using UnityEngine.UI;
using GameLib;

public class AvatarCanvasCouple : MonoBehaviour
{
    public Image imgCouple;
    public GameObject objEffEnchant1;
    public GameObject objEffEnchant2;

    public void Show(int pCouple, string pCoupleRingID, string pCoupleRingType, int pEnchant, float pPosY)
    {
        // Enchant ranges: below 5 shows no effect, 5 to 9 shows the first effect, and 10 or more
        // shows only the second.
        objEffEnchant1.SetActive(pEnchant >= 5 && pEnchant < 10);
        objEffEnchant2.SetActive(pEnchant >= 10);

        RectTransform rt = gameObject.GetComponent<RectTransform>();
        Vector2 changeRtPos = gameObject.GetComponent<RectTransform>().anchoredPosition;
        rt.anchoredPosition = new Vector2(changeRtPos.x, pPosY);

        gameObject.SetActive(true);

        var strIconRingID = pCoupleRingID;
        if (pCoupleRingType.Equals("special"))
        {
            var arrSpecialRingID = pCoupleRingID.Split('_');
            // Special rings use the part after the first underscore plus the enchant level, so
            // "ring_7" with enchant 3 becomes "coupleRing7_3"; an ID without an underscore gives
            // "coupleRing_3".
            strIconRingID = string.Format("coupleRing{0}_{1}", arrSpecialRingID.Length < 2 ? string.Empty : arrSpecialRingID[1], pEnchant);
        }

        // An empty ring ID falls back to the couple head icon keyed by pCouple, and the computed
        // ring icon name goes unused.
        imgCouple.sprite = ResourceManager.LoadSpriteICO(string.IsNullOrEmpty(pCoupleRingID) ? UIHelper.GetAvatarHeadIconPath(UIHelper.AvatarHeadIcon.couple, pCouple, string.Empty) : UIHelper.GetIconPath(UIHelper.ICO.avatarHead, strIconRingID));
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }

}
