namespace TelbeRen.ValiFrame.Instruments
{
	partial class RemoteInstrumentsServerLogWindow
	{
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Panel panelLogMessage;
		private System.Windows.Forms.CheckBox chkInternalMessages;
		private System.Windows.Forms.ToolTip SetToolTips;

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(RemoteInstrumentsServerLogWindow));
			this.panelLogMessage = new System.Windows.Forms.Panel();
			this.chkInternalMessages = new System.Windows.Forms.CheckBox();
			this.SetToolTips = new System.Windows.Forms.ToolTip(this.components);
			this.SuspendLayout();
			//
			// panelLogMessage
			//
			this.panelLogMessage.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			this.panelLogMessage.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.panelLogMessage.Location = new System.Drawing.Point(1, 1);
			this.panelLogMessage.Name = "panelLogMessage";
			this.panelLogMessage.Size = new System.Drawing.Size(696, 247);
			this.panelLogMessage.TabIndex = 6;
			//
			// chkInternalMessages
			//
			this.chkInternalMessages.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
			this.chkInternalMessages.AutoSize = true;
			this.chkInternalMessages.Location = new System.Drawing.Point(12, 254);
			this.chkInternalMessages.Name = "chkInternalMessages";
			this.chkInternalMessages.Size = new System.Drawing.Size(94, 17);
			this.chkInternalMessages.TabIndex = 7;
			this.chkInternalMessages.Text = "Verbose mode";
			this.SetToolTips.SetToolTip(this.chkInternalMessages, "Internal messages will be shown");
			this.chkInternalMessages.UseVisualStyleBackColor = true;
			this.chkInternalMessages.Click += new System.EventHandler(this.chkInternalMessages_Click);
			//
			// RemoteInstrumentsServerLogWindow
			//
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(700, 279);
			this.Controls.Add(this.chkInternalMessages);
			this.Controls.Add(this.panelLogMessage);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
			this.Icon = (System.Drawing.Icon)resources.GetObject("$this.Icon");
			this.MinimumSize = new System.Drawing.Size(400, 200);
			this.Name = "RemoteInstrumentsServerLogWindow";
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Show;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "TelbeRen RemoteInstrumentServer LogWindow";
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.RemoteInstrumentsServerLogWindow_FormClosing);
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}
