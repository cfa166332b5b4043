/*
 * Keeps one static publish/subscribe table, shared by all callers, that maps each CustomEvt key to
 * a list of listener delegates. AddEventListener creates a key's list on first use, and
 * DispatchEvent passes the same args array to each listener of that key. RemoveEventListener,
 * RemoveKey and ClearAllHandlers take listeners or whole keys out again.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

public class CustomEventManager
{
    public delegate void EventListener(params object[] args);

    //<summary> 이벤트 타입 (이벤트 식별자)을 이벤트 등록된 함수와 매칭시킨다.Value는 EventListeners </summary>
    static Dictionary<CustomEvt, EventListenerList> _evtHashTable = new Dictionary<CustomEvt, EventListenerList>(new CustomEvtComparer());

    //<summary> 이벤트 핸들러 추가하기 </summary>
    public static void AddEventListener(CustomEvt type, EventListener listener)
    {
        EventListenerList listenersForThisEvent;

        if (_evtHashTable.ContainsKey(type))
            listenersForThisEvent = _evtHashTable[type];
        else
        {
            listenersForThisEvent = new EventListenerList();
            _evtHashTable.Add(type, listenersForThisEvent);
        }

        // Delegate equality treats the same method on the same target as a duplicate, which is
        // skipped with a warning.
        if (listenersForThisEvent.Contains(listener) == false)
            listenersForThisEvent.Add(listener);
        else
            Debug.LogWarningFormat("Already Event Listener {0}", type);

    }

    //<summary> 등록된 이벤트 핸들러 삭제하기 </summary>
    public static void RemoveEventListener(CustomEvt type, EventListener listener)
    {
        EventListenerList listenersForThisEvent;

        // An unknown key returns silently, while a known key with a missing listener logs a
        // warning.
        if (!_evtHashTable.ContainsKey(type)) return;

        listenersForThisEvent = _evtHashTable[type];

        if (listenersForThisEvent.Contains(listener))
            listenersForThisEvent.Remove(listener);
        else
             Debug.LogWarningFormat(" Not Exits Event Listener {0}", listener);

    }

    //<summary> 등록된 이벤트 타입 삭제하기 </summary>
    public static void RemoveKey(CustomEvt type)
    {
        if (!_evtHashTable.ContainsKey(type)) return;

        // Drops every listener for this key at once.
        _evtHashTable.Remove(type);
    }

    //<summary> 이벤트 타입 발생 시키기 </summary>
    public static void DispatchEvent(CustomEvt type, params object[] args)
    {
        // Dispatching a key with no entry does nothing.
        if (_evtHashTable.ContainsKey(type))
            (_evtHashTable[type]).ListEvent(listener => listener.Invoke(args));
    }

    //<summary> 모든 이벤트 핸들러 삭제하기 </summary>
    public static void ClearAllHandlers()
    {
        _evtHashTable.Clear();
    }

    class EventListenerList : List<EventListener>{}
  
	class CustomEvtComparer : BaseEqualityComparer<CustomEvt> {}
  
}
