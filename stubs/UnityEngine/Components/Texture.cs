// Stand-in for the game engine: Texture, Texture2D and RenderTexture. Pixels live in memory (no
// GPU). LoadImage decodes PNG (8-bit, not interlaced) fully and reads only the size of a JPEG,
// whose pixels stay blank; the bytes are kept, so encoding an unchanged loaded image gives them
// back. EncodeToPNG and EncodeToJPG write real files of the pixels. Nothing renders into a
// RenderTexture, so it holds clear pixels unless ReadPixels-style copies put some there.
using System;

namespace UnityEngine
{
    public class Texture : Object
    {
        internal int m_Width;
        internal int m_Height;

        public int width { get { return m_Width; } }
        public int height { get { return m_Height; } }
        public FilterMode filterMode { get; set; } = FilterMode.Bilinear;

        // Global anisotropic filtering bounds; nothing filters here.
        public static void SetGlobalAnisotropicFilteringLimits(int forcedMin, int globalMax) { }
    }

    public sealed class Texture2D : Texture
    {
        private Color32[] pixels;
        private byte[] loadedBytes;
        private bool loadedIsJpeg;

        // A blank texture (a missing asset) has no pixels.
        private Texture2D() : this(0, 0, TextureFormat.RGBA32, false) { }

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            if (width < 0 || height < 0) throw new ArgumentException("Texture dimensions must not be negative");
            m_Width = width;
            m_Height = height;
            format = textureFormat;
            pixels = new Color32[width * height];
            name = string.Empty;
        }

        private TextureFormat format;

        // Sends the pixels to the GPU in the engine; here they are already where they are read from.
        public void Apply() { }
        public void Apply(bool updateMipmaps) { }

        public bool Resize(int width, int height)
        {
            if (width < 0 || height < 0) return false;
            m_Width = width;
            m_Height = height;
            pixels = new Color32[width * height];
            Changed();
            return true;
        }

        // Rows from the bottom up, as in the engine.
        public Color[] GetPixels(int miplevel)
        {
            var result = new Color[pixels.Length];
            for (int i = 0; i < pixels.Length; i++) result[i] = pixels[i];
            return result;
        }

        public void SetPixels(Color[] colors)
        {
            if (colors == null) throw new ArgumentNullException("colors");
            if (colors.Length < pixels.Length) throw new ArgumentException("SetPixels: the array holds fewer colours than the texture has pixels");
            for (int i = 0; i < pixels.Length; i++) pixels[i] = colors[i];
            Changed();
        }

        // Copies a rectangle of the active RenderTexture (the screen when none is active, which
        // holds nothing drawn: clear pixels) to (destX, destY) of this texture.
        public void ReadPixels(Rect source, int destX, int destY) { ReadPixels(source, destX, destY, true); }

        public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps)
        {
            RenderTexture from = RenderTexture.active;
            int sx = Mathf.RoundToInt(source.x), sy = Mathf.RoundToInt(source.y);
            int w = Mathf.RoundToInt(source.width), h = Mathf.RoundToInt(source.height);
            for (int y = 0; y < h; y++)
            {
                for (int x = 0; x < w; x++)
                {
                    int tx = destX + x, ty = destY + y;
                    if (tx < 0 || ty < 0 || tx >= m_Width || ty >= m_Height) continue;
                    pixels[ty * m_Width + tx] = from != null ? from.PixelAt(sx + x, sy + y) : new Color32(0, 0, 0, 0);
                }
            }
            Changed();
        }

        // Replaces size and pixels with the PNG or JPEG image in data; false if it is neither.
        public bool LoadImage(byte[] data)
        {
            if (data == null || data.Length == 0) return false;
            int w, h;
            Color32[] decoded;
            if (ImageCodec.TryDecodePng(data, out w, out h, out decoded))
            {
                loadedIsJpeg = false;
            }
            else if (ImageCodec.TryReadJpegSize(data, out w, out h))
            {
                decoded = new Color32[w * h];
                loadedIsJpeg = true;
            }
            else
            {
                return false;
            }
            m_Width = w;
            m_Height = h;
            pixels = decoded;
            loadedBytes = (byte[])data.Clone();
            return true;
        }

        public byte[] EncodeToPNG()
        {
            if (loadedBytes != null && !loadedIsJpeg) return (byte[])loadedBytes.Clone();
            return ImageCodec.EncodePng(m_Width, m_Height, pixels, format != TextureFormat.RGB24);
        }

        public byte[] EncodeToJPG() { return EncodeToJPG(75); }

        public byte[] EncodeToJPG(int quality)
        {
            if (loadedBytes != null && loadedIsJpeg) return (byte[])loadedBytes.Clone();
            return ImageCodec.EncodeJpeg(m_Width, m_Height, pixels, Mathf.Clamp(quality, 1, 100));
        }

        // Once pixels change, the loaded file no longer matches them.
        private void Changed() { loadedBytes = null; }
    }

    public class RenderTexture : Texture
    {
        private Color32[] pixels;

        private RenderTexture() : this(0, 0, 0) { }

        public RenderTexture(int width, int height, int depth)
        {
            m_Width = width;
            m_Height = height;
            pixels = new Color32[Math.Max(0, width * height)];
            name = string.Empty;
        }

        // The target that ReadPixels reads and Graphics.SetRenderTarget sets.
        public static RenderTexture active { get; set; }

        internal Color32 PixelAt(int x, int y)
        {
            if (x < 0 || y < 0 || x >= m_Width || y >= m_Height) return new Color32(0, 0, 0, 0);
            return pixels[y * m_Width + x];
        }
    }
}
