/*
 * Bridges VFValue and text for TypeDescriptor-based tools such as property grids. Strings go in
 * through VFValue.Parse, values come out through ToString, and VFValue instances pass through
 * unchanged.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing.Design;

namespace TelbeRen.ValiFrame.Base
{
	public class VFValueTypeConverter : TypeConverter
	{
		public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
		{
			if (sourceType == typeof(string))
			{
				return true;
			}
			if (sourceType == typeof(VFValue))
			{
				return true;
			}
			return base.CanConvertFrom(context,sourceType);
		}

		public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
		{
			if (destinationType == typeof(string))
			{
				return true;
			}
			if (destinationType == typeof(VFValue))
			{
				return true;
			}
			return base.CanConvertTo(context,destinationType);
		}

		public override object ConvertFrom(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value)
		{
			if (value is string)
			{
				// Parse returns a value of 0.0 for text without digits, so unparsable text does
				// not necessarily throw here.
				return VFValue.Parse((string)value);
			}
			if (value is VFValue)
			{
				return value;
			}
			return base.ConvertFrom(context,culture,value);
		}

		public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destinationType)
		{
			if (destinationType == typeof(string))
			{
				// value must be a VFValue, because the direct cast throws InvalidCastException
				// otherwise.
				VFValue val =(VFValue) value;
				return val.ToString();
			}
			if (destinationType == typeof(VFValue))
			{
				return value;
			}			
			return base.ConvertTo(context,culture,value,destinationType);
		}

		public override bool GetPropertiesSupported(ITypeDescriptorContext context)
		{
			//true means show a properties dialog
			return true;
		}

		public override System.ComponentModel.PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value,Attribute[] attributes) 
		{
			PropertyDescriptorCollection retVal;
			// Returns the VFValue's own properties, which together with GetPropertiesSupported
			// lets a grid expand the value into its fields.
			retVal = TypeDescriptor.GetProperties(value);
			return retVal;
		}
	}
}
