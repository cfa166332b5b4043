// Stand-in for the game engine: UnityEngine.UI.ScrollRect. The content (a RectTransform under the
// view) is moved by dragging, by the scroll wheel, by scrollbars, by velocity (inertia) and, in
// Elastic mode, springs back inside the view; the normalized positions and onValueChanged follow
// it. Drags arrive through ExecuteEvents (OnBeginDrag/OnDrag/OnEndDrag); the motion runs in
// LateUpdate. Bounds are those of the content's and the view's rects, in the view's local space;
// a content smaller than the view counts as filling it, anchored by the content's pivot.
// The working state (m_Dragging, bounds, drag start) is protected so a derived scroll view can
// change the drag.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class ScrollRect : UIBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler, IScrollHandler
    {
        public enum MovementType
        {
            Unrestricted = 0,
            Elastic = 1,
            Clamped = 2
        }

        [Serializable]
        public class ScrollRectEvent : UnityEvent<Vector2> { }

        [SerializeField] private RectTransform m_Content;
        [SerializeField] private bool m_Horizontal = true;
        [SerializeField] private bool m_Vertical = true;
        [SerializeField] private MovementType m_MovementType = MovementType.Elastic;
        [SerializeField] private float m_Elasticity = 0.1f;
        [SerializeField] private bool m_Inertia = true;
        [SerializeField] private float m_DecelerationRate = 0.135f;
        [SerializeField] private float m_ScrollSensitivity = 1f;
        [SerializeField] private RectTransform m_Viewport;
        [SerializeField] private Scrollbar m_HorizontalScrollbar;
        [SerializeField] private Scrollbar m_VerticalScrollbar;
        [SerializeField] private ScrollRectEvent m_OnValueChanged = new ScrollRectEvent();

        // Working state, not copied by Instantiate.
        [NonSerialized] protected bool m_Dragging;
        [NonSerialized] private Bounds m_ContentBounds;
        [NonSerialized] protected Bounds m_ViewBounds;
        [NonSerialized] protected Vector2 m_PointerStartLocalCursor = Vector2.zero;
        [NonSerialized] protected Vector2 m_ContentStartPosition = Vector2.zero;
        [NonSerialized] private Vector2 m_Velocity;
        [NonSerialized] private Vector2 m_PrevPosition;
        [NonSerialized] private Bounds m_PrevContentBounds;
        [NonSerialized] private Bounds m_PrevViewBounds;
        [NonSerialized] private bool m_HasPrev;

        // ---- settings ----

        // The moving content; on a blank scroll view, a blank "Content" child.
        public RectTransform content
        {
            get
            {
                if (m_Content == null && UIBlank.IsBlank(this))
                {
                    var go = GameObject.MakeChild("Content", viewRect, true);
                    go.layer = gameObject.layer;
                    m_Content = go.transform as RectTransform;
                }
                return m_Content;
            }
            set { m_Content = value; }
        }

        public bool horizontal { get { return m_Horizontal; } set { m_Horizontal = value; } }
        public bool vertical { get { return m_Vertical; } set { m_Vertical = value; } }
        public MovementType movementType { get { return m_MovementType; } set { m_MovementType = value; } }
        // Time (seconds) the content takes to spring back inside the view in Elastic mode.
        public float elasticity { get { return m_Elasticity; } set { m_Elasticity = value; } }
        public bool inertia { get { return m_Inertia; } set { m_Inertia = value; } }
        // The fraction of the velocity kept after one second of free motion.
        public float decelerationRate { get { return m_DecelerationRate; } set { m_DecelerationRate = value; } }
        public float scrollSensitivity { get { return m_ScrollSensitivity; } set { m_ScrollSensitivity = value; } }

        public Scrollbar horizontalScrollbar
        {
            get
            {
                if (m_HorizontalScrollbar == null && UIBlank.IsBlank(this))
                    horizontalScrollbar = UIBlank.Child<Scrollbar>(this, "Scrollbar Horizontal");
                return m_HorizontalScrollbar;
            }
            set
            {
                if (!ReferenceEquals(m_HorizontalScrollbar, null)) m_HorizontalScrollbar.onValueChanged.RemoveListener(SetHorizontalFromScrollbar);
                m_HorizontalScrollbar = value;
                if (!ReferenceEquals(value, null)) value.onValueChanged.AddListener(SetHorizontalFromScrollbar);
            }
        }

        public Scrollbar verticalScrollbar
        {
            get
            {
                if (m_VerticalScrollbar == null && UIBlank.IsBlank(this))
                    verticalScrollbar = UIBlank.Child<Scrollbar>(this, "Scrollbar Vertical");
                return m_VerticalScrollbar;
            }
            set
            {
                if (!ReferenceEquals(m_VerticalScrollbar, null)) m_VerticalScrollbar.onValueChanged.RemoveListener(SetVerticalFromScrollbar);
                m_VerticalScrollbar = value;
                if (!ReferenceEquals(value, null)) value.onValueChanged.AddListener(SetVerticalFromScrollbar);
            }
        }

        public ScrollRectEvent onValueChanged
        {
            get { return m_OnValueChanged ?? (m_OnValueChanged = new ScrollRectEvent()); }
            set { m_OnValueChanged = value; }
        }

        // Units per second the content moves by itself.
        public Vector2 velocity { get { return m_Velocity; } set { m_Velocity = value; } }

        // The rect the content is seen through: the viewport, or the scroll view's own rect.
        protected RectTransform viewRect
        {
            get { return m_Viewport != null ? m_Viewport : transform as RectTransform; }
        }

        // ---- positions ----

        public Vector2 normalizedPosition
        {
            get { return new Vector2(horizontalNormalizedPosition, verticalNormalizedPosition); }
            set
            {
                SetNormalizedPosition(value.x, 0);
                SetNormalizedPosition(value.y, 1);
            }
        }

        // 0 with the content's left edge at the view's left edge, 1 with the right edges together.
        public float horizontalNormalizedPosition
        {
            get { return GetNormalizedPosition(0); }
            set { SetNormalizedPosition(value, 0); }
        }

        // 0 with the content's bottom edge at the view's bottom edge, 1 with the top edges together.
        public float verticalNormalizedPosition
        {
            get { return GetNormalizedPosition(1); }
            set { SetNormalizedPosition(value, 1); }
        }

        private float GetNormalizedPosition(int axis)
        {
            UpdateBounds();
            float hidden = m_ContentBounds.size[axis] - m_ViewBounds.size[axis];
            if (hidden <= 0f) return m_ViewBounds.min[axis] > m_ContentBounds.min[axis] ? 1f : 0f;
            return (m_ViewBounds.min[axis] - m_ContentBounds.min[axis]) / hidden;
        }

        private void SetNormalizedPosition(float value, int axis)
        {
            if (content == null) return;
            EnsureLayoutHasRebuilt();
            UpdateBounds();
            float hidden = m_ContentBounds.size[axis] - m_ViewBounds.size[axis];
            float wantedMin = m_ViewBounds.min[axis] - value * hidden;
            Vector3 local = content.localPosition;
            float newLocal = local[axis] + wantedMin - m_ContentBounds.min[axis];
            if (Mathf.Abs(local[axis] - newLocal) > 0.01f)
            {
                local[axis] = newLocal;
                content.localPosition = local;
                m_Velocity[axis] = 0f;
                UpdateBounds();
            }
        }

        private void SetHorizontalFromScrollbar(float value) { if (IsActive()) SetNormalizedPosition(value, 0); }
        private void SetVerticalFromScrollbar(float value) { if (IsActive()) SetNormalizedPosition(value, 1); }

        public virtual void StopMovement()
        {
            m_Velocity = Vector2.zero;
        }

        // ---- drag and wheel ----

        public virtual void OnBeginDrag(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left || !IsActive() || content == null) return;
            UpdateBounds();
            m_PointerStartLocalCursor = Vector2.zero;
            RectTransformUtility.ScreenPointToLocalPointInRectangle(viewRect, eventData.position, eventData.pressEventCamera, out m_PointerStartLocalCursor);
            m_ContentStartPosition = content.anchoredPosition;
            m_Dragging = true;
        }

        public virtual void OnEndDrag(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left) return;
            m_Dragging = false;
        }

        // The content follows the pointer; past the bounds it follows less and less (Elastic) or
        // not at all (Clamped).
        public virtual void OnDrag(PointerEventData eventData)
        {
            if (!m_Dragging || eventData.button != PointerEventData.InputButton.Left || !IsActive() || content == null) return;
            Vector2 local;
            if (!RectTransformUtility.ScreenPointToLocalPointInRectangle(viewRect, eventData.position, eventData.pressEventCamera, out local)) return;
            UpdateBounds();
            Vector2 position = m_ContentStartPosition + (local - m_PointerStartLocalCursor);
            Vector2 offset = CalculateOffset(position - content.anchoredPosition);
            position += offset;
            if (m_MovementType == MovementType.Elastic)
            {
                if (offset.x != 0f) position.x -= RubberDelta(offset.x, m_ViewBounds.size.x);
                if (offset.y != 0f) position.y -= RubberDelta(offset.y, m_ViewBounds.size.y);
            }
            SetContentAnchoredPosition(position);
        }

        // The wheel moves the content by scrollDelta * scrollSensitivity (up moves it down); a view
        // scrolling on one axis only takes the larger wheel axis for it.
        public virtual void OnScroll(PointerEventData data)
        {
            if (!IsActive() || content == null) return;
            EnsureLayoutHasRebuilt();
            UpdateBounds();
            Vector2 delta = data.scrollDelta;
            delta.y *= -1f;
            if (m_Vertical && !m_Horizontal)
            {
                if (Mathf.Abs(delta.x) > Mathf.Abs(delta.y)) delta.y = delta.x;
                delta.x = 0f;
            }
            if (m_Horizontal && !m_Vertical)
            {
                if (Mathf.Abs(delta.y) > Mathf.Abs(delta.x)) delta.x = delta.y;
                delta.y = 0f;
            }
            Vector2 position = content.anchoredPosition + delta * m_ScrollSensitivity;
            if (m_MovementType == MovementType.Clamped)
                position += CalculateOffset(position - content.anchoredPosition);
            SetContentAnchoredPosition(position);
            UpdateBounds();
        }

        // Moves the content, on the axes the view scrolls along.
        protected virtual void SetContentAnchoredPosition(Vector2 position)
        {
            Vector2 current = content.anchoredPosition;
            if (!m_Horizontal) position.x = current.x;
            if (!m_Vertical) position.y = current.y;
            if (position != current)
            {
                content.anchoredPosition = position;
                UpdateBounds();
            }
        }

        // ---- motion ----

        protected virtual void LateUpdate()
        {
            if (content == null) return;
            EnsureLayoutHasRebuilt();
            UpdateBounds();
            float dt = Time.unscaledDeltaTime;
            Vector2 offset = CalculateOffset(Vector2.zero);
            if (!m_Dragging && (offset != Vector2.zero || m_Velocity != Vector2.zero))
            {
                Vector2 position = content.anchoredPosition;
                for (int axis = 0; axis < 2; axis++)
                {
                    if (m_MovementType == MovementType.Elastic && offset[axis] != 0f)
                    {
                        // Springs back; once slower than 1 unit/s it rests on the edge.
                        float speed = m_Velocity[axis];
                        float target = position[axis] + offset[axis];
                        position[axis] = Mathf.SmoothDamp(position[axis], target, ref speed, m_Elasticity, float.PositiveInfinity, dt);
                        if (Mathf.Abs(speed) < 1f)
                        {
                            speed = 0f;
                            position[axis] = target;
                        }
                        m_Velocity[axis] = speed;
                    }
                    else if (m_Inertia)
                    {
                        float speed = m_Velocity[axis] * Mathf.Pow(m_DecelerationRate, dt);
                        if (Mathf.Abs(speed) < 1f) speed = 0f;
                        m_Velocity[axis] = speed;
                        position[axis] += speed * dt;
                    }
                    else
                    {
                        m_Velocity[axis] = 0f;
                    }
                }
                if (m_MovementType == MovementType.Clamped)
                {
                    offset = CalculateOffset(position - content.anchoredPosition);
                    position += offset;
                }
                SetContentAnchoredPosition(position);
            }
            if (m_Dragging && m_Inertia && dt > 0f)
            {
                Vector2 measured = (content.anchoredPosition - m_PrevPosition) / dt;
                m_Velocity = Vector2.Lerp(m_Velocity, measured, dt * 10f);
            }
            if (!m_HasPrev || m_ViewBounds != m_PrevViewBounds || m_ContentBounds != m_PrevContentBounds || content.anchoredPosition != m_PrevPosition)
            {
                UpdateScrollbars();
                onValueChanged.Invoke(normalizedPosition);
                m_PrevPosition = content.anchoredPosition;
                m_PrevViewBounds = m_ViewBounds;
                m_PrevContentBounds = m_ContentBounds;
                m_HasPrev = true;
            }
        }

        private void UpdateScrollbars()
        {
            if (m_HorizontalScrollbar != null) m_HorizontalScrollbar.value = horizontalNormalizedPosition;
            if (m_VerticalScrollbar != null) m_VerticalScrollbar.value = verticalNormalizedPosition;
        }

        protected override void OnDisable()
        {
            m_Dragging = false;
            m_Velocity = Vector2.zero;
            m_HasPrev = false;
            base.OnDisable();
        }

        // ---- bounds ----

        // Lays out pending layout groups, so the bounds see their final sizes.
        protected void EnsureLayoutHasRebuilt()
        {
            CanvasUpdate.LayoutNow();
        }

        protected void UpdateBounds()
        {
            RectTransform view = viewRect;
            Rect vr = view != null ? view.rect : new Rect(0f, 0f, 0f, 0f);
            m_ViewBounds = new Bounds(vr.center, vr.size);
            if (m_Content == null)
            {
                m_ContentBounds = new Bounds();
                return;
            }
            var corners = new Vector3[4];
            m_Content.GetWorldCorners(corners);
            var b = new Bounds(view.InverseTransformPoint(corners[0]), Vector3.zero);
            for (int i = 1; i < 4; i++) b.Encapsulate(view.InverseTransformPoint(corners[i]));
            // A content smaller than the view is taken as big as the view, placed by its pivot
            // (pivot 1 keeps it against the view's top / right edge, 0 against the bottom / left).
            Vector3 size = b.size, center = b.center;
            Vector2 pivot = m_Content.pivot;
            for (int axis = 0; axis < 2; axis++)
            {
                float spare = m_ViewBounds.size[axis] - size[axis];
                if (spare > 0f)
                {
                    center[axis] -= spare * (pivot[axis] - 0.5f);
                    size[axis] = m_ViewBounds.size[axis];
                }
            }
            b.size = size;
            b.center = center;
            m_ContentBounds = b;
        }

        // How far the content, moved by delta, must move back to fill the view (zero inside the
        // bounds, and always zero in Unrestricted mode).
        protected Vector2 CalculateOffset(Vector2 delta)
        {
            Vector2 offset = Vector2.zero;
            if (m_MovementType == MovementType.Unrestricted) return offset;
            Vector2 min = m_ContentBounds.min, max = m_ContentBounds.max;
            if (m_Horizontal)
            {
                min.x += delta.x;
                max.x += delta.x;
                if (min.x > m_ViewBounds.min.x) offset.x = m_ViewBounds.min.x - min.x;
                else if (max.x < m_ViewBounds.max.x) offset.x = m_ViewBounds.max.x - max.x;
            }
            if (m_Vertical)
            {
                min.y += delta.y;
                max.y += delta.y;
                if (max.y < m_ViewBounds.max.y) offset.y = m_ViewBounds.max.y - max.y;
                else if (min.y > m_ViewBounds.min.y) offset.y = m_ViewBounds.min.y - min.y;
            }
            return offset;
        }

        // The part of an overshoot that the content is let through: nearly all of a small one, and
        // never more than half the view, so the farther the drag, the less the content follows.
        protected static float RubberDelta(float overStretching, float viewSize)
        {
            if (viewSize <= 0f) return 0f;
            float kept = viewSize * 0.5f * (1f - Mathf.Exp(-2f * Mathf.Abs(overStretching) / viewSize));
            return Mathf.Sign(overStretching) * kept;
        }
    }
}
