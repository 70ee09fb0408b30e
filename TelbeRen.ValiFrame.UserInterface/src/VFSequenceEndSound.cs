/*
 * Holds one SequenceEndSoundType value as a VFObject named "Sequence End Sound" and converts it to
 * and from text by enum member name. CopyTo copies this value after the base copy.
 */
using TelbeRen.ValiFrame.Base;
using System;
using System.Collections.Generic;

namespace TelbeRen.ValiFrame.UserInterface
{
    public class VFSequenceEndSound : VFObject
    {
        private SequenceEndSoundType m_value;


        public VFSequenceEndSound(SequenceEndSoundType sequenceEndSound)
        {
            Name = "Sequence End Sound";
            Value = sequenceEndSound;
        }

        /// <summary>
        /// The cast requires obj to be a VFSequenceEndSound and throws InvalidCastException for any
        /// other VFObject.
        /// </summary>
        public override void CopyTo(VFObject obj)
        {
            base.CopyTo(obj);
            ((VFSequenceEndSound)obj).Value = Value;
        }

        public SequenceEndSoundType Value
        {
            get { return m_value; }
            set { m_value = value; }
        }

        public override string ToString()
        {
            return Value.ToString();
        }

        /// <summary>
        /// The match is exact and case-sensitive against each member name. Numeric text is not
        /// accepted, and on no match the current value stays unchanged.
        /// </summary>
        public override bool FromString(string str)
        {
            foreach (SequenceEndSoundType type in Enum.GetValues(typeof(SequenceEndSoundType)))
                if (str == type.ToString())
                {
                    m_value = type;
                    return true;
                }

            return false;
        }
        
    }
}
