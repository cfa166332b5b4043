/*
 * Abstract base for friends-screen elements: subclasses supply enter and leave hooks and a detail
 * callback, and set _init, which isInit exposes read-only.
 */
using GameLib;
using static GameLib.NetData;
using UnityEngine;
using UnityEngine.EventSystems;

public abstract class BaseElementFriends : UIBehaviour
{
    protected bool _init;

    public bool isInit { get { return _init; } }

    public abstract void OnEnter();
    public abstract void OnLeave();
    public abstract void SetCallback(MainUIFriends.OnDetailListener pDetailCallback);
}
