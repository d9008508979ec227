/*
 * Shows the current clipboard text and a QR code of it in a topmost popup window. The window is
 * shown by a global hotkey set to the Windows modifier plus V, or by activation, and hidden on
 * deactivation, clicks, Escape or a second hotkey press. Popup and HidePopup are the entry points,
 * and the isPoppingUp flag makes HidePopup a no-op while Popup runs. ShowCurrentClipboardText
 * reads the clipboard, flattens and trims the text, cuts it to 512 characters and swaps in a new
 * bitmap from the generator, disposing the old one. Window bounds are saved to Configuration on
 * move or resize once the first placement is done, and a user's close only hides the window.
 */
using System;
using System.Drawing;
using System.Text;

using System.Windows.Forms;

using QRClipboard.Domain;
using System.Windows.Interop;

namespace QRClipboard.Views
{
    public partial class QRCodeDisplayPopup : Form
    {

        /// <summary>
        /// Upper bound on characters shown and encoded; longer cleaned text keeps only its first
        /// 512 characters.
        /// </summary>
        const int MAX_MSG_LENGTH = 512;

        /// <summary>
        /// Set once SetInitialLocation has run; until then the move and resize handlers save
        /// nothing, so the designer's off-screen start position is never stored.
        /// </summary>
        bool IsInitialLocationSet;
        bool IsOkToSetInitialLocation;
        /// <summary>
        /// While true, HidePopup and clicks on the bottom label leave the window shown.
        /// </summary>
        bool IsConfirmingCloseRequest;

        /// <summary>
        /// Set by CloseWithoutPromptingUser just before it calls Close.
        /// </summary>
        bool IsOkToCloseWithoutPromptingUser;

        /// <summary>
        /// Guards QRCodeDisplayPopup_FormClosing against running again while it is already handling
        /// a close.
        /// </summary>
        bool IsAttemptingClose;

        string BottomLabel_Text_NoCode;
        string BottomLabel_Text_Code;

        /// <summary>
        /// True only while Popup runs, so HidePopup calls raised by events during showing, such as
        /// Activate, return without hiding.
        /// </summary>
        bool isPoppingUp;
        /// <summary>
        /// Reset on mouse down and set by a left-button move, so a mouse up that ends a drag of the
        /// window does not hide it.
        /// </summary>
        bool IsDragging;

        /// <summary>
        /// Cleaned text most recently encoded; a matching clipboard read skips regeneration, and
        /// the copy-text menu item writes it back. HidePopup clears it so the next popup always
        /// regenerates.
        /// </summary>
        string LastClipboardText;

        /// <summary>
        /// Counts how often the still-running balloon has been shown on close; it stops at
        /// StillRunningMessageDisplayMaxCount, here 2.
        /// </summary>
        int StillRunningMessageDisplayCount;
        int StillRunningMessageDisplayMaxCount = 2;

        ConfirmShutdownForm ShutdownPromptForm;

        public QRCodeDisplayPopup()
        {
            BottomLabel_Text_NoCode = "click anywhere close";
            BottomLabel_Text_Code = "right-click the qr code image to copy it to the clipboard, or click anywhere else to close";


            InitializeComponent();

            // Popup and ShowCurrentClipboardText do nothing while Enabled is false, so the window
            // stays inert until Enabled is set true.
            IsActive = false;
            Enabled = false;
            Visible = false;

            IsOkToSetInitialLocation = true;
            BottomLabel.Text = BottomLabel_Text_NoCode;

            // Bounds are saved only for a visible, active, normal-state window that is onscreen,
            // so minimized or off-screen positions are never stored.
            LocationChanged += delegate (object sender, EventArgs e)
            {
                if (IsInitialLocationSet && Visible && IsActive && WindowState == FormWindowState.Normal && UI.IsOnscreen(DesktopBounds))
                {
                    Configuration.CodeDisplayWindowState = UI.SerializeWindowBounds(this);
                }
            };

            SizeChanged += delegate (object sender, EventArgs e)
            {
                if (IsInitialLocationSet && Visible && IsActive && WindowState == FormWindowState.Normal && UI.IsOnscreen(DesktopBounds))
                {
                    Configuration.CodeDisplayWindowState = UI.SerializeWindowBounds(this);
                }
            };

            // Together with MouseMove, tells a drag of the form from a plain click for
            // QRCodeDisplayPopup_MouseUp.
            MouseDown += delegate (object sender, MouseEventArgs e)
            {
                IsDragging = false;
            };

            MouseMove += delegate (object sender, MouseEventArgs e)
            {
                if (e.Button == System.Windows.Forms.MouseButtons.Left)
                {
                    IsDragging = true;
                }
            };

            // Each hotkey press toggles the popup through HandleGlobalShortcutKeyPress.
            PopupHotkey = new HotKey(this);

            PopupHotkey.HotKeyPressed += delegate (object sender, KeyEventArgs e)
            {
                HandleGlobalShortcutKeyPress();
            };

            PopupHotkey.OwnerForm = this;
            PopupHotkey.KeyModifier = HotKey.KeyModifiers.Windows;
            PopupHotkey.Key = System.Windows.Forms.Keys.V;
        }

        public bool IsActive { get; set; }

        /// <summary>
        /// Shows the window at full opacity and loads the clipboard, but only when Enabled; nested
        /// calls, such as the one raised by Activate inside ShowCurrentClipboardText through the
        /// Activated handler, return at once.
        /// </summary>
        public void Popup()
        {
            if (isPoppingUp)
            {
                return;
            }

            isPoppingUp = true;

            try
            {
                if (Enabled)
                {
                    IsActive = true;

                    WindowState = FormWindowState.Normal;
                    Opacity = 1.0;
                    Visible = true;

                    ShowCurrentClipboardText();
                }
            }
            finally
            {
                // Cleared even when the clipboard read throws, so later popups still work.
                isPoppingUp = false;
            }
        }

        /// <summary>
        /// Hides the window, detaches and disposes the QR image and forgets the last text, so the
        /// next Popup regenerates even for unchanged clipboard text.
        /// </summary>
        public void HidePopup()
        {
            if (isPoppingUp)
            {
                return;
            }

            if (!IsConfirmingCloseRequest)
            {
                IsActive = false;
                this.Visible = false;

                // The image is detached from the picture box before disposal so the control never
                // paints a disposed bitmap.
                Image temporaryImage = this.QRCodePictureBox.Image;
                this.QRCodePictureBox.Image = null;

                if (temporaryImage != null)
                {
                    temporaryImage.Dispose();
                }

                LastClipboardText = null;
            }
        }

        /// <summary>
        /// Returns true without asking once Windows has started shutting down; otherwise the answer
        /// comes from ApplicationCommands.ConfirmShutdown.
        /// </summary>
        public bool IsClosePopupPermittedByUser()
        {
            if (Environment.HasShutdownStarted)
            {
                return true;
            }

            bool result = ApplicationCommands.ConfirmShutdown();

            return result;
        }

        public void CloseWithoutPromptingUser()
        {
            IsOkToCloseWithoutPromptingUser = true;

            this.Close();
        }

        /// <summary>
        /// Restores the saved bounds; if that fails, places the window 16 px in from the
        /// bottom-right of the primary working area. For a 1920x1040 working area and a 510x305
        /// window, the location is (1394, 719), and it is saved at once.
        /// </summary>
        private void SetInitialLocation()
        {
            string serializedWindowBounds = Configuration.CodeDisplayWindowState;
            bool restoreSucceeded = UI.DeserializeWindowBounds(this, serializedWindowBounds);

            if (restoreSucceeded == false)
            {
                Screen primaryScreen = Screen.PrimaryScreen;

                Point newWindowLocation = new Point(primaryScreen.WorkingArea.Right - this.Width - 16, primaryScreen.WorkingArea.Bottom - this.Height - 16);

                Location = newWindowLocation;

                // save these defaults for later
                Configuration.CodeDisplayWindowState = UI.SerializeWindowBounds(this);

            }

            // Set only after placement, so move and size events raised by the placement itself are
            // not saved.
            IsInitialLocationSet = true;
        }

        /// <summary>
        /// A hidden window is treated as inactive, so the hotkey always shows it even if IsActive
        /// is stale.
        /// </summary>
        private void HandleGlobalShortcutKeyPress()
        {
            if (this.Visible == false)
            {
                IsActive = false;
            }

            if (IsActive)
            {
                HidePopup();
            }
            else
            {
                Popup();
            }
        }

        private void ShowCurrentClipboardText()
        {
            if (this.Enabled)
            {
                if (IsInitialLocationSet == false && IsOkToSetInitialLocation)
                {
                    SetInitialLocation();
                }

                string text = null;

                // Plain Text format is preferred; any other text format on the clipboard is the
                // fallback.
                if (System.Windows.Clipboard.ContainsText(System.Windows.TextDataFormat.Text))
                {
                    text = System.Windows.Clipboard.GetText(System.Windows.TextDataFormat.Text);
                }
                else if (System.Windows.Clipboard.ContainsText())
                {
                    text = System.Windows.Clipboard.GetText();
                }

                // LastClipboardText holds cleaned text while text is still raw, so only clipboard
                // text that cleaning leaves unchanged skips regeneration; anything with tabs, line
                // breaks or doubled spaces is re-encoded on each popup.
                if ((this.LastClipboardText != null) && (this.LastClipboardText.Equals(text)))
                {
                    return;
                }

                ClipboardTextLabel.Text = "loading...";

                Image temporaryImage = QRCodePictureBox.Image;
                QRCodePictureBox.Image = null;
                if (temporaryImage != null)
                {
                    temporaryImage.Dispose();
                }

                if (this.WindowState != FormWindowState.Normal)
                {
                    this.WindowState = FormWindowState.Normal;
                }

                if (!Visible)
                {
                    Visible = true;
                }

                // Activating raises Activated, which calls Popup; when reached from Popup, that
                // nested call returns because isPoppingUp is set.
                Activate();

                QRCodePictureBox.Focus();

                if (String.IsNullOrEmpty(text))
                {
                    ClipboardTextLabel.Text = "";
                    this.LastClipboardText = null;
                    ShowEmptyClipboardWarningMessage();

                    BottomLabel.Text = BottomLabel_Text_NoCode;

                    return;
                }

                // Tabs, line feeds and carriage returns all become spaces, so the text is encoded
                // as one line.
                text = text.Trim().Replace("\t", " ").Replace("\n", " ").Replace("\r", " ");

                string cleanedUpText = String.Empty;

                StringBuilder sb = new StringBuilder();

                for (int i = 0; i < text.Length; i++)
                {
                    char c = text[i];

                    int ascii = c;

                    // Control characters below 32 are dropped; 10 and 13 are kept, though the
                    // replacements above have already turned them into spaces.
                    if (ascii == 13 || ascii == 10 || ascii > 31)
                    {
                        sb.Append(c);
                    }
                }

                cleanedUpText = sb.ToString();

                // Each pass halves runs of spaces and trims, repeating until no double space
                // remains: "a    b" becomes "a  b", then "a b".
                while (cleanedUpText.IndexOf("  ") > -1)
                {
                    cleanedUpText = cleanedUpText.Trim().Replace("  ", " ");
                }

                if (String.IsNullOrEmpty(cleanedUpText))
                {
                    ClipboardTextLabel.Text = "";
                    this.LastClipboardText = null;
                    ShowEmptyClipboardWarningMessage();
                    BottomLabel.Text = BottomLabel_Text_NoCode;

                    return;
                }

                BottomLabel.Text = BottomLabel_Text_Code;
                ClipboardTextLabel.ForeColor = SystemColors.HotTrack;

                // Only the 512 limit changes the text; the 48-character test adds no condition,
                // since any text over 512 is also over 48.
                if (cleanedUpText.Length > 48)
                {
                    if (cleanedUpText.Length > MAX_MSG_LENGTH)
                    {
                        cleanedUpText = cleanedUpText.Substring(0, MAX_MSG_LENGTH);
                    }
                }

                ClipboardTextLabel.Text = cleanedUpText;

                this.LastClipboardText = cleanedUpText;

                // The generator renders at 240 px, and the picture box's Zoom mode scales that to
                // the square set by RefreshQRCodeImageSize.
                IQRCodeGenerator generator = QRCodeGeneratorProvider.Instance.GetGenerator();

                generator.ImageSize = 240;

                temporaryImage = QRCodePictureBox.Image;
                QRCodePictureBox.Image = null;
                QRCodePictureBox.Image = generator.GenerateQRCode(cleanedUpText);
                if (temporaryImage != null)
                {
                    temporaryImage.Dispose();
                }

                RefreshQRCodeImageSize();
            }
        }

        private void ShowEmptyClipboardWarningMessage()
        {
            ClipboardTextLabel.ForeColor = System.Drawing.Color.DarkOrange;
            ClipboardTextLabel.Text = "the clipboard is empty!" + Environment.NewLine + "copy some text (ctrl-c) then come back";

            Image temporaryImage = QRCodePictureBox.Image;
            QRCodePictureBox.Image = null;
            if (temporaryImage != null)
            {
                temporaryImage.Dispose();
            }
        }

        /// <summary>
        /// A right click shows the copy menu only when an image exists; any other click hides the
        /// popup.
        /// </summary>
        private void QRCodePictureBox_MouseUp(object sender, MouseEventArgs e)
        {
            if (e.Button == System.Windows.Forms.MouseButtons.Right)
            {
                if (this.QRCodePictureBox != null && this.QRCodePictureBox.Image != null)
                {
                    this.RightClickMenuStrip.Show(System.Windows.Forms.Control.MousePosition);
                    return;
                }
            }

            HidePopup();
        }

        private void BottomLabel_MouseUp(object sender, MouseEventArgs e)
        {
            if (!IsConfirmingCloseRequest)
            {
                HidePopup();
            }
        }

        /// <summary>
        /// Clicks on the bare form hide it unless the mouse was dragged with the left button since
        /// the last mouse down.
        /// </summary>
        private void QRCodeDisplayPopup_MouseUp(object sender, MouseEventArgs e)
        {
            if (!IsDragging)
            {
                HidePopup();
            }
        }

        /// <summary>
        /// Activation shows the popup and deactivation hides it, so switching to another window
        /// dismisses it.
        /// </summary>
        private void QRCodeDisplayPopup_Activated(object sender, EventArgs e)
        {
            this.Popup();
        }

        private void QRCodeDisplayPopup_Deactivate(object sender, EventArgs e)
        {
            HidePopup();
        }

        private void ClipboardTextTextbox_MouseUp(object sender, MouseEventArgs e)
        {
            HidePopup();
        }

        private void QRCodeDisplayPopup_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Closes during application stop or a nested close proceed untouched, so the form can
            // really close once the app is not Running.
            if (IsAttemptingClose || SystemTrayApplicationContext.Instance.AppStatus != ApplicationStatus.Running)
            {
                return;
            }

            IsAttemptingClose = true;

            // Windows shutdown and Task Manager closes are let through; every other reason is
            // treated as the user's close and cancelled.
            bool isSystemShutdown = e.CloseReason == CloseReason.WindowsShutDown || e.CloseReason == CloseReason.TaskManagerClosing;
            if (!isSystemShutdown)
            {
                SystemTrayApplicationContext.Instance.IsCloseUserRequested = true;
            }

            bool isConfirmed = !isSystemShutdown;

            // A user's close is cancelled and the window is only hidden; a system shutdown or the
            // task manager closes it.
            e.Cancel = isConfirmed;
            // For a system shutdown this resets IsCloseUserRequested to false; for a user's close
            // it stays true.
            SystemTrayApplicationContext.Instance.IsCloseUserRequested = isConfirmed; // if cancelling close, set this to confirmed result

            if (isConfirmed)
            {
                HidePopup();

                // The reminder balloon appears at most StillRunningMessageDisplayMaxCount times
                // per window instance.
                if (StillRunningMessageDisplayCount < StillRunningMessageDisplayMaxCount)
                {
                    SystemTrayApplicationContext.Instance.ShowBalloonMessage("Where did QRCopy go?", "\r\nQRCopy is still here, its just in the background. \r\n\r\nYou can bring it back at any time:\r\n- by pressing Start+V\r\n- by clicking the QRCopy system tray icon (down here!).\r\n", 3);
                    StillRunningMessageDisplayCount++;
                }
            }

            IsAttemptingClose = false;
        }

        private void ClipboardTextLabel_MouseUp(object sender, MouseEventArgs e)
        {
            HidePopup();
        }

        /// <summary>
        /// The taskbar button is shown only while the window is not minimized.
        /// </summary>
        private void QRCodeDisplayPopup_ResizeEnd(object sender, EventArgs e)
        {
            RefreshQRCodeImageSize();

            if (this.WindowState == FormWindowState.Minimized)
            {
                ShowInTaskbar = false;
            }
            else
            {
                ShowInTaskbar = true;
            }

        }

        private void QRCodeDisplayPopup_Leave(object sender, EventArgs e)
        {
        }

        private void QRCodeDisplayPopup_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Escape && e.Modifiers == Keys.None)
            {
                HidePopup();
            }
        }

        private void QRCodeDisplayPopup_Resize(object sender, EventArgs e)
        {
            RefreshQRCodeImageSize();
        }

        HotKey PopupHotkey;

        /// <summary>
        /// Sizes the picture box to a square of the viewport panel's shorter side and pins it to
        /// the panel's right edge. A 211x219 panel gives 211x211 at x 0; a 300x219 panel gives
        /// 219x219 at x 81.
        /// </summary>
        protected void RefreshQRCodeImageSize()
        {
            Size viewportSize = this.ImageViewportPanel.Size;

            if (viewportSize.Width > viewportSize.Height)
            {
                viewportSize.Width = viewportSize.Height;
            }
            else if (viewportSize.Height > viewportSize.Width)
            {
                viewportSize.Height = viewportSize.Width;
            }

            if (this.QRCodePictureBox.Size != viewportSize)
            {
                this.QRCodePictureBox.Size = viewportSize;
            }

            this.QRCodePictureBox.Location = new Point(this.ImageViewportPanel.Size.Width - this.QRCodePictureBox.Size.Width, 0);
        }

        /// <summary>
        /// Puts the displayed QR bitmap on the clipboard and confirms with a short balloon.
        /// </summary>
        private void CopyImageMenuItem_Click(object sender, EventArgs e)
        {
            System.Windows.Forms.Clipboard.SetImage(this.QRCodePictureBox.Image);
            SystemTrayApplicationContext.Instance.ShowBalloonMessage("QR Code copied to clipboard", "\r\nQRCopy has copied the QR code image to the clipboard.\r\n\r\n", 1);
        }

        /// <summary>
        /// Restores the cleaned, possibly truncated text, not the clipboard's raw original.
        /// </summary>
        private void CopyTextMenuItem_Click(object sender, EventArgs e)
        {
            System.Windows.Forms.Clipboard.SetText(this.LastClipboardText);
            SystemTrayApplicationContext.Instance.ShowBalloonMessage("Clipboard text restored", "\r\nQRCopy has restored the original clipboard text.\r\n\r\n", 1);
        }

        /// <summary>
        /// The hotkey is disposed along with the designer components.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }

                if (PopupHotkey != null)
                {
                    PopupHotkey.Dispose();
                }
            }

            base.Dispose(disposing);
        }
    }

}
