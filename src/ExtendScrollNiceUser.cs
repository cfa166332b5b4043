/*
 * Drives a limited scroll grid of user items in one of two modes. SetRankerCondition or
 * SetFanCondition picks the source list and sets the item count and vertical view range. The
 * override then fills each item GameObject from that list by index. Detail and gift clicks on
 * items are forwarded to listeners registered from outside.
 */
using System.Collections.Generic;
using UnityEngine;
using static GameLib.NetData;

public class ExtendScrollNiceUser : ScrollLimitedController
{
	public delegate void OnGiftUserCallback( long pUserSeq, string pNickName );
	OnGiftUserCallback onGiftCallback;

	MainUINiceRank.OnReqDetailCallback onDetailCallback;

	bool isRankingGrid;
	List<InQueryNiceFans.NiceFan> fanList;
	List<InQueryNiceRanking.NiceRank> rankList;

	float ViewMinPosY;
	float ViewMaxPosY;

	
	#region ▣▣▣▣▣ 외부 구현 ▣▣▣▣▣

	public void SetGiftListener( OnGiftUserCallback pCallback )
	{
		onGiftCallback = pCallback;
	}

	public void SetDetailListener( MainUINiceRank.OnReqDetailCallback pCallback )
	{
		onDetailCallback = pCallback;
	}

	#endregion ▣▣▣▣▣ 외부 구현 ▣▣▣▣▣


	#region ▣▣▣▣▣ 상황별 설정 ▣▣▣▣▣

	public void SetRankerCondition( List<InQueryNiceRanking.NiceRank> pRankList, float pMax, float pMin )
	{
		isRankingGrid = true;

		rankList = pRankList;
		gridMaxAmount = rankList.Count;

		ViewMinPosY = pMin;
		ViewMaxPosY = pMax;
	}

	public void SetFanCondition( List<InQueryNiceFans.NiceFan> pFanList, float pMax, float pMin )
	{
		isRankingGrid = false;

		fanList = pFanList;
		gridMaxAmount = fanList.Count;
		
		ViewMinPosY = pMin;
		ViewMaxPosY = pMax;
	}

	/// <summary>
	/// Requires SetFanCondition first, since it searches fanList. For each sequence, only the first
	/// fan with that user_seq is set to "n", and unknown sequences are skipped. UpdateItems then
	/// redraws the items.
	/// </summary>
	public void DisableGiftCondition( List<long> pSeqList )
	{
		for ( int i = 0; i < pSeqList.Count; i++ )
		{
			int findIndex = -1;
			for ( int j = 0; j < fanList.Count; j++ )
			{
				if ( fanList[j].user_seq == pSeqList[i] )
				{
					findIndex = j;
					break;
				}
			}

			if ( findIndex >= 0 )
				fanList[findIndex].enable_fs = "n";
		}

		UpdateItems();
	}

	#endregion ▣▣▣▣▣ 상황별 설정 ▣▣▣▣▣



	#region ▣▣▣▣▣ 오버라이드 ▣▣▣▣▣

	protected override void OnUpdateItemControll( int itemIdx, GameObject obj )
	{
		ItemNiceUser user = obj.GetComponent< ItemNiceUser >();
		// The lambda reads onDetailCallback when clicked rather than when bound, so a listener set
		// later still applies; with none set the click does nothing.
		user.SetDetailListener( (seq)=>
		{
			if ( onDetailCallback != null )
				onDetailCallback( seq );
		} );

		if ( isRankingGrid )
		{
			user.OnUpdateRanker( rankList[itemIdx] );
		}
		else
		{
			// The gift listener is wired only in fan mode, so ranking items get none here.
			user.SetGiftListener( (seq, nick) =>
				{
					if ( onGiftCallback != null )
						onGiftCallback( seq, nick );
				} );

			user.OnUpdateFan( fanList[itemIdx] );
		}

		// Takes max before min, the reverse of the order the two condition setters receive them.
		user.gradationNickName.SetViewPos( ViewMaxPosY, ViewMinPosY );
	}

	#endregion ▣▣▣▣▣ 오버라이드 ▣▣▣▣▣
}
