// Stand-in for the game engine: UnityEngine.Events (UnityAction delegates and UnityEvent).
// Listeners are kept in call order; Invoke walks a snapshot, so a listener may add or remove
// listeners (its own included) while the event runs. Listeners added from code are not serialized
// data: a copy of the event (Instantiate) starts with none, as in the engine.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    [Serializable]
    public abstract class UnityEventBase
    {
        [NonSerialized]
        private List<Delegate> m_Calls = new List<Delegate>();

        private List<Delegate> calls
        {
            get { return m_Calls ?? (m_Calls = new List<Delegate>()); }
        }

        internal void AddCall(Delegate call)
        {
            if (call != null) calls.Add(call);
        }

        // Removes every registration of the same target and method.
        internal void RemoveCall(Delegate call)
        {
            if (call == null) return;
            calls.RemoveAll(d => d.Equals(call));
        }

        internal Delegate[] Calls()
        {
            return calls.ToArray();
        }

        public void RemoveAllListeners()
        {
            calls.Clear();
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) { AddCall(call); }
        public void RemoveListener(UnityAction call) { RemoveCall(call); }

        public void Invoke()
        {
            foreach (var d in Calls()) ((UnityAction)d)();
        }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) { AddCall(call); }
        public void RemoveListener(UnityAction<T0> call) { RemoveCall(call); }

        public void Invoke(T0 arg0)
        {
            foreach (var d in Calls()) ((UnityAction<T0>)d)(arg0);
        }
    }
}
