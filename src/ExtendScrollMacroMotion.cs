/*
 * Builds the list of motions a macro slot can pick from, then lets the scroll base class lay out
 * one row per entry. SetCondition fills ownMotions from the costume motion inventory, looks each
 * ID up with NetTable.GetMotionParam and drops IDs with no param, then sizes the grid and calls
 * Init. Each row's ItemMacroMotion gets the slot index and its motion, and its selection is passed
 * on to the callback set with SetCompleteMotionSetCallBack.
 */
using System.Collections.Generic;
using UnityEngine;
using GameLib;

public class ExtendScrollMacroMotion : ScrollLimitedController
{
	public delegate void OnCompleteSetMotion(int idx, string pMotionID);
	private OnCompleteSetMotion onCompleteSetMotion;

	private List<MotionParam> ownMotions = new List<MotionParam>();
	private int macroSlotIdx = 0;

	public void SetCompleteMotionSetCallBack(OnCompleteSetMotion callback) { onCompleteSetMotion = callback; }

	public void SetCondition(int macroSlotNum)
	{
		ownMotions.Clear();
		// Index 0 always holds null, so grid row 0 carries no motion and each owned motion sits
		// one row later.
		ownMotions.Add(null);	// null 동작 강제 추가

		var cos = NetManager.invenCostume.MotionList;
		for(int i = 0; i < cos.Count; i++)
		{
			var p = NetTable.GetMotionParam(cos[i].motion_id);
			if(p == null) continue;
			ownMotions.Add(p);
		}

		this.macroSlotIdx = macroSlotNum;
		// The count includes the null entry: two motions with params give 3 rows.
		this.gridMaxAmount = ownMotions.Count;

		Init(true);
	}

	protected override void OnUpdateItemControll(int itemIdx, GameObject obj)
	{
		var motion = obj.GetComponentInChildren<ItemMacroMotion>();
		motion.SetListener(OnCompleteCallBack);
		motion.OnUpdate(macroSlotIdx, ownMotions[itemIdx]);
	}

	private void OnCompleteCallBack(int idx, string motionID)
	{
		if(onCompleteSetMotion != null) onCompleteSetMotion(idx, motionID);
	}
}
