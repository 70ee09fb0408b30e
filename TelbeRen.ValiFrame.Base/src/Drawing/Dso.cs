/*
 * Represents an oscilloscope drawing loaded from a vfi file; its channel inputs are resolved by
 * name through a two-entry channel configuration chosen from the connection type. Entry 0 backs
 * DataInputs and its description. Entry 1 is read only for the dual-pair connection, and the
 * members that need it throw NotSupportedException for any other connection. Members are virtual
 * so that a subclass built through the protected parameterless constructor, which leaves both
 * fields unset, can supply its own inputs.
 */
using System;

namespace TelbeRen.ValiFrame.Base.Drawing
{
    public class Dso : VFDrawingInstrument, ISmaDataReceiver, IDescribable
    {
        private DsoDiffConnectionE m_Connection;
        private IDsoChannelConfig[] m_ChannelConfig;

        public Dso(DsoDiffConnectionE connection, string root, string vfiFilePath = @"Instruments\Photographic\DSAZ634A.vfi")
            :base(vfiFilePath, root)
        {
            m_Connection = connection;
            m_ChannelConfig = DsoChannelConfigFactory.Create(connection);
        }

        //workaround for DsoWithDifferentialProbe
        protected Dso() { }

        public virtual SmaDifferentialPair DataInputs => new SmaDifferentialPair(
                                             GetPointFromName(m_ChannelConfig[0].FirstInput),
                                             GetPointFromName(m_ChannelConfig[0].SecondInput)); 

        public virtual SmaDifferentialPair[] AllDataInputs
        {
            get
            {
                // Only the dual-pair connection fills the second config entry with real channels;
                // for every other connection it holds the "None" placeholder.
                if(m_Connection != DsoDiffConnectionE.Ch1_Ch3ANDCh2_Ch4)
                {
                    throw new NotSupportedException("Tried to get all DSO channels with connection <" + m_Connection + ">");
                }
                return new SmaDifferentialPair[] 
                {
                    new SmaDifferentialPair(GetPointFromName(m_ChannelConfig[0].FirstInput), GetPointFromName(m_ChannelConfig[0].SecondInput)),
                    new SmaDifferentialPair(GetPointFromName(m_ChannelConfig[1].FirstInput), GetPointFromName(m_ChannelConfig[1].SecondInput))
                };
            }
        }

        public virtual VFConnectionPoint AuxTrigger => GetPointFromName("Aux Trig");

        /// <summary>
        /// Each access returns a fresh empty connection point, and the matching description is
        /// empty.
        /// </summary>
        public virtual VFConnectionPoint TerminationConnector => new VFConnectionPoint();

        public virtual string TerminationConnectorDescription => "";

        public virtual VFConnectionPoint SecondaryTerminationConnector => new VFConnectionPoint();

        public string Description => "oscilloscope";

        /// <summary>
        /// For Ch1_Ch3 this yields "oscilloscope channels 1 and 3".
        /// </summary>
        public virtual string DataInputsDescription => Description + " channels " + m_ChannelConfig[0].FirstInput + " and " + m_ChannelConfig[0].SecondInput;

        public virtual string SecondaryDataInputsDescription
        {
            get
            {
                if (m_Connection != DsoDiffConnectionE.Ch1_Ch3ANDCh2_Ch4)
                {
                    throw new NotSupportedException("Tried to get secondary data inputs with connection <" + m_Connection + ">");
                }
                return Description + " channels " + m_ChannelConfig[1].FirstInput + " and " + m_ChannelConfig[1].SecondInput;
            }
        }

        public string AuxTriggerDescription => Description + " Aux Trigger Input";
    }
}
