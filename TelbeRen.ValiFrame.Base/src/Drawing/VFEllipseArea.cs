using System;
using System.Drawing;
using System.Xml.Serialization;
using System.ComponentModel;

namespace TelbeRen.ValiFrame.Base.Drawing
{
    /// <summary>
    /// This class represents a ellipse area.
    /// </summary>
    [Serializable]
    public class VFEllipseArea : VFDrawingObject
    {
        /// <summary>
        /// Should not be used. Only for deserialization purposes.
        /// </summary>
        /// <param name="name">Name of area.</param>
        public VFEllipseArea(string name)
           : base(name)
        {
        }

        /// <summary>
        /// Should not be used. Only for serialization purposes.
        /// </summary>
        public VFEllipseArea()
           : base("Ellipse Area")
        {
        }
        
        /// <summary>
        /// Constructor for a area with given bounds.
        /// </summary>
        /// <param name="bounds">Bounds to form the area.</param>
        public VFEllipseArea(RectangleF bounds)
           : base("Ellipse Area")
        {
           // The size is stored as given, including a negative width or height; the sign is only
           // removed at draw time.
           m_Location = bounds.Location;
           m_Size = bounds.Size;
        }

        /// <summary>
        /// Constructor for a area with given bounds.
        /// </summary>
        /// <param name="name">Name of area.</param>
        /// <param name="bounds">Bounds to form the area.</param>
        public VFEllipseArea(string name, RectangleF bounds)
            : base(name)
        {
            m_Location = bounds.Location;
            m_Size = bounds.Size;
        }

        /// <summary>
        /// This area doesn't have a line.
        /// For this reason the LineColor, which is ignored by the VFDrawingObject with DrawingStyle of Area,
        /// will not be serialized.
        /// </summary>
        [XmlIgnore]
        [Browsable(false)]
        public override Color LineColor => base.LineColor;

        /// <summary>
        /// This area doesn't have a line.
        /// For this reason the LineColorString, which is ignored by the VFDrawingObject with DrawingStyle of Area,
        /// will not be serialized.
        /// </summary>
        [XmlIgnore]
        [Browsable(false)]
        public override string LineColorString
        {
            get => base.LineColorString;
            set => base.LineColorString = value;
        }

        /// <summary>
        /// This area doesn't have a line.
        /// For this reason the LineWidth value, which is ignored by the VFDrawingObject with DrawingStyle of Area,
        /// will not be serialized.
        /// </summary>
        [XmlIgnore]
        [Browsable(false)]
        public override float LineWidth => 0;

        /// <summary>
        /// Draws this area on given graphics.
        /// </summary>
        /// <param name="g">This area gets drawn on this graphics.</param>
        public override void Draw(Graphics g)
        {
            // Hidden areas draw nothing, not even a fill.
            if (!m_Visible)
                return;

            // Final location and size are used instead of the stored fields, so scaling by the
            // owner is applied before drawing.
            PointF loc = FinalLocation;
            SizeF size = FinalSize;
            RectangleF rect = new RectangleF(loc, size);
            // The helper turns a negative width or height into a positive one, so bounds dragged
            // up or left still give the same ellipse to FillEllipse.
            rect = VFDrawingHelper.makeRectangleSizePositive(rect);

            // The fill colour is the only thing drawn; with no outline, LineColor and LineWidth
            // have no effect on this shape.
            g.FillEllipse(new SolidBrush(GetDrawingFillColor()), rect);
        }
    }
}
