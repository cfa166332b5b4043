/*
 * Lets the user pick grade, gender and couple filters with three toggle arrays and reports the
 * picks to a registered callback in OnLeave. OnEnter wires each toggle to store its index as the
 * matching enum value and swap its sprite, then switches on the toggle for each stored value. The
 * confirm button only asks the popup manager to close.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 방친구 찾기 옵션 팝업입니다.
/// </summary>
public class PopFriendOption : GameLib.UIBasePopup
{
    public enum GradeLimit
    {
        Similar,
        Unlimit,
    }

    public enum GenderLimit
    {
        m,
        f,
        a,
    }

    public enum CoupleLimit
    {
        Solo,
        Unlimit
    }

    /// <summary>
    /// bGradeAll is true for Unlimit, genderLimit is the enum name such as "a", and bCouple is true
    /// only for Solo.
    /// </summary>
    public delegate void OnCompleteCallBack(bool bGradeAll, string genderLimit, bool bCouple);

    OnCompleteCallBack onCompleteCallback;

    public Sprite sprCheck;
    public Sprite sprEmpty;
    public Button btnConfirm;

    /// <summary>
    /// Toggle i in each array stands for enum value i, so array order must match enum order.
    /// </summary>
    public Toggle[] toggleGrade;
    public Toggle[] toggleGender;
    public Toggle[] toggleCouple;

    /// <summary>
    /// These fields are kept, so a later OnEnter shows the last picks.
    /// </summary>
    GradeLimit gradeLimit = GradeLimit.Similar;
    GenderLimit genderLimit = GenderLimit.a;
    CoupleLimit coupleLimit = CoupleLimit.Unlimit;

    public override void OnEnter()
    {
        SetInteraction();
    }

    public override void OnLeave()
    {
        base.OnLeave();

        // With no listener set, the picks are dropped.
        if( onCompleteCallback != null )
        {
            onCompleteCallback(gradeLimit == GradeLimit.Unlimit, genderLimit.ToString(), coupleLimit == CoupleLimit.Solo );
        }
    }


    void SetInteraction()
    {
        for (int i = 0; i < toggleGrade.Length; i++)
        {
            // The copy gives each lambda its own index instead of the shared loop variable.
            int idx = i;
            // Clearing first stops listeners piling up when OnEnter runs again.
            toggleGrade[idx].onValueChanged.RemoveAllListeners();
            toggleGrade[idx].onValueChanged.AddListener((bOn) =>
            {
                toggleGrade[idx].GetComponent<Image>().sprite = bOn == true ? sprCheck : sprEmpty;
                // Switching a toggle off leaves the stored value as it was.
                if (bOn)
                    gradeLimit = (GradeLimit)idx;
            });

            // This runs after the listener is attached, so a change here goes through it. Example:
            // Similar is 0, so toggleGrade[0] is switched on.
            toggleGrade[idx].isOn = (idx == (int)gradeLimit);
        }

        for (int i = 0; i < toggleGender.Length; i++)
        {
            int idx = i;
            toggleGender[idx].onValueChanged.RemoveAllListeners();
            toggleGender[idx].onValueChanged.AddListener((bOn) =>
            {
                toggleGender[idx].GetComponent<Image>().sprite = bOn == true ? sprCheck : sprEmpty;
                if (bOn)
                    genderLimit = (GenderLimit)idx;
            });

            toggleGender[idx].isOn = (idx == (int)genderLimit);
        }

        for (int i = 0; i < toggleCouple.Length; i++)
        {
            int idx = i;
            toggleCouple[idx].onValueChanged.RemoveAllListeners();
            toggleCouple[idx].onValueChanged.AddListener((bOn) =>
            {
                toggleCouple[idx].GetComponent<Image>().sprite = bOn == true ? sprCheck : sprEmpty;
                if (bOn)
                    coupleLimit = (CoupleLimit)idx;
            });

            toggleCouple[idx].isOn = (idx == (int)coupleLimit);
        }

        btnConfirm.onClick.RemoveAllListeners();
        btnConfirm.onClick.AddListener(() =>
        {
            SingletonWithMono<PopupManager>.Instance.ClosePopup();
        });
    }

    public void SetOnCompleteListener(OnCompleteCallBack callback)
    {
        onCompleteCallback = callback;
    }
}
