/*
 * Generator drawing loaded from a fixed vfi path, exposing its Out 1 and Out 2 points as one
 * output pair.
 */
namespace TelbeRen.ValiFrame.Base.Drawing
{
	public class N81160A : VFDrawingInstrument, IDescribable
	{
		public N81160A(string root)
			: base(@"Instruments\Photographic\81160A.vfi", root)
		{
		}

		public SmaDifferentialPair DataOutputs
		{
			get
			{
				// Out 1 is the first point of the pair and Out 2 the second.
				return new SmaDifferentialPair(GetPointFromName("Out 1"), GetPointFromName("Out 2"));
			}
		}

		public string DataOutputsDescription
		{
			get
			{
				return "DATA OUT and DATA OUT BAR of " + Description;
			}
		}

		public string Description
		{
			get
			{
				return "81160A Pulse Function Arbitrary Generator";
			}
		}
	}
}
