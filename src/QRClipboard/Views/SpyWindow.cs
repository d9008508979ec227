/*
 * Collects debugger data from any thread and shows it on the window's own thread. AddEvent,
 * SetStat, AddImage and ClearImages change the collections under one lock and then call
 * RefreshView, which posts at most one pending Redraw at a time with BeginInvoke. Redraw rebuilds
 * the text box and lists from the current data and selects the newest image, and selecting an
 * image shows it. The window owns the images it holds and disposes them when they are evicted,
 * when they are cleared or when the window closes.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace QRClipboard.Views
{
    /// <summary>
    /// The scanner debugger's window: the event log (its last MaxEvents entries), the latest value of each
    /// stat, and the submitted images with their captions. Entries may come from any thread.
    /// </summary>
    public class SpyWindow : Form
    {
        private const int MaxImages = 32;
        private const int MaxEvents = 500;

        /// <summary>
        /// Guards the three collections and refreshPending, which worker threads and the window's
        /// thread both touch.
        /// </summary>
        private readonly object sync = new object();
        private readonly List<string> events = new List<string>();
        private readonly Dictionary<string, string> stats = new Dictionary<string, string>();
        private readonly List<KeyValuePair<string, Image>> images = new List<KeyValuePair<string, Image>>();
        private bool refreshPending;

        private TextBox EventsTextBox;
        private ListBox StatsListBox;
        private ListBox ImagesListBox;
        private PictureBox ImagePictureBox;

        public SpyWindow()
        {
            this.EventsTextBox = new TextBox { Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Vertical };
            this.EventsTextBox.SetBounds(8, 8, 480, 200);
            this.StatsListBox = new ListBox();
            this.StatsListBox.SetBounds(496, 8, 280, 200);
            this.ImagesListBox = new ListBox();
            this.ImagesListBox.SetBounds(8, 216, 300, 260);
            this.ImagesListBox.SelectedIndexChanged += (sender, e) => ShowSelectedImage();
            this.ImagePictureBox = new PictureBox { SizeMode = PictureBoxSizeMode.Zoom, BorderStyle = BorderStyle.FixedSingle };
            this.ImagePictureBox.SetBounds(316, 216, 460, 260);

            this.ClientSize = new Size(784, 484);
            this.Controls.AddRange(new Control[] { this.EventsTextBox, this.StatsListBox, this.ImagesListBox, this.ImagePictureBox });
            this.Text = "QRCopy scanner debugger";
            this.FormClosed += (sender, e) => ClearImages();
        }

        public void AddEvent(string text)
        {
            lock (sync)
            {
                events.Add(DateTime.Now.ToLongTimeString() + "  " + text);
                // Keeps the last 500 entries: adding the 501st drops the oldest.
                if (events.Count > MaxEvents) events.RemoveAt(0);
            }
            RefreshView();
        }

        public void SetStat(string name, string value)
        {
            lock (sync) stats[name] = value;
            RefreshView();
        }

        /// <summary>Keeps the image (the window then owns it); the oldest go past MaxImages.</summary>
        public void AddImage(Image image, string caption)
        {
            lock (sync)
            {
                images.Add(new KeyValuePair<string, Image>(caption, image));
                while (images.Count > MaxImages)
                {
                    // Disposed before removal because the window owns the image; with 33 images
                    // the first one goes.
                    images[0].Value.Dispose();
                    images.RemoveAt(0);
                }
            }
            RefreshView();
        }

        public void ClearImages()
        {
            lock (sync)
            {
                foreach (var image in images) image.Value.Dispose();
                images.Clear();
            }
            RefreshView();
        }

        /// <summary>
        /// Asks the window's thread to redraw; requests made while one is pending are merged into it.
        /// </summary>
        private void RefreshView()
        {
            lock (sync)
            {
                // Before the handle exists BeginInvoke cannot be used, so nothing is posted; the
                // data is still kept and is shown by a later refresh.
                if (refreshPending || this.IsDisposed || !this.IsHandleCreated)
                {
                    return;
                }
                refreshPending = true;
            }
            // Runs Redraw later on the window's thread without waiting for it.
            this.BeginInvoke(new MethodInvoker(Redraw));
        }

        private void Redraw()
        {
            lock (sync)
            {
                // Cleared first, so requests made once this redraw releases the lock post a fresh
                // one.
                refreshPending = false;
                this.EventsTextBox.Lines = events.ToArray();
                this.EventsTextBox.SelectionStart = this.EventsTextBox.TextLength;
                this.EventsTextBox.ScrollToCaret();
                this.StatsListBox.Items.Clear();
                this.StatsListBox.Items.AddRange(stats.Select(s => (object)(s.Key + ": " + s.Value)).ToArray());
                this.ImagesListBox.Items.Clear();
                this.ImagesListBox.Items.AddRange(images.Select(i => (object)i.Key).ToArray());
                // Clears the shown image before the list is rebuilt, since that image may have
                // been disposed by eviction.
                this.ImagePictureBox.Image = null;
                if (images.Count > 0)
                {
                    // Selecting the newest entry raises SelectedIndexChanged, which shows that
                    // image; ShowSelectedImage takes the same lock again on this thread, which
                    // Monitor allows.
                    this.ImagesListBox.SelectedIndex = images.Count - 1;
                }
            }
        }

        private void ShowSelectedImage()
        {
            lock (sync)
            {
                int index = this.ImagesListBox.SelectedIndex;
                // A selection outside the current list, such as -1 for none, shows no image.
                this.ImagePictureBox.Image = index >= 0 && index < images.Count ? images[index].Value : null;
            }
        }
    }
}
