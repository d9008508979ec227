/*
 * A small top-most Yes/No dialog whose buttons set DialogResult, which ends the modal ShowDialog.
 */
using System.Drawing;
using System.Windows.Forms;

namespace QRClipboard.Views
{
    /// <summary>
    /// Modal Yes / No question asked before the program exits. Closing it answers No.
    /// </summary>
    public class ConfirmShutdownForm : Form
    {
        private Label QuestionLabel;
        private Button YesButton;
        private Button NoButton;

        public ConfirmShutdownForm()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Both Enter and Escape answer No, so only the Yes button confirms.
        /// </summary>
        private void InitializeComponent()
        {
            this.QuestionLabel = new Label();
            this.YesButton = new Button();
            this.NoButton = new Button();
            this.SuspendLayout();

            this.QuestionLabel.Font = new Font("Segoe UI", 10F);
            this.QuestionLabel.Location = new Point(12, 12);
            this.QuestionLabel.Size = new Size(296, 44);
            this.QuestionLabel.Text = "Exit QRCopy? Start+V and Start+C will stop working until it is started again.";

            this.YesButton.DialogResult = DialogResult.Yes;
            this.YesButton.Location = new Point(152, 64);
            this.YesButton.Name = "YesButton";
            this.YesButton.Text = "Yes";

            this.NoButton.DialogResult = DialogResult.No;
            this.NoButton.Location = new Point(233, 64);
            this.NoButton.Name = "NoButton";
            this.NoButton.Text = "No";

            this.AcceptButton = this.NoButton;
            this.CancelButton = this.NoButton;
            this.ClientSize = new Size(320, 100);
            this.Controls.Add(this.QuestionLabel);
            this.Controls.Add(this.YesButton);
            this.Controls.Add(this.NoButton);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "QRCopy";
            this.TopMost = true;
            this.ResumeLayout(false);
        }
    }
}
