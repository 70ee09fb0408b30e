/*
 * Time-span parameter whose text form is the invariant constant format "c", so ToString and
 * FromString round-trip; for example, 1 h 30 min becomes "01:30:00".
 */
using System;
using System.Globalization;

namespace TelbeRen.ValiFrame.Base
{
	[Serializable]
	public class VFTimeSpan : VFParameter<TimeSpan>
	{
		public VFTimeSpan(string name, TimeSpan timeSpan)
			: base(name, timeSpan)
		{
		}

		public override void CopyTo(VFObject obj)
		{
			base.CopyTo(obj);
			((VFTimeSpan)obj).Value = Value;
		}

		protected override string ToString(TimeSpan value)
		{
			return value.ToString("c", CultureInfo.InvariantCulture);
		}

		public override bool FromString(string str)
		{
			TimeSpan value;
			// On failure it logs and returns false, leaving Value unchanged.
			if (!TimeSpan.TryParse(str, CultureInfo.InvariantCulture, out value))
			{
				Log.Critical("Could not convert string \"" + str + "\" into a TimeSpan object");
				return false;
			}
			Value = value;
			return true;
		}
	}
}
