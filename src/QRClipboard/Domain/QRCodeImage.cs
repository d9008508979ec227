/*
 * Turns one camera frame into scan results. Process hands the frame to an ImageProcessPipeline
 * along with the three scan variation fields, and reads those fields back afterwards so a caller
 * can pass them on to the next frame. It then runs finder detection and decoding on the processed
 * image and fills the public result fields. When the Spy debugger is active, the processed image
 * is also submitted to it.
 */
using System;
using System.Drawing;

namespace QRClipboard.Domain
{
    /// <summary>
    /// One camera frame on its way to a decoded QR code: Process runs it through an
    /// ImageProcessPipeline with the scan variations carried over from the previous frame, then
    /// looks for finder patterns and decodes the code on the processed image.
    /// </summary>
    public class QRCodeImage
    {
        private readonly Bitmap frame;

        public QRCodeImage(Bitmap frame)
        {
            this.frame = frame;
            this.Spy = new SpyHost();
        }

        public SpyHost Spy;

        public bool ScanDoubleExposure;
        public bool ScanDoubleSize;
        public int ScanIlluminationVariant;

        public bool IsProcessed;
        public bool IsCodeFound;
        public string DecodedText = String.Empty;
        public Bitmap ProcessedImage;
        public Point[] CodeBoundingCoordinates = new Point[0];
        public Point[] LocatorCoordinates = new Point[0];
        public Point[] LocatorCoordinatesMirrored = new Point[0];
        public Point MaxCoordinates = Point.Empty;

        public void Process()
        {
            var pipeline = new ImageProcessPipeline();
            pipeline.IlluminationDoubleExpose = this.ScanDoubleExposure;
            pipeline.ScanDoubleSize = this.ScanDoubleSize;
            pipeline.IlluminationVariant = this.ScanIlluminationVariant;

            this.ProcessedImage = pipeline.Process(this.frame);

            this.ScanDoubleExposure = pipeline.IlluminationDoubleExpose;
            this.ScanDoubleSize = pipeline.ScanDoubleSize;
            this.ScanIlluminationVariant = pipeline.IlluminationVariant;

            var info = new ImageQRCodeInfo();
            info.Image = this.ProcessedImage;
            info.TryDetectFinders(true);
            this.IsCodeFound = info.TryDecode(true);
            // A null decoded text is stored as empty, so DecodedText is never null.
            this.DecodedText = info.CodeText ?? String.Empty;
            this.CodeBoundingCoordinates = info.CodeCoordinates;
            this.LocatorCoordinates = info.FinderCoordinates;

            int width = this.ProcessedImage.Width;
            this.MaxCoordinates = new Point(width, this.ProcessedImage.Height);
            // Reflects each finder point across the vertical centre line: with a width of 640, x
            // 100 becomes 540 while y stays the same.
            this.LocatorCoordinatesMirrored = Array.ConvertAll(this.LocatorCoordinates, p => new Point(width - p.X, p.Y));
            this.IsProcessed = true;

            if (this.Spy.IsActive)
            {
                // A copy is submitted because the debugger window keeps the images it is given and
                // later disposes them, while ProcessedImage stays with this object.
                this.Spy.SubmitImage(new Bitmap(this.ProcessedImage), "Processed @ " + width + "w x " + this.ProcessedImage.Height + "h" + (this.IsCodeFound ? " (code found)" : ""));
            }
        }
    }
}
