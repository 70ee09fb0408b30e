/*
 * Legend rows for diagram symbols. Each subclass pairs a fixed label, drawn at x = 25, with a copy
 * of one instrument placed at x = 1 and centred vertically on the text height. PlaceElements
 * shrinks any symbol wider than 20 units to that width, then adds the symbol and the text to the
 * drawn objects.
 */
using System.Drawing;


namespace TelbeRen.ValiFrame.Base.Drawing
{
	public abstract class CaptionLine : Group
	{
		private static readonly Font m_Font = new Font (new Font ("Arial", 10f), FontStyle.Regular);
		private const float m_MaxSymbolWidth = 20;
		private VFText m_Text;
		protected VFDrawingObject m_Symbol;
		
		protected CaptionLine (string text)
		{
			// The text is created here, before any subclass constructor runs, because each
			// subclass reads TextHeight to place its symbol.
			m_Text = new VFText ("CaptionText", m_Font, text);
			m_Text.SetLocation (25, 0);
		}

		#region implemented abstract members of Group
		public override void PlaceElements ()
		{
			if (m_Symbol.FinalBounds.Width > m_MaxSymbolWidth)
			{
				m_Symbol.ScaleToWidth(m_MaxSymbolWidth);
			}
			m_DrawingObjects.Add (m_Symbol);
			m_DrawingObjects.Add (m_Text);
		}
		#endregion
		
		#region
		protected float TextHeight {
			get {
				return m_Text.Size.Height;
			}
		}
		#endregion
	}
	
	public class CaptionLineBlockingCapacitor : CaptionLine
	{
		public CaptionLineBlockingCapacitor()
			: base("Blocking Capacitor")
		{
			m_Symbol = BlockingCapacitor.CreateHorizontalFromLeftMidPoint(1, TextHeight / 2);
		}
	}
	public class CaptionLineAttenuator : CaptionLine
	{
		public CaptionLineAttenuator()
			: base("Attenuator")
		{
			m_Symbol = Attenuator.CreateHorizontalFromLeftMidPoint(1, TextHeight / 2);
		}
	}

	public class CaptionLineBlockingCapacitorOptional : CaptionLine
	{
		public CaptionLineBlockingCapacitorOptional()
			: base("Blocking Capacitor (Optional)")
		{
			m_Symbol = BlockingCapacitorOptional.CreateHorizontalFromLeftMidPoint(1, TextHeight / 2);
		}
	}

	public class CaptionLineSmpSmaAdapter : CaptionLine
	{
		public CaptionLineSmpSmaAdapter()
			: base("SMP/SMA Adapter")
		{
			m_Symbol = SmpSmaAdapter.CreateHorizontalFromLeftMidPoint(1, TextHeight/2);
		}
	}
	
	
	public class CaptionLineTermination : CaptionLine
	{
		public CaptionLineTermination()
			: base("50 Ω Termination")
		{
			// Termination is positioned by its centre, so its x is offset by Radius from the 1
			// used by the other captions.
			m_Symbol = Termination.CreateFromCenterPoint(1 + Termination.Radius, TextHeight / 2);
		}
	}
}
