/*
 * Attribute carrying one option name, empty unless set through the constructor or property;
 * ToString returns that name.
 */
using System;

namespace TelbeRen.ValiFrame.Instruments
{
	public class InstrumentOptionAttribute : Attribute
	{
		private string m_OptionName = "";
		public string OptionName
		{
			get { return m_OptionName; }
			set { m_OptionName = value; }
		}

		public InstrumentOptionAttribute() {}

		public InstrumentOptionAttribute(string option)
		{
			m_OptionName = option;
		}

		public override string ToString()
		{
			return OptionName;
		}
	}
}
