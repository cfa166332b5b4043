/*
 * Popup that lets the player pick a cody from a scroll grid and passes the chosen entry to a
 * callback the caller registers through SetListenner before the change button is pressed.
 */
using GameLib;
using UnityEngine;
using UnityEngine.UI;

public class PopPvpCody : UIBasePopup
{
    private OnSelectChangeCody callback;
    public delegate void OnSelectChangeCody(NetData.Codi pData);

    public ExtendScrollPvpCody grid;
    public Text txtAmount;
    public Button btnClose;
    public Button btnChange;

    public override void OnEnter()
    {
        grid.SetCondition();

        // Listeners are cleared before being added so that reopening the popup does not stack
        // duplicate handlers.
        btnClose.onClick.RemoveAllListeners();
        btnClose.onClick.AddListener(delegate
        {
            PopupManager.Instance.ClosePopup();
        });

        btnChange.onClick.RemoveAllListeners();
        btnChange.onClick.AddListener(ChangeCody);

        Init();
    }

    void Init()
    {
        // Shows owned count over capacity, for example 3 owned with a cap of 10 reads "3/10".
        txtAmount.text = $"{NetManager.invenCodies.Count}/{NetManager.vipStatus.cody}";
    }

    public void SetListenner(OnSelectChangeCody pCallback)
    {
        callback = pCallback;
    }

    //--------------------------------------------------

    void ChangeCody()
    {
        // The popup closes even when nothing is selected or no callback was set.
        if (callback != null && grid.selectedCodySlot != null)
        {
            callback(grid.selectedCodySlot);
        }

        PopupManager.Instance.ClosePopup();
    }
}
