using System;
using System.Windows.Forms;

namespace TelbeRen.ValiFrame.UserInterface
{
	/// <summary>
	/// Syncs a string value on the button text.
	/// This class style is useful for blinking buttons, where two (or more)
	/// texts have been written in the string. Using this class style,
	/// you may apply a timer that alternates text, and all the hard work is
	/// automatically done.
	/// </summary>
	class VFStringButtonBinding : VFBinding
	{
		Button m_Button;
		Base.VFString m_VFString;

		/// <summary>
		/// Constructor for a string button binding
		/// </summary>
		/// <param name="button">The button object</param>
		/// <param name="vfString">The ValiFrame string parameter</param>
		public VFStringButtonBinding(Button button, Base.VFString vfString)
		{
			m_Button = button;
			// Button text changes are written back, so text set by code on the button also reaches
			// the string parameter.
			m_Button.TextChanged += Button_TextChanged;			

			m_VFString = vfString;
			m_VFString.ValueChanged += VFString_ValueChanged;
			// Pushes the current string onto the button once at construction, so it does not wait
			// for the first change.
			VFString_ValueChanged(null, null);
		}

		protected override Control UserControl
		{
			get { return m_Button; }
		}

		/// <summary>
		/// Disconnect the binding between the LoopStep and the Widget
		/// </summary>
		public override void Unbind()
		{
			m_Button.TextChanged -= Button_TextChanged;
			m_VFString.ValueChanged -= VFString_ValueChanged;
		}

		/// <summary>
		/// Userinterface --> Instrument. After the widget has been changed with the hand,
		/// then write the change to the instrument
		/// </summary>
		void Button_TextChanged(object src, EventArgs args)
		{
			InvokeOnGui(() =>
			{
				m_VFString.Value = m_Button.Text;
			});
		}

		/// <summary>
		/// Instrument --> Userinterface. After the communication to the instrument
		/// has been changed with the hand, then write the change back to the widgets
		/// </summary>
		void VFString_ValueChanged(object src, EventArgs args)
		{
			InvokeOnGui(() =>
			{
				// Setting the text raises TextChanged, which writes the same value straight back
				// to the parameter.
				m_Button.Text = m_VFString.Value;
			});
		}
	}
}
