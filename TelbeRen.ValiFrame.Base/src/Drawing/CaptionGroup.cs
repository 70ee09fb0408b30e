using System.Collections.Generic;


namespace TelbeRen.ValiFrame.Base.Drawing
{
	public class CaptionGroup : Group
	{
		private List<CaptionLine> m_Lines = new List<CaptionLine> ();
		
		public CaptionGroup (params CaptionLine[] lines)
		{
			m_Lines.AddRange(lines);
		}

		#region implemented abstract members of Group
		/// <summary>
		/// Each line is laid out first so its Bounds are known, then placed right below the
		/// previous one. The first line stays at the origin.
		/// </summary>
		public override void PlaceElements ()
		{
			for (int i = 0; i < m_Lines.Count; i++)
			{
				CaptionLine line = m_Lines[i];
				line.PlaceElements();
				if (i > 0)
				{
					line.SetLocation(0, m_Lines[i - 1].Bounds.Bottom); //Relative to parent location
				}
				m_DrawingObjects.Add(line); //This must be after PlaceElements - we create all our children in the local scope but what we are drawing are stored in the DrawingObjects list
			}
		}
		#endregion
	}
}
