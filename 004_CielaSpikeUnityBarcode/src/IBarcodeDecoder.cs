/*
 * Decoding contract accepting a texture or raw Color32 pixels with their width and height.
 */
using UnityEngine;

namespace CielaSpike.Unity.Barcode
{
    public interface IBarcodeDecoder
    {
        DecodeOptions Options { get; set; }

        DecodeResult Decode(Texture2D texture);
        DecodeResult Decode(Color32[] pixels, int width, int height);
    }
}
