using System;
using System.Drawing;
using System.Xml.Serialization;
using System.ComponentModel;

namespace TelbeRen.ValiFrame.Base.Drawing
{
    /// <summary>
    /// A Rectangle implementation of VFDrawingObject.
    /// In this class, only a background color can be set. No lines are drawn.
    /// Edges appear sharp, LineWidth and LineColor are thus not available (but protected variables remain).
    /// </summary>
    [Serializable]
    public class VFRectangleArea : VFDrawingObject
    {
        /// <summary>
        /// Convenience constructor setting a new name for this VFRectangleArea.
        /// </summary>
        /// <param name="name">The name of this VFRectangleArea.</param>
        public VFRectangleArea(string name) : base(name) { }

        /// <summary>
        /// Parameterless constructor setting the name to 'Rectangle Area'.
        /// </summary>
        public VFRectangleArea() : base("Rectangle Area") { }

        /// <summary>
        /// Constructor that creates a VFRectangleArea from the supplied bounds paramter.
        /// </summary>
        /// <param name="bounds">The bounds to set this VFRectangleArea to.</param>
        public VFRectangleArea(RectangleF bounds) : base("Rectangle Area")
        {
            this.m_Location = bounds.Location;
            // The location and size go straight into the fields, so no setter logic or scaling
            // runs during construction.
            this.m_Size = bounds.Size;
        }

        /// <summary>
        /// Constructor that takes a name to display and a rectangle for bounds.
        /// </summary>
        /// <param name="name">The name to display.</param>
        /// <param name="bounds">The bounds to set this VFRectangleArea to.</param>
        public VFRectangleArea(string name, RectangleF bounds) : base(name)
        {
            this.m_Location = bounds.Location;
            this.m_Size = bounds.Size;
        }

        /// <summary>
        /// Gets the LineColor. Empty in this class.
        /// </summary>
        [Browsable(false)]
        [XmlIgnore]
        public override Color LineColor
        {
            // There is no setter, so the line colour cannot be changed through this property.
            get
            {
                return base.LineColor;
            }
        }

        /// <summary>
        /// Gets or sets the LineColor string. Empty in this class.
        /// </summary>
        [Browsable(false)]
        [XmlIgnore]
        public override string LineColorString
        {
            get
            {
                return base.LineColorString;
            }
            set
            {
                base.LineColorString = value;
            }
        }

        /// <summary>
        /// Gets the LineWidth. Empty in this class.
        /// </summary>
        [Browsable(false)]
        [XmlIgnore]
        public override float LineWidth
        {
            get
            {
                // Always 0, so any code that reads LineWidth treats the area as having no outline.
                return 0;
            }
        }

        /// <summary>
        /// Draws the object onto the supplied Graphics object.
        /// </summary>
        /// <param name="g">The Graphics object this object should be drawn onto.</param>
        public override void Draw(Graphics g)
        {
            if (m_Visible == false) return;
            PointF location = FinalLocation;
            SizeF size = FinalSize;
            RectangleF rect = new RectangleF(location, size);
            // A negative width or height, such as after a flip, is made positive here, because
            // FillRectangle draws nothing for a negative size.
            rect = VFDrawingHelper.makeRectangleSizePositive(rect);
            // The brush is created on every draw and never disposed.
            g.FillRectangle(new SolidBrush(GetDrawingFillColor()), rect);
        }
    }
}
