/*
 * Adapts a ZXing BarcodeReader to IBarcodeDecoder. The Options setter installs the wrapped ZXing
 * options on the reader. Each Decode copies AutoRotate and TryInverted onto the reader, runs it on
 * Unity pixels and wraps the outcome in a DecodeResult.
 */
using ZX = ZXing;
using ZXing;

namespace CielaSpike.Unity.Barcode
{
    internal class DecoderWrapper : IBarcodeDecoder
    {
        ZX.BarcodeReader _innerDecoder;

        DecodeOptions _options;

        public DecodeOptions Options
        {
            get { return _options; }
            // Assigning null clears the reader's options and then wraps whatever the reader's
            // Options holds, so the getter never returns null. That wrapper starts with AutoRotate
            // and TryInverted false.
            set
            {
                _options = value;

                if (_options == null)
                {
                    _innerDecoder.Options = null;
                }
                else
                {
                    _innerDecoder.Options = _options.GetInnerOptions();
                }

                if (_options == null)
                {
                    _options = new DecodeOptions(_innerDecoder.Options);
                }
            }
        }

        public DecoderWrapper(ZX.BarcodeReader decoder, DecodeOptions options)
        {
            _innerDecoder = decoder;
            Options = options;
        }

        public DecodeResult Decode(UnityEngine.Texture2D texture)
        {
            return Decode(texture.GetPixels32(), texture.width, texture.height);
        }

        public DecodeResult Decode(UnityEngine.Color32[] pixels, int width, int height)
        {
            if (this.Options != null)
            {
                _innerDecoder.AutoRotate = this.Options.AutoRotate;
                _innerDecoder.TryInverted = this.Options.TryInverted;
            }

            var innerResult = _innerDecoder.Decode(pixels, width, height);
            return new DecodeResult(innerResult);
        }
    }
}
