/*
 * Shows a page in an embedded browser with an optional text area below it, and returns Retry from
 * OK and Abort from Cancel. Setting AdditionalText to a non-empty string reveals the text area and
 * the Cancel button; an empty or null string collapses the lower pane so the page fills the split
 * container, leaving only OK. The page is reloaded completely each time the dialog appears, and
 * ShowDialog goes through VFDialogManager.
 */
using System;
using System.Windows.Forms;

namespace TelbeRen.ValiFrame.UserInterface
{
    public class VFScopeConnectionDialog : Form
    {
        #region dialog control functions
        public string AdditionalText
        {
            get
            { 
                return additionalTextBox.Text;
            }
            set 
            {
                additionalTextBox.Text = value;
                ShowText = !String.IsNullOrEmpty(value);
            }
        }

        public string Url
        {
            get
            {
                return webBrowser1.Url.AbsoluteUri;
            }
            set
            {
                webBrowser1.Navigate(value);
            }
        }

        public string HtmlText
        {
            get
            {
                return webBrowser1.DocumentText;
            }
        }

        public bool ShowText
        {
            set
            {
                additionalTextBox.Visible = value;
                DescriptionSplitContainer.Panel2Collapsed = !value;
                cancelButton.Visible = value;
            }
        }
        #endregion dialog control functions

        #region Internal stuff
        public VFScopeConnectionDialog()
        {
            InitializeComponent();
            // The title bar offers no close button; the result comes from OK or Cancel.
            ControlBox = false;
        }

        #region form elements

        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.WebBrowser webBrowser1;
        private System.Windows.Forms.Button okButton;
        private System.Windows.Forms.Button cancelButton;
        private System.Windows.Forms.TextBox additionalTextBox;
        private System.Windows.Forms.SplitContainer DescriptionSplitContainer;

        /// <summary>
        /// OK is also the AcceptButton, so pressing Enter returns Retry as well.
        /// </summary>
        private void okButton_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Retry;
            Close();
        }

        private void cancelButton_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Abort;
            Close();
        }

        /// <summary>
        /// Hides Form.ShowDialog with new; a call through a Form reference bypasses
        /// VFDialogManager.
        /// </summary>
        public new DialogResult ShowDialog()
        {
            return VFDialogManager.GetInstance().ShowDialog(this);
        }

        private void VFScopeConnectionDialog_Shown(object sender, EventArgs e)
        {
            // Forces a full reload of the page each time the dialog is shown.
            webBrowser1.Refresh(WebBrowserRefreshOption.Completely);
        }
        #endregion

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
                components.Dispose();
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(VFScopeConnectionDialog));
            this.webBrowser1 = new System.Windows.Forms.WebBrowser();
            this.okButton = new System.Windows.Forms.Button();
            this.cancelButton = new System.Windows.Forms.Button();
            this.additionalTextBox = new System.Windows.Forms.TextBox();
            this.DescriptionSplitContainer = new System.Windows.Forms.SplitContainer();
            this.DescriptionSplitContainer.Panel1.SuspendLayout();
            this.DescriptionSplitContainer.Panel2.SuspendLayout();
            this.DescriptionSplitContainer.SuspendLayout();
            this.SuspendLayout();
            // 
            // webBrowser1
            // 
            this.webBrowser1.AllowNavigation = false;
            this.webBrowser1.AllowWebBrowserDrop = false;
            this.webBrowser1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.webBrowser1.IsWebBrowserContextMenuEnabled = false;
            this.webBrowser1.Location = new System.Drawing.Point(0, 0);
            this.webBrowser1.MinimumSize = new System.Drawing.Size(20, 20);
            this.webBrowser1.Name = "webBrowser1";
            this.webBrowser1.Size = new System.Drawing.Size(562, 370);
            this.webBrowser1.TabIndex = 0;
            this.webBrowser1.WebBrowserShortcutsEnabled = false;
            // 
            // okButton
            // 
            this.okButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.okButton.Location = new System.Drawing.Point(12, 448);
            this.okButton.Name = "okButton";
            this.okButton.Size = new System.Drawing.Size(175, 36);
            this.okButton.TabIndex = 1;
            this.okButton.Text = "OK";
            this.okButton.UseVisualStyleBackColor = true;
            this.okButton.Click += new System.EventHandler(this.okButton_Click);
            // 
            // cancelButton
            // 
            this.cancelButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.cancelButton.Location = new System.Drawing.Point(399, 448);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new System.Drawing.Size(175, 36);
            this.cancelButton.TabIndex = 2;
            this.cancelButton.Text = "Cancel";
            this.cancelButton.UseVisualStyleBackColor = true;
            this.cancelButton.Click += new System.EventHandler(this.cancelButton_Click);
            // 
            // additionalTextBox
            // 
            this.additionalTextBox.Dock = System.Windows.Forms.DockStyle.Fill;
            this.additionalTextBox.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.additionalTextBox.Location = new System.Drawing.Point(0, 0);
            this.additionalTextBox.Multiline = true;
            this.additionalTextBox.Name = "additionalTextBox";
            this.additionalTextBox.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.additionalTextBox.Size = new System.Drawing.Size(562, 56);
            this.additionalTextBox.TabIndex = 1;
            // 
            // DescriptionSplitContainer
            // 
            this.DescriptionSplitContainer.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.DescriptionSplitContainer.Location = new System.Drawing.Point(12, 12);
            this.DescriptionSplitContainer.Name = "DescriptionSplitContainer";
            this.DescriptionSplitContainer.Orientation = System.Windows.Forms.Orientation.Horizontal;
            // 
            // DescriptionSplitContainer.Panel1
            // 
            this.DescriptionSplitContainer.Panel1.Controls.Add(this.webBrowser1);
            // 
            // DescriptionSplitContainer.Panel2
            // 
            this.DescriptionSplitContainer.Panel2.Controls.Add(this.additionalTextBox);
            this.DescriptionSplitContainer.Size = new System.Drawing.Size(562, 430);
            this.DescriptionSplitContainer.SplitterDistance = 370;
            this.DescriptionSplitContainer.TabIndex = 0;
            // 
            // VFScopeConnectionDialog
            // 
            this.AcceptButton = this.okButton;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(586, 496);
            this.Controls.Add(this.DescriptionSplitContainer);
            this.Controls.Add(this.cancelButton);
            this.Controls.Add(this.okButton);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "VFScopeConnectionDialog";
            this.Text = "Connection Setup";
            this.Shown += new System.EventHandler(this.VFScopeConnectionDialog_Shown);
            this.DescriptionSplitContainer.Panel1.ResumeLayout(false);
            this.DescriptionSplitContainer.Panel2.ResumeLayout(false);
            this.DescriptionSplitContainer.Panel2.PerformLayout();
            this.DescriptionSplitContainer.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion

        #endregion
    }
}
