/*
 * Holds one bitmap and the outcome of running the ZXing QR detector and reader on it.
 * TryDetectFinders always rebuilds the luminance source, hybrid binarizer and binary bitmap from
 * the image and keeps them. TryDecode reuses that chain when it gets the same Bitmap reference, so
 * detecting and then decoding one frame binarizes it only once. Results go to the public fields:
 * HasFinders and FinderCoordinates, HasCode, CodeText and CodeCoordinates; unexpected exceptions
 * fill the error fields.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

using System.Collections;
using System.Drawing;
using System.Drawing.Imaging;

using com.google.zxing;
using com.google.zxing.qrcode;
using com.google.zxing.qrcode.detector;
using com.google.zxing.common;

namespace QRClipboard.Domain
{
	public class ImageQRCodeInfo
	{ // constructors
		public ImageQRCodeInfo()
		{

		}

		public Bitmap Image;

		/// <summary>
		/// Set by any exception other than ReaderException during detection or decoding; no method
		/// resets it, so it stays true for the object's lifetime.
		/// </summary>
		public bool HasError = false;
		public string ErrorType;
		public string ErrorMessage;

		public bool HasFinders = false;
		public int FinderPointCount;
		public Point[] FinderCoordinates = new Point[0];

		public bool HasCode = false;
		public string CodeText;
		public Point[] CodeCoordinates = new Point[0];

		private QRCodeReader CodeReader;

		private Detector CodeDetector;

		/// <summary>
		/// Hint table holding TRY_HARDER, built on the first deep scan and shared by detection and
		/// decoding.
		/// </summary>
		private Hashtable DecoderHints;

		private Hashtable DecoderHintsSource;
		private bool CurrentScanIsDeepScan;

		/// <summary>
		/// Cache key for the binarization chain below, compared by reference, so a bitmap changed
		/// in place keeps its old binary bitmap in TryDecode.
		/// </summary>
		private Bitmap lastInputImage;
		// converted from result to zxing bitmap
		private LuminanceSource lastLuminanceSource;

		// converted source to binarizer
		private Binarizer lastBinarizer;

		// binary bitmap for output
		private BinaryBitmap lastBinaryBitmap;




		public bool TryDetectFinders( bool deepScan )
		{
			return TryDetectFinders( this.Image, deepScan, out this.FinderCoordinates );
		}
		
		public bool TryDecode( bool deepScan )
		{
			HasCode = TryDecode( this.Image, deepScan, out this.CodeText, out this.CodeCoordinates );
			return HasCode;
		}
		
		public bool TryDetectFinders( Bitmap image, bool deepScan, out Point[] points )
		{
			string result;
			HasFinders = TryDetectFindersWithinImage( image, deepScan, out result, out points );
			return HasFinders;
		}

		public bool TryDecode( Bitmap image, bool deepScan, out string codeText, out Point[] points )
		{
			bool result = TryDecodeCodeWithinImage( image, deepScan, out codeText, out points );
			return result;
		}

		/// <summary>
		/// Returns true when the detector yields points, and the code out value is always empty. A
		/// ReaderException gives false without setting the error fields.
		/// </summary>
		protected bool TryDetectFindersWithinImage( Bitmap image, bool deepScan, out string code, out Point[] points )
		{
			points = new Point[0];
			bool result = false;
			
			code = String.Empty;
			
			lastInputImage = image;
			lastLuminanceSource = new RGBLuminanceSource( image, image.Width, image.Height );
			lastBinarizer = new HybridBinarizer( lastLuminanceSource );
			lastBinaryBitmap = new BinaryBitmap( lastBinarizer );
			
			/* and here's a detector which optimizes the reading to the QR code features. */
			try
			{
				com.google.zxing.common.DetectorResult dr = null;
				// The detector is built anew from this image's black matrix on every call.
				CodeDetector = new Detector( lastBinaryBitmap.BlackMatrix );
				
				if( deepScan )
				{
					if( DecoderHints == null )
					{
						DecoderHints = new Hashtable();
						DecoderHints.Add( DecodeHintType.TRY_HARDER, DecodeHintType.TRY_HARDER );						
					}
					dr = CodeDetector.detect( DecoderHints );
				}
				else
				{
					dr = CodeDetector.detect();
				}

				List< Point> pointsList = new List<Point>();
				int x, y;
				// Float coordinates are rounded to the nearest integer with ties to even: 12.5
				// becomes 12 and 13.5 becomes 14.
				foreach( ResultPoint pnt in dr.Points )
				{
					x = Convert.ToInt32( pnt.X );
					y = Convert.ToInt32( pnt.Y );
					pointsList.Add( new Point( x, y ) );
				}
				
				points = pointsList.ToArray();
				result = true;
				
				code = "";
			}
			catch( com.google.zxing.ReaderException ) { }
			catch( Exception e )
			{
				this.HasError = true;
				this.ErrorType = e.GetType().FullName;
				this.ErrorMessage = e.Message;
			}

			return result;
		}

		
		protected bool TryDecodeCodeWithinImage( Bitmap image, bool deepScan, out string code, out Point[] points )
		{
			points = new Point[0];
			bool result = false;
			
			code = String.Empty;
			// The chain is rebuilt only for a different bitmap reference or when nothing is cached
			// yet.
			if( lastInputImage != image || lastLuminanceSource == null )
			{
				lastInputImage = image;
				lastLuminanceSource = new RGBLuminanceSource( image, image.Width, image.Height );
				lastBinarizer = new HybridBinarizer( lastLuminanceSource );
				lastBinaryBitmap = new BinaryBitmap( lastBinarizer );
			}
			try
			{
				com.google.zxing.Result zResult = null;

				if( CodeReader == null )
				{
					CodeReader = new QRCodeReader();
				}

				if( deepScan )
				{
					if( DecoderHints == null )
					{
						DecoderHints = new Hashtable();
						DecoderHints.Add( DecodeHintType.TRY_HARDER, DecodeHintType.TRY_HARDER );
					}
					zResult = CodeReader.decode( lastBinaryBitmap, DecoderHints );
				}
				else
				{
					zResult = CodeReader.decode( lastBinaryBitmap );
				}

				// Only a QR_CODE result counts as success; a null text still succeeds, with code
				// left empty.
				if( zResult.BarcodeFormat == BarcodeFormat.QR_CODE )
				{
					if( zResult.Text != null )
					{
						code = zResult.Text;
					}
					result = true;

					// Result points are rounded the same way; when there are none, points stays an
					// empty array.
					if( zResult.ResultPoints != null && zResult.ResultPoints.Length > 0 )
					{
						points = new Point[zResult.ResultPoints.Length];
						for( int i = 0; i < zResult.ResultPoints.Length; i++ )
						{
							points[i] = new Point( Convert.ToInt32(zResult.ResultPoints[i].X), Convert.ToInt32(zResult.ResultPoints[i].Y) );
						}
					}
				}
			}
			catch( com.google.zxing.ReaderException ) { }
			catch( Exception e )
			{
				this.HasError = true;
				this.ErrorType = e.GetType().FullName;
				this.ErrorMessage = e.Message;
				// continue
			}
						
			return result;
		}
	}
}
