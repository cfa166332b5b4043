// Stand-in for the game engine: the UI layout components UnityEngine.UI.LayoutElement, LayoutGroup,
// VerticalLayoutGroup, GridLayoutGroup and CanvasScaler. A layout group places its active children
// at the end of each frame in which its rect, its settings or its children (which ones, their
// sizes, their LayoutElement heights) changed; a child is anchored to the group's top-left corner
// and given its place and size. The block of children sits in the group's rect as childAlignment
// says. No padding.
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class LayoutElement : UIBehaviour
    {
        [SerializeField] private float m_PreferredHeight = -1f;

        // The height a vertical layout group gives this object; below 0, its own height.
        public virtual float preferredHeight
        {
            get { return m_PreferredHeight; }
            set { m_PreferredHeight = value; }
        }
    }

    public abstract class LayoutGroup : UIBehaviour
    {
        [SerializeField] private TextAnchor m_ChildAlignment = TextAnchor.UpperLeft;
        [System.NonSerialized] private readonly List<float> m_LastState = new List<float>();
        [System.NonSerialized] private readonly List<Transform> m_LastChildren = new List<Transform>();

        public TextAnchor childAlignment
        {
            get { return m_ChildAlignment; }
            set { if (m_ChildAlignment != value) { m_ChildAlignment = value; SetDirty(); } }
        }

        private protected RectTransform rectTransform
        {
            get { return transform as RectTransform; }
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            SetDirty();
            CanvasUpdate.RegisterLayoutGroup(this);
        }

        protected override void OnDisable()
        {
            CanvasUpdate.UnregisterLayoutGroup(this);
            base.OnDisable();
        }

        // Lays the children out again at the end of the frame.
        private protected void SetDirty()
        {
            m_LastState.Clear();
            m_LastChildren.Clear();
        }

        // The active children, in sibling order.
        private List<RectTransform> Children()
        {
            var list = new List<RectTransform>();
            var rt = rectTransform;
            if (rt == null) return list;
            for (int i = 0; i < rt.childCount; i++)
            {
                var child = rt.GetChild(i) as RectTransform;
                if (child != null && child.gameObject.activeSelf) list.Add(child);
            }
            return list;
        }

        // The height a child takes in the layout.
        private protected static float ChildHeight(RectTransform child)
        {
            var elements = child.GetComponents<LayoutElement>();
            foreach (var e in elements)
                if (e.enabled && e.preferredHeight >= 0f) return e.preferredHeight;
            return child.rect.height;
        }

        // The offset of a block of the given size inside the group's rect, from the top-left corner
        // (x to the right, y down).
        private protected Vector2 BlockOffset(Vector2 block)
        {
            Rect r = rectTransform.rect;
            int a = (int)m_ChildAlignment;
            float fx = (a % 3) * 0.5f, fy = (a / 3) * 0.5f;
            return new Vector2((r.width - block.x) * fx, (r.height - block.y) * fy);
        }

        // Puts a child with its top-left corner at (x, y) from the group's top-left corner (y down),
        // with the given size.
        private protected static void Place(RectTransform child, float x, float y, float width, float height)
        {
            var corner = new Vector2(0f, 1f);
            child.anchorMin = corner;
            child.anchorMax = corner;
            child.sizeDelta = new Vector2(width, height);
            Vector2 pivot = child.pivot;
            child.anchoredPosition = new Vector2(x + pivot.x * width, -(y + (1f - pivot.y) * height));
        }

        private protected abstract void Layout(List<RectTransform> children);

        private void State(List<RectTransform> children, List<float> state, List<Transform> ids)
        {
            Rect r = rectTransform.rect;
            state.Add(r.width);
            state.Add(r.height);
            foreach (var c in children)
            {
                ids.Add(c);
                Rect cr = c.rect;
                state.Add(cr.width);
                state.Add(ChildHeight(c));
                state.Add(c.pivot.x);
                state.Add(c.pivot.y);
            }
        }

        internal void LayoutIfChanged()
        {
            if (rectTransform == null) return;
            var children = Children();
            var state = new List<float>();
            var ids = new List<Transform>();
            State(children, state, ids);
            if (Same(state, m_LastState) && SameChildren(ids, m_LastChildren)) return;
            Layout(children);
            // The state after layout, which the next frames compare against.
            m_LastState.Clear();
            m_LastChildren.Clear();
            State(children, m_LastState, m_LastChildren);
        }

        private static bool Same(List<float> a, List<float> b)
        {
            if (a.Count != b.Count) return false;
            for (int i = 0; i < a.Count; i++) if (a[i] != b[i]) return false;
            return true;
        }

        private static bool SameChildren(List<Transform> a, List<Transform> b)
        {
            if (a.Count != b.Count) return false;
            for (int i = 0; i < a.Count; i++) if (!ReferenceEquals(a[i], b[i])) return false;
            return true;
        }
    }

    // Stacks the children from top to bottom, each keeping its width and taking its layout height.
    public class VerticalLayoutGroup : LayoutGroup
    {
        private protected override void Layout(List<RectTransform> children)
        {
            float total = 0f;
            var heights = new float[children.Count];
            for (int i = 0; i < children.Count; i++)
            {
                heights[i] = ChildHeight(children[i]);
                total += heights[i];
            }
            Rect r = rectTransform.rect;
            float y = BlockOffset(new Vector2(r.width, total)).y;
            int column = (int)childAlignment % 3;
            for (int i = 0; i < children.Count; i++)
            {
                float w = children[i].rect.width;
                float x = (r.width - w) * column * 0.5f;
                Place(children[i], x, y, w, heights[i]);
                y += heights[i];
            }
        }
    }

    // Places the children in cells of cellSize, row by row from the top-left, as many per row as
    // the group's width holds.
    public class GridLayoutGroup : LayoutGroup
    {
        [SerializeField] private Vector2 m_CellSize = new Vector2(100f, 100f);
        [SerializeField] private Vector2 m_Spacing = Vector2.zero;

        public Vector2 cellSize
        {
            get { return m_CellSize; }
            set { if (m_CellSize != value) { m_CellSize = value; SetDirty(); } }
        }

        public Vector2 spacing
        {
            get { return m_Spacing; }
            set { if (m_Spacing != value) { m_Spacing = value; SetDirty(); } }
        }

        private protected override void Layout(List<RectTransform> children)
        {
            int n = children.Count;
            if (n == 0) return;
            Rect r = rectTransform.rect;
            float stepX = m_CellSize.x + m_Spacing.x, stepY = m_CellSize.y + m_Spacing.y;
            int perRow = stepX > 0f ? Mathf.FloorToInt((r.width + m_Spacing.x + 0.001f) / stepX) : n;
            perRow = Mathf.Clamp(perRow, 1, n);
            int rows = (n + perRow - 1) / perRow;
            var block = new Vector2(perRow * stepX - m_Spacing.x, rows * stepY - m_Spacing.y);
            Vector2 start = BlockOffset(block);
            for (int i = 0; i < n; i++)
                Place(children[i], start.x + (i % perRow) * stepX, start.y + (i / perRow) * stepY, m_CellSize.x, m_CellSize.y);
        }
    }

    public class CanvasScaler : UIBehaviour
    {
        [SerializeField] private Vector2 m_ReferenceResolution = new Vector2(800f, 600f);

        // The screen size the UI was designed for.
        public Vector2 referenceResolution
        {
            get { return m_ReferenceResolution; }
            set { m_ReferenceResolution = value; }
        }
    }
}
