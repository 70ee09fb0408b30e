/*
 * Groups an M8049A drawing with two text labels and lays them out once, in the constructor. The
 * labels carry a model number and trace text, and both are drawn above the instrument through a
 * higher Zindex. The description properties build their text from those labels, and OnMoveOrResize
 * forwards to all three children.
 */
using System.Drawing;
using System.Linq;

namespace TelbeRen.ValiFrame.Base.Drawing
{
	public class M8049ATrace : Group, ISmaDataReceiver, ISmaDataTransmitter
	{
		VFText m_M8049ATraceNumber;
		VFText m_M8049AModelNumber;
		M8049A m_M8049A;

		public SmaDifferentialPair DataOutputs
		{
			get
			{
				return m_M8049A.Tx;
			}
		}

		public string DataOutputsDescription
		{
			get
			{
				// Uses the last character of the trace text. For example, trace text "12" gives
				// "trace Number 2", and empty text makes Last throw.
				return string.Format("Data Outputs of {0} trace Number {1}", m_M8049AModelNumber.Text, m_M8049ATraceNumber.Text.Last());
			}
		}

		public SmaDifferentialPair DataInputs
		{
			get
			{
				return m_M8049A.Rx;
			}
		}

		public string DataInputsDescription
		{
			get
			{
				// Uses the first character of the trace text, so "12" gives "trace Number 1".
				return string.Format("Data Inputs of {0} trace Number {1}", m_M8049AModelNumber.Text, m_M8049ATraceNumber.Text.First());
			}
		}

		public M8049ATrace(string root, string traceNumberText, string modelNumberText)
		{
			m_M8049A = new M8049A(root);
			m_M8049AModelNumber = new VFText("Model Number", modelNumberText);
			m_M8049ATraceNumber = new VFText("Trace Number", traceNumberText);

			m_DrawingObjects.Add(m_M8049A);
			m_DrawingObjects.Add(m_M8049AModelNumber);
			m_DrawingObjects.Add(m_M8049ATraceNumber);

			m_M8049A.Zindex = 0;
			m_M8049AModelNumber.Zindex = 5;
			m_M8049ATraceNumber.Zindex = 5;

			// Sizes are refreshed here, before the scale factor is computed from them.
			m_M8049ATraceNumber.OnMoveOrResize();
			m_M8049AModelNumber.OnMoveOrResize();

			// Both labels use the same factor, instrument height divided by trace-label height
			// divided by 2. For example, heights of 200 and 20 give a factor of 5.
			m_M8049AModelNumber.Scale(m_M8049A.Size.Height / m_M8049ATraceNumber.Size.Height / 2);
			m_M8049ATraceNumber.Scale(m_M8049A.Size.Height / m_M8049ATraceNumber.Size.Height / 2);

			m_M8049ATraceNumber.OnMoveOrResize();
			m_M8049AModelNumber.OnMoveOrResize();

			// The model label is centered on x = Right/2 at half of Top, and the trace label is
			// set at the bottom of the instrument.
			m_M8049AModelNumber.SetLocation(m_M8049A.FinalBounds.Right * 0.5f - m_M8049AModelNumber.FinalSize.Width * 0.5f, m_M8049A.FinalBounds.Top * 0.5f);
			m_M8049ATraceNumber.SetLocation(m_M8049A.FinalBounds.Right * 0.5f - m_M8049ATraceNumber.FinalSize.Width * 0.5f, m_M8049A.FinalBounds.Bottom - m_M8049ATraceNumber.FinalSize.Height);

			m_M8049AModelNumber.Align = StringAlignment.Center;
			m_M8049ATraceNumber.Align = StringAlignment.Center;
		}

		/// <summary>
		/// Layout is already done in the constructor, so nothing happens here.
		/// </summary>
		public override void PlaceElements()
		{
		}

		public override void OnMoveOrResize()
		{
			base.OnMoveOrResize();
			m_M8049A.OnMoveOrResize();
			m_M8049AModelNumber.OnMoveOrResize();
			m_M8049ATraceNumber.OnMoveOrResize();
		}
	}
}
