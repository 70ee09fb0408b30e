/*
 * Boolean parameter built on VFParameter<bool>, adding copying, serialization and text parsing.
 */
using System;
using System.Runtime.Serialization;

namespace TelbeRen.ValiFrame.Base
{
	[Serializable]
    public class VFBoolean : VFParameter<bool>
    {
        public VFBoolean(string name, bool boolean)
            : base(name, boolean)
        {
        }

        public VFBoolean(string name, bool boolean, string description)
            : base(name, boolean, description)
        {
        }

        public VFBoolean(string name, bool boolean, string description, VFAccessRights accessRights)
            : this(name, boolean, description)
        {
            // The given rights are copied into the AccessRights object that the base constructor
            // set up, through SetValues, rather than assigned as a new object.
            AccessRights.SetValues(accessRights);
        }

		public VFBoolean(VFBoolean boolean)
			: base(boolean.Name, boolean.Value, boolean.Default, boolean.Description)
		{
		}

		#region Serializing

		// Constructor
		protected VFBoolean(SerializationInfo info, StreamingContext context)
			: base(info.GetString("Name"), info.GetBoolean("Value"))
		{
		}

		#endregion

		#region OldBase

        public override void CopyTo(VFObject obj)
        {
            base.CopyTo(obj);
            ((VFBoolean)obj).Value = this.Value;
			((VFBoolean)obj).Default = this.Default;
        }

        public override bool FromString(string str)
        {
            // Matching ignores case, so "TRUE", "Yes" and "true" all give true. Every other text,
            // including "1" or an empty string, gives false, and the method still reports success.
            // A null str throws on ToLower.
            if (str.ToLower() == "true" || str.ToLower() == "yes")
            {
                this.Value = true;
            }
            else
            {
                this.Value = false;
            }

            return true;
        }
        #endregion OldBase
    }
}
