/*
 * Resolves M8020A channel identifiers such as "M1.DataOut1" into differential pairs of connection
 * points on a given drawing. The constructor drops null identifiers and maps each remaining one
 * through GetConnectorNames to a positive and an inverted connector name. It then looks both names
 * up on the instrument. It keeps the selected outputs, the selected inputs and a fixed list of all
 * four channel outputs, and UnselectedDataOutputs subtracts the selection from that fixed list.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace TelbeRen.ValiFrame.Base.Drawing
{
    public class ChannelConfigurationM8020A
    {
        private M8020A m_M8020A;
        private List<SmaDifferentialPair> m_DataOutputs = new List<SmaDifferentialPair>();
        private List<SmaDifferentialPair> m_DataInputs = new List<SmaDifferentialPair>();
        private List<SmaDifferentialPair> m_AllDataOutputs = new List<SmaDifferentialPair>(); 

        /// <summary>
        /// Builds a new pair on each call, resolving the positive name first and the inverted name
        /// second.
        /// </summary>
        private static SmaDifferentialPair GetChannel(VFDrawingInstrument instrument, string identifier)
        {
            string positive;
            string negative;
            GetConnectorNames(identifier, out positive, out negative);

            return new SmaDifferentialPair(instrument.GetPointFromName(positive), instrument.GetPointFromName(negative));
        }

        /// <summary>
        /// Matches identifiers exactly, including case. M2.DataOut and M3.DataOut resolve to the
        /// same "DATA OUT" names, and so do their DataIn counterparts. Any other string, including
        /// an empty one, throws an ArgumentException that carries the identifier.
        /// </summary>
        private static void GetConnectorNames(string identifier, out string positive, out string negative)
        {
            switch (identifier)

            {
                case "M1.DataOut1":
                    positive = @"CHANNEL1 DATA OUT";
                    negative = @"CHANNEL1 DATA Inverted OUT";
                    break;

                case "M1.DataIn1":
                    positive = @"CHANNEL1 DATA IN";
                    negative = @"CHANNEL1 DATA Inverted IN";
                    break;

                case "M1.DataOut2":
                    positive = @"CHANNEL2 DATA OUT";
                    negative = @"CHANNEL2 DATA Inverted OUT";
                    break;

                case "M1.DataIn2":
                    positive = @"CHANNEL2 DATA IN";
                    negative = @"CHANNEL2 DATA Inverted IN";
                    break;

                case "M2.DataOut1":
                    positive = @"CHANNEL3 DATA OUT";
                    negative = @"CHANNEL3 DATA Inverted OUT";
                    break;

                case "M2.DataIn1":
                    positive = @"CHANNEL3 DATA IN";
                    negative = @"CHANNEL3 DATA Inverted IN";
                    break;

                case "M2.DataOut2":
                    positive = @"CHANNEL4 DATA OUT";
                    negative = @"CHANNEL4 DATA Inverted OUT";
                    break;

                case "M2.DataIn2":
                    positive = @"CHANNEL4 DATA IN";
                    negative = @"CHANNEL4 DATA Inverted IN";
                    break;

                case "M2.DataOut":
                    positive = @"DATA OUT";
                    negative = @"DATA Inverted OUT";
                    break;

                case "M2.DataIn":
                    positive = @"DATA IN";
                    negative = @"DATA Inverted IN";
                    break;

                case "M3.DataOut":
                    positive = @"DATA OUT";
                    negative = @"DATA Inverted OUT";
                    break;

                case "M3.DataIn":
                    positive = @"DATA IN";
                    negative = @"DATA Inverted IN";
                    break;

                default:
                    throw new ArgumentException(identifier);
            }
        }

        

        public ChannelConfigurationM8020A(M8020A m8020A, IEnumerable<string> dataOutChannels, IEnumerable<string> dataInChannels)
        {
            m_M8020A = m8020A;
            // Both filters are lazy and only run when FillChannelList enumerates the sequences
            // below.
            dataInChannels = dataInChannels.Where(identifier => identifier != null);
            dataOutChannels = dataOutChannels.Where(identifier => identifier != null);

            // An identifier unknown to GetConnectorNames throws here and aborts construction. A
            // duplicate identifier yields a duplicate pair.
            FillChannelList(m_DataOutputs, dataOutChannels);
            FillChannelList(m_DataInputs, dataInChannels);
            // Lists every channel output, whatever was selected, so that UnselectedDataOutputs has
            // a full set to subtract from.
            FillChannelList(m_AllDataOutputs, new List<string>() {@"M1.DataOut1", @"M1.DataOut2", @"M2.DataOut1", @"M2.DataOut2"});
        }

        public SmaDifferentialPair DataOutput
        {
            // Indexing an empty list throws ArgumentOutOfRangeException. This happens when every
            // output identifier given was null; DataInput behaves the same for inputs.
            get { return m_DataOutputs[0]; }
        }

        public SmaDifferentialPair DataInput
        {
            get { return m_DataInputs[0]; }
        }

        public IEnumerable<SmaDifferentialPair> DataOutputs
        {
            get { return m_DataOutputs; }
        }

        public IEnumerable<SmaDifferentialPair> DataInputs
        {
            get { return m_DataInputs; }
        }

        public IEnumerable<VFConnectionPoint> UnselectedDataOutputs
        {
            get
            {
                // Works on a copy so that m_AllDataOutputs stays intact between reads. Removal
                // matches through SmaDifferentialPair's Equals, and the two lists hold separately
                // built pairs, so the result depends on that comparison.
                var unselected = new List<SmaDifferentialPair>(m_AllDataOutputs);
                foreach (var selectedChannel in this.DataOutputs)
                {
                    unselected.Remove(selectedChannel);    
                }

                // Yields each remaining pair's positive point and then its negative point. Because
                // this is an iterator, the whole body runs again on every enumeration.
                foreach (var channel in unselected)
                {
                    yield return channel.Positive;
                    yield return channel.Negative;
                }
            } 
        } 

        /// <summary>
        /// Wraps the identifier array in a list and forwards it to the sequence overload.
        /// </summary>
        private void FillChannelList(List<SmaDifferentialPair> channels, params string[] identifiers)
        {
            FillChannelList(channels, new List<string>(identifiers));
        }
        
        private void FillChannelList(List<SmaDifferentialPair> channels, IEnumerable<string> identifiers)
        {
            channels.AddRange(identifiers.Select(identifier => GetChannel(m_M8020A, identifier)));
        }
    }
}
