/*
 * Groups an M8020A and an M8195A drawing into one unit. The M8195A sits on top, scaled to the
 * M8020A's width. Most connector properties pass straight through to the M8020A; the
 * single-channel and AWG lookups go to the M8195A. Unselected outputs from both instruments are
 * joined into one list, M8020A first. Both drawings are built and added to DrawingObjects in the
 * constructor, and PlaceElements then positions them and sets the group bounds.
 */
using TelbeRen.ValiFrame.Base.Serialization;
using System.Collections.Generic;
using System;

namespace TelbeRen.ValiFrame.Base.Drawing {
	/// <summary>
	/// M8020A + M8195A
	/// </summary>
	public class M8020AAwg : Group, IDescribable, IM8000 {

		private M8020A m_M8020A;
		private M8195A m_M8195A;

		/// <summary>
		/// Wraps each single channel name in a one-element list and passes it to the list-based
		/// constructor.
		/// </summary>
		public M8020AAwg(string root,
			string dataOutChannel,
			string dataInChannel,
			IEnumerable<string> awgChannels,
			IEnumerable<SerializableTuple<string, string>> awgCoupledChannels,
            bool useMuxModule = false)
			: this(root, new List<string> { dataOutChannel }, new List<string> { dataInChannel }, awgChannels, awgCoupledChannels, useMuxModule) {
		}
		public M8020AAwg(string root,
			IEnumerable<string> dataOutChannels,
			IEnumerable<string> dataInChannels,
			IEnumerable<string> awgChannels,
			IEnumerable<SerializableTuple<string, string>> awgCoupledChannels,
            bool useMuxModule = false) {


			// Both instruments get the same root.
			m_M8020A = new M8020A(root, dataOutChannels, dataInChannels, useMuxModule);
			m_M8195A = new M8195A(root, awgChannels, awgCoupledChannels);

			DrawingObjects.Add(m_M8195A);
			DrawingObjects.Add(m_M8020A);
		}

		public string Description {
			get {
				return m_M8020A.Description + " with " + m_M8195A.Description;
			}
		}

		public override void PlaceElements() {
			// Scaling comes before placement, so Bounds.Bottom in the next steps reflects the
			// scaled height.
			m_M8195A.ScaleToWidth(m_M8020A.FinalBounds.Width);

			m_M8195A.SetLocation(0, 0);
			// Puts the M8020A directly below the M8195A, so the two drawings touch without
			// overlap.
			m_M8020A.SetLocation(0, m_M8195A.Bounds.Bottom);

			// Only the M8020A's connection instructions are added to the description.
			m_DescriptionBuilder.AppendLine(m_M8020A.ConnectionInstructions);

			// The group's height runs from the top of the M8195A to the bottom of the M8020A, and
			// its width is that of the M8020A.
			SetBounds(0, 0, m_M8020A.FinalBounds.Width, m_M8020A.FinalBounds.Bottom);
		}

		public SmaDifferentialPair SelectedDataOutput { get { return m_M8020A.SelectedDataOutput; } }

		public IEnumerable<SmaDifferentialPair> SelectedDataOutputs { get { return m_M8020A.SelectedDataOutputs; } }

		public SmaDifferentialPair SelectedDataInput { get { return m_M8020A.SelectedDataInput; } }

		public IEnumerable<SmaDifferentialPair> SelectedDataInputs { get { return m_M8020A.SelectedDataInputs; } }

		public IEnumerable<VFConnectionPoint> UnselectedDataOutputs {
			get {
				return UnselectedOutputs();
			}
		}

		public VFConnectionPoint SysInA { get { return m_M8020A.SysInA; } }

		public VFConnectionPoint SysInB { get { return m_M8020A.SysInB; } }

		public SmaDifferentialPair TriggerOutputs { get { return m_M8020A.TriggerOutputs; } }

		public VFConnectionPoint RefClkInput { get { return m_M8020A.RefClkInput; } }

		public VFConnectionPoint RefClkOutput { get { return m_M8020A.RefClkOutput; } }

		public VFConnectionPoint CtrlAOutput { get { return m_M8020A.CtrlAOutput; } }

		public VFConnectionPoint ElectricalIdleIn { get { return m_M8020A.ElectricalIdleIn; } }

		public VFConnectionPoint DifferentialModeInterferenceIn { get { return m_M8020A.DifferentialModeInterferenceIn; } }

		public VFConnectionPoint CommonModeInterferenceIn { get { return m_M8020A.CommonModeInterferenceIn; } }

		public SmaDifferentialPair FirstCoupledChannel { get { return m_M8195A.FirstCoupledChannel; } }

		public SmaDifferentialPair FirstChannel { get { return m_M8195A.FirstChannel; } }


		private IEnumerable<VFConnectionPoint> UnselectedOutputs() {
			List<VFConnectionPoint> allChannels = new List<VFConnectionPoint>();

			// M8020A outputs come first, then M8195A outputs; duplicates are not removed.
			allChannels.AddRange(m_M8020A.UnselectedDataOutputs);
			allChannels.AddRange(m_M8195A.UnselectedDataOutputs);

			return allChannels;
		}

		public SmaDifferentialPair GetAwgChannel(string identifier) {
			return m_M8195A.GetChannel(identifier);
		}

		public Tuple<SmaDifferentialPair, SmaDifferentialPair> GetCoupledAwgChannel(string identifier) {
			return m_M8195A.GetCoupledChannel(identifier);
		}

	}
}
