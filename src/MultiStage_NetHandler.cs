/*
 * Handles UDP traffic for multi-stage play. Init must run before any call: it borrows the client,
 * owner and server from NetUDPController's main handler and binds multiStage to a scene object of
 * type T. Outgoing methods send a named remote call to the server. Incoming handlers with the same
 * names read NetMessage fields in a fixed order and pass the results to multiStage when it is set.
 * MultiStageResult decodes the end-of-stage reward message.
 */
using UnityEngine;
using GameLib;
using System.Net;


public class MultiStage_NetHandler : NetUDPHandler {
	public MultiStageBase multiStage;


	public class MultiStageResult {
		public int den;
		public int bonus_den;
		public int exp;
		public int bonus_exp;
		public int before_lev;
		public int before_exp;
		public int before_maxExp;
		public int before_epi;
		public int after_lev;
		public int after_exp;
		public int after_maxExp;
		public int after_epi;
		public int user_cnt;
		public long[] userSeqs;
		public int[] scores;
		public int[] xPerfect;
		public int[] perfect;
		public int[] great;
		public int[] cool;
		public int[] bad;
		public int[] miss;
		public int[] syncPerfect;
		public int[] chanceLevel;
		public int bp;
		public int cp;
		public int petOn;
		public int djBoxOn;
		public int kissOn;
		public int syncPerfectOn;
		public int bonus_cp;
		public int bonus_bp;
		public int buff_exp;
		public int buff_den; 
		public int buff_Gem;
		public int buff_cp;
		public int buff_bp;
		public int vipOn;
		public int after_to;

		
		/// <summary>
		/// Each read advances the message, so the field order must match the sender's layout
		/// exactly. Exceptions are swallowed: fields read before a failure keep their values, later
		/// fields stay at their defaults, and the arrays stay null if the failure comes before they
		/// are allocated.
		/// </summary>
		public MultiStageResult(NetMessage pNetMsg) {
			try {
				// int              
				den = pNetMsg.Int32;
				bonus_den = pNetMsg.Int32;
				exp = pNetMsg.Int32;
				bonus_exp = pNetMsg.Int32;
				// level
				before_lev = pNetMsg.UInt8;				
				before_exp = pNetMsg.Int32;
				before_maxExp = pNetMsg.Int32;
				before_epi = pNetMsg.UInt8;	
				
				// level             
				after_lev = pNetMsg.UInt8;				
				after_exp = pNetMsg.Int32;
				after_maxExp = pNetMsg.Int32;
				after_epi = pNetMsg.UInt8;	

				//총 유저수
				user_cnt = pNetMsg.UInt8;

				
				// The per-user arrays are parallel by index and sized by a single byte, so they
				// hold 0 to 255 entries.
				userSeqs = new long[user_cnt];
				scores = new int[user_cnt];
				xPerfect = new int[user_cnt];
				perfect = new int[user_cnt];
				great = new int[user_cnt];
				cool = new int[user_cnt];
				bad = new int[user_cnt];
				miss = new int[user_cnt];
				syncPerfect = new int[user_cnt];
				chanceLevel = new int[user_cnt];
				for (var idx=0; idx<user_cnt; idx++) {
					//유저별 정보
					userSeqs[idx] = pNetMsg.Int64;
					scores[idx] = pNetMsg.Int32;
					xPerfect[idx] = pNetMsg.Int16;
					perfect[idx] = pNetMsg.Int16;
					great[idx] = pNetMsg.Int16;
					cool[idx] = pNetMsg.Int16;
					bad[idx] = pNetMsg.Int16;
					miss[idx] = pNetMsg.Int16;
					syncPerfect[idx] = pNetMsg.Int16;
					chanceLevel[idx] = pNetMsg.UInt8;
				}
				bp = pNetMsg.Int16;
				cp = pNetMsg.Int16;
				
				petOn = pNetMsg.UInt8;
				djBoxOn = pNetMsg.UInt8;
				kissOn = pNetMsg.UInt8;
				syncPerfectOn = pNetMsg.UInt8;
				
				// The wire order differs from the field declarations, with bonus_bp read after the
				// buffs. Follow the reads, not the declarations.
				bonus_cp = pNetMsg.Int16;
				
				buff_exp = pNetMsg.Int16;
				buff_den = pNetMsg.Int16;
				buff_Gem = pNetMsg.Int16;
				buff_cp = pNetMsg.Int16;
				buff_bp = pNetMsg.Int16;
				bonus_bp = pNetMsg.Int16;
				
				vipOn = pNetMsg.UInt8;
				
				after_to = pNetMsg.Int16;
			} catch (System.Exception) {}
		}    
	}
	
	
	public virtual MultiStage_NetHandler Init<T>() where T : MultiStageBase  {
		// The handler reuses the main handler's socket and server endpoint instead of opening its
		// own.
		isKeepAliveEnabled = false;
		netUdpClient = NetUDPController.Instance.mainHandler.netUdpClient;
		owner = NetUDPController.Instance.mainHandler.owner;
		server = NetUDPController.Instance.mainHandler.server;

		// If the scene has no object of type T this is null, and the incoming handlers then skip
		// forwarding.
		multiStage = GameObject.FindObjectOfType<T>();
		return this;
	}   
	
	//Net_EnterPlayer
	public void EnterPlayer( int pState, int pRankPT ) {
		// The ints are cast to byte, so values above 255 wrap. For example, 300 is sent as 44.
		Call( "Net_EnterPlayer", ( byte ) pState, ( byte ) pRankPT, server );
	}

	public void SetData( int pIndex, string pData ) {
		Call( "Net_PVP_Set_Data", ( byte ) pIndex, pData, server );
	}

	public void GetData( int pIndex ) {
		Call( "Net_PVP_Get_Data", ( byte ) pIndex, server );
	}

	public override void keepalive(NetMessage pNetMsg)
	{
		if( null != multiStage )
		{
			// Every keepalive reports the sender and its endpoint to the stage before the base
			// handling runs.
			multiStage.OnReciveUpdatePlayer( pNetMsg.sender, pNetMsg.endPoint );
		}

		base.keepalive (pNetMsg);
	}

	public void Net_PVP_Get_Data( NetMessage pNetMsg ) {
		string data = pNetMsg.String;
		// A null or empty payload is dropped without notifying the stage.
		if( string.IsNullOrEmpty( data ) )
		{
			return;
		}
		if( null != multiStage )
		{
			multiStage.OnReciveSlotData(data);
		}
	}
	public virtual void Net_EnterPlayer(NetMessage pNetMsg) {
		int userCnt = pNetMsg.UInt8;
		int[] userPoints =  new int[userCnt];
		long[] userSeqs = new long[userCnt];
		IPEndPoint[] userEndPoints = new IPEndPoint[userCnt];
		for (var idx=0; idx<userCnt; idx++) {
			userSeqs[idx] = pNetMsg.Int64;
			// Each user entry is read as an address string followed by an Int32 port.
			// IPAddress.Parse throws on a malformed string, and this method has no catch.
			userEndPoints[idx] = new IPEndPoint(IPAddress.Parse(pNetMsg.String), pNetMsg.Int32);
			userPoints[idx] = pNetMsg.UInt8;
		}
		// After the users come the mission state and mission flag, then the monster count and that
		// many Int64 sequence numbers.
		byte pMissionState = pNetMsg.UInt8;
		byte pMissionOn = pNetMsg.UInt8;
		byte monsterCount = pNetMsg.UInt8;
		long[] pMonsterSeq = new long[ monsterCount ];
		for (int index = 0 ; index < monsterCount ; ++index )
		{
			pMonsterSeq[ index ] = pNetMsg.Int64;
		}
		if (null != multiStage) {
			// Only a mission state of exactly 1 is passed as true.
			multiStage.OnReciveEnterPlayer(userSeqs, userEndPoints, userPoints, pMissionState==1, pMissionOn, pMonsterSeq);
		}
	}

}
