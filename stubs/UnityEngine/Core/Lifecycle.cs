// Stand-in for the game engine: the script lifecycle (Awake, OnEnable, Start, Update, LateUpdate,
// FixedUpdate, OnDisable, OnDestroy, application messages), messages found by name through reflection,
// destruction, Invoke timers and the frame loop that EngineHost.Step drives.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    // Methods found by name on script types (private and inherited ones too), cached per type.
    internal static class Messages
    {
        internal sealed class Set
        {
            public MethodInfo Awake, Start, Update, LateUpdate, FixedUpdate, OnEnable, OnDisable, OnDestroy,
                OnApplicationPause, OnApplicationQuit;
        }

        const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly Dictionary<Type, Set> s_Sets = new Dictionary<Type, Set>();
        static readonly Dictionary<Type, Dictionary<string, MethodInfo[]>> s_ByName = new Dictionary<Type, Dictionary<string, MethodInfo[]>>();

        internal static Set For(Type t)
        {
            Set s;
            if (s_Sets.TryGetValue(t, out s)) return s;
            s = new Set
            {
                Awake = Lookup(t, "Awake", 0), Start = Lookup(t, "Start", 0), Update = Lookup(t, "Update", 0),
                LateUpdate = Lookup(t, "LateUpdate", 0), FixedUpdate = Lookup(t, "FixedUpdate", 0),
                OnEnable = Lookup(t, "OnEnable", 0), OnDisable = Lookup(t, "OnDisable", 0), OnDestroy = Lookup(t, "OnDestroy", 0),
                OnApplicationPause = Lookup(t, "OnApplicationPause", 1), OnApplicationQuit = Lookup(t, "OnApplicationQuit", 0),
            };
            s_Sets[t] = s;
            return s;
        }

        static MethodInfo Lookup(Type t, string name, int paramCount)
        {
            foreach (var m in Named(t, name)) if (m.GetParameters().Length == paramCount) return m;
            return null;
        }

        // All instance methods with this name, most derived type first (no generic methods).
        internal static MethodInfo[] Named(Type t, string name)
        {
            Dictionary<string, MethodInfo[]> byName;
            if (!s_ByName.TryGetValue(t, out byName)) s_ByName[t] = byName = new Dictionary<string, MethodInfo[]>();
            MethodInfo[] found;
            if (byName.TryGetValue(name, out found)) return found;
            var list = new List<MethodInfo>();
            var seen = new HashSet<MethodInfo>();
            for (var bt = t; bt != null && bt != typeof(object); bt = bt.BaseType)
                foreach (var m in bt.GetMethods(Flags))
                {
                    if (m.Name != name || m.IsGenericMethodDefinition) continue;
                    var b = m.GetBaseDefinition();
                    if (seen.Contains(b)) continue;   // overridden lower down: the override is listed
                    seen.Add(b);
                    list.Add(m);
                }
            return byName[name] = list.ToArray();
        }

        // The method SendMessage/StartCoroutine/Invoke would call: one parameter taking value, else none.
        internal static MethodInfo Find(Type t, string name, object value, bool wantEnumerator)
        {
            MethodInfo noArg = null, oneArg = null;
            foreach (var m in Named(t, name))
            {
                if (wantEnumerator && !typeof(IEnumerator).IsAssignableFrom(m.ReturnType)) continue;
                var ps = m.GetParameters();
                if (ps.Length == 0) { if (noArg == null) noArg = m; }
                else if (ps.Length == 1 && oneArg == null && (value == null || ps[0].ParameterType.IsInstanceOfType(value))) oneArg = m;
            }
            return value != null ? oneArg ?? noArg : noArg ?? oneArg;
        }

        // Calls m (0 or 1 parameter); exceptions come out unwrapped.
        internal static object Invoke(object target, MethodInfo m, object value)
        {
            var ps = m.GetParameters();
            object[] args = null;
            if (ps.Length == 1)
            {
                object a = value;
                if (a == null && ps[0].ParameterType.IsValueType) a = Activator.CreateInstance(ps[0].ParameterType);
                args = new[] { a };
            }
            try { return m.Invoke(target, args); }
            catch (TargetInvocationException e) when (e.InnerException != null)
            {
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                throw;
            }
        }

        // SendMessage on one object: every script with such a method gets it. True when one had it.
        internal static bool SendToObject(GameObject go, string name, object value)
        {
            bool any = false;
            foreach (var c in go.m_Components.ToArray())
            {
                var mb = c as MonoBehaviour;
                if (mb == null || mb.m_Destroyed) continue;
                var m = Find(mb.GetType(), name, value, false);
                if (m == null) continue;
                any = true;
                try { Invoke(mb, m, value); }
                catch (Exception e) { Lifecycle.LogException(e); }
            }
            return any;
        }
    }

    internal static class Lifecycle
    {
        static readonly List<MonoBehaviour> s_All = new List<MonoBehaviour>();
        struct Pending { public Object obj; public float due; }
        static readonly List<Pending> s_Destroy = new List<Pending>();

        internal static void LogError(string msg) { Debug.LogError(msg); }
        internal static void LogWarning(string msg) { Debug.LogWarning(msg); }
        internal static void LogException(Exception e)
        {
            var tie = e as TargetInvocationException;
            if (tie != null && tie.InnerException != null) e = tie.InnerException;
            Debug.LogException(e);
        }

        internal static void Register(MonoBehaviour mb)
        {
            if (mb.m_Registered) return;
            mb.m_Registered = true;
            s_All.Add(mb);
        }

        // Calls a lifecycle message; an IEnumerator Start runs as a coroutine. Exceptions are logged.
        internal static void Call(MonoBehaviour mb, MethodInfo m, object arg = null)
        {
            if (m == null) return;
            try
            {
                var r = Messages.Invoke(mb, m, arg);
                var e = r as IEnumerator;
                if (e != null && !mb.m_Destroyed) Coroutines.Start(mb, e, null);
            }
            catch (Exception e) { LogException(e); }
        }

        // Brings one script in line with its object's state: Awake once when live, OnEnable/OnDisable.
        internal static void SyncComponent(MonoBehaviour mb)
        {
            if (mb.m_Destroyed || mb.m_GameObject == null) return;
            var set = Messages.For(mb.GetType());
            if (mb.m_GameObject.IsLive)
            {
                if (!mb.m_Awoken)
                {
                    mb.m_Awoken = true;
                    Call(mb, set.Awake);
                    if (mb.m_Destroyed || !mb.m_GameObject.IsLive) return;
                }
                if (mb.m_Enabled && !mb.m_EnableCalled) { mb.m_EnableCalled = true; Call(mb, set.OnEnable); }
                else if (!mb.m_Enabled && mb.m_EnableCalled) { mb.m_EnableCalled = false; Call(mb, set.OnDisable); }
            }
            else
            {
                if (mb.m_EnableCalled) { mb.m_EnableCalled = false; Call(mb, set.OnDisable); }
                if (mb.m_Coroutines.Count > 0) Coroutines.StopAll(mb);
            }
        }

        internal static void SyncTree(GameObject go)
        {
            if (go.m_Destroyed) return;
            foreach (var c in go.m_Components.ToArray())
            {
                var mb = c as MonoBehaviour;
                if (mb != null) SyncComponent(mb);
                else if (c is Animation) ((Animation)c).SyncLive();
            }
            foreach (var ch in go.m_Transform.m_Children.ToArray()) SyncTree(ch.m_GameObject);
        }

        // ---- destruction ----
        internal static void QueueDestroy(Object obj, float t)
        {
            s_Destroy.Add(new Pending { obj = obj, due = t > 0f ? Time.time + t : float.NegativeInfinity });
        }

        internal static void ProcessDestroys()
        {
            for (int guard = 0; guard < 8 && s_Destroy.Count > 0; guard++)
            {
                var due = s_Destroy.FindAll(p => p.due <= Time.time);
                if (due.Count == 0) return;
                s_Destroy.RemoveAll(p => p.due <= Time.time);
                foreach (var p in due) if (p.obj) DestroyNow(p.obj);
            }
        }

        internal static void DestroyNow(Object obj)
        {
            var go = obj as GameObject;
            if (go != null) { DestroyObject(go); return; }
            if (obj is Transform) { LogError("Destroying the transform component is not permitted. Destroy the GameObject instead."); return; }
            var c = obj as Component;
            if (c != null) { DestroyComponent(c); return; }
            var so = obj as ScriptableObject;
            if (so != null) so.SendDestroy();
            obj.m_Destroyed = true;
        }

        static void DestroyComponent(Component c)
        {
            var mb = c as MonoBehaviour;
            if (mb != null)
            {
                var set = Messages.For(mb.GetType());
                if (mb.m_EnableCalled) { mb.m_EnableCalled = false; Call(mb, set.OnDisable); }
                if (mb.m_Awoken && !mb.m_Destroyed) Call(mb, set.OnDestroy);
                Coroutines.StopAll(mb);
                Invoker.Cancel(mb, null);
            }
            if (c.m_GameObject != null) c.m_GameObject.m_Components.Remove(c);
            c.m_Destroyed = true;
        }

        static void DestroyObject(GameObject go)
        {
            if (go.m_Destroyed || go.m_Destroying) return;
            go.m_Destroying = true;
            SyncTree(go);                        // OnDisable through the tree (nothing under it is live now)
            var all = new List<GameObject>();
            Collect(go, all);
            foreach (var g in all)
                foreach (var c in g.m_Components.ToArray())
                {
                    var mb = c as MonoBehaviour;
                    if (mb == null || mb.m_Destroyed) continue;
                    if (mb.m_Awoken) Call(mb, Messages.For(mb.GetType()).OnDestroy);
                    Coroutines.StopAll(mb);
                    Invoker.Cancel(mb, null);
                }
            var t = go.m_Transform;
            if (t.m_Parent != null) t.m_Parent.m_Children.Remove(t);
            else if (go.m_Scene != null) go.m_Scene.roots.Remove(go);
            foreach (var g in all)
            {
                foreach (var c in g.m_Components) c.m_Destroyed = true;
                g.m_Destroyed = true;
            }
        }

        static void Collect(GameObject go, List<GameObject> into)
        {
            into.Add(go);
            foreach (var ch in go.m_Transform.m_Children.ToArray()) Collect(ch.m_GameObject, into);
        }

        // ---- the frame ----
        static bool Runs(MonoBehaviour mb) { return !mb.m_Destroyed && mb.m_Enabled && mb.m_Started && mb.m_GameObject.IsLive; }

        internal static void RunFrame()
        {
            s_All.RemoveAll(mb => mb.m_Destroyed);
            var snap = s_All.ToArray();

            foreach (var mb in snap)
                if (!mb.m_Destroyed && mb.m_Awoken && !mb.m_Started && mb.m_Enabled && mb.m_GameObject.IsLive)
                {
                    mb.m_Started = true;
                    Call(mb, Messages.For(mb.GetType()).Start);
                }

            // FixedUpdate runs once per frame here, unlike Unity, which runs it zero or more times
            // per frame on a fixed timestep.
            foreach (var mb in snap) if (Runs(mb)) Call(mb, Messages.For(mb.GetType()).FixedUpdate);
            Coroutines.Resume(Coroutines.Phase.Fixed);

            foreach (var mb in snap) if (Runs(mb)) Call(mb, Messages.For(mb.GetType()).Update);
            Invoker.Process();
            Coroutines.Resume(Coroutines.Phase.Update);

            foreach (var mb in snap) if (Runs(mb)) Call(mb, Messages.For(mb.GetType()).LateUpdate);

            ProcessDestroys();
            Coroutines.Resume(Coroutines.Phase.EndOfFrame);
            ProcessDestroys();
        }

        // Application messages go to the scripts of every object active in a loaded scene.
        internal static void SendApplicationMessage(bool quit, bool paused)
        {
            s_All.RemoveAll(mb => mb.m_Destroyed);
            foreach (var mb in s_All.ToArray())
            {
                if (mb.m_Destroyed || !mb.m_GameObject.IsLive) continue;
                var set = Messages.For(mb.GetType());
                if (quit) Call(mb, set.OnApplicationQuit);
                else Call(mb, set.OnApplicationPause, paused);
            }
        }
    }

    // Invoke / InvokeRepeating timers (scaled time), fired after Update.
    internal static class Invoker
    {
        sealed class Entry { public MonoBehaviour owner; public string name; public float due, rate; public bool cancelled; }
        static readonly List<Entry> s_Entries = new List<Entry>();

        internal static void Add(MonoBehaviour owner, string name, float time, float rate)
        {
            if (Messages.Find(owner.GetType(), name, null, false) == null)
            {
                Lifecycle.LogError("Trying to Invoke method: " + owner.GetType().Name + "." + name + " couldn't be called.");
                return;
            }
            s_Entries.Add(new Entry { owner = owner, name = name, due = Time.time + Math.Max(0f, time), rate = rate });
        }

        internal static void Cancel(MonoBehaviour owner, string name)
        {
            foreach (var e in s_Entries)
                if (e.owner == (object)owner && (name == null || e.name == name)) e.cancelled = true;
            s_Entries.RemoveAll(e => e.cancelled);
        }

        internal static bool IsInvoking(MonoBehaviour owner, string name)
        {
            foreach (var e in s_Entries)
                if (!e.cancelled && e.owner == (object)owner && (name == null || e.name == name)) return true;
            return false;
        }

        internal static void Process()
        {
            foreach (var e in s_Entries.ToArray())
            {
                if (e.cancelled) continue;
                if (e.owner.m_Destroyed) { e.cancelled = true; continue; }
                if (e.due > Time.time || !e.owner.m_GameObject.IsLive) continue;
                if (e.rate > 0f) e.due += e.rate; else e.cancelled = true;
                var m = Messages.Find(e.owner.GetType(), e.name, null, false);
                try { if (m != null) Messages.Invoke(e.owner, m, null); }
                catch (Exception ex) { Lifecycle.LogException(ex); }
            }
            s_Entries.RemoveAll(e => e.cancelled);
        }
    }
}
