using System;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace TelbeRen.ValiFrame.Base.Drawing
{
    /// <summary>
    /// This class represents a ellipse with colored background.
    /// </summary>
    [Serializable]
    public class VFEllipseFilled : VFDrawingObject
    {
        /// <summary>
        /// Should not be used. Only for deserialization purposes.
        /// </summary>
        /// <param name="name">Name of filled ellipse.</param>
        public VFEllipseFilled(string name)
           : base(name)
        {
        }

        /// <summary>
        /// Should not be used. Only for serialization purposes.
        /// </summary>
        public VFEllipseFilled()
           : base("Ellipse Filled")
        {
        }

        /// <summary>
        /// Constructor for a filled ellipse with given bounds.
        /// </summary>
        /// <param name="bounds">Bounds to form the filled ellipse.</param>
        public VFEllipseFilled(RectangleF bounds)
           : base("Ellipse Filled")
        {
           m_Location = bounds.Location;
           m_Size = bounds.Size;
        }

        /// <summary>
        /// Constructor for a filled ellipse with given bounds.
        /// </summary>
        /// <param name="name">Name of filled ellipse.</param>
        /// <param name="bounds">Bounds to form the filled ellipse.</param>
        public VFEllipseFilled(string name, RectangleF bounds)
            : base(name)
        {
            m_Location = bounds.Location;
            m_Size = bounds.Size;
        }

        /// <summary>
        /// Draws this filled ellipses on given graphics.
        /// </summary>
        /// <param name="g">This filled ellipse gets drawn on this graphics.</param>
        public override void Draw(Graphics g)
        {
            if (!m_Visible)
                return;

            PointF loc = FinalLocation;
            SizeF size = FinalSize;
            RectangleF rect = new RectangleF(loc, size);
            // A rectangle dragged from bottom-right to top-left has a negative size; it is
            // normalized here so both calls get the same bounds.
            rect = VFDrawingHelper.makeRectangleSizePositive(rect);

            // The fill is drawn first so the outline stays on top of it and is never covered.
            g.FillEllipse(new SolidBrush(GetDrawingFillColor()), rect);
            // The pen width comes straight from m_LineWidth, so a width of zero still draws GDI+'s
            // thinnest line rather than none.
            g.DrawEllipse(new Pen(GetDrawingLineColor(), m_LineWidth), rect);
        }
    }
}
