/*
 * Drives simulated players against the play server over UDP, one coroutine per ID in botIDs, each
 * sending the messages a real client would send as a PVP match goes from room join through the end
 * of play. The STATE_ coroutines only wait while currentState holds their own value. RUN_AI_FLOW
 * both reads and moves currentState forward, so every bot coroutine shares that one state and any
 * bot can advance it for all of them. Each flow also polls scene objects (PVPRoom, PVPStages,
 * MusicStation, MusicStationPVP) to decide when to move on.
 */
namespace GameLib{
    using UnityEngine;
    using UnityEngine.Events;
    using UnityEngine.SceneManagement;
    using System.Collections.Generic;
    using System.Collections;
    using System.Net;
    using System.Net.Sockets;
    public class PVPBot : GameLib.ControllerBase<PVPBOT_STATE>{
    
        public static PVPBot Instance;

        public int[] botIDs;

        public int botPlayerCount = 5;

        void Awake (){
            
            Destroy(gameObject);
        }

        /// <summary>
        /// Keeps the object alive across scene loads and waits until something sets the state to
        /// ENTER.
        /// </summary>
        protected IEnumerator STATE_DEFAULT(){
            DontDestroyOnLoad(this.gameObject);
            while (this.currentState != PVPBOT_STATE.ENTER){
                yield return WaitSecond.EndOfFrame;
            }
        }



        protected IEnumerator STATE_ENTER(){
            // Starts one flow per configured ID, capped by both botPlayerCount and botIDs.Length;
            // with botPlayerCount 5 and three IDs, three flows start.
            for (int i = 0; i < botPlayerCount ; i ++)
            {
                if (i >= botIDs.Length)
                    break;
                StartCoroutine(RUN_AI_FLOW(((long)botIDs[i])));
            }
            while (this.currentState == PVPBOT_STATE.ENTER){
                yield return WaitSecond.EndOfFrame;
            }
        }

        protected IEnumerator STATE_READY(){
            while (this.currentState == PVPBOT_STATE.READY){
                
                yield return WaitSecond.EndOfFrame;
                
            }
        }

        protected IEnumerator STATE_ENTERTO_ROOM(){
            while (this.currentState == PVPBOT_STATE.ENTERTO_ROOM){
                yield return WaitSecond.EndOfFrame;
            }
        }

        protected IEnumerator STATE_PLAYING(){
            while(this.currentState == PVPBOT_STATE.PLAYING){
                yield return WaitSecond.EndOfFrame;
            }
        }
        
        protected IEnumerator STATE_ENDING(){
            while(this.currentState == PVPBOT_STATE.ENDING){
                yield return WaitSecond.EndOfFrame;
            }
            
        }

        /// <summary>
        /// Runs one bot's full session on its own UDP socket, closed only after the final play-end
        /// message.
        /// </summary>
        public IEnumerator RUN_AI_FLOW(long pIdx){
            int checkChabo = 0;
            yield return WaitSecond.EndOfFrame;

            Socket sendSok = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
            
            // The room sequence is read once here, so PVPRoom must exist in the scene when the
            // flow starts.
            int roomseq = FindObjectOfType<PVPRoom>().GetSeq;
            IPHostEntry iphost = Dns.GetHostEntry(DynamicEnvironment.NowGameServer.host);
            // Only the first IPv4 address the host name resolves to is used.
            EndPoint ep = (EndPoint)new IPEndPoint(System.Array.Find(iphost.AddressList, a => a.AddressFamily == AddressFamily.InterNetwork), DynamicEnvironment.NowGameServer.PortPlayServer());
        
            NetMessage NM = new NetMessage();
            NM.SetParam(pIdx);
            NM.SetParam("qLeave");

            byte[] sendb = NM.MSG;

            // Sends a leave first, then waits two seconds before the join request for that room.
            sendSok.SendTo(sendb, sendb.Length, SocketFlags.None, ep);
            yield return WaitSecond.Get(2f);

            NM = new NetMessage();
            NM.SetParam(pIdx);
            NM.SetParam("qJoinRoom");
            NM.SetParam(roomseq);
            NM.SetParam(string.Empty);
            sendb = NM.MSG;
            sendSok.SendTo(sendb, sendb.Length, SocketFlags.None, ep);
            yield return WaitSecond.Get(1f);

            // Each pass sends a keepalive, waits a second, then sets READY, so this loop body runs
            // once per bot and the first bot to get here moves every bot on.
            while (this.currentState == PVPBOT_STATE.ENTER)
            {
                NM = new NetMessage();
                NM.SetParam(pIdx);
                NM.SetParam("keepalive");
                sendb = NM.MSG;
                sendSok.SendTo(sendb, sendb.Length, SocketFlags.None, ep);
                yield return WaitSecond.Get(1f);
                this.currentState = PVPBOT_STATE.READY;
            }

            NM = new NetMessage();
            NM.SetParam(pIdx);
            NM.SetParam("qReady");
            NM.SetParam(2);
            sendb = NM.MSG;
            sendSok.SendTo(sendb, sendb.Length, SocketFlags.None, ep);

            // Every three seconds it sends a keepalive and checks whether PVPStages has reached
            // WAIT, which moves the shared state to ENTERTO_ROOM.
            while(this.currentState == PVPBOT_STATE.READY){
                yield return WaitSecond.Get(3f);

                NM = new NetMessage();
                NM.SetParam(pIdx);
                NM.SetParam("keepalive");
                sendb = NM.MSG;
                sendSok.SendTo(sendb, sendb.Length, SocketFlags.None, ep);

                if (FindObjectOfType<PVPStages>() != null && FindObjectOfType<PVPStages>().currentState == MultiStageBase.MULTI_STATE.WAIT)
                {
                    this.currentState = PVPBOT_STATE.ENTERTO_ROOM;
                }
            }

            // A random 0.5 to 2 second delay spreads the bots' enter messages apart.
            yield return WaitSecond.Get(Random.Range(0.5f, 2f));

            // Repeats the enter-player message plus a keepalive every three seconds until
            // PVPStages reports BEGIN_MUSIC.
            while (this.currentState == PVPBOT_STATE.ENTERTO_ROOM)
            {
                NM = new NetMessage();
                NM.SetParam(pIdx);
                NM.SetParam("Net_EnterPlayer");
                NM.SetParam((byte)1);
                NM.SetParam((byte)1);
                sendb = NM.MSG;
                sendSok.SendTo(sendb, sendb.Length, SocketFlags.None, ep);
                yield return WaitSecond.Get(3f);

                NM = new NetMessage();
                NM.SetParam(pIdx);
                NM.SetParam("keepalive");
                sendb = NM.MSG;
                sendSok.SendTo(sendb, sendb.Length, SocketFlags.None, ep);

                if (FindObjectOfType<PVPStages>() != null && FindObjectOfType<PVPStages>().currentState == MultiStageBase.MULTI_STATE.BEGIN_MUSIC)
                {
                    this.currentState = PVPBOT_STATE.PLAYING;
                }
            }

            int mScore = 0;

            checkChabo = 0;
            // While a MusicStation exists, its currentCHABO is sampled once a second, leaving
            // checkChabo at the last value seen.
            while (FindObjectOfType<MusicStation>() != null)
            {
                yield return WaitSecond.Get(1f);
                checkChabo = FindObjectOfType<MusicStation>().currentCHABO;
            }
            
            while (this.currentState == PVPBOT_STATE.PLAYING){
                // Resumes when MusicStationPVP's currentCHABO differs from the last recorded one
                // or when the stage's music stops.
                yield return new WaitUntil(() => checkChabo != FindObjectOfType<MusicStationPVP>().currentCHABO || !FindObjectOfType<PVPStages>().musicStation.isPlaying);

                if (FindObjectOfType<PVPStages>() != null && !FindObjectOfType<PVPStages>().musicStation.isPlaying)
                {
                    this.currentState = PVPBOT_STATE.ENDING;
                }
                else
                {
                    // Waits one timeMADI less 0.1 seconds, for example 1.9 seconds when timeMADI
                    // is 2.0, before reading the new currentCHABO.
                    yield return WaitSecond.Get(FindObjectOfType<MusicStationPVP>().musicInfo.timeMADI - 0.1f);

                    checkChabo = FindObjectOfType<MusicStationPVP>().currentCHABO;
                    int mKey = 1;

                    // mKey is fixed at 1, so the running score grows by 1000 to 4999 on each
                    // report.
                    if (mKey > 0)
                    {
                        mScore += Random.Range(1000, 5000);
                    }

                    NM = new NetMessage();
                    NM.SetParam(pIdx);
                    NM.SetParam("Net_PVPSTAGES_PlayScore");
                    NM.SetParam(mScore);
                    NM.SetParam((byte)mKey);

                    // With mKey 1 this byte lies between 1 and 3, since the integer Random.Range
                    // excludes its upper bound.
                    NM.SetParam((byte)(mKey == 1 ? Random.Range(1, 4) : 5));
                    NM.SetParam(Random.Range(1,10));
                    NM.SetParam((byte)(mKey == 1 ? 1 : 0));
                    NM.SetParam((byte)checkChabo);
                    sendb = NM.MSG;

                    // The score message is only sent for a positive checkChabo, while the
                    // keepalive below is sent every pass.
                    if (checkChabo > 0)
                    {
                        sendSok.SendTo(sendb, sendb.Length, SocketFlags.None, ep);
                    }
                    
                    NM = new NetMessage();
                    NM.SetParam(pIdx);
                    NM.SetParam("keepalive");
                    sendb = NM.MSG;
                    sendSok.SendTo(sendb, sendb.Length, SocketFlags.None, ep);
                }
            }

            // Starts as one blank player so the loop below has an array if PVPStages is already
            // gone; otherwise it holds the last inPlayers copy taken before PVPStages disappeared.
            NetPlayer[] pScore = new NetPlayer[1]{new NetPlayer()};
            while (FindObjectOfType<PVPStages>() != null)
            {
                yield return WaitSecond.Get(1f);
                pScore = FindObjectOfType<PVPStages>().inPlayers.ToArray();
            }

            NM = new NetMessage();
            NM.SetParam(pIdx);
            NM.SetParam("Net_PVP_PlayEnd");
            // Seven random values from 1 to 9 are written ahead of the player count.
            NM.SetParam((short)Random.Range(1,10));
            NM.SetParam((short)Random.Range(1,10));
            NM.SetParam((short)Random.Range(1,10));
            NM.SetParam((short)Random.Range(1,10));
            NM.SetParam((short)Random.Range(1,10));
            NM.SetParam((short)Random.Range(1,10));
            NM.SetParam((short)Random.Range(1,10));
            NM.SetParam((byte)pScore.Length);
            // Players whose score is null add no entry; each scored player adds its user_seq and
            // raw score after a one-second wait.
            for (int i = 0 ; i < pScore.Length ; i ++)
            {
                if (pScore[i].score != null)
                {
                    yield return WaitSecond.Get(1f);
                    NM.SetParam(pScore[i].user_seq);
                    NM.SetParam(pScore[i].score.RawValue);
                }
            }
            sendb = NM.MSG;
            sendSok.SendTo(sendb, sendb.Length, SocketFlags.None, ep);
            sendSok.Close();
            
        }
    }
}
