/*
 * Declares how a ranking view handles tabs, details and sub buttons, and reports its tip text, its
 * help type and whether a new badge is shown.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using static TheGuide;

public interface IRanking
{
    bool CheckTab(UnityEngine.UI.Button pBtn, int pIdx, System.Action pUpdateTabAction);
    bool CheckDetail(UnityEngine.UI.Button pBtn, int pIdx);
    void CheckSubButton(UnityEngine.UI.Button pBtn, Action pMyRankAction);
    void CheckTip(Text pText);
    GUIDETYPE CheckHelp();
    int GetTabIdx();
    int GetTabIdx(int pIdx);
    int GetTypeCnt();
    void OnOpenSubButton(Action pMyRankAction);
    bool ActiveNewBadge();
    bool IsNowTab(int pIdx);
}
