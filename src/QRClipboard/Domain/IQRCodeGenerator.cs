/*
 * Contract for turning text into a QR code bitmap of configurable size.
 */
using System.Drawing;

namespace QRClipboard.Domain
{
    public interface IQRCodeGenerator
    {
        Bitmap GenerateQRCode(string text);
        int ImageSize { get; set; }
    }
}
