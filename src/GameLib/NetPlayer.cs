/*
 * Per-player match state on top of a NetUser's identity and endpoint: slot, master and observer
 * flags, group and state, a ShieldInt score, judgement tallies, combo counters and a 256-entry
 * judge result array.
 */
using System;
using System.Net;
using UnityEngine;
namespace GameLib
{
	[Serializable]
	public class NetPlayer : NetUser
	{
		public int slot;
		public long gameCouple = -1;
		public AvatarController avatarController;
		public string GetNick {
			get {
				// Prefers the avatar's nickname. With a controller but no avatarBase it yields an
				// empty string, and only with no controller does it fall back to Nick, which stays
				// null after the first constructor.
				return avatarController != null ? avatarController.avatarBase != null ? avatarController.avatarBase.GetNickname() : string.Empty : Nick;
			}
		}
		public ShieldInt score = new ShieldInt();
		public int xPerfect;
		public int Perfect;
		public int Great;
		public int Cool;
		public int Bad;
		public int Miss;
		public int currentChabo;
		public int petState = 0;

		public bool isMaster; // 게임으로 들어가기 전에 선정됨. 
		public bool isObserver; // Observer

		public NET_PLAYER_GROUP group;
		public NET_PLAYER_STATE state;
		public int latestJudge;
		public int combo;
		public int chancelevel;
		public int[] judgeResults = new int[256];   // by chabo, which the stages share as a byte
		public int missCombo;
		
		string Nick;

		public NetPlayer() { }

		public NetPlayer(long pUserSeq, AvatarController pAvatar, IPEndPoint pEndPoint, int pSlot, bool pIsMaster, int pChanceLevel, NET_PLAYER_GROUP pGroup)
			: base(pUserSeq, pEndPoint, false)
		{
			avatarController = pAvatar;
			slot = pSlot;
			isMaster = pIsMaster;
			chancelevel = pChanceLevel;
			group = pGroup;
		}

		public NetPlayer(long pUserSeq, AvatarController pAvatar, IPEndPoint pEndPoint, int pSlot, bool pIsMaster, string pNick, bool pIsObserver)
			: base(pUserSeq, pEndPoint, false)
		{
			avatarController = pAvatar;
			slot = pSlot;
			isMaster = pIsMaster;
			Nick = pNick;
			isObserver = pIsObserver;
			group = NET_PLAYER_GROUP.NONE;
		}
	}
}
