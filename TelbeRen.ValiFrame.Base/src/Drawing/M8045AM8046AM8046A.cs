/*
 * Draws a chassis with up to two remote heads and exposes the chassis's named connection points
 * for wiring. The constructor builds the chassis from the vfi path and drops null identifiers. It
 * then adds one remote head per requested chassis data output, and turns the output and input
 * identifiers into differential pairs through GetDataConnectorNames. Heads are scaled, placed and
 * wired only when PlaceElements runs, which stacks them above the chassis. Most properties look up
 * chassis points by fixed name on each call, while the list properties return the lists filled
 * during construction.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace TelbeRen.ValiFrame.Base.Drawing
{
	public class M8045AM8046AM8046A : VFDrawingInstrument, IM8040A
	{
		/// <summary>
		/// Path handed to the chassis constructor.
		/// </summary>
		private const string m_VfiFile = @"Instruments\Photographic\M8045AM8046AM8046A.vfi";
		/// <summary>
		/// Remote head output pairs come first, in the order HandleRemoteHeads adds them, followed
		/// by the chassis pairs for the requested identifiers.
		/// </summary>
		List<SmaDifferentialPair> m_DataOutputs = new List<SmaDifferentialPair>();
		/// <summary>
		/// Holds one clock output point per generated remote head, in the same order as the heads
		/// were added.
		/// </summary>
		List<VFConnectionPoint> m_DataClkOutputs = new List<VFConnectionPoint>();
		/// <summary>
		/// Holds one link output point per generated remote head, in the same order as the heads
		/// were added.
		/// </summary>
		List<VFConnectionPoint> m_DataLinkOutputs = new List<VFConnectionPoint>();
		List<SmaDifferentialPair> m_DataInputs = new List<SmaDifferentialPair>();
		/// <summary>
		/// Stays null unless M1.DataOut1 was requested, and PlaceElements skips the head when it is
		/// null.
		/// </summary>
		M8057A m_Channel1RemoteHead;
		/// <summary>
		/// Stays null unless M1.DataOut2 was requested.
		/// </summary>
		M8057A m_Channel2RemoteHead;
		M8040AChassis m_8040AChassis;
		/// <summary>
		/// Always holds both chassis output pairs, whichever outputs were requested, and backs
		/// Channels.
		/// </summary>
		List<SmaDifferentialPair> m_AllDataOutputs = new List<SmaDifferentialPair>();

		public M8045AM8046AM8046A(string root, IEnumerable<string> dataOutChannels, IEnumerable<string> dataInChannels)
		{
			m_8040AChassis = new M8040AChassis(root, m_VfiFile);
			DrawingObjects.Add(m_8040AChassis);
			// A null identifier would reach the default case of GetDataConnectorNames and throw,
			// so nulls are filtered out here.
			dataOutChannels = dataOutChannels.Where(identifier => identifier != null);
			dataInChannels = dataInChannels.Where(identifier => identifier != null);
			// HandleRemoteHeads must run before the chassis outputs are filled, so that head pairs
			// lead m_DataOutputs and DataOutput returns a head pair whenever a head exists.
			HandleRemoteHeads(dataOutChannels, root);
			FillChannelList(m_DataOutputs, dataOutChannels);
			FillChannelList(m_DataInputs, dataInChannels);

			// Uses fixed identifiers, so the CHANNEL1 pair always precedes the CHANNEL2 pair.
			FillChannelList(m_AllDataOutputs, "M1.DataOut1", "M1.DataOut2");
		}

		/// <summary>
		/// The order of the heads depends only on whether the first identifier is M1.DataOut1. For
		/// example, with M1.DataOut2 followed by M1.DataOut1, the channel 2 head is added first, so
		/// DataClkOutput returns CHANNEL2 CLK OUT. An empty sequence makes First throw
		/// InvalidOperationException.
		/// </summary>
		private void HandleRemoteHeads(IEnumerable<string> dataOutChannels, string root)
		{
			if (dataOutChannels.First() == "M1.DataOut1")
			{
				if (ContainsFirstChannel(dataOutChannels))
				{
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
			}
			else
			{
				if (ContainsSecondChannel(dataOutChannels))
				{
					GenerateRemoteHead(ref m_Channel2RemoteHead, root);
					m_DataClkOutputs.Add(m_8040AChassis.GetPointFromName("CHANNEL2 CLK OUT"));
					m_DataLinkOutputs.Add(m_8040AChassis.GetPointFromName("CHANNEL2 LINK OUT"));
				}
				if (ContainsFirstChannel(dataOutChannels))
				{
					GenerateRemoteHead(ref m_Channel1RemoteHead, root);
					m_DataClkOutputs.Add(m_8040AChassis.GetPointFromName("CHANNEL1 CLK OUT"));
					m_DataLinkOutputs.Add(m_8040AChassis.GetPointFromName("CHANNEL1 LINK OUT"));
				}
			}
		}

		/// <summary>
		/// Resolves both connector names on the given instrument and pairs them, positive first.
		/// </summary>
		private static SmaDifferentialPair GetDataChannel(VFDrawingInstrument instrument, string identifier)
		{
			string positive;
			string negative;
			GetDataConnectorNames(identifier, out positive, out negative);
			return new SmaDifferentialPair(instrument.GetPointFromName(positive), instrument.GetPointFromName(negative));
		}

		/// <summary>
		/// M3.DataIn and M4.DataIn share the CHANNEL2 input connectors. Any other unlisted
		/// identifier throws ArgumentException, with the identifier as its message.
		/// </summary>
		private static void GetDataConnectorNames(string identifier, out string positive, out string negative)
		{
			switch (identifier)
			{
				case "M1.DataOut1":
					positive = "CHANNEL1 DATA OUT";
					negative = "CHANNEL1 DATA Inverted OUT";
					return;
				case "M2.DataIn":
					positive = "CHANNEL1 DATA IN";
					negative = "CHANNEL1 DATA Inverted IN";
					return;
				case "M3.DataIn":
				case "M4.DataIn":
					positive = "CHANNEL2 DATA IN";
					negative = "CHANNEL2 DATA Inverted IN";
					return;
				case "M1.DataOut2":
					positive = "CHANNEL2 DATA OUT";
					negative = "CHANNEL2 DATA Inverted OUT";
					return;
				default:
					throw new ArgumentException(identifier);
			}
		}

		public void GetCoupledAwgConnector(string identifier, out string firstChannelPositive, out string firstChannelNegative, out string secondChannelPositive, out string secondChannelNegative)
		{
			throw new NotSupportedException();
		}

		/// <summary>
		/// Each present head is scaled to a third of the chassis final width. Head 1 goes at the
		/// left edge and head 2 at two thirds of the width, both at the top. For example, a chassis
		/// 900 wide gives heads 300 wide, with head 2 at x 600.
		/// </summary>
		public void PlaceElements()
		{
			float verticalPadding = 0;

			if (m_Channel1RemoteHead != null)
			{
				m_Channel1RemoteHead.Scale((m_8040AChassis.FinalSize.Width / 3) / m_Channel1RemoteHead.FinalSize.Width);
				m_Channel1RemoteHead.SetLocation(0, 0);
				MakeRemoteHead1Connections();
				// The chassis is pushed below the head by that head's height.
				verticalPadding = m_Channel1RemoteHead.FinalSize.Height;
			}

			if (m_Channel2RemoteHead != null)
			{
				m_Channel2RemoteHead.Scale((m_8040AChassis.FinalSize.Width / 3) / m_Channel2RemoteHead.FinalSize.Width);
				m_Channel2RemoteHead.SetLocation(2 * m_8040AChassis.FinalSize.Width / 3, 0);
				MakeRemoteHead2Connections();
				// With both heads present, head 2's height overwrites head 1's, so the chassis is
				// offset by head 2's height.
				verticalPadding = m_Channel2RemoteHead.FinalSize.Height;
			}

			// Without any heads, the padding stays 0 and the chassis sits at the origin.
			m_8040AChassis.SetLocation(0, verticalPadding);
			SetBounds(0, 0, m_8040AChassis.Size.Width, verticalPadding + m_8040AChassis.FinalSize.Height);
		}

		private void FillChannelList(List<SmaDifferentialPair> channels, IEnumerable<string> identifiers)
		{
			// AddRange enumerates the identifiers immediately, so an unknown identifier throws
			// during construction.
			channels.AddRange(identifiers.Select(identifier => GetDataChannel(m_8040AChassis, identifier)));
		}

		private void FillChannelList(List<SmaDifferentialPair> channels, params string[] identifiers)
		{
			FillChannelList(channels, new List<string>(identifiers));
		}

		private static bool ContainsFirstChannel(IEnumerable<string> channelList)
		{
			return channelList.Contains("M1.DataOut1");
		}

		private static bool ContainsSecondChannel(IEnumerable<string> channelList)
		{
			return channelList.Contains("M1.DataOut2");
		}

		/// <summary>
		/// The new head is stored through ref into the given field and added to the drawing
		/// objects. Its DATA OUT pair is appended to m_DataOutputs.
		/// </summary>
		private void GenerateRemoteHead(ref M8057A remoteHead, string root)
		{
			remoteHead = new M8057A(root);
			DrawingObjects.Add(remoteHead);
			VFConnectionPoint positive = remoteHead.GetPointFromName("DATA OUT");
			VFConnectionPoint negative = remoteHead.GetPointFromName("DATA Inverted OUT");
			m_DataOutputs.Add(new SmaDifferentialPair(positive, negative));
		}

		/// <summary>
		/// Joins the chassis CHANNEL1 data outputs to head 1's data inputs with a gray pair of
		/// connections. It also joins CHANNEL1 Head OUT to the head's Head IN with a smooth
		/// connection.
		/// </summary>
		private void MakeRemoteHead1Connections()
		{
			VFConnectionPoint up1 = m_Channel1RemoteHead.GetPointFromName("DATA IN");
			VFConnectionPoint un1 = m_Channel1RemoteHead.GetPointFromName("DATA Inverted IN");
			SmaDifferentialPair u1 = new SmaDifferentialPair(up1, un1);
			VFConnectionPoint bp1 = m_8040AChassis.GetPointFromName("CHANNEL1 DATA OUT");
			VFConnectionPoint bn1 = m_8040AChassis.GetPointFromName("CHANNEL1 DATA Inverted OUT");
			SmaDifferentialPair b1 = new SmaDifferentialPair(bp1, bn1);
			VFConnection[] b1u1 = SmaDifferentialConnection.MakeAutoShaped(b1, u1);
			b1u1[0].LineColor = Color.Gray;
			b1u1[1].LineColor = Color.Gray;
			DrawingObjects.AddObjects(b1u1);
			DrawingObjects.Add(MakeSmoothAutoShapedConnection(m_8040AChassis.GetPointFromName("CHANNEL1 Head OUT"), m_Channel1RemoteHead.GetPointFromName("Head IN")));
		}

		/// <summary>
		/// Does the same as MakeRemoteHead1Connections, but for channel 2 and head 2.
		/// </summary>
		private void MakeRemoteHead2Connections()
		{
			VFConnectionPoint up2 = m_Channel2RemoteHead.GetPointFromName("DATA IN");
			VFConnectionPoint un2 = m_Channel2RemoteHead.GetPointFromName("DATA Inverted IN");
			SmaDifferentialPair u2 = new SmaDifferentialPair(up2, un2);
			VFConnectionPoint bp2 = m_8040AChassis.GetPointFromName("CHANNEL2 DATA OUT");
			VFConnectionPoint bn2 = m_8040AChassis.GetPointFromName("CHANNEL2 DATA Inverted OUT");
			SmaDifferentialPair b2 = new SmaDifferentialPair(bp2, bn2);
			var b2u2 = SmaDifferentialConnection.MakeAutoShaped(b2, u2);
			b2u2[0].LineColor = Color.Gray;
			b2u2[1].LineColor = Color.Gray;
			DrawingObjects.AddObjects(b2u2);
			DrawingObjects.Add(MakeSmoothAutoShapedConnection(m_8040AChassis.GetPointFromName("CHANNEL2 Head OUT"), m_Channel2RemoteHead.GetPointFromName("Head IN")));
		}

		private VFConnection MakeSmoothAutoShapedConnection(VFConnectionPoint start, VFConnectionPoint end)
		{
			VFConnection connection = VFConnection.MakeAutoShaped(start, end);
			connection.Smooth = true;
			return connection;
		}

		public IEnumerable<SmaDifferentialPair> AwgChannels
		{
			get
			{
				throw new NotSupportedException();
			}
		}

		public IEnumerable<SmaDifferentialPair> CoupledAwgChannels
		{
			get
			{
				throw new NotSupportedException();
			}
		}

		public SmaDifferentialPair FirstAwgCoupledOutput
		{
			get
			{
				throw new NotSupportedException();
			}
		}

		/// <summary>
		/// Returns a new array of both chassis output pairs on each call.
		/// </summary>
		public SmaDifferentialPair[] Channels
		{
			get
			{
				return m_AllDataOutputs.ToArray();
			}
		}

		/// <summary>
		/// Returns the first pair, which is a remote head pair whenever any head was generated.
		/// </summary>
		public SmaDifferentialPair DataOutput
		{
			get
			{
				return m_DataOutputs[0];
			}
		}

		public SmaDifferentialPair GeneratorClkOutput
		{
			get
			{
				return new SmaDifferentialPair(m_8040AChassis.GetPointFromName("GENERATOR CLK OUT"), m_8040AChassis.GetPointFromName("GENERATOR Inverted CLK OUT"));
			}
		}

		/// <summary>
		/// The list is empty when neither M1.DataOut1 nor M1.DataOut2 was requested, and then the
		/// indexer throws ArgumentOutOfRangeException.
		/// </summary>
		public VFConnectionPoint DataClkOutput
		{
			get
			{
				return m_DataClkOutputs[0];
			}
		}

		public VFConnectionPoint DataLinkOutput
		{
			get
			{
				return m_DataLinkOutputs[0];
			}
		}

		public VFConnectionPoint SysInA
		{
			get
			{
				return m_8040AChassis.GetPointFromName("SYS IN A");
			}
		}

		public VFConnectionPoint SysInB
		{
			get
			{
				return m_8040AChassis.GetPointFromName("SYS IN B");
			}
		}

		public VFConnectionPoint CtrlInA
		{
			get
			{
				return m_8040AChassis.GetPointFromName("CTRL IN A");
			}
		}

		public VFConnectionPoint CtrlInB
		{
			get
			{
				return m_8040AChassis.GetPointFromName("CTRL IN B");
			}
		}

		/// <summary>
		/// Throws ArgumentOutOfRangeException when no non-null input identifier was given.
		/// </summary>
		public SmaDifferentialPair DataInput
		{
			get
			{
				return m_DataInputs[0];
			}
		}

		public SmaDifferentialPair AwgOutput
		{
			get
			{
				throw new NotSupportedException();
			}
		}

		public VFConnectionPoint AwgOutputRandomInterferenceChannel
		{
			get
			{
				throw new NotSupportedException();
			}
		}

		public IEnumerable<SmaDifferentialPair> DataOutputs
		{
			get
			{
				return m_DataOutputs;
			}
		}

		public IEnumerable<VFConnectionPoint> DataClkOutputs
		{
			get
			{
				return m_DataClkOutputs;
			}
		}

		public IEnumerable<VFConnectionPoint> DataLinkOutputs
		{
			get
			{
				return m_DataLinkOutputs;
			}
		}

		public IEnumerable<SmaDifferentialPair> DataInputs
		{
			get
			{
				return m_DataInputs;
			}
		}

		public IEnumerable<VFConnectionPoint> UnselectedAwgOutputs
		{
			get
			{
				// Always returns an empty sequence.
				return new List<VFConnectionPoint>().AsEnumerable();
			}
		}

		public void GetAwgConnector(string identifier, out string positive, out string negative)
		{
			// Throws for every identifier, including null.
			throw new ArgumentException(identifier);
		}

		public VFConnectionPoint AnalyzerClkInput
		{
			get
			{
				return m_8040AChassis.GetPointFromName("CHANNEL1 ANALYZER CLK IN");
			}
		}

		public VFConnectionPoint AnalyzerLinkInput
		{
			get
			{
				return m_8040AChassis.GetPointFromName("CHANNEL1 ANALYZER LINK IN");
			}
		}

		public VFConnectionPoint CtrlAOutput
		{
			get
			{
				return m_8040AChassis.GetPointFromName("CTRL OUT A");
			}
		}

		public VFConnectionPoint CtrlBOutput
		{
			get
			{
				return m_8040AChassis.GetPointFromName("CTRL OUT B");
			}
		}

		public VFConnectionPoint RefClkOutput
		{
			get
			{
				return m_8040AChassis.GetPointFromName("REF CLK OUT");
			}
		}

		public VFConnectionPoint RefClkInput
		{
			get
			{
				return m_8040AChassis.GetPointFromName("REF CLK IN");
			}
		}

		public SmaDifferentialPair TriggerOutputs
		{
			get
			{
				// The inverted trigger point comes first in this pair.
				return new SmaDifferentialPair(m_8040AChassis.GetPointFromName("TRIG Inverted OUT"), m_8040AChassis.GetPointFromName("TRIG OUT"));
			}
		}
		
	}
}
