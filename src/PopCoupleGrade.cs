/*
 * Shows the list of couple grades and scrolls it to the current one. Init must be called with the
 * current grade: it finds that grade's index by id, gives the list and index to the grid, starts
 * MoveToNowGrade, and loads the grade icon. The coroutine waits each frame until the grid has
 * loaded, then sets the grid's x offset.
 */
using GameLib;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PopCoupleGrade : UIBasePopup
{
    public Button btnConfirm;                       // 확인 버튼
    public Image imgNowGrade;                       // 현재 레벨
    public ExtendScrollCoupleGrade grid;            // 레벨 그리드
    List<CoupleGradeParam> gradeList = null;        // 레벨 정보
    int nowGradeIdx = 0;

    public override void OnEnter()
    {
        SetInteraction();
    }

    public override void OnLeave()
    {
        // Stopping by name works only because Init starts the coroutine by the same string name.
        StopCoroutine("MoveToNowGrade");
        base.OnLeave();
    }

    // 버튼 이벤트 지정
    private void SetInteraction()
    {
        btnConfirm.onClick.RemoveAllListeners();
        btnConfirm.onClick.AddListener(()=>
        {
            PopupManager.Instance.ClosePopup();
        });
    }

    public void Init(CoupleGradeParam pParam)
    {
        // The index stays -1 when no grade matches the id; the offset code clamps it to 0.
        nowGradeIdx = -1;
        gradeList = NetTable.GetCoupleGradeCpbonusOverList(0);
        for (int i = 0; i < gradeList.Count; i++)
        {
            if (gradeList[i].id.Equals(pParam.id))
            {
                nowGradeIdx = i;
                break;
            }
        }

        grid.SetCondition(gradeList, nowGradeIdx);

        StartCoroutine("MoveToNowGrade", nowGradeIdx);

        string path = UIHelper.GetIconPath(UIHelper.ICO.coupleGrade, pParam.id);
        imgNowGrade.sprite = ResourceManager.LoadSpriteICO(path);
    }

    // 그리드 로드 완료 후 현재 등급 위치로 그리드 위치 보정
    IEnumerator MoveToNowGrade(int pNowGradeIdx)
    {
        while (true)
        {
            if (grid.isCompleteGridLoad)
                break;

            yield return WaitSecond.EndOfFrame;
        }

        RectTransform parenRt = grid.transform.parent.GetComponent<RectTransform>();
        RectTransform girdRt = grid.GetComponent<RectTransform>();

        // The number of whole items that fit in the viewport, for example a width of 700 with
        // items 200 wide gives 3.
        int maxShow = (int)(parenRt.sizeDelta.x / grid.gridItemScale.x);

        // The last index that can sit at the left edge without empty space after the list, for
        // example 10 grades minus 3 gives 7.
        int forceMoveCount = gradeList.Count - maxShow;

        if (pNowGradeIdx < forceMoveCount)
        {
            // The current grade is put at the left edge, for example index 2 gives x = -400.
            girdRt.anchoredPosition = new Vector2(-Mathf.Max(0, pNowGradeIdx) * grid.gridItemScale.x, girdRt.anchoredPosition.y);
        }
        else
        {
            float maxMoveWith = (parenRt.sizeDelta.x);

            while (true)
            {
                // The list end is aligned to the right edge instead: 700 % 200 = 100, and x = 100
                // - 7 * 200 = -1300, so the 2000-wide list ends exactly at the viewport edge.
                float startX = maxMoveWith % grid.gridItemScale.x;
                girdRt.anchoredPosition = new Vector2(startX - forceMoveCount * grid.gridItemScale.x, girdRt.anchoredPosition.y);

                break;
            }
        }
    }
}
