/*
 * Prepares camera frames for a QR reader. Process may crop the centre 65% of the frame and then
 * passes it to AdjustIllumination. At most every half second, AdjustIllumination samples the
 * middle 48x48 pixels, derives a luminance window and remaps Y into it while zeroing chroma. The
 * window choice rotates through the per-instance IlluminationVariant (0, 1, -1) and the static
 * VariantTracker (0–3), which all instances share. Each wrap of the variant toggles double
 * exposure. The protected sharpen, smooth, blob, resize and morphology helpers each build an
 * AForge filter on first use, convert the bitmap to a format that filter takes, and return the
 * filtered result, or the input when their flag is off.
 */
using System;
using System.Linq;
using System.Xml.Serialization;

using System.Drawing;
using System.Drawing.Imaging;

using AForge;
using AForge.Imaging;
using AForge.Imaging.Filters;


namespace QRClipboard.Domain
{
	public class ImageProcessPipeline
	{ // constructors
		public ImageProcessPipeline()
		{
			
		}

		private decimal ImageResizeFactor = new decimal( 1.8 );
		/// <summary>
		/// Last window as 0–255 values {low, high}, rewritten on each re-measure; it stays {-1, -1}
		/// until the first one, and double exposure reads its larger value.
		/// </summary>
		public int[] IlluminationRange = new int[2] {-1, -1};

		/// <summary>
		/// Step of the 0 → 1 → -1 → 0 cycle that AdjustIllumination advances once per re-measure;
		/// it is also multiplied by VariantTracker and added to the divisor of the window step.
		/// </summary>
		public int IlluminationVariant = 0;
		/// <summary>
		/// Flipped each time the cycle goes from -1 back to 0; while set, the rescale uses a narrow
		/// window around the upper bound instead of the measured one.
		/// </summary>
		public bool IlluminationDoubleExpose = false;

		/// <summary>
		/// When true, Process passes on only the centre 65% of each dimension.
		/// </summary>
		public bool ScanDoubleSize = false;

		/// <summary>
		/// Static, so every pipeline shares one blob extractor, one retry timer and one last-result
		/// flag.
		/// </summary>
		private static bool ImageNeedsBigBlobRemoval = true;
		private static ExtractBiggestBlob BigBlobRemover = null;
		private static long TicksTillNextBigBlobCheck = 0;
		private static bool BigBlobFoundLastCheck = false;

		private bool ImageNeedsGaussianSharpening = true;
		private bool ImageNeedsSharpening = true;
		private bool ImageNeedsRunLengthSmoothing = true;
		private bool ImageNeedsSmoothing = true;
		private bool ImageNeedsAdaptiveSmoothing = true;
		private static bool ImageNeedsConservativeSmoothing = true;
		
		private GaussianSharpen GaussianSharpener;

		private Sharpen Sharpener;

		private HorizontalRunLengthSmoothing HorizRunLengthSmoother;
		private VerticalRunLengthSmoothing VertRunLengthSmoother;

		private BilateralSmoothing SmoothingFilter;

		private AdaptiveSmoothing AdaptiveSmoother;

		private static ConservativeSmoothing ConservativeSmoother = null;

		/// <summary>
		/// Shared by all instances. AdjustIllumination advances it on each re-measure and wraps
		/// from above Maximum to Minimum, so with the defaults it runs 0, 1, 2, 3, 0. Odd values
		/// double the base divisor, and 2 takes the step from the upper bound alone.
		/// </summary>
		public static int VariantTracker = 0;
		public static int VariantTrackerMinimum = 0;
		public static int VariantTrackerMaximum = 3;


		public Bitmap Process( Bitmap img )
		{ // public members
			Bitmap result = img;

			// While double exposure is on and the variant sits at -1, every frame flips the crop,
			// so successive frames alternate between full and centre views until the next
			// re-measure moves the variant.
			if( IlluminationDoubleExpose && IlluminationVariant == -1 )
			{
				ScanDoubleSize = !ScanDoubleSize;
			}

			if( ScanDoubleSize )
			{
				// Example: 640x480 gives 416x312, which CropMiddleRect places at (112, 84).
				Size rectsize = new Size( Convert.ToInt32(result.Width*0.65), Convert.ToInt32(result.Height*0.65) );
				result = CropMiddleRect( result, rectsize );
			}

			Bitmap adjusted = AdjustIllumination( result );
			// A centre crop made here is released once the rescaled frame replaces it.
			if( result != img && result != adjusted ) result.Dispose();
			result = adjusted;
			
			return result;
		}

		/// <summary>
		/// Replaces the frame with its largest blob using the one static extractor. After an
		/// ArgumentException from Apply it returns the input and skips checks for one second; after
		/// a success it checks again on the next call.
		/// </summary>
		protected static Bitmap RemoveBigBlobs( Bitmap img )
		{
			Bitmap result = img;

			if( ImageNeedsBigBlobRemoval )
			{
				// Runs when the last call found a blob, when no retry time has been set, or once
				// the retry time has passed.
				if( BigBlobFoundLastCheck == true || TicksTillNextBigBlobCheck < 1 || TicksTillNextBigBlobCheck < DateTime.Now.Ticks ) // don't slow the program down needlessly, a large block will appear nearly every time
				{
					if( BigBlobRemover == null )
					{
						BigBlobRemover = new ExtractBiggestBlob();
					}
					// Formats other than 32bpp RGB, 32bpp ARGB and 8bpp indexed are converted to
					// 32bpp RGB first.
					if( ( img.PixelFormat != PixelFormat.Format32bppRgb ) && ( img.PixelFormat != PixelFormat.Format32bppArgb && ( img.PixelFormat != PixelFormat.Format8bppIndexed ) ) )
					{
						result = global::AForge.Imaging.Image.Clone( result, PixelFormat.Format32bppRgb );
					}

					try
					{
						result = BigBlobRemover.Apply(result);
					  BigBlobFoundLastCheck = true;
					}
					catch (ArgumentException) 
					{
						// Falls back to the caller's bitmap, not the converted copy.
						result = img;
					  BigBlobFoundLastCheck = false;
						TicksTillNextBigBlobCheck = DateTime.Now.AddSeconds(1f).Ticks;
					}
				}
			}
			return result;
		}


		/// <summary>
		/// Gaussian sharpening with sigma 3.7 over a 15-pixel kernel, applied to a 32bpp RGB copy.
		/// </summary>
		protected Bitmap GaussianSharpen( Bitmap img )
		{
			Bitmap result = img;

			if( ImageNeedsGaussianSharpening )
			{
				if( GaussianSharpener == null )
				{
					GaussianSharpener = new GaussianSharpen( 3.7f, 15 ); // if sharpen is done before adjust illumination for the frame, this is the best method!
				}

				result = global::AForge.Imaging.Image.Clone( result, PixelFormat.Format32bppRgb );
				result = GaussianSharpener.Apply(result);
			}

			return result;
		}


		/// <summary>
		/// Same pattern as GaussianSharpen, using AForge's default Sharpen filter.
		/// </summary>
		protected Bitmap Sharpen( Bitmap img )
		{
			Bitmap result = img;

			if( ImageNeedsSharpening )
			{
				if( Sharpener == null )
				{
					Sharpener = new Sharpen();
				}

				result = global::AForge.Imaging.Image.Clone( result, PixelFormat.Format32bppRgb );
				result = Sharpener.Apply(result);
			}
			
			return result;
		}
		

		/// <summary>
		/// Returns the input itself when disabled; otherwise it returns a new bitmap that the
		/// caller owns.
		/// </summary>
		protected Bitmap RunLengthSmooth( Bitmap img )
		{
			if( ImageNeedsRunLengthSmoothing )
			{
				if( HorizRunLengthSmoother == null )
				{
					// A horizontal pass, then a vertical one, each with a gap of 2.
					HorizRunLengthSmoother = new HorizontalRunLengthSmoothing( 2 );
				}
				if( VertRunLengthSmoother == null )
				{
					VertRunLengthSmoother = new VerticalRunLengthSmoothing( 2 );
				}
				// Works on a copy and a Y-channel greyscale version, so the caller's bitmap is
				// left as it is; each intermediate is disposed once the next replaces it.
				img = ImageTool.Copy( img );
				Bitmap temp = ImageTool.ToYChannelGreyscale( img );
				img.Dispose();
				img = temp;
			
				temp = HorizRunLengthSmoother.Apply(img);
				img.Dispose();
				img = temp;
				temp = VertRunLengthSmoother.Apply(img);
				img.Dispose();
				img = temp;
				temp = null;
			}
			return img;
		}



		/// <summary>
		/// Edge-preserving bilateral smoothing with a 3-pixel kernel, colour factor 50 and spatial
		/// factor 12, run in parallel on a 32bpp RGB copy; these settings are applied only when the
		/// filter is first built.
		/// </summary>
		protected Bitmap Smooth( Bitmap img )
		{
			if( ImageNeedsSmoothing )
			{
				if( SmoothingFilter == null )
				{
					SmoothingFilter = new BilateralSmoothing();
					SmoothingFilter.EnableParallelProcessing = true;
					SmoothingFilter.ColorFactor = 50.0;
					SmoothingFilter.SpatialFactor = 12.0;
					SmoothingFilter.KernelSize = 3;
				}

				img = global::AForge.Imaging.Image.Clone( img, PixelFormat.Format32bppRgb );
				img = SmoothingFilter.Apply(img);
			}
			
			return img;
		}



		/// <summary>
		/// Static like the blob remover: one ConservativeSmoothing with a 3-pixel kernel serves all
		/// instances.
		/// </summary>
		protected static Bitmap ConservativeSmooth( Bitmap img )
		{
			if( ImageNeedsConservativeSmoothing )
			{
				if( ConservativeSmoother == null )
				{
					ConservativeSmoother = new ConservativeSmoothing( 3 );
				}
				
				img = global::AForge.Imaging.Image.Clone( img, PixelFormat.Format32bppRgb );
				img = ConservativeSmoother.Apply(img);
			}

			return img;
		}


		/// <summary>
		/// Adaptive smoothing with factor 1.9, applied to a 24bpp RGB copy.
		/// </summary>
		protected Bitmap AdaptiveSmooth( Bitmap img )
		{
			if( ImageNeedsAdaptiveSmoothing )
			{
				if( AdaptiveSmoother == null )
				{
					AdaptiveSmoother = new AdaptiveSmoothing();
					AdaptiveSmoother.Factor = 1.9;
				}

				img = global::AForge.Imaging.Image.Clone( img, PixelFormat.Format24bppRgb );
				img = AdaptiveSmoother.Apply(img);
			}

			return img;
		}

		/// <summary>
		/// Chroma ranges for the rescaler: Cb and Cr input (0, 1) maps to output (0, 0), and values
		/// below the input range also map to the output minimum, so every chroma value ends at 0
		/// and only the Y remap remains.
		/// </summary>
		private AForge.Range MinRange = new AForge.Range( 0, 0 );
		private AForge.Range MaxRange = new AForge.Range( 0, 1 );
		
		protected YCbCrLinear IlluminationRescaler = new YCbCrLinear();

		/// <summary>
		/// Ticks after which the next call re-measures; the initial 0 makes the first call measure.
		/// </summary>
		protected long IlluminationExpiryTicks = 0;
		protected bool IlluminationRescaled = false;

		private ResizeBilinear IlluminationResizeFilter;
		private bool RangeStepIsEven;
		private bool VariantTrackerIsEven;
		

		/// <summary>
		/// Between re-measures, each frame is remapped with the rescaler settings left by the last
		/// one. Because the first call always measures, the returned bitmap is a new 32bpp ARGB
		/// image that the caller owns.
		/// </summary>
		protected Bitmap AdjustIllumination( Bitmap img )
		{
			Bitmap result = img;
			if( DateTime.Now.Ticks > IlluminationExpiryTicks )
			{
				// Only the central 48x48 pixels are measured, so the window follows the middle of
				// the view; a frame no larger than that is measured whole.
				Bitmap cropped = CropMiddleRect( img, ImageSampleCropRectSize );
				AForge.Range Y = Images.GetIlluminationRange( cropped );
				if( cropped != img ) cropped.Dispose();
				VariantTrackerIsEven = VariantTracker % 2 == 0;
				// Divisor of the step: 10 for an even VariantTracker, 20 for an odd one, plus
				// VariantTracker × IlluminationVariant.
				int comparisonConvergence = 10;

				if( !VariantTrackerIsEven )
				{
					comparisonConvergence = 20;
				}
				comparisonConvergence += ( VariantTracker * IlluminationVariant );
				float range = ( Y.Max - Y.Min ) / comparisonConvergence;
				// Example: Y = (0.2, 0.8), VariantTracker 0 and variant 1 give divisor 10 and
				// range 0.06; 0.06 × 3333 rounds to 200, so RangeStepIsEven is true.
				if( VariantTracker == 2 )
				{
					range = Y.Max / comparisonConvergence;
				}
				else
				{
					range = ( Y.Max - Y.Min ) / comparisonConvergence;
				}

				// Together with VariantTrackerIsEven, this parity decides below whether each bound
				// moves inward or outward by the step.
				RangeStepIsEven = Convert.ToInt32( range * 3333 ) % 2 == 0;

				float min = 0;
				float max = 0;
	
				// Variant 0 only advances to 1; Y is left as measured.
				if( this.IlluminationVariant == 0 )
				{
					IlluminationVariant = 1;

					if( VariantTrackerIsEven )
					{
						min = Y.Min - range;
					}
					if( VariantTrackerIsEven )
					{
						max = Y.Max + range;
					}
				}
				else if( this.IlluminationVariant == 1 )
				{
					// Continuing the example: min = 0.2 + 0.06 = 0.26 and max = 0.8 − 0.06 = 0.74,
					// so the window narrows and IlluminationRange becomes {66, 189}.
					min = VariantTrackerIsEven ? Y.Min + range : Y.Min;
					if( !RangeStepIsEven && VariantTrackerIsEven )
					{
						min = Y.Min - ( range );
					}
					max = RangeStepIsEven ? Y.Max + range : Y.Max;
					if( RangeStepIsEven && VariantTrackerIsEven )
					{
						max = Y.Max - ( range );
					}

					// Clamped to the 0–1 scale that the measured range and the rescaler use.
					if( max > 1.0f ) max = 1.0f;
					if( min < 0 ) min = 0;
					Y = new AForge.Range( min, max );

					this.IlluminationVariant = -1;
				}
				else if( this.IlluminationVariant == -1 )
				{
					min = RangeStepIsEven ? Y.Min - range : Y.Min;
					if( RangeStepIsEven && VariantTrackerIsEven )
					{
						min = Y.Min + ( range );
					}
					max = VariantTrackerIsEven ? Y.Max + range : Y.Max;
					if( !RangeStepIsEven && VariantTrackerIsEven )
					{
						max = Y.Max - ( range );
					}
					
					if( max > 1.0f ) max = 1.0f;
					if( min < 0 ) min = 0;
					Y = new AForge.Range( min, max );

					// The variant wraps to 0 here, so double exposure flips once per full
					// three-step cycle.
					this.IlluminationVariant = 0;
					this.IlluminationDoubleExpose = !this.IlluminationDoubleExpose;
				}
				IlluminationRange = new int[2] { Convert.ToInt32( Y.Min * 255f ), Convert.ToInt32( Y.Max * 255f ) };
				
				// Y inside the window is stretched to the rescaler's output Y range, and chroma is
				// zeroed through MaxRange → MinRange.
				IlluminationRescaler.InY = Y;
				IlluminationRescaler.InCr = MaxRange;
				IlluminationRescaler.InCb = MaxRange;
				IlluminationRescaler.OutCr = MinRange;
				IlluminationRescaler.OutCb = MinRange;

				VariantTracker++;
				if( VariantTracker > VariantTrackerMaximum ) VariantTracker = VariantTrackerMinimum;

				IlluminationRescaled = IlluminationRange[1] < 232 || ( IlluminationRange[1] + 1 - IlluminationRange[0] ) < 160;
				IlluminationExpiryTicks = DateTime.Now.AddSeconds( 0.5d ).Ticks;
				IlluminationRescaled = true;
			}
			
			if( IlluminationRescaled )
			{
				if( IlluminationDoubleExpose )
				{
					// Double exposure sets the input Y range from the upper bound alone, from 0.85x
					// to 1.1x of it, before putting back the normal window for later frames.
					AForge.Range maxRange = new AForge.Range( Convert.ToSingle( IlluminationRange.Max() ) / 255f * 0.85f, Convert.ToSingle( IlluminationRange.Max() ) / 255f * 1.1f );

					// result is still img at this point, so the input frame is what gets rescaled.
					var clone = global::AForge.Imaging.Image.Clone( result, PixelFormat.Format32bppArgb );
					IlluminationRescaler.InY = maxRange;
					result = IlluminationRescaler.Apply( clone );
					clone.Dispose();
					IlluminationRescaler.InY = new AForge.Range( Convert.ToSingle( IlluminationRange.Min() ) / 255f, Convert.ToSingle( IlluminationRange.Max() ) / 255f );

				}
				else
				{
					Bitmap clone = global::AForge.Imaging.Image.Clone( img, PixelFormat.Format32bppArgb );
				  result = IlluminationRescaler.Apply( clone );
					clone.Dispose();
				}
			}

			return result;
		}
		private System.Drawing.Size IlluminationResizeLastInputSize = System.Drawing.Size.Empty;

		/// <summary>
		/// Returns img itself when it is not larger than rectsize in both dimensions, so callers
		/// compare references before disposing. Otherwise it returns a new centred crop; for
		/// example, 48x48 taken from 640x480 starts at (296, 216).
		/// </summary>
		protected Bitmap CropMiddleRect( Bitmap img, Size rectsize )
		{
			if( img.Width <= rectsize.Width || img.Height <= rectsize.Height ) return img;
			// go to the middle x-y of the two, width and height, subtract rectsize width and height from them
			// and that's where the corner of the rect needs to be...
			Point middle = new Point( ( img.Width - rectsize.Width ) / 2, ( img.Height - rectsize.Height ) / 2 );
			Rectangle rect = new Rectangle( middle, rectsize );

			// cropFilter is replaced on every call, and only the last one is kept.
			cropFilter = new Crop( rect );
			Bitmap sample = cropFilter.Apply( img );

			return sample;
		}

		private Size ImageSampleCropRectSize = new Size(48, 48);
		private Crop cropFilter;

		/// <summary>
		/// Factors within 1% of 1 are skipped. Otherwise the image is resized bicubically to the
		/// rounded scaled size; for example, 1.8 on 640x480 gives 1152x864. Formats other than
		/// 24bpp RGB and 8bpp indexed are first converted to 24bpp RGB.
		/// </summary>
		protected Bitmap AdjustSize( Bitmap img, decimal factor )
		{
			Bitmap result = img;
			if( factor < 0.99M || factor > 1.01M )
			{
				int output_height = Convert.ToInt32( factor * Convert.ToDecimal(result.Height) );
				int output_width = Convert.ToInt32( factor * Convert.ToDecimal(result.Width) );
				ResizeBicubic bicFilter = new ResizeBicubic( output_width, output_height );

				if( ( result.PixelFormat != PixelFormat.Format24bppRgb ) && ( result.PixelFormat != PixelFormat.Format8bppIndexed ) )
				{
					result = global::AForge.Imaging.Image.Clone( result, PixelFormat.Format24bppRgb );
				}

				result = bicFilter.Apply( result );
			}
			return result;
		}

		private Dilatation3x3 Dilater;

		/// <summary>
		/// Converts to Y-channel greyscale, then applies a 3x3 dilation, which grows bright areas.
		/// </summary>
		protected Bitmap Dilate( Bitmap img )
		{
			Bitmap result = img;

			if( Dilater == null )
			{
				Dilater = new Dilatation3x3();
			}

			result = ImageTool.ToYChannelGreyscale( result );
			result = Dilater.Apply( result );

			return result;
		}

		private Erosion3x3 Eroder;

		/// <summary>
		/// Converts to Y-channel greyscale, then applies a 3x3 erosion, which grows dark areas.
		/// </summary>
		protected Bitmap Erode( Bitmap img )
		{
			Bitmap result = img;

			if( Eroder == null )
			{
				Eroder = new Erosion3x3();
			}

			result = ImageTool.ToYChannelGreyscale( result );
			result = Eroder.Apply( result );

			return result;
		}

	}
}
