/*
 * Shows the user's current dancer grade as an icon plus a grade grid, with a confirm button that
 * closes the popup and a help button that opens a guide. On entry it wires the buttons, then looks
 * up the grade entry once and uses it for both the icon and the grid. If no entry is found,
 * neither is updated. The grid calls back to switch a help effect object on or off.
 */
using UnityEngine;
using GameLib;
using UnityEngine.UI;

public class PopDancerGrade : UIBasePopup
{
    public Image imgGrade;
    public Button btnConfirm;
    public Button btnHelp;
    public GameObject objHelpEffect;

    public ExtendScrollGrade grid;

    private AvatarGradeParam nowGrade;

    public override void OnEnter()
    {
        SetInteraction();
        UpdateDancerInfo();
    }

    private void UpdateDancerInfo()
    {
        UpdateGrade();
        UpdateGrid();
    }

    private void SetInteraction()
    {
        // Clearing listeners first keeps handlers from piling up when the popup is entered again.
        btnConfirm.onClick.RemoveAllListeners();
        btnConfirm.onClick.AddListener(() =>
        {
            SingletonWithMono<PopupManager>.Instance.ClosePopup();
        });

        btnHelp.onClick.RemoveAllListeners();
        btnHelp.onClick.AddListener(() =>
        {
            PopMainGuide pop = SingletonWithMono<PopupManager>.Instance.OpenPopup<PopMainGuide>();
            pop.ChangeGuideType(TheGuide.GUIDETYPE.DANCERGRADE);
        });
    }

    // --------------------------------
    // UpdateGrade
    // --------------------------------
    private void UpdateGrade()
    {
        // The grade is looked up again on every entry so a changed user grade is shown.
        nowGrade = NetTable.GetAvatarGradeParam(NetManager.user.grade);

        if (nowGrade == null)
        {
            return;
        }

        // The icon path is built from the grade number turned into text.
        string strGradeIco = GameLib.UIHelper.GetIconPath(UIHelper.ICO.dancergrade, nowGrade.grade.ToString());
        imgGrade.sprite = ResourceManager.LoadSpriteICO(strGradeIco);
    }

    private void UpdateGrid()
    {
        // Skips the grid when no grade entry was found, as UpdateGrade does.
        if (nowGrade == null)
        {
            return;
        }

        // The grid gets the current grade and a callback that toggles the help effect, and this
        // happens before Init runs.
        grid.SetCondition(nowGrade.grade, UpdateHelpBtnActive);
        grid.Init(true, null);
    }

    public delegate void OnHelpEffectActivityCallback(bool pIsActive);
    private void UpdateHelpBtnActive(bool pIsActive)
    {
        objHelpEffect.SetActive(pIsActive);
    }
}
