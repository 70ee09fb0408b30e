/*
 * Text box bound to a VFInteger that parses each edit into the value as it is typed, rejects
 * characters that do not parse, and lets the mouse wheel step the number within its limits. Typing
 * already changes the value, so m_ConfirmedValue keeps the last number set by the program or by
 * validation, and validation compares against it to decide whether ValueEntered fires. Validation
 * runs when focus leaves or on Enter with EnterToConfirm, and clamps to the limits with a warning.
 * Only the parameterless constructor wires the TextChanged and mouse-wheel handlers.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using TelbeRen.ValiFrame.Base;

namespace TelbeRen.ValiFrame.UserInterface {
	public class VFIntegerTextBox: TextBox
	{
		private VFInteger m_Value;
		/// <summary>
		/// Baseline for ValueEntered; it is updated on every Value assignment and on changes made
		/// by the program, but not by typed edits.
		/// </summary>
		private int m_ConfirmedValue;
		/// <summary>
		/// Set while TextChanged parses, so the ValueChanged raised by that parse does not move
		/// m_ConfirmedValue.
		/// </summary>
		private bool m_Typing;
		private bool m_EnterToConfirm;

		[Browsable(false)]
		public VFInteger Value
		{
			get	{return m_Value;}
			// Every assignment moves the ValueChanged handler to the assigned value, including the
			// re-assignment at the end of validation.
			set
			{
				if(m_Value != null) m_Value.ValueChanged -= new EventHandler(m_Value_ValueChanged);
				m_Value = value;
				if(m_Value != null)
				{
					m_ConfirmedValue = m_Value.Value;
					this.Text = m_Value.ToString();
					m_Value.ValueChanged +=new EventHandler(m_Value_ValueChanged);
				}
			}
		}

		void m_Value_ValueChanged(object sender, EventArgs e)
		{		
			if(InvokeRequired)
			{
				this.Invoke(new EventHandler<EventArgs>(this.m_Value_ValueChanged), sender, e);
			}
			else
			{
				if(m_Value == null) return;
				// A change made by the program, not by typing, is the new confirmed value.
				if(!m_Typing) m_ConfirmedValue = m_Value.Value;
				this.Text = m_Value.ToString();
			}
		}
		public VFIntegerTextBox()
		{
			this.AddLeaveEventHandler();
			this.TextChanged +=new EventHandler(VFIntegerTextBox_TextChanged);
			this.KeyPress +=new KeyPressEventHandler(VFIntegerTextBox_KeyPress);
			this.MouseWheel +=new MouseEventHandler(VFIntegerTextBox_MouseWheel);
		}

		public VFIntegerTextBox(VFInteger value)
		{
			this.Value = value;
			this.AddLeaveEventHandler();
			this.KeyPress +=new KeyPressEventHandler(VFIntegerTextBox_KeyPress);
		}

		private void VFIntegerTextBox_TextChanged(object sender, EventArgs e)
		{
			m_Typing = true;
			// Empty text and an unbound box count as parsed, so the user can clear the box before
			// typing a new number.
			bool parsed = m_Value == null || this.Text.Length == 0 || m_Value.FromString(this.Text);
			m_Typing = false;
			if (!parsed)
			{
				// A rejected edit restores the last good text and moves the caret back one place;
				// typing "a" after "12" gives "12a" with the caret at 3, which becomes "12" with
				// the caret at 2.
				int old = this.SelectionStart;
				this.Text = m_Value.ToString();
				this.SelectionStart = old - 1;
			}
		}

		private void VFIntegerTextBox_MouseWheel(object sender, MouseEventArgs e)
		{
			if(this.Value == null) return;
			
			int freq;
			// Only text that already parses as an integer is stepped; with a maximum of 10, a
			// wheel-up at 9 gives "10" and at 10 it stays "10". Setting Text runs TextChanged,
			// which parses the new number into the value.
			if (Int32.TryParse(this.Text, out freq))
			{
				if (e.Delta>0)
				{
					if (this.Value.MaxLimitSet)
					{
						if (freq+1 > this.Value.MaxLimit) 
						{
							this.Text = this.Value.MaxLimit.ToString();
						}
						else 
						{
							this.Text = (freq+1).ToString();
						}
					}
					else
					{
						this.Text = (freq+1).ToString();
					}
				}
				else if (e.Delta<0) 
				{
					if (this.Value.MinLimitSet)
					{
						if (freq-1 < this.Value.MinLimit) 
						{
							this.Text = this.Value.MinLimit.ToString();
						}
						else 
						{
							this.Text = (freq-1).ToString();
						}
					}
					else
					{
						this.Text = (freq-1).ToString();
					}
				}
			}
		}

		private void AddLeaveEventHandler()
		{
			this.CausesValidation = true;
			this.Validating +=new CancelEventHandler(VFIntegerTextBox_Validate);
		}

		private void VFIntegerTextBox_Validate(object sender, System.ComponentModel.CancelEventArgs e)
		{
			if(m_Value == null) return;
			// Taken from m_ConfirmedValue rather than m_Value, because typing has already written
			// the new number into m_Value.
			int oldValue = m_ConfirmedValue;
			// Text that does not parse is replaced with the value's current text before the limit
			// checks.
			if (!m_Value.FromString(Text)) Text = m_Value.ToString();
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
			// Re-assigning refreshes Text and makes the clamped number the new confirmed value.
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

		private void VFIntegerTextBox_KeyPress(object sender, KeyPressEventArgs e)
		{
			// Enter is consumed only with EnterToConfirm set, which runs validation without
			// waiting for focus to leave.
			if((e.KeyChar == (char)Keys.Return) && m_EnterToConfirm)
			{
				this.VFIntegerTextBox_Validate(sender, new CancelEventArgs());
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
