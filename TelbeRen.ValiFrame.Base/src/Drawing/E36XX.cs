/*
 * Power supply drawing built from a fixed vfi path, whose output properties look up named
 * connection points on each call.
 */
namespace TelbeRen.ValiFrame.Base.Drawing
{
	public class E36XX : PowerSupply
	{
		public E36XX(string root)
			: base(@"Instruments\Photographic\E3632A.vfi", root)
		{
		}

		public override string Description
		{
			get
			{
				return "E36XX Power Supply";
			}
		}

		public override VFConnectionPoint[] DifferentialPowerOutput
		{
			get
			{
				// Builds a new array on each call, with the positive point first and the negative
				// point second.
				return new VFConnectionPoint[] {GetPointFromName("OUT+"), GetPointFromName("OUT-")};
			}
		}

		public override VFConnectionPoint PowerOutput
		{
			get
			{
				return GetPointFromName("SingleOUT");
			}
		}

	}
}
