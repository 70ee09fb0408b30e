/*
 * Instrument drawing loaded from a fixed vfi path, whose Rx and Tx properties pair the named plus
 * and minus points.
 */
namespace TelbeRen.ValiFrame.Base.Drawing
{
	public class M8049A : VFDrawingInstrument, IDescribable
	{
		public SmaDifferentialPair Rx
		{
			get
			{
				// Builds a new pair on each call.
				return new SmaDifferentialPair(GetPointFromName("Rx+"), GetPointFromName("Rx-"));
			}
		}

		public SmaDifferentialPair Tx
		{
			get
			{
				return new SmaDifferentialPair(GetPointFromName("Tx+"), GetPointFromName("Tx-"));
			}
		}

		public string Description
		{
			get
			{
				return "M8049A";
			}
		}

		public M8049A(string root)
			: base(@"Instruments\M8049A.vfi", root)
		{
		}
	}
}
