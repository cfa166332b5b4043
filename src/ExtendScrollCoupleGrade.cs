/*
 * Feeds a list of couple grade entries into a limited scroll view and highlights the entry at the
 * current grade index.
 */
using UnityEngine;
using System.Collections.Generic;
using GameLib;

public class ExtendScrollCoupleGrade : ScrollLimitedController
{
	// private variables
	List<CoupleGradeParam> gradeList;
	int nowGradeIdx;
	
	// functions
	public void SetCondition(List<CoupleGradeParam> pGradeList, int pNowGradeIdx)
	{
		gradeList = pGradeList;
		gridMaxAmount = gradeList.Count;
		nowGradeIdx = pNowGradeIdx;

		// The first call builds the grid through Init. Later calls only refresh the existing items
		// with the new list and index.
		if(false == isCompleteGridLoad)
			Init();
		else
			UpdateItems();
	}
	
	protected override void OnUpdateItemControll(int itemIdx, GameObject obj)
	{
		ItemCoupleGradeSlot itemScript = obj.GetComponent<ItemCoupleGradeSlot>();
		itemScript.OnUpdate(gradeList[itemIdx], (itemIdx == nowGradeIdx));
	}
}
