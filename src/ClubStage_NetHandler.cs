/*
 * Sends and receives club-stage multiplayer messages over the UDP connection it shares with the
 * main handler. Outgoing methods pack typed arguments into named Call requests addressed to the
 * server. Incoming handlers read fields from a NetMessage in a fixed order and pass them to the
 * ClubStage found in the scene, and several of them share a name with an outgoing call. Init must
 * run before any of this, because it copies the connection fields and looks up the stage. Every
 * receive path skips delivery when that lookup found nothing. ClubResult decodes the end-of-game
 * payload field by field.
 */
using System;
using System.Collections.Generic;
using System.Net;
using UnityEngine;
using GameLib;

public class ClubStage_NetHandler : NetUDPHandler
{
	public bool isNetEnabled = false;

	public ClubStage clubStage;

	public ClubStage_NetHandler Init()
	{
		isKeepAliveEnabled = false;

		// Copies owner, server and client from the main handler as they are at this moment, so
		// every Call below goes out through the same connection to the same server.
		owner = NetUDPController.Instance.mainHandler.owner;
		server = NetUDPController.Instance.mainHandler.server;
		netUdpClient = NetUDPController.Instance.mainHandler.netUdpClient;

		clubStage = UnityEngine.Object.FindObjectOfType<ClubStage>();
		// Both branches return this. A missing ClubStage leaves the field null, and each handler
		// below checks for null before using it.
		if(clubStage == null)
		{
			return this;
		}

		return this;
	}

	// 해당 방에 입장한 모든 유저에게 자신의 정보를 Broadcast
	public void EnterPlayer(int pState, int pRankPT)
	{
		// State and rank point are narrowed to byte, so values outside 0–255 wrap; for example,
		// 300 is sent as 44.
		Call("Net_EnterPlayer", (byte)pState, (byte)pRankPT, server);
	}

	// 슬롯머신 데이터를 설정
	public void SetData(int pIndex, string pData)
	{		
		Call("Net_PVP_Set_Data", (byte)pIndex, pData, server);
	}

	// 슬롯머신 데이터를 요청
	public void GetData(int pIndex)
	{
		Call("Net_PVP_Get_Data", (byte)pIndex, server);
	}

	// 데이터 전송
	public void ScoreShare(int pScore, bool pIsSuccess, int pLatestJudge, int pCombo, int pPetState, int pCurrentChabo, bool pisBomb)
	{		
		// Score is sent as a full int, but judge, combo, pet state and chabo are cut to one byte
		// each, so a combo of 256 arrives as 0.
		Call("Net_CLUB_SCORE", pScore, pIsSuccess, (byte)pLatestJudge, (byte)pCombo, (byte)pPetState, (byte)pCurrentChabo, pisBomb, server);
	}

	public void SetVote(long pToSeq)
	{
		Call("qVote", pToSeq, server);
	}

	public void GetVoteResult()
	{
		Call("qVoteResult", server);
	}

	public void BeginShare()
	{
		Call("Net_CLUB_BEGIN", server);
	}

	public void SetDashToLady( int pIdx, long pManSeq, long pChoicedLadySeq)
	{
		Call("Net_CLUB_DASH_LADY", pIdx, pManSeq, pChoicedLadySeq, server);
	}

	public void SetGameCouple( int pIndex, long pManSeq )
	{
		Call("qPartner", (byte)pIndex, pManSeq, server);
	}

	public void GetInGameCoupleResult()
	{
		Call("qPartnerResult", server);
	}

	// 게임 종료를 알림
	public void END_GAME(
		              int pXPerfect, 	  int pPerfect,  int pGreat, int pCool, int pBad, int pMiss, int pSyncPerfect, int pUserCnt,
					  long[] pUserSeqs,	  int[] pUserScores,
                      int pChanceLevel, int pChanceCount)
	{
		// Payload order is seven judgement counts as shorts, the user count as a byte, then
		// seq/score pairs, then the chance level as a byte and the chance count as a short.
		List<object> args = new List<object>();
		args.Add((short)pXPerfect);
		args.Add((short)pPerfect);
		args.Add((short)pGreat);
		args.Add((short)pCool);
		args.Add((short)pBad);
		args.Add((short)pMiss);
		args.Add((short)pSyncPerfect);
		args.Add((byte)pUserCnt);
		// The loop length comes from pUserSeqs, not pUserCnt. pUserScores must be at least as
		// long, or the index throws.
		for(int i = 0; i < pUserSeqs.Length; ++i)
		{
			args.Add(pUserSeqs[i]);
			args.Add(pUserScores[i]);
		}
		args.Add((byte)pChanceLevel);
		args.Add((short)pChanceCount);

		Call("Net_PVP_PlayEnd", args.ToArray(), server);
	}
	
	// 다른 유저의 정보가 들어옴
	public void Net_EnterPlayer(NetMessage pNetMsg)
	{
		// 서버 처리
		int tCnt = pNetMsg.UInt8;
		// The three arrays are filled together, one seq, endpoint and state triplet per user.
		long[] 	    tUserSeqs = new long[tCnt];
		IPEndPoint[] tEndPoints= new IPEndPoint[tCnt];
		int[]       tStates   = new int[tCnt];

		for(int i = 0; i < tCnt; ++i)
		{
			tUserSeqs[i] 	  = pNetMsg.Int64;
			// Arguments evaluate left to right, so the address string is read before the port.
			// IPAddress.Parse throws on malformed text, which ends the handler without notifying
			// the stage.
			tEndPoints[i] = new IPEndPoint(IPAddress.Parse(pNetMsg.String), pNetMsg.Int32);
			tStates[i]        = pNetMsg.UInt8;
		}

		// 자기 처리
		byte tIsMyResult 	= pNetMsg.UInt8;
		// After the user list come a byte for my-result (only 1 counts as true) and a chat count,
		// followed by that many 64-bit chat IDs.
		byte tPreChatCnt 	= pNetMsg.UInt8;
		long[] tChatIDList 	= new long[tPreChatCnt];
		for(int i=0; i<tPreChatCnt; ++i){
			tChatIDList[i] = pNetMsg.Int64;
		}

		if(clubStage != null)
			clubStage.OnReciveEnterPlayer(tUserSeqs, tEndPoints, tStates, (tIsMyResult == 1), tPreChatCnt, tChatIDList);
	}

	public override void keepalive(NetMessage pNetMsg)
	{
		// The sender and endpoint are reported to the stage before the base keep-alive handling
		// runs.
		if(clubStage != null)
			clubStage.OnReciveUpdatePlayer(pNetMsg.sender, pNetMsg.endPoint);

		base.keepalive(pNetMsg);
	}

	// 슬롯머신 데이터를 받음
	public void Net_PVP_Get_Data(NetMessage pNetMsg)
	{
		string data = pNetMsg.String;
		// A null or empty string is dropped and the stage is not notified.
		if(string.IsNullOrEmpty(data)) return;

		if(clubStage != null)
			clubStage.OnReciveSlotData(data);
	}

	// 점수 받음
	void Net_CLUB_SCORE(NetMessage pNetMsg)
	{
		// The reads run in the same order ScoreShare writes: int score, bool success, four bytes,
		// then bool bomb.
		if(clubStage != null)
			clubStage.OnReciveShareScore(
				pNetMsg.sender, 
				pNetMsg.Int32, pNetMsg.Boolean, 
				pNetMsg.UInt8, pNetMsg.UInt8, pNetMsg.UInt8, pNetMsg.UInt8, 
				pNetMsg.Boolean, pNetMsg.endPoint
			);
	}

	void bVoteResult(NetMessage pNetMsg)
	{
		// Exactly four target/voter pairs are read, interleaved as target then voter.
		long[] sArr_targetSeq   = new long[4];
		long[] sArr_fromUserSeq = new long[4];

		for(int i = 0; i < sArr_targetSeq.Length; i++)
		{
			sArr_targetSeq[i]   = pNetMsg.Int64;
			sArr_fromUserSeq[i] = pNetMsg.Int64;
		}

		if(clubStage != null)
			clubStage.OnResultTotalVote(sArr_targetSeq, sArr_fromUserSeq);
	}

	void Net_CLUB_BEGIN(NetMessage pNetMsg)
	{
		if(clubStage != null)
			clubStage.OnReciveShareBegin();
	}
	void Net_CLUB_DASH_LADY(NetMessage pNetMsg)
	{
		// Reads an Int32 and two Int64 values, matching the argument order of SetDashToLady.
		if(clubStage != null)
			clubStage.OnReciveShareChoiceToLady( pNetMsg.Int32, pNetMsg.Int64, pNetMsg.Int64);
	}

	void bPartner(NetMessage pNetMsg)
	{
		if(clubStage != null)
			clubStage.OnReciveShareGameCouple( pNetMsg.sender, pNetMsg.UInt8, pNetMsg.Int64 );
	}

	void bPartnerResult(NetMessage pNetMsg)
	{
		List<ClubStage.ChoiceResultExtend> sL_result = new List<ClubStage.ChoiceResultExtend>();

		// Exactly four entries are read, each a couple seq, a one-byte rank point and a lady seq.
		for(int i = 0; i < 4; ++i)
		{
			long sI64_coupleSeq    = pNetMsg.Int64;
			int  sI32_rankingPoint = pNetMsg.UInt8;
			long sI64_ladySeq      = pNetMsg.Int64;

			// A rank point above 5 is replaced with 99; for example, 3 stays 3, while 6 or 255
			// become 99.
			sI32_rankingPoint = sI32_rankingPoint <= 5 ? sI32_rankingPoint : 99;
			
			ClubStage.ChoiceResultExtend pResult = new ClubStage.ChoiceResultExtend(sI32_rankingPoint, sI64_coupleSeq, sI64_ladySeq);
			sL_result.Add( pResult );
		}

		if(clubStage != null)
			clubStage.OnReciveResultGameCoupleFromServer(sL_result);
	}

	// 게임 종료 (결과)
	public void Net_PVP_PlayEnd(NetMessage pNetMsg)
	{
		// The result is decoded even when no stage exists, so the message is fully read either
		// way.
		ClubResult clubResult = new ClubResult(pNetMsg);
		if(clubStage != null)
			clubStage.OnResultGame(clubResult);
	}

	#region 결과 구조체
	/// <summary>
	/// Holds rewards, level and experience before and after, per-player judgement arrays, and bonus
	/// and buff values, all filled by the constructor from a play-end message.
	/// </summary>
	public class ClubResult
	{
		public int reward_den;///< 획득 데나리온
		public int bonus_den;///< 보너스 데나리온
		public int reward_exp;///< 획득 경험치
		public int bonus_exp;///< 보너스 경험치
		public int before_level;///< 이전 레벨
		public int before_exp;///< 이전 경험치
		public int before_max_exp;///< 이전 최대 경험치
		public int before_episode;///< 이전 에피소드
		public int after_level;///< 이후 레벨
		public int after_exp;///< 이후 경험치
		public int after_max_exp;///< 이후 최대 경험치
		public int after_episode;///< 이후 에피소드
		public int user_cnt;///< 연주자수
		public int after_to;///< 이후 티켓수
		public long[] user_seqs;///< 유저 시퀀스
		public int[] scores;///< 스코어
		public int[] xperfects;///< 익셀런트 퍼펙트
		public int[] perfects;///< 퍼펙트
		public int[] greats;///< 그레이트
		public int[] cools;///< 쿨
		public int[] bads;///< 배드
		public int[] misss;///< 미스
		public int[] syncperfect;///< 주고받기 퍼펙트
		public int[] chanceLevel;///< 찬스레벨
		public int battlepoint;///< 획득한 배틀 포인트
		public int couplePoint;///< 획득한 커플 포인트
		public int apply_pet;///< 펫 효과 적용 여부
		public int apply_djbox;///< DJ 상자 효과 적용 여부
		public int apply_kiss;///< 키스 이벤트 아이템
		public int sync_perfect;///< 주고받기 퍼펙트 티켓 또는 반지 사용여부
		public int bonus_cp;///< 커플포인트 보너스
		public int buff_exp;///< 경험치 부스터 효과량
		public int buff_den;///< 데나리온 부스터 효과량
		public int buff_jewel;///< 보석 부스터 효과량
		public int buff_cp;///< 커플포인트 부스터 효과량
		public int buff_bp;///< 배틀포인트 부스터 효과량
		public int bonus_bp;///< 배틀포인트 보너스
        public int vip_room; ///< VIP 룸 적용 여부		

		public ClubResult(NetMessage pNetMsg)
		{
			// Any exception while reading is swallowed. Fields not yet read stay 0, or null for
			// arrays not yet allocated, and the partly filled result still reaches the stage.
			try {

				reward_den					= pNetMsg.Int32;
				bonus_den					= pNetMsg.Int32;
				reward_exp					= pNetMsg.Int32;
				bonus_exp					= pNetMsg.Int32;
				before_level				= pNetMsg.UInt8;
				before_exp					= pNetMsg.Int32;
				before_max_exp				= pNetMsg.Int32;
				before_episode				= pNetMsg.UInt8;
				after_level					= pNetMsg.UInt8;
				after_exp					= pNetMsg.Int32;
				after_max_exp				= pNetMsg.Int32;
				after_episode				= pNetMsg.UInt8;
				// This one-byte count sizes every per-player array allocated next.
				user_cnt					= pNetMsg.UInt8;				

				user_seqs					= new long[user_cnt];				
				scores						= new int[user_cnt];
				xperfects					= new int[user_cnt];
				perfects					= new int[user_cnt];
				greats						= new int[user_cnt];
				cools						= new int[user_cnt];
				bads						= new int[user_cnt];
				misss						= new int[user_cnt];
				syncperfect					= new int[user_cnt];
				chanceLevel					= new int[user_cnt];
				// Each player's record is a seq, an Int32 score, seven Int16 judgement counts and
				// a one-byte chance level.
				for(int i = 0; i < user_cnt; ++i)
				{
					user_seqs[i]		= pNetMsg.Int64;
					scores[i]			= pNetMsg.Int32;
					xperfects[i]		= pNetMsg.Int16;
					perfects[i]			= pNetMsg.Int16;
					greats[i]			= pNetMsg.Int16;
					cools[i]			= pNetMsg.Int16;
					bads[i]				= pNetMsg.Int16;
					misss[i]			= pNetMsg.Int16;
					syncperfect[i]		= pNetMsg.Int16;
					chanceLevel[i]		= pNetMsg.UInt8;
				}
				
				battlepoint					= pNetMsg.Int16;				
				couplePoint					= pNetMsg.Int16;				//커플 포인트 획득

				apply_pet					= pNetMsg.UInt8;
				apply_djbox					= pNetMsg.UInt8;
				apply_kiss					= pNetMsg.UInt8;
				sync_perfect				= pNetMsg.UInt8;
				bonus_cp					= pNetMsg.Int16;				//보너스 커플 포인트
				buff_exp					= pNetMsg.Int16;				//경험치 버프 효과량
				buff_den					= pNetMsg.Int16;				//데나리온 버프 효과량
				buff_jewel					= pNetMsg.Int16;				//젬 버프 효과량
				buff_cp						= pNetMsg.Int16;				//커플 포인트 버프 효과량
				buff_bp						= pNetMsg.Int16;				//배틀 포인트 버프 효과량
				bonus_bp					= pNetMsg.Int16;				//보너스 배틀 포인트
				vip_room					= pNetMsg.UInt8;				//VIP 룸 적용여부
				
				// The ticket count comes last, after the VIP flag, rather than beside the other
				// after_ fields.
				after_to					= pNetMsg.Int16;
			} catch(Exception) {

			}
		}
	}
	#endregion
}
