using AForge.Imaging.Filters;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Diagnostics;
using System.Drawing.Imaging;
using System.Linq;
namespace QRClipboard.Domain.Imaging
{
    #region Image processing

    #region ImagePreprocessor

    /// <summary>
    /// Holds parameter and stats objects and runs a preprocessing pass. Each call to Preprocess
    /// returns a fresh result object, and the Last* fields on this class are never written by the
    /// methods shown.
    /// </summary>
    public class ImagePreprocessor
    {
        public ImageProcessParameters Parameters = new ImageProcessParameters();
        public ImageProcessParameterValues ParamValues = new ImageProcessParameterValues();
        public ImageProcessStats Stats = new ImageProcessStats();

        public long LastPreprocessStartTicks;  //The local time in ticks of when the last preprocessing started
        public long LastPreprocessEndTicks;    //The local time in ticks when the last preprocessing completed
        public long LastPreprocessTicks;       //The time elapsed between the last start and end
        public bool LastPreprocessCompleted;

        public bool LastPreprocessIlluminationOk;
        public bool LastPreprocessFoundFinders;

        // Filter instances.
        protected AForge.Imaging.Filters.YCbCrLinear IlluminationRescaler;

        /// <summary>
        /// Analyzes an image and adjusts it according to the current set of parameters.  The resultant image
        /// data is returned in a new instance of ImagePreprocessorResult.  No data about the original image
        /// will be stored inside the ImagePreProcess class.
        /// </summary>
        /// <param name="img">Original image to analyze.</param>
        /// <returns>An instance of ImagePreprocessorResult containing the result of the preprocessing attempt.</returns>
        public ImagePreprocessorResult Preprocess(System.Drawing.Bitmap img)
        {
            ImagePreprocessorResult rtn = new ImagePreprocessorResult();
            // The timing uses DateTime.Now ticks, where one tick is 100 ns. A change to the system
            // clock between start and end can make the elapsed value wrong or negative.
            rtn.LastPreprocessStartTicks = DateTime.Now.Ticks;
            // The result keeps a reference to the caller's bitmap, not a copy, so disposing the
            // original also invalidates OriginalImage.
            rtn.OriginalImage = img;
            AForge.Range rangeValues;
            // PreprocessedImage is currently the same instance as OriginalImage, because
            // PreProcessIllumination returns its input.
            rtn.PreprocessedImage = PreProcessIllumination(img, out rangeValues);
            rtn.IlluminationRange = rangeValues;
            // Finder detection runs on the illumination output, so it must follow the illumination
            // step.
            rtn.FinderCoordinates = this.PreProcessFinders(rtn.PreprocessedImage);
            rtn.LastPreprocessEndTicks = DateTime.Now.Ticks;
            rtn.LastPreprocessTicks = rtn.LastPreprocessEndTicks - rtn.LastPreprocessStartTicks;
            rtn.LastPreprocessCompleted = true;
            return rtn;
        }
        /// <summary>
        /// Fetch an image and normalize its illumination.  Currently the original image is returned
        /// unchanged with an empty illumination range.
        /// </summary>
        /// <param name="img">Original image to pre-process.</param>
        /// <param name="illuminationRange">The lighting intensity range of the pre-processed image.</param>
        /// <returns>The pre-processed image.</returns>
        public System.Drawing.Bitmap PreProcessIllumination(System.Drawing.Bitmap img, out AForge.Range illuminationRange)
        {
            System.Drawing.Bitmap rtn = img;
            // A zero-width range marks that no measurement was taken. Callers must not divide by
            // its length.
            illuminationRange = new AForge.Range(0f, 0f);
            return rtn;
        }
        /// <summary>
        /// Used to find the finder patterns inside an image.
        /// </summary>
        /// <param name="img">Image in which to find the finder pattern points.</param>
        /// <returns>An array of Point structures describing the locations of the finders.  Currently
        /// the array is always empty.</returns>
        public Point[] PreProcessFinders(System.Drawing.Bitmap img)
        {
            // Always empty, so callers must handle a zero-length array and not index into it.
            Point[] rtn = new Point[0];
            return rtn;
        }
    }
    /// <summary>
    /// Simple class to contain the results of an image analysis.
    /// </summary>
    public class ImagePreprocessorResult
    {
        public Bitmap OriginalImage;
        public Bitmap PreprocessedImage;
        public long LastPreprocessStartTicks;  //The local time in ticks of when the last preprocessing started
        public long LastPreprocessEndTicks;    //The local time in ticks when the last preprocessing completed
        public long LastPreprocessTicks;       //The time elapsed between the last start and end
        public bool LastPreprocessCompleted;

        public bool LastPreprocessIlluminationOk;
        public bool LastPreprocessFoundFinders;
        /// <summary>
        /// This is set when the result object is created, which is slightly before
        /// LastPreprocessStartTicks.
        /// </summary>
        public System.DateTime DTProcessed = System.DateTime.Now;
        public AForge.Range IlluminationRange = new AForge.Range(0, 0);

        public Point[] FinderCoordinates = new Point[] { };
    }

    #endregion
    #region ImageProcessor

    class ImageProcessor
    {
    }

    #endregion
    #region Parameter types

    /// <summary>
    /// Base class for integer parameters.  This class keeps track of
    /// all the metadata describing a single integer configuration setting.
    /// </summary>
    public class IntImageProcessParameter
    {
        /// <summary>
        /// The default value of this parameter when validating a configuration.
        /// </summary>
        public long DefaultValue;
        /// <summary>
        /// Minimum valid value it may be set to when chosing a valid configuration.
        /// </summary>
        public long ValueRangeMinimum;
        /// <summary>
        /// Maximum valid value it may be set to when chosing a valid configuration.
        /// </summary>
        public long ValueRangeMaximum;
        /// <summary>
        /// If true, then the full range of values between the minimum
        /// and maximum inclusive may be chosen.  If false, only the
        /// values defined in SampleRangeValues may be chosen.
        /// </summary>
        public bool IsContinuousRange;
        /// <summary>
        /// Used to track feedback data about whether the provided value was successful.
        /// </summary>
        public long PreviousPreferredValue;
        /// <summary>
        /// Used to track feedback data about whether the provided value was successful.
        /// </summary>
        public int PreviousProcessingOutcome;
        /// <summary>
        /// Sample values within the range that may be chosen.
        /// </summary>
        public IList<long> SampleRangeValues = new List<long>();

        public IntImageProcessParameter()
        {
        }

        /// <summary>
        /// The sample values are copied into a new list, so later changes to the array passed in do
        /// not affect the parameter. The constructor does not check that the default or the samples
        /// lie within min and max.
        /// </summary>
        public IntImageProcessParameter(long initialDefault, long min, long max, bool isContinuousValueRange, params long[] sampleValues)
        {
            this.DefaultValue = initialDefault;
            this.ValueRangeMinimum = min;
            this.ValueRangeMaximum = max;
            this.IsContinuousRange = isContinuousValueRange;
            this.SampleRangeValues = new List<long>(sampleValues.AsEnumerable<long>());
        }
    }
    /// <summary>
    /// Base class for floating point (double) parameters.  This class
    /// keeps track of all the metadata describing a single floating 
    /// point (double-precision) configuration setting.
    /// </summary>
    public class FloatImageProcessParameter
    {
        /// <summary>
        /// The default value of this parameter when validating a configuration.
        /// </summary>
        public double DefaultValue;
        /// <summary>
        /// Minimum valid value it may be set to when chosing a valid configuration.
        /// </summary>
        public double ValueRangeMinimum;
        /// <summary>
        /// Maximum valid value it may be set to when chosing a valid configuration.
        /// </summary>
        public double ValueRangeMaximum;
        /// <summary>
        /// If true, then the full range of values between the minimum
        /// and maximum inclusive may be chosen.  If false, only the
        /// values defined in SampleRangeValues may be chosen.
        /// </summary>
        public bool IsContinuousRange;
        /// <summary>
        /// Used to track feedback data about whether the provided value was successful.
        /// </summary>
        public double PreviousPreferredValue;
        /// <summary>
        /// Used to track feedback data about whether the provided value was successful.
        /// </summary>
        public int PreviousProcessingOutcome;
        /// <summary>
        /// Sample values within the range that may be chosen.
        /// </summary>
        public IList<double> SampleRangeValues = new List<double>();

        public FloatImageProcessParameter()
        {
        }

        public FloatImageProcessParameter(double initialDefault, double min, double max, bool isContinuousValueRange, params double[] sampleValues)
        {
            this.DefaultValue = initialDefault;
            this.ValueRangeMinimum = min;
            this.ValueRangeMaximum = max;
            this.IsContinuousRange = isContinuousValueRange;
            this.SampleRangeValues = new List<double>(sampleValues.AsEnumerable<double>());
        }
    }
    /// <summary>
    /// Base class for bool (yes/no) parameters.  This class
    /// keeps track of all the metadata describing a single bool
    /// (2-state) configuration setting.
    /// </summary>
    public class BoolImageProcessParameter
    {
        /// <summary>
        /// The default value of this parameter when validating a configuration.
        /// </summary>
        public bool DefaultValue;
        /// <summary>
        /// Minimum valid value it may be set to when chosing a valid configuration.
        /// </summary>
        public bool ValueRangeMinimum;
        /// <summary>
        /// Maximum valid value it may be set to when chosing a valid configuration.
        /// </summary>
        public bool ValueRangeMaximum = true;
        /// <summary>
        /// If true, then the full range of values between the minimum
        /// and maximum inclusive may be chosen.  If false, only the
        /// values defined in SampleRangeValues may be chosen.
        /// </summary>
        public bool IsContinuousRange;
        /// <summary>
        /// Used to track feedback data about whether the provided value was successful.
        /// </summary>
        public bool PreviousPreferredValue;
        /// <summary>
        /// Used to track feedback data about whether the provided value was successful.
        /// </summary>
        public int PreviousProcessingOutcome;
        /// <summary>
        /// Sample values within the range that may be chosen.
        /// </summary>
        public IList<bool> SampleRangeValues = new List<bool>();

        public BoolImageProcessParameter()
        {
        }

        /// <summary>
        /// A boolean setting is modelled as a discrete range with exactly two samples, false and
        /// true.
        /// </summary>
        public BoolImageProcessParameter(bool initialDefault)
        {
            this.DefaultValue = initialDefault;
            this.ValueRangeMinimum = false;
            this.ValueRangeMaximum = true;
            this.IsContinuousRange = false;
            this.SampleRangeValues = new List<bool>(new bool[] { false, true });
        }
    }

    #endregion
    #region ImageProcessParameters

    /// <summary>
    /// Individual parameter values used in executing image preprocessing ahead of QR code decoding.  
    /// These are placed into a single class to make it easier to transmit and store as a set.
    /// </summary>
    public class ImageProcessParameters
    {
        /// <summary>
        /// Pixel size of area sample in corner for measuring illumination when adjusting brightness.
        /// </summary>
        public IntImageProcessParameter InputLightnessViewportSize = new IntImageProcessParameter(
            initialDefault: 48, min: 32, max: 96, isContinuousValueRange: true,
            sampleValues: new long[]
            { 32, 40, 48, 56, 64, 72, 96 });
        /// <summary>
        /// Portion of the sampled pixels used when measuring the illumination range.
        /// </summary>
        public FloatImageProcessParameter InputLightnessSamplePercent = new FloatImageProcessParameter(
            initialDefault: 0.95f, min: 0.5, max: 0.99f, isContinuousValueRange: true,
            sampleValues: new double[]
            { 0.5, 0.65f, 0.75, 0.85f, 0.90f, 0.95f });
        /// <summary>
        /// Shrink or grow the range of lightness calculated on the sample.
        /// </summary>
        public FloatImageProcessParameter InputLightnessShift = new FloatImageProcessParameter(
            initialDefault: 1f, min: 0.65f, max: 1.35f, isContinuousValueRange: true,
            sampleValues: new double[]
            { 0.65f, 0.75, 0.85f, 0.93f, 1.0, 1.05f, 1.15f, 1.25, 1.35f  });
        /// <summary>
        /// Shrink or grow the range of darkness calculated on the sample.
        /// </summary>
        public FloatImageProcessParameter InputDarknessShift = new FloatImageProcessParameter(
            initialDefault: 1f, min: 0.65f, max: 1.35f, isContinuousValueRange: true,
            sampleValues: new double[]
            { 0.65f, 0.75, 0.85f, 0.93f, 1.0, 1.05f, 1.15f, 1.25, 1.35f });
        /// <summary>
        /// Apply gamma correction to image.
        /// </summary>
        public FloatImageProcessParameter InputGammaShift = new FloatImageProcessParameter(
            initialDefault: 1.0f, min: 0.7f, max: 1.5f, isContinuousValueRange: true,
            sampleValues: new double[]
            { 0.7f, 0.8f, 0.9f, 1.0, 1.1f, 1.2f, 1.35f, 1.5 });
        /// <summary>
        /// These kernel sizes are the ones ConservativeSmooth documents as valid: odd values from 3
        /// to 9.
        /// </summary>
        public IntImageProcessParameter InputSmoothing = new IntImageProcessParameter(
            initialDefault: 3, min: 3, max: 9, isContinuousValueRange: false,
            sampleValues: new long[]
            { 3, 5, 7, 9 });
        public IntImageProcessParameter InputSharpening = new IntImageProcessParameter(
            initialDefault: 3, min: 3, max: 9, isContinuousValueRange: false, 
            sampleValues: new long[]
            { 3, 5, 7, 9 });
        /// <summary>
        /// Ignore image on pixel edges by this percent factor (crop all sides by this amount).
        /// </summary>
        public FloatImageProcessParameter InputScanViewportSizeFactor = new FloatImageProcessParameter(
            initialDefault: 1f, min: 0.65f, max: 1.5, isContinuousValueRange: true,
            sampleValues: new double[]
            { 0.65f, 0.77f, 0.9f, 1.0, 1.1f, 1.2f, 1.35f, 1.5 });
        /// <summary>
        /// When false, only scan for QR codes at 100% scale.  If true, attempt decoding the QR code
        /// at multiple scales with and without image filters applied.
        /// </summary>
        public BoolImageProcessParameter DeepCodeScan = new BoolImageProcessParameter(initialDefault: false);

        public ImageProcessParameters()
        {
        }
    }
    /// <summary>
    /// A list of current values used by a image preprocessor instance and all
    /// payloads it transmits or receives while processing the image.
    /// </summary>
    public class ImageProcessParameterValues
    {
        /// <summary>
        /// Pixel size of area sample in corner for measuring illumination when adjusting brightness.
        /// </summary>
        public int InputLightnessViewportSize = 48;
        /// <summary>
        /// Portion of the sampled pixels used when measuring the illumination range.
        /// </summary>
        public float InputLightnessSamplePercent = 0.95f;
        /// <summary>
        /// Shrink or grow the range of lightness calculated on the sample.
        /// </summary>
        public float InputLightnessShift = 1f;
        /// <summary>
        /// Shrink or grow the range of darkness calculated on the sample.
        /// </summary>
        public float InputDarknessShift = 1f;
        /// <summary>
        /// Apply gamma correction to image.
        /// </summary>
        public float InputGammaShift = 1f;
        /// <summary>
        /// A value of 0 turns smoothing off in Process. Any other value is passed to
        /// ConservativeSmooth as a kernel size.
        /// </summary>
        public int InputSmoothing = 3;
        public int InputSharpening = 0;
        /// <summary>
        /// Ignore image on pixel edges by this percent factor (crop all sides by this amount).
        /// </summary>
        public float InputScanViewportSizeFactor = 1f;
        /// <summary>
        /// When false, only scan for QR codes at 100% scale.  If true, attempt decoding the QR code
        /// at multiple scales with and without image filters applied.
        /// </summary>
        public bool DeepCodeScan = false;
    }
    /// <summary>
    /// Class to manage feedback data about different parameters attempted and their
    /// cumulative success rates.
    /// </summary>
    public class ImageProcessStats
    {
        public int ScanCount = 0;
        public int SuccessCount = 0;
        public int ErrorCount = 0;
        public long MinDecodeTicks;
        public long MeanDecodeTicks;
        public long MaxDecodeTicks;
        /// <summary>
        /// Only successful decodes add an entry, storing their elapsed ticks. UpdateStats trims the
        /// list to the most recent 100 entries.
        /// </summary>
        public List<long> RecentAttemptHistory = new List<long>();
    }

    #endregion
    #region MultiplexingImageProcessor

    /// <summary>
    /// Class to manage the current configuration of processing pipelines so that many configurations
    /// for multiple input video sources can be managed at the same time.
    /// </summary>
    public class MultiplexingImageProcessor
    {
        public MultiplexingImageProcessor() { }

        /// <summary>
        /// MinRange is passed as the Cb/Cr output range of the rescaler, which collapses colour to
        /// zero so only luminance remains.
        /// </summary>
        public static AForge.Range MinRange = new AForge.Range(0, 0);
        public static AForge.Range MaxRange = new AForge.Range(0, 1);

        #region ProcessorConfiguration

        /// <summary>
        /// Holds the state for one scan configuration. Intermediate bitmaps are kept in fields
        /// between calls, so an instance should serve only one video source at a time.
        /// </summary>
        public class ProcessorConfiguration
        {
            public ImageProcessParameters Parameters = new ImageProcessParameters();
            public ImageProcessParameterValues ParamValues = new ImageProcessParameterValues();
            public ImageProcessStats Stats = new ImageProcessStats();

            public long LastDecodeStartTicks;  //The local time in ticks of when the last decode started
            public long LastDecodeEndTicks;    //The local time in ticks when the last decode completed
            public long LastDecodeTicks;       //The time elapsed between the last start and end
            public bool LastDecodeCompleted;

            public bool LastDecodeFoundFinders;
            public bool LastDecodeFoundCode;

            protected long IlluminationExpiryTicks;

            private System.Drawing.Bitmap ViewportImage;
            private System.Drawing.Bitmap SmoothImage;
            private ImageQRCodeInfo CodeInfo;
            private System.Drawing.Size ImageSampleCropRectSize = System.Drawing.Size.Empty;
            private AForge.Range InputIlluminationRange = new AForge.Range(0, 0);
            private AForge.Range AdjustedIlluminationRange = new AForge.Range(0, 0);

            // Filter instances.
            protected AForge.Imaging.Filters.YCbCrLinear IlluminationRescaler;

            #region Process QR codes

            /// <summary>
            /// Inspect an image and search for a QR code.  This is the entry point for actually preparing the
            /// image and looking for the code inside of it.  This method calls other methods to prepare the image,
            /// crop the image if there's a viewport, correct illumination, correct color gamma, smooth jagged lines
            /// along curves, and decode the QR code inside the image.
            /// </summary>
            /// <param name="img">The original image containing the QR code to inspect.</param>
            /// <returns>A potentially new instance of the original image with reduced illumination, smooth lines,
            /// cropped, or by using different color levels.</returns>
            public System.Drawing.Bitmap Process(System.Drawing.Bitmap img)
            {
                // Per-call results are reset before any work starts, so a failure partway through
                // leaves LastDecodeCompleted false.
                LastDecodeTicks = 0; LastDecodeEndTicks = 0; LastDecodeCompleted = false;
                LastDecodeFoundCode = false;
                Stats.ScanCount++;
                CodeInfo = new ImageQRCodeInfo();
                CodeInfo.Image = img;
                LastDecodeStartTicks = DateTime.Now.Ticks;
                System.Drawing.Bitmap resizedImg = img;
                // The image is cropped only when the factor is more than 1% away from 1. Example:
                // 0.65 on 640x480 asks for 416x312 from the centre.
                if (ParamValues.InputScanViewportSizeFactor < 0.99f || ParamValues.InputScanViewportSizeFactor > 1.01f)
                {
                    System.Drawing.Size CropSize = new System.Drawing.Size(Convert.ToInt32(resizedImg.Width * ParamValues.InputScanViewportSizeFactor), Convert.ToInt32(resizedImg.Height * ParamValues.InputScanViewportSizeFactor));
                    ViewportImage = ImageTool.CropMiddleRect(resizedImg, CropSize);
                    resizedImg = ViewportImage;
                }
                // The return value is ignored. The adjusted image is read from the
                // IlluminatedImage field, which AdjustIllumination always sets.
                AdjustIllumination(resizedImg);
                resizedImg = IlluminatedImage;
                CodeInfo.Image = resizedImg;
                // Decoding is attempted only when finders are found, so the smoothing cost is paid
                // only on frames that look promising.
                LastDecodeFoundFinders = CodeInfo.TryDetectFinders(ParamValues.DeepCodeScan);
                if (LastDecodeFoundFinders)
                {
                    if (ParamValues.InputSmoothing != 0)
                    {
                        SmoothImage = ImageTool.ConservativeSmooth(resizedImg, ParamValues.InputSmoothing);
                        resizedImg = SmoothImage;
                    }
                    CodeInfo.Image = resizedImg;
                    LastDecodeFoundCode = CodeInfo.TryDecode(ParamValues.DeepCodeScan);
                }
                LastDecodeEndTicks = DateTime.Now.Ticks;
                LastDecodeTicks = LastDecodeEndTicks - LastDecodeStartTicks;
                if (LastDecodeFoundCode)
                {
                    // Only successful decodes contribute timings, so the min, mean and max
                    // statistics describe successes only.
                    Stats.RecentAttemptHistory.Add(LastDecodeTicks);
                    Stats.SuccessCount++;
                }
                // Errors are counted separately from successes. A frame can be counted as a scan
                // without adding to either count.
                if (null != CodeInfo && CodeInfo.HasError) { Stats.ErrorCount++; }
                UpdateStats();
                LastDecodeCompleted = true;
                return resizedImg;
            }
            protected void UpdateStats()
            {
                // With no successes yet, the statistics stay at 0. Zero is treated as unset by the
                // checks below.
                if (Stats.RecentAttemptHistory.Count == 0) { return; }
                long timeSample = Stats.RecentAttemptHistory.Min();
                if (Stats.MinDecodeTicks <= 0 || Stats.MinDecodeTicks > timeSample) { Stats.MinDecodeTicks = timeSample; }
                timeSample = Stats.RecentAttemptHistory.Max();
                if (Stats.MaxDecodeTicks <= 0 || (Stats.MaxDecodeTicks > 0 && Stats.MaxDecodeTicks < timeSample)) { Stats.MaxDecodeTicks = timeSample; }
                // Integer division truncates the mean. Example: samples 10, 11 and 11 give 32 / 3
                // = 10.
                Stats.MeanDecodeTicks = Stats.RecentAttemptHistory.Sum() / Stats.RecentAttemptHistory.Count;
                // The mean above is computed before trimming, so it can cover up to 101 samples.
                // The min and max are also kept across trims, so they are lifetime values, not
                // values for the window.
                if (Stats.RecentAttemptHistory.Count > 100) { Stats.RecentAttemptHistory.RemoveRange(0, Stats.RecentAttemptHistory.Count - 100); }
            }
            #endregion
            #region Process illumination

            /// <summary>
            /// Crop a square sample of ParamValues.InputLightnessViewportSize pixels from the centre of the image,
            /// measure its illumination range using ParamValues.InputLightnessSamplePercent, shift that range by
            /// ParamValues.InputDarknessShift and ParamValues.InputLightnessShift, and rescale the luminance of the
            /// entire image to it.  Gamma correction is applied afterwards when ParamValues.InputGammaShift is not 1.
            /// </summary>
            /// <param name="img">Image to adjust.</param>
            /// <returns>The illumination-adjusted image.</returns>
            protected System.Drawing.Bitmap AdjustIllumination(System.Drawing.Bitmap img)
            {
                // The size is rebuilt only when the configured viewport size changes, and only
                // Height is compared because the square has equal sides.
                if (this.ImageSampleCropRectSize == System.Drawing.Size.Empty || this.ImageSampleCropRectSize.Height != ParamValues.InputLightnessViewportSize)
                {
                    this.ImageSampleCropRectSize = new System.Drawing.Size(ParamValues.InputLightnessViewportSize, ParamValues.InputLightnessViewportSize);
                }
                // If the image is no larger than the sample size, the whole image becomes the
                // sample.
                IlluminationSample = ImageTool.CropMiddleRect(img, this.ImageSampleCropRectSize);
                InputIlluminationRange = QRClipboard.Domain.Images.GetIlluminationRange(IlluminationSample, ParamValues.InputLightnessSamplePercent);
                // The shifts scale the measured bounds by multiplication. Example: a range of 0.2
                // to 0.8 with darkness 0.85 and lightness 1.15 becomes 0.17 to 0.92.
                AdjustedIlluminationRange = new AForge.Range(InputIlluminationRange.Min * ParamValues.InputDarknessShift,
                    InputIlluminationRange.Max * ParamValues.InputLightnessShift);
                if (IlluminationRescaler == null)
                {
                    // The chroma mapping is set once. Cb and Cr in 0 to 1 are mapped to 0, so the
                    // output is effectively greyscale. Only InY changes from frame to frame.
                    IlluminationRescaler = new AForge.Imaging.Filters.YCbCrLinear();
                    IlluminationRescaler.InCr = MaxRange;
                    IlluminationRescaler.InCb = MaxRange;
                    IlluminationRescaler.OutCr = MinRange;
                    IlluminationRescaler.OutCb = MinRange;
                }
                IlluminationRescaler.InY = AdjustedIlluminationRange;
                // Apply returns a new bitmap on every call. The bitmap from the previous call is
                // dropped without being disposed.
                this.IlluminatedImage = IlluminationRescaler.Apply(img);

                if (ParamValues.InputGammaShift < 0.99f || ParamValues.InputGammaShift > 1.01f)
                {
                    LevelledImage = IlluminatedImage;
                    // SetGamma converts a non-24bpp image to a new 24bpp image before correcting
                    // it. A 24bpp result is corrected in place, so LevelledImage and
                    // IlluminatedImage can then refer to the same object.
                    IlluminatedImage = QRClipboard.Domain.ImageTool.SetGamma(LevelledImage, ParamValues.InputGammaShift);
                }
                return IlluminatedImage;
            }

            private System.Drawing.Bitmap IlluminationSample;
            private System.Drawing.Bitmap LevelledImage;
            private System.Drawing.Bitmap IlluminatedImage;

            #endregion
        }
        #endregion
    }

    #endregion
    #endregion
}
