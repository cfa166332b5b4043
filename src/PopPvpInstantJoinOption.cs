/*
 * Offers quick-join options: Awake fills the mode dropdown from PvpMode, minus the excluded modes,
 * and fills the BPM dropdown with one leading category entry plus one entry per MUSIC_RNDS key.
 * Each OnEnter resets both dropdowns, rewires the entry-setting toggles so only the chosen one is
 * highlighted, and binds Confirm to pass the mode, entry setting and BPM index to the SetListenner
 * callback before closing.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using GameLib;
using static GameLib.UIHelper;

public class PopPvpInstantJoinOption : UIBasePopup
{
    public delegate void OnCallbackInstantJoinOption(PvpMode pMode, PvpRoomQuiteMode pEnterSetting, byte pFindBPM);

    public Dropdown dropMode;
    public Dropdown dropBPM;
    public Toggle[] tgEnterSetting;
    public GameObject[] objEnterSetHighlight;
    public Sprite[] sprActiveAndNon;
    public Button btnConfirm;
    public Button btnCancle;

    PvpRoomQuiteMode pvpQuietMode;
    /// <summary>
    /// Filled in step with the mode options, so dropdown index k maps to modeList[k]; it is needed
    /// because skipped modes make indexes differ from enum values.
    /// </summary>
    List<PvpMode> modeList = new List<PvpMode>();
    OnCallbackInstantJoinOption callback = null;

    public void SetListenner(OnCallbackInstantJoinOption pCallback)
    {
        callback = pCallback;
    }

    protected override void Awake()
    {
        PvpMode[] modes = (PvpMode[])System.Enum.GetValues(typeof(PvpMode));
        int count;
        int start;
        int i;
        PvpMode mMode;

        count = modes.Length;
        for (i = 0; i < count; i++)
        {
            mMode = modes[i];

            // Excluded modes get neither an option nor a modeList entry, keeping the two lists
            // aligned.
            if (mMode.ContainEqualss(PvpMode.WEDDING, PvpMode.LOVE_PARTY
                , PvpMode.FAM_BATTLE_PARTY
                , PvpMode.COUPLE_BATTLE_PARTY
                , PvpMode.COMMINGSOON
                , PvpMode.TM_MOTION, PvpMode.TM_BUBBLE, PvpMode.TM_CLASSIC, PvpMode.TM_BEATUP
                , PvpMode.NONE))
                continue;

            dropMode.options.Add(new Dropdown.OptionData(NetTable.GetUITxt(string.Format("pvp_gamemode_{0:D2}", (int)mMode))));
            modeList.Add(mMode);
        }

        string[] musicRndkeys = PVPRoomHelper.MUSIC_RNDS;
        count = musicRndkeys.Length;

        // Option 0 is the category entry, so BPM index k+1 stands for MUSIC_RNDS[k]; Confirm sends
        // the raw index.
        dropBPM.options.Add(new Dropdown.OptionData(NetTable.GetUITxt("pvp_category_00")));
        for (start = 0; start < count; start++)
            dropBPM.options.Add(new Dropdown.OptionData(NetTable.GetUITxt(string.Format("watch_{0}", musicRndkeys[start]))));
    }

    public override void OnEnter()
    {
        FirebaseLogEvnet.Instance.FirebaseLogEvent("DANCING_HALL_FAST_VISIT");

        dropMode.Hide();
        Init();

        SetBaseAction();
        dropMode.Hide();
    }

    private void Init()
    {
        dropMode.value = 0;

        dropMode.RefreshShownValue();
        dropBPM.value = 0;
        dropBPM.RefreshShownValue();
    }

    private void SetBaseAction()
    {
        int index;

        for (index = 0; index < tgEnterSetting.Length; index++)
        {
            // A per-iteration copy, so each lambda keeps its own toggle number.
            int idx = index;
            // OnEnter runs this on every opening; clearing first stops handlers piling up.
            tgEnterSetting[idx].onValueChanged.RemoveAllListeners();
            tgEnterSetting[idx].onValueChanged.AddListener((pActive) =>
            {
                pvpQuietMode = (PvpRoomQuiteMode)idx;
                UpdateTgEnterSetting(idx);
            });
        }

        // Setting isOn to its current value raises no onValueChanged, so an already-on toggle 2
        // gets its state applied here; otherwise turning it on fires the listener above.
        if (true == tgEnterSetting[2].isOn)
        {
            pvpQuietMode = (PvpRoomQuiteMode)2;
            UpdateTgEnterSetting(2);
        }
        else
            tgEnterSetting[2].isOn = true;

        btnConfirm.onClick.RemoveAllListeners();
        btnConfirm.onClick.AddListener(() =>
        {
            if (callback != null)
                callback(modeList[dropMode.value], pvpQuietMode, (byte)dropBPM.value);

            SingletonWithMono<PopupManager>.Instance.ClosePopup();
        });

        btnCancle.onClick.RemoveAllListeners();
        btnCancle.onClick.AddListener(() => { SingletonWithMono<PopupManager>.Instance.ClosePopup(); });
    }

    private void UpdateTgEnterSetting(int pIdx)
    {
        int index;
        bool ison;

        for (index = 0; index < tgEnterSetting.Length; index++)
        {
            ison = pIdx == index;
            // Sprite 0 marks the chosen toggle and sprite 1 the rest.
            tgEnterSetting[index].GetComponent<Image>().sprite = sprActiveAndNon[ison ? 0 : 1];
            objEnterSetHighlight[index].SetActive(ison);
        }
    }
}
