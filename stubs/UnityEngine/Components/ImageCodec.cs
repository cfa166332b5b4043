// Stand-in for the game engine: the image file work behind Texture2D. PNG is read (8-bit samples,
// not interlaced) and written (RGB or RGBA, filter 0); a JPEG's size is read from its frame header;
// JPEG is written as a baseline file (4:4:4 YCbCr, a flat quantisation table from the quality, and
// plain fixed-length Huffman tables, which the format allows). Pixel rows are bottom-up in memory
// and top-down in files.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
    internal static class ImageCodec
    {
        private static readonly byte[] PngSignature = { 137, 80, 78, 71, 13, 10, 26, 10 };

        // ---------------- PNG ----------------

        public static bool TryDecodePng(byte[] data, out int width, out int height, out Color32[] pixels)
        {
            width = height = 0;
            pixels = null;
            if (data.Length < 33) return false;
            for (int i = 0; i < 8; i++) if (data[i] != PngSignature[i]) return false;
            int pos = 8, bitDepth = 0, colorType = 0, interlace = 0;
            byte[] palette = null, paletteAlpha = null;
            var idat = new MemoryStream();
            while (pos + 8 <= data.Length)
            {
                int length = BigEndian(data, pos);
                string type = System.Text.Encoding.ASCII.GetString(data, pos + 4, 4);
                int body = pos + 8;
                if (length < 0 || body + length > data.Length) return false;
                if (type == "IHDR")
                {
                    width = BigEndian(data, body);
                    height = BigEndian(data, body + 4);
                    bitDepth = data[body + 8];
                    colorType = data[body + 9];
                    interlace = data[body + 12];
                }
                else if (type == "PLTE") { palette = new byte[length]; Array.Copy(data, body, palette, 0, length); }
                else if (type == "tRNS") { paletteAlpha = new byte[length]; Array.Copy(data, body, paletteAlpha, 0, length); }
                else if (type == "IDAT") idat.Write(data, body, length);
                else if (type == "IEND") break;
                pos = body + length + 4;
            }
            if (width <= 0 || height <= 0) return false;
            int channels;
            switch (colorType)
            {
                case 0: channels = 1; break;
                case 2: channels = 3; break;
                case 3: channels = 1; break;
                case 4: channels = 2; break;
                case 6: channels = 4; break;
                default: return false;
            }
            // Other depths and interlaced files: the size is known, the pixels stay blank.
            if (bitDepth != 8 || interlace != 0 || (colorType == 3 && palette == null))
            {
                pixels = new Color32[width * height];
                return true;
            }
            int stride = width * channels;
            var raw = new byte[(stride + 1) * height];
            using (var z = new MemoryStream(idat.ToArray()))
            {
                z.Position = 2; // zlib header
                using (var inflate = new DeflateStream(z, CompressionMode.Decompress))
                {
                    int read = 0, n;
                    while (read < raw.Length && (n = inflate.Read(raw, read, raw.Length - read)) > 0) read += n;
                    if (read < raw.Length) return false;
                }
            }
            var prev = new byte[stride];
            var line = new byte[stride];
            pixels = new Color32[width * height];
            for (int y = 0; y < height; y++)
            {
                int filter = raw[y * (stride + 1)];
                Array.Copy(raw, y * (stride + 1) + 1, line, 0, stride);
                Unfilter(filter, line, prev, channels);
                int row = height - 1 - y;
                for (int x = 0; x < width; x++)
                {
                    int o = x * channels;
                    Color32 c;
                    switch (colorType)
                    {
                        case 0: c = new Color32(line[o], line[o], line[o], 255); break;
                        case 2: c = new Color32(line[o], line[o + 1], line[o + 2], 255); break;
                        case 3:
                            int p = line[o] * 3;
                            byte a = paletteAlpha != null && line[o] < paletteAlpha.Length ? paletteAlpha[line[o]] : (byte)255;
                            c = p + 2 < palette.Length ? new Color32(palette[p], palette[p + 1], palette[p + 2], a) : new Color32(0, 0, 0, a);
                            break;
                        case 4: c = new Color32(line[o], line[o], line[o], line[o + 1]); break;
                        default: c = new Color32(line[o], line[o + 1], line[o + 2], line[o + 3]); break;
                    }
                    pixels[row * width + x] = c;
                }
                var swap = prev; prev = line; line = swap;
            }
            return true;
        }

        private static void Unfilter(int filter, byte[] line, byte[] prev, int bpp)
        {
            for (int i = 0; i < line.Length; i++)
            {
                int a = i >= bpp ? line[i - bpp] : 0, b = prev[i], c = i >= bpp ? prev[i - bpp] : 0;
                int add;
                switch (filter)
                {
                    case 1: add = a; break;
                    case 2: add = b; break;
                    case 3: add = (a + b) / 2; break;
                    case 4:
                        int p = a + b - c, pa = Math.Abs(p - a), pb = Math.Abs(p - b), pc = Math.Abs(p - c);
                        add = pa <= pb && pa <= pc ? a : pb <= pc ? b : c;
                        break;
                    default: add = 0; break;
                }
                line[i] = (byte)(line[i] + add);
            }
        }

        public static byte[] EncodePng(int width, int height, Color32[] pixels, bool alpha)
        {
            int channels = alpha ? 4 : 3;
            var raw = new MemoryStream();
            for (int y = height - 1; y >= 0; y--)
            {
                raw.WriteByte(0);
                for (int x = 0; x < width; x++)
                {
                    Color32 c = pixels[y * width + x];
                    raw.WriteByte(c.r); raw.WriteByte(c.g); raw.WriteByte(c.b);
                    if (alpha) raw.WriteByte(c.a);
                }
            }
            byte[] plain = raw.ToArray();
            var z = new MemoryStream();
            z.WriteByte(0x78); z.WriteByte(0x9C);
            using (var deflate = new DeflateStream(z, CompressionMode.Compress, true)) deflate.Write(plain, 0, plain.Length);
            WriteBigEndian(z, (int)Adler32(plain));

            var png = new MemoryStream();
            png.Write(PngSignature, 0, 8);
            var header = new byte[13];
            PutBigEndian(header, 0, width);
            PutBigEndian(header, 4, height);
            header[8] = 8;
            header[9] = (byte)(alpha ? 6 : 2);
            WriteChunk(png, "IHDR", header);
            WriteChunk(png, "IDAT", z.ToArray());
            WriteChunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        private static void WriteChunk(Stream s, string type, byte[] body)
        {
            WriteBigEndian(s, body.Length);
            var typed = new byte[4 + body.Length];
            for (int i = 0; i < 4; i++) typed[i] = (byte)type[i];
            Array.Copy(body, 0, typed, 4, body.Length);
            s.Write(typed, 0, typed.Length);
            WriteBigEndian(s, (int)Crc32(typed));
        }

        private static uint[] crcTable;

        private static uint Crc32(byte[] data)
        {
            if (crcTable == null)
            {
                var t = new uint[256];
                for (uint n = 0; n < 256; n++)
                {
                    uint c = n;
                    for (int k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
                    t[n] = c;
                }
                crcTable = t;
            }
            uint crc = 0xFFFFFFFFu;
            foreach (byte b in data) crc = crcTable[(crc ^ b) & 0xFF] ^ (crc >> 8);
            return crc ^ 0xFFFFFFFFu;
        }

        private static uint Adler32(byte[] data)
        {
            uint a = 1, b = 0;
            foreach (byte d in data)
            {
                a = (a + d) % 65521;
                b = (b + a) % 65521;
            }
            return (b << 16) | a;
        }

        private static int BigEndian(byte[] d, int o) { return (d[o] << 24) | (d[o + 1] << 16) | (d[o + 2] << 8) | d[o + 3]; }

        private static void PutBigEndian(byte[] d, int o, int v)
        {
            d[o] = (byte)(v >> 24); d[o + 1] = (byte)(v >> 16); d[o + 2] = (byte)(v >> 8); d[o + 3] = (byte)v;
        }

        private static void WriteBigEndian(Stream s, int v)
        {
            var b = new byte[4];
            PutBigEndian(b, 0, v);
            s.Write(b, 0, 4);
        }

        // ---------------- JPEG ----------------

        public static bool TryReadJpegSize(byte[] data, out int width, out int height)
        {
            // Only the size is read here, from the first frame marker; the engine's LoadImage also
            // decodes a JPEG's pixels. A scan (DA) or end (D9) marker that comes before any frame
            // header gives false.
            width = height = 0;
            if (data.Length < 4 || data[0] != 0xFF || data[1] != 0xD8) return false;
            int pos = 2;
            while (pos + 4 <= data.Length)
            {
                if (data[pos] != 0xFF) return false;
                int marker = data[pos + 1];
                if (marker == 0xFF) { pos++; continue; }
                if (marker == 0xD8 || (marker >= 0xD0 && marker <= 0xD7) || marker == 0x01) { pos += 2; continue; }
                if (marker == 0xD9 || marker == 0xDA) return false;
                int length = (data[pos + 2] << 8) | data[pos + 3];
                bool frame = marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC;
                if (frame)
                {
                    if (pos + 9 > data.Length) return false;
                    height = (data[pos + 5] << 8) | data[pos + 6];
                    width = (data[pos + 7] << 8) | data[pos + 8];
                    return width > 0 && height > 0;
                }
                pos += 2 + length;
            }
            return false;
        }

        private static int[] zigzag;

        // Natural (row-major) index of each zigzag position, walked along the anti-diagonals.
        private static int[] ZigZag()
        {
            if (zigzag != null) return zigzag;
            var z = new int[64];
            int i = 0;
            for (int s = 0; s < 15; s++)
            {
                if (s % 2 == 0)
                {
                    for (int y = Math.Min(s, 7); y >= Math.Max(0, s - 7); y--) z[i++] = y * 8 + (s - y);
                }
                else
                {
                    for (int y = Math.Max(0, s - 7); y <= Math.Min(s, 7); y++) z[i++] = y * 8 + (s - y);
                }
            }
            zigzag = z;
            return z;
        }

        public static byte[] EncodeJpeg(int width, int height, Color32[] pixels, int quality)
        {
            if (width <= 0 || height <= 0 || width > 65535 || height > 65535) throw new ArgumentException("Cannot encode an image of this size as JPEG");
            // The engine's encoder uses full quantisation tables, but here one step divides every
            // coefficient. For example, quality 75 gives 2 + 12.5 = 14.5, which Math.Round takes
            // to the even 14; quality 100 gives 2, and quality 0 gives 52. Because of this and the
            // fixed-length Huffman codes, the output bytes and size differ from the engine's for
            // the same pixels.
            int q = Math.Max(1, Math.Min(255, (int)Math.Round(2 + (100 - quality) * 0.5)));
            int[] zz = ZigZag();
            var o = new MemoryStream();
            Write(o, 0xFF, 0xD8);
            // JFIF header
            Write(o, 0xFF, 0xE0, 0, 16, (byte)'J', (byte)'F', (byte)'I', (byte)'F', 0, 1, 1, 0, 0, 1, 0, 1, 0, 0);
            // One quantisation table (id 0) for all components.
            Write(o, 0xFF, 0xDB, 0, 67, 0);
            for (int i = 0; i < 64; i++) o.WriteByte((byte)q);
            // Frame: 8-bit, three components, no subsampling, table 0.
            Write(o, 0xFF, 0xC0, 0, 17, 8, (byte)(height >> 8), (byte)height, (byte)(width >> 8), (byte)width, 3,
                1, 0x11, 0, 2, 0x11, 0, 3, 0x11, 0);
            // Huffman tables: DC categories 0..11 with 4-bit codes, AC symbols with 8-bit codes.
            var acSymbols = new List<byte> { 0x00, 0xF0 };
            for (int run = 0; run < 16; run++)
                for (int size = 1; size <= 10; size++) acSymbols.Add((byte)((run << 4) | size));
            Write(o, 0xFF, 0xC4, 0, (byte)(3 + 16 + 12), 0x00);
            for (int len = 1; len <= 16; len++) o.WriteByte((byte)(len == 4 ? 12 : 0));
            for (int s = 0; s < 12; s++) o.WriteByte((byte)s);
            Write(o, 0xFF, 0xC4, (byte)((3 + 16 + acSymbols.Count) >> 8), (byte)(3 + 16 + acSymbols.Count), 0x10);
            for (int len = 1; len <= 16; len++) o.WriteByte((byte)(len == 8 ? acSymbols.Count : 0));
            foreach (byte s in acSymbols) o.WriteByte(s);
            var acCode = new int[256];
            for (int i = 0; i < acSymbols.Count; i++) acCode[acSymbols[i]] = i;
            // Scan header
            Write(o, 0xFF, 0xDA, 0, 12, 3, 1, 0x00, 2, 0x00, 3, 0x00, 0, 63, 0);

            var bits = new BitWriter(o);
            var prevDc = new int[3];
            var block = new float[3][];
            for (int c = 0; c < 3; c++) block[c] = new float[64];
            var coefficients = new float[64];
            for (int by = 0; by < height; by += 8)
            {
                for (int bx = 0; bx < width; bx += 8)
                {
                    for (int y = 0; y < 8; y++)
                    {
                        // File rows are top-down; memory rows bottom-up. Edges repeat the last pixel.
                        int fileRow = Math.Min(by + y, height - 1);
                        int memRow = height - 1 - fileRow;
                        for (int x = 0; x < 8; x++)
                        {
                            Color32 p = pixels[memRow * width + Math.Min(bx + x, width - 1)];
                            float r = p.r, g = p.g, b = p.b;
                            block[0][y * 8 + x] = 0.299f * r + 0.587f * g + 0.114f * b - 128f;
                            block[1][y * 8 + x] = -0.168736f * r - 0.331264f * g + 0.5f * b;
                            block[2][y * 8 + x] = 0.5f * r - 0.418688f * g - 0.081312f * b;
                        }
                    }
                    for (int c = 0; c < 3; c++)
                    {
                        ForwardDct(block[c], coefficients);
                        var quantised = new int[64];
                        for (int i = 0; i < 64; i++) quantised[i] = (int)Math.Round(coefficients[zz[i]] / q);
                        int diff = quantised[0] - prevDc[c];
                        prevDc[c] = quantised[0];
                        int cat = Category(diff);
                        bits.Write(cat, 4);
                        if (cat > 0) bits.Write(diff < 0 ? diff - 1 + (1 << cat) : diff, cat);
                        int zeros = 0;
                        for (int i = 1; i < 64; i++)
                        {
                            int v = quantised[i];
                            if (v == 0) { zeros++; continue; }
                            while (zeros >= 16) { bits.Write(acCode[0xF0], 8); zeros -= 16; }
                            int size = Math.Min(Category(v), 10);
                            if (v > 1023) v = 1023;
                            if (v < -1023) v = -1023;
                            bits.Write(acCode[(zeros << 4) | size], 8);
                            bits.Write(v < 0 ? v - 1 + (1 << size) : v, size);
                            zeros = 0;
                        }
                        if (zeros > 0) bits.Write(acCode[0x00], 8);
                    }
                }
            }
            bits.Flush();
            Write(o, 0xFF, 0xD9);
            return o.ToArray();
        }

        private static int Category(int v)
        {
            v = Math.Abs(v);
            int n = 0;
            while (v > 0) { n++; v >>= 1; }
            return n;
        }

        private static float[] cosTable;

        private static void ForwardDct(float[] input, float[] output)
        {
            if (cosTable == null)
            {
                var t = new float[64];
                for (int x = 0; x < 8; x++)
                    for (int u = 0; u < 8; u++) t[x * 8 + u] = (float)Math.Cos((2 * x + 1) * u * Math.PI / 16);
                cosTable = t;
            }
            var temp = new float[64];
            for (int y = 0; y < 8; y++)
                for (int u = 0; u < 8; u++)
                {
                    float sum = 0;
                    for (int x = 0; x < 8; x++) sum += input[y * 8 + x] * cosTable[x * 8 + u];
                    temp[y * 8 + u] = sum * (u == 0 ? (float)Math.Sqrt(0.5) : 1f) * 0.5f;
                }
            for (int u = 0; u < 8; u++)
                for (int v = 0; v < 8; v++)
                {
                    float sum = 0;
                    for (int y = 0; y < 8; y++) sum += temp[y * 8 + u] * cosTable[y * 8 + v];
                    output[v * 8 + u] = sum * (v == 0 ? (float)Math.Sqrt(0.5) : 1f) * 0.5f;
                }
        }

        private static void Write(Stream s, params int[] bytes) { foreach (int b in bytes) s.WriteByte((byte)b); }

        // Entropy-coded bits, most significant first, with 0xFF bytes stuffed by a zero.
        private sealed class BitWriter
        {
            private readonly Stream stream;
            private int buffer;
            private int count;

            public BitWriter(Stream s) { stream = s; }

            public void Write(int value, int length)
            {
                for (int i = length - 1; i >= 0; i--)
                {
                    buffer = (buffer << 1) | ((value >> i) & 1);
                    if (++count == 8) Emit();
                }
            }

            private void Emit()
            {
                stream.WriteByte((byte)buffer);
                if (buffer == 0xFF) stream.WriteByte(0);
                buffer = 0;
                count = 0;
            }

            public void Flush()
            {
                while (count != 0) Write(1, 1);
            }
        }
    }
}
