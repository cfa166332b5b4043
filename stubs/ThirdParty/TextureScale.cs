// Stand-in for the community "TextureScale" script (global namespace): resizes a Texture2D in place.
// Bilinear resampling of the pixels when the texture holds them; a texture without pixel data only changes size.
using UnityEngine;

public static class TextureScale
{
    public static void Bilinear(Texture2D tex, int newWidth, int newHeight)
    {
        if (tex == null || newWidth <= 0 || newHeight <= 0)
            return;

        int w = tex.width, h = tex.height;
        Color[] src = tex.GetPixels(0);
        if (src == null || w <= 0 || h <= 0 || src.Length < w * h)
        {
            tex.Resize(newWidth, newHeight);
            return;
        }

        Color[] dst = new Color[newWidth * newHeight];
        float sx = newWidth > 1 ? (float)(w - 1) / (newWidth - 1) : 0f;
        float sy = newHeight > 1 ? (float)(h - 1) / (newHeight - 1) : 0f;
        for (int y = 0; y < newHeight; y++)
        {
            float fy = y * sy;
            int y0 = (int)fy;
            int y1 = y0 + 1 < h ? y0 + 1 : y0;
            float ty = fy - y0;
            for (int x = 0; x < newWidth; x++)
            {
                float fx = x * sx;
                int x0 = (int)fx;
                int x1 = x0 + 1 < w ? x0 + 1 : x0;
                float tx = fx - x0;
                Color a = src[y0 * w + x0], b = src[y0 * w + x1], c = src[y1 * w + x0], d = src[y1 * w + x1];
                dst[y * newWidth + x] = new Color(
                    Mix(a.r, b.r, c.r, d.r, tx, ty),
                    Mix(a.g, b.g, c.g, d.g, tx, ty),
                    Mix(a.b, b.b, c.b, d.b, tx, ty),
                    Mix(a.a, b.a, c.a, d.a, tx, ty));
            }
        }

        tex.Resize(newWidth, newHeight);
        // Unlike the community TextureScale script, which calls Apply after SetPixels, the
        // resampled pixels are only set on the texture here and are never applied.
        tex.SetPixels(dst);
    }

    private static float Mix(float a, float b, float c, float d, float tx, float ty)
    {
        float top = a + (b - a) * tx;
        float bottom = c + (d - c) * tx;
        return top + (bottom - top) * ty;
    }
}
