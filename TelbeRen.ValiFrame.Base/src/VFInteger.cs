/*
 * Integer parameter with optional lower and upper limits, each tracked by a flag that its setter
 * raises. Only the StringValue setter enforces the limits. After storing the value, it calls
 * CheckVFIntegerLimits, which clamps an out-of-range value to the violated limit and then throws
 * VFOutOfRangeException. FromString and CopyTo do not check limits, and CheckLimits lets callers
 * test the current value.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace TelbeRen.ValiFrame.Base
{
    [Serializable]
    public class VFInteger : VFParameter<int>
    {
        public VFInteger(string name, int integer, int minLimit, int maxLimit)
            : base(name, integer)
        {
            MinLimit = minLimit;
            MaxLimit = maxLimit;
        }

        public VFInteger(string name, int integer, int minLimit, int maxLimit, string description)
            : base(name, integer)
        {
            MinLimit = minLimit;
            MaxLimit = maxLimit;
            Description = description;
        }

        public VFInteger(string name, int integer)
            : base(name, integer)
        {
            // Constructors without explicit limits use -1000 to 1000. Assigning through the
            // setters marks both limits as set, so they are enforced.
            MinLimit = -1000;
            MaxLimit = 1000;
        }

        public VFInteger(string name, int integer, string description)
            : base(name, integer, description)
        {
            MinLimit = -1000;
            MaxLimit = 1000;
        }

        /// <summary>
        /// Limits are not read from the serialized data, so a restored instance gets -1000 to 1000.
        /// </summary>
        protected VFInteger(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
            : base(info.GetString("Name"), info.GetInt32("Value")) // nothing to do
        {
            MinLimit = -1000;
            MaxLimit = 1000;
        }

        public VFInteger(VFInteger integer)
            : base(integer.Name, integer.Value, integer.Default, integer.Description)
        {
            // Copies a limit only when the source has it set. Otherwise the copy has no such limit
            // either, and that bound accepts any value.
            if (integer.MinLimitSet == true)
            {
                this.MinLimit = integer.MinLimit;
            }
            if (integer.MaxLimitSet == true)
            {
                this.MaxLimit = integer.MaxLimit;
            }
        }

        public override string StringValue
        {
            get
            {
                return base.StringValue;
            }
            set
            {
                base.StringValue = value;
                // With limits -1000 to 1000, setting "1500" stores 1500, then Value becomes 1000
                // and VFOutOfRangeException is thrown. The clamped value stays, so callers must
                // catch the exception.
                CheckVFIntegerLimits();
            }
        }

        private int m_MinLimit;
        /// <summary>
        /// Sets the minimum allowed value for the Value property
        /// </summary>
        public int MinLimit
        {
            get
            {
                return m_MinLimit;
            }
            set
            {
                m_MinLimitSet = true;
                m_MinLimit = value;
            }
        }

        private bool m_MinLimitSet = false;
        public bool MinLimitSet
        {
            get { return m_MinLimitSet; }
        }

        private int m_MaxLimit;
        /// <summary>
        /// Sets the maximum allowed value for the Value property
        /// </summary>
        public int MaxLimit
        {
            get
            {
                return m_MaxLimit;
            }
            set
            {
                m_MaxLimitSet = true;
                m_MaxLimit = value;
            }
        }
        private bool m_MaxLimitSet = false;
        public bool MaxLimitSet
        {
            get { return m_MaxLimitSet; }
        }

        public override void CopyTo(VFObject obj)
        {
            base.CopyTo(obj);
            ((VFInteger)obj).Value = this.Value;
            ((VFInteger)obj).Default = this.Default;
            // A limit is copied only when it is set here, so the target keeps its own limit where
            // this instance has none.
            if (MinLimitSet)
            {
                ((VFInteger)obj).MinLimit = this.MinLimit;
            }
            if (MaxLimitSet)
            {
                ((VFInteger)obj).MaxLimit = this.MaxLimit;
            }
        }

        public override bool FromString(string str)
        {
            bool parsed = true;
            int val;
            // int.TryParse rejects non-integers and values outside Int32, such as "1.5" or
            // "3000000000". These are logged and leave Value unchanged.
            if (int.TryParse(str, out val))
            {
                Value = val;
            }
            else
            {
                Log.Internal("Could not convert string \"" + str + "\" into an integer");
                parsed = false;
            }
            return parsed;
        }
        public bool CheckMinLimit()
        {
            // An unset limit never fails the check.
            if (MinLimitSet && Value < MinLimit)
            {
                return false;
            }
            return true;
        }

        public bool CheckMaxLimit()
        {
            if (MaxLimitSet && Value > MaxLimit)
            {
                return false;
            }
            return true;
        }

        public bool CheckLimits()
        {
            if (CheckMaxLimit() == false || CheckMinLimit() == false)
            {
                return false;
            }
            return true;
        }

        private int CheckVFIntegerLimits()
        {
            // The minimum is tested first, so at most one limit is applied per call. Each message
            // names the offending value and the limit.
            if (!CheckMinLimit())
            {
                string message = "The entered value (" + Value + ") is below the minimum allowed value (" + MinLimit + ") for this property.\r\n"
                    +"The value has been set to the minimum allowed value!";
                Value = MinLimit;
                throw new VFOutOfRangeException(message);
            }
            if (!CheckMaxLimit())
            {
                string message = "The entered value (" + Value + ") is above the maximum allowed value (" + MaxLimit + ") for this property.\r\n"
                    + "The value has been set to the maximum allowed value!";
                Value = MaxLimit;
                throw new VFOutOfRangeException(message);
            }
            return Value;
        }
    }
}
