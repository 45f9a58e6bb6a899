/*
 * Adapts a ZXing BarcodeWriter to IBarcodeEncoder. The Options setter installs the wrapped ZXing
 * options on the writer and replaces null with a wrapper around whatever the writer then holds.
 * BarcodeType reads and writes the writer's format by numeric cast.
 */
using System;
using UnityEngine;

using ZX = ZXing;

namespace CielaSpike.Unity.Barcode
{
    internal class EncoderWrapper : IBarcodeEncoder
    {
        ZX.BarcodeWriter _innerEncoder;

        EncodeOptions _options;

        public EncodeOptions Options
        {
            get { return _options; }
            set
            {
                _options = value;

                if (_options == null)
                {
                    _innerEncoder.Options = null;
                }
                else
                {
                    _innerEncoder.Options = _options.GetInnerOptions();
                }

                if (_options == null)
                {
                    _options = new EncodeOptions(_innerEncoder.Options);
                }
            }
        }

        public BarcodeType BarcodeType
        {
            get { return (BarcodeType)_innerEncoder.Format; }
            set { _innerEncoder.Format = (ZX.BarcodeFormat)value; }
        }

        public EncoderWrapper(ZX.BarcodeWriter innerEncoder, BarcodeType codeType, EncodeOptions options)
        {
            _innerEncoder = innerEncoder;
            Options = options;

            this.BarcodeType = codeType;
        }

        /// <summary>
        /// Swaps in the given size for this one encode and then restores the old one; since
        /// Encode(content) catches exceptions, the restore always runs.
        /// </summary>
        public EncodeResult Encode(string content, int width, int height)
        {
            int tmpWidth = Options.Width, tmpHeight = Options.Height;
            Options.Width = width; Options.Height = height;
            var result = Encode(content);
            Options.Width = tmpWidth; Options.Height = tmpHeight;
            return result;
        }

        /// <summary>
        /// Any exception from the writer becomes a failed EncodeResult carrying the exception's
        /// message instead of propagating.
        /// </summary>
        public EncodeResult Encode(string content)
        {
            try
            {
                var innerResult = _innerEncoder.Encode(content);
                return new EncodeResult(innerResult, _innerEncoder.Format);
            }
            catch (Exception ex)
            {
                return new EncodeResult(ex.Message);
            }
        }
    }
}
