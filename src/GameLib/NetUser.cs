using System;
using System.Net;
using UnityEngine;

namespace GameLib
{
	[Serializable]
	public class NetUser
	{
		/// <summary>
		/// Only flagged users are included in SendKeepAlive.
		/// </summary>
		public bool isKeepAlive = false; // UDP 소켓이 살아 있는지 체크 하기위함.
		public long user_seq;
		public long ID;
		public IPEndPoint ep;

		public NetUser() { }

		/// <summary>
		/// The handlers pass one user (mostly server) where NetUDPHandler.Call takes NetUser[]:
		/// that is an array of one.
		/// </summary>
		public static implicit operator NetUser[](NetUser pUser) { return new NetUser[] { pUser }; }

		public NetUser(long pUserSeq, IPEndPoint pEndPoint, bool pIsKeepAlive)
		{
			ID = user_seq = pUserSeq;
			ep = pEndPoint;
			isKeepAlive = pIsKeepAlive;
		}
	}
}
