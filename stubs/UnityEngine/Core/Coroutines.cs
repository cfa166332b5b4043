// Stand-in for the game engine: coroutines (Coroutine, the yield instructions, CustomYieldInstruction,
// WaitUntil/WaitWhile) and the AsyncOperation family, with the scheduler the frame loop drives.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour m_Owner;
        internal IEnumerator m_Root;
        internal string m_MethodName;
        internal readonly List<IEnumerator> m_Stack = new List<IEnumerator>();
        internal readonly List<Coroutine> m_Waiters = new List<Coroutine>();
        internal bool m_Finished, m_Running;
        internal Coroutines.Wait m_Wait;
        internal object m_WaitObj;
        internal float m_Until;
        internal int m_WaitFrame;
        internal Coroutine() { }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float m_Seconds;
        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }
    public sealed class WaitForFixedUpdate : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public virtual void Reset() { }
    }

    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        float m_WaitUntil = -1f;
        public float waitTime { get; set; }
        public WaitForSecondsRealtime(float time) { waitTime = time; }
        public override bool keepWaiting
        {
            get
            {
                if (m_WaitUntil < 0f) m_WaitUntil = Time.realtimeSinceStartup + waitTime;
                bool wait = Time.realtimeSinceStartup < m_WaitUntil;
                if (!wait) m_WaitUntil = -1f;
                return wait;
            }
        }
        public override void Reset() { m_WaitUntil = -1f; }
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> m_Predicate;
        public WaitUntil(Func<bool> predicate) { m_Predicate = predicate; }
        public override bool keepWaiting { get { return !m_Predicate(); } }
    }

    public sealed class WaitWhile : CustomYieldInstruction
    {
        readonly Func<bool> m_Predicate;
        public WaitWhile(Func<bool> predicate) { m_Predicate = predicate; }
        public override bool keepWaiting { get { return m_Predicate(); } }
    }

    // Done when the work is done; subclasses made elsewhere in the stand-in call SetDone().
    public class AsyncOperation : YieldInstruction
    {
        internal bool m_Done;
        internal float m_Progress;
        Action<AsyncOperation> m_Completed;

        public virtual bool isDone { get { return m_Done; } }
        public virtual float progress { get { return m_Done ? 1f : m_Progress; } }
        public bool allowSceneActivation { get; set; } = true;

        public event Action<AsyncOperation> completed
        {
            add { if (m_Done) { try { value(this); } catch (Exception e) { Lifecycle.LogException(e); } } else m_Completed += value; }
            remove { m_Completed -= value; }
        }

        protected internal void SetDone()
        {
            if (m_Done) return;
            m_Done = true;
            m_Progress = 1f;
            var c = m_Completed;
            m_Completed = null;
            if (c != null) { try { c(this); } catch (Exception e) { Lifecycle.LogException(e); } }
        }
    }

    public class ResourceRequest : AsyncOperation
    {
        internal Object m_Asset;
        public Object asset { get { return m_Asset; } }
    }

    public class AssetBundleRequest : ResourceRequest
    {
        internal Object[] m_AllAssets;
        public Object[] allAssets { get { return m_AllAssets ?? (m_Asset != null ? new[] { m_Asset } : new Object[0]); } }
    }

    public class AssetBundleCreateRequest : AsyncOperation
    {
        internal AssetBundle m_Bundle;
        public AssetBundle assetBundle { get { return m_Bundle; } }
    }

    internal static class Coroutines
    {
        internal enum Phase { Fixed, Update, EndOfFrame }
        internal enum Wait { Frame, Seconds, EndOfFrame, Fixed, Routine, Async }

        static readonly List<Coroutine> s_Running = new List<Coroutine>();

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            if (owner.m_GameObject == null || !owner.m_GameObject.IsLive)
            {
                Lifecycle.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var c = new Coroutine { m_Owner = owner, m_Root = routine, m_MethodName = methodName };
            c.m_Stack.Add(routine);
            owner.m_Coroutines.Add(c);
            s_Running.Add(c);
            Step(c);
            return c;
        }

        // Runs the coroutine until it yields something to wait for, or ends.
        static void Step(Coroutine c)
        {
            if (c.m_Running) return;
            c.m_Running = true;
            try
            {
                while (!c.m_Finished)
                {
                    var top = c.m_Stack[c.m_Stack.Count - 1];
                    bool more;
                    try { more = top.MoveNext(); }
                    catch (Exception e) { Lifecycle.LogException(e); Stop(c); break; }
                    if (c.m_Finished) break;
                    if (!more)
                    {
                        c.m_Stack.RemoveAt(c.m_Stack.Count - 1);
                        if (c.m_Stack.Count == 0) { Complete(c); break; }
                        continue;
                    }
                    object y = top.Current;
                    c.m_WaitFrame = Time.frameCount;
                    c.m_WaitObj = null;
                    if (y == null) { c.m_Wait = Wait.Frame; break; }
                    var ws = y as WaitForSeconds;
                    if (ws != null) { c.m_Wait = Wait.Seconds; c.m_Until = Time.time + ws.m_Seconds; break; }
                    if (y is WaitForEndOfFrame) { c.m_Wait = Wait.EndOfFrame; break; }
                    if (y is WaitForFixedUpdate) { c.m_Wait = Wait.Fixed; break; }
                    var co = y as Coroutine;
                    if (co != null)
                    {
                        // A coroutine that already ended is waited on for one frame, as the engine does.
                        if (co.m_Finished) { c.m_Wait = Wait.Frame; break; }
                        c.m_Wait = Wait.Routine; c.m_WaitObj = co; co.m_Waiters.Add(c);
                        break;
                    }
                    if (y is AsyncOperation) { c.m_Wait = Wait.Async; c.m_WaitObj = y; break; }
                    var nested = y as IEnumerator;
                    // A custom yield instruction is first asked the next frame, as the engine does.
                    if (y is CustomYieldInstruction && !c.m_Stack.Contains(nested)) { c.m_Stack.Add(nested); c.m_Wait = Wait.Frame; break; }
                    if (nested != null && !c.m_Stack.Contains(nested)) { c.m_Stack.Add(nested); continue; }
                    c.m_Wait = Wait.Frame;
                    break;
                }
            }
            finally { c.m_Running = false; }
        }

        // A coroutine that ran to its end wakes those waiting on it at once.
        static void Complete(Coroutine c)
        {
            Stop(c);
            foreach (var w in c.m_Waiters.ToArray())
                if (!w.m_Finished && w.m_Wait == Wait.Routine && w.m_WaitObj == c) Step(w);
            c.m_Waiters.Clear();
        }

        internal static void Stop(Coroutine c)
        {
            if (c.m_Finished) return;
            c.m_Finished = true;
            if (c.m_Owner != null) c.m_Owner.m_Coroutines.Remove(c);
        }

        internal static void StopAll(MonoBehaviour mb)
        {
            foreach (var c in mb.m_Coroutines.ToArray()) Stop(c);
        }

        internal static void Resume(Phase phase)
        {
            int frame = Time.frameCount;
            foreach (var c in s_Running.ToArray())
            {
                if (c.m_Finished || c.m_Running) continue;
                bool ready;
                switch (c.m_Wait)
                {
                    case Wait.Fixed: ready = phase == Phase.Fixed && frame > c.m_WaitFrame; break;
                    case Wait.EndOfFrame: ready = phase == Phase.EndOfFrame; break;
                    case Wait.Frame: ready = phase == Phase.Update && frame > c.m_WaitFrame; break;
                    case Wait.Seconds: ready = phase == Phase.Update && frame > c.m_WaitFrame && Time.time >= c.m_Until; break;
                    case Wait.Routine: ready = phase == Phase.Update && ((Coroutine)c.m_WaitObj).m_Finished; break;
                    default: ready = phase == Phase.Update && frame > c.m_WaitFrame && ((AsyncOperation)c.m_WaitObj).isDone; break;
                }
                if (ready) Step(c);
            }
            s_Running.RemoveAll(c => c.m_Finished);
        }
    }
}
