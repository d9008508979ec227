using System;
using System.Windows.Forms;
using QRClipboard.Domain;

namespace QRClipboard
{
    static class Program
    {
        /// <summary>
        /// Private releases check the registration key at start (SystemTrayApplicationContext.AutheriseUser).
        /// </summary>
        public const bool IS_PRIVATE_RELEASE = true;

        /// <summary>Offers the clipboard-to-QR-code popup (Win+V).</summary>
        public const bool PASTE_FEATURE_ENABLED = true;

        /// <summary>Offers the QR code scanner (Win+C).</summary>
        public const bool COPY_FEATURE_ENABLED = true;

        /// <summary>Offers the "Share QRCopy!" tray item.</summary>
        public const bool SHARE_THIS_ENABLED = true;

        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(SystemTrayApplicationContext.Instance);
        }
    }
}
