/*
 * Holds a bot's id, avatar, room and stage links plus a UDP socket and endpoint, but destroys its
 * own GameObject on Awake.
 */
using UnityEngine;
using GameLib;
using System.Net.Sockets;
using System.Net;

public class BattleBot : GameLib.ControllerBase<BattleBot.BOT_STATE> 
{
    /// <summary>
    /// Starts at -1 until an id is assigned.
    /// </summary>
    public long botId = -1;
    public enum BOT_STATE
    { 
        INIT,
        CHECK,
        DO_DANCE,
    };
    public AvatarController avatar;
    public PVPRoom room;
    public BattlePartyStage stage;
  
    Socket udpSocket;
    EndPoint serverEP;
    public bool  _isKeep = false;


    void Awake()
    {
        Destroy(this.gameObject);
    }
}
