/*
 * Accumulates connection instructions as an RTF fragment: a color table built from one shared
 * color map, then lines that each pick a color with \cf and end with \par. The static color map
 * may be replaced once through InitializeColorMap, and only before the first builder is
 * constructed, because each constructor builds its own table from the map as it is at that moment.
 * Equality and hashing compare the whole generated text.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace TelbeRen.ValiFrame.Base.Drawing
{
	public class DescriptionBuilderColorMap
	{
		public static readonly System.Drawing.Color NeutralColor = System.Drawing.Color.Black;
		public System.Drawing.Color HighlightedColor = System.Drawing.Color.DodgerBlue;
		public System.Drawing.Color DifferentialColor = System.Drawing.Color.Blue;
		public System.Drawing.Color TriggerColor = System.Drawing.Color.Orange;
		public System.Drawing.Color TerminationColor = System.Drawing.Color.Red;
		public System.Drawing.Color DeEmphasisColor = System.Drawing.Color.LightBlue;
	}

	public class DescriptionBuilder : IDescriptionBuilder
	{
		public DescriptionBuilderColorMap Colors {
			get {
				return m_ColorMap;
			}
		}
		
		/// <summary>
		/// Shared by all builders, and Colors returns this same object; assigning a field a color
		/// that is not already in a builder's table makes SetColor throw for that builder.
		/// </summary>
		private static DescriptionBuilderColorMap m_ColorMap = new DescriptionBuilderColorMap();
		/// <summary>
		/// Set by InitializeColorMap and by every constructor, so a second InitializeColorMap call,
		/// or one made after any builder exists, throws.
		/// </summary>
		private static bool m_ColorMapInitializedOrInUse = false;

		public static void InitializeColorMap(DescriptionBuilderColorMap colorMap)
		{
			if(m_ColorMapInitializedOrInUse) {
				throw new System.InvalidOperationException("The color map can only be changed once before it is used");
			}
			m_ColorMap = colorMap;
			m_ColorMapInitializedOrInUse = true;
		}
		
		private readonly string m_DescFormatHeader;
		private Dictionary<System.Drawing.Color, int> m_RtfColorIndices;
		private static readonly string NewLine = "\\par ";
		private StringBuilder m_Builder;
	
		public DescriptionBuilder ()
		{
			m_DescFormatHeader = BuildHeader();
			m_ColorMapInitializedOrInUse = true;
			m_Builder = new StringBuilder(m_DescFormatHeader);
		}
		
		private string BuildHeader()
		{
			StringBuilder builder = new StringBuilder();
			
			m_RtfColorIndices = new Dictionary<System.Drawing.Color, int>();
			
			builder.AppendLine ("{\\colortbl ;"); // See http://msdn.microsoft.com/en-us/library/windows/desktop/aa140283(v=office.10).aspx
			
			// RTF index 0 is the automatic color given by the empty first entry after \colortbl,
			// so neutral black writes no table line.
			m_RtfColorIndices[DescriptionBuilderColorMap.NeutralColor] = 0;
			
			AddColorMapEntry(m_ColorMap.HighlightedColor, ref builder);
			AddColorMapEntry(m_ColorMap.DeEmphasisColor, ref builder);
			AddColorMapEntry(m_ColorMap.DifferentialColor, ref builder);
			AddColorMapEntry(m_ColorMap.TerminationColor, ref builder);
			AddColorMapEntry(m_ColorMap.TriggerColor, ref builder);
			
			builder.AppendLine ("}");
			builder.AppendLine ("\\tx150\\fs18"); // Sets default tab and text size(!!) in the document. See http://msdn.microsoft.com/en-us/library/windows/desktop/aa140283(v=office.10).aspx

			return builder.ToString();
		}
		
		private void AddColorMapEntry(System.Drawing.Color color, ref StringBuilder stringBuilder)
		{
			stringBuilder.AppendLine(string.Format("\\red{0}\\green{1}\\blue{2};", color.R, color.G, color.B));
			// Count is read before the new key is stored, so with distinct colors the entries get
			// indices 1 to 5 in the order written: highlighted, de-emphasis, differential,
			// termination, trigger.
			m_RtfColorIndices[color] = m_RtfColorIndices.Count;
		}
	
		public void AppendDifferentialConnection (ISmaDataTransmitter source, ISmaDataReceiver sink, string comment = null)
		{
			AppendDifferentialConnection(source.DataOutputsDescription, sink.DataInputsDescription, comment);
		}
		
		public void AppendDifferentialConnection(string sourceDescription, string sinkDescription, string comment = null)
		{
			// With source "TX", sink "RX" and comment "Keep short." this gives "- Connect TX to
			// RX. Keep short." in the differential color.
			var line = "- Connect " + sourceDescription + " to " + sinkDescription + ".";
			
			if(!string.IsNullOrEmpty(comment))
				line += " " + comment;
				
			AppendLineDifferential(line);
		}
		
		private void SetColor(System.Drawing.Color color) {
			if(!m_RtfColorIndices.ContainsKey(color)) {
				throw new ArgumentOutOfRangeException("This color was not defined (must be defined in the constructor)");
			}
			m_Builder.Append(string.Format("\\cf{0} ", m_RtfColorIndices[color])); // Syntax for setting colors rtf.
			
		}
		
		public void AppendLineNeutral(string text) {
			SetColor(DescriptionBuilderColorMap.NeutralColor);
			AppendLine(text);
		}
		
		public void AppendLineHighlighted(string text) {
			SetColor(m_ColorMap.HighlightedColor);
			AppendLine(text);
		}
		
		public void AppendLineDifferential(string text) {
			SetColor(m_ColorMap.DifferentialColor);
			AppendLine(text);
		}

		public void AppendLineTrigger(string text) {
			SetColor(m_ColorMap.TriggerColor);
			AppendLine(text);
		}
		
		public void AppendLineTermination(string text) {
			SetColor(m_ColorMap.TerminationColor);
			AppendLine(text);
		}
		
		public void AppendLineDeEmphasis(string text) {
			SetColor(m_ColorMap.DeEmphasisColor);
			AppendLine(text);
		}
		
		/// <summary>
		/// Writes no \cf, so the line keeps whatever color the previous colored append chose.
		/// </summary>
		public void AppendLine(string text) {
			m_Builder.Append(text + NewLine);
		}
		
		public override string ToString ()
		{
			return m_Builder.ToString ();	
		}
		
		public override bool Equals (object obj)
		{
			if(obj == null || GetType() != obj.GetType()) {
				return false;
			}
			DescriptionBuilder asDescriptionBuilder = obj as DescriptionBuilder;
			return ToString() == asDescriptionBuilder.ToString();
		}
		
		public override int GetHashCode ()
		{
			return ToString ().GetHashCode ();
		}

		/// <summary>
		/// Adds text with no color change and no paragraph end; Group.AddDescription uses it to
		/// copy another builder's whole output, header included.
		/// </summary>
		public void Append (string text)
		{
			m_Builder.Append (text);
		}
	}
}
