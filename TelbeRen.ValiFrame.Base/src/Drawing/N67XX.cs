/*
 * Power supply drawing loaded from a fixed vfi path, whose output properties look up named points
 * on each call.
 */
namespace TelbeRen.ValiFrame.Base.Drawing
{
	public class N67XX : PowerSupply
	{
		public N67XX(string root)
			: base(@"Instruments\Photographic\N67XX.vfi", root)
		{
		}

		public override string Description
		{
			get
			{
				return "N67XX Modular Power System Mainframe";
			}
		}

		public override VFConnectionPoint[] DifferentialPowerOutput
		{
			get
			{
				// Builds a new array on each call, with the positive point first.
				return new VFConnectionPoint[] {GetPointFromName("PowerOut+"), GetPointFromName("PowerOut-")};
			}
		}

		public override VFConnectionPoint PowerOutput
		{
			get
			{
				return GetPointFromName("PowerOut");
			}
		}
	}
}
