// Plain stand-in for AForge.NET's AForge.Video.DirectShow (stubs/): this machine has no camera,
// so a "camera" is an image file. Its moniker is the file's path, and while running it delivers
// copies of that image as frames. The device dialog lists the image files in the folder that the
// environment variable CAMERA_IMAGES names.
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;

namespace AForge.Video.DirectShow
{
    /// <summary>
    /// DesiredFrameSize is stored but never read, so every frame has the image file's own size. In
    /// AForge the device uses that size to pick the camera's capture resolution. Frames are copies
    /// of one image decoded once, raised from a background thread at about DesiredFrameRate.
    /// </summary>
    public class VideoCaptureDevice : IVideoSource
    {
        private readonly string moniker;
        private Thread thread;
        private volatile bool stopRequested;
        private int framesReceived;

        public VideoCaptureDevice(string deviceMoniker)
        {
            moniker = deviceMoniker;
            DesiredFrameRate = 15;
        }

        public event NewFrameEventHandler NewFrame;

        public Size DesiredFrameSize { get; set; }

        public int DesiredFrameRate { get; set; }

        public int FramesReceived
        {
            get { return Interlocked.Exchange(ref framesReceived, 0); }
        }

        public bool IsRunning
        {
            get { return thread != null && thread.IsAlive; }
        }

        public void Start()
        {
            if (IsRunning) return;
            stopRequested = false;
            thread = new Thread(Run) { IsBackground = true, Name = "VideoCaptureDevice" };
            thread.Start();
        }

        public void SignalToStop()
        {
            stopRequested = true;
        }

        public void Stop()
        {
            SignalToStop();
            Thread t = thread;
            if (t != null && t != Thread.CurrentThread) t.Join(2000);
        }

        private void Run()
        {
            Bitmap image;
            try
            {
                using (var file = new Bitmap(moniker))
                {
                    image = new Bitmap(file);
                }
            }
            catch (ArgumentException)
            {
                // This ends the thread without raising anything. AForge reports a failing device
                // through its VideoSourceError event, which this stub lacks.
                return; // no such image: like an unplugged camera, it delivers no frames
            }
            int delay = 1000 / System.Math.Max(1, DesiredFrameRate);
            while (!stopRequested)
            {
                using (Bitmap frame = new Bitmap(image))
                {
                    Interlocked.Increment(ref framesReceived);
                    NewFrame?.Invoke(this, new NewFrameEventArgs(frame));
                }
                Thread.Sleep(delay);
            }
            image.Dispose();
        }
    }

    /// <summary>
    /// Only Name, the file name, is kept. AForge's FilterInfo also exposes MonikerString and reads
    /// the friendly name from the device.
    /// </summary>
    public class FilterInfo
    {
        public FilterInfo(string monikerString)
        {
            Name = Path.GetFileName(monikerString);
        }

        public string Name { get; private set; }
    }

    /// <summary>Lists the image files in CAMERA_IMAGES as cameras and returns the one chosen.</summary>
    public class VideoCaptureDeviceForm : Form
    {
        private static readonly string[] ImageExtensions = { ".png", ".jpg", ".jpeg", ".bmp", ".gif" };
        private readonly ListBox devicesList = new ListBox();
        private string[] monikers = new string[0];
        private string moniker;

        public VideoCaptureDeviceForm()
        {
            Text = "Open local video capture device";
            ClientSize = new Size(320, 200);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            devicesList.SetBounds(10, 10, 300, 140);
            var okButton = new Button { Text = "OK", DialogResult = DialogResult.OK, Location = new Point(150, 160) };
            var cancelButton = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(235, 160) };
            Controls.AddRange(new Control[] { devicesList, okButton, cancelButton });
            AcceptButton = okButton;
            CancelButton = cancelButton;
            FormClosing += (sender, e) =>
            {
                if (DialogResult == DialogResult.OK && devicesList.SelectedIndex >= 0)
                {
                    moniker = monikers[devicesList.SelectedIndex];
                }
            };
        }

        public string VideoDeviceMoniker
        {
            get { return moniker; }
            set { moniker = value; }
        }

        public VideoCaptureDevice VideoDevice
        {
            get { return moniker == null ? null : new VideoCaptureDevice(moniker); }
        }

        protected override void OnLoad(EventArgs e)
        {
            string folder = Environment.GetEnvironmentVariable("CAMERA_IMAGES");
            monikers = folder != null && Directory.Exists(folder)
                ? Directory.GetFiles(folder).Where(f => ImageExtensions.Contains(Path.GetExtension(f).ToLowerInvariant())).OrderBy(f => f).ToArray()
                : new string[0];
            devicesList.Items.Clear();
            devicesList.Items.AddRange(monikers.Select(m => (object)new FilterInfo(m).Name).ToArray());
            devicesList.SelectedIndex = Array.IndexOf(monikers, moniker) >= 0 ? Array.IndexOf(monikers, moniker) : (monikers.Length > 0 ? 0 : -1);
            base.OnLoad(e);
        }
    }
}
