/*
 * Builds a composite drawing of one chassis and up to two remote heads, and exposes its named
 * connection points, mostly as positive/inverted differential pairs. The constructor loads the
 * chassis, drops null identifiers, and creates a remote head for each of the two data-out
 * identifiers it finds. It then maps data-in, AWG and coupled-AWG identifiers to chassis connector
 * names and builds the pair lists. PlaceElements is called after construction to scale and stack
 * the heads above the chassis and draw their links. Several properties index the first elements of
 * these lists, so they need the matching identifiers to have been supplied.
 */
using TelbeRen.ValiFrame.Base.Serialization;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace TelbeRen.ValiFrame.Base.Drawing
{
    public class M8045AM8046AAWG : VFDrawingInstrument, IM8040A
    {
        /// <summary>
        /// Passed with root to the chassis constructor; the data, AWG and head-link connector names
        /// below are resolved against that chassis.
        /// </summary>
        private const string m_VfiFile = @"Instruments\Photographic\M8040A.vfi";

        /// <summary>
        /// Stays null unless the matching data-out identifier was given; PlaceElements checks for
        /// null before scaling, placing or wiring a head.
        /// </summary>
        private M8057A m_Channel1RemoteHead;
        private M8057A m_Channel2RemoteHead;
        private M8040AChassis m_8040AChassis;

        /// <summary>
        /// Filled only by GenerateRemoteHead, one pair per head created, with head 1 first when
        /// both exist.
        /// </summary>
        private List<SmaDifferentialPair> m_DataOutputs;
        /// <summary>
        /// Parallel to m_DataClkOutputs in order: one chassis point per created head.
        /// </summary>
        private List<VFConnectionPoint> m_DataClkOutputs;
        private List<VFConnectionPoint> m_DataLinkOutputs;
        private List<SmaDifferentialPair> m_DataInputs;
        private List<SmaDifferentialPair> m_AwgOutputs;
        /// <summary>
        /// Union of the AWG pairs and the head data pairs that backs Channels.
        /// </summary>
        private List<SmaDifferentialPair> m_AllDataOutputs;
        /// <summary>
        /// Every head data point plus all eight chassis AWG points, whatever was requested;
        /// UnselectedAwgOutputs subtracts the in-use points from it.
        /// </summary>
        private List<VFConnectionPoint> m_AllAvailableDataOutputs;
        /// <summary>
        /// Starts empty and is replaced only by a non-null argument in FillCoupledAwgChannels;
        /// GetCoupledAwgConnector searches it.
        /// </summary>
        private IEnumerable<SerializableTuple<string,string>> m_CoupledAwgIdentifiers;
        /// <summary>
        /// Holds two pairs per coupled tuple, Item1's pair first.
        /// </summary>
        private List<SmaDifferentialPair> m_CoupledAwgOutputs;

        public M8045AM8046AAWG(string root, IEnumerable<string> dataOutChannels, IEnumerable<string> dataInChannels, IEnumerable<string> awgChannels, IEnumerable<SerializableTuple<string, string>> coupledAwgChannels)
        {
            m_DataOutputs = new List<SmaDifferentialPair>();
            m_DataClkOutputs = new List<VFConnectionPoint>();
            m_DataLinkOutputs = new List<VFConnectionPoint>();
            m_DataInputs = new List<SmaDifferentialPair>();
            m_AwgOutputs = new List<SmaDifferentialPair>();
            m_AllDataOutputs = new List<SmaDifferentialPair>();
            m_AllAvailableDataOutputs = new List<VFConnectionPoint>();
            m_CoupledAwgIdentifiers = new List<SerializableTuple<string, string>>();
            m_CoupledAwgOutputs = new List<SmaDifferentialPair>();

            m_8040AChassis = new M8040AChassis(root, m_VfiFile);
            // The chassis is added to the drawing before any head, and PlaceElements later moves
            // it below them.
            DrawingObjects.Add(m_8040AChassis);

            // Unlike awgChannels, these two sequences must not be null, because Where throws
            // ArgumentNullException on a null source.
            dataOutChannels = dataOutChannels.Where(identifier => identifier != null);
            dataInChannels = dataInChannels.Where(identifier => identifier != null);

            // A null awgChannels is allowed and leaves m_AwgOutputs empty.
            if (awgChannels != null)
            {
                awgChannels = awgChannels.Where(identifier => identifier != null);
            }

            // Example: dataOutChannels of just "M1.DataOut2" skips this block and creates only
            // head 2, so index 0 of m_DataOutputs, m_DataClkOutputs and m_DataLinkOutputs then
            // belongs to channel 2.
            if (ContainsFirstChannel(dataOutChannels))
            {
                // Passed by ref so the helper can assign the head field directly.
                GenerateRemoteHead(ref m_Channel1RemoteHead, root);

                m_DataClkOutputs.Add(m_8040AChassis.GetPointFromName("CHANNEL1 CLK OUT"));
                m_DataLinkOutputs.Add(m_8040AChassis.GetPointFromName("CHANNEL1 LINK OUT"));
            }

            if (ContainsSecondChannel(dataOutChannels))
            {
                GenerateRemoteHead(ref m_Channel2RemoteHead, root);

                m_DataClkOutputs.Add(m_8040AChassis.GetPointFromName("CHANNEL2 CLK OUT"));
                m_DataLinkOutputs.Add(m_8040AChassis.GetPointFromName("CHANNEL2 LINK OUT"));
            }

            // Any identifier other than the four known names makes GetDataConnectorNames throw,
            // which aborts construction.
            FillChannelList(m_DataInputs, dataInChannels);
            FillAwgChannels(awgChannels);
            FillCoupledAwgChannels(coupledAwgChannels);
            // Union keeps the AWG pairs ahead of the head pairs and drops repeats according to
            // SmaDifferentialPair's equality.
            m_AllDataOutputs = m_AwgOutputs.Union(m_DataOutputs).ToList();
            // Only the heads' own output pairs are listed here; the chassis CHANNEL data outputs
            // are wired to the heads in PlaceElements.
            foreach (var differentialPair in m_DataOutputs)
            {
                m_AllAvailableDataOutputs.Add(differentialPair.Positive);
                m_AllAvailableDataOutputs.Add(differentialPair.Negative);
            }
            // All four AWG channels are listed regardless of which were requested, so that
            // UnselectedAwgOutputs can subtract the used ones.
            m_AllAvailableDataOutputs.Add(m_8040AChassis.GetPointFromName("AWG CHANNEL1 DATA OUT"));
            m_AllAvailableDataOutputs.Add(m_8040AChassis.GetPointFromName("AWG CHANNEL1 DATA Inverted OUT"));
            m_AllAvailableDataOutputs.Add(m_8040AChassis.GetPointFromName("AWG CHANNEL2 DATA OUT"));
            m_AllAvailableDataOutputs.Add(m_8040AChassis.GetPointFromName("AWG CHANNEL2 DATA Inverted OUT"));
            m_AllAvailableDataOutputs.Add(m_8040AChassis.GetPointFromName("AWG CHANNEL3 DATA OUT"));
            m_AllAvailableDataOutputs.Add(m_8040AChassis.GetPointFromName("AWG CHANNEL3 DATA Inverted OUT"));
            m_AllAvailableDataOutputs.Add(m_8040AChassis.GetPointFromName("AWG CHANNEL4 DATA OUT"));
            m_AllAvailableDataOutputs.Add(m_8040AChassis.GetPointFromName("AWG CHANNEL4 DATA Inverted OUT"));
        }

        private static SmaDifferentialPair GetDataChannel(VFDrawingInstrument instrument, string identifier)
        {
            string positive;
            string negative;
            GetDataConnectorNames(identifier, out positive, out negative);

            return new SmaDifferentialPair(instrument.GetPointFromName(positive), instrument.GetPointFromName(negative));
        }

        /// <summary>
        /// Maps an exact identifier to the chassis connector names. Both M2.DataIn and M3.DataIn
        /// resolve to the same DATA IN pair, and any other string throws ArgumentException with the
        /// identifier as its message.
        /// </summary>
        private static void GetDataConnectorNames(string identifier, out string positive, out string negative)
        {
            switch (identifier)
            {
                case "M1.DataOut1":
                    positive = "CHANNEL1 DATA OUT";
                    negative = "CHANNEL1 DATA Inverted OUT";
                    break;
                case "M2.DataIn":
                case "M3.DataIn":
                    positive = "DATA IN";
                    negative = "DATA Inverted IN";
                    break;
                case "M1.DataOut2":
                    positive = "CHANNEL2 DATA OUT";
                    negative = "CHANNEL2 DATA Inverted OUT";
                    break;
                default:
                    throw new ArgumentException(identifier);
            }
        }

        private SmaDifferentialPair GetAwgChannel(VFDrawingInstrument instrument, string identifier)
        {
            string positive;
            string negative;
            GetAwgConnector(identifier, out positive, out negative);

            return new SmaDifferentialPair(instrument.GetPointFromName(positive), instrument.GetPointFromName(negative));
        }

        /// <summary>
        /// Pairs the non-inverted connectors of the two coupled channels instead of one channel's
        /// positive and inverted connectors. An identifier found in no tuple yields null names.
        /// </summary>
        private SmaDifferentialPair GetCoupledAwgChannel(VFDrawingInstrument instrument, string identifier)
        {
            string firstChannelPositive;
            string firstChannelNegative;
            string secondChannelPositive;
            string secondChannelNegative;
            GetCoupledAwgConnector(identifier, out firstChannelPositive, out firstChannelNegative, out secondChannelPositive, out secondChannelNegative);

            return new SmaDifferentialPair(instrument.GetPointFromName(firstChannelPositive), instrument.GetPointFromName(secondChannelPositive));
        }

        /// <summary>
        /// Only the last character is checked, so any identifier ending in "2" selects AWG CHANNEL2
        /// whatever precedes it. Any other final character throws ArgumentException, and a null
        /// identifier fails at EndsWith.
        /// </summary>
        public void GetAwgConnector(string identifier, out string positive, out string negative)
        {
            if (identifier.EndsWith("1"))
            {
                positive = "AWG CHANNEL1 DATA OUT";
                negative = "AWG CHANNEL1 DATA Inverted OUT";
            }
            else if (identifier.EndsWith("2"))
            {
                positive = "AWG CHANNEL2 DATA OUT";
                negative = "AWG CHANNEL2 DATA Inverted OUT";
            }
            else if (identifier.EndsWith("3"))
            {
                positive = "AWG CHANNEL3 DATA OUT";
                negative = "AWG CHANNEL3 DATA Inverted OUT";
            }
            else if (identifier.EndsWith("4"))
            {
                positive = "AWG CHANNEL4 DATA OUT";
                negative = "AWG CHANNEL4 DATA Inverted OUT";
            }
            else
            {
                throw new ArgumentException(identifier);
            }
        }

        /// <summary>
        /// All four outputs start null, so an identifier absent from every tuple returns nulls. It
        /// may match either side of a tuple, and because the loop does not stop, the last matching
        /// tuple wins.
        /// </summary>
        public void GetCoupledAwgConnector(string identifier, out string firstChannelPositive, out string firstChannelNegative, out string secondChannelPositive, out string secondChannelNegative)
        {
            firstChannelPositive = null;
            firstChannelNegative = null;
            secondChannelPositive = null;
            secondChannelNegative = null;

            if (m_CoupledAwgIdentifiers == null)
                return;

            foreach (var tuple in m_CoupledAwgIdentifiers)
                if (tuple.Item1 == identifier || tuple.Item2 == identifier)
                {
                    GetAwgConnector(tuple.Item1, out firstChannelPositive, out firstChannelNegative);
                    GetAwgConnector(tuple.Item2, out secondChannelPositive, out secondChannelNegative);
                }
        }

        /// <summary>
        /// Example: a chassis 300 wide and a head 50 wide give a scale of 300 / 3 / 50 = 2, so the
        /// head becomes 100 wide. Head 1 sits at x = 0 and head 2 at x = 200, both at the top. The
        /// chassis is then moved down by the head height, and the bounds cover both.
        /// </summary>
        public void PlaceElements()
        {
            float remoteHeadHeight = 0.0f;

            if (m_Channel1RemoteHead != null)
            {
                m_Channel1RemoteHead.Scale(m_8040AChassis.FinalSize.Width / 3 / m_Channel1RemoteHead.FinalSize.Width);
                m_Channel1RemoteHead.SetLocation(0, 0);

                MakeRemoteHead1Connections();
                remoteHeadHeight = m_Channel1RemoteHead.FinalSize.Height;
            }

            if (m_Channel2RemoteHead != null)
            {
                m_Channel2RemoteHead.Scale(m_8040AChassis.FinalSize.Width / 3 / m_Channel2RemoteHead.FinalSize.Width);
                m_Channel2RemoteHead.SetLocation(2*m_8040AChassis.FinalSize.Width / 3, 0);

                MakeRemoteHead2Connections();
                // When both heads exist this overwrites head 1's height, so the chassis offset
                // comes from the head placed last.
                remoteHeadHeight = m_Channel2RemoteHead.FinalSize.Height;
            }

            m_8040AChassis.SetLocation(0, remoteHeadHeight);

            // The total height is the head band plus the chassis height; with no heads it is just
            // the chassis.
            SetBounds(0, 0, m_8040AChassis.Size.Width, remoteHeadHeight + m_8040AChassis.FinalSize.Height);
        }

        private void FillChannelList(List<SmaDifferentialPair> channels, IEnumerable<string> identifiers)
        {
            // Selection and construction of the pairs happen here, in identifier order, as
            // AddRange enumerates the sequence.
            channels.AddRange(identifiers.Select(identifier => GetDataChannel(m_8040AChassis, identifier)));
        }

        private void FillAwgChannels(IEnumerable<string> awgChannels)
        {
            if (awgChannels != null)
            {
                m_AwgOutputs.AddRange(awgChannels.Select(identifier => GetAwgChannel(m_8040AChassis, identifier)));
            }
        }

        private void FillCoupledAwgChannels(IEnumerable<SerializableTuple<string,string>> coupledAwgChannels)
        {
            if (coupledAwgChannels != null)
            {
                // The sequence is stored as given and not copied, so a lazy sequence is enumerated
                // again by each lookup in GetCoupledAwgConnector.
                m_CoupledAwgIdentifiers = coupledAwgChannels;

                foreach (var coupledAwgChannel in m_CoupledAwgIdentifiers)
                {
                    // Both members go through GetAwgConnector, so each must end in a digit from 1
                    // to 4 or construction throws.
                    m_CoupledAwgOutputs.Add(GetAwgChannel(m_8040AChassis, coupledAwgChannel.Item1));
                    m_CoupledAwgOutputs.Add(GetAwgChannel(m_8040AChassis, coupledAwgChannel.Item2));
                }
            }
        }

        private static bool ContainsFirstChannel(IEnumerable<string> channelList)
        {
            // Contains uses default string equality, so the match is exact and case-sensitive.
            return channelList.Contains("M1.DataOut1");
        }

        private static bool ContainsSecondChannel(IEnumerable<string> channelList)
        {
            return channelList.Contains("M1.DataOut2");
        }

        /// <summary>
        /// Creates the head, adds it to the drawing and appends its output pair to m_DataOutputs.
        /// The constructor's call order therefore fixes the pair order.
        /// </summary>
        private void GenerateRemoteHead(ref M8057A remoteHead, string root)
        {
            remoteHead = new M8057A(root);
            DrawingObjects.Add(remoteHead);

            var p = remoteHead.GetPointFromName("DATA OUT");
            var n = remoteHead.GetPointFromName("DATA Inverted OUT");
            m_DataOutputs.Add(new SmaDifferentialPair(p, n));
        }

        /// <summary>
        /// Draws a gray two-line differential link from the chassis CHANNEL1 data pair to head 1's
        /// inputs, plus one smoothed head link. MakeAutoShaped's result is indexed at 0 and 1, one
        /// line per side.
        /// </summary>
        private void MakeRemoteHead1Connections()
        {
            var rhp = m_Channel1RemoteHead.GetPointFromName("DATA IN");
            var rhn = m_Channel1RemoteHead.GetPointFromName("DATA Inverted IN");
            SmaDifferentialPair head1Input = new SmaDifferentialPair(rhp, rhn);

            var p3057p = m_8040AChassis.GetPointFromName("CHANNEL1 DATA OUT");
            var p3057n = m_8040AChassis.GetPointFromName("CHANNEL1 DATA Inverted OUT");
            var _3057p3057n = new SmaDifferentialPair(p3057p, p3057n);
            var dataHead1Conns = SmaDifferentialConnection.MakeAutoShaped(_3057p3057n, head1Input);
            dataHead1Conns[0].LineColor = Color.Gray;
            dataHead1Conns[1].LineColor = Color.Gray;
            DrawingObjects.AddObjects(dataHead1Conns);

            DrawingObjects.Add(MakeSmoothAutoShapedConnection(
                m_8040AChassis.GetPointFromName("CHANNEL1 Head OUT"),
                m_Channel1RemoteHead.GetPointFromName("Head IN")));
        }

        /// <summary>
        /// Same wiring as for head 1, using the chassis CHANNEL2 connectors and head 2.
        /// </summary>
        private void MakeRemoteHead2Connections()
        {
            var rhp = m_Channel2RemoteHead.GetPointFromName("DATA IN");
            var rhn = m_Channel2RemoteHead.GetPointFromName("DATA Inverted IN");
            SmaDifferentialPair head2Input = new SmaDifferentialPair(rhp, rhn);

            var p3057p = m_8040AChassis.GetPointFromName("CHANNEL2 DATA OUT");
            var p3057n = m_8040AChassis.GetPointFromName("CHANNEL2 DATA Inverted OUT");
            var _3057p3057n = new SmaDifferentialPair(p3057p, p3057n);
            var dataHead1Conns = SmaDifferentialConnection.MakeAutoShaped(_3057p3057n, head2Input);
            dataHead1Conns[0].LineColor = Color.Gray;
            dataHead1Conns[1].LineColor = Color.Gray;
            DrawingObjects.AddObjects(dataHead1Conns);

            DrawingObjects.Add(MakeSmoothAutoShapedConnection(
                m_8040AChassis.GetPointFromName("CHANNEL2 Head OUT"),
                m_Channel2RemoteHead.GetPointFromName("Head IN")));
        }

        private VFConnection MakeSmoothAutoShapedConnection(VFConnectionPoint start, VFConnectionPoint end)
        {
            VFConnection con = VFConnection.MakeAutoShaped(start, end);
            con.Smooth = true;
            return con;
        }

        #region C# Syntax Sugar. Interface implementations below. pls no judge

        /// <summary>
        /// ToArray returns a copy, so callers cannot change the internal list through this
        /// property.
        /// </summary>
        public IEnumerable<SmaDifferentialPair> AwgChannels { get { return m_AwgOutputs.ToArray(); } }

        public IEnumerable<SmaDifferentialPair> CoupledAwgChannels { get { return m_CoupledAwgOutputs.ToArray(); } }

        /// <summary>
        /// Joins the positive connectors of the first two AWG pairs, so at least two AWG channels
        /// must have been given; otherwise indexing throws ArgumentOutOfRangeException.
        /// </summary>
        public SmaDifferentialPair FirstAwgCoupledOutput => new SmaDifferentialPair(m_AwgOutputs[0].Positive, m_AwgOutputs[1].Positive);

        public SmaDifferentialPair[] Channels { get { return m_AllDataOutputs.ToArray(); } }

        /// <summary>
        /// This is head 1's pair when head 1 exists, otherwise head 2's; it throws when no head was
        /// created.
        /// </summary>
        public SmaDifferentialPair DataOutput => m_DataOutputs[0];

        /// <summary>
        /// Looked up on this instrument itself rather than on the chassis.
        /// </summary>
        public SmaDifferentialPair TriggerOutputs => new SmaDifferentialPair(GetPointFromName("TRIG OUT"), GetPointFromName("TRIG Inverted OUT"));

        public VFConnectionPoint DataClkOutput => m_DataClkOutputs[0];

        public VFConnectionPoint DataLinkOutput => m_DataLinkOutputs[0];

        public SmaDifferentialPair DataInput => m_DataInputs[0];

        public SmaDifferentialPair AwgOutput => new SmaDifferentialPair(m_AwgOutputs[0].Positive, m_AwgOutputs[1].Positive);

        /// <summary>
        /// Only the non-inverted connector of the first AWG channel.
        /// </summary>
        public VFConnectionPoint AwgOutputRandomInterferenceChannel => m_AwgOutputs[0].Positive;

        /// <summary>
        /// Exposes the list itself, without the copy that AwgChannels makes.
        /// </summary>
        public IEnumerable<SmaDifferentialPair> DataOutputs => m_DataOutputs;

        public IEnumerable<VFConnectionPoint> DataClkOutputs => m_DataClkOutputs;

        public IEnumerable<VFConnectionPoint> DataLinkOutputs => m_DataLinkOutputs;

        public IEnumerable<SmaDifferentialPair> DataInputs => m_DataInputs;

        /// <summary>
        ///     Returns all available AWG Output connections
        /// </summary>
        public IEnumerable<VFConnectionPoint> UnselectedAwgOutputs
        {
            // Collects the in-use points: only the positive connector of each coupled pair, but
            // both connectors of each AWG and head pair. Example: one AWG channel ending in "1"
            // and no heads or couplings leave the six other chassis AWG points.
            get
            {
                List<VFConnectionPoint> coupledAwgOutputsInUse = new List<VFConnectionPoint>();
                foreach (SmaDifferentialPair smaDifferentialPair in m_CoupledAwgOutputs)
                {
                    coupledAwgOutputsInUse.Add(smaDifferentialPair.Positive);
                }

                List<VFConnectionPoint> awgOutputsInUse = new List<VFConnectionPoint>();
                foreach (SmaDifferentialPair awgOutput in m_AwgOutputs)
                {
                    awgOutputsInUse.Add(awgOutput.Positive);
                    awgOutputsInUse.Add(awgOutput.Negative);
                }

                List<VFConnectionPoint> dataOutputsInUse = new List<VFConnectionPoint>();
                foreach (SmaDifferentialPair differentialPair in m_DataOutputs)
                {
                    dataOutputsInUse.Add(differentialPair.Positive);
                    dataOutputsInUse.Add(differentialPair.Negative);
                }

                List<VFConnectionPoint> outputsInUse = new List<VFConnectionPoint>();
                outputsInUse.AddRange(coupledAwgOutputsInUse);
                outputsInUse.AddRange(awgOutputsInUse);
                outputsInUse.AddRange(dataOutputsInUse);

                return RemoveAllUsedOutputs(outputsInUse, m_AllAvailableDataOutputs);
            }
        }

        /// <summary>
        /// List.Remove deletes the first equal entry and ignores points that are not present. The
        /// list passed in is changed in place, and that same instance is returned.
        /// </summary>
        private IEnumerable<VFConnectionPoint> RemoveAllUsedOutputs(List<VFConnectionPoint> awgOutputsInUse,
                                                                                List<VFConnectionPoint> allAvailableDataOutputs)
        {
            foreach (VFConnectionPoint vfConnectionPoint in awgOutputsInUse)
            {
                allAvailableDataOutputs.Remove(vfConnectionPoint);
            }
            return allAvailableDataOutputs;
        }

        /// <summary>
        /// This and the following chassis-level points are looked up by name on this instrument on
        /// every read, not cached.
        /// </summary>
        public VFConnectionPoint SysInA { get { return GetPointFromName("SYS IN A"); } }

        public VFConnectionPoint CtrlInB { get { return GetPointFromName("CTRL IN B"); } }

        public VFConnectionPoint CtrlInA { get { return GetPointFromName("CTRL IN A"); } }

        public VFConnectionPoint SysInB { get { return GetPointFromName("SYS IN B"); } }

        public VFConnectionPoint AnalyzerClkInput { get { return GetPointFromName("ANALYZER CLK IN"); } }

        public VFConnectionPoint AnalyzerLinkInput { get { return GetPointFromName("ANALYZER LINK IN"); } }

        public SmaDifferentialPair GeneratorClkOutput
        {
            // Builds a new pair on each read from the generator clock output and its inverted
            // counterpart.
            get => new SmaDifferentialPair(GetPointFromName("GENERATOR CLK OUT"), GetPointFromName("GENERATOR Inverted CLK OUT"));
        }
        public VFConnectionPoint CtrlAOutput { get { return GetPointFromName("CTRL OUT A"); } }

        public VFConnectionPoint CtrlBOutput { get { return GetPointFromName("CTRL OUT B"); } }

        public VFConnectionPoint RefClkOutput { get { return GetPointFromName("REF CLK OUT"); } }

        public VFConnectionPoint RefClkInput { get { return GetPointFromName("REF CLK IN"); } }

        #endregion C# Syntax Sugar. Interface implementations below. pls no judge
    }
}
