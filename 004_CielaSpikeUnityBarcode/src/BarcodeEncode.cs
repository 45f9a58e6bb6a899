/*
 * Encoder settings that wrap ZXing encoding-option objects. The base EncodeOptions holds one ZXing
 * EncodingOptions and forwards size and margin to it. Each format subclass passes null to the base
 * constructor, builds its own ZXing subtype, and hands that same object to SetInnerOptions, so
 * base and subclass properties edit one shared object. EncoderWrapper later installs that object
 * on its writer. Enum-valued properties translate between the library's enums and ZXing's, falling
 * back to a default member for unmatched values.
 */
using System;

using ZX = ZXing;
using DataMatrixSymbolShape = ZXing.Datamatrix.Encoder.SymbolShapeHint;
using Scale = ZXing.Dimension;
using Pdf417Dimensions = ZXing.PDF417.Internal.Dimensions;

namespace CielaSpike.Unity.Barcode
{
    [Serializable]
    public class EncodeOptions
    {
        /// <summary>
        /// In each subclass this points to the same object as the subclass field of the same name:
        /// the one given to SetInnerOptions.
        /// </summary>
        ZX.Common.EncodingOptions _innerOptions;

        public int Height
        {
            get { return _innerOptions.Height; }
            set { _innerOptions.Height = value; }
        }

        /// <summary>
        /// Read and written on the inner options; EncoderWrapper.Encode(content, width, height)
        /// overwrites it for one encode and restores it afterwards.
        /// </summary>
        public int Width
        {
            get { return _innerOptions.Width; }
            set { _innerOptions.Width = value; }
        }

        public int Margin
        {
            get { return _innerOptions.Margin; }
            set { _innerOptions.Margin = value; }
        }

        /// <summary>
        /// Unlike the subclass constructors, this one does not apply the 128 by 128 default.
        /// </summary>
        public EncodeOptions()
        {
            _innerOptions = new ZX.Common.EncodingOptions();
        }

        /// <summary>
        /// Wraps an existing ZXing object without the size default; EncoderWrapper uses this when
        /// it is given null options.
        /// </summary>
        internal EncodeOptions(ZX.Common.EncodingOptions innerOptions)
        {
            _innerOptions = innerOptions;
        }

        /// <summary>
        /// Returns the live object, not a copy, so property changes made through this wrapper after
        /// it is installed on a writer affect later encodes.
        /// </summary>
        internal ZX.Common.EncodingOptions GetInnerOptions()
        {
            return _innerOptions;
        }

        /// <summary>
        /// Fills in 128 by 128 only when both sides are zero. Width 0 and Height 0 become 128 and
        /// 128, while Width 200 with Height 0 is left as is.
        /// </summary>
        internal void SetInnerOptions(ZX.Common.EncodingOptions options)
        {
            _innerOptions = options;
            if (Width == 0 && Height == 0) {
                Width = Height = 128;
            }
        }
    }

    [Serializable]
    public class AztecEncodeOptions : EncodeOptions
    {
        ZX.Aztec.AztecEncodingOptions _innerOptions;

        public int? ErrorCorrection
        {
            get { return _innerOptions.ErrorCorrection; }
            set { _innerOptions.ErrorCorrection = value; }
        }

        public int? Layers
        {
            get { return _innerOptions.Layers; }
            set { _innerOptions.Layers = value; }
        }

        /// <summary>
        /// base(null) leaves the base field empty until SetInnerOptions runs, so base properties
        /// must not be used before that call.
        /// </summary>
        public AztecEncodeOptions()
            : base(null)
        {
            _innerOptions = new ZX.Aztec.AztecEncodingOptions();
            this.SetInnerOptions(_innerOptions);
        }
    }

    [Serializable]
    public class Code128EncodeOptions : EncodeOptions
    {
        ZX.OneD.Code128EncodingOptions _innerOptions;

        public bool ForceCodesetB
        {
            get { return _innerOptions.ForceCodesetB; }
            set { _innerOptions.ForceCodesetB = value; }
        }

        /// <summary>
        /// Same construction order as the other subclasses: create the ZXing subtype first, then
        /// pass it to SetInnerOptions.
        /// </summary>
        public Code128EncodeOptions()
            : base(null)
        {
            _innerOptions = new ZX.OneD.Code128EncodingOptions();
            this.SetInnerOptions(_innerOptions);
        }
    }

    [Serializable]
    public class DataMatrixEncodeOptions : EncodeOptions
    {
        ZX.Datamatrix.DatamatrixEncodingOptions _innerOptions;

        public DataMatrixSymbolShape? SymbolShape
        {
            get { return _innerOptions.SymbolShape; }
            set { _innerOptions.SymbolShape = value; }
        }

        public Scale MinSize
        {
            get { return _innerOptions.MinSize; }
            set { _innerOptions.MinSize = value; }
        }

        public Scale MaxSize
        {
            get { return _innerOptions.MaxSize; }
            set { _innerOptions.MaxSize = value; }
        }

        /// <summary>
        /// When the inner DefaultEncodation is null, the getter reports
        /// default(DataMatrixEncodeMode), the member with value 0. The setter always stores a
        /// number, so once set the value is no longer null. Conversion is by numeric cast in both
        /// directions.
        /// </summary>
        public DataMatrixEncodeMode EncodeMode
        {
            get {
                var mode = default(DataMatrixEncodeMode);
                var innerMode = _innerOptions.DefaultEncodation;
                if (innerMode != null)
                {
                    mode = (DataMatrixEncodeMode)_innerOptions.DefaultEncodation.Value;
                }
                return mode;
            }
            set { _innerOptions.DefaultEncodation = (int)value; }
        }

        public DataMatrixEncodeOptions()
            : base(null)
        {
            _innerOptions = new ZX.Datamatrix.DatamatrixEncodingOptions();
            this.SetInnerOptions(_innerOptions);
        }
    }

    [Serializable]
    public class Pdf417EncodeOptions : EncodeOptions
    {
        ZX.PDF417.PDF417EncodingOptions _innerOptions;

        public bool Compact
        {
            get { return _innerOptions.Compact; }
            set { _innerOptions.Compact = value; }
        }

        /// <summary>
        /// The four modes map one to one; any unmatched value reads or writes as Auto, so an
        /// out-of-range cast such as (Pdf417CompactionType)9 stores AUTO.
        /// </summary>
        public Pdf417CompactionType CompactionType
        {
            get {
                switch(_innerOptions.Compaction)
                {
                    case ZX.PDF417.Internal.Compaction.AUTO:
                        return Pdf417CompactionType.Auto;
                    case ZX.PDF417.Internal.Compaction.TEXT:
                        return Pdf417CompactionType.Text;
                    case ZX.PDF417.Internal.Compaction.BYTE:
                        return Pdf417CompactionType.Byte;
                    case ZX.PDF417.Internal.Compaction.NUMERIC:
                        return Pdf417CompactionType.Numeric;
                    default:
                        return Pdf417CompactionType.Auto;
                }
            }
            set {
                switch(value)
                {
                    case Pdf417CompactionType.Auto:
                        _innerOptions.Compaction = ZX.PDF417.Internal.Compaction.AUTO;
                        break;
                    case Pdf417CompactionType.Text:
                        _innerOptions.Compaction = ZX.PDF417.Internal.Compaction.TEXT;
                        break;
                    case Pdf417CompactionType.Byte:
                        _innerOptions.Compaction = ZX.PDF417.Internal.Compaction.BYTE;
                        break;
                    case Pdf417CompactionType.Numeric:
                        _innerOptions.Compaction = ZX.PDF417.Internal.Compaction.NUMERIC;
                        break;
                    default:
                        _innerOptions.Compaction = ZX.PDF417.Internal.Compaction.AUTO;
                        break;
                }
            }
        }

        public Pdf417Dimensions Dimensions
        {
            get { return _innerOptions.Dimensions; }
            set { _innerOptions.Dimensions = value; }
        }

        public Pdf417EncodeOptions()
            : base(null)
        {
            _innerOptions = new ZX.PDF417.PDF417EncodingOptions();
            this.SetInnerOptions(_innerOptions);
        }
    }

    [Serializable]
    public class QrCodeEncodeOptions : EncodeOptions
    {
        ZX.QrCode.QrCodeEncodingOptions _innerOptions;

        /// <summary>
        /// Levels are reference values compared with ==. The getter returns L, H or Q when one
        /// matches. Anything else, null included, is first overwritten in the inner options with M
        /// and then reported as M, so reading this property can change the options.
        /// </summary>
        public QrCodeErrorCorrectionLevel ECLevel
        {
            get
            {
                if (_innerOptions.ErrorCorrection == ZX.QrCode.Internal.ErrorCorrectionLevel.L) {
                    return QrCodeErrorCorrectionLevel.L;
                } else if (_innerOptions.ErrorCorrection == ZX.QrCode.Internal.ErrorCorrectionLevel.H) {
                    return QrCodeErrorCorrectionLevel.H;
                } else if (_innerOptions.ErrorCorrection == ZX.QrCode.Internal.ErrorCorrectionLevel.Q) {
                    return QrCodeErrorCorrectionLevel.Q;
                } else {
                    if (_innerOptions.ErrorCorrection != ZX.QrCode.Internal.ErrorCorrectionLevel.M) {
                        _innerOptions.ErrorCorrection = ZX.QrCode.Internal.ErrorCorrectionLevel.M;
                    }
                    return QrCodeErrorCorrectionLevel.M;
                }
            }
            // L, Q and H map directly; M and any other value store M.
            set
            {
                switch(value)
                {
                    case QrCodeErrorCorrectionLevel.L:
                        _innerOptions.ErrorCorrection = ZX.QrCode.Internal.ErrorCorrectionLevel.L;
                        break;
                    case QrCodeErrorCorrectionLevel.Q:
                        _innerOptions.ErrorCorrection = ZX.QrCode.Internal.ErrorCorrectionLevel.Q;
                        break;
                    case QrCodeErrorCorrectionLevel.H:
                        _innerOptions.ErrorCorrection = ZX.QrCode.Internal.ErrorCorrectionLevel.H;
                        break;
                    default:
                        _innerOptions.ErrorCorrection = ZX.QrCode.Internal.ErrorCorrectionLevel.M;
                        break;
                }
            }
        }

        public string CharacterSet
        {
            get { return _innerOptions.CharacterSet; }
            set { _innerOptions.CharacterSet = value; }
        }

        public bool DisableECI
        {
            get { return _innerOptions.DisableECI; }
            set { _innerOptions.DisableECI = value; }
        }

        /// <summary>
        /// SetInnerOptions applies the 128 by 128 default if the new QR options report zero width
        /// and height.
        /// </summary>
        public QrCodeEncodeOptions()
            : base(null)
        {
            _innerOptions = new ZX.QrCode.QrCodeEncodingOptions();
            this.SetInnerOptions(_innerOptions);
        }
    }
}
