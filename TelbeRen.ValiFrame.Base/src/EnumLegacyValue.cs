/*
 * Attaches a string value to a field; it can repeat on one field and is set only by its
 * constructor.
 */
namespace TelbeRen.ValiFrame.Base
{
    using System;


    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public sealed class EnumLegacyValue : Attribute
    {
        public string Value { get; private set; }

        public EnumLegacyValue(string value)
        {
            Value = value;
        }
    }

}
