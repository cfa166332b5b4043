using System.Collections; 
using System.Collections.Generic;
using UnityEngine;

public interface IObserverMode
{
    /// <summary>
    /// DoSync returns an IEnumerator, so a caller can run it as a Unity coroutine.
    /// </summary>
    IEnumerator DoSync();
    bool IsObserverInit();
    List<GameLib.NetPlayer> GetObservers();    
}
