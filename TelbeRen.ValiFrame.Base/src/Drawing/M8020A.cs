/*
 * Represents the BERT drawing and picks one of two .vfi files depending on whether a mux module is
 * used. Connection instructions are attached only when it is. Data channel selection is handed to
 * ChannelConfigurationM8020A, which the constructor creates after the base class has loaded the
 * drawing, so the channel lookups find points on this instance. The other properties look
 * connectors up by name, and the IM8000 AWG members throw NotSupportedException.
 */
using System.Collections.Generic;
using System;

namespace TelbeRen.ValiFrame.Base.Drawing
{
    public class M8020A : VFDrawingInstrument, IDescribable, IM8000
    {
        private ChannelConfigurationM8020A m_ChannelConfiguration;

        private static string GetFileName(bool useMuxModule)
        {
            if (useMuxModule)
            {
                return @"Instruments\Photographic\M8062A.vfi";
            }
            return @"Instruments\Photographic\M8000.vfi";
        }

        private static string GetConnectionInstructions(bool useMuxModule)
        {
            if (useMuxModule) { return @"- Connect the M8041A to the M8062A as described after pressing the 32G BERT Configuration Button left to the Parameters bar in the M8070 Software Interface ."; }
            // Without a mux module the instructions are an empty string, not null.
            return "";
        }

        /// <summary>
        /// Does nothing; this class places no elements itself.
        /// </summary>
        public void PlaceElements()
        {
        }

        /// <summary>
        /// Wraps each single identifier in a one-element list. A null identifier is filtered out
        /// later, which leaves that list empty and makes SelectedDataOutput or SelectedDataInput
        /// throw.
        /// </summary>
        public M8020A(string root, string dataOutChannel, string dataInChannel, bool useMuxModule = false) 
            : this(root, new List<string>() { dataOutChannel }, new List<string>() { dataInChannel }, useMuxModule)
        {}

        public M8020A(string root, IEnumerable<string> dataOutChannels, IEnumerable<string> dataInChannels, bool useMuxModule = false)
            : base(GetFileName(useMuxModule), root)
        {
            m_ChannelConfiguration = new ChannelConfigurationM8020A(this, dataOutChannels, dataInChannels);
            ConnectionInstructions = GetConnectionInstructions(useMuxModule);
        }

        public SmaDifferentialPair SelectedDataOutput { get { return m_ChannelConfiguration.DataOutput; } }
        public IEnumerable<SmaDifferentialPair> SelectedDataOutputs { get { return m_ChannelConfiguration.DataOutputs; } }

        public SmaDifferentialPair SelectedDataInput { get { return m_ChannelConfiguration.DataInput; } }
        public IEnumerable<SmaDifferentialPair> SelectedDataInputs { get { return m_ChannelConfiguration.DataInputs; } }

        public IEnumerable<VFConnectionPoint> UnselectedDataOutputs { get { return m_ChannelConfiguration.UnselectedDataOutputs; } }

        public VFConnectionPoint SysInA { get { return GetPointFromName(@"SYS IN A"); } }
        public VFConnectionPoint SysInB { get { return GetPointFromName(@"SYS IN B"); } }

        /// <summary>
        /// Returns the trigger outputs as a pair built anew on each read, with the true output as
        /// the positive half and the inverted output as the negative half.
        /// </summary>
        public SmaDifferentialPair TriggerOutputs { get { return new SmaDifferentialPair( GetPointFromName(@"TRIG OUT"), GetPointFromName(@"TRIG Inverted OUT")); } }

        public VFConnectionPoint RefClkInput { get { return GetPointFromName(@"REF CLK IN"); } }
        public VFConnectionPoint RefClkOutput { get { return GetPointFromName(@"REF CLK OUT"); } }
        public VFConnectionPoint CtrlAOutput { get { return GetPointFromName(@"CTRL OUT A"); } }
        public VFConnectionPoint CtrlBOutput { get { return GetPointFromName(@"CTRL OUT B"); } }

        /// <summary>
        /// Falls back to a new empty point when the loaded drawing has no such connector. This and
        /// the two properties below therefore never return null.
        /// </summary>
        public VFConnectionPoint ElectricalIdleIn { get { return GetPointFromName(@"EL IDLE IN") ?? new VFConnectionPoint(); } }

        public VFConnectionPoint DifferentialModeInterferenceIn
        {
            get { return GetPointFromName(@"DMI IN") ?? new VFConnectionPoint(); }
        }
        public VFConnectionPoint CommonModeInterferenceIn { get { return GetPointFromName(@"CMI IN") ?? new VFConnectionPoint(); } }

        public string Description
        {
            get { return "M8020A"; }
        }

        public string ConnectionInstructions { get; private set; }

        /// <summary>
        /// IM8000 requires this member, but here every read throws NotSupportedException.
        /// </summary>
        public SmaDifferentialPair FirstCoupledChannel
        {
            get { throw new NotSupportedException(); }
        }

        public SmaDifferentialPair FirstChannel
        {
            get { throw new NotSupportedException(); }
        }

        public SmaDifferentialPair GetAwgChannel(string identifier)
        {
            throw new NotSupportedException();
        }

        public Tuple<SmaDifferentialPair, SmaDifferentialPair> GetCoupledAwgChannel(string identifier)
        {
            throw new NotSupportedException();
        }
    }
}
