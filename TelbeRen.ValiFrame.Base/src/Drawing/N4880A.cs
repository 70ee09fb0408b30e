
/*
 * Loads the clock-multiplier drawing under the root. It exposes the true and inverted reference
 * clock inputs as one pair, built anew on each read, and the single clock output.
 */
namespace TelbeRen.ValiFrame.Base.Drawing
{
    public class N4880A : VFDrawingInstrument, IDescribable
    {
        public N4880A(string root)
            : base(@"Instruments\Photographic\N4880A.vfi", root)
        {
        }

        public SmaDifferentialPair ClkInput
        {
            get { return new SmaDifferentialPair(GetPointFromName("REFERENCE CLOCK IN"), GetPointFromName("REFERENCE CLOCK Inverted IN")); }
        }

        public VFConnectionPoint ClkOutput
        {
            get { return GetPointFromName("CLOCK OUT"); }
        }

        public string Description
        {
            get { return "N4880A Clock Multiplier"; }
        }
    }
}
