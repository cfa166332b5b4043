/*
 * Lists connected users in a limited scroll list, with one icon sprite for friends and another
 * otherwise. Each item gets the info-request and play-with callbacks. Items receive whatever
 * callbacks are stored when they are updated, so set the listeners before SetCondition, which
 * calls Init.
 */
using System.Collections.Generic;
using UnityEngine;
using GameLib;
using static GameLib.NetData;

public class ExtendScrollPvpConnectPeer : ScrollLimitedController
{
    private PVPConnectFriends.OnRequestInfoCallback         onRequestInfoCallback;
    private PVPConnectFriends.OnRequestPlayWithCallback     onPlayWithCallback;

    public Sprite sprFriend;
    public Sprite sprFam;

    private List<PVPLobby_NetHandler.ConnectUserInfo> viewList;
    private bool    isFriend = true;

    public void SetReqInfoListener ( PVPConnectFriends.OnRequestInfoCallback pCallback )
    {
        onRequestInfoCallback   = pCallback;
    }
    public void SetPlayWithListener ( PVPConnectFriends.OnRequestPlayWithCallback pCallback )
    {
        onPlayWithCallback      = pCallback;
    }

    public void SetCondition ( bool pIsFriend, List<PVPLobby_NetHandler.ConnectUserInfo> pList )
    {
        isFriend        = pIsFriend;
        viewList        = pList;

        // The row count comes from the list, so a null list throws here.
        gridMaxAmount   = viewList.Count;

        Init(true, null);
    }

    protected override void OnUpdateItemControll(int itemIdx, GameObject obj)
    {
        ItemPvpConnectPeer item = obj.GetComponent<ItemPvpConnectPeer>();

        // The callbacks are assigned again on every update, so a changed listener reaches an item
        // the next time it is updated.
        item.SetReqInfoListener(onRequestInfoCallback);
        item.SetPlayWithListener(onPlayWithCallback);

        // A false isFriend selects sprFam.
        item.OnUpdate(viewList[itemIdx], (!isFriend) ? sprFam : sprFriend);

        item.gradationNickName.SetViewPos(2.8f, -2);
    }
}
