using System.Drawing;
using System.Windows;
using com.google.zxing;
using com.google.zxing.common;
using com.google.zxing.qrcode;
using System.Drawing.Imaging;

namespace QRClipboard.Domain
{
  public class NativeQRCodeGenerator : IQRCodeGenerator
  {
    public Bitmap GenerateQRCode(string text)
    {
        return Impl(text);
    }

      public int ImageSize
      {
          get; set;
      }

      private Bitmap Impl(string text)
    {
        // do the work with zxing
        var qrCodeWriter = new QRCodeWriter();
        ByteMatrix byteMatrix;
        var qrSize = ImageSize;
        // An unset ImageSize is 0, so a generator with no size configured always draws 48 by 48
        // pixels.
        if (qrSize < 48)
        {
            // qr codes smaller than this are not readable (at least for ZXing)
            qrSize = 48;
        }
        byteMatrix = qrCodeWriter.encode(text, BarcodeFormat.QR_CODE, qrSize, qrSize, null);
        // The bitmap takes the matrix's size: the clamped size, for example 48 by 48 when
        // ImageSize is 20, or larger when the text needs more modules than that holds.
        var resultBitmap = new Bitmap(byteMatrix.Width, byteMatrix.Height);
        for (var y = 0; y < byteMatrix.Height; y++)
        {
          for (var x = 0; x < byteMatrix.Width; x++)
          {
            // Only cells equal to -1 are painted white; every other value becomes black.
            if (byteMatrix.get_Renamed(x, y) == -1)
            {
              resultBitmap.SetPixel(x, y, Color.White);
            }
            else{
              resultBitmap.SetPixel(x, y, Color.Black);
            }

          }
        }
        qrCodeWriter = null;
        byteMatrix = null;
        return resultBitmap;
    }
  }
}
