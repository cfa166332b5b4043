/*
 * Relays wedding minigame messages between the shared multi-stage handler and the WeddingStage
 * component. Init caches the stage found on the multi-stage object. Each incoming handler reads
 * its fields in wire order and forwards them to that stage, doing nothing when no stage was found.
 * Outgoing begin, score and result messages go through Call by name, with the server as the last
 * argument. Values are read one after another, so each reader must match its sender's field order
 * exactly.
 */
using UnityEngine;
using GameLib;
using System.Net;
using System.Collections.Generic;

public partial class Wedding_NetHandler : MultiStage_NetHandler
{
    // 결과 정보
    public partial class WeddingResult
    {
        public uint result;       // 알려진 결과값 (전체 비트 시퀀스)
        public uint randSeed;     // 난수 seed값 (cake 선택 용)
        public List<long> observerSeqs;

        /// <summary>
        /// Reads the result (byte, 1 = clear), the seed (Int32), then a byte count of observer seqs.
        /// </summary>
        public WeddingResult(NetMessage pNetMsg)
        {
            // Only one byte is read here and widened to uint.
            result = pNetMsg.UInt8;
            randSeed = (uint)pNetMsg.Int32;
            observerSeqs = new List<long>();
            // The count byte is read once, as the loop start. A count of zero leaves an empty list
            // rather than null.
            for (int i = pNetMsg.UInt8; i > 0; i--)
                observerSeqs.Add(pNetMsg.Int64);
        }
    }

    public WeddingStage weddingStage;

    public override MultiStage_NetHandler Init<T>()
    {
        base.Init<T>();

        // This can be null, which is why every incoming handler checks it first.
        weddingStage = multiStage.GetComponent<WeddingStage>();    // Cake 의 다른 Handle 진행

        return this;
    }

    public void BeginGame()
    {
        // 다른 사람들에게 시작 명령을 보낸다.
        Call("Net_WEDDING_BEGIN", server);
    }

    // 시작 메세지
    public void Net_WEDDING_BEGIN(NetMessage pNetMsg)
    {
        if (weddingStage != null)
            weddingStage.OnReciveBeginGame();
    }

    public void BroadCastScore(int pScore, bool pIsSuccess, int pLatestJudge, int pCombo, int pPetState, int pCurrentChabo, bool pisBomb)
    {
        // The int arguments are narrowed to byte, so values above 255 wrap; for example, combo 300
        // is sent as 44. The score stays an int. This order matches the reads in
        // Net_WEDDING_PlayScore.
        Call("Net_WEDDING_PlayScore", pScore, pIsSuccess, (byte)pLatestJudge, (byte)pCombo, (byte)pPetState, (byte)pCurrentChabo, pisBomb, server); // reliable
    }

    public void SetGameResult(int pXP, int pP, int pG, int pC, int pB, int pM, int pUserCnt, long[] pSeqs, int[] pScores, long pSumScore, int pSync)
    {
        List<object> packetData = new List<object>();

        // Each value is cast to a byte and truncated. Sync and user count come after the six
        // reward values.
        byte[] BYTE_MSG = { (byte)pXP, (byte)pP, (byte)pG, (byte)pC, (byte)pB, (byte)pM, (byte)pSync, (byte)pUserCnt };
        for (int i = 0; i < BYTE_MSG.Length; ++i)
            packetData.Add(BYTE_MSG[i]);

        int playerIndex = 0;
        // The loop adds a seq/score pair for each entry in pSeqs. pScores must be at least as
        // long, or indexing throws. Two players give 8 + 4 = 12 packet entries.
        while (playerIndex < pSeqs.Length)
        {
            packetData.Add(pSeqs[playerIndex]);
            packetData.Add(pScores[playerIndex]);

            playerIndex++;
        }
        Call("qResultWpLp", packetData.ToArray(), server);
    }

    public override void Net_EnterPlayer(NetMessage pNetMsg)
    {
        // Each player's record is read as seq, IP string, port and index byte.
        int count = pNetMsg.UInt8;
        int[] indexs = new int[count];
        long[] seqs = new long[count];
        IPEndPoint[] eps = new IPEndPoint[count];
        
        for (int i = 0; i < count; ++i)
        {
            seqs[i] = pNetMsg.Int64;
            // IPAddress.Parse throws a FormatException if the string is not a valid address, which
            // stops the rest of the message from being read.
            eps[i] = new IPEndPoint(IPAddress.Parse(pNetMsg.String), pNetMsg.Int32);
            indexs[i] = pNetMsg.UInt8;
        }
        
        byte isMe = pNetMsg.UInt8;        // 내 위치?
        byte numObserver = pNetMsg.UInt8; // ObserverSeq 카운트
        
        // 관전자 시퀀스
        long[] observerSeqs = new long[numObserver];
        for (int i = 0; i < numObserver; ++i)
        {
            observerSeqs[i] = pNetMsg.Int64;
        }

        int sprite = pNetMsg.UInt8;
        int speed = pNetMsg.UInt8;

        if (weddingStage != null)
            weddingStage.OnReciveEnterPlayer(seqs, eps, indexs, isMe == 1, numObserver, observerSeqs);
    }

    // P2P로 받은 점수 정보
    private void Net_WEDDING_PlayScore(NetMessage pNetMsg)
    {
        if (weddingStage != null)
        {
            // C# evaluates arguments left to right, so these reads follow the wire order: an int
            // score, a success bool, four bytes, then a bomb bool.
            weddingStage.OnReciveP2PJudge(pNetMsg.sender, pNetMsg.Int32, pNetMsg.Boolean, pNetMsg.UInt8, pNetMsg.UInt8, pNetMsg.UInt8, pNetMsg.UInt8, pNetMsg.Boolean, pNetMsg.endPoint);
        }
    }

    // 받은 결과 정보
    private void bResultWpLp(NetMessage pNetMsg)
    {
        // The result is parsed before the stage check, so the message is read even when there is
        // no stage.
        WeddingResult gr = new WeddingResult(pNetMsg);

        if (weddingStage != null)
        {
            weddingStage.OnReciveGameResult(gr); // 게임 결과
            return;
        }
    }
}
