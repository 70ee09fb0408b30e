using System.Threading;
using TelbeRen.ValiFrame.Logging;
using System.Windows.Forms;

namespace TelbeRen.Controls
{
    /// <summary>
    /// A button that can display an animated 'progressing' text when
    /// executing/preparing something which takes a while to complete.
    /// By calling DoWork you can specify a function that will be
    /// executed on a different thread than the GUI thread. When the
    /// work is done the button will be enabled again if RestoreOriginalState
    /// is set, and its original text will be restored if RestoreOriginalText
    /// is set.
    /// </summary>
    public class VFProgressButton : Button
    {
        #region members

		#region data members
        string                  m_OrigText = "";
        bool                    m_RestoreOriginalText = true;
        public bool RestoreOriginalText {
	        get {
		        return m_RestoreOriginalText;
	        }
	        set {
		        m_RestoreOriginalText = value;
	        }
        }
        bool                    m_RestoreOriginalState = true;
        public bool RestoreOriginalState {
            get {
                return m_RestoreOriginalState;
            }
            set {
                m_RestoreOriginalState = value;
            }
        }
        bool                    m_WorkFinished;
		#endregion

        public VFProgressButton()
        {
            InitializeComponent();
        }

        public void SetRestoreTextAndState(bool state)
        {
            m_RestoreOriginalText = state;
            m_RestoreOriginalState = state;
        }

        /// <summary>
        /// Disables the button, then starts a separate thread for the animation and queues the
        /// worker on the thread pool. The worker runs off the GUI thread, so it must not touch
        /// controls directly.
        /// </summary>
        public void DoWork(AsyncWorkerDelegate worker)
        {
            m_WorkFinished = false;
            SetButtonState(false);

            WaitCallback wait = delegate(object not_used)
                                    {
                                        // A worker's exception is logged, as nothing outside this
                                        // thread-pool callback could catch it. The finally block
                                        // sets the finished flag, so the animation loop always ends.
                                        try {
                                            worker();
                                        }
                                        catch ( System.Exception exc ) {
                                            VFLogger.Instance.Critical(exc);
                                        }
                                        finally {
                                            m_WorkFinished = true;
                                            if ( m_RestoreOriginalState )
                                                SetButtonState(true);
                                        }
                                    };

            // The animation gets its own thread because it sleeps 400 ms per frame. Running it on
            // the GUI thread would freeze the form.
            System.Threading.Thread t = new System.Threading.Thread(new System.Threading.ThreadStart(ShowWorkProgress));
            t.IsBackground = true;
            t.Start();
            System.Threading.ThreadPool.QueueUserWorkItem(wait);
        }

        /// <summary>
        /// Also stores the text as the one to restore after work, so a text set during work
        /// survives the restore.
        /// </summary>
        public void SetText(string text)
        {
            m_OrigText = text;
            SetTextInternal(text);
        }

        /// <summary>
        /// May be called from the animation thread. It marshals to the GUI thread with a
        /// synchronous Invoke, which blocks until the GUI thread runs it.
        /// </summary>
        void SetTextInternal(string text)
        {
            if ( this.InvokeRequired ) {
                StringDelegate d = new StringDelegate(SetTextInternal);
                try {
                    this.Invoke(d, new object[] { text });
                }
                catch ( System.ObjectDisposedException ) {
                }
                catch ( System.InvalidOperationException ) {
                }
            }
            else if ( !this.IsDisposed )
                this.Text = text;
        }

        void SetButtonState(bool state)
        {
            if ( this.InvokeRequired ) {
                BoolDelegate d = new BoolDelegate(SetButtonState);
                try {
                    this.Invoke(d, new object[] { state });
                }
                catch ( System.ObjectDisposedException ) {
                }
                catch ( System.InvalidOperationException ) {
                }
            }
            else if ( !this.IsDisposed )
                this.Enabled = state;
        }

        /// <summary>
        /// Runs on its own thread. It reads Text here, off the GUI thread. The dots cycle with
        /// period 3, e.g. i = 0,1,2,0 gives "Working.  ", "Working.. ", "Working...", "Working.  ".
        /// The padding keeps the text at a constant width.
        /// </summary>
        void ShowWorkProgress()
        {
            m_OrigText = this.Text;
            int i = 0;
            do {
                string s = "Working";
                switch ( i ) {
                    case 0: s += ".  "; break;
                    case 1: s += ".. "; break;
                    case 2: s += "..."; break;
                }
                SetTextInternal(s);
                System.Threading.Thread.Sleep(400);
                i = (i + 1) % 3;
            } while ( !m_WorkFinished );

            if ( m_RestoreOriginalText )
                SetTextInternal(m_OrigText);
        }
		#endregion

		#region boilerplate: Dispose and InitializeComponent
		/// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            if ( disposing ) {
                if (components != null) {
                    components.Dispose();
                }
            }
            base.Dispose( disposing );
        }

        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components;


        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // ProgressButton
            // 
            this.Name = "ProgressButton";
            this.ResumeLayout(false);
        }
		#endregion
	}
}
