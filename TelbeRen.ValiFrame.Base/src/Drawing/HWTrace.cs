namespace TelbeRen.ValiFrame.Base.Drawing
{    
    /// <summary>
    /// Represents the Hardware Trace. This device is used to 
    /// reroute a MUT connection from one DUT to another.
    /// </summary>
	public class HWTrace : VFDrawingInstrument, IDescribable
    {
        public HWTrace(string root) : base(@"Instruments\HWTrace.vfi", root)
        {
        }

        /// <summary>
        /// Pairs are built on each access, from names that must exist in HWTrace.vfi.
        /// </summary>
        public SmaDifferentialPair Rx => new SmaDifferentialPair(GetPointFromName("Rx+"), GetPointFromName("Rx-"));

        public SmaDifferentialPair Tx => new SmaDifferentialPair(GetPointFromName("Tx+"), GetPointFromName("Tx-"));

        public string Description => "HW Trace";
    }
}
