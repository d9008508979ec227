/*
 * Tests the clipboard display popup, the QR code generator behind it, and the finding and decoding
 * of codes in images. The popup tests fill the clipboard, call Popup, then read the private label
 * and picture box to check the shown text and code before hiding the popup again. The generator
 * and code-info tests use no form and check image sizes, decoding, and the path where no code is
 * found.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using QRClipboard.Domain;
using QRClipboard.Views;
using Xunit;

namespace QRClipboard.Tests
{
    public class DisplayTests
    {
        /// <summary>The display popup, enabled as SystemTrayApplicationContext enables it.</summary>
        private static QRCodeDisplayPopup NewPopup()
        {
            var popup = new QRCodeDisplayPopup();
            popup.Enabled = true;
            return popup;
        }

        [Fact]
        public void PopupShowsTheCleanedClipboardTextAsAQRCodeAndEscapeOrAClickHidesIt()
        {
            Ui.Run(() =>
            {
                // Leading spaces, a tab, a blank line, a run of spaces and the control character
                // U+0007 come before 600 'x' characters, so one expected string checks trimming,
                // whitespace collapsing, control-character removal and truncation together.
                Clipboard.SetText("  first\tline\r\n\r\nsecond    line\u0007 " + new string('x', 600));
                using (QRCodeDisplayPopup popup = NewPopup())
                {
                    popup.Popup();
                    var label = Ui.Field<Label>(popup, "ClipboardTextLabel");
                    var picture = Ui.Field<PictureBox>(popup, "QRCodePictureBox");

                    // Whitespace runs collapse to one space and the control character is dropped,
                    // giving "first line second line " (23 characters) plus 489 of the 600 'x'
                    // characters to make the 512-character cut.
                    string expected = ("first line second line " + new string('x', 600)).Substring(0, 512);
                    Assert.True(popup.Visible);
                    Assert.Equal(expected, label.Text);
                    Assert.Equal(expected, Ui.Decode(picture.Image));

                    Ui.Raise(popup, "OnKeyUp", new KeyEventArgs(Keys.Escape));
                    Assert.False(popup.Visible);
                    // After Escape the picture box holds no image, so a later Popup must build a
                    // fresh code from whatever the clipboard holds then.
                    Assert.Null(picture.Image);

                    // A second text on the same popup checks that Popup reads the clipboard on
                    // each call instead of keeping the first code.
                    Clipboard.SetText("second text");
                    popup.Popup();
                    Assert.True(popup.Visible);
                    Assert.Equal("second text", Ui.Decode(picture.Image));

                    // A click on the code itself, not only a key on the form, hides the popup.
                    Ui.Raise(picture, "OnMouseUp", new MouseEventArgs(MouseButtons.Left, 1, 5, 5, 0));
                    Assert.False(popup.Visible);
                }
            });
        }

        [Fact]
        public void EmptyOrWhitespaceClipboardShowsTheEmptyMessageAndNoImage()
        {
            Ui.Run(() =>
            {
                using (QRCodeDisplayPopup popup = NewPopup())
                {
                    var label = Ui.Field<Label>(popup, "ClipboardTextLabel");
                    var picture = Ui.Field<PictureBox>(popup, "QRCodePictureBox");
                    // An empty clipboard and one holding only whitespace and a control character
                    // must both count as empty once cleaned.
                    foreach (Action fill in new Action[] { Clipboard.Clear, () => Clipboard.SetText(" \t\r\n\u0001 ") })
                    {
                        fill();
                        popup.Popup();
                        Assert.StartsWith("the clipboard is empty!", label.Text);
                        Assert.Null(picture.Image);
                        // Hiding between the two cases makes each Popup call start from a hidden
                        // popup.
                        popup.HidePopup();
                    }
                }
            });
        }

        [Fact]
        public void GeneratorMakesSquareCodesOfTheAskedSizeAndAtLeast48()
        {
            IQRCodeGenerator generator = QRCodeGeneratorProvider.Instance.GetGenerator();
            generator.ImageSize = 240;
            using (Bitmap code = generator.GenerateQRCode("sized code"))
            {
                Assert.Equal(new Size(240, 240), code.Size);
                Assert.Equal("sized code", Ui.Decode(code));
            }

            // A request below the floor is raised to 48 by 48 rather than rejected, while 240
            // above was kept exactly.
            generator.ImageSize = 20;
            using (Bitmap small = generator.GenerateQRCode("a"))
            {
                Assert.Equal(new Size(48, 48), small.Size);
            }

            // A text too long for 48 pixels gives a larger code instead of failing.
            string longText = new string('q', 300);
            using (Bitmap grown = generator.GenerateQRCode(longText))
            using (var scaled = new Bitmap(grown.Width * 4, grown.Height * 4))
            {
                Assert.True(grown.Width > 48);
                using (Graphics g = Graphics.FromImage(scaled))
                {
                    // Nearest-neighbour scaling with a half-pixel offset turns each module into a
                    // sharp 4 by 4 block, so a code with very few pixels per module still decodes.
                    g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.NearestNeighbor;
                    g.PixelOffsetMode = System.Drawing.Drawing2D.PixelOffsetMode.Half;
                    g.DrawImage(grown, 0, 0, scaled.Width, scaled.Height);
                }
                Assert.Equal(longText, Ui.Decode(scaled));
            }
        }

        [Fact]
        public void CodeInfoFindsTheCodeAndFindersOrReportsNothingWithoutAnError()
        {
            IQRCodeGenerator generator = QRCodeGeneratorProvider.Instance.GetGenerator();
            generator.ImageSize = 200;
            // The generated code fills the whole image, so both finder detection and full decoding
            // must succeed on it.
            var found = new ImageQRCodeInfo { Image = generator.GenerateQRCode("info text") };
            // Finder detection and decoding report on their own, and each must give at least three
            // points.
            Assert.True(found.TryDetectFinders(true));
            Assert.True(found.FinderCoordinates.Length >= 3);
            Assert.True(found.TryDecode(false));
            Assert.Equal("info text", found.CodeText);
            Assert.True(found.CodeCoordinates.Length >= 3);

            using (var blank = new Bitmap(200, 200))
            {
                // An all-white image has no finders and no code: both attempts return false and
                // ErrorType stays null, so a missing code is not reported as an error.
                using (Graphics g = Graphics.FromImage(blank)) g.Clear(Color.White);
                var nothing = new ImageQRCodeInfo { Image = blank };
                Assert.False(nothing.TryDetectFinders(true));
                Assert.False(nothing.TryDecode(true));
                Assert.False(nothing.HasCode);
                Assert.Null(nothing.ErrorType);

                // Detection on another image reads that image, not the first one.
                Assert.False(found.TryDetectFinders(blank, true, out Point[] none));
            }

            // 0x5A is 01011010 in binary, so the first three bits, 010, read as 2 and leave five
            // bits; asking for six more throws.
            var bits = new com.google.zxing.common.BitSource(new sbyte[] { 0x5A });
            Assert.Equal(2, bits.readBits(3));
            Assert.Throws<ArgumentException>(() => bits.readBits(6));
        }
    }
}
