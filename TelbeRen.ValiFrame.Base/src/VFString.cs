/*
 * Text parameter whose constructors pass the name, the value and optionally the description or the
 * default up to VFParameter<string>. CopyTo and FromString move the text unchanged, so parsing
 * never fails.
 */
using System;
using System.Runtime.Serialization;

namespace TelbeRen.ValiFrame.Base
{
	/// <summary>
	/// VFParameter holding a text; base of the file, folder, selectable and validated strings.
	/// </summary>
	[Serializable]
	public class VFString : VFParameter<string>
	{
		public VFString(string name, string value)
			: base(name, value)
		{
		}

		public VFString(string name, string value, string description)
			: base(name, value, description)
		{
		}

		public VFString(VFString str)
			: base(str.Name, str.Value, str.Default, str.Description)
		{
		}

		#region Serializing

		/// <summary>
		/// Deserialization rebuilds only Name and Value from the stored entries; the description is
		/// not read back.
		/// </summary>
		protected VFString(SerializationInfo info, StreamingContext context)
			: base(info.GetString("Name"), info.GetString("Value"))
		{
		}

		#endregion

		#region OldBase

		public override void CopyTo(VFObject obj)
		{
			base.CopyTo(obj);
			((VFString)obj).Value = Value;
		}

		public override bool FromString(string str)
		{
			Value = str;
			return true;
		}

		#endregion OldBase
	}
}
