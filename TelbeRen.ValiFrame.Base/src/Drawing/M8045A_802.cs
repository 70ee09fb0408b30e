/*
 * Loads a coupler drawing from an instrument file under the given root and exposes its input,
 * output and secondary input points by connector name.
 */
namespace TelbeRen.ValiFrame.Base.Drawing
{
    public class M8045A_802 : VFDrawingInstrument, IDescribable
    {
        public M8045A_802(string root) : base(@"Instruments\Photographic\M8045A_802.vfi", root)
        {
        }

        public VFConnectionPoint Input => GetPointFromName("In+");

        public VFConnectionPoint Output => GetPointFromName("Out+");

        public VFConnectionPoint SecondaryInput => GetPointFromName("Sec_In");

        public string Description => "Unidirectional Coupler";
    }
}
