// Stand-in for the old ZXing C# port (com.google.zxing), which is served nowhere: the members the
// program calls, each handing its work on to ZXing.Net (NuGet).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;

namespace com.google.zxing
{
    /// <summary>
    /// Only QR codes and the TRY_HARDER hint are modelled here. The old port's enums hold many more
    /// barcode formats and hints.
    /// </summary>
    public enum BarcodeFormat
    {
        QR_CODE
    }

    public enum DecodeHintType
    {
        TRY_HARDER
    }

    /// <summary>Thrown when no barcode is found.</summary>
    public class ReaderException : Exception
    {
        public ReaderException(string message) : base(message) { }
    }

    public class ResultPoint
    {
        public ResultPoint(float x, float y)
        {
            X = x;
            Y = y;
        }

        public float X { get; private set; }
        public float Y { get; private set; }

        internal static ResultPoint[] From(global::ZXing.ResultPoint[] points)
        {
            return points == null ? new ResultPoint[0] : Array.ConvertAll(points, p => new ResultPoint(p.X, p.Y));
        }
    }

    /// <summary>
    /// Lacks the old port's RawBytes and ResultMetadata. ResultPoints is empty rather than null
    /// when ZXing.Net gives no points.
    /// </summary>
    public class Result
    {
        public Result(string text, BarcodeFormat format, ResultPoint[] points)
        {
            Text = text;
            BarcodeFormat = format;
            ResultPoints = points;
        }

        public string Text { get; private set; }
        public BarcodeFormat BarcodeFormat { get; private set; }
        public ResultPoint[] ResultPoints { get; private set; }
    }

    public abstract class LuminanceSource
    {
        internal abstract global::ZXing.LuminanceSource Source { get; }
    }

    /// <summary>The luminance of a bitmap's pixels (the width and height given are the bitmap's).</summary>
    public class RGBLuminanceSource : LuminanceSource
    {
        private readonly global::ZXing.LuminanceSource source;

        /// <summary>
        /// Width and height are ignored and the whole bitmap is read. The old port reads only the
        /// given width by height area.
        /// </summary>
        public RGBLuminanceSource(Bitmap bitmap, int width, int height)
        {
            source = new global::ZXing.BitmapLuminanceSource(bitmap);
        }

        internal override global::ZXing.LuminanceSource Source { get { return source; } }
    }

    public abstract class Binarizer
    {
        internal abstract global::ZXing.Binarizer Inner { get; }
    }

    public class BinaryBitmap
    {
        internal readonly global::ZXing.BinaryBitmap Inner;

        public BinaryBitmap(Binarizer binarizer)
        {
            Inner = new global::ZXing.BinaryBitmap(binarizer.Inner);
        }

        public common.BitMatrix BlackMatrix
        {
            get { return new common.BitMatrix(Inner.BlackMatrix); }
        }
    }

    internal static class Hints
    {
        /// <summary>The old port's hint table in ZXing.Net's form.</summary>
        public static IDictionary<global::ZXing.DecodeHintType, object> ToZxingNet(Hashtable hints)
        {
            var result = new Dictionary<global::ZXing.DecodeHintType, object>();
            if (hints != null && hints.ContainsKey(DecodeHintType.TRY_HARDER))
            {
                result[global::ZXing.DecodeHintType.TRY_HARDER] = true;
            }
            return result;
        }
    }
}

namespace com.google.zxing.common
{
    /// <summary>
    /// Only wraps ZXing.Net's matrix. The old port's BitMatrix exposes its size and bits, which
    /// this one does not.
    /// </summary>
    public class BitMatrix
    {
        internal readonly global::ZXing.Common.BitMatrix Inner;

        internal BitMatrix(global::ZXing.Common.BitMatrix inner)
        {
            Inner = inner;
        }
    }

    /// <summary>Encoder output: -1 for a light cell, 0 for a dark one.</summary>
    public class ByteMatrix
    {
        private readonly sbyte[,] cells;

        public ByteMatrix(int width, int height)
        {
            cells = new sbyte[height, width];
        }

        public int Width { get { return cells.GetLength(1); } }
        public int Height { get { return cells.GetLength(0); } }

        public sbyte get_Renamed(int x, int y)
        {
            return cells[y, x];
        }

        public void set_Renamed(int x, int y, sbyte value)
        {
            cells[y, x] = value;
        }
    }

    public class DetectorResult
    {
        /// <summary>
        /// Holds only the points. The old port's DetectorResult also carries the sampled Bits
        /// matrix.
        /// </summary>
        public DetectorResult(ResultPoint[] points)
        {
            Points = points;
        }

        public ResultPoint[] Points { get; private set; }
    }

    public class HybridBinarizer : Binarizer
    {
        private readonly global::ZXing.Binarizer inner;

        public HybridBinarizer(LuminanceSource source)
        {
            inner = new global::ZXing.Common.HybridBinarizer(source.Source);
        }

        internal override global::ZXing.Binarizer Inner { get { return inner; } }
    }
}

namespace com.google.zxing.qrcode
{
    public class QRCodeReader : Reader
    {
        private readonly global::ZXing.QrCode.QRCodeReader reader = new global::ZXing.QrCode.QRCodeReader();

        public Result decode(BinaryBitmap image)
        {
            return decode(image, null);
        }

        /// <exception cref="ReaderException">when the image holds no readable QR code</exception>
        public Result decode(BinaryBitmap image, Hashtable hints)
        {
            global::ZXing.Result result = reader.decode(image.Inner, Hints.ToZxingNet(hints));
            if (result == null)
            {
                throw new ReaderException("No QR code found.");
            }
            return new Result(result.Text, BarcodeFormat.QR_CODE, ResultPoint.From(result.ResultPoints));
        }
    }

    public class QRCodeWriter : Writer
    {
        public common.ByteMatrix encode(string contents, BarcodeFormat format, int width, int height)
        {
            return encode(contents, format, width, height, null);
        }

        /// <summary>
        /// Hints are ignored here, so the error correction level and character set stay at
        /// ZXing.Net's defaults. The old port reads them from the hints.
        /// </summary>
        public common.ByteMatrix encode(string contents, BarcodeFormat format, int width, int height, Hashtable hints)
        {
            var matrix = new global::ZXing.QrCode.QRCodeWriter().encode(contents, global::ZXing.BarcodeFormat.QR_CODE, width, height);
            var result = new common.ByteMatrix(matrix.Width, matrix.Height);
            for (int y = 0; y < matrix.Height; y++)
                for (int x = 0; x < matrix.Width; x++)
                    result.set_Renamed(x, y, matrix[x, y] ? (sbyte)0 : (sbyte)-1);
            return result;
        }
    }
}

namespace com.google.zxing.qrcode.detector
{
    public class Detector
    {
        private readonly global::ZXing.QrCode.Internal.Detector inner;

        public Detector(common.BitMatrix image)
        {
            inner = new global::ZXing.QrCode.Internal.Detector(image.Inner);
        }

        public common.DetectorResult detect()
        {
            return detect(null);
        }

        /// <exception cref="ReaderException">when no finder patterns are found</exception>
        public common.DetectorResult detect(Hashtable hints)
        {
            global::ZXing.Common.DetectorResult result = inner.detect(Hints.ToZxingNet(hints));
            if (result == null)
            {
                throw new ReaderException("No finder patterns found.");
            }
            return new common.DetectorResult(ResultPoint.From(result.Points));
        }
    }
}
