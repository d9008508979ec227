/*
 * A borderless top-most window with the icon and title. ShowSplash shows it and starts a
 * two-second timer whose tick stops the timer and closes the form, and closing the form disposes
 * the timer.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace QRClipboard.Views
{
    /// <summary>
    /// Small borderless start-up window with the program's name and icon; it closes itself after
    /// about two seconds.
    /// </summary>
    public class SplashForm : Form
    {
        private Timer CloseTimer;

        public SplashForm()
        {
            var icon = new PictureBox();
            // Takes the icon's image closest to 48 by 48 to fill the 48-pixel box.
            icon.Image = new Icon(Properties.Resources.QR, new Size(48, 48)).ToBitmap();
            icon.SizeMode = PictureBoxSizeMode.Zoom;
            icon.SetBounds(16, 16, 48, 48);

            var title = new Label();
            title.Font = new Font("Segoe UI Light", 18F);
            title.SetBounds(76, 22, 200, 40);
            title.Text = "QRCopy";

            this.CloseTimer = new Timer();
            this.CloseTimer.Interval = 2000;
            this.CloseTimer.Tick += (sender, e) =>
            {
                this.CloseTimer.Stop();
                this.Close();
            };

            this.BackColor = Color.White;
            this.ClientSize = new Size(280, 80);
            this.Controls.Add(icon);
            this.Controls.Add(title);
            this.FormBorderStyle = FormBorderStyle.None;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.TopMost = true;
        }

        /// <summary>
        /// Shows the splash without blocking the caller.
        /// </summary>
        public void ShowSplash()
        {
            this.Show();
            // Paints at once rather than waiting for the message loop, so the window appears even
            // if the caller keeps the thread busy.
            this.Refresh();
            // The two seconds are counted from here, after the window has been painted.
            this.CloseTimer.Start();
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            this.CloseTimer.Dispose();
            base.OnFormClosed(e);
        }
    }
}
