/*
 * Holds references for a crown upgrade overlay: old and new crown images, hide button, lock
 * objects and objUpOn.
 */
using UnityEngine;
using UnityEngine.UI;

public class OverlapCrown : MonoBehaviour
{
    public Image imgUpgradeBaseCrown;
    public Image imgUpgradeNewCrown;
    public Button btnUpgradeHide;
    public GameObject objUpgradeNext;
    public GameObject objPageLock;
    public GameObject[] objUpOn;
}
