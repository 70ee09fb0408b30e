/*
 * Wraps a SignalFormType enum as a named list object that can be copied to another wrapper and
 * converted to and from the enum's name.
 */
using System;
using System.Collections.Generic;
using TelbeRen.ValiFrame.Base;

namespace TelbeRen.ValiFrame.Instruments
{
    public class VFSignalForm : VFObject
    {
        private SignalFormType m_value;

        public VFSignalForm(SignalFormType signalForm)
        {
            Name = "Signal Form";
            this.Value = signalForm;
        }

        public override void CopyTo(VFObject obj)
        {
            // Base fields are copied first. The cast then requires obj to be a VFSignalForm, and
            // it throws InvalidCastException otherwise.
            base.CopyTo(obj);
            ((VFSignalForm)obj).Value = Value;
        }

        public SignalFormType Value { get => m_value; set => m_value = value; }

        public override string ToString()
        {
            return Value.ToString();
        }

        public override bool FromString(string str)
        {
            // Matching is exact and case-sensitive against the enum names. When nothing matches,
            // Value is left unchanged and false is returned.
            foreach (SignalFormType type in Enum.GetValues(typeof(SignalFormType)))
            {
                if (str == type.ToString())
                {
                    Value = type;
                    return true;
                }
            }
            return false;
        }
    }
}
