/*
 * Holds the main UI background pattern, and SetBG turns it on for any page without reading its
 * argument.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class MainUIPageBgControl : UIBehaviour
{
    public GameObject pattern;

    public void SetBG(UISceneController.Page currentPage)
    {
        pattern.SetActive(true);
    }
}
