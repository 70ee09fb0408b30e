using System;
using System.Windows.Forms;

namespace TelbeRen.ValiFrame.UserInterface
{
	/// <summary>
	/// Syncs a value track bar with a value between its minimum and maximum limit.
	/// 
	/// NOTE!!! Do not connect the same TelbeRen.ValiFrame.Base.VFValue to two or more
	/// track bars, and do neither connect multiple communication points to the same time window.
	/// But multiple coupling point could use the same loop step channel values.
	/// That is: decimation is supported, if it is done by the instrument.
	/// </summary>
	public class VFValueTrackBarBinding : VFBinding
	{
		TrackBar m_TrackBar;
		Timer m_TrackBarTimer;
		Base.VFValue m_VFValue;
		bool m_SettingTrackBar;

		/// <summary>
		/// Constructor for a value track bar
		/// </summary>
		/// <param name="trackBar">The track bar object</param>
		/// <param name="vfValue">The ValiFrame value parameter</param>
		public VFValueTrackBarBinding(TrackBar trackBar, Base.VFValue vfValue)
		{
			// A zero range would divide by zero when mapping the parameter onto the track bar.
			if (Base.VFMath.AlmostEqual(vfValue.MaxLimit - vfValue.MinLimit, 0))
			{
				throw new ArgumentException("The VFValue must have a nonzero range");
			}

			m_TrackBar = trackBar;
			m_TrackBar.ValueChanged += TrackBar_ValueChanged;
			
			m_TrackBarTimer = new Timer();
			m_TrackBarTimer.Enabled = false;
			// While the track bar keeps moving, the parameter is written at most about once per
			// interval.
			m_TrackBarTimer.Interval = 150; // milliseconds
			m_TrackBarTimer.Tick += TrackBarTimer_Tick;

			m_VFValue = vfValue;
			m_VFValue.ValueChanged += VFValue_ValueChanged;
			// Positions the track bar from the current parameter value right away.
			VFValue_ValueChanged(null, null);
		}

		protected override Control UserControl
		{
			get { return m_TrackBar; }
		}

		/// <summary>
		/// Disconnect the binding between the LoopStep and the Widget
		/// </summary>
		public override void Unbind()
		{
			m_TrackBar.ValueChanged -= TrackBar_ValueChanged;
			m_VFValue.ValueChanged -= VFValue_ValueChanged;
		}

		/// <summary>
		/// Userinterface --> Instrument. After the widget has been changed with the hand,
		/// then write the change to the instrument
		/// </summary>
		void TrackBar_ValueChanged(object src, EventArgs args)
		{
			if (m_SettingTrackBar)
			{
				return;
			}

			InvokeOnGui(() =>
			{
				// The first change in a burst is applied at once; later ones wait for the timer
				// tick.
				if (!m_TrackBarTimer.Enabled)
				{
					ApplyTrackBarToVFValue();
				}

				// Re-enabling an already running timer does not restart it, so the last position
				// is applied on the next tick.
				m_TrackBarTimer.Enabled = true;
			});
		}

		/// <summary>
		/// Instrument --> Userinterface. After the communication to the instrument
		/// has been changed with the hand, then write the change back to the widgets
		/// </summary>
		void VFValue_ValueChanged(object src, EventArgs args)
		{
			InvokeOnGui(() =>
			{
				// Calc track bar value from VFValue value
				double val =
					m_VFValue.Value -
					m_VFValue.MinLimit;

				double valueRange = m_VFValue.MaxLimit - m_VFValue.MinLimit;

				// Example: limits 10 to 20 with value 15 give 0.5; on a 0 to 100 bar that becomes
				// position 50.
				double valueRelative = val / valueRange;

				int newTrackValue = (int)Math.Round(
					m_TrackBar.Minimum +
					valueRelative * (m_TrackBar.Maximum - m_TrackBar.Minimum));

				// Values outside the limits would give a position outside the track bar's range,
				// so the result is clamped.
				m_SettingTrackBar = true;
				try
				{
					m_TrackBar.Value = Base.VFMath.Clamp(
						newTrackValue,
						m_TrackBar.Minimum,
						m_TrackBar.Maximum);
				}
				finally
				{
					m_SettingTrackBar = false;
				}
			});
		}

		/// <summary>
		/// Forward the Trackbar input to VFValue, but only do it about every
		/// 150 milliseconds, while the trackbar changes.
		/// </summary>
		void TrackBarTimer_Tick(object src, EventArgs args)
		{
			InvokeOnGui(() =>
			{
				// The timer is stopped first, so the next track bar change is applied immediately
				// again.
				m_TrackBarTimer.Enabled = false;
				ApplyTrackBarToVFValue();
			});
		}

		void ApplyTrackBarToVFValue()
		{
			// Calc VFValue value from track bar value
			double valueRelative =
				(double)(m_TrackBar.Value - m_TrackBar.Minimum) /
				(double)(m_TrackBar.Maximum - m_TrackBar.Minimum);

			m_VFValue.Value =
				m_VFValue.MinLimit +
				valueRelative * (m_VFValue.MaxLimit - m_VFValue.MinLimit);
		}
	}
}
