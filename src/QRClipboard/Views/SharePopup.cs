/*
 * A top-most tool window holding a QR code of ShareText. Popup builds the code image on first use
 * and shows the window, and every way of dismissing it hides the window instead of closing it, so
 * the same instance can be popped up again.
 */
using System.Drawing;
using System.Windows.Forms;
using QRClipboard.Domain;

namespace QRClipboard.Views
{
    /// <summary>
    /// Shows a QR code recommending the program; a click or Escape hides it.
    /// </summary>
    public class SharePopup : Form
    {
        public const string ShareText = "QRCopy shows your clipboard as a QR code and reads QR codes into it. Get it at " + AboutWindow.SupportAddress;

        private PictureBox ShareCodePictureBox;
        private Label ShareLabel;

        public SharePopup()
        {
            this.ShareCodePictureBox = new PictureBox();
            this.ShareCodePictureBox.SetBounds(12, 12, 240, 240);
            this.ShareCodePictureBox.SizeMode = PictureBoxSizeMode.Zoom;
            // A click on the code, on the label or on the form itself hides the window.
            this.ShareCodePictureBox.MouseUp += (sender, e) => this.Hide();

            this.ShareLabel = new Label();
            this.ShareLabel.SetBounds(12, 258, 240, 36);
            this.ShareLabel.Text = "Scan this code to share QRCopy (click anywhere to close)";
            this.ShareLabel.MouseUp += (sender, e) => this.Hide();

            this.BackColor = Color.White;
            this.ClientSize = new Size(264, 300);
            this.Controls.Add(this.ShareCodePictureBox);
            this.Controls.Add(this.ShareLabel);
            this.FormBorderStyle = FormBorderStyle.FixedToolWindow;
            // KeyPreview lets the form's KeyUp see Escape even when a child control has the focus.
            this.KeyPreview = true;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "Share QRCopy!";
            this.TopMost = true;
            this.KeyUp += (sender, e) =>
            {
                if (e.KeyCode == Keys.Escape)
                {
                    this.Hide();
                }
            };
            this.MouseUp += (sender, e) => this.Hide();
            this.FormClosing += (sender, e) =>
            {
                // Closed by the user it is only hidden, so Popup can show it again.
                if (e.CloseReason == CloseReason.UserClosing)
                {
                    e.Cancel = true;
                    this.Hide();
                }
            };
        }

        public void Popup()
        {
            // The code is generated only once, on the first Popup; later calls reuse the image
            // already in the box.
            if (this.ShareCodePictureBox.Image == null)
            {
                IQRCodeGenerator generator = QRCodeGeneratorProvider.Instance.GetGenerator();
                // Requests a 240-pixel image to match the 240 by 240 picture box.
                generator.ImageSize = 240;
                this.ShareCodePictureBox.Image = generator.GenerateQRCode(ShareText);
            }

            this.Show();
            // Activate brings the window to the front and gives it the focus, so Escape reaches
            // it.
            this.Activate();
        }
    }
}
