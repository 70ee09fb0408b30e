/*
 * Wraps one LevelType value as a VFObject named "Level" and converts it to and from the enum
 * member name.
 */
using System;
using TelbeRen.ValiFrame.Base;

namespace TelbeRen.ValiFrame.Instruments
{
    public class VFSamplingScopeLevels : VFObject
    {
        private LevelType m_value;

        public VFSamplingScopeLevels(LevelType level)
        {
            Name = "Level";
            Value = level;
        }

        public override void CopyTo(VFObject obj)
        {
            // obj must be a VFSamplingScopeLevels, or the cast throws.
            base.CopyTo(obj);
            ((VFSamplingScopeLevels)obj).Value = Value;
        }

        public LevelType Value
        {
            get { return m_value; }
            set { m_value = value; }
        }

        public override string ToString()
        {
            return Value.ToString();
        }

        public override bool FromString(string str)
        {
            // Matches the exact, case-sensitive member name; no match returns false and leaves
            // Value unchanged.
            foreach (LevelType ut in Enum.GetValues(typeof(LevelType)))
            {
                if (str == ut.ToString())
                {
                    Value = ut;
                    return true;
                }
            }
            return false;
        }
    }
}
