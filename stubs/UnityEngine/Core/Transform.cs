// Stand-in for the game engine: UnityEngine.Transform and RectTransform (the object tree, local/world
// position, rotation and scale composed through the parents, sibling order, UI rect layout values).
// Every GameObject's transform is a RectTransform; its local position is kept as the anchored position.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal Transform m_Parent;
        internal readonly List<Transform> m_Children = new List<Transform>();
        internal Vector2 m_AnchoredPosition;
        internal float m_PosZ;
        internal Quaternion m_LocalRotation = new Quaternion(0f, 0f, 0f, 1f);
        internal Vector3 m_LocalScale = new Vector3(1f, 1f, 1f);
        internal Vector2 m_AnchorMin = new Vector2(0.5f, 0.5f), m_AnchorMax = new Vector2(0.5f, 0.5f);
        internal Vector2 m_SizeDelta = new Vector2(100f, 100f);
        internal Vector2 m_Pivot = new Vector2(0.5f, 0.5f);

        protected Transform() { }

        // ---- rect helpers (used for the anchored position) ----
        internal float Width { get { return (m_Parent != null && m_AnchorMax.x != m_AnchorMin.x ? m_Parent.Width * (m_AnchorMax.x - m_AnchorMin.x) : 0f) + m_SizeDelta.x; } }
        internal float Height { get { return (m_Parent != null && m_AnchorMax.y != m_AnchorMin.y ? m_Parent.Height * (m_AnchorMax.y - m_AnchorMin.y) : 0f) + m_SizeDelta.y; } }

        // The anchor reference point in the parent's local space.
        internal Vector2 AnchorRef
        {
            get
            {
                if (m_Parent == null) return new Vector2(0f, 0f);
                float pw = m_Parent.Width, ph = m_Parent.Height;
                float x = -m_Parent.m_Pivot.x * pw + pw * (m_AnchorMin.x + (m_AnchorMax.x - m_AnchorMin.x) * m_Pivot.x);
                float y = -m_Parent.m_Pivot.y * ph + ph * (m_AnchorMin.y + (m_AnchorMax.y - m_AnchorMin.y) * m_Pivot.y);
                return new Vector2(x, y);
            }
        }

        static Vector3 Div(Vector3 a, Vector3 b)
        {
            return new Vector3(b.x == 0f ? 0f : a.x / b.x, b.y == 0f ? 0f : a.y / b.y, b.z == 0f ? 0f : a.z / b.z);
        }

        // ---- local values ----
        public Vector3 localPosition
        {
            get { var r = AnchorRef; return new Vector3(m_AnchoredPosition.x + r.x, m_AnchoredPosition.y + r.y, m_PosZ); }
            set { var r = AnchorRef; m_AnchoredPosition = new Vector2(value.x - r.x, value.y - r.y); m_PosZ = value.z; }
        }
        public Quaternion localRotation { get { return m_LocalRotation; } set { m_LocalRotation = value; } }
        public Vector3 localScale { get { return m_LocalScale; } set { m_LocalScale = value; } }
        public Vector3 localEulerAngles { get { return m_LocalRotation.eulerAngles; } set { m_LocalRotation = Quaternion.Euler(value); } }

        // ---- world values ----
        public Vector3 position
        {
            get { return m_Parent == null ? localPosition : m_Parent.TransformPoint(localPosition); }
            set { localPosition = m_Parent == null ? value : m_Parent.InverseTransformPoint(value); }
        }
        public Quaternion rotation
        {
            get { return m_Parent == null ? m_LocalRotation : M.Mul(m_Parent.rotation, m_LocalRotation); }
            set { m_LocalRotation = m_Parent == null ? value : M.Mul(M.Inverse(m_Parent.rotation), value); }
        }
        public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
        public Vector3 lossyScale
        {
            get { return m_Parent == null ? m_LocalScale : M.Scale(m_Parent.lossyScale, m_LocalScale); }
        }

        public void SetPositionAndRotation(Vector3 position, Quaternion rotation)
        {
            this.rotation = rotation;
            this.position = position;
        }

        public Vector3 TransformPoint(Vector3 p)
        {
            for (var t = this; t != null; t = t.m_Parent)
                p = M.Add(t.localPosition, M.Rotate(t.m_LocalRotation, M.Scale(t.m_LocalScale, p)));
            return p;
        }
        public Vector3 InverseTransformPoint(Vector3 p)
        {
            var q = m_Parent != null ? m_Parent.InverseTransformPoint(p) : p;
            return Div(M.Rotate(M.Inverse(m_LocalRotation), M.Sub(q, localPosition)), m_LocalScale);
        }
        /// <summary>
        /// Internal here, as is TransformDirection below, while Unity makes both public, so code
        /// outside this assembly can't call them on this stub.
        /// </summary>
        internal Vector3 TransformVector(Vector3 v)
        {
            for (var t = this; t != null; t = t.m_Parent)
                v = M.Rotate(t.m_LocalRotation, M.Scale(t.m_LocalScale, v));
            return v;
        }
        public Vector3 InverseTransformVector(Vector3 v)
        {
            var q = m_Parent != null ? m_Parent.InverseTransformVector(v) : v;
            return Div(M.Rotate(M.Inverse(m_LocalRotation), q), m_LocalScale);
        }
        internal Vector3 TransformDirection(Vector3 d) { return M.Rotate(rotation, d); }

        public void Rotate(Vector3 eulers) { m_LocalRotation = M.Mul(m_LocalRotation, Quaternion.Euler(eulers)); }
        public void Rotate(float xAngle, float yAngle, float zAngle) { Rotate(new Vector3(xAngle, yAngle, zAngle)); }
        public void Translate(Vector3 translation) { position = M.Add(position, TransformDirection(translation)); }
        public void Translate(float x, float y, float z) { Translate(new Vector3(x, y, z)); }

        public void LookAt(Transform target) { LookAt(target.position, new Vector3(0f, 1f, 0f)); }
        public void LookAt(Transform target, Vector3 worldUp) { LookAt(target.position, worldUp); }
        public void LookAt(Vector3 worldPosition) { LookAt(worldPosition, new Vector3(0f, 1f, 0f)); }
        public void LookAt(Vector3 worldPosition, Vector3 worldUp)
        {
            var dir = M.Sub(worldPosition, position);
            if (M.Dot(dir, dir) < 1e-10f) return;
            rotation = M.LookRotation(dir, worldUp);
        }

        // ---- hierarchy ----
        public Transform parent { get { return m_Parent; } set { SetParent(value, true); } }
        public void SetParent(Transform p) { SetParent(p, true); }
        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (m_GameObject == null || m_Destroyed) return;
            if ((object)p != null && p.m_Destroyed) p = null;
            if (p == m_Parent) return;
            if (p != null && p.IsUnder(this))
            {
                Lifecycle.LogError("SetParent: cannot parent " + name + " under its own child " + p.name);
                return;
            }
            Vector3 wp = position, ls = lossyScale;
            Quaternion wr = rotation;
            AttachTo(p);
            if (worldPositionStays)
            {
                rotation = wr;
                position = wp;
                m_LocalScale = p == null ? ls : Div(ls, p.lossyScale);
            }
            Lifecycle.SyncTree(m_GameObject);
        }

        // Moves this transform under p (or to the root list of its current scene) with no lifecycle work.
        internal void AttachTo(Transform p)
        {
            var scene = m_GameObject.RootObject.m_Scene;
            if (m_Parent == null) { if (m_GameObject.m_Scene != null) m_GameObject.m_Scene.roots.Remove(m_GameObject); }
            else m_Parent.m_Children.Remove(this);
            m_Parent = p;
            if (p == null)
            {
                m_GameObject.m_Scene = scene;
                if (scene != null) scene.roots.Add(m_GameObject);
            }
            else
            {
                m_GameObject.m_Scene = null;
                p.m_Children.Add(this);
            }
        }

        internal bool IsUnder(Transform ancestor)
        {
            for (var t = this; t != null; t = t.m_Parent) if (t == (object)ancestor) return true;
            return false;
        }

        public Transform root { get { var t = this; while (t.m_Parent != null) t = t.m_Parent; return t; } }
        public int childCount { get { return m_Children.Count; } }
        /// <summary>
        /// An index out of range throws ArgumentOutOfRangeException here, while Unity throws a
        /// UnityException with the same message.
        /// </summary>
        public Transform GetChild(int index)
        {
            if (index < 0 || index >= m_Children.Count) throw new ArgumentOutOfRangeException("index", "Transform child out of bounds");
            return m_Children[index];
        }

        public Transform Find(string n)
        {
            // A null name gives null in this stub, unlike Unity, which throws
            // ArgumentNullException.
            if (n == null) return null;
            Transform t = this;
            foreach (var part in n.Split('/'))
            {
                if (part.Length == 0) continue;
                Transform next = null;
                foreach (var c in t.m_Children) if (c.name == part) { next = c; break; }
                if (next == null) return null;
                t = next;
            }
            return t;
        }

        IList SiblingList
        {
            get
            {
                if (m_Parent != null) return m_Parent.m_Children;
                var s = m_GameObject != null ? m_GameObject.m_Scene : null;
                return s != null ? (IList)s.roots : null;
            }
        }
        object SiblingItem { get { return m_Parent != null ? (object)this : m_GameObject; } }

        public int GetSiblingIndex() { var l = SiblingList; return l == null ? 0 : l.IndexOf(SiblingItem); }
        public void SetSiblingIndex(int index)
        {
            var l = SiblingList;
            if (l == null) return;
            var item = SiblingItem;
            l.Remove(item);
            if (index < 0) index = 0;
            if (index > l.Count) index = l.Count;
            l.Insert(index, item);
        }
        public void SetAsFirstSibling() { SetSiblingIndex(0); }
        public void SetAsLastSibling() { SetSiblingIndex(int.MaxValue); }

        /// <summary>
        /// Enumerates a copy of the child list, so children added or removed during a foreach don't
        /// change the loop; Unity's enumerator reads the live children by index instead.
        /// </summary>
        public IEnumerator GetEnumerator() { return m_Children.ToArray().GetEnumerator(); }
    }

    // Vector and rotation arithmetic for the tree, on the value types' fields only.
    internal static class M
    {
        internal static Vector3 Add(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
        internal static Vector3 Sub(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
        internal static Vector3 Scale(Vector3 a, Vector3 b) { return new Vector3(a.x * b.x, a.y * b.y, a.z * b.z); }
        internal static float Dot(Vector3 a, Vector3 b) { return a.x * b.x + a.y * b.y + a.z * b.z; }
        static Vector3 Cross(Vector3 a, Vector3 b) { return new Vector3(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x); }
        static Vector3 Norm(Vector3 a) { float m = (float)Math.Sqrt(Dot(a, a)); return m > 1e-12f ? new Vector3(a.x / m, a.y / m, a.z / m) : new Vector3(0f, 0f, 0f); }

        internal static Quaternion Mul(Quaternion l, Quaternion r)
        {
            return new Quaternion(
                l.w * r.x + l.x * r.w + l.y * r.z - l.z * r.y,
                l.w * r.y + l.y * r.w + l.z * r.x - l.x * r.z,
                l.w * r.z + l.z * r.w + l.x * r.y - l.y * r.x,
                l.w * r.w - l.x * r.x - l.y * r.y - l.z * r.z);
        }

        internal static Quaternion Inverse(Quaternion q)
        {
            float n = q.x * q.x + q.y * q.y + q.z * q.z + q.w * q.w;
            if (n < 1e-12f) return new Quaternion(0f, 0f, 0f, 1f);
            return new Quaternion(-q.x / n, -q.y / n, -q.z / n, q.w / n);
        }

        internal static Vector3 Rotate(Quaternion q, Vector3 v)
        {
            var u = new Vector3(q.x, q.y, q.z);
            var t = Cross(u, v);
            t = new Vector3(t.x * 2f, t.y * 2f, t.z * 2f);
            var c = Cross(u, t);
            return new Vector3(v.x + q.w * t.x + c.x, v.y + q.w * t.y + c.y, v.z + q.w * t.z + c.z);
        }

        // The rotation whose forward (z) is along dir and whose up lies towards up.
        internal static Quaternion LookRotation(Vector3 dir, Vector3 up)
        {
            var f = Norm(dir);
            var r = Norm(Cross(up, f));
            if (Dot(r, r) < 1e-12f) r = Norm(Cross(Math.Abs(f.y) < 0.99f ? new Vector3(0f, 1f, 0f) : new Vector3(1f, 0f, 0f), f));
            var u = Cross(f, r);
            float m00 = r.x, m01 = u.x, m02 = f.x, m10 = r.y, m11 = u.y, m12 = f.y, m20 = r.z, m21 = u.z, m22 = f.z;
            float tr = m00 + m11 + m22;
            if (tr > 0f)
            {
                float s = (float)Math.Sqrt(tr + 1f) * 2f;
                return new Quaternion((m21 - m12) / s, (m02 - m20) / s, (m10 - m01) / s, 0.25f * s);
            }
            if (m00 > m11 && m00 > m22)
            {
                float s = (float)Math.Sqrt(1f + m00 - m11 - m22) * 2f;
                return new Quaternion(0.25f * s, (m01 + m10) / s, (m02 + m20) / s, (m21 - m12) / s);
            }
            if (m11 > m22)
            {
                float s = (float)Math.Sqrt(1f + m11 - m00 - m22) * 2f;
                return new Quaternion((m01 + m10) / s, 0.25f * s, (m12 + m21) / s, (m02 - m20) / s);
            }
            float s2 = (float)Math.Sqrt(1f + m22 - m00 - m11) * 2f;
            return new Quaternion((m02 + m20) / s2, (m12 + m21) / s2, 0.25f * s2, (m10 - m01) / s2);
        }
    }

    public sealed class RectTransform : Transform
    {
        public enum Axis { Horizontal = 0, Vertical = 1 }

        public RectTransform() { }

        public Vector2 anchoredPosition { get { return m_AnchoredPosition; } set { m_AnchoredPosition = value; } }
        public Vector3 anchoredPosition3D
        {
            get { return new Vector3(m_AnchoredPosition.x, m_AnchoredPosition.y, m_PosZ); }
            set { m_AnchoredPosition = new Vector2(value.x, value.y); m_PosZ = value.z; }
        }
        public Vector2 sizeDelta { get { return m_SizeDelta; } set { m_SizeDelta = value; } }
        public Vector2 pivot { get { return m_Pivot; } set { m_Pivot = value; } }
        public Vector2 anchorMin { get { return m_AnchorMin; } set { m_AnchorMin = value; } }
        public Vector2 anchorMax { get { return m_AnchorMax; } set { m_AnchorMax = value; } }

        public Vector2 offsetMin
        {
            get { return new Vector2(m_AnchoredPosition.x - m_SizeDelta.x * m_Pivot.x, m_AnchoredPosition.y - m_SizeDelta.y * m_Pivot.y); }
            set
            {
                var o = offsetMin;
                float dx = value.x - o.x, dy = value.y - o.y;
                m_SizeDelta = new Vector2(m_SizeDelta.x - dx, m_SizeDelta.y - dy);
                m_AnchoredPosition = new Vector2(m_AnchoredPosition.x + dx * (1f - m_Pivot.x), m_AnchoredPosition.y + dy * (1f - m_Pivot.y));
            }
        }
        public Vector2 offsetMax
        {
            get { return new Vector2(m_AnchoredPosition.x + m_SizeDelta.x * (1f - m_Pivot.x), m_AnchoredPosition.y + m_SizeDelta.y * (1f - m_Pivot.y)); }
            set
            {
                var o = offsetMax;
                float dx = value.x - o.x, dy = value.y - o.y;
                m_SizeDelta = new Vector2(m_SizeDelta.x + dx, m_SizeDelta.y + dy);
                m_AnchoredPosition = new Vector2(m_AnchoredPosition.x + dx * m_Pivot.x, m_AnchoredPosition.y + dy * m_Pivot.y);
            }
        }

        public Rect rect
        {
            get { float w = Width, h = Height; return new Rect(-m_Pivot.x * w, -m_Pivot.y * h, w, h); }
        }

        public void SetSizeWithCurrentAnchors(Axis axis, float size)
        {
            int i = (int)axis;
            float parentSize = m_Parent == null ? 0f : (i == 0 ? m_Parent.Width : m_Parent.Height);
            var sd = m_SizeDelta;
            if (i == 0) sd.x = size - parentSize * (m_AnchorMax.x - m_AnchorMin.x);
            else sd.y = size - parentSize * (m_AnchorMax.y - m_AnchorMin.y);
            m_SizeDelta = sd;
        }

        /// <summary>
        /// Internal here, while Unity's GetLocalCorners is public.
        /// </summary>
        internal void GetLocalCorners(Vector3[] fourCornersArray)
        {
            if (fourCornersArray == null || fourCornersArray.Length < 4) { Lifecycle.LogError("Calling GetLocalCorners with an array that is null or has less than 4 elements."); return; }
            var r = rect;
            fourCornersArray[0] = new Vector3(r.x, r.y, 0f);
            fourCornersArray[1] = new Vector3(r.x, r.y + r.height, 0f);
            fourCornersArray[2] = new Vector3(r.x + r.width, r.y + r.height, 0f);
            fourCornersArray[3] = new Vector3(r.x + r.width, r.y, 0f);
        }
        /// <summary>
        /// A null or short array logs the GetLocalCorners error text in this stub, where Unity logs
        /// the same message naming GetWorldCorners; in both, the array is then left unchanged.
        /// </summary>
        public void GetWorldCorners(Vector3[] fourCornersArray)
        {
            GetLocalCorners(fourCornersArray);
            if (fourCornersArray == null || fourCornersArray.Length < 4) return;
            for (int i = 0; i < 4; i++) fourCornersArray[i] = TransformPoint(fourCornersArray[i]);
        }
    }
}
