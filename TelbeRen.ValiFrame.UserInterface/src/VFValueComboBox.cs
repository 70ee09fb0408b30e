/*
 * Binds a VFValue to an editable WinForms combo box, showing the value as text and writing typed
 * or picked text back into it. The Value setter renders the text and subscribes to the value's
 * ValueChanged, so changes made by code appear in Text, moved to the UI thread when needed.
 * Validating, an Enter key press when EnterToConfirm is on, or a new list selection all run one
 * validate routine. That routine parses the text, clamps it to the value's limits with an error
 * message, re-renders it and raises ValueEntered only when the number changed.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;
using TelbeRen.ValiFrame.Base;
using TelbeRen.ValiFrame.Base.UserInteraction;

namespace TelbeRen.ValiFrame.UserInterface
{
    public class VFValueComboBox : ComboBox
    {
        /// <summary>
        /// Bound value; while it is null, validation returns at once and ValueChanged handling sets
        /// no text.
        /// </summary>
        VFValue m_Value = null;

        #region Properties
        [Browsable(false)]
        public VFValue Value
        {
            get { return m_Value; }
            set
            {
                // Detaching from the previous value first stops a replaced VFValue from still
                // writing into this control; assigning null leaves Text as it was.
                if (m_Value != null)
                    m_Value.ValueChanged -= new EventHandler(Value_ValueChanged);

                m_Value = value;

                if (m_Value != null)
                {
                    Text = m_Value.ToString();

                    m_Value.ValueChanged += new EventHandler(Value_ValueChanged);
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
                // Toggling re-renders at once, switching between the rounded and the full text;
                // with no bound value nothing visible changes.
                m_ShowRoundedNumbers = value;

                Value_ValueChanged(this, new EventArgs()); // call the event directly to update the value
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

        public VFValueComboBox()
        {
            AddEventHandlers();
        }

        public VFValueComboBox(VFValue value)
        {
            Value = value;

            AddEventHandlers();
        }

        private void AddEventHandlers()
        {
            CausesValidation = true;

            Validating += new CancelEventHandler(VFValueComboBox_Validate);
            KeyPress += new KeyPressEventHandler(VFValueComboBox_KeyPress);
            SelectedIndexChanged += new EventHandler(VFValueComboBox_SelectedIndexChanged);
        }
        
        private void Value_ValueChanged(object sender, EventArgs e)
        {
            // ValueChanged may be raised on another thread; Invoke re-enters this handler on the
            // thread that owns the control and blocks the caller until Text is set.
            if (InvokeRequired)
            {
                var dlgt = new EventHandler<EventArgs>(Value_ValueChanged);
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

        private void VFValueComboBox_Validate(object sender, CancelEventArgs e)
        {
            if (m_Value == null)
                return;

            // Saved so ValueEntered fires only on a real numeric change. Example: with
            // ShowRoundedNumbers on, leaving the rounded text unedited skips FromString, the
            // number still equals oldValue, and no event is raised unless a limit clamps it.
            double oldValue = m_Value.Value;

            // Unedited rounded text is not parsed back, so the exact value is kept.
            if (!(m_ShowRoundedNumbers && Text == m_Value.ToFormattedNumberString()))
                m_Value.FromString(Text);

            // Only one bound is enforced per pass: a value below the minimum is clamped without
            // the maximum being checked. The message is built before clamping, so it quotes the
            // rejected entry.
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

            // Re-running the setter writes m_Value.ToString() into Text and removes then re-adds
            // the handler, so it stays attached once.
            Value = m_Value; // this centralises formatting the text

            if (ValueEntered != null && m_Value.Value != oldValue)
                ValueEntered(sender, new EventArgs());
        }

        private void VFValueComboBox_KeyPress(object sender, KeyPressEventArgs e)
        {
            // Enter commits without leaving the control, and marking it handled keeps the control
            // from also processing the carriage return; other keys, or Enter with EnterToConfirm
            // off, pass through.
            if (e.KeyChar == '\r' && m_EnterToConfirm)
            {
                VFValueComboBox_Validate(sender, new CancelEventArgs());
                e.Handled = true;
            }
            else
            {
                e.Handled = false;
            }
        }

        /// <summary>
        /// Picking a list entry commits it immediately instead of waiting for focus to leave.
        /// </summary>
        private void VFValueComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            VFValueComboBox_Validate(sender, new CancelEventArgs());
        }
    }
}
