/*
 * Holds references for a magic gacha overlay: next, confirm, one-more and skip buttons, effect
 * parent, result panel and fader.
 */
using UnityEngine;
using UnityEngine.UI;

public class OverlapMagicGacha : MonoBehaviour
{
    public Button btnNext;
    public Button btnConfirm;
    public Button btnOneMore;
    public Button btnSkip;

    public GameObject objEftParent;
    public GameObject objResultUI;
    public Image imgFader;
    public Image imgResultDay;
}
