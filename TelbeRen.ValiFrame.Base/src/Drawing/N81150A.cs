
/*
 * Loads the pulse generator drawing under the root and presents its two outputs as one
 * differential pair. "Out 1" is the positive half and "Out 2" is the negative half.
 */
namespace TelbeRen.ValiFrame.Base.Drawing
{
    public class N81150A : VFDrawingInstrument, IDescribable
    {
        public N81150A(string root)
            : base(@"Instruments\Photographic\81150A.vfi", root)
        {
        }

        public SmaDifferentialPair DataOutputs
        {
            get { return new SmaDifferentialPair(GetPointFromName("Out 1"), GetPointFromName("Out 2")); }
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
            get { return "N81150A Pulse Function Arbitrary Generator"; }
        }
    }
}
