/*
 * A controller over three bot states whose Awake schedules its own GameObject for destruction as
 * soon as the component wakes.
 */
using System.Net;
using System.Net.Sockets;
using UnityEngine;
using GameLib;
public class WeddingBot : ControllerBase<WeddingBot.BOT_STATE>
{
    public enum BOT_STATE
    {
        INIT,
        CHECK,
        DO_DANCE
    }
    public AvatarController avatar;


    public PVPRoom room;
    public WeddingStage stage;
    public long botId = -1;
    Socket udpSocket;
    EndPoint serverEP;

    public bool _isKeep;

    void Awake()
    {
        Destroy(gameObject);
    }

}
