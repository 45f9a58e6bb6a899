/*
 * Decoder settings and results that hide ZXing types behind the library's own enums. DecodeOptions
 * forwards most properties to one ZXing DecodingOptions object, which DecoderWrapper installs on
 * its reader. AutoRotate and TryInverted are kept only here and are copied to the reader on each
 * decode. DecodeResult copies a ZXing Result, or records failure when given null, and translates
 * MetadataType keys to ZXing's ResultMetadataType for lookup.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using ZX = ZXing;
using ZXing;

namespace CielaSpike.Unity.Barcode
{
    [Serializable]
    public class DecodeOptions
    {
        ZX.Common.DecodingOptions _options;
        ICollection<BarcodeType> _types;

        /// <summary>
        /// Kept locally, not in the inner options; DecoderWrapper.Decode pushes these two onto the
        /// reader before each decode.
        /// </summary>
        public bool AutoRotate { get; set; }
        public bool TryInverted { get; set; }
        public bool TryHarder
        {
            get { return _options.TryHarder; }
            set { _options.TryHarder = value;  }
        }
        public bool PureBarcode
        {
            get { return _options.PureBarcode; }
            set { _options.PureBarcode = value; }
        }
        public string CharacterSet
        {
            get { return _options.CharacterSet; }
            set { _options.CharacterSet = value; }
        }
        /// <summary>
        /// The setter converts the collection to an array once, so later edits to the same
        /// collection do not reach the inner options until it is assigned again.
        /// </summary>
        public ICollection<BarcodeType> PossibleTypes
        {
            get { return _types; }
            set
            {
                _types = value;
                _options.PossibleFormats = CastPossibleTypes(_types);
            }
        }

        /// <summary>
        /// Only this constructor turns AutoRotate and TryInverted on; options built by the internal
        /// constructor start with both false.
        /// </summary>
        public DecodeOptions()
        {
            _options = new ZX.Common.DecodingOptions();
            AutoRotate = true;
            TryInverted = true;
        }

        internal DecodeOptions(ZX.Common.DecodingOptions innerOptions)
        {
            _options = innerOptions;
        }

        internal ZX.Common.DecodingOptions GetInnerOptions()
        {
            return _options;
        }

        /// <summary>
        /// Converts by numeric cast, so each BarcodeType becomes the ZXing format with the same
        /// underlying value. Null gives null, and an empty collection gives an empty array.
        /// </summary>
        private ZX.BarcodeFormat[] CastPossibleTypes(ICollection<BarcodeType> types)
        {
            if (types == null) return null;

            var array = new ZX.BarcodeFormat[types.Count];
            var index = 0;
            foreach (BarcodeType f in types) {
                array[index++] = (ZX.BarcodeFormat)f;
            }

            return array;
        }
    }

    public class DecodeResult
    {
        /// <summary>
        /// Shared failure value: Success is false and every other property keeps its default.
        /// </summary>
        public static readonly DecodeResult None = new DecodeResult(null);

        IDictionary<ResultMetadataType, object> _metadatas;

        public bool Success { get; private set; }
        public byte[] RawBytes { get; private set; }
        public string Text { get; private set; }
        public BarcodeType BarcodeType { get; private set; }

        internal DecodeResult(ZX.Result innerResult)
        {
            Success = (innerResult != null);
            if (Success) {
                RawBytes = innerResult.RawBytes;
                Text = innerResult.Text;
                BarcodeType = (BarcodeType)innerResult.BarcodeFormat;

                _metadatas = innerResult.ResultMetadata;
            }
        }

        /// <summary>
        /// Returns false, with metadata null, when the result carries no metadata, when the key is
        /// absent, or when its stored value is null.
        /// </summary>
        public bool TryGetMetadata(MetadataType metadataType, out object metadata)
        {
            metadata = null;
            if (_metadatas == null) return false;

            var innerMType = GetInnerMetadataType(metadataType);
            var found = _metadatas.TryGetValue(innerMType, out metadata);
            return (found && metadata != null);
        }

        /// <summary>
        /// One case per listed MetadataType member; any other value, such as an integer cast to the
        /// enum, throws ArgumentException.
        /// </summary>
        private ResultMetadataType GetInnerMetadataType(MetadataType metadataType)
        {
            switch(metadataType)
            {
                case MetadataType.Orientation:
                    return ResultMetadataType.ORIENTATION;
                case MetadataType.ByteSegments:
                    return ResultMetadataType.BYTE_SEGMENTS;
                case MetadataType.ErrorCorrectionLevel:
                    return ResultMetadataType.ERROR_CORRECTION_LEVEL;
                case MetadataType.IssueNumber:
                    return ResultMetadataType.ISSUE_NUMBER;
                case MetadataType.SuggestedPrice:
                    return ResultMetadataType.SUGGESTED_PRICE;
                case MetadataType.PossibleCountry:
                    return ResultMetadataType.POSSIBLE_COUNTRY;
                case MetadataType.UpcEanExtension:
                    return ResultMetadataType.UPC_EAN_EXTENSION;
                case MetadataType.StructuredAppendSequence:
                    return ResultMetadataType.STRUCTURED_APPEND_SEQUENCE;
                case MetadataType.StructuredAppendParity:
                    return ResultMetadataType.STRUCTURED_APPEND_PARITY;
                case MetadataType.Pdf417ExtraMetadata:
                    return ResultMetadataType.PDF417_EXTRA_METADATA;
                case MetadataType.Other:
                    return ResultMetadataType.OTHER;
                default:
                    throw new ArgumentException("Unknown metadata type: " + metadataType);
            }
        }
    }
}
