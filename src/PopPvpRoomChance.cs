/*
 * Shows a popup for picking a chance level from a row of toggles. The selected toggle is drawn
 * with the first sprite of referSprTabBtn and the rest with the second. OnEnter seeds the
 * selection from DynamicEnvironment.ChanceLevel and remembers it so Back can restore it. Set
 * reports the level to the listener registered with SetListenner and stores it globally.
 */
using UnityEngine;
using UnityEngine.UI;
using GameLib;

public class PopPvpRoomChance : GameLib.UIBasePopup
{
    public delegate void OnCallbackChanceLevel(int pChanceLevel);

    public Button btnSet;
    public Button btnBack;
    public Button btnGuide;
    public Toggle[] toggleLevels;
    public Sprite[] referSprTabBtn;
        
    private OnCallbackChanceLevel onCallback;

    /// <summary>
    /// Holds the highlighted level; toggles change it at once, but only the Set button commits it.
    /// </summary>
    private int chanceLevel;
    private int prevChanceLevel;

    public void SetListenner(OnCallbackChanceLevel pCallback)
    {
        onCallback = pCallback;
    }

    public override void OnEnter()
    {
        SetBaseAction();
    }

    private void SetBaseAction()
    {
        InitToggle();

        // Taken after InitToggle, so Back can undo any toggling done while the popup is open.
        prevChanceLevel = chanceLevel;

        btnBack.onClick.RemoveAllListeners();
        btnBack.onClick.AddListener(() =>
        {
            chanceLevel = prevChanceLevel;
            CheckToggleOff();

            SingletonWithMono<PopupManager>.Instance.ClosePopup();
        });

        btnSet.onClick.RemoveAllListeners();
        btnSet.onClick.AddListener(() =>
        {
            if (onCallback != null)
            {
                onCallback.Invoke(chanceLevel);

                // The global value is written only when a listener was registered.
                DynamicEnvironment.ChanceLevel = chanceLevel;
            }

            SingletonWithMono<PopupManager>.Instance.ClosePopup();
        });

        btnGuide.onClick.RemoveAllListeners();
        btnGuide.onClick.AddListener(() => 
        {
            PopMainGuide guide = SingletonWithMono<PopupManager>.Instance.OpenPopup<PopMainGuide>();
            guide.ChangeGuideType(TheGuide.GUIDETYPE.CHANCE);
        });

        // Toggle index i maps to level nChances[i], so toggle 3 selects level 3.
        int[] nChances = new int[] { 0, 1, 2, 3, 4, 5 };

        for (int i = 0; i < toggleLevels.Length; i++)
        {
            int capture = i;

            toggleLevels[i].onValueChanged.RemoveAllListeners();
            // The handler ignores pOn, so turning a toggle either on or off makes its level the
            // current one.
            toggleLevels[i].onValueChanged.AddListener((bool pOn) =>
            {
                chanceLevel = nChances[capture];
                CheckToggleOff();
            });
        }
    }

    private void InitToggle()
    {
        chanceLevel = DynamicEnvironment.ChanceLevel;
        int i = 0;
        while (i < toggleLevels.Length)
        {
            // Only the toggle matching the stored level is switched on; the others are left as
            // they were.
            if (i == DynamicEnvironment.ChanceLevel)
                toggleLevels[i].isOn = true;

            ++i;
        }

        CheckToggleOff();
    }

    private void CheckToggleOff()
    {
        for (var i = 0; i < toggleLevels.Length; i++)
        {
            // Example: with chanceLevel 2, toggle 2 gets referSprTabBtn[0] and every other toggle
            // gets referSprTabBtn[1].
            if (chanceLevel == i)
                toggleLevels[i].GetComponent<Image>().sprite = referSprTabBtn[0];
            else
                toggleLevels[i].GetComponent<Image>().sprite = referSprTabBtn[1];
        }
    }
}
