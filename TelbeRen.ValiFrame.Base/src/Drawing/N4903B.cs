
/*
 * Loads the N4903B drawing under the root and exposes its data, auxiliary data, clock, trigger and
 * P1/P2 connectors as single points. Differential signals come as separate Pos and Neg properties
 * rather than as pairs. Each property looks its connector up by name on every read, so it reflects
 * whatever the drawing holds at that moment.
 */
namespace TelbeRen.ValiFrame.Base.Drawing
{
    public class N4903B : VFDrawingInstrument, IDescribable
    {
        public N4903B(string root)
            : base(@"Instruments\Photographic\N4903B.vfi", root)
        {
        }

        public VFConnectionPoint DataOutPos
        {
            get { return GetPointFromName("DATA OUT"); }
        }
        public VFConnectionPoint DataOutNeg
        {
            get { return GetPointFromName("DATA Inverted OUT"); }
        }
        public VFConnectionPoint AuxDataOutPos
        {
            get { return GetPointFromName("AUX DATA OUT"); }
        }
        public VFConnectionPoint AuxDataOutNeg
        {
            get { return GetPointFromName("AUX DATA Inverted OUT"); }
        }
        public VFConnectionPoint DataInPos
        {
            get { return GetPointFromName("DATA IN"); }
        }
        public VFConnectionPoint DataInNeg
        {
            get { return GetPointFromName("DATA Inverted IN"); }
        }
        public VFConnectionPoint ClkOutPos
        {
            get { return GetPointFromName("CLK OUT"); }
        }
        public VFConnectionPoint ClkOutNeg
        {
            get { return GetPointFromName("CLK Inverted OUT"); }
        }
        public VFConnectionPoint ClkIn
        {
            get { return GetPointFromName("CLK IN"); }
        }
        /// <summary>
        /// This clock input is separate from ClkIn and is resolved from its own connector name.
        /// </summary>
        public VFConnectionPoint ErrorDetectorClkIn
        {
            get { return GetPointFromName("ERROR DETECTOR CLK IN"); }
        }
        public VFConnectionPoint AuxClkOut
        {
            get { return GetPointFromName("AUX CLK OUT"); }
        }
        public VFConnectionPoint AuxIn
        {
            get { return GetPointFromName("AUX IN"); }
        }
        /// <summary>
        /// As the connector name shows, the trigger output shares its connector with the reference
        /// clock output.
        /// </summary>
        public VFConnectionPoint TriggerOutPos
        {
            get { return GetPointFromName("TRIGGER/REF CLK OUT"); }
        }

        public VFConnectionPoint TriggerOutNeg
        {
            get { return GetPointFromName("TRIGGER/REF CLK Inverted OUT"); }
        }

        public VFConnectionPoint P1Pos
        {
            get { return GetPointFromName("P1"); }
        }
        /// <summary>
        /// Unlike the other inverted names, the P1 and P2 inverted connectors put "Inverted" first.
        /// Any renaming of connectors must keep that order.
        /// </summary>
        public VFConnectionPoint P1Neg
        {
            get { return GetPointFromName("Inverted P1"); }
        }
        public VFConnectionPoint P2Pos
        {
            get { return GetPointFromName("P2"); }
        }
        public VFConnectionPoint P2Neg
        {
            get { return GetPointFromName("Inverted P2"); }
        }

        public string Description
        {
            get { return "N4903B"; }
        }
    }
}
