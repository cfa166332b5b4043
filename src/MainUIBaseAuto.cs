/*
 * Abstract UI state that wires the auto toggle. Switching it on calls the subclass's
 * OnActiveAutoToggle, and switching it off calls DoCancelAutoToggle, which passes the toggle to
 * StageHelper.DoCancelAuto.
 */
using UnityEngine;
using UnityEngine.UI;

public abstract class MainUIBaseAuto : GameLib.UIBaseState
{
    #region Auto Toggle
    public Toggle toggleAuto;
    #endregion
    #region Abstract Method
    protected abstract void OnActiveAutoToggle();
    #endregion

    #region Unity Function Member
    protected override void Awake ()
    {
        // The listener is added once in Awake, so every later value change of toggleAuto goes
        // through this branch.
        toggleAuto.onValueChanged.AddListener(value =>
        {
            if(value)
            {
                OnActiveAutoToggle();
            }
            else
            {
                DoCancelAutoToggle();
            }
        });
    }
    #endregion

    #region Functions Visible to Subclasses
    /// <summary>
    /// Public so subclasses and other callers can cancel the auto mode with the same toggle that
    /// drives the listener.
    /// </summary>
    public void DoCancelAutoToggle()
    {
        StageHelper.DoCancelAuto(toggleAuto);
    }
    #endregion
}
