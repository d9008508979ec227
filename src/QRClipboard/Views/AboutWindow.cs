/*
 * A fixed-size dialog with three docked pages, only one of which is visible at a time.
 * PrepareForDisplay picks the page and loads the settings, and the checkboxes' handlers write each
 * toggle straight to Configuration.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using QRClipboard.Domain;

namespace QRClipboard.Views
{
    /// <summary>
    /// One window for the tray's About (page 0), "How to use" (page 1) and "Control Panel"
    /// (page 2) items. The control panel shows the user settings that Configuration holds and
    /// writes each change back at once.
    /// </summary>
    public class AboutWindow : Form
    {
        public const string SupportAddress = "www.tray-support.example";

        private Panel[] Pages;
        private string[] PageTitles;
        private Label AboutLabel;
        private Label HelpLabel;
        private CheckBox AutoCopyCheckbox;
        private CheckBox ShowBlankScreenCheckbox;
        private CheckBox FlipPreviewCheckbox;
        private Label CameraNameLabel;
        private Button CloseButton;

        public AboutWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Selects the page to show (0 about, 1 how to use, 2 control panel) and refreshes the
        /// settings shown from Configuration.
        /// </summary>
        public void PrepareForDisplay(int page)
        {
            // Assigning Checked raises CheckedChanged when the value changes, and the handlers
            // then write that same value back to the file.
            this.AutoCopyCheckbox.Checked = Configuration.IsAutoCopyOnDecodeEnabled;
            this.ShowBlankScreenCheckbox.Checked = Configuration.ShowBlankBackgroundDuringScanning;
            this.FlipPreviewCheckbox.Checked = Configuration.IsScannerVideoPlaybackFlipped;
            string camera = Configuration.LastCaptureDeviceName;
            this.CameraNameLabel.Text = "scanner device: " + (String.IsNullOrEmpty(camera) ? "none chosen yet" : camera);

            // Out-of-range pages are clamped: 5 shows the control panel and -1 the about page.
            page = Math.Max(0, Math.Min(page, this.Pages.Length - 1));
            for (int i = 0; i < this.Pages.Length; i++)
            {
                this.Pages[i].Visible = i == page;
            }
            this.Text = this.PageTitles[page];
        }

        /// <summary>
        /// Builds all three pages once; PrepareForDisplay only switches between them.
        /// </summary>
        private void InitializeComponent()
        {
            this.AboutLabel = new Label();
            this.HelpLabel = new Label();
            this.AutoCopyCheckbox = new CheckBox();
            this.ShowBlankScreenCheckbox = new CheckBox();
            this.FlipPreviewCheckbox = new CheckBox();
            this.CameraNameLabel = new Label();
            this.CloseButton = new Button();
            var aboutPage = new Panel();
            var helpPage = new Panel();
            var settingsPage = new Panel();
            this.Pages = new[] { aboutPage, helpPage, settingsPage };
            this.PageTitles = new[] { "About QRCopy", "How to use QRCopy", "QRCopy Control Panel" };
            this.SuspendLayout();

            this.AboutLabel.Dock = DockStyle.Fill;
            this.AboutLabel.Font = new Font("Segoe UI", 10F);
            this.AboutLabel.Padding = new Padding(8);
            this.AboutLabel.Text = "QRCopy" + Environment.NewLine +
                "version " + typeof(AboutWindow).Assembly.GetName().Version + Environment.NewLine + Environment.NewLine +
                "Shows the clipboard's text as a QR code, and reads QR codes from a camera into the clipboard." + Environment.NewLine + Environment.NewLine +
                "support: " + SupportAddress;
            aboutPage.Controls.Add(this.AboutLabel);

            this.HelpLabel.Dock = DockStyle.Fill;
            this.HelpLabel.Font = new Font("Segoe UI", 9F);
            this.HelpLabel.Padding = new Padding(8);
            this.HelpLabel.Text =
                "Start+V shows the clipboard's text as a QR code (or click the tray icon). Click anywhere or press Escape to close it." + Environment.NewLine + Environment.NewLine +
                "Right-click the QR code to copy the image to the clipboard, or to put the original text back." + Environment.NewLine + Environment.NewLine +
                "Start+C opens the code reader: hold a QR code up to the camera and its text is read." + Environment.NewLine + Environment.NewLine +
                "Reader options: click the scanner device to choose a camera; copy the text to the clipboard automatically; show an illuminating background; flip the video.";
            helpPage.Controls.Add(this.HelpLabel);

            this.AutoCopyCheckbox.SetBounds(12, 12, 380, 24);
            this.AutoCopyCheckbox.Text = "copy the scanned text to the clipboard automatically";
            this.AutoCopyCheckbox.CheckedChanged += (sender, e) => Configuration.IsAutoCopyOnDecodeEnabled = this.AutoCopyCheckbox.Checked;

            this.ShowBlankScreenCheckbox.SetBounds(12, 40, 380, 24);
            this.ShowBlankScreenCheckbox.Text = "show an illuminating background while scanning";
            this.ShowBlankScreenCheckbox.CheckedChanged += (sender, e) => Configuration.ShowBlankBackgroundDuringScanning = this.ShowBlankScreenCheckbox.Checked;

            this.FlipPreviewCheckbox.SetBounds(12, 68, 380, 24);
            this.FlipPreviewCheckbox.Text = "flip the video playback";
            this.FlipPreviewCheckbox.CheckedChanged += (sender, e) => Configuration.IsScannerVideoPlaybackFlipped = this.FlipPreviewCheckbox.Checked;

            this.CameraNameLabel.SetBounds(12, 100, 380, 24);
            settingsPage.Controls.AddRange(new Control[] { this.AutoCopyCheckbox, this.ShowBlankScreenCheckbox, this.FlipPreviewCheckbox, this.CameraNameLabel });

            foreach (Panel page in this.Pages)
            {
                page.Dock = DockStyle.Fill;
                this.Controls.Add(page);
            }

            this.CloseButton.Dock = DockStyle.Bottom;
            this.CloseButton.DialogResult = DialogResult.OK;
            this.CloseButton.Text = "Close";

            this.AcceptButton = this.CloseButton;
            this.CancelButton = this.CloseButton;
            this.ClientSize = new Size(420, 260);
            this.Controls.Add(this.CloseButton);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.Icon = Properties.Resources.QR;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.ResumeLayout(false);
        }
    }
}
