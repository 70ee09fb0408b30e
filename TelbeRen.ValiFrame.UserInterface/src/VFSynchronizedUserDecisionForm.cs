/*
 * A click on any of the four buttons first runs Button_Click, which reads the ButtonE stored in
 * the button's Tag and reports it through the DialogButtonEvent. The button's DialogResult (Yes,
 * No, Retry or Abort) then closes a dialog shown with ShowDialog. The output check box appears
 * only when ShowOutputDelegate is true and a delegate is set. Both setters recompute its
 * visibility, so they may be called in either order. BackEnabled and AbortEnabled hide or show
 * those buttons.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace TelbeRen.ValiFrame.UserInterface
{
    /// <summary>
    /// Asks the user to judge a result: the green, red, back and abort buttons close the dialog
    /// and report the pressed button through the DialogButtonEvent. An optional preview image is
    /// shown above the buttons, and an output check box switches the stimulus through the
    /// SetOutputDelegate.
    /// </summary>
    public class VFSynchronizedUserDecisionForm : Form
    {
        /// <summary>
        /// If this is null, a click still closes the dialog, but no button is reported.
        /// </summary>
        private DialogButtonEvent m_ButtonEvent;
        private SetOutputDelegate m_SetOutputDelegate;
        private bool m_ShowOutputDelegate;

        private Label m_TextLabel;
        private PictureBox m_PreviewPictureBox;
        private CheckBox m_OutputCheckBox;
        private FlowLayoutPanel m_ButtonPanel;
        private Button m_OkButton;
        private Button m_NotOkButton;
        private Button m_BackButton;
        private Button m_AbortButton;

        /// <summary>
        /// The buttonEvent argument may be null. A true topMost keeps the form above windows that
        /// are not topmost.
        /// </summary>
        public VFSynchronizedUserDecisionForm(DialogButtonEvent buttonEvent, bool topMost)
        {
            InitializeComponent();
            m_ButtonEvent = buttonEvent;
            TopMost = topMost;
        }

        public void SetTitle(string title) { Text = title; }
        public void SetText(string text) { m_TextLabel.Text = text; }
        public void SetOkButtonText(string text) { m_OkButton.Text = text; }
        public void SetNotOkButtonText(string text) { m_NotOkButton.Text = text; }
        public void SetAbortButtonText(string text) { m_AbortButton.Text = text; }

        /// <summary>
        /// A hidden button leaves no gap, because the FlowLayoutPanel lays out only visible
        /// buttons.
        /// </summary>
        public bool BackEnabled
        {
            get { return m_BackButton.Visible; }
            set { m_BackButton.Visible = value; }
        }

        public bool AbortEnabled
        {
            get { return m_AbortButton.Visible; }
            set { m_AbortButton.Visible = value; }
        }

        /// <summary>
        /// Null hides the picture.
        /// </summary>
        public Image PreviewImage
        {
            get { return m_PreviewPictureBox.Image; }
            set
            {
                m_PreviewPictureBox.Image = value;
                m_PreviewPictureBox.Visible = value != null;
            }
        }

        /// <summary>
        /// The output check box is shown only when this is set and a delegate is given.
        /// </summary>
        public bool ShowOutputDelegate
        {
            get { return m_ShowOutputDelegate; }
            set { m_ShowOutputDelegate = value; UpdateOutputCheckBox(); }
        }

        public void SetOutputDelegate(SetOutputDelegate outputDelegate)
        {
            m_SetOutputDelegate = outputDelegate;
            UpdateOutputCheckBox();
        }

        private void UpdateOutputCheckBox()
        {
            m_OutputCheckBox.Visible = m_ShowOutputDelegate && m_SetOutputDelegate != null;
        }

        /// <summary>
        /// This runs on every change of Checked. The box starts unchecked, so the first toggle
        /// passes true and switches the output on.
        /// </summary>
        private void OutputCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            if (m_SetOutputDelegate != null)
                m_SetOutputDelegate(m_OutputCheckBox.Checked);
        }

        /// <summary>
        /// The cast holds for every button built by CreateButton, since each one gets a ButtonE Tag
        /// there.
        /// </summary>
        private void Button_Click(object sender, EventArgs e)
        {
            // Each button's DialogResult closes the dialog after this handler.
            if (m_ButtonEvent != null)
                m_ButtonEvent((ButtonE)((Button)sender).Tag);
        }

        /// <summary>
        /// For example, "Not OK" gets the Tag ButtonE.Red and DialogResult.No, so ShowDialog
        /// returns No after Button_Click has reported Red.
        /// </summary>
        private Button CreateButton(string text, ButtonE button, DialogResult result, Color color)
        {
            Button b = new Button();
            b.Text = text;
            b.Tag = button;
            b.DialogResult = result;
            b.BackColor = color;
            b.Size = new Size(100, 32);
            b.Click += new EventHandler(Button_Click);
            return b;
        }

        /// <summary>
        /// The Fill label is added first and the bottom-docked controls after it. The last one
        /// added docks first, so from the bottom up the form holds the buttons, the check box and
        /// the picture, and the label fills the rest. The &amp; in "&amp;Back" and "&amp;Abort"
        /// makes Alt+B and Alt+A press those buttons.
        /// </summary>
        private void InitializeComponent()
        {
            this.m_TextLabel = new Label();
            this.m_PreviewPictureBox = new PictureBox();
            this.m_OutputCheckBox = new CheckBox();
            this.m_ButtonPanel = new FlowLayoutPanel();
            this.m_OkButton = CreateButton("OK", ButtonE.Green, DialogResult.Yes, Color.LightGreen);
            this.m_NotOkButton = CreateButton("Not OK", ButtonE.Red, DialogResult.No, Color.LightCoral);
            this.m_BackButton = CreateButton("&Back", ButtonE.Back, DialogResult.Retry, SystemColors.Control);
            this.m_AbortButton = CreateButton("&Abort", ButtonE.Abort, DialogResult.Abort, SystemColors.Control);
            this.m_ButtonPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // m_TextLabel
            // 
            this.m_TextLabel.Dock = DockStyle.Fill;
            this.m_TextLabel.Padding = new Padding(8);
            this.m_TextLabel.Name = "m_TextLabel";
            // 
            // m_PreviewPictureBox
            // 
            this.m_PreviewPictureBox.Dock = DockStyle.Bottom;
            this.m_PreviewPictureBox.Size = new Size(440, 200);
            this.m_PreviewPictureBox.SizeMode = PictureBoxSizeMode.Zoom;
            this.m_PreviewPictureBox.Visible = false;
            this.m_PreviewPictureBox.Name = "m_PreviewPictureBox";
            // 
            // m_OutputCheckBox
            // 
            this.m_OutputCheckBox.Dock = DockStyle.Bottom;
            this.m_OutputCheckBox.Text = "Output on";
            this.m_OutputCheckBox.Visible = false;
            this.m_OutputCheckBox.Name = "m_OutputCheckBox";
            this.m_OutputCheckBox.CheckedChanged += new EventHandler(this.OutputCheckBox_CheckedChanged);
            // 
            // m_ButtonPanel
            // 
            this.m_ButtonPanel.Dock = DockStyle.Bottom;
            this.m_ButtonPanel.Height = 42;
            this.m_ButtonPanel.Controls.AddRange(new Control[] { m_OkButton, m_NotOkButton, m_BackButton, m_AbortButton });
            // 
            // VFSynchronizedUserDecisionForm
            // 
            this.ClientSize = new Size(440, 180);
            this.Controls.Add(this.m_TextLabel);
            this.Controls.Add(this.m_PreviewPictureBox);
            this.Controls.Add(this.m_OutputCheckBox);
            this.Controls.Add(this.m_ButtonPanel);
            this.ControlBox = false;
            this.Name = "VFSynchronizedUserDecisionForm";
            this.StartPosition = FormStartPosition.CenterScreen;
            this.m_ButtonPanel.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
