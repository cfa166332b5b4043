using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using GameLib;
using Dic = System.Collections.Generic.Dictionary<string, string[]>;

/// <summary>
/// Sub-page state for an event story; it only shows or hides its own object, and SetInteration runs
/// on every entry.
/// </summary>
public class EventStorySubPageInfo : UIBaseState {

    /// <summary>
    /// 상태 진입
    /// </summary>
    public override void OnEnter() {
        this.gameObject.SetActive(true);

        SetInteration();
    }

    /// <summary>
    /// 상태 진출
    /// </summary>
    public override void OnLeave() {
        this.gameObject.SetActive(false);
    }
    
    /// <summary>
    /// 상호 작용 설정
    /// </summary>
    void SetInteration() {
		
    }
}
