/*
 * Builds an oscilloscope with one or two differential probes drawn on top of its inputs. The
 * constructor maps the *_Diff connection to a plain channel pair, creates an inner Dso for it and
 * adds one probe scaled to the scope's height, plus a second probe for the AND connections. Each
 * probe is then placed over the positive or negative input. The protected base constructor is
 * used, so the inherited channel fields stay unset, and every virtual member Dso declares is
 * overridden to delegate to the inner Dso or to the probes.
 */
using System;
using System.Drawing;

namespace TelbeRen.ValiFrame.Base.Drawing
{
    public class DsoWithDifferentialProbe : Dso
    {
        private Dso m_Dso;
        private DsoDifferentialProbe m_DifferentialProbe1;
        private DsoDifferentialProbe m_DifferentialProbe2;

        public DsoWithDifferentialProbe(DsoDiffConnectionE connection, ProbeHeadE probeHead, string root, string vfiFilePath = @"Instruments\Photographic\DSAZ634A.vfi")
        {
            DsoDiffConnectionE internalConnection;
            // Single-probe and AND variants share a channel pair; for example, Ch3_Diff and
            // Ch1_ANDCh3Diff both give Ch1_Ch3. Any value that is not a *_Diff connection throws.
            switch(connection)
            {
                case DsoDiffConnectionE.Ch1_Diff:
                case DsoDiffConnectionE.Ch3_Diff:
                case DsoDiffConnectionE.Ch1_ANDCh3Diff:
                    internalConnection = DsoDiffConnectionE.Ch1_Ch3;
                    break;
                case DsoDiffConnectionE.Ch1_ANDCh2Diff:
                    internalConnection = DsoDiffConnectionE.Ch1_Ch2;
                    break;
                case DsoDiffConnectionE.Ch2_Diff:
                case DsoDiffConnectionE.Ch4_Diff:
                case DsoDiffConnectionE.Ch2_ANDCh4Diff:
                    internalConnection = DsoDiffConnectionE.Ch2_Ch4;
                    break;
                default:
                    throw new NotSupportedException();
            }
            // The inner Dso must exist before AddNewProbe runs, because AddNewProbe reads its
            // Zindex and height.
            m_Dso = new Dso(internalConnection, root, vfiFilePath);
            m_DrawingObjects.Add(m_Dso);

            // Probe 1 always exists. Probe 2 exists only for the "AND" connections; for
            // single-probe setups only SecondaryDataInputsDescription throws, while AllDataInputs
            // gives one pair and SecondaryTerminationConnector gives null.
            AddNewProbe(ref m_DifferentialProbe1, probeHead, root);

            // Ch3 and Ch4 put the single probe on the negative input, and Ch1 and Ch2 put it on
            // the positive input. The AND connections put probe 1 on the positive input and probe
            // 2 on the negative.
            if ((connection == DsoDiffConnectionE.Ch3_Diff) || (connection == DsoDiffConnectionE.Ch4_Diff))
            {
                SetProbeOnNegative(m_DifferentialProbe1);
            }
            else
            {
                if ((connection == DsoDiffConnectionE.Ch1_Diff) || (connection == DsoDiffConnectionE.Ch2_Diff))
                {                    
                    SetProbeOnPositive(m_DifferentialProbe1);
                }
                else
                {
                    if ((connection == DsoDiffConnectionE.Ch1_ANDCh3Diff) || (connection == DsoDiffConnectionE.Ch1_ANDCh2Diff) || (connection == DsoDiffConnectionE.Ch2_ANDCh4Diff))
                    {
                        AddNewProbe(ref m_DifferentialProbe2, probeHead, root);
                        SetProbeOnPositive(m_DifferentialProbe1);
                        SetProbeOnNegative(m_DifferentialProbe2);
                    }
                }
            }

            // The bounds use the inner Dso's width, and its height plus probe 1's scaled height;
            // probe 2 is not counted separately.
            SetBounds(new RectangleF(m_Dso.FinalLocation.X, m_Dso.FinalLocation.Y, m_Dso.FinalSize.Width, m_Dso.FinalSize.Height + m_DifferentialProbe1.FinalSize.Height));
        }

        /// <summary>
        /// The probe is passed by ref so that the new object is stored into the caller's field.
        /// </summary>
        private void AddNewProbe(ref DsoDifferentialProbe probe, ProbeHeadE probeHead, string root)
        {
            probe = new DsoDifferentialProbe(probeHead, root);
            m_DrawingObjects.Add(probe);
            probe.Zindex = m_Dso.Zindex + 1;

            // Scales the probe to two thirds of the scope's height. A scope 300 high gives 200, so
            // a probe 400 high is scaled by 0.5.
            float availableSpace = (2 * m_Dso.FinalSize.Height) / 3.0f;

            float resizeFactor = availableSpace / probe.FinalSize.Height;
            probe.Scale(resizeFactor);
        }

        private void SetProbeOnPositive(DsoDifferentialProbe probe)
        {
            // Centres the probe on the input in X, and moves it up by the DataOutput point's local
            // Location.Y.
            probe.SetLocation(
                m_Dso.DataInputs.Positive.FinalLocation.X - 0.5f * probe.FinalSize.Width,
                m_Dso.DataInputs.Positive.FinalLocation.Y - probe.DataOutput.Location.Y);
        }

        private void SetProbeOnNegative(DsoDifferentialProbe probe)
        {
            probe.SetLocation(
                m_Dso.DataInputs.Negative.FinalLocation.X - 0.5f * probe.FinalSize.Width,
                m_Dso.DataInputs.Negative.FinalLocation.Y - probe.DataOutput.Location.Y);
        }

        public override SmaDifferentialPair DataInputs => m_DifferentialProbe1.DataInputs;

        public override string SecondaryDataInputsDescription => m_DifferentialProbe2.DataInputsDescription;

        /// <summary>
        /// Returns only the first probe's inputs when there is only one probe.
        /// </summary>
        public override SmaDifferentialPair[] AllDataInputs => m_DifferentialProbe2 != null ? new SmaDifferentialPair[] { m_DifferentialProbe1.DataInputs, m_DifferentialProbe2.DataInputs } : new SmaDifferentialPair[] { m_DifferentialProbe1.DataInputs };

        public override VFConnectionPoint AuxTrigger => m_Dso.AuxTrigger;

        public override VFConnectionPoint TerminationConnector => m_DifferentialProbe1.TerminationConnector;

        public override string TerminationConnectorDescription => m_DifferentialProbe1.TerminationConnectorDescription;

        public override VFConnectionPoint SecondaryTerminationConnector => m_DifferentialProbe2 != null ? m_DifferentialProbe2.TerminationConnector : null; 

        public override string DataInputsDescription => m_DifferentialProbe1.DataInputsDescription;        
    }
}
