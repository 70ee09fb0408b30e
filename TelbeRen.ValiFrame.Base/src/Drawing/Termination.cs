/*
 * Draws a termination as a filled circle of radius 6.5, 13 across, which is red unless another
 * color is given. Every factory ends in the private constructor, which adds the circle, places its
 * top-left corner, calls ResetSize and sets Zindex 1000. The center-based factories subtract the
 * radius first.
 */
using System.Drawing;

namespace TelbeRen.ValiFrame.Base.Drawing
{
    public class Termination : VFDrawingInstrument
    {
        public static readonly float Radius = 6.5f;
        /// <summary>
        /// Computed on each access from FinalLocation plus the radius.
        /// </summary>
        public PointF Center { get { return new PointF(FinalLocation.X + Radius, FinalLocation.Y + Radius); } }

        Termination(float x, float y, Color fillColor) : base("Termination")
        {
            m_LineWidth = 1;
            m_FillColor = fillColor;

            VFEllipseFilled ellipse = new VFEllipseFilled(new RectangleF(0, 0, Radius * 2.0f, Radius * 2.0f));
            ellipse.LineWidth = LineWidth;
            ellipse.FillColor = FillColor;
            DrawingObjects.Add(ellipse);

            Location = new PointF(x, y);
            ResetSize();
            Zindex = 1000;
        }

        public static Termination CreateFromTopLeftCorner(float x, float y)
        {
            return CreateFromTopLeftCorner(x, y, Color.Red);
        }

        public static Termination CreateFromTopLeftCorner(float x, float y, Color fillColor)
        {
            return new Termination(x, y, fillColor);
        }

        public static Termination CreateFromCenterPoint(float x, float y)
        {
            return CreateFromCenterPoint(x, y, Color.Red);
        }

        public static Termination CreateFromCenterPoint(float x, float y, Color fillColor)
        {
            // A center of (100, 50) gives a top-left corner of (93.5, 43.5).
            return new Termination(x - Radius, y - Radius, fillColor);
        }

        public static Termination CreateConnectedAt(VFConnectionPoint connectionPoint)
        {
            return CreateConnectedAt(connectionPoint, Color.Red);
        }

        public static Termination CreateConnectedAt(VFConnectionPoint connectionPoint, Color fillColor)
        {
            PointF pointLocation = connectionPoint.FinalLocation;
            Termination czList = CreateFromCenterPoint(pointLocation.X, pointLocation.Y, fillColor);
            // Replaces the default Zindex of 1000 so that the dot is drawn just above the
            // connection point's owner.
            czList.Zindex = connectionPoint.Owner.Zindex + 1;
            return czList;
        }
    }
}
