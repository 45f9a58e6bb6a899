// Stand-in for the ZXing barcode library as the CielaSpike Unity Barcode asset embeds it (moved into
// the CielaSpike.Unity.Barcode namespaces, with the Unity-only BarcodeReader, BarcodeWriter and
// Color32Renderer): small adapter types that hand the real work to ZXing.Net.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace CielaSpike.Unity.Barcode
{
    /// <summary>The library's barcode formats; the values are ZXing.Net's BarcodeFormat flags.</summary>
    [Flags]
    public enum BarcodeFormat
    {
        AZTEC = (int)ZXing.BarcodeFormat.AZTEC,
        CODABAR = (int)ZXing.BarcodeFormat.CODABAR,
        CODE_39 = (int)ZXing.BarcodeFormat.CODE_39,
        CODE_93 = (int)ZXing.BarcodeFormat.CODE_93,
        CODE_128 = (int)ZXing.BarcodeFormat.CODE_128,
        DATA_MATRIX = (int)ZXing.BarcodeFormat.DATA_MATRIX,
        EAN_8 = (int)ZXing.BarcodeFormat.EAN_8,
        EAN_13 = (int)ZXing.BarcodeFormat.EAN_13,
        ITF = (int)ZXing.BarcodeFormat.ITF,
        MAXICODE = (int)ZXing.BarcodeFormat.MAXICODE,
        PDF_417 = (int)ZXing.BarcodeFormat.PDF_417,
        QR_CODE = (int)ZXing.BarcodeFormat.QR_CODE,
        RSS_14 = (int)ZXing.BarcodeFormat.RSS_14,
        RSS_EXPANDED = (int)ZXing.BarcodeFormat.RSS_EXPANDED,
        UPC_A = (int)ZXing.BarcodeFormat.UPC_A,
        UPC_E = (int)ZXing.BarcodeFormat.UPC_E,
        UPC_EAN_EXTENSION = (int)ZXing.BarcodeFormat.UPC_EAN_EXTENSION,
        MSI = (int)ZXing.BarcodeFormat.MSI,
        PLESSEY = (int)ZXing.BarcodeFormat.PLESSEY,
        IMB = (int)ZXing.BarcodeFormat.IMB,
        PHARMA_CODE = (int)ZXing.BarcodeFormat.PHARMA_CODE,
        All_1D = (int)ZXing.BarcodeFormat.All_1D
    }

    /// <summary>Keys of Result.ResultMetadata (ZXing's names; ZXing.Net keys of other names are dropped).</summary>
    public enum ResultMetadataType
    {
        OTHER,
        ORIENTATION,
        BYTE_SEGMENTS,
        ERROR_CORRECTION_LEVEL,
        ISSUE_NUMBER,
        SUGGESTED_PRICE,
        POSSIBLE_COUNTRY,
        UPC_EAN_EXTENSION,
        STRUCTURED_APPEND_SEQUENCE,
        STRUCTURED_APPEND_PARITY,
        PDF417_EXTRA_METADATA,
        AZTEC_EXTRA_METADATA,
        SYMBOLOGY_IDENTIFIER,
        ERRORS_CORRECTED,
        ERASURES_CORRECTED,
        QR_MASK_PATTERN
    }

    /// <summary>Data Matrix symbol shape (ZXing's SymbolShapeHint).</summary>
    public enum DataMatrixSymbolShape
    {
        FORCE_NONE = (int)ZXing.Datamatrix.Encoder.SymbolShapeHint.FORCE_NONE,
        FORCE_SQUARE = (int)ZXing.Datamatrix.Encoder.SymbolShapeHint.FORCE_SQUARE,
        FORCE_RECTANGLE = (int)ZXing.Datamatrix.Encoder.SymbolShapeHint.FORCE_RECTANGLE
    }

    /// <summary>A width and height in modules (ZXing's Dimension).</summary>
    [Serializable]
    public sealed class Scale
    {
        public int Width { get; private set; }
        public int Height { get; private set; }

        public Scale(int width, int height)
        {
            if (width < 0 || height < 0) throw new ArgumentException("Width and height must not be negative");
            Width = width;
            Height = height;
        }

        internal ZXing.Dimension ToZXing() => new ZXing.Dimension(Width, Height);
        public override string ToString() => Width + "x" + Height;
    }

    /// <summary>PDF417 column and row limits (ZXing's PDF417 Dimensions).</summary>
    [Serializable]
    public sealed class Pdf417Dimensions
    {
        public int MinCols { get; private set; }
        public int MaxCols { get; private set; }
        public int MinRows { get; private set; }
        public int MaxRows { get; private set; }

        public Pdf417Dimensions(int minCols, int maxCols, int minRows, int maxRows)
        {
            MinCols = minCols; MaxCols = maxCols; MinRows = minRows; MaxRows = maxRows;
        }

        internal ZXing.PDF417.Internal.Dimensions ToZXing() => new ZXing.PDF417.Internal.Dimensions(MinCols, MaxCols, MinRows, MaxRows);
    }

    /// <summary>One decoded barcode.</summary>
    public sealed class Result
    {
        public string Text { get; private set; }
        public byte[] RawBytes { get; private set; }
        public BarcodeFormat BarcodeFormat { get; private set; }
        /// <summary>Null when the decoder reported no metadata.</summary>
        public IDictionary<ResultMetadataType, object> ResultMetadata { get; private set; }

        public Result(string text, byte[] rawBytes, BarcodeFormat format)
        {
            Text = text;
            RawBytes = rawBytes;
            BarcodeFormat = format;
        }

        internal static Result FromZXing(ZXing.Result r)
        {
            if (r == null) return null;
            var result = new Result(r.Text, r.RawBytes, (BarcodeFormat)(int)r.BarcodeFormat);
            if (r.ResultMetadata != null)
            {
                result.ResultMetadata = new Dictionary<ResultMetadataType, object>();
                foreach (KeyValuePair<ZXing.ResultMetadataType, object> kv in r.ResultMetadata)
                {
                    ResultMetadataType key;
                    if (Enum.TryParse(kv.Key.ToString(), out key)) result.ResultMetadata[key] = kv.Value;
                }
            }
            return result;
        }

        public override string ToString() => Text;
    }

    /// <summary>Decodes barcodes from Unity pixel arrays (bottom row first, as Texture2D.GetPixels32 gives them).</summary>
    public class BarcodeReader
    {
        private Common.DecodingOptions _options;

        /// <summary>Never null: after null is assigned, the getter makes fresh default options.</summary>
        public Common.DecodingOptions Options
        {
            get { return _options ?? (_options = new Common.DecodingOptions()); }
            set { _options = value; }
        }

        public bool AutoRotate { get; set; }
        public bool TryInverted { get; set; }

        /// <summary>The decoded barcode, or null when none was found.</summary>
        public Result Decode(Color32[] pixels, int width, int height)
        {
            if (pixels == null) throw new ArgumentNullException("pixels");
            if (width <= 0 || height <= 0 || pixels.Length < width * height) return null;

            // RGBA bytes, rows flipped so that the image is top row first.
            var bytes = new byte[width * height * 4];
            for (int y = 0; y < height; y++)
            {
                int src = (height - 1 - y) * width;
                int dst = y * width * 4;
                for (int x = 0; x < width; x++)
                {
                    Color32 c = pixels[src + x];
                    bytes[dst++] = c.r; bytes[dst++] = c.g; bytes[dst++] = c.b; bytes[dst++] = c.a;
                }
            }

            var reader = new ZXing.BarcodeReaderGeneric
            {
                AutoRotate = AutoRotate,
                TryInverted = TryInverted,
                Options = Options.ToZXing()
            };
            var source = new ZXing.RGBLuminanceSource(bytes, width, height, ZXing.RGBLuminanceSource.BitmapFormat.RGBA32);
            return Result.FromZXing(reader.Decode(source));
        }
    }

    /// <summary>Encodes text into a module matrix.</summary>
    public class BarcodeWriter
    {
        private Common.EncodingOptions _options;

        public BarcodeFormat Format { get; set; }

        /// <summary>Never null: after null is assigned, the getter makes fresh default options.</summary>
        public Common.EncodingOptions Options
        {
            get { return _options ?? (_options = new Common.EncodingOptions()); }
            set { _options = value; }
        }

        /// <summary>Throws (as ZXing does) when the content cannot be encoded in the format.</summary>
        public Common.BitMatrix Encode(string contents)
        {
            var writer = new ZXing.BarcodeWriterGeneric
            {
                Format = (ZXing.BarcodeFormat)(int)Format,
                Options = Options.ToZXing()
            };
            return new Common.BitMatrix(writer.Encode(contents));
        }
    }

    /// <summary>Renders a module matrix to Unity pixels (bottom row first), one pixel per module.</summary>
    public class Color32Renderer
    {
        public Color32 Foreground { get; set; }
        public Color32 Background { get; set; }

        public Color32Renderer()
        {
            Foreground = new Color32(0, 0, 0, 255);
            Background = new Color32(255, 255, 255, 255);
        }

        public Color32[] Render(Common.BitMatrix matrix, BarcodeFormat format, string content)
        {
            if (matrix == null) throw new ArgumentNullException("matrix");
            int w = matrix.Width, h = matrix.Height;
            var pixels = new Color32[w * h];
            for (int y = 0; y < h; y++)
            {
                int row = (h - 1 - y) * w;
                for (int x = 0; x < w; x++) pixels[row + x] = matrix[x, y] ? Foreground : Background;
            }
            return pixels;
        }
    }
}

namespace CielaSpike.Unity.Barcode.Common
{
    /// <summary>A grid of modules; true is a dark module. [x, y] with y = 0 at the top.</summary>
    public sealed class BitMatrix
    {
        private readonly ZXing.Common.BitMatrix _inner;

        public BitMatrix(int width, int height) : this(new ZXing.Common.BitMatrix(width, height)) { }

        internal BitMatrix(ZXing.Common.BitMatrix inner)
        {
            if (inner == null) throw new ArgumentNullException("inner");
            _inner = inner;
        }

        public int Width => _inner.Width;
        public int Height => _inner.Height;

        public bool this[int x, int y]
        {
            get { return _inner[x, y]; }
            set { _inner[x, y] = value; }
        }

        public override string ToString() => _inner.ToString();
    }

    /// <summary>Decoder hints.</summary>
    public class DecodingOptions
    {
        private readonly ZXing.Common.DecodingOptions _inner = new ZXing.Common.DecodingOptions();
        private IList<BarcodeFormat> _formats;

        public bool TryHarder { get { return _inner.TryHarder; } set { _inner.TryHarder = value; } }
        public bool PureBarcode { get { return _inner.PureBarcode; } set { _inner.PureBarcode = value; } }
        public string CharacterSet { get { return _inner.CharacterSet; } set { _inner.CharacterSet = value; } }

        /// <summary>Null means any format.</summary>
        public IList<BarcodeFormat> PossibleFormats
        {
            get { return _formats; }
            set
            {
                _formats = value;
                if (value == null) { _inner.PossibleFormats = null; return; }
                var list = new List<ZXing.BarcodeFormat>();
                foreach (BarcodeFormat f in value) list.Add((ZXing.BarcodeFormat)(int)f);
                _inner.PossibleFormats = list;
            }
        }

        internal ZXing.Common.DecodingOptions ToZXing() => _inner;
    }

    /// <summary>Encoder hints: Width and Height in pixels (0 = the symbol's own size), Margin in modules.</summary>
    public class EncodingOptions
    {
        internal readonly ZXing.Common.EncodingOptions Inner;

        public EncodingOptions() : this(new ZXing.Common.EncodingOptions()) { }

        internal EncodingOptions(ZXing.Common.EncodingOptions inner)
        {
            Inner = inner;
        }

        public int Width { get { return Inner.Width; } set { Inner.Width = value; } }
        public int Height { get { return Inner.Height; } set { Inner.Height = value; } }
        public int Margin { get { return Inner.Margin; } set { Inner.Margin = value; } }
        public bool PureBarcode { get { return Inner.PureBarcode; } set { Inner.PureBarcode = value; } }

        internal ZXing.Common.EncodingOptions ToZXing() => Inner;
    }
}

namespace CielaSpike.Unity.Barcode.Aztec
{
    public class AztecEncodingOptions : Common.EncodingOptions
    {
        public AztecEncodingOptions() : base(new ZXing.Aztec.AztecEncodingOptions()) { }
        private ZXing.Aztec.AztecEncodingOptions Z => (ZXing.Aztec.AztecEncodingOptions)Inner;

        /// <summary>Percentage of the symbol used for error correction.</summary>
        public int? ErrorCorrection { get { return Z.ErrorCorrection; } set { Z.ErrorCorrection = value; } }
        /// <summary>Number of layers; negative for compact symbols, 0 for the smallest that fits.</summary>
        public int? Layers { get { return Z.Layers; } set { Z.Layers = value; } }
    }
}

namespace CielaSpike.Unity.Barcode.OneD
{
    public class Code128EncodingOptions : Common.EncodingOptions
    {
        public Code128EncodingOptions() : base(new ZXing.OneD.Code128EncodingOptions()) { }
        private ZXing.OneD.Code128EncodingOptions Z => (ZXing.OneD.Code128EncodingOptions)Inner;

        public bool ForceCodesetB { get { return Z.ForceCodesetB; } set { Z.ForceCodesetB = value; } }
    }
}

namespace CielaSpike.Unity.Barcode.Datamatrix
{
    public class DatamatrixEncodingOptions : Common.EncodingOptions
    {
        private Scale _minSize, _maxSize;

        public DatamatrixEncodingOptions() : base(new ZXing.Datamatrix.DatamatrixEncodingOptions()) { }
        private ZXing.Datamatrix.DatamatrixEncodingOptions Z => (ZXing.Datamatrix.DatamatrixEncodingOptions)Inner;

        public DataMatrixSymbolShape? SymbolShape
        {
            get { return Z.SymbolShape.HasValue ? (DataMatrixSymbolShape?)(DataMatrixSymbolShape)(int)Z.SymbolShape.Value : null; }
            set { Z.SymbolShape = value.HasValue ? (ZXing.Datamatrix.Encoder.SymbolShapeHint?)(ZXing.Datamatrix.Encoder.SymbolShapeHint)(int)value.Value : null; }
        }

        public Scale MinSize
        {
            get { return _minSize; }
            set { _minSize = value; Z.MinSize = value == null ? null : value.ToZXing(); }
        }

        public Scale MaxSize
        {
            get { return _maxSize; }
            set { _maxSize = value; Z.MaxSize = value == null ? null : value.ToZXing(); }
        }

        /// <summary>0 ASCII, 1 C40, 2 TEXT, 3 X12, 4 EDIFACT, 5 BASE256.</summary>
        public int? DefaultEncodation { get { return Z.DefaultEncodation; } set { Z.DefaultEncodation = value; } }
    }
}

namespace CielaSpike.Unity.Barcode.PDF417
{
    public class PDF417EncodingOptions : Common.EncodingOptions
    {
        private Pdf417Dimensions _dimensions;

        public PDF417EncodingOptions() : base(new ZXing.PDF417.PDF417EncodingOptions()) { }
        private ZXing.PDF417.PDF417EncodingOptions Z => (ZXing.PDF417.PDF417EncodingOptions)Inner;

        public bool Compact { get { return Z.Compact; } set { Z.Compact = value; } }

        public Internal.Compaction Compaction
        {
            get { return (Internal.Compaction)(int)Z.Compaction; }
            set { Z.Compaction = (ZXing.PDF417.Internal.Compaction)(int)value; }
        }

        public Pdf417Dimensions Dimensions
        {
            get { return _dimensions; }
            set { _dimensions = value; Z.Dimensions = value == null ? null : value.ToZXing(); }
        }
    }
}

namespace CielaSpike.Unity.Barcode.PDF417.Internal
{
    public enum Compaction
    {
        AUTO = (int)ZXing.PDF417.Internal.Compaction.AUTO,
        TEXT = (int)ZXing.PDF417.Internal.Compaction.TEXT,
        BYTE = (int)ZXing.PDF417.Internal.Compaction.BYTE,
        NUMERIC = (int)ZXing.PDF417.Internal.Compaction.NUMERIC
    }
}

namespace CielaSpike.Unity.Barcode.QrCode
{
    public class QrCodeEncodingOptions : Common.EncodingOptions
    {
        public QrCodeEncodingOptions() : base(new ZXing.QrCode.QrCodeEncodingOptions()) { }
        private ZXing.QrCode.QrCodeEncodingOptions Z => (ZXing.QrCode.QrCodeEncodingOptions)Inner;

        /// <summary>Null when unset (the writer then uses L).</summary>
        public Internal.ErrorCorrectionLevel ErrorCorrection
        {
            get { return Internal.ErrorCorrectionLevel.FromZXing(Z.ErrorCorrection); }
            set { Z.ErrorCorrection = value == null ? null : value.ToZXing(); }
        }

        public string CharacterSet { get { return Z.CharacterSet; } set { Z.CharacterSet = value; } }
        public bool DisableECI { get { return Z.DisableECI; } set { Z.DisableECI = value; } }
    }
}

namespace CielaSpike.Unity.Barcode.QrCode.Internal
{
    /// <summary>QR error correction level; the four levels are shared instances, so == compares them.</summary>
    public sealed class ErrorCorrectionLevel
    {
        public static readonly ErrorCorrectionLevel L = new ErrorCorrectionLevel("L");
        public static readonly ErrorCorrectionLevel M = new ErrorCorrectionLevel("M");
        public static readonly ErrorCorrectionLevel Q = new ErrorCorrectionLevel("Q");
        public static readonly ErrorCorrectionLevel H = new ErrorCorrectionLevel("H");

        public string Name { get; private set; }

        private ErrorCorrectionLevel(string name) { Name = name; }

        internal ZXing.QrCode.Internal.ErrorCorrectionLevel ToZXing()
        {
            switch (Name)
            {
                case "L": return ZXing.QrCode.Internal.ErrorCorrectionLevel.L;
                case "Q": return ZXing.QrCode.Internal.ErrorCorrectionLevel.Q;
                case "H": return ZXing.QrCode.Internal.ErrorCorrectionLevel.H;
                default: return ZXing.QrCode.Internal.ErrorCorrectionLevel.M;
            }
        }

        internal static ErrorCorrectionLevel FromZXing(ZXing.QrCode.Internal.ErrorCorrectionLevel level)
        {
            if (level == null) return null;
            switch (level.Name)
            {
                case "L": return L;
                case "Q": return Q;
                case "H": return H;
                default: return M;
            }
        }

        public override string ToString() => Name;
    }
}
