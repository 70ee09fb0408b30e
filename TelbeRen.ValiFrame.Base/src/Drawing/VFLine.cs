/*
 * Draws a straight segment from the final location to that location plus the final size, taken as
 * a signed vector, so a negative width or height makes the line run left or up. Hit testing
 * measures the distance to that same segment.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Xml.Serialization;

namespace TelbeRen.ValiFrame.Base.Drawing
{
    [Serializable]
    public class VFLine : VFDrawingObject
    {
        protected DashStyle m_DashStyle = DashStyle.Solid;

        public VFLine(string name)
            : base(name)
        {
            // New lines start 5 units wide.
            m_LineWidth = 5;
        }

        public VFLine()
            : this("Line")
        {
        }

        /// <summary>
        /// A line has no fill, so the fill colour reports the line colour and is hidden from the
        /// grid and XML.
        /// </summary>
        [XmlIgnore]
        [Browsable(false)]

        public override Color FillColor
        {
            get
            {
                return m_LineColor;
            }
        }

        [XmlIgnore]
        [Browsable(false)]

        public override string FillColorString
        {
            get
            {
                return base.FillColorString;
            }
            set
            {
                base.FillColorString = value;
            }
        }

        [DisplayName("Dash Style")]
        [Category("Appearance")]
        [Description("The dash style. \"Custom\" is not allowed.")]
        public DashStyle DashStyle
        {
            get
            {
                return m_DashStyle;
            }
            // Custom is silently ignored and the previous style kept.
            set
            {
                if (value != DashStyle.Custom)
                    m_DashStyle = value;
            }
        }

        public override void Draw(Graphics g)
        {
            if (!m_Visible)
            {
                return;
            }

            Pen pen = new Pen(GetDrawingLineColor(), m_LineWidth);
            pen.DashStyle = m_DashStyle;
            PointF location = FinalLocation;
            SizeF size = FinalSize;
            g.DrawLine(pen, location, new PointF(location.X + size.Width, location.Y + size.Height));
        }

        /// <summary>
        /// Uses the same end points as Draw, so a click near the visible line hits it.
        /// </summary>
        public override double DistanceTo(PointF p)
        {
            PointF from = FinalLocation;
            SizeF size = FinalSize;
            return VFDrawingHelper.distanceFromPointToStraightLine(p, from, new PointF(from.X + size.Width, from.Y + size.Height), true);
        }
    }
}
