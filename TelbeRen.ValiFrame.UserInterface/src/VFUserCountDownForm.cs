/*
 * The form keeps no count of its own. A caller sets Title and rewrites Description as the count
 * advances, and the label fills the client area inside 8-pixel padding.
 */
using System.Drawing;
using System.Windows.Forms;

namespace TelbeRen.ValiFrame.UserInterface
{
    /// <summary>
    /// Shows the progress of a running count (for example a BER measurement) under a title.
    /// </summary>
    public class VFUserCountDownForm : Form
    {
        private Label m_DescriptionLabel;

        public VFUserCountDownForm()
        {
            this.m_DescriptionLabel = new Label();
            this.m_DescriptionLabel.Dock = DockStyle.Fill;
            this.m_DescriptionLabel.Padding = new Padding(8);
            this.ClientSize = new Size(360, 120);
            this.Controls.Add(this.m_DescriptionLabel);
            this.StartPosition = FormStartPosition.CenterScreen;
        }

        /// <summary>
        /// This is the form's Text, shown as the window caption.
        /// </summary>
        public string Title
        {
            get { return Text; }
            set { Text = value; }
        }

        public string Description
        {
            get { return m_DescriptionLabel.Text; }
            set { m_DescriptionLabel.Text = value; }
        }
    }
}
