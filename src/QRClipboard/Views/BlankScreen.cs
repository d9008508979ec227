using System.Drawing;
using System.Windows.Forms;

namespace QRClipboard.Views
{
    /// <summary>
    /// The scanner's "illuminating background": a borderless white window over the primary
    /// screen, shown behind the scanner so the screen lights the code held up to the camera.
    /// </summary>
    public class BlankScreen : Form
    {
        public BlankScreen()
        {
            this.BackColor = Color.White;
            this.FormBorderStyle = FormBorderStyle.None;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.Manual;
            this.Bounds = Screen.PrimaryScreen.Bounds;
        }
    }
}
