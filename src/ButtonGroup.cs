/*
 * Makes a set of ButtonFx work like radio buttons. Pressing one shows the active look on that
 * button and the inactive look on the others, records its index and reports that index through the
 * callback. ShowFirst sets the starting selection without the callback, even if that index is
 * already selected.
 */
using UnityEngine;
using UnityEngine.EventSystems;


public class ButtonGroup : UIBehaviour
{
    [SerializeField]
    ButtonFx[] group;

    /// <summary>
    /// -1 means nothing is selected yet.
    /// </summary>
    int select_idx = -1;

    System.Action<int> callback;

    public void SetCallback(System.Action<int> pCallback)
    {
        callback = pCallback;
    }

    public bool PressButtonEvent(int pIdx, bool pIsFirstShow = false)
    {
        if (group == null || pIdx < 0 || group.Length <= pIdx || (select_idx == pIdx && !pIsFirstShow))
            return false;

        return PressButtonEvent(group[pIdx], pIsFirstShow);
    }

    public bool PressButtonEvent(ButtonFx pBtn, bool pIsFirstShow = false)
    {
        if (group == null)
            return false;

        bool ret = true;
        for(int i=0; i<group.Length; i++)
        {
            if (group[i] == null)
                continue;

            // Pressing the selected button again returns false and leaves it as it is, but the
            // loop still deactivates the others.
            if (select_idx == i && group[i] == pBtn && !pIsFirstShow)
            {
                ret = false;
                continue;
            }

            // A button not in the group deactivates every button, keeps select_idx unchanged and
            // returns true.
            bool IsStart = group[i] == pBtn;

            group[i].SetActiveObject(IsStart);
            if (IsStart)
                select_idx = i;

            if (IsStart && callback != null && !pIsFirstShow)
                callback(i);
        }
        return ret;
    }

    public bool ShowFirst(int pIdx)
    {
        return PressButtonEvent(pIdx, true);
    }

    public ButtonFx GetButtonFx(int pidx)
    {
        // An index out of range gives null.
        if (pidx < 0 || group.Length <= pidx)
            return null;

        return group[pidx];
    }
}
