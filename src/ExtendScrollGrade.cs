/*
 * Fills a scroll grid with the avatar grade params returned for a given grade. SetCondition loads
 * that list, stores the help-effect callback and sets the count, but it does not build the grid
 * itself. Each slot receives its param plus the shared callback.
 */
using System.Collections.Generic;
using GameLib;
using UnityEngine;


//============================================
//< 댄서 등급 리스트 스크롤 >
public class ExtendScrollGrade : ScrollLimitedController
{
	//===== < Private > ======	
	private PopDancerGrade.OnHelpEffectActivityCallback onHelpEffectActivityCallback;
	private List<GameLib.AvatarGradeParam> nowShowList;
#region mono	
	//===== < Public_Method > ======	
	public void SetCondition(int nowGrade, PopDancerGrade.OnHelpEffectActivityCallback pCallback)
	{
		onHelpEffectActivityCallback = pCallback;
		nowShowList = NetTable.GetGradeParamList(nowGrade);
		gridMaxAmount = nowShowList.Count;
	}
#endregion	
	
	//===== < Protected_Method > ======		
	protected override void OnUpdateItemControll (int itemIdx, GameObject obj)
	{	
        ItemGradeSlot item = obj.GetComponent<ItemGradeSlot>();
		item.OnUpdate(nowShowList[itemIdx], onHelpEffectActivityCallback);
	}	
}
