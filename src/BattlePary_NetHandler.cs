/*
 * Sends this party battle mode's begin, score and result messages through Call and reads the
 * matching incoming messages, passing their contents to the BattlePartyStage found in Init. Each
 * Net_ reader takes fields in a fixed order that must mirror the sender's write order. Every
 * handler skips forwarding when no stage was found.
 */
using System;
using System.Collections.Generic;
using System.Net;
using UnityEngine;
using GameLib;

public partial class BattlePary_NetHandler : MultiStage_NetHandler
{
	public partial class BattleResult : MultiStageResult
	{
		public int isWinState;
		public int BossScore;
        public int SumOfUserScore;
        public int FantaCnt;
        public int GrandCnt;
        public int SyncCnt;
        public int BonusScore;

		/// <summary>
		/// Reads the common result, then the party block: win state (byte), boss score, sum of
		/// user scores and bonus score (Int32 each), then fantastic, grand and sync counts (Int16 each).
		/// </summary>
		public BattleResult(NetMessage pNetMsg) : base(pNetMsg)
		{
			// If the message runs out part way, the exception is caught and every field not yet
			// read stays 0.
			try {
				isWinState = pNetMsg.UInt8;
				BossScore = pNetMsg.Int32;
				SumOfUserScore = pNetMsg.Int32;
				BonusScore = pNetMsg.Int32;
				FantaCnt = pNetMsg.Int16;
				GrandCnt = pNetMsg.Int16;
				SyncCnt = pNetMsg.Int16;
			} catch (Exception) {}
		}
	}

	public BattlePartyStage stage;

	public override MultiStage_NetHandler Init<T>()
	{	
		base.Init<T>();

		// The stage may be absent; it stays null and each receiving handler then drops its data.
		stage = multiStage.GetComponent<BattlePartyStage>();
		if (stage == null)
		{
		}

        return this;
	}

	public void BeginGame()                                                     { Call("Net_BATTLEPARTY_BEGIN", server); }
    public void Net_BATTLEPARTY_BEGIN(NetMessage pNetMsg)                                                     
    { 
        if(stage != null)
            stage.OnReciveBeginGame();
    }
    
    public void BroadCastScore(int pScore, bool pIsSuccess, int pLatestJudge, int pCombo, int pPetState, 
        int pCurrentChabo, bool pisBomb)     {
        // The byte casts keep only the low 8 bits, so a combo of 300 arrives as 44.
        Call("Net_BATTLE_PlayScore", pScore, pIsSuccess, (byte)pLatestJudge, (byte)pCombo, (byte)pPetState,
            (byte)pCurrentChabo, pisBomb, server);
    }

    public void SetGameResult(int pXP, int pP, int pG, int pC, int pB, int pM, int pUserCnt, long[] pSeqs, 
        int[] pScores, int pBossScore, long pSumScore, int pFant, int pGrand, int pSync)
    {
        List<object> msgList = new List<object>();

        byte[] bytes = { (byte)pXP, (byte)pP, (byte)pG, (byte)pC, (byte)pB, (byte)pM, (byte)pUserCnt };

        for (int i = 0; i < bytes.Length; i++)
            msgList.Add(bytes[i]);

        // pScores is indexed by the length of pSeqs, so it must be at least as long as pSeqs.
        for (int i = 0; i < pSeqs.Length; i++)
        {
            msgList.Add(pSeqs[i]);
            msgList.Add(pScores[i]);
        }

        msgList.Add(pBossScore);

        // The long sum is narrowed to int here, and the three counts below to short.
        msgList.Add((int)pSumScore);
        msgList.Add((short)pFant);
        msgList.Add((short)pGrand);
        msgList.Add((short)pSync);

        Call("Net_PVP_PlayEndBt", msgList.ToArray(), server);
    }

	public override void Net_EnterPlayer(NetMessage pNetMsg)
	{
		// Layout: peer count, then seq, address string, port and seat for each peer, then the
		// first flag, own seq count and seqs, char set index and equip code.
		int peerCnt = pNetMsg.UInt8;
        IPEndPoint[]    peerAddrs   = new IPEndPoint[peerCnt];
        int[] seats = new int[peerCnt];
        long[] seqs = new long[peerCnt]; ;

        for (int i = 0; i < peerCnt; ++i)
        {
            seqs[i] = pNetMsg.Int64;
            // C# evaluates arguments left to right, so the address string is read before the Int32
            // port.
            peerAddrs[i] = new IPEndPoint(IPAddress.Parse(pNetMsg.String), pNetMsg.Int32);
            seats[i] = pNetMsg.UInt8;
        }

        // Only the value 1 counts as first; any other byte gives false.
        bool isFirst = pNetMsg.UInt8 == 1 ? true : false;
        byte myCnt = pNetMsg.UInt8;
        long[] listOfMySeq = new long[myCnt];

        for (int i = 0; i < myCnt; i++)
            listOfMySeq[i] = pNetMsg.Int64;
        int charSetIndex = pNetMsg.UInt8;

        int doctorEquipCode = pNetMsg.UInt8;


        if (stage != null)
            stage.OnReciveEnterPlayer(seqs, peerAddrs, seats, isFirst, myCnt, listOfMySeq, charSetIndex, doctorEquipCode);
    }

    private void Net_BATTLE_PlayScore(NetMessage pNetMsg)
    {
        if (stage != null)
        {
            // Arguments are read left to right in the same order BroadCastScore writes them:
            // score, success, four bytes, then the bomb flag.
            stage.OnReciveP2PJudge(pNetMsg.sender, pNetMsg.Int32, pNetMsg.Boolean, pNetMsg.UInt8, pNetMsg.UInt8, pNetMsg.UInt8, pNetMsg.UInt8, pNetMsg.Boolean, pNetMsg.endPoint);
        }
    }

    private void Net_PVP_PlayEnd(NetMessage pNetMsg)
	{
		BattleResult result = null;

		result = new BattleResult(pNetMsg);

		if (stage != null)
		{
			stage.OnReciveGameResult(result);
		}
	}
}
