/*
 * Holds a list of texts as one semicolon-joined string: ToString joins with ';' and FromString
 * splits on it, so an item containing ';' comes back as two items.
 */
using System;
using System.Collections.Generic;

namespace TelbeRen.ValiFrame.Base
{
	/// <summary>
	/// VFObject holding a list of texts.
	/// </summary>
	public class VFStringArray1D : VFObject
	{
		private List<string> m_Values = new List<string>();

		public VFStringArray1D(string name)
			: base(name)
		{
		}

		public List<string> Values
		{
			get { return m_Values; }
		}

		public override void CopyTo(VFObject obj)
		{
			base.CopyTo(obj);
			((VFStringArray1D)obj).m_Values = new List<string>(m_Values);
		}

		public override string ToString()
		{
			return string.Join(";", m_Values);
		}

		public override bool FromString(string str)
		{
			// An empty string gives a list with one empty item, not an empty list.
			m_Values = new List<string>(str.Split(';'));
			return true;
		}
	}
}
