/*
 * Contract for a named, editable parameter. It holds a string value with a default and tracks
 * whether the current value is the default or the last applied one. It also carries a description,
 * category, allowed values, access rights and an optional UITypeEditor. GetPropertyDescriptor
 * builds a descriptor for a given default category and expert mode.
 */
using System.Drawing.Design;

namespace TelbeRen.ValiFrame.Base
{
    public interface IVFParameter
    {
        string Name { get; set; }
        string StringValue { get; set; }
        string Description { get; set; }
        string Category { get; set; }
        bool IsDefaultValue { get; }
        bool IsApplied { get; }
        string StringDefault { get; }
        void SetToDefault();
        void UpdateLastAppliedValue();
        string[] AllowedValues { get; }
        /// <summary>
        /// Obsolete; the attribute points callers to AccessRights instead.
        /// </summary>
        [System.Obsolete("Please use the AccessRights-Property instead!")]
        VFVisibilityE Visibility { get; set; }
        VFAccessRights AccessRights { get; }
        UITypeEditor CustomUITypeEditor { get; set; }
        event System.EventHandler ValueChanged;
        VFPropertyDescriptor GetPropertyDescriptor(string defaultCategory, bool expertMode);
    }
}
