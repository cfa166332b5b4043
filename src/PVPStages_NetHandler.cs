/*
 * Links a PVPStages component to the multi-stage network layer. The outgoing methods pack game
 * values and send them to the server under a handler name. The matching Net_ handlers read each
 * incoming message field by field and hand the values to the stage. Init has to run first, because
 * it looks up the stage on multiStage, and each handler skips the stage call while stage is null.
 */
using UnityEngine;
using System.Linq;
using System.Net;
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

public class PVPStages_NetHandler : MultiStage_NetHandler
{
    public PVPStages stage;

    [MethodImpl(MethodImplOptions.NoInlining)]
    public PVPStages_NetHandler() { }

    [MethodImpl(MethodImplOptions.NoInlining)]
    override public MultiStage_NetHandler Init<T>()
    {
        base.Init<T>();
        // GetComponent returns null when multiStage has no PVPStages, which is why every handler
        // checks stage before using it.
        stage = multiStage.GetComponent<PVPStages>();

        return this;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void BeginGame()
    {
        this.Call("Net_PVPSTAGES_BEGIN", this.server);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Net_PVPSTAGES_BEGIN(GameLib.NetMessage pNetMsg)
    {
        if (stage != null)
            stage.OnReciveBeginGame();
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void BroadCastScore(int pScore, bool pIsSuccess, int pLatestJudge,
        int pCombo, int pPetState, int pCurrentChabo, bool pisBomb, float pBeatupDanceGauge)
    {
        // Judge, pet state and chabo are cast to byte, keeping only the low 8 bits, and
        // Net_PVPSTAGES_PlayScore reads them back as UInt8 in this same order.
        this.Call("Net_PVPSTAGES_PlayScore",
            pScore, pIsSuccess, (byte)pLatestJudge, pCombo, (byte)pPetState,
            (byte)pCurrentChabo, pisBomb, pBeatupDanceGauge, this.server);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void SetGameResult(int pXP, int pP, int pG, int pC, int pB, int pM, int pSyncPefect, int pUserCnt,
        long[] pSeqs, int[] pScores, int pChanceLevel, int pChanceCount)
    {

        var v = new List<object>();

        // Casting to short keeps only the low 16 bits of each count.
        var arr = new short[]
        {
            (short)pXP,
            (short)pP,
            (short)pG,
            (short)pC,
            (short)pB,
            (short)pM,
            (short)pSyncPefect
        };


        for (int i = 0; i < arr.Length; ++i)
            v.Add(arr[i]);

        v.Add((byte)pUserCnt);

        // Sequences and scores are paired by index, so two users give seq0, score0, seq1, score1;
        // pScores must be at least as long as pSeqs.
        for (int i=0; i<pSeqs.Length; i++)
        {
            v.Add(pSeqs[i]);
            v.Add(pScores[i]);
        }

        v.Add((byte) pChanceLevel);
        v.Add((short)pChanceCount);
        
        this.Call("Net_PVP_PlayEnd", v.ToArray(), server);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public override void Net_EnterPlayer(GameLib.NetMessage pNetMsg)
    {

        int clientCnt = pNetMsg.UInt8;
        int[] stagesNumberArr = new int[clientCnt];
        long[] clientSeqNumerArr = new long[clientCnt];
        IPEndPoint[] ipEndPointArr = new IPEndPoint[clientCnt];

        for (int i = 0; i < clientCnt; ++i)
        {
            clientSeqNumerArr[i] = pNetMsg.Int64;
            // C# evaluates arguments left to right, so the address string is read before the Int32
            // port, matching the wire order.
            ipEndPointArr[i] = new IPEndPoint(IPAddress.Parse(pNetMsg.String), pNetMsg.Int32);
            stagesNumberArr[i] = pNetMsg.UInt8;
        }

        var versionCheck = pNetMsg.UInt8;
        var isHexaCnt = pNetMsg.UInt8;
        var isHexaList = new long[isHexaCnt];
        for (int i = 0; i < isHexaCnt; i++)
        {
            isHexaList[i] = pNetMsg.Int64; 
        }

        var reserved1 = pNetMsg.UInt8;
        var reserved2 = pNetMsg.UInt8;
        var reserved3 = pNetMsg.UInt8;

        if (stage != null)
        {
            // A versionCheck byte of 1 becomes true and any other value becomes false.
            stage.OnReciveEnterPlayer(clientSeqNumerArr, ipEndPointArr, stagesNumberArr, versionCheck == 1, isHexaCnt, isHexaList);
        }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    void Net_PVPSTAGES_PlayScore(GameLib.NetMessage pNetMsg)
    {
        // Arguments are read left to right in the order BroadCastScore writes them, while sender
        // and endPoint come from the message itself rather than its payload.
        if (stage != null)
            stage.OnReciveP2PJudge(pNetMsg.sender, pNetMsg.Int32, pNetMsg.Boolean,
                pNetMsg.UInt8, pNetMsg.Int32, pNetMsg.UInt8, pNetMsg.UInt8,
                pNetMsg.Boolean, pNetMsg.Float, pNetMsg.endPoint);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    void Net_PVP_PlayEnd(GameLib.NetMessage pNetMsg)
    {
        var msgResult = new MultiStage_NetHandler.MultiStageResult(pNetMsg);

        if(stage != null)
            stage.OnReciveGameResult(msgResult);
    }
}
