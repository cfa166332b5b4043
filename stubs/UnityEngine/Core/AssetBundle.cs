// Stand-in for the game engine: UnityEngine.AssetBundle. A bundle file here is a zip archive whose
// entries are named by asset path (e.g. Assets/Prefabs/GameTable/gamedatatable.asset). A .asset entry
// holds the JSON of a ScriptableObject's serialized fields; .txt/.json/.bytes entries load as TextAsset;
// an asset the bundle lacks, or of another kind, loads blank.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace UnityEngine
{
    public sealed class AssetBundle : Object
    {
        readonly Dictionary<string, byte[]> m_Entries = new Dictionary<string, byte[]>();
        readonly List<string> m_Names = new List<string>();
        readonly Dictionary<string, Object> m_Loaded = new Dictionary<string, Object>();

        AssetBundle() { }

        public static AssetBundle LoadFromFile(string path)
        {
            if (string.IsNullOrEmpty(path) || !File.Exists(path))
            {
                Lifecycle.LogError("Unable to open archive file: " + path);
                return null;
            }
            try { return Read(File.ReadAllBytes(path), Path.GetFileName(path)); }
            catch (Exception e)
            {
                Lifecycle.LogError("Failed to read data for the AssetBundle '" + path + "': " + e.Message);
                return null;
            }
        }

        /// <summary>
        /// The returned request is already done, so isDone is true at once and completed handlers
        /// run as soon as they are added; in Unity, LoadFromFileAsync finishes on a later frame.
        /// </summary>
        public static AssetBundleCreateRequest LoadFromFileAsync(string path)
        {
            var r = new AssetBundleCreateRequest { m_Bundle = LoadFromFile(path) };
            r.SetDone();
            return r;
        }

        static AssetBundle Read(byte[] data, string name)
        {
            var b = new AssetBundle { m_Name = name };
            using (var zip = new ZipArchive(new MemoryStream(data), ZipArchiveMode.Read))
                foreach (var e in zip.Entries)
                {
                    if (e.FullName.EndsWith("/")) continue;
                    string key = e.FullName.Replace('\\', '/').ToLowerInvariant();
                    using (var s = e.Open())
                    using (var ms = new MemoryStream())
                    {
                        s.CopyTo(ms);
                        b.m_Entries[key] = ms.ToArray();
                    }
                    if (!b.m_Names.Contains(key)) b.m_Names.Add(key);
                }
            return b;
        }

        // The entry for a name: its full path, or its file name with or without extension.
        string Resolve(string name)
        {
            if (string.IsNullOrEmpty(name)) return null;
            string n = name.Replace('\\', '/').ToLowerInvariant();
            if (m_Entries.ContainsKey(n)) return n;
            foreach (var k in m_Names)
            {
                string file = k.Substring(k.LastIndexOf('/') + 1);
                if (file == n || Path.GetFileNameWithoutExtension(file) == n) return k;
            }
            return null;
        }

        static bool IsText(string ext) { return ext == ".txt" || ext == ".json" || ext == ".bytes"; }
        static bool IsImage(string ext) { return ext == ".png" || ext == ".jpg" || ext == ".jpeg" || ext == ".tga" || ext == ".psd"; }
        static bool IsAudio(string ext) { return ext == ".ogg" || ext == ".wav" || ext == ".mp3"; }

        // What kind of asset an entry is, by its extension (null: unknown; .asset: a ScriptableObject).
        static Type NaturalType(string entry)
        {
            string ext = Path.GetExtension(entry);
            if (ext == ".prefab") return typeof(GameObject);
            if (IsText(ext)) return typeof(TextAsset);
            if (IsImage(ext)) return typeof(Texture2D);
            if (IsAudio(ext)) return typeof(AudioClip);
            if (ext == ".mat") return typeof(Material);
            if (ext == ".anim") return typeof(AnimationClip);
            if (ext == ".asset") return typeof(ScriptableObject);
            return null;
        }

        static bool Matches(string entry, Type type)
        {
            var nat = NaturalType(entry);
            if (nat == null) return false;
            if (type == typeof(Object) || type.IsAssignableFrom(nat)) return true;
            if (nat == typeof(Texture2D) && typeof(Sprite).IsAssignableFrom(type)) return true;
            return nat == typeof(ScriptableObject) && typeof(ScriptableObject).IsAssignableFrom(type);
        }

        public bool Contains(string name) { return !m_Destroyed && Resolve(name) != null; }
        public string[] GetAllAssetNames() { return m_Names.ToArray(); }

        public Object LoadAsset(string name) { return LoadAsset(name, typeof(Object)); }
        public T LoadAsset<T>(string name) where T : Object { return (T)LoadAsset(name, typeof(T)); }
        public Object LoadAsset(string name, Type type)
        {
            if (type == null) type = typeof(Object);
            string entry = Resolve(name);
            string key = (entry ?? (name ?? "").ToLowerInvariant()) + "|" + type.FullName;
            Object cached;
            if (m_Loaded.TryGetValue(key, out cached) && cached) return cached;
            Object asset = entry != null ? FromEntry(entry, type) : null;
            if (asset == null)
            {
                var make = type;
                if (make == typeof(Object) && entry != null) make = NaturalType(entry) ?? typeof(Object);
                if (make == typeof(ScriptableObject)) make = typeof(Object);
                asset = BlankAssets.Make(make, BlankAssets.LastName(entry ?? name));
            }
            if (asset != null) m_Loaded[key] = asset;
            return asset;
        }

        /// <summary>
        /// Only text and .asset entries are read from their bytes. For prefab, image, audio,
        /// material and animation entries this returns null, so LoadAsset falls back to
        /// BlankAssets.Make instead of giving the stored asset, as Unity would.
        /// </summary>
        Object FromEntry(string entry, Type type)
        {
            string ext = Path.GetExtension(entry);
            string name = BlankAssets.LastName(entry);
            byte[] data = m_Entries[entry];
            if (IsText(ext) && (type == typeof(Object) || type == typeof(TextAsset))) return new TextAsset(data, name);
            if (ext == ".asset" && typeof(ScriptableObject).IsAssignableFrom(type) && !type.IsAbstract)
            {
                string json = Encoding.UTF8.GetString(data).TrimStart('\uFEFF');
                var so = ScriptableObject.Create(type, s =>
                {
                    FieldFiller.FillAsset(s);
                    try { if (json.Trim().Length > 0) JsonUtility.FromJsonOverwrite(json, s); }
                    catch (Exception e) { Lifecycle.LogError("AssetBundle: bad data in " + entry + ": " + e.Message); }
                });
                if (so != null) so.m_Name = name;
                return so;
            }
            return null;
        }

        /// <summary>
        /// Unity's LoadAllAssets with type Object returns every asset. Here, entries with an
        /// unknown extension are left out, and .asset entries are skipped.
        /// </summary>
        Object[] LoadAll(Type type)
        {
            var list = new List<Object>();
            foreach (var e in m_Names)
                if (Matches(e, type))
                {
                    var t = type == typeof(Object) ? NaturalType(e) : type;
                    if (t == typeof(ScriptableObject)) continue;   // its class is not known without a type
                    var a = LoadAsset(e, t);
                    if (a != null) list.Add(a);
                }
            return list.ToArray();
        }

        public AssetBundleRequest LoadAssetAsync(string name) { return LoadAssetAsync(name, typeof(Object)); }
        public AssetBundleRequest LoadAssetAsync<T>(string name) { return LoadAssetAsync(name, typeof(T)); }
        public AssetBundleRequest LoadAssetAsync(string name, Type type)
        {
            // The asset is loaded synchronously and the request is done before it is returned,
            // unlike Unity, where the load completes over later frames.
            var r = new AssetBundleRequest { m_Asset = LoadAsset(name, type) };
            r.SetDone();
            return r;
        }

        public AssetBundleRequest LoadAllAssetsAsync() { return LoadAllAssetsAsync(typeof(Object)); }
        public AssetBundleRequest LoadAllAssetsAsync<T>() { return LoadAllAssetsAsync(typeof(T)); }
        public AssetBundleRequest LoadAllAssetsAsync(Type type)
        {
            var all = LoadAll(type);
            var r = new AssetBundleRequest { m_AllAssets = all, m_Asset = all.Length > 0 ? all[0] : null };
            r.SetDone();
            return r;
        }

        // Unload(true) also destroys what was loaded from the bundle.
        public void Unload(bool unloadAllLoadedObjects)
        {
            if (unloadAllLoadedObjects)
                foreach (var a in m_Loaded.Values) if (a) Lifecycle.DestroyNow(a);
            m_Loaded.Clear();
            m_Entries.Clear();
            m_Names.Clear();
            m_Destroyed = true;
        }
    }
}
