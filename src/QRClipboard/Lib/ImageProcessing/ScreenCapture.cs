using System;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Drawing.Imaging;
using System.Windows.Forms;

namespace QRClipboard.Lib.ImageProcessing
{
    /// <summary>
    /// Captures all or part of a screen into a new 32bpp ARGB bitmap that the caller must dispose.
    /// </summary>
    public class ScreenCapture
    {
        /// <summary>
        /// Supporting logging for debugging in the midle of developing my multi threading calls... 
        /// </summary>
        private StringBuilder log = new StringBuilder();

        /// <summary>
        /// Initialize the lock for multithreading - we only log to the builder above 
        /// </summary>
        private object loglock = DateTime.Now.Ticks.ToString();

        /// <summary>
        /// Captures the screen. RELY ON THE PRIMARY DISPLAY, NO SUPPORT ADDED YET FOR MUTIPLE DISPLAYS. Not difficult to add, just a future feature.
        /// </summary>
        /// <returns></returns>
        public static Bitmap CaptureScreen()
        {
            // An empty capture area means the whole screen.
            return CaptureScreen(Rectangle.Empty);
        }

        public static Bitmap CaptureScreen(int screen)
        {

          
            return CaptureScreen(screen, Rectangle.Empty);
        }

        /// <summary>
        /// Captures the screen. RELY ON THE PRIMARY DISPLAY, NO SUPPORT ADDED YET FOR MUTIPLE DISPLAYS. Not difficult to add, just a future feature.
        /// </summary>
        /// <param name="captureArea">The capture area.</param>
        /// <returns></returns>
        public static Bitmap CaptureScreen(Rectangle captureArea)
        {
            // Finds the primary screen's index in AllScreens; with one screen it stays 0.
            var primaryScreenIndex = 0;

            var screenCount = System.Windows.Forms.Screen.AllScreens.Count();
            if (screenCount > 1)
            {
                for (int i = 0; i < screenCount; ++i)
                {
                    if (System.Windows.Forms.Screen.AllScreens[i].Primary)
                    {
                        primaryScreenIndex = i;
                        break;
                    }
                }
            }

            return CaptureScreen(primaryScreenIndex, captureArea);
        }

        /// <summary>
        /// Captures the screen. RELY ON THE PRIMARY DISPLAY, NO SUPPORT ADDED YET FOR MUTIPLE DISPLAYS. Not difficult to add, just a future feature.
        /// </summary>
        /// <param name="captureArea">The capture area.</param>
        /// <returns></returns>
        public static Bitmap CaptureScreen(int screen, Rectangle captureArea)
        {
            Bitmap bmpScreenshot = null;

            var screenToCapture = System.Windows.Forms.Screen.PrimaryScreen;
            int screenCount = System.Windows.Forms.Screen.AllScreens.Count();
            if (System.Windows.Forms.Screen.AllScreens.Count() > 0)
            {
                // An out-of-range index falls back to the primary screen.
                if (screen >= 0 && screen < screenCount)
                {
                    screenToCapture = System.Windows.Forms.Screen.AllScreens[screen];
                }
            }

            // The buffer is sized to the chosen screen, and that screen's pixels are copied into it.
            using (var entireScreen = new Bitmap(screenToCapture.Bounds.Width, screenToCapture.Bounds.Height, PixelFormat.Format32bppArgb))
            {
                using (Graphics gfxAll = Graphics.FromImage(entireScreen))
                {
                    gfxAll.CopyFromScreen(screenToCapture.Bounds.X,
                                            screenToCapture.Bounds.Y,
                                            0,
                                            0,
                                            screenToCapture.Bounds.Size,
                                            CopyPixelOperation.SourceCopy);
                }

                var dstSize = captureArea;
                // An all-zero capture area selects the whole chosen screen.
                if (dstSize == Rectangle.Empty ||
                    dstSize == default(Rectangle))
                {
                    // The source rectangle below is read in buffer pixels starting at 0,0.
                    dstSize = new Rectangle(0, 0, screenToCapture.Bounds.Width, screenToCapture.Bounds.Height);
                }

                // Ownership passes to the caller. entireScreen is disposed when its using block
                // ends, after the draw.
                var targetScreen = new Bitmap(dstSize.Width, dstSize.Height, PixelFormat.Format32bppArgb);
                using (Graphics gfxCropped = Graphics.FromImage(targetScreen))
                {
                    var dstCanvas = new Rectangle(0, 0, dstSize.Width, dstSize.Height);

                    gfxCropped.DrawImage(entireScreen, dstCanvas, dstSize, GraphicsUnit.Pixel);
                }

                bmpScreenshot = targetScreen;
            }

            return bmpScreenshot;
        }

        /// <summary>
        /// Logs the activity message.
        /// </summary>
        /// <param name="msg">The MSG.</param>
        private void LogActivityMessage(string msg)
        {
            lock (loglock)
            {
                if (log == null)
                {
                    log = new StringBuilder();
                }

                log.AppendLine(msg);
            }
        }

    }
}
