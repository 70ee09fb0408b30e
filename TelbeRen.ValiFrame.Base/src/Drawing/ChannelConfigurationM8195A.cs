/*
 * Maps channel identifiers to differential pairs of connection points on an M8195A drawing. Each
 * identifier is matched by its last digit, 1 to 4, to a DATA OUT and DATA Inverted OUT pair. The
 * constructor fills the plain output list, then the coupled list, and then records all eight data
 * connectors. UnselectedAwgOutputs removes the in-use points from that record of eight.
 * GetConnector and GetCoupledAwgConnector turn identifiers into connector names for callers that
 * look the points up themselves.
 */
using TelbeRen.ValiFrame.Base.Serialization;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TelbeRen.ValiFrame.Base.Drawing {
	class ChannelConfigurationM8195A {
		private M8195A m_8195A = null;
		private List<SmaDifferentialPair> m_AwgOutputs = new List<SmaDifferentialPair>();
		/// <summary>
		/// Holds the coupled identifier pairs as passed in, so GetCoupledAwgConnector can search
		/// them later; it stays an empty list when no couples were given.
		/// </summary>
		private IEnumerable<SerializableTuple<string, string>> m_CoupledAwgIdentifiers = new List<SerializableTuple<string, string>>();
		private List<SmaDifferentialPair> m_CoupledAwgOutputs = new List<SmaDifferentialPair>();

		/// <summary>
		/// The eight data connectors, in channel order with the positive connector before the
		/// inverted one; UnselectedAwgOutputs removes points from this list itself.
		/// </summary>
		private List<VFConnectionPoint> m_AllDataOutputs = new List<VFConnectionPoint>();

		public ChannelConfigurationM8195A(M8195A m8195A, IEnumerable<string> dataOutChannels, IEnumerable<SerializableTuple<string, string>> coupledAwgChannels) {
			m_8195A = m8195A;
			// A null list leaves no plain outputs, so DataOutput and FirstChannel then throw on
			// index 0.
			if (dataOutChannels != null) {
				FillChannels(dataOutChannels);
			}
			if (coupledAwgChannels.Count() != 0) {
				FillCoupledChannels(coupledAwgChannels);
			}

			// Filled after the channel lists, so every connector appears here whether selected or
			// not.
			m_AllDataOutputs.Add(m_8195A.GetPointFromName("CHANNEL1 DATA OUT"));
			m_AllDataOutputs.Add(m_8195A.GetPointFromName("CHANNEL1 DATA Inverted OUT"));
			m_AllDataOutputs.Add(m_8195A.GetPointFromName("CHANNEL2 DATA OUT"));
			m_AllDataOutputs.Add(m_8195A.GetPointFromName("CHANNEL2 DATA Inverted OUT"));
			m_AllDataOutputs.Add(m_8195A.GetPointFromName("CHANNEL3 DATA OUT"));
			m_AllDataOutputs.Add(m_8195A.GetPointFromName("CHANNEL3 DATA Inverted OUT"));
			m_AllDataOutputs.Add(m_8195A.GetPointFromName("CHANNEL4 DATA OUT"));
			m_AllDataOutputs.Add(m_8195A.GetPointFromName("CHANNEL4 DATA Inverted OUT"));
		}

		//Convenience functions
		public SmaDifferentialPair DataOutput {
			get {
				// Throws ArgumentOutOfRangeException when no plain channels were given.
				return m_AwgOutputs[0];
			}
		}
		public SmaDifferentialPair CoupledDataOutput {
			get {
				// Each couple adds two entries, so this is the first channel of the first couple.
				return m_CoupledAwgOutputs[0];
			}
		}

		public SmaDifferentialPair DataInput {
			get {
				throw new NotSupportedException();
			}
		}

		//All the outputs currently selected
		public IEnumerable<SmaDifferentialPair> DataOutputs {
			get {
				return m_AwgOutputs;
			}
		}
		public IEnumerable<SmaDifferentialPair> CoupledDataOutputs {
			get {
				return m_CoupledAwgOutputs;
			}
		}
		public IEnumerable<VFConnectionPoint> UnselectedAwgOutputs {
			get {
				// Only the positive point of each coupled pair is counted as in use here, while
				// plain pairs add both points.
				List<VFConnectionPoint> sourceCoulpedOutputs = new List<VFConnectionPoint>();

				foreach (var output in this.m_CoupledAwgOutputs) {
					sourceCoulpedOutputs.Add(output.Positive);
				}

				List<VFConnectionPoint> sourceNormalOutput = new List<VFConnectionPoint>();

				foreach (var output in this.m_AwgOutputs) {
					sourceNormalOutput.Add(output.Positive);
					sourceNormalOutput.Add(output.Negative);
				}

                List<VFConnectionPoint> allInUseOutput = new List<VFConnectionPoint>();
                allInUseOutput.AddRange(sourceCoulpedOutputs);
                allInUseOutput.AddRange(sourceNormalOutput);

				// Because the stored list is changed in place, points removed on one read stay
				// removed on later reads.
				return RemoveAllUsedOutputs(allInUseOutput, m_AllDataOutputs);
			}
		}

        /// <summary>
        /// List.Remove takes out only the first equal item, and points not in the list are skipped.
        /// The list passed in is returned after the removals.
        /// </summary>
        private IEnumerable<VFConnectionPoint> RemoveAllUsedOutputs(List<VFConnectionPoint> awgOutputsInUse, List<VFConnectionPoint> allAvailableDataOutputs) {
            foreach (var point in awgOutputsInUse) {
                allAvailableDataOutputs.Remove(point);
            }
            return allAvailableDataOutputs;
        }

		public IEnumerable<SmaDifferentialPair> DataInputs {
			get {
				throw new NotSupportedException();
			}
		}

		//First value
		public SmaDifferentialPair FirstCoupledChannel {
			get {
				return CoupledChannels[0];
			}
		}

		//All the coupled channels
		public SmaDifferentialPair[] CoupledChannels {
			get {
				// Pairs appear in couple order, first channel then second; for couples (1,2) and
				// (3,4) the array is channels 1, 2, 3, 4.
				return m_CoupledAwgOutputs.ToArray();
			}
		}

		//First Value
		public SmaDifferentialPair FirstChannel {
			get {
				return Channels[0];
			}
		}

		//All the channels
		public SmaDifferentialPair[] Channels {
			get {
				return m_AwgOutputs.ToArray();
			}
		}

		private void FillChannels(IEnumerable<string> awgChannels) {
			// Each identifier is resolved when the list is filled, so one with an unknown ending
			// throws ArgumentException from the constructor.
			m_AwgOutputs.AddRange(awgChannels.Select(identifier => GetChannel(m_8195A, identifier)));
		}
		private void FillCoupledChannels(IEnumerable<SerializableTuple<string, string>> coupledAwgChannels) {
			if (coupledAwgChannels.Count() != 0) {
				// The identifiers are kept so GetCoupledAwgConnector can later find the couple
				// that holds a given channel.
				m_CoupledAwgIdentifiers = coupledAwgChannels;
				foreach (var couple in m_CoupledAwgIdentifiers) {
					m_CoupledAwgOutputs.Add(GetChannel(m_8195A, couple.Item1));
					m_CoupledAwgOutputs.Add(GetChannel(m_8195A, couple.Item2));
				}
			}
		}
		private SmaDifferentialPair GetChannel(VFDrawingInstrument instrument, string identifier) {
			string positive, negative;
			GetConnector(identifier, out positive, out negative);

			// Both points come from the instrument passed in, looked up by the connector names
			// GetConnector picked.
			return new SmaDifferentialPair(instrument.GetPointFromName(positive), instrument.GetPointFromName(negative));
		}

		internal void GetConnector(string identifier, out string positive, out string negative) {
			// Only the last character counts: "AWG3" gives channel 3, and "12" gives channel 2.
			if (identifier.EndsWith("1")) {
				positive = "CHANNEL1 DATA OUT";
				negative = "CHANNEL1 DATA Inverted OUT";
			} else if (identifier.EndsWith("2")) {
				positive = "CHANNEL2 DATA OUT";
				negative = "CHANNEL2 DATA Inverted OUT";
			} else if (identifier.EndsWith("3")) {
				positive = "CHANNEL3 DATA OUT";
				negative = "CHANNEL3 DATA Inverted OUT";
			} else if (identifier.EndsWith("4")) {
				positive = "CHANNEL4 DATA OUT";
				negative = "CHANNEL4 DATA Inverted OUT";
			} else {
				throw new ArgumentException(identifier);
			}
		}
		internal void GetCoupledAwgConnector(string identifier,
			out string firstChannelPositive, out string firstChannelNegative, out string secondChannelPositive, out string secondChannelNegative) {

			// All four stay null when no couple holds the identifier.
			firstChannelNegative = null;
			firstChannelPositive = null;
			secondChannelPositive = null;
			secondChannelNegative = null;

			if (m_CoupledAwgIdentifiers == null) { return; }

			foreach (var couple in m_CoupledAwgIdentifiers) {
				// The loop does not stop at a match, so if several couples hold the identifier,
				// the last one sets the outputs.
				if (couple.Item1 == identifier || couple.Item2 == identifier) {
					GetConnector(couple.Item1, out firstChannelPositive, out firstChannelNegative);
					GetConnector(couple.Item2, out secondChannelPositive, out secondChannelNegative);
				}
			}
		}

	}
}
