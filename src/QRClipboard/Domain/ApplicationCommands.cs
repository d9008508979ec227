using System.Windows.Forms;
using QRClipboard.Views;

namespace QRClipboard.Domain
{
    /// <summary>
    /// Commands shared by the tray menu and the windows.
    /// </summary>
    public static class ApplicationCommands
    {
        /// <summary>
        /// Asks the user to confirm exiting; true only when the user answers Yes.
        /// </summary>
        public static bool ConfirmShutdown()
        {
            using (var prompt = new ConfirmShutdownForm())
            {
                return prompt.ShowDialog() == DialogResult.Yes;
            }
        }
    }
}
