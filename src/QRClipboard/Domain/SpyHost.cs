/*
 * Wraps an optional SpyWindow so scanning code can log without checking for it: every logging
 * method first tests IsActive and does nothing when the window is missing or disposed.
 * PrepareSpyInstance or ShowSpy creates the window, and DiscardSpyInstance closes it and drops it.
 */
using System;
using System.Drawing;
using QRClipboard.Views;

namespace QRClipboard.Domain
{
    /// <summary>
    /// The scanner's debugger. It holds the debugger window (none until prepared) and passes the
    /// scan's events, stats and images on to it; while there is no window everything is dropped.
    /// </summary>
    public class SpyHost
    {
        public SpyWindow Spy { get; set; }

        public bool IsActive
        {
            // A window the user has closed is disposed, so it counts as inactive and the next
            // PrepareSpyInstance builds a new one.
            get { return this.Spy != null && !this.Spy.IsDisposed; }
        }

        public void PrepareSpyInstance()
        {
            if (!this.IsActive)
            {
                this.Spy = new SpyWindow();
            }
        }

        public void ShowSpy()
        {
            PrepareSpyInstance();
            this.Spy.Show();
        }

        public void DiscardSpyInstance()
        {
            if (this.IsActive)
            {
                this.Spy.Close();
                this.Spy.Dispose();
            }
            // Cleared even when the window was already disposed, so no stale reference remains.
            this.Spy = null;
        }

        public void ClearImageHistory()
        {
            if (this.IsActive) this.Spy.ClearImages();
        }

        public void SubmitImage(Image image, string caption)
        {
            if (this.IsActive) this.Spy.AddImage(image, caption);
        }

        public void LogEvent(object sender, string text)
        {
            if (this.IsActive) this.Spy.AddEvent(SenderName(sender) + ": " + text);
        }

        public void LogStat(string name, string value, object sender)
        {
            // The name keys the stat, so a later value for the same name replaces the earlier one.
            if (this.IsActive) this.Spy.SetStat(name, value);
        }

        public void LogStat(string name, long value, object sender)
        {
            LogStat(name, value.ToString(), sender);
        }

        public void LogDecodeProcessingRate(double scansPerSecond, object sender)
        {
            // Shows one decimal place: 12.345 scans per second appears as "12.3 scans/sec".
            LogStat("Decode rate", scansPerSecond.ToString("0.0") + " scans/sec", sender);
        }

        public void LogDecodeTimeInMs(int milliseconds, object sender)
        {
            LogStat("Decode time", milliseconds + " ms", sender);
        }

        public void LogVideoCaptureFrameRate(double framesPerSecond, object sender)
        {
            LogStat("Camera rate", framesPerSecond.ToString("0.0") + " frames/sec", sender);
        }

        private static string SenderName(object sender)
        {
            // The log shows the sender's type name, or a question mark when there is no sender.
            return sender == null ? "?" : sender.GetType().Name;
        }
    }
}
