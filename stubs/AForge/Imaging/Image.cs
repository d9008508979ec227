// Stand-in for AForge.NET's AForge.Imaging.Image (stubs/): bitmap cloning through System.Drawing.
using System.Drawing;
using System.Drawing.Imaging;

namespace AForge.Imaging
{
    /// <summary>
    /// Copies bitmaps, converts between RGB and YCbCr, and builds a luminance histogram, reading
    /// pixels through Pixels.
    /// </summary>
    public static class Image
    {
        /// <summary>A new bitmap with the same pixels and format.</summary>
        public static Bitmap Clone(Bitmap source)
        {
            return source.Clone(new Rectangle(0, 0, source.Width, source.Height), source.PixelFormat);
        }

        /// <summary>A new bitmap with the same pixels in the given format.</summary>
        public static Bitmap Clone(Bitmap source, PixelFormat format)
        {
            if (format == PixelFormat.Format8bppIndexed)
            {
                return Pixels.Read(source).ToBitmap(true);
            }

            var result = new Bitmap(source.Width, source.Height, format);
            if (source.PixelFormat == PixelFormat.Format8bppIndexed)
            {
                Bitmap argb = Pixels.Read(source).ToBitmap(false);
                DrawOnto(argb, result);
                argb.Dispose();
            }
            else
            {
                DrawOnto(source, result);
            }
            return result;
        }

        private static void DrawOnto(Bitmap source, Bitmap target)
        {
            using (Graphics g = Graphics.FromImage(target))
            {
                g.DrawImage(source, new Rectangle(0, 0, target.Width, target.Height), 0, 0, source.Width, source.Height, GraphicsUnit.Pixel);
            }
        }
    }

    public static class YCbCr
    {
        public const short YIndex = 0;
        public const short CbIndex = 1;
        public const short CrIndex = 2;

        /// <summary>Y in 0..1 and Cb, Cr in -0.5..0.5 from 8-bit RGB.</summary>
        public static void FromRgb(int argb, out float y, out float cb, out float cr)
        {
            float r = ((argb >> 16) & 255) / 255f, g = ((argb >> 8) & 255) / 255f, b = (argb & 255) / 255f;
            y = 0.2989f * r + 0.5866f * g + 0.1145f * b;
            cb = -0.1687f * r - 0.3313f * g + 0.5000f * b;
            cr = 0.5000f * r - 0.4184f * g - 0.0816f * b;
        }

        public static int ToRgb(float y, float cb, float cr)
        {
            return Pixels.Rgb((int)((y + 1.402f * cr) * 255 + 0.5f),
                (int)((y - 0.34414f * cb - 0.71414f * cr) * 255 + 0.5f),
                (int)((y + 1.772f * cb) * 255 + 0.5f));
        }
    }

    /// <summary>Luminance statistics of an image in YCbCr space.</summary>
    public class ImageStatisticsYCbCr
    {
        /// <summary>
        /// Only YWithoutBlack is built here. AForge's class also gives the Y, Cb and Cr histograms,
        /// each with and without black, and the pixel counts.
        /// </summary>
        public ImageStatisticsYCbCr(Bitmap image)
        {
            Pixels p = Pixels.Read(image);
            var counts = new int[256];
            foreach (int argb in p.Argb)
            {
                if ((argb & 0xFFFFFF) == 0) continue;
                YCbCr.FromRgb(argb, out float y, out float cb, out float cr);
                counts[(int)(y * 255 + 0.5f)]++;
            }
            YWithoutBlack = new AForge.Math.ContinuousHistogram(counts, new Range(0, 1));
        }

        /// <summary>Histogram of Y (0..1) over the pixels that are not black.</summary>
        public AForge.Math.ContinuousHistogram YWithoutBlack { get; private set; }
    }
}
