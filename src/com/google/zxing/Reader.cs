using System;

namespace com.google.zxing
{
   /// <summary>
   /// Decoding side of ZXing; the hints variant accepts optional decoder settings in a hashtable.
   /// </summary>
   public interface Reader
   {
      /// <summary>
      /// Locates and decodes a barcode in some format within an image.
      /// </summary>
      /// <param name="image"> image of barcode to decode</param>
      /// <returns> String which the barcode encodes</returns>

      Result decode(BinaryBitmap image);

      /// <summary>
      /// Locates and decodes a barcode in some format within an image. This method also accepts
      /// hints, each possibly associated to some data, which may help the implementation decode.
      /// </summary>
      /// <param name="image"> image of barcode to decode</param>
      /// <returns> String which the barcode encodes</returns>

      Result decode(BinaryBitmap image, System.Collections.Hashtable hints);
   }
}
