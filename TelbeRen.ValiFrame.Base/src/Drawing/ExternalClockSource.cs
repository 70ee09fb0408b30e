
/*
 * Loads the external clock-source drawing under the root and offers its true and inverted clock
 * outputs as one differential pair, built anew on each read.
 */
namespace TelbeRen.ValiFrame.Base.Drawing
{
    public class ExternalClockSource : VFDrawingInstrument, IDescribable
    {
        public ExternalClockSource(string root)
            : base(@"Instruments\Photographic\ExternalClockSource.vfi", root)
        {
        }

        public SmaDifferentialPair ClkOutput
        {
            get { return new SmaDifferentialPair(GetPointFromName("CLK OUT"), GetPointFromName("CLK OUT Inverted")); }
        }

        public string Description
        {
            get { return "External 100 MHz Clock Source"; }
        }
    }
}
