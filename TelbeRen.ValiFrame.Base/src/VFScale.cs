using System;

namespace TelbeRen.ValiFrame.Base
{
	/// <summary>
	/// VFObject holding whether an axis is linear or logarithmic.
	/// </summary>
	public class VFScale : VFObject
	{
		public VFScale(ScaleType scale)
		{
			this.Name = "Scale";
			Value = scale;
		}

		public ScaleType Value { get; set; }

		public override void CopyTo(VFObject obj)
		{
			base.CopyTo(obj);
			((VFScale)obj).Value = this.Value;
		}

		public override string ToString()
		{
			return Value.ToString();
		}

		/// <summary>
		/// The name is matched ignoring case. On failure, Value is left unchanged.
		/// </summary>
		public override bool FromString(string str)
		{
			ScaleType value;
			if (!Enum.TryParse(str, true, out value))
			{
				return false;
			}
			Value = value;
			return true;
		}
	}
}
