using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;

namespace TelbeRen.ValiFrame.Base.Drawing
{
    /// <summary>
    /// Property grid converter for SizeF: shown as "Width; Height" in the culture's number format
    /// and list separator, and expandable into Width and Height.
    /// </summary>
    public class VFSizeFConverter : TypeConverter
    {
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            // Only strings are parsed here; any other source type is left to the base converter.
            return sourceType == typeof(string) || base.CanConvertFrom(context, sourceType);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            string text = value as string;
            if (text == null)
                return base.ConvertFrom(context, culture, value);
            // A null culture falls back to the current one, as in ConvertTo, so text written by
            // ConvertTo parses back with the same separators.
            culture = culture ?? CultureInfo.CurrentCulture;
            string[] parts = text.Split(new[] { culture.TextInfo.ListSeparator }, StringSplitOptions.None);
            // Exactly one separator is required. An empty string gives one part and also throws
            // here.
            if (parts.Length != 2)
                throw new ArgumentException("Expected two numbers separated by '" + culture.TextInfo.ListSeparator + "': " + text);
            // Trim drops the space that ConvertTo writes after the separator. For example, with
            // list separator ";" and decimal comma, "10,5; 4" gives Width 10.5 and Height 4.
            return new SizeF(float.Parse(parts[0].Trim(), culture), float.Parse(parts[1].Trim(), culture));
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == typeof(string) && value is SizeF)
            {
                culture = culture ?? CultureInfo.CurrentCulture;
                SizeF s = (SizeF)value;
                return s.Width.ToString(culture) + culture.TextInfo.ListSeparator + " " + s.Height.ToString(culture);
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }

        public override bool GetCreateInstanceSupported(ITypeDescriptorContext context)
        {
            return true;
        }

        public override object CreateInstance(ITypeDescriptorContext context, IDictionary propertyValues)
        {
            // The grid supplies boxed floats under "Width" and "Height"; a missing entry is null
            // and the cast throws.
            return new SizeF((float)propertyValues["Width"], (float)propertyValues["Height"]);
        }

        public override bool GetPropertiesSupported(ITypeDescriptorContext context)
        {
            return true;
        }

        public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value, Attribute[] attributes)
        {
            // Sort puts Width before Height, where alphabetical order would list Height first.
            return TypeDescriptor.GetProperties(typeof(SizeF), attributes).Sort(new[] { "Width", "Height" });
        }
    }
}
