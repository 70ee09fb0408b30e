/*
 * Combo box bound to a VFInteger. Assigning Value copies the number into the text and subscribes
 * to its ValueChanged, so later changes made by the program refresh the text on the UI thread.
 * Typed text is parsed only on validation, which runs when focus leaves or on Enter if
 * EnterToConfirm is set. The parsed number is clamped to the value's limits with a warning, and
 * ValueEntered fires if it differs from the number held before the parse.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using TelbeRen.ValiFrame.Base;

namespace TelbeRen.ValiFrame.UserInterface {
	public class VFIntegerComboBox: ComboBox
	{
		private VFInteger m_Value;
		private bool m_EnterToConfirm;

		[Browsable(false)]
		public VFInteger Value
		{
			get	{return m_Value;}
			// Every assignment moves the ValueChanged handler to the new value, including the
			// re-assignment at the end of validation.
			set
			{
				if(m_Value != null) m_Value.ValueChanged -= new EventHandler(m_Value_ValueChanged);
				m_Value = value;
				if(m_Value != null)
				{
					Text = m_Value.ToString();
					m_Value.ValueChanged +=new EventHandler(m_Value_ValueChanged);
				}
			}
		}

		void m_Value_ValueChanged(object sender, EventArgs e)
		{		
			if(InvokeRequired)
			{
                // ValueChanged can arrive on another thread; Invoke re-enters this handler on the
                // control's thread before Text is touched.
                this.Invoke(new EventHandler<EventArgs>(m_Value_ValueChanged), sender, e);
			}
			else
			{
				if(m_Value != null) Text = m_Value.ToString();
			}
		}
		public VFIntegerComboBox()
		{
			this.AddLeaveEventHandler();
			this.KeyPress +=new KeyPressEventHandler(VFIntegerComboBox_KeyPress);
		}

		public VFIntegerComboBox(VFInteger value)
		{
			Value = value;
			this.AddLeaveEventHandler();
			this.KeyPress +=new KeyPressEventHandler(VFIntegerComboBox_KeyPress);
		}

		private void AddLeaveEventHandler()
		{
			this.CausesValidation = true;
			this.Validating +=new CancelEventHandler(VFIntegerComboBox_Validate);
		}

		private void VFIntegerComboBox_Validate(object sender, System.ComponentModel.CancelEventArgs e)
		{
			if(m_Value == null) return;
			// Captured before parsing, so ValueEntered compares the final number with the one held
			// before the user's edit.
			int oldValue = m_Value.Value;
			m_Value.FromString(Text);
			// Example: with limits 0 to 10, an old value of 5 and 12 typed, the maximum check
			// fails, the user is warned, the value becomes 10, and ValueEntered fires because 10
			// differs from 5; typing 5 again fires nothing.
			if (!m_Value.CheckMinLimit())
			{
				Base.Services.UserInteraction.ShowMessage("The entered value (" + m_Value + ") is below the minimum allowed value (" +
					m_Value.MinLimit + ") for this property." + "\r\n" + 
					"The value has been set to the minimum allowed value!", "Value out of range", 
					Base.UserInteraction.OptionsE.OK, Base.UserInteraction.IconE.Warning);
				m_Value.Value = m_Value.MinLimit;
			}
			else if (!m_Value.CheckMaxLimit())
			{
				Base.Services.UserInteraction.ShowMessage("The entered value (" + m_Value + ") is above the maximum allowed value (" +
					m_Value.MaxLimit + ") for this property." + "\r\n" + 
					"The value has been set to the maximum allowed value!", "Value out of range", 
					Base.UserInteraction.OptionsE.OK, Base.UserInteraction.IconE.Warning);
				m_Value.Value = m_Value.MaxLimit;
			}
			// Re-assigning writes the clamped number back into Text.
			Value = m_Value;

			if (ValueEntered != null && m_Value.Value != oldValue) 
			{
				ValueEntered(sender, new System.EventArgs()); 
			}

		}

		[Category("Behavior"),
		Description("Use the Enter/Return key to update the internal Value"),
		DefaultValue(false)]
		public bool EnterToConfirm 
		{ 
			get {return m_EnterToConfirm;} 
			set {m_EnterToConfirm = value;} 
		}

		private void VFIntegerComboBox_KeyPress(object sender, KeyPressEventArgs e)
		{
			// Enter is consumed only when EnterToConfirm is set; validation then runs at once
			// instead of waiting for focus to leave.
			if((e.KeyChar == (char)Keys.Return) && m_EnterToConfirm)
			{
				this.VFIntegerComboBox_Validate(sender, new CancelEventArgs());
				e.Handled = true;
			}
			else 
			{
				e.Handled = false;
			}
		}

		/// <summary>
		/// Occurs after the user entered a new value (not when the value was set by the program)
		/// </summary>
		[Category("Action"), 
		Description("Occurs after the user entered a new value (not when the value was set by the program)")]
		public event System.EventHandler ValueEntered;

	}
}
