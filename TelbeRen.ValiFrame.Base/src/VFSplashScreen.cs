/*
 * Shows a borderless splash form on its own STA background thread and lets other threads update
 * its labels or close it. One lazily created instance is shared by all callers, who call
 * ShowSplashScreen first, then SetProgramName or SetStatusMessage, and finally CloseSplashScreen.
 * Each public method that touches controls re-invokes itself on the form's thread when called from
 * elsewhere. A 500 ms timer redraws the background image by reusing the first paint arguments it
 * saw, and turns itself off once the form is hidden or drawing fails.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;

using TelbeRen.ValiFrame.Logging;

namespace TelbeRen.ValiFrame.Base
{
    public class VFSplashScreen : Form
    {
        /// <summary>
        /// The constructor runs only on the first read of Instance, so every caller gets the same
        /// form.
        /// </summary>
        private static readonly Lazy<VFSplashScreen> m_LazyInstance =
            new Lazy<VFSplashScreen>(() => { return new VFSplashScreen(); });
        private PaintEventArgs m_PaintEventArgs;
        private IContainer components;
        private Label ProductNameLabel;
        private ProgressBar progressBar1;
        private Label StatusLabel;
        private System.Windows.Forms.Timer DrawBackgroundTimer;

        public static VFSplashScreen Instance
        {
            get { return m_LazyInstance.Value; }
        }

        public void SetStatusMessage(string message)
        {
            if (this.InvokeRequired)
            {
                this.Invoke(new MethodInvoker(() =>
                {
                    SetStatusMessage(message);
                }));
                return;
            }
            // Messages sent while the form is hidden, for example before the dialog has appeared,
            // are dropped.
            if (!this.Visible) return;
            // A message of "Loading" is shown as "Loading...".
            StatusLabel.Text = message + "...";
        }

        public void SetProgramName(string programName)
        {
            if (this.InvokeRequired)
            {
                this.Invoke(new MethodInvoker(() =>
                {
                    SetProgramName(programName);
                }));
                return;
            }
            ProductNameLabel.Text = programName;
        }

        public void ShowSplashScreen()
        {
            DrawBackgroundTimer.Enabled = true;

            // Start Thread
            Thread splashScreenStart = new Thread(ShowDialog);
            splashScreenStart.Name = "Splash Screen GUI Thread";
            // make the thread a background thread
            splashScreenStart.IsBackground = true;
            // A WinForms dialog needs an STA thread, and as a background thread it will not keep
            // the process alive.
            splashScreenStart.SetApartmentState(ApartmentState.STA);
            splashScreenStart.Start();
        }

        private void ShowDialog()
        {
            try
            {
                this.BringToFront();
                // This blocks the splash thread in the dialog's message loop until Close is
                // called, and any exception ends the thread silently.
                base.ShowDialog();
            }
            catch (Exception) { }
        }

        public void CloseSplashScreen()
        {
            if (this.InvokeRequired)
            {
                this.Invoke(new MethodInvoker(() =>
                {
                    CloseSplashScreen();
                }));
                return;
            }
            // Closing ends the modal loop, so the splash thread's ShowDialog returns.
            Close();
        }

        private VFSplashScreen()
        {
            InitializeComponent();
            ControlBox = false;
        }

        protected override void OnPaintBackground(PaintEventArgs e)
        {
            // The first paint arguments are kept so that timer ticks can repaint with the same
            // Graphics.
            if (m_PaintEventArgs == null)
                m_PaintEventArgs = e;

            Graphics g = e.Graphics;

            // The image is reloaded from resources on every call, and a missing image means
            // nothing is drawn.
            var resources = new ComponentResourceManager(typeof(VFSplashScreen));
            Image backgroundImage = (Image)resources.GetObject("$this.BackgroundImage");
            if (backgroundImage == null)
                return;

            // A zero size falls back to 640 by 413, the ClientSize set in InitializeComponent.
            if (this.Width == 0)
                this.Width = 640;
            if (this.Height == 0)
                this.Height = 413;

            try
            {
                // Once the form is no longer visible, the timer is stopped instead of drawing.
                if (this.Visible)
                {
                    Rectangle rect = new Rectangle(0, 0, this.Width, this.Height);
                    g.DrawImage(backgroundImage, rect);
                }
                else
                    DrawBackgroundTimer.Enabled = false;
            }
            catch (ArgumentException ex)
            {
                // After an ArgumentException is logged, the timer is stopped so later ticks do not
                // try again.
                VFLogger.Instance.Internal(ex);
                DrawBackgroundTimer.Enabled = false;
            }
        }

        private void DrawBackgroundTimer_Tick(object sender, EventArgs e)
        {
            OnPaintBackground(m_PaintEventArgs);
        }

        private void RefreshInternal()
        {
            if (this.InvokeRequired)
            {
                this.Invoke(new MethodInvoker(() =>
                {
                    RefreshInternal();
                }));
                return;
            }
            this.Refresh();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The progress bar starts hidden and the labels are transparent, so the background image
        /// shows through behind them.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(VFSplashScreen));
            this.ProductNameLabel = new System.Windows.Forms.Label();
            this.progressBar1 = new System.Windows.Forms.ProgressBar();
            this.StatusLabel = new System.Windows.Forms.Label();
            this.DrawBackgroundTimer = new System.Windows.Forms.Timer(this.components);
            this.SuspendLayout();
            // 
            // ProductNameLabel
            // 
            this.ProductNameLabel.AutoSize = true;
            this.ProductNameLabel.BackColor = System.Drawing.Color.Transparent;
            this.ProductNameLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.ProductNameLabel.Location = new System.Drawing.Point(111, 24);
            this.ProductNameLabel.Name = "ProductNameLabel";
            this.ProductNameLabel.Size = new System.Drawing.Size(0, 22);
            this.ProductNameLabel.TabIndex = 0;
            // 
            // progressBar1
            // 
            this.progressBar1.Location = new System.Drawing.Point(168, 274);
            this.progressBar1.Name = "progressBar1";
            this.progressBar1.Size = new System.Drawing.Size(355, 23);
            this.progressBar1.TabIndex = 3;
            this.progressBar1.Visible = false;
            // 
            // StatusLabel
            // 
            this.StatusLabel.BackColor = System.Drawing.Color.Transparent;
            this.StatusLabel.Location = new System.Drawing.Point(184, 350);
            this.StatusLabel.Name = "StatusLabel";
            this.StatusLabel.Size = new System.Drawing.Size(450, 25);
            this.StatusLabel.TabIndex = 4;
            this.StatusLabel.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // DrawBackgroundTimer
            // 
            this.DrawBackgroundTimer.Interval = 500;
            this.DrawBackgroundTimer.Tick += new System.EventHandler(this.DrawBackgroundTimer_Tick);
            // 
            // VFSplashScreen
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("$this.BackgroundImage")));
            this.ClientSize = new System.Drawing.Size(640, 413);
            this.Controls.Add(this.StatusLabel);
            this.Controls.Add(this.progressBar1);
            this.Controls.Add(this.ProductNameLabel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "VFSplashScreen";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "VFSplashScreen";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
