// Stand-in for the game engine: the serialized-field rules. FieldFiller gives a script's empty serialized
// fields what a missing scene or prefab would have held (blank child objects, empty arrays and lists,
// "" strings, new [Serializable] instances); Cloner copies objects for Instantiate.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal static class SerialRules
    {
        const BindingFlags Declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly Assembly s_Engine = typeof(Object).Assembly;
        static readonly Dictionary<Type, FieldInfo[]> s_GameFields = new Dictionary<Type, FieldInfo[]>();
        static readonly Dictionary<Type, FieldInfo[]> s_CopyFields = new Dictionary<Type, FieldInfo[]>();

        internal static bool IsEngineType(Type t) { return t.Assembly == s_Engine; }

        // Types whose own fields are the stand-in's bookkeeping, handled by hand.
        static bool IsCoreType(Type t)
        {
            return t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour)
                || t == typeof(Transform) || t == typeof(RectTransform) || t == typeof(GameObject) || t == typeof(ScriptableObject);
        }

        internal static bool IsSerializedField(FieldInfo f)
        {
            return !f.IsStatic && !f.IsInitOnly && !f.IsLiteral && !f.IsNotSerialized
                && (f.IsPublic || f.IsDefined(typeof(SerializeField), true));
        }

        internal static bool IsListType(Type t) { return t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>); }

        // A [Serializable] class of the game (or a plain class of the stand-in) that the engine would serialize inline.
        internal static bool IsPlainSerializable(Type t, bool engineLevel)
        {
            if (!t.IsClass || t.IsAbstract || typeof(Delegate).IsAssignableFrom(t) || typeof(Object).IsAssignableFrom(t)) return false;
            if (t == typeof(object) || t == typeof(string) || t.IsArray) return false;
            if (IsEngineType(t)) return engineLevel || t.IsDefined(typeof(SerializableAttribute), false);
            if (t.Namespace != null && t.Namespace.StartsWith("System")) return false;
            return t.IsDefined(typeof(SerializableAttribute), false);
        }

        internal static bool IsCopyable(Type t, bool engineLevel)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || t == typeof(decimal)) return true;
            if (typeof(Object).IsAssignableFrom(t)) return true;
            if (typeof(Delegate).IsAssignableFrom(t)) return false;
            // Jagged arrays and lists of arrays or lists pass this check, so Instantiate here
            // copies them, whereas Unity serializes no nested containers and would not copy such
            // fields.
            if (t.IsArray) return t.GetArrayRank() == 1 && IsCopyable(t.GetElementType(), engineLevel);
            if (IsListType(t)) return IsCopyable(t.GetGenericArguments()[0], engineLevel);
            // Any non-generic struct counts, with or without [Serializable], whereas Unity
            // serializes a game-defined struct only when it carries that attribute, so Instantiate
            // here copies fields that Unity would not.
            if (t.IsValueType) return !t.IsGenericType || IsEngineType(t);
            return IsPlainSerializable(t, engineLevel);
        }

        // Serialized fields declared by game types (the levels below the first stand-in base type).
        internal static FieldInfo[] GameFields(Type type)
        {
            FieldInfo[] r;
            if (s_GameFields.TryGetValue(type, out r)) return r;
            var list = new List<FieldInfo>();
            for (var t = type; t != null && t != typeof(object) && !IsEngineType(t); t = t.BaseType)
                foreach (var f in t.GetFields(Declared)) if (IsSerializedField(f)) list.Add(f);
            return s_GameFields[type] = list.ToArray();
        }

        // Fields Instantiate copies: serialized ones on game levels; on stand-in levels every copyable one
        // not marked [NonSerialized] (runtime state of stand-in components should carry that mark).
        internal static FieldInfo[] CopyFields(Type type)
        {
            FieldInfo[] r;
            if (s_CopyFields.TryGetValue(type, out r)) return r;
            var list = new List<FieldInfo>();
            for (var t = type; t != null && t != typeof(object); t = t.BaseType)
            {
                if (IsCoreType(t)) continue;
                bool engine = IsEngineType(t);
                foreach (var f in t.GetFields(Declared))
                {
                    if (f.IsStatic || f.IsLiteral || f.IsNotSerialized) continue;
                    if (engine ? IsCopyable(f.FieldType, true) : IsSerializedField(f) && IsCopyable(f.FieldType, false)) list.Add(f);
                }
            }
            return s_CopyFields[type] = list.ToArray();
        }

        internal static object NewInstance(Type t)
        {
            if (t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
                return Activator.CreateInstance(t, true);
            return null;
        }
    }

    internal static class FieldFiller
    {
        const int MaxDepth = 3;
        [ThreadStatic] static int s_Depth;

        // While a scene is being built its objects get their fields from the builder first, as a
        // scene file would give them; what is still null is filled once the build returns.
        internal static int s_DeferDepth;
        static readonly List<MonoBehaviour> s_Deferred = new List<MonoBehaviour>();

        internal static void FillDeferred()
        {
            var pending = s_Deferred.ToArray();
            s_Deferred.Clear();
            foreach (var mb in pending) if (!mb.m_Destroyed) FillComponent(mb);
        }

        internal static void FillComponent(MonoBehaviour mb)
        {
            if (s_DeferDepth > 0) { s_Deferred.Add(mb); return; }
            var t = mb.GetType();
            if (SerialRules.IsEngineType(t)) return;
            s_Depth++;
            try { Fill(mb, t, mb.m_GameObject, new HashSet<Type>()); }
            catch (Exception e) { Lifecycle.LogException(e); }
            finally { s_Depth--; }
        }

        // Fields of an asset (ScriptableObject): no objects are made for it.
        internal static void FillAsset(object target)
        {
            try { Fill(target, target.GetType(), null, new HashSet<Type>()); }
            catch (Exception e) { Lifecycle.LogException(e); }
        }

        // Fields a scene leaves empty on purpose (EngineHost.KeepNull).
        internal static readonly Dictionary<object, HashSet<string>> s_KeepNull = new Dictionary<object, HashSet<string>>(new Cloner.RefEqComparer());

        static void Fill(object target, Type type, GameObject owner, HashSet<Type> open)
        {
            HashSet<string> keep;
            s_KeepNull.TryGetValue(target, out keep);
            foreach (var f in SerialRules.GameFields(type))
            {
                if (f.FieldType.IsValueType || f.GetValue(target) != null || (keep != null && keep.Contains(f.Name))) continue;
                var v = Blank(f.FieldType, f.Name, owner, open);
                if (v != null) f.SetValue(target, v);
                if (owner != null && owner.m_Destroyed) return;
            }
        }

        // A blank object under a holder is the part made for one of its fields: neither another field nor the like
        // field of another blank object (a row or pop-up of the same kind) takes it.
        static bool PartOfOther(GameObject part, string name, GameObject owner)
        {
            Transform holder = part.m_Transform.m_Parent;
            return part.m_Blank && holder != null && (part.m_Name != name || (holder.m_GameObject.m_Blank && holder != owner.m_Transform));
        }

        static object Blank(Type ft, string name, GameObject owner, HashSet<Type> open)
        {
            if (ft == typeof(string)) return "";
            if (ft.IsArray) return ft.GetArrayRank() == 1 ? Array.CreateInstance(ft.GetElementType(), 0) : null;
            if (SerialRules.IsListType(ft)) return Activator.CreateInstance(ft);
            if (ft == typeof(GameObject) || typeof(Component).IsAssignableFrom(ft))
            {
                // Once the application quits no part is made: a script that makes an object then (a singleton asked for
                // again in a teardown) has its references empty, as the engine leaves them, and wakes no loading page.
                if (owner == null || s_Depth > MaxDepth || ft.IsAbstract || ft == typeof(Behaviour) || ft == typeof(MonoBehaviour) || EngineHost.QuitRequested) return null;
                // A reference to a component that an ancestor carries (a window's controller) points there.
                if (ft != typeof(GameObject) && !typeof(Transform).IsAssignableFrom(ft))
                    for (Transform t = owner.m_Transform; t != null; t = t.m_Parent)
                        foreach (var c in t.m_GameObject.m_Components)
                            if (ft.IsInstanceOfType(c)) return c;
                // A game script the scene holds once (a controller) is the one referenced, but not another's part
                // (a row's or pop-up's own field, the alert box's): each row and pop-up gets its own.
                if (!SerialRules.IsEngineType(ft))
                {
                    var found = new List<Object>(SceneRegistry.ActiveComponents(ft));
                    if (found.Count == 1 && !PartOfOther(((Component)found[0]).m_GameObject, name, owner)) return found[0];
                }
                var child = GameObject.MakeChild(name, owner.m_Transform, true);
                if (ft == typeof(GameObject)) return child;
                if (typeof(Transform).IsAssignableFrom(ft) || ft == typeof(Component)) return child.m_Transform;
                return EngineHost.SetUpBlank(child.AddComponent(ft));
            }
            // A prefab's material is always there (scripts tint it); other assets stay empty.
            if (ft == typeof(Material)) return SerialRules.NewInstance(ft);
            if (typeof(Object).IsAssignableFrom(ft)) return null;
            if (!SerialRules.IsPlainSerializable(ft, false) || open.Contains(ft) || open.Count > 8) return null;
            var inst = SerialRules.NewInstance(ft);
            if (inst == null) return null;
            open.Add(ft);
            Fill(inst, ft, owner, open);
            open.Remove(ft);
            return inst;
        }
    }

    internal static class Cloner
    {
        internal sealed class RefEqComparer : IEqualityComparer<object>
        {
            public new bool Equals(object a, object b) { return ReferenceEquals(a, b); }
            public int GetHashCode(object o) { return RuntimeHelpers.GetHashCode(o); }
        }

        sealed class RefEq : IEqualityComparer<object>
        {
            public new bool Equals(object a, object b) { return ReferenceEquals(a, b); }
            public int GetHashCode(object o) { return RuntimeHelpers.GetHashCode(o); }
        }

        sealed class Ctx
        {
            public readonly Dictionary<object, object> map = new Dictionary<object, object>(new RefEq());
            public readonly List<KeyValuePair<Object, Object>> pairs = new List<KeyValuePair<Object, Object>>();
        }

        internal static Object Clone(Object original, Transform parent, bool worldPositionStays, Vector3? pos, Quaternion? rot)
        {
            if (!original) throw new ArgumentException("The Object you want to instantiate is null.");
            var srcGo = original as GameObject ?? (original is Component ? ((Component)original).m_GameObject : null);
            var ctx = new Ctx();
            if (srcGo == null)
            {
                var copy = (Object)(SerialRules.NewInstance(original.GetType()) ?? FormatterServicesNew(original.GetType()));
                CopyFields(original, copy, ctx);
                copy.m_Name = original.m_Name + "(Clone)";
                var so = copy as ScriptableObject;
                if (so != null) so.SendCreate();
                return copy;
            }

            var root = CopyTree(srcGo, null, ctx);
            foreach (var p in ctx.pairs) CopyFields(p.Key, p.Value, ctx);
            root.m_Name = srcGo.m_Name + "(Clone)";
            Transform st = srcGo.m_Transform, ct = root.m_Transform;
            if ((object)parent != null && parent.m_Destroyed) parent = null;
            if (parent != null)
            {
                ct.AttachTo(parent);
                if (pos.HasValue) { ct.rotation = rot.Value; ct.position = pos.Value; }
                else if (worldPositionStays)
                {
                    ct.rotation = st.rotation;
                    ct.position = st.position;
                    var pl = parent.lossyScale; var sl = st.lossyScale;
                    ct.m_LocalScale = new Vector3(pl.x == 0 ? 0 : sl.x / pl.x, pl.y == 0 ? 0 : sl.y / pl.y, pl.z == 0 ? 0 : sl.z / pl.z);
                }
            }
            else
            {
                var scene = SceneRegistry.SceneForNewObjects;
                root.m_Scene = scene;
                scene.roots.Add(root);
                if (pos.HasValue) { ct.rotation = rot.Value; ct.position = pos.Value; }
                else { ct.rotation = st.rotation; ct.position = st.position; }
            }
            Lifecycle.SyncTree(root);
            return original is GameObject ? root : (Object)ctx.map[original];
        }

        static object FormatterServicesNew(Type t) { return System.Runtime.Serialization.FormatterServices.GetUninitializedObject(t); }

        static GameObject CopyTree(GameObject src, Transform parentCopy, Ctx ctx)
        {
            var g = new GameObject(src.m_Name, (SceneData)null);
            g.m_ActiveSelf = src.m_ActiveSelf;
            g.layer = src.layer;
            g.tag = src.tag;
            g.m_Blank = src.m_Blank;
            Transform s = src.m_Transform, t = g.m_Transform;
            t.m_AnchoredPosition = s.m_AnchoredPosition; t.m_PosZ = s.m_PosZ;
            t.m_LocalRotation = s.m_LocalRotation; t.m_LocalScale = s.m_LocalScale;
            t.m_AnchorMin = s.m_AnchorMin; t.m_AnchorMax = s.m_AnchorMax; t.m_SizeDelta = s.m_SizeDelta; t.m_Pivot = s.m_Pivot;
            ctx.map[src] = g;
            ctx.map[s] = t;
            if (parentCopy != null) { t.m_Parent = parentCopy; parentCopy.m_Children.Add(t); }
            foreach (var c in src.m_Components.ToArray())
            {
                if (c is Transform || c.m_Destroyed) continue;
                Component copy;
                Component.s_Pending = g;
                try { copy = (Component)Activator.CreateInstance(c.GetType(), true); }
                catch (Exception e) { Lifecycle.LogException(e); continue; }
                finally { Component.s_Pending = null; }
                copy.m_GameObject = g;
                g.m_Components.Add(copy);
                var b = c as Behaviour;
                if (b != null) ((Behaviour)copy).m_Enabled = b.m_Enabled;
                var mb = copy as MonoBehaviour;
                if (mb != null) Lifecycle.Register(mb);
                ctx.map[c] = copy;
                ctx.pairs.Add(new KeyValuePair<Object, Object>(c, copy));
            }
            foreach (var ch in s.m_Children.ToArray())
                if (!ch.m_GameObject.m_Destroyed) CopyTree(ch.m_GameObject, t, ctx);
            return g;
        }

        static void CopyFields(object src, object dst, Ctx ctx)
        {
            foreach (var f in SerialRules.CopyFields(src.GetType()))
            {
                try { f.SetValue(dst, CopyValue(f.GetValue(src), ctx)); }
                catch (Exception e) { Lifecycle.LogException(e); }
            }
        }

        static object CopyValue(object v, Ctx ctx)
        {
            if (v == null) return null;
            var o = v as Object;
            if (o != null) { object m; return ctx.map.TryGetValue(o, out m) ? m : o; }
            var t = v.GetType();
            if (t.IsPrimitive || t.IsEnum || v is string || t.IsValueType) return v;
            if (v is Delegate) return null;
            object done;
            if (ctx.map.TryGetValue(v, out done)) return done;
            if (t.IsArray)
            {
                var a = (Array)v;
                var na = Array.CreateInstance(t.GetElementType(), a.Length);
                ctx.map[v] = na;
                for (int i = 0; i < a.Length; i++) na.SetValue(CopyValue(a.GetValue(i), ctx), i);
                return na;
            }
            if (SerialRules.IsListType(t))
            {
                var l = (IList)v;
                var nl = (IList)Activator.CreateInstance(t);
                ctx.map[v] = nl;
                foreach (var e in l) nl.Add(CopyValue(e, ctx));
                return nl;
            }
            var inst = SerialRules.NewInstance(t);
            if (inst == null) return v;   // no way to make one: share it
            ctx.map[v] = inst;
            CopyFields(v, inst, ctx);
            return inst;
        }
    }
}
