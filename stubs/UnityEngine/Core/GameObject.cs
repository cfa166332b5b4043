// Stand-in for the game engine: UnityEngine.GameObject (activation, layer, tag, components, messages, Find).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_Components = new List<Component>();
        internal RectTransform m_Transform;
        internal bool m_ActiveSelf = true;
        internal bool m_Destroying;
        internal SceneData m_Scene;      // meaningful on roots only; null for assets (prefab-like objects)
        internal bool m_Blank;           // made by the stand-in (filled field, blank asset): missing components are added on request
        int m_Layer;
        string m_Tag = "Untagged";

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, SceneRegistry.SceneForNewObjects) { }
        public GameObject(string name, params Type[] components) : this(name)
        {
            foreach (var t in components) AddComponent(t);
        }

        // scene == null makes an asset-like root (not in any scene, never active in hierarchy).
        internal GameObject(string name, SceneData scene)
        {
            m_Name = name;
            Component.s_Pending = this;
            m_Transform = new RectTransform();
            Component.s_Pending = null;
            m_Transform.m_GameObject = this;
            m_Components.Add(m_Transform);
            m_Scene = scene;
            if (scene != null) scene.roots.Add(this);
        }

        // A child made directly under a parent (serialized-field filling), without passing through a scene.
        internal static GameObject MakeChild(string name, Transform parent, bool blank)
        {
            var go = new GameObject(name, (SceneData)null);
            go.m_Blank = blank;
            go.m_Transform.m_Parent = parent;
            parent.m_Children.Add(go.m_Transform);
            return go;
        }

        public GameObject gameObject { get { return this; } }
        public Transform transform { get { return m_Transform; } }

        /// <summary>
        /// Any int is accepted as a layer here, unlike Unity, which only takes layers 0 to 31 and
        /// logs an error otherwise.
        /// </summary>
        public int layer { get { return m_Layer; } set { m_Layer = value; } }
        /// <summary>
        /// Any string is accepted as a tag here, and null becomes Untagged, unlike Unity, which
        /// rejects a tag that is not defined in the tag manager.
        /// </summary>
        public string tag { get { return m_Tag; } set { m_Tag = value ?? "Untagged"; } }
        public bool CompareTag(string tag) { return m_Tag == tag; }


        internal GameObject RootObject
        {
            get { Transform t = m_Transform; while (t.m_Parent != null) t = t.m_Parent; return t.m_GameObject; }
        }

        // activeSelf along the parent chain (ignores the scene)
        internal bool ActiveChain
        {
            get
            {
                for (Transform t = m_Transform; t != null; t = t.m_Parent)
                    if (!t.m_GameObject.m_ActiveSelf) return false;
                return true;
            }
        }

        // active in the hierarchy of a loaded scene: what drives the lifecycle
        internal bool IsLive
        {
            get
            {
                Transform t = m_Transform;
                while (true)
                {
                    var g = t.m_GameObject;
                    if (!g.m_ActiveSelf || g.m_Destroying || g.m_Destroyed) return false;
                    if (t.m_Parent == null) return g.m_Scene != null && g.m_Scene.isLoaded;
                    t = t.m_Parent;
                }
            }
        }

        public bool activeSelf { get { return m_ActiveSelf; } }
        public bool activeInHierarchy { get { return IsLive; } }

        public void SetActive(bool value)
        {
            if (m_ActiveSelf == value || m_Destroyed) return;
            m_ActiveSelf = value;
            Lifecycle.SyncTree(this);
        }

        // ---- components ----
        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component AddComponent(Type componentType)
        {
            if (m_Destroyed || componentType == null) return null;
            if (typeof(Transform).IsAssignableFrom(componentType)) return m_Transform;
            if (componentType.IsAbstract || componentType.IsInterface || !typeof(Component).IsAssignableFrom(componentType)
                || componentType == typeof(Component) || componentType == typeof(Behaviour) || componentType == typeof(MonoBehaviour))
            {
                Lifecycle.LogWarning("AddComponent: cannot add " + componentType.FullName);
                return null;
            }
            foreach (RequireComponent rc in componentType.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (var req in new[] { rc.m_Type0, rc.m_Type1, rc.m_Type2 })
                    if (req != null && GetComponent(req) == null) AddComponent(req);

            Component c;
            Component.s_Pending = this;
            try { c = (Component)Activator.CreateInstance(componentType, true); }
            catch (Exception e) { Lifecycle.LogException(e); return null; }
            finally { Component.s_Pending = null; }
            c.m_GameObject = this;
            m_Components.Add(c);
            var mb = c as MonoBehaviour;
            if (mb != null)
            {
                Lifecycle.Register(mb);
                FieldFiller.FillComponent(mb);
                if (!mb.m_Destroyed) Lifecycle.SyncComponent(mb);
            }
            return c;
        }

        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
        public Component GetComponent(Type type)
        {
            foreach (var c in m_Components) if (type.IsInstanceOfType(c)) return c;
            // When no component matches and the object is marked blank, BlankAdd adds a component
            // of the requested type and returns it; Unity's GetComponent never adds a component
            // and gives null when none matches.
            return BlankAdd(type);
        }
        public Component GetComponent(string type)
        {
            foreach (var c in m_Components) if (c.GetType().Name == type || c.GetType().FullName == type) return c;
            return null;
        }

        internal Component BlankAdd(Type type)
        {
            if (!m_Blank || m_Destroyed || type.IsAbstract || type.IsInterface || !typeof(Component).IsAssignableFrom(type)) return null;
            if (EngineHost.BlankTakes != null && !EngineHost.BlankTakes(this, type)) return null;
            return EngineHost.SetUpBlank(AddComponent(type));
        }

        public T[] GetComponents<T>() { var l = new List<T>(); GetComponents(l); return l.ToArray(); }
        public void GetComponents<T>(List<T> results)
        {
            results.Clear();
            foreach (var c in m_Components) if (c is T) results.Add((T)(object)c);
        }
        public Component[] GetComponents(Type type)
        {
            var l = new List<Component>();
            foreach (var c in m_Components) if (type.IsInstanceOfType(c)) l.Add(c);
            return l.ToArray();
        }

        public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }
        public T GetComponentInChildren<T>(bool includeInactive) { return (T)(object)GetComponentInChildren(typeof(T), includeInactive); }
        public Component GetComponentInChildren(Type type) { return GetComponentInChildren(type, false); }
        public Component GetComponentInChildren(Type type, bool includeInactive)
        {
            var found = includeInactive || ActiveChain ? FindInChildren(m_Transform, type, includeInactive) : null;
            // As with GetComponent, a blank object gains the missing component here, where Unity
            // would give null.
            return found ?? BlankAdd(type);
        }

        static Component FindInChildren(Transform t, Type type, bool includeInactive)
        {
            var g = t.m_GameObject;
            if (!includeInactive && !g.m_ActiveSelf) return null;
            foreach (var c in g.m_Components) if (type.IsInstanceOfType(c)) return c;
            foreach (var ch in t.m_Children)
            {
                var r = FindInChildren(ch, type, includeInactive);
                if (r != null) return r;
            }
            return null;
        }

        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            var l = new List<T>(); GetComponentsInChildren(includeInactive, l); return l.ToArray();
        }
        public void GetComponentsInChildren<T>(bool includeInactive, List<T> results)
        {
            results.Clear();
            var all = new List<Component>();
            if (includeInactive || ActiveChain) CollectInChildren(m_Transform, typeof(T), includeInactive, all);
            foreach (var c in all) results.Add((T)(object)c);
        }
        public void GetComponentsInChildren<T>(List<T> results) { GetComponentsInChildren(false, results); }
        public Component[] GetComponentsInChildren(Type type, bool includeInactive = false)
        {
            var all = new List<Component>();
            if (includeInactive || ActiveChain) CollectInChildren(m_Transform, type, includeInactive, all);
            return all.ToArray();
        }

        static void CollectInChildren(Transform t, Type type, bool includeInactive, List<Component> into)
        {
            var g = t.m_GameObject;
            if (!includeInactive && !g.m_ActiveSelf) return;
            foreach (var c in g.m_Components) if (type.IsInstanceOfType(c)) into.Add(c);
            foreach (var ch in t.m_Children) CollectInChildren(ch, type, includeInactive, into);
        }

        public T GetComponentInParent<T>() { return GetComponentInParent<T>(false); }
        public T GetComponentInParent<T>(bool includeInactive) { return (T)(object)GetComponentInParent(typeof(T), includeInactive); }
        public Component GetComponentInParent(Type type) { return GetComponentInParent(type, false); }
        public Component GetComponentInParent(Type type, bool includeInactive)
        {
            for (var t = (Transform)m_Transform; t != null; t = t.m_Parent)
            {
                var g = t.m_GameObject;
                if (!includeInactive && !g.ActiveChain) continue;
                foreach (var c in g.m_Components) if (type.IsInstanceOfType(c)) return c;
            }
            return null;
        }

        public T[] GetComponentsInParent<T>(bool includeInactive = false)
        {
            var l = new List<T>();
            for (var t = (Transform)m_Transform; t != null; t = t.m_Parent)
            {
                var g = t.m_GameObject;
                if (!includeInactive && !g.ActiveChain) continue;
                foreach (var c in g.m_Components) if (c is T) l.Add((T)(object)c);
            }
            return l.ToArray();
        }

        // ---- messages ----
        public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }
        public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }
        public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }
        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            bool received = ActiveChain && Messages.SendToObject(this, methodName, value);
            if (!received && options == SendMessageOptions.RequireReceiver)
                Lifecycle.LogError("SendMessage " + methodName + " has no receiver!");
        }

        public void BroadcastMessage(string methodName) { BroadcastMessage(methodName, null, SendMessageOptions.RequireReceiver); }
        public void BroadcastMessage(string methodName, object parameter) { BroadcastMessage(methodName, parameter, SendMessageOptions.RequireReceiver); }
        public void BroadcastMessage(string methodName, SendMessageOptions options) { BroadcastMessage(methodName, null, options); }
        public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options)
        {
            bool received = false;
            if (ActiveChain) received = Broadcast(m_Transform, methodName, parameter);
            if (!received && options == SendMessageOptions.RequireReceiver)
                Lifecycle.LogError("BroadcastMessage " + methodName + " has no receiver!");
        }

        static bool Broadcast(Transform t, string methodName, object parameter)
        {
            if (!t.m_GameObject.m_ActiveSelf) return false;
            bool r = Messages.SendToObject(t.m_GameObject, methodName, parameter);
            foreach (var ch in t.m_Children.ToArray()) r |= Broadcast(ch, methodName, parameter);
            return r;
        }

        // ---- search ----
        public static GameObject Find(string name)
        {
            if (string.IsNullOrEmpty(name)) return null;
            bool fromRoot = name[0] == '/';
            if (fromRoot) name = name.Substring(1);
            int slash = name.IndexOf('/');
            string first = slash < 0 ? name : name.Substring(0, slash);
            string rest = slash < 0 ? null : name.Substring(slash + 1);
            foreach (var g in SceneRegistry.ActiveObjects())
            {
                if (g.m_Name != first) continue;
                if (fromRoot && g.m_Transform.m_Parent != null) continue;
                if (rest == null) return g;
                var t = g.m_Transform.Find(rest);
                if (t != null && t.m_GameObject.ActiveChain) return t.m_GameObject;
            }
            return null;
        }

        /// <summary>
        /// A tag with no active object gives null here, unlike Unity, which throws when the tag is
        /// not defined.
        /// </summary>
        public static GameObject FindGameObjectWithTag(string tag)
        {
            foreach (var g in SceneRegistry.ActiveObjects()) if (g.m_Tag == tag) return g;
            return null;
        }
    }
}
