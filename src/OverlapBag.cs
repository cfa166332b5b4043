/*
 * Holds inspector-assigned references for a bag grade and advance overlay: buttons, cost and
 * advance texts, a blocker, animations, effect slots and gem reward slots. It has no behaviour of
 * its own.
 */
using UnityEngine;
using UnityEngine.UI;

public class OverlapBag : MonoBehaviour
{
    public Button btnGrade;
    public Button btnAdvance;
    public Image imgGrade;
    public Image imgExplosionBg;
    public Text txtCost;
    public Text txtAdvance;
    public GameObject objPrevent;
    public GameObject objAnimation;
    public GameObject objAlertAdv;
    public Animation advanceAnimation;
    public Animation explosionAni;

    public GameObject[] objEftSlots;
    public GameObject[] objEftGems;

    public RewardBase[] gemBases;
}
