// Stand-in for AForge.NET's AForge.Controls.VideoSourcePlayer (stubs/): a control that shows the
// frames of its video source, raising NewFrame for each one before it is painted.
using System;
using System.Drawing;
using System.Windows.Forms;
using AForge.Video;

namespace AForge.Controls
{
    public class VideoSourcePlayer : Control
    {
        private IVideoSource videoSource;
        private Bitmap currentFrame;
        private readonly object frameLock = new object();

        public delegate void NewFrameHandler(object sender, ref Bitmap image);

        public event NewFrameHandler NewFrame;

        public VideoSourcePlayer()
        {
            SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.UserPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw, true);
        }

        public IVideoSource VideoSource
        {
            get { return videoSource; }
            set
            {
                if (videoSource != null) videoSource.NewFrame -= VideoSource_NewFrame;
                videoSource = value;
                lock (frameLock)
                {
                    if (currentFrame != null) currentFrame.Dispose();
                    currentFrame = null;
                }
                Invalidate();
            }
        }

        public bool IsRunning
        {
            get { return videoSource != null && videoSource.IsRunning; }
        }

        public void Start()
        {
            if (videoSource == null) return;
            videoSource.NewFrame -= VideoSource_NewFrame;
            videoSource.NewFrame += VideoSource_NewFrame;
            videoSource.Start();
        }

        public void SignalToStop()
        {
            if (videoSource != null) videoSource.SignalToStop();
        }

        public void Stop()
        {
            if (videoSource == null) return;
            videoSource.NewFrame -= VideoSource_NewFrame;
            videoSource.Stop();
        }

        private void VideoSource_NewFrame(object sender, NewFrameEventArgs eventArgs)
        {
            Bitmap frame = AForge.Imaging.Image.Clone(eventArgs.Frame);
            NewFrame?.Invoke(this, ref frame);
            lock (frameLock)
            {
                if (currentFrame != null) currentFrame.Dispose();
                currentFrame = frame;
            }
            Invalidate();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            lock (frameLock)
            {
                if (currentFrame != null)
                {
                    e.Graphics.DrawImage(currentFrame, ClientRectangle);
                }
                else
                {
                    e.Graphics.Clear(BackColor);
                    TextRenderer.DrawText(e.Graphics, Text, Font, ClientRectangle, ForeColor);
                }
            }
            base.OnPaint(e);
        }
    }
}
