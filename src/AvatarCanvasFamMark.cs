/*
 * Draws a family mark from up to three stacked images (pattern, background and accent), each set
 * by one entry of a comma-separated string. Show first clears and hides every layer, so no sprite
 * from an earlier call survives. A null or empty string hides the whole object. The reserved
 * empty-mark value shows one icon on the pattern layer only.
 */
using UnityEngine;
using UnityEngine.UI;
using GameLib;

public class AvatarCanvasFamMark : MonoBehaviour
{
    private static readonly string EMPTY_MARK = "empty_mark";
    /// <summary>
    /// Each prefix's index matches the image at the same index in arrImage: pt goes with patter, bg
    /// with bg and ac with accent.
    /// </summary>
    private static readonly string[] MARK_ELEMENTSUB = new string[] { "pt", "bg", "ac" };
    /// <summary>
    /// An entry of "000" leaves that layer cleared and hidden.
    /// </summary>
    private static readonly string EMPTY_ELEMNT = "000";
    public Image accent;
    public Image bg;
    public Image patter;


    public void Show(string pMark)
    {
        this.gameObject.SetActive(true);
        patter.sprite = null;
        accent.sprite = null;

        bg.sprite = null;
        patter.gameObject.SetActive(false);
        accent.gameObject.SetActive(false);
        bg.gameObject.SetActive(false);

        if (string.IsNullOrEmpty(pMark))
        {
            this.gameObject.SetActive(false);
            return;
        }

        if (pMark == EMPTY_MARK)
        {
            patter.sprite = ResourceManager.LoadSpriteICO(UIHelper.GetIconPath(UIHelper.ICO.famMark, EMPTY_MARK));
            patter.gameObject.SetActive(true);
            return;
        }

        string[] arrMark = pMark.Split(',');
        string targetName = string.Empty;

        // This order must stay in step with MARK_ELEMENTSUB, because both are indexed by the
        // entry's position.
        UnityEngine.UI.Image[] arrImage = new UnityEngine.UI.Image[] { patter, bg, accent };

        for (int i = 0; i < arrMark.Length; i++)
        {
            // Entries after the third are ignored, and empty ones leave their layer hidden; for
            // "12,,5,9" only the pattern and accent load.
            if (string.IsNullOrEmpty(arrMark[i]) || i >= 3)
            {
                continue;
            }

            if (arrMark[i] == EMPTY_ELEMNT)
            {
                continue;
            }

            // The icon key joins the layer prefix and the entry value.
            targetName = UIHelper.GetObjectKeyWithUnderLine(MARK_ELEMENTSUB[i], arrMark[i]);

            arrImage[i].sprite = ResourceManager.LoadSpriteICO(UIHelper.GetIconPath(UIHelper.ICO.famMark, targetName));

            arrImage[i].gameObject.SetActive(true);
        }
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }

}
