// Stand-in for the game engine: small assets that only hold data: Sprite (a rectangle of a
// texture), Font, AudioClip and AnimationClip (with its events). Blank ones (as Resources.Load
// gives for a missing file) have no texture and a length of 0.
using System;

namespace UnityEngine
{
    public sealed class Sprite : Object
    {
        private Sprite() { }

        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }

        // pivot is relative to the rectangle (0..1); nothing is drawn, so it is not kept.
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            if (texture == null) throw new ArgumentNullException("texture");
            if (rect.xMin < 0 || rect.yMin < 0 || rect.xMax > texture.width || rect.yMax > texture.height)
                throw new ArgumentException("Could not create sprite: the rectangle lies outside the texture");
            var s = new Sprite();
            s.texture = texture;
            s.rect = rect;
            s.name = string.Empty;
            return s;
        }
    }

    public sealed class Font : Object
    {
        private Material fontMaterial;

        // The material that draws the font's glyphs (made on first use).
        public Material material
        {
            get { return fontMaterial ?? (fontMaterial = new Material(Shader.Find("GUI/Text Shader")) { name = "Font Material" }); }
            set { fontMaterial = value; }
        }
    }

    public sealed class AudioClip : Object
    {
        // Filled from an asset's JSON data when a bundle holds one.
        [SerializeField] private float m_Length;

        private AudioClip() { }

        // Seconds of sound; 0 for a blank clip.
        public float length { get { return m_Length; } }
    }

    public sealed class AnimationClip : Object
    {
        // Filled from an asset's JSON data when a bundle holds one.
        [SerializeField] private float m_Length;

        // Seconds the clip lasts; 0 for a blank clip.
        public float length { get { return m_Length; } }

        // Messages sent to the playing object's scripts as the clip's time passes each event's time.
        [SerializeField] private AnimationEvent[] m_Events = new AnimationEvent[0];

        public AnimationEvent[] events
        {
            get { return m_Events != null ? (AnimationEvent[])m_Events.Clone() : new AnimationEvent[0]; }
            set { m_Events = value != null ? (AnimationEvent[])value.Clone() : new AnimationEvent[0]; }
        }

        public void AddEvent(AnimationEvent evt)
        {
            AnimationEvent[] all = events;
            Array.Resize(ref all, all.Length + 1);
            all[all.Length - 1] = evt;
            m_Events = all;
        }

        // Would pose the object's hierarchy at the given time; with no curves there is nothing to pose.
        public void SampleAnimation(GameObject go, float time)
        {
            if (go == null) throw new ArgumentNullException("go");
        }
    }

    [Serializable]
    public sealed class AnimationEvent
    {
        public float time;
        public string functionName;
    }
}
