/*
 * Tests the image side of the scanner: the pipeline that crops camera frames and cycles an
 * illumination variant, the illumination statistics, the ImageTool wrappers, the multiplexing
 * processor with its scan counts, the AVI writer and screen capture. Frame builds a synthetic
 * camera picture with a centred code, and Filled builds flat horizontal stripes, so each assertion
 * traces back to known pixel values. Some tests depend on wall-clock time, the current directory
 * or a visible window, and they restore or dispose what they change.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Threading;
using QRClipboard.Domain;
using QRClipboard.Domain.Imaging;
using QRClipboard.Lib.ImageProcessing;
using Xunit;

namespace QRClipboard.Tests
{
    public class ImagingTests
    {
        /// <summary>A 640x480 frame: a colour gradient with a QR code of the text in its middle.</summary>
        internal static Bitmap Frame(string text, int codeSize = 150)
        {
            var frame = new Bitmap(640, 480, PixelFormat.Format32bppArgb);
            using (Graphics g = Graphics.FromImage(frame))
            using (var brush = new System.Drawing.Drawing2D.LinearGradientBrush(new Rectangle(0, 0, 640, 480), Color.FromArgb(70, 90, 140), Color.FromArgb(230, 220, 200), 30f))
            {
                g.FillRectangle(brush, 0, 0, 640, 480);
                // A null text gives a gradient with no code, for frames that must not decode.
                if (text != null)
                {
                    IQRCodeGenerator generator = QRCodeGeneratorProvider.Instance.GetGenerator();
                    generator.ImageSize = codeSize;
                    using (Bitmap code = generator.GenerateQRCode(text))
                    {
                        // The code is centred, so a 150-pixel code lands at (245, 165).
                        g.DrawImageUnscaled(code, (640 - code.Width) / 2, (480 - code.Height) / 2);
                    }
                }
            }
            return frame;
        }

        private static Bitmap Filled(int width, int height, params Color[] stripes)
        {
            var image = new Bitmap(width, height, PixelFormat.Format32bppArgb);
            using (Graphics g = Graphics.FromImage(image))
            {
                // Each stripe is height / stripes.Length rows tall by integer division; five
                // stripes on 100 rows are 20 rows each, and any rows left over by the division
                // keep the new bitmap's transparent pixels.
                for (int i = 0; i < stripes.Length; i++)
                    using (var brush = new SolidBrush(stripes[i]))
                        g.FillRectangle(brush, 0, i * height / stripes.Length, width, height / stripes.Length);
            }
            return image;
        }

        [Fact]
        public void PipelineCropsTheCentreAndCyclesTheIlluminationVariantOnEachRefresh()
        {
            var pipeline = new ImageProcessPipeline { ScanDoubleSize = true };
            using (Bitmap frame = Frame("pipeline"))
            {
                // With ScanDoubleSize on, the output is the central 416 by 312 of the 640 by 480
                // frame, 0.65 of each side.
                Bitmap first = pipeline.Process(frame);
                Assert.Equal(new Size(416, 312), first.Size);
                Assert.Equal(1, pipeline.IlluminationVariant);
                Assert.InRange(pipeline.IlluminationRange[0], 0, pipeline.IlluminationRange[1]);
                // Cb and Cr are mapped to zero: the frame comes out grey.
                Color pixel = first.GetPixel(20, 20);
                Assert.True(pixel.R == pixel.G && pixel.G == pixel.B, pixel.ToString());

                pipeline.Process(frame);
                Assert.Equal(1, pipeline.IlluminationVariant); // within 0.5 s the window is not refreshed

                // Sleeping 600 ms passes the half-second refresh, so the variant steps from 1 to
                // -1 and then to 0, where double exposure turns on.
                Thread.Sleep(600);
                pipeline.Process(frame);
                Assert.Equal(-1, pipeline.IlluminationVariant);
                Assert.False(pipeline.IlluminationDoubleExpose);

                Thread.Sleep(600);
                Bitmap doubled = pipeline.Process(frame);
                Assert.Equal(0, pipeline.IlluminationVariant);
                Assert.True(pipeline.IlluminationDoubleExpose);
                // Double exposure stretches the top of the window over the output instead of
                // thresholding it: the white modules come out grey.
                Assert.InRange(Enumerable.Range(0, doubled.Width).Max(x => doubled.GetPixel(x, doubled.Height / 2).R), 1, 254);

                // With ScanDoubleSize off, frames come back at their full size.
                pipeline.ScanDoubleSize = false;
                Assert.Equal(new Size(640, 480), pipeline.Process(frame).Size);
            }
        }

        [Fact]
        public void IlluminationRangeHoldsTheGreyLevelsAndLeavesOutBlack()
        {
            // Rows 0 to 59 are grey 64, rows 60 to 79 grey 192 and rows 80 to 99 black.
            using (Bitmap image = Filled(100, 100, Color.FromArgb(64, 64, 64), Color.FromArgb(64, 64, 64),
                Color.FromArgb(64, 64, 64), Color.FromArgb(192, 192, 192), Color.Black))
            {
                Assert.Equal(new[] { 64, 192 }, Images.CheckIllumination(image));
                AForge.Range range = Images.GetIlluminationRange(image);
                // The range is in fractions of 255: 64/255 is about 0.251 and 192/255 about 0.753,
                // compared to three decimal places.
                Assert.Equal(64f / 255, range.Min, 3);
                Assert.Equal(192f / 255, range.Max, 3);
                // A narrow fraction keeps only the range around the median.
                AForge.Range narrow = Images.GetIlluminationRange(image, 0.1f);
                Assert.Equal(range.Min, narrow.Min);
                Assert.Equal(range.Min, narrow.Max);
            }
        }

        [Fact]
        public void ImageToolWrappers()
        {
            using (Bitmap frame = Frame("tool"))
            {
                // The crop is centred: (640 - 200) / 2 = 220 and (480 - 100) / 2 = 190, so its
                // top-left pixel is the frame's (220, 190).
                Bitmap crop = ImageTool.CropMiddleRect(frame, new Size(200, 100));
                Assert.Equal(new Size(200, 100), crop.Size);
                Assert.Equal(frame.GetPixel(220, 190), crop.GetPixel(0, 0));
                // A requested width equal to the frame's gives back the same Bitmap instance, so
                // disposing the result disposes the frame too.
                Assert.Same(frame, ImageTool.CropMiddleRect(frame, new Size(640, 100)));

                Assert.Equal(new Size(320, 240), ImageTool.AdjustSize(frame, 0.5m).Size);
                // A factor of 0.995 returns the frame itself, not a resized copy.
                Assert.Same(frame, ImageTool.AdjustSize(frame, 0.995m));
                Assert.Equal(new Size(320, 240), ImageTool.ResizeBilinear(frame, 0.5f).Size);

                Bitmap grey = ImageTool.ToYChannelGreyscale(frame);
                Assert.Equal(PixelFormat.Format8bppIndexed, grey.PixelFormat);
                // The Y-channel conversion keeps the upper illumination level within 2 of the
                // colour frame's.
                Assert.InRange(Math.Abs(Images.CheckIllumination(frame)[1] - Images.CheckIllumination(grey)[1]), 0, 2);
            }

            // A flat 9 by 9 grey of 100 with one white pixel at the centre tests the neighbourhood
            // filters.
            using (Bitmap image = Filled(9, 9, Color.FromArgb(100, 100, 100)))
            {
                image.SetPixel(4, 4, Color.White);
                Bitmap smooth = ImageTool.ConservativeSmooth(image);
                // Conservative smoothing clamps the centre to the range of its neighbours, all
                // 100, so the white spike is removed.
                Assert.Equal(Color.FromArgb(100, 100, 100).ToArgb(), smooth.GetPixel(4, 4).ToArgb());

                // Erosion over a 3 by 3 window takes the neighbourhood minimum, so the white
                // centre falls to 100.
                Bitmap eroded = ImageTool.SetErosion(image, 3);
                Assert.Equal(100, eroded.GetPixel(4, 4).R);
                // Dilation spreads the white centre one pixel out: (3, 3) touches (4, 4) and turns
                // white, while (1, 1) is three pixels away and keeps 100.
                Bitmap dilated = ImageTool.SetDilation(image, 3);
                Assert.Equal(255, dilated.GetPixel(3, 3).R);
                Assert.Equal(100, dilated.GetPixel(1, 1).R);

                Bitmap darker = ImageTool.SetGamma(image, 0.5);
                Assert.InRange(darker.GetPixel(0, 0).R, 38, 40); // 255 * (100/255)^2
            }

            // Colour comes to the 8bpp filters as its luminance, Y = 88 for (200, 40, 40).
            using (Bitmap colour = Filled(9, 9, Color.FromArgb(200, 40, 40)))
            {
                // 0.299 * 200 + 0.587 * 40 + 0.114 * 40 = 87.84, which rounds to 88; the explicit
                // conversion and erosion on a colour image must both give that grey in an 8bpp
                // image.
                foreach (Bitmap grey in new[] { ImageTool.To8bppGreyscale(colour), ImageTool.SetErosion(colour, 3) })
                {
                    Assert.Equal(PixelFormat.Format8bppIndexed, grey.PixelFormat);
                    Assert.Equal(Color.FromArgb(88, 88, 88).ToArgb(), grey.GetPixel(4, 4).ToArgb());
                }
            }
        }

        [Fact]
        public void PreprocessorAndMultiplexingProcessorFindTheCodeAndCountIt()
        {
            using (Bitmap frame = Frame("multiplexed", 240))
            {
                var processor = new MultiplexingImageProcessor.ProcessorConfiguration();
                // One processed frame counts as one scan and, with the code found, one success;
                // the mean decode time must be above zero.
                processor.Process(frame);
                Assert.True(processor.LastDecodeFoundFinders);
                Assert.True(processor.LastDecodeFoundCode);
                Assert.Equal(1, processor.Stats.ScanCount);
                Assert.Equal(1, processor.Stats.SuccessCount);
                Assert.True(processor.Stats.MeanDecodeTicks > 0);

                using (Bitmap blank = Filled(640, 480, Color.Gray))
                {
                    // A flat grey frame is scanned but not decoded, so ScanCount rises to 2 while
                    // SuccessCount stays at 1.
                    processor.Process(blank);
                }
                Assert.False(processor.LastDecodeFoundCode);
                Assert.Equal(2, processor.Stats.ScanCount);
                Assert.Equal(1, processor.Stats.SuccessCount);

                // The default gamma of 1 leaves the rescaled centre mid-grey, not crushed to black.
                using (Bitmap plain = Frame(null))
                    Assert.InRange(new MultiplexingImageProcessor.ProcessorConfiguration().Process(plain).GetPixel(320, 240).R, 64, 192);

                // The preprocessor hands back the frame instance itself, which still decodes to
                // its text.
                ImagePreprocessorResult result = new ImagePreprocessor().Preprocess(frame);
                Assert.True(result.LastPreprocessCompleted);
                Assert.Same(frame, result.PreprocessedImage);
                var info = new ImageQRCodeInfo { Image = result.PreprocessedImage };
                Assert.True(info.TryDecode(false));
                Assert.Equal("multiplexed", info.CodeText);
            }
        }

        [Fact]
        public void VideoRecorderWritesOneFrameAvi()
        {
            // A unique temporary folder keeps the written file apart from anything else and is
            // deleted in the finally block.
            string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            Directory.CreateDirectory(folder);
            string previous = Environment.CurrentDirectory;
            try
            {
                // test() writes test.avi into the current directory, so the directory is switched
                // to the temporary folder and restored afterwards.
                Environment.CurrentDirectory = folder;
                new VideoRecorder().test();
                byte[] avi = File.ReadAllBytes(Path.Combine(folder, "test.avi"));
                // RIFF layout: bytes 0 to 3 hold 'RIFF', bytes 4 to 7 the size of everything after
                // those 8 bytes, and bytes 8 to 11 the form type 'AVI '.
                Assert.Equal("RIFF", System.Text.Encoding.ASCII.GetString(avi, 0, 4));
                Assert.Equal("AVI ", System.Text.Encoding.ASCII.GetString(avi, 8, 4));
                Assert.Equal(avi.Length - 8, BitConverter.ToInt32(avi, 4));
                // In the AVI layout the main header data starts at byte 32, after 'RIFF', 'LIST',
                // 'hdrl' and 'avih' with their sizes; total frames sits at 48, width at 64 and
                // height at 68.
                Assert.Equal(1, BitConverter.ToInt32(avi, 48));   // total frames
                Assert.Equal(320, BitConverter.ToInt32(avi, 64)); // width
                Assert.Equal(240, BitConverter.ToInt32(avi, 68)); // height
                // '00db' tags an uncompressed frame of stream 0, and the size field after it must
                // be 320 * 240 * 3 = 230400 bytes of 24-bit pixels; rows of 960 bytes need no
                // padding.
                int movi = System.Text.Encoding.ASCII.GetString(avi).IndexOf("00db");
                Assert.Equal(320 * 240 * 3, BitConverter.ToInt32(avi, movi + 4));
            }
            finally
            {
                Environment.CurrentDirectory = previous;
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void ScreenCaptureCopiesTheAskedAreaAndTheWholePrimaryScreen()
        {
            Ui.Run(() =>
            {
                // A borderless red window at (100, 100), 200 by 150, gives a known colour at known
                // screen points.
                using (var window = new System.Windows.Forms.Form
                {
                    FormBorderStyle = System.Windows.Forms.FormBorderStyle.None,
                    StartPosition = System.Windows.Forms.FormStartPosition.Manual,
                    Bounds = new Rectangle(100, 100, 200, 150),
                    BackColor = Color.Red,
                    ShowInTaskbar = false
                })
                {
                    window.Show();
                    // The window has to be painted before the other captures mean anything, so a
                    // single pixel inside it is checked first.
                    Assert.True(Ui.PumpUntil(() =>
                    {
                        using (Bitmap inside = ScreenCapture.CaptureScreen(new Rectangle(150, 150, 1, 1))) return inside.GetPixel(0, 0).ToArgb() == Color.Red.ToArgb();
                    }, 5));

                    // The area starts 10 pixels above and left of the window: its (30, 30) is
                    // screen (120, 120), inside the red window, and its (0, 0) is screen (90, 90),
                    // outside it.
                    using (Bitmap edge = ScreenCapture.CaptureScreen(new Rectangle(90, 90, 40, 40)))
                    {
                        Assert.Equal(new Size(40, 40), edge.Size);
                        Assert.Equal(Color.Red.ToArgb(), edge.GetPixel(30, 30).ToArgb());
                        Assert.NotEqual(Color.Red.ToArgb(), edge.GetPixel(0, 0).ToArgb());
                    }
                    // With no area given, the whole primary screen is captured at its full size.
                    using (Bitmap screen = ScreenCapture.CaptureScreen())
                    {
                        Assert.Equal(System.Windows.Forms.Screen.PrimaryScreen.Bounds.Size, screen.Size);
                    }
                }
            });
        }
    }
}
