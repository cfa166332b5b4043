/*
 * Fills one phase slot of the PVP room setup panel with a sprite and a localized label for the
 * phase at its index, or hides the slot.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

using static GameLib.UIHelper;
using static GameLib.NetTable;

public class PVPConfigPhaseSlot : UIBehaviour
{
    [SerializeField] GameObject objPhase;
    [SerializeField] Image imgPhase;
    [SerializeField] Text txtPhase;
    [SerializeField] Sprite[] referSprKey;
    [SerializeField] Sprite[] referSprBubble;

    public void SetBeatUPMode(int pIdx , PvpMode pMode)
    {
        int lvlPhase = 0;
        lvlPhase = (int)PVPConfigPhase.phasesBeatup[pIdx];
        objPhase.SetActive(true);
        // The sprite index is the phase's integer value divided by 20, minus one; a value of 40
        // gives index 1.
        imgPhase.sprite = referSprKey[lvlPhase / 20 - 1];
        txtPhase.text = GetUITxt($"pvp_gameroom_setting_notelevel_t_{lvlPhase:D2}");
    }

    public void SetNormalMode(int pIdx , PvpMode pMode)
    {
        Phase lphase = PVPConfigPhase.phases[pIdx];
        objPhase.SetActive(true);
        if(pMode != PvpMode.BUBBLE)
        {
            imgPhase.sprite = referSprKey[(int)lphase / 20 - 1];
        }
        else
        {
            // Bubble rooms pick their sprite by slot index, not by phase value.
            imgPhase.sprite = referSprBubble[pIdx];
        }
        txtPhase.text = GetUITxt($"pvp_gameroom_info_level_{(int)lphase:D2}");
    }

    public void Show(bool pActive)
    {
        objPhase.SetActive(pActive);
    }

}
