// Stand-in for the game engine: Shader and Material. Nothing is drawn: a material keeps its shader
// and the colours, textures and texture offsets/scales set on it by property name.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Shader : Object
    {
        private Shader() { }

        private static readonly Dictionary<string, Shader> byName = new Dictionary<string, Shader>();

        // There are no shader files: each name gives one shared shader object of that name.
        public static Shader Find(string name)
        {
            if (string.IsNullOrEmpty(name)) return null;
            lock (byName)
            {
                Shader s;
                if (!byName.TryGetValue(name, out s) || s == null)
                {
                    s = new Shader();
                    s.name = name;
                    byName[name] = s;
                }
                return s;
            }
        }
    }

    public class Material : Object
    {
        // One named property of the material: a colour, or a texture with its offset and scale.
        [Serializable]
        private sealed class Property
        {
            public string name;
            public bool hasColor;
            public Color color;
            public Texture texture;
            public bool hasOffset;
            public Vector2 offset;
            public bool hasScale;
            public Vector2 scale;
        }

        private List<Property> properties = new List<Property>();

        private Material() { }

        public Material(Shader shader)
        {
            this.shader = shader;
            name = string.Empty;
        }

        // A copy of the source's shader and properties.
        public Material(Material source)
        {
            if (source == null) throw new ArgumentNullException("source");
            shader = source.shader;
            name = source.name;
            foreach (Property p in source.properties)
            {
                properties.Add(new Property
                {
                    name = p.name, hasColor = p.hasColor, color = p.color, texture = p.texture,
                    hasOffset = p.hasOffset, offset = p.offset, hasScale = p.hasScale, scale = p.scale,
                });
            }
        }

        public Shader shader { get; set; }

        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }

        public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }

        public Vector2 mainTextureOffset { get { return GetTextureOffset("_MainTex"); } set { SetTextureOffset("_MainTex", value); } }

        private Property Find(string name, bool create)
        {
            foreach (Property p in properties) if (p.name == name) return p;
            if (!create) return null;
            var added = new Property { name = name };
            properties.Add(added);
            return added;
        }

        public void SetColor(string name, Color value)
        {
            Property p = Find(name, true);
            p.hasColor = true;
            p.color = value;
        }

        // An unset colour reads as white, the usual shader default.
        private Color GetColor(string name)
        {
            Property p = Find(name, false);
            return p != null && p.hasColor ? p.color : Color.white;
        }

        private void SetTexture(string name, Texture value) { Find(name, true).texture = value; }

        private Texture GetTexture(string name)
        {
            Property p = Find(name, false);
            return p != null ? p.texture : null;
        }

        public void SetTextureOffset(string name, Vector2 value)
        {
            Property p = Find(name, true);
            p.hasOffset = true;
            p.offset = value;
        }

        private Vector2 GetTextureOffset(string name)
        {
            Property p = Find(name, false);
            return p != null && p.hasOffset ? p.offset : Vector2.zero;
        }

        public void SetTextureScale(string name, Vector2 value)
        {
            Property p = Find(name, true);
            p.hasScale = true;
            p.scale = value;
        }
    }
}
