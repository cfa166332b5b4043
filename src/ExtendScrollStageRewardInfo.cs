/*
 * Shows a finished stage's extra rewards in a scroll grid, then plays the level-up and new-episode
 * popups one after the other. SetCondition must run first to store the result and set the item
 * count. UpdateGrid then builds or refreshes the grid and starts the popup sequence, which
 * re-enables back navigation when it ends.
 */
using UnityEngine;
using System.Collections;
using static GameLib.NetData;
using GameLib;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

public class ExtendScrollStageRewardInfo : ScrollLimitedController
{
	public Story_Result_Popup sfxResult;
	ImmediateAllGameResult rewardData;
	
	[MethodImpl(MethodImplOptions.NoInlining)]
	public void SetCondition(ImmediateAllGameResult pData)
	{
		this.rewardData = pData;
		
		this.gridMaxAmount = rewardData.ex_reward.Count;
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	public void UpdateGrid()
	{
		// The first call initialises the grid; later calls only refresh the existing items.
		if(isCompleteGridLoad == false)
		{
			Init(true);
		}
		else
		{
			UpdateItems();
		}
		
		CheckInitAndLvEp();
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	void CheckInitAndLvEp()
	{
		// A popup plays only when the level or episode number rose between the before and after
		// results.
		bool bIsLvup = rewardData.before.lvl < rewardData.after.lvl;
		bool bIsEpiOpen = rewardData.before.episode < rewardData.after.episode;
		
		StartCoroutine(ShowSfx(bIsLvup, rewardData.after.lvl, bIsEpiOpen, rewardData.after.episode));
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	IEnumerator ShowSfx(bool bLvUp, int pLv, bool bEpiOpen, int pEpi)
	{
		bool bShowSfx = true;
		
		// wait end sfx
		if(bLvUp)
		{
			bShowSfx = true;
			SetParentsSfx(bShowSfx);
			sfxResult.Show(Story_Result_Popup.STORYMODE_RESULT_POPUP_STATE.LEVEL_UP, pLv,
			               () => {
				SetParentsSfx(false);
				bShowSfx = false;
			});
			
			// The popup's close callback clears bShowSfx, so the coroutine waits frame by frame
			// until it closes; a half-second pause then follows before the episode popup.
			while(bShowSfx)
				yield return WaitSecond.EndOfFrame;

			yield return WaitSecond.Get(0.5f);
		}

		if(bEpiOpen)
		{
			bShowSfx = true;
			SetParentsSfx(bShowSfx);
			sfxResult.Show(Story_Result_Popup.STORYMODE_RESULT_POPUP_STATE.NEW_EPISODE_OPEN, pEpi,
			               () => {
				SetParentsSfx(false);
				bShowSfx =false;
			});
			
			while(bShowSfx)
				yield return WaitSecond.EndOfFrame;
		}
		
		// Runs even when neither popup was shown.
		UISceneController.Instance.IsAllowMoveBack = true;
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	void SetParentsSfx(bool pShow)
	{
		// While shown, the popup is moved to the scene root; afterwards it returns under this
		// object's great-grandparent. Scale is reset because SetParent keeps world scale and so
		// can alter localScale.
		Transform parentNode = pShow ? null : transform.parent.parent.parent;
		sfxResult.transform.SetParent(parentNode);
		
		sfxResult.transform.localScale = Vector3.one;
	}

	#region ScrollLimitedController

	[MethodImpl(MethodImplOptions.NoInlining)]
	protected override void OnUpdateItemControll(int itemIdx, GameObject obj)
	{
		RewardBase view = obj.GetComponent<RewardBase>();
		view.UpdateReward(rewardData.ex_reward[itemIdx]);
	}
	#endregion
}
