// Stand-in for the Unity-only part of the ZXing barcode library (its Unity build reads and writes Color32 pixels);
// everything else comes from ZXing.Net (NuGet). Unity pixel arrays hold the bottom row first.
using UnityEngine;

namespace ZXing
{
    public static class Color32Decoding
    {
        /// <summary>Decodes a barcode from Unity pixels; null when none is found.</summary>
        public static Result Decode(this BarcodeReader reader, Color32[] pixels, int width, int height)
        {
            var rgba = new byte[width * height * 4];
            for (int y = 0; y < height; y++)
                for (int x = 0; x < width; x++)
                {
                    Color32 c = pixels[(height - 1 - y) * width + x];
                    int i = (y * width + x) * 4;
                    rgba[i] = c.r; rgba[i + 1] = c.g; rgba[i + 2] = c.b; rgba[i + 3] = c.a;
                }
            return reader.Decode(rgba, width, height, RGBLuminanceSource.BitmapFormat.RGBA32);
        }
    }

    /// <summary>Renders a module matrix to Unity pixels, one pixel per module (dark = Foreground).</summary>
    public class Color32Renderer
    {
        public Color32 Foreground = new Color32(0, 0, 0, 255);
        public Color32 Background = new Color32(255, 255, 255, 255);

        public Color32[] Render(Common.BitMatrix matrix, BarcodeFormat format, string content)
        {
            int w = matrix.Width, h = matrix.Height;
            var pixels = new Color32[w * h];
            for (int y = 0; y < h; y++)
                for (int x = 0; x < w; x++)
                    pixels[(h - 1 - y) * w + x] = matrix[x, y] ? Foreground : Background;
            return pixels;
        }
    }
}
