/*
 * Tests two kinds of persistence: window bounds turned into text and back, and Configuration
 * values that must outlive the application domain that set them. The bounds test saves a form's
 * bounds, moves the form, restores it, then feeds rejected strings and checks that each one leaves
 * the form where the restore put it. The configuration test writes values here and reads them in a
 * fresh domain built with the same setup.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using QRClipboard.Domain;
using Xunit;

namespace QRClipboard.Tests
{
    public class PlacementAndConfigurationTests
    {
        [Fact]
        public void WindowBoundsRoundTripAndOffscreenOrMalformedTextLeavesTheFormAsItWas()
        {
            Ui.Run(() =>
            {
                using (var form = new Form { StartPosition = FormStartPosition.Manual })
                {
                    form.Bounds = new Rectangle(100, 120, 300, 200);
                    string saved = UI.SerializeWindowBounds(form);
                    // The expected text is a leading 0 and a colon, then x, y, width and height.
                    Assert.Equal("0:100,120,300,200", saved);

                    form.Bounds = new Rectangle(40, 50, 200, 150);
                    Assert.True(UI.DeserializeWindowBounds(form, saved));
                    Assert.Equal(new Rectangle(100, 120, 300, 200), form.Bounds);

                    Rectangle area = Screen.PrimaryScreen.WorkingArea;
                    // The rejected strings cover a left edge at 0, a negative x or y, a top within
                    // 24 pixels of the working area's bottom, an x at its right edge, text of the
                    // wrong shape, three fields, a non-number, a second colon, null and empty.
                    foreach (string rejected in new[]
                    {
                        "0:0,10,300,200", "0:-40,10,300,200", "0:10,-5,300,200",
                        "0:10," + (area.Bottom - 24) + ",300,200", "0:" + area.Right + ",10,300,200",
                        "garbage", "0:1,2,3", "0:a,2,3,4", "0:1,2,3,4:5", null, ""
                    })
                    {
                        Assert.False(UI.DeserializeWindowBounds(form, rejected), rejected);
                        // After each rejection the form keeps its restored bounds, so none of
                        // these stored values moves a window.
                        Assert.Equal(new Rectangle(100, 120, 300, 200), form.Bounds);
                    }
                }
            });
        }

        [Fact]
        public void ConfigurationSetInOneRunIsReadBackByTheNext()
        {
            // A unique moniker proves that the value read back comes from this run and not an
            // earlier one.
            string moniker = "/tmp/camera-" + Guid.NewGuid() + ".png";
            Configuration.LastCaptureDeviceMoniker = moniker;
            // A null name must come back as null, which ReadConfiguration writes as "(null)".
            Configuration.LastCaptureDeviceName = null;
            Configuration.CaptureDevicePlaybackZoom = 2.5f;
            Configuration.AutoFixIlluminance = true;

            // A new application domain starts with none of this one's static state, as a new run does.
            AppDomain nextRun = AppDomain.CreateDomain("next run", null, AppDomain.CurrentDomain.SetupInformation);
            try
            {
                nextRun.DoCallBack(ReadConfiguration);
                Assert.Equal(moniker + "|(null)|2.5|True", nextRun.GetData("read"));
            }
            finally
            {
                AppDomain.Unload(nextRun);
            }
        }

        private static void ReadConfiguration()
        {
            // The invariant culture writes the zoom as 2.5 whatever the machine's decimal
            // separator, and the joined string comes back through the domain's data slot.
            AppDomain.CurrentDomain.SetData("read", Configuration.LastCaptureDeviceMoniker + "|" +
                (Configuration.LastCaptureDeviceName ?? "(null)") + "|" +
                Configuration.CaptureDevicePlaybackZoom.ToString(System.Globalization.CultureInfo.InvariantCulture) + "|" +
                Configuration.AutoFixIlluminance);
        }
    }
}
