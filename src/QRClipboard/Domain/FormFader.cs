/*
 * Animates a form's opacity with a WinForms timer: StartFade sets the start value, shows the form
 * and hooks Timer_Tick, and each tick moves the opacity by a fixed step until it reaches the
 * target. Stop then unhooks and disposes the timer, and the form is closed if that was requested.
 */
using System;
using System.Windows.Forms;

namespace QRClipboard.Domain
{
    /// <summary>
    /// Fades a form's Opacity from one value to another over a duration, one step per timer tick,
    /// showing the form first if it is hidden and closing it at the end when asked.
    /// </summary>
    public class FormFader
    {
        private const int TickIntervalMs = 20;

        private readonly Form form;
        private readonly Timer timer;
        private readonly double from;
        private readonly double to;
        private readonly double step;
        private readonly bool closeWhenDone;

        public FormFader(Form form, Timer timer, int durationMs, double from, double to, bool closeWhenDone)
        {
            this.form = form;
            this.timer = timer;
            this.from = from;
            this.to = to;
            this.closeWhenDone = closeWhenDone;
            // The number of ticks is the duration divided by the 20 ms interval, at least one: 500
            // ms from 0 to 1 gives 25 ticks of 0.04, and anything under 20 ms jumps in a single
            // tick.
            this.step = (to - from) / Math.Max(1, durationMs / TickIntervalMs);
        }

        public void StartFade()
        {
            this.form.Opacity = this.from;
            if (!this.form.Visible)
            {
                this.form.Show();
            }

            this.timer.Interval = TickIntervalMs;
            this.timer.Tick += Timer_Tick;
            this.timer.Start();
        }

        private void Timer_Tick(object sender, EventArgs e)
        {
            if (this.form.IsDisposed)
            {
                Stop();
                return;
            }

            double opacity = this.form.Opacity + this.step;
            // The step's sign picks the test, so a fade-in stops at or above the target and a
            // fade-out at or below it; the last step is clamped to the target.
            bool done = this.step >= 0 ? opacity >= this.to : opacity <= this.to;
            this.form.Opacity = done ? this.to : opacity;

            if (done)
            {
                Stop();
                if (this.closeWhenDone)
                {
                    this.form.Close();
                }
            }
        }

        private void Stop()
        {
            this.timer.Stop();
            this.timer.Tick -= Timer_Tick;
            // The timer is disposed here, so each timer serves one fade only.
            this.timer.Dispose();
        }
    }
}
