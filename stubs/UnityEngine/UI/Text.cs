// Stand-in for the game engine: UnityEngine.UI.Text, UnityEngine.TextGenerator and
// UnityEngine.HorizontalWrapMode. No font is rasterised; text is laid out with estimated metrics:
// a character of the Latin range is half the font size wide, any other (Hangul, kana, CJK, symbols)
// is as wide as the font size, and a line is fontSize * lineSpacing high. Rich-text tags take no
// room. Lines wrap at spaces (or anywhere inside a word too long for a line, and between wide
// characters) when horizontalOverflow is Wrap.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum HorizontalWrapMode
    {
        Wrap = 0,
        Overflow = 1
    }

    // The laid-out text: four vertices per character of the string (top-left, top-right,
    // bottom-right, bottom-left), in the local space of the text's rect; a tag or line break gets an
    // empty quad, so vertex index / 4 is the string index.
    public sealed class TextGenerator
    {
        private readonly List<UIVertex> m_Verts = new List<UIVertex>();
        private Rect m_Extents;

        internal TextGenerator() { }

        public IList<UIVertex> verts { get { return m_Verts; } }

        // The rect the text was laid out in.
        public Rect rectExtents { get { return m_Extents; } }

        internal struct Settings
        {
            public string text;
            public int fontSize;
            public float lineSpacing;
            public bool richText;
            public bool wrap;
            public TextAnchor alignment;
            public Rect rect;
            public Color32 color;
        }

        private struct Glyph
        {
            public int line;
            public float x;
            public float width;
            public bool visible;
        }

        internal static float Advance(char c, int fontSize)
        {
            if (c < 0x250) return fontSize * 0.5f;
            return fontSize;
        }

        private static bool IsWide(char c)
        {
            return c >= 0x1100;
        }

        // Lays the text out: each character's line and x offset; returns the widths of the lines.
        private static List<float> Layout(Settings s, Glyph[] glyphs)
        {
            string text = s.text ?? "";
            var widths = new List<float>();
            float maxWidth = s.wrap ? s.rect.width : float.PositiveInfinity;
            int line = 0;
            float x = 0f;
            int lineStart = 0;
            int breakAt = -1;      // index of the first character after the last break opportunity
            int i = 0;
            while (i < text.Length)
            {
                char c = text[i];
                if (c == '\n')
                {
                    glyphs[i] = new Glyph { line = line, x = x };
                    widths.Add(x);
                    line++; x = 0f; lineStart = i + 1; breakAt = -1;
                    i++;
                    continue;
                }
                int tagEnd = s.richText ? TagEnd(text, i) : -1;
                if (tagEnd > i)
                {
                    for (int k = i; k <= tagEnd; k++) glyphs[k] = new Glyph { line = line, x = x };
                    i = tagEnd + 1;
                    continue;
                }
                float adv = Advance(c, s.fontSize);
                if (x + adv > maxWidth && i > lineStart && c != ' ')
                {
                    int wrapFrom = breakAt > lineStart ? breakAt : i;
                    // Moves the characters from wrapFrom on to the next line.
                    float shift = wrapFrom < i ? glyphs[wrapFrom].x : x;
                    float lineWidth = shift;
                    // Trailing spaces of the finished line take no room.
                    for (int k = wrapFrom - 1; k >= lineStart && text[k] == ' '; k--) lineWidth = glyphs[k].x;
                    widths.Add(lineWidth);
                    line++;
                    for (int k = wrapFrom; k < i; k++)
                    {
                        glyphs[k].line = line;
                        glyphs[k].x -= shift;
                    }
                    x -= shift;
                    lineStart = wrapFrom;
                    breakAt = -1;
                }
                glyphs[i] = new Glyph { line = line, x = x, width = adv, visible = c != ' ' };
                x += adv;
                if (c == ' ' || IsWide(c)) breakAt = i + 1;
                else if (i + 1 < text.Length && IsWide(text[i + 1])) breakAt = i + 1;
                i++;
            }
            widths.Add(x);
            return widths;
        }

        // With rich text on, the index of the '>' closing a tag that starts at i, or -1.
        private static int TagEnd(string text, int i)
        {
            if (text[i] != '<') return -1;
            int end = text.IndexOf('>', i + 1);
            if (end < 0) return -1;
            string tag = text.Substring(i + 1, end - i - 1).TrimStart('/');
            int eq = tag.IndexOf('=');
            string name = (eq >= 0 ? tag.Substring(0, eq) : tag).Trim().ToLowerInvariant();
            switch (name)
            {
                case "b": case "i": case "size": case "color": case "material": case "quad":
                    return end;
                default:
                    return -1;
            }
        }

        internal static Vector2 Measure(Settings s)
        {
            string text = s.text ?? "";
            var glyphs = new Glyph[text.Length];
            var widths = Layout(s, glyphs);
            float w = 0f;
            foreach (float lw in widths) w = Mathf.Max(w, lw);
            return new Vector2(w, text.Length == 0 ? 0f : widths.Count * s.fontSize * s.lineSpacing);
        }

        internal void Populate(Settings s)
        {
            m_Verts.Clear();
            m_Extents = s.rect;
            string text = s.text ?? "";
            var glyphs = new Glyph[text.Length];
            var widths = Layout(s, glyphs);
            float lineHeight = s.fontSize * s.lineSpacing;
            float total = widths.Count * lineHeight;
            Rect r = s.rect;
            int a = (int)s.alignment;
            int column = a % 3, row = a / 3;
            float top = row == 0 ? r.yMax : row == 1 ? r.center.y + total * 0.5f : r.yMin + total;
            for (int i = 0; i < text.Length; i++)
            {
                Glyph g = glyphs[i];
                float lw = widths[g.line];
                float left = column == 0 ? r.xMin : column == 1 ? r.center.x - lw * 0.5f : r.xMax - lw;
                float x0 = left + g.x, x1 = x0 + (g.visible ? g.width : 0f);
                float y1 = top - g.line * lineHeight, y0 = g.visible ? y1 - s.fontSize : y1;
                m_Verts.Add(new UIVertex { position = new Vector3(x0, y1), color = s.color });
                m_Verts.Add(new UIVertex { position = new Vector3(x1, y1), color = s.color });
                m_Verts.Add(new UIVertex { position = new Vector3(x1, y0), color = s.color });
                m_Verts.Add(new UIVertex { position = new Vector3(x0, y0), color = s.color });
            }
        }
    }
}

namespace UnityEngine.UI
{
    public class Text : MaskableGraphic
    {
        [SerializeField] private Font m_Font;
        [SerializeField] private string m_Text = "";
        [SerializeField] private int m_FontSize = 14;
        [SerializeField] private TextAnchor m_Alignment = TextAnchor.UpperLeft;
        [SerializeField] private float m_LineSpacing = 1f;
        [SerializeField] private bool m_RichText = true;
        [SerializeField] private bool m_BestFit;
        [SerializeField] private int m_MinSize = 10;
        [SerializeField] private int m_MaxSize = 40;
        [SerializeField] private HorizontalWrapMode m_HorizontalOverflow = HorizontalWrapMode.Wrap;
        [System.NonSerialized] private TextGenerator m_Generator;

        public virtual string text
        {
            get { return m_Text; }
            set
            {
                if (value == null) value = "";
                if (m_Text == value) return;
                m_Text = value;
                SetVerticesDirty();
            }
        }

        public Font font
        {
            get { return m_Font; }
            set
            {
                if (m_Font == value) return;
                m_Font = value;
                SetVerticesDirty();
            }
        }

        public int fontSize
        {
            get { return m_FontSize; }
            set { if (m_FontSize != value) { m_FontSize = value; SetVerticesDirty(); } }
        }

        public TextAnchor alignment
        {
            get { return m_Alignment; }
            set { if (m_Alignment != value) { m_Alignment = value; SetVerticesDirty(); } }
        }

        public float lineSpacing
        {
            get { return m_LineSpacing; }
            set { if (m_LineSpacing != value) { m_LineSpacing = value; SetVerticesDirty(); } }
        }

        public bool resizeTextForBestFit
        {
            get { return m_BestFit; }
            set { if (m_BestFit != value) { m_BestFit = value; SetVerticesDirty(); } }
        }

        public int resizeTextMaxSize
        {
            get { return m_MaxSize; }
            set { if (m_MaxSize != value) { m_MaxSize = value; SetVerticesDirty(); } }
        }

        public HorizontalWrapMode horizontalOverflow
        {
            get { return m_HorizontalOverflow; }
            set { if (m_HorizontalOverflow != value) { m_HorizontalOverflow = value; SetVerticesDirty(); } }
        }

        // Width of the widest line when nothing wraps, at fontSize.
        public virtual float preferredWidth
        {
            get
            {
                var s = Settings(m_FontSize);
                s.wrap = false;
                return TextGenerator.Measure(s).x;
            }
        }

        // Height of the text wrapped (as horizontalOverflow says) to the rect's width, at fontSize.
        public virtual float preferredHeight
        {
            get { return TextGenerator.Measure(Settings(m_FontSize)).y; }
        }

        // The layout of the current text in the current rect (with best fit applied).
        public TextGenerator cachedTextGenerator
        {
            get
            {
                if (m_Generator == null) m_Generator = new TextGenerator();
                m_Generator.Populate(Settings(FittedSize()));
                return m_Generator;
            }
        }

        // Called when the font's glyphs change; the text is laid out and its mesh built again.
        public void FontTextureChanged()
        {
            if (this == null) return;
            SetVerticesDirty();
        }

        private TextGenerator.Settings Settings(int size)
        {
            var rt = rectTransform;
            return new TextGenerator.Settings
            {
                text = m_Text,
                fontSize = size,
                lineSpacing = m_LineSpacing,
                richText = m_RichText,
                wrap = m_HorizontalOverflow == HorizontalWrapMode.Wrap,
                alignment = m_Alignment,
                rect = rt != null ? rt.rect : new Rect(0f, 0f, 0f, 0f),
                color = color
            };
        }

        // With best fit on, the largest size from resizeTextMaxSize down to the minimum at which the
        // text fits the rect.
        private int FittedSize()
        {
            if (!m_BestFit) return m_FontSize;
            for (int size = m_MaxSize; size > m_MinSize; size--)
            {
                var s = Settings(size);
                Vector2 need = TextGenerator.Measure(s);
                if (need.y <= s.rect.height && (s.wrap || need.x <= s.rect.width)) return size;
            }
            return m_MinSize;
        }

        internal override void OnPopulateMesh(VertexHelper vh)
        {
            vh.Clear();
            IList<UIVertex> verts = cachedTextGenerator.verts;
            for (int i = 0; i + 3 < verts.Count; i += 4)
            {
                int start = vh.currentVertCount;
                for (int k = 0; k < 4; k++) vh.AddVert(verts[i + k]);
                vh.AddTriangle(start, start + 1, start + 2);
                vh.AddTriangle(start + 2, start + 3, start);
            }
        }
    }
}
