using System;
using com.google.zxing.common;

namespace com.google.zxing
{
   /// <summary>
   /// Encoding side of ZXing. Width and height are preferred pixel sizes, not guaranteed ones; the
   /// result is a ByteMatrix of modules, not a bitmap, so the caller renders it. Hints carry extra
   /// encoder settings and can be left out by calling the shorter overload.
   /// </summary>
   public interface Writer
   {
      /// <summary>
      /// Encode a barcode using the default settings.
      /// </summary>
      /// <param name="contents">The contents to encode in the barcode</param>
      /// <param name="format">The barcode format to generate</param>
      /// <param name="width">The preferred width in pixels</param>
      /// <param name="height">The preferred height in pixels</param>
      /// <returns>ByteMatrix representing encoded barcode image</returns>
      ByteMatrix encode(String contents, BarcodeFormat format, int width, int height);
      
      /// <summary>
      /// Encode a barcode.
      /// </summary>
      /// <param name="contents">The contents to encode in the barcode</param>
      /// <param name="format">The barcode format to generate</param>
      /// <param name="width">The preferred width in pixels</param>
      /// <param name="height">The preferred height in pixels</param>
      /// <param name="hints">Additional parameters to supply to the encoder</param>
      /// <returns>ByteMatrix representing encoded barcode image</returns>
      ByteMatrix encode(String contents, BarcodeFormat format, int width, int height, System.Collections.Hashtable hints);
   }
}
