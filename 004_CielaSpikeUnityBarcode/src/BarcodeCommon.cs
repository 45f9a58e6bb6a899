/*
 * Factory entry points and a bit-grid wrapper. Barcode builds a new ZXing reader or writer on
 * every call and hands it to DecoderWrapper or EncoderWrapper. Null options are passed through,
 * and the wrapper then supplies its own. DotMatrix holds a ZXing BitMatrix by reference, so its
 * indexer reads and writes the same grid the encoder produced.
 */
using UnityEngine;

using ZX = ZXing;
using ZXCommon = ZXing.Common;

namespace CielaSpike.Unity.Barcode
{
    public static class Barcode
    {
        public static IBarcodeDecoder GetDecoder()
        {
            return GetDecoder(null);
        }

        public static IBarcodeDecoder GetDecoder(DecodeOptions options)
        {
            var innerDecoder = new ZX.BarcodeReader();
            return new DecoderWrapper(innerDecoder, options);
        }

        public static IBarcodeEncoder GetEncoder(BarcodeType codeType)
        {
            return GetEncoder(codeType, null);
        }

        public static IBarcodeEncoder GetEncoder(BarcodeType codeType, EncodeOptions options)
        {
            var innerEncoder = new ZX.BarcodeWriter();
            return new EncoderWrapper(innerEncoder, codeType, options);
        }
    }

    public class DotMatrix
    {
        ZXCommon.BitMatrix _innerMatrix;

        public int Width
        {
            get { return _innerMatrix.Width; }
        }

        public int Height
        {
            get { return _innerMatrix.Height; }
        }

        /// <summary>
        /// Writes go straight into the wrapped BitMatrix, so they change the grid of any
        /// EncodeResult holding it.
        /// </summary>
        public bool this[int x, int y]
        {
            get { return _innerMatrix[x, y]; }
            set { _innerMatrix[x, y] = value; }
        }

        internal DotMatrix(ZXCommon.BitMatrix innerMatrix)
        {
            _innerMatrix = innerMatrix;
        }

        internal ZXCommon.BitMatrix GetInnerMatrix()
        {
            return _innerMatrix;
        }
    }
}
