// Stand-in for the game engine: the host's side of the engine stand-in (the core's part of EngineHost).
// The host sets the folders, registers scenes, loads the first one with SceneManager.LoadScene and
// calls Step once per frame until QuitRequested.
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static partial class EngineHost
    {
        public static string DataPath;       // data folder: PlayerPrefs file, persistentDataPath, device ids
        public static string ResourcesPath;  // the repo's Resources/ folder, for Resources.Load of text assets

        static bool s_InStep, s_QuitSent;

        public static bool QuitRequested { get; private set; }

        // Application.Quit lands here. OnApplicationQuit goes out at the end of the current frame
        // (at once when no frame is running); the host then ends its loop.
        public static void RequestQuit()
        {
            QuitRequested = true;
            if (!s_InStep) SendQuit();
        }

        static void SendQuit()
        {
            if (s_QuitSent) return;
            s_QuitSent = true;
            Lifecycle.SendApplicationMessage(true, false);
        }

        // OnApplicationPause(paused) to the scripts of every active object.
        public static void SetPaused(bool paused) { Lifecycle.SendApplicationMessage(false, paused); }

        // build makes the scene's root objects (new GameObject, AddComponent, ...). Awake and OnEnable run
        // after it returns, when the scene counts as loaded. The registration order gives buildIndex.
        public static void RegisterScene(string name, Action build) { SceneRegistry.Register(name, build); }

        // A prefab the game loads with Resources.Load, built by the host as the prefab file would hold
        // it: build fills the given root, an asset in no scene (children: SetParent before AddComponent).
        public static void RegisterPrefab(string path, Action<GameObject> build) { s_Prefabs[path] = build; }
        internal static readonly Dictionary<string, Action<GameObject>> s_Prefabs = new Dictionary<string, Action<GameObject>>();

        // What a part that no prefab holds is made with: setup runs on each component of type T (or a
        // subtype) that the stand-in adds in place of a missing part, as the prefab's values would.
        public static void RegisterBlank<T>(Action<T> setup) where T : Component { s_BlankSetups.Add(c => { if (c is T) setup((T)c); }); }
        internal static readonly List<Action<Component>> s_BlankSetups = new List<Action<Component>>();
        // Which parts a blank object may take (null: any); a part it may not take is missing, as in the engine.
        public static Func<GameObject, Type, bool> BlankTakes;
        internal static Component SetUpBlank(Component c)
        {
            if (c != null) foreach (var setup in s_BlankSetups) setup(c);
            return c;
        }

        // Serialized fields of a component that its scene leaves empty: the blank filling skips them.
        public static void KeepNull(Component component, params string[] fields)
        {
            HashSet<string> set;
            if (!FieldFiller.s_KeepNull.TryGetValue(component, out set)) FieldFiller.s_KeepNull[component] = set = new HashSet<string>();
            set.UnionWith(fields);
        }

        // Hooks: BeforeFrame runs after Time has advanced, before any script; AfterFrame after the frame.
        public static event Action BeforeFrame, AfterFrame;

        // One frame: Time; queued scene loads/unloads; Start; FixedUpdate; Update; Invoke timers;
        // coroutines; LateUpdate; Destroy; end-of-frame coroutines.
        public static void Step(float deltaSeconds)
        {
            if (s_InStep) throw new InvalidOperationException("EngineHost.Step called from inside a frame");
            s_InStep = true;
            try
            {
                Time.Advance(deltaSeconds);
                Raise(BeforeFrame);
                SceneRegistry.ProcessOps();
                Lifecycle.RunFrame();
                Raise(AfterFrame);
                if (QuitRequested) SendQuit();
            }
            finally { s_InStep = false; }
        }

        static void Raise(Action hook)
        {
            if (hook == null) return;
            foreach (Action a in hook.GetInvocationList())
            {
                try { a(); } catch (Exception e) { Lifecycle.LogException(e); }
            }
        }
    }
}
