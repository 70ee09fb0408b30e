/*
 * Converts enum values to display text. When the target type is string, it reads the
 * EnumDisplayName attribute on the value's enum field and uses its name, falling back to the
 * value's own name. Conversions to any other type go to the base EnumConverter.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Reflection;

namespace TelbeRen.ValiFrame.Base
    {
    /// <summary>
    /// Handles conversion of Enums to UI-string.
    /// Modified from https://stackoverflow.com/questions/3574053/how-can-you-data-bind-enum-values-with-descriptions-to-a-winforms-combobox
    /// </summary>
public class EnumDescriptionTypeConverter : EnumConverter
    {
    public EnumDescriptionTypeConverter(Type type)
        : base(type)
        {
        }

    public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture,
        object value, Type destinationType)
        {
        if (destinationType == typeof(string))
            {
            if (value != null)
                {
                // An undefined number such as 7 gives the name "7", which matches no field, so fi
                // is null and the result is an empty string.
                FieldInfo fi = value.GetType().GetField(value.ToString());
                if (fi != null)
                    {
                    var attributes = (EnumDisplayName[])fi.GetCustomAttributes(
                        typeof(EnumDisplayName), false);
                    // Only the first attribute is consulted, and an empty Name falls back to the
                    // enum name.
                    return ((attributes.Length > 0) && (!String.IsNullOrEmpty(attributes[0].Name))) ?
                        attributes[0].Name : value.ToString();
                    }
                }

            return string.Empty;
            }

        return base.ConvertTo(context, culture, value, destinationType);
        }
    }
}
