/*
 * Edits a list of VFValue parameters in a dialog built at run time: assigning Parameters lays out
 * one label and text box per value, copying position and size from the designer's sample row.
 * Return moves focus to the next box and, on the last box, commits like the Set button; committing
 * parses each box back into its value through FromString and closes with OK, while Cancel closes
 * with Abort. The dialog is shown through VFDialogManager, and AdjustWindowSize, called after
 * Parameters is set, fits the panel, buttons and window to the number of rows.
 */
using TelbeRen.ValiFrame.Base;
using System;
using System.Windows.Forms;

namespace TelbeRen.ValiFrame.UserInterface
{
    public class VFParameterSetupDialog : Form
    {
        /// <summary>
        /// Top margin of the first row, gap between rows and gap before the description, in pixels.
        /// </summary>
        const int   m_SpaceBetweenRows = 2;

        VFValue[]   m_Values;
        TextBox[]   m_TextBoxes;
        Label[]     m_Labels;
        private System.ComponentModel.IContainer components;
        private Button SetButton;
        private Button AbortButton;
        private System.Windows.Forms.Label ParameterLabel1;
        private System.Windows.Forms.Panel ParameterPanel;

        // Constructor

        public VFParameterSetupDialog()
        {
            InitializeComponent();
            // The title bar offers no close button; the result comes from Set, Cancel or Return.
            ControlBox = false;
        }

        // Access properties

        public string Description
        {
            get
            {
                return DescriptionLabel.Text;
            }
            set
            {
                DescriptionLabel.Text = value;
            }
        }

        public VFValue[] Parameters
        {
            get
            {
                // The same array that was assigned; after Set its entries hold the parsed text.
                return m_Values;    
            }
            set
            {
                // A null array leaves the rows already shown in place.
                m_Values = value;
                DisplayValues();
            }
        }

        // Internal functions

        private void DisplayValues()
        {
            if (m_Values == null)
                return;

            // Controls must be built on the thread that owns the form, so calls from other threads
            // are passed to it.
            if (InvokeRequired)
            {
                Invoke((Action) DisplayValues);
                return;
            }

            // Clearing removes the designer's sample label and box from the panel; they still
            // serve as templates for position and size.
            ParameterPanel.Controls.Clear();
            m_TextBoxes = new TextBox[m_Values.Length];
            m_Labels = new Label[m_Values.Length];

            // Row tops: with boxes 20 high, rows start at 2, 24 and 46.
            int n_row = m_SpaceBetweenRows;

            for (int i = 0; i < m_Values.Length; ++i)
            {
                m_TextBoxes[i] = new TextBox();
                m_Labels[i] = new Label();
                m_Labels[i].Location = new System.Drawing.Point(ParameterLabel1.Location.X, n_row);
                m_Labels[i].Size = ParameterLabel1.Size;
                m_Labels[i].Text = m_Values[i].Name;
                m_TextBoxes[i].Location = new System.Drawing.Point(ParameterValue1TextBox.Location.X, n_row);
                m_TextBoxes[i].Size = ParameterValue1TextBox.Size;
                m_TextBoxes[i].Text = m_Values[i].ToString();
                // Every box shares one key handler, which finds the focused box by its index in
                // m_TextBoxes.
                m_TextBoxes[i].KeyDown += new KeyEventHandler(ParameterValue1TextBox_KeyDown);
                n_row += ParameterValue1TextBox.Size.Height + m_SpaceBetweenRows;
                ParameterPanel.Controls.Add(m_Labels[i]);
                ParameterPanel.Controls.Add(m_TextBoxes[i]);
            }
        }

        private void SetButton_Click(object sender, EventArgs e)
        {
            UpdateValues();
            DialogResult = DialogResult.OK;
            Close();
        }

        private void ParameterValue1TextBox_KeyDown(
                object sender,
                KeyEventArgs e
                )
        {
            // Only a plain Return counts; with Shift or another modifier KeyData differs and
            // nothing happens.
            if (e.KeyData == Keys.Return)
            {
                // The last box is tested first, so the loop below always has a next box at i + 1.
                if (m_TextBoxes[m_TextBoxes.Length - 1].Focused)
                {
                    UpdateValues();
                    DialogResult = DialogResult.OK;
                    Close();
                }
                else
                {
                    for (int i = 0; i < m_TextBoxes.Length; ++i)
                    {
                        if (m_TextBoxes[i].Focused)
                        {
                            m_TextBoxes[i + 1].Focus();
                            break;
                        }
                    }
                }
            }
        }

        private void UpdateValues()
        {
            for (int i = 0; i < m_Values.Length; ++i)
            {
                if (i < m_TextBoxes.Length)
                    m_Values[i].FromString(m_TextBoxes[i].Text);
            }
        }

        public new DialogResult ShowDialog()
        {
            // Declared with new, so routing through VFDialogManager applies only to calls through
            // this type; a call through a Form reference uses the base method.
            return VFDialogManager.GetInstance().ShowDialog(this);
        }

        public new void Show()
        {
            VFDialogManager.GetInstance().Show(this);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
                components.Dispose();
            base.Dispose(disposing);
        }

        #region form elements

        private Label DescriptionLabel;
        private TextBox ParameterValue1TextBox;

        private void InitializeComponent()
        {
            this.SetButton = new System.Windows.Forms.Button();
            this.AbortButton = new System.Windows.Forms.Button();
            this.ParameterLabel1 = new System.Windows.Forms.Label();
            this.ParameterPanel = new System.Windows.Forms.Panel();
            this.ParameterValue1TextBox = new System.Windows.Forms.TextBox();
            this.DescriptionLabel = new System.Windows.Forms.Label();
            this.ParameterPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // SetButton
            // 
            this.SetButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.SetButton.Location = new System.Drawing.Point(12, 233);
            this.SetButton.Name = "SetButton";
            this.SetButton.Size = new System.Drawing.Size(100, 28);
            this.SetButton.TabIndex = 0;
            this.SetButton.Text = "Set";
            this.SetButton.UseVisualStyleBackColor = true;
            this.SetButton.Click += new System.EventHandler(this.SetButton_Click);
            // 
            // AbortButton
            // 
            this.AbortButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.AbortButton.Location = new System.Drawing.Point(200, 233);
            this.AbortButton.Name = "AbortButton";
            this.AbortButton.Size = new System.Drawing.Size(100, 28);
            this.AbortButton.TabIndex = 1;
            this.AbortButton.Text = "Cancel";
            this.AbortButton.UseVisualStyleBackColor = true;
            this.AbortButton.Click += new System.EventHandler(this.AbortButton_Click);
            // 
            // ParameterLabel1
            // 
            this.ParameterLabel1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.ParameterLabel1.Location = new System.Drawing.Point(3, 3);
            this.ParameterLabel1.Name = "ParameterLabel1";
            this.ParameterLabel1.Size = new System.Drawing.Size(202, 17);
            this.ParameterLabel1.TabIndex = 2;
            this.ParameterLabel1.Text = "Parameter Name 1234";
            // 
            // ParameterPanel
            // 
            this.ParameterPanel.AutoScroll = true;
            this.ParameterPanel.Controls.Add(this.ParameterValue1TextBox);
            this.ParameterPanel.Controls.Add(this.ParameterLabel1);
            this.ParameterPanel.Location = new System.Drawing.Point(12, 12);
            this.ParameterPanel.Name = "ParameterPanel";
            this.ParameterPanel.Size = new System.Drawing.Size(288, 142);
            this.ParameterPanel.TabIndex = 3;
            // 
            // ParameterValue1TextBox
            // 
            this.ParameterValue1TextBox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.ParameterValue1TextBox.Location = new System.Drawing.Point(211, 0);
            this.ParameterValue1TextBox.Name = "ParameterValue1TextBox";
            this.ParameterValue1TextBox.Size = new System.Drawing.Size(74, 20);
            this.ParameterValue1TextBox.TabIndex = 3;
            this.ParameterValue1TextBox.Text = "Value";
            // 
            // DescriptionLabel
            // 
            this.DescriptionLabel.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.DescriptionLabel.AutoSize = true;
            this.DescriptionLabel.Location = new System.Drawing.Point(15, 157);
            this.DescriptionLabel.MaximumSize = new System.Drawing.Size(256, 0);
            this.DescriptionLabel.Name = "DescriptionLabel";
            this.DescriptionLabel.Size = new System.Drawing.Size(0, 13);
            this.DescriptionLabel.TabIndex = 4;
            // 
            // VFParameterSetupDialog
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSize = true;
            this.ClientSize = new System.Drawing.Size(312, 273);
            this.Controls.Add(this.DescriptionLabel);
            this.Controls.Add(this.ParameterPanel);
            this.Controls.Add(this.AbortButton);
            this.Controls.Add(this.SetButton);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Name = "VFParameterSetupDialog";
            this.Text = "Parameter Setup Dialog";
            this.ParameterPanel.ResumeLayout(false);
            this.ParameterPanel.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion

        private void AbortButton_Click(object sender, EventArgs e)
        {
            // Callers receive Abort, not Cancel, when the user cancels.
            DialogResult = DialogResult.Abort;
            Close();
        }

        public void AdjustWindowSize()
        {
            // Requires Parameters to be set with at least one entry. For 3 rows of height 20 and no
            // description, the buttons go to y = 90, the panel to height 70 and the client area to
            // height 130.
            int n_params = m_Values.Length - 1;
            // Description space is added only when the description has text.
            int n_description = DescriptionLabel.Text.Length > 0 ? DescriptionLabel.Height + m_SpaceBetweenRows : 0;

            ParameterPanel.SuspendLayout();
            SuspendLayout();

            // Each row after the first moves the buttons, the panel bottom and the description
            // down by one box height.
            SetButton.Location = new System.Drawing.Point(SetButton.Location.X, 50 + n_description + n_params * m_TextBoxes[0].Size.Height);
            AbortButton.Location = new System.Drawing.Point(AbortButton.Location.X, 50 + n_description + n_params * m_TextBoxes[0].Size.Height);

            ParameterPanel.Size = new System.Drawing.Size(ParameterPanel.Width, 30 + n_params * m_TextBoxes[0].Size.Height);

            DescriptionLabel.Location = new System.Drawing.Point(DescriptionLabel.Location.X, 50 + n_params * m_TextBoxes[0].Size.Height);

            // AutoSize is switched off so the explicit ClientSize below is kept.
            AutoSize = false;
            ClientSize = new System.Drawing.Size(ClientSize.Width, 90 + n_description + n_params * m_TextBoxes[0].Size.Height);
        }
    }
}
