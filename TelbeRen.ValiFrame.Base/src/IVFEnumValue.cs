/*
 * Contract for a value that wraps an enum type. It converts to and from strings and VFGenericEnum,
 * lists visible and underscore-free names, gives a default and exposes a ValueChanged event.
 */
using System;

namespace TelbeRen.ValiFrame.Base
{
    public interface IVFEnumValue
    {
        event EventHandler ValueChanged;

        Type ContainedEnumType { get; }
        string[] GetEnumNamesWithoutUnderscores();
        string ToString();
        string GetDefaultValue();
        VFGenericEnum ToVFGenericEnum();
        void ParseStringValue(string value);
        bool FromString(string str);
        void FromVFGenericEnum(VFGenericEnum genEnum);
        string[] GetVisibleEnumNames();
    }
}
