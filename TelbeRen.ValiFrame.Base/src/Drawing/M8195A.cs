/*
 * Wraps an instrument drawing whose channel wiring is held by a ChannelConfigurationM8195A, built
 * from the selected channels and the coupled channel pairs. Each lookup asks that configuration to
 * turn an identifier into positive and negative connector names. It then picks the pair whose
 * point names end with those names.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TelbeRen.ValiFrame.Base.Serialization;

namespace TelbeRen.ValiFrame.Base.Drawing
{
    public class M8195A : VFDrawingInstrument, IDescribable
    {
        /// <summary>
        /// Set only in the constructor, and every channel property and lookup reads through it.
        /// </summary>
        private ChannelConfigurationM8195A m_ChannelConfiguration;

        public string Description => "M8195A";

        public M8195A(string root, IEnumerable<string> channels, IEnumerable<SerializableTuple<string,string>> coupledChannels) : base(@"Instruments\Photographic\M8195A.vfi", root)
        {
            m_ChannelConfiguration = new ChannelConfigurationM8195A(this, channels, coupledChannels);
        }

        public SmaDifferentialPair FirstCoupledChannel => m_ChannelConfiguration.FirstCoupledChannel;

        public SmaDifferentialPair FirstChannel => m_ChannelConfiguration.FirstChannel;

        public IEnumerable<VFConnectionPoint> UnselectedDataOutputs => m_ChannelConfiguration.UnselectedAwgOutputs;

        /// <summary>
        /// Returns the first pair in Channels, in its order, whose positive and negative point
        /// names end with the mapped names. First throws InvalidOperationException when no pair
        /// matches.
        /// </summary>
        public SmaDifferentialPair GetChannel(string identifier)
        {
            string channelPositive, channelNegative;
            m_ChannelConfiguration.GetConnector(identifier, out channelPositive, out channelNegative);
            return m_ChannelConfiguration.Channels
                .Where(_channel => _channel.Positive.Name.EndsWith(channelPositive) 
                                && _channel.Negative.Name.EndsWith(channelNegative))
                .First();
        }


        /// <summary>
        /// Maps one identifier to two connector name pairs and resolves each against
        /// CoupledChannels with the same suffix match, returning them in that order. A missing
        /// match throws from First.
        /// </summary>
        public Tuple<SmaDifferentialPair, SmaDifferentialPair> GetCoupledChannel(string identifier)
        {
            string firstChannelPositive, firstChannelNegative, secondChannelPositive, secondChannelNegative;
            m_ChannelConfiguration.GetCoupledAwgConnector(identifier, out firstChannelPositive, out firstChannelNegative, 
                                                                      out secondChannelPositive, out secondChannelNegative);

            SmaDifferentialPair firstChannel = m_ChannelConfiguration.CoupledChannels
                .Where(_channel => _channel.Positive.Name.EndsWith(firstChannelPositive)
                                && _channel.Negative.Name.EndsWith(firstChannelNegative))
                .First();

            SmaDifferentialPair secondChannel = m_ChannelConfiguration.CoupledChannels
                .Where(_channel => _channel.Positive.Name.EndsWith(secondChannelPositive)
                                && _channel.Negative.Name.EndsWith(secondChannelNegative))
                .First();
            return new Tuple<SmaDifferentialPair, SmaDifferentialPair>(firstChannel, secondChannel);
        }
    }
}
