
/*
 * Loads the transition time converter drawing under the root and exposes its input and output
 * connectors by name. Its description is the base instrument's Name rather than a fixed text.
 */
namespace TelbeRen.ValiFrame.Base.Drawing
{
    public class TransitionTimeConverter : VFDrawingInstrument, IDescribable
    {
        public TransitionTimeConverter(string root) : base(@"Instruments\Photographic\TTC150.vfi", root)
        {

        }

        public VFConnectionPoint Input
        {
            get { return GetPointFromName("IN"); }
        }

        public VFConnectionPoint Output
        {
            get { return GetPointFromName("OUT"); }
        }


        public string Description
        {
            get { return Name; }
        }
    }
}
