/*
 * Stands in for a bit error rate counter by asking the user instead of reading an instrument.
 * GetCounter shows a pass/fail decision form and turns the button pressed into bit and error
 * counts built from NoOfBits and FailNoErros. The form reports each press through DecisionEvent,
 * which stores it in m_PressedButton for GetCounter to read. InitDialog and InitCountdownDialog
 * set up the forms' text first, moving onto each form's own thread when called from elsewhere, and
 * ResetDut can show a preparation prompt before a run.
 */
using System.ComponentModel;
using System.Drawing;
using System.Text;
using TelbeRen.ValiFrame.Instruments;
using TelbeRen.ValiFrame.Logging;
using System.Windows.Forms;

namespace TelbeRen.ValiFrame.UserInterface
{
	public class OfflineBerReader : IBerReader
	{
		protected string m_ActionFormTitle = "Offline BER Reader";
		/// <summary>
		/// Error count reported when the user presses the red button; with the default of 1, a fail
		/// gives one error over m_NoOfBits bits.
		/// </summary>
		protected double m_FailNoErros = 1;
		/// <summary>
		/// Bit count reported for both green and red answers, so with the defaults a red answer
		/// gives 1 error in 1 bit.
		/// </summary>
		protected double m_NoOfBits = 1;

		private VFSynchronizedUserDecisionForm m_DecisionForm;
		private VFSynchronizedUserActionForm m_ActionForm;
		private VFUserCountDownForm m_BerCountdownForm;
		/// <summary>
		/// Last button recorded by DecisionEvent; GetCounter picks its result from it.
		/// </summary>
		private ButtonE m_PressedButton;

		protected bool m_ShowResetDutMessage;

		public OfflineBerReader()
		{
			// DecisionEvent is handed to the form as its button callback, which is how the user's
			// choice reaches m_PressedButton.
			m_DecisionForm = new VFSynchronizedUserDecisionForm(new DialogButtonEvent(DecisionEvent), true);
			m_ActionForm = new VFSynchronizedUserActionForm();
			m_BerCountdownForm = new VFUserCountDownForm();
		}

		public bool ShowResetDutMessage
		{
			get {return m_ShowResetDutMessage;}
			set {m_ShowResetDutMessage = value;}
		}

		public double FailNoErros
		{
			get {return m_FailNoErros;}
			set {m_FailNoErros = value;}
		}

		public double NoOfBits
		{
			get {return m_NoOfBits;}
			set {m_NoOfBits = value;}
		}
        #region IBerReader Members

        /// <summary>
        /// These calls have no work to do here; the counts come only from the dialog in GetCounter.
        /// </summary>
        public void Connect(string address)
        {
        }

        public void Disconnect()
        {
        }

        public void Init(string mode)
        {
        }

        public void InitDialog(string text, string buttonGreenText, string buttonRedText, bool backEnabled, bool abortEnabled = true, string abortButtonText = "&Abort", bool showOutputDelegate = true)
        {            
            // Forwards with a null image so both overloads share one setup path.
            InitDialog(text, buttonGreenText, buttonRedText, backEnabled, null, abortEnabled, abortButtonText, showOutputDelegate);                        
        }

        public void InitDialog(string text, string buttonGreenText, string buttonRedText, bool backEnabled, Image image, bool abortEnabled = true, string abortButtonText = "&Abort", bool showOutputDelegate = true)
        {
            // When called off the form's thread, the method reruns itself through Invoke on that
            // thread and returns, so every property set below runs on the thread that owns the
            // form.
            if (m_DecisionForm.InvokeRequired)
            {
                m_DecisionForm.Invoke(new MethodInvoker(delegate
                {
                    InitDialog(text, buttonGreenText, buttonRedText, backEnabled, image, abortEnabled, abortButtonText, showOutputDelegate);
                }));

                return;
            }

            m_DecisionForm.SetTitle(m_ActionFormTitle);
            m_DecisionForm.SetText(text);
            m_DecisionForm.SetOkButtonText(buttonGreenText);
            m_DecisionForm.SetNotOkButtonText(buttonRedText);
            m_DecisionForm.BackEnabled = backEnabled;
            m_DecisionForm.PreviewImage = image;
            m_DecisionForm.AbortEnabled = abortEnabled;
            m_DecisionForm.SetAbortButtonText(abortButtonText);
            m_DecisionForm.ShowOutputDelegate = showOutputDelegate;
        }

        public void InitCountdownDialog(string title, string description)
        {
            if (m_BerCountdownForm.InvokeRequired)
            {
                m_BerCountdownForm.Invoke(new MethodInvoker(delegate
                {
                    InitCountdownDialog(title, description);
                }));

                return;
            }

            m_BerCountdownForm.Title = title;
            m_BerCountdownForm.Description = description;
        }

        /// <summary>
        /// Builds three lines; for 3 iterations, 12.5 seconds and a BER of 1E-12 the form shows
        /// "Iteration Completed: 3", "Total time elapsed: 12.5 secs" and "BER: 1E-12", with numbers
        /// formatted in the current culture.
        /// </summary>
        public void UpdateBerCountdownDescription(int iterations, double elapsedTime, double ber)
        {
            StringBuilder sb = new StringBuilder();

            sb.Append("Iteration Completed: ");
            sb.AppendLine(iterations.ToString());
            sb.Append("Total time elapsed: ");
            sb.AppendLine(elapsedTime.ToString() + " secs");
            sb.Append("BER: ");
            sb.Append(ber.ToString());

            m_BerCountdownForm.Description = sb.ToString();
        }

        public void SetOutputDelegate(SetOutputDelegate outputDelegate)
        {
            m_DecisionForm.SetOutputDelegate(outputDelegate);
        }

        public void ResetDut()
        {
            // The prompt appears only when ShowResetDutMessage is set; otherwise the call does
            // nothing.
            if (m_ShowResetDutMessage)
            {
                m_ActionForm.SetTitle(m_ActionFormTitle);
                m_ActionForm.SetText("Prepare your DUT for a BER measurement");
                m_ActionForm.SetButtonText("OK");
                m_ActionForm.ShowDialog();
            }
        }

        public void Start()
        {
        }

        public void Stop()
        {
        }

        public void GetCounter(out double bitCounter, out double errorCounter)
        {
            // Shows the decision form, then reads whichever button DecisionEvent last recorded.
            m_DecisionForm.ShowDialog();
            // Green means pass: the full bit count and zero errors.
            if (m_PressedButton == ButtonE.Green)
            {
                bitCounter = m_NoOfBits;
                errorCounter = 0;            
            }
            else if (m_PressedButton == ButtonE.Red)
            {
                bitCounter = m_NoOfBits;
                errorCounter = m_FailNoErros;
            }
            else if (m_PressedButton == ButtonE.Abort)
            {
                bitCounter = 0;
                errorCounter = -1;
            }
            else
            {
                bitCounter = -1;
                errorCounter = 0;
            }
        }

        public bool GetReadCounterWithoutStopSupported()
        {
            return true;
        }

        /// <summary>
        /// Both frame properties always read 1 and drop any value assigned.
        /// </summary>
        public double BitsPerFrame
        {
            get
            {
                return 1;
            }
            set
            {
            }
        }

        public double CountedBitsPerFrame
        {
            get
            {
                return 1;
            }
            set
            {
            }
        }
        #endregion
        private void DecisionEvent(ButtonE pressedButton)
        {
            m_PressedButton = pressedButton;
        }
        public void GetCharacterErrors(out double bitCounter, out double errorCounter)
        {
            // Reports a pass without asking the user: m_NoOfBits bits and no errors.
            bitCounter = m_NoOfBits;
            errorCounter = 0;
        }
    }
}
