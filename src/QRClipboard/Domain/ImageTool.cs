using AForge.Imaging;
using AForge.Imaging.Filters;
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Linq;
namespace QRClipboard.Domain
{
    /// <summary>
    /// Static helpers that wrap AForge filters and System.Drawing format conversions. Most methods
    /// return a new Bitmap that the caller owns and must dispose, but several converters return the
    /// input itself when it is already in the target format, so a caller must not dispose both
    /// without checking reference equality.
    /// </summary>
    public class ImageTool
    {
        /// <summary>
        /// Releases unsafe memory resources held by an Drawing.Image instance.
        /// </summary>
        /// <param name="img">Enter the image to dispose of.  Once completed, the image variable will be null.</param>
        public static void Dispose(ref System.Drawing.Image img)
        {
            if (null == img) { return; }

            // The caller's reference is cleared before Dispose runs, so anything reading the
            // variable afterwards sees null instead of a disposed image. Calling this twice on the
            // same variable is harmless because the second call returns at the null check.
            var temp = img;
            img = null; // Set image to nothing before disposing so other threads don't use disposed image.
            temp.Dispose();
            temp = null;
        }
        /// <summary>
        /// Releases unsafe memory resources held by an Drawing.Bitmap instance.
        /// </summary>
        /// <param name="img">Enter the bitmap image to dispose of.  Once completed, the image variable will be null.</param>
        public static void Dispose(ref System.Drawing.Bitmap img)
        {
            if (null == img) { return; }

            // Same ordering as the Image overload: the ref variable becomes null first, then the
            // old object is disposed.
            var temp = img;
            img = null; // Set image to nothing before disposing so other threads don't use disposed image.
            temp.Dispose();
            temp = null;
        }
        /// <summary>
        /// Make a copy of an image in memory.
        /// </summary>
        /// <param name="img">Original image.</param>
        /// <returns>Copy of the original image.</returns>
        public static System.Drawing.Bitmap Copy(System.Drawing.Image img)
        {
            if (null == img) { return null; }

            // The "as Bitmap" cast gives null for any Image that is not a Bitmap, such as a
            // Metafile. Nothing is cloned then, and the null check below turns that case into an
            // ArgumentException naming the real type.
            System.Drawing.Bitmap source = img as Bitmap;
            System.Drawing.Bitmap clone = null == source ? null : AForge.Imaging.Image.Clone(source);
            if (null == clone)
            {
                throw new System.ArgumentException("Cannot clone image type " + img.GetType().FullName + " as a bitmap.");
            }

            return clone;
        }
        /// <summary>
        /// Make a copy of an image in memory.
        /// </summary>
        /// <param name="img">Original image.</param>
        /// <returns>Copy of the original image.</returns>
        public static System.Drawing.Bitmap Copy(System.Drawing.Bitmap img)
        {
            if (null == img) { return null; }

            System.Drawing.Bitmap clone = AForge.Imaging.Image.Clone(img);
            if (null == clone)
            {
                throw new System.ArgumentException("Cannot clone image type " + img.GetType().FullName + " as a bitmap.");
            }

            return clone;
        }
        /// <summary>
        /// Make a copy of an image in memory and convert it to a different pixel format if desired.
        /// </summary>
        /// <param name="img">Original image.</param>
        /// <param name="pf">Format for the new copy.</param>
        /// <returns>Copy of the original image in the new copy format.</returns>
        public static System.Drawing.Bitmap Copy(System.Drawing.Bitmap img, System.Drawing.Imaging.PixelFormat pf)
        {
            if (null == img) { return null; }

            System.Drawing.Bitmap clone = AForge.Imaging.Image.Clone(img, pf);
            if (null == clone)
            {
                throw new System.ArgumentException("Cannot clone image type " + img.GetType().FullName + " as a bitmap.");
            }

            return clone;
        }
        /// <summary>
        /// Invert image (negative).
        /// </summary>
        /// <param name="img">Original image.</param>
        /// <returns>New inverted copy of the image (48bpp unless already 16bpp greyscale, 24bpp or 48bpp).</returns>
        public static System.Drawing.Bitmap InvertColors(System.Drawing.Bitmap img)
        {
            System.Drawing.Bitmap tmp1 = null;
            // The Invert filter is applied in place only on these formats. Any other input is
            // widened to 48bpp, so an 8bpp or 32bpp frame comes back as a 48bpp image.
            if (img.PixelFormat == PixelFormat.Format16bppGrayScale || img.PixelFormat == PixelFormat.Format24bppRgb || img.PixelFormat == PixelFormat.Format48bppRgb)
            {
                // Clone keeps the caller's image untouched, because the filter below writes in
                // place.
                tmp1 = img.Clone() as Bitmap;
            }
            else
            {
                tmp1 = To48bpp(img);
            }
            var filter = new AForge.Imaging.Filters.Invert();
            filter.ApplyInPlace(tmp1);

            return tmp1;
        }
        /// <summary>
        /// Enhance contrast by applying histogram equalization to original image.
        /// </summary>
        /// <param name="img">Original image.</param>
        /// <returns>24bpp version of histogram equalized image.</returns>
        public static System.Drawing.Bitmap SetHistogramEqualization(System.Drawing.Bitmap img)
        {
            // To24bpp returns the same instance when the input is already 24bpp. In that case
            // equalization modifies the caller's bitmap and the return value is the same object.
            System.Drawing.Bitmap tmp1 = To24bpp(img);
            var filter = new AForge.Imaging.Filters.HistogramEqualization();
            filter.ApplyInPlace(tmp1);

            return tmp1;
        }
        /// <summary>
        /// Detect edges with the Canny edge detector.
        /// </summary>
        /// <param name="img">Original image.</param>
        /// <param name="lowThreshold">Low threshold of the edge detection.</param>
        /// <param name="highThreshold">High threshold of the edge detection.</param>
        /// <param name="sigma">Gaussian sigma of the blur applied before detection.</param>
        /// <param name="kernelSize">Size of the Gaussian blur kernel.</param>
        /// <returns>8bpp version of edge-detected image.</returns>
        public static System.Drawing.Bitmap SetCannyEdgeFilter(System.Drawing.Bitmap img, byte lowThreshold, byte highThreshold, double sigma, int kernelSize)
        {
            // The Canny detector needs 8bpp indexed input. If the input is already 8bpp, To8bpp
            // returns it unchanged, so the caller's image is overwritten in place.
            System.Drawing.Bitmap tmp1 = To8bpp(img);
            var filter = new AForge.Imaging.Filters.CannyEdgeDetector();
            filter.LowThreshold = lowThreshold;
            filter.HighThreshold = highThreshold;
            filter.GaussianSigma = sigma;
            filter.GaussianSize = kernelSize;
            filter.ApplyInPlace(tmp1);

            return tmp1;
        }
        /// <summary>
        /// Gamma correction.
        /// </summary>
        /// <param name="img">Original image.</param>
        /// <param name="gamma">Value from 0.0 (darkest) to 10.0 (lightest).</param>
        /// <returns>24bpp version of the gamma-corrected image.</returns>
        public static System.Drawing.Bitmap SetGamma(System.Drawing.Bitmap img, double gamma)
        {
            // As in SetHistogramEqualization, a 24bpp input is corrected in place and returned as
            // the same object.
            System.Drawing.Bitmap tmp1 = To24bpp(img);

            var filter = new AForge.Imaging.Filters.GammaCorrection(gamma);
            filter.ApplyInPlace(tmp1);

            return tmp1;
        }
        /// <summary>
        /// Smooth image with horizontal and vertical smoothing algorithms.
        /// </summary>
        /// <param name="img">Original image.</param>
        /// <returns>Smoothed Y channel greyscale version of the image.</returns>
        static AForge.Imaging.Filters.HorizontalRunLengthSmoothing HorizRunLengthSmoother = null;
        /// <summary>
        /// These filters are created once and shared by all calls. The static fields are set
        /// without locking.
        /// </summary>
        static AForge.Imaging.Filters.VerticalRunLengthSmoothing VertRunLengthSmoother = null;

        public static System.Drawing.Bitmap RunLengthSmooth(System.Drawing.Bitmap img)
        {
            // Both smoothers are built lazily with a gap of 2 pixels and are never rebuilt, so
            // that value is fixed for the life of the process.
            if (HorizRunLengthSmoother == null)
            {
                HorizRunLengthSmoother = new AForge.Imaging.Filters.HorizontalRunLengthSmoothing(2);
            }
            if (VertRunLengthSmoother == null)
            {
                VertRunLengthSmoother = new AForge.Imaging.Filters.VerticalRunLengthSmoothing(2);
            }
            // The input is reduced to the Y (luma) channel first. The run-length smoothers then
            // work on that 8bpp greyscale result, and each Apply returns a new bitmap; the
            // intermediate ones are disposed once the next is made.
            System.Drawing.Bitmap grey = ToYChannelGreyscale(img);
            System.Drawing.Bitmap horizontal = HorizRunLengthSmoother.Apply(grey);
            grey.Dispose();
            img = VertRunLengthSmoother.Apply(horizontal);
            horizontal.Dispose();

            return img;
        }
        /// <summary>
        /// Conservatively smooth image using a default 3x3 kernel.
        /// </summary>
        /// <param name="img">Original image to smooth.</param>
        /// <returns>Smoothed image.</returns>
        public static System.Drawing.Bitmap ConservativeSmooth(System.Drawing.Bitmap img)
        {
            // A kernel of 3 is the smallest size the ConservativeSmooth overload documents as
            // valid.
            return ConservativeSmooth(img, kernel: 3);
        }
        /// <summary>
        /// This flag is true and nothing shown here changes it, so smoothing always runs.
        /// </summary>
        static bool ImageNeedsConservativeSmoothing = true;
        static AForge.Imaging.Filters.ConservativeSmoothing ConservativeSmoother = null;
        /// <summary>
        /// Conservatively smooth image by choice of kernel size.
        /// </summary>
        /// <param name="img">Original image to smooth.</param>
        /// <param name="kernel">3,5,7,9 pixel kernel...others fail.</param>
        /// <returns>This is a wrapper for ConservativeSmoothing(kernel) and Apply.</returns>
        public static System.Drawing.Bitmap ConservativeSmooth(System.Drawing.Bitmap img, int kernel)
        {
            // The smoother is cached, and built again when a call asks for another kernel size.
            if (ImageNeedsConservativeSmoothing)
            {
                if (ConservativeSmoother == null || ConservativeSmoother.KernelSize != kernel)
                {
                    ConservativeSmoother = new AForge.Imaging.Filters.ConservativeSmoothing(kernel);
                }
                // The image is converted to 32bpp RGB before filtering, which yields a copy. The
                // caller's bitmap is never changed, the filter result is a new image, and the
                // clone is disposed once the filter has made it.
                System.Drawing.Bitmap copy = AForge.Imaging.Image.Clone(img, PixelFormat.Format32bppRgb);
                img = ConservativeSmoother.Apply(copy);
                copy.Dispose();
            }
            return img;
        }
        /// <summary>
        /// Apply erosion filter for imperfect copies protocol, skip unknown pixels.  This filter is a wrapper
        /// for AForge.Imaging.Filters.Erosion.
        /// 
        /// http://www.aforgenet.com/framework/docs/html/38d0ae8c-0b81-2edd-fc02-848e210f3bdd.htm
        /// </summary>
        /// <param name="img">Original image.</param>
        /// <param name="kernel">2 for binary 3x3 erosion, 3 for 3x3 erosion, anything else for default erosion.</param>
        /// <returns>New eroded image.</returns>
        public static System.Drawing.Bitmap SetErosion(System.Drawing.Bitmap img, int kernel)
        {
            System.Drawing.Bitmap tmp1 = null;
            if (kernel == 2)
            {
                // new Bitmap(img) makes a 32bpp copy first, which To8bpp reduces to a new greyscale
                // image, so the in-place erosion never touches the caller's image and the copy is
                // disposed.
                using (var copy = new System.Drawing.Bitmap(img)) tmp1 = To8bpp(copy);
                var filter = new AForge.Imaging.Filters.BinaryErosion3x3();
                filter.ApplyInPlace(tmp1);
            }
            else if (kernel == 3)
            {
                using (var copy = new System.Drawing.Bitmap(img)) tmp1 = To8bpp(copy);
                var filter = new AForge.Imaging.Filters.Erosion3x3();
                filter.ApplyInPlace(tmp1);
            }
            else
            {
                // Unlike InvertColors, 48bpp input is not on the pass-through list and always goes
                // through To48bpp on a copy, which produces another 48bpp clone.
                if (img.PixelFormat == PixelFormat.Format16bppGrayScale || img.PixelFormat == PixelFormat.Format24bppRgb)
                {
                    tmp1 = img.Clone() as Bitmap;
                }
                else
                {
                    using (var copy = new System.Drawing.Bitmap(img)) tmp1 = To48bpp(copy);
                }
                var filter = new AForge.Imaging.Filters.Erosion();
                filter.ApplyInPlace(tmp1);
            }

            return tmp1;
        }
        /// <summary>
        /// Crop image to a rectangle around the center.
        /// </summary>
        /// <param name="img">Original image.</param>
        /// <param name="rectsize">Numerical size to crop a rectangle from the center of the original image.</param>
        /// <returns>New cropped image, or the original if it is not larger than the rectangle.</returns>
        public static System.Drawing.Bitmap CropMiddleRect(System.Drawing.Bitmap img, System.Drawing.Size rectsize)
        {
            // If either side of the image is no larger than the rectangle, the method returns the
            // same instance and not a copy. Callers must therefore not assume they own the result.
            if (img.Width <= rectsize.Width || img.Height <= rectsize.Height) { return img; }

            // Integer division centres the crop and puts any odd pixel on the right or bottom.
            // Example: width 641 cropped to 320 gives X = 160, leaving 161 columns to the right.
            System.Drawing.Point pt = new System.Drawing.Point
            {
                X = (img.Width - rectsize.Width) / 2,
                Y = (img.Height - rectsize.Height) / 2
            };


            System.Drawing.Rectangle rect = new System.Drawing.Rectangle(pt, rectsize);

            var filter = new AForge.Imaging.Filters.Crop(rect);

            System.Drawing.Bitmap tmp1 = filter.Apply(img);
            return tmp1;
        }
        /// <summary>
        /// Adjust image size according to a proportional scaling factor.
        /// </summary>
        /// <param name="img">Original image.</param>
        /// <param name="factor">Scale the width and height by this factor. 100% = 1.0 unit = 1:1 pixels.</param>
        /// <returns>Resized image, or the original if the factor is about 1.</returns>
        public static System.Drawing.Bitmap AdjustSize(System.Drawing.Bitmap img, decimal factor)
        {
            System.Drawing.Bitmap rtn = img;
            // Factors within 1% of 1.0 count as no resize, and the original instance is returned.
            // Example: 0.995 leaves a 640x480 image as it is, while 0.5 gives 320x240.
            if (factor < 0.99m || factor > 1.01m)
            {
                // Convert.ToInt32 rounds to the nearest integer, with halves going to even.
                // Example: factor 0.75 on a height of 481 gives 360.75, which becomes 361.
                int newH = Convert.ToInt32(factor * Convert.ToDecimal(rtn.Height));
                int newW = Convert.ToInt32(factor * Convert.ToDecimal(rtn.Width));
                ResizeBicubic filter = new ResizeBicubic(newW, newH);
                // The bicubic resize is applied only to 24bpp or 8bpp indexed images. Any other
                // format is first cloned to 24bpp, so the output format can differ from the input
                // format.
                if (rtn.PixelFormat != PixelFormat.Format24bppRgb && rtn.PixelFormat != PixelFormat.Format8bppIndexed)
                {
                    rtn = AForge.Imaging.Image.Clone(rtn, PixelFormat.Format24bppRgb);
                }
                rtn = filter.Apply(rtn);
            }
            return rtn;
        }
        /// <summary>
        /// Apply dilation to the image.  This filter is a wrapper for
        /// AForge.Imaging.Filters.Dilatation
        /// 
        /// http://www.aforgenet.com/framework/docs/html/357e10dc-4e46-0496-a61f-1c9868a2de75.htm
        /// </summary>
        /// <param name="img">Original input image.</param>
        /// <param name="kernel">2 for binary 3x3 dilation, 3 for 3x3 dilation, anything else for default dilation.</param>
        /// <returns>New dilated image.</returns>
        public static System.Drawing.Bitmap SetDilation(System.Drawing.Bitmap img, int kernel)
        {
            System.Drawing.Bitmap tmp1 = null;
            if (kernel == 2)
            {
                // Unlike SetErosion, no copy is taken first. An 8bpp indexed input is dilated in
                // place and returned as the same object.
                tmp1 = To8bpp(img);
                var filter = new AForge.Imaging.Filters.BinaryDilatation3x3();
                filter.ApplyInPlace(tmp1);
            }
            else if (kernel == 3)
            {
                tmp1 = To8bpp(img);
                var filter = new AForge.Imaging.Filters.Dilatation3x3();
                filter.ApplyInPlace(tmp1);
            }
            else
            {
                if (img.PixelFormat == PixelFormat.Format16bppGrayScale || img.PixelFormat == PixelFormat.Format24bppRgb)
                {
                    tmp1 = img.Clone() as Bitmap;
                }
                else
                {
                    // A non-48bpp input is converted through a clone. A 48bpp input is also cloned
                    // by To48bpp, so only these branches leave the caller's image unchanged.
                    tmp1 = To48bpp(img);
                }
                var filter = new AForge.Imaging.Filters.Dilatation();
                filter.ApplyInPlace(tmp1);

            }
            return tmp1;
        }
        /// <summary>
        /// Nearest neighbor resizing.  This method is a wrapper for
        /// AForge.Imaging.Filters.ResizeNearestNeighbor
        /// </summary>
        /// <param name="bmp">Original image.</param>
        /// <param name="scale">Percentage to scale image.</param>
        /// <returns>New scaled image.</returns>
        public static System.Drawing.Bitmap ResizeNearestNeighbor(System.Drawing.Bitmap bmp, float scale)
        {
            // Sizes are rounded from float. Example: 640 x 0.5 gives 320. A scale small enough to
            // round a side down to 0 produces a zero-sized target for the filter.
            AForge.Imaging.Filters.ResizeNearestNeighbor filter = new AForge.Imaging.Filters.ResizeNearestNeighbor(Convert.ToInt32(bmp.Size.Width * scale), Convert.ToInt32(bmp.Size.Height * scale));
            System.Drawing.Bitmap tmp1 = filter.Apply(bmp);
            return tmp1;
        }
        /// <summary>
        /// Bilinear interpolation resizing.  This method is a wrapper for AForge.Imaging.Filters.ResizeBilinear
        /// </summary>
        /// <param name="bmp">Original image.</param>
        /// <param name="scale">Percentage to scale image.</param>
        /// <returns>New scaled image.</returns>
        public static System.Drawing.Bitmap ResizeBilinear(System.Drawing.Bitmap bmp, float scale)
        {
            AForge.Imaging.Filters.ResizeBilinear filter = new AForge.Imaging.Filters.ResizeBilinear(Convert.ToInt32(bmp.Size.Width * scale), Convert.ToInt32(bmp.Size.Height * scale));
            System.Drawing.Bitmap tmp1 = filter.Apply(bmp);
            return tmp1;
        }
        /// <summary>
        /// Convert an image to YChannel for great greyscale images.
        /// </summary>
        /// <param name="image">Image to convert.</param>
        /// <returns>New YChannel greyscale of the original image.</returns>
        public static System.Drawing.Bitmap ToYChannelGreyscale(System.Drawing.Bitmap image)
        {
            if (image == null) throw new ArgumentNullException("image");

            // Channel index 0 selects Y (luma) in AForge's YCbCr order. The result is a new 8bpp
            // greyscale image.
            AForge.Imaging.Filters.YCbCrExtractChannel filter = new AForge.Imaging.Filters.YCbCrExtractChannel(YCbCr.YIndex);

            image = filter.Apply(image);

            return image;
        }
        /// <summary>
        /// Converts to a given color depth
        /// </summary>
        /// <param name="image">Image to convert</param>
        /// <param name="colorDepth">The requested color depth</param>
        /// <returns>The converted image</returns>
        /// <remarks>based on http://www.codeproject.com/Post/32230/6-Simple-Pixel-Operation-Optimizations-in-NET-Bitm.aspx </remarks>
        public static System.Drawing.Bitmap ToColorDepth(System.Drawing.Bitmap image, System.Drawing.Imaging.PixelFormat colorDepth)
        {
            if (image == null) throw new ArgumentNullException("image");

            // The result is always a new bitmap, even when no conversion is needed.
            if (image.PixelFormat == colorDepth)
                return image.Clone() as Bitmap;
            else
                return (image.Clone(new Rectangle(new Point(0, 0), image.Size), colorDepth));

        }
        /// <summary>
        /// Converts to PixelFormat.Format48bppRgb
        /// </summary>
        /// <param name="bmp">Bitmap to convert</param>
        /// <returns>The converted image</returns>
        public static System.Drawing.Bitmap To48bpp(System.Drawing.Bitmap bmp)
        {
            if (bmp.PixelFormat == PixelFormat.Format48bppRgb)
                return bmp.Clone() as Bitmap;
            else
                return bmp.Clone(new Rectangle(new Point(0, 0), bmp.Size), PixelFormat.Format48bppRgb);
        }
        /// <summary>
        /// Converts to PixelFormat.Format32bppRgb
        /// </summary>
        /// <param name="bmp">Bitmap to convert</param>
        /// <returns>The converted image</returns>
        public static System.Drawing.Bitmap To32bpp(System.Drawing.Bitmap bmp)
        {
            if (bmp.PixelFormat == PixelFormat.Format32bppArgb ||
                bmp.PixelFormat == PixelFormat.Format32bppPArgb ||
                bmp.PixelFormat == PixelFormat.Format32bppRgb)
                return bmp.Clone() as Bitmap;
            else
                return bmp.Clone(new Rectangle(new Point(0, 0), bmp.Size), PixelFormat.Format32bppArgb);
        }
        /// <summary>
        /// Converts to PixelFormat.Format16bppArgb1555
        /// </summary>
        /// <param name="bmp">Bitmap to convert</param>
        /// <returns>The converted image</returns>
        public static System.Drawing.Bitmap To16bpp(System.Drawing.Bitmap bmp)
        {
            // This converter and the To24bpp, To8bpp, To4bpp and To1bpp converters return the
            // input instance when it already matches. For To16bpp, any 16bpp variant counts as a
            // match, so the result is not always Argb1555.
            if (
                bmp.PixelFormat == PixelFormat.Format16bppArgb1555 ||
                bmp.PixelFormat == PixelFormat.Format16bppGrayScale ||
                bmp.PixelFormat == PixelFormat.Format16bppRgb555 ||
                bmp.PixelFormat == PixelFormat.Format16bppRgb565)
                return bmp;
            else
                return bmp.Clone(new Rectangle(new Point(0, 0), bmp.Size), PixelFormat.Format16bppArgb1555);
        }
        /// <summary>
        /// Converts to PixelFormat.Format16bppGrayScale
        /// </summary>
        /// <param name="bmp">Bitmap to convert</param>
        /// <returns>The converted image</returns>
        public static System.Drawing.Bitmap To16bppGreyscale(System.Drawing.Bitmap bmp)
        {
            if (bmp.PixelFormat == PixelFormat.Format16bppGrayScale)
                return bmp.Clone() as Bitmap;
            else
                return bmp.Clone(new Rectangle(new Point(0, 0), bmp.Size), PixelFormat.Format16bppGrayScale);
        }
        /// <summary>
        /// Converts to PixelFormat.Format8bppIndexed
        /// </summary>
        /// <param name="bmp">Bitmap to convert</param>
        /// <returns>The converted image</returns>
        public static System.Drawing.Bitmap To8bppGreyscale(System.Drawing.Bitmap bmp)
        {
            // To8bpp reduces colour to luminance instead of mapping it to a palette (the graphics
            // layer cannot convert colour to 16bpp greyscale). The greyscale branch copies first;
            // an 8bpp indexed input is returned as it is.
            if (bmp.PixelFormat != PixelFormat.Format16bppGrayScale)
                bmp = To8bpp(bmp);
            else
                bmp = To8bpp(new System.Drawing.Bitmap(bmp));
            return bmp;
        }
        /// <summary>
        /// Converts to PixelFormat.Format24bppRgb
        /// </summary>
        /// <param name="bmp">Bitmap to convert</param>
        /// <returns>The converted image</returns>
        public static System.Drawing.Bitmap To24bpp(System.Drawing.Bitmap bmp)
        {
            if (bmp.PixelFormat == PixelFormat.Format24bppRgb)
                return bmp;
            else
                return bmp.Clone(new Rectangle(new Point(0, 0), bmp.Size), PixelFormat.Format24bppRgb);
        }
        /// <summary>
        /// Converts to PixelFormat.Format8bppIndexed: any other format becomes its Y channel
        /// greyscale, so 8bpp filters read intensities, not palette indices.
        /// </summary>
        /// <param name="bmp">Bitmap to convert</param>
        /// <returns>The converted image</returns>
        public static System.Drawing.Bitmap To8bpp(System.Drawing.Bitmap bmp)
        {
            if (bmp.PixelFormat == PixelFormat.Format8bppIndexed)
                return bmp;
            else
                return ToYChannelGreyscale(bmp);
        }
        /// <summary>
        /// Converts to PixelFormat.Format4bppIndexed
        /// </summary>
        /// <param name="bmp">Bitmap to convert</param>
        /// <returns>The converted image</returns>
        public static System.Drawing.Bitmap To4bpp(System.Drawing.Bitmap bmp)
        {
            if (bmp.PixelFormat == PixelFormat.Format4bppIndexed)
                return bmp;
            else
                return bmp.Clone(new Rectangle(new Point(0, 0), bmp.Size), PixelFormat.Format4bppIndexed);
        }
        /// <summary>
        /// Converts to PixelFormat.Format1bppIndexed
        /// </summary>
        /// <param name="bmp">Bitmap to convert</param>
        /// <returns>The converted image</returns>
        public static System.Drawing.Bitmap To1bpp(System.Drawing.Bitmap bmp)
        {
            if (bmp.PixelFormat == PixelFormat.Format1bppIndexed)
                return bmp;
            else
                return bmp.Clone(new Rectangle(new Point(0, 0), bmp.Size), PixelFormat.Format1bppIndexed);
        }
    }
}
