/*
 * Shows a ready marker for each room slot and places the avatar row's effect pivots. Init hides
 * all markers, and OnRefreshROOM reads the players through GetPlayers and shows a marker only for
 * READY players.
 */
using System.Collections.Generic;
using GameLib;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Base room avatar_ui.
/// </summary>
public class BaseRoomAvatar_UI<T> : UIBehaviour where T : BaseRoom.PlayerInfo
{
	//Ready UI
	public GameObject[] objUserReadyStatus;
	public GameObject[] objEffectPivot;
	public RectTransform[] rectSlotLock;

	public BaseRoom.GetPlayerList<T> GetPlayers = null;


	public virtual void Init()
	{
		for( int i = 0; i < objUserReadyStatus.Length; i++ )
		{
			UpdateUI_UserReady( i, BaseRoom.UserState.EMPTY );
		}

		for( int i = 0; i < objEffectPivot.Length; i++ )
		{
			RectTransform rect = objEffectPivot[i].GetComponent<RectTransform>();
			// Pivots past index 3 on iPhone X screens get their x scaled by 1 + (1 -
			// ScreenIPhoneScale), and y is taken from the rectSlotLock entry at the same index.
			rect.anchoredPosition = new Vector2( rect.anchoredPosition.x * (1f + ( i > 3 && GameUtil.IsIPhoneX ? ( 1f - GameUtil.ScreenIPhoneScale ) : 0f )), rectSlotLock[i].anchoredPosition.y );
		}
	}


	/// <summary>
	/// Raises the refresh event.
	/// </summary>
	public void OnRefreshROOM()
	{
		if( GetPlayers != null )
		{
			List<T> list = GetPlayers();
			if( list != null )
			{
				for( int i = 0; i < list.Count; i++ )
				{
					if( list[i] == null )
						continue;

					// Slot numbers start at 1, so slot 1 maps to marker index 0.
					UpdateUI_UserReady( (int)list[i].Slot - 1, list[i].state );
				}
			}
		}
	}

	#region UPDATE : UI
	/// <summary>
	/// Updates the user ready.
	/// </summary>
	/// <param name="pSlot">P slot.</param>
	/// <param name="pState">P state.</param>
	public void UpdateUI_UserReady( int pSlot, BaseRoom.UserState pState )
	{
		objUserReadyStatus[pSlot].SetActive( pState == BaseRoom.UserState.READY );
	}

	#endregion
}
