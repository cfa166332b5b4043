/*
 * Shows and edits the crew-group choice inside the PVP room config popup. OnEnable rebuilds
 * through the base Init, passing the popup's UpdateBT and this panel's OnSelectCrew. Each
 * selection writes music, BPM index, phase, crew group and crew back into the popup, then
 * refreshes the BPM and difficulty labels. Without OnInitialize, BuildElement does nothing.
 */
using UnityEngine;
using UnityEngine.UI;
using GameLib;

public class PVPConfigCrew : PVPCrewInfo {

    [SerializeField] Text txtBpm;
    [SerializeField] Text txtDiff;

    PopPvpRoomConfig parentPop;

    public void OnInitialize(PopPvpRoomConfig pPop) {
        parentPop = pPop;
    }

    //Messages Event
    protected override void OnEnable()
    {
        BuildElement();
    }

    // Functions
    public void BuildElement() {
        if(parentPop == null) {
            return;
        }

        parentPop.isShowPhase = true;

        // Stored values of 0 are clamped, so CrewGroup 0 becomes 1 for the lookup.
        int capCrewGroup = Mathf.Max(1, (int)parentPop.battlePartyInfo.CrewGroup);
        int capCrew = Mathf.Max(1, (int)parentPop.battlePartyInfo.Crew);

        Init(parentPop.RoomMode, capCrewGroup, capCrew,
            new OnReqGroupInfoCallback(parentPop.UpdateBT),
            new OnSelectCrewCallback(OnSelectCrew));
        UpdateCrewInfo();
    }

    void UpdateCrewInfo()
    {
        // Labels come from text keys built from btParam's bpm and mode.
        txtBpm.text = NetTable.GetUITxt(string.Format("pvp_gameroom_info_musiclist_{0}", btParam.bpm));
        txtDiff.text = NetTable.GetUITxt(string.Format("dancinghall_stageinfo_mode_{0}", btParam.mode));
    }

    // ----- Callback -----
    public void ChangeModeEvent() {
        int capCrewGroup = Mathf.Max(1, (int)parentPop.battlePartyInfo.CrewGroup), capCrew = Mathf.Max(1, (int)parentPop.battlePartyInfo.Crew);
        BattlePartyParam capParam;

        // Re-reads the param for the popup's current mode, crew group and crew, and applies it as
        // if the user had picked it.
        capParam = NetTable.GetBattlePartyParam(parentPop.RoomMode, capCrewGroup, capCrew);
        OnSelectCrew(capParam);
    }

    // 크루 그룹 정보를 선택했을 때의 대한 처리 결과 전달
    void OnSelectCrew(BattlePartyParam pParam)
    {
        btParam = pParam;

        parentPop.RoomMusic = btParam.bpm;                  // 현재 설정 중이던 음악
        parentPop.MusicBPM = PVPRoomHelper.GetRandomBPMIdx(btParam.bpm);
        parentPop.RoomPhase = (UIHelper.Phase)btParam.mode; // 변경된 모드의 난이도
        parentPop.battlePartyInfo.CrewGroup = (uint)btParam.crew_group;
        parentPop.battlePartyInfo.Crew = (uint)btParam.crew;

        UpdateCrewInfo();
    }
}
