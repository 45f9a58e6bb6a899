// Stand-in for the UniGif Unity asset (GIF decoder): decodes every frame of a GIF with StbImageSharp
// into Texture2Ds (full canvas per frame, bottom row first as Unity stores textures).
using System;
using System.Collections.Generic;
using System.IO;
using StbImageSharp;
using UnityEngine;

public static class UniGif
{
    /// <summary>One decoded frame and how long it stays on screen.</summary>
    public class GifTexture
    {
        public Texture2D m_texture2d;
        public float m_delaySec;

        public GifTexture(Texture2D texture2d, float delaySec)
        {
            m_texture2d = texture2d;
            m_delaySec = delaySec;
        }
    }

    /// <summary>
    /// Decodes all frames; width and height get the canvas size. Returns an empty list when the
    /// bytes are not a readable GIF. collapsePixels is accepted for the asset's signature.
    /// </summary>
    public static List<GifTexture> GetTextureList(byte[] bytes, ref int width, ref int height, ref int collapsePixels,
        FilterMode filterMode = FilterMode.Bilinear, TextureWrapMode wrapMode = TextureWrapMode.Clamp, bool debugLog = false)
    {
        if (bytes == null || bytes.Length < 6 || bytes[0] != 'G' || bytes[1] != 'I' || bytes[2] != 'F')
        {
            if (debugLog) Debug.LogError("UniGif: not a GIF");
            return new List<GifTexture>();
        }

        var list = new List<GifTexture>();
        try
        {
            using (var stream = new MemoryStream(bytes))
            {
                foreach (AnimatedFrameResult frame in ImageResult.AnimatedGifFramesFromStream(stream, ColorComponents.RedGreenBlueAlpha))
                {
                    int w = frame.Width, h = frame.Height;
                    width = w;
                    height = h;
                    var pixels = new Color32[w * h];
                    byte[] d = frame.Data;
                    for (int y = 0; y < h; y++)
                    {
                        int src = y * w * 4;
                        int dst = (h - 1 - y) * w;
                        for (int x = 0; x < w; x++, src += 4)
                            pixels[dst + x] = new Color32(d[src], d[src + 1], d[src + 2], d[src + 3]);
                    }
                    var tex = new Texture2D(w, h, TextureFormat.ARGB32, false);
                    tex.name = "GIF frame " + (list.Count + 1);
                    tex.filterMode = filterMode;
                    tex.wrapMode = wrapMode;
                    tex.SetPixels32(pixels);
                    tex.Apply();
                    // Like browsers, a delay under 20 ms is shown for 100 ms.
                    float delay = frame.DelayInMs < 20 ? 0.1f : frame.DelayInMs / 1000f;
                    list.Add(new GifTexture(tex, delay));
                }
            }
        }
        catch (Exception e)
        {
            if (debugLog) Debug.LogError("UniGif: " + e.Message);
        }
        if (debugLog) Debug.Log("UniGif: " + list.Count + " frames, " + width + "x" + height);
        return list;
    }
}
