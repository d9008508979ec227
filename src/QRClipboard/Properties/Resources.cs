using System.Drawing;

namespace QRClipboard.Properties
{
    /// <summary>
    /// The program's resources: the QR icon (Properties/QR.ico, a blank placeholder) embedded in
    /// the assembly.
    /// </summary>
    internal static class Resources
    {
        internal static Icon QR
        {
            get
            {
                using (var stream = typeof(Resources).Assembly.GetManifestResourceStream("QRClipboard.Properties.QR.ico"))
                {
                    return new Icon(stream);
                }
            }
        }
    }
}
