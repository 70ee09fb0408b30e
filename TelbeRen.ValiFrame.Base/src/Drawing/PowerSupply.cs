/*
 * Abstract base for power supplies. Subclasses pass a vfi path to the base constructor and supply
 * the description and output points.
 */
namespace TelbeRen.ValiFrame.Base.Drawing
{
	public abstract class PowerSupply : VFDrawingInstrument, IDifferentialPowerSource, ISinglePowerSource, IDescribable
	{
		public abstract string Description
		{
			get;
		}

		public abstract VFConnectionPoint[] DifferentialPowerOutput
		{
			get;
		}

		public abstract VFConnectionPoint PowerOutput
		{
			get;
		}

		public PowerSupply(string xml, string root)
			: base(xml, root)
		{
		}
	}
}
