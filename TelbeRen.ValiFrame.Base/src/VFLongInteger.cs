/*
 * Long integer parameter without limits, whose serialization constructor restores only name and
 * value.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace TelbeRen.ValiFrame.Base
{
    [Serializable]
    public class VFLongInteger : VFParameter<long>
    {
        protected VFLongInteger(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
            : base(info.GetString("Name"), info.GetInt64("Value")) // nothing to do
        { }
       
        

        public VFLongInteger(string name, long value)
            : base(name, value)
        {
        }

        public VFLongInteger(VFLongInteger longInteger)
            : base(longInteger.Name, longInteger.Value, longInteger.Default, longInteger.Description)
        {

        }

        public override void CopyTo(VFObject obj)
        {
            base.CopyTo(obj);
            ((VFLongInteger)obj).Value = this.Value;
        }

        public override bool FromString(string str)
        {
            try
            {
                // Convert.ToInt64 throws on text that is not an integer or lies outside the Int64
                // range, and turns null into 0. A throw is logged twice at critical level, and the
                // method returns false with Value unchanged.
                Value = Convert.ToInt64(str);
            }
            catch (Exception ex)
            {
                Log.Critical(ex);
                Log.Critical("Could not convert string \"" + str + "\" into a long integer");
                return false;
            }
            return true;
        }
    }
}
