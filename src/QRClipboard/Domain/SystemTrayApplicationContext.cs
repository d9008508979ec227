using QRClipboard.Properties;
using System;
using System.Collections.Concurrent;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace QRClipboard.Domain
{
    /// <summary>
    /// Tray-resident application context. It owns the notify icon, its context menu and the popup
    /// windows, and tracks startup and shutdown through AppStatus.
    /// </summary>
    public class SystemTrayApplicationContext : ApplicationContext
    {

        const string NotifyIconTooltipText = "QRCopy (left-click to open or right-click for options)";

        #region Public Properties
      
        /// <summary>
        /// Assigned once by the static constructor, so the whole context, popups and tray icon
        /// included, is built the first time this type is touched.
        /// </summary>
        public static SystemTrayApplicationContext Instance;

        public Views.QRCodeDisplayPopup QRCodePopupWindow;
        public Views.QRCodeScanPopup QRCodeScannerPopupWindow;
        public Views.AboutWindow AboutWindow;
        public Views.SharePopup ShareWindow;
        
        #endregion Public Properties

     
        #region Private Properties
        
        private System.ComponentModel.Container components;
        private System.Windows.Forms.NotifyIcon notifyIcon;
       
        private HotKey ScannerPopupHotkey;
        public bool IsCloseUserRequested;

        #endregion Private Properties

        /// <summary>
        /// Initializes static members of the <see cref="SystemTrayApplicationContext"/> class.
        /// </summary>
        static SystemTrayApplicationContext()
        {
            Instance = new SystemTrayApplicationContext();
        }

        /// <summary>
        /// Prevents a default instance of the <see cref="SystemTrayApplicationContext"/> class from being created.
        /// </summary>
        protected SystemTrayApplicationContext()
        {
            // Stays Loading until InitializeContext has built the menu and windows, which then
            // sets Running.
            AppStatus = ApplicationStatus.Loading;
            InitializeContext();

            // Show the Splash screen...
            var splash = new Views.SplashForm();
            splash.ShowSplash();

            // Hack to prevent the Popup function from ever cancelling setting focus to the popup form... for some reason this period 
            // only happens once immediately after the popup form has been loaded for the first time. Like some event timing issue...
            this.QRCodePopupWindow.Enabled = true; 

            // Runs after the tray icon and windows exist, so a failed check ends an already built
            // process.
            AutheriseUser();
        }

        /// <summary>
        /// Authorise this use of QRCopy. Exits the application when no registration key is found in the configuration or on the clipboard.
        /// </summary>
        protected void AutheriseUser()
        {

            // Only private-release builds check the key; all other builds return at once.
            if (Program.IS_PRIVATE_RELEASE)
            {
                var key = Configuration.RegistrationKey;

                // A key already stored in configuration passes without looking at the clipboard.
                if (key == "REGISTRATION_KEY_PLACEHOLDER")
                {
                    return;
                }

                // A matching key on the clipboard is stored in configuration, so later starts pass
                // on the first check.
                if (Clipboard.ContainsText() && Clipboard.GetText() == "REGISTRATION_KEY_PLACEHOLDER")
                {
                    Configuration.RegistrationKey = "REGISTRATION_KEY_PLACEHOLDER";

                    return;
                }
                
                // Fails to Authorise, exit application...
                MessageBox.Show("Registration Key not found in configuration or clipboard. Please contact www.tray-support.example for assistance.", "INVALID", MessageBoxButtons.OK, MessageBoxIcon.Hand);

                // Kill ends the process at once; no FormClosing, Dispose or ExitThreadCore in this
                // class runs.
                Process.GetCurrentProcess().Kill();
            }
        }

        /// <summary>
        /// Gets or sets the status of the specified application instance.
        /// </summary>
        /// <value>
        /// The status.
        /// </value>
        public ApplicationStatus AppStatus { get; set; }

        /// <summary>
        /// Shows the scanner popup window.
        /// </summary>
        public void ShowScannerPopupWindow()
        {
            // DoWork runs on a thread-pool thread; RunWorkerCompleted is raised on the thread that
            // started the worker when that thread has a synchronization context, such as the UI
            // thread.
            if (Program.COPY_FEATURE_ENABLED)
            {
                var scanWorker = new BackgroundWorker();
                scanWorker.DoWork += ShowScannerPopupWindow_DoWork;
                scanWorker.RunWorkerCompleted += ShowScannerPopupWindow_WorkerCompleted;
                scanWorker.RunWorkerAsync();
            }
        }

        /// <summary>
        /// Shows the scanner popup window_ worker completed.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="RunWorkerCompletedEventArgs"/> instance containing the event data.</param>
        protected void ShowScannerPopupWindow_WorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (Program.COPY_FEATURE_ENABLED)
            {
                // The display popup and the scanner are never left showing together; the display
                // popup is hidden first.
                if (QRCodePopupWindow.Visible)
                {
                    QRCodePopupWindow.HidePopup();
                }

                this.QRCodeScannerPopupWindow.Popup();
            }
        }

        /// <summary>
        /// Shows the scanner popup window_ do work.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="DoWorkEventArgs"/> instance containing the event data.</param>
        protected void ShowScannerPopupWindow_DoWork(object sender, DoWorkEventArgs e)
        {
            if (Program.COPY_FEATURE_ENABLED)
            {
                InitScannerPopupWindow();
            }
        }

        /// <summary>
        /// Inits the scanner popup window.
        /// </summary>
        protected void InitScannerPopupWindow()
        {
            // Creation happens at most once. InitializeContext already calls this, so later calls
            // normally do nothing.
            if (Program.COPY_FEATURE_ENABLED && this.QRCodeScannerPopupWindow == null)
            {
                this.QRCodeScannerPopupWindow = new QRClipboard.Views.QRCodeScanPopup();
                this.QRCodeScannerPopupWindow.FormClosing += QRCodeScannerPopupWindow_FormClosing;

                // Global Windows+C hotkey, matching the menu text. Its handler goes through
                // HandleScannerPopupGlobalShortcutKeyPress, which checks the paste flag.
                this.ScannerPopupHotkey = new HotKey(this.QRCodeScannerPopupWindow);
                this.ScannerPopupHotkey.HotKeyPressed += (sender, e) =>
                {
                    HandleScannerPopupGlobalShortcutKeyPress();
                };

                this.ScannerPopupHotkey.OwnerForm = QRCodePopupWindow;
                this.ScannerPopupHotkey.KeyModifier = HotKey.KeyModifiers.Windows;
                this.ScannerPopupHotkey.Key = Keys.C;
            }
        }

        /// <summary>
        /// QRs the code scanner popup window_ form closing.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="FormClosingEventArgs"/> instance containing the event data.</param>
        void QRCodeScannerPopupWindow_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Closes caused by Application.Exit, Windows shutdown or Task Manager, and closes
            // while the app is stopping, are let through. Any other close, such as the user's
            // close button, becomes a hide.
            bool cancelExit = false;

            if (e.CloseReason == CloseReason.ApplicationExitCall || e.CloseReason == CloseReason.WindowsShutDown || e.CloseReason == CloseReason.TaskManagerClosing)
            {
                cancelExit = true;
            }
            else if (this.AppStatus == ApplicationStatus.StopRequested ||
                this.AppStatus == ApplicationStatus.Stopping ||
                this.AppStatus == ApplicationStatus.Stopped)
            {
                cancelExit = true;
            }

            if (!cancelExit)
            {
                // Cancelling keeps the form alive, so the field stays non-null and
                // InitScannerPopupWindow does not rebuild it.
                e.Cancel = true;

                QRCodeScannerPopupWindow.HidePopup();
            }
        }

        /// <summary>
        /// Shows the balloon message.
        /// </summary>
        /// <param name="title">The title.</param>
        /// <param name="message">The message.</param>
        /// <param name="secondsToDisplayFor">The seconds to display for.</param>
        public void ShowBalloonMessage(string title, string message, int secondsToDisplayFor)
        {
            // NotifyIcon.ShowBalloonTip takes its timeout in milliseconds.
            notifyIcon.ShowBalloonTip(secondsToDisplayFor * 1000, title, message, ToolTipIcon.Info);
        }
        
        /// <summary>
        /// Initializes the context object representing the application.
        /// </summary>
        private void InitializeContext()
        {
            AppStatus = ApplicationStatus.Loading;

            // Closing this window ends the whole application through popup_Closed, so it acts as
            // the main window.
            this.QRCodePopupWindow = new QRClipboard.Views.QRCodeDisplayPopup();
            this.QRCodePopupWindow.FormClosed += popup_Closed;
         
            this.components = new System.ComponentModel.Container();
            // The icon is registered in components, so disposing components releases it.
            this.notifyIcon = new System.Windows.Forms.NotifyIcon(this.components);
            this.notifyIcon.ContextMenuStrip = new ContextMenuStrip();
            this.notifyIcon.Icon = new Icon(QRClipboard.Properties.Resources.QR, new Size(16, 16));
            this.notifyIcon.Text = NotifyIconTooltipText;
            this.notifyIcon.Visible = true;
           
            // Clearing Cancel in the Opening handler lets the menu open even if the strip had set
            // it.
            notifyIcon.ContextMenuStrip.Opening += ContextMenuStrip_Opening;
            notifyIcon.MouseUp += notifyIcon_MouseUp;
            notifyIcon.DoubleClick += notifyIcon_DoubleClick;
         
            // Menu layout depends on feature flags. The display and scanner items appear only when
            // their flags are set; About, help, control panel and Exit always appear.
            if (Program.PASTE_FEATURE_ENABLED)
            {
                var showPopupItem =  this.notifyIcon.ContextMenuStrip.Items.Add("QRCopy  (start+v)");
                showPopupItem.Click += showItem_Click;
            }

            if (Program.COPY_FEATURE_ENABLED)
            {
                // This item is added under the copy flag, but its click handler acts only when the
                // paste flag is also set.
                var scanPopupItem = this.notifyIcon.ContextMenuStrip.Items.Add("QRCopy Code Reader  (start+c)");
                scanPopupItem.Click += scanItem_Click;
            }    

            this.notifyIcon.ContextMenuStrip.Items.Add(new ToolStripSeparator());

            var aboutItem =  this.notifyIcon.ContextMenuStrip.Items.Add("About QRCopy");
            aboutItem.Click += aboutItem_Click;

            if (Program.SHARE_THIS_ENABLED)
            {
                var shareItem = this.notifyIcon.ContextMenuStrip.Items.Add("Share QRCopy!");
                shareItem.Click += shareItem_Click;
            }

   

            var helpItem = this.notifyIcon.ContextMenuStrip.Items.Add("How to use QRCopy");
            helpItem.Click += helpItem_Click;

            var settingsItem = this.notifyIcon.ContextMenuStrip.Items.Add("QRCopy Control Panel");
            settingsItem.Click += settingsItem_Click;

            this.notifyIcon.ContextMenuStrip.Items.Add(new ToolStripSeparator());

            var exitItem =  this.notifyIcon.ContextMenuStrip.Items.Add("Exit");
            exitItem.Click += exitItem_Click;

            // Built eagerly so the Windows+C hotkey is registered at startup rather than on first
            // use.
            InitScannerPopupWindow();

            // Set to Running only after every menu item and window exists.
            AppStatus = ApplicationStatus.Running;
        }

        /// <summary>
        /// Handles the scanner popup global shortcut key press.
        /// </summary>
        private void HandleScannerPopupGlobalShortcutKeyPress()
        {
            // Checks the paste flag, while ShowScannerPopupWindow checks the copy flag. Both must
            // be set for the hotkey to show the scanner.
            if (Program.PASTE_FEATURE_ENABLED)
            {
                this.ShowScannerPopupWindow();
            }
        }

        /// <summary>
        /// Handles the Opening event of the ContextMenuStrip_ control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.ComponentModel.CancelEventArgs"/> instance containing the event data.</param>
        void ContextMenuStrip_Opening(object sender, System.ComponentModel.CancelEventArgs e)
        {
            e.Cancel = false;
        }

    
        /// <summary>
        /// When overridden in a derived class, releases the content in <see cref="T:System.Windows.Forms.ApplicationContext"/> and optionally releases the managed resources.
        /// </summary>
        /// <param name="disposing">true to release both managed and unmanaged resources; false to release only unmanaged resources.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Hidden before disposal so the icon is removed from the tray.
                notifyIcon.Visible = false;

                if (components != null)
                {
                    components.Dispose();
                }

                if (this.ScannerPopupHotkey != null)
                {
                    this.ScannerPopupHotkey.Dispose();
                }

                if (this.ShareWindow != null)
                {
                    this.ShareWindow.Dispose();
                }

                if (this.AboutWindow != null)
                {
                    this.AboutWindow.Dispose();
                }

                if (this.QRCodePopupWindow != null)
                {
                    this.QRCodePopupWindow.Dispose();
                }
            }
        }

        /// <summary>
        /// Exits the <see cref="T:System.Windows.Forms.ApplicationContext"/>, first calling the <see cref="M:System.Windows.Forms.ApplicationContext.OnMainFormClosed(System.Object,System.EventArgs)"/> protected method.
        /// </summary>
        protected override void ExitThreadCore()
        {
            try
            {
                // Stopping is set before the windows are closed, so the scanner's FormClosing lets
                // the close through instead of hiding the window.
                notifyIcon.Visible = false; // should remove lingering tray icon!
                this.AppStatus = ApplicationStatus.Stopping;

                if (this.QRCodeScannerPopupWindow != null)
                {
                    this.QRCodeScannerPopupWindow.Close();
                }

                if (this.AboutWindow != null)
                {
                    this.AboutWindow.Close();
                }

                if (this.ShareWindow != null)
                {
                    this.ShareWindow.Close();
                }

                if (this.QRCodePopupWindow != null)
                {
                    this.QRCodePopupWindow.CloseWithoutPromptingUser();
                }
            }
            finally
            {
                // Repeated in finally so the tray icon is hidden even when closing a window
                // throws.
                notifyIcon.Visible = false;
            }

            // Reached only when no close throws; an exception propagates after the finally and
            // this call is skipped.
            base.ExitThreadCore();
        }

        /// <summary>
        /// Handles the MouseUp event of the notifyIcon control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.Forms.MouseEventArgs"/> instance containing the event data.</param>
        private void notifyIcon_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            // Left button only, because the right button opens the context menu. A double-click
            // also raises MouseUp, so Popup can run several times on an already visible window.
            if ((e.Button & MouseButtons.Left) == MouseButtons.Left)
            {
                if (QRCodePopupWindow != null)
                {
                    QRCodePopupWindow.Popup();
                }
            }
        }

        /// <summary>
        /// Handles the DoubleClick event of the notifyIcon control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        void notifyIcon_DoubleClick(object sender, System.EventArgs e)
        {
            if (QRCodePopupWindow != null)
            {
                QRCodePopupWindow.Popup();
            }
        }

        /// <summary>
        /// Handles the Closed event of the popup control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void popup_Closed(object sender, System.EventArgs e)
        {
            // Closing the display popup always ends the application. Stopping lets the scanner's
            // FormClosing allow its close.
            this.AppStatus = ApplicationStatus.Stopping;

            if (QRCodePopupWindow != null)
            {
                // The dispose is skipped when the form is already disposing, for example when this
                // runs during its own disposal.
                if (!QRCodePopupWindow.Disposing)
                {
                    QRCodePopupWindow.Dispose();
                }

                // Nulled so later handlers and ExitThreadCore skip these windows.
                QRCodePopupWindow = null;
            }

            if (QRCodeScannerPopupWindow != null)
            {
                if (!QRCodeScannerPopupWindow.Disposing)
                {
                    QRCodeScannerPopupWindow.Dispose();
                }

                QRCodeScannerPopupWindow = null;
            }

            // Application.Exit closes the remaining forms; ExitThread then runs ExitThreadCore.
            Application.Exit();
            ExitThread();
        }

        /// <summary>
        /// Handles the Click event of the exitItem control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void exitItem_Click(object sender, System.EventArgs e)
        {
            // Exit does nothing once the display popup is gone.
            if (QRCodePopupWindow != null)
            {
                // Set for the duration of the confirmation and the exit; cleared again if the user
                // declines.
                this.IsCloseUserRequested = true;

                bool allowClose = ApplicationCommands.ConfirmShutdown();

                if (allowClose)
                {
                    Application.Exit();
                    ExitThread();
                    return;
                }

                this.IsCloseUserRequested = false; // No longer active in shutdown thread
            }
        }

        /// <summary>
        /// Handles the Click event of the aboutItem control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void aboutItem_Click(object sender, System.EventArgs e)
        {
            // One AboutWindow is created lazily and shared by About (0), help (1) and control
            // panel (2). A form closed after ShowDialog is hidden, not disposed, so it can be
            // shown again.
            if (this.AboutWindow == null)
            {
                this.AboutWindow = new Views.AboutWindow();
            }

            this.AboutWindow.PrepareForDisplay(0);
            this.AboutWindow.ShowDialog();
        }

        /// <summary>
        /// Handles the Click event of the showItem control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void showItem_Click(object sender, System.EventArgs e)
        {
            if (QRCodePopupWindow != null)
            {
                QRCodePopupWindow.Popup();
            }
        }

        private void scanItem_Click(object sender, System.EventArgs e)
        {
            if (Program.PASTE_FEATURE_ENABLED)
            {
                this.ShowScannerPopupWindow();
            }
        }

        /// <summary>
        /// Handles the Click event of the shareItem control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void shareItem_Click(object sender, System.EventArgs e)
        {
            if (Program.SHARE_THIS_ENABLED)
            {
                // Created lazily and reused. It is closed in ExitThreadCore and disposed in
                // Dispose.
                if (this.ShareWindow == null)
                {
                    this.ShareWindow = new Views.SharePopup();
                }

                ShareWindow.Popup();
            }
        }

        /// <summary>
        /// Handles the Click event of the helpItem control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void helpItem_Click(object sender, System.EventArgs e)
        {
            if (this.AboutWindow == null)
            {
                this.AboutWindow = new Views.AboutWindow();
            }

            this.AboutWindow.PrepareForDisplay(1);
            this.AboutWindow.ShowDialog();
        }

        /// <summary>
        /// Handles the Click event of the settingsItem control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void settingsItem_Click(object sender, System.EventArgs e)
        {
            if (this.AboutWindow == null)
            {
                this.AboutWindow = new Views.AboutWindow();
            }

            this.AboutWindow.PrepareForDisplay(2);
            this.AboutWindow.ShowDialog();
        }

    }
}
