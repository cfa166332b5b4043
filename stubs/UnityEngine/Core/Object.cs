// Stand-in for the game engine: UnityEngine.Object, the base of every engine object
// (a destroyed object compares equal to null; Instantiate, Destroy, Find*, DontDestroyOnLoad).
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public class Object
    {
        internal string m_Name;
        internal bool m_Destroyed;

        public string name
        {
            get { var c = this as Component; return c != null && c.m_GameObject != null ? c.m_GameObject.m_Name : m_Name; }
            set { var c = this as Component; if (c != null && c.m_GameObject != null) c.m_GameObject.m_Name = value; else m_Name = value; }
        }

        static bool IsNull(Object o) { return (object)o == null || o.m_Destroyed; }

        public static bool operator ==(Object x, Object y)
        {
            bool xn = IsNull(x), yn = IsNull(y);
            if (xn || yn) return xn && yn;
            return ReferenceEquals(x, y);
        }
        public static bool operator !=(Object x, Object y) { return !(x == y); }
        public static implicit operator bool(Object exists) { return !IsNull(exists); }

        public override bool Equals(object other)
        {
            if (other != null && !(other is Object)) return false;
            return this == (Object)other;
        }
        public override int GetHashCode() { return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this); }
        public override string ToString() { return (name ?? "") + " (" + GetType().FullName + ")"; }

        // ---- destruction ----
        public static void Destroy(Object obj, float t = 0f)
        {
            if (IsNull(obj)) return;
            if (IsAsset(obj)) { Lifecycle.LogError("Destroying assets is not permitted to avoid data loss."); return; }
            Lifecycle.QueueDestroy(obj, t);
        }

        public static void DestroyImmediate(Object obj, bool allowDestroyingAssets = false)
        {
            if (IsNull(obj)) return;
            if (!allowDestroyingAssets && IsAsset(obj)) { Lifecycle.LogError("Destroying assets is not permitted to avoid data loss."); return; }
            Lifecycle.DestroyNow(obj);
        }

        // An object of a loaded prefab-like asset (Resources, AssetBundle): its root is in no scene.
        static bool IsAsset(Object obj)
        {
            var go = obj as GameObject ?? (obj is Component ? ((Component)obj).m_GameObject : null);
            return go != null && go.RootObject.m_Scene == null;
        }

        // ---- copies ----
        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)Cloner.Clone(original, null, false, null, null);
        }
        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            return (T)Cloner.Clone(original, parent, false, null, null);
        }
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object
        {
            return (T)Cloner.Clone(original, parent, worldPositionStays, null, null);
        }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            return (T)Cloner.Clone(original, null, false, position, rotation);
        }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
        {
            return (T)Cloner.Clone(original, parent, false, position, rotation);
        }

        // ---- search (components on active objects of loaded scenes) ----
        public static T FindObjectOfType<T>() where T : Object
        {
            return (T)FindObjectOfType(typeof(T));
        }
        public static Object FindObjectOfType(Type type)
        {
            // Only components are walked here and in FindObjectsOfType, so a search for GameObject
            // finds none in this stub, unlike Unity, which returns active GameObjects as well.
            foreach (var c in SceneRegistry.ActiveComponents(type)) return c;
            return null;
        }
        public static T[] FindObjectsOfType<T>() where T : Object
        {
            var list = new List<T>();
            foreach (var c in SceneRegistry.ActiveComponents(typeof(T))) list.Add((T)(object)c);
            return list.ToArray();
        }
        public static Object[] FindObjectsOfType(Type type)
        {
            return new List<Object>(SceneRegistry.ActiveComponents(type)).ToArray();
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject;
            if ((object)go == null && target is Component) go = ((Component)target).m_GameObject;
            if (IsNull(go)) return;
            if (go.m_Transform.m_Parent != null)
            {
                Lifecycle.LogWarning("DontDestroyOnLoad only works for root GameObjects or components on root GameObjects.");
                return;
            }
            SceneRegistry.MoveRoot(go, SceneRegistry.DontDestroyScene);
        }
    }
}
