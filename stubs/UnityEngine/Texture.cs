// Stand-in for the Unity engine (not the real engine): Texture, Texture2D (pixels kept in memory, PNG/JPEG decoded with StbImageSharp, PNG encoded with StbImageWriteSharp), RenderTexture.
using System;
using System.IO;
using StbImageSharp;

namespace UnityEngine
{
    public enum TextureFormat
    {
        Alpha8 = 1, ARGB4444 = 2, RGB24 = 3, RGBA32 = 4, ARGB32 = 5, RGB565 = 7, R16 = 9, DXT1 = 10, DXT5 = 12,
        RGBA4444 = 13, BGRA32 = 14, RHalf = 15, RGHalf = 16, RGBAHalf = 17, RFloat = 18, RGFloat = 19, RGBAFloat = 20,
        YUY2 = 21, ETC_RGB4 = 34, ETC2_RGBA8 = 47,
    }

    public class Texture : Object
    {
        internal int m_width, m_height;

        public Texture() { }

        public virtual int width { get => m_width; set => m_width = value; }
        public virtual int height { get => m_height; set => m_height = value; }
        public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
        public TextureWrapMode wrapMode { get; set; } = TextureWrapMode.Repeat;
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

        private static Texture2D s_white;
        public static Texture2D whiteTexture => s_white ?? (s_white = Filled("white", new Color32(255, 255, 255, 255)));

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

        public Color[] GetPixels() => Array.ConvertAll(Pixels, c => (Color)c);
        public Color32[] GetPixels32() => (Color32[])Pixels.Clone();

        public void SetPixels(Color[] colors)
        {
            Color32[] p = Pixels;
            for (int i = 0; i < p.Length && i < colors.Length; i++) p[i] = colors[i];
        }

        public void SetPixels32(Color32[] colors) => Array.Copy(colors, Pixels, Math.Min(colors.Length, Pixels.Length));

        public void Apply() { }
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

        /// <summary>Decodes PNG/JPEG/BMP/TGA/GIF bytes (StbImageSharp); the texture takes the image size. False when it cannot be decoded.</summary>
        public bool LoadImage(byte[] data)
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

        internal int BytesPerPixel =>
            m_format == TextureFormat.Alpha8 ? 1 : m_format == TextureFormat.RGB24 ? 3
            : m_format == TextureFormat.RGB565 || m_format == TextureFormat.ARGB4444 || m_format == TextureFormat.RGBA4444 || m_format == TextureFormat.R16 ? 2 : 4;

        /// <summary>The pixels in the texture's format (Alpha8, RGB24, RGBA32, ARGB32, BGRA32; other formats as RGBA32 bytes cut to size).</summary>
        public byte[] GetRawTextureData()
        {
            int bpp = BytesPerPixel;
            Color32[] p = Pixels;
            var raw = new byte[p.Length * bpp];
            for (int i = 0, o = 0; i < p.Length; i++, o += bpp)
            {
                Color32 c = p[i];
                if (m_format == TextureFormat.Alpha8) raw[o] = c.a;
                else if (m_format == TextureFormat.ARGB32) { raw[o] = c.a; raw[o + 1] = c.r; raw[o + 2] = c.g; raw[o + 3] = c.b; }
                else if (m_format == TextureFormat.BGRA32) { raw[o] = c.b; raw[o + 1] = c.g; raw[o + 2] = c.r; raw[o + 3] = c.a; }
                else { raw[o] = c.r; raw[o + 1] = c.g; if (bpp > 2) raw[o + 2] = c.b; if (bpp > 3) raw[o + 3] = c.a; }   // RGBA cut to bpp
            }
            return raw;
        }

        /// <summary>A real PNG (8-bit RGBA, StbImageWriteSharp) of the current pixels.</summary>
        public byte[] EncodeToPNG()
        {
            Color32[] p = Pixels;
            var rgba = new byte[m_width * m_height * 4];
            int o = 0;
            for (int y = m_height - 1; y >= 0; y--)   // the last row is the top of the image
                for (int x = 0; x < m_width; x++)
                {
                    Color32 c = p[y * m_width + x];
                    rgba[o++] = c.r; rgba[o++] = c.g; rgba[o++] = c.b; rgba[o++] = c.a;
                }
            var png = new MemoryStream();
            new StbImageWriteSharp.ImageWriter().WritePng(rgba, m_width, m_height, StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, png);
            return png.ToArray();
        }
    }

    /// <summary>Size and settings only; nothing is rendered into it.</summary>
    public class RenderTexture : Texture
    {
        public RenderTexture(int width, int height, int depth)
        {
            m_width = width;
            m_height = height;
        }

        public static RenderTexture active { get; set; }

        public int antiAliasing { get; set; } = 1;

        public void Release() { }
    }
}
