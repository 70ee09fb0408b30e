
/*
 * Loads the bias-tee drawing from a .vfi path under the given root. It exposes the RF, DC and
 * combined RF+DC connectors, and each one is looked up by name every time its property is read.
 */
namespace TelbeRen.ValiFrame.Base.Drawing
{
    public class BiasTee : VFDrawingInstrument, IDescribable
    {
        public BiasTee(string root)
            : base(@"Instruments\Photographic\ZFBT-4R2G+.vfi", root)
        {
        }
        
        public VFConnectionPoint RfInput
        {
            get { return GetPointFromName("RF"); }
        }
        public VFConnectionPoint DcInput
        {
            get { return GetPointFromName("DC"); }
        }
        public VFConnectionPoint Output
        {
            get { return GetPointFromName("RF+DC"); }
        }
        public string Description
        {
            get { return "Bias Tee"; }
        }
    }
}
