/*
 * Shows a tool window with a live webcam view, decodes QR codes from its frames on a background
 * worker and, on a hit, shows the text and a regenerated QR image and can copy the text to the
 * clipboard. StartCamera resets the UI and statistics and starts the nested FormCaptureAgent,
 * which wraps the camera in an asynchronous source and keeps the newest frame under a lock. It
 * then starts DoOngoingImageMonitoring, which pulls a centred crop of each frame through
 * GetRawFrame, runs QRCodeImage over it and stores any result in fields. The loop ends on a decode
 * or when the monitoring flag is cleared. The worker's completion handler then calls StopCamera on
 * the UI thread, which tears down capture and switches to the result view or the idle view. Zoom,
 * window bounds, device choice and the scan options are saved through Configuration.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using AForge.Controls;
using AForge.Imaging.Filters;
using AForge.Video;
using AForge.Video.DirectShow;
using com.google.zxing;
using QRClipboard.Domain;
using System.Drawing;
using System.Diagnostics;
namespace QRClipboard.Views
{
	/// <summary>
	/// Popup and HidePopup are the outside entry points; the buttons and the worker's completion
	/// drive the rest, and one FormCaptureAgent built in the constructor owns the camera for the
	/// form's lifetime.
	/// </summary>
	public class QRCodeScanPopup : Form
	{
		/// <summary>
		/// Only used as the interval of the capture agent's frame-rate timer, so FramesPerSecond is
		/// recomputed about once per second.
		/// </summary>
		public const int FORM_DISPOSE_DELAY_MS = 1000;

		/// <summary>
		/// Receives the log events, statistics and images written throughout; StartCamera shows it
		/// when Configuration.ShowScannerSpyDebugger is on, and HidePopup discards its instance.
		/// </summary>
		protected SpyHost Spy;
		/// <summary>
		/// Shared by all instances and created on first use in TryDetectCodeWithinImage.
		/// </summary>
		private static com.google.zxing.qrcode.QRCodeReader qrReader;

		/// <summary>
		/// True while the worker loop should keep running; clearing it in StopImageMonitoring is
		/// what ends DoOngoingImageMonitoring, which checks it after each blocking step.
		/// </summary>
		private bool isImageMonitoringActive;
		/// <summary>
		/// Set at the end of StartCamera and cleared on dispose; while false the worker still
		/// fetches and disposes frames but skips decoding them.
		/// </summary>
		private bool isDecodingActive;
		/// <summary>
		/// Raised by the worker when a code is decoded, so the loop exits once the current frame
		/// has been cleaned up.
		/// </summary>
		private bool isStopRequested;
		/// <summary>
		/// Re-entrancy guard for StopCamera: HidePopup, called from inside StopCamera's auto-copy
		/// branch, calls StopCamera again, which returns at once because this is still true;
		/// StartCamera also refuses to run while it is set.
		/// </summary>
		private bool isStopping;
		private bool isFlipPreview;
		private bool isLastScanCopiedToClipboard;
		private bool isTryHalfSizeImageSamplesEnabled;
		private bool isPreparingVideoDevice;
		/// <summary>
		/// Counts decoded frames across all scans of this form; the frame-rate code only uses its
		/// difference between consecutive passes.
		/// </summary>
		private long scanCount;
		/// <summary>
		/// isCodeFound and scannedCodeDecodedText are written on the worker thread and read by
		/// StopCamera on the UI thread after the worker has completed.
		/// </summary>
		private bool isCodeFound;
		private string scannedCodeDecodedText;
		/// <summary>
		/// Playback zoom read by FormCaptureAgent to scale the player and to size the crop in
		/// GetRawFrame; 1.7 draws the player at 170 %.
		/// </summary>
		public float PlaybackScaleFactor;

		/// <summary>
		/// Order matters here: PlaybackScaleFactor is set before the FormCaptureAgent is built,
		/// because the agent scales the player from it at construction, and the checkboxes are
		/// preset before the lambda handlers are attached, so those lambdas do not fire during
		/// setup.
		/// </summary>
		public QRCodeScanPopup()
        {
			this.Spy = new SpyHost();

			this.CaptureImageViewport = Rectangle.Empty;
			this.scannedCodeDecodedText = String.Empty;
			this.PlaybackScaleFactor = 1.0f;

            // Creates every control, so each line below that touches a control must come after it.
            InitializeComponent();

			// set initial position and size
			this.SetInitialLocation();

			// in this case the code directly controls whether the form can close or not
			this.IsClosePermitted = false;
			
			DisplayStatsPanel.Visible = false;

			// When this changes the checkbox it fires the designer-wired
			// ShowBlankScreenCheckbox_CheckedChanged, which writes the same value back;
			// isDecodingActive is still false, so no balloon appears.
			this.IsIlluminatedBackgroundEnabled = Configuration.ShowBlankBackgroundDuringScanning;
			this.ShowBlankScreenCheckbox.Checked = Configuration.ShowBlankBackgroundDuringScanning;
			this.FlipPreviewCheckbox.Checked = this.IsScannerVideoPlaybackFlipped;
            this.CorrectLuminanceCheckbox.Checked = this.IsAutoFixIlluminanceEnabled;

			// When this changes the checkbox, AutoCopyCheckbox_CheckedChanged stores the same
			// value back into Configuration.
			this.AutoCopyCheckbox.Checked = Configuration.IsAutoCopyOnDecodeEnabled;

			Configuration.CaptureDevicePlaybackZoom = 1.7f;// GOOD size for 4:3 monitor, looks good on 16:9 as well

			// Falls back to 1.0 for a zoom outside 0.1 to 20, so 25.0 or 0.05 would become 1.0,
			// while the 1.7 set above passes unchanged.
			if (Configuration.CaptureDevicePlaybackZoom < 0.1f || Configuration.CaptureDevicePlaybackZoom > 20.0f)
			{
				Configuration.CaptureDevicePlaybackZoom = 1.0f;
			}
			this.PlaybackScaleFactor = Configuration.CaptureDevicePlaybackZoom;
				
			// With 1.7 this is 1.7 * 100 = 170, shown as "170 %".
			this.DisplayStatsZoomValLabel.Text = Convert.ToInt32(this.PlaybackScaleFactor * 100).ToString() + " %";

			// The agent takes the player and the viewport size now. With the designer sizes and
			// zoom 1.7, the 640x480 player is scaled to 1088x816 and offset to (-414, -278) inside
			// the 260x260 panel.
			captureAgent = new FormCaptureAgent(this, this.videoSourcePlayer, this.CaptureViewportPanel.Size);
			this.PlaybackScaleFactorDescaleFilter = null;
			this.PlaybackScaleFactorDescaleFilterRequired = false;

			// Closing the form ends any running scan first; StopCamera returns at once if a stop
			// is already under way.
			this.FormClosing += new FormClosingEventHandler(
				(sender, args) =>
				{
					StopCamera();
				});

			this.Disposed += new EventHandler(QRCodeScanPopup_Disposed);

			// LocationChanged and SizeChanged save the bounds only after SetInitialLocation has
			// finished, so the restore does not overwrite the stored value. They also save only
			// while the window is visible, active, in normal state and on-screen.
			this.LocationChanged += new EventHandler(
				(sender, e) =>
				{
					if (this.IsInitialLocationSet && Visible && this.IsActive && WindowState == FormWindowState.Normal && UI.IsOnscreen(this.DesktopBounds))
					{
						// only preserve saved window state on the screen (not when minimised or otherwise)
						QRClipboard.Domain.Configuration.CodeScanWindowState = QRClipboard.Domain.UI.SerializeWindowBounds(this);
					}
				});


			this.SizeChanged += new EventHandler(
				(sender, e) =>
				{
					if (this.IsInitialLocationSet && Visible && this.IsActive && WindowState == FormWindowState.Normal && UI.IsOnscreen(this.DesktopBounds))
					{
						// only preserve saved window state on the screen (not when minimised or otherwise)
						QRClipboard.Domain.Configuration.CodeScanWindowState = QRClipboard.Domain.UI.SerializeWindowBounds(this);

						// The agent keeps running and takes the new viewport size, so its frames
						// and handlers stay as they are and the player is not scaled again.
						captureAgent.Viewport = this.CaptureViewportPanel.Size;
						// The undo filter shrinks by the zoom, e.g. a 340x340 viewport at 1.7
						// gives a 200x200 filter.
						this.PlaybackScaleFactorDescaleFilter = captureAgent.GetPlaybackScaleUndoFilter();
					}

				});

			// This handler runs alongside the designer-wired one on the same checkbox. It acts
			// only while the window is shown, active and in normal state, and it fades the
			// background out at once if the option is switched off mid-scan.
			this.ShowBlankScreenCheckbox.CheckedChanged += new EventHandler(
				(object sender, EventArgs args) =>
				{
					if (this.IsInitialLocationSet && Visible && this.IsActive && WindowState == FormWindowState.Normal)
					{
						Configuration.ShowBlankBackgroundDuringScanning = ShowBlankScreenCheckbox.Checked;
						this.IsIlluminatedBackgroundEnabled = ShowBlankScreenCheckbox.Checked;
						if (this.isImageMonitoringActive && !ShowBlankScreenCheckbox.Checked)
						{
							this.ClearBlankScreen();
						}
					}
				});

			// Stores the flip option in Configuration; the agent reads it for every displayed
			// frame in VideoPlayer_NewFrame.
			this.FlipPreviewCheckbox.CheckedChanged += new EventHandler(
				(object sender, EventArgs args) =>
				{
					this.IsScannerVideoPlaybackFlipped = this.FlipPreviewCheckbox.Checked;
				});

            // Stores the brightness option in Configuration through IsAutoFixIlluminanceEnabled.
            this.CorrectLuminanceCheckbox.CheckedChanged += new EventHandler(
				(object sender, EventArgs args) =>
				{
					this.IsAutoFixIlluminanceEnabled = this.CorrectLuminanceCheckbox.Checked;
				});
        }

		/// <summary>
		/// Runs after disposal: stops decoding and capture and disposes the separate BlankScreen
		/// form if one still exists.
		/// </summary>
		private void QRCodeScanPopup_Disposed(object sender, EventArgs e)
		{
			// ensure app stops as it should, but doesn't shut down the app when this form disposes of itself
			this.isDecodingActive = false;
			this.IsActive = false;
			this.captureAgent.StopCapture();
			if (this.BlankScreen != null && !this.BlankScreen.IsDisposed)
			{
				this.BlankScreen.Dispose();
			}
		}

		#region properties


		public bool IsActive { get; set; }
		public bool IsClosePermitted { get; set; }
		public bool IsIlluminatedBackgroundEnabled { get; set; }
		/// <summary>
		/// These two properties hold no state of their own; each read and write goes straight to
		/// Configuration.
		/// </summary>
		public bool IsAutoFixIlluminanceEnabled { get { return Configuration.AutoFixIlluminance; } set { Configuration.AutoFixIlluminance = value; } }
		public bool IsScannerVideoPlaybackFlipped { get { return Configuration.IsScannerVideoPlaybackFlipped; } set { Configuration.IsScannerVideoPlaybackFlipped = value; } }

		#endregion

		/// <summary>
		/// Fades the blank background out, doing nothing when there is none or it is already
		/// hidden. The fade timer joins the container of FormDisposeTimer, so Dispose releases it
		/// with the form's components.
		/// </summary>
		protected void ClearBlankScreen()
		{
			if (this.BlankScreen == null || !this.BlankScreen.Visible) { return; }

			System.Windows.Forms.Timer fadeTimer = new System.Windows.Forms.Timer(this.FormDisposeTimer.Container);
			QRClipboard.Domain.FormFader fader = new FormFader(this.BlankScreen, fadeTimer, 160, 1, 0.01f, true);
			fader.StartFade();
		}
		protected void ShowBlankScreen()
		{
			// prevent the background brightness detector from detecting the QR code scanner's own background
            if (!IsIlluminatedBackgroundEnabled || (this.BlankScreen != null && this.BlankScreen.Visible)) { return; }

			// A new BlankScreen is created each time; the guard above prevents a second one while
			// one is visible.
			this.BlankScreen = new BlankScreen();

			System.Windows.Forms.Timer fadeTimer = new System.Windows.Forms.Timer(this.FormDisposeTimer.Container);
			QRClipboard.Domain.FormFader fader = new FormFader(this.BlankScreen, fadeTimer, 160, 0.01f, 1.0, false);
			// Starts at 0.001 opacity, so the window is effectively invisible until the fader
			// raises it.
			this.BlankScreen.Opacity = 0.001f;
			fader.StartFade();

			// Keeps the scanner above the background it has just created.
			this.BringToFront();
		}

		/// <summary>
		/// Shows the window and starts scanning at once; close permission is withdrawn again for
		/// the new session.
		/// </summary>
		public void Popup()
		{
			this.IsClosePermitted = false;
			Visible = true;
		    IsActive = true;

			this.StartCamera();
		}
		/// <summary>
		/// The reverse of Popup: stops the scan, hides the window, drops the spy and releases the
		/// images held by the three picture boxes.
		/// </summary>
		public void HidePopup()
		{
		    this.StopCamera();
		    Visible = false;
		    IsActive = false;

			// dump any spy instance
			Spy.DiscardSpyInstance();

			// CAREFUL CODING: reset background stuff to default/hidden/gone
			this.ClearBlankScreen();
			// Each image is detached from its box before it is disposed, so the box never paints a
			// disposed bitmap.
			Image img = this.QRCodePictureBox.Image;
			this.QRCodePictureBox.Image = null;
			if (img != null) { img.Dispose(); img = null; }
            img = this.WebcamPreviewPictureBox.Image;
		    this.WebcamPreviewPictureBox.Image = null;
			if (img != null) { img.Dispose(); img = null; }
			img = this.WebcamRecapturePictureBox.Image;
			this.WebcamRecapturePictureBox.Image = null;
			if (img != null) { img.Dispose(); img = null; }
		}

		/// <summary>
		/// Visible and IsActive are set first because the constructor's bounds and checkbox
		/// handlers act only while both hold.
		/// </summary>
		private void RunItAllButton_Click(object sender, EventArgs e)
		{
			Visible = true;
			IsActive = true;
			StartCamera();
		}

		private void StopItAllButton_Click(object sender, EventArgs e)
		{
			StopCamera();
		}

		private void StartCameraButton_Click(object sender, EventArgs e)
		{
			StartCamera();
		}

        private void StopCameraButton_Click(object sender, EventArgs e)
        {
            StopCamera();
        }


		#region initialising and managing the form and ensuring its visibility and location
		/// <summary>
		/// Restores the saved bounds when UI.DeserializeWindowBounds reports success. Otherwise it
		/// places the window 16 px in from the bottom-right of the primary working area, e.g. a
		/// 1920x1040 area and a 630x400 window give (1274, 624).
		/// </summary>
		private void SetInitialLocation()
		{
			string storedWindowBounds = Configuration.CodeScanWindowState;
			bool hasStoredPosition = UI.DeserializeWindowBounds(this, storedWindowBounds);

			if (!hasStoredPosition)
			{
				// no stored position: show the window in the bottom right corner
				Screen desktop = Screen.PrimaryScreen;

				Point locationPoint = new Point(desktop.WorkingArea.Right - Width - 16, desktop.WorkingArea.Bottom - Height - 16);
				
				Location = locationPoint;
			}

			// From here on the LocationChanged and SizeChanged handlers may save bounds.
			this.IsInitialLocationSet = true;
		}

		#endregion

		#region controlling the decode and monitoring processes
		/// <summary>
		/// Resets the result and statistics state, switches the panel to the scanning view, starts
		/// capture and then the worker loop. Decoding is switched on last, so frames fetched before
		/// that point are disposed unscanned.
		/// </summary>
		private void StartCamera()
		{
			// A start during StopCamera is ignored; the stop finishes first and re-enables the
			// start button.
			if (this.isStopping) { return; }

			if (Configuration.ShowScannerSpyDebugger)
			{
				Spy.ShowSpy();
			}

			this.isCodeFound = false;
			this.isStopRequested = false;
            this.isLastScanCopiedToClipboard = false;
			// Both buttons are disabled until capture and monitoring have started; the stop button
			// is re-enabled near the end.
			RunItAllButton.Enabled = false;
			StopItAllButton.Enabled = false;
			RunItAllButton.Visible = false;
			StopItAllButton.Visible = true;

			ClipboardTextLabel.Visible = false;
			this.ClipboardTextHeadingLabel.Visible = false;
			this.CopyScannedTextToClipboardButton.Visible = false;
			InfoTextLabel.Visible = true;
			this.ScanOptionsPanel.Visible = true;

			CurrentZoomLabel.Visible = false;
			ZoomBarLabel.Visible = false;
			ZoomBar.Visible = false;


			QRCodePictureBox.Image = null;
			QRCodePictureBox.Visible = false;

			// Zeroed ticks mark "no previous frame" for the frame-rate code in
			// DoOngoingImageMonitoring.
			TicksLastFrame = 0;
			TicksThisFrame = 0;
			FrameRateLast = 0;
			FrameRateThis = 0;
			FrameRate = 0;
			ScanTypeThis = "";
			FilterTypeThis = "";

			CamFrameRateLast = 0;
			CamFrameRateThis = 0;
			CamFrameRate = 0;
			// clear the image history ready for a new spy output
			Spy.ClearImageHistory();

			ClipboardTextLabel.Text = "";
			InfoTextLabel.Text = "hold the QR code up to the camera...";
			this.MessagesTextBox.Text = "Loading camera...";

			Spy.LogEvent(this, "Loading camera...");

			// Refreshes the device link, filling in a missing device name from the stored moniker.
			this.ShowLastDeviceMoniker();

			// clear the existing camera image before changing 
			if (this.SuccessfulScanCameraView != null)
			{
				this.SuccessfulScanCameraView.Dispose();
				this.SuccessfulScanCameraView = null;
			}

			// WebcamPreviewPictureBox has the same bounds as CaptureViewportPanel and lies in
			// front of it, so hiding the box reveals the live player in the panel.
			WebcamPreviewPictureBox.Visible = false;
			
			Image bm;

            // clean up previous images no longer required
            if (this.WebcamPreviewPictureBox.Image != null)
            {
                bm = this.WebcamPreviewPictureBox.Image;
                this.WebcamPreviewPictureBox.Image = null;
                bm.Dispose();
                bm = null;
            }
            
            WebcamPreviewPictureBox.SizeMode = PictureBoxSizeMode.Normal;
			

			RunItAllButton.Visible = false;
			StopItAllButton.Visible = true;
			this.DisplayStatsScanRateValLabel.Text = "";
			this.DisplayStatsScanTypeValLabel.Text = "";
			this.DisplayStatsResamplingFiltersStatLabel.Text = "";

            // Any background still showing from the last scan is faded out before a new one is
            // shown.
            ClearBlankScreen();
            if (IsIlluminatedBackgroundEnabled)
            {
                ShowBlankScreen();
            }
			else
			{
			    this.BringToFront();
			}

			// After a zoom change the agent's viewport and the undo filter are refreshed. The
			// filter is flagged as needed only when the zoom lies outside 0.99 to 1.01, so 1.7
			// needs it and 1.0 does not.
			if (this.isFormResized)
			{
				this.captureAgent.Viewport = this.CaptureViewportPanel.Size;
				this.PlaybackScaleFactorDescaleFilter = this.captureAgent.GetPlaybackScaleUndoFilter();
				this.PlaybackScaleFactorDescaleFilterRequired = Configuration.CaptureDevicePlaybackZoom < 0.99f || Configuration.CaptureDevicePlaybackZoom > 1.01f;
			    this.isFormResized = false;
			}


			// start up the camera
			captureAgent.StartCapture();

			Spy.LogEvent(this, String.Format("Selected camera: index: {0}, name:  {1}, version: {2}", 0, 0, 0));
			// The panel that shows the player, in screen coordinates; StartImageMonitoring
			// recomputes the same rectangle.
			Rectangle r = new Rectangle(this.CaptureViewportPanel.PointToScreen(new Point(0, 0)), this.CaptureViewportPanel.Size);
			Spy.LogEvent(this, String.Format("Preview coordinates: {0}, {1}  {2}w x {3}h", r.X, r.Y, r.Width, r.Height));
			this.CaptureImageViewport = r;
			// Half-size sampling needs the hidden recapture box to be wider and taller than 480.
			// StartImageMonitoring, called next, resizes that box to the viewport, so this test
			// reads the size left by the previous start, or the designer's 234x189 on the first
			// one.
			this.isTryHalfSizeImageSamplesEnabled = this.WebcamRecapturePictureBox.Width > 480 && this.WebcamRecapturePictureBox.Height > 480;
			
			// Starts the worker; from here the loop runs until a code is found or monitoring is
			// stopped.
			StartImageMonitoring();
			StopItAllButton.Enabled = true;
			this.isDecodingActive = true;
		}

		/// <summary>
		/// Called by the stop button, by the form's closing, by HidePopup and by the worker's
		/// completion. It stops monitoring and capture, then shows either the decoded result or the
		/// idle view with the last frame rates.
		/// </summary>
		private void StopCamera()
		{
			if (this.isStopping) { return; }
			this.isStopping = true;

            // Any exception in the teardown is caught and discarded, and the finally block clears
            // isStopping so a later StartCamera is not blocked.
            try
            {
			    if (isImageMonitoringActive)
			    {
				    StopImageMonitoring();
			    }
                
			    // Thread.Sleep(0) only gives up the rest of this time slice; it does not wait for
			    // the worker to finish.
			    Thread.Sleep(0); // allow for other things to occur
			    Spy.LogEvent(this, "Stopping camera...");
			    // Stops the player and camera, waiting up to about 3 seconds, and drops the last
			    // held frame.
			    captureAgent.StopCapture();
			    RunItAllButton.Visible = true;
			    StopItAllButton.Visible = false;
			    this.MessagesTextBox.Text += "Stopping camera...";

			    Image bm;

                // CAREFUL CODING: initialise to clean, reset background stuff to default/hidden/gone
				if (QRCodePictureBox.Image != null)
                {
					bm = QRCodePictureBox.Image;
					QRCodePictureBox.Image = null;
					if (bm != null)
					{
						bm.Dispose();
					}
				}

				DisplayStatsPanel.Visible = false;
				this.ClearBlankScreen();
                
			    // The worker set isCodeFound before it completed, and SuccessfulScanCameraView
			    // holds its copy of the decoded frame.
			    if (isCodeFound)
                {
					this.InfoText.Text += Environment.NewLine + "FOUND CODE:  " + scannedCodeDecodedText;
                    Spy.LogEvent(this, "FOUND CODE:  " + scannedCodeDecodedText);
                    ClipboardTextLabel.Text = scannedCodeDecodedText;
					ClipboardTextLabel.Visible = true;
                    this.CopyScannedTextToClipboardButton.Visible = true;
					ClipboardTextHeadingLabel.Visible = true;
					InfoTextLabel.Visible = false;
                    this.ScanOptionsPanel.Visible = false;

					DisplayStatsPanel.Visible = false;
					
                    // clean up previous images no longer required
					if (WebcamPreviewPictureBox.Image != null)
					{
					    bm = WebcamPreviewPictureBox.Image;
					    WebcamPreviewPictureBox.Image = null;
                        bm.Dispose();
                        bm = null;
					}

                    // The preview box now shows the decoded-frame copy kept by the worker.
                    WebcamPreviewPictureBox.Image = this.SuccessfulScanCameraView;
					WebcamPreviewPictureBox.Visible = true;

					// A fresh QR image is generated from the trimmed text and scaled into a
					// 100x100 bitmap; whitespace-only text is encoded as "(nothing)" instead.
					IQRCodeGenerator gen = QRCodeGeneratorProvider.Instance.GetGenerator();
					string str = scannedCodeDecodedText.Trim();
					if (str.Length < 1) { str = "(nothing)"; }

				    QRCodePictureBox.Image = new Bitmap(gen.GenerateQRCode(str), new Size(100, 100));
					gen = null;
					this.QRCodePictureBox.Visible = true;

                    // With auto-copy on, the text goes to the clipboard and HidePopup hides the
                    // form; its nested StopCamera call returns at once because isStopping is still
                    // true.
                    if (AutoCopyCheckbox.Checked)
                    {
                        CopyTextToClipboard(scannedCodeDecodedText);

						// get rid of stuff nicely to prevent OutOfMemory stuff
                        HidePopup();
                    }
                }
			    else
			    {
				    Spy.LogEvent(this, "NO CODE FOUND (scan was cancelled before a code could be found).");
					InfoTextLabel.Text = "click \"start scanning\" to begin...";
					ClipboardTextLabel.Visible = false;
					InfoTextLabel.Visible = true;
                    this.ScanOptionsPanel.Visible = true;

					// Shows the camera rate against the decode rate, e.g. 20 and 12.46 give "20 >
					// 12.5 frames/sec".
					double camframerate = captureAgent.FramesPerSecond;
					string msg = camframerate.ToString("0") + " > " + this.FrameRate.ToString("0.0") + " frames/sec";
					this.DisplayStatsScanRateValLabel.Text = msg;
				    Spy.LogEvent(this, "DECODE SCAN FPS: " + msg);

				    this.DisplayStatsScanTypeValLabel.Text = this.ScanTypeThis;
				    Spy.LogEvent(this, "DECODE SCAN TYPE: " + this.ScanTypeThis);
				    this.DisplayStatsResamplingFiltersStatLabel.Text = this.FilterTypeThis;
				    Spy.LogEvent(this, "DECODE SCAN FILTER: " + this.FilterTypeThis);
                }
			    Spy.LogEvent(this, "DECODE SCAN ATTEMPT COMPLETED @ " + DateTime.Now.ToLongTimeString() + " " + DateTime.Now.ToShortDateString() + Environment.NewLine + Environment.NewLine);

			    // done.
			    isStopping = false;
			    // Restores the idle button state whichever branch ran.
			    RunItAllButton.Enabled = true;
			    StopItAllButton.Enabled = false;
			    RunItAllButton.Visible = true;
			    StopItAllButton.Visible = false;
			    WebcamPreviewPictureBox.Visible = true;
            }
            catch (Exception xcp)
            {
                xcp.ToString();
            }
            finally
            {
                isStopping = false;
            }

			return;
		}


        private void CopyTextToClipboard(string text)
        {
			// The clipboard always gets scannedCodeDecodedText; the text argument only feeds the
			// balloon. Clipboard.SetText throws for null or empty text, so an empty decode is not
			// copied.
			if (!String.IsNullOrEmpty(this.scannedCodeDecodedText)) { Clipboard.SetText(this.scannedCodeDecodedText); }
            this.isLastScanCopiedToClipboard = true;

			// Pads the text with blank lines and a hint line before it is shown in the tray
			// balloon.
			text = " " + Environment.NewLine +
				   text + Environment.NewLine +
				   " " + Environment.NewLine +
				   "[ press start-c to scan another code ]";
			SystemTrayApplicationContext.Instance.ShowBalloonMessage("QRCopy copied the text shown below to the clipboard", text, 2);
        }


		/// <summary>
		/// Resets the per-scan counters and result, computes the capture geometry from the current
		/// screen positions and starts a BackgroundWorker that runs DoOngoingImageMonitoring.
		/// RunWorkerAsync is called from the UI thread, so the completion handler DoStopping runs
		/// back on that thread.
		/// </summary>
		private void StartImageMonitoring()
		{
			// Ignored while a loop is already flagged as running.
			if (isImageMonitoringActive)
			{
				return;
			}
		    this.smallScanFails = 0;
		    this.smallScanFailsTotal = 0;
		    this.largeScanFails = 0;
			this.isImageMonitoringActive = true;
			this.isStopRequested = false;
			this.isCodeFound = false;
			this.scannedCodeDecodedText = String.Empty;

			// calculate the capture area (relied upon by both the camera view and the decode scanner)
			Point m = this.PointToScreen(WebcamPreviewPictureBox.Location);
			Point n = this.captureAgent.PointToScreen(new Point(0, 0));
			// The difference between the preview box's screen position and the capture agent
			// form's screen origin.
			this.CodeAugmentationOffsetPoint = new Point(m.X - n.X, m.Y - n.Y);

			Spy.LogEvent(this, "Starting image monitoring...");
			
            this.CaptureImageViewport = CaptureViewportPanel.RectangleToScreen(new Rectangle(0, 0, CaptureViewportPanel.Width, CaptureViewportPanel.Height));

			Spy.LogEvent(this, "CAPTURE VIEWPORT:  " + this.CaptureImageViewport.Width.ToString() + "w x " + this.CaptureImageViewport.Height.ToString() + "h");
			// The recapture box is sized to the viewport; StartCamera's half-size test reads this
			// size on the next start.
			WebcamRecapturePictureBox.Width = CaptureImageViewport.Width;
			WebcamRecapturePictureBox.Height = CaptureImageViewport.Height;

            DisplayStatsPanel.Visible = true;

			// create background worker and set it to do the monitoring (this will continue while our UI has control to do whatever)
			BackgroundWorker worker = new BackgroundWorker();
			worker.DoWork += new DoWorkEventHandler(DoOngoingImageMonitoring);
			// The completion handler calls StopCamera, so every end of the loop, whether by a
			// decode, a stop or an exception, leads to the stop and the result display.
			worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(DoStopping);
			// start the background worker doing its thing
			worker.RunWorkerAsync();

			Spy.LogEvent(this, "Scan image monitoring is actively scanning for QR codes...");
		}

		/// <summary>
		/// Only clears the flag; the worker exits at its next check, and its completion then calls
		/// StopCamera.
		/// </summary>
		private void StopImageMonitoring()
		{
			if (!isImageMonitoringActive)
			{
				return;
			}

			Spy.LogEvent(this, "Stopping scan image monitoring...");

			this.isImageMonitoringActive = false;

			// give the background worker a chance to wind-down the last of its activities
			Thread.Sleep(0);

			Spy.LogEvent(this, "Scan image monitoring stopped...");
		}

		/// <summary>
		/// Runs on the UI thread when the worker finishes and performs the full stop.
		/// </summary>
		protected void DoStopping(object sender, RunWorkerCompletedEventArgs e)
		{
			StopCamera();
		}


		/// <summary>
		/// Each pass of the worker loop fetches the newest cropped frame and clones it. While
		/// decoding is on, it runs QRCodeImage over the clone and updates the rate statistics. On
		/// success it stores the text, the result image and the code geometry, then ends the loop.
		/// </summary>
		protected void DoOngoingImageMonitoring(object sender, DoWorkEventArgs e)
		{
			bool bCodeFound = false;
			try
			{
				this.isStopRequested = false;
				while (isImageMonitoringActive && !this.isStopRequested)
				{
					Application.DoEvents();
					if (!isImageMonitoringActive)
					{
						// stop OK - we're stopping asynchronously
						break;
					}

                    System.Drawing.Point vfeedLocationRelativeToViewport;
					Size sourceVideoCaptureSize;
					// GetRawFrame returns a new bitmap owned by the caller, or null before the
					// first camera frame arrives.
					Bitmap rawImage = captureAgent.GetRawFrame(out vfeedLocationRelativeToViewport, out sourceVideoCaptureSize);
					if (!isImageMonitoringActive)
					{
						// stop OK - we're stopping asynchronously
						break;
					}

					// With no frame yet the pass does nothing and the loop goes straight round
					// again.
					if (rawImage != null)
					{
						// work on our own copy of the frame
						Bitmap frameCopy = rawImage.Clone() as Bitmap;
						rawImage.Dispose();
						rawImage = frameCopy;
						frameCopy = null;

						QRCodeImage codeImage = new QRCodeImage(rawImage);
						codeImage.Spy.Spy = Spy.Spy;

						string decodedContent = String.Empty;
						DateTime dtScanStart = DateTime.Now;

						if (this.isDecodingActive)
						{
							// carry the scan variations over from frame to frame
							codeImage.ScanDoubleExposure = this.ScanDoubleExposure;
							codeImage.ScanDoubleSize = this.ScanDoubleSize;
							codeImage.ScanIlluminationVariant = this.ScanIlluminationVariant;
							codeImage.Process();
							// Written back so the next frame starts from the variant this one
							// ended on.
							this.ScanDoubleExposure = codeImage.ScanDoubleExposure;
							this.ScanDoubleSize = codeImage.ScanDoubleSize;
							this.ScanIlluminationVariant = codeImage.ScanIlluminationVariant;

							bCodeFound = codeImage.IsProcessed && codeImage.IsCodeFound;

							string illumination = "normal";
							// Maps the variant to a log label: 1 is overexpose, -1 underexpose, 2
							// double-expose and any other value normal.
							switch (codeImage.ScanIlluminationVariant)
							{
								case 1: illumination = "overexpose"; break;
								case -1: illumination = "underexpose"; break;
								case 2: illumination = "double-expose"; break;
							}
							Spy.LogStat("Illumination", illumination, this);
							Spy.LogStat("Exposure", codeImage.ScanDoubleExposure ? "double-exposed" : "normal", this);
							Spy.LogStat("Illumination Variance", ImageProcessPipeline.VariantTracker, this);

							scanCount++;
							// Ticks below 1000 mean "unset" after StartCamera zeroed them, since
							// real DateTime ticks are far larger. The first pass records the time
							// and the second records the scan count. From the third pass on,
							// FrameRate is scans since the last pass over elapsed seconds, so one
							// scan 80 ms after the last gives 1 / 0.08 = 12.5.
							if (TicksLastFrame < 1000 && TicksThisFrame < 1000)
							{
								TicksLastFrame = DateTime.Now.Ticks;
								TicksThisFrame = TicksLastFrame;
							}
							else
							{
								TicksLastFrame = TicksThisFrame;
								TicksThisFrame = DateTime.Now.Ticks;
								if (FrameRateLast == 0 && FrameRateThis == 0)
								{
									FrameRateLast = scanCount;
									FrameRateThis = FrameRateLast;
								}
								else
								{
									FrameRateLast = FrameRateThis;
									FrameRateThis = scanCount;
									FrameRate = 0;
									if (TicksThisFrame != TicksLastFrame && TicksPerSecond > 0)
									{
										double elapsedSeconds = Convert.ToDouble(TicksThisFrame - TicksLastFrame) / Convert.ToDouble(TicksPerSecond);
										FrameRate = Convert.ToDouble(FrameRateThis - FrameRateLast) / elapsedSeconds;
										if (Spy != null) { Spy.LogDecodeProcessingRate(FrameRate, this); }
									}
								}
							}

							// Covers Process and the statistics work, because dtScanStart was
							// taken before Process ran.
							TimeSpan scanTime = DateTime.Now.Subtract(dtScanStart);
							if (Spy != null) { Spy.LogDecodeProcessingRate(FrameRate, this); }
							// The whole scan time in milliseconds: a 1.2 s scan logs 1200.
							if (Spy != null) { Spy.LogDecodeTimeInMs(Convert.ToInt32(scanTime.TotalMilliseconds), this); }

							// If monitoring was stopped meanwhile, the loop ends without recording
							// this frame's result.
							if (!isImageMonitoringActive)
							{
								break;
							}

							if (bCodeFound)
							{
								// Storing the text and raising isStopRequested makes the loop exit
								// at the bottom; StopCamera later reads both fields.
								scannedCodeDecodedText = codeImage.DecodedText;
								decodedContent = scannedCodeDecodedText;
								isCodeFound = true;
								isStopRequested = true;

								// keep the decoded image to show it once the camera has stopped
								Bitmap displaybitmap = ImageTool.Copy(codeImage.ProcessedImage);
								// The preview box belongs to the UI thread, so it is read and changed there.
								this.Invoke((MethodInvoker)delegate
								{
									// clean up previous result image, if avail
									Image bm = WebcamPreviewPictureBox.Image;
									WebcamPreviewPictureBox.Image = null;
									if (bm != null) { bm.Dispose(); }

									// Zoom fit is used only when playback is magnified and the
									// result is smaller than the box both ways, e.g. a 185x185
									// result in a 260x260 box at 1.7.
									if (PlaybackScaleFactor > 1.001f && displaybitmap.Width < this.WebcamPreviewPictureBox.Width && displaybitmap.Height < this.WebcamPreviewPictureBox.Height)
									{
										WebcamPreviewPictureBox.SizeMode = PictureBoxSizeMode.Zoom;
									}
								});
								// Assigned after the synchronous Invoke returns, so it is set
								// before the worker completes and StopCamera shows it.
								this.SuccessfulScanCameraView = displaybitmap;
								displaybitmap = null;

								// Stores the code geometry from QRCodeImage together with
								// GetRawFrame's crop offset and the full camera frame size.
								this.LatestBounds = codeImage.CodeBoundingCoordinates;
								this.LatestFinderPoints = codeImage.LocatorCoordinates;
								this.LatestFinderPointsMirrored = codeImage.LocatorCoordinatesMirrored;
								this.MaxFinderBounds = codeImage.MaxCoordinates;
								this.LastVideoSourceOffset = vfeedLocationRelativeToViewport;
								this.LastVideoSourceSize = sourceVideoCaptureSize;

								// mirror the code bounds horizontally
								if (this.LatestBounds != null && this.LatestBounds.Length >= 4)
								{
									// Mirrors x around MaxCoordinates.X for the first four points
									// only, e.g. with MaxCoordinates.X at 185 an x of 40 becomes
									// 145.
									for (int n = 0; n < 4; n++)
									{
										this.LatestBounds[n] = new Point(codeImage.MaxCoordinates.X - this.LatestBounds[n].X, this.LatestBounds[n].Y);
									}
								}

								Spy.LogEvent(this, "QR DECODED:  " + decodedContent + " (" + scanTime.TotalMilliseconds.ToString() + "ms scan time; " + scanCount.ToString() + " scans in total so far)");
								Spy.LogEvent(this, "VIDEO PLAYBACK SCALE:  " + PlaybackScaleFactor.ToString());
							}
							else
							{
								// Without a result, the preview image reference is cleared
								// asynchronously and the stored geometry reset to empty arrays.
								this.BeginInvoke((MethodInvoker)delegate { WebcamPreviewPictureBox.Image = null; });
								this.LatestBounds = new Point[0];
								this.LatestFinderPoints = new Point[0];
								this.LatestFinderPointsMirrored = new Point[0];
							}
						}

						// the frame and its processed image are done with (the result keeps a copy)
						if (codeImage.ProcessedImage != null && codeImage.ProcessedImage != rawImage) { codeImage.ProcessedImage.Dispose(); }
						// The fetched frame is disposed on every pass that reaches this point,
						// after any result copy has been made.
						rawImage.Dispose();
					}

					if (isStopRequested || !isImageMonitoringActive)
					{
						break;
					}
				}
			}
			catch (Exception xcp)
			{
				// An exception ends the loop; the worker still completes and DoStopping runs.
				xcp.ToString();
			}
		}

		protected void DoOngoingImageMonitoringOLD(object sender, DoWorkEventArgs e)
		{
			bool bCodeFound = false;
			try
			{
				while (isImageMonitoringActive && !bCodeFound && !isStopRequested)
				{
					Application.DoEvents();
					if (!isImageMonitoringActive)
					{
						break;
					}

					System.Drawing.Point vfeedLocationRelativeToViewport;
					Size sourceVideoCaptureSize;
					Bitmap rawImage = captureAgent.GetRawFrame(out vfeedLocationRelativeToViewport, out sourceVideoCaptureSize);
					if (!isImageMonitoringActive)
					{
						break;
					}

					if (rawImage != null)
					{
						rawImage = pipe.Process(rawImage);

						string decodedContent = String.Empty;
						DateTime dtScanStart = DateTime.Now;

						if (this.isDecodingActive)
						{
							System.Drawing.Point[] boundary = new System.Drawing.Point[0];
							bCodeFound = TryDetectCodeWithinImage(rawImage, out decodedContent, out boundary);

							scanCount++;
							if (TicksLastFrame < 1000 && TicksThisFrame < 1000)
							{
								TicksLastFrame = DateTime.Now.Ticks;
								TicksThisFrame = TicksLastFrame;
							}
							else
							{
								TicksLastFrame = TicksThisFrame;
								TicksThisFrame = DateTime.Now.Ticks;
								if (FrameRateLast == 0 && FrameRateThis == 0)
								{
									FrameRateLast = scanCount;
									FrameRateThis = FrameRateLast;
								}
								else
								{
									FrameRateLast = FrameRateThis;
									FrameRateThis = scanCount;
									FrameRate = 0;
									if (TicksThisFrame != TicksLastFrame && TicksPerSecond > 0)
									{
										double elapsedSeconds = Convert.ToDouble(TicksThisFrame - TicksLastFrame) / Convert.ToDouble(TicksPerSecond);
										FrameRate = Convert.ToDouble(FrameRateThis - FrameRateLast) / elapsedSeconds;
										if (Spy != null) { Spy.LogDecodeProcessingRate(FrameRate, this); }
									}
								}
							}

							TimeSpan scanTime = DateTime.Now.Subtract(dtScanStart);
							if (Spy != null) { Spy.LogDecodeProcessingRate(FrameRate, this); }
							if (Spy != null) { Spy.LogDecodeTimeInMs(scanTime.Milliseconds, this); }

							if (!isImageMonitoringActive)
							{
								break;
							}

							if (bCodeFound)
							{
								scannedCodeDecodedText = decodedContent;
								isCodeFound = true;
								isStopRequested = true;

								// clean up previous result image, if avail
								Image bm = WebcamPreviewPictureBox.Image;
								WebcamPreviewPictureBox.Image = null;
								if (bm != null) { bm.Dispose(); }

								// put the decoded image of the clipboard text/code on the screen
								Bitmap displaybitmap = new Bitmap(rawImage);
								if (PlaybackScaleFactor > 1.001f && displaybitmap.Width < this.WebcamPreviewPictureBox.Width && displaybitmap.Height < this.WebcamPreviewPictureBox.Height)
								{
									WebcamPreviewPictureBox.SizeMode = PictureBoxSizeMode.Zoom;
								}
								WebcamPreviewPictureBox.Image = displaybitmap;
								DisplayStatsPanel.Visible = false;

								rawImage.Dispose();

								Spy.LogEvent(this, "QR DECODED:  " + decodedContent + " (" + scanTime.TotalMilliseconds.ToString() + "ms scan time; " + scanCount.ToString() + " scans in total so far)");
								Spy.LogEvent(this, "VIDEO PLAYBACK SCALE:  " + PlaybackScaleFactor.ToString());
								if (this.IlluminationRescaler != null)
								{
									Spy.LogEvent(this, "AMBIENT LIGHT ADJUSTMENT RANGE:  " + this.IlluminationRescaler.InY.Min.ToString() + " - " + this.IlluminationRescaler.InY.Max.ToString());
								}
							}
						}
					}

					if (isStopRequested || !isImageMonitoringActive)
					{
						break;
					}
				}
			}
			catch (Exception xcp)
			{
				xcp.ToString();
			}
		}

		#endregion
		/// <summary>
		/// These counters drive TryDetectCodeWithinImage's choice between a reduced and a full-size
		/// scan. While every attempt fails, two reduced scans are followed by one full-size scan,
		/// after which the reduced count restarts.
		/// </summary>
		private int smallScanFailsBeforeLargeScanAttempt = 2;
		private int smallScanFails = 0;
		private int smallScanFailsTotal = 0;
		private int largeScanFails = 0;
		private int smallScanSuccesses = 0;
		private int largeScanSuccesses = 0;
		/// <summary>
		/// Size of the reduced image, two thirds of the source in integer steps, so 640x480 gives
		/// 426x320.
		/// </summary>
		private	int smallW = 1;
		private int smallH = 1;
		/// <summary>
		/// Bilinear resize built in TryDetectCodeWithinImage for the reduced scan.
		/// </summary>
		private ResizeBilinear filter = null;
		private ContrastCorrection contrastFilter = new AForge.Imaging.Filters.ContrastCorrection(20);
		private GaussianSharpen focusFilter = new AForge.Imaging.Filters.GaussianSharpen(0.22f, 2); // ok for 480p
		private HistogramEqualization histoFilter = new HistogramEqualization();
		private BrightnessCorrection brightnessFilter = new BrightnessCorrection();
		private Crop cropFilter;
		private ResizeBicubic zoomFilter = new ResizeBicubic(640, 640);

		/// <summary>
		/// Decodes one image with the QR reader and the TRY_HARDER hint, choosing a reduced or a
		/// full-size attempt from the counters above. It returns true with the decoded text, plus
		/// the integer positions of the result points when there are at least four of them.
		/// </summary>
		private bool TryDetectCodeWithinImage(System.Drawing.Image image, out string code, out System.Drawing.Point[] boundary)
		{
			boundary = new System.Drawing.Point[0];
			bool bCodeFound = false;
			bool imageScaleShrink = false;
			code = String.Empty;
			Bitmap sourceImage = null;
			Bitmap scaleImage = null;
			Bitmap cropImage = null;
			// Works on a private copy of the image, which the finally block disposes.
			sourceImage = new Bitmap(image);

			// try a smaller kind of image - ie. crop out the lesser-used ultra-peripheral viewport space
			if (isTryHalfSizeImageSamplesEnabled && smallScanFails < smallScanFailsBeforeLargeScanAttempt)
			{
				if (this.filter == null || image.Width != this.filter.NewWidth || image.Height != this.filter.NewHeight)
				{
					smallW = (sourceImage.Size.Width * 2 / 3);
					smallH = (sourceImage.Size.Height * 2 / 3);
				    this.filter = new ResizeBilinear(smallW, smallH);
				}

				scaleImage = this.filter.Apply(image as Bitmap);
				if (sourceImage != null) { sourceImage.Dispose(); }
				sourceImage = scaleImage;
				imageScaleShrink = true;
			}
			else
			{
				this.smallScanFails = 0;
			}

			if (Spy.IsActive)
			{
				Image tmp = new Bitmap(sourceImage, sourceImage.Size);
				Spy.SubmitImage(tmp, "Code Scanner View @ " + sourceImage.Size.Width.ToString() + "w x " + sourceImage.Size.Height.ToString() + "h x " + captureAgent.FramesPerSecond.ToString() + "fps"); // give the spy a pic of what we're looking at too
			}
			System.Windows.Forms.Application.DoEvents(); // flush the messages queue

			// decode for "success"...
			LuminanceSource source = new RGBLuminanceSource(sourceImage, sourceImage.Width, sourceImage.Height);
			Binarizer binarizer = new com.google.zxing.common.HybridBinarizer(source);
			BinaryBitmap bitmap = new BinaryBitmap(binarizer);
			// Created once and kept in the static field for later calls.
			if (QRCodeScanPopup.qrReader == null) { QRCodeScanPopup.qrReader = new com.google.zxing.qrcode.QRCodeReader(); }
			try
			{
				Result result = null;
				// The hint table is built on the first call and reused on each call after it.
				if (this.DecoderHints == null)
				{
					if (this.DecoderHintsSource == null)
					{
						this.DecoderHintsSource = new Hashtable();
						this.DecoderHintsSource.Add(DecodeHintType.TRY_HARDER, DecodeHintType.TRY_HARDER);
					}
					this.DecoderHints = this.DecoderHintsSource;
				}
				result = qrReader.decode(bitmap, this.DecoderHints);
				// When no code is found, decode throws; the empty catch turns that into a false
				// result, and the finally block still updates the counters.
				if (result.BarcodeFormat == BarcodeFormat.QR_CODE)
				{
					if (result.Text != null)
					{
						code = result.Text;
					}
					bCodeFound = true;
						
					if (result.ResultPoints != null && result.ResultPoints.Length >= 4)
					{
						boundary = new Point[4];
						for (int n = 0; n < result.ResultPoints.Length; n++)
						{
							boundary[n] = new Point(Convert.ToInt32(result.ResultPoints[n].X), Convert.ToInt32(result.ResultPoints[n].Y));
						}
					}
				}
			}
			catch
			{
			}
			finally
			{
				if (imageScaleShrink)
				{
					// A success resets its own failure counter and a failure adds one, so two
					// failed reduced scans in a row leave smallScanFails at 2 and force the next
					// call to full size.
					smallScanFails = bCodeFound ? 0 : smallScanFails + 1;
					smallScanFailsTotal = bCodeFound ? 0 : smallScanFailsTotal + 1;
					if (bCodeFound) { smallScanSuccesses++; }
				}
				else
				{ 
					largeScanFails = bCodeFound ? 0 : largeScanFails + 1;
					if (bCodeFound) { largeScanSuccesses++; }
				}

				if (sourceImage != null && sourceImage != image)
				{
					sourceImage.Dispose();
				}
				if (scaleImage != null && scaleImage != image)
				{
					scaleImage.Dispose();
				}
				if (cropImage != null && cropImage != image)
				{
					cropImage.Dispose();
				}
			}

			return bCodeFound;
		}

		private void AutoCopyCheckbox_CheckedChanged(object sender, EventArgs e)
		{
			Configuration.IsAutoCopyOnDecodeEnabled = this.AutoCopyCheckbox.Checked;
		}

		#region debugger buttons

        private void StartReadingCodeButton_Click(object sender, EventArgs e)
        {
            this.isDecodingActive = true;
            Spy.LogEvent(this, "Decoding...");
        }
        private void StopReadingCodeButton_Click(object sender, EventArgs e)
        {
            this.isDecodingActive = false;
            Spy.LogEvent(this, "Stopped decoding...");
        }

        private void StartMonitoringCameraOutputButton_Click(object sender, EventArgs e)
        {
            StartImageMonitoring();
        }

        private void StopMonitoringCameraOutputButton_Click(object sender, EventArgs e)
        {
            StopImageMonitoring();
		}

		private void FlipPreviewCheckbox_CheckedChanged(object sender, EventArgs e)
		{
			this.isFlipPreview = FlipPreviewCheckbox.Checked;
		}

        /// <summary>
        /// The clipboard receives scannedCodeDecodedText, the label text feeds the balloon, and
        /// then the form is hidden.
        /// </summary>
        private void CopyScannedTextToClipboardButton_Click(object sender, EventArgs e)
        {
            CopyTextToClipboard(this.ClipboardTextLabel.Text);
            HidePopup();
        }

        private void CameraDeviceButton_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
		    PrepareVideoDevice();
	    }

    	private void CameraDeviceButton_Click(object sender, EventArgs e)
	    {
		    PrepareVideoDevice();
	    }

		/// <summary>
		/// Shows the device dialog, one at a time thanks to isPreparingVideoDevice. A new,
		/// non-empty moniker is stored along with its device name. The result is true for a new
		/// choice, or when an earlier moniker is still stored, so cancelling with a saved camera
		/// also returns true.
		/// </summary>
		protected bool PrepareVideoDevice()
		{
			bool gotDevice = false;
			if (!this.isPreparingVideoDevice)
			{
				this.isPreparingVideoDevice = true;
				try
				{
					AForge.Video.DirectShow.VideoCaptureDeviceForm form = new AForge.Video.DirectShow.VideoCaptureDeviceForm();
					if (form.ShowDialog(this) == System.Windows.Forms.DialogResult.OK)
					{
						// Picking the device already stored changes nothing here, but the stored
						// moniker still makes the method return true below.
						if (!String.IsNullOrEmpty(form.VideoDeviceMoniker) && !String.Equals(form.VideoDeviceMoniker, QRClipboard.Domain.Configuration.LastCaptureDeviceMoniker))
						{
							QRClipboard.Domain.Configuration.LastCaptureDeviceMoniker = form.VideoDeviceMoniker;

							// set last used device name unconditionally after user interaction selection
							AForge.Video.DirectShow.FilterInfo info = new AForge.Video.DirectShow.FilterInfo(form.VideoDeviceMoniker);
							if (info != null)
							{
								QRClipboard.Domain.Configuration.LastCaptureDeviceName = info.Name;
								Spy.LogEvent(this, "Using capture device " + info.Name);
							}
							gotDevice = true;
						}
					}

					form.Dispose();

					// make sure the device label reflects the last chosen device
					this.ShowLastDeviceMoniker();

					if (!gotDevice && !String.IsNullOrEmpty(QRClipboard.Domain.Configuration.LastCaptureDeviceMoniker))
					{
						Spy.LogEvent(this, "Using last used capture device " + QRClipboard.Domain.Configuration.LastCaptureDeviceMoniker);
						gotDevice = true; 
					}
				}
			    finally
			    {
					// Cleared even if the dialog throws, so later clicks can open it again.
					this.isPreparingVideoDevice = false;
			    }
			}
			return gotDevice;
		}

		/// <summary>
		/// Sets the device link text from the stored device name. When only the moniker is known,
		/// the name is derived from it and cached in Configuration; with neither, the link asks the
		/// user to select a camera.
		/// </summary>
		public void ShowLastDeviceMoniker()
		{
			Spy.LogEvent(this, "ShowLastDeviceMoniker:  showing last used device if available...");
			string lastKnownName = QRClipboard.Domain.Configuration.LastCaptureDeviceName;
			if (String.IsNullOrEmpty(lastKnownName))
			{
				// the device name is not known, give it one from the device name
				if (!String.IsNullOrEmpty(QRClipboard.Domain.Configuration.LastCaptureDeviceMoniker))
				{
					// use the device as the clickety button label
					AForge.Video.DirectShow.FilterInfo info = new AForge.Video.DirectShow.FilterInfo(QRClipboard.Domain.Configuration.LastCaptureDeviceMoniker);
					if (info != null)
					{
						QRClipboard.Domain.Configuration.LastCaptureDeviceName = info.Name;
						lastKnownName = info.Name;
					}
				}
			}
			if (String.IsNullOrEmpty(lastKnownName))
			{
				Spy.LogEvent(this, "ShowLastDeviceMoniker:  last used device name is not available.");
				CameraDeviceButton.Text = "click to select camera";
			}
			else
			{
				Spy.LogEvent(this, "ShowLastDeviceMoniker:  using last used device name " + lastKnownName);
				CameraDeviceButton.Text = lastKnownName;
			}
		}

		private void ZoomBar_Scroll(object sender, EventArgs e)
		{
			int zoom = this.ZoomBar.Value;
			// Passes the bar's integer position, which picks the int overload of SetZoomLevel.
			SetZoomLevel(zoom);
		}

		protected void SetZoomLevel(double zoom)
		{
			// this is a SET from other zoom controls, so we don't reset them.
			int zoombasevalue = this.ZoomBar.Value;
			if (Configuration.CaptureDevicePlaybackZoom < 0.95f) { zoombasevalue = Convert.ToInt32(Configuration.CaptureDevicePlaybackZoom) * 10; }
			else if (Configuration.CaptureDevicePlaybackZoom > 1.05f) { zoombasevalue = Convert.ToInt32(Configuration.CaptureDevicePlaybackZoom); }
			else { zoombasevalue = 10; }
			SetZoomLevel(zoombasevalue);
		}
		/// <summary>
		/// Maps a bar position from 1 to 19 onto a zoom factor, with 10 as 100 %. Below 10 each
		/// step is 10 %, e.g. 4 gives 0.4 and "40%"; above 10 each step adds 1x, e.g. 13 gives 4x
		/// and 19 gives 10x. The factor is saved to Configuration, and a position that differs from
		/// the bar's value sets isFormResized for the next StartCamera.
		/// </summary>
		protected void SetZoomLevel(int zoom)
		{
			Spy.LogEvent(this, "ZOOM SetZoomLevel requested:  " + zoom.ToString());
			int v = zoom;
			const int bin = 10;
			if (v != this.ZoomBar.Value)
			{
				this.isFormResized = true;
			}
			if (v < bin)
			{
				this.PlaybackScaleFactor = v * 0.10f;

				// "value" is percentage - change must appear in hundreds
				// EG 1 = 10%, 2 = 20%, 3 = 30%, 4 = 40%, 5 = 50% ... 9 = 90%
				this.CurrentZoomLabel.Text = (v * 10).ToString() + "%";
			}
			else if (v > bin)
			{
				this.PlaybackScaleFactor = (v - bin + 1) * 1f;

				// "value" is greater than the center value (100%), it denotes magnifying
				// $muliples of the video image dramatically (up to 10x zooms are available)
				this.CurrentZoomLabel.Text = (this.PlaybackScaleFactor).ToString() + "x";
			}
			else
			{ 
				// center value - unsized video image (no magnification, no 110% or 90% sizing adjustments - actualsize)
				this.PlaybackScaleFactor = 1;

				this.CurrentZoomLabel.Text = "100%";
			}
			Configuration.CaptureDevicePlaybackZoom = this.PlaybackScaleFactor;
			Spy.LogEvent(this, "ZOOM level has been set to:  " + this.PlaybackScaleFactor.ToString());
		}


		#endregion

		private void QRCodeScanPopup_DoubleClick(object sender, EventArgs e)
		{
			// Double-clicking the form switches the spy on in Configuration, so StartCamera shows
			// it from the next scan on.
			Configuration.ShowScannerSpyDebugger = true;
			Spy.PrepareSpyInstance();
		}

		/// <summary>
		/// Runs alongside the constructor's lambda on the same checkbox. During a scan, switching
		/// the option on only shows a balloon, because ShowBlankScreen runs from StartCamera.
		/// </summary>
		private void ShowBlankScreenCheckbox_CheckedChanged(object sender, EventArgs e)
		{

			if (this.isDecodingActive && ShowBlankScreenCheckbox.Checked)
			{
				string msg = "\r\nThe illuminating background will appear the next time you scan a QR code.\r\n ";
				QRClipboard.Domain.SystemTrayApplicationContext.Instance.ShowBalloonMessage("QRCopy Code Scanner", msg, 1);
			}

			IsIlluminatedBackgroundEnabled = ShowBlankScreenCheckbox.Checked;
			Configuration.ShowBlankBackgroundDuringScanning = ShowBlankScreenCheckbox.Checked;
		}

        #region property definitions

        #region properties
		private BrightnessCorrection BrightnessFilter;
		private YCbCrExtractChannel LuminanceFilter = new YCbCrExtractChannel(AForge.Imaging.YCbCr.YIndex);
		private ResizeBilinear Resize64Filter = new ResizeBilinear(96, 96);
		private YCbCrLinear IlluminationRescaler = new YCbCrLinear();

		private ImageProcessPipeline pipe = new ImageProcessPipeline();

		private bool IsInitialLocationSet;

		/// <summary>
		/// Scan variants the worker loop carries from frame to frame; StartCamera and
		/// StartImageMonitoring leave them as they were, so a new scan begins with the last scan's
		/// variant.
		/// </summary>
		public int ScanIlluminationVariant;
		public bool ScanDoubleExposure;
		public bool ScanDoubleSize;

		/// <summary>
		/// Created once in the constructor; it owns the camera source, the player scaling and the
		/// newest frame.
		/// </summary>
		private QRCodeScanPopup.FormCaptureAgent captureAgent = null;

        private BlankScreen BlankScreen = null;

		/// <summary>
		/// Geometry of the last decoded code; it is reset to empty arrays on each decoded frame
		/// without a result.
		/// </summary>
		private System.Drawing.Point[] LatestBounds = new System.Drawing.Point[0];
		private System.Drawing.Point[] LatestFinderPoints = new System.Drawing.Point[0];
		private System.Drawing.Point[] LatestFinderPointsMirrored = new System.Drawing.Point[0];
		private System.Drawing.Point MaxFinderBounds = Point.Empty;
		private System.Drawing.Point LastVideoSourceOffset = Point.Empty;
		private System.Drawing.Size LastVideoSourceSize = Size.Empty;
		/// <summary>
		/// Set by SetZoomLevel, then read and cleared by StartCamera.
		/// </summary>
		private bool isFormResized = false;
        private Rectangle CaptureImageViewport = Rectangle.Empty;
		private bool PlaybackScaleFactorDescaleFilterRequired = false;
		private ResizeBilinear PlaybackScaleFactorDescaleFilter = null;

		/// <summary>
		/// DecoderHints is the table passed to the reader, filled from DecoderHintsSource on first
		/// use.
		/// </summary>
		private Hashtable DecoderHints;
		private Hashtable DecoderHintsSource;

        /// <summary>
        /// 10,000,000, since each DateTime tick is 100 ns.
        /// </summary>
        private long TicksPerSecond = TimeSpan.FromSeconds(1).Ticks;
		private long TicksLastFrame = 0;
		private long TicksThisFrame = 0;
		private double FrameRateLast = 0;
		private double FrameRateThis = 0;
		private double FrameRate = 0;
		private string ScanTypeThis = "";
		private string FilterTypeThis = "";

		private double CamFrameRateLast = 0;
		private double CamFrameRateThis = 0;
		private double CamFrameRate = 0;
		/// <summary>
		/// Copy of the processed frame from the last decode, shown by StopCamera and disposed by
		/// the next StartCamera.
		/// </summary>
		private System.Drawing.Bitmap SuccessfulScanCameraView = null;
		private System.Drawing.Point CodeAugmentationOffsetPoint = System.Drawing.Point.Empty;
        private bool ImageNeedsSmoothing = true;
        private BilateralSmoothing smoothingFilter;
        private bool ImageNeedsSharpening = true;
        private GaussianSharpen sharpenFilter;
		
		private bool IsIlluminationReady;
		private int[] IlluminationRange = new int[] { -1, -1 };
        private bool IlluminationNeedsBrightness;
        private bool IlluminationNeedsRescale;
        private long IlluminationNextCheckDTTicks = DateTime.Now.Ticks;
		private long IlluminationNextCheckIntervalTicks = TimeSpan.FromSeconds(2).Ticks;
		#endregion  
        #endregion

		#region designer

		private System.ComponentModel.IContainer components = null;
		private System.Windows.Forms.TextBox MessagesTextBox;
		private System.Windows.Forms.TextBox InfoText;
		private System.Windows.Forms.Button RunItAllButton;
		private System.Windows.Forms.Button StopItAllButton;
		private System.Windows.Forms.Label ClipboardTextLabel;
		private System.Windows.Forms.Label InfoTextLabel;
		private System.Windows.Forms.PictureBox QRCodePictureBox;
		private System.Windows.Forms.Label ClipboardTextHeadingLabel;
		private System.Windows.Forms.Button CopyScannedTextToClipboardButton;
		private System.Windows.Forms.Panel CaptureViewportPanel;
		private System.Windows.Forms.PictureBox WebcamPreviewPictureBox;
		private AForge.Controls.VideoSourcePlayer videoSourcePlayer;
		private System.Windows.Forms.CheckBox AutoCopyCheckbox;
		private System.Windows.Forms.Panel OldStuffPanel;
		private System.Windows.Forms.Button StopReadingCodeButton;
		private System.Windows.Forms.Button StartReadingCodeButton;
		private System.Windows.Forms.Button StopCameraButton;
		private System.Windows.Forms.Button StartCameraButton;
		private System.Windows.Forms.PictureBox WebcamRecapturePictureBox;
		private System.Windows.Forms.Button TakeSnapshotButton;
		private System.Windows.Forms.Button StopMonitoringCameraOutputButton;
		private System.Windows.Forms.Button StartMonitoringCameraOutputButton;
		private System.Windows.Forms.ListBox CameraListBox;
		private System.Windows.Forms.TrackBar ZoomBar;
		private System.Windows.Forms.Label ZoomBarLabel;
		private System.Windows.Forms.Label CurrentZoomLabel;
		private System.Windows.Forms.Timer FormDisposeTimer;
		private System.Windows.Forms.Panel DisplayStatsPanel;
		private System.Windows.Forms.Label DisplayStatsCaptionsLabel;
		public System.Windows.Forms.Label DisplayStatsResamplingFiltersStatLabel;
		public System.Windows.Forms.Label DisplayStatsScanTypeValLabel;
		public System.Windows.Forms.Label DisplayStatsScanRateValLabel;
		public System.Windows.Forms.Label DisplayStatsZoomValLabel;
		private System.Windows.Forms.Panel ScanOptionsPanel;
		private System.Windows.Forms.CheckBox CorrectLuminanceCheckbox;
		private System.Windows.Forms.CheckBox FlipPreviewCheckbox;
		private System.Windows.Forms.CheckBox ShowBlankScreenCheckbox;
		private System.Windows.Forms.Label ShowBlankScreenLabel;
		private System.Windows.Forms.LinkLabel CameraDeviceButton;
		private System.Windows.Forms.Label CameraTextLabel;

		/// <summary>
		/// Disposing the designer container also releases the fade timers created with
		/// FormDisposeTimer's container.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Lays out the controls. WebcamPreviewPictureBox is added before CaptureViewportPanel, so
		/// it lies in front of the panel at the same bounds. The 640x480 player sits at (-130,
		/// -130) inside the 260x260 panel, so only part of it shows.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(QRCodeScanPopup));
			this.MessagesTextBox = new System.Windows.Forms.TextBox();
			this.InfoText = new System.Windows.Forms.TextBox();
			this.RunItAllButton = new System.Windows.Forms.Button();
			this.StopItAllButton = new System.Windows.Forms.Button();
			this.ClipboardTextLabel = new System.Windows.Forms.Label();
			this.InfoTextLabel = new System.Windows.Forms.Label();
			this.QRCodePictureBox = new System.Windows.Forms.PictureBox();
			this.ClipboardTextHeadingLabel = new System.Windows.Forms.Label();
			this.CopyScannedTextToClipboardButton = new System.Windows.Forms.Button();
			this.CaptureViewportPanel = new System.Windows.Forms.Panel();
			this.videoSourcePlayer = new AForge.Controls.VideoSourcePlayer();
			this.WebcamPreviewPictureBox = new System.Windows.Forms.PictureBox();
			this.AutoCopyCheckbox = new System.Windows.Forms.CheckBox();
			this.OldStuffPanel = new System.Windows.Forms.Panel();
			this.StopReadingCodeButton = new System.Windows.Forms.Button();
			this.StartReadingCodeButton = new System.Windows.Forms.Button();
			this.StopCameraButton = new System.Windows.Forms.Button();
			this.StartCameraButton = new System.Windows.Forms.Button();
			this.WebcamRecapturePictureBox = new System.Windows.Forms.PictureBox();
			this.TakeSnapshotButton = new System.Windows.Forms.Button();
			this.StopMonitoringCameraOutputButton = new System.Windows.Forms.Button();
			this.StartMonitoringCameraOutputButton = new System.Windows.Forms.Button();
			this.CameraListBox = new System.Windows.Forms.ListBox();
			this.ZoomBar = new System.Windows.Forms.TrackBar();
			this.ZoomBarLabel = new System.Windows.Forms.Label();
			this.CurrentZoomLabel = new System.Windows.Forms.Label();
			this.FormDisposeTimer = new System.Windows.Forms.Timer(this.components);
			this.DisplayStatsPanel = new System.Windows.Forms.Panel();
			this.DisplayStatsResamplingFiltersStatLabel = new System.Windows.Forms.Label();
			this.DisplayStatsScanTypeValLabel = new System.Windows.Forms.Label();
			this.DisplayStatsScanRateValLabel = new System.Windows.Forms.Label();
			this.DisplayStatsZoomValLabel = new System.Windows.Forms.Label();
			this.DisplayStatsCaptionsLabel = new System.Windows.Forms.Label();
			this.ScanOptionsPanel = new System.Windows.Forms.Panel();
			this.CorrectLuminanceCheckbox = new System.Windows.Forms.CheckBox();
			this.FlipPreviewCheckbox = new System.Windows.Forms.CheckBox();
			this.ShowBlankScreenCheckbox = new System.Windows.Forms.CheckBox();
			this.ShowBlankScreenLabel = new System.Windows.Forms.Label();
			this.CameraDeviceButton = new System.Windows.Forms.LinkLabel();
			this.CameraTextLabel = new System.Windows.Forms.Label();
			((System.ComponentModel.ISupportInitialize)(this.QRCodePictureBox)).BeginInit();
			this.CaptureViewportPanel.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.WebcamPreviewPictureBox)).BeginInit();
			this.OldStuffPanel.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.WebcamRecapturePictureBox)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.ZoomBar)).BeginInit();
			this.DisplayStatsPanel.SuspendLayout();
			this.ScanOptionsPanel.SuspendLayout();
			this.SuspendLayout();
			// 
			// MessagesTextBox
			// 
			this.MessagesTextBox.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.MessagesTextBox.Font = new System.Drawing.Font("Verdana", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.MessagesTextBox.ForeColor = System.Drawing.SystemColors.GrayText;
			this.MessagesTextBox.Location = new System.Drawing.Point(36, 476);
			this.MessagesTextBox.Multiline = true;
			this.MessagesTextBox.Name = "MessagesTextBox";
			this.MessagesTextBox.ScrollBars = System.Windows.Forms.ScrollBars.Both;
			this.MessagesTextBox.Size = new System.Drawing.Size(544, 83);
			this.MessagesTextBox.TabIndex = 4;
			this.MessagesTextBox.Visible = false;
			// 
			// InfoText
			// 
			this.InfoText.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.InfoText.Font = new System.Drawing.Font("Verdana", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.InfoText.ForeColor = System.Drawing.SystemColors.GrayText;
			this.InfoText.Location = new System.Drawing.Point(36, 565);
			this.InfoText.Multiline = true;
			this.InfoText.Name = "InfoText";
			this.InfoText.ScrollBars = System.Windows.Forms.ScrollBars.Both;
			this.InfoText.Size = new System.Drawing.Size(544, 70);
			this.InfoText.TabIndex = 6;
			// 
			// RunItAllButton
			// 
			this.RunItAllButton.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
			this.RunItAllButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.RunItAllButton.ForeColor = System.Drawing.SystemColors.GrayText;
			this.RunItAllButton.Location = new System.Drawing.Point(35, 311);
			this.RunItAllButton.Name = "RunItAllButton";
			this.RunItAllButton.Size = new System.Drawing.Size(260, 23);
			this.RunItAllButton.TabIndex = 13;
			this.RunItAllButton.Text = "&start scanning";
			this.RunItAllButton.UseVisualStyleBackColor = true;
			this.RunItAllButton.Click += new System.EventHandler(this.RunItAllButton_Click);
			// 
			// StopItAllButton
			// 
			this.StopItAllButton.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
			this.StopItAllButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.StopItAllButton.ForeColor = System.Drawing.Color.OrangeRed;
			this.StopItAllButton.Location = new System.Drawing.Point(35, 311);
			this.StopItAllButton.Name = "StopItAllButton";
			this.StopItAllButton.Size = new System.Drawing.Size(260, 23);
			this.StopItAllButton.TabIndex = 14;
			this.StopItAllButton.Text = "&stop scanning";
			this.StopItAllButton.UseVisualStyleBackColor = true;
			this.StopItAllButton.Visible = false;
			this.StopItAllButton.Click += new System.EventHandler(this.StopItAllButton_Click);
			// 
			// ClipboardTextLabel
			// 
			this.ClipboardTextLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Right)));
			this.ClipboardTextLabel.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.ClipboardTextLabel.Font = new System.Drawing.Font("Segoe UI", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.ClipboardTextLabel.ForeColor = System.Drawing.Color.OrangeRed;
			this.ClipboardTextLabel.Location = new System.Drawing.Point(329, 140);
			this.ClipboardTextLabel.Name = "ClipboardTextLabel";
			this.ClipboardTextLabel.Padding = new System.Windows.Forms.Padding(2);
			this.ClipboardTextLabel.Size = new System.Drawing.Size(250, 112);
			this.ClipboardTextLabel.TabIndex = 16;
			this.ClipboardTextLabel.Text = "asdf asdf asdf";
			// 
			// InfoTextLabel
			// 
			this.InfoTextLabel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.InfoTextLabel.Font = new System.Drawing.Font("Segoe UI", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.InfoTextLabel.ForeColor = System.Drawing.SystemColors.HotTrack;
			this.InfoTextLabel.Location = new System.Drawing.Point(322, 32);
			this.InfoTextLabel.Name = "InfoTextLabel";
			this.InfoTextLabel.Padding = new System.Windows.Forms.Padding(2);
			this.InfoTextLabel.Size = new System.Drawing.Size(257, 50);
			this.InfoTextLabel.TabIndex = 17;
			this.InfoTextLabel.Text = "hold the QR code up to the camera...";
			// 
			// QRCodePictureBox
			// 
			this.QRCodePictureBox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.QRCodePictureBox.BackColor = System.Drawing.Color.White;
			this.QRCodePictureBox.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.QRCodePictureBox.Location = new System.Drawing.Point(329, 60);
			this.QRCodePictureBox.Name = "QRCodePictureBox";
			this.QRCodePictureBox.Padding = new System.Windows.Forms.Padding(5, 5, 0, 0);
			this.QRCodePictureBox.Size = new System.Drawing.Size(64, 64);
			this.QRCodePictureBox.TabIndex = 18;
			this.QRCodePictureBox.TabStop = false;
			this.QRCodePictureBox.Visible = false;
			// 
			// ClipboardTextHeadingLabel
			// 
			this.ClipboardTextHeadingLabel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.ClipboardTextHeadingLabel.Font = new System.Drawing.Font("Segoe UI Light", 16F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.ClipboardTextHeadingLabel.ForeColor = System.Drawing.SystemColors.GrayText;
			this.ClipboardTextHeadingLabel.Location = new System.Drawing.Point(396, 60);
			this.ClipboardTextHeadingLabel.Margin = new System.Windows.Forms.Padding(0);
			this.ClipboardTextHeadingLabel.Name = "ClipboardTextHeadingLabel";
			this.ClipboardTextHeadingLabel.Padding = new System.Windows.Forms.Padding(0, 0, 0, 3);
			this.ClipboardTextHeadingLabel.Size = new System.Drawing.Size(183, 64);
			this.ClipboardTextHeadingLabel.TabIndex = 20;
			this.ClipboardTextHeadingLabel.Text = "Decoded Text";
			this.ClipboardTextHeadingLabel.TextAlign = System.Drawing.ContentAlignment.BottomLeft;
			// 
			// CopyScannedTextToClipboardButton
			// 
			this.CopyScannedTextToClipboardButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.CopyScannedTextToClipboardButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.CopyScannedTextToClipboardButton.ForeColor = System.Drawing.SystemColors.HotTrack;
			this.CopyScannedTextToClipboardButton.Location = new System.Drawing.Point(450, 269);
			this.CopyScannedTextToClipboardButton.Name = "CopyScannedTextToClipboardButton";
			this.CopyScannedTextToClipboardButton.Size = new System.Drawing.Size(129, 23);
			this.CopyScannedTextToClipboardButton.TabIndex = 21;
			this.CopyScannedTextToClipboardButton.Text = "&copy text to clipboard";
			this.CopyScannedTextToClipboardButton.UseVisualStyleBackColor = true;
			this.CopyScannedTextToClipboardButton.Click += new System.EventHandler(this.CopyScannedTextToClipboardButton_Click);
			// 
			// CaptureViewportPanel
			// 
			this.CaptureViewportPanel.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
			this.CaptureViewportPanel.Controls.Add(this.videoSourcePlayer);
			this.CaptureViewportPanel.Location = new System.Drawing.Point(35, 32);
			this.CaptureViewportPanel.Name = "CaptureViewportPanel";
			this.CaptureViewportPanel.Size = new System.Drawing.Size(260, 260);
			this.CaptureViewportPanel.TabIndex = 22;
			// 
			// videoSourcePlayer
			// 
			this.videoSourcePlayer.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
			this.videoSourcePlayer.BackColor = System.Drawing.SystemColors.ControlDarkDark;
			this.videoSourcePlayer.ForeColor = System.Drawing.Color.White;
			this.videoSourcePlayer.Location = new System.Drawing.Point(-130, -130);
			this.videoSourcePlayer.Name = "videoSourcePlayer";
			this.videoSourcePlayer.Size = new System.Drawing.Size(640, 480);
			this.videoSourcePlayer.TabIndex = 24;
			this.videoSourcePlayer.VideoSource = null;
			// 
			// WebcamPreviewPictureBox
			// 
			this.WebcamPreviewPictureBox.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
			this.WebcamPreviewPictureBox.Location = new System.Drawing.Point(35, 32);
			this.WebcamPreviewPictureBox.Name = "WebcamPreviewPictureBox";
			this.WebcamPreviewPictureBox.Size = new System.Drawing.Size(260, 260);
			this.WebcamPreviewPictureBox.TabIndex = 2;
			this.WebcamPreviewPictureBox.TabStop = false;
			// 
			// AutoCopyCheckbox
			// 
			this.AutoCopyCheckbox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.AutoCopyCheckbox.CheckAlign = System.Drawing.ContentAlignment.MiddleRight;
			this.AutoCopyCheckbox.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.AutoCopyCheckbox.Location = new System.Drawing.Point(415, 311);
			this.AutoCopyCheckbox.Margin = new System.Windows.Forms.Padding(0);
			this.AutoCopyCheckbox.Name = "AutoCopyCheckbox";
			this.AutoCopyCheckbox.Size = new System.Drawing.Size(164, 23);
			this.AutoCopyCheckbox.TabIndex = 23;
			this.AutoCopyCheckbox.Text = "copy automatically on decode";
			this.AutoCopyCheckbox.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			this.AutoCopyCheckbox.UseVisualStyleBackColor = true;
			this.AutoCopyCheckbox.CheckedChanged += new System.EventHandler(this.AutoCopyCheckbox_CheckedChanged);
			// 
			// OldStuffPanel
			// 
			this.OldStuffPanel.BackColor = System.Drawing.Color.Yellow;
			this.OldStuffPanel.Controls.Add(this.StopReadingCodeButton);
			this.OldStuffPanel.Controls.Add(this.StartReadingCodeButton);
			this.OldStuffPanel.Controls.Add(this.StopCameraButton);
			this.OldStuffPanel.Controls.Add(this.StartCameraButton);
			this.OldStuffPanel.Controls.Add(this.WebcamRecapturePictureBox);
			this.OldStuffPanel.Controls.Add(this.TakeSnapshotButton);
			this.OldStuffPanel.Controls.Add(this.StopMonitoringCameraOutputButton);
			this.OldStuffPanel.Controls.Add(this.StartMonitoringCameraOutputButton);
			this.OldStuffPanel.Controls.Add(this.CameraListBox);
			this.OldStuffPanel.Location = new System.Drawing.Point(507, 523);
			this.OldStuffPanel.Name = "OldStuffPanel";
			this.OldStuffPanel.Size = new System.Drawing.Size(769, 251);
			this.OldStuffPanel.TabIndex = 26;
			this.OldStuffPanel.Visible = false;
			// 
			// StopReadingCodeButton
			// 
			this.StopReadingCodeButton.Location = new System.Drawing.Point(101, 188);
			this.StopReadingCodeButton.Name = "StopReadingCodeButton";
			this.StopReadingCodeButton.Size = new System.Drawing.Size(108, 23);
			this.StopReadingCodeButton.TabIndex = 21;
			this.StopReadingCodeButton.Text = "Stop Code Check";
			this.StopReadingCodeButton.UseVisualStyleBackColor = true;
			// 
			// StartReadingCodeButton
			// 
			this.StartReadingCodeButton.Location = new System.Drawing.Point(101, 156);
			this.StartReadingCodeButton.Name = "StartReadingCodeButton";
			this.StartReadingCodeButton.Size = new System.Drawing.Size(108, 23);
			this.StartReadingCodeButton.TabIndex = 20;
			this.StartReadingCodeButton.Text = "Start Code Check";
			this.StartReadingCodeButton.UseVisualStyleBackColor = true;
			// 
			// StopCameraButton
			// 
			this.StopCameraButton.Location = new System.Drawing.Point(103, 64);
			this.StopCameraButton.Name = "StopCameraButton";
			this.StopCameraButton.Size = new System.Drawing.Size(106, 23);
			this.StopCameraButton.TabIndex = 19;
			this.StopCameraButton.Text = "Stop Camera";
			this.StopCameraButton.UseVisualStyleBackColor = true;
			// 
			// StartCameraButton
			// 
			this.StartCameraButton.Location = new System.Drawing.Point(103, 32);
			this.StartCameraButton.Name = "StartCameraButton";
			this.StartCameraButton.Size = new System.Drawing.Size(106, 23);
			this.StartCameraButton.TabIndex = 18;
			this.StartCameraButton.Text = "Start Camera";
			this.StartCameraButton.UseVisualStyleBackColor = true;
			// 
			// WebcamRecapturePictureBox
			// 
			this.WebcamRecapturePictureBox.Location = new System.Drawing.Point(532, 32);
			this.WebcamRecapturePictureBox.Name = "WebcamRecapturePictureBox";
			this.WebcamRecapturePictureBox.Size = new System.Drawing.Size(234, 189);
			this.WebcamRecapturePictureBox.TabIndex = 17;
			this.WebcamRecapturePictureBox.TabStop = false;
			this.WebcamRecapturePictureBox.Visible = false;
			// 
			// TakeSnapshotButton
			// 
			this.TakeSnapshotButton.Location = new System.Drawing.Point(270, 67);
			this.TakeSnapshotButton.Name = "TakeSnapshotButton";
			this.TakeSnapshotButton.Size = new System.Drawing.Size(75, 23);
			this.TakeSnapshotButton.TabIndex = 16;
			this.TakeSnapshotButton.Text = "Snapshot";
			this.TakeSnapshotButton.UseVisualStyleBackColor = true;
			// 
			// StopMonitoringCameraOutputButton
			// 
			this.StopMonitoringCameraOutputButton.Location = new System.Drawing.Point(348, 160);
			this.StopMonitoringCameraOutputButton.Name = "StopMonitoringCameraOutputButton";
			this.StopMonitoringCameraOutputButton.Size = new System.Drawing.Size(151, 23);
			this.StopMonitoringCameraOutputButton.TabIndex = 15;
			this.StopMonitoringCameraOutputButton.Text = "Ignore Camera Output";
			this.StopMonitoringCameraOutputButton.UseVisualStyleBackColor = true;
			// 
			// StartMonitoringCameraOutputButton
			// 
			this.StartMonitoringCameraOutputButton.Location = new System.Drawing.Point(348, 128);
			this.StartMonitoringCameraOutputButton.Name = "StartMonitoringCameraOutputButton";
			this.StartMonitoringCameraOutputButton.Size = new System.Drawing.Size(151, 23);
			this.StartMonitoringCameraOutputButton.TabIndex = 14;
			this.StartMonitoringCameraOutputButton.Text = "Monitor Camera Output";
			this.StartMonitoringCameraOutputButton.UseVisualStyleBackColor = true;
			// 
			// CameraListBox
			// 
			this.CameraListBox.FormattingEnabled = true;
			this.CameraListBox.Location = new System.Drawing.Point(270, 99);
			this.CameraListBox.Name = "CameraListBox";
			this.CameraListBox.Size = new System.Drawing.Size(214, 43);
			this.CameraListBox.TabIndex = 13;
			// 
			// ZoomBar
			// 
			this.ZoomBar.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.ZoomBar.AutoSize = false;
			this.ZoomBar.LargeChange = 2;
			this.ZoomBar.Location = new System.Drawing.Point(422, 205);
			this.ZoomBar.Maximum = 19;
			this.ZoomBar.Minimum = 1;
			this.ZoomBar.Name = "ZoomBar";
			this.ZoomBar.Size = new System.Drawing.Size(148, 25);
			this.ZoomBar.TabIndex = 27;
			this.ZoomBar.TickStyle = System.Windows.Forms.TickStyle.None;
			this.ZoomBar.Value = 10;
			this.ZoomBar.Scroll += new System.EventHandler(this.ZoomBar_Scroll);
			// 
			// ZoomBarLabel
			// 
			this.ZoomBarLabel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.ZoomBarLabel.Font = new System.Drawing.Font("Segoe UI", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.ZoomBarLabel.ForeColor = System.Drawing.SystemColors.GrayText;
			this.ZoomBarLabel.Location = new System.Drawing.Point(422, 226);
			this.ZoomBarLabel.Name = "ZoomBarLabel";
			this.ZoomBarLabel.Padding = new System.Windows.Forms.Padding(2);
			this.ZoomBarLabel.Size = new System.Drawing.Size(148, 19);
			this.ZoomBarLabel.TabIndex = 28;
			this.ZoomBarLabel.Text = "10%            100%           10x";
			this.ZoomBarLabel.TextAlign = System.Drawing.ContentAlignment.TopCenter;
			// 
			// CurrentZoomLabel
			// 
			this.CurrentZoomLabel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.CurrentZoomLabel.Font = new System.Drawing.Font("Segoe UI", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.CurrentZoomLabel.ForeColor = System.Drawing.SystemColors.Desktop;
			this.CurrentZoomLabel.Location = new System.Drawing.Point(422, 180);
			this.CurrentZoomLabel.Name = "CurrentZoomLabel";
			this.CurrentZoomLabel.Padding = new System.Windows.Forms.Padding(2);
			this.CurrentZoomLabel.Size = new System.Drawing.Size(145, 19);
			this.CurrentZoomLabel.TabIndex = 29;
			this.CurrentZoomLabel.Text = "100%";
			this.CurrentZoomLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// DisplayStatsPanel
			// 
			this.DisplayStatsPanel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.DisplayStatsPanel.Controls.Add(this.DisplayStatsResamplingFiltersStatLabel);
			this.DisplayStatsPanel.Controls.Add(this.DisplayStatsScanTypeValLabel);
			this.DisplayStatsPanel.Controls.Add(this.DisplayStatsScanRateValLabel);
			this.DisplayStatsPanel.Controls.Add(this.DisplayStatsZoomValLabel);
			this.DisplayStatsPanel.Controls.Add(this.DisplayStatsCaptionsLabel);
			this.DisplayStatsPanel.Location = new System.Drawing.Point(325, 236);
			this.DisplayStatsPanel.Name = "DisplayStatsPanel";
			this.DisplayStatsPanel.Size = new System.Drawing.Size(284, 53);
			this.DisplayStatsPanel.TabIndex = 33;
			// 
			// DisplayStatsResamplingFiltersStatLabel
			// 
			this.DisplayStatsResamplingFiltersStatLabel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.DisplayStatsResamplingFiltersStatLabel.CausesValidation = false;
			this.DisplayStatsResamplingFiltersStatLabel.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.DisplayStatsResamplingFiltersStatLabel.Font = new System.Drawing.Font("Segoe UI Light", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.DisplayStatsResamplingFiltersStatLabel.ForeColor = System.Drawing.SystemColors.HotTrack;
			this.DisplayStatsResamplingFiltersStatLabel.Location = new System.Drawing.Point(107, 40);
			this.DisplayStatsResamplingFiltersStatLabel.Name = "DisplayStatsResamplingFiltersStatLabel";
			this.DisplayStatsResamplingFiltersStatLabel.Padding = new System.Windows.Forms.Padding(2, 0, 2, 0);
			this.DisplayStatsResamplingFiltersStatLabel.Size = new System.Drawing.Size(144, 13);
			this.DisplayStatsResamplingFiltersStatLabel.TabIndex = 39;
			this.DisplayStatsResamplingFiltersStatLabel.Text = "none";
			this.DisplayStatsResamplingFiltersStatLabel.Visible = false;
			// 
			// DisplayStatsScanTypeValLabel
			// 
			this.DisplayStatsScanTypeValLabel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.DisplayStatsScanTypeValLabel.CausesValidation = false;
			this.DisplayStatsScanTypeValLabel.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.DisplayStatsScanTypeValLabel.Font = new System.Drawing.Font("Segoe UI Light", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.DisplayStatsScanTypeValLabel.ForeColor = System.Drawing.SystemColors.HotTrack;
			this.DisplayStatsScanTypeValLabel.Location = new System.Drawing.Point(107, 27);
			this.DisplayStatsScanTypeValLabel.Name = "DisplayStatsScanTypeValLabel";
			this.DisplayStatsScanTypeValLabel.Padding = new System.Windows.Forms.Padding(2, 0, 2, 0);
			this.DisplayStatsScanTypeValLabel.Size = new System.Drawing.Size(147, 13);
			this.DisplayStatsScanTypeValLabel.TabIndex = 38;
			this.DisplayStatsScanTypeValLabel.Text = "raw video feed";
			this.DisplayStatsScanTypeValLabel.Visible = false;
			// 
			// DisplayStatsScanRateValLabel
			// 
			this.DisplayStatsScanRateValLabel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.DisplayStatsScanRateValLabel.CausesValidation = false;
			this.DisplayStatsScanRateValLabel.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.DisplayStatsScanRateValLabel.Font = new System.Drawing.Font("Segoe UI Light", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.DisplayStatsScanRateValLabel.ForeColor = System.Drawing.SystemColors.HotTrack;
			this.DisplayStatsScanRateValLabel.Location = new System.Drawing.Point(107, 14);
			this.DisplayStatsScanRateValLabel.Name = "DisplayStatsScanRateValLabel";
			this.DisplayStatsScanRateValLabel.Padding = new System.Windows.Forms.Padding(2, 0, 2, 0);
			this.DisplayStatsScanRateValLabel.Size = new System.Drawing.Size(147, 13);
			this.DisplayStatsScanRateValLabel.TabIndex = 37;
			this.DisplayStatsScanRateValLabel.Text = "0 frames/sec";
			this.DisplayStatsScanRateValLabel.Visible = false;
			// 
			// DisplayStatsZoomValLabel
			// 
			this.DisplayStatsZoomValLabel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.DisplayStatsZoomValLabel.CausesValidation = false;
			this.DisplayStatsZoomValLabel.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.DisplayStatsZoomValLabel.Font = new System.Drawing.Font("Segoe UI Light", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.DisplayStatsZoomValLabel.ForeColor = System.Drawing.SystemColors.HotTrack;
			this.DisplayStatsZoomValLabel.Location = new System.Drawing.Point(107, 1);
			this.DisplayStatsZoomValLabel.Name = "DisplayStatsZoomValLabel";
			this.DisplayStatsZoomValLabel.Padding = new System.Windows.Forms.Padding(2, 0, 2, 0);
			this.DisplayStatsZoomValLabel.Size = new System.Drawing.Size(54, 13);
			this.DisplayStatsZoomValLabel.TabIndex = 36;
			this.DisplayStatsZoomValLabel.Text = "100%";
			this.DisplayStatsZoomValLabel.Visible = false;
			// 
			// DisplayStatsCaptionsLabel
			// 
			this.DisplayStatsCaptionsLabel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.DisplayStatsCaptionsLabel.CausesValidation = false;
			this.DisplayStatsCaptionsLabel.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.DisplayStatsCaptionsLabel.Font = new System.Drawing.Font("Segoe UI Light", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.DisplayStatsCaptionsLabel.ForeColor = System.Drawing.SystemColors.Desktop;
			this.DisplayStatsCaptionsLabel.Location = new System.Drawing.Point(-2, 0);
			this.DisplayStatsCaptionsLabel.Name = "DisplayStatsCaptionsLabel";
			this.DisplayStatsCaptionsLabel.Padding = new System.Windows.Forms.Padding(2, 0, 2, 0);
			this.DisplayStatsCaptionsLabel.Size = new System.Drawing.Size(140, 54);
			this.DisplayStatsCaptionsLabel.TabIndex = 34;
			this.DisplayStatsCaptionsLabel.Text = "zoom level:\r\nscan rate:\r\nscan type:\r\nimage resampling:";
			this.DisplayStatsCaptionsLabel.Visible = false;
			// 
			// ScanOptionsPanel
			// 
			this.ScanOptionsPanel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.ScanOptionsPanel.CausesValidation = false;
			this.ScanOptionsPanel.Controls.Add(this.CorrectLuminanceCheckbox);
			this.ScanOptionsPanel.Controls.Add(this.FlipPreviewCheckbox);
			this.ScanOptionsPanel.Controls.Add(this.ShowBlankScreenCheckbox);
			this.ScanOptionsPanel.Controls.Add(this.ShowBlankScreenLabel);
			this.ScanOptionsPanel.Controls.Add(this.CameraDeviceButton);
			this.ScanOptionsPanel.Controls.Add(this.CameraTextLabel);
			this.ScanOptionsPanel.Location = new System.Drawing.Point(323, 80);
			this.ScanOptionsPanel.Name = "ScanOptionsPanel";
			this.ScanOptionsPanel.Size = new System.Drawing.Size(310, 143);
			this.ScanOptionsPanel.TabIndex = 35;
			// 
			// CorrectLuminanceCheckbox
			// 
			this.CorrectLuminanceCheckbox.AutoSize = true;
			this.CorrectLuminanceCheckbox.CausesValidation = false;
			this.CorrectLuminanceCheckbox.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.CorrectLuminanceCheckbox.Font = new System.Drawing.Font("Segoe UI", 10F);
			this.CorrectLuminanceCheckbox.ForeColor = System.Drawing.SystemColors.ControlText;
			this.CorrectLuminanceCheckbox.Location = new System.Drawing.Point(6, 127);
			this.CorrectLuminanceCheckbox.Name = "CorrectLuminanceCheckbox";
			this.CorrectLuminanceCheckbox.Size = new System.Drawing.Size(256, 23);
			this.CorrectLuminanceCheckbox.TabIndex = 40;
			this.CorrectLuminanceCheckbox.Text = "automatically adjust image brightness";
			this.CorrectLuminanceCheckbox.UseVisualStyleBackColor = true;
			this.CorrectLuminanceCheckbox.Visible = false;
			// 
			// FlipPreviewCheckbox
			// 
			this.FlipPreviewCheckbox.AutoSize = true;
			this.FlipPreviewCheckbox.CausesValidation = false;
			this.FlipPreviewCheckbox.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.FlipPreviewCheckbox.Font = new System.Drawing.Font("Segoe UI", 10F);
			this.FlipPreviewCheckbox.ForeColor = System.Drawing.SystemColors.ControlText;
			this.FlipPreviewCheckbox.Location = new System.Drawing.Point(6, 104);
			this.FlipPreviewCheckbox.Name = "FlipPreviewCheckbox";
			this.FlipPreviewCheckbox.Size = new System.Drawing.Size(237, 23);
			this.FlipPreviewCheckbox.TabIndex = 35;
			this.FlipPreviewCheckbox.Text = "flip video playback to mirror image";
			this.FlipPreviewCheckbox.UseVisualStyleBackColor = true;
			// 
			// ShowBlankScreenCheckbox
			// 
			this.ShowBlankScreenCheckbox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.ShowBlankScreenCheckbox.AutoSize = true;
			this.ShowBlankScreenCheckbox.CausesValidation = false;
			this.ShowBlankScreenCheckbox.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.ShowBlankScreenCheckbox.Font = new System.Drawing.Font("Segoe UI", 10F);
			this.ShowBlankScreenCheckbox.Location = new System.Drawing.Point(6, 78);
			this.ShowBlankScreenCheckbox.Name = "ShowBlankScreenCheckbox";
			this.ShowBlankScreenCheckbox.Size = new System.Drawing.Size(209, 23);
			this.ShowBlankScreenCheckbox.TabIndex = 39;
			this.ShowBlankScreenCheckbox.Text = "show illuminating background";
			this.ShowBlankScreenCheckbox.UseVisualStyleBackColor = true;
			this.ShowBlankScreenCheckbox.CheckedChanged += new System.EventHandler(this.ShowBlankScreenCheckbox_CheckedChanged);
			// 
			// ShowBlankScreenLabel
			// 
			this.ShowBlankScreenLabel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.ShowBlankScreenLabel.CausesValidation = false;
			this.ShowBlankScreenLabel.Font = new System.Drawing.Font("Segoe UI", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.ShowBlankScreenLabel.ForeColor = System.Drawing.SystemColors.GrayText;
			this.ShowBlankScreenLabel.Location = new System.Drawing.Point(-1, 55);
			this.ShowBlankScreenLabel.Name = "ShowBlankScreenLabel";
			this.ShowBlankScreenLabel.Padding = new System.Windows.Forms.Padding(2);
			this.ShowBlankScreenLabel.Size = new System.Drawing.Size(144, 27);
			this.ShowBlankScreenLabel.TabIndex = 38;
			this.ShowBlankScreenLabel.Text = "scanner options:";
			// 
			// CameraDeviceButton
			// 
			this.CameraDeviceButton.AccessibleDescription = "click to select device";
			this.CameraDeviceButton.ActiveLinkColor = System.Drawing.SystemColors.HotTrack;
			this.CameraDeviceButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.CameraDeviceButton.CausesValidation = false;
			this.CameraDeviceButton.DisabledLinkColor = System.Drawing.SystemColors.ButtonShadow;
			this.CameraDeviceButton.Font = new System.Drawing.Font("Segoe UI", 10F);
			this.CameraDeviceButton.ForeColor = System.Drawing.SystemColors.Desktop;
			this.CameraDeviceButton.LinkBehavior = System.Windows.Forms.LinkBehavior.HoverUnderline;
			this.CameraDeviceButton.LinkColor = System.Drawing.SystemColors.Desktop;
			this.CameraDeviceButton.Location = new System.Drawing.Point(1, 23);
			this.CameraDeviceButton.Name = "CameraDeviceButton";
			this.CameraDeviceButton.Size = new System.Drawing.Size(254, 40);
			this.CameraDeviceButton.TabIndex = 37;
			this.CameraDeviceButton.TabStop = true;
			this.CameraDeviceButton.Text = "click to select a camera";
			this.CameraDeviceButton.VisitedLinkColor = System.Drawing.SystemColors.Desktop;
			this.CameraDeviceButton.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.CameraDeviceButton_LinkClicked);
			// 
			// CameraTextLabel
			// 
			this.CameraTextLabel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.CameraTextLabel.CausesValidation = false;
			this.CameraTextLabel.Font = new System.Drawing.Font("Segoe UI", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.CameraTextLabel.ForeColor = System.Drawing.SystemColors.GrayText;
			this.CameraTextLabel.Location = new System.Drawing.Point(-1, 0);
			this.CameraTextLabel.Name = "CameraTextLabel";
			this.CameraTextLabel.Padding = new System.Windows.Forms.Padding(2);
			this.CameraTextLabel.Size = new System.Drawing.Size(144, 27);
			this.CameraTextLabel.TabIndex = 36;
			this.CameraTextLabel.Text = "scanner device:";
			// 
			// QRCodeScanPopup
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.BackColor = System.Drawing.SystemColors.Window;
			this.ClientSize = new System.Drawing.Size(614, 362);
			this.Controls.Add(this.AutoCopyCheckbox);
			this.Controls.Add(this.ScanOptionsPanel);
			this.Controls.Add(this.DisplayStatsPanel);
			this.Controls.Add(this.CurrentZoomLabel);
			this.Controls.Add(this.ZoomBarLabel);
			this.Controls.Add(this.ZoomBar);
			this.Controls.Add(this.OldStuffPanel);
			this.Controls.Add(this.WebcamPreviewPictureBox);
			this.Controls.Add(this.CaptureViewportPanel);
			this.Controls.Add(this.CopyScannedTextToClipboardButton);
			this.Controls.Add(this.ClipboardTextHeadingLabel);
			this.Controls.Add(this.QRCodePictureBox);
			this.Controls.Add(this.ClipboardTextLabel);
			this.Controls.Add(this.StopItAllButton);
			this.Controls.Add(this.RunItAllButton);
			this.Controls.Add(this.InfoText);
			this.Controls.Add(this.MessagesTextBox);
			this.Controls.Add(this.InfoTextLabel);
			this.DoubleBuffered = true;
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.KeyPreview = true;
			this.Name = "QRCodeScanPopup";
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Show;
			this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
			this.Text = "QRCopy - copy it from your device, this screen or just about anywhere";
			this.DoubleClick += new System.EventHandler(this.QRCodeScanPopup_DoubleClick);
			((System.ComponentModel.ISupportInitialize)(this.QRCodePictureBox)).EndInit();
			this.CaptureViewportPanel.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.WebcamPreviewPictureBox)).EndInit();
			this.OldStuffPanel.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.WebcamRecapturePictureBox)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.ZoomBar)).EndInit();
			this.DisplayStatsPanel.ResumeLayout(false);
			this.ScanOptionsPanel.ResumeLayout(false);
			this.ScanOptionsPanel.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		#endregion

		#region FormCaptureAgent class definition
		/// <summary>
		/// A Form subclass that holds the camera pipeline. It scales and positions the player
		/// inside the host's viewport, wraps the camera in an AsyncVideoSource whose frames it
		/// clones into LastFrame, and hands centred crops to the worker through GetRawFrame. It
		/// also measures the camera frame rate once per second and stops capture when the host is
		/// hidden, minimised or closed.
		/// </summary>
		public class FormCaptureAgent : Form
	    {
			public System.Windows.Forms.Form CaptureForm = null;
			/// <summary>
			/// The same host cast to QRCodeScanPopup; it supplies the zoom, the flip setting and
			/// the spy.
			/// </summary>
			public QRCodeScanPopup QRCaptureForm = null;
			public VideoSourcePlayer Player = null;
           
	        /// <summary>
	        /// Device picker used when no moniker is stored; a stored moniker is also written into
	        /// it as its current selection.
	        /// </summary>
	        VideoCaptureDeviceForm	SelectCaptureDeviceForm = new VideoCaptureDeviceForm();
	        /// <summary>
	        /// Null until the first timer tick after a start, which only starts it; later ticks use
	        /// it to measure the interval.
	        /// </summary>
	        Stopwatch				stopWatch = null;
			
            System.Windows.Forms.Timer timer;

			/// <summary>
			/// Size of the host's viewport panel; the crop size and the undo filter are both
			/// derived from it.
			/// </summary>
			public Size Viewport = Size.Empty;

			/// <summary>
			/// Recorded on the first preparation and used to put the player back at zoom 1.
			/// </summary>
			private Size OriginalPlayerSize = Size.Empty;
			private Point OriginalPlayerLocation = Point.Empty;
			private Size ScaledPlayerSize = Size.Empty;
			private Point ScaledPlayerViewportRelativeLocation = Point.Empty;
			private Rectangle ViewportCaptureRectangle;
			private bool isVideoResizeNeeded;

            // the frames per second (a property) displays the framerate processed through the FPS calculation on the frame count each cycle
			protected double _FramesPerSecond = 0;
            /// <summary>
            /// Camera rate set by timer_Tick; each assignment is also logged to the host's spy.
            /// </summary>
            public double FramesPerSecond
		    {
				get { return _FramesPerSecond; }
				protected set
				{
					_FramesPerSecond = value;
					if (this.QRCaptureForm != null && this.QRCaptureForm.Spy != null) { this.QRCaptureForm.Spy.LogVideoCaptureFrameRate(value, this); }
				}
		    }

		    private bool IsCallerRetrievingLastFrame = true;

    		/// <summary>
    		/// Asynchronous wrapper around the camera; it becomes the player's VideoSource and
    		/// raises the NewFrame event that fills LastFrame.
    		/// </summary>
    		private AsyncVideoSource AsyncVideo = null;
    		/// <summary>
    		/// Newest camera frame clone: AsyncVideo_NewFrame replaces it, GetRawFrame copies from
    		/// it and StopCapture disposes it, each under LastFrameLock.
    		/// </summary>
    		private Bitmap LastFrame = null;
    		// Held while LastFrame is drawn, replaced or disposed, which happens on three threads.
    		private readonly object LastFrameLock = new object();

            /// <summary>
            /// Scales the player by the host's zoom and centres it in the viewport. At zoom 1.7 a
            /// 640x480 player becomes 1088x816 and, for a 260x260 viewport, is placed at
            /// (-(1088-260)/2, -(816-260)/2) = (-414, -278). At zoom 1 the scale call changes
            /// nothing and the player goes back to its original location.
            /// </summary>
            protected void PrepareCameraDevicePlayback(VideoSourcePlayer playerControl, Size viewport)
			{
			   this.Viewport = viewport;

				// Point.Empty and Size.Empty mean "not recorded yet", so the values from the first
				// call are kept.
				if (this.OriginalPlayerLocation == Point.Empty) // reset/null-check
				{
					this.OriginalPlayerLocation = playerControl.Location;
				}

				if (this.OriginalPlayerSize == Size.Empty) // reset/null-check
				{
					this.OriginalPlayerSize = playerControl.Size;
				}

				this.ScaledPlayerSize = playerControl.Size;

				float scale = this.QRCaptureForm.PlaybackScaleFactor;
				if (scale != 1f)
				{
					// zoom the player and centre it within the viewport
					this.ScaledPlayerSize = new Size(Convert.ToInt32(this.Player.Size.Width * scale), Convert.ToInt32(this.Player.Size.Height * scale));
					this.Player.Scale(new SizeF(scale, scale));
					this.ScaledPlayerViewportRelativeLocation = new Point(-1 * (this.ScaledPlayerSize.Width - this.Viewport.Width) / 2, -1 * (this.ScaledPlayerSize.Height - this.Viewport.Height) / 2);
					this.Player.Location = this.ScaledPlayerViewportRelativeLocation;
					return;
				}

				this.Player.Scale(new SizeF(1f / scale, 1f / scale));
				this.Player.Location = this.OriginalPlayerLocation;
			}

			/// <summary>
			/// Hooks the host's close, deactivate and visibility events to stop capture and the
			/// player's frame event for flipping, then applies the zoom once. The timer is created
			/// stopped; OpenVideoSource starts it.
			/// </summary>
			public FormCaptureAgent(Form form, VideoSourcePlayer playerControl, Size viewport)
				: base()
			{
				this.CaptureForm = form;
				this.QRCaptureForm = form as QRCodeScanPopup;
				this.Player = playerControl;
				this.Viewport = viewport;

                this.timer = new System.Windows.Forms.Timer();
                this.timer.Interval = FORM_DISPOSE_DELAY_MS; // 1 second
                this.timer.Tick += new EventHandler(timer_Tick);

                form.FormClosed += new FormClosedEventHandler(form_FormClosed);
                form.Deactivate += new EventHandler(form_Deactivate);
                form.VisibleChanged += new EventHandler(form_VisibleChanged);

				Player.NewFrame += new VideoSourcePlayer.NewFrameHandler(VideoPlayer_NewFrame);

		        // reconfigure the view-port for the playback zoom control
				this.PrepareCameraDevicePlayback(Player, viewport);
			}

			/// <summary>
			/// Returns a bilinear resize to the viewport divided by the zoom, e.g. 260x260 at 1.7
			/// gives 153x153, because Convert.ToInt32 rounds 152.94 up.
			/// </summary>
			public ResizeBilinear GetPlaybackScaleUndoFilter()
			{
				int zoomOutWidth = Convert.ToInt32(this.Viewport.Width / this.QRCaptureForm.PlaybackScaleFactor);
				int zoomOutHeight = Convert.ToInt32(this.Viewport.Height / this.QRCaptureForm.PlaybackScaleFactor);
				ResizeBilinear filter = new ResizeBilinear(zoomOutWidth, zoomOutHeight);
				return filter;
			}
			/// <summary>
			/// Copies a centred region of the newest frame into a new bitmap owned by the caller,
			/// or returns null when no frame is held. The region is the viewport divided by the
			/// zoom plus 32 px, so 260x260 at 1.7 gives 185x185. From a 640x480 frame it is taken
			/// at offset (227, 147), which is returned along with the full frame size.
			/// </summary>
			public Bitmap GetRawFrame(out Point sourceVideoCaptureOffset, out Size sourceVideoCaptureSize)
			{
			    // capture a zoomed-out image centred on the video frame, ie. we undo the
			    // playback zoom and recapture the inner viewport that we're directly looking at

				Bitmap bmpRaw;
				sourceVideoCaptureSize = Size.Empty;
				sourceVideoCaptureOffset = Point.Empty;
				// The lock keeps AsyncVideo_NewFrame and StopCapture from disposing the frame
				// while it is being drawn.
				lock (this.LastFrameLock)
				{
					bmpRaw = this.LastFrame;
					if (bmpRaw != null)
					{
						int captureWidth = Convert.ToInt32(this.Viewport.Width / this.QRCaptureForm.PlaybackScaleFactor) + 32;
						int captureHeight = Convert.ToInt32(this.Viewport.Height / this.QRCaptureForm.PlaybackScaleFactor) + 32;
						Bitmap tmp = new Bitmap(captureWidth, captureHeight);
						Graphics g = Graphics.FromImage(tmp);
						Point drawpoint = new Point(-1 * ((bmpRaw.Width - captureWidth) / 2), -1 * (bmpRaw.Height - captureHeight) / 2);
						sourceVideoCaptureSize = bmpRaw.Size;
						sourceVideoCaptureOffset = new Point((bmpRaw.Width - captureWidth) / 2, (bmpRaw.Height - captureHeight) / 2);
						g.DrawImageUnscaled(bmpRaw, drawpoint);
						g.Save();
						g.Dispose();
						bmpRaw = tmp;
					}
				}

				return bmpRaw;
			}
        
			/// <summary>
			/// Does nothing while the player is running. Otherwise it reuses a source already set
			/// on the player, or opens the device from the stored moniker, or asks for one with the
			/// device dialog when no moniker is stored. A new device is asked for frames of the
			/// viewport size at 20 frames per second.
			/// </summary>
			public void StartCapture()
		    {
		        if (!this.Player.IsRunning)
		        {
					if (this.isVideoResizeNeeded)
					{
						this.PrepareCameraDevicePlayback(this.Player, this.Viewport);
					}

		            bool hasPlayerVideoSource = (this.Player.VideoSource != null);
		            if (hasPlayerVideoSource)
		            {
						this.OpenVideoSource();
		            }
		            else
		            {
						VideoCaptureDevice device = null;
						string pref = Configuration.LastCaptureDeviceMoniker;
						// Only a null moniker opens the dialog; a stored moniker is used directly.
						if (pref != null)
						{
							this.SelectCaptureDeviceForm.VideoDeviceMoniker = pref;
							device = new VideoCaptureDevice(pref);
						}
						else
						{
							if (this.SelectCaptureDeviceForm.ShowDialog(this) == DialogResult.OK)
							{
								device = this.SelectCaptureDeviceForm.VideoDevice;
								Configuration.LastCaptureDeviceMoniker = this.SelectCaptureDeviceForm.VideoDeviceMoniker;
								((QRCodeScanPopup)this.CaptureForm).ShowLastDeviceMoniker();
							}
						}
                        
		                // Cancelling the dialog leaves device null, and nothing starts.
		                if (device != null)
		                {
		                    device.DesiredFrameSize = this.Viewport;
		                    device.DesiredFrameRate = 20;

		                    this.OpenVideoSource(device);
		                }
                    }
		        }
            }


            /// <summary>
            /// Stops the player and its source, then releases the async wrapper and the last frame.
            /// It throws if an async wrapper exists that is no longer the player's source, and it
            /// returns without work when no source is set, as after a completed stop.
            /// </summary>
            public void StopCapture()
    		{
			    if (this.AsyncVideo != null && this.AsyncVideo != this.Player.VideoSource)
			    {
				    throw new Exception("Cannot stop video source in unexpected invalid state (player vidoe source does not match the async source being scanned.");
			    }

			    if (this.Player == null || this.Player.VideoSource == null)
			    {
				    return; // nothing to do - there's no video source to stop.
			    }

                if (!this.Player.IsDisposed && this.Player.IsRunning)
		        {
		            // video source is set, stop it
					this.Player.SignalToStop();

					// Stop Async thread gracefully
					int i = 0;
					// Polls up to 60 times at 50 ms, about 3 seconds, for the signalled stop
					// before forcing it.
					while (i++ < 60)
					{
						if (!this.Player.IsRunning)
						{
							break;
						}
						else
						{
							Thread.Sleep(50);
						}
					}
					// force a stop if necessary
					if (this.Player.IsRunning) { this.Player.Stop(); }

					// shut down the source
					if (this.Player.VideoSource.IsRunning)
					{
						this.Player.VideoSource.Stop();
					}

					// if we have an async source created to decode, release it too
					if (this.AsyncVideo != null)
					{
						// Removing with a new delegate works because delegates compare equal by
						// target and method.
						this.AsyncVideo.NewFrame -= new NewFrameEventHandler(AsyncVideo_NewFrame);
						this.AsyncVideo = null;
					}

					// free camera, remove video source
					this.Player.VideoSource = null;

                    // The frame is disposed under the lock, so GetRawFrame and AsyncVideo_NewFrame
                    // cannot use it mid-dispose.
                    lock (this.LastFrameLock)
                    if (this.LastFrame != null)
                    {
                        Bitmap bm = this.LastFrame;
                        this.LastFrame = null;
				        bm.Dispose();
				        bm = null;
				    }

					if (this.timer != null && this.timer.Enabled)
					{
						this.timer.Stop();
					}
		        }
            }


            /// <summary>
            /// Wraps a source already set on the player in an AsyncVideoSource, unless a wrapper
            /// already exists, then starts the player and the frame-rate timer.
            /// </summary>
            private void OpenVideoSource()
            {
                // set busy cursor
                this.Cursor = Cursors.WaitCursor;
                this.Player.Text = "starting video capture..";

				if (this.AsyncVideo == null)
				{
					// The true argument lets the wrapper skip frames while the previous one is
					// still being handled.
					this.AsyncVideo = new AsyncVideoSource(this.Player.VideoSource, true);
					this.Player.VideoSource = this.AsyncVideo;
					this.AsyncVideo.NewFrame += new NewFrameEventHandler(AsyncVideo_NewFrame);
				}

                this.Player.Start();
                // Clearing the stopwatch makes the next tick begin a fresh measurement.
                this.stopWatch = null;

                this.timer.Start();

                // reset cursor
                this.Cursor = Cursors.Default;
            }

            /// <summary>
            /// Closes any current source, wraps the new device in a fresh AsyncVideoSource and
            /// starts playback and the timer.
            /// </summary>
            private void OpenVideoSource(IVideoSource source)
            {
                // set busy cursor
                this.Cursor = Cursors.WaitCursor;
                this.Player.Text = "starting video capture..";

                // close previous video source
                this.CloseCurrentVideoSource();

				this.AsyncVideo = new AsyncVideoSource(source, true);
				this.Player.VideoSource = this.AsyncVideo;
				this.AsyncVideo.NewFrame += new NewFrameEventHandler(AsyncVideo_NewFrame);
            
                // start new video source
                this.Player.Start();
                this.stopWatch = null;
            
                // start timer
                this.timer.Start();

                // reset busy cursor
                this.Cursor = Cursors.Default;
            }

            /// <summary>
            /// Calls StopCapture only while the player still has a source.
            /// </summary>
            private void CloseCurrentVideoSource()
            {
                if (this.Player.VideoSource != null)
                {
                    this.StopCapture();
                }
            }

            // New frame received by the player		
            private void AsyncVideo_NewFrame(object sender, NewFrameEventArgs eventArgs)
            {
                // AForge reuses or frees the event's frame after the handler returns, so a clone
                // is kept for GetRawFrame; the clone it replaces is disposed.
                Bitmap frame = AForge.Imaging.Image.Clone(eventArgs.Frame);
                lock (this.LastFrameLock)
                {
                    if (this.LastFrame != null) { this.LastFrame.Dispose(); }
                    this.LastFrame = frame;
                }
            }

			/// <summary>
			/// Flips each displayed frame horizontally, in place, while the host's flip option is
			/// on.
			/// </summary>
			private void VideoPlayer_NewFrame(object sender, ref Bitmap image)
			{
				if (this.QRCaptureForm.IsScannerVideoPlaybackFlipped)
				{
					image.RotateFlip(RotateFlipType.RotateNoneFlipX);
				}
			}

		    /// <summary>
		    /// On the first tick after a start it only starts the stopwatch. Each later tick
		    /// divides the frames the source reports by the elapsed time and then restarts the
		    /// stopwatch, e.g. 19 frames over 950 ms give 20 fps.
		    /// </summary>
		    private void timer_Tick(object sender, EventArgs e)
		    {
				IVideoSource source = this.Player.VideoSource;
		        if (source != null)
		        {
		            // get number of frames for the last second
		            int framesReceived = source.FramesReceived;

		            if (this.stopWatch == null)
		            {
		                this.stopWatch = new Stopwatch();
		                this.stopWatch.Start();
		            }
		            else
		            {
		                this.stopWatch.Stop();

		                float fps = 1000.0f * framesReceived / this.stopWatch.ElapsedMilliseconds;

						this.FramesPerSecond = Convert.ToInt32(fps);

		                this.stopWatch.Reset();
		                this.stopWatch.Start();
		            }
		        }
		    }

    		private void CaptureForm_ResizeEnd(object sender, EventArgs e)
		    {
		        if (this.CaptureForm.Visible && this.CaptureForm.WindowState != FormWindowState.Minimized)
		        {
					this.isVideoResizeNeeded = true;
		        }
		    }

		    /// <summary>
		    /// When the host closes, this stops capture, disposes the player and then disposes the
		    /// host form.
		    /// </summary>
		    private void form_FormClosed(object sender, FormClosedEventArgs e)
		    {
		        // close video capture
		        CloseCurrentVideoSource();

		        // shut down things that hold references to the live camera
		        this.Player.VideoSource = null;
		        this.Player.Dispose();
		        this.Player = null;

		        this.timer.Enabled = false;

		        this.CaptureForm.Dispose();
		    }

		    /// <summary>
		    /// Minimising the host stops capture.
		    /// </summary>
		    private void form_Deactivate(object sender, EventArgs e)
		    {
		        if (CaptureForm.WindowState == FormWindowState.Minimized)
		        {
		            StopCapture();
		        }
		    }

		    /// <summary>
		    /// Hiding the host, as HidePopup does, stops capture; when StopCamera has already
		    /// stopped it, this returns at once because the source is gone.
		    /// </summary>
		    private void form_VisibleChanged(object sender, EventArgs e)
		    {
		        // if the form is closing to go, stop capture too
		        if (!this.CaptureForm.Visible)
		        {
		            this.StopCapture();
		        }
		    }
		}
		#endregion FormCaptureAgent class definition
	}
}
