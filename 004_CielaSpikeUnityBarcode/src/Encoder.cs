/*
 * Encoder contract and its result type. EncodeResult holds either a BitMatrix wrapped as DotMatrix
 * or an error message, and renders on demand. GetPixels turns the matrix into Color32 pixels once
 * and caches them, and GetTexture builds a texture from those pixels once and caches it too.
 */
using UnityEngine;

using ZX = ZXing;

namespace CielaSpike.Unity.Barcode
{
    public interface IBarcodeEncoder
    {
        BarcodeType BarcodeType { get; set; }
        EncodeOptions Options { get; set; }

        EncodeResult Encode(string content, int width, int height);
        EncodeResult Encode(string content);
    }

    public class EncodeResult
    {
        ZX.BarcodeFormat _codeType;

        Color32[] _pixels;
        Texture2D _texture;

        public bool Success { get; private set; }
        public DotMatrix Dots { get; private set; }

        public string ErrorMessage { get; private set; }

        internal EncodeResult(ZX.Common.BitMatrix matrix, ZX.BarcodeFormat codeType)
        {
            Success = (matrix != null);
            if (Success)
            {
                Dots = new DotMatrix(matrix);
                ErrorMessage = string.Empty;
            }
        }

        internal EncodeResult(string errorMessage)
        {
            Success = false;
            ErrorMessage = errorMessage;
        }

        /// <summary>
        /// Cached after the first call, so edits made through Dots afterwards do not appear in the
        /// returned pixels or texture.
        /// </summary>
        public Color32[] GetPixels()
        {
            if (!Success) {
                return null;
            }

            if (_pixels != null) {
                return _pixels;
            }

            var renderer = new ZX.Color32Renderer();
            _pixels = renderer.Render(this.Dots.GetInnerMatrix(), _codeType, null);

            return _pixels;
        }

        public Texture2D GetTexture()
        {
            if (!Success) {
                return null;
            }

            if (_texture != null) {
                return _texture;
            }

            var pixels = this.GetPixels();

            // Sized from the matrix; point filtering keeps module edges sharp when scaled, and
            // Apply uploads the pixels.
            _texture = new Texture2D(this.Dots.Width, this.Dots.Height);
            _texture.SetPixels32(pixels);
            _texture.filterMode = FilterMode.Point;
            _texture.Apply();

            return _texture;
        }
    }
}
