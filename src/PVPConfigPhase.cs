/*
 * Runs the phase and team pickers of a PVP room setup pop-up, reading and writing the mode,
 * category, phase and team held by the parent PopPvpRoomConfig. OnInitialize must hand over that
 * parent first: BuildElement does nothing while it is null, and the handlers wired in Awake write
 * to it. Each enable rebuilds the panel and then calls CheckMode, which settles the team and
 * selects a phase.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using GameLib;

using static GameLib.UIHelper;
using static GameLib.NetTable;
using TeamMode = PVPLobby_NetHandler.PVPDataRoom.TeamMode;

public class PVPConfigPhase : UIBehaviour
{
    [SerializeField] ButtonGroup phasesGroup;
    [SerializeField] ButtonGroup teamGroup;
    [SerializeField] PVPConfigPhaseSlot[] slotPhases;
    [SerializeField] Button btnSetTeam;
    [SerializeField] Button btnSetSolo;
    [SerializeField] GameObject objSetTeam;
    [SerializeField] GameObject objSetSolo;
    [SerializeField] GameObject objSetClub;
    PopPvpRoomConfig parentPop;

    /// <summary>
    /// Default phase list; button and slot index i stands for entry i here.
    /// </summary>
    public static readonly Phase[] phases = new Phase[]
    {
        Phase.TWO_EASY, Phase.TWO_NORMAL, Phase.TWO_HARD,
        Phase.FOUR_EASY, Phase.FOUR_NORMAL, Phase.FOUR_HARD
    };

    /// <summary>
    /// Bubble rooms choose only from these three, matching the three slots GetEndIndex leaves
    /// visible.
    /// </summary>
    public static readonly Phase[] phasesBubble = new Phase[]
    {
        Phase.FOUR_EASY, Phase.FOUR_NORMAL, Phase.FOUR_HARD
    };

    /// <summary>
    /// Beatup rooms choose from these six; SetBeatUPMode also reads this array by slot index.
    /// </summary>
    public static readonly Phase[] phasesBeatup = new Phase[]
    {
        Phase.TWO_NORMAL, Phase.TWO_HARD,
        Phase.FOUR_NORMAL, Phase.FOUR_HARD,
        Phase.SIX_NORMAL, Phase.SIX_HARD
    };

    protected override void Awake()
    {
        btnSetSolo.onClick.AddListener(() => parentPop.TeamMode = TeamMode.SOLO);
        phasesGroup.SetCallback(this.SetPhase);
        teamGroup.SetCallback(this.SetTeam);
        btnSetTeam.onClick.AddListener(() => parentPop.TeamMode = TeamMode.TEAM);
        base.Awake();
    }

    public void OnInitialize(PopPvpRoomConfig pPop)
    {
        parentPop = pPop;
    }

    protected override void OnEnable()
    {
        this.BuildElement();
    }

    public void BuildElement()
    {
        if (parentPop != null)
        {
            parentPop.isShowPhase = true;
            PvpMode lMode = parentPop.RoomMode;
            // Club rooms show the club object in place of the team one and hide solo; couple rooms
            // also hide solo.
            bool lissetClub = lMode == PvpMode.CLUB;
            objSetClub.SetActive(lissetClub);
            objSetTeam.SetActive(!lissetClub);

            bool lcheck = lMode != PvpMode.COUPLE;
            objSetSolo.SetActive(lissetClub ? false : lcheck);

            // Every slot is hidden first, so slots past the end index stay hidden when a mode with
            // fewer phases follows one with more.
            slotPhases.ArrayEvent(slot => slot.Show(false));

            int lendIndex = this.GetEndIndex();
            for (int i = 0; i < lendIndex; i++)
            {
                if (lMode == PvpMode.BEATUP)
                {
                    slotPhases[i].SetBeatUPMode(i, lMode);
                }
                else
                {
                    slotPhases[i].SetNormalMode(i, lMode);
                }
            }

            CheckMode(true);
        }
    }

    public void CheckMode(bool pisEnable = false)
    {
        TeamMode? lselectedTeam = default(TeamMode?);
        switch (parentPop.RoomMode)
        {
            case PvpMode.CLUB:
                lselectedTeam = TeamMode.CLUB;
                break;
            case PvpMode.COUPLE:
                lselectedTeam = TeamMode.TEAM;
                break;
            case PvpMode.BATTLE_PARTY:
            case PvpMode.FAM_BATTLE_PARTY:
            case PvpMode.COUPLE_BATTLE_PARTY:
                lselectedTeam = TeamMode.BATTLE_PARTY;
                break;
            default:
                // Other modes keep the current team unless it is club or party, which they cannot
                // use, or unless this call comes from a mode change rather than a build. In both of
                // those cases the team falls back to solo.
                lselectedTeam = (parentPop.TeamMode.ContainEqualss(TeamMode.CLUB, TeamMode.BATTLE_PARTY) || !pisEnable) ? TeamMode.SOLO : parentPop.TeamMode;
                break;
        }

        if (gameObject.activeInHierarchy || pisEnable)
        {
            // The group ignores a press on the team it already shows, which a reused pop-up may show
            // for another room; the team is then written directly.
            if (!teamGroup.PressButtonEvent((int)lselectedTeam.Value, false))
                SetTeam((int)lselectedTeam.Value);
        }
        else
        {
            SetTeam((int)lselectedTeam.Value);
        }
        
        this.UpdateSelectedPhaseMode();
    }

    /// <summary>
    /// Beginner is checked before bubble, so a beginner bubble room shows two slots. Other rooms
    /// show every slot, so there must be no more slots than the six-entry phase arrays.
    /// </summary>
    private int GetEndIndex()
    {
        if (parentPop.RoomCategory == PvpCategory.Beginner)
        {
            return 2;
        }
        if (parentPop.RoomMode == PvpMode.BUBBLE)
        {
            return 3;
        }
        return slotPhases.Length;
    }

    /// <summary>
    /// For example, a beatup room holding TWO_EASY finds no match in its list and falls back to
    /// TWO_NORMAL.
    /// </summary>
    public void UpdateSelectedPhaseMode()
    {
        bool lcheck = false;
        Phase[] lmodes = this.GetPhase();

        for (int i = 0; i < lmodes.Length; i++)
        {
            Phase _mode = lmodes[i];
            if (parentPop.RoomPhase != _mode)
            {
                continue;
            }

            // A matching phase whose button object is inactive is passed over.
            if (phasesGroup.GetButtonFx(i).gameObject.activeSelf == false)
            {
                continue;
            }

            lcheck = true;
            phasesGroup.ShowFirst(i);
            break;
        }

        if (!lcheck)
        {
            this.SetDefaultPhase();
        }
    }

    public void SetDefaultPhase()
    {
        phasesGroup.ShowFirst(0);
        SetPhase(0);
    }

    /// <summary>
    /// The same button index means a different phase in beatup or bubble rooms, because the index
    /// goes through the mode's own list.
    /// </summary>
    private void SetPhase(int pIdx)
    {
        Phase[] lphases = this.GetPhase();
        parentPop.RoomPhase = lphases[pIdx];
    }

    private void SetTeam(int pIdx)
    {
        // The index is cast straight to TeamMode, so the team buttons must follow the enum order.
        parentPop.TeamMode = (TeamMode)pIdx;
    }

    public Phase[] GetPhase()
    {
        PvpMode lmode = this.parentPop.RoomMode;
        switch (lmode)
        {
            case PvpMode.BEATUP:
                return phasesBeatup;
            case PvpMode.BUBBLE:
                return phasesBubble;
            default:
                return phases;
        }
    }
}
