/*
 * Shows a vehicle advancement, with the icon and name of the previous and the new vehicle.
 * InitData takes the new riding-grade key and looks up the grade one below it within the same
 * set_type. It then resolves both grade entries to costume params for their thumbnails and item
 * names. Confirm closes the popup, and OnLeave runs the stored callback.
 */
using GameLib;
using UnityEngine;
using UnityEngine.UI;

public class PopAdvanceVehicle : UIBasePopup
{
    public delegate void OnLeaveCallBack();

    private OnLeaveCallBack onLeaveCallback;

    public Image imgBeforeGrade;
    public Image imgAfterGrade;

    public Text txtBefore;
    public Text txtAfter;

    public Button btnConfirm;

    public override void OnEnter()
    {
        btnConfirm.onClick.RemoveAllListeners();
        // Listeners are reset each time the popup opens, so only one close handler exists.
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

    public void InitData(string pAfter, OnLeaveCallBack callback)
    {
        onLeaveCallback = callback;

        var vehicleAfter = NetTable.GetRidingGradeParam(pAfter);
        // For example, an after-grade of 3 looks up grade 2 of the same set_type.
        var vehicleBefore = NetTable.GetRidingGradeParamTypeAndGrade(vehicleAfter.set_type, vehicleAfter.grade - 1);
        var costumeBefore = NetTable.GetAvatarCostumeParam(vehicleBefore.key);
        var costumeAfter = NetTable.GetAvatarCostumeParam(vehicleAfter.key);

        var imgPath = UIHelper.GetIconPath(UIHelper.ICO.vehicle, costumeBefore.thumbs);
        imgBeforeGrade.sprite = ResourceManager.LoadSpriteICO(imgPath);

        imgPath = UIHelper.GetIconPath(UIHelper.ICO.vehicle, costumeAfter.thumbs);
        imgAfterGrade.sprite = ResourceManager.LoadSpriteICO(imgPath);

        txtBefore.text = costumeBefore.itemName;
        txtAfter.text = costumeAfter.itemName;
    }
}
