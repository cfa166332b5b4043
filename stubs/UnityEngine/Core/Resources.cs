// Stand-in for the game engine: ScriptableObject, TextAsset and Resources. Resources.Load reads text
// assets from the host's Resources folder (EngineHost.ResourcesPath); any other asset, or a text asset
// with no file, loads as a blank asset of the type asked for.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;

namespace UnityEngine
{
    public class ScriptableObject : Object
    {
        public ScriptableObject() { m_Name = ""; }

        public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }
        public static ScriptableObject CreateInstance(Type type) { return Create(type, null); }

        // beforeAwake fills the fields (as loading would) before Awake and OnEnable run.
        internal static ScriptableObject Create(Type type, Action<ScriptableObject> beforeAwake)
        {
            if (type == null || type.IsAbstract || !typeof(ScriptableObject).IsAssignableFrom(type))
            {
                Lifecycle.LogError("Instance of " + type + " couldn't be created.");
                return null;
            }
            ScriptableObject so;
            try { so = (ScriptableObject)Activator.CreateInstance(type, true); }
            catch (TargetInvocationException e) { Lifecycle.LogException(e); return null; }
            if (beforeAwake != null) beforeAwake(so);
            so.SendCreate();
            return so;
        }

        void Send(MethodInfo m)
        {
            if (m == null) return;
            try { Messages.Invoke(this, m, null); } catch (Exception e) { Lifecycle.LogException(e); }
        }
        internal void SendCreate() { var s = Messages.For(GetType()); Send(s.Awake); Send(s.OnEnable); }
        internal void SendDestroy() { var s = Messages.For(GetType()); Send(s.OnDisable); Send(s.OnDestroy); }
    }

    public class TextAsset : Object
    {
        readonly byte[] m_Bytes;
        public TextAsset() : this("") { }
        public TextAsset(string text) { m_Bytes = Encoding.UTF8.GetBytes(text ?? ""); m_Name = ""; }
        internal TextAsset(byte[] bytes, string name) { m_Bytes = bytes ?? new byte[0]; m_Name = name; }

        public byte[] bytes { get { return (byte[])m_Bytes.Clone(); } }
        public string text
        {
            get
            {
                int skip = m_Bytes.Length >= 3 && m_Bytes[0] == 0xEF && m_Bytes[1] == 0xBB && m_Bytes[2] == 0xBF ? 3 : 0;
                return Encoding.UTF8.GetString(m_Bytes, skip, m_Bytes.Length - skip);
            }
        }
        public override string ToString() { return text; }
    }

    // Blank assets: what a missing asset of some type loads as.
    internal static class BlankAssets
    {
        internal static Object Make(Type type, string name)
        {
            if (type == typeof(Object) || type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
            {
                if (type.IsAbstract && type != typeof(Object)) return null;
                var go = new GameObject(name, (SceneData)null) { m_Blank = true };
                if (type == typeof(Object) || type == typeof(GameObject)) return go;
                return go.AddComponent(type);
            }
            if (typeof(ScriptableObject).IsAssignableFrom(type))
            {
                var so = ScriptableObject.Create(type, s => FieldFiller.FillAsset(s));
                if (so != null) so.m_Name = name;
                return so;
            }
            if (type.IsAbstract || !typeof(Object).IsAssignableFrom(type)) return null;
            Object o;
            try
            {
                o = (Object)(SerialRules.NewInstance(type) ?? System.Runtime.Serialization.FormatterServices.GetUninitializedObject(type));
            }
            catch (Exception e) { Lifecycle.LogException(e); return null; }
            o.m_Name = name;
            return o;
        }

        internal static string LastName(string path)
        {
            path = (path ?? "").Replace('\\', '/');
            string n = path.Substring(path.LastIndexOf('/') + 1);
            int dot = n.LastIndexOf('.');
            return dot > 0 ? n.Substring(0, dot) : n;
        }
    }

    public static class Resources
    {
        static readonly string[] s_TextExtensions = { ".txt", ".json", ".bytes" };
        static readonly Dictionary<string, Object> s_Cache = new Dictionary<string, Object>();

        public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }
        public static Object Load(string path) { return Load(path, typeof(Object)); }

        public static Object Load(string path, Type systemTypeInstance)
        {
            var type = systemTypeInstance ?? typeof(Object);
            if (path == null || path.EndsWith("/")) return null;   // a folder is no asset
            string key = path + "|" + type.FullName;
            Object cached;
            if (s_Cache.TryGetValue(key, out cached) && cached) return cached;
            Object asset = null;
            if (type == typeof(Object) || type == typeof(TextAsset))
            {
                string file = FindFile(path);
                if (file != null) asset = new TextAsset(File.ReadAllBytes(file), BlankAssets.LastName(path));
            }
            Action<GameObject> build;
            if (asset == null && type == typeof(GameObject) && EngineHost.s_Prefabs.TryGetValue(path, out build))
            {
                var root = new GameObject(BlankAssets.LastName(path), (SceneData)null);
                FieldFiller.s_DeferDepth++;
                try { build(root); }
                finally { FieldFiller.s_DeferDepth--; }
                if (FieldFiller.s_DeferDepth == 0) FieldFiller.FillDeferred();
                asset = root;
            }
            if (asset == null && typeof(Component).IsAssignableFrom(type))
            {
                var go = (GameObject)Load(path, typeof(GameObject));   // one prefab per path, whatever part is asked for
                asset = go.GetComponent(type);
            }
            // Where Unity's Resources.Load returns null for a path that holds no asset, this stub
            // returns a blank object of the type asked for and caches it like a real one.
            if (asset == null) asset = BlankAssets.Make(type, BlankAssets.LastName(path));
            // A clip's file holds the JSON of its serialized fields (its length), as a bundle's .asset entry does.
            if (asset is AudioClip && FindFile(path) != null) JsonUtility.FromJsonOverwrite(File.ReadAllText(FindFile(path)), asset);
            if (asset != null) s_Cache[key] = asset;
            return asset;
        }

        static string FindFile(string path)
        {
            string root = EngineHost.ResourcesPath;
            if (string.IsNullOrEmpty(root) || string.IsNullOrEmpty(path)) return null;
            string basePath = Path.Combine(root, path.Replace('\\', '/').TrimStart('/'));
            foreach (var ext in s_TextExtensions)
                if (File.Exists(basePath + ext)) return basePath + ext;
            return File.Exists(basePath) ? basePath : null;
        }

        public static ResourceRequest LoadAsync<T>(string path) where T : Object { return LoadAsync(path, typeof(T)); }
        public static ResourceRequest LoadAsync(string path) { return LoadAsync(path, typeof(Object)); }
        public static ResourceRequest LoadAsync(string path, Type type)
        {
            // This stub loads the asset at once and marks the request done before returning it,
            // whereas Unity's ResourceRequest finishes over later frames.
            var r = new ResourceRequest { m_Asset = Load(path, type) };
            r.SetDone();
            return r;
        }

        // Text assets in the folder (and below); other types have no files here, so none.
        public static T[] LoadAll<T>(string path) where T : Object
        {
            var list = new List<T>();
            string root = EngineHost.ResourcesPath;
            if (typeof(T).IsAssignableFrom(typeof(TextAsset)) && !string.IsNullOrEmpty(root))
            {
                string dir = Path.Combine(root, (path ?? "").Replace('\\', '/').TrimStart('/'));
                if (Directory.Exists(dir))
                {
                    var files = Directory.GetFiles(dir, "*", SearchOption.AllDirectories);
                    Array.Sort(files, StringComparer.Ordinal);
                    foreach (var f in files)
                        if (Array.IndexOf(s_TextExtensions, Path.GetExtension(f).ToLowerInvariant()) >= 0)
                        {
                            string rel = f.Substring(root.Length).Replace('\\', '/').TrimStart('/');
                            rel = rel.Substring(0, rel.Length - Path.GetExtension(f).Length);
                            list.Add((T)(object)Load(rel, typeof(TextAsset)));
                        }
                }
            }
            return list.ToArray();
        }

        public static AsyncOperation UnloadUnusedAssets()
        {
            // This stub unloads nothing and the operation is done at once, whereas Unity frees the
            // assets that nothing references.
            var op = new AsyncOperation();
            op.SetDone();
            return op;
        }
    }
}
