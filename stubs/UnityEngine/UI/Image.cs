// Stand-in for the game engine: UnityEngine.UI.Image and RawImage (a sprite or a texture over the
// rect). Their natural size comes from the sprite's rect or the texture's size.
namespace UnityEngine.UI
{
    public class Image : MaskableGraphic
    {
        public enum FillMethod
        {
            Horizontal = 0,
            Vertical = 1,
            Radial90 = 2,
            Radial180 = 3,
            Radial360 = 4
        }

        [SerializeField] private Sprite m_Sprite;
        /// <summary>
        /// The fill settings only mark the mesh dirty: it stays one quad over the rect, unlike
        /// Unity, which cuts a Filled image's mesh by them.
        /// </summary>
        [SerializeField] private FillMethod m_FillMethod = FillMethod.Radial360;
        [SerializeField] private float m_FillAmount = 1f;
        [SerializeField] private bool m_FillClockwise = true;
        [SerializeField] private int m_FillOrigin;

        public Sprite sprite
        {
            get { return m_Sprite; }
            set
            {
                if (m_Sprite == value) return;
                m_Sprite = value;
                SetVerticesDirty();
            }
        }

        public FillMethod fillMethod
        {
            get { return m_FillMethod; }
            set
            {
                if (m_FillMethod == value) return;
                m_FillMethod = value;
                m_FillOrigin = 0;
                SetVerticesDirty();
            }
        }

        // Kept within 0..1.
        public float fillAmount
        {
            get { return m_FillAmount; }
            set
            {
                float v = Mathf.Clamp01(value);
                if (m_FillAmount == v) return;
                m_FillAmount = v;
                SetVerticesDirty();
            }
        }

        public bool fillClockwise
        {
            get { return m_FillClockwise; }
            set { if (m_FillClockwise != value) { m_FillClockwise = value; SetVerticesDirty(); } }
        }

        public int fillOrigin
        {
            get { return m_FillOrigin; }
            set { if (m_FillOrigin != value) { m_FillOrigin = value; SetVerticesDirty(); } }
        }

        private float preferredWidth
        {
            get { return m_Sprite != null ? m_Sprite.rect.width : 0f; }
        }

        public virtual float preferredHeight
        {
            get { return m_Sprite != null ? m_Sprite.rect.height : 0f; }
        }

        // The rect takes the sprite's size in pixels.
        public override void SetNativeSize()
        {
            // Unlike Unity, which divides by pixelsPerUnit, the size here is the sprite's raw
            // pixel size.
            if (m_Sprite == null || rectTransform == null) return;
            rectTransform.anchorMax = rectTransform.anchorMin;
            rectTransform.sizeDelta = new Vector2(preferredWidth, preferredHeight);
            SetVerticesDirty();
        }
    }

    public class RawImage : MaskableGraphic
    {
        [SerializeField] private Texture m_Texture;
        [SerializeField] private Rect m_UVRect = new Rect(0f, 0f, 1f, 1f);

        public Texture texture
        {
            get { return m_Texture; }
            set
            {
                if (m_Texture == value) return;
                m_Texture = value;
                SetVerticesDirty();
            }
        }

        // The part of the texture shown, in 0..1 texture coordinates.
        public Rect uvRect
        {
            get { return m_UVRect; }
            set
            {
                if (m_UVRect == value) return;
                m_UVRect = value;
                SetVerticesDirty();
            }
        }

        // The rect takes the size of the shown part of the texture.
        public override void SetNativeSize()
        {
            if (m_Texture == null || rectTransform == null) return;
            rectTransform.anchorMax = rectTransform.anchorMin;
            // Unlike Unity, the sizes are not rounded to whole numbers.
            rectTransform.sizeDelta = new Vector2(m_Texture.width * m_UVRect.width, m_Texture.height * m_UVRect.height);
            SetVerticesDirty();
        }
    }
}
