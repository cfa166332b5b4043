/*
 * Builds the candidate list for a two-slot team picker and tracks which friend sits in each slot
 * in SelectFriendIndexList. SetCondition fills friendList with tutorial NPCs first, then stored
 * friends past the hire cooldown, then the given players by descending user_seq, and auto-fills
 * both slots. Every add or remove goes through OnCallback, whether from grid items, auto-selection
 * or the crown NPC toggle; it updates a slot and fires the register or unregister listener. The
 * register listener is invoked without a null check, so set it before SetCondition.
 */
using UnityEngine;
using static GameLib.NetData;
using GameLib;
using System.Collections.Generic;
using System;
using System.Runtime.CompilerServices;

public class ExtendScrollSetTeam : ScrollLimitedController
{
	public delegate void OnRegisterAvatar(User friend, int position);
	public delegate void UnRegiserAvatar(int position);

	// GridItem View List
	private static readonly string KEY_NPC = "npc00{0}"; 
	private List<Friend> friendList = new List<Friend>();

	// Register Avatar event
	OnRegisterAvatar onRegisterCallback;
	UnRegiserAvatar onUnRegisterCallback;

	// 선택된 유저 index list
	public List<long?> SelectFriendIndexList; // 0: PartnerA, 1: PartnerB

	// Grid Item Control
	bool isControl = false;
	
	[MethodImpl(MethodImplOptions.NoInlining)]
	public void SetRegisterAvatarListenner(OnRegisterAvatar callback)
	{
		onRegisterCallback = callback;
	}
	

	[MethodImpl(MethodImplOptions.NoInlining)]
	public void SetUnRegisterAvatarListenner(UnRegiserAvatar callback)
	{
		onUnRegisterCallback = callback;
	}
	

	
	[MethodImpl(MethodImplOptions.NoInlining)]
	public void SetCondition(List<Friend> playerList)
	{
		// Friends hired at or after this moment are still on cooldown and are left out below.
		DateTime limitTime = NetManager.ServerTime.AddMinutes (-UIHelper.FILTER_HIRE_TIME_MINUTE);	// 고용 제한시간
		
		friendList.Clear ();
		// Before tutorial phase A2 is complete, each matching NPC is moved to the front and
		// removed from the caller's list, so it is not appended a second time at the end.
		if(!GameConfiguration.Instance.IsTutoComplete(TutorialMgr.Phase.A2))
		{
			for(int i =0;i<2;i++){
				string keyNPC = string.Format(KEY_NPC, i+1);
				Friend npc = null;
				for(int j=0;j<playerList.Count;j++){
					if(playerList[j].nickname.Equals(keyNPC)){
						npc = playerList[j];
						break;
					}
				}
				
				if(npc != null)
				{
					friendList.Add(npc);
					playerList.Remove(npc);
				}
			}
		}
		
		for(int i=0;i<NetManager.invenFriends.Count;i++)									// 인벤에 보관중인 친구 중
		{
			Friend tInv = NetManager.invenFriends[i];
			
			if(tInv.last_hire_dt < limitTime)												// 마지막으로 고용된 시간이 (현재시간 - 고용제한시간) 보다 작으면
			{
				friendList.Add(tInv);																	// 목록에 표시
			}
		}
		
		// Sorts the caller's list in place, highest user_seq first, so the caller's list is
		// changed by this call.
		playerList.Sort((x,y) => y.user_seq.CompareTo(x.user_seq));
		friendList.AddRange(playerList);
		
		this.gridMaxAmount = friendList != null ? friendList.Count : 0;
		
		isControl = true;
		
		
		// This fills the slots from the first two entries, as far as the list has candidates for
		// them.
		SetAutoSelectFriend ();
	}
	
	/// <summary>
	/// Turning crown mode off re-enables item control and redraws. Turning it on moves the last
	/// entries of friendList into the slots, one entry per slot. Entries already seated are marked
	/// in tarModify, and the rest go to npcList. This needs friendList to hold at least as many
	/// entries as there are slots.
	/// </summary>
	[MethodImpl(MethodImplOptions.NoInlining)]
	public void SetCrownAutoSelectNpc(bool pisSet)
	{
		List<Friend> npcList;
		
		isControl = !pisSet;
		if(pisSet == false)
		{
			UpdateItems();
			return;
		}
		
		npcList = new List<Friend>();
		
		// 들어가 있는 NPC 체크 ( 기존 팀원과 크라운 팀원 일치를 확인하여 체크해서 아직 안들어와있는 NPC를 넣는다.)
		bool[] tarModify = new bool[SelectFriendIndexList.Count];
		for(int i=0; i<SelectFriendIndexList.Count; ++i)
		{
			Friend isFriend = friendList[friendList.Count-1-i];
			
			int tarUpdataIdx = -1;
			for(int j=0; j<SelectFriendIndexList.Count; j++)
			{
				if(SelectFriendIndexList[j] != null && SelectFriendIndexList[j] == isFriend.user_seq)
				{
					tarUpdataIdx = j;
					break;
				}
			}
			
			if(tarUpdataIdx < 0)
			{
				npcList.Add(isFriend);
			}
			else
			{
				tarModify[tarUpdataIdx] = true;
			}
		}
		
		// For example, with slots [5, null] and neither of the last two entries seated, both slots
		// are emptied (OnCallback skips the null one), and the entries then fill slots 0 and 1.
		if(npcList.Count == SelectFriendIndexList.Count)
		{
			// Remove
			for( int j=0; j<SelectFriendIndexList.Count; j++)
			{
				Friend pFriend = null;
				for(int i=0; i<friendList.Count; i++)
				{
					if(friendList[i].user_seq == SelectFriendIndexList[j] && SelectFriendIndexList[j] != null)
					{
						pFriend = friendList[i];
						break;
					}
				}
				
				OnCallback(ItemSetTeam.Act.Remove, pFriend );
			}
			
			// Add
			for(int i=0; i<npcList.Count;i++)
			{
				OnCallback(ItemSetTeam.Act.Add, npcList[i] );
			}
		}
		else
		{
			// 정원보다 크라운을 켠 NPC가 적을때 => 들어가 있는 NPC를 빼고 넣기
			for(int i=0; i<npcList.Count; i++)
			{
				// For example, with slots [1, 7] and last entries 1 and 2, slot 0 is marked, so 7
				// leaves slot 1 and entry 2 takes that freed slot.
				for(int j=0; j<SelectFriendIndexList.Count; j++)
				{
					if(tarModify[j])
						continue;
					
					Friend pFriend = null;
					for(int k=0; k<friendList.Count; k++)
					{
						if(friendList[k].user_seq == SelectFriendIndexList[j] && SelectFriendIndexList[j] != null)
						{
							pFriend = friendList[k];
							break;
						}
					}
					
					OnCallback(ItemSetTeam.Act.Remove, pFriend );
					OnCallback(ItemSetTeam.Act.Add, npcList[i] );
					tarModify[j] = true;
				}
			}
		}
		
		tarModify = null;
		npcList.Clear();
		npcList = null;
		
		UpdateItems();
	} // method

	[MethodImpl(MethodImplOptions.NoInlining)]
	private void SetAutoSelectFriend()
	{
		// Resets both slots to empty, then fills them from the first two entries, as far as the
		// list has them.
		SelectFriendIndexList = new List<long?>(new long?[2]);
		
		if(friendList.Count > 0)
			OnCallback(ItemSetTeam.Act.Add,friendList[0]) ;
		if(friendList.Count > 1)
			OnCallback(ItemSetTeam.Act.Add, friendList [1]);
	}
	
	#region ScrollLimitedController
	[MethodImpl(MethodImplOptions.NoInlining)]
	protected override void OnUpdateItemControll(int itemIdx, GameObject obj)
	{
		ItemSetTeam view = obj.GetComponentInChildren<ItemSetTeam>();
		view.Index = itemIdx;
		// Highlights the item when its friend occupies a slot; passing OnCallback routes the
		// item's taps back to the slot logic.
		bool willActive = SelectFriendIndexList.Contains(friendList[itemIdx].user_seq);
		view.OnUpdate(friendList[itemIdx], OnCallback, willActive, isControl);
		// 닉네임 UI 위치 재설정
		view.gradationNickName.SetViewPos(3.6f, -0.75f);
	}
	#endregion
	
	[MethodImpl(MethodImplOptions.NoInlining)]
	private bool OnCallback(ItemSetTeam.Act act, Friend friend, Action<bool> activeCallBack = null)
	{
		// Returns false when nothing changed: a null friend; on Add, a friend already seated or no
		// free slot; on Remove, a friend not seated or no unregister listener.
		if(friend == null)
			return false;
		
		// 이미 지정되어 있는 아바타인지 확인
		bool isSelected = SelectFriendIndexList.Contains (friend.user_seq);
		if(act == ItemSetTeam.Act.Add)
		{
			// 이미 지정되어 있는 아바타 임
			if(isSelected)
				return false;
			
			// 체크 가능한 컨트롤 위치를 찾아서 UI에 배치
			int newPos = SelectFriendIndexList.IndexOf(null);
			// Add takes the lowest free slot and does nothing when both slots are taken.
			if(newPos < 0)
			{
				return false;
			}
			
			SelectFriendIndexList[newPos] = friend.user_seq;
			onRegisterCallback.Invoke(friend, newPos);
			
			if(activeCallBack != null)
			{
				activeCallBack(true);
			}
		}
		else
		{
			// check if user is already registed
			if(onUnRegisterCallback == null || !isSelected)
				return false;
			
			int avatarIdx = SelectFriendIndexList.IndexOf(friend.user_seq);
			SelectFriendIndexList[avatarIdx] = null;
			
			// unregister on set team
			onUnRegisterCallback.Invoke(avatarIdx);
			
			if(activeCallBack != null)
			{
				activeCallBack(false);
			}
		}
		
		return true;
	}
}
