/*
 * Popup that lists the reinforcement steps for the ride set of a given key, one list entry per
 * distinct reinforce_key. Init reads the set's grade rows, merges rows that repeat a key into the
 * newest step, and fills the scroll view. It also resets the close button to the plain close, so
 * SetCloseCallback must come after Init for its callback to stay attached.
 */
using static GameLib.NetData;

using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;


/** 팝업 탈 것 강화 정보 */
public class PopRidingReinforceInfo : PopupBase {
    [SerializeField] ExtendScrollInfo scrollInfo; ///< 스크롤 뷰
    [SerializeField] Button btnClose; ///< 닫기 버튼

    /// <summary>Awake</summary>
    [System.Runtime.CompilerServices.MethodImpl (System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    protected override void Awake() {
        base.Awake();
    }

    /// <summary>Start</summary>
    [System.Runtime.CompilerServices.MethodImpl (System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    protected override void Start() {
        base.Start();
    }

    /// <summary>OnDestory</summary>
    [System.Runtime.CompilerServices.MethodImpl (System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    protected override void OnDestroy() {
        base.OnDestroy();
    }

    public void SetCloseCallback(System.Action pCallback){
        btnClose.onClick.RemoveAllListeners();
        // The popup is closed first, then the caller's callback runs.
        btnClose.onClick.AddListener(()=>{
            OnClosePopup();
            pCallback();
        });
    }

    public void Init(string pKey){
        RidingGradeParam param = GameLib.NetTable.GetRidingGradeParam(pKey);
        int pType = param.set_type;
        List<RidingGradeParam> gradeParams = GameLib.NetTable.GetRidingGradeTypeList(pType);
        List<InfoStep> infoSteps = new List<InfoStep>();
        List<string> regKey = new List<string>();
        for(int i = 0; i < gradeParams.Count; i++){
            RidingGradeParam item = gradeParams[i];

            if(regKey.Contains(item.reinforce_key)){
                // A row whose reinforce_key is already registered adds its displayed grade to the
                // newest step. For example, grades 0 and 1 sharing a key give one step labelled
                // from 1, followed by ", 2".
                infoSteps[infoSteps.Count - 1].grade += ", " + (item.grade + 1);
                continue;
            }
            regKey.Add(item.reinforce_key);
            infoSteps.Add(new InfoStep(gradeParams[i].reinforce_key, string.Empty, string.Format(GameLib.NetTable.GetUITxt("ride_step_icon"), gradeParams[i].grade + 1),string.Empty));
            
        }
        scrollInfo.gameObject.SetActive(true);
        scrollInfo.SetData(infoSteps);
        scrollInfo.MoveContentStart();
        scrollInfo.SetDefaultImageSelected(2);
        // Replaces any listener from SetCloseCallback with the plain close.
        btnClose.onClick.RemoveAllListeners();
        btnClose.onClick.AddListener(base.OnClosePopup);

    }
}
