/*
 * A popup that, on entry, wires both its close and confirm buttons to close the current popup,
 * then sets up and initialises its grid.
 */
using UnityEngine;
using UnityEngine.UI;
using GameLib;

public class PopFamAttendReward : UIBasePopup 
{
    public Button btnClose;
    public Button btnConfirm;
    public ExtendScrollFamAttend grid;

    public override void OnEnter()
    {
        SetIneraction();
        grid.SetCondition();
        grid.Init(true);
    }

    private void SetIneraction()
    {
        // Clearing first stops re-entry from adding duplicate close handlers.
        btnClose.onClick.RemoveAllListeners();
        btnClose.onClick.AddListener(SingletonWithMono<PopupManager>.Instance.ClosePopup);
        btnConfirm.onClick.RemoveAllListeners();
        btnConfirm.onClick.AddListener(SingletonWithMono<PopupManager>.Instance.ClosePopup);
    }
}
