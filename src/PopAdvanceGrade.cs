/*
 * Shows an avatar grade advancement, with benefit values and grade icons for the old and new grade
 * side by side. InitData fills the popup and stores the callback. The confirm button closes the
 * popup through PopupManager, and OnLeave then runs the stored callback.
 */
using GameLib;
using UnityEngine;
using UnityEngine.UI;

public class PopAdvanceGrade : UIBasePopup
{
    public delegate void OnLeaveCallBack();

    private OnLeaveCallBack onLeaveCallback;

    public Text[] txtBeforeBenefits;
    public Text[] txtAfterBenefits;

    public Image imgBeforeGrade;
    public Image imgAfterGrade;

    public Button btnConfirm;

    public override void OnEnter()
    {
        // Clearing first keeps repeated OnEnter calls from stacking close handlers.
        btnConfirm.onClick.RemoveAllListeners();
        btnConfirm.onClick.AddListener(() => SingletonWithMono<PopupManager>.Instance.ClosePopup());
    }

    public override void OnLeave()
    {
        base.OnLeave();

        // The callback is optional; a null one is skipped.
        if (onLeaveCallback != null)
        {
            onLeaveCallback();
        }
    }

    public void InitData(AvatarGradeParam before, AvatarGradeParam after, OnLeaveCallBack callback)
    {
        onLeaveCallback = callback;

        // Each text slot reads before[i], so the grade param must answer every index below the
        // array length.
        for (int i = 0; i < txtBeforeBenefits.Length; i++)
        {
            txtBeforeBenefits[i].text = string.Format(NetTable.GetUITxt("story_play_score"), before[i]);
        }

        for (int i = 0; i < txtAfterBenefits.Length; i++)
        {
            txtAfterBenefits[i].text = string.Format(NetTable.GetUITxt("story_play_score"), after[i]);
        }

        // The icon path is built from the grade number as a string.
        var imgPath = UIHelper.GetIconPath(UIHelper.ICO.dancergrade, before.grade.ToString());
        imgBeforeGrade.sprite = ResourceManager.LoadSpriteICO(imgPath);

        imgPath = UIHelper.GetIconPath(UIHelper.ICO.dancergrade, after.grade.ToString());
        imgAfterGrade.sprite = ResourceManager.LoadSpriteICO(imgPath);
    }
}
