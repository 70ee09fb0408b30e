/*
 * Wraps one of two M8040A layouts behind a common drawing group. The layout is chosen from how
 * many data inputs there are and whether any AWG channels were given. Most connector properties
 * pass through to the chosen IM8040A. AWG channels are found by asking it for connector names and
 * then searching its channel pairs by point-name suffix. Reading the interference and electrical
 * idle inputs throws NotSupportedException. PlaceElements lays out the inner drawing first and
 * then takes its size.
 */
using System.Collections.Generic;
using System.Linq;
using System;
using TelbeRen.ValiFrame.Base.Serialization;

namespace TelbeRen.ValiFrame.Base.Drawing {
	public class M8040A : Group, IDescribable, IM8000 {
		private IM8040A m_M8040A;
		public string Description { get { return "M8040A"; } }

		public M8040A(string root,
			string dataOutChannel,
			string dataInChannel,
			IEnumerable<string> awgChannels,
			IEnumerable<SerializableTuple<string, string>> awgCoupledChannels) :
			this(root, new List<string> { dataOutChannel }, new List<string> { dataInChannel }, awgChannels, awgCoupledChannels)
		{
		}
		public M8040A(string root,
			IEnumerable<string> dataOutChannels,
			IEnumerable<string> dataInChannels,
			IEnumerable<string> awgChannels,
			IEnumerable<SerializableTuple<string, string>> awgCoupledChannels) {

			// Two data inputs, or one with neither AWG list, pick the two-analyzer layout. For
			// example, one input with only coupled channels given goes to the AWG layout instead.
			if ((dataInChannels.Count() == 2) || (dataInChannels.Count() == 1 && awgChannels == null && awgCoupledChannels == null)) {
				m_M8040A = new M8045AM8046AM8046A(root, dataOutChannels, dataInChannels);
			} else if (dataInChannels.Count() < 2) {
				m_M8040A = new M8045AM8046AAWG(root, dataOutChannels, dataInChannels, awgChannels, awgCoupledChannels);
			} else {
				throw new NotImplementedException();
			}

			// The chosen layout must also be a VFDrawingObject, or this cast throws
			// InvalidCastException.
			DrawingObjects.Add((VFDrawingObject)m_M8040A);
		}

		public override void PlaceElements() {
			// Placing the inner drawing first sets its bounds, which the next line copies.
			m_M8040A.PlaceElements();
			SetBounds(0, 0, ((VFDrawingObject)m_M8040A).FinalBounds.Width, ((VFDrawingObject)m_M8040A).Bounds.Height);
		}

		public SmaDifferentialPair FirstCoupledChannel { get { return m_M8040A.FirstAwgCoupledOutput; } }

		public SmaDifferentialPair GetAwgChannel(string identifier) {
			string positiveName, negativeName;
			m_M8040A.GetAwgConnector(identifier, out positiveName, out negativeName);
			// Matches by suffix because the point names may carry a prefix. First throws
			// InvalidOperationException if no pair matches.
			return m_M8040A.AwgChannels.Where(_channel => _channel.Positive.Name.EndsWith(positiveName) && _channel.Negative.Name.EndsWith(negativeName)).First();
		}

		public Tuple<SmaDifferentialPair, SmaDifferentialPair> GetCoupledAwgChannel(string identifier) {
			string firstChannelPositive, firstChannelNegative, secondChannelPositive, secondChannelNegative;
			// The layout supplies the four connector names of the couple that holds this
			// identifier.
			m_M8040A.GetCoupledAwgConnector(identifier, out firstChannelPositive, out firstChannelNegative, out secondChannelPositive, out secondChannelNegative);
			var firstChannel = m_M8040A.CoupledAwgChannels.Where(_channel => _channel.Positive.Name.EndsWith(firstChannelPositive) && _channel.Negative.Name.EndsWith(firstChannelNegative)).First();
			// Both lookups search the same coupled list, and each throws InvalidOperationException
			// when no pair has the expected names.
			var secondChannel = m_M8040A.CoupledAwgChannels.Where(_channel => _channel.Positive.Name.EndsWith(secondChannelPositive) && _channel.Negative.Name.EndsWith(secondChannelNegative)).First();
			return new Tuple<SmaDifferentialPair, SmaDifferentialPair>(firstChannel, secondChannel);
		}

		public SmaDifferentialPair FirstChannel { get { throw new NotImplementedException(); } }
		public SmaDifferentialPair SelectedDataOutput { get { return m_M8040A.DataOutput; } }

		public IEnumerable<SmaDifferentialPair> SelectedDataOutputs { get { return m_M8040A.DataOutputs; } }
		public IEnumerable<VFConnectionPoint> SelectedDataClkOutputs { get { return m_M8040A.DataClkOutputs; } }
		public IEnumerable<VFConnectionPoint> SelectedDataLinkOutputs { get { return m_M8040A.DataLinkOutputs; } }
		public VFConnectionPoint SelectedDataClkOutput { get { return m_M8040A.DataClkOutput; } }
		public VFConnectionPoint SelectedDataLinkOutput { get { return m_M8040A.DataLinkOutput; } }
		public SmaDifferentialPair SelectedDataInput { get { return m_M8040A.DataInput; } }

		public IEnumerable<SmaDifferentialPair> SelectedDataInputs { get { return m_M8040A.DataInputs; } }
		public IEnumerable<VFConnectionPoint> UnselectedDataOutputs {
			get {
				return m_M8040A.UnselectedAwgOutputs;
			}
		}

		public VFConnectionPoint SysInA { get { return m_M8040A.SysInA; } }

		public VFConnectionPoint SysInB { get { return m_M8040A.SysInB; } }

		public SmaDifferentialPair TriggerOutputs { get { return m_M8040A.TriggerOutputs; } }

		public VFConnectionPoint RefClkInput { get { return m_M8040A.RefClkInput; } }

		public VFConnectionPoint RefClkOutput { get { return m_M8040A.RefClkOutput; } }
		public VFConnectionPoint CtrlAOutput { get { return m_M8040A.CtrlAOutput; } }

		public VFConnectionPoint CtrlBOutput { get { return m_M8040A.CtrlBOutput; } }
		public SmaDifferentialPair GeneratorClkOutput { get { return m_M8040A.GeneratorClkOutput; } }

		public VFConnectionPoint AnalyzerClkInput { get { return m_M8040A.AnalyzerClkInput; } }

		public VFConnectionPoint CtrlInA { get { return m_M8040A.CtrlInA; } }

		public VFConnectionPoint CtrlInB { get { return m_M8040A.CtrlInB; } }

		public VFConnectionPoint AnalyzerLinkInput { get { return m_M8040A.AnalyzerLinkInput; } }

		public VFConnectionPoint CommonModeInterferenceIn {
			get {
				throw new NotSupportedException();
			}
		}

		public VFConnectionPoint DifferentialModeInterferenceIn {
			get {
				throw new NotSupportedException();
			}
		}

		public VFConnectionPoint ElectricalIdleIn {
			get {
				throw new NotSupportedException();
			}
		}
	}
}
