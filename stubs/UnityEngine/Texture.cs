// Stand-in for the Unity engine (not the real engine): Texture, Texture2D (pixels kept in memory, PNG/JPEG decoded with StbImageSharp), RenderTexture.
using System;
using System.IO;
using System.IO.Compression;
using System.Runtime.InteropServices;
using StbImageSharp;

namespace UnityEngine
{
    public enum TextureFormat
    {
        Alpha8 = 1, ARGB4444 = 2, RGB24 = 3, RGBA32 = 4, ARGB32 = 5, RGB565 = 7, R16 = 9, DXT1 = 10, DXT5 = 12,
        RGBA4444 = 13, BGRA32 = 14, RHalf = 15, RGHalf = 16, RGBAHalf = 17, RFloat = 18, RGFloat = 19, RGBAFloat = 20,
        YUY2 = 21, ETC_RGB4 = 34, ETC2_RGBA8 = 47,
    }

    public enum RenderTextureFormat
    {
        ARGB32 = 0, Depth = 1, ARGBHalf = 2, Shadowmap = 3, RGB565 = 4, ARGB4444 = 5, ARGB1555 = 6, Default = 7,
        ARGB2101010 = 8, DefaultHDR = 9, ARGBFloat = 11, RGFloat = 12, RGHalf = 13, RFloat = 14, RHalf = 15, R8 = 16,
        ARGBInt = 17, RGInt = 18, RInt = 19, BGRA32 = 20,
    }

    public class Texture : Object
    {
        internal int m_width, m_height;

        public Texture() { }

        public virtual int width { get => m_width; set => m_width = value; }
        public virtual int height { get => m_height; set => m_height = value; }
        public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
        public TextureWrapMode wrapMode { get; set; } = TextureWrapMode.Repeat;
        public int anisoLevel { get; set; } = 1;
        public float mipMapBias { get; set; }

        /// <summary>There is no graphics device: always IntPtr.Zero.</summary>
        public IntPtr GetNativeTexturePtr() => IntPtr.Zero;
    }

    /// <summary>Pixels are Color32, row 0 at the bottom as in Unity. Created lazily (a new texture reads as transparent black).</summary>
    public class Texture2D : Texture
    {
        private Color32[] m_pixels;
        private TextureFormat m_format;

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
        public Texture2D(int width, int height, TextureFormat format, bool mipmap) : this(width, height, format, mipmap, false) { }

        public Texture2D(int width, int height, TextureFormat format, bool mipmap, bool linear)
        {
            m_width = Math.Max(0, width);
            m_height = Math.Max(0, height);
            m_format = format;
        }

        public TextureFormat format => m_format;

        private Color32[] Pixels => m_pixels ?? (m_pixels = new Color32[m_width * m_height]);

        private static Texture2D s_white, s_black;
        public static Texture2D whiteTexture => s_white ?? (s_white = Filled("white", new Color32(255, 255, 255, 255)));
        public static Texture2D blackTexture => s_black ?? (s_black = Filled("black", new Color32(0, 0, 0, 255)));

        private static Texture2D Filled(string name, Color32 c)
        {
            var t = new Texture2D(4, 4) { name = name };
            for (int i = 0; i < 16; i++) t.Pixels[i] = c;
            return t;
        }

        private int Index(int x, int y)
        {
            x = Math.Min(Math.Max(x, 0), m_width - 1);
            y = Math.Min(Math.Max(y, 0), m_height - 1);
            return y * m_width + x;
        }

        public void SetPixel(int x, int y, Color color) { if (m_width > 0 && m_height > 0) Pixels[Index(x, y)] = color; }
        public Color GetPixel(int x, int y) => m_width > 0 && m_height > 0 ? (Color)Pixels[Index(x, y)] : new Color(0, 0, 0, 0);

        public Color[] GetPixels() => Array.ConvertAll(Pixels, c => (Color)c);
        public Color32[] GetPixels32() => (Color32[])Pixels.Clone();

        public void SetPixels(Color[] colors)
        {
            Color32[] p = Pixels;
            for (int i = 0; i < p.Length && i < colors.Length; i++) p[i] = colors[i];
        }

        public void SetPixels32(Color32[] colors) => Array.Copy(colors, Pixels, Math.Min(colors.Length, Pixels.Length));

        public void Apply() { }
        public void Apply(bool updateMipmaps) { }
        public void Apply(bool updateMipmaps, bool makeNoLongerReadable) { }
        public void Compress(bool highQuality) { }

        /// <summary>There is no frame buffer to read: the pixels are left as they are.</summary>
        public void ReadPixels(Rect source, int destX, int destY) { }
        public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps) { }

        public bool Resize(int width, int height)
        {
            m_width = Math.Max(0, width);
            m_height = Math.Max(0, height);
            m_pixels = null;
            return true;
        }

        public bool Resize(int width, int height, TextureFormat format, bool hasMipMap)
        {
            m_format = format;
            return Resize(width, height);
        }

        /// <summary>Decodes PNG/JPEG/BMP/TGA/GIF bytes (StbImageSharp); the texture takes the image size. False when it cannot be decoded.</summary>
        public bool LoadImage(byte[] data) => LoadImage(data, false);

        public bool LoadImage(byte[] data, bool markNonReadable)
        {
            if (data == null || data.Length == 0) return false;
            ImageResult img;
            try { img = ImageResult.FromMemory(data, ColorComponents.RedGreenBlueAlpha); }
            catch (Exception) { return false; }
            if (img == null || img.Data == null) return false;
            m_width = img.Width;
            m_height = img.Height;
            var px = new Color32[m_width * m_height];
            byte[] d = img.Data;
            for (int y = 0; y < m_height; y++)
            {
                int src = (m_height - 1 - y) * m_width * 4, dst = y * m_width;   // top row of the file becomes the last row
                for (int x = 0; x < m_width; x++, src += 4)
                    px[dst + x] = new Color32(d[src], d[src + 1], d[src + 2], d[src + 3]);
            }
            m_pixels = px;
            if (m_format != TextureFormat.RGB24 && m_format != TextureFormat.RGBA32 && m_format != TextureFormat.ARGB32)
                m_format = TextureFormat.RGBA32;
            return true;
        }

        public void UpdateExternalTexture(IntPtr nativeTex) { }

        private int BytesPerPixel =>
            m_format == TextureFormat.Alpha8 ? 1 : m_format == TextureFormat.RGB24 ? 3
            : m_format == TextureFormat.RGB565 || m_format == TextureFormat.ARGB4444 || m_format == TextureFormat.RGBA4444 || m_format == TextureFormat.R16 ? 2 : 4;

        /// <summary>The pixels in the texture's format (Alpha8, RGB24, RGBA32, ARGB32, BGRA32; other formats as RGBA32 bytes cut to size).</summary>
        public byte[] GetRawTextureData()
        {
            int bpp = BytesPerPixel;
            Color32[] p = Pixels;
            var raw = new byte[p.Length * bpp];
            for (int i = 0; i < p.Length; i++)
            {
                Color32 c = p[i];
                byte[] v = m_format == TextureFormat.Alpha8 ? new[] { c.a }
                    : m_format == TextureFormat.ARGB32 ? new[] { c.a, c.r, c.g, c.b }
                    : m_format == TextureFormat.BGRA32 ? new[] { c.b, c.g, c.r, c.a }
                    : new[] { c.r, c.g, c.b, c.a };
                Array.Copy(v, 0, raw, i * bpp, Math.Min(bpp, v.Length));
            }
            return raw;
        }

        public void LoadRawTextureData(byte[] data)
        {
            int bpp = BytesPerPixel;
            Color32[] p = Pixels;
            for (int i = 0; i < p.Length && (i + 1) * bpp <= data.Length; i++)
            {
                int o = i * bpp;
                switch (m_format)
                {
                    case TextureFormat.Alpha8: p[i] = new Color32(255, 255, 255, data[o]); break;
                    case TextureFormat.RGB24: p[i] = new Color32(data[o], data[o + 1], data[o + 2], 255); break;
                    case TextureFormat.ARGB32: p[i] = new Color32(data[o + 1], data[o + 2], data[o + 3], data[o]); break;
                    case TextureFormat.BGRA32: p[i] = new Color32(data[o + 2], data[o + 1], data[o], data[o + 3]); break;
                    default: p[i] = bpp == 4 ? new Color32(data[o], data[o + 1], data[o + 2], data[o + 3]) : new Color32(0, 0, 0, 255); break;
                }
            }
        }

        public void LoadRawTextureData(IntPtr data, int size)
        {
            var bytes = new byte[size];
            Marshal.Copy(data, bytes, 0, size);
            LoadRawTextureData(bytes);
        }

        /// <summary>A real PNG (8-bit RGBA, zlib via DeflateStream) of the current pixels.</summary>
        public byte[] EncodeToPNG()
        {
            Color32[] p = Pixels;
            var raw = new byte[m_height * (1 + m_width * 4)];
            int o = 0;
            for (int y = m_height - 1; y >= 0; y--)
            {
                raw[o++] = 0;   // filter: none
                for (int x = 0; x < m_width; x++)
                {
                    Color32 c = p[y * m_width + x];
                    raw[o++] = c.r; raw[o++] = c.g; raw[o++] = c.b; raw[o++] = c.a;
                }
            }
            var z = new MemoryStream();
            z.WriteByte(0x78); z.WriteByte(0x9C);
            using (var ds = new DeflateStream(z, CompressionLevel.Optimal, true)) ds.Write(raw, 0, raw.Length);
            uint a = 1, b = 0;
            foreach (byte v in raw) { a = (a + v) % 65521; b = (b + a) % 65521; }
            WriteBE(z, (b << 16) | a);

            var png = new MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
            var ihdr = new MemoryStream();
            WriteBE(ihdr, (uint)m_width); WriteBE(ihdr, (uint)m_height);
            ihdr.Write(new byte[] { 8, 6, 0, 0, 0 }, 0, 5);
            WriteChunk(png, "IHDR", ihdr.ToArray());
            WriteChunk(png, "IDAT", z.ToArray());
            WriteChunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        private static void WriteBE(Stream s, uint v)
        {
            s.WriteByte((byte)(v >> 24)); s.WriteByte((byte)(v >> 16)); s.WriteByte((byte)(v >> 8)); s.WriteByte((byte)v);
        }

        private static uint[] s_crcTable;

        private static void WriteChunk(Stream s, string type, byte[] data)
        {
            if (s_crcTable == null)
            {
                var t = new uint[256];
                for (uint n = 0; n < 256; n++)
                {
                    uint c = n;
                    for (int k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
                    t[n] = c;
                }
                s_crcTable = t;
            }
            byte[] head = System.Text.Encoding.ASCII.GetBytes(type);
            WriteBE(s, (uint)data.Length);
            s.Write(head, 0, 4);
            s.Write(data, 0, data.Length);
            uint crc = 0xFFFFFFFFu;
            foreach (byte v in head) crc = s_crcTable[(crc ^ v) & 0xFF] ^ (crc >> 8);
            foreach (byte v in data) crc = s_crcTable[(crc ^ v) & 0xFF] ^ (crc >> 8);
            WriteBE(s, crc ^ 0xFFFFFFFFu);
        }
    }

    /// <summary>Size and settings only; nothing is rendered into it.</summary>
    public class RenderTexture : Texture
    {
        private bool m_created;

        public RenderTexture(int width, int height, int depth) : this(width, height, depth, RenderTextureFormat.Default) { }

        public RenderTexture(int width, int height, int depth, RenderTextureFormat format)
        {
            m_width = width;
            m_height = height;
            this.depth = depth;
            this.format = format;
        }

        public static RenderTexture active { get; set; }

        public int depth { get; set; }
        public RenderTextureFormat format { get; set; }
        public int antiAliasing { get; set; } = 1;

        public bool Create() { m_created = true; return true; }
        public void Release() { m_created = false; }
        public bool IsCreated() => m_created;
        public void DiscardContents() { }
    }
}
