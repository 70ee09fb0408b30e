/*
 * Draws a rectangle at its final location and size, outlined with the line color and filled with
 * the fill color. Optionally it draws a dashed outline with a diagonal hatch fill instead.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using TelbeRen.ValiFrame.Base;
using TelbeRen.ValiFrame.Base.Drawing;

namespace TelbeRen.ValiFrame.Base.Drawing
{
	[Serializable()]
	public class VFRectangleFilled : VFDrawingObject
	{
		/// <summary>
		/// Set only through the constructor that takes a hatched flag.
		/// </summary>
		protected Boolean m_Hatched = false;
			
		public VFRectangleFilled(string name): base(name)
		{
		}

		public VFRectangleFilled(): base("Rectangle Filled")
		{
		}

        public VFRectangleFilled(RectangleF bounds) : base("Rectangle Filled") {
            // These constructors set the raw location and size directly, without going through
            // OnMoveOrResize.
            this.m_Location = bounds.Location;
            this.m_Size = bounds.Size;
        }

        public VFRectangleFilled(RectangleF bounds, Boolean hatched) : this(bounds)
		{
			m_Hatched = hatched;
		}

		public VFRectangleFilled(string name, RectangleF bounds): base(name)
		{
			this.m_Location = bounds.Location;
			this.m_Size = bounds.Size;
		}

		public override void Draw(Graphics graphics)
		{
			if (!this.m_Visible)
				return;
			
			RectangleF screenR = new RectangleF(FinalLocation, FinalSize);
			// Rotation and mirroring can negate the width or height, so they are made positive
			// before drawing.
			screenR = VFDrawingHelper.makeRectangleSizePositive(screenR);

			// we use the foreground color by default
			Pen myPen = new Pen(GetDrawingLineColor(), this.m_LineWidth);
			Brush myBrush;

			if (this.m_Hatched)
			{
				myPen.DashStyle = DashStyle.Dash;
				// The transparent background lets whatever is beneath show between the stripes.
				myBrush = new HatchBrush(HatchStyle.ForwardDiagonal, GetDrawingFillColor(), Color.Transparent);
			}
			else
			{
				myBrush = new SolidBrush(GetDrawingFillColor());
			}
			graphics.DrawRectangle(myPen, screenR.X, screenR.Y, screenR.Width, screenR.Height);
			// The fill is painted after the outline, so a solid fill covers the inner half of a
			// wide outline.
			graphics.FillRectangle(myBrush, screenR);
		}

	}
}
