// Part of the AForge.NET stand-in (stubs/): reads a bitmap of any format into ARGB values and
// writes filter results back, so each filter works on one plain array.
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;

namespace AForge.Imaging
{
    /// <summary>
    /// Holds one ARGB value per pixel, row by row, at index y * Width + x. The indexer clamps
    /// coordinates to the nearest edge pixel. Writing to an 8bpp bitmap replaces its palette with a
    /// grey ramp from 0 to 255 and stores each pixel's luma.
    /// </summary>
    internal sealed class Pixels
    {
        public readonly int Width;
        public readonly int Height;
        public readonly int[] Argb;

        public Pixels(int width, int height)
        {
            Width = width;
            Height = height;
            Argb = new int[width * height];
        }

        public static Pixels Read(Bitmap image)
        {
            var p = new Pixels(image.Width, image.Height);
            if (image.PixelFormat == PixelFormat.Format8bppIndexed)
            {
                Color[] palette = image.Palette.Entries;
                byte[] row = ReadRows(image, PixelFormat.Format8bppIndexed, out int stride);
                for (int y = 0; y < p.Height; y++)
                    for (int x = 0; x < p.Width; x++)
                    {
                        int i = row[y * stride + x];
                        p.Argb[y * p.Width + x] = i < palette.Length ? palette[i].ToArgb() : Color.FromArgb(i, i, i).ToArgb();
                    }
                return p;
            }

            Bitmap argb = image.PixelFormat == PixelFormat.Format32bppArgb ? image : new Bitmap(image);
            var data = argb.LockBits(new Rectangle(0, 0, p.Width, p.Height), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
            for (int y = 0; y < p.Height; y++)
                Marshal.Copy(data.Scan0 + y * data.Stride, p.Argb, y * p.Width, p.Width);
            argb.UnlockBits(data);
            if (argb != image) argb.Dispose();
            return p;
        }

        private static byte[] ReadRows(Bitmap image, PixelFormat format, out int stride)
        {
            var data = image.LockBits(new Rectangle(0, 0, image.Width, image.Height), ImageLockMode.ReadOnly, format);
            stride = data.Stride;
            var bytes = new byte[stride * image.Height];
            Marshal.Copy(data.Scan0, bytes, 0, bytes.Length);
            image.UnlockBits(data);
            return bytes;
        }

        public static int Luma(int argb)
        {
            int r = (argb >> 16) & 255, g = (argb >> 8) & 255, b = argb & 255;
            return (int)(0.2125 * r + 0.7154 * g + 0.0721 * b + 0.5);
        }

        public static int Rgb(int r, int g, int b)
        {
            return unchecked((int)0xFF000000) | (Clamp(r) << 16) | (Clamp(g) << 8) | Clamp(b);
        }

        public static int Clamp(int v)
        {
            return v < 0 ? 0 : v > 255 ? 255 : v;
        }

        public int this[int x, int y]
        {
            get
            {
                x = x < 0 ? 0 : x >= Width ? Width - 1 : x;
                y = y < 0 ? 0 : y >= Height ? Height - 1 : y;
                return Argb[y * Width + x];
            }
        }

        /// <summary>A new bitmap: 8bpp greyscale when asked, else 32bpp ARGB.</summary>
        public Bitmap ToBitmap(bool greyscale)
        {
            var result = new Bitmap(Width, Height, greyscale ? PixelFormat.Format8bppIndexed : PixelFormat.Format32bppArgb);
            WriteTo(result);
            return result;
        }

        /// <summary>Writes the values into a bitmap of the same size, in that bitmap's format.</summary>
        public void WriteTo(Bitmap image)
        {
            PixelFormat format = image.PixelFormat;
            if (format == PixelFormat.Format8bppIndexed)
            {
                ColorPalette palette = image.Palette;
                for (int i = 0; i < 256 && i < palette.Entries.Length; i++) palette.Entries[i] = Color.FromArgb(i, i, i);
                image.Palette = palette;
                var data = image.LockBits(new Rectangle(0, 0, Width, Height), ImageLockMode.WriteOnly, format);
                var row = new byte[Width];
                for (int y = 0; y < Height; y++)
                {
                    for (int x = 0; x < Width; x++) row[x] = (byte)Luma(Argb[y * Width + x]);
                    Marshal.Copy(row, 0, data.Scan0 + y * data.Stride, Width);
                }
                image.UnlockBits(data);
                return;
            }

            var argbData = image.LockBits(new Rectangle(0, 0, Width, Height), ImageLockMode.WriteOnly, PixelFormat.Format32bppArgb);
            for (int y = 0; y < Height; y++)
                Marshal.Copy(Argb, y * Width, argbData.Scan0 + y * argbData.Stride, Width);
            image.UnlockBits(argbData);
        }
    }
}
