using System;
using System.Collections.Generic;
using System.Drawing;
using System.Xml.Serialization;

namespace TelbeRen.ValiFrame.Base.Drawing
{
    /// <summary>
    /// A bend point of a VFConnection. The stored coordinates (OrigX, OrigY) are scaled by the
    /// owner factors and then offset by the owner position, so X = OrigX * OwnerXFactor + OwnerX.
    /// As comparer it orders points by IndexOnConnection.
    /// </summary>
    [Serializable]
    public class VFPoint : VFDrawingObject, IComparer<VFPoint>
    {
        private float m_OrigX, m_OrigY;
        private float m_OwnerX, m_OwnerY;
        private float m_OwnerXFactor = 1, m_OwnerYFactor = 1;
        private int m_IndexOnConnection;

        /// <summary>
        /// Should not be used. Only for deserialization purposes.
        /// </summary>
        public VFPoint() : base("Point") { }

        public VFPoint(float x, float y, int indexOnConnection) : base("Point")
        {
            m_OrigX = x;
            m_OrigY = y;
            m_IndexOnConnection = indexOnConnection;
        }

        public VFPoint(float x, float y, int indexOnConnection, Color fillColor) : this(x, y, indexOnConnection)
        {
            m_FillColor = fillColor;
        }

        public float OrigX { get => m_OrigX; set => m_OrigX = value; }
        public float OrigY { get => m_OrigY; set => m_OrigY = value; }
        public float OwnerX { get => m_OwnerX; set => m_OwnerX = value; }
        public float OwnerY { get => m_OwnerY; set => m_OwnerY = value; }
        public float OwnerXFactor { get => m_OwnerXFactor; set => m_OwnerXFactor = value; }
        public float OwnerYFactor { get => m_OwnerYFactor; set => m_OwnerYFactor = value; }
        public int IndexOnConnection { get => m_IndexOnConnection; set => m_IndexOnConnection = value; }

        /// <summary>
        /// Absolute position; setting it keeps the owner offset and factor and changes OrigX.
        /// </summary>
        [XmlIgnore]
        public float X
        {
            get => m_OrigX * m_OwnerXFactor + m_OwnerX;
            set => m_OrigX = (value - m_OwnerX) / m_OwnerXFactor;
        }

        [XmlIgnore]
        public float Y
        {
            get => m_OrigY * m_OwnerYFactor + m_OwnerY;
            set => m_OrigY = (value - m_OwnerY) / m_OwnerYFactor;
        }

        /// <summary>
        /// Target position of a rotation or mirroring (VFConnection.Transform); setting it moves
        /// the point there.
        /// </summary>
        [XmlIgnore]
        public float DesiredFinalX { get => X; set => X = value; }

        [XmlIgnore]
        public float DesiredFinalY { get => Y; set => Y = value; }

        public static explicit operator PointF(VFPoint p)
        {
            return new PointF(p.X, p.Y);
        }

        public int Compare(VFPoint a, VFPoint b)
        {
            return a.IndexOnConnection.CompareTo(b.IndexOnConnection);
        }

        /// <summary>
        /// Draws the point as a handle of 8 pixels around its position.
        /// </summary>
        public override void Draw(Graphics g)
        {
            if (!m_Visible)
                return;
            RectangleF r = new RectangleF(X - 4, Y - 4, 8, 8);
            g.FillEllipse(new SolidBrush(GetDrawingFillColor()), r);
            g.DrawEllipse(new Pen(GetDrawingLineColor()), r.X, r.Y, r.Width, r.Height);
        }
    }
}
