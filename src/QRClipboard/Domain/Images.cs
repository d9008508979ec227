using System;
using System.Xml.Serialization;

using System.Drawing;
using System.Drawing.Imaging;

using AForge;
using AForge.Imaging;

using AForge.Math;
using AForge.Controls;
using AForge.Video;
using AForge.Video.DirectShow;

using AForge.Imaging.Filters;

using com.google.zxing;
using com.google.zxing.qrcode;
using com.google.zxing.common;

namespace QRClipboard.Domain
{
	public class Images
	{
		/// <summary>
		/// Returns the luminance span, on a 0..255 scale, that holds 95% of the non-black pixels of
		/// the input.
		/// </summary>
		public static int[] CheckIllumination( Bitmap img )
		{
			int[] range = new int[2];

			// setup image statistics:
			ImageStatisticsYCbCr stat = new ImageStatisticsYCbCr( img );

			// histogram
			ContinuousHistogram Y = stat.YWithoutBlack;
			AForge.Range YRange = Y.GetRange( 0.95f );

			range[0] = Convert.ToInt32(YRange.Min * 255);
			range[1] = Convert.ToInt32(YRange.Max * 255);
			
			return range;
		}

		public static AForge.Range GetIlluminationRange( Bitmap img )
		{
			// Copies to 32bpp ARGB first, so the statistics accept any input format and the
			// caller's bitmap is left as it is; the copy is disposed once measured.
			img = ImageTool.Copy( img, PixelFormat.Format32bppArgb );
			// setup image statistics:
			ImageStatisticsYCbCr stat = new ImageStatisticsYCbCr( img );
			img.Dispose();

			// histogram
			ContinuousHistogram Y = stat.YWithoutBlack;
			AForge.Range YRange = Y.GetRange( 0.95f );

			return YRange;
		}
		
		/// <summary>
		/// percentThatRangeMustInclude is a 0..1 fraction, as the 0.95 in the overload above shows.
		/// </summary>
		public static AForge.Range GetIlluminationRange( Bitmap img, float percentThatRangeMustInclude )
		{
			img = ImageTool.Copy( img, PixelFormat.Format32bppArgb );
			// setup image statistics:
			ImageStatisticsYCbCr stat = new ImageStatisticsYCbCr( img );
			img.Dispose();

			// histogram
			ContinuousHistogram Y = stat.YWithoutBlack;
			AForge.Range YRange = Y.GetRange( percentThatRangeMustInclude );
			
			return YRange;
		}
		
		/// <summary>
		/// Works on a 32bpp ARGB copy, disposed once filtered, so the input bitmap is left as it is.
		/// </summary>
		public static Bitmap Contrast( Bitmap img )
		{
			img = ImageTool.Copy( img, PixelFormat.Format32bppArgb );

			ContrastCorrection filter = new ContrastCorrection();
			Bitmap result = filter.Apply( img );
			img.Dispose();

			return result;
		}

		public static Bitmap Contrast( Bitmap img, int factor )
		{
			img = ImageTool.Copy( img, PixelFormat.Format32bppArgb );

			ContrastCorrection filter = new ContrastCorrection( factor );
			Bitmap result = filter.Apply( img );
			img.Dispose();

			return result;
		}
	
	}
}
