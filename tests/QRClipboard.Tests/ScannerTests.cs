/*
 * Tests the scanning popup end to end against file-backed cameras: Cameras writes code frames as
 * PNG files and points CAMERA_IMAGES at their folder, and a frame's path serves as the device
 * moniker. NewScanner stores that moniker and turns off auto-copy and the blank background before
 * building the popup, so a test sees decoding only through the popup's labels and the debugger
 * window. Each scan test shows the popup, waits for a label, event or image caption, then hides
 * it. The environment variable and Configuration values are shared by the whole process, so each
 * test sets them again.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using AForge.Video.DirectShow;
using QRClipboard.Domain;
using QRClipboard.Views;
using Xunit;

namespace QRClipboard.Tests
{
    public class ScannerTests
    {
        /// <summary>A folder of camera images (frames of 640x480), named by CAMERA_IMAGES.</summary>
        private static string Cameras(params string[] texts)
        {
            string folder = Path.Combine(Path.GetTempPath(), "cameras-" + Guid.NewGuid());
            Directory.CreateDirectory(folder);
            for (int i = 0; i < texts.Length; i++)
            {
                // Files are named camera0.png, camera1.png and so on, the order the camera dialog
                // test expects them to be listed in.
                using (Bitmap frame = ImagingTests.Frame(texts[i]))
                    frame.Save(Path.Combine(folder, "camera" + i + ".png"), ImageFormat.Png);
            }
            // A text file sits beside the frames and must not be listed as a camera.
            File.WriteAllText(Path.Combine(folder, "notes.txt"), "not a camera");
            Environment.SetEnvironmentVariable("CAMERA_IMAGES", folder);
            return folder;
        }

        /// <summary>What the debugger window shows: its event log, stats and image captions.</summary>
        private static string[] Shown(SpyWindow window, string list)
        {
            // The event log is a text box read line by line; the stats and image lists are list
            // boxes of strings.
            if (list == "EventsTextBox") return Ui.Field<TextBox>(window, list).Lines;
            return Ui.Field<ListBox>(window, list).Items.Cast<string>().ToArray();
        }

        /// <summary>The scanner as the program creates it, pointed at a camera, copying nothing by itself.</summary>
        private static QRCodeScanPopup NewScanner(string moniker, bool debugger = false)
        {
            // Configuration is written before the popup is built, since the placement test shows
            // that construction reads the stored window state.
            Configuration.LastCaptureDeviceMoniker = moniker;
            Configuration.LastCaptureDeviceName = null;
            // With auto-copy off, scanning does not replace the clipboard during the tests.
            Configuration.IsAutoCopyOnDecodeEnabled = false;
            Configuration.ShowBlankBackgroundDuringScanning = false;
            Configuration.ShowScannerSpyDebugger = debugger;
            return new QRCodeScanPopup();
        }

        [Fact]
        public void ScanReadsTheCodeFromTheCamera()
        {
            Ui.Run(() =>
            {
                string folder = Cameras("scanned from the camera");
                using (QRCodeScanPopup scanner = NewScanner(Path.Combine(folder, "camera0.png")))
                {
                    scanner.Popup();
                    var decoded = Ui.Field<Label>(scanner, "ClipboardTextLabel");
                    // Success needs both a visible label and exactly the frame's text.
                    Assert.True(Ui.PumpUntil(() => decoded.Visible && decoded.Text == "scanned from the camera", 30), decoded.Text);
                    Assert.True(Ui.Field<Label>(scanner, "ClipboardTextHeadingLabel").Visible);
                    // The camera link shows the file name from the moniker, not its full path.
                    Assert.Equal("camera0.png", Ui.Field<LinkLabel>(scanner, "CameraDeviceButton").Text);
                    scanner.HidePopup();
                }
            });
        }

        [Fact]
        public void WithoutACodeTheScannerKeepsScanningUntilStopped()
        {
            Ui.Run(() =>
            {
                // One frame with no code, made from a null text.
                string folder = Cameras((string)null);
                using (QRCodeScanPopup scanner = NewScanner(Path.Combine(folder, "camera0.png"), debugger: true))
                {
                    scanner.Popup();
                    var info = Ui.Field<Label>(scanner, "InfoTextLabel");
                    var spy = Ui.Field<SpyHost>(scanner, "Spy");
                    // At least three processed frames show that the scanner keeps going after
                    // failed decodes.
                    Assert.True(Ui.PumpUntil(() => Shown(spy.Spy, "ImagesListBox").Count(c => c.StartsWith("Processed")) >= 3, 30));
                    Assert.Equal("hold the QR code up to the camera...", info.Text);
                    Assert.False(Ui.Field<Label>(scanner, "ClipboardTextLabel").Visible);

                    // Resizing while scanning keeps the player's zoom (it follows the window's
                    // anchors only) and the frames coming.
                    var player = Ui.Field<Control>(scanner, "videoSourcePlayer");
                    Size playerSize = player.Size;
                    long scans = Ui.Field<long>(scanner, "scanCount");
                    // Growing the window by 30 by 20 must grow the player by the same amount, and
                    // scanCount must then pass its earlier value by more than 2.
                    scanner.Size = new Size(scanner.Width + 30, scanner.Height + 20);
                    Assert.Equal(new Size(playerSize.Width + 30, playerSize.Height + 20), player.Size);
                    Assert.True(Ui.PumpUntil(() => Ui.Field<long>(scanner, "scanCount") > scans + 2, 10));

                    // Stopping brings back the start prompt and logs that no code was found.
                    Ui.Field<Button>(scanner, "StopItAllButton").PerformClick();
                    Assert.True(Ui.PumpUntil(() => info.Text == "click \"start scanning\" to begin...", 10));
                    Assert.True(Ui.PumpUntil(() => Shown(spy.Spy, "EventsTextBox").Any(e => e.Contains("NO CODE FOUND")), 5));
                    scanner.HidePopup();
                }
            });
        }

        [Fact]
        public void DebuggerReceivesTheScansEventsAndProcessedImages()
        {
            Ui.Run(() =>
            {
                string folder = Cameras("debugged");
                using (QRCodeScanPopup scanner = NewScanner(Path.Combine(folder, "camera0.png")))
                {
                    // Double-clicking the scanner turns the debugger on; the scan then shows it.
                    Ui.Raise(scanner, "OnDoubleClick", EventArgs.Empty);
                    // The double-click writes the setting straight to Configuration, before any
                    // scan starts.
                    Assert.True(Configuration.ShowScannerSpyDebugger);
                    scanner.Popup();
                    SpyWindow window = Ui.Field<SpyHost>(scanner, "Spy").Spy;
                    Assert.True(window.Visible);
                    // The event log must reach the found-code line with the frame's text.
                    Assert.True(Ui.PumpUntil(() => Shown(window, "EventsTextBox").Any(e => e.Contains("FOUND CODE:  debugged")), 30));
                    Assert.Contains(Shown(window, "EventsTextBox"), e => e.Contains("Loading camera..."));
                    Assert.Contains(Shown(window, "ImagesListBox"), c => c.StartsWith("Processed") && c.EndsWith("(code found)"));
                    Assert.Contains(Shown(window, "StatsListBox"), c => c.StartsWith("Illumination: "));
                    scanner.HidePopup();
                    // Hiding the scanner disposes the debugger window, so a later scan needs a new
                    // one.
                    Assert.True(window.IsDisposed);
                }
            });
        }

        [Fact]
        public void CameraLinkOpensTheDialogListingCameraImagesAndStoresTheChoice()
        {
            Ui.Run(() =>
            {
                string folder = Cameras("one", "two");
                // With no moniker the popup has no camera yet, so the link has a device to choose.
                using (QRCodeScanPopup scanner = NewScanner(null))
                {
                    string[] listed = null;
                    // The dialog is modal and the link click blocks; this timer ticks inside the
                    // dialog's loop, picks the second file and clicks OK.
                    var answer = new Timer { Interval = 100 };
                    answer.Tick += (sender, e) =>
                    {
                        var dialog = Application.OpenForms.OfType<VideoCaptureDeviceForm>().FirstOrDefault(f => f.Visible);
                        // Until the dialog is visible, a tick does nothing and the timer tries
                        // again.
                        if (dialog == null) return;
                        answer.Stop();
                        var list = dialog.Controls.OfType<ListBox>().Single();
                        listed = list.Items.Cast<string>().ToArray();
                        list.SelectedIndex = 1;
                        dialog.Controls.OfType<Button>().Single(b => b.DialogResult == DialogResult.OK).PerformClick();
                    };
                    answer.Start();

                    var link = Ui.Field<LinkLabel>(scanner, "CameraDeviceButton");
                    Ui.Raise(link, "OnLinkClicked", new LinkLabelLinkClickedEventArgs(null));
                    // The timer is disposed only after the modal call has returned.
                    answer.Dispose();

                    Assert.Equal(new[] { "camera0.png", "camera1.png" }, listed);
                    // The choice is stored as the full-path moniker and the file name, and the
                    // link shows that name.
                    Assert.Equal(Path.Combine(folder, "camera1.png"), Configuration.LastCaptureDeviceMoniker);
                    Assert.Equal("camera1.png", Configuration.LastCaptureDeviceName);
                    Assert.Equal("camera1.png", link.Text);
                }
            });
        }

        [Fact]
        public void ScannerGoesToTheBottomRightCornerOnlyWithoutAStoredPosition()
        {
            Ui.Run(() =>
            {
                Rectangle area = Screen.PrimaryScreen.WorkingArea;
                // A null stored state means no saved position.
                Configuration.CodeScanWindowState = null;
                using (QRCodeScanPopup scanner = NewScanner(null))
                {
                    // Without a stored state the popup sits 16 pixels in from the working area's
                    // right and bottom edges; for a 1920 by 1040 area and a 630 by 400 window that
                    // is (1274, 624).
                    Assert.Equal(new Point(area.Right - scanner.Width - 16, area.Bottom - scanner.Height - 16), scanner.Location);
                }

                // A stored state puts the window at its saved (100, 80) instead.
                Configuration.CodeScanWindowState = "0:100,80,630,400";
                using (QRCodeScanPopup scanner = NewScanner(null))
                {
                    Assert.Equal(new Point(100, 80), scanner.Location);
                }
            });
        }
    }
}
