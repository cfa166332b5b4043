/*
 * Holds inspector-assigned references for a couple ring overlay: help and guide buttons, info and
 * enchant panels, enchant result texts and images, skip, confirm and end buttons, couple marks and
 * a blocker. It has no logic, and other code drives these fields.
 */
using UnityEngine;
using UnityEngine.UI;

public class OverlapCouple : MonoBehaviour
{
    public Button btnHelp;
    public Button btnCoupleGuide;
    public RectTransform rectfBtnHelp;

    public GameObject objOverlapInfo;
    public GameObject objOverlapCoupleBtns;
    public GameObject objOverlapEnchant;
    public GameObject objEnchantFail;
    public GameObject objSUpgradeMent;
    public GameObject objSUpgradeDesc;

    public Image imgRing;
    public Image imgExplode;
    public Text txtEnchantResult;
    public Text txtRingEnchant;

    public Button btnSkip;
    public Button btnConfirm;

    public GameObject coupleMarkOn;
    public GameObject coupleMarkOff;
    public Button btnCoupleEnd;
    public GameObject prevent;
}
