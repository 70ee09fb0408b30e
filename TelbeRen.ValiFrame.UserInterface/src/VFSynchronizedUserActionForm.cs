/*
 * Shown with ShowDialog, the form waits until the user confirms: the button, which is also the
 * AcceptButton, closes it with DialogResult.OK, and there is no control box.
 */
using System.Drawing;
using System.Windows.Forms;

namespace TelbeRen.ValiFrame.UserInterface
{
    /// <summary>
    /// Asks the user to do something and to confirm it with the single button, which closes the
    /// dialog with DialogResult.OK.
    /// </summary>
    public class VFSynchronizedUserActionForm : Form
    {
        private Label m_TextLabel;
        private Button m_Button;

        public VFSynchronizedUserActionForm()
        {
            InitializeComponent();
        }

        public void SetTitle(string title) { Text = title; }
        public void SetText(string text) { m_TextLabel.Text = text; }
        public void SetButtonText(string text) { m_Button.Text = text; }

        /// <summary>
        /// The Fill label is added before the bottom-docked button, so the button's strip is laid
        /// out first and the label fills only the rest.
        /// </summary>
        private void InitializeComponent()
        {
            this.m_TextLabel = new Label();
            this.m_Button = new Button();
            this.SuspendLayout();
            this.m_TextLabel.Dock = DockStyle.Fill;
            this.m_TextLabel.Padding = new Padding(8);
            this.m_TextLabel.Name = "m_TextLabel";
            this.m_Button.Dock = DockStyle.Bottom;
            this.m_Button.Height = 32;
            this.m_Button.DialogResult = DialogResult.OK;
            this.m_Button.Name = "m_Button";
            this.AcceptButton = this.m_Button;
            this.ClientSize = new Size(360, 140);
            this.Controls.Add(this.m_TextLabel);
            this.Controls.Add(this.m_Button);
            this.ControlBox = false;
            this.Name = "VFSynchronizedUserActionForm";
            this.StartPosition = FormStartPosition.CenterScreen;
            this.ResumeLayout(false);
        }
    }
}
