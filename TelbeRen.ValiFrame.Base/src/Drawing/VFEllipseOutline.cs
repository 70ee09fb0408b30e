using System;
using System.Drawing;
using System.ComponentModel;
using System.Xml.Serialization;

namespace TelbeRen.ValiFrame.Base.Drawing
{
    /// <summary>
    /// This class represents a ellipse with only an outline.
    /// </summary>
    [Serializable]
    public class VFEllipseOutline : VFDrawingObject
    {
        /// <summary>
        /// Should not be used. Only for deserialization purposes.
        /// </summary>
        /// <param name="name">Name of ellipse.</param>
        public VFEllipseOutline(string name)
           : base(name)
        {
        }

        /// <summary>
        /// Should not be used. Only for serialization purposes.
        /// </summary>
        public VFEllipseOutline()
           : base("Ellipse Outline")
        {
        }

        /// <summary>
        /// Constructor for a ellipse with given bounds.
        /// </summary>
        /// <param name="bounds">Bounds to form the ellipse.</param>
        public VFEllipseOutline(RectangleF bounds)
           : base("Ellipse Outline")
        {
            // The bounds are kept as given; a negative size is only corrected when drawing.
            m_Location = bounds.Location;
            m_Size = bounds.Size;
        }

        /// <summary>
        /// Constructor for a ellipse with given bounds.
        /// </summary>
        /// <param name="name">Name of ellipse.</param>
        /// <param name="bounds">Bounds to form the ellipse.</param>
        public VFEllipseOutline(string name, RectangleF bounds)
            : base(name)
        {
            m_Location = bounds.Location;
            m_Size = bounds.Size;
        }

        /// <summary>
        /// This ellipse has no filling. For this reason the FillColor, which is ignored by the VFDrawingObject
        /// with DrawingStyle of Outline, will not be serialized.
        /// </summary>
        [XmlIgnore]
        [Browsable(false)]
        public override Color FillColor => m_LineColor;

        /// <summary>
        /// This ellipse has no filling. For this reason the FillColorString, which is ignored by the VFDrawingObject
        /// with DrawingStyle of Outline, will not be serialized.
        /// </summary>
        [XmlIgnore]
        [Browsable(false)]
        public override string FillColorString
        {
            get => base.FillColorString;
            set => base.FillColorString = value;
        }

        /// <summary>
        /// Draws this ellipses on given graphics.
        /// </summary>
        /// <param name="g">This ellipse gets drawn on this graphics.</param>
        public override void Draw(Graphics g)
        {
            if (!m_Visible)
                return;

            PointF loc = FinalLocation;
            SizeF size = FinalSize;
            RectangleF rect = new RectangleF(loc, size);
            // Sizes are made positive here so a shape drawn in any drag direction gives the same
            // outline.
            rect = VFDrawingHelper.makeRectangleSizePositive(rect);

            // Only the outline is drawn, so the fill colour never appears; FillColor simply
            // reflects the line colour.
            g.DrawEllipse(new Pen(GetDrawingLineColor(), m_LineWidth), rect);
        }
    }
}
