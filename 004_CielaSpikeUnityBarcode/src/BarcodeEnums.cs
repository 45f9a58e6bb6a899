using ZXing;

namespace CielaSpike.Unity.Barcode
{
    /// <summary>
    /// Public barcode kinds. The wrappers cast these to and from the library BarcodeFormat by
    /// number, so each value equals the library flag of the same kind.
    /// </summary>
    public enum BarcodeType
    {
        Aztec = (int)BarcodeFormat.AZTEC,
        Codabar = (int)BarcodeFormat.CODABAR,
        Code39 = (int)BarcodeFormat.CODE_39,
        Code93 = (int)BarcodeFormat.CODE_93,
        Code128 = (int)BarcodeFormat.CODE_128,
        DataMatrix = (int)BarcodeFormat.DATA_MATRIX,
        Ean8 = (int)BarcodeFormat.EAN_8,
        Ean13 = (int)BarcodeFormat.EAN_13,
        Itf = (int)BarcodeFormat.ITF,
        MaxiCode = (int)BarcodeFormat.MAXICODE,
        Pdf417 = (int)BarcodeFormat.PDF_417,
        QrCode = (int)BarcodeFormat.QR_CODE,
        Rss14 = (int)BarcodeFormat.RSS_14,
        RssExpanded = (int)BarcodeFormat.RSS_EXPANDED,
        UpcA = (int)BarcodeFormat.UPC_A,
        UpcE = (int)BarcodeFormat.UPC_E,
        UpcEanExtension = (int)BarcodeFormat.UPC_EAN_EXTENSION,
        Msi = (int)BarcodeFormat.MSI,
        Plessey = (int)BarcodeFormat.PLESSEY,
        Imb = (int)BarcodeFormat.IMB,
        PharmaCode = (int)BarcodeFormat.PHARMA_CODE
    }

    /// <summary>Metadata keys of a DecodeResult, mapped one by one onto the library keys.</summary>
    public enum MetadataType
    {
        Other,
        Orientation,
        ByteSegments,
        ErrorCorrectionLevel,
        IssueNumber,
        SuggestedPrice,
        PossibleCountry,
        UpcEanExtension,
        StructuredAppendSequence,
        StructuredAppendParity,
        Pdf417ExtraMetadata
    }

    /// <summary>Data Matrix default encodation; stored by number, so the values are the library's.</summary>
    public enum DataMatrixEncodeMode
    {
        Ascii = 0,
        C40 = 1,
        Text = 2,
        X12 = 3,
        Edifact = 4,
        Base256 = 5
    }

    public enum Pdf417CompactionType
    {
        Auto,
        Text,
        Byte,
        Numeric
    }

    public enum QrCodeErrorCorrectionLevel
    {
        L,
        M,
        Q,
        H
    }
}
