/*
 * Composes a differential probe drawing from two loaded parts, an amplifier and a probe head,
 * chosen by the ProbeHeadE value. The constructor adds both as child objects and hangs the head
 * directly below the amplifier, with the head's "Out" point aligned under the amplifier's "In"
 * point. The inputs and the termination connector are read from the head and the output from the
 * amplifier. FinalSize reports the stacked size of the two parts.
 */
using System;
using System.Drawing;

namespace TelbeRen.ValiFrame.Base.Drawing
{
    public class DsoDifferentialProbe : VFDrawingInstrument, ISmaDataReceiver
    {
        private VFDrawingInstrument m_ProbeAmplifier;
        private VFDrawingInstrument m_ProbeHead;
        /// <summary>
        /// InitializeProbeHeadAndAmplifier overwrites this with the enum's name, so descriptions
        /// show, for example, "N5444A".
        /// </summary>
        string m_ProbeHeadName = "N5380";

        public DsoDifferentialProbe(ProbeHeadE probeHead, string root) : base("DifferentialProbe")
        {
            // This must run before the adds below, because both part fields are null until it
            // does. An unsupported head throws NotImplementedException here.
            InitializeProbeHeadAndAmplifier(probeHead, root);
            m_DrawingObjects.Add(m_ProbeAmplifier);
            m_DrawingObjects.Add(m_ProbeHead);
            // X is the amplifier's final In X minus the head's local Out X. For example, 120 − 30
            // = 90, which puts Out at 120. Y is the amplifier's bottom edge.
            m_ProbeHead.SetLocation(
                m_ProbeAmplifier.GetPointFromName("In").FinalLocation.X - m_ProbeHead.GetPointFromName("Out").Location.X,
                m_ProbeAmplifier.FinalBounds.Bottom);

        }

        private void InitializeProbeHeadAndAmplifier(ProbeHeadE probeHead, string root)
        {
            m_ProbeHeadName = probeHead.ToString();
            switch (probeHead)
            {
                case ProbeHeadE.N5380A:
                    m_ProbeAmplifier = new VFDrawingInstrument(@"Instruments\Photographic\1169AOut.vfi", root);
                    m_ProbeHead = new VFDrawingInstrument(@"Instruments\Photographic\DifferentialProbe.vfi", root);
                    break;
                case ProbeHeadE.N5444A:
                    m_ProbeAmplifier = new VFDrawingInstrument(@"Instruments\Photographic\N2803A.vfi", root);
                    m_ProbeHead = new VFDrawingInstrument(@"Instruments\Photographic\N5444A.vfi", root);
                    break;
                default:
                    throw new NotImplementedException(probeHead.ToString());
            }
        }

        public override SizeF FinalSize
        {
            get
            {
                // Keeps the base value's other fields but takes the width from the head alone and
                // the height as the amplifier's height plus the head's.
                SizeF size = base.FinalSize;
                size.Width = m_ProbeHead.FinalSize.Width;
                size.Height = m_ProbeAmplifier.FinalSize.Height + m_ProbeHead.FinalSize.Height;                
                return size;
            }
        }

        public SmaDifferentialPair DataInputs => new SmaDifferentialPair(
                                             m_ProbeHead.GetPointFromName("In"), m_ProbeHead.GetPointFromName("Inverted In"));

        public string DataInputsDescription => "Data Inputs of the " + m_ProbeHeadName + " Probe";

        public VFConnectionPoint TerminationConnector => m_ProbeHead.GetPointFromName("In2");

        public string TerminationConnectorDescription => "Termination Connector";

        public VFConnectionPoint DataOutput => m_ProbeAmplifier.GetPointFromName("Out");
    }
}
