using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using System.Xml.Serialization;
using System.ComponentModel;
using System.Drawing.Drawing2D;
using TelbeRen.ValiFrame.Base;
using TelbeRen.ValiFrame.Base.Drawing;

namespace TelbeRen.ValiFrame.Base.Drawing
{
    /// <summary>
    /// Lines-based implementation of VFDrawingObject.
    /// Creates a line path from a start coordinate via several defined coordinates. Can be used to display wires with specified bends.
    /// Colors are inherited, cannot be set within this class. Instead, LineWidth will have half the effect it has in other objects.
    /// </summary>
    [Serializable]
    public class VFLinePath : VFDrawingObject
    {
        /// <summary>
        /// Each vector is an offset from the previous point, not an absolute coordinate; the path
        /// starts at Location.
        /// </summary>
        private List<PointF> m_Vectors = new List<PointF>();
        private LineJoin m_LineJoin;

        /// <summary>
        /// Convenience constructor that sets the name of this object instance.
        /// </summary>
        /// <param name="name">The name of this object.</param>
        public VFLinePath(string name) : base(name) { }

        /// <summary>
        /// Parameterless constructor. Names this instance 'Line Path' by default.
        /// </summary>
        public VFLinePath() : base("Line Path") { }

        /// <summary>
        /// Gets or sets the Vectors that are to be used to create the line path.
        /// </summary>
        public List<PointF> Vectors
        {
            get 
            {
                return m_Vectors;
            }
            set
            {
                this.m_Vectors = value;
                CalculateSize();
                // New vectors reset scaling, so the path is drawn at its raw offsets until Size is
                // set again.
                m_XFactor = 1;
                m_YFactor = 1;
            }
        }

        public override RectangleF Bounds
        {
            get
            {
                float minX = float.MaxValue, maxX = float.MinValue, minY = float.MaxValue, maxY = float.MinValue;
                PointF l = Location;
                // The loop runs one step more than there are vectors, so the last point is counted
                // too; offsets (10,0),(0,-5) from (0,0) give bounds (0,-5,10,5). The scale factors
                // are not applied.
                for (int i = 0; i <= Vectors.Count; i++)
                {
                    minX = Math.Min(minX, l.X);
                    maxX = Math.Max(maxX, l.X);
                    minY = Math.Min(minY, l.Y);
                    maxY = Math.Max(maxY, l.Y);

                    if ( i < Vectors.Count )
                    {
                        l = new PointF(l.X + Vectors[i].X, l.Y + Vectors[i].Y);
                    }
                }
                return new RectangleF(minX, minY, maxX - minX, maxY - minY) ;
            }
        }

        /// <summary>
        /// Gets the size factored in the size.
        /// </summary>
        [XmlIgnore]
        public override SizeF Size
        {
            get
            {
                CalculateSize();
                return new SizeF(m_Size.Width * xFactor, m_Size.Height * yFactor);
            }
            set
            {
                //Note: Makes sense to scale the line path, because direction should be identical.
                //Size will not be scaled down to zero, but to narrow possible.
                CalculateSize();
                // A straight horizontal or vertical path has a zero dimension, which no factor
                // scales, so that factor is left as it is.
                if (m_Size.Width != 0) m_XFactor = value.Width / m_Size.Width;
                if (m_Size.Height != 0) m_YFactor = value.Height / m_Size.Height;
            }
        }

        /// <summary>
        /// Gets or sets the LineJoin for combining individual lines.
        /// </summary>
        [Description("Determines how the separate lines will be joined.")]
        [Category("Appearance")]
        public LineJoin LineJoin
        {
            get { return m_LineJoin; }
            set { m_LineJoin = value; }
        }

        /// <summary>
        /// Gets or sets the FillCoolr
        /// </summary>
        [XmlIgnore]
        [Browsable(false)]
        public override Color FillColor
        {
            get
            {
                return base.FillColor;
            }
            set
            {
                base.FillColor = value;
            }
        }

        /// <summary>
        ///  Gets or sets the FillColorString
        /// </summary>
        [Browsable(false)]
        [XmlIgnore]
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

        /// <summary>
        /// Convenience function to add X and Y coordinates to the Vectors list.
        /// </summary>
        /// <param name="x">Adds another vector that is X units away on the X axis.</param>
        /// <param name="y">Adds another vector that is Y units away on the Y axis.</param>
        public void AddLine(float x, float y)
        {
            this.m_Vectors.Add(new PointF(x, y));
        }

        /// <summary>
        /// Draws the line path onto the supplied Graphics object.
        /// </summary>
        /// <param name="g">A Graphics object to draw the line path onto.</param>
        public override void Draw(Graphics g)
        {
            // DrawLines needs at least two points, so a path with no vectors draws nothing.
            if (m_Visible == false || m_Vectors.Count == 0) return;
            Pen p = new Pen(GetDrawingLineColor(), m_LineWidth);
            p.LineJoin = this.LineJoin;
            // The pen is not disposed.
            g.DrawLines(p, GenerateLineList(true));
        }

        /// <summary>
        /// Function to generate a list of all points used to draw this line path.
        /// </summary>
        /// <returns>First point is the starting point, following are the points of all connections at the points. Result could later on be
        /// used to draw a line path.</returns>
        private PointF[] GenerateLineList(bool withFactor)
        {
            // The point array holds one more entry than there are vectors; entry 0 is the scaled
            // final location.
            PointF[] list = new PointF[m_Vectors.Count + 1];

            list[0] = FinalLocation;
            int i = 1;
            foreach (PointF vector in m_Vectors)
            {
                // Each point adds the scaled offset to the previous point; with FinalXFactor 2 a
                // vector (5,0) moves 10 units along X.
                list[i] = withFactor ?
                    new PointF(list[i - 1].X + vector.X * FinalXFactor, list[i - 1].Y + vector.Y * FinalYFactor) :
                    new PointF(list[i - 1].X + vector.X, list[i - 1].Y + vector.Y);
                i++;
            }

            return list;
        }

        /// <summary>
        /// Calculates the size of the line path by measuring the min/max values of the generated linelist.
        /// </summary>
        private void CalculateSize()
        {
            m_Size = new SizeF(0, 0);
            // With no vectors the size stays 0x0.
            if (m_Vectors.Count == 0)
                return;
            PointF[] list = GenerateLineList(false);
            PointF min = list[0];
            PointF max = list[0];

            foreach (PointF point in list)
            {
                min.X = Math.Min(min.X, point.X);
                min.Y = Math.Min(min.Y, point.Y);
                max.X = Math.Max(max.X, point.X);
                max.Y = Math.Max(max.Y, point.Y);
            }

            m_Size.Width = max.X - min.X;
            m_Size.Height = max.Y - min.Y;
        }

        /// <summary>
        /// Gets the C# standalone code of this object to create an exact copy in the ValiFrame framework or external applications
        /// (i.e. the library will use this method to store i.e. VF3EInstruments).
        /// </summary>
        /// <param name="code">The code to add this object to.</param>
        public override void WriteCode(CodeGenerator code)
        {
            base.WriteCode(code);

            code.BeginStatement(this);
            // The statement adds its own ';', and EndStatement may add another one.
            code.Append("Vectors = new System.Collections.Generic.List<System.Drawing.PointF>();");
            code.EndStatement();

            foreach (PointF p in m_Vectors)
            {
                code.BeginStatement(this);
                code.Append("Vectors.Add(new System.Drawing.PointF(");
                code.Append(p.X, p.Y);
                code.Append("))");
                code.EndStatement();
            }
        }
    }
}
