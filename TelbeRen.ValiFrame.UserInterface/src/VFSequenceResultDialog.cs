/*
 * Shows a small fixed-size window with the product name in large text next to a tick or cross icon
 * for the sequence result. A Close button docked at the bottom returns OK.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace TelbeRen.ValiFrame.UserInterface
{
	public class VFSequenceResultDialog : System.Windows.Forms.Form
	{
        private System.Windows.Forms.Button m_closeButton;
        private PictureBox m_resultPictureBox;
        private TextBox m_resultTextBox;
		private System.ComponentModel.Container components = null;

        /// <summary>
        /// InitializeComponent must run first because it creates the close button and form
        /// settings. InitializeFurtherComponents then adds the icon and the text controls.
        /// </summary>
        public VFSequenceResultDialog(string productName, bool result)
        {
            InitializeComponent();
            InitializeFurtherComponents(productName, result);
        }

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

        #region  Designer Code
        void InitializeFurtherComponents(string productName, bool result)
        {
            this.m_resultPictureBox = new System.Windows.Forms.PictureBox();
            this.m_resultTextBox = new System.Windows.Forms.TextBox();

            // 
            // m_resultPictureBox
            // 
            this.m_resultPictureBox.Location = new System.Drawing.Point(8, 8);
            this.m_resultPictureBox.Name = "m_resultPictureBox";
            this.m_resultPictureBox.Size = new System.Drawing.Size(32, 32);
            this.m_resultPictureBox.TabIndex = 2;
            this.m_resultPictureBox.TabStop = false;

            // A true result selects the tick icon and a false result the cross icon.
            UIIconType icon = result ? UIIconType.tickMark : UIIconType.crossMark;

            // The icon is set as a background image, so a 32 x 32 box shows it without scaling it
            // as an Image.
            this.m_resultPictureBox.BackgroundImage = VFUIIconCollection.Get(icon);

            //
            // m_resultTextBox
            //
            this.m_resultTextBox.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.m_resultTextBox.Font = new System.Drawing.Font("Microsoft Sans Serif", 20.25f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point,
                ((System.Byte)(0)));
            this.m_resultTextBox.Location = new System.Drawing.Point(48, 8);
            this.m_resultTextBox.Name = "m_resultTextBox";
            this.m_resultTextBox.Size = new System.Drawing.Size(408, 31);
            this.m_resultTextBox.TabIndex = 3;
            // The product name is shown read-only, so it can be selected but not edited.
            this.m_resultTextBox.Text = productName;
            this.m_resultTextBox.ReadOnly = true;
            this.m_resultTextBox.ForeColor = Color.Black;
            this.m_resultTextBox.BackColor = Color.White;
            
            // 
            // VFSequenceResultDialog
            // 
            this.ClientSize = new System.Drawing.Size(456, 85);
            // These controls are added after the docked close button, which sits below them in the
            // bottom 37 pixels.
            this.Controls.AddRange(new System.Windows.Forms.Control[] {
            this.m_resultTextBox,
            this.m_resultPictureBox});
        }

		private void InitializeComponent()
		{
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(VFSequenceResultDialog));
            this.m_closeButton = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // m_closeButton
            // 
            this.m_closeButton.BackColor = System.Drawing.SystemColors.Control;
            this.m_closeButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.m_closeButton.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.m_closeButton.Font = new System.Drawing.Font("Microsoft Sans Serif", 15.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            this.m_closeButton.Location = new System.Drawing.Point(0, 48);
            this.m_closeButton.Name = "m_closeButton";
            this.m_closeButton.Size = new System.Drawing.Size(456, 37);
            this.m_closeButton.TabIndex = 1;
            this.m_closeButton.Text = "Close";
            this.m_closeButton.UseVisualStyleBackColor = false;
            // 
            // VFSequenceResultDialog
            // 
            this.BackColor = System.Drawing.SystemColors.Window;
            this.ClientSize = new System.Drawing.Size(456, 85);
            this.Controls.Add(this.m_closeButton);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "VFSequenceResultDialog";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Sequence Results";
            this.Load += new System.EventHandler(this.VFSequenceResultDialog_Load);
            this.ResumeLayout(false);
        }

		#endregion

        /// <summary>
        /// The load handler has no body, so loading the form runs no extra code.
        /// </summary>
        private void VFSequenceResultDialog_Load(object sender, System.EventArgs e)
        {
        }
 	}
}
