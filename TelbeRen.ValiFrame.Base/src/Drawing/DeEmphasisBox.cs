/*
 * Loads the de-emphasis converter drawing from a .vfi under the root. It exposes the data and
 * clock inputs and the true and inverted data outputs, each looked up by connector name when read.
 */
using System;

namespace TelbeRen.ValiFrame.Base.Drawing
{
    public class DeEmphasisBox : VFDrawingInstrument, IDescribable
    {
        public DeEmphasisBox(string root)
            : base(@"Instruments\Photographic\N4916B.vfi", root)
        {
        }
        
        public VFConnectionPoint DataInput
        {
            get { return GetPointFromName("DE-EMPHASIS DATA IN"); }
        }
        public VFConnectionPoint ClkInput
        {
            get { return GetPointFromName("DE-EMPHASIS CLK IN"); }
        }
        public VFConnectionPoint DataOutputPos
        {
            get { return GetPointFromName("DE-EMPHASIS DATA OUT"); }
        }
        /// <summary>
        /// This is the negative half that goes with DataOutputPos.
        /// </summary>
        public VFConnectionPoint DataOutputNeg
        {
            get { return GetPointFromName("DE-EMPHASIS DATA Inverted OUT"); }
        }

        public string Description
        {
            get { return "N4916 De-Emphasis Signal Converter"; }
        }
    }
}
