/*
 * Fills every pixel of a texture with one color through SetPixel, then calls Apply once so the
 * change is uploaded to the GPU.
 */
using UnityEngine;

namespace VLCTexture.Extensions
{
    public static class UnityTextureExtension
    {
        public static void ClearWithColor(this Texture2D texture, Color color)
        {
            for (int x = 0; x < texture.width; x++)
            {
                for (int y = 0; y < texture.height; y++)
                {
                    texture.SetPixel(x, y, color);
                }
            }

            texture.Apply();
        }
    }
}
