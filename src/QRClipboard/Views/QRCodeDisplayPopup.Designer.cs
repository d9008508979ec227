namespace QRClipboard.Views
{
    partial class QRCodeDisplayPopup
    {
        private System.ComponentModel.IContainer components;

        private System.Windows.Forms.Label BottomLabel;
        private System.Windows.Forms.TextBox ClipboardTextTextbox;
        private System.Windows.Forms.PictureBox QRCodePictureBox;
        private System.Windows.Forms.Label ClipboardTextLabel;
        private System.Windows.Forms.Timer FadeTimer;
        private System.Windows.Forms.Label TitleLabel;
        private System.Windows.Forms.Panel ImageViewportPanel;
        private System.Windows.Forms.ContextMenuStrip RightClickMenuStrip;
        private System.Windows.Forms.ToolStripMenuItem CopyImageMenuItem;
        private System.Windows.Forms.ToolStripMenuItem CopyTextMenuItem;

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(QRCodeDisplayPopup));
            this.BottomLabel = new System.Windows.Forms.Label();
            this.ClipboardTextTextbox = new System.Windows.Forms.TextBox();
            this.QRCodePictureBox = new System.Windows.Forms.PictureBox();
            this.ClipboardTextLabel = new System.Windows.Forms.Label();
            this.FadeTimer = new System.Windows.Forms.Timer(this.components);
            this.TitleLabel = new System.Windows.Forms.Label();
            this.ImageViewportPanel = new System.Windows.Forms.Panel();
            this.RightClickMenuStrip = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.CopyImageMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.CopyTextMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            ((System.ComponentModel.ISupportInitialize)(this.QRCodePictureBox)).BeginInit();
            this.ImageViewportPanel.SuspendLayout();
            this.RightClickMenuStrip.SuspendLayout();
            this.SuspendLayout();
            // 
            // BottomLabel
            // 
            this.BottomLabel.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
            this.BottomLabel.Font = new System.Drawing.Font("Segoe UI Light", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.BottomLabel.ForeColor = System.Drawing.SystemColors.InactiveCaptionText;
            this.BottomLabel.Location = new System.Drawing.Point(1, 250);
            this.BottomLabel.Name = "BottomLabel";
            this.BottomLabel.Size = new System.Drawing.Size(492, 13);
            this.BottomLabel.TabIndex = 3;
            this.BottomLabel.Text = "right-click the qr code image to copy it to the clipboard, or click anywhere else to close";
            this.BottomLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.BottomLabel.MouseUp += new System.Windows.Forms.MouseEventHandler(this.BottomLabel_MouseUp);
            // 
            // ClipboardTextTextbox
            // 
            this.ClipboardTextTextbox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left)));
            this.ClipboardTextTextbox.BackColor = System.Drawing.Color.White;
            this.ClipboardTextTextbox.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.ClipboardTextTextbox.Cursor = System.Windows.Forms.Cursors.Default;
            this.ClipboardTextTextbox.Font = new System.Drawing.Font("Segoe UI Light", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.ClipboardTextTextbox.ForeColor = System.Drawing.SystemColors.HotTrack;
            this.ClipboardTextTextbox.Location = new System.Drawing.Point(28, 98);
            this.ClipboardTextTextbox.MinimumSize = new System.Drawing.Size(80, 80);
            this.ClipboardTextTextbox.Multiline = true;
            this.ClipboardTextTextbox.Name = "ClipboardTextTextbox";
            this.ClipboardTextTextbox.ReadOnly = true;
            this.ClipboardTextTextbox.Size = new System.Drawing.Size(228, 138);
            this.ClipboardTextTextbox.TabIndex = 0;
            this.ClipboardTextTextbox.MouseUp += new System.Windows.Forms.MouseEventHandler(this.ClipboardTextTextbox_MouseUp);
            // 
            // QRCodePictureBox
            // 
            this.QRCodePictureBox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.QRCodePictureBox.BackColor = System.Drawing.Color.White;
            this.QRCodePictureBox.Location = new System.Drawing.Point(0, 0);
            this.QRCodePictureBox.Margin = new System.Windows.Forms.Padding(0);
            this.QRCodePictureBox.Name = "QRCodePictureBox";
            this.QRCodePictureBox.Size = new System.Drawing.Size(211, 222);
            this.QRCodePictureBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.QRCodePictureBox.TabIndex = 4;
            this.QRCodePictureBox.TabStop = false;
            this.QRCodePictureBox.MouseUp += new System.Windows.Forms.MouseEventHandler(this.QRCodePictureBox_MouseUp);
            // 
            // ClipboardTextLabel
            // 
            this.ClipboardTextLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left)));
            this.ClipboardTextLabel.CausesValidation = false;
            this.ClipboardTextLabel.Font = new System.Drawing.Font("Segoe UI Light", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.ClipboardTextLabel.ForeColor = System.Drawing.SystemColors.HotTrack;
            this.ClipboardTextLabel.Location = new System.Drawing.Point(28, 92);
            this.ClipboardTextLabel.MinimumSize = new System.Drawing.Size(80, 80);
            this.ClipboardTextLabel.Name = "ClipboardTextLabel";
            this.ClipboardTextLabel.Size = new System.Drawing.Size(218, 153);
            this.ClipboardTextLabel.TabIndex = 5;
            this.ClipboardTextLabel.Text = "sdf";
            this.ClipboardTextLabel.MouseUp += new System.Windows.Forms.MouseEventHandler(this.ClipboardTextLabel_MouseUp);
            // 
            // TitleLabel
            // 
            this.TitleLabel.AutoSize = true;
            this.TitleLabel.Font = new System.Drawing.Font("Segoe UI Light", 16F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.TitleLabel.ForeColor = System.Drawing.SystemColors.ControlText;
            this.TitleLabel.Location = new System.Drawing.Point(23, 28);
            this.TitleLabel.Name = "TitleLabel";
            this.TitleLabel.Size = new System.Drawing.Size(193, 30);
            this.TitleLabel.TabIndex = 11;
            this.TitleLabel.Text = "Clipboard QR Code";
            // 
            // ImageViewportPanel
            // 
            this.ImageViewportPanel.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.ImageViewportPanel.Controls.Add(this.QRCodePictureBox);
            this.ImageViewportPanel.Location = new System.Drawing.Point(262, 28);
            this.ImageViewportPanel.Name = "ImageViewportPanel";
            this.ImageViewportPanel.Size = new System.Drawing.Size(211, 219);
            this.ImageViewportPanel.TabIndex = 12;
            // 
            // RightClickMenuStrip
            // 
            this.RightClickMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.CopyImageMenuItem,
            this.CopyTextMenuItem});
            this.RightClickMenuStrip.Name = "RightClickMenuStrip";
            this.RightClickMenuStrip.Size = new System.Drawing.Size(296, 48);
            // 
            // CopyImageMenuItem
            // 
            this.CopyImageMenuItem.Name = "CopyImageMenuItem";
            this.CopyImageMenuItem.Size = new System.Drawing.Size(295, 22);
            this.CopyImageMenuItem.Text = "Copy the QR code image to clipboard";
            this.CopyImageMenuItem.Click += new System.EventHandler(this.CopyImageMenuItem_Click);
            // 
            // CopyTextMenuItem
            // 
            this.CopyTextMenuItem.Name = "CopyTextMenuItem";
            this.CopyTextMenuItem.Size = new System.Drawing.Size(295, 22);
            this.CopyTextMenuItem.Text = "Put the original text back on the clipboard";
            this.CopyTextMenuItem.Click += new System.EventHandler(this.CopyTextMenuItem_Click);
            // 
            // QRCodeDisplayPopup
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.ClientSize = new System.Drawing.Size(494, 266);
            this.Controls.Add(this.BottomLabel);
            this.Controls.Add(this.TitleLabel);
            this.Controls.Add(this.ClipboardTextLabel);
            this.Controls.Add(this.ClipboardTextTextbox);
            this.Controls.Add(this.ImageViewportPanel);
            this.Cursor = System.Windows.Forms.Cursors.Hand;
            this.Enabled = false;
            this.Font = new System.Drawing.Font("Segoe UI Semibold", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.KeyPreview = true;
            this.Location = new System.Drawing.Point(-1000, -1000);
            this.MinimumSize = new System.Drawing.Size(360, 140);
            this.Name = "QRCodeDisplayPopup";
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Text = "QRCOPY - paste it to your device";
            this.TopMost = true;
            this.TransparencyKey = System.Drawing.Color.Maroon;
            this.Activated += new System.EventHandler(this.QRCodeDisplayPopup_Activated);
            this.Deactivate += new System.EventHandler(this.QRCodeDisplayPopup_Deactivate);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.QRCodeDisplayPopup_FormClosing);
            this.ResizeEnd += new System.EventHandler(this.QRCodeDisplayPopup_ResizeEnd);
            this.KeyUp += new System.Windows.Forms.KeyEventHandler(this.QRCodeDisplayPopup_KeyUp);
            this.Leave += new System.EventHandler(this.QRCodeDisplayPopup_Leave);
            this.MouseUp += new System.Windows.Forms.MouseEventHandler(this.QRCodeDisplayPopup_MouseUp);
            this.Resize += new System.EventHandler(this.QRCodeDisplayPopup_Resize);
            ((System.ComponentModel.ISupportInitialize)(this.QRCodePictureBox)).EndInit();
            this.ImageViewportPanel.ResumeLayout(false);
            this.RightClickMenuStrip.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
