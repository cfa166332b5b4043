/*
 * Binds a stage-picking grid to a room-config popup: each time this object is enabled it reads the
 * popup's mode and stage, and it writes the stage the user picks back to the popup.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class PVPConfigStage : UIBehaviour {
    [SerializeField]
    private ExtendScrollPvpStage gridStage = null;
    private PopPvpRoomConfig parentPop = null;

    public void OnInitialize(PopPvpRoomConfig pPop) {
        parentPop = pPop;
    }
    protected override void OnEnable() {
        BuildElement();
    }
    public void BuildElement() {
        // Does nothing until OnInitialize has run.
        if(parentPop == null) {
            return;
        }
        gridStage.SetCondition(parentPop.RoomMode, parentPop.RoomStage, _Update_RoomStage);
    }
    private void _Update_RoomStage(string pUpdateStageKey) {
        parentPop.RoomStage = pUpdateStageKey;
    }
}
