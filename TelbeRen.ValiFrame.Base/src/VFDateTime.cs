/*
 * DateTime parameter whose text conversions run under English culture, which is set on the calling
 * thread before formatting or parsing so that the written and read forms agree.
 */
using System;
using System.Runtime.Serialization;

namespace TelbeRen.ValiFrame.Base
{
	[Serializable]
	public class VFDateTime : VFParameter<DateTime>, ISerializable
	{
		public VFDateTime(string name, DateTime dateTime)
			: base(name, dateTime)
		{
		}

		public VFDateTime(VFDateTime dateTime)
			: base(dateTime.Name, dateTime.Value, dateTime.Default, dateTime.Description)
		{
		}

		#region Serializing

		// Constructor
		protected VFDateTime(SerializationInfo info, StreamingContext context)
			: base(info.GetString("Name"), (DateTime)info.GetValue("DateTime", typeof(DateTime)))
		{
		}

		#endregion

		#region OldBase

		public override void CopyTo(VFObject obj)
		{
			base.CopyTo(obj);
			((VFDateTime)obj).Value = Value;
		}

		protected override string ToString(DateTime value)
		{
			// The culture change stays on the thread after this call returns.
			VFCulture.SetCultureEnglishOnCurrentThread();
			return value.ToString();
		}

		public override bool FromString(string str)
		{
			VFCulture.SetCultureEnglishOnCurrentThread();

			// On failure, the exception and the input are logged, Value is left unchanged and
			// false is returned.
			try
			{
				Value = Convert.ToDateTime(str);
			}
			catch (Exception ex)
			{
				Log.Critical(ex);
				Log.Critical("Could not convert string \"" + str + "\" into a DateTime object");
				return false;
			}
			return true;
		}

		#endregion OldBase
	}
}
