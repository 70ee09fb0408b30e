namespace TelbeRen.ValiFrame.Base.Drawing
{
    /// <summary>
    /// Represents the M8048A-001 test fixture. This device is used to make
    /// multi-channel PCIe evaluations. The "001" is the first board out of two
    /// as it provides access to bitlanes 7,7 pairs, 9,4 pairs, 11,1 pairs, and 12,8 pairs
    /// </summary>
    public class M8048A1 : VFDrawingInstrument, IDescribable
    {
        public M8048A1(string root) : base(@"Instruments\Photographic\M8048A_001.vfi", root)
        {
        }

        /// <summary>
        /// Front and Back pairs for one lane differ only by the "Back " prefix in the image file's
        /// point names.
        /// </summary>
        public SmaDifferentialPair Trace_7_7_Front => new SmaDifferentialPair(GetPointFromName("7,7 D+"), GetPointFromName("7,7 D-"));
        public SmaDifferentialPair Trace_7_7_Back => new SmaDifferentialPair(GetPointFromName("Back 7,7 D+"), GetPointFromName("Back 7,7 D-"));
        public SmaDifferentialPair Trace_9_4_Front => new SmaDifferentialPair(GetPointFromName("9,4 D+"), GetPointFromName("9,4 D-"));
        public SmaDifferentialPair Trace_9_4_Back => new SmaDifferentialPair(GetPointFromName("Back 9,4 D+"), GetPointFromName("Back 9,4 D-"));

        public SmaDifferentialPair Trace_11_1_Front => new SmaDifferentialPair(GetPointFromName("11,1 D+"), GetPointFromName("11,1 D-"));
        public SmaDifferentialPair Trace_11_1_Back => new SmaDifferentialPair(GetPointFromName("Back 11,1 D+"), GetPointFromName("Back 11,1 D-"));
        public SmaDifferentialPair Trace_12_8_Front => new SmaDifferentialPair(GetPointFromName("12,8 D+"), GetPointFromName("12,8 D-"));
        public SmaDifferentialPair Trace_12_8_Back => new SmaDifferentialPair(GetPointFromName("Back 12,8 D+"), GetPointFromName("Back 12,8 D-"));
        /// <summary>
        /// Shares the point names "D+ Out"/"D- Out" with M8048A2, so both image files must use the
        /// same names.
        /// </summary>
        public SmaDifferentialPair Back_RightSide => new SmaDifferentialPair(GetPointFromName("D+ Out"), GetPointFromName("D- Out"));

        public string Description => "M8048A-001";     
    }
}
