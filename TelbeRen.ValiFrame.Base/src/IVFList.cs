/*
 * Contract for a list value that converts to and from strings and VFGenericList, with a default
 * and a ValueChanged event.
 */
using System;

namespace TelbeRen.ValiFrame.Base
{
    public interface IVFList
    {
        event EventHandler ValueChanged;
        string ToString();
        string GetDefaultValue();
        VFGenericList ToVFGenericList();
        bool FromString(string str);
        bool FromVFGenericList(VFGenericList genList);
    }
}
