// Stand-in for the game engine: UnityEngine.UI.Graphic and MaskableGraphic, the base of the drawable
// UI components. Nothing is drawn, but the mesh is built as the engine builds it: a graphic marked
// dirty fills a VertexHelper (OnPopulateMesh) at the end of the frame and hands it to the mesh
// effects on its object (BaseMeshEffect.ModifyMesh).
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public abstract class Graphic : UIBehaviour
    {
        private static Material s_DefaultUI;

        [SerializeField] private Material m_Material;
        [SerializeField] private Color m_Color = Color.white;
        [SerializeField] private bool m_RaycastTarget = true;

        // The engine's default UI material, shared by every graphic that has none of its own.
        private static Material defaultGraphicMaterial
        {
            get { return s_DefaultUI ?? (s_DefaultUI = new Material(Shader.Find("UI/Default"))); }
        }

        public virtual Color color
        {
            get { return m_Color; }
            set
            {
                if (m_Color == value) return;
                m_Color = value;
                SetVerticesDirty();
            }
        }

        public virtual bool raycastTarget
        {
            get { return m_RaycastTarget; }
            set { m_RaycastTarget = value; }
        }

        public RectTransform rectTransform
        {
            get { return transform as RectTransform; }
        }

        // Never null: without a material of its own the graphic uses the default one.
        public virtual Material material
        {
            get { return m_Material != null ? m_Material : defaultGraphicMaterial; }
            set { m_Material = value; }
        }

        // Sizes the rect to the natural size of the content (sprite or texture); nothing for others.
        public virtual void SetNativeSize() { }

        // Marks the mesh for a rebuild at the end of the frame.
        internal void SetVerticesDirty()
        {
            CanvasUpdate.RegisterGraphic(this);
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            SetVerticesDirty();
        }

        // The mesh of the graphic in its rect's local space: by default one quad over the rect.
        internal virtual void OnPopulateMesh(VertexHelper vh)
        {
            vh.Clear();
            Rect r = rectTransform != null ? rectTransform.rect : new Rect(0f, 0f, 0f, 0f);
            vh.AddQuad(new Vector3(r.xMin, r.yMin), new Vector3(r.xMax, r.yMax), color);
        }

        // Builds the mesh now and runs the mesh effects of the object over it.
        internal void Rebuild()
        {
            var vh = new VertexHelper();
            OnPopulateMesh(vh);
            foreach (var effect in GetComponents<BaseMeshEffect>())
            {
                if (effect != null && effect.isActiveAndEnabled)
                    effect.ModifyMesh(vh);
            }
        }
    }

    public abstract class MaskableGraphic : Graphic
    {
    }
}
