// Stand-in for AForge.NET's AForge.Video (stubs/): the video source interface, its frame event,
// and AsyncVideoSource, which hands a source's frames on from a thread of its own.
using System;
using System.Drawing;
using System.Threading;

namespace AForge.Video
{
    /// <summary>
    /// IVideoSource here has only NewFrame, FramesReceived, IsRunning, Start, SignalToStop and
    /// Stop. AForge's interface also has Source, BytesReceived, WaitForStop, and the
    /// VideoSourceError and PlayingFinished events.
    /// </summary>
    public class NewFrameEventArgs : EventArgs
    {
        public NewFrameEventArgs(Bitmap frame)
        {
            Frame = frame;
        }

        public Bitmap Frame { get; private set; }
    }

    public delegate void NewFrameEventHandler(object sender, NewFrameEventArgs eventArgs);

    public interface IVideoSource
    {
        event NewFrameEventHandler NewFrame;

        /// <summary>Frames received since the last read of this property.</summary>
        int FramesReceived { get; }

        bool IsRunning { get; }

        void Start();

        void SignalToStop();

        void Stop();
    }

    /// <summary>
    /// Raises the source's frames to its own NewFrame handlers on a thread of its own; with
    /// skipFramesIfBusy, frames that arrive while a handler is still busy are dropped.
    /// </summary>
    public class AsyncVideoSource : IVideoSource
    {
        private readonly IVideoSource source;
        private readonly bool skipFramesIfBusy;
        private readonly object sync = new object();
        private Thread thread;
        private Bitmap pending;
        private bool busy;
        private bool stopping;

        public AsyncVideoSource(IVideoSource source, bool skipFramesIfBusy)
        {
            this.source = source;
            this.skipFramesIfBusy = skipFramesIfBusy;
        }

        public event NewFrameEventHandler NewFrame;

        public int FramesReceived { get { return source.FramesReceived; } }

        public bool IsRunning
        {
            get { return source.IsRunning || (thread != null && thread.IsAlive); }
        }

        public void Start()
        {
            if (thread != null && thread.IsAlive) return;
            stopping = false;
            thread = new Thread(Run) { IsBackground = true, Name = "AsyncVideoSource" };
            thread.Start();
            source.NewFrame += Source_NewFrame;
            source.Start();
        }

        public void SignalToStop()
        {
            source.SignalToStop();
            source.NewFrame -= Source_NewFrame;
            lock (sync)
            {
                stopping = true;
                Monitor.PulseAll(sync);
            }
        }

        public void Stop()
        {
            SignalToStop();
            source.Stop();
            Thread t = thread;
            if (t != null && t != Thread.CurrentThread) t.Join(2000);
            thread = null;
        }

        private void Source_NewFrame(object sender, NewFrameEventArgs eventArgs)
        {
            lock (sync)
            {
                if (stopping || (skipFramesIfBusy && (busy || pending != null))) return;
                if (pending != null) pending.Dispose();
                pending = AForge.Imaging.Image.Clone(eventArgs.Frame);
                Monitor.PulseAll(sync);
            }
        }

        private void Run()
        {
            while (true)
            {
                Bitmap frame;
                lock (sync)
                {
                    while (pending == null && !stopping) Monitor.Wait(sync);
                    if (stopping) break;
                    frame = pending;
                    pending = null;
                    busy = true;
                }
                try
                {
                    NewFrame?.Invoke(this, new NewFrameEventArgs(frame));
                }
                finally
                {
                    frame.Dispose();
                    lock (sync) busy = false;
                }
            }
            lock (sync)
            {
                if (pending != null) pending.Dispose();
                pending = null;
            }
        }
    }
}
