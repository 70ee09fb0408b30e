namespace TelbeRen.ValiFrame.Base.Drawing
{
    /// <summary>
    /// Represents the M8048A-002 test fixture. This device is used to make
    /// multi-channel PCIe evaluations. The "002" is the second board out of two
    /// as it provides access to bitlanes 14,4 pairs, 16,1 pairs, 24,4 pairs, and 34,4 pairs
    /// </summary>
    public class M8048A2 : VFDrawingInstrument, IDescribable
    {
        public M8048A2(string root) : base(@"Instruments\Photographic\M8048A_002.vfi", root)
        {
        }
       
        /// <summary>
        /// Front and Back pairs for one lane differ only by the "Back " prefix in the image file's
        /// point names.
        /// </summary>
        public SmaDifferentialPair Trace_14_4_Front => new SmaDifferentialPair(GetPointFromName("14,4 D+"), GetPointFromName("14,4 D-"));
        public SmaDifferentialPair Trace_14_4_Back => new SmaDifferentialPair(GetPointFromName("Back 14,4 D+"), GetPointFromName("Back 14,4 D-"));
        public SmaDifferentialPair Trace_16_1_Front => new SmaDifferentialPair(GetPointFromName("16,1 D+"), GetPointFromName("16,1 D-"));
        public SmaDifferentialPair Trace_16_1_Back => new SmaDifferentialPair(GetPointFromName("Back 16,1 D+"), GetPointFromName("Back 16,1 D-"));

        public SmaDifferentialPair Trace_24_4_Front => new SmaDifferentialPair(GetPointFromName("24,4 D+"), GetPointFromName("24,4 D-"));
        public SmaDifferentialPair Trace_24_4_Back => new SmaDifferentialPair(GetPointFromName("Back 24,4 D+"), GetPointFromName("Back 24,4 D-"));
        public SmaDifferentialPair Trace_34_4_Front => new SmaDifferentialPair(GetPointFromName("34,4 D+"), GetPointFromName("34,4 D-"));
        public SmaDifferentialPair Trace_34_4_Back => new SmaDifferentialPair(GetPointFromName("Back 34,4 D+"), GetPointFromName("Back 34,4 D-"));
        /// <summary>
        /// Shares the output point names with M8048A1.
        /// </summary>
        public SmaDifferentialPair Back_RightSide => new SmaDifferentialPair(GetPointFromName("D+ Out"), GetPointFromName("D- Out"));

        public string Description => "M8048A-002";  
    }
}
