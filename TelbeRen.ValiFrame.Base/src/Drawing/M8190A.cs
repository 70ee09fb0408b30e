/*
 * Loads an instrument drawing from a file under the given root. DataDirectOut builds a new pair
 * from the channel 1 direct and inverted outputs on each read.
 */
namespace TelbeRen.ValiFrame.Base.Drawing
{
    public class M8190A : VFDrawingInstrument, IDescribable
    {
        public string Description => "M8190A";

        public M8190A(string root) : base(@"Instruments\Photographic\M8190A.vfi", root)
        {
        }

        public SmaDifferentialPair DataDirectOut
        {
            get => new SmaDifferentialPair
                (GetPointFromName("CHANNEL1 Direct OUT"),
                 GetPointFromName("CHANNEL1 Direct Inverted OUT"));
        }
    }
}
