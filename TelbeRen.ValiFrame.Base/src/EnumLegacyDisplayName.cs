/*
 * Attaches a string value to a field; several may be stacked on one field, each fixed at
 * construction.
 */
namespace TelbeRen.ValiFrame.Base
{
    using System;


    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public sealed class EnumLegacyDisplayName : Attribute
    {
        public string Value { get; private set; }

        public EnumLegacyDisplayName(string value)
        {
            Value = value;
        }
    }
}
