/*
 * Attaches one display name string to a field; it can be applied only once per field.
 */
namespace TelbeRen.ValiFrame.Base
{
    using System;


    [AttributeUsage(AttributeTargets.Field, AllowMultiple = false)]
    public sealed class EnumDisplayName : Attribute
    {
        public string Name { get; private set; }

        public EnumDisplayName(string name)
        {
            Name = name;
        }
    }
}
