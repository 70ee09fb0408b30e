/*
 * Binds a VFValue to a WinForms text box so the value can be shown and edited as text. Text is
 * redirected: writing it while no value is bound parses the string into a new VFValue, otherwise
 * it only changes the display. The Value setter renders the value and listens to its ValueChanged
 * so outside changes appear in the box, on the UI thread. Leaving the box (Validating) or pressing
 * Enter with EnterToConfirm on parses the text, clamps it to the value's limits with an error
 * message, re-renders it and raises ValueEntered when the number changed.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;
using TelbeRen.ValiFrame.Base;
using TelbeRen.ValiFrame.Base.UserInteraction;

namespace TelbeRen.ValiFrame.UserInterface
{
    public class VFValueTextBox : TextBox
    {
        VFValue m_Value = null;

        #region Properties
        [ReadOnly(true)]
        [Description("Please use the Value property to adjust the text!")]
        public override string Text
        {
            get { return base.Text; }
            set
            {
                // With no bound value the string is parsed and assigned through Value, whose
                // setter writes Text again; by then m_Value is set, so that second write reaches
                // base.Text instead of parsing again. If parsing returns null, no text is shown.
                if (m_Value == null)
                    Value = VFValue.Parse(value);
                else
                    base.Text = value;
            }
        }

        [Description("The VFValue that stores a value and unit")]
        [EditorBrowsable(EditorBrowsableState.Always), Bindable(true)]
        public VFValue Value
        {
            get { return m_Value; }
            set
            {
                // Detaching first means a replaced VFValue no longer pushes text into this box.
                if (m_Value != null)
                    m_Value.ValueChanged -= new EventHandler(m_Value_ValueChanged);

                m_Value = value;

                if (m_Value != null)
                {
                    // Goes through the Text override, which reaches base.Text because m_Value is
                    // already assigned.
                    Text = m_Value.ToString();

                    m_Value.ValueChanged += new EventHandler(m_Value_ValueChanged);
                }
                
            }
        }
        bool m_ShowRoundedNumbers = false;
        [Category("Appearance")]
        [DefaultValue(false)]
        [Description("Display rounded numbers, while keeping the exact value internally")]
        public bool ShowRoundedNumbers
        {
            get { return m_ShowRoundedNumbers; }
            set
            {
                m_ShowRoundedNumbers = value;

                m_Value_ValueChanged(this, new EventArgs()); // call the event directly to update the value
            }
        }
        bool m_EnterToConfirm = false;
        [Category("Behavior")]
        [DefaultValue(false)]
        [Description("Use the Enter/Return key to update the internal Value")]
        public bool EnterToConfirm
        {
            get { return m_EnterToConfirm; }
            set { m_EnterToConfirm = value; }
        }
        [Category("Action")]
        [Description("Occurs after the user entered a new value (not when the value was set by the program)")]
        public event EventHandler ValueEntered;
        #endregion

        #region Constructors
        public VFValueTextBox()
        {
            // Both constructors attach the same Validating and KeyPress handlers; edits are
            // written back to the value only through them, so any further constructor needs them
            // as well.
            AddLeaveEventHandler();
            KeyPress += new KeyPressEventHandler(VFValueTextBox_KeyPress);
        }

        public VFValueTextBox(VFValue value)
        {
            Value = value;

            AddLeaveEventHandler();
            KeyPress += new KeyPressEventHandler(VFValueTextBox_KeyPress);
        }
        #endregion

        #region Event Handling
        private void AddLeaveEventHandler()
        {
            CausesValidation = true;

            Validating += new CancelEventHandler(VFValueTextBox_Validate);
        }

        private void m_Value_ValueChanged(object sender, EventArgs e)
        {
            // Controls must be updated from their own thread, so a change raised elsewhere is
            // marshalled with a blocking Invoke and handled again there.
            if (InvokeRequired)
            {
                var dlgt = new EventHandler<EventArgs>(m_Value_ValueChanged);
                Invoke(dlgt, sender, e);
                return;
            }

            if (m_Value != null)
            {
                if (m_ShowRoundedNumbers)
                    Text = m_Value.ToFormattedNumberString();
                else
                    Text = m_Value.ToString();
            }
        }

        private void VFValueTextBox_Validate(object sender, CancelEventArgs e)
        {
            if (m_Value == null)
                return;

            // Example: if the value is 5, FromString yields 12 and the maximum is 10,
            // CheckMaxLimit fails, an error is shown and the value becomes 10; since 10 differs
            // from 5, ValueEntered is raised.
            double oldValue = m_Value.Value;

            // Unedited rounded text is not parsed back, so the exact value is kept.
            if (!(m_ShowRoundedNumbers && Text == m_Value.ToFormattedNumberString()))
                m_Value.FromString(Text);

            // The else means the maximum is not checked when the minimum failed; the message
            // quotes the entry before it is overwritten.
            if (!m_Value.CheckMinLimit())
            {
                Services.UserInteraction.ShowMessage("The entered value (" + m_Value + ") is below the minimum allowed value (" + m_Value.MinLimit + " " + VFValue.UnitText(m_Value.Unit) + ") for this property.\r\nThe value has been set to the minimum allowed value!", "Value out of range", OptionsE.OK, IconE.Error);
                m_Value.Value = m_Value.MinLimit;
            }
            else if (!m_Value.CheckMaxLimit())
            {
                Services.UserInteraction.ShowMessage("The entered value (" + m_Value + ") is above the maximum allowed value (" + m_Value.MaxLimit + " " + VFValue.UnitText(m_Value.Unit) + ") for this property.\r\nThe value has been set to the maximum allowed value!", "Value out of range", OptionsE.OK, IconE.Error);
                m_Value.Value = m_Value.MaxLimit;
            }

            // Writes m_Value.ToString() into Text and keeps a single subscription, since the same
            // handler is removed before being added.
            Value = m_Value; // this centralises formatting the text

            // Compared with the number saved before parsing, so confirming unchanged text raises
            // nothing.
            if (ValueEntered != null && m_Value.Value != oldValue)
                ValueEntered(sender, new EventArgs());
        }

        private void VFValueTextBox_KeyPress(object sender, KeyPressEventArgs e)
        {
            // Enter validates in place; setting Handled keeps the text box from processing the
            // carriage return as input.
            if (e.KeyChar == '\r' && m_EnterToConfirm)
            {
                VFValueTextBox_Validate(sender, new CancelEventArgs());
                e.Handled = true;
            }
            else
            {
                e.Handled = false;
            }
        }
        #endregion
    }
}
