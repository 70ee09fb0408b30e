/*
 * Loads the calibration-channel drawing and exposes its named points as differential pairs. These
 * are the data and interference inputs for the short and long channels, plus the data output.
 */
namespace TelbeRen.ValiFrame.Base.Drawing
{
    /// <summary>
    /// Represents the N4915A calibration channels. 
    /// </summary>
    public class N4915A : VFDrawingInstrument, IDescribable
    {
        public N4915A(string root) : base(@"Instruments\Photographic\N4915A.vfi", root)
        {
        }

        /// <summary>
        /// Each access looks up both points by name and wraps them in a new pair, so these names
        /// must match the points defined in the vfi file.
        /// </summary>
        public SmaDifferentialPair ShortChannelDataIn => new SmaDifferentialPair(GetPointFromName("SHORT CAL CHANNEL DATA IN"), GetPointFromName("SHORT CAL CHANNEL DATA Inverted IN"));

        public SmaDifferentialPair ShortChannelInterferenceIn => new SmaDifferentialPair(GetPointFromName("SHORT CAL CHANNEL INTERF IN"), GetPointFromName("SHORT CAL CHANNEL INTERF Inverted IN"));
        public SmaDifferentialPair LongChannelDataIn => new SmaDifferentialPair(GetPointFromName("LONG CAL CHANNEL DATA IN"), GetPointFromName("LONG CAL CHANNEL DATA Inverted IN"));
        public SmaDifferentialPair LongChannelInterferenceIn => new SmaDifferentialPair(GetPointFromName("LONG CAL CHANNEL INTERF IN"), GetPointFromName("LONG CAL CHANNEL INTERF Inverted IN"));
        public SmaDifferentialPair Back_RightSide => new SmaDifferentialPair(GetPointFromName("DATA OUT"), GetPointFromName("DATA Inverted OUT"));

        public string Description => "N4915A PCI EXPRESS 3.0 Calibration Channels";     
    }
}
