/*
 * Shows a mission event toggle button's mark, clear mark and "new" badge from reward state, and
 * plays a looping float-and-spin animation on it. There are two status paths:
 * SetStatus/UpdateStatus for general and attendance events, and the SetStatus/UpdateMarkStatus
 * overloads for the combined mission event button. Both store the badge flag that StopAni later
 * restores. OnEnable records the toggle's resting position, which the float tween and its stop
 * routine use as origin, and OnDisable stops both loops.
 */
using UnityEngine;
using UnityEngine.UI;
using GameLib;
using static GameLib.NetData;

public class ItemMissionEventBtn : MonoBehaviour
{
	public Toggle togMissionEvent;
	public RectTransform rectTransfTog;
	public Image imgMark;
	public Image imgIcon;
	public GameObject objNew;
	public Image imgClearMark;
	public Text txtBtnTitle;

	Vector2 AniOriginVec;
	/// <summary>
	/// Badge visibility set by the status methods and restored by StopAni when the animation stops.
	/// </summary>
	bool bBadge;

	#region ##### Unity ##### 

	public void OnDisable()
	{
		StopAni();
	}

	public void OnEnable()
	{
		// Original Pos
		if ( rectTransfTog != null )
			AniOriginVec = rectTransfTog.anchoredPosition;
	}

	#endregion //##### Unity #####

	#region ##### Custom ##### 

	// 일반 이벤트 담당.
	public void SetStatus(
		RewardHelper.RewardStatus pSuccessStatus,
		RewardHelper.RewardStatus pCompleteStatus, 
		bool pDoubleReward,
		Sprite[] pSprMark
		)
	{
		// The mark only changes when at least two sprites are given: index 1 for a double reward,
		// 0 otherwise.
		if ( pSprMark != null )
		{
			if ( pSprMark.Length >= 2 )
				imgMark.sprite = pSprMark[pDoubleReward ? 1 : 0];
		}

		UpdateStatus( pSuccessStatus, pCompleteStatus );
	}

	// 출석 이벤트 담당.
	public void UpdateStatus(
		RewardHelper.RewardStatus pSuccessStatus,
		RewardHelper.RewardStatus pCompleteStatus
		)
	{
		bool clear = ( pCompleteStatus == RewardHelper.RewardStatus.CLEAR );
		imgClearMark.gameObject.SetActive( clear );
		// The badge shows when success is CLEAR but completion is not.
		bBadge = ( pSuccessStatus == RewardHelper.RewardStatus.CLEAR && !clear );
		// Cleared buttons dim the mark to 30% gray.
		imgMark.color = !clear ? Color.white : new Color( 0.3f, 0.3f, 0.3f, 1.0f );
		objNew.SetActive( bBadge );
	}

	#region ***** ***** 미션이벤트 버튼 통합 ***** *****

	public void SetStatus( string pTxtBtnTitle, Sprite pSprIcon, bool pRewardAllComplete, bool pPossibleReward, bool pWithComplete, Sprite[] pSprMark, Sprite[] pSprClears )
	{
		txtBtnTitle.text = pTxtBtnTitle;
		imgIcon.sprite = pSprIcon;

		UpdateMarkStatus( pRewardAllComplete, pPossibleReward, pWithComplete, pSprMark, pSprClears );
	}


	public void UpdateMarkStatus( bool pClear, Sprite[] pSprMark )
	{
		// Needs at least three sprites: clear picks 1, otherwise an on toggle picks 2, otherwise
		// 0; e.g. not clear with the toggle on uses index 2.
		imgMark.sprite = pSprMark[ ( pClear ) ? 1 : ( togMissionEvent.isOn ) ? 2 : 0 ];
	}

	public void UpdateMarkStatus( bool pRewardAllComplete, bool pPossibleReward, bool pWithComplete, Sprite[] pSprMark, Sprite[] pSprClears )
	{
		bBadge = pPossibleReward;
		UpdateMarkStatus( pRewardAllComplete, pSprMark );
		objNew.SetActive( bBadge );

		// The clear sprite index is 0 when pWithComplete is set, else 1; e.g. all complete without
		// pWithComplete uses pSprClears[1]. The clear mark shows if either flag is set.
		if ( pRewardAllComplete || pWithComplete )
		{
			imgClearMark.sprite = pSprClears[ ( pWithComplete ) ? 0 : 1 ];
		}
		imgClearMark.gameObject.SetActive( pRewardAllComplete ? true : pWithComplete );
	}

	#endregion ***** ***** 미션이벤트 버튼 통합 ***** *****

	#region ***** ***** 상단 미션이벤트 공용 ***** *****

	public void AniPlay()
	{
		// Cancels running loops first so repeated calls don't stack tweens, and hides the badge
		// while animating.
		StopAni( true );

		AniMoveY();
		AniRotate();
	}

	public void StopAni( bool alreadyPlay = false )
	{
		StopAniMoveY();
		StopAniRotate();
		objNew.SetActive( alreadyPlay ? false : bBadge );
	}

	#region ***** ***** Float ***** *****

	void AniMoveY()
	{
		// Rises 6 units over 1.4 s, returns over 0.8 s, then calls itself from the completion
		// callback, so it loops until cancelled.
		LeanTween.moveLocalY( rectTransfTog.gameObject, AniOriginVec.y + 6f, 1.4f ).setEase( LeanTweenType.clamp )
				.setOnComplete(()=>
					{
						LeanTween.moveLocalY( rectTransfTog.gameObject, AniOriginVec.y, 0.8f ).setEase( LeanTweenType.linear ).setOnComplete(()=>
							{
								AniMoveY();
							} );
					});
	}

	void StopAniMoveY()
	{
		if ( rectTransfTog != null )
		{
			if ( LeanTween.isTweening( rectTransfTog.gameObject ) )
			{
				LeanTween.cancel( rectTransfTog.gameObject );

				// The position is reset only if a tween was running.
				rectTransfTog.anchoredPosition = AniOriginVec;
			}
		}
	}

	#endregion ***** ***** Float ***** *****

	#region ***** ***** Rotate ***** *****

	void AniRotate()
	{
		// Spins to 180° then 360°, 2 s each, and repeats the same way until cancelled.
		LeanTween.rotateZ( togMissionEvent.graphic.gameObject, 180f, 2f )
				.setOnComplete(()=>
					{
						LeanTween.rotateZ( togMissionEvent.graphic.gameObject, 360f, 2f ).setOnComplete(()=>
							{
								AniRotate();
							} );
					});
	}

	void StopAniRotate()
	{
		if( LeanTween.isTweening( togMissionEvent.graphic.gameObject ) )
		{
			LeanTween.cancel( togMissionEvent.graphic.gameObject );

			// Restores zero rotation after cancelling so the graphic doesn't stop mid-turn.
			togMissionEvent.graphic.GetComponent< RectTransform >().localRotation = Quaternion.Euler( Vector3.zero );
		}
	}

	#endregion ***** ***** Rotate ***** *****

	#endregion ***** ***** 상단 미션이벤트 공용 ***** *****

	#endregion //##### Custom #####
}
