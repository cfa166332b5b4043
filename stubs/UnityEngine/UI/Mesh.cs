// Stand-in for the game engine: the UI mesh pieces. UnityEngine.UIVertex (one vertex of a UI mesh),
// UnityEngine.UI.VertexHelper (the mesh a graphic builds), BaseMeshEffect (a component that changes
// the mesh of the graphic on its object), and the Shadow and Outline effects.
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public struct UIVertex
    {
        public Vector3 position;
        public Color32 color;
    }
}

namespace UnityEngine.UI
{
    public class VertexHelper
    {
        private readonly List<UIVertex> m_Vertices = new List<UIVertex>();
        private readonly List<int> m_Indices = new List<int>();

        public void Clear()
        {
            m_Vertices.Clear();
            m_Indices.Clear();
        }

        internal int currentVertCount { get { return m_Vertices.Count; } }

        internal void AddVert(UIVertex v)
        {
            m_Vertices.Add(v);
        }

        internal void AddTriangle(int idx0, int idx1, int idx2)
        {
            m_Indices.Add(idx0);
            m_Indices.Add(idx1);
            m_Indices.Add(idx2);
        }

        // Four corners (bottom-left, top-left, top-right, bottom-right) and the two triangles.
        internal void AddQuad(Vector3 min, Vector3 max, Color32 color)
        {
            int start = m_Vertices.Count;
            AddVert(new UIVertex { position = new Vector3(min.x, min.y), color = color });
            AddVert(new UIVertex { position = new Vector3(min.x, max.y), color = color });
            AddVert(new UIVertex { position = new Vector3(max.x, max.y), color = color });
            AddVert(new UIVertex { position = new Vector3(max.x, min.y), color = color });
            AddTriangle(start, start + 1, start + 2);
            AddTriangle(start + 2, start + 3, start);
        }

        // The mesh as a triangle list: three vertices per triangle, shared corners repeated.
        public void GetUIVertexStream(List<UIVertex> stream)
        {
            if (stream == null) return;
            stream.Clear();
            foreach (int i in m_Indices) stream.Add(m_Vertices[i]);
        }

        // Appends a triangle list (as GetUIVertexStream gives it).
        public void AddUIVertexTriangleStream(List<UIVertex> verts)
        {
            if (verts == null) return;
            int start = m_Vertices.Count;
            m_Vertices.AddRange(verts);
            for (int i = 0; i + 2 < verts.Count; i += 3)
                AddTriangle(start + i, start + i + 1, start + i + 2);
        }
    }

    public abstract class BaseMeshEffect : UIBehaviour
    {
        // The graphic on the same object, whose mesh this effect changes.
        internal Graphic graphic
        {
            get { return GetComponent<Graphic>(); }
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            var g = graphic;
            if (g != null) g.SetVerticesDirty();
        }

        protected override void OnDisable()
        {
            var g = graphic;
            if (g != null) g.SetVerticesDirty();
            base.OnDisable();
        }

        public abstract void ModifyMesh(VertexHelper vh);
    }

    // Adds a copy of the mesh under it, moved by effectDistance and tinted with effectColor.
    public class Shadow : BaseMeshEffect
    {
        [SerializeField] private Color m_EffectColor = new Color(0f, 0f, 0f, 0.5f);
        [SerializeField] private Vector2 m_EffectDistance = new Vector2(1f, -1f);
        [System.NonSerialized] private readonly List<UIVertex> m_Stream = new List<UIVertex>();

        public Color effectColor
        {
            get { return m_EffectColor; }
            set
            {
                m_EffectColor = value;
                var g = graphic;
                if (g != null) g.SetVerticesDirty();
            }
        }

        internal Vector2 effectDistance
        {
            get { return m_EffectDistance; }
        }

        // Copies the last `count` vertices of the stream (the original mesh, which stays at the end),
        // offset by (x, y) and tinted, in front of the stream, so they draw first (under it).
        internal void AddShadowCopy(List<UIVertex> stream, int count, float x, float y)
        {
            var copies = new List<UIVertex>(count);
            for (int i = stream.Count - count; i < stream.Count; i++)
            {
                UIVertex v = stream[i];
                Vector3 p = v.position;
                p.x += x;
                p.y += y;
                v.position = p;
                Color32 c = m_EffectColor;
                // The shadow also takes the vertex's own transparency.
                c.a = (byte)(c.a * v.color.a / 255);
                v.color = c;
                copies.Add(v);
            }
            stream.InsertRange(0, copies);
        }

        public override void ModifyMesh(VertexHelper vh)
        {
            if (!IsActive()) return;
            vh.GetUIVertexStream(m_Stream);
            AddShadowCopy(m_Stream, m_Stream.Count, m_EffectDistance.x, m_EffectDistance.y);
            vh.Clear();
            vh.AddUIVertexTriangleStream(m_Stream);
        }
    }

    // Four shadow copies, one toward each diagonal, so the outline surrounds the mesh.
    public class Outline : Shadow
    {
        [System.NonSerialized] private readonly List<UIVertex> m_OutlineStream = new List<UIVertex>();

        public override void ModifyMesh(VertexHelper vh)
        {
            if (!IsActive()) return;
            vh.GetUIVertexStream(m_OutlineStream);
            int count = m_OutlineStream.Count;
            Vector2 d = effectDistance;
            AddShadowCopy(m_OutlineStream, count, d.x, d.y);
            AddShadowCopy(m_OutlineStream, count, d.x, -d.y);
            AddShadowCopy(m_OutlineStream, count, -d.x, d.y);
            AddShadowCopy(m_OutlineStream, count, -d.x, -d.y);
            vh.Clear();
            vh.AddUIVertexTriangleStream(m_OutlineStream);
        }
    }
}
