/*
 * Drives one scripted bot player through a club match as a chain of coroutine states run by
 * ControllerBase. SetBot stores the bot's seq and enters SPWAN. SPWAN resolves the game server,
 * sends a leave and then a join-room datagram, and moves to GEN_COMPLETE, where a keepalive loop
 * starts. SetReady(true) moves the bot to INGAME. From there each state waits on the ClubStage's
 * own state, sends its UDP messages for entering, voting, scores, partners and the play end, and
 * then hands over to the next state. Every send uses botIds, udpSocket and serverEP, so SPWAN must
 * finish before SetReady or SetExit is called.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

using System.Net;
using System.Net.Sockets;

using GameLib;

public class ClubBotAvatar : ControllerBase<AVATAR_BOT_STATE> 
{
	/// <summary>
	/// Set in Awake, so it points at the last bot to wake.
	/// </summary>
	public static ClubBotAvatar Instance; 

	/// <summary>
	/// Seq sent as the first parameter of every message. SetBot accepts a new seq only while this
	/// is 0 or below, and STATE_CREATE resets it to -1.
	/// </summary>
	public long botIds = 0;
	/// <summary>
	/// Seq the bot votes for. STATE_WAIT_SYNC replaces it whenever no player in club.inPlayers has
	/// this seq.
	/// </summary>
	public long toVoteSeqs = 0;


	Socket udpSocket;
	EndPoint serverEP;

	
	public ClubStage club = null;

	void Awake() 
	{
		Instance = this;
	}

	/// <summary>
	/// A positive seq that is already set makes this a no-op, so a bot that is spawning or playing
	/// cannot be rebound.
	/// </summary>
	public void SetBot( long pSeq )
	{
		if( botIds >0 )
		{
			return;
		}
		botIds = pSeq;
		SetState(AVATAR_BOT_STATE.SPWAN);
	}

	//========= state 

	
	protected IEnumerator STATE_CREATE()
	{
		// Clears the seq so a later SetBot is accepted.
		botIds = -1;
		while( currentState== AVATAR_BOT_STATE.CREATE )
		{
			yield return WaitSecond.EndOfFrame;
		}
		yield break;
	}

	
	protected IEnumerator STATE_SPWAN()
	{
		// Keeps this object, with its socket and coroutines, across scene loads.
		DontDestroyOnLoad(this.gameObject);
		
		udpSocket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp) ;
		
		var room = GameObject.FindObjectOfType<PVPRoom>();
		// The room seq is read here and sent later in qJoinRoom.
		int roomSeq = room.GetSeq;

		 
		try
		{
			// The first resolved IPv4 address is used. If the lookup throws, serverEP keeps whatever
			// value it had before.
			IPHostEntry iph = Dns.GetHostEntry(DynamicEnvironment.NowGameServer.host);
			// If there is no IPv4 address, Find returns null and the IPEndPoint constructor
			// throws. The catch then leaves serverEP unchanged.
			serverEP = new IPEndPoint(System.Array.Find(iph.AddressList, a => a.AddressFamily == AddressFamily.InterNetwork), DynamicEnvironment.NowGameServer.PortPlayServer() );
		}
		catch(System.Exception e)
		{
			Debug.LogException(e);
		}
		// Without an endpoint the coroutine ends with no state change, so the bot stays in SPWAN
		// and KeepAlive never starts.
		if( serverEP == null )
		{
			yield break;
		}

		// Each message is the bot seq, then a command string, then its arguments. MSG gives the
		// bytes sent as one datagram.
		NetMessage msg = new NetMessage();
		msg.SetParam( botIds );
		msg.SetParam( "qLeave" );
		
		byte[] buff = msg.MSG;
		
		udpSocket.SendTo(buff, buff.Length , SocketFlags.None, serverEP );	

		yield return WaitSecond.Get(2);

		//다른 UDP 서버에 요청하는 부분.
		msg = new NetMessage();
		msg.SetParam( botIds );
		msg.SetParam( "qJoinRoom" );
		msg.SetParam( roomSeq );
		msg.SetParam( "" );		
		buff = msg.MSG;
		
		udpSocket.SendTo(buff, buff.Length , SocketFlags.None, serverEP );	
		
		// UDP gives no reply to wait for, so the state advances as soon as both datagrams are
		// sent.
		SetState(AVATAR_BOT_STATE.GEN_COMPLETE);
		yield break;
	}

	
	protected IEnumerator STATE_GEN_COMPLETE()
	{
		// Stopping first means returning here through SetReady(false) does not leave two keepalive
		// loops running.
		StopCoroutine( "KeepAlive");
		StartCoroutine( "KeepAlive");
		while( currentState== AVATAR_BOT_STATE.GEN_COMPLETE )
		{		
			yield return WaitSecond.EndOfFrame;
		}
		yield break;
	}
	
	/// <summary>
	/// Sends 2 for ready and 1 for not ready, then moves to INGAME or back to GEN_COMPLETE.
	/// </summary>
	public void SetReady(bool pIsReady)
	{
		NetMessage msg = new NetMessage();
		msg.SetParam( botIds );
		msg.SetParam( "qReady" );
		msg.SetParam( pIsReady ? 2 : 1 );
		byte[] buff = msg.MSG;
		udpSocket.SendTo(buff, buff.Length , SocketFlags.None, serverEP );	
		if( pIsReady )
		{
			SetState(AVATAR_BOT_STATE.INGAME);
		}else{
			
			SetState(AVATAR_BOT_STATE.GEN_COMPLETE);
		}
	}
	
	/// <summary>
	/// Destroys only this component. The GameObject kept by DontDestroyOnLoad stays in place.
	/// </summary>
	public void SetExit()
	{		
		NetMessage msg = new NetMessage();
		msg.SetParam( botIds );
		msg.SetParam( "qLeave" );
		
		byte[] buff = msg.MSG;
		 
		udpSocket.SendTo(buff, buff.Length , SocketFlags.None, serverEP );	
		StopCoroutine( "KeepAlive");
		udpSocket.Close();
		DestroyImmediate( this);
	}
	 
	
	protected IEnumerator STATE_INGAME()
	{
		// Each pass finds the stage, waits until it reaches WAIT or later, and resends
		// Net_EnterPlayer every half second until inPlayers lists this bot.
		while( true )
		{	
			club = GameObject.FindObjectOfType<ClubStage>();
			while( null ==club)
			{
				club = GameObject.FindObjectOfType<ClubStage>();
				yield return WaitSecond.Get(0.5f);
			} 
			// Entering is only tried once the stage has reached WAIT.
			while( club.currentState < CLUB_STATE.WAIT )
			{
				yield return  WaitSecond.EndOfFrame;
			}
			// The check comes before the send, so once the enter has taken effect the loop ends
			// instead of sending again.
			if(club.inPlayers.FindIndex(user=>user.user_seq==botIds)>=0)
			{
				break;
			}
				
			NetMessage msgEnter = new NetMessage();
			msgEnter.SetParam( botIds );
			msgEnter.SetParam( "Net_EnterPlayer" );
			msgEnter.SetParam( (byte)1);
			msgEnter.SetParam( (byte)1 );
			byte[] buffEnter = msgEnter.MSG;	
			udpSocket.SendTo(buffEnter, buffEnter.Length , SocketFlags.None, serverEP );		
			yield return 	WaitSecond.Get(0.5f);
		}
		SetState(AVATAR_BOT_STATE.WAIT_SYNC);
		yield break;
	}

	protected IEnumerator STATE_WAIT_SYNC()
	{
		// This state and every later one use the club found by STATE_INGAME.
		while( club.currentState != CLUB_STATE.VOTE )
		{
			yield return WaitSecond.EndOfFrame;
		}
		// The vote lands a random 1.5 to 7.5 seconds after VOTE begins.
		yield return WaitSecond.Get(UnityEngine.Random.Range(1.5f, 7.5f));

		// Makes two passes, half a second apart. Each pass rechecks the target and asks CLUBBot
		// for a new one when the target has left, so the two votes can differ.
		for( int voteCount = 2; voteCount > 0; voteCount-- )
		{
			bool isTargetGone = club.inPlayers.FindIndex(user=>user.user_seq == toVoteSeqs) < 0;
			if( isTargetGone )
			{
				toVoteSeqs = CLUBBot.Instance.GetToSeqIncludeUser(botIds);
			}
			// When IsSendBotResult is set, the vote goes straight to CLUBBot and nothing is sent
			// over UDP.
			if( CLUBBot.Instance.IsSendBotResult )
			{
				CLUBBot.Instance.OnReciveVote(botIds, toVoteSeqs);
			}
			else
			{
				NetMessage msg = new NetMessage();
				msg.SetParam( botIds );
				msg.SetParam( "qVote" );
				msg.SetParam( toVoteSeqs );
				byte[] buff = msg.MSG;
				udpSocket.SendTo(buff, buff.Length , SocketFlags.None, serverEP );
			}
			yield return WaitSecond.Get(0.5f);
		}
		SetState(AVATAR_BOT_STATE.PRTIME);
		yield break;
	}
	
 	protected IEnumerator STATE_PRTIME()
	{
		// Waits for PRTIME to begin, then sends one score per timeMADI interval, each wait 0.1 s
		// shorter, until the stage leaves PRTIME.
		while( club.currentState != CLUB_STATE.PRTIME )
		{
			yield return null;
		}
		while( club.currentState== CLUB_STATE.PRTIME )
		{
			yield  return WaitSecond.Get(club.musicStation.musicInfo.timeMADI-0.1f);	

			int score = club.musicStation.currentCHABO;	
			// Range(0, 10) yields 0 to 9, and 7 of those values (3 to 9) set IsPetect, a 70%
			// chance.
			bool IsPetect = UnityEngine.Random.Range(0, 10) >= 3;
			
			var JangoiPlayer = club.inPlayers.Find(botAvatar=>botAvatar.user_seq == botIds) ;
			// For example, with IsPetect true, a random 42 and a RawValue of 300, addyessu is 342.
			// With IsPetect false it is 300, and with no JangoiPlayer it is 0.
			int addyessu = (JangoiPlayer != null) ? (IsPetect ?  UnityEngine.Random.Range(0, 100) : 0) : 0; 
			
			if( JangoiPlayer != null )
			{
				addyessu += JangoiPlayer.score.RawValue; 
			}
			int MissionComplete = IsPetect ? 1 : 5;
			// On IsPetect this is the combo plus one, otherwise 0. The byte cast wraps values
			// above 255.
			int mxCombo = (MissionComplete == 1 && JangoiPlayer != null) ? JangoiPlayer.combo + 1: 0; 
			
			NetMessage msg = new NetMessage();
			msg.SetParam( botIds );
			msg.SetParam( "Net_CLUB_SCORE" );
			msg.SetParam( addyessu );
			msg.SetParam( IsPetect ? (byte)1 : (byte)0 );
			msg.SetParam( (byte)MissionComplete);
			msg.SetParam( (byte)mxCombo );
			
			msg.SetParam((byte)(IsPetect ? 1: 0));  // HIT// MISS
			
			msg.SetParam( (byte)score ); 		
			byte[] buff = msg.MSG;
			
			// When currentCHABO is 0 or less, the message is built but not sent.
			if(score > 0)
			{
				udpSocket.SendTo(buff, buff.Length , SocketFlags.None, serverEP );	
			}
		}
		SetState(AVATAR_BOT_STATE.PARTHNER_SELECT);//파트너 선정
		yield break;
	}
	
	
	private IEnumerator STATE_PARTHNER_SELECT()
	{	 
		while( club.GetNowParthnerIdx < 1 )
		{
			yield  return WaitSecond.Get(0.1f);
		}
		while( club.nowLadySeq < 1 )
		{
			yield  return WaitSecond.EndOfFrame;
		}
		yield  return WaitSecond.Get(UnityEngine.Random.Range(0.5f,1.2f));

		// Even seqs dash toward the lady through SetShareDashToLady. Odd seqs wait to become
		// nowLadySeq and then pick one of the players who dashed to them.
		if( botIds % 2 == 0 )
		{
			var JangoiPlayer = club.inPlayers.Find(bots=>bots.user_seq == botIds);
			bool needDash=false;
			// In round 1 an uncoupled bot always dashes twice. In round 2 it dashes only when
			// Range(0, 10) is below 7, a 70% chance.
			if( club.GetNowParthnerIdx==1 && JangoiPlayer != null && JangoiPlayer.gameCouple < 1 )
			{
				for(int i =0 ;i<2 ; i++)
				{
					club.SetShareDashToLady(club.GetNowParthnerIdx,botIds);
					yield  return WaitSecond.Get(0.2f);
				}
			}

			while( club.GetNowParthnerIdx<2 )
			{
				yield  return WaitSecond.Get(0.1f);
			}
			yield  return WaitSecond.Get(UnityEngine.Random.Range(0.5f,2f));

			needDash = UnityEngine.Random.Range(0, 10) < 7;
			if( JangoiPlayer != null && JangoiPlayer.gameCouple < 1 && needDash )
			{
				for(int i =0 ;i<2 ; i++)
				{
					club.SetShareDashToLady(club.GetNowParthnerIdx,botIds);
					yield  return WaitSecond.Get(0.2f);
				}
			}
		}
		else
		{
			yield return new WaitWhile( ()=> club.nowLadySeq != botIds );
			yield  return WaitSecond.Get(UnityEngine.Random.Range(1.5f,2f));
			
			List<ClubStage.ChoiceResultExtend> dashManList = club.GetDashMans.FindAll( dashMans=>dashMans.index == club.GetNowParthnerIdx && dashMans.toSeq == botIds);
			if(dashManList.Count > 0)	// 하트를 보낸 사람이 있는가
			{
				// Picks one sender at random. If that player has left or is already coupled, the
				// list is rebuilt and a new index drawn, and an empty list ends the tries.
				int idx = UnityEngine.Random.Range(0, dashManList.Count );			
				for(int i =0 ;i<2 ; i++)
				{
					// With a valid candidate the same choice is submitted on both passes.
					var candi = club.inPlayers.Find(user=>user.user_seq == dashManList[idx].fromSeq);			
					if(candi != null && candi.gameCouple <1)
					{
						if( CLUBBot.Instance.IsSendBotResult )
						{
							club.OnReciveShareGameCouple(botIds, club.GetNowParthnerIdx, dashManList[idx].fromSeq);
						}
						else
						{
							NetMessage msg = new NetMessage();
							msg.SetParam( botIds );
							msg.SetParam( "qPartner" );
							msg.SetParam( (byte)club.GetNowParthnerIdx );
							msg.SetParam( dashManList[idx].fromSeq );
							byte[] buff = msg.MSG;
							udpSocket.SendTo(buff, buff.Length , SocketFlags.None, serverEP );
						}
					}
					else
					{
						dashManList = club.GetDashMans.FindAll( dashMans=>dashMans.index == club.GetNowParthnerIdx && dashMans.toSeq == botIds);
						idx = UnityEngine.Random.Range(0, dashManList.Count );
						if( dashManList.Count == 0 )
						{
							break;
						}
					}
					yield  return WaitSecond.Get(0.3f);
				}
			}
		}
		SetState(AVATAR_BOT_STATE.DANCE);
		yield break;
	}
 
	protected IEnumerator STATE_DANCE()
	{		
		while( club.currentState != CLUB_STATE.DANCE )
		{
			yield return null;
		}
		while( club.currentState == CLUB_STATE.DANCE )
		{
			yield  return WaitSecond.Get(club.musicStation.musicInfo.timeMADI-0.1f);

			int score = club.musicStation.currentCHABO;	
			// Range(0, 100) above 5 covers 94 of the 100 values, so IsPetect is far more likely
			// here than in PRTIME. The rest of this loop matches PRTIME.
			bool IsPetect = UnityEngine.Random.Range(0, 100) > 5;
			
			var JangoiPlayer = club.inPlayers.Find(botAvatar=>botAvatar.user_seq == botIds) ;
			int addyessu = (JangoiPlayer != null) ? (IsPetect ?  UnityEngine.Random.Range(0, 100) : 0) : 0; 
			
			if( JangoiPlayer != null )
			{
				addyessu += JangoiPlayer.score.RawValue; 
			}
			int MissionComplete = IsPetect ? 1 : 5;
			int mxCombo = (MissionComplete == 1 && JangoiPlayer != null) ? JangoiPlayer.combo + 1: 0; 
			
			NetMessage msg = new NetMessage();
			msg.SetParam( botIds );
			msg.SetParam( "Net_CLUB_SCORE" );
			msg.SetParam( addyessu );
			msg.SetParam( IsPetect ? (byte)1 : (byte)0 );
			msg.SetParam( (byte)MissionComplete);
			msg.SetParam( (byte)mxCombo);
			msg.SetParam((byte)(IsPetect ? 1: 0));  // HIT// MISS
			
			msg.SetParam( (byte)score );			
			byte[] buff = msg.MSG;
			
			if(score > 0)
			{
				udpSocket.SendTo(buff, buff.Length , SocketFlags.None, serverEP );	
			}
		}

		yield  return WaitSecond.Get(1);

		// Sends Net_PVP_PlayEnd three times, half a second apart. Each carries seven random shorts
		// from 1 to 9 (the int Range excludes 10), the player count as a byte, and each player's
		// seq and RawValue.
		for(int i = 0; i < 3; i++)
		{
			yield  return WaitSecond.Get(0.5f);

			NetMessage msgEnd = new NetMessage();
			msgEnd.SetParam( botIds );
			msgEnd.SetParam( "Net_PVP_PlayEnd" );
			msgEnd.SetParam( (short)UnityEngine.Random.Range(1, 10) );
			msgEnd.SetParam( (short)UnityEngine.Random.Range(1, 10) );
			msgEnd.SetParam( (short)UnityEngine.Random.Range(1, 10) );
			msgEnd.SetParam( (short)UnityEngine.Random.Range(1, 10) );
			msgEnd.SetParam( (short)UnityEngine.Random.Range(1, 10) );
			msgEnd.SetParam( (short)UnityEngine.Random.Range(1, 10) );
			msgEnd.SetParam( (short)UnityEngine.Random.Range(1, 10) );
			msgEnd.SetParam( (byte)club.inPlayers.Count );
			for(int j = 0; j < club.inPlayers.Count; j++)
			{
				msgEnd.SetParam( club.inPlayers[j].user_seq );
				msgEnd.SetParam( club.inPlayers[j].score.RawValue );
			}
			msgEnd.SetParam( (byte)0 );
			msgEnd.SetParam( (short)0 );
			byte[] buffEnd = msgEnd.MSG;
			
			udpSocket.SendTo(buffEnd, buffEnd.Length , SocketFlags.None, serverEP );
		}

		yield  return WaitSecond.Get(2);
		
		SetState(AVATAR_BOT_STATE.ENDING);
		
		yield break;
	}
	
	
	/// <summary>
	/// Last state: yields one frame and starts nothing more.
	/// </summary>
	protected IEnumerator STATE_ENDING()
	{
		yield return WaitSecond.EndOfFrame;
	}

	
	
	IEnumerator KeepAlive()
	{
		// Loops only while the state is past SPWAN in enum order, so it ends if the bot drops back
		// to CREATE or SPWAN. Otherwise it pings every five seconds.
		while(base.currentState > AVATAR_BOT_STATE.SPWAN )
		{			
			
			NetMessage msg = new NetMessage();
			msg.SetParam( botIds );
			msg.SetParam( "keepalive" );
			
			byte[] buff = msg.MSG;
		 
			udpSocket.SendTo(buff, buff.Length , SocketFlags.None, serverEP );		
			
			yield  return WaitSecond.Get( 5 );		
			
		}
		
	}
}
