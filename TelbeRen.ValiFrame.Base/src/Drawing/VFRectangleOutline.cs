/*
 * Draws only the outline of a rectangle at its final location and size, using the line color and a
 * dash style. The fill color is hidden from the property grid and XML. Marking FillColorString
 * with XmlIgnore also makes the base WriteCode skip it.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Xml.Serialization;
using TelbeRen.ValiFrame.Base;
using TelbeRen.ValiFrame.Base.Drawing;

namespace TelbeRen.ValiFrame.Base.Drawing
{
	[Serializable()]
	public class VFRectangleOutline : VFDrawingObject
	{
		public VFRectangleOutline(string name): base(name)
		{
		}

		public VFRectangleOutline(): base("Rectangle Outline")
		{
		}

		/// <summary>
		/// The parameterless constructors leave m_DashStyle at the enum default, which is Solid.
		/// </summary>
		public VFRectangleOutline(RectangleF bounds, DashStyle dashStyle = DashStyle.Solid) : base("Rectangle Outline")
		{
			this.m_Location = bounds.Location;
			this.m_Size = bounds.Size;
			m_DashStyle = dashStyle;
		}

        public VFRectangleOutline(string name, RectangleF bounds, DashStyle dashStyle = DashStyle.Solid) : base(name)
		{
			this.m_Location = bounds.Location;
			this.m_Size = bounds.Size;
			m_DashStyle = dashStyle;
		}

		protected DashStyle m_DashStyle;

        [XmlIgnore]
        [Browsable(false)]
        public override Color FillColor {
            // Only the getter is overridden, so it always reads back the line color whatever fill
            // value the base setter stored.
            get => this.m_LineColor;
        }

        [XmlIgnore]
        [Browsable(false)]
        public override string FillColorString {
            // Overridden only to carry XmlIgnore; the base WriteCode checks for that attribute and
            // skips the fill color statement.
            get => base.FillColorString;
            set => base.FillColorString = value;
        }


		public override void Draw(Graphics g)
		{
			if (!m_Visible)
				return;

			RectangleF screenR = new RectangleF(FinalLocation, FinalSize);
			// Rotation and mirroring can negate the width or height, so they are made positive
			// before drawing.
			screenR = VFDrawingHelper.makeRectangleSizePositive(screenR);

			// we use the foreground color by default
			Pen myPen = new Pen(GetDrawingLineColor(), this.m_LineWidth);
			myPen.DashStyle = this.m_DashStyle;
			g.DrawRectangles(myPen, new RectangleF[] { screenR });
		}
	}
}
