/*
 * Tests the tray application's smaller windows and its hot-key filter. WhenOpen handles modal
 * forms: it starts a timer, and once a visible form of the asked type appears it stops and runs an
 * action that clicks or closes the form, which lets the blocking ShowDialog or ConfirmShutdown
 * call return. Each test disposes its timer after the blocking call, and using blocks dispose the
 * forms.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using QRClipboard.Domain;
using QRClipboard.Views;
using Xunit;

namespace QRClipboard.Tests
{
    public class TrayWindowTests
    {
        /// <summary>Runs the action on the first visible form of the type once it is open (a modal dialog's loop pumps the timer).</summary>
        private static Timer WhenOpen<T>(Action<T> action) where T : Form
        {
            // Ticks every 100 ms until a matching form appears.
            var timer = new Timer { Interval = 100 };
            timer.Tick += (sender, e) =>
            {
                T form = Application.OpenForms.OfType<T>().FirstOrDefault(f => f.Visible);
                if (form == null) return;
                // Stopping before the action runs keeps it from running twice if the action pumps
                // messages itself.
                timer.Stop();
                action(form);
            };
            timer.Start();
            return timer;
        }

        [Fact]
        public void HotKeyMessageWithItsOwnIdRaisesHotKeyPressedAndAnotherIdDoesNot()
        {
            Ui.Run(() =>
            {
                // Two hot keys share one owner, so each must tell its own messages from the
                // other's by id.
                using (var owner = new Form())
                using (var paste = new HotKey(owner) { KeyModifier = HotKey.KeyModifiers.Windows, Key = Keys.V })
                using (var scan = new HotKey(owner) { KeyModifier = HotKey.KeyModifiers.Windows, Key = Keys.C })
                {
                    Keys pressed = Keys.None;
                    paste.HotKeyPressed += (sender, e) => pressed = e.KeyData;

                    // A message with the same number but the other hot key's id in wParam is not
                    // consumed and raises nothing.
                    Message other = Message.Create(owner.Handle, 0x0312, new IntPtr(Ui.Field<int>(scan, "id")), IntPtr.Zero);
                    Assert.False(paste.PreFilterMessage(ref other));
                    Assert.Equal(Keys.None, pressed);

                    Message own = Message.Create(owner.Handle, 0x0312, new IntPtr(Ui.Field<int>(paste, "id")), IntPtr.Zero);
                    Assert.True(paste.PreFilterMessage(ref own));
                    // The Windows modifier reaches KeyData as LWin, combined with the key.
                    Assert.Equal(Keys.V | Keys.LWin, pressed);
                }
            });
        }

        [Fact]
        public void ConfirmShutdownIsTrueOnlyWhenTheUserAnswersYes()
        {
            Ui.Run(() =>
            {
                // Three answers: Yes, No, and closing the dialog without a button; only Yes
                // confirms.
                foreach (var answer in new[] { "Yes", "No", "close" })
                {
                    using (WhenOpen<ConfirmShutdownForm>(form =>
                    {
                        if (answer == "close") form.Close();
                        else form.Controls.OfType<Button>().Single(b => b.Text == answer).PerformClick();
                    }))
                    {
                        Assert.Equal(answer == "Yes", ApplicationCommands.ConfirmShutdown());
                    }
                }
            });
        }

        [Fact]
        public void AboutWindowShowsEachPageAndTheControlPanelChangesConfiguration()
        {
            Ui.Run(() =>
            {
                Configuration.IsAutoCopyOnDecodeEnabled = false;
                Configuration.ShowBlankBackgroundDuringScanning = true;
                Configuration.LastCaptureDeviceName = "desk camera";
                using (var about = new AboutWindow())
                {
                    // Pages is three panels, and exactly one is visible for the page passed to
                    // PrepareForDisplay.
                    var pages = Ui.Field<Panel[]>(about, "Pages");
                    string[] seen = new string[3];
                    bool? autoCopyShown = null;
                    for (int page = 0; page < 3; page++)
                    {
                        // Each page is prepared before the dialog opens; WhenOpen then records the
                        // visible panel's texts and closes the form.
                        about.PrepareForDisplay(page);
                        using (WhenOpen<AboutWindow>(form =>
                        {
                            Panel shown = pages.Single(p => p.Visible);
                            // Texts are stored by the panel's index in Pages, so seen[page] lines
                            // up with the page asked for.
                            seen[Array.IndexOf(pages, shown)] = string.Join("\n", shown.Controls.Cast<Control>().Select(c => c.Text));
                            if (shown == pages[2])
                            {
                                // On the control-panel page the auto-copy box must show the stored
                                // false, and checking it writes true to Configuration while the
                                // form is still open.
                                var autoCopy = shown.Controls.OfType<CheckBox>().First(c => c.Text.StartsWith("copy the scanned text"));
                                autoCopyShown = autoCopy.Checked;
                                autoCopy.Checked = true;
                            }
                            form.Close();
                        }))
                        {
                            about.ShowDialog();
                        }
                    }

                    // Page 0 shows the assembly version and the support address, page 1 both hot
                    // keys, and page 2 the stored camera name.
                    Assert.Contains("version " + typeof(AboutWindow).Assembly.GetName().Version, seen[0]);
                    Assert.Contains(AboutWindow.SupportAddress, seen[0]);
                    Assert.Contains("Start+V", seen[1]);
                    Assert.Contains("Start+C", seen[1]);
                    Assert.Contains("desk camera", seen[2]);
                    Assert.False(autoCopyShown);
                    Assert.True(Configuration.IsAutoCopyOnDecodeEnabled);
                    // The blank-background setting, which the panel does not touch, keeps its
                    // true.
                    Assert.True(Configuration.ShowBlankBackgroundDuringScanning);
                }
            });
        }

        [Fact]
        public void SharePopupShowsTheRecommendationAsAQRCode()
        {
            Ui.Run(() =>
            {
                using (var share = new SharePopup())
                {
                    share.Popup();
                    Assert.True(share.Visible);
                    var picture = share.Controls.OfType<PictureBox>().Single();
                    // The share popup encodes its fixed ShareText, which holds the support
                    // address.
                    Assert.Equal(SharePopup.ShareText, Ui.Decode(picture.Image));
                    Assert.Contains(AboutWindow.SupportAddress, SharePopup.ShareText);

                    // Escape hides the share popup and it can be shown again; a click on the code
                    // hides it, as on the display popup.
                    Ui.Raise(share, "OnKeyUp", new KeyEventArgs(Keys.Escape));
                    Assert.False(share.Visible);
                    share.Popup();
                    Assert.True(share.Visible);
                    Ui.Raise(picture, "OnMouseUp", new MouseEventArgs(MouseButtons.Left, 1, 5, 5, 0));
                    Assert.False(share.Visible);
                }
            });
        }
    }
}
