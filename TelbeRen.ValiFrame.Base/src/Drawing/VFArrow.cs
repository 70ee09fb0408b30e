/*
 * Draws an arrow as a straight line with a filled head at its tip. The head is placed at the
 * object's final, owner-scaled location plus its final size, so the size vector runs from tail to
 * tip and can point in any direction. Draw and Bounds both take the same six points from
 * GetArrowPoints, so what is painted and the reported extent always agree. The head size is kept
 * in absolute units rather than as a fraction of the length. Scale multiplies it along with the
 * base factors, and WriteCode emits it after the base properties.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using TelbeRen.ValiFrame.Base;
using TelbeRen.ValiFrame.Base.Drawing;


namespace TelbeRen.ValiFrame.Base.Drawing
{
	[Serializable()]
	public class VFArrow : VFDrawingObject
	{
		public VFArrow(string name) : base(name)
		{
			// The base default fill is white, so this constructor sets black to give the head a
			// solid dark fill by default.
			m_FillColor = Color.Black;
		}

		public VFArrow() : this("Arrow")
		{
		}

        /// <summary>
        /// Takes the min and max over all six arrow points, so the head's width is included. Unlike
        /// the base Bounds, which uses Location and Size, this uses final coordinates. For a
        /// horizontal arrow 100 long with head size 10, the height comes out as 11.
        /// </summary>
        public override RectangleF Bounds {
			get {
				float minX = float.MaxValue;
				float maxX = float.MinValue;
				float minY = float.MaxValue;
				float maxY = float.MinValue;
				PointF[] pts = GetArrowPoints();
				foreach (PointF p in pts)
				{
					minX = Math.Min(minX, p.X);
					maxX = Math.Max(maxX, p.X);
					minY = Math.Min(minY, p.Y);
					maxY = Math.Max(maxY, p.Y);
				}
				return new RectangleF(minX, minY, maxX - minX, maxY - minY);
			}
		}

		/// <summary>
		/// Head length in drawing units, measured back from the tip; independent of the arrow's
		/// length.
		/// </summary>
		protected float			m_ArrowHeadSize = 10;

		[Description("The size of the arrow head.")]
		[DisplayName("Arrow Head Size"), Category("Appearance")]
		public float ArrowHeadSize
		{
			get { return m_ArrowHeadSize; }
			set { m_ArrowHeadSize = value; }
		}
		
		public override void Draw(Graphics g)
		{
			if(!m_Visible)
				return;
			
			// Indices 0 and 1 give the shaft, and indices 2 to 5 give the head outline in the
			// order tip, side, back, other side.
			PointF[] arrowPoints = GetArrowPoints();
			using (Pen pen = new Pen(GetDrawingLineColor(), LineWidth))
			using (Brush brush = new SolidBrush(GetDrawingFillColor()))
			{
				g.DrawLine(pen, arrowPoints[0], arrowPoints[1]);
				// The vertices go round the head in order, giving a four-point shape with the back
				// point set in towards the tip.
				g.FillPolygon(brush, new PointF[] {arrowPoints[2], arrowPoints[3], arrowPoints[4], arrowPoints[5] });
			}
		}

		/// <summary>
		/// Every point is found as a fraction along the size vector from the start, with sizp being
		/// head size divided by length. For example, with size (100,0) and head 10, sizp is 0.1:
		/// the tip is at x=100, the shaft ends at 94.3, the back notch is at 93.3, and the side
		/// corners are at (90, ±5.5). The shaft therefore ends inside the filled head.
		/// </summary>
		private PointF[] GetArrowPoints()
		{
			PointF startPoint = FinalLocation;
			SizeF size = FinalSize;

			// length of the arrow
			double unp = Math.Sqrt(size.Width * size.Width + size.Height * size.Height);
         
			// arrow head size relative to the arrow length
			float sizp = m_ArrowHeadSize / (float)unp; 

			// tip of the arrow
			PointF finalPoint = new PointF(startPoint.X + size.Width, startPoint.Y + size.Height);
 
			// end of the line and back of the arrow head
			PointF point2_1 = new PointF(startPoint.X + size.Width * (1 - sizp * 0.57f), startPoint.Y + size.Height*(1 - sizp * 0.57f));
			PointF point2_2 = new PointF(startPoint.X + size.Width * (1 - sizp * 0.67f), startPoint.Y + size.Height * (1 - sizp * 0.67f));

			// base point of the arrow head sides
			PointF point = new PointF(startPoint.X + size.Width * (1 - sizp), startPoint.Y + size.Height * (1 - sizp));

			// directions perpendicular to the arrow
			var u1 = new SizeF (-size.Height, size.Width);
			// Both vectors have the full arrow length, so multiplying by sizp * 0.55 gives a
			// half-width of 0.55 times the head size.
			var u2 = new SizeF (size.Height, -size.Width);  

			PointF point2_3 = new PointF(point.X + u1.Width * sizp * 0.55f, point.Y + u1.Height * sizp * 0.55f);
			PointF point2_4 = new PointF(point.X + u2.Width * sizp * 0.55f, point.Y + u2.Height * sizp * 0.55f);
			
			PointF[] points =
			{
				startPoint,	// Start of line
				point2_1,	// End of line
				finalPoint,		// Arrow head point
				point2_3, 	// Arrow head side
				point2_2, 	// Arrow head back
				point2_4    // Arrow head other side
			};
			return points;

		}

		public override void WriteCode(CodeGenerator code)
		{
			base.WriteCode(code);
			code.BeginStatement(this);
			code.Append("ArrowHeadSize = ");
			code.Append(ArrowHeadSize);
			code.EndStatement();
		}

		public override void Scale(float scaleFactor)
		{
			base.Scale(scaleFactor);
			// Scaling the head with the factors keeps it in proportion when the whole drawing is
			// resized.
			m_ArrowHeadSize *= scaleFactor;
		}
	}

}
