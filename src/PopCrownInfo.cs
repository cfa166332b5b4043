/*
 * Shows crown groups and stats for one crown type. Init calls OnLeave unless both crownDic and
 * crownMatarialDic hold the type, then sets a title chosen by type and passes the type and
 * stat_grid to group_grid.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using static GameLib.NetData;
using GameLib;

public class PopCrownInfo : UIBasePopup
{
	[SerializeField] Text					txtTitle;
	[SerializeField] Button					BtnClose;
	[SerializeField] ExtendScrollCrownGroup	group_grid;
	[SerializeField] ExtendScrollCrownStatInfo stat_grid;

	/// <summary>
	/// The close listener is added once here rather than on each Init.
	/// </summary>
	protected override void Awake()
	{
		BtnClose.onClick.AddListener( SingletonWithMono<PopupManager>.Instance.ClosePopup );
	}


	public void Init( CrownHelper.CrownType pType )
	{
		if(!NetTable.crownDic.CheckKey(pType) ) {
			OnLeave();
			return;
		}

		if(!NetTable.crownMatarialDic.CheckKey( pType ) ) {
			OnLeave();
			return;
		}

		switch ( pType ) {
			case CrownHelper.CrownType.s:
				txtTitle.text = NetTable.GetUITxt( "crown_story_pop" );
				break;
			case CrownHelper.CrownType.d:
				txtTitle.text = NetTable.GetUITxt( "crown_dancing_pop" );
				break;
			case CrownHelper.CrownType.b:
				txtTitle.text = NetTable.GetUITxt( "crown_score_pop" );
				break;
			case CrownHelper.CrownType.t:
				txtTitle.text = NetTable.GetUITxt( "crown_tournament_pop" );
				break;
			// Any other type returns with the title unchanged and the grid not initialized, while
			// the popup stays open.
			default:
				return;
		}

		group_grid.OnInit( pType, stat_grid );
	}
}
