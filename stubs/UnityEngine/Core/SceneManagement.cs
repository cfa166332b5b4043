// Stand-in for the game engine: scenes (UnityEngine.SceneManagement: Scene, SceneManager, LoadSceneMode).
// Scenes are not files: the host registers, per name, code that makes the scene's root objects
// (EngineHost.RegisterScene). Loads and unloads take effect at the start of the next frame.
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    internal sealed class SceneData
    {
        static int s_NextHandle = 1;
        public readonly string name;
        public readonly int buildIndex;
        public readonly int handle = s_NextHandle++;
        public readonly List<GameObject> roots = new List<GameObject>();
        public bool isLoaded;
        public SceneData(string name, int buildIndex) { this.name = name; this.buildIndex = buildIndex; }
    }

    internal static class SceneRegistry
    {
        internal sealed class Op
        {
            public AsyncOperation op;
            public string name;         // load when set
            public LoadSceneMode mode;
            public SceneData unload;    // unload when set
        }

        static readonly Dictionary<string, Action> s_Builders = new Dictionary<string, Action>();
        static readonly List<string> s_Order = new List<string>();
        static readonly List<SceneData> s_Loaded = new List<SceneData>();
        static readonly List<Op> s_Ops = new List<Op>();
        static SceneData s_Active, s_Building;
        internal static readonly SceneData DontDestroyScene = new SceneData("DontDestroyOnLoad", -1) { isLoaded = true };

        static SceneRegistry()
        {
            s_Active = new SceneData("Untitled", -1) { isLoaded = true };
            s_Loaded.Add(s_Active);
        }

        internal static SceneData Active { get { return s_Active; } set { s_Active = value; } }
        internal static SceneData SceneForNewObjects { get { return s_Building ?? s_Active; } }

        internal static void Register(string name, Action build)
        {
            if (string.IsNullOrEmpty(name)) throw new ArgumentException("scene name");
            if (!s_Builders.ContainsKey(name)) s_Order.Add(name);
            s_Builders[name] = build;
        }

        internal static string Resolve(string nameOrPath)
        {
            if (nameOrPath == null) return null;
            if (s_Builders.ContainsKey(nameOrPath)) return nameOrPath;
            string n = nameOrPath.Replace('\\', '/');
            n = n.Substring(n.LastIndexOf('/') + 1);
            if (n.EndsWith(".unity", StringComparison.OrdinalIgnoreCase)) n = n.Substring(0, n.Length - 6);
            return s_Builders.ContainsKey(n) ? n : null;
        }

        internal static SceneData FindLoaded(string nameOrPath)
        {
            string n = nameOrPath == null ? null : nameOrPath.Replace('\\', '/');
            if (n != null) { n = n.Substring(n.LastIndexOf('/') + 1); if (n.EndsWith(".unity", StringComparison.OrdinalIgnoreCase)) n = n.Substring(0, n.Length - 6); }
            foreach (var s in s_Loaded) if (s.name == nameOrPath || s.name == n) return s;
            return null;
        }

        internal static SceneData FindLoaded(int buildIndex)
        {
            foreach (var s in s_Loaded) if (s.buildIndex == buildIndex) return s;
            return null;
        }

        internal static AsyncOperation Enqueue(Op o)
        {
            o.op = new AsyncOperation();
            s_Ops.Add(o);
            return o.op;
        }

        // At the start of a frame: carry out the queued loads and unloads in order. A load whose
        // allowSceneActivation is false stops at progress 0.9 and holds back those after it.
        internal static void ProcessOps()
        {
            // only those queued before this frame; a load asked for while loading waits a frame
            for (int n = s_Ops.Count; n > 0 && s_Ops.Count > 0; n--)
            {
                var o = s_Ops[0];
                if (o.name != null && !o.op.allowSceneActivation) { o.op.m_Progress = 0.9f; return; }
                s_Ops.RemoveAt(0);
                if (o.name != null) Load(o.name, o.mode);
                else Unload(o.unload);
                o.op.SetDone();
            }
        }

        static void Load(string name, LoadSceneMode mode)
        {
            int index = s_Order.IndexOf(name);
            var sd = new SceneData(name, index);
            var previous = s_Building;
            s_Building = sd;
            if (mode == LoadSceneMode.Single)
                foreach (var old in s_Loaded.ToArray()) Unload(old);
            FieldFiller.s_DeferDepth++;
            try { s_Builders[name]?.Invoke(); }
            catch (Exception e) { Lifecycle.LogException(e); }
            finally { FieldFiller.s_DeferDepth--; }
            s_Building = previous;
            if (FieldFiller.s_DeferDepth == 0) FieldFiller.FillDeferred();
            sd.isLoaded = true;
            s_Loaded.Add(sd);
            if (mode == LoadSceneMode.Single || s_Active == null || !s_Active.isLoaded) s_Active = sd;
            foreach (var g in sd.roots.ToArray()) Lifecycle.SyncTree(g);
            SceneManager.RaiseLoaded(new Scene(sd), mode);
        }

        static void Unload(SceneData sd)
        {
            if (sd == null || !sd.isLoaded || sd == DontDestroyScene) return;
            foreach (var g in sd.roots.ToArray()) Lifecycle.DestroyNow(g);
            sd.isLoaded = false;
            s_Loaded.Remove(sd);
            if (s_Active == sd) s_Active = s_Loaded.Count > 0 ? s_Loaded[0] : sd;
        }

        internal static void MoveRoot(GameObject go, SceneData to)
        {
            var from = go.m_Scene;
            if (from == to) return;
            if (from != null) from.roots.Remove(go);
            go.m_Scene = to;
            to.roots.Add(go);
            Lifecycle.SyncTree(go);
        }

        // Objects with the whole parent chain active, in loaded scenes (and the DontDestroyOnLoad one).
        internal static IEnumerable<GameObject> ActiveObjects()
        {
            var scenes = new List<SceneData>(s_Loaded) { DontDestroyScene };
            foreach (var s in scenes)
                foreach (var r in s.roots.ToArray())
                    foreach (var g in Walk(r.m_Transform)) yield return g;
        }

        static IEnumerable<GameObject> Walk(Transform t)
        {
            var g = t.m_GameObject;
            if (!g.m_ActiveSelf || g.m_Destroyed) yield break;
            yield return g;
            foreach (var ch in t.m_Children.ToArray())
                foreach (var x in Walk(ch)) yield return x;
        }

        internal static IEnumerable<Component> ActiveComponents(Type type)
        {
            foreach (var g in ActiveObjects())
                foreach (var c in g.m_Components.ToArray())
                    if (type.IsInstanceOfType(c) && !c.m_Destroyed) yield return c;
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single = 0, Additive = 1 }

    public struct Scene
    {
        internal readonly SceneData m_Data;
        internal Scene(SceneData data) { m_Data = data; }

        public string name { get { return m_Data == null ? null : m_Data.name; } }
        public bool isLoaded { get { return m_Data != null && m_Data.isLoaded; } }
        public int buildIndex { get { return m_Data == null ? -1 : m_Data.buildIndex; } }
        public bool IsValid() { return m_Data != null; }
        public GameObject[] GetRootGameObjects() { return m_Data == null ? new GameObject[0] : m_Data.roots.ToArray(); }

        public static bool operator ==(Scene a, Scene b) { return a.m_Data == b.m_Data; }
        public static bool operator !=(Scene a, Scene b) { return a.m_Data != b.m_Data; }
        public override bool Equals(object other) { return other is Scene && ((Scene)other).m_Data == m_Data; }
        public override int GetHashCode() { return m_Data == null ? 0 : m_Data.handle; }
    }

    public static class SceneManager
    {
        public static event Action<Scene, LoadSceneMode> sceneLoaded;

        internal static void RaiseLoaded(Scene s, LoadSceneMode mode)
        {
            var h = sceneLoaded;
            if (h == null) return;
            foreach (Action<Scene, LoadSceneMode> d in h.GetInvocationList())
            {
                try { d(s, mode); } catch (Exception e) { Lifecycle.LogException(e); }
            }
        }

        public static Scene GetActiveScene() { return new Scene(SceneRegistry.Active); }

        public static bool SetActiveScene(Scene scene)
        {
            if (scene.m_Data == null || !scene.m_Data.isLoaded || scene.m_Data == SceneRegistry.DontDestroyScene) return false;
            SceneRegistry.Active = scene.m_Data;
            return true;
        }

        public static Scene GetSceneByName(string name) { return new Scene(SceneRegistry.FindLoaded(name)); }

        public static void LoadScene(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
        {
            LoadSceneAsync(sceneName, mode);
        }

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
        {
            string n = SceneRegistry.Resolve(sceneName);
            if (n == null)
            {
                Lifecycle.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings (EngineHost.RegisterScene).");
                return null;
            }
            return SceneRegistry.Enqueue(new SceneRegistry.Op { name = n, mode = mode });
        }

        public static AsyncOperation UnloadSceneAsync(string sceneName) { return Unload(SceneRegistry.FindLoaded(sceneName)); }
        public static AsyncOperation UnloadSceneAsync(int sceneBuildIndex) { return Unload(SceneRegistry.FindLoaded(sceneBuildIndex)); }
        public static AsyncOperation UnloadSceneAsync(Scene scene) { return Unload(scene.m_Data); }

        static AsyncOperation Unload(SceneData sd)
        {
            if (sd == null || !sd.isLoaded) { Lifecycle.LogError("Scene to unload is invalid"); return null; }
            // Unity refuses to unload the last loaded scene, but this stub queues that unload like
            // any other; once it runs, the active scene stays the one that was unloaded.
            return SceneRegistry.Enqueue(new SceneRegistry.Op { unload = sd });
        }
    }
}
