/*
 * Shows a parameter's AllowedValues as a drop-down in the property grid. Because standard values
 * are always reported as both supported and exclusive, the user can pick only from the listed
 * strings.
 */
using System.ComponentModel;

namespace TelbeRen.ValiFrame.Base
{
	public class VFParameterTypeConverter: StringConverter
	{
		private IVFParameter m_Parameter;
		

		public VFParameterTypeConverter(IVFParameter obj)
		{
			m_Parameter = obj;
		}


		public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
		{
			return true;
		}


		public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
		{
			return new StandardValuesCollection( m_Parameter.AllowedValues );			
		}


		public override bool GetStandardValuesExclusive(ITypeDescriptorContext context)
		{			
			return true;
		}

	
	}
}
